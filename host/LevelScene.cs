// The start's part when SceneLoad loads the game scene (build index 1): the objects that scene
// holds, each with the fields its script uses, its art blank placeholders.
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program
{
    const int GAME_SCENE = 1, VIEWS = 4;
    // Each view's pivot, where the map's origin lies in its background (pixels): the pivots of the
    // exterior's cameras turned 0, 90, 180 and 270 degrees (TU02's ESC0.ESC, data/pack.py).
    static readonly Vector2[] PIVOTS = { new Vector2(0, 1285.6f), Vector2.zero, new Vector2(2000, 0), new Vector2(2000, 1285.6f) };

    static void LevelScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex != GAME_SCENE)
            return;
        string dir = LevelSelect.s_mapFolder, mission = LevelSelect.s_mapMission;
        SavedMap(ref dir, ref mission);

        // The scene's camera, event system and input manager (the first scene's went with it).
        SceneCamera();
        SceneEventSystem();
        SceneInputManager();

        // The level prefab that OriginalGame.LoadAssets loads: a placeholder holding its LevelData.
        GameObject level = new GameObject(dir + "_" + mission + ".level");
        level.SetActive(false);
        LevelData data = level.AddComponent<LevelData>();
        // The level's 3D models (ABI), blank: the commando's, which his animation file names.
        data.m_abiFiles = new[] { new LevelData.AbiEntry { m_name = "DATA\\ANIMS\\ABI\\COMANDO", m_geometries = new GameObject[0], m_animations = new AnimationClip[0], m_animationIndex = new int[0], m_boneNames = new string[0] } };
        data.m_mbiFiles = new LevelData.MbiEntry[0];
        data.m_grlFiles = new LevelData.GrlEntry[0];
        data.m_breadCrumbs = new LevelData.BreadCrumb[0];
        data.m_disableInViews = new LevelData.DisableBichoInViewEntry[0];
        Addressables.Register(level.name, level);

        // The map camera and the transforms it moves.
        GameObject camera = Inactive("MapCamera");
        MapCamera mapCamera = camera.AddComponent<MapCamera>();
        GameObject world = new GameObject("World");
        world.AddComponent<World>().m_mainCamera = Camera.main;
        mapCamera.m_worldTransform = world.transform;
        mapCamera.m_preCamTransform = new GameObject("PreCam").transform;
        mapCamera.m_postCamTransform = new GameObject("PostCam").transform;
        mapCamera.m_MainCamera = Camera.main;
        mapCamera.m_collisionPrimitvesLayers = new int[VIEWS];
        mapCamera.m_WorldCamera = Child(camera, "WorldCamera", true).AddComponent<Camera>();
        mapCamera.m_shadowCamera = Child(camera, "ShadowCamera", true).AddComponent<Camera>();
        mapCamera.m_forgroundCamera = Child(camera, "ForegroundCamera", true).AddComponent<Camera>();
        mapCamera.m_depthCamera = Child(camera, "DepthCamera", true).AddComponent<Camera>();
        mapCamera.m_shadowRenderTextureCamera = Child(camera, "ShadowTextureCamera", true).AddComponent<Camera>();
        // The weather's particles, off until the map rains or snows.
        mapCamera.rainParticles = Child(camera, "RainParticles", false);
        mapCamera.snowParticles = Child(camera, "SnowParticles", false);
        ViewScene(mapCamera);
        camera.SetActive(true);

        // The HUD prefab (an asset: kept under an inactive holder): its root, tooltip and the
        // panels the game's code reads (the panels stay hidden).
        GameObject prefabs = Inactive("LevelPrefabs");
        GameObject hud = Child(prefabs, "HUD", true);
        hud.AddComponent<RectTransform>();
        HudComponents components = hud.AddComponent<HudComponents>();
        components.m_mainCanvas = hud.AddComponent<Canvas>();
        components.m_characterSelect = Child(hud, "CharacterSelect", false).AddComponent<HUD_CharacterSelect>();
        components.m_bottomRight = Child(hud, "BottomRight", false).AddComponent<HUD_BottomRightPanel>();
        components.m_bottomRight.m_items = new HudItem[0];
        GameObject actions = Child(components.m_bottomRight.gameObject, "ActionPanelMulti", true);
        components.m_bottomRight.m_actionPanelMulti = actions.AddComponent<HUD_ActionPanelMulti>();
        HUD_ActionPopoutMenu popout = Child(actions, "Popout", false).AddComponent<HUD_ActionPopoutMenu>();
        popout.m_buttons = new HUD_ActionPopupElement[8];
        for (int i = 0; i < popout.m_buttons.Length; i++)
        {
            GameObject button = Child(popout.gameObject, "Button" + i, false);
            button.AddComponent<Image>();
            popout.m_buttons[i] = button.AddComponent<HUD_ActionPopupElement>();
            popout.m_buttons[i].m_IconImage = Child(button, "Icon", true).AddComponent<Image>();
        }
        components.m_bottomRight.m_actionPanelMulti.m_menu = popout;
        components.clockUI = Child(hud, "Clock", true);
        components.tooltip = Child(hud, "Tooltip", false).AddComponent<RectTransform>();
        hud.AddComponent<HUD_GameToUnity>().m_bottomRightPanel = components.m_bottomRight;
        PlayHud(components);

        // The game UI: its Start makes the HUD from the prefab; the loading screen's bar and texts
        // and the game's menu screens (hidden).
        GameObject ui = Inactive("GameUIManager");
        GameUIManager manager = ui.AddComponent<GameUIManager>();
        manager.m_hudPrefabDesktop = manager.m_hudPrefabConsole = hud;
        manager.m_UICamera = Camera.main;
        manager.skipButtons = new[] { Child(ui, "SkipConsole", false), Child(ui, "SkipDesktop", false) };
        manager.levelName = Child(ui, "LevelName", true).AddComponent<TextMeshProUGUI>();
        manager.subtitleText = Child(ui, "Subtitle", true).AddComponent<TextMeshProUGUI>();
        manager.briefingText = Child(ui, "Briefing", true).AddComponent<TextMeshProUGUI>();
        manager.background = Child(ui, "Background", true).AddComponent<RawImage>();
        manager.loadingBar = Child(ui, "LoadingBar", true).AddComponent<Image>();
        manager.sparkTransform = Child(ui, "Spark", true).AddComponent<RectTransform>();
        manager.m_pauseMenu = Child(ui, "PauseMenu", false);
        manager.m_missionCompletedMenu = Child(ui, "MissionCompleted", false);
        manager.m_missionFailedMenu = Child(ui, "MissionFailed", false);
        manager.m_missionInfoMenu = Child(ui, "MissionInfo", false);
        manager.m_scoreMenu = Child(ui, "Score", false);
        manager.m_notebook = Child(ui, "Notebook", true);
        manager.m_bonusBook = Child(ui, "BonusBook", false);
        manager.m_breadcrumb = Child(ui, "Breadcrumb", false);
        EndScene(manager);
        PauseScene(manager, components);
        SaveScene(manager, components);
        PadScene(manager, components);
        AfterScene(manager, components);
        HudScene(components);
        HintScene(data, manager);
        MiniMapScene(data, mission);
        ui.SetActive(true);

        // The map list with the chosen map and its four views (one for each quarter turn), their
        // art blank placeholders; the map manager with a constructor for each view (its
        // background, foreground, masks and shadow masks). The manager's Start starts the game.
        GameObject maps = new GameObject("MapData");
        MapEntry entry = Child(maps, mission, true).AddComponent<MapEntry>();
        entry.m_Directory = dir;
        entry.m_missionBaseName = mission;
        entry.m_y64Name = "ESC0.Y64";
        entry.m_Allies = new string[0];
        entry.m_bonusBookAssetRef = new AssetReference();
        entry.m_changeBlocks = new MapEntry.ChangeBlock[0];
        entry.m_pegotesBlocks = new MapEntry.PegotesPatch[0];
        entry.Views = new MapEntry.MapEntryView[VIEWS];
        entry.m_shadowTextures = new AssetReference[VIEWS];
        entry.m_lightingPrefabs = new AssetReference[VIEWS];
        GameObject mapManager = Inactive("MapManager");
        ViewConstructor[] views = new ViewConstructor[VIEWS];
        for (int i = 0; i < VIEWS; i++)
        {
            entry.Views[i] = new MapEntry.MapEntryView {
                m_TextureLabelReference = new AssetLabelReference { labelString = level.name + ".background" + i },
                m_MaskLabelReference = new AssetLabelReference { labelString = level.name + ".masks" + i },
                m_maskLookupReference = new AssetReference(),
                m_bitmapSizes = new Vector2Int(2048, 2048), m_tileSizes = Vector2Int.one, m_giro = 90 * i, m_viewPivot = PIVOTS[i] };
            entry.m_shadowTextures[i] = new AssetReference();
            entry.m_lightingPrefabs[i] = new AssetReference();
            GameObject view = Child(mapManager, "View" + i, true);
            views[i] = view.AddComponent<ViewConstructor>();
            views[i].m_view = i;
            views[i].m_BackgroundObject = Child(view, "Background", true);
            views[i].m_BackgroundObject.AddComponent<MeshCollider>();
            views[i].m_ForegroundObject = Child(view, "Foreground", true);
            views[i].m_MasksObject = Child(view, "Masks", true);
            views[i].m_ShadowMasksObject = Child(view, "ShadowMasks", true);
        }
        maps.AddComponent<MapData>().m_maps = new[] { entry };
        mapManager.AddComponent<MapManager>().m_views = views;
        mapManager.SetActive(true);
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
