// Starts the game once for the tests the way the start (host/) does: the pack in the data folder,
// the OriginalGame object, a few frames of the engine stand-in's loop.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameStart
{
	static bool s_started;

	public static void Ensure()
	{
		if (s_started)
			return;
		s_started = true;
		string root = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
		StartPack.Write(Path.Combine(root, "data"));
		Application.streamingAssetsPath = Path.Combine(root, "data");
		Application.persistentDataPath = Path.Combine(root, "persistent");
		Directory.CreateDirectory(Application.persistentDataPath);
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject game = new GameObject("OriginalGame");
		game.AddComponent<GameDefaultPrefs>();
		game.AddComponent<OriginalGame>();
		EngineLoop.RunFrames(2);
	}
}
