/// <summary>
/// Event bits a freed or captive crowd ally (CAliadoScript, prisoner states) keeps in
/// m_uEventosPRI. They are the bits of CAliadoScript.EV_DISPARA_SONIDO under the prisoner's names:
/// EV_TIPO_NULO is its EV_NULO (1, the value CAliadoScript gives m_uEventosPRI when preparing),
/// seeing an attacker is EV_TARGET_VISTO, hearing a noise EV_SONIDO_OIDO, seeing a prisoner
/// EV_PRISIONERO_VISTO, being freed (the blunt-weapon hit that frees it) EV_HAS_SIDO_LIBERADO,
/// and EV_CAMBIO_A_MODO_NO_AGRESIVO keeps its bit 28.
/// </summary>
public static class CGameEvents
{
	public const uint EV_TIPO_NULO = 1u << 0;
	public const uint EV_VER_ATACANTE = 1u << 2;
	public const uint EV_OYE_REUIDO = 1u << 4;
	public const uint EV_RECIBE_ARMA_CONTUNDENTE = 1u << 6;
	public const uint EV_VE_PRISIONERO_LIBRE = 1u << 7;
	public const uint EV_CAMBIO_A_MODO_NO_AGRESIVO = 1u << 28;
}
