/// <summary>
/// The player's shooting: the codes CGestorDisparadorAliado returns, Desenfunda's (TEstDesenfundaArma: 0, drawing started) and a shot order's (TEstDisparo: 0, shooting started).
/// </summary>
public class CComporDisparoPlayer
{
	public static class TEstDesenfundaArma
	{
		public const int EDA_DESENFUNDANDO = 0;
	}
	public static class TEstDisparo
	{
		public const int EDP_DISPARANDO = 0;
	}
}
