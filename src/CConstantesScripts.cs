/// <summary>
/// A script's reactivity flags under the names Scripts_IncludeInterno uses: CScript's FLS_ bits.
/// </summary>
public static class CConstantesScripts
{
	public const uint REACTIVO_VER_ENEMIGOS = CScript.FLS_REACTIVO_VER_ENEMIGOS;
	public const uint REACTIVO_OIR_SONIDOS = CScript.FLS_REACTIVO_OIR_SONIDOS;
	public const uint SALIR_DEL_SITIO = CScript.FLS_SALIR_DEL_SITIO;
	public const uint ATENDER_CADAVERES = CScript.FLS_ATENDER_CADAVERES;
	public const uint ATENDER_DISTRACCIONES = CScript.FLS_ATENDER_DISTRACCIONES;
}
