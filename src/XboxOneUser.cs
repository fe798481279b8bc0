/*
 * Manages the Xbox One user overlay that sits on the front end, the pause menu or the end-of-game
 * screen. Each frame Update advances a state timer, resolves which UI the overlay belongs to, and
 * runs the current state: the idle state fades the press-to-continue overlay out, and waiting for
 * a controller fades it in. SetState undoes the old state before setting up the new one, swapping
 * blur and canvas render mode around the controller wait. On leaving that wait it asks
 * SetUiMenuState to bring the host menus back. SetFlags toggles the logo and profile widgets from
 * a bit mask.
 */
using UnityEngine;
using UnityEngine.UI;

//
// XBOX ONE ONLY - This script deals with the UI user interactions.
// 
// The process here checks the states of the controller and user association.
//
// UI TYPE - There are three types of UI that the user associated UI appears on.  Frontend, Pause and End-Of-Game UIs.
// 
public class XboxOneUser : MonoBehaviour
{
    /// <summary>
    /// Which game UI this overlay sits on. WhereAmI turns UNKNOWN into Frontend or PauseMenu, so
    /// EndOfGame only takes effect when it is set in the inspector.
    /// </summary>
    public enum UiType
    {
        UNKNOWN = 0,
        Frontend = 1,
        PauseMenu = 2,
        EndOfGame = 3,
    }

    /// <summary>
    /// The requested visibility of the host menus. NOWT means no request, and it is also the
    /// starting value.
    /// </summary>
    public enum MenuState
    {
        NOWT = 0,
        Hide = 1,
        Show = 2,
    }

    public Canvas myCanvas;
    public GameObject blurGo;
    /// <summary>
    /// Records whether blur was on when WaitForController was entered, so that leaving the state
    /// restores it as it was rather than forcing it on.
    /// </summary>
    bool blurWasActive = false;

    Canvas GetMyCanvas()
    {
        return myCanvas;
    }

    /// <summary>
    /// Bit flags combined with | and passed to SetFlags; Start sets all four, which gives 1|2|4|8 =
    /// 15.
    /// </summary>
    public const int FLAG_ENABLE_LOGO = 1;
    public const int FLAG_ENABLE_PROFILE_DISPLAY = 2;
    public const int FLAG_ENABLE_PROFILE_CHANGE = 4;
    public const int FLAG_ENABLE_WAIT_FOR_CONTROLLER = 8;

    // Local components
    [Header("User components")]
    public Text m_userNameLabel = null;
    public Image m_userBadgeLogo = null;
    public Image m_changeProfileButton = null;
    public GameObject m_userProfileName = null;
    public GameObject m_userProfileButton = null;

    // Controller components
    [Header("Controller components")]
    public CanvasGroup m_pressToContinueOverlay = null;
    public CanvasGroup m_controllerDisconnected = null;

    // Cached game ui references
    [Header("Ui Type")]
    public UiType m_uiType = UiType.UNKNOWN;
    /// <summary>
    /// Used only for UiType.EndOfGame, where this object is shown or hidden in place of calling a
    /// menu manager.
    /// </summary>
    public GameObject m_uiEndScreenParent = null;

    void Start()
    {
        // Clearing the debug switch makes HaveController report a controller.
        m_controllerDisconnectedDebug = false;
        m_state = State.Nowt;
        // m_flags starts at 0, so this call always differs from the current value and applies
        // every widget toggle.
        SetFlags(FLAG_ENABLE_PROFILE_CHANGE | FLAG_ENABLE_PROFILE_DISPLAY | FLAG_ENABLE_LOGO | FLAG_ENABLE_WAIT_FOR_CONTROLLER);
        SetUserName("");

        if (m_changeProfileButton)
        {
            // The change-profile image shows whatever sprite InputManager holds for the Y button.
            m_changeProfileButton.sprite = InputManager.Instance().GetButtonSprite(InputManager.InputAction.ButtonY);
        }
    }

    void Update()
    {
        // Counts seconds spent in the current state; SetState resets it to zero.
        m_stateTime += Time.deltaTime;
        // Runs before the state dispatch, so m_uiType is resolved before any state code can reach
        // SetUiMenuState.
        WhereAmI();
        switch (m_state)
        {
            case State.WaitForController:
            {
                UpdateStateWaitForController();
                break;
            }
            case State.WaitForUser:
            {
                UpdateStateWaitForUser();
                break;
            }
            default:
            {
                // Nowt, and any state without its own case, fades the overlay out here.
                UpdateStateNowt();
                break;
            }
        }
    }

    /// <summary>
    /// Works in two phases: it first undoes what the old state set up, then sets up the new state.
    /// Any menu request that comes from leaving WaitForController is applied last, after the new
    /// state is in place. Calling it with WaitForController while already in that state restores
    /// blur and then saves it again.
    /// </summary>
    void SetState(State aNewState)
    {
        Debug.Log("XBOXUSER: SetState " + aNewState);

        MenuState menuState = MenuState.NOWT;
        switch (m_state)
        {
            case State.WaitForController:
            {
                if (blurGo != null)
                {
                    Debug.Log("[CANVAS] restore Blur");
                    blurGo.SetActive(blurWasActive);
                }
                if (GetMyCanvas() != null)
                {
                    Debug.Log("[CANVAS] restore sorting order to screen space");
                    GetMyCanvas().renderMode = RenderMode.ScreenSpaceCamera;
                }                
                m_pressToContinueOverlay.gameObject.SetActive(false);
                menuState = MenuState.Show;
                break;
            }
        }
        m_state = aNewState;
        m_stateTime = 0.0f;

        // Runs on every state change, between the teardown and the setup phases.
        InputManager.IgnoreAllButtonsUntilReleased();

        switch (m_state)
        {
            case State.WaitForController:
            {                
                if (blurGo != null)
                {
                    Debug.Log("[CANVAS] disable Blur");
                    // The current blur setting is saved before blur is disabled, so the exit
                    // branch above can put it back.
                    blurWasActive = blurGo.activeSelf;
                    blurGo.SetActive(false);
                }
                if (GetMyCanvas() != null)
                {
                    Debug.Log("[CANVAS] set render mode to Overlay");
                    // Screen Space Overlay draws the canvas over everything the cameras render,
                    // which keeps the prompt on top while waiting.
                    GetMyCanvas().renderMode = RenderMode.ScreenSpaceOverlay;
                }
                if (m_controllerDisconnected != null)
                {
                    // The disconnected panel is made invisible while the press-to-continue overlay
                    // is up.
                    m_controllerDisconnected.alpha = 0.0f;
                }
                m_pressToContinueOverlay.gameObject.SetActive(true);
                break;
            }
        }

        if (menuState != MenuState.NOWT)
        {
            SetUiMenuState(menuState);
        }
    }

    void UpdateStateNowt()
    {
        if (m_pressToContinueOverlay.alpha > 0.0f)
        {
            // Fades at 3 alpha per second, so a fully visible overlay is gone in about a third of
            // a second; Mathf.Max stops it below zero.
            m_pressToContinueOverlay.alpha = Mathf.Max(m_pressToContinueOverlay.alpha - Time.deltaTime * 3, 0.0f);
        }
    }

    /// <summary>
    /// In the front end (when an FEManager instance exists) this returns to the main menu; anywhere
    /// else it quits the game.
    /// </summary>
    void UserHasChanged()
    {
        if (FEManager.Instance() != null)
        {
            Debug.Log("[UserHasChanged] --> Goto mainmenu");
            FEManager.GotoMainMenu(true);
        }
        else
        {
            Debug.Log("[UserHasChanged] --> Quit game");
            OriginalGame.QuitGame();
        }
    }

    void UpdateStateWaitForController()
    {
        if (m_pressToContinueOverlay.alpha < 1.0f)
        {
            // Mirrors the idle fade: alpha rises at 3 per second and Mathf.Min caps it at 1.
            m_pressToContinueOverlay.alpha = Mathf.Min(m_pressToContinueOverlay.alpha + Time.deltaTime * 3, 1.0f);
        }
    }

    bool HaveController()
    {
        // Reports no controller only in a development build with the debug switch set; in every
        // other case it returns true.
        return (Debug.isDebugBuild && m_controllerDisconnectedDebug) ? false : true;
    }

    void UpdateStateWaitForUser()
    {
    }

    void SetUserName(string aUserName)
    {
        // m_currentUserName starts as null, so even the empty name passed from Start gets through
        // once; repeats of the same name are skipped, log line included.
        if (m_currentUserName == null || aUserName != m_currentUserName)
        {
            Debug.Log("Set current username to " + aUserName + " - Previous: " + m_currentUserName);
            m_currentUserName = aUserName;
            if (m_userNameLabel != null)
                m_userNameLabel.text = m_currentUserName;
        }
    }

    void SetFlags(int someFlags)
    {
        // Does nothing when the flags are unchanged, so the per-frame WhereAmI call costs little.
        if (m_flags != someFlags)
        {
            Debug.Log("XBOXUSER Flags set to --> " + someFlags);

            m_flags = someFlags;

            if (m_userBadgeLogo)
                m_userBadgeLogo.enabled = (m_flags & FLAG_ENABLE_LOGO) != 0;

            if (m_userProfileName)
                m_userProfileName.SetActive((m_flags & FLAG_ENABLE_PROFILE_DISPLAY) != 0);

            // FLAG_ENABLE_PROFILE_CHANGE drives both the profile button object and the
            // change-profile image's object.
            if (m_userProfileButton)
                m_userProfileButton.SetActive((m_flags & FLAG_ENABLE_PROFILE_CHANGE) != 0);

            if (m_changeProfileButton != null)
                m_changeProfileButton.gameObject.SetActive((m_flags & FLAG_ENABLE_PROFILE_CHANGE) != 0);
        }
    }

    void WhereAmI()
    {
        // Passing the current flags back in is a no-op in SetFlags; the actual work here is the
        // one-time UiType guess.
        int curFlags = m_flags;
        if (m_uiType == UiType.UNKNOWN)
        {
            // When there is no FEManager instance, the overlay is treated as belonging to the
            // in-game pause menu.
            m_uiType = (FEManager.Instance() != null) ? UiType.Frontend : UiType.PauseMenu;
        }        
        SetFlags(curFlags);
    }

    void SetUiMenuState(MenuState aMenuState)
    {
        // A repeated request for the same state returns early, so the menus are disabled and
        // navigation starts only once per change.
        if (aMenuState == m_menuCurrentState)
            return;

        m_menuCurrentState = aMenuState;

        string menusString = "XBOXUSER: HideMenus(" + aMenuState + ")";
        // The log line is written only when its text differs from the previous one.
        if (menusString != m_lastMenusString)
        {
            m_lastMenusString = menusString;
            Debug.Log(menusString);
        }

        switch (m_uiType)
        {                        
            case UiType.Frontend:
                {
                    Debug.Log("[XBOXONEUSER] --> UiType.Frontend");
                    // In the front end the menus are always disabled first; on Show, the jump to
                    // the main menu waits 0.5 s in the coroutine.
                    FEManager.DisableMenus();
                    if (aMenuState == MenuState.Show)
                    {  
                        Debug.Log("[XBOXONEUSER] --> UiType.Frontend --> start coroutine...");
                         StartCoroutine(GotoMainMenu(0.5f));
                    }
                    break;
                }
            case UiType.PauseMenu:
                {
                    // The parent and its PauseManager are looked up once and cached. If the parent
                    // has no PauseManager, this branch does nothing, and the lookup is not
                    // repeated.
                    if (m_backendParent == null)
                    {
                        m_backendParent = transform.parent.gameObject;
                         m_pauseManager = m_backendParent.GetComponent<PauseManager>();
                    }
                    if (m_pauseManager != null)
                    {
                        m_pauseManager.DisableMenus();
                        if (aMenuState == MenuState.Show)
                        {                             
                            Debug.Log("[XBOXONEUSER] --> m_pauseManager.GotoMainMenu");
                             m_pauseManager.GotoMainMenu(true);
                        }
                    }
                    break;
                }
            case UiType.EndOfGame:
                {
                    if (m_uiEndScreenParent != null)
                    {
                        if (aMenuState != MenuState.NOWT)
                        {
                            bool enableParent = (aMenuState == MenuState.Show);
                            if (enableParent)
                            {
                                Debug.Log("cack");
                            }
                            // Show makes the end screen visible at once (delay 0, true), while
                            // Hide waits 0.5 s before hiding it (delay 0.5, false).
                            StartCoroutine(EnableEndScreenParent((enableParent) ? 0.0f : 0.5f, enableParent));
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Waits aDelay seconds of scaled game time, then sends the front end to its main menu.
    /// </summary>
    System.Collections.IEnumerator GotoMainMenu(float aDelay)
    {
       
            yield return new WaitForSeconds(aDelay);
            Debug.Log("[XBoxOneUser] Goto mainmenu... ID: " + GetInstanceID());
            FEManager.GotoMainMenu(true);

    }

    // Methods
    System.Collections.IEnumerator EnableEndScreenParent(float aDelay, bool aSetting)
    {
        // A zero delay skips the wait, so the change applies in the same frame the coroutine
        // starts.
        if (aDelay > 0.0f)
        {
            yield return new WaitForSeconds(aDelay);
        }

        m_uiEndScreenParent.SetActive(aSetting);
    }

        /// <summary>
        /// The internal update state. Nowt is idle, WaitForController fades the prompt in, and
        /// WaitForUser has no per-frame work.
        /// </summary>
        enum State
        {
            Nowt,
            WaitForController,
            WaitForUser,
        }

        State m_state = State.Nowt;
    float m_stateTime = 0.0f;
    int m_flags = 0;
    bool m_controllerDisconnectedDebug = false;
    string m_currentUserName = null;
    GameObject m_topLevelMenu;
    GameObject m_backendParent;
    PauseManager m_pauseManager;
    /// <summary>
    /// Starts as NOWT so that the first real Show or Hide is not filtered out as a repeat.
    /// </summary>
    MenuState m_menuCurrentState = MenuState.NOWT;
    string m_lastMenusString = "";
}
