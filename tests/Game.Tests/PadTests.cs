using Xunit;

public class PadTests
{
	// TU01 runs from about frame 930, the commando at 900 1000. A tap is the mouse's left click
	// where it lands; the world reads what lies under the pointer on its next tick, so the first
	// tap puts the pointer on the ground at about 1105 1110 and the second orders the walk there.
	[Fact]
	public void TheSelectedCommandoWalksWhereTheGroundIsTapped()
	{
		string log = HostRun.Run(1300, "330 click FEManager/MainMenu/NewGame\n1000 show COMANDO\n1010 key Alpha1\n"
			+ "1020 touch 1200 700\n1050 touch 1200 700\n1300 show COMANDO\n");
		int start = log.IndexOf("[SHOW] COMANDO at 900 1000 0");
		Assert.True(start > 0 && log.IndexOf("[SHOW] COMANDO at 1105 1110 0", start) > start);
		Assert.DoesNotContain("Exception", log);
	}
}
