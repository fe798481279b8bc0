/*
 * Handles the motor's per-update sounds, the end of falls, facade climbing limits, braking checks
 * and switches between physical modes. Mode changes go through GestionaPasoAModo. It sets the
 * destination state, asks the shared s_GestorCambioModo for a transition sequence and calls
 * ComienzaCambioDeModo, then either plays that sequence or calls FinalizaCambioDeModo at once.
 * When a sequence plays, the change is committed later by FinalizaCambioDeModo, as PonteAAndar
 * does when it finds a transition still active. The water-landing and direct placement methods set
 * the same motor fields without any sequence. Facade movement caches its computed limits in
 * m_Destino and recomputes them only when the pad direction changes.
 */
using static Base;
using static Globals;
using static Misc;
public partial class CMotorPeaton : CMotor
{
	private void GestionSonidos()
	{
		// Stays true unless every running-sound condition below passes. The final block uses it to
		// stop any looping running sound, so leaving the run for any reason silences the loop.
		bool bApagadoRunningSound=true;
		CBicho.TEstadoFisico NuevoEstadoFisico=this.m_pBicho.GetEstadoFisico();
		if(NuevoEstadoFisico==CBicho.TEstadoFisico.FST_BUCEANDO)
		{
		   // The countdown is first clamped to the diving interval, so a larger value left from
		   // earlier is cut down. It then drops by one per call and plays a sound when it goes
		   // below zero. With an interval of N, a sound plays once every N+1 calls while diving.
		   if(this.m_iTimerSonido>TIEMPO_ENTRE_SONIDOS_BUCEO)
			  this.m_iTimerSonido=TIEMPO_ENTRE_SONIDOS_BUCEO;
		   this.m_iTimerSonido--;
		   if(this.m_iTimerSonido<0)
		   {
			  this.m_iTimerSonido=TIEMPO_ENTRE_SONIDOS_BUCEO;
		      // Only sides 0 and 1 have a diving sound; any other side still cycles the timer but
		      // plays nothing.
		      switch(this.m_pBicho.GetTipoBando())
		      {
		         case 0u:
				    PrimSonidos.PlaySonidoFisicoPos(STR2FLI('B','U','Z','1'),this.m_pBicho.m_DescPos.Posicion,this.m_pBicho.m_nEscenario,null,0.75f);
				 break;
				 case 1u:
				    PrimSonidos.PlaySonidoFisicoPos(STR2FLI('B','U','Z','3'),this.m_pBicho.m_DescPos.Posicion,this.m_pBicho.m_nEscenario,null,0.75f);
				 break;
			  }
		   } 
		}
		if(this.m_bMoviendoConControlPad&&this.m_bCorriendo)
		{
		   CComporUsuario pCompor=this.m_pBicho.GetCompor() as CComporUsuario;
		   if(pCompor!=null)
		   {
			  CGestorMovimiento pGestorMov=pCompor.GetGestorMovimiento();
		      // The running sound needs the creature on the ground, with
		      // GetBichoHabitaculoEnElQueEsta null, and without the invisible mission flag or the
		      // police-side or dead visibility flags. Failing any of these, or a null user
		      // behaviour above, leaves bApagadoRunningSound true.
		      if(!this.DespegadoDeSuelo()&&this.m_pBicho.GetBichoHabitaculoEnElQueEsta()==null&&!this.m_pBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_INVISIBLE)&&!this.m_pBicho.GetFlagsVisibilidad().IsSet(CBicho.FLAG_VISIBILIDAD_BANDO_POLICIAS)&&!this.m_pBicho.GetFlagsVisibilidad().IsSet(CBicho.FLAG_VISIBILIDAD_MUERTO))
		      {
			     if(!pGestorMov.GetNoHagoRuido())
			     {   
					bApagadoRunningSound=false;
			        uint uFLIRunningSound=pGestorMov.GetFLIPasosRunning();
			        // A footstep id of 0 gives radius 0, which never starts a loop.
			        float fRadioSonido=uFLIRunningSound!=0?PrimSonidos.GetRadioSonidoPorFLI(uFLIRunningSound):0.0f;
			        // The loop is restarted only when the radius changes. Because m_fRunningRadius
			        // is reset to -1 after a stop, the first running update always differs: it
			        // starts a new loop, or for radius 0 just records 0 and starts none.
			        if(this.m_fRunningRadius!=fRadioSonido)
			        {
			           if(this.m_pRunningSound!=null)//hay que re-encender el sonido logico
			           {
				          PrimSonidos.StopSonidoLogicoBuclado(this.m_pRunningSound);
				          this.m_pRunningSound=null;
			           }
			           this.m_fRunningRadius=fRadioSonido;
			           if(this.m_fRunningRadius>0.0f) 
			           {
			              this.m_pRunningSound=PrimSonidos.PlaySonidoLogicoBuclado(uFLIRunningSound,this.m_pBicho.GetPos(),this.m_pBicho.GetSector(),this.m_pBicho);
			           }
			        }
			        // An existing loop is moved on every call so its position and sector follow
			        // the creature.
			        if(this.m_pRunningSound!=null)
			        {
				      this.m_pRunningSound.ActualizaPos(this.m_pBicho.GetPos(),this.m_pBicho.GetSector());      
			        }
			     }
		      }
		   }
		}
		if(bApagadoRunningSound&&this.m_pRunningSound!=null)// hay que apagar el sonido logico de running debido a que no corre o por un unloading general o porque ya se ha salido del habitaculo
		{
		   PrimSonidos.StopSonidoLogicoBuclado(this.m_pRunningSound);
		   this.m_pRunningSound=null;
		   // -1 marks that no loop is running and makes the next radius comparison differ.
		   this.m_fRunningRadius=-1.0f;
		}
	}

	/// <summary>
	/// True only for a creature whose initial side is 0 and whose fall height reaches its own
	/// minimum impact height. With a threshold of 300, a 299 fall returns false and a 300 fall
	/// returns true.
	/// </summary>
	private bool MePegareUnaHostia(float fAlturaCaida)
	{
		return(this.m_pBicho.GetTipoBandoInicial()==0u&&fAlturaCaida>=this.m_pBicho.GetAlturaMinimaImpactoAliado());
	}

	private bool GestionaFinalCaida(float fAlturaCaida,TEstadoEstaticoDinamico EstEstDin)
	{
		// Picks the variant passed to the landing sound: 1 for side 0, 2 for any other side.
		uint uFliCaida=0;
	    if(this.m_pBicho.GetTipoBando()==0u)
		{
		   uFliCaida=1u;
		}
		else
		{
		   uFliCaida=2u;
		}
		float fDistanciaCaidaConRuido=Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIA_CAIDA_CON_RUIDO;
		// Landing sounds play only from the global DISTANCIA_CAIDA_CON_RUIDO height upward, and
		// shore terrain picks a different physical and logical sound pair. Position and sector
		// come from m_EstadoEstaticoDinamico, not from EstEstDin.
		if(fAlturaCaida>=fDistanciaCaidaConRuido)
		{
		   if(this.m_EstadoEstaticoDinamico.pSector.EsTerrenoOrilla())
		   {
			   PrimSonidos.Play_SonidoFisicoPos(STR2FLI('N','D','R','4'),this.m_EstadoEstaticoDinamico.Posicion,this.m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario(),uFliCaida,null,0.75f);
			   PrimSonidos.PlaySonidoLogico(STR2FLI('C','A','A','G'),this.m_EstadoEstaticoDinamico.Posicion,this.m_EstadoEstaticoDinamico.pSector,this.m_pBicho);
		   }
		   else
		   {
			   PrimSonidos.Play_SonidoFisicoPos(STR2FLI('S','A','H','I'),this.m_EstadoEstaticoDinamico.Posicion,this.m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario(),uFliCaida,null,0.75f);
		       PrimSonidos.PlaySonidoLogico(STR2FLI('C','A','A','L'),this.m_EstadoEstaticoDinamico.Posicion,this.m_EstadoEstaticoDinamico.pSector,this.m_pBicho);
		   }
		}
		// The && short-circuits, so OstiaAlBichoPorCaidaSiSeLoMerece is not called for a creature
		// already dead or dying, and the result is then false.
		return((!this.m_pBicho.EstaMuertoOMuriendo())&&OstiaAlBichoPorCaidaSiSeLoMerece(fAlturaCaida,EstEstDin));
	}

	/// <summary>
	/// Acts on the roof element that the roof pass of CalculaLimitesFachada stored in
	/// m_enmTipoElementoEnTejado and m_pElementoEnTejado. For ELEMENTO_NINGUNO or any other value
	/// no case matches, and the state is left as it is.
	/// </summary>
	private void EjecutaOrdenSobrepasarFachadaPorArriba()
	{
		switch(this.m_enmTipoElementoEnTejado)
		{
		   case TTipoElementoEnTejado.ELEMENTO_VALLA:
		   {
			  CBicho pValla=this.m_pElementoEnTejado as CBicho;
		      // The element must be a CBicho of type TPB_VALLA with special info; otherwise the
		      // order moves to the failed state.
		      if(pValla!=null&&(TInfoValla)pValla.GetInfoEspecial()!=null&&pValla.GetTipoBicho()==TipoBicho.TPB_VALLA)
		      {
		         this.ComienzaEncaramateAVallaDesdeFachada();
		         this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			     this.SetEstadoSTIN_ESCALANDO_VALLA_DESDE_FACHADA();   
		      }
		      else
		      {
			     this.SetEstadoSTIN_FALLADO();
		      }
		   }
		   break;
		   case TTipoElementoEnTejado.ELEMENTO_CANALON:
		   {
		      // A gutter element must be a CCable, which is kept in m_pCable for the climbing
		      // state; anything else fails.
		      CCable pCable=this.m_pElementoEnTejado as CCable;
		      if(pCable!=null)
		      {
		         this.m_pCable=pCable;
		         this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				this.SetEstadoSTIN_ESCALANDO_CANALON_DESDE_FACHADA();	
		      }
		      else
		      {
			     this.SetEstadoSTIN_FALLADO();
		      }
		   }
		   break;
		   case TTipoElementoEnTejado.ELEMENTO_SALIDA:
				// The exit case has no element object to check and always starts executing.
				this.ComienzaSalidaPorArribaDeFachada();
		        this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				this.SetEstadoSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA();	
		   break;   
		}
	}

	/// <summary>
	/// Runs up to three independent limit searches on m_pFachada from the current position. All of
	/// them write m_Destino, so when more than one flag is set the last pass run (laterals) decides
	/// it. pbSalidaPrecipitada is passed by ref to each pass, so any of them may set it.
	/// </summary>
	private void CalculaLimitesFachada(bool bCalculaTejado,bool bCalculaBase,bool bCalculaLaterales,ref bool pbSalidaPrecipitada)
	{
	    if(bCalculaBase)
		{
		      // The base pass uses throwaway locals for element type and object, so the roof
		      // element found earlier is kept; this pass writes m_bOrdenBajadDeFachada instead.
		      object objeto=null;
		      TTipoElementoEnTejado epTipo=TTipoElementoEnTejado.ELEMENTO_NINGUNO;
		      // Each pass clears its m_bUltimoMovimiento flag, and GestionaMovimientoFachadaConPAD
		      // sets it back to true after the recompute.
		      this.m_bUltimoMovimientoVertical=false;
			  this.m_pFachada.CalcUltimaPosValidaVertical(this.m_pBicho,this.m_pBicho.m_DescPos.Posicion,false,ref this.m_Destino,ref epTipo,ref objeto,ref this.m_bOrdenBajadDeFachada,ref pbSalidaPrecipitada);
		}
	    if(bCalculaTejado)
		{
		      bool bPrevValidezWindow=false;
		      this.m_bUltimoMovimientoVertical=false;
			  // The roof pass writes the element fields that
			  // EjecutaOrdenSobrepasarFachadaPorArriba reads later. Its window-validity output is
			  // discarded.
			  this.m_pFachada.CalcUltimaPosValidaVertical(this.m_pBicho,this.m_pBicho.m_DescPos.Posicion,true,ref this.m_Destino,ref this.m_enmTipoElementoEnTejado,ref this.m_pElementoEnTejado,ref bPrevValidezWindow,ref pbSalidaPrecipitada);
			  if(this.m_enmTipoElementoEnTejado!=TTipoElementoEnTejado.ELEMENTO_NINGUNO)//ha alcanzado un punto de encaramate en un tejado
			  {
				 this.m_bOrdenSobrepasarFachadaPorArriba=true;
			  }
		}
	    if(bCalculaLaterales)
		{
		      this.m_bUltimoMovimientoHorizontal=false;
			  // The lateral pass may fill m_pFachadaDestino, m_DestinoFinalEnLaOtraFachada and the
			  // animation flag when the limit lies on another facade.
			  this.m_pFachada.CalcUltimaPosValidaHorizontal(this.m_pBicho,this.m_pBicho.m_DescPos.Posicion,this.m_bMoviendoConControlPadFachada_Avance,ref this.m_Destino,ref this.m_DestinoFinalEnLaOtraFachada,ref this.m_pFachadaDestino,ref this.m_bPonerAnimacionCambioFachada,ref pbSalidaPrecipitada);
			  if(this.m_pFachadaDestino!=null)//ha cambiado de fachada
			  { 
			     this.m_bOrdenCambioDeFachada=true;
			  }
		}
	}

	private void GestionaMovimientoFachadaConPAD()//control del REBOTE en fachadas
	{
		bool bSalidaPrecipitada=false;
		if(this.m_bMoviendoConControlPadFachada_Vertical)
		{
		   // Limits are recomputed only on the first vertical update or when the pad flips between
		   // forward and back; otherwise the cached m_Destino is reused. Forward runs the roof
		   // pass and backward runs the base pass.
		   if(!this.m_bUltimoMovimientoVertical||this.m_bMoviendoConControlPadFachada_Avance!=this.m_bUltimoMovimientoAvance)
		   {
		      // Cleared before the search so a roof order from an earlier search does not survive
		      // a new search that finds no element.
		      this.m_bOrdenSobrepasarFachadaPorArriba=false;
		      if(this.m_bMoviendoConControlPadFachada_Avance)
		      {
				  this.CalculaLimitesFachada(true,false,false,ref bSalidaPrecipitada);
		      }
		      else
		      {
				  this.CalculaLimitesFachada(false,true,false,ref bSalidaPrecipitada);
		      }
		      this.m_bUltimoMovimientoAvance=this.m_bMoviendoConControlPadFachada_Avance;
		      this.m_bUltimoMovimientoVertical=true;
		   }
		   // Clearing the other axis flag forces a fresh lateral search the next time the pad
		   // moves sideways; the same holds for vertical below.
		   this.m_bUltimoMovimientoHorizontal=false;
 		}
		else
		{
		   if(!this.m_bUltimoMovimientoHorizontal||this.m_bMoviendoConControlPadFachada_Avance!=this.m_bUltimoMovimientoAvance)
		   {
		      // Cleared for the same reason as the roof order: only a new lateral search can set
		      // it again.
		      this.m_bOrdenCambioDeFachada=false;
		      this.CalculaLimitesFachada(false,false,true,ref bSalidaPrecipitada); 
		      this.m_bUltimoMovimientoAvance=this.m_bMoviendoConControlPadFachada_Avance;
		      this.m_bUltimoMovimientoHorizontal=true;
		   }
		   this.m_bUltimoMovimientoVertical=false;
		}
		if(bSalidaPrecipitada)//significa que ha encontrado la salida de la fachada y el destino valido es el destino final
		{
			// The nearest sector is looked up from the current position toward m_Destino before
			// SetPos moves the creature, and then both position and sector are applied.
			TSector pSector=this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.m_DescPos.Posicion,this.m_Destino,this.m_pBicho.GetSector());
			this.m_pBicho.SetPos(this.m_Destino);
			this.m_pBicho.SetSector(pSector);
		}
	}

	/// <summary>
	/// Sums the distance covered over 20 frames of braking, with speed starting at a base value and
	/// changing by a fixed increment each frame: 20 × (v0 + d × 19 × 0.5). For swimming v0 is 3, so
	/// an increment d gives 60 + 190·d. Any horizontal mode other than swimming or walking returns
	/// 0.
	/// </summary>
	private float CalcDistanciaFrenada()
	{
	  uint uFrames=0;
	  float fDistanciaFrenada=0.0f;
 	   switch(this.m_ModoHorizontalMotor)
	   {
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO:
		 uFrames=20;
		 fDistanciaFrenada=uFrames*(3.0f+INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO_NADANDO*(uFrames-1)*0.5f);
		 break;
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO:
		 uFrames=20;
		 fDistanciaFrenada=uFrames*(VELOCIDAD_INICIAL_DE_FRENADO+INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO*(uFrames-1)*0.5f);
		 break;
	   }
	   return fDistanciaFrenada;
	}

	/// <summary>
	/// Both modes need the Mod2Vector value of VecVel to reach a mode threshold, no braking
	/// animation already running and a non-null sector. Walking also needs no walk variation,
	/// running, the walking preset flag, no stairs, a heading within RADIO_CHARCO_PEATON_DEFECTO
	/// degrees of m_AngDeseado and no door being knocked down. Other modes return false.
	/// </summary>
	private bool PuedoFrenar(TEstadoEstaticoDinamico EstEstDin)
	{
	  bool bPuedoFrenar=false;
		 switch(this.m_ModoHorizontalMotor)
	   {
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO://NADANDO
		   bPuedoFrenar=(!this.m_bMovimientoFluido&&GlobalMembers.Mod2Vector(EstEstDin.VecVel)>=9.0f&&!this.m_bAnimFrenando&&EstEstDin.pSector!=null);
		   break;
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO://ANDANDO
   		   bPuedoFrenar=(0==this.m_uVariacionAndar&&this.m_bCorriendo&&!this.m_bMovimientoFluido&&this.m_FlagsAnims.IsSet(FA_PRESET_ANDANDO)&&GlobalMembers.Mod2Vector(EstEstDin.VecVel)>=30.25f&&!this.m_bAnimFrenando&&EstEstDin.pSector!=null&&!EstEstDin.pSector.EsEscalera()&&EstEstDin.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO))&&!this.m_bDerribandoPuerta);
		   break;
	   }
	   return bPuedoFrenar;
	}

	/// <summary>
	/// Same conditions as PuedoFrenar except that m_bMovimientoFluido is not checked, so an ordered
	/// stop may brake during fluid movement.
	/// </summary>
	private bool PuedoFrenarPorOrden(TEstadoEstaticoDinamico EstEstDin)
	{
		bool bPuedoFrenarPorOrden=false;
		switch(this.m_ModoHorizontalMotor)
	   {
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO://NADANDO
		   bPuedoFrenarPorOrden=(GlobalMembers.Mod2Vector(EstEstDin.VecVel)>=9.0f&&!this.m_bAnimFrenando&&EstEstDin.pSector!=null);
		   break;
	   case CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO://ANDANDO
 		   bPuedoFrenarPorOrden=(0==this.m_uVariacionAndar&&this.m_bCorriendo&&this.m_FlagsAnims.IsSet(FA_PRESET_ANDANDO)&&GlobalMembers.Mod2Vector(EstEstDin.VecVel)>=30.25f&&!this.m_bAnimFrenando&&EstEstDin.pSector!=null&&!EstEstDin.pSector.EsEscalera()&&EstEstDin.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(RADIO_CHARCO_PEATON_DEFECTO))&&!this.m_bDerribandoPuerta);
		   break;
	   }
	   return bPuedoFrenarPorOrden;
	}
	//Gestion de las diferentes formas de entrar en un modo
	private bool GestionaPasoAModo(CBicho.TEstadoFisico NuevoEstadoFisico)
	{
	   bool bCambiando=true;
	   // Must be set before ComienzaCambioDeModo, which reads it.
	   this.m_EstadoFisicoDestino=NuevoEstadoFisico;
	   // Looked up from the current physical state, which still holds the old mode because
	   // SetEstadoFisico runs only in FinalizaCambioDeModo.
	   TInfoTransicionModo infoTransicion=s_GestorCambioModo.GetInfoTransicionModo(this.m_pBicho.GetEstadoFisico(),this.m_EstadoFisicoDestino);
	   this.ComienzaCambioDeModo();
	   // uint.MaxValue means the state pair has no sequence.
	   if(infoTransicion.uSecuencia!=uint.MaxValue)
	   {
		  this.PonSecuenciaLibre(infoTransicion.uSecuencia,-1);
		  this.SetEstadoSTIN_CAMBIANDO_MODO();
		  this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);	
		}
		else
		{
			bCambiando=false;
			this.m_uTipoActividad=CBicho.ACTIVIDAD_TransicionEntreModos;//para que no se confunda con el desenko de ningun otro tipo
			this.FinalizaCambioDeModo();
	    }
		this.AnulaInclinacionHumanoSubitamente();
         return bCambiando;
	}
	//PRIVADO
	private void ComienzaCambioDeModo()
	{

	   // For crouching and lying, the sector criterion is chosen here, with the _ALAMBRADA variant
	   // when AtraviesaAlambradas is true. FinalizaCambioDeModo sets no criterion for these two
	   // modes, so this is the only place it changes for them.
	   if(this.m_EstadoFisicoDestino==CBicho.TEstadoFisico.FST_AGACHADO)
	   {
		  if(this.AtraviesaAlambradas()) 
	      {
		     this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO_ALAMBRADA);
		  }
	      else
	      {
		     this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO);
		  }
	   }
	   else if(this.m_EstadoFisicoDestino==CBicho.TEstadoFisico.FST_TUMBADO)//en tumbado es como si pudiera ser interior
	   {
		  if(this.AtraviesaAlambradas()) 
	      {
		     this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO_ALAMBRADA);
		  }
	      else
	      {
		     this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_AGACHADO);
		  }
	   }
	   this.m_uTipoActividad=CBicho.ACTIVIDAD_TransicionEntreModos;
		// Collision radius and offset switch to the destination values at the start, so they apply
		// during the transition sequence too.
		this.m_fRadioZonaChoque=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino).fRadioChoque;
		this.m_fOffsetZonaChoque=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino).fOffsetChoque;
		TInfoModoDestino infoModo=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino);
		// Height changes here when bCambioAlturaAPriori is set, and at the end of
		// FinalizaCambioDeModo when it is not. When both methods run, the destination height is
		// applied once per change.
		if(infoModo.bCambioAlturaAPriori)
		{
		       this.CambiaAlturaBicho(infoModo.fAlturaBicho,infoModo.fAlturaBichoRender,infoModo.bCharco);
		}
	}

	//PRIVADO
	private void FinalizaCambioDeModo()
	{
      // Removes the sequence and animation overrides used during the transition before the new
      // state is committed.
      this.QuitaSecuenciaLibre();
	  this.m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
	  this.m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
	  this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
	  // This check and the window dummy check read the state being left, because SetEstadoFisico
	  // runs only after them.
	  if(this.m_pBicho.GetEstadoFisico()==CBicho.TEstadoFisico.FST_BUCEANDO)
	  {
        this.AnulaInclinacionHumanoSubitamente();
	  }
	  if(s_GestorCambioModo.GetInfoModoDestino(this.m_pBicho.GetEstadoFisico()).bPoneDummyEnVentana)
	  {
		 Misc.QuitaDummyDeVentana(this.m_pBicho);
	  }
      this.m_pBicho.SetEstadoFisico(this.m_EstadoFisicoDestino);
	  this.m_fRadioZonaChoque=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino).fRadioChoque;
	  this.m_fOffsetZonaChoque=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino).fOffsetChoque;
      // Each non-empty case sets the activity type and m_bApartableInterno, and goes idle; most
      // also set a motor sub-mode and a sector criterion. Modes with empty cases keep these fields
      // as they were and only get the new physical state, collision values and height.
      switch(this.m_EstadoFisicoDestino)
      {
         case CBicho.TEstadoFisico.FST_ANDANDO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
            this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
			// A creature that crosses fences but never crouches gets the literal criterion 5
			// instead of the walking one.
			if(this.AtraviesaAlambradas()&&this.m_pBicho.EsBichoQueNoSeAgacha()) //NO ATRAVIESA ALAMBRADAS (5) SINO PUEDE SER INTERIOR
			{
		       this.SetCriterioValidezSectores(5u);
			}
			else
		    {
		       this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
			}
            this.m_bApartableInterno=true;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break;
        case CBicho.TEstadoFisico.FST_AGACHADO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
            this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO;
            this.m_bApartableInterno=true;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break;
		case CBicho.TEstadoFisico.FST_NADANDO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
            this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
		    // Swimming uses the literal criterion 1, as do the water-landing methods below.
		    this.SetCriterioValidezSectores(1u);
            this.m_bApartableInterno=true;
            this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
        case CBicho.TEstadoFisico.FST_BUCEANDO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Nadando;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_BUCEANDO);
		    this.m_AcelAng3DFree=TAngulo.MakeAnguloGrados(0.5f);
		    this.m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
			this.m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);
            this.m_bApartableInterno=false;//Para evitar casos con jugador bucendo y bicho al lado que no sea bucendo
            this.m_UsaAnim.Confirma();//se hace antes porque si el bicho a la vuelta no puede volver a modo bucendo, no da tiempo a hacerlo en el Finalizacion comun
            this.SetEstadoSTIN_KEYCONTROLLED_3DFREE();    
        break;
		case CBicho.TEstadoFisico.FST_ENCORVADO://A modo Encorvado
		    this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
		    this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ENCORVADO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
		    this.m_bApartableInterno=true;
		    this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
        case CBicho.TEstadoFisico.FST_ARRODILLADO:
            // Static modes set m_ModoEstaticoMotor and leave m_ModoHorizontalMotor unchanged.
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_ARRODILLADO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
	    break;
        case CBicho.TEstadoFisico.FST_TUMBADO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_TUMBADO;
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
	    break;
		case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
			this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VENTANA_ABAJO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break; 
		case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
			this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VENTANA_LATERAL;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break;
        case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
           this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_VIGILANDO_VENTANA;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();        
        break;
		case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO://EN PRINCIPIO ESTE MODO NO ES PARA LOS LLUVIOSOS
            // No motor sub-mode is set for this mode; only the activity type marks it.
            this.m_uTipoActividad=CBicho.ACTIVIDAD_AndandoDeLado;
	        this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=true;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break;
        case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_ABAJO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_LATERAL;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_PARAPETADO_ALTO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		 case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
            this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
     	break;
		case CBicho.TEstadoFisico.FST_BUSCANDO_EN_VENTANA:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Estatico;
            this.m_ModoEstaticoMotor=ModoEstaticoMotor.MODO_ESTATICO_MOTOR_BUSCANDO_EN_VENTANA;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
            this.m_bApartableInterno=false;
            this.SetEstadoSTIN_SIN_HACER_NADA();
        break;
		case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
			// Of the four _HABITACULO states, only FST_EN_EXTERIOR_HABITACULO sets a sector
			// criterion.
			this.m_uTipoActividad=CBicho.ACTIVIDAD_Habitaculo;
			this.m_bApartableInterno=false;
			this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
			this.m_uTipoActividad=CBicho.ACTIVIDAD_Habitaculo;
			this.m_bApartableInterno=false;
			this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_ENHABITACULO:
			this.m_uTipoActividad=CBicho.ACTIVIDAD_Habitaculo;
			this.m_bApartableInterno=false;
			this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
            this.m_uTipoActividad=CBicho.ACTIVIDAD_Habitaculo;
		    this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
			this.m_bApartableInterno=false;
			this.SetEstadoSTIN_SIN_HACER_NADA();
		break;
		case CBicho.TEstadoFisico.FST_ESCALANDO:
		break;
		case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
		break;
        case CBicho.TEstadoFisico.FST_VOLANDO:
        break;
        case CBicho.TEstadoFisico.FST_CAYENDO:
        break;
        case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
        break;
        case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
        break;
        case CBicho.TEstadoFisico.FST_PEGADO_PARED:
        break;
        case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
        break;
        case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
        break;
        case CBicho.TEstadoFisico.FST_TREPANDO:
        break;
        case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
        break;
        case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
        break;
        case CBicho.TEstadoFisico.FST_SALTANDO:
        break;
        case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
        break;
        case CBicho.TEstadoFisico.FST_PEGANDOSE_A_FACHADA:
        break;
        case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
        break;
		case CBicho.TEstadoFisico.FST_ENFACHADA:
		break;
	  }
	  TInfoModoDestino infoModo=s_GestorCambioModo.GetInfoModoDestino(this.m_EstadoFisicoDestino);
	  if(!infoModo.bCambioAlturaAPriori)
	  {
		 // A table height of exactly 50 is replaced by this creature's own m_fAlturaEnPie, while
		 // the render height and bCharco still come from the table.
		 if(infoModo.fAlturaBicho==50.0f)
			CambiaAlturaBicho(this.m_fAlturaEnPie,infoModo.fAlturaBichoRender,infoModo.bCharco);
		 else
		    this.CambiaAlturaBicho(infoModo.fAlturaBicho,infoModo.fAlturaBichoRender,infoModo.bCharco);
	  }
	}

	/// <summary>
	/// Commits walking directly after surfacing, without the transition table; activity type and
	/// collision values are left as they were.
	/// </summary>
	private void TerminaDeEmerger()
	{
		this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
		this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
		this.PonModoQuietoDePie();
		this.SetCriterioValidezSectores((uint)TiposFuncionVolumenValido.PF_VOLVALIDO_ANDANDO);
	}

	/// <summary>
	/// Called on landing in water: splashes, switches to swimming and completes the order, or
	/// decides from the fall distance to dive.
	/// </summary>
	private void CaeSobreAgua(bool bPreferentementeBucear)
	{
	   this.CreaChofAgua(this.m_pBicho.m_DescPos.Posicion,this.m_pBicho.GetSector());
	   this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
	   this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
	   this.m_bApartableInterno=true;
	   this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
	   this.QuitaSecuenciaLibre();
		this.SetCriterioValidezSectores(1u);
	   float fVelZ;
	   int iEscenarioDestino=Globals.g_pMundo.CalcEscenarioDestinoBuceo(this.m_pBicho.GetSector());
	   float fDistanciaCaidaSumergirse=Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIA_CAIDA_SUMERGIRSE;
	   TSector pSectorBuceo=null;
	   // Diving needs a fall of at least DISTANCIA_CAIDA_SUMERGIRSE, measured as |m_fZInicioCaida
	   // − z|, and a dive scenario other than -1. With a threshold of 200, falling from z 500 to
	   // 320 covers 180, so the creature stays at the surface.
	   if(Unity.Mathematics.math.abs(this.m_fZInicioCaida-this.m_pBicho.m_DescPos.Posicion.z)>=fDistanciaCaidaSumergirse&&iEscenarioDestino!=-1)//se sumerge
	   {
		   pSectorBuceo=this.ModoBucearValido(this.m_pBicho.m_DescPos.Posicion,iEscenarioDestino);
	   }
	   if(pSectorBuceo!=null)
	   {
	      // The fall speed is scaled by 1.5; when its magnitude exceeds MAX_VEL_Z_AL_SUMERGIRSE it
	      // is replaced by the fixed values below.
	      fVelZ=this.m_fVelZ*1.5f;
	      if(Unity.Mathematics.math.abs(fVelZ)>MAX_VEL_Z_AL_SUMERGIRSE)
	      {
		     fVelZ=fVelZ<0.0f?-35.0f:MAX_VEL_Z_AL_SUMERGIRSE;
	      }
	      this.m_pBicho.SetRecienSumergido(true);
	      this.m_bActualizarRecienEmergido=true;
	      // When diving is not preferred, the creature dives and then surfaces, with
	      // m_bTransferirAlEmerger set for the transfer on emerging. Only the preferred dive
	      // completes the order here.
	      this.m_bTransferirAlEmerger=!bPreferentementeBucear;
	      if(bPreferentementeBucear)
	      {
		     this.PonteABucear(this.m_pBicho.m_DescPos.Posicion,pSectorBuceo,this.m_pBicho.GetAngulo(),fVelZ);
			 this.DaOrdenPorCumplida();
	      }
	      else
	      {
		      this.PonteABucearParaLuegoEmerger(this.m_pBicho.m_DescPos.Posicion,pSectorBuceo,this.m_pBicho.GetAngulo(),fVelZ);
	      }
		  this.SetSumergirse(false);
	   }
	   else
	   {
		  // Without a valid dive sector, the creature stops at the surface and the order
		  // completes.
		  this.SetEstadoSTIN_PUNTOALCANZADO();
	      this.SetAnimModoHorizontalParado();
		  this.DaOrdenPorCumplida();
	   }
	   this.SetSumergirse(false);
	}

	/// <summary>
	/// Landing from a ladder has no dive branch. The z is snapped to the sector height at the
	/// current x,y and confirmed, and the order completes. m_EstadoEstaticoDinamico.pSector must be
	/// set.
	/// </summary>
	public override void CaeSobreAguaDesdeEscala(bool bChapotear)
	{
	   if(bChapotear)
	   {
		  CreaChofAgua(this.m_pBicho.m_DescPos.Posicion,this.m_pBicho.GetSector());
	   }
	   this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
	   this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
	   this.m_bApartableInterno=true;
	   this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
	   this.QuitaSecuenciaLibre();
		this.SetCriterioValidezSectores(1u);
	   this.m_EstadoEstaticoDinamico.Posicion.z=this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion.x,this.m_EstadoEstaticoDinamico.Posicion.y);
	   this.ConfirmaEstadoEstatico();
	   this.SetEstadoSTIN_PUNTOALCANZADO();
	   this.SetAnimModoHorizontalParado();
		this.DaOrdenPorCumplida();
	   this.SetSumergirse(false);
	}

	/// <summary>
	/// Same steps as CaeSobreAguaDesdeEscala, used for the Gancho landing.
	/// </summary>
	private void CaeSobreAguaDesdeGancho(bool bChapotear)
	{
	   if(bChapotear)
	   {
		  CreaChofAgua(this.m_pBicho.m_DescPos.Posicion,this.m_pBicho.GetSector());
	   }
	   this.m_uTipoActividad=CBicho.ACTIVIDAD_Normal;
	   this.m_ModoHorizontalMotor=CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
	   this.m_bApartableInterno=true;
	   this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
	   this.QuitaSecuenciaLibre();
		this.SetCriterioValidezSectores(1u);
	   this.m_EstadoEstaticoDinamico.Posicion.z=this.m_EstadoEstaticoDinamico.pSector.GetAltura(this.m_EstadoEstaticoDinamico.Posicion.x,this.m_EstadoEstaticoDinamico.Posicion.y);
	   this.ConfirmaEstadoEstatico();
	   this.SetEstadoSTIN_PUNTOALCANZADO();
	   this.SetAnimModoHorizontalParado();
		this.DaOrdenPorCumplida();
	   this.SetSumergirse(false);
	}
	
	/// <summary>
	/// Finishes any transition still running before starting a new one, so FinalizaCambioDeModo
	/// commits the earlier destination first. When walking needs no sequence, the order completes
	/// at once.
	/// </summary>
	private void PonteAAndar()//la uso en varios sitios
	{
		this.m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
		if(this.m_uTipoActividad==CBicho.ACTIVIDAD_TransicionEntreModos)
		{
			this.FinalizaCambioDeModo();
		}
		if(!this.GestionaPasoAModo(CBicho.TEstadoFisico.FST_ANDANDO))////////MODO ANDANDO
		{
			this.DaOrdenPorCumplida();
		}
	}
	/// <summary>
	/// Places the creature in the sector's scenario at Pos and Ang, then runs ComienzaCambioDeModo
	/// and FinalizaCambioDeModo back to back, so walking takes effect with no transition sequence.
	/// Calling Comienza first keeps its effects, such as collision values and any height change
	/// made a priori.
	/// </summary>
	private void PonteAAndarDirectamente(TVector3 Pos,TSector pSector,TAngulo Ang)
	{
		this.m_pBicho.Transfer(pSector.GetIndiceEscenario(),Pos,pSector);
		this.m_EstadoEstaticoDinamico.Posicion=Pos;
		this.m_EstadoEstaticoDinamico.pSector=pSector;
		this.m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
		this.ConfirmaEstadoEstatico();
		this.m_EstadoFisicoDestino=CBicho.TEstadoFisico.FST_ANDANDO;
		this.ComienzaCambioDeModo();
		this.FinalizaCambioDeModo();
		this.m_UsaAnim.Confirma();
	}
	
	/// <summary>
	/// Same as PonteAAndarDirectamente for crouching. Here ComienzaCambioDeModo is also what sets
	/// the crouching sector criterion, which FinalizaCambioDeModo does not set.
	/// </summary>
	private void PonteAgachadoDirectamente(TVector3 Pos,TSector pSector,TAngulo Ang)
	{
		this.m_pBicho.Transfer(pSector.GetIndiceEscenario(),Pos,pSector);
		this.m_EstadoEstaticoDinamico.Posicion=Pos;
		this.m_EstadoEstaticoDinamico.pSector=pSector;
		this.m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
		this.ConfirmaEstadoEstatico();
		this.m_EstadoFisicoDestino=CBicho.TEstadoFisico.FST_AGACHADO;
		this.ComienzaCambioDeModo();
		this.FinalizaCambioDeModo();
		this.m_UsaAnim.Confirma();
	}
	
}
