using Xunit;

public class ScrollTests
{
	// TU01's first screen shows the view at 566 -885 (a click at its right edge, screen 1900 540, lands
	// at 1420 998). The pointer held at the right edge scrolls it, then the right arrow key; a click
	// at screen 1100 540 then walks the commando to 1523 998, off the first screen.
	[Fact]
	public void TheViewScrollsByTheEdgeAndByKeysAndTheCommandoWalksOffTheFirstScreen()
	{
		string log = HostRun.Run(1600, "330 click FEManager/MainMenu/NewGame\n1000 show VISOR\n1010 key Alpha1\n"
			+ "1020 mouse 1919 540\n1060 mouse 1100 540\n1060 show VISOR\n1061 key RightArrow 40\n1110 show VISOR\n"
			+ "1110 mouse 1100 540 left\n1600 show COMANDO\n");
		int first = log.IndexOf("[SHOW] VISOR at 566 -885"), edge = log.IndexOf("[SHOW] VISOR at 728 -885");
		Assert.True(first > 0 && edge > first && log.IndexOf("[SHOW] VISOR at 1029 -885") > edge);
		Assert.Contains("[SHOW] COMANDO at 1523 998 0", log);
		Assert.DoesNotContain("Exception", log);
	}
}
