// The first scene's front-end menus: each a direct child of FEManager holding a CanvasGroup, named as
// the scripts open it, with its script, only the fields that its code uses, and its buttons wired as
// the scene wires them (persistent listeners on scene objects). Each is made inactive and gets its
// fields before it wakes, as a scene's objects do; FEManager opens one at a time.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Program
{
    static readonly string[] s_menuLanguages = { "english", "french", "italian", "german", "spanish", "latam", "japanese", "koreana", "schinese", "schinese_ENGLISH", "tchinese", "polish", "russian" };

    static void Menus(FEManager fe)
    {
        // Prefabs are assets, not scene objects: an inactive holder kept across scene loads.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs);

        fe.MainMenu = Menu(fe, "MainMenu");
        // The front end that MainMenu hides while the intro movies play: the menus and FEManager itself.
        fe.MainMenu.gameObject.AddComponent<MainMenu>().m_feCanvas = fe.gameObject;
        CanvasGroup options = Menu(fe, "OptionsMenu");
        CanvasGroup load = Menu(fe, "LoadGameMenu");
        CanvasGroup credits = Menu(fe, "CreditsMenu");
        fe.ExitGameMenu = Menu(fe, "ExitGameMenu");
        Transform main = fe.MainMenu.transform;
        // With one level available New Game starts it at once, with more it opens the level selector.
        // The buttons stand in a column, top to bottom, for the automatic navigation; New Game is
        // the menu's default selection.
        Button[] mainButtons =
        {
            MenuButton(main, "NewGame", fe.OnNewGame, LevelSelector(fe)),
            MenuButton(main, "LoadGame", fe.OpenMenu, load),
            MenuButton(main, "Options", fe.OpenMenu, options),
            MenuButton(main, "Credits", fe.OpenMenu, credits),
            MenuButton(main, "Exit", fe.OpenMenu, fe.ExitGameMenu),
        };
        for (int i = 0; i < mainButtons.Length; i++)
            mainButtons[i].transform.localPosition = new Vector3(0, -60 * i, 0);
        main.gameObject.AddComponent<NavigationScreen>().m_defaultSelection = mainButtons[0].gameObject;
        WelcomePanel(fe.MainMenu.GetComponent<MainMenu>(), mainButtons[0]);

        // Options and its pages.
        options.gameObject.AddComponent<OptionsMenu>();
        CanvasGroup audioMenu = Menu(fe, "OptionsAudioMenu");
        CanvasGroup videoMenu = Menu(fe, "OptionsVideoMenu");
        CanvasGroup gameplayMenu = Menu(fe, "OptionsGameplayMenu");
        CanvasGroup languageMenu = Menu(fe, "OptionsLanguageMenu");
        CanvasGroup resetGameMenu = Menu(fe, "OptionsResetGameMenu");
        MenuButton(options.transform, "Audio", fe.OpenMenu, audioMenu);
        MenuButton(options.transform, "Video", fe.OpenMenu, videoMenu);
        MenuButton(options.transform, "Gameplay", fe.OpenMenu, gameplayMenu);
        MenuButton(options.transform, "Language", fe.OpenMenu, languageMenu);
        MenuButton(options.transform, "Controls", fe.OpenControlsMenu);
        MenuButton(options.transform, "ResetGame", fe.OpenMenu, resetGameMenu);
        MenuPage(options, MenuButton(options.transform, "Back", fe.OpenMenu, fe.MainMenu));

        Transform t = audioMenu.transform;
        OptionsAudioMenu audio = audioMenu.gameObject.AddComponent<OptionsAudioMenu>();
        audio.m_audio = fe.GetComponent<AudioUI>();
        audio.m_masterVolumeSlider = MenuSlider(t, "MasterVolume");
        audio.m_musicVolumeSlider = MenuSlider(t, "MusicVolume");
        audio.m_sfxVolumeSlider = MenuSlider(t, "SfxVolume");
        audio.m_alliesVolumeSlider = MenuSlider(t, "AlliesVolume");
        audio.m_briefingVolumeSlider = MenuSlider(t, "BriefingVolume");
        UnityEventTools.AddObjectPersistentListener<Slider>(audio.m_masterVolumeSlider.onValueChanged, audio.OnMasterVolumeChanged, audio.m_masterVolumeSlider);
        UnityEventTools.AddObjectPersistentListener<Slider>(audio.m_musicVolumeSlider.onValueChanged, audio.OnMusicVolumeChanged, audio.m_musicVolumeSlider);
        audio.m_subtitlesEnum = MenuEnum(t, "Subtitles", "SetSubtitleVisibility");
        MenuButton(t, "Apply", audio.OnApplyPressed);
        MenuButton(t, "Reset", audio.OnResetPressed);
        MenuPage(audioMenu, MenuButton(t, "Back", audio.OnBackPressed));

        t = videoMenu.transform;
        OptionsVideoMenu video = videoMenu.gameObject.AddComponent<OptionsVideoMenu>();
        video.m_resolutionEnum = MenuEnum(t, "Resolution", "");
        video.m_qualityEnum = MenuEnum(t, "Quality", "");
        video.m_antiAliasEnum = MenuEnum(t, "AntiAlias", "");
        video.m_fullScreenEnum = MenuEnum(t, "FullScreen", "");
        video.m_refreshRateEnum = MenuEnum(t, "RefreshRate", "");
        MenuButton(t, "Apply", video.OnApplyPressed);
        MenuButton(t, "Reset", video.OnResetPressed);
        MenuPage(videoMenu, MenuButton(t, "Back", fe.OpenMenu, options));

        t = gameplayMenu.transform;
        OptionsGameplayMenu gameplay = gameplayMenu.gameObject.AddComponent<OptionsGameplayMenu>();
        gameplay.m_scrollSpeedSlider = MenuSlider(t, "ScrollSpeed");
        gameplay.m_viewconeStrengthSlider = MenuSlider(t, "ViewconeStrength");
        gameplay.m_outlineStrengthSlider = MenuSlider(t, "OutlineStrength");
        gameplay.m_difficultyEnum = MenuEnum(t, "Difficulty", "");
        gameplay.m_vibrationEnum = MenuEnum(t, "Vibration", "");
        gameplay.m_saveReminderEnum = MenuEnum(t, "SaveReminder", "SetClockVisibility");
        MenuButton(t, "Apply", gameplay.OnApplyPressed);
        MenuButton(t, "Reset", gameplay.OnResetPressed);
        MenuPage(gameplayMenu, MenuButton(t, "Back", fe.OpenMenu, options));

        // A toggle in one group for each language the game knows.
        t = languageMenu.transform;
        OptionsLanguageMenu language = languageMenu.gameObject.AddComponent<OptionsLanguageMenu>();
        language.m_List = MenuChild(t, "List").AddComponent<RectTransform>();
        ToggleGroup group = language.m_List.gameObject.AddComponent<ToggleGroup>();
        foreach (string name in s_menuLanguages)
        {
            GameObject node = MenuChild(language.m_List, name);
            node.AddComponent<Toggle>().group = group;
            node.AddComponent<LanguageNode>().m_language = name;
        }
        MenuButton(t, "Apply", language.OnApplyPressed);
        MenuButton(t, "Reset", language.OnResetPressed);
        MenuPage(languageMenu, MenuButton(t, "Back", fe.OpenMenu, options));

        t = resetGameMenu.transform;
        MenuButton(t, "Yes", resetGameMenu.gameObject.AddComponent<OptionsResetGameMenu>().OnClickYesButton);
        MenuPage(resetGameMenu, MenuButton(t, "No", fe.OpenMenu, options));

        // Controls (keyboard): its rows come from the KeyBindManager's row prefab, stacked down the list;
        // the tabs (a toggle group) above them spawn their group's rows; the rebind prompt and the
        // confirmations are menus of their own.
        fe.KeyRebindMenu = Menu(fe, "OptionsControlsKeyboardMenu");
        t = fe.KeyRebindMenu.transform;
        OptionsControlsKeys keys = fe.KeyRebindMenu.gameObject.AddComponent<OptionsControlsKeys>();
        ToggleGroup tabs = fe.KeyRebindMenu.gameObject.AddComponent<ToggleGroup>();
        keys.commonToggle = MenuTab(t, "Common", tabs, keys, KeyBindActions.OptionsGroup.Common, 760);
        keys.generalToggle = MenuTab(t, "General", tabs, keys, KeyBindActions.OptionsGroup.General, 960);
        keys.characterToggle = MenuTab(t, "Character", tabs, keys, KeyBindActions.OptionsGroup.Character, 1160);
        RectTransform list = MenuChild(t, "List").AddComponent<RectTransform>();
        list.gameObject.AddComponent<VerticalLayoutGroup>();
        list.position = new Vector3(960, 740, 0);
        keys.m_List = list;
        Button[] keyButtons = { MenuButton(t, "Apply", keys.OnApplyPressed), MenuButton(t, "Reset", keys.OnResetPressed), MenuButton(t, "Back", keys.OnBackPressed) };
        for (int i = 0; i < keyButtons.Length; i++)
            keyButtons[i].transform.position = new Vector3(760 + 200 * i, -1000, 0);
        NavigationScreen keysNav = fe.KeyRebindMenu.gameObject.AddComponent<NavigationScreen>();
        keysNav.m_backButton = keyButtons[2].gameObject;
        keysNav.m_defaultSelection = keys.commonToggle.gameObject;
        Menu(fe, "OptionsChangeKeyBind");
        MenuConfirm(fe, "OptionsApplyKeyBind", keys.OnApplyConfirmed, "OptionsControlsKeyboardMenu");
        MenuConfirm(fe, "OptionsBackKeyBind", keys.OnBackConfirmed, "OptionsControlsKeyboardMenu");
        MenuConfirm(fe, "OptionsResetKeyBind", keys.OnResetConfirm, "OptionsControlsKeyboardMenu");

        // Controls with a pad in use: the pad's layout page, Xbox, PS4 and Switch in that order, each
        // the layout (OptionsControls) and the console instance of the controls page (it tells FEManager
        // the controls are open, so a change of device opens the matching page), with Back.
        CanvasGroup[] padMenus = new CanvasGroup[3];
        string[] pads = { "Xbox", "PS4", "Switch" };
        for (int i = 0; i < pads.Length; i++)
        {
            padMenus[i] = Menu(fe, "OptionsControls" + pads[i] + "Menu");
            padMenus[i].gameObject.AddComponent<OptionsControls>();
            Serialized(padMenus[i].gameObject.AddComponent<OptionsControlsKeys>(), "isConsoleInstance", true);
            MenuPage(padMenus[i], MenuButton(padMenus[i].transform, "Back", fe.OpenMenu, options));
        }
        Serialized(fe, "consoleControllerMenus", padMenus);

        // The row: its highlight, name and key texts, and the character name that a Character tab's
        // header shows in their place; its bindings an empty set, as a prefab's serialized class is.
        GameObject row = MenuChild(prefabs.transform, "KeyBindRow");
        row.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
        Button rowButton = row.AddComponent<Button>();
        row.AddComponent<Animator>();
        ChangeKeyBinds rowKeys = row.AddComponent<ChangeKeyBinds>();
        rowKeys.keyBindActions = new KeyBindActions();
        MenuChild(row.transform, "Highlight").AddComponent<Image>();
        rowKeys.keyBindName = MenuText(row.transform, "Name");
        rowKeys.keyBindText = MenuText(row.transform, "Key");
        MenuText(row.transform, "CharacterName").gameObject.SetActive(false);
        UnityEventTools.AddPersistentListener(rowButton.onClick, rowKeys.ChangeKeyBind);
        GameObject keyBinds = new GameObject("KeyBindManager");
        keyBinds.SetActive(false);
        keyBinds.AddComponent<KeyBindManager>().keyBindPrefab = row;
        keyBinds.SetActive(true);

        // Load game: one list of saves at a time, each a menu of its own that lists its saves again
        // whenever it shows (LoadSaveMenu.OnEnable): the latest saves (all, newest first), which Load
        // Game opens, the quick saves and the normal saves; each list's buttons open the other two.
        CanvasGroup[] lists = { Menu(fe, "LoadGameNormalMenu"), Menu(fe, "LoadGameQuickMenu"), load };
        LoadList(fe, lists, LoadSaveSlot.SlotType.Latest);
        LoadList(fe, lists, LoadSaveSlot.SlotType.Quick);
        LoadList(fe, lists, LoadSaveSlot.SlotType.Normal);
        Menu(fe, "LoadLevel").gameObject.AddComponent<LoadLevel>();

        // Credits: a slot prefab of three texts (group, title, names) spawned under the scroll's
        // content.
        t = credits.transform;
        credits.gameObject.AddComponent<CreditsMenu>();
        Credits roll = credits.gameObject.AddComponent<Credits>();
        roll.m_creditSlot = MenuChild(prefabs.transform, "CreditSlot");
        foreach (string name in new[] { "Group", "Title", "Names" })
            MenuText(roll.m_creditSlot.transform, name).gameObject.SetActive(false);
        roll.scrollRect = MenuChild(t, "Scroll").AddComponent<ScrollRect>();
        roll.spawnParent = MenuChild(roll.scrollRect.transform, "Content").transform;
        roll.backButton = MenuButton(t, "Back", fe.OpenMenu, fe.MainMenu);
        MenuPage(credits, roll.backButton);

        t = fe.ExitGameMenu.transform;
        MenuButton(t, "Yes", fe.ExitGameMenu.gameObject.AddComponent<ExitGameMenu>().onExitGame);
        MenuPage(fe.ExitGameMenu, MenuButton(t, "No", fe.OpenMenu, fe.MainMenu));
    }

    static CanvasGroup Menu(FEManager fe, string name)
    {
        GameObject menu = new GameObject(name);
        menu.SetActive(false);
        menu.transform.SetParent(fe.transform, false);
        return menu.AddComponent<CanvasGroup>();
    }

    // A confirmation: Yes calls yes, No (its back button) opens the menu named back.
    static void MenuConfirm(FEManager fe, string name, UnityAction yes, string back)
    {
        CanvasGroup menu = Menu(fe, name);
        MenuButton(menu.transform, "Yes", yes);
        MenuPage(menu, MenuButton(menu.transform, "No", fe.OpenMenuByName, back));
    }

    static GameObject MenuChild(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    static Text MenuText(Transform parent, string name)
    {
        return MenuChild(parent, name).AddComponent<Text>();
    }

    static Button MenuButton(Transform parent, string name, UnityAction call)
    {
        Button button = MenuChild(parent, name).AddComponent<Button>();
        UnityEventTools.AddPersistentListener(button.onClick, call);
        return button;
    }

    static Button MenuButton(Transform parent, string name, UnityAction<CanvasGroup> call, CanvasGroup menu)
    {
        Button button = MenuChild(parent, name).AddComponent<Button>();
        UnityEventTools.AddObjectPersistentListener(button.onClick, call, menu);
        return button;
    }

    static Button MenuButton(Transform parent, string name, UnityAction<string> call, string menu)
    {
        Button button = MenuChild(parent, name).AddComponent<Button>();
        UnityEventTools.AddStringPersistentListener(button.onClick, call, menu);
        return button;
    }

    // A slider of 0 to 10, as the options pages read it, 200 wide.
    static Slider MenuSlider(Transform parent, string name)
    {
        GameObject child = MenuChild(parent, name);
        child.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        Slider slider = child.AddComponent<Slider>();
        slider.maxValue = 10;
        return slider;
    }

    // An option row with its value text and its arrows; method: GameDefaultPrefs' method that takes
    // the shown value. The row is selected by Up and Down (Left and Right step its value); its arrows
    // are for the mouse only.
    static OptionEnum MenuEnum(Transform parent, string name, string method)
    {
        OptionEnum option = MenuChild(parent, name).AddComponent<OptionEnum>();
        option.gameObject.AddComponent<Selectable>().navigation = new Navigation { mode = Navigation.Mode.Vertical };
        option.m_valueTargetString = MenuText(option.transform, "Value");
        option.defaultPrefsMethodToCall = method;
        MenuButton(option.transform, "Previous", option.OnDecreaseEnum).navigation = new Navigation { mode = Navigation.Mode.None };
        MenuButton(option.transform, "Next", option.OnIncreaseEnum).navigation = new Navigation { mode = Navigation.Mode.None };
        return option;
    }

    // A tab of the controls page at x along its top: turned on, it spawns its group's rows.
    static Toggle MenuTab(Transform parent, string name, ToggleGroup tabs, OptionsControlsKeys keys, KeyBindActions.OptionsGroup group, float x)
    {
        Toggle tab = MenuChild(parent, name).AddComponent<Toggle>();
        tab.group = tabs;
        tab.transform.position = new Vector3(x, 800, 0);
        UnityEventTools.AddIntPersistentListener(tab.onValueChanged, keys.ChangeGroup, (int)group);
        return tab;
    }

    static void MenuNav(CanvasGroup menu, Button back)
    {
        menu.gameObject.AddComponent<NavigationScreen>().m_backButton = back.gameObject;
    }

    // A menu page as the scene lays it out for the keys and the pad: its selectables (buttons, sliders,
    // option rows, toggles, in the order made; not what navigation leaves out) in a column for the
    // automatic navigation, the first its default selection, and its back button.
    static NavigationScreen MenuPage(CanvasGroup menu, Button back)
    {
        Selectable[] column = Array.FindAll(menu.GetComponentsInChildren<Selectable>(true), s => s.navigation.mode != Navigation.Mode.None);
        for (int i = 0; i < column.Length; i++)
            column[i].transform.position = new Vector3(960, 800 - 60 * i, 0);
        NavigationScreen nav = menu.gameObject.AddComponent<NavigationScreen>();
        nav.m_backButton = back.gameObject;
        nav.m_defaultSelection = column[0].gameObject;
        return nav;
    }

    // A list of the load menu (lists: the Normal, Quick and Latest ones, as SlotType numbers them):
    // the other lists' buttons in a row above its column of slots, Back below; the first slot is the
    // default selection; its delete question.
    static void LoadList(FEManager fe, CanvasGroup[] lists, LoadSaveSlot.SlotType type)
    {
        CanvasGroup menu = lists[(int)type];
        Transform t = menu.transform;
        LoadSaveMenu loadSave = menu.gameObject.AddComponent<LoadSaveMenu>();
        loadSave.m_slotAction = LoadSaveMenu.SlotAction.Load;
        for (int i = 0; i < lists.Length; i++)
            if (i != (int)type)
                MenuButton(t, ((LoadSaveSlot.SlotType)i).ToString(), fe.OpenMenu, lists[i]).transform.localPosition = new Vector3(150 * i - 100, 60, 0);
        int slots = type == LoadSaveSlot.SlotType.Latest ? LatestSlots : 3;
        for (int i = 0; i < slots; i++)
            SaveSlot(t, loadSave, type, i);
        DeleteQuestion(loadSave);
        Button back = MenuButton(t, "Back", fe.OpenMenu, fe.MainMenu);
        back.transform.localPosition = new Vector3(0, -60 * slots, 0);
        MenuNav(menu, back);
        menu.GetComponent<NavigationScreen>().m_defaultSelection = t.Find(type.ToString() + 0).gameObject;
    }

    // A list of the latest saves (the load menu's, the failed screen's) holds a slot for each save the
    // game keeps, quick and normal, as its all-saves list does (a Latest slot is never hidden).
    static int LatestSlots => UnitySaveData.GetQuickSaveSlots() + UnitySaveData.GetNormalSaveSlots();

    // A LoadSaveMenu's delete question; its DeleteGameMenu.
    static void DeleteQuestion(LoadSaveMenu menu)
    {
        menu.m_DeleteMenu = Question(menu.transform, "DeleteGame", menu.ConfirmDelete, menu.CloseDeleteMenu);
        menu.m_DeleteMenu.gameObject.AddComponent<DeleteGameMenu>();
    }

    // A question of a LoadSaveMenu (delete, overwrite): a hidden panel whose group ignores the list's,
    // so it stays usable while the list is blocked; Yes and No side by side, No its default selection.
    static RectTransform Question(Transform parent, string name, UnityAction yes, UnityAction no)
    {
        GameObject question = MenuChild(parent, name);
        question.SetActive(false);
        RectTransform rect = question.AddComponent<RectTransform>();
        question.AddComponent<CanvasGroup>().ignoreParentGroups = true;
        MenuButton(question.transform, "Yes", yes).transform.localPosition = new Vector3(-100, 0, 0);
        Button noButton = MenuButton(question.transform, "No", no);
        noButton.transform.localPosition = new Vector3(100, 0, 0);
        MenuNav(question.GetComponent<CanvasGroup>(), noButton);
        question.GetComponent<NavigationScreen>().m_defaultSelection = noButton.gameObject;
        return rect;
    }

    // A load/save slot of a LoadSaveMenu, the i-th of a column: its three texts, its Delete button
    // to its right, a click runs the menu's action.
    static void SaveSlot(Transform t, LoadSaveMenu menu, LoadSaveSlot.SlotType type, int i)
    {
        LoadSaveSlot slot = MenuChild(t, type.ToString() + i).AddComponent<LoadSaveSlot>();
        slot.transform.localPosition = new Vector3(0, -60 * i, 0);
        slot.m_slotManager = menu;
        slot.m_slotType = type;
        slot.m_slot = i;
        slot.m_levelName = MenuText(slot.transform, "LevelName");
        slot.m_saveDate = MenuText(slot.transform, "SaveDate");
        slot.m_gameInfo = MenuText(slot.transform, "GameInfo");
        slot.m_buttonDelete = MenuButton(slot.transform, "Delete", menu.Delete);
        slot.m_buttonDelete.transform.localPosition = new Vector3(300, 0, 0);
        UnityEventTools.AddPersistentListener(slot.GetComponent<Button>().onClick, menu.Action);
    }
}
