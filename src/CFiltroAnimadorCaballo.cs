/*
 * Holds a CFiltroCaballo rotational filter tied to one root joint, and stores a front and a rear
 * tilt value together with a flag bit. Init resets the fields, creates the filter and gives it the
 * joint id. Serialise saves or loads the joint id, the flags and both tilts. On load, miSav
 * creates a fresh filter and passes it the restored joint id.
 */
using UnityEngine;

public class CFiltroAnimadorCaballo : CFiltroAnimador
{
    private int m_JointRaiz;

    private CFiltroCaballo m_pFiltroCaballo;

    private float m_fInclinacionDequalenex;

    private float m_fInclinacionTrasera;

    /// <summary>
    /// Only bit 1 is used, meaning the front and rear tilts were set.
    /// </summary>
    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    public CFiltroAnimadorCaballo()
    {
    }

    public override int Init(CInfoAnim pInfoAnim)
    {
        int result = 0;
        End();
        // Besides the values, this also clears every flag bit, so a new Init starts with none set.
        BorraVars();
        if (base.Init(pInfoAnim) == 0)
        {
            m_pFiltroCaballo = new CFiltroCaballo();
            GetJointsID(pInfoAnim);
            // Needs the filter created above and the id that GetJointsID has just stored.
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
        // The joint is looked up by the literal name shown. An override can bind the filter to
        // another joint.
        m_JointRaiz = pInfoAnim.GetJointID("666", true);
    }

    public void UpdateFiltroJointsID()
    {
        m_pFiltroCaballo.SetJointRaiz((uint)m_JointRaiz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroCaballo;
    }

    public virtual void SetInclinacionMultiple(float fAnguloDelantero, float fAnguloTrasero)
    {
        // The flag and both angles are kept in fields, which Serialise writes and reads back.
        m_FlagsModificadoresFiltro.Set(1u);
        m_fInclinacionDequalenex = fAnguloDelantero;
        m_fInclinacionTrasera = fAnguloTrasero;
    }

    private void BorraVars()
    {
        m_JointRaiz = -1;
        m_FlagsModificadoresFiltro.ClearAll();
        m_pFiltroCaballo = null;
        m_fInclinacionDequalenex = 0f;
        m_fInclinacionTrasera = 0f;
    }

    private void LiberaVars()
    {
        m_pFiltroCaballo = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Reading begins from cleared fields and flags, so nothing from before the load remains.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);
        if (IsOk())
        {
            // The same calls handle writing and reading, so this sequence is the saved layout.
            m_JointRaiz = _pRW.savType(m_JointRaiz);
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_fInclinacionDequalenex = _pRW.savType(m_fInclinacionDequalenex);
            m_fInclinacionTrasera = _pRW.savType(m_fInclinacionTrasera);
            miSav(_pRW);
        }
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // The filter is not part of the saved data. A new one is made and given the loaded
            // joint id.
            m_pFiltroCaballo = new CFiltroCaballo();
            UpdateFiltroJointsID();
        }
        return 0;
    }

    private enum TFlagsModificadoresFiltro
    {
        FMF_INCLINACION_MULTIPLE = 1,
    }
}
