/// <summary>
/// Spawns a smoke effect that can follow a moving source. Init releases any previous effect, then
/// instantiates and plays the requested kind, and UpdateTrainSmokePos forwards new positions and
/// directions to the live object. End asks the object to self-destruct after 1 second and clears
/// the reference before base.End runs. Because of that order, the base does not destroy it at once.
/// </summary>
public class CPSystemHumillo : CParticleSystem3D
{
    public int Init(GameToUnity.ParticleSystem particle, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        End();

        m_particleObject = GameToUnity.InstantiateParticleSystem(particle, vPos, vDir, aScenario);

        if (m_particleObject)
        {
            m_particleObject.Play();
        }

        return 0;
    }

    //Nuevas funciones para particulas de humo de trenes
    public void UpdateTrainSmokePos(TVector3 vPos, TVector3 vDir)
    {
        GameToUnity.UpdateParticleSystemPos(m_particleObject, vPos, vDir);
    }

    public void SetColores(byte rInicio, byte gInicio, byte bInicio, byte rFin, byte gFin, byte bFin)
    {
    }

    public override void End()
    {
        if (m_particleObject != null)
        {
            m_particleObject.SelfDestruct(1f);
            m_particleObject = null;
        }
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
}
