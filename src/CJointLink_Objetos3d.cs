/// <summary>
/// All four getters, public and protected, return 0 unconditionally.
/// </summary>
public class CJointLink_Objetos3d
{
	public uint GetVInicial()
	{
		return 0u;
	}

	public uint GetVFinal()
	{
		return 0u;
	}

	protected uint VInicial()
	{
		return 0u;
	}

	protected uint VFinal()
	{
		return 0u;
	}
}
