using System.Linq;
using Xunit;

public class HudTests
{
	// TU01 runs from about frame 930 with the minimap shown. The map button hides it and shows it
	// again; the notebook button opens the notebook on its objectives page, and Escape closes it.
	[Fact]
	public void TheHudsMapButtonHidesAndShowsTheMapAndItsNotebookButtonOpensTheNotebook()
	{
		string log = HostRun.Run(1120, "330 click FEManager/MainMenu/NewGame\n1000 show HUD(Clone)/TopRight/MiniMap\n"
			+ "1010 click HUD(Clone)/TopRight/MapButton    /Icon\n1030 show HUD(Clone)/TopRight/MiniMap\n"
			+ "1040 click HUD(Clone)/TopRight/MapButton    /Icon\n1060 show HUD(Clone)/TopRight/MiniMap\n"
			+ "1070 click HUD(Clone)/TopRight/Notebook\n1090 show GameUIManager/Notebook/Objectives\n"
			+ "1100 key Escape\n1120 show GameUIManager/Notebook\n");
		Assert.Equal(new[] { "[SHOW] HUD(Clone)/TopRight/MiniMap shown", "[SHOW] HUD(Clone)/TopRight/MiniMap hidden",
			"[SHOW] HUD(Clone)/TopRight/MiniMap shown", "[SHOW] GameUIManager/Notebook/Objectives shown",
			"[SHOW] GameUIManager/Notebook hidden" }, log.Split('\n').Where(l => l.StartsWith("[SHOW]")).Select(l => l.TrimEnd('\r')));
		Assert.DoesNotContain("Exception", log);
	}

	// The top-right panel's eye button, then a click on the soldier at his post (screen 1189 545):
	// his view cone shows (the first of the level's view cone objects), hidden before.
	[Fact]
	public void TheEyeButtonThenAClickOnTheSoldierShowsHisViewCone()
	{
		string log = HostRun.Run(1100, "330 click FEManager/MainMenu/NewGame\n1000 show World/ViewCone_00000000\n"
			+ "1010 click HUD(Clone)/TopRight/Eye\n1030 mouse 1189 545\n1040 mouse 1189 545 left\n1100 show World/ViewCone_00000000\n");
		Assert.Equal(new[] { "[SHOW] World/ViewCone_00000000 hidden", "[SHOW] World/ViewCone_00000000 shown" },
			log.Split('\n').Where(l => l.StartsWith("[SHOW]")).Select(l => l.TrimEnd('\r')));
		Assert.DoesNotContain("Exception", log);
	}

	// The pointer over the ground (screen 1200 700), the commando's portrait selects him, then a
	// click on the map button (over it, not the ground) sends him nowhere.
	[Fact]
	public void APortraitSelectsTheCommandoAndAClickOnAHudButtonMovesNoOne()
	{
		string log = HostRun.Run(1200, "330 click FEManager/MainMenu/NewGame\n1030 mouse 1200 700\n"
			+ "1040 click HUD(Clone)/CharacterSelect/Slot1\n1060 click HUD(Clone)/TopRight/MapButton    /Icon\n1200 show COMANDO\n");
		Assert.Contains("Select --> COMANDO", log);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0", log);
		Assert.DoesNotContain("Exception", log);
	}

	// A right click on the weapon button (the stun) opens its pop-out; the knife taken from it (slot
	// 4) goes on the button, the pop-out closes and the knife is armed: the cursor over the soldier
	// (screen 1189 545) is the knife's. Disarmed by a right click, the knife's button arms it again.
	// With the knife on the button the pop-out offers the stick (slot 2) and the stun (slot 5), each
	// armed when taken; a click on the soldier then stuns him.
	[Fact]
	public void TheActionPopoutOpensOnARightClickAndItsActionRuns()
	{
		const string panel = "HUD(Clone)/BottomRight/ActionPanelMulti/";
		string log = HostRun.Run(1400, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 rightclick " + panel + "WeaponButton\n"
			+ "1050 show " + panel + "Popout\n1060 click " + panel + "Popout/Button4\n1070 show " + panel + "Popout\n1075 mouse 1189 545\n1080 show CURSOR\n"
			+ "1085 mouse 1200 700 right\n1090 mouse 1189 545\n1095 show CURSOR\n1100 click " + panel + "WeaponButton\n1105 mouse 1189 545\n1110 show CURSOR\n"
			+ "1120 rightclick " + panel + "WeaponButton\n1130 click " + panel + "Popout/Button2\n1135 mouse 1189 545\n1140 show CURSOR\n"
			+ "1150 rightclick " + panel + "WeaponButton\n1160 click " + panel + "Popout/Button5\n1165 mouse 1189 545\n1170 show CURSOR\n"
			+ "1180 mouse 1189 545 left\n1400 show SOLDADO\n");
		Assert.Equal(new[] { "[SHOW] " + panel + "Popout shown", "[SHOW] " + panel + "Popout hidden", "[SHOW] CURSOR CUCHILLO_ACT", "[SHOW] CURSOR DEFECTO",
			"[SHOW] CURSOR CUCHILLO_ACT", "[SHOW] CURSOR PEGARSE_A_BICHO", "[SHOW] CURSOR ATONTAR", "[SHOW] SOLDADO at 1100 1000 0 life 100 stunned" },
			log.Split('\n').Where(l => l.StartsWith("[SHOW]")).Select(l => l.TrimEnd('\r')));
		Assert.DoesNotContain("Exception", log);
	}

	// The stick taken from the pop-out (slot 2) and clicked on the ground does nothing; clicked on the
	// soldier (screen 1189 545), it walks the commando to the soldier's back (25 behind him, who faces
	// east) and sticks him there. A right click lets go, and a click on the ground walks him away.
	[Fact]
	public void TheStickFromThePopoutSticksTheCommandoToTheSoldiersBackAndARightClickLetsGo()
	{
		const string panel = "HUD(Clone)/BottomRight/ActionPanelMulti/";
		string log = HostRun.Run(1500, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 rightclick " + panel + "WeaponButton\n"
			+ "1050 click " + panel + "Popout/Button2\n1055 mouse 1000 700\n1060 mouse 1000 700 left\n1070 show COMANDO\n1075 mouse 1189 545\n"
			+ "1080 mouse 1189 545 left\n1300 show COMANDO\n1310 mouse 1189 545 right\n1320 show COMANDO\n1330 mouse 1000 700\n"
			+ "1340 mouse 1000 700 left\n1500 show COMANDO\n");
		Assert.Equal(new[] { "[SHOW] COMANDO at 900 1000 0 life 800", "[SHOW] COMANDO at 1075 1000 0 life 800 stuck to SOLDADO",
			"[SHOW] COMANDO at 1075 1000 0 life 800", "[SHOW] COMANDO at 1016 1110 0 life 800" },
			log.Split('\n').Where(l => l.StartsWith("[SHOW]")).Select(l => l.TrimEnd('\r')));
		Assert.DoesNotContain("Exception", log);
	}

	// TU01's objectives file (MANUAL_LIBRETA) names its one objective, which the notebook's
	// objectives page lists with its checkbox.
	[Fact]
	public void TheNotebooksObjectivesPageListsTU01sObjective()
	{
		string log = HostRun.Run(960, "330 click FEManager/MainMenu/NewGame\n940 click HUD(Clone)/TopRight/Notebook\n"
			+ "960 show GameUIManager/Notebook/Objectives/CheckBox(Clone)\n");
		Assert.Contains("[GAMEOBJECTIVE]. Nombre: HUIR", log);
		Assert.Contains("[SHOW] GameUIManager/Notebook/Objectives/CheckBox(Clone) shown", log);
		Assert.DoesNotContain("LOAD ERROR", log);
		Assert.DoesNotContain("Exception", log);
	}
}
