/// <summary>
/// Changes sector flags and logs each change so that it can be saved and replayed after loading.
/// ActivaFlags and DesactivaFlags report the changed bits to the path manager and clear the path
/// finder cache before logging; SetFlags only logs. Serialise stores the log and, for each map, the
/// sectors that hold mines. On reading it first restores mine counts and then reapplies every
/// logged flag value through a fixed mask.
/// </summary>
public class CCambiaSectores : ISavRWSerialise
{
	public CCambiaSectores()
	{
		this.m_bOk = false;
	}

	public int Init()
	{
		this.End();
		this.m_bOk = true;
		return 0;
	}

	public void End()
	{
		if (this.m_bOk)
		{
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public void SetFlags(TSector pSec, uint uFlags)
	{
		pSec.SetFlags(uFlags);
		this.CambioDeFlags(pSec);
	}

	public void ActivaFlags(TSector pSec, uint uFlags)
	{
		if (pSec != null)
		{
			uint flags = pSec.GetFlags();
			pSec.ActivaFlags(uFlags);
			// XOR keeps only the bits that really changed. For example, old flags 0b0101 with
			// 0b0011 activated become 0b0111, so 0b0010 is reported; bits that were already set
			// are not.
			uint nCambios = flags ^ pSec.GetFlags();
			PathManager.PM_ProcessChange_Sector(pSec, nCambios);
			PathFinder.PF_AnulaCache();
			this.CambioDeFlags(pSec);
		}
	}

	public void DesactivaFlags(TSector pSec, uint uFlags)
	{
		if (pSec != null)
		{
			uint flags = pSec.GetFlags();
			pSec.DesactivaFlags(uFlags);
			uint nCambios = flags ^ pSec.GetFlags();
			PathManager.PM_ProcessChange_Sector(pSec, nCambios);
			PathFinder.PF_AnulaCache();
			this.CambioDeFlags(pSec);
		}
	}

	/// <summary>
	/// Refreshes the cursor description of the world view under the mouse when that view shows
	/// pSec's scenario, then tells the path manager about pSec. A null pSec does nothing.
	/// </summary>
	public void FuerzaNotificacionCambio(TSector pSec)
	{
		CVentanaVisorMundo ventanaVisorMundoConRatonEncima = Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundoConRatonEncima();
		if (ventanaVisorMundoConRatonEncima != null && pSec != null && pSec.GetIndiceEscenario() == ventanaVisorMundoConRatonEncima.GetEscenario())
		{
			ventanaVisorMundoConRatonEncima.InvalidaDescripcionPosicionCursor();
		}
		if (pSec != null)
		{
			PathManager.PM_ProcessChange_PorHuevos_Sector(pSec);
		}
	}

	/// <summary>
	/// Mine data is one list per map, written and read in map order, so reading relies on the same
	/// number of maps as when the data was written.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsWriting())
		{
			int numMapas = (int)Globals.g_pMundo.GetMundoSectores().GetNumMapas();
			for (int i = 0; i < numMapas; i++)
			{
				CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa(i);
				// The count covers GetNumSectores plus GetNumSuperpuestos entries of the map's
				// sector array.
				this.GrabaMinasListaSectores(mapa.GetSectores(), mapa.GetNumSectores() + mapa.GetNumSuperpuestos(), _pRW);
			}
		}
		else
		{
			int numMapas2 = (int)Globals.g_pMundo.GetMundoSectores().GetNumMapas();
			for (int j = 0; j < numMapas2; j++)
			{
				this.CargaMinasListaSectores(_pRW);
			}
		}
		return 0;
	}

	public int Serialise(ISavRW _pRW)
	{
		this.m_bOk = _pRW.savType(this.m_bOk);
		// The change log is read before the mine lists but applied only after MiSav, in
		// DespuesDeCargar.
		_pRW.SavSerialiseList<CCambiaSectores.TCambios>(this.m_ListaCambiados);
		this.MiSav(_pRW);
		if (_pRW.IsReading())
		{
			this.DespuesDeCargar();
		}
		return 0;
	}

	/// <summary>
	/// Logs the sector's whole flag value after the change, not the delta. Each call adds an entry,
	/// so one sector can appear many times.
	/// </summary>
	private void CambioDeFlags(TSector pSec)
	{
		CCambiaSectores.TCambios tCambios = new CCambiaSectores.TCambios();
		tCambios.pSec = pSec;
		tCambios.uFlags = pSec.GetFlags();
		this.m_ListaCambiados.Inserta(tCambios);
	}

	private void DespuesDeCargar()
	{
		for (CLinkedListIterator<CCambiaSectores.TCambios> cLinkedListIterator = new CLinkedListIterator<CCambiaSectores.TCambios>(this.m_ListaCambiados, true); !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
		{
			CCambiaSectores.TCambios tCambios = (CCambiaSectores.TCambios)cLinkedListIterator;
			// The logged value is applied through a fixed mask, so bits outside it are cleared
			// rather than restored from the log.
			tCambios.pSec.SetFlags(tCambios.uFlags & 4290772991u);
		}
	}

	/// <summary>
	/// Saves only the sectors with at least one mine. Returns 1 without writing anything when the
	/// stream is reading.
	/// </summary>
	private int GrabaMinasListaSectores(TSector[] pSectores, uint uNumSectores, ISavRW _pRW)
	{
		int result;
		if (_pRW.IsReading())
		{
			result = 1;
		}
		else
		{
			CLinkedList<TCambiosNumMinas> cLinkedList = new CLinkedList<TCambiosNumMinas>();
			for (uint i = 0u; i < uNumSectores; i += 1u)
			{
				if (pSectores[(int)i].GetNumMinas() > 0)
				{
					TCambiosNumMinas tCambiosNumMinas = new TCambiosNumMinas();
					tCambiosNumMinas.pSec = pSectores[(int)i];
					tCambiosNumMinas.uNumMinas = pSectores[(int)i].GetNumMinas();
					cLinkedList.Inserta(tCambiosNumMinas);
				}
			}
			_pRW.SavSerialiseList<TCambiosNumMinas>(cLinkedList);
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Reads one map's list and writes each count straight into its sector as a ushort; sectors not
	/// listed keep their current counts. Returns 1 when the stream is writing.
	/// </summary>
	private int CargaMinasListaSectores(ISavRW _pRW)
	{
		int result;
		if (_pRW.IsWriting())
		{
			result = 1;
		}
		else
		{
			CLinkedList<TCambiosNumMinas> cLinkedList = new CLinkedList<TCambiosNumMinas>();
			_pRW.SavSerialiseList<TCambiosNumMinas>(cLinkedList);
			for (CLinkedListIterator<TCambiosNumMinas> cLinkedListIterator = new CLinkedListIterator<TCambiosNumMinas>(cLinkedList, true); !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
			{
				TCambiosNumMinas tCambiosNumMinas = (TCambiosNumMinas)cLinkedListIterator;
				tCambiosNumMinas.pSec.m_uNumMinas = (ushort)tCambiosNumMinas.uNumMinas;
			}
			result = 0;
		}
		return result;
	}

	private bool m_bOk;

	private CLinkedList<CCambiaSectores.TCambios> m_ListaCambiados = new CLinkedList<CCambiaSectores.TCambios>();

	/// <summary>
	/// One logged change: the sector and its whole flag value after the change, serialised pointer
	/// first.
	/// </summary>
	private class TCambios : ISavRWSerialise
	{
		public int Serialise(ISavRW _pRW)
		{
			this.pSec = _pRW.savPtr(this.pSec);
			this.uFlags = _pRW.savType(this.uFlags);
			return 0;
		}

		public TSector pSec;

		public uint uFlags;
	}
}
