
/// <summary>
/// Keeps a table of named boolean flags addressed by id. GetIdCondicion matches names
/// case-insensitively and creates unknown names with the value false. Each creation rebuilds the
/// value array one entry larger, so ids equal list positions. IsTrueCondicion and SetValorCondicion
/// ignore ids outside the table, so an invalid id reads as false.
/// </summary>
public class CIntCondExternas : ISavRWSerialise
{
	/// <summary>
	/// Name and id pair, kept in the list and serialised with it.
	/// </summary>
	private class TInfoCond : ISavRWSerialise
	{
		public string sNombre;

		public uint uId;

		public TInfoCond()
		{
			sNombre = "";
		}

		public int Serialise(ISavRW _pRW)
		{
			sNombre = _pRW.savStandardSerialise(sNombre);
			uId = _pRW.savType(uId);
			return 0;
		}
	}

	public const uint ID_INVALIDO = uint.MaxValue;

	private bool m_bOk;

	private bool[] m_pabCondiciones;

	private uint m_uCantCondTabla;

	private CLinkedListPtrIterator<TInfoCond> m_TInfoCond_Iter = new CLinkedListPtrIterator<TInfoCond>();

	private CLinkedListPtr<TInfoCond> m_ListaCondiciones = new CLinkedListPtr<TInfoCond>();

	public CIntCondExternas()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Init()
	{
		End();
		int result = 0;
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

	public bool IsTrueCondicion(uint uId)
	{
		bool result = false;
		if (uId < m_uCantCondTabla)
		{
			result = m_pabCondiciones[uId];
		}
		return result;
	}

	public uint GetIdCondicion(string pszNombre)
	{
		uint idCondicion = BuscaIdPorNombre(pszNombre);
		// A name that is not found is created only when it is non-null; otherwise ID_INVALIDO is
		// returned.
		if (idCondicion == uint.MaxValue && pszNombre != null)
		{
			idCondicion = CrearNuevaCondicion(pszNombre);
		}
		return idCondicion;
	}

	public void SetValorCondicion(uint uId, bool bVal)
	{
		if (uId < m_uCantCondTabla)
		{
			m_pabCondiciones[uId] = bVal;
		}
	}

	private void LiberaVars()
	{
		m_pabCondiciones = null;
		m_ListaCondiciones.End();
	}

	private void BorraVars()
	{
		m_pabCondiciones = null;
		m_uCantCondTabla = 0u;
		m_ListaCondiciones.End();
	}

	private uint CrearNuevaCondicion(string pszNombre)
	{
		TInfoCond tInfoCond = new TInfoCond();
		tInfoCond.sNombre = pszNombre;
		// The new id is the count before insertion; for example, with two names stored, the third
		// gets id 2.
		tInfoCond.uId = m_ListaCondiciones.Cuenta();
		m_ListaCondiciones.Inserta(tInfoCond);
		RecrearTablaCondiciones();
		return tInfoCond.uId;
	}

	private void RecrearTablaCondiciones()
	{
		// Copies the old values and fills the new slots with false. The old count bounds the copy,
		// so the first creation reads nothing from the null array.
		bool[] abCondiciones = new bool[m_ListaCondiciones.Cuenta()];
		uint i;
		for (i = 0u; i < m_uCantCondTabla; i++)
		{
			abCondiciones[i] = m_pabCondiciones[i];
		}
		for (; i < m_ListaCondiciones.Cuenta(); i++)
		{
			abCondiciones[i] = false;
		}
		m_uCantCondTabla = m_ListaCondiciones.Cuenta();
		m_pabCondiciones = abCondiciones;
	}

	private uint BuscaIdPorNombre(string pszNombre)
	{
		uint result = uint.MaxValue;
		m_TInfoCond_Iter.Set(m_ListaCondiciones, true);
		// The shared iterator stops at the first name that matches.
		while (!m_TInfoCond_Iter.IsAtEnd && result == uint.MaxValue)
		{
			TInfoCond tInfoCond = (TInfoCond)m_TInfoCond_Iter;
			if (Base.stricmp(tInfoCond.sNombre, pszNombre) == 0)
			{
				result = tInfoCond.uId;
			}
			m_TInfoCond_Iter++;
		}
		m_TInfoCond_Iter.End();
		return result;
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		// The count and the array are saved together, so the bounds check in the accessors matches
		// the array after loading.
		m_uCantCondTabla = _pRW.savType(m_uCantCondTabla);
		m_pabCondiciones = _pRW.savStandardSerialise(m_pabCondiciones);
		_pRW.SavSerialiseList(m_ListaCondiciones);
		return 0;
	}
}
