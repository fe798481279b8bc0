
/// <summary>
/// Forwards global startup and shutdown to CAlemanScript's static initialisation and teardown.
/// </summary>
public class Alemanes
{
	public static void Init_Alemanes()
	{
		CAlemanScript.InitStatic();
	}

	public static void End_Alemanes()
	{
		CAlemanScript.EndStatic();
	}
}
