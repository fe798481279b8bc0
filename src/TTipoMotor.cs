/// <summary>
/// The kinds of motor.
/// </summary>
public enum TTipoMotor
{
	TMOTOR_PEATON = 0,
}
