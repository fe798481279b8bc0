/*
 * Fires a Unity UI Button's onClick from a controller chord, in which every action in
 * consoleButtonActions must be pressed together. An axis counts as pressed only at exactly 1, or
 * at -1 when isAxisNegative is set. Without executeOnButtonUp, the click repeats on every frame
 * the chord is held. With it, a full chord only arms the button, and the click fires once all
 * inputs read as released within 0.25 s. With triggerActionOnClick, a left press at the console
 * cursor follows 0.05 s after the click.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class HUD_ControllerButtonToUIButton : MonoBehaviour
{
    Button thisButton;
    bool isAxisDown;

    [SerializeField] private InputManager.InputAction[] consoleButtonActions;
    [SerializeField] private bool isAxis;
    [SerializeField] private bool triggerActionOnClick;
    [SerializeField] private bool isAxisNegative;
    [SerializeField] private bool onlyExecuteInGameMode;

    [SerializeField] private bool executeOnButtonUp;

    public bool hideImageIfConsole;

    void Awake()
    {
        thisButton = GetComponent<Button>();
    }

    float timeSinceDown;

    void Update()
    {
        if (onlyExecuteInGameMode && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
        {
            return;
        }

        int count;

        // Armed chords count down from the number of actions, subtracting one for each released
        // input. For example, with two actions and one still held, count is 1 and the method
        // returns, so re-arming is skipped.
        if (isAxisDown && executeOnButtonUp) 
        {
            timeSinceDown += Time.deltaTime;
            // If the inputs are not all released within 0.25 s, the chord is dropped without a
            // click.
            if (timeSinceDown > 0.25f)
            {
                isAxisDown = false;
                timeSinceDown = 0;
                return;
            }

            count = consoleButtonActions.Length;

            for (int i = 0; i < consoleButtonActions.Length; i++)
            {
                if (!isAxis && !InputManager.GetButton(consoleButtonActions[i]))
                {
                    count--;
                }
                else if (isAxis && InputManager.GetAxis(consoleButtonActions[i]) == 0)
                {
                    count--;
                }
            }

            if (count == 0)
            {
                TriggerClick();
                isAxisDown = false;
            }
            else
            {
                return;
            }
        }

        count = 0;

        for (int i = 0; i < consoleButtonActions.Length; i++)
        {
            if (isAxis)
            {
                if (InputManager.GetAxis(consoleButtonActions[i]) == (isAxisNegative ? -1 : 1))
                {
                    count++;
                }
            }
            if (!isAxis && InputManager.GetButton(consoleButtonActions[i]))
            {
                count++;
            }
        }

        // Every action must be pressed. With an empty array, 0 equals the length, so the chord
        // counts as held on every frame.
        if(count == consoleButtonActions.Length)
        {
            if(!executeOnButtonUp) 
            {
                TriggerClick();
            }
            else
            {
                isAxisDown = true;
            }
            
        }
    }

    void TriggerClick()
    {
        timeSinceDown = 0;
        thisButton.onClick.Invoke();
        if (triggerActionOnClick)
        {
            // Invoke finds the method by name; only a press event is sent, with no matching
            // release.
            Invoke("TriggerAction", 0.05f);
        }
    }

    void TriggerAction()
    {
        Globals.g_pGestorEventos.EvLeftClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
    }
}
