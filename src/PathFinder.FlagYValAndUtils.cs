/// <summary>
/// Stores up to 32 tri-state flags in three bitmasks: activated bits, defined bits, and value bits
/// that count only where the defined bit is set. Each flag therefore reads as true, false or
/// undefined. To walk the activated flags, call BegEnumFlags, then GetCurrFlag or GetCurrFlagVal
/// with NextFlag until IsAtEnd, then EndEnumFlags. PathFinderUtils adds search flags to such an
/// object based on a CBicho's motor and state.
/// </summary>
public class CFlagYVal
{
	private uint m_uFlags;

	private uint m_uValFlags;

	private uint m_uDefFlags;

	/// <summary>
	/// Rises by one per SetFlagYVal call and falls by one per ClearFlag, whatever bits are passed.
	/// IsAtEnd stops enumeration against this count.
	/// </summary>
	private uint m_uNumFlags;

	private uint m_uCurrIndiceInterno;

	private uint m_uCurrIndiceExterno;

	private uint m_uCurrFlag;

	private bool m_bEnum;
	public CFlagYVal()
	{
		Reset();
	}

	public void Reset()
	{
		m_uFlags = (m_uValFlags = (m_uDefFlags = (m_uNumFlags = 0u)));
		m_uCurrIndiceInterno = 0u;
		m_uCurrIndiceExterno = 0u;
		m_uCurrFlag = 0u;
		m_bEnum = false;
	}

	/// <summary>
	/// Setting 0x4 to VAL_TRUE and 0x10 to VAL_FALSE leaves activated 0x14, defined 0x14 and value
	/// 0x4. VAL_UNDEFINED clears the defined bit but keeps any old value bit, which GetFlagVal then
	/// ignores.
	/// </summary>
	public void SetFlagYVal(uint uF, TValFlag val)
	{
		switch (val)
		{
		case TValFlag.VAL_UNDEFINED:
			m_uFlags |= uF;
			m_uDefFlags &= ~uF;
			m_uNumFlags++;
			break;
		case TValFlag.VAL_TRUE:
			m_uFlags |= uF;
			m_uValFlags |= uF;
			m_uDefFlags |= uF;
			m_uNumFlags++;
			break;
		case TValFlag.VAL_FALSE:
			m_uFlags |= uF;
			m_uValFlags &= ~uF;
			m_uDefFlags |= uF;
			m_uNumFlags++;
			break;
		}
	}

	public void ClearFlag(uint uF)
	{
		m_uFlags &= ~uF;
		m_uNumFlags--;
	}

	/// <summary>
	/// With several bits in uF, any defined bit makes the result defined, and any value bit among
	/// them makes it VAL_TRUE.
	/// </summary>
	public TValFlag GetFlagVal(uint uF)
	{
		TValFlag result = TValFlag.VAL_UNDEFINED;
		if ((m_uDefFlags & uF) == 0)
		{
			result = TValFlag.VAL_UNDEFINED;
		}
		else
		{
			result = (((m_uValFlags & uF) != 0) ? TValFlag.VAL_TRUE : TValFlag.VAL_FALSE);
		}
		return result;
	}

	public bool IsActivated(uint uF)
	{
		return (m_uFlags & uF) != 0;
	}

	public bool IsEqualTo(CFlagYVal Otro)
	{
		return m_uFlags == Otro.m_uFlags && m_uValFlags == Otro.m_uValFlags && m_uDefFlags == Otro.m_uDefFlags;
	}

	public int Serialise(ISavRW _pRW)
	{
		return 0;
	}

	/// <summary>
	/// Stops counting at a second set bit, so 0 and 0x4 pass while 0x6 fails.
	/// </summary>
	private bool CheckOnlyOneFlag(uint uFlag)
	{
		uint uCount = 0u;
		uint uMask = 1u;
		int nBits = 32;
		for (int i = 0; i < nBits && uCount < 2; i++)
		{
			if ((uFlag & uMask) != 0)
			{
				uCount++;
			}
			uMask <<= 1;
		}
		return uCount == 0 || uCount == 1;
	}

	public void CopyFrom(CFlagYVal aSrc)
	{
		m_uFlags = aSrc.m_uFlags;
		m_uValFlags = aSrc.m_uValFlags;
		m_uDefFlags = aSrc.m_uDefFlags;
		m_uNumFlags = aSrc.m_uNumFlags;
		m_uCurrIndiceInterno = aSrc.m_uCurrIndiceInterno;
		m_uCurrIndiceExterno = aSrc.m_uCurrIndiceExterno;
		m_uCurrFlag = aSrc.m_uCurrFlag;
		m_bEnum = aSrc.m_bEnum;
	}

	public void BegEnumFlags()
	{
		m_bEnum = true;
		m_uCurrIndiceExterno = 0u;
		if (m_uNumFlags != 0)
		{
			m_uCurrIndiceInterno = 0u;
			FindNextBitActivated(m_uFlags, m_uCurrIndiceInterno, ref m_uCurrFlag, ref m_uCurrIndiceInterno);
		}
	}

	public uint GetCurrFlag()
	{
		return m_uCurrFlag;
	}

	public TValFlag GetCurrFlagVal()
	{
		TValFlag result;
		if ((m_uDefFlags & m_uCurrFlag) == 0)
		{
			result = TValFlag.VAL_UNDEFINED;
		}
		else
		{
			result = (((m_uValFlags & m_uCurrFlag) != 0) ? TValFlag.VAL_TRUE : TValFlag.VAL_FALSE);
		}
		return result;
	}

	/// <summary>
	/// The scan restarts just past the current bit; with activated bits 0x14 the walk moves from
	/// bit 2 to bit 4.
	/// </summary>
	public void NextFlag()
	{
		m_uCurrIndiceExterno++;
		m_uCurrIndiceInterno++;
		FindNextBitActivated(m_uFlags, m_uCurrIndiceInterno, ref m_uCurrFlag, ref m_uCurrIndiceInterno);
	}

	public bool IsAtEnd => m_uCurrIndiceExterno >= m_uNumFlags;

	public void EndEnumFlags()
	{
		m_bEnum = false;
	}

	/// <summary>
	/// If no activated bit is found before bit 32, both outputs keep their previous values.
	/// </summary>
	private static void FindNextBitActivated(uint uFlags, uint uInitFlagIndex, ref uint pDestFlag, ref uint pDestIndex)
	{
		uint uMask = 1u << (int)uInitFlagIndex;
		uint uIndex = uInitFlagIndex;
		while (uIndex < 32)
		{
			if ((uFlags & uMask) != 0)
			{
				pDestFlag = uMask;
				pDestIndex = uIndex;
				break;
			}
			uIndex++;
			uMask <<= 1;
		}
	}
}
public static class PathFinderUtils
{
	/// <summary>
	/// Does nothing unless pBicho, its motor and the target are all non-null, and it adds to flags
	/// the target already holds. Bits 2048 and 4096 become undefined when their conditions hold and
	/// false otherwise. Bit 32 is added only when uFlagsBusqueda has 0x100.
	/// </summary>
	public static void PFUTIL_CalcFlagsExtraBusqueda(CBicho pBicho, CFlagYVal pDestFlagsSectores, uint uFlagsBusqueda = 0u)
	{
		if (pBicho != null && pDestFlagsSectores != null && pBicho.GetMotor() != null)
		{
			if (pBicho.GetMotor().AtraviesaAlambradas() && (pBicho.EsBichoQueNoSeAgacha() || pBicho.EstaAgachado()))
			{
				pDestFlagsSectores.SetFlagYVal(2048u, TValFlag.VAL_UNDEFINED);
			}
			else
			{
				pDestFlagsSectores.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (pBicho.GetFlags().IsSet(1024u))
			{
				pDestFlagsSectores.SetFlagYVal(4096u, TValFlag.VAL_UNDEFINED);
			}
			else
			{
				pDestFlagsSectores.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
			if ((uFlagsBusqueda & 0x100) != 0)
			{
				pDestFlagsSectores.SetFlagYVal(32u, TValFlag.VAL_UNDEFINED);
			}
		}
	}
}
