/// <summary>
/// Stores a dose count and saves or loads it through Serialise.
/// </summary>
public class TInfoJeringuilla
{
	public uint iNumDosis;

	public int Serialise(ISavRW _pRW)
	{
		iNumDosis = _pRW.savType(iNumDosis);
		return 0;
	}
}
