/*
 * Wraps a CFiltroElefante rotational filter bound to a single root joint. Init looks up that
 * joint, creates the filter and passes it the ID. SetInclinacionMultiple records two angles and
 * sets a flag bit. Serialise saves the joint ID, flags and both angles, and on reading miSav
 * creates a new filter and gives it the loaded joint ID.
 */
using System;

public class CFiltroAnimadorElefante : CFiltroAnimador
{
    private enum TFlagsModificadoresFiltro
    {
	    FMF_INCLINACION_MULTIPLE	= 0x1
    };


    private int m_JointRaiz;

    private CFiltroElefante m_pFiltroElefante = null;

    private float m_fInclinacionDequalenex;
    private float m_fInclinacionTrasera;

    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    /// <summary>
    /// Ends earlier state and resets fields before base.Init. The filter is created only on a 0
    /// result. The method returns 0 when IsOk() holds afterwards, 1 otherwise.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iLimpiaVars = 0;
        End();
        BorraVars();
	    if (base.Init(pInfoAnim) == 0)
	    {
            m_pFiltroElefante = new CFiltroElefante();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (iLimpiaVars != 0)
		    {
                LiberaVars();
                base.End();
            }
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
        // Looks up the root joint by a fixed name; the method is virtual so a subclass can supply
        // another.
        m_JointRaiz = pInfoAnim.GetJointID("666", true);
    }

    public void UpdateFiltroJointsID()
    {
        // unchecked lets a stored -1 pass as 0xFFFFFFFF without throwing in a checked context.
        m_pFiltroElefante.SetJointRaiz(unchecked((uint)m_JointRaiz));
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroElefante;
    }

    public virtual void SetInclinacionMultiple(float fAnguloDelantero, float fAnguloTrasero)
    {
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_INCLINACION_MULTIPLE));
        m_fInclinacionDequalenex = fAnguloDelantero;
        m_fInclinacionTrasera = fAnguloTrasero;
    }

    /// <summary>
    /// This reset also clears all flag bits, so a load starts with no modifiers recorded before the
    /// saved flags are read.
    /// </summary>
    private void BorraVars()
    {
        m_JointRaiz = -1;
        m_FlagsModificadoresFiltro.ClearAll();
        m_pFiltroElefante = null;
        m_fInclinacionDequalenex = 0.0f;
        m_fInclinacionTrasera = 0.0f;
    }

    private void LiberaVars()
    {
        m_pFiltroElefante = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            // The joint ID is saved before the flags here, so this layout must keep exactly this
            // order on both read and write.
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
        if(_pRW.IsReading())
        {
            m_pFiltroElefante = new CFiltroElefante();
            UpdateFiltroJointsID();
        }

        return 0;
    }

}
