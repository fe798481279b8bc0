/*
 * Edits video settings through five OptionEnum controls. On enable, each control is bound to a
 * handler that steps a local index by the given change and returns the label to show.
 * RefreshScreen loads the current values from OriginalGameOptions and redraws each control with a
 * change of 0. Nothing is written back until OnApplyPressed copies the locals into
 * OriginalGameOptions, applies them, saves preferences and navigates back. OnResetPressed applies
 * and saves the defaults, then refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OptionsVideoMenu : MonoBehaviour
{
	[Header("Enums")]
	public OptionEnum	m_resolutionEnum;

	public OptionEnum	m_qualityEnum;
	public OptionEnum	m_antiAliasEnum;
	public OptionEnum	m_fullScreenEnum;
	public OptionEnum	m_refreshRateEnum;

	private List<Resolution>	m_resList;
	private NavigationScreen	m_nav;

	private int	m_resIndex;

	private const int	NUM_QUALITY_LEVELS = 3;	// LOW | MEDIUM | HIGH
	private int	m_quality;
	private int	m_antiAliasing;
	private int	m_fullScreen;

	private const int	NUM_REFRESH_RATES = 3;
	private int	m_refreshRate;

	public void OnEnable()
	{
		m_resolutionEnum.m_enumHandler	= UpdateResolutionEnum;
		m_qualityEnum.m_enumHandler		= UpdateQualityEnum;
		m_antiAliasEnum.m_enumHandler	= UpdateAntiAliasEnum;
		m_fullScreenEnum.m_enumHandler	= UpdateFullScreenEnum;
		m_refreshRateEnum.m_enumHandler = UpdateRefreshRateEnum;

		m_resList		= new List<Resolution>();
		// Only width and height are copied before Distinct, so modes that differ only in refresh
		// rate appear once.
		m_resList.AddRange(Screen.resolutions.ToList().Select(resolution => {
			return new Resolution { width = resolution.width, height = resolution.height };
		}).Distinct());
		m_nav			= GetComponent<NavigationScreen>();

		RefreshScreen();
	}

	private void	Update()
	{
		Globals.UpdateGameResolution();		
	}

	private void	RefreshScreen()
	{
		int	screenWidth		= Screen.width;
		int	screenHeight	= Screen.height;

		if (OriginalGameOptions.s_isFullResolution)
		{
			screenWidth		= OriginalGameOptions.s_maxScreenWidth;
			screenHeight	= OriginalGameOptions.s_maxScreenHeight;
		}

		// In full-resolution mode the stored maximum size is matched instead of the current
		// screen. A size missing from the list gives -1, which Max clamps to the first entry.
		m_resIndex		= Mathf.Max(m_resList.FindIndex((v) => v.width == screenWidth && v.height == screenHeight), 0);
		m_quality		= OriginalGameOptions.QualityLevel;
		m_antiAliasing	= OriginalGameOptions.IsAntiAliasEnabled ? 1 : 0;
		m_fullScreen	= OriginalGameOptions.IsFullscreen ? 1 : 0;
		m_refreshRate	= OriginalGameOptions.RefreshRate;

		m_resolutionEnum.UpdateEnum(0);
		m_qualityEnum.UpdateEnum(0);
		m_antiAliasEnum.UpdateEnum(0);
		m_fullScreenEnum.UpdateEnum(0);
		m_refreshRateEnum.UpdateEnum(0);
	}

	public void	OnApplyPressed()
	{
		// m_resIndex indexes the deduplicated list built on enable.
		OriginalGameOptions.ScreenWidth		= m_resList[m_resIndex].width;
		OriginalGameOptions.ScreenHeight	= m_resList[m_resIndex].height;
		OriginalGameOptions.QualityLevel	= m_quality;
		OriginalGameOptions.IsAntiAliasEnabled = m_antiAliasing != 0;
		OriginalGameOptions.IsFullscreen	= m_fullScreen != 0;
		OriginalGameOptions.RefreshRate		= m_refreshRate;

		OriginalGameOptions.ApplyUnityOptions();

		Debug.Log("[OPTIONVIDEOMENU] --> Save");
		Globals.g_pPreferencias.Save();

		if (m_nav)
		{
			m_nav.GoBack();
		}
	}

	public void OnResetPressed() {
		GameDefaultPrefs def = OriginalGame.DefaultPrefs();
		OriginalGameOptions.ScreenWidth		= def.ScreenWidth;
		OriginalGameOptions.ScreenHeight	= def.ScreenHeight;
		OriginalGameOptions.QualityLevel	= def.QualityLevel;
		OriginalGameOptions.IsAntiAliasEnabled = def.IsAntiAliasEnabled;
		OriginalGameOptions.IsFullscreen	= def.IsFullscreen;
		OriginalGameOptions.RefreshRate		= def.RefreshRate;

		OriginalGameOptions.ApplyUnityOptions();

		Debug.Log("[OPTIONVIDEOMENU] --> Save");
		Globals.g_pPreferencias.Save();
		RefreshScreen();
	}

	public string	UpdateResolutionEnum(int aChange)
	{
		// Adding Count before the modulo wraps backwards: with 5 entries at index 0, a change of
		// -1 gives (0 - 1 + 5) % 5 = 4.
		m_resIndex	= (m_resIndex + aChange + m_resList.Count) % m_resList.Count;
		return string.Format("{0} x {1}", m_resList[m_resIndex].width, m_resList[m_resIndex].height);
	}

	public string	UpdateQualityEnum(int aChange)
	{
		// The same wrap is used here: (0 - 1 + 3) % 3 = 2, so stepping back from LOW selects HIGH.
		m_quality	= (m_quality + aChange + NUM_QUALITY_LEVELS) % NUM_QUALITY_LEVELS;

		string[] qualityString = new string[] { "LOW", "MEDIUM", "HIGH" };
		return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + qualityString[m_quality]);
	}

	public string	UpdateAntiAliasEnum(int aChange)
	{
		// Masking with 1 toggles for a change of plus or minus 1: (1 + 1) & 1 = 0, and (0 - 1) & 1
		// = 1 in two's complement.
		m_antiAliasing = (m_antiAliasing + aChange) & 1;

		return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + ((m_antiAliasing != 0) ? "ON" : "OFF"));
	}

	public string	UpdateFullScreenEnum(int aChange)
	{
		m_fullScreen = (m_fullScreen + aChange) & 1;

		return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + ((m_fullScreen != 0) ? "ON" : "OFF"));
	}

	public string	UpdateRefreshRateEnum(int aChange)
	{
		m_refreshRate = (m_refreshRate + aChange + NUM_REFRESH_RATES) % NUM_REFRESH_RATES;

		// Index 0 selects the default rate label, and 1 and 2 select the numbered ones.
		string[] refreshRateString = new string[] { "DEFAULT", "60", "30" };
		return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_VIDEO_REFRESH_" + refreshRateString[m_refreshRate]);
	}
}
