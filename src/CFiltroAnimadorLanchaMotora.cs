/// <summary>
/// Animator filter for a motor boat: Init creates a CFiltroLanchaMotora and binds it to the joint
/// found by GetJointsID, and the setters tilt or raise its suspension. Each setter drives the
/// filter at once and also records its value and a flag, so Serialise can save the state and miSav
/// can rebuild the filter and reapply it on load. The joint index is saved rather than looked up
/// again.
/// </summary>
public class CFiltroAnimadorLanchaMotora : CFiltroAnimador
{

    protected		int								m_JointRaiz;
	CFiltroLanchaMotora								m_pFiltroLanchaMotora;
	CFlags											m_FlagsModificadoresFiltro = new CFlags();
	TAngulo											m_GiraSuspensionLongitudinal;
	TAngulo											m_GiraSuspensionTransversal;
	float											m_fElevaSuspension;

    private enum TFlagsModificadoresFiltro
	{
		FMF_GIRASUSPENSION			= 1,
		FMF_ELEVASUSPENSION			= 2,
    };

	public CFiltroAnimadorLanchaMotora():base()
	{
	}
	
	
	public override int Init(CInfoAnim	pInfoAnim)
	{
		int iRes=0;
		End();
		BorraVars();
		if (base.Init(pInfoAnim)==0)		
		{
			// The filter must exist before UpdateFiltroJointsID, which forwards the looked-up
			// joint to it.
			m_pFiltroLanchaMotora = new CFiltroLanchaMotora();
			GetJointsID(pInfoAnim);
			UpdateFiltroJointsID();
		
			if (iRes!=0)
			{
				LiberaVars();
				base.End();
			}
		}
		
		if (IsOk()==false)
		{
			return 1;
		}
		return 0;
	}
	
	
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	/// <summary>
	/// Virtual, so a subclass can bind a different joint name.
	/// </summary>
	public virtual void GetJointsID(CInfoAnim pInfoAnim)
	{
		m_JointRaiz = pInfoAnim.GetJointID("LANCHA", true);
	}

	public void UpdateFiltroJointsID()
	{
		// A joint of -1 left by BorraVars becomes 4294967295 through the unchecked uint cast.
		m_pFiltroLanchaMotora.SetJointRaiz((uint)m_JointRaiz);
	}

	public override CFiltroInfoRotacional GetFiltro()
	{
		return m_pFiltroLanchaMotora;
	}

	public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
	{
		// The filter takes radians, while the TAngulo copies are kept for saving.
		m_pFiltroLanchaMotora.SetSuspension(angLongitudinal.GetRadianes(),angTransversal.GetRadianes());
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
	}

	public override void SetElevaSuspension(float fValorElevacion)
	{
		m_pFiltroLanchaMotora.SetPlataforma(fValorElevacion);
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
	}

	void BorraVars()
	{
		m_JointRaiz = -1;
		m_pFiltroLanchaMotora = null;
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0;
	}

	void LiberaVars()
	{
        m_pFiltroLanchaMotora = null;
	}
    
    public override int Serialise(ISavRW _pRW)
	{
		int iRes;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
        base.Serialise(_pRW);
        
		if (IsOk())	
		{
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);

			// The saved joint index is reused on load instead of calling GetJointsID, which needs
			// a CInfoAnim.
			m_JointRaiz = _pRW.savType(m_JointRaiz);

			iRes = miSav(_pRW);
		}

		return 0;
	}

	/// <summary>
	/// On reading, builds a new filter, binds the saved joint and reapplies each flagged suspension
	/// setting; on writing it does nothing.
	/// </summary>
	int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pFiltroLanchaMotora = new CFiltroLanchaMotora();
			UpdateFiltroJointsID();
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
			{
				m_pFiltroLanchaMotora.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
			}
			if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
			{
				m_pFiltroLanchaMotora.SetPlataforma(m_fElevaSuspension);
			}
		}
		return 0;
	}
}
