using Xunit;

public class InventoryTests
{
	// The commando walks past the soldier's post and is shot (his life of 800 drops). Then with a
	// pad: the bumper selects him, Select closes the help, the D-pad pushed up (JOYSTICK_Axis_5 and
	// _6) opens his inventory on its first cell, the can of food he carries, whose use button shows
	// as he is wounded; Y (XBOX_RB_Button) eats it: his life rises by the can's 50 and the can is gone.
	[Fact]
	public void TheCommandoOpensHisInventoryWithThePadAndEatsTheCanHeCarries()
	{
		string log = HostRun.Run(1660, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 1652 545\n"
			+ "1050 mouse 1652 545 left\n1510 pad Vertical_Joy-\n1540 pad BUTTON7\n1580 pad BUTTON16\n"
			+ "1610 pad JOYSTICK_Axis_5+\n1610 pad JOYSTICK_Axis_6-\n1630 show ConsoleHUD(Clone)/Inventory/Left\n1640 show COMANDO\n"
			+ "1645 show ConsoleHUD(Clone)/Inventory/consoleUseButton\n1650 pad XBOX_RB_Button\n1660 show COMANDO\n"
			+ "1660 show ConsoleHUD(Clone)/Inventory/consoleUseButton\n");
		int open = log.IndexOf("[SHOW] ConsoleHUD(Clone)/Inventory/Left shown");
		var life = System.Text.RegularExpressions.Regex.Matches(log, @"\[SHOW\] COMANDO at 1310 1003 0 life (\d+)");
		Assert.True(open > 0 && life.Count == 2 && life[0].Index > open);
		Assert.True(int.Parse(life[0].Groups[1].Value) < 800);
		Assert.Equal(int.Parse(life[0].Groups[1].Value) + 50, int.Parse(life[1].Groups[1].Value));
		int use = log.IndexOf("[SHOW] ConsoleHUD(Clone)/Inventory/consoleUseButton shown");
		Assert.True(use > 0 && log.IndexOf("[SHOW] ConsoleHUD(Clone)/Inventory/consoleUseButton hidden", use) > use);
		Assert.DoesNotContain("Exception", log);
	}

	// The commando carries binoculars: their key (F) and a click on the soldier at his post (screen
	// 1189 545) and he looks through them, the HUD's binoculars panel showing the soldier; a right
	// click puts them away and the panel fades out.
	[Fact]
	public void TheCommandoLooksAtTheSoldierThroughHisBinocularsAndPutsThemAway()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 key F\n1060 mouse 1189 545\n"
			+ "1070 mouse 1189 545 left\n1060 show HUD(Clone)/Binoculars/Display\n1200 show HUD(Clone)/Binoculars/Display\n"
			+ "1210 mouse 1189 545 right\n1300 show HUD(Clone)/Binoculars/Display\n");
		int hidden = log.IndexOf("[SHOW] HUD(Clone)/Binoculars/Display hidden");
		int shown = log.IndexOf("[SHOW] HUD(Clone)/Binoculars/Display shown");
		Assert.True(hidden > 0 && shown > hidden && log.IndexOf("[SHOW] HUD(Clone)/Binoculars/Display hidden", shown) > shown);
		Assert.DoesNotContain("Exception", log);
	}

	// The binoculars put away (right click) and taken out again (F, a click on the soldier) while
	// the panel still fades out: the panel fades in again and stays shown.
	[Fact]
	public void TheCommandoTakesOutHisBinocularsAgainWhileThePanelFadesOut()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 key F\n1060 mouse 1189 545\n"
			+ "1070 mouse 1189 545 left\n1210 mouse 1189 545 right\n1216 key F\n1217 mouse 1189 545\n1218 mouse 1189 545 left\n"
			+ "1300 show HUD(Clone)/Binoculars/Display\n");
		Assert.Contains("[SHOW] HUD(Clone)/Binoculars/Display shown", log);
		Assert.DoesNotContain("[SHOW] HUD(Clone)/Binoculars/Display hidden", log);
		Assert.DoesNotContain("Exception", log);
	}

	// With the mouse: the commando shot by the soldier, a right click on his portrait opens his
	// inventory; the can (first cell) is moved twice, row 2 column 3 then row 3 column 0 (the second
	// move only once the game has placed it after the first), then the use button and a click on it
	// eat it: his life rises by the can's 50, to at most his 800.
	[Fact]
	public void TheCommandoMovesTheCanInHisInventoryWithTheMouseAndEatsIt()
	{
		const string grid = "click HUD(Clone)/Inventory/Left/Grid/";
		string log = HostRun.Run(1600, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 1652 545\n1050 mouse 1652 545 left\n"
			+ "1510 rightclick HUD(Clone)/CharacterSelect/Slot1\n1520 show COMANDO\n1530 " + grid + "00\n1540 " + grid + "23\n1550 " + grid + "23\n"
			+ "1560 " + grid + "30\n1570 click HUD(Clone)/Inventory/Use\n1580 " + grid + "30\n1600 show COMANDO\n");
		var life = System.Text.RegularExpressions.Regex.Matches(log, @"\[SHOW\] COMANDO at 1310 1003 0 life (\d+)");
		Assert.True(life.Count == 2 && int.Parse(life[0].Groups[1].Value) < 800, log);
		Assert.Equal(System.Math.Min(int.Parse(life[0].Groups[1].Value) + 50, 800), int.Parse(life[1].Groups[1].Value));
		Assert.DoesNotContain("Exception", log);
	}

	// With the mouse: the commando's inventory opened, the can (first cell) picked up and a click
	// off the grid drops it: it lies on the ground beside him, and his inventory opened again no
	// longer holds it.
	[Fact]
	public void TheCommandoDropsTheCanFromHisInventoryOntoTheGround()
	{
		const string can = "show HUD(Clone)/Inventory/Left/Items/INV_LATA_COMIDA(Clone)\n";
		string log = HostRun.Run(1090, "330 click FEManager/MainMenu/NewGame\n1020 show LATA\n1030 rightclick HUD(Clone)/CharacterSelect/Slot1\n1035 " + can
			+ "1040 click HUD(Clone)/Inventory/Left/Grid/00\n1050 mouse 300 900 left\n1060 show LATA\n1070 key Escape\n"
			+ "1080 rightclick HUD(Clone)/CharacterSelect/Slot1\n1090 " + can);
		var at = System.Text.RegularExpressions.Regex.Matches(log, @"\[SHOW\] LATA at (\d+) (\d+) 0");
		Assert.True(at.Count == 2 && at[0].Value == "[SHOW] LATA at 900 1000 0", log);
		int x = int.Parse(at[1].Groups[1].Value) - 900, y = int.Parse(at[1].Groups[2].Value) - 1000;
		Assert.True(x * x + y * y > 0 && x * x + y * y < 30 * 30);
		int shown = log.IndexOf("[SHOW] HUD(Clone)/Inventory/Left/Items/INV_LATA_COMIDA(Clone) shown");
		Assert.True(shown > 0 && log.IndexOf("[SHOW] HUD(Clone)/Inventory/Left/Items/INV_LATA_COMIDA(Clone) hidden", shown) > shown);
		Assert.DoesNotContain("Exception", log);
	}

	// With the mouse: the two commandos run to one click and meet; the commando's inventory, its
	// Exchange button and the sapper's head beside his open the sapper's inventory on the right;
	// the can moved from the commando's first cell to the sapper's is his: his own inventory, opened
	// from his portrait, holds it (and not the commando's knife).
	[Fact]
	public void TheCommandoHandsTheCanToTheSapperThroughTheExchangeButton()
	{
		string log = HostRun.Run(1380, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1020 key LeftControl 3\n1021 key Alpha4\n"
			+ "1040 mouse 410 115\n1050 mouse 410 115 left\n1053 mouse 410 115 left\n1300 key Alpha1\n1310 rightclick HUD(Clone)/CharacterSelect/Slot1\n"
			+ "1320 click HUD(Clone)/Inventory/Exchange\n1330 click HUD(Clone)/Inventory/HeadModels/Head1\n1340 click HUD(Clone)/Inventory/Left/Grid/00\n"
			+ "1350 click HUD(Clone)/Inventory/Right/Grid/00\n1360 key Escape\n1370 rightclick HUD(Clone)/CharacterSelect/Slot0\n"
			+ "1380 show HUD(Clone)/Inventory/Left/Items/INV_LATA_COMIDA(Clone)\n1380 show HUD(Clone)/Inventory/Left/Items/INV_CUCHILLO(Clone)\n");
		Assert.Contains("[SHOW] HUD(Clone)/Inventory/Left/Items/INV_LATA_COMIDA(Clone) shown", log);
		Assert.Contains("[SHOW] HUD(Clone)/Inventory/Left/Items/INV_CUCHILLO(Clone) hidden", log);
		Assert.DoesNotContain("Exception", log);
	}

	// With the mouse: the commando's inventory opened, the Examine button and a click on the can
	// (first cell) open the notebook over it at the manual's entry for the can. Escape closes the
	// manual, back in the inventory; a second Escape closes the inventory.
	[Fact]
	public void TheExamineButtonOpensTheManualAtTheCansEntry()
	{
		const string shows = " show GameUIManager/Notebook\n{0} show HUD(Clone)/Inventory/Left\n";
		string log = HostRun.Run(1100, "330 click FEManager/MainMenu/NewGame\n1030 rightclick HUD(Clone)/CharacterSelect/Slot1\n"
			+ "1040 click HUD(Clone)/Inventory/Examine\n1050 click HUD(Clone)/Inventory/Left/Grid/00\n1060 show GameUIManager/Notebook/Info/Title\n"
			+ "1060 show GameUIManager/Notebook/Info/Body\n1070 key Escape\n1080" + string.Format(shows, 1080) + "1090 key Escape\n1100" + string.Format(shows, 1100));
		Assert.Contains("[SHOW] GameUIManager/Notebook/Info/Title shown \"MANUAL_EQUIPAMIENTO_16\"", log);
		Assert.Contains("[SHOW] GameUIManager/Notebook/Info/Body shown \"Lata_Comida_1|Lata_Comida_2|Lata_Comida_3\"", log);
		int back = log.IndexOf("[SHOW] GameUIManager/Notebook hidden\n[SHOW] HUD(Clone)/Inventory/Left shown\n");
		Assert.True(back > 0 && log.IndexOf("[SHOW] GameUIManager/Notebook hidden\n[SHOW] HUD(Clone)/Inventory/Left hidden", back) > back, log);
		Assert.DoesNotContain("Exception", log);
	}
}
