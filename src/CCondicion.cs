
/// <summary>
/// Base for conditions. Init reads the shared timing and negation settings and then calls
/// InitDerivada. Run decides whether to evaluate on this tick and calls RunDerivada, which reports
/// through SetCumpliendoseSegunDerivada. It then applies negation and the tick count to the truth
/// value that SeCumple returns. Events reach RecibeEventoDerivada only when a subclass overrides
/// HayQueComprobarEventos to return true.
/// </summary>
public class CCondicion
{
	public const uint ID_FLAG_INTENDENCIA_INVALIDO = uint.MaxValue;

	protected bool m_bOk;

	/// <summary>
	/// When set, a condition that has become true is no longer evaluated by Run and ignores events
	/// until Reset clears the true state.
	/// </summary>
	private bool m_bBloqueaTrue;

	private bool m_bEsNegada;

	private bool m_bIsTrue;

	private bool m_bCompCadaNTicks;

	private int m_iCadaNTicks;

	private int m_iContCadaNTicks;

	/// <summary>
	/// Number of passing evaluations needed before the condition turns true; the default is 1.
	/// </summary>
	private int m_iTicksParaTrue;

	/// <summary>
	/// Counts passing evaluations toward m_iTicksParaTrue.
	/// </summary>
	private int m_iContTicksParaTrue;

	private bool m_bCumpliendoseSegunDerivada;

	public CCondicion()
	{
		m_bOk = false;
	}

	public virtual void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public int Init(CMsb _data)
	{
		End();
		BorraVars();
		string pszCuandoComprobar = _data.FindKeyedStr("CUANDOCOMPROBAR", "");
		// An unrecognised CUANDOCOMPROBAR value leaves m_bBloqueaTrue at the false that BorraVars
		// set.
		if (Base.EqualString(pszCuandoComprobar, "SOLOHASTAPRIMERTRUE"))
		{
			m_bBloqueaTrue = true;
		}
		else if (Base.EqualString(pszCuandoComprobar, "SIEMPRE") || pszCuandoComprobar.Length == 0)
		{
			m_bBloqueaTrue = false;
		}
		m_bEsNegada = _data.FindKeyedBool("NEGADA", false);
		m_iTicksParaTrue = _data.FindKeyedInt("TICKSPARATRUE", 1);
		m_iCadaNTicks = _data.FindKeyedInt("CADATICKS", 0);
		// A CADATICKS of 0 evaluates on every Run. With N the counter starts at N, so the first
		// evaluation happens on the Nth Run. A negative value also evaluates on every Run, because
		// the counter is already at or below zero.
		if (m_iCadaNTicks != 0)
		{
			m_bCompCadaNTicks = true;
			m_iContCadaNTicks = m_iCadaNTicks;
		}
		int result = InitDerivada(_data);
		// A non-zero InitDerivada result leaves the condition not ok, although the shared fields
		// are already set.
		if (result == 0)
		{
			m_bOk = true;
		}
		return result;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void RecibeEvento(uint _ev, uint objParam)
	{
		bool bComprueba = HayQueComprobarEventos();
		// The same lock as in Run: a locked condition that is true ignores events.
		if (m_bIsTrue && m_bBloqueaTrue)
		{
			bComprueba = false;
		}
		if (bComprueba)
		{
			RecibeEventoDerivada(_ev, objParam);
		}
	}

	public virtual void NotificaBichoDestruido(CBicho pBicho)
	{
	}

	public virtual void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor)
	{
	}

	public virtual void NotificaBichoSoltado(CBicho pBichoDesContenido, CBicho pBichoContenedor)
	{
	}

	public void Run()
	{
		bool bComprueba = true;
		if (m_bIsTrue && m_bBloqueaTrue)
		{
			bComprueba = false;
		}
		else if (m_bCompCadaNTicks)
		{
			bComprueba = false;
			m_iContCadaNTicks--;
			if (m_iContCadaNTicks <= 0)
			{
				bComprueba = true;
				m_iContCadaNTicks = m_iCadaNTicks;
			}
		}
		if (bComprueba)
		{
			// Cleared first, so a RunDerivada that reports nothing counts as not holding.
			m_bCumpliendoseSegunDerivada = false;
			RunDerivada();
			ActualizarTrueONoTrue();
		}
	}

	public virtual void AntesPrimerRun()
	{
	}

	public virtual void PostCargaBichos()
	{
	}

	public void Reset()
	{
		m_bIsTrue = false;
	}

	public bool SeCumple()
	{
		return m_bIsTrue;
	}

	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Reading resets the fields first, so a save whose m_bOk is false leaves the defaults
			// in place.
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_bBloqueaTrue = _pRW.savType(m_bBloqueaTrue);
			m_bEsNegada = _pRW.savType(m_bEsNegada);
			m_bIsTrue = _pRW.savType(m_bIsTrue);
			m_bCompCadaNTicks = _pRW.savType(m_bCompCadaNTicks);
			m_iCadaNTicks = _pRW.savType(m_iCadaNTicks);
			m_iContCadaNTicks = _pRW.savType(m_iContCadaNTicks);
			m_iTicksParaTrue = _pRW.savType(m_iTicksParaTrue);
			m_iContTicksParaTrue = _pRW.savType(m_iContTicksParaTrue);
			m_bCumpliendoseSegunDerivada = _pRW.savType(m_bCumpliendoseSegunDerivada);
		}
		return 0;
	}

	protected virtual int InitDerivada(CMsb Par)
	{
		return 0;
	}

	protected virtual void RunDerivada()
	{
	}

	protected virtual void RecibeEventoDerivada(uint evento, uint param)
	{
	}

	protected virtual bool HayQueComprobarEventos()
	{
		return false;
	}

	protected void SetCumpliendoseSegunDerivada(bool b)
	{
		m_bCumpliendoseSegunDerivada = b;
	}

	protected void SetBloqueaTrue()
	{
		m_bBloqueaTrue = true;
	}

	protected bool EstaTrueBloqueado()
	{
		return m_bBloqueaTrue;
	}

	private void BorraVars()
	{
		m_bIsTrue = false;
		m_bBloqueaTrue = false;
		m_bEsNegada = false;
		m_iTicksParaTrue = 1;
		m_iContTicksParaTrue = 0;
		m_bCumpliendoseSegunDerivada = false;
		m_bCompCadaNTicks = false;
		m_iCadaNTicks = 0;
		m_iContCadaNTicks = 0;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Example with TICKSPARATRUE 3: the third passing evaluation sets true. A failing evaluation
	/// clears true but keeps the count, so the next pass sets true again at once.
	/// </summary>
	private void ActualizarTrueONoTrue()
	{
		bool bCumple;
		if (m_bEsNegada)
		{
			bCumple = !m_bCumpliendoseSegunDerivada;
		}
		else
		{
			bCumple = m_bCumpliendoseSegunDerivada;
		}
		if (!bCumple)
		{
			m_bIsTrue = false;
		}
		if (bCumple)
		{
			m_iContTicksParaTrue++;
			if (m_iContTicksParaTrue >= m_iTicksParaTrue)
			{
				m_bIsTrue = true;
			}
		}
	}

	/// <summary>
	/// Creation and naming by type string go through Int_RegistroCondiciones, whose table
	/// Registros.InicializaRegistros initialises.
	/// </summary>
	public static CCondicion RegistroCreate(string pszNombre)
	{
		return Int_RegistroCondiciones.CreaCondicion(pszNombre);
	}

	public static string RegistroName(CCondicion pObj)
	{
		return Int_RegistroCondiciones.GetTipoCondicion(pObj);
	}
}
