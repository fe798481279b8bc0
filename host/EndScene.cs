// The start's part of the game scene's end screens: the mission complete and mission failed menus
// and the score screen on GameUIManager's menu objects, each with the fields its script uses, their
// buttons wired as the scene wires them.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    const int MEDAL_CATEGORIES = 9, INFO_PANELS = 3;

    static void EndScene(GameUIManager manager)
    {
        manager.m_missionCompletedMenu.AddComponent<MissionCompleteMenu>();

        GameObject failed = manager.m_missionFailedMenu;
        MissionFailedMenu failedMenu = failed.AddComponent<MissionFailedMenu>();
        failedMenu.m_background = Child(failed, "Background", false);
        failedMenu.m_mainMenu = Child(failed, "Main", true).AddComponent<CanvasGroup>();
        failedMenu.m_loadGameMenu = Child(failed, "LoadGame", false).AddComponent<CanvasGroup>();
        failedMenu.m_messageText = Child(failed, "Message", true).AddComponent<TextMeshProUGUI>();
        failedMenu.m_selectButton = Child(failed, "Select", true);
        FailedPages(failedMenu);

        // The score screen: its medal (an asset: kept under an inactive holder), a spawn point and
        // a panel for each medal category, the info panels and their texts.
        GameObject score = manager.m_scoreMenu;
        score.AddComponent<CanvasGroup>();
        ScoringUI scoring = score.AddComponent<ScoringUI>();
        scoring.medalPrefab = Child(Inactive("ScorePrefabs"), "Medal", true);
        scoring.medalPrefab.AddComponent<Image>();
        scoring.medalAmount = new int[MEDAL_CATEGORIES];
        scoring.medalSpawnLoc = new Transform[MEDAL_CATEGORIES];
        scoring.medalPanels = new GameObject[MEDAL_CATEGORIES];
        for (int i = 0; i < MEDAL_CATEGORIES; i++)
        {
            scoring.medalPanels[i] = Child(score, "MedalPanel" + i, true);
            scoring.medalSpawnLoc[i] = Child(scoring.medalPanels[i], "Medals", true).transform;
        }
        scoring.infoPanels = new GameObject[INFO_PANELS];
        for (int i = 0; i < INFO_PANELS; i++)
            scoring.infoPanels[i] = Child(score, "InfoPanel" + i, true);
        scoring.elapsedTime = Child(scoring.infoPanels[0], "Time", true).AddComponent<TextMeshProUGUI>();
        scoring.difficultyLevel = Child(scoring.infoPanels[1], "Difficulty", true).AddComponent<TextMeshProUGUI>();
        scoring.timesLoaded = Child(scoring.infoPanels[2], "Loaded", true).AddComponent<TextMeshProUGUI>();
    }

    // Mission failed's pages: the main one (Restart, Load game, Main menu, in a column for the keys and
    // the pad) and the load page. The failed menu opens only these two and the load page's Back (and
    // Escape, MissionFailedLoadGameMenu) returns to the main one, so the load page is one list: the
    // latest saves (all, newest first) as the main menu's Load Game opens them, listed again each time
    // the page shows (LoadSaveMenu.OnEnable); its slots in a column, each slot's Delete to its right,
    // the delete question, Back below; the first slot its default selection.
    static void FailedPages(MissionFailedMenu menu)
    {
        Transform t = menu.m_mainMenu.transform;
        Button[] buttons = { MenuButton(t, "Restart", menu.OnRestartPressed), MenuButton(t, "LoadGame", menu.OnLoadGamePressed), MenuButton(t, "MainMenu", menu.OnMainMenuPressed) };
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].transform.localPosition = new Vector3(0, -60 * i, 0);
        menu.m_mainMenu.gameObject.AddComponent<NavigationScreen>().m_defaultSelection = buttons[0].gameObject;

        t = menu.m_loadGameMenu.transform;
        LoadSaveMenu load = t.gameObject.AddComponent<LoadSaveMenu>();
        load.m_slotAction = LoadSaveMenu.SlotAction.Load;
        for (int i = 0; i < LatestSlots; i++)
            SaveSlot(t, load, LoadSaveSlot.SlotType.Latest, i);
        // The list's active slot as the scene sets it (LoadSaveMenu.Start expands it): the first, which
        // OnLoadGamePressed selects before the page shows, so that its select event is not sent.
        load.m_activeSlot = t.GetChild(0).GetComponent<LoadSaveSlot>();
        DeleteQuestion(load);
        Button back = MenuButton(t, "Back", menu.OnBackPressed);
        back.transform.localPosition = new Vector3(0, -60 * LatestSlots, 0);
        MenuNav(menu.m_loadGameMenu, back);
        menu.m_loadGameMenu.GetComponent<NavigationScreen>().m_defaultSelection = t.GetChild(0).gameObject;
        t.gameObject.AddComponent<MissionFailedLoadGameMenu>().m_mainMenu = menu;
    }
}
