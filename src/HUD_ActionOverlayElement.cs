/*
 * Watches one on-screen action prompt each frame and runs its action when the bound input is
 * released. Update first closes the overlay if the selected character is dead or dying, is no
 * longer actionBicho, or, for a go-to-point or swim-to-point order, has moved more than 75 units
 * from the target or turned away from its angle. On release it takes one of three paths: send
 * overrideOrden to the selected sub-interface, select another character through OnSelectAlly when
 * there is no usable, or close the overlay and hand infoUsable to the console's contextual
 * handler. OnClick is the tablet path.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUD_ActionOverlayElement : MonoBehaviour
{
    public CBicho actionBicho;
    public TextMeshProUGUI actionText;
    public Image actionButton;
    public InputManager.InputAction button;
    public TInfoUsable infoUsable;
    public CBicho otherBicho;
    public TInfoBichoInteresante infoBichoInteresante;
    public TOrdenUsuario overrideOrden;
    /// <summary>
    /// Set once the right trigger passes AxisDeadZoneUp, so a trigger only counts as released after
    /// a full press; a trigger that was never pressed sits below AxisDeadZoneDown and would
    /// otherwise fire at once.
    /// </summary>
    bool axisDown;

    // Activate action if action button of sprite is released
    private void Update()
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado().EstaMuertoOMuriendo() || MiscConsolas.Pri_GetBichoSeleccionado() != actionBicho)
        {
            ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
        }
        if (overrideOrden != null && overrideOrden.u.Pos != null)
        {
            if (overrideOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO || overrideOrden.m_Verbo == TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO)
            {
                // The target takes the character's own z, so only horizontal distance counts: a
                // target 80 units away in x/y closes the overlay whatever the heights. The angle
                // must match exactly in degrees.
                if (GlobalMembers.DistVector(new TVector3(overrideOrden.u.Pos.Posicion.x, overrideOrden.u.Pos.Posicion.y, MiscConsolas.Pri_GetBichoSeleccionado().GetPos().z), MiscConsolas.Pri_GetBichoSeleccionado().GetPos()) > 75f || MiscConsolas.Pri_GetBichoSeleccionado().GetAngulo().GetGrados() != overrideOrden.u.Angulo.GetGrados())
                {
                    ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
                }
            }
        }

        // Triggers are axes, not buttons, so release uses two thresholds: arm above
        // AxisDeadZoneUp, fire below AxisDeadZoneDown.
        if (button == InputManager.InputAction.TriggerRight && InputManager.GetAxis(InputManager.InputAction.TriggerRight) >= InputManager.AxisDeadZoneUp
            && !axisDown)
        {
            axisDown = true;
        }

        if (InputManager.GetButtonUp(button) ||
            (axisDown && InputManager.GetAxis(button) < InputManager.AxisDeadZoneDown))
        {
            if (overrideOrden != null)
            {
                // The order is sent before the overlay closes, and the return skips the ally and
                // usable paths.
                MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(overrideOrden, false);
                ConsoleInteractionHandler.Instance.CloseActionOverlay(true);
                ConsoleInteractionHandler.Instance.GetConsoleCursor().ToggleCursor();
                return;
            }
            // With no usable item, the release selects otherBicho as a character instead.
            if(infoUsable == null)
            {
                OnSelectAlly();
                ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
                return;
            }
            ConsoleInteractionHandler.Instance.CloseActionOverlay(false);
            ConsoleInteractionHandler.Instance.TriggerContextual(infoUsable, infoBichoInteresante);
        }

        
    }

    /// <summary>
    /// If otherBicho maps to an ally id other than ID_CHUSMA, that ally's slot becomes current and
    /// is selected. Otherwise it records actionBicho's ally id in lastCharacterBeforeAlly and sends
    /// a right press and release at the console cursor's fake mouse position to the event manager.
    /// </summary>
    private void OnSelectAlly()
    {
        var ally = IdAliado.GetIdAliadoPorBicho(otherBicho);
        if(ally != IdAliado.Val.ID_CHUSMA)
        {
            var slotId = ConsoleCharacterHandler.Instance.GetSlotIdForAliadoId(ally);
            ConsoleCharacterHandler.Instance.SetCurrentCharacterId(slotId, false);
            ConsoleCharacterHandler.Instance.SelectCharacter();
        }
        else
        {
            ConsoleCharacterHandler.Instance.lastCharacterBeforeAlly = IdAliado.GetIdAliadoPorBicho(actionBicho);
            Globals.g_pGestorEventos.EvRightClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
            Globals.g_pGestorEventos.EvRightUnClick(ConsoleCursor.GetFakeMousePos[0], ConsoleCursor.GetFakeMousePos[1]);
        }
    }
    /// <summary>
    /// Tablet path. It runs the contextual action before closing, the reverse of the console path,
    /// and passes otherBicho rather than infoBichoInteresante.
    /// </summary>
    public void OnClick()
    {
        TabletInteractionHandler.Instance.TriggerContextual(infoUsable, otherBicho);
        TabletInteractionHandler.Instance.CloseActionOverlay();
    }
}
