// File: CFlags.cs
// Clase que permite modificar un uint de bits a conveniencia.
using System.Runtime.CompilerServices; // includes MethodImplOptions

/// <summary>
/// Holds up to 32 on/off flags in one uint; methods taking uint expect a bit mask, the FlagNum
/// variants take a bit index.
/// </summary>
public class CFlags
{
	public uint m_uFlags;			// Cada bit corresponde con un flag.

	// Constructores.
	public CFlags() { m_uFlags = 0; }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public CFlags(uint uVal) { m_uFlags = uVal; }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void CopyFrom(CFlags aSrc) {
		m_uFlags = aSrc.m_uFlags;
	}

	// Metodos inline.
	//*************
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void Set(uint uFlag) { m_uFlags |= uFlag; }
	/// <summary>
	/// Bit index, so 0 sets mask 1 and 5 sets mask 32; C# masks an int shift count to its low 5
	/// bits, so 32 wraps back to bit 0.
	/// </summary>
	public void SetFlagNum(int nFlag) { Set(((uint)1) << nFlag); }

	public void Actualizar(uint uFlag, bool bValor) {
		// A mask with several bits sets or clears all of them together.
		if (bValor) { Set(uFlag); } else { Clear(uFlag); }
	}

	public void ActualizarFlagNum(int nFlag, bool bValor) {
		// Converts the index to a mask first, so 3 with false clears mask 8.
		Actualizar((((uint)1) << nFlag), bValor);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void Establecer(uint uFlags) { // Igual que asignar a m_uFlags.
		m_uFlags = uFlags;
	}

	//*************
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void Clear(uint uFlag) { m_uFlags &= ~uFlag; }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void ClearFlagNum(int nFlag) { Clear(((uint)1) << nFlag); }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void ClearAll() { m_uFlags = 0; }

	//*************
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void Switch(uint uFlag) { m_uFlags ^= uFlag; }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public void SwitchFlagNum(uint nFlag) { Switch(((uint)1) << (int)nFlag); }


	//*************
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public bool IsSet(uint uFlag) { return ((m_uFlags & uFlag) != 0); }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public bool AreAllSet(uint uFlags) { return ((m_uFlags & uFlags) == uFlags); }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public bool IsAnySet(uint uFlags) { return ((m_uFlags & uFlags) != 0); }
	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public bool AreOtherSet(uint uFlags) { return ((m_uFlags & ~uFlags) != 0); }

	public bool IsSetFlagNum(int nFlag) { return IsSet(((uint)1) << nFlag); }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]		// inlined methids
	public uint GetVal() { return m_uFlags; }
	//*************

	//*************
	public int Serialise(ISavRW _pRW)
	{
		// Same call for save and load: the returned value replaces the field, so on load it
		// becomes the stored value.
		m_uFlags = _pRW.savType(m_uFlags);
		return 0;
	}

}
