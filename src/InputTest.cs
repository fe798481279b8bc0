/*
 * Shows a live readout of controller input in the Text component on the same GameObject. Each
 * frame Update polls InputManager for both sticks, both triggers, the d-pad, the bumpers, the
 * stick clicks, the face buttons and Start. It then rebuilds one multi-line string, with axis
 * values at one decimal place and buttons as True or False. The string ends with whether a
 * controller is connected and which type it is.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs a Text component on the same GameObject; GetComponent is looked up every frame, and
/// without one the text assignment throws.
/// </summary>
public class InputTest : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Stick values
		Vector2 leftStick = new Vector2(InputManager.GetAxis(InputManager.InputAction.LeftStickX), InputManager.GetAxis(InputManager.InputAction.LeftStickY));
		// Each stick is packed as X and Y into a Vector2, and F1 formatting rounds each axis, so a
		// reading of 0.46 is shown as 0.5.
		Vector2 rightStick = new Vector2(InputManager.GetAxis(InputManager.InputAction.RightStickX), InputManager.GetAxis(InputManager.InputAction.RightStickY));

		// Trigger values (0 to 1)
		float leftTrigger = InputManager.GetAxis(InputManager.InputAction.TriggerLeft);
		// With F1 formatting, a trigger pulled to 0.53 shows as 0.5.
		float rightTrigger = InputManager.GetAxis(InputManager.InputAction.TriggerRight);

		// Button values
		bool leftBumper = InputManager.GetButton(InputManager.InputAction.LeftBumper);
		// Buttons are plain bools, and bool.ToString prints them as True or False in the readout.
		bool rightBumper = InputManager.GetButton(InputManager.InputAction.RightBumper);

		// Dpad hat
		Vector2 dPad = new Vector2(InputManager.GetAxis(InputManager.InputAction.DPadHorizontal), InputManager.GetAxis(InputManager.InputAction.DPadVertical));

		// Stick buttons
		bool leftStickButton = InputManager.GetButton(InputManager.InputAction.LeftStickButton);
		// Stick clicks are read as buttons, separate from the stick axes above.
		bool rightStickButton = InputManager.GetButton(InputManager.InputAction.RightStickButton);

		// Right controller buttons
		bool buttonA = InputManager.GetButton(InputManager.InputAction.ButtonA);
		// The face buttons are read in the order A, X, Y, B, which is also the order they are
		// printed on one shared line.
		bool buttonX = InputManager.GetButton(InputManager.InputAction.ButtonX);
		bool buttonY = InputManager.GetButton(InputManager.InputAction.ButtonY);
		bool buttonB = InputManager.GetButton(InputManager.InputAction.ButtonB);

		// Start
		bool start = InputManager.GetButton(InputManager.InputAction.Start);

		// Update text
		GetComponent<Text>().text = 
			"LS: " + leftStick.x.ToString("F1") + "," + leftStick.y.ToString("F1") + "\n" +
			"RS " + rightStick.x.ToString("F1") + "," + rightStick.y.ToString("F1") + "\n" +
			"DPAD " + dPad.x.ToString("F1") + "," + dPad.y.ToString("F1") + "\n" +
			"LT: " + leftTrigger.ToString("F1") + "\n" +
			"RT: " + rightTrigger.ToString("F1") + "\n" +
			"LB: " + leftBumper.ToString() + "\n" +
			"RB: " + rightBumper.ToString() + "\n" +
			"Left Stick Button: " + leftStickButton.ToString() + "\n" +
			"Right Stick Button: " + rightStickButton.ToString() + "\n" +
			"START: " + start.ToString() + "\n" +
			"A: " + buttonA.ToString() + "  X: " + buttonX.ToString() + "  Y: " + buttonY.ToString() + "  B: " + buttonB.ToString() + "\n" +
			"JoyStick Connected:" + InputManager.isControllerConnected().ToString() + " " + InputManager.getControllerTypeConnected().ToString();
	}
}
