/*
 * Keeps a button label showing a Chinese text and an English text joined with a slash, and copies
 * the Chinese text's font, rewriting both whenever either source text changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BodgedChineseEnglishButton : MonoBehaviour
{
    public Text m_chineseText;
    public Text m_englishText;
    public Text m_buttonText;

    private string m_currentChinese = "";
    private string m_currentEnglish = "";

    void OnEnable()
    {
        RefreshString();
    }

    void Update()
    {
        // Both sources are compared with cached copies, so the label and font are only rewritten
        // on frames where a source text actually changed.
        if (m_currentChinese != m_chineseText.text || m_currentEnglish != m_englishText.text)
        {
            RefreshString();
        }
    }

    void RefreshString()
    {
        m_currentChinese = m_chineseText.text;
        m_currentEnglish = m_englishText.text;

        // For example, sources "A" and "B" give the label "A / B".
        m_buttonText.text = m_currentChinese + " / " + m_currentEnglish;

        //need to copy the font too because that doesn't transfer when an asset is updated
        m_buttonText.font = m_chineseText.font;
    }
}
