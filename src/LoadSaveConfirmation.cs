/*
 * Shows a temporary "loaded" or "saved" message once gameplay is running. A coroutine waits for
 * the global object and the game mode. It then picks the regular or console text object and
 * destroys any LoadSaveConfirmation objects under the first active canvas it finds. Finally it
 * fades the text in, holds it, fades it out and destroys its own GameObject. While the message
 * exists, Update hides the text whenever the mode is not the game mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

public class LoadSaveConfirmation : MonoBehaviour
{
    private Material dropShadowMaterial;
    private TextMeshProUGUI textToShow;

    /// <summary>
    /// Call this once, right after the component is added. All the work runs in the coroutine, so
    /// Init returns at once.
    /// </summary>
    public void Init(bool isLoad)
    {
        StartCoroutine(WaitForGameStart(isLoad));
    }

    private IEnumerator WaitForGameStart(bool isLoad)
    {
        // The wait polls once per frame, first for the global object and then for the game mode,
        // so the text objects are only looked up during gameplay.
        while (Globals.g_pGestorAplicacion == null)
        {
            yield return null;
        }

        while (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO)
        {
            yield return null;
        }

        // The choice of text object depends only on whether a ConsoleInteractionHandler instance
        // exists.
        if (ConsoleInteractionHandler.Instance == null) // Regular menu
        {
            textToShow = GameObject.Find("LoadSavedText").GetComponent<TextMeshProUGUI>();
        }
        else // Console menu
        {
            textToShow = GameObject.Find("ConsoleLoadSavedText").GetComponent<TextMeshProUGUI>();
        }

        // The alpha is zeroed before the text is set, so the new message does not flash at full
        // opacity before the fade starts.
        textToShow.alpha = 0.0f;
        textToShow.text = isLoad ? LocalizationManager.GetTranslation("FEMenu/FE_GAME_LOAD") : LocalizationManager.GetTranslation("FEMenu/FE_GAME_SAVED");

        Scene currentScene = SceneManager.GetActiveScene();
        GameObject[] rootObjects = currentScene.GetRootGameObjects();

        foreach (GameObject rootObject in rootObjects)
        {
            var canvas = rootObject.GetComponentInChildren<Canvas>(false);
            if (canvas != null)
            {
                Transform pauseMenu = canvas.transform;

                // Each LoadSaveConfirmation under the canvas is destroyed. Unity destroys objects
                // at the end of the frame, which is why the next steps wait one frame.
                if (pauseMenu.GetComponentsInChildren<LoadSaveConfirmation>().Length > 0)
                {
                    foreach (var loadSaveConfirmation in pauseMenu.GetComponentsInChildren<LoadSaveConfirmation>())
                    {
                        Destroy(loadSaveConfirmation.gameObject);
                    }
                }

                // The text's CanvasGroup stops taking input and raycasts, so the message does not
                // block clicks on the menu beneath. The code expects the text object to have a
                // CanvasGroup.
                CanvasGroup canvasGroup = textToShow.gameObject.GetComponent<CanvasGroup>();
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;

                yield return null;

                // The alpha is zeroed again after the one-frame wait, before the fade begins.
                textToShow.alpha = 0.0f;

                // Only the first root object that has an active canvas is handled.
                break;
            }
        }

        if (textToShow != null)
        {
            // The text fades from 0 to 1 over 0.5 s. On completion it waits 4 s, fades from 1 to 0
            // over 0.5 s, and then destroys this object, about 5 s in total.
            LeanTween.value(textToShow.gameObject, 0f, 1f, 0.5f).setOnUpdate((float val) => {
                textToShow.alpha = val;
            }).setOnComplete(() =>
            {
                LeanTween.value(textToShow.gameObject, 1f, 0f, 0.5f).setOnUpdate((float val) => {
                    textToShow.alpha = val;
                }).setDelay(4.0f).setOnComplete(() =>
                {
                    Destroy(gameObject);
                });
            });
        }
    }

    private void Update()
    {
        if (Globals.g_pGestorAplicacion != null && textToShow != null)
        {
            // The text is hidden outside the game mode and shown again when the mode returns.
            textToShow.enabled = Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO;
        }
    }
}
