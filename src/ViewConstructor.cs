/*
 * Builds one map view as three tiled quad meshes (background, masks, shadow masks), loads their
 * per-tile textures and a mask lookup texture through Addressables, and instantiates a lighting
 * prefab whose first light gets a shadow cookie texture. Construct fixes the order: BuildView
 * builds the meshes and starts the texture coroutine, the Apply methods then give each tile
 * submesh its own material, and the coroutine later binds the name-sorted textures to those
 * materials by index. Each asynchronous completion sets a bit in m_flags, and hasLoaded reports
 * true once all five load bits are set. Change block instances are spawned per view and receive
 * every event sent through SendChangeBlockEvent, including events sent before they were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;

using static MapEntry;

[Serializable]
public class ViewConstructor : MonoBehaviour
{
    public static float m_startLoadTextureTime;
    public static bool s_debug_masks = false;

    /// <summary>
    /// Load-progress bits combined in m_flags; the *_LOADED bits are set by different asynchronous
    /// completions, while LOADING_STARTED is set directly by Construct.
    /// </summary>
    [Flags]
    public enum Flags
    {
        LIGHTING_LOADED = 0x01,
        TEXTURES_LOADED = 0x02,
        MASKS_LOADED = 0x04,
        SHADOW_MAPS_LOADED = 0x08,
        MASK_LOOKUP_LOADED = 0x10,
        LOADING_STARTED = 0x20
    }

    public GameObject m_originTestObject;
    public GameObject m_BackgroundObject;
    public Shader m_BackgroundShader;
    public GameObject m_ForegroundObject;
    public Shader m_ForegroundShader;
    public GameObject m_MasksObject;
    public GameObject m_ShadowMasksObject;
    public Shader m_MasksShader;
    public Shader m_MasksLightShader;
    /// <summary>
    /// World width and depth of one tile quad when a view's original and resized bitmap sizes
    /// match; BuildMesh scales them by original/resized size, and getOriginWorldPos uses them to
    /// turn pixel positions into world positions.
    /// </summary>
    public const float m_TileSizePerPixelX = 60.013f;
    public const float m_TileSizePerPixelY = 93.174f;
    /// <summary>
    /// Half the total mesh width and depth, written by every BuildMesh call and read by
    /// getOriginWorldPos to shift pixel positions into the mesh's origin-centred coordinates.
    /// </summary>
    public float halfXFullSize { get; set; }
    public float halfYFullSize { get; set; }

    private MeshFilter m_BackgroundMeshFilter;
    private MeshRenderer m_BackgroundMeshRenderer;
    private MeshFilter m_MasksMeshFilter;
    private MeshRenderer m_MasksMeshRenderer;
    private MeshFilter m_ShadowMasksMeshFilter;
    private MeshRenderer m_ShadowMasksMeshRenderer;
    /// <summary>
    /// Tile count from the most recent BuildMesh; the three calls in BuildView pass the same sizes,
    /// so the Apply*Materials methods read one count that matches every mesh's submesh count.
    /// </summary>
    private int m_numTiles = 0;
    private Vector2Int m_mapBitmapSize = new Vector2Int();
    /// <summary>
    /// Per-tile materials where entry i draws submesh i; the texture coroutine assigns the
    /// name-sorted textures by the same index.
    /// </summary>
    private List<Material> m_BackgroundMaterialList;
    private List<Texture> m_BackgroundTextureList;
    private List<Texture> m_MaskTextureList;
    private List<Material> m_MasksMaterialList;
    private List<Material> m_ShadowMasksMaterialList;
    private Texture m_MaskLookupTexture;
    /// <summary>
    /// View index passed to every MapData query and used to pick this view's patch from each change
    /// block.
    /// </summary>
    public int m_view = 0;
    private int m_lightingIndex = 0;
    private GameObject m_lightingObject;
    /// <summary>
    /// Particle systems waiting for a lighting colour; they stay queued here until the lighting
    /// object exists.
    /// </summary>
    List<ParticleSystem> m_litParticlesPending = new List<ParticleSystem>();
    private bool m_visible = false;

    private Flags m_flags = 0;
    /// <summary>
    /// True when any of the given bits is set, unlike testFlagMatch, which needs all of them; with
    /// only TEXTURES_LOADED set, testFlags(TEXTURES_LOADED | MASKS_LOADED) is true while
    /// testFlagMatch of the same value is false.
    /// </summary>
    public bool testFlags(Flags someFlags)
    {
        if ((m_flags & someFlags) == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool testFlagMatch(Flags someFlags)
    {
        return (m_flags & someFlags) == someFlags;
    }
    private void setFlags(Flags someFlags)
    {
        m_flags |= someFlags;
    }
    private void resetFlags(Flags someFlags)
    {
        m_flags &= ~someFlags;
    }
    /// <summary>
    /// Requires all five load bits; LOADING_STARTED is left out, so it has no effect on the result.
    /// </summary>
    public bool hasLoaded()
    {
        return testFlagMatch(Flags.LIGHTING_LOADED | Flags.TEXTURES_LOADED | Flags.MASKS_LOADED | Flags.SHADOW_MAPS_LOADED | Flags.MASK_LOOKUP_LOADED);
    }
    public bool hasStartedLoading()
    {
        return testFlags(Flags.LOADING_STARTED);
    }
    /// <summary>
    /// The foreground stays hidden unless s_debug_masks is set, and the lighting object is toggled
    /// only once its asynchronous instantiation has completed.
    /// </summary>
    public void SetVisible(bool aState)
    {
        m_visible = aState;
        m_BackgroundObject.SetActive(m_visible);
        m_ForegroundObject.SetActive(s_debug_masks ? m_visible : false);
        m_MasksObject.SetActive(m_visible);
        m_ShadowMasksObject.SetActive(m_visible);
        if (m_lightingObject != null)
        {
            m_lightingObject.SetActive(m_visible);
        }
    }
    public bool IsVisible()
    {
        return m_visible;
    }
    public void SetLighting(bool aState)
    {
        m_lightingObject.SetActive(aState);
    }
    public GameObject GetLighting()
    {
        return m_lightingObject;
    }

    public Vector2Int GetBitmapSize()
    {
        return m_mapBitmapSize;
    }

    /// <summary>
    /// Bounds are recalculated from the background mesh vertices on every call, so they always
    /// reflect the latest BuildMesh.
    /// </summary>
    public Bounds GetMeshBounds()
    {
        m_BackgroundMeshFilter.mesh.RecalculateBounds();
        return m_BackgroundMeshFilter.mesh.bounds;
    }
    public float getGiro()
    {
        return MapData.Instance().GetViewGiro(m_view);
    }
    /// <summary>
    /// Scales the view pivot by the texture scale, divides it by the original bitmap size, then
    /// multiplies by the original size in tiles times the per-tile world size, which works out to
    /// pivot*scale/tileSize tiles from the mesh's top-left corner.
    /// </summary>
    public Vector3 getOriginWorldPos()
    {
        Vector2 pos = MapData.Instance().GetViewPivot(m_view) * MapData.Instance().GetTextureScale();
        Vector2 orig = MapData.Instance().GetMapViewOriginalBitmapSize(m_view);
        Vector2 nonDestructiveResize = pos / orig;
        Vector2 texPixToWorldUnitRatio = ((orig / MapData.Instance().GetTileTextureSize()) * new Vector2(m_TileSizePerPixelX, m_TileSizePerPixelY));

        // For example, with pivot.x*scale = 1024 and a tile width of 512, the result is
        // 1024/512*60.013 = 120.026; subtracting halfXFullSize of 120.026 for a four-tile-wide
        // mesh gives x = 0.
        float x = texPixToWorldUnitRatio.x * nonDestructiveResize.x - halfXFullSize;
        // Bitmap y grows downward while world z falls from halfYFullSize at the top row, so the
        // pixel offset is subtracted.
        float z = halfYFullSize - texPixToWorldUnitRatio.y * nonDestructiveResize.y;
        return new Vector3(x, 0, z);
    }
    /// <summary>
    /// Must run before Construct or Reset, since both use the renderers, filters and lists created
    /// here.
    /// </summary>
    public void Initialise()
    {
        m_BackgroundMeshRenderer = m_BackgroundObject.AddComponent<MeshRenderer>();
        m_BackgroundMeshFilter = m_BackgroundObject.AddComponent<MeshFilter>();

        m_MasksMeshRenderer = m_MasksObject.AddComponent<MeshRenderer>();
        m_MasksMeshFilter = m_MasksObject.AddComponent<MeshFilter>();

        m_ShadowMasksMeshRenderer = m_ShadowMasksObject.AddComponent<MeshRenderer>();
        m_ShadowMasksMeshFilter = m_ShadowMasksObject.AddComponent<MeshFilter>();

        // Only the background receives shadows; none of the three renderers casts shadows or uses
        // probes.
        m_BackgroundMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_BackgroundMeshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        m_BackgroundMeshRenderer.lightProbeUsage = LightProbeUsage.Off;
        m_BackgroundMeshRenderer.receiveShadows = true;

        m_MasksMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_MasksMeshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        m_MasksMeshRenderer.lightProbeUsage = LightProbeUsage.Off;
        m_MasksMeshRenderer.receiveShadows = false;

        m_ShadowMasksMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_ShadowMasksMeshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        m_ShadowMasksMeshRenderer.lightProbeUsage = LightProbeUsage.Off;
        m_ShadowMasksMeshRenderer.receiveShadows = false;

        m_BackgroundTextureList = new List<Texture>();
        m_MaskTextureList = new List<Texture>();
        m_BackgroundMaterialList = new List<Material>();
        m_MasksMaterialList = new List<Material>();
        m_ShadowMasksMaterialList = new List<Material>();
        m_flags = 0;
    }
    /// <summary>
    /// Each texture is released twice, once from AddressableHelper's count by name and once through
    /// Addressables, matching the Allocate call made as it was loaded.
    /// </summary>
    void RemoveAddressables()
    {
        if (m_BackgroundTextureList.Count > 0)
        {
            Debug.Log("Remove background addressable... " + m_BackgroundTextureList.Count);
            foreach (Texture tex in m_BackgroundTextureList)
            {
                AddressableHelper.Release(tex.name);
                Addressables.Release(tex);
            }
        }

        if (m_MaskTextureList.Count > 0)
        {
            Debug.Log("Remove textures addressable... " + m_MaskTextureList.Count);
            foreach (Texture tex in m_MaskTextureList)
            {
                AddressableHelper.Release(tex.name);
                Addressables.Release(tex);
            }
        }
    }
    /// <summary>
    /// Releases the loaded textures and clears the lists and flags so Construct can run again; the
    /// lighting object and change block instances are left in place.
    /// </summary>
    public void Reset()
    {
        RemoveAddressables();
        m_BackgroundTextureList = new List<Texture>();
        m_MaskTextureList = new List<Texture>();
        m_BackgroundMaterialList = new List<Material>();
        m_MasksMaterialList = new List<Material>();
        m_ShadowMasksMaterialList = new List<Material>();
        m_flags = 0;
    }
    /// <summary>
    /// Order matters: BuildView sets m_numTiles, which the Apply methods read, and those materials
    /// must exist before the texture coroutine resumes and binds textures to them. The background
    /// object must already carry a MeshCollider.
    /// </summary>
    public void Construct()
    {
        // Plain assignment rather than setFlags, so load bits from an earlier construction are
        // cleared.
        m_flags = Flags.LOADING_STARTED;
        BuildView();
        ApplyBackgroundMaterials();
        ApplyMaskMaterials();
        ApplyShadowMaskMaterials();
        CreateLighting();

        MapCamera.Instance().SetMapBounds(GetMeshBounds());
        MapCamera.Instance().ResetCameraToViewCentre();

        m_BackgroundObject.GetComponent<MeshCollider>().sharedMesh = m_BackgroundMeshFilter.mesh;
    }

    public int getViewIndex()
    {
        return m_view;
    }

    private void BuildView()
    {
        string backgroundAssetLabelName = MapData.Instance().GetMapTextures(m_view).labelString;
        string masksAssetLabelName = MapData.Instance().GetMapMaskTextures(m_view).labelString;

        m_mapBitmapSize = MapData.Instance().GetMapViewBitmapSize(m_view);
        MapData.Instance().GetShadowTextureAsset(m_view);

        var originalBitmapSize = MapData.Instance().GetMapViewOriginalBitmapSize(m_view);
        var tileTextureSize = MapData.Instance().GetTileTextureSize();

        // All three meshes are built from the same sizes, so submesh i of each covers the same
        // tile.
        BuildMesh(originalBitmapSize, m_mapBitmapSize, m_BackgroundMeshFilter, tileTextureSize, MapData.Instance().GetMapSubDivideValue());
        // StartCoroutine runs the coroutine up to its first yield immediately, which clears the
        // texture lists and starts the mask lookup and background loads before the other two
        // meshes are built.
        StartCoroutine(LoadBackgroundAndMaskTextures(backgroundAssetLabelName, masksAssetLabelName));
        BuildMesh(originalBitmapSize, m_mapBitmapSize, m_MasksMeshFilter, tileTextureSize, 0);
        BuildMesh(originalBitmapSize, m_mapBitmapSize, m_ShadowMasksMeshFilter, tileTextureSize, 0);

        // Each change block carries one patch per view, indexed by m_view.
        if(MapData.Instance().GetChangeBlocks() != null)
        {
            foreach(ChangeBlock block in MapData.Instance().GetChangeBlocks())
            {
                AddChangeBlockPatch(block, block.m_viewPatches[m_view]);
            }
        }
    }

    /// <summary>
    /// Any earlier lighting instance is destroyed first; the new one arrives asynchronously in
    /// onLightingLoaded, and no lighting is created when the view has no prefab.
    /// </summary>
    void CreateLighting()
    {
        if (m_lightingObject != null)
        {
            UnityEngine.Object.Destroy(m_lightingObject);
            m_lightingObject = null;
        }

        var prefab = MapData.Instance().GetLightingPrefab(m_view);
        if (prefab != null)
        {
            prefab.Instantiate(this.gameObject.transform.parent).Completed += onLightingLoaded;
        }
    }
    /// <summary>
    /// Runs when the prefab instance is ready: stores it, starts the shadow cookie load, colours
    /// queued particles, and marks lighting as loaded.
    /// </summary>
    void onLightingLoaded(AsyncOperationHandle<GameObject> obj)
    {
        if (m_lightingObject != null)
        {
            UnityEngine.Object.Destroy(m_lightingObject);
        }
        m_lightingObject = obj.Result.gameObject;

        if(m_lightingObject.transform.childCount > 1)   // Prevent light from rendering for mobile UI transition
        {
            int newCullingMask = m_lightingObject.transform.GetChild(1).GetComponent<Light>().cullingMask;
            // NameToLayer returns a layer index; shifting 1 left by that index gives the bit to
            // clear from the light's culling mask.
            int layerToRemove = 1 << LayerMask.NameToLayer("UI");
            newCullingMask &= ~layerToRemove;
            m_lightingObject.transform.GetChild(1).GetComponent<Light>().cullingMask = newCullingMask;
        }

        var asset = MapData.Instance().GetShadowTextureAsset(m_view).LoadAssetAsync<Texture>();
        asset.Completed += onShadowTextureLoaded;
        LightParticles(null);
        setFlags(Flags.LIGHTING_LOADED);
    }

    /// <summary>
    /// Particles passed in before lighting exists are queued and coloured later from
    /// onLightingLoaded; the queue is cleared after each call that finds a lighting object, even
    /// when that object has no Light.
    /// </summary>
    public void LightParticles(List <ParticleSystem> aParticles = null)
    {
        if (aParticles !=null)
        {
            m_litParticlesPending.AddRange(aParticles);
        }

        if (!m_lightingObject)
        {
            return;
        }

        if (m_litParticlesPending.Count > 0)
        {
            var lights = m_lightingObject.GetComponentInChildren<Light>();
            if (lights)
            {
                // Colour times intensity scales all four channels, so (1, 0.5, 0.2, 1) at
                // intensity 2 becomes (2, 1, 0.4, 2), and start colours can exceed 1.
                Color lightColour = lights.color * lights.intensity;

                foreach (ParticleSystem particle in m_litParticlesPending)
                {
                    var main = particle.main;
                    main.startColor = lightColour;
                }
            }
        }
        m_litParticlesPending.Clear();
    }

    /// <summary>
    /// Uses the first Light under the lighting object to hold the cookie; SHADOW_MAPS_LOADED is set
    /// whether or not a light was found.
    /// </summary>
    void onShadowTextureLoaded(AsyncOperationHandle<Texture> obj)
    {
        Light aFillLight = m_lightingObject != null ? m_lightingObject.GetComponentInChildren<Light>() : null;
        if (aFillLight != null)
        {
            aFillLight.cookie = obj.Result;
        }
        else
        {
            Debug.LogError("MapManager: onShadowTextureLoaded failed (no light)");
        }

        AddressableHelper.Release(obj.Result.name);
        Addressables.Release(obj);
        setFlags(Flags.SHADOW_MAPS_LOADED);
    }

    /// <summary>
    /// Orders textures by name with string.CompareTo, which compares character by character under
    /// the current culture, so tile_10 sorts before tile_2.
    /// </summary>
    static int SortByName(Texture o1, Texture o2)
    {
        return o1.name.CompareTo(o2.name);
    }

    /// <summary>
    /// Keeps the texture reference, then releases the load handle and the helper's count for its
    /// name.
    /// </summary>
    void onMaskLookupLoaded(AsyncOperationHandle<Texture> obj)
    {
        m_MaskLookupTexture = obj.Result;
        setFlags(Flags.MASK_LOOKUP_LOADED);

        AddressableHelper.Release(obj.Result.name);
        Addressables.Release(obj);
    }

    private void LoadMaskLookupTexture()
    {
        var asset = MapData.Instance().GetMaskLookupAsset(m_view).LoadAssetAsync<Texture>();
        asset.Completed += onMaskLookupLoaded;
    }

    /// <summary>
    /// Background and mask label loads run one after the other; each texture is counted in
    /// AddressableHelper as it arrives, and the label handle is released once its batch is
    /// complete.
    /// </summary>
    public IEnumerator LoadBackgroundAndMaskTextures(string aAssetLabelNameBackground, string aAssetLabelNameMasks)
    {
        m_BackgroundTextureList.Clear();
        m_MaskTextureList.Clear();
        LoadMaskLookupTexture();   

        AsyncOperationHandle<IList<Texture>> backgroundHandle = Addressables.LoadAssetsAsync<Texture>(
            aAssetLabelNameBackground,
            (Texture tex) =>
            {
                AddressableHelper.Allocate(tex.name);
                m_BackgroundTextureList.Add(tex);
            });

        // By the time execution resumes here, Construct has returned, so the per-tile materials
        // used below already exist.
        yield return backgroundHandle;
        setFlags(Flags.TEXTURES_LOADED);
        AddressableHelper.AddHandle(backgroundHandle);
        AddressableHelper.Release(aAssetLabelNameBackground);
        Addressables.Release(backgroundHandle);

        AsyncOperationHandle<IList<Texture>> maskHandle = Addressables.LoadAssetsAsync<Texture>(
            aAssetLabelNameMasks,
            (Texture tex) =>
            {
                AddressableHelper.Allocate(tex.name);
                m_MaskTextureList.Add(tex);
            });
        yield return maskHandle;
        setFlags(Flags.MASKS_LOADED);
        AddressableHelper.AddHandle(maskHandle);
        AddressableHelper.Release(aAssetLabelNameMasks);
        Addressables.Release(maskHandle);

        // Sort textures alphanumerically so that order consistency in lists
        m_BackgroundTextureList.Sort(SortByName);
        m_MaskTextureList.Sort(SortByName);

        // Pairs index i of each material list with texture i of the sorted lists; masks and shadow
        // masks share the same mask texture per tile, and the loop count comes from the background
        // material list.
        for (int i = 0; i < m_BackgroundMaterialList.Count; i++)
        {
            if (i < m_BackgroundMaterialList.Count && i < m_BackgroundTextureList.Count)
            {
                m_BackgroundMaterialList[i].SetTexture("_MainTex", m_BackgroundTextureList[i]);
            }

            if (i < m_MasksMaterialList.Count && i < m_MaskTextureList.Count)
            {
                m_MasksMaterialList[i].SetTexture("_MainTex", m_MaskTextureList[i]);
            }

            if (i < m_ShadowMasksMaterialList.Count && i < m_MaskTextureList.Count)
            {
                m_ShadowMasksMaterialList[i].SetTexture("_MainTex", m_MaskTextureList[i]);
            }
        }
    }

    /// <summary>
    /// Lays out numX by numY quads row by row from the top-left, each quad its own submesh with
    /// full 0 to 1 UVs, so each tile shows one whole texture. Integer division drops any leftover
    /// pixels short of a full tile.
    /// </summary>
    public void BuildMesh(Vector2Int aOriginalBitmapSize, Vector2Int bitmapPixelSize, MeshFilter aMeshFilter, Vector2Int aTileTextureSize, int aNumSubDivides)
    {
        int numTiles = 0;

        int numX = bitmapPixelSize.x / aTileTextureSize.x;
        int numY = bitmapPixelSize.y / aTileTextureSize.y;

        // For example, a 2048x1024 bitmap with 512x512 tiles gives numX 4, numY 2, 8 tiles and 32
        // vertices.
        numTiles = numX * numY;

        m_numTiles = numTiles;


        Vector3[] verts = new Vector3[numTiles * 4];
        Vector2[] uvs = new Vector2[verts.Length];

        // resize original bitmap size to new bitmap size
        Vector2 resizeFactor = (Vector2)aOriginalBitmapSize / bitmapPixelSize;
    
        // work out the render size covered by the original bitmap
        float xRenderSize = m_TileSizePerPixelX * resizeFactor.x;
        // When the original size equals the resized size, the factor is 1 and each quad is 60.013
        // by 93.174 units; an original twice as wide doubles the quad width.
        float yRenderSize = m_TileSizePerPixelY * resizeFactor.y;

        // work out the size of the quad that each texture should fit on 
        float x_renderSize = xRenderSize;
        float y_renderSize = yRenderSize;

        float xInc = x_renderSize;
        float yInc = y_renderSize;

        // In the 4x2 example, halfXFullSize = 60.013*4*0.5 = 120.026 and halfYFullSize = 93.174,
        // so the mesh is centred on the origin and the first quad's top-left corner is (-120.026,
        // 0, 93.174).
        halfXFullSize = x_renderSize * numX * 0.5f;
        halfYFullSize = y_renderSize * numY * 0.5f;
        
        int vIndex = 0;
        for (int y = 0; y < numY; y++)
        {
            for (int x = 0; x < numX; x++)
            {
                float width = 1.0f;
                float height = 1.0f;

                // Corners run top-left, top-right, bottom-right, bottom-left, stepping right in x
                // per column and down in z per row.
                verts[vIndex] = new Vector3(-halfXFullSize + x * xInc, 0.0f, halfYFullSize - y * yInc);
                verts[vIndex + 1] = new Vector3(-halfXFullSize + x * xInc + x_renderSize, 0.0f, halfYFullSize - y * yInc);
                verts[vIndex + 2] = new Vector3(-halfXFullSize + x * xInc + x_renderSize, 0.0f, halfYFullSize - y * yInc - y_renderSize);
                verts[vIndex + 3] = new Vector3(-halfXFullSize + x * xInc, 0.0f, halfYFullSize - y * yInc - y_renderSize);

                // V runs from 1 at the top edge to 0 at the bottom, so the texture's top row sits
                // at the quad's top.
                uvs[vIndex] = new Vector2(0.0f, 1.0f);
                uvs[vIndex + 1] = new Vector2(1.0f * width, 1.0f);
                uvs[vIndex + 2] = new Vector2(1.0f * width, 1.0f - height);
                uvs[vIndex + 3] = new Vector2(0.0f, 1.0f - (height));

                vIndex += 4;
            }
        }

        var m = aMeshFilter.mesh;
        m.Clear();
        m.vertices = verts;
        // One submesh per tile lets each tile take its own entry from the renderer's materials
        // array.
        m.subMeshCount = numTiles;

        vIndex = 0;

        for (int tile = 0; tile < numTiles; tile++)
        {
            int[] triangles = new int[6];

            // Triangles 0-1-2 and 0-2-3 split the quad and wind clockwise when viewed from above,
            // the winding Unity treats as front-facing.
            triangles[0] = vIndex;
            triangles[1] = vIndex + 1;
            triangles[2] = vIndex + 2;
            triangles[3] = vIndex;
            triangles[4] = vIndex + 2;
            triangles[5] = vIndex + 3;

            vIndex += 4;

            m.SetTriangles(triangles, tile);
        }
        
        aMeshFilter.mesh.uv = uvs;
        m.RecalculateNormals();
    }

    /// <summary>
    /// Creates a new material per tile from the background shader; once the array is assigned,
    /// entry i draws submesh i.
    /// </summary>
    private void ApplyBackgroundMaterials()
    {
        m_BackgroundMaterialList.Clear();

        for (int i = 0; i < m_numTiles; i++)
        {
            m_BackgroundMaterialList.Add(new Material(m_BackgroundShader));
        }

        m_BackgroundMeshRenderer.materials = m_BackgroundMaterialList.ToArray();
    }

    private void ApplyMaskMaterials()
    {
        m_MasksMaterialList.Clear();

        for (int i = 0; i < m_numTiles; i++)
        {
            var mat = new Material(m_MasksShader);
            m_MasksMaterialList.Add(mat);
        }

        m_MasksMeshRenderer.materials = m_MasksMaterialList.ToArray();
    }
    /// <summary>
    /// Uses the mask lighting shader, but these materials later receive the same mask textures as
    /// the mask layer.
    /// </summary>
    private void ApplyShadowMaskMaterials()
    {
        m_ShadowMasksMaterialList.Clear();

        for (int i = 0; i < m_numTiles; i++)
        {
            var mat = new Material(m_MasksLightShader);
            m_ShadowMasksMaterialList.Add(mat);
        }

        m_ShadowMasksMeshRenderer.materials = m_ShadowMasksMaterialList.ToArray();
    }
    /// <summary>
    /// Sets _Color on the background materials only; the masks and shadow masks keep their colour.
    /// </summary>
    public void fadeMaterials(Color aColor)
    {
        for (int i = 0; i < m_BackgroundMaterialList.Count; i++)
        {
            m_BackgroundMaterialList[i].SetColor("_Color", aColor);
        }
    }
    public Texture GetMaskLookupTexture()
    {
        return m_MaskLookupTexture;
    }
    /// <summary>
    /// Every event sent so far, kept in send order so that change blocks added later can replay
    /// them.
    /// </summary>
    List<ChangeBlockInstance> m_changeBlockList = new List<ChangeBlockInstance>();
    List<uint> m_changeBlockEventList = new List<uint>();
    /// <summary>
    /// Patches without a valid texture key create no instance. A new instance is initialised, its
    /// mesh updated, and then it receives all earlier events in send order.
    /// </summary>
    public void AddChangeBlockPatch(ChangeBlock aBlock, ChangeBlockPatch aPatch)
    {
        if (aPatch.m_texture.RuntimeKeyIsValid())
        {
            ChangeBlockInstance instance = Instantiate(OriginalGame.Instance().m_changeBlockPrefab, transform).GetComponent<ChangeBlockInstance>();
            m_changeBlockList.Add(instance);
            instance.Init(MapData.Instance().GetMapIndex(), m_view, aBlock.m_gameId, aPatch.m_position, aPatch.m_size, aPatch.m_texture);
            instance.UpdateMesh();
            foreach(uint eventId in m_changeBlockEventList)
            {
                instance.OnGameEvent(eventId);
            }
        }
    }

    /// <summary>
    /// Notifies existing instances, then records the event for instances created later; ids are not
    /// deduplicated, so a repeated id is stored and replayed again.
    /// </summary>
    public void SendChangeBlockEvent(uint anEventId)
    {
        foreach(ChangeBlockInstance inst in m_changeBlockList)
        {
            inst.OnGameEvent(anEventId);
        }

        m_changeBlockEventList.Add(anEventId);
    }

    public void OnViewChanged()
    {
        foreach (ChangeBlockInstance inst in m_changeBlockList)
        {
            inst.OnViewChange();
        }
    }

    /// <summary>
    /// Releases the textures, then the lighting instance through both the helper's name count and
    /// Addressables.
    /// </summary>
    void OnDestroy()
    {
        RemoveAddressables();

        if (m_lightingObject != null)
        {
            AddressableHelper.Release(m_lightingObject.name);
            Addressables.Release(m_lightingObject);
        }
    }
}
