/// <summary>
/// World list bits (CMundo.MeteBichoEnListas) under the names doors and tracks use. The door list
/// is the selectable list (1), which TInfoPuerta tests before taking a door out; a track with a
/// history of who passed goes to the list the Germans look at, the visible one (4).
/// </summary>
public enum enlistaMundo : uint
{
	IndexCLDC_PUERTAS = 1,
	IndexCLDC_ALERTADOR = 4
}
