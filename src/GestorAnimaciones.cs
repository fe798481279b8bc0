/// <summary>
/// The flamethrower's animation sequences (CAULanzallamas) under the names it uses: the
/// LANZALLAMAS sequences of CInfoAnim.s_TablaConversionSecuencias, standing, on the ground
/// (crouched or lying) and at a window; ID_SECUENCIA_DENEGADO is "no sequence".
/// </summary>
public static class GestorAnimaciones
{
	public const uint ID_SECUENCIA_DENEGADO = (uint)Sequence.NUM_INVALIDO_SECUENCIALOG;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS = (uint)Sequence.SEC_DESENFUNDAR_LANZALLAMAS;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN = (uint)Sequence.SEC_DESENFUNDAR_LANZALLAMAS_F;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_AGACHADO = (uint)Sequence.SEC_DESENF_LANZALL_EN_TIERRA;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN_AGACHADO = (uint)Sequence.SEC_DESENF_LANZALL_EN_TIERRA_F;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_EN_VENTANA = (uint)Sequence.SEC_VENTANA_DESENF_LANZALL;
	public const uint ID_SECUENCIA_DESENFUNDAR_LANZALLAMAS_FIN_EN_VENTANA = (uint)Sequence.SEC_VENTANA_DESENF_LANZALL_F;
	public const uint ID_SECUENCIA_DISPARAR_LANZALLAMAS = (uint)Sequence.SEC_DISPARAR_LANZALLAMAS;
	public const uint ID_SECUENCIA_DISPARAR_LANZALLAMAS_AGACHADO = (uint)Sequence.SEC_DISP_LANZALL_EN_TIERRA;
	public const uint ID_SECUENCIA_DISPARAR_LANZALLAMAS_EN_VENTANA = (uint)Sequence.SEC_VENTANA_DISP_LANZALL;
	public const uint ID_SECUENCIA_ENFUNDAR_LANZALLAMAS = (uint)Sequence.SEC_ENFUNDAR_LANZALLAMAS;
	public const uint ID_SECUENCIA_ENFUNDAR_LANZALLAMAS_AGACHADO = (uint)Sequence.SEC_ENF_LANZALL_EN_TIERRA;
	public const uint ID_SECUENCIA_ENFUNDAR_LANZALLAMAS_EN_VENTANA = (uint)Sequence.SEC_VENTANA_ENF_LANZALL;
}
