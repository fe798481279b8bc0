// Saving and loading a game through the start: in the running mission a quick save and a save from
// the pause menu, then a quick load; after a restart the pause menu's save is listed in the main
// menu's load menu and loads from there.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class SaveGameTests
{
	[Fact]
	public void SavesMadeInTheMissionLoadThereAndFromTheLoadMenuAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(1100, "330 click FEManager/MainMenu/NewGame\n600 key LeftControl\n600 key S\n"
			+ "650 key Escape\n680 click GameUIManager/PauseMenu/MainMenu/SaveGame\n700 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n"
			+ "720 click GameUIManager/PauseMenu/SaveGameMenu/Back\n740 click GameUIManager/PauseMenu/MainMenu/Continue\n"
			+ "800 key LeftControl\n800 key L\n", persistent);
		string file = Regex.Match(log, @"Request save game: (\S+)").Groups[1].Value;
		int quick = log.IndexOf("[UNITYSAVEDATA] Write --> " + Path.Combine(persistent, "QS0000.SAV"));
		int saved = log.IndexOf("[UNITYSAVEDATA] Write --> " + Path.Combine(persistent, file), quick);
		int loaded = log.IndexOf("MapManager.Start(): Load=QS0000.SAV", saved);
		Assert.True(quick > 0 && saved > quick && loaded > saved);
		Assert.Contains("Set loading state to: LoadGameFinished", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);

		log = HostRun.Run(700, "330 click FEManager/MainMenu/LoadGame\n340 click FEManager/LoadGameMenu/Normal0\n", persistent);
		int listed = log.IndexOf("Populate slot --> 0 (Normal) - " + file);
		loaded = log.IndexOf("MapManager.Start(): Load=" + file, listed);
		Assert.True(listed > 0 && loaded > listed);
		Assert.Contains("Set loading state to: LoadGameFinished", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);
	}
}
