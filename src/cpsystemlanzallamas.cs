/*
 * Wraps a Unity particle system of a caller-chosen type, with empty per-frame and draw methods.
 */
using UnityEngine;




public class CPSystemLanzaLLamas : CParticleSystem3D
{
    public void Init(GameToUnity.ParticleSystem aSystemType, TVector3 vPos, TVector3 vDir, int aScenario)
    {
        // Stores the instantiated object without calling End or Play.
        m_particleObject = GameToUnity.InstantiateParticleSystem(aSystemType, vPos, vDir, aScenario);
    }

    public override void End()
    {
        if (m_particleObject != null)
        {
            // Removal is delayed by 1, and the reference is cleared before base.End.
            m_particleObject.SelfDestruct(1f);
            m_particleObject = null;
        }
        base.End();
    }

    public bool IsOk()
    {
        return true;
    }

    public override void Run()
    {
    }

    public override void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public override void Draw(CRenderContext rc, uint uCamara, CTransformacionVisor trVisor,
                                                           TRect Caja, CContenedorMascarasGraficas pListaMascaras)
    {
    }
}
