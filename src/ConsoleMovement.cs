/*
 * Turns gamepad input into TOrdenUsuario orders for the CBicho returned by
 * MiscConsolas.Pri_GetBichoSeleccionado and hands them to a CSubInterfaz through MandaOrden.
 * Update runs once per frame: it refreshes the stance icons, returns early in modes where movement
 * must not happen, toggles runMode, and every fifth frame probes ahead for water and ledges. Those
 * probes offer context orders through ConsoleInteractionHandler.OpenActionOverlay. It then manages
 * dropIndicator and dispatches on GetEstadoFisico to the swim, vehicle, wall, climb, normal or
 * group handlers. currentState is a private MovementState machine that most transitions copy into
 * ConsoleInteractionHandler.Instance.currentState, and CharacterChanged resets it.
 */
using I2.Loc;
using UnityEngine;

public class ConsoleMovement : MonoBehaviour
{
    /// <summary>
    /// Distance ahead of the CBicho, along its facing angle, that TestForWater probes. Its integer
    /// part is also the first step of the scan loop there, so 30 gives sample points at 30, 29, ...
    /// 1 units.
    /// </summary>
    [SerializeField] float testDistanceWater = 30f;
    /// <summary>
    /// Distance ahead, along the facing angle at the current z, where TestForLedges looks up the
    /// sector whose height it compares against the current one.
    /// </summary>
    [SerializeField] float testDistanceLedge = 50f;
    /// <summary>
    /// HandleDistractMovement cancels the current action once the distracted CBicho is farther than
    /// this. With 350, a distance of 351 cancels and 350 does not.
    /// </summary>
    [SerializeField] float testDistanceDistraction = 350f;
    public enum MovementState { Idle, Moving, Action, TransitioningCrouch, Driving, Climbing, Swimming, TransitioningWater, ClimbingLedge, Diving, ClimbingIdle }
    /// <summary>
    /// Serialized so it can be watched in the inspector. Several methods read it for early returns:
    /// Update, MoveSwim, TestForWater, TestForLedges and MoveUpDown. Changing a transition here
    /// therefore also changes which probes and orders run.
    /// </summary>
    [SerializeField] MovementState currentState = MovementState.Idle;
    /// <summary>
    /// Selects CORRE over ANDA and the 1.5 times group speed. Update flips it on a LeftStickButton
    /// press while the stick is past 0.2, and clears it when both axes read exactly zero.
    /// </summary>
    private bool runMode = false;
    /// <summary>
    /// Shared field that Update, MoveNormal, MoveSwim, MoveVehicle, MoveUpDown and MoveLift each
    /// reassign before use. HandleMultiSelectMovement and TestForWater do not reassign it, so they
    /// rely on the value Update stored earlier in the same frame.
    /// </summary>
    private CSubInterfaz pSub;
    /// <summary>
    /// Its CanvasGroup alpha drops to 0.3 while the motor's velocity is non-zero and returns to 1.0
    /// when it is zero.
    /// </summary>
    [SerializeField] GameObject stanceIndicator; // Regular stance indicator
    [SerializeField] GameObject crouchIcon;
    [SerializeField] GameObject proneIcon;
    [SerializeField] GameObject standIcon;
    /// <summary>
    /// The two Multi icons replace proneIcon and standIcon when the selected sub-interface is a
    /// CSubInterfazMultiple.
    /// </summary>
    [SerializeField] GameObject proneIconMulti;
    [SerializeField] GameObject standIconMulti;
    /// <summary>
    /// Shown only while currentState is Climbing or ClimbingIdle and no overlay or free camera is
    /// active. Update hides it on every early return.
    /// </summary>
    [SerializeField] GameObject dropIndicator;    
    /// <summary>
    /// Horizontal offsets cycled by follower index in HandleMultiSelectMovement. With four entries,
    /// follower 1 gets -30, 2 gets 30, 3 gets 60 and 4 wraps to -60 on the next row.
    /// </summary>
    [SerializeField] int[] groupSelectXFormationOffsets = new int[] {-60, -30, 30, 60};
    /// <summary>
    /// Row spacing for followers: each full cycle through the X offsets moves the next row this
    /// many units in negative y.
    /// </summary>
    [SerializeField] int groupSelectYFormationDistance = 30;
    /// <summary>
    /// Motor velocity given to the lead and to each ordered follower. With runMode on it becomes 4
    /// × 1.5 = 6.
    /// </summary>
    [SerializeField] float groupSelectSpeed = 4;
    /// <summary>
    /// Stores CJuego.s_mainLoopUpdateCurrent when MoveNormal sends V_DESAPOSTATE. Update does
    /// nothing while that counter is unchanged, so no further movement order follows in the same
    /// main-loop update.
    /// </summary>
    private uint m_debounceGameUpdate;
    /// <summary>
    /// Set when ButtonB is pressed in Climbing or ClimbingIdle. It keeps dropIndicator hidden until
    /// currentState leaves both climbing states, where Update clears it again.
    /// </summary>
    private bool m_bFixDropBug = false;
    /// <summary>
    /// Written by MoveSwim each time the motor accepts orders. It is true in a 2D scenario while
    /// the state is FST_BUCEANDO, and then forces a swim order with a zero stick angle even when
    /// the stick is at rest.
    /// </summary>
    public bool stuckPeak = false;

    void Start()
    {
        // Requires ConsoleInteractionHandler.Instance to exist by the time this Start runs.
        // CharacterChanged then runs whenever the handler raises OnCharacterChange.
        ConsoleInteractionHandler.Instance.OnCharacterChange += CharacterChanged;
    }

    /// <summary>
    /// Resets both copies of the movement state to Idle and stops this component's coroutines.
    /// Otherwise a state such as Climbing or ClimbingIdle left by the previous CBicho would steer
    /// the new one's input routing and indicators.
    /// </summary>
    void CharacterChanged()
    {
        // The new character may be in a different state, so revert back to idle
        currentState = MovementState.Idle;
        ConsoleInteractionHandler.Instance.currentState = MovementState.Idle;
        // Stops any running IsClimbingLedge loop, which would otherwise set currentState to Idle
        // later, in the middle of the new CBicho's movement.
        StopAllCoroutines();
    }

    /// <summary>
    /// Coroutine that captures the selected CBicho once and yields a frame at a time until its z
    /// equals targetHeight exactly, then sets currentState to Idle. If z never matches exactly, it
    /// keeps logging until StopAllCoroutines in CharacterChanged ends it.
    /// </summary>
    System.Collections.IEnumerator IsClimbingLedge(float targetHeight)
    {
        CBicho character = MiscConsolas.Pri_GetBichoSeleccionado();

        while (character.GetPos().z != targetHeight)
        {
            Debug.Log("Climbing");
            yield return null;
        }

        currentState = MovementState.Idle;
    }

    /// <summary>
    /// Handles the climbing states FST_ESCALANDO, FST_TREPANDO and FST_ESCALANDO_GANCHO, and does
    /// nothing while the motor refuses orders. A firm stick push picks an up or down verb from the
    /// stick angle. A stick below that threshold sends V_PAUSA_ESCALADA once, on entering
    /// ClimbingIdle. When neither branch fires, the order keeps whatever verb
    /// RellenaValoresPorDefecto left and is still passed to MandaOrden.
    /// </summary>
    public void MoveUpDown()
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
        {

            // Close climbing menu if they are auto-climbing
            if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
            {
                ConsoleInteractionHandler.Instance.CloseActionOverlay();
            }

            pSub = MiscConsolas.Pri_GetSubInterfazSeleccionado();

            TOrdenUsuario ou = new TOrdenUsuario();
            ou.RellenaValoresPorDefecto();

            // The 0.8 threshold is far stricter than the 0.2 used elsewhere. A stick at (0.5, 0.5)
            // gives no climb verb here and falls through to the pause branch.
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.8f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.8f)
            {
                TAngulo anguloLeftStickActual = new TAngulo();
                float padDistX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                float padDistY = InputManager.GetAxis(InputManager.InputAction.LeftStickY);
                anguloLeftStickActual.SetFromVector(padDistX, padDistY);

                // The stick angle from SetFromVector is tested against the half-turn from
                // c_ZeroAng to c_180_Ang: inside it picks the Subir verb, outside it the Bajar
                // verb.
                if (anguloLeftStickActual.EstaEntreDosAngulos(TAngulo.c_ZeroAng, TAngulo.c_180_Ang))
                {
                    // For a physical state other than the three climbing ones,
                    // Pri_SeleccionaVerboSubir and Pri_SeleccionaVerboBajar return V_NULO.
                    ou.m_Verbo = Pri_SeleccionaVerboSubir();
                }
                else
                {
                    ou.m_Verbo = Pri_SeleccionaVerboBajar();
                }

                currentState = MovementState.Climbing;
            }
            else if (currentState != MovementState.ClimbingIdle)
            {
                // Sent only on the transition into ClimbingIdle, so the pause order is not
                // repeated on every idle frame.
                ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA;
                currentState = MovementState.ClimbingIdle;
            }

            // A null pSub means nothing is sent this frame, while currentState has already been
            // updated above.
            if (pSub != null) pSub.MandaOrden(ou, false);
        }
    }

    /// <summary>
    /// Moves the CBicho across the facade it is on, as dispatched from Update for FST_ENFACHADA. It
    /// first projects a test point 5 units along the stick direction: stick X follows the facade's
    /// normalized base vector and stick Y follows world z. V_TREPA_SEGUN_PAD is sent only if that
    /// point lies in a sector that is not EsProximamenteIntransitable and the facade's
    /// EstaPuntoEnZonaValida accepts it.
    /// </summary>
    public void MoveWall()
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
        {
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.2f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.2f)
            {
                CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

                // Both copies of the state become Climbing before the sub-interface and viewer
                // checks, so they stay Climbing even when no order is sent.
                currentState = MovementState.Climbing;
                ConsoleInteractionHandler.Instance.currentState = MovementState.Climbing;
                pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

                if (pSubInterfaz == null)
                {
                    return;
                }

                CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                if (gestorVentanasVisor != null)
                {
                    CVentanaVisorMundo pVentanaMundo = gestorVentanasVisor.GetVisorMundoSeleccionado();

                    TAngulo anguloLeftStickActual = new TAngulo();
                    float padDistX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                    float padDistY = InputManager.GetAxis(InputManager.InputAction.LeftStickY);
                    anguloLeftStickActual.SetFromVector(padDistX, padDistY);

                    TOrdenUsuario ou = new TOrdenUsuario();
                    ou.RellenaValoresPorDefecto();
                    CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();
                    CFachada pFachadaBicho = pBicho.GetFachadaEnLaQueEsta();
                    TVector3 vecMoveDir = TVector3.Zero;
                    const float testDist = 5.0f;
                    // The base vector is fetched and scaled only for a non-zero X. With X exactly
                    // zero, vecMoveDir stays Zero apart from the z added below.
                    if (padDistX != 0.0f)
                    {
                        pFachadaBicho.CalcVectorBaseNormalizado(ref vecMoveDir);
                        GlobalMembers.ScaleVector(ref vecMoveDir, vecMoveDir, padDistX);
                    }
                    // Stick Y is added straight to z, so pushing up with X at zero makes the probe
                    // point rise along world z rather than follow the facade's base.
                    vecMoveDir.z += padDistY;

                    TVector3 curPos = pBicho.GetPos();
                    TVector3 newPos = curPos;
                    // newPos is the probe point built from curPos and vecMoveDir scaled by
                    // testDist. It is only tested for validity below; the order itself carries an
                    // angle, not this point.
                    GlobalMembers.AddScaledVector(ref newPos, curPos, vecMoveDir, testDist);

                    TSector newPotentialSector = pBicho.GetSector().GetMapa().FindSector3D(newPos);

                    if (pVentanaMundo != null && newPotentialSector != null && !newPotentialSector.EsProximamenteIntransitable() && MiscConsolas.Pri_GetBichoSeleccionado().GetFachadaEnLaQueEsta().EstaPuntoEnZonaValida(newPos))
                    {
                        ou.m_Verbo = global::TOrdenUsuario.Verbo.Val.V_TREPA_SEGUN_PAD;
                        ou.m_Modo = global::TOrdenUsuario.Modo.Val.ANDA;
                        // Unlike MoveNormal and MoveSwim, the raw stick angle goes into the order,
                        // without combining it with the viewer's GetGiro.
                        ou.u.Angulo.Set(anguloLeftStickActual);

                        pSubInterfaz.MandaOrden(ou);
                    }
                }
            }
        }
    }

    public void MoveVehicle()
    {
        // The function returns early while the character is outside the cab or the free camera is
        // active. In that case the vehicle flags are cleared so the vehicle receives no input.
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO || ConsoleCamera.isActive)
        {
            Globals.g_pGestorEventos.consoleVehicleForward = false;
            Globals.g_pGestorEventos.consoleVehicleReverse = false;
            Globals.g_pGestorEventos.consoleVehicleLeft = false;
            Globals.g_pGestorEventos.consoleVehicleRight = false;
            Globals.g_pGestorEventos.consoleVehicleTurbo = false;
            return;
        }

        // Hides the world cursor on each frame the CBicho is inside the cab and the free camera is
        // off.
        Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);

        pSub = MiscConsolas.Pri_GetSubInterfazSeleccionado();
        if (pSub != null && MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
        {
            // Lifts and balloons are handed to MoveLift and MoveBalloon and return before the
            // Driving state is set, so currentState keeps its previous value for them.
            if (MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.ASCENSOR)
            {
                MoveLift();
                return;
            }
            else if (MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo() == CHabitaculo.TType.GLOBO)
            {
                MoveBalloon();
                return;
            }
            else
            {
                currentState = MovementState.Driving;
                ConsoleInteractionHandler.Instance.currentState = MovementState.Driving;
            }

            // Only the driver writes the vehicle flags. For a CBicho in the cab that is not
            // IsDriver, this block writes nothing to them.
            if (MiscConsolas.Pri_GetBichoSeleccionado().IsDriver())
            {
                Globals.g_pGestorEventos.consoleVehicleForward = InputManager.GetButton(InputManager.InputAction.ButtonA);
                Globals.g_pGestorEventos.consoleVehicleReverse = InputManager.GetButton(InputManager.InputAction.ButtonY);
                Globals.g_pGestorEventos.consoleVehicleTurbo = InputManager.GetButton(InputManager.InputAction.ButtonX);
                // Left and right use a 0.5 threshold on stick X, so they cannot both be true. At
                // -0.6 Left is true, and at -0.3 both are false.
                Globals.g_pGestorEventos.consoleVehicleLeft = InputManager.GetAxis(InputManager.InputAction.LeftStickX) < -0.5f;
                Globals.g_pGestorEventos.consoleVehicleRight = InputManager.GetAxis(InputManager.InputAction.LeftStickX) > 0.5f;
            }
        }
        else
        {
            // Cleared when there is no sub-interface or the motor refuses orders, so a held button
            // does not leave the vehicle flags set.
            Globals.g_pGestorEventos.consoleVehicleForward = false;
            Globals.g_pGestorEventos.consoleVehicleReverse = false;
            Globals.g_pGestorEventos.consoleVehicleLeft = false;
            Globals.g_pGestorEventos.consoleVehicleRight = false;
            Globals.g_pGestorEventos.consoleVehicleTurbo = false;
        }
    }

    /// <summary>
    /// Handles FST_BUCEANDO, as dispatched from Update. It first waits out TransitioningWater in
    /// non-2D scenarios; TestForWater ends that wait when the state becomes FST_NADANDO. A
    /// LeftStickButton press with PuedeEmerger surfaces the CBicho through HudOutputToGame.
    /// Otherwise a stick past 0.2, or stuckPeak, sends V_BUCEA_SEGUN_PAD. Its angle combines the
    /// stick angle with the viewer's GetGiro through SetSuma.
    /// </summary>
    private void MoveSwim()
    {
        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
        CVentanaVisorMundo pVentanaMundo = gestorVentanasVisor.GetVisorMundoSeleccionado();

        // In 2D scenarios this wait is skipped, so input keeps flowing while TransitioningWater is
        // set.
        if (currentState == MovementState.TransitioningWater && !Globals.g_pMundo.GetDescEscenario(pVentanaMundo.GetEscenario()).Is2D())
        {
            return;
        }

        pSub = MiscConsolas.Pri_GetSubInterfazSeleccionado();

        // If surfacing... do that!
        if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton) && TablasConsolas.PuedeEmerger(pSub.GetBicho()))
        {
            HudOutputToGame.Instance().Emerge();
            // Setting TransitioningWater makes later frames return at the top of this method until
            // TestForWater sees FST_NADANDO and resets the state to Idle.
            currentState = MovementState.TransitioningWater;
        }
        else if (MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
        {
            // Recomputed on each frame where the motor accepts orders, so stuckPeak falls back to
            // false once the scenario is not 2D or the state leaves FST_BUCEANDO.
            stuckPeak = Globals.g_pMundo.GetDescEscenario(pVentanaMundo.GetEscenario()).Is2D() && MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO;
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.2f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.2f || stuckPeak)
            {
                currentState = MovementState.Swimming;
                ConsoleInteractionHandler.Instance.currentState = MovementState.Swimming;
                // pSub is fetched again from the active sub-interface of the supra interface,
                // replacing the selected one read above before the order is built.
                pSub = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

                if (pSub == null)
                {
                    return;
                }

                if (gestorVentanasVisor != null)
                {
                    TOrdenUsuario ou = new TOrdenUsuario();
                    ou.RellenaValoresPorDefecto();

                    TAngulo anguloVisorActual = new TAngulo();
                    anguloVisorActual.Set(pVentanaMundo.GetGiro());

                    TAngulo anguloPadActual = new TAngulo();
                    float padDistX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                    float padDistY = InputManager.GetAxis(InputManager.InputAction.LeftStickY);
                    // Atan2 takes y first. Stick (0, 1) gives 90°, (-1, 0) gives 180° and (0.7,
                    // -0.7) gives -45°. With stuckPeak set, 0° is used, so the order follows only
                    // the viewer's GetGiro.
                    float pnDist = (stuckPeak) ? 0.0f : Mathf.Atan2(padDistY, padDistX) * Mathf.Rad2Deg;
                    anguloPadActual.SetGrados(pnDist);

                    TAngulo anguloUsuarioActual = new TAngulo();
                    anguloUsuarioActual.SetSuma(anguloPadActual, anguloVisorActual);

                    ou.RellenaValoresPorDefecto();

                    ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_PAD;
                    // Reaching this branch means the emerge check failed. CORRE is therefore used
                    // only on a frame where LeftStickButton goes down but PuedeEmerger refuses;
                    // every other frame sends ANDA.
                    ou.m_Modo = (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton))
                        ? TOrdenUsuario.Modo.Val.CORRE
                        : TOrdenUsuario.Modo.Val.ANDA;

                    ou.u.Angulo.Set(anguloUsuarioActual);
                    pSub.MandaOrden(ou);
                }
            }
        }
    }

    /// <summary>
    /// Drives a CSubInterfazMultiple group. It picks a lead CBicho and moves it to the head of the
    /// selection list, then sends the lead the stick order, or an empty order when the stick is
    /// idle. Each other member at least 50 units from the lead is sent to a formation slot relative
    /// to the lead's position. Update calls it only after confirming that pSub is a
    /// CSubInterfazMultiple, so the cast below relies on that.
    /// </summary>
    private void HandleMultiSelectMovement()
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            return;
        }

        if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton) && currentState == MovementState.Idle)
        {
            // The group stance toggle goes through a virtual key press rather than a
            // TOrdenUsuario, and only from Idle, so a press while moving does nothing here.
            UnityToGame.SendVirtualKeyPress(TJVKey.JVK_AGACHARSE_LEVANTARSE);
        }

        if (pSub.GetType() == typeof(CSubInterfazMultiple))
        {
            // Left without RellenaValoresPorDefecto when the stick is idle, so the lead and
            // followers then get the verb and mode of a freshly constructed TOrdenUsuario.
            TOrdenUsuario ou = new TOrdenUsuario();

            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.2f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.2f)
            {
                currentState = MovementState.Moving;
                ConsoleInteractionHandler.Instance.currentState = MovementState.Moving;
                ou.RellenaValoresPorDefecto();

                TAngulo anguloVisorActual = new TAngulo();
                CVentanaVisorMundo pVentanaMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
                anguloVisorActual.Set(pVentanaMundo.GetGiro());

                TAngulo anguloPadActual = new TAngulo();
                float padDistX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                float padDistY = InputManager.GetAxis(InputManager.InputAction.LeftStickY);
                float pnDist = 0.0f;
                pnDist = Mathf.Atan2(padDistY, padDistX) * Mathf.Rad2Deg;
                anguloPadActual.SetGrados(pnDist);

                TAngulo anguloUsuarioActual = new TAngulo();
                anguloUsuarioActual.SetSuma(anguloPadActual, anguloVisorActual);

                ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD;
                ou.m_Modo = (runMode) ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA;

                ou.u.Angulo.Set(anguloUsuarioActual);
            }
            else if (currentState == MovementState.Moving)
            {
                // Only on the transition out of Moving: the lead's motor gets a zero-speed pad
                // command and Frena once, rather than on every idle frame.
                currentState = MovementState.Idle;
                ConsoleInteractionHandler.Instance.currentState = MovementState.Idle;
                MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().AvanzaControlPad(TAngulo.c_ZeroAng, 0.0f, false);
                MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().Frena();
            }

            CSubInterfazMultiple subInterfazMultipleSeleccionada = (CSubInterfazMultiple)pSub;
            CLinkedListPtr<CBicho> bichosSeleccionados = subInterfazMultipleSeleccionada.GetListaBichosSeleccionados();

            CBicho leadCharacter = null;
            // The handler's current character is preferred as lead whenever it is in the
            // selection. It is moved to the front so the follower loop below sees it first.
            if(bichosSeleccionados.m_list.Contains(ConsoleInteractionHandler.Instance.currentCharacterBicho))
            {
                leadCharacter = ConsoleInteractionHandler.Instance.currentCharacterBicho;
                bichosSeleccionados.Saca(leadCharacter);
                bichosSeleccionados.InsPrimero(leadCharacter);
            }
            else
            {
                // check for a character that's not a kid agent, we prefer the agents.
                for (System.Collections.Generic.LinkedListNode<CBicho> node = bichosSeleccionados.realList.First; node != null; node = node.Next)
                {
                    CBicho alemanGuia = node.Value;
                    // Without the current character, a member whose IdAliado is not ID_CHUSMA is
                    // taken as lead and moved to the front.
                    if (IdAliado.GetIdAliadoPorBicho(alemanGuia) != IdAliado.Val.ID_CHUSMA)
                    {
                        leadCharacter = alemanGuia;
                        bichosSeleccionados.Saca(leadCharacter);
                        bichosSeleccionados.InsPrimero(leadCharacter);
                    }
                }
            }

            // fallback, no agents at all, only kid agent villains, pick either.
            if(leadCharacter == null)
            {
                // Reached only when no member qualified above; the list's first entry then leads.
                leadCharacter = bichosSeleccionados.GetPrimero();    
            }

            subInterfazMultipleSeleccionada.MandaOrdenABichoSeleccionado(ou, leadCharacter);
            // The lead's velocity is overridden each frame with groupSelectSpeed, or 1.5 times it
            // with runMode: 4 or 6 with the defaults.
            leadCharacter.GetMotor().SetVel(((runMode) ? groupSelectSpeed * 1.5f : groupSelectSpeed));

            int index = 0;

            for (System.Collections.Generic.LinkedListNode<CBicho> node = bichosSeleccionados.realList.First; node != null; node = node.Next)
            {
                CBicho alemanQue = node.Value;
                if (alemanQue != leadCharacter)
                {
                    // index counts every non-lead member in list order, including those close
                    // enough to be skipped below. A member's formation slot therefore depends on
                    // its list position, not on how many orders were sent.
                    index++;
                    // Members within 50 units of the lead get no new order this frame, which stops
                    // followers already near the lead from being re-sent every frame.
                    if (GlobalMembers.DistVector(leadCharacter.GetPos(), alemanQue.GetPos()) >= 50.0f)
                    {
                        TOrdenUsuario ordenBicho = new TOrdenUsuario();
                        ordenBicho.m_Modo = ou.m_Modo;

                        if (ou.m_Verbo != TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD)
                        {
                            ordenBicho.m_Verbo = ou.m_Verbo;
                        }
                        else
                        {
                            // A pad-relative advance cannot be shared across the group, so
                            // followers get V_VETE_A_PUNTO to a point. Any other verb is copied as
                            // is.
                            ordenBicho.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                        }

                        // Calculate offsets from the lead bichos position
                        int yOffset = (index / groupSelectXFormationOffsets.Length) * -groupSelectYFormationDistance;
                        int xOffset = groupSelectXFormationOffsets[index % groupSelectXFormationOffsets.Length];

                        TDescriptorPosicion descriptorPosicionDestinoActual = leadCharacter.GetDescPos_INSTANCE();
                        descriptorPosicionDestinoActual.Posicion.x += xOffset;
                        descriptorPosicionDestinoActual.Posicion.y += yOffset;

                        ordenBicho.u.Pos = descriptorPosicionDestinoActual;

                        subInterfazMultipleSeleccionada.MandaOrdenABichoSeleccionado(ordenBicho, alemanQue);
                        alemanQue.GetMotor().SetVel((runMode) ? groupSelectSpeed * 1.5f : groupSelectSpeed);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles walking, crouching and the default physical states once the motor accepts orders and
    /// no posture change is in progress. A LeftStickButton press from Idle either dives a
    /// FST_NADANDO CBicho that PuedeSumergirse or sends V_LEVANTATE or V_AGACHATE. Otherwise a
    /// stick past the 0.1 deadzone sends V_AVANZA_SEGUN_PAD relative to the viewer. A release after
    /// Moving stops the motor and offers V_DEJA_DE_COGER while carrying.
    /// </summary>
    private void MoveNormal()
    {
        pSub = MiscConsolas.Pri_GetSubInterfazSeleccionado();

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes() &&
            !MiscConsolas.Pri_GetBichoSeleccionado().EstaCambiandoPostura())
        {
            CBicho bicho = MiscConsolas.Pri_GetBichoSeleccionado();

            // An ID_WHISKY CBicho outside Misc.WhiskyDentroRangoControl gets no orders at all,
            // including the stance toggle.
            if (IdAliado.GetIdAliadoPorBicho(bicho) == IdAliado.Val.ID_WHISKY && !Misc.WhiskyDentroRangoControl(bicho))
            {
                return;
            }

            // Only allow crouch toggling from the idle state
            if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton) && currentState == MovementState.Idle)
            {
                if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO && TablasConsolas.PuedeSumergirse(bicho))
                {
                    HudOutputToGame.Instance().Dive();
                }
                else
                {
                    TOrdenUsuario ou = new TOrdenUsuario();
                    ou.RellenaValoresPorDefecto();
                    // A toggle: FST_AGACHADO gets V_LEVANTATE and every other state gets
                    // V_AGACHATE.
                    ou.m_Verbo = (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO) ? TOrdenUsuario.Verbo.Val.V_LEVANTATE : TOrdenUsuario.Verbo.Val.V_AGACHATE;
                    pSub.MandaOrden(ou);
                }
            }
            else if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.1f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.1f)
            {
                if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO)
                {
                    Debug.Log("Skip movement... cable!!!");
                    return;
                }

                // If character is apostado then downgrade their apostado state
                if (bicho.EstaApostado() && IdAliado.GetIdAliadoPorBicho(bicho) != IdAliado.Val.ID_CHUSMA)
                {
                    TOrdenUsuario ou = new TOrdenUsuario();
                    ou.RellenaValoresPorDefecto();
                    ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESAPOSTATE;
                    pSub.MandaOrden(ou);
                    m_debounceGameUpdate = CJuego.s_mainLoopUpdateCurrent;
                    return;
                }

                // When the current selection is ELEM_DETECTOR, the move order is sent with
                // MandaOrden's second argument false instead of true.
                bool weShouldPrioritize = ConsoleInteractionHandler.Instance.currentSelection.currentSelection != null && ConsoleInteractionHandler.Instance.currentSelection.currentSelection.m_itemInterfazID == IdElem.Val.ELEM_DETECTOR;
                currentState = MovementState.Moving;
                if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
                {
                    ConsoleInteractionHandler.Instance.CloseActionOverlay();
                    // For FST_PASANDO_CABLE the state is Climbing, not Moving. That keeps
                    // dropIndicator hidden during cable travel and enables the climbing branch in
                    // Update.
                    currentState = MovementState.Climbing;
                }
                ConsoleInteractionHandler.Instance.currentState = currentState;

                CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                if (gestorVentanasVisor != null)
                {
                    CVentanaVisorMundo pVentanaMundo = gestorVentanasVisor.GetVisorMundoSeleccionado();

                    TOrdenUsuario ou = new TOrdenUsuario();
                    ou.RellenaValoresPorDefecto();
                    TAngulo anguloVisorActual = new TAngulo();
                    anguloVisorActual.Set(pVentanaMundo.GetGiro());
                    TAngulo anguloPadActual = new TAngulo();

                    float padDistX = InputManager.GetAxis(InputManager.InputAction.LeftStickX);
                    float padDistY = InputManager.GetAxis(InputManager.InputAction.LeftStickY);

                    float pnDist = 0.0f;

                    pnDist = Mathf.Atan2(padDistY, padDistX) * Mathf.Rad2Deg;

                    anguloPadActual.SetGrados(pnDist);

                    TAngulo anguloUsuarioActual = new TAngulo();
                    anguloUsuarioActual.SetSuma(anguloPadActual, anguloVisorActual);

                    if (pVentanaMundo != null)
                    {
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD;
                        ou.m_Modo = (runMode) ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA; ;

                        ou.u.Angulo.Set(anguloUsuarioActual);
                        // The angle comes from the same Atan2 plus GetGiro combination as in
                        // MoveSwim. Stick (1, 0) gives a pad angle of 0°, which leaves only the
                        // viewer rotation.
                        pSub.MandaOrden(ou, !weShouldPrioritize);

                        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
                        {
                            // Close the action menu while carrying something
                            ConsoleInteractionHandler.Instance.CloseActionOverlay();
                        }

                    }
                }
            }
            else
            {
                if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
                {
                    // Setting ClimbingIdle before the Moving check skips the stop-and-brake block
                    // below for a cable. Only this field changes, not the handler's copy.
                    currentState = MovementState.ClimbingIdle;
                }

                if (currentState == MovementState.Moving)
                {
                    currentState = MovementState.Idle;
                    ConsoleInteractionHandler.Instance.currentState = MovementState.Idle;
                    // Runs once on the frame the stick is released after moving, so the brake and
                    // the drop offer are not repeated while idle.
                    MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().AvanzaControlPad(TAngulo.c_ZeroAng, 0.0f, false);
                    MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().Frena();

                    // Offer to drop what is being carried
                    if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
                    {
                        TOrdenUsuario ou = new TOrdenUsuario();
                        ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER;
                        ConsoleInteractionHandler.Instance.OpenActionOverlay(LocalizationManager.GetTranslation("ContextStrings/V_DEJA_DE_COGER"), ou);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks testDistanceLedge units ahead along the facing angle and compares the sector heights
    /// at the current position and at that point. A rise of 40–50 offers a climb-up V_VETE_A_PUNTO.
    /// A drop of 40–50, or 40–70 for ID_COMANDO, offers a climb-down. Both offers require that the
    /// movement manager is not STE_EJECUTANDO. Example: a height of 100 here and 145 ahead gives 45
    /// and a climb-up offer; 160 ahead gives 60 and no offer.
    /// </summary>
    private void TestForLedges()
    {
        if (currentState == MovementState.ClimbingLedge || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
        {
            return;
        }

        float minDiffLedge = 40.0f;
        float maxDiffLedge = 50.0f;

        float minDiffLedgeAntiFall = 40.0f;
        float maxDiffLedgeAntiFall = 70.0f;

        CBicho bicho = MiscConsolas.Pri_GetBichoSeleccionado();

        // Skipped during water transitions, climbing and diving. Offering a ledge order then would
        // compete with the order already driving the CBicho.
        if (currentState == MovementState.TransitioningWater || currentState == MovementState.Climbing || currentState == MovementState.ClimbingLedge || currentState == MovementState.Diving)
        {
            return;
        }

        TVector3 beginPos = bicho.GetPos();
        TVector3 endDir = new TVector3(Mathf.Cos(bicho.GetAngulo().GetRadianes()), Mathf.Sin(bicho.GetAngulo().GetRadianes()), 0.0f);
        TVector3 endPos = new TVector3(beginPos.x + endDir.x * testDistanceLedge, beginPos.y + endDir.y * testDistanceLedge, beginPos.z);

        TSector currentSector = bicho.GetSector();
        TSector directSector = currentSector.GetMapa().FindSectorDirec(bicho.GetPos(), endPos, currentSector);

        // Only walkable and transitable target sectors count, so drops into sectors failing either
        // check are not offered.
        if (currentSector == null || directSector == null || !directSector.EsTerrenoCaminable() || !directSector.EsTransitable())
        {
            return;
        }

        // Equal heights fall through both branches and offer nothing.
        if (currentSector.GetAltura(bicho.GetPos()) < directSector.GetAltura(endPos))
        {
            float ledgeSize = directSector.GetAltura(endPos) - currentSector.GetAltura(bicho.GetPos());

            TDescriptorPosicion descPos = new TDescriptorPosicion();
            descPos.pSector = directSector;
            descPos.Posicion = endPos;

            if (ledgeSize >= minDiffLedge && ledgeSize <= maxDiffLedge && ((CComporUsuario)bicho.GetCompor()).GetGestorMovimiento().GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                TOrdenUsuario ordenMovimientoUsuario = new TOrdenUsuario();

                ordenMovimientoUsuario.RellenaValoresPorDefecto();
                ordenMovimientoUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                ordenMovimientoUsuario.u.Pos = descPos;
                ordenMovimientoUsuario.u.Angulo = bicho.GetAngulo();
                ordenMovimientoUsuario.m_Modo = TOrdenUsuario.Modo.Val.ANDA;

                ConsoleInteractionHandler.Instance.OpenActionOverlay(LocalizationManager.GetTranslation("Additionals/ADD_CONTEXT_CLIMB_LEDGE_UP"), ordenMovimientoUsuario);
                return;
            }
        }
        else if (currentSector.GetAltura(bicho.GetPos()) > directSector.GetAltura(endPos))
        {
            float ledgeSize = currentSector.GetAltura(bicho.GetPos()) - directSector.GetAltura(endPos);

            TDescriptorPosicion descPos = new TDescriptorPosicion();
            descPos.pSector = directSector;
            descPos.Posicion = endPos;

            // Example: a height of 200 here and 140 ahead gives a drop of 60. That is outside
            // 40–50 but inside 40–70, so only ID_COMANDO gets the climb-down offer.
            if (((ledgeSize >= minDiffLedge && ledgeSize <= maxDiffLedge) && IdAliado.GetIdAliadoPorBicho(bicho) != IdAliado.Val.ID_COMANDO) || ((ledgeSize >= minDiffLedgeAntiFall && ledgeSize <= maxDiffLedgeAntiFall) && IdAliado.GetIdAliadoPorBicho(bicho) == IdAliado.Val.ID_COMANDO))
            {
                if (((CComporUsuario)bicho.GetCompor()).GetGestorMovimiento().GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
                {
                    TOrdenUsuario ordenMovimientoUsuario = new TOrdenUsuario();

                    ordenMovimientoUsuario.RellenaValoresPorDefecto();
                    ordenMovimientoUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
                    ordenMovimientoUsuario.u.Pos = descPos;
                    ordenMovimientoUsuario.u.Angulo = bicho.GetAngulo();
                    ordenMovimientoUsuario.m_Modo = TOrdenUsuario.Modo.Val.ANDA;

                    ConsoleInteractionHandler.Instance.OpenActionOverlay(LocalizationManager.GetTranslation("Additionals/ADD_CONTEXT_CLIMB_LEDGE_DOWN"), ordenMovimientoUsuario);
                }
            }
        }
    }

    /// <summary>
    /// Two probes along the facing angle. While FST_NADANDO, if no swim-valid sector lies
    /// testDistanceWater ahead, it takes the point under the cursor 5 units ahead and sends
    /// V_SAL_DEL_AGUA_EN_PUNTO there when that point is in another sector at a similar height. On
    /// every twentieth frame, while walking or carrying, it scans back from testDistanceWater for
    /// the farthest swim-valid point and offers V_TIRA_MUERTO_A_POS or V_NADA_A_PUNTO into deep
    /// water. It uses the pSub that Update stored this frame.
    /// </summary>
    private void TestForWater()
    {
        if (currentState == MovementState.Diving)
        {
            return;
        }

        CBicho bicho = MiscConsolas.Pri_GetBichoSeleccionado();

        if (currentState == MovementState.Climbing)
        {
            return;
        }

        TVector3 beginPos = bicho.GetPos();
        TVector3 endDir = new TVector3(Mathf.Cos(bicho.GetAngulo().GetRadianes()), Mathf.Sin(bicho.GetAngulo().GetRadianes()), 0.0f);
        TVector3 endPos = new TVector3(beginPos.x + endDir.x * 5, beginPos.y + endDir.y * 5, beginPos.z);
        TVector3 checkPos = new TVector3(beginPos.x + endDir.x * testDistanceWater, beginPos.y + endDir.y * testDistanceWater, beginPos.z);

        if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
        {
            // Ends the wait that MoveSwim started when surfacing, once the physical state shows
            // the CBicho is back at the surface.
            if (currentState == MovementState.TransitioningWater)
            {
                currentState = MovementState.Idle;
            }

            if (bicho.GetMotor().ModoNadarValido(ref checkPos, bicho.m_nEscenario) == null)
            {
                TDescriptorPosicion dp = new TDescriptorPosicion();
                // The console cursor is moved onto the point 5 units ahead. The viewer then
                // resolves that point into a world position and sector from m_LastPosCursorX and
                // m_LastPosCursorY.
                ConsoleInteractionHandler.Instance.GetConsoleCursor().PositionCursor(UnityToGame.GetUnityPos(endPos));
                TDescPosicionCursor posciCursor = new TDescPosicionCursor();
                CVentanaVisorMundo pVentanaMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();

                pVentanaMundo.CalculaDescripcionPosicionCursorVisor(posciCursor, pVentanaMundo.m_LastPosCursorX, pVentanaMundo.m_LastPosCursorY);

                dp.Posicion = posciCursor.PosMundo;
                dp.pSector = posciCursor.pSector;


                // Staying in the current sector means there is no shore ahead yet, so nothing is
                // sent.
                if (bicho.GetSector().GetIdentificador() == dp.pSector.GetIdentificador())
                {
                    return;
                }

                float currHeight = bicho.GetSector().GetAltura(bicho.GetPos());
                float newHeight = dp.pSector.GetAltura(dp.Posicion);
                // Only shores within 10 height units qualify: a height of 50 in the water and 58
                // on land sends the exit order, and 65 on land does not.
                if(Mathf.Abs(currHeight - newHeight) > 10.0f)
                {
                    return;
                }

                TOrdenUsuario ou = new TOrdenUsuario();
                // The current action is cancelled before the exit order is sent.
                ConsoleInteractionHandler.Instance.CancelAction(bicho);

                ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
                ou.u.Pos = dp;

                pSub.MandaOrden(ou);
            }
        }


        // Update calls this only on frames divisible by 5, so this block runs on frames divisible
        // by 20.
        if (Time.frameCount % 20 == 0)
        {
            if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO || bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
            {
                TSector chosenSector = null;
                // Find a adjacent sector point tha is sector..
                for (int i = (int)testDistanceWater; i > 0; i--)
                {
                    TVector3 checkPosPartial = new TVector3(beginPos.x + endDir.x * i, beginPos.y + endDir.y * i, beginPos.z);
                    chosenSector = bicho.GetMotor().ModoNadarValido(ref checkPosPartial, bicho.m_nEscenario);

                    if (chosenSector != null)
                    {
                        checkPos = checkPosPartial;
                        break;
                    }
                }

                if (chosenSector != null)
                {
                    // Shallow water found by the scan is ignored; only TT_TERRENOAGUAPROFUNDA
                    // leads to an offer.
                    if(chosenSector.GetTipoTerreno() != (int) TipoTerreno.TT_TERRENOAGUAPROFUNDA)
                    {
                        return;
                    }

                    TDescriptorPosicion descPos = new TDescriptorPosicion();
                    descPos.pSector = chosenSector;
                    // The target keeps the scanned x and y but takes its z from the chosen
                    // sector's centroid.
                    descPos.Posicion = new TVector3(checkPos.x, checkPos.y, chosenSector.GetCentroide().z);

                    if (bicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
                    {
                        // Carrying a CBicho that is EstaMuerto or EstaAmordazado offers
                        // V_TIRA_MUERTO_A_POS instead. A carried CBicho that is neither falls
                        // through to the V_NADA_A_PUNTO offer below.
                        if (bicho.GetInfoAliado().pAlemanAlQueTransporto.EstaMuerto() || bicho.GetInfoAliado().pAlemanAlQueTransporto.EstaAmordazado())
                        {
                            if (((CComporUsuario)bicho.GetCompor()).GetGestorMovimiento().GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
                            {
                                TOrdenUsuario ordenMovimientoUsuario = new TOrdenUsuario();

                                ordenMovimientoUsuario.u.Pos.Posicion = descPos.Posicion;
                                ordenMovimientoUsuario.u.Angulo = bicho.GetAngulo();
                                ordenMovimientoUsuario.u.Pos.pSector = descPos.pSector;
                                ordenMovimientoUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS;

                                ConsoleInteractionHandler.Instance.OpenActionOverlay(LocalizationManager.GetTranslation("Additionals/ADD_CONTEXT_WATER_BODY"), ordenMovimientoUsuario);
                                return;
                            }
                        }
                    }


                    float currHeight = bicho.GetSector().GetAltura(bicho.GetPos());
                    float newHeight = chosenSector.GetAltura(checkPos);
                    // Example: a height of 120 here and 20 at the water gives 100, which is
                    // offered; 130 gives 110, which is not.
                    if (Mathf.Abs(currHeight - newHeight) > 101.0f || !bicho.GetMotor().MotorAceptaOrdenes())
                    {
                        return;
                    }

                    if (((CComporUsuario)bicho.GetCompor()).GetGestorMovimiento().GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
                    {
                        TOrdenUsuario ordenMovimientoUsuario = new TOrdenUsuario();

                        ordenMovimientoUsuario.u.Pos = descPos;
                        ordenMovimientoUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
                        ordenMovimientoUsuario.u.Angulo = bicho.GetAngulo();

                        ConsoleInteractionHandler.Instance.OpenActionOverlay(LocalizationManager.GetTranslation("Additionals/ADD_CONTEXT_DIVE"), ordenMovimientoUsuario);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called from MoveVehicle for an ASCENSOR. ButtonA gives V_BAJA_ASCENSOR and ButtonY gives
    /// V_SUBE_ASCENSOR, with ButtonA winning when both are held. GetButton is true while held, so
    /// the order is sent on each such frame.
    /// </summary>
    private void MoveLift()
    {
        pSub = MiscConsolas.Pri_GetSubInterfazSeleccionado();

        TOrdenUsuario ou = new TOrdenUsuario();
        ou.RellenaValoresPorDefecto();
        if (InputManager.GetButton(InputManager.InputAction.ButtonA))
        {
            ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR;
        }
        else if (InputManager.GetButton(InputManager.InputAction.ButtonY))
        {
            ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR;
        }

        // With neither button held, the verb stays at its default and nothing is sent when that
        // default is V_NULO.
        if (ou.m_Verbo != global::TOrdenUsuario.Verbo.Val.V_NULO)
        {
            pSub.MandaOrden(ou);
        }
    }

    /// <summary>
    /// Called from MoveVehicle for a GLOBO. Each frame the stick is past 0.2, it offsets the
    /// balloon's position by the stick axes times 50, or 75 with ButtonX, and rotates that offset
    /// to match the active camera view. It then sends V_CONDUCE_A_PUNTO to the new point in the
    /// sector found by FindSectorDirec.
    /// </summary>
    private void MoveBalloon()
    {
        CBicho bichoGlobo = MiscConsolas.Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta();
        if (bichoGlobo != null && bichoGlobo.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO && bichoGlobo.GetMotor().MotorAceptaOrdenes())
        {
            if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.2f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.2f)
            {
                TVector3 posNextGlobo = bichoGlobo.GetPos();

                float moveSpeed = 50.0f;
                if (InputManager.GetButton(InputManager.InputAction.ButtonX))
                {
                    moveSpeed *= 1.5f;
                }

                float globoMoveX = InputManager.GetAxis(InputManager.InputAction.LeftStickX) * moveSpeed;
                float globoMoveY = InputManager.GetAxis(InputManager.InputAction.LeftStickY) * moveSpeed;

                // Check if camera is rotated, then offset the directions for the globe (we have 4 camera orientations so we should be able to cover all of them so to speak)
                switch (MapManager.Instance().GetActiveViewIndex())
                {
                    // Bird's Eye View (Top-Down)
                    case (int)CameraViewController.ViewType.BIRD_EYE:
                        float tempX = globoMoveX;
                        globoMoveX = globoMoveY * -1.0f;
                        globoMoveY = tempX;
                        break;
                    // Upside Down view
                    case (int)CameraViewController.ViewType.INVERTED:
                        globoMoveX = globoMoveX * -1.0f;
                        globoMoveY = globoMoveY * -1.0f;
                        break;
                    // Left Side View
                    case (int)CameraViewController.ViewType.LEFT_SIDE:
                        float tempY = globoMoveX;
                        globoMoveX = globoMoveY;
                        globoMoveY = tempY * -1.0f;
                        break;
                    // Normal View
                    case (int)CameraViewController.ViewType.STANDARD:
                    default:
                        break;
                }

                // Apply calculated offset
                posNextGlobo.x += globoMoveX;
                posNextGlobo.y += globoMoveY;

                TSector pSectorOrigen = bichoGlobo.GetSector();
                TSector directSector = pSectorOrigen.GetMapa().FindSectorDirec(bichoGlobo.GetPos(), posNextGlobo, pSectorOrigen);

                TDescriptorPosicion newPos = new TDescriptorPosicion();
                newPos.pSector = directSector;
                newPos.Posicion = posNextGlobo;

                TOrdenUsuario ou = new TOrdenUsuario();
                ou.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO;
                ou.u.Pos = newPos;
                MiscConsolas.Pri_GetSubInterfazSeleccionado().MandaOrden(ou);
            }
        }
    }

    /// <summary>
    /// Sets the stanceIndicator alpha from the motor's velocity, then shows it only for
    /// FST_AGACHADO, FST_ANDANDO or FST_TUMBADO, and only while no sub mode or action mode is
    /// active. FST_AGACHADO shows standIcon, or standIconMulti in a CSubInterfazMultiple.
    /// FST_ANDANDO shows proneIcon, or proneIconMulti. FST_TUMBADO shows the indicator but leaves
    /// the icons as they were.
    /// </summary>
    private void UpdateStanceIndicator()
    {
        if (MiscConsolas.Pri_GetBichoSeleccionado() == null)
        {
            return;
        }

        // The alpha is written before the visibility checks, so it is updated even while the
        // indicator is hidden.
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().GetVel() != 0)
        {
            stanceIndicator.GetComponent<CanvasGroup>().alpha = 0.3f;
        }
        else
        {
            stanceIndicator.GetComponent<CanvasGroup>().alpha = 1.0f;
        }

        if (ConsoleInteractionHandler.Instance.isSubModeActive() || ConsoleInteractionHandler.Instance.actionMode)
        {
            // Each SetActive is guarded by activeSelf, so the GameObject state is only touched
            // when it actually changes.
            if (stanceIndicator.activeSelf)
            {
                stanceIndicator.SetActive(false);
            }
            return;
        }

        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO)
        {
            if (!stanceIndicator.activeSelf)
            {
                stanceIndicator.SetActive(true);
            }

            bool inMultipleSubInterface = MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazMultiple);

            if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO)
            {
                if (!inMultipleSubInterface)
                {
                    if (proneIcon.activeSelf)
                    {
                        proneIcon.SetActive(false);
                    }
                    if (!standIcon.activeSelf)
                    {
                        standIcon.SetActive(true);
                    }
                    if (standIconMulti.activeSelf)
                    {
                        standIconMulti.SetActive(false);
                    }
                    if (proneIconMulti.activeSelf)
                    {
                        proneIconMulti.SetActive(false);
                    }
                }
                else
                {
                    if (proneIcon.activeSelf)
                    {
                        proneIcon.SetActive(false);
                    }
                    if (standIcon.activeSelf)
                    {
                        standIcon.SetActive(false);
                    }
                    if (!standIconMulti.activeSelf)
                    {
                        standIconMulti.SetActive(true);
                    }
                    if (proneIconMulti.activeSelf)
                    {
                        proneIconMulti.SetActive(false);
                    }
                }
            }

            if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO)
            {
                if (!proneIcon.activeSelf)
                {
                    proneIcon.SetActive(true);
                }
                if (standIcon.activeSelf)
                {
                    standIcon.SetActive(false);
                }
                if (standIconMulti.activeSelf)
                {
                    standIconMulti.SetActive(false);
                }
                if (proneIconMulti.activeSelf)
                {
                    proneIconMulti.SetActive(false);
                }

                // In a group, the single icons set just above are switched back off and
                // proneIconMulti alone stays on.
                if (inMultipleSubInterface)
                {
                    if (proneIcon.activeSelf)
                    {
                        proneIcon.SetActive(false);
                    }
                    if (standIcon.activeSelf)
                    {
                        standIcon.SetActive(false);
                    }
                    if (standIconMulti.activeSelf)
                    {
                        standIconMulti.SetActive(false);
                    }
                    if (!proneIconMulti.activeSelf)
                    {
                        proneIconMulti.SetActive(true);
                    }
                }
            }
        }
        else
        {
            if (stanceIndicator.activeSelf)
            {
                stanceIndicator.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Order matters here. The stance icons are refreshed first. Then come the early returns: not
    /// in MODO_JUEGO or no selection, action mode outside a vehicle, viewcone, parachute,
    /// multi-select and peeking, each of which hides dropIndicator. The debounce check follows,
    /// then the run toggle, then the periodic water and ledge probes, then dropIndicator. Only
    /// after that is one handler chosen from the physical state.
    /// </summary>
    private void Update()
    {
        UpdateStanceIndicator();

        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO || MiscConsolas.Pri_GetBichoSeleccionado() == null)
        {
            if (dropIndicator.activeSelf)
            {
                dropIndicator.SetActive(false);
            }
            return;
        }

        if(ConsoleInteractionHandler.Instance.actionMode && MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENHABITACULO) // Allow movement while driving vehicles ofc
        {
            if (dropIndicator.activeSelf)
            {
                dropIndicator.SetActive(false);
            }
            return;
        }

        if (ConsoleInteractionHandler.Instance.viewconeMode || ConsoleInteractionHandler.Instance.parachuteMode)
        {
            if(dropIndicator.activeSelf)
            {
                dropIndicator.SetActive(false);
            }
            return;
        }

        if(ConsoleInteractionHandler.Instance.multiSelect.isActive)
        {
            if(dropIndicator.activeSelf)
            {
                dropIndicator.SetActive(false);
            }
            return;
        }

        if (ConsoleInteractionHandler.Instance.consolePeekingMode.isActive)
        {
            if (dropIndicator.activeSelf)
            {
                dropIndicator.SetActive(false);
            }
            return;
        }

        // Holds off all movement until the game's main loop advances past the update stored by
        // MoveNormal's V_DESAPOSTATE.
        if (m_debounceGameUpdate == CJuego.s_mainLoopUpdateCurrent)
        {
            return;
        }

        pSub = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        // Fix the climbing movement (which is basically the same as climbing 'idle' in all logic terms yet we still need to handle this respectively here)
        if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO && currentState == MovementState.Idle)
        {
            // An FST_ESCALANDO CBicho that is still Idle is treated as Climbing. The dropIndicator
            // logic below, which runs only for Climbing or ClimbingIdle, then applies from the
            // first frame.
            currentState = MovementState.Climbing;
        }

        if (pSub == null)
        {
            return;
        }

        if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) > 0.2f || Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) > 0.2f)
        {
            if (InputManager.GetButtonDown(InputManager.InputAction.LeftStickButton))
            {
                if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO)
                {
                    Debug.Log("Skip movement... cable!!!");
                    return;
                }
                else
                {
                    // Needs the stick past 0.2 on the same frame as the button press. A press with
                    // the stick at rest does not flip runMode here.
                    runMode = !runMode;
                }
            }
        }

        // The exact-zero test means a stick resting at 0.05 keeps runMode on.
        if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) == 0.0f && InputManager.GetAxis(InputManager.InputAction.LeftStickY) == 0.0f)
        {
            if (runMode)
            {
                runMode = false;
            }
        }

        if (Globals.g_pJuego != null)
        {
            if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO || MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
            {
                // Every fifth frame, water is probed before ledges. A water transition started by
                // TestForWater makes TestForLedges return early on later frames.
                if (Time.frameCount % 5 == 0)
                {
                    TestForWater();
                    TestForLedges();
                }
            }

            if (currentState == MovementState.Climbing || currentState == MovementState.ClimbingIdle)
            {
                // Pressing ButtonB while climbing hides the indicator and sets m_bFixDropBug,
                // which keeps it hidden until the state leaves the climbing pair.
                if (InputManager.GetButtonDown(InputManager.InputAction.ButtonB))
                {
                    m_bFixDropBug = true;
                    if(dropIndicator.activeSelf)
                    {
                        dropIndicator.SetActive(false);
                    }
                }
                else if (!ConsoleInteractionHandler.Instance.isOverlayActive() && !ConsoleCamera.isActive) // Don't allow drop peeking or camera mode
                {                    
                    bool weShouldShowDropIndicator = true;
                    if (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
                    {
                        // For a cable, the indicator needs PodriaSoltarCable and the ClimbingIdle
                        // state; it stays hidden while moving along the cable.
                        if (!MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().PodriaSoltarCable() || currentState == MovementState.Climbing)
                        {
                            weShouldShowDropIndicator = false;
                        }
                    }

                    if(m_bFixDropBug)
                    {
                        weShouldShowDropIndicator = false;
                    }

                    if (weShouldShowDropIndicator && !dropIndicator.activeSelf)
                    {
                        dropIndicator.SetActive(true);
                    }
                }
                else
                {
                    if(dropIndicator.activeSelf)
                    {
                        dropIndicator.SetActive(false);
                    }
                }

            }
            else
            {
                m_bFixDropBug = false;
                if (dropIndicator.activeSelf)
                {
                    dropIndicator.SetActive(false);
                }
            }

            // Nothing is dispatched during an action, a posture change or a ledge climb, but the
            // probes and indicators above still ran this frame.
            if (currentState == MovementState.Action || MiscConsolas.Pri_GetBichoSeleccionado().EstaCambiandoPostura() || currentState == MovementState.ClimbingLedge)
            {
                return;
            }

            // BichoPuedeDesplazarse gates all handlers below, including the group handler.
            if (MiscConsolas.BichoPuedeDesplazarse(MiscConsolas.Pri_GetBichoSeleccionado()))
            {
                if (pSub.GetType() == typeof(CSubInterfazMultiple))
                {
                    HandleMultiSelectMovement();
                    return;
                }

                CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();
                TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
                if (pInfoAliado != null)
                {
                    if (pInfoAliado.pTransferPorElQueCotilleo != null)
                    {
                        //if we are peeking... no input detection
                        if (Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(pBicho)) != null && Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(pBicho)).MirarConCamaraSubjetiva())
                        {
                            return;
                        }
                    }
                    if (pInfoAliado.pBichoDistraido != null)
                    {
                        // Checks the distance to the distracted CBicho but does not return, so
                        // movement handling continues on the same frame.
                        HandleDistractMovement(pBicho, pInfoAliado.pBichoDistraido);
                    }
                }

                switch (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico())
                {
                    // Entering, leaving or standing outside the cab sends no orders. The vehicle
                    // flags therefore keep whatever MoveVehicle last wrote.
                    case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                    case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
                    case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                        {
                            break;
                        }
                    case CBicho.TEstadoFisico.FST_BUCEANDO:
                        {
                            MoveSwim();
                            break;
                        }
                    case CBicho.TEstadoFisico.FST_ENHABITACULO:
                        {
                            MoveVehicle();
                            break;
                        }
                    case CBicho.TEstadoFisico.FST_ENFACHADA:
                        {
                            MoveWall();
                            break;
                        }
                    case CBicho.TEstadoFisico.FST_ESCALANDO:
                    case CBicho.TEstadoFisico.FST_TREPANDO:
                    case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                        {
                            MoveUpDown();
                            break;
                        }
                    // FST_NADANDO is not listed, so surface swimming goes through MoveNormal. Only
                    // FST_BUCEANDO uses MoveSwim.
                    default:
                        {
                            MoveNormal();
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Maps the selected CBicho's climbing state to its upward verb: FST_TREPANDO, FST_ESCALANDO
    /// and FST_ESCALANDO_GANCHO each get their own verb, and any other state returns V_NULO.
    /// MoveUpDown calls it for stick angles inside the c_ZeroAng to c_180_Ang half.
    /// </summary>
    public TOrdenUsuario.Verbo.Val Pri_SeleccionaVerboSubir()
    {
        TOrdenUsuario.Verbo.Val verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        switch (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_TREPANDO:
                verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE_CON_PAD;
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO:
                verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD;
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                verbo = TOrdenUsuario.Verbo.Val.V_SUBE_GARFIO;
                break;
        }

        return verbo;
    }

    /// <summary>
    /// The downward counterpart of Pri_SeleccionaVerboSubir, with the same three states mapped to
    /// downward verbs and V_NULO for any other. MoveUpDown uses it for stick angles outside that
    /// half.
    /// </summary>
    public TOrdenUsuario.Verbo.Val Pri_SeleccionaVerboBajar()
    {
        TOrdenUsuario.Verbo.Val verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        switch (MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_TREPANDO:
                verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE_CON_PAD;
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO:
                verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD;
                break;
            case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                verbo = TOrdenUsuario.Verbo.Val.V_BAJA_GARFIO;
                break;
        }

        return verbo;
    }

    /// <summary>
    /// True when the selected CBicho's GetEstadoFisico is one of the twelve listed states. Each
    /// comparison calls Pri_GetBichoSeleccionado again, so a non-null selection is required.
    /// </summary>
    private bool UseNormalMovement()
    {
        return MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ARRODILLADO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_PARAPETADO_ALTO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_VENTANA_ABAJO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO ||
               MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO;
    }

    /// <summary>
    /// Called from Update each frame that pBichoDistraido is set. The action is cancelled only when
    /// the distance is strictly greater than testDistanceDistraction; otherwise nothing happens.
    /// </summary>
    private void HandleDistractMovement(CBicho character, CBicho distractedBicho)
    {
        if (GlobalMembers.DistVector(character.GetPos(), distractedBicho.GetPos()) > testDistanceDistraction)
        {
            ConsoleInteractionHandler.Instance.CancelAction(character);
        }
    }
}
