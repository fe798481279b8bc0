/*
 * Drives a tank's rig animation filter. Init turns named joints of the model into indices and
 * hands them to a CFiltroPanzer3. The overridden setters forward suspension, track, turret, gun,
 * hatch and rotation values to that filter. Each setter also keeps its value and marks a bit in
 * m_FlagsModificadoresFiltro (per-wheel heights use bool arrays instead). Serialise saves those
 * values, and on load miSav builds a fresh filter, re-sends the joint indices and replays only the
 * values that had been set. Init or a load must come before the setters, since all but the track
 * material ones use the filter without a null check.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Globalization;

using Random = UnityEngine.Random;
using Unity.Mathematics;
using Unity.Collections;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;


public class CFiltroAnimadorPanzer3 : CFiltroAnimador
{
    /// <summary>
    /// Values are powers of two so several can be held together in one CFlags. A bit records that
    /// the matching setter has been called, and miSav checks the bits to decide which stored values
    /// to replay into a rebuilt filter.
    /// </summary>
    enum TFlagsModificadoresFiltro
    {
        FMF_GIRASUSPENSION = 1,
        FMF_ELEVASUSPENSION = 2,
        FMF_AVANCECADENAL = 4,
        FMF_AVANCECADENAR = 8,
        FMF_INCLINACIONCANON = 16,
        FMF_GIROTORRETA = 32,
        FMF_RETROCESOTUBO = 64,
        FMF_APERTURATAPA = 128,
        FMF_GIROARBITRARIO = 256,
    };

    // info de joint de objecte 3ds
    const int NUMRUEDASTANQUE = 6;

    /// <summary>
    /// Joint indices from CInfoAnim.GetJointID. BorraVars resets every one of them to -1 before
    /// lookup, and Serialise saves and restores them as they are.
    /// </summary>
    protected int m_JointCarroceria;
    protected int m_JointTorreta;
    protected int m_JointCanon;
    /// <summary>
    /// Six entries per side, indexed 0 to 5; the matching model joints are numbered 01 to 06.
    /// </summary>
    protected int[] m_JointRuedaR = new int[NUMRUEDASTANQUE];
    protected int[] m_JointRuedaL = new int[NUMRUEDASTANQUE];
    protected int m_JointTractoraFL;
    protected int m_JointTractoraFR;
    protected int m_JointTractoraRL;
    protected int m_JointTractoraRR;

    protected int m_JointTubo;
    protected int m_JointTapaL;
    protected int m_JointTapaR;
    protected int m_JointRaiz;

    // filtre (derivat de CFiltroInfoRotacional)
    CFiltroPanzer3 m_pFiltroPanzer3;

    // stateis especific de cada filtre
    CFlags m_FlagsModificadoresFiltro = new CFlags();

    /// <summary>
    /// Last values passed to each setter, kept so they can be saved and replayed by miSav; they are
    /// never read back from the filter.
    /// </summary>
    TAngulo m_GiraSuspensionLongitudinal;
    TAngulo m_GiraSuspensionTransversal;
    float m_fElevaSuspension;
    float m_fAvanceCadenaL;
    float m_fAvanceCadenaR;
    float m_fInclinacionCanon;
    float m_fGiroTorreta;
    float m_fRetrocesoTubo;
    float m_fAperturaTapa;
    /// <summary>
    /// Per-wheel heights. The bool arrays take the place of a flag bit and mark which wheels were
    /// set, so a wheel never set is not replayed after a reload.
    /// </summary>
    float[] m_afSuspensionRuedaL = new float[NUMRUEDASTANQUE];
    float[] m_afSuspensionRuedaR = new float[NUMRUEDASTANQUE];
    bool[] m_abSuspensionRuedaL = new bool[NUMRUEDASTANQUE];
    bool[] m_abSuspensionRuedaR = new bool[NUMRUEDASTANQUE];
    float m_fGiroArbitrarioX;
    float m_fGiroArbitrarioY;
    float m_fGiroArbitrarioZ;

    /// <summary>
    /// Track material IDs are stored even when no filter exists yet. Serialise does not write them
    /// and BorraVars does not clear them, so they keep their in-memory values across Init and
    /// loading.
    /// </summary>
    uint m_uMatCadenaIz;
    uint m_uMatCadenaDer;


    /******************************
     * 
     * iniciacio i fi
     *
     ******************************/
    public CFiltroAnimadorPanzer3()
    {
        // nada
    }
    /// <summary>
    /// Returns 0 when the base reports OK afterwards, 1 otherwise. End and BorraVars run first, so
    /// a repeated Init drops the previous filter and forgets joint indices and stored values. The
    /// new filter is created only once base.Init returns 0, and it must exist before
    /// UpdateFiltroJointsID, which uses it unchecked.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int nErrEntry = 0;

        End();
        BorraVars();

        if (base.Init(pInfoAnim) == 0)
        {
            m_pFiltroPanzer3 = new CFiltroPanzer3();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (nErrEntry != 0) { LiberaVars(); base.End(); }
        }

        return IsOk() ? 0 : 1;
    }
    /// <summary>
    /// Acts only while IsOk() is true; it then drops the filter reference and lets the base end.
    /// </summary>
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
        System.String sNombreJoint = new System.String('\0', 512);

        // generic global
        m_JointCarroceria = pInfoAnim.GetJointID("carroceria", true);
        m_JointTorreta = pInfoAnim.GetJointID("torreta", true);
        m_JointCanon = pInfoAnim.GetJointID("cannon_base", true);

        // rodes
        for (int nRueda = 0; nRueda < NUMRUEDASTANQUE; nRueda++)
        {
            // Builds the wheel joint name with a two-digit index starting at 1: nRueda 0 gives
            // "rueda_drh01" and nRueda 5 gives "rueda_drh06". The invariant culture keeps the
            // digits independent of locale.
            sNombreJoint = string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_drh", (nRueda + 1));
            m_JointRuedaR[nRueda] = pInfoAnim.GetJointID(sNombreJoint, true);
            sNombreJoint = string.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", "rueda_izq", (nRueda + 1));
            m_JointRuedaL[nRueda] = pInfoAnim.GetJointID(sNombreJoint, true);
        }
        // tractores
        m_JointTractoraFL = pInfoAnim.GetJointID("tractora_izq01", true);
        m_JointTractoraFR = pInfoAnim.GetJointID("tractora_drh01", true);
        m_JointTractoraRL = pInfoAnim.GetJointID("tractora_izq02", true);
        m_JointTractoraRR = pInfoAnim.GetJointID("tractora_drh02", true);
        // props
        m_JointTubo = pInfoAnim.GetJointID("cannon_tubo", true);
        m_JointTapaL = pInfoAnim.GetJointID("trampilla_izd", true);
        m_JointTapaR = pInfoAnim.GetJointID("trampilla_drh", true);
        // root
        m_JointRaiz = pInfoAnim.GetJointID("Dummy01", true);
    }

    /// <summary>
    /// Casts every index to uint, so in an unchecked context an unresolved -1 reaches the filter as
    /// 4294967295. The filter must already exist; Init and miSav both create it just before calling
    /// this.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        // generic global
        m_pFiltroPanzer3.SetJointCarroceria((uint)m_JointCarroceria);
        m_pFiltroPanzer3.SetJointTorreta((uint)m_JointTorreta);
        m_pFiltroPanzer3.SetJointCanon((uint)m_JointCanon);

        // rodes
        for (int nRueda = 0; nRueda < NUMRUEDASTANQUE; nRueda++)
        {
            m_pFiltroPanzer3.SetJointRuedaR((uint)nRueda, (uint)m_JointRuedaR[nRueda]);
            m_pFiltroPanzer3.SetJointRuedaL((uint)nRueda, (uint)m_JointRuedaL[nRueda]);
        }
        // tractores
        m_pFiltroPanzer3.SetJointTractoraFL((uint)m_JointTractoraFL);
        m_pFiltroPanzer3.SetJointTractoraFR((uint)m_JointTractoraFR);
        m_pFiltroPanzer3.SetJointTractoraRL((uint)m_JointTractoraRL);
        m_pFiltroPanzer3.SetJointTractoraRR((uint)m_JointTractoraRR);
        // props
        m_pFiltroPanzer3.SetJointTubo((uint)m_JointTubo);
        m_pFiltroPanzer3.SetJointTapa((uint)m_JointTapaL, (uint)m_JointTapaR);
        // root
        m_pFiltroPanzer3.SetJointRaiz((uint)m_JointRaiz);
    }

    /// <summary>
    /// Null until Init succeeds or a load rebuilds the filter, and null again after End or
    /// BorraVars.
    /// </summary>
    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroPanzer3;
    }

    // param setters de CFiltroAnimador
    public override void SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
        // The filter receives radians. The TAngulo values themselves are copied for saving, and
        // miSav converts them again on load.
        m_pFiltroPanzer3.SetSuspension(angLongitudinal.GetRadianes(), angTransversal.GetRadianes());
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION);
        m_GiraSuspensionLongitudinal.CopyFrom(angLongitudinal);
        m_GiraSuspensionTransversal.CopyFrom(angTransversal);
    }
    public override void SetElevaSuspension(float fValorElevacion)
    {
        m_pFiltroPanzer3.SetPlataforma(fValorElevacion);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION);
        m_fElevaSuspension = fValorElevacion;
    }
    public override void SetAvanceCadenaL(float fAvance)
    {
        m_pFiltroPanzer3.SetAvanceCadenaL(fAvance);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_AVANCECADENAL);
        m_fAvanceCadenaL = fAvance;
    }
    public override void SetAvanceCadenaR(float fAvance)
    {
        m_pFiltroPanzer3.SetAvanceCadenaR(fAvance);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_AVANCECADENAR);
        m_fAvanceCadenaR = fAvance;
    }
    public override void SetInclinacionCanon(float fAngle)
    {
        m_pFiltroPanzer3.SetInclinacionCanon(fAngle);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON);
        m_fInclinacionCanon = fAngle;
    }
    public override void SetGiroTorreta(float fAngle)
    {
        m_pFiltroPanzer3.SetGiroTorreta(fAngle);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_GIROTORRETA);
        m_fGiroTorreta = fAngle;
    }
    public override void SetRetrocesoTubo(float fAngle)
    {
        m_pFiltroPanzer3.SetRetrocesoTubo(fAngle);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO);
        m_fRetrocesoTubo = fAngle;
    }
    public override void SetAperturaTapa(float fAngle)
    {
        m_pFiltroPanzer3.SetAperturaTapa(fAngle);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_APERTURATAPA);
        m_fAperturaTapa = fAngle;
    }
    /// <summary>
    /// No flag bit here; the bool entry marks this wheel for replay. nRueda must be below
    /// NUMRUEDASTANQUE, or the array store throws IndexOutOfRangeException after the filter call
    /// has already been made.
    /// </summary>
    public override void SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
        m_pFiltroPanzer3.SetSuspensionRuedaL(nRueda, fAltura);
        m_afSuspensionRuedaL[nRueda] = fAltura;
        m_abSuspensionRuedaL[nRueda] = true;
    }
    public override void SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
        m_pFiltroPanzer3.SetSuspensionRuedaR(nRueda, fAltura);
        m_afSuspensionRuedaR[nRueda] = fAltura;
        m_abSuspensionRuedaR[nRueda] = true;
    }
    public override void SetGiroArbitrario(float fX, float fY, float fZ)
    {
        m_pFiltroPanzer3.SetGiroArbitrario(fX, fY, fZ);
        m_FlagsModificadoresFiltro.Set((int)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO);
        m_fGiroArbitrarioX = fX;
        m_fGiroArbitrarioY = fY;
        m_fGiroArbitrarioZ = fZ;
    }
    /// <summary>
    /// Unlike the other setters, this one checks for a filter, so it may run before Init. The
    /// stored ID is sent to a filter again only by miSav on load.
    /// </summary>
    public override void SetMatCadenaL(uint uMatCadenaIz)
    {
        m_uMatCadenaIz = uMatCadenaIz;
        if (m_pFiltroPanzer3 != null)
        {
            m_pFiltroPanzer3.SetMaterialCadenaL(m_uMatCadenaIz);
        }
    }
    public override void SetMatCadenaR(uint uMatCadenaDer)
    {
        m_uMatCadenaDer = uMatCadenaDer;
        if (m_pFiltroPanzer3 != null)
        {
            m_pFiltroPanzer3.SetMaterialCadenaR(m_uMatCadenaDer);
        }
    }


    /// <summary>
    /// Resets stored values to zero, wheel marks to false, joint indices to -1 and the filter to
    /// null. Flag bits and track material IDs are left as they are.
    /// </summary>
    private void BorraVars()
    {
        m_GiraSuspensionLongitudinal.SetZero();
        m_GiraSuspensionTransversal.SetZero();
        m_fElevaSuspension = 0;
        m_fAvanceCadenaL = 0;
        m_fAvanceCadenaR = 0;
        m_fInclinacionCanon = 0;
        m_fGiroTorreta = 0;
        m_fRetrocesoTubo = 0;
        m_fAperturaTapa = 0;
        for (int nRueda = 0; nRueda < NUMRUEDASTANQUE; nRueda++)
        {
            m_afSuspensionRuedaL[nRueda] = 0;
            m_afSuspensionRuedaR[nRueda] = 0;
            m_abSuspensionRuedaL[nRueda] = false;
            m_abSuspensionRuedaR[nRueda] = false;
        }
        m_fGiroArbitrarioX = 0;
        m_fGiroArbitrarioY = 0;
        m_fGiroArbitrarioZ = 0;
        m_JointCarroceria = -1;
        m_JointTorreta = -1;
        m_JointCanon = -1;
        for (int nRueda = 0; nRueda < NUMRUEDASTANQUE; nRueda++)
        {
            m_JointRuedaR[nRueda] = -1;
            m_JointRuedaL[nRueda] = -1;
        }
        m_JointTractoraFL = -1;
        m_JointTractoraFR = -1;
        m_JointTractoraRL = -1;
        m_JointTractoraRR = -1;
        m_JointTubo = -1;
        m_JointTapaL = -1;
        m_JointTapaR = -1;
        m_JointRaiz = -1;
        m_pFiltroPanzer3 = null;
    }

    /// <summary>
    /// Drops only the filter reference; stored values and joint indices remain.
    /// </summary>
    private void LiberaVars()
    {
        m_pFiltroPanzer3 = null;
    }
    /// <summary>
    /// One call sequence drives both reading and writing through _pRW, so the fields must keep this
    /// order, and any addition changes the stored layout. On reading, BorraVars clears state first.
    /// Nothing after the base step runs unless the base is OK, and the result is 0 in every case.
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
            // Flags come first, so on reading they are already in place when miSav decides what to
            // replay.
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_GiraSuspensionLongitudinal = _pRW.savType(m_GiraSuspensionLongitudinal);
            m_GiraSuspensionTransversal = _pRW.savType(m_GiraSuspensionTransversal);
            m_fElevaSuspension = _pRW.savType(m_fElevaSuspension);
            m_fAvanceCadenaL = _pRW.savType(m_fAvanceCadenaL);
            m_fAvanceCadenaR = _pRW.savType(m_fAvanceCadenaR);
            m_fInclinacionCanon = _pRW.savType(m_fInclinacionCanon);
            m_fGiroTorreta = _pRW.savType(m_fGiroTorreta);
            m_fRetrocesoTubo = _pRW.savType(m_fRetrocesoTubo);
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
            m_JointTubo = _pRW.savType(m_JointTubo);
            m_JointTapaL = _pRW.savType(m_JointTapaL);
            m_JointTapaR = _pRW.savType(m_JointTapaR);
            m_JointRaiz = _pRW.savType(m_JointRaiz);

            // Runs after every field is in, because the rebuilt filter needs both the joint
            // indices and the stored values.
            miSav(_pRW);
        }

        return 0;
    }
    /// <summary>
    /// Works only when reading: it replaces any filter with a new CFiltroPanzer3, sends it the
    /// joint indices, then replays each stored value whose flag bit is set, each wheel height whose
    /// bool is set, and both track material IDs. When writing it does nothing. Returns 0.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroPanzer3 = new CFiltroPanzer3();
            UpdateFiltroJointsID();

            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_GIRASUSPENSION))
            {
                m_pFiltroPanzer3.SetSuspension(m_GiraSuspensionLongitudinal.GetRadianes(), m_GiraSuspensionTransversal.GetRadianes());
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_ELEVASUSPENSION))
            {
                m_pFiltroPanzer3.SetPlataforma(m_fElevaSuspension);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_AVANCECADENAL))
            {
                m_pFiltroPanzer3.SetAvanceCadenaL(m_fAvanceCadenaL);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_AVANCECADENAR))
            {
                m_pFiltroPanzer3.SetAvanceCadenaR(m_fAvanceCadenaR);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_INCLINACIONCANON))
            {
                m_pFiltroPanzer3.SetInclinacionCanon(m_fInclinacionCanon);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_GIROTORRETA))
            {
                m_pFiltroPanzer3.SetGiroTorreta(m_fGiroTorreta);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_RETROCESOTUBO))
            {
                m_pFiltroPanzer3.SetRetrocesoTubo(m_fRetrocesoTubo);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_APERTURATAPA))
            {
                m_pFiltroPanzer3.SetAperturaTapa(m_fAperturaTapa);
            }
            if (m_FlagsModificadoresFiltro.IsSet((int)TFlagsModificadoresFiltro.FMF_GIROARBITRARIO))
            {
                m_pFiltroPanzer3.SetGiroArbitrario(m_fGiroArbitrarioX, m_fGiroArbitrarioY, m_fGiroArbitrarioZ);
            }
            // For example, after a save where only SetGiroTorreta and SetSuspensionRuedaL(2, h)
            // had been called, the load sends the filter just the turret angle and the height h
            // for wheel 2.
            for (int nRueda = 0; nRueda < NUMRUEDASTANQUE; nRueda++)
            {
                if (m_abSuspensionRuedaL[nRueda]){
                    m_pFiltroPanzer3.SetSuspensionRuedaL((uint)nRueda, m_afSuspensionRuedaL[nRueda]);
                }
                if (m_abSuspensionRuedaR[nRueda]){
                    m_pFiltroPanzer3.SetSuspensionRuedaR((uint)nRueda, m_afSuspensionRuedaR[nRueda]);
                }
            }
            if (m_pFiltroPanzer3 != null)
            {
                m_pFiltroPanzer3.SetMaterialCadenaL(m_uMatCadenaIz);
                m_pFiltroPanzer3.SetMaterialCadenaR(m_uMatCadenaDer);
            }
        }

        return 0;
    }
}
