/// <summary>
/// Outline shown round a character (CUsaSilueta). SILUETA_NINGUNA is 0 (Run tests against 0);
/// SILUETA_NINGUNA_INSTANTANEA sits below it, since building skips every type up to SILUETA_NINGUNA
/// while Run still removes the outline for it. Saved as an int.
/// </summary>
public enum TipoSiluetaAnimador
{
	SILUETA_NINGUNA_INSTANTANEA = -1,
	SILUETA_NINGUNA = 0,
	SILUETA_CONSTANTE = 1,
	SILUETA_CONSTANTE_INSTANTANEA = 2,
	SILUETA_INTERMITENTE = 3,
	SILUETA_SELECCION = 4
}
