// Runs the start (host/) as the player runs it, in a process of its own: the repo's data folder,
// a persistent folder, a number of frames and an input file; gives back what the game logged.
using System.Diagnostics;
using System.IO;

static class HostRun
{
	public static string DataFolder
	{
		get
		{
			string dir = System.AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.sln")))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "data");
		}
	}

	public static string NewPersistentFolder()
	{
		return Path.Combine(Path.GetTempPath(), "game-run-" + System.Guid.NewGuid().ToString("N"));
	}

	// input: the input file's lines (see README, "Start"), or null for none.
	public static string Run(int frames, string input = null, string persistent = null)
	{
		persistent = persistent ?? NewPersistentFolder();
		string args = "\"" + Path.Combine(System.AppContext.BaseDirectory, "Host.dll") + "\" \"" + DataFolder + "\" \"" + persistent + "\" " + frames;
		if (input != null)
		{
			string file = Path.Combine(Path.GetTempPath(), "game-input-" + System.Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, input);
			args += " --input \"" + file + "\"";
		}
		ProcessStartInfo info = new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true, RedirectStandardError = true };
		using (Process process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + error.Result;
		}
	}
}
