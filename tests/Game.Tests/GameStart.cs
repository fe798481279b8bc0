// Starts the game once for the tests the way the start (host/) does: the repo's data folder (its
// BASE.PCK), then host's Program.Start (the OriginalGame object and the front end), a few frames of the loop.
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
		Program.Start(HostRun.DataFolder, Path.Combine(root, "persistent"));
		EngineLoop.RunFrames(2);
	}
}
