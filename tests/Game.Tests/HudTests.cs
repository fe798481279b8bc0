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
}
