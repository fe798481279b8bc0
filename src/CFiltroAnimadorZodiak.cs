/*
 * Wraps a CFiltroZodiak rotational filter for an animator, bound to the skeleton root joint. It
 * also keeps the suspension tilt and lift pushed into that filter, so a loaded save can rebuild
 * the same filter. Init resets state, runs the base init, then creates the filter and resolves the
 * joint ID. The setters forward values to the filter and record a flag plus the value. Serialise
 * stores those values, and miSav recreates the filter and replays only the flagged settings.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CFiltroAnimadorZodiak : CFiltroAnimador
{
	private enum TFlagsModificadoresFiltro
	{
		FMF_GIRASUSPENSION = 1,
		FMF_ELEVASUSPENSION = 2
	}

    protected int m_JointRaiz;	// Joint de la raiz del esqueleto eg. RAIZ
    private CFiltroZodiak m_pFiltroZodiak;

    /// <summary>
    /// Bit 1 marks a stored tilt and bit 2 a stored lift; miSav reapplies each only when its bit is
    /// set.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();
    private TAngulo m_GiraSuspensionLongitudinal;
    private TAngulo m_GiraSuspensionTransversal;
    private float m_fElevaSuspension;

    public CFiltroAnimadorZodiak()
    {
    }

    unsafe public override int Init(CInfoAnim pInfoAnim)
    {
        int iResultado = Base.RET_OK;

        // End then BorraVars let Init run again on a live instance: the old filter and joint are
        // dropped before new ones are made.
        End();
        BorraVars();

        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            m_pFiltroZodiak = new CFiltroZodiak();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (iResultado != Base.RET_OK)
            {
                LiberaVars();
                base.End();
            }
        }
        // The result follows IsOk, which the base Init decides, so a failed base init returns
        // RET_FAIL with the filter left null.
        return (IsOk() ? Base.RET_OK : Base.RET_FAIL);
    }

    unsafe public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Virtual, so a derived animator can resolve more joints; UpdateFiltroJointsID must run after
    /// it for the filter to receive the ID.
    /// </summary>
    unsafe public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_JointRaiz = pInfoAnim.GetJointID("RAIZ", true);
    }

    unsafe public void UpdateFiltroJointsID()
    {
        m_pFiltroZodiak.SetJointRaiz((uint)m_JointRaiz);
    }

    unsafe public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroZodiak;
    }

    unsafe public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        // The filter takes radians, while the TAngulo copies below are kept for saving.
        m_pFiltroZodiak.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());

        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }

    unsafe public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroZodiak.SetPlataforma(fValorElevacion);

        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
    }

    unsafe private void BorraVars()
    {
        m_JointRaiz = -1;
        m_pFiltroZodiak = null;

        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0.0f;
    }

    unsafe private void LiberaVars()
    {
        m_pFiltroZodiak = null;
    }

    unsafe public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // Base state goes first; the fields below are read or written only when the base reports
        // OK, and their order must match on both sides.
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_JointRaiz = _pRW.savType(m_JointRaiz);
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            // Last, so the joint, flags and values are already loaded when the filter is rebuilt.
            miSav(_pRW);
        }

        return Base.RET_OK;
    }

    unsafe private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reading only: a new filter is built and the recorded settings replayed, e.g. with
            // only bit 2 set, just SetPlataforma runs with the saved lift.
            m_pFiltroZodiak = new CFiltroZodiak();
            UpdateFiltroJointsID();

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroZodiak.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(),
                                              m_GiraSuspensionTransversal.GetRadianes());
            }

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroZodiak.SetPlataforma(m_fElevaSuspension);
            }
        }

        return Base.RET_OK;
    }
};
