// The start's part of the level scene for pausing, the notebook and the map: the pause menu under
// GameUIManager (PauseManager with its main menu and the restart and exit pages, a child CanvasGroup
// each, named as the scripts open them), the notebook with its pages, the bonus book that both ask
// about, the HUD's top-right panel with its notebook and map buttons and the minimap, and the
// picture-in-picture views. Each with the fields its code uses, its art blank, its buttons wired as
// the scene wires them.
using System.Reflection;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Program
{
    static void PauseScene(GameUIManager manager, HudComponents hud)
    {
        // The pause menu: Continue resumes the game; restart and exit ask first (No goes back).
        PauseManager pause = manager.m_pauseMenu.AddComponent<PauseManager>();
        pause.MainMenu = PauseMenu(pause, "MainMenu");
        CanvasGroup restart = PauseMenu(pause, "PauseRestartMissionMenu");
        CanvasGroup exit = PauseMenu(pause, "PauseExitGameMenu");
        Transform t = pause.MainMenu.transform;
        Button resume = MenuButton(t, "Continue", pause.OnContinuePressed);
        MenuButton(t, "RestartMission", pause.OpenMenu, restart);
        MenuButton(t, "ExitGame", pause.OpenMenu, exit);
        Serialized(pause, "m_bonusBookButton", MenuChild(t, "BonusBook"));
        MenuButton(restart.transform, "Yes", restart.gameObject.AddComponent<PauseRestartMissionMenu>().OnRestartMissionPressed);
        MenuPage(restart, MenuButton(restart.transform, "No", pause.OpenMenu, pause.MainMenu));
        MenuButton(exit.transform, "Yes", exit.gameObject.AddComponent<PauseExitGameMenu>().OnExitGamePressed);
        MenuPage(exit, MenuButton(exit.transform, "No", pause.OpenMenu, pause.MainMenu));
        // Laid out for the keys and the pad as the front end's pages: the main page's back resumes.
        MenuPage(pause.MainMenu, resume);

        manager.m_bonusBook.AddComponent<BonusBook>();

        // The notebook: its exit hints, and its pages (the manual's contents and entry, the objectives), one shown at a time.
        GameObject book = manager.m_notebook;
        Notebook notebook = book.AddComponent<Notebook>();
        notebook.helpText = MenuChild(book.transform, "HelpText").AddComponent<TextMeshProUGUI>();
        notebook.helpTextPip = MenuChild(book.transform, "HelpTextPip").AddComponent<TextMeshProUGUI>();
        NotebookManager pages = book.AddComponent<NotebookManager>();
        pages.prevButton = MenuChild(book.transform, "Prev");
        pages.nextButton = MenuChild(book.transform, "Next");
        // The manual: the contents page (its title, the two page holders its rows go in, and the row
        // prefab: a button with its text, the pad's EventTrigger and NoteBookContentsItem), and the
        // entry page (title, body, picture), each text hidden until a page opens.
        NoteBookContentsPage contents = NotebookPage<NoteBookContentsPage>(book, "Contents");
        pages.contentsPage = contents.gameObject;
        Serialized(contents, "contentsTitle", NotebookText(contents, "Title"));
        Serialized(contents, "contentsPage1", MenuChild(contents.transform, "Page1").transform);
        Serialized(contents, "contentsPage2", MenuChild(contents.transform, "Page2").transform);
        GameObject row = MenuChild(Inactive("NotebookPrefabs").transform, "ContentsItem");
        NoteBookContentsItem item = row.AddComponent<NoteBookContentsItem>();
        item.button = row.AddComponent<Button>();
        item.text = MenuChild(row.transform, "Text").AddComponent<TextMeshProUGUI>();
        row.AddComponent<EventTrigger>();
        Serialized(contents, "contentsItem", row);
        NotebookInfoPage info = NotebookPage<NotebookInfoPage>(book, "Info");
        pages.infoPageWithPicture = info.gameObject;
        Serialized(info, "titleText", NotebookText(info, "Title"));
        Serialized(info, "bodyText", NotebookText(info, "Body"));
        Serialized(info, "entryImage", MenuChild(info.transform, "Image").AddComponent<Image>());
        NotebookObjectivesPage objectives = NotebookPage<NotebookObjectivesPage>(book, "Objectives");
        pages.objectivePage = objectives.gameObject;
        Serialized(objectives, "objectivePage1", MenuChild(objectives.transform, "Page1").AddComponent<TextMeshProUGUI>());
        Serialized(objectives, "objectivePage2", MenuChild(objectives.transform, "Page2").AddComponent<TextMeshProUGUI>());

        // The HUD's top-right panel: the notebook button, and the map button with the minimap it
        // shows and hides (shown as the level starts: its first update finds the map's image).
        GameObject topRight = MenuChild(hud.transform, "TopRight");
        hud.m_topRight = topRight;
        MenuButton(topRight.transform, "Notebook", hud.GetComponent<HUD_GameToUnity>().ToggleNoteBook);
        MiniMap map = topRight.AddComponent<MiniMap>();
        map.minimap = MenuChild(topRight.transform, "MiniMap");
        MiniMapClick(map, MenuChild(map.minimap.transform, "Image").AddComponent<RawImage>());
        map.spawnTransform = MenuChild(map.minimap.transform, "Spawn").AddComponent<RectTransform>();
        map.boxSelect = MenuChild(map.minimap.transform, "BoxSelect").AddComponent<Image>();
        // The map's image (blank) and the prefab of a character's dot on it (its border the first child).
        Resources.Register("MapImages/TU01", new Texture2D(64, 64));
        map.miniMapCharacters = MenuChild(Inactive("MiniMapPrefabs").transform, "Character");
        map.miniMapCharacters.AddComponent<Image>();
        MenuChild(map.miniMapCharacters.transform, "Border");
        map.inDoorsLabel = MenuChild(map.minimap.transform, "InDoors");
        map.inDoorsLabel.SetActive(false);
        // The button's name as the map's code reads it; the player clicks its icon.
        MenuChild(MenuButton(topRight.transform, "MapButton    ", map.OpenMiniMap).transform, "Icon").AddComponent<Image>();

        // The picture-in-picture views (one for each PipType, hidden until the game shows one),
        // which stopping the mission closes on a restart or an exit.
        GameObject pips = Inactive("PipManager");
        PipManager pipManager = pips.AddComponent<PipManager>();
        pipManager.m_pips = new PipViewportHandler[(int)PipManager.PipType.NUM_PIPS];
        for (int i = 0; i < pipManager.m_pips.Length; i++)
        {
            GameObject view = Child(pips, ((PipManager.PipType)i).ToString(), true);
            Pip pip = view.AddComponent<Pip>();
            pip.m_exteriorCamera = Child(view, "ExteriorCamera", true).AddComponent<Camera>();
            pip.m_interiorCamera = Child(view, "InteriorCamera", true).AddComponent<Camera>();
            pipManager.m_pips[i] = pip.m_viewport = view.AddComponent<PipViewportHandler>();
            pip.m_viewport.m_pip = pip;
            pip.m_viewport.m_borderCamera = Child(view, "BorderCamera", true).AddComponent<Camera>();
        }
        pips.SetActive(true);
    }

    static CanvasGroup PauseMenu(PauseManager pause, string name)
    {
        return MenuChild(pause.transform, name).AddComponent<CanvasGroup>();
    }

    static T NotebookPage<T>(GameObject book, string name) where T : Component
    {
        GameObject page = MenuChild(book.transform, name);
        page.SetActive(false);
        return page.AddComponent<T>();
    }

    static TextMeshProUGUI NotebookText(Component page, string name)
    {
        GameObject text = MenuChild(page.transform, name);
        text.SetActive(false);
        return text.AddComponent<TextMeshProUGUI>();
    }

    // A field the scene sets that its script keeps private ([SerializeField]).
    static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
