using Xunit;

public class IntroTests
{
	[Fact]
	public void EscapeSkipsAnIntroMovieAndTheIntroEndsIntoTheMainMenu()
	{
		string log = HostRun.Run(280, "10 key Escape");
		Assert.Contains("[VIDEOPLAYER] QuatetroLogo stopped at", log);
		Assert.Contains("[VIDEOPLAYER] DATALE00.pop ends", log);
	}
}
