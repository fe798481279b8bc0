// The start's part of the level scene for what follows a mission's play: the notebook
// objectives page's prefabs (an objective's checkbox with its tick, the button over its text) and
// the map it places under the text; the mission notice (MissionInformationMenu: its background, text
// and Continue) and the scene's Fade, the cover over the level (its canvas group and the loading
// screen's parts that it hides once the level shows), which the notice resets on leaving.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Program
{
    static void AfterScene(GameUIManager manager, HudComponents hud)
    {
        NotebookObjectivesPage objectives = manager.m_notebook.GetComponent<NotebookManager>().objectivePage.GetComponent<NotebookObjectivesPage>();
        GameObject prefabs = Inactive("ObjectivePrefabs");
        RectTransform checkBox = Child(prefabs, "CheckBox", true).AddComponent<RectTransform>();
        Child(checkBox.gameObject, "Tick", false);
        Serialized(objectives, "checkBox", checkBox);
        objectives.buttonPrefab = Child(prefabs, "ObjectiveButton", true).AddComponent<RectTransform>();
        objectives.buttonPrefab.gameObject.AddComponent<Button>();
        objectives.buttonPrefab.gameObject.AddComponent<EventTrigger>();
        Serialized(objectives, "mapTransform", MenuChild(objectives.transform, "Map").AddComponent<RectTransform>());

        GameObject info = manager.m_missionInfoMenu;
        MissionInformationMenu notice = info.AddComponent<MissionInformationMenu>();
        notice.m_background = MenuChild(info.transform, "Background");
        notice.m_messageText = MenuChild(info.transform, "Message").AddComponent<TextMeshProUGUI>();
        // Laid out for the keys and the pad as the menus' pages: Continue selected, and its back.
        MenuPage(info.AddComponent<CanvasGroup>(), MenuButton(info.transform, "Continue", notice.OnContinuePressed));

        GameObject fade = new GameObject("Fade");
        Fade cover = fade.AddComponent<Fade>();
        cover.m_canvasGroup = fade.AddComponent<CanvasGroup>();
        cover.m_loadScreenComponents = MenuChild(fade.transform, "LoadScreen");
    }
}
