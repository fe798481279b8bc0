/// <summary>
/// Cursor flags under the name the mines use: an armed mine is shootable
/// (CBicho.TFlagsCursor.FL_CUR_DISPARABLE, the 2 CComporMina sets when arming).
/// </summary>
public static class TBichoCursor
{
	public const uint CURSOR_ALIADO_EXPLOSIVO = CBicho.TFlagsCursor.FL_CUR_DISPARABLE;
}
