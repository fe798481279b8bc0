/// <summary>
/// Which mission notice CMAAvisoIntendencia opens; NULO opens nothing.
/// </summary>
public enum IdAvisoIntendencia
{
	NULO = 0,
	INFORMATIVO = 1,
	MISIONFRACASADA = 2,
	SCORE = 3,
	MISIONCOMPLETA = 4
}
