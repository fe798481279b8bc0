/// <summary>
/// Steps of a German's idle sequence at a post (CAlemanScript's m_uEstadoAYA): entering, looping,
/// leaving and finishing, in the order its state switch lists them.
/// </summary>
public enum TIdleStEntradaAYA : uint
{
	IDLES_ENTRADA_AYA,
	IDLES_BUCLE_AYA,
	IDLES_SALIR_AYA,
	IDLES_FINALIZACION_AYA
}
