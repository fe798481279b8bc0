/// <summary>
/// Implements a clickable button on the world viewer window. Init loads up to three bitmaps from
/// the terminal resource library and sizes the window to the largest of them, at position 0,0. A
/// left or right press captures the mouse. A matching release inside the button tells the owning
/// CVentanaVisorMundo its button id, but only when the event mode is 0. Hit testing treats
/// transparent texels of the normal bitmap as outside, mirrored horizontally for a flipped
/// interface. Drawing does nothing here.
/// </summary>
public class CVentanaBotonVisor : V_CVentana
{
    private CVentanaVisorMundo.TIdBotonVisorMundo m_IdBotonVisor;
    private bool m_bIluminado;
    private bool m_bPulsado;
    private CBitmap m_pBNormal;
    private CBitmap m_pBMascara;
    private CBitmap m_pBSelec;
    private bool m_bInterfazXFlip;
    private CVentanaVisorMundo m_pVentanaVisorMundo;

    public CVentanaBotonVisor() { }

    public int Init(CVentanaVisorMundo _pVentanaVisorMundo,
CVentanaVisorMundo.TIdBotonVisorMundo IdBotonVisor,
    int _iPeso,
    string _pszBNormal = null,
    string _pszBMascara = null,
    string _pszBSel = null)
    {
        // End acts only once initialised, so this allows re-initialising and does nothing on first
        // use.
        End();
        BorraVars();

        if (base.Init(_iPeso) == 0)
        {
            m_IdBotonVisor = IdBotonVisor;
            m_pVentanaVisorMundo = _pVentanaVisorMundo;

            m_pBNormal = (_pszBNormal != null) ?
            (Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(_pszBNormal)) //% puede faltar
            : null;
            m_pBMascara = (_pszBMascara != null) ? (Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(_pszBMascara)) //% puede faltar
            : null;
            m_pBSelec = (_pszBSel != null) ? (Globals.g_pJuego.GetTerminalResourceLibrary().GetBitmapByName(_pszBSel)) //% puede faltar
            : null;

            //%redimensionamos nuestro rect
            TRect r;
            r = new TRect();
            // The rect starts at 0,0 with no size; ReCalculaSize then sets only the width and
            // height, so the position stays 0,0.
            GlobalMembers.SetRect(ref r, 0, 0, 0, 0);
            V_SetRect(r);
            ReCalculaSize();
        }
        // Returns 1 when the base window did not come up ok, and 0 otherwise.
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
    {
        switch (pEvInput.Tipo)
        {
            case TEvInput.TTipo.LEFTCLICK:
                m_bPulsado = true;

                if (m_pGestor != null)
                {
                    m_pGestor.SetCapturaRaton(this);
                }

                break;
            case TEvInput.TTipo.RIGHTCLICK:
                // A right press behaves exactly like a left press, so either mouse button can
                // trigger the action.
                m_bPulsado = true;

                if (m_pGestor != null)
                {
                    m_pGestor.SetCapturaRaton(this);
                }

                break;
            case TEvInput.TTipo.LEFTUNCLICK:
                // Each release case gives the capture back first and clears the press whether or
                // not the pointer is inside.
                if (m_bPulsado)
                {
                    if (m_pGestor != null)
                    {
                        m_pGestor.SueltaCapturaRaton(this);
                    }

                    //% dentro del botón? entonces se ejecuta el comportamiento
                    //% pero sólo si no hay GUI activo y estamos en el estado normal.
                    if (Modo == 0 && Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                    {
                        // Mode 0 is the only mode that triggers the action; in other modes the
                        // release just ends the press.
                        m_pVentanaVisorMundo.NotificaPulsadoBotonVisor(m_IdBotonVisor);
                    }
                    m_bPulsado = false;
                }
                break;
            case TEvInput.TTipo.RIGHTUNCLICK:
                if (m_bPulsado)
                {
                    if (m_pGestor != null)
                    {
                        m_pGestor.SueltaCapturaRaton(this);
                    }

                    //% dentro del botón? entonces se ejecuta el comportamiento
                    //% pero sólo si no hay GUI activo y estamos en el estado normal.
                    if (Modo == 0 && Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                    {
                        m_pVentanaVisorMundo.NotificaPulsadoBotonVisor(m_IdBotonVisor);
                    }
                    m_bPulsado = false;
                }
                break;
            default:
                return;
        }
    }
    public override void EvCapturaRatonPerdida()
    {
        m_bPulsado = false;
    }
    public override void EvPierdeCursor()
    {
    }
    public override void EvGanaCursor()
    {
    }
    /// <summary>
    /// First a plain rectangle test; then, when a normal bitmap exists, a per-texel test so that
    /// clicks on transparent pixels miss.
    /// </summary>
    public override bool Contiene(int x, int y)
    {
        TRect r = V_GetRect();

        bool bContiene = GlobalMembers.RectContains(r, x, y);
        if (bContiene && m_pBNormal != null)
        {
            // Converts to bitmap coordinates, mirroring the column when flipped: with r.x 100, r.w
            // 50 and x 110, posx is 10 unflipped and 50 - 10 - 1 = 39 flipped.
            int posx = (m_bInterfazXFlip) ? r.w - (x - r.x) - 1 : (x - r.x);
            int posy = (y - r.y);

            if (m_pBNormal.EsTexelTransparente((uint)posx, (uint)posy))
            {
                bContiene = false;
            }
        }
        return bContiene;
    }
    public override void Draw(CRenderContext prc)
    {
        return;
    }
    /// <summary>
    /// Sizes the window to the widest and tallest of the loaded bitmaps, taking each dimension
    /// separately; missing bitmaps count as 0x0.
    /// </summary>
    public void ReCalculaSize()
    {
        int w = 0;
        int h = 0;

        if (m_pBNormal != null)
        {
            w = (int)m_pBNormal.GetWidth();
            h = (int)m_pBNormal.GetHeight();
        }

        if (m_pBMascara != null)
        {
            int auxw = (int)m_pBMascara.GetWidth();
            int auxh = (int)m_pBMascara.GetHeight();
            if (auxw > w)
                w = auxw;
            if (auxh > h)
                h = auxh;
        }

        if (m_pBSelec != null)
        {
            int auxw = (int)m_pBSelec.GetWidth();
            int auxh = (int)m_pBSelec.GetHeight();
            if (auxw > w)
                w = auxw;
            if (auxh > h)
                h = auxh;
        }

        TRect r;
        r = new TRect();
        // Starting from the current rect keeps the current x and y.
        r.CopyFrom(V_GetRect());
        {
            r.w = w;
            r.h = h;
        }
        V_SetRect(r);
    }

    //% Uno de los botones podrá iluminarse siempre que se pueda accionar dentro
    //% del visor en función de dónde esté apuntando. Este método nos "advierte" de ello.
    public void SetIluminado(bool bIluminado)
    {
        m_bIluminado = bIluminado;
    }
    public void SetInterfazXFlip(bool _bInterfazXFlip)
    {
        // Affects only the hit test in Contiene.
        m_bInterfazXFlip = _bInterfazXFlip;
    }
    private void BorraVars()
    {
        m_bPulsado = false;
        m_pBNormal = null;
        m_pBMascara = null;
        m_pBSelec = null;
        m_bIluminado = false;
        m_bInterfazXFlip = false;
        m_pVentanaVisorMundo = null;
    }
    private void LiberaVars()
    {
    }
}
