/// <summary>
/// Tracks one watched creature and turns its view pieces into coloured polygons each tick.
/// ChivateDe picks the creature and initialises the shared CQuesitosVista from that creature's
/// view. Run checks that a viewer shows the viewed scenario or its parent, recomputes the pieces
/// and hands them to InsertaVolumenesDinamicosQuesitos. That method picks a colour set by the
/// creature's side and state and feeds each polygon to a laser instance. The draw step passes only
/// colour IDs, so cacheColours must have run first; Init and Serialise both call it.
/// </summary>
public class CChivato : ISavRWSerialise
{
    public CChivato()
    {
        m_bOk = false;
    }
    public int Init()
    {
        int iRetVal = 0;
        // End first releases any view built by an earlier Init, so Init can be called again on a
        // live object; BorraVars then also forgets the watched creature.
        End();
        BorraVars();
        m_pQuesitoVista = new CQuesitosVista();
        // Colours are registered here because InsertaVolumenesDinamicosQuesitos passes only colour
        // IDs to the laser; a load goes through Serialise, which registers them again.
        cacheColours();
        if (0 == iRetVal)
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
        }
        return IsOk() ? 0 : 1;
    }

    public void cacheColours()
    {
        // Alpha goes in the top byte: a ViewconeAlpha of 0.5 gives 127.5, which is truncated to
        // 127 and shifted left 24 bits to 0x7F000000. It is passed beside each colour to
        // addColour.
        uint Alpha = (uint)(OriginalGameOptions.ViewconeAlpha * 255.0f) << 24;
        // Each side or state has three entries, one per view limit, matched in
        // InsertaVolumenesDinamicosQuesitos: Cerca for QL_VISTACORTA, Lejos for QL_VISTALARGA and
        // RangoFoco for QL_VISTAPAFOCOS.
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(70, 70, 140), Alpha, ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorCerca);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(30, 30, 110), Alpha, ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorLejos);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(10, 10, 90), Alpha, ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorRangoFoco);

        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(140, 70, 70), Alpha, ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorCerca);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(110, 30, 30), Alpha, ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorLejos);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(90, 10, 10), Alpha, ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorRangoFoco);

        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(16, 56, 24), Alpha, ColorMonoCache.ColourID.TBA_ALEMAN_uiColorCerca);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(16, 32, 8), Alpha, ColorMonoCache.ColourID.TBA_ALEMAN_uiColorLejos);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(6, 16, 0), Alpha, ColorMonoCache.ColourID.TBA_ALEMAN_uiColorRangoFoco);

        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(80, 48, 8), Alpha, ColorMonoCache.ColourID.DEFAULT_uiColorCerca);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(56, 40, 24), Alpha, ColorMonoCache.ColourID.DEFAULT_uiColorLejos);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(32, 32, 32), Alpha, ColorMonoCache.ColourID.DEFAULT_uiColorRangoFoco);

        // CLEAR and CUSTOM are registered with alpha 0. CLEAR is the ID used when no creature is
        // watched and for pieces whose limit matches no case.
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(0, 0, 0), 0, ColorMonoCache.ColourID.CLEAR);
        ColorMonoCache.addColour(GlobalMembers.GE_MakeColor(255, 255, 0), 0, ColorMonoCache.ColourID.CUSTOM);

    }
    public void End()
    {
        // Only an initialised object releases anything, so End calls after the first do nothing.
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public void ChivateDe(CBicho pBicho)
    {
        // Passing the creature already watched does nothing. Passing null, or a creature without a
        // player view, deactivates the current creature and leaves none watched.
        if (pBicho != m_pBichoActual)
        {
            if (m_pBichoActual != null)
                DesactivaActual();
            m_pBichoActual = null;
            // A creature is only accepted when GetVistaParaJugador returns a view, the same test
            // Run repeats each tick.
            if (pBicho != null && pBicho.GetVistaParaJugador() != null)
            {
                m_pBichoActual = pBicho;
                if (m_pBichoActual != null)
                    ActivaActual();
            }
        }
    }
    public CBicho GetBicho()
    {
        return m_pBichoActual;
    }
    public CQuesitosVista GetQuesitos()
    {
        return m_pQuesitoVista;
    }
    public int GetEscenarioQuesitos()
    {
        // -1 means no scenario: either no creature is watched, or the spot seen through a window
        // has no sector.
        int iEscenario = -1;
        if (m_pBichoActual != null)
        {
            // While the creature looks through a window, the pieces belong to the scenario being
            // looked at, not the one it stands in.
            if (m_pBichoActual.CompruebaEstaMirandoPorVentana())
            {
                TDescriptorPosicion DescPosMirada = m_pBichoActual.GetPosALaQueMiroPorVentana();
                if (DescPosMirada.pSector != null)
                    iEscenario = DescPosMirada.pSector.GetIndiceEscenario();
            }
            else
                iEscenario = m_pBichoActual.m_nEscenario;
        }
        return iEscenario;
    }
    public void Run()
    {
        // If any of these tests fails, the creature is dropped on this tick, so a creature that
        // loses its player view stops being watched.
        if (m_pBichoActual != null && m_pBichoActual.GetVistaParaJugador() != null && m_pQuesitoVista.IsOk())
        {
            CEscenarioMundoVisual pEscVisual = Globals.g_pMundo.GetDescEscenario(this.GetEscenarioQuesitos()).GetEmv();
            // Pieces are only recomputed when a viewer shows the scenario or its parent scenario.
            // Otherwise the tick does nothing and keeps the creature.
            if (pEscVisual != null && (
                    pEscVisual.TeEstaVisualizandoAlgunVisor() ||
                    (pEscVisual.m_pEscenarioPadre != null && pEscVisual.m_pEscenarioPadre.TeEstaVisualizandoAlgunVisor())))
            {
                if (m_pQuesitoVista.CalculaQuesitos())
                {
                    InsertaVolumenesDinamicosQuesitos();
                }
            }
        }
        else
            DesactivaActual();
    }
    public void DrawTrazaLaser(CBicho pBicho)
    {
        CVista pVista = pBicho.GetVista();
        TOrigenVista OrigenVista = new TOrigenVista();
        pVista.CalcSourceVista(OrigenVista);
        TVector3 vColision = new TVector3();
        TSector pSector = null;
        byte r = 255;
        byte g = 0;
        byte b = 0;
        // A trace is made only when the world reports a collision point and sector and the
        // creature's view origin has a sector. It runs from that origin to vColision with the
        // fixed r, g and b bytes.
        if (Globals.g_pMundo.GetTestigoStatus(ref vColision, ref pSector) && OrigenVista.DescPos.pSector != null)
        {
            int iIndiceEscenario = OrigenVista.DescPos.pSector.GetIndiceEscenario();
            CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(iIndiceEscenario).GetEmv();
            // Like Run, this draws only when a viewer shows the origin's scenario, but the parent
            // scenario is not checked here.
            if (pEmv != null && pEmv.TeEstaVisualizandoAlgunVisor())
            {
                Globals.g_pMundo.GetGestorTrazasLaser().CreateTrazaLaserChivato(vColision, OrigenVista.DescPos, r, g, b);
            }
        }
    }
    public int Serialise(ISavRW _pRW)
    {
        // Reading starts from cleared fields, so nothing of the current state survives a load.
        if (_pRW.IsReading())
            BorraVars();
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // The creature is stored as a pointer reference. The view, colour cache and laser
            // handle are not saved; they are rebuilt below after reading.
            m_pBichoActual = _pRW.savPtr(m_pBichoActual);
            if (_pRW.IsReading())
            {
                cacheColours();
                m_pQuesitoVista = new CQuesitosVista();
                // The handle restarts at 0, as in a new object, so no handle from before the load
                // is reused.
                m_laserInstanceHandle = 0;
                if (m_pBichoActual != null)
                    m_pQuesitoVista.Init(m_pBichoActual.GetVista());
            }
        }
        return 0;
    }
    /// <summary>
    /// BorraVars forgets both the view and the creature, while LiberaVars, used by End and a failed
    /// Init, drops only the view.
    /// </summary>
    private void BorraVars()
    {
        m_pQuesitoVista = null;
        m_pBichoActual = null;
    }
    private void LiberaVars()
    {
        m_pQuesitoVista = null;
    }
    private void ActivaActual()
    {
        m_pQuesitoVista.Init(m_pBichoActual.GetVista());
    }
    private void DesactivaActual()
    {
        // The creature's view is asked to force a recomputation before the link is dropped. The
        // shared view is then ended, so ActivaActual must Init it again before it is used.
        if (m_pBichoActual != null && m_pBichoActual.GetVista() != null)
            m_pBichoActual.GetVista().SetFuerzaCalculoDeQuesitos();
        m_pBichoActual = null;
        m_pQuesitoVista.End();
    }
    private void InsertaVolumenesDinamicosQuesitos()
    {
        int iEscenarioPintado = Globals.g_pMundo.GetMundoSectores().GetIndiceMapa(m_pQuesitoVista.GetMapa());
        // Nothing is drawn when the scenario of the pieces' map isn't visible.
        if (!OriginalGame.IsScenarioVisibleSafe(iEscenarioPintado))
            return;
        ColorMonoCache.ColourID cerca = ColorMonoCache.ColourID.CLEAR;
        ColorMonoCache.ColourID lejos = ColorMonoCache.ColourID.CLEAR;
        ColorMonoCache.ColourID rangofoco = ColorMonoCache.ColourID.CLEAR;
        if (m_pBichoActual != null)
        {
            // Order matters here: side 2 wins over the nervous flag, which wins over side 1. A
            // side 1 creature with FL_ESTOY_NERVIOSO gets the nervous colours, while a nervous
            // side 2 creature keeps the neutral ones.
            if (m_pBichoActual.GetTipoBandoInicial() == 2u)
            {
                cerca = ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorCerca;
                lejos = ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorLejos;
                rangofoco = ColorMonoCache.ColourID.TBA_NEUTRAL_uiColorRangoFoco;
            }
            else if (m_pBichoActual.GetFlags2().IsSet(CBicho.TFlags2.FL_ESTOY_NERVIOSO))
            {
                cerca = ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorCerca;
                lejos = ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorLejos;
                rangofoco = ColorMonoCache.ColourID.FL_ESTOY_NERVIOSO_uiColorRangoFoco;
            }
            else if (m_pBichoActual.GetTipoBandoInicial() == 1u)
            {
                cerca = ColorMonoCache.ColourID.TBA_ALEMAN_uiColorCerca;
                lejos = ColorMonoCache.ColourID.TBA_ALEMAN_uiColorLejos;
                rangofoco = ColorMonoCache.ColourID.TBA_ALEMAN_uiColorRangoFoco;
            }
            else
            {
                cerca = ColorMonoCache.ColourID.DEFAULT_uiColorCerca;
                lejos = ColorMonoCache.ColourID.DEFAULT_uiColorLejos;
                rangofoco = ColorMonoCache.ColourID.DEFAULT_uiColorRangoFoco;
            }
        }
        CDescEscenario pDesc = Globals.g_pMundo.GetDescEscenario(iEscenarioPintado);
        pDesc.GetEmv();
        // The handle field is passed by reference so the fetched laser instance can be kept across
        // ticks; the 3D flag comes from the painted scenario.
        var laser = LaserInstance.FetchInstance(ref m_laserInstanceHandle, pDesc.Is3D());
        if (laser != null)
            laser.BeginPoly();
        CDynamicSet<TQuesito> pCachos = m_pQuesitoVista.GetListaCachos();
        {
            var _end__ = pCachos.Cuenta();
            for (int i = 0; i != _end__; i++)
            {
                TQuesito pCacho = pCachos.GetpElem(i);
                int iNumVerticesInsertados = pCacho.iVertex;
                // A piece needs at least three vertices to form a polygon, so pieces with 0 to 2
                // vertices are skipped.
                if (iNumVerticesInsertados > 2)
                {
                    ColorMonoCache.ColourID color = ColorMonoCache.ColourID.CLEAR;
                    TVector3[] pVertices = pCacho.aVertices;
                    // uProf tells which view limit a piece belongs to; values other than the three
                    // cases leave the piece CLEAR.
                    switch ((TQuesitoLimitesId)pCacho.uProf)
                    {
                        case TQuesitoLimitesId.QL_VISTAPAFOCOS:
                            color = rangofoco;
                            break;
                        case TQuesitoLimitesId.QL_VISTALARGA:
                            color = lejos;
                            break;
                        case TQuesitoLimitesId.QL_VISTACORTA:
                            color = cerca;
                            break;
                    }
                    if (laser != null)
                        laser.AddToPoly(pVertices, iNumVerticesInsertados, color, pCacho.pSector.EsTerrenoAguaProfunda());
                }
            }
        }
        if (laser != null)
            laser.EndPoly();
    }
    /// <summary>
    /// Set by Init and by Serialise; End releases only when it is true.
    /// </summary>
    private bool m_bOk;
    private const int MAX_VERTICES_QUESITO = 100;
    private CQuesitosVista m_pQuesitoVista;
    private CBicho m_pBichoActual;
    private uint m_laserInstanceHandle = 0;
    private TVector3[] InsertaVolumenesDinamicosQuesitos_BufferVertices = new TVector3[MAX_VERTICES_QUESITO];
}
