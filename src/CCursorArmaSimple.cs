/// <summary>
/// Drives a configurable single-unit weapon cursor. Init stores the out-of-range and active
/// graphics, the sensitivity flags, the weapon type and the verb used for position shots.
/// GetCursorGrafico picks between the two graphics using unit, dummy and position tests.
/// EvVisor_MouseMove reuses that choice to decide whether to send an aim order, and
/// EvVisor_ClickEnMundo follows the same priority to build a fire order. A right release with
/// ModifKeyState 2 sets a watch zone instead. Every firing test receives the negation of the
/// backpack sub-interface's batch flag.
/// </summary>
public class CCursorArmaSimple : CCursorLogicoSimple {
    private CursorGrafico.Val m_nCursorFueraRango;
    private CursorGrafico.Val m_nCursorActivo;
    private uint m_FlagsSensibilidad;
    private TTipoArma m_TipoArma;
    private TOrdenUsuario.Verbo.Val m_VerboDefecto;

    public CCursorArmaSimple() {
    }

    /// <summary>
    /// BorraVars first restores the defaults; the parameters are stored only when base.Init returns
    /// 0. Returns 1 when the cursor is not Ok afterwards, otherwise 0.
    /// </summary>
    public int Init(CursorGrafico.Val _CursorFueraRango, CursorGrafico.Val _CursorActivo,
                    uint _FlagsSensibilidad, TOrdenUsuario.Verbo.Val _VerboDefecto, TTipoArma _TipoArma) {
        BorraVars();

        if (base.Init() == 0) {
            m_nCursorFueraRango = _CursorFueraRango;
            m_nCursorActivo = _CursorActivo;

            m_FlagsSensibilidad = _FlagsSensibilidad;
            m_TipoArma = _TipoArma;
            m_VerboDefecto = _VerboDefecto;
        }

        if (!IsOk()) {
            return (1);
        }

        return (0);
    }

    public override void End() {
        if (IsOk()) {
            LiberaVars();

            base.End();
        }
    }

    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable) {
        // A null unit is not sensitive; otherwise any bit shared between the unit's cursor flags
        // and m_FlagsSensibilidad is enough.
        return pBicho != null && pBicho.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad);
    }

    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable) {
        return pAreaBajoCursor != null && pAreaBajoCursor.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad);
    }

    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable) {
        CursorGrafico.Val retVal = m_nCursorFueraRango;

        // True whenever the active sub-interface's batch state is anything other than INACTIVO;
        // the negated value is the last argument of each firing test.
        bool bEstaEnBatch = ((Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

        if (pDescPosCursor != null) {
            bool bPuedoDispararABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, m_TipoArma, !bEstaEnBatch);
            bool bPuedoDispararADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, m_TipoArma, !bEstaEnBatch);
            bool bPuedoDispararAPosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, m_TipoArma, !bEstaEnBatch);

            // A position shot counts only when neither a dummy nor a unit is under the cursor. For
            // example, a unit that cannot be hit with no dummy present keeps the out-of-range
            // cursor even if the ground behind it is reachable.
            if (bPuedoDispararABicho || bPuedoDispararADummy ||
                (pDescPosCursor.pDummyBajoCursor == null &&
                 pDescPosCursor.pBichoBajoCursor == null &&
                 bPuedoDispararAPosicion))
            {
                retVal = m_nCursorActivo;
            }
        }

        return (retVal);
    }

    /// <summary>
    /// Sends an order on every call; when no case matches, it carries whatever
    /// RellenaValoresPorDefecto set.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable) {
        TOrdenUsuario OrdenCursor = new TOrdenUsuario();
        OrdenCursor.RellenaValoresPorDefecto();

        bool bEstaEnBatch = ((Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

        if (pInfoPulsacion != null && pInfoPulsacion.pDescPosCursor != null && pBichoManejable != null) {
            if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK ||
                  pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
                TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

                // Same priority as GetCursorGrafico: unit, then dummy, then position. The position
                // shot uses the configured m_VerboDefecto rather than a fixed verb.
                if (Misc.CompruebaPuedeDispararABicho(pDescPos.pBichoBajoCursor, pBichoManejable, m_TipoArma, !bEstaEnBatch)) {
                    OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO;
                    OrdenCursor.u.pBicho = pDescPos.pBichoBajoCursor;
                }
                else if (Misc.CompruebaPuedeDispararADummy(pDescPos.pDummyBajoCursor, pBichoManejable, m_TipoArma, !bEstaEnBatch)) {
                    OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY;
                    OrdenCursor.u.pDummy = pDescPos.pDummyBajoCursor;
                }
                else if (pDescPos.pDummyBajoCursor == null && pDescPos.pBichoBajoCursor == null &&
                         Misc.CompruebaPuedeDispararAPosicion(pDescPos.PosMundo, pDescPos.pSector, pBichoManejable, m_TipoArma, !bEstaEnBatch)) {
                    OrdenCursor.m_Verbo = m_VerboDefecto;
                    OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                    OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                }
            }
        }
        // The watch zone is set only for a right release with modifier state 2, and only when the
        // target sector lies in the unit's current scenario.
        if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK && pInfoPulsacion.ModifKeyState == 2) {
            TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

            if (pDescPos.pSector != null) {
                bool bPuedoApostarme = false;
                if (pBichoManejable.GetTipoBicho() != TipoBicho.TPB_CHUSMA) {
                    TInfoAliado pInfo = pBichoManejable.GetInfoAliado();
                    if (pInfo != null) {
                        bPuedoApostarme = PuedeApostarse(pInfo);
                    }
                }
                else {
                    bPuedoApostarme = true; // los chusmas siempre podrán hacer lo de mirar en una dirección sin apostarse
                }

                if (bPuedoApostarme) {

                    // A unit looking through a window is matched against its dummy's scenario;
                    // otherwise m_nEscenario is used.
                    if (pBichoManejable.CompruebaEstaMirandoPorVentana()) {
                        if (pDescPos.pSector.GetIndiceEscenario() == pBichoManejable.GetDummy().GetEscenario()) {
                            OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                            OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                            OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                        }
                    }
                    else {
                        if (pDescPos.pSector.GetIndiceEscenario() == pBichoManejable.m_nEscenario) {
                            OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                            OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                            OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA;
                        }
                    }
                }
            }
        }

        MandaOrden(OrdenCursor);
    }

    /// <summary>
    /// Sends an aim order only when GetCursorGrafico returns something other than the out-of-range
    /// cursor and the unit's general flags have bit 0x20000. If both configured cursors are equal,
    /// this never fires.
    /// </summary>
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado) {
        bool bSePuedeCrear = false;

        if (pBichoSeleccionado != null && pInfoRaton != null && pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null) {
            bSePuedeCrear = (GetCursorGrafico(pInfoRaton.pDescPosCursor, pBichoSeleccionado) != m_nCursorFueraRango);
        }

        if (bSePuedeCrear) {
            TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

            if (pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(0x20000u)) {
                TOrdenUsuario OrdenCursorPrueba = new TOrdenUsuario();
                OrdenCursorPrueba.RellenaValoresPorDefecto();
                OrdenCursorPrueba.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
                OrdenCursorPrueba.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
                OrdenCursorPrueba.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;

                MandaOrden(OrdenCursorPrueba);
            }
        }
    }

    /// <summary>
    /// Returns true when the unit has no ally info or when bit 0x8000 of its general flags is
    /// clear.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
        TInfoAliado pInfo = pBichoManejable.GetInfoAliado();

        return (pInfo == null || !pInfo.FlagsGenerales.IsSet(0x8000u));
    }

    /// <summary>
    /// The base state is read first, then five fields in a fixed order. The default verb is stored
    /// as a short while the other enums use one byte, and save and load must agree on both.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        int retVal = 0;

        if (_pRW.IsReading()) BorraVars();

        retVal = base.Serialise(_pRW);

        if (IsOk() && retVal == 0) {
            m_nCursorFueraRango = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorFueraRango);
            m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);

            m_FlagsSensibilidad = _pRW.savType(m_FlagsSensibilidad);
            m_TipoArma = (TTipoArma)_pRW.savType((byte)m_TipoArma);
            m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboDefecto);
        }

        return (retVal);
    }

    /// <summary>
    /// Defaults: both cursors DEFECTO, no sensitivity flags, pistol weapon and a V_NULO default
    /// verb.
    /// </summary>
    private void BorraVars() {
        m_nCursorFueraRango = CursorGrafico.Val.DEFECTO;
        m_nCursorActivo = CursorGrafico.Val.DEFECTO;

        m_FlagsSensibilidad = 0;
        m_TipoArma = TTipoArma.ARMA_PISTOLA;
        m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
    }

    private void LiberaVars() {
    }

    /// <summary>
    /// Same rule as the group cursor, plus a fallback to the pistol. The fallback ignores bit
    /// 0x4000, so a unit whose bazooka is empty but whose pistol (flag 6) has 3 bullets can still
    /// take a position.
    /// </summary>
    private bool PuedeApostarse(TInfoAliado pInfoAliado)
    {
        bool retVal = false;

        if (pInfoAliado.FlagsPuedo.IsSet(0x4000u))
        {
            switch (pInfoAliado.UltimaArmaUsadaGD)
            {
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

        if (retVal == false)
            retVal = (pInfoAliado.FlagsLleva.IsSetFlagNum(6u) && pInfoAliado.uNumBalasPistola > 0);

        return retVal;
    }
}
