/*
 * An additional HUD button sends its element id to the game when clicked. On console it first sets
 * the flags on the console handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class HUD_additionalItem : MonoBehaviour{

    public IdElem.Val m_interfazID; 

    public void onClickItem()
    {
        // While a console sub-mode is active, clicks are ignored entirely.
        if (ConsoleInteractionHandler.Instance != null && ConsoleInteractionHandler.Instance.isSubModeActive())
        {
            return;
        }

        if (m_interfazID == IdElem.Val.ELEM_RADIO_PARACAIDAS && ConsoleInteractionHandler.Instance != null)
        {
            ConsoleInteractionHandler.Instance.parachuteMode = true;
        }

        if (ConsoleInteractionHandler.Instance != null)
        {
            // This sets the flag on ConsoleCharacterHandler, although the guard only checks
            // ConsoleInteractionHandler.
            ConsoleCharacterHandler.Instance.dockedWheel.overrideFromAdditional = true;
        }

        UnityToGame.SendUiElementPress(m_interfazID);
    }

    public bool isElementID(IdElem.Val aUiElementId ){

        if(m_interfazID != aUiElementId)
            return false;

        return true;
    }
}
