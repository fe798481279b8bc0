/*
 * Cursor for one selected character while it climbs a ladder, wall, pole or hook, or rides a lift.
 * GetCursorGrafico chooses an up or down arrow, and EvVisor_ClickEnMundo turns clicks into climb,
 * lift or pause orders sent through MandaOrden. Both compare the map y of the character, or of its
 * lift, with the cursor's map y, unless the lift allows only one direction. SeleccionaVerboSubir
 * and SeleccionaVerboBajar turn the lift or the physical state into the verb. The class keeps no
 * state of its own; BorraVars and LiberaVars are empty hooks called from Init, End and Serialise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//========
public class CCursorEscalarSimple : CCursorLogicoSimple
{
    //================
    // Constructores-Destructores
    //================
    public CCursorEscalarSimple() {}

    //================
    // Métodos Generales
    //================
    //-------
    // Init
    //
    public override int Init()
    {
        // Clears local variables before base initialisation. The result comes from IsOk()
        // afterwards, not from base.Init's return value: 0 when ready, 1 otherwise.
        BorraVars();
        base.Init();
        if (IsOk() == false)
            return 1;
        return 0;
    }

    //-------
    // End
    //
    public override void End()
    {
        // End before a successful Init does nothing, so LiberaVars and base.End run only on an
        // initialised cursor.
        if (IsOk() == false) {
            return;
        }

        LiberaVars();
        base.End();
    }

    //-------
    // Dice siempre que este cursor NO es sensible a ningún bicho.
    //
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        // Never highlights creatures; the cursor's look depends only on vertical position and lift
        // limits.
        return false;
    }

    //-------
    // Dice siempre que este cursor NO es sensible a ningún bicho.
    //
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    {
        // Areas are ignored for the same reason.
        return false;
    }

    //-------
    // Dice siempre que este cursor cuando está activo es sensible, y por tanto es que el jugador puede pulsar botones.
    //
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        TVector2 pPosMapa = new TVector2();
        CursorGrafico.Val rVal = CursorGrafico.Val.DEFECTO;
        bool bSelector = true;

        // The comparison point starts as the character's own position and is replaced by the
        // lift's position when it rides a habitaculo.
        CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
        TVector3 pPosMundo = pBichoSeleccionado.GetPos();
        if (pDescPosCursor != null) {
            if (pHabitaculo != null) {
                pPosMundo = pHabitaculo.GetPos();
                TInfoAscensor pInfoAsc = null;
                CHabitaculo pHab = pHabitaculo.GetHabitaculo();
                // Only an ASCENSOR habitaculo supplies lift info; any other kind leaves pInfoAsc
                // null, so the plain position test below decides.
                if (pHab != null && pHab.GetTipo() == CHabitaculo.TType.ASCENSOR) {
                    // Está sobre un bicho habitáculo (ascensor) y ese bicho es el que tenemos manejando.
                    pInfoAsc = (TInfoAscensor)pHabitaculo.GetInfoEspecial();
                }
                if (pInfoAsc != null) {
                    bSelector = false;
                    // While the lift moves, bSelector stays false and the cursor remains DEFECTO.
                    if (pInfoAsc.bSeEstaMoviendo == false) {
                        // No se está moviendo, lo que hacemos es dar al jugador la posibilidad de mostrar
                        // un cursor que le indique que no se puede usar en la dirección que no va.
                        if (pInfoAsc.bPuedeBajar == false) {
                            // A lift that cannot go down forces ARRIBA whatever the cursor
                            // position, and one that cannot go up forces ABAJO; when it can do
                            // both, bSelector is set again so the position test decides.
                            rVal = CursorGrafico.Val.ARRIBA;
                        } else if (pInfoAsc.bPuedeSubir == false) {
                            rVal = CursorGrafico.Val.ABAJO;
                        } else {
                            bSelector = true;
                        }
                    }
                }
            }
            // Without a sector under the cursor there is no map position to compare, so the result
            // stays DEFECTO or the forced arrow.
            if (bSelector && pDescPosCursor.pSector != null) {
                pDescPosCursor.pTransMundo.MundoAMapa(ref pPosMapa, pPosMundo);
                // Example: character or lift at map y 120 and cursor at map y 80 gives ARRIBA; a
                // cursor at 150 gives ABAJO.
                if (pPosMapa.y >= pDescPosCursor.PosMapa.y) {
                    rVal = CursorGrafico.Val.ARRIBA;
                } else {
                    rVal = CursorGrafico.Val.ABAJO;
                }
            }
        }        
        return rVal;
    }

    //-------
    // El click derecho no nos desactiva.
    //
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
    {
        // Right click never deactivates this cursor; a right release is handled below as a pause
        // order instead.
        return false;
    }

    //-------
    // Método llamado por el visor (renderizador) cuando pulsamos con el click izquierdo sobre el mundo.
    //
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        TOrdenUsuario ou = new TOrdenUsuario();
        ou.RellenaValoresPorDefecto();
        // Clicks are ignored unless the selected character's motor currently accepts orders.
        if (pInfoPulsacion.pDescPosCursor != null && pBichoSeleccionado != null && pBichoSeleccionado.GetMotor().MotorAceptaOrdenes()) {
            switch (pInfoPulsacion.pEvInput.Tipo) {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    // The pause verb follows the climbing kind: ladder climbing with a ladder set,
                    // hook, and every other state falls to the pole pause.
                    if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO && pBichoSeleccionado.GetMotor().GetEscala() != null) {
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA;
                    } else if(pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO) {
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_GARFIO;
                    } else {
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_POSTE;
                    }
                    break;
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // Doble clicks o clicks.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
                        ou.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    // States not listed here leave the verb at its default from
                    // RellenaValoresPorDefecto.
                    switch (pBichoSeleccionado.GetEstadoFisico()) {
                        case CBicho.TEstadoFisico.FST_ESCALANDO:
                        case CBicho.TEstadoFisico.FST_ENHABITACULO:
                        case CBicho.TEstadoFisico.FST_TREPANDO:
                        case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                        case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                            TVector3 pPosBicho = pBichoSeleccionado.GetPos();
                            TVector2 pPosMapa = new TVector2();
                            TInfoAscensor pInfoAsc = null;
                            bool bSoloSubir = false;
                            bool bSoloBajar = false;

                            CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
                            if (pHabitaculo != null) {
                                if (pHabitaculo.GetTipoBicho() == TipoBicho.TPB_ASCENSOR ||
                                    pHabitaculo.GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS) {
                                    // Está sobre un bicho habitáculo (ascensor) y ese bicho es el que tenemos manejando.
                                    pInfoAsc = (TInfoAscensor)pHabitaculo.GetInfoEspecial();
                                    if(pInfoAsc != null)
                                    {
                                        // A lift allowing only one direction overrides the
                                        // position test: bSoloSubir always climbs, bSoloBajar
                                        // always descends; with both or neither allowed, both
                                        // flags stay false.
                                        bSoloSubir = pInfoAsc.bPuedeSubir && !pInfoAsc.bPuedeBajar;
                                        bSoloBajar = pInfoAsc.bPuedeBajar && !pInfoAsc.bPuedeSubir;
                                    }
                                }
                            }

                            pInfoPulsacion.pDescPosCursor.pTransMundo.MundoAMapa(ref pPosMapa, pPosBicho);
                            // Same comparison as GetCursorGrafico, but using the character's
                            // position even inside a lift.
                            if ((pPosMapa.y >= pInfoPulsacion.pDescPosCursor.PosMapa.y && bSoloBajar == false) || bSoloSubir) {
                                ou.m_Verbo = SeleccionaVerboSubir(pBichoSeleccionado);
                            } else {
                                ou.m_Verbo = SeleccionaVerboBajar(pBichoSeleccionado);
                            }
                            break;
                    }
                    break;
            }
            // The order is sent for every event type that passes the guard, even when its verb
            // kept the default value.
            MandaOrden(ou, false);
        }
    }

    //================
    // Métodos propios.
    //================
    //-------
    // Serializa.
    //
    public override int Serialise(ISavRW _pRW)
    {
        int resultado = 0;

        if (_pRW.IsReading() == true)
        {
            // Clears local variables before the base reads saved data, so loading starts from
            // defaults.
            BorraVars();
        }

        resultado = base.Serialise(_pRW);

        return resultado;
    }

    /// <summary>
    /// Empty hook; fields added later should be reset here.
    /// </summary>
    private void BorraVars()
    {
    }
    
    /// <summary>
    /// Empty hook; resources added later should be released here.
    /// </summary>
    private void LiberaVars()
    {
    }

    //-------
    // Selecciona verbo para subir dependiendo si estamos o no en un hábitaculo.
    //
    TOrdenUsuario.Verbo.Val SeleccionaVerboSubir(CBicho pBichoSeleccionado)
    {
        TOrdenUsuario.Verbo.Val rVal = TOrdenUsuario.Verbo.Val.V_NULO;

        CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
        if (pHabitaculo != null) {
            // Inside a habitaculo, only an ASCENSOR gives a verb; any other habitaculo returns
            // V_NULO, and the physical state is not checked.
            if (pHabitaculo.GetHabitaculo().GetTipo() == CHabitaculo.TType.ASCENSOR) {
                rVal = TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR;
            }
        } else {
            // Outside a habitaculo, states without a case, such as FST_ENHABITACULO, return
            // V_NULO.
            switch (pBichoSeleccionado.GetEstadoFisico()) {
                case CBicho.TEstadoFisico.FST_ESCALANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_GARFIO;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_MURO;
                    break;
                case CBicho.TEstadoFisico.FST_TREPANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE;
                    break;
            }
        }
        return rVal;
    }

    //-------
    // Selecciona verbo para bajar dependiendo si estamos o no en un hábitaculo.
    //
    TOrdenUsuario.Verbo.Val SeleccionaVerboBajar(CBicho pBichoSeleccionado)
    {
        TOrdenUsuario.Verbo.Val rVal = TOrdenUsuario.Verbo.Val.V_NULO;

        CBicho pHabitaculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
        if (pHabitaculo != null) {
            // Mirrors SeleccionaVerboSubir, returning the descending verb for each case.
            if (pHabitaculo.GetHabitaculo().GetTipo() == CHabitaculo.TType.ASCENSOR) {
                rVal = TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR;
            }
        } else {
            // Each climbing state maps to its own descending verb; any other state yields V_NULO.
            switch (pBichoSeleccionado.GetEstadoFisico()) {
                case CBicho.TEstadoFisico.FST_ESCALANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_GARFIO;
                    break;
                case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_MURO;
                    break;
                case CBicho.TEstadoFisico.FST_TREPANDO:
                    rVal = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE;
                    break;
            }
        }
        return rVal;
    }
}
