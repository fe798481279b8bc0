// The start's part of the first scene for New Game's level selector (NewGameMenu, which New Game
// opens when more than one mission is available): a mission slot a campaign mission (its image,
// name, locked name, info, lock and complete marks; a click plays it) and Back to the main menu, in a
// column for the arrows and the pad's stick, the first slot the default selection.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static CanvasGroup LevelSelector(FEManager fe)
    {
        CanvasGroup menu = Menu(fe, "NewGameMenu");
        menu.gameObject.AddComponent<NewGameMenu>();
        Transform t = menu.transform;
        int missions = Globals.g_pGestorAplicacion.GetCampaign().GetNumMisiones();
        for (int i = 0; i < missions; i++)
        {
            GameObject node = MenuChild(t, "Mission" + i);
            MissionSlot slot = node.AddComponent<MissionSlot>();
            slot.m_levelImage = MenuChild(node.transform, "Image").AddComponent<Image>();
            slot.m_levelName = MenuText(node.transform, "Name");
            slot.m_levelNameLocked = MenuText(node.transform, "NameLocked");
            slot.m_levelInfo = MenuText(node.transform, "Info");
            slot.m_lockImage = MenuChild(node.transform, "Lock");
            slot.m_completeImage = MenuChild(node.transform, "Complete");
            UnityEventTools.AddPersistentListener(node.AddComponent<Button>().onClick, slot.Play);
        }
        MenuPage(menu, MenuButton(t, "Back", fe.OpenMenu, fe.MainMenu));
        return menu;
    }
}
