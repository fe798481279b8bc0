/*
 * Keeps the list of map entries as a scene singleton and answers queries about the current one,
 * chosen by m_mapIndex. The index can be set by number, or by a directory, mission and y64 name
 * looked up in m_maps. Both ways also switch the active cursor's mode to the new map. Most getters
 * index m_maps and its Views array directly and expect a valid index. Ambient color, subdivision,
 * reflection probe and cursor mode return defaults outside the array. Reflection probes are
 * instantiated on first request for each map and cached.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class MapData : MonoBehaviour
{
    /// <summary>
    /// GetMapID casts an m_maps index straight to this enum, so declaration order has to follow the
    /// array.
    /// </summary>
    public enum MapID : int
    {
        INVALID = -1,
        TU01,
        TU02,
        TU03,
        TU04,
        TU05,
        PA,
        CZ,
        BU,
        IS,
        KW,
        RY,
        SH,
        TK,
        HL,
        PT,
        SB,
        SB_N,
        SB_C,
        PAM,
        ECL
    }

    public int m_startIndex = 0;

    static MapData s_instance;

    public MapEntry[] m_maps = null;

    int m_mapIndex = 0;

    Vector2Int m_tileTextureSize = Vector2Int.zero;   // TILE SIZE IN TEXTURE PIXELS
    float m_textureScale = 1.0f;

    ReflectionProbe[] m_probes;

    void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Destroy(this);
        }
        // Tiles are 2048 pixels square and the texture scale is 2, whatever the Inspector holds.
        m_mapIndex = m_startIndex;
        m_tileTextureSize = new Vector2Int(2048, 2048);
        m_textureScale = 2.0f;
    }

    void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }

    public static MapData Instance()
    {
        return s_instance;
    }

    /// <summary>
    /// No range check. Out of range, the checked getters return defaults and the cursor mode
    /// becomes Standard.
    /// </summary>
    public void SetMapIndex(int aMapID)
    {
        m_mapIndex = aMapID;
        if(SpriteInstance.s_currentCursor != null)
        {
            SpriteInstance.s_currentCursor.ChangeCursorMode(GetCursorMode());
        }
    }

    public void SetMapIndex(string aDirectory, string aMission, string aY64Name)
    {
        m_mapIndex = MapIdFromName(aDirectory, aMission, aY64Name);
        if (SpriteInstance.s_currentCursor != null)
        {
            SpriteInstance.s_currentCursor.ChangeCursorMode(GetCursorMode());
        }
    }

    /// <summary>
    /// Returns true only when the lookup gives a different index. An unknown triple maps to 0, so
    /// it switches to the first map unless that map is already current.
    /// </summary>
    public bool ChangeMapIndex(string aDirectory, string aMission, string aY64Name)
    {
        int index = MapIdFromName(aDirectory, aMission, aY64Name);
        if(index != m_mapIndex)
        {
            SetMapIndex(index);
            return true;
        }
        return false;
    }

    public int GetMapIndex()
    {
        return m_mapIndex;
    }

    public MapID GetMapID()
    {
        // A negative index is resolved from the global directory and mission through FindIndex
        // without being stored. If g_pGlobalInfo is null the raw value is cast, so -1 gives
        // INVALID.
        if (m_mapIndex < 0 && Globals.g_pGlobalInfo != null)
        {
            return (MapID)FindIndex(Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pGlobalInfo.GetMision());
        }
        return (MapID)m_mapIndex;
    }

    public string GetMapName()
    {
        // Returns the entry object's name, not its Name field.
        return m_maps[m_mapIndex].name;
    }

    public string GetMapDirectory()
    {
        return m_maps[m_mapIndex].m_Directory;
    }

    public string GetMapBaseName()
    {
        return m_maps[m_mapIndex].m_missionBaseName;
    }
    public string[] GetMapAllies()
    {
        return m_maps[m_mapIndex].m_Allies;
    }
    public Vector2Int GetTileTextureSize()
    {
        return m_tileTextureSize;
    }

    public float GetTextureScale()
    {
        // BITMAP_SIZE_IN_WORLD_UNIT / TEXTURE_SIZE
        return m_textureScale;
    }

    public Color GetAmbientColor()
    {
        if(m_mapIndex < 0 || m_mapIndex >= m_maps.Length)
        {
            return Color.white;
        }

        return m_maps[m_mapIndex].m_ambientLightColor;
    }

    public int GetMapSubDivideValue()
    {
        if (m_mapIndex < 0 || m_mapIndex >= m_maps.Length)
        {
            return 0;
        }

        return m_maps[m_mapIndex].m_subDivideMeshMultiplier;
    }

    public Vector2Int GetBitmapTileSize(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_tileSizes;
    }
    
    public Vector2Int GetMapViewBitmapSize(int aView)
    {
        // Tile count times tile texture size, component by component: 3x2 tiles give 6144x4096
        // pixels.
        return m_maps[m_mapIndex].Views[aView].m_tileSizes * m_tileTextureSize;
    }

    public Vector2Int GetMapViewOriginalBitmapSize(int aView)
    {
        // Authored size times the texture scale cast to int: with scale 2, 1000x800 becomes
        // 2000x1600.
        return m_maps[m_mapIndex].Views[aView].m_bitmapSizes * (int)m_textureScale;
    }

    public AssetLabelReference GetMapTextures(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_TextureLabelReference;
    }

    public AssetLabelReference GetMapMaskTextures(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_MaskLabelReference;
    }

    public AssetReference GetMaskLookupAsset(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_maskLookupReference;
    }

    public AssetReference GetShadowTextureAsset(int aView)
    {
        return m_maps[m_mapIndex].m_shadowTextures[aView];
    }

    public float GetShadowCookieSize(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_cookieSize;
    }

    public Vector2 GetViewPivot(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_viewPivot;
    }

    public float GetViewInclination(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_inclination;
    }

    public float GetViewGiro(int aView)
    {
        return m_maps[m_mapIndex].Views[aView].m_giro;
    }

    public AssetReference getBonusBookAssetRef()
    {
        // Returns null when the reference has no valid runtime key.
        if (m_maps[m_mapIndex].m_bonusBookAssetRef.RuntimeKeyIsValid())
        {
            return m_maps[m_mapIndex].m_bonusBookAssetRef;
        }
        else
        {
            return null;
        }
    }

    public int GetNumMaps()
    {
        return m_maps.Length;
    }

    public int GetNumLightingPrefabs()
    {
        return m_maps[m_mapIndex].m_lightingPrefabs.Length;
    }

    public AssetReference GetLightingPrefab(int aIndex)
    {
        return m_maps[m_mapIndex].m_lightingPrefabs[aIndex];
    }

    /// <summary>
    /// Compares directory, mission base name and y64 name with ordinal string equality, and the
    /// first match wins. No match logs a warning and returns 0, the first map.
    /// </summary>
    public int MapIdFromName(string aDirectory, string aMission, string aY64Name)
    {
        for (int k = 0; k < m_maps.Length; ++k)
        {
            if (aDirectory == m_maps[k].m_Directory)
            {
                if (aMission == m_maps[k].m_missionBaseName)
                {
                    if (aY64Name == m_maps[k].m_y64Name)
                    {
                        return k;
                    }
                }
            }
        }

        Debug.LogWarning("ERROR: MapData prefab not found (" + aDirectory + "," + aMission + "," + aY64Name + ")");
        return 0;
    }

    /// <summary>
    /// Same search without the y64 name, so it returns the first entry with that directory and
    /// mission.
    /// </summary>
    public int FindIndex(string aDirectory, string aMission)
    {
        for (int k = 0; k < m_maps.Length; ++k)
        {
            if (aDirectory == m_maps[k].m_Directory)
            {
                if (aMission == m_maps[k].m_missionBaseName)
                {
                    return k;
                }
            }
        }

        Debug.LogWarning("ERROR: MapData prefab not found (" + aDirectory + "," + aMission + ")");
        return 0;
    }

    public ReflectionProbe GetReflectionProbe()
    {
        if (m_mapIndex >= 0 && m_mapIndex < m_maps.Length)
        {
            if (m_probes == null)
            {
                // The cache is sized to m_maps.Length on first use and holds one probe per map.
                m_probes = new ReflectionProbe[m_maps.Length];
            }
            // Maps without an override keep a null slot and are checked again on each call.
            if (m_probes[m_mapIndex] == null && m_maps[m_mapIndex].m_reflectionProbeOverride != null)
            {
                m_probes[m_mapIndex] = Instantiate(m_maps[m_mapIndex].m_reflectionProbeOverride);
            }
            return m_probes[m_mapIndex];
        }
        return null;
    }

    public MapEntry.ChangeBlock[] GetChangeBlocks()
    {
        return m_maps[m_mapIndex].m_changeBlocks;
    }

    public MapEntry.PegotesPatch[] GetPegotes()
    {
        return m_maps[m_mapIndex].m_pegotesBlocks;
    }

    public SpriteInstance.CursorMode GetCursorMode()
    {
        // Falls back to Standard, while a MapEntry defaults to Standard2D.
        if(m_mapIndex < 0 || m_mapIndex >= m_maps.Length)
        {
            return SpriteInstance.CursorMode.Standard;
        }
        return m_maps[m_mapIndex].m_cursorMode;
    }
}
