using UnityEngine;
using UnityEngine.UI;
using TMPro;

//========
// Cursor que sólo está encima de las ventanas y las paredes, a la espera de comprobar si el usuario está demandando
//  desplegar una escala.
//
public class CCursorEscalaEnrollableSimple : CCursorLogicoSimple
{
    //================
    // Constructores-Destructores
    //================
    public CCursorEscalaEnrollableSimple() {}

    //================
    // Métodos Generales
    //================
    //-------
    // Init
    //
    public override int Init()
    {
        BorraVars();
        return base.Init();
    }

    //-------
    // End
    //
    public override void End()
    {
        if (IsOk() == false) {
            return;
        }

        LiberaVars();
        BorraVars();
    }

    //-------
    // Dice siempre que este cursor cuando está activo es sensible, y por tanto es que el jugador puede pulsar botones.
    //
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        // Starts as the "cannot drop" icon; it changes only for a window that still has a rolled
        // ladder or a wall that accepts one at the cursor point.
        CursorGrafico.Val rVal = CursorGrafico.Val.NDEJARESCALA;

        if (pDescPosCursor != null) {
            if (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
                rVal = CursorGrafico.Val.DEJARESCALA;
            }
            // También es sensible a las paredes.
            if (pDescPosCursor != null && pDescPosCursor.pPared != null 
                && pDescPosCursor.pPared.PuedeDesplegarEscala(pDescPosCursor.PosMundo, true)) {
                rVal = CursorGrafico.Val.DEJARESCALA;                
            }
        }
        return rVal;
    }

    //-------
    // Dice si el cursor es sensible al bicho que se le pasa.
    //
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    {
        bool bEsSensible = false;

        // Sólo es sensible a las ventanas que todavía tienen escala, porque las que ya la han desenrollado
        //  no tienen nada de interés.
        if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA) {
            TInfoVentana infoVentana = (TInfoVentana)pBicho.GetInfoEspecial();
            if (infoVentana != null && infoVentana.PuedeDesenrollarEscala()) {
                bEsSensible = true;
            }
        }
        return bEsSensible;
    }

    //-------
    // Método llamado por el visor (renderizador) cuando pulsamos con el click izquierdo sobre el mundo.
    //
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion != null && pBichoSeleccionado != null)
        {
            TOrdenUsuario ou = new TOrdenUsuario();
            ou.RellenaValoresPorDefecto();
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            switch (pInfoPulsacion.pEvInput.Tipo) {
                //-------
                // Pulsación con botón derecho.
                case TEvInput.TTipo.RIGHTUNCLICK:
                    TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
                    // Only allies with flag 128 set get a stop order on right release; others send
                    // the default order.
                    if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(128u)) {
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
						if (ou.u.InfoPared.Pos == null) {
							ou.u.InfoPared.Pos = new TDescriptorPosicion();
						}
                        ou.u.InfoPared.Pos.pSector = null;
                    }
                    break;
                //-------
                // Pulsación con botón izquierdo del ratón a secas.
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // Doble clicks o clicks.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
                        ou.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    if (pDescPosCursor != null) {
                        // A window under the cursor wins over a wall behind it.
                        if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
                            ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_POR_VENTANA;
                            ou.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                        } else if (pDescPosCursor.pPared != null && pDescPosCursor.pPared.PuedeDesplegarEscala(pInfoPulsacion.pDescPosCursor.PosMundo, true)) {
                            ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA;
                            if (ou.u.InfoPared.Pos == null) {
                                ou.u.InfoPared.Pos = new TDescriptorPosicion();
                            }
                            // The order carries the clicked point, its sector and the wall so the
                            // drop happens exactly there.
                            ou.u.InfoPared.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                            ou.u.InfoPared.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                            ou.u.InfoPared.pPared = pInfoPulsacion.pDescPosCursor.pPared;
                        }
                    }
                    break;
            }
            // Sent even when no verb was chosen, carrying the default order values.
            MandaOrden(ou, false);
        }
    }

    //-------
    // El click derecho nos deshabilita siempre.
    //
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        // A right click always deactivates this cursor.
        return true;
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
            BorraVars();
        }

        resultado = base.Serialise(_pRW);

        return resultado;
    }

    private void BorraVars()
    {
    }
    
    private void LiberaVars()
    {
    }
}
