/// <summary>
/// Abstract shooter bound to one CBicho: derived classes implement firing at positions, CBicho and
/// CDummy targets and misses, in the current or another scenario. Init stores the CBicho and marks
/// the object OK, and End clears it.
/// </summary>
public abstract class CShoot : ISavRWSerialise
{
	private bool m_bOk;

	protected CBicho m_pBicho;

	public abstract void Run();

	public abstract void DisparaPos(TVector3 pDest);

	public abstract void DisparaPosFogueo(TVector3 pDest);

	public abstract void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario);

	public abstract void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario);

	public abstract void DisparaBicho(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null);

	public abstract void DisparaBichoDeOtroEscenario(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null);

	public abstract void DisparaDummy(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null);

	public abstract void DisparaDummyDeOtroEscenario(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null);

	public abstract void DisparoFallado(TDescriptorPosicion pDescriptorPosTarget);

	public abstract void DisparoFalladoEnOtroEscenario(TDescriptorPosicion pDescriptorPosTarget);

	public CShoot()
	{
		BorraVars();
		m_bOk = false;
	}

	public virtual int Init(CBicho pBicho)
	{
		End();
		m_pBicho = pBicho;
		m_bOk = true;
		return 0;
	}

	public virtual void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public virtual void DisparaFogueo()
	{
	}

	/// <summary>
	/// The OK flag is saved first and the CBicho pointer only when it is true, so reading an ended
	/// shooter leaves m_pBicho null. Always returns 0.
	/// </summary>
	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
		}
		return 0;
	}

	protected void BorraVars()
	{
		m_pBicho = null;
	}

	protected void LiberaVars()
	{
		BorraVars();
	}
}
