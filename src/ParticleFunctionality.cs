/*
 * Base for particle effects built from the particle systems under this object. The child systems
 * are found once and cached, both as an array and as ParticleRef wrappers used by the subclasses'
 * Play, Stop, IsPlaying and SelfDestruct. It can hand chosen systems to the map's first view for
 * lighting, and can point all child systems' collision at one hidden plane placed from a game
 * plane.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ParticleFunctionality : MonoBehaviour
{
    protected struct ParticleRef
    {
        public ParticleSystem	System;

        public ParticleRef(ParticleSystem vSystem)
        {
            System = vSystem;
        }
    };
    /// <summary>
    /// Built on the first GetEffectsList call; systems added as children later are not included.
    /// </summary>
    protected ParticleRef[] m_vEffects;
    private ParticleSystem[] m_Particles;
    private GameObject			m_collisionPlane;
    private bool				m_collisionEnabled;

    /// <summary>
    /// Systems passed to LightParticles on Start; nothing happens when the list is empty.
    /// </summary>
    public List<ParticleSystem> m_litParticles = new List<ParticleSystem>();

    public abstract void Play(float Strength = 1f);
    public abstract void Stop();

    public abstract void SelfDestruct(float aTime);
    public abstract bool IsPlaying();

    private void Start()
    {
        if (m_litParticles.Count > 0)
        {
            // Lighting needs a MapManager with at least one view; otherwise the list is ignored.
            if (MapManager.HasInstance() && (MapManager.Instance().m_views.Length > 0))
            {
                MapManager.Instance().GetView(0).LightParticles(m_litParticles);
            }
        }
    }

    protected ParticleRef[] GetEffectsList()
    {
        if (m_vEffects == null)
        {
            ParticleSystem[] tList = GetParticles();
            m_vEffects = new ParticleRef[tList.Length];
            for (int i = 0; i < tList.Length; i++)
            {
                m_vEffects[i] = new ParticleRef(tList[i]);
            }
        }
        return m_vEffects;
    }

    public ParticleSystem[] GetParticles()
    {
        if (m_Particles == null)
        {
            m_Particles = GetComponentsInChildren<ParticleSystem>();
        }
        return m_Particles;
    }

    public int GetParticleCount()
    {
        // Counts live particles only in systems that are playing; stopped systems add nothing.
        int tTotalParticles = 0;
        foreach (ParticleRef bItem in GetEffectsList())
        {
            if (bItem.System.isPlaying)
            {
                tTotalParticles += bItem.System.particleCount;
            }
        }
        return tTotalParticles;
    }

    public void EnableCollisionPlane(TPlane3 aGamePlane)
    {
        if (m_collisionPlane == null)
        {
            m_collisionPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            m_collisionPlane.transform.parent = World.Instance().transform;
            m_collisionPlane.transform.localScale = new Vector3(1, 1, 1);
            Renderer tRenderer = m_collisionPlane.GetComponent<Renderer>();
            if (tRenderer != null)
            {
                tRenderer.enabled = false;
            }
        }
        // Swaps the game plane's y and z to form the Unity normal. Example: x 0, y 0, z 1 and dist
        // -2 give normal (0, 1, 0) and local position (0, 2, 0) times the world scale.
        Vector3 bPlaneNorm = new Vector3(aGamePlane.x, aGamePlane.z, aGamePlane.y);
        m_collisionPlane.transform.localPosition = bPlaneNorm * (-aGamePlane.dist) * OriginalGame.Instance().m_worldScale;
        // LookRotation aims forward along the normal, and the Euler turn first brings the plane
        // primitive's up axis onto forward, so the plane's up ends up along the normal.
        m_collisionPlane.transform.localRotation = Quaternion.LookRotation(bPlaneNorm) * Quaternion.Euler(-90, 180, 0);
        // Collision modules are configured only once; later calls just move the plane.
        if (!m_collisionEnabled)
        {
            m_collisionEnabled = true;

            ParticleRef[] tList = GetEffectsList();
            for (int i = 0; i < tList.Length; i++)
            {
                ParticleSystem.CollisionModule tCol = tList[i].System.collision;
                tCol.enabled = true;
                tCol.type = ParticleSystemCollisionType.Planes;
                tCol.mode = ParticleSystemCollisionMode.Collision3D;
                // Each system uses plane slot 0, bound to the shared plane transform.
                tCol.SetPlane(0, m_collisionPlane.transform);
            }
        }
    }

    public void DisableCollisionPLane()
    {
        // Turns collision off but keeps the plane; since the flag is cleared, a later
        // EnableCollisionPlane configures the modules again.
        if (m_collisionEnabled)
        {
            m_collisionEnabled = false;

            ParticleRef[] tList = GetEffectsList();
            for (int i = 0; i < tList.Length; i++)
            {
                ParticleSystem.CollisionModule tCol = tList[i].System.collision;
                tCol.enabled = false;
            }
        }
    }

    public void OnDisable()
    {
        // Destroys the plane and clears the flag, so the next enable creates and configures a new
        // one.
        if (m_collisionPlane != null)
        {
            Destroy(m_collisionPlane);
            m_collisionPlane = null;
            m_collisionEnabled = false;
        }
    }
}
