using Xunit;

public class PlayTests
{
	// TU01 runs from about frame 930; the commando stands at 900 1000 and a left click at screen
	// 1200 700 lands on the ground at about 1106 1110.
	[Fact]
	public void TheCommandoSelectedByItsHotkeyWalksWhereTheGroundIsClicked()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1000 show COMANDO\n1010 key Alpha1\n"
			+ "1040 mouse 1200 700\n1050 mouse 1200 700 left\n1300 show COMANDO\n");
		Assert.Contains("Select --> COMANDO", log);
		int start = log.IndexOf("[SHOW] COMANDO at 900 1000 0");
		Assert.True(start > 0 && log.IndexOf("[SHOW] COMANDO at 1106 1110 0", start) > start);
		Assert.DoesNotContain("Exception", log);
	}

	// The commando walks past the soldier's post (1100 1000) to 1310 1003: the soldier at his post
	// sees him, comes after him and shoots (the commando's life of 800 drops).
	[Fact]
	public void TheSoldierAtHisPostSeesTheCommandoChasesAndShootsHim()
	{
		string log = HostRun.Run(1700, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 1652 545\n1050 mouse 1652 545 left\n1100 show SOLDADO\n1700 show SOLDADO\n1700 show COMANDO\n");
		Assert.Contains("[SHOW] SOLDADO at 1100 1000 0", log);
		Assert.DoesNotContain("[SHOW] SOLDADO at 1100 1000 0", log.Substring(log.LastIndexOf("[SHOW] SOLDADO")));
		Assert.DoesNotContain("[SHOW] COMANDO at 1310 1003 0 life 800", log);
		Assert.Contains("[SHOW] COMANDO at 1310 1003 0 life", log);
		Assert.DoesNotContain("Exception", log);
	}

	// Behind the soldier at his post (screen 1189 545), the commando takes the stun action by its key
	// (Q) and clicks him: the soldier lies stunned. Then, Shift held for the sensitive cursor, a click
	// on him gags him.
	[Fact]
	public void TheCommandoStunsTheSoldierThenGagsHim()
	{
		string log = HostRun.Run(1501, "330 click FEManager/MainMenu/NewGame\n1011 key Alpha1\n1041 key Q\n"
			+ "1061 mouse 1189 545\n1071 mouse 1189 545 left\n1301 show SOLDADO\n"
			+ "1319 key LeftShift\n1320 key LeftShift\n1321 key LeftShift\n1321 mouse 1189 545 left\n1501 show SOLDADO\n");
		Assert.Contains("[SHOW] SOLDADO at 1100 1000 0 life 100 stunned", log);
		Assert.Contains("[SHOW] SOLDADO at 1100 1000 0 life 100 gagged", log);
		Assert.DoesNotContain("Exception", log);
	}

	// The commando stands at screen 749 545: a right click on him selects him (the game's
	// DESACTIVAR_CURSOR_ACTIVO, which selects the ally under the cursor); after the sapper's
	// portrait, a right click selects him again (each click's release clears its selection's hold on the key).
	[Fact]
	public void ARightClickOnTheCommandoSelectsHim()
	{
		string log = HostRun.Run(1090, "330 click FEManager/MainMenu/NewGame\n1000 mouse 749 545\n1010 mouse 749 545 right\n"
			+ "1040 click HUD(Clone)/CharacterSelect/Slot0\n1060 mouse 749 545\n1070 mouse 749 545 right\n");
		int first = log.IndexOf("Select --> COMANDO"), sapper = log.IndexOf("Select --> ARTIFICIERO");
		Assert.True(first > 0 && sapper > first && log.IndexOf("Select --> COMANDO", sapper) > sapper);
		Assert.DoesNotContain("Exception", log);
	}

	// The action panel's weapon button holds the stun: a click on it takes the stun action (as Q
	// does), and a click on the soldier at his post stuns him.
	[Fact]
	public void TheStunButtonThenAClickOnTheSoldierStunsHim()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 click HUD(Clone)/BottomRight/ActionPanelMulti/WeaponButton\n1060 mouse 1189 545\n1070 mouse 1189 545 left\n1300 show SOLDADO\n");
		Assert.Contains("[SHOW] SOLDADO at 1100 1000 0 life 100 stunned", log);
		Assert.DoesNotContain("Exception", log);
	}

	// The commando selected by his hotkey, Ctrl with the sapper's hotkey (4) adds the sapper (far
	// off at 300 300): the group stays, and one click at screen 410 115 walks both to about 750 700.
	[Fact]
	public void TwoCommandosSelectedTogetherWalkToOneClick()
	{
		string log = HostRun.Run(1500, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1020 key LeftControl 3\n1021 key Alpha4\n"
			+ "1040 mouse 410 115\n1050 mouse 410 115 left\n1500 show COMANDO\n1500 show ARTIFICIERO\n");
		Assert.DoesNotContain("Select --> COMANDO", log.Substring(log.IndexOf("Select --> ARTIFICIERO")));
		Assert.Contains("[SHOW] COMANDO at 766 701 0", log);
		Assert.Contains("[SHOW] ARTIFICIERO at 734 701 0", log);
		Assert.DoesNotContain("Exception", log);
	}
}
