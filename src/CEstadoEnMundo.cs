/*
 * Holds a creature's world-state bit flags, set and cleared by mask, with queries for the present
 * and sentenced bits, and saves the raw value.
 */
using UnityEngine;

public class CEstadoEnMundo
{
    public enum FlagsEnMundo : int
    {
        FL_MUNDO_CLEAR = 0x000,
        FL_MUNDO_ESTA = 0x001,
        FL_MUNDO_SENTENCIADO = 0x04
    }

    private uint m_usFlagsMundo;

    public CEstadoEnMundo()
    {
        m_usFlagsMundo = 0;
    }
    public void ActivaFlagsMundo(ushort usFlags)
    {
        // The mask is a ushort widened to uint, so bits above the lowest 16 cannot be set or
        // cleared through these methods.
        m_usFlagsMundo |= usFlags;
    }
    public void DesactivaFlagsMundo(ushort usFlags)
    {
        m_usFlagsMundo &= ~((uint)usFlags);
    }
    public bool EstaEnMundo()
    {
        return ((m_usFlagsMundo & ((uint)FlagsEnMundo.FL_MUNDO_ESTA)) != 0);
    }
    public bool SeraDestruido()
    {
        return ((m_usFlagsMundo & ((uint)FlagsEnMundo.FL_MUNDO_SENTENCIADO)) != 0);
    }

    public int Serialise(ISavRW _pRW)
    {
        m_usFlagsMundo = _pRW.savType(m_usFlagsMundo);
        return 0;
    }
}
