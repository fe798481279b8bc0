/*
 * Wraps a CFiltroCamionL3000 rotational filter for a truck skeleton and keeps a copy of every
 * modifier pushed into it, so the filter can be rebuilt after a load. Init resolves the body joint
 * ID and four wheel joint IDs from the animation info, creates the filter and hands it those IDs.
 * Each Set method forwards its value to the filter, stores it in a field and sets a bit in
 * m_FlagsModificadoresFiltro. Serialise writes or reads the flags, stored values and joint IDs in
 * a fixed order. On reading, miSav creates a new filter and replays only the modifiers whose bits
 * are set.
 */
using System;

public class CFiltroAnimadorCamionL3000 : CFiltroAnimador
{
    /// <summary>
    /// Bit masks kept in m_FlagsModificadoresFiltro, one per kind of modifier, so miSav knows which
    /// stored values to replay after a load. Each value is a distinct power of two, so any
    /// combination fits in one flags word.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
	    FMF_GIRASUSPENSION = 0x1,
	    FMF_GIRARUEDASLATERAL = 0x2,
	    FMF_RUEDASAVANCE = 0x4,
	    FMF_RUEDASAVANCECADAUNA = 0x8,
	    FMF_ELEVASUSPENSION = 0x10,
	    FMF_ELEVADELTARUEDAFR = 0x20,
	    FMF_ELEVADELTARUEDAFL = 0x40,
	    FMF_ELEVADELTARUEDARR = 0x80,
	    FMF_ELEVADELTARUEDARL = 0x100,
	    FMF_SETEJEGIROZ = 0x200
    };


    /// <summary>
    /// Joint IDs returned by GetJointID. BorraVars sets them to -1 before lookup. They are
    /// serialised because a load has no CInfoAnim to look them up again.
    /// </summary>
    protected int m_jointCarroceria;
    protected int m_JointRuedaFL;
    protected int m_JointRuedaFR;
    protected int m_JointRuedaRL;
    protected int m_JointRuedaRR;

    /// <summary>
    /// The filter returned by GetFiltro. It is null after BorraVars or LiberaVars, and the Set
    /// methods use it without a null check, so they need Init or a load to have created it first.
    /// </summary>
    private CFiltroCamionL3000 m_pFiltroCamionL3000 = null;
    /// <summary>
    /// Copies of the values last sent to the filter. miSav reads them back into a freshly created
    /// filter, so they are the only record of the filter's settings that survives serialisation.
    /// </summary>
    private TVector3 m_v3EjeZ;
    private TAngulo m_AnguloGiroEjeZ;
    private TAngulo m_GiraSuspensionLongitudinal;
    private TAngulo m_GiraSuspensionTransversal;
    private TAngulo m_GiraRuedasLateral;
    private TAngulo m_RuedasAvance;
    private TAngulo m_RuedasAvanceFR;
    private TAngulo m_RuedasAvanceFL;
    private TAngulo m_RuedasAvanceRR;
    private TAngulo m_RuedasAvanceRL;
    private float m_fElevaSuspension;
    private float m_fElevaDeltaRuedaFR;
    private float m_fElevaDeltaRuedaFL;
    private float m_fElevaDeltaRuedaRR;
    private float m_fElevaDeltaRuedaRL;

    /// <summary>
    /// Records which modifiers have been applied. It is serialised before the values, so the
    /// reading side knows which replays to run.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();


    /// <summary>
    /// Ends any earlier state and resets fields first, so a second Init starts clean. The filter is
    /// created and given joint IDs only when base.Init returns 0. The method returns 0 when IsOk()
    /// holds afterwards and 1 otherwise.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iLimpiaVars = 0;
        End();
        BorraVars();
	    if (base.Init(pInfoAnim) == 0)
	    {
            m_pFiltroCamionL3000 = new CFiltroCamionL3000();
            // The IDs must be read before UpdateFiltroJointsID copies them into the new filter, or
            // the filter would receive the -1 values left by BorraVars.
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

    /// <summary>
    /// Does nothing unless IsOk() is true, so calling End on an object that was never initialised
    /// is harmless. Init relies on this.
    /// </summary>
    public override void End()
    {
        if (IsOk())
	    {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Looks up the body joint and four wheel joints by fixed names, passing true as the second
    /// argument. The method is virtual so a subclass can supply other names.
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_jointCarroceria   = pInfoAnim.GetJointID("LP_MERCEDES_L3000", true);
        m_JointRuedaFL      = pInfoAnim.GetJointID("RUEDA_DEQUALENEX_IZDA", true);
        m_JointRuedaFR      = pInfoAnim.GetJointID("RUEDA_DEQUALENEX_DCHA", true);
        m_JointRuedaRL      = pInfoAnim.GetJointID("RUEDA_TRASERA_IZDA", true);
        m_JointRuedaRR      = pInfoAnim.GetJointID("RUEDA_TRASERA_DCHA", true);
    }

    public void UpdateFiltroJointsID()
    {
        // unchecked lets a stored -1, the value BorraVars sets, pass without throwing in a checked
        // context. It arrives as 0xFFFFFFFF (4294967295).
        m_pFiltroCamionL3000.SetJointCarroceria(unchecked((uint)m_jointCarroceria));
        m_pFiltroCamionL3000.SetJointRuedaFL(unchecked((uint)m_JointRuedaFL));
        m_pFiltroCamionL3000.SetJointRuedaFR(unchecked((uint)m_JointRuedaFR));
        m_pFiltroCamionL3000.SetJointRuedaRL(unchecked((uint)m_JointRuedaRL));
        m_pFiltroCamionL3000.SetJointRuedaRR(unchecked((uint)m_JointRuedaRR));
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroCamionL3000;
    }

    /// <summary>
    /// Stores the reference point and sets FMF_SETEJEGIROZ. On load, miSav replays this point
    /// together with the stored Z angle, because SetAnguloEjeGiroEnZ has no flag of its own.
    /// </summary>
    public override void SetEjeGiroEnZ(TVector3 pPosRefGiroEnZ)
    {
        m_v3EjeZ = pPosRefGiroEnZ;
        m_pFiltroCamionL3000.SetEjeGiroEnZ(pPosRefGiroEnZ);
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_SETEJEGIROZ));
    }

    public override void SetAnguloEjeGiroEnZ(TAngulo Ang)
    {
	    // Stores the angle without setting a flag, so a load restores it only when FMF_SETEJEGIROZ
	    // is also set.
	    m_AnguloGiroEjeZ.CopyFrom(Ang);
        m_pFiltroCamionL3000.SetAnguloEjeGiroEnZ(Ang);
    }

    /// <summary>
    /// Clears the flag, so a later load will not reapply the axis. The stored m_v3EjeZ and angle
    /// keep their values.
    /// </summary>
    public override void QuitaEjeGiroEnZ()
    {
        m_pFiltroCamionL3000.QuitaEjeGiroEnZ();
        m_FlagsModificadoresFiltro.Clear(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_SETEJEGIROZ));
    }

    /// <summary>
    /// The filter takes radians. The TAngulo copies are kept for serialisation, and miSav converts
    /// them again on load.
    /// </summary>
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroCamionL3000.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_GIRASUSPENSION));
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetGiraRuedasLateral(TAngulo Ang)
    {
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL));
        m_GiraRuedasLateral.CopyFrom(Ang);
        m_pFiltroCamionL3000.SetGiroRuedas(Ang.GetRadianes());
    }

    /// <summary>
    /// This single-angle version and the per-wheel overload set separate flags, so both can be
    /// active. On load, miSav replays this one first and the four per-wheel angles after it.
    /// </summary>
    public override void SetGiraRuedasAvance(TAngulo Ang)
    {
        m_pFiltroCamionL3000.SetAvanceRuedas(Ang.GetRadianes());
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_RUEDASAVANCE));
        m_RuedasAvance.CopyFrom(Ang);
    }

    public override void SetGiraRuedasAvance(TAngulo AngFR, TAngulo AngFL, TAngulo AngRR, TAngulo AngRL)
    {
        m_pFiltroCamionL3000.SetAvanceRuedaFR(AngFR.GetRadianes());
        m_pFiltroCamionL3000.SetAvanceRuedaFL(AngFL.GetRadianes());
        m_pFiltroCamionL3000.SetAvanceRuedaRR(AngRR.GetRadianes());
        m_pFiltroCamionL3000.SetAvanceRuedaRL(AngRL.GetRadianes());
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_RUEDASAVANCECADAUNA));
        m_RuedasAvanceFR.CopyFrom(AngFR);
        m_RuedasAvanceFL.CopyFrom(AngFL);
        m_RuedasAvanceRR.CopyFrom(AngRR);
        m_RuedasAvanceRL.CopyFrom(AngRL);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroCamionL3000.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION));
        m_fElevaSuspension = fValorElevacion;
    }

    /// <summary>
    /// Only wheels whose bool is true are changed. For example, (true, false, false, true, 0.2, 9,
    /// 9, -0.1) sends 0.2 to FR and -0.1 to RL and sets only those two flags. The FL and RR fields
    /// and the filter's FL and RR values stay as they were.
    /// </summary>
    public override void SetElevaRuedas(bool bElevaRuedaFR, bool bElevaRuedaFL, bool bElevaRuedaRR, bool bElevaRuedaRL, float fDeltaRuedaFR, float fDeltaRuedaFL, float fDeltaRuedaRR, float fDeltaRuedaRL)
    {
        if(bElevaRuedaFR)
        {
            m_pFiltroCamionL3000.SetDeltaRuedaFR(fDeltaRuedaFR);
            m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFR));
            m_fElevaDeltaRuedaFR = fDeltaRuedaFR;
        }
        if(bElevaRuedaFL)
        {
            m_pFiltroCamionL3000.SetDeltaRuedaFL(fDeltaRuedaFL);
            m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFL));
            m_fElevaDeltaRuedaFL = fDeltaRuedaFL;
        }
        if(bElevaRuedaRR)
        {
            m_pFiltroCamionL3000.SetDeltaRuedaRR(fDeltaRuedaRR);
            m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARR));
            m_fElevaDeltaRuedaRR = fDeltaRuedaRR;
        }
        if(bElevaRuedaRL)
        {
            m_pFiltroCamionL3000.SetDeltaRuedaRL(fDeltaRuedaRL);
            m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARL));
            m_fElevaDeltaRuedaRL = fDeltaRuedaRL;
        }
    }

    /// <summary>
    /// Zeroes every stored value, sets every joint ID to -1 and drops the filter. Init and a
    /// reading Serialise both call it before filling the fields again.
    /// </summary>
    private void BorraVars()
    {
        m_v3EjeZ = TVector3.Zero;
        m_AnguloGiroEjeZ = TAngulo.c_ZeroAng;
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_GiraRuedasLateral.SetZero();
        m_RuedasAvance.SetZero();
        m_RuedasAvanceFR.SetZero();
        m_RuedasAvanceFL.SetZero();
        m_RuedasAvanceRR.SetZero();
        m_RuedasAvanceRL.SetZero();
        m_fElevaSuspension = 0.0f;
        m_fElevaDeltaRuedaFR = 0.0f;
        m_fElevaDeltaRuedaFL = 0.0f;
        m_fElevaDeltaRuedaRR = 0.0f;
        m_fElevaDeltaRuedaRL = 0.0f;

        m_jointCarroceria = -1;
        m_JointRuedaFL = -1;
        m_JointRuedaFR = -1;
        m_JointRuedaRL = -1;
        m_JointRuedaRR = -1;

        m_pFiltroCamionL3000 = null;
    }

    private void LiberaVars()
    {
        m_pFiltroCamionL3000 = null;
    }

    /// <summary>
    /// Used for both saving and loading. When reading, it first resets the fields and then lets the
    /// base read its part. The fields below are read or written only when IsOk() holds after that.
    /// The method returns 0 in every case.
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
            // The order of these calls is the saved layout. Reading and writing must follow the
            // same sequence, and reordering or inserting a field makes existing saves read into
            // the wrong fields.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_v3EjeZ                = _pRW.savType(m_v3EjeZ);
            m_AnguloGiroEjeZ        = _pRW.savType(m_AnguloGiroEjeZ);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_GiraRuedasLateral     = _pRW.savType(m_GiraRuedasLateral);
            m_RuedasAvance          = _pRW.savType(m_RuedasAvance);
            m_RuedasAvanceFR        = _pRW.savType(m_RuedasAvanceFR);
            m_RuedasAvanceFL        = _pRW.savType(m_RuedasAvanceFL);
            m_RuedasAvanceRR        = _pRW.savType(m_RuedasAvanceRR);
            m_RuedasAvanceRL        = _pRW.savType(m_RuedasAvanceRL);
            m_fElevaSuspension      = _pRW.savType(m_fElevaSuspension);
            m_fElevaDeltaRuedaFR    = _pRW.savType(m_fElevaDeltaRuedaFR);
            m_fElevaDeltaRuedaFL    = _pRW.savType(m_fElevaDeltaRuedaFL);
            m_fElevaDeltaRuedaRR    = _pRW.savType(m_fElevaDeltaRuedaRR);
            m_fElevaDeltaRuedaRL    = _pRW.savType(m_fElevaDeltaRuedaRL);
            m_jointCarroceria       = _pRW.savType(m_jointCarroceria);
            m_JointRuedaFL          = _pRW.savType(m_JointRuedaFL);
            m_JointRuedaFR          = _pRW.savType(m_JointRuedaFR);
            m_JointRuedaRL          = _pRW.savType(m_JointRuedaRL);
            m_JointRuedaRR          = _pRW.savType(m_JointRuedaRR);

            // Runs after every field is read, so the new filter receives the loaded joint IDs and
            // values and not the reset ones.
            miSav(_pRW);
        }

        return 0;
    }


    /// <summary>
    /// Does nothing when writing. When reading, it builds a new filter, passes it the loaded joint
    /// IDs, then replays each modifier whose flag is set, in this order: suspension, Z axis with
    /// its angle, lateral wheel turn, common advance, per-wheel advance, platform height, then the
    /// four wheel deltas. It returns 0.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            m_pFiltroCamionL3000 = new CFiltroCamionL3000();
            UpdateFiltroJointsID();
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_GIRASUSPENSION)))
            {
                m_pFiltroCamionL3000.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_SETEJEGIROZ)))
            {
                m_pFiltroCamionL3000.SetEjeGiroEnZ(m_v3EjeZ);
                // The Z angle is replayed under the axis flag because SetAnguloEjeGiroEnZ records
                // no bit of its own.
                m_pFiltroCamionL3000.SetAnguloEjeGiroEnZ(m_AnguloGiroEjeZ);
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_GIRARUEDASLATERAL)))
            {
                m_pFiltroCamionL3000.SetGiroRuedas(m_GiraRuedasLateral.GetRadianes());
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_RUEDASAVANCE)))
            {
                m_pFiltroCamionL3000.SetAvanceRuedas(m_RuedasAvance.GetRadianes());
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_RUEDASAVANCECADAUNA)))
            {
                m_pFiltroCamionL3000.SetAvanceRuedaFR(m_RuedasAvanceFR.GetRadianes());
                m_pFiltroCamionL3000.SetAvanceRuedaFL(m_RuedasAvanceFL.GetRadianes());
                m_pFiltroCamionL3000.SetAvanceRuedaRR(m_RuedasAvanceRR.GetRadianes());
                m_pFiltroCamionL3000.SetAvanceRuedaRL(m_RuedasAvanceRL.GetRadianes());
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION)))
            {
                m_pFiltroCamionL3000.SetPlataforma(m_fElevaSuspension);
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFR)))
            {
                m_pFiltroCamionL3000.SetDeltaRuedaFR(m_fElevaDeltaRuedaFR);
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDAFL)))
            {
                m_pFiltroCamionL3000.SetDeltaRuedaFL(m_fElevaDeltaRuedaFL);
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARR)))
            {
                m_pFiltroCamionL3000.SetDeltaRuedaRR(m_fElevaDeltaRuedaRR);
            }
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_ELEVADELTARUEDARL)))
            {
                m_pFiltroCamionL3000.SetDeltaRuedaRL(m_fElevaDeltaRuedaRL);
            }
        }

        return 0;
    }
    
}
