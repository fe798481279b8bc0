using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Turns single-finger touches into game mouse events: move, a tap as a left click, a hold over
/// 0.25 s as a right click.
/// </summary>
public class TabletTouchInput : MonoBehaviour
{
    private int m_lastXPos = -1;			// Cached X coordinates from last move event
    private int m_lastYPos = -1;            // Cached Y coordinates from last move event	

    private bool m_leftButtonDown;          // Whether the primary button was last held down
    private bool m_leftButtonUp;            // Whether the primary button was last released

    private bool m_rightButtonDown;         // Whether the right button is currently pressed down
    private bool m_rightButtonUp;           // Whether the right button was last released

    private float touchTimer;

    private bool leftClick;
    private bool rightClick;

    private bool uiCooldown;
    private bool rightClickOnce;

    // Update is called once per frame
    void Update()
    {
        Destroy(this);

        
    }

    /// <summary>
    /// Blocks game input for 0.15 s after a touch lands on UI.
    /// </summary>
    IEnumerator TouchInputCooldown()
    {
        uiCooldown = true;
        yield return new WaitForSeconds(.15f);
        uiCooldown = false;
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        // Relies on Unity mirroring the first touch into mousePosition.
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    private void TriggerMouseEvents()
    {
        //Release Right Click Down State
        if (Input.touchCount == 0)
        {
            rightClick = false;
            return;
        }

        //Calculate Screen Mouse positions
        Vector2 toucPos = Input.GetTouch(0).position;
        // Process the event into game coordinates
        float xRatio = toucPos.x / Screen.width;
        float yRatio = toucPos.y / Screen.height;

        yRatio = 1.0f - yRatio;

        int mouseX = (int)(xRatio * Globals.GAME_RESOLUTION_X);
        int mouseY = (int)(yRatio * Globals.GAME_RESOLUTION_Y);

        //	X or Y positions have change since last frame, then record the mouse move.
        if (mouseX != m_lastXPos || mouseY != m_lastYPos)
        {
            m_lastXPos = mouseX;
            m_lastYPos = mouseY;

            StopCoroutine(TouchInputCooldown());
            
            // A touch that moves onto anything but UI closes the action menu.
            if (!IsPointerOverUIObject())
            {
                TabletInteractionHandler.Instance.CloseActionOverlay();
            }

            if (!IsPointerOverUIObject())
            {
                uiCooldown = false;
            } else
            {
                StartCoroutine(TouchInputCooldown());
            }
        }

        // During cooldown or in inventory mode the position is still tracked but no game events
        // are sent.
        if (uiCooldown || Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_INVENTARIO )
        {
            return;
        }

        //Move Touch
        if (Input.touchCount == 1) {
            Globals.g_pGestorEventos.EvMouseMove(mouseX, mouseY);
        }

        //Left / Right Click
        if (Input.touchCount == 1)
        {
            switch (Input.GetTouch(0).phase)
            {
                //When stationary add to the timer.

                case TouchPhase.Stationary:
                    // rightClick is set again on every held frame; m_rightButtonDown keeps
                    // EvRightClick to the first of them.
                    touchTimer += Time.deltaTime;

                    //If the timer is greater than your desired time then fire the action which you attach it to.

                    if (touchTimer > 0.25f)
                    {
                        rightClick = true;
                        UnityEngine.Debug.Log("Right Click");
                    }
                    break;
                case TouchPhase.Ended:
                    // A release before 0.25 s is a tap; a longer hold has already become a right
                    // click.
                    if (touchTimer < 0.25f)
                    {
                        leftClick = true;
                        UnityEngine.Debug.Log("Left Click");
                    }

                    touchTimer = 0.0f;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Reset whenever there is not exactly one touch, so a two-finger gesture does not
            // count as a long press.
            touchTimer = 0.0f;
        }


        //Left click processing
        if (leftClick)
        {
            leftClick = false;
            if (!m_leftButtonDown)
            {
                // The left button has just been pressed
                m_leftButtonDown = true;

                // A tap on UI sends neither the click nor the later unclick.
                if (IsPointerOverUIObject())
                {
                    m_leftButtonUp = false;
                }
                else
                {
                    m_leftButtonUp = true;
                }

                // On an actual button up event?
                if (m_leftButtonUp)
                {
                    // The left button just got released
                    Globals.g_pGestorEventos.EvLeftClick(mouseX, mouseY);

                }
            }
        }
        else
        {
            // leftClick is set only on the release frame, so a tap sends EvLeftClick then
            // EvLeftUnClick on the next frame.
            if (m_leftButtonDown)
            {
                // The left button was active, but no longer is
                m_leftButtonDown = false;

                // The above event is only fired if the button releases on top of the map board, thus
                // allowing a pointer down + drag + mouse up off the map area to be ignored.
                if (m_leftButtonUp)
                {
                    Globals.g_pGestorEventos.EvLeftUnClick(mouseX, mouseY);
                }
            }
        }

        //Right click processing
        if (rightClick)
        {
            rightClick = false;
            if (!m_rightButtonDown)
            {
                m_rightButtonDown = true;

                if (IsPointerOverUIObject())
                {
                    m_rightButtonUp = false;
                }
                else
                {
                    m_rightButtonUp = true;
                }
                // Opens the action menu for a hold on a non-ally object.
                TabletInteractionHandler.Instance.KrcTest();

                TDescPosicionCursor unnused = new TDescPosicionCursor();
                CVentanaVisorMundo VisorMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
                VisorMundo.CalculaDescripcionPosicionCursorVisor(unnused, VisorMundo.m_LastPosCursorX, VisorMundo.m_LastPosCursorY);
                CBicho cursorBicho = VisorMundo.GetBichoSobreCursorSinTenerEnCuentaTipo();
                CBicho playerObject = UnityToGame.GetOriginalGameObjectForPlayer(TabletInteractionHandler.Instance.currentCharacter);

                // That case is left to the menu: no right click is sent, and the cleared down flag
                // means no unclick follows either.
                if (cursorBicho != null && !cursorBicho.EsAliado())
                {
                    m_rightButtonDown = false;
                    return;
                } 
                
                // The right button has just been pressed
                if (m_rightButtonUp)
                {
                    Globals.g_pGestorEventos.EvRightClick(mouseX, mouseY);

                }
            }
        }
        else
        {
            if (m_rightButtonDown)
            {
                // The right button was active, but no longer is
                m_rightButtonDown = false;

                // The above event is only fired if the button releases on top of the map board, thus
                // allowing a pointer down + drag + mouse up off the map area to be ignored.
                if (m_rightButtonUp)
                {
                    Globals.g_pGestorEventos.EvRightUnClick(mouseX, mouseY);
                }
            }
        }

    }
}
