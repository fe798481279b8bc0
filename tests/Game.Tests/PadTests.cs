using Xunit;

public class PadTests
{
	// Played with the mouse first (a click on the map), the pad's left bumper as its first press takes
	// up the pad: the console HUD takes over and selects TU01's default character, the sapper, and the
	// bumper moves the character wheel to the commando; (the help overlay closed by Select) the left
	// stick, held right, walks him east.
	[Fact]
	public void ThePadSelectsTheCommandoWithTheBumperAndWalksHimWithTheStick()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1000 show COMANDO\n1010 mouse 1200 700 left\n"
			+ "1040 pad BUTTON7\n1100 pad BUTTON16\n1110 pad XBOX_LS_Horizontal+ 60\n1300 show COMANDO\n");
		int start = log.IndexOf("[SHOW] COMANDO at 900 1000 0");
		int sapper = log.IndexOf("Select --> ARTIFICIERO", start);
		Assert.True(start > 0 && sapper > start && log.IndexOf("Select --> COMANDO", sapper) > sapper);
		Assert.Contains("[SHOW] COMANDO at 975 1000 0", log.Substring(start + 1));
		Assert.DoesNotContain("Exception", log);
	}

	// In TU01 the console HUD's help overlay shows by itself and Select (BUTTON16) closes it. The
	// right trigger (JOYSTICK_Axis_7) held opens the item wheel on the commando's stun, the stick up
	// and right turns it to the knife, let go it chooses it and the wheel closes: held again, the wheel
	// opens on the knife and the stick up turns it back to the stun. Walked up behind the soldier, the
	// trigger stuns him; the wheel turned to the knife again, the trigger kills him, and his body lies
	// there (his animator, SOLDADO.ANI) with no fault in the ticks after.
	[Fact]
	public void ThePadsHelpClosesItsItemWheelChoosesAndItsTriggerStunsThenKnifes()
	{
		const string wheel = "ConsoleHUD(Clone)/BottomRight/ActionPanelMulti/Popout";
		string log = HostRun.Run(2000, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1040 pad BUTTON7\n"
			+ "1100 show ConsoleHUD(Clone)/Help/Panel\n1110 pad BUTTON16\n1130 show ConsoleHUD(Clone)/Help/Panel\n"
			+ "1140 pad JOYSTICK_Axis_7+ 60\n1170 pad XBOX_LS_Horizontal+ 20\n1170 pad XBOX_LS_Vertical+ 20\n1201 show " + wheel + "\n"
			+ "1220 pad JOYSTICK_Axis_7+ 60\n1250 pad XBOX_LS_Vertical+ 20\n1281 show " + wheel + "\n1300 pad XBOX_LS_Horizontal+ 140\n"
			+ "1460 pad JOYSTICK_Axis_7+ 5\n1600 show SOLDADO\n1610 pad JOYSTICK_Axis_7+ 60\n1640 pad XBOX_LS_Horizontal+ 20\n"
			+ "1640 pad XBOX_LS_Vertical+ 20\n1700 pad JOYSTICK_Axis_7+ 5\n2000 show SOLDADO\n");
		int at = log.IndexOf("[SHOW] ConsoleHUD(Clone)/Help/Panel shown");
		Assert.True(at > 0 && (at = log.IndexOf("[SHOW] ConsoleHUD(Clone)/Help/Panel hidden", at)) > 0);
		foreach (string item in new[] { "Strike", "Knife", "Close", "Knife", "Strike", "Close" })
			Assert.True((at = log.IndexOf(item == "Close" ? "[SHOW] " + wheel + " hidden" : "key: ItemDescriptions/" + item + "Title", at + 1)) > 0, item);
		Assert.True((at = log.IndexOf("[SHOW] SOLDADO at 1100 1000 0 life 100 stunned", at)) > 0);
		Assert.True(log.IndexOf("[SHOW] SOLDADO at 1100 1000 0 life 0\n", at) > at);
		Assert.DoesNotContain("Exception", log);
	}

	// With the help closed, the left bumper cycles the character wheel: the commando, then its last
	// slot, the group select (ConsoleMultiSelect), then the sapper and the commando again; held, it
	// opens the expanded wheel on the commando (his outfit, the slots' effects and highlight).
	[Fact]
	public void TheBumperCyclesTheCommandosAndTheGroupSelectAndHeldOpensTheWheel()
	{
		string log = HostRun.Run(1200, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1040 pad BUTTON7\n1070 pad BUTTON16\n"
			+ "1090 pad BUTTON7\n1110 pad BUTTON7\n1130 pad BUTTON7\n1150 pad BUTTON7 40\n");
		int at = 0;
		foreach (string line in new[] { "Select --> COMANDO", "[SetCurrentCharacterId] --> 2", "Close multi select", "Select --> ARTIFICIERO",
			"Select --> COMANDO", "[SetCurrentCharacterId] --> 1" })
			Assert.True((at = log.IndexOf(line, at + 1, System.StringComparison.Ordinal)) > 0, line + "\n" + log);
		Assert.DoesNotContain("Exception", log);
	}

	// Let go after a hold, the bumper closes the expanded wheel on the commando; the docked wheel,
	// shown again that frame, takes no tap from it: the next tap moves it on to the group select.
	[Fact]
	public void TheBumperLetGoAfterAHoldMovesNoSlot()
	{
		string log = HostRun.Run(1160, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1040 pad BUTTON7\n1070 pad BUTTON16\n"
			+ "1090 pad BUTTON7 40\n1150 pad BUTTON7\n");
		string after = log.Substring(log.IndexOf("Select --> COMANDO"));
		Assert.Equal("[SetCurrentCharacterId] --> 1 [SetCurrentCharacterId] --> 2",
			string.Join(" ", System.Text.RegularExpressions.Regex.Matches(after, @"\[SetCurrentCharacterId\] --> \d")));
		Assert.DoesNotContain("Exception", log);
	}

	// With the pad in use, the D-pad right opens the load/save panel and the left trigger let go quick
	// saves: the console HUD's message says so. Start opens the pause menu; the stick down to Save and
	// A open its save page on its first slot, and A there saves.
	[Fact]
	public void ThePadQuickSavesAndSavesFromThePauseMenu()
	{
		string log = HostRun.Run(1260, "330 click FEManager/MainMenu/NewGame\n1010 pad Vertical_Joy-\n1070 pad BUTTON16\n1100 pad JOYSTICK_Axis_5+\n"
			+ "1100 pad JOYSTICK_Axis_6+\n1120 pad JOYSTICK_Axis_3+ 5\n1140 show ConsoleHUD(Clone)/ConsoleLoadSavedText\n1150 pad BUTTON12\n"
			+ "1170 pad Vertical_Joy-\n1190 pad Vertical_Joy-\n1210 pad Vertical_Joy-\n1230 pad XBOX_B_Button\n1250 pad XBOX_B_Button\n");
		int at = log.IndexOf("[UNITYSAVEDATA] Write --> ", log.IndexOf("[GAME] Quick save...", System.StringComparison.Ordinal), System.StringComparison.Ordinal);
		foreach (string line in new[] { "[SHOW] ConsoleHUD(Clone)/ConsoleLoadSavedText shown \"FE_GAME_SAVED\"", "Selected SaveGame", "Selected Normal0", "Request save game" })
			Assert.True((at = log.IndexOf(line, at + 1, System.StringComparison.Ordinal)) > 0, line + "\n" + log);
		Assert.DoesNotContain("Exception", log);
	}
}
