/*
 * Runs the front-end menus, keeping one direct child CanvasGroup active at a time. OpenMenu hides
 * the previous menu, shows the new one, sets its animator flag and plays the open sound. Start
 * hides the menus, starts the music and opens the main menu. Update maps Escape and right-click to
 * the exit prompt, going back, or leaving key rebinding, depending on the active menu. A static
 * instance lets other scripts open menus by name, return to the main menu or reapply volume. The
 * class also signals FEManagerIntro on later enables and reopens the controls menu when the
 * controller type changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class FEManager : MonoBehaviour
{
	public CanvasGroup MainMenu;
	public CanvasGroup BugReportMenu;
	public CanvasGroup ExitGameMenu;
	public CanvasGroup KeyRebindMenu;

	private CanvasGroup ActiveMenu;
	private AudioUI m_audio;
	/// <summary>
	/// Awake sets this to 0. The first OnEnable raises it to 1, and every later OnEnable finds 1
	/// and requests removal of the intro.
	/// </summary>
	private int requestCloseCount;


	/// <summary>
	/// OpenControlsMenu indexes this with controllerMenuType, so element 0 is the Xbox menu and
	/// element 1 the PS4 menu.
	/// </summary>
	[SerializeField] CanvasGroup[] consoleControllerMenus;
	enum controllerMenuType { Xbox = 0, PS4 = 1, Switch = 2 }

	/// <summary>
	/// While true, Update ignores Escape and right-click entirely.
	/// </summary>
	public bool inKeyRebindState = false;
	private bool m_controlsMenuOpen;
	public bool ControlsMenuOpen { get { return m_controlsMenuOpen; } set { m_controlsMenuOpen = value; } }

	void OnEnable()
	{
		// The handler removes itself after the first scene unload it receives.
		SceneManager.sceneUnloaded += OnUnloadedTheScene;
		if (requestCloseCount == 0)
		{
			requestCloseCount++;
		}
		else if (requestCloseCount == 1)
		{
			Debug.Log("++++++++++++++++ FE SCENE Request destroy intro: " + this.GetInstanceID() + " - name: " + this.name);
			FEManagerIntro.bDestroy = true;
		}
	}

	private void OnUnloadedTheScene(Scene scene)
	{
		Debug.Log("++++++++++++++++ FE SCENE UNLOADED++++++++++++++++++++++");
		// Frees assets that are no longer referenced now that a scene has gone.
		Resources.UnloadUnusedAssets();
		SceneManager.sceneUnloaded -= OnUnloadedTheScene;
	}	

	void Awake()
	{
		// The latest Awake takes the slot; OnDestroy clears it only if it still points to this
		// object.
		s_instance = this;
		requestCloseCount = 0;

		InputManager.onControllerInputTypeSwitched += OnControllerTypeSwitched;
	}

	void OnDestroy()
	{
		InputManager.onControllerInputTypeSwitched -= OnControllerTypeSwitched;

		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private static FEManager s_instance;
	public static FEManager Instance()
	{
		return s_instance;
	}

	void Start()
	{
		// Without includeInactive, only active groups are returned. The parent check keeps direct
		// children only, so groups nested inside a menu are left alone.
		var canvasGroups = GetComponentsInChildren<CanvasGroup>();
		foreach (var cg in canvasGroups)
		{
			if (cg.transform.parent == transform)
			{
				cg.interactable = false;
				cg.gameObject.SetActive(false);
			}
		}

		m_audio = GetComponent<AudioUI>();
		if (m_audio)
		{
			m_audio.EnableBackgroundMusic(true);
			m_audio.SetBackgroundMusicVolume();
		}

		Debug.Log("[FEMANAGER] Open MainMenu");
		OpenMenu(MainMenu);
	}

	// Update is called once per frame
	void Update()
	{
		// While the beta issue report window is open, Escape and right-click are left to it.
		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
			return;

		if (inKeyRebindState)
			return;

		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
		{
			if (ActiveMenu)
			{
				// On the main menu only Escape opens the exit prompt; a right-click falls through
				// to the branch below.
				if (ActiveMenu == MainMenu && Input.GetKeyDown(KeyCode.Escape))
				{
					Debug.Log("[FEMANAGER] Open exitgamemenu");
					OpenMenu(ExitGameMenu);
				}
				else if (ActiveMenu.interactable && ActiveMenu != KeyRebindMenu)
				{
					var nav = ActiveMenu.GetComponent<NavigationScreen>();

					if (nav)
					{
						nav.GoBack();
					}
				}
				else if (KeyRebindMenu.gameObject.activeSelf)
				{
					KeyRebindMenu.gameObject.GetComponent<OptionsControlsKeys>().OnBackPressed();
				}
			}
		}
	}

	void OnStartNewGame()
	{
		// A new game resets all levels and points the level loader at the TU01 folder and mission
		// before the LoadLevel menu opens.
		UnityToGame.ResetAllLevels();
		LevelSelect.SetForLevelLoad();
		LevelSelect.s_mapFolder = "TU01";
		LevelSelect.s_mapMission = "TU01";

		FEManager.Instance().OpenMenuByName("LoadLevel");
	}

	public void OnNewGame(CanvasGroup vMenu)
	{
		// With more than one level available, the player picks from vMenu; otherwise the new game
		// starts at once.
		if (UnityToGame.GetNumberOfLevelsAvailable() > 1)
		{
			OpenMenu(vMenu);
		}
		else
		{
			OnStartNewGame();
		}
	}

	public void OpenMenu(CanvasGroup vMenu)
	{
		if (ActiveMenu)
		{
			Debug.Log("[FEMANAGER] Disable current menu --> " + ActiveMenu.name);
			ActiveMenu.interactable = false;
			ActiveMenu.gameObject.SetActive(false);
			// Clears the selection so that no button from the hidden menu stays selected.
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
		}

		// Null is accepted: the previous menu is hidden and nothing is shown. DisableMenus relies
		// on this.
		ActiveMenu = vMenu;

		if (ActiveMenu != null)
		{
			Debug.Log("[FEMANAGER] Enable new menu --> " + ActiveMenu.name);
			vMenu.gameObject.SetActive(true);
			vMenu.interactable = true;

			var anim = vMenu.gameObject.GetComponent<Animator>();
			if (anim)
			{
				// Nothing in this class sets IsOpen back to false.
				anim.SetBool("IsOpen", true);
			}

			if (m_audio)
			{
				// A call with no argument plays AudioUI's open-menu clip.
				m_audio.StartSoundEffect();
			}
		}
	}

	public void OpenControlsMenu()
	{
		// The keyboard menu opens when no controller is in use or the type is NONE. Any type not
		// listed below keeps the Xbox default.
		if(!InputManager.ControllerInUse)
		{
			OpenMenuByName("OptionsControlsKeyboardMenu");
			return;
		}

		FEManager.controllerMenuType currentType = FEManager.controllerMenuType.Xbox;
		switch(InputManager.Instance().m_pcController)
		{
			case InputManager.pcController.NONE:				
				OpenMenuByName("OptionsControlsKeyboardMenu");
				return;
			case InputManager.pcController.PS4_PAD:
				currentType = FEManager.controllerMenuType.PS4;
				break;
			case InputManager.pcController.XBOX_PAD:
				currentType = FEManager.controllerMenuType.Xbox;
				break;
		}

		Debug.Log("[FEMANAGER] Open OpenControlsMenu");
		// For example, PS4_PAD gives index 1, the PS4 controls menu.
		OpenMenu(consoleControllerMenus[(int)currentType]);
	}

	public void OpenMenuByName(string aMenuName)
	{
		Debug.Log("[FEMANAGER] Open menu by name: "+ aMenuName);
		// OptionsControlsMenu is an alias for the keyboard menu. All name comparisons ignore case.
		if (string.Compare(aMenuName, "OptionsControlsMenu", true) == 0)
		{
			aMenuName = "OptionsControlsKeyboardMenu";
		}

		// Iterating a Transform visits only direct children, inactive ones included; the first
		// child whose name matches wins.
		foreach (Transform menu in transform)
		{
			if (string.Compare(aMenuName, menu.name, true) == 0)
			{				
				// If the match has no CanvasGroup, OpenMenu receives null and only hides the
				// current menu.
				OpenMenu(menu.GetComponent<CanvasGroup>());
				return;
			}
		}

		Debug.Log("WARNING: " + aMenuName + " not found");
	}

	public GameObject GetGameobjectByName(string aMenuName)
	{
		if (string.Compare(aMenuName, "OptionsControlsMenu", true) == 0)
		{
			aMenuName = "OptionsControlsKeyboardMenu";
		}

		foreach (Transform menu in transform)
		{
			if (string.Compare(aMenuName, menu.name, true) == 0)
			{
				// Besides returning the child, this moves the EventSystem selection to it.
				EventSystem.current.SetSelectedGameObject(menu.gameObject);
				return menu.gameObject;
			}
		}

		Debug.Log("WARNING: " + aMenuName + " not found");
		return null;
	}

	void OnControllerTypeSwitched()
	{
		// A controller switch reopens the matching controls menu only while ControlsMenuOpen is
		// set.
		if(m_controlsMenuOpen)
		{
			OpenControlsMenu();
		}
	}

	// ######## STATICS ##########
	public static void DisableMenus()
	{
		Debug.Log("[FEMANAGER] Disable menus");
		if (s_instance != null)
		{
			s_instance.OpenMenu(null);
		}
		else
		{
			Debug.LogWarning("[FEMANAGER] Disable menus invalid instance");
		}
	}


	public static void GotoMainMenu(bool aForceFlag = false)
	{
		if (s_instance != null)
		{
			// Without aForceFlag, nothing happens when no menu is open or the main menu is already
			// showing.
			if ( aForceFlag || (s_instance.ActiveMenu != null && s_instance.ActiveMenu != s_instance.MainMenu) )
				s_instance.OpenMenu(s_instance.MainMenu);
		}
	}

	public static void ApplyVolume()
	{
		// Master volume goes to the global listener, and the music volume is read again from
		// options.
		AudioListener.volume = OriginalGameOptions.MasterVolume;
		if (s_instance != null && s_instance.m_audio != null)
		{
			s_instance.m_audio.SetBackgroundMusicVolume();
		}
	}
}
