/*
 * Sorts the objects of a map into a uniform square grid and returns a cell's contents by index. A
 * world position maps to a cell by subtracting the grid minimum and shifting right by m_uLog2,
 * which gives cells 64 units wide after Init. Each TCelda keeps sets of CBicho and CDummy, plus
 * sets for bombas and barriles that are created on first use. A bomba is spread over every cell
 * its radius touches; a barril goes only into the cell at its position. When a cell gets its first
 * bicho or dummy, it is logged in a static list shared by every grid, and
 * GestorMemoriaExterno_Vacia walks that list to empty just those cells before the next round of
 * inserts.
 */
using System.Runtime.CompilerServices;

// ====================================================
// TParejaTipoFlags
// ====================================================
public class TParejaTipoFlags 
{
	public CHabitaculo.TType tipo;
	public uint flags;
	public uint uFlagConducible;
};


// ====================================================
// TCelda
// ====================================================
public class TCelda 
{
	/// <summary>
	/// Both sets are created with every TCelda. Init sizes them to 8, and ClearCelda empties them
	/// without releasing them.
	/// </summary>
	public CDynamicSet<CBicho> ConjuntoBichos = new CDynamicSet<CBicho>();
	public CDynamicSet<CDummy> ConjuntoDummys = new CDynamicSet<CDummy>();
	/// <summary>
	/// InsertaBicho sets this when an inserted bicho's GetTipoBando() is 0, and ClearCelda resets
	/// it.
	/// </summary>
	public bool bTieneAliados = false;
	/// <summary>
	/// Both stay null until the first bomba or barril lands in the cell, so callers of
	/// GetBombasCelda and GetBarrilesCelda must handle null.
	/// </summary>
	public CDynamicSet<CBicho> pConjuntoBombas;
	public CDynamicSet<CBicho> pConjuntoBarriles;
};


// ====================================================
// TCeldaUsada
// ====================================================
public class TCeldaUsada 
{
	/// <summary>
	/// Holds a cell index (x column, y row) and the grid that owns it, so the shared static list
	/// can clear cells belonging to many grids.
	/// </summary>
	public TVectorI2 Vector;
	public CHashBicho pHashBicho;
};


// ====================================================
// CHashBicho
// ====================================================
public class CHashBicho
{
	public CHashBicho()
	{
		ppCeldas = null;
	}
	
	public void Dispose()
	{
		End();
	}
	
	/// <summary>
	/// Rebuilds the grid from scratch: End releases any old cells, BorraVars resets every field,
	/// the bounds are stored, and the cell counts are derived from the max corner. Always returns
	/// 0.
	/// </summary>
	public int Init(float MinX, float MinY, float MaxX, float MaxY, float fRadio)
	{
		End();
		BorraVars();
		m_Min.x = MinX;
		m_Min.y = MinY;
		m_Max.x = MaxX;
		m_Max.y = MaxY;
		// CalcLog2Aprox(fRadio) is computed, but the next assignment sets the shift to 6, so cells
		// are 64 units on a side whatever fRadio is.
		m_uLog2 = CalcLog2Aprox(fRadio);
		m_uLog2 = 6;
		m_uNumBichos = 0;
		m_uNumDummys = 0;
		m_uNumBombas = 0;
		m_uNumBarriles = 0;
		// Maps a point one unit past the max corner so that the max edge falls inside the grid.
		// Example: MinX 0 and MaxX 1000 give 1001 >> 6 = 15, so 16 columns covering 0..1023.
		TVectorI2 ij = GetIJCeldaUnsafe(MaxX + 1, MaxY + 1);
		m_DimCeldasX = ij.x + 1;
		m_DimCeldasY = ij.y + 1;
		
		// If a dimension comes out 0 or negative, no cells are allocated and IsOk stays false.
		if ((m_DimCeldasX > 0) && (m_DimCeldasY > 0)) {
			int iDimCeldas = m_DimCeldasX * m_DimCeldasY;
				
			// Cells are stored flat in row-major order, so cell (i, j) is at j * m_DimCeldasX + i.
			ppCeldas = Arrays.NewArray<TCelda>(iDimCeldas);
				
			for (int i = 0; i < iDimCeldas; i++) {
				ppCeldas[i].ConjuntoBichos.Init(8);
				ppCeldas[i].ConjuntoDummys.Init(8);
			}
		}
		
		m_bTieneAliados = false;
		
		int iRetVal = 0;
		
		// Each Init replaces this instance's record cache and resets the static cache index shared
		// by every grid.
		InitCacheTCeldaUsada();
		
		return iRetVal;
	}
	
	public void End()
	{
		if (IsOk()) {
			LiberaVars();
		}
	}
	
	public bool IsOk()
	{
		return ppCeldas != null;
	}
	
	/// <summary>
	/// Resets only the counters and the grid-wide ally flag. Cell contents are emptied separately,
	/// through the used-cell list, in GestorMemoriaExterno_Vacia.
	/// </summary>
	public void Clear()
	{
		m_uNumBichos = 0;
		m_uNumDummys = 0;
		m_uNumBombas = 0;
		m_uNumBarriles = 0;
		m_bTieneAliados = false;
	}
	
	/// <summary>
	/// Empties one cell's bicho and dummy sets and clears its ally flag. Bomba and barril sets are
	/// left as they are; those are removed one at a time by QuitaBomba and QuitaBarril.
	/// </summary>
	public void ClearCelda(TVectorI2 Vector)
	{
		TCelda pCelda = ppCeldas[Vector.y * m_DimCeldasX + Vector.x];
		if (pCelda != null) {
			pCelda.bTieneAliados = false;
			pCelda.ConjuntoBichos.Vacia();
			pCelda.ConjuntoDummys.Vacia();
		}
	}
	
	private void InitCacheTCeldaUsada()
	{
		// Holds 1024 preallocated used-cell records per cycle across all grids. Past that, records
		// are allocated on demand.
		m_TCeldaUsada_Cache	= new TCeldaUsada[1024];
		
		for (int i = 0; i < 1024; i++)
		{
			m_TCeldaUsada_Cache[i] = new TCeldaUsada();
		}
		
		m_TCeldaUsada_CacheIndex = 0;
	}
	/// <summary>
	/// Called from GestorMemoriaExterno_Vacia after the used-cell list is emptied, so the same
	/// records are handed out again. No reference to a record may be kept past that call.
	/// </summary>
	static void resetCacheTCeldaUsada()
	{
		m_TCeldaUsada_CacheIndex = 0;
	}
	private TCeldaUsada getCachedTCeldaUsada()
	{
		// Returns a preallocated record while any remain, so steady-state insertion
		// creates no garbage.
		if (m_TCeldaUsada_CacheIndex >= m_TCeldaUsada_Cache.Length) {
			return new TCeldaUsada();
		}
		return m_TCeldaUsada_Cache[m_TCeldaUsada_CacheIndex++];
	}
	TCeldaUsada[] m_TCeldaUsada_Cache;
	/// <summary>
	/// This index is static, so all instances share it, while each instance has its own array. Init
	/// on any grid sets it back to 0.
	/// </summary>
	static int m_TCeldaUsada_CacheIndex = 0;
	
	/// <summary>
	/// Precondition: the position must lie inside the grid, because GetIJCeldaUnsafe does not clamp
	/// and GetCelda indexes the array directly.
	/// </summary>
	public void InsertaBicho(CBicho pBicho)
	{
		if (pBicho!=null) {
			
			TVectorI2 IJ = GetIJCeldaUnsafe(pBicho.m_DescPos.Posicion.x, pBicho.m_DescPos.Posicion.y);

			TCelda pCelda = GetCelda(IJ);

			// Logs the cell only when it goes from empty to occupied, so each cell appears once in
			// the static list per cycle however many objects it receives.
			if ((pCelda.ConjuntoBichos.IsVacio()) && (pCelda.ConjuntoDummys.IsVacio())) {
				TCeldaUsada pCeldaUsada = getCachedTCeldaUsada();
				pCeldaUsada.pHashBicho = this;
				pCeldaUsada.Vector = IJ;
				m_CeldasConBichosODummysList.Inserta(pCeldaUsada);
			}
			
			// A bando of 0 sets the ally flag on both the cell and the grid. Only ClearCelda and
			// Clear reset these flags.
			if (pBicho.GetTipoBando() == 0) {
				pCelda.bTieneAliados = true;
				m_bTieneAliados = true;
			}
			
			pCelda.ConjuntoBichos.Inserta(pBicho);
			// Counts insertions, not distinct objects.
			m_uNumBichos++;
		}
	}
	/// <summary>
	/// Follows the same path as InsertaBicho but reads the position from GetPos(). Dummys never set
	/// the ally flags and also need an in-grid position.
	/// </summary>
	public void InsertaDummy(CDummy pDummy) {
		if (pDummy!=null) {
			TVectorI2 IJ = GetIJCeldaUnsafe(pDummy.GetPos().x, pDummy.GetPos().y);
			TCelda pCelda = GetCelda(IJ);
			if ((pCelda.ConjuntoBichos.IsVacio()) && (pCelda.ConjuntoDummys.IsVacio())) {
				TCeldaUsada pCeldaUsada = getCachedTCeldaUsada();
				pCeldaUsada.pHashBicho = this;
				pCeldaUsada.Vector = IJ;								
				m_CeldasConBichosODummysList.Inserta(pCeldaUsada);
			}
			pCelda.ConjuntoDummys.Inserta(pDummy);
			m_uNumDummys++;
		}
	}
	
	public void InsertaBomba(CBicho pBomba)
	{
		if (pBomba != null) {
			float fRadio = 12.0f;
			
			// An object with no collision volume is not inserted at all, and the counter stays
			// unchanged.
			if (pBomba.GetVolColision() != null) {
				if (pBomba.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO) {
					fRadio = ((CVolColisionCilindro)pBomba.GetVolColision()).GetRadio();
				} else {
					fRadio = pBomba.GetVolColision().GetRadioMaximo2DVolumen();
				}
				
				// The bomba goes into every cell overlapped by the square position ± radius.
				// Example: with Min 0, position (100, 100) and radius 30, x and y both run from 70
				// >> 6 = 1 to 130 >> 6 = 2, which gives four cells.
				TVectorI2 vMin = GetIJCeldaUnsafe(pBomba.m_DescPos.Posicion.x - fRadio, pBomba.m_DescPos.Posicion.y - fRadio);
				TVectorI2 vMax = GetIJCeldaUnsafe(pBomba.m_DescPos.Posicion.x + fRadio, pBomba.m_DescPos.Posicion.y + fRadio);
				
				bool bInsertada = false;
				
				TCelda pCelda = null;
				
				// Rows and columns outside the grid are skipped, not clamped, so a square lying
				// partly outside lands only in the cells that are inside.
				for (int i1 = vMin.y; i1 <= vMax.y; i1++) {
					if ((i1 >= 0) && (i1 < GetDimY())) {
						for (int i2 = vMin.x; i2 <= vMax.x; i2++) {
							if ((i2 >= 0) && (i2 < GetDimX())) {							
								TVectorI2 ij = new TVectorI2();
								ij.x = i2;
								ij.y = i1;
								
								pCelda = GetCelda(ij);
								
								if (pCelda != null) {
									bInsertada = true;
									
									if (pCelda.pConjuntoBombas == null) {
										// Created on first use with capacity 8 and kept until
										// LiberaVars.
										pCelda.pConjuntoBombas = new CDynamicSet<CBicho>(8);
									}
									
									pCelda.pConjuntoBombas.Inserta(pBomba);
								}
							}
						}
					}
				}
				
				// Incremented once per bomba, not once per cell.
				if (bInsertada) {
					m_uNumBombas ++;
				}
			}
		}
	}
	
	/// <summary>
	/// Recomputes the square from the current position and radius. It must therefore run before the
	/// bomba moves or its volume changes; otherwise it misses cells that still hold the bomba.
	/// </summary>
	public void QuitaBomba(CBicho pBomba)
	{
		if (pBomba != null) {
			
			float fRadio = 12.0f;
			
			if (pBomba.GetVolColision() != null) {
				if (pBomba.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO) {
					fRadio = ((CVolColisionCilindro)pBomba.GetVolColision()).GetRadio();
				} else {
					fRadio = pBomba.GetVolColision().GetRadioMaximo2DVolumen();
				}
				
				TVectorI2 vMin = GetIJCeldaUnsafe(pBomba.m_DescPos.Posicion.x - fRadio, pBomba.m_DescPos.Posicion.y - fRadio);
				TVectorI2 vMax = GetIJCeldaUnsafe(pBomba.m_DescPos.Posicion.x + fRadio, pBomba.m_DescPos.Posicion.y + fRadio);
				
				bool bEliminada = false;
				
				for (int i1 = vMin.y; i1 <= vMax.y; i1++) {
					if ((i1 >= 0) && (i1 < GetDimY())) {
						for (int i2 = vMin.x; i2 <= vMax.x; i2++) {
							if ((i2 >= 0) && (i2 < GetDimX())) {
								TVectorI2 ij = new TVectorI2();
								ij.x = i2;
								ij.y = i1;
								
								TCelda pCelda = GetCelda(ij);
								
								if (pCelda != null) {
									// m_CBicho_Set_Iter is a single iterator per grid that both
									// removal methods use. Each pass opens it with Set and closes
									// it with End before the next pass.
									m_CBicho_Set_Iter.Set(pCelda.pConjuntoBombas, false);
									
									while (!m_CBicho_Set_Iter.IsAtEnd) {
										
										// BorraAct removes the current entry, and the iterator
										// advances only when nothing was removed, so every copy of
										// the bomba in the cell is removed.
										if ((CBicho)m_CBicho_Set_Iter == pBomba) {
											m_CBicho_Set_Iter.BorraAct();
											
											if (!bEliminada) bEliminada = true;
										}
										else 
										{
											m_CBicho_Set_Iter++;	
										}
									}
									
									m_CBicho_Set_Iter.End();
								}
							}
						}
					}
				}
				
				// Decremented once if the bomba was found in any cell, which matches the single
				// increment in InsertaBomba.
				if (bEliminada) {
					m_uNumBombas --;
				}
			}
		}
	}
	
	/// <summary>
	/// The barril is stored only in the cell holding its position, and that position must lie
	/// inside the grid.
	/// </summary>
	public void InsertaBarril(CBicho pBarril)
	{
		if ((pBarril != null) && (pBarril.GetVolColision() != null)) {			
			TVectorI2 IJ = GetIJCeldaUnsafe(pBarril.m_DescPos.Posicion.x, pBarril.m_DescPos.Posicion.y);
			
			TCelda pCelda = GetCelda(IJ);
			
			if (pCelda.pConjuntoBarriles == null) {
				pCelda.pConjuntoBarriles = new CDynamicSet<CBicho>(8);
			}
			
			pCelda.pConjuntoBarriles.Inserta(pBarril);
			
			m_uNumBarriles ++;
		}
	}
	
	/// <summary>
	/// Searches only the barril's current cell, so it must run before the barril changes cell. The
	/// counter drops once for each matching entry removed.
	/// </summary>
	public void QuitaBarril(CBicho pBarril)
	{
		if ((pBarril != null) && (pBarril.GetVolColision() != null)) {
			TVectorI2 IJ = GetIJCeldaUnsafe(pBarril.m_DescPos.Posicion.x, pBarril.m_DescPos.Posicion.y);
			
			TCelda pCelda = GetCelda(IJ);
			if ((pCelda != null) && (pCelda.pConjuntoBarriles != null)) {

				m_CBicho_Set_Iter.Set(pCelda.pConjuntoBarriles, false);
				
				while(!m_CBicho_Set_Iter.IsAtEnd)
				{
					if ((CBicho)m_CBicho_Set_Iter == pBarril) {
						m_CBicho_Set_Iter.BorraAct();
						m_uNumBarriles --;
					}
					else {
						m_CBicho_Set_Iter++;
					}
				}
				
				m_CBicho_Set_Iter.End();
			}
		}
	}
	
	public bool GetTieneAliados()
	{
		return m_bTieneAliados;
	}
	
	/// <summary>
	/// Clamps the point to [Min, Max] before mapping it, so any input yields an index inside the
	/// grid. Example: x = -50 with MinX 0 becomes 0, which is column 0.
	/// </summary>
	public TVectorI2 GetIJCelda(float x, float y)
	{
		if (x < m_Min.x) {
			x = m_Min.x;
		} else if (x > m_Max.x) {
			x = m_Max.x;
		}
		if (y < m_Min.y) {
			y = m_Min.y;
		} else if (y > m_Max.y) {
			y = m_Max.y;
		}
		return GetIJCeldaUnsafe(x, y);
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool GetCeldaTieneAliados(TVectorI2 Ind)
	{
		return GetCelda(Ind).bTieneAliados;
	}
	
	/// <summary>
	/// Does the same lookup as GetCelda(TVectorI2) with no bounds check; use CeldaValida first when
	/// an index may be outside the grid.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCelda GetCeldaPtr(TVectorI2 Ind)
	{
		return ppCeldas[Ind.y * m_DimCeldasX + Ind.x];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCelda GetCelda(TVectorI2 Ind)
	{
		return ppCeldas[Ind.y * m_DimCeldasX + Ind.x];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public TCelda GetCelda(int i, int j)
	{
		return ppCeldas[j * m_DimCeldasX + i];
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBichosCelda(TVectorI2 Ind)
	{
		return ppCeldas[Ind.y * m_DimCeldasX + Ind.x].ConjuntoBichos;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBichosCelda(int x, int y)
	{
		return ppCeldas[y * m_DimCeldasX + x].ConjuntoBichos;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CDummy> GetDummysCelda(TVectorI2 Ind)
	{
		return GetCelda(Ind).ConjuntoDummys;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBombasCelda(TVectorI2 Ind)
	{
		return GetCelda(Ind).pConjuntoBombas;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CDynamicSet<CBicho> GetBarrilesCelda(TVectorI2 Ind)
	{
		return GetCelda(Ind).pConjuntoBarriles;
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
	
	/// <summary>
	/// Returns the left edge of column i, which is MinX + (i &lt;&lt; 6); for example, column 3
	/// starts at MinX + 192.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetXCelda(int i)
	{
		return m_Min.x + (i << (int)m_uLog2);
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public float GetYCelda(int j)
	{
		return m_Min.y + (j << (int)m_uLog2);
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
	public uint GetNumBombas()
	{
		return m_uNumBombas;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public uint GetNumBarriles()
	{
		return m_uNumBarriles;
	}
	
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool CeldaValida(TVectorI2 C)
	{
		return ((C.x >= 0) && (C.y >= 0) &&
				(C.x < m_DimCeldasX) && (C.y < m_DimCeldasY));
	}
	
	/// <summary>
	/// Does not clamp. The int cast truncates toward zero and the shift is arithmetic, so an offset
	/// of -0.5 maps to cell 0, while -10 gives -10 &gt;&gt; 6 = -1. Points beyond Max give indices
	/// past the last cell.
	/// </summary>
	public TVectorI2 GetIJCeldaUnsafe(float x, float y)
	{
		TVectorI2 ij = new TVectorI2((int)(x - m_Min.x) >> (int)m_uLog2, (int)(y - m_Min.y) >> (int)m_uLog2);
		return ij;
	}

	/// <summary>
	/// This static list is shared by every CHashBicho and holds one record for each cell that
	/// became occupied since the last GestorMemoriaExterno_Vacia.
	/// </summary>
	static CDynamicSet<TCeldaUsada> m_CeldasConBichosODummysList = new CDynamicSet<TCeldaUsada>();
	/// <summary>
	/// Per-cycle reset: clears the counters of both hash grids of every map, then empties only the
	/// logged cells, so its cost follows the number of used cells rather than the grid size.
	/// </summary>
	public static void GestorMemoriaExterno_Vacia()
	{
		uint uiNumMapas = Globals.g_pMundo.GetMundoSectores().GetNumMapas();
		for (uint uIndMapa = 0; uIndMapa< uiNumMapas; uIndMapa++)
		{
			CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(uIndMapa);
			pMapa.GetHashBichos().Clear();
			pMapa.GetHashBichosVisibles().Clear();
		}
		
		{
			// Reads the set's backing array directly; only the first Cuenta() entries are valid.
			TCeldaUsada[] pArray = m_CeldasConBichosODummysList.m_paElementos;
			int count = m_CeldasConBichosODummysList.Cuenta();
			
			for (int i = 0; i < count; i++)
			{
				// Each record carries its owning grid, so a single pass clears cells across every
				// map.
				pArray[i].pHashBicho.ClearCelda(pArray[i].Vector);
			}
		}
		
		m_CeldasConBichosODummysList.Vacia();
		
		//Reseteamos la ListaCache
		resetCacheTCeldaUsada();
		
	}
	
	/// <summary>
	/// Empties the shared list without clearing any cells.
	/// </summary>
	public static void GestorMemoriaExterno_End()
	{
		m_CeldasConBichosODummysList.Vacia();
	}
	
	/// <summary>
	/// Returns floor(log2) + 1 of the radius truncated to an integer, or 0 when fRadio is not
	/// positive. Example: 100 halves six times to reach 1, giving 7; 0.5 truncates to 0 but is
	/// positive, giving 1.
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
	/// A Min of float.MaxValue and a Max of float.MinValue describe an empty range until Init
	/// writes real bounds. The shift defaults to 5.
	/// </summary>
	private void BorraVars()
	{
		ppCeldas = null;
		m_Min.x = float.MaxValue;
		m_Min.y = float.MaxValue;
		m_Max.x = float.MinValue;
		m_Max.y = float.MinValue;
		m_DimCeldasX = 0;
		m_DimCeldasY = 0;
		m_uLog2 = 5;
		m_uNumBichos = 0;
		m_uNumDummys = 0;
		m_uNumBombas = 0;
		m_uNumBarriles = 0;
		m_bTieneAliados = false;
	}
	
	/// <summary>
	/// Ends each cell's bicho and dummy sets and empties and drops any bomba and barril sets before
	/// releasing the array. After this, IsOk returns false.
	/// </summary>
	private void LiberaVars()
	{
		for (int i = 0; i < m_DimCeldasY; i++) {
			for (int j = 0; j < m_DimCeldasX; j++) {
				TCelda pCelda = GetCelda(j, i);
				
				pCelda.ConjuntoBichos.End();
				pCelda.ConjuntoDummys.End();
				
				if (pCelda.pConjuntoBombas != null) {
					pCelda.pConjuntoBombas.Vacia();
					pCelda.pConjuntoBombas = null;
				}
				
				if (pCelda.pConjuntoBarriles != null) {
					pCelda.pConjuntoBarriles.Vacia();
					pCelda.pConjuntoBarriles = null;
				}
			}
			ppCeldas[i] = null;
		}
		ppCeldas = null;
	}

    /// <summary>
    /// Flat array of m_DimCeldasX * m_DimCeldasY cells, null before Init and after End.
    /// </summary>
    private TCelda[] ppCeldas;
    TVector2 m_Min;
    TVector2 m_Max;
    private int m_DimCeldasX;
    private int m_DimCeldasY;
    uint m_uNumBichos;
    uint m_uNumDummys;
    uint m_uNumBombas;
    uint m_uNumBarriles;
    private bool m_bTieneAliados = false;
    /// <summary>
    /// A cell's side is 1 &lt;&lt; m_uLog2, and every index and coordinate method shifts by this
    /// value.
    /// </summary>
    uint m_uLog2;
    CDynamicSetIterator<CBicho> m_CBicho_Set_Iter = new CDynamicSetIterator<CBicho>();
};
