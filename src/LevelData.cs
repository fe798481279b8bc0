using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class LevelData : MonoBehaviour
{
    [System.Serializable]
    public class AbiEntry
    {
        public string m_name;
        public GameObject[] m_geometries;
        public GameObject m_animationSkeleton;
        public AnimationClip[] m_animations;
        public int[] m_animationIndex;
        public uint m_alwaysOn0;
        public uint m_alwaysOn1;
        public bool m_alwaysPositionIn3D;
        public bool m_disableReceiveShadows;
        public bool m_moveToDepthLayer;
        public int m_muzzleFlashSubIndex = 0;
        public int m_muzzleFlashRifleIndex = 0;
        public int m_muzzleFlashPistolIndex = 0;
        public int m_muzzleFlashPistol2Index = 0;
        public string[] m_boneNames;

        public int FindGeometryIndex(string aName)
        {
            Logging.AbiGeometry(m_name, aName);
            for (int i = 0; i < m_geometries.Length; i++)
            {
                if (m_geometries[i] != null && string.Compare(m_geometries[i].name, aName, true) == 0)
                {
                    return i;
                }
            }
            Debug.LogWarningFormat("LEVELDATA: Warning {0} not found (in {1})", aName, m_name);
            return -1;
        }

        public int FidnAnimationIndex(string aName)
        {
            for (int i = 0; i < m_animations.Length; i++)
            {
                if (m_animations[i] != null && string.Compare(m_animations[i].name, aName, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private Dictionary<int, int> m_NodelookupTable;
        public int GetNodeIndex(string aName)
        {
            if (m_NodelookupTable == null)
            {
                CreateNodeLookupTable();
            }
            int aIndex = -1;
            if (!m_NodelookupTable.TryGetValue(Globals.StringHash(aName), out aIndex))
            {
                aIndex = -1;
            }
            return aIndex;
        }
        public void CreateNodeLookupTable()
        {
            m_NodelookupTable = new Dictionary<int, int>();
            for (int i = 0; i < m_boneNames.Length; i++)
            {
                m_NodelookupTable[Globals.StringHash(m_boneNames[i])] = i;
            }
        }

        public string GetNodeName(int anIndex)
        {
            if (m_boneNames != null && anIndex >= 0 && anIndex < m_boneNames.Length)
            {
                return m_boneNames[anIndex];
            }
            return "";
        }

        public int GetNodeCount()
        {
            return m_boneNames == null ? 0 : m_boneNames.Length;
        }
    }

    [System.Serializable]
    public class MbiEntry
    {
        public string m_name;
        public GameObject m_mbiPrefab;
    }

    [System.Serializable]
    public class GrlEntry
    {
        public string m_name;
        public GameObject m_grlPrefab;
    }

    [System.Serializable]
    public class DisableBichoInViewEntry
    {
        public string m_name;
        public uint m_flags;
    }

    [System.Serializable]
    public class BreadCrumb
    {
        public enum Type
        {
            PICKUP,
            AREA
        }
        public string m_name;
        public TVector3 m_centre;
        public float m_width;
        public float m_height;
        public Type m_type;
        public int m_scenarioID;

        private const float HEIGHT_TOLERANCE = 5f;

        public bool isPickup { get { return m_type == Type.PICKUP; } }
        public bool isArea { get{ return m_type == Type.AREA; } }

        public bool BichoIsInside(CBicho aBicho)
        {
            TVector3 bichoPos = aBicho.GetPos();
            return Mathf.Abs(bichoPos.x - m_centre.x) < m_width && Mathf.Abs(bichoPos.y - m_centre.y) < m_height && Mathf.Abs(bichoPos.z - m_centre.z) < HEIGHT_TOLERANCE;
        }

        public GameObject CreateGameobject(GameObject template)
        {
            GameObject go = GameObject.Instantiate(template, World.Instance().transform);
            go.tag = "ABI";
            if(OriginalGame.IsScenario3D(m_scenarioID))
            {
                GameToUnity.SetLayer(go, World.layerMaskInteriorParticles);
            }
            Vector3 pos = new Vector3(m_centre.x, m_centre.z, m_centre.y);
            pos *= OriginalGame.Instance().m_worldScale;
            go.transform.localPosition = pos;
            ShowHideMedal showHideMedal = go.GetComponent<ShowHideMedal>();
            showHideMedal.SetBreadcrumb(this);
            return go;
        }
    }

    private Dictionary<int, int> m_AbiEntrylookupTable;
    private Dictionary<int, int> m_MbiEntrylookupTable;
    public AbiEntry[] m_abiFiles;
    public MbiEntry[] m_mbiFiles;
    public GrlEntry[] m_grlFiles;
    public BreadCrumb[] m_breadCrumbs;
    public DisableBichoInViewEntry[] m_disableInViews;
    public bool m_windowDummyOnDefaultLayer = false;
    public float m_windowMaskOffset = 7.8f;

    public static AbiEntry FindAbiEntry(string anAbiFilename)
    {
        if (OriginalGame.GetLevelData() != null)
            return OriginalGame.GetLevelData()._FindAbiEntry(anAbiFilename);
        return null;
    }

#if UNITY_EDITOR
    public static LevelData GetLevelData()
    {
        return GameObject.FindObjectOfType<LevelData>();
    }
#endif

    AbiEntry _FindAbiEntry(string anAbiFilename)
    {
        // LUT via hashtable
        if (m_AbiEntrylookupTable == null)
        {
            CreateAbiEntryLookupTable();
        }
        int aIndex = -1;
        if (!m_AbiEntrylookupTable.TryGetValue(Globals.StringHash(anAbiFilename), out aIndex))
        {
            aIndex = -1;
        }
        if (aIndex == -1)
        {
            Debug.LogWarning("Cannot find ABI: " + anAbiFilename);
            if (m_abiFiles.Length == 0)
            {
                return null;
            }
            return m_abiFiles[0];
        }
        return m_abiFiles[aIndex];
    }

    public void CreateAbiEntryLookupTable()
    {
        m_AbiEntrylookupTable = new Dictionary<int, int>();
        for (int i = 0; i < m_abiFiles.Length; ++i)
        {
            m_AbiEntrylookupTable[Globals.StringHash(m_abiFiles[i].m_name)] = i;
        }
    }

    public static MbiEntry FindMbiEntry(string anAbiFilename)
    {
        if (OriginalGame.GetLevelData()!= null)
            return OriginalGame.GetLevelData()._FindMbiEntry(anAbiFilename);
        return null;
    }

    MbiEntry _FindMbiEntry(string aMbiFilename)
    {
        // LUT via hashtable
        if (m_MbiEntrylookupTable == null)
        {
            CreateMbiEntryLookupTable();
        }
        int aIndex = -1;
        if (!m_MbiEntrylookupTable.TryGetValue(Globals.StringHash(aMbiFilename), out aIndex))
        {
            aIndex = -1;
        }
        if (aIndex == -1)
        {
            Debug.LogWarning("Cannot find MBI: " + aMbiFilename);
            return null;
        }
        return m_mbiFiles[aIndex];
    }

    public void CreateMbiEntryLookupTable()
    {
        m_MbiEntrylookupTable = new Dictionary<int, int>();
        for (int i = 0; i < m_mbiFiles.Length; ++i)
        {
            m_MbiEntrylookupTable[Globals.StringHash(m_mbiFiles[i].m_name)] = i;
        }
    }

    public static GrlPrefab FindGrlPrefab(string aFilename)
    {
        if (OriginalGame.GetLevelData() != null)
            return OriginalGame.GetLevelData()._FindGrlPrefab(aFilename);
        return null;
    }

    GrlPrefab _FindGrlPrefab(string aFilename)
    {
        for (int i = 0; i < m_grlFiles.Length; ++i)
        { 
            if (string.Compare(m_grlFiles[i].m_name, aFilename, true) == 0)
            {
                var go = m_grlFiles[i].m_grlPrefab;
                return go != null ? go.GetComponent<GrlPrefab>() : null;
            }
        }
        Debug.LogWarning("Cannot find GRL: " + aFilename);
        return null;
    }

    private Dictionary<string, uint> m_disableFlagsLookup;

    public static uint GetDisableInViewFlags(string aName)
    {
        LevelData aLevelData = OriginalGame.GetLevelData();
        if (aLevelData != null)
        {
            return aLevelData._GetDisableInViewFlags(aName);
        }
        return 0;
    }

    private uint _GetDisableInViewFlags(string aName)
    {
        if (m_disableFlagsLookup == null)
        {
            m_disableFlagsLookup = new Dictionary<string, uint>();
            if (m_disableInViews != null)
            {
                for (int i = 0; i < m_disableInViews.Length; i++)
                {
                    m_disableFlagsLookup.Add(m_disableInViews[i].m_name, m_disableInViews[i].m_flags);
                }
            }
        }
        uint aFlags;
        if (!m_disableFlagsLookup.TryGetValue(aName, out aFlags))
        {
            aFlags = 0;
        }
        return aFlags;
    }
}
