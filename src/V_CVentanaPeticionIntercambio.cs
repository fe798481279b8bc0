/// <summary>
/// Full-screen popup that asks the player to confirm or cancel an exchange request between two
/// allies. The order of calls matters: Init clears all state and sizes the window to the game video
/// mode, Attach then supplies both allies, and insertion into a parent loads the bitmaps and takes
/// mouse and keyboard capture. Removal from the parent, or End, gives the capture back. Mouse
/// releases over the Yes or No bitmap, Enter, Esc and right clicks each end in Confirmar or
/// Cancelar. Those two methods send a confirm or cancel order through the sub-interface of the
/// origin ally.
/// </summary>
public class V_CVentanaPeticionIntercambio : V_CVentana
{
    /// <summary>
    /// Passed as the weight argument to the base Init, together with the window name and rectangle.
    /// </summary>
    public const int MAX_PESO = 9999;
    /// <summary>
    /// Pixel gap between the bottom edge of the background and the bottom of the Yes and No
    /// buttons.
    /// </summary>
    public const int MARGEN_INFERIOR = 15;
    /// <summary>
    /// Pixel inset of the two faces from the sides of the background.
    /// </summary>
    public const int MARGEN_LATERAL = 20;

    private CGraphicsResourceLibrary m_pResLibCaras;
    private CGraphicsResourceLibrary m_pResLibFondos;

    private CBitmap m_pBitmapFondo;
    private CBitmap m_pBitmapNo;
    private CBitmap m_pBitmapYes;
    private CBitmap m_pBitmapNoPulsado;
    private CBitmap m_pBitmapYesPulsado;
    private CBitmap m_pBitmapCaraDerecha;
    private CBitmap m_pBitmapCaraIzquierda;
    private int m_iPosX_BitmapFondo;
    private int m_iPosY_BitmapFondo;
    private int m_iPosX_BitmapYes;
    private int m_iPosY_BitmapYes;
    private int m_iPosX_BitmapNo;
    private int m_iPosY_BitmapNo;
    private int m_iPosX_BitmapCaraDerecha;
    private int m_iPosY_BitmapCaraDerecha;
    private int m_iPosX_BitmapCaraIzquierda;
    private int m_iPosY_BitmapCaraIzquierda;

    private CBicho m_pAliadoOrigen;
    private CBicho m_pAliadoDestino;
    private bool m_bBotonYesPulsado;
    private bool m_bBotonNoPulsado;
    /// <summary>
    /// Keyboard choice: true makes Enter confirm, false makes it cancel. BorraVars leaves it false,
    /// so Enter cancels until an arrow key is pressed.
    /// </summary>
    private bool m_bBotonSeleccionado;
    /// <summary>
    /// True while the left button is held after a press. CalculaPulsacion only hit-tests the
    /// buttons while this is set.
    /// </summary>
    private bool m_bPulsado;

    public V_CVentanaPeticionIntercambio()
    {
    }

    public int Init()
    {
        // Ending first lets a second Init release the capture and libraries of a window that is
        // still live. End does nothing unless m_bOk is set.
        End();
        BorraVars();

        // The rectangle covers the whole game screen, so a screen of 800x600 gives (0,0,800,600)
        // and every click reaches this window.
        TRect r = new TRect();
        r.w = (int)Globals.g_pPreferencias.GetSizeXModoVideoJuego();
        r.h = (int)Globals.g_pPreferencias.GetSizeYModoVideoJuego();
        r.x = 0;
        r.y = 0;
        
        base.Init(MAX_PESO, "VENTANA_PETICION_INVENTARIO", r);

        // Returns 0 on success and 1 if the base Init failed.
        return IsOk() ? 0 : 1;
    }

    /// <summary>
    /// Call this after Init, because BorraVars nulls both allies, and before inserting the window.
    /// Graphics loading picks the face bitmaps from these allies.
    /// </summary>
    public void Attach(CBicho pAliadoOrigen, CBicho pAliadoDestino)
    {
        m_pAliadoOrigen = pAliadoOrigen;
        m_pAliadoDestino = pAliadoDestino;
    }

    public override void End()
    {
        if (m_bOk)
        {
            GetGestor().SueltaCapturaRaton();
            GetGestor().SueltaCapturaTeclado();

            LiberaVars();
            base.End();
        }
    }

    public override void Draw(CRenderContext prc)
    {
    }

    public override void OnCommand(V_CVentana pVentanaHijaNotificadora, uint nCommand, uint uParam)
    {
    }

    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEv)
    {
        switch (pEv.Tipo)
        {
        // A right click anywhere cancels, whatever the pointer position.
        case TEvInput.TTipo.RIGHTCLICK:
            Cancelar();
            break;
        case TEvInput.TTipo.LEFTCLICK:
            {
                // The flag is set before the hit test, because CalculaPulsacion ignores the
                // pointer unless a press is active.
                m_bPulsado = true;
                CalculaPulsacion(pEv);
            }
            break;
        case TEvInput.TTipo.LEFTUNCLICK:
            {
                // The button is chosen by where the left button is released, not where it was
                // pressed. Pressing on No and releasing on Yes therefore confirms. Yes is checked
                // first.
                CalculaPulsacion(pEv);
                if (m_bBotonYesPulsado)
                {
                    Confirmar();
                }
                else if (m_bBotonNoPulsado)
                {
                    Cancelar();
                }
                // Clearing the flag after acting makes later moves report no button as pressed.
                m_bPulsado = false;
            }
            break;
        case TEvInput.TTipo.MOUSEMOVE:
            {
                // While the button is held, moving the pointer keeps the pressed-button flags
                // current.
                CalculaPulsacion(pEv);
            }
            break;
        default:
            base.EvRaton(Modo, pEv);
            break;
        }
    }

    public override bool EvTeclado(ModosAplicacionEventos.Val Modo, TEvInput pEv)
    {
        bool bConsumido = false;
        // Only plain key presses count, so a key combined with any modifier falls through
        // unconsumed.
        if (pEv.Tipo == TEvInput.TTipo.KEYDOWN && pEv.ModifKeyState == 0)
        {
            switch (pEv.Keyboard.nKeyCode)
            {
            case Base.KEY.KEY_ENTER:
                if (m_bBotonSeleccionado)
                {
                    Confirmar();
                }
                else
                {
                    Cancelar();
                }
                bConsumido = true;
                break;
            case Base.KEY.KEY_LEFT:
            case Base.KEY.KEY_RIGHT:
                // There are only two choices, so either arrow key toggles between them.
                m_bBotonSeleccionado = !m_bBotonSeleccionado;
                bConsumido = true;
                break;
            case Base.KEY.KEY_ESC:
                // Esc cancels, but bConsumido stays false, so the key is reported as not consumed.
                Cancelar();
                break;
            }
        }
        return bConsumido;
    }

    public override void EvGanaCursor()
    {
        base.EvGanaCursor();
    }

    public override void EvPierdeCursor()
    {
        base.EvPierdeCursor();
    }

    public override void NotificaInsertadaEnVentana(V_CVentana pVentanaPadre)
    {
        // A null parent means the window is being removed, so only the capture is given back.
        if (pVentanaPadre != null)
        {
            base.NotificaInsertadaEnVentana(pVentanaPadre);
            InicializarRecursosGraficosSiNecesario();
            GetGestor().SetCapturaRaton(this);
            GetGestor().SetCapturaTeclado(this);
        }
        else
        {
            GetGestor().SueltaCapturaRaton();
            GetGestor().SueltaCapturaTeclado();
        }
    }

    /// <summary>
    /// Clears the allies and the input flags as well as the graphics, so Attach must follow Init.
    /// </summary>
    private void BorraVars()
    {
        m_pResLibCaras = m_pResLibFondos = null;
        m_pBitmapFondo = m_pBitmapNo = m_pBitmapYes = m_pBitmapNoPulsado = m_pBitmapYesPulsado = m_pBitmapCaraDerecha = m_pBitmapCaraIzquierda = null;
        m_iPosX_BitmapFondo = m_iPosY_BitmapFondo = m_iPosX_BitmapNo = m_iPosY_BitmapNo = m_iPosX_BitmapYes = m_iPosY_BitmapYes = 0;
        m_pAliadoOrigen = m_pAliadoDestino = null;
        m_bBotonYesPulsado = m_bBotonNoPulsado = m_bBotonSeleccionado = m_bPulsado = false;
    }

    /// <summary>
    /// Dropping the background library makes the next insertion load the graphics again, because
    /// that library is the null check in InicializarRecursosGraficosSiNecesario.
    /// </summary>
    private void LiberaVars()
    {
        m_pResLibCaras = null;
        m_pResLibFondos = null;
    }

    private void Confirmar()
    {
        // Sends the confirm order through the origin ally's sub-interface, with the destination
        // ally as the order's target.
        CSubInterfaz pInt = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pAliadoOrigen);
        TOrdenUsuario pOrdenUsuario = new TOrdenUsuario();
        pOrdenUsuario.RellenaValoresPorDefecto();
        pOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO;
        pOrdenUsuario.u.pBicho = m_pAliadoDestino;
        pInt.MandaOrden(pOrdenUsuario, false);
    }

    private void Cancelar()
    {
        CSubInterfaz pInt = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pAliadoOrigen);
        TOrdenUsuario pOrdenUsuario = new TOrdenUsuario();
        pOrdenUsuario.RellenaValoresPorDefecto();
        pOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO;
        // The cancel order carries no target ally.
        pInt.MandaOrden(pOrdenUsuario, false);
    }

    private void InicializarRecursosGraficosSiNecesario()
    {
        // The background library acts as the flag for the whole load, so both libraries and every
        // bitmap are fetched once per Init cycle.
        if (m_pResLibFondos == null)
        {
            m_pResLibFondos = new CGraphicsResourceLibrary();
            m_pResLibCaras = new CGraphicsResourceLibrary();
            m_pResLibFondos.Init("DATA\\MENUS\\CONFIRMACION.GRL");
            m_pResLibCaras.Init("DATA\\INTERFAZ\\CARASSELECC.GRL");
            m_pBitmapFondo = m_pResLibFondos.GetBitmapByName("VEntanaPopUp");
            m_pBitmapYes = m_pResLibFondos.GetBitmapByName("PequeYes1");
            m_pBitmapYesPulsado = m_pResLibFondos.GetBitmapByName("PequeYes2");
            m_pBitmapNo = m_pResLibFondos.GetBitmapByName("PequeNo1");
            m_pBitmapNoPulsado = m_pResLibFondos.GetBitmapByName("PequeNo2");
            m_pBitmapCaraDerecha = m_pResLibCaras.GetBitmapByName(Misc.GetNombreCaraComandoPorBicho(m_pAliadoOrigen));
            m_pBitmapCaraIzquierda = m_pResLibCaras.GetBitmapByName(Misc.GetNombreCaraComandoPorBicho(m_pAliadoDestino));
            
            // Half sizes center the background on screen. With an 800x600 screen and a 400x200
            // background, the background sits at (200,200), jY is 400 and tercio is 133. Yes is
            // then centered on x=333 and No on x=466, with both bottoms at y=385.
            int w = (int) m_pBitmapFondo.GetWidth() / 2;
            int h = (int) m_pBitmapFondo.GetHeight() / 2;
            int hcd = (int) m_pBitmapCaraDerecha.GetHeight() / 2;
            int hci = (int) m_pBitmapCaraIzquierda.GetHeight() / 2;
            int tercio = (int) m_pBitmapFondo.GetWidth() / 3;
            
            m_iPosX_BitmapFondo = (int)(Globals.g_pPreferencias.GetSizeXModoVideoJuego() / 2 - w);
            m_iPosY_BitmapFondo = (int)(Globals.g_pPreferencias.GetSizeYModoVideoJuego() / 2 - h);
            int jY = (int)(m_iPosY_BitmapFondo + m_pBitmapFondo.GetHeight());
            m_iPosX_BitmapYes = (int)(m_iPosX_BitmapFondo + tercio - m_pBitmapYes.GetWidth() / 2);
            m_iPosY_BitmapYes = (int)(jY - MARGEN_INFERIOR - m_pBitmapYes.GetHeight());
            m_iPosX_BitmapNo = (int)(m_iPosX_BitmapFondo + tercio + tercio - m_pBitmapNo.GetWidth() / 2);
            m_iPosY_BitmapNo = (int)(jY - MARGEN_INFERIOR - m_pBitmapNo.GetHeight());
            // The origin ally's face sits MARGEN_LATERAL inside the left edge, the destination
            // ally's face near the right edge. Each face is centered vertically on the background.
            m_iPosX_BitmapCaraDerecha = m_iPosX_BitmapFondo + MARGEN_LATERAL;
            m_iPosY_BitmapCaraDerecha = m_iPosY_BitmapFondo + h - hcd;
            m_iPosX_BitmapCaraIzquierda = (int)(m_iPosX_BitmapFondo + m_pBitmapFondo.GetWidth() - MARGEN_LATERAL - m_pBitmapCaraDerecha.GetWidth());
            m_iPosY_BitmapCaraIzquierda = m_iPosY_BitmapFondo + h - hci;
        }
    }
    
    private void CalculaPulsacion(TEvInput pEv)
    {
        // Both flags are cleared on every call, so a release outside the buttons, or a move with
        // no active press, reports neither button.
        m_bBotonYesPulsado = m_bBotonNoPulsado = false;
        if (m_bPulsado)
        {           
            // The comparisons are strict, so a pointer exactly on a button's border pixel does not
            // count as inside it.
            if (pEv.Mouse.x > m_iPosX_BitmapYes && pEv.Mouse.x < m_iPosX_BitmapYes + m_pBitmapYes.GetWidth() && pEv.Mouse.y > m_iPosY_BitmapYes && pEv.Mouse.y < m_iPosY_BitmapYes + m_pBitmapYes.GetHeight())
            {
                m_bBotonYesPulsado = true;
            }
            if (pEv.Mouse.x > m_iPosX_BitmapNo && pEv.Mouse.x < m_iPosX_BitmapNo + m_pBitmapNo.GetWidth() && pEv.Mouse.y > m_iPosY_BitmapNo && pEv.Mouse.y < m_iPosY_BitmapNo + m_pBitmapNo.GetHeight())
            {
                m_bBotonNoPulsado = true;
            }
        }
    }
}
