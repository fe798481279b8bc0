/*
 * Holds inspector-set default values for game options and exposes each through a read-only
 * property, so callers read defaults without touching the serialized fields. The two setter
 * methods work differently: they take a displayed option string, compare it with the localized on
 * and off texts, and write the matching static visibility flag on GameUIManager.
 */
using UnityEngine;
using I2.Loc;

public class GameDefaultPrefs : MonoBehaviour
{ 

	public float m_defaultScrollSpeed = 0.5f;
	public float m_defaultViewconeAlpha = 0.5f;
	public float m_defaultOutlineAlpha = 1.0f;
	/// <summary>
	/// Difficulty returns this enum cast to int, so callers get its underlying number rather than
	/// the enum value itself.
	/// </summary>
	public GameDifficulty m_difficulty;
	public int m_defaultController;
	public bool m_defaultIsVibrationEnabled;
	public bool m_defaultIsSaveReminderEnabled;
	/// <summary>
	/// The Range attributes keep these five volumes between 0 and 1 in the inspector; all start at
	/// full volume.
	/// </summary>
	[Range(0.0f, 1.0f)] public float m_musicVolume = 1;
	[Range(0.0f, 1.0f)] public float m_effectsVolume = 1;
	[Range(0.0f, 1.0f)] public float m_generalVolume = 1;
	[Range(0.0f, 1.0f)] public float m_alliesVolume = 1;
	[Range(0.0f, 1.0f)] public float m_briefingVolume = 1;
	public bool m_defaultShouldDisplaySubtitles = true;
	public int m_defaultScreenWidth;
	public int m_defaultScreenHeight;
	public int m_defaultQualityLevel = 2;
	public bool m_defaultIsAntiAliasEnabled = true;
	public bool m_defaultIsFullscreen = true;
	public int m_defaultRefreshRate;

	public float ScrollSpeed { get { return m_defaultScrollSpeed; } }
	public float ViewconeAlpha { get { return m_defaultViewconeAlpha; } }
	public float OutlineAlpha { get { return m_defaultOutlineAlpha; } }
	public int Difficulty { get { return (int)m_difficulty; } }
	public int Controller { get { return m_defaultController; } }
	public bool IsVibrationEnabled { get { return m_defaultIsVibrationEnabled; } }
	public bool IsSaveReminderEnabled { get { return m_defaultIsSaveReminderEnabled; } }
	/// <summary>
	/// Property and field names differ here: MasterVolume reads m_generalVolume and SfxVolume reads
	/// m_effectsVolume.
	/// </summary>
	public float MasterVolume { get { return m_generalVolume; } }
	public float MusicVolume { get { return m_musicVolume; } }
	public float SfxVolume { get { return m_effectsVolume; } }
	public float AlliesVolume { get { return m_alliesVolume; } }
	public float BriefingVolume { get { return m_briefingVolume; } }
	public bool ShouldDisplaySubtitles { get { return m_defaultShouldDisplaySubtitles; } }
	public int ScreenWidth { get { return m_defaultScreenWidth; } }
	public int ScreenHeight { get { return m_defaultScreenHeight; } }
	public int QualityLevel { get { return m_defaultQualityLevel; } }
	public bool IsAntiAliasEnabled { get { return m_defaultIsAntiAliasEnabled; } }
	public bool IsFullscreen { get { return m_defaultIsFullscreen; } }
	public int RefreshRate { get { return m_defaultRefreshRate; } }

	public void SetSubtitleVisibility(string value)
	{
		// The value must equal the translated on or off text exactly; any other string leaves
		// subTitleVisible as it was.
		if (value == LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_ON")) GameUIManager.subTitleVisible = true;
		if (value == LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_OFF")) GameUIManager.subTitleVisible = false;
	}

	public void SetClockVisibility(string value)
	{
		// Same matching as the subtitle setter, applied to clockReminderVisible.
		if (value == LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_ON")) GameUIManager.clockReminderVisible = true;
		if (value == LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_OFF")) GameUIManager.clockReminderVisible = false;
	}
}
