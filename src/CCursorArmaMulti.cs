/// <summary>
/// Drives the cursor for a group of controllable units carrying firearms: it aims them, fires them
/// and sets watch zones, unit by unit. Every handler walks the unit list with the single shared
/// iterator m_CBicho_Iter, calling Set before the loop and End after it. One walk must therefore
/// finish before another starts. Orders go to each unit separately through the multiple
/// sub-interface's MandaOrdenABichoSeleccionado rather than MandaOrden. CompruebaPuedeDisparar is
/// the common gate for the pistol cursor and for aiming. PuedeApostarse decides whether a unit may
/// take a watch position.
/// </summary>
public class CCursorArmaMulti : CCursorLogicoMulti {
    /// <summary>
    /// A single iterator is reused by GetCursorGrafico, EvVisor_MouseMove and EvVisor_ClickEnMundo,
    /// each of which rebinds it with Set.
    /// </summary>
    CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    public CCursorArmaMulti() {
    }

    public override int Init() {
        BorraVars();
        return base.Init();
    }

    public override void End() {
        if (IsOk()) {
            LiberaVars();

            base.End();
        }
    }

    /// <summary>
    /// A null unit is never sensitive; otherwise the unit's cursor flags must have bit 0x2 set.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables) {
        return pBicho != null && pBicho.GetFlagsCursor().IsSet(0x2u);
    }

    /// <summary>
    /// Same rule as for units, applied to the area's cursor flags.
    /// </summary>
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables) {
        return pAreaBajoCursor != null && pAreaBajoCursor.GetFlagsCursor().IsSet(0x2u);
    }

    /// <summary>
    /// Returns PUNTOMIRAGEN as soon as one unit passes CompruebaPuedeDisparar for the pistol and
    /// can hit either the unit under the cursor or the cursor position. For example, with three
    /// units where only the second qualifies, the loop stops after the second.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables) {
        CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;

        m_CBicho_Iter.Set(pListaBichosManejables, true);

        bool bPuedo = false;

        // The loop ends early once bPuedo becomes true, so later units are not tested.
        while (m_CBicho_Iter.IsAtEnd == false && (bPuedo == false)) {
            CBicho pBicho = (CBicho)m_CBicho_Iter;

            bPuedo = (CompruebaPuedeDisparar(pBicho, TTipoArma.ARMA_PISTOLA) &&
                     (Misc.CompruebaPuedeDispararABicho(pBichoBajoCursor, pBicho, TTipoArma.ARMA_PISTOLA) ||
                      Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBicho, TTipoArma.ARMA_PISTOLA)));

            m_CBicho_Iter++;
        }

        // Closes the walk on the shared iterator before the cursor graphic is chosen.
        m_CBicho_Iter.End();

        if (bPuedo == false) {
            return (CursorGrafico.Val.NPUNTOMIRAGEN);
        }

        return (CursorGrafico.Val.PUNTOMIRAGEN);
    }

    /// <summary>
    /// Sends an aim-direction order to each unit that passes the pistol check and does not have bit
    /// 0x40000000 set in its general flags. Nothing happens when the list, the mouse info, the
    /// cursor descriptor or the sector is missing.
    /// </summary>
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CLinkedListPtr<CBicho> pListaBichosManejables) {
        if (pListaBichosManejables != null && pInfoRaton != null && pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null) {
            m_CBicho_Iter.Set(pListaBichosManejables, true);

            CSubInterfazMultiple pSIM = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

            if (pSIM != null) {
                // One order is built once and handed to every qualifying unit, since its content
                // does not depend on the unit.
                TOrdenUsuario OrdenCursor = new TOrdenUsuario();
                OrdenCursor.RellenaValoresPorDefecto();

                OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
                OrdenCursor.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
                OrdenCursor.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;

                while (m_CBicho_Iter.IsAtEnd == false) {
                    CBicho pBicho = (CBicho)m_CBicho_Iter;

                    TInfoAliado pInfoAliado = pBicho?.GetInfoAliado();

                    if (CompruebaPuedeDisparar(pBicho, TTipoArma.ARMA_PISTOLA) && !pInfoAliado.FlagsGenerales.IsSet(0x40000000u)) {
                        pSIM.MandaOrdenABichoSeleccionado(OrdenCursor, pBicho);
                    }

                    m_CBicho_Iter++;
                }
            }

            // End runs whether or not the sub-interface was found, because Set has already bound
            // the iterator.
            m_CBicho_Iter.End();
        }
    }

    /// <summary>
    /// Left clicks fire each unit's last used weapon, at the unit under the cursor first and
    /// otherwise at the position. A right release sets a watch zone for units allowed to take a
    /// position.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables) {
        if (pInfoPulsacion != null && pInfoPulsacion.pDescPosCursor != null && pListaBichosManejables != null) {
            TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
            CBicho pBichoBajoCursor = pDescPos.pBichoBajoCursor;

            m_CBicho_Iter.Set(pListaBichosManejables, true);

            CSubInterfazMultiple pSIM = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

            while (m_CBicho_Iter.IsAtEnd == false) {
                // A fresh order is made for each unit so that a verb chosen for one unit does not
                // carry over to the next.
                TOrdenUsuario OrdenCursor = new TOrdenUsuario();
                OrdenCursor.RellenaValoresPorDefecto();

                CBicho pBichoActual = (CBicho)m_CBicho_Iter;

                switch (pInfoPulsacion.pEvInput.Tipo) {
                    case TEvInput.TTipo.LEFTDOUBLECLICK:
                    case TEvInput.TTipo.LEFTCLICK:
                        TInfoAliado pInfoAliado = pBichoActual.GetInfoAliado();

                        if (pInfoAliado != null) {
                            // The unit target is tried first; the position shot is tried only when
                            // that unit cannot be fired at with this weapon.
                            if (Misc.CompruebaPuedeDispararABicho(pBichoBajoCursor, pBichoActual, pInfoAliado.UltimaArmaUsadaGD)) {
                                OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW;
                                OrdenCursor.u.pBicho = pBichoBajoCursor;
                            }
                            else if (Misc.CompruebaPuedeDispararAPosicion(pDescPos.PosMundo, pDescPos.pSector, pBichoActual, pInfoAliado.UltimaArmaUsadaGD)) {
                                OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW;
                                OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                                OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                            }
                        }
                        break;

                    case TEvInput.TTipo.RIGHTUNCLICK:
                        pDescPos = pInfoPulsacion.pDescPosCursor;

                        if (pDescPos.pSector != null) {
                            bool bPuedo = false;

                            // Units of any type other than TPB_CHUSMA also need PuedeApostarse to
                            // accept their ally info. Without ally info they get no watch order.
                            if (pBichoActual.GetTipoBicho() != TipoBicho.TPB_CHUSMA) {
                                TInfoAliado pInfo = pBichoActual.GetInfoAliado();
                                if (pInfo != null) {
                                    bPuedo = PuedeApostarse(pInfo);
                                }
                            }
                            else {
                                bPuedo = true; // los chusmas siempre podrán hacer lo de mirar en una dirección sin apostarse
                            }

                            if (bPuedo) {

                                // A unit looking through a window compares the target sector's
                                // scenario with its dummy's scenario; any other unit compares it
                                // with m_nEscenario. A mismatch leaves the verb unset.
                                if (pBichoActual.CompruebaEstaMirandoPorVentana()) {
                                    if (pDescPos.pSector.GetIndiceEscenario() == pBichoActual.GetDummy().GetEscenario()) {
                                        OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                                        OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                                    }
                                }
                                else {
                                    if (pDescPos.pSector.GetIndiceEscenario() == pBichoActual.m_nEscenario) {
                                        OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                                        OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                                    }
                                }
                            }
                        }
                        break;
                }

                // Units for which no branch chose a verb receive no order.
                if (OrdenCursor.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO) {
                    pSIM.MandaOrdenABichoSeleccionado(OrdenCursor, pBichoActual);
                }

                m_CBicho_Iter++;
            }

            m_CBicho_Iter.End();
        }
    }

    /// <summary>
    /// Stores nothing of its own beyond the base state. BorraVars still runs before a load for
    /// symmetry with the other cursors.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        int retVal = 0;

        if (_pRW.IsReading()) BorraVars();

        retVal = base.Serialise(_pRW);

        return (retVal);
    }

    /// <summary>
    /// Returns true only when every condition holds. The unit is not TPB_CHUSMA and is not inside a
    /// vehicle. If it is looking through a window, Misc must return a description for the scenario
    /// it looks at. Its container must hold the required item, and it must be walking or crouching.
    /// A pistol needs a TPB_PISTOLA item; a rifle needs both a TPB_RIFLE and a TPB_CARGADOR, so a
    /// rifle without a magazine gives false. Any other weapon type gives false.
    /// </summary>
    bool CompruebaPuedeDisparar(CBicho pBicho, TTipoArma TipoArma) {
        bool retVal = false;

        if (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA) {
            if (pBicho.GetBichoHabitaculoEnElQueEsta() == null) {
                // Accepts either a unit not looking through a window, or one looking through a
                // window at a scenario that has a description.
                if (pBicho.CompruebaEstaMirandoPorVentana() == false ||
                    (pBicho.CompruebaEstaMirandoPorVentana() &&
                     Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(pBicho.GetEscenarioAlQueMiroPorVentana()) != null)) {
                    bool bPuedoDisparar = false;
                    bool bPuedoAndarAgachado = false;

                    CContenedor pCont = pBicho.GetContenedor();

                    if (pCont != null) {
                        switch (TipoArma) {
                            case TTipoArma.ARMA_PISTOLA:
                                bPuedoDisparar = (pCont.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PISTOLA) != false);
                                break;
                            case TTipoArma.ARMA_RIFLE:
                                bPuedoDisparar = (pCont.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLE) != false &&
                                                  pCont.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_CARGADOR) != false);
                                break;
                        }
                    }

                    if (bPuedoDisparar) {
                        CBicho.TEstadoFisico uEstadoFisico = pBicho.GetEstadoFisico();
                        if (uEstadoFisico == CBicho.TEstadoFisico.FST_ANDANDO ||
                            uEstadoFisico == CBicho.TEstadoFisico.FST_AGACHADO) {
                            bPuedoAndarAgachado = true;
                        }
                    }

                    // Being able to fire is not enough; the physical-state check must also pass.
                    if (bPuedoDisparar && bPuedoAndarAgachado) {
                        retVal = true;
                    }
                }
            }
        }

        return (retVal);
    }

    /// <summary>
    /// Requires bit 0x4000 in FlagsPuedo. The last used weapon must then be carried (a fixed flag
    /// number per weapon) and have ammunition above zero. For example, a pistol with flag 6 set but
    /// 0 bullets gives false. Weapons not listed give false.
    /// </summary>
    bool PuedeApostarse(TInfoAliado pInfoAliado) {
        bool retVal = false;

        if (pInfoAliado.FlagsPuedo.IsSet(0x4000u)) {
            switch (pInfoAliado.UltimaArmaUsadaGD) {
                case TTipoArma.ARMA_PISTOLA:
                    retVal = (pInfoAliado.FlagsLleva.IsSetFlagNum(6u) && pInfoAliado.uNumBalasPistola > 0);
                    break;
                case TTipoArma.ARMA_RIFLECORTO:
                    retVal = (pInfoAliado.FlagsLleva.IsSetFlagNum(42u) && pInfoAliado.uNumBalasRifleCorto > 0);
                    break;
                case TTipoArma.ARMA_METRALLETA:
                    retVal = (pInfoAliado.FlagsLleva.IsSetFlagNum(41u) && pInfoAliado.uNumBalasMetralleta > 0);
                    break;
                case TTipoArma.ARMA_BAZOOKA:
                    retVal = (pInfoAliado.FlagsLleva.IsSetFlagNum(24u) && pInfoAliado.uNumBalasBazooka > 0);
                    break;
            }
        }

        return retVal;
    }

    public override void BorraVars() {

    }

    public override void LiberaVars() {

    }

}
