/// <summary>
/// Event bits of an allied prisoner's senses (CAliadoScript's m_uEventosPRI). The chosen bit is read
/// back through CAliadoScript's EV_DISPARA_SONIDO, so each has that enum's bit for the same event;
/// EV_TIPO_NULO is no event.
/// </summary>
public static class CGameEvents
{
	public const uint EV_TIPO_NULO = 0;
	public const uint EV_VER_ATACANTE = 1u << 2;
	public const uint EV_OYE_REUIDO = 1u << 4;
	public const uint EV_RECIBE_ARMA_CONTUNDENTE = 1u << 6;
	public const uint EV_VE_PRISIONERO_LIBRE = 1u << 7;
	public const uint EV_CAMBIO_A_MODO_NO_AGRESIVO = 1u << 28;
}
