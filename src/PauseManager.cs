/*
 * Drives the pause screen: CanvasGroup menus that are direct children of this object, one active
 * at a time. Start hides them all and opens the main menu; OpenMenu and OpenMenuByName switch
 * between them, and Update maps Escape or right-click to continuing the game from the main menu or
 * going back from a submenu. While the bonus book screen is open the main menu is hidden and back
 * input is ignored. A static instance lets other code reach the most recently awakened manager.
 */
using Assets._04_Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

public class PauseManager : MonoBehaviour
{
    public CanvasGroup MainMenu;
    public CanvasGroup KeyRebindMenu;
    public bool ControlsMenuOpen { get => m_controlsMenuOpen; set => m_controlsMenuOpen = value; }
    private CanvasGroup ActiveMenu;
    private Animator ActiveAnim;
    /// <summary>
    /// Escape state captured on enable and seconds since enable; Update uses both so the press that
    /// opened the menu does not also close it.
    /// </summary>
    bool m_escapeHeld;
    float m_menuTime;
    AudioUI m_audio;
    /// <summary>
    /// Set while the main menu is hidden for the bonus book, so Update knows to show it again once
    /// the book closes.
    /// </summary>
    bool bMainMenuDisabled;
    public bool inKeyRebindState;
    [SerializeField] private GameObject m_bonusBookButton;
    [SerializeField] private CanvasGroup[] consoleControllerMenus;
    /// <summary>
    /// Order matches consoleControllerMenus, Xbox 0, PS4 1, Switch 2, because OpenControlsMenu
    /// casts it to an index.
    /// </summary>
    private enum controllerMenuType { Xbox, PS4, Switch }
    private bool m_controlsMenuOpen;

    private void OnEnable()
    {
        m_audio = GetComponent<AudioUI>();
        m_escapeHeld = Input.GetKeyDown(KeyCode.Escape);
        m_menuTime = 0;
        m_bonusBookButton.SetActive(false);
    }

    public void setShowBonusBookButtonState()
    {
        if (m_bonusBookButton != null)
        {
         
            if (GameUIManager.FetchBonusBookScreen().hasBonusBook() && !GameUIManager.FetchBonusBookScreen().IsBonusBookOpen())
            {
                m_bonusBookButton.SetActive(true);
            }
            else
            {
                m_bonusBookButton.SetActive(false);
            }
        }
    }


    private void Update()
    {
        // While the bonus book is open over the main menu, the menu is hidden once and the frame
        // ends early, so no timing or back input is processed.
        if (GameUIManager.FetchBonusBookScreen().IsBonusBookOpen())
        {
            if(ActiveMenu == MainMenu && MainMenu != null)
            {
                if (MainMenu.gameObject.activeSelf)
                {
                    Debug.Log("[PAUSE MANAGER]: disable menu");
                    MainMenu.gameObject.SetActive(false);
                    bMainMenuDisabled = true;
                }

                return;
            }
        } else if (bMainMenuDisabled && !GameUIManager.FetchBonusBookScreen().IsBonusBookOpen())
        {
            Debug.Log("[PAUSE MANAGER]: enable menu");
            MainMenu.gameObject.SetActive(true);
            bMainMenuDisabled = false;
        }

        m_menuTime += Time.deltaTime;

        // An open issue report form or a key rebind in progress takes all input, though m_menuTime
        // still advances.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return;
        }
        if (inKeyRebindState)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape) || (Input.GetMouseButtonDown(1) && ActiveMenu))
        {
            if (GameUIManager.FetchBonusBookScreen().IsBonusBookOpen())
            {
                return;
            }

            if (ActiveMenu == MainMenu)
            {
                // If Escape was down on the enable frame, its release only clears the flag; later
                // releases continue the game once the menu has been open over 0.3 seconds.
                if (m_escapeHeld)
                {
                    m_escapeHeld = false;
                }
                else if (m_menuTime > 0.3f)
                {
                    OnContinuePressed();
                }
                // A B button release also continues when a console handler exists, but this check
                // is only reached inside the Escape or right-click branch.
                if ((ConsoleInteractionHandler.Instance != null) && InputManager.GetButtonUp(InputManager.InputAction.ButtonB))
                {
                    OnContinuePressed();
                    return;
                }
            }
            else if (ActiveMenu.interactable && ActiveMenu != KeyRebindMenu)
            {
                // Interactable submenus go back through their NavigationScreen; one without that
                // component does nothing.
                NavigationScreen screen = ActiveMenu.GetComponent<NavigationScreen>();
                if (screen)
                {
                    screen.GoBack();
                    return;
                }
            }
            else
            {
                // Reached for the key rebind menu or any non-interactable menu; both go back
                // through the rebind menu's OptionsControlsKeys.
                KeyRebindMenu.gameObject.GetComponent<OptionsControlsKeys>().OnBackPressed();
            }
        }

    }

    static PauseManager s_instance;

    private void Awake()
    {
        // Assigned unconditionally, so the most recently awakened manager wins.
        s_instance = this;
        bMainMenuDisabled = false;
        InputManager.onControllerInputTypeSwitched += OnControllerTypeSwitched;
    }

    void OnDestroy()
    {
        // Only the current instance clears the static, and unsubscribing keeps the controller
        // event from calling a destroyed manager.
        if (s_instance == this) s_instance = null;
        InputManager.onControllerInputTypeSwitched -=OnControllerTypeSwitched;
    }

    public static PauseManager Instance()
    {
        return s_instance;
    }

    void Start()
    {

        bMainMenuDisabled = false;

        // Only direct children are menus; nested CanvasGroups are left alone.
        CanvasGroup[] groups = GetComponentsInChildren<CanvasGroup>();
        foreach (CanvasGroup group in groups)
        {
            if (group.transform.parent == this.transform)
            {
                group.interactable = false;
                group.gameObject.SetActive(false);
            }
        }

        if (MainMenu)
        {
            OpenMenu(MainMenu);

            if (m_audio)
            {
                m_audio.EnableBackgroundMusic(true);
            }
        }
    }

    public void OpenControlsMenu()
    {
        if (InputManager.ControllerInUse == false)
        {
            OpenMenuByName("OptionsControlsKeyboardMenu");
            return;
        }

        // Xbox is the default, so any controller type other than none or PS4 opens index 0;
        // PS4_PAD opens index 1.
        controllerMenuType currentSelectedMenu = controllerMenuType.Xbox;
        switch (InputManager.Instance().m_pcController)
        {
            case InputManager.pcController.NONE:
                OpenMenuByName("OptionsControlsKeyboardMenu");
                return;
            case InputManager.pcController.PS4_PAD:
                currentSelectedMenu = controllerMenuType.PS4;
                break;
            case InputManager.pcController.XBOX_PAD:
                currentSelectedMenu = controllerMenuType.Xbox;
                break;
        }
        OpenMenu(consoleControllerMenus[(int)currentSelectedMenu]);
    }

    public void OpenMenu(CanvasGroup vMenu)
    {
        // The previous menu is disabled and keyboard or controller focus cleared before switching,
        // so only one menu takes input.
        if (ActiveMenu)
        {
            ActiveMenu.interactable = false;
            ActiveMenu.gameObject.SetActive(false);
			EventSystem.current.SetSelectedGameObject(null);
		}

		// ActiveMenu is set even to null, which DisableMenus relies on to close every menu.
		ActiveMenu = vMenu;

        if (vMenu != null)
        {
            Debug.Log("[PAUSE MANAGER] Open menu --> " + vMenu.name);
            UnitySaveData.SetSaveSlotsDirty();
            vMenu.gameObject.SetActive(true);
            vMenu.interactable = true;

            ActiveAnim = vMenu.gameObject.GetComponent<Animator>();
            if (ActiveAnim)
            {
                ActiveAnim.SetBool("IsOpen", true);
            }

            if (m_audio)
            {
                m_audio.StartSoundEffect();
            }


        }
    }

    public void OpenMenuByName(string aMenuName)
    {

        // Case-insensitive, and the generic controls name is redirected to the keyboard controls
        // menu; the first direct child with a matching name is opened.
        if (string.Compare(aMenuName, "OptionsControlsMenu", true) == 0)
        {
            aMenuName = "OptionsControlsKeyboardMenu";
        }


        foreach (Transform child in this.transform)
        {
            if (string.Compare(aMenuName, child.name, true) == 0)
            {
                OpenMenu(child.GetComponent<CanvasGroup>());
                return;
            }

        }

        Debug.Log("WARNING: " + aMenuName + " not found");
    }

    /// <summary>
    /// Same lookup as OpenMenuByName, but it only moves focus to the child without opening it; null
    /// if no child matches.
    /// </summary>
    public GameObject GetGameobjectByName(string aMenuName)
    {
        if (string.Compare(aMenuName, "OptionsControlsMenu", true) == 0)
        {
            aMenuName = "OptionsControlsKeyboardMenu";
        }


        foreach (Transform child in this.transform)
        {
            if (string.Compare(aMenuName, child.name, true) == 0)
            {
				EventSystem.current.SetSelectedGameObject(child.gameObject);
                return child.gameObject;
            }
        }

        Debug.Log("WARNING: " + aMenuName + " not found");
        return null;
    }

    public void OnContinuePressed()
    {
        if (GameUIManager.FetchBonusBookScreen().IsBonusBookOpen())
        {
            return;
        }

        // A menu caught mid-animation is stopped and forced fully opaque before the pause screen
        // is deactivated.
        if (ActiveAnim && ActiveAnim.IsInTransition(0))
        {
            ActiveAnim.StopPlayback();
            ActiveMenu.alpha = 1.0f;
        }
        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
        GameUIManager.DeactivatePauseMenu();
    }

    public void DisableMenus()
    {
        OpenMenu(null);
    }

    public void GotoMainMenu(bool aForceFlag = false)
    {
        // Without force, the main menu is reopened only when another menu is active.
        if (aForceFlag || ((ActiveMenu != null) && (ActiveMenu != MainMenu)))
        {
            OpenMenu(s_instance.MainMenu);
        }
    }

    public static void ApplyVolume()
    {
        AudioListener.volume = OriginalGameOptions.MasterVolume;
        if (s_instance != null && s_instance.m_audio != null)
        {
            s_instance.m_audio.SetBackgroundMusicVolume(-1);
        }
    }

    private void OnControllerTypeSwitched()
    {
        // Reopens the controls menu for the new controller type only while the controls menu is
        // flagged open.
        if (m_controlsMenuOpen == true) OpenControlsMenu();
    }
}
