using Xunit;

public class IntroTests
{
	[Fact]
	public void EscapeSkipsAnIntroMovieAndTheIntroEndsIntoTheMainMenu()
	{
		string log = HostRun.Run(280, "10 key Escape");
		Assert.Contains("[VIDEOPLAYER] QuatetroLogo stopped at", log);
		// The front end is hidden while the intro plays: Escape reaches no menu, and the main menu
		// shows (selects its default button) once the last movie ends.
		string end = "[VIDEOPLAYER] DATALE00.pop ends";
		Assert.Contains(end, log);
		Assert.Contains("[EVENTSYSTEM] Selected NewGame", log.Substring(log.IndexOf(end)));
		Assert.DoesNotContain("ExitGameMenu", log);
	}
}
