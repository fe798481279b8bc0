/*
 * Fades a load/save panel's CanvasGroup in and out over 0.1 s with LeanTween. While open the panel
 * is registered as the active UI category, and all UI is reset once it has closed. isActive only
 * changes when each fade completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleLoadSaveMode : MonoBehaviour {
    CanvasGroup cg;

    bool isActive = false;

    public GameObject saveIndicator;

    // Use this for initialization
    void Start () {
        cg = GetComponent<CanvasGroup>(); 
	}
	
    /// <summary>
    /// Only sets the flag on the interaction handler; it does not open the panel itself.
    /// </summary>
    public void TriggerLoadSaveMode()
    {
        ConsoleInteractionHandler.Instance.loadSaveMode = true;
    }

    public void OpenLoadSaveMode()
    {
        // Fetched again in case this runs before Start has cached the CanvasGroup.
        if (cg == null)
        {
            cg = GetComponent<CanvasGroup>();
        }

        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(this.gameObject);

        LeanTween.value(this.gameObject, 0f, 1f, .1f).setOnUpdate(
         (float val) =>
         {
             cg.alpha = val;
         }
     ).setOnComplete(
         () =>
         {
             isActive = true;
         }
     );
    }

    public void CloseLoadSaveMode()
    {
        LeanTween.value(this.gameObject, 1f, 0f, .1f).setOnUpdate(
         (float val) =>
         {
             // If the CanvasGroup has gone mid-fade, every tween on this object is cancelled.
             if(cg != null)
                cg.alpha = val;
             else
             {
                 LeanTween.cancel(this.gameObject);
             }
         }
     ).setOnComplete(
         () =>
         {
             isActive = false;

             HUD_ConsoleHUDManager.Instance.ResetAllUI();
         }
     );

        // The docked wheel is shown again at once, without waiting for the fade to finish.
        ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
    }
}
