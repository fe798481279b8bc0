using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;



using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;

using Steamworks;

using System;
using I2.Loc;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Globalization;
using UnityEngine.ResourceManagement.Diagnostics;
using TMPro;

public class OriginalGame : MonoBehaviour {

// <summary>
//      Steam Support
// </summary>
    [Header("Steam ID")]
    public uint m_steamId = 1100410;
    public uint m_publicBetaSteamId = 1185830;
    public bool m_useSteam = true;
    public bool m_useSteamInEditor = true;

// <summary>
// ** Scale factors **
//      This section defines the conversion factors used to correctly
//      transform between the two universes (original game->Unity game)
// </summary>
    [Header("Scale factors")]
    public float m_viewScale = 0.07f;
    public float m_worldScale = 0.058f;
    public float m_cutsceneScale = 1.6f;
    public float m_coordinateHeightScale = 1.2f;
    public Vector3 m_objectScale = new Vector3(4.5f, 4.5f, 4.5f);
    public Vector3 m_interiorScale = new Vector3(6.0f, 6.0f, 4.5f);
    [Range(0.0f,1.0f)]public float m_outlineScale = 0.16f;

    [Range(1, 4)] public float m_maxCutsceneZoom = 4;
    [Range(1, 4)] public float m_maxUserZoom = 4;
    [Range(0, 1)] public float m_minUserZoom = 1;

    public string m_packFileName = "BASE.PCK";

// <summary>
//      Game Assets section
//      This section defines and loads the game assets from the appropriate source files.
// </summary>
    [Header("Prefabs")]
    public GameObject m_abiInstancePrefab;
    public GameObject m_maskedSpriteInstancePrefab;
    public GameObject m_laserInstancePrefab;
    public GameObject m_spotlightInstancePrefab;
    public GameObject m_sonicBitmapInstancePrefab;
    public GameObject m_zoneOutlinePrefab;
    public GameObject m_changeBlockPrefab;
    public GameObject m_changeBlockPegotePrefab;
    public GameObject m_cableInstancePrefab;
    public GameObject m_collisionVolumePrefab;
    public GameObject m_doorMaskPrefab;
    public GameObject m_sniperCrosshair;

    public Shader m_spriteReplacementShader;
    public Shader m_spriteReplacementOutline;
    public Shader m_spriteShader;
    public Shader m_spriteShaderNoZ;
    public Shader m_spriteShaderOffset;
    public Shader m_waterShaderNoZ;
    public Texture2D m_dottedLineTexture;

    [Header("Muzzle flash particles")]
    public GameObject m_machineGunMuzzleFlashPrefab;
    public GameObject m_rifleMuzzleFlashPrefab;
    public GameObject m_pistolMuzzleFlashPrefab;


// <summary>
//      Debug variables
// <summary>
    [Header("Debug Support")]
    public bool m_useMuzzleFlashParticles;
    public bool m_enableLoggingToTextFile        = false;
    public bool m_disablePushScroll              = false;
    public bool m_dontRenderShadowPass           = false;
    public bool m_showAbiNames                   = false;
    public bool m_showModelRenderOutlines        = false;

    public bool m_allowDiskFiles;

	// ********** my debug keys activator *********
    public bool m_debugKeys                      = false;
    public bool m_pauseGameUpdate                = false;
    public bool m_dontDieOfCold                  = false;
    public bool m_dontRunOutOfOxygen             = false;
    public bool m_dontGetTired                   = false;
    public bool m_unlockAllDoors                 = false;
    // ********************************************

    bool m_assetsAreLoaded                       = false;

// <summary>
//      Audio support
// <summary>
    const int DEFAULT_AUDIO_CHANNELS     = 24;
    const int MAX_AUDIO_CHANNELS         = 64;

// <summary>
//      Update game logic section
//      Defines update functions and variables
// </summary>
    bool m_gameStarted                           =  false;

    static string s_currentSetLanguage;

    const bool USE_REQUEST_QUIT_GAME_ASYNC = false;

    static bool m_bRequestQuitGame = false;

    public static bool isSteam = false;
    public static bool isGoG = false;
    
    static OriginalGame s_instance = null;
    public static float s_worldScale;
	public static float s_invWorldScale;


    public enum ReleaseType
    {
        NONE  = 0,
        STEAM = 1,
        GOG   = 2
    }

    public static ReleaseType releaseType = ReleaseType.NONE;

// <summary>
// Custom Update frame rate
// </summary>

    public const float ORIGINAL_FRAME_RATE = 0.04f;

    float m_accumulatedTime;
    bool m_update2Pending = false;
    public bool m_useSplitUpdate = false;

    [HideInInspector]
    public static int g_gameStep = 0;
    [HideInInspector]
    public static int NUM_GAME_STEPS = 1;
    [HideInInspector]
    public static  int m_numActiveBichos = 0;

    public static uint s_mainLoopUpdateIndex = 0;
    public static float s_mainLoopUpdateTime = 0.0f;
    public static float[] g_gameStepTime = new float[NUM_GAME_STEPS + 10];
    [HideInInspector]
    public static int s_fixedFrameGen = 0;

    public static bool OnGamestepPreUpdate()
    {
        return g_gameStep == 0;
    }

    public static bool OnGamestepPostUpdate()
    {
        return g_gameStep == NUM_GAME_STEPS - 1;
    }

    public static void GamestepReset()
    {
        g_gameStep = 0;
    }

    public static void GamestepUpdate()
    {
        g_gameStep++;
        if (g_gameStep >= NUM_GAME_STEPS)
        {
            g_gameStep = 0;
        }
    }

    public bool GameIsStarted()
    {
        return m_gameStarted;
    }

    public enum LoadingState { Nowt, MissionStart, MissionUpdate, MissionFinished, LoadGameStart, LoadGameUpdate, LoadGameFinished }
    static LoadingState s_loadingState;

    long m_splitTime      = 0;
    readonly CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_splitIterator = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
    readonly System.Diagnostics.Stopwatch m_splitStopwatch = new System.Diagnostics.Stopwatch();
	
	public static uint[] s_viewScenarioEnabled = new uint[0];
	public static uint[] s_pipScenarioEnabled  = new uint[0];
	public static bool[] s_scenario3D          = new bool[0];
	public static int[]  s_scenarioOwner       = new int[0];

// <summary>
//  MonoBehaviour methods
// </summary>
    public void Awake()
    {
        if (s_instance == null)
        {
            System.Globalization.CultureInfo info = System.Globalization.CultureInfo.CurrentCulture;
            Debug.Log("Version=" + CommonPersistent.versionString);
            Debug.Log("Locale=" + info.Name + " - " + info.DisplayName + " - " + info.Calendar);

            s_instance = this;
            s_worldScale = m_worldScale;
            s_invWorldScale = 1.0f / m_worldScale;
            DontDestroyOnLoad(this);
            SteamOpen();
            releaseType = ReleaseType.STEAM;

            _InitialiseGame();
            ProcessCommandLine();

            GamestepReset();

            return;
        }
        Destroy(this);
    }

	private Vector3 m_lastPos;
	private int m_lastScenario;
	private bool m_refreshRequired;

	public bool smoothCamera { get; set; }

	const float SCROLL_DELAY = 0.25f;
	private bool m_leftButtonDown;
	private bool m_leftButtonUp;
	private bool m_rightButtonDown;
	private bool m_rightButtonUp;

    public void Update()
    {
        if (m_reloadUserSettingsFlag)
        {
            _ReloadUserSettings();
            return;
        }

        if (m_gameStarted)
        {
            UpdateGame();
        }
        SteamUpdate();

        AudioInBriefing();
    }

    bool m_oldShowModelRenderOutlines;

    void KillBaddie(string aName)
    {
        CBicho pBicho = Globals.g_pMundo.GetBichoPorToken(aName, true);
        if (pBicho  != null)
        {
            CImpacto pImpacto = new CImpacto();
            pImpacto.Set(CImpacto.TTipoImpacto.CAIDA);
            TMsgImpacto msg = new TMsgImpacto();
            msg.pBicho = pBicho;
            msg.pImpacto = pImpacto;
            msg.DescPosOrigen.CopyFrom(pBicho.GetDescPos_INSTANCE());
            pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, msg);
        }
    }

    CBicho FindObject(string aName)
    {
        return Globals.g_pMundo.GetBichoPorToken(aName, true);
    }

    CPosicion FindPosition(string aName)
    {
        return Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(aName);
    }

    private int m_lastXPos = -1;
    private int m_lastYPos = -1;
    void OnGUI()
    {
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return;
        }

        if (m_gameStarted && s_loadingState == LoadingState.Nowt)
        {
            Event e = Event.current;
            if (e.type ==(UnityEngine.EventType.KeyDown))
            {
                if (Input.GetKeyDown(e.keyCode))
                {
                    if (Globals.g_pGestorEventos != null)
                    {
                        int keyCode = GetKeyCode(e.keyCode, false);
                        if (keyCode >= 0)
                        {
                            Globals.g_pGestorEventos.EvKeyDown(keyCode, false, 0);
                        }
                    }
                }
            }
            else if (e.type ==(UnityEngine.EventType.KeyUp))
            {
                if (Globals.g_pGestorEventos != null)
                {
                    int keyCode = GetKeyCode(e.keyCode, true);
                    if (keyCode >= 0)
                    {
                        Globals.g_pGestorEventos.EvKeyUp(keyCode, false, 0);
                    }
                }
            }

            if (Globals.g_pJuego != null)
            {
                CVentanaVisorMundo pVentanaVisorMundo   = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
                if(pVentanaVisorMundo != null && pVentanaVisorMundo.IsSelectionEnabled() == true)
                {
                    Rect rect = GetScreenRect(pVentanaVisorMundo.GetSelectionStartPos(), (Vector2)Input.mousePosition);
                    DrawGuiRect(rect, new Color(0.0f, 0.0f, 1.0f, 0.1f));
                    DrawGuiBorder(rect, 2, Color.blue);
                }
            }
        }
    }

	static int GetKeyCode(KeyCode aCode, bool isKeyUp)
    {
		if (aCode == KeyCode.Escape)
		{
			return (int)aCode;
		}
		else
		{
			return -1;
		}
    }

    
    public static OriginalGame Instance()
    {
        return s_instance;
    }

    public static void StartGame(string aMapName, string aMapDirectory)
    {
        if (s_instance && !s_instance.m_gameStarted)
        {
            s_instance._StartGame(aMapName, aMapDirectory);
        }
    }

    public static void QuitGameCore()
    {
        PurgeGame();
        SceneLoad.loadFE();
    }

    public static void QuitGame()
    {
        Debug.Log("[GAME] Quit game");
        QuitGameCore();
    }

    public static void RestartGame()
    {
        Debug.Log("[GAME] Restart game");

        if (s_instance != null)
        {
            // Recreate the game!!
            LevelSelect.SetForLevelLoad();
            LevelSelect.s_mapFolder = Globals.g_pGlobalInfo.GetDirectorio();
            LevelSelect.s_mapMission = Globals.g_pGlobalInfo.GetMision();
        }

        SceneLoad.loadGame();
    }

    public static void LoadGame(string aFilename)
    {
        if (s_instance != null)
        {
            // Recreate the game!!
            PurgeGame();
            s_instance._LoadGame(aFilename);
        }
    }

    public static void PurgeGame()
    {
        if (s_instance != null)
        {
            s_instance._StopGame();
        }
    }

    public static void QuickLoad()
    {
        int iFoundSlot      = -1;
        
        string sFilename    = Globals.g_pGlobalInfo.GetNameFileQSave(Globals.g_pGlobalInfo.currentQuickSaveSlotIdx);
        UnitySaveData.Metadata data = new UnitySaveData.Metadata();
        data.LoadFromFile(sFilename);

        if (data.m_directory != null && data.m_mission != null)
        {
            iFoundSlot = Globals.g_pGlobalInfo.currentQuickSaveSlotIdx;
        }

        if (iFoundSlot == -1) // search anyway a quick save slot with save data...
        {
            Debug.Log("[GAME] Try to search first available quick load slot");
            for (int i = 0; i < UnitySaveData.GetQuickSaveSlots(); i++) 
            {
                sFilename    = Globals.g_pGlobalInfo.GetNameFileQSave(i);
                data         = new UnitySaveData.Metadata();
                data.LoadFromFile(sFilename);
                if (data.m_directory != null && data.m_mission != null)
                {
                    Debug.Log("[GAME] Found slot --> " + i);
                    iFoundSlot = i;
                    break;
                }
            }
        }

        if (iFoundSlot != -1)
        {
            Debug.Log("[GAME] Quick Load --> slot: " + iFoundSlot);

            LevelSelect.SetForLevelLoad();
            GameObject lsConfirmationGO = new GameObject();
            lsConfirmationGO.name = "LoadSaveConfirmation";
            DontDestroyOnLoad(lsConfirmationGO);
            lsConfirmationGO.AddComponent<LoadSaveConfirmation>().Init(true);

            LevelSelect.s_saveGame = Globals.g_pGlobalInfo.GetNameFileQSave(iFoundSlot);
            SceneLoad.loadGame();
        }
        else
        {
            Debug.LogWarning("[GAME] Quick Load --> no slot founds");
        }
    }

    public static void QuickSave()
    {
        
        Debug.Log("[GAME] Quick save...");
        HudComponents.Instance().Save();

        GameObject lsConfirmationGO = new GameObject();
        lsConfirmationGO.name = "LoadSaveConfirmation";
        DontDestroyOnLoad(lsConfirmationGO);
        lsConfirmationGO.AddComponent<LoadSaveConfirmation>().Init(false);
    }

    public static bool IsRunning()
    {
        bool bIsRunning = ((s_instance != null) && s_instance.m_gameStarted && (s_mainLoopUpdateIndex > 2));
        return bIsRunning;
    }

    public static bool IsLoading()
    {
        bool bIsRunning = (s_loadingState != LoadingState.Nowt);
        return bIsRunning;
    }

// <summary>
// Private Method definitions
// </summary>

    void _InitialiseGame()
    {
        if (Globals.g_pGestorAplicacion == null)
        {
            
            CreateAudioChannels();

            Globals.UpdateGameResolution();
            CGestorVentanasVisor.InicializaListaConfiguacionVentanasVisoresMundo();	
            CAliadoScript.InicializaTablaVerboAS();
            AsociacionSecuencias.InicializaTablaAsociacionesSecuencias();
            CGestorJVKeys.InicializarTablaJVKeys();

            Globals.g_pGestorCMsb = new CGestorCMsb();
            Globals.g_pGestorCMsb.Init();
            
            Registros.InicializaRegistros();
            Alemanes.Init_Alemanes();

            Globals.g_pReg = new CRegistry();
            Globals.g_pSistemaFicheros = new CSistemaFicheros();
            Globals.g_pSistemaFicheros.Init(@".\");

            string sOutputDir = @".\OUTPUT\";
            Globals.g_pSistemaFicheros.SetOutputDir(sOutputDir);

            string sPaks = @".\";
            sPaks += m_packFileName;
            Globals.g_pSistemaFicheros.InsertaCPK(sPaks);

            Globals.g_pGestorStrGlobal = new CGestorStr();
            Globals.g_pGestorStrGlobal.Init("GlobalText", "GLOBAL.STR");

            string sFile = "DATA\\VAR.DAT";
            GVAR.Init(sFile);

            Globals.g_pPreferencias = new CPreferencias();
            Globals.g_pPreferencias.InitFromFile();

            OriginalGameOptions.ApplyResolutionChange(true);

            Globals.g_pParametrosGlobales = new CParametrosGlobales();
            Globals.g_pParametrosGlobales.Init();

            Globals.g_pBarraProgreso = new CBarraProgreso();
            Globals.g_pBarraProgreso.Init();

            Globals.g_pGestorEventos = new CGeva();
            Globals.g_pColaEventosInput = new CColaEventosInput();
			Globals.g_pGestorEventos.Init();	
            
            new CAppWindow();

            new GE_TVideoMode((uint)(Globals.GAME_RESOLUTION_X), (uint)(Globals.GAME_RESOLUTION_Y), 16, false);

            Globals.g_pGestionEspecialMouse = new CGestionEspecialMouse();
            Globals.g_pGestionEspecialMouse.Init(0, 0);

            Globals.g_pSoundDevice  = new CSoundDevice();
            Globals.g_pSoundDevice.Init(0, 22050, 16, 2);

            Globals.g_pSoundDevice.SetVolumen(Globals.g_pPreferencias.GetVolumenGeneral());

            Globals.g_RecursosEfectosEspeciales = new CRecursosEfectosEspeciales();
            Globals.g_RecursosEfectosEspeciales.Init("DATA\\FX\\FX.GRL");

            Globals.g_pGestorDatosSonido    = new CGestorDatosSonido();
            Globals.g_pGestorStatic         = new CGestorStatic();
            Globals.g_pGestorStream         = new CGestorStream();
            Globals.g_pGestorSonidosStream  = new CGestorSonidosStream();
            Globals.g_pGestorDatosSonido.Init("DATA\\SONIDOS\\", "DATA\\SONIDOS\\");
            Globals.g_pGestorStatic.Init(Globals.g_pSoundDevice, Globals.g_pGestorDatosSonido, 16);
            Globals.g_pGestorStream.Init(Globals.g_pSoundDevice, Globals.g_pGestorDatosSonido, 8);
            Globals.g_pGestorSonidosStream.Init();

            Globals.g_pGestorAplicacion = new CGestorAplicacion();
            Globals.g_pGestorAplicacion.Init(); // Initialises the entire game

            Globals.g_pInfoJuegoParticular = new CInfoJuegoParticular();
            Globals.g_pInfoJuegoParticular.Init();

            Globals.g_pPerfiles = new CPerfiles();
            Globals.g_pPerfiles.Init();

            Globals.g_pGlobalInfo = new CGlobalInfo();
            Globals.g_pGlobalInfo.Init();

            Globals.g_pGlobalInfo.SetUserId(0);

            CTablaCLS.Init();
            CTablaCLM.Init();
            TablaItems.InicializaTablaItemsSimples();
            TablaItems.InicializaTablaItemsMulti();

            CBicho.CacheStrings();
            CHabitaculo.CacheStrings();
            CMundo.cacheStrings();
        }
        else
        {
            Debug.Log("Start PreloadCachedSounds...");
            CGestorDatosSonido.PreloadCachedSounds(true);
            Debug.Log("End PreloadCachedSounds");
        }
    }

    void _StartGame(string aMapName, string aMapDirectory)
    {
        Debug.Log("[GAME] Start game [Map: " + aMapName + "] - Dir: [" + aMapDirectory + "]");

        PrepareLevelLoading(aMapDirectory, aMapName);

        SetLoadingState(LoadingState.MissionStart);
        Globals.g_pGlobalInfo.PeticionArrancarMision(false);
    }

    bool _StopGame()
    {
        if (m_gameStarted)
        {
            Debug.Log("---------------------- 1 ----------------------");
            m_gameStarted = false;
            Globals.g_pGestorAplicacion.AvandonaJuego();
            Globals.g_pGestorStream.PurgeLoadedAssets(); 
            
            Debug.Log("---------------------- 2 ----------------------");
            if (Globals.g_pMundo != null)
            {
                Globals.g_pMundo.End();
            }

            Debug.Log("---------------------- 3 ----------------------");
            LaserInstance.EndLevel();
            SpriteInstance.EndLevel();
            PipManager.EndLevel();
            
            Debug.Log("---------------------- 4 ----------------------");
            GameToUnity.DeleteWorldPrefabs();
            StopAllAudioChannels();

            Globals.g_pMundo = null;

            Debug.Log("---------------------- 5 ----------------------");
            UnloadAssets();

            Debug.Log("---------------------- 6 ----------------------");
        }

        if (MapCamera.HasInstance())
        {
            MapCamera.Instance().m_debugCamera = true;
        }
        return true;
    }

    void _PrepareLoadGame()
    {
        _StopGame();
    }

    void _LoadGame(string aFilename)
    {
        Debug.Log("[GAME] Load game --> " + aFilename);
        UnitySaveData.Metadata data = new UnitySaveData.Metadata();
        data.LoadFromFile(aFilename);

        PrepareLevelLoading(data.m_directory, data.m_mission);

        SetLoadingState(LoadingState.LoadGameStart);
        Globals.g_pGestorAplicacion.PeticionCargarPartida(aFilename);
    }

    private void PrepareLevelLoading(string aMapDirectory, string aMapName)
    {
        Debug.Log("[GAME] START PrepareLevelLoading - Map: [" + aMapName + "] - Dir: [" + aMapDirectory + "]");

        

        OriginalGameOptions.ApplyFullScreenAntiAlias();

        m_gameStarted = true;
        s_mainLoopUpdateIndex = 0;
        s_mainLoopUpdateTime = 0.0f;
        GamestepReset();
        m_gameObjectsRefreshed = false;

        GameCursor.HideCursor(true);

        s_viewScenarioEnabled   = new uint[199];

        _InitialiseGame();
        LoadAssets(aMapDirectory, aMapName);

        Globals.g_pGlobalInfo.SetUserId(0);
       
        Globals.g_pGlobalInfo.SetMision(aMapDirectory, aMapName);

        GameToUnity.BreadcrumbStartLevel(0);

        MapCamera.Instance().m_debugCamera = false;

        GameCursor.HideCursor(false);
        Debug.Log("[GAME] END PrepareLevelLoading - Map: [" + aMapName + "] - Dir: [" + aMapDirectory + "]");
    }

    public static List<CMascarasVolumenCamara> mascaraVolumenCamara = new List<CMascarasVolumenCamara>();

    public static bool isLoadingMissionUpdate()
    {
        return s_loadingState == LoadingState.MissionUpdate;
    }

    public static void SetLoadingState(LoadingState aNewState)
    {
        if (aNewState != s_loadingState)
        {
            Debug.Log("Set loading state to: " + aNewState);
            s_instance.m_accumulatedTime = 0.0f;
            switch (aNewState)
            {
                case LoadingState.MissionUpdate:
                    s_instance.StartCoroutine(s_instance.LoadMission());
                    break;
                case LoadingState.MissionFinished:
                case LoadingState.LoadGameFinished:
                    s_instance.StartCoroutine(s_instance.ClearLoadingState());
                    break;
            }
            s_loadingState = aNewState;
        }
    }


    public static int Load_Step = 0;
    public static int Load_Idx = 0;
    public static int Load_Num = 0;
    public static bool Load_First = false;

    IEnumerator LoadMission()
    {
        mascaraVolumenCamara.Clear();

        Globals.g_pGestorAplicacion.PreLoadMission();
        yield return new WaitForEndOfFrame();

        while (Globals.g_pGestorAplicacion.LoadMission())
        {
            yield return new WaitForEndOfFrame();
        }

        float previousTime = Time.realtimeSinceStartup;
        foreach (CMascarasVolumenCamara mascara in mascaraVolumenCamara)
        {
            mascara.CreateUnityObject();
            if(Time.realtimeSinceStartup-previousTime > 0.33f)
            {
                yield return new WaitForEndOfFrame();
                previousTime = Time.realtimeSinceStartup;
            }
        }

        yield return new WaitForEndOfFrame();
        Globals.g_pGestorAplicacion.PostLoadMission();

        yield return new WaitForEndOfFrame();
        OriginalGame.SetLoadingState(OriginalGame.LoadingState.MissionFinished);
        yield break;     
    }

    IEnumerator ClearLoadingState()
    {
        MapManager.Instance().PreloadMap();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        
        OriginalGame.SetLoadingState(OriginalGame.LoadingState.Nowt);
        Globals.g_pGestorAplicacion.FixDistortionEffectBug();

        
        GameCursor.ShowCursor();
    }

    void UpdateGame()
    {
        if (AreAssetsLoaded() == false) { return; }
        if (m_pauseGameUpdate)
        {
            return;
        }

        switch (s_loadingState)
        {
            case LoadingState.MissionUpdate:
            case LoadingState.MissionFinished:
                break;
            case LoadingState.MissionStart:
            case LoadingState.LoadGameStart:
                Globals.g_pGestorAplicacion.Run();
                break;
            case LoadingState.Nowt:
                if(Fade.gameIsHidden)
                {
                    break;
                }
                m_accumulatedTime += Time.deltaTime;
                MainLoop();
                break;
        }
    }

    void MainLoop()
    {
        if (m_changeResolution)
        {
            DoResolutionChange();
        }

        if (Globals.g_pGestorEventos != null)
        {
            if (ConsoleInteractionHandler.Instance == null)
            {
                TriggerMouseEvents();
            }
            TriggerKeyboardEvents();

            if (!m_gameStarted)
            {
                return;
            }
        }
        if (m_debugKeys) {
            DebugUpdate();
        }

        s_mainLoopUpdateTime += Time.deltaTime;
        if (m_useSplitUpdate)
        {
            MainLoop_Update2();
            if(m_accumulatedTime >= ORIGINAL_FRAME_RATE)
            {
                MainLoop_Update1();
                m_accumulatedTime -= ORIGINAL_FRAME_RATE;
            }
        }
        else
        {
            float frac = ORIGINAL_FRAME_RATE / NUM_GAME_STEPS;
            if (m_accumulatedTime >= frac)
            {
                int i = g_gameStep;
                g_gameStepTime[i] = Time.realtimeSinceStartup;

                MainLoop_Update(1000f * ORIGINAL_FRAME_RATE);

                g_gameStepTime[i] = (Time.realtimeSinceStartup - g_gameStepTime[i]) * 1000.0f;
                m_accumulatedTime -= frac;
            }
        }

        if(s_viewInvalidated > 0)
        {
            --s_viewInvalidated;
        }

    }

    void MainLoop_Update(float i_deltaT)
    {
        if(OnGamestepPreUpdate())
        {
            s_mainLoopUpdateIndex++;
            UpdateVisibility(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario());
    		Globals.g_pGestorAplicacion.m_cpuMillisecondTimer += (uint)(i_deltaT);

            Globals.g_pGestorEventos.ReparteInputAlGestorAplicacion();
    		Globals.g_pGestionEspecialMouse.InicioVueltaPrograma();
        }

		Globals.g_pGestorAplicacion.Run();
		Globals.g_pGestorAplicacion.Draw(null);

		MainLoop_SyncCamera(false);
		if (OnGamestepPostUpdate())
		{
			GameObjectUpdate();
		}
		GamestepUpdate();
	}

    void MainLoop_Update1()
    {
        m_splitStopwatch.Reset();
        m_splitStopwatch.Start();

        s_mainLoopUpdateIndex++;
        UpdateVisibility(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario());
		Globals.g_pGestorAplicacion.m_cpuMillisecondTimer += (uint)(1000.0f*ORIGINAL_FRAME_RATE);

		Globals.g_pGestorEventos.ReparteInputAlGestorAplicacion();
		Globals.g_pGestionEspecialMouse.InicioVueltaPrograma();
		Globals.g_pGestorAplicacion.Run_Update1();

        m_update2Pending = true;

        m_splitStopwatch.Stop();
        m_splitTime = m_splitStopwatch.ElapsedTicks;
    }

    void MainLoop_Update2()
    {
        if(m_update2Pending)
        {
            m_splitStopwatch.Reset();
            m_splitStopwatch.Start();

            m_update2Pending = false;
            Globals.g_pGestorAplicacion.Run_Update2();
            Globals.g_pGestorAplicacion.Draw(null);

            MainLoop_SyncCamera(false);
            GameObjectUpdate();

            m_splitStopwatch.Stop();
            long u1time  = m_splitTime * 100 / (m_splitStopwatch.ElapsedTicks + m_splitTime);

            if (u1time < 50)
            {
                if (CMundo.s_splitPercent < 100)
                {
                    CMundo.s_splitPercent ++;
                }
            }
            else if (u1time> 50)
            {
                if (CMundo.s_splitPercent > 0)
                {
                    CMundo.s_splitPercent --;
                }
            }
        }
    }

    public void MainLoop_SyncCamera(bool aForceSync = true)
    {
        if (Globals.g_pJuego != null && Globals.g_pJuego.GetGestorVentanasVisor() != null)
        {
            World.Instance().UpdateView();
            CVentanaVisorMundo pVentanaVisorMundo   = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            CVisorMundo pVisorMundo                 = pVentanaVisorMundo.GetVisorMundo();
            if (pVisorMundo != null)
            {
                CCamaraEscenarioVisual pCamara = pVisorMundo.GetCamara();
                int newScenario                   = pVisorMundo.GetEscenario();

                if (pCamara != null)
                {
                    // <summary>
                    // We need to help the VisualDinamicHelper determine if we should be rendering
                    // a sprite based on the camera direction
                    // <summary>
                    int viewIndex = 0;
                    TAngulo aGiroCamara = pCamara.GetGiro();
                    switch (aGiroCamara.GetValorBruto())
                    {
                        case TAngulo.sc_ANG_90:
                            {
                                viewIndex = 1; // South
                            }
                            break;
                        case TAngulo.sc_ANG_180:
                            {
                                viewIndex = 2; // West
                            }
                            break;
                        case TAngulo.sc_ANG_270:
                            {
                                viewIndex = 3; // North
                            }
                            break;
                    }

                    m_refreshRequired = MapManager.Instance().ChangeViewIndex(viewIndex);
                    VisualDinamicHelper.s_cameraViewFlag = (1 << viewIndex);
                    newScenario += (viewIndex << 16);
                }
                else
                {
                    MapManager.Instance().ChangeViewIndex(-1);
                    VisualDinamicHelper.s_cameraViewFlag = 0;
                }

                
                TVector2 tOrthoSize     = new TVector2();
                pVisorMundo.GetSizeMapa(ref tOrthoSize);                
                float size              = tOrthoSize.y / Globals.GAME_RESOLUTION_Y;
                size                    = GetClampedScale(size);
                size                    *= (1.0f / m_viewScale);
                if(Cinemascope.IsEnabled())
                {
                    size *= m_cutsceneScale;
                }

                TVector3 tCentroRotacion   = new TVector3();
                if (pVentanaVisorMundo.Is3D())
                {
                    pVentanaVisorMundo.SiNoTienesCalculaCentroDeRotacion();
                    tCentroRotacion         = pVentanaVisorMundo.GetCentroDeRotacion();
                }
                else
                {
                    if (Cinemascope.IsEnabled())
                    {
                        TVectorI2 half_res = new TVectorI2();
                        pVisorMundo.GetSize(ref half_res);
                        half_res.x >>= 1;
                        half_res.y >>= 1;
                        pVisorMundo.VisorAMundo(ref tCentroRotacion, half_res, 0);
                    }
                    else
                    {
                        TVector2 half_res = new TVector2(Globals.GAME_RESOLUTION_X >> 1, Globals.GAME_RESOLUTION_Y >> 1);
                        pVisorMundo.VisorAMundo(ref tCentroRotacion, half_res, 0);
                    }
                }

                Vector3 vWorldPos = new Vector3(
                    tCentroRotacion.x, 
                    tCentroRotacion.z,   // z is height in our engine
                    tCentroRotacion.y    // y is depth in our engine
                );

                vWorldPos *= m_worldScale;

                vWorldPos = World.Instance().transform.TransformPoint(vWorldPos);

                if(smoothCamera && Globals.g_pGestorAplicacion.GetTipoModoActivo () == CGestorAplicacion.TModo.MODO_BRIEFING)
                {
                    if (m_lastScenario != newScenario)
                    {
                        m_lastPos = vWorldPos;
                    }
                    vWorldPos = Vector3.Lerp(m_lastPos, vWorldPos, Time.deltaTime * 3.0f);
                }

                m_lastPos = vWorldPos;
                m_lastScenario = newScenario;
                MapCamera.Instance ().SetOrthoSize (size, !smoothCamera || Globals.g_pGestorAplicacion.GetTipoModoActivo () != CGestorAplicacion.TModo.MODO_BRIEFING);
                MapCamera.Instance().m_mapPos = vWorldPos;
                MapCamera.Instance().UpdateGamePosition();
            }
        }
    }

    public CVisorMundo GetVisorMundo()
    {
        if(Globals.g_pJuego != null)
        {
            return Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo();;
        }
        return null;
    }

    void LateUpdate()
    {
        if (m_refreshRequired)
        {
            m_refreshRequired = false;
            GameObjectRefreshPositionAndMask();
        }
    }

    private uint m_audioAllocIndex = MAX_AUDIO_CHANNELS;

    void TriggerMouseEvents()
    {
		Vector2 mousePos = Input.mousePosition;
        float xPos = mousePos.x / Screen.width;
        float yPos = mousePos.y / Screen.height;
        yPos = 1.0f - yPos;
        int iXPos = (int)(xPos * Globals.GAME_RESOLUTION_X);
        int iYPos = (int)(yPos * Globals.GAME_RESOLUTION_Y);

        if (iXPos != m_lastXPos || iYPos != m_lastYPos)
        {
            m_lastXPos = iXPos;
            m_lastYPos = iYPos;

            Globals.g_pGestorEventos.EvMouseMove(iXPos, iYPos);
        }

		if (Input.GetMouseButton(0))
		{
			if (!m_leftButtonDown)
			{
				m_leftButtonDown = true;
				m_leftButtonUp = !EventSystem.current.IsPointerOverGameObject();

				if (m_leftButtonUp)
				{
					Globals.g_pGestorEventos.EvLeftClick(iXPos, iYPos);
				}
			}
		}
		else
		{
			if (m_leftButtonDown)
			{
				m_leftButtonDown = false;
				if (m_leftButtonUp)
				{
					Globals.g_pGestorEventos.EvLeftUnClick(iXPos, iYPos);
				}
			}
		}

		if (Input.GetMouseButton(1))
		{
			if (!m_rightButtonDown)
			{
				m_rightButtonDown = true;
				m_rightButtonUp = !EventSystem.current.IsPointerOverGameObject();

				if (m_rightButtonUp)
				{
					Globals.g_pGestorEventos.EvRightClick(iXPos, iYPos);
				}
			}
		}
		else
		{
			if (m_rightButtonDown)
			{
				m_rightButtonDown = false;
				if (m_rightButtonUp)
				{
					Globals.g_pGestorEventos.EvRightUnClick(iXPos, iYPos);
				}
			}
		}
	}

    void TriggerKeyboardEvents()
    {
        //Listen to save keys
        if (MapManager.CanSendInputToGame() && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                QuickSave();
            }
            else if (Input.GetKeyDown(KeyCode.L))
            {
                QuickLoad();
            }
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
#if !UNITY_EDITOR
            try
            {
                SteamFriends.OpenOverlay("community");
            }
            catch
            {
                // do nothing
            }
#endif
        }
    }

    void DebugUpdate()
    {
        // *********************** my debug keys ***********************
        if (Input.GetKeyDown(KeyCode.Home))
        {
            CJuego.EjecutaTecla_SetNextEscenario(0, 0);
        }
        else if (Input.GetKeyDown(KeyCode.End))
        {
            CJuego.EjecutaTecla_SetPrevEscenario(0, 0);
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            GameToUnity.EnableHudExtensionLayer(true);
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            CJuego.EjecutaTecla_PeticionMisionCompleta(0, 0);
        }

        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            for (GameObjectives.Group i = GameObjectives.Group.PRIMARY; i <= GameObjectives.Group.SECRET; i++)
            {
                Debug.Log("OBJECTIVES GROUP " + i);
                if (GameObjectives.GetNumObjectives(i) != 0)
                {
                    Debug.Log(" - name=" + GameObjectives.GetTitle(i) + " count=" + GameObjectives.GetNumObjectives(i));
                    for (int j = 0; j < GameObjectives.GetNumObjectives(i); j++)
                    {
						string dbgStr = "";
						dbgStr += "   - objective " + j + " " + (GameObjectives.IsComplete(i, j) ? "COMPLETE" : "ONGOING") + "\r\n";
						dbgStr += "        description = " + GameObjectives.GetDescription(i, j);
						dbgStr += "        explanationId =" + GameObjectives.GetExplanationId(i, j);
						Debug.Log(dbgStr);
                    }
                }
                else
                {
                    Debug.Log(" - empty");
                }
            }

        }


        // *********************************************************
    }

    GameObject m_assetPrefab;

    AsyncOperationHandle<GameObject> assetHandle;

    void LoadAssets(string aFolder, string aMission)
    {
        GameUIManager.ResetAssetLoadingBar();
        GameCursor.HideCursor(true);

        UnloadAssets();
        UnityToGame.StartLevel();

        
        string path = aFolder + "_" + aMission + ".level";
        Debug.Log("[GAME] Load prefab: " + path);

        assetHandle = Addressables.LoadAssetAsync<GameObject>(path);

        assetHandle.Completed += LoadAssetsComplete;

        StartCoroutine(LoadAssetsProgress(assetHandle));
    }

    private void LoadAssetsComplete(AsyncOperationHandle<GameObject> obj)
    {
        GameCursor.HideCursor(false);

        m_assetPrefab = obj.Result;
        m_assetsAreLoaded = m_assetPrefab != null;

        if(m_assetsAreLoaded)
        {
            AddressableHelper.Allocate(m_assetPrefab.name);
        }

        GameObject profilerInstance = DiagnosticEventCollector.FindOrCreateGlobalInstance().gameObject;
        Destroy(profilerInstance);

    }

    IEnumerator LoadAssetsProgress(AsyncOperationHandle<GameObject> content)
    {
        float startTime = Time.realtimeSinceStartup;
        float minDuration = 40; // This is the minimum time that the bar should move when loading

        while (!content.IsDone)
        {
            float a = content.PercentComplete;

            float duration = (Time.realtimeSinceStartup - startTime);
            float b = Mathf.Min(duration / minDuration, 1.0f);
            GameUIManager.SetAssetLoadingBar(Mathf.Max(a, b));

            yield return null;
        }

        GameUIManager.SetAssetLoadingBar(1.0f);
    }

    void UnloadAssets()
    {
        m_assetsAreLoaded = false;

        if (m_assetPrefab != null)
        {
            Debug.Log("[GAME] Unload assets: "+ m_assetPrefab.name);
            AddressableHelper.Release(m_assetPrefab.name);
            Addressables.Release(m_assetPrefab);
            m_assetPrefab = null;
        }

        FlushFileCache();
        GameObjectives.PurgeInstance();
        ResetGameObjectUpdate();

        UnityToGame.EndLevel();
    }

    public bool AreAssetsLoaded()
    {
        return (s_instance != null) && s_instance.m_assetsAreLoaded;
    }

    public static LevelData GetLevelData()
    {
        if (s_instance != null)
        {
            return s_instance._GetLevelData();
        }
        return null;
    }

    LevelData _GetLevelData()
    {
        if (m_assetPrefab)
        {
            return m_assetPrefab.GetComponent<LevelData>();
        }
        return null;
    }

// <summary>
// Audio handling
// <summary>
    class AudioChannel
    {
        AudioSource m_audioSource   = null;
        float m_volume              = 0.0f;
        VolumeType m_volumeType     = OriginalGame.VolumeType.Unknown;
        uint m_handle               = 0;
        bool m_paused               = false;
        bool m_claimed              = false;
       
        public void Pause(uint anOwner, bool aSetting)
        {
            if (anOwner == m_handle)
            {
                if (aSetting != m_paused)
                {
                    m_paused = aSetting;
                    if (aSetting)
                    {
                        m_audioSource.Pause();
                    }
                    else
                    {
                        m_audioSource.UnPause();
                    }
                }
            }
        }

        public AudioSource GetAudioSource(uint anOwner)
        {
            if (m_handle == anOwner)
            {
                return m_audioSource;
            }
            else
            {
                // Handle has been reallocated
                return null;
            }
        }

        public void ReleaseOwner(uint anOwner)
        {
            if (m_handle == anOwner)
            {
                m_handle = 0;
            }
        }

        public void SetVolume(uint anOwner, float aVolume)
        {
            if (anOwner == m_handle)
            {
                if (aVolume >= 0.0f)
                {
                    m_volume = aVolume;
                }
                ApplyVolume();
            }
        }
        public void Stop(uint aHandle)
        {
            if (aHandle == m_handle)
            {
                m_audioSource.Stop();
                m_handle = 0;
                m_claimed = false;
                m_paused = false;
            }
        }

        public void SetVolumeType(uint aHandle, VolumeType aType)
        {
            if (aHandle == m_handle)
            {
                m_volumeType = aType;
            }
        }

        public bool IsPlayingOrReserved(uint anOwner)
        {
            return (m_handle == anOwner) && (m_audioSource.isPlaying || m_paused || m_claimed);
        }

        public void SetClaimed(uint aHandle, bool aSetting)
        {
          
            if  (aHandle == m_handle)
            {
                m_claimed = aSetting;
            }
        }
        public bool IsPlayingOrReserved()
        {
            return m_audioSource.isPlaying || m_paused || m_claimed;
        }

        public void ApplyVolume()
        {
            float vol = m_volume;
            switch (m_volumeType)
            {
                case OriginalGame.VolumeType.Music:
                    vol *= OriginalGameOptions.MusicVolume;
                    break;
                case OriginalGame.VolumeType.Sfx:
                    vol *= OriginalGameOptions.SfxVolume;
                    break;
                case OriginalGame.VolumeType.AlliedSoldier:
                    vol *= OriginalGameOptions.AlliesVolume;
                    break;
                case OriginalGame.VolumeType.Briefing:
                    vol *= OriginalGameOptions.BriefingVolume;
                    break;
            }
            m_audioSource.volume = vol;
        }

        public void SetAudioSource(AudioSource aSource)
        {
            m_audioSource = aSource;
        }

        public void SetHandle(uint aHandle)
        {
            m_handle = aHandle;
        }

        public uint GetHandle()
        {
            return m_handle;
        }
    }
    
 
    List<AudioChannel> m_audioChannels = null;
   
    void CreateAudioChannels()
    {
        if (m_audioChannels == null)
        {
            m_audioChannels = new List<AudioChannel>();
            for (int i = 0; i < DEFAULT_AUDIO_CHANNELS; i++)
            {
                AudioChannel channel = new AudioChannel();
                channel.SetAudioSource(gameObject.AddComponent<AudioSource>());
                m_audioChannels.Add(channel);
            }
        }
        StopAllAudioChannels();
    }

    public void StopAllAudioChannels()
    {
        foreach (AudioChannel channel in m_audioChannels)
        {
            channel.Stop(channel.GetHandle());
        }
    }

    public void ApplyAllVolumes()
    {
        foreach (AudioChannel channel in m_audioChannels)
        {
            if (channel.IsPlayingOrReserved())
            {
                channel.ApplyVolume();
            }
        }
    }
    
    private uint SetAudioHandle(int aChannelIndex, VolumeType aVolumeType)
    {
        uint newHandle = m_audioAllocIndex;
        m_audioAllocIndex += MAX_AUDIO_CHANNELS;
		if (m_audioAllocIndex >= uint.MaxValue - MAX_AUDIO_CHANNELS)
		{
			m_audioAllocIndex = MAX_AUDIO_CHANNELS;
		}
        newHandle += (uint)aChannelIndex;
        m_audioChannels[aChannelIndex].SetHandle(newHandle);
        m_audioChannels[aChannelIndex].SetClaimed(newHandle, false);
        m_audioChannels[aChannelIndex].SetVolumeType(newHandle, aVolumeType);
        return newHandle;
    }

    private uint SetAudioReserved(int aChannelIndex, VolumeType aVolumeType)
    {
        uint newHandle = SetAudioHandle(aChannelIndex, aVolumeType);
        m_audioChannels[aChannelIndex].SetClaimed(newHandle, true);
        return newHandle;
    }

    private int AllocChannel()
    {
        int channelCount = m_audioChannels.Count;
        for (int channel = 0; channel < channelCount; channel++)
        {
            if (!m_audioChannels[channel].IsPlayingOrReserved())
            {
                return channel;
            }
        }
        if (channelCount < MAX_AUDIO_CHANNELS)
        {
            Debug.LogWarning("Out of audio channels, extending to " + (channelCount+1));
            AudioChannel channel = new AudioChannel();
            channel.SetAudioSource(gameObject.AddComponent<AudioSource>());
            m_audioChannels.Add(channel);
            return channelCount;
        }
        return -1;
    }

    public enum VolumeType { Unknown, Music, Sfx, AlliedSoldier, Briefing }
   
    public static uint AllocAudioHandle(VolumeType aVolumeType)
    {
        int channel = s_instance.AllocChannel();
        if (channel >= 0)
        {
            return s_instance.SetAudioHandle(channel, aVolumeType);
        }
        Debug.LogWarning("Out of audio channels");
        return 0;
    }

    public static uint ReserveAudioHandle(VolumeType aVolumeType)
    {
        int channel = s_instance.AllocChannel();
        if (channel >= 0)
        {
            return s_instance.SetAudioReserved(channel, aVolumeType);
        }
        Debug.LogWarning("Out of audio channels");
        return 0;
    }
    
    public static void ClearReservedAudioHandle(uint aHandle)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                s_instance.m_audioChannels[channel].SetClaimed(aHandle,false);
            }
        }
    }

    public static AudioSource AudioHandleToAudioSource(uint aHandle)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                return s_instance.m_audioChannels[channel].GetAudioSource(aHandle);
            }
        }
        return null;
    }

    public static bool AudioHandleIsPlaying(uint aHandle)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                return s_instance.m_audioChannels[channel].IsPlayingOrReserved(aHandle);
            }
        }
        return false;
    }

    public static void AudioHandleSetVolume(uint aHandle, float aVolume)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                s_instance.m_audioChannels[channel].SetVolume(aHandle, aVolume);
            }
        }
    }

    public static void AudioHandlePause(uint aHandle, bool aSetting)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                s_instance.m_audioChannels[channel].Pause(aHandle, aSetting);
            }
        }
    }

    public static void AudioHandleStop(uint aHandle)
    {
        if (aHandle != 0)
        {
            int channel = (int)(aHandle % MAX_AUDIO_CHANNELS);
            if (channel < s_instance.m_audioChannels.Count)
            {
                s_instance.m_audioChannels[channel].Stop(aHandle);
            }
        }
    }
// <summary>
// Helper functions for other classes
// <summary>
    public static GameObject GetAbiInstancePrefab()
    {
        if (s_instance != null) 
        { 
            return s_instance.m_abiInstancePrefab; 
        }
        return null;
    }

    public static bool AllowPushScroll()
    {
        return ConsoleInteractionHandler.Instance == null || ConsoleCursor.s_cursorShouldMoveScreen;
    }

    static int s_viewInvalidated;

    public static void ViewInvalidated()
    {
        s_viewInvalidated = 4;
    }
    
    public static bool HasViewBeenInvalidated()
    {
        return s_viewInvalidated > 0;
    }

    public float GetClampedZoom(float aZoom)
    {        
        if (!Cinemascope.IsEnabled())
        {
            return math.clamp(aZoom, m_minUserZoom, m_maxUserZoom);
        }
        return aZoom;
    }

    public float GetClampedScale(float aScale)
    {
        if(Cinemascope.IsEnabled())
        {
            float range = (m_maxCutsceneZoom-1.0f) * (1.0f / 3.0f);
            float offset = (1-aScale) * range;
            return 1 - offset;
        }
        return aScale;
    }
    
#pragma warning disable CS0618
    UnityEngine.UI.Text m_debugDisplay = null;
#pragma warning restore CS0618

    void PrintDebugText(string aString)
    {
        if (m_debugDisplay == null)
        {
            GameObject go = GameObject.Find("TestingText");
            if (go != null)
            {
                m_debugDisplay = go.GetComponent<UnityEngine.UI.Text>();
            }
        }
        if (m_debugDisplay != null)
        {
            m_debugDisplay.text = aString;
        }
    }

    public static void DrawGuiRect(Rect rect, Color color)
    {
        GUI.color = color;
        GUI.DrawTexture(rect, Texture2D.whiteTexture);
        GUI.color = Color.white;
    }
    
    public static void DrawGuiBorder(Rect rect, float thickness, Color color)
    {
        DrawGuiRect(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
        DrawGuiRect(new Rect(rect.xMin, rect.yMin, thickness, rect.height), color);
        DrawGuiRect(new Rect(rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
        DrawGuiRect(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
    }

	public static Rect GetScreenRect (Vector2 screenPosition1, Vector2 screenPosition2)
	{
		Vector2 minCorner = Vector2.Min(screenPosition1, screenPosition2);
		Vector2 maxCorner = Vector2.Max(screenPosition1, screenPosition2);
		return Rect.MinMaxRect(minCorner.x, Screen.height - minCorner.y, maxCorner.x, Screen.height - maxCorner.y);
	}

    public static GameDefaultPrefs DefaultPrefs()
    {
        if(s_instance)
        {
            return s_instance.GetComponent<GameDefaultPrefs>();
        }
        return null;
    }

    void DumpMissionInfo(bool outputCsvData)
    {
        // List the Missions
        int i=0;
        for(;;)
        {
            CCampaign.TInfoMision info = Globals.g_pGestorAplicacion.GetCampaign().GetInfoMision(i);
            if (info == null)
            {
                break;
            }

            string sFlags = "( ";
                string sFlagsA = "";
            for(int j=0; j<info.m_pTablaAliados.Length; ++j)
            {
                if (j>0)
                {
                    sFlags += ", ";
                    sFlagsA += ",";
                }
                sFlags += info.m_pTablaAliados[j].GetString();
                sFlagsA += info.m_pTablaAliados[j].GetString();
            }
            sFlags += " )";

            string sScoreFlags = "?";
            switch(info.m_uConceptosPuntua)
            {
                case 0:
                    sScoreFlags = "NONE";
                    break;
                case 227:
                    sScoreFlags = "IGNORE INJURIES";
                    break;
                case 255:
                    sScoreFlags = "ALL";
                    break;
            }

            string sType = "?";
            switch (info.uTipoMision)
            {
                case TTiposMisones.TIPO_MISION_CHICHINABO:
                    sType = "BONUS";
                    break;
                case TTiposMisones.TIPO_MISION_PRINCIPAL:
                    sType = "MAIN";
                    break;
                case TTiposMisones.TIPO_MISION_TUTORIAL:
                    sType = "TUTORIAL";
                    break;
            }

            string sOut = info.m_sTitulo;

            sOut += ",";
            sOut += Globals.g_pGestorStrGlobal.FindString(info.m_hTip);

            sOut += ",";
            sOut += info.m_sDirectorio;

            sOut += ",";
            sOut += info.m_sMision;

            sOut += ",";
            sOut += info.m_sFichProgresoCarga;

            sOut += ",";
            sOut += sScoreFlags;

            sOut += ",";
            sOut += sType;

            sOut += ",";
            sOut += info.m_iAliados;

            sOut += ",";
            sOut += sFlagsA;

            if(outputCsvData)
            {
                Logging.Log(sOut);
            }
            else
            {
                Logging.Log(info.m_sTitulo);
                Logging.Log("  - directory       = " + info.m_sDirectorio);
                Logging.Log("  - mission         = " + info.m_sMision);
                Logging.Log("  - allies          = " + info.m_iAliados + " " + sFlags);
                Logging.Log("  - tip             = " + Globals.g_pGestorStrGlobal.FindString(info.m_hTip));
                Logging.Log("  - loading screen  = " + info.m_sFichProgresoCarga);
                Logging.Log("  - score flags     = " + sScoreFlags);
                Logging.Log("  - type            = " + sType);
            }
            ++i;
        }
    }

    void SteamOpen()
    {
#if !UNITY_EDITOR
        if (m_useSteam)
#else
        if (m_useSteamInEditor)
#endif
        {
            uint steamAppId = (CommonPersistent.isPublicBeta) ? m_publicBetaSteamId : m_steamId;
            m_steamRunning = true;
            try
            {
                SteamClient.Init(steamAppId);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Failed to initialised Steam client: " + e.Message);
                m_steamRunning = false;
                Application.OpenURL(string.Format("steam://run/{0}", steamAppId));
                Application.Quit();
            }
        }
    }

    void SteamClose()
    {
        if (m_steamRunning)
        {
            SteamClient.Shutdown();
        }
    }

    void SteamUpdate()
    {
        if (m_steamRunning)
        {
            SteamClient.RunCallbacks();
        }
    }

    public bool TriggerAchievement(string aName, bool bSimulatedError = false)
    {
        Debug.Log("TriggerAchievement --> " + aName);

        bool bReturn = false;
        
        if (m_steamRunning)
        {
            int iCounter = 0;
            foreach (Steamworks.Data.Achievement data in SteamUserStats.Achievements)
            {
                if (String.Compare(aName, data.Identifier, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (!data.State)
                    {
                        data.Trigger();
                        SteamUserStats.StoreStats();
                        bReturn = true;
                        Debug.Log("TriggerAchievement --> " + aName + ": Unlocked successfully!!!");
                    }
                    else
                    {
                        Debug.Log("TriggerAchievement --> " + aName + ": ALREADY UNLOCKED!!!");
                    }
                }
                if(data.State)
                {
                    ++iCounter;
                }
            }
            
            if(aName != "ALL_LEVELS" && iCounter >= 21)    //# 21 = N achievements - 1
            {
                TriggerAchievement("ALL_LEVELS", bSimulatedError);
            }
        }
        else
        {
            Debug.LogWarning("TriggerAchievement --> Steam not running!!!!!!!!!!!");
        }
        return bReturn;
    }

    bool m_steamRunning = false;

    Dictionary<string, ByteBuffer> m_fileCache = null;

    public static ByteBuffer CacheFile(string aFilename)
    {
        if (s_instance != null)
        {
            return s_instance._CacheFile(aFilename);
        }
        return null;
    }

    void FlushFileCache()
    {
        m_fileCache = new Dictionary<string, ByteBuffer>();    
    }

    ByteBuffer _CacheFile(string aFilename)
    {
        ByteBuffer cache;
        if (!m_fileCache.TryGetValue(aFilename, out cache))
        {
           cache = CSistemaFicheros.CargaFicheroAscii(aFilename, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
           m_fileCache[aFilename] = cache;
        }
        return cache;
    }

    public string getDefaultLanguage()
    {
        if (m_steamRunning)
        {
            return SteamApps.GameLanguage;
        }
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French: return "french";
            case SystemLanguage.German: return "german";
            case SystemLanguage.Italian: return "italian";
            case SystemLanguage.Spanish: return "spanish";
            case SystemLanguage.Russian: return "russian";
            case SystemLanguage.Korean: return "koreana";
            case SystemLanguage.Japanese: return "japanese";
            case SystemLanguage.Polish: return "polish";
            case SystemLanguage.ChineseSimplified: return "schinese";
            case SystemLanguage.ChineseTraditional: return "tchinese";
        }
        return "english";
    }

    public static string getCurrentLanguage()
    {
        return s_currentSetLanguage;
    }

    public static void SetLanguage(string aLanguage)
    {
        string unityLanguageCode = "";
        string subtitleDirectory = "";
        string extraLanguageCode = "";
        switch (aLanguage)
        {
            case "english":
                unityLanguageCode = "en";
                break;
            case "french":
                unityLanguageCode = "fr";
                subtitleDirectory = "FR\\";
                break;
            case "italian":
                unityLanguageCode = "it";
                subtitleDirectory = "IT\\";
                break;
            case "german":
                unityLanguageCode = "de";
                subtitleDirectory = "DE\\";
                break;
            case "spanish":
            case "latam":
                unityLanguageCode = "es";
                subtitleDirectory = "ES\\";
                break;
            case "japanese":
                unityLanguageCode = "ja";
                subtitleDirectory = "JP\\";
                break;
            case "koreana":
                unityLanguageCode = "ko";
                subtitleDirectory = "KO\\";
                break;
            case "schinese":
                unityLanguageCode = "zh-CN";
                subtitleDirectory = "ZH\\";
                extraLanguageCode = "zh";
                break;
            case "schinese_ENGLISH":
                unityLanguageCode = "zh-CN";
                break;
            case "tchinese":
                unityLanguageCode = "zh-TW";
                subtitleDirectory = "ZH\\";
                extraLanguageCode = "zh";
                break;
            case "polish":
                unityLanguageCode = "pl";
                break;
            case "russian":
                unityLanguageCode = "ru";
                break;
        }

        s_currentSetLanguage = aLanguage;

        //ADD THE LANGUAGE CODE
        if (string.IsNullOrEmpty(extraLanguageCode))
        {
            extraLanguageCode = unityLanguageCode;
        }

        // Unity default language code
        if (!string.IsNullOrEmpty(unityLanguageCode))
        {
            LocalizationManager.CurrentLanguageCode = unityLanguageCode;
        }
        CGestorStream.SetOverrideFolder(subtitleDirectory);
        GameVideoPlayer.SetLanguageCode(extraLanguageCode);
    }

    public static bool IsLanguageSupported(string aLanguage)
    {
        switch (aLanguage)
        {
            case "english":
            case "french":
            case "german":
            case "spanish":
            case "latam":
            case "italian":
            case "japanese":
            case "koreana":
            case "schinese":
            case "schinese_ENGLISH":
            case "russian":
            case "tchinese":
            case "polish":
                return true;
        }
        return false;
    }

    bool m_easyPeasy = false;

    public static bool allowEasyPeasy
    {
        get
        {
            return s_instance.m_easyPeasy;
        }
    }

    public void ProcessCommandLine()
    {
        string[] args = Environment.GetCommandLineArgs();

        for (int i = 0; i < args.Length; ++i)
        {
            if (args[i].StartsWith("-"))
            {
                if (args[i].EndsWith("easy-peasy-please"))
                {
                    m_easyPeasy = true;
                }
            }
        }
    }
    
    bool m_changeResolution                 = false;
    
    public void RequestResolutionChange()
    {
        m_changeResolution = true;
    }

    void DoResolutionChange()
    {
        if (MapManager.CanSendInputToGame() == false) { return; }
        m_changeResolution = false;
        if (Globals.g_pGestorAplicacion != null)
        {
            MapManager.Instance().DoResolutionChange();
            Globals.g_pGestorAplicacion.NotificaCambioModoVideo(new GE_TVideoMode((uint)Globals.GAME_RESOLUTION_X, (uint)Globals.GAME_RESOLUTION_Y, 16, false));
        }
    }

    void SetPlayTime()
    {
        if (PlayerPrefs.HasKey("WelcomeReviewClosed") && PlayerPrefs.GetInt("WelcomeReviewClosed") == 1)
        {
            if (PlayerPrefs.HasKey("WelcomeMessagePlayTime"))
            {
                int playerAccumTime = PlayerPrefs.GetInt("WelcomeMessagePlayTime");

                if (playerAccumTime < WelcomeHandler.secondsToShowDialog)
                {
                    playerAccumTime += (int)Time.time;
                    PlayerPrefs.SetInt("WelcomeMessagePlayTime", playerAccumTime);
                    Debug.Log("Set Playtime to: " + playerAccumTime);
                }    
            }
        }
    }

    void OnApplicationQuit()
    {
        SetPlayTime();
        SteamClose();
        Globals.g_pSistemaFicheros.Close();
    }

// ************************************************************
// *** Refactor: Specific methods used for game object update
// ************************************************************
    List<SpriteInstance> m_spriteList;
    List<AbiInstance> m_abiList;
    bool m_spriteListDirty;
    SpriteInstance[] m_spriteArray;
    bool m_abiListDirty;
    AbiInstance[] m_abiArray;
    bool m_gameObjectsRefreshed;

    void ResetGameObjectUpdate()
    {
        m_spriteList = new List<SpriteInstance>();
        m_abiList = new List<AbiInstance>();

        m_spriteArray = new SpriteInstance[0];
        m_abiArray = new AbiInstance[0];
    }

    public void GameObjectUpdate()
    {
        if(!isLoadingMissionUpdate() && !PipRenderTarget.isLocked)
        {
            if (m_spriteListDirty)
            {
                m_spriteListDirty = false;
                m_spriteArray = m_spriteList.ToArray();
            }

            if (m_abiListDirty)
            {
                m_abiListDirty = false;
                m_abiArray = m_abiList.ToArray();
            }

            int sprCount = m_spriteArray.Length;
            int abiCount = m_abiArray.Length;

            if (Globals.g_pJuego == null || Globals.g_pJuego.GetGestorVentanasVisor() == null)
            {
                for (int i = 0; i < sprCount; i++)
                {
                    m_spriteList[i].UpdateGameObject_NoGame();
                }

                for (int i = 0; i < abiCount; i++)
                {
                    m_abiArray[i].UpdateGameObject_NoGame();
                }
            }
            else
            {
                for (int i = 0; i < sprCount; i++)
                {
                    m_spriteList[i].UpdateGameObject();
                }

                for (int i = 0; i < abiCount; i++)
                {
                    m_abiArray[i].UpdateGameObject();
                }
            }

            if (!m_gameObjectsRefreshed && s_mainLoopUpdateIndex == 4)  // HACK: Dear god this is pure evil !!
            {
                Transform worldTransform = World.Instance().transform;
                int childCount = worldTransform.childCount;
                for(int i=0; i < childCount; ++i)
                {

                    AbiInstance abiInstance       = worldTransform.GetChild(i).GetComponent<AbiInstance>();
                    if(abiInstance!=null && abiInstance.GetModelRender()!=null && abiInstance.GetModelRender().m_anim3D != null)
                    {
                        abiInstance.GetModelRender().m_anim3D.RefreshAnim(0.1f);
                    }
                }
            }
        }
    }

    public void GameObjectRefreshPositionAndMask()
    {
        int abiCount = m_abiArray.Length;
        for(int i=0; i<abiCount; ++i)
        {
            m_abiArray[i].RefreshPositionAndMask();
        }
    }


    public void AddGameObjectUpdate(SpriteInstance anInstance)
    {
        if (!m_spriteList.Contains(anInstance))
        {
            m_spriteListDirty = true;
            m_spriteList.Add(anInstance);
        }
    }

    public void RemoveGameObjectUpdate(SpriteInstance anInstance)
    {
        if (m_spriteList.Contains(anInstance))
        {
            m_spriteListDirty = true;
            m_spriteList.Remove(anInstance);
        }
    }
    public void AddGameObjectUpdate(AbiInstance anInstance)
    {
        if (!m_abiList.Contains(anInstance))
        {
            m_abiListDirty = true;
            m_abiList.Add(anInstance);
        }
    }

    public void RemoveGameObjectUpdate(AbiInstance anInstance)
    {
        if (m_abiList.Contains(anInstance))
        {
            m_abiListDirty = true;
            m_abiList.Remove(anInstance);
        }
    }

    public static int s_visibleScenario;
    public static bool s_visiblePip;
    
    public static void UpdateVisibility(int aViewScenario)
    {
        s_visibleScenario = aViewScenario;
        
        if (Globals.g_pMundo.GetGestorEscenarios().GetCantEscenarios() != OriginalGame.s_viewScenarioEnabled.Length || GameToUnity.IsPlayingVideo())
        {
            OriginalGame.ResetVisibilty();
            if(GameToUnity.IsPlayingVideo())
            {
                return;
            }
        }
        
        CDescEscenario pDescEscenario       = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(aViewScenario);
        OriginalGame.s_viewScenarioEnabled[aViewScenario]    = s_mainLoopUpdateIndex;
        OriginalGame.s_scenario3D[aViewScenario]             = pDescEscenario.Is3D();

        CEscenarioMundoVisual emv                   = pDescEscenario.GetEmv();        
        if(emv.GetNumEscenariosAdicionales() != 0)
        {
            TAngulo iGiroCamara = TAngulo.c_ZeroAng;
            int viewIndex       = MapManager.Instance().GetActiveViewIndex();
            switch (viewIndex)
            {
                case 1: // South
                    iGiroCamara = TAngulo.c_90_Ang;
                    break;
                case 2: // West
                    iGiroCamara = TAngulo.c_180_Ang;
                    break;
                case 3: // North
                    iGiroCamara = TAngulo.c_270_Ang;
                    break;
            }

            LinkedListNode<CEscenarioMundoVisual.TNodoEscenarioAdicional> node = emv.GetListaEscenariosAdicionales().realList.First;
            while (node != null)
            {
                CEscenarioMundoVisual.TNodoEscenarioAdicional info    = node.Value;

                if (info.pInfo.SeDebePintarEscenarioEnEsteGiro(iGiroCamara))
                {
                    int iAdditionalScenario                  = (int)info.pEMV.GetEscenario();
               
                    if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(iAdditionalScenario) != null)
                    {
                        OriginalGame.s_viewScenarioEnabled[iAdditionalScenario]  = s_mainLoopUpdateIndex;
                        OriginalGame.s_scenario3D[iAdditionalScenario]           = OriginalGame.s_scenario3D[aViewScenario];
						OriginalGame.s_scenarioOwner[iAdditionalScenario] = aViewScenario;
                    }
                }
                node = node.Next;
            }
        }

        if (!PipRenderTarget.isLocked && PipManager.isEnabled)
        {
            int iPipScenario = PipManager.GetScenario();
            if (iPipScenario >= 0)
            {
                OriginalGame.s_pipScenarioEnabled[iPipScenario] = s_mainLoopUpdateIndex;
            }
            if (iPipScenario >= 0 && OriginalGame.s_scenarioOwner[iPipScenario] == OriginalGame.s_visibleScenario)
            {
                OriginalGame.s_pipScenarioEnabled[OriginalGame.s_visibleScenario] = s_mainLoopUpdateIndex;
            }
        }
    }

    public static void ResetVisibilty()
    {
        // Hack
        int scenarioCount = Globals.g_pMundo.GetGestorEscenarios().GetCantEscenarios();
        if (scenarioCount != OriginalGame.s_viewScenarioEnabled.Length)
        {
            OriginalGame.s_viewScenarioEnabled      = new uint[scenarioCount];
            OriginalGame.s_pipScenarioEnabled       = new uint[scenarioCount];
            OriginalGame.s_scenario3D               = new bool[scenarioCount];
            OriginalGame.s_scenarioOwner            = new int[scenarioCount];

            for(int i = 0; i<scenarioCount; ++i)
            {
                OriginalGame.s_scenario3D[i] = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(i).Is3D();
                OriginalGame.s_scenarioOwner[i] = -1;
            }
        }
        uint mainLoopUpdateIndex = s_mainLoopUpdateIndex -1;
        for (int i = 0; i < scenarioCount; i++)
        {
            OriginalGame.s_viewScenarioEnabled[i]   = s_pipScenarioEnabled[i] = mainLoopUpdateIndex;
        }
      
    }

	public static bool IsScenarioVisible(int aTestScenario)
	{
        return OriginalGame.s_viewScenarioEnabled[aTestScenario] == s_mainLoopUpdateIndex;
	}

    public static bool IsPipEnabled(int aTestScenario)
    {
        return OriginalGame.s_pipScenarioEnabled[aTestScenario] == s_mainLoopUpdateIndex;
    }

    public static bool IsScenario3D(int aTestScenario)
    {
        if (aTestScenario >= OriginalGame.s_scenario3D.Length)
        {
            return Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(aTestScenario).Is3D();
        }
        return OriginalGame.s_scenario3D[aTestScenario];
    }

    public static bool IsScenarioVisibleSafe(int aTestScenario)
    {
        if (aTestScenario < 0 || aTestScenario >= OriginalGame.s_viewScenarioEnabled.Length)
        {
            return false;
        }
        return OriginalGame.s_viewScenarioEnabled[aTestScenario] == s_mainLoopUpdateIndex;
    }

    public static bool IsPipEnabledSafe(int aTestScenario)
    {
        if (aTestScenario < 0 || aTestScenario >= OriginalGame.s_pipScenarioEnabled.Length)
        {
            return false;
        }
        return OriginalGame.s_pipScenarioEnabled[aTestScenario] == s_mainLoopUpdateIndex;
    }
    
    public static void PauseGameUpdate(bool aSetting)
    {
        if (s_instance)
        {
            s_instance.MainLoop_Update2();
            s_instance.m_pauseGameUpdate = aSetting;
            s_instance.MainLoop_SyncCamera();
            s_instance.MainLoop_SyncCamera();
            ViewInvalidated();
            s_instance.MainLoop();
            s_instance.MainLoop_Update2();
        }
    }

	bool m_inBriefing;
    float m_userMusicVol;
    float m_userSfxVol;

    void AudioInBriefing()
    {
        if(Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_BRIEFING)
        {
            if(!m_inBriefing)
            {
                m_inBriefing = true;
                m_userMusicVol = OriginalGameOptions.MusicVolume;
                m_userSfxVol = OriginalGameOptions.SfxVolume;

                OriginalGameOptions.MusicVolume = 0.1f;
                OriginalGameOptions.SfxVolume = 0.1f;
            }
        }
        else
        {
            if(m_inBriefing)
            {
                m_inBriefing = false;
                OriginalGameOptions.MusicVolume = m_userMusicVol;
                OriginalGameOptions.SfxVolume = m_userSfxVol;
            }
        }
    }

    bool m_reloadUserSettingsFlag;
    public static void ReloadUserSettings()
    {
        s_instance.m_reloadUserSettingsFlag = true;
    }

    

    void _ReloadUserSettings()
    {
        m_reloadUserSettingsFlag = false;
        

        UnitySaveData.SetSaveSlotsDirty();

        string sFolder = Globals.g_pGlobalInfo.GetDirectorio();
        string sMission = Globals.g_pGlobalInfo.GetMision();

        Globals.g_pPreferencias   = new CPreferencias();
        Globals.g_pPerfiles       = new CPerfiles();
        Globals.g_pGlobalInfo     = new CGlobalInfo();

        Globals.g_pPreferencias.InitFromFile();
        Globals.g_pPerfiles.Init();
        Globals.g_pGlobalInfo.Init();
        Globals.g_pGlobalInfo.SetUserId(0);

        OriginalGameOptions.ApplyUnityOptions();
        OriginalGame.SetLanguage(OriginalGameOptions.TextLanguage);

        FEManager.ApplyVolume();
        PauseManager.ApplyVolume();

        PauseGameUpdate(false);
        Globals.g_pGlobalInfo.SetMision(sFolder, sMission);
        Debug.Log("[GAME] Restart user --> goto main menu");
        FEManager.GotoMainMenu(false);
    }

    public static bool limitZoomIn = false;
}
