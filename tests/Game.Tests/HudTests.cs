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
