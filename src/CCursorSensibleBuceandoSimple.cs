/// <summary>
/// Picks the cursor icon for the controlled character and turns its mouse clicks in the world into
/// user orders. GetCursorGrafico looks at what lies under the cursor: doors, a submarine mine that
/// only the ID_LANCHERO ally may handle, activatable or pick-up entities, or empty ground in an
/// auto-transfer sector. EvVisor_ClickEnMundo sends doors and windows straight to a transfer order
/// and otherwise reuses GetCursorGrafico, so the icon shown decides the verb sent through
/// MandaOrden. Init, End and Serialise wrap the base lifecycle, calling BorraVars before setup or
/// loading and LiberaVars before teardown.
/// </summary>
public class CCursorSensibleBuceandoSimple : CCursorLogicoSimple
{
    //-----------------------------------------
    public CCursorSensibleBuceandoSimple()
    {
    }
    //-----------------------------------------
    public override int Init()
    {
        // BorraVars runs before base.Init so any per-class state is reset before the base sets
        // itself up; it is empty here, so the call only keeps the lifecycle order.
        BorraVars();
        base.Init();

        // Returns 1 when the base did not reach the Ok state and 0 on success.
        if (IsOk() == false)
            return 1;

        return 0;
    }

    //-----------------------------------------
    public override void End()
    {
        // Teardown only happens on an object that reports Ok, so End on an object that is not Ok
        // does nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    //--------------------------------------------------------------------------
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
    {
        // Sensitivity comes entirely from the shared Misc helper, so its rules decide both the
        // icon in GetCursorGrafico and which entities a click can act on.
        return Misc.CursorSensibleBuceandoEsSensibleABicho(pBicho, pBichoManejable);
    }
    //--------------------------------------------------------------------------
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable) { return false; }

    //------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        // FLECHA stays whenever no branch below matches, for example an entity that the helper
        // reports as not sensitive.
        CursorGrafico.Val CursorGraf = CursorGrafico.Val.FLECHA;
        // Checks run in a fixed order: doors first, with no sensitivity test; then a submarine
        // mine, only for the ID_LANCHERO ally and only when Misc allows dropping it; then any
        // other sensitive entity; and only with no entity at all, empty ground in an auto-transfer
        // sector of the same scenario.
        if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PUERTA)
            CursorGraf = GetCursorPuerta(pDescPosCursor.pBichoBajoCursor, pBichoManejable);
        else if (pDescPosCursor.pBichoBajoCursor != null && pDescPosCursor.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_MINA_SUBMARINA && IdAliado.GetIdAliadoPorToken(pBichoManejable.GetToken()) == IdAliado.Val.ID_LANCHERO
                 && Misc.CompruebaPuedeSoltarMinaSub(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
        {
            // EvVisor_ClickEnMundo turns this USAR on an entity that is not activatable into
            // V_DESACTIVA_MINA_MARINA.
            CursorGraf = CursorGrafico.Val.USAR;
        }
        else if (pDescPosCursor.pBichoBajoCursor != null)
        {
            if (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
            {
                // An entity in the ally's ListaBichosActuables shows USAR even if it could also be
                // picked up.
                if (EsBichoActivable(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
                {
                    CursorGraf = CursorGrafico.Val.USAR;
                }
                else
                {
                    // Entities with grid info go to the inventory: COGER_INV when they fit or Misc
                    // finds a weapon to add to, otherwise COGER_INV_LLENO. Entities without grid
                    // info get COGER_ACT, which the click handler turns into a pick-up verb.
                    CBicho pBichoBuscado = pDescPosCursor.pBichoBajoCursor;
                    if (pBichoBuscado.GetInfoBichoEnCuadricula() != null)
                        CursorGraf = (pBichoManejable.CompruebaSiCabeEnInventario(pBichoBuscado) ||
                                      (Misc.GetArmaSumable(pBichoManejable, pBichoBuscado) != null))
                            ? CursorGrafico.Val.COGER_INV
                            : CursorGrafico.Val.COGER_INV_LLENO;
                    else
                        CursorGraf = CursorGrafico.Val.COGER_ACT;
                }
            }
        }
        else if (pDescPosCursor.pSector != null &&
                 pDescPosCursor.pSector.GetIndiceEscenario() == pBichoManejable.GetSector().GetIndiceEscenario() &&
                 pDescPosCursor.pSector.EsAutoTransferPeatones())
            CursorGraf = CursorGrafico.Val.PASO;

        return CursorGraf;
    }

    //-----------------------------------------
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        // Answers true for any selected entity; the carrying cursor in the other file answers
        // false.
        return true;
    }

    //--------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo(
        TInfoEventoRaton pInfoPulsacion
    , CBicho pBichoSeleccionado       //si es null es que no hay bicho seleccionado
    )
    {
        // Only the default branch of the cursor switch below clears this flag.
        bool enviar = true;

        // With no event or no selected character, nothing is sent.
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario orden = new TOrdenUsuario();

            // Defaults are filled first, so any field a branch does not set keeps its default
            // value.
            orden.RellenaValoresPorDefecto();
            TDescPosicionCursor info = pInfoPulsacion.pDescPosCursor;
            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                // Releasing the right button stops the current movement.
                case TEvInput.TTipo.RIGHTUNCLICK:
                    orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // A double click shares the single-click handling and only adds the running
                    // mode.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                        orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    if (info.pBichoBajoCursor != null)
                    {
                        // Usable doors and every window get the transfer verb at once. A door that
                        // fails the usability check falls to the cursor switch, where each icon
                        // GetCursorPuerta can return hits the default branch, so no order is sent.
                        if ((info.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PUERTA &&
                             Misc.CompruebaPuertaEsUsable(info.pBichoBajoCursor, pBichoSeleccionado))
                            || (info.pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_VENTANA))
                        {
                            orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO;
                            orden.u.pBicho = info.pBichoBajoCursor;
                        }
                        else
                        {
                            // The verb follows the icon GetCursorGrafico would show for the same
                            // position.
                            switch (GetCursorGrafico(info, pBichoSeleccionado))
                            {
                                case CursorGrafico.Val.COGER_ACT:
                                    orden.u.pBicho = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
                                    // When value 1 is set in the entity's FlagsCogible, the corpse
                                    // pick-up verb is used instead of the generic one.
                                    if (pInfoPulsacion.pDescPosCursor.pBichoBajoCursor.GetFlagsCogible().
                                            IsSet(1u))
                                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_CADAVER;
                                    else
                                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
                                    break;

                                case CursorGrafico.Val.PASO:
                                    orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                                    orden.u.Pos.Posicion = info.PosMundo;
                                    orden.u.Pos.pSector = info.pSector;
                                    break;

                                case CursorGrafico.Val.USAR:
                                    // An activatable entity gets V_ACTUAR_SOBRE; any other USAR
                                    // here came from the mine branch of GetCursorGrafico.
                                    if (EsBichoActivable(info.pBichoBajoCursor, pBichoSeleccionado))
                                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE;
                                    else
                                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_MINA_MARINA;
                                    orden.u.pBicho = info.pBichoBajoCursor;
                                    break;

                                default:
                                    // FLECHA, COGER_INV, COGER_INV_LLENO and door icons land here,
                                    // so the click sends nothing.
                                    enviar = false;
                                    break;
                            }
                        }
                    }
                    else if (info.pSector != null && info.pSector.GetIndiceEscenario() == pBichoSeleccionado.GetSector().GetIndiceEscenario())
                    {
                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                        orden.u.Pos.Posicion = info.PosMundo;
                        orden.u.Pos.pSector = info.pSector;
                    }
                    break;
            }

            if (enviar)
                MandaOrden(orden, false);
        }
    }

    //-----------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        int Ret = 0;

        // When loading, state is reset before the base reads into the object.
        if (_pRW.IsReading())
            BorraVars();

        Ret = base.Serialise(_pRW);

        if (IsOk() && Ret == 0 && Ret != 0)
        {
            LiberaVars();
            base.End();
        }

        return Ret;
    }

    //-----------------------------------------
    //-----------------------------------------
    //-----------------------------------------
    private CursorGrafico.Val GetCursorPuerta(CBicho pPuerta, CBicho pBichoSeleccionado)
    {
        // PUERTA is kept for an unusable TP_PASO_ENTRE_INTERIORES and for door types the switch
        // does not list.
        CursorGrafico.Val CursorGraf = CursorGrafico.Val.PUERTA;
        bool esUsable = Misc.CompruebaPuertaEsUsable(pPuerta, pBichoSeleccionado);

        TInfoAliado XInfoAli = pBichoSeleccionado.GetInfoAliado();
        // Door info missing gives PUERTA_CERR.
        TInfoPuerta InfoPu = (TInfoPuerta)pPuerta.GetInfoEspecial();
        if (InfoPu != null)
        {
            // Priority: a padlock first, then a door that can be forced, then the door type.
            if (InfoPu.EstaCandada())
                CursorGraf = (esUsable) ? CursorGrafico.Val.LLAVE : CursorGrafico.Val.CONLLAVE;
            else
            {
                // A door that can be forced shows GANZUA only when flag 30 is set in the ally's
                // FlagsLleva, whether or not esUsable holds.
                if (InfoPu.EsForzable())
                    CursorGraf = (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30u)) ? CursorGrafico.Val.GANZUA : CursorGrafico.Val.PUERTA_CERR;
                else
                {
                    switch (InfoPu.GetTipoPuerta())
                    {
                        case TInfoPuerta.TP_AGUJERO:
                        case TInfoPuerta.TP_TRAMPILLA_SUBMARINA:
                            if (esUsable)
                                CursorGraf = CursorGrafico.Val.AGUJERO;
                            else
                                CursorGraf = CursorGrafico.Val.NAGUJERO;
                            break;
                        case TInfoPuerta.TP_PASO_ENTRE_INTERIORES:
                            if (esUsable)
                                CursorGraf = CursorGrafico.Val.PASO;
                            break;
                        case TInfoPuerta.TP_PUERTA:
                            // An unlocked door shows PUERTA or PUERTA_CERR by usability. A
                            // key-locked door ends as PUERTA_CERR on both remaining branches.
                            if (!InfoPu.EstaCerradaConLLave())
                            {
                                CursorGraf = (esUsable) ? CursorGrafico.Val.PUERTA : CursorGrafico.Val.PUERTA_CERR;
                            }
                            else if ((!InfoPu.EstaDerribada()) && esUsable && XInfoAli.FlagsPuedo.IsSet(131072u))
                                CursorGraf = CursorGrafico.Val.PUERTA_CERR;
                            else
                                CursorGraf = CursorGrafico.Val.PUERTA_CERR;
                            break;
                        case TInfoPuerta.TP_PUERTA_ACUATICA:
                            if (esUsable)
                                CursorGraf = CursorGrafico.Val.USAR_VEHICAGUA;
                            else
                                CursorGraf = CursorGrafico.Val.NUSAR_VEHICAGUA;
                            break;
                        case TInfoPuerta.TP_AVION:
                            // A sealed aircraft shows the torch icons; otherwise the air-vehicle
                            // icons, each split by usability.
                            if (InfoPu.EstaSellada())
                                CursorGraf = (esUsable) ? CursorGrafico.Val.SOPLETE : CursorGrafico.Val.CONSOPLETE;
                            else
                                CursorGraf = (esUsable) ? CursorGrafico.Val.USAR_VEHICAIRE : CursorGrafico.Val.NUSAR_VEHICAIRE;
                            break;
                        case TInfoPuerta.TP_PUERTA_ESCALA:
                            // A ladder door shows USAR_ESCALA without any usability check.
                            CursorGraf = CursorGrafico.Val.USAR_ESCALA;
                            break;
                    }
                }
            }
        }
        else CursorGraf = CursorGrafico.Val.PUERTA_CERR;
        return CursorGraf;
    }

    //-----------------------------
    private bool EsBichoActivable(CBicho pBicho, CBicho pBichoManejable)
    {
        // An entity counts as activatable only if it is in the controlled ally's
        // ListaBichosActuables.
        if (pBichoManejable.GetInfoAliado().ListaBichosActuables.EstaInsertado(pBicho))
            return true;

        return false;
    }

    //-----------------------
    private void BorraVars() { }

    //-----------------------
    private void LiberaVars()
    {
    }
}
