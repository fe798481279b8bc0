/*
 * Runs the game's top-level state machine: one mode object per screen, with m_Modo choosing which
 * one GetModoActivo returns to receive ticks, drawing, input and text or game events. Screen
 * changes are mostly requested through the Peticion* methods, which store a single request object
 * in m_pPeticion; Run or Run_Update1 executes it at the start of a later tick and then clears it,
 * while the Ejecuta* methods switch modes at once through SetModo. Init must run before any tick,
 * because it builds every subsystem and mode object. When the split update is used, Run_Update1
 * must precede Run_Update2 on each tick, since it hands the active mode over in
 * m_updateModeActive. Mission loading stores its parameters in ProcesoArrancarMision and then
 * needs PreLoadMission, LoadMission and PostLoadMission in that order.
 */
using UnityEngine;

public class CGestorAplicacion {
    /// <summary>
    /// Selects the object GetModoActivo returns. MODO_NULO, the three preference screens and
    /// MODO_DEBRIEFINGFINAL have no case there and map to null, so ticks, drawing and input
    /// forwarding skip them.
    /// </summary>
    public enum TModo {
        MODO_NULO,
        MODO_JUEGO,
        MODO_MENUPRINCIPAL,
        MODO_MENUINGAME,
        MODO_INVENTARIO,
        MODO_AVISOINTENDENCIA,
        MODO_BRIEFING,
        MODO_TUTORIAL,
        MODO_PAUSA,
        MODO_INTERLUDIO,
        MODO_MANUAL,
        MODO_AYUDA,
        MODO_VERJPG,
        MODO_COLECCIONARIO,
        // The preference screens (CColeccionario centres its background for them); the front end
        // runs them itself, so they come after the game's own modes, in the order the code lists them.
        MODO_PREFERENCIAS_IMAGEN,
        MODO_PREFERENCIAS_SONIDO,
        MODO_PREFERENCIAS_CONTROLES,
        MODO_DEBRIEFINGFINAL
    };

    /// <summary>
    /// Init and EjecutaPeticionTestCpu only ever store ALTA. BorraVars stores UNDEF, which stays in
    /// place when Init fails before reaching its final block.
    /// </summary>
    public enum TipoCpu {
        UNDEF,
        BAJA,
        MEDIA,
        ALTA
    }

    public static float s_fContadorVueltasTemporales;
    public const float FPSLIMITEDDEFAUL = 25;
    /// <summary>
    /// Init copies this into m_uVersionExe, which is the value GetVersionExe reports.
    /// </summary>
    public const uint VERSION_EXE = 2;

    public const int NUMVUELTASPARATOMARMUESTRATIEMPOS = 25;

    public static int s_iContadorVueltasTemporales;
    public static int s_iContadorVueltas;
    /// <summary>
    /// Set by Init to 1/N + 1, where N is the NUMEROMAXIMODERUNSINPINTAR parameter clamped to at
    /// least 1, with a floor of 1/24 + 1.
    /// </summary>
    public static float s_fMinimoProximosHastaSiguienteSinPintar;

    public uint m_cpuMillisecondTimer;

    /// <summary>
    /// Set to true only at the end of an Init in which every checked step succeeded. End clears it
    /// again.
    /// </summary>
    bool m_bOk;

    /// <summary>
    /// m_bInvulnerable and m_bInvulnerableJuego are ORed by IsInvulnerable, so either flag alone
    /// makes the check true. SetInvulnerableJuego clears only the second flag.
    /// </summary>
    bool m_bInvulnerable;
    bool m_bInvulnerableProtas;
    bool m_bInvisiblePorAlemanes;
    bool m_bACubierto;
    bool m_bControlaSinChequeoDistancia;

    bool m_bInvulnerableJuego;
    /// <summary>
    /// Private and never assigned after this initializer, so GetIsMetodoNuevoLimitedFps reports
    /// true for the whole program run.
    /// </summary>
    static bool s_bMetodoNuevoLimitedFps = true;
    /// <summary>
    /// Step-by-step control: while this flag is set, m_iEjecutarPasos_ElJuego counts the game steps
    /// that may still run.
    /// </summary>
    bool m_bEjecutarPasoAPaso_ElJuego;
    bool m_bUsaInterfazConsolas;
    int m_iEjecutarPasos_ElJuego;
    /// <summary>
    /// Written only by NotificaEventoInput for mouse-move events and reset by BorraVars.
    /// GetMousePos reports the flag together with the stored coordinates.
    /// </summary>
    bool m_bMouseEstaDentro;
    int m_iPosMouseX;
    int m_iPosMouseY;
    uint m_uVersionExe;
    uint m_uVersionDatos;
    TModo m_Modo;
    /// <summary>
    /// Previous value of m_Modo, recorded by SetModo on every call, including a call that sets the
    /// mode already active.
    /// </summary>
    TModo m_ModoAnterior;
    float m_fFrames;
    /// <summary>
    /// A running average kept by SetTimerPageFlip, in which 0 means that no sample has been stored
    /// yet.
    /// </summary>
    uint m_iTimerPageFlip;
    /// <summary>
    /// Gates NotificaEventoInput. Loading and saving clear it while they work and set it again when
    /// they finish.
    /// </summary>
    bool m_bPermiteInput;
    CModoAplicacion m_pMAJuego;
    CModoAplicacion m_pMAMenuInGame;
    CModoAplicacion m_pMAMenuPrincipal;
    CModoAplicacion m_pMAInventario;
    CModoAplicacion m_pMAManual;
    CModoAplicacion m_pMAPausa;
    CModoAplicacion m_pMAAyuda;
    CModoAplicacion m_pMAColeccionario;
    CGestorEfectosTableados m_pGestorEfectosTableados;
    /// <summary>
    /// The single pending request slot. Most Peticion* calls overwrite it, so only the last one
    /// made before a tick runs.
    /// </summary>
    CPeticion m_pPeticion;

    CCampaign m_pCampaign;
    bool m_bCursorGraficoActivo;
    CCursoresGraficos m_pTablaCursoresGraficos;
    CursorGrafico.Val m_CursorGrafico;
    /// <summary>
    /// Private and never changed in this class. While it stays true, Draw forwards to the active
    /// mode and GetHaPintadoAlgo returns true.
    /// </summary>
    static bool s_bDraw = true;
    static bool s_bUnTickSinPintar = false;
    CGestorGraficosJuegoPermanentes m_pGestorGraficosJuegoPermanentes;
    CMapeadorInput m_pMapeadorInput;
    CMAVerJPG m_pMAVerJPG;
    CMAAvisoIntendencia m_pMAAvisoIntendencia;
    CMABriefing m_pMABriefing;
    CMATutorial m_pMATutorial;
    CMA_Interludio m_pMAInterludio;

    /// <summary>
    /// Set by Run_Update1 and consumed by Run_Update2. Run_Update2 therefore acts on the same mode
    /// object even when the mode changes between the two calls.
    /// </summary>
    CModoAplicacion m_updateModeActive = null;

    // Arranque de misión
    string m_pszDirectorio;
    string m_pszFicheroPeticion;
    bool m_bEnRed;
    bool m_bSoloPreview;
    int m_ArrancarMisionPreLoadRet;

    bool m_bDeveloper;
    TipoCpu m_TipoCpu;

    /// <summary>
    /// Only marks the manager as not ready. All other state is set up later by BorraVars and Init.
    /// </summary>
    public CGestorAplicacion() {
        m_bOk = false;
    }

    /// <summary>
    /// Calls End and BorraVars first, so a repeated Init starts from cleared fields. Steps keep
    /// running after a failure, and iRes keeps whatever a failing step wrote because later
    /// successes never reset it. The method returns 0 when everything succeeds.
    /// </summary>
    public int Init() {
        End();
        BorraVars();
        int iRes = 0;

        // Interfaz con consolas
        m_bUsaInterfazConsolas = Globals.g_pParametrosGlobales.GetUsaInterfazConsolas();

        // BorraVars has just cleared m_bInvisiblePorAlemanes, so this developer-only value
        // overrides that default.
        if (Globals.g_pPreferencias.GetDeveloper()) {
            SetDeveloper(bSet: true);
            m_bInvisiblePorAlemanes = true;
        }

        m_uVersionDatos = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_VERSION_DATOS;
        m_uVersionExe = VERSION_EXE;

        m_pGestorGraficosJuegoPermanentes = new CGestorGraficosJuegoPermanentes();
        if (iRes == 0) {
            iRes = m_pGestorGraficosJuegoPermanentes.Init();
        }

        m_pTablaCursoresGraficos = new CCursoresGraficos();
        // When the cursor table fails, iRes is non-zero, and the check below then skips
        // PonCursorGrafico, which would start an animation on the table.
        if (m_pTablaCursoresGraficos == null || m_pTablaCursoresGraficos.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }
        if (iRes == 0) {
            PonCursorGrafico(CursorGrafico.Val.DEFECTO);
        }

        // Campaign y sus callbacks
        m_pCampaign = new CCampaign();
        m_pCampaign.Init();

        // Los efectos tableados
        m_pGestorEfectosTableados = new CGestorEfectosTableados();
        m_pGestorEfectosTableados.Init();

        // Este mapeador de inputs se usa únicamente con los modos de juego.
        m_pMapeadorInput = new CMapeadorInput();
        if (m_pMapeadorInput.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Juego
        m_pMAJuego = new CMAJuego();
        if (m_pMAJuego.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Inventario
        m_pMAInventario = new CMAInventario();
        if (m_pMAInventario.Init() != 0) {
            // An inventory failure stores 1 instead of the RET_FAIL_TRAP value, but it still
            // leaves Init returning non-zero.
            iRes = 1;
        }

        // Manual
        m_pMAManual = new CMAManual();
        if (m_pMAManual.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Aviso de Intendencia
        m_pMAAvisoIntendencia = new CMAAvisoIntendencia();
        if (m_pMAAvisoIntendencia.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Briefing
        m_pMABriefing = new CMABriefing();
        if (m_pMABriefing.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Interludio
        m_pMAInterludio = new CMA_Interludio();
        if (m_pMAInterludio.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Tutorial
        m_pMATutorial = new CMATutorial();
        if (m_pMATutorial.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Ver ficheros JPG
        m_pMAVerJPG = new CMAVerJPG();
        if (m_pMAVerJPG.Init() != 0) {
            iRes = Base.RET_FAIL_TRAP();
        }

        // Set estado inicial
        if (iRes == 0) {
            // The CPU type and the Quateno level are forced high here, whatever the machine is.
            m_bOk = true;
            m_TipoCpu = TipoCpu.ALTA;
            Globals.g_pPreferencias.SetNivelQuateno(TQuateno.PAW_ALTO);
            // SetModo sends the exit notification to whatever mode was active before. Here that is
            // MODO_NULO after BorraVars, which maps to null.
            SetModo(TModo.MODO_MENUPRINCIPAL);

            int iNumeroMaximoDeRunSinPintar = Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMEROMAXIMODERUNSINPINTAR;
            // Clamping to 1 keeps the division below from dividing by zero or by a negative count.
            if (iNumeroMaximoDeRunSinPintar <= 1) {
                iNumeroMaximoDeRunSinPintar = 1;
            }
            // This is a floor of about 1.0417. A parameter of 10 gives 1/10 + 1 = 1.1, which is
            // kept. A parameter of 48 gives about 1.0208, which is raised to the floor. A
            // parameter of 0 is clamped to 1 and gives 2.0, so the floor applies only to values
            // above 24.
            float fPMPtSnsP_Minimo = 1.0f / 24 + 1;
            s_fMinimoProximosHastaSiguienteSinPintar = 1.0f / iNumeroMaximoDeRunSinPintar + 1;
            if (s_fMinimoProximosHastaSiguienteSinPintar < fPMPtSnsP_Minimo) {
                s_fMinimoProximosHastaSiguienteSinPintar = fPMPtSnsP_Minimo;
            }
        }

        return iRes;
    }

    /// <summary>
    /// Only clears the ready flag. The subsystems and mode objects created by Init stay referenced
    /// until BorraVars nulls them.
    /// </summary>
    public void End() {
        if (IsOk()) {

            m_bOk = false;
        }
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// update mode
    public void Run() {

        if (OriginalGame.OnGamestepPreUpdate() && m_pPeticion != null) {
            m_pPeticion.Ejecuta();
            m_pPeticion = null;
        }
        // The mode is read after the request has executed, so a mode switch made by the request is
        // the one that runs on this tick.
        CModoAplicacion pModoAplicacionActivo = GetModoActivo();
        if (pModoAplicacionActivo != null) {
            pModoAplicacionActivo.Run();
            // Each tick the cursor takes the value the active mode wants. PonCursorGrafico
            // restarts the animation only when that value changes.
            PonCursorGrafico(pModoAplicacionActivo.GetCursorDeseado());

            if (OriginalGame.OnGamestepPostUpdate() == false) return;
        }

        // When no mode is active, the cursor is still animated and pushed to Unity.
        if (m_bCursorGraficoActivo) {
            m_pTablaCursoresGraficos.RunAnimacion(m_CursorGrafico);
			GameToUnity.SetCursor(m_pTablaCursoresGraficos.GetBitmapName(m_CursorGrafico));
        }
        else {
            GameToUnity.SetCursor(null);
        }
    }

    //------------------------------------------------------------------------------
    /// update mode Update1
    public void Run_Update1() {
        // pets
        if (m_pPeticion != null) {
            // Clearing the slot after Ejecuta means that a request queued while Ejecuta runs is
            // overwritten by null, so each tick executes at most one request.
            m_pPeticion.Ejecuta();
            m_pPeticion = null;
        }

        // update active mode
        m_updateModeActive = GetModoActivo();
        if (m_updateModeActive != null) {
            m_updateModeActive.Run_Update1();
            PonCursorGrafico(m_updateModeActive.GetCursorDeseado());
        }

        // update cursor
        if (m_bCursorGraficoActivo) {
            m_pTablaCursoresGraficos.RunAnimacion(m_CursorGrafico);
            GameToUnity.SetCursor(m_pTablaCursoresGraficos.GetBitmapName(m_CursorGrafico));
        }
        else {
            GameToUnity.SetCursor(null);
        }
    }

    /// update mode Update2
    public void Run_Update2() {
        // update active mode
        if (m_updateModeActive != null)
        {
            m_updateModeActive.Run_Update2();
            m_updateModeActive = null;
        }
    }

    /// <summary>
    /// Returns the bitmap name only when the current cursor has the TE_LUPA_FRANCOTIRADOR or
    /// TE_LUPA_FRANCOTIRADOR_ROJA effect type, and an empty string for every other cursor.
    /// </summary>
    public string GetCursorBitmapName() {
        CCursoresGraficos.TTipoEfecto TipoEfecto = m_pTablaCursoresGraficos.GetTipoEfecto(m_CursorGrafico);
        if (TipoEfecto == CCursoresGraficos.TTipoEfecto.TE_LUPA_FRANCOTIRADOR || TipoEfecto == CCursoresGraficos.TTipoEfecto.TE_LUPA_FRANCOTIRADOR_ROJA) {
            return m_pTablaCursoresGraficos.GetBitmapName(m_CursorGrafico);
        }

        return "";
    }

    /// only draws pre-Process in Unity.... and do not use it anymore
    public void Draw(CRenderContext prc) {
        CModoAplicacion pModoAplicacionActivo = GetModoActivo();
        if (pModoAplicacionActivo != null) {
            bool bGestorEventosOk = (Globals.g_pGestorEventos != null);
            if (CGestorAplicacion.s_bDraw) {
                if (bGestorEventosOk) {
                    pModoAplicacionActivo.Draw(prc);
                }
            }
        }
    }

    /// <summary>
    /// Text messages and game events go only to the active mode. When no mode is active they are
    /// dropped.
    /// </summary>
    public void NotificaMensajeTexto(string pszTexto) {
        CModoAplicacion pModoAplicacion = GetModoActivo();
		if (pModoAplicacion != null) {
			pModoAplicacion.NotificaMensajeTexto(pszTexto);
		}
    }

    public void RecibeEventoJuego(uint uFli) {
        CModoAplicacion pModoAplicacion = GetModoActivo();
        if (pModoAplicacion != null) {
			pModoAplicacion.RecibeEventoJuego(uFli);
		}
    }

    /// notificación de input desde Unity
    public void NotificaEventoInput(TEvInput pEvInput) {
        if (pEvInput.Tipo == TEvInput.TTipo.MOUSEMOVE) {
            m_bMouseEstaDentro = true;
            m_iPosMouseX = pEvInput.Mouse.x;
            m_iPosMouseY = pEvInput.Mouse.y;
        }

        CModoAplicacion pModoAplicacion = GetModoActivo();
        if (pModoAplicacion != null && m_bPermiteInput) {
            pModoAplicacion.NotificaEventoInput(pEvInput);
        }
    }

    public void NotificaEventoMouseOut() {
        // nothing here
    }

    public void NotificaEventoCaptureChanged() {
        // nothing here
    }

    /// <summary>
    /// Forwards the new video mode to each subsystem that currently exists. The game is checked
    /// only for null, while the inventory, manual and collection each must also report IsOk.
    /// </summary>
    public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo) {
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.NotificaCambioModoVideo(pModoVideo);
        }
        if (Globals.g_pInventario != null && Globals.g_pInventario.IsOk()) {
            Globals.g_pInventario.NotificaCambioModoVideo(pModoVideo);
        }
        if (Globals.g_pManual != null && Globals.g_pManual.IsOk()) {
            Globals.g_pManual.NotificaCambioModoVideo(pModoVideo);
        }
        if (Globals.g_pJuego != null && Globals.g_pJuego.GetColeccionario() != null && Globals.g_pJuego.GetColeccionario().IsOk()) {
            Globals.g_pJuego.GetColeccionario().NotificaCambioModoVideo(pModoVideo);
        }
    }

    public void PeticionBriefing(string pszBriefing, TModo ModoRetorno) {
        // Requests built here are only stored. The briefing starts when the request is executed on
        // a later tick.
        m_pPeticion = new CPeticionBriefing(pszBriefing, ModoRetorno);
    }

    public void PeticionTutorial(string pszTutorial) {
        m_pPeticion = new CPeticionTutorial(pszTutorial);
    }

    /// <summary>
    /// Keeps an already queued priority request instead of replacing it with the pause request.
    /// </summary>
    public void PeticionIrAPausa() {
        if (m_pPeticion == null || m_pPeticion.EsPrioritaria() == false) {
            m_pPeticion = new CPeticionPausa();
        }
    }

    public void PeticionIrAAyuda() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_AYUDA);
    }

    public void PeticionIrAVerJPG(string pszJPG) {
        // The file is handed to the viewer at once, while the mode switch waits for the request. A
        // second call made before execution therefore replaces both the file and the request.
        m_pMAVerJPG.SetFile(pszJPG);
        m_pPeticion = new CPeticionSimple(TModo.MODO_VERJPG);
    }

    public void PeticionIrAMenuPrincipal() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_MENUPRINCIPAL);
    }

    public void PeticionIrAModo(TModo Modo) {
        m_pPeticion = new CPeticionSimple(Modo);
    }

    public void PeticionIrAMenuInGame() {
        // Same priority rule as the pause request. The weapon-wheel check is reached only when the
        // request could otherwise be queued.
        if (m_pPeticion == null || m_pPeticion.EsPrioritaria() == false) {
            // queremos saltarnos el pausado si estamos en la wheel de armas
            if (HUD_ItemWheelHandler.isEnabled && HUD_ItemWheelHandler.instance)
            {
                Debug.Log("[GESTORAPLICATION] Skip pause... weapon select wheel active...");
                return;
            }

            m_pPeticion = new CPeticionSimple(TModo.MODO_MENUINGAME);
        }
    }

    public void PeticionIrAJuego() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_JUEGO);
    }

    public void PeticionIrAInventario() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_INVENTARIO);
    }

    public void PeticionIrAManual() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_MANUAL);
    }

    public void PeticionIrAColeccionario() {
        m_pPeticion = new CPeticionSimple(TModo.MODO_COLECCIONARIO);
    }

    public void PeticionAvisoIntendencia(IdAvisoIntendencia Aviso, string pszMsg) {
        m_pPeticion = new CPeticionAvisoIntendencia(Aviso, pszMsg);
    }

    /// <summary>
    /// The nine point values are stored in the request object and reach the notice mode through
    /// EjecutaPeticionAvisoIntendenciaMisionCompleta.
    /// </summary>
    public void PeticionAvisoIntendenciaMisionCompleta(IdAvisoIntendencia Aviso, string pszMsg, int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec, int iPuntosHerido, int iPuntosEnNeut, int iPuntosEnSinD, int iPuntosEnSinM, int iPuntosNoDete, int iPuntosEscVis) {
        m_pPeticion = new CPeticionAvisoIntendenciaMisionCompleta(Aviso, pszMsg, iPuntosGeneral, iPuntosTiempo, iPuntosObjSec, iPuntosHerido, iPuntosEnNeut, iPuntosEnSinD, iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis);
    }

    public void PeticionInterludio(string _pszfile, TVectorI2 _pvwndpos) {
        m_pPeticion = new CPeticionInterludio(_pszfile, _pvwndpos);
    }

    public void PeticionTestCpu() {
        m_pPeticion = new CPeticionTestCpu();
    }

    public void NotificaInicioEnvioMensajesInput() {
        m_pMapeadorInput.NotificaInicioEnvioMensajesInput();
    }

    /// <summary>
    /// Drops the global game, inventory and manual references, stops all stream sounds and switches
    /// to the main menu at once through SetModo, without going through the request slot.
    /// </summary>
    public void AvandonaJuego() {
        Globals.g_pJuego = null;
        Globals.g_pInventario = null;
        Globals.g_pManual = null;
        Globals.g_pGestorSonidosStream.StopAll();
        SetModo(TModo.MODO_MENUPRINCIPAL);
    }

    public void SetDrawTerminal(bool bDrawTerminal) {
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.SetDrawTerminal(bDrawTerminal);
        }
    }

    /// <summary>
    /// Reports false when no game exists, in the same way the setters nearby do nothing without a
    /// game.
    /// </summary>
    public bool GetDrawTerminal() {
        if (Globals.g_pJuego == null) {
            return false;
        } else {
            return Globals.g_pJuego.GetDrawTerminal();
        }
    }

    public void SetNoDrawTerminalSobreTodo(bool bNoDrawTerminalSobreTodo) {
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.SetNoDrawTerminalSobreTodo(bNoDrawTerminalSobreTodo);
        }
    }

    public void ShowCursorDeMundo(bool bShow) {
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.ShowCursorDeMundo(bShow);
        }
    }

    public CGestorGraficosJuegoPermanentes GetGestorGraficosJuegoPermanentes() {
        return m_pGestorGraficosJuegoPermanentes;
    }

    public CGestorGraficosJuegoPermanentes GetGGJP() {
        return GetGestorGraficosJuegoPermanentes();
    }

    /// <summary>
    /// Turning step mode on resets the step budget to 0, so the game halts until
    /// PermiteEjecutarOtroPasoDelJuego grants steps.
    /// </summary>
    public void SetEjecutaPasoAPaso_ElJuego(bool bEjecuta) {
        m_bEjecutarPasoAPaso_ElJuego = bEjecuta;
        if (m_bEjecutarPasoAPaso_ElJuego) {
            m_iEjecutarPasos_ElJuego = 0;
        }
    }

    public bool GetEjecutaPasoAPaso_ElJuego() {
        return m_bEjecutarPasoAPaso_ElJuego;
    }

    /// <summary>
    /// Spends one step per true result. For example, with step mode on and two
    /// PermiteEjecutarOtroPasoDelJuego calls, the next two calls return true and the third returns
    /// false. With step mode off it always returns true and leaves the counter untouched.
    /// </summary>
    public bool PuedoEjecutaUnPasoDelJuego() {
        bool bRes = false;
        if (m_bEjecutarPasoAPaso_ElJuego) {
            if (m_iEjecutarPasos_ElJuego != 0) {
                bRes = true;
                m_iEjecutarPasos_ElJuego--;
            }
        }
        else {
            bRes = true;
        }
        return bRes;
    }

    public void PermiteEjecutarOtroPasoDelJuego() {
        // Adds one step to the budget. Steps granted while step mode is off remain until
        // SetEjecutaPasoAPaso_ElJuego(true) resets the count.
        m_iEjecutarPasos_ElJuego++;
    }

    public int ToggleFullScreen() {
        int iRes = 0;

        return iRes;
    }

    public int SetFullScreen(bool bFullScreen) {
        int iRes = 0;
        return iRes;
    }

    public void ActivaCursorGrafico(bool bActivo) {
        m_bCursorGraficoActivo = bActivo;
    }

    public bool IsCursorActive() {
        return m_bCursorGraficoActivo;
    }

	public bool GetModoActualDebeSacarTooltip() {
		// Tooltips are suppressed only in briefing mode.
		return m_Modo != TModo.MODO_BRIEFING;
	}
	public void Windows_SetCapture() {
	}

	public void Windows_ReleaseCapture() {
	}

	/// <summary>
	/// Maps m_Modo to its mode object. The result is null for MODO_NULO, for modes with no case,
	/// and for modes whose field Init never fills, such as the main menu, in-game menu, pause, help
	/// and collection.
	/// </summary>
	public CModoAplicacion GetModoActivo() {
        CModoAplicacion pModoAplicacion = null;
        switch (m_Modo) {
            case TModo.MODO_NULO:
                pModoAplicacion = null;
                break;
            case TModo.MODO_JUEGO:
                pModoAplicacion = m_pMAJuego;
                break;
            case TModo.MODO_BRIEFING:
                pModoAplicacion = m_pMABriefing;
                break;
            case TModo.MODO_PAUSA:
                pModoAplicacion = m_pMAPausa;
                break;
            case TModo.MODO_MENUPRINCIPAL:
                pModoAplicacion = m_pMAMenuPrincipal;
                break;
            case TModo.MODO_MENUINGAME:
                pModoAplicacion = m_pMAMenuInGame;
                break;
            case TModo.MODO_INVENTARIO:
                pModoAplicacion = m_pMAInventario;
                break;
            case TModo.MODO_MANUAL:
                pModoAplicacion = m_pMAManual;
                break;
            case TModo.MODO_AVISOINTENDENCIA:
                pModoAplicacion = m_pMAAvisoIntendencia;
                break;
            case TModo.MODO_INTERLUDIO:
                pModoAplicacion = m_pMAInterludio;
                break;
            case TModo.MODO_TUTORIAL:
                pModoAplicacion = m_pMATutorial;
                break;
            case TModo.MODO_AYUDA:
                pModoAplicacion = m_pMAAyuda;
                break;
            case TModo.MODO_VERJPG:
                pModoAplicacion = m_pMAVerJPG;
                break;
            case TModo.MODO_COLECCIONARIO:
                pModoAplicacion = m_pMAColeccionario;
                break;
            default:
                break;
        }
        return pModoAplicacion;
    }

    public CModoAplicacion GetModoAplicacionJuego() {
        return m_pMAJuego;
    }

    public void MPC_Update(int x, int y) {
    }

    public float GetFps() {
        return m_fFrames;
    }

    public float GetTimeUltimaVuelta() {
        return 0.1f;
    }

    public uint GetVersionExe() {
        return m_uVersionExe;
    }

    public uint GetVersionDatos() {
        return m_uVersionDatos;
    }

    public CCampaign GetCampaign() {
        return m_pCampaign;
    }

    /// retorna true y asigna x e y sólo si la posición del ratón está dentro de la ventana del juego
    public bool GetMousePos(ref int x, ref int y) {
        x = m_iPosMouseX;
        y = m_iPosMouseY;
        return m_bMouseEstaDentro;
    }

    public bool GetPermiteInput() {
        return m_bPermiteInput;
    }

    public void SetPermiteInput(bool bPermiteInput) {
        m_bPermiteInput = bPermiteInput;
    }

    public bool IsDeveloper() {
        // A development build counts as developer mode whatever the stored flag holds.
        if (CommonPersistent.isDevelopment)
        {
            return true;
        }
        else
        {
            return m_bDeveloper;
        }

    }

    public void SetDeveloper(bool bSet = true) {
        m_bDeveloper = bSet;
    }

    public string GetVersionExeLiteral() {
        string szVersion = $"not set";
        return szVersion;
    }

    public TModo GetTipoModoActivo() {
        return m_Modo;
    }

    public TModo GetTipoModoActivoAnterior() {
        return m_ModoAnterior;
    }

    public CGestorEfectosTableados GetGestorEfectosTableados() {
        return m_pGestorEfectosTableados;
    }

    public CMapeadorInput GetMapeadorInput() {
        return m_pMapeadorInput;
    }

    public void SwitchIsInvulnerable_Bestia() {
        // nothing
    }

    public void SwitchIsInvulnerableProtas_Bestia() {
        // nothing
    }

    public void SetIsInvulnerable_Bestia(bool bSet) {
        // Sets both invulnerability flags together, unlike SetInvulnerableJuego, which changes
        // only the second one.
        Debug.Log("[CHEAT] --> enable invulnerability 1 --> " +(bSet ? "Yes" : "No"));
        m_bInvulnerable = bSet;
        m_bInvulnerableJuego = bSet;
    }

    public void SetIsInvulnerableProtas_Bestia(bool bSet) {
        Debug.Log("[CHEAT] --> enable invulnerability 2 --> " + (bSet ? "Yes" : "No"));
        m_bInvulnerableProtas = bSet;
    }

    public void SwitchIsInvisiblePorAlemanes_Bestia() {
        m_bInvisiblePorAlemanes = !m_bInvisiblePorAlemanes;
    }

    public void SwitchControlaSinChequeoDistancia_Bestia() {
        m_bControlaSinChequeoDistancia = !m_bControlaSinChequeoDistancia;
    }

    public void SetIsInvisiblePorAlemanes_Bestia(bool bSet) {
        m_bInvisiblePorAlemanes = bSet;
    }

    public void SetControlaSinChequeoDistancia_Bestia(bool bSet) {
        m_bControlaSinChequeoDistancia = bSet;
    }

    public void SwitchIsInvulnerable() {
        // nothing
    }

    public void SwitchIsInvulnerableProtas() {
        // nothing
    }

    /// <summary>
    /// Delegates to the _Bestia variant, so both names flip the same flag.
    /// </summary>
    public void SwitchIsInvisiblePorAlemanes() {
        SwitchIsInvisiblePorAlemanes_Bestia();
    }

    public void SwitchControlaSinChequeoDistancia() {
        SwitchControlaSinChequeoDistancia_Bestia();
    }

    public void SetIsACubierto(bool bACubierto) {
        m_bACubierto = bACubierto;
    }
    public void SwitchIsACubierto() {
        m_bACubierto = !m_bACubierto;
    }

    public bool IsInvulnerable() {
        // True when either invulnerability flag is set.
        return m_bInvulnerable || m_bInvulnerableJuego;
    }

    public bool IsInvulnerableProtas() {
        return m_bInvulnerableProtas;
    }

    public bool IsInvisiblePorAlemanes() {
        return m_bInvisiblePorAlemanes;
    }

    public bool IsACubierto() {
        return m_bACubierto;
    }

    public bool IsControlaSinChequeoDistancia() {
        return m_bControlaSinChequeoDistancia;
    }

    public void SetInvulnerableJuego(bool bSet) {
        Debug.Log("[CHEAT] --> enable invulnerability 3 --> " +(bSet ? "Yes" : "No"));
        m_bInvulnerableJuego = bSet;
    }

    public bool GetInvulnerableJuego()
    {
        return m_bInvulnerableJuego;
    }

    public CBitmap GetBitmapCursor(CursorGrafico.Val CursorGrafico) {
        return m_pTablaCursoresGraficos.GetBitmapCursor(CursorGrafico);
    }

    public bool OcultarCursorMundoACausaCursorActual() {
        return m_pTablaCursoresGraficos.GetOcultarCursorMundo(m_CursorGrafico);
    }

    public void DrawParteCursorEnVisorMundo(CRenderContext prc) {
    }

    public bool UsaInterfazConsolas() {
        return m_bUsaInterfazConsolas;
    }

    public bool EsPosibleDemo() {
        return true;
    }

    public bool EsVersionDemo() {
        // EsPosibleDemo is constant true, so the result depends only on the demo setting stored in
        // the preferences.
        return EsPosibleDemo() && EsVersionDemo_Private();
    }

    public TipoCpu GetTipoCpu() {
        return m_TipoCpu;
    }

    /// <summary>
    /// Averages each new sample with the stored value in integer arithmetic. For example, from 0 a
    /// sample of 20 is stored as 20, then 30 gives (20 + 30) / 2 = 25, then 30 gives 27. If the
    /// average rounds down to 0, the next sample is stored without averaging.
    /// </summary>
    public void SetTimerPageFlip(uint iTimerPageFlip) {
        if (m_iTimerPageFlip != 0) {
            m_iTimerPageFlip = (m_iTimerPageFlip + iTimerPageFlip) / 2;
        } else {
            m_iTimerPageFlip = iTimerPageFlip;
        }
    }

    public static bool GetIsMetodoNuevoLimitedFps() {
        return s_bMetodoNuevoLimitedFps;
    }

    public static float GetProximosPintados() {
        // dejamos de cargarnos el rendimiento... para evitarnos otras locuras
        return 1;
    }

    public static float GetProximosHastaSiguienteSinPintar() {
        return 1;
    }

    public static bool GetHaPintadoAlgo() {
        // Reports the static draw flag instead of tracking whether anything was actually drawn.
        return CGestorAplicacion.s_bDraw;
    }

    public static bool GetUnTickSinPintar() {
        return s_bUnTickSinPintar;
    }

    /// <summary>
    /// Set and cleared only by callers. Nothing in this class resets it between ticks.
    /// </summary>
    public static void SetUnTickSinPintar() {
        s_bUnTickSinPintar = true;
    }

    public static void ResetUnTickSinPintar() {
        s_bUnTickSinPintar = false;
    }

    public void SetVolverAPantallaTutorial() {
        // Forwarded only when a main-menu mode object exists.
        if (m_pMAMenuPrincipal != null) {
            m_pMAMenuPrincipal.SetVolverAPantallaTutorial();
        }
    }

    public void SetVolverAPantallaOpcionesGame() {
        if (m_pMAMenuPrincipal != null) {
            m_pMAMenuPrincipal.SetVolverAPantallaOpcionesGame();
        }
    }

    public void ReiniciarMapeadorInput() {
        // Tears the mapper down and initialises it again in place. The result of Init is not
        // returned.
        m_pMapeadorInput.End();
        m_pMapeadorInput.Init();
    }

    public bool EstoyEnBriefing() {
        // Compares mode objects rather than m_Modo, so the result depends on what GetModoActivo
        // returns.
        return GetModoActivo() == m_pMABriefing;
    }

    public string GetFailedMessage() {
        // Returns an empty string until the notice mode exists. After that it returns that mode's
        // current message.
        if (m_pMAAvisoIntendencia == null) {
            return "";
        }
        return m_pMAAvisoIntendencia.GetMessage();
    }

    private void DibujaCursor(CRenderContext prc) {
        // no longer in C# since we use hardware cursors now
    }

    private void CalculateFps() {
    }

    private void LimitedFps() {
    }

    public void PeticionArrancarMision(string pszDirectorio, string pszMissionName, bool bSoloPreview = false) {
        // The mission name is passed as the request's second argument, which becomes the
        // request-file parameter of EjecutaPeticionArrancarMision.
        m_pPeticion = new CPeticionArrancarMision(pszDirectorio, pszMissionName, bSoloPreview);
    }

    public void PeticionCargarPartida(string pszNombrePartida)
    {
        m_pPeticion = new CPeticionCargarPartida(pszNombrePartida);
    }

    public void PeticionGrabarPartida(string pszNombrePartida)
    {
        // A priority request already queued wins, and the save request is then discarded without
        // logging.
        if ((this.m_pPeticion == null) || !this.m_pPeticion.EsPrioritaria()) {
            Debug.Log("[GESTORAPPLICATION] Save to: " + pszNombrePartida);
            this.m_pPeticion = new CPeticionGrabarPartida(pszNombrePartida);
        }
    }

    public void EjecutaPeticionArrancarMision(string pszDirectorio, string pszFicheroPeticion, bool bEnRed = false, bool bSoloPreview = false) {
        // Only records the parameters and sets the loading state. The actual loading happens later
        // in PreLoadMission, LoadMission and PostLoadMission.
        ProcesoArrancarMision(pszDirectorio, pszFicheroPeticion, bEnRed, bSoloPreview);
    }

    public void EjecutaPeticionBriefing(string pszFile, TModo ModoRetorno, bool bSoloPreview = false) {
        // The file, the return mode and the preview flag are set before SetModo, so the briefing
        // object already holds them when it is notified that it is being entered.
        m_pMABriefing.SetFile(pszFile);
        m_pMABriefing.SetModoRetorno(ModoRetorno);
        m_pMABriefing.SetSoloPreview(bSoloPreview);
        SetModo(TModo.MODO_BRIEFING);
    }

    public void EjecutaPeticionTutorial(string pszTutorial) {
        m_pMATutorial.SetFile(pszTutorial);
        SetModo(TModo.MODO_TUTORIAL);
    }

    public void EjecutaPeticionInterludio(string _pszfile, TVectorI2 _vwndpos) {
        m_pMAInterludio.SetInitData(_pszfile, _vwndpos);
        SetModo(TModo.MODO_INTERLUDIO);
    }

    public void EjecutaPeticionPausa() {
        SetModo(TModo.MODO_PAUSA);
    }

    /// <summary>
    /// Replaces the current game, inventory and manual with new ones and loads the save into the
    /// game. Input stays blocked throughout. A failed load ends and nulls all three and returns to
    /// the main menu; a successful one notifies the game mode and switches to it.
    /// </summary>
    public void EjecutaPeticionCargarPartida(string pszFicheroPeticion) {

        // A loaded game always starts with the game invulnerability flag cleared.
        SetInvulnerableJuego(false);
        SetPermiteInput(false);
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.End();
        }
        if (Globals.g_pInventario != null) {
            Globals.g_pInventario.End();
        }
        if (Globals.g_pManual != null) {
            Globals.g_pManual.End();
        }
        Globals.g_pJuego = new CJuego();
        Globals.g_pInventario = new CInventario();
        Globals.g_pManual = new CManual();

        // Always true here, because the game was just constructed.
        if (Globals.g_pJuego != null) {
            if (Globals.g_pJuego.CargarPartida(pszFicheroPeticion) != 0) {
                if (Globals.g_pJuego != null) {
                    Globals.g_pJuego.End();
                }
                if (Globals.g_pInventario != null) {
                    Globals.g_pInventario.End();
                }
                if (Globals.g_pManual != null) {
                    Globals.g_pManual.End();
                }
                Globals.g_pJuego = null;
                Globals.g_pInventario = null;
                Globals.g_pManual = null;
                SetModo(TModo.MODO_MENUPRINCIPAL);
            }
            else {
                if (m_pMAJuego != null) {
                    m_pMAJuego.NotificaSeHaCargadoUnaNuevaPartida();
                }
                SetModo(TModo.MODO_JUEGO);
            }
        }

        // Skipped after a failed load, because the failure branch nulled the game.
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().LoadMap();
        }

        if (Globals.g_pInventario != null) {
            if (Globals.g_pInventario.Init() != 0) {
                Globals.g_pInventario = null;
            }
        }
        // After a failed load the manual is already null. Any path that reaches the else branch
        // therefore still has the game that it dereferences.
        if (Globals.g_pManual != null) {
            if (Globals.g_pManual.Init() != 0) {
                Globals.g_pManual = null;
            }
            else {
                Globals.g_pManual.CargaTextosEspecificosMision(Globals.g_pJuego.GetDirMisionActualString(), Globals.g_pJuego.GetNomMisionActualString());
            }
        }

        SetPermiteInput(true);

        // The state is set to LoadGameFinished on both the success and the failure path.
        OriginalGame.SetLoadingState(OriginalGame.LoadingState.LoadGameFinished);

        // donde fortezza punch fix!
        FixParachuteAdditionalHUD();

        // distortion effect fix
        FixDistortionEffectBug();
    }

    /// Fix distortion objects that are enable
    public void FixDistortionEffectBug()
    {
        // FindObjectsOfTypeAll also returns inactive objects, not only objects in the active scene
        // hierarchy.
        DistortionEffect[] allTypes = Resources.FindObjectsOfTypeAll(typeof(DistortionEffect)) as DistortionEffect[]; // search in all scene not only in gameplay
        if (allTypes.Length > 0)
        {
            Debug.Log("[GestorAplication] Found " + allTypes.Length + " distortion effects in scene");

            int removedObjects = 0;

            foreach (var disortionEffect in allTypes)
            {
                GameObject gameObject = disortionEffect.gameObject;

                // Only objects that match both the name "Distortion" and the tag "POLY" are
                // destroyed. Any other DistortionEffect is left alone.
                if (gameObject != null &&
                    gameObject.name == "Distortion" &&
                    gameObject.tag == "POLY")
                {
                    removedObjects++;
                    Object.Destroy(gameObject);
                }
            }

            if (removedObjects > 0)
            {
                Debug.Log("[GestorAplication] Removed  " + removedObjects + " distortion effects from scene");
            }
        }
    }

    void FixParachuteAdditionalHUD()
    {
        // Acts only for mission "SB", and only when the primary group has objectives and primary
        // objective 3 is complete.
        if (Globals.g_pGlobalInfo.GetMision() == "SB")
        {
            // The count check comes first, so IsComplete is reached only when the primary group
            // has objectives.
            if (GameObjectives.GetNumObjectives(GameObjectives.Group.PRIMARY) != 0 && GameObjectives.IsComplete(GameObjectives.Group.PRIMARY, 3))
            {
                if (HUD_GameToUnity.Instance())
                {
                    Debug.Log("[GESTORAPLICATION] --> Fix das boot additional HUD with radio / parachute");
                    HUD_GameToUnity.Instance().EnableParachuteRadioPanel();
                }
                else
                {
                    Debug.LogError("[GESTORAPLICATION] --> CANNOT Fix das boot additional HUD with radio / parachute");
                }

            }
        }
    }

    public void EjecutaPeticionGrabarPartida(string pszFicheroPeticion) {
        // Each manager's state is pushed before the save and popped after it, even when no game
        // exists and nothing is saved. Input is blocked for the same span.
        Globals.g_pGestorStatic.PushEstadoGestor();
        Globals.g_pGestorStream.PushEstadoGestor();
        SetPermiteInput(false);
        if (Globals.g_pJuego != null) {
            Globals.g_pJuego.GrabarPartida(pszFicheroPeticion);
        }
        Globals.g_pGestorStatic.PopEstadoGestor();
        Globals.g_pGestorStream.PopEstadoGestor();
        SetPermiteInput(true);
    }

    public void EjecutaPeticionAvisoIntendencia(IdAvisoIntendencia Aviso, string pszMsg) {
        // The mode is entered before the notice receives its data, so the entering notification
        // sees the previous data.
        SetModo(TModo.MODO_AVISOINTENDENCIA);
        m_pMAAvisoIntendencia.SetData(Aviso, pszMsg);
    }

    public void EjecutaPeticionAvisoIntendenciaMisionCompleta(IdAvisoIntendencia Aviso, string pszMsg, int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec, int iPuntosHerido, int iPuntosEnNeut, int iPuntosEnSinD, int iPuntosEnSinM, int iPuntosNoDete, int iPuntosEscVis) {
        SetModo(TModo.MODO_AVISOINTENDENCIA);
        m_pMAAvisoIntendencia.SetDataMisionCompleta(Aviso, pszMsg, iPuntosGeneral, iPuntosTiempo, iPuntosObjSec, iPuntosHerido, iPuntosEnNeut, iPuntosEnSinD, iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis);
    }

    public void EjecutaPeticionTestCpu() {
        // Forces the high CPU type and starts the mission with directory and file "IS" through the
        // normal mission-start path.
        m_TipoCpu = TipoCpu.ALTA;
        EjecutaPeticionArrancarMision("IS", "IS");
    }

    /// <summary>
    /// bEnRed and bSoloPreview are stored along with the paths. The load steps below read the paths
    /// and the preview flag from these fields.
    /// </summary>
    private void ProcesoArrancarMision(string pszDirectorio, string pszFicheroPeticion, bool bEnRed, bool bSoloPreview = false) {
        m_pszDirectorio = pszDirectorio;
        m_pszFicheroPeticion = pszFicheroPeticion;
        m_bEnRed = bEnRed;
        m_bSoloPreview = bSoloPreview;
        OriginalGame.SetLoadingState(OriginalGame.LoadingState.MissionUpdate);
    }

    /// <summary>
    /// First of the three load steps. It blocks input, clears game invulnerability, creates new
    /// game, inventory and manual globals, and keeps the pre-load result for PostLoadMission.
    /// </summary>
    public void PreLoadMission() {
        SetInvulnerableJuego(false);
        SetPermiteInput(false);
        Globals.g_pJuego = new CJuego();
        Globals.g_pInventario = new CInventario();
        Globals.g_pManual = new CManual();

        m_ArrancarMisionPreLoadRet = Globals.g_pJuego.ArrancarMisionPreLoad(m_pszDirectorio, m_pszFicheroPeticion);
    }

    public bool LoadMission() {
        // Returns whatever the game's update step of mission start reports.
        return Globals.g_pJuego.ArrancarMisionUpdate();
    }

    /// <summary>
    /// Last load step: finishes the game load with the stored pre-load result, then initialises the
    /// inventory and manual, nulling whichever fails. It then picks the next mode and finally
    /// allows input again.
    /// </summary>
    public void PostLoadMission() {
        Globals.g_pJuego.ArrancarMisionPostLoad(m_ArrancarMisionPreLoadRet);
        if (Globals.g_pInventario.Init() != 0) {
            Globals.g_pInventario = null;
        }
        if (Globals.g_pManual.Init() != 0) {
            Globals.g_pManual = null;
        }
        else {
            Globals.g_pManual.CargaTextosEspecificosMision(m_pszDirectorio, m_pszFicheroPeticion);
        }
        if (m_pMAJuego != null) {
            m_pMAJuego.NotificaSeHaCargadoUnaNuevaMision();
        }

        TModo ModoRetorno = TModo.MODO_JUEGO;

        if (m_bSoloPreview) {
            // ya hemos parado el gamestep... muy bonito por nuestra parte.
            // estamos en main menu -> para arrancar la preview de mision
            string pszBriefingPreview = Globals.g_pJuego.GetGestorBriefings().GetBriefingPreviewString();
            // With no preview briefing, the game is dropped and the main menu shown. The preview
            // briefing otherwise returns to the main menu instead of the game.
            if (pszBriefingPreview.Length == 0) {
                // aquí no tenemos briefing de preview... salimos como podemos.
                Globals.g_pJuego = null;
                SetModo(TModo.MODO_MENUPRINCIPAL);
            }
            else {
                EjecutaPeticionBriefing(pszBriefingPreview, TModo.MODO_MENUPRINCIPAL, true);
                m_pMAMenuPrincipal.SetVolverAPantallaMisiones();
            }
        } else {
            bool bHayBriefing = Globals.g_pJuego.HayBriefing();
            bool bHayTutorial = Globals.g_pJuego.HayTutorial();
            // When both a briefing and a tutorial exist, the tutorial's SetModo runs last.
            // MODO_TUTORIAL is then the mode left active, and the briefing receives its exit
            // notification straight away.
            if (bHayBriefing) {
                EjecutaPeticionBriefing(Globals.g_pJuego.GetBriefing(), ModoRetorno);
            }
            if (bHayTutorial) {
                EjecutaPeticionTutorial(Globals.g_pJuego.GetTutorialString());
            }
            if ((bHayBriefing == false) && (bHayTutorial == false)) {
                SetModo(ModoRetorno);
            }
        }
        SetPermiteInput(true);
    }

    /// <summary>
    /// Restarting the animation only when the cursor changes lets a per-tick call with the same
    /// value keep its animation running.
    /// </summary>
    private void PonCursorGrafico(CursorGrafico.Val CursorGrafico) {
        if (m_CursorGrafico != CursorGrafico) {
            m_pTablaCursoresGraficos.InitAnimacion(CursorGrafico);
        }
        m_CursorGrafico = CursorGrafico;
    }

    private void DrawEfectoCursor(CRenderContext prc) {
        // no longer in C# since we use hardware cursors now
    }

    bool EsVersionDemo_Private() {
        return Globals.g_pPreferencias.EsVersionDemo();
    }

    /// <summary>
    /// Order matters: the old mode is told it is leaving, the previous mode is recorded, and then
    /// the new mode is told it is entered. Setting the mode that is already active runs both
    /// notifications and makes m_ModoAnterior equal m_Modo.
    /// </summary>
    public void SetModo(TModo Modo) {
        {
            CModoAplicacion pModoAplicando = GetModoActivo();
            if (pModoAplicando != null) {
                pModoAplicando.NotificaSaliendoDeEsteModo();
            }
        }
        m_ModoAnterior = m_Modo;
        m_Modo = Modo;
        {
            CModoAplicacion pModoAplicando = GetModoActivo();
            if (pModoAplicando != null) {
                pModoAplicando.NotificaEntrandoEnEsteModo();
            }
            else {
                switch (m_Modo) {
                    case TModo.MODO_MENUINGAME:
                        {
                            GameToUnity.SetPauseMenu();
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Returns every field to its pre-Init value. Input and the graphic cursor start enabled, and
    /// m_bACubierto comes from the global parameters instead of a fixed false.
    /// </summary>
    void BorraVars() {
        m_iTimerPageFlip = 0;
        m_TipoCpu = TipoCpu.UNDEF;
        m_pGestorGraficosJuegoPermanentes = null;
        m_Modo = TModo.MODO_NULO;
        m_ModoAnterior = TModo.MODO_NULO;
        m_fFrames = 0.0f;

        m_bCursorGraficoActivo = true;
        m_CursorGrafico = CursorGrafico.Val.DEFECTO;
        m_pTablaCursoresGraficos = null;

        m_pMAJuego = null;
        m_pMABriefing = null;
        m_pMATutorial = null;
        m_pMAPausa = null;
        m_pMAMenuInGame = null;
        m_pMAMenuPrincipal = null;
        m_pMAInventario = null;
        m_pMAManual = null;
        m_pMAColeccionario = null;
        m_pMAAyuda = null;
        m_pMAVerJPG = null;
        m_pMAAvisoIntendencia = null;
        m_pPeticion = null;
        m_pCampaign = null;
        m_pGestorEfectosTableados = null;
        m_pMapeadorInput = null;

        m_uVersionExe = 0;
        m_uVersionDatos = 0;
        m_bMouseEstaDentro = false;
        m_iPosMouseX = 0;
        m_iPosMouseY = 0;

        m_bPermiteInput = true;
        m_bEjecutarPasoAPaso_ElJuego = false;
        m_iEjecutarPasos_ElJuego = 0;

        m_bDeveloper = false;
        m_bInvulnerable = false;
        m_bInvulnerableJuego = false;
        m_bInvulnerableProtas = false;
        m_bInvisiblePorAlemanes = false;
        m_bACubierto = Globals.g_pParametrosGlobales.GetACubierto();
        m_bControlaSinChequeoDistancia = false;
        m_pMAInterludio = null;
    }
};
