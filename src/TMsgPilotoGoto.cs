/// <summary>
/// Goto request with a destination position, a fast-speed flag and a desired speed type.
/// </summary>
public class TMsgPilotoGoto
{
	public TVector3 vec3DestPos;

	public bool bVelRapida;

	public TTipoVelVeh velDeseada;
}
