using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// A patch laid over the map background: either a change block of one view (shown once the game
/// sends its event id, e.g. a wall that has been blown up) or a map decal (pegote) that the game
/// switches on and off per camera view at a world position.
/// </summary>
public class ChangeBlockInstance : MonoBehaviour
{
    public MeshFilter m_meshFilter;
    public MeshRenderer m_meshRenderer;
    /// <summary>
    /// Height above the background, so the patch is drawn over it.
    /// </summary>
    public float m_heightOffset = 0.01f;

    private const int NUM_VIEWS = (int)MapView.CameraViews.View_Count;

    private int m_mapIndex;
    private int m_view = -1;
    private uint m_gameId;
    private Vector2Int m_position;
    private Vector2Int m_size;
    private string m_name;
    private bool m_isPegote;

    // Change block: set once its event has arrived.
    private bool m_eventReceived;
    // Pegote: per view, whether it is on and where.
    private bool[] m_activeInView = new bool[NUM_VIEWS];
    private TVector3[] m_posInView = new TVector3[NUM_VIEWS];

    private AsyncOperationHandle<Texture> m_textureHandle;
    private bool m_haveHandle;
    private Texture m_texture;

    /// <summary>
    /// A change block of view aView: aPosition and aSize are in the view's bitmap pixels.
    /// </summary>
    public void Init(int aMapIndex, int aView, uint aGameId, Vector2Int aPosition, Vector2Int aSize, AssetReference aTexture)
    {
        m_mapIndex = aMapIndex;
        m_view = aView;
        m_gameId = aGameId;
        m_position = aPosition;
        m_size = aSize;
        m_isPegote = false;
        m_eventReceived = false;
        gameObject.name = "ChangeBlock_" + aGameId;
        LoadTexture(aTexture);
        RefreshVisibility();
    }

    /// <summary>
    /// A map decal; it stays hidden until SetActive switches it on for a view.
    /// </summary>
    public void Init(int aMapIndex, MapEntry.PegotesPatch aPatch)
    {
        m_mapIndex = aMapIndex;
        m_view = -1;
        m_name = aPatch.m_name;
        m_size = aPatch.m_size;
        m_position = Vector2Int.zero;
        m_isPegote = true;
        gameObject.name = "Pegote_" + aPatch.m_name;
        LoadTexture(aPatch.m_texture);
        RefreshVisibility();
    }

    private void LoadTexture(AssetReference aTexture)
    {
        m_textureHandle = aTexture.LoadAssetAsync<Texture>();
        m_haveHandle = true;
        m_textureHandle.Completed += OnTextureLoaded;
    }

    private void OnTextureLoaded(AsyncOperationHandle<Texture> obj)
    {
        if (obj.Status == AsyncOperationStatus.Succeeded && obj.Result != null)
        {
            m_texture = obj.Result;
            m_meshRenderer.material.mainTexture = m_texture;
        }
        else
        {
            Debug.LogWarning("ChangeBlockInstance: texture not loaded for " + gameObject.name);
        }
        RefreshVisibility();
    }

    /// <summary>
    /// Map pixels to world units along each axis, with the same per-tile scale as the background
    /// mesh (ViewConstructor.BuildMesh).
    /// </summary>
    private static Vector2 PixelToWorld()
    {
        Vector2 tile = MapData.Instance().GetTileTextureSize();
        return new Vector2(ViewConstructor.m_TileSizePerPixelX / tile.x, ViewConstructor.m_TileSizePerPixelY / tile.y) * MapData.Instance().GetTextureScale();
    }

    /// <summary>
    /// A change block covers its pixel rect of the view's background, measured from the top left
    /// corner as the background is; a pegote is a rect of its size centred on its own origin.
    /// </summary>
    public void UpdateMesh()
    {
        Vector2 ratio = PixelToWorld();
        float left, right, top, bottom;
        if (m_isPegote)
        {
            float halfW = m_size.x * ratio.x * 0.5f;
            float halfH = m_size.y * ratio.y * 0.5f;
            left = -halfW;
            right = halfW;
            top = halfH;
            bottom = -halfH;
        }
        else
        {
            ViewConstructor view = GetComponentInParent<ViewConstructor>();
            float halfX = view != null ? view.halfXFullSize : 0f;
            float halfY = view != null ? view.halfYFullSize : 0f;
            left = -halfX + m_position.x * ratio.x;
            right = left + m_size.x * ratio.x;
            top = halfY - m_position.y * ratio.y;
            bottom = top - m_size.y * ratio.y;
        }

        Mesh mesh = m_meshFilter.mesh;
        mesh.Clear();
        mesh.vertices = new Vector3[] {
            new Vector3(left, m_heightOffset, top), new Vector3(right, m_heightOffset, top),
            new Vector3(right, m_heightOffset, bottom), new Vector3(left, m_heightOffset, bottom)
        };
        mesh.uv = new Vector2[] {
            new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 0f)
        };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
    }

    /// <summary>
    /// Change blocks show once their own id arrives; other ids are ignored.
    /// </summary>
    public void OnGameEvent(uint anEventId)
    {
        if (!m_isPegote && anEventId == m_gameId)
        {
            m_eventReceived = true;
            RefreshVisibility();
        }
    }

    /// <summary>
    /// The view or resolution changed: the background may have been rebuilt, so the mesh and the
    /// decal's placement are redone.
    /// </summary>
    public void OnViewChange()
    {
        UpdateMesh();
        RefreshVisibility();
    }

    /// <summary>
    /// Switches the decal on or off for one camera view, at the given world position.
    /// </summary>
    public void SetActive(int aView, TVector3 aPosEnMundo, bool aSetting)
    {
        if (aView < 0 || aView >= NUM_VIEWS)
        {
            return;
        }
        m_activeInView[aView] = aSetting;
        m_posInView[aView] = aPosEnMundo;
        RefreshVisibility();
    }


    private void RefreshVisibility()
    {
        bool show = m_texture != null && MapData.Instance().GetMapIndex() == m_mapIndex;
        if (m_isPegote)
        {
            int viewIndex = MapManager.Instance().GetActiveViewIndex();
            show = show && viewIndex >= 0 && viewIndex < NUM_VIEWS && m_activeInView[viewIndex];
            if (show)
            {
                // Flattened onto the map plane along the active view, like the other map objects.
                TVector3 pos = GameToUnity.UpdateToBodgedPos(m_posInView[viewIndex]);
                transform.localPosition = new Vector3(pos.x, 0f, pos.y) * OriginalGame.Instance().m_worldScale;
            }
        }
        else
        {
            show = show && m_eventReceived;
        }
        m_meshRenderer.enabled = show;
    }

    private void OnDestroy()
    {
        if (m_haveHandle)
        {
            m_haveHandle = false;
            Addressables.Release(m_textureHandle);
        }
    }
}
