using Xunit;

public class MissionEndTests
{
	// TU01's goal is its escape zone META, the map west of x 700: the commando, selected, walks
	// from 900 1000 to a click at screen 200 540 and TU01 is complete as he enters the zone.
	[Fact]
	public void TheCommandoReachingTU01sZoneShowsMissionCompleteAndUnlocksItsAchievement()
	{
		string log = HostRun.Run(1400, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 200 540\n1050 mouse 200 540 left\n1400 show COMANDO\n");
		int complete = log.IndexOf("[MISSIONCOMPLETEMENU] UpdateStateInitialise");
		Assert.True(complete > 0);
		Assert.True(log.IndexOf("TriggerAchievement --> TU01: Unlocked successfully!!!", complete) > complete);
		Assert.Contains("[SHOW] COMANDO at 697 998 0", log);
	}
}
