/// <summary>
/// Implementers take an ISavRW in Serialise and return an int.
/// </summary>
public interface ISavRWSerialise
{
	int Serialise(ISavRW _pRW);
}
