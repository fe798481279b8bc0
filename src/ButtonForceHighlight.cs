/*
 * Sets the Image's color to the Button's highlighted color while the pointer is over it, and back
 * to the Button's normal color when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Button))]
public class ButtonForceHighlight : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	private Image m_image;

	private Button m_button;
	
	private void Start()
	{
		m_image = GetComponent<Image>();
		m_button = GetComponent<Button>();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		m_image.color = m_button.colors.highlightedColor;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		m_image.color = m_button.colors.normalColor;
	}
}
