/*
 * Scene root for the game world, kept as one static instance; Awake looks up the layer indices
 * once and turns on the default reflection probe. UpdateView rotates and positions this transform
 * each time it is called. In 3D it eases toward the angle of the game's world view; in 2D it
 * copies the active map view's angle and origin. It then publishes the rotation and its inverse as
 * statics. The lighting methods switch between a single active interior lighting prefab and the
 * exterior settings from MapData, with the reflection probe and ambient colour following. The
 * interior settings can be saved, and later restored around hiding an interior model.
 */
using UnityEngine;

public class World : MonoBehaviour
{
    private static World s_instance;
    /// <summary>
    /// -1 means no scenario has been seen yet. Any mismatch makes the next 3D UpdateView jump
    /// straight to the target angle; FlushSmoothRotation sets it back to -1.
    /// </summary>
    private int m_currentScenario = -1;

    public Shader m_maskShader = null;
    public Shader m_maskOutlineShader = null;
    public Shader m_maskOutlineFlatShader = null;
    public Shader m_maskOutlineInteriorShader = null;
    public Shader m_maskAlphaBlendShader = null;
    public Shader m_maskAlphaBlendNoZShader = null;
    public Shader m_maskAlphaCutoutShader = null;
    public Shader m_maskBackgroundShader = null;
    public ReflectionProbe m_reflectionProbe = null;
    public Camera m_mainCamera = null;
    public Camera m_modelShadowCamera = null;
    public Camera m_depthBufferCamera = null;

    /// <summary>
    /// Layer indices from LayerMask.NameToLayer, which gives -1 for an undefined name. Only the
    /// first instance's Awake sets them.
    /// </summary>
    public static int layerMaskShadow;
    public static int layerMaskModel;
    public static int layerMaskInterior;
    public static int layerMaskInteriorParticles;
    public static int layerMaskDepthTest;

    /// <summary>
    /// Smoothing time in seconds and speed cap in degrees per second for SmoothDampAngle.
    /// </summary>
    private const float ROTATION_DAMPING = 0.1f;
    private const float ROTATION_MAX_SPEED = 600.0f;
    private float m_currentAngle;
    private float m_currentVelocity;
    public static Quaternion s_worldRotation;
    public static Quaternion s_invWorldRotation;

    public GameObject m_currentLightingPrefab;

    private ReflectionProbe m_currentProbe = null;

    private MbiInstance m_lastInternalMbiInstance = null;
    private GameObject m_lastInternalLightPrefab = null;
    private Color m_lastInternalLightColor;

    void Awake()
    {
        // A second World destroys only this component, not its GameObject.
        if (!s_instance)
        {
            s_instance = this;
            layerMaskShadow = LayerMask.NameToLayer("ReceiveShadows");
            layerMaskModel = LayerMask.NameToLayer("Models");
            layerMaskInterior = LayerMask.NameToLayer("Interior");
            layerMaskInteriorParticles = LayerMask.NameToLayer("InteriorParticles");
            layerMaskDepthTest = LayerMask.NameToLayer("DepthTest");

            // Null makes SetReflectionProbe fall back to m_reflectionProbe and enable it.
            SetReflectionProbe(null);
        }
        else
        {
            Destroy(this);
        }
    }

    public static bool HasInstance()
    {
        return s_instance != null ? true : false;
    }

    public static World Instance()
    {
        return s_instance;
    }

    public void UpdateView()
    {
        float angle = 0.0f;
        Vector3 origin = Vector3.zero;
        // The game may not exist yet, so the visor is looked up only when it does.
        CVisorMundo worldVisor = Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo() : null;
        if (MapManager.Instance().Is3D())
        {
            if (Globals.g_pJuego != null)
            {
                // Interpolate rotation.
                var degrees = (worldVisor.GetGiro().GetGrados() + 360.0f) % 360.0f;
                // The visor angle is normalized to 0–360, so -90 becomes 270. When the scenario
                // changes, the eased angle jumps there directly instead of turning toward it.
                if (m_currentScenario != worldVisor.GetEscenario())
                {
                    m_currentScenario = worldVisor.GetEscenario();
                    m_currentAngle = degrees;
                }

                // GetKeyDown is true only on the frame Shift is pressed, so the 1200
                // degrees-per-second cap applies for that single frame.
                float maxSpeed = Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) ? 1200.0f : ROTATION_MAX_SPEED;
                // SmoothDampAngle can return a value outside 0–360; for example, -10 plus 360, mod
                // 360, gives 350.
                m_currentAngle = (Mathf.SmoothDampAngle(m_currentAngle, degrees, ref m_currentVelocity, ROTATION_DAMPING, maxSpeed) + 360.0f) % 360.0f;
                angle = m_currentAngle;
            }
        }
        else
        {
            // In 2D the map view supplies the angle and origin. The map camera's own Y rotation is
            // reset to 0, leaving the turning to this transform.
            if (MapData.Instance().GetMapIndex() >= 0 && MapManager.Instance().GetActiveView() != null)
            {
                angle = MapManager.Instance().GetActiveView().getGiro();
                origin = MapManager.Instance().GetActiveView().getOriginWorldPos();
                MapCamera.Instance().SetRotateY(0.0f);
            }
        }
        // Both statics are rewritten on every call, with angle 0 when no branch set it.
        s_worldRotation = Quaternion.Euler(0.0f, angle, 0.0f);
        s_invWorldRotation = Quaternion.Inverse(s_worldRotation);

        gameObject.transform.rotation = s_worldRotation;
        gameObject.transform.position = origin;
        // The visor's per-frame values are computed after the transform has moved, whenever a game
        // exists.
        if (worldVisor != null)
        {
            worldVisor.CalcPerFrameValues();
        }
    }

    public void FlushSmoothRotation()
    {
        m_currentScenario = -1;
    }

    public CBicho debugGetObjectBicho(string aName)
    {
        // Find with a plain name searches direct children only.
        Transform child = transform.Find(aName);
        if (child && child.GetComponent<AbiInstance>())
        {
            return child.GetComponent<AbiInstance>().getBicho();
        }
        return null;
    }

    public void SetExteriorLighting(bool aForceSetting = false)
    {
        // Without aForceSetting, nothing happens when no interior lighting is active.
        if (m_currentLightingPrefab == null && !aForceSetting)
        {
            return;
        }

        if (m_currentLightingPrefab != null)
        {
            m_currentLightingPrefab.SetActive(false);
        }
        m_currentLightingPrefab = null;

        // MapData supplies the exterior probe and ambient colour; a null probe falls back to the
        // default one.
        SetReflectionProbe(MapData.Instance().GetReflectionProbe());
        SetAmbientColor(MapData.Instance().GetAmbientColor());
    }

    public void ClearInteriorLighting(GameObject aLightingPrefab)
    {
        // Switches to exterior only if the given prefab is the one currently active.
        if (aLightingPrefab == m_currentLightingPrefab)
        {
            SetExteriorLighting();
        }
    }

    public bool SetInteriorLighting(GameObject aLightingPrefab, Color anAmbientColor, bool aForceSetting = false)
    {
        // A null prefab means exterior lighting and still returns true.
        if (aLightingPrefab == null)
        {
            SetExteriorLighting();
            return true;
        }

        // The same prefab without aForceSetting returns false and changes nothing, not even the
        // ambient colour.
        if (aLightingPrefab != m_currentLightingPrefab || aForceSetting)
        {
            if (m_currentLightingPrefab != null)
            {
                m_currentLightingPrefab.SetActive(false);
            }
            m_currentLightingPrefab = aLightingPrefab;
            m_currentLightingPrefab.SetActive(true);

            ReflectionProbe probe = m_currentLightingPrefab.GetComponentInChildren<ReflectionProbe>();
            // A prefab without a probe leaves the current probe enabled.
            if (probe)
            {
                SetReflectionProbe(probe);
            }

            SetAmbientColor(anAmbientColor);
            return true;
        }
        return false;
    }

    public void SetInteriorBackground(Color aBackgroundColor)
    {
        m_modelShadowCamera.backgroundColor = aBackgroundColor;
    }

    public void ClearInteriorBackground()
    {
        m_modelShadowCamera.backgroundColor = Color.black;
    }

    /// <summary>
    /// Keeps one probe enabled among those passed through here: the previous probe is disabled
    /// before the new one is enabled, and null selects m_reflectionProbe.
    /// </summary>
    private void SetReflectionProbe(ReflectionProbe aProbe)
    {
        if (aProbe == null)
        {
            aProbe = m_reflectionProbe;
        }

        if (aProbe != m_currentProbe)
        {
            if (m_currentProbe != null)
            {
                m_currentProbe.enabled = false;
            }
            m_currentProbe = aProbe;
            if (aProbe != null)
            {
                aProbe.enabled = true;
            }
        }
    }

    public void SetAmbientColor(Color aColor)
    {
        RenderSettings.ambientLight = aColor;
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Records the interior model, the active lighting prefab and the ambient colour for
    /// RestoreInternalLightSettings.
    /// </summary>
    public void SaveInteralLightSettings(MbiInstance anMbi)
    {
        m_lastInternalMbiInstance = anMbi;
        m_lastInternalLightPrefab = m_currentLightingPrefab;
        m_lastInternalLightColor = RenderSettings.ambientLight;
    }

    public bool DisableInterior()
    {
        // Returns true only when it actually hid an interior that was visible.
        if (m_lastInternalMbiInstance != null && m_lastInternalMbiInstance.IsRendererEnabled() == true)
        {
            m_lastInternalMbiInstance.SetRendererEnabled(false);
            return true;
        }

        return false;
    }

    public void EnableInterior(bool aSetting)
    {
        // Only ever enables the interior; a false argument does nothing.
        if (aSetting && m_lastInternalMbiInstance != null)
        {
            m_lastInternalMbiInstance.SetRendererEnabled(aSetting);
        }
    }

    public bool RestoreInternalLightSettings()
    {
        // Restores the lighting only while the saved interior is visible. A saved null prefab
        // makes SetInteriorLighting switch to exterior.
        if (m_lastInternalMbiInstance != null && m_lastInternalMbiInstance.IsRendererEnabled() == true)
        {
            SetInteriorLighting(m_lastInternalLightPrefab, m_lastInternalLightColor);
            return true;
        }
        return false;
    }
}
