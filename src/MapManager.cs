/*
 * Keeps one live MapManager, which drives the four exterior ViewConstructor views (one per
 * 90-degree camera direction) and the 3D interior mode. Start picks the map index from MapData,
 * initialises the views, and then either hands control to OriginalGame or builds the views
 * directly. ConstructViews adds pegote patches, builds every view and starts a coroutine that
 * waits until all views have loaded before showing them and enabling exterior lighting. Update
 * animates a 90-degree camera turn over a timer running from 0 to 1 and swaps the active view at
 * the halfway point. ChangeViewIndex is the one place that changes view visibility and camera
 * culling masks and notifies the views, patches and footsteps; a negative index there means 3D
 * mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using System.IO;
using Newtonsoft.Json;
using static MapEntry;

// Handle the creation of the Maps in the 3d space
// Be a bridge between the logic contained in CMapa2D.cc and CMapa3D.cc

// The map is as four walls, one for each normal direction, 
// They get destroyed and built when the map is first not loaded
// and moved when the map is shifted around.


public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only when the destroyed component is the one
    /// stored, so a discarded duplicate cannot clear it.
    /// </summary>
    private static MapManager s_instance;
    /// <summary>
    /// Set in Start only, to whether the chosen map's base name is "TU01".
    /// </summary>
    public static bool consoleTU01Workaround = false;

    [Header("Global")]
    public CanvasGroup fade;
    
    [Header("Exteriors")]
    public TestPlayer m_player;
    public ViewConstructor[] m_views;
    public bool m_fadeMaterials = false;
    public Texture m_noiseTexture;

    [Header("Render layers")]
    public LayerMask m_interiors;
    public LayerMask m_exteriors;
    public LayerMask m_depth;


    /// <summary>
    /// Keyed by patch name; AddPegotesPatch overwrites the entry when a name repeats, so only the
    /// newest instance gets OnViewChange calls.
    /// </summary>
    private Dictionary<string, ChangeBlockInstance> m_pegoteList = new Dictionary<string, ChangeBlockInstance>();

    /// <summary>
    /// The rotate timer advances by deltaTime * 7 each frame, capped at 1 per frame, so going from
    /// 0 to 1 takes about 1/7 s at a steady frame rate.
    /// </summary>
    private const float ROTATE_SPEED = 7f;
    
    /// <summary>
    /// 0–3 selects an exterior view; a negative value means 3D mode or a forced-reset marker, and
    /// every getter treats it as "no active view".
    /// </summary>
    private int        m_activeViewIndex;
    /// <summary>
    /// Target view of a turn; Update switches to it once the timer reaches 0.5 while it still
    /// differs from the active index.
    /// </summary>
    private int        m_switchToViewIndex;
    private bool       m_rotateRight = false;
    private bool       m_rotateLeft  = false;
    private float      m_rotateTimer;

    /// <summary>
    /// Set by ChangeViewIndex whenever it receives a negative index.
    /// </summary>
    private bool       m_is3D = false;
    
    void Awake()
    {
        // make sure we don't delete ourselves when reloading the scene
        if (!s_instance)
        {
            s_instance = this;
            
        }
        else
        {
            // Destroys only this component, not its GameObject, so the first instance stays the
            // singleton.
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void OnEnable()
    {
        // The handler unsubscribes itself, so each enable handles exactly one scene unload.
        SceneManager.sceneUnloaded += OnUnloadedTheScene;
    }

    private void OnUnloadedTheScene(Scene scene)
    {
        Debug.Log("++++++++++++++++ GAME SCENE UNLOADED++++++++++++++++++++++");
        SceneManager.sceneUnloaded -= OnUnloadedTheScene;

        // Release the references the game Scene still has to assets
        // otherwise the garbage collector will refuse to release
        // the scene memory even though is no longer needed.
        Resources.UnloadUnusedAssets();
    }

    public static bool HasInstance() 
    { 
        // Unity's overloaded == also reports a destroyed component as null, so a destroyed
        // instance counts as absent.
        if (s_instance == null)
        {
            return false;
        }
        return true; 
    }

    public static MapManager Instance() { return s_instance; }

    private void Start()
    {
        // Bound globally once, so every shader that samples these names reads the camera's mask
        // and shadow render textures.
        Shader.SetGlobalTexture("_MaskRenderTexture", MapCamera.screenRenderTexture);
        Shader.SetGlobalTexture("_ShadowMaskRenderTexture", MapCamera.shadowRenderTexture);
        Shader.SetGlobalTexture("_ShadowNoiseTexture", m_noiseTexture);

        m_activeViewIndex = 0;
        // -1 means no map was chosen; with game code running this leads to loading a save game
        // instead of starting a map.
        int mapIndex = -1;
        if (LevelSelect.s_mapFolder != null)
        {
            mapIndex = MapData.Instance().FindIndex(LevelSelect.s_mapFolder, LevelSelect.s_mapMission);
        }
        MapData.Instance().SetMapIndex(mapIndex);

        // Views are initialised before either branch so that the game code or ConstructViews can
        // use them.
        InitialiseViews();
        if (LevelSelect.s_runGameCodeFlag)
        {
            if (MapData.Instance().GetMapIndex() < 0)
            {
                Debug.Log("MapManager.Start(): Load=" + LevelSelect.s_saveGame);
                OriginalGame.LoadGame(LevelSelect.s_saveGame);
            }
            else
            {
                consoleTU01Workaround = (MapData.Instance().GetMapBaseName() == "TU01");
                Debug.Log("MapManager.Start(): BaseName=" + MapData.Instance().GetMapBaseName() + " Dir=" + MapData.Instance().GetMapDirectory());
                OriginalGame.StartGame(MapData.Instance().GetMapBaseName(), MapData.Instance().GetMapDirectory());
            }

            Debug.Log("MapManager: Original game End");
        }
        else
        {
            // In the game-code branch nothing here constructs views; PreloadMap and ChangeMap do
            // that once the game has chosen its map.
            ConstructViews();
        }
    }

    public void PreloadMap()
    {
        // Gestor will load the map for us
        if (MapData.Instance().GetMapIndex() < 0)
        {
            // so we need the map index set 
            int mapIndex = MapData.Instance().FindIndex(Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pGlobalInfo.GetMision());
            // If the lookup also returns a negative index, nothing changes and no views are built.
            if (mapIndex != MapData.Instance().GetMapIndex())
            {
                MapData.Instance().SetMapIndex(mapIndex);

                // views need to be constructed now that we get the index of the view
                for (int i=0; i< m_views.Length; ++i)
                {
                    // Each view is reset before Construct so that it rebuilds for the new map
                    // index.
                    m_views[i].Reset();
                }
                ConstructViews();
            }
        }

    }

    public void ChangeMap(string aDirectory, string aMission, string aFilename)
    {
        // Only the file-name part is used, e.g. "maps/a/b.inf" becomes "b.inf".
        string aInfoFilename = Path.GetFileName(aFilename);

        // Reset this so we properly construct the views later.
        // Even if we didn't change the index...
        // because if we rotated the camera then the view we loaded 
        // is not the one the map is looking at.
        // so it will be looking at the wrong place.
        m_activeViewIndex = -188888888;

        bool bChangedView = MapData.Instance().ChangeMapIndex(aDirectory, aMission, aInfoFilename);

        // Rebuilds when the map changed or when view 0 never started loading; otherwise only
        // exterior lighting is restored, which the load coroutine would normally do.
        if (bChangedView || !m_views[0].hasStartedLoading())
        {
            // Reseting views as we change map.
            for (int i = 0; i < m_views.Length; ++i)
            {
                m_views[i].Reset();
            }
            ConstructViews();
        }
        else
        {
            World.Instance().SetExteriorLighting(true);
        }
    }

    /// <summary>
    /// Polls once per frame and keeps waiting for as long as any view reports it has not loaded.
    /// </summary>
    public IEnumerator InitialiseViewsOnLoad()
    {    
        while (!haveViewsLoaded())
        {
            yield return null;
        }
        if (!LevelSelect.s_runGameCodeFlag)
        {
            SetFirstView();
        }
        World.Instance().SetExteriorLighting(true);
    }

    /// <summary>
    /// Returns true for an empty view array.
    /// </summary>
    public bool haveViewsLoaded()
    {
        for (int i=0; i<m_views.Length; ++i)
        {
            if (!m_views[i].hasLoaded())
                return false;
        }
        return true;
    }
    
    public bool isLoadingViews()
    {
        for (int i = 0; i < m_views.Length; ++i)
        {
            if (m_views[i].hasStartedLoading())
                return true;
        }
        return false;
    }

    private void InitialiseViews()
    {
        for (int i=0; i <m_views.Length; ++i)
        {
            m_views[i].Initialise();
        }
    }
    
    /// <summary>
    /// Expects exactly four views and shows view 0.
    /// </summary>
    private void SetFirstView()
    {
        m_views[0].SetVisible(true);
        m_views[1].SetVisible(false);
        m_views[2].SetVisible(false);
        m_views[3].SetVisible(false);
    }

    public int SetSpecificView(int aView)
    {
        // Returns the previous index, or -1 when in 3D mode, so a caller can restore it; unlike
        // ChangeViewIndex, it leaves the camera masks and m_is3D untouched.
        int old = Is3D() ? -1 : m_activeViewIndex;
        m_activeViewIndex = aView;
        for (int i = 0; i < 4; ++i)
        {
            m_views[i].SetVisible( i == aView );
        }
        
        CollisionPrimitives.instance.SetViewIndex(aView);

        return old;
    }

    /// <summary>
    /// Patches are added before the views are built, and the coroutine is started after. Each call
    /// starts another waiting coroutine.
    /// </summary>
    private void ConstructViews()
    {
        // First of all we need to add the pegote patches
        if (MapData.Instance().GetPegotes() != null)
        {
            foreach (MapEntry.PegotesPatch patch in MapData.Instance().GetPegotes())
            {
                AddPegotesPatch(patch);
            }
        }
        
        for (int i=0; i<m_views.Length; ++i)
        {
            m_views[i].Construct();
        }

        StartCoroutine(InitialiseViewsOnLoad());
    }

    public Texture GetMaskLookupTexture()
    {
        if (m_activeViewIndex >= 0)
        {
            return m_views[m_activeViewIndex].GetMaskLookupTexture();
        }
        return null;
    }
    public Texture GetMaskLookupTexture(int aViewIndex)
    {
        // Returns null whenever no exterior view is active, whatever aViewIndex is.
        if (m_activeViewIndex >= 0)
        {
            return m_views[aViewIndex].GetMaskLookupTexture();
        }
        return null;
    }

    public bool hasLoadedMaskLookupTexture()
    {
        // Reports loaded while no exterior view is active, so callers waiting on it do not stall
        // in 3D mode.
        return m_activeViewIndex < 0 || m_views[m_activeViewIndex].testFlags(ViewConstructor.Flags.MASK_LOOKUP_LOADED);
    }

    public ViewConstructor GetActiveView()
    {
        if (m_activeViewIndex >= 0)
        {
            return m_views[m_activeViewIndex];
        }
        return null;
    }
    public int GetActiveViewIndex()
    {
        // Returns -1 in 3D mode even if the stored index holds a reset marker.
        if (!m_is3D)
            return m_activeViewIndex;
        return -1;
    }

    public ViewConstructor GetView(int anIndex)
    {
        // Only indices 0–3 are valid; any other value returns null.
        if (anIndex < 0 || anIndex >= 4)
            return null;
        return m_views[anIndex];
    }

    void Update()
    {
        if (CanSendInputToGame())
        {
            // GetKey is true on every frame the key is held, so one press is sent per frame.
            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_DOWN);
            }
            else if (Input.GetKey(KeyCode.KeypadMinus))
            {
                UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_UP);
            }
        
            // Alt+arrow turns are accepted only when no turn is animating and an exterior view is
            // active.
            if (!m_rotateLeft && !m_rotateRight)
            {
                if (m_activeViewIndex >= 0 && !m_is3D)
                {
                    // left rotate with alt
                    if (Input.GetKeyUp(KeyCode.LeftArrow) && (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)))
                    {
                        UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_LEFT);
                    }
                    else
                        // again for right
                        if (Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                        {
                            UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_RIGHT);
                        }
                    }
                }
            }
            
        }

        // Fade curve example for a right turn at timer 0.25: |0.25-0.5|*2 = 0.5, 1-0.5 = 0.5, fade
        // = 0.5^6 ≈ 0.0156, the angle factor is 0.5² = 0.25, so RotateY is -11.25.
        float faderExponent = 6f;
        float fadeValue = 0f;
        if (m_rotateRight)
        {
            m_rotateTimer += Mathf.Min(Time.deltaTime * ROTATE_SPEED, 1f);
            // The swap happens at timer 0.5, where the angle is at ±45 and the fade is 1, so the
            // change is hidden behind a fully black fade colour.
            if (m_rotateTimer >= 0.5f && m_activeViewIndex != m_switchToViewIndex)
            {
                // Without game code, ChangeViewIndex swaps the view here; with game code, the
                // active index is set and the matching key press tells the game to turn.
                if (!LevelSelect.s_runGameCodeFlag)
                {
                    ChangeViewIndex(m_switchToViewIndex);
                }
                if (m_activeViewIndex >= 0)
                {
                    m_activeViewIndex = m_switchToViewIndex;
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_RIGHT);
                    if (!m_fadeMaterials && Fade.Instance())
                    {
                        Fade.Instance().Reset();
                    }
                }
                else
                {
                    // Matching the target to the active index stops this block from running again
                    // on later frames of the same turn; in 3D mode the game's world viewer is
                    // turned 90 degrees instead.
                    m_switchToViewIndex = m_activeViewIndex;
                    Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GiraRight(TAngulo.c_90_Ang);
                }
            }
            float cosLerp = Mathf.Abs(m_rotateTimer - 0.5f);
            cosLerp *= 2f; // scale to 1 when at turn in middle
            cosLerp = 1f - cosLerp;
            // Here the fade is taken before squaring; the left branch squares first, so its fade
            // is cosLerp^12 and stays dark for a shorter time.
            float fadeOutValue = Mathf.Pow(cosLerp,faderExponent);
            cosLerp *= cosLerp; // bezier curve

            if (m_rotateTimer < 0.5f)
            {
                MapCamera.Instance().SetRotateY( -45f * cosLerp);
                fadeValue = fadeOutValue;
            }
            else if (m_rotateTimer <= 1d)
            {
                MapCamera.Instance().SetRotateY(45f * cosLerp);
                fadeValue = fadeOutValue;
            }
            else
            {
                MapCamera.Instance().SetRotateY(0f);
                m_rotateRight = false;
                fadeValue = 0f;
            }

            // Called every frame, whether or not a turn is active.
            MapCamera.Instance().RotateAroundTarget();
        }
        else if (m_rotateLeft)
        {
            m_rotateTimer += Mathf.Min(Time.deltaTime * ROTATE_SPEED, 1f);
            if (m_rotateTimer >= 0.5f && m_activeViewIndex != m_switchToViewIndex)
            {
                if (!LevelSelect.s_runGameCodeFlag)
                {
                    ChangeViewIndex(m_switchToViewIndex);
                }
                if (m_activeViewIndex >= 0)
                {
                    m_activeViewIndex = m_switchToViewIndex;
                    UnityToGame.SendVirtualKeyPress(TJVKey.JVK_CAMARA_LEFT);
                    if (!m_fadeMaterials && Fade.Instance())
                    {
                        Fade.Instance().Reset();
                    }
                }
                else
                {
                    m_switchToViewIndex = m_activeViewIndex;
                    Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GiraLeft(TAngulo.c_90_Ang);
                }
            }
            // Left-turn example at timer 0.75: |0.25|*2 = 0.5, 1-0.5 = 0.5, squared 0.25, so
            // RotateY is -11.25 and fade = 0.25^6 ≈ 0.00024.
            float cosLerp = Mathf.Abs(m_rotateTimer - 0.5f);
            cosLerp *= 2f; // scale to 1 when at turn in middle
            cosLerp = 1f - cosLerp;
            cosLerp *= cosLerp; // bezier curve

            float fadeOutValue = Mathf.Pow(cosLerp, faderExponent);
            if (m_rotateTimer < 0.5f)
            {
                MapCamera.Instance().SetRotateY(45f * cosLerp);
                fadeValue = fadeOutValue;
            }
            else
            {
                MapCamera.Instance().SetRotateY( -45f * cosLerp);
                fadeValue = fadeOutValue;
            }

            // The left turn ends at timer ≥ 1, where cosLerp is 0, so the kept fade value is 0 as
            // well.
            if (m_rotateTimer >= 1f)
            {
                m_rotateLeft = false;
                MapCamera.Instance().SetRotateY(0f);
                fadeValue = fadeOutValue;
            }

            MapCamera.Instance().RotateAroundTarget();
        }
        else
        {
            MapCamera.Instance().RotateAroundTarget();
        }

        if (m_fadeMaterials && m_activeViewIndex >= 0)
        {
            // A fade of 0 gives white (no tint) and a fade of 1 gives black; without
            // m_fadeMaterials, Fade.Instance().Reset() is used at the swap instead.
            Color fadeColour = Color.Lerp(new Color(0f,0f,0f, 1f), new Color(1f,1f,1f, 1f), 1f - fadeValue);
            GetActiveView().fadeMaterials(fadeColour);
        }
    }

    public static bool CanSendInputToGame()
    {
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return false;
        }
        // Input is allowed when no application manager exists yet, or in game mode with the cursor
        // active.
        return Globals.g_pGestorAplicacion == null ||
                (Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO && Globals.g_pGestorAplicacion.IsCursorActive());
    }

    public bool isViewRotating()
    {
        return m_rotateLeft || m_rotateRight;
    }

    public float getRotateTimer()
    {
        return m_rotateTimer;
    }

    // For editor debugging only
    public void debugSetMap(int aIndex)
    {
        int numMaps = MapData.Instance().GetNumMaps();
        if (aIndex > numMaps)
            return;

        // Rebuilds the views for the new index, then quits the running game; only index 0 starts
        // it again.
        MapData.Instance().SetMapIndex(aIndex);

        ConstructViews();

        m_player.ResetPosition();
        OriginalGame.QuitGame();
        if (aIndex == 0)
        {
            OriginalGame.StartGame(MapData.Instance().GetMapBaseName(), MapData.Instance().GetMapDirectory());
        }

    }
    public void debugSetView(int aIndex)
    {
        if (aIndex > 3)
            return;

        // Only stores the index; visibility and camera masks are left as they are.
        m_activeViewIndex = aIndex;
    }

    public string debugGetMapInfo()
    {
        string info;
        
        if (MapData.Instance().GetMapIndex() >= 0)
        {
            info = "Index: " + MapData.Instance().GetMapIndex().ToString() + "\n";
            info += "DIR: " + MapData.Instance().GetMapDirectory() + "\n";
            info += "BASE NAME: " + MapData.Instance().GetMapBaseName() + "\n";

            // Assumes GetMapAllies returns an array when a map index is set.
            string[] allies = MapData.Instance().GetMapAllies();            
            info += "ALLIES...\n";
            for (int i=0; i<allies.Length; ++i)
            {
                info += allies[i] + "\n";
            }
        }
        else
        {
            info = "NOT SET";
        }
        
        return info;
    }

    public bool Is3D()
    {
        return m_is3D;
    }

    public bool ChangeViewIndex(int anIndex)
    {
        // Returns early when the requested view is already active and visible, or when 3D mode is
        // requested with the same negative index.
        if (anIndex == m_activeViewIndex && (anIndex < 0 || m_views[anIndex].IsVisible()))
            return false;

        OriginalGame.ViewInvalidated();

        // All views are hidden first, so nothing exterior stays visible in 3D mode or while
        // loading.
        m_views[0].SetVisible(false);
        m_views[1].SetVisible(false);
        m_views[2].SetVisible(false);
        m_views[3].SetVisible(false);
        
        // Set before the loading check, so even a call that returns false below updates the mode
        // flag and leaves every view hidden.
        m_is3D = anIndex < 0;

        // While views are still loading it returns false without changing the active index.
        if (isLoadingViews() && !haveViewsLoaded())
            return false;

        MapCamera mapCamera = MapCamera.Instance();

        if (anIndex < 0)
        {
            m_activeViewIndex = anIndex;

            // Change camera render layer to interiors
            mapCamera.m_MainCamera.cullingMask = m_interiors;

            // Change the depth camera and layers.
            mapCamera.m_depthCamera.cullingMask = 1<<25;
            
            
        }
        else
        {
            // Setting both indices together keeps Update's swap condition false afterwards.
            m_activeViewIndex = m_switchToViewIndex = anIndex;
            m_views[anIndex].SetVisible(true);

            mapCamera.switchCamera();

            // Set camera to use the exterior map view culling
            mapCamera.m_MainCamera.cullingMask = m_exteriors;

            // Change depth camera and layers
            mapCamera.m_depthCamera.cullingMask = m_depth | (1<<mapCamera.m_collisionPrimitvesLayers[anIndex]); // shared with main camera plus for the collision primitives specific walls
            mapCamera.m_depthCamera.enabled = !PipRenderTarget.isLocked;
        }

        // The views, patches and footsteps are notified only after the camera is set for the new
        // view.
        for (int i = 0; i < 4; ++i)
        {
            m_views[i].OnViewChanged();
        }
        foreach(KeyValuePair<string, ChangeBlockInstance> entry in m_pegoteList)
        {
            entry.Value.OnViewChange();
        }
        Footsteps.OnViewChanged();

        return true;
    }

    public float GetViewAngle(bool includeRotation = false)
    {
        if (m_activeViewIndex >= 0)
        {
            // For example, view 3 gives 270 degrees, before any turn offset.
            float angle = m_activeViewIndex * 90;
            if (includeRotation)
            {
                if (m_rotateLeft)
                {
                    // Follows the same squared curve and signs as the left-turn camera in Update:
                    // +45·t before halfway and −45·t after.
                    float t = Mathf.Abs(m_rotateTimer - 0.5f);
                    t = 1f - (t * 2f);
                    t *= t;

                    if (m_rotateTimer < 0.5f)
                    {
                        angle += 45f * t;
                    }
                    else
                    {
                        angle -= 45f * t;
                    }
                }
                else if (m_rotateRight)
                {
                    float t = Mathf.Abs(m_rotateTimer - 0.5f);
                    t = 1f - (t * 2f);
                    t *= t;
                    
                    if (m_rotateTimer < 0.5f)
                    {
                        angle -= 45f * t;
                    }
                    else
                    {
                        angle += 45f * t;
                    }
                }
            }
            return angle;
        }
        // Returns 0 in 3D mode or while a reset marker is stored.
        return 0;
    }

    // we destroy all the materials we have and reconstruct them
    public void DoResolutionChange()
    {
        // we need to reset the boundingBox on each map
        MapCamera.Instance().SetMapBounds(new Bounds());
        // The map bounds are cleared and the camera recentred before the view is reapplied.
        MapCamera.Instance().ResetCameraToViewCentre();

        int index = m_activeViewIndex;
        // The marker cannot match the saved index, so ChangeViewIndex reapplies the current view
        // in full, including 3D mode when the saved index was negative.
        m_activeViewIndex = -100000;
        ChangeViewIndex(index);
    }

    public void AddPegotesPatch(MapEntry.PegotesPatch aPatch)
    {
        // Only patches whose texture reference has a valid runtime key get an instance, created
        // under the World transform.
        if (aPatch.m_texture.RuntimeKeyIsValid())
        {
            ChangeBlockInstance instance = Instantiate(OriginalGame.Instance().m_changeBlockPegotePrefab, World.Instance().transform).GetComponent<ChangeBlockInstance>();
            m_pegoteList[aPatch.m_name] = instance;
            instance.Init(MapData.Instance().GetMapIndex(), aPatch);
            instance.UpdateMesh();
        }
        
    }

    public void SetPegotesPatchActive(CPegotesMapa2D aPegotes, int aView, bool aSetting)
    {
        ChangeBlockInstance block;
        // The lookup uses the bitmap name, which must equal the patch's m_name used as the key in
        // AddPegotesPatch; an unknown name does nothing.
        if (m_pegoteList.TryGetValue(aPegotes.GetBitmapName(), out block))
        {
            block.SetActive(aView, aPegotes.GetPosEnMundo(), aSetting);
        }
    }
}
