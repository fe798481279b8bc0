/// <summary>
/// Boolean results as numbers under the name CRailPath uses: TB_FALSE is 0.
/// </summary>
public enum TBool
{
	TB_FALSE = 0
}
