/*
 * Application mode for the inventory screen. It forwards frame updates, input, capture-change and
 * mouse-out events and the cursor query to the global inventory object, and draws nothing itself.
 * On entry it resumes any paused physical sounds and asks the interface to build its grids before
 * starting the inventory.
 */
using UnityEngine;

public class CMAInventario : CModoAplicacion
{
	/// <summary>
	/// Returns 0 when the mode ends up ready and 1 otherwise. Success is judged by IsOk rather than
	/// by the base return code, after a failed base setup has been undone.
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
		Globals.g_pInventario.Run();
	}
	
	public override void Run_Update1()
	{
		Globals.g_pInventario.Run();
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
		CGestorSonidosFisicos pSonidosFisicos;
		pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
		if (pSonidosFisicos != null && pSonidosFisicos.IsPaused())
		{
			pSonidosFisicos.Unpause();
		}
		Globals.g_pJuego.GetSupraInterfaz().CreaCuadriculas();
		Globals.g_pJuego.GetSupraInterfaz().InicioDeInventario();
	}
	
	public override void NotificaSaliendoDeEsteModo()
	{
		// Nothing needed
	}
	
	public override void NotificaEventoInput(TEvInput pEvInput)
	{
		Globals.g_pInventario.NotificaEventoInput(pEvInput);
	}
	
	public override void NotificaEventoCaptureChanged()
	{
		Globals.g_pInventario.NotificaEventoCaptureChanged();
	}
	
	public override void NotificaEventoMouseOut()
	{
		Globals.g_pInventario.NotificaEventoMouseOut();
	}
	
	public void BorraVars()
	{
		// Nothing needed for now
	}
	
	public void LiberaVars()
	{
		// Nothing needed for now
	}
	
	public override CursorGrafico.Val GetCursorDeseado()
	{
		return Globals.g_pInventario.GetCursorDeseado();
	}
}
