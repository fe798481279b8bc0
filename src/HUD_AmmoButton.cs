using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Handles the behaviour of ammo buttons, which represent a subresource
/// inside an inventory item
/// </summary>
public class HUD_AmmoButton : MonoBehaviour
{
    public TTipoArma weaponType;
    public InventoryItemData parentData;
    public void OnClickClip()
    {
        // Clicks are ignored while an object is being dragged so they cannot disturb the drag in
        // progress.
        if (Globals.g_pInventario.GetInterfazInventario().GetCurrentState() == CInterfazInventario.TEstado.ARRASTRANDO_OBJETO)
            return;

        HUD_InventoryPanel panel = HUD_Inventory.Instance().GetHighlightedPanel();

        TEvInput t = new TEvInput();

        //Create a fake event with fake mouse positions which needs to match current resolution (I think based on pixel offset)
        //so the game knows where to target, and trigger a left click on that fake item
        t.Mouse.x = TablaSeleccionCargadores.FakeClipPositions[(int)weaponType][0];
        t.Mouse.y = TablaSeleccionCargadores.FakeClipPositions[(int)weaponType][1];

        CVentanaCuadriculaInv ventanaInv = panel.m_panelID == HUD_InventoryPanel.PanelID.LEFT ? Globals.g_pInventario.GetInterfazInventario().GetLeftInventoryWindow() :
            Globals.g_pInventario.GetInterfazInventario().GetRightInventoryWindow();
        Globals.g_pInventario.GetInterfazInventario().Cuadricula_NotificaLEFTCLICK(ventanaInv, t, parentData.GetGridPos().x, parentData.GetGridPos().y);

        //Data model wasn't created dynamically so it won't update unless we call a full sync
        panel.SyncInventoryItems();

        //The clip taken out is the last item in the list
        InventoryItemData ammo = panel.GetInventoryList()[panel.GetInventoryList().Count - 1];
        HUD_Inventory.Instance().PickupItem(ammo, panel, false);
    }
}
