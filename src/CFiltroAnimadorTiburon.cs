/// <summary>
/// Drives a shark model's skeletal animation through a CFiltroTiburon filter, with the same life
/// cycle as the tank animator. Init looks up the root and the Cabeza, Dorsal, Antecola and Cola
/// bones and passes them to a new filter. The three Set methods send a single inclination, a
/// four-bone torsion or a four-bone inclination to the filter and record the values under one flag
/// bit each. Serialise saves those values and the joint indices, and on load miSav builds a new
/// filter and replays only the flagged modifiers.
/// </summary>
public class CFiltroAnimadorTiburon : CFiltroAnimador
{
    /// <summary>
    /// One bit per modifier kind. The single inclination and the four-bone inclination are separate
    /// bits, and both call SetInclinacion overloads; if both were set, miSav replays both, the
    /// four-bone one last.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
        FMF_INCLINA_ANIMAL = 1 << 0,
        FMF_TORSIONA_ANIMAL = 1 << 1,
        FMF_INCLINACION_MULTIPLE = 1 << 2,
    };

    /// <summary>
    /// Null outside an initialised or loaded state; the Set methods use it without a check, so they
    /// need a successful Init or load first.
    /// </summary>
    private CFiltroTiburon m_pFiltroTiburon;
    float m_fInclinacion;
    float m_fTorsionCabeza, m_fTorsionDorsal, m_fTorsionAntecola, m_fTorsionCola;
    float m_fInclinacionCabeza, m_fInclinacionDorsal, m_fInclinacionAntecola, m_fInclinacionCola;

    int m_JointRaiz;
    int m_JointCabeza;
    int m_JointDorsal;
    int m_JointAntecola;
    int m_JointCola;

    CFlags m_FlagsModificadoresFiltro = new CFlags();


    /// <summary>
    /// Release any previous filter, clear the angles and joints, then, on base success, create the
    /// filter, look up the joints and pass them to it; the result comes from IsOk().
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iRet = Base.RET_OK;

        End();

        BorraVars();
        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            m_pFiltroTiburon = new CFiltroTiburon();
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

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Bone names are fixed strings that include spaces; the method is virtual, so a derived
    /// animator can look up other names.
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_JointRaiz = pInfoAnim.GetJointID("Bone tibu", true);

        m_JointCabeza = pInfoAnim.GetJointID("Bone Cabeza tibu", true);
        m_JointDorsal = pInfoAnim.GetJointID("Bone Dorsal tibu", true);
        m_JointAntecola = pInfoAnim.GetJointID("Bone Antecola tibu", true);
        m_JointCola = pInfoAnim.GetJointID("Bone Cola tibu", true);
    }

    /// <summary>
    /// Requires m_pFiltroTiburon to exist; a joint left at -1 by BorraVars reaches the filter as
    /// 4294967295 through the unchecked uint cast.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroTiburon.SetJointRaiz((uint)m_JointRaiz);
        m_pFiltroTiburon.SetJointCabeza((uint)m_JointCabeza);
        m_pFiltroTiburon.SetJointDorsal((uint)m_JointDorsal);
        m_pFiltroTiburon.SetJointAntecola((uint)m_JointAntecola);
        m_pFiltroTiburon.SetJointCola((uint)m_JointCola);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroTiburon;
    }
    /// <summary>
    /// Stores the angle and its bit so miSav can replay it after a load.
    /// </summary>
    public override void SetInclinacionAnimal(float fAngle)
    {
        m_pFiltroTiburon.SetInclinacion(fAngle);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL);
        m_fInclinacion = fAngle;
    }
    public override void SetTorsionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola)
    {
        m_pFiltroTiburon.SetTorsion(fCabeza, fDorsal, fAntecola, fCola);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL);

        m_fTorsionCabeza = fCabeza;
        m_fTorsionDorsal = fDorsal;
        m_fTorsionAntecola = fAntecola;
        m_fTorsionCola = fCola;
    }
    public override void SetInclinacionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola)
    {
        m_pFiltroTiburon.SetInclinacion(fCabeza, fDorsal, fAntecola, fCola);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_INCLINACION_MULTIPLE);

        m_fInclinacionCabeza = fCabeza;
        m_fInclinacionDorsal = fDorsal;
        m_fInclinacionAntecola = fAntecola;
        m_fInclinacionCola = fCola;
    }

    #region Métodos privados
    /// <summary>
    /// Drops the filter, zeroes every angle and sets the joints to -1, but leaves
    /// m_FlagsModificadoresFiltro untouched.
    /// </summary>
    private void BorraVars()
    {
        m_pFiltroTiburon = null;
        m_fInclinacion = 0.0f;
        m_fTorsionCabeza = 0.0f;
        m_fTorsionDorsal = 0.0f;
        m_fTorsionAntecola = 0.0f;
        m_fTorsionCola = 0.0f;
        m_fInclinacionCabeza = 0.0f;
        m_fInclinacionDorsal = 0.0f;
        m_fInclinacionAntecola = 0.0f;
        m_fInclinacionCola = 0.0f;

        m_JointRaiz = -1;
        m_JointCabeza = -1;
        m_JointDorsal = -1;
        m_JointAntecola = -1;
        m_JointCola = -1;
    }

    private void LiberaVars()
    {
        m_pFiltroTiburon = null;
    }
    #endregion

    #region Métodos heredados de ISerialise
    /// <summary>
    /// The field order here is the save format, shared by reading and writing; miSav runs last so
    /// it sees the loaded joints and angles.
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
            m_fInclinacion = _pRW.savType(m_fInclinacion);
            m_fTorsionCabeza = _pRW.savType(m_fTorsionCabeza);
            m_fTorsionDorsal = _pRW.savType(m_fTorsionDorsal);
            m_fTorsionAntecola = _pRW.savType(m_fTorsionAntecola);
            m_fTorsionCola = _pRW.savType(m_fTorsionCola);
            m_fInclinacionCabeza = _pRW.savType(m_fInclinacionCabeza);
            m_fInclinacionDorsal = _pRW.savType(m_fInclinacionDorsal);
            m_fInclinacionAntecola = _pRW.savType(m_fInclinacionAntecola);
            m_fInclinacionCola = _pRW.savType(m_fInclinacionCola);
            m_JointRaiz = _pRW.savType(m_JointRaiz);
            m_JointCabeza = _pRW.savType(m_JointCabeza);
            m_JointDorsal = _pRW.savType(m_JointDorsal);
            m_JointAntecola = _pRW.savType(m_JointAntecola);
            m_JointCola = _pRW.savType(m_JointCola);

            miSav(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// Only when reading: creates a new filter, wires the joints, then replays the flagged
    /// modifiers in bit order; when writing, it does nothing.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pFiltroTiburon = new CFiltroTiburon();
            if (m_pFiltroTiburon is not null)
            {
                UpdateFiltroJointsID();
                if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINA_ANIMAL))
                    m_pFiltroTiburon.SetInclinacion(m_fInclinacion);
                if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_TORSIONA_ANIMAL))
                    m_pFiltroTiburon.SetTorsion(m_fTorsionCabeza, m_fTorsionDorsal, m_fTorsionAntecola, m_fTorsionCola);
                if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_INCLINACION_MULTIPLE))
                    m_pFiltroTiburon.SetInclinacion(m_fInclinacionCabeza, m_fInclinacionDorsal, m_fInclinacionAntecola, m_fInclinacionCola);
            }
        }

        return Base.RET_OK;
    }
    #endregion
}
