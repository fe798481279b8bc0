/*
 * Shows an information popup that reuses the failed-message text and opens its animator on enable,
 * then hides the HUD on the first Update. OnContinuePressed, accepted only while Running, moves to
 * Exit. That state's single pass restores the HUD, requests a return to the game, clears the UI
 * selection, resets the fade and deactivates the object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class MissionInformationMenu : MonoBehaviour
{
	public GameObject m_background;

	public TextMeshProUGUI m_messageText;

	private State m_state;

	private Animator m_animator;

	public void OnEnable()
	{
		string vMessage = Globals.g_pGestorAplicacion.GetFailedMessage();
		if (m_messageText != null && !string.IsNullOrEmpty(vMessage))
		{
			m_messageText.text = vMessage;
		}

		Animator anim = gameObject.GetComponent<Animator>();
		if(anim)
		{
			anim.SetBool("IsOpen", true);
		}

		// Each enable restarts the state machine, so the HUD is hidden again on the next frame.
		SetState(State.Initialise);
	}

	private void	Update()
	{
		switch (m_state)
		{
		case State.Initialise:
			UpdateStateInitialise();
			break;

		case State.Running:
			UpdateStateRunning();
			break;

		case State.Exit:
			UpdateStateExit();
			break;	
		}
	}

    private void	SetState(State aNewState)
	{
		m_state = aNewState;
	}

	private void	UpdateStateInitialise()
	{
		SetState(State.Running);

		GameToUnity.EnableHud(false);
	}

	private void	UpdateStateRunning()
	{
	}

	private void	UpdateStateExit()
	{
		// Update has no case for NOWT, so the exit work runs once per showing.
		SetState(State.NOWT);

		GameToUnity.EnableHud(true);
        Globals.g_pGestorAplicacion.PeticionIrAJuego();

        if (EventSystem.current)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

		if (m_animator)
		{
			m_animator.SetBool("IsOpen", false);
		}

		Fade.Instance().Reset();

		gameObject.SetActive(false);
	}

	public void	OnContinuePressed()
	{
		if (m_state == State.Running)
		{
			SetState(State.Exit);
		}
	}

	private enum State
	{
		NOWT,
		Initialise,
		Running,
		Exit
	}
}
