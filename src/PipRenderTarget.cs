/*
 * Renders a still image of a game state into its own RenderTexture. RenderObjective starts a
 * coroutine only when the state differs from the previous one. Each task takes a ticket from a
 * static queue shared by every instance, so tasks run one at a time in request order. The first
 * pending task pauses time, game updates and cameras, and the last to finish resumes them. A task
 * switches the shared viewer, map camera and world transform to the requested scenario and view,
 * draws the mask cameras and then the render cameras into the texture, and restores everything,
 * reloading the previous scenario if it changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PipRenderTarget : MonoBehaviour {
    [Header("Texture target details")]
    public int m_width = 200;
    public int m_height = 200;

    [Header("Render settings")]
    public float m_zoomScale = 50f;
    /// <summary>
    /// Multiplies the map camera's incline height ratio during a render. Entries in
    /// m_bodgeBoundsOverrides can replace it for a given map and objective.
    /// </summary>
    public float m_bodgeBoundsScale = 1.2f;

    [SerializeField]
    BodgePerObjective[] m_bodgeBoundsOverrides;

    [System.Serializable]
    public struct BodgePerObjective{
        public MapData.MapID m_mapId;
        public uint m_objectiveIndex;
        public float m_bodgeBoundsScale;

        /// <summary>
        /// Returns aCurrentBodgeScale unchanged unless both the objective index and the current map
        /// match this entry. Over a loop of entries, the last match therefore wins.
        /// </summary>
        public float GetBodgeScale(float aCurrentBodgeScale, uint anObjectiveIndex) {
            if(anObjectiveIndex != m_objectiveIndex || MapData.Instance().GetMapIndex() != (int)m_mapId) {
                return aCurrentBodgeScale;
            }

            return m_bodgeBoundsScale;
        }
    }

    [Header("Objective settings")]
    public bool m_secondaryWindow;

    [Header("Current target")]
    public RenderTexture m_renderTexture;
    
    List<Camera> m_maskCameras = new List<Camera>();
    List<Camera> m_renderCameras = new List<Camera>();

    /// <summary>
    /// Ticket counters: s_lockEndId is the next ticket to hand out, and s_lockStartId is the ticket
    /// now allowed to run. Equal values mean no task is pending.
    /// </summary>
    static uint s_lockStartId = 0;
    static uint s_lockEndId = 0;

    Pip.GameState m_oldState;

    uint m_renderTaskLockId = 0;

    /// <summary>
    /// Snapshot of the cameras switched off by SetGameCamerasActive(false), used again by the
    /// matching true call.
    /// </summary>
    static Camera[] s_enabledCameras;

    public static bool isLocked {
        get { return s_lockStartId != s_lockEndId;  }
    }
    private void Start() {
        //create our render texture.
        RenderTextureDescriptor desc = new RenderTextureDescriptor(m_width, m_height);
        desc.autoGenerateMips = false;
        desc.colorFormat = RenderTextureFormat.ARGB32;

        m_renderTexture = new RenderTexture(desc);
        MapCamera mapCam = MapCamera.Instance();

        m_renderCameras.Add(mapCam.m_MainCamera);
        m_renderCameras.Add(mapCam.m_shadowCamera);
        m_renderCameras.Add(mapCam.m_forgroundCamera);
        m_renderCameras.Add(mapCam.m_depthCamera);

        // Sorted by ascending depth, so lower-depth cameras render first.
        m_renderCameras.Sort((x, y) => x.depth.CompareTo(y.depth));

        m_maskCameras.Add(mapCam.m_WorldCamera);
        m_maskCameras.Add(mapCam.m_shadowRenderTextureCamera);

        m_maskCameras.Sort((x, y) => x.depth.CompareTo(y.depth));
    }

    public void Render() {
        // Mask cameras render with the aspect forced to the texture's (200 by 200 gives 1), and
        // the override is set back to 0 afterwards.
        MaskCamera.s_overrideAspect = m_width / ((float)m_height);

        foreach (Camera cam in m_maskCameras) {
            cam.Render();
        }

        MaskCamera.s_overrideAspect = 0f;

        foreach (Camera cam in m_renderCameras) {
            // Each render camera targets the texture only for its own Render call.
            cam.targetTexture = m_renderTexture;
            cam.Render();
            cam.targetTexture = null;
        }
    }

    public void RenderObjective(Pip.GameState aState) {
        // Equal states are ignored, so repeated calls with the same state queue no work.
        if (aState.IsDifferent(m_oldState)) {
            m_oldState = aState;

            // The ticket has to be taken before the coroutine starts, because its first step reads
            // m_renderTaskLockId.
            StartRenderTask();

            StartCoroutine(RenderObjectiveTask(aState));
        }
    }

    void StartRenderTask() {
        // Only the first of overlapping tasks pauses the game; later ones just take a ticket.
        if (!isLocked) {            
            Time.timeScale = 0f;
            
            OriginalGame.PauseGameUpdate(true);            
            SetGameCamerasActive(false);
        }

        // For example, two requests take tickets 0 and 1, leaving end at 2. The second runs once
        // the first's EndRenderTask raises start to 1.
        m_renderTaskLockId = s_lockEndId;
        s_lockEndId++;
    }

    void EndRenderTask() {
        // Advancing start releases the next waiting task. The game resumes only when no ticket is
        // left.
        s_lockStartId++;

        if (!isLocked) {            

            Time.timeScale = 1f;
            OriginalGame.PauseGameUpdate(false);            
            SetGameCamerasActive(true);
        }
    }

    IEnumerator RenderObjectiveTask(Pip.GameState aState) {
        uint lockId = m_renderTaskLockId;
        // Waits until this task's ticket is the one allowed to run.
        yield return new WaitUntil(() => lockId == s_lockStartId);

        int currentScenario = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario();

        if(currentScenario != aState.m_scenario) {
            yield return StartCoroutine(LoadScenario(aState.m_scenario));
        }

        yield return new WaitForEndOfFrame();

        Globals.g_pMundo.GetDescEscenario(aState.m_scenario).CargaDatosGraficosSiNoEstan();

        //save our scenarios and cameras.
        CGestorVentanasVisor.TEstadoActualVisores savedViews = Globals.g_pJuego.GetGestorVentanasVisor().SaveEstadoActualVisores();

        // The selected viewer is switched to the requested state and drawn once; savedViews is
        // used to restore it later.
        Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().SetEscenario(aState.m_scenario, aState.m_pos, aState.m_cameraIndex, aState.m_inclination, aState.m_angle, aState.m_zoom);
        Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo().SetFullMaskList();
        Globals.g_pJuego.Draw(null);

        int cameraIndex = aState.m_cameraIndex;
        MapManager.Instance().ChangeViewIndex(cameraIndex);

        // Ortho size shrinks as zoom grows; for example, m_zoomScale 50 with zoom 2 gives 25.
        float orthoSize = m_zoomScale / aState.m_zoom;

        float bodgeScale = m_bodgeBoundsScale;

        foreach (BodgePerObjective bodge in m_bodgeBoundsOverrides) {
            bodgeScale = bodge.GetBodgeScale(bodgeScale, aState.m_objectiveId);
        }

        //hacky bodge
        float oldHeightSetting = MapCamera.Instance().GetInclineScreenHeightRatio();
        // The height ratio is scaled (0.5 times 1.2 gives 0.6) and camera values are recomputed
        // for the texture size. The old ratio is restored after rendering.
        MapCamera.Instance().SetInclineScreenHeightRatio(oldHeightSetting * bodgeScale);
        MapCamera.Instance().CalcValues(m_width, m_height);

        float oldOrthoSize = MapCamera.Instance().SetOrthoSize(orthoSize, true);
        float worldAngle = aState.m_angle;
        Vector3 worldPos = Vector3.zero;

        //is in 3D scene
        if (MapManager.Instance().GetActiveView() != null){
            worldAngle = MapManager.Instance().GetActiveView().getGiro();
            worldPos = MapManager.Instance().GetActiveView().getOriginWorldPos();
            MapCamera.Instance().SetRotateY(0f); //reset camera rotation.
        }

        World.Instance().transform.rotation = Quaternion.Euler(0f, worldAngle, 0f);
        World.Instance().transform.position = worldPos;

        // y and z swap between the game vector and the Unity vector, so (10, 20, 5) becomes (10,
        // 5, 20).
        Vector3 mapPos = new Vector3(aState.m_pos.x, aState.m_pos.z, aState.m_pos.y);

        // On 3D maps the viewer's rotation centre replaces the state position, with the same swap.
        if (MapManager.Instance().Is3D()) {
            Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().SiNoTienesCalculaCentroDeRotacion();
            TVector3 centroDeRotacion = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetCentroDeRotacion();
            mapPos = new Vector3(centroDeRotacion.x, centroDeRotacion.z, centroDeRotacion.y);
        }

        // Scaled to world units and then carried through the world transform set above, so the
        // world must be placed first.
        mapPos *= OriginalGame.Instance().m_worldScale;
        mapPos = World.Instance().transform.TransformPoint(mapPos);
        MapCamera.Instance().m_mapPos = mapPos;
        MapCamera.Instance().UpdateGamePosition();
        OriginalGame.ViewInvalidated();

        //refresh visibility
        OriginalGame.ResetVisibilty();
        OriginalGame.UpdateVisibility(aState.m_scenario);
        RefreshRenderObjects(true, aState.m_scenario);
        SetUnderwater(true, aState.m_scenario);


        // Rendering waits for the end of the frame, after visibility and the support objects have
        // been refreshed.
        yield return new WaitForEndOfFrame();
        this.Render();

        // Restoration follows: viewer state, view masks, height ratio, camera switch and ortho
        // size, then the scenario.
        Globals.g_pJuego.GetGestorVentanasVisor().RestoreEstadoActualVisores(savedViews, 1);
        Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo().RefreshViewMaskList();
        MapCamera.Instance().SetInclineScreenHeightRatio(oldHeightSetting);
        MapCamera.Instance().switchCamera();
        MapCamera.Instance().SetOrthoSize(oldOrthoSize, true);

        // The previous scenario is reloaded only if the task switched away from it.
        if (currentScenario != aState.m_scenario) {
            yield return StartCoroutine(LoadScenario(currentScenario));
        }

        OriginalGame.ResetVisibilty();

        RefreshRenderObjects(false, aState.m_scenario);
        SetUnderwater(false, aState.m_scenario);

        yield return new WaitForEndOfFrame();

        // One more frame passes before the ticket is released and the game can resume.
        EndRenderTask();
    }

    IEnumerator LoadScenario(int aScenario) {
        CDescEscenario escenario = Globals.g_pMundo.GetDescEscenario(aScenario);

        // Only 2D scenarios set the map. Both kinds then wait until MapManager reports its views
        // loaded, plus one frame.
        if (escenario != null && escenario.Is2D()) {
            yield return new WaitForEndOfFrame();
            GameToUnity.SetMap(Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(aScenario));
        }

        yield return new WaitUntil(() => MapManager.Instance().haveViewsLoaded());
        yield return new WaitForEndOfFrame();
    }

    void RefreshRenderObjects(bool aBeforeRender, int aScenario) {
        Transform world = World.Instance().transform;

        // Only direct children of the world are checked; deeper descendants are not visited.
        for(int i = 0, cnt = world.childCount; i < cnt; i++) {
            PipRenderTargetSupport support = world.GetChild(i).GetComponent<PipRenderTargetSupport>();

            if (support != null) {
                if (aBeforeRender) {
                    support.PrePipObjectiveRender(aScenario);
                } else {
                    support.PostPipObjectiveRender(aScenario);
                }
            }
        }
    }

    void SetUnderwater(bool aBeforeRender, int aScenario) {
        CDescEscenario scenario = Globals.g_pMundo.GetDescEscenario(aScenario);

        // Applies only to underwater 3D scenarios. The lowest-depth render camera gets a dark teal
        // clear colour before rendering and black afterwards.
        if (scenario != null && scenario.Is3D() && scenario.IsUnderwater()) {
            if (aBeforeRender) {
                m_renderCameras[0].backgroundColor = new Color(1f / 255f, 30f / 255f, 30f / 255f);
            } else {
                m_renderCameras[0].backgroundColor = Color.black;
            }
        }
    }

    static void SetGameCamerasActive(bool aSetting) {
        if(aSetting == false) {
            // Camera.allCameras lists only enabled cameras, so the snapshot holds exactly those
            // that were on. The array is reused when the count is unchanged. The true call works
            // on this snapshot, so it needs an earlier false call.
            int cnt = Camera.allCamerasCount;

            if(s_enabledCameras == null || s_enabledCameras.Length != cnt) {
                s_enabledCameras = new Camera[cnt];
            }

            for (int i = 0; i < cnt; i++) {
                s_enabledCameras[i] = Camera.allCameras[i];
            }
        }

        for (int i = 0; i<s_enabledCameras.Length; i++) {
            s_enabledCameras[i].enabled = aSetting;
        }
        
    }

    /// <summary>
    /// Returns the texture, or null when none exists.
    /// </summary>
    public Texture GetTexture() {
        if(m_renderTexture != null) {
            return m_renderTexture;
        }

        return null;
    }
}
