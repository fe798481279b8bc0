/// <summary>
/// A cursor mode for a neck-break attack. A living TPB_SOLDADO or TPB_PATRULLERO under the cursor
/// is the target: it is shown with ROMPER_CUELLO, and a left click orders V_ROMPE_CUELLO. A left
/// click anywhere else in a sector sends a move order instead. A right release stops movement when
/// ally flag 128 is set. The class holds no fields of its own.
/// </summary>
public class CCursorRomperCuelloSimple : CCursorLogicoSimple {
	public CCursorRomperCuelloSimple()
	{
	}

	public override int Init()
	{
		this.BorraVars();
		return base.Init();
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// Dead or dying units never count, whatever their type.
		return !pBicho.EstaMuertoOMuriendo() && (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO || pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val result;
		if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			result = CursorGrafico.Val.ROMPER_CUELLO;
		}
		else
		{
			result = CursorGrafico.Val.NROMPER_CUELLO;
		}
		return result;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario torden = new TOrdenUsuario();
			torden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					// A double click sets CORRE for both the attack order and the move order.
					torden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				// A target under the cursor takes priority. Otherwise the click moves the unit to
				// the point, but only if it landed in a sector.
				if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ROMPE_CUELLO;
					torden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
				}
				else if (pInfoPulsacion.pDescPosCursor.pSector != null)
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
					torden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					torden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
				}
				break;
			case TEvInput.TTipo.RIGHTUNCLICK:
				// Uses the same ally flag 128 as CompruebaBotonDerechoDesactiva, so the right
				// button stops movement only in the case where that method returns false.
				if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128U))
				{
					torden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
				}
				break;
			}
			// Sent for every event type, with default values when nothing matched.
			this.MandaOrden(torden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool result = true;
		TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
		if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(128U))
		{
			result = false;
		}
		return result;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		return base.Serialise(_pRW);
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
