
/// <summary>
/// Holds one unsigned state value with a getter and setter, a reset to zero, and save or load
/// through ISavRW.
/// </summary>
public class TRampaInfo
{
    public uint m_uEstado;

    public uint GetEstado() { return m_uEstado; }
    public void SetEstado(uint uEstado) { m_uEstado = uEstado; }

    public void BorraVars()
    {
        m_uEstado = 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        m_uEstado = _pRW.savType(m_uEstado);
        return 0;
    }
}
