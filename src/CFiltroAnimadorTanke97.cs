/// <summary>
/// Drives a tank model's skeletal animation through a CFiltroTanke97 filter. Init looks up the
/// hull, turret, barrel, six wheels per side, four tractora joints, two hatches and the root by
/// name, then passes those indices to a newly created filter. Each public Set method sends its
/// value to that filter and also keeps a copy, marked by a flag bit (or, for wheels, a per-wheel
/// bool), so the applied modifiers can be saved. On load, Serialise reads those copies back and
/// miSav builds a new filter and replays only the modifiers that had been set, so the Set methods
/// and the replay in miSav have to stay in step.
/// </summary>
public class CFiltroAnimadorTanke97 : CFiltroAnimador
{
    /// <summary>
    /// Wheels per side; it sizes every per-wheel array and bounds every wheel loop, so wheel
    /// indices given to SetSuspensionRuedaL/R must stay below it, as they index those arrays
    /// directly.
    /// </summary>
    private const int NUMRUEDASTANQUE = 6;

    /// <summary>
    /// Joint indices filled by GetJointsID and set to -1 by BorraVars; Serialise saves and reloads
    /// them so miSav can rewire a new filter without a CInfoAnim.
    /// </summary>
    protected int m_JointCarroceria;
    protected int m_JointTorreta;
    protected int m_JointCanon;
    protected int[] m_JointRuedaR = new int[NUMRUEDASTANQUE];
    protected int[] m_JointRuedaL = new int[NUMRUEDASTANQUE];
    protected int m_JointTractoraFL;
    protected int m_JointTractoraFR;
    protected int m_JointTractoraRL;
    protected int m_JointTractoraRR;
    protected int m_JointTapaL;
    protected int m_JointTapaR;
    protected int m_JointRaiz;

    private CFiltroTanke97 m_pFiltroTanke97;

    /// <summary>
    /// Bits recording which modifiers have been applied, so miSav replays only those; per-wheel
    /// suspension is tracked by the bool arrays instead of a bit here. The bits are saved through
    /// m_FlagsModificadoresFiltro, so changing an existing value changes how saved data is read.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1 << 0,
        FMF_ELEVASUSPENSION = 1 << 1,
        FMF_AVANCECADENAL = 1 << 2,
        FMF_AVANCECADENAR = 1 << 3,
        FMF_INCLINACIONCANON = 1 << 4,
        FMF_GIROTORRETA = 1 << 5,
        FMF_APERTURATAPA = 1 << 7,
        FMF_GIROARBITRARIO = 1 << 8,
    };

    /// <summary>
    /// Set by the Set methods and tested in miSav; it is serialised ahead of the values it guards.
    /// </summary>
    CFlags m_FlagsModificadoresFiltro = new CFlags();
    TAngulo m_GiraSuspensionLongitudinal, m_GiraSuspensionTransversal;
    float m_fElevaSuspension;
    float m_fAvanceCadenaL, m_fAvanceCadenaR;
    float m_fInclinacionCanon, m_fGiroTorreta;
    float m_fAperturaTapa;
    /// <summary>
    /// Last height per wheel, with the matching bool array telling whether that wheel was ever set;
    /// only wheels marked true are replayed on load.
    /// </summary>
    float[] m_afSuspensionRuedaL = new float[NUMRUEDASTANQUE];
    float[] m_afSuspensionRuedaR = new float[NUMRUEDASTANQUE];
    bool[] m_abSuspensionRuedaL = new bool[NUMRUEDASTANQUE];
    bool[] m_abSuspensionRuedaR = new bool[NUMRUEDASTANQUE];
    float m_fGiroArbitrarioX;
    float m_fGiroArbitrarioY;
    float m_fGiroArbitrarioZ;

    /// <summary>
    /// Track material ids, kept even while no filter exists so miSav can apply them to a rebuilt
    /// filter; Serialise neither writes nor reads them.
    /// </summary>
    uint m_uMatCadenaIz, m_uMatCadenaDer;

    /// <summary>
    /// Rebuilds from scratch: End releases any previous filter, and BorraVars clears the saved
    /// modifiers and sets the joints to -1. Only if the base init succeeds is a new filter created
    /// and its joints looked up and passed to it. The return value comes from IsOk().
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iRet = Base.RET_OK;

        End();

        BorraVars();
        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            // The filter must exist before UpdateFiltroJointsID, which calls into it, and
            // GetJointsID must run first so the fields hold looked-up indices rather than -1.
            m_pFiltroTanke97 = new CFiltroTanke97();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();
        }
        if (iRet != Base.RET_OK)
        {
            LiberaVars();
            base.End();
        }

        return IsOk() ? Base.RET_OK : Base.RET_FAIL;
    }
    /// <summary>
    /// Acts only while IsOk() reports an initialised state: it drops the filter and then ends the
    /// base.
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
    /// Looks up each joint by its fixed name in the model; it is virtual, so a derived animator can
    /// use other names.
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_JointCarroceria = pInfoAnim.GetJointID("carroceria", true);

        m_JointTorreta = pInfoAnim.GetJointID("torreta", true);

        m_JointCanon = pInfoAnim.GetJointID("cannon_tubo", true);

        for (int iFor = 0; iFor < NUMRUEDASTANQUE; iFor++)
        {
            string sId;

            // With iFor = 0 this gives rueda_drh01, and with iFor = 5 it gives rueda_drh06; the
            // invariant culture keeps the digits independent of the machine's locale.
            sId = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_drh", iFor + 1);
            m_JointRuedaR[iFor] = pInfoAnim.GetJointID(sId, true);

            sId = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", iFor + 1);
            m_JointRuedaL[iFor] = pInfoAnim.GetJointID(sId, true);
        }

        m_JointTractoraFL = pInfoAnim.GetJointID("tractora_izq01", true);
        m_JointTractoraFR = pInfoAnim.GetJointID("tractora_drh01", true);
        m_JointTractoraRL = pInfoAnim.GetJointID("tractora_izq02", true);
        m_JointTractoraRR = pInfoAnim.GetJointID("tractora_drh02", true);
        m_JointTapaL = pInfoAnim.GetJointID("trampilla_izd", true);
        m_JointTapaR = pInfoAnim.GetJointID("trampilla_drh", true);

        m_JointRaiz = pInfoAnim.GetJointID("Dummy01", true);
    }
    /// <summary>
    /// Copies every stored joint index into the filter, so m_pFiltroTanke97 must be non-null; Init
    /// and miSav create it just before calling this. Under C#'s default unchecked conversion, the
    /// int to uint casts turn a -1 left by BorraVars into 4294967295.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroTanke97.SetJointCarroceria((uint)m_JointCarroceria);

        m_pFiltroTanke97.SetJointTorreta((uint)m_JointTorreta);

        m_pFiltroTanke97.SetJointCanon((uint)m_JointCanon);

        for (int iFor = 0; iFor < NUMRUEDASTANQUE; iFor++)
        {
            m_pFiltroTanke97.SetJointRuedaR((uint)iFor, (uint)m_JointRuedaR[iFor]);
            m_pFiltroTanke97.SetJointRuedaL((uint)iFor, (uint)m_JointRuedaL[iFor]);
        }

        m_pFiltroTanke97.SetJointTractoraFL((uint)m_JointTractoraFL);
        m_pFiltroTanke97.SetJointTractoraFR((uint)m_JointTractoraFR);
        m_pFiltroTanke97.SetJointTractoraRL((uint)m_JointTractoraRL);
        m_pFiltroTanke97.SetJointTractoraRR((uint)m_JointTractoraRR);
        // Both hatch joints go to the filter in a single call.
        m_pFiltroTanke97.SetJointTapa((uint)m_JointTapaL, (uint)m_JointTapaR);

        m_pFiltroTanke97.SetJointRaiz((uint)m_JointRaiz);
    }

    /// <summary>
    /// Returns null until Init succeeds or a load rebuilds the filter, and again after End or
    /// LiberaVars.
    /// </summary>
    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroTanke97;
    }
    /// <summary>
    /// Shared pattern of the Set methods below: send the value to the live filter, set the modifier
    /// bit, and keep a copy for Serialise. They use the filter without a null check, so they need a
    /// successful Init or load first.
    /// </summary>
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        // The filter receives radians, while the TAngulo values themselves are kept; miSav
        // converts them again on load.
        m_pFiltroTanke97.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }
    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroTanke97.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
    }
    public override void SetAvanceCadenaL(float fAvance)
    {
        m_pFiltroTanke97.SetAvanceCadenaL(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL);
        m_fAvanceCadenaL = fAvance;
    }
    public override void SetAvanceCadenaR(float fAvance)
    {
        m_pFiltroTanke97.SetAvanceCadenaR(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR);
        m_fAvanceCadenaR = fAvance;
    }
    public override void SetInclinacionCanon(float fAngle)
    {
        m_pFiltroTanke97.SetInclinacionCanon(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON);
        m_fInclinacionCanon = fAngle;
    }
    public override void SetGiroTorreta(float fAngle)
    {
        m_pFiltroTanke97.SetGiroTorreta(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA);
        m_fGiroTorreta = fAngle;
    }
    public override void SetAperturaTapa(float fAngle)
    {
        m_pFiltroTanke97.SetAperturaTapa(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA);
        m_fAperturaTapa = fAngle;
    }
    /// <summary>
    /// Wheel heights are recorded per wheel with a bool rather than a flag bit; nRueda indexes the
    /// six-entry arrays directly.
    /// </summary>
    public override void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_pFiltroTanke97.SetSuspensionRuedaL(nRueda, fAltura);
        m_afSuspensionRuedaL[nRueda] = fAltura;
        m_abSuspensionRuedaL[nRueda] = true;
    }
    public override void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_pFiltroTanke97.SetSuspensionRuedaR(nRueda, fAltura);
        m_afSuspensionRuedaR[nRueda] = fAltura;
        m_abSuspensionRuedaR[nRueda] = true;
    }
    public override void SetGiroArbitrario(float fX, float fY, float fZ)
    {
        m_pFiltroTanke97.SetGiroArbitrario(fX, fY, fZ);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO);
        m_fGiroArbitrarioX = fX;
        m_fGiroArbitrarioY = fY;
        m_fGiroArbitrarioZ = fZ;
    }
    /// <summary>
    /// Unlike the other setters, this one accepts a missing filter: the id is stored, and miSav
    /// applies it once the filter is rebuilt.
    /// </summary>
    public override void SetMatCadenaL(uint uMatCadenaIz)
    {
        m_uMatCadenaIz = uMatCadenaIz;
        if (m_pFiltroTanke97 != null)
            m_pFiltroTanke97.SetMaterialCadenaL(m_uMatCadenaIz);
    }
    public override void SetMatCadenaR(uint uMatCadenaDer)
    {
        m_uMatCadenaDer = uMatCadenaDer;
        if (m_pFiltroTanke97 != null)
            m_pFiltroTanke97.SetMaterialCadenaR(m_uMatCadenaDer);
    }


    #region Métodos privados
    /// <summary>
    /// Zeroes every saved modifier value, sets every wheel bool to false and every joint index to
    /// -1, and drops the filter; it leaves m_FlagsModificadoresFiltro and the track material ids as
    /// they are.
    /// </summary>
    private void BorraVars()
    {
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();

        m_fElevaSuspension = 0.0f;
        m_fAvanceCadenaL = 0.0f;
        m_fAvanceCadenaR = 0.0f;
        m_fInclinacionCanon = 0.0f;
        m_fGiroTorreta = 0.0f;
        m_fAperturaTapa = 0.0f;

        for (int iFor = 0; iFor < NUMRUEDASTANQUE; iFor++)
        {
            m_afSuspensionRuedaL[iFor] = 0.0f;
            m_afSuspensionRuedaR[iFor] = 0.0f;
            m_abSuspensionRuedaL[iFor] = false;
            m_abSuspensionRuedaR[iFor] = false;
        }

        m_fGiroArbitrarioX = 0.0f;
        m_fGiroArbitrarioY = 0.0f;
        m_fGiroArbitrarioZ = 0.0f;


        m_JointCarroceria = -1;
        m_JointTorreta = -1;
        m_JointCanon = -1;
        for (int iFor = 0; iFor < NUMRUEDASTANQUE; iFor++)
        {
            m_JointRuedaR[iFor] = -1;
            m_JointRuedaL[iFor] = -1;
        }
        m_JointTractoraFL = -1;
        m_JointTractoraFR = -1;
        m_JointTractoraRL = -1;
        m_JointTractoraRR = -1;
        m_JointTapaL = -1;
        m_JointTapaR = -1;
        m_JointRaiz = -1;

        m_pFiltroTanke97 = null;
    }

    /// <summary>
    /// Drops only the filter reference; the recorded modifier values and joints stay intact.
    /// </summary>
    private void LiberaVars()
    {
        m_pFiltroTanke97 = null;
    }
    #endregion

    #region Métodos heredados de ISerialise
    /// <summary>
    /// When reading, it first clears the values, then serialises the base, and continues only if
    /// IsOk() holds. The same sequence serves both reading and writing, so saved data depends on
    /// this exact field order and on each field's type.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            // The result is assigned back so that, when reading, the field takes the loaded value.
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fAvanceCadenaL = _pRW.savType(m_fAvanceCadenaL);
            m_fAvanceCadenaR = _pRW.savType(m_fAvanceCadenaR);
            m_fInclinacionCanon = _pRW.savType(m_fInclinacionCanon);
            m_fGiroTorreta = _pRW.savType(m_fGiroTorreta);
            m_fAperturaTapa = _pRW.savType(m_fAperturaTapa);
            m_afSuspensionRuedaL = _pRW.savStandardSerialise(m_afSuspensionRuedaL);
            m_afSuspensionRuedaR = _pRW.savStandardSerialise(m_afSuspensionRuedaR);
            m_abSuspensionRuedaL = _pRW.savStandardSerialise(m_abSuspensionRuedaL);
            m_abSuspensionRuedaR = _pRW.savStandardSerialise(m_abSuspensionRuedaR);

            m_fGiroArbitrarioX = _pRW.savType(m_fGiroArbitrarioX);
            m_fGiroArbitrarioY = _pRW.savType(m_fGiroArbitrarioY);
            m_fGiroArbitrarioZ = _pRW.savType(m_fGiroArbitrarioZ);

            m_JointCarroceria = _pRW.savType(m_JointCarroceria);
            m_JointTorreta = _pRW.savType(m_JointTorreta);
            m_JointCanon = _pRW.savType(m_JointCanon);
            m_JointRuedaR = _pRW.savStandardSerialise(m_JointRuedaR);
            m_JointRuedaL = _pRW.savStandardSerialise(m_JointRuedaL);
            m_JointTractoraFL = _pRW.savType(m_JointTractoraFL);
            m_JointTractoraFR = _pRW.savType(m_JointTractoraFR);
            m_JointTractoraRL = _pRW.savType(m_JointTractoraRL);
            m_JointTractoraRR = _pRW.savType(m_JointTractoraRR);
            m_JointTapaL = _pRW.savType(m_JointTapaL);
            m_JointTapaR = _pRW.savType(m_JointTapaR);
            m_JointRaiz = _pRW.savType(m_JointRaiz);

            // Runs last, so the joint indices and modifier values above are already loaded when
            // the filter is rebuilt.
            miSav(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// When reading, it builds a new filter, wires the loaded joint indices into it, and replays
    /// through the same filter calls as the Set methods only the modifiers whose flag bit or wheel
    /// bool is set. Unset ones are not passed to the filter. When writing, it does nothing.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroTanke97 = new CFiltroTanke97();
            UpdateFiltroJointsID();
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
                m_pFiltroTanke97.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
                m_pFiltroTanke97.SetPlataforma(m_fElevaSuspension);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL))
                m_pFiltroTanke97.SetAvanceCadenaL(m_fAvanceCadenaL);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR))
                m_pFiltroTanke97.SetAvanceCadenaR(m_fAvanceCadenaR);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON))
                m_pFiltroTanke97.SetInclinacionCanon(m_fInclinacionCanon);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROTORRETA))
                m_pFiltroTanke97.SetGiroTorreta(m_fGiroTorreta);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA))
                m_pFiltroTanke97.SetAperturaTapa(m_fAperturaTapa);
            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO))
                m_pFiltroTanke97.SetGiroArbitrario(m_fGiroArbitrarioX, m_fGiroArbitrarioY, m_fGiroArbitrarioZ);
            // Example: if only SetSuspensionRuedaL(2, h) was called before saving, only
            // m_abSuspensionRuedaL[2] is true, so only that wheel is sent h again.
            for (int iFor = 0; iFor < NUMRUEDASTANQUE; iFor++)
            {
                if (m_abSuspensionRuedaL[iFor])
                    m_pFiltroTanke97.SetSuspensionRuedaL((uint)iFor, m_afSuspensionRuedaL[iFor]);
                if (m_abSuspensionRuedaR[iFor])
                    m_pFiltroTanke97.SetSuspensionRuedaR((uint)iFor, m_afSuspensionRuedaR[iFor]);
            }

            // Material ids are applied after the modifiers and come from the fields as they stand
            // at load time.
            if (m_pFiltroTanke97 is not null)
            {
                m_pFiltroTanke97.SetMaterialCadenaL(m_uMatCadenaIz);
                m_pFiltroTanke97.SetMaterialCadenaR(m_uMatCadenaDer);
            }
        }

        return Base.RET_OK;
    }
    #endregion
}
