using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void AwakeInitialisesTheGameFromThePackAndFramesRun()
	{
		GameStart.Ensure();
		Assert.NotNull(OriginalGame.Instance());
		Assert.NotNull(Globals.g_pGestorAplicacion);
		Assert.NotNull(Globals.g_pPerfiles);
		int frame = Time.frameCount;
		EngineLoop.RunFrames(3);
		Assert.Equal(frame + 3, Time.frameCount);
	}
}
