// The start's part of the game scene that saving and loading a game reads: the HUD's load/save
// message (LoadSaveConfirmation finds it by name), its extra buttons panel, and the picture-in-picture manager with its three
// insets, which stopping the game for a load quits (their cameras stay off). A load reloads the game
// scene: the engine then unloads the old one, destroying what it held (the first scene's front end
// stays loaded, as the start keeps it).
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Program
{
    static void SaveScene(GameObject hud)
    {
        GameObject text = Child(hud, "LoadSavedText", true);
        text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<CanvasGroup>();
        // The bottom right panel's extra buttons, which a load shows or hides as saved.
        HUD_BottomRightPanel panel = hud.GetComponent<HudComponents>().m_bottomRight;
        panel.m_additionals = Child(panel.gameObject, "Additionals", false).AddComponent<HUD_Additionals>();

        GameObject pips = Inactive("PipManager");
        PipViewportHandler[] handlers = new PipViewportHandler[(int)PipManager.PipType.NUM_PIPS];
        for (int i = 0; i < handlers.Length; i++)
        {
            GameObject view = Child(pips, "Pip" + i, true);
            Pip pip = view.AddComponent<Pip>();
            pip.m_exteriorCamera = Child(view, "Exterior", true).AddComponent<Camera>();
            pip.m_interiorCamera = Child(view, "Interior", true).AddComponent<Camera>();
            handlers[i] = view.AddComponent<PipViewportHandler>();
            handlers[i].m_pip = pip;
            handlers[i].m_borderCamera = Child(view, "Border", true).AddComponent<Camera>();
        }
        pips.AddComponent<PipManager>().m_pips = handlers;
        pips.SetActive(true);
        SceneManager.sceneUnloaded -= GameSceneUnloaded;
        SceneManager.sceneUnloaded += GameSceneUnloaded;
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

    static void GameSceneUnloaded(Scene scene)
    {
        if (scene.buildIndex == GAME_SCENE)
            foreach (GameObject root in scene.GetRootGameObjects())
                Object.DestroyImmediate(root);
    }
}
