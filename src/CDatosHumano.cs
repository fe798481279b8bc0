/// <summary>
/// A human's data: TOFAnim, the bits of the animations a pedestrian's model has (CMotorPeaton's m_FlagsAnims).
/// </summary>
public class CDatosHumano
{
	public static class TOFAnim
	{
		public const uint ANIM_HUMANO_ANDAR_SUBIR_ESCALERAS = 1u;
		public const uint ANIM_HUMANO_ANDAR_BAJAR_ESCALERAS = 2u;
		public const uint ANIM_HUMANO_CORRER_SUBIR_ESCALERAS = 4u;
		public const uint ANIM_HUMANO_CORRER_BAJAR_ESCALERAS = 8u;
		public const uint ANIM_HUMANO_GIRO_ANDANDO = 32u;
		public const uint ANIM_HUMANO_GIRO_PARADO = 64u;
		public const uint ANIM_HUMANO_GIRAR_CORRIENDO = 128u;
		public const uint ANIM_HUMANO_ARRASTRARSE = 1024u;
	}
}
