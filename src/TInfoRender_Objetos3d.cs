/// <summary>
/// Public fields only; EcuacionPlano starts as three zero floats.
/// </summary>
public class TInfoRender_Objetos3d
{
	public TAngulo aAngMundo;

	public TVector3 vPosMundo;

	public bool bPersp;

	public float fFov;

	public TVector3 vPosCamara3d;

	public float[] EcuacionPlano = new float[3];
}
