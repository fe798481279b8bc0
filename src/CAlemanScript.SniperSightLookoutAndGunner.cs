/*
 * Drives one German soldier through his sniper-scope aiming, binocular lookout and gun-crew
 * behaviour states. Each state has the same shape: an Aplaza method stores the state to resume and
 * defers entry through EjecutaEstadoIntermedio, a PonEn method enters it once AlSalirDelEstado
 * returns ASR_NORMAL, and a Run method is called every tick and moves between sub-states. The
 * lookout state fixes the soldier's view on a seen ally and, while the target stays visible, sends
 * fire orders to the gunner in m_pBichoArtilleroDeVigia. Sight ranges are switched through
 * SetTipoVista, which each state calls on entry and on exit.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Switches to the sniper rifle whenever it still has ammunition. When it has none, the soldier
    /// drops back to pistol and initial view only if sniper mode was active, so repeated calls
    /// without ammunition change nothing.
    /// </summary>
    private void SeleccionaRifleFrancotiradorSiTieneBalas()
    {
        if (m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO);
            m_bModoFrancotiradorActivado = true;
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_FRANCOTIRADOR_MIRA);
            return;
        }

        if (m_bModoFrancotiradorActivado)
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
            m_bModoFrancotiradorActivado = false;
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
        }
    }

    /// <summary>
    /// Fills all four delay slots with one position, so the first CalculaPosicionDeMira calls after
    /// a reset do not read old target positions from earlier aiming.
    /// </summary>
    private void RellenaDelayBufferMira(TVector3 v3)
    {
        for (int i = 0; i < 4; i++)
        {
            m_av3DelayPosTarget[i] = v3;
        }
    }

    /// <summary>
    /// Places the scope marker near the target with a swaying offset and a lag of nDelayMira ticks,
    /// and creates the marker lazily on its first call. fDesviacionMira scales the sway, so at 0
    /// the marker sits 20 units above the delayed target position.
    /// </summary>
    private void CalculaPosicionDeMira(float fDesviacionMira, int nDelayMira)
    {
        // Stays at the zero vector if neither the soldier nor his dummy is in the same scenario as
        // the target, so the sway direction is then measured from the origin.
        TVector3 posOrigen = default(TVector3);
        if (m_pBicho.GetpDescPos().pSector.GetIndiceEscenario() == m_TargetVistoInDIQ.GetDescPos().pSector.GetIndiceEscenario())
        {
            posOrigen = m_pBicho.GetpDescPos().Posicion;
        }
        else if (m_pBicho.GetDummy().GetDescPos().pSector.GetIndiceEscenario() == m_TargetVistoInDIQ.GetDescPos().pSector.GetIndiceEscenario())
        {
            posOrigen = m_pBicho.GetDummy().GetDescPos().Posicion;
        }

        TVector3 posTarget = m_TargetVistoInDIQ.GetDescPos().Posicion;
        TVector3 diferencia = default(TVector3);
        GlobalMembers.SubVector(ref diferencia, posTarget, posOrigen);
        // Only X and Y are used, so the sway runs in the horizontal plane and Z is handled
        // separately as the vertical offset.
        TVector2 direccion = new TVector2(diferencia.x, diferencia.y);
        GlobalMembers.NormalizeVector(ref direccion);
        // (y, -x) rotates the unit direction 90 degrees, which gives the side-to-side axis across
        // the line of sight.
        TVector2 perpendicular = new TVector2(direccion.y, -direccion.x);
        TVector3 posMira = default(TVector3);
        TVector3 desviacion = default(TVector3);

        // The phase advances 0.1 per call, so the sway speed is tied to how often this runs rather
        // than to elapsed time.
        m_fTimeMiraFrancotirador += 0.1f;
        float t = m_fTimeMiraFrancotirador;
        float fOscilacionLateral = 28f * math.cos(t)
            + DIST_MAS_ALLA_CADAVER * math.cos(t * 1.3f + 0.4487986f)
            + 16f * math.cos(t * 4.777f + 0.628318f);
        // The two cosines of amplitude 24 and 28 keep this within 0 to 104, so the vertical offset
        // never goes below the fixed 20 added to desviacion.z.
        float fOscilacionVertical = 52f
            + 24f * math.cos(t * 0.9f + 0.5235984f)
            + 28f * math.cos(t * 0.7f);

        desviacion.x = perpendicular.x * fOscilacionLateral * fDesviacionMira;
        desviacion.y = perpendicular.y * fOscilacionLateral * fDesviacionMira;
        desviacion.z = fOscilacionVertical * fDesviacionMira + 20f;

        // Four-slot ring buffer: the current target is written at the write index, and the slot
        // nDelayMira steps back is read, wrapped by & 3. Example: write index 1 and delay 2 give
        // (1-2)&3 = 3, the slot written two calls earlier; delay 0 reads the value just stored,
        // and delays of 4 or more wrap.
        m_av3DelayPosTarget[m_nNextPosTargetDelay] = posTarget;
        int iPosRetrasada = (m_nNextPosTargetDelay - nDelayMira) & 3;
        m_nNextPosTargetDelay++;
        m_nNextPosTargetDelay &= 3;
        GlobalMembers.AddVector(ref posMira, m_av3DelayPosTarget[iPosRetrasada], desviacion);

        // The marker is built only while it does not exist, and the scenario index it was built in
        // is kept in m_iEscenarioMiraFranco.
        if (m_pVisualDinMiraFranco == null)
        {
            m_iEscenarioMiraFranco = m_TargetVistoInDIQ.GetDescPos().pSector.GetIndiceEscenario();
            CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_iEscenarioMiraFranco);
            if (descEscenario != null && descEscenario.GetEmv() != null)
            {
                m_pVisualDinMiraFranco = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_ULTIMO_CON_MASCARAS);
                if (m_pVisualDinMiraFranco != null)
                {
                    CVisualGraficoLupa lupa = new CVisualGraficoLupa();
                    CVisualGraficoSprite sprite = new CVisualGraficoSprite("LENS");
                    bool bCreada = false;
                    CBitmap contornoLupa = Globals.g_pJuego.GetBitmapContornoLupa();
                    // Both graphics must initialise (Init returns 0) and the lens outline bitmap
                    // must exist; if not, or if the volume is missing, bCreada stays false and the
                    // partly built marker is destroyed below.
                    if (contornoLupa != null && lupa.Init(CVisualGraficoLupa.TTipoLupa.LUPA_FRANCOTIRADOR) == 0 && sprite.Init() == 0)
                    {
                        sprite.SetFrameData(contornoLupa, 0u);
                        m_pVisualDinMiraFranco.SetNumVisualesGraficos(2u);
                        m_pVisualDinMiraFranco.SetVisualGrafico(lupa, 0u);
                        m_pVisualDinMiraFranco.SetVisualGrafico(sprite, 1u);
                        m_pVisualDinMiraFranco.Show(true);
                        sprite.GetSpriteInstance().SetDepthTesting(false);
                        sprite.GetSpriteInstance().UpdateGameObject();
                        // The crosshair prefab is added only once, as a child of the sprite's
                        // object, so later rebuilds of the marker keep the first instance while
                        // sniper is set.
                        if (sniper == null && sprite.GetGameObject() != null)
                        {
                            sniper = Object.Instantiate<GameObject>(OriginalGame.Instance().m_sniperCrosshair, sprite.GetGameObject().transform);
                            sniper.transform.localScale = new Vector3(20f, 20f, 20f);
                            sniper.transform.localPosition = new Vector3(0f, 90f, 0f);
                            sniper.transform.GetChild(1).gameObject.SetActive(false);
                            // ShadowsOnly hides the sprite mesh itself while it still casts
                            // shadows; the crosshair child stays visible.
                            sprite.GetGameObject().GetComponent<MeshRenderer>().shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                        }

                        CGraphicVolume volumen = m_pVisualDinMiraFranco.GetVolume();
                        if (volumen != null)
                        {
                            bCreada = true;
                            volumen.InitCylinder(DIST_CALC_PUNTO, 10f);
                        }
                    }

                    if (!bCreada)
                    {
                        DestruyeMiraFranco();
                    }
                }
            }
        }

        if (m_pVisualDinMiraFranco != null)
        {
            m_pVisualDinMiraFranco.SetPos(posMira);
        }
    }

    /// <summary>
    /// Applies a view profile and then always refreshes the vigilador through ActualizaVista. A
    /// pending "watching posted soldiers" timer that has reached exactly 0 is ended first and set
    /// to -1, so FinalizaAtentoAApostados runs at most once per timer.
    /// </summary>
    private void SetTipoVista(CAlemanScript.TTipoVistaAlemanScript TipoVistaAlemanScript)
    {
        if (m_iTimerAtentoAApostados == 0)
        {
            m_iTimerAtentoAApostados = -1;
            FinalizaAtentoAApostados();
        }

        switch (TipoVistaAlemanScript)
        {
            case CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL:
                m_pVigilador.SetParametrosVista(m_pParametrosVistaInicial);
                m_pBicho.GetVista().SetVeAgachadosEnTodoRango(false);
                break;
            case CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS:
                m_pVigilador.SetParametrosVista(m_pParametrosVistaEspecial);
                m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
                break;
            case CAlemanScript.TTipoVistaAlemanScript.VISTA_FRANCOTIRADOR_MIRA:
                m_pVigilador.SetParametrosVista(m_pParametrosVistaEspecial);
                m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
                break;
            case CAlemanScript.TTipoVistaAlemanScript.VISTA_BUZO:
                m_pVigilador.SetParametrosVista(m_pParametrosVistaEspecial);
                m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
                break;
            // Only the crouched-target flag changes here; the vigilador keeps whichever view
            // parameters were applied last.
            case CAlemanScript.TTipoVistaAlemanScript.VISTA_ATENTO_APOSTADOS:
                m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
                break;
        }

        m_pVigilador.ActualizaVista();
    }

    private void AplazaEstado_Sc_VigiaMirandoPorPrismaticos(CAlemanScript.TAlSaRet AlSaRet, int iTiempoEspera)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = CAlemanScript.TEstadoScript.STS_VIGIA_MIRANDO_POR_PRISMATICOS;
        m_iTimerScESP = iTiempoEspera;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Starts the binocular lookout. iTiempo counts Run ticks until the binoculars are put away,
    /// and -1 means wait forever. The raise sequence depends on posture (lying and crouched share
    /// one), and m_iTimerSecuenciaPrismaticos is set to its frame count so Run knows when it ends.
    /// </summary>
    private void PonEnEstado_Sc_VigiaMirandoPorPrismaticos(int iTiempo)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_Sc_VigiaMirandoPorPrismaticos(alSaRet, iTiempo);
            return;
        }

        SetEstadoSc(CAlemanScript.TEstadoScript.STS_VIGIA_MIRANDO_POR_PRISMATICOS, CAlemanScript.TSubEstadoScript.SSTS_NULO);
        switch (m_pBicho.GetGEL().GetEstadoLogico())
        {
            case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                m_uSecuenciaPrismaticos = 540u;
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                m_uSecuenciaPrismaticos = 543u;
                break;
            case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                m_uSecuenciaPrismaticos = 543u;
                break;
            default:
                m_uSecuenciaPrismaticos = 540u;
                break;
        }

        PonSecuenciaAle(m_uSecuenciaPrismaticos, true);
        m_iTimerSecuenciaPrismaticos = m_pGestorAnimPeaton.GetNumFramesSecuencia(m_uSecuenciaPrismaticos);
        m_iTimerSc_VigiaMirandoPorPrismaticos = iTiempo;
        m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos = iTiempo == -1;
        m_pGMov.Para();
    }

    /// <summary>
    /// Checks one pending interest event for the lookout. Events about other Germans or corpses are
    /// consumed and ignored. An ally event starts direct shooting at that target unless it is dead
    /// or the soldier is already firing. Any other event falls back to the general vigilance test.
    /// With no pending event this returns false without calling that test.
    /// </summary>
    private bool TestSucedeAlgoEnVigilancia_Vigia()
    {
        bool bDisparando = m_pDisparador.EstaEjecutando();
        bool bSucede = false;
        bool bTestVigilancia = false;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion sensacion = m_pSentidos.GetEventoInteres(true);
            switch (sensacion.Evento)
            {
                case CASSentidos.TEvento.EV_VEB_ALEMAN_DISP:
                case CASSentidos.TEvento.EV_VEB_ALEMAN_HERIDO:
                case CASSentidos.TEvento.EV_VEB_ALEMAN_APUN:
                case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE:
                case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO:
                case CASSentidos.TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO:
                case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO:
                case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO:
                    break;
                case CASSentidos.TEvento.EV_VEB_ALIADO:
                case CASSentidos.TEvento.EV_VED_ALIADO:
                case CASSentidos.TEvento.EV_COL_ALIADO:
                case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                    if (!sensacion.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() && !bDisparando)
                    {
                        PonEnModo_Independiente_DisparandoTarget(sensacion.TargetVisto);
                        bSucede = true;
                    }
                    break;
                default:
                    bTestVigilancia = true;
                    break;
            }
        }

        if (bTestVigilancia)
        {
            bSucede = TestSucedeAlgoEnVigilancia(false);
        }

        return bSucede;
    }

    /// <summary>
    /// Per-tick lookout. When nothing happens, it steps the binocular animation: the end of a raise
    /// sequence switches to binocular view and starts a scan, the end of a looking sequence replays
    /// the same looking sequence, and the end of a lowering sequence restores the initial view and
    /// moves to the next script line.
    /// </summary>
    private void Run_Sc_VigiaMirandoPorPrismaticos()
    {
        if (!TestSucedeAlgoEnVigilancia_Vigia())
        {
            m_iTimerSecuenciaPrismaticos--;
            if (m_iTimerSecuenciaPrismaticos == 0)
            {
                if (m_uSecuenciaPrismaticos == 540u || m_uSecuenciaPrismaticos == 543u)
                {
                    SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS);
                    m_pVigilador.Escanear();
                }

                QuitaSecuenciaAle();
                if (m_uSecuenciaPrismaticos == 539u || m_uSecuenciaPrismaticos == 540u)
                {
                    m_uSecuenciaPrismaticos = 539u;
                    PonSecuenciaAle(m_uSecuenciaPrismaticos, true);
                    m_iTimerSecuenciaPrismaticos = m_pGestorAnimPeaton.GetNumFramesSecuencia(m_uSecuenciaPrismaticos);
                }
                else if (m_uSecuenciaPrismaticos == 542u || m_uSecuenciaPrismaticos == 543u)
                {
                    m_uSecuenciaPrismaticos = 542u;
                    PonSecuenciaAle(m_uSecuenciaPrismaticos, true);
                    m_iTimerSecuenciaPrismaticos = m_pGestorAnimPeaton.GetNumFramesSecuencia(m_uSecuenciaPrismaticos);
                }
                else if (m_uSecuenciaPrismaticos == 541u || m_uSecuenciaPrismaticos == 538u)
                {
                    SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
                    EjecutaSiguienteLineaScript();
                }
            }

            // The lookout timer counts down once per tick. When it passes from 0 to -1 the
            // posture-matching lowering sequence starts; the next decrement takes it to -2, so
            // this happens only once.
            if (!m_bEsperaInfinitaSc_VigiaMirandoPorPrismaticos)
            {
                if (m_iTimerSc_VigiaMirandoPorPrismaticos == -1)
                {
                    switch (m_pBicho.GetGEL().GetEstadoLogico())
                    {
                        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                            m_uSecuenciaPrismaticos = 538u;
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                            m_uSecuenciaPrismaticos = 541u;
                            break;
                        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                            m_uSecuenciaPrismaticos = 541u;
                            break;
                        default:
                            m_uSecuenciaPrismaticos = 538u;
                            break;
                    }

                    QuitaSecuenciaAle();
                    PonSecuenciaAle(m_uSecuenciaPrismaticos, true);
                    m_iTimerSecuenciaPrismaticos = m_pGestorAnimPeaton.GetNumFramesSecuencia(m_uSecuenciaPrismaticos);
                }

                m_iTimerSc_VigiaMirandoPorPrismaticos--;
            }
        }
        else
        {
            NotificaAIntendenciaSiAliadoVisto();
        }
    }

    /// <summary>
    /// Clears visibility flag 10 on every sub-state change of the lookout-firing state, whatever
    /// the next sub-state is.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_DisparandoVigia(CAlemanScript.TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear(10);
    }

    private void AplazaEstado_In_DisparandoVigia(CAlemanScript.TAlSaRet AlSaRet, CTargetVisto TargetVisto)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA;
        m_TargetVistoInDIV.Asigna(TargetVisto);
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Enters lookout firing at TargetVisto. bYaDisparando is read before SetEstadoIn overwrites
    /// the state, so the pegote 21 is shown only when the soldier was not already in a firing
    /// state. The soldier is made non-movable by others for as long as he holds this post.
    /// </summary>
    private void PonEnEstado_In_DisparandoVigia(CTargetVisto TargetVisto)
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_DisparandoVigia(alSaRet, TargetVisto);
            return;
        }

        Notifica_TeTomoDeTarget(TargetVisto);
        bool bYaDisparando = m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE
            && (m_EstadoIn == CAlemanScript.TEstadoIndep.STI_DISPARANDO
                || m_EstadoIn == CAlemanScript.TEstadoIndep.STI_DISPARANDO_QUIETO
                || m_EstadoIn == CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA);
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS);
        m_TargetVistoInDIV.CopyFrom(TargetVisto);
        if (!bYaDisparando)
        {
            PonPegote(21, 15);
        }

        PonEnSubEstado_In_DisparandoVigia_Encarando();
        m_pBicho.SetApartable(false);
    }

    /// <summary>
    /// Turns the view toward the target when its position is valid for fixing the view, and
    /// otherwise goes straight to staring.
    /// </summary>
    private void PonEnSubEstado_In_DisparandoVigia_Encarando()
    {
        m_pGMov.Para();
        if (PosicionValidaFijaVista(m_TargetVistoInDIV.GetDescPos()))
        {
            AlSalirDelSubEstadoActual_In_DisparandoVigia(CAlemanScript.TSubEstadoIndep.SSTI_DIV_ENCARANDO);
            SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_DIV_ENCARANDO);
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS);
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIV, 2u);
            return;
        }

        PonEnSubEstado_In_DisparandoVigia_MirandoFijo();
    }

    /// <summary>
    /// Starts issuing fire orders. The order counter is reset to 0 so the first SubRun call issues
    /// an order at once.
    /// </summary>
    private void PonEnSubEstado_In_DisparandoVigia_Disparando()
    {
        AlSalirDelSubEstadoActual_In_DisparandoVigia(CAlemanScript.TSubEstadoIndep.SSTI_DIV_DISPARANDO);
        m_pGMov.Para();
        SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_DIV_DISPARANDO);
        SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS);
        m_pSentidos.SetDisparando(true);
        SetNervioso();
        if (PosicionValidaFijaVista(m_TargetVistoInDIV.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIV, 2u);
        }

        m_nTiempoParaSiguienteOrdenDisparoDIV = 0;
    }

    /// <summary>
    /// Stares at the last known target position for TIEMPO_MIRANDO_FIJO ticks. If that position
    /// cannot hold the view, the soldier returns to his script on the next run.
    /// </summary>
    private void PonEnSubEstado_In_DisparandoVigia_MirandoFijo()
    {
        AlSalirDelSubEstadoActual_In_DisparandoVigia(CAlemanScript.TSubEstadoIndep.SSTI_DIV_MIRANDO_FIJO);
        m_pGMov.Para();
        SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_DIV_MIRANDO_FIJO);
        SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_VIGIA_PRISMATICOS);
        m_iTimerMirandoFijoInDIV = TIEMPO_MIRANDO_FIJO;
        if (PosicionValidaFijaVista(m_TargetVistoInDIV.GetDescPos()))
        {
            m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIV, 2u);
        }
        else
        {
            VuelveAlScriptSiHay_EnSiguienteRun();
        }

        PonPegote(22, TIEMPO_MIRANDO_FIJO);
    }

    /// <summary>
    /// Handles one pending event while lookout firing. The outputs start as "continue normally,
    /// nothing left"; pbContinuaNormal becomes false only when the soldier switches to direct
    /// shooting, and pbQuedaEventoPorProcesar becomes true only for events not listed here.
    /// </summary>
    private void ProcesaEventos_In_DisparandoVigia(ref bool pbContinuaNormal, ref bool pbQuedaEventoPorProcesar)
    {
        bool bDisparando = m_pDisparador.EstaEjecutando();
        pbQuedaEventoPorProcesar = false;
        pbContinuaNormal = true;
        if (!m_pSentidos.TestHayEventoInteres())
        {
            return;
        }

        CASSentidos.TSensacion sensacion = m_pSentidos.GetEventoInteres(true);
        switch (sensacion.Evento)
        {
            case CASSentidos.TEvento.EV_OIR_DISPARO:
                break;
            // The tracked target being detained ends the lookout and returns to the script, but
            // pbContinuaNormal stays true so the caller still runs the current sub-state this
            // tick.
            case CASSentidos.TEvento.EV_VEB_DETENIDO:
                if (sensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIV.GetBichoAunqueSeaDummy())
                {
                    QuitaPegote();
                    VuelveAlScriptSiHay();
                }
                break;
            case CASSentidos.TEvento.EV_VEB_ALIADO:
            case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
                // Ally sightings are ignored while issuing fire orders. While staring, any ally
                // draws direct fire. While turning, the same target only refreshes the tracked
                // data and a different one draws fire.
                switch (m_SubEstadoIn)
                {
                    case CAlemanScript.TSubEstadoIndep.SSTI_DIV_MIRANDO_FIJO:
                        if (!bDisparando)
                        {
                            PonEnModo_Independiente_DisparandoTarget(sensacion.TargetVisto);
                            pbContinuaNormal = false;
                        }
                        break;
                    case CAlemanScript.TSubEstadoIndep.SSTI_DIV_ENCARANDO:
                        if (sensacion.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIV.GetBichoAunqueSeaDummy())
                        {
                            m_TargetVistoInDIV.Actualiza();
                        }
                        else if (!bDisparando)
                        {
                            sensacion.TargetVisto.Actualiza();
                            PonEnModo_Independiente_DisparandoTarget(sensacion.TargetVisto);
                            pbContinuaNormal = false;
                        }
                        break;
                }
                break;
            default:
                pbQuedaEventoPorProcesar = true;
                break;
        }
    }

    /// <summary>
    /// Per-tick lookout firing. Events not handled by ProcesaEventos fall back to the general
    /// vigilance test, and only while the weapon is idle; if that test reports something, the
    /// sub-state run is skipped this tick.
    /// </summary>
    private void Run_In_DisparandoVigia()
    {
        m_pSentidos.TestHayEventoInteres();
        m_pSentidos.GetEventoInteres(true);
        bool bContinuaNormal = true;
        bool bQuedaEventoPorProcesar = true;
        ProcesaEventos_In_DisparandoVigia(ref bContinuaNormal, ref bQuedaEventoPorProcesar);
        if (bQuedaEventoPorProcesar && !m_pDisparador.EstaEjecutando())
        {
            bContinuaNormal = !TestSucedeAlgoEnVigilancia(false);
        }

        if (bContinuaNormal)
        {
            switch (m_SubEstadoIn)
            {
                case CAlemanScript.TSubEstadoIndep.SSTI_DIV_ENCARANDO:
                    SubRun_In_DisparandoVigia_Encarando();
                    break;
                case CAlemanScript.TSubEstadoIndep.SSTI_DIV_DISPARANDO:
                    SubRun_In_DisparandoVigia_Disparando();
                    break;
                case CAlemanScript.TSubEstadoIndep.SSTI_DIV_MIRANDO_FIJO:
                    SubRun_In_DisparandoVigia_MirandoFijo();
                    break;
            }
        }
    }

    /// <summary>
    /// Waits until the vigilador has finished turning, whether it succeeded or failed. It then
    /// fires if the target is still visible and alive, and otherwise stares.
    /// </summary>
    private void SubRun_In_DisparandoVigia_Encarando()
    {
        CVigilador.TEstadoPublico estadoVigilador = m_pVigilador.GetEstadoPublico();
        if (estadoVigilador == CVigilador.TEstadoPublico.STP_CUMPLIDO
            || estadoVigilador == CVigilador.TEstadoPublico.STP_FALLADO)
        {
            if (Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIV)
                && !m_TargetVistoInDIV.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
            {
                PonEnSubEstado_In_DisparandoVigia_Disparando();
                return;
            }

            PonEnSubEstado_In_DisparandoVigia_MirandoFijo();
        }
    }

    /// <summary>
    /// Issues an order every TIEMPO_ENTRE_ORDENES_DE_DISPARO_VIGIA + 1 ticks: the counter takes N
    /// ticks to fall to 0, and the next tick acts. A lost target switches to staring. A target
    /// closer than the Dist2Vector threshold of 160000 is shot by the soldier himself.
    /// </summary>
    private void SubRun_In_DisparandoVigia_Disparando()
    {
        if (m_nTiempoParaSiguienteOrdenDisparoDIV != 0)
        {
            m_nTiempoParaSiguienteOrdenDisparoDIV--;
            return;
        }

        if (!Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIV))
        {
            PonEnSubEstado_In_DisparandoVigia_MirandoFijo();
            return;
        }

        if (GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_TargetVistoInDIV.GetBicho().GetPos()) < 160000f)
        {
            PonEnModo_Independiente_DisparandoTarget(m_TargetVistoInDIV);
            return;
        }

        // The gunner gets message 24 with the target position only while the target is inside the
        // cannon's firing zone; the timer is reset either way.
        if (Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_TargetVistoInDIV.GetBichoAunqueSeaDummy(), (uint)m_nZonaDisparoCanon))
        {
            m_pBichoArtilleroDeVigia.RecibeMensaje(24, m_TargetVistoInDIV.GetDescPos().Posicion);
        }

        m_nTiempoParaSiguienteOrdenDisparoDIV = TIEMPO_ENTRE_ORDENES_DE_DISPARO_VIGIA;
    }

    /// <summary>
    /// When the stare time runs out, the intendencia is told the ally was lost (if a target is
    /// still assigned) and the soldier returns to his script. The counter is decremented even on
    /// that tick.
    /// </summary>
    private void SubRun_In_DisparandoVigia_MirandoFijo()
    {
        if (m_iTimerMirandoFijoInDIV <= 0)
        {
            if (m_TargetVistoInDIV.Asignado())
            {
                Globals.g_pMundo.GetIntendencia().EVI_PerdidoAliado(m_TargetVistoInDIV.GetBichoAunqueSeaDummy(), m_TargetVistoInDIV.GetDescPosBicho());
            }

            VuelveAlScriptSiHay();
        }

        m_iTimerMirandoFijoInDIV--;
    }

    private void AplazaEstado_In_ArtilleroEstandoEnCanon(CAlemanScript.TAlSaRet AlSaRet)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Enters the at-cannon state, but if TestArtilleroNecesitaVolverAlCanon reports that the
    /// gunner must get back to his cannon, it goes to the returning state instead.
    /// </summary>
    private void PonEnEstado_In_ArtilleroEstandoEnCanon()
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_ArtilleroEstandoEnCanon(alSaRet);
            return;
        }

        if (TestArtilleroNecesitaVolverAlCanon())
        {
            PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON);
            return;
        }

        m_pGMov.Para();
        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
    }

    private bool TestSucedeAlgoEnVigilancia_In_ArtilleroEstandoEnCanon()
    {
        return TestSucedeAlgoEnVigilancia(false);
    }

    /// <summary>
    /// The gunner stays put and only notifies the intendencia when the vigilance test reports
    /// something.
    /// </summary>
    private void Run_In_ArtilleroEstandoEnCanon()
    {
        if (TestSucedeAlgoEnVigilancia_In_ArtilleroEstandoEnCanon())
        {
            NotificaAIntendenciaSiAliadoVisto();
        }
    }

    /// <summary>
    /// Does nothing unless the soldier is inside a seat. Otherwise he leaves it standing, facing
    /// Angulo when bConAngulo is set.
    /// </summary>
    private void ArtilleroSalDelCanon(bool bConAngulo, TAngulo Angulo)
    {
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
        {
            if (bConAngulo)
            {
                m_pBicho.GetUsaHab().SalirConAngulo(TTipoSalida.TS_DEPIE, Angulo, true);
                return;
            }

            m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);
        }
    }

    private void ArtilleroSalDelCanon(bool bConAngulo = false)
    {
        ArtilleroSalDelCanon(bConAngulo, TAngulo.c_ZeroAng);
    }

    /// <summary>
    /// Holds no exit work for either returning sub-state.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_ArtilleroVolviendoACanon(CAlemanScript.TSubEstadoIndep SubEstadoProximo)
    {
    }

    private void AplazaEstado_In_ArtilleroVolviendoACanon(CAlemanScript.TAlSaRet AlSaRet)
    {
        m_EstadoGlRes = CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON;
        EjecutaEstadoIntermedio(AlSaRet);
    }

    /// <summary>
    /// Chooses the sub-state from where the gunner is: walking to the cannon when he is not seated,
    /// and turning the cannon when he already occupies a seat.
    /// </summary>
    private void PonEnEstado_In_ArtilleroVolviendoACanon()
    {
        CAlemanScript.TAlSaRet alSaRet = AlSalirDelEstado(CAlemanScript.TFlagAlSalir.FL_ALS_NULO);
        if (alSaRet != CAlemanScript.TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_ArtilleroVolviendoACanon(alSaRet);
            return;
        }

        SetEstadoIn(CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON, CAlemanScript.TSubEstadoIndep.SSTI_NULO);
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            PonEnSubEstado_In_ArtilleroVolviendoACanon_YendoACanon();
            return;
        }

        PonEnSubEstado_In_ArtilleroVolviendoACanon_GirandoCanon();
    }

    private void PonEnSubEstado_In_ArtilleroVolviendoACanon_YendoACanon()
    {
        AlSalirDelSubEstadoActual_In_ArtilleroVolviendoACanon(CAlemanScript.TSubEstadoIndep.SSTI_AVC_ARTILLERO_YENDO_A_CANON);
        m_pGMov.Para();
        SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_AVC_ARTILLERO_YENDO_A_CANON);
        // Moves toward the gunner's cannon at VEL_SIGUE_RAPIDO, keeping the current posture, with
        // vehicle use as the goal.
        m_pGMov.VeABicho(m_pBichoCanonDeArtillero, VEL_SIGUE_RAPIDO, true, m_pBicho.GetGEL().GetEstadoLogico(), TTipoMovilidad.TMOV_ALEMAN, 1u, TTipoUso.USO_VEHICULO);
    }

    /// <summary>
    /// Sets only the sub-state; no movement is ordered here.
    /// </summary>
    private void PonEnSubEstado_In_ArtilleroVolviendoACanon_GirandoCanon()
    {
        AlSalirDelSubEstadoActual_In_ArtilleroVolviendoACanon(CAlemanScript.TSubEstadoIndep.SSTI_AVC_ARTILLERO_GIRANDO_CANON);
        SetSubEstadoIn(CAlemanScript.TSubEstadoIndep.SSTI_AVC_ARTILLERO_GIRANDO_CANON);
    }
}
