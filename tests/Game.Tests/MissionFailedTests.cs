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

	// Mission failed's buttons from a failed TU01 (the walk above): Restart puts the commando and
	// the soldier back at the start; Main menu returns to it and New Game starts TU01 again; Load
	// game lists the pause-menu save made before the walk and loads it.
	[Fact]
	public void MissionFailedsButtonsRestartReturnToTheMainMenuAndLoadASave()
	{
		const string walk = "1010 key Alpha1\n1040 mouse 1652 545\n1050 mouse 1652 545 left\n";
		string log = HostRun.Run(3200, "330 click FEManager/MainMenu/NewGame\n" + walk
			+ "3120 click GameUIManager/MissionFailed/Main/Restart\n3200 show COMANDO\n3200 show SOLDADO\n");
		Assert.Contains("[GAME] Restart game", log);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800\n[SHOW] SOLDADO at 1100 1000 0 life 100", log);

		log = HostRun.Run(3300, "330 click FEManager/MainMenu/NewGame\n" + walk
			+ "3120 click GameUIManager/MissionFailed/Main/MainMenu\n3200 click FEManager/MainMenu/NewGame\n3300 show COMANDO\n");
		int menu = log.IndexOf("[FEMANAGER] Enable new menu --> MainMenu", log.IndexOf("[GAME] Quit game"));
		Assert.True(menu > 0 && log.IndexOf("MapManager.Start(): BaseName=TU01", menu) > menu);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", log);

		log = HostRun.Run(3200, "330 click FEManager/MainMenu/NewGame\n900 key Escape\n920 click GameUIManager/PauseMenu/MainMenu/SaveGame\n"
			+ "940 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n990 click GameUIManager/PauseMenu/SaveGameMenu/Back\n"
			+ "1000 click GameUIManager/PauseMenu/MainMenu/Continue\n" + walk
			+ "3120 click GameUIManager/MissionFailed/Main/LoadGame\n3140 click GameUIManager/MissionFailed/LoadGame/Normal0\n3200 show COMANDO\n");
		Assert.Contains("MapManager.Start(): Load=P0000019.SAV", log);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", log.Substring(log.IndexOf("[LOADSAVESLOT] Load slot --> 0")));
		Assert.DoesNotContain("Exception", log);
	}
}
