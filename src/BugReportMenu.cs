/*
 * Holds inspector references to a bug report form's panels, buttons, title field and title text,
 * and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;


public class BugReportMenu : MonoBehaviour
{
    public GameObject m_reportPanel;
    public GameObject m_confirmPanel;
    public GameObject m_cancelButton;
    public GameObject m_submitButton;
    public InputField m_titleField;
    public Text bugTitle;
}
