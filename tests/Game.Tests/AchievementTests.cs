using Steamworks.Data;
using Xunit;

public class AchievementTests
{
	[Fact]
	public void TheMissionEndUnlocksTheMissionsAchievement()
	{
		GameStart.Ensure();
		Assert.False(new Achievement("TU01").State);
		Assert.True(OriginalGame.Instance().TriggerAchievement("TU01", false));
		Assert.True(new Achievement("TU01").State);
	}
}
