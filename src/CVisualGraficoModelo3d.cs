/// <summary>
/// A 3D model graphic element that holds the current frame and rotation filter. Each SetFrameData
/// pushes the filtered joint rotations onto the node transforms of the animator's prefab. Init
/// clears the frame, filter and sector and sets the type to VG_MODELO_3D. CreateDrawObject reports
/// true and Draw does nothing.
/// </summary>
public class CVisualGraficoModelo3d : CVisualGrafico {
	private TFrame3d m_pDatosFrame3d;

	private CFiltroInfoRotacional m_pFiltro;

	public CVisualGraficoModelo3d() { }

	public override int Init() {
		End();
		int result = base.Init();
		m_pDatosFrame3d                = null;
		m_pFiltro                      = null;
		m_DescPosMundo.pSector         = null;
		if (result == 0) {
			SetTipoVisualGrafico(TTipoVisualGrafico.VG_MODELO_3D);
		}

		return result;
	}

	public override void End() {
		if (IsOk()) {
			base.End();
		}
	}

	/// <summary>
	/// pFrame must be non-null whenever a filter is given, because its animator is read. Joints are
	/// walked up to the smaller of the joint count and the transform count; for example, 30 joints
	/// over 25 transforms touch joints 0 to 24. For each filtered joint, the rotation starts at
	/// identity. If the filter supplies a modifier, it is applied through the prefab; otherwise the
	/// transform's local rotation is set to whatever the filter left in rot.
	/// </summary>
	public void SetFrameData(TFrame3d pFrame, CFiltroInfoRotacional pFiltroRotacional) {
		m_pDatosFrame3d = pFrame;
		m_pFiltro = pFiltroRotacional;
		if (pFiltroRotacional != null) {
			AbiInstance abiPrefab = pFrame.m_pAnimator.m_abiPrefab;
			if (abiPrefab != null) {
				UnityEngine.Transform[] nodeTransforms = abiPrefab.GetNodeTransforms();
				if (nodeTransforms != null) {
					int numJoints = (int)pFrame.m_pAnimator.GetNumJoints();
					if (numJoints > nodeTransforms.Length) {
						numJoints = nodeTransforms.Length;
					}
					for (int i = 0; i < numJoints; i++) {
						if (pFiltroRotacional.HayFiltroJoint((uint)i)) {
							UnityEngine.Transform transform = nodeTransforms[i];
							if (transform != null) {
								UnityEngine.Quaternion rot = UnityEngine.Quaternion.identity;
								UnityEngine.Vector3 identity = UnityEngine.Vector3.zero;
								if (pFiltroRotacional.GetUnityJointModifier(i, ref rot, ref identity)) {
									abiPrefab.SetLocalRotation(i, rot);
								} else {
									transform.localRotation = rot;
								}
							}
						}
					}
				}
			}
		}
	}
	public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual Info, CTransformacionVisor trVisor, int iDetail, bool bAdicional) {
		return true;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}

	/// <summary>
	/// This is an overload without ref, not an override, so a call made through a CVisualGrafico
	/// reference reaches the base GetVisualExtents instead.
	/// </summary>
	public bool GetVisualExtents(TRect pgfxRect, uint nCamara) {
		return false;
	}

	public CModelo_Objetos3d GetModelo3D() {
		return m_pDatosFrame3d != null ? m_pDatosFrame3d.m_pModelo : null;
	}

	public TFrame3d GetFrame3D() {
		return m_pDatosFrame3d;
	}

	public CFiltroInfoRotacional GetFiltroRotacional() {
		return m_pFiltro;
	}
}
