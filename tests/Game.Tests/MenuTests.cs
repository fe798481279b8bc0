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
	public void AResolutionAppliedOnTheVideoPageByKeysIsInForceAfterARestart()
	{
		// The arrows move the selection and step the selected row; Return presses.
		string persistent = HostRun.NewPersistentFolder();
		Run(persistent, "key DownArrow", "key DownArrow", "key Return", "key DownArrow", "key Return", "key LeftArrow",
			"key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key Return");
		Assert.Contains("Set resolution = w:1600  - h:900", HostRun.Run(5, null, persistent));
	}

	[Fact]
	public void AMasterVolumeSetByThePointerAndAKeyIsKeptAfterARestart()
	{
		// The slider (x 860 to 1060) takes 2 at the press at x 900, then Left steps it to 1.
		string persistent = HostRun.NewPersistentFolder();
		Run(persistent, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Audio", "mouse 900 800", "click FEManager/OptionsAudioMenu/MasterVolume",
			"key LeftArrow", "click FEManager/OptionsAudioMenu/Apply");
		Assert.Contains("[SHOW] AudioListener volume 0.1", HostRun.Run(5, "4 show AudioListener\n", persistent));
		Assert.Contains("VOLGENERAL 0.1", File.ReadAllText(Path.Combine(persistent, "COMM2.CFG")));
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

	// The General tab lists the fixed keys (pause on Esc); on the Character tab the stun key (Q) is
	// rebound to Z: after a restart Z takes the commando's stun action in TU01 (see PlayTests).
	[Fact]
	public void TheStunKeyReboundOnTheCharacterTabIsInForceInTheMissionAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string keys = "FEManager/OptionsControlsKeyboardMenu/";
		string log = Run(persistent, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Controls", "click " + keys + "General", "show " + keys + "List/JVK_PAUSA/Key",
			"click " + keys + "Character", "click " + keys + "List/JVK_BOTON_ATONTAR", "key Z", "click " + keys + "Apply", "click FEManager/OptionsApplyKeyBind/Yes");
		Assert.Contains("List/JVK_PAUSA/Key shown \"Esc\"", log);
		log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 key Z\n1060 mouse 1189 545\n1070 mouse 1189 545 left\n1300 show SOLDADO\n", persistent);
		Assert.Contains("[SHOW] SOLDADO at 1100 1000 0 life 100 stunned", log);
	}

	// A key rebound by the keys alone (Return on its row, then the new key): the prompt hands the
	// selection back to the row, so the arrows go on down the list.
	[Fact]
	public void AKeyReboundByTheKeysLeavesTheArrowsOnItsRow()
	{
		string log = Run(null, "click FEManager/MainMenu/Options", "click FEManager/OptionsMenu/Controls", "key DownArrow", "key DownArrow", "key Return",
			"key Y", "show FEManager/OptionsControlsKeyboardMenu/List/JVK_BOTON_SALIR/Key", "key DownArrow");
		Assert.Contains("Selected OptionsChangeKeyBind\n[EVENTSYSTEM] Selected JVK_BOTON_SALIR\n[SHOW] FEManager/OptionsControlsKeyboardMenu/List/"
			+ "JVK_BOTON_SALIR/Key shown \"Y\"\n[EVENTSYSTEM] Selected JVK_BOTON_EXAMINAR", log);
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
	public void TheWelcomePanelClosedStaysClosedAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string panel = "show FEManager/MainMenu/Welcome/Panel";
		Assert.Contains("Panel shown", Run(persistent, panel, "click FEManager/MainMenu/Welcome/Panel/Close", panel));
		Assert.Contains("Panel hidden", Run(persistent, panel));
	}

	// Review on the welcome panel (the store's review page) is for good: after a restart the panel
	// stays hidden.
	[Fact]
	public void TheWelcomePanelReviewedStaysClosedAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string panel = "show FEManager/MainMenu/Welcome/Panel";
		Assert.Contains("Panel hidden", Run(persistent, "click FEManager/MainMenu/Welcome/Panel/Review", panel));
		Assert.Contains("Panel hidden", Run(persistent, panel));
	}

	// Closed by the keys, the welcome panel hands the selection back to the main menu for the arrows.
	[Fact]
	public void TheWelcomePanelClosedByTheKeysLeavesTheArrowsOnTheMainMenu()
	{
		string log = Run(null, "key RightArrow", "key Return", "key DownArrow");
		Assert.Contains("Selected Close\n[EVENTSYSTEM] Selected NewGame\n[EVENTSYSTEM] Selected LoadGame", log);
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
	public void WithThePadInUseControlsOpensThePadsPageAndBLeavesIt()
	{
		// Down to Options, A; down to Controls, A; then B (XBOX_X_Button in the game's input settings).
		string down = "pad Vertical_Joy-", a = "pad XBOX_B_Button";
		string log = Run(null, down, down, down, a, down, down, down, down, a, "pad XBOX_X_Button");
		string page = "[FEMANAGER] Enable new menu --> OptionsControlsXboxMenu";
		Assert.Contains(page, log);
		Assert.Contains("Enable new menu --> OptionsMenu", log.Substring(log.IndexOf(page)));
		Assert.DoesNotContain("Exception", log);
	}

	// With TU01 completed New Game opens the level selector: by pad, the stick goes down from its
	// first slot to PA's and A starts it (the first push takes the menus for the pad); there a pad
	// button takes up the pad, whose HUD selects the mission's default character, the commando.
	[Fact]
	public void ThePadsStickMovesTheLevelSelectorsSlotsAndAStartsPAWhosePadHUDSelectsItsDefaultCharacter()
	{
		string persistent = HostRun.NewPersistentFolder();
		HostRun.Run(1400, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 200 540\n1050 mouse 200 540 left\n", persistent);
		string log = HostRun.Run(520, "330 pad Vertical_Joy+\n340 pad XBOX_B_Button\n350 pad Vertical_Joy-\n360 pad XBOX_B_Button\n480 pad XBOX_B_Button\n", persistent);
		Assert.Contains("Selected Mission0\n[EVENTSYSTEM] Selected Mission1", log);
		Assert.Contains("[SetCurrentCharacterId] --> 1\nSelect --> COMANDO", log.Substring(log.IndexOf("MapManager.Start(): BaseName=PA Dir=PA")));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void YesOnTheExitMenuByPadQuitsTheGame()
	{
		// The first push takes the menus for the pad; four more go down to Exit; A (XBOX_B_Button in
		// the game's input settings) presses, and Yes is the Exit menu's default.
		string log = Run(null, "pad Vertical_Joy-", "pad Vertical_Joy-", "pad Vertical_Joy-", "pad Vertical_Joy-", "pad Vertical_Joy-", "pad XBOX_B_Button", "pad XBOX_B_Button");
		Assert.Contains("[FEMANAGER] Enable new menu --> ExitGameMenu", log);
		Assert.Contains("[START] The game quit at frame 380", log);
	}
}
