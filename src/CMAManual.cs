/*
 * Application mode for the manual. Entering it opens the notebook through GameToUnity, the cursor
 * comes from the global manual object, and every update, draw and input hook does nothing.
 */
using UnityEngine;

public class CMAManual : CModoAplicacion
{
	public CMAManual()
	{
		// Nothing needed
	}
	
	/// <summary>
	/// Returns 0 when the mode is ready after setup and 1 otherwise, undoing the base setup when it
	/// reports failure.
	/// </summary>
	public int Init()
	{
		End();
		BorraVars();
		if (base.Init() != 0)
		{
			LiberaVars();
			base.End();
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}
	
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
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
	
	public override void Draw(CRenderContext prc)
	{
		// Nothing needed
	}
	
	public override void NotificaEntrandoEnEsteModo()
	{
		GameToUnity.OpenNotebook(true);
	}
	
	public override void NotificaSaliendoDeEsteModo()
	{
		// Nothing needed
	}
	
	public override void NotificaEventoInput(TEvInput pEvInput)
	{
		// Nothing needed
	}
	
	public override void NotificaEventoCaptureChanged()
	{
		// Nothing needed
	}
	
	public override void NotificaEventoMouseOut()
	{
		// Nothing needed
	}
	
	public void BorraVars()
	{
		// Nothing needed
	}
	
	public void LiberaVars()
	{
		// Nothing needed
	}
	
	public override CursorGrafico.Val GetCursorDeseado()
	{
		return Globals.g_pManual.GetCursorDeseado();
	}
}
