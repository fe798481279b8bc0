// The mission failed: TU01 with one more rule of the mission's own kind (its intendencia's REGLAS), whose
// operation kills the commando, its only VIP, once the mission runs; packed with data/pack.py into a data
// folder of the test's own.
using System.Diagnostics;
using System.IO;
using Xunit;

public class MissionFailedTests
{
	const string Regla = ".REGLAS ( [ .CUANDOEJECUTAR \"SOLOLAPRIMERAVEZ\" .CONDICIONES ( ( \"CondMisionNoAbortada\" [ .TICKSPARATRUE 50 ] ) )"
		+ " .OPERACIONES ( ( \"OperMataBicho\" [ .BICHO \"COMANDO\" ] ) ) ] )";

	[Fact]
	public void TheCommandoKilledFailsTU01AndShowsMissionFailed()
	{
		string data = HostRun.NewPersistentFolder();
		foreach (string file in Directory.GetFiles(HostRun.DataFolder, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(data, Path.GetRelativePath(HostRun.DataFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string mis = Path.Combine(data, "DATA", "MISIONES", "TU01", "TU01.MIS");
		File.WriteAllText(mis, File.ReadAllText(mis).Replace(".INTENDENCIA [", ".INTENDENCIA [ " + Regla));
		Process.Start("python3", Path.Combine(data, "pack.py")).WaitForExit();

		string log = HostRun.Run(1310, "330 click FEManager/MainMenu/NewGame\n", null, data);
		Assert.Contains("[GAMEUIMANAGER] ActivateMissionFailedMenu", log);
		Assert.DoesNotContain("Exception", log);
	}
}
