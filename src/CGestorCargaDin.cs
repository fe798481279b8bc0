/// <summary>
/// Maps registered scenario numbers to in-memory virtual scenarios and picks zoom entries for a
/// requested world zoom. Each scenario is a grid of per-view, per-zoom bitmaps of 64-pixel block
/// indices. The abstract manager keeps an ok flag that Init sets and End clears. Its zoom helpers
/// call the subclass's GetEscenario, read each link's zoom level and translate it through a
/// six-value table. A scenario is a grid of links indexed by view and zoom entry, each owning one
/// bitmap. A bitmap stores one 16-bit block index per 64x64 cell, plus a table of changes that can
/// later overwrite cells whose change id matches.
/// </summary>
public abstract class CGestorCargaDin
{
	public const uint MAXNIVELES_ZOOM = 6u;

	/// <summary>
	/// Base zoom factor per zoom level, indexed by a link's uNivelZoom, so level 2 gives 0.5. Its
	/// length must equal MAXNIVELES_ZOOM, which guards every lookup.
	/// </summary>
	private static float[] ms_TablaNivelesZoom = new float[6] { 1f, 0.7f, 0.5f, 0.35f, 0.25f, 0.17f };

	protected uint m_uReadTime;

	protected uint m_uSeekTime;

	private bool m_bOk;

	protected CLinkedListPtr<TEscenarioCargaDin> m_ListaEscenarios = new CLinkedListPtr<TEscenarioCargaDin>();

	protected CLinkedListPtr<CVisorYUV> m_ListaVisores = new CLinkedListPtr<CVisorYUV>();

	public CGestorCargaDin()
	{
		m_bOk = false;
	}

	public abstract bool UsarCache();

	public abstract bool RegistraEscenario(uint uEscenario, string pszFichero);

	public abstract bool RegistraVisor(CVisorYUV pVisor);

	public abstract bool InvalidaCargasVisor(CVisorYUV pVisor);

	public abstract bool EjecutaCargaVisores(uint uLimiteCarga = 0);

	public abstract CVirtualEscenario GetEscenario(uint uEscenario);

	public abstract TEscenarioCargaDin GetEscenarioCargaDin(uint uEscenario);

	public abstract void RealizaCambiosBloquesYUV(int iEscenario, uint idCambio);

	/// <summary>
	/// End runs first, and virtually, so a subclass releases its resources before the flag is set
	/// again; Init can therefore be repeated.
	/// </summary>
	public bool Init()
	{
		End();
		m_bOk = true;
		return IsOk();
	}

	public virtual void End()
	{
		if (IsOk())
		{
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Returns -1 when the manager is not ok, the scenario is unknown, or the level is not below
	/// MAXNIVELES_ZOOM; otherwise the table value, e.g. level 3 gives 0.35. View and entry must lie
	/// inside the scenario's grid.
	/// </summary>
	public float GetZoomBase(uint uEscenario, uint uVista, uint uEntradaZoom)
	{
		float result = -1f;
		if (IsOk())
		{
			CVirtualEscenario escenario = GetEscenario(uEscenario);
			CVirtualEscenario.TLinkVirtualBitmapYUV linkVBitmap = ((escenario != null) ? escenario.GetLinkVBitmap(uVista, uEntradaZoom) : null);
			if (linkVBitmap != null && linkVBitmap.uNivelZoom < MAXNIVELES_ZOOM)
			{
				result = ms_TablaNivelesZoom[linkVBitmap.uNivelZoom];
			}
		}
		return result;
	}

	/// <summary>
	/// Picks the entry with the largest base zoom not above fZoomMundo. For example, entries with
	/// levels 0, 2 and 4 have bases 1, 0.5 and 0.25, so a world zoom of 0.6 selects the level-2
	/// entry. When none fits, or the scenario is unknown, the result is entry 0.
	/// </summary>
	public uint GetEntradaZoom(uint uEscenario, uint uVista, float fZoomMundo)
	{
		uint result = 0u;
		if (IsOk())
		{
			CVirtualEscenario escenario = GetEscenario(uEscenario);
			if (escenario != null)
			{
				float mejorZoomBase = 0f;
				for (uint i = 0u; i < escenario.GetNumZooms(); i++)
				{
					float zoomBase = GetZoomBase(uEscenario, uVista, i);
					// Requiring zoomBase > mejorZoomBase also rules out the -1 returned for invalid entries.
					if (zoomBase <= fZoomMundo && zoomBase > mejorZoomBase)
					{
						result = i;
						mejorZoomBase = zoomBase;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Scans the view's entries in order and stops at the first whose stored level equals
	/// uNivelZoom.
	/// </summary>
	public bool IsZoomPresent(uint uEscenario, uint uVista, uint uNivelZoom)
	{
		bool result = false;
		if (IsOk())
		{
			CVirtualEscenario escenario = GetEscenario(uEscenario);
			if (escenario != null)
			{
				for (uint i = 0u; i < escenario.GetNumZooms() && !result; i++)
				{
					if (escenario.GetLinkVBitmap(uVista, i).uNivelZoom == uNivelZoom)
					{
						result = true;
					}
				}
			}
		}
		return result;
	}

	public uint GetSeekTime()
	{
		return m_uSeekTime;
	}

	public uint GetReadTime()
	{
		return m_uReadTime;
	}
}
public class TInfoCambioBloqueYUV
{
	public uint idCambio;

	public uint uX;

	public uint uY;

	public uint uIdx;

	/// <summary>
	/// Reads four unsigned integers in the order id, X, Y, index; the file layout must follow this
	/// order.
	/// </summary>
	public void LoadFrom(CFichero aFile)
	{
		idCambio = aFile.ReadUint();
		uX = aFile.ReadUint();
		uY = aFile.ReadUint();
		uIdx = aFile.ReadUint();
	}
}
public class CVirtualBitmapYUV
{
	private uint m_uAnchoPixel;

	private uint m_uAltoPixel;

	private uint m_uAnchoBloques64;

	private uint m_uAltoBloques64;

	/// <summary>
	/// Indexed [row][column], that is [Y][X], with one row per 64-pixel block row.
	/// </summary>
	private ushort[][] m_papausIndiceBloques;

	/// <summary>
	/// Sized by the change count given to Init; null when that count is zero, so no change can be
	/// stored.
	/// </summary>
	private TInfoCambioBloqueYUV[] m_TablaCambiosYUV;

	private uint m_uNumCambiosBloquesYUV;

	public CVirtualBitmapYUV()
	{
		m_papausIndiceBloques = null;
	}

	public virtual void End()
	{
		if (IsOk())
		{
			m_TablaCambiosYUV = null;
			for (uint i = 0u; i < GetAltoBloques(); i++)
			{
				m_papausIndiceBloques[i] = null;
			}
			m_papausIndiceBloques = null;
		}
	}

	public bool IsOk()
	{
		return m_papausIndiceBloques != null;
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

	public ushort GetBlockIndex(uint uX, uint uY)
	{
		return m_papausIndiceBloques[uY][uX];
	}

	public bool IsInMemory()
	{
		return true;
	}

	/// <summary>
	/// Releases the previous arrays first; a zero width or height allocates nothing and returns
	/// false. Every row array starts zeroed.
	/// </summary>
	public bool Init(uint uAncho, uint uAlto, uint uNumCambiosBloquesYUV)
	{
		End();
		if (uAncho != 0 && uAlto != 0)
		{
			m_uAnchoPixel = uAncho;
			m_uAltoPixel = uAlto;
			// Rounds up to whole 64-pixel blocks: 130 pixels gives (130 + 63) >> 6 = 3 blocks.
			m_uAnchoBloques64 = m_uAnchoPixel + 63 >> 6;
			m_uAltoBloques64 = m_uAltoPixel + 63 >> 6;
			m_TablaCambiosYUV = null;
			m_uNumCambiosBloquesYUV = uNumCambiosBloquesYUV;
			if (m_uNumCambiosBloquesYUV != 0)
			{
				m_TablaCambiosYUV = Arrays.NewArray<TInfoCambioBloqueYUV>(m_uNumCambiosBloquesYUV);
			}
			m_papausIndiceBloques = new ushort[(int)GetAltoBloques()][];
			if (m_papausIndiceBloques != null)
			{
				for (uint i = 0u; i < GetAltoBloques(); i++)
				{
					m_papausIndiceBloques[i] = new ushort[(int)GetAnchoBloques()];
				}
			}
		}
		return IsOk();
	}

	public bool SetBlockIndex(uint uX, uint uY, uint uIdx)
	{
		if (IsOk())
		{
			// Keeps only the low 16 bits of the index, so 70000 is stored as 4464.
			m_papausIndiceBloques[uY][uX] = (ushort)(uIdx & 0xFFFF);
		}
		return IsOk();
	}

	/// <summary>
	/// An index at or past the change count, or a missing table, stores nothing, yet the result
	/// still reflects only IsOk.
	/// </summary>
	public bool SetBlockIndexCambios(uint iIndice, uint idCambio, uint uX, uint uY, uint uIdx)
	{
		if (IsOk() && m_TablaCambiosYUV != null && iIndice < m_uNumCambiosBloquesYUV)
		{
			m_TablaCambiosYUV[iIndice].idCambio = idCambio;
			m_TablaCambiosYUV[iIndice].uX = uX;
			m_TablaCambiosYUV[iIndice].uY = uY;
			m_TablaCambiosYUV[iIndice].uIdx = uIdx;
		}
		return IsOk();
	}

	public void RealizaCambiosBloquesYUV(int iEscenario, uint uVista, uint uZoom, uint idCambio)
	{
		CDescEscenario cDescEscenario = ((Globals.g_pMundo != null) ? Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(iEscenario) : null);
		if (cDescEscenario != null)
		{
			cDescEscenario.GetEmv();
		}
		// Applies matching changes in table order, so a later entry for the same cell wins.
		for (uint i = 0u; i < m_uNumCambiosBloquesYUV; i++)
		{
			if (m_TablaCambiosYUV[i].idCambio == idCambio)
			{
				SetBlockIndex(m_TablaCambiosYUV[i].uX, m_TablaCambiosYUV[i].uY, m_TablaCambiosYUV[i].uIdx);
			}
		}
	}
}
public class CVirtualEscenario
{
	public class TLinkVirtualBitmapYUV
	{
		public uint uNumBloques;

		public uint uNivelZoom;

		public uint uIdentificadorBloques;

		public CVirtualBitmapYUV pBitmapYUV;
	}

	private uint m_uNumVistas;

	private uint m_uNumNivelesZoom;

	/// <summary>
	/// Indexed [view][zoom entry] without range checks; callers keep indices below GetNumVistas and
	/// GetNumZooms.
	/// </summary>
	private TLinkVirtualBitmapYUV[][] m_papaLinksVBitmapsYUV;

	public CVirtualEscenario()
	{
		m_papaLinksVBitmapsYUV = null;
	}

	public virtual void End()
	{
		if (IsOk())
		{
			for (uint i = 0u; i < GetNumVistas(); i++)
			{
				if (m_papaLinksVBitmapsYUV[i] != null)
				{
					for (uint j = 0u; j < GetNumZooms(); j++)
					{
						m_papaLinksVBitmapsYUV[i][j].pBitmapYUV = null;
					}
					m_papaLinksVBitmapsYUV[i] = null;
				}
			}
			m_papaLinksVBitmapsYUV = null;
		}
	}

	public bool IsOk()
	{
		return m_papaLinksVBitmapsYUV != null;
	}

	public uint GetNumVistas()
	{
		return m_uNumVistas;
	}

	public uint GetNumZooms()
	{
		return m_uNumNivelesZoom;
	}

	public TLinkVirtualBitmapYUV GetLinkVBitmap(uint uVista, uint uEntradaZoom)
	{
		return m_papaLinksVBitmapsYUV[uVista][uEntradaZoom];
	}

	/// <summary>
	/// Passes only the change id to GameToUnity; this scenario's own bitmaps are left as they are.
	/// </summary>
	public void RealizaCambiosBloquesYUV(int iEscenario, uint idCambio)
	{
		GameToUnity.ChangeBlockEvent(idCambio);
	}

	/// <summary>
	/// Ends the old grid before rebuilding it; zero views or zero zooms return false. Each link
	/// starts at level 0 and identifier 0, with an empty bitmap that still needs its own Init.
	/// </summary>
	public bool Init(uint uVistas, uint uNivelesZoom)
	{
		End();
		if (uVistas != 0 && uNivelesZoom != 0)
		{
			m_uNumNivelesZoom = uNivelesZoom;
			m_uNumVistas = uVistas;
			m_papaLinksVBitmapsYUV = new TLinkVirtualBitmapYUV[(int)GetNumVistas()][];
			if (m_papaLinksVBitmapsYUV != null)
			{
				for (uint i = 0u; i < GetNumVistas(); i++)
				{
					m_papaLinksVBitmapsYUV[i] = Arrays.NewArray<TLinkVirtualBitmapYUV>(GetNumZooms());
					for (uint j = 0u; j < GetNumZooms(); j++)
					{
						m_papaLinksVBitmapsYUV[i][j].uNivelZoom = 0u;
						m_papaLinksVBitmapsYUV[i][j].uIdentificadorBloques = 0u;
						m_papaLinksVBitmapsYUV[i][j].pBitmapYUV = new CVirtualBitmapYUV();
					}
				}
			}
		}
		return IsOk();
	}

	protected CVirtualBitmapYUV GetVBitmap(uint uVista, uint uEntradaZoom)
	{
		return m_papaLinksVBitmapsYUV[uVista][uEntradaZoom].pBitmapYUV;
	}
}
