/// <summary>
/// Terminal control whose window shows three bars. Init builds a CVentanaControlTerminalTriBarras
/// after base Init and rolls back on error. SetParam copies one element state into that window.
/// </summary>
public class CControlTerminalTriBarras : CControlTerminal
{
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iError = 0;
        End();
        BorraVars();
        iError = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        CVentanaControlTerminalTriBarras pVentana = null;
        if (iError == 0)
        {
            pVentana = new CVentanaControlTerminalTriBarras();
            iError = ((pVentana != null) ? 0 : 1);
        }
        // m_pVentanaControl is assigned even when creation failed, so a failed init leaves it
        // null.
        m_pVentanaControl = pVentana;
        if (iError == 0)
        {
            iError = pVentana.Init(this, pMsb);
        }
        if (iError != 0)
        {
            LiberaVars();
            base.End();
        }
        return iError;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    public override void SetParam(TEstadoControl pEstadoControl)
    {
        // A state is ignored before the window exists or when it belongs to a different element
        // id.
        if (m_pVentanaControl != null && pEstadoControl.IdElem == m_IdElem)
        {
            CVentanaControlTerminalTriBarras pVentana = (CVentanaControlTerminalTriBarras)m_pVentanaControl;
            // The three bar calls each take values in oxygen, effort, resistance order. The
            // availability call also takes the main interface group flag.
            pVentana.SetBarrita(pEstadoControl.Parametros.TriBarras.iPorcentajeOxigeno, pEstadoControl.Parametros.TriBarras.iPorcentajeEsfuerzo, pEstadoControl.Parametros.TriBarras.iPorcentajeResistencia);
            pVentana.SetPeso(pEstadoControl.Parametros.TriBarras.iPesoOxigeno, pEstadoControl.Parametros.TriBarras.iPesoEsfuerzo, pEstadoControl.Parametros.TriBarras.iPesoResistencia);
            pVentana.SetDisponible(pEstadoControl.Parametros.TriBarras.bDisponibleOxigeno, pEstadoControl.Parametros.TriBarras.bDisponibleEsfuerzo, pEstadoControl.Parametros.TriBarras.bDisponibleResistencia, pEstadoControl.Parametros.TriBarras.bGrupoPrincipalInterfazActivo);
            pVentana.SetIdElem(pEstadoControl.IdElem);
            // The control's own availability follows the state's flag, separately from the per-bar
            // flags.
            HazDisponible(pEstadoControl.bDisponible);
        }
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
