using UnityEngine;

/// <summary>
/// Placeholder image viewer mode. The file, return mode and preview flag are discarded, and the
/// updates do nothing.
/// </summary>
public class CMAVerJPG : CModoAplicacion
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
