/*
 * Maps one controller input, either a button or an axis, onto a HUD_MultiActionButton. A short
 * press selects or uses the button's current item, holding past targetHoldTime opens its item
 * panel, and in action mode a press fires the selected item. Update first checks the application
 * mode, the console sub-mode, which button owns the hold in
 * ConsoleInteractionHandler.receivingHoldFrom, and the selected creature's state. It then follows
 * press and release across frames with isAxisDown and currentHoldTime. TriggerClick,
 * TriggerAction, SendClick and ToggleHold share their state through
 * ConsoleInteractionHandler.Instance (actionMode, currentSelection, receivingHoldFrom).
 */
using UnityEngine;

[RequireComponent(typeof(HUD_MultiActionButton))]
public class HUD_ControllerButtonToMultiAction : MonoBehaviour
{
    HUD_MultiActionButton thisButton;
    HudItem.ItemCatagory thisCategory;

    /// <summary>
    /// Seconds a press must last before it counts as a hold instead of a click.
    /// </summary>
    [SerializeField] private float targetHoldTime = 0.25f;

    /// <summary>
    /// Seconds the input has been held so far; it is reset on release and when the hold threshold
    /// or a flamethrower press is reached.
    /// </summary>
    float currentHoldTime;
    /// <summary>
    /// True while a hold has opened this button's panel; the next release closes it again through
    /// ToggleHold.
    /// </summary>
    private bool isHolding;
    /// <summary>
    /// Set while the input was down on an earlier frame, for buttons as well as axes. It makes
    /// action-mode presses fire once and lets axis releases be detected.
    /// </summary>
    bool isAxisDown;
    [SerializeField] private bool isAxis;
    [SerializeField] private InputManager.InputAction consoleButtonAction;

    [SerializeField] UnityEngine.UI.Image buttonImage;
    [SerializeField] UnityEngine.UI.Image buttonHighlight;
    [SerializeField] GameObject expandHint;
    [SerializeField] UnityEngine.UI.Image holdRadial;

    /// <summary>
    /// Scale recorded in Awake before any highlight change, so that ToggleHighlight(true) can
    /// restore it.
    /// </summary>
    private Vector3 normalScale;
    public Vector3 inactiveScale;

    void Awake()
    {
        thisButton = GetComponent<HUD_MultiActionButton>();
        thisCategory = thisButton.m_catagory;

        buttonImage.sprite = InputManager.Instance().GetButtonSprite(consoleButtonAction);

        // This must come before ToggleHighlight below, or a non-weapon button would record
        // inactiveScale as its normal scale.
        normalScale = transform.localScale;

        // Only the WEAPONS category starts highlighted at full scale; every other category starts
        // shrunk to inactiveScale.
        if (thisCategory == HudItem.ItemCatagory.WEAPONS)
        {
            ToggleHighlight(true);
        }
        else
        {
            ToggleHighlight(false);
        }
    }
    /// <summary>
    /// Shows or hides the highlight and switches between the recorded normal scale and
    /// inactiveScale.
    /// </summary>
    public void ToggleHighlight(bool aValue)
    {
        buttonHighlight.gameObject.SetActive(aValue);
        gameObject.transform.localScale = aValue ? normalScale : inactiveScale;

    }

    /// <summary>
    /// Blocks ToggleHold while the empty-panel nudge is in progress; it is cleared only when the
    /// input is released.
    /// </summary>
    bool animating;

    void Update()
    {
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO &&
            Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_INVENTARIO)
        {
            return;
        }

        if (ConsoleInteractionHandler.Instance.isSubModeActive() && !ConsoleInteractionHandler.Instance.consolePeekingMode.isActive)
        {
            return;
        }

        // While another button owns the hold, this one ignores input, so only one button builds up
        // a hold at a time.
        if (ConsoleInteractionHandler.Instance.receivingHoldFrom != null && ConsoleInteractionHandler.Instance.receivingHoldFrom != this)
        {
            return;
        }

        // Input is ignored when there is no game or no selected creature, and when the creature is
        // in state FST_ENHABITACULO inside a habitaculo whose type is not GLOBO.
        if (Globals.g_pJuego != null && MiscConsolas.Pri_GetBichoSeleccionado() != null)
        {
            if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO &&
                MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() != CHabitaculo.TType.GLOBO)
            {
                return;
            }
        }
        else
        {
            return;
        }

        if (isAxis ? InputManager.GetAxis(consoleButtonAction) >= InputManager.AxisDeadZoneUp : InputManager.GetButton(consoleButtonAction))
        {
            // In action mode with ELEM_LANZALLAMAS as the weapon, TriggerAction runs on every
            // frame the input stays down, not only on the first one.
            if (ConsoleInteractionHandler.Instance.actionMode && ConsoleInteractionHandler.Instance.currentWeapon == IdElem.Val.ELEM_LANZALLAMAS)
            {
                holdRadial.fillAmount = 0;
                currentHoldTime = 0;
                TriggerAction();
                return;
            }
            else if (!ConsoleInteractionHandler.Instance.actionMode)
            {


                currentHoldTime += Time.deltaTime;
                ConsoleInteractionHandler.Instance.receivingHoldFrom = this;
                // The radial stays empty for the first quarter of the hold time. With
                // targetHoldTime 0.25, it shows nothing until 0.0625 s, is half full at 0.125 s,
                // and is cleared at 0.25 s.
                holdRadial.fillAmount = currentHoldTime > targetHoldTime / 4f ? currentHoldTime / targetHoldTime : 0;

                if (currentHoldTime >= targetHoldTime)
                {
                    holdRadial.fillAmount = 0;
                    // Once the threshold is passed, this runs every frame. If the panel is empty,
                    // isHolding stays false and the animating flag stops the nudge from
                    // restarting.
                    if (isHolding == false)
                    {
                        ToggleHold();
                    }
                }
            }

                

            else
                {

                // In other action modes, only the first frame of a press fires the action.
                if (!isAxisDown)
                {
                    TriggerAction();
                }
            }
            isAxisDown = true;
        }

        // An axis counts as released only after it was seen down and has dropped below
        // AxisDeadZoneDown; a button uses GetButtonUp.
        if (isAxis ? InputManager.GetAxis(consoleButtonAction) < InputManager.AxisDeadZoneDown && isAxisDown : InputManager.GetButtonUp(consoleButtonAction))
        {
            isAxisDown = false;
            // A release after a successful hold closes the panel instead of clicking. After a hold
            // on an empty panel, isHolding is still false, so the release is handled as a click.
            if (isHolding == true)
            {
                ToggleHold();
            }
            else if(!ConsoleInteractionHandler.Instance.actionMode)
            {

                TriggerClick();
            }
            currentHoldTime = 0f;
            holdRadial.fillAmount = 0;

            if (animating)
            {
                animating = false;
            }
        }

        // The expand hint follows hasItemsInPanel, and SetActive is called only when its state has
        // to change.
        if (thisButton.hasItemsInPanel && !expandHint.activeInHierarchy)
        {
            expandHint.SetActive(true);
        }

        if (!thisButton.hasItemsInPanel && expandHint.activeInHierarchy)
        {
            expandHint.SetActive(false);
        }
    }

    /// <summary>
    /// Handles a short press. With no item selected, or in action mode with an item that has no
    /// console action mode, it leaves action mode and puts the cursor on the selected creature. It
    /// then either reuses or takes over the current selection.
    /// </summary>
    void TriggerClick()
    {
        if (thisButton.currentSelection == null)
        {
            ConsoleInteractionHandler.Instance.actionMode = false;
            ConsoleInteractionHandler.Instance.GetConsoleCursor().PositionCursor(UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado()));
        }
        else if (ConsoleInteractionHandler.Instance.actionMode && !thisButton.currentSelection.hasConsoleActionMode)
        {
            ConsoleInteractionHandler.Instance.actionMode = false;
            ConsoleInteractionHandler.Instance.GetConsoleCursor().PositionCursor(UnityToGame.GetUnityPos(MiscConsolas.Pri_GetBichoSeleccionado()));
        }

        ConsoleInteractionHandler.Instance.receivingHoldFrom = null;

        // Contextual items are not left-clicked here.
        if (thisButton.currentSelection != null && !thisButton.currentSelection.consoleIsContextualItem)
        {
            thisButton.OnLeftClick();
        }

        // A press on the category that is already selected uses the item. The peek items toggle
        // ConsoleCamera.isPeekingWater, and any other item runs TriggerAction.
        if (ConsoleInteractionHandler.Instance.currentSelection.m_catagory == thisCategory)
        {
            if (thisButton.currentSelection != null)
            {
                if (thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_ASOMAR_BUCEANDO ||
                    thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_DESASOMAR_BUCEANDO)
                {
                    ConsoleCamera.isPeekingWater = thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_ASOMAR_BUCEANDO;
                    Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                }
                else
                {
                    // Invoke finds the method by its name string, so renaming TriggerAction would
                    // stop this call without a compile error.
                    Invoke("TriggerAction", 0.05f);
                }
            }
        }
        else
        {
            // A press on a different category makes this button the current selection, and a
            // running mine detector is cancelled when ELEM_DETECTOR is picked again.
            ConsoleInteractionHandler.Instance.currentSelection = thisButton;

            if (thisButton.currentSelection != null && thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_DETECTOR && ConsoleInteractionHandler.Instance.isUsingMineDetector)
            {
                ConsoleInteractionHandler.Instance.CancelAction(MiscConsolas.Pri_GetBichoSeleccionado());
            }

            ToggleHighlight(true);

            if (thisButton.currentSelection != null)
            {
                if (!thisButton.currentSelection.consoleIsContextualItem)
                {
                    // TWOPRESS items, apart from the two peek items, act right away on the first
                    // press.
                    if (thisCategory == HudItem.ItemCatagory.TWOPRESS &&
                        thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_ASOMAR_BUCEANDO &&
                        thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_DESASOMAR_BUCEANDO)
                    {
                        Invoke("TriggerAction", 0.05f);
                    }
                    else
                    {
                        // This sets isPeekingWater to false for every item except
                        // ELEM_ASOMAR_BUCEANDO.
                        ConsoleCamera.isPeekingWater = thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_ASOMAR_BUCEANDO;
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                    }

                    ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
                }
            }

            if (thisButton.currentSelection == null)
            {
                ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
            }
        }
    }

    /// <summary>
    /// Uses the selected item. With the mine detector in use, it sends a V_DEJA_DE_IR order.
    /// </summary>
    void TriggerAction()
    {
        if (thisButton.currentSelection != null)
        {
            if (thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_DETECTOR)
            {
                if (ConsoleInteractionHandler.Instance.isUsingMineDetector)
                {
                    TOrdenUsuario lPN = new TOrdenUsuario();
                    lPN.RellenaValoresPorDefecto();
                    lPN.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
                    MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(lPN, true);
                }
            }
            else if (ConsoleCursor.s_consoleInactive && !thisButton.currentSelection.consoleItemDeployable ||
                thisButton.currentSelection.hasConsoleActionMode && InputManager.GetAxis(InputManager.InputAction.TriggerLeft) < InputManager.AxisDeadZoneDown)
            {
                // This branch runs when the console is inactive and the item is not deployable, or
                // when the item has a console action mode and the left trigger is below
                // AxisDeadZoneDown, because && binds tighter than ||. Only ELEM_GOLPEAR does
                // anything in this case.
                if (thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_GOLPEAR)
                {
                    TestForKnockableWalls();
                }
            }
            else
            {
                // Weapons fire only in action mode, when unlocked, and when they are not
                // ELEM_GOLPEAR or ELEM_CUCHILLO.
                if (thisButton.currentSelection.m_itemCatagory == HudItem.ItemCatagory.WEAPONS)
                {
                    if (thisButton.currentSelection.isLocked ||
                        thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_GOLPEAR ||
                        thisButton.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_CUCHILLO ||
                        !ConsoleInteractionHandler.Instance.actionMode)
                    {
                        return;
                    }
                }

                if (thisButton.currentSelection.consoleItemDeployable)
                {
                    // Deployable items other than these four are aimed at a point 30 units ahead
                    // of the creature along its facing angle.
                    if (thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_BOTIQUIN &&
                        thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_LATA_COMIDA &&
                        thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_SILBATO &&
                        thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_FLAUTA)
                    {
                        CBicho lPicho = MiscConsolas.Pri_GetBichoSeleccionado();

                        TVector3 lStart = lPicho.GetPos();

                        TVector3 lFacing = new TVector3(Mathf.Cos(lPicho.GetAngulo().GetRadianes()), 
                            Mathf.Sin(lPicho.GetAngulo().GetRadianes()), 0);

                        // For example, from (100, 50, z) at angle 0 the target is (130, 50, z),
                        // and at angle π/2 it is (100, 80, z).
                        TVector3 targetCuraPos = new TVector3(lStart.x + lFacing.x * 30, 
                            lStart.y + lFacing.y * 30, lStart.z);

                        ConsoleInteractionHandler.Instance.GetConsoleCursor()
                            .PositionCursor(UnityToGame.GetUnityPos(targetCuraPos));

                        // The click is sent 0.05 s after the cursor has been moved to the target.
                        Invoke("SendClick", 0.05f);
                        return;
                    }

                    // Only ELEM_BOTIQUIN and ELEM_LATA_COMIDA can get this far and match. With the
                    // console inactive, they are left-clicked and then clicked at the cursor after
                    // a delay.
                    if (ConsoleCursor.s_consoleInactive && thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_SILBATO &&
                        ConsoleCursor.s_consoleInactive && thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_FLAUTA)
                    {
                        thisButton.OnLeftClick();

                        Invoke("SendClick", 0.05f);
                        return;
                    }
                }

                // ELEM_SILBATO and ELEM_FLAUTA never send a click from here.
                if (thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_SILBATO &&
                    thisButton.currentSelection.m_itemInterfazID != IdElem.Val.ELEM_FLAUTA)
                {
                    SendClick();
                }
            }
        }
    }

    /// <summary>
    /// Sends a left press and a left release at the console cursor's fake mouse position, then
    /// closes the action overlay.
    /// </summary>
    void SendClick()
    {
        Globals.g_pGestorEventos.EvLeftClick(
            ConsoleCursor.GetFakeMousePos[0],
            ConsoleCursor.GetFakeMousePos[1]
        );

        Globals.g_pGestorEventos.EvLeftUnClick(
            ConsoleCursor.GetFakeMousePos[0],
            ConsoleCursor.GetFakeMousePos[1]
        );

        ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
    }

    void ToggleHold()
    {
        if (animating)
        {
            return;
        }
            

        // With an empty panel, the button nudges 10 units left and back, 0.05 s each way, and
        // gives up hold ownership when the nudge ends.
        if (!thisButton.hasItemsInPanel)
        {
            animating = true;
            LeanTween.moveLocalX(gameObject, transform.localPosition.x - 10, 0.05f).setOnComplete(() =>
            {
                LeanTween.moveLocalX(gameObject, transform.localPosition.x + 10, 0.05f).setOnComplete(() =>
                {
                    ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
                });

            });
        }


        else
        {
            // This flips between opening and closing the panel. Opening activates this button's UI
            // category, and closing selects and highlights this button and resets all HUD UI.
            isHolding = !isHolding;

            if (thisButton.hasItemsInPanel)
            {
                thisButton.OnRightClick();
            }

            if (isHolding)
            {
                HUD_ConsoleHUDManager.Instance.SetActiveUICategory(gameObject, true);
                ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
            }
            else
            {
                ConsoleInteractionHandler.Instance.currentSelection = thisButton;
                ToggleHighlight(true);
                HUD_ConsoleHUDManager.Instance.ResetAllUI();
                ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
            }
        }
    }

    /// <summary>
    /// Looks up what lies under the selected world viewer's last cursor position. If it is a wall
    /// for which EsParedGolpeable is true, it sends a V_GOLPEA_PARED order carrying that wall, its
    /// world position and its sector.
    /// </summary>
    void TestForKnockableWalls()
    {
        CBicho lPicho = MiscConsolas.Pri_GetBichoSeleccionado();

        TDescPosicionCursor lDesc1 = new TDescPosicionCursor();

        CVentanaVisorMundo pVent1 = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();

        pVent1.CalculaDescripcionPosicionCursorVisor(lDesc1, pVent1.m_LastPosCursorX, pVent1.m_LastPosCursorY);

        if (lDesc1.pPared != null)
        {
            if (lDesc1.pPared.EsParedGolpeable())
            {
                TOrdenUsuario lPN = new TOrdenUsuario();
                lPN.RellenaValoresPorDefecto();
                lPN.u.InfoPared.pPared = lDesc1.pPared;
                lPN.u.InfoPared.Pos = new TDescriptorPosicion();
                lPN.u.InfoPared.Pos.Posicion = lDesc1.PosMundo;
                lPN.u.InfoPared.Pos.pSector = lDesc1.pSector;
                lPN.m_Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED;
                MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(lPN, false);
            }
        }
    }
}
