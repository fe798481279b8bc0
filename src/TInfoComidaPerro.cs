/// <summary>
/// Holds a dog-food item's bite count and rot timer, saved or loaded in that order.
/// </summary>
public class TInfoComidaPerro
{
	public int iNumBocados;

	public int iTiempoPudrirse;

	public int Serialise(ISavRW _pRW)
	{
		iNumBocados = _pRW.savType(iNumBocados);
		iTiempoPudrirse = _pRW.savType(iTiempoPudrirse);
		return 0;
	}
}
