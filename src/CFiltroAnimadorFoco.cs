/*
 * Wraps a CFiltroFoco rotational filter bound to one joint and keeps the inclination it is given,
 * so that value can be restored after loading. Init looks up the joint, creates the filter and
 * passes it the ID. SetInclinacionFoco forwards the angle, stores it and sets a flag. Serialise
 * saves the flag, the angle and the joint ID, and on reading miSav rebuilds the filter and
 * reapplies the angle only if the flag is set.
 */
using System;

public class CFiltroAnimadorFoco : CFiltroAnimador
{
    private enum TFlagsModificadoresFiltro
    {
	    FMF_INCLINAFOCO	            = 0x1
    };

    private CFiltroFoco m_pFiltroFoco = null;
    private float m_fInclinacion;
    private int m_JointFoco;
    private CFlags m_FlagsModificadoresFiltro = new CFlags();

    /// <summary>
    /// Ends earlier state and resets fields first. The filter exists only if base.Init returned 0.
    /// The method returns 0 when IsOk() holds afterwards, else 1.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int iLimpiaVars = 0;
        End();
        BorraVars();
	    if (base.Init(pInfoAnim) == 0)
	    {
            m_pFiltroFoco = new CFiltroFoco();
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
        m_JointFoco = pInfoAnim.GetJointID("FOCO", true);
    }

    public void UpdateFiltroJointsID()
    {
        // unchecked passes a stored -1 as 0xFFFFFFFF rather than throwing in a checked context.
        m_pFiltroFoco.SetJointFoco(unchecked((uint)m_JointFoco));
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroFoco;
    }

    /// <summary>
    /// Uses the filter without a null check, so Init or a load must have created it first.
    /// </summary>
    public override void SetInclinacionFoco(float fAngle)
    {
        m_pFiltroFoco.SetInclinacionFoco(fAngle);
        m_FlagsModificadoresFiltro.Set(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_INCLINAFOCO));
        m_fInclinacion = fAngle;
    }

    private void BorraVars()
    {
        m_pFiltroFoco = null;
        m_fInclinacion = 0.0f;
        m_JointFoco = -1;
    }

    private void LiberaVars()
    {
        m_pFiltroFoco = null;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        // Fields are read or written only if IsOk() holds after the base part. Their order is the
        // saved layout.
        base.Serialise(_pRW);

        if(IsOk())
        {
            m_FlagsModificadoresFiltro.Serialise(_pRW);
            m_fInclinacion  = _pRW.savType(m_fInclinacion);
            m_JointFoco = _pRW.savType(m_JointFoco);

            miSav(_pRW);
        }

        return 0;
    }

    /// <summary>
    /// Acts only when reading. It rebuilds the filter with the loaded joint ID and sends the stored
    /// angle only when FMF_INCLINAFOCO was saved as set. It returns 0.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            m_pFiltroFoco = new CFiltroFoco();
            UpdateFiltroJointsID();
            if(m_FlagsModificadoresFiltro.IsSet(Convert.ToUInt32(TFlagsModificadoresFiltro.FMF_INCLINAFOCO)))
            {
                m_pFiltroFoco.SetInclinacionFoco(m_fInclinacion);
            }
        }

        return 0;
    }
    
}
