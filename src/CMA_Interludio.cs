using UnityEngine;

/// <summary>
/// Placeholder interlude mode. Every setter and update is empty, so the file, return mode, preview
/// flag and start data passed in are discarded.
/// </summary>
public class CMA_Interludio : CModoAplicacion
{
	public void SetFile(string aFile)
	{
		// Nothing needed
	}
	
	public void SetModoRetorno(CGestorAplicacion.TModo aMode)
	{
		// Nothing needed
	}
	
	public void SetSoloPreview(bool aBool)
	{
		// Nothing needed
	}
	
	public void SetInitData(string aString, TVectorI2 aPos)
	{
		// Nothing needed
	}
	
	public override void Run()
	{
		// Nothing needed
	}
	
	public override void Run_Update1()
	{
		// Nothing needed
	}
	
	public override void Run_Update2()
	{
		// Nothing needed
	}
}
