/*
 * Holds the options menu's list of controller screen CanvasGroups and a video button object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// \ingroup LOC_GDD_Menus_OptionsMenu
public class OptionsMenu : MonoBehaviour
{
    public List<CanvasGroup> m_controllerScreens;
    public GameObject m_videoButton;

    void Awake()
    {
    }
}
