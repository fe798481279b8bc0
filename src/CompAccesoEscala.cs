/// <summary>
/// Stores an escala access point's data and the component that registers it: an above/below flag,
/// position, angle, sector and the escala object. Attach tags the host as TPB_ACCESOESCALA with
/// that data, sets usable flag 2097152 and activates the access point with the world in the host's
/// sector. Detach clears the tag and flag and deactivates it. Saving reuses the same info instance:
/// on load the fields are reset, read back through the reader/writer, and the host is tagged again
/// with them.
/// </summary>
public class TInfoAccesoEscala
{
	public bool bporarriba;
	public TVector3 posicion;
	public TAngulo angulo;
	public TSector psector;
	public CBicho pescala;
	public bool SeEnganchaPorArriba()
	{
		return this.bporarriba;
	}
	public bool SeEnganchaPorAbajo()
	{
		// This is the negation of bporarriba, so exactly one of the two queries is true.
		return !this.bporarriba;
	}
	public CBicho GetEscala()
	{
		return this.pescala;
	}
	public TVector3 GetPosicion()
	{
		return this.posicion;
	}
	public TAngulo GetAngulo()
	{
		return this.angulo;
	}
	public TSector GetSector()
	{
		return this.psector;
	}
	public int Serialise(ISavRW _pRW)
	{
		this.bporarriba = _pRW.savType(this.bporarriba);
		this.posicion = _pRW.savType(this.posicion);
		this.angulo = _pRW.savType(this.angulo);
		// The sector and the escala object go through savPtr as references, while the flag,
		// position and angle go through savType as values.
		this.psector = _pRW.savPtr(this.psector);
		this.pescala = _pRW.savPtr(this.pescala);
		return 0;
	}
}

public class CComporAccesoEscala : CCompor
{
	public TInfoAccesoEscala m_info = new TInfoAccesoEscala();
	public CComporAccesoEscala()
	{
	}

	public override int Attach(CBicho _pbicho)
	{
		int result = base.Attach(_pbicho);
		// Setup runs for any base result other than 1.
		if (result != 1)
		{
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ACCESOESCALA, this.m_info);
			this.m_pBicho.GetFlagsUsable().Set(2097152U);
			Globals.g_pMundo.ActivaAccesoEscala(_pbicho.GetSector(), _pbicho);
		}
		return result;
	}

	public override void Detach()
	{
		this.m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
		this.m_pBicho.GetFlagsUsable().Clear(2097152U);
		base.Detach();
		Globals.g_pMundo.DesactivaAccesoEscala(this.m_pBicho.GetSector(), this.m_pBicho);
	}

	public void BorraVars()
	{
		this.m_info.bporarriba = false;
		this.m_info.posicion = TVector3.Zero;
		this.m_info.psector = null;
		this.m_info.pescala = null;
		// The angle is reset through SetGrados(0) on the existing field rather than replaced.
		this.m_info.angulo.SetGrados(0f);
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
			this.m_info.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ACCESOESCALA, this.m_info);
			}
		}
		return 0;
	}
}
