/*
 * Defines the base for visual particle effects and one explosion effect built on it. A sprite
 * system calls Init(pEmv), and its subclasses then create dynamics with InitParticle and free them
 * with DestroyParticle. A Unity system holds m_particleObject instead. IsFinished checks whichever
 * applies, and CVPSBrazoHumoExplosion picks a Unity prefab from the explosion type.
 */
using System;
using UnityEngine;

/// <summary>
/// vida is the number of remaining cycles, and vVel is the displacement that subclasses add each
/// cycle.
/// </summary>
public class TVisualParticle
{
    public CVisualDinamico pDinamico;
    public uint vida;
    public TVector3 vVel;
};

public class CVisualParticleSystem
{
    protected ParticleFunctionality m_particleObject;
    protected CEscenarioMundoVisual m_pEmv;
    /// <summary>
    /// A countdown that subclasses set and that Run lowers once per call, stopping at 0.
    /// </summary>
    protected uint m_time;
    public CVisualParticleSystem()
    {
        m_pEmv = null;
        m_time = 0;
    }

    public int Init(CEscenarioMundoVisual pEmv)
    {
        m_pEmv = pEmv;
        return 0;
    }

    /// <summary>
    /// Resets the sprite state and destroys the Unity object at once; subclasses that want a
    /// delayed removal clear m_particleObject before calling this.
    /// </summary>
    public virtual void End()
    {
        m_pEmv = null;
        m_time = 0;

        if (m_particleObject != null)
        {
            UnityEngine.Object.Destroy(m_particleObject.gameObject);
            m_particleObject = null;
        }
    }

    public bool IsOk()
    {
        return m_pEmv != null;
    }

    public GameObject GetGameObject()
    {
        return m_particleObject.gameObject;
    }

    /// <summary>
    /// A Unity effect is finished when it stops playing; otherwise the test is m_time reaching 0,
    /// which also holds for a system never started.
    /// </summary>
    public bool IsFinished()
    {
        if (m_particleObject != null)
        {
            return !m_particleObject.IsPlaying();
        }
        else
        {
            return m_time == 0;
        }
    }

    public uint GetTime()
    {
        return m_time;
    }
    public virtual void Run()
    {
        if (m_time > 0)
            --m_time;
    }

    /// <summary>
    /// The dynamic gets a cylinder whose radius and height are both fRadius, and the graphic in
    /// slot 0; if no dynamic is created, this returns 1 and leaves vida unchanged.
    /// </summary>
    protected int InitParticle(TVisualParticle pParticle, TVector3 vPos, float fRadius, uint vida, CVisualGrafico pGrafico)
    {
        pParticle.pDinamico = m_pEmv.CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);

        if (pParticle.pDinamico == null)
        {
            return 1;
        }

        pParticle.pDinamico.SetPos(vPos);
        pParticle.pDinamico.GetVolume().InitCylinder(fRadius, fRadius);
        pParticle.pDinamico.SetNumVisualesGraficos(1);
        pParticle.pDinamico.SetVisualGrafico(pGrafico, 0);                    // Gráfico siempre es 0 para los dinámicos

        pParticle.vida = vida;
        return 0;
    }

    /// <summary>
    /// Does nothing when no dynamic is held, so repeated calls have no effect.
    /// </summary>
    protected void DestroyParticle(TVisualParticle pParticle)
    {
        if (pParticle.pDinamico != null)
        {
            m_pEmv.BorrarVisualDinamico(pParticle.pDinamico);
            pParticle.pDinamico = null;
            pParticle.vida = 0;
        }
    }
};

public class CVPSBrazoHumoExplosion : CVisualParticleSystem
{
    public CVPSBrazoHumoExplosion() { }

    // devuelve 0 OK, devuelve 1 error.
    public int Init(CEscenarioMundoVisual pEmv, TVector3 vPos,
                                               uint nBrazos, string pszTrozos = "CscAsfalto",
                                               uint nDebris = 0,
                                               string pszExplos = "Pete00",
                                               uint nExplos = 28,
                                               bool bAditivo = true)
    {
        End();

        // Only vPos and the scenario are used, and the Grenade system always plays.
        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.Grenade, vPos, TVector3.Zero, (int)pEmv.GetEscenario());
        if (m_particleObject != null)
        {
            m_particleObject.Play(1f);
        }

        return 0;
    }

    public int Init(TTipoExplosionGrafica aType, TVector3 vPos, int aScenario)
    {
        End();

        // Types not listed in the switch keep this Grenade default.
        GameToUnity.ParticleSystem aParticleSystemType = GameToUnity.ParticleSystem.Grenade;
        switch(aType)
        {
            case TTipoExplosionGrafica.EXPLO_GRA_SIMPLE:
            case TTipoExplosionGrafica.EXPLO_GRA_BOMBA:
            case TTipoExplosionGrafica.EXPLO_GRA_GRANADA:
            case TTipoExplosionGrafica.EXPLO_GRA_BAZOOKA:
            case TTipoExplosionGrafica.EXPLO_GRA_CANION_ESTATICO:
            case TTipoExplosionGrafica.EXPLO_GRA_CANION_TANQUE:
            case TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_VENTANA:
                aParticleSystemType = GameToUnity.ParticleSystem.Grenade;
                break;
            case TTipoExplosionGrafica.EXPLO_GRA_MINA_ANTIPERSONAL:
                aParticleSystemType = GameToUnity.ParticleSystem.AntiPersonelMine; 
                break;
            case TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_TANQUE:
                aParticleSystemType = GameToUnity.ParticleSystem.TankMine; 
                break;
            case TTipoExplosionGrafica.EXPLO_GRA_MOLOTOV:
                aParticleSystemType = GameToUnity.ParticleSystem.Molotov; 
                break;
        }

        m_particleObject = GameToUnity.InstantiateParticleSystem(aParticleSystemType, vPos, TVector3.Zero, aScenario);
        if (m_particleObject != null)
        {
            m_particleObject.Play(1f);
        }
        return 0;
    }

    /// <summary>
    /// Empty: the base cleanup is skipped, so the Unity object is neither destroyed nor cleared
    /// here.
    /// </summary>
    public override void End()
    {
    }


    /// <summary>
    /// m_time is never set in this class, so the base countdown stays at 0.
    /// </summary>
    public override void Run()
    {
        base.Run();
    }
}
