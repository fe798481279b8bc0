/*
 * Sends HUD right-button press and release to the game's event manager at coordinates (0, 0). The
 * other two handlers have empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabletHudEvents : MonoBehaviour
{
    //Right Click
    public void RightClickDown()
    {
        Globals.g_pGestorEventos.EvRightClick(0, 0);
    }
    public void RightClickUp()
    {
        Globals.g_pGestorEventos.EvRightUnClick(0, 0);
    }
    public void UseContextual()
    {

    }

    public void TurnMap()
    {

    }
}
