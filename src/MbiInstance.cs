/*
 * Shows one interior model for one scenario, either in the main view or inside a
 * picture-in-picture camera. Init sets it up hidden with its own lighting object. Update then
 * checks the selected world viewer's scenario and PipManager's state each frame, and switches
 * between showing in the scene, acting as pip camera callbacks and staying hidden. A renderer is
 * visible only when m_rendererEnabled is set and its bit in m_enableChildren is set, and changes
 * go through SetRendererEnabled. The pip pre- and post-render methods save the world's active
 * interior lighting, apply this interior's lighting, then restore the saved lighting, so each pre
 * call needs its matching post call.
 */
using UnityEngine;

public class MbiInstance : MonoBehaviour, IPipInteriorCallbacks, PipRenderTargetSupport
{
    MbiPrefab m_prefab;
    int m_scenario;
    Renderer[] m_renderers;
    GameObject m_lightingInstance;
    bool m_isEnabledInPip;
    bool m_isEnabledInScene;
    /// <summary>
    /// Bit i gates renderer i of m_renderers. Only the first 32 renderers have a bit, because the
    /// shifting mask reaches zero after that, so later renderers stay off whenever the mask is
    /// applied.
    /// </summary>
    uint m_enableChildren;
    bool m_rendererEnabled;
    /// <summary>
    /// Lighting prefab and ambient colour that were active before a pip render replaced them. The
    /// pre-render methods set them, and the post-render methods restore and then clear them.
    /// </summary>
    GameObject m_saveLightingPrefab;
    Color m_saveLightingColor;

    public void Init(MbiPrefab aPrefab, int aScenario)
    {
        // Only the first call does anything; later calls with another prefab or scenario are
        // ignored.
        if (m_prefab == null)
        {
            m_prefab = aPrefab;
            gameObject.name = m_prefab.name;
            m_scenario = aScenario;
            m_renderers = GetComponentsInChildren<Renderer>();
            foreach(var r in m_renderers)
            {
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                r.enabled = false;
                r.transform.localEulerAngles = new Vector3(-90, 180, 0);
            }
            m_rendererEnabled = false;

            transform.localScale = OriginalGame.Instance().m_interiorScale;
            transform.localPosition = aPrefab.m_geometryPos;

            // This copy of the lighting prefab starts inactive under this instance and is passed
            // to World's interior lighting calls whenever the interior is shown.
            m_lightingInstance = GameObject.Instantiate(aPrefab.m_lightingPrefab);
            m_lightingInstance.tag = "MBI";
            m_lightingInstance.SetActive(false);
            m_lightingInstance.transform.SetParent(gameObject.transform);
            m_lightingInstance.transform.localPosition = m_prefab.m_lightingPos;
            // All bits are set, so every renderer (up to 32) is allowed until SetChildrenActive
            // changes the mask.
            m_enableChildren = uint.MaxValue;
            DisableInstance();
        }
    }

    public void DestroyMe()
    {
        // Pip callbacks are dropped first, before the world's interior lighting and background are
        // cleared and both objects are destroyed.
        DisablePip();
        World.Instance().ClearInteriorLighting(m_lightingInstance);
        World.Instance().ClearInteriorBackground();
        GameObject.Destroy(m_lightingInstance);
        GameObject.Destroy(gameObject);
    }

    public void Update()
    {
        // While PipRenderTarget is locked, no visibility, layer or lighting change happens this
        // frame.
        if (PipRenderTarget.isLocked)
        {
            return;
        }
        CVentanaVisorMundo aViewMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        // Shown in the main scene only when the selected world viewer's scenario is this one.
        m_isEnabledInScene = aViewMundo.GetEscenario() == m_scenario;
        if(m_isEnabledInScene)
        {
            // Moving from pip into the scene drops the pip callbacks and takes the scene layer,
            // lighting and background.
            if (m_isEnabledInPip)
            {
                m_isEnabledInPip = false;
                DisablePip();
                EnableInstance();
            }
            // Once EnableInstance has run, later frames only re-apply lighting. EnableLighting
            // sets the background and saves settings only when World accepts the lighting.
            if (!m_rendererEnabled)
            {
                EnableInstance();
            } 
            else
            {
                EnableLighting();
            }
            // When a pip also shows this scenario while it is in the scene, PipManager is told to
            // use the normal interior layer for it.
            if (PipManager.IsScenarioEnabled(m_scenario, -1))
            {
                PipManager.SetLayer(m_scenario, World.layerMaskInterior);
            }
        }
        else if (!m_isEnabledInPip)
        {
            // Outside the scene, a pip that starts showing this scenario gets this object as its
            // camera callbacks.
            m_isEnabledInPip = PipManager.IsScenarioEnabled(m_scenario, -1);
            if (m_isEnabledInPip)
            {
                EnablePip();
            }
        }
        else
        {
            // Re-checked each frame; the callbacks are removed as soon as PipManager stops showing
            // the scenario.
            m_isEnabledInPip = PipManager.IsScenarioEnabled(m_scenario, -1);
            if (!m_isEnabledInPip)
            {
                DisablePip();
            }
        }
        // Hidden only when neither the scene nor a pip shows the scenario. The m_rendererEnabled
        // check stops the clear calls from repeating every frame.
        if (!m_isEnabledInScene && !m_isEnabledInPip && m_rendererEnabled)
        {
            DisableInstance();
        }
    }

    void EnableInstance()
    {
        SetRendererEnabled(true);
        World aWorld = World.Instance();
        GameToUnity.SetLayer(gameObject, World.layerMaskInterior);
        aWorld.SetInteriorLighting(m_lightingInstance, m_prefab.m_sceneColor, false);
        aWorld.SetInteriorBackground(m_prefab.m_sceneBackground);
        aWorld.SaveInteralLightSettings(this);
    }

    void DisableInstance()
    {
        SetRendererEnabled(false);
        World.Instance().ClearInteriorLighting(m_lightingInstance);
        World.Instance().ClearInteriorBackground();
    }

    void EnableLighting()
    {
        World aWorld = World.Instance();
        if (aWorld.SetInteriorLighting(m_lightingInstance, m_prefab.m_sceneColor, false))
        {
            aWorld.SetInteriorBackground(m_prefab.m_sceneBackground);
            aWorld.SaveInteralLightSettings(this);
        }
    }

    public bool IsRendererEnabled()
    {
        return m_rendererEnabled;
    }

    public void SetRendererEnabled(bool aSetting)
    {
        // Does nothing when the setting is unchanged, so a new m_enableChildren needs
        // m_rendererEnabled reset first, as SetChildrenActive does. Example: mask 0b101 with
        // aSetting true turns on renderers 0 and 2 and leaves 1 off.
        if (aSetting != m_rendererEnabled)
        {
            m_rendererEnabled = aSetting;
            uint mask = 1;
            foreach(var r in m_renderers)
            {
                r.enabled = aSetting && ( ( m_enableChildren & mask ) != 0 );
                mask <<= 1;
            }
        }
    }

    void EnablePip()
    {
        if (m_isEnabledInScene)
        {
            GameToUnity.SetLayer(gameObject, PipManager.GetInteriorLayer());
        }
        // Registers this object as the IPipInteriorCallbacks for the scenario; DisablePip passes
        // null to remove it.
        PipManager.SetCameraCallbacks(m_scenario, this);
    }

    void DisablePip()
    {
        PipManager.SetCameraCallbacks(m_scenario, null);
    }

    // PipInteriorCallbacks
    public void PipInteriorPreRender()
    {
        // Renderers are forced on even when the scene does not show this scenario, and the object
        // moves to the pip interior layer for this render.
        SetRendererEnabled(true);
        GameToUnity.SetLayer(gameObject, PipManager.GetInteriorLayer());
        // The active lighting is saved before being replaced so PipInteriorPostRender can put it
        // back.
        m_saveLightingPrefab = World.Instance().m_currentLightingPrefab;
        m_saveLightingColor = RenderSettings.ambientLight;
        World.Instance().SetInteriorLighting(m_lightingInstance, m_prefab.m_sceneColor, false);
    }
    public void PipInteriorPostRender()
    {
        // The layer goes back to the scene interior layer only when the scene also shows this
        // scenario; otherwise it stays on the pip layer.
        if (m_isEnabledInScene)
        {
            GameToUnity.SetLayer(gameObject, World.layerMaskInterior);
        }
        World.Instance().SetInteriorLighting(m_saveLightingPrefab, m_saveLightingColor, false);
        m_saveLightingPrefab = null;
    }

    public int GetChildIndex(string aName)
    {
        for (var i = 0; i < m_renderers.Length; ++i)
        {
            // Case-insensitive match on renderer object names. The index returned is the bit
            // position in m_enableChildren.
            if (string.Compare(aName, m_renderers[i].name, true) == 0)
            {
                return i;
            }
        }
        return 31; // m_enableChildren is an uint, so how many children can be enabled/disabled is limited by that number
    }

    public void SetChildrenActive(uint[] aBloquesActivos)
    {
        // Only the first array element is read, as the mask for up to 32 renderers.
        if (aBloquesActivos[0] != m_enableChildren)
        {
            m_enableChildren = aBloquesActivos[0];
            if (m_rendererEnabled)
            {
                // Clearing the flag first gets past SetRendererEnabled's no-change check, so the
                // new mask reaches renderers that are already showing.
                m_rendererEnabled = false;
                SetRendererEnabled(true);
            }
        }
    }

    // PipRenderTargetSupport
    public void PrePipObjectiveRender(int aScenario)
    {
        // Only the instance for the objective's scenario shows; every other instance hides its
        // renderers for this render.
        bool isSelectedScenario = aScenario == m_scenario;
        SetRendererEnabled(isSelectedScenario);
        if(isSelectedScenario)
        {
            GameToUnity.SetLayer(gameObject, World.layerMaskInterior);
            m_saveLightingPrefab = World.Instance().m_currentLightingPrefab;
            m_saveLightingColor = RenderSettings.ambientLight;
            World.Instance().SetInteriorLighting(m_lightingInstance, m_prefab.m_sceneColor, false);
        }
    }
    public void PostPipObjectiveRender(int aScenario)
    {
        // Restores only for the matching scenario, like PrePipObjectiveRender, so both must be
        // called with the same scenario.
        if (aScenario == m_scenario)
        {
            World.Instance().SetInteriorLighting(m_saveLightingPrefab, m_saveLightingColor, false);
            m_saveLightingPrefab = null;
        }
    }
}
