/*
 * A container enables or locks its child HUD_additionalItem buttons by element id. Each call scans
 * only the direct children, and every matching child is changed, not just the first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class HUD_Additionals : MonoBehaviour{


    public void addAdditional(IdElem.Val aUiElementId){
        
    }

    public void enableAdditional(IdElem.Val aUiElementId, bool aSetting){

        for(int i = 0; i < transform.childCount; i++){
            // Children without a HUD_additionalItem are skipped by the null check that follows.
            HUD_additionalItem additionalItem = transform.GetChild(i).GetComponent<HUD_additionalItem>();

            if(additionalItem && additionalItem.isElementID(aUiElementId)){

                additionalItem.gameObject.SetActive(aSetting);                

            }
        }
    }
     public void lockAdditional(IdElem.Val aUiElementId, bool aSetting){

        for(int i = 0; i < transform.childCount; i++){
            HUD_additionalItem additionalItem = transform.GetChild(i).GetComponent<HUD_additionalItem>();

            if(additionalItem && additionalItem.isElementID(aUiElementId)){
                Button thisButton = additionalItem.gameObject.GetComponent<Button>();

                if (thisButton != null) {
                    // Locking makes the button non-interactable but leaves it visible.
                    thisButton.interactable = !aSetting;
                }

            }
        }
    }
}
