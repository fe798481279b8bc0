
/// <summary>
/// Tests containment between creatures, where each side is either one creature given by token or a
/// named creature list resolved to a list id. Init reads each side and the NECESARIO_TODOS key.
/// Single creatures are looked up from their tokens before the first run and after loading, and
/// RunDerivada picks one of four checks from the two list flags. List ids and tokens are saved, but
/// creature references are not.
/// </summary>
public class CCondBichosEnBichos : CCondicion
{
	/// <summary>
	/// Holds uint.MaxValue when no list is set or the list name was not found.
	/// </summary>
	private uint m_uIdListaBichos;

	private bool m_bHayListaBichos;

	private uint m_uIdListaContenedores;

	private bool m_bHayListaContenedores;

	/// <summary>
	/// Passed as the all-or-any switch to the list checks; read from NECESARIO_TODOS, default
	/// false.
	/// </summary>
	private bool m_bNecesarioTodos;

	private string m_szTokenBicho;

	private string m_szTokenContenedor;

	private CBicho m_pBicho;

	private CBicho m_pContenedor;

	protected override int InitDerivada(CMsb Par)
	{
		int result = 0;
		BorraVars();
		if (result == 0)
		{
			string pszListaBichos = Par.FindKeyedStr("BICHOS", "");
			// A non-empty BICHOS value wins, and the BICHO token is then not read.
			if (pszListaBichos.Length != 0)
			{
				m_bHayListaBichos = true;
				m_uIdListaBichos = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista(pszListaBichos);
				// An unknown list name makes Init return 1, which also skips reading the container
				// side and NECESARIO_TODOS.
				if (m_uIdListaBichos == uint.MaxValue)
				{
					result = 1;
				}
			}
			else
			{
				m_bHayListaBichos = false;
				m_szTokenBicho = Par.FindKeyedStr("BICHO", "");
			}
		}
		if (result == 0)
		{
			string pszListaContenedores = Par.FindKeyedStr("BICHOS_CONTENEDORES", "");
			if (pszListaContenedores.Length != 0)
			{
				m_bHayListaContenedores = true;
				m_uIdListaContenedores = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista(pszListaContenedores);
				if (m_uIdListaContenedores == uint.MaxValue)
				{
					result = 1;
				}
			}
			else
			{
				m_bHayListaContenedores = false;
				m_szTokenContenedor = Par.FindKeyedStr("BICHO_CONTENEDOR", "");
			}
		}
		if (result == 0)
		{
			m_bNecesarioTodos = Par.FindKeyedBool("NECESARIO_TODOS", false);
		}
		return result;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_uIdListaBichos = _pRW.savType(m_uIdListaBichos);
			m_bHayListaBichos = _pRW.savType(m_bHayListaBichos);
			m_uIdListaContenedores = _pRW.savType(m_uIdListaContenedores);
			m_bHayListaContenedores = _pRW.savType(m_bHayListaContenedores);
			m_bNecesarioTodos = _pRW.savType(m_bNecesarioTodos);
			m_szTokenBicho = _pRW.savStandardSerialise(m_szTokenBicho);
			m_szTokenContenedor = _pRW.savStandardSerialise(m_szTokenContenedor);
		}
		return 0;
	}

	private void GetBichosPorSusTokens()
	{
		// Only single-creature sides are resolved; a side given by a list keeps a null reference.
		if (!m_bHayListaBichos)
		{
			m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
		}
		if (!m_bHayListaContenedores)
		{
			m_pContenedor = Globals.g_pMundo.GetBichoPorToken(m_szTokenContenedor, true);
		}
	}

	public override void PostCargaBichos()
	{
		GetBichosPorSusTokens();
	}

	public override void AntesPrimerRun()
	{
		GetBichosPorSusTokens();
	}

	protected override void RunDerivada()
	{
		bool bCumple = false;
		// Both sides single: true when GetBichoContenedorEnElQueEsta,
		// GetBichoHabitaculoEnElQueEsta or GetBichoEsconditeEnElQueEsta on the creature returns
		// the container, compared by reference.
		if (!m_bHayListaBichos && !m_bHayListaContenedores && m_pBicho != null && m_pContenedor != null)
		{
			if (m_pBicho.GetBichoContenedorEnElQueEsta() == m_pContenedor || m_pBicho.GetBichoHabitaculoEnElQueEsta() == m_pContenedor || m_pBicho.GetBichoEsconditeEnElQueEsta() == m_pContenedor)
			{
				bCumple = true;
			}
			else
			{
				bCumple = false;
			}
		}
		// Single creature against a container list: the result comes from EstaContenidoEnAlguno on
		// that list.
		if (!m_bHayListaBichos && m_bHayListaContenedores && m_pBicho != null && m_uIdListaContenedores != uint.MaxValue)
		{
			if (Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdListaContenedores)
				.EstaContenidoEnAlguno(m_pBicho))
			{
				bCumple = true;
			}
			else
			{
				bCumple = false;
			}
		}
		// Creature list against a single container: EstanContenidosEnBicho receives the all-or-any
		// flag.
		if (m_bHayListaBichos && !m_bHayListaContenedores && m_uIdListaBichos != uint.MaxValue && m_pContenedor != null)
		{
			if (Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdListaBichos)
				.EstanContenidosEnBicho(m_pContenedor, m_bNecesarioTodos))
			{
				bCumple = true;
			}
			else
			{
				bCumple = false;
			}
		}
		// Both sides are lists: an invalid id on either side gives false; otherwise the container
		// list's ContienenAlgunoOTodos decides.
		if (m_bHayListaBichos && m_bHayListaContenedores)
		{
			if (m_uIdListaBichos != uint.MaxValue && m_uIdListaContenedores != uint.MaxValue)
			{
				CListaBichos cListaBichos = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdListaBichos);
				bCumple = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdListaContenedores)
					.ContienenAlgunoOTodos(cListaBichos, m_bNecesarioTodos);
			}
			else
			{
				bCumple = false;
			}
		}
		// If no branch applied, for example a token that found no creature, false is reported.
		SetCumpliendoseSegunDerivada(bCumple);
	}

	private void BorraVars()
	{
		// uint.MaxValue is the no-list marker that RunDerivada checks before looking a list up.
		m_uIdListaBichos = uint.MaxValue;
		m_szTokenBicho = "";
		m_bHayListaBichos = false;
		m_pBicho = null;
		m_uIdListaContenedores = uint.MaxValue;
		m_szTokenContenedor = "";
		m_bHayListaContenedores = false;
		m_pContenedor = null;
		m_bNecesarioTodos = false;
	}

	private void LiberaVars()
	{
	}
}
