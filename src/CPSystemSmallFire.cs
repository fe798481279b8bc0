/*
 * Small fire effect whose Init only releases any previous effect and returns 0, spawning nothing;
 * Run and the drawing hooks do nothing.
 */
using UnityEngine;

public class CPSystemSmallFire : CParticleSystem3D
{
    public int Init(uint size, TVector3 vPos, TVector3 vDir)
    {
        End();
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
}
