/*
 * Shows one toggle per language under m_List and applies the chosen one. RefreshList fetches the
 * list's ToggleGroup and hides the entries whose language is unsupported. RefreshScreen clears
 * every toggle and turns on the one for the current language. Apply sets and saves the language of
 * the active toggle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// \ingroup LOC_GDD_Menus_OptionsMenu
public class OptionsLanguageMenu : MonoBehaviour
{
    public RectTransform m_List;    

    ToggleGroup m_ToggleGroup;

    // --------------------------------------------------------------------------
    // --- Monobehaviour interface ------------------------------------------
    // --------------------------------------------------------------------------
    void Start()
    {
        RefreshList();
    }
    
    public void OnEnable()
    {
        RefreshList();
        RefreshScreen();
    }

    void RefreshScreen()
    {
        // Needs the group that RefreshList found, and at least one entry.
        if (!m_List || !m_ToggleGroup || m_List.childCount < 1)
            return;

        m_ToggleGroup.SetAllTogglesOff();

        foreach (Transform aTransform in m_List)
        {
            // Turn off all check marks
            aTransform.GetComponent<Toggle>().isOn = false;
        }

        // Set new enabled toggle
        int index = getIndexFromLanguage(OriginalGame.getCurrentLanguage());
        // With no matching active entry, getIndexFromLanguage returns 0, so the first child is
        // checked.
        m_List.GetChild(index).GetComponent<Toggle>().isOn = true;
    }

    private int getIndexFromLanguage(string aLanguage)
    {
        for(int i = 0; i < m_List.childCount; ++i)
        {
            // Skips the unsupported entries that RefreshList hid.
            if (m_List.GetChild(i).gameObject.activeSelf)
            {
                LanguageNode langNode = m_List.GetChild(i).GetComponent<LanguageNode>();

                if (langNode.m_language == aLanguage)
                {
                    return i;
                }
            }
        }

        return 0;
    }

    public void OnApplyPressed()
    {        
        // Takes the first active toggle; LINQ's First throws if no toggle is on.
        string lang = m_ToggleGroup.ActiveToggles().First().gameObject.GetComponent<LanguageNode>().m_language; 
        OriginalGame.SetLanguage(lang);
        OriginalGameOptions.TextLanguage = lang;

        Debug.Log("[OPTIONLANGUAGEMENU] --> Save");
        Globals.g_pPreferencias.Save();
    }

    public void OnResetPressed()
    {
        // Sets the default language in the game without saving it or changing TextLanguage.
        OriginalGame.SetLanguage(OriginalGame.Instance().getDefaultLanguage());

        RefreshScreen();
    }

    public void RefreshList()
    {
        // Start and OnEnable both call this; the null check on m_ToggleGroup makes the lookup and
        // filtering run only once.
        if (m_List && m_ToggleGroup == null)
        {
            m_ToggleGroup = m_List.GetComponent<ToggleGroup>();
            for (int i = 0; i < m_List.childCount; ++i)
            {
                if (!(OriginalGame.IsLanguageSupported(m_List.GetChild(i).GetComponent<LanguageNode>().m_language)))
                {
                    m_List.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
