/*
 * Drives the peeking-mode overlay. OpenPeekingMode claims the UI category, shows the item panel,
 * hides the docked wheel, fades in and sets the enter prompt. ClosePeekingMode fades out and, once
 * the fade ends, resets the HUD, restores the wheel and scrolling, and starts a one-second
 * cooldown. While active, Update hides the title in help screen mode and allows camera scroll only
 * in 2D scenarios when PipManager is enabled. It also blanks the overlay during action mode or
 * camera mode.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ConsolePeekingMode : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI enterPrompt;
    [SerializeField] private GameObject enterPromptParent;
    [SerializeField] private TextMeshProUGUI pickUpPrompt;
    [SerializeField] private GameObject pickUpPromptParent;

    public GameObject title;


    private CanvasGroup cg;
    private float coolDownTime = 1f;
    public bool isActive;
    public bool coolDown;

    private void Start()
    {
        cg = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// The text is assigned in every case, but its parent shows only for non-null, non-empty text.
    /// </summary>
    public void AddPickupText(string pickupText)
    {
        pickUpPrompt.text = pickupText;
        pickUpPromptParent.SetActive(pickupText != null && pickupText != "");
    }

    public void ClosePickupText()
    {
        pickUpPromptParent.SetActive(false);
    }

    public void OpenPeekingMode(string enterText)
    {
        // Open may run before Start, so cg is fetched here when it is missing.
        if (cg == null)
        {
            cg = GetComponent<CanvasGroup>();
        }

        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(this.gameObject, false);
        HUD_ConsoleHUDManager.Instance.ShowItemPanel();

        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);

        ConsoleCamera.OverrideCameraLock(false);

        // The tween is tied to this GameObject so LeanTween.cancel on it can stop it; isActive is
        // set at once, not after the fade.
        LeanTween.value(this.gameObject, 0f, 1f, 0.1f).setOnUpdate(val =>
        {
            cg.alpha = val;
        });

        isActive = true;
        enterPrompt.text = enterText;
        enterPromptParent.SetActive(enterText != null && enterText != "");
    }

    public void ClosePeekingMode()
    {
        LeanTween.value(this.gameObject, 1f, 0f, 0.25f).setOnUpdate(val =>
        {
            // If the canvas group is gone, every tween on this GameObject is cancelled instead of
            // writing the alpha.
            if (cg != null)
            {
                cg.alpha = val;
            }
            else
            {
                LeanTween.cancel(this.gameObject);
            }
        }).setOnComplete(() =>
        {
            isActive = false;
            HUD_ConsoleHUDManager.Instance.ResetAllUI();

            ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
            // coolDown stays true for coolDownTime (1 s) after the fade ends, then the coroutine
            // clears it.
            coolDown = true;
            StartCoroutine(coolDownPeeking());

            if (!ConsoleCamera.allowScroll)
            {
                ConsoleCamera.allowScroll = true;
            }
        });
    }

    IEnumerator coolDownPeeking()
    {
        yield return new WaitForSeconds(coolDownTime);
        coolDown = false;
    }

    private void Update()
    {
        if (isActive)
        {
            if (title != null)
            {
                if (ConsoleInteractionHandler.Instance.helpScreenMode)
                {
                    if (title.activeSelf)
                    {
                        title.SetActive(false);
                    }
                }
                else
                {
                    if (!title.activeSelf)
                    {
                        title.SetActive(true);
                    }
                }

            }

            // With PipManager enabled, scrolling is allowed only when the current scenario's
            // description reports 2D.
            if (PipManager.isEnabled)
            {
                int currentScenario = PipManager.GetScenario();

                if (Globals.g_pMundo.GetDescEscenario(currentScenario).Is2D())
                {
                    if (!ConsoleCamera.allowScroll)
                    {
                        ConsoleCamera.allowScroll = true;
                    }

                }
                else
                {
                    if (ConsoleCamera.allowScroll)
                    {
                        ConsoleCamera.allowScroll = false;
                    }
                }
            }

            // Alpha drops to 0 in action mode or camera mode, and returns to 1 only when neither
            // applies and alpha is exactly 0.
            if (ConsoleInteractionHandler.Instance.actionMode && isActive)
            {
                cg.alpha = 0;
            }

            if (!ConsoleInteractionHandler.Instance.actionMode && isActive && cg.alpha == 0)
            {
                cg.alpha = 1;
            }

            if (ConsoleCamera.isActive && isActive)
            {
                cg.alpha = 0;
            }

            if (!ConsoleCamera.isActive && !ConsoleInteractionHandler.Instance.actionMode && isActive && cg.alpha == 0)
            {
                cg.alpha = 1;
            }
        }
    }
}
