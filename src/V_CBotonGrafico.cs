/// <summary>
/// A window that acts as a clickable image button. Left clicks, left double clicks, shortcut
/// presses and Ev_Pulsada all send command 1 to the parent window through OnCommand, and right
/// clicks send command 2; with no parent, nothing is sent. The assigned bitmap drives both sizing
/// and hit testing. SetPosAndSize and SetPosCenterAndSize fall back to 10x10 when there is no
/// bitmap, and Contiene treats transparent texels as outside unless texel checks were turned off.
/// Cursor enter and leave, and external selection and deselection, keep m_bCursorDentro in step.
/// </summary>
public class V_CBotonGrafico : V_CVentana
{
	// Vars
	protected bool m_bCursorDentro;
	protected bool m_bPintaNormal;
	/// <summary>
	/// When true, Contiene uses the plain rectangle test even when a bitmap is set.
	/// </summary>
	protected bool m_bNoControlarTexel;
	protected CBitmap m_pBitmap;
	protected bool m_bPintarTransparente;

	// Metodos
	public V_CBotonGrafico()
	{
	}
	/// <summary>
	/// End runs first, so a second Init starts from a clean window. The two flags are stored
	/// whatever base.Init returns, but cursor, bitmap and transparency state are reset only when it
	/// returns 0.
	/// </summary>
	public int Init(bool _bPintaNormal = true, bool _bNoControlarTexel = false)
	{
		End();
		int rval = base.Init(0, null, TRect.Zero);
		m_bPintaNormal = _bPintaNormal;
		m_bNoControlarTexel = _bNoControlarTexel;
		
		if (rval == 0)
		{
			m_bCursorDentro = false;
			m_pBitmap = null;
			m_bPintarTransparente = false;
		}
		return rval;
	}
	public override void End()
	{
		base.End();
	}

	public void SetBitmap(CBitmap pBitmap)
	{
		m_pBitmap = pBitmap;
	}

	/// <summary>
	/// Both click variants of a button map to the same command id, and the event still reaches the
	/// base handler after the parent has been notified.
	/// </summary>
	public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEv)
	{
		if (pEv.Tipo == TEvInput.TTipo.LEFTCLICK ||
			 pEv.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
		{
			if (GetPadre() != null)
			{
				GetPadre().OnCommand(this, 1, 0);
			}
		}
		if (pEv.Tipo == TEvInput.TTipo.RIGHTCLICK ||
			 pEv.Tipo == TEvInput.TTipo.RIGHTDOUBLECLICK)
		{
			if (GetPadre() != null)
			{
				GetPadre().OnCommand(this, 2, 0);
			}
		}
		base.EvRaton(Modo, pEv);
	}

	public override void EvGanaCursor()
	{
		m_bCursorDentro = true;
		base.EvGanaCursor();
	}

	public override void EvPierdeCursor()
	{
		m_bCursorDentro = false;
		base.EvPierdeCursor();
	}

	public override void Draw(CRenderContext prc)
	{

	}

	public void SetPosCenterAndSize(int XCenter, int YCenter)
	{
		TRect rect = new TRect();
		uint uWidth, uHeight;
		if (m_pBitmap != null)
		{
			uWidth = m_pBitmap.GetWidth();
			uHeight = m_pBitmap.GetHeight();
		}
		else
		{
			uWidth = 10;
			uHeight = 10;
		}

		// Integer halving places the rect around the centre. For example, a 10x6 bitmap centred at
		// (100, 50) gives a rect at (95, 47) sized 10x6.
		GlobalMembers.SetRect(ref rect, XCenter - (int)(uWidth / 2), YCenter - (int)(uHeight / 2), (int)uWidth, (int)uHeight);
		V_SetRect(rect);
	}

	public void SetPosAndSize(int XPos, int YPos)
	{
		TRect rect = new TRect();
		uint uWidth, uHeight;
		if (m_pBitmap != null)
		{
			uWidth = m_pBitmap.GetWidth();
			uHeight = m_pBitmap.GetHeight();
		}
		else
		{
			uWidth = 10;
			uHeight = 10;
		}

		GlobalMembers.SetRect(ref rect, XPos, YPos, (int)uWidth, (int)uHeight);
		V_SetRect(rect);
	}

	protected override void DesSeleccionadaExternamente()
	{
		m_bCursorDentro = false;
		base.DesSeleccionadaExternamente();
	}

	protected override void SeleccionadaExternamente()
	{
		m_bCursorDentro = true;
		base.SeleccionadaExternamente();
	}
	public void SetPintarTransparente(bool _bPintarTransparente)
	{
		m_bPintarTransparente = _bPintarTransparente;
	}
	public override bool Contiene(int x, int y)
	{
		if (m_pBitmap != null && m_bNoControlarTexel == false)
		{
			TRect r = V_GetRect();
			// The point is made relative to the window's top-left corner so that it can index the
			// bitmap's texels directly.
			x -= r.x;
			y -= r.y;
			return !m_pBitmap.EsTexelTransparente((uint)x, (uint)y);
		}
		else
			return GlobalMembers.RectContains(m_rect, x, y);
	}

	/// <summary>
	/// A shortcut is handled like a left click: the parent receives command 1.
	/// </summary>
	public override void ProcesaShortCut(ModosAplicacionEventos.Val Modo)
	{
		if (GetPadre() != null)
		{
			GetPadre().OnCommand(this, 1, 0);
		}
	}

	public override void Ev_Pulsada()
	{
		if (GetPadre() != null)
		{
			GetPadre().OnCommand(this, 1, 0);
		}
	}
	/// <summary>
	/// Returns the character after the first '&amp;' as its code, or -1 for null text or no usable
	/// '&amp;'. For example, "&amp;Salir" gives 'S' (83). A trailing '&amp;' is never matched,
	/// because the loop stops one short of the end.
	/// </summary>
	protected int FindShortCut(string pszTitulo)
	{
		if (pszTitulo != null)
		{
			for (int i = 0; i < pszTitulo.Length - 1; i++)
			{
				if (pszTitulo[i] == '&')
				{
					return pszTitulo[i + 1];
				}
			}
		}

		return (-1);
	}
}
