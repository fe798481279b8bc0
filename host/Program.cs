// The start: does the engine's part of starting the game, as the first scene would, and no more.
// Usage: Host <data folder (streamingAssetsPath, holds BASE.PCK)> [persistentDataPath] [frames] [--input FILE]
using System;
using System.IO;
using UnityEngine;

public static partial class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Host <data folder> [persistent data folder] [frames]");
            return 2;
        }
        int frames = args.Length > 2 ? int.Parse(args[2]) : 60;
        string input = args.Length > 4 && args[3] == "--input" ? args[4] : null;
        Start(args[0], args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-persistent"));
        Run(frames, input);
        return 0;
    }

    // The engine's start: the application's folders, then what the first scene holds.
    public static void Start(string data, string persistent)
    {
        Application.streamingAssetsPath = Path.GetFullPath(data);
        Application.persistentDataPath = Path.GetFullPath(persistent);
        Directory.CreateDirectory(Application.persistentDataPath);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += LevelScene;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (scene.buildIndex == 0) FirstScene(); };
        FirstScene();
    }

    // What the first scene holds; made again when a return to the main menu loads it again (the
    // objects kept across loads then find their first copy and remove themselves).
    static void FirstScene()
    {
        // The scene's camera and game object (its default preferences, then the game itself).
        SceneCamera();
        GameObject game = new GameObject("OriginalGame");
        game.AddComponent<GameDefaultPrefs>();
        game.AddComponent<OriginalGame>();
        FrontEnd();
        InputObjects();
        IntroVideo();
    }

    // A scene's main camera, and its event system with the game's input module.
    static void SceneCamera()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    static void SceneEventSystem()
    {
        GameObject events = new GameObject("EventSystem");
        events.AddComponent<UnityEngine.EventSystems.EventSystem>();
        events.AddComponent<InputModuleOverride>();
    }

    // The first scene's front end: the objects its MonoBehaviours look up, with the components
    // their code needs, and the FEManager's menus (host/Menus.cs).
    public static void FrontEnd()
    {
        new GameObject("CommonPersistent").AddComponent<CommonPersistent>();
        SceneEventSystem();
        new GameObject("FEManagerIntro").AddComponent<FEManagerIntro>();
        GameObject fe = new GameObject("FEManager");
        fe.AddComponent<AudioUI>();
        Menus(fe.AddComponent<FEManager>());
    }
}
