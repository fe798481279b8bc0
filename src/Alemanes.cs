using velrevel.app;
using velrevel.bicho;
using velrevel.cmp;
using velrevel.mnd;
using velrevel.mus;
using velrevel.prim;
using velrevel.spr;
using velrevel.tools;

public class Alemanes
{
	/// <summary>
	/// Forwards to the static setup of CAlemanScript; pair each call with End_Alemanes.
	/// </summary>
	public static void Init_Alemanes()
	{
		CAlemanScript.InitStatic();
	}

	public static void End_Alemanes()
	{
		CAlemanScript.EndStatic();
	}
}
