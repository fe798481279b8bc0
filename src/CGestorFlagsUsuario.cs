/// <summary>
/// Bits of a user character's flags (CComporUsuario.GetFlagsUsuario) beyond the suit and
/// transfer bits of CComporUsuario.TFlagsUsuario (0x10, 0x20, 0x40, 0x100).
/// </summary>
public static class CGestorFlagsUsuario
{
	public enum TFlags : uint
	{
		// Set while the character sits in jail after an arrest; cleared when freed or escaping.
		FLAG_USUARIO_NO_PUEDE_APUNTAR = 0x00000080,
	}
}
