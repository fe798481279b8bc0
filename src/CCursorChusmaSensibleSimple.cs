/// <summary>
/// Picks a context cursor for the selected CBicho and turns clicks into use or move orders.
/// GetCursorGrafico starts from m_nCursor and checks the CBicho under the cursor in this order:
/// usable, then drivable, then activatable. With no CBicho under the cursor, it checks the sector's
/// terrain instead. The usable case dispatches by CBicho type to two door helpers with different
/// rules. On a left click, the handler reuses EsSensibleABicho and
/// SeleccionaVerboOrdenConBichoBajoCursor to build an order on that CBicho. Otherwise it sends a
/// go-to-point order. m_nCursor is the only state saved.
/// </summary>
public class CCursorChusmaSensibleSimple : CCursorLogicoSimple
{
    /// <summary>
    /// This is the fallback cursor whenever nothing more specific matches. It is FLECHA after a
    /// successful Init and DEFECTO before that.
    /// </summary>
    CursorGrafico.Val m_nCursor = CursorGrafico.Val.DEFECTO;

    public CCursorChusmaSensibleSimple() { }

    ////////////////////////////////////////////////////////////////////////
    public override int Init()
    {
        BorraVars();

        // A failed base Init leaves m_nCursor at DEFECTO.
        if(base.Init() == 0)
        {
            m_nCursor = CursorGrafico.Val.FLECHA;
        }

        return (!IsOk() ? 1 : 0);
    }

    ////////////////////////////////////////////////////////////////////////
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    ////////////////////////////////////////////////////////////////////////
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        // The sensitivity rule comes from Misc. The click handler and
        // SeleccionaVerboOrdenConBichoBajoCursor also call this method, so the cursor and the
        // orders follow the same rule.
        return Misc.CursorSensibleChusmaEsSensibleABicho(pBicho, pBichoSeleccionado);
    }
    ////////////////////////////////////////////////////////////////////////
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    { return false; }

    ////////////////////////////////////////////////////////////////////////
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val nCursor = m_nCursor;

        // When either value is null, the fallback cursor is returned without any further checks.
        if (pDescPosCursor != null && pBichoSeleccionado != null)
        {
            // While flag 1 is set on the selected CBicho, nothing under the cursor is inspected.
            if (pBichoSeleccionado.GetFlags().IsSet(1u))
                return nCursor;

            CBicho pBicho = pDescPosCursor.pBichoBajoCursor;
            // InfoAliado is only read in the water branch below, where it is checked for null.
            TInfoAliado InfoAliado = pBichoSeleccionado.GetInfoAliado();
            if(pBicho != null)
            {
                // The order of these tests matters. A CBicho that is both usable and drivable gets
                // the usable cursor, and activatable is tried only when neither applies.
                if (Misc.CompruebaBichoEsUsablePorChusma(pBicho, pBichoSeleccionado))
                {
                    nCursor = SeleccionaCursorBichoUsable(pBicho, pBichoSeleccionado);
                }
                else if(Misc.CompruebaBichoEsConducible(pBicho, pBichoSeleccionado))
                {
                    nCursor = SeleccionaCursorBichoConducible(pBicho, pBichoSeleccionado);
                }
                else if(Misc.EsBichoActivable(pBicho, pBichoSeleccionado))
                {
                    nCursor = CursorGrafico.Val.USAR;
                }
            }
            else
            {
                if(pDescPosCursor.pSector != null)
                {
                    // Deep water or submarine terrain shows SENSIBLE only when the ally has
                    // FlagsPuedo flag 4. Without it, the fallback cursor remains.
                    if (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())
                    {
                        if (InfoAliado != null && InfoAliado.FlagsPuedo.IsSet(4u))
                        {
                            nCursor = CursorGrafico.Val.SENSIBLE;
                        }
                    }
                    else if (pDescPosCursor.pSector.EsAutoTransferPeatones())
                    {
                        nCursor = CursorGrafico.Val.PASO;
                    }
                }
            }
        }

        return nCursor;
    }

    ////////////////////////////////////////////////////////////////////////
    // Evento de click. Ha llegado la mano requerida en InfoPulsacion...
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        TOrdenUsuario TOrdenNueva = new TOrdenUsuario();
        TOrdenNueva.RellenaValoresPorDefecto();
        TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

        // Only the cursor description is checked here. pBichoSeleccionado is passed on as
        // received.
        if (pDescPosCursor != null)
        {
            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    // Unlike CCursorChusmaFlechaSimple, a right-button release always sends
                    // V_DEJA_DE_IR with no flag test.
                    TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    break;

                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        TOrdenNueva.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    // The order targets the CBicho whenever EsSensibleABicho accepts it. The verb
                    // can still stay V_NULO, for example on a locked door when the key flag is
                    // missing.
                    if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
                    {
                        TOrdenNueva.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                        TOrdenNueva.m_Verbo = SeleccionaVerboOrdenConBichoBajoCursor(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado);
                    }
                    else
                    {
                        // The go-to-point order is built even when pSector is null, in which case
                        // it carries a null sector.
                        TOrdenNueva.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        TOrdenNueva.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                        TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                    }
                    break;
            }
        }

        // The order is sent for every event, including the ones the switch does not handle.
        MandaOrden(TOrdenNueva, false);
    }

    ////////////////////////////////////////////////////////////////////////
    public override bool CompruebaActuaSobreManejable()
    { return false; }

    /////////////////////////////////////////////////////////////////////////
    public override int Serialise(ISavRW _pRW)
    {
        int n = 0;

        // Clearing first means that if the base read fails, m_nCursor stays DEFECTO.
        if (_pRW.IsReading())
            BorraVars();

        n = base.Serialise(_pRW);

        if (IsOk() && n == 0)
        {
            // The cursor is stored as one byte after the base data. Reads and writes must keep
            // this order.
            m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
        }

        return n;
    }

    /////////////////////////////////////////////////////////////////////////
    void BorraVars()
    {
        m_nCursor = CursorGrafico.Val.DEFECTO;
    }

    ////////////////////////////////////////////////////////////////////////
    void LiberaVars()
    {
    }

    /////////////////////////////////////////////////////////////////////////
    CursorGrafico.Val GetCursorPuertaSector(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // Works in two stages. The lock or forcing state picks a first cursor, and then a
        // type-based switch overrides it whenever that cursor is still PUERTA or the door is not
        // usable. Example: locked and usable gives LLAVE, which skips the second stage. Locked and
        // not usable gives CONLLAVE, but for TP_PUERTA the switch replaces that with PUERTA_CERR.
        bool bUsable;
        CursorGrafico.Val NuevoCursor;
        TInfoPuertaSector InfoPuertaSector;

        bUsable = Misc.CompruebaPuertaSectorEsUsable(pBichoBajoCursor, pBichoSeleccionado);
        NuevoCursor = CursorGrafico.Val.PUERTA;

        // The cast expects GetInfoEspecial to return a TInfoPuertaSector for this CBicho type.
        InfoPuertaSector = (TInfoPuertaSector)pBichoBajoCursor.GetInfoEspecial();
        if (InfoPuertaSector.EstaCandada())
        {
            if (bUsable)
                NuevoCursor = CursorGrafico.Val.LLAVE;
            else
                NuevoCursor = CursorGrafico.Val.CONLLAVE;
        }
        else if (InfoPuertaSector.EsForzable())
        {
            // Without FlagsLleva flag number 30, a forcible door is marked not usable, so the type
            // switch below decides its cursor.
            if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30u))
                NuevoCursor = CursorGrafico.Val.GANZUA;
            else
                bUsable = false;
        }
        else if (!InfoPuertaSector.EstaBloqueada())
        {
            NuevoCursor = CursorGrafico.Val.PUERTA;
        }

        // Types not listed keep the cursor from the first stage. TP_PASO_ENTRE_INTERIORES also
        // keeps it when the door is not usable.
        if (NuevoCursor == CursorGrafico.Val.PUERTA
            || bUsable == false)
        {
            switch (InfoPuertaSector.GetTipoPuerta())
            {
                case TInfoPuerta.TP_AGUJERO:
                case TInfoPuerta.TP_TRAMPILLA_SUBMARINA:
                    if (bUsable)
                        NuevoCursor = CursorGrafico.Val.AGUJERO;
                    else
                        NuevoCursor = CursorGrafico.Val.NAGUJERO;
                    break;

                case TInfoPuerta.TP_PASO_ENTRE_INTERIORES:
                    if (bUsable)
                        NuevoCursor = CursorGrafico.Val.PASO;
                    break;

                case TInfoPuerta.TP_PUERTA:
                    if (bUsable)
                        NuevoCursor = CursorGrafico.Val.PUERTA;
                    else
                        NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
                    break;

                case TInfoPuerta.TP_PUERTA_ACUATICA:
                    if (bUsable)
                        NuevoCursor = CursorGrafico.Val.USAR_VEHICAGUA;
                    else
                        NuevoCursor = CursorGrafico.Val.NUSAR_VEHICAGUA;
                    break;

                case TInfoPuerta.TP_AVION:
                    if (bUsable)
                        NuevoCursor = CursorGrafico.Val.USAR_VEHICAIRE;
                    else
                        NuevoCursor = CursorGrafico.Val.NUSAR_VEHICAIRE;
                    break;
            }
        }

        return NuevoCursor;
    }

    /////////////////////////////////////////////////////////////////////////
    CursorGrafico.Val GetCursorPuerta(CBicho pPuerta, CBicho pBichoSeleccionado)
    {
        // Unlike the sector version, this is a single stage. The locked and forcible states decide
        // alone, and the type switch runs only for doors that are neither. A door with no
        // TInfoPuerta gets PUERTA_CERR.
        CursorGrafico.Val NuevoCursor = CursorGrafico.Val.PUERTA;
        bool bUsable = Misc.CompruebaPuertaEsUsable(pPuerta, pBichoSeleccionado);

        TInfoAliado InfoAliado = pBichoSeleccionado.GetInfoAliado();

        TInfoPuerta InfoPuerta = (TInfoPuerta)pPuerta.GetInfoEspecial();
        if (InfoPuerta != null)
        {
            if (InfoPuerta.EstaCandada())
            {
                if (bUsable)
                    NuevoCursor = CursorGrafico.Val.LLAVE;
                else
                    NuevoCursor = CursorGrafico.Val.CONLLAVE;
            }
            else if (InfoPuerta.EsForzable())
            {
                // A forcible door shows GANZUA with FlagsLleva flag number 30 and PUERTA_CERR
                // without it, whatever bUsable says.
                if(pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30u))
                    NuevoCursor = CursorGrafico.Val.GANZUA;
                else
                    NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
            }
            else
            {
                switch (InfoPuerta.GetTipoPuerta())
                {
                    case TInfoPuerta.TP_AGUJERO:
                    case TInfoPuerta.TP_TRAMPILLA_SUBMARINA:
                        if (bUsable)
                            NuevoCursor = CursorGrafico.Val.AGUJERO;
                        else
                            NuevoCursor = CursorGrafico.Val.NAGUJERO;
                        break;

                    case TInfoPuerta.TP_PASO_ENTRE_INTERIORES:
                        // A passage that is not usable keeps the initial PUERTA cursor.
                        if (bUsable)
                            NuevoCursor = CursorGrafico.Val.PASO;
                        break;

                    case TInfoPuerta.TP_PUERTA:
                        if (InfoPuerta.EstaCerradaConLLave())
                        {
                            if (!InfoPuerta.EstaDerribada()
                                && bUsable
                                && InfoAliado.FlagsPuedo.IsSet(131072u))
                            {
                                NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
                            }
                            else
                            {
                                NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
                            }
                        }
                        else
                        {
                            // An ordinary door not closed with a key shows PUERTA when usable and
                            // PUERTA_CERR when not.
                            if(!bUsable)
                            {
                                NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
                            }
                            else
                            {
                                NuevoCursor = CursorGrafico.Val.PUERTA;
                            }
                        }
                        break;

                    case TInfoPuerta.TP_PUERTA_ACUATICA:
                        if (bUsable)
                            NuevoCursor = CursorGrafico.Val.USAR_VEHICAGUA;
                        else
                            NuevoCursor = CursorGrafico.Val.NUSAR_VEHICAGUA;
                        break;

                    case TInfoPuerta.TP_AVION:
                        // A sealed plane door shows the torch cursors: SOPLETE when usable and
                        // CONSOPLETE when not. It does not show the vehicle ones.
                        if (InfoPuerta.EstaSellada())
                        { 
                            if(bUsable)
                                NuevoCursor = CursorGrafico.Val.SOPLETE;
                            else
                                NuevoCursor = CursorGrafico.Val.CONSOPLETE;
                        }
                        else
                        {
                            if(!bUsable)
                                NuevoCursor = CursorGrafico.Val.NUSAR_VEHICAIRE;
                            else
                                NuevoCursor = CursorGrafico.Val.USAR_VEHICAIRE;
                        }
                        break;
                }
            }
        }
        else
        {
            NuevoCursor = CursorGrafico.Val.PUERTA_CERR;
        }

        return NuevoCursor;
    }

    /////////////////////////////////////////////////////////////////////////
    CursorGrafico.Val SeleccionaCursorBichoUsable(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // SENSIBLE is returned for any CBicho type not listed in the switch.
        CursorGrafico.Val Cursor = CursorGrafico.Val.SENSIBLE;

        switch (pBichoBajoCursor.GetTipoBicho())
        {
            case TipoBicho.TPB_PUERTASECTOR:
                Cursor = GetCursorPuertaSector(pBichoBajoCursor, pBichoSeleccionado);
                break;

            case TipoBicho.TPB_PUERTA:
                Cursor = GetCursorPuerta(pBichoBajoCursor, pBichoSeleccionado);
                break;

            case TipoBicho.TPB_ESCALA:
            case TipoBicho.TPB_ACCESOESCALA:
                Cursor = CursorGrafico.Val.USAR_ESCALA;
                break;

            case TipoBicho.TPB_RADIO:
                Cursor = CursorGrafico.Val.USAR;
                break;

            case TipoBicho.TPB_VEHICULO:                
                Cursor = CursorGrafico.Val.USAR_VEHICT;
                break;
        }

        return Cursor;
    }

    /////////////////////////////////////////////////////////////////////////
    CursorGrafico.Val SeleccionaCursorBichoConducible(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // USAR_VEHICT stays when there is no CHabitaculo or when CalcNumAlemanes returns non-zero,
        // so only an empty count picks a type-specific cursor.
        CursorGrafico.Val Cursor = CursorGrafico.Val.USAR_VEHICT;

        CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
        if (pHabitaculo != null)
        {
            if(pHabitaculo.CalcNumAlemanes() == 0)
            {
                switch (pHabitaculo.GetTipo())
                {
                    case CHabitaculo.TType.CAMION:
                    case CHabitaculo.TType.TANQUE:
                    case CHabitaculo.TType.WILLIS:
                        Cursor = CursorGrafico.Val.USAR_VEHICT;
                        break;

                    case CHabitaculo.TType.ZODIAC:
                        Cursor = CursorGrafico.Val.USAR_VEHICAGUA;
                        break;

                    case CHabitaculo.TType.ASCENSOR:
                        // While the lift is moving, the default USAR_VEHICT stays.
                        if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento()) //Si el ascensor está parado
                            Cursor = CursorGrafico.Val.USAR; //... el cursor es el genérico
                        break;

                    // Any other CHabitaculo type gets the generic use cursor.
                    default:
                        Cursor = CursorGrafico.Val.USAR;
                        break;
                }
            }
        }

        return Cursor;
    }

    ////////////////////////////////////////////////////////////////////////
    TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // V_NULO is returned when no rule matches. The click handler still sends it with the
        // CBicho as target.
        TOrdenUsuario.Verbo.Val nVerbo = TOrdenUsuario.Verbo.Val.V_NULO;

        // Activatable is tested first, so it wins over every type-specific verb below.
        if (Misc.EsBichoActivable(pBichoBajoCursor, pBichoSeleccionado))
        {
            nVerbo = TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE;
        }
        else if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
        {
            TipoBicho nTipoBicho = pBichoBajoCursor.GetTipoBicho();
            switch (nTipoBicho)
            {
                case TipoBicho.TPB_PUERTA:
                    TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoBajoCursor.GetInfoEspecial();
                    if (pInfoPuerta != null && pInfoPuerta.EstaCandada())
                    {
                        // A locked door needs FlagsLleva flag number 48. Without it, the verb
                        // stays V_NULO.
                        if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(48u))
                            nVerbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE;
                    } 
                    else if (Misc.CompruebaElModoAlEntrarEsValido(pBichoBajoCursor, pBichoSeleccionado))
                    {
                        nVerbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                    }
                    break;
                case TipoBicho.TPB_ACCESOESCALA:
                    nVerbo = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA;
                    break;

                case TipoBicho.TPB_ESCALA:
                    nVerbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA;
                    break;

                case TipoBicho.TPB_RADIO:
                    nVerbo = TOrdenUsuario.Verbo.Val.V_USA_RADIO;
                    break;

                case TipoBicho.TPB_PUERTASECTOR:
                    TInfoPuertaSector pInfoPuertaSector = (TInfoPuertaSector)(pBichoBajoCursor.GetInfoEspecial());
                    TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
                    // When either invulnerability mode is on, the lock, forcing and blocking
                    // checks are skipped and the door always toggles.
                    if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                    {
                        nVerbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                    }
                    else if (pInfoPuertaSector.EsForzable())
                    {
                        if (pInfoAliado.FlagsLleva.IsSetFlagNum(30u))
                            nVerbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA;
                    }
                    else if (pInfoPuertaSector.EstaCandada())
                    {
                        if (pInfoAliado.FlagsLleva.IsSetFlagNum(48u))
                            nVerbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                    }
                    else if(!pInfoPuertaSector.EstaBloqueada())
                    {
                        nVerbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                    }
                    break;

                case TipoBicho.TPB_VEHICULO:
                    nVerbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
                    break;
            }
        }

        return nVerbo;
    }
}
