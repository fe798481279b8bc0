/*
 * Manages a table of six world-view windows and an optional dramatic window: which ones are
 * attached to the root window, where they sit on screen, and which one is selected for input. Init
 * builds the cursor, the windows and the dramatic-window manager, then applies the single-window
 * format and selects window 0. SetFormatoEscritorio sorts the table by selection age and lays out
 * the first N windows from per-format configuration lists. Run is the per-tick entry that turns
 * keys, mouse edges, wheel and pad input into scroll, rotation and zoom on the selected window.
 * Serialise calls miSav to reattach and reselect the windows after a load.
 */
using System;

public class CGestorVentanasVisor
{
    /// <summary>
    /// Format constants index sListaConfiguracionVentanas and are stored in m_iFormatoActual. The
    /// count word in each name matches the number of entries
    /// InicializaListaConfiguacionVentanasVisoresMundo inserts for that format, and the trailing
    /// digit tells apart layouts with the same count.
    /// </summary>
    public const int FORMATO_UNO_0 = 0;

    public const int FORMATO_DOS_0			 = 1;
    public const int FORMATO_DOS_1			 = 2;

    public const int FORMATO_TRES_0			 = 3;
    public const int FORMATO_TRES_1			 = 4;
    public const int FORMATO_TRES_2			 = 5;

    public const int FORMATO_CUATRO_0	= 6;
    public const int FORMATO_CUATRO_1	= 7;

    public const int FORMATO_CINCO_0	= 8;

    public const int FORMATO_SEIS_0	= 9;

    //Este formato esta especialmente creado para el mapa
    public const int FORMATO_LIBRE = 10;

    /// <summary>
    /// Returns the same window as GetVisorMundoSeleccionado; it is null until Init or a load
    /// selects window 0.
    /// </summary>
    public CVentanaVisorMundo GetpVisorMundoSeleccionado()
    {
        return m_pVisorMundoSeleccionado;
    }

    /// <summary>
    /// Raw angle steps that Run uses for keyboard camera rotation. The raw value doubles from the
    /// slow step (128&lt;&lt;18) to the normal one (128&lt;&lt;19) to the fast one (128&lt;&lt;20),
    /// so the fast key turns twice as far per Run and the slow key half as far as normal.
    /// </summary>
    private static readonly TAngulo c_ANG_APROX5 = TAngulo.MakeAnguloRaw(128u << 19);
    private static readonly TAngulo c_ANG_APROX10 = TAngulo.MakeAnguloRaw(128u << 20);
    private static readonly TAngulo c_ANG_APROX2_5 = TAngulo.MakeAnguloRaw(128u << 18);
    /// <summary>
    /// One past the last format. ReColocaLosVisores ignores any format at or above it, and the
    /// configuration list array is sized with it.
    /// </summary>
    public const int FORMATO_ULTIMO = 11;

    public const int MAXCONFIGURACIONES = FORMATO_ULTIMO;      // Numero maximo de configuraciones de ventanas
    /// <summary>
    /// Size of m_TablaVisor. Most loops over the table run to this bound whatever the current
    /// format is, so every entry is expected to be non-null once Init or a load has run.
    /// </summary>
    public const int MAXVENTANAS			= 6;      // (O sea, 6 ventanas... no 7 ni 5, exactamente 6) /

    /// <summary>
    /// Per-tick scroll amounts, chosen in Run by the speed modifier keys before the user
    /// ScrollSpeed scaling is applied.
    /// </summary>
    public const float SCROLL_NORMAL = 12f;
    public const float SCROLL_RAPIDO = 16f;
    public const float SCROLL_LENTO = 4f;
    /// <summary>
    /// Zoom-in multiplies the current zoom by these factors and zoom-out divides by them. For
    /// example, with ZOOM_NORMAL a zoom of 2.0 becomes 2.1, or about 1.905.
    /// </summary>
    public const float ZOOM_NORMAL = 1.05f;
    public const float ZOOM_RAPIDO = 1.085f;
    public const float ZOOM_LENTO = 1.015f;
    /// <summary>
    /// Frame style passed to SetMarcoVentana for the dramatic window and for layouts with more than
    /// one window. A lone tiled window and the free-format window get 0, which means no frame.
    /// </summary>
    public const int MARCOPORDEFECTO = 2;

    /// <summary>
    /// Number of leading entries of m_TablaVisor that the current format attaches to the root
    /// window; entries at or beyond it are detached.
    /// </summary>
    private int					m_iNumVentanasFormatoActual;
    /// <summary>
    /// Order matters here: layouts place windows by index, and SetFormatoEscritorio may re-sort the
    /// table so the most recently selected windows take the visible slots.
    /// </summary>
    private CVentanaVisorMundo[] m_TablaVisor= new CVentanaVisorMundo[MAXVENTANAS];
    /// <summary>
    /// Window that receives scroll, zoom, camera and centering commands. A click on the dramatic
    /// window does not make it the selected one (see NotificaEventoInputFromVentanaVisor).
    /// </summary>
    private CVentanaVisorMundo	m_pVisorMundoSeleccionado;
    /// <summary>
    /// Created on first use by ActivaVentanaDramatica and set back to null by
    /// DesActivaVentanaDramatica.
    /// </summary>
    private CVentanaVisorMundo	m_pVisorMundoDramatica;

    private int							m_iFormatoActual;

    private TDescPosicionCursor m_DescripcionPosicionCursor= new TDescPosicionCursor();
    private CCursorMundo		m_pCursorMundo;

    /// <summary>
    /// True between ActivaVentanaDramatica and DesActivaVentanaDramatica. It gates
    /// CambiaConfiguracionVentanaDramatica, the second sound listener, and reattaching the window
    /// after a load.
    /// </summary>
    private bool						m_bVentanaDramaticaVisible;

    private int							m_iEscenarioDescripcionPosicionCursor;
    private int							m_iMargenLeft;
    private int							m_iMargenRight;
    private int							m_iMargenUp;
    private int							m_iMargenDown;
    private bool						m_bInterfazXFlip;

    private TTipoVisualizacion	m_TipoVisualizacionScenery;
    private TTipoVisualizacion	m_TipoVisualizacionVisual;

    private bool						m_bForceDrawAlways;

    private bool						m_bScrollZoom1SoloEnteros;
    /// <summary>
    /// Edge scrolling in Run needs this preference flag set and the external-disable flag clear.
    /// Keeping two flags lets ActivaDesactivaScrollEnMargenes suspend edge scrolling without losing
    /// the preference.
    /// </summary>
    private bool						m_bScrollEnMargenes;
    private bool						m_bScrollEnMargenesDesactivadoExternamente;

    /// <summary>
    /// Set by SetCambioQuateno and consumed once by Run through EjecutarCambiosQuateno.
    /// </summary>
    private bool						m_bHayCambiosQuateno;

    private CGestorVentanaDramatica		m_pGestorVD;



    /// <summary>
    /// Iterator reused by RellenaTablaUnEscenario; each use starts with Init and finishes with End.
    /// </summary>
    private CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional> m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter = new CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional>();


    /// <summary>
    /// True after a successful Init, or after a load whose saved flag was true. End and the methods
    /// that check IsOk depend on it.
    /// </summary>
    private bool						m_bOk;

    /// <summary>
    /// A new manager is not usable until Init has run, because m_TablaVisor still holds null slots.
    /// </summary>
    public CGestorVentanasVisor()
    {
        m_bOk= false;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. End and BorraVars run first and discard any previous
    /// state, so calling Init again rebuilds everything. On failure, LiberaVars drops the partly
    /// built objects and m_bOk stays false.
    /// </summary>
    public    int Init(  TPosicionInicialVisores pPosInicialVisor)
    {
        int iOut= 0;
        End();
        BorraVars();

        // Edge scrolling starts from the global parameters; Serialise overwrites this value when a
        // game is loaded.
        m_bScrollEnMargenes = Globals.g_pParametrosGlobales.GetScrollEnMargenes();

        m_pCursorMundo= new CCursorMundo();
        if(m_pCursorMundo != null)
        {
            if(m_pCursorMundo.Init()==0)
            {
                // The loop stops at the first window whose Init fails. Each window's selection age
                // starts equal to its index, so window 0 counts as the most recent. Because the
                // ages are 0..5 in table order, the age sort done later by SetFormatoEscritorio
                // leaves the table unchanged.
                for(int i= 0; i < MAXVENTANAS && iOut == 0; i++)
                {

                    m_TablaVisor[i]= new CVentanaVisorMundo();
                    if(m_TablaVisor[i] != null)
                    {
                        int iALN = m_TablaVisor[i].Init(this, 100, "VISOR MUNDO", pPosInicialVisor, false);
                        if(iALN == 0)
                        {
                            m_TablaVisor[i].SetNumAntiguedadSeleccionado(i);
                            // Windows 1 to 5 are explicitly set as not disabled; window 0 keeps
                            // the state its Init gave it.
                            if(i>0)
                            {
                                m_TablaVisor[i].SetDeshabilitada(false);
                            }
                        }
                        else
                        {
                            iOut= 1;
                        }
                    }
                }
            }
            else
            {
                iOut= 1;
            }
        }
        else
        {
            iOut= 1;
        }
        if(iOut==0)
        {
            m_pGestorVD= new CGestorVentanaDramatica();
            // A return of 1 from the dramatic-window manager's Init counts as failure, just as a
            // failed window Init does.
            if(m_pGestorVD == null || m_pGestorVD.Init()==1)
            {
                iOut= 1;
            }
        }

        if(iOut ==0)
        {
            m_bOk= true;
            SetFormatoEscritorio(FORMATO_UNO_0);				// Formato por defecto
            // Selecting window 0 changes no ages: its age is already 0, so no other window has a
            // lower age that would be incremented.
            SetVisorSeleccinado(m_TablaVisor[0]);							// Ventana seleccionada por defecto
            SetInterfazXFlip(false);
        }
        else
        {
            LiberaVars();
        }
        return iOut;
    }

    /// <summary>
    /// Does nothing unless Init succeeded, so a call before Init or a repeated call leaves the
    /// state alone.
    /// </summary>
    public virtual void End()
    {
        if(m_bOk)
        {
            LiberaVars();
            m_bOk= false;
        }
    }

    /// <summary>
    /// Within the same scenario, the selected window recenters only when the creature's point is
    /// outside the view; in another scenario it switches to that scenario at the point. A creature
    /// with a collision volume is aimed 25 units higher, so z 10 becomes z 35. With no creature or
    /// no selected window, nothing happens.
    /// </summary>
    public void CentraEnBicho(CBicho ptrBicho)
    {
        if(ptrBicho!= null && m_pVisorMundoSeleccionado!= null)
        {
            const float OFFSET_BICHO_COLISIONA= 25;
            TVector3 vPos = ptrBicho.GetPos();
            if(ptrBicho.GetVolColision() != null)
            {
                // Como es 3D separo un poco del suelo para ver mejor el bicho
                vPos.z+= OFFSET_BICHO_COLISIONA;
            }

            if(m_pVisorMundoSeleccionado.GetEscenario()== ptrBicho.m_nEscenario)
            {
                if(!m_pVisorMundoSeleccionado.Contains(vPos))
                {
                    m_pVisorMundoSeleccionado.CentrarEnMundo(vPos);
                }
            }
            else
            {
                m_pVisorMundoSeleccionado.SetEscenario(ptrBicho.m_nEscenario, vPos);
            }
        }
    }

    /// <summary>
    /// Forwards to CentraEnMundo and keeps its default inclination.
    /// </summary>
    public void CentrarEnMundoPorAngulo(TVector3 vOffset, int iEscenario, float fAngulo)
    {
        CentraEnMundo(vOffset, iEscenario, fAngulo);
    }

    public void CentrarEnMundo(TVector3 vOffset)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.CentrarEnMundo(vOffset);
        }
    }

    /// <summary>
    /// Recenters when the selected window already shows iEscenarioParam; otherwise it changes
    /// scenario at vOffset. A caller needs one call either way.
    /// </summary>
    public void CentrarEnMundo_Y_Escenario(TVector3 vOffset, int iEscenarioParam)
    {	
        if(m_pVisorMundoSeleccionado!= null)
        {
            if(m_pVisorMundoSeleccionado.GetEscenario()== iEscenarioParam)
            {
                    m_pVisorMundoSeleccionado.CentrarEnMundo(vOffset);
            }
            else
            {
                m_pVisorMundoSeleccionado.SetEscenario(iEscenarioParam, vOffset);
            }
        }
    }


    /// <summary>
    /// Every table slot is reset, including windows the current format does not show.
    /// </summary>
    public void ResetPuntosDeVistaTodosVisores()
    {
        for (uint i = 0; i < MAXVENTANAS; i++)
            m_TablaVisor[i].EliminaUltimasPosicionesEnEscenarios();
    }

    /// <summary>
    /// Uses the same lift and rules as CentraEnBicho. The view moves in the same scenario only when
    /// the raised position is not contained, and a different scenario always causes a switch.
    /// </summary>
    public void CentraEnBichoSoloSiNoEstaVisible(CBicho ptrBicho)
    {
        if(ptrBicho != null && m_pVisorMundoSeleccionado != null)
        {
            const float OFFSET_BICHO_COLISIONA= 25;
            TVector3 vPos =  ptrBicho.GetPos();
            if(ptrBicho.GetVolColision() != null)
            {
                // Como es 3D separo un poco del suelo para ver mejor el bicho
                vPos.z+= OFFSET_BICHO_COLISIONA;
            }

            if(m_pVisorMundoSeleccionado.GetEscenario()== ptrBicho.m_nEscenario)
            {
                if(!m_pVisorMundoSeleccionado.Contains(vPos))
                {
                    m_pVisorMundoSeleccionado.CentrarEnMundo(vPos);
                }
            }
            else
            {
                m_pVisorMundoSeleccionado.SetEscenario(ptrBicho.m_nEscenario, vPos);
            }
        }
    }
    /// <summary>
    /// Picks the scenario camera nearest fAngulo, or -1 when the scenario has no description. That
    /// camera, the position, the inclination and the angle go to the selected window's
    /// SetEscenario; the float.MaxValue default inclination is passed on unchanged.
    /// </summary>
    public void CentraEnMundo(TVector3 vOffset, int iEscenario, float fAngulo, float fInclinacion= float.MaxValue)
    {
        if( m_pVisorMundoSeleccionado != null)
        {
            int iNumCamara= -1;
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(iEscenario);
            if(pDescEscenario!=null)
            {
                iNumCamara= pDescEscenario.GetCamaraMasCercana(fAngulo);
            }

            m_pVisorMundoSeleccionado.SetEscenario(iEscenario, vOffset, iNumCamara, fInclinacion, fAngulo);
        }
    }

    /// <summary>
    /// Centers first, then starts a progressive zoom from fZoomIni to fZoomFin on the selected
    /// window with an empty rectangle and no rotation lock.
    /// </summary>
    public void CentraEnMundoConZoomProgresivoYBloqueoDeVisor(TVector3 vOffset, int iEscenario, float fAngulo, float fZoomIni, float fZoomFin, float fInclinacion= float.MaxValue)
    {
        CentraEnMundo(vOffset, iEscenario, fAngulo, fInclinacion);
        TRect RectVacio = new TRect{x= 0, y=0, w=0, h=0};
        m_pVisorMundoSeleccionado.HazZoomProgresivoConBloqueoFinal(fZoomIni, fZoomFin, RectVacio, CVentanaVisorMundo.TBloqueoGiro.BLGIRO_NULO);
    }

    /// <summary>
    /// The selected window carries out the whole move from vOffsetOrigen to vOffset; with no
    /// selection the call is ignored.
    /// </summary>
    public void CentraEnMundoProgresivamente(TVector3 vOffsetOrigen, TVector3 vOffset, int iEscenario, float fAngulo, float fInclinacion = float.MaxValue, float fZoom = 1.0f)
    {
        if( m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CentraEnMundoProgresivamente(vOffsetOrigen, vOffset, iEscenario, fAngulo, fInclinacion, fZoom);
        }
    }

    public void CentraEnMundoProgresivamenteYRotaAAngulo(TVector3 vOffsetOrigen, TVector3 vOffset, int iEscenario, float fAngulo, float fAngDest, float fInclinacion = float.MaxValue, float fZoom = 1.0f)
    {
        if( m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CentraEnMundoProgresivamenteYRotaAAngulo(vOffsetOrigen, vOffset, iEscenario, fAngulo, fAngDest, fInclinacion, fZoom);
        }
    }


    public void CentraEnCoordenadasDeMapa(TVector2 pPosMapa)
    {
        if( m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CentraEnCoordenadasDeMapa(pPosMapa);
        }
    }

    /// <summary>
    /// The mask goes to a single window: the selected one here, and the dramatic one in the next
    /// method.
    /// </summary>
    public void SetTipoMascaraVisor(TipoMascaraVisor Tipo)
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.SetTipoMascaraVisor(Tipo);
        }
    }
    public void SetTipoMascaraVisorVentanaDramatica(TipoMascaraVisor Tipo)
    {
        if(m_pVisorMundoDramatica != null)
        {
            m_pVisorMundoDramatica.SetTipoMascaraVisor(Tipo);
        }
    }
    /// <summary>
    /// Multiplies the current zoom by fVal and marks the window as manually modified, so
    /// PosicionaVisoresEnMosaico stops realigning it. For example, 2.0 with ZOOM_RAPIDO becomes
    /// 2.17.
    /// </summary>
    public void SetZoomIn(float fVal)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.UserZoom(m_pVisorMundoSeleccionado.GetZoom() * fVal);
            m_pVisorMundoSeleccionado.SetModificadoManualMente(true);
        }
    }


    /// <summary>
    /// Divides the current zoom by fVal (for example 2.0 / 1.015 ≈ 1.970) and also marks the window
    /// as manually modified.
    /// </summary>
    public void SetZoomOut(float fVal)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.UserZoom(m_pVisorMundoSeleccionado.GetZoom()/ fVal);
            m_pVisorMundoSeleccionado.SetModificadoManualMente(true);
        }
    }
    /// <summary>
    /// Sets an absolute zoom. Unlike SetZoomIn and SetZoomOut, it does not mark the window as
    /// manually modified.
    /// </summary>
    public void SetZoom(float fVal)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.UserZoom(fVal);
        }
    }

    public void SetPrevCamara()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SetPrevCamara();
        }
    }

    public void SetNextCamara()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SetNextCamara();
        }
    }
    public void CambiaACamaraIzquierda()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.CambiaACamaraIzquierda();
        }
    }

    public void CambiaACamaraDerecha()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.CambiaACamaraDerecha();
        }
    }
    /// <summary>
    /// Stepping scenarios by key is allowed only while the game reports that keyboard scrolling is
    /// possible.
    /// </summary>
    public void SetPrevEscenario()
    {
		if(Globals.g_pJuego.PuedoScrolearPorTeclas())
		{
            if(m_pVisorMundoSeleccionado!= null)
            {
                m_pVisorMundoSeleccionado.SetPrevEscenario();
            }
		}
    }
    public void SetNextEscenario()
    {
        if (Globals.g_pJuego.PuedoScrolearPorTeclas())
		{
            if(m_pVisorMundoSeleccionado!= null)
            {
                m_pVisorMundoSeleccionado.SetNextEscenario();
            }
		}
    }
    public void SetEscenario(uint nEsc)
    {
        m_pVisorMundoSeleccionado.SetEscenarioExternamente((int)nEsc);
    }
    public void IrAUltimoEscenarioVisitado()
    {
        m_pVisorMundoSeleccionado.IrAUltimoEscenarioVisitado();
    }

    /// <summary>
    /// The two overloads take map or world coordinates; both forward to the selected window.
    /// </summary>
    public void VisorVeAPunto(TVector2 PosMapa)
    {
        if (m_pVisorMundoSeleccionado != null) {
            m_pVisorMundoSeleccionado.VisorVeAPunto(PosMapa);
        }
    }
    public void VisorVeAPunto(TVector3 PosMundo)
    {
        if (m_pVisorMundoSeleccionado != null) {
            m_pVisorMundoSeleccionado.VisorVeAPunto(PosMundo);
        }
    }
    /// <summary>
    /// Requires both a selected window and a creature.
    /// </summary>
    public void VisorSigueABicho(CBicho pBicho, bool bPintarDibujitoCamara= true)
    {
        if (m_pVisorMundoSeleccionado != null && pBicho != null)
        {
            m_pVisorMundoSeleccionado.VisorSigueABicho(pBicho, bPintarDibujitoCamara);
        }
    }
    public void VisorCancelaSeguirOIr()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.VisorCancelaSeguirOIr();
        }
    }
    public void SetRenderOpts_DrawFondo(bool bDraw)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SetRenderOpts_DrawFondo(bDraw);
        }
    }


    public void SwitchRenderOpts_DrawFondo()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SwitchRenderOpts_DrawFondo();
        }
    }


    public void SetRenderOpts_DrawDinamicos(bool bDraw)
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SetRenderOpts_DrawDinamicos(bDraw);
        }
    }


    public void SwitchRenderOpts_DrawDinamicos()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SwitchRenderOpts_DrawDinamicos();
        }
    }


    public void SetCambioQuateno()
    {
        m_bHayCambiosQuateno= true;
    }

    public CVentanaVisorMundo GetVisorMundoSeleccionado() { return m_pVisorMundoSeleccionado; }
    public CVentanaVisorMundo GetVisorMundoDramatica() { return m_pVisorMundoDramatica; }
    /// <summary>
    /// Returns -1 when no window is selected.
    /// </summary>
    public int GetEscenarioSeleccionado()
    {
        int iOut= -1;
        if(m_pVisorMundoSeleccionado!=null)
        {
            iOut= m_pVisorMundoSeleccionado.GetEscenario();
        }
        return iOut;
    }
    /// <summary>
    /// Snapshot of one window taken by SaveEstadoActualVisores. Inclination and angle are stored in
    /// degrees and passed back as such to SetEscenario on restore.
    /// </summary>
    public class TEstadoActualVisor
    {
        public int   nEscenario;
        public TVector3   vCenter;
        public int   iCamara;
        public float   fInclinacion;
        public float   fAngulo;
        public float   fZoom;
        public bool   bModificadoManualmente;

    }

    /// <summary>
    /// SaveEstadoActualVisores writes straight into these entries, so the array is created with one
    /// element per table slot.
    /// </summary>
    public class TEstadoActualVisores
    {
        public int   iFormatoEscritorio;
        public TEstadoActualVisor[] TablaEstadoVisores= Arrays.NewArray<TEstadoActualVisor>(MAXVENTANAS);
    }

    /// <summary>
    /// Captures the current format and all six windows by table index, so restoring depends on the
    /// table order at the time of the save.
    /// </summary>
    public TEstadoActualVisores SaveEstadoActualVisores()
    {
        var Estado= new TEstadoActualVisores();

        Estado.iFormatoEscritorio= GetFormatoActual();
        for(uint i=0; i < 	MAXVENTANAS; i++)
        {
            TVector3 vCenter= new TVector3();
            m_TablaVisor[i].GetCentroRotacion(ref vCenter);

            Estado.TablaEstadoVisores[i].nEscenario= m_TablaVisor[i].GetEscenario();
            Estado.TablaEstadoVisores[i].vCenter= vCenter;
            Estado.TablaEstadoVisores[i].iCamara= m_TablaVisor[i].GetCamara();
            Estado.TablaEstadoVisores[i].fInclinacion= m_TablaVisor[i].GetInclinacion().GetGrados();
            Estado.TablaEstadoVisores[i].fAngulo= m_TablaVisor[i].GetGiro().GetGrados();
            Estado.TablaEstadoVisores[i].fZoom= m_TablaVisor[i].GetZoom();
            Estado.TablaEstadoVisores[i].bModificadoManualmente= m_TablaVisor[i].GetModificadoManualMente();
        }
        return Estado;
    }

    /// <summary>
    /// Applies the saved format without sorting by age, so table index i still matches saved entry
    /// i. It then restores the first maxViewsToRestore windows; that count must not exceed
    /// MAXVENTANAS. A free-format preference still overrides the saved format, because the normal
    /// layout path is used.
    /// </summary>
    public void RestoreEstadoActualVisores(TEstadoActualVisores pEstado, int maxViewsToRestore = MAXVENTANAS)
    {
        SetFormatoEscritorio(pEstado.iFormatoEscritorio, false);
        for(int i=0; i < maxViewsToRestore; i++)
        {
            m_TablaVisor[i].SetEscenario(pEstado.TablaEstadoVisores[i].nEscenario,
                                         pEstado.TablaEstadoVisores[i].vCenter,
                                         pEstado.TablaEstadoVisores[i].iCamara,
                                         pEstado.TablaEstadoVisores[i].fInclinacion,
                                         pEstado.TablaEstadoVisores[i].fAngulo,
                                         pEstado.TablaEstadoVisores[i].fZoom);
            m_TablaVisor[i].SetModificadoManualMente(pEstado.TablaEstadoVisores[i].bModificadoManualmente);
        }
    }

    /// <summary>
    /// Searches the table in index order first and checks the dramatic window last. Returns null
    /// when no window has the id.
    /// </summary>
    public CVentanaVisorMundo GetVentanaVisorMundoPorIdVVM(uint IdVVM)
    {
        CVentanaVisorMundo pVentanaVisor = null;
        uint i=0;
        for(; i < MAXVENTANAS && pVentanaVisor == null; i++)
        {

            if(m_TablaVisor[i].GetId() ==IdVVM)
            {
                pVentanaVisor= m_TablaVisor[i];
            }
        }

        if(pVentanaVisor == null && m_pVisorMundoDramatica != null && m_pVisorMundoDramatica.GetId() ==IdVVM)
        {
            pVentanaVisor= m_pVisorMundoDramatica;
        }
        return pVentanaVisor;
    }

    public void AnimaCursorDeMundo()
    {
        m_pCursorMundo.Run();
    }

    public void RecargaTexturasAgua()
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.RecargaTexturasAgua();
        }
    }


    /// <summary>
    /// By default the table is first sorted by selection age. When a layout shows N windows, the N
    /// most recently selected ones keep a place.
    /// </summary>
    public void SetFormatoEscritorio(int _iFormato, bool bReordenarLasVentanasPorAntiguedad= true)
    {
        SetFormatoEscritorio(_iFormato, bReordenarLasVentanasPorAntiguedad,TRect.Zero);
    }
    /// <summary>
    /// If the preferences ask for a free-format desktop, both the requested format and _RectVentana
    /// are replaced with the free format and the rectangle stored in preferences. Tiled formats are
    /// laid out and then realigned as a mosaic. In both cases each window's on/off state is
    /// refreshed last, after attachment has changed.
    /// </summary>
    public void SetFormatoEscritorio(int _iFormato, bool bReordenarLasVentanasPorAntiguedad, TRect _RectVentana)
    {
        if(bReordenarLasVentanasPorAntiguedad)
        {
            ReOrdenaVentanasPorAntiguedadSeleccion();
        }
        var RectVentana= _RectVentana;
        int iFormato= _iFormato;

        if(Globals.g_pPreferencias.GetEscritorioEnFormatoLibre())
        {
            // Pasamos a formato Libre si hemos cambiado de mapa o en el save/load si hemos cargado un juegoGuardado que estaba hecho con otro mapa
            Globals.g_pPreferencias.GetFormatoLibreEscritorio( ref RectVentana);

            iFormato= FORMATO_LIBRE;
        }
        if(iFormato ==FORMATO_LIBRE)
        {
            ReColocaLosVisoresEnFormatoLibre(RectVentana);
        }
        else
        {
            ReColocaLosVisores(iFormato);
            PosicionaVisoresEnMosaico();
        }
        ActualizarEstadoOnOffVisoresMundo();
    }

    public int GetFormatoActual()
    {
        return m_iFormatoActual;
    }

    /// <summary>
    /// Returns false when the window is disabled. It also returns false when a left or right click
    /// lands on a window other than the selected or dramatic one, because that click is used up
    /// selecting the window.
    /// </summary>
    public bool NotificaEventoInputFromVentanaVisor(CVentanaVisorMundo pVentana, TEvInput pEvInput)
    {
        bool bPasarAEventoRealizado= true;
        if(pVentana.GetDeshabilitada())
        {
            bPasarAEventoRealizado= false;
        }

        if(pEvInput.Tipo== TEvInput.TTipo.LEFTCLICK|| pEvInput.Tipo== TEvInput.TTipo.RIGHTCLICK)
        {
            if(pVentana != m_pVisorMundoSeleccionado && pVentana !=m_pVisorMundoDramatica)
            {
                SetVisorSeleccinado(pVentana);
                bPasarAEventoRealizado= false;
            }
        }
        return bPasarAEventoRealizado;
    }
    /// <summary>
    /// Lays out the current format again after a video mode change. The size is read from the
    /// preferences, and the table order is kept.
    /// </summary>
    public  void NotificaCambioModoVideo(GE_TVideoMode pModoVideo)
    {
        SetFormatoEscritorio(m_iFormatoActual,false);
    }
    /// <summary>
    /// In a 2D view with fixed cameras, the compass steps to the next camera. A free 2D view or a
    /// 3D view instead turns toward the next camera with factor 0.5.
    /// </summary>
    public  void NotificaBrujulaPulsada()
    {
        if( m_pVisorMundoSeleccionado != null)
        {
            if( m_pVisorMundoSeleccionado.Is2D())
            {
                if( !m_pVisorMundoSeleccionado.IsFree())
                {
                    m_pVisorMundoSeleccionado.SetNextCamara();
                }
                else
                {
                    m_pVisorMundoSeleccionado.GiraNextCamara(0.5f);
                }
            }
            else
            {
                m_pVisorMundoSeleccionado.GiraNextCamara(0.5f);
            }
        }
    }

    /// <summary>
    /// On reading, reattaches the first m_iNumVentanasFormatoActual windows, and the dramatic
    /// window if it was visible, to the root window. It also resets ages to table order, selects
    /// window 0 and creates a new world cursor. The dramatic-window manager is serialised on both
    /// reading and writing.
    /// </summary>
    public int miSav(ISavRW _pRW)
    {
        if( _pRW.IsReading())
        {
            V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
            for(int i=0; i < MAXVENTANAS; i++)
            {
                if(i < m_iNumVentanasFormatoActual)
                {
                    if(VentanaRaiz != null)
                    {
                        VentanaRaiz.InsertaHija(m_TablaVisor[i]);
                    }
                }
                // Resetting ages to the index makes the loaded table order the new recency order,
                // with window 0 the most recent.
                m_TablaVisor[i].SetNumAntiguedadSeleccionado(i);
            }
            if(m_bVentanaDramaticaVisible && m_pVisorMundoDramatica != null)
            {
                if(VentanaRaiz != null)
                {
                    VentanaRaiz.InsertaHija(m_pVisorMundoDramatica);
                }
            }
            m_bOk= true;
            SetVisorSeleccinado(m_TablaVisor[0]); // Ventana seleccionada por defecto
            m_pCursorMundo= new CCursorMundo();
            if(m_pCursorMundo!=null)
            {
                m_pCursorMundo.Init();
            }

        }
        _pRW.savSerialiseInstance(ref m_pGestorVD);
        
        return 0;
    }

    /// <summary>
    /// Reads and writes the same fields in the same order, so a new field must go at the same
    /// position on both paths. Reading starts with BorraVars, which also empties the table. Nothing
    /// beyond the flag is stored when m_bOk was false.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk= _pRW.savType(m_bOk);
        if(m_bOk)
        {

            m_bScrollEnMargenes= _pRW.savType( m_bScrollEnMargenes);

            m_iNumVentanasFormatoActual= _pRW.savType( m_iNumVentanasFormatoActual);
            m_iFormatoActual= _pRW.savType( m_iFormatoActual);
            for(uint i= 0 ; i< MAXVENTANAS; i++)
            {
                // Presence flag. When writing it records whether the slot is non-null; when
                // reading it decides whether a new window is created before SavEx.
                bool bEsta= m_TablaVisor[i]!= null;
                bEsta= _pRW.savType( bEsta );
                if(bEsta)
                {
                    if(_pRW.IsReading())
                    {
                        m_TablaVisor[i]= new CVentanaVisorMundo();
                    }
                    m_TablaVisor[i].SavEx(_pRW, this);
                }
            }

            bool bEstaDramatica= m_pVisorMundoDramatica != null;
            bEstaDramatica= _pRW.savType( bEstaDramatica);
            if(bEstaDramatica)
            {
                if(_pRW.IsReading())
                {
                    m_pVisorMundoDramatica= new CVentanaVisorMundo();
                }
                m_pVisorMundoDramatica.SavEx(_pRW, this);
            }
            m_bVentanaDramaticaVisible= _pRW.savType(m_bVentanaDramaticaVisible);

            m_bScrollZoom1SoloEnteros= _pRW.savType(m_bScrollZoom1SoloEnteros);
            m_bScrollEnMargenesDesactivadoExternamente= _pRW.savType(m_bScrollEnMargenesDesactivadoExternamente);


            // miSav must follow the windows, the format count and the dramatic visibility, because
            // it uses all three to reattach the windows.
            miSav(_pRW);

            m_iEscenarioDescripcionPosicionCursor= _pRW.savType(m_iEscenarioDescripcionPosicionCursor);

            // The visualisation enums are stored as one byte each.
            m_TipoVisualizacionScenery= (TTipoVisualizacion)_pRW.savType((byte)m_TipoVisualizacionScenery);
            m_TipoVisualizacionVisual= (TTipoVisualizacion)_pRW.savType((byte)m_TipoVisualizacionVisual);

            m_bForceDrawAlways=  _pRW.savType(m_bForceDrawAlways);
            m_bHayCambiosQuateno= _pRW.savType(m_bHayCambiosQuateno);
            
        }
        return 0;
    }

    public bool GetScrollZoom1SoloEnteros()
    {
        return m_bScrollZoom1SoloEnteros;
    }

    /// <summary>
    /// False when no window is selected.
    /// </summary>
    public bool Contains(TVector3 vOffset)
    {
        return ((m_pVisorMundoSeleccionado != null) && m_pVisorMundoSeleccionado.Contains(vOffset));
    }

    /// <summary>
    /// Returns an all-zero rectangle when no window is selected.
    /// </summary>
    public void CalcRectVisor(ref TRect pRectVisor)
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CalcRectVisor(ref pRectVisor);
        }
        else
        {
            GlobalMembers.SetRect(ref pRectVisor, 0,0,0,0);
        }
    }

    /// <summary>
    /// Both outputs become zero vectors when no window is selected.
    /// </summary>
    public void CalcRectVisorCoordMundo(ref TVector3 pPos, ref TVector3 pSize)
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CalcRectVisorCoordMundo(ref pPos, ref pSize);
        }
        else
        {
            pPos = TVector3.Zero;
            pSize = TVector3.Zero;
        }
    }

    /// <summary>
    /// Camera stepping by event applies only to 2D views with fixed cameras; free views and 3D
    /// views ignore it.
    /// </summary>
    public void EventoCamaraLeft()
    {
        if(m_pVisorMundoSeleccionado!= null && m_pVisorMundoSeleccionado.Is2D())
        {
            if(!m_pVisorMundoSeleccionado.IsFree())
            {
                m_pVisorMundoSeleccionado.SetPrevCamara();
            }
        }
    }


    public void EventoCamaraRight()
    {
        if(m_pVisorMundoSeleccionado!= null && m_pVisorMundoSeleccionado.Is2D())
        {
            if(!m_pVisorMundoSeleccionado.IsFree())
            {
                m_pVisorMundoSeleccionado.SetNextCamara();
            }
        }
    }

    /// <summary>
    /// Only 2D views with fixed cameras react, by calling SetCenitalCamara.
    /// </summary>
    public void EventoTeclaAltUp()
    {
        if(m_pVisorMundoSeleccionado!= null && m_pVisorMundoSeleccionado.Is2D())
        {
            if(!m_pVisorMundoSeleccionado.IsFree())
            {
                m_pVisorMundoSeleccionado.SetCenitalCamara();
            }
        }
    }

    public void EventoTeclaAltDown()
    {
        if(m_pVisorMundoSeleccionado!= null && m_pVisorMundoSeleccionado.Is2D())
        {
            if(!m_pVisorMundoSeleccionado.IsFree())
            {
                m_pVisorMundoSeleccionado.SetCenitalCamara();
            }
        }
    }

    /// <summary>
    /// Every table window gets BeforeRun before input is applied, then EjecutaScroll and AfterRun
    /// after it, and the dramatic window is bracketed the same way. Sound listeners are placed last
    /// so they follow the view as it ends the tick. Input affects only the selected window, and
    /// only when it is enabled.
    /// </summary>
    public void Run()
    {

        bool bRealizarAccionesDelUsuario= true;

        for(uint i=0; i < MAXVENTANAS; i++)
        {
            m_TablaVisor[i].BeforeRun();
        }
        if(m_pGestorVD != null)
        {
            m_pGestorVD.Run();
        }
        if(m_pVisorMundoDramatica != null)
        {
            m_pVisorMundoDramatica.BeforeRun();
        }

        // Pending changes set through SetCambioQuateno are applied once, then the flag is cleared.
        if(m_bHayCambiosQuateno)
        {
            EjecutarCambiosQuateno();
        }

        if((m_pVisorMundoSeleccionado!= null) && bRealizarAccionesDelUsuario && !m_pVisorMundoSeleccionado.GetDeshabilitada())
        {
            // Normal-speed defaults. The fast and slow modifier keys replace them below; slow is
            // tested last, so with both keys held the slow values win.
            CVentanaVisorMundo.TTipoZoom TipoZoom= CVentanaVisorMundo.TTipoZoom.ZOOMNORMAL;
            TAngulo Giro= c_ANG_APROX5;
            float fScroll= SCROLL_NORMAL;
            float fZoom= ZOOM_NORMAL;
            bool bZoomRapido = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLLYZOOM_RAPIDO);
            bool bZoomLento = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLLYZOOM_LENTO);
            if (bZoomRapido)
            {
                fScroll= SCROLL_RAPIDO;
                fZoom= ZOOM_RAPIDO;
                TipoZoom= CVentanaVisorMundo.TTipoZoom.ZOOMRAPIDO;
                Giro= c_ANG_APROX10;
            }

            if (bZoomLento)
            {
                fScroll= SCROLL_LENTO;
                fZoom= ZOOM_LENTO;
                TipoZoom= CVentanaVisorMundo.TTipoZoom.ZOOMLENTO;
                Giro= c_ANG_APROX2_5;
            }
            // Multiply the scroll speed by the "exact" ratio between min and max
            // speeds. We keep the original source values as-is simply because we're
            // lazy.
            fScroll *= 1 + ((OriginalGameOptions.ScrollSpeed * 0.8f) - 0.4f);
            // fist the scroll
            
            bool bScroll= false;
            // The scaling above gives a factor of 0.6 for a ScrollSpeed of 0 and 1.4 for a
            // ScrollSpeed of 1, so the normal scroll of 12 becomes 7.2 or 16.8. Each held
            // direction key scrolls and sets bScroll, so two keys held together move the view
            // diagonally.
            if (Globals.g_pJuego.PuedoScrolearPorTeclas())
            {
                if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLL_LEFT))
                {
                    m_pVisorMundoSeleccionado.ScrollLeft(fScroll);
                    bScroll= true;
                }

                if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLL_RIGHT))
                {
                    m_pVisorMundoSeleccionado.ScrollRight(fScroll);
                    bScroll= true;
                }

                if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLL_UP))
                {
                    m_pVisorMundoSeleccionado.ScrollUp(fScroll);
                    bScroll= true;
                }

                if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_SCROLL_DOWN))
                {
                    m_pVisorMundoSeleccionado.ScrollDown(fScroll);
                    bScroll= true;
                }
            }
            // Without keyboard scrolling, the window is told there is no user scroll request and
            // edge scrolling is tried. Edge scrolling needs the preference on, no external
            // disable, a game object and no briefing playing.
            if(!bScroll)
            {
                m_pVisorMundoSeleccionado.SetSolicitudScrollDelUsuario(false);

                if (Globals.g_pJuego != null && m_bScrollEnMargenes && !m_bScrollEnMargenesDesactivadoExternamente && !Globals.g_pJuego.GetIsPlayBriefing())
                {
                    CAppWindow.GetAppWindow();
                    // Si estamos en el puntero puede ser q el raton no este en los margenes!
                    if (OriginalGame.AllowPushScroll())
                    {
                        TVideoMode pModoVideo = Globals.g_pPreferencias.GetVideoMode();
                        int nPosX= 0;
                        int nPosY= 0;
                        // The mouse is on an edge at x or y of 0 or less, or from two pixels short
                        // of the video mode width or height. At 1024x768, for example, right
                        // scrolling starts at x 1022 and down scrolling at y 766. Edge scrolling
                        // does not set the user scroll request.
                        if (Globals.g_pGestorAplicacion.GetMousePos(ref nPosX, ref nPosY))
                        {

                            if (nPosX <= 0) m_pVisorMundoSeleccionado.ScrollLeft(fScroll);
                            if (nPosY <= 0) m_pVisorMundoSeleccionado.ScrollUp(fScroll);

                            var pixelsRight = (int)(pModoVideo.uSizeX - 2u);
                            var pixelsDown = (int)(pModoVideo.uSizeY - 2u);
                            if (nPosX >= pixelsRight) m_pVisorMundoSeleccionado.ScrollRight(fScroll);
                            if (nPosY >= pixelsDown) m_pVisorMundoSeleccionado.ScrollDown(fScroll);
                        }
                    }
                }
            }
            else
            {
                    m_pVisorMundoSeleccionado.SetSolicitudScrollDelUsuario(true);
            }

            // now the camera rotation
            if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CAMARA_LEFT))
            {
                // Left takes precedence over right when both are held. Rotation applies only to 3D
                // or free views; the tilt handled below applies only to free views.
                if (m_pVisorMundoSeleccionado.Is3D() || m_pVisorMundoSeleccionado.IsFree())
                    m_pVisorMundoSeleccionado.GiraLeft(Giro);
            }
            else if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CAMARA_RIGHT))
            {
                if (m_pVisorMundoSeleccionado.Is3D() || m_pVisorMundoSeleccionado.IsFree())
                    m_pVisorMundoSeleccionado.GiraRight(Giro);
            }

            if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CAMARA_UP))
            {
                if (m_pVisorMundoSeleccionado.IsFree())
                    m_pVisorMundoSeleccionado.InclinacionUp();
            }
            else if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CAMARA_DOWN))
            {
                if (m_pVisorMundoSeleccionado.IsFree())
                    m_pVisorMundoSeleccionado.InclinacionDown();
            }
            // When a non-free window has its margins locked, zoom moves only by table steps, and
            // only in game mode. Otherwise SetZoomIn and SetZoomOut apply the continuous factor.
            bool bLockMargenes= false;

            if(m_pVisorMundoSeleccionado.IsFree() == false)
            {
                if(m_pVisorMundoSeleccionado.GetLockMargenes() == true)
                {
                    bLockMargenes= true;
                }
            }

            bool bZoomMasMas = false;
            bool bZoomMenosMenos = false;
            bool bZoomValoresNormales= false;

            bool bMouseMiddleButton = false;
            // With a console interaction handler, zoom comes from the vertical D-pad only while
            // the console camera or parachute mode is active. Otherwise, when the cursor is
            // active, zoom comes from the mouse wheel and the middle button asks for the default
            // zoom.
            if (ConsoleInteractionHandler.Instance != null)
            {
                if (ConsoleCamera.isActive ||
                    HUD_GameToUnity.Instance().inParachuteMode())
                {
                    bZoomMasMas = InputManager.GetAxis(InputManager.InputAction.DPadVertical) > 0;
                    bZoomMenosMenos = InputManager.GetAxis(InputManager.InputAction.DPadVertical) < 0;
                }
            }
            else if (Globals.g_pGestorAplicacion.IsCursorActive())
            {
                bZoomMasMas = UnityEngine.Input.mouseScrollDelta.y > 0;
                bZoomMenosMenos = UnityEngine.Input.mouseScrollDelta.y < 0;
                bMouseMiddleButton = UnityEngine.Input.GetMouseButtonDown(2);
            }

            // Wheel or pad zoom and key zoom are checked separately. If both fire in the same
            // tick, both apply: wheel up plus the zoom-in key multiplies by fZoom twice.
            if (bZoomMasMas)
            {
                if (!bLockMargenes)
                {
                    SetZoomIn(fZoom);
                }
                else 
                {
                    if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
                    {
                        m_pVisorMundoSeleccionado.SetZoomInPorTabla(TipoZoom);
                    }
                }
            }
            else if (bZoomMenosMenos)
            {
                if (!bLockMargenes)
                {
                    SetZoomOut(fZoom);
                }
                else 
                {
                    if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
                    {
                        m_pVisorMundoSeleccionado.SetZoomOutPorTabla(TipoZoom);
                    }
                }
            }

            // Key zoom-in and zoom-out are exclusive, and zoom-in takes precedence when both keys
            // are held.
            if(GlobalMembers.GetJVKeyStatus(TJVKey.JVK_ZOOM_IN))
            {
                if(!bLockMargenes)
                {
                    SetZoomIn(fZoom);
                }
                else 
                {
                    if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
                    {
                        m_pVisorMundoSeleccionado.SetZoomInPorTabla(TipoZoom);
                    }
                }
            }
            else if(GlobalMembers.GetJVKeyStatus(TJVKey.JVK_ZOOM_OUT))
            {
                if(!bLockMargenes)
                {
                    SetZoomOut(fZoom);
                }
                else 
                {
                    if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
                    {
                        m_pVisorMundoSeleccionado.SetZoomOutPorTabla(TipoZoom);
                    }
                }
            }

            // Resetting zoom and inclination to their defaults is allowed only in game mode.
            if ((GlobalMembers.GetJVKeyStatus(TJVKey.JVK_ZOOM_NORMAL)|| ( bMouseMiddleButton )) && Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
            {
                m_pVisorMundoSeleccionado.Zoom_e_InclinacionPorDefecto();
            }
        }

        // Scroll execution runs for every table window after all input has been read and before
        // AfterRun, so scrolling requested this tick takes effect within the tick.
        for(uint i=0; i < MAXVENTANAS; i++)
        {
            m_TablaVisor[i].EjecutaScroll();
        }
        for(uint i=0; i < MAXVENTANAS; i++)
        {
            m_TablaVisor[i].AfterRun();
        }
        if(m_pVisorMundoDramatica != null)
        {
            m_pVisorMundoDramatica.AfterRun();
        }
        if(m_pVisorMundoSeleccionado != null)
        {
            ActualizarPosOyenteSonidosFisicos();
        }




    }

    public bool IsOk()
    {
        return m_bOk;
    }


    // New style input
    public void SetDescPosicionCursor(TDescPosicionCursor DescripcionPosicionCursor, int iEscenario)
    {
        // Copies the description into the manager's own instance, so later changes by the caller
        // do not affect it. It then records the scenario, moves the world cursor and passes the
        // description to the game's HUD update.
        m_DescripcionPosicionCursor.CopyFrom(DescripcionPosicionCursor);
        m_iEscenarioDescripcionPosicionCursor= iEscenario;
        SetPosCursorMundo(iEscenario, DescripcionPosicionCursor);
        var g_pHudManager = Globals.g_pJuego;
        g_pHudManager.ActualizaDescPosicionCursor(DescripcionPosicionCursor);
    }


    /// <summary>
    /// Copies into the caller's object rather than handing out the stored instance.
    /// </summary>
    public void GetDescPosicionCursor(TDescPosicionCursor pDescripcionPosicionCursor, ref int piEscenario)
    {
        pDescripcionPosicionCursor.CopyFrom(m_DescripcionPosicionCursor);
        piEscenario= m_iEscenarioDescripcionPosicionCursor;
    }

    public void NotificaCursorFueraDeVisor()
    {
        Globals.g_pJuego.NotificaCursorFueraDeVisor();
    }

    public void SwitchLockMargenes()
    {
        if(m_pVisorMundoSeleccionado !=  null)
        {
            m_pVisorMundoSeleccionado.SwitchLockMargenes();
        }
    }

    public void SwitchShowFondo()
    {
        if(m_pVisorMundoSeleccionado !=  null)
        {
            m_pVisorMundoSeleccionado.SwitchShowFondo();
        }
    }
    public void SwitchTrazaRenderScenary()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SwitchTrazaRenderScenary();
        }
    }
    public  void SwitchTrazaRenderVisuals()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SwitchTrazaRenderVisuals();
        }
    }

    public void SwitchTrazaRenderHuesos()
    {
        if(m_pVisorMundoSeleccionado!= null)
        {
            m_pVisorMundoSeleccionado.SwitchTrazaRenderHuesos();
        }
    }

    public void SwitchVisorLibre()
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.SwitchVisorLibre();
        }
    }

    /// <summary>
    /// Margins are subtracted from the video mode size when laying out windows and sizing the
    /// dramatic window; the left and top margins also offset the tiled windows.
    /// </summary>
    public void SetMargenes( bool bInterfazXFlip)
    {
        if(bInterfazXFlip)
        {
            m_iMargenLeft = 0;
            m_iMargenRight = 0;
            m_iMargenUp = 0;
            m_iMargenDown = 0;
        }
        else
        {
            m_iMargenLeft = 0;
            m_iMargenRight = 0;
            m_iMargenUp = 0;
            m_iMargenDown = 0;
        }
    }
    /// <summary>
    /// Recomputes the margins from the flag and lays out tiled formats again. The free format keeps
    /// its rectangle.
    /// </summary>
    public void SetInterfazXFlip( bool bInterfazXFlip)
    {
        m_bInterfazXFlip= bInterfazXFlip;
        SetMargenes(this.m_bInterfazXFlip);
        if(m_iFormatoActual != FORMATO_LIBRE)
        {
            ReColocaLosVisores(m_iFormatoActual);
        }

    }
    /// <summary>
    /// Acts only after a successful Init. All six windows get the same scenario, position, camera,
    /// inclination and angle, with a zoom argument of -1.0f. Their manual flag and rotation centre
    /// are cleared, and they are then realigned as a mosaic.
    /// </summary>
    public void InicializaPosicionInicialVisores(TPosicionInicialVisores pPosInicialVisor )
    {
        if(IsOk())
        {

            for(uint i=0; i < MAXVENTANAS; i++)
            {
                m_TablaVisor[i].SetEscenario(pPosInicialVisor.iEscenario, pPosInicialVisor.Pos, pPosInicialVisor.iCamara,
                pPosInicialVisor.fInclinacion, pPosInicialVisor.fAngulo, -1.0f);
                    // Reset al valor por defecto
                    m_TablaVisor[i].SetModificadoManualMente(false);
                m_TablaVisor[i].ReseteaCentroDeRotacion();

            }
            PosicionaVisoresEnMosaico();
        }
    }



    /// <summary>
    /// Makes the table windows act as tiles of one large view. Each window not manually modified is
    /// centred at window 0's offset plus its screen distance from window 0, and takes window 0's
    /// zoom. For example, window 0 at x 0 and window 1 at x 512 give window 1 a centre x of vSep.x
    /// + 512. The loop starts at 1, so window 0 is not moved.
    /// </summary>
    public void PosicionaVisoresEnMosaico()
    {
        TVector2 vSep= new TVector2();
        TRect RectPrimerVisor= new TRect();
        m_TablaVisor[0].GetOffsetCenter(ref vSep); // Separacion del primer visor del centro del visor mundo
        RectPrimerVisor= m_TablaVisor[0].V_GetRect(); // Rect del visor mundo

        for(uint i=1; i < MAXVENTANAS; i++)
        {
            
            if(!m_TablaVisor[i].GetModificadoManualMente()) {
                TRect RectVisor= m_TablaVisor[i].V_GetRect();
                TVector2 vNuevoCenter= vSep;
                vNuevoCenter.x+= (RectVisor.x - RectPrimerVisor.x);
                vNuevoCenter.y+= (RectVisor.y - RectPrimerVisor.y);
                m_TablaVisor[i].Goto(vNuevoCenter, m_TablaVisor[0].GetZoom());
            }
        }
    }
    /// <summary>
    /// Acts only after Init. Clearing the flag lets PosicionaVisoresEnMosaico move every window
    /// again.
    /// </summary>
    public void ResetModificadoManualMente()
    {
        if(IsOk())
        {

            for(uint i=0; i < MAXVENTANAS; i++)
            {
                m_TablaVisor[i].SetModificadoManualMente(false);
            }
        }
    }
    public void CompruebaModifKeyState(int iModifKeyState)
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CompruebaModifKeyState(iModifKeyState);
        }
    }

    public int GetCantVisoresFormatoActual()
    {
        return m_iNumVentanasFormatoActual;
    }
    /// <summary>
    /// Valid indices are 0 to MAXVENTANAS-1; this method adds no other check.
    /// </summary>
    public CVentanaVisorMundo GetVentanaVisorMundo(int i)
    {
        return m_TablaVisor[i];
    }

    /// <summary>
    /// Works only while the game reports a logical mouse pointer. The dramatic window is tested
    /// first, so it wins where it overlaps the tiles. Table windows follow in index order, counting
    /// only those attached to a parent. Returns null if no window contains the mouse.
    /// </summary>
    public CVentanaVisorMundo GetVentanaVisorMundoConRatonEncima()
    {
        int iPosX = 0, iPosY = 0;
        Globals.g_pGestorAplicacion.GetMousePos( ref iPosX, ref iPosY);
        CVentanaVisorMundo pVentana= null;
        if(Globals.g_pJuego.GetHayPunteroRatonLogicamenteHablando())
        {
            if(m_pVisorMundoDramatica != null && m_pVisorMundoDramatica.GetPadre() != null)
            {
                if(m_pVisorMundoDramatica.Contiene(iPosX, iPosY))
                {
                    pVentana= m_pVisorMundoDramatica;
                }
            }

            if(pVentana == null)
            {
                for(uint i=0; i < MAXVENTANAS && pVentana == null; i++)
                {
                    CVentanaVisorMundo pVentanaMundo= m_TablaVisor[i];
                    if(pVentanaMundo.GetPadre()!= null)
                    {
                        if(pVentanaMundo.Contiene(iPosX, iPosY))
                        {
                            pVentana= pVentanaMundo;
                        }
                    }
                }
            }
        }

        return pVentana;
    }

    /// <summary>
    /// Like GetVentanaVisorMundoConRatonEncima, but it ignores the dramatic window and only
    /// searches when the mouse is not in relative mode.
    /// </summary>
    public CVentanaVisorMundo GetVentanaVisorMundoPrincipalConRatonEncima()
    {
        int iPosX = 0, iPosY = 0;
        Globals.g_pGestorAplicacion.GetMousePos( ref iPosX, ref iPosY);
        CVentanaVisorMundo pVentana= null;
        if(!(Globals.g_pJuego.IsRatonEnModoRelativo()))
        {
            for(uint i=0; i < MAXVENTANAS && pVentana == null; i++)
            {
                CVentanaVisorMundo pVentanaMundo= m_TablaVisor[i];
                if(pVentanaMundo.GetPadre()!= null)
                {
                    if(pVentanaMundo.Contiene(iPosX, iPosY))
                    {
                        pVentana= pVentanaMundo;
                    }
                }
            }
        }
        return pVentana;
    }

    public bool GetInterfazXFlip()
    {
        return m_bInterfazXFlip;
    }
    /// <summary>
    /// Sizes used by ActivaVentanaDramatica. The first is a fixed 156x116; the others are one, two
    /// or three quarters of the usable screen in each dimension.
    /// </summary>
    public enum TSizeVentanaDramatica
    {
        SIZEVENTANADRAMATICA_PRISMATICOS= 0,
        SIZEVENTANADRAMATICA_SMALL= 1,
        SIZEVENTANADRAMATICA_MEDIUM= 2,
        SIZEVENTANADRAMATICA_LARGE= 3,
    };
    /// <summary>
    /// Does nothing when GameToUnity.AllowPip rejects the scenario. The window is created on first
    /// use and reattached to the root if detached. It is then locked to margins, sized, placed at x
    /// 2, y 45 with the default frame, pointed at the scenario, and mirrored with EnablePIP.
    /// </summary>
    public void ActivaVentanaDramatica(int iEscenario, TSizeVentanaDramatica Size, TVector3 Pos, bool bShowBotones= true, float fZoom= 1.0f, int iCamara= -1,
    float fInclinacion= float.MaxValue, float fAngulo= float.MaxValue)
    {
        if(!GameToUnity.AllowPip(iEscenario))
        {
            return;
        }
        TPosicionInicialVisores PosInicialVisor= new TPosicionInicialVisores();
        PosInicialVisor.iEscenario= iEscenario;
        PosInicialVisor.Pos= Pos;
        PosInicialVisor.iCamara= iCamara;
        PosInicialVisor.fInclinacion= fInclinacion;
        PosInicialVisor.fAngulo= fAngulo;

        if(m_pVisorMundoDramatica== null)
        {
            m_pVisorMundoDramatica= new CVentanaVisorMundo();
            m_pVisorMundoDramatica.Init(this, 105, "VISOR MUNDO DRAMATICA", PosInicialVisor, true);
        }

        
        if(m_pVisorMundoDramatica != null)
        {
            // Margins are locked every time the window is shown;
            // CambiaConfiguracionVentanaDramatica can change this afterwards.
            m_pVisorMundoDramatica.SetLockMargenes(true);
            m_pVisorMundoDramatica.SetPonerBotonesVentanaDramatica(bShowBotones);

            if(m_pVisorMundoDramatica.GetPadre() == null)
            {
                V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                if(VentanaRaiz!= null)
                {
                    VentanaRaiz.InsertaHija(m_pVisorMundoDramatica);
                }
            }
            TVideoMode pModoVideo =Globals.g_pPreferencias.GetVideoMode();
            int iSizePantallaX= (int)((uint)(pModoVideo.uSizeX- m_iMargenLeft - m_iMargenRight));
            int iSizePantallaY= (int)((uint)(pModoVideo.uSizeY- m_iMargenUp - m_iMargenDown));
            int iSizeX = 0;
            int iSizeY = 0;
            // The usable screen, minus margins, is split into quarters. At 1024x768 with zero
            // margins a unit is 256x192, so MEDIUM is 512x384 and LARGE is 768x576.
            int iSizeUnidadX= iSizePantallaX/4;
            int iSizeUnidadY= iSizePantallaY/4;
            switch(Size)
            {
                case TSizeVentanaDramatica.SIZEVENTANADRAMATICA_PRISMATICOS:
                iSizeX= 156;
                iSizeY= 116;
                break;
                case TSizeVentanaDramatica.SIZEVENTANADRAMATICA_SMALL:
                iSizeX= iSizeUnidadX;
                iSizeY= iSizeUnidadY;
                break;
                case TSizeVentanaDramatica.SIZEVENTANADRAMATICA_MEDIUM:
                iSizeX= 2*iSizeUnidadX;
                iSizeY= 2*iSizeUnidadY;
                break;
                case TSizeVentanaDramatica.SIZEVENTANADRAMATICA_LARGE:
                iSizeX= 3*iSizeUnidadX;
                iSizeY= 3*iSizeUnidadY;
                break;
            }

            // The camera actually used is recomputed as the scenario camera nearest fAngulo, or -1
            // without a scenario description. The iCamara argument only reaches the window through
            // Init, when the window is first created.
            iCamara= -1;
            CDescEscenario pDescEscenario= Globals.g_pMundo.GetDescEscenario(iEscenario);
            if(pDescEscenario  != null)
            {
                iCamara= pDescEscenario.GetCamaraMasCercana(fAngulo);
            }

            TRect RectVentana= new TRect();
            GlobalMembers.SetRect(ref RectVentana, 2,45, iSizeX,iSizeY); // Marco 1

            m_pVisorMundoDramatica.SetMarcoVentana(MARCOPORDEFECTO);
            m_pVisorMundoDramatica.V_SetRect(RectVentana);
            m_pVisorMundoDramatica.SetEscenario(iEscenario, Pos, iCamara, fInclinacion, fAngulo, fZoom);
            m_bVentanaDramaticaVisible= true;

            GameToUnity.EnablePIP(iEscenario, Pos, iCamara, fInclinacion, fAngulo, fZoom);
        }
    }
    /// <summary>
    /// Acts only while the dramatic window is visible. bComprobarLimites becomes the window's
    /// margin lock, and the same settings are sent on through UpdatePIP.
    /// </summary>
    public void CambiaConfiguracionVentanaDramatica(int iEscenario, TVector3 Pos, bool bComprobarLimites= true, float fZoom= 1.0f, int iCamara= -1,
    float fInclinacion= float.MaxValue, float fAngulo= float.MaxValue)
    {
        if(m_bVentanaDramaticaVisible)
        {
            m_pVisorMundoDramatica.SetLockMargenes(bComprobarLimites);
            m_pVisorMundoDramatica.SetEscenario(iEscenario, Pos, iCamara, fInclinacion, fAngulo, fZoom);

            GameToUnity.UpdatePIP(iEscenario, Pos, iCamara, fInclinacion, fAngulo, fZoom);
        }
    }
    /// <summary>
    /// With no dramatic window, this only clears the visibility flag. Otherwise the window is
    /// detached, the PIP is disabled and the reference is dropped, so the next activation builds a
    /// new window.
    /// </summary>
    public void DesActivaVentanaDramatica()
    {
        if(m_pVisorMundoDramatica!=null)
        {
            m_pVisorMundoDramatica.SetLockMargenes(true);
            if(m_pVisorMundoDramatica.GetPadre() != null)
            {
                V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                if(VentanaRaiz!= null)
                {
                    VentanaRaiz.SacaHija(m_pVisorMundoDramatica);
                }
            }

            GameToUnity.DisablePIP();
        }
        m_bVentanaDramaticaVisible= false;
        m_pVisorMundoDramatica= null;
    }

    /// <summary>
    /// Moves the selected window, not the dramatic one, to the given view.
    /// </summary>
    public void PasaVentanaDramaticaAVisorSeleccionado(int iEscenario, TVector3 Pos, int iCamara,
    float fInclinacion, float fAngulo)
    {
        if(m_pVisorMundoSeleccionado!=null)
        {
            m_pVisorMundoSeleccionado.SetEscenario(iEscenario, Pos, iCamara, fInclinacion, fAngulo);
        }
    }

    /// <summary>
    /// Returns uint.MaxValue when there is no dramatic window.
    /// </summary>
    public uint GetIdVentanaDramatica()
    {
        uint IdOut= uint.MaxValue;
        if(m_pVisorMundoDramatica != null)
        {
            IdOut= m_pVisorMundoDramatica.GetId();
        }
        return IdOut;
    }

    public void SetTipoVisualizacionScenery(TTipoVisualizacion TipoVisualizacionScenery)
    {
        m_TipoVisualizacionScenery= TipoVisualizacionScenery;
    }

    public void SetTipoVisualizacionVisual(TTipoVisualizacion TipoVisualizacionVisual)
    {
        m_TipoVisualizacionVisual= TipoVisualizacionVisual;
    }

    public void SetForceDrawAlways(bool bForceDrawAlways)
    {
        m_bForceDrawAlways= bForceDrawAlways;
    }

    public TTipoVisualizacion GetTipoVisualizacionScenery()
    {
        return m_TipoVisualizacionScenery;
    }

    public TTipoVisualizacion GetTipoVisualizacionVisual()
    {
        return m_TipoVisualizacionVisual;
    }

    public bool GetForceDrawAlways()
    {
        return m_bForceDrawAlways;
    }

    public CBicho GetBichoSobreCursorSinTenerEnCuentaTipo()
    {
        CBicho pBicho= null;
        if(m_pVisorMundoSeleccionado != null)
        {
            pBicho= m_pVisorMundoSeleccionado.GetBichoSobreCursorSinTenerEnCuentaTipo();
        }
        return pBicho;
    }

    public void SetScrollZoom1SoloEnteros(bool bScrollZoom1SoloEnteros)
    {
        m_bScrollZoom1SoloEnteros= bScrollZoom1SoloEnteros;
    }

    /// <summary>
    /// Returns a zero rectangle when there is no dramatic window.
    /// </summary>
    public TRect GetRectVentanaDramatica()
    {
        TRect RectOut= new TRect();
        if(m_pVisorMundoDramatica != null)
        {
            RectOut= m_pVisorMundoDramatica.GetRectVisorMundo();
        }
        else
        {
            GlobalMembers.SetRect(ref RectOut, 0,0,0,0);
        }
        return RectOut;
    }

    /// <summary>
    /// Does nothing if pVentana is already selected. Otherwise the selected flag moves, margins are
    /// unlocked if the preferences say so, and the new window gets age 0 while every window younger
    /// than its old age ages by one. For example, ages 0,1,2,3,4,5 with the age-3 window selected
    /// become 1,2,3,0,4,5, so the ages stay a permutation of 0..5. Passing null only deselects.
    /// </summary>
    public void SetVisorSeleccinado(CVentanaVisorMundo pVentana)
    {
        if(m_pVisorMundoSeleccionado != pVentana)
        {
            if(m_pVisorMundoSeleccionado != null)
            {
                m_pVisorMundoSeleccionado.SetSeleccinado(false);
            }
            m_pVisorMundoSeleccionado= pVentana;
            if(m_pVisorMundoSeleccionado != null)
            {
                m_pVisorMundoSeleccionado.SetSeleccinado(true);
                if(Globals.g_pPreferencias.GetMargenesUnlock())
                {
                    m_pVisorMundoSeleccionado.SetLockMargenes(false);
                }

                // El seleccionado pasa a ser el mas reciente, los mas recientes que el envejecen uno
                int iAntiguedad= m_pVisorMundoSeleccionado.GetNumAntiguedadSeleccionado();
                for(int i=0; i < MAXVENTANAS; i++)
                {
                    if(m_TablaVisor[i] != m_pVisorMundoSeleccionado)
                    {
                        if(m_TablaVisor[i].GetNumAntiguedadSeleccionado() < iAntiguedad)
                        {
                            m_TablaVisor[i].SetNumAntiguedadSeleccionado(m_TablaVisor[i].GetNumAntiguedadSeleccionado() + 1);
                        }
                    }
                    else
                    {
                        m_TablaVisor[i].SetNumAntiguedadSeleccionado(0);
                    }
                }
            }
        }
    }

    public void ShowCursorDeMundo(bool bShow)
    {
        if(m_pCursorMundo != null)
        {
            m_pCursorMundo.Show(bShow);
        }
    }

    public bool IsCursorDeMundoVisible()
    {
        return m_pCursorMundo != null && m_pCursorMundo.IsVisible();
    }

    public bool GetScrollEnMargenes()
    {
        return m_bScrollEnMargenes;
    }

    public void SetScrollEnMargenes(bool bScrollEnMargenes)
    {
        m_bScrollEnMargenes= bScrollEnMargenes;
    }

    /// <summary>
    /// Stores the inverse of bActiva: passing false disables edge scrolling in Run without touching
    /// the preference flag.
    /// </summary>
    public void ActivaDesactivaScrollEnMargenes(bool bActiva)
    {
        m_bScrollEnMargenesDesactivadoExternamente= !bActiva;
    }

    public void CopyClipBoard()
    {
        if(m_pVisorMundoSeleccionado != null)
        {
            m_pVisorMundoSeleccionado.CopyClipBoard();
        }
    }

    public void PrimerRunDespuesDelBriefing()
    {
        if(IsOk())
        {
            for(uint i=0; i < MAXVENTANAS; i++)
            {
                m_TablaVisor[i].PrimerRunDespuesDelBriefing();
            }
        }
    }

    public bool IsVentanaDramaticaVisible()
    {
        return m_bVentanaDramaticaVisible;
    }

    /// <summary>
    /// Fills the table with each scenario drawn this tick and returns how many entries were
    /// written. Only attached, enabled table windows and an attached dramatic window contribute.
    /// The per-tick painted flag makes a scenario appear once however many windows show it, and the
    /// array must have room for every entry added.
    /// </summary>
    public int RellenaTablaEscenariosPintandose(CGestorEscenarios.TInfoEMVPintandose [] papTablaInfoEMVPintandose)
    {
        int iEscPint= 0;
        for(uint i=0; i < MAXVENTANAS; i++)
        {
            if(m_TablaVisor[i].GetPadre() != null && !m_TablaVisor[i].GetDeshabilitada())
            {
                RellenaTablaUnEscenario(papTablaInfoEMVPintandose, m_TablaVisor[i], ref iEscPint);
            }
        }
        if(m_pVisorMundoDramatica != null && m_pVisorMundoDramatica.GetPadre() != null)
        {
            RellenaTablaUnEscenario(papTablaInfoEMVPintandose, m_pVisorMundoDramatica, ref iEscPint);
        }
        return iEscPint;
    }

    /// <summary>
    /// Listener 0 follows the selected window while it is enabled, and listener 1 follows the
    /// dramatic window while it is visible. A listener with no window is switched off with a zero
    /// rectangle, zoom and scenario.
    /// </summary>
    public void ActualizarPosOyenteSonidosFisicos()
    {
        CGestorSonidosFisicos pSonidosFisicos= Globals.g_pMundo.GetpSonidosFisicos();
        if(pSonidosFisicos != null)
        {
            // Oyente 0: visor seleccionado
            if(m_pVisorMundoSeleccionado != null && !m_pVisorMundoSeleccionado.GetDeshabilitada())
            {
                TRect RectVisor= new TRect();
                m_pVisorMundoSeleccionado.CalcRectVisor(ref RectVisor);
                CTransformacionMundo pTransformacion= m_pVisorMundoSeleccionado.GetTransformacionMundo();
                pSonidosFisicos.SetOyente(0, true, pTransformacion, RectVisor, m_pVisorMundoSeleccionado.GetZoom(), m_pVisorMundoSeleccionado.GetEscenario());
            }
            else
            {
                pSonidosFisicos.SetOyente(0, false, null, TRect.Zero, 0.0f, 0);
            }

            // Oyente 1: ventana dramatica
            if(m_bVentanaDramaticaVisible && m_pVisorMundoDramatica != null)
            {
                TRect RectVisor= new TRect();
                m_pVisorMundoDramatica.CalcRectVisor(ref RectVisor);
                CTransformacionMundo pTransformacion= m_pVisorMundoDramatica.GetTransformacionMundo();
                pSonidosFisicos.SetOyente(1, true, pTransformacion, RectVisor, m_pVisorMundoDramatica.GetZoom(), m_pVisorMundoDramatica.GetEscenario());
            }
            else
            {
                pSonidosFisicos.SetOyente(1, false, null, TRect.Zero, 0.0f, 0);
            }
        }
    }

    public CGestorVentanaDramatica GetGestorVentanaDramatica()
    {
        return m_pGestorVD;
    }

    /// <summary>
    /// Applies the same 25-unit lift as CentraEnBicho. It checks each table slot for a matching
    /// scenario and a view containing the point, stopping at the first match; it returns false for
    /// a null creature.
    /// </summary>
    public bool GetEstaElBichoDentroDeAlgunVisor(CBicho pBicho)
    {
        bool bDentro= false;
        if(pBicho != null)
        {
            const float OFFSET_BICHO_COLISIONA= 25;
            int nEscenario= pBicho.m_nEscenario;
            TVector3 vPos= pBicho.GetPos();
            if(pBicho.GetVolColision() != null)
            {
                vPos.z+= OFFSET_BICHO_COLISIONA;
            }

            for(uint i=0; i < MAXVENTANAS && !bDentro; i++)
            {
                bDentro= m_TablaVisor[i] != null && m_TablaVisor[i].GetEscenario() == nEscenario && m_TablaVisor[i].Contains(vPos);
            }
        }
        return bDentro;
    }

    /// <summary>
    /// With no selection, picks window 0. Otherwise it advances cyclically within the windows of
    /// the current format, so with 4 windows shown index 3 wraps to 0. Nothing changes when the
    /// result is the current window.
    /// </summary>
    public void SeleccionaSiguienteVisor()
    {
        CVentanaVisorMundo pActual= GetVisorMundoSeleccionado();
        CVentanaVisorMundo pSiguiente= null;
        if(pActual == null)
        {
            pSiguiente= m_TablaVisor[0];
        }
        else
        {
            int iActual= -1;
            for(int i=0; i < MAXVENTANAS && iActual == -1; i++)
            {
                if(pActual == m_TablaVisor[i])
                {
                    iActual= i;
                }
            }
            pSiguiente= m_TablaVisor[(iActual + 1) % GetCantVisoresFormatoActual()];
        }

        if(pSiguiente != null && pSiguiente != pActual)
        {
            SetVisorSeleccinado(pSiguiente);
        }
    }

    /// <summary>
    /// Returns 0 when no window is selected.
    /// </summary>
    public uint GrabaSencillo(object pBufferData)
    {
        uint uOut= 0;
        if (m_pVisorMundoSeleccionado != null)
            uOut= m_pVisorMundoSeleccionado.GrabaSencillo(pBufferData);
        return uOut;
    }
    
    public void CargaSencillo(object pBufferData)
    {
        if (m_pVisorMundoSeleccionado != null)
            m_pVisorMundoSeleccionado.CargaSencillo(pBufferData);
    }

    public void CancelarMultiSeleccionSiActiva()
    {
        GetVisorMundoSeleccionado().CancelarMultiSeleccionSiActiva();
    }

    private void SetPosCursorMundo(int nNumEscenario, TDescPosicionCursor Pos)
    {
        if(m_pCursorMundo!= null)
        {
            m_pCursorMundo.SetPos(nNumEscenario, Pos);
        }
    }
    /// <summary>
    /// Reads the configuration list filled by InicializaListaConfiguacionVentanasVisoresMundo, so
    /// that initializer must have run first.
    /// </summary>
    private int GetNumVentanasFormato(int iFormato)
    {
        return sListaConfiguracionVentanas[iFormato].m_iNumVentanas;

    }

    private TRect GetVentanaFormato(int iFormato, int iNumVentana,int iSizeX, int iSizeY)
    {
        return sListaConfiguracionVentanas[iFormato].GetVentanaFormato(iNumVentana, iSizeX, iSizeY);
    }

    /// <summary>
    /// Exchange sort by ascending selection age: for each slot i, every later window with a lower
    /// age is swapped in, so slot i ends with the lowest remaining age. For example, ages 2,0,1
    /// become 0,2,1 after i=0 and 0,1,2 after i=1. The windows move; their ages do not change.
    /// </summary>
    private void ReOrdenaVentanasPorAntiguedadSeleccion()
    {
        for(int i=0; i < MAXVENTANAS -1; i++)
        {
            for(uint j=(uint)i; j < MAXVENTANAS; j++)
            {
                if(m_TablaVisor[j].GetNumAntiguedadSeleccionado() < m_TablaVisor[i].GetNumAntiguedadSeleccionado())
                {
                    CVentanaVisorMundo pAux= m_TablaVisor[j];
                    m_TablaVisor[j]= m_TablaVisor[i];
                    m_TablaVisor[i]= pAux;
                }
            }
        }
    }

    /// <summary>
    /// Formats at or above FORMATO_ULTIMO leave everything unchanged, m_iFormatoActual included.
    /// The first N table windows are attached to the root and the rest detached. Each shown window
    /// gets its format rectangle for the screen minus margins, shifted by the left and top margins,
    /// and a lone window has no frame. The window manager is then told the active window may have
    /// changed.
    /// </summary>
    private void ReColocaLosVisores(int iFormato)
    {
        if(iFormato < FORMATO_ULTIMO)
        {
            m_iFormatoActual= iFormato;
            TVideoMode pModoVideo =Globals.g_pPreferencias.GetVideoMode();
            int iSizePantallaX= (int)((uint)(pModoVideo.uSizeX- m_iMargenLeft- m_iMargenRight));
            int iSizePantallaY= (int)((uint)(pModoVideo.uSizeY- m_iMargenUp - m_iMargenDown));

            m_iNumVentanasFormatoActual= GetNumVentanasFormato(iFormato);

            for(uint i=0; i < MAXVENTANAS; i++)
            {
                if(i < m_iNumVentanasFormatoActual)
                {
                    if(m_TablaVisor[i].GetPadre() == null)
                    {
                        V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                        if(VentanaRaiz != null)
                        {
                            VentanaRaiz.InsertaHija(m_TablaVisor[i]);
                        }
                    }
                }
                else
                {
                    if(m_TablaVisor[i].GetPadre() != null)
                    {
                        V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                        if(VentanaRaiz != null)
                        {
                            VentanaRaiz.SacaHija(m_TablaVisor[i]);
                        }
                    }
                }
            }

            TVectorI2 vMarginoVisor= new TVectorI2(m_iMargenLeft, m_iMargenUp);
            for(uint i=0; i < m_iNumVentanasFormatoActual; i++)
            {
                TRect RectFormato= GetVentanaFormato(iFormato, (int)i, iSizePantallaX, iSizePantallaY);
                TVectorI2 vPosVentana= new TVectorI2(vMarginoVisor.x+ RectFormato.x, vMarginoVisor.y+ RectFormato.y);

                TRect RectVentana= new TRect();
                GlobalMembers.SetRect(ref RectVentana, vPosVentana.x, vPosVentana.y, RectFormato.w, RectFormato.h);

                if(m_iNumVentanasFormatoActual == 1)
                {
                    m_TablaVisor[i].SetMarcoVentana(0);	// Sin marco
                }
                else
                {
                    m_TablaVisor[i].SetMarcoVentana(MARCOPORDEFECTO);
                }
                m_TablaVisor[i].V_SetRect(RectVentana);
            }
            Globals.g_pJuego.GetGestorVentanas().ActualizaPosibleCambioVentanaActiva();
        }
    }

    /// <summary>
    /// Only window 0 stays attached, with no frame and exactly RectVentana as its rectangle, with
    /// no margin offset; the other five are detached.
    /// </summary>
    private void ReColocaLosVisoresEnFormatoLibre(TRect RectVentana)
    {
        // En este formato pasamos el rect del escritorio del editor (por eso no hay q
        // cambiar los margenes por resolucion)
        m_iFormatoActual= FORMATO_LIBRE;
        TVideoMode pModoVideo =Globals.g_pPreferencias.GetVideoMode();
        int iSizePantallaX= (int)((uint)(pModoVideo.uSizeX- m_iMargenLeft- m_iMargenRight));
        int iSizePantallaY= (int)((uint)(pModoVideo.uSizeY- m_iMargenUp- m_iMargenDown));

        m_iNumVentanasFormatoActual= 1;

        for(uint i=0; i < MAXVENTANAS; i++)
        {
            if(i < m_iNumVentanasFormatoActual)
            {
                if(m_TablaVisor[i].GetPadre() == null)
                {
                    V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                    if(VentanaRaiz != null)
                    {
                        VentanaRaiz.InsertaHija(m_TablaVisor[i]);
                    }
                }
            }
            else
            {
                if(m_TablaVisor[i].GetPadre() != null)
                {
                    V_CVentana VentanaRaiz = Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz();
                    if(VentanaRaiz != null)
                    {
                        VentanaRaiz.SacaHija(m_TablaVisor[i]);
                    }
                }
            }
        }
        m_TablaVisor[0].SetMarcoVentana(0);	// Sin marco
        m_TablaVisor[0].V_SetRect(RectVentana);
        Globals.g_pJuego.GetGestorVentanas().ActualizaPosibleCambioVentanaActiva();
    }

    /// <summary>
    /// Runs after attachment changes so each window, and the dramatic window when present, updates
    /// its on/off state.
    /// </summary>
    private void ActualizarEstadoOnOffVisoresMundo()
    {
        for(uint i=0; i < MAXVENTANAS; i++)
        {
            m_TablaVisor[i].ActualizarEstadoOnOffVisorMundo();
        }
        if(m_pVisorMundoDramatica != null)
        {
            m_pVisorMundoDramatica.ActualizarEstadoOnOffVisorMundo();
        }
    }
    /// <summary>
    /// Resets every field to its starting value and replaces the table with six null slots, so the
    /// windows must be rebuilt afterwards, as Init and Serialise do. Defaults are VERYLOW scenery,
    /// HIGH visuals, integer-only scroll zoom on and edge scrolling off.
    /// </summary>
    private void BorraVars()
    {
        m_bHayCambiosQuateno= false;
        
        m_iNumVentanasFormatoActual= 0;
        m_pVisorMundoSeleccionado= null;
        m_pVisorMundoDramatica= null;
        m_pCursorMundo= null;
        m_bVentanaDramaticaVisible= false;
        m_DescripcionPosicionCursor= new TDescPosicionCursor();

        m_TablaVisor= new CVentanaVisorMundo[MAXVENTANAS];
        m_iEscenarioDescripcionPosicionCursor= 0;
        m_iMargenLeft= 0;
        m_iMargenRight= 0;
        m_iMargenUp= 0;
        m_iMargenDown= 0;
        m_bInterfazXFlip= false;
        m_TipoVisualizacionScenery= TTipoVisualizacion.VERYLOW;
        m_TipoVisualizacionVisual= TTipoVisualizacion.HIGH;
        m_bForceDrawAlways= false;

        m_bScrollZoom1SoloEnteros= true;
        m_bScrollEnMargenes= false;
        m_bScrollEnMargenesDesactivadoExternamente= false;
        m_pGestorVD= null;

    }

    /// <summary>
    /// Drops the windows, the dramatic window, the cursor and the dramatic-window manager. Settings
    /// such as margins and visualisation types are left as they are.
    /// </summary>
    private void LiberaVars()
    {
        m_TablaVisor= new CVentanaVisorMundo[MAXVENTANAS];

        m_pVisorMundoDramatica= null;
        m_pCursorMundo= null;
        m_pGestorVD= null;
    }
    /// <summary>
    /// If the window's scenario is not yet marked this tick, it is marked and appended as a main
    /// entry, followed by each unmarked additional scenario drawn at this window's rotation. If it
    /// was already marked, for example as another window's additional scenario, its entry is turned
    /// into a main one. Window A on scenario 3 with additional 5 gives [3 main, 5 additional];
    /// window B on 5 then turns entry 5 into a main entry.
    /// </summary>
    private void RellenaTablaUnEscenario(CGestorEscenarios.TInfoEMVPintandose [] papTablaInfoEMVPintandose, CVentanaVisorMundo pVentanaVisor, ref int piEscPint)
    {
        CDescEscenario pDescEsc = pVentanaVisor.GetDescEscenario();
        if(!pDescEsc.IsPintadoDuranteEsteTick())
        {
            pDescEsc.SetPintadoDuranteEsteTick();
            papTablaInfoEMVPintandose[piEscPint].pDescEsc= pDescEsc;
            papTablaInfoEMVPintandose[piEscPint].bEsAdicional= false;
            piEscPint++;

            CEscenarioMundoVisual pEMV= pDescEsc.GetEmv();
            if(pEMV.GetNumEscenariosAdicionales()!= 0)
            {
                // Comprobamos si en el escenario adicional se debe pintar el escenario adicional
                m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.Init(pEMV.GetListaEscenariosAdicionales(), true);
                while(!m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.IsAtEnd)
                {
                    CEscenarioMundoVisual.TNodoEscenarioAdicional pEscenarioAdicional=(CEscenarioMundoVisual.TNodoEscenarioAdicional)m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter;
                    CEscenarioMundoVisual pEMVAdicional= pEscenarioAdicional.pEMV;
                    if(pEscenarioAdicional.pInfo.SeDebePintarEscenarioEnEsteGiro(pVentanaVisor.GetGiro()))
                    {
                        uint nNumEsc= pEMVAdicional.GetEscenario();
                        CDescEscenario pDescEscenario= Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)nNumEsc);
                        if(pDescEscenario != null)
                        {
                            if(!pDescEscenario.IsPintadoDuranteEsteTick())
                            {
                                pDescEscenario.SetPintadoDuranteEsteTick();
                                papTablaInfoEMVPintandose[piEscPint].pDescEsc= pDescEscenario;
                                papTablaInfoEMVPintandose[piEscPint].bEsAdicional= true;
                                piEscPint++;
                            }
                            // An additional scenario is flagged as being drawn even when an
                            // earlier window had already added it.
                            pDescEscenario.SetPintandoseActualmente(true);
                        }
                    }
                    m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter++;
                }
                m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.End();


            }
        }
        else
        {
            // El escenario ya se habia insertado por ser adicional a alguna otra camara
            // pasamos el estado a no adicional
            int iEscPint= -1;
            for(int i=0; i < piEscPint && iEscPint== -1; i++)
            {
                if(papTablaInfoEMVPintandose[i].pDescEsc == pDescEsc)
                {
                    iEscPint= i;
                }
            }
            if(iEscPint != -1)
            {
                papTablaInfoEMVPintandose[iEscPint].bEsAdicional= false;
            }
        }

        // For 2D scenarios, this window's camera is recorded as the one being drawn; when several
        // windows show the same scenario, the last one processed sets it.
        pDescEsc.SetPintandoseActualmente(true);
        if(pDescEsc.Is2D())
        {
            CCamaraEscenarioVisual pCamara= pVentanaVisor.GetVisorMundo().GetCamara();
            if(pCamara!=null)
            {
                pDescEsc.SetCamaraPintandose(pCamara.GetNumCamara());
            }
        }


    }
    private void EjecutarCambiosQuateno()
    {
        for(uint i=0; i < MAXVENTANAS; i++)
        {
            m_TablaVisor[i].EjecutarCambiosQuateno();
        }
        if(m_pVisorMundoDramatica != null)
        {
            m_pVisorMundoDramatica.EjecutarCambiosQuateno();
        }
        m_bHayCambiosQuateno= false;


    }
    /// <summary>
    /// Checks only enabled windows of the current format. It disables those whose scenario passes
    /// neither Misc.GetHayAlgunBichoControlableEnEscenario nor
    /// Misc.GetHayAlgunBichoControlableAsomadoAlEscenario. Windows it disables are not re-enabled
    /// here, because disabled ones are skipped.
    /// </summary>
    private void Run_CambiarLosVisoresQueNoTenganAliados()
    {

        for(uint i=0; i < GetCantVisoresFormatoActual(); i++)
        {
            if(!m_TablaVisor[i].GetDeshabilitada())
            {
                bool bScenerioConAliados= (Misc.GetHayAlgunBichoControlableEnEscenario(m_TablaVisor[i].GetEscenario()) ||
                Misc.GetHayAlgunBichoControlableAsomadoAlEscenario(m_TablaVisor[i].GetEscenario()));

                m_TablaVisor[i].SetDeshabilitada(!bScenerioConAliados);
            }
        }
    }
    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    //
    // CListaConfiguracionVentanas::
    //
    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------

    public static void InicializaListaConfiguacionVentanasVisoresMundo()
    {

        // FORMATO_UNO_0 //---------
            sListaConfiguracionVentanas[FORMATO_UNO_0].Inserta(
            new CWndConfiguracionInfo(0,  0, -1, -1,  1, 1, 1, 1));

        // FORMATO_DOS_0 //---------
        // Dos ventanas en horizontal
        sListaConfiguracionVentanas[FORMATO_DOS_0].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -2, -1, 		1,1,1,1));
        // Each Inserta adds one window entry to a format's list. FORMATO_LIBRE gets no entries,
        // since ReColocaLosVisoresEnFormatoLibre places its single window directly. This
        // initializer must run before SetFormatoEscritorio lays out any tiled format.
        sListaConfiguracionVentanas[FORMATO_DOS_0].Inserta(
        new CWndConfiguracionInfo(-2,	 0, -2, -1, 		1,1,1,1));

        // FORMATO_DOS_1 //---------
        // Dos ventanas en vertical
        sListaConfiguracionVentanas[FORMATO_DOS_1].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -1, -2,			1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_DOS_1].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -1, -2,			1,1,1,1));

        // FORMATO_TRES_0 //---------
        // Tres ventanas ( dos en vertical)
        sListaConfiguracionVentanas[FORMATO_TRES_0].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -3, -1, 		0,0,2,1));
        sListaConfiguracionVentanas[FORMATO_TRES_0].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		2,1,1,1));
        sListaConfiguracionVentanas[FORMATO_TRES_0].Inserta(
        new CWndConfiguracionInfo(-3,	-2, -3, -2, 		2,1,1,1));

        // FORMATO_TRES_1 //---------
        // Tres ventanas ( dos en horizontal)
        sListaConfiguracionVentanas[FORMATO_TRES_1].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -2, -1, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_TRES_1].Inserta(
        new CWndConfiguracionInfo(-2,	 0, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_TRES_1].Inserta(
        new CWndConfiguracionInfo(-2,	-2, -2, -2, 		1,1,1,1));

        // FORMATO_TRES_2 //---------
        // Tres ventanas ( dos en horizontal, 1 de referencia)
        sListaConfiguracionVentanas[FORMATO_TRES_2].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_TRES_2].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_TRES_2].Inserta(
        new CWndConfiguracionInfo(-2,	 0, -2, -1, 		1, 0, 1, 1));


        // FORMATO_CUATRO_0 //---------
        // Cuatro ventanas ( dos en horizontal)
        sListaConfiguracionVentanas[FORMATO_CUATRO_0].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_0].Inserta(
        new CWndConfiguracionInfo(-2,	 0, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_0].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_0].Inserta(
        new CWndConfiguracionInfo(-2,	-2, -2, -2, 		1,1,1,1));

        // FORMATO_CUATRO_1 //---------
        // Cuatro ventanas ( dos en vertical, dos en horizontal)
        sListaConfiguracionVentanas[FORMATO_CUATRO_1].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -1, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_1].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_1].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CUATRO_1].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		2,1,1,1));

        // FORMATO_CINCO_0 //---------
        sListaConfiguracionVentanas[FORMATO_CINCO_0].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CINCO_0].Inserta(
        new CWndConfiguracionInfo(-2,	-2, -2, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CINCO_0].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CINCO_0].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_CINCO_0].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		2,1,1,1));

        // FORMATO_SEIS_0 //---------
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo( 0,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo(-3,	 0, -3, -2, 		2,1,1,1));
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo( 0,	-2, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo(-3,	-2, -3, -2, 		1,1,1,1));
        sListaConfiguracionVentanas[FORMATO_SEIS_0].Inserta(
        new CWndConfiguracionInfo(-3,	-2, -3, -2, 		2,1,1,1));
    }

    /// <summary>
    /// Static iterator shared by every call to RellenaInfoVentana; each use is bracketed by Set and
    /// End.
    /// </summary>
    private static CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional> s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter = new CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional>();
    /// <summary>
    /// Sets to true, in pabEscenariosVisibles, the window's own scenario and each additional
    /// scenario drawn at the window's rotation that has a description. The array is indexed by
    /// scenario number and must cover every scenario number. Entries are never cleared, so the
    /// caller can accumulate results over several windows.
    /// </summary>
    public static void RellenaInfoVentana(CVentanaVisorMundo pVentana, bool[] pabEscenariosVisibles)
    {
        pabEscenariosVisibles[pVentana.GetEscenario()]= true;

        CEscenarioMundoVisual pEMV= pVentana.GetDescEscenario().GetEmv();
        if(pEMV.GetNumEscenariosAdicionales()!= 0)
        {
            // Comprobamos si en el escenario adicional se debe pintar el escenario adicional
            s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.Set(pEMV.GetListaEscenariosAdicionales(), true);
            while(!s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.IsAtEnd)
            {
                CEscenarioMundoVisual.TNodoEscenarioAdicional pEscenarioAdicional=(CEscenarioMundoVisual.TNodoEscenarioAdicional)s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter;
                CEscenarioMundoVisual pEMVAdicional= pEscenarioAdicional.pEMV;
                if(pEscenarioAdicional.pInfo.SeDebePintarEscenarioEnEsteGiro(pVentana.GetGiro()))
                {
                    uint nNumEsc= pEMVAdicional.GetEscenario();
                    CDescEscenario pDescEscenario= Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)nNumEsc);
                    if(pDescEscenario != null)
                    {
                        pabEscenariosVisibles[nNumEsc]= true;
                    }

                }
                s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter++;
            }
            s_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter.End();
        }
    }

    /// <summary>
    /// One configuration list per format constant below FORMATO_ULTIMO, filled by
    /// InicializaListaConfiguacionVentanasVisoresMundo.
    /// </summary>
    private static CListaConfiguracionVentanas[] sListaConfiguracionVentanas= Arrays.NewArray<CListaConfiguracionVentanas>(FORMATO_ULTIMO );
    /// <summary>
    /// Quality levels ordered from lowest to highest; Serialise stores them as one byte.
    /// </summary>
    public enum TTipoVisualizacion
    {
        VERYLOW= 0,
        LOW= 1,
        MED= 2,
        HIGH= 3
    };
}
