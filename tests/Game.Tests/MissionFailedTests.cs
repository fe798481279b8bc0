using System.Text.RegularExpressions;
using Xunit;

public class MissionFailedTests
{
	// The commando walks into the soldier's view (as in PlayTests); the soldier shoots him until
	// he dies, near frame 2850, and TU01 fails, near frame 3090.
	[Fact]
	public void TheCommandoShotDeadFailsTU01AndShowsMissionFailed()
	{
		string log = HostRun.Run(3120, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 1652 545\n1050 mouse 1652 545 left\n3000 show COMANDO\n");
		Assert.Contains("[SHOW] COMANDO at 1310 1003 0 life 0", log);
		Assert.Contains("[GAMEUIMANAGER] ActivateMissionFailedMenu", log);
		Assert.DoesNotContain("Exception", log);
	}

	// Mission failed's Restart and Main menu from a failed TU01 (the walk above): Restart puts the
	// commando and the soldier back at the start; Main menu returns to it and New Game starts TU01 again.
	[Fact]
	public void MissionFailedsRestartAndMainMenuButtons()
	{
		string log = HostRun.Run(3200, "330 click FEManager/MainMenu/NewGame\n" + Walk
			+ "3120 click GameUIManager/MissionFailed/Main/Restart\n3200 show COMANDO\n3200 show SOLDADO\n");
		Assert.Contains("[GAME] Restart game", log);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800\n[SHOW] SOLDADO at 1100 1000 0 life 100", log);

		log = HostRun.Run(3300, "330 click FEManager/MainMenu/NewGame\n" + Walk
			+ "3120 click GameUIManager/MissionFailed/Main/MainMenu\n3200 click FEManager/MainMenu/NewGame\n3300 show COMANDO\n");
		int menu = log.IndexOf("[FEMANAGER] Enable new menu --> MainMenu", log.IndexOf("[GAME] Quit game"));
		Assert.True(menu > 0 && log.IndexOf("MapManager.Start(): BaseName=TU01", menu) > menu);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", log);
	}

	const string Walk = "1010 key Alpha1\n1040 mouse 1652 545\n1050 mouse 1652 545 left\n";

	// Four saves (three quick saves and a pause-menu save): TU01 failed, the keys open Load game (Down,
	// Return): one list, the latest saves, all four (a slot for each save the game keeps); Escape
	// returns to the main page, and Load game again and the fourth (Down three times, Return) loads;
	// after a restart the main menu's latest list lists and loads it too.
	[Fact]
	public void MissionFailedsLoadPageListsAndLoadsTheFourthSave()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(3235, "330 click FEManager/MainMenu/NewGame\n500 key LeftControl\n500 key S\n530 key LeftControl\n"
			+ "530 key S\n560 key LeftControl\n560 key S\n600 key Escape\n620 click GameUIManager/PauseMenu/MainMenu/SaveGame\n"
			+ "640 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n650 click GameUIManager/PauseMenu/SaveGameMenu/Back\n"
			+ "670 click GameUIManager/PauseMenu/MainMenu/Continue\n" + Walk + "3120 key DownArrow\n3125 key Return\n"
			+ "3135 key Escape\n3145 key DownArrow\n3150 key Return\n3160 key DownArrow\n3165 key DownArrow\n3170 key DownArrow\n3175 key Return\n", persistent);
		Assert.Contains("Selected Restart\n[EVENTSYSTEM] Selected LoadGame\n[EVENTSYSTEM] Selected Latest0\n", log);
		string fourth = Regex.Match(log, @"Latest3 Populate slot --> 3 \(Latest\) - (\S+)").Groups[1].Value;
		Assert.Contains("MapManager.Start(): Load=" + fourth + "\n", log);
		log = HostRun.Run(450, "330 click FEManager/MainMenu/LoadGame\n340 click FEManager/LoadGameMenu/Latest3\n", persistent);
		fourth = Regex.Match(log, @"Latest3 Populate slot --> 3 \(Latest\) - (\S+)").Groups[1].Value;
		Assert.Contains("MapManager.Start(): Load=" + fourth + "\n", log);
		Assert.DoesNotContain("Exception", log);
	}
}
