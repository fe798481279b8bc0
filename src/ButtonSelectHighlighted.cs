/*
 * Makes hovering over a selectable select it, so pointer and keyboard or pad highlighting stay in
 * step. It plays the highlight and click clips through an AudioUI on the same object, and clears
 * the hover look when the object loses selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class ButtonSelectHighlighted : MonoBehaviour, IPointerEnterHandler, IDeselectHandler, ISelectHandler, IPointerClickHandler, IPointerExitHandler
{
	public AudioClip m_AudioHighlight;
	public AudioClip m_AudioSelect;

	private AudioUI m_audioUI;

	void Start()
	{
		// Stays null when this object has no AudioUI; then both sounds are skipped.
		m_audioUI = GetComponent<AudioUI>();
	}

	private static GameObject s_current_selected;

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Unity refuses to select while a selection change is already in progress, so hovering
		// during one is ignored.
		if (!EventSystem.current.alreadySelecting)
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if ((gameObject.GetComponent<Button>() != null))
		{

			// Turning the Button off and on again resets its pointer and selection state, so it is
			// no longer drawn as highlighted.
			gameObject.GetComponent<Button>().enabled = false;
			gameObject.GetComponent<Button>().enabled = true;
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		// Clears the hover state when focus moves elsewhere, so a button the pointer left does not
		// stay highlighted.
		GetComponent<Selectable>().OnPointerExit(null);
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (m_audioUI)
		{
			m_audioUI.StartSoundEffect(m_AudioHighlight);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (m_audioUI)
		{
			m_audioUI.StartSoundEffect(m_AudioSelect);
		}
	}
}
