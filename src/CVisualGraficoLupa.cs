/*
 * A magnifier graphic element that records its kind and the type VG_LUPA. It holds no scene
 * object, and Draw does nothing.
 */
using UnityEngine;

public class CVisualGraficoLupa : CVisualGrafico {
	public enum TTipoLupa : int {
		LUPA_FRANCOTIRADOR = 0,
	}

	protected TVector3     m_vPosEnMundo;
	protected TTipoLupa    m_Tipo;

	public override void End() {
		if (IsOk()) {
			base.End();
		}
	}

	public int Init(TTipoLupa Tipo = TTipoLupa.LUPA_FRANCOTIRADOR) {
		End();
		m_Tipo = Tipo;
		if (base.Init() == 0) {
			SetTipoVisualGrafico(TTipoVisualGrafico.VG_LUPA);
			return 0;
		}

		return 1;
	}
	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}

	/// <summary>
	/// Only LUPA_FRANCOTIRADOR maps to a bitmap, fetched through the global application manager.
	/// The as cast gives null when the returned object is not a CBitmapLupa.
	/// </summary>
	private CBitmapLupa GetBitmapLupa() {
		CBitmapLupa result = null;
		if (m_Tipo == TTipoLupa.LUPA_FRANCOTIRADOR) {
			result = Globals.g_pGestorAplicacion.GetGestorEfectosTableados().GetBitmapLupaFrancotirador() as CBitmapLupa;
		}

		return result;
	}
}
