// The start's part of the game scene's end screens: the mission complete and mission failed menus
// and the score screen on GameUIManager's menu objects, each with the fields its script uses.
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
}
