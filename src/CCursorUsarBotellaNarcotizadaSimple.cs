
/// <summary>
/// Places a drugged bottle at a clicked spot. GetCursorGrafico shows DEJAR_BOTELLA_NARCO only when
/// PuedeLanzarBotella accepts the spot and the sector is not deep water. A left click sends the
/// placing order exactly when that graphic would show. PuedeLanzarBotella needs such a bottle in
/// the character's container and walkable ground. It also needs a target scenario that matches
/// either the one watched through a window or the character's own, and then runs the matching SHOOT
/// throw test.
/// </summary>
public class CCursorUsarBotellaNarcotizadaSimple : CCursorLogicoSimple
{
	public CCursorUsarBotellaNarcotizadaSimple()
	{
	}

	public override int Init()
	{
		BorraVars();
		base.Init(); 
		
		if (!IsOk())
		{
			// The result comes from IsOk after base.Init, not from the value base.Init returns.
			return 1;
		}
		
		return 0;
	}

	public override void End()
	{
		// Skipped entirely when the cursor is not initialised.
		if (IsOk())
		{
			LiberaVars();
			base.End();			
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false;
	}
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val Rdo = CursorGrafico.Val.NDEJAR_BOTELLA_NARCO;

		if ( (PuedeLanzarBotella(pDescPosCursor, pBichoSeleccionado)) && (pDescPosCursor.pSector != null) && (!pDescPosCursor.pSector.EsTerrenoAguaProfunda()) )
		{
			Rdo = CursorGrafico.Val.DEJAR_BOTELLA_NARCO;
		}
		
		return Rdo;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		// The order is created before the null check but is sent only inside it.
		TOrdenUsuario pOrdenSal = new TOrdenUsuario();
		
		if ( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
		{
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
			
			pOrdenSal.RellenaValoresPorDefecto();
			
			TEvInput.TTipo Tipo = pInfoPulsacion.pEvInput.Tipo;
			
			switch (Tipo)
			{
				// Only a left click sets a verb; any other event still sends the default order.
				case TEvInput.TTipo.LEFTCLICK:
				{
					CursorGrafico.Val GrafCursor = GetCursorGrafico(pInfoPulsacion.pDescPosCursor, pBichoSeleccionado);
				
					if (GrafCursor == CursorGrafico.Val.DEJAR_BOTELLA_NARCO)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION;

						pOrdenSal.u.Pos.Posicion = pDescPos.PosMundo;
						pOrdenSal.u.Pos.pSector = pDescPos.pSector;
					}
					
					break;
				}
			}
			
			MandaOrden(pOrdenSal, false);
		}
	}
	
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		bool bDesactiva = true;
		
		TInfoAliado pIA = pBichoSeleccionado.GetInfoAliado();
		
		if ( (pIA != null) && (pIA.FlagsGenerales.IsSet(128u)) )
		{
			bDesactiva = false;
		}
		
		return bDesactiva;
	}

	public override int Serialise(ISavRW _pRW)
	{		
		int iRes = 0;

		if (_pRW.IsReading())
		{
			BorraVars();
		}

		iRes = base.Serialise(_pRW);

		return iRes;
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
	
	bool PuedeLanzarBotella(TDescPosicionCursor pPosCursor, CBicho pBichoManejable)
	{		
		TDescriptorPosicion DescPos = new TDescriptorPosicion();

		if (pPosCursor != null)
		{
			DescPos.pSector = pPosCursor.pSector;
			DescPos.Posicion = pPosCursor.PosMundo;
		}
		
		bool bRes = false;
		
		// The first gate needs the cursor, sector and character, a drugged bottle in the
		// character's container, and a walkable sector. Because && short-circuits, later calls run
		// only after the earlier checks pass.
		bRes = ((pPosCursor != null) && (pPosCursor.pSector != null) && (pBichoManejable != null) && 
		        (pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA)) && pPosCursor.pSector.EsTransitable());
		
		// Evaluated even when the first gate failed, so the sub-interface cast happens on every
		// call.
		bool bModoNoBatch = ( ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != 0 );

		if (bRes)
		{
			bRes = false;
			
			TInfoAliado pInfo = pBichoManejable.GetInfoAliado();
			
			if (pInfo != null)
			{
			
				// While watching through a transfer, the target must lie in the scenario seen
				// through the window and the cross-scenario test applies; otherwise the target
				// must be in the character's own scenario.
				if (pInfo.pTransferPorElQueCotilleo != null)
				{
					if (pBichoManejable.GetEscenarioAlQueMiroPorVentana() == pPosCursor.pSector.GetIndiceEscenario())
					{
						// A nonzero batch state skips the throw test and accepts the spot; the
						// reach is looked up from the character's ally identity.
						bRes = ( bModoNoBatch || SHOOT.Aliado_TestLanzaTabacoPosDeOtroEscenario(pBichoManejable, DescPos.Posicion, pPosCursor.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)), 0, 1.0f) );
					}
				}
				else
				{
					if (pBichoManejable.m_nEscenario == pPosCursor.pSector.GetIndiceEscenario())
					{
						bRes = ( bModoNoBatch || SHOOT.Aliado_TestLanzaTabacoPos(pBichoManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)), 0, 1.0f) );
					}
				}
			}
		}
		
		return bRes;
	}
}
