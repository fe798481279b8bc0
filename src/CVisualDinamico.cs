/*
 * Holds one scene object's graphic elements in a fixed-size array of slots, along with its
 * positions, angle, light level, flags and up to eight per-camera comparable volumes. The usual
 * order is: Init, then SetNumVisualesGraficos, then SetVisualGrafico for each slot. GetRect and
 * GetScaledRect merge the elements' per-camera extents. GenerarComparable builds a camera's
 * comparable from the graphic volume, using the ordering position and the angle. End ends every
 * held element and forgets the comparables.
 */
using UnityEngine;

public class CVisualDinamico {
	/// <summary>
	/// Bits of m_flags. Init sets only FLAG_INITIALIZED, so a re-Init clears the hide and
	/// special-volume bits, and End zeroes all of them.
	/// </summary>
	private const uint FLAG_INITIALIZED = 1u;

	private const uint FLAG_HIDE = 2u;

	private const uint FLAG_HIGHLIGHT = 4u;

	private const uint FLAG_VOL_ESPECIAL = 16u;

	private uint m_flags;

	public TDescriptorPosicion m_DescPosMundo = new TDescriptorPosicion();

	private uint m_uUltimoTickDibujado;

	/// <summary>
	/// This position is passed to the graphic volume when a comparable is built. SetPos writes it
	/// together with m_vPosReferencia; SetPosOrdenacion writes it alone.
	/// </summary>
	private TVector3 m_vPosOrdenacion;

	private TVector3 m_vPosReferencia;

	private TVector3 m_v3Org;

	public uint m_uEscenario;

	private bool m_bPersp;

	private bool m_bEnSombra;

	private int m_iVisualGraficoNoPintable;

	private ETipoVisualDinamico m_eTipo;

	private TAngulo m_angle;

	private float m_fLightLevel;

	private CVisualGrafico[] m_papVisualesGraficos;

	private uint m_maxVisualesGraficos;

	private CGraphicVolume m_volume = new CGraphicVolume();

	/// <summary>
	/// Holds one comparable per camera index, created on first use by GenerarComparable. A camera
	/// index of 8 or more throws IndexOutOfRangeException.
	/// </summary>
	private CComparableVolume[] m_apComparableVolumes = Arrays.NewArray<CComparableVolume>(8);

	private uint m_abDrawSetupHecha;

	private ushort m_TraceColor;

	private string m_pszFileOrdenacion;

	private bool m_bCalculadoFileOrdenacion;

	public bool debugFlag { get; set; }

	public CVisualDinamico() {
		m_flags = 0u;
	}

	public void Dispose() { End(); }

	/// <summary>
	/// End runs first so that a re-Init releases the current elements and comparables; on a new
	/// object it does nothing, because the initialised bit is not set yet. The angle, the ordering
	/// and reference positions, and the world descriptor apart from its sector keep their values.
	/// </summary>
	public int Init() {
		End();
		m_pszFileOrdenacion             = null;
		m_bCalculadoFileOrdenacion      = false;
		m_flags                         = FLAG_INITIALIZED;
		m_fLightLevel                   = 0;
		m_TraceColor                    = 65535;
		LimpiarDrawSetupHecha();
		m_papVisualesGraficos           = null;
		m_maxVisualesGraficos           = 0;
		m_bPersp                        = false;
		m_DescPosMundo.pSector          = null;
		m_uEscenario                    = 0;
		m_uUltimoTickDibujado           = 0;
		m_iVisualGraficoNoPintable      = -1;
		m_v3Org                         = TVector3.Zero;
		m_eTipo                         = ETipoVisualDinamico.TVD_INDEFINIDO;
		return 0;
	}

	/// <summary>
	/// Acts only on an initialised object, so a second call does nothing. Each held element gets
	/// its own End before the array is dropped.
	/// </summary>
	public void End() {
		if (IsOk()) {
			SetNumVisualesGraficos(0);
			BorrarComparables();
			m_flags = 0;
		}
	}

	public bool IsOk() {
		return (m_flags & FLAG_INITIALIZED) != 0;
	}


	public void SetPosOrdenacion(TVector3 vPos) {
		m_vPosOrdenacion = vPos;
	}

	public TVector3 GetPos() {
		return m_vPosReferencia;
	}

	public TVector3 GetOrg() {
		return m_v3Org;
	}

	public void SetDescPosMundo(TDescriptorPosicion DescPos) {
		m_DescPosMundo.CopyFrom(DescPos);
	}

	public void SetEscenario(uint uEscenario) {
		m_uEscenario = uEscenario;
	}

	public void SetAngle(TAngulo angle) {
		if (!m_angle.EsIgual(angle)) {
			m_angle.CopyFrom(angle);
		}
	}

	public TAngulo GetAngle() {
		return m_angle;
	}

	public void SetLightLevel(float fLightLevel) {
		m_fLightLevel = fLightLevel;
	}

	public float GetLightLevel() {
		return m_fLightLevel;
	}
	public void SetPersp(bool bPersp) {
		m_bPersp = bPersp;
	}

	public void Show(bool bShow) {
		m_flags = bShow ? (m_flags & ~FLAG_HIDE) : (m_flags | FLAG_HIDE);
	}

	public void SetTraceColor(ushort color) {
		m_TraceColor = color;
	}

	public ushort GetTraceColor() {
		return m_TraceColor;
	}

	public void SetVisualGraficoNoPintable(int iVisualGrafico) {
		m_iVisualGraficoNoPintable = iVisualGrafico;
	}
	
	public void SetEsVolEspecial(bool bEspecial) {
		m_flags = bEspecial ? m_flags | FLAG_VOL_ESPECIAL : (m_flags & ~FLAG_VOL_ESPECIAL);
	}

	public bool GetEsVolEspecial() {
		return (m_flags & FLAG_VOL_ESPECIAL) != 0;
	}

	public void LimpiarDrawSetupHecha() {
		m_abDrawSetupHecha = 0;
	}

	public CGraphicVolume GetVolume() {
		return m_volume;
	}

	public void BorrarComparables() {
		for (int i = 0; i < m_apComparableVolumes.Length; i++) {
			m_apComparableVolumes[i] = null;
		}
	}

	/// <summary>
	/// Returns 0 when the comparable's screen rectangle has a positive width or height, and 1
	/// otherwise. If SetupComparable fails, the result is judged on TRect.Min instead. The
	/// comparable stays in its slot either way.
	/// </summary>
	public int GenerarComparable(uint nCamara, GE_TInfoCamaraEscenarioVisual info) {
		if (m_apComparableVolumes[nCamara] == null) {
			m_apComparableVolumes[nCamara] = new CComparableVolume();
		}
		bool result = m_volume.SetupComparable(m_apComparableVolumes[nCamara], m_vPosOrdenacion, m_angle, info) == 0;
		TRect gfxRect = TRect.Min;
		if (result) {
			gfxRect.CopyFrom(m_apComparableVolumes[nCamara].GetGfxRect());
		}
		return (gfxRect.w > 0 || gfxRect.h > 0) ? 0 : 1;
	}

	public bool IsHidden() {
		return (m_flags & FLAG_HIDE) != 0;
	}

	public CComparableVolume GetComparableVolume(uint nCamara) {
		return m_apComparableVolumes[nCamara];
	}

	public void SetTipoOrdenacion(ETipoVisualDinamico _eTipo) {
		m_eTipo = _eTipo;
	}

	public ETipoVisualDinamico GetTipoOrdenacion() {
		return m_eTipo;
	}

	/// <summary>
	/// Ends every held element and replaces the array with new empty slots, so resizing never keeps
	/// any elements. For example, a count of 3 gives null slots 0 to 2. A count of 0 leaves the
	/// array null, and after that the slot accessors throw NullReferenceException.
	/// </summary>
	public int SetNumVisualesGraficos(uint maxVisualesGraficos) {
		if (m_papVisualesGraficos != null) {
			for (uint i = 0; i < m_maxVisualesGraficos; i++) {
				if (m_papVisualesGraficos[i] != null) {
					m_papVisualesGraficos[i].End();
				}
				m_papVisualesGraficos[i] = null;
			}
			m_papVisualesGraficos = null;
		}
		m_papVisualesGraficos = maxVisualesGraficos > 0 ? new CVisualGrafico[maxVisualesGraficos] : null;

		m_maxVisualesGraficos = m_papVisualesGraficos != null ? maxVisualesGraficos : 0;
		return m_maxVisualesGraficos != maxVisualesGraficos ? 1 : 0;
	}

	/// <summary>
	/// Slot n must exist. Passing the element already in the slot does nothing. A different element
	/// ends the previous occupant, and the new one is pointed back at this object.
	/// </summary>
	public void SetVisualGrafico(CVisualGrafico pVisGraf, uint n = 0) {
		if (m_papVisualesGraficos[n] != pVisGraf) {
			if (m_papVisualesGraficos[n] != null) {
				m_papVisualesGraficos[n].End();
			}
			m_papVisualesGraficos[n] = pVisGraf;
			if (pVisGraf != null) {
				pVisGraf.SetVisualDinamico(this);
			}
		}
	}

	/// <summary>
	/// Detaches the element and ends it before returning it, so the caller receives an ended
	/// element that needs a new Init.
	/// </summary>
	public CVisualGrafico RemoveVisualGrafico(uint n = 0) {
		CVisualGrafico cVisualGrafico = m_papVisualesGraficos[n];
		m_papVisualesGraficos[n] = null;
		if (cVisualGrafico != null) {
			cVisualGrafico.SetVisualDinamico(null);
			cVisualGrafico.End();
		}
		return cVisualGrafico;
	}

	public CVisualGrafico GetVisualGrafico(uint n = 0) {
		return m_papVisualesGraficos[n];
	}

	public uint GetNumVisualesGraficos() {
		return m_maxVisualesGraficos;
	}

	public void SetPos(TVector3 vPos) {
		m_vPosOrdenacion = vPos;
		m_vPosReferencia = vPos;
	}

	public void SetOrg(TVector3 pOrg) {
		m_v3Org = pOrg;
	}

	public void SetPosReferencia(TVector3 vPos) {
		m_vPosReferencia = vPos;
	}

	public TVector3 GetPosReferencia() {
		return m_vPosReferencia;
	}

	public TVector3 GetPosOrdenacion() {
		return m_vPosOrdenacion;
	}

	/// <summary>
	/// The first loop copies the first element that reports extents for the camera straight into
	/// pRect. The second loop merges each later element's extents into it with AddRect. For
	/// example, slots [null, A, B] where A and B both report give AddRect(A, B) and true. If there
	/// are slots but none reports, pRect keeps its input value and the result is false; with no
	/// slots at all, pRect becomes TRect.Min.
	/// </summary>
	public bool GetRect(ref TRect pRect, uint nCamara) {
		uint numRects = 0u;
		if (m_maxVisualesGraficos > 0) {
			uint i = 0u;
			while (i < m_maxVisualesGraficos) {
				if (m_papVisualesGraficos[i] != null &&
				    m_papVisualesGraficos[i].GetVisualExtents(ref pRect, nCamara)) {
					numRects++;
					i++;
					break;
				}

				i++;
			}

			if (i < m_maxVisualesGraficos) {
				for (; i < m_maxVisualesGraficos; i++) {
					TRect pgfxRect = new TRect();
					if (m_papVisualesGraficos[i] != null
					    && m_papVisualesGraficos[i].GetVisualExtents(ref pgfxRect, nCamara)) {
						GlobalMembers.AddRect(ref pRect, pRect, pgfxRect);
						numRects++;
					}
				}
			}
		} else {
			pRect = TRect.Min;
		}

		return numRects != 0;
	}

	/// <summary>
	/// Takes exactly the same steps as GetRect.
	/// </summary>
	public bool GetScaledRect(ref TRect pRect, uint nCamara) {
		uint numRects = 0u;
		if (m_maxVisualesGraficos > 0) {
			uint i = 0u;
			while (i < m_maxVisualesGraficos) {
				if (m_papVisualesGraficos[i] != null &&
				    m_papVisualesGraficos[i].GetVisualExtents(ref pRect, nCamara)) {
					numRects++;
					i++;
					break;
				}

				i++;
			}

			if (i < m_maxVisualesGraficos) {
				for (; i < m_maxVisualesGraficos; i++) {
					TRect pgfxRect = new TRect();
					if (m_papVisualesGraficos[i] != null
					    && m_papVisualesGraficos[i].GetVisualExtents(ref pgfxRect, nCamara)) {
						GlobalMembers.AddRect(ref pRect, pRect, pgfxRect);
						numRects++;
					}
				}
			}
		} else {
			pRect = TRect.Min;
		}

		return numRects != 0;
	}

	public void GetDescPosMundo(TDescriptorPosicion pDescPos) {
		pDescPos.CopyFrom(m_DescPosMundo);
	}

	public bool GetPersp() {
		return m_bPersp;
	}

	/// <summary>
	/// Returns the sector floor height at the descriptor's x and y when a sector is set; otherwise
	/// returns the z of the reference position.
	/// </summary>
	public float GetFloorHeight() {
		if (m_DescPosMundo.pSector != null) {
			return m_DescPosMundo.pSector.GetAlturaUnsafe(m_DescPosMundo.Posicion.x, m_DescPosMundo.Posicion.y);
		}

		return m_vPosReferencia.z;
	}

	public bool FueDibujadoElTick(uint uTickAnterior) {
		return m_uUltimoTickDibujado == uTickAnterior;
	}

	/// <summary>
	/// Scans the slots in order just once and caches the first non-empty name. For example, slots
	/// returning [null, "", "first", "second"] cache "first". Later calls return the cached value,
	/// which is null if nothing was found, until Init clears the computed flag.
	/// </summary>
	public string GetFileOrdenacion() {
		if (!m_bCalculadoFileOrdenacion) {
			for (uint i = 0u; i < m_maxVisualesGraficos; i++) {
				if (m_pszFileOrdenacion != null) {
					break;
				}
				if (m_papVisualesGraficos[i] != null) {
					string fileOrdenacion = m_papVisualesGraficos[i].GetFileOrdenacion();
					if (!string.IsNullOrEmpty(fileOrdenacion)) {
						m_pszFileOrdenacion = fileOrdenacion;
					}
				}
			}

			m_bCalculadoFileOrdenacion = true;
		}

		return m_pszFileOrdenacion;
	}
}
