/*
 * A radial wheel of activator slots driven by the left stick. On enable it hides the character
 * wheels, pops in with scale tweens staggered from the current selection, and enters inventory
 * mode once the intro finishes. On disable it restores the wheels, resets the HUD and returns to
 * game mode. Each frame Update maps the stick angle to a slot and highlights it through PointerOn;
 * releasing button A closes the wheel shortly after. In each activator, child 0 is the highlight
 * effect and child 1 is a button; child 2 is checked as a button only when the activator has more
 * than three children.
 */
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class HUD_ActivatorWheel : MonoBehaviour
{
    [SerializeField] private float selectedItemScale = 1.5f;
    private float emptyItemScale = 0.75f;
    [SerializeField] private float menuTransitionTime = 0.1f;
    /// <summary>
    /// Width of each slot in degrees. With 60, isFocused yields indices 0 to 5, so activators needs
    /// at least six entries.
    /// </summary>
    private float angleOffset = 60;

    /// <summary>
    /// -1 means no slot is highlighted yet; PointerOn skips the unselect step while it is negative.
    /// </summary>
    private int previousActiveIndex = -1;

    // activator images
    [SerializeField] private GameObject[] activators;
    [SerializeField] private Button activatorButton;
    [SerializeField] private Image activatorButtonIcon;
    [SerializeField] UIEffect activatorUIEffect;

    // pop up effect
    public GameObject expandContainer;
    public Image holdRadial;
    private RectTransform rectTransform;
    private Transform buttonTransform;

    public int currentItemSelectionId = 0;
    /// <summary>
    /// True from OnEnable until the pop-in tween completes; isFocused ignores the stick during that
    /// time.
    /// </summary>
    bool isTransitioning;

    void Awake()
    {
        // Starts collapsed so the OnEnable tween grows it from zero.
        transform.localScale = Vector3.zero;
        rectTransform = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(null, true);
        ConsoleInteractionHandler.Instance.activatorPrompt.SetActive(false);
        isTransitioning = true;
        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
        ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(false);
        LeanTween.cancel(gameObject);
        LeanTween.cancel(rectTransform.gameObject);

        rectTransform.anchoredPosition = Vector2.zero;

        int center = currentItemSelectionId;
        for (int i = 0; i < activators.Length; i++)
        {
            GameObject activator = activators[i];
            activator.transform.GetChild(0).gameObject.SetActive(false);
            // Delay order counts from the selected slot and wraps around. With 6 activators and
            // center 2, slots 0 to 5 get ids 4,5,0,1,2,3; with menuTransitionTime 0.1, slot 3
            // waits 0.1/6*1 ≈ 0.017 s.
            int turnDelayId;
            if(i < center)
            {
                turnDelayId = activators.Length + (i - center);
            }
            else
            {
                turnDelayId = i - center;
            }

            LeanTween.scale(activator.gameObject, i == center ? Vector3.one * selectedItemScale : Vector3.one, menuTransitionTime)
            .setDelay(menuTransitionTime/ activators.Length * turnDelayId)
            .setEase(LeanTweenType.easeOutBack);

        }

        // Move the GameObject from the right to the left up to its final position
        rectTransform.localPosition = new Vector2(64f, -64f);
        LeanTween.moveLocal(rectTransform.gameObject, Vector2.zero, 0.1f);

        // Tween the RectTransform's scale to Vector3.one
        LeanTween.scale(gameObject, Vector3.one, menuTransitionTime)
                 .setEase(LeanTweenType.easeOutCirc)
                .setOnComplete(()=> {
                    // Inventory mode is entered only after the pop-in ends, which is also when
                    // stick input starts being read.
                    Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_INVENTARIO);
                    isTransitioning = false;
                });
    }

    /// <summary>
    /// Repeated calls for the same index return early, so tweens don't restart each frame. The
    /// selection id changes only when the slot has an active button, so highlighting an empty slot
    /// moves the visual highlight while TriggerActivator keeps the last filled slot.
    /// </summary>
    public void PointerOn(int index)
    {
        if (previousActiveIndex == index)
        {
            return;
        }
        LeanTween.cancel(activators[index].gameObject);

        if (previousActiveIndex >= 0)
        {
            LeanTween.cancel(activators[previousActiveIndex].gameObject);
        }

        if (isButtonActive(index))
        {
            // Store current selection id
            currentItemSelectionId = index;
        }
        // select item
        LeanTween.scale(activators[index].gameObject, Vector3.one * selectedItemScale, 0.25f)
        .setEase(LeanTweenType.easeOutCirc);
        // Activate select FX
        activators[index].transform.GetChild(0).gameObject.SetActive(true);

        if (previousActiveIndex >= 0)
        {
            // unselect previous item
            LeanTween.scale(activators[previousActiveIndex].gameObject, Vector3.one, 0.1f)
            .setEase(LeanTweenType.easeInCirc);
            // Deactivate selected FX
            activators[previousActiveIndex].transform.GetChild(0).gameObject.SetActive(false);
        }

        //Store the current index as the previous active index
        previousActiveIndex = index;
    }
    /// <summary>
    /// A slot counts as having a button if child 1 is active, or if child 2 is active and the
    /// activator has more than three children.
    /// </summary>
    private bool isButtonActive(int selectionId)
    {
        if (activators[selectionId].transform.GetChild(1).gameObject.activeSelf) return true;
        if (activators[selectionId].transform.childCount > 3)
        {
            if (activators[selectionId].transform.GetChild(2).gameObject.activeSelf) return true;
        }
        return false;
    }
    /// <summary>
    /// Invokes child 1's onClick and then child 2's when each is active and interactable, so both
    /// can fire in one call.
    /// </summary>
    public void TriggerActivator()
    {
        if (activators[currentItemSelectionId].transform.GetChild(1).gameObject.activeSelf &&
            activators[currentItemSelectionId].transform.GetChild(1).gameObject.GetComponent<Button>().interactable)
        {
            activators[currentItemSelectionId].transform.GetChild(1).gameObject.GetComponent<Button>().onClick.Invoke();
        }
        if (activators[currentItemSelectionId].transform.childCount > 3 &&
            activators[currentItemSelectionId].transform.GetChild(2).gameObject.activeSelf &&
            activators[currentItemSelectionId].transform.GetChild(2).gameObject.GetComponent<Button>().interactable)
        {
            activators[currentItemSelectionId].transform.GetChild(2).gameObject.GetComponent<Button>().onClick.Invoke();
        }
    }
    private void isFocused()
    {
        if (isTransitioning) return;

        if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) < 0.3f && Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) < 0.3f)
        {
            return;
        }
        // Atan2 measures counterclockwise from right. Negating it and adding 90 puts 0 at up and
        // makes angles grow clockwise; adding half a slot centres slot 0 on up. Stick right: 0 →
        // 120 → slot 2; stick up: 90 → 30 → slot 0; stick left: 180 → -60 → 300 → slot 5.
        float angle = Mathf.Atan2(InputManager.GetAxis(InputManager.InputAction.LeftStickY), InputManager.GetAxis(InputManager.InputAction.LeftStickX)) * Mathf.Rad2Deg;
        float normAngle = normaliseAngle(-angle + 90 + angleOffset / 2);
        if (angleOffset == 0)
            return;
        int selectionId = (int)(normAngle / angleOffset);
        // Inactive slots are ignored, so the highlight stays where it was.
        if (activators[selectionId].gameObject.activeInHierarchy)
        {
            PointerOn(selectionId);
        }
    }
    private void OnDisable()
    {
        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
        ConsoleCharacterHandler.Instance.expandedWheel.gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        LeanTween.cancel(rectTransform.gameObject);
        HUD_ConsoleHUDManager.Instance.ResetAllUI();
        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
    }
    /// <summary>
    /// Copies the sprite and UIEffect factor from the active button's first child to the central
    /// icon. If children 1 and 2 are both active, child 2 wins because it is applied last.
    /// </summary>
    public void UpdateActivatorImage()
    {
        if (activators[currentItemSelectionId].transform.GetChild(1).gameObject.activeSelf)
        {
            activatorButtonIcon.sprite = activators[currentItemSelectionId].transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite;
            if (activators[currentItemSelectionId].transform.GetChild(1).GetChild(0).GetComponent<UIEffect>() != null)
            {
                activatorUIEffect.effectFactor = activators[currentItemSelectionId].transform.GetChild(1).GetChild(0).GetComponent<UIEffect>().effectFactor;
            }
        }
        if (activators[currentItemSelectionId].transform.childCount > 3 &&
            activators[currentItemSelectionId].transform.GetChild(2).gameObject.activeSelf)
        {
            activatorButtonIcon.sprite = activators[currentItemSelectionId].transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite;
            activatorUIEffect.effectFactor = activators[currentItemSelectionId].transform.GetChild(2).GetChild(0).GetComponent<UIEffect>().effectFactor;
        }
    }
    void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            isFocused();
            if (InputManager.GetButtonUp(InputManager.InputAction.ButtonA))
            {
                // CloseThis runs through Invoke after 0.01 s, so deactivation and OnDisable happen
                // outside this Update call.
                Invoke("CloseThis", 0.01f);
            }
        }
    }
    void CloseThis()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// C# % keeps the dividend's sign, so -60 % 360 is -60; adding 360 gives 300. Results fall in
    /// [0, 360).
    /// </summary>
    private float normaliseAngle(float angle)
    {
        angle = angle % 360;

        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }
}
