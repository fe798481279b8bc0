/// <summary>
/// Holds no data; Serialise reads and writes nothing and returns 0.
/// </summary>
public class TInfoArmario
{
	public int Serialise(ISavRW _pRW)
	{
		return 0;
	}
}
