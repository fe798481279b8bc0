/*
 * Runs the game via HostRun.Run with timed input lines and checks its log, and for the quit the
 * preferences file, for the menus and pad state the input brings.
 */
using System.IO;
using Xunit;

public class InputTests
{
	[Fact]
	public void EscapeOnTheMainMenuOpensTheExitGameMenu()
	{
		string log = HostRun.Run(330, "320 key Escape\n");
		Assert.Contains("[FEMANAGER] Enable new menu --> ExitGameMenu", log);
	}

	[Fact]
	public void APadNamedInTheInputIsConnectedAndItsStickMovesTheMainMenusSelection()
	{
		// Once the main menu shows: the first push takes the menus for the pad, the second moves down.
		string log = HostRun.Run(350, "330 pad Vertical_Joy-\n340 pad Vertical_Joy-\n");
		Assert.Contains("[INPUTMANAGER] --> Controller connected", log);
		string inUse = "[INPUTMANAGER] Set controller in use: YES";
		// Splitting at the in-use line shows the first push only kept NewGame selected and the
		// move to LoadGame came after it.
		Assert.Contains("[EVENTSYSTEM] Selected NewGame", log.Substring(0, log.IndexOf(inUse)));
		Assert.Contains("[EVENTSYSTEM] Selected LoadGame", log.Substring(log.IndexOf(inUse)));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheRunEndsByQuittingTheGameWhichKeepsThePlayTime()
	{
		string persistent = HostRun.NewPersistentFolder();
		Directory.CreateDirectory(persistent);
		// Seeded play time 10 must read 12 after the 150-frame run with no input.
		File.WriteAllText(Path.Combine(persistent, "PlayerPrefs.txt"), "i\tWelcomeReviewClosed\t1\ni\tWelcomeMessagePlayTime\t10\n");
		string log = HostRun.Run(150, null, persistent);
		Assert.Contains("Set Playtime to: 12", log);
		Assert.Contains("WelcomeMessagePlayTime\t12", File.ReadAllText(Path.Combine(persistent, "PlayerPrefs.txt")));
	}
}
