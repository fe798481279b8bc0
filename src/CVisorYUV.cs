/*
 * Tracks a viewport over one scenario bitmap: its pixel size, its position in bitmap pixels and
 * the range of 64-pixel blocks it covers. Zoom entries and base zoom factors come from the load
 * manager. Init validates the manager and size, computes block counts and runs SetBitmap and
 * SetPos once; SetSize re-runs Init when the size or cache factor changes. SetBitmap picks the
 * zoom entry for a world zoom and resets cache state when the view changes. SetPos converts a
 * world position to bitmap pixels, derives the covered block range from the zoom ratio and, when
 * caching is on, grows the cache size in the direction of movement.
 */
using System;
using UnityEngine;

public class CVisorYUV
{
	public enum EEstadoVisor
	{
		SALTANDO,
		SCROLL
	}

	/// <summary>
	/// Active-view snapshot returned by reference from GetInfoVistaActual; SetPos clamps block
	/// ranges to its block counts.
	/// </summary>
	public class TInfoVistaActual
	{
		public uint uEscenario;

		public uint uVista;

		public uint uEntradaZoom;

		public uint uAnchoPixel;

		public uint uAltoPixel;

		public uint uAnchoBloques64;

		public uint uAltoBloques64;

		public uint uIdentificadorBloques;
	}

	private bool m_bOk;

	private bool m_bUsarCache;

	private bool m_bTrace;

	private uint m_uAnchoPixel;

	private uint m_uAltoPixel;

	private uint m_uAnchoBloques64;

	private uint m_uAltoBloques64;

	private float m_fXPos;

	private float m_fYPos;

	private float m_fZoomVista;

	private float m_fInvZoomVista;

	private float m_fZoomMundo;

	private float m_fRatioZoom;

	private float m_fInvRatioZoom;

	private uint m_uFactorCache;

	private uint m_uAnchoCache;

	private uint m_uAltoCache;

	/// <summary>
	/// Signed movement in bitmap pixels between the last two SetPos calls; its sign selects the
	/// side on which the cache grows.
	/// </summary>
	private int m_iPosCargaX;

	private int m_iPosCargaY;

	/// <summary>
	/// Inclusive block range covered by the viewport.
	/// </summary>
	private int m_iBloque64Xi;

	private int m_iBloque64Yi;

	private int m_iBloque64Xf;

	private int m_iBloque64Yf;

	public uint m_uNumBloquesCache;

	public uint m_uAnchoCacheInicial;

	public uint m_uAltoCacheInicial;

	private CGestorCargaDin m_pGestorCarga;

	private TInfoVistaActual m_InformacionVistaActiva = new TInfoVistaActual();

	public CVisorYUV()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public bool Init(CGestorCargaDin pGestorCarga, uint uAncho, uint uAlto, uint uFactorCache)
	{
		End();
		if (pGestorCarga != null && pGestorCarga.IsOk() && uAncho != 0 && uAlto != 0)
		{
			m_bUsarCache = false;
			m_bOk = true;
			m_uFactorCache = uFactorCache;
			m_fXPos = 0f;
			m_fYPos = 0f;
			m_pGestorCarga = pGestorCarga;
			m_bTrace = false;
			m_uAnchoPixel = uAncho;
			m_uAltoPixel = uAlto;
			// One extra block per axis: a 640-pixel window starting inside a block can touch (640
			// + 63) >> 6 = 10 blocks plus 1, so 11.
			m_uAnchoBloques64 = 1 + (m_uAnchoPixel + 63 >> 6);
			m_uAltoBloques64 = 1 + (m_uAltoPixel + 63 >> 6);
			m_uNumBloquesCache = 0u;
			m_uAnchoCacheInicial = 0u;
			m_uAltoCacheInicial = 0u;
			// Both calls need m_bOk already true; if either fails, the viewer is ended.
			if (!SetBitmap(0u, 0u, 0f, bForceReset: true) || !SetPos(0f, 0f, bPredice: false))
			{
				End();
			}
			// uint.MaxValue matches no smaller scenario number, so the next SetBitmap always sees
			// a change.
			m_InformacionVistaActiva.uEscenario = uint.MaxValue;
		}
		return IsOk();
	}

	public void End()
	{
		if (IsOk())
		{
			m_pGestorCarga.InvalidaCargasVisor(this);
		}
		m_bOk = false;
	}

	/// <summary>
	/// A cache value of 0 keeps the current factor. Init runs again only when size or factor
	/// differs, which also resets position and zoom.
	/// </summary>
	public bool SetSize(uint uXSize, uint uYSize, uint uCache)
	{
		bool result = true;
		if (IsOk() && uXSize > 0 && uYSize > 0)
		{
			if (uCache == 0)
			{
				uCache = m_uFactorCache;
			}
			if (uXSize != GetAncho() || uYSize != GetAlto() || uCache != m_uFactorCache)
			{
				result = Init(m_pGestorCarga, uXSize, uYSize, uCache);
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Stores the world zoom and asks the manager for the matching entry. A change of scenario,
	/// view or entry, or bForceReset, cancels this viewer's loads, restores the initial cache sizes
	/// and clears the movement offsets.
	/// </summary>
	public bool SetBitmap(uint uEscenario, uint uVista, float fZoom, bool bForceReset)
	{
		bool result = true;
		if (IsOk())
		{
			m_fZoomMundo = fZoom;
			uint entradaZoom = m_pGestorCarga.GetEntradaZoom(uEscenario, uVista, m_fZoomMundo);
			if (bForceReset || m_InformacionVistaActiva.uEscenario != uEscenario || m_InformacionVistaActiva.uVista != uVista || m_InformacionVistaActiva.uEntradaZoom != entradaZoom)
			{
				m_pGestorCarga.InvalidaCargasVisor(this);
				m_uAnchoCache = m_uAnchoCacheInicial;
				m_uAltoCache = m_uAltoCacheInicial;
				m_iPosCargaX = 0;
				m_iPosCargaY = 0;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	public bool SetPos(float fXPos, float fYPos, bool bPredice)
	{
		bool result = true;
		if (IsOk())
		{
			// A -1 from an invalid entry makes the inverse zoom, the ratio and the inverse ratio
			// all 0, so no division by zero follows.
			m_fZoomVista = m_pGestorCarga.GetZoomBase(m_InformacionVistaActiva.uEscenario, m_InformacionVistaActiva.uVista, m_InformacionVistaActiva.uEntradaZoom);
			m_fInvZoomVista = ((m_fZoomVista > 0f) ? (1f / m_fZoomVista) : 0f);
			m_fRatioZoom = m_fZoomMundo * m_fInvZoomVista;
			m_fInvRatioZoom = ((m_fRatioZoom > 0f) ? (1f / m_fRatioZoom) : 0f);
			// Movement must be computed before m_fXPos and m_fYPos are overwritten, while they
			// still hold the previous bitmap position.
			int iPosCargaX = (int)(fXPos * m_fZoomVista - m_fXPos);
			int iPosCargaY = (int)(fYPos * m_fZoomVista - m_fYPos);
			m_fXPos = fXPos * m_fZoomVista;
			m_fYPos = fYPos * m_fZoomVista;
			int xIni = (int)Mathf.Floor(m_fXPos);
			int yIni = (int)Mathf.Floor(m_fYPos);
			// Screen size times the inverse ratio gives the bitmap pixels covered. With base 0.5
			// and world zoom 0.25, the ratio is 0.5 and its inverse 2. At world X 100 the start is
			// 50 and the end is ceil(50 + 640 x 2) = 1330, so the blocks run from 0 to 1330 >> 6 =
			// 20.
			int xFin = (int)Math.Ceiling(m_fXPos + GetAncho() * m_fInvRatioZoom);
			int yFin = (int)Math.Ceiling(m_fYPos + GetAlto() * m_fInvRatioZoom);
			m_iBloque64Xi = xIni >> 6;
			m_iBloque64Yi = yIni >> 6;
			m_iBloque64Xf = xFin >> 6;
			m_iBloque64Yf = yFin >> 6;
			int maxBloqueX = (int)m_InformacionVistaActiva.uAnchoBloques64 - 1;
			int maxBloqueY = (int)m_InformacionVistaActiva.uAltoBloques64 - 1;
			// Clamps each bound into 0 to count - 1 of the active view's block grid.
			m_iBloque64Xi = ((m_iBloque64Xi < 0) ? 0 : ((m_iBloque64Xi > maxBloqueX) ? maxBloqueX : m_iBloque64Xi));
			m_iBloque64Xf = ((m_iBloque64Xf < 0) ? 0 : ((m_iBloque64Xf > maxBloqueX) ? maxBloqueX : m_iBloque64Xf));
			m_iBloque64Yi = ((m_iBloque64Yi < 0) ? 0 : ((m_iBloque64Yi > maxBloqueY) ? maxBloqueY : m_iBloque64Yi));
			m_iBloque64Yf = ((m_iBloque64Yf < 0) ? 0 : ((m_iBloque64Yf > maxBloqueY) ? maxBloqueY : m_iBloque64Yf));
			if (UsarCache())
			{
				int iBloque64Xi = m_iBloque64Xi;
				int iBloque64Yi = m_iBloque64Yi;
				int iBloque64Xf = m_iBloque64Xf;
				int iBloque64Yf = m_iBloque64Yf;
				m_uAnchoCache = GetAnchoBloques();
				m_uAltoCache = GetAltoBloques();
				m_iPosCargaX = iPosCargaX;
				// Any movement on an axis widens the cache by one block on that axis.
				if (iPosCargaX != 0)
				{
					m_uAnchoCache++;
					if (iPosCargaX > 0)
					{
						iBloque64Xf++;
					}
					else
					{
						iBloque64Xi--;
					}
				}
				m_iPosCargaY = iPosCargaY;
				if (iPosCargaY != 0)
				{
					m_uAltoCache++;
					if (iPosCargaY > 0)
					{
						iBloque64Yf++;
					}
					else
					{
						iBloque64Yi--;
					}
				}
				if (bPredice)
				{
					if (iPosCargaX != 0)
					{
						// Prediction moves the cache toward its initial size in proportion to
						// movement over 64 pixels. With initial 20, current 12 and movement 32,
						// the cache grows by 8 x 32 / 64 = 4, to 16.
						m_uAnchoCache += (uint)((int)(m_uAnchoCacheInicial - m_uAnchoCache) * Mathf.Abs(iPosCargaX)) / 64u;
					}
					if (iPosCargaY != 0)
					{
						m_uAltoCache += (uint)((int)(m_uAltoCacheInicial - m_uAltoCache) * Mathf.Abs(iPosCargaY)) / 64u;
					}
				}
				// The cache never ends above its initial size on either axis.
				m_uAltoCache = Math.Min(m_uAltoCacheInicial, m_uAltoCache);
				m_uAnchoCache = Math.Min(m_uAnchoCacheInicial, m_uAnchoCache);
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	public void SetTrace(bool bTrace)
	{
		m_bTrace = bTrace;
	}

	public bool UsarCache()
	{
		return m_bUsarCache;
	}

	public TInfoVistaActual GetInfoVistaActual()
	{
		return m_InformacionVistaActiva;
	}

	/// <summary>
	/// Looks up the entry for fZoom and reports that bitmap's pixel size. The scenario must be
	/// registered and the view must lie within its grid.
	/// </summary>
	public bool GetSizeVista(ref TVectorI2 vTam, uint uEscenario, uint uVista, float fZoom)
	{
		bool result = true;
		if (IsOk())
		{
			uint entradaZoom = m_pGestorCarga.GetEntradaZoom(uEscenario, uVista, fZoom);
			vTam.x = (int)m_pGestorCarga.GetEscenario(uEscenario).GetLinkVBitmap(uVista, entradaZoom).pBitmapYUV.GetAncho();
			vTam.y = (int)m_pGestorCarga.GetEscenario(uEscenario).GetLinkVBitmap(uVista, entradaZoom).pBitmapYUV.GetAlto();
		}
		else
		{
			result = false;
		}
		return result;
	}

	public uint GetAncho()
	{
		return m_uAnchoPixel;
	}

	public uint GetAlto()
	{
		return m_uAltoPixel;
	}

	public uint GetAnchoBloques()
	{
		return m_uAnchoBloques64;
	}

	public uint GetAltoBloques()
	{
		return m_uAltoBloques64;
	}

	public float GetRatioZoom()
	{
		return m_fRatioZoom;
	}

	public float GetNivelZoom()
	{
		return m_fZoomVista;
	}

	public bool IsDrawAviable()
	{
		return true;
	}

	public bool IsZoomPresent(uint uNivelZoom)
	{
		return true;
	}

	public bool Draw(CRenderContext pRender, float fX, float fY, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawBlend50(CRenderContext pRender, float fX, float fY, bool bUsaCurva)
	{
		return true;
	}

	public bool RedondeaOrigen(TVector2 vPosOrig, ref TVector2 vPosEnMapa)
	{
		bool result = true;
		if (IsOk())
		{
			// Snaps a world position down to a whole bitmap pixel and back: base 0.5 and x 7.3
			// give floor(3.65) = 3, then 3 x 2 = 6.
			vPosEnMapa.x = (int)Mathf.Floor(vPosOrig.x * m_fZoomVista) * m_fInvZoomVista;
			vPosEnMapa.y = (int)Mathf.Floor(vPosOrig.y * m_fZoomVista) * m_fInvZoomVista;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public bool DrawRect_NoZoom(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawRect_NoZoom_YaDescomprimido(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawRect_NoZoom_YaDescomprimido_Blend50(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawRect_Zoom(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawRect_Zoom_YaDescomprimido(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawRect_Zoom_YaDescomprimido_Blend50(ref ushort pusSurface, uint uSalto, float fX, float fY, int iAnchoMapa, int iAltoMapa, bool bUsaCurva)
	{
		return true;
	}

	public bool ShowTrace(CRenderContext pRender, int iX, int iY)
	{
		return true;
	}

	public void NotyficaCambiosBloquesYUV(uint uVista, uint uZoom, uint uX, uint uY)
	{
	}

	public bool Draw_OneStep(CRenderContext pRender, float fX, float fY, bool bUsaCurva, bool bBlend50)
	{
		return true;
	}

	public bool Draw_OneStep_Zoom(CRenderContext pRender, float fX, float fY, bool bUsaCurva, bool bBlend50)
	{
		return true;
	}

	public bool DrawBlend50_OneStep(CRenderContext pRender, float fX, float fY, bool bUsaCurva)
	{
		return true;
	}

	public bool DrawBlend50_OneStep_Zoom(CRenderContext pRender, float fX, float fY, bool bUsaCurva)
	{
		return true;
	}

	public bool IsBloque64Load(uint uX64, uint uY64)
	{
		return true;
	}
}
