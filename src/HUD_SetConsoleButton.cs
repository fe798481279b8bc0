using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the sprite of the attached Image to the controller button
/// for the inputToShow value
/// </summary>
[RequireComponent(typeof(Image))]
public class HUD_SetConsoleButton : MonoBehaviour
{
    public InputManager.InputAction inputToShow;
    void Awake()
    {
        // DPadNeutral is shown using the vertical d-pad sprite.
        if (inputToShow == InputManager.InputAction.DPadNeutral)
            inputToShow = InputManager.InputAction.DPadVertical;

        GetComponent<Image>().sprite = InputManager.Instance().GetButtonSprite(inputToShow);
    }
}
