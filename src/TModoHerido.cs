/// <summary>
/// Which wounded animation a human plays. MH_NINGUNO is 0 (the animator's reset value).
/// </summary>
public enum TModoHerido
{
	MH_NINGUNO = 0,
	MH_ESTATICO = 1,
	MH_ESTANDAR = 2,
	MH_ANDANDO = 3,
	MH_CORRIENDO = 4
}
