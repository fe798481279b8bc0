/// <summary>
/// Signals a creature sends to the signals manager (Globals.g_pGestorSenyales).
/// </summary>
public enum Signal
{
	SENY_INACTIVO
}
