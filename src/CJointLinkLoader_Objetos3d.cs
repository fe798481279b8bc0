/// <summary>
/// Every method ignores its inputs and returns 0, or true from IsOk.
/// </summary>
public class CJointLinkLoader_Objetos3d
{
	public int Init(CFichero pFile, CJointLink_Objetos3d pJointLink)
	{
		return 0;
	}

	public void End()
	{
	}

	public bool IsOk()
	{
		return true;
	}

	public int Load()
	{
		return 0;
	}
}
