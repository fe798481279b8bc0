

public class TEvInput
{
	public static class TState
	{
		public const int INST_SHIFT = 2;
	}
	/// <summary>
	/// Input events that CMapeadorInput knows, each the slot of m_aInfoEventosInput that its Init fills
	/// (in that order); TECI__LAST is their count.
	/// </summary>
	public enum TCODE_INPUT : uint
	{
		TECI_UP,
		TECI_DOWN,
		TECI_LEFT,
		TECI_RIGHT,
		TECI_HOME,
		TECI_END,
		TECI_RETURN,
		TECI_PRIOR,
		TECI_NEXT,
		TECI_R_SUPER_O,
		TECI_TAB,
		TECI_ESC,
		TECI_SPACE,
		TECI_PAUSE,
		TECI_EGNE,
		TECI_SHIFT,
		TECI_CONTROL,
		TECI_ALT,
		TECI_ADD,
		TECI_SUB,
		TECI_MULTIPLY,
		TECI_DIVIDE,
		TECI_F1,
		TECI_F2,
		TECI_F3,
		TECI_F4,
		TECI_F5,
		TECI_F6,
		TECI_F7,
		TECI_F8,
		TECI_F9,
		TECI_F10,
		TECI_F11,
		TECI_F12,
		TECI_0,
		TECI_1,
		TECI_2,
		TECI_3,
		TECI_4,
		TECI_5,
		TECI_6,
		TECI_7,
		TECI_8,
		TECI_9,
		TECI_A,
		TECI_B,
		TECI_C,
		TECI_D,
		TECI_E,
		TECI_F,
		TECI_G,
		TECI_H,
		TECI_I,
		TECI_J,
		TECI_K,
		TECI_L,
		TECI_M,
		TECI_N,
		TECI_O,
		TECI_P,
		TECI_Q,
		TECI_R,
		TECI_S,
		TECI_T,
		TECI_U,
		TECI_V,
		TECI_W,
		TECI_X,
		TECI_Y,
		TECI_Z,
		TECI_CLICK_MIDDLE,
		TECI_CLICK_LEFT,
		TECI_CLICK_DOBLE_LEFT,
		TECI_CLICK_RIGHT,
		TECI_CLICK_DOBLE_RIGHT,
		TECI_ROTACION_RUED_ARRIBA,
		TECI_ROTACION_RUED_ABAJO,
		TECI_SOLTAR_BRIGHT,
		TECI_SOLTAR_BLEFT,
		TECI__LAST
	}

	public enum TTipo : uint
	{
		/// <summary>
		/// No family bit is set, so a reset event belongs to no device.
		/// </summary>
		RESET = 0,

		/// 1
		/// <summary> Tecla foco activo. En tabla de evento: campo Keyboard.</summary>
		KEYDOWN = 1 | FLAG_EVENTO_TECLADO,

		/// 2
		/// <summary> Tecla foco activo. En tabla de evento: campo Keyboard.</summary>
		KEYUP = 2 | FLAG_EVENTO_TECLADO,

		/// <summary> Tecla foco activo. Carácter recuperable de 'TranslateMessage' o equivalente. En tabla de evento: campo Keyboard</summary>
		CHAR = 3 | FLAG_EVENTO_TECLADO,



		/// 1
		/// <summary> Sólo si se instaló animación raton. Fuera del cono, aunque válida su respuesta. En event: campo Mouse</summary>
		MOUSEMOVE = 1 | FLAG_EVENTO_MOUSE,

		/// 2 <summary>
		/// Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse
		/// Con modo 'click proof' interplanos de estancia, coordenadas de planta origen donde estaba el raton al salir del r.i.
		/// </summary>
		LEFTCLICK = 2 | FLAG_EVENTO_MOUSE,

		/// 3 
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		MIDDLECLICK = 3 | FLAG_EVENTO_MOUSE,

		/// 4 
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		RIGHTCLICK = 4 | FLAG_EVENTO_MOUSE,

		/// 5
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		LEFTUNCLICK = 5 | FLAG_EVENTO_MOUSE,

		/// 6
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		RIGHTUNCLICK = 6 | FLAG_EVENTO_MOUSE,

		/// 7
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		MIDDLEUNCLICK = 7 | FLAG_EVENTO_MOUSE,

		/// 8
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof'. En event: campo Mouse </summary>
		LEFTDOUBLECLICK = 8 | FLAG_EVENTO_MOUSE,

		/// 9
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof. En event: campo Mouse </summary>
		MIDDLEDOUBLECLICK = 9 | FLAG_EVENTO_MOUSE,

		/// 10
		/// <summary> Sólo en el cono. Sea animación raton o 'click proof. En event: campo Mouse </summary>
		RIGHTDOUBLECLICK = 10 | FLAG_EVENTO_MOUSE,

		/// <summary> Sólo en el cono. Sea animación raton o 'click proof. En event: campo Mouse </summary>
		MOUSEWHEEL = 11 | FLAG_EVENTO_MOUSE,



		/// <summary> IC_BUTTONDOWN. En event: campo Joystick.nNumBoton </summary>
		JOYBUTTONDOWN = 1 | FLAG_EVENTO_JOY,

		/// <summary> IC_BUTTONUP. En event: campo Joystick.nNumBoton</summary>
		JOYBUTTONUP = 2 | FLAG_EVENTO_JOY,



		/// <summary> Evento virtual en cola de entrada y recuperado por procedimiento no tienda </summary>
		JVKEY = 1 | FLAG_EVENTO_JVKEY,

		/// <summary>
		/// All bits set, so this value carries every family flag at once.
		/// </summary>
		DESCONOCIDO = uint.MaxValue
	};

	/// <summary>
	/// Each device family owns one bit above the low byte, and the low byte numbers the event
	/// within that family. KEYDOWN is 0x101 and MOUSEWHEEL is 0x20B, so a family has room for at
	/// most 255 kinds.
	/// </summary>
	public const int FLAG_EVENTO_TECLADO = 0x00000100;  // TECLADO = 0x0100 KEYDOWN, KEYUP, KEYCHAR
	public const int FLAG_EVENTO_MOUSE = 0x00000200;  // MOUSE = 0x0200 
	public const int FLAG_EVENTO_JOY = 0x00000400;  // JOY = 0x0400 
	public const int FLAG_EVENTO_JVKEY = 0x00000800;  // JVK_KEY


	/// <summary> SOLO PARA DEPURACION INLINE </summary>
	public const int PRIM_VALOR_NUM_BOTON_JOYIN_EN_EV = 0x00010000;  // 65536

	/// <summary>
	/// A single wheel notch is reported as this many zDelta units.
	/// </summary>
	public const int UNIDAD_ZDELTA_MOUSEWHEEL = 120;

	/// <summary> tipo. El único campo obligatorio. Este tipo determina que campo es el siguiente.</summary>
	public TTipo Tipo = TTipo.RESET;

	public struct sKeyboard
	{
		public Base.KEY nKeyCode;
		public bool bRepeticion;  // Tecla down repetida.
	};
	/// <summary>
	/// Cada tecla pulsada lanza varios eventos KEYDOWN con bRepeticion=true en igual o similar número a su intervalo inicial.
	/// Si además FOCO estaba vschine_activo = true, lanza evento KEYCHAR repetido en igual número de veces que KEYDOWN 
	/// siempre con bRepetición = false."
	/// </summary>
	public sKeyboard Keyboard;


	public struct sMouse
	{
		public int x;
		public int y;
		public int zDelta;  // Evento Mouse Wheel con desplazamiento
	}
	public sMouse Mouse;


	public struct sVkey
	{
		public uint uIndTVP;
	}
	public sVkey JVKey;

	public struct sJoystick
	{
		public JOYIC nNumBoton;  // JOYIC es un enum con bastantes combinaciones
	}
	public sJoystick Joystick;

	public int ModifKeyState;
	/// <summary> Bits of ModifKeyState, as CGeva fills it: Shift 1, Control 2, Alt 4. </summary>
	public const int MKSTATE_SHIFT = 1;
	public const int MKSTATE_CTRL = 2;
	public const int MKSTATE_ALT = 4;

	/// <summary>
	/// Each Is* test checks only the family bit, so RESET (0) matches none, while DESCONOCIDO, with
	/// every bit set, matches all of them.
	/// </summary>
	public bool IsMouse() { return (Tipo & (TTipo)FLAG_EVENTO_MOUSE) != 0; }
	public bool IsKbd() { return (Tipo & (TTipo)FLAG_EVENTO_TECLADO) != 0; }
	public bool IsJVKey() { return (Tipo & (TTipo)FLAG_EVENTO_JVKEY) != 0; }
	/// <summary>
	/// Integer division truncates toward zero: zDelta 240 gives 2 steps, -120 gives -1, and any
	/// partial turn under 120, such as 60, gives 0.
	/// </summary>
	public int GetPasosMouseWheel() { return Mouse.zDelta / UNIDAD_ZDELTA_MOUSEWHEEL; }

	/// <summary>
	/// Only the kind is cleared; Keyboard, Mouse, JVKey, Joystick and ModifKeyState keep their
	/// previous values until overwritten.
	/// </summary>
	public void Reset() { Tipo = TTipo.RESET; }
}
