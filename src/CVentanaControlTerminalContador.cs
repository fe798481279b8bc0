/// <summary>
/// A terminal timer display that stores minutes, seconds, tenths and whether minutes are shown, set
/// through SetData. Help text comes only from the owning control's element.
/// </summary>
public class CVentanaControlTerminalContador : CVentanaControlTerminal
{
    private int m_iMinutos;

    private int m_iSegundos;

    private int m_iDecimas;

    private bool m_bMuestraMins;

    private void BorraVars()
    {
        m_iMinutos = 0;
        m_iSegundos = 0;
        m_iDecimas = 0;
        m_bMuestraMins = false;
    }

    private void LiberaVars()
    {
    }

    public CVentanaControlTerminalContador()
    {
    }

    public override int Init(CControlTerminal pControlTerminal, CMsb pMsb)
    {
        BorraVars();
        End();
        int result = base.Init(pControlTerminal, pMsb);
        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        return result;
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

    public override void GetTextoAyuda(ref string szCadena)
    {
        if (AyudaBichos.ObtenerAyudaElem(m_pControlTerminal.GetIdElem()) != null)
        {
            szCadena = AyudaBichos.ObtenerAyudaElem(m_pControlTerminal.GetIdElem());
        }
    }

    /// <summary>
    /// The values are stored as given, with no range checks.
    /// </summary>
    public void SetData(int iMin, int iSeg, int iDec, bool bMM)
    {
        m_iMinutos = iMin;
        m_iSegundos = iSeg;
        m_iDecimas = iDec;
        m_bMuestraMins = bMM;
    }
}
