/// <summary>
/// Saved record of one sector and its mine count, serialised pointer first, then the count.
/// </summary>
public class TCambiosNumMinas : ISavRWSerialise
{
	public int Serialise(ISavRW _pRW)
	{
		this.pSec = _pRW.savPtr(this.pSec);
		this.uNumMinas = _pRW.savType(this.uNumMinas);
		return 0;
	}

	public TSector pSec;

	public uint uNumMinas;
}
