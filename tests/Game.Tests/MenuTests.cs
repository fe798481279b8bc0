// The front-end menus' jobs, through the start with the player's input: clicks on the menus'
// objects and keys, once the intro movies have ended, across a restart where a job keeps something.
using System.IO;
using System.Linq;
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

	[Fact]
	public void ASaveDeletedFromEitherSlotTypeIsGoneFromTheList()
	{
		GameStart.Ensure();
		string name = Globals.g_pGlobalInfo.GetNameFileSlot(0);
		ISavRW w = new SavW(name);
		new UnitySaveData.Metadata().Serialise(w);
		w.savType(0);
		w.End();
		string persistent = HostRun.NewPersistentFolder();
		Directory.CreateDirectory(persistent);
		File.Move(UnitySaveData.GetUnityName(name), Path.Combine(persistent, name));
		// Listed in both a Latest and a Normal slot: deleted from the Latest one, then from the Normal one.
		string log = Run(persistent, "click FEManager/MainMenu/LoadGame", "click FEManager/LoadGameMenu/Latest0/Delete", "click FEManager/LoadGameMenu/DeleteGame/Yes",
			"click FEManager/LoadGameMenu/Normal0/Delete", "click FEManager/LoadGameMenu/DeleteGame/Yes");
		Assert.Contains("Populate slot --> 0 (Latest) - " + name, log);
		Assert.Contains("Populate slot --> 0 (Latest) Empty", log);
		Assert.Contains("Populate slot --> 0 (Normal) Empty", log);
		Assert.False(File.Exists(Path.Combine(persistent, name)));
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
