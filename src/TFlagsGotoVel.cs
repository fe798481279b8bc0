/// <summary>
/// Options of CMotorPeaton.GotoVel (its Flags), the bits GotoVelEsquiv reads as numbers: 1 running,
/// 2 fluid, 4 no braking to turn on the first node, 8 not dodging pedestrians. CMotor.TMiFlag
/// names the first three for the callers.
/// </summary>
public enum TFlagsGotoVel : uint
{
	PT_GOTOVEL_CORRIENDO = 1,
	PT_GOTOVEL_FLUIDO = 2,
	PT_GOTOVEL_NO_FRENAR_A_GIRAR = 4,
	PT_GOTOVEL_NO_ESQUIVAR_PEATONES = 8
}
