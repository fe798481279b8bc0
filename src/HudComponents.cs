/*
 * Keeps the main HUD references as a singleton and runs per-frame upkeep. It shows the
 * bottom-right panel once a sub-interface is active, and hides the tooltip outside game and
 * inventory modes. It makes the input canvas group interactive only while the game cursor is
 * active. A save-reminder clock counts up from zero, shows mm:ss, pulses on each new minute and
 * tints toward a gradient color; ClockUIReset and Save restart it. Tooltips are placed by a
 * coroutine that waits a frame for layout.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HudComponents : MonoBehaviour
{
	public Canvas m_mainCanvas;

	[Header("Virtual Canvas Size")]
	public float m_canvasWidth = 1920f;

	public float m_canvasHeight = 1080f;

	private static HudComponents s_instance;

	public HUD_BottomRightPanel m_bottomRight;

	public HUD_CharacterSelect m_characterSelect;

	public GameObject m_topRight;

	public RectTransform tooltip;

	public TextMeshProUGUI tooltipText;

	public CanvasGroup toolTipCG;

	[Header("Save Timer")]
	public Gradient gradientColor;

	public GameObject clockUI;

	public TextMeshProUGUI timerText;

	[Header("Top Level Input")]
	public CanvasGroup m_inputCanvasGroup;

	private float timer;

	private int hours;

	private int minutes;

	private int seconds;

	private int prevSec = -1;

	private int prevMin;

	private RectTransform canvasRect;

	private RectTransform characterSelectRect;

	private RectTransform clockUIRect;

	private float clockX = 0f;

	private void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
		canvasRect = m_mainCanvas.GetComponent<RectTransform>();
		characterSelectRect = m_characterSelect.GetComponent<RectTransform>();
		clockUIRect = clockUI.GetComponent<RectTransform>();
	}

	private void Update()
	{
		SaveTimer();
		// CharSelectHotkey runs only while the bottom-right panel is hidden.
		if (!m_bottomRight.gameObject.activeSelf)
		{
			m_bottomRight.CharSelectHotkey();
		}
		// Any exception while reading the game's interfaces, such as a null Globals.g_pJuego, ends
		// this frame's Update early and skips the tooltip and input checks below.
		try
		{
			if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null && !m_bottomRight.gameObject.activeSelf)
			{
				enableBottomRight(aState: true);
			}
		}
		catch
		{
			return;
		}
		if ((bool)tooltip && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_INVENTARIO && tooltip.gameObject.activeSelf)
		{
			ToogleTooltip(enableTooltip: false, "");
		}
		// Syncs only on a mismatch, so interactable and blocksRaycasts both follow IsCursorActive.
		if ((bool)m_inputCanvasGroup && Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.IsCursorActive() != m_inputCanvasGroup.interactable)
		{
			m_inputCanvasGroup.interactable = Globals.g_pGestorAplicacion.IsCursorActive();
			m_inputCanvasGroup.blocksRaycasts = Globals.g_pGestorAplicacion.IsCursorActive();
		}
	}

	public static bool HasInstance()
	{
		if (s_instance == null)
		{
			return false;
		}
		return true;
	}

	public static HudComponents Instance()
	{
		return s_instance;
	}

	public void enableBottomRight(bool aState)
	{
		m_bottomRight.gameObject.SetActive(aState);
	}

	public void enableTopRight(bool aState)
	{
		m_topRight.gameObject.SetActive(aState);
	}

	public void enableCharacters(bool aState)
	{
		m_characterSelect.enableCharacters(aState);
	}

	public bool areCharactersEnabled()
	{
		return m_characterSelect.areCharactersEnabled();
	}

	public void toggleCharacters()
	{
		if (areCharactersEnabled())
		{
			enableCharacters(aState: false);
		}
		else
		{
			enableCharacters(aState: true);
		}
	}

	public void ToogleTooltip(bool enableTooltip, string text)
	{
		if (tooltip == null || tooltipText == null)
		{
			return;
		}
		// Hiding sets alpha to 0 at once; showing goes through the coroutine.
		if (!enableTooltip)
		{
			toolTipCG.alpha = 0f;
		}
		else
		{
			StartCoroutine(HandleToolTip(text));
		}
	}

	private IEnumerator HandleToolTip(string text)
	{
		tooltipText.text = text;
		// Waiting one frame lets layout resize the tooltip to the new text before its width is
		// read.
		yield return null;
		float scaleFactor = m_mainCanvas.scaleFactor;
		Vector2 position = Input.mousePosition;
		// Shifts the tooltip left by however far it would overflow the right screen edge. On a
		// 1920-pixel screen at scale 1, mouse x 1800 and width 200 overflow by 80, so x becomes
		// 1720. Dividing by scaleFactor turns screen pixels into canvas units.
		float xCorrection = ((position.x + tooltip.rect.width * scaleFactor > Screen.width) ? (position.x + tooltip.rect.width * scaleFactor - Screen.width) : 0f);
		float x = position.x / scaleFactor - xCorrection / scaleFactor;
		float y = position.y / scaleFactor;
		tooltip.anchoredPosition = new Vector2(x, y);
		yield return null;
		toolTipCG.alpha = 1f;
	}

	private void SaveTimer()
	{
		// While the reminder is not visible, the clock is held at zero and hidden by zero scale
		// every frame.
		if (!GameUIManager.clockReminderVisible)
		{
			ClockUIReset();
			return;
		}
		if (clockUI == null || timerText == null || !OriginalGameOptions.IsSaveReminderEnabled)
		{
			return;
		}
		// Inventory, manual and pause modes hide the clock without advancing the timer.
		if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_INVENTARIO || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_MANUAL || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_PAUSA)
		{
			clockUI.SetActive(value: false);
			return;
		}
		if (!clockUI.activeSelf)
		{
			clockUI.SetActive(value: true);
		}
		float gradientPos;
		if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
		{
			((CControlTerminalGestorCaras)Globals.g_pJuego.GetSupraInterfaz().GetTerminal().FindControl(0, IdElem.Val.ELEM_GESTORCARAS)).GetCurrentValidHeads();
			float x = canvasRect.sizeDelta.x / 2f;
			// Moves the clock right only when the character bar plus half the clock is wider than
			// half the canvas. Canvas 1920, bar 900 and clock 200 give 900 + 100 - 960 = 40; a
			// narrower bar gives 0. The position is written only when this value changes.
			float newClockX = Mathf.Max(0f, characterSelectRect.sizeDelta.x + clockUIRect.sizeDelta.x / 2f - x);
			if (clockX != newClockX)
			{
				clockUIRect.anchoredPosition = new Vector2(newClockX, clockUIRect.anchoredPosition.y);
				clockX = newClockX;
			}
		}
		// The timer stops growing at 3599 seconds, and from then on the text reads 59:59.
		if (timer < 3599f)
		{
			timer += Time.deltaTime;
		}
		minutes = (int)Mathf.Floor(timer / 60f);
		seconds = (int)Mathf.Floor(timer % 60f);
		hours = 0;
		// Nothing is drawn during the first second.
		if (timer < 1f)
		{
			return;
		}
		if (minutes >= 60)
		{
			minutes -= hours * 60;
		}
		if (seconds != prevSec)
		{
			prevSec = seconds;
			string firstField = ((hours < 1) ? NumberStringCache.getNumberD2(minutes) : NumberStringCache.getNumberD2(hours));
			string secondField = ((hours < 1) ? NumberStringCache.getNumberD2(seconds) : NumberStringCache.getNumberD2(minutes));
			if (timer < 3599f)
			{
				timerText.text = string.Format("{0}:{1}", firstField, secondField);
			}
			else
			{
				timerText.text = string.Format("{0}:{1}", 59, 59);
			}
		}
		// The clock, scaled to zero by ClockUIReset, pops in while the whole-second timer reads
		// 60.
		if ((int)timer == 60 && clockUI.transform.localScale == Vector3.zero)
		{
			LeanTween.scale(clockUI, Vector3.one, 0.1f).setEaseInBounce();
		}
		// Each new nonzero minute pulses the clock to 1.1 scale and back, 0.25 s each way. A
		// change back to minute 0 returns before the tint.
		if (minutes != prevMin)
		{
			prevMin = minutes;
			if (minutes == 0)
			{
				return;
			}
			LeanTween.scale(clockUI, new Vector3(1.1f, 1.1f, 1.1f), 0.25f).setOnComplete(delegate
			{
				LeanTween.scale(clockUI, Vector3.one, 0.25f);
			});
		}
		// The gradient position is timer / 300, so 150 s samples 0.5 and 300 s samples 1. The
		// color ping-pongs between white and that sample on a two-second cycle.
		gradientPos = timer * 100f / 300f / 100f;
		clockUI.GetComponent<Image>().color = Color.Lerp(Color.white, gradientColor.Evaluate(gradientPos), Mathf.PingPong(Time.time, 1f));
	}

	public void Save()
	{
		ClockUIReset();
		// Sends the quick-save key, then spawns a LoadSaveConfirmation on an object that survives
		// scene loads.
		UnityToGame.SendVirtualKeyPress(TJVKey.JVK_QUICK_SAVE);
		GameObject confirmationObject = new GameObject();
		confirmationObject.name = "LoadSaveConfirmation";
		UnityEngine.Object.DontDestroyOnLoad(confirmationObject);
		confirmationObject.AddComponent<LoadSaveConfirmation>().Init(isLoad: false);
	}

	public void ClockUIReset()
	{
		if (clockUI != null)
		{
			clockUI.transform.localScale = Vector3.zero;
		}
		timer = 0f;
	}
}
