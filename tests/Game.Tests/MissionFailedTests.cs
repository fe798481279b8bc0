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

	// A quick save, and a pause-menu save followed at once by Back (before its slot's 0.5 s refresh);
	// TU01 failed, the keys open Load game: one list, the latest saves, lists both. They delete the
	// second (Down, Right, Return, Left, Return); Escape and Load game again list only the other,
	// which Down, Up and Return load.
	[Fact]
	public void MissionFailedsLoadPageListsTheSavesDeletesOneWithTheKeysAndLoadsTheOther()
	{
		string log = HostRun.Run(3265, "330 click FEManager/MainMenu/NewGame\n500 key LeftControl\n500 key S\n900 key Escape\n"
			+ "920 click GameUIManager/PauseMenu/MainMenu/SaveGame\n940 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n"
			+ "945 click GameUIManager/PauseMenu/SaveGameMenu/Back\n1000 click GameUIManager/PauseMenu/MainMenu/Continue\n" + Walk
			+ "3120 key DownArrow\n3125 key Return\n3135 key DownArrow\n3140 key RightArrow\n3145 key Return\n3155 key LeftArrow\n"
			+ "3160 key Return\n3170 key Escape\n3180 key DownArrow\n3185 key Return\n3195 key DownArrow\n3200 key UpArrow\n"
			+ "3205 key Return\n3265 show COMANDO\n");
		string failed = log.Substring(log.IndexOf("ActivateMissionFailedMenu"));
		Assert.Contains("Selected Restart\n[EVENTSYSTEM] Selected LoadGame\n[EVENTSYSTEM] Selected Latest0\n", failed);
		Match deleted = Regex.Match(failed, @"Selected Latest1\n.*Selected Delete\n.*Selected No\n.*Selected Yes\n.*Delete slot --> 1  - File: (\S+)");
		Assert.True(deleted.Success);
		Assert.Contains("(Latest) - P0000019.SAV", failed.Substring(0, deleted.Index));
		Assert.Contains("(Latest) - QS0000.SAV", failed.Substring(0, deleted.Index));
		string after = failed.Substring(deleted.Index + deleted.Length);
		Assert.DoesNotContain("- " + deleted.Groups[1].Value, after);
		string other = deleted.Groups[1].Value == "QS0000.SAV" ? "P0000019.SAV" : "QS0000.SAV";
		Assert.Contains("Selected Restart\n[EVENTSYSTEM] Selected LoadGame\n[EVENTSYSTEM] Selected Latest0\n[LOAD SAVE MENU]", after);
		Assert.Contains("Latest0 Populate slot --> 0 (Latest) - " + other, after);
		Assert.Contains("MapManager.Start(): Load=" + other, after);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", after.Substring(after.IndexOf("[LOADSAVESLOT] Load slot --> 0")));
		Assert.DoesNotContain("Exception", log);
	}

	// Four saves (three quick saves and a pause-menu save): TU01 failed, the load page lists all four
	// (a slot for each save the game keeps), and the fourth loads; after a restart the main menu's
	// latest list lists and loads it too.
	[Fact]
	public void MissionFailedsLoadPageListsAndLoadsTheFourthSave()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(3200, "330 click FEManager/MainMenu/NewGame\n500 key LeftControl\n500 key S\n530 key LeftControl\n"
			+ "530 key S\n560 key LeftControl\n560 key S\n600 key Escape\n620 click GameUIManager/PauseMenu/MainMenu/SaveGame\n"
			+ "640 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n650 click GameUIManager/PauseMenu/SaveGameMenu/Back\n"
			+ "670 click GameUIManager/PauseMenu/MainMenu/Continue\n" + Walk + "3120 click GameUIManager/MissionFailed/Main/LoadGame\n"
			+ "3140 click GameUIManager/MissionFailed/LoadGame/Latest3\n", persistent);
		string fourth = Regex.Match(log, @"Latest3 Populate slot --> 3 \(Latest\) - (\S+)").Groups[1].Value;
		Assert.Contains("MapManager.Start(): Load=" + fourth + "\n", log);
		log = HostRun.Run(450, "330 click FEManager/MainMenu/LoadGame\n340 click FEManager/LoadGameMenu/Latest3\n", persistent);
		fourth = Regex.Match(log, @"Latest3 Populate slot --> 3 \(Latest\) - (\S+)").Groups[1].Value;
		Assert.Contains("MapManager.Start(): Load=" + fourth + "\n", log);
		Assert.DoesNotContain("Exception", log);
	}
}
