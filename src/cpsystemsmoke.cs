/*
 * Spawns and plays a Unity particle system chosen by the caller; the sprite-based parameters are
 * not supported.
 */
using UnityEngine;

// expansivo
public class CPSystemSmoke : CParticleSystem3D
{
    public int Init(uint nParticulas = 32,
                 uint uEsperaCreacion = 5,
                 CBitmap pBitmap = null,
                 uint uDuracion = 150)
    {
        // This overload always returns 1 and creates nothing.
        return 1;
    }

    public int Init(GameToUnity.ParticleSystem aSystem, TVector3 aPos, TVector3 aDir, int aScenario)
    {
        // Ends any previous effect before instantiating, and returns 0 even if instantiation
        // yields null.
        End();
        m_particleObject = GameToUnity.InstantiateParticleSystem(aSystem, aPos, aDir, aScenario);
        if (m_particleObject != null)
        {
            m_particleObject.Play(1f);
        }
        return 0;
    }

    public override void End()
    {
        base.End();
    }

    public bool IsOk() { return true; }

    /// <summary>
    /// Empty, so no per-frame work happens here.
    /// </summary>
    public override void Run() { }

    public override void DrawSetup(uint uCamara, GE_TInfoCamaraEscenarioVisual info, TRect Caja)
    {
    }

    public override void Draw(CRenderContext rc, uint uCamara, CTransformacionVisor trVisor,
                                                         TRect Caja, CContenedorMascarasGraficas pListaMascaras)
    {
    }
}
