/// <summary>
/// A user action's info: TRetVeteA, what CComporUsuario.VeteAPunto/VeteABicho return (0, the walk is under way).
/// </summary>
public class TInfoAccionUsuario
{
	public static class TRetVeteA
	{
		public const int OK_VETE_A = 0;
	}
}
