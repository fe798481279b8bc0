using Xunit;

public class StartRunTests
{
	[Fact]
	public void TheStartRuns300FramesWithoutAnException()
	{
		string log = HostRun.Run(300);
		Assert.DoesNotContain("Exception", log);
	}
}
