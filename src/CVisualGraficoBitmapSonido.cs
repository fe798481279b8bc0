/*
 * A sound-bitmap graphic element backed by a Unity object. Init instantiates a prefab through
 * GameToUnity with the "POLY" argument, finds its SonicBitmapInstance and hands it the radius and
 * scenario. End destroys that object. Draw here is empty.
 */
using UnityEngine;

public class CVisualGraficoBitmapSonido : CVisualGrafico {
	private SonicBitmapInstance m_sonicBitmapInstance;
	protected TVector3          m_vPosEnMundo;
	protected float             m_fRatio;
	protected float             m_fLastZoom;
	protected uint              m_uAncho;
	protected uint              m_uAlto;
	protected uint              m_uFrame;
	protected CBitmapRLE16      m_pBitmap;
	
	public override void End() {
		if (IsOk()) {
			if (m_sonicBitmapInstance != null) {
				// Object.Destroy removes the GameObject at the end of the current frame, not at
				// once.
				Object.Destroy(m_sonicBitmapInstance.gameObject);
				m_sonicBitmapInstance = null;
			}
			m_pBitmap = null;
			base.End();
		}
	}

	/// <summary>
	/// Returns 0 even when no prefab or component is found; in that case no scene object is held.
	/// </summary>
	public int Init(float fRadio, int aScenario) {
		this.End();
		this.m_pBitmap = null;

		if (Init() == 0) {
			GameObject sonicBitmapPrefab = GameToUnity.GetSonicBitmapPrefab();
			if (sonicBitmapPrefab != null) {
				this.m_sonicBitmapInstance = GameToUnity.InstantiatePrefabInWorld(sonicBitmapPrefab, "POLY")
					.GetComponentInChildren<SonicBitmapInstance>();
				if (this.m_sonicBitmapInstance != null) {
					this.m_sonicBitmapInstance.name = "Distortion";
					this.m_sonicBitmapInstance.SetVisualGrafico(this);
					this.m_sonicBitmapInstance.Init(fRadio, aScenario);
				}
			}
		}
		return 0;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) { }
}
