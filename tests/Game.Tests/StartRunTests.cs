using Xunit;

public class StartRunTests
{
	[Fact]
	public void TheStartRunsFramesToTheMainMenuWithoutAnException()
	{
		string log = HostRun.Run(30);
		Assert.DoesNotContain("Exception", log);
	}
}
