

/// <summary>
/// Cursor for the torch item. It targets sealed doors and windows, and live TPB_PATROLLERO or
/// TPB_SOLDADO creatures when the selected creature carries a TPB_SOPLETE with enough charges.
/// EsSensibleABicho both answers the test and records in m_bTargetHumano whether the accepted
/// target is a person. The click handler reads that flag right after the same call to choose
/// V_SOPLETEA_BICHO or V_ABRE_CON_SOPLETE. Clicks that miss a target become V_VETE_A_PUNTO, and
/// m_bTargetHumano is saved with the cursor.
/// </summary>
public class CCursorSopleteSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Valid only right after EsSensibleABicho returned true. Every true path sets it (false for
	/// doors and windows, true for soldiers), while false paths may leave an older value.
	/// </summary>
	private bool m_bTargetHumano;
	
	public CCursorSopleteSimple()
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

		// pBicho is dereferenced with no null test, so GetCursorGrafico and the click handler
		// check it before calling.
		switch(pBicho.GetTipoBicho())
		{
		
			case TipoBicho.TPB_PUERTA:
			{
				TInfoPuerta pInfo = (TInfoPuerta) pBicho.GetInfoEspecial();
				bReturn = pInfo.EstaSellada();

				m_bTargetHumano = false;
			}
			break;

			case TipoBicho.TPB_VENTANA:
			{
				TInfoVentana pInfo = (TInfoVentana) pBicho.GetInfoEspecial();
				bReturn = pInfo.EstaSellada();

				m_bTargetHumano = false;
			}
			break;

			case TipoBicho.TPB_PATRULLERO:
			case TipoBicho.TPB_SOLDADO:
			{
				if( ! pBicho.EstaMuertoOMuriendo() )
				{
					CBicho pBichoSoplete = pBichoSeleccionado.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_SOPLETE);
					if(pBichoSoplete != null)
					{
						TInfoSoplete pInfo = (TInfoSoplete) pBichoSoplete.GetInfoEspecial();
						// Charge rule: 2 or more charges always pass, exactly 1 passes only when
						// bPuertaSopleteada is set, and 0 never passes. For example, uNumCargas 1
						// with bPuertaSopleteada false gives false.
						if(pInfo.uNumCargas > 1)
						{
							bReturn = true;
						}
						else
						{
							if(pInfo.uNumCargas > 0 && pInfo.bPuertaSopleteada)
							{
								bReturn = true;
							}
							else
							{
								bReturn = false;
							}
						}

						// Set whenever a torch is found, even if its charges refused the target.
						m_bTargetHumano = true;
					}
				}
			}
			break;

			default:
				break;
		}

		return bReturn;
	}
	
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		if(pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			return CursorGrafico.Val.SOPLETE;
		}
		
		return CursorGrafico.Val.NSOPLETE;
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
					// A double click sets CORRE here and is then handled like a left click below.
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
					// EsSensibleABicho must run before m_bTargetHumano is read, because that call
					// refreshes the flag for this target.
					if( pos.pBichoBajoCursor != null && EsSensibleABicho(pos.pBichoBajoCursor, pBichoSeleccionado) )
					{
						orden.u.pBicho = pos.pBichoBajoCursor;
						if(m_bTargetHumano)
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SOPLETEA_BICHO;
						}
						else
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE;
						}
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

		if(this.IsOk() && iError == 0)
		{
			// Handled after the base data, so saving and loading must keep this order; on load,
			// BorraVars has just reset the flag to false.
			m_bTargetHumano = _pRW.savType(m_bTargetHumano);

			if(iError != 0)
			{
				LiberaVars();
				base.End();
			}
		}

		return iError;
	}

	private void BorraVars()
	{
		// Resets the class's only state; both Init and loading start from here.
		this.m_bTargetHumano = false;
	}

	private void LiberaVars()
	{
	}
}
