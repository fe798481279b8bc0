/// <summary>
/// Animation sequences the bottle and first-aid actions play, under their names. Healing another,
/// healing oneself and being healed on the ground are CInfoAnim.s_TablaConversionSecuencias'
/// CURAR, CURARSE and SIENDO_CURADO; the sequences that table does not name come after the last
/// Sequence value, in the order the code lists them.
/// </summary>
public enum TAnim : uint
{
	SdS_UNDIDO_ZURIEGA_CURADO = Sequence.SEC_SIENDO_CURADO,
	SdS_CURA_A_OTRO = Sequence.SEC_CURAR,
	SdS_SE_CURA_A_SI_MISMO = Sequence.SEC_CURARSE,
	SdS_ASOMA_MIRA_YO = 876,
	SdS_PON_BOTELLA_NORMAL = 877,
	SdS_PON_BOTELLA_AGACHADO = 878,
	SdS_UNDIDO_ZURIEGA_INCORPORATE = 879,
	SdS_UNDIDO_ZURIEGA_B = 880
}
