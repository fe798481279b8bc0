/*
 * Drives a patrol vehicle's animation filter. Init resolves four named joints and hands them to a
 * CFiltroPatrullera, and three setters forward suspension tilt, platform height and turret
 * rotation to it. Each setter keeps its value and sets a bit in m_FlagsModificadoresFiltro.
 * Serialise saves those values, and on load miSav builds a new filter, re-sends the joints and
 * replays only the values that were set. The setters use the filter without a null check, so Init
 * or a load must come first.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;
using Unity.Mathematics;
using Unity.Collections;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;


public class CFiltroAnimadorPatrullera : CFiltroAnimador
{
    /// <summary>
    /// Powers of two so the three bits can share one CFlags; miSav replays only the values whose
    /// bit is set.
    /// </summary>
    enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1,
        FMF_ELEVASUSPENSION = 2,
        FMF_GIROTORRETA = 4,
    };

    // info de joint de objecte 3ds
    protected int m_JointFogonazo1;
    protected int m_JointFogonazo2;
    protected int m_JointTorreta;
    protected int m_JointRaiz;

    // filtre (derivat de CFiltroInfoRotacional)
    CFiltroPatrullera m_pFiltroPatrullera;

    // stateis especific de cada filtre
    CFlags m_FlagsModificadoresFiltro = new CFlags();

    /// <summary>
    /// Copies of the last setter arguments, kept only for saving and replay.
    /// </summary>
    TAngulo m_GiraSuspensionLongitudinal;
    TAngulo m_GiraSuspensionTransversal;
    float m_fElevaSuspension;
    float m_fGiroTorreta;

    /******************************
     * 
     * iniciacio i fi
     *
     ******************************/
    public CFiltroAnimadorPatrullera()
    {
        // nada
    }
    /// <summary>
    /// End and BorraVars run first, so a repeated Init starts from a new filter and -1 joint
    /// indices. Returns 0 if the base is OK afterwards, else 1.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int nErrEntry = 0;

        End();
        BorraVars();

        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            m_pFiltroPatrullera = new CFiltroPatrullera();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (nErrEntry != 0) { LiberaVars(); base.End(); }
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
        m_JointFogonazo1 = pInfoAnim.GetJointID("Fogonazo1", true);
        m_JointFogonazo2 = pInfoAnim.GetJointID("Fogonazo2", true);
        m_JointTorreta = pInfoAnim.GetJointID("Torreta", true);
        m_JointRaiz = pInfoAnim.GetJointID("Casco", true);
    }

    /// <summary>
    /// Needs the filter to exist already. In an unchecked context, an index of -1 becomes
    /// 4294967295 after the uint cast.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroPatrullera.SetJointFogonazo1((uint)m_JointFogonazo1);
        m_pFiltroPatrullera.SetJointFogonazo2((uint)m_JointFogonazo2);
        m_pFiltroPatrullera.SetJointTorreta((uint)m_JointTorreta);
        m_pFiltroPatrullera.SetJointRaiz((uint)m_JointRaiz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroPatrullera;
    }

    // param setters de CFiltroAnimador
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        m_pFiltroPatrullera.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }
    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroPatrullera.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
    }
    public override void SetGiroTorreta(float fAngle)
    {
        m_pFiltroPatrullera.SetGiroTorreta(fAngle);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_GIROTORRETA);
        m_fGiroTorreta = fAngle;
    }


    /// <summary>
    /// Clears values, joint indices and the filter; flag bits are not touched here.
    /// </summary>
    private void BorraVars()
    {
        m_JointFogonazo1 = -1;
        m_JointFogonazo2 = -1;
        m_JointTorreta = -1;
        m_JointRaiz = -1;
        m_pFiltroPatrullera = null;
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0;
        m_fGiroTorreta = 0;
    }

    private void LiberaVars()
    {
        m_pFiltroPatrullera = null;
    }
    /// <summary>
    /// Fields are read and written by the same sequence, so their order defines the saved layout.
    /// On reading, BorraVars clears state first, and the result is 0 in every case.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int nErr = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Flags come first so miSav can test them once all values are loaded.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fGiroTorreta = _pRW.savType(m_fGiroTorreta);
            m_JointFogonazo1 = _pRW.savType(m_JointFogonazo1);
            m_JointFogonazo2 = _pRW.savType(m_JointFogonazo2);
            m_JointTorreta = _pRW.savType(m_JointTorreta);
            m_JointRaiz = _pRW.savType(m_JointRaiz);

            miSav(_pRW);
        }

        return nErr;
    }
    /// <summary>
    /// Works only when reading: it builds a new filter, sends the joint indices and replays each
    /// flagged value. For example, a save made after only SetGiroTorreta reloads with just the
    /// turret angle sent.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroPatrullera = new CFiltroPatrullera();
            UpdateFiltroJointsID();

            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroPatrullera.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroPatrullera.SetPlataforma(m_fElevaSuspension);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_GIROTORRETA))
            {
                m_pFiltroPatrullera.SetGiroTorreta(m_fGiroTorreta);
            }
        }

        return 0;
    }

}
