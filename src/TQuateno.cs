/// <summary>
/// Graphic detail level; indexes CPreferencias.st_aInfoQuateno (rows PBAJ, PMED, PALT), so the high
/// level is 2.
/// </summary>
public enum TQuateno
{
	PAW_ALTO = 2
}
