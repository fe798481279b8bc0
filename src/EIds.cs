/// <summary>
/// Text ids of the action tooltips (a pick-up of a document, a push).
/// </summary>
public enum EIds
{
	TLPC_EMPUJAR_AHI = 668,
	TLPC_COGER_DOCUMENTO = 760,
}
