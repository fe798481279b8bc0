/// <summary>
/// Shows a full-screen modal window while a reply to an exchange proposal between two CBicho is
/// pending, with only a cancel button. Init covers the game's video mode at weight 9999, and Attach
/// sets the two characters. When the window is inserted under a parent, it loads its graphics the
/// first time and captures mouse and keyboard; removal or End releases them. A right click, Enter,
/// Esc, or a left press and release both inside the cancel bitmap send
/// V_CANCELA_PROPUESTA_INTERCAMBIO through the origin character's sub-interface. Attach must come
/// before insertion, because the face bitmaps are chosen from the two characters.
/// </summary>
public class V_CVentanaEsperaRespuestaPeticion : V_CVentana
{
	private const int MAX_PESO = 9999;

	private const int MARGEN_INFERIOR = 15;

	private const int MARGEN_LATERAL = 20;

	private CGraphicsResourceLibrary m_pResLibCaras;

	private CGraphicsResourceLibrary m_pResLibFondos;

	private CBitmap m_pBitmapFondo;

	private CBitmap m_pBitmapCancelar;

	private CBitmap m_pBitmapCancelarPulsado;

	private CBitmap m_pBitmapCaraDerecha;

	private CBitmap m_pBitmapCaraIzquierda;

	private int m_iPosX_BitmapFondo;

	private int m_iPosY_BitmapFondo;

	private int m_iPosX_BitmapCancelar;

	private int m_iPosY_BitmapCancelar;

	private int m_iPosX_BitmapCaraDerecha;

	private int m_iPosY_BitmapCaraDerecha;

	private int m_iPosX_BitmapCaraIzquierda;

	private int m_iPosY_BitmapCaraIzquierda;

	private bool m_bBotonSeleccionado;

	private bool m_bCancelarPulsado;

	private bool m_bPulsado;

	private CBicho m_pAliadoOrigen;

	private CBicho m_pAliadoDestino;

	public V_CVentanaEsperaRespuestaPeticion()
	{
	}

	public int Init()
	{
		// End first releases any earlier state and input capture before BorraVars resets the
		// fields.
		End();
		BorraVars();
		TRect iRect = default(TRect);
		iRect.w = (int)Globals.g_pPreferencias.GetSizeXModoVideoJuego();
		iRect.h = (int)Globals.g_pPreferencias.GetSizeYModoVideoJuego();
		iRect.x = 0;
		iRect.y = 0;
		// The base result is not checked here; the return value follows IsOk.
		base.Init(9999, "VENTANA_PETICION_INVENTARIO", iRect);
		return (!IsOk()) ? 1 : 0;
	}

	public void Attach(CBicho pAliadoOrigen, CBicho pAliadoDestino)
	{
		m_pAliadoOrigen = pAliadoOrigen;
		m_pAliadoDestino = pAliadoDestino;
	}

	public override void End()
	{
		if (m_bOk)
		{
			// Releases the capture taken in NotificaInsertadaEnVentana before the fields are
			// dropped.
			GetGestor().SueltaCapturaRaton();
			GetGestor().SueltaCapturaTeclado();
			LiberaVars();
			base.End();
		}
	}

	public override void Draw(CRenderContext prc)
	{
	}

	public override void OnCommand(V_CVentana pVentanaHijaNotificadora, uint nCommand, uint uParam)
	{
	}

	public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEv)
	{
		switch (pEv.Tipo)
		{
		case TEvInput.TTipo.RIGHTCLICK:
			Cancelar();
			break;
		case TEvInput.TTipo.LEFTCLICK:
			// m_bPulsado is set before the hit test, so a press inside the button marks it
			// pressed. MOUSEMOVE re-tests the position, so sliding off clears the mark and sliding
			// back sets it again.
			m_bPulsado = true;
			CalculaPulsacion(pEv);
			break;
		case TEvInput.TTipo.LEFTUNCLICK:
			CalculaPulsacion(pEv);
			// Cancels only if the release also falls inside the button.
			if (m_bCancelarPulsado)
			{
				Cancelar();
			}
			m_bPulsado = false;
			break;
		case TEvInput.TTipo.MOUSEMOVE:
			CalculaPulsacion(pEv);
			break;
		default:
			base.EvRaton(Modo, pEv);
			break;
		}
	}

	public override bool EvTeclado(ModosAplicacionEventos.Val Modo, TEvInput pEv)
	{
		bool result = false;
		// Only modifier-free key presses count; Enter and Esc both cancel and report the key as
		// handled.
		if (pEv.Tipo == TEvInput.TTipo.KEYDOWN && pEv.ModifKeyState == ModifKey.MK_NONE)
		{
			Base.KEY nKeyCode = pEv.Keyboard.nKeyCode;
			if (nKeyCode == Base.KEY.KEY_ENTER || nKeyCode == Base.KEY.KEY_ESC)
			{
				Cancelar();
				result = true;
			}
		}
		return result;
	}

	public override void EvGanaCursor()
	{
		base.EvGanaCursor();
	}

	public override void EvPierdeCursor()
	{
		base.EvPierdeCursor();
	}

	public override void NotificaInsertadaEnVentana(V_CVentana pVentanaPadre)
	{
		// A null parent means the window was removed, so input capture is released.
		if (pVentanaPadre != null)
		{
			base.NotificaInsertadaEnVentana(pVentanaPadre);
			// Graphics are loaded before capture starts, so Draw and CalculaPulsacion have bitmaps
			// once input arrives.
			InicializarRecursosGraficosSiNecesario();
			GetGestor().SetCapturaRaton(this);
			GetGestor().SetCapturaTeclado(this);
		}
		else
		{
			GetGestor().SueltaCapturaRaton();
			GetGestor().SueltaCapturaTeclado();
		}
	}

	private void BorraVars()
	{
		m_pResLibCaras = (m_pResLibFondos = null);
		CBitmap cBitmap = null;
		m_pBitmapCaraIzquierda = null;
		m_pBitmapCancelar = (m_pBitmapCancelarPulsado = (m_pBitmapFondo = (m_pBitmapCaraDerecha = cBitmap)));
		m_iPosX_BitmapFondo = (m_iPosY_BitmapFondo = (m_iPosX_BitmapCancelar = (m_iPosY_BitmapCancelar = 0)));
		m_pAliadoOrigen = (m_pAliadoDestino = null);
		m_bBotonSeleccionado = (m_bCancelarPulsado = (m_bPulsado = false));
	}

	private void LiberaVars()
	{
		m_pResLibCaras = null;
		m_pResLibFondos = null;
	}

	private void Cancelar()
	{
		Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pAliadoDestino);
		// The order goes through the sub-interface found for m_pAliadoOrigen, so that character
		// must have one.
		CSubInterfaz cSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(m_pAliadoOrigen);
		TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
		tOrdenUsuario.RellenaValoresPorDefecto();
		tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO;
		cSubInterfaz.MandaOrden(tOrdenUsuario, false);
	}

	private void InicializarRecursosGraficosSiNecesario()
	{
		// A non-null m_pResLibFondos marks the resources as loaded, so reinsertion reuses them;
		// BorraVars and LiberaVars clear it so the next insertion reloads.
		if (m_pResLibFondos != null)
		{
			return;
		}
		m_pResLibFondos = new CGraphicsResourceLibrary();
		m_pResLibCaras = new CGraphicsResourceLibrary();
		m_pResLibFondos.Init("DATA\\MENUS\\CONFIRMACION.GRL");
		m_pResLibCaras.Init("DATA\\INTERFAZ\\CARASSELECC.GRL");
		m_pBitmapFondo = m_pResLibFondos.GetBitmapByName("VEntanaPopUp");
		m_pBitmapCancelar = m_pResLibFondos.GetBitmapByName("No1");
		m_pBitmapCancelarPulsado = m_pResLibFondos.GetBitmapByName("No2");
		m_pBitmapCaraDerecha = m_pResLibCaras.GetBitmapByName(Misc.GetNombreCaraComandoPorBicho(m_pAliadoOrigen));
		m_pBitmapCaraIzquierda = m_pResLibCaras.GetBitmapByName(Misc.GetNombreCaraComandoPorBicho(m_pAliadoDestino));
		int iMitadAnchoFondo = (int)(m_pBitmapFondo.GetWidth() / 2u);
		int iMitadAltoFondo = (int)(m_pBitmapFondo.GetHeight() / 2u);
		int iMitadAltoCaraDer = (int)(m_pBitmapCaraDerecha.GetHeight() / 2u);
		int iMitadAltoCaraIzq = (int)(m_pBitmapCaraIzquierda.GetHeight() / 2u);
		// Centres the background on the screen: an 800×600 mode with a 300×200 background gives
		// (250, 200).
		m_iPosX_BitmapFondo = (int)(Globals.g_pPreferencias.GetSizeXModoVideoJuego() / 2u - iMitadAnchoFondo);
		m_iPosY_BitmapFondo = (int)(Globals.g_pPreferencias.GetSizeYModoVideoJuego() / 2u - iMitadAltoFondo);
		int iYBordeInferiorFondo = (int)(m_iPosY_BitmapFondo + (long)((ulong)m_pBitmapFondo.GetHeight()));
		m_iPosX_BitmapCancelar = (int)(m_iPosX_BitmapFondo + iMitadAnchoFondo - (long)((ulong)(m_pBitmapCancelar.GetWidth() / 2u)));
		// Centres the button horizontally on the background, 15 pixels above its bottom edge. A
		// background bottom at 400 with a 40-high button gives y 345.
		m_iPosY_BitmapCancelar = (int)(iYBordeInferiorFondo - 15 - (long)((ulong)m_pBitmapCancelar.GetHeight()));
		// The faces sit 20 pixels in from the background's side edges and are centred vertically
		// on it.
		m_iPosX_BitmapCaraDerecha = m_iPosX_BitmapFondo + 20;
		m_iPosY_BitmapCaraDerecha = m_iPosY_BitmapFondo + iMitadAltoFondo - iMitadAltoCaraDer;
		m_iPosX_BitmapCaraIzquierda = (int)(m_iPosX_BitmapFondo + (long)((ulong)m_pBitmapFondo.GetWidth()) - 20L - (long)((ulong)m_pBitmapCaraDerecha.GetWidth()));
		m_iPosY_BitmapCaraIzquierda = m_iPosY_BitmapFondo + iMitadAltoFondo - iMitadAltoCaraIzq;
	}

	private void CalculaPulsacion(TEvInput pEv)
	{
		m_bCancelarPulsado = false;
		// The bounds are strict, so the button's edge pixels do not count, and a hit registers
		// only while the left button is held.
		if (m_bPulsado && pEv.Mouse.x > m_iPosX_BitmapCancelar && pEv.Mouse.x < (int)(m_iPosX_BitmapCancelar + (long)((ulong)m_pBitmapCancelar.GetWidth())) && pEv.Mouse.y > m_iPosY_BitmapCancelar && pEv.Mouse.y < (int)(m_iPosY_BitmapCancelar + (long)((ulong)m_pBitmapCancelar.GetHeight())))
		{
			m_bCancelarPulsado = true;
		}
	}
}
