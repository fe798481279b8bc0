/*
 * Gamepad camera control for game mode. Each frame in MODO_JUEGO it makes the world view follow
 * the selected character or not, according to the static cameraToFollow flag, updates the follow
 * indicators, and pans with the right stick. Holding only the right bumper for timeToActivate
 * seconds fills a radial and then opens the camera controls panel. While the panel is open, the
 * D-pad rotates or steps the view, the right-stick button toggles following, and A/B set flash
 * flags. Releasing the bumper or calling CloseCameraControls restores the HUD and clears those
 * flags; several statics here are shared with other classes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleCamera : MonoBehaviour {

    public static ConsoleCamera Instance = null;
    /// <summary>
    /// Reads and writes the static isActive, so the open state of the camera panel is shared by
    /// every instance and visible to other classes.
    /// </summary>
    public bool switchActive {
        get {
            return isActive;
        }
        private set {
            isActive = value;
        }
    }
    public static bool cameraToFollow = true;
    public static bool allowScroll = true;

    private float coolDown = 0.5f;
    public float timeToActivate = 0.25f;

    private CGestorVentanasVisor pGVV;
    private CVentanaVisorMundo pVVM;
    private float currentZoom;
    private bool coolDownActive;

    private float currentTimeToActivate = 0f;


    public GameObject controls;

    [SerializeField]
    private Image holdRadial;

    public GameObject followIndicatorON;
    public GameObject followIndicatorOFF;

    public static bool isPeekingWater = false;

    public static bool isActive = false;

    public static bool lastCameraLockState = true;

    /// <summary>
    /// Saves only one previous value: a second override before a restore overwrites the saved
    /// state.
    /// </summary>
    public static void OverrideCameraLock( bool aState)
    {
        lastCameraLockState = cameraToFollow;
        cameraToFollow = aState;
    }

    public static void ReturnCameraLockToPreviousState()
    {
        cameraToFollow = lastCameraLockState;
    }

    void Awake()
    {
       // The first instance to wake keeps the static reference; later ones do not replace it.
       if(Instance == null) {
            Instance = this;
        }
    }

    void Start()
    {
        // The hold countdown starts full and is refilled on every bumper release.
        currentTimeToActivate = timeToActivate;
    }

    void SwitchView() {

        // The viewer manager and the selected world viewer are fetched on first use and then
        // cached, so a later change of the selected viewer is not picked up here.
        if(pGVV == null)
        {
            pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
        }

        if(pVVM == null)
        {
            pVVM = pGVV.GetVisorMundoSeleccionado();
        }

        // In 2D scenes the D-pad sends single camera left/right key presses, and only for purely
        // horizontal input; each press then blocks further presses for 0.5 s.
        if (pVVM.GetDescEscenario().Is2D()) {
            if(!coolDownActive) {
                if (InputManager.GetAxis(InputManager.InputAction.DPadHorizontal) >= InputManager.AxisDeadZoneUp 
                    && InputManager.GetAxis(InputManager.InputAction.DPadVertical) == 0)
                {
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_RIGHT);

                    coolDownActive = true;
                }
                if (InputManager.GetAxis(InputManager.InputAction.DPadHorizontal) <= -InputManager.AxisDeadZoneUp
                    && InputManager.GetAxis(InputManager.InputAction.DPadVertical) == 0)
                {
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_LEFT);

                    coolDownActive = true;
                }
            }
            else {
                // The cooldown only counts down in frames where SwitchView runs, that is while the
                // panel is open or in parachute mode.
                coolDown -= Time.deltaTime;
                if(coolDown <= 0) {
                    coolDown = 0.5f;
                    coolDownActive = false;
                }
            }
        }
        else {
            // In 3D the view turns continuously by 5 degrees per unit of horizontal D-pad axis
            // each frame, so a full deflection gives 5 degrees per frame.
            TAngulo angulo = new TAngulo();

            angulo.SetGrados(InputManager.GetAxis(InputManager.InputAction.DPadHorizontal) * 5);

            pVVM.GiraRight(angulo);
        }

        // Flash flag 3 is held while A is pressed and cleared on release; flag 4 works the same
        // way for B.
        if (InputManager.GetButton(InputManager.InputAction.ButtonA))
        {
            Globals.g_pJuego.FlagsFlash_Set(3u);
        }
        if (InputManager.GetButtonUp(InputManager.InputAction.ButtonA))
        {
            Globals.g_pJuego.FlagsFlash_Clear(3u);
        }

        if (InputManager.GetButton(InputManager.InputAction.ButtonB))
        {
            Globals.g_pJuego.FlagsFlash_Set(4u);
        }
        if (InputManager.GetButtonUp(InputManager.InputAction.ButtonB))
        {
            Globals.g_pJuego.FlagsFlash_Clear(4u);
        }
    }

    private void Update() {
        if(Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
        {
            if (cameraToFollow) {
                if(!followIndicatorON.activeSelf)
                    followIndicatorON.SetActive(true);

                if(followIndicatorOFF.activeSelf)
                    followIndicatorOFF.SetActive(false);

                // Re-attaches the view to the selected character whenever following is on but the
                // view has stopped following, unless water peeking is active.
                if (!Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().VisorEstaSiguiendoABicho() && !isPeekingWater)
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(MiscConsolas.Pri_GetBichoSeleccionado(), true);
                }
            }


            if (!cameraToFollow) {
                if(followIndicatorON.activeSelf)
                    followIndicatorON.SetActive(false);

                if(!followIndicatorOFF.activeSelf)
                    followIndicatorOFF.SetActive(true);

                // With following off, any ongoing follow or move of the view is cancelled.
                if (Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().VisorEstaSiguiendoABicho()) {
                    Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                }

                // If the selected character is off screen, moving and alive, something else is driving it, so follow it again.
                if (MiscConsolas.Pri_GetBichoSeleccionado() != null 
                    && !Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().Contains(MiscConsolas.Pri_GetBichoSeleccionado().GetPos())
                    && MiscConsolas.Pri_GetBichoSeleccionado().GetMotor().GetVel() > 0
                    && !MiscConsolas.Pri_GetBichoSeleccionado().EstaMuerto())
                {
                    cameraToFollow = true;
                }
            }

            //Zoom controls
            if(!ConsoleInteractionHandler.Instance.multiSelect.isActive && !ConsoleInteractionHandler.Instance.viewconeMode && !HUD_GameToUnity.Instance().inParachuteMode()) {
                // While only the right bumper is held, the countdown drains and fills the radial:
                // with timeToActivate 0.25, after 0.1 s the remainder is 0.15 and the fill is 0.4.
                // The early return skips parachute handling and panning for those frames.
                if (InputManager.GetButton(InputManager.InputAction.RightBumper) && !InputManager.GetButton(InputManager.InputAction.LeftBumper)) {

                    if ( currentTimeToActivate > 0)
                    {
                        currentTimeToActivate -= Time.deltaTime;
                        holdRadial.fillAmount = 1 - (currentTimeToActivate / timeToActivate);
                        return;
                    }
                    else
                    {
                        // Once the hold completes, every held frame keeps the panel open, hides
                        // the action overlay, the UI category and the additional panel, and runs
                        // SwitchView.
                        if (!switchActive)
                        {
                            switchActive = true;
                        }

                        if (InputManager.GetButtonDown(InputManager.InputAction.RightStickButton))
                            cameraToFollow = !cameraToFollow;
                        controls.SetActive(true);

                        ConsoleInteractionHandler.Instance.CloseActionOverlay();

                        HUD_ConsoleHUDManager.Instance.SetActiveUICategory(null);
                        HUD_GameToUnity.Instance().m_bottomRightPanel.m_additionals.gameObject.SetActive(false);

                        SwitchView();
                    }
                }

                // On release the HUD is restored only if the panel actually opened, so a short tap
                // does not reset the UI.
                if (InputManager.GetButtonUp(InputManager.InputAction.RightBumper) && !InputManager.GetButton(InputManager.InputAction.LeftBumper)) {
                    currentTimeToActivate = timeToActivate;
                    holdRadial.fillAmount = 0f;

                    if (switchActive == true)
                    {
                        HUD_ConsoleHUDManager.Instance.ResetAllUI();
                        HUD_GameToUnity.Instance().m_bottomRightPanel.m_additionals.gameObject.SetActive(true);
                    }

                    switchActive = false;

                    controls.SetActive(false);

                    // Both flash flags are cleared in case A or B was still held when the bumper
                    // was let go.
                    Globals.g_pJuego.FlagsFlash_Clear(4u);
                    Globals.g_pJuego.FlagsFlash_Clear(3u);
                }
            }

            //while in para mode
            if (HUD_GameToUnity.Instance().inParachuteMode() == true)
            {
                // In parachute mode SwitchView runs every frame without the bumper hold, so the
                // D-pad and A/B act without the panel.
                SwitchView();
            }

            //Panning controls

            if (!allowScroll || (MiscConsolas.Pri_GetBichoSeleccionado() != null && MiscConsolas.Pri_GetBichoSeleccionado().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO && ConsoleInteractionHandler.Instance.actionMode)) {
                // Panning is skipped when scrolling is disallowed, or when the selected character
                // is in the FST_ENHABITACULO state while action mode is on.
                return;
            }

            float camScrollSpeed = 0;

            // Pan speed per stick unit: 35 with the panel open or 12 without under smooth scroll,
            // otherwise 50 or 10.
            if (Globals.g_pJuego.UseSmoothScroll()) {
                camScrollSpeed = switchActive ? 35 : 12;
            }
            else {
                camScrollSpeed = switchActive ? 50 : 10;
            }

            // Without smooth scroll the stick needs more than 0.25 deflection to pan; with smooth
            // scroll any nonzero value pans.
            float axisDeadZoneScroll = 0.25f;

            if (Globals.g_pJuego.UseSmoothScroll())
            {
                axisDeadZoneScroll = 0.0f;
            }

            float rightX = InputManager.GetAxis(InputManager.InputAction.RightStickX);
            // The sign picks the direction and the scroll call always gets a positive amount:
            // rightX -0.5 at speed 12 calls ScrollLeft(6).
            if (Mathf.Abs(rightX) > axisDeadZoneScroll) {
                if (rightX < 0)
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollLeft(-rightX * camScrollSpeed);
                }
                else
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollRight(rightX * camScrollSpeed);
                }
                ConsoleInteractionHandler.Instance.CloseActionOverlay();
            }
            else if(Globals.g_pJuego.UseSmoothScroll() && Mathf.Abs(InputManager.GetAxisLast(InputManager.InputAction.RightStickX)) <= axisDeadZoneScroll)
            {
                // With smooth scroll this branch is reached only when both the current and the
                // last X values are exactly 0, and it sends a zero-amount scroll.
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollLeft(0);
            }

            float rightY = InputManager.GetAxis(InputManager.InputAction.RightStickY);
            if (Mathf.Abs(rightY) > axisDeadZoneScroll) {

                if (rightY < 0)
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollDown(-rightY * camScrollSpeed);
                }
                else
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollUp(rightY * camScrollSpeed);
                }
                ConsoleInteractionHandler.Instance.CloseActionOverlay();
            }
            else if (Globals.g_pJuego.UseSmoothScroll()&& Mathf.Abs(InputManager.GetAxisLast(InputManager.InputAction.RightStickY)) <= axisDeadZoneScroll)
            {
                // Same zero-amount scroll for the Y axis when both its current and last values are
                // exactly 0 under smooth scroll.
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollDown(0);
            }
        }
    }

    /// <summary>
    /// Performs the same reset as the bumper-release branch in Update, for callers that need to
    /// close the panel from outside.
    /// </summary>
    public void CloseCameraControls()
    {
        currentTimeToActivate = timeToActivate;
        holdRadial.fillAmount = 0f;

        if (switchActive == true)
        {
            HUD_ConsoleHUDManager.Instance.ResetAllUI();
            HUD_GameToUnity.Instance().m_bottomRightPanel.m_additionals.gameObject.SetActive(true);
        }

        switchActive = false;

        controls.SetActive(false);

        Globals.g_pJuego.FlagsFlash_Clear(4u);
        Globals.g_pJuego.FlagsFlash_Clear(3u);
    }

}
