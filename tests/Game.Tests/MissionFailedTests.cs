using Xunit;

public class MissionFailedTests
{
	// The commando walks into the soldier's view (as in PlayTests); the soldier shoots him until
	// he dies, near frame 2850, and TU01 fails, near frame 3090.
	[Fact]
	public void TheCommandoShotDeadFailsTU01AndShowsMissionFailed()
	{
		string log = HostRun.Run(3120, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 1652 545\n1050 mouse 1652 545 left\n3000 show COMANDO\n");
		Assert.Contains("[SHOW] COMANDO at 1310 1003 0 life 0", log);
		Assert.Contains("[GAMEUIMANAGER] ActivateMissionFailedMenu", log);
		Assert.DoesNotContain("Exception", log);
	}
}
