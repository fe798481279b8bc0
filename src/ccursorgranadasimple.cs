/*
 * Lets the selected bicho throw grenades at a point or through doors, windows and ladders, or load
 * one into a wire trap. PuedeLanzarGranada checks that a grenade is carried and that the target is
 * within the ally's throwing reach. EsSensibleABicho picks which bichos accept a grenade, and
 * GetCursorGrafico combines both checks into one of four graphics. EvVisor_ClickEnMundo calls
 * GetCursorGrafico again and turns that graphic into the order, so the click does what the cursor
 * showed; it sends nothing for NGRANADA or for a right release while the bicho is still.
 */
using UnityEngine;
using UnityEngine.Video;
using static UnityEngine.GraphicsBuffer;

public class CCursorGranadaSimple
:CCursorLogicoSimple
{
	public CCursorGranadaSimple()
	{
	}

	public override int Init()
	{
		BorraVars();

		base.Init();

		if( !IsOk() )
		{
			return 1;
		}

		return 0;
	}

	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();

			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{									// virtual
		bool bIs = false;

		if( pBicho.GetTipoBicho() == TipoBicho.TPB_TRAMPACABLE  )
		{
			TInfoTrampaCable pInfo =(TInfoTrampaCable)pBicho.GetInfoEspecial();

			// A wire trap accepts a grenade only when none is loaded and no other bicho has
			// claimed it; a claim by the current manejable still counts as free.
			if( pInfo.pBichoExplosivo==null &&
				(pInfo.pBichoQueMeVaAPonerBomba==null ||
				pInfo.pBichoQueMeVaAPonerBomba==pBichoManejable) )
				bIs = true;
		}
		else if( pBicho.GetTipoBicho()==TipoBicho.TPB_VENTANA ||
			pBicho.GetTipoBicho()==TipoBicho.TPB_ESCALA||
			pBicho.GetTipoBicho()==TipoBicho.TPB_ACCESOESCALA )
		{																	// ventanas
			// Windows, ladders and ladder accesses always accept; whether a throw is possible is
			// left to PuedeLanzarGranada.
			bIs=true;
		}
		else if( pBicho.GetTipoBicho()==TipoBicho.TPB_PUERTA )
		{											// puerta no cerrada con llave
			TInfoPuerta pInf = (TInfoPuerta)pBicho.GetInfoEspecial();
			// Only doors not locked with a key count.
			if( pInf.EstaCerradaConLLave()==false )
			{
				bIs=true;
			}
		}

		return bIs;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		// Areas never react to this cursor.
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{							// metodo virtual
		// Starts at NGRANADA and checks in priority order. Example: a locked door with a
		// destination sector, in range, fails EsSensibleABicho, so the first two branches are
		// skipped and it shows GRANADA instead of GRANADA_POR_TRANSFER.
		CursorGrafico.Val eGfx = CursorGrafico.Val.NGRANADA;

		if( pDescPosCursor.pBichoBajoCursor != null )
		{
			if( EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,
				pBichoManejable) &&
				PuedeLanzarGranada(pDescPosCursor,
				pBichoManejable) )
			{
				eGfx = CursorGrafico.Val.GRANADA_POR_TRANSFER;
			}
			else if( EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,
				pBichoManejable) &&
				pDescPosCursor.pBichoBajoCursor.GetTipoBicho() ==
				TipoBicho.TPB_TRAMPACABLE && pBichoManejable != null &&
				pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_GRANADA) )
			{
				// Reached for a free wire trap: PuedeLanzarGranada has no case for trap bichos, so
				// the first branch never fires for them and carrying a grenade is enough.
				eGfx = CursorGrafico.Val.BOMBATRAMPA;
			}
			else if( 	pBichoManejable != null &&
				PuedeLanzarGranada(pDescPosCursor,pBichoManejable) )
			{
				eGfx = CursorGrafico.Val.GRANADA;
			}
		}
		else if( 	pBichoManejable != null &&
			PuedeLanzarGranada(pDescPosCursor,pBichoManejable) )
		{
			eGfx = CursorGrafico.Val.GRANADA;
		}

		return eGfx;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable)
	{							// metodo virtual
		bool bHayQueLanzarOrden = false;
		TOrdenUsuario soc = new TOrdenUsuario();
		soc.RellenaValoresPorDefecto();

		switch( pInfoPulsacion.pEvInput.Tipo )
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
				if( pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) )
				{
					soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					bHayQueLanzarOrden = true;
				}
				break;

			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
				{
					soc.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}

				// The graphic is recomputed from the click's position, so the order matches the
				// graphic shown for that spot.
				switch( GetCursorGrafico(pInfoPulsacion.pDescPosCursor, pBichoManejable) )
				{
					case CursorGrafico.Val.NGRANADA: break;

					case CursorGrafico.Val.GRANADA:
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA;
						soc.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						soc.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						bHayQueLanzarOrden = true;
					}
					break;
					case CursorGrafico.Val.GRANADA_POR_TRANSFER:
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER;
						soc.u.pBicho = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
						bHayQueLanzarOrden = true;
					}
					break;
					case CursorGrafico.Val.BOMBATRAMPA:
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE;
						// A grenade is taken from the manejable's container with GetBichoDeTipo,
						// and the explosive's position is a new descriptor set to the clicked
						// point.
						soc.u.InfoCargarTrampa.pExplosivo =
							pBichoManejable.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_GRANADA);
						soc.u.InfoCargarTrampa.pTrampa = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
						soc.u.InfoCargarTrampa.PosExplosivo = new TDescriptorPosicion();
						soc.u.InfoCargarTrampa.PosExplosivo.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						soc.u.InfoCargarTrampa.PosExplosivo.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						bHayQueLanzarOrden = true;
					}
					break;
					default:
					break;
				}
				break;
		}

		// Only branches that set a verb raise this flag, so NGRANADA or a right release on a still
		// bicho sends nothing.
		if( bHayQueLanzarOrden )
		{
			MandaOrden(soc, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{							// metodo virtual
		return 	!pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO);
	}

	public override int Serialise(ISavRW _pRW)
	{											// metodo VIRTUAL
		if( _pRW.IsReading() )
		{
			BorraVars();
		}
		return base.Serialise(_pRW);
	}

	bool PuedeLanzarGranada(TDescPosicionCursor pPosCursor, CBicho pBichoManejable)
	{
		bool bCanLaunch = false;

		TDescriptorPosicion pPos = new TDescriptorPosicion();
		pPos.pSector = pPosCursor.pSector;
		pPos.Posicion = pPosCursor.PosMundo;

		CBicho pBichoBajoCursor = pPosCursor.pBichoBajoCursor;

		// While the active sub-interface, cast to CSubInterfazMochila, reports a batch state other
		// than 0, every range test below is skipped and only the structural conditions count.
		bool bInBatch = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != 0;

		// hay sector y bicho manejable
		if( pPosCursor!=null && pPosCursor.pSector != null && pBichoManejable != null &&
			pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_GRANADA) )
		{
			// si hay bicho bajo el cursor
			if( pBichoBajoCursor != null )
			{
				// A bicho under the cursor must lead elsewhere: a window or door with a
				// destination sector, a ladder that climbs to another scenario, or a ladder access
				// whose ladder has a lower sector; the throw then aims at that bicho's position.
				// Any other bicho type leaves the result false.
				switch( pBichoBajoCursor.GetTipoBicho() )
				{
					case TipoBicho.TPB_VENTANA:
						{
							bCanLaunch = (((TInfoVentana)pBichoBajoCursor.GetInfoEspecial()).GetSectorDestino()!=null &&
								(bInBatch || SHOOT.Aliado_TestLanzaObjetoAPos(
								pBichoManejable,  pBichoBajoCursor.GetPos(),
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))));
						}
						break;

					case TipoBicho.TPB_PUERTA:
						{
							bCanLaunch = (((TInfoPuerta)pBichoBajoCursor.GetInfoEspecial()).GetSectorDestino()!=null &&
								(bInBatch || SHOOT.Aliado_TestLanzaObjetoAPos(
								pBichoManejable,  pBichoBajoCursor.GetPos(),
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))));
						}
						break;
					case TipoBicho.TPB_ESCALA:
						{
							TInfoEscala pInfoEscala = (TInfoEscala)pBichoBajoCursor.GetInfoEspecial();
							bCanLaunch = (pInfoEscala.SubeAOtroEscenario() && (bInBatch || SHOOT.Aliado_TestLanzaObjetoAPos(
								pBichoManejable,  pBichoBajoCursor.GetPos(),
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))));
						}
						break;
					case TipoBicho.TPB_ACCESOESCALA:
						{
							TInfoAccesoEscala pInfoAccesoEscala= (TInfoAccesoEscala)pBichoBajoCursor.GetInfoEspecial();
							TInfoEscala pInfoEscala = (TInfoEscala)pInfoAccesoEscala.GetEscala().GetInfoEspecial();
							bCanLaunch = (pInfoEscala.GetSectorBajo(true) != null && 	(bInBatch ||
								SHOOT.Aliado_TestLanzaObjetoAPos(pBichoManejable,  pBichoBajoCursor.GetPos(),
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))));
						}
						break;

				}
			}
			else
			{
				TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
				if(pInfoAliado !=null)
				{
					// While the bicho is peeking through a transfer, the cursor must be in the
					// scenario it is looking into, and range is tested with the other-scenario
					// variant; otherwise the cursor must be in the bicho's own scenario
					// m_nEscenario.
					if( pInfoAliado.pTransferPorElQueCotilleo != null )
					{
						int tempEscViejo = pBichoManejable.GetEscenarioAlQueMiroPorVentana();

						if( tempEscViejo == pPosCursor.pSector.GetIndiceEscenario() )
						{
							bCanLaunch = (bInBatch || SHOOT.Aliado_TestDisparaGranadaPosDeOtroEscenario(
								pBichoManejable, pPos.Posicion,pPosCursor.pSector.GetIndiceEscenario(),
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable))));
						}
					}
					else
					{
						if( pBichoManejable.m_nEscenario==pPosCursor.pSector.GetIndiceEscenario() )
						{
							bCanLaunch = (bInBatch || SHOOT.Aliado_TestDisparaGranadaPos(pBichoManejable, pPos.Posicion,
								AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable))));
						}
					}
				}
			}
		}

		return bCanLaunch;
	}

	void BorraVars()
	{

	}
	void LiberaVars()
	{

	}
}
