/*
 * Writes a localized hint into a shared Text while this element is hovered or selected, and blanks
 * it on exit or deselect unless some object is still selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Enables a UI element to show a text when it is selected or highlighted
/// </summary>
public class OptionHint : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IPointerExitHandler, IDeselectHandler
{
    public Text m_hintTextObject;
    public LocalizedString m_hintString;

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHint();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving with the pointer clears the hint only when the event reports no selected object,
        // so a controller selection keeps its hint visible.
        if (!eventData.selectedObject)
        {
            ClearHint();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        ShowHint();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!eventData.selectedObject)
        {
            ClearHint();
        }
    }

    private void ShowHint()
    {
        if (m_hintTextObject != null)
        {
            // The LocalizedString is assigned through its conversion to string, which gives the
            // text for the current language.
            m_hintTextObject.text = m_hintString;
        }
    }

    private void ClearHint()
    {
        if (m_hintTextObject != null)
        {
            m_hintTextObject.text = "";
        }
    }
}
