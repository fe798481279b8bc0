/*
 * Keeps per-map tables of ambient sounds built from indexed config entries keyed by scenario name.
 * Each frame it runs only the list for the scenario shown by the selected world viewer. When that
 * scenario changes, looping sounds of the previous one are stopped and those of the new one are
 * started. A shared mute flag decides whether sounds run, and it is reapplied to every sound after
 * a save is loaded. Init must come before Run, because Run indexes the table directly.
 */
using UnityEngine;

public class CGestorSonidosAmbiente : ISavRWSerialise
{
	/// <summary>
	/// Holds the sounds of one map: uCant counts the filled slots from the front of pArray, which
	/// Init sizes to that map's entry count.
	/// </summary>
	private class TListaSonidosAmbiente : ISavRWSerialise
	{
		public CSonidoAmbiente[] pArray;

		public uint uCant;

		public int Serialise(ISavRW _pRW)
		{
			// Writing and reading must use the same field order, so uCant always comes before the
			// array.
			uCant = _pRW.savType(uCant);
			pArray = _pRW.savSerialiseArray(pArray);
			return 0;
		}

		public TListaSonidosAmbiente()
		{
			pArray = null;
			uCant = 0u;
		}
	}

	private bool m_bOk;

	/// <summary>
	/// Index of the scenario whose sounds last ran; uint.MaxValue means none, so the next Run
	/// treats any scenario as new.
	/// </summary>
	private uint m_uUltEscenarioSonado;

	private uint m_uCantListasSon;

	private bool m_bSonidosDesactivados;

	private TListaSonidosAmbiente[] m_paTablaListasSon;

	public CGestorSonidosAmbiente()
	{
		m_bOk = false;
	}

	public int Init(CMsb Par)
	{
		// Releases any previous tables first, so Init can be called again.
		End();
		int result = 0;
		m_uCantListasSon = 0u;
		m_paTablaListasSon = null;
		m_uUltEscenarioSonado = uint.MaxValue;
		// There is one list per map; lists for maps with no entries keep a null pArray.
		uint numMapas = Globals.g_pMundo.GetMundoSectores().GetNumMapas();
		m_uCantListasSon = numMapas;
		m_paTablaListasSon = Arrays.NewArray<TListaSonidosAmbiente>(numMapas);
		uint[] sonidosPorMapa = new uint[numMapas];
		uint i = 0u;
		while (i < numMapas)
		{
			sonidosPorMapa[i] = 0u;
			i++;
		}
		m_bSonidosDesactivados = false;
		// Two passes: the first counts entries per map so each array gets its exact size, and the
		// second fills them. For example, entries for maps 0, 2 and 0 give counts [2, 0, 1].
		if (Par != null && Par.GetNumIndexed() > 0)
		{
			uint numEntradas = (uint)Par.GetNumIndexed();
			for (i = 0u; i < numEntradas; i++)
			{
				string nombreEscenario = Par.GetByIndex((int)i).FindKeyedStr("ESC");
				uint iMapa = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
				sonidosPorMapa[iMapa]++;
			}
			i = 0u;
			while (i < numMapas)
			{
				uint cantSonidos = sonidosPorMapa[i];
				if (cantSonidos > 0)
				{
					m_paTablaListasSon[i].pArray = Arrays.NewArray<CSonidoAmbiente>(cantSonidos);
				}
				i++;
			}
			// Stops at the first entry whose Init returns nonzero; that code becomes the result,
			// and the manager is not marked Ok.
			for (i = 0u; i < numEntradas && result == 0; i++)
			{
				CMsb entrada = Par.GetByIndex((int)i);
				string nombreEscenario = entrada.FindKeyedStr("ESC");
				uint iMapa = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
				// uCant also serves as the next free slot, so each map's array fills in config
				// order.
				result = m_paTablaListasSon[iMapa].pArray[m_paTablaListasSon[iMapa].uCant].Init(entrada);
				TListaSonidosAmbiente tListaSonidosAmbiente = m_paTablaListasSon[iMapa];
				tListaSonidosAmbiente.uCant++;
			}
		}
		sonidosPorMapa = null;
		m_bOk = result == 0;
		return result;
	}

	public void End()
	{
		if (IsOk())
		{
			if (m_paTablaListasSon != null)
			{
				for (uint iMapa = 0u; iMapa < m_uCantListasSon; iMapa++)
				{
					if (m_paTablaListasSon[iMapa].pArray != null)
					{
						m_paTablaListasSon[iMapa].pArray = null;
					}
				}
				m_paTablaListasSon = null;
			}
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void Run()
	{
		uint escenario = (uint)Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado()
			.GetEscenario();
		bool cambioEscenario = false;
		if (m_uUltEscenarioSonado != escenario)
		{
			// Skips stopping loops when no scenario has run yet.
			if (m_uUltEscenarioSonado != uint.MaxValue)
			{
				DesactivarSonidosLoop(m_uUltEscenarioSonado);
			}
			cambioEscenario = true;
		}
		if (!m_bSonidosDesactivados)
		{
			// While muted, sounds are not run and loops are not restarted; a map change while muted
			// is not recorded as heard, so its loops restart once unmuted.
			for (uint i = 0u; i < m_paTablaListasSon[escenario].uCant; i++)
			{
				CSonidoAmbiente cSonidoAmbiente = m_paTablaListasSon[escenario].pArray[i];
				cSonidoAmbiente.Run();
				if (cambioEscenario)
				{
					cSonidoAmbiente.PlaySiContinuo();
				}
			}
		}
		m_uUltEscenarioSonado = (m_bSonidosDesactivados && cambioEscenario) ? uint.MaxValue : escenario;
	}

	public void DesactivaSonidos()
	{
		desactivaVolumenTodos(_bDesactivar: true);
	}

	public void ActivaSonidos()
	{
		desactivaVolumenTodos(_bDesactivar: false);
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		m_uUltEscenarioSonado = _pRW.savType(m_uUltEscenarioSonado);
		m_uCantListasSon = _pRW.savType(m_uCantListasSon);
		m_bSonidosDesactivados = _pRW.savType(m_bSonidosDesactivados);
		m_paTablaListasSon = _pRW.savSerialiseArray(m_paTablaListasSon);
		// After loading, the mute flag is inverted so it differs from the target state and gets
		// past the early return in desactivaVolumenTodos. For example, a saved true becomes false,
		// and then the call with true mutes every sound and stores true again.
		if (_pRW.IsReading())
		{
			m_bSonidosDesactivados = !m_bSonidosDesactivados;
			desactivaVolumenTodos(!m_bSonidosDesactivados);
		}
		return 0;
	}

	private void DesactivarSonidosLoop(uint uEsc)
	{
		for (uint i = 0u; i < m_paTablaListasSon[uEsc].uCant; i++)
		{
			m_paTablaListasSon[uEsc].pArray[i].DesactivarSiContinuo();
		}
	}

	private void desactivaVolumenTodos(bool _bDesactivar)
	{
		// Returns early when already in the requested state, so repeated mute or unmute calls do
		// not touch the sounds again.
		if (_bDesactivar == m_bSonidosDesactivados)
		{
			return;
		}
		for (uint iMapa = 0u; iMapa < m_uCantListasSon; iMapa++)
		{
			TListaSonidosAmbiente tListaSonidosAmbiente = m_paTablaListasSon[iMapa];
			// Null lists and null sounds are skipped.
			if (tListaSonidosAmbiente == null)
			{
				continue;
			}
			for (uint i = 0u; i < tListaSonidosAmbiente.uCant; i++)
			{
				CSonidoAmbiente cSonidoAmbiente = tListaSonidosAmbiente.pArray[i];
				if (cSonidoAmbiente != null)
				{
					cSonidoAmbiente.Desactivar(_bDesactivar);
				}
			}
		}
		m_bSonidosDesactivados = _bDesactivar;
	}
}
