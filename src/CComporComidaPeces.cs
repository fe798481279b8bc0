/// <summary>
/// Tracks how many uses a fish-food item has left. Init reads the count from configuration, each
/// use message lowers it, and Attach and loading hand the same info object to the attached item as
/// its type data.
/// </summary>
public class CComporComidaPeces : CCompor
{
	private TInfoComidaPeces m_InfoComidaPeces = new TInfoComidaPeces();

	public override int Init(CMsb pMsb)
	{
		// Calling End first releases any earlier setup before the base class is initialised again.
		End();
		int result = base.Init(pMsb);
		m_InfoComidaPeces.iNumUsos = pMsb.FindKeyedInt("NUM_USOS", -13579);
		// A missing key and any value of zero or below both end at the same fallback. It is not
		// positive, so RecibeMensaje never lowers it.
		if (m_InfoComidaPeces.iNumUsos <= 0)
		{
			m_InfoComidaPeces.iNumUsos = -13579;
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje tMensaje;
		tMensaje = ((TMensaje)iMensaje);
		// Lowers the count only while it is positive, so it stops at zero: a count of 2 reaches 0
		// after two uses, and later uses are ignored.
		if (tMensaje == TMensaje.MSG_USO_COMIDA_PECES && m_InfoComidaPeces.iNumUsos > 0)
		{
			m_InfoComidaPeces.iNumUsos--;
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach(pBicho);
		if (result == Base.RET_OK)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PECES, m_InfoComidaPeces);
			m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
		}
		return result;
	}

	public override void Detach()
	{
		m_pBicho = null;
	}

	public void BorraVars()
	{
		m_InfoComidaPeces.iNumUsos = 0;
		m_InfoComidaPeces.iNumUsos = 0;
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
		if (IsOk())
		{
			m_InfoComidaPeces.Serialise(_pRW);
			// Registers the info again after loading, so the item's type data carries the loaded
			// count.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_COMIDA_PECES, m_InfoComidaPeces);
		}
		return 0;
	}
}
