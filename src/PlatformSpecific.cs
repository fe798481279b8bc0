/*
 * Enables or disables its GameObject at Awake, based on the platform values held in static fields,
 * which default to a desktop MAC.
 */
using UnityEngine;

public class PlatformSpecific : MonoBehaviour
{
    public enum Platform
    {
        Android,
        iOS,
        PC,
        MAC,
        Linux,
        PS4,
        Switch,
        Xbox,
        ALL_MOBILE_PLATFORMS,
        ALL_DESKTOP_PLATFORMS,
        ALL_CONSOLE_PLATFORMS
    }

    public static Platform s_currentPlaform = Platform.MAC;
    public static bool s_isMobile = false;
    public static bool s_isDesktop = true;
    public static bool s_isConsole = false;
    public Platform[] m_enableIf;
    public Platform[] m_disableIf;

    void Awake()
    {
        bool lEnabled = true;
        // Any match in m_enableIf enables the object; a null or empty list leaves it enabled.
        if (m_enableIf != null && m_enableIf.Length > 0)
        {
            lEnabled = false;
            for (int i = 0; !lEnabled && i < m_enableIf.Length; i++)
            {
                lEnabled = IsPlatform(m_enableIf[i]);
            }
        }

        if (m_disableIf != null && m_disableIf.Length > 0)
        {
            // Any match in m_disableIf then wins. With the defaults, enableIf
            // ALL_DESKTOP_PLATFORMS together with disableIf MAC gives false.
            for (int i = 0; lEnabled && i < m_disableIf.Length; i++)
            {
                lEnabled = !IsPlatform(m_disableIf[i]);
            }
        }

        gameObject.SetActive(lEnabled);
    }

    public static bool IsPlatform(Platform aPlatform)
    {
        // Group values return their flag; every other value must equal s_currentPlaform exactly.
        switch (aPlatform)
        {
            case Platform.ALL_MOBILE_PLATFORMS:
                return s_isMobile;
                
            case Platform.ALL_DESKTOP_PLATFORMS:
                return s_isDesktop;
                
            case Platform.ALL_CONSOLE_PLATFORMS:
                return s_isConsole;
                
            default:
                return aPlatform == s_currentPlaform;
                
        }
    }
}
