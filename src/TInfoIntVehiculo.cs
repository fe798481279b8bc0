/// <summary>
/// Special info of a vehicle with seats (CBicho.GetInfoEspecial), as its driver and gunner seats
/// read it: the vehicle's state manager, turret turns, tank animation, and the driving speeds.
/// </summary>
public class TInfoIntVehiculo
{
	public CGestorEstadosVehiculo pGStVehiculo;
	public CGestorGiros pGGirosTorreta;
	public CGestorAnimTanque pGAnimTanque;
	public float fVelNormal;
	public float fVelRapida;
	public TAngulo AngVelGiro;
}
