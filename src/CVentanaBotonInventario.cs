/// <summary>
/// Implements one inventory button as a window. Init loads up to three bitmaps by name from the
/// inventory library, sizes the window to the largest of them and places it at the given position.
/// On a left click it captures the mouse, and a release inside the button reports its IdBotonInv
/// value to the owning CInterfazInventario; a right click is reported at once. Tooltips come from
/// the global string table through a four-character key per button id. Drawing does nothing here.
/// </summary>
public class CVentanaBotonInventario : V_CVentana
{
    private CBitmap m_pBNormal;
    private CBitmap m_pBActiva;
    private CBitmap m_pBIluminada;
    private IdBotonInv.Val m_IdBoton;
    private bool m_bPulsada;
    private bool m_bActiva;
    private CInterfazInventario m_pInterfazInventario;

    public CVentanaBotonInventario() { }

    public int Init(int _iPeso, string _pszBNormal, string _pszBPulsada, string _pszBIluminada,
    CInterfazInventario _pInterfazInventario,
    IdBotonInv.Val _IdBoton, string _pszToken, int x, int y)
    {
        // Fields are cleared before the base Init, so a failed base Init leaves a button with no
        // bitmaps or interface; the base error code is returned unchanged.
        BorraVars();
        int erc = base.Init(_iPeso);   //%Ventana normal a orillas de la ventana-mundo
        if (erc == 0)
        {
            //%Cargamos los gráficos:
            m_pBNormal = (_pszBNormal != null) ? (Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName(_pszBNormal)) : null;//% puede faltar
            m_pBActiva = (_pszBPulsada != null) ? (Globals.g_pInventario.GetLibreriaInventario().GetBitmapByName(_pszBPulsada)) : null;//% puede faltar
            m_pBIluminada = (_pszBIluminada != null) ? (Globals.g_pInventario.GetLibreriaInventario().
                GetBitmapByName(_pszBIluminada)) : null;//% puede faltar
            m_pInterfazInventario = _pInterfazInventario;
            m_IdBoton = _IdBoton;

            //%redimensionamos nuestro rect	
            //%tamaño propio
            int w = 0;
            int h = 0;
            // Width and height are each taken from the largest bitmap separately: normal 40x20 and
            // active 44x18 give a 44x20 window, and no bitmaps at all give 0x0.
            if (m_pBNormal != null)
            {
                w = (int)m_pBNormal.GetWidth();
                h = (int)m_pBNormal.GetHeight();
            }
            if (m_pBActiva != null)
            {
                int auxw = (int)m_pBActiva.GetWidth();
                int auxh = (int)m_pBActiva.GetHeight();
                if (auxw > w)
                    w = auxw;
                if (auxh > h)
                    h = auxh;
            }
            if (m_pBIluminada != null)
            {
                int auxw = (int)m_pBIluminada.GetWidth();
                int auxh = (int)m_pBIluminada.GetHeight();
                if (auxw > w)
                    w = auxw;
                if (auxh > h)
                    h = auxh;
            }

            SetTitulo(_pszToken);
            TRect r = new TRect();
            // Starting from the current rect keeps every field other than position and size.
            r.CopyFrom(V_GetRect());
            {
                r.x = x;
                r.y = y;
                r.w = w;
                r.h = h;
            }
            V_SetRect(r);
        }
        return erc;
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
                // Capturing the mouse lets the release reach this button even if the pointer has
                // left it.
                m_bPulsada = true;
                GetGestor().SetCapturaRaton(this);
                break;
            case TEvInput.TTipo.LEFTUNCLICK:
                // A release counts only after a left press on this button, and the capture is
                // given back before the click is reported.
                if (m_bPulsada)
                {
                    if (m_pGestor != null)
                    {
                        m_pGestor.SueltaCapturaRaton(this);
                    }

                    //% dentro del botón? entonces se ejecuta el comportamiento
                    if (Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
                    {
                        // Only a release inside the button reports the click and clears the press.
                        m_pInterfazInventario.NotificaClickEnBoton(m_IdBoton);
                        m_bPulsada = false;
                    }
                }
                break;
            case TEvInput.TTipo.RIGHTCLICK:
                // A right click is reported at once, without waiting for the release; RIGHTUNCLICK
                // only gives the capture back.
                GetGestor().SetCapturaRaton(this);
                m_pInterfazInventario.NotificaRightClick();
                break;

            case TEvInput.TTipo.RIGHTUNCLICK:
                if (m_pGestor != null)
                {
                    m_pGestor.SueltaCapturaRaton(this);
                }
                break;
            default:
                return;
        }
    }
    public override void EvGanaCursor()
    {
    }
    public override void EvPierdeCursor()
    {
    }
    public override void EvCapturaRatonPerdida()
    {
        // Losing the capture cancels any pending left press.
        m_bPulsada = false;
    }
    public override string GetToolTip(int x, int y)
    {
        uint uiIndice = 0;
        // BOTON_SOLTAR, and any other id without a case, looks up key 0.
        switch (m_IdBoton)
        {
            case IdBotonInv.Val.BOTON_INTERCAMBIAR:
                uiIndice = Base.STR2FLI('B', 'I', 'I', 'N');
                break;
            case IdBotonInv.Val.BOTON_EXAMINAR:
                uiIndice = Base.STR2FLI('B', 'I', 'E', 'X');
                break;
            case IdBotonInv.Val.BOTON_SALIR:
                uiIndice = Base.STR2FLI('B', 'I', 'S', 'A');
                break;
            case IdBotonInv.Val.BOTON_USAR:
                uiIndice = Base.STR2FLI('B', 'I', 'U', 'S');
                break;
            default: break;
        }//%del switch
        return (Globals.g_pGestorStrGlobal.FindString(uiIndice, false));
    }
    public override void Draw(CRenderContext prc)
    {
        return;
    }

    //% Uno de los botones será pulsado caundo el inventario está abierto.
    //% Este método nos "advierte" de ello.
    public void Activa(bool bActiva)
    {
        // Only stores the flag.
        m_bActiva = bActiva;
    }
    public IdBotonInv.Val GetIdBoton()
    {
        return m_IdBoton;
    }
    private void BorraVars()
    {
        m_pBNormal = null;
        m_pBActiva = null;
        m_pInterfazInventario = null;
        m_bActiva = false;
        m_bPulsada = false;
    }
    private void LiberaVars()
    {
    }
}
