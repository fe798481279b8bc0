using Xunit;

public class PadTests
{
	// With a pad in use the console HUD takes over and selects TU01's default character, the sapper;
	// the left bumper moves the character wheel to the commando, and the left stick, held right,
	// walks him east.
	[Fact]
	public void ThePadSelectsTheCommandoWithTheBumperAndWalksHimWithTheStick()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1000 show COMANDO\n1010 pad Vertical_Joy-\n"
			+ "1040 pad BUTTON7\n1060 pad XBOX_LS_Horizontal+ 60\n1300 show COMANDO\n");
		int start = log.IndexOf("[SHOW] COMANDO at 900 1000 0");
		int sapper = log.IndexOf("Select --> ARTIFICIERO", start);
		Assert.True(start > 0 && sapper > start && log.IndexOf("Select --> COMANDO", sapper) > sapper);
		Assert.Contains("[SHOW] COMANDO at 975 1000 0", log.Substring(start + 1));
		Assert.DoesNotContain("Exception", log);
	}
}
