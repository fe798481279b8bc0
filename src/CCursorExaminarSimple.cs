/*
 * Implements the examine cursor mode: it decides which creatures and areas the selected creature
 * can examine or look through, picks the matching cursor graphic and turns clicks into user
 * orders. EsSensibleABicho is the shared test behind both GetCursorGrafico and the left-click
 * handler, so the creature that shows an examine cursor is the one a click will target. A left
 * click picks an examine or look-through verb from the target's type and the selected creature's
 * physical state, or walks to the clicked point. A right release chooses how to stop examining,
 * peeking or moving. Every handled click ends in MandaOrden, even when the verb is still the
 * default.
 */
using System;

public class CCursorExaminarSimple : CCursorLogicoSimple
{
    public CCursorExaminarSimple()
    {}
    public override int Init()
    {
        BorraVars();

        // The base result is not used. Success is judged by IsOk afterwards, giving 1 when the
        // cursor is not valid and 0 otherwise.
        base.Init();
        if(!IsOk())
            return 1;
        return 0;
    }
    public override void End()
    {
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool bSensible = false;

        // This call comes before any check, so pBichoSeleccionado must not be null.
        TInfoAliado pInfoBichoSeleccionado = pBichoSeleccionado.GetInfoAliado();
        // The selected creature can never examine itself.
        if (pBicho != null && pBicho != pBichoSeleccionado)
        {
            // Cursor flags take priority over type. A window carrying the examine flag is judged
            // by this branch and never reaches the window checks below.
            if (pBicho.GetFlagsCursor().IsSet((int)CursorGrafico.Flags.FL_BICHO_CRITERIOEXAMINAR))
            {
                // All five conditions must hold: both creatures are on a grid, nobody is already
                // examining the target, the supra interface lets its inventory appear, and
                // GetBichoHabitaculoEnElQueEsta returns null.
                if (pBicho.GetCuadricula() != null
                    && pBichoSeleccionado.GetCuadricula() != null
                    && !pBicho.EstanExaminandolo() // Los que están siendo examinados por alguno no son sensibles
                    && Globals.g_pJuego.GetSupraInterfaz().BichoPuedeHacerQueSurgaInventario(pBicho)
                    && pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    bSensible = true;
                }
            }
            else if (pBicho.GetFlagsCursor().IsSet((int)CursorGrafico.Flags.FL_BICHO_CRITERIOGANCHO))
            {
                // A creature with the hook criterion is always sensitive.
                bSensible = true;
            }
            else if(pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE && 
                pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA
                )
            {
                // En el cable, la ventana no está en el mismo escenario, solo si son paralelas
                bSensible = Misc.CompruebaPuedeMirarDesdeCable(pBicho, pInfoBichoSeleccionado.pCableDelQueCuelgo, pBichoSeleccionado);
            }
            else
            {
                // Types not listed here that carry neither flag stay insensitive.
                switch (pBicho.GetTipoBicho())
                {
                    case TipoBicho.TPB_VENTANA:
                        bSensible = Misc.CompruebaPuedeMirarPorVentana(pBicho, pBichoSeleccionado);
                        break;
                    case TipoBicho.TPB_PUERTA:
                        bSensible = Misc.CompruebaPuedeMirarPorPuerta(pBicho, pBichoSeleccionado);
                        break;
                    case TipoBicho.TPB_ESCALA:
                        bSensible = Misc.CompruebaPuedeMirarPorEscala(pBicho, pBichoSeleccionado);
                        break;
                    case TipoBicho.TPB_ACCESOESCALA:
                        bSensible = Misc.CompruebaPuedeMirarPorAccesoEscala(pBicho, pBichoSeleccionado);
                        break;
                }
            }
        }
        return bSensible;
    }
    public override bool EsSensibleAArea(CArea pArea, CBicho pBichoSeleccionado)
    {
        bool bSensible=false;

        // Areas matter only while the creature is on a facade, and then only facade areas. Every
        // other state makes all areas insensitive.
        if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
        {
            bSensible = pArea.GetTipo() == TipoArea.TIPOAREA_FACHADA;
        }

        return bSensible;
    }
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.NEXAMINAR;
        // Areas are not consulted here, so the graphic changes only over a sensitive creature.
        if(pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
            nCursorGrafico = GetCursorExaminar(pDescPosCursor.pBichoBajoCursor);
        return nCursorGrafico;
    }
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        bool bValido = true;
        TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
        // False while the ally is moving; true otherwise, including when there is no ally info.
        if (pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
            bValido = false;
        return (bValido);
    }
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        TOrdenUsuario pOrden=new TOrdenUsuario();
        if(pInfoPulsacion == null)
            return;
        if(pBichoSeleccionado == null)
            return;

        TDescPosicionCursor pDescPosCursorPrincipal = pInfoPulsacion.pDescPosCursor;
        pOrden.RellenaValoresPorDefecto();
        switch(pInfoPulsacion.pEvInput.Tipo)
        {
            case TEvInput.TTipo.RIGHTUNCLICK:
            {
                // Being on a facade, or moving between facades, takes precedence over the other
                // right-click cases.
                if(pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA
                    || pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA
                    )
                {
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED;
                }
                else
                { 
                    // DEJA_DE_EXAMINAR is the fallback. Moving, or being attached to a ladder or
                    // hook through the motor, replaces it with DEJA_DE_IR.
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR;
                    // Si estoy interior VuelveA No Interior (me deja en la puerta)
                    if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
                    {
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    }
                    // Si estoy atado a una escalera o un gancho rompo el vínculo y vete a cualquier punto
                    else if (pBichoSeleccionado.GetMotor().GetEscala() != null || pBichoSeleccionado.GetMotor().GetGarfio() != null)
                    {
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    }
                }
            }
            break;

           case TEvInput.TTipo.LEFTCLICK:
            case TEvInput.TTipo.LEFTDOUBLECLICK:
            {
                if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                if (pDescPosCursorPrincipal.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursorPrincipal.pBichoBajoCursor, pBichoSeleccionado))
                {
                    pOrden.u.pBicho = pDescPosCursorPrincipal.pBichoBajoCursor;
                    // The verb can come back as V_NULO, for example for a window while climbing
                    // with no ladder in the motor. The target is still set and the order is still
                    // sent.
                    pOrden.m_Verbo = SeleccionaVerboExaminarConBichoBajoCursor(pDescPosCursorPrincipal.pBichoBajoCursor, pBichoSeleccionado);
                }
                else if (pDescPosCursorPrincipal.pSector != null)
                {
                    // Un humano que esté andando o agachado puede ir a cualquier punto
                    CBicho.TEstadoFisico nEstado = pBichoSeleccionado.GetEstadoFisico();
                    // In any other state, such as hanging from a cable, a click on the ground
                    // sends the default order.
                    if (nEstado == CBicho.TEstadoFisico.FST_ANDANDO
                       || nEstado == CBicho.TEstadoFisico.FST_AGACHADO
                       )
                    {
                        pOrden.u.Pos.Posicion = pDescPosCursorPrincipal.PosMundo;
                        pOrden.u.Pos.pSector = pDescPosCursorPrincipal.pSector;
                        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                    }
                }
            }
            break;
        }
        MandaOrden(pOrden, false);
    }
    public override bool CompruebaActuaSobreManejable()
    { return true; }

    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        if(_pRW.IsReading())
            BorraVars();
        nError = base.Serialise(_pRW);
        return (nError);
    }
    CursorGrafico.Val GetCursorExaminar(CBicho pBichoBajoCursor)
    {
        CursorGrafico.Val nValCurs = CursorGrafico.Val.EXAMINAR;
        // A type-specific graphic is used only for creatures with a non-zero side type whose token
        // does not resolve to ID_ESPIA. Everything else shows EMUERTO, so a box with side type 0
        // shows EMUERTO, not ECAJA.
        if (pBichoBajoCursor.GetTipoBando() != 0 && IdAliado.GetIdAliadoPorToken(pBichoBajoCursor.GetToken()) != IdAliado.Val.ID_ESPIA)
        {
            // Containers show ECAJA, patrols and soldiers show EMUERTO, openings and ladders show
            // EAGUJERO, and any other type shows the plain EXAMINAR.
            switch (pBichoBajoCursor.GetTipoBicho())
            {
                case TipoBicho.TPB_CAJAFUERTE:
                case TipoBicho.TPB_CAJA:
                case TipoBicho.TPB_CAJA_GRANADAS:
                case TipoBicho.TPB_CAJADELORO:
                case TipoBicho.TPB_ARMARIO:
                    nValCurs = CursorGrafico.Val.ECAJA;
                    break;
                case TipoBicho.TPB_PATRULLERO:
                case TipoBicho.TPB_SOLDADO:
                    nValCurs = CursorGrafico.Val.EMUERTO;
                    break;
                case TipoBicho.TPB_VENTANA:
                case TipoBicho.TPB_PUERTA:
                case TipoBicho.TPB_ESCALA:
                case TipoBicho.TPB_PUERTASECTOR:
                case TipoBicho.TPB_ACCESOESCALA:
                    nValCurs = CursorGrafico.Val.EAGUJERO;
                    break;
                default:
                    nValCurs = CursorGrafico.Val.EXAMINAR;
                    break;
            }
        }
        else
        {
            nValCurs = CursorGrafico.Val.EMUERTO;
        }
        return nValCurs;
    }
    TOrdenUsuario.Verbo.Val SeleccionaVerboExaminarConBichoBajoCursor(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
    {
        // V_NULO stays when no case applies, so callers can receive an empty verb.
        TOrdenUsuario.Verbo.Val nValVerbo = TOrdenUsuario.Verbo.Val.V_NULO;
        switch (pBichoBajoCursor.GetTipoBicho())
        {
            case TipoBicho.TPB_VENTANA:
                // For a window, the selected creature's state decides how to look through it: from
                // a facade, from a cable, from a ladder or hook, or by default by leaning out.
                switch(pBichoSeleccionado.GetEstadoFisico())
                {
                    case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
                    case CBicho.TEstadoFisico.FST_ENFACHADA:
                        nValVerbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED;
                        break;
                    case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
                        nValVerbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE;
                        break;
                    case CBicho.TEstadoFisico.FST_ESCALANDO:
                        // The climbing states need the matching attachment in the motor. Without
                        // it the verb stays V_NULO.
                        if(pBichoSeleccionado.GetMotor().GetEscala() != null)
                            nValVerbo = TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA;
                        break;
                    case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                        if (pBichoSeleccionado.GetMotor().GetGarfio() != null)
                            nValVerbo = TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO;
                        break;
                    default:
                        nValVerbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER;
                        break;
                }
                break;
            case TipoBicho.TPB_ESCALA:
                nValVerbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA;
                break;
            case TipoBicho.TPB_PUERTA:
            // A ladder access shares the door verb. TPB_PUERTASECTOR has no case here and falls to
            // the default below.
            case TipoBicho.TPB_ACCESOESCALA:
                nValVerbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER;
                break;
            case TipoBicho.TPB_INTERRUPTOR:
                nValVerbo = TOrdenUsuario.Verbo.Val.V_EXAMINA_INTERRUPTOR;
                break;
            default:
                // Any other type is examined only when the supra interface lets its inventory
                // appear, the same test EsSensibleABicho uses for flagged creatures.
                if (Globals.g_pJuego.GetSupraInterfaz().BichoPuedeHacerQueSurgaInventario(pBichoBajoCursor))
                    nValVerbo = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO;
                break;
        }
        return (nValVerbo);
    }
    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
