/*
 * Drives the top-right HUD buttons. Each press handler forwards a left or right press of a fixed
 * element id to the game's SupraInterfaz. Update switches the objective tooltip's UIEffect factors
 * and button depending on whether a sub-interface is active. The eye methods swap sprites, and the
 * additionals methods forward to m_additionals when it is assigned.
 */
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HUD_TopRightPanel : MonoBehaviour
{
	public Sprite m_eyePressedSprite;

	public Sprite m_eyeUnPressedSprite;

	public Sprite m_eyeHighlightedSprite;

	public Image m_eyeImage;

	public Button m_eyeButton;

	public HUD_Additionals m_additionals;

	public HUD_ShowToolTipOnHover objectiveTooltip;

	private Button toolTipButton;

	private Camera mainCam;

	/// <summary>
	/// Notifies the game and opens the bonus book screen only when that screen reports a bonus
	/// book.
	/// </summary>
	public void onBonusBookPressed()
	{
		if (GameUIManager.FetchBonusBookScreen().hasBonusBook())
		{
			Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_COLECCIONARIO);
			GameUIManager.FetchBonusBookScreen().onBonusBookOpen();
		}
	}

	private void Start()
	{
		mainCam = Camera.main;
		// toolTipButton stays null when no tooltip is assigned, and Update returns before reading
		// it in that case.
		if (objectiveTooltip != null)
		{
			toolTipButton = objectiveTooltip.GetComponent<Button>();
		}
	}

	private void Update()
	{
		if (objectiveTooltip == null)
		{
			return;
		}
		if (Globals.g_pJuego == null)
		{
			return;
		}
		if (Globals.g_pJuego.GetSupraInterfaz() == null)
		{
			return;
		}
		// Acts only on a change of state. With no active sub-interface, the tooltip and its third
		// child get effect factor 1 and the button is disabled. Once a sub-interface is active,
		// the factors go to 0 and the button is re-enabled. Checking toolTipButton.enabled stops
		// this from repeating every frame.
		if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null && toolTipButton.enabled)
		{
			objectiveTooltip.GetComponent<UIEffect>().effectFactor = 1f;
			// GetChild(2) needs the tooltip to have at least three children, or it throws.
			objectiveTooltip.transform.GetChild(2).GetComponent<UIEffect>().effectFactor = 1f;
			objectiveTooltip.GetComponent<Button>().enabled = false;
		}
		else if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null && !toolTipButton.enabled)
		{
			objectiveTooltip.GetComponent<UIEffect>().effectFactor = 0f;
			objectiveTooltip.transform.GetChild(2).GetComponent<UIEffect>().effectFactor = 0f;
			toolTipButton.enabled = true;
		}
	}

	public void onEyeButtonPressed()
	{
		Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_OJO);
	}

	public void onQuestionMarkButtonPressed()
	{
		Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_INTERROGACION);
	}

	public void onTargetButtonPressed()
	{
		Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_CAMINO);
	}

	public void ObjectivePathTooltip(string text)
	{
		if (objectiveTooltip != null)
		{
			objectiveTooltip.i2TermToShow = text;
		}
	}

	public void onCameraButtonPressed(BaseEventData click)
	{
		// The cast throws unless the event is pointer data, so this handler belongs on a pointer
		// event. Unity gives the left mouse button pointerId -1 and the right button -2.
		PointerEventData pointerEventData = (PointerEventData)click;
		if (pointerEventData.pointerId == -1)
		{
			Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoLeft(0, IdElem.Val.ELEM_CAMARA);
		}
		if (pointerEventData.pointerId == -2)
		{
			// On a right click, the selected Button is deselected before the right-press
			// notification is sent.
			if (pointerEventData.selectedObject != null)
			{
				pointerEventData.selectedObject.GetComponent<Button>().OnDeselect(null);
			}
			Globals.g_pJuego.GetSupraInterfaz().NotificaElementoPulsadoRight(0, IdElem.Val.ELEM_CAMARA);
		}
	}

	public void SetEyeUnPressed()
	{
		// SpriteState is a struct, so it is copied, edited and assigned back for the change to
		// reach the button.
		SpriteState spriteState = m_eyeButton.spriteState;
		spriteState.highlightedSprite = m_eyeHighlightedSprite;
		m_eyeButton.spriteState = spriteState;
		m_eyeImage.sprite = m_eyeUnPressedSprite;
	}

	public void SetEyePressed()
	{
		if (mainCam == null)
		{
			mainCam = Camera.main;
		}
		SpriteState spriteState = m_eyeButton.spriteState;
		spriteState.highlightedSprite = m_eyePressedSprite;
		m_eyeButton.spriteState = spriteState;
		m_eyeImage.sprite = m_eyePressedSprite;
		_ = ConsoleInteractionHandler.Instance != null;
	}

	private void SendClick()
	{
		// Sends a left press and then a release at the console cursor's fake mouse position.
		Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
		Globals.g_pGestorEventos.EvLeftUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
	}

	/// <summary>
	/// This method and the three after it forward to m_additionals and do nothing when it is
	/// unassigned.
	/// </summary>
	public void EnableAdditionalsPanel(bool aState)
	{
		if (m_additionals != null)
		{
			m_additionals.gameObject.SetActive(aState);
		}
	}

	public void addAdditional(IdElem.Val aUiElementId)
	{
		if (m_additionals != null)
		{
			m_additionals.addAdditional(aUiElementId);
		}
	}

	public void enableAdditional(IdElem.Val aUiElementId, bool aSetting)
	{
		if (m_additionals != null)
		{
			m_additionals.enableAdditional(aUiElementId, aSetting);
		}
	}

	public void lockAdditional(IdElem.Val aUiElementId, bool aSetting)
	{
		if (m_additionals != null)
		{
			m_additionals.lockAdditional(aUiElementId, aSetting);
		}
	}
}
