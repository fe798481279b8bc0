/*
 * Keeps a pool of 16 poly mesh objects that callers reach through handles, and rebuilds each
 * object's normal and water meshes from polygon sections. On each update a caller passes its
 * stored handle to FetchInstance, which returns the same instance while the handle still matches
 * its slot, or allocates a free one and rewrites the handle. The caller then calls BeginPoly,
 * AddToPoly for each polygon, and EndPoly. Fetching stamps the main-loop update index, and Update
 * frees an instance that was not fetched recently. OnRender shows allocated instances only in the
 * pass that matches their interior flag and places the water mesh for the active view.
 */
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Rendering;

public class LaserInstance : MonoBehaviour
{
    public Renderer m_renderer;
    public MeshFilter m_mesh;
    public Renderer m_waterRenderer;
    public MeshFilter m_waterMesh;

    private struct PolySection
    {
        /// <summary>
        /// Holds the caller's array reference, which AddPolysToMesh reads again when the mesh is
        /// built at EndPoly.
        /// </summary>
        public TVector3[] m_verts;
        public int m_numVerts;
        public Color32 m_colour;
        public bool m_isWater;

        public PolySection(TVector3[] verts, int numVerts, ColorMonoCache.ColourID aColourID, bool aWaterFlag)
        {
            m_verts = verts;
            m_numVerts = numVerts;
            m_isWater = aWaterFlag;
            m_colour = ColorMonoCache.getColour(aColourID);
        }
    }

    /// <summary>
    /// Set by FetchInstance from its is3dScene argument and compared with the isInterior argument
    /// of OnRender.
    /// </summary>
    private bool m_isInterior;
    private List<PolySection> m_polySection = new List<PolySection>();
    private int m_normalVertCount;
    private int m_normalTriCount;
    private int m_waterVertCount;
    private int m_waterTriCount;
    /// <summary>
    /// Running sums from AddToPoly; EndPoly compares them with the m_last values from the previous
    /// rebuild to decide whether to rebuild.
    /// </summary>
    private uint m_totalColourChecksum;
    private float m_totalVertChecksum;
    private uint m_lastTotalColour;
    private float m_lastTotalVert;
    /// <summary>
    /// This instance's current handle; FreeInstance compares it with the slot, so a stale handle
    /// frees nothing.
    /// </summary>
    private uint m_instanceHandle;
    /// <summary>
    /// Main-loop update index one past the last fetch; Update frees the instance once the index has
    /// moved beyond it.
    /// </summary>
    private uint m_instanceUpdateIndex;

    /// <summary>
    /// Water mesh local positions, one for each active view index from 0 to 3.
    /// </summary>
    private static readonly Vector3[] s_waterMeshPositions = new Vector3[]
    {
        new Vector3(0, 3, -3),
        new Vector3(3, 3, 0),
        new Vector3(0, 3, 3),
        new Vector3(-3, 3, 0)
    };

    /// <summary>
    /// Must stay a power of two, because handles keep the slot index in their low bits and are
    /// masked with NUM_CACHED_INSTANCES-1.
    /// </summary>
    private const int NUM_CACHED_INSTANCES = 16;

    private struct CachedInstance
    {
        public uint m_handle;
        public LaserInstance m_instance;
    }

    static private CachedInstance[] s_cachedInstances = null;
    /// <summary>
    /// Generation counter that steps by 16, so its low four bits stay zero and are free for the
    /// slot index.
    /// </summary>
    static private uint s_currentHandle = NUM_CACHED_INSTANCES;

    private void Update()
    {
        // Unsigned difference. FetchInstance at index N stores N+1. At N the difference wraps to
        // 0xFFFFFFFF and at N+1 it is 0, so the instance is kept both times; at N+2 it is 1 and
        // the instance is freed. Differences of 0x08000000 or more are read as the stamp being
        // ahead.
        uint updateDelta = OriginalGame.s_mainLoopUpdateIndex - m_instanceUpdateIndex;
        if( updateDelta > 0 && updateDelta < 0x08000000 )
        {
            FreeInstance( this );
        }
    }

    public void BeginPoly()
    {
        m_polySection.Clear();
        m_totalColourChecksum = 0;
        m_totalVertChecksum = 0.0f;
        m_normalVertCount = 0;
        m_normalTriCount = 0;
        m_waterVertCount = 0;
        m_waterTriCount = 0;
    }

    public void AddToPoly(TVector3[] paVerticesMundo, int aNumVerts, ColorMonoCache.ColourID aColourID, bool isWater)
    {
        // We could just emit the verts now because we support multipoly
        // (i.e., it's allowed to add new polys before EndPoly)
        // However, just to be consistent with the other instances, we delay constructing the
        // poly until EndPoly.

        m_polySection.Add(new PolySection(paVerticesMundo, aNumVerts, aColourID, isWater));
        // Per-kind counts size the arrays in AddPolysToMesh.
        if(isWater)
        {
            m_waterVertCount += aNumVerts;
            m_waterTriCount += 1 + (aNumVerts-1);
        }
        else
        {
            m_normalVertCount += aNumVerts;
            m_normalTriCount += 1 + (aNumVerts - 1);
        }

        // Only colour IDs and vertex x and y enter the sums, weighted 7, 7 and 11. One vertex at
        // (2, 3) adds 14 + 33 = 47 to the vertex sum.
        m_totalColourChecksum += 7 * (uint)aColourID;
        for (int i=0; i < aNumVerts; ++i)
        {
            m_totalVertChecksum += 7 * paVerticesMundo[i].x;
            m_totalVertChecksum += 11 * paVerticesMundo[i].y;
        }
    }

    public void EndPoly()
    {
        // Rebuilds only when a sum changed; otherwise the meshes and the water renderer state from
        // the last rebuild stay as they are.
        if( m_totalColourChecksum != m_lastTotalColour || m_totalVertChecksum != m_lastTotalVert )
        {
            m_lastTotalColour = m_totalColourChecksum;
            m_lastTotalVert = m_totalVertChecksum;

            AddPolysToMesh( m_mesh.mesh, false );

            bool hasWater = (m_waterVertCount != 0);
            // The water mesh is rebuilt only when a water polygon exists; otherwise its renderer
            // is switched off.
            m_waterRenderer.enabled = hasWater;
            if( hasWater )
            {
                AddPolysToMesh( m_waterMesh.mesh, true );
            }
        }
    }

    public void AddPolysToMesh(Mesh aMesh, bool aWaterFlag)
    {
        // Builds one mesh from the sections whose water flag matches. Each polygon is
        // fan-triangulated around its first vertex, and every vertex takes its section's colour.
        int vertCounter = 0;
        int triIndex = 0;

        Vector3[] verts = new Vector3[aWaterFlag ? m_waterVertCount : m_normalVertCount];
        Color32[] colours = new Color32[aWaterFlag ? m_waterVertCount : m_normalVertCount];
        int[] tris = new int[(aWaterFlag ? m_waterTriCount : m_normalTriCount) * 3];

        float worldScale = OriginalGame.Instance().m_worldScale;
        for (int i = 0; i < m_polySection.Count; ++i)
        {
            PolySection allPolys = m_polySection[i];
            if ( allPolys.m_isWater == aWaterFlag )
			{
				int numVerts = allPolys.m_numVerts;
				// A polygon of n vertices gives n-2 triangles; a quad whose vertices start at 4
				// gives (4,5,6) and (4,6,7).
				for (int j = 1; j < numVerts - 1; j++)
				{
					tris[triIndex] = vertCounter;
					tris[triIndex + 1] = j + vertCounter;
					tris[triIndex + 2] = j + 1 + vertCounter;
					triIndex += 3;
				}

                for (int j = 0; j < numVerts; j++)
                {
                	// Game y and z are swapped into Unity's y-up axes, and the result is scaled by
                	// the world scale.
                	verts[vertCounter] = new Vector3(allPolys.m_verts[j].x, allPolys.m_verts[j].z, allPolys.m_verts[j].y) * worldScale;
                	colours[vertCounter] = allPolys.m_colour;

                    ++vertCounter;
                }
            }
        }

        // Clearing first keeps the new triangles from being checked against the old vertex array.
        aMesh.Clear();
        aMesh.vertices = verts;
        aMesh.triangles = tris;
        aMesh.colors32 = colours;
    }

    //-------------------------------------------------------------------------

    static public void StartLevel()
    {
        // Creates all 16 pooled instances inactive. A slot whose creation failed keeps a null
        // instance and is never allocated. Names carry the slot index in hex, so slot 10 becomes
        // ViewCone_0000000A.
        s_cachedInstances = new CachedInstance[NUM_CACHED_INSTANCES];
        for( int i=0; i<s_cachedInstances.Length; ++i )
        {
            LaserInstance instance = CreateInstance();
            if( instance != null )
            {
                s_cachedInstances[i].m_instance = instance;
                instance.gameObject.name = $"ViewCone_{i:X8}";
            }
        }
    }

    static public void EndLevel()
    {
        // Destroys the pooled objects and drops the array. The next FetchInstance rebuilds the
        // pool through AllocateInstance, and old handles then fail to match the zeroed slot
        // handles.
        if( s_cachedInstances != null )
        {
            for( int i=0; i<s_cachedInstances.Length; ++i )
            {
                if( s_cachedInstances[i].m_instance != null )
                {
                    Destroy( s_cachedInstances[i].m_instance.gameObject );
                    s_cachedInstances[i].m_instance = null;
                }
            }
        }

        s_cachedInstances = null;
    }
    
    //-------------------------------------------------------------------------

    static private LaserInstance AllocateInstance()
    {
        // Builds the pool on first use if StartLevel has not run.
        if( s_cachedInstances == null )
        {
            StartLevel();
        }

        for( int i=0; i<s_cachedInstances.Length; ++i )
        {
            if( s_cachedInstances[i].m_handle == 0 && s_cachedInstances[i].m_instance != null )
            {
                LaserInstance instance = s_cachedInstances[i].m_instance;

                // A handle is the generation ORed with the slot, so counter 32 at slot 5 gives 37
                // and the counter then moves to 48. Skipping 0 on wrap keeps every handle
                // non-zero, so 0 can mean no instance.
                uint handle = s_currentHandle | (uint)i;

                s_cachedInstances[i].m_instance.m_instanceHandle = handle;
                s_cachedInstances[i].m_handle = handle;
                instance.gameObject.SetActive( true );

                s_currentHandle += NUM_CACHED_INSTANCES;
                if( s_currentHandle == 0 )
                {
                    s_currentHandle = NUM_CACHED_INSTANCES;
                }
                
                return instance;
            }
        }

        // All 16 slots are in use or hold no instance.
        return null;
    }
    
    /// <summary>
    /// Releases only when the instance's handle still owns its slot, so a second free or a stale
    /// handle does nothing; the instance keeps its old handle value.
    /// </summary>
    static private void FreeInstance( LaserInstance anInstance )
    {
        uint handle = anInstance.m_instanceHandle;
        uint index = handle & (NUM_CACHED_INSTANCES-1);

        if( handle != 0 && s_cachedInstances[index].m_handle == handle )
        {
            anInstance.gameObject.SetActive( false );

            s_cachedInstances[index].m_handle = 0;
        }
    }
    
    static public LaserInstance FetchInstance( ref uint aHandle, bool is3dScene )
    {
        LaserInstance instance;
        // Returns the caller's instance or a new one and rewrites aHandle. When the pool is full,
        // aHandle becomes 0 and null is returned, so the next call tries again.
        uint index = aHandle & (NUM_CACHED_INSTANCES-1);

        if( aHandle == 0 || s_cachedInstances == null || s_cachedInstances[index].m_handle != aHandle )
        {
            instance = AllocateInstance();
            if( instance == null )
            {
                aHandle = 0;
                return null;
            }

            aHandle = instance.m_instanceHandle;
        }
        else
        {
            instance = s_cachedInstances[index].m_instance;
        }

        // Moving between 3D and flat scenes changes the y offset to 0.09 in 3D and 0.0002
        // otherwise. A fresh instance already sits at 0.0002 with the flag false.
        if( is3dScene != instance.m_isInterior )
        {
            instance.m_isInterior = is3dScene;
            instance.gameObject.layer = LayerMask.NameToLayer( "DepthTest" );
            instance.gameObject.transform.localPosition = is3dScene ? new Vector3( 0, 0.09f, 0 ) : new Vector3( 0, 0.0002f, 0 );
        }

        // Stamps one past the current update index, so Update keeps the instance through the next
        // index.
        instance.m_instanceUpdateIndex = OriginalGame.s_mainLoopUpdateIndex + 1;
        return instance;
    }
    
    //-------------------------------------------------------------------------

    static private LaserInstance CreateInstance()
    {
        // Returns null when no poly prefab is available, which leaves that pool slot empty.
        GameObject prefab = GameToUnity.GetPolyPrefab();

        if (prefab != null)
        {
            GameObject laserObj = GameToUnity.InstantiatePrefabInWorld( prefab, "POLY" );
            LaserInstance polyInstance = laserObj.GetComponentInChildren<LaserInstance>();
            polyInstance.gameObject.layer = LayerMask.NameToLayer("DepthTest");
            // Created inactive; AllocateInstance activates it.
            polyInstance.gameObject.SetActive( false );
            polyInstance.transform.localScale = Vector3.one;
            polyInstance.transform.localPosition = new Vector3( 0, 0.0002f, 0 );

            polyInstance.m_renderer.receiveShadows = false;
            polyInstance.m_renderer.shadowCastingMode = ShadowCastingMode.Off;
            polyInstance.m_waterRenderer.receiveShadows = false;
            polyInstance.m_waterRenderer.shadowCastingMode = ShadowCastingMode.Off;

            return polyInstance;
        }

        return null;
    }

    //-------------------------------------------------------------------------

    static public void OnRender( bool isInterior )
    {
        if( s_cachedInstances != null )
        {
            int currentViewIndex = MapManager.Instance().GetActiveViewIndex();
            // A negative view index places the water mesh at the origin.
            Vector3 currentWaterPosition = currentViewIndex >= 0 ? s_waterMeshPositions[ currentViewIndex ] : Vector3.zero;
            
            for( int i=0; i<NUM_CACHED_INSTANCES; ++i )
            {
                LaserInstance instance = s_cachedInstances[i].m_instance;
                // Free slots (handle 0) are left alone; allocated instances are shown only in the
                // pass that matches their flag.
                if( instance != null && s_cachedInstances[i].m_handle != 0 )
                {
                    if( instance.m_isInterior == isInterior )
                    {
                        instance.gameObject.SetActive( true );
                        if( instance.m_waterMesh )
                        {
                            instance.m_waterRenderer.transform.localPosition = currentWaterPosition;
                        }
                    }
                    else
                    {
                        instance.gameObject.SetActive( false );
                    }
                }
            }
        }
    }

}
