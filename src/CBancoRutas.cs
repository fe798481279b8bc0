
/// <summary>
/// Holds CRuta objects built from the indexed children of a RUTAS key, finds one by exact name
/// match, and frees or serialises them. End and GetRuta share one iterator, so these calls must not
/// overlap.
/// </summary>
public class CBancoRutas
{
	private bool m_bOk;

	private CLinkedListPtrIterator<CRuta> m_CRuta_Iter = new CLinkedListPtrIterator<CRuta>();

	private CLinkedListPtr<CRuta> m_Rutas = new CLinkedListPtr<CRuta>();

	public CBancoRutas()
	{
		m_Rutas = new CLinkedListPtr<CRuta>();
		m_bOk = false;
	}

	public int Init(CMsb _pData)
	{
		if (_pData != null)
		{
			CMsb cMsb = _pData.FindKey("RUTAS");
			if (cMsb != null)
			{
				int numIndexed = cMsb.GetNumIndexed();
				for (int i = 0; i < numIndexed; i++)
				{
					CMsb byIndex = cMsb.GetByIndex(i);
					CRuta cRuta = new CRuta();
					// A route is kept unless its Init returns exactly 1; any other return value
					// appends it.
					if (cRuta.Init(byIndex) != 1)
					{
						m_Rutas.InsUltimo(cRuta);
					}
				}
			}
		}
		// The bank is marked usable and 0 is returned even when the data or the RUTAS key is null,
		// which leaves an empty list.
		m_bOk = true;
		return 0;
	}

	public void End()
	{
		if (m_bOk)
		{
			m_CRuta_Iter.Set(m_Rutas, true);
			while (!m_CRuta_Iter.IsAtEnd)
			{
				m_CRuta_Iter.BorraAct();
			}
			m_bOk = false;
			m_CRuta_Iter.End();
		}
	}

	public CRuta GetRuta(string _pszNombreRuta)
	{
		CRuta result = null;
		m_CRuta_Iter.Set(m_Rutas, true);
		while (result == null && !m_CRuta_Iter.IsAtEnd)
		{
			CRuta cRuta = (CRuta)m_CRuta_Iter;
			if (Base.strcmp(cRuta.GetNombreString(), _pszNombreRuta) == 0)
			{
				result = cRuta;
			}
			m_CRuta_Iter++;
		}
		m_CRuta_Iter.End();
		return result;
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		_pRW.SavSerialiseList(m_Rutas);
		return 0;
	}
}
