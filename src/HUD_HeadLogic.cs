using UnityEngine;
using UnityEngine.EventSystems;

// Internal component to handle character head clicking interaction

public class HUD_HeadLogic : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Right click toggles the inventory side panel for the selected character, left click toggles
    /// the squad list. Both are ignored outside game mode.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right) // Open inventory
        {
            // If inventory is opened from a charcter personal inventory
            CBicho charBicho = HUD_CharacterSelect.Instance().getSelectedCharacterBicho();
            // The selected character is looked up before the mode check, so it is fetched even
            // when the click is then ignored.
            if (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
            {
                HUD_Inventory.Instance().toggleLeftPanel(charBicho);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            if(Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
            {
                HudComponents.Instance().toggleCharacters();
            }
        }
    }
}
