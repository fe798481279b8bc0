/// <summary>
/// A sector picked for a view (CQuesitosVista), and whether it is only walked and not drawn.
/// </summary>
public class TSectorProc
{
	public TSector pSector;
	public bool bNoPintar;
}
