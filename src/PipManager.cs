/*
 * Keeps one scene-wide registry of three picture-in-picture viewport handlers, indexed by PipType
 * and reached through static methods. The first instance to wake becomes the singleton, and later
 * instances remove this component. Every Update rebuilds a bit mask of active slots, and EnablePIP
 * sets its bit at once so that queries later in the same frame see it. Scenario queries,
 * GetCameraView, IsPipCamera and the mouse mapping use only the Game slot. The mouse mapping
 * converts screen pixels to a 1920x1080 UI space and then to the caller's pixel rectangle, caching
 * a rect that OnGUI uses to draw the cursor.
 */
using Unity.Mathematics;
using UnityEngine;

public class PipManager : MonoBehaviour {

    /// <summary>
    /// Values double as indices into m_pips and as bit positions in s_enabledFlags. NUM_PIPS is the
    /// count, not a slot.
    /// </summary>
    public enum PipType {
        Game = 0,
        ObjectivesPrimary = 1,
        ObjectivesSecondary = 2,
        NUM_PIPS = 3
    }

    /// <summary>
    /// Must hold NUM_PIPS entries in enum order. Awake only logs an error otherwise, and GetPip
    /// indexes the array directly.
    /// </summary>
    public PipViewportHandler[] m_pips;

    static PipManager s_instance = null;

    /// <summary>
    /// Bit i is set while slot i is active. Bit 0 (Game) alone backs isEnabled.
    /// </summary>
    static uint s_enabledFlags = 0;

    /// <summary>
    /// Stays -1 until GetInteriorLayer looks the layer up. If the layer name does not exist,
    /// NameToLayer returns -1 and the lookup repeats on each call.
    /// </summary>
    static int s_interiorLayer = -1;

    /// <summary>
    /// Set by GetPipMouseRect, and cleared by OnGUI only once the Game slot is disabled.
    /// </summary>
    bool m_renderThisFrame = false;

    Rect m_renderRect;
    Vector2 m_renderPos;

	private void Awake() {
        if(m_pips == null || m_pips.Length != (int)PipType.NUM_PIPS) {
            Debug.LogError("PIPS NOT SET UP!");
        }

        if(s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    private void Update() {
        // Rebuilt from zero every frame, so a bit survives only while its handler's current action
        // is not Disable.
        s_enabledFlags = 0;

        for (PipType i = PipType.Game; i < PipType.NUM_PIPS; i++) {
            PipViewportHandler pip = GetPip(i);

            if (pip != null && pip.GetAction() != PipViewportHandler.PipAction.Disable) {
                s_enabledFlags |= (1u << (int)i);
            }
        }
    }

	void OnDestroy() {
        if(this == s_instance)
        {
            s_instance = null;
        }
        
    }

    public static PipViewportHandler GetPip(PipType aType) {
        // Returns null when there is no live instance or when asked for NUM_PIPS.
        if(s_instance != null && aType != PipType.NUM_PIPS)
        {
            return s_instance.m_pips[(int)aType];
        }

        return null;
    }

    public static void EnablePIP(PipType aType, int aScenario, TVector3 aPos, int aCameraIndex, float anInclination, float anAngle, float aZoom, uint anObjectiveId = 0xFFFFFFFF)
    {        
        PipViewportHandler handler = GetPip(aType);

        if(handler != null)
        {
            // The bit is set immediately rather than at the next Update, so isEnabled and
            // UpdatePIP see the slot as active this frame.
            s_enabledFlags |= (1u << (int)aType);

            Pip.GameState state;
            state.m_scenario = aScenario;
            state.m_pos = aPos;
            state.m_cameraIndex = aCameraIndex;
            state.m_inclination = anInclination;
            state.m_angle = anAngle;
            state.m_zoom = aZoom;
            state.m_objectiveId = anObjectiveId;
            // The state is queued on the handler as a Show action rather than applied directly.
            handler.AddAction(PipViewportHandler.PipAction.Show, state);
        }
        
    }

    public static void UpdatePIP(PipType aType, int aScenario, TVector3 aPos, int aCameraIndex, float anInclination, float anAngle, float aZoom, uint anObjectiveId = 0xFFFFFFFF) {
        // Only the Game slot is handled; calls for the other types do nothing.
        if (aType == 0) {
            PipViewportHandler handler = GetPip(aType);

            if (handler != null && ((s_enabledFlags & (1u << (int)aType)) != 0)) {

                // When the scenario matches, the running PIP is updated in place and the method
                // returns. When it differs, the PIP quits immediately and is re-enabled below with
                // the new state.
                if (aScenario == handler.GetScenario()) {
                    Pip.GameState state;
                    state.m_scenario = aScenario;
                    state.m_pos = aPos;
                    state.m_cameraIndex = aCameraIndex;
                    state.m_inclination = anInclination;
                    state.m_angle = anAngle;
                    state.m_zoom = aZoom;
                    state.m_objectiveId = anObjectiveId;
                    handler.Update(state);
                    return;
                } else {
                    handler.QuitImmediately();
                }
            }

            // Reached when there was no handler, the slot was off, or the scenario changed.
            EnablePIP(aType, aScenario, aPos, aCameraIndex, anInclination, anAngle, aZoom, anObjectiveId);
        }
    }

    public static void DisablePIP(PipType aType) {
        PipViewportHandler handler = GetPip(aType);

        if (handler != null) {
            // Hide carries no data, so a default state is queued.
            Pip.GameState state = default(Pip.GameState);
            handler.AddAction(PipViewportHandler.PipAction.Hide, state);
        }
    }

    /// <summary>
    /// Applies to every slot whose Pip shows aScenario, not only the Game slot.
    /// </summary>
    public static void SetCameraCallbacks(int aScenario, IPipInteriorCallbacks someCallbacks) {
        for(PipType i = PipType.Game; i < PipType.NUM_PIPS; i++) {
            PipViewportHandler handler = GetPip(i);

            if(handler != null && handler.m_pip.IsScenario(aScenario)) {
                handler.m_pip.SetInteriorCallbacks(someCallbacks);
            }
        }
    }

    public static void SetLayer(int aScenario, int aLayer) {
        for (PipType i = PipType.Game; i < PipType.NUM_PIPS; i++) {
            PipViewportHandler handler = GetPip(i);

            if (handler != null && handler.m_pip.IsScenario(aScenario)) {
                handler.m_pip.SetInteriorLayer(aLayer);
            }
        }
    }

    public static int GetInteriorLayer() {
        if(s_interiorLayer < 0) {
            s_interiorLayer = LayerMask.NameToLayer("PIP Interior");
        }

        return s_interiorLayer;
    }

    /// <summary>
    /// True only while the Game slot's bit is set; the objective slots do not count.
    /// </summary>
    public static bool isEnabled {
        get {
            return (s_enabledFlags & 1) != 0;
        }
    }

    /// <summary>
    /// anOwner also matches when the Game PIP shows the owning scenario. The default of -1 skips
    /// that second check.
    /// </summary>
    public static bool IsScenarioEnabled(int aScenario, int anOwner = -1) {
        if(isEnabled) {
            //other PIPs do not create interiors for eachother.
            PipViewportHandler handler = GetPip(PipType.Game);

            if(handler != null) {
                if(handler.m_pip.IsScenario(aScenario) || (anOwner != -1 && handler.m_pip.IsScenario(anOwner))) {
                    return true;
                }
            }
        }

        return false;
    }

    public static int GetScenario() {
        if(isEnabled) {
            //other PIPs do not create interiors for eachother.
            PipViewportHandler handler = GetPip(PipType.Game);

            if (handler != null) {
                return handler.GetScenario();
            }
        }

        return -1;
    }

    /// <summary>
    /// Any camera that shares a parent transform with the Game handler's current camera qualifies.
    /// A dramatic world viewer, when present, is returned first. Otherwise an interior PIP sets
    /// is3D to true and returns null, and an exterior PIP returns the viewer for its camera index,
    /// or null if the index is negative. is3D is left untouched for cameras that do not match.
    /// </summary>
    public static CVisorMundo GetCameraView(Camera aCam, ref bool is3D) {
        PipViewportHandler pip = GetPip(PipType.Game);

        if (pip != null && aCam.transform.parent == pip.m_currentCamera.transform.parent) {
            if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoDramatica() != null) {
                return Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoDramatica().GetVisorMundo();
            }

            is3D = pip.m_pip.IsInterior();

            if (!is3D) {
                int cameraIndex = pip.m_pip.GetCameraIndex();

                if (cameraIndex < 0) {
                    return null;
                } else {
                    return Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundo(cameraIndex).GetVisorMundo();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike IsPipCamera, this checks all three slots, and it needs the exact camera.
    /// </summary>
    public static Pip GetPip(Camera aCam) {
        for (PipType i = PipType.Game; i < PipType.NUM_PIPS; i++) {
            PipViewportHandler handler = GetPip(i);

            if (handler != null && aCam == handler.m_currentCamera) {
                return handler.m_pip;
            }
        }

        return null;
    }

    public static bool IsPipCamera(Camera aCam) {
        PipViewportHandler pip = GetPip(PipType.Game);

        if (pip != null && aCam == pip.m_currentCamera) {
            return true;
        }

        return false;
    }

    //swizzle the input mouse position to the PIP viewport, and convert it to a pixel position.
    public static void GetPipMouseRect(ref TRect aRect, ref int aX, ref int aY) {
        PipViewportHandler handler = GetPip(PipType.Game);

        if (handler != null) {
            Vector2 mousePos;

            if (ConsoleInteractionHandler.Instance != null) {
                mousePos = ConsoleCursor.GetFakeMousePos2D;
            } else {
                mousePos = Input.mousePosition;
            }            

            //move to "global" UI position.
            //NOTE: This is technically invalid if the cursor is in the other half of a split screen,
            //however the game doesn't support both PIP + split-screen at the same time.
            mousePos.x = (mousePos.x * 1920f) / Screen.width;
            mousePos.y= (mousePos.y * 1080f) / Screen.height;
            // Y is flipped because mousePosition grows upward while the PIP position is measured
            // from the top. For example, on a 3840x2160 screen the mouse at (1920, 1620) becomes
            // (960, 810), and y then becomes 270.
            mousePos.y = 1080 - mousePos.y;            

            // The point is clamped into the viewport. With the PIP at (1400, 100) and size (480,
            // 270), the UI point (960, 270) gives x = 0 and y = 170.
            mousePos.x = math.clamp(mousePos.x - handler.m_currentPos.x, 0f, handler.m_size.x);
            mousePos.y = math.clamp(mousePos.y - handler.m_currentPos.y, 0f, handler.m_size.y);

            // Scaled to the caller's rectangle: with aRect at 640 by 360, (0, 170) becomes (0,
            // 226.7), which the int casts below truncate to 226.
            mousePos.x = (mousePos.x / handler.m_size.x) * aRect.w;
            mousePos.y = (mousePos.y / handler.m_size.y) * aRect.h;

            aX = (int)mousePos.x;
            aY = (int)mousePos.y;

            if(s_instance != null){
                // Caches the viewport in real screen pixels and the cursor's place inside it, for
                // OnGUI to draw this frame.
                s_instance.m_renderThisFrame = true;

                s_instance.m_renderRect.x = (handler.m_currentPos.x * Screen.width) / 1920f;
                s_instance.m_renderRect.y = (handler.m_currentPos.y * Screen.height) / 1080f;
                s_instance.m_renderRect.width = (handler.m_size.x * Screen.width) / 1920f;
                s_instance.m_renderRect.height = (handler.m_size.y * Screen.height) / 1080f;

                // Converts back from aRect pixels to screen pixels relative to the group origin,
                // which undoes the scaling above.
                s_instance.m_renderPos.x = (mousePos.x * s_instance.m_renderRect.width) / aRect.w;
                s_instance.m_renderPos.y = (mousePos.y * s_instance.m_renderRect.height) / aRect.h;
            }
        }
    }

    /// <summary>
    /// Uses the same scaling as the cached render rect. outScreenRect is left unchanged when there
    /// is no Game handler.
    /// </summary>
    public static void GetScreenRect(ref UnityEngine.Rect outScreenRect) {
        PipViewportHandler handler = GetPip(PipType.Game);

        if (handler != null) {
            outScreenRect.x = (handler.m_currentPos.x * Screen.width) / 1920f;
            outScreenRect.y = (handler.m_currentPos.y * Screen.height) / 1080f;
            outScreenRect.width = (handler.m_size.x * Screen.width) / 1920f;
            outScreenRect.height = (handler.m_size.y * Screen.height) / 1080f;
        }
    }

    /// <summary>
    /// Draws the cursor at twice GameCursor's size, centred on the last cached position inside a
    /// GUI group at the PIP rect. It keeps drawing that position until a frame finds the Game slot
    /// disabled.
    /// </summary>
    void OnGUI() {
        if(m_renderThisFrame) {
            if ((s_enabledFlags & 1u) != 0) {
                Texture2D tex = GameCursor.GetCursorTexture(Globals.g_pGestorAplicacion.GetCursorBitmapName());

                if (tex != null) {
                    GUI.BeginGroup(m_renderRect);
                    Vector2 cursorSize = GameCursor.GetCursorSize() * 2f;
                    GUI.DrawTexture(new Rect(m_renderPos.x - (cursorSize.x * 0.5f), m_renderPos.y - (cursorSize.y * 0.5f), cursorSize.x, cursorSize.y), tex);

                    GUI.EndGroup();
                }
            } else {
                m_renderThisFrame = false;
            }
        }
    }

    /// <summary>
    /// Every slot is quit immediately instead of being queued a Hide action.
    /// </summary>
    public static void EndLevel() {
        for(PipType i = PipType.Game; i < PipType.NUM_PIPS; i++) {
            // Empty slots are skipped; GetPip returns null when no instance exists.
            PipViewportHandler handler = GetPip(i);

            if (handler != null) {
                handler.QuitImmediately();
            }
        }
    }
}
