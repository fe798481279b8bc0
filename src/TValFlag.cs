/// <summary>
/// Three-state flag in which VAL_TRUE is 0, so default(TValFlag) is VAL_TRUE.
/// </summary>
public enum TValFlag {
	VAL_TRUE,
	VAL_FALSE,
	VAL_UNDEFINED
};
