/// <summary>
/// Drives a harpoon cursor for a single unit. It shows PUNTOMIRAGEN when the harpoon could hit the
/// unit under the cursor, the dummy or the position, and a left click fires at the first of these
/// that passes. Mouse movement sends aim orders when the unit's general flag 0x20000 is set. Unlike
/// CCursorArmaSimple, the position test counts even when something is under the cursor, and a unit
/// target must also pass EsSensibleABicho. Init calls End first, and End always runs its teardown.
/// </summary>
public class CCursorArponSimple : CCursorLogicoSimple {
    public CCursorArponSimple() {
    }

    /// <summary>
    /// Calling End first tears down any earlier set-up before base.Init; the base result is
    /// returned unchanged.
    /// </summary>
    public override int Init() {
        End();

        return (base.Init());
    }

    /// <summary>
    /// Unlike the other cursors, End does not check IsOk, so LiberaVars, BorraVars and base.End run
    /// on every call.
    /// </summary>
    public override void End() {
        LiberaVars();
        BorraVars();

        base.End();
    }

    /// <summary>
    /// Only the unit sensitivity is overridden; bit 0x2 of the unit's cursor flags decides it.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
        return pBicho.GetFlagsCursor().IsSet(0x2u);
    }

    /// <summary>
    /// Any one passing test is enough. For example, a unit that cannot be hit standing over a
    /// reachable position still gets PUNTOMIRAGEN.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable) {
        bool bEstaEnBatch = ((Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

        CursorGrafico.Val retVal = CursorGrafico.Val.NPUNTOMIRAGEN;

        if (pDescPosCursor != null) {
            bool bPuedoDispararABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_ARPON, !bEstaEnBatch);
            bool bPuedoDispararADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_ARPON, !bEstaEnBatch);
            bool bPuedoDispararAPosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_ARPON, !bEstaEnBatch);

            if (bPuedoDispararABicho || bPuedoDispararADummy || bPuedoDispararAPosicion)  {
                retVal = CursorGrafico.Val.PUNTOMIRAGEN;
            }
        }

        return (retVal);
    }

    /// <summary>
    /// An order is sent only when both the click info and the unit are present. A double click also
    /// sets the CORRE mode, even when no target qualifies.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
        bool bEstaEnBatch = ((Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() as CSubInterfazMochila).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);

        if (pInfoPulsacion != null && pBichoSeleccionado != null) {
            TOrdenUsuario OrdenCursor = new TOrdenUsuario();
            OrdenCursor.RellenaValoresPorDefecto();

            TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;

            TTipoArma nTipoArma = TTipoArma.ARMA_ARPON;

            switch (pInfoPulsacion.pEvInput.Tipo) {
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
                        OrdenCursor.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    // The unit target needs both sensitivity and a harpoon shot, then the dummy is
                    // tried, then the position with a non-null sector.
                    if (pDescPos.pBichoBajoCursor != null && EsSensibleABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado) &&
                        (Misc.CompruebaPuedeDispararABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado, nTipoArma, !bEstaEnBatch))) {
                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_BICHO;
                        OrdenCursor.u.pBicho = pDescPos.pBichoBajoCursor;
                    }
                    else if (pDescPos.pDummyBajoCursor != null &&
                            (Misc.CompruebaPuedeDispararADummy(pDescPos.pDummyBajoCursor, pBichoSeleccionado, nTipoArma, !bEstaEnBatch))) {
                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_DUMMY;
                        OrdenCursor.u.pDummy = pDescPos.pDummyBajoCursor;
                    }
                    else if (pDescPos.pSector != null && (Misc.CompruebaPuedeDispararAPosicion(pDescPos.PosMundo, pDescPos.pSector, pBichoSeleccionado, nTipoArma, !bEstaEnBatch))) {
                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_POSICION;
                        OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                        OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                    }
                    break;
            }

            MandaOrden(OrdenCursor);
        }
    }

    /// <summary>
    /// Mirrors CCursorArmaSimple: it aims only when the harpoon cursor is not NPUNTOMIRAGEN and the
    /// unit's general flags have bit 0x20000.
    /// </summary>
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
    {
        bool bSePuedeCrear = false;

        if (pBichoSeleccionado != null && pInfoRaton != null && pInfoRaton.pDescPosCursor != null && pInfoRaton.pDescPosCursor.pSector != null) {
            bSePuedeCrear = (GetCursorGrafico(pInfoRaton.pDescPosCursor, pBichoSeleccionado) != CursorGrafico.Val.NPUNTOMIRAGEN);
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
    /// Returns true when the unit has no ally info or bit 0x8000 of its general flags is clear.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
        TInfoAliado pInfo = pBichoManejable.GetInfoAliado();

        return (pInfo == null || !pInfo.FlagsGenerales.IsSet(0x8000u));
    }

    /// <summary>
    /// Stores nothing beyond the base state; BorraVars runs before a load.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        int retVal = 0;

        if (_pRW.IsReading()) BorraVars();

        retVal = base.Serialise(_pRW);

        return (retVal);
    }

    private void BorraVars() {
    }

    private void LiberaVars() {
    }
}
