/// <summary>
/// World list bits (CMundo.MeteBichoEnListas) under the names CComporPuerta uses: selectable (1),
/// a door with a history of who used it in the visible list the Germans look at (4), like a
/// track's, and a door to check for interest each tick in the executable list (0x40).
/// </summary>
public enum ELO_Listas : uint
{
	ELO_SELECCIONABLE = 1,
	ELO_CON_HISTORIAL = 4,
	ELO_COMPROBAR_INTERESANTE = 0x40
}
