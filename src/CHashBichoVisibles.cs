/*
 * Keeps a second grid with the same layout as the bicho hash, holding only CBicho and CDummy sets
 * per cell, with no bombas, barriles or ally flags. Positions map to cells by subtracting the
 * minimum and shifting by m_uLog2, which is 6 after Init. When a cell gets its first object, it is
 * logged in a static FastList shared by all instances. GestorMemoriaExterno_Vacia then empties
 * exactly those cells and rewinds the record cache for the next cycle.
 */
using System.Runtime.CompilerServices;

// ====================================================
// TCeldaVisibles
// ====================================================
public class TCeldaVisibles 
{
	public CDynamicSet<CBicho> ConjuntoBichosList = new CDynamicSet<CBicho>();
	public CDynamicSet<CDummy> ConjuntoDummysList = new CDynamicSet<CDummy>();
};


// ====================================================
// TCeldaUsadaVisibles
// ====================================================
public class TCeldaUsadaVisibles 
{
	public TVectorI2 Vector;
	public CHashBichoVisibles pHashBichoVisibles;
};


// ====================================================
// CHashBichoVisibles
// ====================================================
public class CHashBichoVisibles
{
	/// <summary>
	/// Follows the same steps as CHashBicho.Init, but uses the cell sets as constructed without
	/// calling Init on them. Always returns 0.
	/// </summary>
	public int Init(float MinX, float MinY, float MaxX, float MaxY, float fRadio)
	{
		End();
		BorraVars();
		m_MinX = MinX;
		m_MinY = MinY;
		m_MaxX = MaxX;
		m_MaxY = MaxY;
		m_uLog2 = CalcLog2Aprox(fRadio);
		// Replaces the value just computed, which fixes cells at 64 units on a side.
		m_uLog2 = 6;
		m_uNumBichos = 0;
		m_uNumDummys = 0;
		
		// Uses the point one unit past the max corner so that the max edge is inside the grid;
		// MaxX 1000 with MinX 0 gives 16 columns.
		m_DimCeldasX = GetIJCeldaUnsafe(MaxX + 1, MaxY + 1).x + 1;
		m_DimCeldasY = GetIJCeldaUnsafe(MaxX + 1, MaxY + 1).y + 1;

		if ((m_DimCeldasX > 0) && (m_DimCeldasY > 0)) {
			int iDimCeldas = m_DimCeldasY * m_DimCeldasX;
				
			ppCeldas = Arrays.NewArray<TCeldaVisibles>(iDimCeldas);
		}
	
		//Iniciamos el sistema de caché de punteros
		InitCacheTCeldaUsadaVisibles();
		
		return 0;
	}
	
	public void End()
	{
		if (IsOk()) {
			LiberaVars();
		}
	}
	
	public bool IsOk()
	{
		return (ppCeldas != null);
	}
	
	/// <summary>
	/// Resets only the counters; cell contents are cleared through the used-cell list.
	/// </summary>
	public void Clear()
	{
		m_uNumBichos = 0;
		m_uNumDummys = 0;
	}
	
	/// <summary>
	/// Empties both sets of one cell, and the index must be valid.
	/// </summary>
	public void ClearCelda(TVectorI2 Vector)
	{
		TCeldaVisibles pCelda = GetCelda(Vector.x, Vector.y);
		pCelda.ConjuntoBichosList.Vacia();
		pCelda.ConjuntoDummysList.Vacia();
	}
	
	private void InitCacheTCeldaUsadaVisibles()
	{
		// Holds 1024 preallocated used-cell records per cycle across all visible grids. Past that,
		// records are allocated on demand.
		m_TCeldaUsadaVisibles_Cache	= new TCeldaUsadaVisibles[1024];
		
		for (int i = 0; i < 1024; i++)
		{
			m_TCeldaUsadaVisibles_Cache[i] = new TCeldaUsadaVisibles();
		}
		
		m_TCeldaUsadaVisibles_CacheIndex = 0;
	}
	static void resetCacheTCeldaUsadaVisibles()
	{
		m_TCeldaUsadaVisibles_CacheIndex = 0;
	}
	/// <summary>
	/// Hands out preallocated records while the static index is below this instance's array length,
	/// and allocates new ones after that.
	/// </summary>
	private TCeldaUsadaVisibles getCachedTCeldaUsadaVisibles()
	{
		if (m_TCeldaUsadaVisibles_CacheIndex >= m_TCeldaUsadaVisibles_Cache.Length) {
			return new TCeldaUsadaVisibles();
		}
		return m_TCeldaUsadaVisibles_Cache[m_TCeldaUsadaVisibles_CacheIndex++];
	}
	TCeldaUsadaVisibles[] m_TCeldaUsadaVisibles_Cache;
	/// <summary>
	/// One index is shared by all instances. Init on any instance and GestorMemoriaExterno_Vacia
	/// both set it back to 0.
	/// </summary>
	static int m_TCeldaUsadaVisibles_CacheIndex = 0;
	
	/// <summary>
	/// The position must lie inside the grid, since GetIJCeldaUnsafe does not clamp.
	/// </summary>
	public void InsertaBicho(CBicho pBicho)
	{
		if (pBicho!=null) {
			TVectorI2 IJ = GetIJCeldaUnsafe(pBicho.m_DescPos.Posicion.x, pBicho.m_DescPos.Posicion.y);
			TCeldaVisibles pCelda = GetCelda(IJ);
			// Logs the cell only when both of its sets are still empty, so each occupied cell is
			// listed once per cycle.
			if ((pCelda.ConjuntoBichosList.m_uPosInsert == 0) && (pCelda.ConjuntoDummysList.m_uPosInsert == 0)) {

				TCeldaUsadaVisibles pCeldaUsada = getCachedTCeldaUsadaVisibles();
				pCeldaUsada.pHashBichoVisibles = this;
				pCeldaUsada.Vector = IJ;								
				m_CeldasConBichosODummysList.Add(pCeldaUsada);
			}
			pCelda.ConjuntoBichosList.Inserta(pBicho);
			m_uNumBichos++;
		}
	}
	
	public void InsertaDummy(CDummy pDummy)
	{
		if (pDummy!=null) {
			TVectorI2 IJ = GetIJCeldaUnsafe(pDummy.GetPos().x, pDummy.GetPos().y);
			TCeldaVisibles pCelda = GetCelda(IJ);
			if ((pCelda.ConjuntoBichosList.Cuenta() == 0) && (pCelda.ConjuntoDummysList.Cuenta() == 0)) {

				TCeldaUsadaVisibles pCeldaUsada = getCachedTCeldaUsadaVisibles();
				pCeldaUsada.pHashBichoVisibles = this;
				pCeldaUsada.Vector = IJ;								
				m_CeldasConBichosODummysList.Add(pCeldaUsada);
			}
			pCelda.ConjuntoDummysList.Inserta(pDummy);
			m_uNumDummys++;
		}
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TVectorI2 GetIJCelda(float x, float y)
	{
		if (x < m_MinX) {
			x = m_MinX;
		} else if (x > m_MaxX) {
			x = m_MaxX;
		}
		if (y < m_MinY) {
			y = m_MinY;
		} else if (y > m_MaxY) {
			y = m_MaxY;
		}
		return GetIJCeldaUnsafe(x, y);
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCeldaVisibles GetCeldaPtr(TVectorI2 Ind)
	{
		return ppCeldas[Ind.y * m_DimCeldasX + Ind.x];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCeldaVisibles GetCelda(TVectorI2 Ind)
	{
		return ppCeldas[Ind.y * m_DimCeldasX + Ind.x];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCeldaVisibles GetCelda(int i, int j)
	{
		return ppCeldas[j * m_DimCeldasX + i];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBichosCelda(TVectorI2 Ind)
	{
		return GetCelda(Ind).ConjuntoBichosList;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBichosCelda(int x, int y)
	{
		return ppCeldas[y * m_DimCeldasX + x].ConjuntoBichosList;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CDummy> GetDummysCelda(TVectorI2 Ind)
	{
		return GetCelda(Ind).ConjuntoDummysList;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public int GetDimX()
	{
		return m_DimCeldasX;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public int GetDimY()
	{
		return m_DimCeldasY;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetXCelda(int i)
	{
		// Returns the left edge of column i; with the shift of 6, column 2 starts at MinX + 128.
		return m_MinX + (i << (int)m_uLog2);
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetYCelda(int j)
	{
		return m_MinY + (j << (int)m_uLog2);
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetTamanoRejilla()
	{
		return 1 << (int)m_uLog2;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetMitadTamanioRejilla()
	{
		return (1 << ((int)m_uLog2 - 1));
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public uint GetNumBichos()
	{
		return m_uNumBichos;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public uint GetNumDummys()
	{
		return m_uNumDummys;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool CeldaValida(TVectorI2 C)
	{
		return ((C.x >= 0) && (C.y >= 0) &&
				(C.x < m_DimCeldasX) && (C.y < m_DimCeldasY));
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TVectorI2 GetIJCeldaUnsafe(float x, float y)
	{
		// Truncates toward zero and then shifts arithmetically, with no clamp, so the indices can
		// be negative or past the last cell.
		TVectorI2 iniIJ = new TVectorI2((int)(x - m_MinX) >> (int)m_uLog2, (int)(y - m_MinY) >> (int)m_uLog2);
		return iniIJ;
	}
	
	/// <summary>
	/// This list is static and shared by all instances; each record names its grid and cell.
	/// </summary>
	static FastList<TCeldaUsadaVisibles> m_CeldasConBichosODummysList = new FastList<TCeldaUsadaVisibles>();
	/// <summary>
	/// Clears the counters of both grids of every map, then empties just the logged cells and
	/// resets the list and the record cache.
	/// </summary>
	public static void GestorMemoriaExterno_Vacia()
	{
		uint uiNumMapas = Globals.g_pMundo.GetMundoSectores().GetNumMapas();
		for (uint uIndMapa = 0; uIndMapa < uiNumMapas; uIndMapa++)
		{
			CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uIndMapa);
			pMapa.GetHashBichos().Clear();
			pMapa.GetHashBichosVisibles().Clear();
		}
		
		// Reads the list's backing array; only the first Count items are valid.
		TCeldaUsadaVisibles[] pArray = m_CeldasConBichosODummysList._items;
		int count = m_CeldasConBichosODummysList.Count;
		
		for (int i = 0; i < count; i++)
		{
			pArray[i].pHashBichoVisibles.ClearCelda(pArray[i].Vector);
		}
		
		m_CeldasConBichosODummysList.Clear_NoWipe();
		
		//Reseteamos la ListaCache
		resetCacheTCeldaUsadaVisibles();
	}
	
	public static void GestorMemoriaExterno_End()
	{
		m_CeldasConBichosODummysList.Clear();
	}
	
	
	/// <summary>
	/// Returns floor(log2) + 1 of the truncated radius, or 0 for input that is not positive; Init
	/// replaces the result with 6.
	/// </summary>
	uint CalcLog2Aprox(float fRadio)
	{
		uint uLog2 = 0;
		uint x = (uint)fRadio;
		if (fRadio > 0) {
			while (x >= 2) {
				x >>= 1;
				uLog2++;
			}
			uLog2++;
		}
		return uLog2;
	}

	/// <summary>
	/// Leaves an empty range until Init stores real bounds.
	/// </summary>
	private void BorraVars()
	{
		ppCeldas = null;
		m_MinX = m_MinY = float.MaxValue;
		m_MaxX = m_MaxY = float.MinValue;
		m_DimCeldasX = 0;
		m_DimCeldasY = 0;
		m_uLog2 = 5;
		m_uNumBichos = 0;
		m_uNumDummys = 0;
	}
	
	/// <summary>
	/// Drops the cell array so that IsOk becomes false; the cell sets are not ended here.
	/// </summary>
	private void LiberaVars()
	{
		for (int i = 0; i < m_DimCeldasY; i++) {
			ppCeldas[i] = null;
		}
		ppCeldas = null;
	}

    private TCeldaVisibles[] ppCeldas;
    private float m_MinX;
    private float m_MinY;
    private float m_MaxX;
    private float m_MaxY;
    private int m_DimCeldasX;
    private int m_DimCeldasY;
    uint m_uNumBichos;
    uint m_uNumDummys;
    uint m_uLog2;
};
