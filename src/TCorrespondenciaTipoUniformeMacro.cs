/// <summary>
/// Pairs a uniform type with a macro string.
/// </summary>
public class TCorrespondenciaTipoUniformeMacro
{
	public TTiposUniforme TipoUniforme;

	public string szMacro = "";
}
