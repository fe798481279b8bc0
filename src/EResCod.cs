/// <summary>
/// Result codes of CMapeadorInput's set-up steps. RESCOD_OK is 0, the value the steps it chains
/// (CStatusKeyboard.Init, CStatusMouseBotones.Init, CGestorJVKeys.GetIndJVKey_Err) return or set
/// on success.
/// </summary>
public enum EResCod
{
	RESCOD_OK = 0
}
