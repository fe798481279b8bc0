/// <summary>
/// Models a node in a window tree. Each window keeps its children in a list ordered by weight,
/// sends mouse input to one active child found by hit-testing, and passes joystick input and
/// shortcuts down to its children. It can also hold one externally selected child. It tracks which
/// parts of a window's hideable rectangle stay uncovered: when a hiding window is inserted, moved
/// or removed, heavier siblings cut the lighter ones' visible rectangles into strips, and adjacent
/// strips are merged back. Parent, manager and active-child links are kept up to date by the
/// Notifica and SetVentanaActiva calls.
/// </summary>
public class V_CVentana
{

    /// <summary>
    /// Manager shared down the tree: copied from the parent on insertion or pushed by
    /// NotificaInsertadaEnGestor. EvRaton calls it without a null check, so a window that receives
    /// mouse events needs one set.
    /// </summary>
    protected V_CGestor m_pGestor;
    /// <summary>
    /// False from construction until Init; End only frees and resets while it is true, so a second
    /// End does nothing.
    /// </summary>
    protected bool m_bOk;

    protected int m_iPeso;                              // A mayor el peso, más adelante.
    protected string m_sTitulo;
    protected TRect m_rect;
    /// <summary>
    /// BorraVars sets it to -1; RespondesAShortCut compares incoming key codes against it for
    /// equality.
    /// </summary>
    protected int m_iKeyCodeShortCut;

    V_CVentana m_pPadre;                                // Padre de la ventana.
    /// <summary>
    /// Single iterator reused by Run, InsertaHija, BuscaVentanaHija and others. Each loop finishes
    /// with End, and a loop that can trigger another walk over the same window's children uses a
    /// local iterator instead.
    /// </summary>
    CLinkedListPtrIterator<V_CVentana> m_V_CVentana_Iter = new CLinkedListPtrIterator<V_CVentana>();

    CLinkedListIterator<TRect> m_TRect_Iter = new CLinkedListIterator<TRect>();
    /// <summary>
    /// Pieces of this window's hideable rectangle that no heavier sibling covers.
    /// ReCalculaSiTeOcultaAlgunaVentana rebuilds it, and the notification methods split and merge
    /// its pieces.
    /// </summary>
    public CLinkedList<TRect> m_ListaRectQueNoSeOcultan = new CLinkedList<TRect>();
    CLinkedListPtr<V_CVentana> m_ListaHijas;                // Hijas ordenadas por peso
    V_CVentana m_pVentanaActiva;                            // Activa, aquella que ha de recibir los eventos.
    V_CVentana m_pVentanaSeleccionadaExternamente;          // Para el modo consejero, cuando se selecciona una cosa es que esta seleccionada.
    int m_iPesoOriginal;
    protected TRespuestaConfirmacion m_RetConfimacion;

    TConfirmacion m_Confirmacion = new TConfirmacion();

    /// <summary>
    /// Calls End then BorraVars first, so re-initialising a live window releases its previous state
    /// and clears its parent, manager, active and selection links before the new weight, title and
    /// rectangle are stored.
    /// </summary>
    public virtual int Init(int iPeso, string pszTitulo, TRect pRect)
    {
        End();
        BorraVars();
        m_iPeso = iPeso;
        m_iPesoOriginal = iPeso;
        m_sTitulo = pszTitulo;
        m_rect.CopyFrom(pRect);
        m_bOk = true;
        return 0;
    }

    /// <summary>
    /// Both shorter overloads end in the three-argument Init with an empty title and TRect.Zero, so
    /// overriding that one covers all of them.
    /// </summary>
    public virtual int Init(int iPeso) => Init(iPeso, "");
    /// <summary>
    /// Creates the children list up front; m_bOk starts false, so the End inside the first Init is
    /// a no-op.
    /// </summary>
    public V_CVentana()
    {
        m_ListaHijas = new CLinkedListPtr<V_CVentana>();

        m_bOk = false;
    }

    public virtual int Init(int iPeso, string pszTitulo)
    {
        return Init(iPeso, pszTitulo, TRect.Zero);
    }
    public virtual void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    // -----.
    // Ok! |
    public bool IsOk() => m_bOk;
    // ----------'

    // ---------.
    // Draw     |
    public virtual void Draw(CRenderContext prc) { }
    // ----------'

    public virtual void DrawElementoSeleccion(CRenderContext prc,int OffX,int OffY,int SizeX,int SizeY) { }

    /// <summary>
    /// Runs every child in list order; this recurses, since each child's Run does the same for its
    /// own children.
    /// </summary>
    public virtual void Run()
    {

        // Ejecutamos las hijas.
        if (m_ListaHijas.Cuenta() != 0)
        {
            m_V_CVentana_Iter.Set(m_ListaHijas, true);
            while (!m_V_CVentana_Iter.IsAtEnd)
            {
                ((V_CVentana)(m_V_CVentana_Iter)).Run();
                m_V_CVentana_Iter++;
            }
            m_V_CVentana_Iter.End();
        }
    }

    public virtual void EvGanaCursor() { }
    /// <summary>
    /// Clearing the active child makes that child lose the cursor too, so the loss cascades down
    /// the chain of active windows.
    /// </summary>
    public virtual void EvPierdeCursor()
    {
        SetVentanaActiva(null);
    }

    public virtual bool EvTeclado(ModosAplicacionEventos.Val Modo,TEvInput pEv)
    {
        return false;
    }

    public virtual void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEv)
    {

        // While a child is selected externally, mouse events are ignored until the manager has
        // seen a mouse move; the next event then drops the selection and hit-tests normally.
        // Example: a selection is set and the flag is false; a MOUSEMOVE arrives, is skipped here,
        // and only sets the flag below; the event after it clears the selection.
        if ((m_pVentanaSeleccionadaExternamente != null && m_pGestor.HasRecibidoAlgunMouseMove()) || m_pVentanaSeleccionadaExternamente == null)
        {
            if (m_pVentanaSeleccionadaExternamente != null)
            {
                SeleccionaVentanaExternamente(null);
            }
            // Buscamos la válida, la que debe de recibir el evento
            V_CVentana pVentanaValidaRaton = BuscaVentanaHija(pEv.Mouse.x,pEv.Mouse.y);

            // ¿ Tiene que cambiar la ventana activa ?, o bien le ocurrió el evento
            // a la misma que tenía que recibir el evento, entonces se lo pasamos.
            if (pVentanaValidaRaton == m_pVentanaActiva)
            {
                if (m_pVentanaActiva != null)
                    m_pVentanaActiva.EvRaton(Modo,pEv);
            }
            else
            {
                // Switching gives the old child EvPierdeCursor and the new one EvGanaCursor first,
                // then the same event goes to the new child; a null hit leaves no receiver.
                SetVentanaActiva(pVentanaValidaRaton);
                if (m_pVentanaActiva != null)
                    m_pVentanaActiva.EvRaton(Modo,pEv);
            }
        }

        // Aprovechamos para notificar el primer evento de ratón.
        if (!m_pGestor.HasRecibidoAlgunMouseMove() && pEv.Tipo == TEvInput.TTipo.MOUSEMOVE)
            m_pGestor.NotificaHasRecibidoUnMouseMove();
    }

    /// <summary>
    /// Joystick input goes to every child in order, whatever its position or whether it is active.
    /// </summary>
    public virtual void EvJoystick(ModosAplicacionEventos.Val Modo, TEvInput pEv)
    {
        m_V_CVentana_Iter.Set(m_ListaHijas, true);
        while (!m_V_CVentana_Iter.IsAtEnd)
        {
            ((V_CVentana)(m_V_CVentana_Iter)).EvJoystick(Modo, pEv);
            m_V_CVentana_Iter++;
        }
    }

    public virtual void EvCapturaRatonPerdida() { }
    public virtual void EvCapturaTecladoPerdida() { }

    /// <summary>
    /// Hit-tests against m_rect; BuscaVentanaHija relies on this for each child.
    /// </summary>
    public virtual bool Contiene(int x, int y)
    {
        return GlobalMembers.RectContains(m_rect,x,y);
    }

    public virtual string GetToolTip(int UnnamedParameter, int UnnamedParameter2)
    {
        return null;
    }

    /// <summary>
    /// Returns a new TCosaInteresante with pArea and pBicho null, so the base window reports
    /// nothing under the cursor.
    /// </summary>
    public virtual TCosaInteresante GetCosaInteresanteBajoCursor(int x, int y)
    {
        TCosaInteresante Devolver = new TCosaInteresante();
        Devolver.pArea = null;
        Devolver.pBicho = null;
        return Devolver;
    }
    public virtual void GetTextoAyuda(ref string szCadena)
    {
        szCadena = "";
    }
    public int GetPeso() => m_iPeso;
    /// <summary>
    /// Asks the active child, which by default asks its own active child, so the chain ends in
    /// DEFECTO unless an override answers.
    /// </summary>
    public virtual CursorGrafico.Val GetCursorDeseado()
    {
        var Ret = CursorGrafico.Val.DEFECTO;
        if (m_pVentanaActiva != null)
            Ret = m_pVentanaActiva.GetCursorDeseado();

        return Ret;
    }

    public V_CVentana GetPadre() => m_pPadre;
    public TRect V_GetRect() => m_rect;
    public string GetTituloString() => m_sTitulo;
    /// <summary>
    /// Copies the new rectangle, then rebuilds this window's own visible pieces only if its
    /// hideable rectangle is valid; with an invalid one the previous list is kept. If this window
    /// hides area and has a parent, the parent then recalculates the children up to this window's
    /// weight.
    /// </summary>
    public virtual void V_SetRect(TRect pRect)
    {
        m_rect.CopyFrom(pRect                 );

        // Recalculamos si ocultamos alguna ventana, solo si el rectángulo que nos oculta es válido.
        TRect RectQueTeOcultan = new TRect();
        if (V_GetRectQueTeOcultan(ref RectQueTeOcultan))
        {
            if (IsRectValidoParaOcultar(RectQueTeOcultan))
                ReCalculaSiTeOcultaAlgunaVentana();
        }

        TRect RectQueOcultas = new TRect();
        if (V_GetRectOcultas(ref RectQueOcultas) && m_pPadre != null)
            m_pPadre.ParaLasVentanasConPesoMenorLLamaA_ReCalculaSiTeOcultaAlgunaVentana(this);
    }

    /// <summary>
    /// A null or empty argument leaves the title as an empty string, never null.
    /// </summary>
    public virtual void SetTitulo(string pszTitulo)
    {
        m_sTitulo = "";
        if (!string.IsNullOrEmpty(pszTitulo))
            m_sTitulo = pszTitulo;
    }
    public V_CGestor GetGestor() => m_pGestor;

    /// <summary>
    /// Walks the children from the head. Each child lighter than or equal to the new window, whose
    /// hideable rectangle intersects the new window's hiding rectangle, is told to cut that area
    /// out. The new window goes before the first heavier child, which ends the walk. Example: with
    /// weights 1, 3, 5, a new window of weight 3 lands between 3 and 5, after the equal one.
    /// </summary>
    public virtual int InsertaHija(V_CVentana pVentanaParam)
    {
        bool bInsertada = false;

        m_V_CVentana_Iter.Set(m_ListaHijas, true);
        while (!bInsertada && !m_V_CVentana_Iter.IsAtEnd)
        {
            V_CVentana pVentanaHija = (V_CVentana)m_V_CVentana_Iter;

            // Chequeo notificaciones y reorganiazciones de tamaños de ventanas.------.
            if (pVentanaHija.GetPeso() > pVentanaParam.GetPeso())
            {
                m_V_CVentana_Iter.InsAntes(pVentanaParam);
                bInsertada = true;
            }
            else
            {
                TRect RectQueTeOcultaElNuevo = new TRect();
                TRect RectQueTeOculta = new TRect();

                bool seOcultan = pVentanaHija.V_GetRectQueTeOcultan(ref RectQueTeOculta)
                   && pVentanaParam.V_GetRectOcultas(ref RectQueTeOcultaElNuevo)
                   && GlobalMembers.Intersect(RectQueTeOculta,RectQueTeOcultaElNuevo)
                   ;

                if (seOcultan)
                    pVentanaHija.NotificaSeHaInsertadoUnaVentanasQueTeOculta(RectQueTeOcultaElNuevo);
            }
            // ---------'

            m_V_CVentana_Iter++;
        }

        // The shared iterator is ended before NotificaInsertadaEnVentana, because the
        // recalculation there can reach this window's LLamaANotifica loop, which uses the same
        // iterator.
        m_V_CVentana_Iter.End();

        // No heavier child was found, which includes an empty list, so the new window goes last.
        if (!bInsertada)
            m_ListaHijas.InsUltimo(pVentanaParam);

        // Sets the child's parent and manager and builds the child's own visible pieces against
        // the heavier siblings now placed after it.
        pVentanaParam.NotificaInsertadaEnVentana(this);

        return 0;
    }

    /// <summary>
    /// Clears the active link first, so the child gets EvPierdeCursor while still attached. After
    /// removal the child is detached with a null parent, which also nulls its manager, and then the
    /// manager is told.
    /// </summary>
    public virtual void SacaHija(V_CVentana pVentana)
    {
        if (m_pVentanaActiva == pVentana)
        {
            SetVentanaActiva(null);
        }

        m_ListaHijas.Saca(pVentana);
        if (pVentana != null) pVentana.NotificaInsertadaEnVentana(null);

        if (m_pGestor != null)
            m_pGestor.NotificaVentanaSacada(pVentana);
    }

    /// <summary>
    /// Moves the child to the head of the list; its weight stays the same.
    /// </summary>
    public virtual void BringToTop(V_CVentana pVentanaHija)
    {
        m_ListaHijas.Saca(pVentanaHija);
        m_ListaHijas.InsPrimero(pVentanaHija);
    }
    public virtual void OnCommand(V_CVentana pVentanaNotificadora, uint nCommand, uint uParam) { }


    // Busca en las ventanas hija.
    public virtual V_CVentana BuscaVentanaHija(int x, int y)
    {

        V_CVentana pVentanaRet = null;

        // Iterates with the flag false, unlike the true used by InsertaHija and Run, and returns
        // the first child whose Contiene hits, or null.
        m_V_CVentana_Iter.Set(m_ListaHijas, false);

        while (pVentanaRet == null && !m_V_CVentana_Iter.IsAtEnd)
        {
            V_CVentana pVentana = (V_CVentana)m_V_CVentana_Iter;

            // Busca en las coordenadas actuales de la ventana.
            if (pVentana.Contiene(x, y))
                pVentanaRet = pVentana;

            m_V_CVentana_Iter++;
        }

        m_V_CVentana_Iter.End();
        return pVentanaRet;
    }

    public virtual bool EstaInsertadaVentanaHija(V_CVentana pVentanaHija) => m_ListaHijas.EstaInsertado(pVentanaHija);

    /// <summary>
    /// Re-hit-tests at the current mouse position without an event; skipped while a child is
    /// selected externally or when no position is available. A different hit switches the active
    /// child; otherwise the same active child is told the pointer may have moved.
    /// </summary>
    public void ActualizaPosibleCambioVentanaActiva()
    {
        if (m_pVentanaSeleccionadaExternamente == null)
        {
            int x = 0, y = 0;
            if (Globals.g_pGestorAplicacion.GetMousePos(ref x,ref y))
            {
                V_CVentana pVentanaValidaRaton = BuscaVentanaHija(x,y);

                // ¿ Tiene que cambiar la ventana activa ?, o bien le ocurrió el evento
                // a la misma que tenía que recibir el evento, entonces se lo pasamos.
                if (m_pVentanaActiva != pVentanaValidaRaton)
                    SetVentanaActiva(pVentanaValidaRaton);
                else if (m_pVentanaActiva != null)
                    m_pVentanaActiva.ActualizaPosibleCambioPosicionRaton();
            }
        }
    }

    /// <summary>
    /// Resets links and confirmation state and sets the shortcut to -1, without touching the
    /// children list or m_ListaRectQueNoSeOcultan.
    /// </summary>
    public void BorraVars()
    {
        m_pVentanaActiva = null;
        m_pGestor = null;
        m_pPadre = null;
        m_sTitulo = "";
        m_rect = TRect.Zero;
        m_iKeyCodeShortCut = -1;
        m_pVentanaSeleccionadaExternamente = null;
        m_iPesoOriginal = 0;
        m_Confirmacion.bEsperandoConfirmacion = false;
        m_Confirmacion.uParamsConfirmar = 0;
        m_Confirmacion.pszTexto = "";
        m_Confirmacion.pVentanaConfirmar = null;
        m_Confirmacion.uComandoConfirmar = 0;
        m_Confirmacion.uTipoConfirmacion = 0;
        m_Confirmacion.pVentanaOrigen = null;
        m_RetConfimacion = TRespuestaConfirmacion.RET_NULL;
    }
    public void LiberaVars()
    {
        m_sTitulo = "";
        m_ListaHijas.End();
    }

    public virtual void ProcesaShortCut(ModosAplicacionEventos.Val Modo) { }
    /// <summary>
    /// Checks this window first, then asks the children in order, depth-first, stopping at the
    /// first one that handles the key; returns whether any did.
    /// </summary>
    public bool RespondesAShortCut(ModosAplicacionEventos.Val Modo, int iKeyCodeShortCut)
    {
        bool bProcessed = false;

        if (m_iKeyCodeShortCut == iKeyCodeShortCut)
        {
            ProcesaShortCut(Modo);
            bProcessed = true;
        }
        else
        {
            m_V_CVentana_Iter.Set(m_ListaHijas, true);
            while (!m_V_CVentana_Iter.IsAtEnd && !bProcessed)
            {
                V_CVentana pVentanaHija = (V_CVentana)m_V_CVentana_Iter;
                bProcessed =  pVentanaHija.RespondesAShortCut(Modo, iKeyCodeShortCut);
                m_V_CVentana_Iter++;
            }
            m_V_CVentana_Iter.End();
        }

        return bProcessed;
    }

    /// <summary>
    /// Hides the graphic cursor while something is selected and shows it again when clearing, tells
    /// the previous selection it lost it, and clears the active child. The new window is only
    /// accepted if it is a direct child; otherwise the selection stays null.
    /// </summary>
    public void SeleccionaVentanaExternamente(V_CVentana pVentanaSeleccionar)
    {
        if (Globals.g_pGestorAplicacion != null)
        {
            if (pVentanaSeleccionar != null)
            {
                Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
            }
            else
            {
                Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);
            }
        }

        if (m_pVentanaSeleccionadaExternamente != null)
        {
            m_pVentanaSeleccionadaExternamente.DesSeleccionadaExternamente();
        }

        m_pVentanaSeleccionadaExternamente = null;
        SetVentanaActiva(null);
        if (pVentanaSeleccionar != null)
        {
            // Para saber que existe en esta ventana y no en otra más profunda.
            bool exists = false;

            m_V_CVentana_Iter.Set(m_ListaHijas, true);

            while (!m_V_CVentana_Iter.IsAtEnd && !exists)
            {
                // Si está insertada en esta ventana.
                if (((V_CVentana)m_V_CVentana_Iter) == pVentanaSeleccionar)
                    exists = true;

                m_V_CVentana_Iter++;
            }

            m_V_CVentana_Iter.End();

            if (exists)
            {
                pVentanaSeleccionar.SeleccionadaExternamente();
                m_pVentanaSeleccionadaExternamente = pVentanaSeleccionar;
            }
        }
    }

    public virtual void Ev_Pulsada() { }
    /// <summary>
    /// Goes one level only: the active child gets the press, or else the externally selected one;
    /// if neither is set nothing happens.
    /// </summary>
    public void PulsadaTeclaEjecucion()
    {
        if (m_pVentanaActiva != null)
            m_pVentanaActiva.Ev_Pulsada();
        else if (m_pVentanaSeleccionadaExternamente != null)
            m_pVentanaSeleccionadaExternamente.Ev_Pulsada();
    }




    public virtual void ActualizaPosibleCambioPosicionRaton() { }               // Cuando cambia la posición del ratón, aunque no entre por evento

    /// <summary>
    /// Base windows hide nothing and have nothing hideable; a subclass takes part in occlusion by
    /// filling the rectangle and returning true.
    /// </summary>
    public virtual bool V_GetRectOcultas(ref TRect UnnamedParameter)
    {
        return false;
    }
    public virtual bool V_GetRectQueTeOcultan(ref TRect UnnamedParameter)
    {
        return false;
    }
    /// <summary>
    /// On leaving an old parent, a window that hides area makes the old parent recalculate the
    /// children up to its weight; when called from SacaHija, this window is already out of that
    /// list. Then parent and manager are taken from the new parent, and a hideable window rebuilds
    /// its own visible pieces.
    /// </summary>
    public virtual void NotificaInsertadaEnVentana(V_CVentana pVentanaPadre)
    {
        // Comunica a quien te oculta que ya no lo haces, esto es del padre al que dejas, el pasado
        if (m_pPadre != null)
        {
            TRect RectQueOcultas = new TRect();
            if (V_GetRectOcultas(ref RectQueOcultas) && m_pPadre != null)
                m_pPadre.ParaLasVentanasConPesoMenorLLamaA_ReCalculaSiTeOcultaAlgunaVentana(this);
        }

        m_pPadre = pVentanaPadre;
        if (pVentanaPadre != null)
            m_pGestor = pVentanaPadre.m_pGestor;
        else
            m_pGestor = null;
        // Si ocultamos a algún otro, para que se enteren
        if (pVentanaPadre != null)
        {
            TRect RectQueOcultan = new TRect();
            if (V_GetRectQueTeOcultan(ref RectQueOcultan))
                ReCalculaSiTeOcultaAlgunaVentana();
        }
    }

    /// <summary>
    /// Each visible piece that intersects Rect1 is replaced by its uncovered strips from
    /// ReCalculaSiSeOcultan, and untouched pieces stay. The strips are collected first because
    /// InsertaRectanguloQueTeOculta resets m_TRect_Iter.
    /// </summary>
    public void NotificaSeHaInsertadoUnaVentanasQueTeOculta(TRect Rect1)
    {
        CLinkedList<TRect> ListaNueva = new CLinkedList<TRect>();

        m_TRect_Iter.Set(m_ListaRectQueNoSeOcultan, true);

        while (!m_TRect_Iter.IsAtEnd)
        {
            TRect pRect = (TRect)m_TRect_Iter;

            // Si he de recalcular.
            if (ReCalculaSiSeOcultan(pRect,Rect1,ListaNueva))
            {
                m_TRect_Iter.BorraAct();
            }
            else
                m_TRect_Iter++;
            
        }
        m_TRect_Iter.End();
        
        // No se recalcula inmediatamente porque estamos iterando y
        // alteraríamos todo, hay que hacerlo al finalizar la iteración.
        CLinkedListIterator<TRect> ListaNueva_Iter = new CLinkedListIterator<TRect>();
        ListaNueva_Iter.Set(ListaNueva, true);
        while (!ListaNueva_Iter.IsAtEnd)
        {
            TRect pRect = (TRect)ListaNueva_Iter;
            InsertaRectanguloQueTeOculta(pRect);
            ListaNueva_Iter++;
        }
        ListaNueva_Iter.End();
    }
    /// <summary>
    /// Clears every piece; then, if the hideable rectangle is valid, starts again from it whole and
    /// has the parent cut away each later sibling that overlaps it.
    /// </summary>
    public void ReCalculaSiTeOcultaAlgunaVentana()
    {
        // Mirar si oculta

        // El camino que he encontrado es eliminar los rectángulos que ahora mismo me ocultan (en m_ListaRectQueNoSeOcultan)
        TRect RectQueTeOcultan = new TRect();
        if (V_GetRectQueTeOcultan(ref RectQueTeOcultan))
        {

            m_TRect_Iter.Set(m_ListaRectQueNoSeOcultan, true);
     
            while (!m_TRect_Iter.IsAtEnd)
            {
                // BorraAct is the only step in this loop, so each removal moves the iterator on
                // until the list is empty.
                m_TRect_Iter.BorraAct();
            }
            m_TRect_Iter.End();

            if (IsRectValidoParaOcultar(RectQueTeOcultan))
            {
                m_ListaRectQueNoSeOcultan.Inserta(RectQueTeOcultan);

                // Luego pido a las hermanas con mayor peso que me notifiquen si me ocultan.
                if (m_pPadre != null)
                    m_pPadre.LLamaANotificaSeHaInsertadoUnaVentanasQueTeOcultaParaLasVentanasConMayorPeso(this);
            }
        }
    }
    /// <summary>
    /// Returns whether the two rectangles intersect and, if so, adds up to four strips of Rect0
    /// that Rect1 leaves uncovered: full-height left and right strips, then top and bottom strips
    /// over the shared columns. w0 holds Rect0's height. Example: Rect0 (0,0,100,100) and Rect1
    /// (20,30,50,40) give left (0,0,20,100), right (70,0,30,100), top (20,0,50,30) and bottom
    /// (20,70,50,30).
    /// </summary>
    public bool ReCalculaSiSeOcultan(TRect Rect0, TRect Rect1, CLinkedList<TRect> pListaRectQueNoSeOcultan)
    {
        var bIntersected = GlobalMembers.Intersect(Rect0,Rect1);
        if (bIntersected)
        {
            int x0 = Rect0.x;
            int y0 = Rect0.y;
            int w0 = Rect0.h;
            int x0_w0 = Rect0.x + Rect0.w;
            int y0_h0 = Rect0.y + Rect0.h;

            int x1 = Rect1.x;
            int y1 = Rect1.y;
            int x1_w1 = Rect1.x + Rect1.w;
            int y1_h1 = Rect1.y + Rect1.h;

            if (x1 > x0)
            {
                TRect RectIzquierda = new TRect();
                GlobalMembers.SetRect(ref RectIzquierda, x0, y0, x1 - x0, w0);
                pListaRectQueNoSeOcultan.Inserta(RectIzquierda);
            }

            // This and x0MenosX1_2 both hold the larger left edge, where the overlap starts.
            int x0Plusx1one = x1 > x0 ? x1 : x0;

            if (x1_w1 < x0_w0)
            {
                TRect RectDerecha = new TRect();
                GlobalMembers.SetRect(ref RectDerecha, x1_w1, y0, x0_w0 - x1_w1, w0);
                pListaRectQueNoSeOcultan.Inserta(RectDerecha);
            }

            int x0MenosX1_2 = x1 < x0 ? x0 : x1;

            // Overlap width: the smaller right edge minus the larger left edge, 70 - 20 = 50 in
            // the example.
            int w0SinLaSumaX1_W1_EstoLoPongoAQueNoEsaTanterciado = ((x1_w1 < x0_w0 ? x1_w1 : x0_w0) - x0MenosX1_2);

            if (y1 > y0)
            {
                TRect RectArriba = new TRect();
                GlobalMembers.SetRect(ref RectArriba, x0Plusx1one, y0, w0SinLaSumaX1_W1_EstoLoPongoAQueNoEsaTanterciado, y1 - y0);
                pListaRectQueNoSeOcultan.Inserta(RectArriba);
            }

            if (y1_h1 < y0_h0)
            {
                TRect RectAbajo = new TRect();
                GlobalMembers.SetRect(ref RectAbajo, x0Plusx1one, y1_h1, w0SinLaSumaX1_W1_EstoLoPongoAQueNoEsaTanterciado, y0_h0 - y1_h1);
                pListaRectQueNoSeOcultan.Inserta(RectAbajo);
            }
        }
        return bIntersected;
    }
    /// <summary>
    /// Needs a non-negative origin and a positive size; e.g. (0,0,10,10) passes, while (-1,0,10,10)
    /// or (0,0,0,10) fails.
    /// </summary>
    public bool IsRectValidoParaOcultar(TRect Rect) =>  Rect.x >= 0 && Rect.w > 0 && Rect.y >= 0 && Rect.h > 0;

    /// <summary>
    /// Skips the children up to and including the hidden window, then cuts its pieces by every
    /// later sibling whose hiding rectangle overlaps its hideable one.
    /// </summary>
    public void LLamaANotificaSeHaInsertadoUnaVentanasQueTeOcultaParaLasVentanasConMayorPeso(V_CVentana pVentanaOcultada)
    {
        bool fin = false;
        m_V_CVentana_Iter.Set(m_ListaHijas, true);
        while (!m_V_CVentana_Iter.IsAtEnd)
        {
            V_CVentana pVentana = (V_CVentana)m_V_CVentana_Iter;

            if (fin)
            {
                TRect RectQueOcultan = new TRect();
                TRect RectQueOculta = new TRect();

                bool seOcultan = pVentanaOcultada.V_GetRectQueTeOcultan(ref RectQueOculta)
                                 && pVentana.V_GetRectOcultas(ref RectQueOcultan) &&
                                 GlobalMembers.Intersect(RectQueOculta, RectQueOcultan);

                if (seOcultan)
                    pVentanaOcultada.NotificaSeHaInsertadoUnaVentanasQueTeOculta(RectQueOcultan);
            }

            if (pVentanaOcultada == pVentana)
                fin = true;

            m_V_CVentana_Iter++;
        }
        m_V_CVentana_Iter.End();
    }
    
    /// <summary>
    /// Walks the children from the head while their weight does not exceed the hider's, rebuilding
    /// the visible pieces of each hideable one, the hider itself included. It uses a local iterator
    /// because each rebuild calls LLamaANotifica on this same window, which reuses
    /// m_V_CVentana_Iter.
    /// </summary>
    public void ParaLasVentanasConPesoMenorLLamaA_ReCalculaSiTeOcultaAlgunaVentana(V_CVentana pVentanaQueOculta)
    {
        bool fin = false;
        CLinkedListPtrIterator<V_CVentana> Hijas_Iter = new CLinkedListPtrIterator<V_CVentana>();
        Hijas_Iter.Set(m_ListaHijas, true);
        while (!fin && !Hijas_Iter.IsAtEnd)
        {
            V_CVentana pVentana = (V_CVentana)Hijas_Iter;

            if (pVentana.GetPeso() > pVentanaQueOculta.GetPeso())
                fin = true;
            else
            {

                TRect pQueOculta = new TRect();

                if (pVentana.V_GetRectQueTeOcultan(ref pQueOculta))
                    pVentana.ReCalculaSiTeOcultaAlgunaVentana();
            }

            Hijas_Iter++;
        }
        Hijas_Iter.End();
    }
    /// <summary>
    /// Merges Rect1 with at most one existing piece that shares a full edge, replacing that piece
    /// with the union; with no match Rect1 is added as it is.
    /// </summary>
    public void InsertaRectanguloQueTeOculta(TRect Rect1)
    {
        TRect RectUnion = new TRect();

        bool bPuedenUnir = false;

        m_TRect_Iter.Set(m_ListaRectQueNoSeOcultan, true);

        while (!m_TRect_Iter.IsAtEnd && !bPuedenUnir)
        {
            TRect pRect = (TRect)m_TRect_Iter;
                
            if (CalculaSiPuedenUnir(pRect,Rect1, ref RectUnion))
            {
                m_TRect_Iter.BorraAct();
                bPuedenUnir = true;
            }
            else
                m_TRect_Iter++;
        }
        m_TRect_Iter.End();

        if (!bPuedenUnir)
            m_ListaRectQueNoSeOcultan.Inserta(Rect1);
        else
            m_ListaRectQueNoSeOcultan.Inserta(RectUnion);
    }
    /// <summary>
    /// Rectangles join only when they touch along an entire edge with the same span. Example:
    /// (0,0,20,100) and (20,0,30,100) meet at x 20 with equal y and height, giving (0,0,50,100). If
    /// several checks match, later ones overwrite RectUnion.
    /// </summary>
    public bool CalculaSiPuedenUnir(TRect Rect0, TRect Rect1, ref TRect RectUnion)
    {
        bool bPuedenUnir = false;

        int x0 = Rect0.x;
        int y0 = Rect0.y;
        int w0 = Rect0.w;
        int h0 = Rect0.h;
        int x0_w0 = Rect0.x + Rect0.w;
        int y0_h0 = Rect0.y + Rect0.h;

        int x1 = Rect1.x;
        int y1 = Rect1.y;
        int w1 = Rect1.w;
        int h1 = Rect1.h;
        int x1_w1 = Rect1.x + Rect1.w;
        int y1_h1 = Rect1.y + Rect1.h;

        // Derecha, unimos
        if ((x0_w0 == x1) && (y0 == y1) && (h0 == h1))
            { GlobalMembers.SetRect(ref RectUnion, x0, y0, (w0 + w1), h0); bPuedenUnir = true;}
        // Izquierda, unimos
        if ((x1_w1 == x0) && (y0 == y1) && (h0 == h1))
            { GlobalMembers.SetRect(ref RectUnion, x1, y1, (w0 + w1), h1); bPuedenUnir = true;}
        // Abajo, unimos
        if ((y1_h1 == y0) && (x0 == x1) && (w0 == w1))
            { GlobalMembers.SetRect(ref RectUnion, x1, y1, w1, (h0 + h1)); bPuedenUnir = true;}
        // Arriba, unimos
        if ((y0_h0 == y1) && (x0 == x1) && (w0 == w1))
            { GlobalMembers.SetRect(ref RectUnion, x0, y0, w0, (h0 + h1)); bPuedenUnir = true;}

        return bPuedenUnir;
    }
    public void DrawListaRectangulosQueNoSeOcultan(CRenderContext prc)
    {
    }
    public V_CVentana GetVentanaSeleccionadaExternamente() => m_pVentanaSeleccionadaExternamente;

    /// <summary>Return the active window.</summary>
    /// <returns>V_CVentana that represents the active window or null if there's no active window.</returns>
    public V_CVentana GetVentanaActiva() => m_pVentanaActiva;

    /// <summary>
    /// Adds the window's own top-left corner; e.g. (10,5) in a window at (100,50) becomes (110,55).
    /// PantallaAVentana subtracts the same origin.
    /// </summary>
    public TVectorI2 VentanaAPantalla(TVectorI2 v2CoordVentana)
    {
        TVectorI2 Ret = new TVectorI2();
        GlobalMembers.AddVector(ref Ret, v2CoordVentana, GetOrigenVentana());
        return Ret;
    }

    public TVectorI2 PantallaAVentana(TVectorI2 v2CoordPantalla)
    {
        TVectorI2 Ret = new TVectorI2();
        GlobalMembers.SubVector(ref Ret, v2CoordPantalla, GetOrigenVentana());
        return Ret;
    }

    protected virtual void SeleccionadaExternamente() { }
    protected virtual void DesSeleccionadaExternamente() { }

    protected TVectorI2 GetOrigenVentana()
    {
        TRect Rect = V_GetRect();

        return new TVectorI2(Rect.x, Rect.y);
    }
    /// <summary>
    /// Initialises pDest from pAbs with this window's rectangle, and writes into pvOffset how far
    /// the requested origin lies from the rectangle pDest reports.
    /// </summary>
    protected void InitLocalRC(CRenderContext pDest, CRenderContext pAbs,TVectorI2 pvOffset)
    {
        TRect InRect = V_GetRect();
        pDest.Init(pAbs, InRect);
        TRect OutRect = pDest.GetRect();
        pvOffset.x = InRect.x - OutRect.x;
        pvOffset.y = InRect.y - OutRect.y;
    }


    /// <summary>
    /// Sets the manager on this window and, recursively, on its whole subtree.
    /// </summary>
    public void NotificaInsertadaEnGestor(V_CGestor pg)
    {
        m_pGestor = pg;

        m_V_CVentana_Iter.Set(m_ListaHijas, true);
        while (!m_V_CVentana_Iter.IsAtEnd)
        {
            ((V_CVentana)m_V_CVentana_Iter).NotificaInsertadaEnGestor(pg);
            m_V_CVentana_Iter++;
        }
        m_V_CVentana_Iter.End();
    }
    /// <summary>
    /// Does nothing when the window is already active; otherwise the old one loses the cursor
    /// before the new one gains it.
    /// </summary>
    void SetVentanaActiva(V_CVentana pVentana)
    {
        // Si al final es diferente la nueva ventana activa, de que aviso.
        if (pVentana != m_pVentanaActiva)
        {
            if (m_pVentanaActiva != null)
                m_pVentanaActiva.EvPierdeCursor();

            m_pVentanaActiva = pVentana;

            if (m_pVentanaActiva != null)
                m_pVentanaActiva.EvGanaCursor();
        }
    }
}
