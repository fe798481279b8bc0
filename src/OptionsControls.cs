/*
 * Handles the controls options tab: enabling the tab and pressing reset both call RefreshScreen.
 */
using UnityEngine;
using UnityEngine.UI;

/// \ingroup LOC_GDD_Menus_OptionsMenu
public class OptionsControls : MonoBehaviour
{
    public void OnEnable()
    {
        RefreshScreen();
    }

    void RefreshScreen()
    {
       
    }

    public void OnApplyPressed()
    {
       
    }

    public void OnResetPressed()
    {
        RefreshScreen();
    }
}
