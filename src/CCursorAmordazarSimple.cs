/*
 * Maps mouse events to orders for the selected unit and keeps no state of its own. A unit under
 * the cursor counts as a target only if it is a soldier or patrol, not dead or dying, and flagged
 * live or conscious. GetCursorGrafico shows AMORDAZAR over such a target and NAMORDAZAR everywhere
 * else. A left click sends V_AMORDAZA at the target, or V_VETE_A_PUNTO to the clicked point when a
 * sector lies there.
 */
using UnityEngine;
public class CCursorAmordazarSimple : CCursorLogicoSimple {
	// METODOS PUBLICOS
	public CCursorAmordazarSimple() {}

	public override int Init() {
		BorraVars();
		return(base.Init());
	}

	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// A live or conscious soldier or patrol shows as one (bit 0 or 3, as the sticking cursor reads
	/// them); a dead-flagged unit is already rejected by the first check.
	/// </summary>
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		// pBicho is read with no null test, and both callers here check pBichoBajoCursor before
		// calling.
		if (!pBicho.EstaMuertoOMuriendo()) {
			if ((pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO) || (pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)) {
				return (pBicho.GetFlagsVisibilidad().IsSet(CBichoFlagsVisibilidad.FL_VIVO) || pBicho.GetFlagsVisibilidad().IsSet(CBichoFlagsVisibilidad.FL_CONSCIENTE));
			}
		}
		return (false);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		CursorGrafico.Val nCursorGrafico;
		// pDescPosCursor itself is read without a null test.
		if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
			nCursorGrafico = CursorGrafico.Val.AMORDAZAR;
		} else {
			nCursorGrafico = CursorGrafico.Val.NAMORDAZAR;
		}
		return (nCursorGrafico);
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if (pInfoPulsacion != null && pBichoSeleccionado != null) {
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			// Only a left double click sets running mode, and it applies to either the gag order
			// or the walk order.
			if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
				pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
			}
			switch (pInfoPulsacion.pEvInput.Tipo) {
				case TEvInput.TTipo.RIGHTUNCLICK:
					// A right-button release stops a moving ally. If the ally is not moving, the
					// order is sent with its defaults.
					if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) {
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_AMORDAZA;
					pOrden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
				} else  {
					// With no unit and no sector under the cursor, only the default values are
					// sent.
					if (pInfoPulsacion.pDescPosCursor.pSector != null) {
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
				}
				break;
				default:
				break;	
			}
			MandaOrden(pOrden);
		}
	}

	/// <summary>
	/// This returns true unless ally info exists and shows the unit moving.
	/// </summary>
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
		bool bDesactiva = true;
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		if (pInfoAliado != null) {
			if (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) {
				bDesactiva = false;
			}
		}
		return bDesactiva;
	}

	public override int Serialise(ISavRW _pRW) {
		int nRetVal = Base.RET_OK;
		if (_pRW.IsReading()) {
			// Reading clears first, which is a no-op here because this class has no fields.
			BorraVars();
		}
		nRetVal = base.Serialise(_pRW);
		return (nRetVal);
	}

	private void BorraVars() {}

	private void LiberaVars() {}
}
