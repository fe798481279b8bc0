/*
 * Keeps 64 boolean flags in two 32-bit words, addressing flag n at word n >> 5 and bit n & 31.
 * Single-flag methods set, clear, toggle or test one flag, and the CBitArray overloads combine
 * whole sets by union, difference, copy or intersection test. Serialise passes both words through
 * the reader/writer.
 */
using System.Runtime.CompilerServices;
// 64 bits

public class CBitArray : ISavRWSerialise
{
    public void Set(int fl)
    {
        SetFlagNum(fl);
    }

    public void Clear(int fl)
    {
        ClearFlagNum(fl);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetFlagNum(int fl)
    {
        // Flag 37 maps to word 1, bit 5; only 0 to 63 fit, since other numbers give a word index
        // outside the two-element array.
        m_apFlags[fl >> 5] |= (uint)(1 << (fl & 31));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void ClearFlagNum(int fl)
    {
        m_apFlags[fl >> 5] &= ~((uint)(1 << (fl & 31)));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SwitchFlagNum(int fl)
    {
        m_apFlags[fl >> 5] ^= (uint)(1 << (fl & 31));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void ClearAll()
    {
        m_apFlags[0] = m_apFlags[1] = 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsSet(int fl)
    {
        return (((int)m_apFlags[fl >> 5] & (1 << (fl & 31))) != 0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsAnySet()
    {
        return ((m_apFlags[0] | m_apFlags[1]) != 0);
    }

    public void Set(CBitArray _BitArray)
    {
        m_apFlags[0] |= _BitArray.m_apFlags[0];
        m_apFlags[1] |= _BitArray.m_apFlags[1];
    }

    public void Clear(CBitArray _BitArray)
    {
        m_apFlags[0] &= ~_BitArray.m_apFlags[0];
        m_apFlags[1] &= ~_BitArray.m_apFlags[1];
    }

    public void Establecer(CBitArray _BitArray)
    {
        m_apFlags[0] = _BitArray.m_apFlags[0];
        m_apFlags[1] = _BitArray.m_apFlags[1];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsAnySet(CBitArray _BitArray)
    {
        return ((m_apFlags[0] & _BitArray.m_apFlags[0]) != 0 || (m_apFlags[1] & _BitArray.m_apFlags[1]) != 0);
    }

    public int Serialise(ISavRW _pRW)
    {
        // The words go through savType first then second, and the returned values replace them.
        m_apFlags[0] = _pRW.savType(m_apFlags[0]);
        m_apFlags[1] = _pRW.savType(m_apFlags[1]);
        return 0;
    }

    public uint[] m_apFlags = new uint[2];
};
