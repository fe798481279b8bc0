/// <summary>
/// Spawns an underwater bubble effect. Init releases any previous effect and runs the base Init,
/// which resets the flags to finished; it returns 1 if that fails. It then instantiates the bubble
/// kind at the position with a zero direction, in the scenario of the currently selected world
/// viewer, and plays it. Run keeps the base finish tracking, and SetColors only returns true.
/// </summary>
public class CPSystemBubbles : CParticleSystem3D
{
    public CPSystemBubbles() :
		base()
	{
	}

    public int Init(uint nParticulas, TVector3 vPos, TVector3 vDir, uint uEsperaRacha = 0, bool bEnSuperficie = false)
    {
        End();

        int iRes = base.Init(1);
        if (iRes != 0)
        {
            return 1;
        }

        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.UnderwaterBubbles, vPos, TVector3.Zero, Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario());

        if (m_particleObject)
        {
            m_particleObject.Play();
        }

        return (0);
    }

    public override void End()
    {
        base.End();
    }

    public virtual bool SetColors(byte ucColor1R, byte ucColor1G, byte ucColor1B, byte ucColor2R, byte ucColor2G, byte ucColor2B)
    {
        return true;
    }

    public override void Run()
    {
        base.Run();
    }

    public override void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public override void Draw(CRenderContext rc, uint uCamara, CTransformacionVisor trVisor, TRect Caja, CContenedorMascarasGraficas pListaMascaras)
    {
    }
}
