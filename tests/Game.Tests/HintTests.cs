using System;
using Xunit;

// TU01's hint (the tutorial's breadcrumb BREAD_1): the commando walks into its area and its overlay
// shows its title and body; Escape closes it, and the game goes on.
public class HintTests
{
	[Fact]
	public void TheHintShowsWhenTheCommandoWalksIntoItsArea()
	{
		string log = HostRun.Run(1240, "330 click FEManager/MainMenu/NewGame\n1000 show GameUIManager/Breadcrumb\n1010 key Alpha1\n"
			+ "1040 mouse 900 300\n1050 mouse 900 300 left\n1200 show GameUIManager/Breadcrumb/Title\n1210 key Escape\n1240 show GameUIManager/Breadcrumb\n");
		int hidden = log.IndexOf("[SHOW] GameUIManager/Breadcrumb hidden", StringComparison.Ordinal);
		int shown = log.IndexOf("[SHOW] GameUIManager/Breadcrumb/Title shown \"BREAD_1_1_TITLE\"", StringComparison.Ordinal);
		Assert.True(hidden > 0 && shown > hidden, log);
		Assert.True(log.IndexOf("[SHOW] GameUIManager/Breadcrumb hidden", shown, StringComparison.Ordinal) > shown, log);
		Assert.DoesNotContain("Exception", log);
		Assert.DoesNotContain("ActivatePauseMenu", log);
	}
}
