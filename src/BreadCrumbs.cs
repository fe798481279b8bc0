/*
 * Tracks the level's breadcrumb zones and marks one collected when an allied character enters it.
 * Update retries LoadInstances each frame until the game is running, building one Instance per
 * breadcrumb config with its saved collected flag and, for uncollected pickups, a spawned model.
 * After that, and only in play mode, CheckNextInstance tests a single breadcrumb per frame in
 * round-robin order against the allies in the same scenario. On a collection it reports to
 * GameToUnity and removes the visuals of that breadcrumb and of any other with the same name.
 */
using UnityEngine;

public class BreadCrumbs : MonoBehaviour
{
    /// <summary>
    /// Starts empty so Length checks work before loading; it stays empty if the level has no
    /// breadcrumbs.
    /// </summary>
    private Instance[] m_instances = new Instance[0];
    private bool m_hasLoaded;
    /// <summary>
    /// Index of the breadcrumb tested next; it wraps to 0, so with three entries successive frames
    /// test 0, 1, 2, 0 and so on.
    /// </summary>
    private int m_testIndex;

    public GameObject pickupModel;

    private void Update()
    {
        // m_hasLoaded is set only once the game runs, so checks never start before the instances
        // exist; the Length test keeps CheckNextInstance from indexing an empty array.
        if (!m_hasLoaded)
        {
            LoadInstances();
        }
        else if ((Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO) && (m_testIndex < m_instances.Length))
        {
            CheckNextInstance();
        }
    }

    private void LoadInstances()
    {
        if (OriginalGame.IsRunning())
        {
            m_hasLoaded = true;
            LevelData tData = OriginalGame.GetLevelData();
            if (tData.m_breadCrumbs != null)
            {
                m_instances = new Instance[tData.m_breadCrumbs.Length];
                for (int i = 0; i < m_instances.Length; i++)
                {
                    m_instances[i] = new Instance();
                    m_instances[i].m_config = tData.m_breadCrumbs[i];
                    // Collected state is looked up by array index, the same index passed to
                    // CollectedBreadcrumb when collecting.
                    m_instances[i].m_collected = GameToUnity.HasCollectedBreadcrumb(i);
                    // Only uncollected pickups get a model, so an already collected one stays
                    // invisible after a reload.
                    if(!m_instances[i].m_collected && m_instances[i].m_config.isPickup)
                    {
                        m_instances[i].m_visualObject = m_instances[i].m_config.CreateGameobject(pickupModel);
                    }
                }
            }
        }
    }

    private void CheckNextInstance()
    {
        if (!m_instances[m_testIndex].m_collected)
        {
            // Walks ally ids from ID_COMANDO while the value is below 11; ids with no live
            // character return null and are skipped.
            for (IdAliado.Val bVal = IdAliado.Val.ID_COMANDO; (int)bVal < 11; bVal++)
            {
                CBicho tBicho = IdAliado.GetPunteroAliadoPorId(bVal);
                if (tBicho != null)
                {
                    // Only allies in the breadcrumb's own scenario are tested against its zone.
                    if (tBicho.m_nEscenario == m_instances[m_testIndex].m_config.m_scenarioID)
                    {
                        if (m_instances[m_testIndex].m_config.BichoIsInside(tBicho))
                        {
                            string tUniqueName = m_instances[m_testIndex].m_config.m_name;
                            // The instance is marked collected only if GameToUnity accepts the
                            // collection; otherwise it is tested again on a later pass.
                            if (GameToUnity.CollectedBreadcrumb(m_testIndex, tUniqueName))
                            {
                                m_instances[m_testIndex].m_collected = true;
                                if (m_instances[m_testIndex].m_visualObject != null)
                                {
                                    Destroy(m_instances[m_testIndex].m_visualObject);
                                    m_instances[m_testIndex].m_visualObject = null;
                                }
                                // Breadcrumbs with the same name, compared ordinally, count as
                                // one: all of them are marked collected and lose their models.
                                for (int i = 0; i < m_instances.Length; i++)
                                {
                                    if ((i != m_testIndex) 
                                        && (string.Compare(tUniqueName, m_instances[i].m_config.m_name, System.StringComparison.Ordinal) == 0))
                                    {
                                        m_instances[i].m_collected = true;
                                        if (m_instances[i].m_visualObject != null)
                                        {
                                            Destroy(m_instances[i].m_visualObject);
                                            m_instances[i].m_visualObject = null;
                                        }
                                    }
                                }
                                // One collecting ally is enough, so the ally loop stops here.
                                break;
                            }
                        }
                    }

                }
            }
        }
        // Advances whether or not anything was collected; subtracting Length brings the index back
        // to 0.
        m_testIndex++;
        if (m_testIndex >= m_instances.Length)
        {
            m_testIndex -= m_instances.Length;
        }
    }

    // Class definitions

    private class Instance
    {
        public LevelData.BreadCrumb m_config;
        public bool m_collected;
        /// <summary>
        /// Spawned pickup model, or null when none was made or it has been destroyed.
        /// </summary>
        public GameObject m_visualObject;
    }

}
