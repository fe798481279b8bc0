/// <summary>
/// Routes input, drawing and per-frame updates from the application to a root window tree. It also
/// tracks which windows hold mouse and keyboard capture and which window set the current tooltip.
/// Keyboard events go to the capturing window if there is one; otherwise shortcuts are tried when
/// the modifier state is 4, then the root gets the event. Mouse events go through the normal path
/// (capture window, or else the root if it contains the point) or to an omni-cursor when one is
/// set. Run counts frames without mouse events so that a world-view window's tooltip appears after
/// a delay. Mouse moves hide the tooltip unless it was set only a few frames ago.
/// </summary>
public class V_CGestor
{
	/// <summary>
	/// Number of Run frames after a tooltip is set during which mouse moves do not clear it.
	/// </summary>
	public const int VUELTASIMPOSIBLEPOSIBLERESETTOOLTIP = 5;
	/// <summary>
	/// Number of frames with no mouse event before Run looks for a tooltip. Run acts only on the
	/// frame the counter equals this value, so there is one lookup per still period.
	/// </summary>
	public const int MAXTIMERSINMOVERRATONTOOLTIP = 20;
	public const int MARCOTOOLTIP = 4;
	public const int OFFSET_Y_TOOLTIP = 66;
	public const int OFFSET_Y_TOOLTIP_NEGATIVO = 12;
	private enum Mode
	{
		NORMAL = 0,
		OMNICURSOR = 1
	};
	// Vars
	private bool m_bRecibidoAlgunMouseMove;

	/// <summary>
	/// Set by Init and never cleared here, so End does nothing until Init has run.
	/// </summary>
	private bool m_bOk;
	private V_CVentana m_pVentanaRaiz;
	private V_CVentana m_pVentanaCapturaRaton;
	private V_CVentana m_pVentanaCapturaTeclado;
	private V_CVentana m_pVentanaPoneElToolTip;
	private int m_iTimerSinMoverElRaton;

	private string m_pszToolTip;
	private int m_iVueltasImposiblePosibleResetToolTip;

	private COmniCursor m_pOmniCursor;
	private Mode m_Modo;
	// Metodos
	public V_CGestor()
	{
		m_bOk = false;
	}

	/// <summary>
	/// End runs first, so a repeated Init releases any OS mouse capture left from before the fields
	/// are cleared.
	/// </summary>
	public int Init()
	{
		End();
		m_pVentanaRaiz = null;
		m_pVentanaCapturaRaton = null;
		m_pVentanaCapturaTeclado = null;
		m_pszToolTip = null;
		m_pOmniCursor = null;
		m_iVueltasImposiblePosibleResetToolTip = 0;

		m_Modo = Mode.NORMAL;

		m_bOk = true;

		m_bRecibidoAlgunMouseMove = false;
		m_iTimerSinMoverElRaton = 0;
		m_pVentanaPoneElToolTip = null;

		return 0;
	}

	/// <summary>
	/// Leaves m_bOk, the omni-cursor and the tooltip window untouched, so IsOk stays true after
	/// End.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			if (m_pVentanaCapturaRaton != null)
			{
				Globals.g_pGestorAplicacion.Windows_ReleaseCapture();
			}

			m_pVentanaRaiz = null;
			m_pVentanaCapturaRaton = null;
			m_pVentanaCapturaTeclado = null;
			m_pszToolTip = null;
		}
	}

	public bool IsOk()
	{
		return (m_bOk);
	}

	/// <summary>
	/// The new root is told which manager owns it. Passing null clears the root without notifying
	/// the old one.
	/// </summary>
	public void PonVentanaRaiz(V_CVentana pv)
	{
		m_pVentanaRaiz = pv;

		if (m_pVentanaRaiz != null)
		{
			m_pVentanaRaiz.NotificaInsertadaEnGestor(this);
		}
	}

	public V_CVentana GetVentanaRaiz()
	{
		return (m_pVentanaRaiz);
	}

	public V_CVentana GetVentanaBajoCursor(int x, int y)
	{
		V_CVentana prv = null;
		if (m_pVentanaRaiz != null)
		{
			prv = m_pVentanaRaiz.BuscaVentanaHija(x, y);
		}
		return (prv);
	}

	public void Run()
	{
		if (m_iVueltasImposiblePosibleResetToolTip > 0)
		{
			m_iVueltasImposiblePosibleResetToolTip--;
		}

		if (m_pVentanaRaiz != null)
		{
			m_iTimerSinMoverElRaton++;

			if (m_iTimerSinMoverElRaton == MAXTIMERSINMOVERRATONTOOLTIP)
			{
				int x = 0;
				int y = 0;

				if (Globals.g_pGestorAplicacion.GetMousePos(ref x, ref y))
				{
					V_CVentana v = m_pVentanaRaiz.BuscaVentanaHija(x, y);

					if (v != null)
					{
						string pszToolTip = v.GetToolTip(x, y);

						// Only windows whose exact runtime type is CVentanaVisorMundo get a
						// delayed tooltip; subclasses fail this equality test.
						if (pszToolTip != null && pszToolTip != "" && v.GetType() == typeof(CVentanaVisorMundo))
						{
							SetToolTip(pszToolTip, v);
						}
					}
				}
			}

			// The active-window update runs before the tree's own Run on every frame.
			m_pVentanaRaiz.ActualizaPosibleCambioVentanaActiva();
			m_pVentanaRaiz.Run();
		}
	}

	public void Draw(CRenderContext prc)
	{
		if (m_pVentanaRaiz != null)
		{
			m_pVentanaRaiz.Draw(prc);
		}

		if (Globals.g_pGestorEventos != null && m_pszToolTip != null)
		{
			DrawToolTip(prc);
		}
	}

	public bool NotificaEventoInputTeclado(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
	{
		bool bYaTratadoEvento = false;
		if (m_pVentanaRaiz != null)
		{
			if (m_pVentanaCapturaTeclado != null)
			{
				m_pVentanaCapturaTeclado.EvTeclado(Modo, pEvInput);
				bYaTratadoEvento = true;
			}
			else
			{
				// Shortcuts are looked up only on a KEYDOWN that is not a repeat and has modifier
				// state 4. If no window claims the shortcut, the root still receives the event as
				// ordinary input.
				if (pEvInput.ModifKeyState == 4 &&
					!pEvInput.Keyboard.bRepeticion &&
					pEvInput.Tipo == TEvInput.TTipo.KEYDOWN)
				{
					bYaTratadoEvento = m_pVentanaRaiz.RespondesAShortCut(Modo, (int)pEvInput.Keyboard.nKeyCode);
				}

				if (!bYaTratadoEvento)
				{
					bYaTratadoEvento = m_pVentanaRaiz.EvTeclado(Modo, pEvInput);

				}
			}
		}
		return bYaTratadoEvento;
	}

	public void NotificaEventoInputRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
	{
		// A fast-tooltip omni-cursor sets the counter one short of the limit, so the next Run
		// reaches the limit and looks for a tooltip. Otherwise, any mouse event restarts the
		// delay.
		if (m_pOmniCursor != null && m_pOmniCursor.ToolTipRapido() == true)
		{
			m_iTimerSinMoverElRaton = MAXTIMERSINMOVERRATONTOOLTIP - 1;
		}
		else
		{
			m_iTimerSinMoverElRaton = 0;
		}

		// A mouse move hides an active tooltip only after the protection countdown has run out and
		// when no console interaction instance exists.
		if (m_iVueltasImposiblePosibleResetToolTip == 0)
		{
			if (pEvInput.Tipo == TEvInput.TTipo.MOUSEMOVE)
			{
				if (ConsoleInteractionHandler.Instance == null)
				{
					if (HudComponents.Instance().tooltip.gameObject.activeInHierarchy)
					{
						SetToolTip(null, null);
					}
				}

			}
		}

		switch (m_Modo)
		{
			case Mode.NORMAL:
				if (m_pVentanaRaiz != null)
				{
					if (m_pVentanaCapturaRaton != null)
					{
						m_pVentanaCapturaRaton.EvRaton(Modo, pEvInput);
					}
					else
					{
						// Without capture, events outside the root's area are dropped.
						if (m_pVentanaRaiz.Contiene(pEvInput.Mouse.x, pEvInput.Mouse.y))
						{
							m_pVentanaRaiz.EvRaton(Modo, pEvInput);
						}
					}
				}
				break;
			case Mode.OMNICURSOR:
				if (m_pOmniCursor != null && m_pVentanaRaiz != null)
				{
					m_pOmniCursor.NotificaEventoInput(Modo, m_pVentanaRaiz, pEvInput);
				}
				break;
		}
	}

	public void NotificaEventoInputJoystick(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
	{
		if (m_pVentanaRaiz != null)
		{
			m_pVentanaRaiz.EvJoystick(Modo, pEvInput);
		}
	}

	public void NotificaEventoMouseOut()
	{
		if (m_pVentanaRaiz != null)
		{
			m_pVentanaRaiz.EvPierdeCursor();
		}
	}

	public void NotificaEventoCaptureChanged()
	{
		if (m_pVentanaCapturaRaton != null)
		{
			m_pVentanaCapturaRaton.EvCapturaRatonPerdida();
		}
	}

	public void PostEventoInputTeclado()
	{
	}

	public CursorGrafico.Val GetCursorDeseado()
	{
		CursorGrafico.Val cursorVal = CursorGrafico.Val.DEFECTO;

		switch (m_Modo)
		{
			case Mode.NORMAL:
				if (m_pVentanaRaiz != null)
				{
					cursorVal = m_pVentanaRaiz.GetCursorDeseado();
				}
				break;
			case Mode.OMNICURSOR:
				if (m_pOmniCursor != null)
				{
					cursorVal = m_pOmniCursor.GetCursorDeseado();
				}
				break;
		}
		return cursorVal;
	}

	/// <summary>
	/// OS capture is requested only when no window held capture before. When capture moves between
	/// windows, the previous owner gets EvCapturaRatonPerdida and OS capture is kept.
	/// </summary>
	public void SetCapturaRaton(V_CVentana pVentanaHija)
	{
		if (pVentanaHija != m_pVentanaCapturaRaton)
		{
			if (m_pVentanaCapturaRaton != null)
			{
				m_pVentanaCapturaRaton.EvCapturaRatonPerdida();
				m_pVentanaCapturaRaton = null;
			}
			else
			{
				Globals.g_pGestorAplicacion.Windows_SetCapture();
			}

			m_pVentanaCapturaRaton = pVentanaHija;
		}
	}

	/// <summary>
	/// Acts only when p is the current owner. Calling it with null while nothing is captured still
	/// calls Windows_ReleaseCapture.
	/// </summary>
	public void SueltaCapturaRaton(V_CVentana p)
	{
		if (m_pVentanaCapturaRaton == p)
		{
			if (m_pVentanaCapturaRaton != null)
			{
				m_pVentanaCapturaRaton.EvCapturaRatonPerdida();
			}

			m_pVentanaCapturaRaton = null;
			Globals.g_pGestorAplicacion.Windows_ReleaseCapture();
		}
	}

	public void SueltaCapturaRaton()
	{
		SueltaCapturaRaton(m_pVentanaCapturaRaton);
	}

	/// <summary>
	/// Unlike mouse capture, there is no OS-level call here; the old owner is notified before being
	/// replaced.
	/// </summary>
	public void SetCapturaTeclado(V_CVentana pVentanaHija)
	{
		if (pVentanaHija != m_pVentanaCapturaTeclado)
		{
			if (m_pVentanaCapturaTeclado != null)
			{
				m_pVentanaCapturaTeclado.EvCapturaTecladoPerdida();
				m_pVentanaCapturaTeclado = null;
			}

			m_pVentanaCapturaTeclado = pVentanaHija;
		}
	}

	public void SueltaCapturaTeclado()
	{
		if (m_pVentanaCapturaTeclado != null)
		{
			m_pVentanaCapturaTeclado.EvCapturaTecladoPerdida();
		}
		m_pVentanaCapturaTeclado = null;
	}

	/// <summary>
	/// Non-empty text always replaces the tooltip and restarts the protection countdown. Null or
	/// empty text hides it only when the caller is the window that set it, when the window passed
	/// is null, or when no window is recorded, so one window cannot hide another's tooltip.
	/// </summary>
	public void SetToolTip(string pszToolTip, V_CVentana pVentanaPoneElToolTip)
	{
		if (pszToolTip != null && pszToolTip != "")
		{
			m_pszToolTip = pszToolTip;
			m_pVentanaPoneElToolTip = pVentanaPoneElToolTip;
			m_iVueltasImposiblePosibleResetToolTip = VUELTASIMPOSIBLEPOSIBLERESETTOOLTIP;
			HudComponents.Instance().ToogleTooltip(true, m_pszToolTip);
		}
		else
		{
			if (m_pVentanaPoneElToolTip == pVentanaPoneElToolTip || pVentanaPoneElToolTip == null || m_pVentanaPoneElToolTip == null)
			{
				m_pszToolTip = null;
				HudComponents.Instance().ToogleTooltip(false,"");
			}
		}
	}

	/// <summary>
	/// Setting an omni-cursor sends mouse routing and cursor queries to it; null restores normal
	/// routing.
	/// </summary>
	public void SetOmniCursor(COmniCursor pOmniCursor)
	{
		if (pOmniCursor != null)
		{
			m_Modo = Mode.OMNICURSOR;
		}
		else
		{
			m_Modo = Mode.NORMAL;
		}

		m_pOmniCursor = pOmniCursor;
	}

	/// <summary>
	/// Skipped while a window holds mouse capture, and does nothing in omni-cursor mode.
	/// </summary>
	public void ActualizaPosibleCambioVentanaActiva()
	{
		switch (m_Modo)
		{
			case Mode.NORMAL:
				if (m_pVentanaCapturaRaton == null && m_pVentanaRaiz != null)
				{
					m_pVentanaRaiz.ActualizaPosibleCambioVentanaActiva();
				}
				break;
		}
	}

	public bool IsTecladoCaptured()
	{
		if (m_pVentanaCapturaTeclado != null)
			return true;
		return false;
	}

	public bool HasRecibidoAlgunMouseMove()
	{
		return m_bRecibidoAlgunMouseMove;
	}

	public void NotificaHasRecibidoUnMouseMove()
	{
		m_bRecibidoAlgunMouseMove = true;
	}


	/// <summary>
	/// Drops every reference the manager holds to a window being removed, and releases OS capture
	/// if that window had the mouse. Keyboard capture is cleared without calling
	/// EvCapturaTecladoPerdida.
	/// </summary>
	public void NotificaVentanaSacada(V_CVentana pv)
	{
		if (m_pVentanaCapturaRaton != null)
		{
			if (m_pVentanaCapturaRaton == pv)
			{
				m_pVentanaCapturaRaton = null;
				Globals.g_pGestorAplicacion.Windows_ReleaseCapture();
			}
		}
		if (m_pVentanaCapturaTeclado != null && m_pVentanaCapturaTeclado == pv)
		{
			m_pVentanaCapturaTeclado = null;
		}
		if (m_pVentanaPoneElToolTip == pv)
		{
			m_pVentanaPoneElToolTip = null;
		}
	}

	// HELPER
	private void DrawToolTip(CRenderContext prc)
	{
	}

}
