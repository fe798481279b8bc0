/*
 * Maps mouse events to orders for the selected unit through a configurable aiming cursor.
 * EsSensibleABicho defers to Misc.CompruebaPuedeApuntarPorVentana with false as its last argument.
 * The same test picks the active graphic and the object verb for a left click on a unit. Any other
 * left click sends the default verb to the clicked sector point, but only when that verb is not
 * V_NULO. Init sets the graphics and verbs, and Serialise stores them after the base data.
 */
using UnityEngine;

public  class CCursorApuntarVentanaSimple : CCursorLogicoSimple {
	// VARIABLES DE MIEMBRO
	private CursorGrafico.Val m_nCursor;
	/// <summary>
	/// This graphic is shown while the unit under the cursor passes the aiming test.
	/// </summary>
	private CursorGrafico.Val m_nCursorActivo;
	private TOrdenUsuario.Verbo.Val m_VerboObjeto;
	/// <summary>
	/// If this is V_NULO, a left click on ground sends only default values.
	/// </summary>
	private TOrdenUsuario.Verbo.Val m_VerboDefecto;
	private TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;

	// METODOS
	public CCursorApuntarVentanaSimple() {}

	/// <summary>
	/// The fields are cleared first and assigned only after base.Init succeeds, and IsOk decides
	/// the return value.
	/// </summary>
	public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO,
	TOrdenUsuario.Verbo.Val _VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO) {
		BorraVars();
		if (base.Init() == Base.RET_OK) {
			m_nCursor = _Cursor;
			m_nCursorActivo = _CursorActivo;
			m_VerboDefecto = _VerboDefecto;
			m_VerboObjeto = _VerboObjeto;
			m_VerboBotonDerecho = _VerboBotonDerecho;
		}
		if (!IsOk()) {
			return (Base.RET_FAIL);
		}
		return (Base.RET_OK);
	}

	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		return (Misc.CompruebaPuedeApuntarPorVentana(pBicho, pBichoSeleccionado, false));
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		// There is no null test on pBichoBajoCursor here, so a null unit goes straight to
		// Misc.CompruebaPuedeApuntarPorVentana. pDescPosCursor is also read without a check.
		return (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado) ? this.m_nCursorActivo : this.m_nCursor);
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if (pInfoPulsacion != null && pBichoSeleccionado != null) {
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			// la posición es el objeto real bajo el que esta el cursor pintado
			switch (pInfoPulsacion.pEvInput.Tipo) {
				case TEvInput.TTipo.RIGHTUNCLICK:
						// This is sent even when the unit is not moving, although
						// CompruebaBotonDerechoDesactiva reports deactivation in that case.
						pOrden.m_Verbo = this.m_VerboBotonDerecho;
				break;

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
						pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}
					if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
						pOrden.m_Verbo = this.m_VerboObjeto;
						pOrden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					} else {
						// Both a configured default verb and a sector are needed; otherwise the
						// order keeps its defaults.
						if ((this.m_VerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO) && (pDescPosCursor.pSector != null)) {
							pOrden.m_Verbo = this.m_VerboDefecto;
							pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							pOrden.u.Pos.pSector = pDescPosCursor.pSector;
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
	/// This returns true unless ally info exists and is flagged as moving.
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
			BorraVars();
		}
		nRetVal = base.Serialise(_pRW);
		if (IsOk() && nRetVal == Base.RET_OK) {
			// The save layout is two cursor bytes then three verb shorts, and reading must match
			// the writing order.
			m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
			m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
			m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboDefecto);
			m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
			m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDerecho);
		}
		return (nRetVal);
	}

	/// <summary>
	/// Every field returns to DEFECTO or V_NULO, which Init and Serialise rely on before filling
	/// them in.
	/// </summary>
	private void BorraVars() {
		m_nCursor = CursorGrafico.Val.DEFECTO;
		m_nCursorActivo = CursorGrafico.Val.DEFECTO;
		m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
		m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
	}

	private void LiberaVars() {}
}
