/// <summary>
/// Rebuilds, for sectors touched by dodgeable entities (CBicho or TVolColEspecial), the passable
/// wall pieces ("tramos") and the per-group constraint segments that describe them. RecalculaTramos
/// drives each pass in three stages. BorraDatosDeSectoresConEsquivablesCambiados first gathers
/// every entity linked to a changed one through shared sectors and clears the old data. For each
/// gathered entity, CalculaLambdasParedesDeBichoActual then records where its collision volume
/// crosses walls as sorted lambdas, and CalculaTramosPared turns those into tramos. Finally
/// AgrupaTramosConectables and GeneraRestriccionesSector group the tramos of each recalculated
/// sector into constraint segments. The stages share visit marks on sectors, walls and entities,
/// the per-pass stamp m_uNumVisita and the entity being processed in m_EsquivableActual, so Init
/// must run before any pass.
/// </summary>
public class CCreadorTramosPared
{
	/// <summary>
	/// True only between a successful Init and the next End; End does nothing while it is false.
	/// </summary>
	private bool m_bOk;

	/// <summary>
	/// Visit stamp for entities. It goes up once per gathering pass, so any stamp from an earlier
	/// pass counts as unvisited and each entity enters the gathered sets at most once per pass.
	/// BorraVars resets it to 1.
	/// </summary>
	private uint m_uNumVisita;

	/// <summary>
	/// One entry per wall that received at least one lambda in the current pass. The wall's visit
	/// flag marks that it already has an entry, and the set is emptied at the start of each
	/// recalculation.
	/// </summary>
	private CDynamicSet<TParedAfectada> m_pParedesAfectadas;

	/// <summary>
	/// Sectors that currently hold tramos built by this class. Their tramos are destroyed when a
	/// later pass finds them affected, and all of them on End.
	/// </summary>
	private CDynamicSet<TSector> m_pSectoresImplicados;

	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListPtrIterator<TVolColEspecial> m_TVolColEspecial_Iter = new CLinkedListPtrIterator<TVolColEspecial>();

	private CDynamicSetIterator<TAlgoEsquivable> m_TAlgoEsquivable_Set_Iter = new CDynamicSetIterator<TAlgoEsquivable>();

	/// <summary>
	/// Reusable scratch set of sectors whose walls were found fully inside the current polygon
	/// volume, so they may be covered without any traced edge entering them.
	/// </summary>
	private CDynamicSet<TSector> m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal = new CDynamicSet<TSector>(8);

	private CTraceline m_Tl_CalculaLambdasParedesVolumenPoligonal = new CTraceline();

	/// <summary>
	/// Scratch table for the tramos of one wall. CalculaTramosPared fills it and then copies it
	/// into a set of exact size.
	/// </summary>
	private TTramoPared[] TablaTramosPared = new TTramoPared[100];

	/// <summary>
	/// Synthetic lambda at 0 that opens a tramo at the wall start when the first sorted lambda
	/// closes one.
	/// </summary>
	private TLambdaPared LambdaInicialPared = new TLambdaPared();

	/// <summary>
	/// Scratch list of gap segments for one group. It is copied into an exactly sized array when
	/// the group is stored.
	/// </summary>
	private TSegmento2[] M_Restricciones_GeneraRestriccionesGrupo = Arrays.NewArray<TSegmento2>(10);

	private CDynamicSet<TSector> m_tempSectorSet = new CDynamicSet<TSector>(8);

	private CLinkedListPtrIterator<TSector> m_TSector_Iter = new CLinkedListPtrIterator<TSector>();

	private TAlgoEsquivable m_EsquivableActual = new TAlgoEsquivable();

	/// <summary>
	/// Sectors flagged during this pass by ConsideraBichoEsquivableSobreSector. The flag test there
	/// makes sure each sector is queued only once.
	/// </summary>
	private CDynamicSet<TSector> m_SectoresARecalcularEsteTick = new CDynamicSet<TSector>();

	/// <summary>
	/// The two bicho sets and the two volume sets below form double buffers for the expansion in
	/// BorraDatosDeSectoresConEsquivablesCambiados. They are swapped each round and both are empty
	/// again when the round ends.
	/// </summary>
	private CDynamicSet<CBicho> m_BichosImplicados1 = new CDynamicSet<CBicho>();

	private CDynamicSet<CBicho> m_BichosImplicados2 = new CDynamicSet<CBicho>();

	private CDynamicSet<TVolColEspecial> m_VolEspImplicados1 = new CDynamicSet<TVolColEspecial>();

	private CDynamicSet<TVolColEspecial> m_VolEspImplicados2 = new CDynamicSet<TVolColEspecial>();

	/// <summary>
	/// Entities that stopped being dodgeable. They stay listed so the next pass still clears the
	/// sectors they had covered, and RecalculaTramos empties both lists once a pass has work to do.
	/// </summary>
	private CLinkedListPtr<CBicho> m_BichosEliminables = new CLinkedListPtr<CBicho>();

	private CLinkedListPtr<TVolColEspecial> m_VolEspEliminables = new CLinkedListPtr<TVolColEspecial>();

	private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_Bicho_IterRO = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

	private CLinkedListPtrIterator<CBicho> m_Bicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListIterator<TVolColEspecial> m_IterVolEsp_Iter = new CLinkedListIterator<TVolColEspecial>();

	private CLinkedListPtrIterator<TVolColEspecial> m_IterVolEspElim_Iter = new CLinkedListPtrIterator<TVolColEspecial>();

	/// <summary>
	/// Output of the gathering step: every bicho and special volume whose tramos are rebuilt this
	/// pass.
	/// </summary>
	private CDynamicSet<CBicho> m_CjtoBichos_TemporalEnFuncion_RecalculaTramos = new CDynamicSet<CBicho>();

	private CDynamicSet<TVolColEspecial> m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos = new CDynamicSet<TVolColEspecial>();

	public CCreadorTramosPared()
	{
		m_CjtoBichos_TemporalEnFuncion_RecalculaTramos.Init(12);
		m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos.Init(12);
		// A fresh instance is not usable until Init succeeds.
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	/// <summary>
	/// Returns 0 on success and 1 otherwise. It first ends any previous state, so calling it twice
	/// rebuilds from scratch.
	/// </summary>
	public int Init()
	{
		End();
		BorraVars();
		m_pParedesAfectadas = new CDynamicSet<TParedAfectada>(200);
		if (m_pParedesAfectadas != null)
		{
			m_pSectoresImplicados = new CDynamicSet<TSector>(8);
			m_bOk = true;
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		// Only a successfully initialised instance owns sector tramos to destroy, so a second End
		// is harmless.
		if (IsOk())
		{
			DestruyeTramosActuales();
			m_pParedesAfectadas = null;
			m_pSectoresImplicados = null;
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Runs one recalculation pass. If no entity needs regenerating, it returns early and the
	/// existing tramos stay as they were.
	/// </summary>
	public void RecalculaTramos()
	{
		m_CjtoBichos_TemporalEnFuncion_RecalculaTramos.Vacia();
		m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos.Vacia();
		BorraDatosDeSectoresConEsquivablesCambiados(m_CjtoBichos_TemporalEnFuncion_RecalculaTramos, m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos);
		// Nothing was gathered, so every sector keeps its current tramos and the eliminable lists
		// stay pending.
		if (m_CjtoBichos_TemporalEnFuncion_RecalculaTramos.Cuenta() <= 0 && m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos.Cuenta() <= 0)
		{
			return;
		}
		m_BichosEliminables.End();
		m_VolEspEliminables.End();
		m_pParedesAfectadas.Vacia();
		m_SectoresARecalcularEsteTick.Vacia();
		// Wall visit flags mean "already has an entry in m_pParedesAfectadas" for
		// AnadeLambdaVolumen, so they must be cleared before any lambda is added.
		ResetVisitaParedesMapas();
		CBicho[] aBichos = m_CjtoBichos_TemporalEnFuncion_RecalculaTramos.m_paElementos;
		int i = 0;
		for (int count = m_CjtoBichos_TemporalEnFuncion_RecalculaTramos.Cuenta(); i < count; i++)
		{
			CBicho cBicho = aBichos[i];
			// Only bichos whose list-state flags include the bit tested here get new lambdas. The
			// other gathered bichos only take part in the clearing step.
			if (cBicho != null && (cBicho.GetEstadoListas().GetFlags() & 32u) != 0)
			{
				m_EsquivableActual.Init(cBicho);
				// Sector visit marks are reset per entity, so each entity's traversal covers its
				// own sectors even if an earlier entity already visited them. Wall marks are not
				// reset, so lambdas from several entities pile up on the same wall.
				cBicho.GetSector().GetMapa().ResetVisitaSectores();
				CalculaLambdasParedesDeBichoActual();
				// Records the position and angle the tramos were built for.
				cBicho.SetTramoUbicacion(cBicho.GetPos(), cBicho.GetAngulo());
			}
		}
		TVolColEspecial[] aVolEsp = m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos.m_paElementos;
		int j = 0;
		for (int count = m_CjtoVolEsp_TemporalEnFuncion_RecalculaTramos.Cuenta(); j < count; j++)
		{
			TVolColEspecial tVolColEspecial = aVolEsp[j];
			if (tVolColEspecial != null && tVolColEspecial.EsEsquivable())
			{
				m_EsquivableActual.Init(tVolColEspecial);
				if (m_EsquivableActual.GetSectorCercano() != null)
				{
					// A volume registered only in its secondary sector takes its map from there.
					CMapa cMapa = ((tVolColEspecial.pSector != null) ? tVolColEspecial.pSector : tVolColEspecial.pSectorSecundario).GetMapa();
					if (cMapa != null)
					{
						cMapa.ResetVisitaSectores();
						CalculaLambdasParedesDeBichoActual();
						tVolColEspecial.vPosTramosCreados = tVolColEspecial.vPos;
						tVolColEspecial.AngTramosCreados.Set(tVolColEspecial.tAng);
					}
				}
			}
		}
		// Each affected wall now holds lambdas from all entities crossing it. Converting the walls
		// only after every entity has run means a wall's tramos reflect all of them at once.
		TParedAfectada[] aParedesAfectadas = m_pParedesAfectadas.m_paElementos;
		int k = 0;
		for (int count = m_pParedesAfectadas.Cuenta(); k < count; k++)
		{
			TParedAfectada pParedAfectada = aParedesAfectadas[k];
			CalculaTramosPared(pParedAfectada);
		}
		// Sectors are grouped only after their walls have final tramos. Walls with no lambdas get
		// a whole-wall tramo inside AgrupaTramosConectables.
		TSector[] aSectores = m_SectoresARecalcularEsteTick.m_paElementos;
		int l = 0;
		for (int count = m_SectoresARecalcularEsteTick.Cuenta(); l < count; l++)
		{
			TSector tSector = aSectores[l];
			if (tSector != null)
			{
				AgrupaTramosConectables(tSector);
				GeneraRestriccionesSector(tSector);
				m_pSectoresImplicados.Inserta(tSector);
			}
		}
	}

	/// <summary>
	/// Forces the bicho to regenerate and takes it off the eliminable list, removing only the first
	/// matching entry, if there is one.
	/// </summary>
	public void NotificaNuevoEsquivable(CBicho pElBicho)
	{
		pElBicho.FuerzaRegenaracionTramos();
		m_CBicho_Iter.Set(m_BichosEliminables, _bFF: true);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			if ((CBicho)m_CBicho_Iter == pElBicho)
			{
				m_CBicho_Iter.BorraAct();
				break;
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
	}

	/// <summary>
	/// Keeps the bicho listed so the next pass clears the sectors it covered, even though it no
	/// longer appears among the dodgeable bichos.
	/// </summary>
	public void NotificaEliminacionEsquivable(CBicho pElBicho)
	{
		pElBicho.FuerzaRegenaracionTramos();
		m_BichosEliminables.Inserta(pElBicho);
	}

	public void NotificaNuevoEsquivable(TVolColEspecial pElVolEsp)
	{
		pElVolEsp.FuerzaRegeneracionTramos();
		m_TVolColEspecial_Iter.Set(m_VolEspEliminables, _bFF: true);
		while (!m_TVolColEspecial_Iter.IsAtEnd)
		{
			if ((TVolColEspecial)m_TVolColEspecial_Iter == pElVolEsp)
			{
				m_TVolColEspecial_Iter.BorraAct();
				break;
			}
			m_TVolColEspecial_Iter++;
		}
		m_TVolColEspecial_Iter.End();
	}

	public void NotificaEliminacionEsquivable(TVolColEspecial pElVolEsp)
	{
		pElVolEsp.FuerzaRegeneracionTramos();
		m_VolEspEliminables.Inserta(pElVolEsp);
	}

	/// <summary>
	/// Fills the two output sets with the transitive closure of changed entities. An entity is
	/// included if it shares a sector with one already included, because a sector's tramos combine
	/// all entities registered on it. Sectors visited during this walk lose their tramos.
	/// </summary>
	private void BorraDatosDeSectoresConEsquivablesCambiados(CDynamicSet<CBicho> pCjtoBichos, CDynamicSet<TVolColEspecial> pCjtoVolEsp)
	{
		// A new stamp makes every entity unvisited for this pass without touching each of them.
		m_uNumVisita++;
		CDynamicSet<CBicho> bichosPrevios = m_BichosImplicados1;
		CDynamicSet<CBicho> bichosNuevos = m_BichosImplicados2;
		CDynamicSet<TVolColEspecial> volEspPrevios = m_VolEspImplicados1;
		CDynamicSet<TVolColEspecial> volEspNuevos = m_VolEspImplicados2;
		ObtieneBichosInicialesARecalcular(bichosNuevos, volEspNuevos);
		if (bichosNuevos.Cuenta() <= 0 && volEspNuevos.Cuenta() <= 0)
		{
			return;
		}
		// Sector visit marks here mean "already scanned during expansion", so each sector's
		// entities are read only once.
		Globals.g_pMundo.GetMundoSectores().GetMapa(0).ResetVisitaSectores();
		TrasvasaBichos(pCjtoBichos, bichosNuevos);
		TrasvasaVolEsp(pCjtoVolEsp, volEspNuevos);
		// Each round swaps the buffers, so the entities found last round become the input. Their
		// previously trameado sectors are then scanned for entities not yet stamped. The loop
		// stops when a round finds nothing new. For example, A changes, B shares a sector with A,
		// and C shares one with B: round one finds B, round two finds C, and round three finds
		// nothing.
		do
		{
			GlobalMembers.Swap(ref bichosPrevios, ref bichosNuevos);
			GlobalMembers.Swap(ref volEspPrevios, ref volEspNuevos);
			ExpandeBichos(bichosPrevios, bichosNuevos, volEspNuevos);
			ExpandeVolumenesEspeciales(volEspPrevios, volEspNuevos, bichosNuevos);
			TrasvasaBichos(pCjtoBichos, bichosNuevos);
			bichosPrevios.Vacia();
			TrasvasaVolEsp(pCjtoVolEsp, volEspNuevos);
			volEspPrevios.Vacia();
		}
		while (!(bichosNuevos.Cuenta() <= 0 && volEspNuevos.Cuenta() <= 0));
		CBicho[] aBichos = pCjtoBichos.m_paElementos;
		int i = 0;
		for (int count = pCjtoBichos.Cuenta(); i < count; i++)
		{
			// These lists are rebuilt by ConsideraBichoEsquivableSobreSector while the lambdas are
			// recalculated.
			aBichos[i].GetpListaSectoresTrameados().End();
		}
		TVolColEspecial[] aVolEsp = pCjtoVolEsp.m_paElementos;
		int j = 0;
		for (int count = pCjtoVolEsp.Cuenta(); j < count; j++)
		{
			aVolEsp[j].SectoresTrameados.End();
		}
		if (m_pSectoresImplicados.Cuenta() <= 0)
		{
			return;
		}
		TSector[] aSectores = m_pSectoresImplicados.m_paElementos;
		int numSectores = m_pSectoresImplicados.Cuenta();
		int k = 0;
		// Sectors not visited during expansion are untouched by any changed entity and keep their
		// tramos. A null slot is also removed. After a removal, k stays put and numSectores drops,
		// so that slot is examined again.
		while (k < numSectores)
		{
			TSector tSector = aSectores[k];
			if (tSector != null && !tSector.EstaVisitado())
			{
				k++;
				continue;
			}
			DestruyeTramosSector(tSector);
			m_pSectoresImplicados.RemoveIndex(k, false);
			numSectores--;
		}
	}

	private void DestruyeTramosActuales()
	{
		TSector[] aSectores = m_pSectoresImplicados.m_paElementos;
		int i = 0;
		for (int count = m_pSectoresImplicados.Cuenta(); i < count; i++)
		{
			TSector pSector = aSectores[i];
			DestruyeTramosSector(pSector);
		}
		m_pSectoresImplicados.Vacia();
	}

	private void DestruyeTramosSector(TSector pSector)
	{
		pSector.BorraTramos();
		// Clears flag 0x400000, the same value as 4194304, which
		// ConsideraBichoEsquivableSobreSector tests before queuing a sector.
		pSector.DesactivaFlags(4194304u);
	}

	private void TrasvasaBichos(CDynamicSet<CBicho> pBichosDestination, CDynamicSet<CBicho> pBichosSource)
	{
		CBicho[] aBichos = pBichosSource.m_paElementos;
		int i = 0;
		for (int count = pBichosSource.Cuenta(); i < count; i++)
		{
			CBicho cBicho = aBichos[i];
			pBichosDestination.Inserta(cBicho);
		}
	}

	private void TrasvasaVolEsp(CDynamicSet<TVolColEspecial> pVolEspDestination, CDynamicSet<TVolColEspecial> pVolEspSource)
	{
		TVolColEspecial[] aVolEsp = pVolEspSource.m_paElementos;
		int i = 0;
		for (int count = pVolEspSource.Cuenta(); i < count; i++)
		{
			TVolColEspecial pElem = aVolEsp[i];
			pVolEspDestination.Inserta(pElem);
		}
	}

	/// <summary>
	/// A wall with both endpoints inside the polygon gets an empty tramo set, meaning no part of it
	/// is passable. AgrupaTramosConectables fills only walls whose set is null, so such a wall
	/// stays empty. The twin wall gets the same treatment, and its sector is recorded as possibly
	/// covered entirely.
	/// </summary>
	private void DetectaSectoresTotalmenteEclipsados(TSector pSector, CPolygonRegion2 pPoly, CDynamicSet<TSector> pPresuntosEclipsados)
	{
		for (uint i = 0u; i < pSector.GetNumParedes(); i++)
		{
			TPared tPared = pSector.GetPared(i);
			if (pPoly.IsInside(tPared.GetCoordInicial()) && pPoly.IsInside(tPared.GetCoordFinal()))
			{
				if (tPared.pConjuntoTramosPasables == null)
				{
					tPared.pConjuntoTramosPasables = new CDynamicSet<TTramoPared>(1);
				}
				if (tPared.GetGemela() != null && tPared.GetGemela().pConjuntoTramosPasables == null)
				{
					pPresuntosEclipsados.Inserta(tPared.GetOtroSector());
					tPared.GetGemela().pConjuntoTramosPasables = new CDynamicSet<TTramoPared>(1);
				}
			}
		}
	}

	/// <summary>
	/// Collects the sector's registered entities that do not yet carry the current stamp and stamps
	/// them, so duplicates across sectors are skipped.
	/// </summary>
	private void ObtieneEsquivablesEnSector(TSector pSector, CDynamicSet<CBicho> pBichosOut, CDynamicSet<TVolColEspecial> pVolEspOut)
	{
		m_TAlgoEsquivable_Set_Iter.Set(pSector.m_pEntesEsquivables, false);
		while (!m_TAlgoEsquivable_Set_Iter.IsAtEnd)
		{
			TAlgoEsquivable tAlgoEsquivable = m_TAlgoEsquivable_Set_Iter;
			if (tAlgoEsquivable.EsUnBicho())
			{
				if (!tAlgoEsquivable.GetBicho().EstaVisitadoTramos(m_uNumVisita))
				{
					pBichosOut.Inserta(tAlgoEsquivable.GetBicho());
					tAlgoEsquivable.GetBicho().SetVisitadoTramos(m_uNumVisita);
				}
			}
			else if (!tAlgoEsquivable.GetVolEspecial().EstaVisitado(m_uNumVisita))
			{
				pVolEspOut.Inserta(tAlgoEsquivable.GetVolEspecial());
				tAlgoEsquivable.GetVolEspecial().SetVisitado(m_uNumVisita);
			}
			m_TAlgoEsquivable_Set_Iter++;
		}
		m_TAlgoEsquivable_Set_Iter.End();
	}

	/// <summary>
	/// Works on m_EsquivableActual, which the caller must set first. Entities without a nearby
	/// sector or a collision volume, and shapes other than cylinder and polygon, add no lambdas.
	/// </summary>
	private void CalculaLambdasParedesDeBichoActual()
	{
		if (m_EsquivableActual.GetSectorCercano() == null)
		{
			return;
		}
		CVolColision volColision = m_EsquivableActual.GetVolColision();
		if (volColision != null)
		{
			switch (volColision.GetFormaVolumen())
			{
			case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
				CalculaLambdasParedesVolumenCilindrico(m_EsquivableActual);
				break;
			case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
				CalculaLambdasParedesVolumenPoligonal(m_EsquivableActual);
				break;
			}
		}
	}

	/// <summary>
	/// Walks each polygon edge from its previous vertex to its current vertex, tracing the edge
	/// through the sectors it crosses. Every crossed wall gets a lambda tagged with the edge index.
	/// Each sector reached is marked visited, checked for fully covered walls and registered with
	/// the entity.
	/// </summary>
	private void CalculaLambdasParedesVolumenPoligonal(TAlgoEsquivable _tvol)
	{
		CVolColisionPoligonal cVolColisionPoligonal = (CVolColisionPoligonal)_tvol.GetVolColision();
		TSector sector = _tvol.GetSectorCercano();
		CMapa cMapa = sector.GetMapa();
		if (cMapa == null)
		{
			return;
		}
		CPolygonRegion2 cPolygonRegion = cVolColisionPoligonal.GetPolyMundo(_tvol.GetPosicion(), _tvol.GetAngulo());
		m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal.Vacia();
		// The previous vertex starts as the last one, so the first edge is the closing edge from
		// the last vertex to vertex 0.
		TVector2 pPos2 = cPolygonRegion.GetEdge(cPolygonRegion.GetNEdges() - 1).vPos;
		TVector3 posicionCercana = _tvol.GetPosicionCercana();
		TSector tSector = cMapa.FindSectorDirec(posicionCercana, pPos2, sector);
		bool haySectorPrevio = tSector != null;
		if (m_EsquivableActual.GetBicho() != null && m_EsquivableActual.GetBicho().GetMotor() != null)
		{
			// Clears the bicho's auto-transfer sector before any traced sector can set it.
			m_EsquivableActual.GetBicho().GetMotor().EstasEnSectorAutotransfer(null);
		}
		for (uint j = 0u; j < cPolygonRegion.GetNEdges(); j++)
		{
			TVector2 pPos = cPolygonRegion.GetEdge(j).vPos;
			TVector2 outValue = default(TVector2);
			GlobalMembers.SubVector(ref outValue, pPos, pPos2);
			int iIndexArista;
			// Edge numbering matches CalcPuntosArista: edge i runs from vertex i to vertex i+1. So
			// the edge ending at vertex 0 has the index of the last vertex, for example 3 in a
			// 4-edge polygon.
			if (j == 0)
			{
				iIndexArista = (int)cPolygonRegion.GetNEdges() - 1;
			}
			else
			{
				iIndexArista = (int)j - 1;
			}
			TSector tSector2 = cMapa.FindSectorDirec(posicionCercana, pPos, sector);
			bool haySector = tSector2 != null;
			// When the previous vertex lies in a sector, the trace runs forward along the edge and
			// crossings get bSalida true. When only the current vertex does, the trace runs
			// backward and crossings get bSalida false. When neither does, the edge adds nothing.
			if (haySectorPrevio)
			{
				if (tSector.EsAutoTransferVehiculos() && m_EsquivableActual.GetBicho() != null && m_EsquivableActual.GetBicho().GetMotor() != null)
				{
					m_EsquivableActual.GetBicho().GetMotor().EstasEnSectorAutotransfer(tSector);
				}
				if (!tSector.EstaVisitado())
				{
					tSector.SetVisitado();
					DetectaSectoresTotalmenteEclipsados(tSector, cPolygonRegion, m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal);
					ConsideraBichoEsquivableSobreSector(_tvol, tSector);
				}
				m_Tl_CalculaLambdasParedesVolumenPoligonal.Init(pPos2, pPos, tSector);
				while (m_Tl_CalculaLambdasParedesVolumenPoligonal.NoChoqueYDestinoNoAlcanzado())
				{
					if (!m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual().EstaVisitado())
					{
						m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual().SetVisitado();
						DetectaSectoresTotalmenteEclipsados(m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual(), cPolygonRegion, m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal);
						ConsideraBichoEsquivableSobreSector(_tvol, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual());
					}
					CortaAristaConPared(pPos2, outValue, (uint)iIndexArista, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetPared(), bSalida: true);
				}
				// A trace that stops before its destination has hit a wall, and that wall is cut
				// as well.
				if (!m_Tl_CalculaLambdasParedesVolumenPoligonal.GetResult())
				{
					// The lambda is always computed against the edge from the previous vertex,
					// whichever direction was traced.
					CortaAristaConPared(pPos2, outValue, (uint)iIndexArista, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetPared(), bSalida: true);
				}
			}
			else if (haySector)
			{
				if (tSector2.EsAutoTransferVehiculos() && m_EsquivableActual.GetBicho() != null && m_EsquivableActual.GetBicho().GetMotor() != null)
				{
					m_EsquivableActual.GetBicho().GetMotor().EstasEnSectorAutotransfer(tSector2);
				}
				if (!tSector2.EstaVisitado())
				{
					tSector2.SetVisitado();
					DetectaSectoresTotalmenteEclipsados(tSector2, cPolygonRegion, m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal);
					ConsideraBichoEsquivableSobreSector(_tvol, tSector2);
				}
				m_Tl_CalculaLambdasParedesVolumenPoligonal.Init(pPos, pPos2, tSector2);
				while (m_Tl_CalculaLambdasParedesVolumenPoligonal.NoChoqueYDestinoNoAlcanzado())
				{
					if (!m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual().EstaVisitado())
					{
						m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual().SetVisitado();
						DetectaSectoresTotalmenteEclipsados(m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual(), cPolygonRegion, m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal);
						ConsideraBichoEsquivableSobreSector(_tvol, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetSectorActual());
					}
					CortaAristaConPared(pPos2, outValue, (uint)iIndexArista, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetPared(), bSalida: false);
				}
				if (!m_Tl_CalculaLambdasParedesVolumenPoligonal.GetResult())
				{
					CortaAristaConPared(pPos2, outValue, (uint)iIndexArista, m_Tl_CalculaLambdasParedesVolumenPoligonal.GetPared(), bSalida: false);
				}
			}
			tSector = tSector2;
			pPos2 = pPos;
			haySectorPrevio = haySector;
		}
		// Registers the entity on its own sector if no traced edge reached it, for example when
		// the polygon lies inside that sector.
		if (_tvol.GetSector() != null && !_tvol.GetSector().EstaVisitado())
		{
			ConsideraBichoEsquivableSobreSector(_tvol, _tvol.GetSector());
		}
		// Registers the entity on sectors behind fully covered walls that no edge trace entered.
		TSector[] aSectores = m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal.m_paElementos;
		int i = 0;
		for (int count = m_PresuntosEclipsados_CalculaLambdasParedesVolumenPoligonal.Cuenta(); i < count; i++)
		{
			TSector tSectorEclipsado = aSectores[i];
			if (!tSectorEclipsado.EstaVisitado())
			{
				ConsideraBichoEsquivableSobreSector(_tvol, tSectorEclipsado);
				tSectorEclipsado.SetVisitado();
			}
		}
	}

	/// <summary>
	/// Visits sectors breadth-first from the entity's sector, moving into a neighbour only across a
	/// wall the circle cuts. Walls fully inside the circle become unpassable, and cut walls get
	/// lambdas with no edge index.
	/// </summary>
	private void CalculaLambdasParedesVolumenCilindrico(TAlgoEsquivable _tVol)
	{
		CVolColisionCilindro cVolColisionCilindro = (CVolColisionCilindro)_tVol.GetVolColision();
		if (_tVol.GetSector().GetMapa() == null)
		{
			return;
		}
		CDynamicSet<TSector> cDynamicSet = new CDynamicSet<TSector>(8);
		float radio = cVolColisionCilindro.GetRadio();
		float radioCuadrado = radio * radio;
		// Fixed queue of 20 slots. A sector can be queued more than once through different walls,
		// and the visited check at dequeue skips the repeats.
		TSector[] aPendientes = new TSector[20];
		uint numEncolados = 0u;
		uint numVisitados = 0u;
		aPendientes[numEncolados++] = _tVol.GetSector();
		while (numVisitados < numEncolados)
		{
			TSector tSector = aPendientes[numVisitados++];
			if (tSector.EstaVisitado())
			{
				continue;
			}
			tSector.SetVisitado();
			ConsideraBichoEsquivableSobreSector(_tVol, tSector);
			for (uint j = 0u; j < tSector.GetNumParedes(); j++)
			{
				TPared tPared = tSector.GetPared(j);
				if (CVolColision.SiPuntoDentroDeCirculo(tPared.GetCoordInicial(), _tVol.GetPosicion(), radioCuadrado) && CVolColision.SiPuntoDentroDeCirculo(tPared.GetCoordFinal(), _tVol.GetPosicion(), radioCuadrado))
				{
					if (tPared.pConjuntoTramosPasables == null)
					{
						tPared.pConjuntoTramosPasables = new CDynamicSet<TTramoPared>(1);
					}
					if (tPared.GetGemela() != null && tPared.GetGemela().pConjuntoTramosPasables == null)
					{
						cDynamicSet.Inserta(tPared.GetOtroSector());
						tPared.GetGemela().pConjuntoTramosPasables = new CDynamicSet<TTramoPared>(1);
					}
				}
				float px = 0f;
				float px2 = 0f;
				// Only results with bit 4 set are used, and only when the other side exists and is
				// unvisited. px and px2 are positions along the wall. A circle covering the wall
				// from 0.4 to 0.7 adds 0.4 as a tramo end and 0.7 as a tramo start, which leaves
				// [0,0.4] and [0.7,1] passable. A cut at or beyond a wall endpoint adds no lambda.
				if ((Geometry.geom2d_points_intersect_segment_circle(tPared.GetCoordInicial().x, tPared.GetCoordInicial().y, tPared.VecPared.x, tPared.VecPared.y, _tVol.GetPosicion().x, _tVol.GetPosicion().y, radio, ref px, ref px2) & 4) != 0 && tPared.GetOtroSector() != null && !tPared.GetOtroSector().EstaVisitado())
				{
					if (px > 0f)
					{
						AnadeLambdaVolumen(tPared, px, bSalida: false);
					}
					if (px2 < 1f)
					{
						AnadeLambdaVolumen(tPared, px2, bSalida: true);
					}
					aPendientes[numEncolados++] = tPared.GetOtroSector();
				}
			}
		}
		aPendientes = null;
		TSector[] aSectores = cDynamicSet.m_paElementos;
		int i = 0;
		for (int count = cDynamicSet.Cuenta(); i < count; i++)
		{
			TSector tSectorCubierto = aSectores[i];
			if (!tSectorCubierto.EstaVisitado())
			{
				ConsideraBichoEsquivableSobreSector(_tVol, tSectorCubierto);
				tSectorCubierto.SetVisitado();
			}
		}
	}

	/// <summary>
	/// Stores the position along the wall where the polygon edge crosses it, together with the edge
	/// index, so CalcPuntosArista can later recover the edge endpoints.
	/// </summary>
	private void CortaAristaConPared(TVector2 pInicioEdge, TVector2 pVecEdge, uint iIndexArista, TPared pPared, bool bSalida)
	{
		float outValue = 0f;
		Geometry.geom2d_point_intersect_segment_segment_only_lambda(pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, pPared.VecPared.x, pPared.VecPared.y, pInicioEdge.x, pInicioEdge.y, pVecEdge.x, pVecEdge.y, ref outValue);
		AnadeLambdaVolumen(pPared, outValue, bSalida, (int)iIndexArista);
	}

	/// <summary>
	/// Adds the cut to the wall's lambda list, creating the wall's entry the first time it is seen
	/// this pass. It then mirrors the cut on the twin wall.
	/// </summary>
	private void AnadeLambdaVolumen(TPared pPared, float fLambdaCorte, bool bSalida, int iAristaPoly = -1)
	{
		CDynamicSet<TLambdaPared> cDynamicSet;
		// An unvisited wall has no entry yet. A visited one is found by a linear search.
		if (!pPared.EstaVisitada())
		{
			TParedAfectada tParedAfectada = new TParedAfectada();
			tParedAfectada.pPared = pPared;
			tParedAfectada.pConjuntoLambdas = new CDynamicSet<TLambdaPared>(8);
			m_pParedesAfectadas.Inserta(tParedAfectada);
			pPared.SetVisitada();
			cDynamicSet = tParedAfectada.pConjuntoLambdas;
		}
		else
		{
			cDynamicSet = BuscaTParedAfectada(pPared).pConjuntoLambdas;
		}
		TLambdaPared pElem = new TLambdaPared();
		pElem.fLambda = fLambdaCorte;
		pElem.bLambdaComienzoTramo = bSalida;
		// Remembers which entity caused the cut, so tramo ends can later be matched to entities
		// when groups are split.
		pElem.EnteResponsable.Init(m_EsquivableActual);
		pElem.iIndiceAristaPoly = iAristaPoly;
		cDynamicSet.Inserta(pElem);
		if (pPared.GetGemela() == null)
		{
			return;
		}
		if (!pPared.GetGemela().EstaVisitada())
		{
			TParedAfectada tParedAfectadaGemela = new TParedAfectada();
			tParedAfectadaGemela.pPared = pPared.GetGemela();
			tParedAfectadaGemela.pConjuntoLambdas = new CDynamicSet<TLambdaPared>(8);
			m_pParedesAfectadas.Inserta(tParedAfectadaGemela);
			pPared.GetGemela().SetVisitada();
			cDynamicSet = tParedAfectadaGemela.pConjuntoLambdas;
		}
		else
		{
			cDynamicSet = BuscaTParedAfectada(pPared.GetGemela()).pConjuntoLambdas;
		}
		TLambdaPared pLambdaGemela = new TLambdaPared();
		// The twin runs the opposite way, so the same point sits at 1 - lambda and a start becomes
		// an end. For example, a start at 0.3 is an end at 0.7 on the twin.
		pLambdaGemela.fLambda = 1f - fLambdaCorte;
		pLambdaGemela.bLambdaComienzoTramo = !bSalida;
		pLambdaGemela.EnteResponsable.Init(m_EsquivableActual);
		pLambdaGemela.iIndiceAristaPoly = iAristaPoly;
		cDynamicSet.Inserta(pLambdaGemela);
	}

	/// <summary>
	/// Gives every untouched wall a single whole-wall tramo in group 0. Each dodgeable on the
	/// sector then splits the groups, and the group ids it assigns start at 1 and count up within
	/// this sector.
	/// </summary>
	private void AgrupaTramosConectables(TSector pSector)
	{
		uint pGrupoActual = 1u;
		for (uint i = 0u; i < pSector.GetNumParedes(); i++)
		{
			TPared tPared = pSector.GetPared(i);
			if (tPared.pConjuntoTramosPasables == null)
			{
				tPared.pConjuntoTramosPasables = new CDynamicSet<TTramoPared>(1);
				TTramoPared pElem = new TTramoPared
				{
					PosIni = tPared.GetCoordInicial(),
					PosFin = tPared.GetCoordFinal(),
					uIdGrupo = 0u
				};
				tPared.pConjuntoTramosPasables.Inserta(pElem);
			}
		}
		m_TAlgoEsquivable_Set_Iter.Set(pSector.m_pEntesEsquivables, false);
		while (!m_TAlgoEsquivable_Set_Iter.IsAtEnd)
		{
			TAlgoEsquivable esq = m_TAlgoEsquivable_Set_Iter;
			SplitGrupoPorBicho(pSector, esq, ref pGrupoActual);
			m_TAlgoEsquivable_Set_Iter++;
		}
		m_TAlgoEsquivable_Set_Iter.End();
	}

	/// <summary>
	/// Sorts the wall's lambdas and pairs each start lambda with the next lambda to form a passable
	/// tramo. A trailing start runs to the wall end, and a leading end implies a start at 0. For
	/// example, {0.4 end, 0.7 start} gives [0,0.4] and [0.7,1], while {0.7 start} alone gives only
	/// [0.7,1]. The wall always has at least one lambda here, because entries are created only when
	/// a lambda is added.
	/// </summary>
	private void CalculaTramosPared(TParedAfectada ParedAfectada)
	{
		int numTramos = 0;
		TPared pPared = ParedAfectada.pPared;
		CDynamicSet<TLambdaPared> cDynamicSet = ParedAfectada.pConjuntoLambdas;
		SortLambdas(cDynamicSet);
		int iLambda = 0;
		TLambdaPared tLambdaPared;
		int numRestantes = cDynamicSet.Cuenta();
		if (!cDynamicSet.GetElem(iLambda).bLambdaComienzoTramo)
		{
			LambdaInicialPared.bLambdaComienzoTramo = true;
			LambdaInicialPared.fLambda = 0f;
			tLambdaPared = LambdaInicialPared;
		}
		else
		{
			tLambdaPared = cDynamicSet.GetElem(iLambda);
			iLambda++;
			numRestantes--;
		}
		while (numRestantes > 0)
		{
			if (tLambdaPared.bLambdaComienzoTramo)
			{
				TTramoPared tTramo = new TTramoPared();
				GlobalMembers.AddScaledVector(ref tTramo.PosIni, pPared.GetCoordInicial(), pPared.VecPared, tLambdaPared.fLambda);
				GlobalMembers.AddScaledVector(ref tTramo.PosFin, pPared.GetCoordInicial(), pPared.VecPared, cDynamicSet.GetElem(iLambda).fLambda);
				// Each tramo end keeps the entity responsible for it. Ends at a polygon edge also
				// get that edge's vertices.
				tTramo.ExtremoInicial.Init(tLambdaPared.EnteResponsable);
				tTramo.iIndexAristaPolyIni = tLambdaPared.iIndiceAristaPoly;
				if (tTramo.ExtremoInicial.IsOk() && tTramo.iIndexAristaPolyIni != -1)
				{
					// At a tramo start, the edge's first vertex becomes the interior point and its
					// next vertex the exterior point.
					CalcPuntosArista(tTramo.ExtremoInicial, tTramo.iIndexAristaPolyIni, ref tTramo.vec2PuntoInteriorInicio, ref tTramo.vec2PuntoExteriorInicio);
				}
				tTramo.ExtremoFinal.Init(cDynamicSet.GetElem(iLambda).EnteResponsable);
				tTramo.iIndexAristaPolyFin = cDynamicSet.GetElem(iLambda).iIndiceAristaPoly;
				if (tTramo.ExtremoFinal.IsOk() && tTramo.iIndexAristaPolyFin != -1)
				{
					// At a tramo end the order is reversed: the edge's first vertex is the
					// exterior point and its next vertex the interior one.
					CalcPuntosArista(tTramo.ExtremoFinal, tTramo.iIndexAristaPolyFin, ref tTramo.vec2PuntoExteriorFin, ref tTramo.vec2PuntoInteriorFin);
				}
				tTramo.uIdGrupo = 0u;
				TablaTramosPared[numTramos++] = tTramo;
			}
			tLambdaPared = cDynamicSet.GetElem(iLambda);
			iLambda++;
			numRestantes--;
		}
		// The last lambda seen opens a tramo that runs to the wall end and has no entity at its
		// far end.
		if (tLambdaPared.bLambdaComienzoTramo)
		{
			TTramoPared tTramoFinal = new TTramoPared();
			GlobalMembers.AddScaledVector(ref tTramoFinal.PosIni, pPared.GetCoordInicial(), pPared.VecPared, tLambdaPared.fLambda);
			tTramoFinal.PosFin = pPared.GetCoordFinal();
			tTramoFinal.ExtremoInicial.Init(tLambdaPared.EnteResponsable);
			tTramoFinal.iIndexAristaPolyIni = tLambdaPared.iIndiceAristaPoly;
			if (tTramoFinal.ExtremoInicial.IsOk() && tTramoFinal.iIndexAristaPolyIni != -1)
			{
				CalcPuntosArista(tTramoFinal.ExtremoInicial, tTramoFinal.iIndexAristaPolyIni, ref tTramoFinal.vec2PuntoInteriorInicio, ref tTramoFinal.vec2PuntoExteriorInicio);
			}
			tTramoFinal.ExtremoFinal.Init();
			tTramoFinal.iIndexAristaPolyFin = -1;
			tTramoFinal.uIdGrupo = 0u;
			TablaTramosPared[numTramos++] = tTramoFinal;
		}
		CDynamicSet<TTramoPared> cjtoTramos = new CDynamicSet<TTramoPared>(numTramos);
		// Replaces any previous tramo set on the wall with the newly computed one.
		pPared.pConjuntoTramosPasables = cjtoTramos;
		for (int i = 0; i < numTramos; i++)
		{
			cjtoTramos.Inserta(TablaTramosPared[i]);
		}
	}

	/// <summary>
	/// Walks the sector's tramos as one cycle. Starting at each tramo that begins at this entity,
	/// it moves every following tramo that shares the start tramo's old group into a new group,
	/// stopping at the tramo that ends at this entity. It repeats for the next tramo that starts at
	/// the entity until the search returns to where it began.
	/// </summary>
	private void SplitGrupoPorBicho(TSector pSector, TAlgoEsquivable _tVolEsq, ref uint puSiguienteGrupo)
	{
		int piIndiceTramoBusqueda = 0;
		TPared pPared = pSector.GetParedes()[0];
		TPared pPrimeraParedConTramos = null;
		// Searches at most one full round of walls, in the sector's next-wall order from wall 0,
		// for the first wall that has tramos. If none has any, there is nothing to split.
		for (uint i = 0u; i < pSector.GetNumParedes(); i++)
		{
			if (pPrimeraParedConTramos != null)
			{
				break;
			}
			if (pPared.pConjuntoTramosPasables != null && pPared.pConjuntoTramosPasables.Cuenta() > 0)
			{
				pPrimeraParedConTramos = pPared;
			}
			pPared = pSector.GetSiguientePared(pPared);
		}
		if (pPrimeraParedConTramos == null)
		{
			return;
		}
		TPared ppParedBusqueda = pPrimeraParedConTramos;
		TTramoPared tTramoPared = BuscaInicioGrupoBicho(ref ppParedBusqueda, ref piIndiceTramoBusqueda, pPrimeraParedConTramos, piIndiceTramoBusqueda, _tVolEsq);
		if (tTramoPared == null)
		{
			return;
		}
		pPared = ppParedBusqueda;
		int iTramo = piIndiceTramoBusqueda;
		do
		{
			uint uIdGrupo = tTramoPared.uIdGrupo;
			tTramoPared.uIdGrupo = puSiguienteGrupo;
			ObtieneSiguienteParedYTramo(ref pPared, ref iTramo);
			// The loop condition tests the tramo just relabelled, so the tramo ending at the
			// entity joins the new group before the walk stops.
			while ((pPared != ppParedBusqueda || piIndiceTramoBusqueda != iTramo) && !tTramoPared.ExtremoFinal.EsIgualQue(_tVolEsq))
			{
				tTramoPared = pPared.pConjuntoTramosPasables.GetpElem(iTramo);
				if (tTramoPared.uIdGrupo == uIdGrupo)
				{
					tTramoPared.uIdGrupo = puSiguienteGrupo;
				}
				ObtieneSiguienteParedYTramo(ref pPared, ref iTramo);
			}
			puSiguienteGrupo++;
			tTramoPared = BuscaInicioGrupoBicho(ref pPared, ref iTramo, ppParedBusqueda, piIndiceTramoBusqueda, _tVolEsq);
		}
		while (tTramoPared != null && (pPared != ppParedBusqueda || piIndiceTramoBusqueda != iTramo));
	}

	/// <summary>
	/// Returns the first tramo whose start belongs to the entity, checking the current position
	/// before advancing. It stops after one full cycle at the given first wall and tramo, and
	/// returns null if none is found. The ref arguments are left at the found tramo, or at the stop
	/// point otherwise.
	/// </summary>
	private TTramoPared BuscaInicioGrupoBicho(ref TPared ppParedBusqueda, ref int piIndiceTramoBusqueda, TPared pPrimeraParedConTramo, int iIndicePrimerTramo, TAlgoEsquivable _tVolEsq)
	{
		TTramoPared tTramoPared = ppParedBusqueda.pConjuntoTramosPasables.GetpElem(piIndiceTramoBusqueda);
		bool encontrado = tTramoPared.ExtremoInicial.EsIgualQue(_tVolEsq);
		if (!encontrado)
		{
			ObtieneSiguienteParedYTramo(ref ppParedBusqueda, ref piIndiceTramoBusqueda);
			while (!encontrado && (piIndiceTramoBusqueda != iIndicePrimerTramo || pPrimeraParedConTramo != ppParedBusqueda))
			{
				tTramoPared = ppParedBusqueda.pConjuntoTramosPasables.GetpElem(piIndiceTramoBusqueda);
				encontrado = tTramoPared.ExtremoInicial.EsIgualQue(_tVolEsq);
				if (!encontrado)
				{
					ObtieneSiguienteParedYTramo(ref ppParedBusqueda, ref piIndiceTramoBusqueda);
				}
			}
		}
		if (!encontrado)
		{
			return null;
		}
		return tTramoPared;
	}

	/// <summary>
	/// Gathers the distinct group ids over all tramos of the sector in a 10-slot array. It then
	/// replaces the sector's group list and builds one entry per group.
	/// </summary>
	private void GeneraRestriccionesSector(TSector pSector)
	{
		uint[] aIdGrupos = new uint[10];
		uint numGrupos = 0u;
		for (uint j = 0u; j < pSector.GetNumParedes(); j++)
		{
			CDynamicSet<TTramoPared> pConjuntoTramosPasables = pSector.GetPared(j).pConjuntoTramosPasables;
			if (pConjuntoTramosPasables == null)
			{
				continue;
			}
			for (int i = 0; i < pConjuntoTramosPasables.Cuenta(); i++)
			{
				TTramoPared pElem = pConjuntoTramosPasables.GetpElem(i);
				bool yaEsta = false;
				for (uint k = 0u; k < numGrupos && !yaEsta; k++)
				{
					yaEsta = aIdGrupos[k] == pElem.uIdGrupo;
				}
				if (!yaEsta)
				{
					aIdGrupos[numGrupos++] = pElem.uIdGrupo;
				}
			}
		}
		pSector.m_pGruposTramos = new CDynamicSet<TInfoGrupoTramos>(1);
		for (uint l = 0u; l < numGrupos; l++)
		{
			GeneraRestriccionesGrupo(pSector, aIdGrupos[l]);
		}
	}

	/// <summary>
	/// Finds the group's first tramo in wall-index order. It then walks the tramo cycle once, and
	/// wherever the previous tramo of the group ends at a point other than the next one's start, it
	/// records a segment bridging the gap. Returning to the first tramo also closes the gap from
	/// the last tramo back to the first. For example, tramos ending at (1,1) and next starting at
	/// (2,1) yield the segment (1,1)-(2,1), while touching tramos yield nothing.
	/// </summary>
	private void GeneraRestriccionesGrupo(TSector pSector, uint uIdGrupo)
	{
		bool encontrado = false;
		TTramoPared tTramoPared = null;
		uint numRestricciones = 0u;
		int iRestriccion = 0;
		uint iPared = 0u;
		TPared tPared = pSector.GetPared(0u);
		int iTramoInicial = -1;
		while (!encontrado && iPared < pSector.GetNumParedes())
		{
			tPared = pSector.GetPared(iPared);
			CDynamicSet<TTramoPared> pConjuntoTramosPasables = tPared.pConjuntoTramosPasables;
			if (pConjuntoTramosPasables != null)
			{
				for (int i = 0; i < pConjuntoTramosPasables.Cuenta() && !encontrado; i++)
				{
					tTramoPared = pConjuntoTramosPasables.GetpElem(i);
					encontrado = tTramoPared.uIdGrupo == uIdGrupo;
					if (encontrado)
					{
						iTramoInicial = i;
					}
				}
			}
			if (!encontrado)
			{
				iPared++;
			}
		}
		_ = tTramoPared.PosIni;
		TVector2 posFin = tTramoPared.PosFin;
		TPared ppParedBusqueda = tPared;
		int piIndiceTramoBusqueda = iTramoInicial;
		do
		{
			ObtieneSiguienteParedYTramo(ref ppParedBusqueda, ref piIndiceTramoBusqueda);
			TTramoPared tTramoSiguiente = ppParedBusqueda.pConjuntoTramosPasables.GetpElem(piIndiceTramoBusqueda);
			if (tTramoSiguiente.uIdGrupo != uIdGrupo)
			{
				continue;
			}
			// Points are compared exactly, so only tramos sharing an identical endpoint count as
			// connected.
			if (posFin.x != tTramoSiguiente.PosIni.x || posFin.y != tTramoSiguiente.PosIni.y)
			{
				M_Restricciones_GeneraRestriccionesGrupo[iRestriccion].P0.x = posFin.x;
				M_Restricciones_GeneraRestriccionesGrupo[iRestriccion].P0.y = posFin.y;
				M_Restricciones_GeneraRestriccionesGrupo[iRestriccion].P1.x = tTramoSiguiente.PosIni.x;
				M_Restricciones_GeneraRestriccionesGrupo[iRestriccion].P1.y = tTramoSiguiente.PosIni.y;
				iRestriccion++;
				numRestricciones++;
			}
			posFin = tTramoSiguiente.PosFin;
		}
		while (ppParedBusqueda != tPared || piIndiceTramoBusqueda != iTramoInicial);
		TInfoGrupoTramos tInfoGrupoTramos = new TInfoGrupoTramos();
		tInfoGrupoTramos.uIdGrupo = uIdGrupo;
		// Stamps the group with the map's current visit number.
		tInfoGrupoTramos.uNumVisita = pSector.GetMapa().GetNumVisita();
		tInfoGrupoTramos.uNumRestricciones = numRestricciones;
		if (numRestricciones > 0)
		{
			tInfoGrupoTramos.pRestricciones = Arrays.NewArray<TSegmento2>(numRestricciones);
			for (uint j = 0u; j < numRestricciones; j++)
			{
				tInfoGrupoTramos.pRestricciones[j].P0 = M_Restricciones_GeneraRestriccionesGrupo[j].P0;
				tInfoGrupoTramos.pRestricciones[j].P1 = M_Restricciones_GeneraRestriccionesGrupo[j].P1;
			}
		}
		else
		{
			tInfoGrupoTramos.pRestricciones = null;
		}
		pSector.m_pGruposTramos.Inserta(tInfoGrupoTramos);
	}

	/// <summary>
	/// Queues the sector for recalculation the first time it is reached in a pass. It then adds a
	/// new TAlgoEsquivable initialised from the entity to the sector's entity set. It also appends
	/// the sector to the entity's trameado list, which the expansion of the next pass walks.
	/// </summary>
	private void ConsideraBichoEsquivableSobreSector(TAlgoEsquivable _Vol, TSector pSector)
	{
		if ((pSector.GetFlags() & 0x400000) == 0)
		{
			pSector.ActivaFlags(4194304u);
			m_SectoresARecalcularEsteTick.Inserta(pSector);
		}
		if (pSector.m_pEntesEsquivables == null)
		{
			pSector.m_pEntesEsquivables = new CDynamicSet<TAlgoEsquivable>(1);
		}
		TAlgoEsquivable tAlgoEsquivable = new TAlgoEsquivable();
		if (tAlgoEsquivable != null)
		{
			tAlgoEsquivable.Init(_Vol);
			pSector.m_pEntesEsquivables.Inserta(tAlgoEsquivable);
		}
		CLinkedListPtr<TSector> cLinkedListPtr = null;
		cLinkedListPtr = ((!tAlgoEsquivable.EsUnBicho()) ? tAlgoEsquivable.GetVolEspecial().SectoresTrameados : tAlgoEsquivable.GetBicho().GetpListaSectoresTrameados());
		cLinkedListPtr.Inserta(pSector);
	}

	/// <summary>
	/// Seeds the gathering from four sources: dodgeable bichos flagged for regeneration, eliminable
	/// bichos, dodgeable special volumes flagged for regeneration, and eliminable volumes. Each
	/// newly stamped entity also pulls in every entity already registered on the sectors under its
	/// current volume, so neighbours at its new position are rebuilt too.
	/// </summary>
	private void ObtieneBichosInicialesARecalcular(CDynamicSet<CBicho> pBichosOut, CDynamicSet<TVolColEspecial> pVolEspOut)
	{
		m_Bicho_IterRO.Set(Globals.g_pMundo.GetListaBichosEsquivables(), true);
		while (!m_Bicho_IterRO.IsAtEnd)
		{
			CBicho cBicho = m_Bicho_IterRO;
			if (cBicho != null && cBicho.ProvocaRegenacionTramos() && !cBicho.EstaVisitadoTramos(m_uNumVisita))
			{
				pBichosOut.Inserta(cBicho);
				cBicho.SetVisitadoTramos(m_uNumVisita);
				m_tempSectorSet.Vacia();
				CVolColision.CalcSectoresBajoVolumen(cBicho.GetVolColision(), cBicho.GetPos(), cBicho.GetSector(), cBicho.GetAngulo(), m_tempSectorSet);
				TSector[] aSectores = m_tempSectorSet.m_paElementos;
				int i = 0;
				for (int count = m_tempSectorSet.Cuenta(); i < count; i++)
				{
					TSector tSector = aSectores[i];
					if (tSector.m_pEntesEsquivables != null)
					{
						ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
					}
				}
			}
			m_Bicho_IterRO++;
		}
		m_Bicho_IterRO.End();
		m_Bicho_Iter.Set(m_BichosEliminables, true);
		while (!m_Bicho_Iter.IsAtEnd)
		{
			CBicho cBichoEliminable = m_Bicho_Iter;
			if (cBichoEliminable != null && !cBichoEliminable.EstaVisitadoTramos(m_uNumVisita))
			{
				pBichosOut.Inserta(cBichoEliminable);
				cBichoEliminable.SetVisitadoTramos(m_uNumVisita);
				m_tempSectorSet.Vacia();
				CVolColision.CalcSectoresBajoVolumen(cBichoEliminable.GetVolColision(), cBichoEliminable.GetPos(), cBichoEliminable.GetSector(), cBichoEliminable.GetAngulo(), m_tempSectorSet);
				TSector[] aSectores = m_tempSectorSet.m_paElementos;
				int j = 0;
				for (int count = m_tempSectorSet.Cuenta(); j < count; j++)
				{
					TSector tSector = aSectores[j];
					if (tSector.m_pEntesEsquivables != null)
					{
						ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
					}
				}
			}
			m_Bicho_Iter++;
		}
		m_Bicho_Iter.End();
		m_IterVolEsp_Iter.Set(Globals.g_pMundo.GetListaVolColisionEspecial(), true);
		while (!m_IterVolEsp_Iter.IsAtEnd)
		{
			TVolColEspecial tVolColEspecial = m_IterVolEsp_Iter;
			if (tVolColEspecial != null && tVolColEspecial.EsEsquivable() && tVolColEspecial.ProvocaRegenacionTramos() && !tVolColEspecial.EstaVisitado(m_uNumVisita))
			{
				pVolEspOut.Inserta(tVolColEspecial);
				tVolColEspecial.SetVisitado(m_uNumVisita);
				m_tempSectorSet.Vacia();
				if (tVolColEspecial.pSector != null)
				{
					CVolColision.CalcSectoresBajoVolumen(tVolColEspecial.pVolCol, tVolColEspecial.vPos, tVolColEspecial.pSector, tVolColEspecial.tAng, m_tempSectorSet);
				}
				else if (tVolColEspecial.pSectorSecundario != null)
				{
					// A volume with no primary sector is placed through its secondary sector. The
					// first polygon vertex reachable from the secondary position gives the
					// starting sector for the sectors under the polygon. If no vertex is found, no
					// sectors are collected.
					CPolygonRegion2 cPolygonRegion = ((CVolColisionPoligonal)tVolColEspecial.pVolCol).GetPolyMundo(tVolColEspecial.vPos, tVolColEspecial.tAng);
					TSector tSectorHallado = null;
					CMapa cMapa = tVolColEspecial.pSectorSecundario.GetMapa();
					for (uint n = 0u; n < cPolygonRegion.GetNEdges() && tSectorHallado == null; n++)
					{
						tSectorHallado = cMapa.FindSectorDirec(tVolColEspecial.vPosSecundaria, cPolygonRegion.GetVertex(n), tVolColEspecial.pSectorSecundario);
					}
					if (tSectorHallado != null)
					{
						CVolColision.CalcSectoresBajoPoligono(cPolygonRegion, tSectorHallado, m_tempSectorSet);
					}
				}
				TSector[] aSectores = m_tempSectorSet.m_paElementos;
				int numSectores = m_tempSectorSet.Cuenta();
				for (int k = 0; k < numSectores; k++)
				{
					TSector tSector = aSectores[k];
					if (tSector.m_pEntesEsquivables != null)
					{
						ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
					}
				}
			}
			m_IterVolEsp_Iter++;
		}
		m_IterVolEsp_Iter.End();
		m_IterVolEspElim_Iter.Set(m_VolEspEliminables, true);
		while (!m_IterVolEspElim_Iter.IsAtEnd)
		{
			TVolColEspecial tVolEspEliminable = m_IterVolEspElim_Iter;
			if (tVolEspEliminable != null && !tVolEspEliminable.EstaVisitado(m_uNumVisita))
			{
				pVolEspOut.Inserta(tVolEspEliminable);
				tVolEspEliminable.SetVisitado(m_uNumVisita);
				m_tempSectorSet.Vacia();
				CVolColision.CalcSectoresBajoVolumen(tVolEspEliminable.pVolCol, tVolEspEliminable.vPos, tVolEspEliminable.pSector, tVolEspEliminable.tAng, m_tempSectorSet);
				TSector[] aSectores = m_tempSectorSet.m_paElementos;
				int l = 0;
				for (int count = m_tempSectorSet.Cuenta(); l < count; l++)
				{
					TSector tSector = aSectores[l];
					if (tSector.m_pEntesEsquivables != null)
					{
						ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
					}
				}
			}
			m_IterVolEspElim_Iter++;
		}
		m_IterVolEspElim_Iter.End();
	}

	/// <summary>
	/// Selection sort by ascending lambda. 1E+08 is above any lambda, and a strict comparison keeps
	/// the first of equal values. For example, [0.7,0.2,0.5] becomes [0.2,0.7,0.5] and then
	/// [0.2,0.5,0.7].
	/// </summary>
	private void SortLambdas(CDynamicSet<TLambdaPared> pLambdasPared)
	{
		int numLambdas = pLambdasPared.Cuenta();
		if (numLambdas <= 1)
		{
			return;
		}
		for (int i = 0; i < numLambdas - 1; i++)
		{
			float fMinLambda = 1E+08f;
			TLambdaPared pLambdaI = pLambdasPared.GetpElem(i);
			int iMin = i;
			for (int j = i; j < numLambdas; j++)
			{
				TLambdaPared pLambdaJ = pLambdasPared.GetpElem(j);
				if (pLambdaJ.fLambda < fMinLambda)
				{
					fMinLambda = pLambdaJ.fLambda;
					iMin = j;
				}
			}
			if (iMin == i)
			{
				continue;
			}
			TLambdaPared elem = pLambdasPared.GetElem(iMin);
			pLambdasPared.SetElem(iMin, pLambdaI);
			pLambdasPared.SetElem(i, elem);
		}
	}

	/// <summary>
	/// Linear search returning null if absent. Callers use it only for walls whose visit flag shows
	/// an entry was added this pass.
	/// </summary>
	private TParedAfectada BuscaTParedAfectada(TPared pPared)
	{
		for (int i = 0; i < m_pParedesAfectadas.Cuenta(); i++)
		{
			TParedAfectada tParedAfectada = m_pParedesAfectadas.GetpElem(i);
			if (tParedAfectada.pPared == pPared)
			{
				return tParedAfectada;
			}
		}
		return null;
	}

	/// <summary>
	/// Resets wall visit flags only on map 0, and does nothing if that map is missing.
	/// </summary>
	private void ResetVisitaParedesMapas()
	{
		CMapa cMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(0);
		cMapa?.ResetVisitaParedes();
	}

	/// <summary>
	/// Fills p0 and p1 with the start and end vertices of a polygon edge, wrapping the last edge to
	/// vertex 0. With 4 edges, edge 3 gives vertices 3 and 0. For non-polygon volumes or a negative
	/// index, the outputs are left unchanged.
	/// </summary>
	private void CalcPuntosArista(TAlgoEsquivable _tEsq, int iArista, ref TVector2 p0, ref TVector2 p1)
	{
		if (iArista >= 0 && _tEsq.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_POLIGONAL)
		{
			CPolygonRegion2 cPolygonRegion = ((CVolColisionPoligonal)_tEsq.GetVolColision()).GetPolyMundo(_tEsq.GetPosicion(), _tEsq.GetAngulo());
			uint nEdges = cPolygonRegion.GetNEdges();
			p0 = cPolygonRegion.GetVertex((uint)iArista);
			p1 = cPolygonRegion.GetVertex((uint)(((uint)iArista >= nEdges - 1) ? 0 : (iArista + 1)));
		}
	}

	private void BorraVars()
	{
		m_pSectoresImplicados = null;
		m_uNumVisita = 1u;
	}

	/// <summary>
	/// Scans the sectors each input bicho was registered on in the previous pass. Each sector is
	/// scanned only once per gathering pass, and its unstamped entities go into the output sets.
	/// </summary>
	private void ExpandeBichos(CDynamicSet<CBicho> pBichosIn, CDynamicSet<CBicho> pBichosOut, CDynamicSet<TVolColEspecial> pVolEspOut)
	{
		CBicho[] aBichos = pBichosIn.m_paElementos;
		int i = 0;
		for (int count = pBichosIn.Cuenta(); i < count; i++)
		{
			CBicho cBicho = aBichos[i];
			m_TSector_Iter.Set(cBicho.GetpListaSectoresTrameados(), true);
			while (!m_TSector_Iter.IsAtEnd)
			{
				TSector tSector = m_TSector_Iter;
				if (!tSector.EstaVisitado())
				{
					tSector.SetVisitado();
					ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
				}
				m_TSector_Iter++;
			}
			m_TSector_Iter.End();
		}
	}

	private void ExpandeVolumenesEspeciales(CDynamicSet<TVolColEspecial> pVolEspIn, CDynamicSet<TVolColEspecial> pVolEspOut, CDynamicSet<CBicho> pBichosOut)
	{
		TVolColEspecial[] aVolEsp = pVolEspIn.m_paElementos;
		int i = 0;
		for (int count = pVolEspIn.Cuenta(); i < count; i++)
		{
			TVolColEspecial tVolColEspecial = aVolEsp[i];
			m_TSector_Iter.Set(tVolColEspecial.SectoresTrameados, true);
			while (!m_TSector_Iter.IsAtEnd)
			{
				TSector tSector = m_TSector_Iter;
				if (!tSector.EstaVisitado())
				{
					tSector.SetVisitado();
					ObtieneEsquivablesEnSector(tSector, pBichosOut, pVolEspOut);
				}
				m_TSector_Iter++;
			}
			m_TSector_Iter.End();
		}
	}

	/// <summary>
	/// Advances to the next tramo in the sector's cycle. Past a wall's last tramo, it moves along
	/// the sector's walls, skipping those with no tramos, and restarts at index 0. At least one
	/// wall of the sector must have tramos, since the search only stops at such a wall.
	/// </summary>
	private static void ObtieneSiguienteParedYTramo(ref TPared ppPared, ref int piTramo)
	{
		piTramo++;
		CDynamicSet<TTramoPared> pConjuntoTramosPasables = ppPared.pConjuntoTramosPasables;
		if ((uint)pConjuntoTramosPasables.Cuenta() > (uint)piTramo)
		{
			return;
		}
		do
		{
			ppPared = ppPared.pSector.GetSiguientePared(ppPared);
		}
		while (ppPared.pConjuntoTramosPasables == null || ppPared.pConjuntoTramosPasables.Cuenta() == 0);
		piTramo = 0;
	}
}
