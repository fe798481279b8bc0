/*
 * Keeps a table of named logistics zones loaded from a CMsb config block, each grouping one or
 * more physical zones from various maps by scenario id and zone index. Init builds the table
 * through Init_Zona, which resolves every scenario and zone name into indices and CZona
 * references. Queries then answer whether a sector, a unit or a faction lies in a given logistics
 * zone by testing each physical member in turn. Every logistics zone also owns a list of entities
 * that callers add to and remove from. Serialise writes only names and indices, and the CZona
 * references are rebuilt from them on load.
 */
using System;
using UnityEngine;

[Serializable]
public class CIntZonas : ISavRWSerialise
{
	/// <summary>
	/// One logistics zone, with three parallel arrays of length uCantZonas: scenario id, zone index
	/// inside that scenario's map, and the resolved CZona.
	/// </summary>
	private class TDatZona : ISavRWSerialise
	{
		public string szNombre;

		public uint uCantZonas;

		public int[] paiNumZonas;

		public int[] paiNumEsc;

		public CZona[] papZonas;

		public CLinkedListPtr<CEnte> ListaEntes = new CLinkedListPtr<CEnte>();

		/// <summary>
		/// The field order must match on write and read, because miSav needs uCantZonas, paiNumEsc
		/// and paiNumZonas already read before it rebuilds papZonas.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			szNombre = _pRW.savStandardSerialise(szNombre);
			uCantZonas = _pRW.savType(uCantZonas);
			paiNumZonas = _pRW.savStandardSerialise(paiNumZonas);
			paiNumEsc = _pRW.savStandardSerialise(paiNumEsc);
			_pRW.SavSerialisePtrList(ListaEntes);
			miSav(_pRW);
			return 0;
		}

		public TDatZona()
		{
			paiNumZonas = null;
			paiNumEsc = null;
			papZonas = null;
			uCantZonas = 0u;
		}

		/// <summary>
		/// On read, rebuilds the CZona references from the saved indices by looking up map
		/// paiNumEsc[i] and then zone paiNumZonas[i]. On write it does nothing, since the
		/// references are not stored.
		/// </summary>
		public int miSav(ISavRW _pRW)
		{
			if (_pRW.IsReading())
			{
				papZonas = new CZona[uCantZonas];
				for (uint i = 0u; i < uCantZonas; i++)
				{
					papZonas[i] = Globals.g_pMundo.GetMundoSectores().GetMapa(paiNumEsc[i]).GetZona((uint)paiNumZonas[i]);
				}
			}
			return 0;
		}
	}

	private bool m_bOk;

	private uint m_uCantZonas;

	private TDatZona[] m_paZonas;

	public CIntZonas()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Init(CMsb pMsb)
	{
		int result = 0;
		End();
		BorraVars();
		// A null block or a block with no indexed entries leaves the table empty with a result of
		// 0, so the object still counts as ok.
		if (pMsb != null && pMsb.GetNumIndexed() > 0)
		{
			m_uCantZonas = (uint)pMsb.GetNumIndexed();
			m_paZonas = Arrays.NewArray<TDatZona>(m_uCantZonas);
			for (uint iZona = 0u; iZona < m_uCantZonas; iZona++)
			{
				int resultZona = Init_Zona(pMsb.GetByIndex((int)iZona), iZona);
				// Keeps the first nonzero error but goes on initialising the remaining zones.
				if (result == 0)
				{
					result = resultZona;
				}
			}
		}
		m_bOk = result == 0;
		return result;
	}

	public void End()
	{
		if (IsOk())
		{
			m_bOk = false;
			LiberaVars();
		}
	}

	/// <summary>
	/// Returns the index of the first zone whose name matches case-insensitively. It returns -1
	/// when there is no match or the object is not ok.
	/// </summary>
	public int GetNumZona(string pszNombre, bool bAvisarDeError = true)
	{
		int result = -1;
		for (int i = 0; i < m_uCantZonas && result == -1 && IsOk(); i++)
		{
			if (Base.EqualStringNoCase(pszNombre, m_paZonas[i].szNombre))
			{
				result = i;
			}
		}
		return result;
	}

	public int GetNumEscenario(uint nZonaInt, uint nIndZonaFisica)
	{
		int result = -1;
		if (IsOk())
		{
			result = m_paZonas[nZonaInt].paiNumEsc[nIndZonaFisica];
		}
		return result;
	}

	/// <summary>
	/// True if the unit's sector reports that it lies in any physical member of the zone. A null
	/// unit, a null sector or an out-of-range zone gives false.
	/// </summary>
	public bool EstaBichoEnZona(CBicho pBicho, uint nZonaInt)
	{
		bool result = false;
		if (nZonaInt < m_uCantZonas && pBicho != null && pBicho.GetSector() != null)
		{
			TDatZona tDatZona = m_paZonas[nZonaInt];
			for (uint i = 0u; i < tDatZona.uCantZonas && !result; i++)
			{
				result = pBicho.GetSector().GetEstaEnZona((uint)tDatZona.paiNumZonas[i], tDatZona.paiNumEsc[i]);
			}
		}
		return result;
	}

	public bool EstaSectorEnZona(TSector pSector, uint nZonaInt)
	{
		bool result = false;
		if (pSector != null && nZonaInt < m_uCantZonas)
		{
			TDatZona tDatZona = m_paZonas[nZonaInt];
			for (uint i = 0u; i < tDatZona.uCantZonas && !result; i++)
			{
				result = pSector.GetEstaEnZona((uint)tDatZona.paiNumZonas[i], tDatZona.paiNumEsc[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// True as soon as any physical member reports German units; the loop stops at the first hit.
	/// </summary>
	public bool TieneAlemanesLaZona(uint nZonaInt)
	{
		bool result = false;
		if (nZonaInt < m_uCantZonas)
		{
			TDatZona tDatZona = m_paZonas[nZonaInt];
			for (uint i = 0u; i < tDatZona.uCantZonas && !result; i++)
			{
				result = tDatZona.papZonas[i].TieneAlemanes();
			}
		}
		return result;
	}

	public bool TieneAliadosLaZona(uint nZonaInt)
	{
		bool result = false;
		if (nZonaInt < m_uCantZonas)
		{
			TDatZona tDatZona = m_paZonas[nZonaInt];
			for (uint i = 0u; i < tDatZona.uCantZonas && !result; i++)
			{
				result = tDatZona.papZonas[i].TieneAliados();
			}
		}
		return result;
	}

	public string GetNombreZona(uint nZonaInt)
	{
		string result = null;
		if (IsOk())
		{
			result = ((nZonaInt < m_uCantZonas) ? m_paZonas[nZonaInt].szNombre : "DESCONOCIDA");
		}
		return result;
	}

	/// <summary>
	/// Returns the nVecesBuscar-th zone that contains the sector, counting from 1. For example, if
	/// the sector is in zones 1, 3 and 4 and nVecesBuscar is 2, the count reaches 2 at i=3, which
	/// is returned. With no such match the result is -1.
	/// </summary>
	public int GetZonaDelSector(TSector pSec, uint nVecesBuscar = 1u)
	{
		uint coincidencias = 0u;
		int result = -1;
		for (int i = 0; i < m_uCantZonas && result == -1; i++)
		{
			if (EstaSectorEnZona(pSec, (uint)i) && ++coincidencias == nVecesBuscar)
			{
				result = i;
			}
		}
		return result;
	}

	public void InsertaEnte(int nZonaInt, CEnte pEnte)
	{
		if (nZonaInt >= 0 && nZonaInt < m_uCantZonas)
		{
			m_paZonas[nZonaInt].ListaEntes.Inserta(pEnte);
		}
	}

	public CLinkedListPtr<CEnte> GetListaEntes(uint nZonaInt)
	{
		CLinkedListPtr<CEnte> result = null;
		if (nZonaInt < m_uCantZonas)
		{
			result = m_paZonas[nZonaInt].ListaEntes;
		}
		return result;
	}

	public void SacaEnte(int nZonaInt, CEnte pEnte)
	{
		if (nZonaInt >= 0 && nZonaInt < m_uCantZonas)
		{
			m_paZonas[nZonaInt].ListaEntes.Saca(pEnte);
		}
	}

	public bool EstaEnteEnListaZona(uint nZonaInt, CEnte pEnte)
	{
		bool result = false;
		if (nZonaInt < m_uCantZonas)
		{
			result = m_paZonas[nZonaInt].ListaEntes.EstaInsertado(pEnte);
		}
		return result;
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		m_uCantZonas = _pRW.savType(m_uCantZonas);
		m_paZonas = _pRW.savSerialiseArray(m_paZonas);
		return 0;
	}

	private int GetNumEnMapa(uint nZonaInt, uint nIndZonaFisica)
	{
		int result = -1;
		if (IsOk())
		{
			result = m_paZonas[nZonaInt].paiNumZonas[nIndZonaFisica];
		}
		return result;
	}

	private CZona GetZonaFisica(uint nZonaInt, uint nIndZonaFisica)
	{
		CZona result = null;
		if (IsOk())
		{
			result = m_paZonas[nZonaInt].papZonas[nIndZonaFisica];
		}
		return result;
	}

	private uint GetCantZonas()
	{
		return m_uCantZonas;
	}

	private uint GetCantZonasFisicas(uint nZonaInt)
	{
		uint result = 0u;
		if (IsOk())
		{
			result = m_paZonas[nZonaInt].uCantZonas;
		}
		return result;
	}

	private void BorraVars()
	{
		m_paZonas = null;
		m_uCantZonas = 0u;
	}

	private void LiberaVars()
	{
		m_paZonas = null;
	}

	private int Init_Zona(CMsb pMsb, uint nZona)
	{
		int result = 0;
		TDatZona tDatZona = m_paZonas[nZona];
		// NOMBRE is required; the message given here is the error text used when it is missing.
		CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "NOMBRE", out tDatZona.szNombre, "", "ERR: falta el parámetro NOMBRE en una zona de intendencia\n");
		CMsb cMsb = pMsb.FindKey("LISTA_MAPZON");
		if (cMsb != null && cMsb.GetNumIndexed() != 0)
		{
			tDatZona.uCantZonas = (uint)cMsb.GetNumIndexed();
			tDatZona.paiNumEsc = new int[tDatZona.uCantZonas];
			tDatZona.paiNumZonas = new int[tDatZona.uCantZonas];
			tDatZona.papZonas = new CZona[tDatZona.uCantZonas];
			// Stops at the first entry whose map or zone cannot be resolved, returning 1.
			for (uint i = 0u; i < tDatZona.uCantZonas && result == 0; i++)
			{
				CMsb.INIT_STR_OBLIGATORIO_FMT(cMsb.GetByIndex((int)i), "ESC", out var pszDat, "", null);
				tDatZona.paiNumEsc[i] = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszDat);
				CMsb.INIT_STR_OBLIGATORIO_FMT(cMsb.GetByIndex((int)i), "ZON", out var pszDat2, "", null);
				CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa(tDatZona.paiNumEsc[i]);
				if (mapa != null)
				{
					tDatZona.paiNumZonas[i] = mapa.GetIndiceZona(pszDat2);
					tDatZona.papZonas[i] = mapa.GetZona(pszDat2);
					// A negative index from GetIndiceZona means the zone name was not found in
					// that map.
					if (tDatZona.paiNumZonas[i] < 0)
					{
						result = 1;
					}
				}
				else
				{
					result = 1;
				}
			}
		}
		return result;
	}
}
