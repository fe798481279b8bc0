/*
 * Creates a profile in the global profile store, then loads a fresh CPerfiles and expects the same
 * id and profile count.
 */
using Xunit;

public class ProfileTests
{
	[Fact]
	public void ACreatedProfileIsSavedAndLoadedAgain()
	{
		GameStart.Ensure();
		int id = Globals.g_pPerfiles.CreaUsuario("TESTER");
		Assert.True(id >= 0);
		CPerfiles again = new CPerfiles();
		Assert.Equal(0, again.Init());
		Assert.Equal(id, again.GetUserIdByName("TESTER"));
		Assert.Equal(Globals.g_pPerfiles.GetNumPerfiles(), again.GetNumPerfiles());
	}
}
