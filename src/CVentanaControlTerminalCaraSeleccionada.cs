/// <summary>
/// A selected-face window that always shows a 3D sequence viewer placed at the window's
/// coordinates. Init creates the viewer and sets base flag 2, Run advances it before the base, and
/// hit tests use the viewer's current render. Get_Visor exposes the viewer so other code can drive
/// it.
/// </summary>
public class CVentanaControlTerminalCaraSeleccionada : CVentanaControlTerminal
{
    private CVisorSecuencias3D m_pVisorSecuencias;

    private void BorraVars()
    {
        m_pVisorSecuencias = null;
    }

    private void LiberaVars()
    {
        m_pVisorSecuencias = null;
    }

    /// <summary>
    /// No hit without a viewer or a current render; otherwise the texel at (iX,iY) must not be
    /// transparent.
    /// </summary>
    protected bool BitmapActualContiene(int iX, int iY)
    {
        bool result = false;
        CBitmap cBitmap = null;
        if (m_pVisorSecuencias != null)
        {
            cBitmap = m_pVisorSecuencias.Get_Render();
            result = cBitmap != null;
        }
        if (result)
        {
            result = !cBitmap.EsTexelTransparente((uint)iX, (uint)iY);
        }
        return result;
    }

    public CVentanaControlTerminalCaraSeleccionada()
    {
    }

    /// <summary>
    /// A failed base Init ends before the viewer is created, so the viewer exists only on success.
    /// </summary>
    public override int Init(CControlTerminal pControlTerminal, CMsb pMsb)
    {
        End();
        BorraVars();
        int result = base.Init(pControlTerminal, pMsb);
        if (result == 0)
        {
            m_pVisorSecuencias = new CVisorSecuencias3D();
            m_pVisorSecuencias.Init(GetCoords().x, GetCoords().y);
            m_Flags.Set(2u);
        }
        if (result != 0)
        {
            LiberaVars();
            base.End();
            return result;
        }
        m_bOk = true;
        return result;
    }

    /// <summary>
    /// Requires a successful Init, since the viewer is used without a null check.
    /// </summary>
    public override void Run()
    {
        m_pVisorSecuencias.Run();
        base.Run();
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Draw(CRenderContext prc)
    {
    }

    public CVisorSecuencias3D Get_Visor()
    {
        return m_pVisorSecuencias;
    }
}
