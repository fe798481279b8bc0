using System.IO;
using Xunit;

public class InputTests
{
	[Fact]
	public void EscapeOnTheMainMenuOpensTheExitGameMenu()
	{
		string log = HostRun.Run(30, "20 key Escape\n");
		Assert.Contains("[FEMANAGER] Enable new menu --> ExitGameMenu", log);
	}

	[Fact]
	public void APadNamedInTheInputIsConnectedAndItsStickTakesTheMenus()
	{
		string log = HostRun.Run(60, "30 pad Vertical_Joy-\n");
		Assert.Contains("[INPUTMANAGER] --> Controller connected", log);
		Assert.Contains("[INPUTMANAGER] Set controller in use: YES", log);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheRunEndsByQuittingTheGameWhichKeepsThePlayTime()
	{
		string persistent = HostRun.NewPersistentFolder();
		Directory.CreateDirectory(persistent);
		File.WriteAllText(Path.Combine(persistent, "PlayerPrefs.txt"), "i\tWelcomeReviewClosed\t1\ni\tWelcomeMessagePlayTime\t10\n");
		string log = HostRun.Run(150, null, persistent);
		Assert.Contains("Set Playtime to: 12", log);
		Assert.Contains("WelcomeMessagePlayTime\t12", File.ReadAllText(Path.Combine(persistent, "PlayerPrefs.txt")));
	}
}
