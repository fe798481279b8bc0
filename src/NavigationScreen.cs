using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Used to control the navigation in UI screens.
/// </summary>

public class NavigationScreen : MonoBehaviour
{
	public bool m_doNotSetNavigation;
	public GameObject m_defaultSelection;
	public bool m_requiresSelection = false;

	[Header ("Mapped buttons (X,O and △)")]
	public GameObject m_acceptButton;
	public GameObject m_backButton;
	public GameObject m_optionButton;
	public bool m_FixSwitchLocalization = false;
	public bool m_FixSwitchNavigationBtn = true;
	private Selectable selectableBtn = null;
	private Slider sliderToChange = null;
	private float sliderValue = 0;

	private CanvasGroup m_canvasGroup;
	private bool m_canvasIsInteractive = false;
	private int m_interactiveDelay = 0;
	private GameObject m_lastSelection = null;
	private Localize[] m_texts;

	/// <summary>
	/// Static, so it is shared across every navigation screen: a Start press seen by one screen
	/// arms back-on-release for whichever screen is active.
	/// </summary>
	private static bool canAcceptStartButton = false; // This is here to prevent Start Button from closing menus that are opened by pressing start button

	private GameObject m_objectPending;

	private void Awake()
	{
		m_texts = GetComponentsInChildren<Localize>();
	}

	// Use this for initialization
	void Start()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();

		selectableBtn = null;
		sliderToChange = null;
		sliderValue = 0;
	}

	/// <summary>
	/// Runs every frame from Update, stripping each prefix at most once per text per pass; "ZL - "
	/// is tested before "L - ", so a text like "ZL - Fire" loses the whole prefix.
	/// </summary>
	void FixSwitchLocalization()
	{
		if (m_FixSwitchLocalization)
		{
			// Hack para las Switch, en las que los iconos de los mandos son dos letras (ZL y L, ZR y R)
			foreach (Localize localize in m_texts)
			{
				Text switchText = localize.gameObject.GetComponent<Text>();

				if (switchText != null)
				{

					if (switchText.text.StartsWith("ZL - "))
					{
						switchText.text = switchText.text.Replace("ZL - ", "");
					}
					if (switchText.text.StartsWith("L - "))
					{
						switchText.text = switchText.text.Replace("L - ", "");
					}
					if (switchText.text.StartsWith("ZR - "))
					{
						switchText.text = switchText.text.Replace("ZR - ", "");
					}
					if (switchText.text.StartsWith("R - "))
					{
						switchText.text = switchText.text.Replace("R - ", "");
					}
				}
			}
		}
	}

	private void OnEnable()
	{
		if (!m_doNotSetNavigation) //Menus that don't need controller navigation set this to true, so they work only with mouse
		{
			if (m_defaultSelection)
			{
				SetPendingGameObject(m_defaultSelection);
			}
		}

		FixSwitchLocalization();

		selectableBtn = null;
		sliderToChange = null;
		sliderValue = 0;
	}

	/// <summary>
	/// Clearing m_optionButton here means the option button stays off after re-enabling until
	/// something assigns it again.
	/// </summary>
	private void OnDisable()
	{
		//Stop recognizing secondary buttons, when changing menus
		m_optionButton = null;

		m_canvasIsInteractive = false;
		m_interactiveDelay = 0;
		m_lastSelection = null;
		m_objectPending = null;
	}

	void FixSwitchButtons()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (!m_canvasGroup)
		{
			return;
		}

		FixSwitchButtons();
		FixSwitchLocalization();

		// A screen becomes interactive only after three consecutive Update calls see the canvas
		// group interactable; on that third call the pending object is selected. Restoring
		// selection earlier could fire on the same frame the group turned on.
		if (m_canvasIsInteractive != m_canvasGroup.interactable)
		{
			if (m_canvasGroup.interactable)
			{
				m_interactiveDelay++;

				if (m_interactiveDelay > 2)
				{
					// Means interactive is set but the first interactive cycle has passed, we proceed to restore selection if we had any gameObject pending
					m_interactiveDelay = 0;
					m_canvasIsInteractive = m_canvasGroup.interactable;

					if (m_objectPending && m_objectPending.activeInHierarchy && EventSystem.current)
					{
						Button b = m_objectPending.GetComponent<Button>();
						if (b)
						{
							b.Select();
						}
						EventSystem.current.SetSelectedGameObject(m_objectPending);
					}
					m_objectPending = null;
				}
			}
			else
			{
				//Was raised make current object, prepare to ignore selected object ( set it to null and save it on m_objectPending) 
				m_canvasIsInteractive = m_canvasGroup.interactable;

				if (EventSystem.current)
				{
					GameObject currentObj = EventSystem.current.currentSelectedGameObject;
					if (currentObj && currentObj.transform.IsChildOf(transform))
					{
						m_objectPending = currentObj;
						EventSystem.current.SetSelectedGameObject(null);
					}
				}
			}
		}
		else //Same interactive states, prepare run time behaviour, i.e. control the extra buttons 
		{
			if (m_canvasGroup.interactable)
			{
				if (m_requiresSelection)
				{
					if (EventSystem.current)
					{
						GameObject current = EventSystem.current.currentSelectedGameObject;
						if (current != null)
						{
							m_lastSelection = current;
						}
						else if (m_lastSelection != null && m_lastSelection.transform.IsChildOf(transform))
						{
							EventSystem.current.SetSelectedGameObject(m_lastSelection);
						}
						else
						{
							EventSystem.current.SetSelectedGameObject(m_defaultSelection);
						}
					}
				}
				//Make main extra buttons work, when interactable 

				bool activateBack = false;


				if (InputManager.ButtonBack())
				{
					activateBack = true;
				}

				if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_MENUINGAME)
				{
					// We want the start button to act as back button except for the very first time when the menu
					// is activated. For that first time, player is required to release the button (button up) 
					if (InputManager.GetButtonDown(InputManager.InputAction.Start))
					{
						canAcceptStartButton = true;
					}
					// Start acts as back only on release, only after a press was seen while this
					// menu was up, and only when more than 0.33 s have passed since the pause menu
					// opened, so the press that opened the menu cannot close it.
					if (InputManager.GetButtonUp(InputManager.InputAction.Start) && Time.time - GameUIManager.m_pauseMenuActivationTime > 0.33f && canAcceptStartButton)
					{
						activateBack = true;
						canAcceptStartButton = false;
					}
				}

				// With a back button mapped, accept and option are never polled; they only work on
				// screens without one.
				if (m_backButton != null)
				{
					if (activateBack)
					{
						canAcceptStartButton = false;
						m_backButton.GetComponent<Button>().onClick.Invoke();

						//We intercept closing the bonus book window, because there are 2 of them that can be closed: The one open in the EXIT menu
						//or the "secret" one that we can also open in the same window. We have to make sure that only one keypress closes only ONE bonus book ui.
						BonusBook bonusBook = GameUIManager.FetchBonusBookScreen();
						// Once the back click has closed the book, B is held off until released,
						// so the same press does not also close a second bonus book screen.
						if (bonusBook != null && !bonusBook.IsBonusBookOpen())
						{
							InputManager.IgnoreButtonUntilReleased(InputManager.InputAction.ButtonB);
						}
					}
				}
				else
				{
					if (m_acceptButton != null && InputManager.ButtonAdvance())
					{
						m_acceptButton.GetComponent<Button>().onClick.Invoke();
					}
					else if (m_optionButton != null && InputManager.ButtonOption())
					{
						m_optionButton.GetComponent<Button>().onClick.Invoke();
					}
				}
			}
		}
	}

	public void SetPendingGameObject(GameObject anObject)
	{
		m_objectPending = anObject;
	}

	/// <summary>
	/// Also queues the object, so it is selected on the next switch to interactive.
	/// </summary>
	public void SetDefaultGameObject(GameObject anObject)
	{
		m_defaultSelection = anObject;
		m_objectPending = anObject;
	}

	//Indicates if current screen has the interactable state
	public bool IsInteractive()
	{
		return m_canvasIsInteractive;
	}

	public void GoBack()
	{
		if (m_backButton)
		{
			m_backButton.GetComponent<Button>().onClick.Invoke();
		}
	}
}
