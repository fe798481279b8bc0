/*
 * Reads nothing; Init only logs an error when the scale is other than exactly 1.
 */
using UnityEngine;

public class CJointLoader_Objetos3d
{
	public int Init(CFichero pFile, CJoint_Objetos3d pJoint, float fScale)
	{
		if (fScale != 1f)
		{
			Debug.LogError("ERROR: scale is not 1! (" + fScale + ")");
		}
		return 0;
	}

	public void End()
	{
	}

	public bool IsOk()
	{
		return true;
	}

	public int Load(uint uVersion)
	{
		return 0;
	}
}
