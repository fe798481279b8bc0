/// <summary>
/// Result of the animation filters' Init under the name some filters use: IR_OK is Base.RET_OK, IR_ERROR Base.RET_FAIL.
/// </summary>
public enum INIT_RET
{
	IR_OK = Base.RET_OK,
	IR_ERROR = Base.RET_FAIL
}
