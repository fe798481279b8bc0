/// <summary>
/// What the cursor picks.
/// </summary>
public enum ECogeCursor
{
	CoCuMensajero = 32,
}
