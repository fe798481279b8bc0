
/// <summary>
/// Base for conditions about one creature named by the BICHO token. The token is read at init or
/// from a save, and the creature reference is looked up from it before the first run and after
/// creatures load, because the reference itself is not serialised.
/// </summary>
public class CCondBicho : CCondicion
{
	protected CBicho m_pBicho;

	protected string m_szTokenBicho;

	protected override int InitDerivada(CMsb Par)
	{
		BorraVars();
		m_szTokenBicho = Par.FindKeyedStr("BICHO", "");
		return 0;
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
			m_szTokenBicho = _pRW.savStandardSerialise(m_szTokenBicho);
		}
		return 0;
	}

	public override void AntesPrimerRun()
	{
		m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
	}

	public override void PostCargaBichos()
	{
		m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
	}

	private void BorraVars()
	{
		m_pBicho = null;
		m_szTokenBicho = "";
	}

	private void LiberaVars()
	{
	}
}
