/*
 * Base wrapper around one Unity particle object plus a flag word tracking whether the system is
 * active, finished, dark or one-shot. Subclasses create the object in their Init, and End destroys
 * its GameObject. Callers switch it on and off with ActivarSistema and DesactivarSistema, call Run
 * each tick so F_FINISHED follows the object's playing state, and poll IsFinished. The position,
 * rotation and collision setters act only when an object exists.
 */
using UnityEngine;

public class CParticleSystem3D
{
    private const uint F_ACTIVE = (1u << 0);
    private const uint F_FINISHED = (1u << 1);
    protected const uint F_DARK = (1u << 4); // Indica si el sistema es negro (pintado con los sprites de sombra o con Black blend mode)
    protected const uint F_ONCE = (1u << 5);

    protected ParticleFunctionality m_particleObject;
    protected uint m_flags;
    
    /// <summary>
    /// nMangueras is not read. Afterwards only F_FINISHED is set, so IsFinished reports true until
    /// an object is created or the system is activated.
    /// </summary>
    public int Init(uint nMangueras)
    {
        End();
        m_flags = F_FINISHED;
        return 0;
    }

    public virtual void End()
    {
        if (m_particleObject != null)
        {
            MonoBehaviour.Destroy(m_particleObject.gameObject);
            m_particleObject = null;
        }
    }

    public bool IsOk()
    {
        return true;
    }

    public bool IsFinished()
    {
        if (m_particleObject)
        {
            // True if finished, false if playing (or paused).
            return !m_particleObject.IsPlaying();
        }

        return ((m_flags & F_FINISHED) != 0);
    }

    public virtual void SetPos(TVector3 Pos)
    {
        if (m_particleObject != null)
        {
            // The game's y and z are swapped into Unity order and then scaled, e.g. (1, 2, 3) with
            // world scale 0.5 becomes (0.5, 1.5, 1).
            m_particleObject.transform.localPosition = new Vector3(Pos.x, Pos.z, Pos.y) * OriginalGame.Instance().m_worldScale;
        }
    }

    public virtual void SetRot(TVector3 Dir)
    {
        if (m_particleObject != null)
        {
            // Only Dir.x and Dir.y build the angle; Dir.z is ignored.
            m_particleObject.transform.localEulerAngles = UnityToGame.GetUnityEulerRot(GlobalMembers.MakeAngulo(Dir.x, Dir.y));
        }
    }

    public virtual void SetRot(TInfoParticula tIP, CBicho bichoR)
    {
        Vector3 unityEuler = UnityToGame.GetUnityEulerRot(bichoR.GetAngulo());
        tIP.pParticula.m_particleObject.transform.localEulerAngles = unityEuler;
    }

    public void SetDireccion(TVector3 vDireccion)
    {
    }

    public void SetPlanosColision(uint nPlanosColision, CParticula3D.TColisionPlane paPlanosColision)
    {
        if (m_particleObject != null)
        {
            if (nPlanosColision == 0)
            {
                m_particleObject.DisableCollisionPLane();
            }
            else
            {
                m_particleObject.EnableCollisionPlane(paPlanosColision.Plane);
            }
        }
    }

    public void SetDark(bool bDark = true)
    {
        m_flags = bDark ? m_flags | F_DARK : m_flags & ~F_DARK;
    }

    public void SetOnce(bool bOnce = true)
    {
        m_flags = bOnce ? m_flags | F_ONCE : m_flags & ~F_ONCE;
    }

    /// <summary>
    /// F_FINISHED stays clear while the system is active and not one-shot, or while the object
    /// still plays. Otherwise the system is stopped and marked finished. For example, an active
    /// one-shot whose object stopped playing ends in the last branch.
    /// </summary>
    public virtual void Run()
    {
        if (((m_flags & F_ACTIVE) != 0) && ((m_flags & F_ONCE) == 0))
        {
            m_flags &= ~F_FINISHED;
        }
        else if (m_particleObject != null && m_particleObject.IsPlaying())
        {
            m_flags &= ~F_FINISHED;
        }
        else
        {
            ApagarSistemaBruscamente();
        }
    }
	
    public virtual void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public virtual void Draw(CRenderContext pRC, uint uCamara, CTransformacionVisor trVisor, TRect vExtents, CContenedorMascarasGraficas pListaMascaras)
    {
    }

    public void ActivarSistema(bool aForcePlayFlag = false)
    {
        m_flags |= F_ACTIVE;
        m_flags &= ~F_FINISHED;

        if (m_particleObject != null)
        {
            if (aForcePlayFlag || !m_particleObject.IsPlaying())
            {
                m_particleObject.Play();
            }
        }
    }

    /// <summary>
    /// Only F_ACTIVE is cleared, so the next Run decides whether the system is finished from the
    /// object's playing state.
    /// </summary>
    public void DesactivarSistema()
    {
        m_flags &= ~F_ACTIVE;

        if (m_particleObject != null)
        {
            m_particleObject.Stop();
        }
    }

    /// <summary>
    /// Unlike DesactivarSistema, this sets F_FINISHED immediately.
    /// </summary>
    public void ApagarSistemaBruscamente()
    {
        //Apagamos el sistema
        m_flags &= ~F_ACTIVE;
        m_flags |= F_FINISHED;

        if(m_particleObject != null)
        {
            m_particleObject.Stop();
        }
    }

    /// <summary>
    /// Requires m_particleObject to be set, since GetParticles is called on it directly.
    /// </summary>
    public void EnableParticleObjects(bool enable)
    {
        ParticleSystem[] particleSystems = m_particleObject.GetParticles();

        foreach(ParticleSystem system in particleSystems)
        {
            if (system.gameObject)
            {
                system.gameObject.SetActive(enable);
            }
        }
    }
}
