/*
 * Opens and closes a view-cone mode panel. Opening fills two hint texts and fades the panel in. It
 * also stops the camera following its target and lets the cursor move the screen. Closing fades
 * the panel out, restores the camera lock and resets the HUD. While the panel is open, Update
 * cross-fades a top and a bottom hint by the screen half the simulated cursor is in. Open has to
 * run first, since it fetches the canvas groups that Close and Update animate.
 */
using I2.Loc;

using TMPro;
using UnityEngine;

public class ConsoleViewConeMode : MonoBehaviour
{
	private CanvasGroup cg;

	private bool isActive;

	public bool triggered
	{
		get
		{
			return _triggered;
		}
		// True shows the clear hint and hides the place hint; false does the reverse.
		set
		{
			_triggered = value;
			placeHint.SetActive(!value);
			clearHint.SetActive(value);
		}
	}

	public void TriggerViewConeMode()
	{
		ConsoleInteractionHandler.Instance.viewconeMode = true;
	}

	public void OpenViewConeMode()
	{
		if (topText.spriteAsset==null || bottomText.spriteAsset==null)  {
			topText.spriteAsset = FontResources.getFontSpriteAsset("1.3");
			bottomText.spriteAsset = FontResources.getFontSpriteAsset("1.3");
		}

        if (topCg == null)
        {
            topCg = topHint.GetComponent<CanvasGroup>();
        }

        if (bottomCg == null)
        {
            bottomCg = bottomHint.GetComponent<CanvasGroup>();
        }

		// Both texts parse the same translation with a zero mouse-hint argument, so the top and
		// bottom hints read the same.
		int mouseHintTop=0;
		int mouseHintBottom=0;

		topText.text = KeyBindInfo.ParseHotKey(
			LocalizationManager.GetTranslation("Additionals/HINT_TEXT"),
			false, mouseHintTop
			);

		bottomText.text = KeyBindInfo.ParseHotKey(
			LocalizationManager.GetTranslation("Additionals/HINT_TEXT"),
			false, mouseHintBottom
			);

        cg = GetComponent<CanvasGroup>();
        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(gameObject, false);

        // isActive turns true only once the 0.1 s fade-in ends, so Update ignores the cursor until
        // then.
        LeanTween.value(0f, 1f, 0.1f)
            .setOnUpdate((val) =>
            {
                cg.alpha = val;
            })
            .setOnComplete(() =>
            {
                isActive = true;
            });

		// CloseViewConeMode undoes this by restoring the previous lock state rather than setting a
		// fixed one.
		ConsoleCamera.OverrideCameraLock(false);
		ConsoleCamera.cameraToFollow = false;

		ConsoleCursor.s_cursorShouldMoveScreen = true;
	}

	public void CloseViewConeMode()
	{
        LeanTween.value(1f, 0f, 0.1f)
            .setOnUpdate((val) =>
            {
                cg.alpha = val;
            })
            .setOnComplete(() =>
            {
                // Clearing isActive at the end of the fade-out stops Update from starting new hint
                // swaps.
                isActive = false;
                HUD_ConsoleHUDManager.Instance.ResetAllUI();
            });

        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
		ConsoleCamera.ReturnCameraLockToPreviousState();

		ConsoleCursor.s_cursorShouldMoveScreen = false;
	}

	private void Update()
	{
		if (!isActive)
		{
			return;
		}

		// While a swap is running, animating is set, and this check keeps another swap from
		// starting.
		if (!animating)
		{
			// GetFakeMousePos2D.y counts down from the top, so on a 1080-high screen a cursor at
			// Unity y 200 gives 880, which is over 540, and the top hint is shown.
			if (ConsoleCursor.GetFakeMousePos2D.y > Screen.height / 2)
			{
				if (!topHint.activeSelf)
				{
                    LeanTween.value(0f, 1f, 0.33f)
                        .setOnUpdate((val) =>
                        {
                            topCg.alpha = val;
                            bottomCg.alpha = 1f - val;
                        })
                        .setOnStart(() =>
                        {
                            // The incoming hint is switched on at zero alpha when the tween
                            // starts. The outgoing one is switched off only at the end, so both
                            // show during the 0.33 s cross-fade.
                            animating = true;

                            topHint.SetActive(true);
                            topCg.alpha = 0f;
                        })
                        .setOnComplete(() =>
                        {
                            animating = false;
                            bottomHint.SetActive(false);
                        });
				}
			}
			else
			{
				if (!bottomHint.activeSelf)
				{
                    LeanTween.value(0f, 1f, 0.33f)
                        .setOnUpdate((val) =>
                        {
                            bottomCg.alpha = val;
                            topCg.alpha = 1f - val;
                        })
                        .setOnStart(() =>
                        {
                            animating = true;

                            bottomHint.SetActive(true);
                            bottomCg.alpha = 0f;
                        })
                        .setOnComplete(() =>
                        {
                            animating = false;
                            topHint.SetActive(false);
                        });
				}
			}
		}
	}

	private bool _triggered;

	[SerializeField]
	private GameObject placeHint = null;

	[SerializeField]
	private GameObject clearHint = null;

	[SerializeField]
	private GameObject topHint = null;

	[SerializeField]
	private GameObject bottomHint = null;

	[SerializeField]
	private TextMeshProUGUI topText = null;

	[SerializeField]
	private TextMeshProUGUI bottomText = null;

	private CanvasGroup topCg;

	private CanvasGroup bottomCg;

	private bool animating;

	private bool prevCameraState;
}
