// Starts the game once for the tests the way the start (host/) does: the pack and the achievement
// ids in the data folder, then host's Program.Start (the OriginalGame object and the front end), a
// few frames of the loop.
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
		File.Copy(Path.Combine(HostRun.DataFolder, "ACHIEVEMENTS.TXT"), Path.Combine(root, "data", "ACHIEVEMENTS.TXT"));
		Program.Start(Path.Combine(root, "data"), Path.Combine(root, "persistent"));
		EngineLoop.RunFrames(2);
	}
}
