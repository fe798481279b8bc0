/// <summary>
/// Names of the environment's data that TPared tests.
/// </summary>
public static class EntornoAPI
{
	/// <summary>
	/// Bits of a wall's flags (TPared.uFlags). CMapa sets solid (1048576), hittable (2097152) and
	/// leanable (16777216) walls by number and tests 262144 to pick the drop limit of a wall going
	/// down; the ladder, hook, climbable and scalable bits are those TPARED_FLAG names the same way;
	/// the rest take free bits in the order the code lists them.
	/// </summary>
	public enum enum_FlagsPared : uint
	{
		kParedEscalaDesplegable = TPARED_FLAG.FLAG_PARED_ESCALA_DESPLEGABLE_CUELGA,
		kParedGancho = TPARED_FLAG.FLAG_PARED_GANCHO_POSIBLE,
		kParedEscalable = TPARED_FLAG.FLAG_PARED_ES_ESCALABLE,
		kParedEncaramable = TPARED_FLAG.FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS,
		kParedUsableEscala = 1024,
		kParedUsableGancho = 2048,
		kParedNoPegable = 4096,
		kParedBajada = 262144,
		kParedNoDevuelveVelocidad = 1048576,
		kParedGolpeable = 2097152,
		kParedArrimable = 16777216
	}
}
