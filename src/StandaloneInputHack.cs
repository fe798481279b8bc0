using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

// Feeds the d-pad axes of the InputManager to the UI input module, so the game UI can be navigated
// with the d-pad. Any other axis falls back to the standalone input.
public class StandaloneInputHack : BaseInput
{
	protected override void Start()
	{
		StartCoroutine(WaitAndReplaceInput());
	}

	/// <summary>
	/// Waits for the event system to have an input module before overriding its input;
	/// EventSystem.current must not be null meanwhile.
	/// </summary>
	private IEnumerator WaitAndReplaceInput()
	{
		yield return new WaitUntil(() =>
		{
			return EventSystem.current.currentInputModule != null;
		});
		EventSystem.current.currentInputModule.inputOverride = this;
	}

	/// <summary>
	/// Returns the d-pad axis for "Horizontal_Joy" and "Vertical_Joy" while it is pressed,
	/// otherwise the standalone input value.
	/// </summary>
	public override float GetAxisRaw(string axisName)
	{
		if (axisName == "Horizontal_Joy" && Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.DPadHorizontal)) > 0)
		{
			return InputManager.GetAxis(InputManager.InputAction.DPadHorizontal);
		}
		else if (axisName == "Vertical_Joy" && Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.DPadVertical)) > 0)
		{
			return InputManager.GetAxis(InputManager.InputAction.DPadVertical);
		}
		return base.GetAxisRaw(axisName);
	}
}
