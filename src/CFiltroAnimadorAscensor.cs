/// <summary>
/// Animation filter for a model with one main joint and left and right door joints. Init resolves
/// these three joints by name and hands their ids to a newly created CFiltroAscensor. The only
/// supported modifier is the door opening offset, which is forwarded to that filter and recorded
/// with a flag bit. On load, miSav rebuilds the filter from the saved joint ids and reapplies the
/// offset only if the flag was set.
/// </summary>
public class CFiltroAnimadorAscensor : CFiltroAnimador
{
    /// <summary>
    /// Single bit, set once a door opening offset has been applied; miSav checks it before
    /// replaying the offset.
    /// </summary>
    private enum TFlagsModificadoresFiltro
    {
        FMF_ABRE_PUERTAS = 1 << 0,
    }

    /// <summary>
    /// Joint ids are -1 until GetJointsID resolves them, and are saved and restored by Serialise.
    /// </summary>
    protected int m_jointAscensor;
    protected int m_jointPuertaIz;
    protected int m_jointPuertaDer;

    /// <summary>
    /// Exists only between a successful Init (or a load) and End; SetAperturaPuertasAscensor
    /// dereferences it unchecked.
    /// </summary>
    private CFiltroAscensor m_pFiltroAscensor;

    CFlags m_FlagsModificadoresFiltro = new CFlags();

    float m_fOffsetPuertas;

    public CFiltroAnimadorAscensor()
    {

    }

    /// <summary>
    /// Same sequence as the other filters: reset, base Init, create the filter, resolve joints,
    /// push ids. It returns RET_FAIL only when the base Init did not mark the object as
    /// initialised.
    /// </summary>
    public override int Init(CInfoAnim pInfoAnim)
    {
        int lRes = Base.RET_OK;

        End();

        BorraVars();

        if (base.Init(pInfoAnim) == Base.RET_OK)
        {
            m_pFiltroAscensor = new CFiltroAscensor();
            GetJointsID(pInfoAnim);
            UpdateFiltroJointsID();

            if (lRes != Base.RET_OK)
            {
                LiberaVars();
                base.End();
            }
        }

        if (!IsOk())
        {
            return Base.RET_FAIL;
        }

        return Base.RET_OK;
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
    /// Virtual so a subclass can resolve different joint names.
    /// </summary>
    public virtual void GetJointsID(CInfoAnim pInfoAnim)
    {
        m_jointAscensor = pInfoAnim.GetJointID("ASCENSOR", true);

        m_jointPuertaIz = pInfoAnim.GetJointID("PUERTA_IZ", true);

        m_jointPuertaDer = pInfoAnim.GetJointID("PUERTA_DER", true);
    }

    /// <summary>
    /// Requires the filter to exist. An unresolved id of -1 reaches the filter as uint.MaxValue
    /// through the cast.
    /// </summary>
    public void UpdateFiltroJointsID()
    {
        m_pFiltroAscensor.SetJointAscensor((uint)m_jointAscensor);
        m_pFiltroAscensor.SetJointPuertaDer((uint)m_jointPuertaDer);
        m_pFiltroAscensor.SetJointPuertaIz((uint)m_jointPuertaIz);
    }

    public override CFiltroInfoRotacional GetFiltro()
    {
        return m_pFiltroAscensor;
    }

    /// <summary>
    /// The offset is recorded and flagged so that a later load can restore the same door opening.
    /// </summary>
    public override void SetAperturaPuertasAscensor(float fOffsetApertura)
    {
        m_fOffsetPuertas = fOffsetApertura;
        m_pFiltroAscensor.SetAperturaPuertas(fOffsetApertura);
        m_FlagsModificadoresFiltro.Set((uint)TFlagsModificadoresFiltro.FMF_ABRE_PUERTAS);

    }

    /////////////////////////////////////////////////////////////////

    private void BorraVars()
    {
        m_pFiltroAscensor = null;
        m_FlagsModificadoresFiltro.ClearAll();

        m_fOffsetPuertas = 0.0f;

        m_jointAscensor = -1;
        m_jointPuertaIz = -1;
        m_jointPuertaDer = -1;
    }

    private void LiberaVars()
    {
        m_pFiltroAscensor = null;
    }

    /// <summary>
    /// Base state first, then flags, offset and joint ids in a fixed order that reading and writing
    /// must share; miSav rebuilds the filter afterwards.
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
            m_fOffsetPuertas = _pRW.savType(m_fOffsetPuertas);
            m_jointAscensor = _pRW.savType(m_jointAscensor);
            m_jointPuertaIz = _pRW.savType(m_jointPuertaIz);
            m_jointPuertaDer = _pRW.savType(m_jointPuertaDer);

            miSav(_pRW);
        }

        return Base.RET_OK;
    }

    /// <summary>
    /// On reading only, creates a new filter, pushes the restored joint ids into it and reapplies
    /// the door offset if its flag was saved; writing does nothing here.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            m_pFiltroAscensor = new CFiltroAscensor();

            UpdateFiltroJointsID();

            if (m_FlagsModificadoresFiltro.IsSet((uint)TFlagsModificadoresFiltro.FMF_ABRE_PUERTAS))
            {
                m_pFiltroAscensor.SetAperturaPuertas(m_fOffsetPuertas);
            }

        }
        return Base.RET_OK;
    }

}
