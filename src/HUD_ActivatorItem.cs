/*
 * Activator buttons tell the active game sub-interface that an activator element was pressed. Each
 * button starts hidden. While the active unit is not ID_ARTIFICIERO, Update hides every activator
 * except the decoy on/off ones. LockButton greys a button out and makes it non-interactable
 * together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class HUD_ActivatorItem : MonoBehaviour{

    public enum UnityActivatorID
    {
        ELEM_ACTIVADOR_1 = 144,
        ELEM_ACTIVADOR_2 = 145,
        ELEM_ACTIVADOR_3 = 146,
        ELEM_ACTIVADOR_4 = 147,
        ELEM_ACTIVADOR_5 = 148,
        ELEM_SENUELOON = 16,
        ELEM_SENUELOOFF = 17,
    }

    public UIEffect[] uiEffects;
    Button thisButton;

    [SerializeField]
    public UnityActivatorID activatorID;
    private void Awake()
    {
        thisButton = gameObject.GetComponent<Button>();
        gameObject.SetActive(false);
    }

    public void ClickActivator()
    {
        if (Globals.g_pJuego != null)
            Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().NotificaElementoPulsado((IdElem.Val)activatorID);
    }

    public void LockButton(bool isLocked) {
        if (uiEffects.Length > 0) {
            for(int i = 0; i < uiEffects.Length; i++) {
                // Locked sets each effect to full strength (1). Unlocked sets it to 0.
                uiEffects[i].effectFactor = isLocked?1:0;
            }
        }
        if (thisButton != null) {
            thisButton.interactable = !isLocked;
        }
    }

    void Update(){
        if(Globals.g_pJuego != null &&  IdAliado.GetIdAliadoPorBicho(Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho()) != IdAliado.Val.ID_ARTIFICIERO){
			// The decoy on/off buttons stay visible for every unit.
			if (gameObject.activeInHierarchy && activatorID != UnityActivatorID.ELEM_SENUELOOFF && activatorID != UnityActivatorID.ELEM_SENUELOON) {
                gameObject.SetActive(false);
            }
        }
    }
}
