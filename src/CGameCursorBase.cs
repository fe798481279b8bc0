/// <summary>
/// Cursor masks (CBicho.GetFlagsCursor) as the crowd ally's script names them. Entering the daze
/// clears CUR_PUEDE_HACER_ACCION_ESPECIAL and leaving it sets 64 again, the crowd-ally cursor
/// (CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA).
/// </summary>
public class CGameCursorBase
{
	public enum GAME_CURSOR_MASK : uint
	{
		CUR_PUEDE_HACER_ACCION_ESPECIAL = CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA
	}
}
