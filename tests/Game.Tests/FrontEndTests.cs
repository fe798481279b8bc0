using UnityEngine;
using Xunit;

public class FrontEndTests
{
	[Fact]
	public void EscapeOnTheMainMenuOpensTheExitGameMenu()
	{
		GameStart.Ensure();
		FEManager fe = FEManager.Instance();
		Assert.True(fe.MainMenu.gameObject.activeSelf && fe.MainMenu.interactable);
		Assert.False(fe.ExitGameMenu.gameObject.activeSelf);
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.RunFrames(1);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(fe.ExitGameMenu.gameObject.activeSelf && fe.ExitGameMenu.interactable);
		Assert.False(fe.MainMenu.gameObject.activeSelf);
		FEManager.GotoMainMenu();
		Assert.True(fe.MainMenu.gameObject.activeSelf);
	}
}
