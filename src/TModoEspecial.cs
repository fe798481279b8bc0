/// <summary>
/// A German soldier's special role, named in his script (CSigueScript.GetModoEspecialByName);
/// ME_INDEFINIDO is an ordinary soldier, also called ME_NULO and ME_NORMAL by callers.
/// </summary>
public enum TModoEspecial
{
	ME_INDEFINIDO = 0,
	ME_VIGIA = 1,
	ME_FRANCOTIRADOR = 2,
	ME_TORTURADOR = 3,
	ME_ARTILLERO = 4,
	ME_CONDUCTOR_ARMA_ESTATICA = 5,
	ME_DORMILON = 6,
	ME_NULO = ME_INDEFINIDO,
	ME_NORMAL = ME_INDEFINIDO
}
