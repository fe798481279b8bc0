/*
 * Runs a mirror cursor mode for the selected creature and turns clicks into user orders sent
 * through MandaOrden. A creature is a target only if it carries the mirror criterion cursor flag
 * and is in the same scenario as the selected creature. The cursor shows ESPEJO over such targets
 * and NESPEJO elsewhere. A left click dazzles a target or walks to the clicked point, a double
 * click makes that walk a run, and a right release stops a moving ally.
 */
using System;

public class CCursorEspejoSimple : CCursorLogicoSimple
{
    public CCursorEspejoSimple()
    {}
    public override int Init()
    {
        BorraVars();
        return (base.Init());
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
        // Both the flag and the shared scenario are required. pBichoSeleccionado is dereferenced,
        // so callers must pass a selected creature.
        if (pBicho.GetFlagsCursor().IsSet((int)CursorGrafico.Flags.FL_BICHO_CRITERIOESPEJO)
            && pBicho.m_nEscenario == pBichoSeleccionado.m_nEscenario)
            bSensible = true;
        return bSensible;
    }
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        CursorGrafico.Val nCursorGrafico = CursorGrafico.Val.NESPEJO;
        if(pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
            nCursorGrafico = CursorGrafico.Val.ESPEJO;
        return nCursorGrafico;
    }
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        if (pInfoPulsacion == null)
            return;
        // Orders need a creature to act on, so without a selection no order is sent at all.
        if (pBichoSeleccionado == null)
            return;
        TOrdenUsuario orden = new TOrdenUsuario();
        orden.RellenaValoresPorDefecto();

        TDescPosicionCursor pDescPosCursorPrincipal = pInfoPulsacion.pDescPosCursor;

        // Mejor controlar los eventos por separado en cada clase
        switch (pInfoPulsacion.pEvInput.Tipo)
        {
            case TEvInput.TTipo.RIGHTUNCLICK:
                {
                // Salir de interior seleccionado
                if(pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
                {
                    orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;                    
                }
            }
            break;

            case TEvInput.TTipo.LEFTCLICK:
            case TEvInput.TTipo.LEFTDOUBLECLICK:
                {
                   // Aliado, lo desluce
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                            orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;

                    // Desluce
                    if (pDescPosCursorPrincipal.pBichoBajoCursor != null
                        && EsSensibleABicho(pDescPosCursorPrincipal.pBichoBajoCursor, pBichoSeleccionado))
                    {
                        orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESLUMBRA_BICHO;
                        orden.u.pBicho = pDescPosCursorPrincipal.pBichoBajoCursor;
                    }
                    else
                    {
                        // A click that hits no sector leaves the default verb in place.
                        if (pInfoPulsacion.pDescPosCursor.pSector != null)
                        {
                            orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                            orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                            orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                        }
                    }
            }
            break;
        }
        // This runs for handled and unhandled event types alike once a selection exists.
        MandaOrden(orden, false);
    }
    public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
    {
        bool bValido = true;
        TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
        // Returns false while the ally is moving, and true when there is no ally info or the ally
        // is still.
        if (pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
            bValido = false;
        return (bValido);
    }
    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        if(_pRW.IsReading())
            BorraVars();
        nError = base.Serialise(_pRW);
        return (nError);
    }
    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
