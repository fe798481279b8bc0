/*
 * Tracks which logistics zones are currently active for the player, each tagged with a zone type;
 * "HUIDA" is the only type name defined. Activar and Desactivar add and remove entries in a linked
 * list. The queries walk that list and delegate the sector test to the world's logistics
 * CIntZonas.EstaSectorEnZona. All list walks share the one iterator field, each resetting it with
 * Set and releasing it with End. The list and the ok flag are serialised.
 */
using System;
using UnityEngine;

[Serializable]
public class CZonasVisParaPlayer : ISavRWSerialise
{
	public class TInfoZona : ISavRWSerialise
	{
		public uint uZona;

		public uint uTipo;

		public int Serialise(ISavRW _pRW)
		{
			uZona = _pRW.savType(uZona);
			uTipo = _pRW.savType(uTipo);
			return 0;
		}
	}

	public const uint TZVP_HUIDA = 0u;

	public const uint CANT_TIPOS_ZONAS = 1u;

	/// <summary>
	/// Sentinel returned when no type matches or no active zone contains a sector.
	/// </summary>
	public const uint TZVP_DESCONOCIDA = uint.MaxValue;

	private static string[] st_pszNombreTipo = new string[1] { "HUIDA" };

	private bool m_bOk;

	private CLinkedListPtrIterator<TInfoZona> m_TInfoZona_Iter = new CLinkedListPtrIterator<TInfoZona>();

	private CLinkedListPtr<TInfoZona> m_ListaZonasActivas = new CLinkedListPtr<TInfoZona>();

	public CZonasVisParaPlayer()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Init()
	{
		int result = 0;
		End();
		BorraVars();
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

	public void GetListaZonasConSec(TSector pSec, CLinkedListPtr<TInfoZona> pLista)
	{
	}

	/// <summary>
	/// Returns the type of the first active entry, in list order, whose zone contains the sector.
	/// It returns TZVP_DESCONOCIDA if none does or the sector is null.
	/// </summary>
	public uint GetTipoZonaConSec(TSector pSec)
	{
		m_TInfoZona_Iter.Set(m_ListaZonasActivas, true);
		uint result = uint.MaxValue;
		while (!m_TInfoZona_Iter.IsAtEnd && result == uint.MaxValue && pSec != null)
		{
			TInfoZona tInfoZona = (TInfoZona)m_TInfoZona_Iter;
			if (Globals.g_pMundo.GetIntendencia().GetZonas().EstaSectorEnZona(pSec, tInfoZona.uZona))
			{
				result = tInfoZona.uTipo;
			}
			m_TInfoZona_Iter++;
		}
		m_TInfoZona_Iter.End();
		return result;
	}

	public bool EstaSecEnZonaConTipo(TSector pSec, uint uTipo)
	{
		m_TInfoZona_Iter.Set(m_ListaZonasActivas, true);
		bool result = false;
		while (!m_TInfoZona_Iter.IsAtEnd && !result && pSec != null)
		{
			TInfoZona tInfoZona = (TInfoZona)m_TInfoZona_Iter;
			if (tInfoZona.uTipo == uTipo && Globals.g_pMundo.GetIntendencia().GetZonas().EstaSectorEnZona(pSec, tInfoZona.uZona))
			{
				result = true;
			}
			m_TInfoZona_Iter++;
		}
		m_TInfoZona_Iter.End();
		return result;
	}

	/// <summary>
	/// Always appends a new entry; it does not check whether the zone is already active.
	/// </summary>
	public void Activar(uint uZona, uint uTipo)
	{
		TInfoZona pDato = new TInfoZona
		{
			uZona = uZona,
			uTipo = uTipo
		};
		m_ListaZonasActivas.Inserta(pDato);
	}

	/// <summary>
	/// Removes only the first entry with this zone number, whatever its type.
	/// </summary>
	public void Desactivar(uint uZona)
	{
		m_TInfoZona_Iter.Set(m_ListaZonasActivas, true);
		bool encontrado = false;
		while (!m_TInfoZona_Iter.IsAtEnd && !encontrado)
		{
			if (((TInfoZona)m_TInfoZona_Iter).uZona == uZona)
			{
				encontrado = true;
				m_TInfoZona_Iter.BorraAct();
			}
			m_TInfoZona_Iter++;
		}
		m_TInfoZona_Iter.End();
	}

	/// <summary>
	/// Case-insensitive lookup, so "huida" gives 0. An unknown name returns TZVP_DESCONOCIDA and
	/// sets pErr to 1; on success pErr is left unchanged.
	/// </summary>
	public uint GetTipoPorNombre(string pszNombreTipo, ref int pErr, string pszLugar)
	{
		uint result = uint.MaxValue;
		for (uint i = 0u; i < CANT_TIPOS_ZONAS && result == uint.MaxValue; i++)
		{
			if (Base.EqualStringNoCase(st_pszNombreTipo[i], pszNombreTipo))
			{
				result = i;
			}
		}
		if (result == uint.MaxValue)
		{
			pErr = 1;
		}
		return result;
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		_pRW.SavSerialiseList(m_ListaZonasActivas);
		return 0;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	private string GetNombreTipo(uint uTipo)
	{
		string result = "DESCONOCIDO";
		if (uTipo < 1)
		{
			result = st_pszNombreTipo[uTipo];
		}
		return result;
	}
}
