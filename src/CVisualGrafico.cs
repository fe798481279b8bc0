/*
 * Base class for the graphic elements that a CVisualDinamico holds in its slots. It keeps the init
 * and alpha flags, the element type, a world position descriptor and one screen rectangle for each
 * viewer index from 0 to 7. Subclasses may replace End, CreateDrawObject, Draw, GetFileOrdenacion
 * and GetGameObject. The container reads extents through GetVisualExtents and links itself back
 * through SetVisualDinamico.
 */
using UnityEngine;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;

public class TVisualGraficoSetup {
	public bool  bRefreshCache;
	public float fScalaMalla;
	public float fScalaBitmap;
}

public abstract class CVisualGrafico {
	public enum TTipoVisualGrafico : int {
		VG_UNDEFINED = 0,
		VG_BITMAP_SONIDO = 1,
		VG_FOCO = 2,
		VG_LUPA = 3,
		VG_MODELO_3D = 4,
		VG_POLIGONO = 5,
		VG_SPRITE = 6,
		VG_SPRITE_PLANO = 7,
		VG_SPRITE_SILUETA = 8,
		VG_LINEA = 9,
		VG_CABLE = 10,
	}

	public const int VG_CURVACOLORES_NINGUNA = 0;

	public const int VG_CURVACOLORES_SOMBRA = 1;

	public const int VG_CURVACOLORES_AMBIENTE = 2;

	/// <summary>
	/// The value of AMBIENTESOMBRA is SOMBRA and AMBIENTE OR-ed together.
	/// </summary>
	public const int VG_CURVACOLORES_AMBIENTESOMBRA = 3;

	private const uint FLAG_INITIALIZED = 1u;

	private const uint FLAG_ALFA = 2u;

	protected uint m_flags;

	protected uint m_uAlfa;

	protected TTipoVisualGrafico m_enmTipoVisualGrafico;

	protected TDescriptorPosicion m_DescPosMundo = new TDescriptorPosicion();

	protected TVector3 m_v3Org;

	protected uint m_uEscenario;

	protected bool               m_bClipped;
	/// <summary>
	/// Holds the screen rectangle for each viewer index. A width of 0 marks a viewer for which no
	/// extents are known.
	/// </summary>
	protected TRect[]            m_gfxRect = Arrays.NewArray<TRect>(8);
	protected float              m_fScalaMalla;
	protected float              m_fScalaBitmap;
	protected CVisualDinamico    m_visualDinamico;

	public CVisualGrafico() {
		m_flags = 0;
	}

	/// <summary>
	/// Replaces all flags with FLAG_INITIALIZED, which also turns alpha off. It zeroes each
	/// rectangle's width, so GetVisualExtents reports nothing until a width is set.
	/// </summary>
	public virtual int Init() {
		m_flags                      = FLAG_INITIALIZED;
		m_enmTipoVisualGrafico       = TTipoVisualGrafico.VG_UNDEFINED;
		m_bClipped                   = false;
		for (uint i = 0u; i < 8u; i++) {
			m_gfxRect[i].w = 0;
		}
		m_v3Org                      = TVector3.Zero;
		return 0;
	}

	public virtual void End() {
		m_flags = 0;
	}

	public bool IsOk() {
		return (m_flags & FLAG_INITIALIZED) != 0;
	}

	public TTipoVisualGrafico GetTipoVisualGrafico() {
		return m_enmTipoVisualGrafico;
	}

	public void SetDescPosMundo(TDescriptorPosicion DescPos) {
		m_DescPosMundo.CopyFrom(DescPos);
	}

	public void SetEscenario(uint uEscenario) {
		m_uEscenario = uEscenario;
	}

	public void SetOrg(TVector3 pOrg) {
		m_v3Org = pOrg;
	}

	public virtual void EnableAlfa(uint uAlfa) {
		m_flags |= FLAG_ALFA;
		m_uAlfa = uAlfa;
	}

	/// <summary>
	/// Clears only the flag; m_uAlfa keeps its last value.
	/// </summary>
	public virtual void DisableAlfa() {
		m_flags &= ~FLAG_ALFA;
	}

	/// <summary>
	/// Only the width is tested, so a rectangle with positive width and zero height still counts. A
	/// viewer index of 8 or more throws.
	/// </summary>
	public virtual bool GetVisualExtents(ref TRect pgfxRect, uint uIndiceVisor) {
		if (m_gfxRect[uIndiceVisor].w > 0) {
			pgfxRect.CopyFrom(m_gfxRect[uIndiceVisor]);
			return true;
		}
		return false;
	}

	public virtual bool CreateDrawObject(CRenderContext rc, uint nCamara, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, int iDetail = 0, bool bAdicional = false) {
		return false;
	}

	public virtual void Draw(CRenderContext rc, uint nCamara, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}

	public virtual string GetFileOrdenacion() {
		return null;
	}

	protected void SetTipoVisualGrafico(TTipoVisualGrafico enmTipo) {
		m_enmTipoVisualGrafico = enmTipo;
	}

	public virtual GameObject GetGameObject() { return null; }
	public void SetVisualDinamico(CVisualDinamico aSetting) => m_visualDinamico = aSetting;
	public CVisualDinamico GetVisualDinamico() => m_visualDinamico;
}
