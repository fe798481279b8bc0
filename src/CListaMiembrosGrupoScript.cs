/*
 * Keeps the members of a script group in two synchronised forms: a linked list used for inserting
 * and removing, and an index-addressed array that every query walks. The array is rebuilt from the
 * list after each change. Records added for a creature or patrol entity are passed to that member
 * with message 93 after their script-state pointer is cleared. Queries pick members by life, zone,
 * distance, script or a selection criterion, and some of them fill a list the caller passes in.
 * Saving writes the counts and each record; loading fills the array first and then rebuilds the
 * list from it.
 */
using System;

public class CListaMiembrosGrupoScript
{
	/// <summary>
	/// Same value as the 0xffffffff that the index lookups return when no member matches.
	/// </summary>
	public enum AnonymousEnum : uint
	{
		LBGS_INDICE_MIEMBRO_INVALIDO = 0xffffffff
	};

	/// <summary>
	/// Per-member record holding the member handle, its script-state pointer and the last finished
	/// script.
	/// </summary>
	public class TDatMiembro
	{
		/// <summary>
		/// Cleared before message 93 is sent; while it is null, every availability and flag check
		/// on this member fails. It is not saved, so loaded records start with it null.
		/// </summary>
		public TStScript pStScript;

		/// <summary>
		/// Copied from pStScript by SincronizarUltScriptFinalizado and kept across save and load.
		/// </summary>
		public CScript pUltScriptFinalizado;

		public TMiembroGS Miembro = new TMiembroGS();

		public TDatMiembro()
		{
			pStScript = null;
			pUltScriptFinalizado = null;
		}

		public TMiembroGS GetMiembro()
		{
			return Miembro;
		}

		/// <summary>
		/// Handles the member first and then the last finished script, so writing and reading must
		/// use the same order.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			Miembro.Serialise(_pRW);
			miSav(_pRW);
			return 0;
		}

		public int miSav(ISavRW _pRW)
		{
			int iRes = 0;
			Scripts_IncludeInterno.Sav_pScript(ref pUltScriptFinalizado, _pRW);
			return iRes;
		}
	}

	/// <summary>
	/// Single iterator shared by removal and by the table rebuild; each use calls Set and ends with
	/// End, so those uses must not overlap.
	/// </summary>
	private CLinkedListPtrIterator<TDatMiembro> m_TDatMiembro_Iter = new CLinkedListPtrIterator<TDatMiembro>();

	private bool m_bOk;

	/// <summary>
	/// Capacity of the array. It only grows, so it can exceed m_uCantMiembros, and slots past the
	/// count may hold stale records.
	/// </summary>
	private uint m_uTamTablaMiembros;

	/// <summary>
	/// Number of valid leading entries in m_papTablaMiembros; every index loop stops here.
	/// </summary>
	private uint m_uCantMiembros;

	private TDatMiembro[] m_papTablaMiembros;

	/// <summary>
	/// Insertion and removal act here first; UpdateTablaMiembros then copies the list into the
	/// array in list order.
	/// </summary>
	private CLinkedListPtr<CListaMiembrosGrupoScript.TDatMiembro> m_ListaMiembros = new CLinkedListPtr<CListaMiembrosGrupoScript.TDatMiembro>();

	/// <summary>
	/// Used to look up scripts by name for the script criterion.
	/// </summary>
	private readonly CGrupoScript m_pGrupo;

	public CListaMiembrosGrupoScript(CGrupoScript pGrupo)
	{
		m_bOk = false;
		m_pGrupo = pGrupo;
	}

	/// <summary>
	/// Preallocates the array to the token count, but a token is added only when the world finds a
	/// creature for it. With 5 tokens and 3 found, the capacity is 5 and the count is 3. Members
	/// are stored by token, and PostCargaBichos later calls BuscaPuntero on each. A null or empty
	/// table leaves a valid, empty list.
	/// </summary>
	public int Init(CMsb pMsb)
	{
		// End frees only when the list is already valid; BorraVars then resets counts and capacity
		// in every case.
		End();
		BorraVars();
		int iRes = 0;
		if ((pMsb != null) && (pMsb.GetNumIndexed() > 0))
		{
			m_uTamTablaMiembros = (uint)pMsb.GetNumIndexed();
			m_papTablaMiembros = new TDatMiembro[(int)m_uTamTablaMiembros];

			for (int i = 0; (i < pMsb.GetNumIndexed()) && (iRes == 0); i++)
			{
				string sSt = pMsb.GetByIndex(i).GetStr();
				InsertaMiembroEnInit(sSt);
			}
		}
		if (iRes == 0)
		{
			m_bOk = true;
		}
		return iRes;
	}

	/// <summary>
	/// Resets to an empty, valid list without reading any token table.
	/// </summary>
	public int InitDesdeGrabaCarga()
	{
		End();
		BorraVars();
		int iRes = 0;
		if (iRes == 0)
		{
			m_bOk = true;
		}
		return iRes;
	}

	/// <summary>
	/// Frees the array and list only when valid. Counts and capacity are left as they were; Init
	/// and InitDesdeGrabaCarga clear them through BorraVars.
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
	/// Returns 0 only when the token is non-empty and SetPorToken left a valid pointer. A non-empty
	/// token whose pointer is invalid is still inserted but returns 1. Unlike the creature and
	/// entity overloads, no message 93 is sent, and pStScript stays null.
	/// </summary>
	public int InsertaMiembro(string pszToken)
	{
		int iRes = 1;
		if (!string.IsNullOrEmpty(pszToken))
		{
			CListaMiembrosGrupoScript.TDatMiembro DatMi = new CListaMiembrosGrupoScript.TDatMiembro();
			DatMi.Miembro.SetPorToken(pszToken);
			m_ListaMiembros.Inserta(DatMi);
			UpdateTablaMiembros();
			if (DatMi.Miembro.HayPunteroValido())
			{
				iRes = 0;
			}
		}
		return iRes;
	}

	public void InsertaMiembro(CBicho pBicho)
	{
		if (pBicho != null)
		{
			CListaMiembrosGrupoScript.TDatMiembro DatMi = new CListaMiembrosGrupoScript.TDatMiembro();
			DatMi.Miembro.SetBicho(pBicho);
			InsertaMiembro(DatMi);
		}
	}

	public void InsertaMiembro(CEntePatrulla pEnte)
	{
		if (pEnte != null)
		{
			CListaMiembrosGrupoScript.TDatMiembro DatMi = new CListaMiembrosGrupoScript.TDatMiembro();
			DatMi.Miembro.SetEntePat(pEnte);
			InsertaMiembro(DatMi);
		}
	}

	/// <summary>
	/// Looks the token up in the world and removes by creature if one is found, else by entity.
	/// Returns 0 for any non-empty token, even when nothing matched.
	/// </summary>
	public int EliminaMiembro(string pszToken)
	{
		int iRes = 1;
		if (!string.IsNullOrEmpty(pszToken))
		{
			CBicho pBicho = null;
			CEnte pEnte = null;
			Globals.g_pMundo.GetEnteOBichoPorToken(pszToken, ref pBicho, ref pEnte);
			if (pBicho != null)
			{
				EliminaMiembro(pBicho);
			}
			else if (pEnte != null)
			{
				EliminaMiembro((CEntePatrulla)(object)pEnte);
			}
			iRes = 0;
		}
		return iRes;
	}

	/// <summary>
	/// Removes only the first record matching the creature, then rebuilds the array.
	/// </summary>
	public void EliminaMiembro(CBicho pBicho)
	{
		if (pBicho != null)
		{
			m_TDatMiembro_Iter.Set(m_ListaMiembros, true);
			bool bSeguir = true;
			while (!m_TDatMiembro_Iter.IsAtEnd && bSeguir)
			{
				if (((TDatMiembro)m_TDatMiembro_Iter).Miembro.EsElBicho(pBicho))
				{
					m_TDatMiembro_Iter.BorraAct();
					bSeguir = false;
				}
				++m_TDatMiembro_Iter;
			}
			m_TDatMiembro_Iter.End();
			UpdateTablaMiembros();
		}
	}

	/// <summary>
	/// Same first-match removal as the creature overload, matching by entity.
	/// </summary>
	public void EliminaMiembro(CEntePatrulla pEnte)
	{
		if (pEnte != null)
		{
			m_TDatMiembro_Iter.Set(m_ListaMiembros, true);
			bool bSeguir = true;
			while (!m_TDatMiembro_Iter.IsAtEnd && bSeguir)
			{
				if (((TDatMiembro)m_TDatMiembro_Iter).Miembro.EsElEnte(pEnte))
				{
					m_TDatMiembro_Iter.BorraAct();
					bSeguir = false;
				}
				++m_TDatMiembro_Iter;
			}
			m_TDatMiembro_Iter.End();
			UpdateTablaMiembros();
		}
	}

	/// <summary>
	/// Clears each member's script-state pointer and resends message 93 with its record, in table
	/// order.
	/// </summary>
	public void ObtenerTodosLosStScript()
	{
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			m_papTablaMiembros[i].pStScript = null;
			m_papTablaMiembros[i].Miembro.GetReceptorMensajes().RecibeMensaje(93, m_papTablaMiembros[i]);
		}
	}

	/// <summary>
	/// Calls BuscaPuntero on each member and stops at the first non-zero result, returning it;
	/// members after that one are not attempted.
	/// </summary>
	public int PostCargaBichos()
	{
		int iRes = 0;
		for (uint i = 0; (i < m_uCantMiembros) && (iRes == 0); i++)
		{
			iRes = m_papTablaMiembros[i].Miembro.BuscaPuntero();
		}
		return iRes;
	}

	/// <summary>
	/// No range check: i must be below GetCantMiembros.
	/// </summary>
	public TMiembroGS GetMiembro(uint i)
	{
		return m_papTablaMiembros[i].GetMiembro();
	}

	public uint GetCantMiembros()
	{
		return m_uCantMiembros;
	}

	/// <summary>
	/// Counts the members that are neither dead nor dying.
	/// </summary>
	public uint GetCantMiembrosVivos()
	{
		uint uRes = 0;
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			if (!m_papTablaMiembros[i].Miembro.EstaMuertoOMuriendo())
			{
				++uRes;
			}
		}
		return uRes;
	}

	/// <summary>
	/// Also excludes members for which EstaAmordazado is true.
	/// </summary>
	public uint GetCantMiembrosVivosSinAmordazar()
	{
		uint uRes = 0;
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			if (!m_papTablaMiembros[i].Miembro.EstaMuertoOMuriendo() && !m_papTablaMiembros[i].Miembro.EstaAmordazado())
			{
				++uRes;
			}
		}
		return uRes;
	}

	/// <summary>
	/// Returns the first member in table order that has a script state, is available for scripts
	/// and has no current script, or null.
	/// </summary>
	public TMiembroGS GetUnMiembroDisponibleYSinScript()
	{
		TMiembroGS pMiembroRes = null;
		for (uint i = 0; (i < m_uCantMiembros) && (pMiembroRes == null); i++)
		{
			if (IsMiembroDisponibleYSinScript(i))
			{
				pMiembroRes = m_papTablaMiembros[i].Miembro;
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// n counts from 1. With suitable members at indices 0, 2 and 4, n = 2 returns index 2; n = 0,
	/// or n above the number of suitable members, returns null.
	/// </summary>
	public TMiembroGS GetMiembroNEsimoDisponibleYSinScript(uint n)
	{
		TMiembroGS pMiembroRes = null;
		uint uContador = 0;
		for (uint i = 0; (i < m_uCantMiembros) && (pMiembroRes == null); i++)
		{
			if (IsMiembroDisponibleYSinScript(i))
			{
				uContador++;
				if (uContador == n)
				{
					pMiembroRes = m_papTablaMiembros[i].Miembro;
				}
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// IsMiembroDisponible has already checked pStScript for null, so reading pScriptAct is
	/// guarded. Names compare case-insensitively, and the first match wins.
	/// </summary>
	public TMiembroGS GetUnMiembroDisponibleYConElScript(string pszNombreScript)
	{
		TMiembroGS pMiembroRes = null;
		for (uint i = 0; (i < m_uCantMiembros) && (pMiembroRes == null); i++)
		{
			if (IsMiembroDisponible(i))
			{
				CScript pScript = m_papTablaMiembros[i].pStScript.pScriptAct;
				if ((pScript != null) && Base.EqualStringNoCase(pScript.GetNombre(), pszNombreScript))
				{
					pMiembroRes = m_papTablaMiembros[i].GetMiembro();
				}
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// Sends message 95 with one shared TMsgPuedesMatar to each member in turn and returns the
	/// first whose handler sets bPuedes.
	/// </summary>
	public TMiembroGS GetUnMiembroQuePuedaMatarA(CBicho pBichoVictima)
	{
		TMiembroGS pMiembroRes = null;
		bool bSeguir = true;
		TMsgPuedesMatar DatMsg = new TMsgPuedesMatar();
		DatMsg.pBichoVictima = pBichoVictima;
		DatMsg.bPuedes = false;
		for (uint i = 0; (i < m_uCantMiembros) && bSeguir; i++)
		{
			m_papTablaMiembros[i].Miembro.GetReceptorMensajes().RecibeMensaje(95, DatMsg);
			if (DatMsg.bPuedes)
			{
				bSeguir = false;
				pMiembroRes = m_papTablaMiembros[i].Miembro;
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// Skips dead or dying members. The first live one seeds the minimum, so the starting 0.0 never
	/// wins, and ties keep the earlier index. Returns null when none is alive.
	/// </summary>
	public TMiembroGS GetMiembroMasCercanoA(TVector3 vPos)
	{
		float fMenorDistanciaEncontrada = 0.0f;
		TMiembroGS pMiembroRes = null;
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			TMiembroGS pMiembro = m_papTablaMiembros[i].GetMiembro();
			if (!pMiembro.EstaMuertoOMuriendo())
			{
				float fDistanciaActual = GlobalMembers.Dist2Vector(vPos, pMiembro.GetPos());
				if ((pMiembroRes == null) || (fDistanciaActual < fMenorDistanciaEncontrada))
				{
					pMiembroRes = pMiembro;
					fMenorDistanciaEncontrada = fDistanciaActual;
				}
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// Like GetMiembroMasCercanoA, but only among available, script-free members whose escenario
	/// index equals that of DPos.pSector.
	/// </summary>
	public TMiembroGS GetMiembroDisponibleYSinScriptMasCercanoADPos(TDescriptorPosicion DPos)
	{
		float fMenorDistanciaEncontrada = 0.0f;
		TMiembroGS pMiembroRes = null;
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			if (IsMiembroDisponibleYSinScript(i))
			{
				TMiembroGS pMiembro = m_papTablaMiembros[i].GetMiembro();
				if (pMiembro.GetEscenario() == DPos.pSector.GetIndiceEscenario())
				{
					float fDistanciaActual = GlobalMembers.Dist2Vector(DPos.Posicion, pMiembro.GetPos());
					if ((pMiembroRes == null) || (fDistanciaActual < fMenorDistanciaEncontrada))
					{
						pMiembroRes = pMiembro;
						fMenorDistanciaEncontrada = fDistanciaActual;
					}
				}
			}
		}
		return pMiembroRes;
	}

	/// <summary>
	/// Same search over available members, whether or not they run a script.
	/// </summary>
	public TMiembroGS GetMiembroDisponibleMasCercanoADPos(TDescriptorPosicion DPos)
	{
		float fMenorDistanciaEncontrada = 0.0f;
		TMiembroGS pMiembroRes = null;
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			if (IsMiembroDisponible(i))
			{
				TMiembroGS pMiembro = m_papTablaMiembros[i].GetMiembro();
				if (pMiembro.GetEscenario() == DPos.pSector.GetIndiceEscenario())
				{
					float fDistanciaActual = GlobalMembers.Dist2Vector(DPos.Posicion, pMiembro.GetPos());
					if ((pMiembroRes == null) || (fDistanciaActual < fMenorDistanciaEncontrada))
					{
						pMiembroRes = pMiembro;
						fMenorDistanciaEncontrada = fDistanciaActual;
					}
				}
			}
		}
		return pMiembroRes;
	}

	public bool Contiene(CBicho pBicho)
	{
		bool bRes = false;
		if (pBicho != null)
		{
			for (uint i = 0; (i < m_uCantMiembros) && !bRes; i++)
			{
				if (m_papTablaMiembros[i].Miembro.EsElBicho(pBicho))
				{
					bRes = true;
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// Matches by message receiver rather than by reference, so a separate TMiembroGS wrapping the
	/// same receiver counts as contained.
	/// </summary>
	public bool Contiene(TMiembroGS pMiembro)
	{
		bool bRes = false;
		if (pMiembro != null)
		{
			for (uint i = 0; (i < m_uCantMiembros) && !bRes; i++)
			{
				if (m_papTablaMiembros[i].Miembro.EsElReceptorMensajes(pMiembro.GetReceptorMensajes()))
				{
					bRes = true;
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// True for an empty group; the result turns false at the first member that is neither dead nor
	/// dying.
	/// </summary>
	public bool EstanTodosMuertos()
	{
		bool bRes = true;
		for (uint i = 0; (i < m_uCantMiembros) & bRes; i++)
		{
			if (!m_papTablaMiembros[i].Miembro.EstaMuertoOMuriendo())
			{
				bRes = false;
			}
		}
		return bRes;
	}

	/// <summary>
	/// Dead or dying members are ignored, so a group with none alive returns true. A live member
	/// fails when its sector's escenario differs from iEsc or its sector is not in zone iZona.
	/// </summary>
	public bool EstanTodosMiembrosVivosEnZona(int iZona, int iEsc)
	{
		bool bRes = true;
		for (uint i = 0; (i < m_uCantMiembros) && (bRes != false); i++)
		{
			TMiembroGS pMiembro = m_papTablaMiembros[i].Miembro;
			if (!pMiembro.EstaMuertoOMuriendo())
			{
				if (pMiembro.GetSector().GetIndiceEscenario() != iEsc || !pMiembro.GetSector().GetEstaEnZona((uint)iZona))
				{
					bRes = false;
				}
			}
		}
		return bRes;
	}

	public bool EstanTodosMiembrosVivosEnZonaInt(uint uZona)
	{
		bool bRes = true;
		for (uint i = 0; (i < m_uCantMiembros) && (bRes != false); i++)
		{
			TMiembroGS pMiembro = m_papTablaMiembros[i].Miembro;
			if (!pMiembro.EstaMuertoOMuriendo() && !pMiembro.EstaEnZonaInt(uZona))
			{
				bRes = false;
			}
		}
		return bRes;
	}

	/// <summary>
	/// Checks EsActivo instead of life, so inactive members outside the zone do not make it fail.
	/// </summary>
	public bool EstanTodosMiembrosActivosEnZonaInt(uint uZona)
	{
		bool bRes = true;
		for (uint i = 0; (i < m_uCantMiembros) && (bRes != false); i++)
		{
			TMiembroGS pMiembro = m_papTablaMiembros[i].Miembro;
			if (pMiembro.EsActivo() && !pMiembro.EstaEnZonaInt(uZona))
			{
				bRes = false;
			}
		}
		return bRes;
	}

	/// <summary>
	/// A member not in this group yields the 0xffffffff index and so returns false.
	/// </summary>
	public bool IsMiembroDisponible(TMiembroGS pMiembro)
	{
		bool bRes = false;
		if (pMiembro != null)
		{
			uint uiIndice = GetIndiceMiembro(pMiembro.GetReceptorMensajes());
			if (uiIndice != 0xffffffff)
			{
				bRes = IsMiembroDisponible(uiIndice);
			}
		}
		return bRes;
	}

	/// <summary>
	/// The member must be in this group, because its index is used without the 0xffffffff check.
	/// </summary>
	public void SincronizarUltScriptFinalizado(TMiembroGS pMiembro)
	{
		SincronizarUltScriptFinalizado(GetIndiceMiembro(pMiembro.GetReceptorMensajes()));
	}

	/// <summary>
	/// A uCant of 0xffffffff means the whole group. The result is true only for TC_BICHO when its
	/// creature passes the flags, and for TC_OCUPA_POSPREDEF in every case; other types return
	/// false whatever they add.
	/// </summary>
	public bool CrearListaMiembrosSegunCriSelBi(TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista, CBicho pBichoMi = null)
	{
		uint uCantPedidos = pCriterio.uCant;
		if (uCantPedidos == 0xffffffff)
		{
			uCantPedidos = m_uCantMiembros;
		}
		bool bMiembroUnicoCorrecto = false;
		switch (pCriterio.Tipo)
		{
		case TTipoCriSelBi.TC_BICHO:
		{
			CBicho pBicho = ((TCriSelBi_Bicho)(object)pCriterio).Bicho.pBicho;
			if ((pBicho != null) && CumpleFlagsCriSelBi(pBicho, pCriterio))
			{
				TMiembroGS Miembro = new TMiembroGS();
				Miembro.SetBicho(pBicho);
				pLista.Inserta(Miembro);
				bMiembroUnicoCorrecto = true;
			}
			break;
		}
		case TTipoCriSelBi.TC_MIEMBRO:
		{
			TMiembroGS pMiembro = ((TCriSelBi_Miembro)(object)pCriterio).Miembro;
			if (CumpleFlagsCriSelBi(pMiembro, pCriterio))
			{
				pLista.Inserta(pMiembro);
			}
			break;
		}
		case TTipoCriSelBi.TC_CUALQUIERA:
		{
			CrearListaMiembrosSegunCriSelBi_Cualquiera(uCantPedidos, pCriterio, pLista);
			break;
		}
		case TTipoCriSelBi.TC_CON_ACTITUD:
		{
			CrearListaMiembrosSegunCriSelBi_ConActitud(uCantPedidos, pCriterio, pLista);
			break;
		}
		case TTipoCriSelBi.TC_CON_SCRIPT:
		{
			CrearListaMiembrosSegunCriSelBi_ConScript(uCantPedidos, pCriterio, pLista);
			break;
		}
		case TTipoCriSelBi.TC_MAS_CERCANO_A_POS:
		{
			CrearListaMiembrosSegunCriSelBi_MasCercanoAPos(uCantPedidos, pCriterio, pLista);
			break;
		}
		case TTipoCriSelBi.TC_MAS_CERCANO_A_MI:
		{
			CrearListaMiembrosSegunCriSelBi_MasCercanoABicho(uCantPedidos, pCriterio, pLista, pBichoMi);
			break;
		}
		case TTipoCriSelBi.TC_OCUPA_POSPREDEF:
		{
			CrearListaMiembrosSegunCriSelBi_OcupaPosPredef(uCantPedidos, pCriterio, pLista);
			bMiembroUnicoCorrecto = true;
			break;
		}
		}
		// With flag 0x80000000, a short result is topped up in table order with available,
		// script-free members not yet listed. Asking for 3 when the criterion gave 1 adds up to 2
		// more.
		if ((pLista.Cuenta() < uCantPedidos) && pCriterio.Flags.IsSet(0x80000000u))
		{
			for (uint i = 0; (i < m_uCantMiembros) && (pLista.Cuenta() < uCantPedidos); i++)
			{
				if (IsMiembroDisponibleYSinScript(i) && !pLista.EstaInsertado(GetMiembro(i)))
				{
					pLista.Inserta(GetMiembro(i));
				}
			}
		}
		return bMiembroUnicoCorrecto;
	}

	/// <summary>
	/// Available means a script state exists, it allows scripts and the member is active; the
	/// current script is not looked at.
	/// </summary>
	private bool IsMiembroDisponible(uint i)
	{
		return (m_papTablaMiembros[i].pStScript != null) && m_papTablaMiembros[i].pStScript.bDisponibleParaScript && m_papTablaMiembros[i].Miembro.EsActivo();
	}

	/// <summary>
	/// Does not check EsActivo, unlike IsMiembroDisponible.
	/// </summary>
	private bool IsMiembroDisponibleYSinScript(uint i)
	{
		return (m_papTablaMiembros[i].pStScript != null) && m_papTablaMiembros[i].pStScript.bDisponibleParaScript && (m_papTablaMiembros[i].pStScript.pScriptAct == null);
	}

	/// <summary>
	/// Linear search returning the first matching index or 0xffffffff; null input also gives
	/// 0xffffffff.
	/// </summary>
	private uint GetIndiceMiembro(CBicho pBicho)
	{
		uint uiRes = 0xffffffff;
		bool bSeguir = true;
		if (pBicho != null)
		{
			for (uint i = 0; (i < m_uCantMiembros) && bSeguir; i++)
			{
				if (m_papTablaMiembros[i].Miembro.EsElBicho(pBicho))
				{
					bSeguir = false;
					uiRes = i;
				}
			}
		}
		return uiRes;
	}

	private uint GetIndiceMiembro(CEntePatrulla pEnte)
	{
		uint uiRes = 0xffffffff;
		bool bSeguir = true;
		if (pEnte != null)
		{
			for (uint i = 0; (i < m_uCantMiembros) && bSeguir; i++)
			{
				if (m_papTablaMiembros[i].Miembro.EsElEnte(pEnte))
				{
					bSeguir = false;
					uiRes = i;
				}
			}
		}
		return uiRes;
	}

	/// <summary>
	/// Same first-match search, keyed on the message receiver.
	/// </summary>
	private uint GetIndiceMiembro(CReceptorMensajes pPunt)
	{
		uint uiRes = 0xffffffff;
		bool bSeguir = true;
		if (pPunt != null)
		{
			for (uint i = 0; (i < m_uCantMiembros) && bSeguir; i++)
			{
				if (m_papTablaMiembros[i].Miembro.EsElReceptorMensajes(pPunt))
				{
					bSeguir = false;
					uiRes = i;
				}
			}
		}
		return uiRes;
	}

	/// <summary>
	/// Leaves the saved value unchanged when pStScript is null.
	/// </summary>
	private void SincronizarUltScriptFinalizado(uint i)
	{
		if (m_papTablaMiembros[i].pStScript != null)
		{
			m_papTablaMiembros[i].pUltScriptFinalizado = m_papTablaMiembros[i].pStScript.pUltScriptFinalizado;
		}
	}

	/// <summary>
	/// Grows the array to the list count when needed and never shrinks it. It then copies records
	/// in list order into the first m_uCantMiembros slots.
	/// </summary>
	private void UpdateTablaMiembros()
	{
		m_uCantMiembros = m_ListaMiembros.Cuenta();
		if (m_uCantMiembros > m_uTamTablaMiembros)
		{
			m_uTamTablaMiembros = m_uCantMiembros;
			m_papTablaMiembros = null;
			m_papTablaMiembros = new TDatMiembro[(int)m_uTamTablaMiembros];
		}
		m_TDatMiembro_Iter.Set(m_ListaMiembros, true);
		uint i = 0;
		while (!m_TDatMiembro_Iter.IsAtEnd)
		{
			m_papTablaMiembros[i] = (TDatMiembro)m_TDatMiembro_Iter;
			++m_TDatMiembro_Iter;
			i++;
		}
		m_TDatMiembro_Iter.End();
	}

	/// <summary>
	/// Rebuilds the list from the array, for the load path where the array is filled first.
	/// </summary>
	private void UpdateListaMiembros()
	{
		m_ListaMiembros.End();
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			m_ListaMiembros.Inserta(m_papTablaMiembros[(int)i]);
		}
	}

	/// <summary>
	/// Unlike LiberaVars, also zeroes capacity and count.
	/// </summary>
	private void BorraVars()
	{
		m_papTablaMiembros = null;
		m_uTamTablaMiembros = 0;
		m_uCantMiembros = 0;
		m_ListaMiembros.End();
	}

	private void LiberaVars()
	{
		m_papTablaMiembros = null;
		m_ListaMiembros.End();
	}

	/// <summary>
	/// Bubble-sorts indices by their Dist2Vector value to the position, and each pass scans one
	/// slot fewer. Example: distances 5, 2, 9 give indices 1, 0, 2 after one swapping pass, then a
	/// second pass with no swaps ends the loop. With no members it returns null, which callers
	/// never index because their loops stop at m_uCantMiembros.
	/// </summary>
	private uint[] CrearListaMiembrosOrdenadosPorCercaniaAPos(TDescriptorPosicion DPos)
	{
		uint[] pIndices = null;
		float[] pDistancias = null;
		if (m_uCantMiembros > 0)
		{
			pIndices = new uint[(int)m_uCantMiembros];
			pDistancias = new float[(int)m_uCantMiembros];
		}
		for (uint i = 0; i < m_uCantMiembros; i++)
		{
			TMiembroGS pMiembro = GetMiembro(i);
			pIndices[i] = i;
			pDistancias[i] = GlobalMembers.Dist2Vector(DPos.Posicion, pMiembro.GetPos());
		}
		int iPasada = 0;
		bool bOrdenado;
		do
		{
			bOrdenado = true;
			for (int i = 0; i < -iPasada + (int)m_uCantMiembros - 1; i++)
			{
				if (pDistancias[i] > pDistancias[i + 1])
				{
					bOrdenado = false;
					uint uiInd = pIndices[i];
					float fDist = pDistancias[i];
					pDistancias[i] = pDistancias[i + 1];
					pIndices[i] = pIndices[i + 1];
					pDistancias[i + 1] = fDist;
					pIndices[i + 1] = uiInd;
				}
			}
			++iPasada;
		} while (bOrdenado == false);
		pDistancias = null;
		return pIndices;
	}

	/// <summary>
	/// Adds members whose flags pass and whose ActitudScript equals the criterion's. The flags
	/// check runs first and fails on a null pStScript, which guards the actitud read. Flag
	/// 0x40000000 inverts the choice, so the members that fail are added instead.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_ConActitud(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista)
	{
		TCriSelBi_ConActitud CSB = (TCriSelBi_ConActitud)(object)pCriterio;
		for (uint i = 0, uContadorAñadidos = 0; (i < m_uCantMiembros) && (uContadorAñadidos < uCantPedidos); i++)
		{
			bool bAñadir = false;
			if (CumpleFlagsCriSelBi(i, pCriterio) && (m_papTablaMiembros[i].pStScript.ActitudScript == CSB.Actitud))
			{
				bAñadir = true;
			}
			if (pCriterio.Flags.IsSet(0x40000000u))
			{
				bAñadir = !bAñadir;
			}
			if (bAñadir)
			{
				pLista.Inserta(GetMiembro(i));
				++uContadorAñadidos;
			}
		}
	}

	/// <summary>
	/// Compares each member's current script with the one the group finds by name. If no script is
	/// found, pScript is null, and members with no current script match.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_ConScript(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista)
	{
		TCriSelBi_ConScript CSB = (TCriSelBi_ConScript)(object)pCriterio;
		uint uContadorAñadidos = 0;
		CScript pScript = m_pGrupo.GetScriptByName(CSB.szNombreScript);
		for (uint i = 0; (i < m_uCantMiembros) && (uContadorAñadidos < uCantPedidos); i++)
		{
			bool bAñadir = false;
			if (CumpleFlagsCriSelBi(i, pCriterio) && (m_papTablaMiembros[i].pStScript.pScriptAct == pScript))
			{
				bAñadir = true;
			}
			if (pCriterio.Flags.IsSet(0x40000000u))
			{
				bAñadir = !bAñadir;
			}
			if (bAñadir)
			{
				pLista.Inserta(GetMiembro(i));
				++uContadorAñadidos;
			}
		}
	}

	/// <summary>
	/// Walks the members nearest first, so the first uCantPedidos passing members are the closest.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_MasCercanoAPos(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista)
	{
		TCriSelBi_MasCercanoAPos CSB = (TCriSelBi_MasCercanoAPos)(object)pCriterio;
		uint uContadorAñadidos = 0;
		uint[] pIndices = CrearListaMiembrosOrdenadosPorCercaniaAPos(CSB.DPos);
		for (uint i = 0; (i < m_uCantMiembros) && (uContadorAñadidos < uCantPedidos); i++)
		{
			bool bAñadir = false;
			if (CumpleFlagsCriSelBi(pIndices[i], pCriterio))
			{
				bAñadir = true;
			}
			if (pCriterio.Flags.IsSet(0x40000000u))
			{
				bAñadir = !bAñadir;
			}
			if (bAñadir)
			{
				pLista.Inserta(GetMiembro(pIndices[i]));
				++uContadorAñadidos;
			}
		}
		pIndices = null;
	}

	/// <summary>
	/// Takes members in table order that pass the flags, or that fail them when 0x40000000 is set.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_Cualquiera(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista)
	{
		for (uint i = 0, uContadorAñadidos = 0; (i < m_uCantMiembros) && (uContadorAñadidos < uCantPedidos); i++)
		{
			bool bAñadir = false;
			if (CumpleFlagsCriSelBi(i, pCriterio))
			{
				bAñadir = true;
			}
			if (pCriterio.Flags.IsSet(0x40000000u))
			{
				bAñadir = !bAñadir;
			}
			if (bAñadir)
			{
				pLista.Inserta(GetMiembro(i));
				++uContadorAñadidos;
			}
		}
	}

	/// <summary>
	/// Does nothing without a reference creature; otherwise it orders members by distance to that
	/// creature's position.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_MasCercanoABicho(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista, CBicho pBicho)
	{
		if (pBicho != null)
		{
			uint[] pIndices = CrearListaMiembrosOrdenadosPorCercaniaAPos(pBicho.GetDescPos_INSTANCE());
			for (uint i = 0, uContadorAñadidos = 0; (i < m_uCantMiembros) && (uContadorAñadidos < uCantPedidos); i++)
			{
				bool bAñadir = false;
				if (CumpleFlagsCriSelBi(pIndices[i], pCriterio))
				{
					bAñadir = true;
				}
				if (pCriterio.Flags.IsSet(0x40000000u))
				{
					bAñadir = !bAñadir;
				}
				if (bAñadir)
				{
					pLista.Inserta(GetMiembro(pIndices[i]));
					++uContadorAñadidos;
				}
			}
			pIndices = null;
		}
	}

	/// <summary>
	/// Scans the predefined positions and adds at most one new TMiembroGS, wrapping the first
	/// occupant whose result passes, then stops.
	/// </summary>
	private void CrearListaMiembrosSegunCriSelBi_OcupaPosPredef(uint uCantPedidos, TCriSelBi pCriterio, CLinkedListPtr<TMiembroGS> pLista)
	{
		TCriSelBi_OcupaPosPredef CSB = (TCriSelBi_OcupaPosPredef)(object)pCriterio;
		bool bSeguir = true;
		for (uint i = 0; (i < CSB.uCantPosiciones) && bSeguir; i++)
		{
			if (CSB.papPosiciones[i].HayOcupante())
			{
				CBicho pOcupante = CSB.papPosiciones[i].GetOcupante();
				bool bAñadir = false;
				if (CumpleFlagsCriSelBi(pOcupante, pCriterio))
				{
					bAñadir = true;
				}
				if (pCriterio.Flags.IsSet(0x40000000u))
				{
					bAñadir = !bAñadir;
				}
				if (bAñadir)
				{
					bSeguir = false;
					TMiembroGS pMie = new TMiembroGS();
					pMie.SetBicho(pOcupante);
					pLista.Inserta(pMie);
				}
			}
		}
	}

	/// <summary>
	/// Creatures outside the group never pass.
	/// </summary>
	private bool CumpleFlagsCriSelBi(CBicho pBicho, TCriSelBi pCriSelBi)
	{
		bool bRes = false;
		uint ui = GetIndiceMiembro(pBicho);
		if (ui == 0xffffffff)
		{
			if (pBicho != null)
			{
				string sTok = pBicho.GetToken();
			}
		}
		else
		{
			bRes = CumpleFlagsCriSelBi(ui, pCriSelBi);
		}
		return bRes;
	}

	private bool CumpleFlagsCriSelBi(TMiembroGS pMiembro, TCriSelBi pCriSelBi)
	{
		bool bRes = false;
		uint ui = GetIndiceMiembro(pMiembro.GetReceptorMensajes());
		if (ui == 0xffffffff)
		{
			string sTok = pMiembro.GetToken();
		}
		else
		{
			bRes = CumpleFlagsCriSelBi(ui, pCriSelBi);
		}
		return bRes;
	}

	/// <summary>
	/// Fails when there is no script state. Flag 4 then excludes dead or dying members, flag 2
	/// excludes those running a script, and flag 1 excludes those not available for scripts; each
	/// set flag can only clear the result.
	/// </summary>
	private bool CumpleFlagsCriSelBi(uint uIndice, TCriSelBi pCriSelBi)
	{
		bool bRes = true;
		TDatMiembro DatM = m_papTablaMiembros[uIndice];
		if (DatM.pStScript == null)
		{
			bRes = false;
		}
		if (DatM.pStScript != null)
		{
			if (pCriSelBi.Flags.IsSet(4u))
			{
				if (DatM.Miembro.EstaMuertoOMuriendo())
				{
					bRes = false;
				}
			}
			if (pCriSelBi.Flags.IsSet(2u))
			{
				if (DatM.pStScript.pScriptAct != null)
				{
					bRes = false;
				}
			}
			if (pCriSelBi.Flags.IsSet(1u))
			{
				if (!DatM.pStScript.bDisponibleParaScript)
				{
					bRes = false;
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// Skips empty tokens and tokens the world cannot map to a creature.
	/// </summary>
	private void InsertaMiembroEnInit(string pszToken)
	{
		if (!string.IsNullOrEmpty(pszToken) && (Globals.g_pMundo.GetBichoPorToken(pszToken, false) != null))
		{
			CListaMiembrosGrupoScript.TDatMiembro DatMie = new CListaMiembrosGrupoScript.TDatMiembro();
			DatMie.Miembro.SetToken(pszToken);
			m_ListaMiembros.Inserta(DatMie);
			UpdateTablaMiembros();
		}
	}

	/// <summary>
	/// Inserts the record and rebuilds the array before clearing pStScript and sending message 93,
	/// so the message arrives after the member is already in the table.
	/// </summary>
	private void InsertaMiembro(CListaMiembrosGrupoScript.TDatMiembro pDat)
	{
		m_ListaMiembros.Inserta(pDat);
		UpdateTablaMiembros();
		pDat.pStScript = null;
		pDat.Miembro.GetReceptorMensajes().RecibeMensaje(93, pDat);
	}

	/// <summary>
	/// Handles the validity flag, capacity and count before the records; when reading, miSav uses
	/// those values to size and fill the array.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		m_uTamTablaMiembros = _pRW.savType(m_uTamTablaMiembros);
		m_uCantMiembros = _pRW.savType(m_uCantMiembros);

		miSav(_pRW);

		return 0;
	}

	public int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Allocates the array to the saved capacity and fills only the first m_uCantMiembros
			// slots with fresh records.
			m_papTablaMiembros = new TDatMiembro[(int)m_uTamTablaMiembros];
			for (uint i = 0; i < m_uCantMiembros; i++)
			{
				TDatMiembro pMiembro = new TDatMiembro();
				pMiembro.Serialise(_pRW);
				m_papTablaMiembros[i] = pMiembro;
			}
			UpdateListaMiembros();
		}
		else
		{
			for (uint i = 0; i < m_uCantMiembros; i++)
			{
				m_papTablaMiembros[i].Serialise(_pRW);
			}
		}

		return 0;
	}
}
