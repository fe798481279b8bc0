
/// <summary>
/// Drives the cable-trap cursor, which lays a trap in two steps: first a point is remembered, then
/// a second point within a distance band completes the cable. GetCursorGrafico decides which step
/// the pointer allows, and the click handler compares against that graphic, so the order sent
/// matches what was shown. A target sector must pass Pri_CompruebaSectorEsValido and share the
/// character's scenario index. The cursor never reacts to characters or areas.
/// </summary>
public class CCursorTrampaCableSimple : CCursorLogicoSimple
{
	public CCursorTrampaCableSimple()
	{
	}

	public override int Init()
	{
		BorraVars();
		base.Init(); 
		
		// The result is taken from IsOk after base.Init, not from the value base.Init returns: 1
		// when not valid, 0 otherwise.
		if (!IsOk())
		{
			return 1;
		}
		
		return 0;
	}

	public override void End()
	{
		// Does nothing when the cursor is not initialised, so calling it before Init leaves the
		// base untouched.
		if (IsOk())
		{
			LiberaVars();
			base.End();			
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		return false;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{
		CursorGrafico.Val Rdo = CursorGrafico.Val.NTRAMPACABLE;
		
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		
		if ( (pDescPosCursor.pSector != null) && Pri_CompruebaSectorEsValido(pDescPosCursor.pSector) && (pDescPosCursor.pSector.GetIndiceEscenario() == pBichoManejable.GetSector().GetIndiceEscenario()) )
		{	
			// Without ally flag 16u only the first point is offered; with it set, the second point
			// is measured from PosPrimerPuntoTrampaCable.
			if (!pInfoAliado.FlagsGenerales.IsSet(16u))
			{	
				Rdo = CursorGrafico.Val.TRAMPACABLE1;			
			}
			else
			{
				float fDist = GlobalMembers.Dist2Vector(pInfoAliado.PosPrimerPuntoTrampaCable.Posicion, pDescPosCursor.PosMundo);
				
				// Both bounds are squares (400 and 90000), so fDist is compared as a squared
				// quantity; for example, 10000 lies inside and gives TRAMPACABLE2, while 100
				// leaves NTRAMPACABLE.
				if ( (fDist <= (300.0f * 300.0f)) &&
				     (fDist >= (20.0f * 20.0f)) )
				{
					Rdo = CursorGrafico.Val.TRAMPACABLE2;
				}
			}
		}
		
		return Rdo;
	}
	
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if ( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
		{			
			TOrdenUsuario pOrdenSal = new TOrdenUsuario();
			pOrdenSal.RellenaValoresPorDefecto();
			
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
			
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					// Releasing the right button cancels the cable laying; no position is
					// attached.
					pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE;
					break;
				}
				
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{				
					pOrdenSal.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				
					// The graphic is recomputed for each comparison. NTRAMPACABLE sets no verb,
					// but the order is still sent with its defaults and run mode.
					if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.TRAMPACABLE1)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE;
						
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					else if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.TRAMPACABLE2)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIENDE_TRAMPA_CABLE;
						
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					
					break;	
				}
				
				case TEvInput.TTipo.LEFTCLICK:
				{
					if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.TRAMPACABLE1)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE;
						
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					else if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.TRAMPACABLE2)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIENDE_TRAMPA_CABLE;
						
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
						
					break;
				}
			}
			
			MandaOrden(pOrdenSal, false);
		}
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
	
	bool Pri_CompruebaSectorEsValido(TSector pSector)
	{
		bool bRes = false;

		// Each of these rejects the sector: null, deep water, underwater terrain, off the map, or
		// not walkable.
		if ( (pSector != null) && (!pSector.EsTerrenoAguaProfunda()) && (!pSector.EsTerrenoSubmarino()) && (!pSector.EstaFueraDelMapa()) && (pSector.EsTransitable()) )
		{
			bRes = true;
		}
		
		return bRes;
	}
}
