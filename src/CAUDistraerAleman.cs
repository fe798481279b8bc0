/*
 * Drives an allied character's distraction action as a small state machine. An order handler
 * checks the target, then acts at once, starts an approach or starts a turn, and sets m_uEstado.
 * Each Run call polls the movement or animation manager for the current state and either advances
 * or ends the action. The action can distract a creature, or tell the creature already distracted
 * to look at or walk to a point; that path goes through a turn plus a timed sequence before the
 * message is sent. Every exit goes through IniciaDesactivacion, which undoes the sequence and
 * movement and returns to INACTIVA.
 */
using System;

public class CAUDistraerAleman : CAcUsuario
{
  /// <summary>
  /// Distance threshold passed to EstoyCercaDe both when an order arrives and while approaching;
  /// within it the character stops and faces or acts instead of walking further.
  /// </summary>
  private const float MAX_DISTANCIA_DISTRAER2    = 5000.0f;  
  /// <summary>
  /// Angle margin passed to Misc.CompruebaEstaEncaradoABicho; when the character already faces the
  /// target within it, the turn state is skipped and the message is sent at once.
  /// </summary>
  private const float MARGEN_ANGULO              = 2.0f;
  
  /// <summary>
  /// Phase of the action that Run dispatches on; INACTIVA means the action is off, as
  /// CompruebaEstasActiva reports.
  /// </summary>
  private enum TEstado
  {
    INACTIVA    = 0,
    
		YENDO_A_DISTRAER = 1,
		GIRANDO_PARA_DISTRAER = 2,
		YENDO_A_PUNTO = 3,
		/// <summary>
		/// FRENANDO and FRENANDO_YENDO_A_PUNTO are entered only from GestionaOrdenDejaDeIr, coming
		/// from YENDO_A_DISTRAER and YENDO_A_PUNTO respectively.
		/// </summary>
		FRENANDO = 4,
		FRENANDO_YENDO_A_PUNTO = 5,
		/// <summary>
		/// Entered only from GIRANDO_PARA_DISTRAER after a sequence was set; waits for the
		/// animation to stop executing.
		/// </summary>
		ESPERANDO_ANIMACION = 6
  }
  
  /// <summary>
  /// Selects which message Pri_MandaMensaje sends once the target is reached and faced; NADA, set
  /// by BorraVars, sends nothing.
  /// </summary>
  private enum THacer
  {
		DISTRAER    = 0,
		ORDENAR_QUE_MIRE = 1,
		ORDENAR_QUE_VAYA = 2,
		NADA = 3
  }

  private TEstado                m_uEstado          = TEstado.INACTIVA;
  private THacer                 m_uHacerAAleman;
  /// <summary>
  /// Creature the message goes to; for the look and walk orders it is copied from the creature
  /// already recorded as distracted.
  /// </summary>
  private CBicho                 m_pBichoADistraer = null;
  /// <summary>
  /// True while this action owns a sequence set with PonSecuencia, so IniciaDesactivacion and
  /// GestionaOrdenIrAPunto know to call QuitaSecuencia.
  /// </summary>
  private bool                   m_bSePusoSecuencia = false;
  /// <summary>
  /// Point forwarded with MSG_DIRIGIR_MIRADA or MSG_DIRIGIR_ANDAR, and also the point the character
  /// turns towards before sending it.
  /// </summary>
  TDescriptorPosicion            m_PosAOrdenar = new TDescriptorPosicion();

  
  public CAUDistraerAleman (  )
  {
   
  }
  
  

  /// <summary>
  /// Tears down only when IsOk reports the action was set up; LiberaVars runs before base.End.
  /// </summary>
  public override void End()
  {
    if ( IsOk() )
    {
      LiberaVars();
      base.End();
    }
  }
  
  public override Int32 Init ( CMsb pMsb )
  {
    // Fields are reset before base.Init so the action starts inactive even if the base fails; the
    // eight sounds are preloaded only when the base returns RET_OK.
    BorraVars();
    Int32 Res = base.Init ( pMsb );
		
			if (Res == Base.RET_OK){
				PrimSonidos.PreloadSonido(Base.STR2FLI('E','S','E','1'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('E','S','E','2'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('E','S','E','3'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('E','S','M','A'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('E','S','V','A'));

				PrimSonidos.PreloadSonido(Base.STR2FLI('N','A','E','1'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('N','A','E','2'));
				PrimSonidos.PreloadSonido(Base.STR2FLI('N','A','E','3'));
			}
				
    return ( Res );
  }

  public override Int32 Attach	( CBicho pBicho, CComporUsuario	pComporUsuario )
  {
    // Returns 0 when base.Attach returns 0 and 1 for any other result; BorraVars runs first so a
    // reattached action starts INACTIVA.
    Int32 Res  = 1;

    BorraVars ();

    if ( 0 == base.Attach ( pBicho, pComporUsuario ) )
    {    	
    	Res = 0;
    }

    return ( Res );
  }

  public override void Run ()
  {
    base.Run();
    // The base runs first; INACTIVA has no case, so an inactive action does nothing here. A
    // handler may change m_uEstado, which takes effect on the next call.
    switch ( m_uEstado )
    {
      case TEstado.YENDO_A_DISTRAER       : Run_YendoADistraer(); break;
      case TEstado.GIRANDO_PARA_DISTRAER  : Run_GirandoParaDistraer(); break;
      case TEstado.YENDO_A_PUNTO          : Run_YendoAPunto(); break;
      case TEstado.FRENANDO               : Run_Frenando(); break;
      case TEstado.FRENANDO_YENDO_A_PUNTO : Run_FrenandoYendoAPunto(); break;
      case TEstado.ESPERANDO_ANIMACION    : Run_EsperandoAnimacion(); break;
    }
  }

	public override bool RecibeMensaje ( Int32 iMensaje, System.Object objParam )
	{
    bool Res = true;

		switch ( (TMensaje)iMensaje )
		{
			// Both handled messages end the action; this one also clears the record of the
			// distracted creature, so later look or walk orders find no target.
			case TMensaje.MSG_NO_ME_DISTRAIGAS :
			{
				if ( m_pComporUsuario.GetBichoDistraido() != null )
				{
					m_pComporUsuario.SetBichoDistraido( null );
				}
				IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
			}
		  break;
    
		case TMensaje.MSG_HAS_SIDO_DESCUBIERTO_ESPIA :
		{
			IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		}
	  break;
    
		// Unhandled messages go to the base, whose result is returned.
		default : 
			Res = base.RecibeMensaje ( iMensaje, objParam );
			break;
		}

    return ( Res );
	}
	
  public override bool RecibeOrdenUsuario ( TOrdenUsuario pOrdenUsuario )
  {
    bool Res = true;

    // Returns false only for verbs not listed here, so the caller knows the order was not taken.
    switch ( pOrdenUsuario.m_Verbo )
    {
      case TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO:       
      {
      	GestionaOrdenDistraeAleman ( pOrdenUsuario );
      }
      break;

      case TOrdenUsuario.Verbo.Val.V_ORDENA_IR_A_PUNTO:
      {
      	GestionaOrdenHacerIrAPunto ( pOrdenUsuario );
      } 
      break;

      case TOrdenUsuario.Verbo.Val.V_ORDENA_MIRAR:
      {
      	GestionaOrdenHacerMirar( pOrdenUsuario );
      } 
      break;


      case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:            
      {
      	GestionaOrdenDejaDeIr ( pOrdenUsuario );
      }
      break;
    
      // Handled the same way as MSG_NO_ME_DISTRAIGAS.
      case TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER:      
      {
				if ( m_pComporUsuario.GetBichoDistraido() != null )
				{
					m_pComporUsuario.SetBichoDistraido( null );
				}
				IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
      }
      break;
    
      // Plain movement to a point; it does not set m_pBichoADistraer or m_uHacerAAleman.
      case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO:      
      {
      	GestionaOrdenIrAPunto ( pOrdenUsuario );
      }
      break;

      default: 
      {
        Res = false;
      }
      break;
    }
      
    return ( Res );
  }

  public override void IniciaActivacionPorOrdenUsuario ( TOrdenUsuario pOrdenUsuario )
  {
    // Activation is just the first order, so the verb decides which state the action starts in.
    RecibeOrdenUsuario ( pOrdenUsuario );
  }

  /// <summary>
  /// Single exit path for every branch: drops the target, removes the sequence if this action set
  /// one, stops movement and marks the action inactive. m_uHacerAAleman and m_PosAOrdenar keep
  /// their values; each order handler that uses them sets them again.
  /// </summary>
  public override void IniciaDesactivacion ( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION )
  {
    m_pBichoADistraer = null;
    
	  if ( m_bSePusoSecuencia )
		{
		  m_pComporUsuario.QuitaSecuencia();
	    m_bSePusoSecuencia = false;
		}

    m_pComporUsuario.Para();
    
    m_uEstado = TEstado.INACTIVA;
  }
  public override bool CompruebaEstasActiva()
  {
    return ( m_uEstado != TEstado.INACTIVA );
  }
  public override bool CompruebaPuedesSerDesactivada()
  {
    // Always allows deactivation, unlike CAUEmpujar, which refuses while pushing.
    return( true );
  }

  /// <summary>
  /// Adds to the ally info whether the character is hidden or in melee, read from the user
  /// behaviour flags.
  /// </summary>
  public override void RellenaInfoAliado ( TInfoAliado	pInfoAliado )
  {
	  base.RellenaInfoAliado ( pInfoAliado );
	  if ( m_pComporUsuario.GetFlagsUsuario().IsSet(CComporUsuario.TFlagsUsuario.Val.FU_ESCONDIDO) )
	  {
	    pInfoAliado.FlagsGenerales.Set ( TInfoAliado.FL_ESCONDIDO );
	  }
	  if ( m_pComporUsuario.GetFlagsUsuario().IsSet(CComporUsuario.TFlagsUsuario.Val.FU_EN_ACCION_CUERPO_A_CUERPO) )
	  {
	    pInfoAliado.FlagsGenerales2.Set ( TInfoAliado.FL_CCUERPO );
	  }
  }
  
  public override IdAU.Val GetId()
  {
    return ( IdAU.Val.ID_AU_DISTRAER_ALEMAN );
  }
  
  /// <summary>
  /// On read, fields are reset first so loaded values land on a clean state. The field order below
  /// must match between writing and reading; the enums are stored as single bytes and the target as
  /// a pointer reference. Always returns 0, whatever the base returned.
  /// </summary>
  public override Int32 Serialise	( ISavRW _pRW )
  {
    if ( _pRW.IsReading() )
    {
      BorraVars();
    }
    
		base.Serialise( _pRW );
	  
	  if ( IsOk() )
	  {
      // Variables internas
      m_uEstado          = (TEstado)_pRW.savType ( (Byte)m_uEstado );
      m_uHacerAAleman    = (THacer)_pRW.savType ( (Byte)m_uHacerAAleman );
		  
		  m_pBichoADistraer  = _pRW.savPtr ( m_pBichoADistraer );

      m_bSePusoSecuencia = _pRW.savType ( m_bSePusoSecuencia );
      m_PosAOrdenar.Serialise ( _pRW );
	  }
	  
    return ( 0 );
  }
  
  /// <summary>
  /// Default state used by Init, Attach and loading: inactive, no target, no order, a zero point
  /// with no sector, and no sequence.
  /// </summary>
  private void BorraVars ()
  {
    m_uEstado          = TEstado.INACTIVA;
    m_pBichoADistraer  = null;
    m_uHacerAAleman    = THacer.NADA;
    m_PosAOrdenar.Posicion = TVector3.Zero;
    m_PosAOrdenar.pSector = null;
    m_bSePusoSecuencia = false;
  }
  private void LiberaVars()
  {
  }

  /// <summary>
  /// Each frame while approaching, the target must exist, be alive and still be flagged
  /// distractible, or the action ends. Reaching it means being within MAX_DISTANCIA_DISTRAER2 or
  /// the movement reporting completed; a failed movement ends the action. On arrival the character
  /// sends at once if already facing, otherwise it turns and moves to GIRANDO_PARA_DISTRAER.
  /// </summary>
  private void Run_YendoADistraer()
  {
    bool bSeguir = true;
  
    bool ADistraerAlcanzado = false;
    
    if ( m_pBichoADistraer != null)
    {
      if ( ( !m_pBichoADistraer.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_MUERTO) ) &&
           ( m_pBichoADistraer.GetFlagsCursor().IsSet( CBicho.TFlagsCursor.FL_CUR_DISTRAIBLE ) ) )
      {
 	      ADistraerAlcanzado = m_pComporUsuario.EstoyCercaDe( m_pBichoADistraer, MAX_DISTANCIA_DISTRAER2 );
        if ( !ADistraerAlcanzado )
        {
 	        switch ( m_pComporUsuario.GetEstadoMovimiento () )
	        {
		        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO : ADistraerAlcanzado = true;  break;
				    case CGestorMovimiento.TEstadoEjec.STE_FALLADO  : bSeguir            = false; break;
				  }
				}
      }
      else 
      {
        bSeguir = false;
      }
    }
    else 
    {
      bSeguir = false;
    }
    
    if ( bSeguir )
    {
      if ( ADistraerAlcanzado )
      {
		    // Stopping first cancels the rest of the path before the facing check or the turn.
		    m_pComporUsuario.Para();
		               
		    if ( Misc.CompruebaEstaEncaradoABicho ( m_pBicho, m_pBichoADistraer, MARGEN_ANGULO ) )
		    {
          Pri_MandaMensaje ( m_pBichoADistraer );
		      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		    }
		    else
		    {
   	      m_pComporUsuario.EncaraHaciaPosicion ( m_pBichoADistraer.GetpDescPos() );
		      m_uEstado = TEstado.GIRANDO_PARA_DISTRAER;
		    }
      }
      else
      {
        // Nos esperamos
      }
    }
    else
    {
		  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
  }
  /// <summary>
  /// Waits for the turn to finish. While a sequence is set, as with the look and walk orders, the
  /// target only has to be alive, not distractible. With a sequence, the message waits until
  /// LlegoMomentoAvisar allows it and the action then waits for the animation; without one, it is
  /// sent as soon as the turn completes and the action ends. A failed turn ends it without a
  /// message.
  /// </summary>
  private void Run_GirandoParaDistraer()
  {    
    if ( ( m_pBichoADistraer != null ) && ( !m_pBichoADistraer.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_MUERTO) ) )
    {
      if ( ( m_pBichoADistraer.GetFlagsCursor().IsSet( CBicho.TFlagsCursor.FL_CUR_DISTRAIBLE ) ) || ( m_bSePusoSecuencia ) )
      {
	      switch ( m_pComporUsuario.GetEstadoMovimiento () )
		    {
			    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        { 
          if ( m_bSePusoSecuencia )
          {
            // If the turn completes before the timing moment, the state is kept and the check
            // repeats on the next frame.
            if ( LlegoMomentoAvisar() )
            {
              Pri_MandaMensaje ( m_pBichoADistraer );
              m_uEstado = TEstado.ESPERANDO_ANIMACION;
            }
          }
          else
          {
            Pri_MandaMensaje ( m_pBichoADistraer );
            
		        IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		      }
		    }
		    break;
    
			  case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			  {
			    IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
			  }
			  break;
			}
		}
		else
		{
		  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		}
		
	}
	else
	{
		IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
	}
  }
  /// <summary>
  /// Walking to a point. For the character identified as ID_NATACHA, the distraction record is
  /// dropped as soon as TestVisibilidadBicho fails between the distracted creature and this one.
  /// The action ends when movement reports completed or failed; otherwise it keeps waiting.
  /// </summary>
  private void Run_YendoAPunto()
  {
	  CGestorMovimiento.TEstadoEjec EstadoMov = m_pComporUsuario.GetEstadoMovimiento();
	  
	  if ( IdAliado.GetIdAliadoPorBicho ( m_pBicho ) == IdAliado.Val.ID_NATACHA )
	  {
      CBicho pBichoADistraer = m_pComporUsuario.GetBichoDistraido();
	    if ( pBichoADistraer != null )
	    {
	      if ( !TestVisibilidad.TestVisibilidadBicho ( pBichoADistraer, m_pBicho ) )
	      {
	      	m_pComporUsuario.SetBichoDistraido ( null );
	      }
      }
    }    

		switch ( EstadoMov)
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO : 
			  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION ); 
			break;

			case CGestorMovimiento.TEstadoEjec.STE_FALLADO  : 
			  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION ); 
			break;
			
			default: break;
		}
	}
  /// <summary>
  /// Reached from YENDO_A_DISTRAER after Frena; ends only on completed or failed, so any other
  /// movement report keeps it waiting.
  /// </summary>
  private void Run_Frenando()
  {
	  switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO : 
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO :
			  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION ); 
			break;
		}
  }
  /// <summary>
  /// Reached from YENDO_A_PUNTO after Frena; unlike Run_Frenando, any report other than executing
  /// ends the action.
  /// </summary>
  private void Run_FrenandoYendoAPunto ()
  {
	  switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
		  case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
		  {
		  }
		  break;
    
      default:
      {
			  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION ); 
      }
      break;
    }
  }
  /// <summary>
  /// Ends once the animation is no longer executing; IniciaDesactivacion then removes the sequence
  /// set by the look or walk order.
  /// </summary>
  private void Run_EsperandoAnimacion()
  {
	  switch ( m_pComporUsuario.GetEstadoAnim () )
		{
		  case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
		  {
		  }
		  break;
    
      default:
      {
			  IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION ); 
      }
      break;
	  }
	}
	
	/// <summary>
	/// Starts a distraction of the creature named in the order. If it is in range and already
	/// faced, the message goes out at once and the action ends without using Run. In range but not
	/// faced, the character turns. Out of range, it walks towards the creature, running when the
	/// order mode is CORRE. Each refused path plays the negation effect and ends.
	/// </summary>
	private void GestionaOrdenDistraeAleman ( TOrdenUsuario pOrdenUsuario )
	{
    if ( pOrdenUsuario.u.pBicho != null )
    {
      m_pBichoADistraer  = pOrdenUsuario.u.pBicho;
      m_uHacerAAleman    = THacer.DISTRAER;
      
 	    bool m_bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

      if ( m_pBichoADistraer != null )
      {
		    
 	      bool ADistraerAlcanzado = m_pComporUsuario.EstoyCercaDe( m_pBichoADistraer, MAX_DISTANCIA_DISTRAER2);

		    if ( ADistraerAlcanzado )
		    {
			    if ( Misc.CompruebaEstaEncaradoABicho ( m_pBicho, m_pBichoADistraer, MARGEN_ANGULO ) )
			    {
            Pri_MandaMensaje ( m_pBichoADistraer );
			      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
			    }
			    else
			    {
				    PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
		   	    m_pComporUsuario.EncaraHaciaPosicion ( m_pBichoADistraer.GetpDescPos() );
			      m_uEstado = TEstado.GIRANDO_PARA_DISTRAER;
			    }
		    }
		    else
		    {
		      // The movement call uses whichever logical state the behaviour reports as most
		      // suitable for moving.
		      CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
  
 				  int eRetVeteA = m_pComporUsuario.VeteABicho ( m_pBichoADistraer, m_bCorriendo, EstadoLogico, TTipoUso.USO_APROXIMAR);
		      if ( eRetVeteA == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
		      {
				    m_uEstado = TEstado.YENDO_A_DISTRAER;

				    PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
		      }
		      else
		      {
				    PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
		        IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		      }
		    }		 
      }
      else
      {
        IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
				PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
      }
    }
    else
    {
		  PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
  }
    
  /// <summary>
  /// In EL_NORMAL only, an approach or point walk brakes and waits in its braking state; other
  /// action states, such as turning, ignore the order. In any other logical state the action ends
  /// at once.
  /// </summary>
  private void GestionaOrdenDejaDeIr ( TOrdenUsuario pOrdenUsuario )
  {
    if ( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
    {
		  switch ( m_uEstado )
		  {
		    case TEstado.YENDO_A_DISTRAER   : 
			  {
			    m_uEstado = TEstado.FRENANDO;
			    m_pComporUsuario.Frena();
			  }
			  break;

		    case TEstado.YENDO_A_PUNTO      : 
			  {
			    m_uEstado = TEstado.FRENANDO_YENDO_A_PUNTO;
			    m_pComporUsuario.Frena();
			  }
			  break;

			  default: break;
			}
    }
    else
    {
	    IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
  }
  /// <summary>
  /// Walks to the ordered point without distracting. A sequence left by an earlier order is removed
  /// first, and a null sector fails. If the sector is not valid for ally movement,
  /// CSEC.PuntoValidoMasCercano fills pSecRes and PosDestino with the nearest valid point, which is
  /// used instead. After a successful move, the character identified as ID_ESPIA stops distracting.
  /// </summary>
  private void GestionaOrdenIrAPunto ( TOrdenUsuario pOrdenUsuario )
  {
 	  bool EsCorrer = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

    TVector3 PosDestino = pOrdenUsuario.u.Pos.Posicion;
    
    bool bFallado = false;
    
    TSector pSecRes = null;

    if ( m_bSePusoSecuencia )
    {
      m_bSePusoSecuencia = false;
      m_pComporUsuario.QuitaSecuencia();
    }
    
    if ( pOrdenUsuario.u.Pos.pSector != null )
		{
		  CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

		  if ( !CSEC.SectorEsValido( pOrdenUsuario.u.Pos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO, ( uint ) STipoSectorOp.TS_NINGUNO ) )
		  {
		    if ( CSEC.PuntoValidoMasCercano ( pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref pSecRes, ref PosDestino, TTipoMovilidad.TMOV_ALIADO, ( uint ) STipoSectorOp.TS_NINGUNO ) )
		    {
		      if ( m_pComporUsuario.VeteAPunto( PosDestino, pSecRes, EsCorrer, EstadoLogico ) == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
		      {
            if ( ( m_pComporUsuario.GetBichoDistraido() != null ) && ( IdAliado.GetIdAliadoPorBicho ( m_pBicho ) == IdAliado.Val.ID_ESPIA ) )
            {
              m_pComporUsuario.SetBichoDistraido( null );
            }
		      }
		      else
		      {
		        bFallado = true;
		      }
		    }
		    else
		    {
		      bFallado = true;
		    }
		  }
		  else
		  {
		    if ( m_pComporUsuario.VeteAPunto( pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, EsCorrer, EstadoLogico ) == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
		    {
            if ( ( m_pComporUsuario.GetBichoDistraido() != null ) && ( IdAliado.GetIdAliadoPorBicho ( m_pBicho ) == IdAliado.Val.ID_ESPIA ) )
            {
              m_pComporUsuario.SetBichoDistraido( null );
            }
		    }
		    else
		    {
		      bFallado = true;
		    }
		  }
		}
		else
		{
		  bFallado = true;
		}

    // Success plays the affirmation effect and waits in YENDO_A_PUNTO; any failure plays the
    // negation effect and ends.
    if ( !bFallado )
    {	
		  PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );		  
		  m_uEstado = TEstado.YENDO_A_PUNTO;
		}
		else
		{
		  PonerEfectoNegacion ( m_pBicho, TTiposSonidos.TS_NEGACION );
	    IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		}
  }
  
	/// <summary>
	/// Orders the creature already distracted to walk to a point; it needs both a distracted
	/// creature and a sector on the order. The point is stored, the TLPC_COGER_DOCUMENTO sequence
	/// is put on and the character turns towards the point, so Run_GirandoParaDistraer sends
	/// MSG_DIRIGIR_ANDAR when LlegoMomentoAvisar allows it.
	/// </summary>
	private void GestionaOrdenHacerIrAPunto ( TOrdenUsuario pOrdenUsuario )
	{  
    m_pBichoADistraer = m_pComporUsuario.GetBichoDistraido();
    m_uHacerAAleman = THacer.ORDENAR_QUE_VAYA;

    if ( ( m_pBichoADistraer != null ) && ( pOrdenUsuario.u.Pos.pSector != null ) )
    {
      m_PosAOrdenar.Posicion = pOrdenUsuario.u.Pos.Posicion;
      m_PosAOrdenar.pSector = pOrdenUsuario.u.Pos.pSector;
      
	    if ( m_pComporUsuario.EstoyCercaDe( m_pBichoADistraer, MAX_DISTANCIA_DISTRAER2) || ( m_pComporUsuario.GetBichoDistraido() != null ) )
	    {
 	      m_pComporUsuario.PonSecuencia ( (UInt32) EIds.TLPC_COGER_DOCUMENTO );
 	      m_bSePusoSecuencia = true;

	      // The turn is ordered even when already facing the point; it then ends at once and Run
	      // sends the order.
		PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );		  
	        m_pComporUsuario.EncaraHaciaPosicion ( m_PosAOrdenar );
		      m_uEstado = TEstado.GIRANDO_PARA_DISTRAER;
		  }
       else
		  {
		    // Approach branch: when YENDO_A_DISTRAER reaches the creature, Pri_MandaMensaje reads
		    // m_uHacerAAleman, set above, to pick the walk message.
		    bool m_bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

		    CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
  
 				  int eRetVeteA = m_pComporUsuario.VeteABicho(m_pBichoADistraer, m_bCorriendo, EstadoLogico, TTipoUso.USO_APROXIMAR);
		      if ( eRetVeteA == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
		      {
				    m_uEstado = TEstado.YENDO_A_DISTRAER;
		      }
		      else
		      {
				    PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
		        IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
		      }
		  }		 
    }
    else
    {
		  PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
	}

	/// <summary>
	/// Same flow as GestionaOrdenHacerIrAPunto, except that the message sent at the timing moment
	/// is MSG_DIRIGIR_MIRADA with the stored point.
	/// </summary>
	private void GestionaOrdenHacerMirar( TOrdenUsuario pOrdenUsuario )
	{  
    m_pBichoADistraer = m_pComporUsuario.GetBichoDistraido();
    m_uHacerAAleman = THacer.ORDENAR_QUE_MIRE;

    if ( ( m_pBichoADistraer != null ) && ( pOrdenUsuario.u.Pos.pSector != null ) )
    {
      m_PosAOrdenar.Posicion = pOrdenUsuario.u.Pos.Posicion;
      m_PosAOrdenar.pSector = pOrdenUsuario.u.Pos.pSector;
      
	    if ( m_pComporUsuario.EstoyCercaDe( m_pBichoADistraer, MAX_DISTANCIA_DISTRAER2) || ( m_pComporUsuario.GetBichoDistraido() != null ) )
	    {
 	      m_pComporUsuario.PonSecuencia ( (UInt32) EIds.TLPC_COGER_DOCUMENTO );
 	      m_bSePusoSecuencia = true;

		      PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
	        m_pComporUsuario.EncaraHaciaPosicion ( m_PosAOrdenar );
		      m_uEstado = TEstado.GIRANDO_PARA_DISTRAER;
		  }
      else
		  {
		    bool m_bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
  
		    CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
 				  int eRetVeteA = m_pComporUsuario.VeteABicho(m_pBichoADistraer, m_bCorriendo, EstadoLogico, TTipoUso.USO_APROXIMAR);
				  if ( eRetVeteA == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
				  {
		          PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );		  
				    m_uEstado = TEstado.YENDO_A_DISTRAER;
				  }
				  else
				  {
				    PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
		        IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
				  }
		  }		 
    }
    else
    {
		  PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
	}



	/// <summary>
	/// Sends the message chosen by m_uHacerAAleman to the target, with a special sound. Distracting
	/// passes this character as the parameter and records the target as distracted, which the look
	/// and walk orders later read; look and walk pass m_PosAOrdenar. NADA or a null target sends
	/// nothing.
	/// </summary>
	private void Pri_MandaMensaje ( CBicho pBichoADistraer )
	{
    if ( pBichoADistraer != null )
    {
      switch ( m_uHacerAAleman )
      {
        case THacer.DISTRAER :
        {
          pBichoADistraer.RecibeMensaje ( (Int32)TMensaje.MSG_DISTRAIDO_POR_ALEMAN, m_pBicho );
          m_pComporUsuario.SetBichoDistraido( pBichoADistraer );
          
		      // The distraction sound depends on whether this character is identified as ID_ESPIA.
		      if ( IdAliado.GetIdAliadoPorBicho( m_pBicho ) == IdAliado.Val.ID_ESPIA ) 
		      {
		        Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial ( m_pBicho, TTiposSonidosEspeciales.TS_ESPIA_DISTRAE );
		      }
		      else
		      { 
		        Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial ( m_pBicho, TTiposSonidosEspeciales.TS_NATACHA_DISTRAE );
		      }
        }
        break;
      
        case THacer.ORDENAR_QUE_MIRE :
        {
          pBichoADistraer.RecibeMensaje ( (Int32)TMensaje.MSG_DIRIGIR_MIRADA, m_PosAOrdenar );
          
			    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial ( m_pBicho, TTiposSonidosEspeciales.TS_ESPIA_MANDA_IR );
        }
        break;
        
        case THacer.ORDENAR_QUE_VAYA :
        {
          pBichoADistraer.RecibeMensaje ( (Int32)TMensaje.MSG_DIRIGIR_ANDAR, m_PosAOrdenar );
          
			    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial ( m_pBicho, TTiposSonidosEspeciales.TS_ESPIA_MANDA_MIRAR );
        }
        break;
      }
    }

	}
	
	/// <summary>
	/// True when no animation is executing, so the message still goes out once the animation stops.
	/// While one executes, it is true only if the TLPC_COGER_DOCUMENTO sequence has a time mark and
	/// is at it now; a sequence without a mark keeps returning false until its animation stops.
	/// </summary>
	private bool LlegoMomentoAvisar ()
	{
    bool Res = false;

    if ( m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO )
    {
      Res = true;
    }
    else
    {
 	    if ( m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo( (UInt32)EIds.TLPC_COGER_DOCUMENTO ) )
	    {		    
  	    if ( m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo( (UInt32)EIds.TLPC_COGER_DOCUMENTO, null ) )
  	    {
	        Res = true;
	      }
	    }
	  }

    return ( Res );
	}
}
