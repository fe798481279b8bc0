/*
 * Handles mouse events for one selected unit. A unit under the cursor is a target when
 * Misc.CompruebaPuedeMirarPorVentana accepts it together with the selected unit. Such a target
 * switches to the active graphic, and a left click on it sends the configured object verb at that
 * unit. Any other left click on a sector sends V_VETE_A_PUNTO to that point, and a right-button
 * release always sends m_VerboBotonDerecho. Serialise stores the two graphics and two verbs after
 * the base data.
 */
using UnityEngine;


public class CCursorApostarVentanaSimple : CCursorLogicoSimple {
	// VARIABLES DE MIEMBRO
	private CursorGrafico.Val m_nCursor;
	/// <summary>
	/// This graphic is shown while the unit under the cursor passes EsSensibleABicho, and m_nCursor
	/// is shown otherwise.
	/// </summary>
	private CursorGrafico.Val m_nCursorActivo;
	/// <summary>
	/// These verbs stay V_NULO unless Init is given them, and a V_NULO verb still gets sent in an
	/// order.
	/// </summary>
	private TOrdenUsuario.Verbo.Val m_VerboObjeto;
	private TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;


	// METODOS PÚBLICOS
	public CCursorApostarVentanaSimple () {}

	/// <summary>
	/// The fields are set only if base.Init succeeds, and IsOk decides the return value.
	/// </summary>
	public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO) {
		BorraVars();
		if (base.Init() == Base.RET_OK) {
			this.m_nCursor = _Cursor;
			this.m_nCursorActivo = _CursorActivo;
			this.m_VerboObjeto = _VerboObjeto;
			this.m_VerboBotonDerecho = _VerboBotonDerecho;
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
		return (Misc.CompruebaPuedeMirarPorVentana(pBicho, pBichoSeleccionado));
	}

	public override CursorGrafico.Val GetCursorGrafico( TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		CursorGrafico.Val nCursorGrafico = this.m_nCursor;
		// A null unit under the cursor skips the window test and keeps the normal graphic.
		if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
			nCursorGrafico = this.m_nCursorActivo;
		}
		return (nCursorGrafico);
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if (pInfoPulsacion != null && pBichoSeleccionado != null) {
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			// A double click asks for running mode, which matters for the walk or object order
			// below.
			if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
				pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
			}
			// la posición es el objeto real bajo el que esta el cursor pintado
			switch (pInfoPulsacion.pEvInput.Tipo) {
				case TEvInput.TTipo.RIGHTUNCLICK:
						// This verb is sent whether or not the selected unit is moving.
						pOrden.m_Verbo = this.m_VerboBotonDerecho;
					break;

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
						pOrden.m_Verbo = this.m_VerboObjeto;
						pOrden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					} else {
						if (pDescPosCursor.pSector != null) {
							pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
							// Ground clicks always use the fixed walk verb, because this cursor
							// has no configurable default verb.
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						}
					}
				break;
				default:
				break;
			}
			MandaOrden(pOrden);
		}
	}

	public override int Serialise(ISavRW _pRW) {
		int nRetVal = Base.RET_OK;
		if (_pRW.IsReading()) {
			BorraVars();
		}
		nRetVal = base.Serialise(_pRW);
		if (IsOk() && nRetVal == Base.RET_OK) {
			// The save layout is two cursor bytes then two verb shorts, and reading and writing
			// must keep this order.
			m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
			m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
			m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
			m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDerecho);
		}
		return (nRetVal);
	}

	// METODOS PRIVADOS
	private void BorraVars() {
		this.m_nCursor = CursorGrafico.Val.DEFECTO;
		this.m_nCursorActivo = CursorGrafico.Val.DEFECTO;
		this.m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
	}

	private void LiberaVars() {}
}
