/// <summary>
/// Timing and input helpers with Win32-style names. Both counters return
/// Globals.g_pGestorAplicacion.m_cpuMillisecondTimer and the frequency is 1, so counter differences
/// are milliseconds. Sleeping does nothing, key state is 0, and the time and date strings are
/// empty.
/// </summary>
public class UtWin32
{
	public static uint QueryPerformanceFrequency(uint Timer)
	{
		return 1; //intervals of 1 millisecond
	}

	public static uint QueryPerformanceCounter()
	{
		return Globals.g_pGestorAplicacion.m_cpuMillisecondTimer;
	}

	public static uint GetDoubleClickTime()
	{
		return 500;
	}

	public static void Sleep(int iMilisegundos)
	{
	}

	public static void Sleepf(float fMilisegundos)
	{
	}

	public static short GetKeyState(int nVirtKey)
	{
		return 0;
	}

	public static string GetStrTime()
	{
		string achT = "";

		return achT;

	}

	public static uint timeGetTime()
	{
		return Globals.g_pGestorAplicacion.m_cpuMillisecondTimer;
	}


	public static string GetStrDate()
	{
		string achT = "";

		return achT;

	}

}
