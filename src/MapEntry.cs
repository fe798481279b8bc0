/*
 * Describes one map as a component whose fields are set in the Inspector: lighting assets, lookup
 * strings, per-view texture and camera data, and patch blocks. MapData holds an array of these and
 * reads the entry at its current index. Views and m_shadowTextures are indexed by the same view
 * number.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class MapEntry : MonoBehaviour
{
    /// <summary>
    /// m_tileSizes counts tiles, which MapData multiplies by the tile texture size. m_bitmapSizes
    /// is scaled by the texture scale.
    /// </summary>
    [System.Serializable]
    public struct MapEntryView
    {
        //New Addressables Api
        public AssetLabelReference m_TextureLabelReference;
        public AssetLabelReference m_MaskLabelReference;
        public AssetReference m_maskLookupReference;
        public Vector2Int m_bitmapSizes;
        public float m_cookieSize;
        public Vector2 m_viewPivot;
        public Vector2Int m_tileSizes;
        public float m_inclination;
        public float m_giro;
    }

    [System.Serializable]
    public struct ChangeBlockPatch
    {
        public Vector2Int m_position;
        public Vector2Int m_size;
        public AssetReference m_texture;
    }

    [System.Serializable]
    public struct ChangeBlock
    {
        public string m_name;
        public uint m_gameId;
        public ChangeBlockPatch[] m_viewPatches;
    }

    [System.Serializable]
    public struct PegotesPatch
    {
        public string m_name;
        public Vector2Int m_size;
        public AssetReference m_texture;
    }

    /// <summary>
    /// MapData.GetMapName reads the object's name, not this field.
    /// </summary>
    public string Name;
    [Header("Lighting Data")]
    public AssetReference[] m_shadowTextures;
    [ColorUsage(false, true)]
    public Color m_ambientLightColor = new Color(0.644f, 0.722f, 0.722f);  
    public AssetReference[] m_lightingPrefabs;
    public int m_subDivideMeshMultiplier;
    public ReflectionProbe m_reflectionProbeOverride;

    [Header("Game Data")]
    public string m_Directory;
    public string m_missionBaseName;
    public string m_y64Name;
    public string m_MissionTitleToken;
    public string m_ProgressBarFile;
    public string[] m_Allies;
    public Campaign.TTiposMisones m_missionType;

    public AssetReference m_bonusBookAssetRef;

    [Header("View Data")]
    public MapEntryView[] Views;

    [Header("Change Blocks")]
    public ChangeBlock[] m_changeBlocks;
    public PegotesPatch[] m_pegotesBlocks;

    [Header("Cursor Mode")]
    public SpriteInstance.CursorMode m_cursorMode = SpriteInstance.CursorMode.Standard2D;

    public MapEntry()
    {

    }
}
