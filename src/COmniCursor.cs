//------------------------------------------------------------------------------
public class COmniCursor
{
	//------------------------------------------------------------------------------
	// PUBLIC FUNCTIONS
	//------------------------------------------------------------------------------
	public COmniCursor()
	{
		m_bOk = false;
	}

	//------------------------------------------------------------------------------
	public virtual int Init()
	{
		// The base Init cannot fail. It releases any previous state through End, then sets m_bOk
		// and returns 0.
		End();
		BorraVars();

		m_bOk = true;

		return (0);
	}

	//------------------------------------------------------------------------------
	public virtual void End()
	{
		// End does nothing unless the object is currently initialised.
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	//------------------------------------------------------------------------------
	public bool IsOk()
	{
		return (m_bOk);
	}

	//------------------------------------------------------------------------------
	public virtual void NotificaEventoInput(ModosAplicacionEventos.Val Modo, V_CVentana pVentanaRaiz, TEvInput pEvInput)
	{
	}

	//------------------------------------------------------------------------------
	// Devuelve enum de cursor deseado 
	public virtual CursorGrafico.Val GetCursorDeseado()
	{
		// The defaults are the DEFECTO cursor and no fast tooltip. Subclasses override these to
		// change either behaviour.
		return (CursorGrafico.Val.DEFECTO);
	}

	//------------------------------------------------------------------------------
	public virtual bool ToolTipRapido()
	{
		return (false);
	}

	//------------------------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//------------------------------------------------------------------------------
	private void BorraVars()
	{
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{
	}

	//------------------------------------------------------------------------------
	// PRIVATE VARIABLES
	//------------------------------------------------------------------------------
	private bool m_bOk;
}

/// <summary>
/// Help-query cursor. A right click passes null to the window manager's SetOmniCursor. A left click
/// over a child window fills the manual with help text and requests a switch to it.
/// </summary>
public class COmniCursorInterrogacion : COmniCursor
{
	//------------------------------------------------------------------------------
	// PUBLIC FUNCTIONS
	//------------------------------------------------------------------------------
	public COmniCursorInterrogacion()
	{
	}

	//------------------------------------------------------------------------------
	public override int Init()
	{
		// After this End, m_bOk is false. When base.Init calls End virtually and reaches the
		// override below, that call therefore does nothing.
		End();
		BorraVars();
		// base.Init always sets m_bOk, so the check below returns 0.
		base.Init();

		if (!IsOk())
		{
			return (1);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	public override void End()
	{
		// Derived state is released before base.End clears m_bOk, which this IsOk test depends on.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	//------------------------------------------------------------------------------
	public override void NotificaEventoInput(ModosAplicacionEventos.Val Modo, V_CVentana pVentanaRaiz, TEvInput pEvInput)
	{
		string lpsz = "";
		if (pEvInput.Tipo == TEvInput.TTipo.RIGHTCLICK)
		{
			// Passing null here does not stop the left-click test below from running for the same
			// event.
			Globals.g_pJuego.GetGestorVentanas().SetOmniCursor(null);
		}

		if (pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK)
		{
			// Si se está apretando el botón IZQUIERDO, se abre el manual en la parte
			// correspondiente al objeto.
			if (pVentanaRaiz != null)
			{
				// If there is no child window at the mouse point, the click is ignored.
				V_CVentana pV = pVentanaRaiz.BuscaVentanaHija(pEvInput.Mouse.x, pEvInput.Mouse.y);
				if (pV != null)
				{
					// A bicho under the cursor takes priority, with its help coming from
					// AyudaBichos. Otherwise the window's own help text is used.
					TCosaInteresante InteresanteBajoCursor = pV.GetCosaInteresanteBajoCursor(pEvInput.Mouse.x, pEvInput.Mouse.y);
					CBicho pBicho = InteresanteBajoCursor.pBicho;
					if (pBicho != null)
					{
						string TextoAyuda = AyudaBichos.ObtenerAyudaBicho(pBicho);
						// Missing help still sets the manual, with an empty string, so the manual
						// is requested in either case.
						if (!string.IsNullOrEmpty(TextoAyuda))
						{
							Globals.g_pManual.SetModo(CManual.Origin.Help, TextoAyuda);
						}
						else
						{
							Globals.g_pManual.SetModo(CManual.Origin.Help, "");
						}

						Globals.g_pGestorAplicacion.PeticionIrAManual();
					}
					else
					{
						// Obtiene el texto de ayuda
						pV.GetTextoAyuda(ref lpsz);
						// lpsz starts empty, so a window that leaves it unchanged sends empty
						// text.
						if (lpsz.Length > 0)
						{
							Globals.g_pManual.SetModo(CManual.Origin.Help, lpsz);
						}
						else
						{
							Globals.g_pManual.SetModo(CManual.Origin.Help, "");
						}

						Globals.g_pGestorAplicacion.PeticionIrAManual();
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	// Devuelve enum de cursor deseado 
	public override CursorGrafico.Val GetCursorDeseado()
	{
		return (CursorGrafico.Val.INTERROGACION);
	}

	//------------------------------------------------------------------------------
	public override bool ToolTipRapido()
	{
		// Unlike the base cursor, this one asks for fast tooltips.
		return (true);
	}

	//------------------------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//------------------------------------------------------------------------------
	private void BorraVars()
	{
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{

	}

}
