/// <summary>
/// Spawns spark effects. The overload taking a size does nothing and returns 0. The overload taking
/// a particle kind releases any previous effect, instantiates that kind at the position and
/// direction in the scenario, and plays it. SetColores, Run and the drawing hooks do nothing.
/// </summary>
public class CPSystemChispas : CParticleSystem3D
{
    public int Init(uint size, TVector3 vPos, TVector3 vDir)
    {
        return 0;
    }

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

    public void SetColores(byte rInicio, byte gInicio, byte bInicio, byte rFin, byte gFin, byte bFin)
    {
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
}
