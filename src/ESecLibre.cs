/// <summary>
/// Free sequences of the scene objects.
/// </summary>
public enum ESecLibre
{
	ESecLibre_BOTELLAS_Y_BOYA_RELAJAR = 864,
}
