using UnityEngine;
using UnityEngine.UI;
using TMPro;

//========
// Cursor que sólo está encima de las ventanas, a la espera de comprobar si el usuario está demandando
//  escalar o bajar escalea de sábanas.
//
public class CCursorEscalaDeSabanasSimple : CCursorLogicoSimple
{
    //================
    // Constructores-Destructores
    //================
    public CCursorEscalaDeSabanasSimple() {}

    //================
    // Métodos Generales
    //================
    //-------
    // Init
    //
    public override int Init()
    {
        // Vars are cleared before the base init so the cursor starts from a known empty state.
        BorraVars();
        return base.Init();
    }

    //-------
    // End
    //
    public override void End()
    {
        // End on a cursor that never initialised correctly does nothing, so calling it twice or
        // after a failed Init is harmless.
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
        // Defaults to the "not allowed" sheet icon; only a window with window info or any wall
        // under the cursor switches it to the active icon.
        CursorGrafico.Val rVal = CursorGrafico.Val.NESCALA_SABANAS;

        if (pDescPosCursor != null) {
            if (EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
                rVal = CursorGrafico.Val.ESCALA_SABANAS;
            }
            // También es sensible a las paredes.
            if (pDescPosCursor != null && pDescPosCursor.pPared != null) {
                rVal = CursorGrafico.Val.ESCALA_SABANAS;                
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

        // A window only counts when its special info is present; the cast is performed on whatever
        // GetInfoEspecial returns.
        if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA && (TInfoVentana)pBicho.GetInfoEspecial() != null) {
            bEsSensible = true;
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
            TOrdenUsuario nuevaorden = new TOrdenUsuario();
            nuevaorden.RellenaValoresPorDefecto();
            TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
            switch (pInfoPulsacion.pEvInput.Tipo) {
                //-------
                // Pulsación con botón derecho.
                case TEvInput.TTipo.RIGHTUNCLICK:
                    TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
                    // The stop order is only sent when the selected ally has flag 128 set in its
                    // general flags; otherwise the order keeps its default verb.
                    if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) {
                        nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
						// The wall position is created on demand so the null sector can be written
						// without a null dereference.
						if (nuevaorden.u.InfoPared.Pos == null) {
							nuevaorden.u.InfoPared.Pos = new TDescriptorPosicion();
						}
                        nuevaorden.u.InfoPared.Pos.pSector = null;
                    }
                    break;
                //-------
                // Pulsación con botón izquierdo del ratón a secas.
                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // Doble clicks o clicks.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) {
                        nuevaorden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    if (pDescPosCursor != null) {
                        // A window under the cursor takes priority over the wall behind it.
                        if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado)) {
                            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA;
                            nuevaorden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                        } else if (pDescPosCursor.pPared != null && pDescPosCursor.pPared.PuedeDesplegarEscala(pInfoPulsacion.pDescPosCursor.PosMundo, true)) {
                            nuevaorden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA_SABANA;
                            if (nuevaorden.u.InfoPared.Pos == null) {
                                nuevaorden.u.InfoPared.Pos = new TDescriptorPosicion();
                            }
                            nuevaorden.u.InfoPared.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                            nuevaorden.u.InfoPared.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                            nuevaorden.u.InfoPared.pPared = pInfoPulsacion.pDescPosCursor.pPared;
                        }
                    }
                    break;
            }
            // The order is sent even when no case set a verb, so clicks that hit nothing still
            // dispatch the defaults from RellenaValoresPorDefecto.
            MandaOrden(nuevaorden, false);
        }
    }

    //-------
    // El click derecho nos deshabilita siempre.
    //
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        // Returning true means a right click always deactivates this cursor.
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
        if (_pRW.IsReading() == true)
        {
            // On load the vars are cleared before the base reads its own state.
            BorraVars();
        }

        return base.Serialise(_pRW);
    }

    private void BorraVars()
    {
    }
    
    private void LiberaVars()
    {
    }
}
