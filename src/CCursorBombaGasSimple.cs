/// <summary>
/// Turns the cursor into a gas-grenade tool. GetCursorGrafico picks which cursor to show over the
/// world, and EvVisor_ClickEnMundo runs that same choice again on a left click, so the order sent
/// through MandaOrden matches the cursor on screen. EsSensibleABicho decides which objects react:
/// cable traps with no explosive loaded, windows, ladders, ladder accesses, and doors not locked
/// with a key. PuedeLanzarGranada checks that the controlled character carries a gas grenade and
/// can reach the target. A right release while the character is moving sends a stop order. The
/// class keeps no state of its own, so Init, End and Serialise only pass through to the base class.
/// </summary>
public class CCursorBombaGasSimple : CCursorLogicoSimple
{
	//constructor
	public CCursorBombaGasSimple()
	{
	}

	//from CCursorLogico
	public override int Init()
	{
		// BorraVars runs before base.Init so own fields are reset before the base initialises; the
		// result then depends only on IsOk afterwards, not on what base.Init returned.
		BorraVars();
		base.Init();

		if(!IsOk())
			return Base.RET_FAIL;

		return Base.RET_OK;
	}

	public override void End()
	{
		// End does nothing for a cursor whose Init did not leave it ok, so LiberaVars and base.End
		// only run after a successful initialisation.
		if(!IsOk())
			return;

		LiberaVars();
		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		bool bEsSensible=false;

		// A cable trap reacts only while it holds no explosive, and only if nobody has claimed it
		// or the claim belongs to the character now being controlled; a trap claimed by another
		// character stays inert for this one.
		if(pBicho.GetTipoBicho()==TipoBicho.TPB_TRAMPACABLE)
		{
			TInfoTrampaCable pInfoTrampaCable=(TInfoTrampaCable)pBicho.GetInfoEspecial();
			if(pInfoTrampaCable.pBichoExplosivo==null)
			{
				if(pInfoTrampaCable.pBichoQueMeVaAPonerBomba==null || pInfoTrampaCable.pBichoQueMeVaAPonerBomba==pBichoManejable)
				{
					bEsSensible=true;
				}
			}
		}
		else if(pBicho.GetTipoBicho()==TipoBicho.TPB_VENTANA || pBicho.GetTipoBicho()==TipoBicho.TPB_ESCALA || pBicho.GetTipoBicho()==TipoBicho.TPB_ACCESOESCALA)
		{
			bEsSensible=true;
		}
		else if(pBicho.GetTipoBicho()==TipoBicho.TPB_PUERTA)
		{
			TInfoPuerta pInfoPuerta=(TInfoPuerta)pBicho.GetInfoEspecial();
			// Doors react unless they are locked with a key; open doors and doors closed without a
			// key both count.
			if(pInfoPuerta.EstaCerradaConLLave()==false)
			{
				bEsSensible=true;
			}
		}

		return bEsSensible;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,CBicho pBichoManejable)
	{
		// NBOMBA_GAS is the fallback when no branch below matches, for example when pointing at an
		// empty spot out of throwing range.
		CursorGrafico.Val nCursor=CursorGrafico.Val.NBOMBA_GAS;

		if(pDescPosCursor.pBichoBajoCursor!=null)
		{
			// Checks run in priority order. First, a reactive cable trap, with a gas grenade in
			// the character's container, shows BOMBATRAMPA before any range test. Next, a reactive
			// object the grenade can reach shows GAS_POR_TRANSFER. Last, a reachable target that
			// is not reactive still shows the plain throw cursor.
			if(pDescPosCursor.pBichoBajoCursor.GetTipoBicho()==TipoBicho.TPB_TRAMPACABLE && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,pBichoManejable) && pBichoManejable!=null && pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOMBA_GAS))
			{
				nCursor=CursorGrafico.Val.BOMBATRAMPA;
			}
			else if(EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,pBichoManejable) && PuedeLanzarGranada(pDescPosCursor,pBichoManejable))
			{
				nCursor=CursorGrafico.Val.GAS_POR_TRANSFER;
			}
			else if(pBichoManejable!=null && PuedeLanzarGranada(pDescPosCursor,pBichoManejable))
			{
				nCursor=CursorGrafico.Val.BOMBA_GAS;
			}
		}
		else
		{
			if(pBichoManejable!=null && PuedeLanzarGranada(pDescPosCursor,pBichoManejable))
			{
				nCursor=CursorGrafico.Val.BOMBA_GAS;
			}
		}

		return nCursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion,CBicho pBichoManejable)
	{
		bool bCambio=false;
		// bCambio records whether a verb was chosen; the order is sent only then, so a click whose
		// cursor maps to no verb sends nothing.
		TOrdenUsuario orden=new TOrdenUsuario();
		orden.RellenaValoresPorDefecto();
		switch(pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
				// A right release only stops a character that is already moving; otherwise nothing
				// is sent.
				if(pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
				{
					orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					bCambio=true;
				}
			break;
			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					// A double click keeps the verb chosen below but asks for running instead of
					// the default mode.
					orden.m_Modo=TOrdenUsuario.Modo.Val.CORRE;
				}

				// The order is chosen from the cursor shown, so a click does exactly what the
				// cursor shows. BOMBATRAMPA is returned by GetCursorGrafico for a cable trap that
				// can take the grenade.
				switch(GetCursorGrafico(pInfoPulsacion.pDescPosCursor,pBichoManejable))
				{
					case CursorGrafico.Val.GAS_POR_TRANSFER:
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER;
						orden.u.pBicho=pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
						bCambio=true;
					}
					break;
					case CursorGrafico.Val.BOMBA_GAS:
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS;
						orden.u.Pos.Posicion=pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector=pInfoPulsacion.pDescPosCursor.pSector;
						bCambio=true;
					}
					break;
					case CursorGrafico.Val.BOMBATRAMPA:
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE;
						// The explosive handed to the trap comes from the character's container
						// through GetBichoDeTipo, and the clicked point is stored with it in a new
						// position descriptor.
						orden.u.InfoCargarTrampa.pExplosivo=pBichoManejable.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_BOMBA_GAS,null);
						orden.u.InfoCargarTrampa.pTrampa=pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
						orden.u.InfoCargarTrampa.PosExplosivo=new TDescriptorPosicion();
						orden.u.InfoCargarTrampa.PosExplosivo.Posicion=pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.InfoCargarTrampa.PosExplosivo.pSector=pInfoPulsacion.pDescPosCursor.pSector;
						bCambio=true;
					}
					break;
				}
				break;
		}

		if(bCambio)
		{
			MandaOrden(orden);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		// Returns true only when the character is not moving, which is the opposite of the
		// condition under which a right release sends V_DEJA_DE_IR.
		return pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)==false;
	}

	//from CPersistente
	public override int Serialise(ISavRW _pRW)
	{
		int nRes=Base.RET_OK;

		if(_pRW.IsReading())
		{
			// When loading, own fields are reset before the base data is read; nothing of this
			// class is written or read beyond the base data.
			BorraVars();
		}

		nRes=base.Serialise(_pRW);

		return nRes;
	}

	//own functions---------------------------
	//----------------------------------------
	private bool PuedeLanzarGranada(TDescPosicionCursor pPosCursor,CBicho pBichoManejable)
	{
		bool bDevuelve=false;
		TDescriptorPosicion pDescLugarDestino=new TDescriptorPosicion();
		bool bSoySupervisorCaca=false;

		pDescLugarDestino.pSector=pPosCursor.pSector;
		pDescLugarDestino.Posicion=pPosCursor.PosMundo;

		CBicho pBichoDestino=pPosCursor.pBichoBajoCursor;

		// The active sub-interface is cast to CSubInterfazMochila to read its batch state. While
		// that state is not INACTIVO, bSoySupervisorCaca skips every range test below, leaving
		// only the grenade and target-kind conditions.
		if(((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch()!=CSubInterfazMochila.TEstadoBatch.INACTIVO)
		{
			bSoySupervisorCaca=true;
		}

		// Nothing is throwable unless the cursor has a sector and the character carries at least
		// one gas grenade.
		if(pPosCursor!=null &&
			pPosCursor.pSector!=null &&
			pBichoManejable!=null &&
			pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOMBA_GAS))
		{
			if(pBichoDestino!=null)
			{
				// Over an object, the target must lead somewhere else: a window or door with a
				// destination sector, a ladder that climbs to another scenario, or a ladder access
				// whose ladder has a lower sector. Range is tested to the object's own position,
				// not the clicked point, and any other object kind gives false.
				switch(pBichoDestino.GetTipoBicho())
				{
					case TipoBicho.TPB_VENTANA:
					{
						if(((TInfoVentana)pBichoDestino.GetInfoEspecial()).GetSectorDestino()!=null &&
							(bSoySupervisorCaca==true || SHOOT.Aliado_TestLanzaObjetoAPos(pBichoManejable,
																							pBichoDestino.GetPos(),
																							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))))
						{
							bDevuelve=true;
						}
					}
					break;
					case TipoBicho.TPB_PUERTA:
					{
						if(((TInfoPuerta)pBichoDestino.GetInfoEspecial()).GetSectorDestino()!=null &&
							(bSoySupervisorCaca==true || SHOOT.Aliado_TestLanzaObjetoAPos(pBichoManejable,
																							pBichoDestino.GetPos(),
																							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))))
						{
							bDevuelve=true;
						}
					}
					break;
					case TipoBicho.TPB_ESCALA:
					{
						if(((TInfoEscala)pBichoDestino.GetInfoEspecial()).SubeAOtroEscenario() &&
							(bSoySupervisorCaca==true || SHOOT.Aliado_TestLanzaObjetoAPos(pBichoManejable,
																							pBichoDestino.GetPos(),
																							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))))
						{
							bDevuelve=true;
						}
					}
					break;
					case TipoBicho.TPB_ACCESOESCALA:
					{
						if(((TInfoEscala)((TInfoAccesoEscala)pBichoDestino.GetInfoEspecial()).GetEscala().GetInfoEspecial()).GetSectorBajo(true)!=null &&
							(bSoySupervisorCaca==true || SHOOT.Aliado_TestLanzaObjetoAPos(pBichoManejable,
																							pBichoDestino.GetPos(),
																							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)))))
						{
							bDevuelve=true;
						}
					}
					break;
				}
			}
			else
			{
				TInfoAliado pInfoAliado=pBichoManejable.GetInfoAliado();
				if(pInfoAliado!=null)
				{
					// A character looking through a transfer may only throw into the scenario it
					// is watching, using the cross-scenario range test; otherwise the point must
					// lie in the character's own scenario.
					if(pInfoAliado.pTransferPorElQueCotilleo!=null)
					{
						if(pBichoManejable.GetEscenarioAlQueMiroPorVentana()==pPosCursor.pSector.GetIndiceEscenario())
						{
							if(bSoySupervisorCaca==true || SHOOT.Aliado_TestDisparaGranadaPosDeOtroEscenario(	pBichoManejable,
																												pDescLugarDestino.Posicion,
																												pPosCursor.pSector.GetIndiceEscenario(),
																												AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable))))
							{
								bDevuelve=true;
							}
						}
					}
					else
					{
						if(pBichoManejable.m_nEscenario==pPosCursor.pSector.GetIndiceEscenario())
						{
							if(bSoySupervisorCaca==true || SHOOT.Aliado_TestDisparaGranadaPos(pBichoManejable,pDescLugarDestino.Posicion,AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable))))
							{
								bDevuelve=true;
							}
						}
					}
				}
			}
		}

		return bDevuelve;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
