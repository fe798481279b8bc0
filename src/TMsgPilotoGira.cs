/// <summary>
/// Turn request carrying a target angle; angular speed defaults to 2000.
/// </summary>
public class TMsgPilotoGira
{
	public TAngulo angAngulo;

	public float fVelAngular;

	public TMsgPilotoGira()
	{
		fVelAngular = 2000f;
	}
}
