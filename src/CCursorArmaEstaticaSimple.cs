/// <summary>
/// Drives the cursor for a controlled unit that sits in a static weapon vehicle. It shows an aiming
/// cursor and turns left clicks into fire orders for that weapon. Both sensitivity checks return
/// false, so the outcome depends only on the cursor's world position and on the vehicle the unit
/// occupies. GetCursorGrafico and EvVisor_ClickEnMundo share the private PuedoDispararArma test.
/// That test picks a per-vehicle-type range check from SHOOT, fed with the range AlcancesAliados
/// gives for the unit's ally id. Within this class the four fields are touched only by Serialise.
/// </summary>
public class CCursorArmaEstaticaSimple : CCursorLogicoSimple {
    private CursorGrafico.Val m_nCursor;
    private TOrdenUsuario.Verbo.Val m_Verbo;
    private TOrdenUsuario.Verbo.Val m_VerboDefecto;
    private uint m_uFlagsSensibilidad;

    public CCursorArmaEstaticaSimple() {
    }

    /// <summary>
    /// Returns 0 on success and 1 when the base initialisation leaves the cursor not Ok. BorraVars
    /// runs before base.Init so that any reset happens before the base set-up.
    /// </summary>
    public override int Init() {
        BorraVars();
        base.Init();

        if (!IsOk()) {
            return 1;
        }

        return (0);
    }

    /// <summary>
    /// Tears down only when the cursor is Ok, so calling End after a failed Init, or calling it
    /// twice, does nothing.
    /// </summary>
    public override void End() {
        if (IsOk()) {
            LiberaVars();

            base.End();
        }
    }

    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable) {
        return false;
    }

    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable) {
        return false;
    }

    /// <summary>
    /// Starts from NPTOMIRA and switches to PTOMIRA only when PuedoDispararArma accepts the cursor
    /// position.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable) {
        CursorGrafico.Val retVal = CursorGrafico.Val.NPTOMIRA;

        if (PuedoDispararArma(pBichoManejable, pDescPosCursor)) {
            retVal = CursorGrafico.Val.PTOMIRA;
        }

        return (retVal);
    }

    /// <summary>
    /// An order is sent on every call, even when no branch sets a verb; it then keeps the values
    /// from RellenaValoresPorDefecto. A right release produces V_DEJA_DE_IR, and a left click or
    /// double click produces a static-weapon shot.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable) {
        TOrdenUsuario OrdenCursor = new TOrdenUsuario();
        OrdenCursor.RellenaValoresPorDefecto();

        if (pInfoPulsacion != null && pBichoManejable != null) {
            switch (pInfoPulsacion.pEvInput.Tipo) {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
                    CBicho pBichoBajoCursor = pDescPos.pBichoBajoCursor;

                    // Both branches call PuedoDispararArma with the same arguments, so the
                    // position shot is reached in practice only when no unit is under the cursor.
                    // A unit target wins whenever the test passes.
                    if ((pBichoBajoCursor != null) && (PuedoDispararArma(pBichoManejable, pInfoPulsacion.pDescPosCursor))) {
                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO;
                        OrdenCursor.u.pBicho = pBichoBajoCursor;
                    }
                    else if (pDescPos.pSector != null && (PuedoDispararArma(pBichoManejable, pInfoPulsacion.pDescPosCursor))) {
                        OrdenCursor.m_Verbo = TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION;
                        OrdenCursor.u.Pos.pSector = pDescPos.pSector;
                        OrdenCursor.u.Pos.Posicion = pDescPos.PosMundo;
                    }
                    break;
            }
        }

        MandaOrden(OrdenCursor);
    }

    /// <summary>
    /// On load the fields are reset first, then the base state is read, then the four fields in a
    /// fixed order: cursor, verb, default verb and sensitivity flags. Save and load must keep this
    /// order. Each enum is stored as a single byte and the flags as a uint.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        int retVal = 0;

        if (_pRW.IsReading()) BorraVars();

        retVal = base.Serialise(_pRW);

        if (IsOk() && (retVal == 0)) {
            m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
            m_Verbo = (TOrdenUsuario.Verbo.Val)_pRW.savType((byte)m_Verbo);

            m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((byte)m_VerboDefecto);

            m_uFlagsSensibilidad = _pRW.savType(m_uFlagsSensibilidad);
        }

        return (retVal);
    }

    private void BorraVars() {
    }

    private void LiberaVars() {
    }

    /// <summary>
    /// Returns false unless the unit, the cursor descriptor and its sector are all present and the
    /// unit is inside a vehicle that has special info. The vehicle type then selects the SHOOT
    /// range test. Both anti-aircraft types share one test, and any other vehicle type leaves the
    /// result false.
    /// </summary>
    private bool PuedoDispararArma(CBicho pBichoManejable, TDescPosicionCursor pDescPosCursor) {
        bool retVal = false;

        if ((pBichoManejable != null) && (pDescPosCursor != null) && (pDescPosCursor.pSector != null)) {
            CBicho pBichoHabitaculo = pBichoManejable.GetBichoHabitaculoEnElQueEsta();
            if (pBichoHabitaculo != null) {
                TInfoVehiculo pInfo = (TInfoVehiculo)pBichoHabitaculo.GetInfoEspecial();
                if (pInfo != null) {
                    switch (pInfo.GetTipoVehiculo()) {
                        case TTipoVehiculo.TV_CANION_ESTATICO:
                            retVal = SHOOT.Aliado_TestDisparaCanionEstaticoPos(pBichoManejable, pDescPosCursor.PosMundo,
                                AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)));
                            break;
                        case TTipoVehiculo.TV_CANION_ESTATICO_LIGERO:
                            retVal = SHOOT.Aliado_TestDisparaCanionEstaticoLigeroPos(pBichoManejable, pDescPosCursor.PosMundo,
                                AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)));
                            break;
                        case TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO:
                        case TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO_SUBMARINO:
                            retVal = SHOOT.Aliado_TestDisparaCanionEstaticoAntiaereoPos(pBichoManejable, pDescPosCursor.PosMundo,
                                AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)));
                            break;
                        case TTipoVehiculo.TV_AMETRALLADORA_ESTATICA:
                            retVal = SHOOT.Aliado_TestDisparaCanionEstaticoMetralletaPos(pBichoManejable, pDescPosCursor.PosMundo,
                                AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)));
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        return (retVal);
    }
}
