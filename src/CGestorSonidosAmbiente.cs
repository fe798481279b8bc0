using UnityEngine;

/// <summary>
/// Holds one list of ambient sounds per map, indexed by the map id; only the currently viewed map's
/// sounds are run each frame.
/// </summary>
public class CGestorSonidosAmbiente : ISavRWSerialise
{
	private class TListaSonidosAmbiente : ISavRWSerialise
	{
		public CSonidoAmbiente[] pArray;

		public uint uCant;

		public int Serialise(ISavRW _pRW)
		{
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

	private uint m_uUltEscenarioSonado;

	private uint m_uCantListasSon;

	private bool m_bSonidosDesactivados;

	private TListaSonidosAmbiente[] m_paTablaListasSon;

	public CGestorSonidosAmbiente()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Builds the per-map lists in two passes: first counts sounds per map so each array is sized
	/// exactly, then fills them. Stops at the first sound whose Init returns nonzero and returns
	/// that code.
	/// </summary>
	public int Init(CMsb Par)
	{
		End();
		int num = 0;
		m_uCantListasSon = 0u;
		m_paTablaListasSon = null;
		// uint.MaxValue marks that no map has been heard yet, so the first Run skips stopping
		// loops on a previous map.
		m_uUltEscenarioSonado = uint.MaxValue;
		uint numMapas = Globals.g_pMundo.GetMundoSectores().GetNumMapas();
		m_uCantListasSon = numMapas;
		m_paTablaListasSon = Arrays.NewArray<TListaSonidosAmbiente>(numMapas);
		uint[] array = new uint[numMapas];
		uint num2 = 0u;
		while (num2 < numMapas)
		{
			array[num2] = 0u;
			num2++;
		}
		m_bSonidosDesactivados = false;
		if (Par != null && Par.GetNumIndexed() > 0)
		{
			uint num3 = (uint)Par.GetNumIndexed();
			for (num2 = 0u; num2 < num3; num2++)
			{
				string keyedStr = Par.GetByIndex((int)num2).FindKeyedStr("ESC");
				uint idEscenarioMundoVisualByName = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(keyedStr);
				// Each entry's "ESC" name is resolved to a map id that indexes this array, so it
				// must fall below GetNumMapas().
				array[idEscenarioMundoVisualByName]++;
			}
			num2 = 0u;
			while (num2 < numMapas)
			{
				uint num4 = array[num2];
				if (num4 > 0)
				{
					m_paTablaListasSon[num2].pArray = Arrays.NewArray<CSonidoAmbiente>(num4);
				}
				num2++;
			}
			for (num2 = 0u; num2 < num3 && num == 0; num2++)
			{
				CMsb byIndex = Par.GetByIndex((int)num2);
				string keyedStr2 = byIndex.FindKeyedStr("ESC");
				uint idEscenarioMundoVisualByName2 = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(keyedStr2);
				// uCant doubles as the fill cursor here; after the loop it equals the count from
				// the first pass for every map.
				num = m_paTablaListasSon[idEscenarioMundoVisualByName2].pArray[m_paTablaListasSon[idEscenarioMundoVisualByName2].uCant].Init(byIndex);
				TListaSonidosAmbiente tListaSonidosAmbiente = m_paTablaListasSon[idEscenarioMundoVisualByName2];
				tListaSonidosAmbiente.uCant++;
			}
		}
		array = null;
		m_bOk = num == 0;
		return num;
	}

	public void End()
	{
		if (IsOk())
		{
			if (m_paTablaListasSon != null)
			{
				for (uint num = 0u; num < m_uCantListasSon; num++)
				{
					if (m_paTablaListasSon[num].pArray != null)
					{
						m_paTablaListasSon[num].pArray = null;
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
		bool flag = false;
		// On a map change the old map's loops stop first, then the new map's looping sounds are
		// restarted below.
		if (m_uUltEscenarioSonado != escenario)
		{
			if (m_uUltEscenarioSonado != uint.MaxValue)
			{
				DesactivarSonidosLoop(m_uUltEscenarioSonado);
			}
			flag = true;
		}
		if (!m_bSonidosDesactivados)
		{
			// While muted, sounds are not run and loops are not restarted; a map change while muted
			// is not recorded as heard, so its loops restart once unmuted.
			for (uint num = 0u; num < m_paTablaListasSon[escenario].uCant; num++)
			{
				CSonidoAmbiente cSonidoAmbiente = m_paTablaListasSon[escenario].pArray[num];
				cSonidoAmbiente.Run();
				if (flag)
				{
					cSonidoAmbiente.PlaySiContinuo();
				}
			}
		}
		m_uUltEscenarioSonado = (m_bSonidosDesactivados && flag) ? uint.MaxValue : escenario;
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
		// After loading, the saved mute state is reapplied to every sound so volumes match it.
		if (_pRW.IsReading())
		{
			m_bSonidosDesactivados = !m_bSonidosDesactivados;
			desactivaVolumenTodos(!m_bSonidosDesactivados);
		}
		return 0;
	}

	private void DesactivarSonidosLoop(uint uEsc)
	{
		for (uint num = 0u; num < m_paTablaListasSon[uEsc].uCant; num++)
		{
			m_paTablaListasSon[uEsc].pArray[num].DesactivarSiContinuo();
		}
	}

	private void desactivaVolumenTodos(bool _bDesactivar)
	{
		// Returns early when the state is unchanged, so repeated mute or unmute calls touch no
		// sound.
		if (_bDesactivar == m_bSonidosDesactivados)
		{
			return;
		}
		for (uint num = 0u; num < m_uCantListasSon; num++)
		{
			TListaSonidosAmbiente tListaSonidosAmbiente = m_paTablaListasSon[num];
			if (tListaSonidosAmbiente == null)
			{
				continue;
			}
			for (uint num2 = 0u; num2 < tListaSonidosAmbiente.uCant; num2++)
			{
				CSonidoAmbiente cSonidoAmbiente = tListaSonidosAmbiente.pArray[num2];
				if (cSonidoAmbiente != null)
				{
					cSonidoAmbiente.Desactivar(_bDesactivar);
				}
			}
		}
		m_bSonidosDesactivados = _bDesactivar;
	}
}
