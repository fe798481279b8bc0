/*
 * Stores one sequence's upper-case name, frame count, loop and ping-pong flags, and the indices of
 * its linked next and previous sequences. Links start unset and change only through the setters.
 */
using System;

public class CSecuenciaAnimacion
{
    private string m_name = "";
    uint m_frames;
    TVector3 m_advance = new TVector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Link value meaning no linked sequence; HayPrevSecuencia and HayNextSecuencia test against
    /// it.
    /// </summary>
    const uint NO_HAY_SECUENCIA_ENLAZADA = 0xFFFFFFFF;
    uint m_nextSeq = NO_HAY_SECUENCIA_ENLAZADA;
    uint m_prevSeq = NO_HAY_SECUENCIA_ENLAZADA;
    bool m_loop;
    bool m_pingPong;

    public const uint SECUENCIA_LOOP = 0x00000001;
    public const uint SECUENCIA_PINGPONG = 0x00000002;

    public void Init(string pszName, uint uEnlazaCon, uint uEnlazadaPor, uint nFotogramas, uint Flags, TVector3 vAvance)
    {
        m_name = pszName.ToUpperInvariant();
        m_frames = nFotogramas;
        m_advance = vAvance;

        // Flag bit 1 sets loop and bit 2 sets ping-pong, so Flags 3 sets both and 0 sets neither.
        m_loop = ((Flags & SECUENCIA_LOOP) != 0);
        m_pingPong = ((Flags & SECUENCIA_PINGPONG) != 0);
    }

    public bool IsLoop()
    {
        return m_loop;
    }

    public bool IsPingPong()
    {
        return m_pingPong;
    }

    public uint GetPrevSecuencia()
    {
        return m_prevSeq;
    }

    public uint GetNextSecuencia()
    {
        return m_nextSeq;
    }

    public bool HayPrevSecuencia()
    {
        return (m_prevSeq != NO_HAY_SECUENCIA_ENLAZADA);
    }

    public bool HayNextSecuencia()
    {
        return (m_nextSeq != NO_HAY_SECUENCIA_ENLAZADA);
    }

    public string GetName()
    {
        return m_name;
    }

    public uint GetFotogramas()
    {
        return m_frames;
    }

    public TVector3 GetVectorAvance()
    {
        return TVector3.Zero;
    }

    public void SetNextSecuencia(uint uSecPosterior)
    {
        m_nextSeq = uSecPosterior;
    }

    public void SetPrevSecuencia(uint uSecAnterior)
    {
        m_prevSeq = uSecAnterior;
    }

    public void SetLoop(bool bLoop)
    {
        m_loop = bLoop;
    }
}
