// Saving and loading a game through the start: in the running mission a quick save, a walk, a save
// from the pause menu, then a quick load brings the commando back where the quick save had him
// and the HUD's message says the game was loaded;
// after a restart the pause menu's save is listed in the main menu's load menu and loads from there.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class SaveGameTests
{
	[Fact]
	public void SavesMadeInTheMissionLoadThereAndFromTheLoadMenuAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(1700, "330 click FEManager/MainMenu/NewGame\n1000 key LeftControl\n1000 key S\n"
			+ "1010 key Alpha1\n1040 mouse 1200 700\n1050 mouse 1200 700 left\n1300 show COMANDO\n"
			+ "1310 key Escape\n1340 click GameUIManager/PauseMenu/MainMenu/SaveGame\n1360 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n"
			+ "1380 click GameUIManager/PauseMenu/SaveGameMenu/Back\n1400 click GameUIManager/PauseMenu/MainMenu/Continue\n"
			+ "1450 key LeftControl\n1450 key L\n1550 show HUD(Clone)/LoadSavedText\n1700 show COMANDO\n1700 show SOLDADO\n", persistent);
		string file = Regex.Match(log, @"Request save game: (\S+)").Groups[1].Value;
		int quick = log.IndexOf("[UNITYSAVEDATA] Write --> " + Path.Combine(persistent, "QS0000.SAV"));
		int walked = log.IndexOf("[SHOW] COMANDO at 1106 1110 0", quick);
		int saved = log.IndexOf("[UNITYSAVEDATA] Write --> " + Path.Combine(persistent, file), walked);
		int loaded = log.IndexOf("MapManager.Start(): Load=QS0000.SAV", saved);
		Assert.True(quick > 0 && walked > quick && saved > walked && loaded > saved);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800\n[SHOW] SOLDADO at 1100 1000 0 life 100", log.Substring(loaded));
		Assert.Contains("[SHOW] HUD(Clone)/LoadSavedText shown \"FE_GAME_LOAD\"", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);

		// The slot names its level by the campaign's title handle (MISIONES.DAT's HTIT, a GlobalText term).
		log = HostRun.Run(1000, "330 click FEManager/MainMenu/LoadGame\n340 click FEManager/LoadGameMenu/Normal\n345 show FEManager/LoadGameNormalMenu/Normal0/LevelName\n"
			+ "350 click FEManager/LoadGameNormalMenu/Normal0\n1000 show COMANDO\n", persistent);
		Assert.Contains("Normal0/LevelName shown \"TU01\"", log);
		int listed = log.IndexOf("Populate slot --> 0 (Normal) - " + file);
		loaded = log.IndexOf("MapManager.Start(): Load=" + file, listed);
		Assert.True(listed > 0 && loaded > listed);
		Assert.Contains("[SHOW] COMANDO at 1106 1110 0", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);
	}

	// A save on the pause menu's save page, then Back at once (before the slot's delayed refresh):
	// reopened, the page lists the slot with that save, and saving there again asks first and
	// writes the same file.
	[Fact]
	public void ASaveFollowedAtOnceByBackIsListedAndASecondSaveThereAsksBeforeOverwriting()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(700, "330 click FEManager/MainMenu/NewGame\n520 key Escape\n"
			+ "550 click GameUIManager/PauseMenu/MainMenu/SaveGame\n570 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n"
			+ "580 click GameUIManager/PauseMenu/SaveGameMenu/Back\n600 click GameUIManager/PauseMenu/MainMenu/SaveGame\n"
			+ "620 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n630 show GameUIManager/PauseMenu/SaveGameMenu/OverwriteGame\n"
			+ "640 click GameUIManager/PauseMenu/SaveGameMenu/OverwriteGame/Yes\n", persistent);
		string file = Regex.Match(log, @"Request save game: (\S+)").Groups[1].Value;
		int reopened = log.IndexOf("Open menu --> SaveGameMenu", log.IndexOf("Open menu --> MainMenu", log.IndexOf("Request save game")));
		string after = log.Substring(reopened);
		Assert.Contains("Populate slot --> 0 (Normal) - " + file, after);
		Assert.Contains("[SHOW] GameUIManager/PauseMenu/SaveGameMenu/OverwriteGame shown", after);
		Assert.Contains("Request save game: " + file, after);
		Assert.Single(Directory.GetFiles(persistent, "P*.SAV"));
	}

	// The commando walks past the soldier's post; saved while the soldier comes after him, and
	// loaded, the soldier goes on after him and shoots (his shooter comes back with the save).
	[Fact]
	public void ASoldierSavedWhileChasingTheCommandoChasesAndShootsHimAfterALoad()
	{
		string log = HostRun.Run(1800, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 1652 545\n"
			+ "1050 mouse 1652 545 left\n1200 key LeftControl\n1200 key S\n1210 key LeftControl\n1210 key L\n1800 show COMANDO\n");
		int loaded = log.IndexOf("Set loading state to: LoadGameFinished");
		Assert.True(loaded > 0);
		Assert.Matches(@"\[SHOW\] COMANDO at 1310 1003 0 life [1-7]", log.Substring(loaded));
		Assert.DoesNotContain("Exception", log);
	}
}
