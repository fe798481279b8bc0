/// <summary>
/// Holds a CBicho reference, initially null, and a TBichoVisto record, serialising the reference
/// before the record.
/// </summary>
public class TMsgDelata
{
	public CBicho pBichoDelator;

	public TBichoVisto BichoVistoADelatar = new TBichoVisto();

	public TMsgDelata()
	{
		pBichoDelator = null;
	}

	public int Serialise(ISavRW _pRW)
	{
		pBichoDelator = _pRW.savPtr(pBichoDelator);
		BichoVistoADelatar.Serialise(_pRW);
		return 0;
	}
}
