/// <summary>
/// Shows a marker in the world and keeps a short list of creatures reported through TeHeVisto,
/// picking one of them at a time as the current one. TeHeVisto adds or flags an entry, and Run,
/// when the marker is active, takes the first flagged entry at an interval that shrinks as more
/// entries wait. Init builds the visual in a scenario's dynamic-visual manager, and SetPos moves it
/// between scenarios. Activa and DesActiva show or hide it and empty the list. Serialise saves the
/// state and, when reading, rebuilds the visual through miSav, which the save does not hold.
/// </summary>
public class CTestigo : ISavRWSerialise
{
	/// <summary>
	/// One list entry per reported creature: the flag means it waits to be picked by Run, and the
	/// counter counts Run passes while the entry is not flagged.
	/// </summary>
	public class TInfoVistos : ISavRWSerialise
	{
		public CBicho m_pBicho;
		public bool m_bVistoUltimamente;
		public int m_iTimerQueNoLoVe;
		/// <summary>
		/// Reads and writes the three fields in a fixed order, and that order must stay the same
		/// for reading and writing.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_bVistoUltimamente = _pRW.savType(m_bVistoUltimamente);
			m_iTimerQueNoLoVe = _pRW.savType(m_iTimerQueNoLoVe);
			return 0;
		}
	}

	/// <summary>
	/// Set by Init and cleared by End; End releases resources only when it is true, and Serialise
	/// stores the other fields only when it is true.
	/// </summary>
	private bool m_bOk;

	private TVector3 m_Posicion;

	private bool m_bActivo;

	private TSector m_pSector;

	/// <summary>
	/// Shared by Run, BuscaEntreLosQueLoVieron and ReseteaLosVistosAnteriormente, which each Set it
	/// at the start and End it when done, so none of them may run inside another's loop.
	/// </summary>
	private CLinkedListPtrIterator<TInfoVistos> m_TInfoVistos_Iter = new CLinkedListPtrIterator<TInfoVistos>();

	private CLinkedListPtr<TInfoVistos> m_ListaUltimosVistos = new CLinkedListPtr<TInfoVistos>();

	/// <summary>
	/// Ticks counted by Run since it last picked or checked the list.
	/// </summary>
	private int m_iTimerLastChange;

	/// <summary>
	/// Number of flagged entries, never below 0; Run uses it to work out how often it picks.
	/// </summary>
	private int m_iNumPendientesDeActivarse;

	/// <summary>
	/// Creature picked most recently by Run; GetSiguienteQueTeHaVisto returns it.
	/// </summary>
	private CBicho m_pBichoQueTeHaVisto;

	private CVisualDinamico m_pVisualDinamico;

	private CGraphicsResourceLibrary m_pResourceLibraryCursores;

	/// <summary>
	/// Index of the scenario whose dynamic-visual manager owns m_pVisualDinamico; LiberaVars and
	/// SetPos rely on it to reach that manager.
	/// </summary>
	private int m_iNumEscenarioActual;

	public CTestigo()
	{
		m_bOk = false;
	}

	public void Init()
	{
		// Releases any earlier visual before BorraVars drops the references, so the scenario index
		// is 0 here and the visual is always built in scenario 0; SetPos moves it later.
		End();
		BorraVars();
		m_pResourceLibraryCursores = new CGraphicsResourceLibrary();
		if (m_pResourceLibraryCursores == null || m_pResourceLibraryCursores.Init("DATA\\INTERFAZ\\TESTIGO.GRL") != 0)
		{
			m_pResourceLibraryCursores = null;
		}
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
		if (descEscenario != null && descEscenario.GetEmv() != null)
		{
			m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
			m_pVisualDinamico.SetNumVisualesGraficos(1u);
			m_pVisualDinamico.GetVolume().InitCylinder(20f, 2f);
			CVisualGraficoSprite cVisualGraficoSprite = new CVisualGraficoSprite("TESTIGO");
			if (cVisualGraficoSprite != null)
			{
				cVisualGraficoSprite.Init();
				CBitmap bitmapByName = m_pResourceLibraryCursores.GetBitmapByName("Testigo");
				// Without the "Testigo" bitmap the sprite is not attached, and the visual has no
				// graphic.
				if (bitmapByName != null)
				{
					cVisualGraficoSprite.SetFrameData(bitmapByName, 0u);
					m_pVisualDinamico.SetVisualGrafico(cVisualGraficoSprite, 0u);
					cVisualGraficoSprite.GetSpriteInstance().SetCursorMode();
				}
				else
				{
					cVisualGraficoSprite = null;
				}
			}
			// Starts hidden at the origin until Activa and SetPos are called.
			m_pVisualDinamico.Show(bShow: false);
			m_pVisualDinamico.SetPos(TVector3.Zero);
		}
		m_bActivo = false;
		m_bOk = true;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public void TeHeVisto(CBicho pBicho)
	{
		// Creatures with no view for the player are never listed.
		if (pBicho.GetVistaParaJugador() == null)
		{
			return;
		}
		TInfoVistos tInfoVistos = BuscaEntreLosQueLoVieron(pBicho);
		if (tInfoVistos == null)
		{
			InsertaNuevoBichoElPrimero(pBicho);
			return;
		}
		// Only an entry that was not flagged adds to the pending count, so a creature reported
		// many times is counted once.
		if (!tInfoVistos.m_bVistoUltimamente)
		{
			m_iNumPendientesDeActivarse++;
		}
		tInfoVistos.m_bVistoUltimamente = true;
		tInfoVistos.m_iTimerQueNoLoVe = 0;
	}

	public CBicho GetSiguienteQueTeHaVisto()
	{
		return m_pBichoQueTeHaVisto;
	}

	/// <summary>
	/// Runs once per tick. The wait between picks is 100 divided by the pending count, at least 25:
	/// 3 pending gives 33 ticks, 5 pending gives 20 and is raised to 25, 0 pending gives 100. With
	/// no current creature there is no wait. One pass picks the first flagged entry that still has
	/// a view, ages unflagged entries, and removes entries that lost their view or were not
	/// reported for more than 5 passes.
	/// </summary>
	public void Run()
	{
		if (!m_bActivo)
		{
			return;
		}
		m_iTimerLastChange++;
		int iTicksMinimos = ((m_iNumPendientesDeActivarse != 0) ? (100 / m_iNumPendientesDeActivarse) : 100);
		if (iTicksMinimos < 25)
		{
			iTicksMinimos = 25;
		}
		// The wait is skipped while no creature has been picked yet, so the first pick happens at
		// once.
		if (m_iTimerLastChange < iTicksMinimos && m_pBichoQueTeHaVisto != null)
		{
			return;
		}
		m_iTimerLastChange = 0;
		if (m_ListaUltimosVistos.Cuenta() == 0)
		{
			return;
		}
		TInfoVistos tInfoElegido = null;
		m_TInfoVistos_Iter.Set(m_ListaUltimosVistos, false);
		while (!m_TInfoVistos_Iter.IsAtEnd)
		{
			TInfoVistos tInfoActual = (TInfoVistos)m_TInfoVistos_Iter;
			bool tieneVista = tInfoActual.m_pBicho.GetVistaParaJugador() != null;
			if (tieneVista && tInfoElegido == null && tInfoActual.m_bVistoUltimamente)
			{
				tInfoElegido = tInfoActual;
				// The chosen entry leaves the list now and goes back at the front after the loop.
				// BorraAct removes the current entry and the loop does not step on its own.
				m_TInfoVistos_Iter.BorraAct();
				continue;
			}
			if (!tInfoActual.m_bVistoUltimamente)
			{
				// Counts passes, not ticks, because this line is reached only after the wait
				// above.
				tInfoActual.m_iTimerQueNoLoVe++;
			}
			if (!tieneVista || tInfoActual.m_iTimerQueNoLoVe > 5)
			{
				// A flagged entry being removed no longer waits, so it leaves the pending count.
				if (tInfoActual.m_bVistoUltimamente)
				{
					m_iNumPendientesDeActivarse--;
					if (m_iNumPendientesDeActivarse < 0)
					{
						m_iNumPendientesDeActivarse = 0;
					}
				}
				tInfoActual = null;
				m_TInfoVistos_Iter.BorraAct();
			}
			else
			{
				m_TInfoVistos_Iter++;
			}
		}
		m_TInfoVistos_Iter.End();
		if (tInfoElegido != null)
		{
			m_pBichoQueTeHaVisto = tInfoElegido.m_pBicho;
			// Clearing the flag puts the entry back in the ageing path, so it drops out after 5
			// more passes unless TeHeVisto reports it again.
			tInfoElegido.m_bVistoUltimamente = false;
			tInfoElegido.m_iTimerQueNoLoVe = 0;
			m_ListaUltimosVistos.InsPrimero(tInfoElegido);
			m_iNumPendientesDeActivarse--;
			if (m_iNumPendientesDeActivarse < 0)
			{
				m_iNumPendientesDeActivarse = 0;
			}
		}
	}

	/// <summary>
	/// Adds a new flagged entry and counts it as pending. Where it goes in the list depends on
	/// Inserta.
	/// </summary>
	public void InsertaNuevoBichoElPrimero(CBicho pBicho)
	{
		TInfoVistos tInfoVistos = new TInfoVistos();
		tInfoVistos.m_pBicho = pBicho;
		tInfoVistos.m_bVistoUltimamente = true;
		m_iNumPendientesDeActivarse++;
		tInfoVistos.m_iTimerQueNoLoVe = 0;
		m_ListaUltimosVistos.Inserta(tInfoVistos);
	}

	/// <summary>
	/// Linear search that returns the first entry for this creature, or null when there is none.
	/// </summary>
	public TInfoVistos BuscaEntreLosQueLoVieron(CBicho pBicho)
	{
		TInfoVistos result = null;
		m_TInfoVistos_Iter.Set(m_ListaUltimosVistos, true);
		while (!m_TInfoVistos_Iter.IsAtEnd && result == null)
		{
			TInfoVistos tInfoVistos = (TInfoVistos)m_TInfoVistos_Iter;
			if (tInfoVistos != null && tInfoVistos.m_pBicho == pBicho)
			{
				result = tInfoVistos;
			}
			m_TInfoVistos_Iter++;
		}
		m_TInfoVistos_Iter.End();
		return result;
	}

	/// <summary>
	/// A null sector makes the whole call do nothing. When the sector lies on another map, the
	/// visual moves to that map's manager only if both scenario descriptors and their managers
	/// exist; if not, the index stays and only the position changes.
	/// </summary>
	public void SetPos(TVector3 Pos, TSector pSector)
	{
		if (pSector != null)
		{
			m_Posicion = Pos;
			m_pSector = pSector;
			int indiceMapa = Globals.g_pMundo.GetMundoSectores().GetIndiceMapa(pSector.GetMapa());
			if (m_iNumEscenarioActual != indiceMapa)
			{
				CDescEscenario descEscenarioActual = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
				CDescEscenario descEscenarioNuevo = Globals.g_pMundo.GetDescEscenario(indiceMapa);
				if (descEscenarioActual != null && descEscenarioActual.GetEmv() != null && descEscenarioNuevo != null && descEscenarioNuevo.GetEmv() != null)
				{
					descEscenarioActual.GetEmv().MoverVisualDinamico(descEscenarioNuevo.GetEmv(), m_pVisualDinamico);
					m_iNumEscenarioActual = indiceMapa;
				}
			}
			m_pVisualDinamico.SetPos(Pos);
		}
	}

	public TVector3 GetPos()
	{
		return m_Posicion;
	}

	public TSector GetSector()
	{
		return m_pSector;
	}

	public bool IsActivo()
	{
		return m_bActivo;
	}

	/// <summary>
	/// Both switches empty the list so that creatures reported while in the other state do not
	/// carry over.
	/// </summary>
	public void Activa()
	{
		m_bActivo = true;
		m_pVisualDinamico.Show(bShow: true);
		ReseteaLosVistosAnteriormente();
	}

	public void DesActiva()
	{
		m_bActivo = false;
		m_pVisualDinamico.Show(bShow: false);
		ReseteaLosVistosAnteriormente();
	}

	/// <summary>
	/// Clears the current creature, the counters and every list entry.
	/// </summary>
	public void ReseteaLosVistosAnteriormente()
	{
		m_pBichoQueTeHaVisto = null;
		m_iTimerLastChange = 0;
		m_iNumPendientesDeActivarse = 0;
		m_TInfoVistos_Iter.Set(m_ListaUltimosVistos, true);
		while (!m_TInfoVistos_Iter.IsAtEnd)
		{
			_ = (TInfoVistos)m_TInfoVistos_Iter;
			m_TInfoVistos_Iter.BorraAct();
		}
		m_TInfoVistos_Iter.End();
	}

	/// <summary>
	/// When reading, BorraVars first drops the references without releasing anything. The field
	/// order must match between reading and writing. The visual and the resource library are not
	/// stored, and miSav rebuilds them last because it needs the restored scenario index, position
	/// and active flag.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_Posicion = _pRW.savType(m_Posicion);
			m_bActivo = _pRW.savType(m_bActivo);
			m_pSector = _pRW.savPtr(m_pSector);
			_pRW.SavSerialiseList(m_ListaUltimosVistos);
			m_iTimerLastChange = _pRW.savType(m_iTimerLastChange);
			m_iNumPendientesDeActivarse = _pRW.savType(m_iNumPendientesDeActivarse);
			m_pBichoQueTeHaVisto = _pRW.savPtr(m_pBichoQueTeHaVisto);
			m_iNumEscenarioActual = _pRW.savType(m_iNumEscenarioActual);
			miSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Only sets references and counters back; it does not destroy the visual or empty the list.
	/// </summary>
	private void BorraVars()
	{
		m_pSector = null;
		m_pVisualDinamico = null;
		m_pResourceLibraryCursores = null;
		m_iNumEscenarioActual = 0;
		m_pBichoQueTeHaVisto = null;
		m_iTimerLastChange = 0;
		m_iNumPendientesDeActivarse = 0;
	}

	/// <summary>
	/// Asks the scenario manager to delete the visual, which needs the scenario index still set,
	/// and then empties the list.
	/// </summary>
	private void LiberaVars()
	{
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
		if (descEscenario != null && descEscenario.GetEmv() != null && m_pVisualDinamico != null)
		{
			descEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinamico);
			m_pVisualDinamico = null;
		}
		m_pResourceLibraryCursores = null;
		ReseteaLosVistosAnteriormente();
	}

	/// <summary>
	/// Only acts when reading: it repeats Init's visual setup in the restored scenario, places the
	/// visual only if it is active, and shows it according to the restored flag.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pResourceLibraryCursores = new CGraphicsResourceLibrary();
			if (m_pResourceLibraryCursores == null || m_pResourceLibraryCursores.Init("DATA\\INTERFAZ\\TESTIGO.GRL") != 0)
			{
				m_pResourceLibraryCursores = null;
			}
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_iNumEscenarioActual);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
				m_pVisualDinamico.SetNumVisualesGraficos(1u);
				m_pVisualDinamico.GetVolume().InitCylinder(20f, 2f);
				CVisualGraficoSprite cVisualGraficoSprite = new CVisualGraficoSprite("TESTIGO");
				if (cVisualGraficoSprite != null)
				{
					cVisualGraficoSprite.Init();
					CBitmap bitmapByName = m_pResourceLibraryCursores.GetBitmapByName("Testigo");
					if (bitmapByName != null)
					{
						cVisualGraficoSprite.SetFrameData(bitmapByName, 0u);
						m_pVisualDinamico.SetVisualGrafico(cVisualGraficoSprite, 0u);
						cVisualGraficoSprite.GetSpriteInstance().SetCursorMode();
					}
					else
					{
						cVisualGraficoSprite = null;
					}
				}
			}
			if (m_bActivo)
			{
				m_pVisualDinamico.SetPos(m_Posicion);
			}
			m_pVisualDinamico.Show(m_bActivo);
		}
		return 0;
	}
}
