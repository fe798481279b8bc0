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

	// TU01 completed makes MI02 available: after a restart New Game opens the level selector
	// (Escape returns to the main menu); the locked slot MI03 refuses, the slot MI02 starts it.
	[Fact]
	public void WithTwoMissionsAvailableNewGameOpensTheSelectorWhoseUnlockedSlotStartsItsMission()
	{
		string persistent = HostRun.NewPersistentFolder();
		Assert.Contains("[MISSIONCOMPLETEMENU] UpdateStateInitialise", HostRun.Run(1400, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 200 540\n1050 mouse 200 540 left\n", persistent));
		string log = HostRun.Run(500, "330 click FEManager/MainMenu/NewGame\n340 key Escape\n350 click FEManager/MainMenu/NewGame\n"
			+ "360 show FEManager/NewGameMenu/Mission2/Lock\n360 click FEManager/NewGameMenu/Mission2\n380 click FEManager/NewGameMenu/Mission1\n500 show COMANDO\n", persistent);
		int back = log.IndexOf("[FEMANAGER] Enable new menu --> MainMenu", log.IndexOf("[FEMANAGER] Enable new menu --> NewGameMenu"));
		Assert.True(back > 0 && log.IndexOf("[FEMANAGER] Enable new menu --> NewGameMenu", back) > back);
		int locked = log.IndexOf("[SHOW] FEManager/NewGameMenu/Mission2/Lock shown");
		int unlocked = log.IndexOf("[EVENTSYSTEM] Selected Mission1", locked);
		Assert.True(locked > 0 && unlocked > locked && !log.Substring(locked, unlocked - locked).Contains("LoadLevel"));
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", log.Substring(log.IndexOf("MapManager.Start(): BaseName=MI02 Dir=MI02", unlocked)));
		Assert.DoesNotContain("Exception", log);
	}
}
