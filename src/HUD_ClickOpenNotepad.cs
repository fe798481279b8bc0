using UnityEngine;
using UnityEngine.UI;

public class HUD_ClickOpenNotepad : MonoBehaviour
{
    [SerializeField] private GameObject m_noteBookObject;
    [SerializeField] private GameObject m_characterDockPanelObject;

    public void OpenNotbook()
    {
        // This event is triggered when the player clicks on the control panel
        bool doubleMod =
            InputManager.GetButton(InputManager.InputAction.RightBumper);
        //if there is axis input along the vertical axis of the dpad, don't open the notebook - this is necessary for when you use the dpad/bumper to navigate the notebook
        if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.DPadVertical)) > 0.0f)
        {
            Debug.Log("DPAD Vertical pressed... skip notebook");
            return;
        }
        // The notebook only opens in game mode and only while the right bumper is not held.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO && !doubleMod)
        {
            HUD_GameToUnity.Instance().ToggleNoteBook();
            m_noteBookObject.SetActive(true);
            m_characterDockPanelObject.SetActive(false);
        }
    }
}
