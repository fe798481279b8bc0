/// <summary>
/// Named bits of CAliadoScript.m_uFlagsChusma, where the class also writes bits as numbers:
/// EMPIEZA_ATADO sets the prisoner pair 1 and 8 (DesataPrisionero clears 8), attack mode is 4096
/// (SetArma restores it), MSG_TE_LIBERO sets 1 &lt;&lt; 10, RunTesteosVarios takes a received order
/// from 8192, and EsUtil treats 262144 and 524288 (dead, dazed) as not useful. The two that no
/// number pins take the free bits 1 &lt;&lt; 28 and 1 &lt;&lt; 29.
/// </summary>
public enum TFlagsChusma : uint
{
	CHUSMA_DE_EQUILIBRIO = 1,
	SIN_DIPARAR_NI_VER = 8,
	AL_RYAN_HAY_QUE_MATARLO = 1 << 10,
	CAMBIO_AGRESIVIDAD_GOLPEADO = 4096,
	FLAG_YA_RECIBIDA_ORDEN_USUARIO = 8192,
	FLAG_CON_CARACTER_MUERTE = 262144,
	CHUSMA_ATONTADA = 524288,
	ENTIENDO_ORDEN_VIGILAR = 1 << 28,
	BICHO_ININTERRUMPIBLE_OVERRIDE = 1 << 29
}
