/// <summary>
/// Animation sequences of the German soldier's script by name; each value is the sequence's index
/// in CInfoAnim.s_TablaConversionSecuencias: ECHAR_CHARLA (the talking-to a child gets),
/// CORTAR_ALAMBRADA standing and CORTAR_ALAMBRADA_EN_TIERRA crouched or lying.
/// </summary>
public class MaletaDeAnimacionesScriptableObject
{
	public const uint ALEMAN_ANI_NINO_VISTO = 443u;
	public const uint ALEMAN_CORTAR_ALAMBRADA_DE_PIE = 666u;
	public const uint ALEMAN_CORTAR_ALAMBRADA_TUMBADO = 667u;
}
