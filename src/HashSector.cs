/// <summary>
/// Spatial grid that maps a 2D map rectangle onto 64-unit square cells, each listing the TSector or
/// CLineaRoce elements whose shape overlaps that cell. TablaHashShort stores the cells as rows
/// indexed by y holding columns indexed by x. CHashSector keeps two such tables of equal size, one
/// for sectors and one for CLineaRoce. The expected sequence is Init, which sizes and allocates
/// both tables, then InsertaSector and InsertaLineaRoce for each element, then optionally
/// CompleteInit to order each cell's sectors. Queries convert a point to a cell and test only that
/// cell's elements; End releases the tables, and Init calls it first.
/// </summary>
public class TablaHashShort<Tipo> where Tipo : new()
{
	/// <summary>
	/// Jagged array: ppCeldas[j][i] is column i of row j, so GetCelda takes (x, y) but indexes y
	/// first. It stays null until Init allocates it, which is what IsOk tests.
	/// </summary>
	public CeldaHashShort<Tipo>[][] ppCeldas;
	public int iDimX;
	public int iDimY;
	/// <summary>
	/// Cleared by End and reported by EstaRellena; no code here sets it to true.
	/// </summary>
	public bool bRellena;
	/// <summary>
	/// When false, End re-initialises every cell with size 0 before dropping the grid.
	/// </summary>
	public bool bCeldasPropietariasDeArray;

	public TablaHashShort()
	{
		ppCeldas = null;
		iDimX = iDimY = 0;

		bRellena = false;
		bCeldasPropietariasDeArray = true;
	}

	/// <summary>
	/// Allocates iDimY rows of iDimX cells and initialises each cell. With a non-positive dimension
	/// nothing is allocated and the dimensions are left untouched. The result then is 1 unless a
	/// grid from an earlier Init is still present, because the return value only reflects IsOk.
	/// </summary>
	public int Init(TVectorI2 pDimensiones)
	{
		if(pDimensiones.x > 0 && pDimensiones.y > 0)
		{
			iDimX = pDimensiones.x;
			iDimY = pDimensiones.y;

			ppCeldas = new CeldaHashShort<Tipo>[pDimensiones.y][];

			for(int j=0; j<pDimensiones.y; j++)
			{
				ppCeldas[j] = Arrays.NewArray<CeldaHashShort<Tipo>>(pDimensiones.x);

				for(int i=0; i<pDimensiones.x; i++)
				{
					GetCelda((uint)i,(uint)j).Init();
				}
			}
		}

		return (!IsOk()) ? 1 : 0;
	}

	/// <summary>
	/// Same as the other Init, except that every cell is initialised with uTamCelda.
	/// </summary>
	public int Init(TVectorI2 pDimensiones, uint uTamCelda)
	{
		if(pDimensiones.x > 0 && pDimensiones.y > 0)
		{
			iDimX = pDimensiones.x;
			iDimY = pDimensiones.y;

			ppCeldas = new CeldaHashShort<Tipo>[pDimensiones.y][];

			for(int j=0; j<pDimensiones.y; j++)
			{
				ppCeldas[j] = Arrays.NewArray<CeldaHashShort<Tipo>>(pDimensiones.x);

				for(int i=0; i<pDimensiones.x; i++)
				{
					GetCelda((uint)i,(uint)j).Init(uTamCelda);
				}
			}
		}

		return (!IsOk()) ? 1 : 0;
	}

	/// <summary>
	/// Does nothing when no grid is allocated; otherwise it drops the rows and resets the
	/// dimensions and the fill flag, so IsOk becomes false.
	/// </summary>
	public void End()
	{
		int j,i;

		if(IsOk())
		{
			if(!bCeldasPropietariasDeArray)
			{
				for(j=0; j<iDimY; j++)
				{
					for(i=0; i<iDimX; i++)
					{
						GetCelda((uint)i,(uint)j).Init(0);
					}
				}
			}

			ppCeldas = null;
			iDimY = iDimX = 0;
			bRellena = false;
		}
	}

	public bool IsOk()
	{
		return (ppCeldas != null);
	}

	public bool EstaRellena()
	{
		return bRellena;
	}

	/// <summary>
	/// There is no bounds check: indexes outside [0,iDimX) by [0,iDimY) throw from the array
	/// access.
	/// </summary>
	public CeldaHashShort<Tipo> GetCelda(uint i, uint j)
	{
		return ppCeldas[j][i];
	}

	public CeldaHashShort<Tipo> GetCelda(TVectorI2 pIndices)
	{
		return ppCeldas[pIndices.y][pIndices.x];
	}
}


public class CHashSector 
{
	/// <summary>
	/// Map rectangle: cell indexes are measured from (m_MinX, m_MinY), and GetIJCelda clamps query
	/// points into this range.
	/// </summary>
	private float m_MinX;
	private float m_MinY;
	private float m_MaxX;
	private float m_MaxY;

	/// <summary>
	/// Cell count per axis, set by Init and InitSinInitRejilla; CompleteInit and CeldaValida rely
	/// on it.
	/// </summary>
	private TVectorI2 m_DimCeldas;
	
	// Opcionalmente podemos utilizar una unica tabla en vez de una tabla de tablas
	private TSector[] m_papElemCeldas;
	private CLineaRoce[] m_papElemCeldasLineasRoce;

	/// <summary>
	/// Sector grid; its dimensions also bound InsertaLineaRoce, which relies on Init giving both
	/// grids the same size.
	/// </summary>
	private TablaHashShort<TSector> m_Rejilla = new TablaHashShort<TSector>();
	private TablaHashShort<CLineaRoce> m_RejillaLineasRoce = new TablaHashShort<CLineaRoce>();
	// FUNCIONES
	
	public CHashSector()
	{
		m_papElemCeldas = null;
		m_papElemCeldasLineasRoce = null;
	}

	public void Dispose()
	{
		End();
	}

	public void End()
	{
		m_papElemCeldas = null;
		m_papElemCeldasLineasRoce = null;

		m_Rejilla.End();
		m_RejillaLineasRoce.End();
	}

	/// <summary>
	/// Returns 0 on success and 1 if either grid fails to allocate, for example when the computed
	/// cell count is not positive on an axis. The CLineaRoce grid is built first, so a failure on
	/// the sector grid can leave that one allocated while IsOk reports false.
	/// </summary>
	public int Init(float MinX, float MinY, float MaxX, float MaxY)
	{
		int iResdo;

		// Releases any earlier grids, so this call fully replaces them.
		End();

		m_MinX = MinX;
		m_MinY = MinY;
		m_MaxX = MaxX;
		m_MaxY = MaxY;

		m_papElemCeldas = null;
		m_papElemCeldasLineasRoce = null;

		GlobalMembers.AddVector(ref m_DimCeldas, this.GetIJCeldaUnsafe(MaxX+1f, MaxY+1f), new TVectorI2(1,1));
		iResdo = m_RejillaLineasRoce.Init(m_DimCeldas);

		if(iResdo != 0)
		{
			return 1;
		}

		iResdo = m_Rejilla.Init(m_DimCeldas);

		if(iResdo != 0)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Sets the bounds, the cell count and the optional external arrays without calling End or
	/// allocating either grid, so both grids stay as they were. Inserts and queries index m_Rejilla
	/// and m_RejillaLineasRoce directly, so they need those grids allocated at the size set here.
	/// </summary>
	public int InitSinInitRejilla(float MinX, float MinY, float MaxX, float MaxY, TSector[] ppElemCeldas=null, CLineaRoce[] ppElemCeldasLineasRoce=null)
	{
		m_MinX = MinX;
		m_MinY = MinY;
		m_MaxX = MaxX;
		m_MaxY = MaxY;

		m_papElemCeldas = ppElemCeldas;
		m_papElemCeldasLineasRoce = ppElemCeldasLineasRoce;

		GlobalMembers.AddVector(ref m_DimCeldas, this.GetIJCeldaUnsafe(MaxX+1f, MaxY+1f), new TVectorI2(1,1));

		return 0;
	}

	/// <summary>
	/// Walks every cell within m_DimCeldas and sorts the sector array of each cell holding two or
	/// more sectors by centroid height. It requires the sector grid to be allocated at m_DimCeldas,
	/// because GetSectoresCelda does no bounds check.
	/// </summary>
	public void CompleteInit()
	{
		TSector[] Sectores = null;
		int i,j;
		ushort uNumSectors;

		for(j=0; j<m_DimCeldas.y; j++)
		{
			for(i=0; i<m_DimCeldas.x; i++)
			{
				uNumSectors = GetSectoresCelda(i,j, ref Sectores);

				if(uNumSectors > 1)
				{
					sort_sectors(uNumSectors, Sectores);
				}
			}
		}
	}

	/// <summary>
	/// Bubble sort of the first _uNumSectors entries by descending centroid z. A pair is swapped
	/// only when the earlier z is lower, so equal heights keep their order, and passes repeat until
	/// one makes no swap. For z values 1, 3, 2 the first pass gives 3, 2, 1 and the second confirms
	/// it. With 0 or 1 entries the inner loop never runs.
	/// </summary>
	private void sort_sectors(ushort _uNumSectors, TSector[] _apSectors)
	{
		bool swapFlag = true;
		TSector SectorAux;
		TSector SectorMenor;
		ushort Indice = 0;

		while(swapFlag)
		{
			swapFlag = false;
			Indice = 0;

			while(Indice<_uNumSectors-1)
			{
				SectorMenor = _apSectors[Indice];
				SectorAux = _apSectors[++Indice];

				if(SectorMenor.GetCentroide().z < SectorAux.GetCentroide().z)
				{
					_apSectors[Indice-1] = SectorAux;
					_apSectors[Indice] = SectorMenor;

					swapFlag = true;
				}
			}
		}
	}

	// ordena una fila de sectores de tal modo que los superpuestos
	// en la posicion siguiente a alguno no superpuesto queden delante
	// sustituye a sort_sectors
	public void OrdenarPrimeroSuperpuestos(ushort _uNumSectors, TSector[] _apSectors)
	{
		// Same bubble pass as sort_sectors, but a pair swaps only when a non-superpuesto sector
		// comes just before a superpuesto one. The result puts every superpuesto sector first
		// while keeping the original order within each group. For the flags N, S, N, S it ends as
		// S, S, N, N.
		bool swapFlag = true;
		TSector SectorAux;
		TSector SectorMenor;
		ushort Indice = 0;

		while(swapFlag)
		{
			swapFlag = false;
			Indice = 0;

			while(Indice<_uNumSectors-1)
			{
				SectorMenor = _apSectors[Indice];
				SectorAux = _apSectors[++Indice];

				if(!(SectorMenor.EsSuperpuesto()) && SectorAux.EsSuperpuesto())
				{
					_apSectors[Indice-1] = SectorAux;
					_apSectors[Indice] = SectorMenor;

					swapFlag = true;
				}
			}
		}
	}

	//
	// Metodos de testeo y consulta
	//
	public bool IsOk()
	{
		// Only the sector grid is checked; the CLineaRoce grid may be in a different state after a
		// failed Init.
		return m_Rejilla.IsOk();
	}

	/// <summary>
	/// Inserts pSectores[anOffset] through pSectores[anOffset + uNumSectores - 1]; nothing happens
	/// for a null array or a zero count.
	/// </summary>
	public void InsertaSectores(TSector[] pSectores, uint anOffset, uint uNumSectores)
	{
		uint i;

		if(uNumSectores != 0 && pSectores != null)
		{
			for(i=0; i<uNumSectores; i++)
			{
				InsertaSector(pSectores[i + anOffset]);
			}
		}
	}

	public void InsertaSector(TSector pSector)
	{
		// pasos
		// 1 - buscamos las celdas que rodean al sector por su AABB
		TVectorI2 vMinCelda=new TVectorI2(), vMaxCelda=new TVectorI2();

		vMinCelda=GetIJCeldaUnsafe(pSector.GetMinX(), pSector.GetMinY());
		// The max corner is pushed one unit outward before conversion, which widens the range of
		// candidate cells. With m_MinX 0, a sector ending at x 127.5 also tests column 2, since
		// 128.5 truncates to 128 and 128 >> 6 = 2.
		vMaxCelda=GetIJCeldaUnsafe(pSector.GetMaxX()+1f, pSector.GetMaxY()+1f);

		// Sectors whose box lies fully outside the grid are skipped; boxes that are only partly
		// outside are clamped to the valid cell range below.
		if(vMaxCelda.x < 0 || vMaxCelda.y < 0 || vMinCelda.x >= m_Rejilla.iDimX || vMinCelda.y >= m_Rejilla.iDimY)
		{
			return;
		}

		if(vMinCelda.x < 0)
		{
			vMinCelda.x = 0;
		}

		if(vMinCelda.y < 0)
		{
			vMinCelda.y = 0;
		}

		if(vMaxCelda.x >= m_Rejilla.iDimX)
		{
			vMaxCelda.x = m_Rejilla.iDimX - 1;
		}

		if(vMaxCelda.y >= m_Rejilla.iDimY)
		{
			vMaxCelda.y = m_Rejilla.iDimY - 1;
		}

		// 2 - por cada una de estas celdas si realmente intersecan
		// las insertamos en ellas

		int i,j;
		TVector2 PuntoInicialCelda=new TVector2(), PuntoFinalCelda=new TVector2();
		// Room for one start point per wall of the sector.
		TVector2[] Paredes=new TVector2[pSector.GetNumParedes()];

		// The wall start points serve as the polygon's vertices for the box test.
		for(i=0; i<pSector.GetNumParedes(); i++)
		{
			Paredes[i] = pSector.GetPared((uint)i).GetCoordInicial();
		}

		for(j=vMinCelda.y; j<=vMaxCelda.y; j++)
		{
			// Row j spans y from GetYCelda(j) to GetYCelda(j+1), a 64-unit band.
			PuntoInicialCelda.y = GetYCelda(j);
			PuntoFinalCelda.y = GetYCelda(j+1);

			for(i=vMinCelda.x; i<=vMaxCelda.x; i++)
			{
				PuntoInicialCelda.x = GetXCelda(i);
				PuntoFinalCelda.x = GetXCelda(i+1);

				// Membership is decided by the box test, so a sector is listed only in the cells
				// its polygon actually overlaps, not in every cell of its bounding box.
				if(Intersecciones.IntersecaBoxPoly(PuntoInicialCelda, PuntoFinalCelda, Paredes, pSector.GetNumParedes()))
				{
					m_Rejilla.GetCelda((uint)i,(uint)j).InsertaElem(pSector);
				}
			}
		}
	}

	public void InsertaLineaRoce(CLineaRoce pLineaRoce)
	{
		// pasos
		// 1 - buscamos las celdas que rodean a la linea por su AABB
		TVectorI2 vMinCelda=new TVectorI2(), vMaxCelda=new TVectorI2();

		vMinCelda=GetIJCeldaUnsafe(pLineaRoce.GetMinX(), pLineaRoce.GetMinY());
		vMaxCelda=GetIJCeldaUnsafe(pLineaRoce.GetMaxX()+1f, pLineaRoce.GetMaxY()+1f);

		// Clamping uses the sector grid's dimensions, which Init makes equal to those of the line
		// grid.
		if(vMaxCelda.x < 0 || vMaxCelda.y < 0 || vMinCelda.x >= m_Rejilla.iDimX || vMinCelda.y >= m_Rejilla.iDimY)
		{
			return;
		}

		if(vMinCelda.x < 0)
		{
			vMinCelda.x = 0;
		}

		if(vMinCelda.y < 0)
		{
			vMinCelda.y = 0;
		}

		if(vMaxCelda.x >= m_Rejilla.iDimX)
		{
			vMaxCelda.x = m_Rejilla.iDimX - 1;
		}

		if(vMaxCelda.y >= m_Rejilla.iDimY)
		{
			vMaxCelda.y = m_Rejilla.iDimY - 1;
		}

		// 2 - por cada una de estas celdas si realmente intersecan
		// las insertamos en ellas

		int i,j;
		TVector2 PuntoInicialCelda = new TVector2(), PuntoFinalCelda = new TVector2();

		for(j=vMinCelda.y; j<=vMaxCelda.y; j++)
		{
			PuntoInicialCelda.y = GetYCelda(j);
			PuntoFinalCelda.y = GetYCelda(j+1);

			for(i=vMinCelda.x; i<=vMaxCelda.x; i++)
			{
				PuntoInicialCelda.x = GetXCelda(i);
				PuntoFinalCelda.x = GetXCelda(i+1);

				// Only the x and y of the end points are used; the segment's height plays no part
				// in choosing cells.
				if(Intersecciones.IntersecaBoxLine(PuntoInicialCelda, PuntoFinalCelda, pLineaRoce.m_v3P0.x, pLineaRoce.m_v3P0.y, pLineaRoce.m_v3P1.x, pLineaRoce.m_v3P1.y))
				{
					m_RejillaLineasRoce.GetCelda((uint)i,(uint)j).InsertaElem(pLineaRoce);
				}
			}
		}
	}

	// Busca un sector a traves de la hash table
	public TSector FindSectorHash(float x, float y)
	{
		TSector pSectorDev = null;
		TSector pSectorAux;
		// The point is clamped to the map only to choose a cell; the bounding-box test below still
		// uses the original x and y, so a point outside the map normally finds no sector.
		TVectorI2 vCeldaActual = GetIJCelda(x,y);

		CeldaHashShort<TSector> ppCelda = m_Rejilla.GetCelda(vCeldaActual);

		if(ppCelda != null && ppCelda.IsOk())
		{
			TSector[] papSectores = ppCelda.GetElems();
			uint uNumSectores = ppCelda.GetNumElems();

			// The search stops at the first sector whose bounding box and polygon both contain the
			// point, so the order of the cell's array decides which of several overlapping sectors
			// is returned; the result is null when none matches.
			for(uint i = 0; i < uNumSectores && pSectorDev == null; i++)
			{
				pSectorAux = papSectores[i];

				if(x >= pSectorAux.GetMinX() && x <= pSectorAux.GetMaxX()
					&& y >= pSectorAux.GetMinY() && y <= pSectorAux.GetMaxY())
				{
					if(pSectorAux.PuntoEnSector(x,y))
					{
						pSectorDev = pSectorAux;
					}
				}
			}
		}
	
		return pSectorDev;
	}

	// Busca un sector a traves de la hash table
	public TSector FindSectorHashCriteria(float x, float y, FN_SECTOR_CRITERIA _pFnCriteria)
	{
		TSector pSectorDev = null;
		TSector pSectorAux;
		TVectorI2 vCeldaActual = GetIJCelda(x,y);

		CeldaHashShort<TSector> ppCelda = m_Rejilla.GetCelda(vCeldaActual);

		if(ppCelda != null && ppCelda.IsOk())
		{
			TSector[] papSectores = ppCelda.GetElems();
			uint uNumSectores = ppCelda.GetNumElems();

			for(uint i = 0; i < uNumSectores && pSectorDev == null; i++)
			{
				pSectorAux = papSectores[i];

				if(x >= pSectorAux.GetMinX() && x <= pSectorAux.GetMaxX()
					&& y >= pSectorAux.GetMinY() && y <= pSectorAux.GetMaxY())
				{
					// The criterion runs only for sectors that already contain the point, and a
					// rejected sector lets the search continue with the next one.
					if(pSectorAux.PuntoEnSector(x,y)
						 && _pFnCriteria(pSectorAux))
					{
						pSectorDev = pSectorAux;
					}
				}
			}
		}
	
		return pSectorDev;
	}

	public TSector FindSectorNormalHash(float x, float y)
	{
		TSector pSectorDev = null;
		TSector pSectorAux;
		TVectorI2 vCeldaActual = GetIJCelda(x,y);

		CeldaHashShort<TSector> ppCelda = m_Rejilla.GetCelda(vCeldaActual);

		if(ppCelda != null && ppCelda.IsOk())
		{
			TSector[] papSectores = ppCelda.GetElems();
			uint uNumSectores = ppCelda.GetNumElems();

			for(uint i = 0; i < uNumSectores && pSectorDev == null; i++)
			{
				pSectorAux = papSectores[i];

				// Superpuesto sectors are excluded here, so only non-superpuesto sectors can be
				// returned.
				if(x >= pSectorAux.GetMinX() && x <= pSectorAux.GetMaxX()
					&& y >= pSectorAux.GetMinY() && y <= pSectorAux.GetMaxY()
						&& !(pSectorAux.EsSuperpuesto()))
				{
					if(pSectorAux.PuntoEnSector(x,y))
					{
						pSectorDev = pSectorAux;
					}
				}
			}
		}

		return pSectorDev;
	}

	public TSector FindSectorHash3D(float x, float y, float z)
	{
		TSector pSectorDev = null;
		TVectorI2 vCeldaActual = GetIJCelda(x,y);

		CeldaHashShort<TSector> ppCelda = m_Rejilla.GetCelda(vCeldaActual);

		if(ppCelda != null && ppCelda.IsOk())
		{
			TSector[] papSectores = ppCelda.GetElems();
			uint uNumSectores = ppCelda.GetNumElems();

			TSector pSectorAux;
			float ZAux;
			// Best gap so far; its large start value lets the first sector with ZAux between -0.1
			// and this value win.
			float fResta = 1.0001e+08f;

			// Scanning stops once a sector within 0.1 of z has been found.
			for(uint i = 0; i < uNumSectores && fResta > 0.1f; i++)
			{
				pSectorAux = papSectores[i];

				// This search has no bounding-box prefilter; each sector goes straight to
				// PuntoEnSector.
				if(pSectorAux.PuntoEnSector(x,y))
				{
					// ZAux is how far z lies above the sector's height at (x,y). A sector
					// qualifies if z is above that height or at most 0.1 below it, and the
					// smallest gap wins: for z 10 with heights 5 and 9.95, the gaps 5 and 0.05
					// select the 9.95 sector.
					ZAux = z - pSectorAux.GetAltura((float)x,(float)y);

					if(ZAux > -0.1f && ZAux < fResta)
					{
						fResta = ZAux;
						pSectorDev = pSectorAux;
					}
				}
			}
		}

		return pSectorDev;

	}

	public TSector FindSectorHash3DPorEncima(float x, float y, float z)
	{
		TSector pSectorDev = null;
		TVectorI2 vCeldaActual = GetIJCelda(x,y);

		CeldaHashShort<TSector> ppCelda = m_Rejilla.GetCelda(vCeldaActual);

		if(ppCelda != null && ppCelda.IsOk())
		{
			TSector[] papSectores = ppCelda.GetElems();
			TSector pSectorAux;
			float Alt;
			uint uNumSectores = ppCelda.GetNumElems();
			float MenorAlt=0;

			// Keeps the sector whose height at (x,y) is the lowest one strictly above z; the start
			// value of MenorAlt is never compared, because the null check takes the first
			// candidate. For z 10 and heights 5, 14, 12 the result is the 12 sector; it is null if
			// none lies above.
			for(uint i = 0; i < uNumSectores; i++)
			{
				pSectorAux = papSectores[i];

				if(pSectorAux.PuntoEnSector(x,y))
				{
					Alt = pSectorAux.GetAltura((float)x,(float)y);

					if(Alt > z)
					{
						if(pSectorDev == null || Alt < MenorAlt)
						{
							pSectorDev = pSectorAux;
							MenorAlt = Alt;
						}
					}
				}
			}
		}

		return pSectorDev;
	}

	/// <summary>
	/// Query methods use this clamped version, while the insert methods clamp cell indexes
	/// themselves after calling GetIJCeldaUnsafe.
	/// </summary>
	public TVectorI2 GetIJCelda(float x, float y)
	{
		// si esta fuera de los limites del mapa debe colocarse el indice
		// en el borde
		float xc, yc;

		xc=x;
		yc=y;

		if(xc < m_MinX)
		{
			xc = m_MinX;
		}

		if(xc > m_MaxX)
		{
			xc = m_MaxX;
		}

		if(yc < m_MinY)
		{
			yc = m_MinY;
		}

		if(yc > m_MaxY)
		{
			yc = m_MaxY;
		}

		return GetIJCeldaUnsafe(xc,yc);
	}

	// segun nuestra rejilla devuelve las coordenadas de la celda
	// que intersequen con las coordenadas pasadas
	public TVectorI2 GetIJCeldaUnsafe(float lx, float ly)
	{
		// The offset from the minimum corner is truncated to int and shifted right by 6. With
		// m_MinX 0, x 130 gives 130 >> 6 = 2. A point 10 units below m_MinX gives -10 >> 6 = -1,
		// but one 0.5 below truncates to 0 and lands in cell 0.
		return new TVectorI2((int)(lx-m_MinX)>>6,(int)(ly-m_MinY)>>6);
	}

	// Devuelve la coordenada x real de la celda i
	public float GetXCelda(int i)
	{
		// Inverse of the cell index: column i starts at m_MinX + i * 64, so column 2 starts at
		// m_MinX + 128.
		return (float)(m_MinX + (i<<6));
	}

	// Devuelve la coordenada y real de la celda j
	public float GetYCelda(int j)
	{
		return (float)(m_MinY + (j<<6));
	}

	// Si las coordenadas pasadas corresponden a una posicion en la
	// tabla devuelve true y si caen fuera false
	public bool CeldaValida(TVectorI2 C)
	{
		// Checks against m_DimCeldas rather than the grid arrays, so it matches the grid only when
		// both were set by the same Init.
		return C.x >= 0 && C.y >= 0 && C.x < m_DimCeldas.x && C.y < m_DimCeldas.y;
	}

	// Devuelve el tamaño de cada celda en unidades del mundo real
	// No diferencia entre filas y columnas
	public float GetTamanoCelda()
	{
		// Must stay in step with the shift by 6 in GetIJCeldaUnsafe, GetXCelda and GetYCelda.
		return 64f;
	}

	// Devuelve un puntero al array de sectores de la celda i,j
	// Si no tiene ninguno realiza el reset de valores del puntero
	// Las coordenadas deben ser correctas
	public ushort GetSectoresCelda(int i, int j,  ref TSector[] papSectores)
	{
		// There is no bounds check on i and j; an empty or uninitialised cell comes back as a null
		// array and a count of 0.
		CeldaHashShort<TSector> pCelda = m_Rejilla.GetCelda((uint)i,(uint)j);
		uint uNumSectores;

		if(pCelda != null && pCelda.IsOk())
		{
			papSectores = pCelda.GetElems();
			uNumSectores = pCelda.GetNumElems();
		}
		else
		{
			papSectores = null;
			uNumSectores = 0;
		}

		return (ushort)uNumSectores;
	}

	public uint GetLineasRoceCelda(int i, int j,  ref CLineaRoce[] papLineasRoce)
	{
		// Same contract as GetSectoresCelda, for the CLineaRoce grid, and it returns the full uint
		// count.
		CeldaHashShort<CLineaRoce> pCelda = m_RejillaLineasRoce.GetCelda((uint)i,(uint)j);
		uint uNumLineasRoce;

		if(pCelda != null && pCelda.IsOk())
		{
			papLineasRoce = pCelda.GetElems();
			uNumLineasRoce = pCelda.GetNumElems();
		}
		else
		{
			papLineasRoce = null;
			uNumLineasRoce = 0;
		}

		return uNumLineasRoce;
	}

	// Metodos de consulta, rellenan la info pasada
	// Genera un conjunto de sectores en el conjunto pasado
	// con aquellos sectores de las celdas que cubren el cuadrado
	// que rodea al circulo de radio especificado
	public void GetConjuntoSectoresCirculo(TVector2 vPos, float fRadio, TSector pS, CDynamicSet<TSector> pConjunto)
	{
		// Visit flags on the map of pS are cleared first and then set on each inserted sector, so
		// a sector listed in several cells enters pConjunto once. pS must belong to the map whose
		// sectors fill this grid, otherwise stale flags can hide sectors.
		pS.GetMapa().ResetVisitaSectores();

		// The corners are clamped with GetIJCelda, so a circle reaching past the map scans only
		// edge cells. Every sector of every cell in the square is taken, with no distance test
		// against fRadio.
		TVectorI2 vInicioCelda = GetIJCelda(vPos.x - fRadio, vPos.y - fRadio);
		TVectorI2 vFinCelda = GetIJCelda(vPos.x + fRadio, vPos.y + fRadio);

		for(int j = vInicioCelda.y; j <= vFinCelda.y; j++)
		{
			for(int i = vInicioCelda.x; i <= vFinCelda.x; i++)
			{
				CeldaHashShort<TSector> pCelda = m_Rejilla.GetCelda((uint)i,(uint)j);

				if(pCelda != null && pCelda.IsOk())
				{
					TSector[] papSectores = pCelda.GetElems();
					uint uNumSectores = pCelda.GetNumElems();

					for(uint k = 0; k < uNumSectores; k++)
					{
						if(!papSectores[k].EstaVisitado())
						{
							pConjunto.Inserta(papSectores[k]);

							papSectores[k].SetVisitado();
						}
					}
				}
			}
		}
	}

	public void GetConjuntoLineasRoceCirculo(TVector2 vPos, float fRadio, CDynamicSet<CLineaRoce> pConjunto)
	{
		TVectorI2 vInicioCelda = GetIJCelda(vPos.x - fRadio, vPos.y - fRadio);
		TVectorI2 vFinCelda = GetIJCelda(vPos.x + fRadio, vPos.y + fRadio);

		for(int j = vInicioCelda.y; j <= vFinCelda.y; j++)
		{
			for(int i = vInicioCelda.x; i <= vFinCelda.x; i++)
			{
				CeldaHashShort<CLineaRoce> pCelda = m_RejillaLineasRoce.GetCelda((uint)i,(uint)j);

				if(pCelda != null && pCelda.IsOk())
				{
					CLineaRoce[] papLineasRoce = pCelda.GetElems();
					uint uNumLineasRoce = pCelda.GetNumElems();

					for(uint k = 0; k < uNumLineasRoce; k++)
					{
						// No visit flags are used here, so a line stored in several scanned cells
						// is passed to Inserta once per cell.
						pConjunto.Inserta(papLineasRoce[k]);
					}
				}
			}
		}
	}

	public TVectorI2 GetDimRejilla()
	{
		return m_DimCeldas;
	}

	/// <summary>
	/// Returns the live grid, so changes made through it affect later queries.
	/// </summary>
	public TablaHashShort<TSector> GetRejilla()
	{
		return m_Rejilla;
	}

	public TablaHashShort<CLineaRoce> GetpRejillaLineasRoce()
	{
		return m_RejillaLineasRoce;
	}
}
