/// <summary>
/// Stores NUMUINTS*32 numbered flags across a uint array (64 flags while NUMUINTS is 2). Each flag
/// number picks a word with nFlag &gt;&gt; 5 and a bit with nFlag &amp; 31, and set, clear, switch
/// and test all use that mapping. Serialise passes each word through the reader/writer in index
/// order.
/// </summary>
public class CFlagsEx
{
	public const int NUMUINTS = 2;
	private uint[] m_uFlags = new uint[NUMUINTS];

	// Constructor.
	public CFlagsEx() {
		ClearAll();
	}

	//**************
	public void SetFlagNum(uint nFlag)
	{
		// Example: flag 37 gives word 1 and bit 5 (mask 0x20). Numbers of 64 or more index past
		// the array and throw.
		uint n = nFlag >> 5;
		nFlag = nFlag & 31;
		uint bit = (((uint)1) << (int)nFlag);
		m_uFlags[n] |= bit;
	}
	public void ActualizarFlagNum(uint nFlag, bool bValor)
	{
		if (bValor) {
			SetFlagNum(nFlag);
		} else {
			ClearFlagNum(nFlag);
		}
	}
	public void ClearFlagNum(uint nFlag)
	{
		uint n = nFlag >> 5;
		nFlag = nFlag & 31;
		uint bit = (((uint)1) << (int)nFlag);
		m_uFlags[n] &= ~bit;
	}
	//**************
	public void ClearAll()
	{
		for (int i = 0; i < NUMUINTS; i++) {
			m_uFlags[i] = 0;
		}
	}
	//**************
	public void SwitchFlagNum(uint nFlag)
	{
		if (IsSetFlagNum(nFlag)) {
			ClearFlagNum(nFlag);
		} else {
			SetFlagNum(nFlag);
		}
	}
	//**************
	public bool IsSetFlagNum(uint nFlag)
	{
		uint n = nFlag >> 5;
		nFlag = nFlag & 31;
		uint bit = (((uint)1) << (int)nFlag);
		return ((m_uFlags[n] & bit) != 0);
	}
	//**************
	public int Serialise(ISavRW _pRW)
	{
		for (int i = 0; i < NUMUINTS; i++) {
			m_uFlags[i] = _pRW.savType(m_uFlags[i]);
		}
		return 0;
	}
}
