/*
 * A polygon graphic element that sets its type to VG_POLIGONO on Init. On End it destroys the
 * GameObject of any laser component it holds. CreateDrawObject reports false and Draw does
 * nothing.
 */
using UnityEngine;

public class CVisualGraficoPolygon : CVisualGrafico {
	private LaserInstance m_laserInstance;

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
	/// End runs only for an initialised object. The base Init then resets the flags and rectangles,
	/// and a result of 1 is returned before the type is set.
	/// </summary>
	public int Init(TVector3[] paVerticesMundo, uint uNumVertices, uint uColor, uint uFlagsPintado = 1u) {
		if (IsOk()) {
			End();
		}
		if (Init() == 1) {
			return 1;
		}
		SetTipoVisualGrafico(TTipoVisualGrafico.VG_POLIGONO);
		return 0;
	}

	public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, int iDetail, bool bAdicional = false) {
		return false;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}
}
