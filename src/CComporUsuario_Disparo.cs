/// <summary>
/// Shooting states of a user character as CComporUsuario.GDisparoGetEstado reports them: the
/// external state of its CGestorDisparadorAliado, as a uint.
/// </summary>
public static class CComporUsuario_Disparo
{
	public static class TDisparo_Estado
	{
		// A draw, shot or holster sequence is running.
		public const uint DISPARO_SECUENCIA = (uint)CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
		// The last sequence finished; after a draw order the weapon is out.
		public const uint DESENFUNDADO = (uint)CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
	}
}
