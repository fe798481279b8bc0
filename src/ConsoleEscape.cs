/*
 * Unless the interaction handler is missing or in parachute mode, or the build is a public beta,
 * the assigned button closes the action overlay and sends a key-down for code 27.
 */
using static InputManager;
using UnityEngine;


public class ConsoleEscape : MonoBehaviour
{
    void Update()
    {
		if (ConsoleInteractionHandler.Instance == null || ConsoleInteractionHandler.Instance.parachuteMode)
		{
			return;
		}
        
        if(CommonPersistent.Instance().m_buildType != CommonPersistent.BuildType.PublicBeta &&
            InputManager.GetButtonDown(button))
        {
			ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
			Globals.g_pGestorEventos.EvKeyDown(27, false, 0);
        }
    }

	public InputAction button;
}
