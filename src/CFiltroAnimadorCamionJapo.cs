/*
 * Builds and configures a CFiltroCamionJapo rotational filter for a six-wheeled vehicle, bound to
 * a body joint and six wheel joints. Init clears the state, creates the filter, looks up the
 * joints by name and passes their ids to the filter. Each setter forwards its value to the filter
 * and records it. Most of them also set a flag bit, while per-wheel heights are marked in a bool
 * array. Serialise stores all recorded values. On load, miSav creates a fresh filter, restores the
 * joint ids and replays only the flagged settings and marked wheels.
 */
using UnityEngine;

public class CFiltroAnimadorCamionJapo : CFiltroAnimador
{
    protected int m_jointCarroceria;

    /// <summary>
    /// Slot i holds the id of the joint named "CAMION JAP R" followed by i+1.
    /// </summary>
    protected int[] m_JointRuedas = new int[6];

    private CFiltroCamionJapo m_pFiltroCamionJapo;

    /// <summary>
    /// Bits set here: 1 for a suspension rotation, 2 for lateral wheel turn, 4 for wheel advance, 8
    /// for elevation, 32 for a Z rotation axis.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    private TVector3 m_v3EjeZ;

    private TAngulo m_AnguloGiroEjeZ;

    /// <summary>
    /// Height per wheel, indexed 0 to 5 like m_JointRuedas. Only slots whose entry in
    /// m_abSuspensionRuedas is true are reapplied on load.
    /// </summary>
    private float[] m_afSuspensionRuedas = new float[6];

    private bool[] m_abSuspensionRuedas = new bool[6];

    private TAngulo m_GiraSuspensionLongitudinal;

    private TAngulo m_GiraSuspensionTransversal;

    private TAngulo m_GiraRuedasLateral;

    private TAngulo m_RuedasAvance;

    private float m_fElevaSuspension;

    public CFiltroAnimadorCamionJapo()
    {
    }

    public override int Init(CInfoAnim pInfoAnim)
    {
        int result = 0;
        End();
        // Clears every flag, stored angle and wheel slot before the base class initialises.
        BorraVars();
        if (base.Init(pInfoAnim) == 0)
        {
            m_pFiltroCamionJapo = new CFiltroCamionJapo();
            GetJointsID(pInfoAnim);
            // Reads the body and wheel ids that GetJointsID has just filled, so it has to run
            // after it.
            UpdateFiltroJointsID();
            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }
        return (!IsOk()) ? 1 : 0;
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
        m_jointCarroceria = pInfoAnim.GetJointID("CAMION JAP", true);
        m_JointRuedas[0] = pInfoAnim.GetJointID("CAMION JAP R1", true);
        m_JointRuedas[1] = pInfoAnim.GetJointID("CAMION JAP R2", true);
        m_JointRuedas[2] = pInfoAnim.GetJointID("CAMION JAP R3", true);
        m_JointRuedas[3] = pInfoAnim.GetJointID("CAMION JAP R4", true);
        m_JointRuedas[4] = pInfoAnim.GetJointID("CAMION JAP R5", true);
        m_JointRuedas[5] = pInfoAnim.GetJointID("CAMION JAP R6", true);
    }

    public void UpdateFiltroJointsID()
    {
        m_pFiltroCamionJapo.SetJointCarroceria((uint)m_jointCarroceria);
        // Passes each of the six wheel ids with its index, so the filter's wheel i matches joint
        // slot i.
        for (uint i = 0u; i < 6u; i++)
            m_pFiltroCamionJapo.SetJointRueda(i, (uint)m_JointRuedas[(int)i]);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroCamionJapo;
    }

    public override void SetEjeGiroEnZ(TVector3 pPosRefGiroEnZ)
    {
        m_v3EjeZ = pPosRefGiroEnZ;
        m_pFiltroCamionJapo.SetEjeGiroEnZ(pPosRefGiroEnZ);
        // Bit 32 is what makes miSav restore the axis and its angle after a load.
        m_FlagsModificadoresFiltro.Set(32u);
    }

    public override void SetAnguloEjeGiroEnZ(TAngulo Ang)
    {
        // Sets no flag. The stored angle is replayed only while bit 32 is set, so it only survives
        // a load if SetEjeGiroEnZ was called.
        m_AnguloGiroEjeZ.CopyFrom(Ang);
        m_pFiltroCamionJapo.SetAnguloEjeGiroEnZ(Ang);
    }

    public override void QuitaEjeGiroEnZ()
    {
        m_pFiltroCamionJapo.QuitaEjeGiroEnZ();
        // Clearing bit 32 stops a load from restoring the axis; the stored vector and angle are
        // left as they were.
        m_FlagsModificadoresFiltro.Clear(32u);
    }

    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroCamionJapo.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set(1u);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetGiraRuedasLateral(TAngulo Ang)
    {
        // Bit 2 stands for FMF_GIRARUEDASLATERAL in the enum.
        m_FlagsModificadoresFiltro.Set(2u);
        m_GiraRuedasLateral.CopyFrom(Ang);
        m_pFiltroCamionJapo.SetGiroRuedas(Ang.GetRadianes());
    }

    public override void SetGiraRuedasAvance(TAngulo Ang)
    {
        m_pFiltroCamionJapo.SetAvanceRuedas(Ang.GetRadianes());
        m_FlagsModificadoresFiltro.Set(4u);
        m_RuedasAvance.CopyFrom(Ang);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroCamionJapo.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set(8u);
        m_fElevaSuspension = fValorElevacion;
    }

    /// <summary>
    /// nRueda indexes six-element arrays, so a value of 6 or more throws IndexOutOfRangeException
    /// after the filter call has already run. For example, SetSuspensionRueda(2, 0.3f) stores 0.3
    /// in slot 2 and marks it, so miSav later calls the filter again with (2, 0.3).
    /// </summary>
    public override void SetSuspensionRueda(uint nRueda, float fAltura)
    {
        m_pFiltroCamionJapo.SetSuspensionRueda(nRueda, fAltura);
        m_afSuspensionRuedas[(int)nRueda] = fAltura;
        m_abSuspensionRuedas[(int)nRueda] = true;
    }

    private void BorraVars()
    {
        m_jointCarroceria = 0;
        for (uint i = 0u; i < 6u; i++)
            m_JointRuedas[(int)i] = 1;
        m_pFiltroCamionJapo = null;
        m_FlagsModificadoresFiltro.ClearAll();
        m_v3EjeZ = TVector3.Zero;
        m_AnguloGiroEjeZ = TAngulo.c_ZeroAng;
        m_GiraSuspensionLongitudinal = TAngulo.c_ZeroAng;
        m_GiraSuspensionTransversal = TAngulo.c_ZeroAng;
        m_GiraRuedasLateral = TAngulo.c_ZeroAng;
        m_RuedasAvance = TAngulo.c_ZeroAng;
        // Sets every height to 0 and every mark to false, so no wheel is replayed until it is set
        // again.
        System.Array.Clear(m_afSuspensionRuedas, 0, m_afSuspensionRuedas.Length);
        System.Array.Clear(m_abSuspensionRuedas, 0, m_abSuspensionRuedas.Length);
        m_fElevaSuspension = 0f;
    }

    private void LiberaVars()
    {
        m_pFiltroCamionJapo = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // A load starts from cleared state, so only the values read below apply.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_jointCarroceria = _pRW.savType(m_jointCarroceria);
            // savStandardSerialise returns the array, and on load that returned array replaces the
            // field.
            m_JointRuedas = _pRW.savStandardSerialise(m_JointRuedas);
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_v3EjeZ = _pRW.savType(m_v3EjeZ);
            m_AnguloGiroEjeZ = _pRW.savType(m_AnguloGiroEjeZ);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_GiraRuedasLateral = _pRW.savType(m_GiraRuedasLateral);
            m_RuedasAvance = _pRW.savType(m_RuedasAvance);
            m_afSuspensionRuedas = _pRW.savStandardSerialise(m_afSuspensionRuedas);
            m_abSuspensionRuedas = _pRW.savStandardSerialise(m_abSuspensionRuedas);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            // The field sequence above is the saved layout. miSav runs last so that every value it
            // replays has already been read.
            miSav(_pRW);
        }
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroCamionJapo = new CFiltroCamionJapo();
            UpdateFiltroJointsID();
            if (m_FlagsModificadoresFiltro.IsSet(1u))
                m_pFiltroCamionJapo.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            // The axis is restored before its angle, the same order as the setter calls.
            if (m_FlagsModificadoresFiltro.IsSet(32u))
            {
                m_pFiltroCamionJapo.SetEjeGiroEnZ(m_v3EjeZ);
                m_pFiltroCamionJapo.SetAnguloEjeGiroEnZ(m_AnguloGiroEjeZ);
            }
            if (m_FlagsModificadoresFiltro.IsSet(2u))
                m_pFiltroCamionJapo.SetGiroRuedas(m_GiraRuedasLateral.GetRadianes());
            if (m_FlagsModificadoresFiltro.IsSet(4u))
                m_pFiltroCamionJapo.SetAvanceRuedas(m_RuedasAvance.GetRadianes());
            if (m_FlagsModificadoresFiltro.IsSet(8u))
                m_pFiltroCamionJapo.SetPlataforma(m_fElevaSuspension);
            // Walks all six slots and replays only the marked ones. With only slot 4 marked, a
            // single SetSuspensionRueda(4, height) call is made.
            for (uint i = 0u; i < 6u; i++)
            {
                if (m_abSuspensionRuedas[(int)i])
                    m_pFiltroCamionJapo.SetSuspensionRueda(i, m_afSuspensionRuedas[(int)i]);
            }
        }
        return 0;
    }

    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1,
        FMF_GIRARUEDASLATERAL = 2,
        FMF_RUEDASAVANCE = 4,
        FMF_ELEVASUSPENSION = 8,
        FMF_ELEVADELTARUEDAS = 0x10,
        FMF_SETEJEGIROZ = 0x20,
    }
}
