using Xunit;

public class InputTests
{
	[Fact]
	public void EscapeOnTheMainMenuOpensTheExitGameMenu()
	{
		string log = HostRun.Run(30, "20 key Escape\n");
		Assert.Contains("[FEMANAGER] Enable new menu --> ExitGameMenu", log);
	}
}
