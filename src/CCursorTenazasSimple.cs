

/// <summary>
/// Cursor for cutting tools. It targets TPB_ALAMBRADA and TPB_VALLA_ELECTRIFICABLE fences that are
/// neither cut nor being cut, and TPB_TIMON_ZERO_SABOTEABLE creatures, in each case only when the
/// creature's cursor flags have bit 16384u set. GetCursorGrafico shows TENAZAS over such a target
/// and NTENAZAS elsewhere. The click handler uses the same test, so any accepted target, the timon
/// included, gets V_CORTA_ALAMBRADA, while other clicks on a sector become V_VETE_A_PUNTO. A
/// right-button release stops movement only for allies with bit 128u set, and the class keeps no
/// state of its own.
/// </summary>
public class CCursorTenazasSimple : CCursorLogicoSimple
{
	public CCursorTenazasSimple()
	{
	}
	
	public override int Init()
	{
		BorraVars();
		return base.Init();
	}
	
	public override void End()
	{
		if(this.IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bReturn = false;

		// Any type not listed in the switch leaves bReturn false, so only these three kinds light
		// the cursor.
		TipoBicho tipo = pBicho.GetTipoBicho();
		switch(tipo)
		{
			case TipoBicho.TPB_ALAMBRADA:
			{
				TInfoAlambrada pInfo = (TInfoAlambrada) pBicho.GetInfoEspecial();
				// A fence counts only if its info exists, it is neither cut nor being cut, and bit
				// 16384u is set, so a fence that is already being cut cannot be ordered again.
				if(pInfo != null
					&& ! pInfo.Cortada()
					&& ! pInfo.SiendoCortada()
					&& pBicho.GetFlagsCursor().IsSet(16384u))
				{
					bReturn = ! pInfo.Cortada();
				}
			}
			break;
			
			case TipoBicho.TPB_VALLA_ELECTRIFICABLE:
			{
				TInfoVallaElectrificable pInfo = (TInfoVallaElectrificable) pBicho.GetInfoEspecial();
				if(pInfo != null
					&& ! pInfo.Cortada()
					&& ! pInfo.SiendoCortada()
					&& pBicho.GetFlagsCursor().IsSet(16384u))
				{
					bReturn = ! pInfo.Cortada();
				}
			}
			break;
			
			case TipoBicho.TPB_TIMON_ZERO_SABOTEABLE:
			{
				// The timon needs only the cursor flag; no cut state is checked.
				bool bEsCortable = pBicho.GetFlagsCursor().IsSet(16384u);
				if(bEsCortable)
				{
					bReturn = true;
				}
			}
			break;
		}
	
		return bReturn;
	}
	
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		if(pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			return CursorGrafico.Val.TENAZAS;
		}
		
		return CursorGrafico.Val.NTENAZAS;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if(pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();

			TDescPosicionCursor pos = pInfoPulsacion.pDescPosCursor;
			// A double click sets CORRE here and is then handled like a left click below.
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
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
					if(pos.pBichoBajoCursor != null && EsSensibleABicho(pos.pBichoBajoCursor, pBichoSeleccionado))
					{
						// This verb is used for every accepted type.
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA;
						orden.u.pBicho = pos.pBichoBajoCursor;
					}
					else
					{
						if(pInfoPulsacion.pDescPosCursor.pSector != null)
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						}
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
		// Comprueba que es un aliado
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		// True only when ally info exists and bit 128u is clear; missing ally info gives false.
		return pInfoAliado != null && !pInfoAliado.FlagsGenerales.IsSet(128u);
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

	private void BorraVars()
	{
	}
	
	private void LiberaVars()
	{
	}
}
