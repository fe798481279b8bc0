//-------------------------------------------------------
public enum TTeclasPulsadas
{
	/// <summary>
	/// Each key is its own bit, so keys combine with OR: ACELERA|IZQUIERDA is 5. With no [Flags]
	/// attribute, ToString prints 5.
	/// </summary>
	MOTOR_KEY_ACELERA	= 1,
	MOTOR_KEY_FRENA		= 2,
	MOTOR_KEY_IZQUIERDA = 4,
	MOTOR_KEY_DERECHA	= 8,
	MOTOR_KEY_ARRIBA	= 16,
	MOTOR_KEY_ABAJO		= 32,
	MOTOR_KEY_TURBO		= 64,
	MOTOR_KEY_SUPERTURBO= 128
};

//-------------------------------------------------------
