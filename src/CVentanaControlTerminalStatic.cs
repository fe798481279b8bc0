/// <summary>
/// A terminal window that shows one fixed bitmap. The library and bitmap names come from the
/// required LIBRERIA and BMP layout keys, and Init fails when the bitmap cannot be found. Size and
/// hit tests come from that bitmap, so they need a successful Init first.
/// </summary>
public class CVentanaControlTerminalStatic : CVentanaControlTerminal
{
    private CBitmap m_pBNormal;

    private void BorraVars()
    {
        m_pBNormal = null;
    }

    private void LiberaVars()
    {
    }

    public CVentanaControlTerminalStatic()
    {
    }

    public override int Init(CControlTerminal pControlTerminal, CMsb pMsb)
    {
        BorraVars();
        End();
        int result = 0;
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "LIBRERIA", out var dest, "Desconocida",
            "ERR: VentanaControlTerminalStatic: Libreria no encontrada\n");
        InsertaGRL(dest);
        CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "BMP", out dest, "Desconocido",
            "ERR: VentanaControlTerminalStatic: No he encontrado el BMP\n");
        if (result == 0)
        {
            m_pBNormal = FindBitmap(dest);
            // A bitmap that cannot be found makes Init fail before the base is initialised.
            result = ((m_pBNormal != null) ? 0 : 1);
        }

        if (result == 0)
        {
            result = base.Init(pControlTerminal, pMsb);
        }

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

    protected override uint GetWidth()
    {
        return m_pBNormal.GetWidth();
    }

    protected override uint GetHeight()
    {
        return m_pBNormal.GetHeight();
    }

    /// <summary>
    /// A hit is any non-transparent texel of the bitmap.
    /// </summary>
    protected override bool BitmapActualContiene(int iX, int iY)
    {
        return !m_pBNormal.EsTexelTransparente((uint)iX, (uint)iY);
    }
}
