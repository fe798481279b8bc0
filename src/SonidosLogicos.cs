/*
 * Tracks gameplay sounds as TSonLog records in three lists and ages them once per Run. Each
 * Inserta method builds a record, either from an explicit type and radius or from a four-character
 * code looked up in the REGISTROSONLOG table, gives it the next ID and queues it in
 * m_SonidosNuevos. The one-shot variants also notify the Intendencia and, for some types, the
 * scenario. Run then moves new records to m_SonidosActivos and counts down their uTiempoRestante.
 * Expired or sentenced records go to m_SonidosADesaparecer, where they stay until their uCounter
 * reaches 19 and their optional ring visual is removed.
 */
using System.Collections.Generic;

/// <summary>
/// One row of the sound table. Its type, radius, duration in Run ticks and ring flag are copied
/// into every TSonLog created from its code uFli; a uDuracion of uint.MaxValue never counts down.
/// </summary>
public class TRegistroSonLog
{
	public uint uFli;
	public uint uTipoSonido;
	public float fRadio;
	public uint uDuracion;
	public bool bPintable;

	public TRegistroSonLog()
	{
	}
}

/// <summary>
/// A single live sound. fRadio_2 holds the squared radius (600 becomes 360000), except that 1E+08f
/// marks a global sound. pVisualDinamico and pBitmapSonido are the optional ring shown in scenario
/// uEscenarioBitmap; they are rebuilt after loading rather than saved.
/// </summary>
public class TSonLog : ISavRWSerialise
{
	public uint uID;
	public uint uFli;
	public uint uTipoSonido;
	public float fRadio_2;
	public TVector3 Posicion;
	/// <summary>
	/// Run ticks left while the sound is active; uint.MaxValue means the sound lasts until it is
	/// sentenced.
	/// </summary>
	public uint uTiempoRestante;
	/// <summary>
	/// Set to have the manager retire the sound on its next Run instead of unlinking it at once.
	/// </summary>
	public bool bSentenciado;
	public TSector pSector;
	public CBicho pBicho;
	public CDummy pDummy;
	public float fRadio;
	public bool bPintable;
	/// <summary>
	/// Incremented by every RunBitmapSonido call; the manager drops a retiring sound once this
	/// reaches 19.
	/// </summary>
	public uint uCounter;
	public uint uEscenarioBitmap;
	public CVisualDinamico pVisualDinamico;
	public CVisualGraficoBitmapSonido pBitmapSonido;

	public TSonLog()
	{
	}

	public bool EsDeDummy()
	{
		return pDummy != null;
	}

	public bool EsDeBicho()
	{
		return pBicho != null;
	}

	public void ActualizaPos(TVector3 Pos, TSector _pSector)
	{
		Posicion = Pos;
		pSector = _pSector;
	}

	/// <summary>
	/// True only for the exact marker 1E+08f that InsertaSonidoLogico_NoResonante writes into
	/// fRadio_2; any other squared radius, however large, gives false.
	/// </summary>
	public bool SonidoGlobal()
	{
		return fRadio_2 == 1E+08f;
	}

	/// <summary>
	/// Builds the ring only when the sound is pintable, the draw-sounds preference is on and the
	/// active mode is not MODO_BRIEFING; otherwise both references stay null. pSector must be set,
	/// because its scenario index picks the Emv that creates and owns the visual.
	/// </summary>
	public void InitBitmapSonido()
	{
		pBitmapSonido = null;
		pVisualDinamico = null;
		if (bPintable && Globals.g_pPreferencias.GetPintarSonidos() && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING)
		{
			// Remembered so that RunBitmapSonido can detect a scenario change and EndBitmapSonido
			// can find the owning Emv again.
			uEscenarioBitmap = (uint)pSector.GetIndiceEscenario();
			CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uEscenarioBitmap);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				CVisualDinamico visualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_PREFERENTE);
				if (visualDinamico != null)
				{
					CVisualGraficoBitmapSonido bitmapSonido = new CVisualGraficoBitmapSonido();
					bitmapSonido.Init(fRadio, (int)uEscenarioBitmap);
					visualDinamico.SetNumVisualesGraficos(1u);
					visualDinamico.SetVisualGrafico(bitmapSonido, 0u);
					visualDinamico.Show(true);
					// The ring is kept only when InitCylinder returns something other than 1. On
					// failure the visual created above is released here.
					if (visualDinamico.GetVolume().InitCylinder(fRadio, 1f) != 1)
					{
						uCounter = 0u;
						pVisualDinamico = visualDinamico;
						pBitmapSonido = bitmapSonido;
					}
					else
					{
						visualDinamico.RemoveVisualGrafico(0u);
						descEscenario.GetEmv().BorrarVisualDinamico(visualDinamico);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs once per manager Run for each listed sound. It creates the ring lazily when it is
	/// missing, follows the sound into a new scenario and updates the ring's position. When the
	/// preference is off or the mode is briefing, the ring is hidden but kept.
	/// </summary>
	public void RunBitmapSonido()
	{
		if (bPintable)
		{
			bool bMostrar = Globals.g_pPreferencias.GetPintarSonidos() && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING;
			if (bMostrar)
			{
				if (pVisualDinamico == null)
				{
					InitBitmapSonido();
				}
				if (pVisualDinamico != null)
				{
					// When the sector now lies in another scenario, the visual moves into that
					// scenario's Emv and uEscenarioBitmap is updated. If the old descriptor is
					// gone, the move is skipped and the same check runs again on later calls.
					if (pSector.GetIndiceEscenario() != (int)uEscenarioBitmap)
					{
						CDescEscenario descAnterior = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uEscenarioBitmap);
						if (descAnterior != null && descAnterior.GetEmv() != null)
						{
							uEscenarioBitmap = (uint)pSector.GetIndiceEscenario();
							descAnterior.GetEmv().MoverVisualDinamico(Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uEscenarioBitmap).GetEmv(), pVisualDinamico);
						}
					}
					pVisualDinamico.SetPos(Posicion);
				}
			}
			if (pVisualDinamico != null)
			{
				pVisualDinamico.Show(bMostrar);
			}
		}
		// Counts every call, even for non-pintable sounds, because the manager uses uCounter to
		// time how long any retiring sound lingers.
		uCounter++;
	}

	/// <summary>
	/// Detaches the bitmap and deletes the visual through the Emv of uEscenarioBitmap; nothing
	/// happens when there is no ring or that scenario has no Emv.
	/// </summary>
	public void EndBitmapSonido()
	{
		if (pVisualDinamico != null)
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uEscenarioBitmap);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				pVisualDinamico.RemoveVisualGrafico(0u);
				pBitmapSonido = null;
				descEscenario.GetEmv().BorrarVisualDinamico(pVisualDinamico);
			}
		}
	}

	/// <summary>
	/// The ring objects are not part of the save, so after a load they are rebuilt from the
	/// restored fields.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			InitBitmapSonido();
		}
		return 0;
	}

	public int Serialise(ISavRW _pRW)
	{
		// The field order here is the save format: reading and writing go through the same
		// sequence, so moving or inserting a field changes which stored value each field receives.
		uID = _pRW.savType(uID);
		uFli = _pRW.savType(uFli);
		uTipoSonido = _pRW.savType(uTipoSonido);
		fRadio_2 = _pRW.savType(fRadio_2);
		Posicion = _pRW.savType(Posicion);
		uTiempoRestante = _pRW.savType(uTiempoRestante);
		bSentenciado = _pRW.savType(bSentenciado);
		pBicho = _pRW.savPtr(pBicho);
		pDummy = _pRW.savPtr(pDummy);
		pSector = _pRW.savPtr(pSector);
		fRadio = _pRW.savType(fRadio);
		bPintable = _pRW.savType(bPintable);
		uCounter = _pRW.savType(uCounter);
		uEscenarioBitmap = _pRW.savType(uEscenarioBitmap);
		MiSav(_pRW);
		return 0;
	}
}

/// <summary>
/// Init must run before any code-based call or radius lookup, because m_dictionary is created there
/// or when a save is loaded.
/// </summary>
public class CGestorSonidosLogicos : ISavRWSerialise
{
	protected bool m_bOk;
	/// <summary>
	/// Sounds currently counting down; GetListaSonidosActivos hands out this list directly.
	/// </summary>
	protected CLinkedListPtr<TSonLog> m_SonidosActivos = new CLinkedListPtr<TSonLog>();
	/// <summary>
	/// Records created since the last Run; nothing in here has been aged yet.
	/// </summary>
	protected CLinkedListPtr<TSonLog> m_SonidosNuevos = new CLinkedListPtr<TSonLog>();
	/// <summary>
	/// Retiring sounds: they stay here, still updating their rings, until uCounter reaches 19.
	/// </summary>
	protected CLinkedListPtr<TSonLog> m_SonidosADesaparecer = new CLinkedListPtr<TSonLog>();
	/// <summary>
	/// Every list walk in this class reuses this single iterator between Set and End, so those
	/// walks must not nest.
	/// </summary>
	private CLinkedListPtrIterator<TSonLog> m_TSonLog_Iter = new CLinkedListPtrIterator<TSonLog>();
	/// <summary>
	/// Maps each table code to its REGISTROSONLOG row. The values are the same objects as the
	/// static array, so SetRadioSonidoLogico changes the radius for every manager, and the change
	/// survives a new Init.
	/// </summary>
	private Dictionary<uint, TRegistroSonLog> m_dictionary;
	/// <summary>
	/// Equals the 19 tested in ActualizaListaSonidosActivos.
	/// </summary>
	private const int NFRAMES_BITMAPSONIDO = 19;
	/// <summary>
	/// Default row for each code. Rows with uDuracion uint.MaxValue are the only ones
	/// CreaNuevoSonLogBucladoFli accepts; rows with 1 stay in the active list for a single Run
	/// tick.
	/// </summary>
	private static TRegistroSonLog[] REGISTROSONLOG = new TRegistroSonLog[]
	{
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('R', 'E', 'A', 'C'),
			uTipoSonido = 0u,
			fRadio = 100000000f,
			uDuracion = uint.MaxValue,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('D', 'E', 'C', 'O'),
			uTipoSonido = 6u,
			fRadio = 250f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('V', 'M', 'U', 'E'),
			uTipoSonido = 7u,
			fRadio = 250f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('V', 'V', 'E', 'H'),
			uTipoSonido = 0u,
			fRadio = 600f,
			uDuracion = uint.MaxValue,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'I', 'N', 'G'),
			uTipoSonido = 9u,
			fRadio = 80f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('M', 'A', 'T', 'A'),
			uTipoSonido = 0u,
			fRadio = 80f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'L', 'T', 'O'),
			uTipoSonido = 11u,
			fRadio = 80f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'L', 'A', 'R'),
			uTipoSonido = 5u,
			fRadio = 800f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('D', 'I', 'S', 'P'),
			uTipoSonido = 1u,
			fRadio = 600f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'I', 'S', 'T'),
			uTipoSonido = 1u,
			fRadio = 600f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('T', 'A', 'N', 'K'),
			uTipoSonido = 2u,
			fRadio = 1600f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'A', 'N', 'I'),
			uTipoSonido = 2u,
			fRadio = 800f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('M', 'E', 'T', 'E'),
			uTipoSonido = 2u,
			fRadio = 800f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('M', 'E', 'T', 'P'),
			uTipoSonido = 2u,
			fRadio = 800f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('F', 'O', 'G', 'U'),
			uTipoSonido = 3u,
			fRadio = 600f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'A', 'C', 'U'),
			uTipoSonido = 12u,
			fRadio = 100f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('E', 'X', 'P', 'L'),
			uTipoSonido = 8u,
			fRadio = 600f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('S', 'A', 'H', 'I'),
			uTipoSonido = 4u,
			fRadio = 150f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'N', '1', '0'),
			uTipoSonido = 4u,
			fRadio = 100f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'N', '2', '0'),
			uTipoSonido = 4u,
			fRadio = 125f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'N', '3', '0'),
			uTipoSonido = 4u,
			fRadio = 150f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('N', 'A', '1', '0'),
			uTipoSonido = 4u,
			fRadio = 100f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('N', 'A', '2', '0'),
			uTipoSonido = 4u,
			fRadio = 125f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('N', 'A', '3', '0'),
			uTipoSonido = 4u,
			fRadio = 150f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'R', '1', '0'),
			uTipoSonido = 4u,
			fRadio = 75f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'H', 'P', '1'),
			uTipoSonido = 4u,
			fRadio = 180f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'H', 'P', '2'),
			uTipoSonido = 4u,
			fRadio = 270f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'U', 'N', 'E'),
			uTipoSonido = 14u,
			fRadio = 100f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'E', 'R', '2'),
			uTipoSonido = 13u,
			fRadio = 800f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'R', 'P', 'N'),
			uTipoSonido = 4u,
			fRadio = 100f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'A', 'A', 'L'),
			uTipoSonido = 4u,
			fRadio = 100f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('C', 'A', 'A', 'G'),
			uTipoSonido = 4u,
			fRadio = 100f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('A', 'T', 'N', 'T'),
			uTipoSonido = 4u,
			fRadio = 60f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'N', 'G', 'N'),
			uTipoSonido = 4u,
			fRadio = 250f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('M', 'O', 'R', 'S'),
			uTipoSonido = 4u,
			fRadio = 250f,
			uDuracion = 1u,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'C', 'H', 'U'),
			uTipoSonido = 15u,
			fRadio = 600f,
			uDuracion = uint.MaxValue,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('R', 'A', 'T', 'A'),
			uTipoSonido = 4u,
			fRadio = 250f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('W', 'H', 'I', 'S'),
			uTipoSonido = 4u,
			fRadio = 250f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'U', 'F', 'U'),
			uTipoSonido = 14u,
			fRadio = 200f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('S', 'Q', 'P', 'L'),
			uTipoSonido = 4u,
			fRadio = 150f,
			uDuracion = uint.MaxValue,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('D', 'P', 'I', 'N'),
			uTipoSonido = 4u,
			fRadio = 150f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('D', 'P', 'D', 'E'),
			uTipoSonido = 4u,
			fRadio = 200f,
			uDuracion = 1u,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('W', 'I', 'L', 'S'),
			uTipoSonido = 4u,
			fRadio = 250f,
			uDuracion = uint.MaxValue,
			bPintable = true
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'U', 'A', 'L'),
			uTipoSonido = 5u,
			fRadio = 800f,
			uDuracion = uint.MaxValue,
			bPintable = false
		},
		new TRegistroSonLog
		{
			uFli = Base.STR2FLI('P', 'A', 'P', 'E'),
			uTipoSonido = 16u,
			fRadio = 125f,
			uDuracion = uint.MaxValue,
			bPintable = true
		}
	};
	/// <summary>
	/// Next ID to hand out; BorraVars resets it to 0.
	/// </summary>
	private uint m_uNextSonLogID;

	public CGestorSonidosLogicos()
	{
		m_bOk = false;
	}

	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each code in REGISTROSONLOG must produce a
	/// distinct value. The three lists are not touched here.
	/// </summary>
	public int Init()
	{
		m_bOk = true;
		BorraVars();
		m_dictionary = new Dictionary<uint, TRegistroSonLog>();
		for (int i = 0; i < REGISTROSONLOG.Length; i++)
		{
			m_dictionary.Add(REGISTROSONLOG[i].uFli, REGISTROSONLOG[i]);
		}
		return 0;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Each call advances every active countdown by one and every ring counter by one.
	/// </summary>
	public void Run()
	{
		ActualizaListaSonidosActivos();
	}

	public CLinkedListPtr<TSonLog> GetListaSonidosActivos()
	{
		return m_SonidosActivos;
	}

	/// <summary>
	/// Matches pSonLog by identity in the active list. result starts at -1 and is incremented for
	/// each visited node including the match, so a match at the head gives 0; a miss gives -1.
	/// Records still in m_SonidosNuevos are not found.
	/// </summary>
	public int FindIndiceSonidoLogico(TSonLog pSonLog)
	{
		bool encontrado = false;
		m_TSonLog_Iter.Set(m_SonidosActivos);
		int result = -1;
		while (!m_TSonLog_Iter.IsAtEnd && !encontrado)
		{
			encontrado = (TSonLog)m_TSonLog_Iter == pSonLog;
			result++;
			m_TSonLog_Iter++;
		}
		m_TSonLog_Iter.End();
		if (!encontrado)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Walks uIndex nodes of the active list; if the list is shorter, recorridos stays below uIndex
	/// and null is returned.
	/// </summary>
	public TSonLog GetSonidoLogico(uint uIndex)
	{
		uint recorridos = 0u;
		m_TSonLog_Iter.Set(m_SonidosActivos);
		while (!m_TSonLog_Iter.IsAtEnd && recorridos < uIndex)
		{
			recorridos++;
			m_TSonLog_Iter++;
		}
		m_TSonLog_Iter.End();
		TSonLog result = null;
		if (recorridos == uIndex)
		{
			result = m_TSonLog_Iter;
		}
		return result;
	}

	/// <summary>
	/// One-shot sound from an explicit type and radius; bPintable is false, so no ring is drawn.
	/// The record waits in m_SonidosNuevos until the next Run, but the Intendencia and the scenario
	/// are told at once.
	/// </summary>
	public bool InsertaSonidoLogico(uint uTipo, float fRadio, TVector3 Pos, TSector pSector, CBicho pBicho = null, uint uDuracion = uint.MaxValue)
	{
		TSonLog tSonLog = CreaNuevoSonLog(uTipo, fRadio, Pos, pSector, uDuracion);
		if (tSonLog != null)
		{
			tSonLog.pDummy = null;
			tSonLog.pBicho = pBicho;
			NotificaAIntendencia(tSonLog);
			NotificaAEscenario(tSonLog);
		}
		return tSonLog != null;
	}

	/// <summary>
	/// Same, but type, radius, duration and ring flag come from the code's table row; an unknown
	/// code returns false and notifies nobody.
	/// </summary>
	public bool InsertaSonidoLogico(uint uFli, TVector3 Pos, TSector pSector, CBicho pBicho = null)
	{
		TSonLog tSonLog = CreaNuevoSonLogFli(uFli, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = null;
			tSonLog.pBicho = pBicho;
			NotificaAIntendencia(tSonLog);
			NotificaAEscenario(tSonLog);
		}
		return tSonLog != null;
	}

	/// <summary>
	/// Copies an existing record into a new one with a fresh ID, a new position and a new sector,
	/// then stores 1E+08f so SonidoGlobal is true for it. Only the Intendencia is notified, so
	/// NotificaSonidoLogico is never reached for the copy. The source's remaining time and sentence
	/// flag are copied as well.
	/// </summary>
	public void InsertaSonidoLogico_NoResonante(TSonLog _pSonLog, TVector3 _vPos, TSector _pSec)
	{
		TSonLog tSonLog = CreaNuevoSonLog(_pSonLog);
		if (tSonLog != null)
		{
			tSonLog.Posicion = _vPos;
			tSonLog.pSector = _pSec;
			tSonLog.fRadio_2 = 1E+08f;
			NotificaAIntendencia(tSonLog);
		}
	}

	/// <summary>
	/// Looping sound: nobody is notified and it never expires by time, so the caller must keep the
	/// returned record to stop it later through EliminaSonidoLogicoBuclado.
	/// </summary>
	public TSonLog InsertaSonidoLogicoBuclado(uint uTipo, float fRadio, TVector3 Pos, TSector pSector, CBicho pBicho = null)
	{
		TSonLog tSonLog = CreaNuevoSonLogBuclado(uTipo, fRadio, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = null;
			tSonLog.pBicho = pBicho;
		}
		return tSonLog;
	}

	/// <summary>
	/// Returns null both for unknown codes and for codes whose table duration is not uint.MaxValue.
	/// </summary>
	public TSonLog InsertaSonidoLogicoBuclado(uint uFli, TVector3 Pos, TSector pSector, CBicho pBicho)
	{
		TSonLog tSonLog = CreaNuevoSonLogBucladoFli(uFli, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = null;
			tSonLog.pBicho = pBicho;
		}
		return tSonLog;
	}

	/// <summary>
	/// Same as InsertaSonidoLogico, but pDummy is set and pBicho cleared, so EsDeDummy is true and
	/// EsDeBicho false.
	/// </summary>
	public bool InsertaSonidoLogicoDummy(uint uTipo, float fRadio, TVector3 Pos, TSector pSector, CDummy pDummy = null, uint uDuracion = uint.MaxValue)
	{
		TSonLog tSonLog = CreaNuevoSonLog(uTipo, fRadio, Pos, pSector, uDuracion);
		if (tSonLog != null)
		{
			tSonLog.pDummy = pDummy;
			tSonLog.pBicho = null;
			NotificaAIntendencia(tSonLog);
			NotificaAEscenario(tSonLog);
		}
		return tSonLog != null;
	}

	public bool InsertaSonidoLogicoDummy(uint uFli, TVector3 Pos, TSector pSector, CDummy pDummy = null)
	{
		TSonLog tSonLog = CreaNuevoSonLogFli(uFli, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = pDummy;
			tSonLog.pBicho = null;
			NotificaAIntendencia(tSonLog);
			NotificaAEscenario(tSonLog);
		}
		return tSonLog != null;
	}

	/// <summary>
	/// Dummy-owned loop, with the same rules as InsertaSonidoLogicoBuclado.
	/// </summary>
	public TSonLog InsertaSonidoLogicoBucladoDummy(uint uTipo, float fRadio, TVector3 Pos, TSector pSector, CDummy pDummy = null)
	{
		TSonLog tSonLog = CreaNuevoSonLogBuclado(uTipo, fRadio, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = pDummy;
			tSonLog.pBicho = null;
		}
		return tSonLog;
	}

	public TSonLog InsertaSonidoLogicoBucladoDummy(uint uFli, TVector3 Pos, TSector pSector, CDummy pDummy)
	{
		TSonLog tSonLog = CreaNuevoSonLogBucladoFli(uFli, Pos, pSector);
		if (tSonLog != null)
		{
			tSonLog.pDummy = pDummy;
			tSonLog.pBicho = null;
		}
		return tSonLog;
	}

	/// <summary>
	/// Marks the record as sentenced rather than unlinking it; the next Run moves it to
	/// m_SonidosADesaparecer. Active sounds are searched first, then new ones. A record that is
	/// already retiring or is unknown returns false.
	/// </summary>
	public bool EliminaSonidoLogicoBuclado(TSonLog pMiSonLog)
	{
		bool encontrado = false;
		m_TSonLog_Iter.Set(m_SonidosActivos);
		// The iterator advances only on a miss, so on a match the loop exits with the iterator
		// still on the found node.
		while (!m_TSonLog_Iter.IsAtEnd && !encontrado)
		{
			TSonLog tSonLog = m_TSonLog_Iter;
			if (tSonLog == pMiSonLog)
			{
				encontrado = true;
				tSonLog.bSentenciado = true;
			}
			else
			{
				m_TSonLog_Iter++;
			}
		}
		m_TSonLog_Iter.End();
		if (!encontrado)
		{
			m_TSonLog_Iter.Set(m_SonidosNuevos);
			while (!m_TSonLog_Iter.IsAtEnd && !encontrado)
			{
				TSonLog tSonLog2 = m_TSonLog_Iter;
				if (tSonLog2 == pMiSonLog)
				{
					encontrado = true;
					tSonLog2.bSentenciado = true;
				}
				else
				{
					m_TSonLog_Iter++;
				}
			}
			m_TSonLog_Iter.End();
		}
		return encontrado;
	}

	/// <summary>
	/// Changes the table radius for a code. Only records created afterwards use it, since each
	/// record copies fRadio and fRadio_2 when it is created. Returns 0 on success and 1 for an
	/// unknown code.
	/// </summary>
	public int SetRadioSonidoLogico(uint _uFli, float _fRadio)
	{
		if (m_dictionary.TryGetValue(_uFli, out TRegistroSonLog value))
		{
			value.fRadio = _fRadio;
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns -1 for an unknown code; no table radius is negative, so -1 cannot be confused with a
	/// real radius.
	/// </summary>
	public float GetRadioSonidoLogico(uint _uFli)
	{
		if (!m_dictionary.TryGetValue(_uFli, out TRegistroSonLog value))
		{
			return -1f;
		}
		return value.fRadio;
	}

	/// <summary>
	/// The dictionary is rebuilt from the static table when a save is loaded into a manager that
	/// never ran Init. The three lists are then serialised in a fixed order that reading must
	/// match.
	/// </summary>
	public int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading() && m_dictionary == null)
		{
			m_dictionary = new Dictionary<uint, TRegistroSonLog>();
			for (int i = 0; i < REGISTROSONLOG.Length; i++)
			{
				m_dictionary.Add(REGISTROSONLOG[i].uFli, REGISTROSONLOG[i]);
			}
		}
		_pRW.SavSerialiseList(m_SonidosActivos);
		_pRW.SavSerialiseList(m_SonidosNuevos);
		_pRW.SavSerialiseList(m_SonidosADesaparecer);
		return 0;
	}

	/// <summary>
	/// When reading, BorraVars resets the ID counter before the flag is read. The lists are stored
	/// only while the manager is initialised, so a manager saved as inactive restores no sounds.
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
			miSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// The loop has no increment: it relies on BorraAct unlinking the current node and leaving the
	/// iterator on the next one, as the retiring pass below also does.
	/// </summary>
	protected void VaciaListaSonidos(CLinkedListPtr<TSonLog> ListaSonidos)
	{
		m_TSonLog_Iter.Set(ListaSonidos);
		while (!m_TSonLog_Iter.IsAtEnd)
		{
			_ = (TSonLog)m_TSonLog_Iter;
			m_TSonLog_Iter.BorraAct();
		}
		m_TSonLog_Iter.End();
	}

	/// <summary>
	/// Order matters: retiring sounds are aged first, so a sound moved there later in this call
	/// starts aging on the next call. New sounds are filed next and get their ring, and active
	/// sounds are checked last. Example: a code with duration 1 enters the active list and drops to
	/// 0 in its first Run, moves to retiring in its second Run, and is removed once uCounter
	/// reaches 19.
	/// </summary>
	protected void ActualizaListaSonidosActivos()
	{
		m_TSonLog_Iter.Set(m_SonidosADesaparecer);
		while (!m_TSonLog_Iter.IsAtEnd)
		{
			TSonLog tSonLog = m_TSonLog_Iter;
			// Example: a sound that arrives here with uCounter 1 runs for the values 1 through 18
			// and is deleted on the pass that finds 19.
			if (tSonLog.uCounter < 19)
			{
				tSonLog.RunBitmapSonido();
				m_TSonLog_Iter++;
				continue;
			}
			tSonLog.EndBitmapSonido();
			tSonLog = null;
			m_TSonLog_Iter.BorraAct();
		}
		m_TSonLog_Iter.End();
		m_TSonLog_Iter.Set(m_SonidosNuevos);
		while (!m_TSonLog_Iter.IsAtEnd)
		{
			TSonLog tSonLog = m_TSonLog_Iter;
			if (tSonLog != null)
			{
				// A sound sentenced before its first Run skips the active list but still gets a
				// ring, so the ring is shown while the sound retires.
				if (tSonLog.bSentenciado)
				{
					m_SonidosADesaparecer.Inserta(tSonLog);
				}
				else
				{
					m_SonidosActivos.Inserta(tSonLog);
				}
				// If the ring cannot be built, pVisualDinamico stays null and RunBitmapSonido
				// tries again on later passes.
				tSonLog.InitBitmapSonido();
			}
			// Unlinks the node whether or not it held a record, which empties the new list on
			// every Run.
			m_TSonLog_Iter.BorraAct();
		}
		m_TSonLog_Iter.End();
		m_TSonLog_Iter.Set(m_SonidosActivos);
		while (!m_TSonLog_Iter.IsAtEnd)
		{
			TSonLog tSonLog = m_TSonLog_Iter;
			// Expired or sentenced: the sound moves to the retiring list and is unlinked here,
			// with no ring update on this pass.
			if (tSonLog.uTiempoRestante == 0 || tSonLog.bSentenciado)
			{
				m_SonidosADesaparecer.Inserta(tSonLog);
				m_TSonLog_Iter.BorraAct();
				continue;
			}
			tSonLog.RunBitmapSonido();
			// uint.MaxValue never counts down, so looping and permanent sounds stay until they are
			// sentenced.
			if (tSonLog.uTiempoRestante != uint.MaxValue)
			{
				tSonLog.uTiempoRestante--;
			}
			m_TSonLog_Iter++;
		}
		m_TSonLog_Iter.End();
	}

	protected void BorraVars()
	{
		m_uNextSonLogID = 0u;
	}

	protected void LiberaVars()
	{
		VaciaListaSonidos(m_SonidosActivos);
		VaciaListaSonidos(m_SonidosNuevos);
		VaciaListaSonidos(m_SonidosADesaparecer);
	}

	/// <summary>
	/// Returns the table row for a code, or null when the code is absent.
	/// </summary>
	private TRegistroSonLog FindEntradaRegistroSonLog(uint uFli)
	{
		if (!m_dictionary.TryGetValue(uFli, out TRegistroSonLog value))
		{
			value = null;
		}
		return value;
	}

	/// <summary>
	/// Copies the record's fields except uID, the ring references and uEscenarioBitmap; a fresh ID
	/// is assigned and the copy is queued in m_SonidosNuevos.
	/// </summary>
	protected TSonLog CreaNuevoSonLog(TSonLog _pSonLog)
	{
		TSonLog tSonLog = new TSonLog();
		if (tSonLog != null)
		{
            tSonLog.uFli = _pSonLog.uFli;
            tSonLog.uTipoSonido = _pSonLog.uTipoSonido;
            tSonLog.fRadio_2 = _pSonLog.fRadio_2;
            tSonLog.Posicion = _pSonLog.Posicion;
            tSonLog.pSector = _pSonLog.pSector;
            tSonLog.uTiempoRestante = _pSonLog.uTiempoRestante;
            tSonLog.bSentenciado = _pSonLog.bSentenciado;
            tSonLog.pBicho = _pSonLog.pBicho;
            tSonLog.pDummy = _pSonLog.pDummy;
            tSonLog.bPintable = _pSonLog.bPintable;
            tSonLog.uCounter = _pSonLog.uCounter;
            tSonLog.fRadio = _pSonLog.fRadio;
            tSonLog.uID = AssignNewSonLogID();
            tSonLog.pVisualDinamico = null;
            m_SonidosNuevos.Inserta(tSonLog);
		}
		return tSonLog;
	}

	/// <summary>
	/// Every creation path assigns the next ID and queues the record in m_SonidosNuevos, so nothing
	/// is active until Run. uFli is 0 because no table row is involved.
	/// </summary>
	protected TSonLog CreaNuevoSonLog(uint uTipo, float fRadio, TVector3 Pos, TSector pSector, uint uDuracion)
	{
		TSonLog tSonLog = new TSonLog();
		if (tSonLog != null)
		{
			tSonLog.uFli = 0u;
			tSonLog.uTipoSonido = uTipo;
			tSonLog.fRadio_2 = fRadio * fRadio;
			tSonLog.Posicion = Pos;
			tSonLog.pSector = pSector;
			tSonLog.uTiempoRestante = uDuracion;
			tSonLog.bSentenciado = false;
			tSonLog.bPintable = false;
			tSonLog.uCounter = 0u;
			tSonLog.fRadio = fRadio;
			tSonLog.pVisualDinamico = null;
			tSonLog.uID = AssignNewSonLogID();
			m_SonidosNuevos.Inserta(tSonLog);
		}
		return tSonLog;
	}

	protected TSonLog CreaNuevoSonLogFli(uint uFli, TVector3 Pos, TSector pSector)
	{
		TSonLog tSonLog = null;
		TRegistroSonLog tRegistroSonLog = FindEntradaRegistroSonLog(uFli);
		if (tRegistroSonLog != null)
		{
			tSonLog = new TSonLog();
			if (tSonLog != null)
			{
				tSonLog.uFli = uFli;
				tSonLog.uTipoSonido = tRegistroSonLog.uTipoSonido;
				tSonLog.fRadio_2 = tRegistroSonLog.fRadio * tRegistroSonLog.fRadio;
				tSonLog.Posicion = Pos;
				tSonLog.pSector = pSector;
				tSonLog.uTiempoRestante = tRegistroSonLog.uDuracion;
				tSonLog.bSentenciado = false;
				tSonLog.bPintable = tRegistroSonLog.bPintable;
				tSonLog.uCounter = 0u;
				tSonLog.fRadio = tRegistroSonLog.fRadio;
				tSonLog.pVisualDinamico = null;
				tSonLog.uID = AssignNewSonLogID();
				m_SonidosNuevos.Inserta(tSonLog);
			}
		}
		return tSonLog;
	}

	protected TSonLog CreaNuevoSonLogBuclado(uint uTipo, float fRadio, TVector3 Pos, TSector pSector)
	{
		TSonLog tSonLog = new TSonLog();
		if (tSonLog != null)
		{
			tSonLog.uFli = 0u;
			tSonLog.uTipoSonido = uTipo;
			tSonLog.fRadio_2 = fRadio * fRadio;
			tSonLog.Posicion = Pos;
			tSonLog.pSector = pSector;
			tSonLog.uTiempoRestante = uint.MaxValue;
			tSonLog.bSentenciado = false;
			tSonLog.bPintable = false;
			tSonLog.uCounter = 0u;
			tSonLog.fRadio = fRadio;
			tSonLog.pVisualDinamico = null;
			tSonLog.uID = AssignNewSonLogID();
			m_SonidosNuevos.Inserta(tSonLog);
		}
		return tSonLog;
	}

	/// <summary>
	/// Unlike CreaNuevoSonLogFli, this ignores the row's own duration for the new record and
	/// accepts only rows whose uDuracion is uint.MaxValue.
	/// </summary>
	protected TSonLog CreaNuevoSonLogBucladoFli(uint uFli, TVector3 Pos, TSector pSector)
	{
		TSonLog tSonLog = null;
		TRegistroSonLog tRegistroSonLog = FindEntradaRegistroSonLog(uFli);
		if (tRegistroSonLog != null && tRegistroSonLog.uDuracion == uint.MaxValue)
		{
			tSonLog = new TSonLog();
			if (tSonLog != null)
			{
				tSonLog.uFli = uFli;
				tSonLog.uTipoSonido = tRegistroSonLog.uTipoSonido;
				tSonLog.fRadio_2 = tRegistroSonLog.fRadio * tRegistroSonLog.fRadio;
				tSonLog.Posicion = Pos;
				tSonLog.pSector = pSector;
				tSonLog.uTiempoRestante = uint.MaxValue;
				tSonLog.bSentenciado = false;
				tSonLog.bPintable = tRegistroSonLog.bPintable;
				tSonLog.uCounter = 0u;
				tSonLog.fRadio = tRegistroSonLog.fRadio;
				tSonLog.pVisualDinamico = null;
				tSonLog.uID = AssignNewSonLogID();
				m_SonidosNuevos.Inserta(tSonLog);
			}
		}
		return tSonLog;
	}

	/// <summary>
	/// Skipped when the world has no Intendencia.
	/// </summary>
	private void NotificaAIntendencia(TSonLog _pSonLog)
	{
		CIntendencia cIntendencia = Globals.g_pMundo.GetIntendencia();
		if (cIntendencia != null)
		{
			cIntendencia.EVI_SonidoLogico(_pSonLog);
		}
	}

	/// <summary>
	/// Only scenarios that have resonant scenarios are told, and only for the four listed types.
	/// pSector must not be null, since its scenario index is read first.
	/// </summary>
	private void NotificaAEscenario(TSonLog _pSonLog)
	{
		CDescEscenario descEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(_pSonLog.pSector.GetIndiceEscenario());
		if (descEscenario != null && descEscenario.TieneEscenariosResonantes())
		{
			bool resuena = false;
			switch ((TipoSonidoLogico)_pSonLog.uTipoSonido)
			{
			case TipoSonidoLogico.TSL_DISPARO:
			case TipoSonidoLogico.TSL_EXPLOSION:
			case TipoSonidoLogico.TSL_CHILLIDO_ALARMA:
			case TipoSonidoLogico.TSL_VOZ_ALARMA:
				resuena = true;
				break;
			}
			if (resuena)
			{
				descEscenario.NotificaSonidoLogico(_pSonLog);
			}
		}
	}

	/// <summary>
	/// Returns the current counter and then increments it, so IDs run 0, 1, 2 and so on from the
	/// last BorraVars.
	/// </summary>
	private uint AssignNewSonLogID()
	{
		uint result = m_uNextSonLogID;
		m_uNextSonLogID++;
		return result;
	}
}
