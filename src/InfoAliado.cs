/// <summary>
/// Masks of TInfoAliado.FlagsGenerales as the crowd sub-interface (CSubInterfazChusma) reads them
/// for a script ally. CAliadoScript.ActualizaInfoAliado sets the first three: 1048576 while the ally
/// has a weapon (its FCH_TIENE_ARMA bit, TInfoAliado.FL_TIENE_ARMA), 2097152 while it is in attack
/// mode (FCH_EN_MODO_ATAQUE, TInfoAliado.FL_EN_MODO_ATAQUE) and 4194304 always
/// (TInfoAliado.FL_QUIERO_INTERFAZ). The last four block the interface; no code of a script ally
/// sets them, so they take the top bits, which only the player's own actions use.
/// </summary>
public class InfoAliado
{
	public const uint FLAG_ES_PISTOLEABLE = TInfoAliado.FL_TIENE_ARMA;
	public const uint FLAG_ODIADO = TInfoAliado.FL_EN_MODO_ATAQUE;
	public const uint FLAG_VISTO_POR_JUGADOR = TInfoAliado.FL_QUIERO_INTERFAZ;

	public const uint FLAG_INTERNADO = 0x10000000;
	public const uint FLAG_EN_ACCION_PLANEADA_GESTIONADA_EXTERNAMENTE = 0x20000000;
	public const uint FLAG_MUERTE_FINALIZADA = 0x40000000;
	public const uint FLAG_IGNORADO_PORQUE_ESTABA_EN_EL_PAJAR_Y_PASO_ALGO = 0x80000000;
}
