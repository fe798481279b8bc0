/*
 * Wraps a CFiltroCocodrilo rotational filter bound to seven joints and records two kinds of
 * modifier so they survive a save and load. Init resolves the seven joint IDs, creates the filter
 * and passes the IDs to it. SetInclinacionAnimal and SetTorsionCocodrilo forward their values to
 * the filter, keep copies and each set one flag bit. Serialise writes or reads the flags, values
 * and joint IDs in a fixed order. On reading, miSav builds a new filter and replays only the
 * flagged modifiers.
 */
using System;

public class CFiltroAnimadorCocodrilo : CFiltroAnimador
{
    /// <summary>
    /// Two bits, one per Set method, telling miSav which stored values to pass to the rebuilt
    /// filter.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
	    FMF_INCLINA_ANIMAL      = 0x1,
	    FMF_TORSIONA_ANIMAL     = 0x2
    };


    /// <summary>
    /// Null after BorraVars or LiberaVars. The Set methods dereference it directly, so they need
    /// Init or a load to have created it.
    /// </summary>
    private CFiltroCocodrilo m_pFiltroCocodrilo = null;

    private float m_fInclinacion;

    private float m_fTorsionPecho;
    private float m_fTorsionCuello;
    private float m_fTorsionCola1;
    private float m_fTorsionCola2;
    private float m_fTorsionCola3;
    private float m_fTorsionCola4;

    private int m_JointPecho;

    private int m_JointCuello;

    private int m_JointRaiz;

    private int m_JointCola1;
    private int m_JointCola2;
    private int m_JointCola3;
    private int m_JointCola4;

    private CFlags m_FlagsModificadoresFiltro = new CFlags();


    /// <summary>
    /// Resets any earlier state first. The filter is created only when base.Init returns
    /// Base.RET_OK. The method returns 0 if IsOk() holds afterwards, else 1.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iLimpiaVars = 0;
        End();
        BorraVars();
	    if (base.Init(pInfoAnim) == Base.RET_OK)
	    {
            m_pFiltroCocodrilo = new CFiltroCocodrilo();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (iLimpiaVars != 0)
		    {
                LiberaVars();
                base.End();
            }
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

    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        // Each of the seven joints is looked up by a fixed name, with true as the second argument.
        // The method is virtual so a subclass can use other names.
        m_JointRaiz         = pInfoAnim.GetJointID("Bip03 PELVIS", true);
        m_JointPecho        = pInfoAnim.GetJointID("Bip03 Spine1", true);
        m_JointCuello       = pInfoAnim.GetJointID("Bip03 Neck", true);
        m_JointCola1        = pInfoAnim.GetJointID("Bip03 Tail", true);
        m_JointCola2        = pInfoAnim.GetJointID("Bip03 Tail1", true);
        m_JointCola3        = pInfoAnim.GetJointID("Bip03 Tail2", true);
        m_JointCola4        = pInfoAnim.GetJointID("Bip03 Tail3", true);
    }

    public void UpdateFiltroJointsID()
    {
        // unchecked turns a stored -1 into 0xFFFFFFFF instead of throwing in a checked context.
        m_pFiltroCocodrilo.SetJointRaiz(unchecked((uint)m_JointRaiz));
        m_pFiltroCocodrilo.SetJointPecho(unchecked((uint)m_JointPecho));
        m_pFiltroCocodrilo.SetJointCuello(unchecked((uint)m_JointCuello));
        m_pFiltroCocodrilo.SetJointCola1(unchecked((uint)m_JointCola1));
        m_pFiltroCocodrilo.SetJointCola2(unchecked((uint)m_JointCola2));
        m_pFiltroCocodrilo.SetJointCola3(unchecked((uint)m_JointCola3));
        m_pFiltroCocodrilo.SetJointCola4(unchecked((uint)m_JointCola4));
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroCocodrilo;
    }

    public override void SetInclinacionAnimal(float fAngle)
    {
        m_pFiltroCocodrilo.SetInclinacion(fAngle);
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL));
        m_fInclinacion = fAngle;
    }

    /// <summary>
    /// All six torsion values go to the filter in one call and are stored under one flag, so a load
    /// replays them together as a set.
    /// </summary>
    public override void SetTorsionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
    {
        m_pFiltroCocodrilo.SetTorsion(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL));
        m_fTorsionPecho = fPecho;
        m_fTorsionCuello = fCuello;
        m_fTorsionCola1 = fCola1;
        m_fTorsionCola2 = fCola2;
        m_fTorsionCola3 = fCola3;
        m_fTorsionCola4 = fCola4;
    }

    /// <summary>
    /// Zeroes the stored values, sets all seven joint IDs to -1 and drops the filter. This runs
    /// before Init looks the joints up and before a load reads the fields.
    /// </summary>
    private void BorraVars()
    {
        m_pFiltroCocodrilo = null;
        m_fInclinacion  = 0.0f;
        m_fTorsionPecho = 0.0f;
        m_fTorsionCuello = 0.0f;
        m_fTorsionCola1 = 0.0f;
        m_fTorsionCola2 = 0.0f;
        m_fTorsionCola3 = 0.0f;
        m_fTorsionCola4 = 0.0f;
        m_JointPecho    = -1;
        m_JointCuello   = -1;
        m_JointRaiz     = -1;
        m_JointCola1    = -1;
        m_JointCola2    = -1;
        m_JointCola3    = -1;
        m_JointCola4    = -1;
    }

    private void LiberaVars()
    {
        m_pFiltroCocodrilo = null;
    }

    /// <summary>
    /// The savType calls below define the saved layout and must stay in the same order for reading
    /// and writing. The fields are touched only if IsOk() holds after the base has been serialised.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_fInclinacion  = _pRW.savType(m_fInclinacion);
            m_fTorsionPecho = _pRW.savType(m_fTorsionPecho);
            m_fTorsionCuello = _pRW.savType(m_fTorsionCuello);
            m_fTorsionCola1 = _pRW.savType(m_fTorsionCola1);
            m_fTorsionCola2 = _pRW.savType(m_fTorsionCola2);
            m_fTorsionCola3 = _pRW.savType(m_fTorsionCola3);
            m_fTorsionCola4 = _pRW.savType(m_fTorsionCola4);
            m_JointPecho    = _pRW.savType(m_JointPecho);
            m_JointCuello   = _pRW.savType(m_JointCuello);
            m_JointRaiz     = _pRW.savType(m_JointRaiz);
            m_JointCola1    = _pRW.savType(m_JointCola1);
            m_JointCola2    = _pRW.savType(m_JointCola2);
            m_JointCola3    = _pRW.savType(m_JointCola3);
            m_JointCola4    = _pRW.savType(m_JointCola4);

            miSav(_pRW);
        }

        return 0;
    }
    /// <summary>
    /// Acts only when reading. It rebuilds the filter, passes it the loaded joint IDs, then
    /// reapplies inclination and torsion when their bits are set. It returns 0.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            m_pFiltroCocodrilo = new CFiltroCocodrilo();
            if(m_pFiltroCocodrilo != null)
            {
                UpdateFiltroJointsID();
                if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL)))
                {
                    m_pFiltroCocodrilo.SetInclinacion(m_fInclinacion);
                }
                if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL)))
                {
                    m_pFiltroCocodrilo.SetTorsion(m_fTorsionPecho, m_fTorsionCuello, m_fTorsionCola1, m_fTorsionCola2, m_fTorsionCola3, m_fTorsionCola4);
                }
            }
        }

        return 0;
    }
    
}
