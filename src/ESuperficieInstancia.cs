/// <summary>
/// The kinds of surface a pick lands on (bits).
/// </summary>
public enum ESuperficieInstancia
{
	ESI_ESCENARIO = 4,
	ESI_BICHO = 8,
	ESI_ACTIVABLE = 64,
}
