/*
 * Shows and hides a controller help panel that pauses the game while it is open. Awake registers
 * the instance, loads the button sprites at scale 2.0 and applies them to every text under the
 * panel. Start decides whether the current map is TU01. Update closes the panel on a Select
 * release or a pending pause. It opens the panel on a Select release, or once by itself in TU01.
 * It then copies the open state into ConsoleInteractionHandler.helpScreenMode. Opening switches
 * the application to pause mode, and closing switches it back to game mode.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class HUD_Help : MonoBehaviour
{
    public GameObject m_helpPenel;
    public bool       m_activeState;
    public static TMP_SpriteAsset s_spriteAsset;


    private bool  m_isTut01;
    /// <summary>
    /// Static, so the automatic display happens at most once per run, even when the HUD is created
    /// again.
    /// </summary>
    private static bool s_hasAutoDisplayed;
    private float m_autoTriggerTime;

    static public bool isActive
    {
        // False when no instance is registered.
        get { return s_instance && s_instance.m_activeState; }
    }

    public TMP_Text         m_stanceAndDrivingTextObject;
    public GameObject       m_bottomRightPanel;
    public GameObject       m_stanceObject;
    public GameObject       m_stanceDot;
    public GameObject       m_stanceLine;
    static HUD_Help         s_instance;

    bool sceneLoaded;
    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("[HUD_Help] --> scene loaded --> " + scene.name);
        sceneLoaded = true;
    }

    void Awake()
    {
        sceneLoaded = false;
        s_spriteAsset = FontResources.getFontSpriteAsset("2.0");
        s_instance = this;

        foreach (TMPro.TextMeshProUGUI textComponent in m_helpPenel.transform.GetComponentsInChildren<TextMeshProUGUI>())
        {
            textComponent.spriteAsset = s_spriteAsset;
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        // The scene event is static, so without this it would keep calling the destroyed
        // component.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        s_spriteAsset = null;

        // Only clears the reference if it is still this object, so a newer instance is not unset.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    void Start()
    {
        // Without a controller in use and connected, m_isTut01 stays false and the automatic
        // display never fires.
        if( !InputManager.ControllerInUse || !InputManager.isControllerConnected() ) // no controller => no help screen.
        {
            m_isTut01 = false;
            return;
        }

        if ( MapData.Instance().GetMapIndex() != -1 )
        {
            m_isTut01 = MapData.Instance().GetMapName() == "TU01";
        }
        else
        {
            m_isTut01 = false;
        }

        m_autoTriggerTime = 0.0f;
    }

    void Update()
    {
        // --- Disable activity on no controller.
        if ( !InputManager.ControllerInUse )
        {
            // If the panel was open when the controller stopped being used, game mode is restored
            // so play does not stay paused.
            if ( m_activeState )
            {
                Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
            }
            m_activeState = false;
            m_helpPenel.SetActive(m_activeState);
            return;
        }     

        // Nothing changes during loads, including helpScreenMode.
        if (OriginalGame.IsLoading() || OriginalGame.isLoadingMissionUpdate())
            return;
        
        bool lEventTrigger = InputManager.GetButtonUp(InputManager.InputAction.Select);

        // --- Hide
        if ( m_activeState )
        {
            // Returning after closing keeps the same Select release from reopening the panel in
            // this frame.
            if ( lEventTrigger || InputManager.willPauseGame )
            {
                Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);

                m_activeState = false;
                m_helpPenel.SetActive(m_activeState);
                return;
            }
        }

        // Opening needs game mode and no other console overlay. While the panel is open the mode
        // is pause, so Update leaves here until it is closed.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO ||
        GameUIManager.FetchBonusBookScreen().IsBonusBookOpen() || // bonus book search screen shouldn't be opening the help screen on top.
        ConsoleCamera.isActive ||
        ConsoleInteractionHandler.Instance == null ||
        ConsoleInteractionHandler.Instance.loadSaveMode ||
        ConsoleInteractionHandler.Instance.viewconeMode ||
        ConsoleInteractionHandler.Instance.parachuteMode
        )
        {
            return;
        }
        
        bool lTriggerHelpDisplay = lEventTrigger;

        if ( !lTriggerHelpDisplay && m_isTut01 && !s_hasAutoDisplayed )
        {
            m_autoTriggerTime += Time.deltaTime;
            // At 60 fps the timer passes 0.8 s after about 49 frames.
            if ( m_autoTriggerTime > 0.8f )
            {
                lTriggerHelpDisplay = true;
                s_hasAutoDisplayed = true;
            }
        }

        // --- Actual display
        if ( lTriggerHelpDisplay )
        {
            Globals.g_pGestorAplicacion.SetModo( CGestorAplicacion.TModo.MODO_PAUSA );
            m_activeState = true;
            m_helpPenel.SetActive(m_activeState);

            // Refreshes which extra HUD parts show, each time the panel opens.
            ToggleCertainBitsOnAndOff();
            if (MiniMap.Instance.isMiniMapOpen())
            {
                MiniMap.Instance.OpenMiniMap();// bug fix to stop minimap being over the help text
            }
        }


        // --- Inform our new loading system to wait
        if ( ConsoleInteractionHandler.Instance != null )
        {
            ConsoleInteractionHandler.Instance.helpScreenMode = m_activeState;
        }
        
    }

    private void ToggleCertainBitsOnAndOff()
    {
        bool lBottomPanel = ConsoleInteractionHandler.Instance.drivingPanelActive();
        bool lBottomPanel2 = ConsoleInteractionHandler.Instance.bottomPanelHidden();
        
        // The bottom-right and stance elements hide when the driving panel is active or the bottom
        // panel is hidden. Otherwise the text shows the dive/surface prompt while swimming and the
        // stance prompt at other times.
        bool lHide = lBottomPanel || lBottomPanel2;

        m_bottomRightPanel.SetActive( !lHide );
        m_stanceObject.SetActive( !lHide );
        m_stanceDot.SetActive( !lHide );
        m_stanceLine.SetActive( !lHide );

        if (!lHide)
        {
            if (ConsoleInteractionHandler.Instance.swimmingPanelActive())
            {
                m_stanceAndDrivingTextObject.text = LocalizationManager.GetTranslation("Additionals/HELP_SCREEN_DIVE_SURFACE");
            }
            else
            {
                m_stanceAndDrivingTextObject.text = LocalizationManager.GetTranslation("Additionals/HELP_SCREEN_STANCE");
            }
        }
        
    }  
}
