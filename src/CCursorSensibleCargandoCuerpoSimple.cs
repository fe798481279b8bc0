/// <summary>
/// Picks the cursor icon and the click orders for a character that carries another entity, such as
/// a transported dead or gagged one. Sensitivity comes from a Misc helper and leaves out the
/// carrier itself. GetCursorGraficoMientrasLlevoAlgo dispatches to the door and sector-door icon
/// helpers and shows DESCOGER where a carried body can be dropped. EvVisor_ClickEnMundo does not
/// consult the icon. It gets verbs for sensitive entities from
/// SeleccionaVerboOrdenConBichoBajoCursor, and otherwise builds a walk order that becomes a
/// throw-to-position over deep-water or submarine terrain. The lifecycle methods follow the same
/// BorraVars, base, LiberaVars order as the other cursor class.
/// </summary>
public class CCursorSensibleCargandoCuerpoSimple : CCursorLogicoSimple
{
    //-----------------------------------------
    public CCursorSensibleCargandoCuerpoSimple()
    {
    }
    //-----------------------------------------
    public override int Init()
    {
        // The empty BorraVars runs before base.Init so per-class state is reset before the base
        // sets itself up.
        BorraVars();
        base.Init();

        // Returns 1 when the base did not reach the Ok state, 0 otherwise.
        if (IsOk() == false)
            return 1;

        return 0;
    }

    //-----------------------------------------
    public override void End()
    {
        // An object that does not report Ok is left untouched.
        if (IsOk())
        {

            LiberaVars();

            base.End();
        }
    }

    //--------------------------------------------------------------------------
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
    {
        bool bRet = false;

        // The carrier itself is never a target, so hovering or clicking on it yields no entity
        // verb or icon.
        if (pBicho != pBichoManejable)
        {
            bRet = EsSensibleABichoMientrasLlevoAlgo(pBicho, pBichoManejable);
        }

        return bRet;
    }


    //--------------------------------------------------------------------------
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable) { return false; }

    //------------------------------------------------------------------------
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
    {
        CursorGrafico.Val CursorGraf = CursorGrafico.Val.FLECHA;

        // A null description leaves FLECHA, because the helper reads fields of the description
        // straight away.
        if (pDescPosCursor != null)
            CursorGraf = GetCursorGraficoMientrasLlevoAlgo(pDescPosCursor, pBichoManejable);

        return CursorGraf;
    }

    //-----------------------------------------
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        // Right-clicking does not deactivate this mode for any selected entity.
        return false;
    }

    //--------------------------------------------------------------------------
    public override void EvVisor_ClickEnMundo(
        TInfoEventoRaton pInfoPulsacion
    , CBicho pBichoSeleccionado       //si es null es que no hay bicho seleccionado
    )
    {
        // Only the outer default branch clears this, so only a right-button release and left
        // clicks send an order.
        bool enviar = true;

        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario orden = new TOrdenUsuario();
            orden.RellenaValoresPorDefecto();
            // The carrier's ally info is read once for the transported-entity check below.
            TInfoAliado XPersonaje = pBichoSeleccionado.GetInfoAliado();

            TDescPosicionCursor info = pInfoPulsacion.pDescPosCursor;
            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                        orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    // A sensitive entity gets its verb from
                    // SeleccionaVerboOrdenConBichoBajoCursor, and the order is sent even when that
                    // verb is V_NULO.
                    if (info.pBichoBajoCursor != null && EsSensibleABicho(info.pBichoBajoCursor, pBichoSeleccionado))
                    {
                        orden.u.pBicho = info.pBichoBajoCursor;
                        orden.m_Verbo = SeleccionaVerboOrdenConBichoBajoCursor(info.pBichoBajoCursor, pBichoSeleccionado);
                    }
                    else
                    {
                        // With no entity, or one that is not sensitive, the click becomes a walk
                        // to the clicked point.
                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                        orden.u.Pos.Posicion = info.PosMundo;
                        orden.u.Pos.pSector = info.pSector;

                        if (info.pSector != null)
                        {
                            // Over deep water or submarine terrain, carrying a dead or gagged
                            // entity turns the walk into V_TIRA_MUERTO_A_POS. The cursor shows
                            // DESCOGER only over deep water, so over submarine terrain this throw
                            // happens under another icon.
                            if (info.pSector.EsTerrenoAguaProfunda() || info.pSector.EsTerrenoSubmarino())
                            {
                                // With nothing transported, the walk order stays.
                                if (XPersonaje.pAlemanAlQueTransporto != null)
                                {
                                    if (XPersonaje.pAlemanAlQueTransporto.EstaMuerto() || XPersonaje.pAlemanAlQueTransporto.EstaAmordazado())
                                    {
                                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS;
                                    }
                                }
                            }
                        }
                    }
                    break;

                default:
                    enviar = false;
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

        // The base result is what the caller gets.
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
        // PUERTA stays for an unusable TP_PASO_ENTRE_INTERIORES and for any type the switch lacks,
        // TP_PUERTA_ESCALA included.
        CursorGrafico.Val CursorGraf = CursorGrafico.Val.PUERTA;
        bool esUsable = Misc.CompruebaPuertaEsUsable(pPuerta, pBichoSeleccionado);

        TInfoAliado XInfoAli = pBichoSeleccionado.GetInfoAliado();
        TInfoPuerta InfoPu = (TInfoPuerta)pPuerta.GetInfoEspecial();
        // Missing door info gives PUERTA_CERR; otherwise a padlock is checked first, then whether
        // the door can be forced, then the door type.
        if (InfoPu != null)
        {
            if (InfoPu.EstaCandada())
                CursorGraf = (esUsable) ? CursorGrafico.Val.LLAVE : CursorGrafico.Val.CONLLAVE;
            else
            {
                // A door that can be forced shows GANZUA only when flag 30 is set in FlagsLleva.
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
                            // A key-locked door ends as PUERTA_CERR on both remaining branches; an
                            // unlocked one shows PUERTA or PUERTA_CERR by usability.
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
                            // Sealed aircraft show the torch icons, other aircraft the air-vehicle
                            // icons.
                            if (InfoPu.EstaSellada())
                                CursorGraf = (esUsable) ? CursorGrafico.Val.SOPLETE : CursorGrafico.Val.CONSOPLETE;
                            else
                                CursorGraf = (esUsable) ? CursorGrafico.Val.USAR_VEHICAIRE : CursorGrafico.Val.NUSAR_VEHICAIRE;
                            break;
                    }
                }
            }
        }
        else CursorGraf = CursorGrafico.Val.PUERTA_CERR;
        return CursorGraf;
    }

    //-----------------------------
    private CursorGrafico.Val GetCursorPuertaSector(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // Sector doors use their own usability helper, not the one for ordinary doors.
        bool esUsable = Misc.CompruebaPuertaSectorEsUsable(pBichoBajoCursor, pBichoSeleccionado);
        CursorGrafico.Val CursorGraf = CursorGrafico.Val.PUERTA;

        TInfoPuertaSector InfoPu = (TInfoPuertaSector)pBichoBajoCursor.GetInfoEspecial();
        // The padlock icon survives only when the door is usable. Example: padlocked and not
        // usable gives CONLLAVE, then the !esUsable test below sends it to the type switch, and a
        // TP_PUERTA ends as PUERTA_CERR.
        if (InfoPu.EstaCandada())
        {
            if (esUsable)
                CursorGraf = CursorGrafico.Val.LLAVE;
            else
                CursorGraf = CursorGrafico.Val.CONLLAVE;
        }
        else if (InfoPu.EsForzable())
        {
            if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(30u))
                CursorGraf = CursorGrafico.Val.GANZUA;
            else
                esUsable = false;
        }
        else if (!InfoPu.EstaBloqueada())
            CursorGraf = CursorGrafico.Val.PUERTA;

        // The type switch runs for a plain PUERTA or for any door that is not usable; a usable
        // LLAVE or GANZUA is returned as is.
        if (CursorGraf == CursorGrafico.Val.PUERTA || !esUsable)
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
                    // An unusable passage keeps the value set above.
                    if (esUsable)
                        CursorGraf = CursorGrafico.Val.PASO;
                    break;
                case TInfoPuerta.TP_PUERTA:
                    if (esUsable)
                        CursorGraf = CursorGrafico.Val.PUERTA;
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
                    {
                        // Sector aircraft doors have no sealed check; only usability picks the
                        // icon.
                        if (esUsable)
                            CursorGraf = CursorGrafico.Val.USAR_VEHICAIRE;
                        else
                            CursorGraf = CursorGrafico.Val.NUSAR_VEHICAIRE;

                        break;
                    }
            }
        }

        return CursorGraf;
    }

    //-----------------------------
    private bool EsSensibleABichoMientrasLlevoAlgo(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        return Misc.CursorSensibleLlevandoAlgoEsSensibleABicho(pBicho, pBichoSeleccionado);
    }


    //-----------------------
    private CursorGrafico.Val GetCursorGraficoMientrasLlevoAlgo(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        // The base icon is PASO over an auto-transfer sector, with no same-scenario check, and
        // FLECHA otherwise. Anything below can override it.
        TInfoAliado InfoPers = pBichoSeleccionado.GetInfoAliado();
        CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
        CursorGrafico.Val GrafBase = CursorGrafico.Val.FLECHA;
        if ( pDescPosCursor.pSector != null )
            if ( pDescPosCursor.pSector.EsAutoTransferPeatones() )
                GrafBase = CursorGrafico.Val.PASO;

        // Sensitive entities pick the icon by type; otherwise only the deep-water drop case can
        // change the base.
        if (pBichoBajoCursor != null && EsSensibleABichoMientrasLlevoAlgo(pBichoBajoCursor, pBichoSeleccionado))
        {
            TipoBicho tipo = pBichoBajoCursor.GetTipoBicho();
            switch (tipo)
            {
                case TipoBicho.TPB_PUERTA:
                    GrafBase = GetCursorPuerta(pBichoBajoCursor, pBichoSeleccionado);
                    break;
                // Sector doors go to their own helper, which reads TInfoPuertaSector instead of
                // TInfoPuerta.
                case TipoBicho.TPB_PUERTASECTOR:
                    GrafBase = GetCursorPuertaSector(pBichoBajoCursor, pBichoSeleccionado);
                    break;
                // Windows and ladder accesses always show DESCOGER, matching the V_TIRA_MUERTO
                // verb that SeleccionaVerboOrdenConBichoBajoCursor gives them.
                case TipoBicho.TPB_VENTANA:
                case TipoBicho.TPB_ACCESOESCALA:
                    GrafBase = CursorGrafico.Val.DESCOGER;
                    break;
                default:
                    {
                        // For other entities, DESCOGER needs a dead or gagged transported entity
                        // and FU_ESCONDITEFOSA in the target's usable flags. Otherwise the base
                        // icon, PASO or FLECHA, stays.
                        CBicho pAleman = InfoPers.pAlemanAlQueTransporto;
                        bool descogerAleman = (pAleman != null)
                            ? (pAleman.EstaMuerto() || pAleman.EstaAmordazado()) && pBichoBajoCursor.GetFlagsUsable().IsSet(CBicho.TFlagsUsar.FU_ESCONDITEFOSA)
                            : false;
                        if (descogerAleman)
                            GrafBase = CursorGrafico.Val.DESCOGER;
                    }
                    break;
            }
        }
        else
        {
            // Over no entity or one that is not sensitive, carrying a dead or gagged entity over
            // deep water shows DESCOGER.
            CBicho pAlemanTransportado = InfoPers.pAlemanAlQueTransporto;
            if (pAlemanTransportado != null)
            {
                if (pAlemanTransportado.EstaMuerto() || pAlemanTransportado.EstaAmordazado())
                {
                    if (pDescPosCursor != null)
                        if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsTerrenoAguaProfunda())
                            GrafBase = CursorGrafico.Val.DESCOGER;
                }
            }
        }



        return GrafBase;
    }

    //-----------------------
    TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        TInfoAliado XPersonaje = pBichoSeleccionado.GetInfoAliado();
        // V_NULO is returned for unlisted types and whenever a branch's conditions fail.
        TOrdenUsuario.Verbo.Val verbo = TOrdenUsuario.Verbo.Val.V_NULO;
        TipoBicho tipo = pBichoBajoCursor.GetTipoBicho();
        switch (tipo)
        {
            // A hiding pit takes a throw only while the transported entity is dead or gagged.
            case TipoBicho.TPB_ESCONDITEFOSA:
                {
                    CBicho pAleman = XPersonaje.pAlemanAlQueTransporto;
                    if (pAleman != null)
                    {
                        if (pAleman.EstaMuerto() || pAleman.EstaAmordazado())
                            verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO;
                    }
                }
                break;
            case TipoBicho.TPB_VENTANA:
            case TipoBicho.TPB_ACCESOESCALA:
                // Windows and ladder accesses give V_TIRA_MUERTO without checking what is carried.
                verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO;
                break;
            case TipoBicho.TPB_PUERTA:
                // Outside the invulnerable modes, a door without door info gets no verb.
                TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoBajoCursor.GetInfoEspecial();
                // Either invulnerable mode grants the transfer without checking the door's state.
                if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                {
                    verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                }
                else if (pInfoPuerta != null && !pInfoPuerta.EstaSellada() && !pInfoPuerta.EstaCerradaConLLave() && !pInfoPuerta.EstaCandada())
                {
                    if (!pInfoPuerta.EstaBloqueado())
                        verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                }
                break;
            case TipoBicho.TPB_PUERTASECTOR:
                // Missing sector-door info gives V_NULO, even in the invulnerable modes.
                TInfoPuertaSector pInfoPuertaSector = (TInfoPuertaSector)pBichoBajoCursor.GetInfoEspecial();
                if (pInfoPuertaSector != null)
                {
                    if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                    {
                        verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                    }
                    else if (pInfoPuertaSector.EstaCandada())
                    {
                        // A padlocked sector door opens only when flag 48 is set in the ally's
                        // FlagsLleva.
                        if (pBichoSeleccionado.GetInfoAliado().FlagsLleva.IsSetFlagNum(48u))
                        {
                            verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                        }
                    }
                    else if (!pInfoPuertaSector.EstaBloqueada())
                    {
                        // An unlocked sector door opens or closes unless it is blocked.
                        verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                    }
                }
                break;
        }

        return verbo;
    }


    //-----------------------
    bool CompruebaBichoEsPuertaDerribable(CBicho pBichoBajoCursor, CBicho pBichoManejable)
    {
        // True only when value 131072 is set in the ally's FlagsPuedo and the entity is a door
        // that is key-locked and not yet knocked down.
        bool r = false;
        if (pBichoManejable.GetInfoAliado().FlagsPuedo.IsSet(131072u))
        {
            if (pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_PUERTA)
            {
                TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoBajoCursor.GetInfoEspecial();
                r = pInfoPuerta.EstaCerradaConLLave() && (!pInfoPuerta.EstaDerribada());
            }
        }
        return r;
    }

    //-----------------------
    private void BorraVars() { }

    //-----------------------
    private void LiberaVars()
    {
    }
}
