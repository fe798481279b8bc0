// Starts the game once for the tests the way the start (host/) does: the pack in the data folder,
// the OriginalGame object and the front end, a few frames of the engine stand-in's loop.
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
		FrontEnd();
		EngineLoop.RunFrames(2);
	}

	// The first scene's front end, as host/ creates it.
	static void FrontEnd()
	{
		new GameObject("CommonPersistent").AddComponent<CommonPersistent>();
		GameObject events = new GameObject("EventSystem");
		events.AddComponent<UnityEngine.EventSystems.EventSystem>();
		events.AddComponent<InputModuleOverride>();
		new GameObject("FEManagerIntro").AddComponent<FEManagerIntro>();
		GameObject fe = new GameObject("FEManager");
		fe.AddComponent<AudioUI>();
		FEManager manager = fe.AddComponent<FEManager>();
		manager.MainMenu = Menu(fe, "MainMenu");
		manager.MainMenu.gameObject.AddComponent<MainMenu>();
		manager.ExitGameMenu = Menu(fe, "ExitGameMenu");
	}

	static CanvasGroup Menu(GameObject fe, string name)
	{
		GameObject menu = new GameObject(name);
		menu.transform.SetParent(fe.transform, false);
		return menu.AddComponent<CanvasGroup>();
	}
}
