/// <summary>
/// Terminal control backed by a static window. Init runs base Init, then builds and initialises a
/// CVentanaControlTerminalStatic, and undoes both on any error. Because GetSeleccionable returns
/// false, a multi group never picks this control or counts it as available.
/// </summary>
public class CControlTerminalStatic : CControlTerminal
{
    public override int Init(CTerminal pTerminal, int iDueno, CMsb pMsb, CControlTerminal pControlNotificar)
    {
        int iError = 0;
        End();
        BorraVars();
        if (iError == 0)
        {
            iError = base.Init(pTerminal, iDueno, pMsb, pControlNotificar);
        }
        CVentanaControlTerminalStatic pVentanaControl = null;
        if (iError == 0)
        {
            pVentanaControl = new CVentanaControlTerminalStatic();
            // m_pVentanaControl is set only after the window exists, so a failed init leaves the
            // old value in place.
            iError = ((pVentanaControl != null) ? 0 : 1);
        }
        if (iError == 0)
        {
            m_pVentanaControl = pVentanaControl;
        }
        if (iError == 0)
        {
            iError = pVentanaControl.Init(this, pMsb);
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

    public override bool GetSeleccionable()
    {
        return false;
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
