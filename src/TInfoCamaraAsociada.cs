/// <summary>
/// The camera a sub-interface keeps for its character: the viewer's turn and tilt in degrees
/// (-1 when none is kept yet), saved with the sub-interface.
/// </summary>
public class TInfoCamaraAsociada : ISavRWSerialise
{
	public float fGiro;
	public float fInclinacion;

	public int Serialise(ISavRW _pRW)
	{
		fGiro = _pRW.savType(fGiro);
		fInclinacion = _pRW.savType(fInclinacion);
		return 0;
	}
}
