/// <summary>
/// Cursor for choosing a parachute landing point. Any walkable sector that is not deep water and
/// has escenario index 0 shows PARACAIDAS, and everything else shows the plain arrow. A left click
/// on such a sector builds a V_VE_A_PUNTO_EN_PARACAIDAS order. Instead of its own MandaOrden, it
/// hands the order to the sub-interface found by token COMANDO and tells the supra-interface when
/// the extra cursor ends.
/// </summary>
public class CCursorPuntoParacaidasSimple : CCursorLogicoSimple
{
	public CCursorPuntoParacaidasSimple()
	{
	}

	public override int Init()
	{
		BorraVars();

		return base.Init();
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	/// <summary>
	/// No creature is a target here; only the sector under the pointer matters.
	/// </summary>
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val cur = CursorGrafico.Val.FLECHA;
		if (pDescPosCursor != null && pDescPosCursor.pSector != null)
		{
			// The same three conditions are repeated in EvVisor_ClickEnMundo, so the hover graphic
			// and the click must be changed together.
			if (pDescPosCursor.pSector.EsTransitable() && !pDescPosCursor.pSector.EsTerrenoAguaProfunda() && pDescPosCursor.pSector.GetIndiceEscenario() == 0)
			{
				cur = CursorGrafico.Val.PARACAIDAS;
			}
		}

		return cur;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					{
						// Right release ends the extra cursor with false, while a valid left click
						// ends it with true after filling the order.
						Globals.g_pJuego.GetSupraInterfaz().NotificaFinCursorElementoAdicional(false);
					}
					break;

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					{
						if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
						{
							orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
						}

						if (pDescPos != null && pDescPos.pSector != null)
						{
							if (pDescPos.pSector.EsTransitable() && !pDescPos.pSector.EsTerrenoAguaProfunda() && pDescPos.pSector.GetIndiceEscenario() == 0)
							{
								orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS;
								orden.u.Pos.Posicion = pDescPos.PosMundo;
								orden.u.Pos.pSector = pDescPos.pSector;

								Globals.g_pJuego.GetSupraInterfaz().NotificaFinCursorElementoAdicional(true);
							}
						}
					}
					break;
			}

			// If no COMANDO sub-interface exists, the order is dropped; otherwise it is sent for
			// every click, even when no verb was set.
			CSubInterfaz pSintMov = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorToken("COMANDO");
			if (pSintMov != null)
			{
				pSintMov.MandaOrden(orden, false);
			}
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		return true;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;

		if (_pRW.IsReading()) BorraVars();

		result = base.Serialise(_pRW);

		return result;
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
