/*
 * Wraps a Unity fire particle system behind the CParticleSystem3D interface. Init spawns it at the
 * origin and plays it, End lets it self-destruct, and the drawing and node methods do nothing.
 */
using UnityEngine;



public class CPSystemHombreEnLLamas : CParticleSystem3D
{
    public CPSystemHombreEnLLamas()
    {
    }

    // Sistema de partículas de fuego.
    public void Init(CBitmap[] pBitmap, uint nBitmaps,
                                     TVector3 vDir, uint uNumNodosArdientes, int aScenario)
    {

        // Only aScenario is used; the bitmaps, direction and node count are ignored, and any
        // earlier effect is ended first.
        End();
        m_particleObject = GameToUnity.InstantiateParticleSystem(GameToUnity.ParticleSystem.Fire, TVector3.Zero, TVector3.Zero, aScenario);
        if (m_particleObject != null)
        {
            m_particleObject.Play(1f);
        }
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

    /// <summary>
    /// Always true, even before Init.
    /// </summary>
    public bool IsOk()
    {
        return true;
    }

    /// <summary>
    /// This does not move the effect.
    /// </summary>
    public void SetPosNodo(uint uNodo, TVector3 vPos)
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
