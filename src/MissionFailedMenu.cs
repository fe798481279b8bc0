/*
 * Runs the mission-failed screen. On enable it shows the failure message, and the first Update
 * hides the HUD and shows the background. Its buttons restart, quit to the main menu, or swap
 * between the main panel and the load-game panel through OpenMenu, which hides the panel held in
 * ActiveMenu and activates the new one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionFailedMenu : MonoBehaviour
{
	public GameObject m_background;

	public CanvasGroup	m_mainMenu;
	public CanvasGroup	m_loadGameMenu;

	public TextMeshProUGUI m_messageText;

	public GameObject	m_selectButton;

	public GameObject m_xboxUserObject;

	/// <summary>
	/// Holds the panel currently shown, so OpenMenu knows which one to hide; it is set to the main
	/// panel on the first Update.
	/// </summary>
	private CanvasGroup	ActiveMenu;

	private State	m_state;

	private void Start()
	{
		// The load panel and the background start hidden, and the background is turned on by the
		// first Update.
		m_loadGameMenu.gameObject.SetActive(false);
		m_background.SetActive(false);
	}

	public void OnEnable()
	{
		string vMessage = Globals.g_pGestorAplicacion.GetFailedMessage();
		// A null or empty message leaves the label's existing text in place.
		if (m_messageText != null && !string.IsNullOrEmpty(vMessage))
		{
			m_messageText.text = vMessage;
		}
	}

	private void Update()
	{
		switch (m_state)
		{
		case State.Initialise:
			UpdateStateInitialise();
			break;

		case State.Running:
			UpdateStateRunning();
			break;
		}

		// Every frame the select button is shown again whenever the main panel is visible, so it
		// returns after the load panel hid it.
		if (m_mainMenu.gameObject.activeInHierarchy && !m_selectButton.activeInHierarchy)
		{
			m_selectButton.SetActive(true);
		}
	}

	private void	UpdateStateInitialise()
	{
		ActiveMenu = m_mainMenu;
        m_state = State.Running;

        GameToUnity.EnableHud(false);

		m_background.SetActive(true);
	}

	private void	UpdateStateRunning()
	{
	}

	public void OnLoadGamePressed()
	{
		m_selectButton.SetActive(false);
		// Selection is set to the load panel's default entry before the panel is opened.
		EventSystem.current.SetSelectedGameObject(m_loadGameMenu.GetComponent<NavigationScreen>().m_defaultSelection);
		OpenMenu(m_loadGameMenu);
	}

	public void OnRestartPressed()
	{
		OriginalGame.RestartGame();
	}

	public void OnMainMenuPressed()
	{
		OriginalGame.QuitGame();
	}

	public void OnBackPressed()
	{
		m_selectButton.SetActive(true);
		OpenMenu(m_mainMenu);
	}

	private void	OpenMenu(CanvasGroup vMenu)
	{
		if (ActiveMenu)
		{
			ActiveMenu.gameObject.SetActive(false);
		}

		vMenu.gameObject.SetActive(true);

		Animator anim = vMenu.gameObject.GetComponent<Animator>();
		if (anim)
		{
			anim.SetBool("IsOpen", true);
		}

		ActiveMenu = vMenu;
	}

	private enum State
	{
		Initialise,
		Running,
		Exit
	}
}
