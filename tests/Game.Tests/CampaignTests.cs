using System;
using Xunit;

// One run of the start through the campaign, in order: New Game starts TU01; the commando walks
// into its escape zone and a click on mission complete continues into the second mission, MI02,
// where the sapper already stands in the zone: the notice tells that a VIP is left behind and
// Continue returns to the game, where the commando walks into the zone.
public class CampaignTests
{
	static readonly Lazy<string> s_log = new Lazy<string>(() => HostRun.Run(2300,
		"330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 200 540\n1050 mouse 200 540 left\n"
		+ "1410 key Escape\n1500 show COMANDO\n1900 show GameUIManager/MissionInfo/Message\n1910 click GameUIManager/MissionInfo/Continue\n"
		+ "1930 show GameUIManager/MissionInfo\n1940 key Alpha1\n1970 mouse 200 540\n1980 mouse 200 540 left\n2300 show COMANDO\n"));

	static int After(string line, int from)
	{
		int at = s_log.Value.IndexOf(line, from + 1, StringComparison.Ordinal);
		Assert.True(at > from, "expected after " + from + ": " + line + "\n" + s_log.Value);
		return at;
	}

	[Fact]
	public void CompletingTU01ContinuesIntoTheSecondMission()
	{
		int started = After("MapManager.Start(): BaseName=MI02 Dir=MI02", After("[MISSIONCOMPLETEMENU] UpdateStateInitialise", 0));
		After("[SHOW] COMANDO at 900 1000 0 life 800", After("Set loading state to: Nowt", started));
	}

	[Fact]
	public void TheNoticeOfAVIPLeftBehindShowsItsTextAndContinueGoesOn()
	{
		int shown = After("[SHOW] GameUIManager/MissionInfo/Message shown \"GLOBAL_IT01\"", 0);
		After("[SHOW] COMANDO at 697 998 0", After("[SHOW] GameUIManager/MissionInfo hidden", shown));
	}
}
