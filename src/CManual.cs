/*
 * Loads an in-game manual into pages (TInfoManual), each an ordered list of bitmap, line and
 * formatted-text tokens, and runs the screen that shows them through a window manager with four
 * graphic buttons. Init parses MANUAL.TXT once, while every entry into the mode saves the world
 * viewers' state, rebuilds the objectives page from the mission's MSB data and reloads the current
 * page. Paging uses the arrow keys or buttons, and a left click is mapped to a line slot of one of
 * two fixed line tables, then to a token's link. Clicking an objective copies its viewer
 * placements, target, map point and extra link into shared fields of the global manual. The
 * notebook page then reads those fields to build a map bitmap with a pointer and to point the
 * viewers, and leaving the mode restores the saved viewer state.
 */
using System;
using UnityEngine;

public class CManual
{
	/// <summary>
	/// Stored by SetModo together with the section name and returned by GetModeOrigin; this class
	/// itself only ever passes Manual.
	/// </summary>
	public enum Origin
	{
		HUD,
		Bicho,
		Help,
		Manual
	}

	/// <summary>
	/// Camera state taken on entering the mode: camera n gets angle n×90, factors default to 0.1
	/// and offsets to 0; InsertaInfoIntendencia then overwrites factors, offsets and bVioleta from
	/// the mission's LIBRETA block for that camera.
	/// </summary>
	public class TInfoCamaraActual
	{
		public int iAngulo;

		public int iCamara;

		public float fFactorX;

		public float fFactorY;

		public int OffsetX;

		public int OffsetY;

		public bool bVioleta;
	}

	/// <summary>
	/// A world viewer placement (scenario id, centre, camera, tilt, rotation, zoom) that objectives
	/// carry and the manual applies to viewer windows; bInicializado false means no placement, and
	/// the consumers here check it before applying one.
	/// </summary>
	public class TPosVisorLibreta
	{
		public int nEscenario;

		public TVector3 vCenter;

		public int iCamara;

		public float fInclinacion;

		public float fAngulo;

		public float fZoom;

		public bool bInicializado;

		public TPosVisorLibreta(int _nEscenario, TVector3 _vCenter, int _iCamara, float _fInclinacion, float _fAngulo, float _fZoom)
		{
			nEscenario = _nEscenario;
			vCenter = _vCenter;
			iCamara = _iCamara;
			fInclinacion = _fInclinacion;
			fAngulo = _fAngulo;
			fZoom = _fZoom;
			bInicializado = true;
		}

		/// <summary>
		/// A default-built placement is unset until LoadMsbPosVisor or CopyFrom fills it.
		/// </summary>
		public TPosVisorLibreta()
		{
			bInicializado = false;
		}

		/// <summary>
		/// Copies field values into this existing instance, so the holder keeps its own object
		/// while its values follow the source.
		/// </summary>
		public void CopyFrom(TPosVisorLibreta aSrc)
		{
			nEscenario = aSrc.nEscenario;
			vCenter = aSrc.vCenter;
			iCamara = aSrc.iCamara;
			fInclinacion = aSrc.fInclinacion;
			fAngulo = aSrc.fAngulo;
			fZoom = aSrc.fZoom;
			bInicializado = aSrc.bInicializado;
		}
	}

	/// <summary>
	/// One text line slot of a line table: x and y are relative to the manual origin, and Desp
	/// moves the hit rectangle's left edge right while narrowing it by the same amount (see
	/// CalculateLineaContieneCursor).
	/// </summary>
	public class TPosLibreta
	{
		public int x;

		public int y;

		public int Desp;
	}

	/// <summary>
	/// Base of all page tokens: pszLink is the section a click on the token opens (null for none),
	/// and TipoToken lets list walkers downcast without type tests. The virtual members do nothing
	/// here.
	/// </summary>
	public class TInfoToken
	{
		public string pszLink;

		public TTipoToken TipoToken;

		public virtual void Init(CFichero pFile, string _pszLine)
		{
		}

		public void Init(string _pszLink, TTipoToken uTipoToken)
		{
			pszLink = _pszLink;
			TipoToken = uTipoToken;
		}

		public virtual void End()
		{
			pszLink = null;
		}

		public virtual int Draw(CRenderContext prc, int iUltimaLinea)
		{
			return 0;
		}

		public virtual void CargaDatos()
		{
		}

		public virtual void DesCargaDatos()
		{
		}

		/// <summary>
		/// Returns the section to open when line iLinea is clicked, or null;
		/// TInfoManual.CompruebaClick stops at the first token returning non-null.
		/// </summary>
		public virtual string CompruebaClick(int iLinea)
		{
			return null;
		}
	}

	public class TInfoTokenBMP : TInfoToken
	{
		public string pszNombreBmp;

		public string pszNombreLibreria;

		public int xBmp;

		public int yBmp;

		/// <summary>
		/// Set only for the Ok mark placed beside achieved objectives.
		/// </summary>
		public bool bPintarEnLineaIndicada;

		/// <summary>
		/// Resolved by CargaDatos and cleared by DesCargaDatos.
		/// </summary>
		public CBitmap pBitmap;

		/// <summary>
		/// Expects at least six space-separated fields: keyword, link, bitmap name, library name,
		/// x, y. Fewer fields throw IndexOutOfRangeException and non-numeric x or y throw
		/// FormatException. E.g. "GFX ---- PIC LIB.GRL 10 20" gives no link and bitmap PIC from
		/// LIB.GRL at 10,20.
		/// </summary>
		public override void Init(CFichero pFile, string _pszLine)
		{
			string[] campos = _pszLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string palabraClave = campos[0];
			string campoLink = campos[1];
			string pszNomBmp = campos[2];
			string pszNomLibreria = campos[3];
			int x = int.Parse(campos[4]);
			int y = int.Parse(campos[5]);
			string pszLink = null;
			// A link field starting with four dashes means no link; any other text becomes the
			// link.
			if (Base.strncmp(campoLink, "----", 4) != 0)
			{
				pszLink = campoLink;
			}
			Init(pszLink, pszNomBmp, pszNomLibreria, x, y);
		}

		/// <summary>
		/// Clears pBitmap, so after any re-Init the bitmap must be fetched again through
		/// CargaDatos.
		/// </summary>
		public void Init(string _pszLink, string _pszNombreBmp, string _pszNombreLibreria, int _xBmp, int _yBmp, bool _bPintarEnLineaIndicada = false)
		{
			Init(_pszLink, TTipoToken.TOKEN_BITMAP);
			pszNombreBmp = _pszNombreBmp;
			pszNombreLibreria = _pszNombreLibreria;
			pBitmap = null;
			xBmp = _xBmp;
			yBmp = _yBmp;
			bPintarEnLineaIndicada = _bPintarEnLineaIndicada;
		}

		public override void End()
		{
			pszLink = null;
			pszNombreBmp = null;
			pszNombreLibreria = null;
		}

		public override int Draw(CRenderContext prc, int iLinea)
		{
			return 0;
		}

		/// <summary>
		/// Inserts the named library (under DATA\INTERFAZ\) into the global manual's temporary
		/// library, then looks the bitmap up there first and falls back to the static library that
		/// holds MANUAL.GRL. With a null bitmap name pBitmap is left as it was. Relies on
		/// Globals.g_pManual being set.
		/// </summary>
		public override void CargaDatos()
		{
			if (pszNombreBmp != null)
			{
				if (pszNombreLibreria != null)
				{
					string rutaLibreria = string.Format("{0}{1}", "DATA\\INTERFAZ\\", pszNombreLibreria);
					Globals.g_pManual.m_pResourceLibraryTemporal.InsertaGraphicsResourceLibrary(rutaLibreria);
				}
				pBitmap = Globals.g_pManual.m_pResourceLibraryTemporal.GetBitmapByName(pszNombreBmp);
				if (pBitmap == null)
				{
					pBitmap = Globals.g_pManual.m_pResourceLibraryStatic.GetBitmapByName(pszNombreBmp);
				}
			}
		}

		/// <summary>
		/// Only drops the reference; the temporary library holding the bitmap is ended separately
		/// when the mode is left.
		/// </summary>
		public override void DesCargaDatos()
		{
			pBitmap = null;
		}
	}

	public class TInfoTokenLinea : TInfoToken
	{
		public TVector2 Pos1;

		public TVector2 Pos2;

		public void Init(string _pszLink, TVector2 _Pos1, TVector2 _Pos2)
		{
			Init(_pszLink, TTipoToken.TOKEN_LINEA);
			Pos1 = _Pos1;
			Pos2 = _Pos2;
		}

		public override int Draw(CRenderContext prc, int iLinea)
		{
			return 0;
		}
	}

	/// <summary>
	/// A block of text placed from a starting line slot (iLinea), optionally centred and indented
	/// by iSangria; with a link, every line it spans is clickable.
	/// </summary>
	public class TInfoTokenTextoFormateado : TInfoToken
	{
		public string pszTexto;

		public int iLinea;

		public bool bCentrado;

		public int iSangria;

		/// <summary>
		/// Reads the header "keyword link line centred" from _pszLine, then consumes file lines up
		/// to ENDTEXTFMT. Text inside double quotes is kept, text outside quotes is gathered as a
		/// command. E.g. lines "Press", #key K, "to go" give "Press " after the first quote pair;
		/// at the next opening quote, #key K is replaced by K's binding text B, and the result is
		/// "Press Bto go".
		/// </summary>
		public override void Init(CFichero pFile, string _pszLine)
		{
			string[] campos = _pszLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			_ = campos[0];
			string campoLink = campos[1];
			int iLin = int.Parse(campos[2]);
			int iCentrado = int.Parse(campos[3]);
			string pszLink = null;
			if (Base.strncmp(campoLink, "----", 4) != 0)
			{
				pszLink = campoLink;
			}
			string pBuffer_AInsertar = "";
			string pBuffer_TextoToken = "";
			bool bFin = false;
			bool bEntreComillas = false;
			while (!pFile.Eof() && !bFin)
			{
				string lineaFichero;
				// Skips blank lines; at end of file the line can stay empty.
				for (lineaFichero = ""; !pFile.Eof() && lineaFichero.Length == 0; lineaFichero = pFile.ReadLn())
				{
				}
				// ENDTEXTFMT ends the block; continue re-tests the loop condition, which then
				// exits.
				if (Base.strncmp(lineaFichero, "ENDTEXTFMT", 10) == 0)
				{
					bFin = true;
					continue;
				}
				int i = 0;
				// A quoted string running on from the previous file line gets a joining space.
				if (bEntreComillas && lineaFichero[i] != '"')
				{
					pBuffer_AInsertar += " ";
				}
				for (; i < lineaFichero.Length; i++)
				{
					if (lineaFichero[i] == '"')
					{
						// Closing quote: adds a separating space and clears the command text,
						// which was already expanded when the quote opened, so it is not expanded
						// twice.
						if (bEntreComillas)
						{
							pBuffer_AInsertar += " ";
							pBuffer_TextoToken = "";
						}
						else if (pBuffer_TextoToken.Length > 0)
						{
							string pBuffer_AInsertar2 = "";
							ProcesaTokenEntreComillas(pBuffer_TextoToken, ref pBuffer_AInsertar2);
							pBuffer_AInsertar += pBuffer_AInsertar2;
						}
						bEntreComillas = !bEntreComillas;
					}
					else if (bEntreComillas)
					{
						pBuffer_AInsertar += lineaFichero[i].ToString();
					}
					else
					{
						pBuffer_TextoToken += lineaFichero[i].ToString();
					}
				}
			}
			// Trims the trailing space left by the last closing quote; any non-zero centred field
			// sets bCentrado.
			Init(pszLink, pBuffer_AInsertar.TrimEnd(' '), iLin, (iCentrado != 0) ? true : false);
		}

		/// <summary>
		/// Parses the block and places it using the running line counter, then returns the counter
		/// for the next block. Only unlinked blocks use the counter. With a positive line field the
		/// block starts at the counter, which then advances by its line count. Otherwise the block
		/// keeps its field, and the counter advances only by the lines beyond two. E.g. counter 2,
		/// field 1, three lines: starts at 2, returns 5. Linked blocks keep their file line.
		/// </summary>
		public int InitWithLinea(CManual pManual, CFichero pFile, string _pszLine, int iLineTextoAcumulado)
		{
			Init(pFile, _pszLine);
			if (pszLink == null)
			{
				int numLineasTextoFormateado = pManual.GetNumLineasTextoFormateado(pszTexto, bCentrado, iSangria, iLineTextoAcumulado);
				if (iLinea > 0)
				{
					iLinea = iLineTextoAcumulado;
					if (Base.strncmp(pszTexto, "Puede ocultar", 13) == 0)
					{
						iLinea = iLineTextoAcumulado;
					}
					iLineTextoAcumulado += numLineasTextoFormateado;
				}
				else if (numLineasTextoFormateado > 2)
				{
					iLineTextoAcumulado += numLineasTextoFormateado - 2;
				}
			}
			return iLineTextoAcumulado;
		}

		/// <summary>
		/// Expands "#key NAME" into the input mapper's text for that key. Text that is not exactly
		/// two words, or whose first word isn't #key, yields an empty string; an unknown key name
		/// is inserted literally; a known key with empty binding text yields "-".
		/// </summary>
		public void ProcesaTokenEntreComillas(string pBuffer_TextoToken, ref string pBuffer_AInsertar)
		{
			pBuffer_AInsertar = "";
			string[] campos = pBuffer_TextoToken.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (campos.Length != 2)
			{
				return;
			}
			string palabraClave = campos[0];
			string p_pszJVKey = campos[1];
			if (Base.strcmp("#key", palabraClave) != 0)
			{
				return;
			}
			TJVKey p_eJVKey = CGestorJVKeys.GetEnumJVKey(p_pszJVKey);
			if (p_eJVKey == TJVKey.JVK_NINGUNA)
			{
				pBuffer_AInsertar = p_pszJVKey;
				return;
			}
			Globals.g_pGestorAplicacion.GetMapeadorInput().GetLitCombJVKey(p_eJVKey, ref pBuffer_AInsertar, 2048u, bConComillas: true);
			if (pBuffer_AInsertar.Length == 0)
			{
				pBuffer_AInsertar = "-";
			}
		}

		/// <summary>
		/// uTipoToken lets the objective subclass reuse this initialiser with its own token type.
		/// </summary>
		public void Init(string _pszLink, string _pszTexto, int _iLinea, bool _bCentrado, int _iSangria = 0, TTipoToken uTipoToken = TTipoToken.TOKEN_TEXTO_FORMATEADO)
		{
			Init(_pszLink, uTipoToken);
			pszTexto = _pszTexto;
			iLinea = _iLinea;
			bCentrado = _bCentrado;
			iSangria = _iSangria;
		}

		public override string CompruebaClick(int _iLinea)
		{
			string result = null;
			int numLineasTextoFormateado = Globals.g_pManual.GetNumLineasTextoFormateado(pszTexto, bCentrado, iSangria, iLinea);
			if (_iLinea >= iLinea && _iLinea < iLinea + numLineasTextoFormateado && pszLink != null)
			{
				result = pszLink;
			}
			return result;
		}

		public override int Draw(CRenderContext prc, int iUltimaLineaAnterior)
		{
			return 0;
		}

		public override void CargaDatos()
		{
		}

		public override void DesCargaDatos()
		{
		}
	}

	/// <summary>
	/// A world point (scenario id and centre) with the objective's text as tooltip; it is copied
	/// into the manual when an objective is clicked, and bInicializado false means none.
	/// </summary>
	public class TTarget
	{
		public int nEscenario;

		public TVector3 vCenter;

		public bool bInicializado;

		public string pszToolTip;

		public void CopyFrom(TTarget aSrc)
		{
			nEscenario = aSrc.nEscenario;
			vCenter = aSrc.vCenter;
			bInicializado = aSrc.bInicializado;
			pszToolTip = aSrc.pszToolTip;
		}
	}

	/// <summary>
	/// An objective line on the objectives page. It carries the viewer placements, target and map
	/// point that become the manual's shared state when it is clicked, and both Init overloads set
	/// its link to LIBRETAMANUAL, so a click opens the notebook page.
	/// </summary>
	public class TInfoTokenTextoFormateado_Objetivo : TInfoTokenTextoFormateado
	{
		public TPosVisorLibreta PosVisorPrincipal = new TPosVisorLibreta();

		public TPosVisorLibreta PosVisorSecundario = new TPosVisorLibreta();

		/// <summary>
		/// World point marked on the notebook map. InsertaInfosIntendenciaTipo fills it from
		/// POSMAPA with float.MaxValue components as default, and consumers treat x ==
		/// float.MaxValue as no point.
		/// </summary>
		public TVector3 PosMundoLibretaObjetivos;

		public TTarget Target = new TTarget();

		/// <summary>
		/// Section to open instead of the map; published through SetLink, and InsertaInfoLibreta
		/// switches to it when it is non-empty.
		/// </summary>
		public string pszLinkAdicional;

		/// <summary>
		/// On a hit, publishes this objective's placements, target, map point and extra link to the
		/// global manual before returning the link. The SetModo that follows builds the notebook
		/// page, so that page sees the published data.
		/// </summary>
		public override string CompruebaClick(int _iLinea)
		{
			string result = null;
			int numLineasTextoFormateado = Globals.g_pManual.GetNumLineasTextoFormateado(pszTexto, bCentrado, iSangria, iLinea);
			if (_iLinea >= iLinea && _iLinea < iLinea + numLineasTextoFormateado && pszLink != null)
			{
				Globals.g_pManual.SetPosVisorPrincipal(PosVisorPrincipal);
				Globals.g_pManual.SetPosVisorSecundario(PosVisorSecundario);
				Globals.g_pManual.SetPosMundoLibretaObjetivos(PosMundoLibretaObjetivos);
				Globals.g_pManual.SetTarget(Target);
				Globals.g_pManual.SetLink(pszLinkAdicional);
				result = pszLink;
			}
			return result;
		}

		public void Init(string _pszTexto, int _iLinea, int iSangria)
		{
			Init("LIBRETAMANUAL", _pszTexto, _iLinea, false, iSangria, TTipoToken.TOKEN_TEXTO_FORMATEADO_OBJETIVO);
			pszLinkAdicional = null;
		}

		/// <summary>
		/// Unlike the overload above, this one leaves the token type as TOKEN_TEXTO_FORMATEADO;
		/// clicks still reach the overriding CompruebaClick through the virtual call.
		/// </summary>
		public void Init(string pszLink, string _pszTexto, int _iLinea, int iSangria)
		{
			Init("LIBRETAMANUAL", _pszTexto, _iLinea, false, iSangria);
			if (pszLink != null)
			{
				pszLinkAdicional = pszLink;
			}
			else
			{
				pszLinkAdicional = null;
			}
		}
	}

	/// <summary>
	/// One page: section name, kind, flags and an ordered token list. bListaLineasConGrafico
	/// selects the 23-slot line table over the 32-slot one. bBloqueaLibreta disables the objectives
	/// and menu buttons and mouse handling, and limits paging to part numbers. iParteActual and
	/// bUltimaParte describe the parts of a split page.
	/// </summary>
	public class TInfoManual
	{
		public string pszToken;

		public TTipoInfoManual uTipoInfoManual;

		public bool bListaLineasConGrafico;

		public bool bBloqueaLibreta;

		public int iParteActual;

		public bool bUltimaParte;

		public CLinkedList<TInfoToken> m_ListaToken = new CLinkedList<TInfoToken>();

		/// <summary>
		/// Resets to an unsplit (-1, last part), unlocked page, so a bBloqueaLibreta value set
		/// before Init is lost.
		/// </summary>
		public void Init(string _pszToken, TTipoInfoManual uTipo = TTipoInfoManual.INFOMANUAL_NULL)
		{
			pszToken = _pszToken;
			bListaLineasConGrafico = false;
			bBloqueaLibreta = false;
			bUltimaParte = true;
			iParteActual = -1;
			uTipoInfoManual = uTipo;
		}

		public void Draw(CRenderContext prc)
		{
		}

		public virtual void CargaDatos()
		{
			for (CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken); !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
			{
				((TInfoToken)cLinkedListIterator).CargaDatos();
			}
		}

		public virtual void DesCargaDatos()
		{
			for (CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken); !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
			{
				((TInfoToken)cLinkedListIterator).DesCargaDatos();
			}
		}

		public void Inserta(TInfoToken pInfoToken)
		{
			m_ListaToken.Inserta(pInfoToken);
		}

		/// <summary>
		/// Tries tokens in order and stops at the first link. The assignment in the increment runs
		/// before the iterator advances, so the condition sees the result of the token just tried.
		/// </summary>
		public string CompruebaClick(int iLinea)
		{
			string result = null;
			for (CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken); !cLinkedListIterator.IsAtEnd && result == null; result = ((TInfoToken)cLinkedListIterator).CompruebaClick(iLinea), cLinkedListIterator++)
			{
			}
			return result;
		}

		/// <summary>
		/// Rotates the exterior viewer's camera: an arrow with modifier bit 4 goes left 0→1→2→3→0
		/// and right 0→3→2→1→0. CambiarCamaraVisorExterior runs for any non-negative camera,
		/// including events that changed nothing.
		/// </summary>
		public virtual void NotificaEventoInput(TEvInput pEvInput)
		{
			int iCamara = Globals.g_pManual.GetCamaraVisorExterior();
			if (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN && pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_LEFT && (pEvInput.ModifKeyState & 4) != 0)
			{
				iCamara = (iCamara + 1) % 4;
			}
			else if (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN && pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_RIGHT && (pEvInput.ModifKeyState & 4) != 0)
			{
				iCamara = ((iCamara == 0) ? 3 : (iCamara - 1));
			}
			if (iCamara >= 0)
			{
				Globals.g_pManual.CambiarCamaraVisorExterior(iCamara);
			}
		}

		/// <summary>
		/// Lays out the text tokens one after another. A token that starts before the previous
		/// one's end is moved down to that end; otherwise the end jumps to its line. Then its line
		/// count is added. Returns the first token whose end reaches the capacity, or null. E.g.
		/// capacity 32, tokens at 0 (30 lines) and 10 (5 lines): the second moves to 30, ends at 35
		/// and is returned.
		/// </summary>
		public TInfoTokenTextoFormateado GetInfoTexto(int iNumTablaOffsetLineas)
		{
			TInfoTokenTextoFormateado result = null;
			int iLineaFin = 0;
			for (CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken); !cLinkedListIterator.IsAtEnd && iLineaFin < iNumTablaOffsetLineas; cLinkedListIterator++)
			{
				TInfoToken current = ((TInfoToken)cLinkedListIterator);
				if (current.TipoToken == TTipoToken.TOKEN_TEXTO_FORMATEADO || current.TipoToken == TTipoToken.TOKEN_TEXTO_FORMATEADO_OBJETIVO)
				{
					TInfoTokenTextoFormateado tInfoTokenTextoFormateado = (TInfoTokenTextoFormateado)current;
					if (((TInfoTokenTextoFormateado)current).iLinea < iLineaFin)
					{
						((TInfoTokenTextoFormateado)current).iLinea = iLineaFin;
					}
					else
					{
						iLineaFin = ((TInfoTokenTextoFormateado)current).iLinea;
					}
					iLineaFin += Globals.g_pManual.GetNumLineasTextoFormateado(tInfoTokenTextoFormateado.pszTexto, tInfoTokenTextoFormateado.bCentrado, tInfoTokenTextoFormateado.iSangria, tInfoTokenTextoFormateado.iLinea);
					if (iLineaFin >= iNumTablaOffsetLineas)
					{
						result = (TInfoTokenTextoFormateado)current;
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// The objectives page, whose content comes from mission data rather than from the manual file.
	/// </summary>
	public class TInfoManual_Intendencia_Jugador : TInfoManual
	{
		/// <summary>
		/// Fills the page through the manual instead of loading token resources; AnyadirObjetivos
		/// calls it once when it builds the page.
		/// </summary>
		public override void CargaDatos()
		{
			Globals.g_pManual.InsertaInfoIntendencia(this);
		}

		/// <summary>
		/// Releases token resources, then removes every token, so the page must be rebuilt before
		/// it is used again.
		/// </summary>
		public override void DesCargaDatos()
		{
			base.DesCargaDatos();
			CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken);
			while (!cLinkedListIterator.IsAtEnd)
			{
				_ = ((TInfoToken)cLinkedListIterator);
				cLinkedListIterator.BorraAct();
			}
		}

		/// <summary>
		/// Camera keys are ignored on this page.
		/// </summary>
		public override void NotificaEventoInput(TEvInput pEvInput)
		{
		}
	}

	/// <summary>
	/// The notebook page: its tokens are the map and pointer bitmaps built by CreaMapaLibreta, and
	/// m_iCamara/m_iAngulo hold the camera and angle the map was drawn for.
	/// </summary>
	public class TInfoManual_Libreta : TInfoManual
	{
		public int m_iCamara;

		public int m_iAngulo;

		public override void CargaDatos()
		{
			Globals.g_pManual.InsertaInfoLibreta(this);
		}

		public override void DesCargaDatos()
		{
			base.DesCargaDatos();
			CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken);
			while (!cLinkedListIterator.IsAtEnd)
			{
				_ = ((TInfoToken)cLinkedListIterator);
				cLinkedListIterator.BorraAct();
			}
		}

		/// <summary>
		/// Rotates the page's own camera like the base handler and sets angle camera×90; -1 means
		/// no camera key, and nothing changes. Unless a link is pending, the map is rebuilt from
		/// the first two tokens, and the exterior viewer switches camera too.
		/// </summary>
		public override void NotificaEventoInput(TEvInput pEvInput)
		{
			int iCamaraNueva = -1;
			if (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN && pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_LEFT && (pEvInput.ModifKeyState & 4) != 0)
			{
				iCamaraNueva = (m_iCamara = (m_iCamara + 1) % 4);
			}
			else if (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN && pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_RIGHT && (pEvInput.ModifKeyState & 4) != 0)
			{
				iCamaraNueva = (m_iCamara = ((m_iCamara == 0) ? 3 : (m_iCamara - 1)));
			}
			switch (iCamaraNueva)
			{
			case -1:
				return;
			case 0:
				m_iAngulo = 0;
				break;
			case 1:
				m_iAngulo = 90;
				break;
			case 2:
				m_iAngulo = 180;
				break;
			case 3:
				m_iAngulo = 270;
				break;
			}
			if (Globals.g_pManual.GetLink().Length == 0)
			{
				CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(m_ListaToken);
				TInfoTokenBMP pInfoBMP = (TInfoTokenBMP)(TInfoToken)cLinkedListIterator;
				// The pointer must directly follow the map token, which is the order
				// InsertaInfoLibreta inserts them in.
				TInfoTokenBMP pInfoApuntador = (TInfoTokenBMP)(TInfoToken)(++cLinkedListIterator);
				pInfoBMP?.End();
				pInfoApuntador?.End();
				Globals.g_pManual.CreaMapaLibreta(this, m_iCamara, m_iAngulo, pInfoBMP, pInfoApuntador);
				Globals.g_pManual.CambiarCamaraVisorExterior(m_iCamara);
			}
		}
	}

	/// <summary>
	/// Per-mission extra data; CZ_NumPrisioneros is counted at Init only when the current mission
	/// is named CZ.
	/// </summary>
	public class TInfoEspecificaMisiones
	{
		public int CZ_NumPrisioneros;
	}

	/// <summary>
	/// Scale and offset per camera that turn MundoAMapa output into the pointer bitmap's position;
	/// InsertaInfoIntendencia reads one entry per camera 0-3 from the mission's LIBRETA block.
	/// </summary>
	private class TInfoTransformacion
	{
		public float fFactorX;

		public float fFactorY;

		public int iOffsetX;

		public int iOffsetY;
	}

	public enum TTipoInfoManual
	{
		INFOMANUAL_NULL,
		INFOMANUAL_INTENDENCIA,
		INFOMANUAL_LIBRETA
	}

	public enum TTipoToken
	{
		TOKEN_NULL,
		TOKEN_BITMAP,
		TOKEN_LINEA,
		TOKEN_TEXTO_FORMATEADO,
		TOKEN_TEXTO_FORMATEADO_OBJETIVO
	}

	private Origin m_modeOrigin;

	private string m_modeName;

	/// <summary>
	/// Holds MANUAL.GRL for the manual's lifetime; the temporary library holds per-page libraries,
	/// is re-initialised on entry and is ended on leaving the mode.
	/// </summary>
	private CMultiGraphicsResourceLibrary m_pResourceLibraryStatic;

	public TInfoEspecificaMisiones m_InfoEspecificaMisiones = new TInfoEspecificaMisiones();

	private CBitmap m_pBNormal;

	/// <summary>
	/// Manual origin on screen; line slots and buttons are relative to it.
	/// </summary>
	private int m_iPosXManual;

	private int m_iPosYManual;

	private bool m_bOk;

	/// <summary>
	/// The notebook page created in Init; VolverAlModoAnterior and NotificaEntrandoEnEsteModo
	/// compare the current page against it.
	/// </summary>
	private TInfoManual m_pInfoManualLibreta;

	/// <summary>
	/// First part of the objectives page, rebuilt on every entry; as a static-load page,
	/// CambiaElActual never unloads it.
	/// </summary>
	private TInfoManual m_pInfoManualObjetivos;

	private string m_szNombreMision;

	/// <summary>
	/// Page on screen and, below, its index in m_ListaInfoManual; CambiaElActual sets both, while
	/// SetAnterior/SetSiguiente move the index ahead of it.
	/// </summary>
	private TInfoManual m_pActual;

	private int m_iActual;

	/// <summary>
	/// Line table in use and its slot count (23 or 32); they are always assigned together.
	/// </summary>
	private TPosLibreta[] m_pTablaOffsetLineas;

	private int m_iNumTablaOffsetLineas;

	/// <summary>
	/// True between entering and leaving the mode; only then does a page change load the new page.
	/// </summary>
	private bool m_bDentroDeEsteModo;

	private CMultiGraphicsResourceLibrary m_pResourceLibraryTemporal;

	private V_CGestor m_pGestorVentanas;

	private V_CVentana_Raiz_Manual m_pRaiz;

	private V_CBotonGrafico m_pAnterior;

	private V_CBotonGrafico m_pSiguiente;

	private V_CBotonGrafico m_pObjetivos;

	private V_CBotonGrafico m_pMenu;

	/// <summary>
	/// Line slot under the mouse, or -1; updated on mouse move and reset when capture changes or
	/// the mouse leaves.
	/// </summary>
	private int m_iLineaContieneCursor;

	/// <summary>
	/// Shared iterator reused by SetModo, LiberaVars, BuscaInfoManualPorToken and
	/// EliminarObjetivos, each bracketing its walk with Set and End.
	/// </summary>
	private CDynamicSetIterator<TInfoManual> m_TInfoManual_Set_Iter = new CDynamicSetIterator<TInfoManual>();

	private CDynamicSetIterator<CBicho> m_CBicho_Set_Iter = new CDynamicSetIterator<CBicho>();

	/// <summary>
	/// All pages in list order; m_iActual, paging and SetModo work with indices into it.
	/// </summary>
	private CDynamicSet<TInfoManual> m_ListaInfoManual = new CDynamicSet<TInfoManual>();

	/// <summary>
	/// The next four fields hold the state a clicked objective publishes, which the notebook page
	/// reads when it is built.
	/// </summary>
	private TPosVisorLibreta m_PosVisorPrincipal = new TPosVisorLibreta();

	private TPosVisorLibreta m_PosVisorSecundario = new TPosVisorLibreta();

	private TTarget m_Target = new TTarget();

	/// <summary>
	/// Section to open instead of the notebook map; empty means none, and SetLink stores null as
	/// empty.
	/// </summary>
	private string m_pszLink = new string('\0', 128);

	private TVector3 m_PosMundoLibretaObjetivos;

	/// <summary>
	/// Viewer state saved on entry and a flag set when a page changes it; when the flag is set,
	/// leaving the mode or returning from the notebook restores the state.
	/// </summary>
	private CGestorVentanasVisor.TEstadoActualVisores m_pEstadoActualVisores;

	private bool m_bModificadoEstadoActualVisores;

	/// <summary>
	/// Line slots for pages with graphics: 16 in the left column (x 44) and 7 in the right column
	/// (x 224) starting at y 190; slot 15 has Desp 28.
	/// </summary>
	private static TPosLibreta[] s_TablaOffsetLineas_ConGrafico = new TPosLibreta[23]
	{
		new TPosLibreta
		{
			x = 44,
			y = 51,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 65,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 80,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 95,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 109,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 123,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 137,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 152,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 166,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 181,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 196,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 211,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 225,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 239,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 253,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 268,
			Desp = 28
		},
		new TPosLibreta
		{
			x = 224,
			y = 190,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 205,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 220,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 234,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 248,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 262,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 277,
			Desp = 0
		}
	};

	/// <summary>
	/// Line slots for pages without graphics: the same 16 left slots plus 16 right slots starting
	/// at y 60.
	/// </summary>
	internal static TPosLibreta[] s_TablaOffsetLineas_SinGrafico = new TPosLibreta[32]
	{
		new TPosLibreta
		{
			x = 44,
			y = 51,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 65,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 80,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 95,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 109,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 123,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 137,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 152,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 166,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 181,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 196,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 211,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 225,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 239,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 253,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 44,
			y = 268,
			Desp = 28
		},
		new TPosLibreta
		{
			x = 224,
			y = 60,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 75,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 89,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 104,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 118,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 132,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 147,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 162,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 176,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 190,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 205,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 220,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 234,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 248,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 262,
			Desp = 0
		},
		new TPosLibreta
		{
			x = 224,
			y = 277,
			Desp = 0
		}
	};

	private TInfoCamaraActual m_InfoCamaraActual = new TInfoCamaraActual();

	/// <summary>
	/// Indexed by camera number 0-3.
	/// </summary>
	private TInfoTransformacion[] m_InfoTransformacionesPorCamara = Arrays.NewArray<TInfoTransformacion>(4);

	/// <summary>
	/// Leaves everything unset; Init must run before any other call.
	/// </summary>
	public CManual()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	/// <summary>
	/// Releases only after a successful Init.
	/// </summary>
	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Builds the root window with four buttons (previous, next, objectives, menu), creates both
	/// resource libraries and takes bitmaps from MANUAL.GRL. Then it adds the locked notebook page
	/// and parses MANUAL.TXT from DATA\INTERFAZ, or from OUTPUT if absent. Returns 0 on success or
	/// 1 after releasing everything.
	/// </summary>
	public int Init()
	{
		// Releases an earlier initialisation and resets all fields, so Init can run again.
		End();
		BorraVars();
		int iError = 0;
		m_pGestorVentanas = new V_CGestor();
		m_pGestorVentanas.Init();
		m_pRaiz = new V_CVentana_Raiz_Manual();
		m_pRaiz.Init(0);
		m_pGestorVentanas.PonVentanaRaiz(m_pRaiz);
		m_pAnterior = new V_CBotonGrafico();
		m_pAnterior.Init(false, true);
		m_pRaiz.InsertaHija(m_pAnterior);
		m_pSiguiente = new V_CBotonGrafico();
		m_pSiguiente.Init(false, true);
		m_pRaiz.InsertaHija(m_pSiguiente);
		m_pObjetivos = new V_CBotonGrafico();
		m_pObjetivos.Init(false, false);
		m_pRaiz.InsertaHija(m_pObjetivos);
		m_pMenu = new V_CBotonGrafico();
		m_pMenu.Init(false, false);
		m_pRaiz.InsertaHija(m_pMenu);
		// Starts with the 23-slot table; the file parser and CambiaElActual switch it per page.
		m_pTablaOffsetLineas = s_TablaOffsetLineas_ConGrafico;
		m_iNumTablaOffsetLineas = 23;
		m_pResourceLibraryStatic = new CMultiGraphicsResourceLibrary();
		m_pResourceLibraryTemporal = new CMultiGraphicsResourceLibrary();
		if (m_pResourceLibraryStatic == null)
		{
			iError = 1;
		}
		if (iError == 0)
		{
			m_pResourceLibraryTemporal.Init();
			m_pResourceLibraryStatic.Init();
			m_pResourceLibraryStatic.InsertaGraphicsResourceLibrary("DATA\\INTERFAZ\\MANUAL.GRL");
			m_pBNormal = m_pResourceLibraryStatic.GetBitmapByName("MANUAL");
			m_pAnterior.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_Anterior"));
			m_pSiguiente.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_Siguiente"));
			m_pObjetivos.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_Mission"));
			m_pMenu.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_MenuPrincipal"));
		}
		// Inserted before parsing, so the notebook page has index 0 and file sections follow in
		// file order.
		TInfoManual_Libreta tInfoManual_Libreta = new TInfoManual_Libreta();
		tInfoManual_Libreta.Init("LIBRETAMANUAL", TTipoInfoManual.INFOMANUAL_LIBRETA);
		tInfoManual_Libreta.bBloqueaLibreta = true;
		m_ListaInfoManual.Inserta(tInfoManual_Libreta);
		// A missing manual file leaves only the notebook page; Init still succeeds.
		CFichero cFichero = Globals.g_pSistemaFicheros.Open("DATA\\INTERFAZ\\MANUAL.TXT", CSistemaFicheros.TTipoOpen.READ, true);
		if (cFichero == null)
		{
			cFichero = Globals.g_pSistemaFicheros.Open("OUTPUT\\MANUAL.TXT", CSistemaFicheros.TTipoOpen.READ, true);
		}
		if (cFichero != null)
		{
			CargarTokensDesdeFichero(cFichero);
			Globals.g_pSistemaFicheros.Close(cFichero);
		}
		m_pInfoManualLibreta = tInfoManual_Libreta;
		if (iError == 0)
		{
			IniInfoEspecificaMisiones();
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public void Run()
	{
		m_pGestorVentanas.Run();
	}

	public void Draw(CRenderContext prc)
	{
	}

	/// <summary>
	/// Routes each event to the window manager first, so buttons fire OnCommand. Right-button
	/// release or Escape leaves through VolverAlModoAnterior, and nothing else runs. Mouse tracking
	/// and link clicks work only on unlocked pages. Arrows page on any page, and the current page
	/// gets the event last, so a modifier+arrow both pages and rotates a camera.
	/// </summary>
	public void NotificaEventoInput(TEvInput pEvInput)
	{
		if (pEvInput.IsKbd())
		{
			m_pGestorVentanas.NotificaEventoInputTeclado(ModosAplicacionEventos.Val.MODO_MANUAL, pEvInput);
		}
		else if (pEvInput.IsMouse())
		{
			m_pGestorVentanas.NotificaEventoInputRaton(ModosAplicacionEventos.Val.MODO_MANUAL, pEvInput);
		}
		else
		{
			m_pGestorVentanas.NotificaEventoInputJoystick(ModosAplicacionEventos.Val.MODO_MANUAL, pEvInput);
		}
		if (pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK || (pEvInput.Tipo == TEvInput.TTipo.KEYDOWN && pEvInput.Keyboard.nKeyCode == Base.KEY.KEY_ESC))
		{
			VolverAlModoAnterior();
			return;
		}
		if (ModoActualProcesaComandos())
		{
			if (pEvInput.Tipo == TEvInput.TTipo.MOUSEMOVE)
			{
				m_iLineaContieneCursor = CalculateLineaContieneCursor(pEvInput.Mouse.x, pEvInput.Mouse.y);
			}
			if (pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK)
			{
				CompruebaClick(pEvInput.Mouse.x, pEvInput.Mouse.y);
			}
		}
		if (pEvInput.IsKbd() && pEvInput.Tipo == TEvInput.TTipo.KEYDOWN)
		{
			switch (pEvInput.Keyboard.nKeyCode)
			{
			case Base.KEY.KEY_LEFT:
				SetAnterior();
				break;
			case Base.KEY.KEY_RIGHT:
				SetSiguiente();
				break;
			}
		}
		if (m_pActual != null)
		{
			m_pActual.NotificaEventoInput(pEvInput);
		}
	}

	/// <summary>
	/// Button positions depend on the video mode, so they are recomputed on each change.
	/// </summary>
	public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo)
	{
		CalculatePosiciones();
	}

	public void NotificaEventoCaptureChanged()
	{
		m_pGestorVentanas.NotificaEventoCaptureChanged();
		m_iLineaContieneCursor = -1;
	}

	public void NotificaEventoMouseOut()
	{
		m_pGestorVentanas.NotificaEventoMouseOut();
		m_iLineaContieneCursor = -1;
	}

	/// <summary>
	/// From a locked page or the notebook page, returns to the objectives section inside the
	/// manual, first restoring the viewers if they were changed. Otherwise it asks the application
	/// for the mode active before the manual, inventory or else game. The test reads (current page
	/// locked) || (current is the notebook), since &amp;&amp; binds tighter.
	/// </summary>
	public void VolverAlModoAnterior()
	{
		if (m_pActual != null && m_pActual.bBloqueaLibreta || m_pActual == m_pInfoManualLibreta)
		{
			if (m_bModificadoEstadoActualVisores)
			{
				CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
				if (gestorVentanasVisor != null)
				{
					gestorVentanasVisor.RestoreEstadoActualVisores(m_pEstadoActualVisores);
				}
			}
			SetModo(Origin.Manual, "OBJETIVOS");
			return;
		}
		switch (Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior())
		{
		case CGestorAplicacion.TModo.MODO_JUEGO:
			Globals.g_pGestorAplicacion.PeticionIrAJuego();
			break;
		case CGestorAplicacion.TModo.MODO_INVENTARIO:
			Globals.g_pGestorAplicacion.PeticionIrAInventario();
			break;
		default:
			Globals.g_pGestorAplicacion.PeticionIrAJuego();
			break;
		}
	}

	public CursorGrafico.Val GetCursorDeseado()
	{
		return CursorGrafico.Val.DEFECTO;
	}

	/// <summary>
	/// Saves the viewer state for restoring on exit, clears the shared objective state, takes the
	/// start camera from the selected world viewer and rebuilds the objectives page. The current
	/// page is cleared on leaving, so unless SetModo picked a page before entry, the objectives
	/// section opens.
	/// </summary>
	public void NotificaEntrandoEnEsteModo()
	{
		m_pEstadoActualVisores = null;
		m_bModificadoEstadoActualVisores = false;
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor != null)
		{
			m_pEstadoActualVisores = gestorVentanasVisor.SaveEstadoActualVisores();
		}
		m_bDentroDeEsteModo = true;
		CalculatePosiciones();
		m_pResourceLibraryTemporal.Init();
		m_PosVisorPrincipal.bInicializado = false;
		m_PosVisorSecundario.bInicializado = false;
		m_Target.bInicializado = false;
		// float.MaxValue in x marks no map point; the notebook page then builds no map.
		m_PosMundoLibretaObjetivos = new TVector3(float.MaxValue, float.MaxValue, float.MaxValue);
		int iAngulo = 0;
		int iCamara = 0;
		if (gestorVentanasVisor != null)
		{
			CVentanaVisorMundo visorMundoSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
			if (visorMundoSeleccionado != null)
			{
				iCamara = visorMundoSeleccionado.GetCamara();
			}
		}
		// Cameras outside 0-3 keep angle 0.
		switch (iCamara)
		{
		case 0:
			iAngulo = 0;
			break;
		case 1:
			iAngulo = 90;
			break;
		case 2:
			iAngulo = 180;
			break;
		case 3:
			iAngulo = 270;
			break;
		}
		m_InfoCamaraActual.iAngulo = iAngulo;
		m_InfoCamaraActual.iCamara = iCamara;
		// Defaults until InsertaInfoIntendencia, reached through AnyadirObjetivos below, reads the
		// mission's values for this camera.
		m_InfoCamaraActual.fFactorX = 0.1f;
		m_InfoCamaraActual.fFactorY = 0.1f;
		m_InfoCamaraActual.OffsetX = 0;
		m_InfoCamaraActual.OffsetY = 0;
		m_InfoCamaraActual.bVioleta = false;
		AnyadirObjetivos();
		if (m_pActual == null || m_pActual == m_pInfoManualLibreta)
		{
			SetModo(Origin.Manual, "OBJETIVOS");
			return;
		}
		// Reloads the page chosen before entry, picking its line table first.
		EstablecerTablaOffsetLineasApropiada(m_pActual);
		m_pActual.CargaDatos();
	}

	/// <summary>
	/// Restores the viewers if a page changed them, removes every objectives page, unloads the
	/// remaining current page and ends the temporary library, so page bitmaps are dropped.
	/// EliminarObjetivos has already cleared m_pActual if it pointed at an objectives page.
	/// </summary>
	public void NotificaSaliendoDeEsteModo()
	{
		if (m_bModificadoEstadoActualVisores)
		{
			CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
			if (gestorVentanasVisor != null)
			{
				gestorVentanasVisor.RestoreEstadoActualVisores(m_pEstadoActualVisores);
			}
		}
		m_pEstadoActualVisores = null;
		m_bModificadoEstadoActualVisores = false;
		m_bDentroDeEsteModo = false;
		EliminarObjetivos();
		if (m_pActual != null)
		{
			if (m_pActual != m_pInfoManualObjetivos)
			{
				m_pActual.DesCargaDatos();
			}
			m_pActual = null;
			m_pResourceLibraryTemporal.End();
		}
	}

	/// <summary>
	/// Records origin and name, then selects the first page whose section name equals pszToken, by
	/// its list index. A null or unknown name falls back to the MENUPRIN page, or to no page if
	/// that is missing too.
	/// </summary>
	public void SetModo(Origin anOrigin, string pszToken)
	{
		m_modeOrigin = anOrigin;
		m_modeName = pszToken;
		bool bEncontrado = false;
		int p_iActual = 0;
		if (pszToken != null)
		{
			m_TInfoManual_Set_Iter.Set(m_ListaInfoManual);
			while (!m_TInfoManual_Set_Iter.IsAtEnd && !bEncontrado)
			{
				TInfoManual current = m_TInfoManual_Set_Iter.GetRefElemento();
				if (Base.strcmp(current.pszToken, pszToken) == 0)
				{
					CambiaElActual(p_iActual);
					bEncontrado = true;
				}
				m_TInfoManual_Set_Iter++;
				p_iActual++;
			}
			m_TInfoManual_Set_Iter.End();
		}
		if (!bEncontrado)
		{
			CambiaElActual(-1);
		}
	}

	public Origin GetModeOrigin()
	{
		return m_modeOrigin;
	}

	public string GetModeSection()
	{
		return m_modeName;
	}

	public int DrawTextoFormateado(CRenderContext prc, string _pszTexto, int iLineaInicio, bool bCentrado, int iSangria, bool bIluminado, int iUltimaLinea)
	{
		return 0;
	}

	public int GetNumLineasTextoFormateado(string _pszTexto, bool bCentrado, int iSangria, int iLineaInicio)
	{
		return 1;
	}

	public int PintarBMPEnLineaTexto(CRenderContext prc, int iLinea, CBitmap pBitmap)
	{
		return 0;
	}

	/// <summary>
	/// Moves one page back, clamped at index 0, but only when ElementosSonDelMismoGrupo accepts the
	/// pair; otherwise the index is restored. At index 0 the clamp makes it compare the page with
	/// itself.
	/// </summary>
	public void SetAnterior()
	{
		if (m_ListaInfoManual.Cuenta() != 0)
		{
			int iActualPrevio = m_iActual;
			m_iActual--;
			if (m_iActual < 0)
			{
				m_iActual = 0;
			}
			// The earlier page is passed first, as in SetSiguiente; the part-number test depends
			// on that order.
			if (ElementosSonDelMismoGrupo(m_ListaInfoManual.GetElem(m_iActual), m_ListaInfoManual.GetElem(iActualPrevio)))
			{
				CambiaElActual(m_iActual);
			}
			else
			{
				m_iActual = iActualPrevio;
			}
		}
	}

	/// <summary>
	/// Moves one page forward, clamped at the last index, under the same group check as
	/// SetAnterior.
	/// </summary>
	public void SetSiguiente()
	{
		if (m_ListaInfoManual.Cuenta() != 0)
		{
			int iActualPrevio = m_iActual;
			m_iActual++;
			if (m_iActual >= m_ListaInfoManual.Cuenta())
			{
				m_iActual = m_ListaInfoManual.Cuenta() - 1;
			}
			if (ElementosSonDelMismoGrupo(m_ListaInfoManual.GetElem(iActualPrevio), m_ListaInfoManual.GetElem(m_iActual)))
			{
				CambiaElActual(m_iActual);
			}
			else
			{
				m_iActual = iActualPrevio;
			}
		}
	}

	/// <summary>
	/// Maps the click to a line slot and asks the current page for a link; a link switches to that
	/// section, and an objective also publishes its data first.
	/// </summary>
	public void CompruebaClick(int x, int y)
	{
		int iLineaCursor = CalculateLineaContieneCursor(x, y);
		if (iLineaCursor != -1 && m_pActual != null)
		{
			string pszLinkClic = m_pActual.CompruebaClick(iLineaCursor);
			if (pszLinkClic != null)
			{
				SetModo(Origin.Manual, pszLinkClic);
			}
		}
	}

	/// <summary>
	/// Converts to manual-relative coordinates and returns the first slot whose rectangle holds the
	/// point, or -1. Each rectangle ends at the slot's y with height 15; it starts at x+Desp with
	/// width 140-Desp, and the last slot is 112 wide from x. E.g. slot 15 (Desp 28) starts at x 72,
	/// y 253.
	/// </summary>
	public int CalculateLineaContieneCursor(int x, int y)
	{
		int result = -1;
		x -= m_iPosXManual;
		y -= m_iPosYManual;
		for (int i = 0; i < m_iNumTablaOffsetLineas && result == -1; i++)
		{
			TRect pRc = default(TRect);
			if (i < m_iNumTablaOffsetLineas - 1)
			{
				GlobalMembers.SetRect(ref pRc, m_pTablaOffsetLineas[i].x + m_pTablaOffsetLineas[i].Desp, m_pTablaOffsetLineas[i].y - 15, 140 - m_pTablaOffsetLineas[i].Desp, 15);
			}
			else
			{
				GlobalMembers.SetRect(ref pRc, m_pTablaOffsetLineas[i].x, m_pTablaOffsetLineas[i].y - 15, 112, 15);
			}
			if (GlobalMembers.RectContains(pRc, x, y))
			{
				result = i;
			}
		}
		return result;
	}

	public int GetLineaContieneCursor()
	{
		return m_iLineaContieneCursor;
	}

	/// <summary>
	/// Builds the objectives page from the mission file named by the game under
	/// DATA\MISIONES\&lt;mission directory&gt;, and does nothing when the globals or the file are
	/// missing. LIBRETA gives per-camera map factors and offsets; cameras without an entry keep
	/// earlier values. BRIEFING gives three titled sections.
	/// </summary>
	public void InsertaInfoIntendencia(TInfoManual_Intendencia_Jugador pInfoIntendencia)
	{
		if (Globals.g_pMundo == null || Globals.g_pGlobalInfo == null)
		{
			return;
		}
		string rutaFichero = $"{"DATA\\MISIONES\\"}{Globals.g_pGlobalInfo.GetDirectorio()}\\{Globals.g_pJuego.GetFileManualLibreta()}";
		CInfoCMsb cInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(rutaFichero, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
		if (cInfoCMsb == null)
		{
			return;
		}
		CMsb msb = cInfoCMsb.GetMsb();
		m_szNombreMision = msb.FindKeyedStr("NOMBRE_MISION");
		CMsb msbLibreta = msb.FindKey("LIBRETA");
		CMsb msbBriefing = msb.FindKey("BRIEFING");
		if (msbLibreta != null)
		{
			for (int i = 0; i < 4; i++)
			{
				CMsb byIndex = msbLibreta.GetByIndex(i);
				if (byIndex != null)
				{
					// FACTOR takes precedence; otherwise FACTORX and FACTORY are read separately,
					// each defaulting to 0.1.
					if (byIndex.FindKey("FACTOR") != null)
					{
						m_InfoTransformacionesPorCamara[i].fFactorX = byIndex.FindKeyedFloat("FACTOR", 0.1f);
						// When a single FACTOR key is given, the Y factor uses the same value.
						m_InfoTransformacionesPorCamara[i].fFactorY = m_InfoTransformacionesPorCamara[i].fFactorX;
					}
					else
					{
						m_InfoTransformacionesPorCamara[i].fFactorX = byIndex.FindKeyedFloat("FACTORX", 0.1f);
						m_InfoTransformacionesPorCamara[i].fFactorY = byIndex.FindKeyedFloat("FACTORY", 0.1f);
					}
					m_InfoTransformacionesPorCamara[i].iOffsetX = byIndex.FindKeyedInt("OFFSETX");
					m_InfoTransformacionesPorCamara[i].iOffsetY = byIndex.FindKeyedInt("OFFSETY");
				}
			}
			m_InfoCamaraActual.bVioleta = msb.FindKeyedBool("VIOLETA");
			// iCamara was set on entry, so these are the values for the camera current then.
			m_InfoCamaraActual.fFactorX = m_InfoTransformacionesPorCamara[m_InfoCamaraActual.iCamara].fFactorX;
			m_InfoCamaraActual.fFactorY = m_InfoTransformacionesPorCamara[m_InfoCamaraActual.iCamara].fFactorY;
			m_InfoCamaraActual.OffsetX = m_InfoTransformacionesPorCamara[m_InfoCamaraActual.iCamara].iOffsetX;
			m_InfoCamaraActual.OffsetY = m_InfoTransformacionesPorCamara[m_InfoCamaraActual.iCamara].iOffsetY;
		}
		if (msbBriefing != null)
		{
			// Sections in order OBJE (type 1), SOBJ (type 2), OPIS (type 0); each starts on the
			// line the previous one returned.
			uint p_uTipo = 1u;
			uint p_uFliTitulo = Base.STR2FLI('O', 'B', 'J', 'E');
			int iLineaTrasObje = InsertaInfosIntendenciaTipo(msbBriefing, p_uTipo, pInfoIntendencia, p_uFliTitulo);
			p_uTipo = 2u;
			p_uFliTitulo = Base.STR2FLI('S', 'O', 'B', 'J');
			int iLineaTrasSobj = InsertaInfosIntendenciaTipo(msbBriefing, p_uTipo, pInfoIntendencia, p_uFliTitulo, iLineaTrasObje);
			p_uTipo = 0u;
			p_uFliTitulo = Base.STR2FLI('O', 'P', 'I', 'S');
			int iLineaIni = InsertaInfosIntendenciaTipo(msbBriefing, p_uTipo, pInfoIntendencia, p_uFliTitulo, iLineaTrasSobj);
		}
		Globals.g_pGestorCMsb.UnLoadMsb(cInfoCMsb);
	}

	/// <summary>
	/// Fills the notebook page. Without a pending link it adds map and pointer bitmaps when a map
	/// point is set, unless the mission is violet and the no-violet preference is on. With a link
	/// it switches to that section. Then any published placements go to the viewers.
	/// </summary>
	public void InsertaInfoLibreta(TInfoManual_Libreta pLibreta)
	{
		if (Globals.g_pGlobalInfo != null)
		{
			CalcularAnguloPresentacionMapa();
			if (GetLink().Length == 0)
			{
				if (!m_InfoCamaraActual.bVioleta || (m_InfoCamaraActual.bVioleta && !Globals.g_pPreferencias.GetNoVioletas()))
				{
					TInfoTokenBMP pInfoApuntador = null;
					if (GetPosMundoLibretaObjetivos().x != float.MaxValue)
					{
						pInfoApuntador = new TInfoTokenBMP();
						TInfoTokenBMP pInfoMapa = new TInfoTokenBMP();
						// Map is inserted before the pointer; the notebook's camera handler
						// depends on that order.
						pLibreta.Inserta(pInfoMapa);
						pLibreta.Inserta(pInfoApuntador);
						CreaMapaLibreta(pLibreta, CalcularCamaraPresentacionMapa(), CalcularAnguloPresentacionMapa(), pInfoMapa, pInfoApuntador);
					}
				}
			}
			else
			{
				SetModo(Origin.Manual, GetLink());
			}
			CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
			if (gestorVentanasVisor != null)
			{
				TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
				TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
				// Two viewers (FORMATO_DOS_0, principal in window 2, secondary in window 1) when
				// the secondary is set, otherwise one (FORMATO_UNO_0, window 0); the state is
				// marked modified so it is restored later.
				if (posVisorPrincipal.bInicializado || posVisorSecundario.bInicializado)
				{
					SetModificadoEstadoActualVisores();
					if (posVisorSecundario.bInicializado)
					{
						gestorVentanasVisor.SetFormatoEscritorio(CGestorVentanasVisor.FORMATO_DOS_0);
					}
					else
					{
						gestorVentanasVisor.SetFormatoEscritorio(CGestorVentanasVisor.FORMATO_UNO_0);
					}
					CVentanaVisorMundo visorSecundario;
					CVentanaVisorMundo visorPrincipal;
					if (posVisorSecundario.bInicializado)
					{
						visorSecundario = gestorVentanasVisor.GetVentanaVisorMundo(1);
						visorPrincipal = gestorVentanasVisor.GetVentanaVisorMundo(2);
					}
					else
					{
						visorSecundario = null;
						visorPrincipal = gestorVentanasVisor.GetVentanaVisorMundo(0);
					}
					if (posVisorPrincipal.bInicializado)
					{
						visorPrincipal.SetEscenario(posVisorPrincipal.nEscenario, posVisorPrincipal.vCenter, posVisorPrincipal.iCamara, posVisorPrincipal.fInclinacion, posVisorPrincipal.fAngulo, posVisorPrincipal.fZoom);
					}
					if (posVisorSecundario.bInicializado)
					{
						visorSecundario.SetEscenario(posVisorSecundario.nEscenario, posVisorSecundario.vCenter, posVisorSecundario.iCamara, posVisorSecundario.fInclinacion, posVisorSecundario.fAngulo, posVisorSecundario.fZoom);
					}
				}
			}
		}
	}

	/// <summary>
	/// iLinea indexes the current table, so it must be below m_iNumTablaOffsetLineas; returns 0
	/// before any table is set.
	/// </summary>
	public int GetPosXLinea(int iLinea)
	{
		if (m_pTablaOffsetLineas == null)
		{
			return 0;
		}
		return m_pTablaOffsetLineas[iLinea].x;
	}

	public int GetPosYLinea(int iLinea)
	{
		if (m_pTablaOffsetLineas == null)
		{
			return 0;
		}
		return m_pTablaOffsetLineas[iLinea].y;
	}

	/// <summary>
	/// Sizes the root window to the whole video mode, sets the manual origin to 0,0 whether or not
	/// the background bitmap loaded, places the four buttons at fixed offsets from it and returns
	/// the origin.
	/// </summary>
	public TVectorI2 CalculatePosiciones()
	{
		TVectorI2 result = new TVectorI2(0, 0);
		GE_TVideoMode p_VideoMode = new GE_TVideoMode();
		CAppWindow.GetAppWindow().GetVideoMode(ref p_VideoMode);
		TRect pRc = default(TRect);
		GlobalMembers.SetRect(ref pRc, 0, 0, (int)p_VideoMode.uSizeX, (int)p_VideoMode.uSizeY);
		m_pRaiz.V_SetRect(pRc);
		if (m_pBNormal != null)
		{
			m_iPosXManual = 0;
			m_iPosYManual = 0;
		}
		else
		{
			m_iPosXManual = 0;
			m_iPosYManual = 0;
		}
		result.x = m_iPosXManual;
		result.y = m_iPosYManual;
		m_pAnterior.SetPosAndSize(result.x + 48, result.y + 258);
		m_pSiguiente.SetPosAndSize(result.x + 338, result.y + 265);
		m_pObjetivos.SetPosAndSize(result.x + 366, result.y + 165);
		m_pMenu.SetPosAndSize(result.x + 367, result.y + 57);
		return result;
	}

	/// <summary>
	/// Command 1 from a button acts on it. Previous and next always page; objectives and menu are
	/// ignored on locked pages, where CambiaElActual also hides their bitmaps. Menu opens MENUPRIN
	/// through CambiaElActual(-1).
	/// </summary>
	public void OnCommand(V_CVentana pVentanaHijaNotificadora, uint nCommand, uint uParam)
	{
		if (pVentanaHijaNotificadora == m_pAnterior && 1 == nCommand)
		{
			SetAnterior();
		}
		if (pVentanaHijaNotificadora == m_pSiguiente && 1 == nCommand)
		{
			SetSiguiente();
		}
		if (!ModoActualProcesaComandos())
		{
			return;
		}
		if (pVentanaHijaNotificadora == m_pObjetivos && 1 == nCommand)
		{
			SetModo(Origin.Manual, "OBJETIVOS");
		}
		if (pVentanaHijaNotificadora == m_pMenu && 1 == nCommand)
		{
			CambiaElActual(-1);
		}
	}

	public TPosVisorLibreta GetPosVisorPrincipal()
	{
		return m_PosVisorPrincipal;
	}

	public TPosVisorLibreta GetPosVisorSecundario()
	{
		return m_PosVisorSecundario;
	}

	public TTarget GetTarget()
	{
		return m_Target;
	}

	/// <summary>
	/// Never null after Init, because BorraVars and SetLink store an empty string for no link.
	/// </summary>
	public string GetLink()
	{
		return m_pszLink;
	}

	public TVector3 GetPosMundoLibretaObjetivos()
	{
		return m_PosMundoLibretaObjetivos;
	}

	/// <summary>
	/// Copies values into the manual's own instance instead of keeping the caller's object.
	/// </summary>
	public void SetPosVisorPrincipal(TPosVisorLibreta PosVisor)
	{
		m_PosVisorPrincipal.CopyFrom(PosVisor);
	}

	public void SetPosVisorSecundario(TPosVisorLibreta PosVisor)
	{
		m_PosVisorSecundario.CopyFrom(PosVisor);
	}

	public void SetTarget(TTarget Target)
	{
		m_Target.CopyFrom(Target);
	}

	public void SetLink(string pszLink)
	{
		if (pszLink != null)
		{
			m_pszLink = pszLink;
		}
		else
		{
			m_pszLink = "";
		}
	}

	public void SetPosMundoLibretaObjetivos(TVector3 PosMundoLibretaObjetivos)
	{
		m_PosMundoLibretaObjetivos = PosMundoLibretaObjetivos;
	}

	public void SetModificadoEstadoActualVisores()
	{
		m_bModificadoEstadoActualVisores = true;
	}

	/// <summary>
	/// Records camera and angle on the page, sets the map token to bitmap
	/// Manual_Libreta_&lt;angle&gt; from library Manual_libreta_&lt;angle&gt;_&lt;map&gt;.GRL at
	/// 41,22, and loads it. The map name is the mission name, or the mission directory if that is
	/// empty. E.g. angle 90, mission M: Manual_Libreta_090 in Manual_libreta_090_M.GRL. Any null
	/// argument makes it return at once.
	/// </summary>
	public void CreaMapaLibreta(TInfoManual_Libreta pLibreta, int iCamara, int iGrados, TInfoTokenBMP pInfoBMP, TInfoTokenBMP pInfoApuntador)
	{
		if (pLibreta == null || pInfoBMP == null || pInfoApuntador == null)
		{
			return;
		}
		string nombreLibreria = new string('\0', 260);
		string nombreBmp = new string('\0', 260);
		pLibreta.m_iCamara = iCamara;
		pLibreta.m_iAngulo = iGrados;
		string nombreMapa = ((m_szNombreMision.Length <= 0) ? Globals.g_pGlobalInfo.GetDirectorio() : m_szNombreMision);
		nombreBmp = string.Format("Manual_Libreta_{0:D3}", iGrados);
		nombreLibreria = string.Format("Manual_libreta_{0:D3}_{1}.GRL", iGrados, nombreMapa);
		pInfoBMP.Init(null, nombreBmp, nombreLibreria, 41, 22);
		pInfoBMP.CargaDatos();
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		if (idEscenarioMundoVisualByName < 0)
		{
			return;
		}
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(idEscenarioMundoVisualByName);
		if (descEscenario == null)
		{
			return;
		}
		CEscenarioMundoVisual emv = descEscenario.GetEmv();
		if (emv == null)
		{
			return;
		}
		// The pointer is placed only if the exterior scenario, its visual data and this camera all
		// exist.
		CCamaraEscenarioVisual camara = emv.GetCamara((uint)iCamara);
		if (camara == null)
		{
			return;
		}
		CTransformacionMundo cTransformacionMundo = new CTransformacionMundo();
		cTransformacionMundo.Init(camara.GetGiro(), camara.GetInclinacion(), camara.GetPivote());
		float fFactorX = m_InfoTransformacionesPorCamara[iCamara].fFactorX;
		float fFactorY = m_InfoTransformacionesPorCamara[iCamara].fFactorY;
		int iOffsetX = m_InfoTransformacionesPorCamara[iCamara].iOffsetX;
		int iOffsetY = m_InfoTransformacionesPorCamara[iCamara].iOffsetY;
		TVector2 mapa = default(TVector2);
		TVector3 posMundoLibretaObjetivos = GetPosMundoLibretaObjetivos();
		if (posMundoLibretaObjetivos.x != float.MaxValue)
		{
			cTransformacionMundo.MundoAMapa(ref mapa, posMundoLibretaObjetivos);
			mapa.x *= fFactorX;
			mapa.y *= fFactorY;
			// Projected point scaled by the factors, then offset, with y moved up 41; e.g. (200,
			// 300) with factors 0.1 and offsets 5, -3 gives 25, -14. The pointer is loaded only
			// when the map bitmap was found.
			pInfoApuntador.Init(null, "APUNTADOR", null, (int)mapa.x + iOffsetX, (int)mapa.y - 41 + iOffsetY);
			if (pInfoBMP.pBitmap != null)
			{
				pInfoApuntador.CargaDatos();
			}
		}
	}

	/// <summary>
	/// Changes the camera of the published placement showing the exterior, the principal first, and
	/// re-applies that viewer; if neither placement shows it, nothing changes. The placement is
	/// copied, edited and set back through the setters.
	/// </summary>
	public void CambiarCamaraVisorExterior(int iCamaraNueva)
	{
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		if (idEscenarioMundoVisualByName >= 0)
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(idEscenarioMundoVisualByName);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
				TPosVisorLibreta posPrincipalNueva = new TPosVisorLibreta();
				posPrincipalNueva.CopyFrom(posVisorPrincipal);
				if (posVisorPrincipal.nEscenario == idEscenarioMundoVisualByName)
				{
					posPrincipalNueva.iCamara = iCamaraNueva;
					SetPosVisorPrincipal(posPrincipalNueva);
					ActualizaVisorPrimario();
					return;
				}
				TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
				TPosVisorLibreta posSecundariaNueva = new TPosVisorLibreta();
				posSecundariaNueva.CopyFrom(posVisorSecundario);
				if (posVisorSecundario.nEscenario == idEscenarioMundoVisualByName)
				{
					posSecundariaNueva.iCamara = iCamaraNueva;
					SetPosVisorSecundario(posSecundariaNueva);
					ActualizaVisorSecundario();
				}
			}
		}
	}

	/// <summary>
	/// Camera of the principal placement if it shows the exterior, else the secondary's, else 0;
	/// the scenario ids are compared without checking bInicializado.
	/// </summary>
	public int GetCamaraVisorExterior()
	{
		int result = 0;
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		if (idEscenarioMundoVisualByName >= 0)
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(idEscenarioMundoVisualByName);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
				if (posVisorPrincipal.nEscenario == idEscenarioMundoVisualByName)
				{
					result = posVisorPrincipal.iCamara;
				}
				else
				{
					TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
					if (posVisorSecundario.nEscenario == idEscenarioMundoVisualByName)
					{
						result = posVisorSecundario.iCamara;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Appends pages from DATA\MISIONES\&lt;dir&gt;\&lt;name&gt;_Objetivos.txt, parsed like
	/// MANUAL.TXT, only when the mission file sets TIENE_TEXTOS_ESPECIFICOS to non-zero. Pages
	/// reusing an existing name come after it, and SetModo selects the first match.
	/// </summary>
	public void CargaTextosEspecificosMision(string pszDirectorioMision, string pszMissionName)
	{
		if (!ExistenTextosEspecificosMision())
		{
			return;
		}
		string rutaFichero = "DATA\\MISIONES\\";
		rutaFichero += pszDirectorioMision;
		rutaFichero += "\\";
		rutaFichero += pszMissionName;
		rutaFichero += "_Objetivos.txt";
		CFichero cFichero = Globals.g_pSistemaFicheros.Open(rutaFichero, CSistemaFicheros.TTipoOpen.READ, true);
		if (cFichero != null)
		{
			CargarTokensDesdeFichero(cFichero);
			Globals.g_pSistemaFicheros.Close(cFichero);
		}
	}

	/// <summary>
	/// Resets fields to their not-initialised values without releasing anything; Init calls it
	/// right after End.
	/// </summary>
	private void BorraVars()
	{
		m_pResourceLibraryStatic = null;
		m_pResourceLibraryTemporal = null;
		m_pBNormal = null;
		m_iPosXManual = 0;
		m_iPosYManual = 0;
		m_pActual = null;
		m_iActual = 0;
		m_bDentroDeEsteModo = false;
		m_pGestorVentanas = null;
		m_pRaiz = null;
		m_pAnterior = null;
		m_pSiguiente = null;
		m_pObjetivos = null;
		m_pMenu = null;
		m_iLineaContieneCursor = -1;
		m_PosVisorPrincipal.bInicializado = false;
		m_PosVisorSecundario.bInicializado = false;
		m_Target.bInicializado = false;
		m_PosMundoLibretaObjetivos = new TVector3(float.MaxValue, float.MaxValue, float.MaxValue);
		m_pszLink = "";
		m_pEstadoActualVisores = null;
		m_bModificadoEstadoActualVisores = false;
		m_pInfoManualObjetivos = null;
	}

	/// <summary>
	/// Drops the window manager, the saved viewer state and both libraries, and removes every page
	/// from the list.
	/// </summary>
	private void LiberaVars()
	{
		m_pGestorVentanas = null;
		m_pEstadoActualVisores = null;
		m_pResourceLibraryStatic = null;
		m_pResourceLibraryTemporal = null;
		m_TInfoManual_Set_Iter.Set(m_ListaInfoManual);
		while (!m_TInfoManual_Set_Iter.IsAtEnd)
		{
			_ = m_TInfoManual_Set_Iter.GetRefElemento();
			m_TInfoManual_Set_Iter.BorraAct();
		}
		m_TInfoManual_Set_Iter.End();
	}

	private int InsertaInfosIntendenciaTipo(CMsb pMsb, uint uTipo, TInfoManual_Intendencia_Jugador pInfoIntendencia, uint uFliTitulo, int iLineaIni = 0)
	{
		int numIndexed = pMsb.GetNumIndexed();
		CIntInfoJug infoJug = Globals.g_pMundo.GetIntendencia().GetInfoJug();
		string titulo = Globals.g_pGestorStrGlobal.FindString(uFliTitulo);
		TInfoTokenTextoFormateado referenciaInfo = new TInfoTokenTextoFormateado();
		referenciaInfo.Init(null, titulo, iLineaIni, true);
		pInfoIntendencia.Inserta(referenciaInfo);
		int iLineaSig = iLineaIni + 1;
		for (int i = 0; i < numIndexed; i++)
		{
			CMsb byIndex = pMsb.GetByIndex(i);
			string pszKey = byIndex.FindKeyedStr("NOMBRE");
			uint indInfo = infoJug.GetIndInfo(pszKey);
			if (!infoJug.IsInfoVisible(indInfo) || (uint)infoJug.GetTipoInfo(indInfo) != uTipo)
			{
				continue;
			}
			string pszFliTxt = byIndex.FindKeyedStr("FLITXT");
			string pszTexto = "";
			if (Globals.g_pGestorStrMision != null)
			{
				pszTexto = Globals.g_pGestorStrMision.FindString(pszFliTxt);
			}
			bool bConseguida = infoJug.IsInfoConseguida(indInfo);
			int iSangria = 20;
			int iLinea = 0;
			int numLineasTextoFormateado = GetNumLineasTextoFormateado(pszTexto, bCentrado: false, iSangria, iLineaSig);
			iLinea = iLineaSig;
			iLineaSig += numLineasTextoFormateado;
			if (bConseguida)
			{
				TInfoTokenBMP tInfoTokenBMP = new TInfoTokenBMP();
				// Placed at the slot's x+3 and y-30, read from whichever line table is current.
				tInfoTokenBMP.Init(null, "Ok", null, GetPosXLinea(iLinea) + 3, GetPosYLinea(iLinea) + -30, _bPintarEnLineaIndicada: true);
				tInfoTokenBMP.CargaDatos();
				pInfoIntendencia.Inserta(tInfoTokenBMP);
			}
			CMsb msbTextoExplicativo = byIndex.FindKey("TEXTO_EXPLICATIVO");
			TInfoTokenTextoFormateado_Objetivo tInfoTokenTextoFormateado_Objetivo = new TInfoTokenTextoFormateado_Objetivo();
			if (msbTextoExplicativo != null)
			{
				// The explanatory text's string becomes the extra link opened instead of the map.
				tInfoTokenTextoFormateado_Objetivo.Init(msbTextoExplicativo.GetStr(), pszTexto, iLinea, iSangria);
			}
			else
			{
				tInfoTokenTextoFormateado_Objetivo.Init(pszTexto, iLinea, iSangria);
			}
			CMsb msbVisorPrincipal = byIndex.FindKey("INFOVISORPRINCIPAL");
			if (msbVisorPrincipal != null)
			{
				LoadMsbPosVisor(msbVisorPrincipal, tInfoTokenTextoFormateado_Objetivo.PosVisorPrincipal);
			}
			else
			{
				tInfoTokenTextoFormateado_Objetivo.PosVisorPrincipal.bInicializado = false;
			}
			CMsb msbVisorSecundario = byIndex.FindKey("INFOVISORSECUNDARIO");
			if (msbVisorSecundario != null)
			{
				LoadMsbPosVisor(msbVisorSecundario, tInfoTokenTextoFormateado_Objetivo.PosVisorSecundario);
			}
			else
			{
				tInfoTokenTextoFormateado_Objetivo.PosVisorSecundario.bInicializado = false;
			}
			CMsb msbTarget = byIndex.FindKey("TARGET");
			if (msbTarget != null)
			{
				LoadMsbTarget(msbTarget, tInfoTokenTextoFormateado_Objetivo.Target);
				tInfoTokenTextoFormateado_Objetivo.Target.pszToolTip = pszTexto;
			}
			else
			{
				tInfoTokenTextoFormateado_Objetivo.Target.bInicializado = false;
			}
			// May append the remaining-prisoner count to the text before it is inserted.
			RealizarTratamientoEspecificoMisionSiNecesario(tInfoTokenTextoFormateado_Objetivo, pszKey);
			pInfoIntendencia.Inserta(tInfoTokenTextoFormateado_Objetivo);
			// Filled after insertion; the page holds the token by reference, so it sees the value.
			byIndex.FindKeyedVector3("POSMAPA", ref tInfoTokenTextoFormateado_Objetivo.PosMundoLibretaObjetivos, new TVector3(float.MaxValue, float.MaxValue, float.MaxValue));
		}
		return iLineaSig;
	}

	/// <summary>
	/// Map angle from the camera of the placement showing the exterior (principal first): camera
	/// number 1, 2, 3 gives 90, 180, 270 and anything else 0. If neither shows it, the angle stored
	/// on entry is used; 0 when the exterior scenario is unavailable.
	/// </summary>
	private int CalcularAnguloPresentacionMapa()
	{
		int result = 0;
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		if (idEscenarioMundoVisualByName >= 0)
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(idEscenarioMundoVisualByName);
			if (descEscenario != null)
			{
				CEscenarioMundoVisual emv = descEscenario.GetEmv();
				if (emv != null)
				{
					CCamaraEscenarioVisual cCamaraEscenarioVisual = null;
					TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
					if (posVisorPrincipal.nEscenario == idEscenarioMundoVisualByName)
					{
						cCamaraEscenarioVisual = emv.GetCamara((uint)posVisorPrincipal.iCamara);
					}
					else
					{
						TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
						if (posVisorSecundario.nEscenario == idEscenarioMundoVisualByName)
						{
							cCamaraEscenarioVisual = emv.GetCamara((uint)posVisorSecundario.iCamara);
						}
					}
					if (cCamaraEscenarioVisual != null)
					{
						switch (cCamaraEscenarioVisual.GetNumCamara())
						{
						default:
							result = 0;
							break;
						case 1u:
							result = 90;
							break;
						case 2u:
							result = 180;
							break;
						case 3u:
							result = 270;
							break;
						}
					}
					else
					{
						result = m_InfoCamaraActual.iAngulo;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Map camera: the principal placement's camera if it shows the exterior, else the secondary's,
	/// else the camera stored on entry; 0 when the exterior scenario is unavailable.
	/// </summary>
	private int CalcularCamaraPresentacionMapa()
	{
		int result = 0;
		int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		if (idEscenarioMundoVisualByName >= 0)
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(idEscenarioMundoVisualByName);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
				if (posVisorPrincipal.nEscenario == idEscenarioMundoVisualByName)
				{
					result = posVisorPrincipal.iCamara;
				}
				else
				{
					TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
					if (posVisorSecundario.nEscenario == idEscenarioMundoVisualByName)
					{
						result = posVisorSecundario.iCamara;
					}
					else
					{
						result = m_InfoCamaraActual.iCamara;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// False with no page or on a locked page.
	/// </summary>
	private bool ModoActualProcesaComandos()
	{
		if (m_pActual == null)
		{
			return false;
		}
		return !m_pActual.bBloqueaLibreta;
	}

	/// <summary>
	/// The principal placement goes to window 2 when a secondary placement is set, else window 0,
	/// matching the layouts InsertaInfoLibreta chooses.
	/// </summary>
	private void ActualizaVisorPrimario()
	{
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor == null)
		{
			return;
		}
		TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
		TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
		if (posVisorPrincipal.bInicializado)
		{
			SetModificadoEstadoActualVisores();
			CVentanaVisorMundo cVentanaVisorMundo;
			if (posVisorSecundario.bInicializado)
			{
				cVentanaVisorMundo = gestorVentanasVisor.GetVentanaVisorMundo(2);
			}
			else
			{
				cVentanaVisorMundo = gestorVentanasVisor.GetVentanaVisorMundo(0);
			}
			cVentanaVisorMundo.SetEscenario(posVisorPrincipal.nEscenario, posVisorPrincipal.vCenter, posVisorPrincipal.iCamara, posVisorPrincipal.fInclinacion, posVisorPrincipal.fAngulo, posVisorPrincipal.fZoom);
		}
	}

	/// <summary>
	/// The secondary placement always goes to window 1.
	/// </summary>
	private void ActualizaVisorSecundario()
	{
		CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVentanasVisor != null)
		{
			TPosVisorLibreta posVisorPrincipal = GetPosVisorPrincipal();
			TPosVisorLibreta posVisorSecundario = GetPosVisorSecundario();
			if (posVisorSecundario.bInicializado)
			{
				SetModificadoEstadoActualVisores();
				gestorVentanasVisor.GetVentanaVisorMundo(1).SetEscenario(posVisorSecundario.nEscenario, posVisorSecundario.vCenter, posVisorSecundario.iCamara, posVisorSecundario.fInclinacion, posVisorSecundario.fAngulo, posVisorSecundario.fZoom);
			}
		}
	}

	/// <summary>
	/// Decides whether paging may move between two pages. Two unlocked named pages group unless
	/// either is OBJETIVOS or LIBRETAMANUAL, in which case only equal names match. Failing that,
	/// two numbered parts group when the second has the higher number. E.g. A and B: true;
	/// OBJETIVOS and A: false; parts 1 and 2: true.
	/// </summary>
	private bool ElementosSonDelMismoGrupo(TInfoManual pElemPrimero, TInfoManual pElemSegundo)
	{
		bool result = false;
		if (!pElemPrimero.bBloqueaLibreta && !pElemSegundo.bBloqueaLibreta && pElemPrimero.pszToken != null && pElemSegundo.pszToken != null)
		{
			if (Base.strcmp(pElemPrimero.pszToken, "OBJETIVOS") == 0 || Base.strcmp(pElemSegundo.pszToken, "OBJETIVOS") == 0 || Base.strcmp(pElemPrimero.pszToken, "LIBRETAMANUAL") == 0 || Base.strcmp(pElemSegundo.pszToken, "LIBRETAMANUAL") == 0)
			{
				result = Base.strcmp(pElemPrimero.pszToken, pElemSegundo.pszToken) == 0;
			}
			else
			{
				result = true;
			}
		}
		if (!result && pElemPrimero.iParteActual != -1 && pElemSegundo.iParteActual != -1)
		{
			result = pElemSegundo.iParteActual > pElemPrimero.iParteActual;
		}
		return result;
	}

	/// <summary>
	/// Unloads the outgoing page unless it is an objectives page, then selects the page at iActual,
	/// or MENUPRIN for -1 (none if missing). It picks the line table by the page's graphics flag,
	/// with the 32-slot table for no page, and loads the new page while in the mode. Finally it
	/// shows or hides the objectives and menu buttons.
	/// </summary>
	private void CambiaElActual(int iActual)
	{
		if (m_pActual != null && !EsDeCargaEstatica(m_pActual))
		{
			m_pActual.DesCargaDatos();
		}
		if (iActual == -1)
		{
			m_iActual = BuscaInfoManualPorToken("MENUPRIN");
		}
		else
		{
			m_iActual = iActual;
		}
		if (m_iActual >= 0)
		{
			m_pActual = m_ListaInfoManual.GetElem(m_iActual);
		}
		else
		{
			m_pActual = null;
		}
		if (m_pActual != null && m_pActual.bListaLineasConGrafico)
		{
			m_pTablaOffsetLineas = s_TablaOffsetLineas_ConGrafico;
			m_iNumTablaOffsetLineas = 23;
		}
		else
		{
			m_pTablaOffsetLineas = s_TablaOffsetLineas_SinGrafico;
			m_iNumTablaOffsetLineas = 32;
		}
		if (m_bDentroDeEsteModo && m_pActual != null && !EsDeCargaEstatica(m_pActual))
		{
			m_pActual.CargaDatos();
		}
		if (ModoActualProcesaComandos())
		{
			m_pObjetivos.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_Mission"));
			m_pMenu.SetBitmap(m_pResourceLibraryStatic.GetBitmapByName("Boton_MenuPrincipal"));
		}
		else
		{
			m_pObjetivos.SetBitmap(null);
			m_pMenu.SetBitmap(null);
		}
	}

	/// <summary>
	/// Adds a plain text line whose link is the explanatory text's string.
	/// </summary>
	private void InsertarObjetivoDeTextoExplicativo(TInfoManual_Intendencia_Jugador pInfoIntendencia, CMsb pMsbTextoExplicativo, string pszTexto, int iLinea, int iSangria)
	{
		TInfoTokenTextoFormateado referenciaInfo = new TInfoTokenTextoFormateado();
		referenciaInfo.Init(pMsbTextoExplicativo.GetStr(), pszTexto, iLinea, false, iSangria, TTipoToken.TOKEN_TEXTO_FORMATEADO);
		pInfoIntendencia.Inserta(referenciaInfo);
	}

	/// <summary>
	/// Each section starts with a non-blank line giving its name, followed by GFX, TEXTFMT and
	/// BLOQUEA lines up to ENDTOKEN; other lines inside a section are ignored. Each finished page
	/// is appended, followed by any continuation parts the splitter returns.
	/// </summary>
	private void CargarTokensDesdeFichero(CFichero pFile)
	{
		string pszLine = "";
		while (!pFile.Eof())
		{
			pszLine = "";
			while (!pFile.Eof() && pszLine.Length == 0)
			{
				pszLine = pFile.ReadLn();
			}
			if (pszLine.Length <= 0)
			{
				continue;
			}
			TInfoManual tInfoManual = new TInfoManual();
			tInfoManual.Init(pszLine);
			int iLineaSig = 2;
			bool bFinToken = false;
			while (!pFile.Eof() && !bFinToken)
			{
				pszLine = "";
				while (!pFile.Eof() && pszLine.Length == 0)
				{
					pszLine = pFile.ReadLn();
				}
				// Marks the page as having graphics, so only text blocks after this line are
				// counted against the 23-slot table.
				if (Base.strncmp(pszLine, "GFX", 3) == 0)
				{
					TInfoTokenBMP tInfoTokenBMP = new TInfoTokenBMP();
					tInfoTokenBMP.Init(pFile, pszLine);
					tInfoManual.Inserta(tInfoTokenBMP);
					tInfoManual.bListaLineasConGrafico = true;
				}
				else if (Base.strncmp(pszLine, "TEXTFMT", 7) == 0)
				{
					// Selects the table for this page before the block's lines are counted.
					EstablecerTablaOffsetLineasApropiada(tInfoManual);
					TInfoTokenTextoFormateado tInfoTokenTextoFormateado = new TInfoTokenTextoFormateado();
					iLineaSig = tInfoTokenTextoFormateado.InitWithLinea(this, pFile, pszLine, iLineaSig);
					tInfoManual.Inserta(tInfoTokenTextoFormateado);
				}
				else if (Base.strncmp(pszLine, "BLOQUEA", 7) == 0)
				{
					tInfoManual.bBloqueaLibreta = true;
				}
				else if (Base.strncmp(pszLine, "ENDTOKEN", 8) == 0)
				{
					bFinToken = true;
				}
			}
			m_ListaInfoManual.Inserta(tInfoManual);
			TInfoManual tInfoManualParte = tInfoManual;
			tInfoManualParte = DivideEnDosInfoManualSiNecesario(tInfoManualParte);
			while (tInfoManualParte != null)
			{
				m_ListaInfoManual.Inserta(tInfoManualParte);
				tInfoManualParte = DivideEnDosInfoManualSiNecesario(tInfoManualParte);
			}
		}
	}

	/// <summary>
	/// Index of the first page named pszToken, or -1.
	/// </summary>
	private int BuscaInfoManualPorToken(string pszToken)
	{
		int result = -1;
		int indice = 0;
		bool bEncontrado = false;
		m_TInfoManual_Set_Iter.Set(m_ListaInfoManual);
		while (!bEncontrado && !m_TInfoManual_Set_Iter.IsAtEnd)
		{
			TInfoManual current = m_TInfoManual_Set_Iter.GetRefElemento();
			if (Base.strcmp(pszToken, current.pszToken) == 0)
			{
				bEncontrado = true;
				result = indice;
			}
			m_TInfoManual_Set_Iter++;
			indice++;
		}
		m_TInfoManual_Set_Iter.End();
		return result;
	}

	private void IniInfoEspecificaMisiones()
	{
		if (Globals.g_pJuego != null && Globals.g_pJuego.GetNomMisionActualString().Length > 0 && Base.strcmp(Globals.g_pJuego.GetNomMisionActualString(), "CZ") == 0)
		{
			m_InfoEspecificaMisiones.CZ_NumPrisioneros = CalcularNumeroPrisionerosCZ();
		}
	}

	/// <summary>
	/// Counts creatures in the world's list whose visibility flag 42 is set.
	/// </summary>
	private int CalcularNumeroPrisionerosCZ()
	{
		int numPrisioneros = 0;
		if (Globals.g_pMundo != null && Globals.g_pMundo.GetListaChusmas() != null)
		{
			CDynamicSet<CBicho> listaChusmas = Globals.g_pMundo.GetListaChusmas();
			m_CBicho_Set_Iter.Set(listaChusmas);
			while (!m_CBicho_Set_Iter.IsAtEnd)
			{
				if (m_CBicho_Set_Iter.GetRefElemento().GetFlagsVisibilidad().IsSet(42))
				{
					numPrisioneros++;
				}
				m_CBicho_Set_Iter++;
			}
			m_CBicho_Set_Iter.End();
		}
		return numPrisioneros;
	}

	/// <summary>
	/// For the REPARTE_UNIFORMES objective with a link, appends the prisoners still to free,
	/// CZ_NumPrisioneros minus the PRIS_LIBERADOS variable, when positive. E.g. 10 counted and 7
	/// freed turn "Text" into "Text (3)"; 0 or less leaves the text alone.
	/// </summary>
	private void RealizarTratamientoEspecificoMisionSiNecesario(TInfoTokenTextoFormateado pInfoToken, string pszClave)
	{
		if (Base.strcmp(pszClave, "REPARTE_UNIFORMES") == 0 && Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null && Globals.g_pMundo.GetIntendencia().GetVariables() != null && pInfoToken.pszLink != null)
		{
			int prisionerosLiberados = Globals.g_pMundo.GetIntendencia().GetVariables().GetInt("PRIS_LIBERADOS");
			int prisionerosRestantes = m_InfoEspecificaMisiones.CZ_NumPrisioneros - prisionerosLiberados;
			string textoConCuenta = "";
			if (prisionerosRestantes > 0)
			{
				textoConCuenta = $"{pInfoToken.pszTexto} ({prisionerosRestantes:D})";
				pInfoToken.pszTexto = textoConCuenta;
			}
		}
	}

	/// <summary>
	/// Selects the page's line table and lays out its text through GetInfoTexto, which can move
	/// overlapping blocks down; it returns null.
	/// </summary>
	private TInfoManual DivideEnDosInfoManualSiNecesario(TInfoManual pInfoManual, bool bPasarReferenciasTokensGraficos = false)
	{
		EstablecerTablaOffsetLineasApropiada(pInfoManual);
		TInfoTokenTextoFormateado infoTexto = pInfoManual.GetInfoTexto(m_iNumTablaOffsetLineas);
		return null;
	}

	/// <summary>
	/// Leaves the table switched for later calls as well, not only for this page.
	/// </summary>
	private void EstablecerTablaOffsetLineasApropiada(TInfoManual pInfoManual)
	{
		if (pInfoManual.bListaLineasConGrafico)
		{
			m_pTablaOffsetLineas = s_TablaOffsetLineas_ConGrafico;
			m_iNumTablaOffsetLineas = 23;
		}
		else
		{
			m_pTablaOffsetLineas = s_TablaOffsetLineas_SinGrafico;
			m_iNumTablaOffsetLineas = 32;
		}
	}

	/// <summary>
	/// Moves every text token after the marker from origin to destination, renumbering each to
	/// start after the previous one, the first after pInfoTextoNuevo. Bitmap tokens after the
	/// marker move too when requested. The iterator is not advanced after BorraAct, which detaches
	/// the current token.
	/// </summary>
	private void PasarTokensTextoSobrantes(TInfoManual pInfoOrigen, TInfoManual pInfoDestino, TInfoTokenTextoFormateado pInfoTextoMarcador, TInfoTokenTextoFormateado pInfoTextoNuevo, bool bPasarReferenciasTokensGraficos)
	{
		bool bTrasMarcador = false;
		CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(pInfoOrigen.m_ListaToken);
		TInfoTokenTextoFormateado pInfoTextoAnterior = pInfoTextoNuevo;
		while (!cLinkedListIterator.IsAtEnd)
		{
			bool bAvanzar = true;
			TInfoToken current = ((TInfoToken)cLinkedListIterator);
			switch (current.TipoToken)
			{
			case TTipoToken.TOKEN_BITMAP:
				// & on two bools gives the same result as &&, without short-circuiting.
				if (bPasarReferenciasTokensGraficos & bTrasMarcador)
				{
					pInfoDestino.Inserta(current);
					bAvanzar = false;
					cLinkedListIterator.BorraAct();
				}
				break;
			case TTipoToken.TOKEN_TEXTO_FORMATEADO:
			case TTipoToken.TOKEN_TEXTO_FORMATEADO_OBJETIVO:
				if (bTrasMarcador)
				{
					((TInfoTokenTextoFormateado)current).iLinea = pInfoTextoAnterior.iLinea + GetNumLineasTextoFormateado(pInfoTextoAnterior.pszTexto, pInfoTextoAnterior.bCentrado, pInfoTextoAnterior.iSangria, pInfoTextoAnterior.iLinea);
					pInfoTextoAnterior = (TInfoTokenTextoFormateado)current;
					pInfoDestino.Inserta(current);
					cLinkedListIterator.BorraAct();
					bAvanzar = false;
				}
				else if ((TInfoTokenTextoFormateado)current == pInfoTextoMarcador)
				{
					bTrasMarcador = true;
				}
				break;
			}
			if (bAvanzar)
			{
				cLinkedListIterator++;
			}
		}
	}

	/// <summary>
	/// True only when the mission file loads and its TIENE_TEXTOS_ESPECIFICOS is non-zero; the file
	/// is unloaded again.
	/// </summary>
	private bool ExistenTextosEspecificosMision()
	{
		bool result = false;
		if (Globals.g_pMundo != null && Globals.g_pGlobalInfo != null)
		{
			string p_pszPath = $"{"DATA\\MISIONES\\"}{Globals.g_pGlobalInfo.GetDirectorio()}\\{Globals.g_pJuego.GetFileManualLibreta()}";
			CInfoCMsb cInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(p_pszPath, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
			if (cInfoCMsb != null)
			{
				if (cInfoCMsb.GetMsb().FindKeyedInt("TIENE_TEXTOS_ESPECIFICOS") != 0)
				{
					result = true;
				}
				Globals.g_pGestorCMsb.UnLoadMsb(cInfoCMsb);
			}
		}
		return result;
	}

	/// <summary>
	/// Removes earlier objectives pages, adds a new OBJETIVOS page, fills it from mission data at
	/// once and appends continuation parts while the splitter returns them. The page is recorded as
	/// m_pInfoManualObjetivos so EliminarObjetivos can remove it.
	/// </summary>
	private void AnyadirObjetivos()
	{
		EliminarObjetivos();
		TInfoManual_Intendencia_Jugador tInfoManual_Intendencia_Jugador = new TInfoManual_Intendencia_Jugador();
		tInfoManual_Intendencia_Jugador.bBloqueaLibreta = true;
		tInfoManual_Intendencia_Jugador.Init("OBJETIVOS", TTipoInfoManual.INFOMANUAL_INTENDENCIA);
		m_ListaInfoManual.Inserta(tInfoManual_Intendencia_Jugador);
		tInfoManual_Intendencia_Jugador.CargaDatos();
		TInfoManual tInfoManual = tInfoManual_Intendencia_Jugador;
		while (true)
		{
			tInfoManual = DivideEnDosInfoManualSiNecesario(tInfoManual, bPasarReferenciasTokensGraficos: true);
			if (tInfoManual == null)
			{
				break;
			}
			m_ListaInfoManual.Inserta(tInfoManual);
		}
		m_pInfoManualObjetivos = tInfoManual_Intendencia_Jugador;
	}

	/// <summary>
	/// Only objectives pages count as static: they are filled once when built, so page changes
	/// neither unload nor reload them.
	/// </summary>
	private bool EsDeCargaEstatica(TInfoManual pInfo)
	{
		bool result = false;
		if (pInfo.uTipoInfoManual == TTipoInfoManual.INFOMANUAL_INTENDENCIA)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds the same bitmap token objects to the destination, so both pages share them.
	/// </summary>
	private void CopiaRefTokensGraficos(TInfoManual pInfoOrigen, TInfoManual pInfoDestino)
	{
		CLinkedListIterator<TInfoToken> cLinkedListIterator = new CLinkedListIterator<TInfoToken>(pInfoOrigen.m_ListaToken);
		while (!cLinkedListIterator.IsAtEnd)
		{
			TInfoToken current = ((TInfoToken)cLinkedListIterator);
			if (current.TipoToken == TTipoToken.TOKEN_BITMAP)
			{
				pInfoDestino.Inserta(current);
			}
			cLinkedListIterator++;
		}
	}

	/// <summary>
	/// Unloads and removes the objectives page and the parts following it (iParteActual &gt; 0),
	/// stopping at the last part or at the first page that isn't a part, and clears m_pActual if it
	/// pointed at a removed page. A single-part page has bUltimaParte set, so only it is removed.
	/// </summary>
	private void EliminarObjetivos()
	{
		if (m_pInfoManualObjetivos != null)
		{
			m_pInfoManualObjetivos.DesCargaDatos();
			bool bEncontrado = false;
			bool bFin = false;
			m_TInfoManual_Set_Iter.Set(m_ListaInfoManual);
			while (!m_TInfoManual_Set_Iter.IsAtEnd && !bFin)
			{
				TInfoManual tInfoManual = m_TInfoManual_Set_Iter.GetRefElemento();
				if (tInfoManual == m_pInfoManualObjetivos)
				{
					bFin = tInfoManual.bUltimaParte;
					if (m_pActual == tInfoManual)
					{
						m_pActual = null;
					}
					bEncontrado = true;
					// BorraAct removes the current page; the iterator is not advanced after it.
					m_TInfoManual_Set_Iter.BorraAct();
				}
				else if (bEncontrado)
				{
					if (tInfoManual.iParteActual > 0)
					{
						bFin = tInfoManual.bUltimaParte;
						tInfoManual.DesCargaDatos();
						if (m_pActual == tInfoManual)
						{
							m_pActual = null;
						}
						m_TInfoManual_Set_Iter.BorraAct();
					}
					else
					{
						bFin = true;
					}
				}
				else
				{
					m_TInfoManual_Set_Iter++;
				}
			}
			m_TInfoManual_Set_Iter.End();
		}
		m_pInfoManualObjetivos = null;
	}

	/// <summary>
	/// Fills a placement from ESCENARIO, POS, CAMARA (default -1), INCLINACION (40), GIRO (0) and
	/// ZOOM (1); without a non-empty ESCENARIO it stays unset. An unknown scenario name stores
	/// whatever id the lookup returns.
	/// </summary>
	public static void LoadMsbPosVisor(CMsb pMsbVisor, TPosVisorLibreta PosVisor)
	{
		PosVisor.bInicializado = false;
		if (pMsbVisor == null)
		{
			return;
		}
		string nombreEscenario = pMsbVisor.FindKeyedStr("ESCENARIO", "");
		if (nombreEscenario.Length > 0)
		{
			PosVisor.nEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
			pMsbVisor.FindKeyedVector3("POS", ref PosVisor.vCenter);
			PosVisor.iCamara = pMsbVisor.FindKeyedInt("CAMARA", -1);
			PosVisor.fInclinacion = pMsbVisor.FindKeyedFloat("INCLINACION", 40f);
			PosVisor.fAngulo = pMsbVisor.FindKeyedFloat("GIRO", 0f);
			PosVisor.fZoom = pMsbVisor.FindKeyedFloat("ZOOM", 1f);
			PosVisor.bInicializado = true;
		}
	}

	/// <summary>
	/// Fills a target from ESCENARIO and POS; without a non-empty ESCENARIO it stays unset, and the
	/// tooltip is left for the caller.
	/// </summary>
	public static void LoadMsbTarget(CMsb pMsbTarget, TTarget pTarget)
	{
		pTarget.bInicializado = false;
		if (pMsbTarget == null)
		{
			return;
		}
		string nombreEscenario = pMsbTarget.FindKeyedStr("ESCENARIO", "");
		if (nombreEscenario.Length > 0)
		{
			pTarget.nEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
			pMsbTarget.FindKeyedVector3("POS", ref pTarget.vCenter);
			pTarget.bInicializado = true;
		}
	}
}
