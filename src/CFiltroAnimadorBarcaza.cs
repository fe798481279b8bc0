/*
 * Drives a CFiltroBarcaza rotational filter bound to the joint named "Root" and keeps copies of
 * the suspension rotation and elevation it is given. Init clears the fields, creates the filter,
 * resolves the joint and passes its id to the filter, in that order. Each setter updates the
 * filter, stores its argument and sets a flag bit. Serialise reads or writes the joint id, the
 * flags and the stored values. On read, miSav recreates the filter and reapplies only the flagged
 * settings.
 */
using UnityEngine;

public class CFiltroAnimadorBarcaza : CFiltroAnimador
{
    /// <summary>
    /// A value of -1 comes from BorraVars, before Init or a load assigns a real id.
    /// </summary>
    protected int m_JointRaiz;

    private CFiltroBarcaza m_pFiltroBarcaza;

    private TAngulo m_GiraSuspensionLongitudinal;

    private TAngulo m_GiraSuspensionTransversal;

    private float m_fElevaSuspension;

    /// <summary>
    /// Bit 1 stands for a suspension rotation and bit 2 for an elevation. Both bits stay set once a
    /// setter has run.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    public CFiltroAnimadorBarcaza()
    {
    }

    public override int Init(CInfoAnim pInfoAnim)
    {
        int result = 0;
        // Clears any earlier filter so that Init can be called more than once.
        End();
        BorraVars();
        if (base.Init(pInfoAnim) == 0)
        {
            m_pFiltroBarcaza = new CFiltroBarcaza();
            GetJointsID(pInfoAnim);
            // Reads the id that GetJointsID just stored, so the two calls must keep this order.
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
        // Virtual, so a subclass can bind the filter to a different joint name.
        m_JointRaiz = pInfoAnim.GetJointID("Root", true);
    }

    public void UpdateFiltroJointsID()
    {
        m_pFiltroBarcaza.SetJointRaiz((uint)m_JointRaiz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroBarcaza;
    }

    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroBarcaza.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        // Setting the flag lets a later load call SetSuspension again with the stored angles.
        m_FlagsModificadoresFiltro.Set(1u);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroBarcaza.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set(2u);
        m_fElevaSuspension = fValorElevacion;
    }

    private void BorraVars()
    {
        m_JointRaiz = -1;
        m_pFiltroBarcaza = null;
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0f;
    }

    private void LiberaVars()
    {
        m_pFiltroBarcaza = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // When loading, fields are reset before the base class reads its part.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);
        if (IsOk())
        {
            // The joint id is the first field of this class's data. The read and write paths share
            // these calls, so their order defines the layout.
            m_JointRaiz = _pRW.savType(m_JointRaiz);
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            miSav(_pRW);
        }
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // The filter is rebuilt rather than loaded. Settings are then replayed only if their
            // bit was saved.
            m_pFiltroBarcaza = new CFiltroBarcaza();
            UpdateFiltroJointsID();
            if (m_FlagsModificadoresFiltro.IsSet(1u))
                m_pFiltroBarcaza.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            if (m_FlagsModificadoresFiltro.IsSet(2u))
                m_pFiltroBarcaza.SetPlataforma(m_fElevaSuspension);
        }
        return 0;
    }

    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1,
        FMF_ELEVASUSPENSION,
    }
}
