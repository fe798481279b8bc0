/*
 * Shows the controller-button sprite for inputToShow and re-decides its visibility every frame.
 * In-game images (isMenu false) show while a ConsoleInteractionHandler instance exists. Menu
 * images show only while a controller is connected and in use. OnInputChanged re-reads the sprite
 * from InputManager; it runs on enable, each time the image is re-shown, and from other components
 * that change inputToShow. With disableEsc, the parent's Image and first child are hidden while
 * this image is visible and restored when it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]

public class HUD_ShowConsoleButtonImage : MonoBehaviour
{
    public InputManager.InputAction inputToShow;
    public bool isMenu;
    public bool disableEsc = false;
    public bool switchAB = false;

    Image aImage;
    [SerializeField] private AnimateType animationType = AnimateType.None;
    Vector3 originalScale;

    /// <summary>
    /// Feedback applied while the input is held: Color greys the image, Scale shrinks it, Both does
    /// both.
    /// </summary>
    enum AnimateType
    {
        Both,
        Color,
        Scale,
        None
    };

    void Awake()
    {
        aImage = GetComponent<Image>();
        // Captured once, before any press animation, so the shrunken scale can be put back
        // exactly.
        originalScale = aImage.transform.localScale;
    }

    void OnEnable()
    {
        if (InputManager.Instance() != null)
        {
            OnInputChanged();
        }

        if (disableEsc)
        {
            transform.parent.GetComponent<Image>().enabled = false;
            transform.parent.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void OnInputChanged()
    {
        // Fetches the Image on demand, so a call from another component that arrives before Awake
        // finds it.
        if (aImage == null)
            aImage = GetComponent<Image>();

        aImage.sprite = InputManager.Instance().GetButtonSprite(inputToShow);
    }

    void Update()
    {
        // Always force sprite back to white color
        if (ConsoleInteractionHandler.Instance != null && ConsoleInteractionHandler.Instance.helpScreenMode)
        {
            // While the help screen is up, a greyed image is reset to white and original scale,
            // and the rest of Update is skipped for that frame.
            if (aImage.color == Color.grey)
            {
                aImage.color = Color.white;
                aImage.transform.localScale = originalScale;
            }

            return;
        }

        if (aImage.enabled)
        {
            // Game: not a menu and no console
            // Menu: no controller connected or in use
            if ((!isMenu && ConsoleInteractionHandler.Instance == null) || (isMenu && (!InputManager.isControllerConnected() || !InputManager.ControllerInUse)))
                aImage.enabled = false;
        }

        if (!aImage.enabled)
        {
            // Game: not a menu and a console is present
            // Menu: controller connected and in use
            if ((!isMenu && ConsoleInteractionHandler.Instance != null) || (isMenu && InputManager.isControllerConnected() && InputManager.ControllerInUse))
            {
                if (InputManager.Instance() != null)
                {
                    OnInputChanged();
                }

                aImage.enabled = true;
            }
        }

        // Keeps the parent's Esc visuals opposite to this image's visibility.
        if (disableEsc && aImage.enabled)
        {
            transform.parent.GetComponent<Image>().enabled = false;
            transform.parent.GetChild(0).gameObject.SetActive(false);
        }
        else if (disableEsc && !aImage.enabled)
        {
            transform.parent.GetComponent<Image>().enabled = true;
            transform.parent.GetChild(0).gameObject.SetActive(true);
        }


        if (animationType != AnimateType.None)
        {
            // Both the button state and the axis magnitude are checked, so analog triggers and
            // sticks count as pressed.
            if (InputManager.GetButton(inputToShow) || Mathf.Abs(InputManager.GetAxis(inputToShow)) > InputManager.AxisDeadZoneUp)
            {
                aImage.color = (animationType == AnimateType.Color || animationType == AnimateType.Both) ? Color.grey : Color.white;
                // The shrink keeps 90% of the original scale, e.g. (1,1,1) becomes (0.9,0.9,0.9).
                aImage.transform.localScale = (animationType == AnimateType.Scale || animationType == AnimateType.Both) ? originalScale - originalScale * .1f : originalScale;
            }

            else
            {
                // The image is restored when it is grey or shrunk, so every animation type
                // resets after release.
                if (aImage.color == Color.grey || aImage.transform.localScale != originalScale)
                {
                    aImage.color = Color.white;
                    aImage.transform.localScale = originalScale;
                }
            }
        }

    }
}
