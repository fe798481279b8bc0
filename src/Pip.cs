/*
 * Drives one picture-in-picture view from a GameState snapshot set by SetGameState.
 * EnableExternalCamera and EnableInternalCamera activate the exterior or interior camera rig,
 * place it from the snapshot's position, zoom and angles, and record the State. When the rig's
 * root is missing, they render the snapshot into a render target image instead. UpdateCamera
 * repeats the placement for later snapshots, and DisableCameras turns everything off. Each frame,
 * Update hides or reshows the active rig depending on the main loop update counter, and turns the
 * interior rig with the dramatic world viewer. Exterior positions pass through a helper transform
 * built from the map view's yaw and origin.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class Pip : MonoBehaviour
{
    public struct GameState
    {
        public int m_scenario;
        public TVector3 m_pos;
        public int m_cameraIndex;
        public float m_inclination;
        public float m_angle;
        public float m_zoom;
        public uint m_objectiveId;

        /// <summary>
        /// Exact field-by-field comparison, floats included, so any tiny change in position, angle
        /// or zoom counts as different.
        /// </summary>
        public bool IsDifferent(GameState anOtherState)
        {
            return m_scenario != anOtherState.m_scenario
                || m_pos.x != anOtherState.m_pos.x
                || m_pos.y != anOtherState.m_pos.y
                || m_pos.z != anOtherState.m_pos.z
                || m_cameraIndex != anOtherState.m_cameraIndex
                || m_inclination != anOtherState.m_inclination
                || m_angle != anOtherState.m_angle
                || m_zoom != anOtherState.m_zoom
                || m_objectiveId != anOtherState.m_objectiveId
                ;
        }
    }
    /// <summary>
    /// Which rig is active. HideIfGamePaused can deactivate a rig while the state stays Exterior or
    /// Interior, so IsEnabled and isHidden answer different questions.
    /// </summary>
    public enum State
    {
        Disabled,
        ExteriorEnabled,
        InteriorEnabled,
        RenderTargetEnabled
    }

    // What the pip shows: a scenario view, or a radar view that closes when its map is gone.
    public enum Type
    {
        Scenario,
        Radar
    }

    public Type m_type = Type.Scenario;
    public GameObject m_exterior;
    public GameObject m_interior;
    public PipInternalCamera m_pipInteriorCamera;
    public PipViewportHandler m_viewport;
    public Camera m_exteriorCamera;
    public Camera m_interiorCamera;
    public Camera m_exteriorMaskCamera;
    public Camera m_depthCamera;
    public Camera[] m_otherCameras;
    public PipRenderTarget m_renderTarget;
    public RawImage m_renderTargetImage;

    State m_state = State.Disabled;
    /// <summary>
    /// Camera sizes captured in Awake, only when no render target is assigned. The exterior zoom
    /// divides the first one.
    /// </summary>
    float m_originalExteriorSize;
    float m_originalInteriorSize;
    public IPipInteriorCallbacks m_interiorCallbacks;
    public int m_saveViewIndex;
    public Quaternion m_saveRotation;
    public Vector3 m_savePosition;
    public bool m_saveInteriorEnabed;
    public int m_savePixelLightCount;
    /// <summary>
    /// True while HideIfGamePaused has deactivated the rigs; the state is kept so they can be
    /// reactivated.
    /// </summary>
    bool m_isHidden;
    GameState m_gameState;
    /// <summary>
    /// Helper object created on demand by GetExteriorTransform and destroyed in OnDestroy.
    /// </summary>
    GameObject m_exteriorTransform;

    /// <summary>
    /// Set from PipManager's interior layer each time callbacks are assigned.
    /// </summary>
    public int m_layer;

    public void Awake()
    {
        DisableCameras();
        if (!m_renderTarget)
        {
            m_originalExteriorSize = m_exteriorCamera.orthographicSize;
            m_originalInteriorSize = m_interiorCamera.orthographicSize;
        }
        SetInteriorCallbacks(null);
    }

    void OnDisable()
    {
        // Deactivating the component also resets the state and drops any interior callbacks.
        DisableCameras();
    }

    private void OnDestroy()
    {
        DisableCameras();
        if (m_exteriorTransform != null)
        {
            GameObject.Destroy(m_exteriorTransform);
        }
    }

    public void DisableCameras()
    {
        // Resets to Disabled and not hidden, even if the rigs were only hidden.
        m_state = State.Disabled;
        m_isHidden = false;
        if (m_exterior != null)
        {
            m_exterior.SetActive(false);
        }
        if (m_interior != null)
        {
            m_interior.SetActive(false);
        }
        SetInteriorCallbacks(null);
    }

    public new bool IsEnabled()
    {
        return m_state != State.Disabled;
    }

    void Update()
    {
        switch(m_state)
        {
            case State.ExteriorEnabled:
                // Radar pips skip the pause check, so they are never hidden by it.
                if (m_type == Type.Scenario)
                {
                    HideIfGamePaused();
                }
                break;
            case State.InteriorEnabled:
                if (m_type == Type.Scenario)
                {
                    HideIfGamePaused();
                    var aViewMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoDramatica();
                    if (aViewMundo != null)
                    {
                        var aVisorMundo = aViewMundo.GetVisorMundo();
                        if (aVisorMundo != null)
                        {
                            // The interior rig takes the dramatic viewer's inclination and negated
                            // giro in degrees, with the same signs EnableInternalCamera uses for
                            // the snapshot.
                            float aInclinacion = aVisorMundo.GetInclinacion().GetGrados();
                            float aGiro = -aVisorMundo.GetGiro().GetGrados();
                            Vector3 anEulerVector = new Vector3(aInclinacion, aGiro, 0);
                            m_interior.transform.localEulerAngles = anEulerVector;
                        }
                    }
                }
                break;
        }
    }

    void HideIfGamePaused()
    {
        // The pip should show only in frames where the current main loop update matches the game's
        // index.
        bool aIsEnabledInLoop = CJuego.s_mainLoopUpdateCurrent == OriginalGame.s_mainLoopUpdateIndex;
        bool aIsEnabledInPip = m_exterior.activeSelf || m_interior.activeSelf; // Camera.enable means cameras gets destroyed at the end of frame render -> can't be used here

        // Acts only on a mismatch, so repeated frames in the same condition do nothing. Running
        // but inactive reactivates the rig for the current state; stopped but active deactivates
        // both rigs and marks the pip hidden.
        if (aIsEnabledInLoop != aIsEnabledInPip)
        {
            if (aIsEnabledInLoop)
            {
                m_isHidden = false;
                if(m_state == State.ExteriorEnabled)
                {
                    m_exterior.SetActive(true);
                }
                else if(m_state == State.InteriorEnabled)
                {
                    m_interior.SetActive(true);
                }
            }
            else
            {
                m_isHidden = true;
                if (m_exterior != null)
                {
                    m_exterior.SetActive(false);
                }
                if (m_interior != null)
                {
                    m_interior.SetActive(false);
                }
            }
        }
    }

    public bool isHidden
    {
        get { return m_isHidden; }
    }

    public void SetGameState(GameState aState)
    {
        m_gameState = aState;
    }

    public bool IsScenario(int aScenario)
    {
        return m_gameState.m_scenario == aScenario;
    }

    public int GetCameraIndex()
    {
        return m_gameState.m_cameraIndex;
    }

    public int GetScenario()
    {
        return m_gameState.m_scenario;
    }

    public void EnableExternalCamera()
    {
        if (m_exterior != null)
        {
            m_state = State.ExteriorEnabled;
            m_exterior.SetActive(true);
            m_isHidden = false;
            // Zoom scales the Awake size inversely and caps it at 40. With a size of 10, m_zoom
            // 0.5 gives 20, m_zoom 0.2 gives 50 and is capped to 40, and m_zoom 0 gives infinity,
            // also capped to 40.
            float zoom = math.min(1 / m_gameState.m_zoom * m_originalExteriorSize, 40);
            // Game coordinates keep height in z, so y and z swap before world scaling and the view
            // transform.
            Vector3 pos = new Vector3(m_gameState.m_pos.x, m_gameState.m_pos.z, m_gameState.m_pos.y);
            pos *= OriginalGame.Instance().m_worldScale;
            pos = GetExteriorTransform().transform.TransformPoint(pos);
            m_exteriorCamera.orthographicSize = zoom;
            m_exteriorMaskCamera.orthographicSize = zoom;
            m_depthCamera.orthographicSize = zoom;
            // The depth camera sees the depth layers plus the collision-primitive layer of the
            // snapshot's camera index.
            m_depthCamera.cullingMask = (int)MapManager.Instance().m_depth | (1 << (MapCamera.Instance().m_collisionPrimitvesLayers[m_gameState.m_cameraIndex]));
            // confine
            ViewConstructor aView = MapManager.Instance().GetView(m_gameState.m_cameraIndex);
            if (aView != null)
            {
                // hSize is the half-width (orthographic half-height times viewport aspect); vSize
                // scales the zoom by a fixed factor.
                float hSize = zoom * (m_viewport.m_size.x / m_viewport.m_size.y);
                float vSize = zoom * 1.54f;
                Bounds bounds = aView.GetMeshBounds();
                float maxX = bounds.min.x + hSize;
                float minX = bounds.max.x - hSize;
                float maxZ = bounds.max.z - vSize;
                float minZ = bounds.min.z + vSize;
                // Min and Max accept the two limits in either order. Example: bounds x 0..100 with
                // hSize 20 clamp x to 20..80; with hSize 60 the limits cross to 60 and 40, and x
                // is held to 40..60.
                pos.x = Mathf.Clamp(pos.x, Mathf.Min(maxX, minX), Mathf.Max(maxX, minX));
                pos.z = Mathf.Clamp(pos.z, Mathf.Min(minZ, maxZ), Mathf.Max(maxZ, minZ));
            }
            foreach (var c in m_otherCameras)
            {
                c.orthographicSize = zoom;
            }
            m_exterior.transform.localPosition = pos;
        }
        else if (m_renderTarget)
        {
            // Without an exterior rig, the snapshot is rendered into the render target and shown
            // through the RawImage; m_state is not changed here.
            m_renderTarget.RenderObjective(m_gameState);
            m_renderTargetImage.texture = m_renderTarget.GetTexture();
        }
    }

    public void EnableInternalCamera()
    {
        if (m_interior != null)
        {
            m_state = State.InteriorEnabled;
            m_interior.SetActive(true);
            m_isHidden = false;
            Vector3 pos = new Vector3(m_gameState.m_pos.x, m_gameState.m_pos.z, m_gameState.m_pos.y);
            pos *= OriginalGame.Instance().m_worldScale;
            m_interior.transform.localPosition = pos;
            // The angle is negated for the yaw, matching the per-frame alignment in Update.
            Vector3 euler = new Vector3(m_gameState.m_inclination, -m_gameState.m_angle, 0);
            m_interior.transform.localEulerAngles = euler;
            m_interiorCamera.orthographicSize = m_originalInteriorSize;
            // The default clear is solid black.
            m_interiorCamera.backgroundColor = Color.black;
            m_interiorCamera.clearFlags = CameraClearFlags.Color;
            // underwater
            CDescEscenario aSceInfo = Globals.g_pMundo.GetDescEscenario(m_gameState.m_scenario);
            // CargaDatosGraficosSiNoEstan is called on the scenario description before its Is3D
            // and IsUnderwater flags are read.
            aSceInfo.CargaDatosGraficosSiNoEstan();
            if(aSceInfo.Is3D() && aSceInfo.IsUnderwater())
            {
                // 3D underwater scenarios clear to the skybox, with a fixed dark background
                // colour.
                m_interiorCamera.clearFlags = CameraClearFlags.Skybox;
                m_interiorCamera.backgroundColor = new Color(1f / 255f, 30f / 255f, 30f / 255f);
            }
        }
        else if (m_renderTarget)
        {
            m_renderTarget.RenderObjective(m_gameState);
            m_renderTargetImage.texture = m_renderTarget.GetTexture();
        }
    }

    public bool IsInterior()
    {
        return m_state == State.InteriorEnabled;
    }

    public Transform GetExteriorTransform()
    {
        if (m_exteriorTransform == null)
        {
            m_exteriorTransform = new GameObject();
        }
        // The current map index is saved, switched to the snapshot scenario's map so GetView reads
        // that map's view, then restored once yaw and origin are read. The helper's rotation and
        // position are overwritten on every call.
        int aSaveIndex = MapData.Instance().GetMapIndex();
        MapData.Instance().ChangeMapIndex(Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pGlobalInfo.GetMision(), Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(m_gameState.m_scenario));
        float aYaw = 0;
        Vector3 anOrigin = Vector3.zero;
        ViewConstructor aView = MapManager.Instance().GetView(m_gameState.m_cameraIndex);
        aYaw = aView.getGiro();
        anOrigin = aView.getOriginWorldPos();
        m_exteriorTransform.transform.rotation = Quaternion.Euler(0f, aYaw, 0f);
        m_exteriorTransform.transform.position = anOrigin;
        MapData.Instance().SetMapIndex(aSaveIndex);
        return m_exteriorTransform.transform;
    }

    public void SetCameraRect(Rect aRect)
    {
        // Disabled pips ignore the rect. Exterior applies it to the exterior, depth and extra
        // cameras; interior applies it only to the interior camera.
        switch(m_state)
        {
            case State.ExteriorEnabled:
                m_exteriorCamera.rect = aRect;
                m_depthCamera.rect = aRect;
                foreach (var c in m_otherCameras)
                {
                    c.rect = aRect;
                }
                break;
            case State.InteriorEnabled:
                m_interiorCamera.rect = aRect;
                break;
        }
    }

    public void SetInteriorCallbacks(IPipInteriorCallbacks someCallbacks)
    {
        m_interiorCallbacks = someCallbacks;
        // The layer is refreshed from PipManager on every assignment, including null.
        SetInteriorLayer(PipManager.GetInteriorLayer());
    }

    public void SetInteriorLayer(int aLayer) 
    {
        m_layer = aLayer;
    }

    public CVisorMundo GetVisorMundo()
    {
        // Scenario pips with a dramatic viewer use it. Otherwise, for non-3D scenarios, the viewer
        // window at the snapshot's camera index is used, or null for a negative index. 3D
        // scenarios without a dramatic viewer give null.
        if (m_type == Type.Scenario && Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoDramatica() != null)
        { 
            return Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoDramatica().GetVisorMundo(); 
        }
        else if(!Is3D())
        {
            return m_gameState.m_cameraIndex < 0 ? null : Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundo(m_gameState.m_cameraIndex).GetVisorMundo();
        }
        return null;
    }

    public bool Is3D()
    {
        CDescEscenario aSceInfo = Globals.g_pMundo.GetDescEscenario(m_gameState.m_scenario);
        // False when the scenario has no description.
        return aSceInfo == null ? false : aSceInfo.Is3D();
    }

    public void UpdateCamera()
    {
        // Repeats the placement from the Enable methods for a new snapshot, without the bounds
        // clamp, depth culling mask or clear settings; Disabled pips are left as they are.
        if (m_state == State.ExteriorEnabled)
        {
            float zoom = math.min(1 / m_gameState.m_zoom * m_originalExteriorSize, 40);
            Vector3 pos = new Vector3(m_gameState.m_pos.x, m_gameState.m_pos.z, m_gameState.m_pos.y);
            pos *= OriginalGame.Instance().m_worldScale;
            pos = GetExteriorTransform().transform.TransformPoint(pos);
            m_exteriorCamera.orthographicSize = zoom;
            m_exteriorMaskCamera.orthographicSize = zoom;
            m_depthCamera.orthographicSize = zoom;
            foreach (var c in m_otherCameras)
            {
                c.orthographicSize = zoom;
            }
            m_exterior.transform.localPosition = pos;
        }
        else if(m_state == State.InteriorEnabled)
        {
            Vector3 pos = new Vector3(m_gameState.m_pos.x, m_gameState.m_pos.z, m_gameState.m_pos.y);
            pos *= OriginalGame.Instance().m_worldScale;
            m_interior.transform.localPosition = pos;
            Vector3 euler = new Vector3(m_gameState.m_inclination, - m_gameState.m_angle, 0);
            m_interior.transform.localEulerAngles = euler;
            m_interiorCamera.orthographicSize = m_originalInteriorSize;
        }
    }
}
