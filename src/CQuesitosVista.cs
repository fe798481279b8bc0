/*
 * Finds, for a triangular view, the outlines of the map sectors the viewer can see, as 3D polygons
 * clipped to the view triangle, split around occluders and labelled by distance band.
 * CalculaQuesitos compares the observer's position, heading, amplitude, subtype and range with
 * those stored from the last build, and only rebuilds when one changed or the view forces it. A
 * rebuild builds the view triangle and distance arcs, walks the map from the observer's sector to
 * collect sectors and occluders, turns each drawable sector into a polygon and reworks the polygon
 * list in a fixed order of clipping stages. Lists, object pools and scratch polygons are instance
 * fields shared by every method, so Init must have bound a view first and one instance runs one
 * computation at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CQuesitosVista
{
	/// <summary>
	/// Allocates every scratch object and pool up front. Each scratch field is named after the
	/// method that uses it, so methods do not hand temporaries to each other except where one field
	/// is named in two of them. The lists are only sized later, when Init calls their Init.
	/// </summary>
	public CQuesitosVista()
	{
		this.OrigenVista_CalculaQuesitos = new TOrigenVista();
		this.DescQuesitoLimites_CalculaQuesitos = new TDescQuesitoLimites();
		this.QuesitoTmp_CalculaQuesitos = new TQuesito();
		this.TQuesitoPlanoCorte_CalculaQuesitos = new TQuesitoPlanoCorte();

		this.m_ListaOclusores = new CDynamicSet<TDescOclusor>();
		this.m_ListaSectores = new CDynamicSet<TSectorProc>();
		this.m_ListaCachos = new CDynamicSet<TQuesito>();
		this.m_ListaPared = new CDynamicSet<TDescParedOclusora>();

		this.m_Obelisco = new TDatosObelisco();
		this.m_bOk = false;
		
		// The parent descriptor starts with zero position, angles and range; these stored values
		// are what the first CalculaQuesitos compares against when deciding whether to rebuild.
		this.m_DescQuesitoPadre = new TDescQuesito();
		this.m_DescQuesitoPadre.fAmpli = 0.0f;
		this.m_DescQuesitoPadre.fDistMax = 0.0f;
		this.m_DescQuesitoPadre.fOri = 0.0f;
		this.m_DescQuesitoPadre.vecObs = TVector3.Zero;
		this.m_DescQuesitoPadre.vecOri = TVector2.Zero;
		this.m_DescQuesitoPadre.uTipoV = 87U;
		this.m_DescQuesitoPadre.fDistAux = 0.0f;
		
		// Pools for the objects handed out by the getCached_ methods. The capacities are starting
		// sizes only, because each pool grows when it runs out.
		this.m_TDescOclusor_cache = new System.Collections.Generic.List<TDescOclusor>(8);
		this.m_TSectorProc_cache = new System.Collections.Generic.List<TSectorProc>(128);
		this.m_TDescParedOclusora_cache = new System.Collections.Generic.List<TDescParedOclusora>(64);
		this.m_TQuesito_cache = new System.Collections.Generic.List<TQuesito>(64);
		
		// One back-facing flag per wall for ApuntaSectorDeOclusion; its 64 entries are why that
		// method skips sectors with 64 or more vertices.
		this.m_abBackFacing = new bool[64];
		this.QuesitoTmp_ClipCircularDeCachos = new TQuesito();

		// Four-slot output buffers for the occluder splits, each with a parallel used flag per
		// slot; slots 0 to 3 are the piece positions filled by the two ClipSector overloads that
		// take an occluder.
		this.aWorkingQuesito_ClipOclusorDeCachos = Arrays.NewArray<TQuesito>(4);
		this.m_aQuesitoUsado = new bool[4];
		this.aWorkingQuesito_ClipOclusorParedesDeCachos = Arrays.NewArray<TQuesito>(4);
		this.m_aQuesitoUsado_ClipOclusorParedesDeCachos = new bool[4];
		this.QuesitoTmp_ClipSectorB = new TQuesito();
		this.QuesitoTmp2_ClipSectorB = new TQuesito();
		this.TmpQuesitoA_ClipSector = new TQuesito();
		this.TmpQuesitoB_ClipSector = new TQuesito();
		this.TmpQuesitoC_ClipSector = new TQuesito();
		// In/out tables hold one flag per polygon vertex, so a polygon passed to the clipping
		// methods must have at most 64 vertices.
		this.abIn_ClipSector = new bool[64];
		this.abIn_ClipSector2 = new bool[64];
		this.abIn_ClipSector3 = new bool[64];
		this.QuesitoTmp_ClipSector = new TQuesito();
		this.QuesitoOcluido_ClipSector = new TQuesito();
		this.QuesitoResto_ClipSector = new TQuesito();
		this.m_abResInOutTable = new bool[64];
		this.OrigenVista_CalculaObelisco = new TOrigenVista();
		this.QuesitoObelisco_ClipFormaObelisco = new TDescQuesito();
		this.QuesitoTmp_ClipFormaObelisco = new TQuesito();
		this.OrigenVista_ClipFormaObelisco = new TOrigenVista();
	}

	/// <summary>
	/// Releases the four lists and empties the pools only if the last Init succeeded; afterwards
	/// IsOk is false and CalculaQuesitos needs a new Init.
	/// </summary>
	public virtual void End()
	{
		if (this.IsOk())
		{
			this.m_ListaSectores.End();
			this.m_ListaOclusores.End();
			this.m_ListaCachos.End();
			this.m_ListaPared.End();
			m_TDescOclusor_cache.Clear();
			m_TSectorProc_cache.Clear();
			m_TDescParedOclusora_cache.Clear();
			m_TQuesito_cache.Clear();
			this.m_bOk = false;
		}
	}

	/// <summary>
	/// Binds a view and prepares the lists, returning 0 on success and 1 otherwise. Only a non-null
	/// view whose GetTipoVista is 1 is accepted, and it is then used as a CVistaTriangular. With a
	/// rejected view m_bOk stays false from the End call, and m_pVista keeps whatever it held
	/// before.
	/// </summary>
	public virtual int Init(CVista pVista)
	{
		this.End();
		if (pVista != null && pVista.GetTipoVista() == 1U)
		{
			this.m_pVista = (CVistaTriangular)pVista;
			if (this.m_ListaSectores.Init(100) != 0)
			{
				this.m_bOk = false;
			}
			if (this.m_ListaOclusores.Init(100) != 0)
			{
				this.m_bOk = false;
			}
			if (this.m_ListaCachos.Init(100) != 0)
			{
				this.m_bOk = false;
			}
			if (this.m_ListaPared.Init(100) != 0)
			{
				this.m_bOk = false;
			}
			this.m_bOk = true;
		}
		TVector2 vecA = default(TVector2);
		TVector2 vecADir = default(TVector2);
		TVector2 vecB = default(TVector2);
		TVector2 vecBDir = default(TVector2);
		TVector2 vecRes = default(TVector2);
		vecA.x = 0.0f;
		vecA.y = 1.0f;
		vecB.x = 2.0f;
		vecB.y = -1.0f;
		vecADir.x = 0.0f;
		vecADir.y = 0.0f;
		vecBDir.x = 2.0f;
		vecBDir.y = 1.0f;
		CQuesitosVista.LineIntersection(vecA, vecB, vecADir, vecBDir, out vecRes);
		// Empties the pools and rewinds their indices so the first build starts from empty pools.
		initCacheLists();
		if (!this.m_bOk)
		{
			return 1;
		}
		return 0;
	}

	private void initCacheLists()
	{
		m_TDescOclusor_cache.Clear();
		m_TSectorProc_cache.Clear();
		m_TDescParedOclusora_cache.Clear();
		m_TQuesito_cache.Clear();

		m_TDescOclusor_cache_index = 0;
		m_TSectorProc_cache_index = 0;
		m_TDescOclusor_cache_index = 0;
		m_TQuesito_cache_index = 0;		
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	/// <summary>
	/// Returns true when nothing changed since the last build or when a rebuild completed. It
	/// returns false only when the view is inactive, or when a change was seen but the observer has
	/// no sector; in that case the previous polygons stay in the list. A recalculation forced by
	/// the view also triggers a rebuild and is cleared here.
	/// </summary>
	public bool CalculaQuesitos()
	{
		this.m_uProyecciones = 0U;
		bool result = false;
		if(m_pVista.EstaActiva())
		{
			m_pVista.CalcSourceVista(OrigenVista_CalculaQuesitos);
			// Range and constants are refreshed only when the observer is inside a sector; the
			// change checks below run either way.
			if (OrigenVista_CalculaQuesitos.DescPos.pSector != null)
			{
				m_pVista.UpdateRangoHorizontal();
				m_pVista.PrecalculaConstantes(OrigenVista_CalculaQuesitos);
			}
			bool bNecesitoRecalcular = false;
			// Exact float comparison, so any movement of the observer, however small, triggers a
			// rebuild.
			bNecesitoRecalcular = (m_DescQuesitoPadre.vecObs.x != OrigenVista_CalculaQuesitos.DescPos.Posicion.x || m_DescQuesitoPadre.vecObs.y != OrigenVista_CalculaQuesitos.DescPos.Posicion.y || m_DescQuesitoPadre.vecObs.z != OrigenVista_CalculaQuesitos.DescPos.Posicion.z);
			TAngulo aGir = new TAngulo();
			// Heading is the head angle plus the viewer's angle; comparing it with the stored aGir
			// catches turning on the spot.
			aGir.SetSuma(m_pVista.GetAngCabeza(), OrigenVista_CalculaQuesitos.AngVidente);
			if (!bNecesitoRecalcular)
			{
				bNecesitoRecalcular = !m_DescQuesitoPadre.aGir.EsIgual(aGir);
			}
			TAngulo aAmp = m_pVista.GetAmplitud();
			// The amplitude shifted right by one is the same value CreaQuesitoPadre uses as
			// fAmpli, the spread on each side of the heading.
			aAmp.SetShiftR(1);
			if (!bNecesitoRecalcular)
			{
				bNecesitoRecalcular = !m_DescQuesitoPadre.aAmp.EsIgual(aAmp);
			}
			if (!bNecesitoRecalcular)
			{
				bNecesitoRecalcular = m_DescQuesitoPadre.uTipoV != m_pVista.GetSubtipoTriangular();
			}
			float fRango = m_pVista.GetRangoHorizontal();
			if (!bNecesitoRecalcular)
			{
				bNecesitoRecalcular = m_DescQuesitoPadre.fDistAux != fRango;
			}
			// Unchanged inputs leave result true and skip all work below.
			result = !bNecesitoRecalcular;
			if(OrigenVista_CalculaQuesitos.DescPos.pSector != null)
			{
				if (bNecesitoRecalcular || m_pVista.GetFuerzaCalculoDeQuesitos())
				{
					m_pVista.QuitaFuerzaCalculoDeQuesitos();
					// Cached for GetMapa.
					m_pMapa = OrigenVista_CalculaQuesitos.DescPos.pSector.GetMapa();
					m_DescQuesitoPadre.aAmp.Set(aAmp);
					m_DescQuesitoPadre.aGir.Set(aGir);
					m_DescQuesitoPadre.fDistAux = fRango;
					uint uTipoV = m_pVista.GetSubtipoTriangular();
					m_DescQuesitoPadre.uTipoV = uTipoV;
					// CalculaObelisco must run before CreaQuesitoPadre and CreaQuesitoLimites,
					// because for subtype 1 both read the triangle apex and its distance from
					// m_Obelisco.
					if (uTipoV == 1U)
					{
						CalculaObelisco();
					}
					// Fixed pipeline: view triangle, distance arcs, sector and occluder
					// collection, drawable sectors to clipped polygons, splits by sector
					// occluders, then by wall occluders, then distance banding. Each stage
					// rewrites m_ListaCachos in place, and every later stage works on what the
					// earlier ones left.
					this.CreaQuesitoPadre(this.m_DescQuesitoPadre, this.m_pVista, this.OrigenVista_CalculaQuesitos);
					this.CreaQuesitoLimites(this.DescQuesitoLimites_CalculaQuesitos, 4U, this.m_DescQuesitoPadre, this.m_pVista);
					this.ProcesaQuesito(OrigenVista_CalculaQuesitos.DescPos.pSector, m_DescQuesitoPadre);
					this.SectoresSeleccionadosACachosClipeados(this.m_DescQuesitoPadre);
					this.ClipOclusorDeCachos();
					this.ClipOclusorParedesDeCachos(this.m_DescQuesitoPadre.vecOri);
					// Arguments are the arc index, the uProf value to cut, the uProf for parts
					// inside the arc and the uProf for parts outside, with -1 discarding them.
					// Traced: polygons start at 2; the first call keeps only what lies within arc
					// 0 and marks it 3, the second splits the 3s at arc 1 into 4 inside and 0
					// outside, and the third splits the 4s at arc 2 into 2 inside and 1 outside.
					if (this.m_pVista.VisionNocturna())
					{
						if (!this.m_pVista.VeAgachadosEnTodoRango())
						{
							this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 0, 2, 3, -1);
							this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 1, 3, 4, 0);
							this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 2, 4, 2, 1);
						}
						else
						{
							// With crouched viewers seen at any range there is no arc 2, so the
							// second call ends the banding at arc 1 with 2 inside and 0 outside.
							this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 0, 2, 3, -1);
							this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 1, 3, 2, 0);
						}
					}
					else if (!this.m_pVista.VeAgachadosEnTodoRango())
					{
						// Day path: the first call keeps the uProf-2 parts within arc 1 and marks
						// them 0; the second splits those at arc 2 into 2 inside and 1 outside.
						this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 1, 2, 0, -1);
						this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 2, 0, 2, 1);
					}
					else
					{
						// A single pass keeps uProf-2 parts within arc 1 and leaves them labelled
						// 2.
						this.ClipCircularDeCachos(this.DescQuesitoLimites_CalculaQuesitos, 1, 2, 2, -1);
					}
					// When the view's creature is looking through a window whose visibility index
					// is positive, polygons are cut by a tilted plane and the parts below it are
					// removed.
					if (this.m_pVista.GetRecortarPorDummyVentana() && this.m_pVista.GetBicho() != null && this.m_pVista.GetBicho().CompruebaEstaMirandoPorVentana())
					{
						CBicho cBicho = this.m_pVista.GetBicho().GetBichoVentanaAsomado();
						if (cBicho != null && cBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA && cBicho.GetInfoEspecial() != null && ((TInfoVentana)cBicho.GetInfoEspecial()).GetIndiceTratamientoVisibilidad() > 0)
						{
							TVector3 vecO = this.OrigenVista_CalculaQuesitos.DescPos.Posicion;
							TVector3 vecDirSAH = default(TVector3);
							TVector3 vecDirSH = default(TVector3);
							GlobalMembers.AddVector(ref vecDirSAH, new TVector3(this.OrigenVista_CalculaQuesitos.AngVidente.Cos(), this.OrigenVista_CalculaQuesitos.AngVidente.Sin(), -2.0f), vecO);
							TAngulo ang = new TAngulo();
							ang.SetSuma(this.m_pVista.GetAngCabeza(), this.OrigenVista_CalculaQuesitos.AngVidente);
							ang.SetSuma(ang, TAngulo.c_90_Ang);
							// The second point adds the horizontal direction 90 degrees from the
							// heading to the first, so the two directions built below differ by
							// that horizontal vector and the plane contains it.
							GlobalMembers.AddVector(ref vecDirSH, new TVector3(ang.Cos(), ang.Sin(), 0.0f), vecDirSAH);
							TVector3 dirAdelante = default(TVector3);
							TVector3 dirLateral = default(TVector3);
							GlobalMembers.SubVector(ref dirAdelante, vecDirSAH, vecO);
							GlobalMembers.SubVector(ref dirLateral, vecDirSH, vecO);
							// The plane passes 50 units below the observer, contains the
							// horizontal sideways direction, and drops 2 units per unit ahead
							// along AngVidente.
							vecO.z -= 50f;
							CreaPlanoCorte(this.TQuesitoPlanoCorte_CalculaQuesitos, dirAdelante, dirLateral, vecO);
							// Wholly above the plane keeps the polygon, wholly below empties it in
							// place, and a split replaces it with its upper part; the count is
							// taken once because nothing is appended here.
							for (int j = 0, numCachos = this.m_ListaCachos.Cuenta(); j != numCachos; j++)
							{
								TQuesito TmpQuesito = this.m_ListaCachos.GetpElem(j);
								bool totIn = false;
								bool totOut = false;
								this.ClipSector(this.QuesitoTmp_CalculaQuesitos, TmpQuesito, this.TQuesitoPlanoCorte_CalculaQuesitos, out totIn, out totOut, false);
								if (totOut)
								{
									this.CreaSectorNulo(TmpQuesito, TmpQuesito);
								}
								else if (!totIn)
								{
									TmpQuesito = this.m_ListaCachos.GetpElem(j);
									this.CopyQuesito(TmpQuesito, this.QuesitoTmp_CalculaQuesitos);
								}
							}
						}
					}
					// Subtype 1 trims every polygon to the obelisk triangle as the last stage.
					if (m_pVista.GetSubtipoTriangular() == 1U)
					{
						this.ClipFormaObelisco(this.DescQuesitoLimites_CalculaQuesitos);
					}
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Emptied polygons stay in the list with iVertex 0, so readers must skip them. The objects
	/// belong to the pool and are overwritten by the next rebuild.
	/// </summary>
	public CDynamicSet<TQuesito> GetListaCachos()
	{
		return this.m_ListaCachos;
	}

	public uint GetOclusoresSectorN()
	{
		return (uint)this.m_ListaOclusores.Cuenta();
	}

	public uint GetOclusoresParedN()
	{
		return (uint)this.m_ListaPared.Cuenta();
	}

	public uint GetProyeccionesN()
	{
		return this.m_uProyecciones;
	}

	public CMapa GetMapa()
	{
		return this.m_pMapa;
	}

	// ====================================================

	TDescOclusor getCached_TDescOclusor()
	{
		if (m_TDescOclusor_cache_index < m_TDescOclusor_cache.Count)
		{
			return m_TDescOclusor_cache[m_TDescOclusor_cache_index++];
		}
		else
		{
			m_TDescOclusor_cache.Add(new TDescOclusor());
			return m_TDescOclusor_cache[m_TDescOclusor_cache_index++];
		}
	}

	/// <summary>
	/// Same pooling for the sector selection entries.
	/// </summary>
	TSectorProc getCached_TSectorProc()
	{
		if (m_TSectorProc_cache_index < m_TSectorProc_cache.Count)
		{
			return m_TSectorProc_cache[m_TSectorProc_cache_index++];
		}
		else
		{
			m_TSectorProc_cache.Add(new TSectorProc());
			return m_TSectorProc_cache[m_TSectorProc_cache_index++];
		}
	}

	/// <summary>
	/// Same pooling for wall occluder descriptors.
	/// </summary>
	TDescParedOclusora getCached_TDescParedOclusora()
	{
		if (m_TDescParedOclusora_cache_index < m_TDescParedOclusora_cache.Count)
		{
			return m_TDescParedOclusora_cache[m_TDescParedOclusora_cache_index++];
		}
		else
		{
			m_TDescParedOclusora_cache.Add(new TDescParedOclusora());
			return m_TDescParedOclusora_cache[m_TDescParedOclusora_cache_index++];
		}
	}

	/// <summary>
	/// Same pooling for polygons, used both for list entries and for split pieces.
	/// </summary>
	TQuesito getCached_TQuesito()
	{
		if (m_TQuesito_cache_index < m_TQuesito_cache.Count)
		{
			return m_TQuesito_cache[m_TQuesito_cache_index++];
		}
		else
		{
			m_TQuesito_cache.Add(new TQuesito());
			return m_TQuesito_cache[m_TQuesito_cache_index++];
		}
	}

	// ====================================================

	private void VaciaListas()
	{
		this.m_ListaOclusores.Vacia();
		this.m_ListaSectores.Vacia();
		this.m_ListaCachos.Vacia();
		this.m_ListaPared.Vacia();

		m_TDescOclusor_cache_index = 0;
		m_TSectorProc_cache_index = 0;
		m_TDescParedOclusora_cache_index = 0;
		m_TQuesito_cache_index = 0;
	}

	/// <summary>
	/// Caches the direction V1-V0, its left normal (-dy, dx) and the bounding box. The normal is
	/// not normalized because the in/out tests use only the sign of its dot product. Example: V0
	/// (0,0), V1 (2,0) give normal (0,2); point (1,-1) gives -2, so it is in, on the right of the
	/// direction of travel. Must be rerun after V0 or V1 change.
	/// </summary>
	private void PrecalcLadoQuesito(TQuesitoLado pLadoQuesito)
	{
		GlobalMembers.SubVector(ref pLadoQuesito.vecDirOrientada, pLadoQuesito.vecV1, pLadoQuesito.vecV0);
		pLadoQuesito.vecNormOrientada.x = -pLadoQuesito.vecDirOrientada.y;
		pLadoQuesito.vecNormOrientada.y = pLadoQuesito.vecDirOrientada.x;
		pLadoQuesito.vecVMax.x = ((pLadoQuesito.vecV0.x > pLadoQuesito.vecV1.x) ? pLadoQuesito.vecV0.x : pLadoQuesito.vecV1.x);
		pLadoQuesito.vecVMax.y = ((pLadoQuesito.vecV0.y > pLadoQuesito.vecV1.y) ? pLadoQuesito.vecV0.y : pLadoQuesito.vecV1.y);
		pLadoQuesito.vecVMin.x = ((pLadoQuesito.vecV0.x < pLadoQuesito.vecV1.x) ? pLadoQuesito.vecV0.x : pLadoQuesito.vecV1.x);
		pLadoQuesito.vecVMin.y = ((pLadoQuesito.vecV0.y < pLadoQuesito.vecV1.y) ? pLadoQuesito.vecV0.y : pLadoQuesito.vecV1.y);
	}

	/// <summary>
	/// Builds a sector-occluder triangle from the observer and two silhouette points.
	/// OrdenaVertices orders them so that Lado[0] runs SH to SAH with the observer on its out side,
	/// Lado[2] runs SAH to observer and Lado[3] observer to SH; the shadowed interior is on the out
	/// side of all three. Lado[1] is not set here, and bIgnoraLadoLejano makes ClipSector skip it.
	/// </summary>
	private void CreaOclusor(TDescOclusor pDescOclusor, TVector2 pvecObs, TVector2 pvecV0, TVector2 pvecV1)
	{
		TVector2 vecSH = default(TVector2);
		TVector2 vecSAH = default(TVector2);
		this.OrdenaVertices(pvecObs, pvecV0, pvecV1, out vecSH, out vecSAH);
		pDescOclusor.Lado[0].vecV1 = vecSAH;
		pDescOclusor.Lado[0].vecV0 = vecSH;
		this.PrecalcLadoQuesito(pDescOclusor.Lado[0]);
		pDescOclusor.Lado[2].vecV1 = pvecObs;
		pDescOclusor.Lado[2].vecV0 = vecSAH;
		this.PrecalcLadoQuesito(pDescOclusor.Lado[2]);
		pDescOclusor.Lado[3].vecV1 = vecSH;
		pDescOclusor.Lado[3].vecV0 = pvecObs;
		this.PrecalcLadoQuesito(pDescOclusor.Lado[3]);
		pDescOclusor.bIgnoraLadoLejano = true;
	}

	/// <summary>
	/// Builds a triangle traversed apex, anticlockwise far corner, clockwise far corner, which is
	/// clockwise, so the in side of every side faces the interior. Lado[0] is the far edge and
	/// Lado[1], Lado[2] the edges from the apex; vecVFar and vecVNear record which endpoint of each
	/// side is taken as far and as near.
	/// </summary>
	private void CreaQuesito(TDescQuesito pDescQuesito, TVector2 pvecVC, TVector2 pvecVAntiHorario, TVector2 pvecVHorario)
	{
		pDescQuesito.Lado[0].vecV0 = pvecVAntiHorario;
		pDescQuesito.Lado[0].vecV1 = pvecVHorario;
		pDescQuesito.Lado[0].vecVFar = pDescQuesito.Lado[0].vecV0;
		pDescQuesito.Lado[0].vecVNear = pDescQuesito.Lado[0].vecV1;
		this.PrecalcLadoQuesito(pDescQuesito.Lado[0]);
		pDescQuesito.Lado[1].vecV0 = pvecVC;
		pDescQuesito.Lado[1].vecV1 = pvecVAntiHorario;
		pDescQuesito.Lado[1].vecVFar = pDescQuesito.Lado[1].vecV1;
		pDescQuesito.Lado[1].vecVNear = pDescQuesito.Lado[1].vecV0;
		this.PrecalcLadoQuesito(pDescQuesito.Lado[1]);
		pDescQuesito.Lado[2].vecV0 = pvecVHorario;
		pDescQuesito.Lado[2].vecV1 = pvecVC;
		pDescQuesito.Lado[2].vecVFar = pDescQuesito.Lado[2].vecV0;
		pDescQuesito.Lado[2].vecVNear = pDescQuesito.Lado[2].vecV1;
		this.PrecalcLadoQuesito(pDescQuesito.Lado[2]);
		pDescQuesito.bActivo = true;
	}

	/// <summary>
	/// Builds the view triangle. fDistMax is the range divided by cos(fAmpli), so the far edge's
	/// midpoint lies exactly at the range along the heading: fAmpli 45 degrees and range 1000 give
	/// fDistMax about 1414.2, and 1414.2 times cos 45 degrees is 1000. As fAmpli nears 90 degrees
	/// the division grows without bound. For subtype 1 the apex moves to the obelisk origin and
	/// fDistMax grows by that origin's distance from the observer.
	/// </summary>
	private void CreaQuesitoPadre(TDescQuesito pDescQuesito, CVistaTriangular pVista, TOrigenVista pOrigenVista)
	{
		TAngulo ang = new TAngulo();
		ang.SetSuma(pVista.GetAngCabeza(), pOrigenVista.AngVidente);
		pDescQuesito.fOri = ang.GetRadianes();
		pDescQuesito.vecObs = pOrigenVista.DescPos.Posicion;
		if (m_pVista.GetSubtipoTriangular() == 1U)
		{			
			pDescQuesito.vecTri = m_Obelisco.v3OrigenTriangulo;
		}
		else
		{
			pDescQuesito.vecTri = pOrigenVista.DescPos.Posicion;
		}
		TAngulo angle = m_pVista.GetAmplitud();
		angle.SetShiftR(1);
		pDescQuesito.fAmpli = angle.GetRadianes();
		pDescQuesito.fDistMax = m_pVista.GetRangoHorizontal() / Unity.Mathematics.math.cos(pDescQuesito.fAmpli);
		if (m_pVista.GetSubtipoTriangular() == 1U)
		{
			pDescQuesito.fDistMax += m_Obelisco.fDistOrigenTriangulo;
		}
		float y, x;
		Unity.Mathematics.math.sincos(pDescQuesito.fOri, out y, out x);
		// vecOri is a direction of length fDistMax, not a point: it is not offset by the position,
		// and the wall-occluder code uses it as the view direction.
		pDescQuesito.vecOri.x = x * pDescQuesito.fDistMax;
		pDescQuesito.vecOri.y = y * pDescQuesito.fDistMax;
		TVector2 vecO = default(TVector2);
		TVector2 vec_antiH = default(TVector2);
		TVector2 vec_H = default(TVector2);
		vecO.x = pDescQuesito.vecTri.x;
		vecO.y = pDescQuesito.vecTri.y;
		float sinAntiH, cosAntiH;
		Unity.Mathematics.math.sincos(pDescQuesito.fOri + pDescQuesito.fAmpli, out sinAntiH, out cosAntiH);
		float sinH, cosH;
		Unity.Mathematics.math.sincos(pDescQuesito.fOri - pDescQuesito.fAmpli, out sinH, out cosH);
		vec_antiH.x = pDescQuesito.vecTri.x + cosAntiH * pDescQuesito.fDistMax;
		vec_antiH.y = pDescQuesito.vecTri.y + sinAntiH * pDescQuesito.fDistMax;
		vec_H.x = pDescQuesito.vecTri.x + cosH * pDescQuesito.fDistMax;
		vec_H.y = pDescQuesito.vecTri.y + sinH * pDescQuesito.fDistMax;
		this.CreaQuesito(pDescQuesito, vecO, vec_antiH, vec_H);
	}

	/// <summary>
	/// Builds up to three arcs of uSegmentos straight sides around the triangle apex. Night vision
	/// puts arc 0 at the plain range and arcs 1 and 2 at the spotlight and crouch ranges; otherwise
	/// arc 0 is 0 and arcs 1 and 2 are the range and crouch range. The obelisk distance is added to
	/// every arc except night arc 0.
	/// </summary>
	private void CreaQuesitoLimites(TDescQuesitoLimites pQuesitoLimites, uint uSegmentos, TDescQuesito pDescQuesito, CVistaTriangular pVista)
	{
		pQuesitoLimites.uSegmentos = uSegmentos;
		float distObelisco = 0.0f;
		if (m_pVista.GetSubtipoTriangular() == 1U)
		{
			distObelisco = m_Obelisco.fDistOrigenTriangulo;
		}
		if (pVista.VisionNocturna())
		{
			pQuesitoLimites.fDistLimites[0] = pVista.GetRangoHorizontal();
			pQuesitoLimites.fDistLimites[1] = pVista.GetRangoHorizontalParaFocos() + distObelisco;
			pQuesitoLimites.fDistLimites[2] = pVista.GetRangoHorizontalAgachado() + distObelisco;
		}
		else
		{
			pQuesitoLimites.fDistLimites[0] = 0.0f;
			pQuesitoLimites.fDistLimites[1] = pVista.GetRangoHorizontal() + distObelisco;
			pQuesitoLimites.fDistLimites[2] = pVista.GetRangoHorizontalAgachado() + distObelisco;
		}
		uint numLimites = 3U;
		uint primerLimite = 0U;
		// Day mode starts computing vertices at arc 1, and crouched viewers seen at any range drop
		// arc 2.
		if (!pVista.VisionNocturna())
		{
			primerLimite += 1U;
		}
		if (pVista.VeAgachadosEnTodoRango())
		{
			numLimites -= 1U;
		}
		for (uint i = primerLimite; i != numLimites; i += 1U)
		{
			// Vertices run from fOri+fAmpli down to fOri-fAmpli in equal steps, clockwise, so each
			// side's in side faces the apex. Example: fAmpli 45 degrees and 4 segments give 5
			// vertices at +45, +22.5, 0, -22.5 and -45 degrees around fOri.
			float angArco = pDescQuesito.fOri + pDescQuesito.fAmpli;
			float pasoAng = pDescQuesito.fAmpli * 2f / uSegmentos;
			for (uint j = 0U; j != uSegmentos + 1U; j += 1U)
			{
				float y;
				float x;
				Unity.Mathematics.math.sincos(angArco, out y, out x);
				float vx = pDescQuesito.vecTri.x + x * pQuesitoLimites.fDistLimites[(int)i];
				float vy = pDescQuesito.vecTri.y + y * pQuesitoLimites.fDistLimites[(int)i];
				pQuesitoLimites.avecVerticesTroceoCircular[(int)i][(int)j].x = vx;
				pQuesitoLimites.avecVerticesTroceoCircular[(int)i][(int)j].y = vy;
				angArco -= pasoAng;
			}
		}
		// Sides join consecutive vertices. ClipSector uses each side as a full line, so keeping
		// the in side of all of them keeps the region inside the polygonal arc.
		for (uint i = 0U; i != numLimites; i += 1U)
		{
			for (uint j = 0U; j != uSegmentos; j += 1U)
			{
				TQuesitoLado tQuesitoLado = pQuesitoLimites.aLadosDeTroceoCircular[(int)i][(int)j];
				tQuesitoLado.vecV0 = pQuesitoLimites.avecVerticesTroceoCircular[(int)i][(int)j];
				tQuesitoLado.vecV1 = pQuesitoLimites.avecVerticesTroceoCircular[(int)i][(int)(j + 1U)];
				this.PrecalcLadoQuesito(tQuesitoLado);
			}
		}
	}

	/// <summary>
	/// Sets a side from the x,y of two 3D points, running SAH to SH unless bInvierteVertices swaps
	/// them, which also swaps which side counts as in.
	/// </summary>
	private void CreaLado(TQuesitoLado pLadoQuesito, TVector3 pvecRaySAH, TVector3 pvecRaySH, bool bInvierteVertices = false)
	{
		if (bInvierteVertices)
		{
			pLadoQuesito.vecV0.x = pvecRaySH.x;
			pLadoQuesito.vecV0.y = pvecRaySH.y;
			pLadoQuesito.vecV1.x = pvecRaySAH.x;
			pLadoQuesito.vecV1.y = pvecRaySAH.y;
		}
		else
		{
			pLadoQuesito.vecV0.x = pvecRaySAH.x;
			pLadoQuesito.vecV0.y = pvecRaySAH.y;
			pLadoQuesito.vecV1.x = pvecRaySH.x;
			pLadoQuesito.vecV1.y = pvecRaySH.y;
		}
		this.PrecalcLadoQuesito(pLadoQuesito);
	}

	/// <summary>
	/// Adds the sector as an occluder whose silhouette points are the vertices where its walls
	/// switch between facing and back-facing the observer. The pooled descriptor is inserted
	/// whenever the sector has fewer than 64 vertices; CreaOclusor fills it only when both switches
	/// are found.
	/// </summary>
	private void ApuntaSectorDeOclusion(TVector3 pvecObs, TSector pSector)
	{
		TDescOclusor desc = this.getCached_TDescOclusor();
		TVector2 obs = new TVector2(pvecObs.x, pvecObs.y);
		int numVertices = pSector.GetNumVertices();
		if (numVertices < 64)
		{
			this.GeneraTablaParedBackFacing(obs, pSector, this.m_abBackFacing);
			int index_SH_antiH = this.BuscaEnTablaParedBackFacing(this.m_abBackFacing, numVertices, true);
			int index_SH_H = this.BuscaEnTablaParedBackFacing(this.m_abBackFacing, numVertices, false);
			if (index_SH_antiH != -1 && index_SH_H != -1)
			{
				this.CreaOclusor(desc, obs, pSector.GetPared((uint)index_SH_antiH).pV0.Coords, pSector.GetPared((uint)index_SH_H).pV0.Coords);
			}
			this.m_ListaOclusores.Inserta(desc);
		}
	}

	/// <summary>
	/// Adds a wall as an occluder when the floors on its two sides differ enough in height. Walls
	/// touching an occluder sector are ignored. The origin becomes the sector on the observer's
	/// side: with pSectorReal the given pair is swapped when the wall is back-facing, otherwise the
	/// wall's own two sectors are ordered.
	/// </summary>
	private void ApuntaParedDeOclusion(TVector3 pvecObs, TVector2 pvecVistaDir, TSector pSector, uint uPared, TSector pSectorReal = null)
	{
		TPared pared = pSector.GetPared(uPared);
		if (!pared.pSector.EsOclusor() && !pared.pOtroSector.EsOclusor())
		{
			TSector sectorOrigen = null;
			TSector sectorDestino = null;
			if (pSectorReal != null)
			{
				sectorDestino = pSectorReal;
				sectorOrigen = pared.GetSector();
			}
			this.OrdenaSectoresRespectoObservador(pvecObs, pared, ref sectorOrigen, ref sectorDestino);
			float altura = sectorOrigen.GetAltura(pared.pV0.Coords);
			float altura2 = sectorOrigen.GetAltura(pared.pV1.Coords);
			float altura3 = sectorDestino.GetAltura(pared.pV0.Coords);
			float altura4 = sectorDestino.GetAltura(pared.pV1.Coords);
			float minAlturaO = (altura >= altura2) ? altura2 : altura;
			float maxAlturaO = (altura <= altura2) ? altura2 : altura;
			float minAlturaD = (altura3 >= altura4) ? altura4 : altura3;
			float maxAlturaD = (altura3 <= altura4) ? altura4 : altura3;
			// Height step measured both ways across the wall. Example: origin heights 0 and 10,
			// destination 40 and 60 give desnivel 60 and desnivelInverso 30; either one above 25
			// makes an occluder.
			float desnivel = Math.Abs(maxAlturaD - minAlturaO);
			float desnivelInverso = Math.Abs(minAlturaD - maxAlturaO);
			if (desnivel > 25.0f || desnivelInverso > 25.0f)
			{
				TDescParedOclusora desc = this.getCached_TDescParedOclusora();
				TVector2 vertSH;
				TVector2 vertSAH;
				vertSH = default(TVector2);
				vertSAH = default(TVector2);
				TVector2 vecObs = new TVector2(pvecObs.x, pvecObs.y);
				this.OrdenaVertices(vecObs, pared.pV0.Coords, pared.pV1.Coords, out vertSH, out vertSAH);
				float altura5 = sectorOrigen.GetAltura(vertSAH);
				float altura6 = sectorOrigen.GetAltura(vertSH);
				float altura7 = sectorDestino.GetAltura(vertSAH);
				float altura8 = sectorDestino.GetAltura(vertSH);
				// The top of the wall at each end is the higher of the two floors there.
				float alturaSH = (altura8 <= altura6) ? altura6 : altura8;
				float alturaSAH = (altura7 <= altura5) ? altura5 : altura7;
				desc.vecParedVertSAH = new TVector3(vertSAH.x, vertSAH.y, alturaSAH);
				desc.vecParedVertSH = new TVector3(vertSH.x, vertSH.y, alturaSH);
				desc.pSectorOrigen = sectorOrigen;
				desc.pSectorDestino = sectorDestino;
				desc.pParedOclusora = pared;
				desc.vecOrigen = pvecObs;
				// Rays are taken before the 50-unit drop. Observer and both wall tops drop by the
				// same amount, so the rays also join the lowered points, and the cutting plane
				// passes through the lowered observer and lowered wall tops.
				GlobalMembers.SubVector(ref desc.vecRayoOrigenVertSAH, desc.vecParedVertSAH, pvecObs);
				GlobalMembers.SubVector(ref desc.vecRayoOrigenVertSH, desc.vecParedVertSH, pvecObs);
				desc.vecOrigen.z = desc.vecOrigen.z - 50f;
				desc.vecParedVertSH.z = desc.vecParedVertSH.z - 50f;
				desc.vecParedVertSAH.z = desc.vecParedVertSAH.z - 50f;
				// Inserted only if at least one side edge could be built.
				if (this.CreaGeometriaDeOclusorPared(desc, pvecVistaDir))
				{
					this.m_ListaPared.Inserta(desc);
				}
			}
		}
	}

	/// <summary>
	/// Collects sectors to draw and occluders, starting from the observer's sector: first every
	/// sector stacked over the observer's x,y, then overlapping sectors touching the view triangle,
	/// then a flood outwards through walls. Extra-visit marks stop a sector from being added twice,
	/// and each sector's visibility is stored on it with SetVisible. An occluder start sector
	/// leaves the lists empty.
	/// </summary>
	private void ProcesaQuesito(TSector pStartSector, TDescQuesito pDescQuesitoPadre)
	{
		// Emptying the lists also rewinds the pools, so everything from the previous build is
		// reused from here on.
		this.VaciaListas();
		if (!pStartSector.EsOclusor())
		{
			pStartSector.GetMapa().ResetVisitaSectoresExtra();
			pStartSector.SetVisible(true);
			// Starts the ray at z 100000000 and, after each hit, restarts 1 below that sector's
			// floor at the observer's x,y, so FindSector3D returns the next sector down; the loop
			// stops when none is found or the same one comes back.
			TVector3 ray = new TVector3(pDescQuesitoPadre.vecObs.x, pDescQuesitoPadre.vecObs.y, 100000000f);
			TVector2 origen = new TVector2(ray.x, ray.y);
			TSector sectorActual = pStartSector.GetMapa().FindSector3D(ray);
			TSector sectorAnterior = null;
			while (sectorActual != null && sectorAnterior != sectorActual)
			{
				bool noPintar = false;
				// noPintar is set inside the call's argument, and that same value then decides the
				// sector's visible flag.
				this.ApuntaASectoresSeleccionados(sectorActual, noPintar = !this.SectorVisible(pStartSector, sectorActual, pDescQuesitoPadre.vecObs));
				sectorActual.SetVisitadoExtra();
				sectorActual.SetVisible(!noPintar);
				ray.z = sectorActual.GetAltura(origen) - 1f;
				sectorAnterior = sectorActual;
				sectorActual = sectorAnterior.GetMapa().FindSector3D(ray);
			}
			for (uint i = 0U; i < pStartSector.GetMapa().GetNumSuperpuestos(); i += 1U)
			{
				TSector superpuesto = pStartSector.GetMapa().GetSectorSuperpuesto(i);
				if (!superpuesto.EstaVisitadoExtra() && this.TestSectorEnQuesito(superpuesto, pDescQuesitoPadre))
				{
					bool noPintar = false;
					this.ApuntaASectoresSeleccionados(superpuesto, noPintar = !this.SectorVisible(pStartSector, superpuesto, pDescQuesitoPadre.vecObs));
					superpuesto.SetVisitadoExtra();
					superpuesto.SetVisible(!noPintar);
				}
			}
			// The count is re-read on every pass, so sectors appended while walking walls are
			// processed too, giving a breadth-first flood.
			for (int j = 0; j != this.m_ListaSectores.Cuenta(); j++)
			{
				TSector pSector = this.m_ListaSectores.GetpElem(j).pSector;
				bool visible = false;
				if (pSector.EstaVisitadoExtra())
				{
					visible = pSector.GetVisible();
				}
				else
				{
					visible = this.SectorVisible(pStartSector, pSector, pDescQuesitoPadre.vecObs);
				}
				for (uint i = 0U; i < pSector.GetNumParedes(); i += 1U)
				{
					TPared pared = pSector.GetPared(i);
					TSector pOtroSector = pared.pOtroSector;
					// Walls wholly outside one side of the view triangle are skipped, along with
					// whatever lies behind them.
					if (!this.DescartaSegmentoConQuesito(pDescQuesitoPadre, pared.pV0.Coords, pared.pV1.Coords))
					{
						// Outer walls, with no neighbour, of visible sectors with flag 8 or
						// 1048576 are sampled for sectors lying against them.
						if ((visible) && (pOtroSector == null))
						{
							if ((pSector.GetFlags() & 8U) != 0U || (pSector.GetFlags() & 1048576U) != 0U)
							{
								this.ApuntaPegadosAParedASectoresSeleccionados(pDescQuesitoPadre.vecObs, pSector, (int)i, pStartSector, pDescQuesitoPadre);
							}
						}
						if (pOtroSector != null)
						{
							// A neighbour with flag 2 is never drawn; the first time it is reached
							// it becomes a sector occluder.
							if ((pOtroSector.GetFlags() & 2U) != 0U)
							{
								if (!pOtroSector.EstaVisitadoExtra())
								{
									pOtroSector.SetVisitadoExtra();
									pOtroSector.SetVisible(this.SectorVisible(pStartSector, pOtroSector, pDescQuesitoPadre.vecObs));
									this.ApuntaSectorDeOclusion(pDescQuesitoPadre.vecObs, pOtroSector);
								}
							}
							else
							{
								if (!pOtroSector.EstaVisitadoExtra())
								{
									pOtroSector.SetVisitadoExtra();
									bool pbNoPintar = false;
									this.ApuntaASectoresSeleccionados(pOtroSector, pbNoPintar = !this.SectorVisible(pStartSector, pOtroSector, pDescQuesitoPadre.vecObs));
									pOtroSector.SetVisible(!pbNoPintar);
								}
								// A wall whose twin spans the same heights, within 25 at each end
								// compared crosswise, casts no wall occluder.
								bool juntaGemela = false;
								if (pared.GetGemela() != null && Math.Abs(pared.GetZInicial() - pared.GetGemela().GetZFinal()) <= 25.0 && Math.Abs(pared.GetZFinal() - pared.GetGemela().GetZInicial()) <= 25.0)
								{
									juntaGemela = true;
								}
								// Otherwise a visible sector's front-facing wall becomes a wall
								// occluder; a wall whose twin does not point back to it is added
								// even when back-facing.
								if (!juntaGemela & visible && !this.CheckBackFacing(pDescQuesitoPadre.vecObs, pared.pV0.Coords, pared.pV1.Coords))
								{
									this.ApuntaParedDeOclusion(pDescQuesitoPadre.vecObs, pDescQuesitoPadre.vecOri, pSector, i, null);
								}
								else if (!juntaGemela & visible && pared.GetGemela() != null && pared.GetGemela().GetGemela() != pared)
								{
									this.ApuntaParedDeOclusion(pDescQuesitoPadre.vecObs, pDescQuesitoPadre.vecOri, pSector, i, null);
								}
							}
						}
						else if (pared.EsParedSolida() && !pSector.EstaCubierto() && this.CheckBackFacing(pDescQuesitoPadre.vecObs, pared.pV0.Coords, pared.pV1.Coords))
						{
							// A solid, back-facing outer wall of an uncovered sector makes a
							// triangle occluder from the observer through this wall's V0 and the
							// next wall's V0, wrapping to wall 0 after the last.
							TDescOclusor desc = this.getCached_TDescOclusor();
							TVector2 obs = new TVector2(pDescQuesitoPadre.vecObs.x, pDescQuesitoPadre.vecObs.y);
							this.CreaOclusor(desc, obs, pSector.GetPared(i).pV0.Coords, pSector.GetPared((i + 1U) % pSector.GetNumParedes()).pV0.Coords);
							this.m_ListaOclusores.Inserta(desc);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks along an outer wall, 0.1 units out along the normal (y, -x) of the wall vector, to
	/// find sectors lying against it. Each newly met sector is added to the selection. When the
	/// wall faces the observer and the observer is at or above the sample height, a height occluder
	/// is added between this sector and the one met.
	/// </summary>
	private void ApuntaPegadosAParedASectoresSeleccionados(TVector3 vOri, TSector pSector, int iPared, TSector pStartSector, TDescQuesito pDescQuesito)
	{
		TPared tpared = pSector.GetPared((uint)iPared);
		TVector3 recorrido = default(TVector3);
		TVector3 desplazamiento = default(TVector3);
		TVector3 muestra = default(TVector3);
		TVector2 normalPared = new TVector2(tpared.VecPared.y, -tpared.VecPared.x);
		GlobalMembers.NormalizeVector(ref normalPared);
		TVector3 inicio = new TVector3(tpared.pV0.Coords.x + normalPared.x * 0.1f, tpared.pV0.Coords.y + normalPared.y * 0.1f, pSector.GetAltura(tpared.pV0.Coords.x, tpared.pV0.Coords.y));
		TVector3 fin = new TVector3(tpared.pV1.Coords.x + normalPared.x * 0.1f, tpared.pV1.Coords.y + normalPared.y * 0.1f, pSector.GetAltura(tpared.pV1.Coords.x, tpared.pV1.Coords.y));
		GlobalMembers.SubVector(ref recorrido, fin, inicio);
		TSector sectorAnterior = null;
		bool primero = true;
		TSector sectorActual = null;
		// After the first hit the walk jumps to where the line leaves the current sector: into the
		// exit wall's twin sector if there is one, otherwise by probing 0.01 past the exit. The
		// loop's own 0.01 step is added on top, and the walk ends once lambda passes 1.
		for (float lambda = 0f; lambda <= 1f; lambda += 0.01f)
		{
			GlobalMembers.ScaleVector(ref desplazamiento, recorrido, lambda);
			GlobalMembers.AddVector(ref muestra, inicio, desplazamiento);
			if (primero || sectorActual == null)
			{
				sectorActual = pSector.GetMapa().FindSector3D(muestra);
				primero = false;
			}
			else
			{
				TPared paredSalida = null;
				lambda = sectorActual.GetMapa().GetLambdaSalidaSector(sectorActual, inicio, new TVector2(recorrido.x, recorrido.y), ref paredSalida);
				if (paredSalida != null && paredSalida.GetGemela() != null)
				{
					sectorActual = paredSalida.GetGemela().pSector;
				}
				else
				{
					lambda += 0.01f;
					GlobalMembers.ScaleVector(ref desplazamiento, recorrido, lambda);
					GlobalMembers.AddVector(ref muestra, inicio, desplazamiento);
					sectorActual = pSector.GetMapa().FindSector3D(muestra);
				}
			}
			if (sectorActual != null && sectorAnterior != sectorActual)
			{
				bool noPintar = true;
				if (!sectorActual.EstaVisitadoExtra())
				{
					this.ApuntaASectoresSeleccionados(sectorActual, noPintar = !this.SectorVisible(pStartSector, sectorActual, pDescQuesito.vecObs));
					sectorActual.SetVisitadoExtra();
					sectorActual.SetVisible(!noPintar);
				}
				if (sectorAnterior != sectorActual && !this.CheckBackFacing(pDescQuesito.vecObs, tpared.pV0.Coords, tpared.pV1.Coords) && vOri.z >= muestra.z)
				{
					this.ApuntaAlturaDeOclusion(pDescQuesito.vecObs, pDescQuesito.vecOri, pSector, sectorActual, tpared);
				}
				sectorAnterior = sectorActual;
			}
		}
	}

	/// <summary>
	/// Adds a pooled selection entry for a sector; null is ignored. A true bNoPintar from the
	/// caller forces the entry not to be drawn, otherwise sector flag 16 decides. Entries not drawn
	/// still drive the wall flood in ProcesaQuesito.
	/// </summary>
	private void ApuntaASectoresSeleccionados(TSector pSector, bool bNoPintar = false)
	{
		if (pSector != null)
		{
			var aux = this.getCached_TSectorProc();
			if (!bNoPintar)
			{
				int bNoPintar2;
				if ((pSector.GetFlags() & 16U) == 0U)
				{
					bNoPintar2 = 0;
				}
				else
				{
					bNoPintar2 = 1;
				}
				aux.bNoPintar = (bNoPintar2 != 0);
			}
			else
			{
				aux.bNoPintar = true;
			}
			aux.pSector = pSector;
			this.m_ListaSectores.Inserta(aux);
		}
	}

	/// <summary>
	/// Turns each drawable selected sector into a polygon labelled 2 and clips it to the view
	/// triangle in place. Source and destination can be the same object because the triangle clip
	/// goes through two scratch polygons and writes the destination only in its last pass. Always
	/// returns 0.
	/// </summary>
	private int SectoresSeleccionadosACachosClipeados(TDescQuesito pDescQuesito)
	{
		for (int i = 0; i < this.m_ListaSectores.Cuenta(); i++)
		{
			TSectorProc tsectorProc = this.m_ListaSectores.GetpElem(i);
			if (!tsectorProc.bNoPintar)
			{
				bool totIn = false;
				bool totOut = false;
				TQuesito tQuesito = this.getCached_TQuesito();
				this.SectorToQuesito(tQuesito, tsectorProc.pSector);
				this.ClipSector(tQuesito, tQuesito, pDescQuesito, ref totIn, ref totOut);
				if (!totOut)
				{
					this.InsertaComoCachoNoCopy(tQuesito);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Bands polygons by distance using each side of arc iLimite in turn. Only polygons labelled
	/// iProfCortables or iProf are touched: wholly inside a side sets iProf, wholly outside empties
	/// the polygon or, with iProfResto, only relabels it, and a split keeps the inside part in
	/// place as iProf and appends the outside part as iProfResto. Two or fewer segments do nothing.
	/// </summary>
	private void ClipCircularDeCachos(TDescQuesitoLimites pDescQuesitoLimites, int iLimite, int iProfCortables, int iProf, int iProfResto = -1)
	{
		uint uSegmentos = pDescQuesitoLimites.uSegmentos;
		if (uSegmentos > 2U)
		{
			for (uint k = 0U; k != uSegmentos; k += 1U)
			{
				int i = 0;
				// The count is fixed per side, so parts appended on this side are first tested on
				// the next side, and then only if iProfResto is one of the two labels being cut.
				int numCachos = this.m_ListaCachos.Cuenta();
				while (i != numCachos)
				{
					TQuesito pElem = this.m_ListaCachos.GetpElem(i);
					if (pElem.uProf == iProfCortables || pElem.uProf == iProf)
					{
						TQuesito tQuesito = this.getCached_TQuesito();
						bool totIn = false;
						bool totOut = false;
						this.ClipSector(this.QuesitoTmp_ClipCircularDeCachos, pElem, pDescQuesitoLimites.aLadosDeTroceoCircular[iLimite][(int)k], out totIn, out totOut, false);
						if (totOut)
						{
							if (iProfResto != -1)
							{
								pElem.uProf = (uint)iProfResto;
							}
							else
							{
								this.CreaSectorNulo(pElem, pElem);
							}
						}
						else if (totIn)
						{
							pElem.uProf = (uint)iProf;
						}
						else
						{
							if (iProfResto != -1)
							{
								this.ClipSector(tQuesito, pElem, pDescQuesitoLimites.aLadosDeTroceoCircular[iLimite][(int)k], out totIn, out totOut, true);
								tQuesito.uProf = (uint)iProfResto;
								this.InsertaComoCacho(tQuesito);
							}
							// Fetched again from the set before the inside part overwrites element
							// i in place.
							pElem = this.m_ListaCachos.GetpElem(i);
							this.QuesitoTmp_ClipCircularDeCachos.uProf = (uint)iProf;
							this.CopyQuesito(pElem, this.QuesitoTmp_ClipCircularDeCachos);
						}
					}
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Applies every sector occluder to every polygon. The count is re-read per occluder, so pieces
	/// appended by ApuntaNuevosQuesitos meet the later occluders but not the one that made them.
	/// </summary>
	private void ClipOclusorDeCachos()
	{
		int 	numOclusores = this.m_ListaOclusores.Cuenta();
		for (int i = 0; i < numOclusores; i++)
		{
			TDescOclusor pElem = this.m_ListaOclusores.GetpElem(i);
			int j = 0;
			int numCachos = this.m_ListaCachos.Cuenta();
			while (j < numCachos)
			{
				TQuesito pElem2 = this.m_ListaCachos.GetpElem(j);
				bool pbTotIn = false;
				bool pbTotOut = false;
				this.ClipSector(this.aWorkingQuesito_ClipOclusorDeCachos, this.m_aQuesitoUsado, pElem2, pElem, out pbTotIn, out pbTotOut);
				if (!pbTotIn)
				{
					this.ApuntaNuevosQuesitos(this.aWorkingQuesito_ClipOclusorDeCachos, this.m_aQuesitoUsado, 4, pElem2);
				}
				j++;
			}
		}
	}

	/// <summary>
	/// Same loop for wall occluders, skipping polygons with fewer than 3 vertices and those of the
	/// wall's origin sector. For a polygon of the wall's destination sector, piece 0, the part on
	/// the observer's side of the wall line, is dropped before the pieces are applied.
	/// </summary>
	private void ClipOclusorParedesDeCachos(TVector2 pvecOri)
	{
		int numParedes = this.m_ListaPared.Cuenta();
		for (int i = 0; i < numParedes; i++)
		{
			TDescParedOclusora pElem = this.m_ListaPared.GetpElem(i);
			int j = 0;
			int numCachos = this.m_ListaCachos.Cuenta();
			while (j < numCachos)
			{
				TQuesito pElem2 = this.m_ListaCachos.GetpElem(j);
				bool pbTotIn = false;
				bool pbTotOut = false;
				if (pElem2.iVertex > 2 && this.CheckAfectaOclusor(pElem2, pElem))
				{
					this.ClipSector(this.aWorkingQuesito_ClipOclusorParedesDeCachos, this.m_aQuesitoUsado_ClipOclusorParedesDeCachos, pElem2, pElem.DescOclusorParedGeo, out pbTotIn, out pbTotOut);
					if (!pbTotIn)
					{
						if (pElem2.pSector.GetIdentificador() == pElem.pSectorDestino.GetIdentificador())
						{
							this.m_aQuesitoUsado_ClipOclusorParedesDeCachos[0] = false;
						}
						this.ApuntaNuevosQuesitos(this.aWorkingQuesito_ClipOclusorParedesDeCachos, this.m_aQuesitoUsado_ClipOclusorParedesDeCachos, 4, pElem2);
					}
					else if (pbTotOut)
					{
						pElem2.iVertex = 0;
						this.m_aQuesitoUsado_ClipOclusorParedesDeCachos[0] = false;
					}
				}
				j++;
			}
		}
	}

	/// <summary>
	/// Shortens segment A-B against triangle sides 0, 1 and 2 in turn and returns a mask of the
	/// sides that cut it: 4 for side 0, 1 for side 1, 2 for side 2. A segment wholly out of one
	/// side is left as is. With bSemiRecta, sides 1 and 2 report a cut only when the crossing is
	/// not behind the side's V0, though the endpoint is still moved.
	/// </summary>
	private uint ClipeaSegmentoContraQuesito(TDescQuesito pDescQuesito, ref TVector2 pvecVertexA, ref TVector2 pvecVertexB, bool bSemiRecta = false)
	{
		int mascara = 0;
		bool cortado = this.ClipeaSegmentoConQuesitoLado(pDescQuesito.Lado[0], ref pvecVertexA, ref pvecVertexB, false);
		int mascaraLado0 = mascara | (cortado ? 4 : 0);
		cortado = this.ClipeaSegmentoConQuesitoLado(pDescQuesito.Lado[1], ref pvecVertexA, ref pvecVertexB, bSemiRecta);
		int mascaraLados01 = mascaraLado0 | (cortado ? 1 : 0);
		cortado = this.ClipeaSegmentoConQuesitoLado(pDescQuesito.Lado[2], ref pvecVertexA, ref pvecVertexB, bSemiRecta);
		return (uint)(mascaraLados01 | (cortado ? 2 : 0));
	}

	/// <summary>
	/// The crossing is clamped to the side's own segment by LineIntersection, so a crossing beyond
	/// the side's ends lands on the nearer end. The endpoint on the out side is the one replaced.
	/// </summary>
	private bool ClipeaSegmentoConQuesitoLado(TQuesitoLado pLadoQuesito, ref TVector2 pvecVertexA, ref TVector2 pvecVertexB, bool bSemiRecta = false)
	{
		bool aOut = false;
		bool bOut = false;
		this.DescartaSegmentoConQuesitoLado(pLadoQuesito, pvecVertexA, pvecVertexB, out aOut, out bOut);
		bool cortado = aOut != bOut;
		if (cortado)
		{
			TVector2 direccion = default(TVector2);
			GlobalMembers.SubVector(ref direccion, pvecVertexA, pvecVertexB);
			TVector2 vecRes = default(TVector2);
			CQuesitosVista.LineIntersection(pvecVertexA, direccion, pLadoQuesito.vecV0, pLadoQuesito.vecDirOrientada, out vecRes);
			if (bSemiRecta)
			{
				cortado &= !this.CheckBackSide(pLadoQuesito.vecV0, pLadoQuesito.vecDirOrientada, vecRes);
			}
			if (aOut)
			{
				pvecVertexA = vecRes;
			}
			else
			{
				pvecVertexB = vecRes;
			}
		}
		return cortado;
	}

	/// <summary>
	/// True when both end points are out of the same side. A segment can miss the triangle without
	/// being discarded, for example when it passes outside a corner with its ends out of different
	/// sides, so false only means it may touch the triangle.
	/// </summary>
	private bool DescartaSegmentoConQuesito(TDescQuesito pDescQuesito, TVector2 pvecVertexA, TVector2 pvecVertexB)
	{
		bool descartado = false;
		bool aOut = false;
		bool bOut = false;
		if (!descartado)
		{
			descartado = this.DescartaSegmentoConQuesitoLado(pDescQuesito.Lado[1], pvecVertexA, pvecVertexB, out aOut, out bOut);
		}
		if (!descartado)
		{
			descartado = this.DescartaSegmentoConQuesitoLado(pDescQuesito.Lado[2], pvecVertexA, pvecVertexB, out aOut, out bOut);
		}
		if (!descartado)
		{
			descartado = this.DescartaSegmentoConQuesitoLado(pDescQuesito.Lado[0], pvecVertexA, pvecVertexB, out aOut, out bOut);
		}
		return descartado;
	}

	/// <summary>
	/// A point is out when the dot product of the left normal with P-V0 is positive; points exactly
	/// on the line count as in.
	/// </summary>
	private bool DescartaSegmentoConQuesitoLado(TQuesitoLado pLadoQuesito, TVector2 pvecVertexA, TVector2 pvecVertexB, out bool pbAOut, out bool pbBOut)
	{
		float dist = pLadoQuesito.vecNormOrientada.x * (pvecVertexA.x - pLadoQuesito.vecV0.x) + pLadoQuesito.vecNormOrientada.y * (pvecVertexA.y - pLadoQuesito.vecV0.y);
		pbAOut = ((dist > 0.0 ? 1 : 0) != 0);
		dist = pLadoQuesito.vecNormOrientada.x * (pvecVertexB.x - pLadoQuesito.vecV0.x) + pLadoQuesito.vecNormOrientada.y * (pvecVertexB.y - pLadoQuesito.vecV0.y);
		pbBOut = ((dist > 0.0 ? 1 : 0) != 0);
		return pbAOut && pbBOut;
	}

	/// <summary>
	/// One vertex per wall, its V0 at the sector's height there. Label 2 is the starting value that
	/// the distance banding later rewrites.
	/// </summary>
	private void SectorToQuesito(TQuesito pQuesitoDst, TSector pSector)
	{
		pQuesitoDst.uProf = 2U;
		pQuesitoDst.pSector = pSector;
		pQuesitoDst.iVertex = pSector.GetNumParedes();
		for (uint i = 0U; i < pSector.GetNumParedes(); i += 1U)
		{
			TVector2 coords = pSector.GetPared(i).pV0.Coords;
			pQuesitoDst.aVertices[(int)i].x = coords.x;
			pQuesitoDst.aVertices[(int)i].y = coords.y;
			pQuesitoDst.aVertices[(int)i].z = pSector.GetAltura(coords.x, coords.y);
		}
	}

	/// <summary>
	/// Copies into a fresh pooled polygon, so the caller's scratch polygon can be reused; the
	/// NoCopy variant below lists the object itself, which must then not be reused as scratch.
	/// </summary>
	private TQuesito InsertaComoCacho(TQuesito pQuesito)
	{
		TQuesito tQuesito = this.getCached_TQuesito();
		tQuesito.CopyFrom(pQuesito);
		this.m_ListaCachos.Inserta(tQuesito);
		return this.m_ListaCachos.GetpLastElem();
	}

	private TQuesito InsertaComoCachoNoCopy(TQuesito pQuesito)
	{
		this.m_ListaCachos.Inserta(pQuesito);
		return this.m_ListaCachos.GetpLastElem();
	}

	private bool CheckBackFacing(TVector3 pvecC, TVector2 pvecA, TVector2 pvecB)
	{
		TVector2 pvecC2 = new TVector2(pvecC.x, pvecC.y);
		return this.CheckBackFacing(pvecC2, pvecA, pvecB);
	}

	/// <summary>
	/// Returns whether cross(B-A, A-C) is positive. Example: C (0,0), A (1,-1), B (1,1) give B-A
	/// (0,2) and A-C (1,-1), cross -2, so a wall running anticlockwise around the observer faces
	/// it.
	/// </summary>
	private bool CheckBackFacing(TVector2 pvecC, TVector2 pvecA, TVector2 pvecB)
	{
		float cruz = -(pvecB.y - pvecA.y) * (pvecA.x - pvecC.x) + (pvecB.x - pvecA.x) * (pvecA.y - pvecC.y);
		return cruz > 0.0;
	}

	private bool CheckBackSide(TVector3 pvecC, TVector2 pvecDir, TVector3 pVertex)
	{
		TVector2 pvecC2;
		TVector2 pVertex2;
		pvecC2 = default(TVector2);
		pVertex2 = default(TVector2);
		pvecC2.x = pvecC.x;
		pvecC2.y = pvecC.y;
		pVertex2.x = pVertex.x;
		pVertex2.y = pVertex.y;
		return this.CheckBackSide(pvecC2, pvecDir, pVertex2);
	}

	/// <summary>
	/// True when the vertex is behind C along pvecDir; only the sign of the projection matters, so
	/// pvecDir need not be unit length.
	/// </summary>
	private bool CheckBackSide(TVector2 pvecC, TVector2 pvecDir, TVector2 pVertex)
	{
		float proyeccion = (pVertex.x - pvecC.x) * pvecDir.x + (pVertex.y - pvecC.y) * pvecDir.y;
		return proyeccion < 0.0;
	}

	/// <summary>
	/// Counts edges, the closing edge included, whose x or y change exceeds 1.5, and calls the
	/// polygon negligible below 3. A polygon with no vertices counts 0. Example: triangle (0,0),
	/// (10,0), (0,1) has edges (10,0), (-10,1) and (0,-1); only two are long, so it is negligible.
	/// </summary>
	private bool CheckPoligonoDespreciable(TQuesito pQuesito)
	{
		int aristasLargas = 0;
		TVector3 vertice;
		TVector3 verticeAnterior;
		TVector3 ultimoVertice;
		if (pQuesito.iVertex <= 0)
		{
			vertice = default(TVector3);
			ultimoVertice = vertice;
		}
		else
		{
			ultimoVertice = pQuesito.aVertices[pQuesito.iVertex - 1];
		}
		verticeAnterior = ultimoVertice;
		for (int i = 0; i != pQuesito.iVertex; i++)
		{
			vertice = pQuesito.aVertices[i];
			if (Math.Abs(vertice.x - verticeAnterior.x) > 1.5 || Math.Abs(vertice.y - verticeAnterior.y) > 1.5)
			{
				aristasLargas++;
			}
			verticeAnterior = vertice;
		}
		return aristasLargas < 3;
	}

	/// <summary>
	/// Returns the two points so that SH to SAH is not back-facing from C, swapping them when A to
	/// B is back-facing. The occluder builders depend on this order for the orientation of their
	/// sides.
	/// </summary>
	private void OrdenaVertices(TVector2 pvecC, TVector2 pvecA, TVector2 pvecB, out TVector2 pvecSH, out TVector2 pvecSAH)
	{
		if(!this.CheckBackFacing(pvecC, pvecA, pvecB))
		{
			pvecSH = pvecA;
			pvecSAH = pvecB;
		}
		else
		{
			pvecSH = pvecB;
			pvecSAH = pvecA;
		}
	}

	private void OrdenaVertices(TVector3 pvecC, TVector2 pvecA, TVector2 pvecB, out TVector2 pvecSH, out TVector2 pvecSAH)
	{
		TVector2 pvecC2 = new TVector2(pvecC.x, pvecC.y);
		this.OrdenaVertices(pvecC2, pvecA, pvecB, out pvecSH, out pvecSAH);
	}

	/// <summary>
	/// Copies only the first iVertex vertices; later slots of the destination keep their old
	/// contents.
	/// </summary>
	private void CopyQuesito(TQuesito pQuesitoDst, TQuesito pQuesito)
	{
		pQuesitoDst.pSector = pQuesito.pSector;
		pQuesitoDst.uProf = pQuesito.uProf;
		pQuesitoDst.iVertex = pQuesito.iVertex;
		for (int i = 0; i != pQuesito.iVertex; i++)
		{
			pQuesitoDst.aVertices[i] = pQuesito.aVertices[i];
		}
	}

	/// <summary>
	/// Keeps the in vertices of a convex polygon plus the two points where its boundary crosses the
	/// plane, reporting those points in pvecClipA and pvecClipB. It assumes the in vertices form
	/// one run. The walk needs at least one in and one out vertex, which the bTotIn and bTotOut
	/// branches ensure before it starts; otherwise RecorreSectorBuscando would never stop.
	/// </summary>
	private void ClipSectorConTabla(TQuesito pQuesitoDst, TQuesito pQuesito, bool[] pbInOutTable, TQuesitoPlanoCorte pQuesitoPlano, ref TVector3 pvecClipA, ref TVector3 pvecClipB, bool bTotIn, bool bTotOut)
	{
		bool vaciar = false;
		if (pQuesito.iVertex < 3)
		{
			vaciar = true;
		}
		else if (!bTotOut)
		{
			if (bTotIn)
			{
				vaciar = false;
				this.CopyQuesito(pQuesitoDst, pQuesito);
			}
			else
			{
				vaciar = false;
				// Example with in flags T,F,F,T for vertices 0 to 3: find out at 1, find in at 3,
				// copy 3 and 0 until out at 1, add the crossing on edge 0-1, find in at 3 again
				// and add the crossing on edge 2-3, giving v3, v0, X01, X23.
				int iPrevVertex = pQuesito.iVertex - 1;
				int iCurVertex = 0;
				pQuesitoDst.iVertex = 0;
				pQuesitoDst.uProf = pQuesito.uProf;
				pQuesitoDst.pSector = pQuesito.pSector;
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, false, false);
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, true, false);
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, false, true);
				// For an edge nearly parallel to the plane no point is added, and pvecClipA then
				// takes the last vertex already in the destination.
				this.GeneraVerticeDeInterseccion(pQuesitoDst, pQuesito, iCurVertex, iPrevVertex, pQuesitoPlano);
				pvecClipA = pQuesitoDst.aVertices[pQuesitoDst.iVertex - 1];
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, true, false);
				this.GeneraVerticeDeInterseccion(pQuesitoDst, pQuesito, iCurVertex, iPrevVertex, pQuesitoPlano);
				pvecClipB = pQuesitoDst.aVertices[pQuesitoDst.iVertex - 1];
			}
		}
		else
		{
			vaciar = true;
		}
		if (vaciar)
		{
			this.CreaSectorNulo(pQuesitoDst, pQuesito);
		}
	}

	/// <summary>
	/// Same walk against a side line, where a crossing point is always added.
	/// </summary>
	private void ClipSectorConTabla(TQuesito pQuesitoDst, TQuesito pQuesito, bool[] pbInOutTable, TQuesitoLado pLadoQuesito, bool bTotIn, bool bTotOut)
	{
		bool vaciar = false;
		if (pQuesito.iVertex < 3)
		{
			vaciar = true;
		}
		else if (!bTotOut)
		{
			if (bTotIn)
			{
				vaciar = false;
				this.CopyQuesito(pQuesitoDst, pQuesito);
			}
			else
			{
				vaciar = false;
				int iPrevVertex = pQuesito.iVertex - 1;
				int iCurVertex = 0;
				pQuesitoDst.iVertex = 0;
				pQuesitoDst.uProf = pQuesito.uProf;
				pQuesitoDst.pSector = pQuesito.pSector;
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, false, false);
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, true, false);
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, false, true);
				this.GeneraVerticeDeInterseccion(pQuesitoDst, pQuesito, iCurVertex, iPrevVertex, pLadoQuesito);
				this.RecorreSectorBuscando(pQuesitoDst, pQuesito, pbInOutTable, ref iCurVertex, ref iPrevVertex, true, false);
				this.GeneraVerticeDeInterseccion(pQuesitoDst, pQuesito, iCurVertex, iPrevVertex, pLadoQuesito);
			}
		}
		else
		{
			vaciar = true;
		}
		if (vaciar)
		{
			this.CreaSectorNulo(pQuesitoDst, pQuesito);
		}
	}

	/// <summary>
	/// Clips to a triangle by its sides 1, 2 and 0 in turn through two scratch polygons. The flags
	/// are ANDed into the caller's values, so they come out true only if the caller passed true and
	/// every pass reported it.
	/// </summary>
	private void ClipSector(TQuesito pQuesitoDst, TQuesito pQuesito, TDescQuesito pDescQuesito, ref bool pbTotIn, ref bool pbTotOut)
	{
		bool totIn = true;
		bool totOut = true;
		this.ClipSector(this.QuesitoTmp_ClipSectorB, pQuesito, pDescQuesito.Lado[1], out totIn, out totOut, false);
		pbTotIn = (pbTotIn && totIn);
		pbTotOut = (pbTotOut && totOut);
		this.ClipSector(this.QuesitoTmp2_ClipSectorB, this.QuesitoTmp_ClipSectorB, pDescQuesito.Lado[2], out totIn, out totOut, false);
		pbTotIn = (pbTotIn && totIn);
		pbTotOut = (pbTotOut && totOut);
		this.ClipSector(pQuesitoDst, this.QuesitoTmp2_ClipSectorB, pDescQuesito.Lado[0], out totIn, out totOut, false);
		pbTotIn = (pbTotIn && totIn);
		pbTotOut = (pbTotOut && totOut);
	}

	/// <summary>
	/// Splits a polygon against a sector occluder into up to four pieces, abUsed marking the filled
	/// slots: 0 is the part on the observer's side of the near edge, 1 the part beyond the far edge
	/// when that edge is used, and 3 and 2 the parts of the far remainder outside the observer-SH
	/// and SAH-observer edges. The shadowed part gets no piece. A true pbTotIn tells the caller to
	/// keep the polygon whole.
	/// </summary>
	private void ClipSector(TQuesito[] aQuesitoDst, bool[] abUsed, TQuesito pQuesito, TDescOclusor pDescOclusor, out bool pbTotIn, out bool pbTotOut)
	{
		bool totIn = true;
		bool totOut = true;
		pbTotIn = (pbTotOut = false);
		abUsed[1] = abUsed[0] = abUsed[3] = abUsed[2] = false;
		this.GeneraListaInOut(pQuesito, pDescOclusor.Lado[0], out totIn, out totOut, this.abIn_ClipSector, false);
		// The near edge's out side holds the observer, so every vertex out means the polygon lies
		// wholly in front and is untouched.
		pbTotIn = totOut;
		if (!pbTotIn)
		{
			this.ClipSectorConTabla(this.TmpQuesitoA_ClipSector, pQuesito, this.abIn_ClipSector, pDescOclusor.Lado[0], totIn, totOut);
			TQuesito tsrc = this.TmpQuesitoA_ClipSector;
			if (!pDescOclusor.bIgnoraLadoLejano)
			{
				this.GeneraListaInOut(this.TmpQuesitoA_ClipSector, pDescOclusor.Lado[1], out totIn, out totOut, this.abIn_ClipSector, false);
				pbTotIn = totOut;
				if (!pbTotIn)
				{
					this.ClipSectorConTabla(this.TmpQuesitoB_ClipSector, this.TmpQuesitoA_ClipSector, this.abIn_ClipSector, pDescOclusor.Lado[1], totIn, totOut);
				}
				tsrc = this.TmpQuesitoB_ClipSector;
			}
			if (!pbTotIn)
			{
				this.ClipSector(aQuesitoDst[0], pQuesito, pDescOclusor.Lado[0], out totIn, out totOut, true);
				abUsed[0] = !totOut;
				if (!pDescOclusor.bIgnoraLadoLejano)
				{
					this.ClipSector(this.TmpQuesitoC_ClipSector, pQuesito, pDescOclusor.Lado[1], out totIn, out totOut, true);
					this.ClipSector(aQuesitoDst[1], this.TmpQuesitoC_ClipSector, pDescOclusor.Lado[0], out totIn, out totOut, false);
					abUsed[1] = !totOut;
				}
				// Lado[3]'s in side is away from the shadow, so a far part wholly in lies beside
				// the shadow and the polygon again stays whole.
				this.GeneraListaInOut(tsrc, pDescOclusor.Lado[3], out totIn, out totOut, this.abIn_ClipSector, false);
				pbTotIn = totIn;
				if (!pbTotIn)
				{
					this.ClipSectorConTabla(aQuesitoDst[3], tsrc, this.abIn_ClipSector, pDescOclusor.Lado[3], totIn, totOut);
					abUsed[3] = !totOut;
					this.GeneraListaInOut(tsrc, pDescOclusor.Lado[2], out totIn, out totOut, this.abIn_ClipSector, false);
					if (!pbTotIn)
					{
						this.ClipSectorConTabla(aQuesitoDst[2], tsrc, this.abIn_ClipSector, pDescOclusor.Lado[2], totIn, totOut);
					}
					abUsed[2] = !totOut;
					pbTotIn = totIn;
				}
			}
		}
	}

	/// <summary>
	/// Clips against one side, keeping its in part, or its out part with bInverso. A polygon with
	/// fewer than 3 vertices is reported wholly out and emptied.
	/// </summary>
	private void ClipSector(TQuesito pQuesitoDst, TQuesito pQuesito, TQuesitoLado pLadoQuesito, out bool pbTotIn, out bool pbTotOut, bool bInverso = false)
	{
		if (pQuesito.iVertex < 3)
		{
			pbTotIn = false;
			pbTotOut = true;
			this.CreaSectorNulo(pQuesitoDst, pQuesito);
			return;
		}
		this.GeneraListaInOut(pQuesito, pLadoQuesito, out pbTotIn, out pbTotOut, this.abIn_ClipSector2, bInverso);
		this.ClipSectorConTabla(pQuesitoDst, pQuesito, this.abIn_ClipSector2, pLadoQuesito, pbTotIn, pbTotOut);
	}

	/// <summary>
	/// Plane version: keeps the part at or above the plane, or below it with bInverso; the crossing
	/// points it computes are not passed back.
	/// </summary>
	private void ClipSector(TQuesito pQuesitoDst, TQuesito pQuesito, TQuesitoPlanoCorte pQuesitoPlano, out bool pbTotIn, out bool pbTotOut, bool bInverso = false)
	{
		if (pQuesito.iVertex < 3)
		{
			pbTotIn = false;
			pbTotOut = true;
			this.CreaSectorNulo(pQuesitoDst, pQuesito);
			return;
		}
		this.GeneraListaInOut(pQuesito, pQuesitoPlano, out pbTotIn, out pbTotOut, this.abIn_ClipSector3, bInverso);
		TVector3 clipA;
		TVector3 clipB;
		clipA = (clipB = default(TVector3));
		this.ClipSectorConTabla(pQuesitoDst, pQuesito, this.abIn_ClipSector3, pQuesitoPlano, ref clipA, ref clipB, pbTotIn, pbTotOut);
	}

	/// <summary>
	/// Clips against one side of one arc and copies the result into the destination, ANDing the
	/// flags into the caller's values.
	/// </summary>
	private void ClipSector(TQuesito pQuesitoDst, TQuesito pQuesito, TDescQuesitoLimites pQuesitoLimites, int iLimite, int iSegmento, ref bool pbTotIn, ref bool pbTotOut)
	{
		bool totIn = true;
		bool totOut = true;
		this.ClipSector(this.QuesitoTmp_ClipSector, pQuesito, pQuesitoLimites.aLadosDeTroceoCircular[iLimite][iSegmento], out totIn, out totOut, false);
		pbTotIn = (pbTotIn && totIn);
		pbTotOut = (pbTotOut && totOut);
		this.CopyQuesito(pQuesitoDst, this.QuesitoTmp_ClipSector);
	}

	/// <summary>
	/// Splits against a wall occluder: piece 0 is the part on the observer's side of the wall line,
	/// piece 1 the part beyond it at or above the cutting plane, and pieces 3 and 2 the part beyond
	/// it and below the plane lying outside the observer-SH and observer-SAH edges, each only when
	/// that edge is valid. pbTotIn ends as the last test's result; when true the caller keeps the
	/// polygon unchanged.
	/// </summary>
	private void ClipSector(TQuesito[] aQuesitoDst, bool[] abUsed, TQuesito pQuesito, TDescOclusorParedGeometria pDescOclusorParedGeo, out bool pbTotIn, out bool pbTotOut)
	{
		bool totIn = false;
		bool totOut = false;
		pbTotIn = (pbTotOut = false);
		abUsed[1] = abUsed[0] = abUsed[3] = abUsed[2] = false;
		// Inverse test: in means on the observer's side of the wall line.
		this.GeneraListaInOut(pQuesito, pDescOclusorParedGeo.LadoOclusor, out totIn, out totOut, this.m_abResInOutTable, true);
		pbTotIn = totIn;
		if (!totIn)
		{
			this.ClipSectorConTabla(aQuesitoDst[0], pQuesito, this.m_abResInOutTable, pDescOclusorParedGeo.LadoOclusor, totIn, totOut);
			abUsed[0] = true;
			this.GeneraListaInOut(pQuesito, pDescOclusorParedGeo.LadoOclusor, out totIn, out totOut, this.m_abResInOutTable, false);
			this.ClipSectorConTabla(this.QuesitoOcluido_ClipSector, pQuesito, this.m_abResInOutTable, pDescOclusorParedGeo.LadoOclusor, totIn, totOut);
			// The part beyond the wall line is tested against the plane; if all of it is at or
			// above the plane, nothing is hidden and the split stops there.
			this.GeneraListaInOut(this.QuesitoOcluido_ClipSector, pDescOclusorParedGeo.PlanoCorte, out totIn, out totOut, this.m_abResInOutTable, false);
			pbTotIn = totIn;
			if (!totIn)
			{
				TVector3 puntoCorte = default(TVector3);
				this.ClipSectorConTabla(aQuesitoDst[1], this.QuesitoOcluido_ClipSector, this.m_abResInOutTable, pDescOclusorParedGeo.PlanoCorte, ref puntoCorte, ref puntoCorte, totIn, totOut);
				abUsed[1] = true;
				this.GeneraListaInOut(this.QuesitoOcluido_ClipSector, pDescOclusorParedGeo.PlanoCorte, out totIn, out totOut, this.m_abResInOutTable, true);
				this.ClipSectorConTabla(this.QuesitoResto_ClipSector, this.QuesitoOcluido_ClipSector, this.m_abResInOutTable, pDescOclusorParedGeo.PlanoCorte, ref puntoCorte, ref puntoCorte, totIn, totOut);
				// totIn is forced false so both side-ray tests run on the remainder, whatever the
				// last plane test left in it.
				totIn = false;
				if (pDescOclusorParedGeo.bLadoSHvalido && !totIn)
				{
					this.GeneraListaInOut(this.QuesitoResto_ClipSector, pDescOclusorParedGeo.LadoSH, out totIn, out totOut, this.m_abResInOutTable, true);
					pbTotIn = totIn;
					if (!totIn)
					{
						this.ClipSectorConTabla(aQuesitoDst[3], this.QuesitoResto_ClipSector, this.m_abResInOutTable, pDescOclusorParedGeo.LadoSH, totIn, totOut);
						abUsed[3] = true;
					}
				}
				if (pDescOclusorParedGeo.bLadoSAHvalido && !totIn)
				{
					this.GeneraListaInOut(this.QuesitoResto_ClipSector, pDescOclusorParedGeo.LadoSAH, out totIn, out totOut, this.m_abResInOutTable, true);
					pbTotIn = totIn;
					if (!totIn)
					{
						this.ClipSectorConTabla(aQuesitoDst[2], this.QuesitoResto_ClipSector, this.m_abResInOutTable, pDescOclusorParedGeo.LadoSAH, totIn, totOut);
						abUsed[2] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends where the side's line crosses edge prev-cur, with z interpolated along the edge. The
	/// parameter is clamped to the edge, so rounding cannot place the point outside it.
	/// </summary>
	private void GeneraVerticeDeInterseccion(TQuesito pQuesitoDst, TQuesito pQuesito, int iCurVertex, int iPrevVertex, TQuesitoLado pLadoQuesito)
	{
		TVector2 vecV = pLadoQuesito.vecV0;
		TVector2 vecDirOrientada = pLadoQuesito.vecDirOrientada;
		TVector3 verticePrev = pQuesito.aVertices[iPrevVertex];
		TVector3 verticeCur = pQuesito.aVertices[iCurVertex];
		TVector3 arista = default(TVector3);
		GlobalMembers.SubVector(ref arista, verticeCur, verticePrev);
		CQuesitosVista.LineIntersectionExt(vecV, vecDirOrientada, verticePrev, arista, out pQuesitoDst.aVertices[pQuesitoDst.iVertex++]);
	}

	/// <summary>
	/// Solves prev.z + t*dz = px*(prev.x + t*dx) + py*(prev.y + t*dy) + off for t, clamps t to
	/// [0,1] and appends the point. Returns true, adding nothing, when the edge is within 0.001 of
	/// parallel to the plane.
	/// </summary>
	private bool GeneraVerticeDeInterseccion(TQuesito pQuesitoDst, TQuesito pQuesito, int iCurVertex, int iPrevVertex, TQuesitoPlanoCorte pQuesitoPlano)
	{
		TVector3 verticePrev = pQuesito.aVertices[iPrevVertex];
		TVector3 verticeCur = pQuesito.aVertices[iCurVertex];
		TVector3 arista = default(TVector3);
		GlobalMembers.SubVector(ref arista, verticeCur, verticePrev);
		float fPendienteX = pQuesitoPlano.fPendienteX;
		float fPendienteY = pQuesitoPlano.fPendienteY;
		float fOffSetZ = pQuesitoPlano.fOffSetZ;
		float numerador = fPendienteX * verticePrev.x + fPendienteY * verticePrev.y + fOffSetZ - verticePrev.z;
		float denominador = arista.z - fPendienteX * arista.x - fPendienteY * arista.y;
		bool paralelo = Math.Abs(denominador) < 0.001f;
		if (!paralelo)
		{
			float t = numerador / denominador;
			if (t > 1f)
			{
				t = 1f;
			}
			if (t < 0f)
			{
				t = 0f;
			}
			pQuesitoDst.aVertices[pQuesitoDst.iVertex].x = verticePrev.x + arista.x * t;
			pQuesitoDst.aVertices[pQuesitoDst.iVertex].y = verticePrev.y + arista.y * t;
			pQuesitoDst.aVertices[pQuesitoDst.iVertex].z = verticePrev.z + arista.z * t;
			pQuesitoDst.iVertex++;
		}
		return paralelo;
	}

	/// <summary>
	/// Advances cyclically until it reaches a vertex whose flag equals bBuscaIn, leaving
	/// piPrevVertex on the one before; with bCopiando it appends every vertex it passes. If no
	/// vertex carries that flag it never returns.
	/// </summary>
	private void RecorreSectorBuscando(TQuesito pQuesitoDst, TQuesito pQuesito, bool[] pbIn, ref int piCurVertex, ref int piPrevVertex, bool bBuscaIn, bool bCopiando)
	{
		while (pbIn[piCurVertex] != bBuscaIn)
		{
			if (bCopiando)
			{
				pQuesitoDst.aVertices[pQuesitoDst.iVertex++] = pQuesito.aVertices[piCurVertex];
			}
			piPrevVertex = piCurVertex++;
			if (piCurVertex == pQuesito.iVertex)
			{
				piCurVertex = 0;
			}
		}
	}

	/// <summary>
	/// Empties the destination but keeps its sector and label, so an emptied polygon stays in the
	/// list with them.
	/// </summary>
	private void CreaSectorNulo(TQuesito pQuesitoDst, TQuesito pQuesito)
	{
		pQuesitoDst.iVertex = 0;
		pQuesitoDst.uProf = pQuesito.uProf;
		pQuesitoDst.pSector = pQuesito.pSector;
	}

	/// <summary>
	/// Fills one flag per vertex and reports whether all are in or all are out; bInverso swaps the
	/// sides. With no vertices both totals stay true.
	/// </summary>
	private void GeneraListaInOut(TQuesito pQuesito, TQuesitoLado pLadoQuesito, out bool pbTotalIn, out bool pbTotalOut, bool[] pbIn, bool bInverso)
	{
		pbTotalIn = (pbTotalOut = true);
		for (int i = 0; i != pQuesito.iVertex; i++)
		{
			TVector3 vertice = pQuesito.aVertices[i];
			bool dentro = (vertice.x - pLadoQuesito.vecV0.x) * pLadoQuesito.vecNormOrientada.x + (vertice.y - pLadoQuesito.vecV0.y) * pLadoQuesito.vecNormOrientada.y <= 0f;
			dentro = (dentro ^ bInverso);
			pbIn[i] = dentro;
			pbTotalIn &= dentro;
			pbTotalOut &= !dentro;
		}
	}

	/// <summary>
	/// A vertex is in when it is at or above the plane z = fPendienteX*x + fPendienteY*y +
	/// fOffSetZ.
	/// </summary>
	private void GeneraListaInOut(TQuesito pQuesito, TQuesitoPlanoCorte pQuesitoPlano, out bool pbTotalIn, out bool pbTotalOut, bool[] pbIn, bool bInverso)
	{
		pbTotalIn = (pbTotalOut = true);
		for (int i = 0; i != pQuesito.iVertex; i++)
		{
			bool dentro = pQuesitoPlano.fOffSetZ + pQuesitoPlano.fPendienteX * pQuesito.aVertices[i].x + pQuesitoPlano.fPendienteY * pQuesito.aVertices[i].y <= pQuesito.aVertices[i].z;
			dentro = (dentro ^ bInverso);
			pbIn[i] = dentro;
			pbTotalIn &= dentro;
			pbTotalOut &= !dentro;
		}
	}

	/// <summary>
	/// Single-point forms of the side and plane tests above, with the same boundary rule.
	/// </summary>
	private void TestIn(TVector3 pvecToTest, TQuesitoLado pLadoQuesito, out bool pbIn, bool bInverso)
	{
		pbIn = ((pvecToTest.x - pLadoQuesito.vecV0.x) * pLadoQuesito.vecNormOrientada.x + (pvecToTest.y - pLadoQuesito.vecV0.y) * pLadoQuesito.vecNormOrientada.y <= 0f);
		pbIn ^= bInverso;
	}

	private void TestIn(TVector3 pvecToTest, TQuesitoPlanoCorte pQuesitoPlano, out bool pbIn, bool bInverso)
	{
		float alturaPlano = pQuesitoPlano.fOffSetZ + pQuesitoPlano.fPendienteX * pvecToTest.x + pQuesitoPlano.fPendienteY * pvecToTest.y;
		pbIn = (alturaPlano <= pvecToTest.z);
		pbIn ^= bInverso;
	}

	/// <summary>
	/// Entry i is whether wall i is back-facing from C; the count comes from GetNumVertices, so the
	/// table needs at least that many entries.
	/// </summary>
	private void GeneraTablaParedBackFacing(TVector2 pvecC, TSector pSector, bool[] pbTablaBackFacing)
	{
		int numVertices = pSector.GetNumVertices();
		for (int i = 0; i != numVertices; i++)
		{
			TPared tpared = pSector.GetPared((uint)i);
			pbTablaBackFacing[i] = this.CheckBackFacing(pvecC, tpared.pV0.Coords, tpared.pV1.Coords);
		}
	}

	/// <summary>
	/// Returns the first wall whose flag equals bBuscaCambioFlag while the previous wall's,
	/// wrapping to the last, does not, or -1 when no such change exists. Example: flags F,F,T,T,F
	/// give 2 when searching for true and 4 when searching for false; the V0 of those two walls are
	/// the silhouette corners.
	/// </summary>
	private int BuscaEnTablaParedBackFacing(bool[] pbTablaBackFacing, int iParedes, bool bBuscaCambioFlag)
	{
		int result = -1;
		for (int i = 0; i != iParedes; i++)
		{
			int anterior = i - 1;
			if (anterior == -1)
			{
				anterior = iParedes - 1;
			}
			if (pbTablaBackFacing[i] == bBuscaCambioFlag && pbTablaBackFacing[anterior] == !bBuscaCambioFlag)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// With both sectors given they are only swapped when the wall is back-facing; with either
	/// missing the wall's own pSector and pOtroSector are used, origin first when the wall faces
	/// the observer.
	/// </summary>
	private void OrdenaSectoresRespectoObservador(TVector3 pvecObs, TPared pPared, ref TSector ppSectorOrigen, ref TSector ppSectorDestino)
	{
		if(ppSectorOrigen != null && ppSectorDestino != null)
		{
			TSector tmp = ppSectorOrigen;
			if (this.CheckBackFacing(pvecObs, pPared.pV0.Coords, pPared.pV1.Coords))
			{
				ppSectorOrigen = ppSectorDestino;
				ppSectorDestino = tmp;
			}
		}
		else
		{
			if (this.CheckBackFacing(pvecObs, pPared.pV0.Coords, pPared.pV1.Coords))
			{
				ppSectorOrigen = pPared.pOtroSector;
				ppSectorDestino = pPared.pSector;
			}
			else
			{
				ppSectorOrigen = pPared.pSector;
				ppSectorDestino = pPared.pOtroSector;
			}
		}
	}

	/// <summary>
	/// The first used, non-negligible piece overwrites the original polygon and later ones are
	/// appended as copies; if none qualifies the original is emptied. Slivers caught by
	/// CheckPoligonoDespreciable are dropped.
	/// </summary>
	private void ApuntaNuevosQuesitos(TQuesito[] pQuesitos, bool[] pbQuesitoUsado, int iMaxQuesitos, TQuesito pQuesitoOriginal)
	{
		bool primero = true;
		for (int i = 0; i != iMaxQuesitos; i++)
		{
			if (pbQuesitoUsado[i] && !this.CheckPoligonoDespreciable(pQuesitos[i]))
			{
				if (primero)
				{
					this.CopyQuesito(pQuesitoOriginal, pQuesitos[i]);
					primero = false;
				}
				else
				{
					this.InsertaComoCacho(pQuesitos[i]);
				}
			}
		}
		if (primero)
		{
			this.CreaSectorNulo(pQuesitoOriginal, pQuesitoOriginal);
		}
	}

	/// <summary>
	/// False only for polygons of the wall's origin sector, matched by identifier; the destination
	/// sector and every other sector give true.
	/// </summary>
	private bool CheckAfectaOclusor(TQuesito pQuesito, TDescParedOclusora pDescOclusorPared)
	{
		bool result = false;
		if (pQuesito.pSector.GetIdentificador() == pDescOclusorPared.pSectorOrigen.GetIdentificador())
		{
			result = false;
		}
		else if (pQuesito.pSector.GetIdentificador() == pDescOclusorPared.pSectorDestino.GetIdentificador())
		{
			result = true;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Intersects the ray obs + u*dir with the sector plane z = e0*x + e1*y + e2. On success
	/// pvecRay is overwritten with the hit point and pdU with u, negative values included; within
	/// 0.001 of parallel both are left unchanged and true is returned.
	/// </summary>
	private bool InterseccionDeRayoConSector(TSector pSector, TVector3 pvecObs, ref TVector3 pvecRay, ref double pdU)
	{
		float e0 = pSector.EcuacionPlano[0];
		float e1 = pSector.EcuacionPlano[1];
		float e2 = pSector.EcuacionPlano[2];
		double numerador = (double)(e0 * pvecObs.x + e1 * pvecObs.y + e2 - pvecObs.z);
		double denominador = (double)(pvecRay.z - e0 * pvecRay.x - e1 * pvecRay.y);
		bool paralelo = Math.Abs(denominador) < 0.0010000000474974513;
		if (!paralelo)
		{
			double u = numerador / denominador;
			pdU = u;
			pvecRay.x = pvecObs.x + (float)(pvecRay.x * u);
			pvecRay.y = pvecObs.y + (float)(pvecRay.y * u);
			pvecRay.z = pvecObs.z + (float)(pvecRay.z * u);
		}
		return paralelo;
	}

	/// <summary>
	/// Builds the plane through pvecO spanned by the two directions, stored as z = fPendienteX*x +
	/// fPendienteY*y + fOffSetZ from the normal n = a x b. Example: a (1,0,-2), b (0,1,-2) give n
	/// (2,2,1); with O (0,0,-50) the plane is z = -2x - 2y - 50. Directions whose cross product has
	/// zero z, a vertical plane, give infinite or NaN coefficients.
	/// </summary>
	private void CreaPlanoCorte(TQuesitoPlanoCorte pPlanoCorte, TVector3 pvecDirSH, TVector3 pvecDirSAH, TVector3 pvecO)
	{
		TVector3 normalPlano = default(TVector3);
		GlobalMembers.CrossProdVector(ref normalPlano, pvecDirSH, pvecDirSAH);
		pPlanoCorte.fPendienteX = -normalPlano.x / normalPlano.z;
		pPlanoCorte.fPendienteY = -normalPlano.y / normalPlano.z;
		pPlanoCorte.fOffSetZ = (normalPlano.x * pvecO.x + normalPlano.y * pvecO.y + normalPlano.z * pvecO.z) / normalPlano.z;
	}

	/// <summary>
	/// Fills the wall's clipping geometry: the wall line from SH to SAH, a side edge from each wall
	/// end towards the observer, and the plane through the lowered observer and lowered wall tops.
	/// A side edge is built only when its wall end is not behind the observer along pvecVistaDir;
	/// the wall is usable when at least one is.
	/// </summary>
	private bool CreaGeometriaDeOclusorPared(TDescParedOclusora pParedOclusora, TVector2 pvecVistaDir)
	{
		TDescOclusorParedGeometria descOclusorParedGeo = pParedOclusora.DescOclusorParedGeo;
		descOclusorParedGeo.LadoOclusor.vecV0.x = pParedOclusora.vecParedVertSH.x;
		descOclusorParedGeo.LadoOclusor.vecV0.y = pParedOclusora.vecParedVertSH.y;
		descOclusorParedGeo.LadoOclusor.vecV1.x = pParedOclusora.vecParedVertSAH.x;
		descOclusorParedGeo.LadoOclusor.vecV1.y = pParedOclusora.vecParedVertSAH.y;
		this.PrecalcLadoQuesito(descOclusorParedGeo.LadoOclusor);
		descOclusorParedGeo.bLadoSHvalido = !this.CheckBackSide(pParedOclusora.vecOrigen, pvecVistaDir, pParedOclusora.vecParedVertSH);
		if (descOclusorParedGeo.bLadoSHvalido)
		{
			descOclusorParedGeo.LadoSH.vecV0.x = pParedOclusora.vecParedVertSH.x;
			descOclusorParedGeo.LadoSH.vecV0.y = pParedOclusora.vecParedVertSH.y;
			descOclusorParedGeo.LadoSH.vecV1.x = pParedOclusora.vecOrigen.x;
			descOclusorParedGeo.LadoSH.vecV1.y = pParedOclusora.vecOrigen.y;
			this.PrecalcLadoQuesito(descOclusorParedGeo.LadoSH);
		}
		descOclusorParedGeo.bLadoSAHvalido = !this.CheckBackSide(pParedOclusora.vecOrigen, pvecVistaDir, pParedOclusora.vecParedVertSAH);
		if (descOclusorParedGeo.bLadoSAHvalido)
		{
			descOclusorParedGeo.LadoSAH.vecV0.x = pParedOclusora.vecOrigen.x;
			descOclusorParedGeo.LadoSAH.vecV0.y = pParedOclusora.vecOrigen.y;
			descOclusorParedGeo.LadoSAH.vecV1.x = pParedOclusora.vecParedVertSAH.x;
			descOclusorParedGeo.LadoSAH.vecV1.y = pParedOclusora.vecParedVertSAH.y;
			this.PrecalcLadoQuesito(descOclusorParedGeo.LadoSAH);
		}
		this.CreaPlanoCorte(descOclusorParedGeo.PlanoCorte, pParedOclusora.vecRayoOrigenVertSH, pParedOclusora.vecRayoOrigenVertSAH, pParedOclusora.vecOrigen);
		return descOclusorParedGeo.bLadoSAHvalido || descOclusorParedGeo.bLadoSHvalido;
	}

	/// <summary>
	/// Traces from the observer to 50 above the sector's centroid and falls back to
	/// TestFuerteVisibilidadSector only when that line is blocked.
	/// </summary>
	private bool SectorVisible(TSector pSector0, TSector pSector1, TVector3 pObs)
	{
		bool result = true;
		TVector3 centroide = pSector1.GetCentroide();
		centroide.z += 50f;
		if (!pSector0.GetMapa().TraceLineVisible(pObs, centroide, pSector0))
		{
			result = this.TestFuerteVisibilidadSector(pSector0, pSector1, pObs);
		}
		return result;
	}

	/// <summary>
	/// Traces to wall start vertices, even-indexed ones first and then odd ones, each raised 50 and
	/// pulled towards the centroid. A vertex within 15 units on both axes of the last tested point,
	/// the centroid at first, is skipped. Returns true at the first visible trace.
	/// </summary>
	private bool TestFuerteVisibilidadSector(TSector pSector0, TSector pSector1, TVector3 pObs)
	{
		bool result = false;
		float ultimoX = pSector1.GetCentroide().x;
		float ultimoY = pSector1.GetCentroide().y;
		for (uint uPared = 0; uPared < pSector1.GetNumParedes(); uPared += 2U)
		{
			TVector3 target = new TVector3(pSector1.GetPared(uPared).pV0.Coords.x, pSector1.GetPared(uPared).pV0.Coords.y, pSector1.GetPared(uPared).Z0);
			if (Math.Abs(target.x - ultimoX) > 15f || Math.Abs(target.y - ultimoY) > 15f)
			{
				ultimoX = target.x;
				ultimoY = target.y;
				target.z += 50f;
				pSector1.TiraHaciaCentroide(ref target);
				result = pSector0.GetMapa().TraceLineVisible(pObs, target, pSector0);
			}
			if (result)
			{
				return result;
			}
		}
		for (uint uPared = 1U; uPared < pSector1.GetNumParedes(); uPared += 2U)
		{
			TVector3 target2 = new TVector3(pSector1.GetPared(uPared).pV0.Coords.x, pSector1.GetPared(uPared).pV0.Coords.y, pSector1.GetPared(uPared).Z0);
			if (Math.Abs(target2.x - ultimoX) > 15f || Math.Abs(target2.y - ultimoY) > 15f)
			{
				ultimoX = target2.x;
				ultimoY = target2.y;
				target2.z += 50f;
				pSector1.TiraHaciaCentroide(ref target2);
				result = pSector0.GetMapa().TraceLineVisible(pObs, target2, pSector0);
			}
			if (result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// True as soon as one wall is not discarded by DescartaSegmentoConQuesito, so a sector near a
	/// corner of the triangle can pass without touching it.
	/// </summary>
	private bool TestSectorEnQuesito(TSector pSector, TDescQuesito pDescQuesito)
	{
		bool enQuesito = false;
		for (uint uPared = 0; !enQuesito && uPared < pSector.GetNumParedes(); uPared++)
		{
			enQuesito = !this.DescartaSegmentoConQuesito(pDescQuesito, pSector.GetPared(uPared).pV0.Coords, pSector.GetPared(uPared).pV1.Coords);
		}
		return enQuesito;
	}

	/// <summary>
	/// Computes the obelisk shape: two corners from the view, two far extremes reached from them
	/// along heading plus and minus the amplitude shifted by one, two intermediate points at
	/// heading plus and minus the amplitude shifted by two at range distance, and the horizontal
	/// extreme at the range straight ahead. If the observer has no sector m_Obelisco keeps its
	/// earlier values.
	/// </summary>
	private void CalculaObelisco()
	{
		m_pVista.CalcSourceVista(this.OrigenVista_CalculaObelisco);
		if (OrigenVista_CalculaObelisco.DescPos.pSector != null)
		{
			TAngulo angCabeza = m_pVista.GetAngCabeza();
			TAngulo amplitud = m_pVista.GetAmplitud();
			float rango = m_pVista.CalcRangoHorizontal() / m_pVista.GetFactorVista();
			TAngulo angulo = new TAngulo();
			angulo.SetSuma(angCabeza, OrigenVista_CalculaObelisco.AngVidente);
			TAngulo angulo2 = amplitud;
			angulo2.SetShiftR(1);
			TAngulo angulo3 = amplitud;
			angulo3.SetShiftR(2);
			float rangoObelisco = m_pVista.CalcRangoObelisco();
			TAngulo angAmpPico = m_pVista.GetAmplitudPicoObelisco();
			angAmpPico.SetShiftR(1);
			TVector3 esquinaIzq = default(TVector3);
			esquinaIzq.x = m_pVista.GetEsquinaIzquierdaObelisco().x;
			esquinaIzq.y = m_pVista.GetEsquinaIzquierdaObelisco().y;
			esquinaIzq.z = OrigenVista_CalculaObelisco.DescPos.Posicion.z;
			TVector3 esquinaDer = default(TVector3);
			esquinaDer.x = m_pVista.GetEsquinaDerechaObelisco().x;
			esquinaDer.y = m_pVista.GetEsquinaDerechaObelisco().y;
			esquinaDer.z = OrigenVista_CalculaObelisco.DescPos.Posicion.z;
			TAngulo ang = new TAngulo();
			ang.SetSuma(angulo, angulo2);
			TAngulo ang2 = new TAngulo();
			ang2.SetResta(angulo, angulo2);
			TVector3 extremoIzq = default(TVector3);
			TVector3 extremoDer = default(TVector3);
			// Solves t^2 + coefLineal*t + coefIndep = 0 for the distance along the wedge's edge direction from the
			// left corner. It takes the first root when positive, otherwise the second. With no
			// solution the extreme stays at zero.
			float coefLineal = 2f * ((esquinaIzq.x - OrigenVista_CalculaObelisco.DescPos.Posicion.x) * ang.Cos() + (esquinaIzq.y - OrigenVista_CalculaObelisco.DescPos.Posicion.y) * ang.Sin());
			float coefIndep = rangoObelisco * rangoObelisco - rango * rango;
			float raiz1 = 0f, raiz2 = 0f;
			if (Geometry.math_solve_quadratic_equation_safely(1f, coefLineal, coefIndep, ref raiz1, ref raiz2) != 0)
			{
				float t = ((!(raiz1 > 0.0)) ? raiz2 : raiz1);
				extremoIzq.x = esquinaIzq.x + ang.Cos() * t;
				extremoIzq.y = esquinaIzq.y + ang.Sin() * t;
				extremoIzq.z = esquinaIzq.z;
				GlobalMembers.DistVector(extremoIzq, OrigenVista_CalculaObelisco.DescPos.Posicion);
			}
			coefLineal = 2f * ((esquinaDer.x - OrigenVista_CalculaObelisco.DescPos.Posicion.x) * ang2.Cos() + (esquinaDer.y - OrigenVista_CalculaObelisco.DescPos.Posicion.y) * ang2.Sin());
			if (Geometry.math_solve_quadratic_equation_safely(1f, coefLineal, coefIndep, ref raiz1, ref raiz2) != 0)
			{
				float t = ((!(raiz1 > 0.0)) ? raiz2 : raiz1);
				extremoDer.x = esquinaDer.x + ang2.Cos() * t;
				extremoDer.y = esquinaDer.y + ang2.Sin() * t;
				extremoDer.z = esquinaDer.z;
			}
			TAngulo ang3 = new TAngulo();
			ang3.SetSuma(angulo, angulo3);
			TVector3 extremoIntermedioIzq = default(TVector3);
			extremoIntermedioIzq.x = OrigenVista_CalculaObelisco.DescPos.Posicion.x + ang3.Cos() * rango;
			extremoIntermedioIzq.y = OrigenVista_CalculaObelisco.DescPos.Posicion.y + ang3.Sin() * rango;
			extremoIntermedioIzq.z = OrigenVista_CalculaObelisco.DescPos.Posicion.z;
			TAngulo ang4 = new TAngulo();
			ang4.SetResta(angulo, angulo3);
			TVector3 extremoIntermedioDer = default(TVector3);
			extremoIntermedioDer.x = OrigenVista_CalculaObelisco.DescPos.Posicion.x + ang4.Cos() * rango;
			extremoIntermedioDer.y = OrigenVista_CalculaObelisco.DescPos.Posicion.y + ang4.Sin() * rango;
			extremoIntermedioDer.z = OrigenVista_CalculaObelisco.DescPos.Posicion.z;
			TVector3 extremoHorizontal = OrigenVista_CalculaObelisco.DescPos.Posicion;
			extremoHorizontal.x += angulo.Cos() * rango;
			extremoHorizontal.y += angulo.Sin() * rango;
			m_Obelisco.v3Origen = OrigenVista_CalculaObelisco.DescPos.Posicion;
			m_Obelisco.v3PosExtremoHorizontal = extremoHorizontal;
			m_Obelisco.v3ExtremoIzquierdoObelisco = extremoIzq;
			m_Obelisco.v3ExtremoDerechoObelisco = extremoDer;
			m_Obelisco.v3EsquinaIzquierdaObelisco = esquinaIzq;
			m_Obelisco.v3EsquinaDerechaObelisco = esquinaDer;
			m_Obelisco.v3ExtremoIntermedioIzquierdo = extremoIntermedioIzq;
			m_Obelisco.v3ExtremoIntermedioDerecho = extremoIntermedioDer;
			m_Obelisco.v3ExtremoIntermedioDerecho = extremoIntermedioDer;
			float fDistExtremos = GlobalMembers.DistVector(m_Obelisco.v3ExtremoDerechoObelisco, m_Obelisco.v3ExtremoIzquierdoObelisco);
			float fDistEsquinas = GlobalMembers.DistVector(m_Obelisco.v3EsquinaDerechaObelisco, m_Obelisco.v3EsquinaIzquierdaObelisco);
			// The apex is where the line through both midpoints reaches zero width, with width
			// changing linearly along it: from the extremes' midpoint it moves towards the
			// corners' midpoint by dE/(dE-dC) of their gap. Example: dE 100 at (0,100) and dC 40
			// at (0,40) give factor 100/60, step (0,-60) times 1.667 = (0,-100), apex (0,0). Equal
			// widths divide by zero.
			TVector3 midExtremos = default(TVector3);
			GlobalMembers.AddVector(ref midExtremos, m_Obelisco.v3ExtremoDerechoObelisco, m_Obelisco.v3ExtremoIzquierdoObelisco);
			GlobalMembers.ScaleVector(ref midExtremos, midExtremos, 0.5f);
			TVector3 midEsquinas = default(TVector3);
			GlobalMembers.AddVector(ref midEsquinas, m_Obelisco.v3EsquinaDerechaObelisco, m_Obelisco.v3EsquinaIzquierdaObelisco);
			GlobalMembers.ScaleVector(ref midEsquinas, midEsquinas, 0.5f);
			float fFactor = fDistExtremos / (fDistExtremos - fDistEsquinas);
			TVector3 dirOrigen = default(TVector3);
			GlobalMembers.SubVector(ref dirOrigen, midEsquinas, midExtremos);
			GlobalMembers.ScaleVector(ref dirOrigen, dirOrigen, fFactor);
			GlobalMembers.AddVector(ref m_Obelisco.v3OrigenTriangulo, midExtremos, dirOrigen);
			m_Obelisco.fDistOrigenTriangulo = GlobalMembers.DistVector(m_Obelisco.v3Origen, m_Obelisco.v3OrigenTriangulo);
		}
	}

	/// <summary>
	/// Trims every polygon to the obelisk triangle one side at a time, re-reading the count per
	/// side; emptied polygons stay in the list. The observer is read again with its own
	/// CalcSourceVista call.
	/// </summary>
	private void ClipFormaObelisco(TDescQuesitoLimites pDescQuesitoLimites)
	{
		m_pVista.CalcSourceVista(this.OrigenVista_ClipFormaObelisco);
		m_pMapa = OrigenVista_ClipFormaObelisco.DescPos.pSector.GetMapa();
		this.CreaQuesitoObelisco(this.QuesitoObelisco_ClipFormaObelisco, this.m_pVista, this.OrigenVista_ClipFormaObelisco);		
		for (uint uLado = 0; uLado < 3; uLado += 1U)
		{
			int i = 0;
			int numCachos = this.m_ListaCachos.Cuenta();
			while (i != numCachos)
			{
				TQuesito pElem = this.m_ListaCachos.GetpElem(i);
				bool totIn = false;
				bool totOut = false;
				this.ClipSector(this.QuesitoTmp_ClipFormaObelisco, pElem, this.QuesitoObelisco_ClipFormaObelisco.Lado[(int)uLado], out totIn, out totOut, false);
				if (totOut)
				{
					this.CreaSectorNulo(pElem, pElem);
				}
				else if (!totIn)
				{
					pElem = this.m_ListaCachos.GetpElem(i);
					this.CopyQuesito(pElem, this.QuesitoTmp_ClipFormaObelisco);
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Builds the obelisk triangle with its apex at the observer's x,y and its far corners found by
	/// scaling the two obelisk corners away from the observer until their midpoint sits at
	/// fDistMax. Example: corners at (-10,20) and (10,20) from the observer, midpoint distance 20
	/// and fDistMax 1000 give escala 50 and far corners (-500,1000) and (500,1000). fAmpli from the
	/// peak amplitude only sets fDistMax and vecOri here.
	/// </summary>
	private void CreaQuesitoObelisco(TDescQuesito pDescQuesito, CVistaTriangular pVista, TOrigenVista pOrigenVista)
	{
		TAngulo ang = new TAngulo();
		ang.SetSuma(pVista.GetAngCabeza(), pOrigenVista.AngVidente);
		pDescQuesito.fOri = ang.GetRadianes();
		pDescQuesito.vecObs = m_Obelisco.v3Origen;
		pDescQuesito.vecTri = m_Obelisco.v3OrigenTriangulo;
		TAngulo possAng = m_pVista.GetAmplitudPicoObelisco();
		possAng.SetShiftR(1);
		pDescQuesito.fAmpli = possAng.GetRadianes();
		pDescQuesito.fDistMax = m_pVista.GetRangoHorizontal() / Unity.Mathematics.math.cos(pDescQuesito.fAmpli);
		float y;
		float x;
		Unity.Mathematics.math.sincos(pDescQuesito.fOri, out y, out x);
		pDescQuesito.vecOri.x = x * pDescQuesito.fDistMax;
		pDescQuesito.vecOri.y = y * pDescQuesito.fDistMax;
		TVector2 vecO = default(TVector2);
		TVector2 vec_antiH = default(TVector2);
		TVector2 vec_H = default(TVector2);
		vecO.x = pDescQuesito.vecObs.x;
		vecO.y = pDescQuesito.vecObs.y;
		TVector3 TV0 = m_Obelisco.v3EsquinaIzquierdaObelisco;
		TVector3 center = new TVector3();
		center.x = vecO.x;
		center.y = vecO.y;
		center.z = TV0.z;
		GlobalMembers.SubVector(ref TV0, TV0, center);
		TVector3 midPoint = new TVector3();
		GlobalMembers.AddVector(ref midPoint, m_Obelisco.v3EsquinaIzquierdaObelisco, m_Obelisco.v3EsquinaDerechaObelisco);
		GlobalMembers.ScaleVector(ref midPoint, midPoint, 0.5f);
		float distCenterToMidPoint = GlobalMembers.DistVector(midPoint, center);
		float escala = pDescQuesito.fDistMax / distCenterToMidPoint;
		GlobalMembers.ScaleVector(ref TV0, TV0, escala);
		GlobalMembers.AddVector(ref TV0, TV0, center);
		TVector3 TV1 = m_Obelisco.v3EsquinaDerechaObelisco;
		GlobalMembers.SubVector(ref TV1, TV1, center);
		GlobalMembers.ScaleVector(ref TV1, TV1, escala);
		GlobalMembers.AddVector(ref TV1, TV1, center);
		vec_antiH.x = TV0.x;
		vec_antiH.y = TV0.y;
		vec_H.x = TV1.x;
		vec_H.y = TV1.y;
		this.CreaQuesito(pDescQuesito, vecO, vec_antiH, vec_H);
	}

	/// <summary>
	/// Same height-step occluder as ApuntaParedDeOclusion for a given origin and destination with
	/// no reordering, added only when the observer is above the highest point of both sides or
	/// below both.
	/// </summary>
	private void ApuntaAlturaDeOclusion(TVector3 pvecObs, TVector2 pvecVistaDir, TSector pSectorO, TSector pSectorD, TPared pPared)
	{
		TSector sectorOrigen = pSectorO;
		TSector sectorDestino = pSectorD;
		float altura = sectorOrigen.GetAltura(pPared.pV0.Coords);
		float altura2 = sectorOrigen.GetAltura(pPared.pV1.Coords);
		float altura3 = sectorDestino.GetAltura(pPared.pV0.Coords);
		float altura4 = sectorDestino.GetAltura(pPared.pV1.Coords);
		float minAlturaO = (altura >= altura2) ? altura2 : altura;
		float maxAlturaO = (altura <= altura2) ? altura2 : altura;
		float minAlturaD = (altura3 >= altura4) ? altura4 : altura3;
		float maxAlturaD = (altura3 <= altura4) ? altura4 : altura3;
		float desnivel = Math.Abs(maxAlturaD - minAlturaO);
		float desnivelInverso = Math.Abs(minAlturaD - maxAlturaO);
		if (pvecObs.z > maxAlturaO && pvecObs.z > maxAlturaD || pvecObs.z < maxAlturaO && pvecObs.z < maxAlturaD)
		{
			if (desnivel > 25.0f || desnivelInverso > 25.0f)
			{
				TDescParedOclusora desc = this.getCached_TDescParedOclusora();
				TVector2 vertSH;
				TVector2 vertSAH;
				vertSH = default(TVector2);
				vertSAH = default(TVector2);
				TVector2 vecObs = new TVector2(pvecObs.x, pvecObs.y);
				this.OrdenaVertices(vecObs, pPared.pV0.Coords, pPared.pV1.Coords, out vertSH, out vertSAH);
				float altura5 = sectorOrigen.GetAltura(vertSAH);
				float altura6 = sectorOrigen.GetAltura(vertSH);
				float altura7 = sectorDestino.GetAltura(vertSAH);
				float altura8 = sectorDestino.GetAltura(vertSH);
				float alturaSH = (altura8 <= altura6) ? altura6 : altura8;
				float alturaSAH = (altura7 <= altura5) ? altura5 : altura7;
				desc.vecParedVertSAH = new TVector3(vertSAH.x, vertSAH.y, alturaSAH);
				desc.vecParedVertSH = new TVector3(vertSH.x, vertSH.y, alturaSH);
				desc.pSectorOrigen = sectorOrigen;
				desc.pSectorDestino = sectorDestino;
				desc.pParedOclusora = pPared;
				desc.vecOrigen = pvecObs;
				GlobalMembers.SubVector(ref desc.vecRayoOrigenVertSAH, desc.vecParedVertSAH, pvecObs);
				GlobalMembers.SubVector(ref desc.vecRayoOrigenVertSH, desc.vecParedVertSH, pvecObs);
				desc.vecOrigen.z = desc.vecOrigen.z - 50f;
				desc.vecParedVertSH.z = desc.vecParedVertSH.z - 50f;
				desc.vecParedVertSAH.z = desc.vecParedVertSAH.z - 50f;
				if (this.CreaGeometriaDeOclusorPared(desc, pvecVistaDir))
				{
					this.m_ListaPared.Inserta(desc);
				}
			}
		}
	}

	/// <summary>
	/// Empties each polygon whose vertex average, raised 50, cannot be traced from the observer.
	/// </summary>
	private void UltimaLimpieza(TVector3 pvecObs, TSector pSector)
	{
		int i = 0;
		int numCachos = this.m_ListaCachos.Cuenta();
		while (i < numCachos)
		{
			TQuesito pElem = this.m_ListaCachos.GetpElem(i);
			TVector3 vector = TVector3.Zero;
			int j;
			for (j = 0; j < pElem.iVertex; j++)
			{
				GlobalMembers.AddVector(ref vector, vector, pElem.aVertices[j]);
			}
			GlobalMembers.ScaleVector(ref vector, vector, 1f / j);
			vector.z += 50f;
			if (!pSector.GetMapa().TraceLineVisible(pvecObs, vector, pSector))
			{
				this.CreaSectorNulo(pElem, pElem);
			}
			i++;
		}
	}

	// globales
	private static void LineIntersection(TVector2 pvecA, TVector2 pvecADir, TVector2 pvecB, TVector2 pvecBDir, out TVector2 pvecRes)
	{
		// Intersects line A + s*ADir with line B + t*BDir and returns the point on the second
		// line; the first line's parameter is not used.
		float lambdaA = 0.0f;
		float lambdaB = 0.0f;
		Geometry.geom2d_point_intersect_line_line(pvecA.x, pvecA.y, pvecADir.x, pvecADir.y, pvecB.x, pvecB.y, pvecBDir.x, pvecBDir.y, ref lambdaA, ref lambdaB);
		// lambdaB is the parameter along the second line. Clamping it to [0,1] keeps the result on the
		// segment pvecB..pvecB+pvecBDir even when the lines meet outside it or are nearly
		// parallel.
		if(lambdaB > 1.0)
		{
			lambdaB = 1f;
		}
		if(lambdaB < 0.0)
		{
			lambdaB = 0.0f;
		}
		pvecRes.x = pvecB.x + pvecBDir.x * lambdaB;
		pvecRes.y = pvecB.y + pvecBDir.y * lambdaB;
	}

	private static void LineIntersectionExt(TVector2 pvecA, TVector2 pvecADir, TVector3 pvecB, TVector3 pvecBDir, out TVector3 pvecRes)
	{
		// Same intersection solved in x,y, with the second line's z interpolated by the same
		// clamped parameter, so a crossing on a polygon edge gets the edge's height there.
		float lambdaA = 0.0f;
		float lambdaB = 0.0f;
		Geometry.geom2d_point_intersect_line_line(pvecA.x, pvecA.y, pvecADir.x, pvecADir.y, pvecB.x, pvecB.y, pvecBDir.x, pvecBDir.y, ref lambdaA, ref lambdaB);
		if (lambdaB > 1.0)
		{
			lambdaB = 1f;
		}
		if (lambdaB < 0.0)
		{
			lambdaB = 0.0f;
		}
		pvecRes.x = pvecB.x + pvecBDir.x * lambdaB;
		pvecRes.y = pvecB.y + pvecBDir.y * lambdaB;
		pvecRes.z = pvecB.z + pvecBDir.z * lambdaB;
	}

	// variables
	private bool m_bOk;
	/// <summary>
	/// Reset to 0 at each CalculaQuesitos and read through GetProyeccionesN.
	/// </summary>
	private uint m_uProyecciones;
	private CVistaTriangular m_pVista;
	private CMapa m_pMapa;
	private TOrigenVista OrigenVista_CalculaQuesitos;
	private TDescQuesitoLimites DescQuesitoLimites_CalculaQuesitos;
	private TQuesito QuesitoTmp_CalculaQuesitos;
	private TQuesitoPlanoCorte TQuesitoPlanoCorte_CalculaQuesitos;
	/// <summary>
	/// Sector occluders, the sector selection, the polygons being clipped and the wall occluders;
	/// every list holds pooled objects.
	/// </summary>
	private CDynamicSet<TDescOclusor> m_ListaOclusores;
	private CDynamicSet<TSectorProc> m_ListaSectores;
	private CDynamicSet<TQuesito> m_ListaCachos;
	private CDynamicSet<TDescParedOclusora> m_ListaPared;
	/// <summary>
	/// Written by CalculaObelisco and read by CreaQuesitoPadre, CreaQuesitoLimites and
	/// CreaQuesitoObelisco.
	/// </summary>
	private TDatosObelisco m_Obelisco;
	/// <summary>
	/// View triangle plus the inputs it was built from; CalculaQuesitos compares against them to
	/// decide whether to rebuild.
	/// </summary>
	private TDescQuesito m_DescQuesitoPadre;


	/// <summary>
	/// Each pool pairs with an index: objects below the index are in use by the current build and
	/// those at or above it are free for reuse.
	/// </summary>
	private List<TDescOclusor> m_TDescOclusor_cache;
	int m_TDescOclusor_cache_index = 0;
	private List<TSectorProc> m_TSectorProc_cache;
	int m_TSectorProc_cache_index = 0;
	private List<TDescParedOclusora> m_TDescParedOclusora_cache;
	int m_TDescParedOclusora_cache_index = 0;
	private List<TQuesito> m_TQuesito_cache;
	int m_TQuesito_cache_index = 0;

	private bool[] m_abBackFacing;
	private TQuesito QuesitoTmp_ClipCircularDeCachos;

	private TQuesito[] aWorkingQuesito_ClipOclusorDeCachos;
	private bool[] m_aQuesitoUsado;
	private TQuesito[] aWorkingQuesito_ClipOclusorParedesDeCachos;
	private bool[] m_aQuesitoUsado_ClipOclusorParedesDeCachos;
	private TQuesito QuesitoTmp_ClipSectorB;
	private TQuesito QuesitoTmp2_ClipSectorB;
	/// <summary>
	/// Scratch polygons for the sector-occluder split; QuesitoOcluido and QuesitoResto below serve
	/// the wall-occluder split.
	/// </summary>
	private TQuesito TmpQuesitoA_ClipSector;
	private TQuesito TmpQuesitoB_ClipSector;
	private TQuesito TmpQuesitoC_ClipSector;
	private bool[] abIn_ClipSector;
	private bool[] abIn_ClipSector2;
	private bool[] abIn_ClipSector3;
	private TQuesito QuesitoTmp_ClipSector;
	private TQuesito QuesitoOcluido_ClipSector;
	private TQuesito QuesitoResto_ClipSector;
	private bool[] m_abResInOutTable;
	private TOrigenVista OrigenVista_CalculaObelisco;
	private TDescQuesito QuesitoObelisco_ClipFormaObelisco;
	private TQuesito QuesitoTmp_ClipFormaObelisco;
	private TOrigenVista OrigenVista_ClipFormaObelisco;
}
