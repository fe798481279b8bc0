/// <summary>
/// Owns at most one MBI background instance, built from a named prefab entry and placed in the
/// world; the block methods forward to it.
/// </summary>
public class CFondo3d
{
    private MbiInstance m_mbiInstance;

    public int Init(string pszName, int aScenarioIndex)
    {
        // A second Init does nothing while an instance exists. It returns 0 even when the entry,
        // prefab or instance is missing, so check IsOk.
        if (m_mbiInstance == null)
        {
            End();
            var mbiEntry = GameToUnity.GetMbiEntry(pszName);
            if (mbiEntry != null && mbiEntry.m_mbiPrefab != null)
            {
                var prefabMbi = mbiEntry.m_mbiPrefab.GetComponentInChildren<MbiPrefab>();
                if (prefabMbi != null)
                {
                    var go = GameToUnity.InstantiatePrefabInWorld(prefabMbi.m_geometry, "MBI");
                    if (go != null)
                    {
                        m_mbiInstance = go.AddComponent<MbiInstance>();
                        m_mbiInstance.Init(prefabMbi, aScenarioIndex);
                    }
                }
            }
        }
        return 0;
    }
    public void End()
    {
        if (m_mbiInstance != null)
        {
            m_mbiInstance.DestroyMe();
            // Clearing the reference lets a later Init build a new instance.
            m_mbiInstance = null;
        }
    }
    public bool IsOk()
    {
        return m_mbiInstance != null;
    }

    public int GetBloqueByName(string szName)
    {
        // Both block methods dereference the instance, so call them only after IsOk returns true.
        return m_mbiInstance.GetChildIndex(szName);
    }
    public void SetBloquesActivos(uint[] aBloquesActivos)
    {
        m_mbiInstance.SetChildrenActive(aBloquesActivos);
    }
    public void SetBloquesSinZBuffer(uint[] aBloquesNoZ)
    {

    }
}
