/// <summary>
/// Short name wrapper that can be saved and restored through ISavRW.
/// </summary>
public class CToken : ISavRWSerialise
{
	/// <summary>
	/// Lengths are not enforced here; SetString stores any string as given.
	/// </summary>
	public const int MAXLEN = 31;
	public const int MAXTAM = 32;   // 31 + NULL

	private string m_szToken;

	public CToken()
	{
	}

	public CToken(string pszTokenParam)
	{
		m_szToken = pszTokenParam;
	}

	public string GetString()
	{
		return m_szToken;
	}

	/// <summary>
	/// Puts the string into the token
	/// </summary>
	public void SetString(string aString)
	{
		m_szToken = aString;
	}

	// Implementation of the ISavRWSerialise interface
	public int Serialise(ISavRW _pRW)
	{
		m_szToken = _pRW.savStandardSerialise(m_szToken);
		return 0;
	}
}
