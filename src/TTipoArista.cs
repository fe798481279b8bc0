/// <summary>
/// Enumeration with a single member, TA_NORMAL, which is 0 and so the default.
/// </summary>
public enum TTipoArista
 {
	TA_NORMAL,
 };
