/// <summary>
/// Marks its bicho as TPB_TIRACHINAS with no extra info and sets one bit in its cogible flags on
/// Attach; it has no per-tick behaviour, ignores every message and saves only base component state.
/// </summary>
public class CComporTirachinas : CCompor
{
	public CComporTirachinas()
  	{
	}

    public override
	int Init(CMsb pMsb)
	{
		End();
		return base.Init(pMsb);
	}

    public override
	void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

    public override
	int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);

		if (iRes == 0)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TIRACHINAS, null);
			m_pBicho.GetFlagsCogible().Set(262144u);
		}

		return iRes;
	}

    public override
	void Detach()
	{
		m_pBicho = null;
	}

	public void BorraVars()
	{
	}

	public void LiberaVars()
	{
	}

    public override
	void Run()
    {
    }

    public override
	void RecibeMensaje(int iMensaje, object objParam)
   	{
   	}

    public override
	int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		return 0;
	}
}
