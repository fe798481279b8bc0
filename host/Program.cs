// The start: does the engine's part of starting the game, as the first scene would, and no more.
// Usage: Host <data folder (streamingAssetsPath, holds BASE.PCK)> [persistentDataPath] [frames]
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Host <data folder> [persistent data folder] [frames]");
            return 2;
        }
        Application.streamingAssetsPath = Path.GetFullPath(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-persistent"));
        Directory.CreateDirectory(Application.persistentDataPath);
        int frames = args.Length > 2 ? int.Parse(args[2]) : 60;

        // The first scene's camera and game object (its default preferences, then the game itself).
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject game = new GameObject("OriginalGame");
        game.AddComponent<GameDefaultPrefs>();
        game.AddComponent<OriginalGame>();
        EngineLoop.RunFrames(frames);
        return 0;
    }
}
