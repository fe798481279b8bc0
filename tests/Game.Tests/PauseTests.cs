using System;
using Xunit;

// One run of the start through the jobs of the pause menu, in order: New Game once the intro has
// ended; Escape opens the pause menu, Continue resumes (Escape opens it again); Restart, Yes
// restarts TU01; Exit, Yes returns to the main menu.
public class PauseTests
{
	static readonly Lazy<string> s_log = new Lazy<string>(() => HostRun.Run(950,
		"330 click FEManager/MainMenu/NewGame\n" +
		"500 key Escape\n540 click GameUIManager/PauseMenu/MainMenu/Continue\n560 key Escape\n" +
		"600 click GameUIManager/PauseMenu/MainMenu/RestartMission\n620 click GameUIManager/PauseMenu/PauseRestartMissionMenu/Yes\n" +
		"800 key Escape\n840 click GameUIManager/PauseMenu/MainMenu/ExitGame\n860 click GameUIManager/PauseMenu/PauseExitGameMenu/Yes\n"));

	static int After(string line, int from)
	{
		int at = s_log.Value.IndexOf(line, from + 1, StringComparison.Ordinal);
		Assert.True(at > from, "expected after " + from + ": " + line + "\n" + s_log.Value);
		return at;
	}

	[Fact]
	public void EscapeOpensThePauseMenuAndContinueReturnsToTheGame()
	{
		int opened = After("[PAUSE MANAGER] Open menu --> MainMenu", After("[GAMEUIMANAGER] --> ActivatePauseMenu", 0));
		Assert.True(After("[GAMEUIMANAGER] --> ActivatePauseMenu", opened) < s_log.Value.IndexOf("[GAME] Restart game"));
	}

	[Fact]
	public void RestartRestartsTheMission()
	{
		int restarted = After("MapManager.Start(): BaseName=TU01", After("[GAME] Restart game", 0));
		After("[GAMEUIMANAGER] --> ActivatePauseMenu", After("Set loading state to: Nowt", restarted));
	}

	[Fact]
	public void ExitReturnsToTheMainMenu()
	{
		After("[FEMANAGER] Enable new menu --> MainMenu", After("[SCENELOAD] loadFE.. end", After("[GAME] Quit game", 0)));
		Assert.DoesNotContain("Exception", s_log.Value);
	}

	// The manual: F1 opens its contents, a row its category's entries, a row that entry; Escape steps back.
	[Fact]
	public void F1OpensTheManualAndAnEntry()
	{
		const string page = "GameUIManager/Notebook/Contents/", row = "click " + page + "Page1/ContentsItem(Clone)\n";
		string log = HostRun.Run(610, "330 click FEManager/MainMenu/NewGame\n500 key F1\n510 show " + page + "Title\n520 " + row +
			"530 show " + page + "Title\n540 " + row + "550 show GameUIManager/Notebook/Info/Title\n560 key Escape\n570 show " + page + "Title\n");
		int at = 0;
		foreach (string line in new[] { "Contents/Title shown \"MANUAL_MENUPRIN_1\"", "Contents/Title shown \"MANUAL_ARMAS_1\"",
			"Info/Title shown \"MANUAL_ARMAS_2\"", "Contents/Title shown \"MANUAL_ARMAS_1\"" })
			Assert.True((at = log.IndexOf(line, at + 1, StringComparison.Ordinal)) > 0, line + "\n" + log);
		Assert.DoesNotContain("Exception", log);
	}

	// With a pad in use (the help closed), the pause menu opened by Escape is worked by the pad:
	// Continue selected, the stick down twice to Exit, A opens its question (Yes selected), B goes
	// back to the main page, Start resumes the game.
	[Fact]
	public void ThePadWorksThePauseMenu()
	{
		string log = HostRun.Run(1250, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1070 pad BUTTON16\n1100 key Escape\n"
			+ "1130 pad Vertical_Joy-\n1150 pad Vertical_Joy-\n1170 pad XBOX_B_Button\n1190 pad XBOX_X_Button\n1210 pad BUTTON12\n1240 show GameUIManager/PauseMenu/MainMenu\n");
		int at = 0;
		foreach (string line in new[] { "Selected Continue", "Selected RestartMission", "Selected ExitGame", "Open menu --> PauseExitGameMenu",
			"Selected Yes", "Open menu --> MainMenu", "Selected Continue", "[SHOW] GameUIManager/PauseMenu/MainMenu hidden" })
			Assert.True((at = log.IndexOf(line, at + 1, StringComparison.Ordinal)) > 0, line + "\n" + log);
		Assert.DoesNotContain("Exception", log);
	}

	// With a pad in use (the help closed), Start during play opens the pause menu (the console HUD's
	// ConsoleEscape hands the game Escape); that press does not close it, the next Start does.
	[Fact]
	public void ThePadsStartOpensThePauseMenu()
	{
		const string menu = "[SHOW] GameUIManager/PauseMenu/MainMenu ";
		string log = HostRun.Run(1200, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1070 pad BUTTON16\n1100 pad BUTTON12\n"
			+ "1140 show GameUIManager/PauseMenu/MainMenu\n1160 pad BUTTON12\n1190 show GameUIManager/PauseMenu/MainMenu\n");
		int at = log.IndexOf(menu + "shown", log.IndexOf("[GAMEUIMANAGER] --> ActivatePauseMenu", StringComparison.Ordinal), StringComparison.Ordinal);
		Assert.True(at > 0 && log.IndexOf(menu + "hidden", at, StringComparison.Ordinal) > at, log);
		Assert.DoesNotContain("Exception", log);
	}
}
