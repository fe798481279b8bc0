/*
 * Spawns a blood particle effect. Init first releases any previous effect through End. It then
 * picks the normal or underwater Unity particle kind by blood type, instantiates it at the given
 * position and direction in the given scenario, and plays it. Run and the drawing hooks do
 * nothing.
 */
using UnityEngine;

public class CPSystemBlood : CParticleSystem3D
{
    public const int BLOOD_NORMAL = 0;
	public const int BLOOD_UNDERWATER = 1;

	public CPSystemBlood() :
		base()
	{
	}

    public int Init(uint nParticulas, TVector3 vPos, TVector3 vDir, int iBloodType, int aScenario)
    {
        // Releasing first means a second Init on the same object replaces the old effect rather
        // than leaving it in the scene.
        End();

        //Seleccion de arranque
        switch (iBloodType)
        {
            case BLOOD_NORMAL:
                {
                    InitBloodNormal(nParticulas, vPos, vDir, aScenario);
                    break;
                }
            case BLOOD_UNDERWATER:
                {
                    InitBloodUnderwater(nParticulas, vPos, vDir, aScenario);
                    break;
                }
        }

        // Returns 0 in every case, including an unmatched blood type or an instantiation that
        // produced nothing.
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

    private int InitBloodNormal(uint nParticulas, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.Blood, vPos, vDir, aScenario);
        // The Unity object's bool conversion is false when nothing was created. In that case no
        // effect plays, and IsFinished falls back to the flags.
        if (m_particleObject)
        {
            m_particleObject.Play();
        }
        return 0;
    }

    private int InitBloodUnderwater(uint nParticulas, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.BloodUnderwater, vPos, vDir, aScenario);
        if (m_particleObject)
        {
            m_particleObject.Play();
        }
        return 0;
    }
}
