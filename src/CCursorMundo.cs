/*
 * Animates and positions a world-space cursor sprite that lives inside a scenario's visual
 * container. Init must run first: it loads the cursor graphics library, builds one dynamic visual
 * holding a single sprite in scenario 0, and caches the fifteen animation bitmaps. SetPos places
 * the cursor and, when the scenario number changes, moves the visual into that scenario's
 * container. Run advances the animation and decides visibility on each call. End, and any failed
 * Init, release the visual from whichever scenario m_iNumEscenarioActual names, so that index must
 * always track where the visual currently lives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CCursorMundo
{
    public const int NUMBMPSANIMACION = 15;
    /// <summary>
    /// Number of Run calls each animation frame stays on screen; with 15 frames, a full loop takes
    /// 30 calls.
    /// </summary>
    public const int TIMERCHANGE = 2;
    //---------------------------------------------------------- 
    private float WATER_HEIGHT_OFFSET = 4f;

    private CVisualDinamico m_pVisualDinamico = null;
    private CVisualGraficoSprite m_pVisualGraficoSprite = null;
    CGraphicsResourceLibrary m_pResourceLibraryCursores = null;
    //--------------
    private TVector3 m_Pos = new TVector3();
    //--------------
    private int m_iNumEscenarioActual = 0;
    //--------------
    private CBitmap[] m_pBitmap = Arrays.NewArray<CBitmap>(NUMBMPSANIMACION);
    //--------------
    private int m_iFrameActual = 0;
    private int m_iTimer = 0;
    //--------------
    private bool m_bVisible = false;
    //--------------
    private bool m_bOk = false;
    //---------------------------------------------------------- 
    public CCursorMundo()
    {
        m_bOk = false;
    }
    //---------------------------------------------------------- 
    public int Init()
    {
        int iRes = 0;

        // Releases the visual from any earlier successful Init before BorraVars drops the
        // references; without this, the old visual would never be removed from its scenario.
        End();

        // This also resets the scenario index to 0, so Init always creates the visual in scenario
        // 0.
        BorraVars();

        m_pResourceLibraryCursores = new CGraphicsResourceLibrary();
        if ((m_pResourceLibraryCursores == null) || (m_pResourceLibraryCursores.Init("DATA\\INTERFAZ\\CURMUNDO.GRL") != 0))
        {
            iRes = 1;
            m_pResourceLibraryCursores = null;
        }

        // A missing scenario or manager counts as failure, since SetPos and Run use the sprite
        // without a check.
        if (iRes == 0)
        {
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
            if ((pDescEscenario == null) || (pDescEscenario.GetEmv() == null))
            {
                iRes = 1;
            }
            else
            {
                m_pVisualDinamico = pDescEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_PREFERENTE);
                m_pVisualDinamico.SetNumVisualesGraficos(1);

                m_pVisualDinamico.GetVolume().InitCylinder(20f, 0.0f);

                m_pVisualGraficoSprite = new CVisualGraficoSprite("WORLD CURSOR");
                if (m_pVisualGraficoSprite != null)
                {
                    m_pVisualGraficoSprite.Init();

                    for (int i = 0; i < NUMBMPSANIMACION; i++)
                    {
                        // Frame i uses the bitmap named World(i+1), so the names run from World1
                        // to World15; the invariant culture keeps the digits fixed.
                        string strName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "World{0}", (i + 1));
                        m_pBitmap[i] = m_pResourceLibraryCursores.GetBitmapByName(strName);
                    }

                    // Frame 0 stays on screen until Run first advances the animation.
                    m_pVisualGraficoSprite.SetFrameData(m_pBitmap[0], 0);

                    m_pVisualDinamico.SetVisualGrafico(m_pVisualGraficoSprite, 0);
                    m_pVisualGraficoSprite.GetSpriteInstance().SetCursorMode();
                    m_bVisible = true;
                }
            }
        }

        if (iRes == 0)
        {
            m_bOk = true;
        }
        else
        {
            // Removes any visual already created and drops the library, leaving m_bOk false.
            LiberaVars();
        }

        return iRes;
    }
    //---------------------------------------------------------- 
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    //---------------------------------------------------------- 
    public bool IsOk()
    {
        return m_bOk;
    }
    //---------------------------------------------------------- 
    public void SetPos(int nNumEscenario, TDescPosicionCursor currentPos)
    {
        TVector3 v3Pos = currentPos.PosMundo;

        bool toWater = (currentPos.pSector != null) && currentPos.pSector.IsWaterSector();
        if (toWater)
        {
            // Only the position is offset. The water flag is passed on either way, so leaving
            // water clears it.
            v3Pos.z += WATER_HEIGHT_OFFSET;
        }
        m_pVisualGraficoSprite.GetSpriteInstance().SetWater(toWater);

        m_Pos = v3Pos;

        // The visual moves only when both scenarios and their containers exist. If either is
        // missing, the index is left unchanged so that LiberaVars still finds the visual where it
        // is, and the position below is set in the old scenario.
        if (m_iNumEscenarioActual != nNumEscenario)
        {
            CDescEscenario pDescEscenarioOrigen = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
            CDescEscenario pDescEscenarioDestino = Globals.g_pMundo.GetDescEscenario(nNumEscenario);
            if ((pDescEscenarioOrigen != null) && (pDescEscenarioOrigen.GetEmv() != null) && (pDescEscenarioDestino != null) && (pDescEscenarioDestino.GetEmv() != null))
            {
                pDescEscenarioOrigen.GetEmv().MoverVisualDinamico(pDescEscenarioDestino.GetEmv(), m_pVisualDinamico);
                m_iNumEscenarioActual = nNumEscenario;
            }
        }

        m_pVisualDinamico.SetPos(v3Pos); //lo movemos siempre
    }
    //---------------------------------------------------------- 
    public void Run()
    {
        // The frame advances on every second call. From frame 14 it wraps to 0, and the timer
        // restarts at 0 each time.
        m_iTimer++;
        if (m_iTimer >= TIMERCHANGE)
        {
            m_iFrameActual++;
            if (m_iFrameActual >= NUMBMPSANIMACION)
            {
                m_iFrameActual = 0;
            }
            m_pVisualGraficoSprite.SetFrameData(m_pBitmap[m_iFrameActual], 0);
            m_iTimer = 0;
        }

        if (m_pVisualDinamico != null)
        {
            // Visibility is recomputed on every call, so Show(true) only permits display. The
            // cursor stays hidden while the pointer is over a UI object or while the application
            // manager asks to hide it.
            bool bUiNotSelected = !EventSystem.current.IsPointerOverGameObject();
            //mostramos el world anillo dependiendo del cursor actual y si estamos o no sobre un eveto
            m_pVisualDinamico.Show(bUiNotSelected && m_bVisible && !Globals.g_pGestorAplicacion.OcultarCursorMundoACausaCursorActual());
        }
    }
    //---------------------------------------------------------- 
    public void Show(bool bShow)
    {
        if (m_pVisualDinamico != null)
        {
            m_pVisualDinamico.Show(bShow);
        }
        // Run combines this flag with the pointer and cursor checks on each call.
        m_bVisible = bShow;
    }
    //---------------------------------------------------------- 
    public bool IsVisible()
    {
        return m_bVisible;
    }
    //---------------------------------------------------------- 
    private void BorraVars()
    {
        m_pVisualDinamico = null;
        m_pResourceLibraryCursores = null;
        m_iNumEscenarioActual = 0;
        m_Pos = TVector3.Zero;
        m_pVisualGraficoSprite = null;
        for (int i = 0; i < NUMBMPSANIMACION; i++)
        {
            m_pBitmap[i] = null;
        }
        m_iFrameActual = 0;
        m_iTimer = 0;
        m_bVisible = false;
    }
    //---------------------------------------------------------- 
    private void LiberaVars()
    {
        CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
        if ((pDescEscenario != null) && (pDescEscenario.GetEmv() != null) && (m_pVisualDinamico != null))
        {
            pDescEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinamico);
            m_pVisualDinamico = null;
        }
        m_pResourceLibraryCursores = null;
    }
    //---------------------------------------------------------- 
}
