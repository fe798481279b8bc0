// Saving and loading a game through the start: a quick save in the running mission, a quick load,
// then after a restart the save listed in the main menu's load menu and loaded from there.
using Xunit;

public class SaveGameTests
{
	[Fact]
	public void AQuickSaveLoadsInTheMissionAndFromTheLoadMenuAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(1100, "20 click FEManager/MainMenu/NewGame\n"
			+ "700 key LeftControl\n700 key S\n800 key LeftControl\n800 key L\n", persistent);
		int saved = log.IndexOf("[UNITYSAVEDATA] Write --> " + System.IO.Path.Combine(persistent, "QS0000.SAV"));
		int loaded = log.IndexOf("MapManager.Start(): Load=QS0000.SAV", saved);
		Assert.True(saved > 0 && loaded > saved);
		Assert.Contains("Set loading state to: LoadGameFinished", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);

		log = HostRun.Run(700, "330 click FEManager/MainMenu/LoadGame\n340 click FEManager/LoadGameMenu/Quick0\n", persistent);
		int listed = log.IndexOf("Populate slot --> 0 (Quick) - QS0000.SAV");
		loaded = log.IndexOf("MapManager.Start(): Load=QS0000.SAV", listed);
		Assert.True(listed > 0 && loaded > listed);
		Assert.Contains("Set loading state to: LoadGameFinished", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);
	}
}
