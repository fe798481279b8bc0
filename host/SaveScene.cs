// The start's part of the game scene that saving and loading a game reads: the HUD's load/save
// message (LoadSaveConfirmation finds it by name), its extra buttons panel (a load sets them), the
// action pop-out (the action buttons close it while a load leaves game mode), and the pause menu's
// save page: its slots, the overwrite and delete confirmations and Back, wired as the scene wires them.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEditor.Events;

public static partial class Program
{
    static void SaveScene(GameUIManager manager, HudComponents hud)
    {
        GameObject text = Child(hud.gameObject, "LoadSavedText", true);
        text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<CanvasGroup>();
        HUD_BottomRightPanel panel = hud.m_bottomRight;
        panel.m_additionals = Child(panel.gameObject, "Additionals", false).AddComponent<HUD_Additionals>();
        panel.m_popOutPanel = panel.m_actionPanelMulti.m_menu.gameObject;

        // The save page: a slot for each normal save, Save on the pause menu opens it.
        PauseManager pause = manager.m_pauseMenu.GetComponent<PauseManager>();
        CanvasGroup page = PauseMenu(pause, "SaveGameMenu");
        Transform t = page.transform;
        MenuButton(pause.MainMenu.transform, "SaveGame", pause.OpenMenu, page);
        LoadSaveMenu save = page.gameObject.AddComponent<LoadSaveMenu>();
        save.m_slotAction = LoadSaveMenu.SlotAction.Save;
        for (int i = 0; i < 3; i++)
            SaveSlot(t, save, LoadSaveSlot.SlotType.Normal, i);
        DeleteQuestion(save);
        save.m_OverwriteMenu = Question(t, "OverwriteGame", save.ConfirmSave, save.CloseOverwriteMenu);
        // For the keys and the pad, as the load menu's lists: Back below the slots, the first slot selected.
        Button back = MenuButton(t, "Back", pause.OpenMenu, pause.MainMenu);
        back.transform.localPosition = new Vector3(0, -180, 0);
        MenuNav(page, back);
        page.GetComponent<NavigationScreen>().m_defaultSelection = t.Find("Normal0").gameObject;
    }

    // A load names no map: the scene holds the map that the save was made in, as its header tells.
    static void SavedMap(ref string dir, ref string mission)
    {
        if (LevelSelect.s_saveGame == null)
            return;
        UnitySaveData.Metadata saved = new UnitySaveData.Metadata();
        saved.LoadFromFile(LevelSelect.s_saveGame);
        dir = saved.m_directory;
        mission = saved.m_mission;
    }
}
