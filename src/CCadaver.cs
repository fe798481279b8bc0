/// <summary>
/// States of a corpse as the Germans treat it: one that reaches it tells it it may be attended
/// (CAlemanScript.Pri_MarcaCadaveres).
/// </summary>
public class CCadaver
{
	public enum TEstado
	{
		TE_PDE_SER_ATENDIDO
	}
}
