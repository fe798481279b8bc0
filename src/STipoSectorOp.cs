/// <summary>
/// The kinds of sector an operation takes.
/// </summary>
public enum STipoSectorOp
{
	TS_NINGUNO = 0,
}
