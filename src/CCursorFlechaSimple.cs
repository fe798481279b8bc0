// =========================================================
public class CCursorFlechaSimple : CCursorLogicoSimple
{
	public CCursorFlechaSimple()
	{
	
	}
		
	/// <summary>
	/// Clears this class's variables before the base class initializes; if IsOk is still false
	/// afterwards, returns 1 instead of Base.RET_OK so the caller can tell that initialization
	/// failed.
	/// </summary>
	public override int Init()
	{
		BorraVars();
		
		base.Init();
		if (!this.IsOk())
		{
			return 1;
		}
		
		return Base.RET_OK;
	}

	/// <summary>
	/// Releases variables and runs the base End only while IsOk holds, so calling End after a
	/// failed Init does nothing.
	/// </summary>
	public override void End()
	{
		if (this.IsOk())
		{
			LiberaVars();
			
			base.End();
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false;
	}
		
	/// <summary>
	/// The first matching case wins. A hidden ally gets SALIR_ESCONDITE whatever the terrain, then
	/// an auto-transfer sector gives PASO, then a sector in an escape zone gives ESCAPE. Deep-water
	/// or submarine terrain gives NADAR only for an ally with the swim flag that is not carrying
	/// something. With no selected creature the result stays DEFECTO.
	/// </summary>
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val eCursorGrafico = CursorGrafico.Val.DEFECTO;
		
		//--- 
		if( pBichoSeleccionado != null )
		{
			TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();	
						
			//---
			if( pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ESCONDIDO ))
			{
				eCursorGrafico = CursorGrafico.Val.SALIR_ESCONDITE;	
			}
			else if( pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsAutoTransferPeatones() ) 
			{
				eCursorGrafico = CursorGrafico.Val.PASO;
			}
			else if( pDescPosCursor.pSector != null && Globals.g_pMundo.GetIntendencia().GetZonasVisParaPlayer().EstaSecEnZonaConTipo(pDescPosCursor.pSector, CZonasVisParaPlayer.TZVP_HUIDA ))
			{
				eCursorGrafico = CursorGrafico.Val.ESCAPE;
			}
			else if( pDescPosCursor.pSector != null ) 
			{
				// The terrain type is a raw uint, so the enum values below are cast to uint before
				// comparing.
				uint uTipoTerreno = pDescPosCursor.pSector.GetTipoTerreno();
				
				//---- Swim => T_TERRENO_AGUA_PROFUNDA || T_TERRENO_SUBMARINO
				if( uTipoTerreno == (uint) TSector.TTerrenosVarios.T_TERRENO_AGUA_PROFUNDA || uTipoTerreno == (uint) TSector.TTerrenosVarios.T_TERRENO_SUBMARINO)
				{
					if( pInfoAliado != null )
					{
						if (pInfoAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_NADAR) && pBichoSeleccionado.GetEstadoFisico() != CBicho.TEstadoFisico.FST_LLEVANDO_ALGO) 
						{
							eCursorGrafico = CursorGrafico.Val.NADAR;
						}
					}
				}
			}
		}
		
		return eCursorGrafico;
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		return false;
	}

	/// <summary>
	/// One order is filled with defaults and reaches MandaOrden only when the click info and the
	/// selected creature exist and its physical state accepts clicks. For any event type the switch
	/// does not list, the default order is still sent.
	/// </summary>
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		TOrdenUsuario pOrden = new TOrdenUsuario();
		pOrden.RellenaValoresPorDefecto();

		if (pInfoPulsacion != null && pBichoSeleccionado != null && CompruebaEstaEnEstadoFisicoAdecuadoParaRecibirClick(pBichoSeleccionado))
		{
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					//////////////////////////////////////////////////////////////////////////
					// RB CLICK
					//////////////////////////////////////////////////////////////////////////
					SeleccionaVerboBotonDerecho(pOrden, pInfoPulsacion, pBichoSeleccionado);
					
					break;

				case TEvInput.TTipo.LEFTCLICK:
			
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					//////////////////////////////////////////////////////////////////////////
					// LB CLICK
					//////////////////////////////////////////////////////////////////////////
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}
					
					// Left-click verbs follow a fixed priority: leaving the hideout first, then
					// wall actions, then swimming or walking to the point.
					if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ESCONDIDO))
					{
						CBicho pBichoEscondite = pBichoSeleccionado.GetInfoAliado().pBichoEscondite;
						
						//Calculamos la posicion que nos lleva:
						if (pDescPosCursor != null && pDescPosCursor.iEsc == pBichoEscondite.m_nEscenario)
						{
							TAngulo AnguloResultado = CComporEscondite.GetAnguloSalidaEscondite(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, pBichoEscondite.GetPos());
							pOrden.u.Angulo.CopyFrom(AnguloResultado);
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO;
						}
						else
						{
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
						}

					}
					else if (CompruebaPuedePegarseAPared(pBichoSeleccionado, pDescPosCursor))
					{
						// If the default order has no position object for the wall data, one is
						// created before the cursor position, sector and wall are stored in it.
						if (pOrden.u.InfoPared.Pos == null)
						{
							pOrden.u.InfoPared.Pos = new TDescriptorPosicion();
						}
						pOrden.u.InfoPared.Pos.Posicion = pDescPosCursor.PosMundo;
						pOrden.u.InfoPared.Pos.pSector = pDescPosCursor.pSector;
						pOrden.u.InfoPared.pPared = pDescPosCursor.pPared;
						
						if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED)
						{
							// Si el suelo marcado es de la misma pared que el elegido saco la animación de "ver sobre pared"
							if (pDescPosCursor.pPared.GetGrupo() == pInfoAliado.pParedALaQueEstoyPegado.GetGrupo())
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VES_SOBRE_PARED;
							}
							// En otro caso, me saco una animación de cambiarme de pared chula.
							else
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CAMBIA_DE_PARED;
							}
						}
						else
						{
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PEGATE_A_PARED;
						}
					}
					else
					{
						bool soyAnfibioConCapacidadParaNadaryClickEnAguaProfunda = false;

						// The swim test runs before the null check on pDescPosCursor further down,
						// so it checks the cursor description itself.
						if (pDescPosCursor != null && pDescPosCursor.pSector != null)
						{
							if (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())
							{
								if (pInfoAliado != null && pInfoAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_NADAR) && pBichoSeleccionado.GetEstadoFisico() != CBicho.TEstadoFisico.FST_LLEVANDO_ALGO) 
								{
									soyAnfibioConCapacidadParaNadaryClickEnAguaProfunda = true;
								}
							}
						}


					
						// The swim order takes the cursor position and sector as they are. If
						// neither branch applies, for example when there is no sector, the verb
						// keeps its default value.
						if (soyAnfibioConCapacidadParaNadaryClickEnAguaProfunda) 
						{
							pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							pOrden.u.Pos.pSector = pDescPosCursor.pSector;
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
						}
						else if (pDescPosCursor != null && pDescPosCursor.pSector != null)									
						{
							pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							pOrden.u.Pos.pSector = pDescPosCursor.pSector;
							// An ally stuck to a wall that is clicked away from any wall gets an
							// unstick order carrying the target point, not a plain walk order.
							if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED)
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED;
							}
							else
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							}
						}
					}
					break;
			}
			
			// Reached for every accepted click, even when no branch above changed the verb.
			MandaOrden(pOrden, false);
		}
	}
	
	
	/// <summary>
	/// When reading, clears this class's variables before the base class loads its saved state.
	/// When writing, it goes straight to the base.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		return base.Serialise(_pRW);
	}

#region privadas

	/// <summary>
	/// Called from Init and from Serialise when reading. The body is empty, so those calls have no
	/// effect here.
	/// </summary>
	private void BorraVars()
	{

	}

	/// <summary>
	/// Called from End before the base End. The body is empty.
	/// </summary>
	private void LiberaVars()
	{
	
	}
	
	
	/// <summary>
	/// Only the listed states are accepted, and even those are rejected while the creature is
	/// looking through a transfer. Example: FST_ANDANDO with a non-null GetTransferPorElQueMiro
	/// gives false, and FST_CAYENDO gives false at once.
	/// </summary>
	private bool CompruebaEstaEnEstadoFisicoAdecuadoParaRecibirClick( CBicho pBichoSeleccionado)
	{	
		bool bAdecuado = false;
		
		//---
		switch ( pBichoSeleccionado.GetEstadoFisico() )
		{
			case CBicho.TEstadoFisico.FST_ANDANDO:
			
			case CBicho.TEstadoFisico.FST_AGACHADO:
			
			case CBicho.TEstadoFisico.FST_PEGADO_PARED:
			case CBicho.TEstadoFisico.FST_ARRODILLADO:
			case CBicho.TEstadoFisico.FST_TUMBADO:
			
			case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
			case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
			case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
			
			case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
			case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:

			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			
			case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:			
			case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
			
				bAdecuado = true;
				break;
		}
		
		//---
		if( bAdecuado )
		{
			if( pBichoSeleccionado.GetTransferPorElQueMiro() != null )
			{
				bAdecuado = false;
			}
		}
		
		return bAdecuado;
	}
	
	/// <summary>
	/// The verb starts as V_NULO and stays so in the listed mid-motion states. Otherwise it becomes
	/// V_DEJA_DE_IR, and the first matching flag or state below replaces it.
	/// </summary>
	private void SeleccionaVerboBotonDerecho(TOrdenUsuario pOrden, TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		bool bCorrectoHacerDejaDeIr = true;
		
		pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
		switch (pBichoSeleccionado.GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_CAYENDO:
			case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
			case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
			case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
			case CBicho.TEstadoFisico.FST_SALTANDO:
			case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
			case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
			case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
			case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_EN_PARACAIDAS:
				bCorrectoHacerDejaDeIr = false;

				break;
		}

		//Dependiendo del estado del bicho y del tipo de pulsacion se envia un verbo distinto:
		if (bCorrectoHacerDejaDeIr)
		{
			pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
			
			TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
			
			// Aiming through a window is tested before the leaning flags, so when both are set the
			// stop-aiming verb wins.
			if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_APUNTANDO_POR_VENTANA))
			{
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER;
			}
			else if (pInfoAliado.FlagsGenerales.IsAnySet((TInfoAliado.FL_ASOMADO_A_VENTANA | TInfoAliado.FL_APUNTANDO_POR_VENTANA_A_TRAVES_DE_VENTANA | TInfoAliado.FL_ASOMANDO)))
			{
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;	// En el compor decido si es ventana o transfer en función del flag.
			}
			else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CANALON)
			{
				// Deja el canalón
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CANALON;
			}
			else if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ESCONDIDO))
			{
				// Same exit-angle rule as the left-click path: an angle only when the cursor is in
				// the hideout creature's escenario.
				CBicho pBichoEscondite = pBichoSeleccionado.GetInfoAliado().pBichoEscondite;
				
				//Calculamos la posicion que nos lleva:
				if (pInfoPulsacion.pDescPosCursor != null && pInfoPulsacion.pDescPosCursor.iEsc == pBichoEscondite.m_nEscenario)
				{
					TAngulo AnguloResultado = CComporEscondite.GetAnguloSalidaEscondite(pInfoPulsacion.pDescPosCursor.PosMapa, pInfoPulsacion.pDescPosCursor.pTransMundo, pBichoEscondite.GetPos());
					pOrden.u.Angulo.CopyFrom( AnguloResultado );
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO;
				}
				else
				{
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE;
				}
			}
			else if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_ENTERRADO))
			{
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_HOYO;
			}
			else if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED)
			{
				// A wall-stuck ally gets the unstick verb only when this flag is set; otherwise
				// the V_DEJA_DE_IR set above stays.
				if(pInfoAliado != null && pInfoAliado.FlagsGenerales2.IsSet(TInfoAliado.FL_CONSIGO_NO_IR_PEGADO_PARED))
				{
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED;
				}
			}
		}
	}
	
	/// <summary>
	/// The creature must not have ID_WILSON, and the cursor must carry a sector and a wall that is
	/// arrimable and whose own sector is not auto-transfer. Even then only walking or already being
	/// stuck to a wall gives true; the other listed states break with false, the same as states not
	/// listed.
	/// </summary>
	private bool CompruebaPuedePegarseAPared(CBicho pBichoSeleccionado, TDescPosicionCursor pDescPosCursor)
	{
		bool bPuedePegarse = false;
		
		if (pBichoSeleccionado != null && IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado) != IdAliado.Val.ID_WILSON
			&& pDescPosCursor != null && pDescPosCursor.pSector != null && pDescPosCursor.pPared != null && pDescPosCursor.pPared.EsParedArrimable()
			&& pDescPosCursor.pPared.GetSector().EsAutoTransferPeatones() == false)
		{
			// Comprobamos el estado físico del bicho...
			switch (pBichoSeleccionado.GetEstadoFisico())
			{
				case CBicho.TEstadoFisico.FST_ANDANDO:
				case CBicho.TEstadoFisico.FST_PEGADO_PARED:
					bPuedePegarse = true;
					break;
				
				case CBicho.TEstadoFisico.FST_AGACHADO:
				case CBicho.TEstadoFisico.FST_ENCORVADO:	
				case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
				case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
				case CBicho.TEstadoFisico.FST_ARRODILLADO:
				case CBicho.TEstadoFisico.FST_TUMBADO:
				case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
				case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
				case CBicho.TEstadoFisico.FST_TREPANDO:
				case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
				case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
				case CBicho.TEstadoFisico.FST_SALTANDO:
				case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
				
				case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
				case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:

				case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				
				case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
					break;
			}
		}
		
		return bPuedePegarse;
	}	

#endregion    
}
// =========================================================
// EOF
