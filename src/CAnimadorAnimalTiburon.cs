/// <summary>
/// Adds no state or behaviour to CAnimadorAnimal: its BorraVars and LiberaVars are empty, so Init,
/// End and Serialise come down to the base class calls, End running LiberaVars first.
/// </summary>
public class CAnimadorAnimalTiburon : CAnimadorAnimal
{
	public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
	{
		int result = 0;
		End();
		BorraVars();
		if (base.Init(pszToken, pMsb, iEscenario, bConSombra) == 0 && result != 0)
		{
			LiberaVars();
			base.End();
		}
		return IsOk() ? 0 : 1;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0 && result != 0)
		{
			LiberaVars();
			base.End();
		}
		return result;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
