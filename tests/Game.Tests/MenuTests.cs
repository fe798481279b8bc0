// The front-end menus' jobs, through the start with the player's input: clicks on the menus'
// objects and keys, once the intro movies have ended, across a restart where a job keeps something.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests
{
	const int MainMenuShown = 320;

	// Runs the start with one event every 10 frames from when the main menu shows.
	static string Run(string persistent, params string[] events)
	{
		string input = string.Concat(events.Select((e, i) => (MainMenuShown + 10 * i) + " " + e + "\n"));
		return HostRun.Run(MainMenuShown + 10 * events.Length + 10, input, persistent);
	}

	[Fact]
	public void AResolutionAppliedOnTheVideoPageIsInForceAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		Run(persistent, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Video", "click FEManager/OptionsVideoMenu/Resolution/Previous", "click FEManager/OptionsVideoMenu/Apply");
		Assert.Contains("Set resolution = w:1600  - h:900", HostRun.Run(5, null, persistent));
	}

	[Fact]
	public void AKeyReboundAndAppliedIsStillBoundAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		Run(persistent, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Controls", "click FEManager/OptionsControlsKeyboardMenu/List/JVK_BOTON_DISFRAZSOLDADO", "key Minus", "click FEManager/OptionsControlsKeyboardMenu/Apply", "click FEManager/OptionsApplyKeyBind/Yes");
		// After the restart, Apply saves the bindings in force.
		Run(persistent, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Controls", "click FEManager/OptionsControlsKeyboardMenu/Apply");
		string tests = Application.persistentDataPath;
		Application.persistentDataPath = persistent;
		KeyBindActions saved = null;
		LoadSaveKeybinds.Load(ref saved);
		Application.persistentDataPath = tests;
		Assert.Equal(3, saved.configurableKeyBinds[KeyCode.Minus].id);
		Assert.False(saved.configurableKeyBinds.ContainsKey(KeyCode.U));
	}

	// A quick save and a save in TU01, then back in the main menu the keys open the load menu (its
	// latest saves), select the quick save's Delete, and its question's Yes. No list offers the
	// deleted save again (each lists its saves when shown); the other save loads.
	[Fact]
	public void ASaveDeletedWithTheKeysIsGoneFromEveryListAndTheOtherStillLoads()
	{
		string persistent = HostRun.NewPersistentFolder();
		string log = HostRun.Run(1050, "330 click FEManager/MainMenu/NewGame\n500 key LeftControl\n500 key S\n520 key Escape\n"
			+ "550 click GameUIManager/PauseMenu/MainMenu/SaveGame\n570 click GameUIManager/PauseMenu/SaveGameMenu/Normal0\n"
			+ "580 click GameUIManager/PauseMenu/SaveGameMenu/Back\n670 click GameUIManager/PauseMenu/MainMenu/ExitGame\n"
			+ "690 click GameUIManager/PauseMenu/PauseExitGameMenu/Yes\n750 key DownArrow\n760 key Return\n780 key DownArrow\n"
			+ "790 key RightArrow\n800 key Return\n820 key LeftArrow\n830 key Return\n850 click FEManager/LoadGameMenu/Quick\n"
			+ "870 click FEManager/LoadGameQuickMenu/Normal\n890 click FEManager/LoadGameNormalMenu/Latest\n"
			+ "910 click FEManager/LoadGameMenu/Latest0\n1050 show COMANDO\n", persistent);
		string file = Regex.Match(log, @"Request save game: (\S+)").Groups[1].Value;
		int keys = log.IndexOf("[EVENTSYSTEM] Selected Latest0\n[EVENTSYSTEM] Selected Latest1\n[EVENTSYSTEM] Selected Delete\n"
			+ "[EVENTSYSTEM] Selected No\n[EVENTSYSTEM] Selected Yes\n[LOADSAVESLOT] Delete slot --> 1  - File: QS0000.SAV");
		Assert.True(keys > 0);
		string after = log.Substring(keys);
		Assert.DoesNotContain("- QS0000.SAV", after);
		Assert.Contains("Enable new menu --> LoadGameQuickMenu", after);
		Assert.Contains("Enable new menu --> LoadGameNormalMenu", after);
		Assert.Contains("MapManager.Start(): Load=" + file, after);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0", after);
		Assert.False(File.Exists(Path.Combine(persistent, "QS0000.SAV")));
	}

	[Fact]
	public void TheCreditsRollTheirRowsAndEscapeGoesBack()
	{
		// Credits.Start reads the rows of the language source's "Credits" category (data/I2Languages.txt).
		string log = Run(null, "click FEManager/MainMenu/Credits", "show FEManager/CreditsMenu/Scroll/Content/CreditSlot_4/Names", "key Escape");
		string credits = "[FEMANAGER] Enable new menu --> CreditsMenu";
		Assert.Contains(credits, log);
		// The last credited line too.
		Assert.Contains("CreditSlot_4/Names shown \"NAME_3|\"", log);
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("Enable new menu --> MainMenu", log.Substring(log.IndexOf(credits)));
	}

	[Fact]
	public void YesOnTheExitMenuQuitsTheGame()
	{
		string log = Run(null, "click FEManager/MainMenu/Exit", "click FEManager/ExitGameMenu/Yes", "key Escape");
		string exit = "[FEMANAGER] Enable new menu --> ExitGameMenu";
		Assert.Contains(exit, log);
		Assert.DoesNotContain("Enable new menu --> MainMenu", log.Substring(log.IndexOf(exit)));
		Assert.Contains("[START] The game quit at frame 331", log);
	}
}
