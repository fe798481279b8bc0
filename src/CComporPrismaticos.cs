/// <summary>
/// Marks a bicho as binoculars that can be picked up: Attach registers it as TPB_PRISMATICOS with
/// no special info and sets the FC_PRISMATICOS pick-up flag, while Init, End and Serialise only
/// pass through to the base.
/// </summary>
public class CComporPrismaticos : CCompor
{
	public CComporPrismaticos()
	{
	}

	// redefinibles
	public override int Init(CMsb pMsb)
	{
		End();
		return base.Init(pMsb);
	}

	public override void End()
	{
		if (IsOk()) { LiberaVars(); base.End(); }
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
	}

	public override int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);
		if (iRes == Base.RET_OK)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_PRISMATICOS, null);
			m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_PRISMATICOS);
		}
		return iRes;
	}
	public override void Detach()
	{
		// Only the bicho reference is dropped; the type and the pick-up flag stay on the bicho.
		m_pBicho = null;
	}

	// propios
	public void BorraVars()
	{
	}

	public void LiberaVars()
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		return (0);
	}
}
