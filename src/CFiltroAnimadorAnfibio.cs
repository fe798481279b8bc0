/*
 * Animation filter for a model with a body joint, six numbered wheel joints per side, four drive
 * joints, two hatch joints and a root joint. Init resolves those joints by name from CInfoAnim and
 * hands their ids to a newly created CFiltroAnfibio. Each supported setter forwards its value to
 * that filter and also records the value, marking it with a flag bit or a per-wheel bool.
 * Serialise saves the recorded values and the joint ids. On load, miSav builds a fresh
 * CFiltroAnfibio and replays only the modifiers that were marked, so the restored filter matches
 * the saved one.
 */
using System;
using System.Globalization;

public class CFiltroAnimadorAnfibio : CFiltroAnimador
{
    /// <summary>
    /// One bit per global modifier. A setter sets its bit, and miSav replays only the modifiers
    /// whose bits are set. Per-wheel suspension uses the bool arrays instead, and the chain
    /// materials have no bit.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1 << 0,
        FMF_ELEVASUSPENSION = 1 << 1,
        FMF_AVANCECADENAL = 1 << 2,
        FMF_AVANCECADENAR = 1 << 3,
        FMF_APERTURATAPA = 1 << 4,
        FMF_GIROARBITRARIO = 1 << 5,
    }

    private const int NUMRUEDASANFIBIO = 6;

    /// <summary>
    /// Joint ids are -1 until GetJointsID resolves them, and are saved and restored by Serialise.
    /// </summary>
    protected int m_JointCarroceria;
    protected int[] m_JointRuedaR = new int[6];
    protected int[] m_JointRuedaL = new int[6];
    protected int m_JointTractoraFL;
    protected int m_JointTractoraFR;
    protected int m_JointTractoraRL;
    protected int m_JointTractoraRR;
    protected int m_JointTapaL;
    protected int m_JointTapaR;
    protected int m_JointRaiz;

    /// <summary>
    /// Created by Init and recreated by miSav on load; null before Init and after End. Every setter
    /// except the two chain-material ones dereferences it unchecked, so those must run after a
    /// successful Init.
    /// </summary>
    private CFiltroAnfibio m_pFiltroAnfibio;

    CFlags m_FlagsModificadoresFiltro = new CFlags();

    TAngulo m_GiraSuspensionLongitudinal;
    TAngulo m_GiraSuspensionTransversal;

    float m_fElevaSuspension;
    float m_fAvanceCadenaL;
    float m_fAvanceCadenaR;
    float m_fAperturaTapa;

    /// <summary>
    /// Indexed by wheel 0–5. The bool arrays tell miSav which wheels actually received a suspension
    /// value.
    /// </summary>
    float[] m_afSuspensionRuedaL = new float[6];
    float[] m_afSuspensionRuedaR = new float[6];
    bool[] m_abSuspensionRuedaL = new bool[6];
    bool[] m_abSuspensionRuedaR = new bool[6];

    float m_fGiroArbitrarioX;
    float m_fGiroArbitrarioY;
    float m_fGiroArbitrarioZ;

    /// <summary>
    /// Chain material ids are stored even while no filter exists. miSav pushes them into every
    /// rebuilt filter whatever the flags say.
    /// </summary>
    uint m_uMatCadenaIz;
    uint m_uMatCadenaDer;

    public CFiltroAnimadorAnfibio()
    {

    }

    /// <summary>
    /// Resets, runs the base Init, then creates the filter, resolves the joints and pushes their
    /// ids. The result follows IsOk, so it returns RET_OK exactly when the base Init marked the
    /// object as initialised.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int lRes = Base.RET_OK;

        End();

        BorraVars();

        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            m_pFiltroAnfibio = new CFiltroAnfibio();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (lRes != Base.RET_OK)
            {
                LiberaVars();
                base.End();
            }
        }

        if (!IsOk())
        {
            return Base.RET_FAIL;
        }

        return Base.RET_OK;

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
    /// Virtual so a subclass can look up different joint names. The wheel names come from a prefix
    /// plus a two-digit 1-based number: i = 0 gives "rueda_drh01" and "rueda_izq01", and i = 5
    /// gives "rueda_drh06" and "rueda_izq06".
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        string lnumRueda = "";

        // carroceria
        m_JointCarroceria = pInfoAnim.GetJointID("carroceria", true);

        // ruedas derechas izquierdas
        for (int i = 0; i < 6; i++)
        {
            lnumRueda = String.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_drh", i + 1);
            m_JointRuedaR[i] = pInfoAnim.GetJointID(lnumRueda, true);

            lnumRueda = String.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", i + 1);
            m_JointRuedaL[i] = pInfoAnim.GetJointID(lnumRueda, true);
        }

        // tractoras
        m_JointTractoraFL = pInfoAnim.GetJointID("tractora_izq01", true);
        m_JointTractoraFR = pInfoAnim.GetJointID("tractora_drh01", true);
        m_JointTractoraRL = pInfoAnim.GetJointID("tractora_izq02", true);
        m_JointTractoraRR = pInfoAnim.GetJointID("tractora_drh02", true);

        // tapas 
        m_JointTapaL = pInfoAnim.GetJointID("trampilla_izq", true);
        m_JointTapaR = pInfoAnim.GetJointID("trampilla_drh", true);

        m_JointRaiz = pInfoAnim.GetJointID("Dummy central", true);
    }

    /// <summary>
    /// Requires m_pFiltroAnfibio to exist. An unresolved id of -1 becomes uint.MaxValue
    /// (4294967295) through the unchecked cast.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroAnfibio.SetJointCarroceria((uint)m_JointCarroceria);
        for (int i = 0; i < 6; i++)
        {
            m_pFiltroAnfibio.SetJointRuedaR((uint)i, (uint)m_JointRuedaR[i]);
            m_pFiltroAnfibio.SetJointRuedaL((uint)i, (uint)m_JointRuedaL[i]);
        }

        // tractoras
        m_pFiltroAnfibio.SetJointTractoraFL((uint)m_JointTractoraFL);
        m_pFiltroAnfibio.SetJointTractoraFR((uint)m_JointTractoraFR);
        m_pFiltroAnfibio.SetJointTractoraRL((uint)m_JointTractoraRL);
        m_pFiltroAnfibio.SetJointTractoraRR((uint)m_JointTractoraRR);

        // tapas 
        m_pFiltroAnfibio.SetJointTapa((uint)m_JointTapaL, (uint)m_JointTapaR);
        m_pFiltroAnfibio.SetJointRaiz((uint)m_JointRaiz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroAnfibio;
    }

    /// <summary>
    /// Every setter follows the same pattern: forward to the filter, set the modifier bit, and
    /// record the value so miSav can replay it after loading.
    /// </summary>
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroAnfibio.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroAnfibio.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
    }

    public override void SetAvanceCadenaL(float fAvance)
    {
        m_pFiltroAnfibio.SetAvanceCadenaL(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL);
        m_fAvanceCadenaL = fAvance;
    }

    public override void SetAvanceCadenaR(float fAvance)
    {
        m_pFiltroAnfibio.SetAvanceCadenaR(fAvance);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR);
        m_fAvanceCadenaR = fAvance;
    }

    public override void SetAperturaTapa(float fAngle)
    {
        m_pFiltroAnfibio.SetAperturaTapa(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA);
        m_fAperturaTapa = fAngle;
    }


    /// <summary>
    /// nRueda indexes the six-entry arrays directly, so any value from 6 upward throws
    /// IndexOutOfRangeException. The per-wheel bool takes the place of a flag bit.
    /// </summary>
    public override void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_pFiltroAnfibio.SetSuspensionRuedaL(nRueda, fAltura);
        m_afSuspensionRuedaL[nRueda] = fAltura;
        m_abSuspensionRuedaL[nRueda] = true;
    }

    public override void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_pFiltroAnfibio.SetSuspensionRuedaR(nRueda, fAltura);
        m_afSuspensionRuedaR[nRueda] = fAltura;
        m_abSuspensionRuedaR[nRueda] = true;
    }

    public override void SetGiroArbitrario(float fX, float fY, float fZ)
    {
        m_pFiltroAnfibio.SetGiroArbitrario(fX, fY, fZ);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO);
        m_fGiroArbitrarioX = fX;
        m_fGiroArbitrarioY = fY;
        m_fGiroArbitrarioZ = fZ;
    }

    /// <summary>
    /// Null-checked, unlike the other setters, so it may be called before Init; the id stored here
    /// is applied later by miSav on load.
    /// </summary>
    public override void SetMatCadenaL(uint uMatCadenaIz)
    {
        m_uMatCadenaIz = uMatCadenaIz;
        if (m_pFiltroAnfibio != null)
        {
            m_pFiltroAnfibio.SetMaterialCadenaL(m_uMatCadenaIz);
        }
    }

    public override void SetMatCadenaR(uint uMatCadenaDer)
    {
        m_uMatCadenaDer = uMatCadenaDer;
        if (m_pFiltroAnfibio != null)
        {
            m_pFiltroAnfibio.SetMaterialCadenaR(m_uMatCadenaDer);
        }
    }

    /////////////////////////////////////////////////////////////////

    private void BorraVars()
    {
        // Clears recorded values and marks every joint unresolved (-1). It leaves
        // m_FlagsModificadoresFiltro and the chain material ids as they are.
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0.0f;
        m_fAvanceCadenaL = 0.0f;
        m_fAvanceCadenaR = 0.0f;
        m_fAperturaTapa = 0.0f;

        for (int i = 0; i < 6; i++)
        {
            m_afSuspensionRuedaL[i] = 0.0f;
            m_afSuspensionRuedaR[i] = 0.0f;
            m_abSuspensionRuedaL[i] = false;
            m_abSuspensionRuedaR[i] = false;
        }

        m_fGiroArbitrarioX = 0.0f;
        m_fGiroArbitrarioY = 0.0f;
        m_fGiroArbitrarioZ = 0.0f;

        m_JointCarroceria = -1;
        for (int i = 0; i < 6; i++)
        {
            m_JointRuedaR[i] = -1;
            m_JointRuedaL[i] = -1;
        }
        m_JointTractoraFL = -1;
        m_JointTractoraFR = -1;
        m_JointTractoraRL = -1;
        m_JointTractoraRR = -1;
        m_JointTapaL = -1;
        m_JointTapaR = -1;
        m_JointRaiz = -1;

        // The filter is dropped here; Init or miSav builds a new one.
        m_pFiltroAnfibio = null;
    }

    private void LiberaVars()
    {
        m_pFiltroAnfibio = null;
    }

    /// <summary>
    /// The base part goes first so IsOk reflects the saved state before this class's fields. The
    /// field order must stay identical for reading and writing, and miSav runs only after the joint
    /// ids are restored.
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
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fAvanceCadenaL = _pRW.savType(m_fAvanceCadenaL);
            m_fAvanceCadenaR = _pRW.savType(m_fAvanceCadenaR);
            m_fAperturaTapa = _pRW.savType(m_fAperturaTapa);
            m_afSuspensionRuedaL = _pRW.savStandardSerialise(m_afSuspensionRuedaL);
            m_afSuspensionRuedaR = _pRW.savStandardSerialise(m_afSuspensionRuedaR);
            m_abSuspensionRuedaL = _pRW.savStandardSerialise(m_abSuspensionRuedaL);
            m_abSuspensionRuedaR = _pRW.savStandardSerialise(m_abSuspensionRuedaR);
            m_fGiroArbitrarioX = _pRW.savType(m_fGiroArbitrarioX);
            m_fGiroArbitrarioY = _pRW.savType(m_fGiroArbitrarioY);
            m_fGiroArbitrarioZ = _pRW.savType(m_fGiroArbitrarioZ);

            m_JointCarroceria = _pRW.savType(m_JointCarroceria);
            m_JointRuedaR = _pRW.savStandardSerialise(m_JointRuedaR);
            m_JointRuedaL = _pRW.savStandardSerialise(m_JointRuedaL);
            m_JointTractoraFL = _pRW.savType(m_JointTractoraFL);
            m_JointTractoraFR = _pRW.savType(m_JointTractoraFR);
            m_JointTractoraRL = _pRW.savType(m_JointTractoraRL);
            m_JointTractoraRR = _pRW.savType(m_JointTractoraRR);
            m_JointTapaL = _pRW.savType(m_JointTapaL);
            m_JointTapaR = _pRW.savType(m_JointTapaR);
            m_JointRaiz = _pRW.savType(m_JointRaiz);

            miSav(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// Does nothing when writing. When reading, it builds a new filter from the restored joint ids
    /// and replays each modifier whose flag or per-wheel bool is set, bringing the visual state
    /// back in line with the saved values.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroAnfibio = new CFiltroAnfibio();

            UpdateFiltroJointsID();

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroAnfibio.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(),
                    m_GiraSuspensionTransversal.GetRadianes());
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroAnfibio.SetPlataforma(m_fElevaSuspension);
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAL))
            {
                m_pFiltroAnfibio.SetAvanceCadenaL(m_fAvanceCadenaL);
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_AVANCECADENAR))
            {
                m_pFiltroAnfibio.SetAvanceCadenaR(m_fAvanceCadenaR);
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_APERTURATAPA))
            {
                m_pFiltroAnfibio.SetAperturaTapa(m_fAperturaTapa);
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO))
            {
                m_pFiltroAnfibio.SetGiroArbitrario(m_fGiroArbitrarioX, m_fGiroArbitrarioY, m_fGiroArbitrarioZ);
            }

            // Only wheels that had a suspension value set before saving are replayed; the rest
            // keep the filter's defaults.
            for (int i = 0; i < 6; i++)
            {
                if (m_abSuspensionRuedaL[i] == true)
                {
                    m_pFiltroAnfibio.SetSuspensionRuedaL((uint)i, m_afSuspensionRuedaL[i]);
                }

                if (m_abSuspensionRuedaR[i] == true)
                {
                    m_pFiltroAnfibio.SetSuspensionRuedaR((uint)i, m_afSuspensionRuedaR[i]);
                }
            }

            if (m_pFiltroAnfibio != null)
            {
                // Chain materials are reapplied on every load, with no flag needed.
                m_pFiltroAnfibio.SetMaterialCadenaL(m_uMatCadenaIz);
                m_pFiltroAnfibio.SetMaterialCadenaR(m_uMatCadenaDer);
            }


        }
        return Base.RET_OK;
    }
}
