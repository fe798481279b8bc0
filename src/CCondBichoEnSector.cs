
/// <summary>
/// Holds when the base class's creature is in a sector whose identifier equals that of m_pSector.
/// The sector reference comes from the save stream, not from the init data.
/// </summary>
public class CCondBichoEnSector : CCondBicho
{
	private TSector m_pSector;

	protected override int InitDerivada(CMsb Par)
	{
		int result = 0;
		base.InitDerivada(Par);
		BorraVars();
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
			m_pSector = _pRW.savPtr(m_pSector);
		}
		return 0;
	}

	protected override void RunDerivada()
	{
		// If either reference is null nothing is reported, so the result stays false, as Run
		// cleared it before calling RunDerivada.
		if (m_pBicho != null && m_pSector != null)
		{
			if (m_pBicho.GetSector() != null && m_pBicho.GetSector().GetIdentificador() == m_pSector.GetIdentificador())
			{
				SetCumpliendoseSegunDerivada(true);
			}
			else
			{
				SetCumpliendoseSegunDerivada(false);
			}
		}
	}

	private void BorraVars()
	{
		m_pSector = null;
	}

	private void LiberaVars()
	{
	}
}
