/// <summary>
/// Visibility bits (indices of CBicho.GetFlagsVisibilidad) as the crowd ally's script names them.
/// A dazed ally sets VIS_VISIBLE_EN_SCOPE_BIN and leaving the daze clears bit 19, so it is
/// CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO. VIS_FUERA_FASE is cleared when a prisoner starts being
/// freed; the only bit a prisoner carries of its own is FL_VIS_ALIADO_CHUSMA_PRISIONERO.
/// </summary>
public class CGameVisibilityBase
{
	public enum GAME_VISIBILITY_MASK
	{
		VIS_VISIBLE_EN_SCOPE_BIN = CBicho.TFlagsVisibilidad.FL_VIS_ATONTADO,
		VIS_FUERA_FASE = CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA_PRISIONERO
	}
}
