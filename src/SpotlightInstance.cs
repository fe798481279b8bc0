/*
 * Mirrors a game spotlight into Unity light, flare and glow objects and hides it per camera.
 * Update places and aims the light and records whether its scenario shows in the main view or in a
 * picture-in-picture view. CameraPreCull, hooked into Camera.onPreCull while enabled, reads those
 * two flags before each camera culls.
 */
using UnityEngine;

public class SpotlightInstance : MonoBehaviour
{
    public Light m_unitySpotlight;
    public LensFlare m_unityLensFlare;
    public Transform m_unityLightGlow;                //The bitmap was created and centered -1.2 in Z, so we are somewhat close to center.
    private bool m_isVisibleMain;
    private bool m_isVisiblePip;
    private float m_initialIntensity;
    private UnityEngine.Light m_light;

    public float m_rangeScale = 1.3f;
    public float m_angleScale = 1.0f;
    public Vector2 m_flareRange = new Vector2(1.0f, 2.0f);
    private CFocoLogico m_gameSpotlight;

    private const float DISTANCIA_GLOW_FOCO = 1.2f;       //carefull, magic number
    private const float OFFSET_GLOW_FOCO_Z = 0.2f;       //carefull, magic number

    private void Awake()
    {
        m_light = GetComponentInChildren<Light>();
    }

    private void Start()
    {
        m_initialIntensity = m_unitySpotlight.intensity;
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so the static event does not keep calling a
        // disabled or destroyed component.
        Camera.onPreCull += CameraPreCull;
    }

    private void OnDisable()
    {
        Camera.onPreCull -= CameraPreCull;
    }

    public void SetGameSpotlight(CFocoLogico aGameSpotlight)
    {
        m_gameSpotlight = aGameSpotlight;
    }

    void Update()
    {
        if (OriginalGame.isLoadingMissionUpdate())
        {
            return;
        }

        if (m_gameSpotlight != null && m_gameSpotlight.EstaIluminando())
        {
            if (m_light)
            {
                m_light.enabled = true;     //FocoLogicoTieneQueLuchar
            }
            var visor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            int escenario = m_gameSpotlight.GetNumEscenario();
            m_isVisibleMain = OriginalGame.IsScenarioVisibleSafe(escenario);
            m_isVisiblePip = PipManager.IsScenarioEnabled(escenario);
            if (m_isVisibleMain || m_isVisiblePip)
            {
                TVector3 gameLightPos = m_gameSpotlight.GetPos();
                bool hasGlow = m_gameSpotlight.HasGlowPos();
                if (hasGlow)
                {
                    gameLightPos = m_gameSpotlight.GetGlowPos();
                }

                // A glow position selects m_flareRange.y, otherwise .x; flare brightness and glow
                // scale are written only when that value changes.
                float flareRange = hasGlow ? m_flareRange.y : m_flareRange.x;
                if (flareRange != m_unityLensFlare.brightness)
                {
                    m_unityLensFlare.brightness = flareRange;
                    m_unityLightGlow.localScale = new Vector3(flareRange, flareRange, flareRange);
                }

                TVector3 gameLightTargetPos = m_gameSpotlight.GetPosTarget();
                // Lowers the target by GetRadio(); the same value also sets spotAngle below.
                gameLightTargetPos.z -= m_gameSpotlight.GetRadio();

                float worldScale = OriginalGame.Instance().m_worldScale;
                // Game z is up, so y and z are swapped before scaling to Unity units.
                Vector3 unityLightPos = new Vector3(gameLightPos.x, gameLightPos.z, gameLightPos.y) * worldScale;
                Vector3 unityLightTarget = new Vector3(gameLightTargetPos.x, gameLightTargetPos.z, gameLightTargetPos.y) * worldScale;

                Quaternion newLookRotation = Quaternion.LookRotation(unityLightTarget - unityLightPos);
                // With a glow, the light moves 1.2 units forward along its aim and 0.2 up so it
                // sits near the glow; range below is measured from this moved point.
                if (hasGlow)
                {
                    unityLightPos += newLookRotation * Vector3.forward * DISTANCIA_GLOW_FOCO;
                    unityLightPos.y += OFFSET_GLOW_FOCO_Z;
                }
                transform.localPosition = unityLightPos;
                transform.localRotation = newLookRotation;
                // Example: 10 units to the target with m_rangeScale 1.3 gives a range of 13.
                m_unitySpotlight.range = (unityLightTarget - unityLightPos).magnitude * m_rangeScale;
                m_unitySpotlight.spotAngle = m_gameSpotlight.GetRadio() * m_angleScale;

            }
        }
        else
        {
            if (m_light)
            {
                m_light.enabled = false;    //FocoLogicoTieneQueLuchar
            }
        }

    }


    /// <summary>
    /// Runs before each camera culls, so one spotlight can be active for the main camera and
    /// inactive for a Pip camera in the same frame. Only cameras whose culling mask contains the
    /// spotlight's layer are affected; layer 8, for example, gives mask 256.
    /// </summary>
    public void CameraPreCull(Camera cam)
    {
        if (OriginalGame.isLoadingMissionUpdate())
        {
            return;
        }
        int mask = 1 << m_unitySpotlight.gameObject.layer;
        if ((cam.cullingMask & mask) != 0)
        {
            if (PipManager.IsPipCamera(cam))
            {
                // SetActive is called only when the state changes.
                if (m_isVisiblePip != m_unitySpotlight.gameObject.activeSelf)
                {
                    m_unitySpotlight.gameObject.SetActive(m_isVisiblePip);
                }
            }
            else
            {
                if (m_isVisibleMain != m_unitySpotlight.gameObject.activeSelf)
                {
                    m_unitySpotlight.gameObject.SetActive(m_isVisibleMain);
                }
            }
        }
    }
}
