/// <summary>
/// Joystick button of an IC_BUTTONDOWN / IC_BUTTONUP input event (TEvInput.Joystick.nNumBoton),
/// in the order the code lists them.
/// </summary>
public enum JOYIC
{
	BOTON_CURSOR_U,
	BOTON_CURSOR_D,
	BOTON_CURSOR_R,
	BOTON_CURSOR_L,
	BOTON_A,
	GATILLO_R,
	GATILLO_L,
	BOTON_X,
	BOTON_CENTRAL,
	BOTON_B,
	BOTON_Y
}
