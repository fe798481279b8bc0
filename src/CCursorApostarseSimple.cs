/*
 * Shows the SENSIBLE graphic everywhere and acts only on right-button releases. With CTRL held
 * over a sector, the selected unit gets V_VIGILA_ZONA at the clicked point when two conditions
 * hold. First, it must be a TPB_CHUSMA unit, or an ally whose last-used weapon is carried and
 * loaded. Second, that sector must lie in the scenario the unit is viewing. A release without
 * CTRL, or with no sector under the cursor, sends V_DESAPOSTATE, and left clicks send a
 * default-only order.
 */
using UnityEngine;
public class CCursorApostarseSimple : CCursorLogicoSimple {
	// METODOS PUBLICOS
	public CCursorApostarseSimple() {}

	public override int Init() {
		BorraVars();
		// The result of base.Init is ignored, and IsOk alone decides the return value.
		base.Init();
		if (!IsOk()) {
			return(Base.RET_FAIL);
		}
		return Base.RET_OK;
	}

	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	// FUNCIONES VIRTUALES REIMPLEMENTADAS
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		// Never sensitive to units or areas, so nothing under the cursor changes the graphic.
		return false;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado) {
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		return CursorGrafico.Val.SENSIBLE;
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado) {
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if (pInfoPulsacion != null && pBichoSeleccionado != null ) {
			TOrdenUsuario pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TEvInput.TTipo nTipoEvento = pInfoPulsacion.pEvInput.Tipo;
			switch(nTipoEvento) {
				// CTRL over a sector that then fails the weapon or scenario checks sends default
				// values, not V_DESAPOSTATE.
				case TEvInput.TTipo.RIGHTUNCLICK:
					// SÓLO se admiten áreas en la misma planta de la que miramos... 
					if ((pInfoPulsacion.ModifKeyState == Constants.CTRL_PULSADO) &&
						(pDescPosCursor.pSector != null)) {
						// TPB_CHUSMA units skip the weapon test, while any other unit needs ally
						// info and PuedeApostarse to pass.
						bool bOk = false;
						if (pBichoSeleccionado.GetTipoBicho() != TipoBicho.TPB_CHUSMA) {
							TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
							if (pInfoAliado != null) {
								bOk = PuedeApostarse(pInfoAliado);
							}
						} else {
							bOk = true;
						}
						if (bOk) {
							// When looking through a window, the scenario compared is the dummy's.
							// Otherwise it is the unit's own m_nEscenario. A mismatch leaves the
							// order empty.
							if (pBichoSeleccionado.CompruebaEstaMirandoPorVentana()) {
								if (pDescPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.GetDummy().GetEscenario()) {
									pOrden.u.Pos.pSector = pDescPosCursor.pSector;
									pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
									pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
								}
							} else {
								if (pDescPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.m_nEscenario) {
									pOrden.u.Pos.pSector = pDescPosCursor.pSector;
									pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
									pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
								}
							}	
						}
					} else {
						// dejar de apostarse
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESAPOSTATE;
					}
				break;
				default:
					break;
			}
			// An order is sent for every event, and left clicks carry only default values.
			MandaOrden(pOrden);
		}
	}

	public override int Serialise(ISavRW _pRW) {
		int nRetVal = Base.RET_OK;
		if (_pRW.IsReading()) {
			BorraVars();
		}
		nRetVal = base.Serialise(_pRW);
		return (nRetVal);
	}

	private void BorraVars() {}

	private void LiberaVars() {}

	/// <summary>
	/// This requires FL_PUEDO_APOSTARME plus, for the last weapon used, both its carried flag and a
	/// nonzero ammo count, and any other weapon type gives false. For example, ARMA_BAZOOKA that is
	/// carried but has 0 rounds gives false.
	/// </summary>
	private bool PuedeApostarse(TInfoAliado pInfoAliado) {
		bool bPuede = false;
		if (pInfoAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_APOSTARME)) {
			switch(pInfoAliado.UltimaArmaUsadaGD) {
				case TTipoArma.ARMA_PISTOLA:
					bPuede = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_PISTOLA) && (pInfoAliado.uNumBalasPistola != 0);
					break;
				case TTipoArma.ARMA_RIFLECORTO:
					bPuede = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_RIFLECORTO) && (pInfoAliado.uNumBalasRifleCorto != 0);
					break;
				case TTipoArma.ARMA_METRALLETA:
					bPuede = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_METRALLETA) && (pInfoAliado.uNumBalasMetralleta != 0);
					break;
				case TTipoArma.ARMA_BAZOOKA:
					bPuede = pInfoAliado.FlagsLleva.IsSetFlagNum(TInfoAliado.FL_LLEVA_BAZOOKA) && (pInfoAliado.uNumBalasBazooka != 0);
					break;
			}
		}
		return bPuede;
	}
}
