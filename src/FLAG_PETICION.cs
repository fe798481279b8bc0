/// <summary>
/// Options of a line trace (TPeticionTrazaLinea.FlagPeticion) that CMapa.TrazaLineaVisionLista tests,
/// single bits in the order CMapa lists them.
/// </summary>
public static class FLAG_PETICION
{
	public const uint RAYOS_HASTA_PRIMERA_COLISION = 1;
	public const uint SOLO_SECTORES_NO_VISITADOS = 2;
	public const uint SKIP_CORTINAS = 4;
	public const uint SOLO_SUPERPUESTOS = 8;
	public const uint SKIP_OCLUSORES = 16;
	public const uint SKIP_OCLUSORES_EXPLOSIONES = 32;
	public const uint SALIR_SI_CORNISA = 64;
}
