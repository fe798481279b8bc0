/*
 * Drives the key-binding screen. On enable it marks the controls menu as open on whichever of
 * FEManager or PauseManager exists. Unless this is a console instance, it also selects the Common
 * group and has KeyBindManager spawn its rows under m_List. Apply and Back check keybindsChanged
 * and, when it is set, go through a confirmation menu whose confirm handler does the work; Reset
 * always asks first. Each confirm handler clears keybindsChanged.
 */
using System;
using UnityEngine;
using static KeyBindActions;
using UnityEngine.UI;

public class OptionsControlsKeys : MonoBehaviour 
{
    //--------------------------------------------------------------------------
    //-- Public ----------------------------------------------------------------
    //--------------------------------------------------------------------------

    public Transform m_List;

    public Toggle commonToggle;
    public Toggle generalToggle;
    public Toggle characterToggle;

    
    //--------------------------------------------------------------------------
    //-- Private ---------------------------------------------------------------
    //--------------------------------------------------------------------------

    NavigationScreen m_nav;
    /// <summary>
    /// When true, enabling skips the toggles and row spawning and disabling skips despawning, but
    /// the open flag is still set and cleared.
    /// </summary>
    [SerializeField]
    bool isConsoleInstance = false;

    //--------------------------------------------------------------------------
    //-- PUBLIC Methods --------------------------------------------------------
    //--------------------------------------------------------------------------


    public void OnEnable()
    {
        if (FEManager.Instance() != null)
            FEManager.Instance().ControlsMenuOpen = true;
        else if (PauseManager.Instance() != null)
            PauseManager.Instance().ControlsMenuOpen = true;
        if (isConsoleInstance)
            return;
        
        // Puts the group toggles on Common to match the group spawned below.
        this.generalToggle.isOn = false;
        this.characterToggle.isOn = false;
        this.commonToggle.isOn = true;

        KeyBindManager.Instance().SpawnKeyBinds(m_List, OptionsGroup.Common);
        m_nav = GetComponent<NavigationScreen>();
    }

    public void OnDisable()
    {
        if(FEManager.Instance() != null)
            FEManager.Instance().ControlsMenuOpen = false;
        else if (PauseManager.Instance() != null)
            PauseManager.Instance().ControlsMenuOpen = false;
        // Mirrors OnEnable: rows are despawned only on the instances that spawned them.
        if (!isConsoleInstance)
            KeyBindManager.Instance().DespawKeyBinds(m_List);
    }

    public void OnApplyPressed()
    {
        // With no changes, the confirmation menu is skipped and the bindings are saved directly.
        if (KeyBindManager.Instance().keybindsChanged)
            ChangeToMenu("OptionsApplyKeyBind");
        else
            OnApplyConfirmed();
    }

    public void OnApplyConfirmed()
    {
        KeyBindManager.Instance().keybindsChanged = false;
        LoadSaveKeybinds.Save(KeyBindManager.Instance().GetKeyBinds());
        ChangeToMenu("OptionsMenu");
    }

    public void OnResetPressed()
    {
        ChangeToMenu("OptionsResetKeyBind");
    }

    public void OnResetConfirm()
    {
        // Passes true and then saves, whereas OnBackConfirmed passes false and saves nothing.
        KeyBindManager.Instance().ResetKeyBinds(true);
        KeyBindManager.Instance().keybindsChanged = false;
        LoadSaveKeybinds.Save(KeyBindManager.Instance().GetKeyBinds());
        ChangeToMenu("OptionsControlsKeyboardMenu");
    }
	
    public void OnBackPressed()
    {
        if (KeyBindManager.Instance().keybindsChanged)
            ChangeToMenu("OptionsBackKeyBind");
        else
            OnBackConfirmed();
    }

    public void OnBackConfirmed()
    {
        // Calls ResetKeyBinds(false) without saving, so the stored bindings stay as they were.
        KeyBindManager.Instance().ResetKeyBinds(false);
        KeyBindManager.Instance().keybindsChanged = false;
        ChangeToMenu("OptionsMenu");
    }

    /// <summary>
    /// Uses FEManager first and PauseManager otherwise; with neither, nothing happens.
    /// </summary>
    public void ChangeToMenu(string menuName)
    {
        if (FEManager.Instance() != null)
            FEManager.Instance().OpenMenuByName(menuName);
        else if(PauseManager.Instance() != null)
            PauseManager.Instance().OpenMenuByName(menuName);
    }

    public void ChangeGroup(int optionsGroup)
    {
        // Enum.ToObject does not check that the int is a defined OptionsGroup value, so the UI's
        // number is passed through unchanged.
        KeyBindManager.Instance().SpawnKeyBinds(m_List, (OptionsGroup)Enum.ToObject(typeof(OptionsGroup), optionsGroup));
    }
}
