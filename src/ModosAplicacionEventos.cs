public class ModosAplicacionEventos
{
	/// <summary>
	/// Which part of the application an input event is handed to a window manager from. The game
	/// is also named MAPLICACION_MODO_JUEGO and MAE_ABSOLUTO (the game's absolute mouse mode, in
	/// which terminal controls report their clicks).
	/// </summary>
	public enum Val
	{
		MODO_JUEGO = 0,
		MODO_INVENTARIO = 1,
		MODO_MANUAL = 2,
		MODO_COLECCIONARIO = 3,
		MAPLICACION_MODO_JUEGO = MODO_JUEGO,
		MAE_ABSOLUTO = MODO_JUEGO
	}
}
