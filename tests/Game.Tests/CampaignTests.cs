using System;
using Xunit;

// One run of the start through the campaign, in order: New Game starts TU01; the commando walks
// into its escape zone and Escape on mission complete continues into the second mission, PA,
// whose opening briefing shows its subtitle line; there the sapper already stands in the zone: the
// notice tells that a VIP is left behind and Return goes back to the game, where the commando walks
// into the zone: PA's score screen shows its figures; Escape skips its medals as the last category's
// panel pulses (the pulse reads no category past the last), and again closes it
// into mission complete; Escape continues into TU02, a 2D exterior: its minimap's box follows the
// view as it scrolls, and Alt+Right turns the view; a click on the minimap centres the view there,
// also in a view turned again.
public class CampaignTests
{
	static readonly Lazy<string> s_log = new Lazy<string>(() => HostRun.Run(2672,
		"330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n1040 mouse 200 540\n1050 mouse 200 540 left\n"
		+ "1410 key Escape\n1470 show GameUIManager/Subtitle\n1500 show COMANDO\n1880 show GameUIManager/MissionInfo/Message\n"
		+ "1890 key Return\n1910 show GameUIManager/MissionInfo\n1920 key Alpha1\n1950 mouse 200 540\n"
		+ "1960 mouse 200 540 left\n2280 show COMANDO\n2290 show GameUIManager/Score\n2400 key Escape\n"
		+ "2420 show GameUIManager/Score/InfoPanel0/Time\n2420 show GameUIManager/Score/InfoPanel2/Loaded\n2430 key Escape\n2450 show GameUIManager/Score\n"
		+ "2460 key Escape\n2500 show VISOR\n2500 show MINIMAP\n2510 key RightArrow 60\n2580 show VISOR\n2580 show MINIMAP\n2590 key LeftAlt 5\n"
		+ "2591 key RightArrow\n2620 show VISOR\n2621 key LeftAlt 5\n2622 key LeftArrow\n2630 show VISOR\n2630 show MINIMAP\n"
		+ "2631 mouse 8.006 5.71 left HUD(Clone)/TopRight/MiniMap/Image\n2638 show VISOR\n2638 show MINIMAP\n"
		+ "2639 key LeftAlt 5\n2640 key RightArrow\n2649 show VISOR\n2650 show MINIMAP\n2651 mouse 5.34 7.04 left HUD(Clone)/TopRight/MiniMap/Image\n"
		+ "2659 show VISOR\n2660 show MINIMAP\n2670 rightclick HUD(Clone)/TopRight/MiniMap/Image\n2672 show HUD(Clone)/TopRight/MiniMap\n"));

	// A second player: TU01 completed makes PA available. After a restart, with the subtitles
	// switched off (Options, Audio), New Game opens the level selector (Escape returns to the main
	// menu), TU01's slot marked done; the locked slot TU02 refuses, the slot PA starts it. PA
	// completed, the player takes up the pad on its score screen (its A): the screen stays and ends.
	static readonly Lazy<string> s_selector = new Lazy<string>(() =>
	{
		string persistent = HostRun.NewPersistentFolder();
		Assert.Contains("[MISSIONCOMPLETEMENU] UpdateStateInitialise", HostRun.Run(1400, "330 click FEManager/MainMenu/NewGame\n1010 key Alpha1\n"
			+ "1040 mouse 200 540\n1050 mouse 200 540 left\n", persistent));
		return HostRun.Run(1302, "330 click FEManager/MainMenu/Options\n340 click FEManager/OptionsMenu/Audio\n"
			+ "350 click FEManager/OptionsAudioMenu/Subtitles/Next\n360 click FEManager/OptionsAudioMenu/Apply\n370 click FEManager/OptionsAudioMenu/Back\n"
			+ "380 click FEManager/OptionsMenu/Back\n390 click FEManager/MainMenu/NewGame\n400 key Escape\n410 click FEManager/MainMenu/NewGame\n"
			+ "420 show FEManager/NewGameMenu/Mission2/Lock\n420 show FEManager/NewGameMenu/Mission0/Complete\n420 show FEManager/NewGameMenu/Mission1/Complete\n"
			+ "420 click FEManager/NewGameMenu/Mission2\n430 click FEManager/NewGameMenu/Mission1\n"
			+ "550 show GameUIManager/Subtitle\n560 show COMANDO\n960 click GameUIManager/MissionInfo/Continue\n970 key Alpha1\n1000 mouse 200 540\n"
			+ "1010 mouse 200 540 left\n1250 pad XBOX_B_Button\n1280 show GameUIManager/Score\n1290 key Escape\n1300 key Escape\n", persistent);
	});

	static int After(string line, int from)
	{
		int at = s_log.Value.IndexOf(line, from + 1, StringComparison.Ordinal);
		Assert.True(at > from, "expected after " + from + ": " + line + "\n" + s_log.Value);
		return at;
	}

	[Fact]
	public void CompletingTU01ContinuesIntoTheSecondMission()
	{
		int started = After("MapManager.Start(): BaseName=PA Dir=PA", After("[MISSIONCOMPLETEMENU] UpdateStateInitialise", 0));
		After("[SHOW] COMANDO at 900 1000 0 life 800", After("Set loading state to: Nowt", started));
	}

	[Fact]
	public void TheSecondMissionsBriefingShowsItsSubtitleUnlessSubtitlesAreOff()
	{
		After("[SHOW] GameUIManager/Subtitle shown \"COMANDO: PA_COMANDO_01\"", After("MapManager.Start(): BaseName=PA Dir=PA", 0));
		Assert.Contains("[SHOW] GameUIManager/Subtitle hidden", s_selector.Value);
	}

	[Fact]
	public void TheNoticeOfAVIPLeftBehindShowsItsTextAndReturnGoesOn()
	{
		int shown = After("[SHOW] GameUIManager/MissionInfo/Message shown \"GLOBAL_IT01\"", 0);
		After("[SHOW] COMANDO at 697 998 0", After("[SHOW] GameUIManager/MissionInfo hidden", shown));
	}

	[Fact]
	public void WithTwoMissionsAvailableNewGameOpensTheSelectorWhoseUnlockedSlotStartsItsMission()
	{
		string log = s_selector.Value;
		int back = log.IndexOf("[FEMANAGER] Enable new menu --> MainMenu", log.IndexOf("[FEMANAGER] Enable new menu --> NewGameMenu"));
		Assert.True(back > 0 && log.IndexOf("[FEMANAGER] Enable new menu --> NewGameMenu", back) > back);
		int locked = log.IndexOf("[SHOW] FEManager/NewGameMenu/Mission2/Lock shown");
		int unlocked = log.IndexOf("[EVENTSYSTEM] Selected Mission1", locked);
		Assert.True(locked > 0 && unlocked > locked && !log.Substring(locked, unlocked - locked).Contains("LoadLevel"));
		Assert.Contains("Mission0/Complete shown", log);
		Assert.Contains("Mission1/Complete hidden", log);
		Assert.Contains("[SHOW] COMANDO at 900 1000 0 life 800", log.Substring(log.IndexOf("MapManager.Start(): BaseName=PA Dir=PA", unlocked)));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void TheScoreScreenStaysAndEndsWhenThePlayerTakesUpThePad()
	{
		string log = s_selector.Value;
		int pad = log.IndexOf("[INPUTMANAGER] Set controller in use: YES");
		int shown = log.IndexOf("[SHOW] GameUIManager/Score shown", pad + 1);
		Assert.True(pad > 0 && shown > pad && log.IndexOf("[GAMEUIMANAGER] ActivateMissionCompleteMenu", shown) > shown);
	}

	[Fact]
	public void TheSecondMissionsScoreScreenShowsItsFiguresAndEndsIntoMissionComplete()
	{
		int score = After("[SHOW] GameUIManager/Score shown", After("[SHOW] COMANDO at 697 998 0", 0));
		int figures = After("[SHOW] GameUIManager/Score/InfoPanel2/Loaded shown \"0\"", After("[SHOW] GameUIManager/Score/InfoPanel0/Time shown \"00:00:10\"", score));
		After("[SHOW] GameUIManager/Score hidden", After("TriggerAchievement --> PA", After("[MISSIONCOMPLETEMENU] UpdateStateInitialise", figures)));
		Assert.DoesNotContain("Exception", s_log.Value);
	}

	// In an exterior the minimap's box follows the view as it scrolls (the view's centre 999 1000 ->
	// 999 1340: the box one tenth of the minimap up), and the view turns about the map point at the
	// screen's centre.
	[Fact]
	public void TheExteriorsMinimapBoxFollowsTheViewWhichTurnsAboutTheScreensCentre()
	{
		int start = After("[SHOW] MINIMAP box -9.3 -11.4 13.2 15.0", After("[SHOW] VISOR at 567 399 centre 999 1000", After("MapManager.Start(): BaseName=TU02 Dir=TU02", 0)));
		int scrolled = After("[SHOW] MINIMAP box -9.3 -10.4 13.2 16.1", After("[SHOW] VISOR at 908 399 centre 999 1340", start));
		int turned = After("[SHOW] VISOR at 569 619 centre 999 1341", scrolled);
		Assert.DoesNotContain("Exception", s_log.Value.Substring(0, turned));
	}

	// A left click on the minimap centres the view on the map point under it (a dot sits at TU02's
	// minimap centre 0.01 0.38 + its position * m_worldScale / the map's size 10.88: the screen point
	// 8.006 5.71 is 1500 1000), the box following; a right click on it hides the map.
	[Fact]
	public void AClickOnTheMinimapCentresTheViewThereAndARightClickHidesIt()
	{
		int tu02 = After("MapManager.Start(): BaseName=TU02 Dir=TU02", 0);
		int before = Math.Max(After("[SHOW] VISOR at 909 399 centre 999 1342", tu02), After("[SHOW] MINIMAP box -9.3 -10.3 13.2 16.1", tu02));
		After("[SHOW] VISOR at 567 721 centre 1500 1000", before);
		After("[SHOW] HUD(Clone)/TopRight/MiniMap hidden", After("[SHOW] MINIMAP box -7.7 -11.4 14.8 15.0", before));
	}

	// In a turned view (view 2, Alt+Right from the first) the box follows the view on both axes: a
	// click centres it at 1000 1250 from 1500 1000 (the map's origin, each view's pivot, lies on
	// the background in this view too, so the camera leaves its edge in x).
	[Fact]
	public void InATurnedViewTheMinimapBoxFollowsAClickOnBothAxes()
	{
		int turned = After("[SHOW] MINIMAP box -9.9 -9.3 16.6 13.2", After("[SHOW] VISOR at 67 399 centre 1500 999", After("MapManager.Start(): BaseName=TU02 Dir=TU02", 0)));
		After("[SHOW] MINIMAP box -11.4 -8.5 15.0 14.0", After("[SHOW] VISOR at 567 560 centre 1001 1249", turned));
	}
}
