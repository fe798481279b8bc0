/*
 * Runs the in-level UI through one static instance that most static methods use. It builds the
 * loading screen (translated level name and mission or GENERIC background), instantiates a desktop
 * or console HUD prefab, swaps it at runtime, and shows or hides the pause, score, mission-result,
 * notebook and bonus-book panels. The loading bar mixes game and asset progress into an inverted
 * fill that only ever shrinks, refreshed from Update while loading. Static fields keep pause
 * timing and loading state across instances.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using UnityEngine.EventSystems;

public class GameUIManager : MonoBehaviour 
{
	/// <summary>
	/// SetHUDInstance builds the desktop prefab for every value other than CONSOLE, including NONE
	/// and TABLET.
	/// </summary>
	public enum HudType
	{
		NONE = 0,
		DESKTOP,
        CONSOLE,
        TABLET
	}

	public GameObject m_hudPrefabDesktop;
    public GameObject m_hudPrefabConsole;
    public GameObject m_hudPrefabTablet;
    public Transform screensCanvas;
	private GameObject m_hudInstance;
    public Camera m_UICamera;
    /// <summary>
    /// Index 0 is the console skip button and index 1 the desktop one; Start and SetHUDInstance
    /// both rely on this order.
    /// </summary>
    public GameObject[] skipButtons;
    public TextMeshProUGUI subtitleText;
    public TextMeshProUGUI briefingText;
    public TextMeshProUGUI levelName;
    public RawImage background;
    public Texture2D m_blackTexture;
    public Image loadingBar;
    public RectTransform sparkTransform;
    public RectTransform spark;

    /// <summary>
    /// Both are set from Time.time by the pause methods; activating zeroes the deactivation time,
    /// as does Start.
    /// </summary>
    public static float m_pauseMenuActivationTime = 0;
    public static float m_pauseMenuDeactivationTime = 0;
    public static bool subTitleVisible = true;
    public static bool clockReminderVisible = true;
    /// <summary>
    /// Asset progress from 0 to 1, worth a quarter of the bar.
    /// </summary>
    static float s_asset_loading_amount = 0;
    /// <summary>
    /// Target fill of the loading bar, stored inverted: 1 on reset and level start, lowered by
    /// SetLoadingBar as progress grows.
    /// </summary>
    static float m_loadingAmount = 1;

    static GameUIManager s_instance;
	HudType m_activeHudType;

// Menu Screens
	[Header("Menu Screens")]
	public GameObject m_missionCompletedMenu;
	public GameObject m_missionFailedMenu;
	public GameObject m_missionInfoMenu;
	public GameObject m_pauseMenu;
	public GameObject m_scoreMenu;
    public GameObject m_notebook;
    public GameObject m_bonusBook;
    public GameObject m_breadcrumb;


    public static GameUIManager Instance()
	{
		return s_instance;
	}

	void Awake()
	{
		// Assigned unconditionally, so the last GameUIManager to wake wins; OnDestroy clears it
		// only if it still points here.
		s_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		// Static fields outlive the previous instance, so they are reset for the new level.
		m_pauseMenuDeactivationTime = 0;
        m_loadingAmount = 1;

		if(MissionAdditionalPC.Instance() != null)
		{
			MissionAdditionalPC.Instance().SetupPlatformSpecific(this);
		}

        levelName.text = I2.Loc.LocalizationManager.GetTranslation("LevelNames/" + Globals.g_pGlobalInfo.GetMision());
        // The Sprite load only tests whether mission art exists, since a UnityEngine.Object
        // converts to true when found; the texture then comes from the mission name or GENERIC.
        bool hasSpecificLoadScreen = Resources.Load<Sprite>("LoadingScreenImages/" + Globals.g_pGlobalInfo.GetMision());
        background.texture = Resources.Load<Texture2D>("LoadingScreenImages/" + (hasSpecificLoadScreen ? Globals.g_pGlobalInfo.GetMision() : "GENERIC"));

		m_pauseMenu.SetActive (false);

        // A controller must be both connected and in use for the console HUD to be chosen.
        if (InputManager.isControllerConnected() && InputManager.ControllerInUse) {
			m_hudInstance = Instantiate (s_instance.m_hudPrefabConsole, new Vector3 (0, 0, 0), Quaternion.identity);
			m_activeHudType = HudType.CONSOLE;
            if (skipButtons != null) skipButtons[0].SetActive(true);
        } else {
			m_hudInstance = Instantiate (s_instance.m_hudPrefabDesktop, new Vector3 (0, 0, 0), Quaternion.identity);
			m_activeHudType = HudType.DESKTOP;
            if (skipButtons != null) skipButtons[1].SetActive(true);
        }

		// Each new HUD canvas must render through the UI camera; SetHUDInstance and WaitAndReset
		// repeat this.
		m_hudInstance.GetComponent<HudComponents>().m_mainCanvas.worldCamera = m_UICamera;

        m_hudInstance.gameObject.GetComponentInChildren<Canvas>();

        m_pauseMenu.SetActive(false);
        m_missionCompletedMenu.SetActive(false);
        m_missionFailedMenu.SetActive(false);
        m_scoreMenu.SetActive(false);
        m_notebook.SetActive(false);
        m_bonusBook.SetActive(false);
        
    }

// Update is called once per frame
	void Update () 
	{
        // The bar and spark only animate while loading.
        if (OriginalGame.IsLoading() || OriginalGame.isLoadingMissionUpdate()) {
            UpdateLoadingBar();
        }
    }

    void OnDestroy() {
        if (s_instance == this) {
            s_instance = null;
        }
    }

    public static void SetHUDInstance(HudType newHudType)
	{
        // Swaps are ignored while loading or in briefing mode; everything below needs s_instance
        // set.
        if (OriginalGame.IsLoading() || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_BRIEFING) 
        {
            return;
        }

        s_instance.m_activeHudType = newHudType;

        bool isConsoleHud = (newHudType == HudType.CONSOLE);

        // The console HUD hides the pointer, the desktop HUD shows it.
        SetCursorActive(!isConsoleHud);

        if (s_instance.m_hudInstance != null) {
            // DestroyImmediate removes the old HUD at once, so the old and new HUD never exist
            // together.
            DestroyImmediate(s_instance.m_hudInstance);
        }
        s_instance.m_hudInstance = Instantiate(isConsoleHud ? s_instance.m_hudPrefabConsole : s_instance.m_hudPrefabDesktop, new Vector3(0, 0, 0), Quaternion.identity);

        // All skip buttons are turned off before the one matching the new HUD is turned on.
        if (s_instance.skipButtons != null) {
            foreach(GameObject gobj in s_instance.skipButtons) {
                gobj.SetActive(false);
            }
            s_instance.skipButtons[isConsoleHud ? 0 : 1].SetActive(true);
        }


        if (Globals.g_pJuego.GetSupraInterfaz() != null)
        {
            Globals.g_pJuego.GetSupraInterfaz().DeseleccionaSubInterfaces();
        }

        s_instance.m_hudInstance.GetComponent<HudComponents>().m_mainCanvas.worldCamera = s_instance.m_UICamera;

        s_instance.m_notebook.SetActive(false);
        s_instance.m_bonusBook.SetActive(false);

        // In these modes the new HUD starts hidden; in any other mode play mode is set.
        if ( Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_MENUINGAME
            || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_AVISOINTENDENCIA
            || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_TUTORIAL
            || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_DEBRIEFINGFINAL )
        {
            s_instance.m_hudInstance.SetActive (false);
        }
        else        
        {
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
        }
    }

    public static void SetCursorActive(bool bActive) {
        GameCursor.ToggleCursor = bActive;
        // The console flag takes the same value, so when the desktop cursor is on the console
        // cursor is marked inactive.
        ConsoleCursor.s_consoleInactive = bActive;
        Globals.g_pGestorAplicacion.ShowCursorDeMundo(bActive);

        if (bActive) GameCursor.ShowCursor();
        else GameCursor.HideCursor(false);
    }

    public static void SwitchHUDInstances()
    {
        // Only DESKTOP switches to CONSOLE; CONSOLE, NONE and TABLET all switch to DESKTOP.
        SetHUDInstance(s_instance.m_activeHudType == HudType.DESKTOP ? HudType.CONSOLE : HudType.DESKTOP);
    }

   public static void ResetConsoleUI() {
        // The coroutine runs on the instance and stops if its GameObject is deactivated or
        // destroyed.
        s_instance.StartCoroutine(s_instance.WaitAndReset());
    }

    IEnumerator WaitAndReset() {
        // Waits a second and then until play mode, and rebuilds the console HUD only if a
        // controller is in use by then.
        yield return new WaitForSeconds(1f);
        yield return new WaitUntil(() => Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO);
        if (InputManager.ControllerInUse) {
            DestroyImmediate(s_instance.m_hudInstance);
            s_instance.m_hudInstance = Instantiate(s_instance.m_hudPrefabConsole, new Vector3(0, 0, 0), Quaternion.identity);
            s_instance.m_hudInstance.GetComponent<HudComponents>().m_mainCanvas.worldCamera = s_instance.m_UICamera;
            s_instance.m_hudInstance.gameObject.GetComponentInChildren<Canvas>();
        }
    }

    public static HudType GetHudType()
	{
		// No null check here, so a live instance is required.
		return s_instance.m_activeHudType;
	}

	public static GameObject GetHudObject()
	{
		if(s_instance != null)
			return s_instance.m_hudInstance;
		return null;
	}

	public static void ActivateMissionCompleteMenu()
	{
		if(s_instance != null)
		{
            Debug.Log("[GAMEUIMANAGER] ActivateMissionCompleteMenu");
			// The score menu is hidden so the completed menu doesn't show alongside it.
			s_instance.m_scoreMenu.SetActive(false);
			s_instance.m_missionCompletedMenu.SetActive(true);
		}
	}

	public static void ActivateMissionFailedMenu()
	{
		if(s_instance != null)
		{
            Debug.Log("[GAMEUIMANAGER] ActivateMissionFailedMenu");
			s_instance.m_missionFailedMenu.SetActive(true);
		}
	}

	public static void ActivateMissionInfoMenu()
	{
		if(s_instance != null)
		{
			s_instance.m_missionInfoMenu.SetActive(true);

		}
	}

	public static void ActivatePauseMenu()
	{
        Debug.Log("[GAMEUIMANAGER] --> ActivatePauseMenu");

        // With the item wheel open, the pause request becomes a close: the menu goes off and the
        // HUD back on.
        if (HUD_ItemWheelHandler.isEnabled && HUD_ItemWheelHandler.instance) {
            Debug.Log("Skip pause... weapon select wheel active...");
            DeactivatePauseMenu();
            return;
        }

        if (ConsoleCamera.isActive) {
            // Camera controls close before the character-wheel check, so they close even if the
            // pause is then skipped.
            ConsoleCamera.Instance.CloseCameraControls();
        }

        if (ConsoleCharacterHandler.Instance && !ConsoleCharacterHandler.Instance.expandedWheel.isDocked) {
            Debug.Log("Skip pause... expanded character selection is active...");
            return;
        }
        // Pause timing is recorded even when no instance exists.
        m_pauseMenuActivationTime = Time.time;
        m_pauseMenuDeactivationTime = 0;

        if (s_instance != null)
		{
			s_instance.m_pauseMenu.SetActive(true);
		}

		if(GetHudObject() != null)
		{
			// The HUD is hidden while paused; DeactivatePauseMenu shows it again.
			GetHudObject().SetActive(false);
		}
    }

    public static void DeactivatePauseMenu()
	{
        m_pauseMenuDeactivationTime = Time.time;

        if (s_instance != null)
		{
			s_instance.m_pauseMenu.SetActive(false);
		}

		// fix for pause menu to click on world after escape is pressed to close
		EventSystem.current.SetSelectedGameObject(null);

		if(GetHudObject() != null)
		{
			GetHudObject().SetActive(true);
		}
    }

	public static void ActivateScoreMenu()
	{
		if(s_instance != null)
		{
            // These missions skip the score screen and go straight to the completed menu, leaving
            // the HUD as it is; all others hide the HUD and show the score menu.
            if (Globals.g_pGlobalInfo.GetMision() == "TU01"
                || Globals.g_pGlobalInfo.GetMision() == "TU01A"
                || Globals.g_pGlobalInfo.GetMision() == "TU01J"
                || Globals.g_pGlobalInfo.GetMision() == "TU02"
                || Globals.g_pGlobalInfo.GetMision() == "TU03"
                || Globals.g_pGlobalInfo.GetMision() == "TU04"
                || Globals.g_pGlobalInfo.GetMision() == "TU05"
                || Globals.g_pGlobalInfo.GetMision() == "SH"
                || Globals.g_pGlobalInfo.GetMision() == "TK"
                || Globals.g_pGlobalInfo.GetMision() == "ITK"
                || Globals.g_pGlobalInfo.GetMision() == "ECL")
            {
                s_instance.m_scoreMenu.SetActive(false);
                s_instance.m_missionCompletedMenu.SetActive(true);
            } else
            {
                s_instance.m_hudInstance.SetActive(false);
                s_instance.m_scoreMenu.SetActive(true);
            }
		}
	}

    public static void SetSubtitleText(string subKey, string nameKey) {
        CheckSubTitleVisibility();
        if (s_instance != null && s_instance.subtitleText != null) {
            
            // Produces the translation of VO SubTitles/nameKey, a colon and space, then the
            // translation of VO SubTitles/subKey.
            s_instance.subtitleText.text = I2.Loc.LocalizationManager.GetTranslation("VO SubTitles/" + nameKey)+": " + I2.Loc.LocalizationManager.GetTranslation("VO SubTitles/" + subKey);
        }
    }

    public static void SetSubtitleText(string subKey) {
        CheckSubTitleVisibility();
        if (s_instance != null && s_instance.briefingText != null) {
            // The single-key form writes the line to the briefing text, with no speaker.
            s_instance.briefingText.text = I2.Loc.LocalizationManager.GetTranslation("VO SubTitles/" + subKey);
        }
    }

    public static void SetSubtitleText() {
        CheckSubTitleVisibility();
        if (s_instance != null && s_instance.subtitleText != null) {
            // The no-argument form clears both text fields.
            s_instance.subtitleText.text = "";
        }
        if (s_instance != null && s_instance.briefingText != null) {
            s_instance.briefingText.text = "";
        }
    }

    static void CheckSubTitleVisibility() {
        // Other subtitle setters call this first, and they check the instance for null themselves.
        if (s_instance == null) return; //Level start will call this before instance is created
        // Only subtitleText follows subTitleVisible; briefingText is left as it is.
        if (s_instance.subtitleText.gameObject.activeInHierarchy != subTitleVisible) {
            s_instance.subtitleText.gameObject.SetActive(subTitleVisible);
        }
    }

	public static BreadcrumbUI FetchBreadcrumbUI()
    {
        BreadcrumbUI breadcrumbUI = null;

        if (s_instance != null)
		{
            breadcrumbUI = s_instance.m_breadcrumb.GetComponent<BreadcrumbUI>();
        }
        return breadcrumbUI;
    }

    public static void ResetAssetLoadingBar() {
        s_asset_loading_amount = 0;
        m_loadingAmount = 1;
    }
    public static void SetAssetLoadingBar(float amount) {
        // Only a changed value redraws; SetLoadingBar(0) makes the bar show the asset share alone,
        // e.g. 0.8 gives 1 − 0.2 = 0.8.
        if (amount != s_asset_loading_amount) {
            s_asset_loading_amount = amount;
            SetLoadingBar(0f);
        }
    }
    public static void SetLoadingBar(float amount) {
        if (s_instance == null) {
            return;
        }
        // Game progress weighs 75% and asset progress 25%, then inverted: 0.4 with asset 0.8 gives
        // 0.3 + 0.2 = 0.5, stored as 0.5; both at 1 give 0.
        amount *= 0.75f;
        amount += s_asset_loading_amount * 0.25f;
        amount = 1f - amount; 
        m_loadingAmount = amount;
        UpdateLoadingBar();
    }

    public static void UpdateLoadingBar() {
        if (s_instance == null) {
            return;
        }
        // Every second frame the spark gets a random scale from 0.55 to 0.85 and an integer angle
        // from 0 to 359, since the int Range excludes its maximum.
        if (s_instance.spark != null && Time.frameCount % 2 == 0) {
            float sparkScale = Random.Range(0.55f, 0.85f);
            float r = Random.Range(0, 360);
            s_instance.spark.localScale = new Vector3(sparkScale, sparkScale, sparkScale);
            s_instance.spark.localEulerAngles = new Vector3(0, 0, r);
        }
		// Fill only moves down, so a lower progress report later can't make the bar jump back.
		if (m_loadingAmount < s_instance.loadingBar.fillAmount) {
            s_instance.loadingBar.fillAmount  = m_loadingAmount;
        }

        // The spark's x anchors sit at the fill fraction with zero offset; y anchors are kept.
        s_instance.sparkTransform.anchorMin = new Vector2(s_instance.loadingBar.fillAmount, s_instance.sparkTransform.anchorMin.y);
        s_instance.sparkTransform.anchorMax = new Vector2(s_instance.loadingBar.fillAmount, s_instance.sparkTransform.anchorMax.y);
        s_instance.sparkTransform.anchoredPosition = Vector2.zero;
    }

    public static void ClearLoadingImage() {
        // Fade calls this when the load screen has faded out; the bar target resets and the art
        // becomes the black texture.
        m_loadingAmount = 1;
        if (s_instance != null) {
            s_instance.background.texture = s_instance.m_blackTexture;
        }
    }

    public static Notebook FetchNotebookScreen()
    {
        Notebook notebook = null;

        if (s_instance != null)
        {
            notebook = s_instance.m_notebook.GetComponent<Notebook>();
        }
        return notebook;
    }

    public static bool IsNotebookActive() {
        // Uses activeInHierarchy, so the notebook counts as inactive when a parent is off.
        return s_instance != null && s_instance.m_notebook.activeInHierarchy;
    }

    public static BonusBook FetchBonusBookScreen() 
    {
        BonusBook bonusBook = null;

        if(s_instance != null)       
        {
            bonusBook = s_instance.m_bonusBook.GetComponent<BonusBook>();
        }
        return bonusBook;
    }

   
}
