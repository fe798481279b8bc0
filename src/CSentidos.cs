/*
 * Gathers a patrol's perceptions into prioritized events each frame: sightings of creatures and
 * dummies, heard sound logs, messages and the newest footprint each become a CEvento taken from a
 * reusable pool and are added to m_llEventos unless the creature is ignored or an equal event is
 * already listed. PreRun then adds the footprint event, drops events matching the timed ignore
 * list, sorts by priority and derives the target list. Callers pop events with
 * DameYSacaEventoInteresante, and PostRun runs the footprint manager and empties both lists so the
 * pool can be reused. The public Cumple predicates test a creature, dummy or sound log, and
 * several of them act rather than filter. Init must come before LigaEntePatrulla, since Init
 * clears the linked patrol.
 */
using System;
using System.Collections.Generic;

public class CSentidos
{
	/// <summary>
	/// Footprint processing runs before the lists are emptied; after VaciaListas every pooled event
	/// may be handed out again, so nothing from this frame should be held past this call.
	/// </summary>
	public void PostRun()
	{
		this.m_GestorPisadasVistas.Run();
		this.VaciaListas();
	}

	/// <summary>
	/// Any of the three sets may be null and is then skipped; sets are walked from the last element
	/// to the first, and each sighting or sound yields at most one new event.
	/// </summary>
	public void VeoYOigo(CDynamicSet<TBichoViendose> pBichosVistos, CDynamicSet<TDummyViendose> pDummiesVistos, CLinkedListPtr<TSonLog> pCjtoSonLogOidos)
	{
		this.getNewCached_Evento();
		if (pBichosVistos != null)
		{
			int iBicho = pBichosVistos.Cuenta();
			while (iBicho-- != 0)
			{
				CBicho pBicho = pBichosVistos.GetpElem(iBicho).pBicho;
				TDescriptorPosicion descPos = pBichosVistos.GetpElem(iBicho).DescPos;
				if (pBicho != null)
				{
					this.VeoBicho(pBicho, descPos);
				}
			}
		}
		if (pDummiesVistos != null)
		{
			int iDummy = pDummiesVistos.Cuenta();
			while (iDummy-- != 0)
			{
				TDescriptorPosicion descPos2 = pDummiesVistos.GetpElem(iDummy).DescPos;
				this.VeoDummy(pDummiesVistos.GetpElem(iDummy).pDummy, descPos2);
			}
		}
		if (pCjtoSonLogOidos != null)
		{
			// The shared iterator is positioned on the list and released with End afterwards so
			// the next call can reuse it.
			this.m_TSonLog_Iter.Set(pCjtoSonLogOidos, true);
			while (!this.m_TSonLog_Iter.IsAtEnd)
			{
				this.OigoSonido(this.m_TSonLog_Iter);
				this.m_TSonLog_Iter++;
			}
			this.m_TSonLog_Iter.End();
		}
	}

	public void VeoTarget(CTargetVisto pTargetVisto)
	{
		// The pool event is taken before the checks, so a rejected sighting still uses up a slot
		// until VaciaListas resets the pool.
		CEvento Ev = this.getNewCached_Evento();
		// Init returning zero means the event was built; ignored creatures and events already
		// listed, as EstaInsertado compares them, are not added.
		if (!this.m_llBichosIgnorados.EstaInsertado(pTargetVisto.GetBicho()) && Ev.Init(pTargetVisto, this) == 0 && !this.m_llEventos.EstaInsertado(Ev))
		{
			this.m_llEventos.Inserta(Ev);
		}
	}

	public void VeoBicho(CBicho pBicho, TDescriptorPosicion pDescPos)
	{
		CEvento Ev = this.getNewCached_Evento();
		if (!this.m_llBichosIgnorados.EstaInsertado(pBicho) && Ev.Init(pBicho, this, pDescPos) == 0 && !this.m_llEventos.EstaInsertado(Ev))
		{
			this.m_llEventos.Inserta(Ev);
		}
	}

	/// <summary>
	/// TipoEvento indexes m_abIgnoro directly, so only type values 0 to 52 fit.
	/// </summary>
	public void SetIgnoraTipo(CEvento.TTipoEvento TipoEvento, bool bIgnorar)
	{
		this.m_abIgnoro[(int)TipoEvento] = bIgnorar;
	}

	public void IgnoraBicho(CBicho pBicho)
	{
		this.m_llBichosIgnorados.Inserta(pBicho);
	}

	public void IgnoraEvento(CEvento Evento)
	{
		CEvento pObj = new CEvento();
		// A new event outside the pool is copied from the given one, so VaciaListas never
		// recycles it.
		pObj.Init(Evento);
		this.m_llEventosIgnorados.Inserta(pObj);
	}

	/// <summary>
	/// The threshold is capped at the priority of OIGO_NO_IGNORABLE; because Ignoro uses a strict
	/// less-than, that type is never ignored by priority, only by its flag.
	/// </summary>
	public void IgnoraPrioridad(uint uPri)
	{
		uint priNoIgnorable = CSentidos.Ev2Pri(CEvento.TTipoEvento.OIGO_NO_IGNORABLE);
		this.m_uPrioridadIgnorada = ((uPri < priNoIgnorable) ? uPri : priNoIgnorable);
	}

	public uint GetPrioridadIgnorada()
	{
		return this.m_uPrioridadIgnorada;
	}

	/// <summary>
	/// With Ev2Pri, type 40 has priority 12, so a threshold of 15 ignores it and a threshold of 12
	/// does not; a threshold of zero ignores nothing by priority.
	/// </summary>
	public bool Ignoro(CEvento.TTipoEvento Evento)
	{
		return CSentidos.Ev2Pri(Evento) < this.m_uPrioridadIgnorada || this.m_abIgnoro[(int)Evento];
	}

	public CEvento DameYSacaEventoInteresante()
	{
		// result starts as a pool event and is handed by reference to SacaPrimero, which takes the
		// head of m_llEventos; VaciaListas leaves one blank event at the start.
		CEvento result = this.getNewCached_Evento();
		this.m_llEventos.SacaPrimero(ref result);
		return result;
	}

	public CLinkedList<CTargetVisto> GetTargets()
	{
		return this.m_llTargets;
	}

	public void OrdenaTargets(CLinkedList<CTargetVisto>.pFnOrdenacionMayorQue distancia)
	{
		// The list is reordered in place; GetTargets returns this same list, so callers see the
		// new order.
		this.m_llTargets.InsertedSort(distancia);
	}

	public bool CumpleCualquiera(CBicho pBicho)
	{
		return true;
	}

	/// <summary>
	/// Asks the creature for its state through message 83 and passes only when the reply is
	/// ST_HERIDO.
	/// </summary>
	public bool CumpleHerido(CBicho pBicho)
	{
		TMsgQueHaces tmsgQueHaces = new TMsgQueHaces();
		pBicho.RecibeMensaje(83, tmsgQueHaces);
		return tmsgQueHaces.Estado == TMsgQueHaces.TEstado.ST_HERIDO;
	}

	public bool CumpleEsposado(CBicho pBicho)
	{
		return false;
	}

	/// <summary>
	/// Side comes from the initial side value: 1 passes here, 0 in CumpleAliado, and 0 or 2 in
	/// CumpleAliadoONeutral.
	/// </summary>
	public bool CumpleAleman(CBicho pBicho)
	{
		return pBicho.GetTipoBandoInicial() == 1U;
	}

	public bool CumpleAlemanInteresante(CBicho pBicho)
	{
		return pBicho.GetFlagsVisibilidad().IsSet(10);
	}

	public bool CumpleAliado(CBicho pBicho)
	{
		return pBicho.GetTipoBandoInicial() == 0U;
	}

	public bool CumpleAliadoONeutral(CBicho pBicho)
	{
		return pBicho.GetTipoBandoInicial() == 0U || pBicho.GetTipoBandoInicial() == 2U;
	}

	/// <summary>
	/// Passes either when the creature is not in FST_ENTRANDO_HABITACULO or
	/// FST_SALIENDO_HABITACULO, has a sector, is uncovered or teatrillo mode is off, and the patrol
	/// is nervous, or, on its own, when EnRangoTrazaRoja finds a patrol member in range.
	/// </summary>
	public bool CumpleDescubiertoEspecialNoFacil(CBicho pBicho)
	{
		return pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO && pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO && pBicho.GetSector() != null && ((!pBicho.EstaACubierto() || !Globals.g_pParametrosGlobales.GetTeatrillo()) && this.m_pEntePatrulla.EstamosNerviosos()) || this.EnRangoTrazaRoja(pBicho);
	}

	/// <summary>
	/// Same state, sector and cover conditions as the non-easy check, but with the patrol calm and
	/// no member in range, so at one moment the two checks never both pass for one creature.
	/// </summary>
	public bool CumpleDescubiertoEspecialFacil(CBicho pBicho)
	{
		return pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO && pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO && pBicho.GetSector() != null && (!pBicho.EstaACubierto() || !Globals.g_pParametrosGlobales.GetTeatrillo()) && !this.m_pEntePatrulla.EstamosNerviosos() && !this.EnRangoTrazaRoja(pBicho);
	}

	public bool CumpleNoIgnorable(CBicho pBicho)
	{
		// Passes when mask 512 is clear in the creature's general flags.
		return !pBicho.GetFlags().IsSet(512U);
	}

	public bool CumplePuedeCogerse(CBicho pBicho)
	{
		return this.m_pEntePatrulla.PuedesCoger(pBicho);
	}

	public bool CumpleCadaverConocido(CBicho pBicho)
	{
		return this.m_llCadaveresVistos.EstaInsertado(pBicho);
	}

	/// <summary>
	/// Returns true only the first time a given side-1 creature is tested, since it is recorded at
	/// once and later calls return false; the German and allied variants share one record.
	/// </summary>
	public bool CumpleCadaverAlemanDesconocido(CBicho pBicho)
	{
		bool desconocido = false;
		if (this.CumpleAleman(pBicho))
		{
			desconocido = !this.CumpleCadaverConocido(pBicho);
			if (desconocido)
			{
				this.m_llCadaveresVistos.Inserta(pBicho);
			}
		}
		return desconocido;
	}

	public bool CumpleCadaverAliadoDesconocido(CBicho pBicho)
	{
		bool desconocido = false;
		if (this.CumpleAliado(pBicho))
		{
			desconocido = !this.CumpleCadaverConocido(pBicho);
			if (desconocido)
			{
				this.m_llCadaveresVistos.Inserta(pBicho);
			}
		}
		return desconocido;
	}

	/// <summary>
	/// Passes for a creature that is not dead or dying, has visibility flag 29 set and is, by
	/// reference, the last to have bitten any patrol member; the scan stops at the first match.
	/// </summary>
	public bool CumpleMorsaHostil(CBicho pBicho)
	{
		uint iPatrullero = 0U;
		uint cantPatrulleros = this.m_pEntePatrulla.GetCantPatrulleros();
		bool result = false;
		if (!pBicho.EstaMuertoOMuriendo() && pBicho.GetFlagsVisibilidad().IsSet(29))
		{
			while (iPatrullero < cantPatrulleros && !result)
			{
				if (object.ReferenceEquals(pBicho, this.m_pEntePatrulla.GetPatru(iPatrullero).GetUltimaMorsaQueMeMordio()))
				{
					result = true;
				}
				iPatrullero += 1U;
			}
		}
		return result;
	}

	/// <summary>
	/// Needs visibility flag 11; as in the discovery checks, cover only counts when teatrillo mode
	/// is on.
	/// </summary>
	public bool CumpleVehiculoInteresa(CBicho pBicho)
	{
		return pBicho.GetFlagsVisibilidad().IsSet(11) && (!pBicho.EstaACubierto() || !Globals.g_pParametrosGlobales.GetTeatrillo());
	}

	/// <summary>
	/// Passes when any patrol member currently holds this creature in its own sighting set, under
	/// the rank rules below.
	/// </summary>
	public bool CumpleDescubroEspiaYChica(CBicho pBicho)
	{
		uint iBicho = this.m_pEntePatrulla.GetCantBichos();
		bool result = false;
		// The loop counts down so iBicho - 1 stays in range, and it stops on the first match. SS
		// members match on any sighting, and rank-3 members only on a short-range one.
		for (; iBicho != 0U && !result; iBicho -= 1U)
		{
			CBicho bicho = this.m_pEntePatrulla.GetBicho(iBicho - 1U);
			if (bicho.EsAlemanSS())
			{
				CDynamicSet<TBichoViendose> conjuntoBichosViendose = bicho.GetVista().GetConjuntoBichosViendose();
				for (int iVisto = conjuntoBichosViendose.Cuenta(); iVisto != 0 && !result; iVisto--)
				{
					if (object.ReferenceEquals(conjuntoBichosViendose.GetpElem(iVisto - 1).pBicho, pBicho))
					{
						result = true;
					}
				}
			}
			else if (bicho.GetRango() == 3)
			{
				CDynamicSet<TBichoViendose> conjuntoBichosViendose2 = bicho.GetVista().GetConjuntoBichosViendose();
				for (int iVisto = conjuntoBichosViendose2.Cuenta(); iVisto != 0 && !result; iVisto--)
				{
					TBichoViendose tbichoViendose = conjuntoBichosViendose2.GetpElem(iVisto - 1);
					if (object.ReferenceEquals(tbichoViendose.pBicho, pBicho) && tbichoViendose.bRangoCorto)
					{
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Dummy overloads judge the creature that owns the dummy.
	/// </summary>
	public bool CumpleDescubiertoEspecialNoFacil(CDummy pDummy)
	{
		return this.CumpleDescubiertoEspecialNoFacil(pDummy.GetBicho());
	}

	public bool CumpleDescubiertoEspecialFacil(CDummy pDummy)
	{
		return this.CumpleDescubiertoEspecialFacil(pDummy.GetBicho());
	}

	public bool CumpleDescubroEspiaYChica(CDummy pDummy)
	{
		return this.CumpleDescubroEspiaYChica(pDummy.GetBicho());
	}

	public bool CumpleCualquiera(TSonLog pSonLog)
	{
		return true;
	}

	/// <summary>
	/// Sound log overloads judge the creature recorded in the log.
	/// </summary>
	public bool CumpleAleman(TSonLog pSonLog)
	{
		return this.CumpleAleman(pSonLog.pBicho);
	}

	public bool CumpleAliado(TSonLog pSonLog)
	{
		return this.CumpleAliado(pSonLog.pBicho);
	}

	public bool CumpleAliadoONeutral(TSonLog pSonLog)
	{
		return this.CumpleAliadoONeutral(pSonLog.pBicho);
	}

	/// <summary>
	/// Always fails; it only reports the footprint to the footprint manager, which PreRun turns
	/// into at most one event.
	/// </summary>
	public bool CumpleFiltraPisada(CBicho pBicho)
	{
		this.m_GestorPisadasVistas.VeoPisada(pBicho);
		return false;
	}

	/// <summary>
	/// Always returns false; its work is the side effect. For a side-1 creature with the interest
	/// flag that is not in this patrol, it asks through message 81 what the creature is doing and,
	/// in an aiming, shooting or HERIDO state toward a dummy or creature, reports that one as a
	/// sighted target through VeoTarget.
	/// </summary>
	public bool CumpleFiltraAlemanInteresante(CBicho pBicho)
	{
		if (this.CumpleAlemanInteresante(pBicho) && !this.m_pEntePatrulla.EsDeLaPatrulla(pBicho))
		{
			bool hayTarget = true;
			CTargetVisto pObj = new CTargetVisto();
			TMsgDimeLoQueHaces tmsgDimeLoQueHaces = new TMsgDimeLoQueHaces();
			pBicho.RecibeMensaje(81, tmsgDimeLoQueHaces);
			switch (tmsgDimeLoQueHaces.Estado)
			{
			case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_DUMMY:
			case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY:
			case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY:
				pObj.Asigna(tmsgDimeLoQueHaces.DummyVisto);
				break;
			case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_BICHO:
			case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO:
			case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO:
				pObj.Asigna(tmsgDimeLoQueHaces.BichoVisto);
				break;
			default:
				hayTarget = false;
				break;
			}
			if (hayTarget)
			{
				this.VeoTarget(pObj);
			}
		}
		return false;
	}

	public bool CumpleFiltraAlemanInteresante(CDummy pDummy)
	{
		return this.CumpleFiltraAlemanInteresante(pDummy.GetBicho());
	}

	public bool CumpleFiltraAlemanInteresante(TSonLog pSonLog)
	{
		// A log with a dummy is judged by the dummy's creature, otherwise by the log's own
		// creature.
		return this.CumpleFiltraAlemanInteresante((pSonLog.pDummy != null) ? pSonLog.pDummy.GetBicho() : pSonLog.pBicho);
	}

	/// <summary>
	/// Always returns false. For a window or door every creature in that opening's visible list is
	/// reported as seen, each at its own position; any other type does nothing.
	/// </summary>
	public bool CumpleFiltraTransfer(CBicho pTransfer)
	{
		CLinkedListPtr<CBicho> clinkedListPtr = null;
		TipoBicho tipoBicho = pTransfer.GetTipoBicho();
		if (tipoBicho != TipoBicho.TPB_VENTANA)
		{
			if (tipoBicho == TipoBicho.TPB_PUERTA)
			{
				clinkedListPtr = ((TInfoPuerta)pTransfer.GetInfoEspecial()).GetListaVisibles();
			}
		}
		else
		{
			clinkedListPtr = ((TInfoVentana)pTransfer.GetInfoEspecial()).GetListaVisibles();
		}
		if (clinkedListPtr != null)
		{
			this.m_CBicho_Iter.Set(clinkedListPtr, true);
			while (!this.m_CBicho_Iter.IsAtEnd)
			{
				TDescriptorPosicion descPos_INSTANCE = ((CBicho)this.m_CBicho_Iter).GetDescPos_INSTANCE();
				this.VeoBicho(this.m_CBicho_Iter, descPos_INSTANCE);
				this.m_CBicho_Iter++;
			}
			this.m_CBicho_Iter.End();
		}
		return false;
	}

	/// <summary>
	/// Sends message 184 to the creature and always passes.
	/// </summary>
	public bool CumpleMarcarTrampaFoso(CBicho pBicho)
	{
		pBicho.RecibeMensaje(184, null);
		return true;
	}

	/// <summary>
	/// End runs first so a repeated Init releases the lists, and BorraVars then clears flags,
	/// threshold and patrol link. Lists are set up in order, the first nonzero code stops the rest
	/// and is returned, and only on success is the event list seeded by VaciaListas.
	/// </summary>
	public int Init()
	{
		int result = 0;
		this.End();
		this.BorraVars();
		if (result == 0)
		{
			result = this.m_llEventos.Init();
		}
		if (result == 0)
		{
			result = this.m_llTargets.Init();
		}
		if (result == 0)
		{
			result = this.m_llEventosIgnorados.Init();
		}
		if (result == 0)
		{
			result = this.m_llBichosIgnorados.Init();
		}
		if (result == 0)
		{
			result = this.m_llCadaveresVistos.Init();
		}
		if (result == 0)
		{
			this.m_GestorPisadasVistas.Init();
		}
		this.m_bOk = (result == 0);
		if (this.m_bOk)
		{
			this.VaciaListas();
		}
		return result;
	}

	/// <summary>
	/// Does nothing unless the last Init succeeded, so a second call has no effect.
	/// </summary>
	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_GestorPisadasVistas.End();
			this.m_llEventos.End();
			this.m_llTargets.End();
			this.m_llBichosIgnorados.End();
			this.m_llCadaveresVistos.End();
			this.m_llEventosIgnorados.End();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public void RecibeMensaje(int iMensaje, object objParam)
	{
		CEvento Ev = this.getNewCached_Evento();
		if (Ev.Init(iMensaje, objParam, this) == 0 && !this.m_llEventos.EstaInsertado(Ev))
		{
			this.m_llEventos.Inserta(Ev);
		}
	}

	/// <summary>
	/// Must follow Init and any Serialise read, both of which reset the link to null; many
	/// predicates dereference m_pEntePatrulla.
	/// </summary>
	public int LigaEntePatrulla(CEntePatrulla pEntePatrulla)
	{
		this.m_pEntePatrulla = pEntePatrulla;
		return 0;
	}

	public void DesligaEntePatrulla()
	{
		this.m_pEntePatrulla = null;
	}

	/// <summary>
	/// The footprint event is added first so it is also filtered and sorted, ignored events are
	/// removed before sorting, and targets are built from the filtered list.
	/// </summary>
	public void PreRun()
	{
		this.ProcesaPisadaMasReciente();
		this.ProcesaEventosIgnorados();
		this.m_llEventos.InsertedSort(new CLinkedList<CEvento>.pFnOrdenacionMayorQue(CSentidos.mayorAMenorPrioridad));
		this.GeneraListaTargets();
	}

	/// <summary>
	/// Events leave the list before the pool index returns to zero, so no listed event is handed
	/// out again by getNewCached_Evento; the list then holds one blank event from slot zero.
	/// </summary>
	private void VaciaListas()
	{
		while (this.m_llEventos.Cuenta() != 0U)
		{
			this.m_llEventos.SacaPrimero();
		}
		this.m_evento_cache_index = 0;
		CEvento pObj = this.getNewCached_Evento();
		pObj.Init();
		this.m_llEventos.Inserta(pObj);
		while (this.m_llTargets.Cuenta() != 0U)
		{
			this.m_llTargets.SacaPrimero();
		}
	}

	private void VeoDummy(CDummy pDummy, TDescriptorPosicion pDescPos)
	{
		CEvento Ev = this.getNewCached_Evento();
		if (!this.m_llBichosIgnorados.EstaInsertado(pDummy.GetBicho()) && Ev.Init(pDummy, this, pDescPos) == 0 && !this.m_llEventos.EstaInsertado(Ev))
		{
			this.m_llEventos.Inserta(Ev);
		}
	}

	private void OigoSonido(TSonLog pSonLog)
	{
		CEvento Ev = this.getNewCached_Evento();
		if (Ev.Init(pSonLog, this) == 0 && !this.m_llEventos.EstaInsertado(Ev))
		{
			this.m_llEventos.Inserta(Ev);
		}
	}

	/// <summary>
	/// Only the most recent new footprint becomes an event, and it is inserted without the
	/// duplicate check the other sources use.
	/// </summary>
	private void ProcesaPisadaMasReciente()
	{
		if (this.m_GestorPisadasVistas.HayNuevaPisada())
		{
			TPisadaInfo tpisadaInfo = new TPisadaInfo();
			TDescriptorPosicion pPosicion = new TDescriptorPosicion();
			this.m_GestorPisadasVistas.GetPisadaMasReciente(tpisadaInfo, pPosicion);
			CEvento pObj = this.getNewCached_Evento();
			if (pObj.Init(tpisadaInfo, pPosicion, this) == 0)
			{
				this.m_llEventos.Inserta(pObj);
			}
		}
	}

	/// <summary>
	/// First pass: each event is compared with every timed ignore entry on type, on creature and
	/// dummy by reference, and on the position descriptor; a match removes it, and the iterator
	/// advances only when the current event stays.
	/// </summary>
	private void ProcesaEventosIgnorados()
	{
		if (this.m_llEventos_Iter == null)
		{
			this.m_llEventos_Iter = new CLinkedListIterator<CEvento>(this.m_llEventos, true);
		}
		else
		{
			this.m_llEventos_Iter.Set(this.m_llEventos, true);
		}
		while (!this.m_llEventos_Iter.IsAtEnd)
		{
			bool ignorado = false;
			CEvento cevento = this.m_llEventos_Iter;
			if (this.m_IterIgnorados == null)
			{
				this.m_IterIgnorados = new CLinkedListIterator<CEvento>(this.m_llEventosIgnorados, true);
			}
			else
			{
				this.m_IterIgnorados.Set(this.m_llEventosIgnorados, true);
			}
			while (!this.m_IterIgnorados.IsAtEnd && !ignorado)
			{
				CEvento cevento2 = this.m_IterIgnorados;
				if (cevento.GetTipo() == cevento2.GetTipo() && object.ReferenceEquals(cevento.GetBicho(), cevento2.GetBicho()) && object.ReferenceEquals(cevento.GetDummy(), cevento2.GetDummy()) && !cevento.GetpDescPos().Equals(cevento2.GetpDescPos()))
				{
					ignorado = true;
				}
				this.m_IterIgnorados++;
			}
			this.m_IterIgnorados.End();
			if (ignorado)
			{
				this.m_llEventos_Iter.BorraAct();
			}
			else
			{
				this.m_llEventos_Iter++;
			}
		}
		this.m_llEventos_Iter.End();
		// Second pass: each ignore entry's time is decremented and entries reaching zero are
		// removed, so an ignore lasts a limited number of PreRun calls.
		if (this.m_IterIgnorados == null)
		{
			this.m_IterIgnorados = new CLinkedListIterator<CEvento>(this.m_llEventosIgnorados, true);
		}
		else
		{
			this.m_IterIgnorados.Set(this.m_llEventosIgnorados, true);
		}
		while (!this.m_IterIgnorados.IsAtEnd)
		{
			if (((CEvento)this.m_IterIgnorados).DecrementaTiempo() == 0)
			{
				this.m_IterIgnorados.BorraAct();
			}
			else
			{
				this.m_IterIgnorados++;
			}
		}
		this.m_IterIgnorados.End();
	}

	/// <summary>
	/// Only the listed VEO_ and VDU_ types, VEO_MORSA_AGRESIVA and raw types 46 to 49 yield
	/// targets; those with visibility flag 5 on the creature or dummy are skipped, while
	/// VEO_MORSA_AGRESIVA has no such check.
	/// </summary>
	private void GeneraListaTargets()
	{
		for (this.IterN.Set(this.m_llEventos, true); !this.IterN.IsAtEnd; this.IterN++)
		{
			CEvento cevento = this.IterN;
			CEvento.TTipoEvento tipo = cevento.GetTipo();
			switch (tipo)
			{
			case CEvento.TTipoEvento.VEO_ALIADO:
			case CEvento.TTipoEvento.VEO_ALIADO_CHUSMA:
			case CEvento.TTipoEvento.VEO_ESPIA:
			case CEvento.TTipoEvento.VEO_CHICA:
			case CEvento.TTipoEvento.VEO_VEHICULO_ALIADO:
				if (!cevento.GetBicho().GetFlagsVisibilidad().IsSet(5))
				{
					this.InsertaTarget(cevento.GetTarget());
				}
				break;
			case CEvento.TTipoEvento.VDU_ALIADO:
			case CEvento.TTipoEvento.VDU_ALIADO_CHUSMA:
			case CEvento.TTipoEvento.VDU_ESPIA:
			case CEvento.TTipoEvento.VDU_CHICA:
				if (!cevento.GetDummy().GetFlagsVisibilidad().IsSet(5))
				{
					this.InsertaTarget(cevento.GetTarget());
				}
				break;
			case CEvento.TTipoEvento.VEO_ESPOSADO:
			case CEvento.TTipoEvento.VEO_TRANSFER:
				break;
			case CEvento.TTipoEvento.VEO_MORSA_AGRESIVA:
				this.InsertaTarget(cevento.GetTarget());
				break;
			default:
				// Raw types 46 and 47 are checked against the creature's flags and 48 and 49
				// against the dummy's, as in the named cases.
				if ((int)tipo == 46 || (int)tipo == 47)
				{
					if (!cevento.GetBicho().GetFlagsVisibilidad().IsSet(5))
					{
						this.InsertaTarget(cevento.GetTarget());
					}
				}
				else if ((int)tipo == 48 || (int)tipo == 49)
				{
					if (!cevento.GetDummy().GetFlagsVisibilidad().IsSet(5))
					{
						this.InsertaTarget(cevento.GetTarget());
					}
				}
				break;
			}
		}
		this.IterN.End();
	}

	/// <summary>
	/// A target enters only if it is valid, its creature or the dummy's creature passes
	/// CumpleAliado, CumpleMorsaHostil or CumpleVehiculoInteresa, and it is not already listed; a
	/// new CTargetVisto built from it is inserted rather than the pooled event's own object.
	/// </summary>
	private void InsertaTarget(CTargetVisto Target)
	{
		if (Target.IsOk() && (this.CumpleAliado(Target.GetBichoAunqueSeaDummy()) || this.CumpleMorsaHostil(Target.GetBichoAunqueSeaDummy()) || this.CumpleVehiculoInteresa(Target.GetBichoAunqueSeaDummy())) && !this.m_llTargets.EstaInsertado(Target))
		{
			this.m_llTargets.Inserta(new CTargetVisto(Target));
		}
	}

	/// <summary>
	/// Squared distances are compared with 200 squared, so no square root is needed: members 150
	/// units apart give 22500, under 40000, and pass. When scenarios differ, the dummy's position
	/// is used if the dummy shares the member's scenario; null members are skipped and the scan
	/// stops at the first member in range.
	/// </summary>
	private bool EnRangoTrazaRoja(CBicho pBicho)
	{
		uint iBicho = this.m_pEntePatrulla.GetCantBichos();
		bool result = false;
		for (; iBicho != 0U && !result; iBicho -= 1U)
		{
			CBicho bicho = this.m_pEntePatrulla.GetBicho(iBicho - 1U);
			if (bicho != null)
			{
				if (pBicho.m_nEscenario == bicho.m_nEscenario)
				{
					result = (GlobalMembers.Dist2Vector(pBicho.GetPos(), bicho.GetPos()) < 200f * 200f);
				}
				else if (pBicho.GetDummy().GetEscenario() == bicho.m_nEscenario)
				{
					result = (GlobalMembers.Dist2Vector(pBicho.GetDummy().GetPos(), bicho.GetPos()) < 200f * 200f);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Given to InsertedSort as the greater-than function; Ev1 counts as greater when its priority
	/// value is lower.
	/// </summary>
	private static bool mayorAMenorPrioridad(CEvento Ev1, CEvento Ev2)
	{
		return Ev1.GetPrioridad() < Ev2.GetPrioridad();
	}

	/// <summary>
	/// Hands out pool events in order and grows the pool when every slot since the last reset is in
	/// use; objects come back as they were, so callers must Init them, and between resets each call
	/// returns a different object.
	/// </summary>
	private CEvento getNewCached_Evento()
	{
		if (this.m_evento_cache_index < this.m_evento_cache.Count)
		{
			return this.m_evento_cache[this.m_evento_cache_index++];
		}
		this.m_evento_cache.Add(new CEvento());
		return this.m_evento_cache[this.m_evento_cache_index++];
	}

	/// <summary>
	/// Type 0 gets priority 52 and type 52 gets 0, matching the 53 entries of m_abIgnoro.
	/// </summary>
	public static uint Ev2Pri(CEvento.TTipoEvento Ev)
	{
		return (uint)(52 - (int)Ev);
	}

	/// <summary>
	/// Reading and writing share one field order, which must stay in step. A read first clears
	/// flags and the patrol link, so LigaEntePatrulla is needed again; when the stored m_bOk is
	/// false nothing more is read or written, and the event pool is not saved.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		if (this.m_bOk)
		{
			_pRW.SavSerialiseList<CEvento>(this.m_llEventos);
			_pRW.SavSerialiseList<CEvento>(this.m_llEventosIgnorados);
			_pRW.SavSerialiseList<CTargetVisto>(this.m_llTargets);
			_pRW.SavSerialisePtrList(this.m_llBichosIgnorados);
			_pRW.SavSerialisePtrList(this.m_llCadaveresVistos);
			this.m_GestorPisadasVistas.Serialise(_pRW);
			this.m_uPrioridadIgnorada = _pRW.savType(this.m_uPrioridadIgnorada);
			this.m_abIgnoro = _pRW.savStandardSerialise(this.m_abIgnoro);
		}
		return 0;
	}

	/// <summary>
	/// Leaves every list untouched; Init and End handle those.
	/// </summary>
	private void BorraVars()
	{
		this.m_bOk = false;
		this.m_pEntePatrulla = null;
		this.m_uPrioridadIgnorada = 0U;
		for (int i = 0; i < this.m_abIgnoro.Length; i++)
		{
			this.m_abIgnoro[i] = false;
		}
	}

	private void LiberaVars()
	{
		for (CLinkedListIterator<CEvento> clinkedListIterator = new CLinkedListIterator<CEvento>(this.m_llEventosIgnorados, true); !clinkedListIterator.IsAtEnd; clinkedListIterator++)
		{
		}
	}

	/// <summary>
	/// Next free pool slot; VaciaListas is the only place that sets it back to zero.
	/// </summary>
	private int m_evento_cache_index;

	private List<CEvento> m_evento_cache = new List<CEvento>(8);

	private CLinkedListIterator<CEvento> m_llEventos_Iter;

	private CLinkedListIterator<CEvento> m_IterIgnorados;

	private CLinkedListPtrIterator<TSonLog> m_TSonLog_Iter = new CLinkedListPtrIterator<TSonLog>();

	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListIterator<CEvento> IterN = new CLinkedListIterator<CEvento>();

	private CLinkedList<CEvento> m_llEventos = new CLinkedList<CEvento>();

	private CLinkedList<CTargetVisto> m_llTargets = new CLinkedList<CTargetVisto>();

	private CLinkedList<CEvento> m_llEventosIgnorados = new CLinkedList<CEvento>();

	private CGestorPisadasVistas m_GestorPisadasVistas = new CGestorPisadasVistas();

	/// <summary>
	/// Corpses already reported; VaciaListas does not clear it, so entries last until Init or End.
	/// </summary>
	private CLinkedListPtr<CBicho> m_llCadaveresVistos = new CLinkedListPtr<CBicho>();

	/// <summary>
	/// Creatures whose sightings and dummies are dropped; this class only adds entries, and Init
	/// and End reset the list.
	/// </summary>
	private CLinkedListPtr<CBicho> m_llBichosIgnorados = new CLinkedListPtr<CBicho>();

	/// <summary>
	/// One flag per event type, indexed by the type value 0 to 52.
	/// </summary>
	private bool[] m_abIgnoro = new bool[53];

	private CEntePatrulla m_pEntePatrulla;

	/// <summary>
	/// Types whose priority is below this value are ignored; zero ignores none.
	/// </summary>
	private uint m_uPrioridadIgnorada;

	private bool m_bOk;
}
