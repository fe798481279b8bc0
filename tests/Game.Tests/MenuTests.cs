// The front-end menus' jobs, through the start with the player's input: clicks on the menus'
// objects and keys, across a restart where a job keeps something.
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	const string Options = "10 click FEManager/MainMenu/Options\n";

	[Fact]
	public void AResolutionAppliedOnTheVideoPageIsInForceAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		HostRun.Run(50, Options + "20 click FEManager/OptionsMenu/Video\n30 click FEManager/OptionsVideoMenu/Resolution/Previous\n40 click FEManager/OptionsVideoMenu/Apply\n", persistent);
		Assert.Contains("Set resolution = w:1600  - h:900", HostRun.Run(5, null, persistent));
	}

	[Fact]
	public void AKeyReboundAndAppliedIsStillBoundAfterARestart()
	{
		string persistent = HostRun.NewPersistentFolder();
		string controls = Options + "20 click FEManager/OptionsMenu/Controls\n";
		HostRun.Run(70, controls + "30 click FEManager/OptionsControlsKeyboardMenu/List/JVK_BOTON_DISFRAZSOLDADO\n40 key Minus\n50 click FEManager/OptionsControlsKeyboardMenu/Apply\n60 click FEManager/OptionsApplyKeyBind/Yes\n", persistent);
		// After the restart, Apply saves the bindings in force.
		HostRun.Run(40, controls + "30 click FEManager/OptionsControlsKeyboardMenu/Apply\n", persistent);
		string tests = Application.persistentDataPath;
		Application.persistentDataPath = persistent;
		KeyBindActions saved = null;
		LoadSaveKeybinds.Load(ref saved);
		Application.persistentDataPath = tests;
		Assert.Equal(3, saved.configurableKeyBinds[KeyCode.Minus].id);
		Assert.False(saved.configurableKeyBinds.ContainsKey(KeyCode.U));
	}

	[Fact]
	public void ASaveDeletedFromTheLoadMenuIsGoneFromTheList()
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
		string log = HostRun.Run(40, "10 click FEManager/MainMenu/LoadGame\n20 click FEManager/LoadGameMenu/Normal0/Delete\n30 click FEManager/LoadGameMenu/DeleteGame/Yes\n", persistent);
		Assert.Contains("Populate slot --> 0 (Normal) - " + name, log);
		Assert.Contains("Populate slot --> 0 (Normal) Empty", log);
		Assert.False(File.Exists(Path.Combine(persistent, name)));
	}

	[Fact]
	public void YesOnTheExitMenuQuitsTheGame()
	{
		string log = HostRun.Run(40, "10 click FEManager/MainMenu/Exit\n20 click FEManager/ExitGameMenu/Yes\n30 key Escape\n");
		string exit = "[FEMANAGER] Enable new menu --> ExitGameMenu";
		Assert.Contains(exit, log);
		Assert.DoesNotContain("Enable new menu --> MainMenu", log.Substring(log.IndexOf(exit)));
	}
}
