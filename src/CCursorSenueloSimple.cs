

/// <summary>
/// Cursor for placing V_PON_SENUELO orders on ground. It shows SENUELO over a sector that
/// Pri_CompruebaTerrenoEsValido accepts and NSENUELO everywhere else. The click handler reuses
/// GetCursorGrafico, so an order is placed exactly where the cursor showed SENUELO. The cursor
/// never reacts to creatures or areas. A right-button release sends V_DEJA_DE_IR only when the
/// selected creature's ally flags have bit 128u set, and that same bit makes
/// CompruebaBotonDerechoDesactiva return false.
/// </summary>
public class CCursorSenueloSimple : CCursorLogicoSimple
{
	public CCursorSenueloSimple()
	{
	}
	
	public override int Init()
	{
		BorraVars();
		base.Init();
		if(!this.IsOk())
		{
			return 1;
		}
		return 0;
	}
	
	public override void End()
	{
		if(this.IsOk())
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
		CursorGrafico.Val nCursorActivo = CursorGrafico.Val.NSENUELO;

		if(pDescPosCursor.pSector != null
			&& Pri_CompruebaTerrenoEsValido(pDescPosCursor.pSector))
		{
			nCursorActivo = CursorGrafico.Val.SENUELO;
		}

		return nCursorActivo;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if(pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();

			TDescPosicionCursor pos = pInfoPulsacion.pDescPosCursor;
			
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					// A double click sets CORRE here and then follows the left-click branch below.
					orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				break;
			}

			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK: 
				{
					// Comprueba que es un aliado
					TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
					if(pInfoAliado.FlagsGenerales.IsSet(128u))
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
				}	
				break;
				
				case TEvInput.TTipo.LEFTCLICK: 
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					// Reusing the graphic test keeps clicks and cursor in step: with a null sector
					// or deep water the cursor is NSENUELO, no V_PON_SENUELO is set, and only the
					// defaults are sent.
					CursorGrafico.Val cursorActivo = this.GetCursorGrafico(pos, pBichoSeleccionado);
					if(cursorActivo == CursorGrafico.Val.SENUELO)
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PON_SENUELO;
						// The world position and its sector are stored together in u.Pos.
						orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
				}
				break;
			}
			
			/* Lanzar orden */
			this.MandaOrden(orden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{	
		bool bReturn = true;
		// Comprueba que es un aliado
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		// Returns true when there is no ally info or bit 128u is clear; only a set bit returns
		// false.
		if(pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(128u))
		{
			bReturn = false;
		}

		return bReturn;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iError = 0;
		if(_pRW.IsReading())
		{
			BorraVars();
		}

		iError = base.Serialise(_pRW);

		if(this.IsOk() && iError == 0 && iError != 0)
		{
			LiberaVars();
			base.End();
		}

		return iError;
	}

	private bool Pri_CompruebaTerrenoEsValido(TSector pSector)
	{
		// A sector passes only if it is not deep water, not submarine terrain and not outside the
		// map; a null sector fails.
		bool bReturn = false;
		if(pSector != null
			&& ! pSector.EsTerrenoAguaProfunda()
			&& ! pSector.EsTerrenoSubmarino()
			&& ! pSector.EstaFueraDelMapa())
		{
			bReturn = true;
		}
		return bReturn;
	}

	private void BorraVars()
	{
	}
	
	private void LiberaVars()
	{
	}
}
