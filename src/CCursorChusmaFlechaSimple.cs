/// <summary>
/// Provides a plain movement cursor that is never sensitive to any CBicho or area and always shows
/// the default graphic. A right-button release becomes V_DESAPOSTATE or V_DEJA_DE_IR depending on a
/// flag of the selected CBicho. A left click or double click becomes a go-to-point order when a
/// sector is under the cursor. The class keeps no state of its own, so Init, End and Serialise only
/// wrap the base class.
/// </summary>
public class CCursorChusmaFlechaSimple : CCursorLogicoSimple
{
    public CCursorChusmaFlechaSimple() { }

    ////////////////////////////////////////////////////////////////////////
    public override int Init()
    {
        BorraVars();
        // The base Init result is ignored here. The return value comes from IsOk alone.
        base.Init();
        return (!IsOk() ? 1 : 0);
    }

    ////////////////////////////////////////////////////////////////////////
    public override void End()
    {
        // With this guard, End does nothing if the object is not initialised.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    ////////////////////////////////////////////////////////////////////////
    public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
    { return false; }

    ////////////////////////////////////////////////////////////////////////
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
    { return false; }

    ////////////////////////////////////////////////////////////////////////
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
    {
        return CursorGrafico.Val.DEFECTO;
    }

    ////////////////////////////////////////////////////////////////////////
    // Evento de click. Ha llegado la mano requerida en InfoPulsacion...
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
    {
        TOrdenUsuario TOrdenNueva = new TOrdenUsuario();
        TOrdenNueva.RellenaValoresPorDefecto();
        TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

        // If either value is null, no verb is set, but the default order is still sent below.
        if (pDescPosCursor != null && pBichoSeleccionado != null)
        {
            switch (pInfoPulsacion.pEvInput.Tipo)
            {
                case TEvInput.TTipo.RIGHTUNCLICK:
                    // When flag 524288 is set on the selected CBicho, the release sends
                    // V_DESAPOSTATE instead of the plain stop verb.
                    if (pBichoSeleccionado.GetFlags().IsSet(524288u))
                        TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESAPOSTATE;
                    else
                        TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    break;

                case TEvInput.TTipo.LEFTCLICK:
                case TEvInput.TTipo.LEFTDOUBLECLICK:
                    // A double click also switches the mode to CORRE and then follows the same
                    // path as a single click.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    {
                        TOrdenNueva.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                    }

                    // A click with no sector under the cursor leaves the verb at its default, and
                    // that default order is still sent.
                    if (pDescPosCursor.pSector != null)
                    {
                        TOrdenNueva.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
                        TOrdenNueva.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
                        TOrdenNueva.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                    }
                    break;
            }
        }

        // MandaOrden runs for every event type, including the ones the switch ignores.
        MandaOrden(TOrdenNueva, false);
    }

    ////////////////////////////////////////////////////////////////////////
    public override bool CompruebaActuaSobreManejable()
    { return false; }

    /////////////////////////////////////////////////////////////////////////
    public override int Serialise(ISavRW _pRW)
    {
        int n = 0;

        // This class has nothing to clear, but the read-then-clear order is kept for Serialise.
        if (_pRW.IsReading())
            BorraVars();

        n = base.Serialise(_pRW);

        return n;
    }

    /////////////////////////////////////////////////////////////////////////
    void BorraVars()
    {
    }

    ////////////////////////////////////////////////////////////////////////
    void LiberaVars()
    {
    }
}
