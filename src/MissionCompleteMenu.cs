/*
 * Runs the mission-complete screen as a per-frame state machine. The first Update hides the HUD
 * and triggers the achievement for the current mission. Later frames wait for a click, Escape or
 * the advance button, which either loads the next mission or quits.
 */
using UnityEngine;

public class MissionCompleteMenu : MonoBehaviour
{
	private State	m_state;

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
	}

	private void	UpdateStateInitialise()
	{
		Debug.Log("[MISSIONCOMPLETEMENU] UpdateStateInitialise");
		m_state = State.Running;

		GameToUnity.EnableHud(false);

		OriginalGame.Instance().TriggerAchievement(Globals.g_pGlobalInfo.GetMision(), false);
	}

	private void	UpdateStateRunning()
	{
		// Input is ignored while the public-beta issue report window is open.
		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) return;

		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || InputManager.ButtonAdvance())
		{
			// Update has no case for Exit, so moving out of Running first means the continue
			// action runs only once.
			m_state = State.Exit;

			OnContinuePressed();
		}
	}

	private void	OnContinuePressed()
	{
		if (Globals.g_pGlobalInfo.HayMasMisiones())
		{
			LevelSelect.SetForLevelLoadNoPurge();
			Globals.g_pGlobalInfo.GetNameFileNextMision(ref LevelSelect.s_mapFolder, ref LevelSelect.s_mapMission);
			Globals.g_pGlobalInfo.SetMision(LevelSelect.s_mapFolder, LevelSelect.s_mapMission);
			OriginalGame.RestartGame();
		}
		else
		{
			OriginalGame.QuitGame();
		}
	}

	private enum State
	{
		Initialise,
		Running,
		Exit
	}
}
