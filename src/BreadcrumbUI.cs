/*
 * Drives a modal tutorial panel that pages through localized title, body and image content for one
 * tutorial key at a time. ToggleUI opens the panel for a key (hiding the HUD and fading the main
 * group in) or closes it (fading out and restoring the previous game mode). SetPage loads a page's
 * text and sprite, then slides and fades three element groups in one after another. The
 * transitioning and toggling flags block new input until each tween sequence finishes. Update
 * turns gamepad or keyboard input into page changes while the panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BreadcrumbUI : MonoBehaviour
{
    [Header("Canvas Groups")]
    [SerializeField]
    CanvasGroup mainCanvasGroup;
    /// <summary>
    /// Indexed 0 to 2 by SetPage, so at least three groups are needed; index 1 also drives the hint
    /// image tint.
    /// </summary>
    [SerializeField]
    CanvasGroup[] elementCgs;

    [Header("UI References")]
    [SerializeField]
    TextMeshProUGUI titleText;
    [SerializeField]
    Image hintImage;
    [SerializeField]
    TextMeshProUGUI bodyText;
    [SerializeField]
    Button prevButton;
    [SerializeField]
    Button nextButton;
    [SerializeField]
    Button quitButton;

    [Header("Console Buttons")]
    [SerializeField]
    Image[] consoleButtons;

    [Header("Adjustable Parameters")]
    [SerializeField]
    float shuntAmount = 25f;
    [SerializeField]
    float transitionTime = 0.1f;

    bool isOpen;
    /// <summary>
    /// Set by SetPage until the third element's fade-in completes, and checked by every entry point
    /// so a page change can't start mid-animation.
    /// </summary>
    bool transitioning;
    /// <summary>
    /// Set by ToggleUI until the main fade completes, blocking overlapping open/close requests.
    /// </summary>
    bool toggling;

    int currentPage = 1;
    string currentKey = "";

    /// <summary>
    /// Maps each tutorial key to its page count. For example "BREAD_2" has 4 pages, so page 4 hides
    /// Next and shows Quit, and Next from page 4 closes the panel.
    /// </summary>
    Dictionary<string, int> breadCrumbPages = new Dictionary<string, int>()
    {
        { "BREAD_1", 1 },
        { "BREAD_2", 4 },
        { "BREAD_3", 1 },
        { "BREAD_4", 1 },
        { "BREAD_5", 1 },
        { "BREAD_6", 1 },
        { "BREAD_7", 1 },
        { "BREAD_8", 1 },
        { "BREAD_9", 1 },
        { "BREAD_10", 1 },
        { "BREAD_11", 1 },
        { "BREAD_12", 1 },
        { "BREAD_13", 1 },
        { "BREAD_14", 1 },
        { "BREAD_15", 1 },
        { "BREAD_16", 1 },
        { "BREAD_17", 1 },
        { "BREAD_18", 1 },
        { "BREAD_19", 1 },
        { "BREAD_20", 1 },
    };
    
    void Start()
    {
        // The panel starts invisible; ToggleUI fades it in.
        mainCanvasGroup.alpha = 0f;
    }

    public bool HasBreadcrumb(string key)
    {
        return breadCrumbPages.ContainsKey(key);
    }

    public void ToggleUI(string key)
    {
        // Ignored while a page or open/close animation is running; closing from input is also
        // gated on the same flags in Update.
        if (transitioning || toggling)
            return;

        toggling = true;

        // Cancels every running LeanTween tween, not only this panel's, so a leftover fade can't
        // overwrite the values set below.
        LeanTween.cancelAll();

        foreach (CanvasGroup cg in elementCgs)
            cg.alpha = 0f;

        titleText.text = "";
        bodyText.text = "";

        // isOpen still holds the state before the toggle here, so opening shows the hint image and
        // hides the HUD, while closing does the reverse.
        hintImage.gameObject.SetActive(!isOpen);
        hintImage.color = Color.black;

        GameUIManager.GetHudObject().SetActive(isOpen);

        if (!isOpen)
        {
            mainCanvasGroup.gameObject.SetActive(true);
            currentKey = key;
            currentPage = 1;
            elementCgs[1].alpha = 0f;
            // Opening starts from page 1 with the Up swoosh; the opening flag stops SetPage from
            // touching alphas during its initial wait.
            SetPage(SwooshDirection.Up, true);
        }

        // Fades the whole panel over a fixed 0.1 seconds, in from 0 to 1 when opening and out from
        // 1 to 0 when closing.
        LeanTween.value(gameObject, isOpen ? 1 : 0, isOpen ? 0 : 1, 0.1f).setOnUpdate((float val) =>
        {
            mainCanvasGroup.alpha = val;
        }).setOnComplete(() =>
        {
            // Here isOpen still means the panel was open, so this branch runs only on close.
            if (isOpen)
            {
                CGestorAplicacion.TModo modo = Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior();

                // Returns to whatever mode was active before the panel, except that a previous
                // pause mode is replaced by game mode.
                if (modo != CGestorAplicacion.TModo.MODO_PAUSA)
                    Globals.g_pGestorAplicacion.PeticionIrAModo(modo);
                else
                    Globals.g_pGestorAplicacion.PeticionIrAModo(CGestorAplicacion.TModo.MODO_JUEGO);

                mainCanvasGroup.gameObject.SetActive(false);
            }

            // The flag flips only after the fade completes, so Update doesn't read input during
            // the opening fade.
            isOpen = !isOpen;

            toggling = false;
        });
    }

    enum SwooshDirection
    {
        Up,
        Left,
        Right,
        Down,
    }

    /// <summary>
    /// Refreshes button visibility at once, waits one transitionTime (fading elements out unless
    /// opening), then swaps in the new page content and animates the three elements back in.
    /// </summary>
    void SetPage(SwooshDirection direction, bool opening)
    {
        if (transitioning)
            return;
        transitioning = true;

        prevButton.gameObject.SetActive(!(currentPage == 1));
        // Next appears on every page but the last and Quit only on the last; with a one-page key
        // both Prev and Next are hidden.
        nextButton.gameObject.SetActive(!(breadCrumbPages[currentKey] == currentPage));
        quitButton.gameObject.SetActive(breadCrumbPages[currentKey] == currentPage);

        LeanTween.value(gameObject, 1f, 0f, transitionTime).setOnUpdate((float val) =>
        {
            foreach (CanvasGroup cg in elementCgs)
                if (!opening)
                    cg.alpha = val;
        }).setOnComplete(() =>
        {
            if (bodyText.spriteAsset == null)
            {
                bodyText.spriteAsset = FontResources.getFontSpriteAsset("1.3");
            }
            // Keys are built as "Tutorials/" + key + "_" + page + suffix, e.g.
            // "Tutorials/BREAD_2_3_TITLE" for page 3 of BREAD_2.
            titleText.text = I2.Loc.LocalizationManager.GetTranslation("Tutorials/" + currentKey + "_" + currentPage + "_TITLE");
            int fontSize = 0;
            bodyText.text = KeyBindInfo.ParseHotKey(I2.Loc.LocalizationManager.GetTranslation("Tutorials/" + currentKey + "_" + currentPage + "_BODY"), true, fontSize);

            // With no console handler the plain image folder is used; otherwise the XB1 or PS4
            // subfolder is chosen by the connected controller type.
            if(ConsoleInteractionHandler.Instance == null)
            {
                hintImage.sprite = Resources.Load<Sprite>("BreadcrumbImages/" + currentKey + "_" + currentPage);
            }
            else
            {
                if (InputManager.getControllerTypeConnected() == InputManager.pcController.XBOX_PAD)
                    hintImage.sprite = Resources.Load<Sprite>("BreadcrumbImages/XB1/" + currentKey + "_" + currentPage);
                else
                    hintImage.sprite = Resources.Load<Sprite>("BreadcrumbImages/PS4/" + currentKey + "_" + currentPage);
            }

            // Each of the three elements is offset by shuntAmount against the swoosh direction and
            // then tweened back. With transitionTime 0.1 the delays are 0, 0.05 and 0.1 seconds.
            for (int i = 0; i < 3; i++)
            {
                int id = i;
                switch (direction)
                {
                    case SwooshDirection.Up:
                        // Up starts the element below its rest position so it rises; Left starts
                        // it to the right so it moves left, and so on.
                        elementCgs[id].transform.localPosition -= Vector3.up * shuntAmount;
                        LeanTween.moveLocalY(elementCgs[id].gameObject, elementCgs[i].transform.localPosition.y + shuntAmount, transitionTime).setDelay(transitionTime/2 * id).setEase(LeanTweenType.easeOutCirc);
                        break;
                    case SwooshDirection.Down:
                        elementCgs[id].transform.localPosition += Vector3.up * shuntAmount;
                        LeanTween.moveLocalY(elementCgs[id].gameObject, elementCgs[i].transform.localPosition.y - shuntAmount, transitionTime).setDelay(transitionTime/2 * id).setEase(LeanTweenType.easeOutCirc);
                        break;
                    case SwooshDirection.Left:
                        elementCgs[id].transform.localPosition += Vector3.right * shuntAmount;
                        LeanTween.moveLocalX(elementCgs[id].gameObject, elementCgs[i].transform.localPosition.x - shuntAmount, transitionTime).setDelay(transitionTime/2 * id).setEase(LeanTweenType.easeOutCirc);
                        break;
                    case SwooshDirection.Right:
                        elementCgs[id].transform.localPosition -= Vector3.right * shuntAmount;
                        LeanTween.moveLocalX(elementCgs[id].gameObject, elementCgs[i].transform.localPosition.x + shuntAmount, transitionTime).setDelay(transitionTime/2 * id).setEase(LeanTweenType.easeOutCirc);
                        break;
                }

                LeanTween.value(elementCgs[id].gameObject, 0f, 1f, transitionTime).setOnUpdate((float val) =>
                {
                    elementCgs[id].alpha = val;
                    // Element 1 also brightens the hint image from black as it fades in.
                    if (id == 1)
                        hintImage.color = new Color(255f * val, 255f * val, 255f * val);
                }).setDelay(transitionTime/2 * id).setOnComplete(() => 
                {
                    // Element 2 has the longest delay, so its completion ends the whole
                    // transition.
                    if (id == 2)
                        transitioning = false;
                });
            }
        });
    }

    public void NextPage()
    {
        // Mouse/UI entry points do nothing when a console handler exists; console input calls
        // DoNextPage directly from Update.
        if(ConsoleInteractionHandler.Instance == null)
        {
            DoNextPage();
        }
    }

    public void PrevPage()
    {
        if (ConsoleInteractionHandler.Instance == null)
        {
            DoPrevPage();
        }
    }

    public void DoNextPage()
    {
        if (transitioning)
            return;

        // Stepping past the last page closes the panel instead of changing page.
        if (currentPage + 1 > breadCrumbPages[currentKey])
        {
            ToggleUI("");
            return;
        }
        else
        {
            currentPage++;
        }

        SetPage(SwooshDirection.Left, false);
    }

    public void DoPrevPage()
    {
        if (transitioning)
            return;

        // Already on page 1: nothing happens.
        if (currentPage - 1 <= 0)
            return;
        else
            currentPage--;

        SetPage(SwooshDirection.Right, false);
    }

    void Update()
    {
        if (isOpen)
        {
            // Console path: A advances, X goes back, B closes; only one action is taken per frame.
            if (ConsoleInteractionHandler.Instance != null)
            {
                if (!transitioning && !toggling)
                {
                    if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
                    {
                        DoNextPage();
                    }

                    else if (InputManager.GetButtonDown(InputManager.InputAction.ButtonX))
                    {
                        DoPrevPage();
                    }

                    else if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
                    {
                        ToggleUI("");
                    }
                }
            }
            else
            {
                if (!transitioning && !toggling)
                {
                    // Keyboard path: arrows page and Escape closes; the button's
                    // ButtonSelectHighlighted component also gets a click so the on-screen button
                    // reacts. If both arrows are pressed in one frame, the second page change is
                    // rejected because the first has already set transitioning.
                    if (Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        NextPage();
                        nextButton.GetComponent<ButtonSelectHighlighted>().OnPointerClick(null);
                    }

                    if (Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        PrevPage();
                        prevButton.GetComponent<ButtonSelectHighlighted>().OnPointerClick(null);
                    }

                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        ToggleUI("");
                    }
                }
            }
        }
    }
}
