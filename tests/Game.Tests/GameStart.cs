// Starts the game once for the tests the way the start (host/) does: a copy of the repo's data folder
// (the game holds its BASE.PCK open, unshared, while HostRun's processes open the repo's), then host's Program.Start (the OriginalGame object and the front end), a few frames of the loop.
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
		string data = Path.Combine(root, "data");
		foreach (string file in Directory.GetFiles(HostRun.DataFolder, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(data, Path.GetRelativePath(HostRun.DataFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		Program.Start(data, Path.Combine(root, "persistent"));
		EngineLoop.RunFrames(2);
	}
}
