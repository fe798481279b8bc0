/*
 * Edits gameplay options: three sliders for scroll speed, viewcone strength and outline strength,
 * plus cycling choices for difficulty, vibration and save reminder. RefreshScreen loads the stored
 * options into the sliders and into the int fields that the OptionEnum handlers cycle. Apply
 * writes them back, pushes them to the engine, saves the preferences and opens OptionsMenu. Reset
 * writes the defaults and pushes them without saving, then refreshes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// \ingroup LOC_GDD_Menus_OptionsMenu
public class OptionsGameplayMenu : MonoBehaviour
{
    [Header("Sliders")]
    public Slider m_scrollSpeedSlider;
    public Slider m_viewconeStrengthSlider;
    public Slider m_outlineStrengthSlider;

    [Header("Enums")]
    public OptionEnum m_difficultyEnum;
    public OptionEnum m_controllerEnum;
    public OptionEnum m_vibrationEnum;
    public OptionEnum m_saveReminderEnum;
    
    /// <summary>
    /// Difficulty cycles through the values 0, 1 and 2.
    /// </summary>
    const int NUM_DIFFICULTY_LEVELS = 3;
    /// <summary>
    /// Working copies of the choices, written to the options only on Apply.
    /// </summary>
    int m_difficulty;
    int m_vibration;
    int m_saveReminder;


    // Gameplay tab
    public void OnEnable()
    {
        // Handlers are set on each enable, before RefreshScreen loads the values they cycle.
        m_difficultyEnum.m_enumHandler = UpdateDifficultyEnum;
        m_vibrationEnum.m_enumHandler = UpdateVibrationEnum;
        m_saveReminderEnum.m_enumHandler = UpdateSaveReminderEnum;
        RefreshScreen();
    }

    void RefreshScreen()
    {
        // Scroll speed is a 0-to-1 fraction scaled to the slider range: 0.5 on a maxValue of 100
        // shows as 50.
        m_scrollSpeedSlider.value = OriginalGameOptions.ScrollSpeed * m_scrollSpeedSlider.maxValue;
        m_viewconeStrengthSlider.value = OriginalGameOptions.ViewconeAlpha * m_scrollSpeedSlider.maxValue;
        m_outlineStrengthSlider.value = OriginalGameOptions.OutlineAlpha * m_outlineStrengthSlider.maxValue;

        m_difficulty = OriginalGameOptions.Difficulty;
        m_vibration = OriginalGameOptions.IsVibrationEnabled ? 1 : 0;
        m_saveReminder = OriginalGameOptions.IsSaveReminderEnabled ? 1 : 0;
        m_difficultyEnum.UpdateEnum(0);
        m_vibrationEnum.UpdateEnum(0);
        m_saveReminderEnum.UpdateEnum(0);
    }

    public void OnApplyPressed()
    {
        // Each value is divided back into a fraction before it is stored.
        OriginalGameOptions.ScrollSpeed = m_scrollSpeedSlider.value / m_scrollSpeedSlider.maxValue;
        OriginalGameOptions.ViewconeAlpha = m_viewconeStrengthSlider.value / m_scrollSpeedSlider.maxValue;
        OriginalGameOptions.OutlineAlpha = m_outlineStrengthSlider.value / m_outlineStrengthSlider.maxValue;
        OriginalGameOptions.Difficulty = m_difficulty;
        OriginalGameOptions.IsVibrationEnabled = m_vibration == 1;
        OriginalGameOptions.IsSaveReminderEnabled = m_saveReminder == 1;

        // Pushed to the engine before saving, so the new values take effect even if the save is
        // not reached.
        OriginalGameOptions.ApplyUnityOptions();

        Debug.Log("[OPTIONGAMEPLAYMENU] --> Save");
        Globals.g_pPreferencias.Save();

        // Uses FEManager first and PauseManager otherwise; with neither, the screen stays open.
        if (FEManager.Instance() != null)
            FEManager.Instance().OpenMenuByName("OptionsMenu");
        else if(PauseManager.Instance() != null)
            PauseManager.Instance().OpenMenuByName("OptionsMenu");
    }

    public void OnResetPressed()
    {
        GameDefaultPrefs defaultPrefs = OriginalGame.DefaultPrefs();
     
        OriginalGameOptions.ScrollSpeed = defaultPrefs.ScrollSpeed;
        OriginalGameOptions.ViewconeAlpha = defaultPrefs.ViewconeAlpha;
        OriginalGameOptions.OutlineAlpha = defaultPrefs.OutlineAlpha;
        OriginalGameOptions.Difficulty = defaultPrefs.Difficulty;
        OriginalGameOptions.IsVibrationEnabled = defaultPrefs.IsVibrationEnabled;
        OriginalGameOptions.IsSaveReminderEnabled = defaultPrefs.IsSaveReminderEnabled;

        OriginalGameOptions.ApplyUnityOptions();

        RefreshScreen();
    }

    public string UpdateDifficultyEnum(int aChange)
    {
        // Adding NUM_DIFFICULTY_LEVELS keeps the sum non-negative before %: from 0 with -1, (0 - 1
        // + 3) % 3 = 2, and from 2 with +1, (2 + 1 + 3) % 3 = 0.
        m_difficulty = (m_difficulty + aChange + NUM_DIFFICULTY_LEVELS) % NUM_DIFFICULTY_LEVELS;
        return UnityToGame.GetDifficultyString(m_difficulty);
    }

    public string UpdateVibrationEnum(int aChange)
    {
        // The & 1 wraps: from 1 a change of +1 gives 0, and from 0 a change of -1 gives 1.
        m_vibration = (m_vibration + aChange) & 1;
        return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + ((m_vibration == 1) ? "ON" : "OFF"), true);
    }

    public string UpdateSaveReminderEnum(int aChange)
    {
        // Wraps between 0 and 1 the same way as vibration.
        m_saveReminder = (m_saveReminder + aChange) & 1;
        return I2.Loc.LocalizationManager.GetTranslation("FEMenu/FE_GENERAL_" + ((m_saveReminder == 1) ? "ON" : "OFF"), true);
    }
}	
