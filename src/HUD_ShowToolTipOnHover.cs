/*
 * Shows a localized or raw tooltip once the pointer has stayed over the button for hoverTime
 * seconds, and hides it on exit if it was shown.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class HUD_ShowToolTipOnHover : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	/// <summary>
	/// Adds frame time until hoverTime is reached. The text is i2TermToShow as-is when
	/// setupDirectly is set, otherwise the translation of category/term.
	/// </summary>
	private IEnumerator HoverTime()
	{
		while (currentHover < hoverTime)
		{
			currentHover += Time.deltaTime;
			yield return null;
		}
		
		if (!setupDirectly)
		{
			HudComponents.Instance().ToogleTooltip(true, LocalizationManager.GetTranslation(this.i2Category + "/" + this.i2TermToShow, true, 0, true, false, null, null));
		}
		else
		{
			HudComponents.Instance().ToogleTooltip(true, this.i2TermToShow);
		}
		hasTriggeredToolTip = true;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		base.StartCoroutine(HoverTime());
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Stopping the coroutine and zeroing the counter makes every new hover wait the full time
		// again.
		base.StopAllCoroutines();
		currentHover = 0f;
		if (hasTriggeredToolTip)
		{
			HudComponents.Instance().ToogleTooltip(false, "");
			hasTriggeredToolTip = false;
		}
	}

	private void Start()
	{
		this.thisButton = base.GetComponent<Button>();
	}

	public float hoverTime = 3f;
	public bool setupDirectly;
	public string i2Category = "";
	public string i2TermToShow = "";
	private float currentHover;
	private Button thisButton;
	private bool hasTriggeredToolTip;
}
