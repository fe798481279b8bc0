/*
 * A laser-section graphic element that handles its laser component in End and GetGameObject the
 * same way the polygon element does. Init only resets the base state, CreateDrawObject reports
 * false and Draw does nothing.
 */
using UnityEngine;

public class CVisualGraficoSeccionLaser : CVisualGrafico {
	private const int           GROSOR_VOLUMEN_ORDENACION = 2;
	private       LaserInstance m_laserInstance;


	private LaserInstance GetLaserInstance() { return m_laserInstance; }

	public override GameObject GetGameObject() {
		return m_laserInstance == null ? null : m_laserInstance.gameObject;
	}

	public override void End() {
		if (IsOk()) {
			if (m_laserInstance != null) {
				Object.Destroy(m_laserInstance.gameObject);
				m_laserInstance = null;
			}

			base.End();
		}
	}

	/// <summary>
	/// Runs End when the garbage collector finalizes the object, so an instance that is still
	/// initialised also has its laser GameObject destroyed at that point.
	/// </summary>
	~CVisualGraficoSeccionLaser() { End(); }

	public int Init(TVector3[] paVerticesMundo, uint uColor, uint uFlagsPintado = 1u) {
		if (IsOk()) {
			End();
		}
		if (Init() == 1) {
			return 1;
		}
		return 0;
	}

	public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, int iDetail, bool bAdicional = false) {
		return false;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}
}
