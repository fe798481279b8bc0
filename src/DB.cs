// Banderas de destino de una orden de usuario (TOrdenUsuario.GetFlagsOrdenPorVerbo):
// la ejecuta el personaje controlado (OBJ_USER) o el sector de juego (OBJ_SECT).
public static class DB
{
	public const uint OBJ_USER = 0x00000001;
	public const uint OBJ_SECT = 0x00000002;
}
