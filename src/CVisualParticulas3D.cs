/*
 * Links a visual item to a particle system. Init stores the reference before the base Init, End
 * clears it before the base End, and Draw does nothing.
 */
using UnityEngine;

public class CVisualParticulas3D : CVisualGrafico
{
	private CParticleSystem3D m_pParticleSystem;

	public int Init(CParticleSystem3D pParticleSystem)
	{
		m_pParticleSystem = pParticleSystem;
		return base.Init();
	}

	public override void End()
	{
		m_pParticleSystem = null;
		base.End();
	}

	public override void Draw(CRenderContext rc, uint nCamara, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras)
	{
	}
}
