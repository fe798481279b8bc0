/*
 * A cable graphic element between two points, carried by a CableInstance component on an
 * instantiated prefab. The constructor and Init create that instance, and Init hands it the
 * endpoints, pattern, colour and shadow flag. End destroys its GameObject, and Draw here does
 * nothing.
 */
using UnityEngine;

public class TInfoVistaCable {
	public CBitmapRLE16[] pBitmap;
	public uint           uGiro;
	public uint           uIncl;

	public TInfoVistaCable() { }
}

/// <summary>
/// Unlike the other elements, the scene object is made in the constructor. An instance that has
/// been ended has no cable object until a later Init makes it again.
/// </summary>
public class CVisualGraficoCable : CVisualGrafico {
	/// <summary>
	/// These pattern values are passed unchanged to the cable component; NPATTERNS is how many
	/// there are.
	/// </summary>
	public const uint PATTERN_UNIFORME = 0u;
	public const uint PATTERN_CUERDA   = 1u;
	public const uint NPATTERNS        = 2u;

	private CableInstance m_cableInstance;


	public CVisualGraficoCable() {
		CreaCableInstance();
	}

	private void CreaCableInstance() {
		GameObject cablePrefab = GameToUnity.GetCablePrefab();
		if (cablePrefab != null) {
			GameObject newCableObject = GameToUnity.InstantiatePrefabInWorld(cablePrefab, "SPRITE");
			if (newCableObject != null) {
				newCableObject.transform.localScale = Vector3.one;
				m_cableInstance = newCableObject.GetComponentInChildren<CableInstance>();
				m_cableInstance.SetVisualGrafico(this);
			}
		}
	}

	public override GameObject GetGameObject() {
		return m_cableInstance == null ? null : m_cableInstance.gameObject;
	}

	public override void End() {
		if (IsOk()) {
			if (m_cableInstance != null) {
				Object.Destroy(m_cableInstance.gameObject);
				m_cableInstance = null;
			}
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// End runs first. If it destroyed the scene object, or none existed, a new one is made, so
	/// each Init leaves one cable object whenever the prefab is available. Base Init then resets
	/// the flags and rectangles before the type becomes VG_CABLE.
	/// </summary>
	public int Init(TVector3 vA, TVector3 vB, uint uPattern, byte uR, byte uG, byte uB, bool bSombra = false) {
		End();
		if (m_cableInstance == null) {
			CreaCableInstance();
		}
		if (Init() == 0) {
			SetTipoVisualGrafico(TTipoVisualGrafico.VG_CABLE);
			m_cableInstance.Init(vA, vB, uPattern, uR, uG, uB, bSombra);
		}
		return 0;
	}

	/// <summary>
	/// Reports true without building anything here.
	/// </summary>
	public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, int iDetail, bool bAdicional = false) {
		return true;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}

	private void LiberaVars() { }
}
