/*
 * Shows a parachute-mode overlay that fades its canvas group in on open, becoming active only when
 * the 0.1 s fade ends. Close restores the docked wheel, camera lock and cursor flag at once, then
 * resets the HUD after a 0.1 s fade out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ConsoleParachuteMode : MonoBehaviour
{
    [SerializeField] private RawImage parachuteCursor;
    [SerializeField] private Image parachuteNot;

    private CanvasGroup cg;

    private bool isActive;

    public void OpenParachuteMode()
    {
        ConsoleCamera.OverrideCameraLock(false);
        ConsoleCursor.s_cursorShouldMoveScreen = true;

        // cg is fetched only here, so CloseParacuteMode needs OpenParachuteMode to have run first.
        cg = GetComponent<CanvasGroup>();

        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(this.gameObject, false);

        LeanTween.value(0f, 1f, 0.1f).setOnUpdate(val =>
        {
            cg.alpha = val;
        }).setOnComplete(()=>
        {
            isActive = true;
    });
    }

    public void CloseParacuteMode()
    {
        LeanTween.value(1f, 0f, 0.1f).setOnUpdate(val =>
        {
            cg.alpha = val;
        }).setOnComplete(()=>
        {
            isActive = false;
            HUD_ConsoleHUDManager.Instance.ResetAllUI();
        });

        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);

        ConsoleCamera.ReturnCameraLockToPreviousState();

        ConsoleCursor.s_cursorShouldMoveScreen = false;
    }

    private void Update()
    {
        if (isActive)
        {
            // The warning image shows whenever the game cursor's texture is not named "Parachute".
            parachuteNot.gameObject.SetActive(GameCursor.CurrentCursorTexture.name != "Parachute");
        }
    }
}
