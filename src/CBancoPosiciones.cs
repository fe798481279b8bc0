/*
 * Builds and holds a list of named positions read from the indexed entries of a CMsb, setting each
 * position's height to its sector's ground and inventing names for entries without a valid one.
 * Lookups by name or by occupant and the PostInit and PostCargaBichos passes all walk the list
 * with the one shared iterator field, so these scans must not be nested. Serialise stores the ok
 * flag and then the list.
 */
using UnityEngine;

public class CBancoPosiciones : ISavRWSerialise
{
	bool m_bOk;

	CLinkedListPtr<CPosicion> m_ListaPosiciones = new CLinkedListPtr<CPosicion>();
	CLinkedListPtrIterator<CPosicion> m_CPosicion_Iter = new CLinkedListPtrIterator<CPosicion>(); // Para iterar la lista

	public CBancoPosiciones()
	{
		m_ListaPosiciones = new CLinkedListPtr<CPosicion>();

		m_bOk = false;
	}

	public int Init(CMsb pMsb)
	{
		int iRetVal = 0;

		End();
		BorraVars();

		if (pMsb != null)
		{
			// A null pMsb leaves the list empty and still counts as ok.
			uint uNum = (uint)pMsb.GetNumIndexed();
			for (uint i = 0; i < uNum && iRetVal == 0; i++)
			{
				CPosicion pPos = new CPosicion();

				// A failing entry stops the loop but is still inserted, and Init then returns 1.
				iRetVal = pPos.Init (pMsb.GetByIndex ((int)i));

				TDescriptorPosicion pDPos = pPos.GetDPos();
				if (pDPos != null && pDPos.pSector != null)
				{
					// The position's height is replaced by the sector's ground height at that
					// point.
					pDPos.Posicion.z = pDPos.pSector.GetAltura(pDPos.Posicion);
				}

				m_ListaPosiciones.Inserta (pPos);
			}
		}

		GenerarNombresParaPosicionesSinNombre();

		if (iRetVal == 0)
		{
			m_bOk = true;
		}

		return IsOk() ? 0 : 1;
	}
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();

			m_bOk = false;
		}
	}
	public bool IsOk()
	{ return m_bOk; }

	public CPosicion GetPosicionByName(string pszNombre)
	{
		m_CPosicion_Iter.Set(m_ListaPosiciones, true);
		CPosicion pPos = null;

		while (!m_CPosicion_Iter.IsAtEnd && pPos == null)
		{
			CPosicion pPosAux = (CPosicion)m_CPosicion_Iter;

			// Comprobamos que el nombre coincida
			if (Base.EqualStringNoCase(pPosAux.GetNombre(), pszNombre))
			{
                pPos = pPosAux;
			}

			m_CPosicion_Iter++;
		}
		m_CPosicion_Iter.End();

		return pPos;
	}

	public CPosicion GetPosicionConBicho(CBicho pBicho)
	{
		m_CPosicion_Iter.Set(m_ListaPosiciones, true);
		CPosicion pPos = null;

		while (!m_CPosicion_Iter.IsAtEnd && pPos == null)
		{
			CPosicion pPosAux = (CPosicion)m_CPosicion_Iter;

			// Comprobamos que el bicho coincida
			if (pPosAux.GetOcupante() == pBicho)
			{
				// Matching is by reference; a null pBicho matches the first position whose
				// occupant is null.
				pPos = pPosAux;
			}

			m_CPosicion_Iter++;
		}

		m_CPosicion_Iter.End();

		return pPos;
	}

	public CLinkedListPtr<CPosicion> GetListaPosiciones()
	{
		return m_ListaPosiciones;
	}

	public void PostCargaBichos()
	{
		m_CPosicion_Iter.Set(m_ListaPosiciones, true);
		CPosicion pPos = null;

		// pPos is never set here, so the loop visits every position.
		while (!m_CPosicion_Iter.IsAtEnd && pPos == null)
		{
			((CPosicion)m_CPosicion_Iter).PostCargaBichos();
			m_CPosicion_Iter++;
		}
		m_CPosicion_Iter.End();
	}
	public void PostInit()
	{
		m_CPosicion_Iter.Set(m_ListaPosiciones, true);
		CPosicion pPos = null;

		while (!m_CPosicion_Iter.IsAtEnd && pPos == null)
		{
			((CPosicion)m_CPosicion_Iter).PostInit();
			m_CPosicion_Iter++;
		}
		m_CPosicion_Iter.End();	
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		_pRW.SavSerialiseList<CPosicion>(m_ListaPosiciones);
		return 0; 
	}

	// Privadas ---------------------------------------
	void BorraVars()
	{
		m_ListaPosiciones.End();
	}
	void LiberaVars()
	{
		m_ListaPosiciones.Init();
	}
	private void GenerarNombresParaPosicionesSinNombre()
	{
		m_CPosicion_Iter.Set(m_ListaPosiciones, true);
		CPosicion pPos = null;

		// Prefix for unnamed entries that come before any valid name.
		string szUltimoNombreValido = "SINNOMBRE";
		uint uContNombresInvalidosIguales = 1;

		while (!m_CPosicion_Iter.IsAtEnd && pPos == null)
		{
			CPosicion pPosAux = (CPosicion)m_CPosicion_Iter;

			if (pPosAux.TieneNombreValido())
			{
				szUltimoNombreValido = pPosAux.GetNombre();
				// Set to 0 so the increment below brings it to 1 for the next unnamed entry.
				uContNombresInvalidosIguales = 0;
			}
			else
			{
				// Counter right-aligned in width 2: after a valid name A, the unnamed entries that
				// follow become "A_ 1", "A_ 2" and so on; before any valid name they become
				// "SINNOMBRE_ 1" and so on.
				string szNombreInventado = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1,2:D}", szUltimoNombreValido, uContNombresInvalidosIguales);
				pPosAux.SetNombre(szNombreInventado);
			}

			uContNombresInvalidosIguales++;
			m_CPosicion_Iter++;
		}
		m_CPosicion_Iter.End();
	}
}
