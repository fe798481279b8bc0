
/// <summary>
/// Drives the fish-food cursor. Only fish shoals (TPB_BANCO_PECES) react, and the pointer shows
/// COMIDAPECES over one. A left-button release or a double click feeds the shoal under the pointer
/// or, failing that, walks to the clicked sector position; a double click also sets run mode. A
/// right-button release stops movement while FL_EN_MOVIMIENTO is set, the same flag for which
/// CompruebaBotonDerechoDesactiva returns false.
/// </summary>
public class CCursorUsarComidaPecesSimple : CCursorLogicoSimple
{
	public CCursorUsarComidaPecesSimple()
	{
	}

	public override int Init()
	{
		// End releases and clears the variables and ends the base, so each Init starts from a
		// reset state.
		End();

		return base.Init();
	}

	public override void End()
	{
		LiberaVars();
		BorraVars();
		base.End();
	}
		
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bRes = false;
		
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_BANCO_PECES)
		{
			bRes = true;
		}
		
		return bRes;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val Rdo;
		
		// Uses EsSensibleABicho, so the graphic and the click handler accept the same characters.
		if ( (pDescPosCursor.pBichoBajoCursor != null) && (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) )
		{
			Rdo = CursorGrafico.Val.COMIDAPECES;	
		}
		else
		{
			Rdo = CursorGrafico.Val.NCOMIDAPECES;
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
					// The stop order is set only while the character is moving; otherwise the
					// right release sends the default order.
					if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
					
					break;
				}
				
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					pOrdenSal.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				
					if ( (pDescPos.pBichoBajoCursor != null) && (EsSensibleABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado)) )
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_USARCOMIDAPECES;
						pOrdenSal.u.pBicho = pDescPos.pBichoBajoCursor;
					}
					else if (pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
						
					break;
				}
				
				// Single-click actions fire on the left-button release, not on LEFTCLICK as in the
				// other cursors here.
				case TEvInput.TTipo.LEFTUNCLICK:
				{
					if ( (pDescPos.pBichoBajoCursor != null) && (EsSensibleABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado)) )
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_USARCOMIDAPECES;
						pOrdenSal.u.pBicho = pDescPos.pBichoBajoCursor;
					}
					else if (pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
						
					break;					
				}
			}
			
			// Sent for every event type, with default values when no branch set a verb.
			MandaOrden(pOrdenSal, false);
		}
	}
	
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool bDesactiva = true;
		
		TInfoAliado pIA = pBichoManejable.GetInfoAliado();
		
		// Returns false only for a character with ally info that is moving.
		if ( (pIA != null) && (pIA.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) )
		{
			bDesactiva = false;
		}
		
		return bDesactiva;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load, the variables are cleared before the base class reads its saved data.
			BorraVars();
		}

		return base.Serialise(_pRW);
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
