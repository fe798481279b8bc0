// The start's part of the level scene for what follows a mission's play (issue 22): the notebook
// objectives page's prefabs (an objective's checkbox with its tick, the button over its text) and
// the map it places under the text.
using System.Reflection;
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
    }
}
