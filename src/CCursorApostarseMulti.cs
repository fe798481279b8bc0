using UnityEngine;
/// <summary>
/// Guard-post mode for a group. A right release sends each controlled unit its own order, but only
/// to units in the same scenario as the sector under the cursor.
/// </summary>
public class CCursorApostarseMulti : CCursorLogicoMulti {

	// VARIABLES DE MIEMBRO
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	// METODOS PUBLICOS
	public CCursorApostarseMulti() {}

	public override int Init() {
		BorraVars();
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

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables) {
		return (CursorGrafico.Val.SENSIBLE);
	}

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CLinkedListPtr<CBicho> pListaBichosManejables) {
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables) {
		if (pInfoPulsacion != null && pListaBichosManejables != null ) {
			// A fresh order object is built for each unit, so a unit that cannot take a post
			// keeps the default verb instead of one set for an earlier unit.
			TOrdenUsuario pNovaOrden = new TOrdenUsuario();
			pNovaOrden.RellenaValoresPorDefecto();
			if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK) {
				TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
				m_CBicho_Iter.Set(pListaBichosManejables);
				while (!m_CBicho_Iter.IsAtEnd) {            
					// comprobamos que están mirando en el mismo escenario
					CBicho pBicho = (CBicho)m_CBicho_Iter;
					pNovaOrden = new TOrdenUsuario();
					pNovaOrden.RellenaValoresPorDefecto();
					if (pDescPosCursor.pSector != null && pBicho.m_nEscenario == pDescPosCursor.pSector.GetIndiceEscenario()) {
						// si es un chusma, la orden es de vigilar
						if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA) {
							pNovaOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA; 
							pNovaOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							pNovaOrden.u.Pos.pSector = pDescPosCursor.pSector;
						}	else {
							// si es un bicho amigo, comprobar si estamos sobre un arma que pueda usar (puede apostarse), en ese caso la orden es vigilar
							TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
							if (pInfoAliado != null) {
								if (PuedeApostarse(pInfoAliado)) { // soy aliado y tengo un arma encima que puedo usar
									pNovaOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
									pNovaOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
									pNovaOrden.u.Pos.pSector = pDescPosCursor.pSector;
								}
							}
						}
						// la manda
						CSubInterfazMultiple pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();
						if (pSubInterfaz != null) {
							pSubInterfaz.MandaOrdenABichoSeleccionado(pNovaOrden, pBicho);
						}
					}
					m_CBicho_Iter++;
				}
				// Releases the iterator, which is a member reused on every click.
				m_CBicho_Iter.End();
			}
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

	public override void  BorraVars() {}

	public override void LiberaVars() {}

	// METODOS PRIVADOS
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
