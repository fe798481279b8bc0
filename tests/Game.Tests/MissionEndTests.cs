using Xunit;

public class MissionEndTests
{
	[Fact]
	public void TU01sGoalMetShowsMissionCompleteAndUnlocksItsAchievement()
	{
		string log = HostRun.Run(4810, "330 click FEManager/MainMenu/NewGame\n");
		int complete = log.IndexOf("[MISSIONCOMPLETEMENU] UpdateStateInitialise");
		Assert.True(complete > 0);
		Assert.True(log.IndexOf("TriggerAchievement --> TU01: Unlocked successfully!!!", complete) > complete);
	}
}
