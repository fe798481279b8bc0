/*
 * Drives an inclined orthographic map camera that is kept as a scene singleton. A map position,
 * m_mapPos, is written into the object's local x and y, and one ortho size is pushed to the linked
 * cameras. Update also stores m_mapPos in the world transform's local space. In debug mode it
 * reads keys, follows a focus object and keeps m_mapPos inside the active view's mesh bounds,
 * shrunk by half the visible area. CalcValues must set the aspect ratios before SetOrthoSize runs,
 * because SetOrthoSize derives from them the half-screen extents that this clamping uses. The pre
 * and post camera transforms get opposite offsets to set the pivot for rotations.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapCamera : MonoBehaviour
{
    /// <summary>
    /// When set, CalcValues narrows the zoom range to 5–13 and ResetCameraToViewCentre uses the
    /// minimum size instead of fitting the view.
    /// </summary>
    public bool m_isCompareCamera = false;
    public Text? m_debugText1;
    public Text? m_debugText2;
    public Transform m_worldTransform = null;
    public Transform m_preCamTransform = null;
    public Transform m_postCamTransform = null;
    public GameObject? m_testSphere = null;
    public Vector3 m_worldCameraPos = Vector3.zero;
    public Vector3 m_mapPos = Vector3.zero;
    public Camera? m_MainCamera;
    public Camera? m_WorldCamera;
    public Camera? m_shadowCamera;
    public Camera? m_forgroundCamera;
    public Camera? m_depthCamera;
    public Camera? m_shadowRenderTextureCamera;
    public GameObject? snowParticles;
    public GameObject? rainParticles;
    public GameObject? underwaterParticles;

    public int[] m_collisionPrimitvesLayers;

    public bool m_debugCamera = true;    // This bool is used to switch between game and debuging modes

    /// <summary>
    /// Awake gives this to the first component that wakes. OnDestroy clears it only if the
    /// destroyed component is the one holding it.
    /// </summary>
    static MapCamera s_instance;
    public GameObject m_focusObject;

    /// <summary>
    /// X rotation in degrees that SetRotateY keeps while it changes the Y angle.
    /// </summary>
    float cameraIncline = 40;
    /// <summary>
    /// Last size applied through SetOrthoSize. SetOrthoSize compares it, and the main camera's own
    /// orthographicSize, with the requested size.
    /// </summary>
    public float m_orthoSize;
    /// <summary>
    /// Turns ortho size into half the visible map extent along z: with 1.54 and size 10 that half
    /// extent is 15.4. ResetCameraToViewCentre divides by it for the reverse conversion.
    /// </summary>
    private float m_inclineScreenHeightRatio = 1.54f;
    /// <summary>
    /// Zoom limits that the debug keys clamp to. Only CalcValues sets them: 2 to 500, or 5 to 13
    /// for a compare camera.
    /// </summary>
    float m_minOrthoSize;
    float m_maxOrthoSize;

    void Awake()
    {
        // A component that wakes while another one holds the instance removes itself.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }

    public static bool HasInstance()
    {
        if (s_instance == null)
            return false;
        return true;
    }
    public static MapCamera Instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Uses the current screen size in pixels as the aspect source.
    /// </summary>
    void CalcValues()
    {
        CalcValues(Screen.width, Screen.height);
    }

    public void CalcValues(float aWidth, float aHeight)
    {
        // At 1920x1080 WidthDivHeightRatio is about 1.78, so SetOrthoSize with size 10 gives a
        // half screen width of 17.8 world units. A zero height or width makes these float
        // divisions return infinity or NaN.
        WidthDivHeightRatio = aWidth / aHeight;
        HeightDivWidthRatio = aHeight / aWidth;

        m_maxOrthoSize = 500;
        m_minOrthoSize = 2;

        // A compare camera is forced straight to its minimum size, so its half-screen extents use
        // the new ratios.
        if(m_isCompareCamera)
        {
            m_minOrthoSize = 5;
            m_maxOrthoSize = 13;
            SetOrthoSize(m_minOrthoSize, true);
        }
    }

    // For future, we should not use these setters since it is not Camera locaization who 
    // should know angle and centre of world :(
    public void SetRotateY(float aAngle)
    {
        // Replaces the whole orientation: fixed incline on x, the given angle on y, no roll.
        gameObject.transform.eulerAngles = new Vector3(cameraIncline, aAngle, 0);
    }

    public GameObject GetFocusObject()
    {
        return m_focusObject;
    }

    public void SetFocusObject(GameObject aObject)
    {
        m_focusObject = aObject;
    }

    public void switchCamera()
    {
        // Ratios are recomputed before the world refresh, so the position is reapplied with the
        // current screen shape.
        CalcValues();
        UpdateWorldPos();
    }
    public void UpdateWorldPos()
    {
        // The world refreshes its view first. Then m_worldCameraPos, which Update keeps in
        // m_worldTransform's local space, is turned back into m_mapPos through the transform as it
        // now stands.
        m_worldTransform.gameObject.GetComponent<World>().UpdateView();
        m_mapPos = m_worldTransform.TransformPoint(m_worldCameraPos);
        UpdateMapPosition();
    }


    public void RotateAroundTarget()
    {
        Vector3 worldRotateTargetPosition = m_mapPos;
        // The two transforms get opposite offsets to the map position. This object is rotated
        // after the call, as the K and L debug keys do.
        m_preCamTransform.position = -worldRotateTargetPosition;
        m_postCamTransform.position = worldRotateTargetPosition;
    }

    public void RotateAroundMapOrigin()
    {
        // Both offsets go back to their parents' origins, so rotation no longer pivots on a map
        // point.
        m_preCamTransform.localPosition = Vector3.zero;
        m_postCamTransform.localPosition = Vector3.zero;
    }

    public void RotateAroundScreenCentre()
    {
        // Casts up to 1000 units from the centre of the world camera's view. If nothing is hit,
        // the pivot offsets stay as they were.
        Ray ray = m_WorldCamera.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
        if (Physics.Raycast(ray, out RaycastHit hit, 1000.0f))
        {
            Vector3 worldRotateTargetPosition = hit.point;
            if(m_debugCamera && m_testSphere != null)
            {
                m_testSphere.transform.position = worldRotateTargetPosition;
            }


            // Get map Index  in pixels
            Vector2Int mapPixSize = MapManager.Instance().GetActiveView().GetBitmapSize();
            Bounds worldBounds = MapManager.Instance().GetActiveView().GetMeshBounds();
            Vector2 worldRotateTargetMapIndex = new Vector2((worldRotateTargetPosition.x - worldBounds.min.x) / (worldBounds.max.x - worldBounds.min.x) * mapPixSize.x,
                                                            (worldRotateTargetPosition.z - worldBounds.min.z) / (worldBounds.max.z - worldBounds.min.z) * mapPixSize.y);

            m_preCamTransform.position = -worldRotateTargetPosition;
            m_postCamTransform.position = worldRotateTargetPosition;
        }
    }

    public Vector3 GetMapPos()
    {
        return m_mapPos;
    }

    public float GetInclineScreenHeightRatio()
    {
        return m_inclineScreenHeightRatio;
    }

    public void SetInclineScreenHeightRatio(float aValue)
    {
        m_inclineScreenHeightRatio = aValue;
    }

    public void SetMapBounds(Bounds bounds)
    {
        // Recomputes aspect ratios and zoom limits from the current screen.
        CalcValues();
    }

    public void ResetCameraToViewCentre()
    {
        ViewConstructor view = MapManager.Instance().GetActiveView();
        if (view != null)
        {
            Bounds worldBounds = view.GetMeshBounds();
            m_mapPos = worldBounds.center;
            UpdateMapPosition();

            // Fits the view. For a 200x100 mesh on 1920x1080 with ratio 1.54: width =
            // 200*1080/1920*0.5 = 56.25 and height = 50/1.54 ≈ 32.5. Taking the smaller size,
            // 32.5, keeps the mesh covering the whole screen in both directions.
            float width = worldBounds.size.x * Screen.height / Screen.width * 0.5f;
            float inclineFactor = 1.0f / m_inclineScreenHeightRatio;
            float height = worldBounds.size.z / 2 * inclineFactor;
            if (m_isCompareCamera)
            {
                SetOrthoSize(m_minOrthoSize, true);
            }
            else
            {
                SetOrthoSize(Mathf.Min(width, height), true);
            }
        }
    }
    /// <summary>
    /// Map x goes to local x and map z to local y. Local z is left as it is.
    /// </summary>
    public void UpdateMapPosition()
    {
        Vector3 localPos = gameObject.transform.localPosition;
        localPos.x = m_mapPos.x;
        localPos.y = m_mapPos.z;
        gameObject.transform.localPosition = localPos;
    }

    public void UpdateGamePosition()
    {
        ViewConstructor view = MapManager.Instance().GetActiveView();
        if (view != null)
        {
            Bounds worldBounds = view.GetMeshBounds();
            // Bounds shrink by half the visible extent so the screen edge stays on the mesh.
            // Min/Max handle a view wider than the mesh: x bounds 0–100 with half width 60 give
            // limits 60 and 40, so x is clamped to [40, 60]. Without an active view the position
            // is applied unclamped.
            float mapMinX = worldBounds.min.x + halfScreenWidthInWorldUnits;
            float mapMaxX = worldBounds.max.x - halfScreenWidthInWorldUnits;
            float mapMaxZ = worldBounds.max.z - halfScreenHeightInWorldUnits;
            float mapMinZ = worldBounds.min.z + halfScreenHeightInWorldUnits;
            m_mapPos.x = Mathf.Clamp(m_mapPos.x, Mathf.Min(mapMinX, mapMaxX), Mathf.Max(mapMinX, mapMaxX));
            m_mapPos.z = Mathf.Clamp(m_mapPos.z, Mathf.Min(mapMinZ, mapMaxZ), Mathf.Max(mapMinZ, mapMaxZ));
        }
        UpdateMapPosition();
    }

    /// <summary>
    /// Counter that keeps underwater particles active for one more call after the scenario stops
    /// reporting zero. Particles are active while it is non-zero.
    /// </summary>
    private int m_disableWaterParticles = 0;
    private DistortionEffect m_waterDistortion = null;

    public void UnderwaterParticles(int aScenario, bool aDistortianFlag)
    {
        if(underwaterParticles != null)
        {
            // The distortion effect is looked up in the children once and then cached.
            if (m_waterDistortion == null)
            {
                m_waterDistortion = underwaterParticles.GetComponentInChildren<DistortionEffect>();
            }
            // If GetDestinoSalidaBuceo returns 0, the counter resets to 2, particles show, and
            // distortion follows aDistortianFlag. After that, one call leaves them active with
            // distortion off (2→1), and the next hides them (1→0).
            if (Globals.g_pMundo.GetDestinoSalidaBuceo(aScenario) == 0)
            {
                m_disableWaterParticles = 2;
                m_waterDistortion.enabled = aDistortianFlag;
            }
            else if (m_disableWaterParticles > 0)
            {
                --m_disableWaterParticles;
                m_waterDistortion.enabled = false;
            }
            underwaterParticles.SetActive(m_disableWaterParticles != 0);
        }
    }


    void Update()
    {
        // Runs every frame, debug or not, so UpdateWorldPos can restore the position after the
        // world changes.
        m_worldCameraPos = m_worldTransform.InverseTransformPoint(m_mapPos);

        // Outside debug mode the position is only reapplied, with no keys, focus or clamping.
        if (m_debugCamera)
        {
            bool keepFocusOnSpeed = (m_debugCamera == true) ? UpdateDebugKeys() : false;
            UpdateDebugTestSphere();
            UpdateDebugFocusObject();
            // Without an active view there are no bounds, so the frame ends before
            // UpdateMapPosition.
            if (MapManager.Instance() == null || MapManager.Instance().GetActiveView() == null)
            {
                return;
            }
            Bounds worldBounds = MapManager.Instance().GetActiveView().GetMeshBounds();
            float mapMinX = worldBounds.min.x + halfScreenWidthInWorldUnits;
            float mapMaxX = worldBounds.max.x - halfScreenWidthInWorldUnits;
            float mapMaxZ = worldBounds.max.z - halfScreenHeightInWorldUnits;
            float mapMinZ = worldBounds.min.z + halfScreenHeightInWorldUnits;
            // Panning or a focus object clamps at once. Otherwise the position eases toward the
            // allowed range by deltaTime*4 of the gap, about 6.7% per frame at 60 fps.
            if (keepFocusOnSpeed || m_focusObject)
            {
                m_mapPos.x = Mathf.Clamp(m_mapPos.x, Mathf.Min(mapMinX, mapMaxX), Mathf.Max(mapMinX, mapMaxX));
                m_mapPos.z = Mathf.Clamp(m_mapPos.z, Mathf.Min(mapMinZ, mapMaxZ), Mathf.Max(mapMinZ, mapMaxZ));
            }
            else
            {
                float posX = Mathf.Clamp(m_mapPos.x, Mathf.Min(mapMinX, mapMaxX), Mathf.Max(mapMinX, mapMaxX));
                float posZ = Mathf.Clamp(m_mapPos.z, Mathf.Min(mapMinZ, mapMaxZ), Mathf.Max(mapMinZ, mapMaxZ));
                m_mapPos.x = Mathf.Lerp(m_mapPos.x, posX, Time.deltaTime * 4.0f);
                m_mapPos.z = Mathf.Lerp(m_mapPos.z, posZ, Time.deltaTime * 4.0f);
            }
        }

        UpdateMapPosition();
    }

    /// <summary>
    /// Period resets rotation and K/L turn around the map position at 50 degrees per second.
    /// Delete/PageDown and End/Home pan x and z, and keypad plus/minus zoom by 2 per second (10
    /// with left shift). Returns true only when a pan key moved the position.
    /// </summary>
    bool UpdateDebugKeys()
    {
        if (Input.GetKey(KeyCode.Period))
        {
            gameObject.transform.rotation = Quaternion.Euler(45, 0, 0);
        }
        float Speed = (50 * Time.deltaTime);
        if (Input.GetKey(KeyCode.K))
        {
            RotateAroundTarget();
            gameObject.transform.Rotate(new Vector3(0, Speed, 0), Space.World);
        }
        else if (Input.GetKey(KeyCode.L))
        {
            RotateAroundTarget();
            gameObject.transform.Rotate(new Vector3(0, -Speed, 0), Space.World);
        }
        if (MapManager.Instance() == null || MapManager.Instance().GetActiveView() == null)
        {
            return false;
        }
        bool keep_focus_on_speed = false;
        Bounds sizeBounds = MapManager.Instance().GetActiveView().GetMeshBounds();

        // A 400x200 mesh gives baseSpeed 100, so holding a pan key for one second moves 100 units.
        // Here panning is clamped to the raw bounds; Update later tightens it by the half-screen
        // extents.
        float baseSpeed = Mathf.Max(sizeBounds.size.x, sizeBounds.size.z) * 0.25f;
        if (Input.GetKey(KeyCode.Delete))
        {
            m_mapPos.x = Mathf.Clamp(m_mapPos.x - Time.deltaTime * baseSpeed, sizeBounds.min.x, sizeBounds.max.x);
            keep_focus_on_speed = true;
        }
        else if (Input.GetKey(KeyCode.PageDown))
        {
            m_mapPos.x = Mathf.Clamp(m_mapPos.x + Time.deltaTime * baseSpeed, sizeBounds.min.x, sizeBounds.max.x);
            keep_focus_on_speed = true;
        }
        if (Input.GetKey(KeyCode.End))
        {
            m_mapPos.z = Mathf.Clamp(m_mapPos.z - Time.deltaTime * baseSpeed, sizeBounds.min.z, sizeBounds.max.z);
            keep_focus_on_speed = true;
        }
        else if (Input.GetKey(KeyCode.Home))
        {
            m_mapPos.z = Mathf.Clamp(m_mapPos.z + Time.deltaTime * baseSpeed, sizeBounds.min.z, sizeBounds.max.z);
            keep_focus_on_speed = true;
        }
        // Zoom is clamped to the CalcValues limits before SetOrthoSize pushes it to all cameras.
        if (Input.GetKey(KeyCode.KeypadPlus))
        {
            float steep = Time.deltaTime * 2.0f;
            if (Input.GetKey(KeyCode.LeftShift))
            {
                steep *= 5.0f;
            }
            SetOrthoSize(Mathf.Clamp(m_orthoSize -= steep, m_minOrthoSize, m_maxOrthoSize), true);
        }
        else if (Input.GetKey(KeyCode.KeypadMinus))
        {
            float steep = Time.deltaTime * 2.0f;
            if (Input.GetKey(KeyCode.LeftShift))
            {
                steep *= 5.0f;
            }
            SetOrthoSize(m_orthoSize = Mathf.Clamp(m_orthoSize += steep, m_minOrthoSize, m_maxOrthoSize), true);
        }
        return keep_focus_on_speed;
    }
    void UpdateDebugTestSphere()
    {
        // Moves the optional test sphere to the point under the mouse, casting up to 1000 units
        // from the main camera.
        Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit hit, 1000.0f))
        {
            Vector3 targetWorldPos = hit.point;
            if (m_debugCamera && m_testSphere != null)
            {
                m_testSphere.transform.position = targetWorldPos;
            }

            // Get map Index  in pixels
            ViewConstructor view = MapManager.Instance().GetActiveView();
            if (view != null)
            {
                Vector2Int mapPixSize = view.GetBitmapSize();
                Bounds worldBounds = view.GetMeshBounds();

                Vector2 mapIndex = new Vector2((targetWorldPos.x - worldBounds.min.x) / (worldBounds.max.x - worldBounds.min.x) * mapPixSize.x,
                                               (targetWorldPos.z - worldBounds.min.z) / (worldBounds.max.z - worldBounds.min.z) * mapPixSize.y);
            }
        }
    }

    void UpdateDebugFocusObject()
    {
        // Focus is dropped while MapManager reports the view rotating. Otherwise m_mapPos takes
        // the object's world position each frame.
        if (MapManager.Instance().isViewRotating())
            m_focusObject = null;

        if (m_focusObject)
        {
            m_mapPos = m_focusObject.transform.position;
        }
    }

    public bool isWorldPointInViewport(Vector3 aPos)
    {
        // Rect.Contains tests only viewport x and y, not depth. A value of exactly 1 in x or y
        // counts as outside.
        Rect rect = new Rect(0, 0, 1, 1);
        Vector3 viewPortpoint = m_MainCamera.WorldToViewportPoint(aPos);
        if (rect.Contains(viewPortpoint))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both static properties read through the current instance, so a MapCamera must exist.
    /// </summary>
    public static RenderTexture screenRenderTexture { get { return s_instance.m_renderTexture; } }
    [SerializeField] RenderTexture m_renderTexture;

    public static RenderTexture shadowRenderTexture { get { return s_instance.m_shadowRenderTexture; } }
    [SerializeField] RenderTexture m_shadowRenderTexture;


    float WidthDivHeightRatio;
    float HeightDivWidthRatio;
    /// <summary>
    /// Half the visible area in world units. Only SetOrthoSize recomputes them; Update and
    /// UpdateGamePosition subtract them from the mesh bounds.
    /// </summary>
    float halfScreenWidthInWorldUnits;
    float halfScreenHeightInWorldUnits;

    /// <summary>
    /// Returns the size held before the call. Acts only when aSize or the main camera differs from
    /// m_orthoSize. Without aForceValue it moves toward aSize by deltaTime*2 of the gap, about 3.3%
    /// per call at 60 fps.
    /// </summary>
    public float SetOrthoSize(float aSize, bool aForceValue)
    {
        float ret = m_orthoSize;
        if(m_orthoSize != aSize || m_orthoSize != m_MainCamera.orthographicSize)
        {
            // prevScale starts at float.MaxValue as an unset marker, so the first call seeds it
            // from the camera.
            if (prevScale == float.MaxValue)
                prevScale = m_MainCamera.orthographicSize;

            // scaleSpeed becomes 2 if the camera shrank since the previous call, otherwise 4.
            scaleSpeed = m_MainCamera.orthographicSize < prevScale ? 2 : 4;
            prevScale = m_MainCamera.orthographicSize;
            aSize = aForceValue ? aSize : Mathf.Lerp(prevScale, aSize, Time.deltaTime * 2.0f);

            m_orthoSize = aSize;

            m_MainCamera.orthographicSize = aSize;
            m_WorldCamera.orthographicSize = m_MainCamera.orthographicSize;
            m_shadowCamera.orthographicSize = m_MainCamera.orthographicSize;
            m_forgroundCamera.orthographicSize = m_MainCamera.orthographicSize;
            m_depthCamera.orthographicSize = m_MainCamera.orthographicSize;
            // The shadow render-texture camera gets 28 units more than the others.
            m_shadowRenderTextureCamera.orthographicSize = m_MainCamera.orthographicSize + 28;
            // Width comes from the aspect ratio, depth from the incline ratio, both from the
            // stored size.
            halfScreenWidthInWorldUnits = m_orthoSize * WidthDivHeightRatio;
            halfScreenHeightInWorldUnits = m_orthoSize * m_inclineScreenHeightRatio;
        }
        return ret;
    }
    /// <summary>
    /// Writes local coordinates directly, bypassing m_mapPos, so the next UpdateMapPosition call
    /// overwrites them.
    /// </summary>
    public void SetCamPosX(float aPosX)
    {
        Vector3 localPos = gameObject.transform.localPosition;
        localPos.x = aPosX;
        gameObject.transform.localPosition = localPos;
    }

    public void SetCamPosY(float aPosY)
    {
        Vector3 localPos = gameObject.transform.localPosition;
        localPos.y = aPosY;
        gameObject.transform.localPosition = localPos;
    }

    public float scaleSpeed;
    /// <summary>
    /// Equals float.MaxValue, the unset marker SetOrthoSize checks.
    /// </summary>
    public float prevScale = 3.4028235E+38f;
}

/// <summary>
/// OnPreCull reaches only scripts on a camera object. Before each cull it updates underwater
/// particles for the selected world viewer's scenario, then tells LaserInstance whether that viewer
/// is 3D (false if none is selected).
/// </summary>
[RequireComponent(typeof(Camera))]
public class MapCameraMainCamera : MonoBehaviour
{
    private void OnPreCull()
    {
        if (MapCamera.Instance() != null && Globals.g_pJuego != null && Globals.g_pJuego.GetGestorVentanasVisor() != null)
        {
            bool is3d = false;
            CVentanaVisorMundo world = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            if (world != null)
            {
                MapCamera.Instance().UnderwaterParticles(world.GetEscenario(), true);
                is3d = world.Is3D();
            }
            LaserInstance.OnRender(is3d);
        }
    }
}
