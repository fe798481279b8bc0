/*
 * Turns mouse events in the world into orders for the single selected unit, with two cursor
 * graphics, a mask of sensitivity flags and three verbs that Init stores. EsSensibleABicho tests a
 * unit's cursor flags against that mask, and both GetCursorGrafico and the click handler use this
 * test. A left click on a matching unit sends the object verb aimed at that unit. Any other left
 * click on a sector sends the default verb with the clicked world position. Serialise saves and
 * loads the same fields after the base data, and until Init runs every verb stays V_NULO.
 */
using UnityEngine;
public class CCursorAcuchillarSimple : CCursorLogicoSimple {
	/// <summary>
	/// These are bit values for nFlags in EvVisor_ClickEnMundo, and zero means nothing sensitive
	/// lies under the cursor.
	/// </summary>
	private const uint FL_NADA_DEBAJO = 0;
	private const uint FL_BICHO_SENSIBLE_DEBAJO = 1;
	private const uint FL_ZONA_SENSIBLE_DEBAJO = 2;
	// VARIABLES DE MIEMBRO
	private uint m_FlagsSensibilidad;
	/// <summary>
	/// This graphic is shown when nothing sensitive is under the cursor, and m_nCursorActivo
	/// replaces it when something is.
	/// </summary>
	private CursorGrafico.Val m_nCursor;
	private CursorGrafico.Val m_nCursorActivo;
	/// <summary>
	/// These are the verbs for a left click on a sensitive unit, for a left click on plain ground,
	/// and for a right-button release while the selected unit is moving.
	/// </summary>
	private TOrdenUsuario.Verbo.Val m_VerboObjeto;
	private TOrdenUsuario.Verbo.Val m_VerboDefecto;
	private TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;
	/// <summary>
	/// Only CompruebaActuaSobreManejable reads this flag.
	/// </summary>
	private bool m_bActuaSobreManejable;


	// METODOS PUBLICOS
	public CCursorAcuchillarSimple() {}

	/// <summary>
	/// The fields are cleared first and set only after base.Init succeeds, so on failure they keep
	/// their defaults and IsOk decides the return value.
	/// </summary>
	public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, uint _FlagsSensibilidad, TOrdenUsuario.Verbo.Val _VerboDefecto=TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboObjeto=TOrdenUsuario.Verbo.Val.V_NULO, 
	TOrdenUsuario.Verbo.Val _VerboBotonDerecho=TOrdenUsuario.Verbo.Val.V_NULO, bool _bActuaSobreManejable = false) {
		BorraVars();
		if (base.Init() == Base.RET_OK) {
			m_nCursor = _Cursor;
			m_nCursorActivo = _CursorActivo;
			m_FlagsSensibilidad = _FlagsSensibilidad;
			m_VerboObjeto = _VerboObjeto;
			m_VerboDefecto = _VerboDefecto;
			m_VerboBotonDerecho = _VerboBotonDerecho;
			m_bActuaSobreManejable = _bActuaSobreManejable;
		}
		if (!IsOk()) {
			return (Base.RET_FAIL);
		}
		return Base.RET_OK;
	}

	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		bool bEstadoBicho = false;
		if (pBicho != null) {
			// A single shared bit is enough. A mask of 0 never matches, and a null unit also gives
			// false.
			if (pBicho.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad)) {
				bEstadoBicho = true;
			}
		}
		return (bEstadoBicho);
	}

	/// <summary>
	/// This always returns false, so the area branch in GetCursorGrafico keeps the normal graphic
	/// unless a subclass overrides this method.
	/// </summary>
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado) {
		return (false);
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		// A null position description keeps the normal graphic.
		CursorGrafico.Val nCursorGrafico = this.m_nCursor;
		if (pDescPosCursor != null) {
			if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
				nCursorGrafico = this.m_nCursorActivo;
			} else {
				if (pDescPosCursor.pAreaBajoCursor != null && EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado)) {
					nCursorGrafico = this.m_nCursorActivo;
				}
			}
		}
		return (nCursorGrafico);
	}


	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if (pInfoPulsacion != null && pBichoSeleccionado != null) {
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			switch (pInfoPulsacion.pEvInput.Tipo) {
				case TEvInput.TTipo.RIGHTUNCLICK:
					// The right-button verb is used only while the selected ally is flagged as
					// moving. Otherwise the order keeps its default values.
					if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) {
						pOrden.m_Verbo = this.m_VerboBotonDerecho;
					}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
						pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}
					uint nFlags = FL_NADA_DEBAJO;
					// pDescPosCursor is read here without a null test.
					if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
						nFlags |= FL_BICHO_SENSIBLE_DEBAJO;
						pOrden.u.pBicho =  pDescPosCursor.pBichoBajoCursor;
					} 
 					// la posición es el objeto real si no es nada o si es un area normal
					if (nFlags == FL_NADA_DEBAJO) {
						// With no sector under the cursor, the order keeps its default values and
						// is still sent.
						if (pDescPosCursor.pSector != null) {
							pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							pOrden.u.Pos.pSector = pDescPosCursor.pSector;
							pOrden.m_Verbo = this.m_VerboDefecto;
						}
					} else {
						pOrden.m_Verbo = this.m_VerboObjeto;
					}
				break;
				default:
				break;
			}
			// An order is sent for every event type, including unhandled ones, and those orders
			// carry only the values that RellenaValoresPorDefecto set.
			MandaOrden(pOrden);
		}
	}

	public override bool CompruebaActuaSobreManejable() {
		return m_bActuaSobreManejable;
	}

	/// <summary>
	/// This returns true unless ally info exists and is flagged as moving. A unit without ally info
	/// counts as deactivating.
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
			// Loading starts from cleared fields, so anything the base read does not reach holds
			// defaults and not stale values.
			BorraVars();
		}
		nRetVal = base.Serialise(_pRW);
		if (IsOk() && nRetVal == Base.RET_OK) {
			// The save format is this exact order and these widths: uint, two bytes, three shorts,
			// then a bool. Cursor values must fit in a byte and verbs in a short.
			m_FlagsSensibilidad = _pRW.savType(m_FlagsSensibilidad);
			m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
			m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
			m_VerboDefecto =  (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboDefecto);
			m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
			m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDerecho);
			m_bActuaSobreManejable = _pRW.savType(m_bActuaSobreManejable);
		}
		return (nRetVal);
	}

	// METODOS PRIVADOS
	private void BorraVars() {
		this.m_nCursor = CursorGrafico.Val.DEFECTO;
		this.m_nCursorActivo = CursorGrafico.Val.DEFECTO;
		this.m_FlagsSensibilidad = 0;
		this.m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_bActuaSobreManejable = false;
	}

	private void LiberaVars() {}
}
