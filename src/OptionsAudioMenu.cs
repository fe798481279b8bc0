/*
 * Lets the player edit audio options through five volume sliders and a subtitles on/off choice.
 * RefreshScreen scales each stored 0-to-1 volume by its slider's maxValue, and Apply divides back,
 * saves the preferences and navigates back. Moving the master or music slider changes the live
 * volume at once as a preview. Back restores those two volumes from the stored options, and
 * OnDisable reapplies the stored options whenever the screen closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// \ingroup LOC_GDD_Menus_OptionsMenu
public class OptionsAudioMenu : MonoBehaviour
{
    public AudioUI m_audio;

    [Header("Sliders")]
    public Slider m_masterVolumeSlider;
    public Slider m_musicVolumeSlider;
    public Slider m_sfxVolumeSlider;
    public Slider m_alliesVolumeSlider;
    public Slider m_briefingVolumeSlider;

    [Header("Enums")] 
    public OptionEnum m_subtitlesEnum;

    NavigationScreen m_nav;
    /// <summary>
    /// The subtitles choice as 0 or 1; it is written to the options only on Apply.
    /// </summary>
    int m_subtitles;


    public void OnEnable()
    {
        m_nav = GetComponent<NavigationScreen>();
        // Assigned on each enable, before RefreshScreen, so the OptionEnum routes its changes
        // through UpdateSubtitlesEnum.
        m_subtitlesEnum.m_enumHandler = UpdateSubtitlesEnum;
        RefreshScreen();
    }

    public void OnDisable()
    {
        OriginalGameOptions.ApplyUnityOptions();
    }

    void RefreshScreen()
    {
        // Stored volumes are fractions: 0.8 on a slider whose maxValue is 10 shows as 8.
        m_masterVolumeSlider.value = OriginalGameOptions.MasterVolume * m_masterVolumeSlider.maxValue;
        m_musicVolumeSlider.value = OriginalGameOptions.MusicVolume * m_musicVolumeSlider.maxValue;
        m_sfxVolumeSlider.value = OriginalGameOptions.SfxVolume * m_sfxVolumeSlider.maxValue;
        m_alliesVolumeSlider.value = OriginalGameOptions.AlliesVolume * m_alliesVolumeSlider.maxValue;
        m_briefingVolumeSlider.value = OriginalGameOptions.BriefingVolume * m_briefingVolumeSlider.maxValue;

        m_subtitles = OriginalGameOptions.ShouldDisplaySubtitles ? 1 : 0;
        m_subtitlesEnum.UpdateEnum(0);
    }

    public void OnApplyPressed()
    {
        // Converts back to a fraction: a slider at 8 of 10 stores 0.8.
        OriginalGameOptions.MasterVolume = m_masterVolumeSlider.value / m_masterVolumeSlider.maxValue;
        OriginalGameOptions.MusicVolume = m_musicVolumeSlider.value / m_musicVolumeSlider.maxValue;
        OriginalGameOptions.SfxVolume = m_sfxVolumeSlider.value / m_sfxVolumeSlider.maxValue;
        OriginalGameOptions.AlliesVolume = m_alliesVolumeSlider.value / m_alliesVolumeSlider.maxValue;
        OriginalGameOptions.BriefingVolume = m_briefingVolumeSlider.value / m_briefingVolumeSlider.maxValue;
        OriginalGameOptions.ShouldDisplaySubtitles = m_subtitles > 0;
        
        OriginalGameOptions.ApplyUnityOptions();

        Debug.Log("[OPTIONAUDIOMENU] --> Save");
        Globals.g_pPreferencias.Save();

        if (m_nav)
            m_nav.GoBack();
    }

    public void OnResetPressed()
    {
        // The defaults are pushed to the engine immediately but are not saved here. RefreshScreen
        // then shows them.
        GameDefaultPrefs defaultPrefs = OriginalGame.DefaultPrefs();

        OriginalGameOptions.MasterVolume = defaultPrefs.MasterVolume;
        OriginalGameOptions.MusicVolume = defaultPrefs.MusicVolume;
        OriginalGameOptions.SfxVolume = defaultPrefs.SfxVolume;
        OriginalGameOptions.AlliesVolume = defaultPrefs.AlliesVolume;
        OriginalGameOptions.BriefingVolume = defaultPrefs.BriefingVolume;
        OriginalGameOptions.ShouldDisplaySubtitles = defaultPrefs.ShouldDisplaySubtitles;

        OriginalGameOptions.ApplyUnityOptions();

        RefreshScreen();
    }

    public void OnBackPressed()
    {
        // Undoes the live preview from the slider callbacks, because slider values not yet applied
        // were never stored.
        AudioListener.volume = OriginalGameOptions.MasterVolume;
        if(m_audio)
        {
            m_audio.SetBackgroundMusicVolume(OriginalGameOptions.MusicVolume);
        }

        // Uses FEManager if it exists and PauseManager otherwise; with neither, no menu opens.
        if (FEManager.Instance() != null)
            FEManager.Instance().OpenMenuByName("OptionsMenu");
        else if(PauseManager.Instance() != null)
            PauseManager.Instance().OpenMenuByName("OptionsMenu");
    }

    public void OnMasterVolumeChanged(Slider slider)
    {
        // Preview only; the value reaches the options only through Apply.
        AudioListener.volume = slider.value / slider.maxValue;
    }

    public void OnMusicVolumeChanged(Slider slider)
    {
        if(m_audio)
        {
            m_audio.SetBackgroundMusicVolume(slider.value / slider.maxValue);
        }
    }

    public string UpdateSubtitlesEnum(int aChange)
    {
        // The & 1 wraps in both directions: from 0 a change of -1 gives -1 & 1 = 1, and from 1 a
        // change of +1 gives 2 & 1 = 0.
        m_subtitles = (m_subtitles + aChange) & 1;
        return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + ((m_subtitles == 1) ? "ON" : "OFF"), true);
    }
}
