/// <summary>
/// Links an activator object to a target object found by token. Init reads the token from
/// TOKEN_SENUELO and falls back to SENUELO. PostInit looks the target up in the world by that
/// token. RecibeMensaje relays MSG_ENCIENDE_SENUELO and MSG_APAGA_SENUELO to the target as messages
/// 48 and 49. Attach tags the host as TPB_ACTIVADOR with the shared info and sets cogible flag
/// 262144. Save data holds the target reference followed by the token string.
/// </summary>
public class TInfoActivador
{
	public CBicho pSenuelo = null;
	public int Serialise(ISavRW _pRW)
	{
		this.pSenuelo = _pRW.savPtr(this.pSenuelo);
		return 0;
	}
}

public class CComporActivador : CCompor
{
	public CComporActivador()
	{
	}

	public override int Init(CMsb pMsb)
	{
		int result = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pMsb) == 0)
		{
			// The default is set first and is replaced only when the key exists.
			this.m_szTokenSenuelo = "SENUELO";
			if (pMsb.FindKey("TOKEN_SENUELO") != null)
			{
				this.m_szTokenSenuelo = pMsb.FindKeyedStr("TOKEN_SENUELO", "");
			}
		}
		return result;
	}

	public override void End()
	{
		if (base.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
	}

	public override void RecibeMensaje(int _msg, object objParam)
	{
		switch ((TMensaje)_msg)
		{
			case TMensaje.MSG_ENCIENDE_SENUELO:
				this.m_InfoActivador.pSenuelo.RecibeMensaje(48, null);
				break;
			case TMensaje.MSG_APAGA_SENUELO:
				this.m_InfoActivador.pSenuelo.RecibeMensaje(49, null);
				break;
		}
	}

	public override void PostInit()
	{
		// The target is resolved here rather than in Init, so the lookup happens after Init has
		// stored the token.
		this.m_InfoActivador.pSenuelo = Globals.g_pMundo.GetBichoPorToken(this.m_szTokenSenuelo, true);
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach(pBicho);
		if (0 == result)
		{
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ACTIVADOR, this.m_InfoActivador);
			this.m_pBicho.GetFlagsCogible().Set(262144U);
		}
		return result;
	}

	public override void Detach()
	{
		this.m_pBicho = null;
	}

	public void BorraVars()
	{
		this.m_InfoActivador.pSenuelo = null;
		this.m_szTokenSenuelo = "";
	}

	public void LiberaVars()
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (base.IsOk())
		{
			this.m_InfoActivador.Serialise(_pRW);
			// The token is written after the info block, and reading consumes them in the same
			// order.
			this.m_szTokenSenuelo = _pRW.savStandardSerialise(this.m_szTokenSenuelo);
			if (_pRW.IsReading())
			{
				// After load the host is tagged again with the same info instance that was just
				// filled.
				this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ACTIVADOR, this.m_InfoActivador);
			}
		}
		return 0;
	}

	private string m_szTokenSenuelo;
	private TInfoActivador m_InfoActivador = new TInfoActivador();
}
