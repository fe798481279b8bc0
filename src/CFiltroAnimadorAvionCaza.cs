/*
 * Wraps a CFiltroAvionCaza rotational filter for an animation, binds it to one root joint and
 * keeps a copy of each suspension setting it receives so that the setting survives a save and
 * load. Init resets the fields, creates the filter, looks up the joint id and pushes it into the
 * filter. The two setters forward their values to the filter, record them, and set a flag bit.
 * Serialise writes or reads the recorded values, and on read miSav builds a new filter and replays
 * only the settings whose bits are set.
 */
using UnityEngine;
public class CFiltroAnimadorAvionCaza : CFiltroAnimador
{
    /// <summary>
    /// Joint id found by name in Init. BorraVars stores -1 here, which the uint cast in
    /// UpdateFiltroJointsID turns into 4294967295 in an unchecked context.
    /// </summary>
    protected int m_JointRaiz;

    private CFiltroAvionCaza m_pFiltroAvionCaza;

    private TAngulo m_GiraSuspensionLongitudinal;

    private TAngulo m_GiraSuspensionTransversal;

    private float m_fElevaSuspension;

    /// <summary>
    /// Bit 1 records a suspension rotation and bit 2 an elevation, matching
    /// TFlagsModificadoresFiltro. miSav reads these bits to decide what to reapply after a load.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    public CFiltroAnimadorAvionCaza()
    {
    }

    public override int Init(CInfoAnim pInfoAnim)
    {
        int result = 0;
        // End runs first so that a repeated Init drops the previous filter before BorraVars clears
        // the fields.
        End();
        BorraVars();
        if (base.Init(pInfoAnim) == 0)
        {
            m_pFiltroAvionCaza = new CFiltroAvionCaza();
            GetJointsID(pInfoAnim);
            // Must come after both the filter creation and GetJointsID, because it reads
            // m_JointRaiz and calls into the filter.
            UpdateFiltroJointsID();
            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }
        // Returns 0 when the base reports a ready state and 1 otherwise.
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
        m_JointRaiz = pInfoAnim.GetJointID("LANCHA", true);
    }

    public void UpdateFiltroJointsID()
    {
        m_pFiltroAvionCaza.SetJointRaiz((uint)m_JointRaiz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroAvionCaza;
    }

    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroAvionCaza.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        // The filter is changed first; the angles are kept so that miSav can rebuild the same
        // state after a load.
        m_FlagsModificadoresFiltro.Set(1u);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroAvionCaza.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set(2u);
        m_fElevaSuspension = fValorElevacion;
    }

    private void BorraVars()
    {
        m_JointRaiz = -1;
        m_pFiltroAvionCaza = null;
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0f;
    }

    private void LiberaVars()
    {
        m_pFiltroAvionCaza = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Reading starts from cleared fields, so no value from before the load survives.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);
        if (IsOk())
        {
            // The same calls write when saving and return the read value when loading, so this
            // order is the data format. Reordering these calls makes data saved in the current
            // order unreadable.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_JointRaiz = _pRW.savType(m_JointRaiz);
            miSav(_pRW);
        }
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // The filter object itself is not saved. On load a new one is created and given the
            // restored joint id before any setting is replayed.
            m_pFiltroAvionCaza = new CFiltroAvionCaza();
            UpdateFiltroJointsID();
            if (m_FlagsModificadoresFiltro.IsSet(1u))
                m_pFiltroAvionCaza.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            if (m_FlagsModificadoresFiltro.IsSet(2u))
                m_pFiltroAvionCaza.SetPlataforma(m_fElevaSuspension);
        }
        return 0;
    }

    private enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1,
        FMF_ELEVASUSPENSION,
    }
}
