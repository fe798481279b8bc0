/// <summary>
/// Holds one flag and reads or writes it through the save stream.
/// </summary>
public class TInfoNino
{
	public bool m_bEstoyConMisionero;

	public int Serialise(ISavRW _pRW)
	{
		m_bEstoyConMisionero = _pRW.savType(m_bEstoyConMisionero);
		return 0;
	}
}
