/*
 * Holds a use count that Serialise saves and loads. A special enum value stands for unlimited
 * uses.
 */
using System;

[Serializable]
public class TInfoComidaPeces
{
	public TInfoComidaPeces()
	{
	}

	public int Serialise(ISavRW _pRW)
	{
		this.iNumUsos = _pRW.savType(this.iNumUsos);
		return 0;
	}

	public int iNumUsos;

	public enum ValoresEspeciales
	{
		INFINITOS_USOS = -13579
	}
}
