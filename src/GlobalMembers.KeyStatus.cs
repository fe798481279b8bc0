public static partial class GlobalMembers
{
	/// <summary>
	/// Each query here forwards to the input mapper obtained from Globals.g_pGestorAplicacion on
	/// every call; nothing is cached locally.
	/// </summary>
	public static bool GetJVKeyStatus(TJVKey JVKey)
	{
		return Globals.g_pGestorAplicacion.GetMapeadorInput().GetJVKeyStatus(JVKey);
	}

	// status de teclas
	public static bool GetKeyStatus_CodigoDeveloper(uint uWinVirtualKey)
	{
		return Globals.g_pGestorAplicacion.GetMapeadorInput().GetKeyStatus_CodigoDeveloper(uWinVirtualKey);
	}

	// status del mouse
	public static bool GetBotonMouseStatus_CodigoDeveloper(TBotonCodeMouse Boton)
	{
		// Button codes pass through unchanged.
		return Globals.g_pGestorAplicacion.GetMapeadorInput().GetBotonMouseStatus_CodigoDeveloper(Boton);
	}
}
