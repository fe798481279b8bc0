/*
 * Stores graphic destruction records. Each record holds a code, one scenario index and two lists
 * of block names. When a code is triggered, ActivaDestrozo turns the first list's blocks on and
 * the second list's blocks off in that scenario's description, then drops the record. Init reads
 * the records from indexed CMsb children. Each TDestrozoGrafico saves its own code, scenario and
 * lists, and the manager saves the records still pending.
 */
using UnityEngine;
/// <summary>
/// One graphic record. Block names are kept as CToken strings and are only looked up in the
/// scenario description when the record is applied.
/// </summary>
public class TDestrozoGrafico : ISavRWSerialise
{
	// Miembros.
	public uint uFliDestrozo;
	public uint nEscenario;
	public CLinkedListPtr<CToken> BloquesActivables = new CLinkedListPtr<CToken>();
	public CLinkedListPtr<CToken> BloquesDesactivables = new CLinkedListPtr<CToken>();

	private CLinkedListPtrIterator<CToken> m_CToken_Iter = new CLinkedListPtrIterator<CToken>();

    public TDestrozoGrafico()
    {
		BorraVars();
	}
	public void BorraVars()
    {
	}
	/// <summary>
	/// Empties both block lists by calling BorraAct repeatedly until the iterator reaches the end.
	/// The loop never calls ++, so it relies on BorraAct moving to the next node.
	/// </summary>
	public void LiberaVars()
    {
		m_CToken_Iter.Set( BloquesActivables, true );
		while( !m_CToken_Iter.IsAtEnd )
        {
			CToken it = (CToken)m_CToken_Iter;
			m_CToken_Iter.BorraAct();
		}
		m_CToken_Iter.End();
		
		m_CToken_Iter.Set( BloquesDesactivables, true );
		while( !m_CToken_Iter.IsAtEnd )
        {
			CToken it = (CToken)m_CToken_Iter;
			m_CToken_Iter.BorraAct();
		}
		m_CToken_Iter.End();
	}
	/// <summary>
	/// On a read, both lists are emptied first, so the loaded tokens replace the current ones
	/// instead of being added to them.
	/// </summary>
	public int MiSav(ISavRW _pRW)
    {
		if( _pRW.IsReading() )
        {
			LiberaVars();
		}
		_pRW.SavSerialiseList(BloquesActivables);
		_pRW.SavSerialiseList(BloquesDesactivables);
		return 0;
	}

	/// <summary>
	/// The field order (code, scenario, activable list, deactivable list) defines the save layout,
	/// and reading and writing both follow it.
	/// </summary>
	public int Serialise(ISavRW _pRW)
    {
		uFliDestrozo = _pRW.savType(uFliDestrozo);
		nEscenario = _pRW.savType(nEscenario);
		MiSav( _pRW );
		return 0;
	}
}
public class CGestorDestrozosGraficos : ISavRWSerialise
{
	// Miembros.
	private bool m_bOk;

    private CLinkedListPtrIterator<TDestrozoGrafico> m_TDestrozoGrafico_Iter = new CLinkedListPtrIterator<TDestrozoGrafico>();
	private CLinkedListPtrIterator<CToken> m_CToken_Iter = new CLinkedListPtrIterator<CToken>();


    private CLinkedListPtr<TDestrozoGrafico> m_ListaDestrozos = new CLinkedListPtr<TDestrozoGrafico>();

    public CGestorDestrozosGraficos()
    {
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Follows the logical manager's rules: a child needs a four-character FLI string, and
    /// everything else is optional. The ESCENARIO name is turned into an index by the scenario
    /// manager and stored as uint. Init returns 0 and sets the ok flag even when every child was
    /// rejected.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        for (int i = 0; i < pMsb.GetNumIndexed(); i++)
        {
            CMsb pMsbDestrozo = pMsb.GetByIndex(i);
            if (pMsbDestrozo != null)
            {
                bool bOk = true;
                TDestrozoGrafico pDestrozoGrafico = new TDestrozoGrafico();

                // Extraemos el FLI.
                string pStrFli = pMsbDestrozo.FindKeyedStr("FLI", "");
                if (pStrFli.Length == 4)
                {
                    pDestrozoGrafico.uFliDestrozo = Base.Str2Fli(pStrFli);
                }
                else
                {
                    bOk = false;
                }

                if (bOk)
                {
                    CMsb pMsbEscenarios;

                    string pEscenario = pMsbDestrozo.FindKeyedStr("ESCENARIO", "");
                    pDestrozoGrafico.nEscenario = (uint)Globals.g_pMundo.GetGestorEscenarios().GetEscenario(pEscenario);

                    pMsbEscenarios = pMsbDestrozo.FindKey("LISTA_BLOQUES_ACTIVABLES");
                    if (pMsbEscenarios != null)
                        CargaBloquesActivables(pMsbEscenarios, pDestrozoGrafico);

                    pMsbEscenarios = pMsbDestrozo.FindKey("LISTA_BLOQUES_DESACTIVABLES");
                    if (pMsbEscenarios != null)
                        CargaBloquesDesactivables(pMsbEscenarios, pDestrozoGrafico);

                    // Insertamos el destrozo dentro de la lista.
                    m_ListaDestrozos.Inserta(pDestrozoGrafico);
                }
                else
                {
                    pDestrozoGrafico = null;
                }
            }
        }

        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            // End End End.
            m_bOk = false;
        }
    }

    // Miembros.
    public void ActivaDestrozo(uint uFliDestrozo)
    {
        // Applies the first record with this code, then removes it with BorraAct and breaks.
        // Blocks are activated before the others are deactivated, so DesactivaBloque is the last
        // call for a block named in both lists. An unknown code does nothing.
        m_TDestrozoGrafico_Iter.Set(m_ListaDestrozos, true);
        while (!m_TDestrozoGrafico_Iter.IsAtEnd)
        {
            TDestrozoGrafico pDestrozo = (TDestrozoGrafico)m_TDestrozoGrafico_Iter;
            if (pDestrozo.uFliDestrozo == uFliDestrozo)
            {
                ActivaBloques(pDestrozo);
                DesactivaBloques(pDestrozo);
                pDestrozo = null;
                // Sacamos el destrozo de la lista de destrozos.
                m_TDestrozoGrafico_Iter.BorraAct();
                break;
            }
            m_TDestrozoGrafico_Iter++;
        }
        m_TDestrozoGrafico_Iter.End();
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
        m_ListaDestrozos.Init();
    }

    /// <summary>
    /// Stores each indexed child's string as a new CToken in the activable list, skipping null
    /// children. Block names are not checked here.
    /// </summary>
    private void CargaBloquesActivables(CMsb pMsb, TDestrozoGrafico pDestrozo)
    {
        if (pMsb.GetNumIndexed() > 0)
        {
            // Forzamos la inicializacion de las referencias a los bloques del escenario.
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)pDestrozo.nEscenario);
            uint piNumBloques = (uint)pMsb.GetNumIndexed();
            for (uint i = 0; i < piNumBloques; i++)
            {
                CMsb pMsbBloque = pMsb.GetByIndex((int)i);
                if (pMsbBloque != null)
                {
                    string pBloqueStr = pMsbBloque.GetStr();

                    // Nos guardamos el bloque en la lista.
                    CToken pToken = new CToken();
                    pToken.SetString(pBloqueStr);
                    pDestrozo.BloquesActivables.Inserta(pToken);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors CargaBloquesActivables, but fills the deactivable list.
    /// </summary>
    private void CargaBloquesDesactivables(CMsb pMsb, TDestrozoGrafico pDestrozo)
    {
        if (pMsb.GetNumIndexed() > 0)
        {
            // Forzamos la inicializacion de las referencias a los bloques del escenario.
            CDescEscenario pDescEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)pDestrozo.nEscenario);
            uint piNumBloques = (uint)pMsb.GetNumIndexed();
            for (uint i = 0; i < piNumBloques; i++)
            {
                CMsb pMsbBloque = pMsb.GetByIndex((int)i);
                if (pMsbBloque != null)
                {
                    string pBloqueStr = pMsbBloque.GetStr();

                    // Nos guardamos el bloque en la lista.
                    CToken pToken = new CToken();
                    pToken.SetString(pBloqueStr);
                    pDestrozo.BloquesDesactivables.Inserta(pToken);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the scenario description each time the record is applied, then calls ActivaBloque
    /// for each stored name in list order.
    /// </summary>
    private void ActivaBloques(TDestrozoGrafico pDestrozo)
    {
        CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario((int)pDestrozo.nEscenario);
        m_CToken_Iter.Set(pDestrozo.BloquesActivables, true);
        while(!m_CToken_Iter.IsAtEnd)
        {
            CToken pToken = (CToken)m_CToken_Iter;
            pDescEscenario.ActivaBloque(pToken.GetString());
            m_CToken_Iter++;
        }
        m_CToken_Iter.End();
    }

    private void DesactivaBloques(TDestrozoGrafico pDestrozo)
    {
        CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario((int)pDestrozo.nEscenario);
        m_CToken_Iter.Set(pDestrozo.BloquesDesactivables, true);
        while(!m_CToken_Iter.IsAtEnd)
        {
            CToken pToken = (CToken)m_CToken_Iter;
            pDescEscenario.DesactivaBloque(pToken.GetString());
            m_CToken_Iter++;
        }
        m_CToken_Iter.End();
    }

    public int MiSav(ISavRW _pRW)
    {
        // Las listas enlazadas se serializan de manera directa.
        _pRW.SavSerialiseList(m_ListaDestrozos);

        return 0;
    }

    /// ISavRWSerialise::Serialise().
    public int Serialise(ISavRW _pRW)
    {
        // Uses the same pattern as the logical manager: on a read the list is dropped first, and
        // the list is only transferred when the ok flag is true.
        if (_pRW.IsReading())
        {
            LiberaVars();
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            MiSav(_pRW);
        }
        return 0;
    }
}
