/// <summary>
/// Animator filter for a walrus body: Init creates a CFiltroMorsa, looks up seven named joints and
/// passes their indices to it. SetInclinacionAnimal and SetTorsionMorsa drive the filter and also
/// store their values with a flag. Serialise saves those values and the joint indices, and on load
/// miSav rebuilds the filter, rebinds the joints and replays the flagged settings, so the filter
/// itself never has to be saved. The setters need Init first because they use m_pFiltroMorsa
/// without a null check.
/// </summary>
public class CFiltroAnimadorMorsa : CFiltroAnimador
{
	CFiltroMorsa						m_pFiltroMorsa;
	float								m_fInclinacion;
	float								m_fTorsionPecho;
	float								m_fTorsionCuello;
	float								m_fTorsionCola1;
	float								m_fTorsionCola2;
	float								m_fTorsionCola3;
	float								m_fTorsionCola4;
	CFlags								m_FlagsModificadoresFiltro = new CFlags();
	/// <summary>
	/// Bits recording which setters have run; neither is cleared once set, so after any call that
	/// setting is replayed on load.
	/// </summary>
	private enum TFlagsModificadoresFiltro
	{
		FMF_INCLINA_ANIMAL				= 1,
		FMF_TORSIONA_ANIMAL				= 2,
	};

    /// <summary>
    /// Joint indices from CInfoAnim; they are -1 after BorraVars until GetJointsID or a load fills
    /// them.
    /// </summary>
    private		int						m_JointPecho;
    private		int						m_JointCuello;
    private		int						m_JointRaiz;
    private		int						m_JointCola1;
    private		int						m_JointCola2;							  
    private		int						m_JointCola3;
    private		int						m_JointCola4;


	public CFiltroAnimadorMorsa():base()
	{
	}
	
	/// <summary>
	/// base.Init must return Base.RET_OK before the filter is made; the result is 0 when IsOk holds
	/// and 1 otherwise.
	/// </summary>
	public override int Init(CInfoAnim	pInfoAnim)
	{
		int iRes = 0;
		End();
		BorraVars();
		if (base.Init(pInfoAnim)==Base.RET_OK)		
		{
			m_pFiltroMorsa = new CFiltroMorsa();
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
	
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
	{
        m_JointRaiz	 = pInfoAnim.GetJointID("M Centro", true);
        m_JointPecho = pInfoAnim.GetJointID("M Pecho", true);
        m_JointCuello = pInfoAnim.GetJointID("M Cuello", true);
        m_JointCola1	 = pInfoAnim.GetJointID("M Cola1", true);
        m_JointCola2	 = pInfoAnim.GetJointID("M Cola2", true);						 
        m_JointCola3	 = pInfoAnim.GetJointID("M Cola3", true);
        m_JointCola4	 = pInfoAnim.GetJointID("M Cola4", true);
	}

	/// <summary>
	/// Must run after the filter exists and after the indices are set, either by GetJointsID or by
	/// a load.
	/// </summary>
	public void UpdateFiltroJointsID()
	{
		m_pFiltroMorsa.SetJointRaiz((uint)m_JointRaiz);
		m_pFiltroMorsa.SetJointPecho((uint)m_JointPecho);
		m_pFiltroMorsa.SetJointCuello((uint)m_JointCuello);
		m_pFiltroMorsa.SetJointCola1((uint)m_JointCola1);
		m_pFiltroMorsa.SetJointCola2((uint)m_JointCola2);
		m_pFiltroMorsa.SetJointCola3((uint)m_JointCola3);
		m_pFiltroMorsa.SetJointCola4((uint)m_JointCola4);
	}

	public override CFiltroInfoRotacional GetFiltro()
	{
		return m_pFiltroMorsa;
	}

	public override void SetInclinacionAnimal(float fAngle)
	{
		m_pFiltroMorsa.SetInclinacion(fAngle);
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL);
		m_fInclinacion = fAngle;
	}

	/// <summary>
	/// All six values are sent together and stored for replay on load.
	/// </summary>
	public override void SetTorsionMorsa(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
	{
		m_pFiltroMorsa.SetTorsion(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
		m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL);

		m_fTorsionPecho = fPecho;
		m_fTorsionCuello = fCuello;
		m_fTorsionCola1 = fCola1;
		m_fTorsionCola2 = fCola2;
		m_fTorsionCola3 = fCola3;
		m_fTorsionCola4 = fCola4;
	}

	/// <summary>
	/// Drops the filter and returns all values to neutral, with every joint at -1; the flag set is
	/// left unchanged.
	/// </summary>
	void BorraVars()
	{
		m_pFiltroMorsa = null;
		m_fInclinacion = 0;
		m_fTorsionPecho = 0;
		m_fTorsionCuello = 0;
		m_fTorsionCola1 = 0;
		m_fTorsionCola2 = 0;
		m_fTorsionCola3 = 0;
		m_fTorsionCola4 = 0;
		m_JointPecho = -1;
		m_JointCuello = -1;
		m_JointRaiz = -1;
		m_JointCola1 = -1;
		m_JointCola2 = -1;
		m_JointCola3 = -1;
		m_JointCola4 = -1;
	}

	void LiberaVars()
	{
		m_pFiltroMorsa	= null;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iRes;
		// Reading resets state first; writing and reading share one field order, which defines the
		// saved layout.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
        base.Serialise(_pRW);
		if (IsOk())	
		{
            m_FlagsModificadoresFiltro.Serialise(_pRW);
			m_fInclinacion = _pRW.savType(m_fInclinacion);
			m_fTorsionPecho = _pRW.savType(m_fTorsionPecho);
			m_fTorsionCuello = _pRW.savType(m_fTorsionCuello);
			m_fTorsionCola1 = _pRW.savType(m_fTorsionCola1);
			m_fTorsionCola2 = _pRW.savType(m_fTorsionCola2);
			m_fTorsionCola3 = _pRW.savType(m_fTorsionCola3);
			m_fTorsionCola4 = _pRW.savType(m_fTorsionCola4);
			// Joint indices are stored so a load can rebind the joints without a CInfoAnim.
			m_JointPecho = _pRW.savType(m_JointPecho);
			m_JointCuello = _pRW.savType(m_JointCuello);
			m_JointRaiz  = _pRW.savType(m_JointRaiz);
			m_JointCola1 = _pRW.savType(m_JointCola1);
			m_JointCola2 = _pRW.savType(m_JointCola2);
			m_JointCola3 = _pRW.savType(m_JointCola3);
			m_JointCola4 = _pRW.savType(m_JointCola4);
			iRes = miSav(_pRW);
		}

		return 0;
	}

	/// <summary>
	/// On reading, builds the filter, rebinds all seven joints and reapplies each flagged setting;
	/// on writing it does nothing.
	/// </summary>
	int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pFiltroMorsa = new CFiltroMorsa();
			if (m_pFiltroMorsa!=null)
			{
				UpdateFiltroJointsID();
				if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL))
				{
					m_pFiltroMorsa.SetInclinacion(m_fInclinacion);
				}
				if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL))
				{
					m_pFiltroMorsa.SetTorsion(m_fTorsionPecho,
											  m_fTorsionCuello,
											  m_fTorsionCola1,
											  m_fTorsionCola2,
											  m_fTorsionCola3,
											  m_fTorsionCola4);
				}
			}
		}
		return 0;
	}
}
