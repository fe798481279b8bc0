/*
 * Spawns water splash and wake effects. Init releases any previous effect. Then, for each of the
 * six listed ChapoteoType values, it takes the same path: the caller-chosen Unity particle kind is
 * instantiated at the given position and direction in the scenario and played. The type therefore
 * only decides whether anything is spawned at all. Run and the drawing hooks do nothing.
 */
using UnityEngine;

public class CPSystemChapoteo : CParticleSystem3D
{
    public CPSystemChapoteo() :
		base()
	{
	}

    public int Init(GameToUnity.ParticleSystem aSystem, TVector3 vPos, TVector3 vDir, ChapoteoType iType, int aScenario)
    {
        End();

        // Every case calls InitWaterParticle with identical arguments. An iType outside these six
        // cases matches nothing, so no effect remains after End has cleared the old one.
        switch (iType)
        {
            case ChapoteoType.CHAPOTEO_NORMAL:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
            case ChapoteoType.CHAPOTEO_SUAVE:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
            case ChapoteoType.CHAPOTEO_ESTELA:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
            case ChapoteoType.CHAPOTEO_ESTELA_EMBARCACION:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
			case ChapoteoType.CHAPOTEO_ESTELA_EMBARCACION_GORDA:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
            case ChapoteoType.CHAPOTEO_DUCHA:
                {
                    InitWaterParticle(aSystem, vPos, vDir, aScenario);
                    break;
                }
        }

        // Returns 0 whether or not an effect was spawned.
        return 0;
    }

    public override void End()
    {
        base.End();
    }

    public override void Run()
    {
    }

    public override void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public override void Draw(CRenderContext rc, uint uCamara, CTransformacionVisor trVisor, TRect Caja, CContenedorMascarasGraficas pListaMascaras)
    {
    }

    /// <summary>
    /// The parameter named nParticulas is the particle system kind, not a count; it is passed
    /// straight to InstantiateParticleSystem.
    /// </summary>
    private int InitWaterParticle(GameToUnity.ParticleSystem nParticulas, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        m_particleObject = GameToUnity.InstantiateParticleSystem(nParticulas, vPos, vDir, aScenario);

        if (m_particleObject)
        {
            m_particleObject.Play();
        }
        return 0;
    }

    private int InitNormal(GameToUnity.ParticleSystem nParticulas, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        m_particleObject = GameToUnity.InstantiateParticleSystem(nParticulas, vPos, vDir, aScenario);

        if (m_particleObject)
        {
            m_particleObject.Play();
        }
        return 0;
    }
}
