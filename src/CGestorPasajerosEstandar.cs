/*
 * Manages the passengers inside a host entity's cabin: it seats them, unseats them and keeps
 * seated ones moving with the host. An entry or exit either completes at once or is queued with a
 * countdown of ticks taken from the length of an animation sequence. Run first advances the
 * entering queue and then the exiting queue, and only when both queues are empty does it move
 * seated passengers to follow the host. Init must come before Attach because Init clears the host
 * reference, and Run and the Gestion methods use that host without checking it. Serialise stores
 * the flags, the host pointer and both queues.
 */
using UnityEngine;

public class CGestorPasajerosEstandar : ISavRWSerialise
{
	private bool m_bOk;
	private CBicho m_pBicho;
	/// <summary>
	/// When true, Run puts each passenger at its seat offset rotated by the host's angle; when
	/// false, every passenger is put at the host's own position and angle.
	/// </summary>
	private bool m_bNoPonerPasajerosEnElCentro;
	/// <summary>
	/// When true, entering a drawable seat also swaps the passenger's selection zone through
	/// PonZonaSelTumbado.
	/// </summary>
	private bool m_bPasajerosTumbados;
	/// <summary>
	/// When true, drawable passengers get a forced ordering position raised by the height of the
	/// cabin owner's collision volume, and that force is removed when they exit.
	/// </summary>
	private bool m_bPasajerosOrdenadosPorArriba;
	/// <summary>
	/// Set by every Run and cleared by BorraVars; it is never saved, so until the first Run after
	/// Init or a load, entries skip animation and complete at once.
	/// </summary>
	private bool m_bPrimerRunHecho;
	private CLinkedListIterator<TPasajero> m_TPasajero_Iter;
	private CLinkedListPtr<TPasajeroEntrando> m_ListaPasajerosEntrando;
	private CLinkedListPtr<TPasajeroSaliendo> m_ListaPasajerosSaliendo;
	private CLinkedListPtrIterator<TPasajeroEntrando> m_TPasajeroEntrando_Iter;
	/// <summary>
	/// The Run loop has its own iterator, separate from the one used to search and free the
	/// entering queue, so the two loops never share a cursor.
	/// </summary>
	private CLinkedListPtrIterator<TPasajeroEntrando> m_TPasajeroEntrando_Iter_Run;
	private CLinkedListPtrIterator<TPasajeroSaliendo> m_TPasajeroSaliendo_Iter;

	public CGestorPasajerosEstandar()
	{
		m_TPasajero_Iter = new CLinkedListIterator<TPasajero>();
		m_TPasajeroEntrando_Iter = new CLinkedListPtrIterator<TPasajeroEntrando>();
		m_TPasajeroEntrando_Iter_Run = new CLinkedListPtrIterator<TPasajeroEntrando>();
		m_TPasajeroSaliendo_Iter = new CLinkedListPtrIterator<TPasajeroSaliendo>();
		m_ListaPasajerosEntrando = new CLinkedListPtr<TPasajeroEntrando>();
		m_ListaPasajerosSaliendo = new CLinkedListPtr<TPasajeroSaliendo>();
		// Stays false until Init succeeds; End and Serialise check it before touching the queues.
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 on success and 1 when pMsb is null. End is called first so a second Init frees any
	/// queued entries and exits. BorraVars then clears the host, so Attach has to follow. Missing
	/// keys default to false.
	/// </summary>
	public int Init(CMsb pMsb)
	{
		int result = 1;
		End();
		BorraVars();
		if (pMsb != null)
		{
			m_bNoPonerPasajerosEnElCentro = pMsb.FindKeyedBool("POS_PASAJEROS_DIFERENCIADA", false);
			m_bPasajerosTumbados = pMsb.FindKeyedBool("PASAJEROS_TUMBADOS", false);
			m_bPasajerosOrdenadosPorArriba = pMsb.FindKeyedBool("PASAJEROS_ORDENADOS_POR_ARRIBA", false);
			m_bOk = true;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Only an initialised manager frees its queues, so calling End twice, or before Init, does
	/// nothing.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Returns 0 and stores the host only if it exists, reports ok and has a cabin. Otherwise it
	/// returns 1 and leaves the previous host in place.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		int result = 1;
		if (pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			m_pBicho = pBicho;
			result = 0;
		}
		return result;
	}

	public void Detach()
	{
		m_pBicho = null;
	}

	public void Run()
	{
		TAngulo aAng = default(TAngulo);
		TVector3 zero = default(TVector3);
		m_bPrimerRunHecho = true;
		// Entering is advanced before exiting. Both calls only change the queues and the entities
		// in them.
		if (HayPasajerosEntrando())
		{
			Run_Entrando();
		}
		if (HayPasajerosSaliendo())
		{
			Run_Saliendo();
		}
		// While any entry or exit is in progress, no seated passenger is moved on this tick.
		if (!HayPasajerosEntrando() && !HayPasajerosSaliendo())
		{
			m_TPasajero_Iter.Set(m_pBicho.GetHabitaculo().GetListaPasajeros(), true);
			while (!m_TPasajero_Iter.IsAtEnd)
			{
				TPasajero tPasajero = (TPasajero)m_TPasajero_Iter;
				TSector aSector;
				if (m_bNoPonerPasajerosEnElCentro)
				{
					// The seat offset is rotated by the host angle. For example, with the host at
					// 90° (sin 1, cos 0) and a seat offset of (2, 0), x = 0·2 − 1·0 = 0 and y =
					// 1·2 + 0·0 = 2, so the offset becomes (0, 2). After the host position is
					// added, z ends up equal to the host's z.
					m_pBicho.GetAngulo().SinCos(out float sin, out float cos);
					zero.x = cos * tPasajero.pAsiento.vec3PosDentro.x - sin * tPasajero.pAsiento.vec3PosDentro.y;
					zero.y = sin * tPasajero.pAsiento.vec3PosDentro.x + cos * tPasajero.pAsiento.vec3PosDentro.y;
					zero.z = 0f;
					GlobalMembers.AddVector(ref zero, zero, m_pBicho.GetPos());
					aAng.SetSuma(tPasajero.pAsiento.angAnguloEnHabitaculo, m_pBicho.GetAngulo());
					// Looks for the sector that contains the seat point, starting from the host's
					// sector and host position, because a rotated seat can reach past the host's
					// sector.
					aSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), zero, m_pBicho.GetSector());
				}
				else
				{
					zero = m_pBicho.GetPos();
					aAng.CopyFrom(m_pBicho.GetAngulo());
					aSector = m_pBicho.GetSector();
				}
				// A passenger whose scenario differs from the host's is teleported into the host's
				// scenario. Otherwise it is placed directly, with the turn it has accumulated
				// inside the cabin added to the angle.
				if (tPasajero.pBicho.m_nEscenario != m_pBicho.m_nEscenario)
				{
					tPasajero.pBicho.Teleport(zero, aAng, (uint)m_pBicho.m_nEscenario, aSector, false);
				}
				else
				{
					aAng.SetSuma(aAng, tPasajero.pBicho.GetMotor().GetAnguloAcumuladoGiroEnExtHab());
					tPasajero.pBicho.SetPos(zero);
					tPasajero.pBicho.SetSector(aSector);
					tPasajero.pBicho.SetAngulo(aAng);
				}
				m_TPasajero_Iter++;
			}
			m_TPasajero_Iter.End();
		}
	}

	/// <summary>
	/// Returns 1 for a null message, for a passenger that is already entering, or for one with no
	/// seat. Otherwise it returns the result of the instant or animated path.
	/// </summary>
	public int GestionPasajeroEntrando(TMsgPasajeroAEntrar pPasajeroAEntrar, bool bPostCarga = false)
	{
		int result = 1;
		if (pPasajeroAEntrar != null && !pPasajeroAEntrar.pPasajero.bEntrando)
		{
			pPasajeroAEntrar.pPasajero.bEntrando = false;
			if (pPasajeroAEntrar.pPasajero.pAsiento != null)
			{
				// The animated path is used only after the first Run and only when the message
				// asks for animation. This keeps entries replayed after a load (bPostCarga)
				// instant.
				result = ((!m_bPrimerRunHecho || !pPasajeroAEntrar.bUsarAnimacion) ? GestionPasajeroEntrando_SinAnim(pPasajeroAEntrar, bPostCarga) : GestionPasajeroEntrando_ConAnim(pPasajeroAEntrar));
			}
		}
		return result;
	}

	/// <summary>
	/// A passenger that is still entering has its queued entry cancelled. Any other passenger goes
	/// through the normal exit.
	/// </summary>
	public int GestionPasajeroSaliendo(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		return pPasajeroSalido.bEstabaEntrando ? GestionPasajeroSaliendo_SiEntrando(pPasajeroSalido) : GestionPasajeroSaliendo_SiNoEntrando(pPasajeroSalido);
	}

	/// <summary>
	/// True when neither queue holds anything, which is also the condition under which Run moves
	/// seated passengers.
	/// </summary>
	public bool Quieto()
	{
		return !HayPasajerosEntrando() && !HayPasajerosSaliendo();
	}

	public bool HayPasajerosEntrando()
	{
		return m_ListaPasajerosEntrando.Cuenta() != 0;
	}

	public bool HayPasajerosSaliendo()
	{
		return m_ListaPasajerosSaliendo.Cuenta() != 0;
	}

	public bool HayPasajerosEntrandoOSaliendo()
	{
		if (!HayPasajerosEntrando())
		{
			return HayPasajerosSaliendo();
		}
		return true;
	}

	/// <summary>
	/// Empty hook called at the end of Serialise; it returns 0 and adds no data.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		return 0;
	}

	/// <summary>
	/// Reading and writing must follow the same field order: ok flag, host pointer, entering list,
	/// exiting list, then the three config flags. Nothing else is stored when the ok flag is false.
	/// Always returns 0.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Clears the host and flags before loading so that a saved "not ok" state leaves no
			// leftover values.
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
			_pRW.SavSerialiseList(m_ListaPasajerosEntrando);
			_pRW.SavSerialiseList(m_ListaPasajerosSaliendo);
			m_bNoPonerPasajerosEnElCentro = _pRW.savType(m_bNoPonerPasajerosEnElCentro);
			m_bPasajerosTumbados = _pRW.savType(m_bPasajerosTumbados);
			m_bPasajerosOrdenadosPorArriba = _pRW.savType(m_bPasajerosOrdenadosPorArriba);
			MiSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Clears only the host and the flags; the queues are emptied by LiberaVars.
	/// </summary>
	private void BorraVars()
	{
		m_pBicho = null;
		m_bNoPonerPasajerosEnElCentro = false;
		m_bPasajerosTumbados = false;
		m_bPasajerosOrdenadosPorArriba = false;
		m_bPrimerRunHecho = false;
	}

	private void LiberaVars()
	{
		LiberaListaPasajerosEntrando();
		LiberaListaPasajerosSaliendo();
	}

	private void LiberaListaPasajerosSaliendo()
	{
		m_TPasajeroSaliendo_Iter.Set(m_ListaPasajerosSaliendo, _bFF: true);
		while (!m_TPasajeroSaliendo_Iter.IsAtEnd)
		{
			TPasajeroSaliendo tPasajeroSaliendo = (TPasajeroSaliendo)m_TPasajeroSaliendo_Iter;
			m_TPasajeroSaliendo_Iter++;
		}
		m_TPasajeroSaliendo_Iter.End();
		// Ending the list empties the exiting queue, so HayPasajerosSaliendo turns false.
		m_ListaPasajerosSaliendo.End();
	}

	private void LiberaListaPasajerosEntrando()
	{
		m_TPasajeroEntrando_Iter.Set(m_ListaPasajerosEntrando, _bFF: true);
		while (!m_TPasajeroEntrando_Iter.IsAtEnd)
		{
			TPasajeroEntrando tPasajeroEntrando = (TPasajeroEntrando)m_TPasajeroEntrando_Iter;
			m_TPasajeroEntrando_Iter++;
		}
		m_TPasajeroEntrando_Iter.End();
		m_ListaPasajerosEntrando.End();
	}

	private void Run_Entrando()
	{
		// This loop never advances the iterator itself: Run_Entrando_SinEncarar either steps it
		// forward or removes the current entry, and removing also moves it on.
		m_TPasajeroEntrando_Iter_Run.Set(m_ListaPasajerosEntrando, _bFF: true);
		while (!m_TPasajeroEntrando_Iter_Run.IsAtEnd)
		{
			TPasajeroEntrando tPasajeroEntrando = (TPasajeroEntrando)m_TPasajeroEntrando_Iter_Run;
			CHabitaculo habitaculo = tPasajeroEntrando.pBichoAnfitrion.GetHabitaculo();
			// The seat is looked up by the index stored in the entry on the cabin of the entry's
			// own host.
			TAsientoHabitaculo asiento = habitaculo.GetAsiento(tPasajeroEntrando.uAsientoPasajero);
			TPasajero pPasajero = asiento.pPasajero;
			CFlags flags = new CFlags();
			flags.Set(pPasajero.pBicho.GetFlagsListas());
			flags.IsSet(8u);
			Run_Entrando_SinEncarar(asiento, tPasajeroEntrando, habitaculo, pPasajero, m_TPasajeroEntrando_Iter_Run);
		}
		m_TPasajeroEntrando_Iter_Run.End();
	}

	private void Run_Saliendo()
	{
		m_TPasajeroSaliendo_Iter.Set(m_ListaPasajerosSaliendo, _bFF: true);
		while (!m_TPasajeroSaliendo_Iter.IsAtEnd)
		{
			TPasajeroSaliendo tPasajeroSaliendo = (TPasajeroSaliendo)m_TPasajeroSaliendo_Iter;
			// One tick per Run. For example, an exit queued with 3 ticks reaches 0 and finishes on
			// the third Run after it was queued.
			tPasajeroSaliendo.uNumTicksPasados++;
			tPasajeroSaliendo.uNumTicksRestante--;
			if (tPasajeroSaliendo.uNumTicksRestante == 0)
			{
				if (m_pBicho.GetSector() != null)
				{
					// The final position keeps its x and y, and z is replaced by the ground height
					// of the sector found there. If no sector is found, the entry is still
					// removed, but the entity is not moved and no exit notification is sent.
					TSector aSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), tPasajeroSaliendo.vec3PosFinal, m_pBicho.GetSector());
					if (aSector != null)
					{
						tPasajeroSaliendo.vec3PosFinal.z = aSector.GetAltura(tPasajeroSaliendo.vec3PosFinal.x, tPasajeroSaliendo.vec3PosFinal.y);
						tPasajeroSaliendo.pBicho.SetSector(aSector);
						tPasajeroSaliendo.pBicho.SetPos(tPasajeroSaliendo.vec3PosFinal);
						tPasajeroSaliendo.pBicho.SetAngulo(tPasajeroSaliendo.angAnguloFinal);
						tPasajeroSaliendo.pBicho.GetUsaHab().AvisaFinSaliendo();
						m_pBicho.GetHabitaculo().AvisaFinSaliendo(tPasajeroSaliendo.pBicho, tPasajeroSaliendo.uAsientoQueOcupaba);
						tPasajeroSaliendo.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
						tPasajeroSaliendo.pBicho.Anim_SetInclinacionHumano(0f);
						tPasajeroSaliendo.pBicho.SetPintable(true);
					}
					if (m_bPasajerosOrdenadosPorArriba)
					{
						tPasajeroSaliendo.pBicho.Anim_QuitaFuerzaPosOrdenacion();
					}
				}
				tPasajeroSaliendo = null;
				// BorraAct removes the finished entry and moves the iterator on, so there is no ++
				// on this branch.
				m_TPasajeroSaliendo_Iter.BorraAct();
			}
			else
			{
				m_TPasajeroSaliendo_Iter++;
			}
		}
		m_TPasajeroSaliendo_Iter.End();
	}

	/// <summary>
	/// Advances one queued entry by a tick. When its countdown hits 0, it notifies the cabin and
	/// the passenger, applies the seat's drawable settings, plays the seat's sitting sequence,
	/// clears bEntrando, snaps the passenger to the host and removes the entry. If any argument is
	/// null, it does nothing.
	/// </summary>
	private void Run_Entrando_SinEncarar(TAsientoHabitaculo pAsiento, TPasajeroEntrando pPasajeroEntrando, CHabitaculo pHabitaculo, TPasajero pPasajero, CLinkedListPtrIterator<TPasajeroEntrando> pIterator)
	{
		TVector3 vec3PosOrdenacion = default(TVector3);
		if (pAsiento != null && pPasajeroEntrando != null && pHabitaculo != null && pPasajero != null && pIterator != null)
		{
			pPasajeroEntrando.uNumTicksPasados++;
			pPasajeroEntrando.uNumTicksRestante--;
			if (pPasajeroEntrando.uNumTicksRestante == 0)
			{
				m_pBicho.GetHabitaculo().AvisaFinEntrando(pPasajero);
				pPasajero.pBicho.GetUsaHab().AvisaFinEntrando(false);
				if (pAsiento.bPintable)
				{
					if (m_bPasajerosTumbados)
					{
						PonZonaSelTumbado(pAsiento.pPasajero);
					}
					if (m_bPasajerosOrdenadosPorArriba && pPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta() != null && pPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta().GetVolColision() != null)
					{
						vec3PosOrdenacion = pPasajeroEntrando.pBichoHuesped.GetPos();
						// The ordering point is the guest's position raised by the height of its
						// cabin owner's collision volume.
						vec3PosOrdenacion.z += pPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta().GetVolColision().GetAltura();
						pPasajeroEntrando.pBichoHuesped.Anim_FuerzaPosOrdenacion(vec3PosOrdenacion);
					}
				}
				pPasajeroEntrando.pBichoHuesped.SetPintable(pAsiento.bPintable);
				if (pAsiento.bPintable)
				{
					pPasajero.pBicho.Anim_SetSecLibre(pPasajero.pAsiento.uNumSecDentro, -1f, 1f);
				}
				// Clearing bEntrando lets GestionPasajeroEntrando accept this passenger again.
				pPasajero.bEntrando = false;
				PonPosLocalPasajero(pPasajero);
				pPasajeroEntrando = null;
				pIterator.BorraAct();
			}
			else
			{
				pIterator++;
			}
		}
	}

	/// <summary>
	/// Copies the host's position and angle. Any seat offset is applied later by Run when the
	/// passenger mode uses one.
	/// </summary>
	private void PonPosLocalPasajero(TPasajero pPasajero)
	{
		pPasajero.pBicho.SetPos(m_pBicho.GetPos());
		pPasajero.pBicho.SetAngulo(m_pBicho.GetAngulo());
	}

	/// <summary>
	/// Handles three cases. With an exit sequence that is used, the exit is queued for the
	/// sequence's length and 0 is returned. With a sequence that is skipped, the entity is placed
	/// at once at the exit point, returning 0 only if a sector is found there. Without a sequence,
	/// it only sends notifications and resets the entity, and the result stays 1.
	/// </summary>
	private int GestionPasajeroSaliendo_SiNoEntrando(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		int result = 1;
		TVector3 zero = default(TVector3);
		if (pPasajeroSalido != null)
		{
			if (pPasajeroSalido.bTieneSecSalir)
			{
				if (pPasajeroSalido.bHacerUsoDeSecSalir)
				{
					TPasajeroSaliendo tPasajeroSaliendo = new TPasajeroSaliendo();
					if (tPasajeroSaliendo != null)
					{
						tPasajeroSaliendo.pBicho = pPasajeroSalido.pBicho;
						tPasajeroSaliendo.uAsientoQueOcupaba = pPasajeroSalido.uAsientoQueOcupaba;
						tPasajeroSaliendo.vec3PosFinal = pPasajeroSalido.vec3PosFinSalir;
						tPasajeroSaliendo.angAnguloFinal.Set(pPasajeroSalido.angAnguloFinSalir);
						// The countdown equals the sequence length, so Run_Saliendo finishes the
						// exit when the animation is expected to end.
						tPasajeroSaliendo.uNumTicksRestante = (uint)pPasajeroSalido.pBicho.Anim_GetLongitudSecuencia((uint)pPasajeroSalido.iSecSalir);
						tPasajeroSaliendo.uNumTicksPasados = 0u;
						// The exit animation starts from the host's position and angle. The final
						// placement happens in Run_Saliendo.
						pPasajeroSalido.pBicho.SetPos(m_pBicho.GetPos());
						pPasajeroSalido.pBicho.SetAngulo(m_pBicho.GetAngulo());
						pPasajeroSalido.pBicho.Anim_SetSecLibre((uint)pPasajeroSalido.iSecSalir, -1f, 1f);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
						pPasajeroSalido.pBicho.SetPintable(true);
						if (m_bPasajerosOrdenadosPorArriba && pPasajeroSalido.pBicho.GetBichoHabitaculoEnElQueEsta() != null && pPasajeroSalido.pBicho.GetBichoHabitaculoEnElQueEsta().GetVolColision() != null)
						{
							TVector3 vec3PosOrdenacion = pPasajeroSalido.pBicho.GetPos();
							vec3PosOrdenacion.z += pPasajeroSalido.pBicho.GetBichoHabitaculoEnElQueEsta().GetVolColision().GetAltura();
							pPasajeroSalido.pBicho.Anim_FuerzaPosOrdenacion(vec3PosOrdenacion);
						}
						// Once queued, the exit suspends seated-passenger syncing in Run until it
						// finishes.
						m_ListaPasajerosSaliendo.Inserta(tPasajeroSaliendo);
						result = 0;
					}
				}
				else if (m_pBicho.GetSector() != null)
				{
					zero = pPasajeroSalido.vec3PosFinSalir;
					TSector aSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), zero, m_pBicho.GetSector());
					if (aSector != null)
					{
						// Same placement as Run_Saliendo, done at once: x and y come from the
						// message and z from the sector's ground height.
						zero.z = aSector.GetAltura(zero.x, zero.y);
						pPasajeroSalido.pBicho.SetSector(aSector);
						pPasajeroSalido.pBicho.SetPos(zero);
						pPasajeroSalido.pBicho.SetAngulo(pPasajeroSalido.angAnguloFinSalir);
						pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
						m_pBicho.GetHabitaculo().AvisaFinSaliendo(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
						pPasajeroSalido.pBicho.SetPintable(true);
						if (m_bPasajerosOrdenadosPorArriba)
						{
							pPasajeroSalido.pBicho.Anim_QuitaFuerzaPosOrdenacion();
						}
						result = 0;
					}
				}
			}
			else
			{
				pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
				m_pBicho.GetHabitaculo().AvisaFinSaliendo(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
				pPasajeroSalido.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
				pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
				pPasajeroSalido.pBicho.SetPintable(true);
				if (m_bPasajerosOrdenadosPorArriba)
				{
					pPasajeroSalido.pBicho.Anim_QuitaFuerzaPosOrdenacion();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Finds the first queued entry whose guest is the same object as the exiting entity and
	/// removes it, telling the cabin that the entry was cancelled. Returns 0 if one was found and 1
	/// otherwise. The loop stops at the first match.
	/// </summary>
	private int GestionPasajeroSaliendo_SiEntrando(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		bool encontrado = false;
		m_TPasajeroEntrando_Iter.Set(m_ListaPasajerosEntrando, _bFF: true);
		while (!encontrado && !m_TPasajeroEntrando_Iter.IsAtEnd)
		{
			encontrado = ReferenceEquals(((TPasajeroEntrando)m_TPasajeroEntrando_Iter).pBichoHuesped, pPasajeroSalido.pBicho);
			if (encontrado)
			{
				if (m_bPasajerosOrdenadosPorArriba)
				{
					pPasajeroSalido.pBicho.Anim_QuitaFuerzaPosOrdenacion();
				}
				pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
				m_pBicho.GetHabitaculo().AvisaEntradaCancelada(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
				m_TPasajeroEntrando_Iter.BorraAct();
			}
			else
			{
				m_TPasajeroEntrando_Iter++;
			}
		}
		m_TPasajeroEntrando_Iter.End();
		if (!encontrado)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Finishes an entry at once: it notifies the cabin and the passenger (passing bPostCarga on),
	/// applies the seat's drawable settings, plays the seat's sitting sequence and snaps the
	/// passenger to the host. Returns 1 only for a null message.
	/// </summary>
	private int GestionPasajeroEntrando_SinAnim(TMsgPasajeroAEntrar pPasajeroAEntrar, bool bPostCarga = false)
	{
		int result = 1;
		TAngulo aAng = default(TAngulo);
		TVector3 vec3PosOrdenacion = default(TVector3);
		if (pPasajeroAEntrar != null)
		{
			m_pBicho.GetHabitaculo().AvisaFinEntrando(pPasajeroAEntrar.pPasajero);
			pPasajeroAEntrar.pPasajero.pBicho.GetUsaHab().AvisaFinEntrando(bPostCarga);
			if (pPasajeroAEntrar.pPasajero.pAsiento.bPintable)
			{
				if (m_bPasajerosTumbados)
				{
					PonZonaSelTumbado(pPasajeroAEntrar.pPasajero);
				}
				if (m_bPasajerosOrdenadosPorArriba && pPasajeroAEntrar.pPasajero.pBicho.GetBichoHabitaculoEnElQueEsta() != null && pPasajeroAEntrar.pPasajero.pBicho.GetBichoHabitaculoEnElQueEsta().GetVolColision() != null)
				{
					vec3PosOrdenacion = pPasajeroAEntrar.pPasajero.pBicho.GetPos();
					vec3PosOrdenacion.z += pPasajeroAEntrar.pPasajero.pBicho.GetBichoHabitaculoEnElQueEsta().GetVolColision().GetAltura();
					pPasajeroAEntrar.pPasajero.pBicho.Anim_FuerzaPosOrdenacion(vec3PosOrdenacion);
				}
			}
			aAng.SetSuma(pPasajeroAEntrar.pPasajero.pAsiento.angAnguloEnHabitaculo, m_pBicho.GetAngulo());
			pPasajeroAEntrar.pPasajero.pBicho.SetAngulo(aAng);
			pPasajeroAEntrar.pPasajero.pBicho.SetPintable(pPasajeroAEntrar.pPasajero.pAsiento.bPintable);
			if (pPasajeroAEntrar.pPasajero.pAsiento.bPintable)
			{
				pPasajeroAEntrar.pPasajero.pBicho.Anim_SetSecLibre(pPasajeroAEntrar.pPasajero.pAsiento.uNumSecDentro, -1f, 1f);
			}
			PonPosLocalPasajero(pPasajeroAEntrar.pPasajero);
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Picks the entry sequence from the seat's table, indexed by the passenger's physical state.
	/// If the seat has one, the entry is queued for that sequence's length, and bEntrando is set
	/// and 0 returned only if the insert succeeds. If there is no sequence for that state, the
	/// entry completes at once, but this method still returns 1.
	/// </summary>
	private int GestionPasajeroEntrando_ConAnim(TMsgPasajeroAEntrar pPasajeroAEntrar)
	{
		int result = 1;
		_ = new TMsgPilotoGira();
		TPasajeroEntrando tPasajeroEntrando = null;
		TAngulo angulo = default(TAngulo);
		if (pPasajeroAEntrar != null)
		{
			if (pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)pPasajeroAEntrar.EstadoFisicoEntrada].bSec)
			{
				int numSecuencia = (int)pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)pPasajeroAEntrar.EstadoFisicoEntrada].uNumSec;
				uint uNumTicksRestante = (uint)pPasajeroAEntrar.pPasajero.pBicho.Anim_GetLongitudSecuencia((uint)numSecuencia);
				angulo.SetSuma(pPasajeroAEntrar.pPasajero.pBicho.GetAnimador().GetAngGenSecuencia((uint)numSecuencia), m_pBicho.GetAngulo());
				tPasajeroEntrando = new TPasajeroEntrando();
				if (tPasajeroEntrando != null)
				{
					tPasajeroEntrando.pBichoHuesped = pPasajeroAEntrar.pPasajero.pBicho;
					tPasajeroEntrando.pBichoAnfitrion = m_pBicho;
					tPasajeroEntrando.uAsientoPasajero = pPasajeroAEntrar.pPasajero.nIndice;
					tPasajeroEntrando.uNumTicksRestante = uNumTicksRestante;
					tPasajeroEntrando.uNumTicksPasados = 0u;
					tPasajeroEntrando.EstadoFisicoEntrada = pPasajeroAEntrar.EstadoFisicoEntrada;
					if (m_ListaPasajerosEntrando.Inserta(tPasajeroEntrando))
					{
						// bEntrando is set only after a successful insert, so a failed insert
						// leaves the passenger free to try again.
						pPasajeroAEntrar.pPasajero.bEntrando = true;
						result = 0;
						// Snaps the guest to the host before the entry sequence starts;
						// Run_Entrando_SinEncarar snaps it again when the countdown ends.
						PonPosLocalPasajero(pPasajeroAEntrar.pPasajero);
						tPasajeroEntrando.pBichoHuesped.Anim_SetSecLibre(pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)tPasajeroEntrando.EstadoFisicoEntrada].uNumSec, -1f, 1f);
						if (m_bPasajerosOrdenadosPorArriba && tPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta() != null && tPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta().GetVolColision() != null)
						{
							TVector3 vec3PosOrdenacion = tPasajeroEntrando.pBichoHuesped.GetPos();
							vec3PosOrdenacion.z += tPasajeroEntrando.pBichoHuesped.GetBichoHabitaculoEnElQueEsta().GetVolColision().GetAltura();
							tPasajeroEntrando.pBichoHuesped.Anim_FuerzaPosOrdenacion(vec3PosOrdenacion);
						}
					}
					else
					{
						tPasajeroEntrando = null;
					}
				}
			}
			else
			{
				GestionPasajeroEntrando_SinAnim(pPasajeroAEntrar);
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces the passenger's selection zone with the fixed polygon and moves the zone to the
	/// passenger's position plus the seat's selection offset. A null passenger leaves everything
	/// unchanged.
	/// </summary>
	private void PonZonaSelTumbado(TPasajero pPasajero)
	{
		string poligono = "(-26 22) (-26 2) (32 2) (32 22)";
		TVector3 v = default(TVector3);
		if (pPasajero != null)
		{
			v = pPasajero.pBicho.GetPos();
			GlobalMembers.AddVector(ref v, v, pPasajero.pAsiento.v3ZonaSelDesplazada);
			pPasajero.pBicho.CambiaZonaSeleccionPoligono(30f, poligono);
			pPasajero.pBicho.GetZonaSeleccion().SetPos(v, 0f);
		}
	}
}
