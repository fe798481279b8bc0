/// <summary>
/// Viewer render options written to and read from the save game.
/// </summary>
public class CRenderOptionsVisor
{

    // metodos para manejo de opciones
    public bool Test(uint flags)
    {
        // True only when every bit in flags is set; Test(0) is always true.
        return ((m_Flags & flags) == flags);
    }
    public void AddFlags(uint flags) { m_Flags |= flags; }
    public void SetFlags(uint flags) { m_Flags = flags; }
    public void SubFlags(uint flags) { m_Flags &= ~flags; }

    /// <summary>
    /// Marks the options changed only when the value differs, so setting the same filter twice does
    /// not trigger an update.
    /// </summary>
    public void SetFiltro(uint uFiltro)
    {
        if (m_uFiltro != uFiltro)
            m_bUpdate = true;
        m_uFiltro = uFiltro;
    }
    public void SetPersp(bool bPersp)
    {
        if (m_bPersp != bPersp)
            m_bUpdate = true;
        m_bPersp = bPersp;
    }
    /// <summary>
    /// Unlike the other setters this one always marks a change, even for an equal position.
    /// </summary>
    public void SetPosPersp(TVector3 PosPersp)
    {
        m_bUpdate = true;
        m_PosPersp = PosPersp;
    }

    public uint GetFiltro() { return m_uFiltro; }
    public bool GetPersp() { return m_bPersp; }
    public TVector3 GetPosPersp() { return m_PosPersp; }
    public bool HasChanged() { return m_bUpdate; }

    /// <summary>
    /// Reads and writes in one fixed order; reordering or adding fields breaks compatibility with
    /// existing saves.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_uFiltro = _pRW.savType(m_uFiltro);
        m_bPersp = _pRW.savType(m_bPersp);
        m_PosPersp = _pRW.savType(m_PosPersp);
        // The changed flag is saved too, so a restored game keeps its pending-update state.
        m_bUpdate = _pRW.savType(m_bUpdate);
        m_Flags = _pRW.savType(m_Flags);
        return 0; // no error
    }

    public CRenderOptionsVisor() // se inicializan las opciones por defecto del visor
    {
        m_Flags = 0;
        // Starts out as changed so the first frame applies the defaults.
        m_bUpdate = true;
        m_uFiltro = 0;
        m_bPersp = false;
        m_PosPersp = TVector3.Zero;
    }


    public const int R_OPT_NOORDENAR = (1 << 0);  // no se orden los p'ian
    public const int R_OPT_NODIBUJARFONDO = (1 << 1);   // no se dibuja el fondo
    public const int R_OPT_NODIBUJARDINAMICOS = (1 << 2);   // no se dibuja ningn bitmap dynamic3d
    public const int R_OPT_NOUSARMASCARAS = (1 << 3);   // no se usan las mascaras de los bmobjects

    public const int R_OPT_SCALAFONDOO3D = (1 << 4);   // no est implementado todavia
    public const int R_OPT_FILTROFONDO3D = (1 << 5);   // no est implementata todavia
    public const int R_OPT_SCALABITMAP3D = (1 << 6);   // no tiene sentido en realtime

    uint m_uFiltro;
    bool m_bPersp;
    TVector3 m_PosPersp;

    bool m_bUpdate;
    uint m_Flags;
}
