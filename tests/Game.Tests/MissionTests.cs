/*
 * Starts TU01 with New Game at frame 330 and runs to frame 930, checking the loading state passes
 * MissionFinished before Nowt with no exception logged.
 */
using Xunit;

public class MissionTests
{
	[Fact]
	public void NewGameLoadsTU01AndItsWorldRuns600FramesWithoutAnException()
	{
		string log = HostRun.Run(930, "330 click FEManager/MainMenu/NewGame\n");
		int loaded = log.IndexOf("Set loading state to: MissionFinished");
		Assert.True(loaded > 0 && log.IndexOf("Set loading state to: Nowt", loaded) > loaded);
		Assert.Contains("MapManager.Start(): BaseName=TU01 Dir=TU01", log);
		Assert.DoesNotContain("Exception", log);
	}
}
