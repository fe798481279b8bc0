using Xunit;

public class PlayTests
{
	// TU01 runs from about frame 930; the commando stands at 900 1000 and a left click at screen
	// 1200 700 lands on the ground at about 1105 1110.
	[Fact]
	public void TheCommandoSelectedByItsHotkeyWalksWhereTheGroundIsClicked()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1000 show COMANDO\n1010 key Alpha1\n"
			+ "1040 mouse 1200 700\n1050 mouse 1200 700 left\n1300 show COMANDO\n");
		Assert.Contains("Select --> COMANDO", log);
		int start = log.IndexOf("[SHOW] COMANDO at 900 1000 0");
		Assert.True(start > 0 && log.IndexOf("[SHOW] COMANDO at 1105 1110 0", start) > start);
		Assert.DoesNotContain("Exception", log);
	}
}
