/*
 * Runs a paged collection screen. Init builds a window manager, a root window and two graphic
 * buttons. CargaInformacionColeccionario reads pages and their pieces from a CMsb tree into
 * m_aTablaPaginas. When the mode is entered, CargaGraficosColeccionario walks that table to attach
 * bitmaps, and leaving the mode drops them again. Init must run first, because Run, Draw and the
 * input handlers all dereference m_pGestorVentanas. Page numbers in m_iPaginaActual count from 1,
 * while the table is indexed from 0. Button commands reach the root window, which passes them back
 * to the collection object held by the global game.
 */
using UnityEngine;
public class CColeccionario
{
	/// <summary>
	/// One piece of a page: its id, its screen position, the bitmap name read from the data, and a
	/// bitmap reference that is only filled while the graphics are loaded.
	/// </summary>
	public class TChichiNabo
	{
		public uint uId;
		public TVector2 VectorPos;
		public CBitmap m_pBitmap;
		public bool bDisponible;
		public string NombreBitmap=new string(new char[16]);
		public TChichiNabo()
		{
		}
	};
	/// <summary>
	/// uNumChichi is the loop bound for every walk over TablaChichis, so it must match the number
	/// of entries in that table.
	/// </summary>
	public class TPagina
	{
		public uint uNumChichi;
		public TChichiNabo[] TablaChichis;
		public TPagina()
		{
		}
	};
	// vars
	private int m_iPaginaActual;
	private CGraphicsResourceLibrary m_pResourceLibrary;
	private CBitmap m_pFondo;
	private CBitmap m_pBAnterior;
	private CBitmap m_pBSiguiente;
	/// <summary>
	/// Is -1 while no data is loaded, so every loop bounded by i&lt;m_iNumeroPaginas runs zero
	/// times in that state.
	/// </summary>
	private int m_iNumeroPaginas;
	private TPagina[] m_aTablaPaginas;
	private CGraphicsResourceLibrary m_pResourceLibraryChichis;
	/// <summary>
	/// Top-left corner of the background; stays -1 until CalcularPosiciones runs with a background
	/// loaded.
	/// </summary>
	private int m_iPosXColeccionario;
	private int m_iPosYColeccionario;
	private string m_szNombreFondo=new string(new char[16]);
	private string m_szFicheroBitMapsChichis=new string(new char[64]);
	// stuff
	private bool m_bOk;
	private V_CGestor m_pGestorVentanas;
	private V_CVentana_Raiz_Coleccionario m_pRaiz;
	private V_CBotonGrafico m_pAnterior;
	private V_CBotonGrafico m_pSiguiente;

	public CColeccionario()
	{
		m_bOk = false;
	}
	public void End()
	{
		if (m_bOk)
			LiberaVars();
	}
	public bool IsOk()
	{
		return m_bOk;
	}
	/// <summary>
	/// End releases any earlier state and BorraVars resets every field before the windows are
	/// rebuilt. Both buttons are inserted as children of the root window, which is how their
	/// commands reach OnCommand here. Returns 0 when m_bOk is set and 1 otherwise.
	/// </summary>
	public int Init()
	{
		End();
		BorraVars();
		m_pGestorVentanas=new V_CGestor();
		m_pGestorVentanas.Init();
		m_pRaiz=new V_CVentana_Raiz_Coleccionario();
		m_pRaiz.Init(0,null,TRect.Zero);
		m_pGestorVentanas.PonVentanaRaiz(m_pRaiz);
		m_pAnterior=new V_CBotonGrafico();
		m_pAnterior.Init(false,true);
		m_pRaiz.InsertaHija(m_pAnterior);
		m_pSiguiente=new V_CBotonGrafico();
		m_pSiguiente.Init(false,true);
		m_pRaiz.InsertaHija(m_pSiguiente);
		if ((((m_pGestorVentanas!=null) && (m_pRaiz!=null))&&(m_pAnterior!=null))&&(m_pSiguiente!=null))
		{
			m_bOk=true;
		}
		else
		{
			LiberaVars();
		}
		return (IsOk()) ? (0) : (1);
	}
	public void Run()
	{
		m_pGestorVentanas.Run();
	}
	/// <summary>
	/// Positions are recomputed on every frame, so the buttons follow video mode changes. The
	/// window manager draws last, after the page and the pieces.
	/// </summary>
	public void Draw(CRenderContext prc)
	{
		CalcularPosiciones();
		PintarPaginaActual(prc);		
		PintarChichiNabos(prc);
		m_pGestorVentanas.Draw(prc);
	}
	/// <summary>
	/// Every event first goes to the window manager, tagged with the collection mode. The event is
	/// then also checked here, so a right click reaches the windows and still leaves the mode.
	/// </summary>
	public void NotificaEventoInput(TEvInput pEvInput)
	{
		if (pEvInput.IsKbd())
			m_pGestorVentanas.NotificaEventoInputTeclado(ModosAplicacionEventos.Val.MODO_COLECCIONARIO,pEvInput);
		else if (pEvInput.IsMouse())
			m_pGestorVentanas.NotificaEventoInputRaton(ModosAplicacionEventos.Val.MODO_COLECCIONARIO,pEvInput);
		else
			m_pGestorVentanas.NotificaEventoInputJoystick(ModosAplicacionEventos.Val.MODO_COLECCIONARIO,pEvInput);
		if (pEvInput.Tipo==TEvInput.TTipo.RIGHTCLICK)
			VolverAlModoAnterior();
		if ( (pEvInput.IsKbd()) && (pEvInput.Tipo==TEvInput.TTipo.KEYDOWN) )
			switch (pEvInput.Keyboard.nKeyCode)
			{
			case Base.KEY.KEY_ESC:
				VolverAlModoAnterior();
				break;
			case Base.KEY.KEY_LEFT:
				SetAnterior();
				break;
			case Base.KEY.KEY_RIGHT:
				SetSiguiente();
				break;
			default:
				break;
			}
	}
	public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo)
	{
		CalcularPosiciones();
	}
	public void NotificaEventoCaptureChanged()
	{
		m_pGestorVentanas.NotificaEventoCaptureChanged();
	}
	public void NotificaEventoMouseOut()
	{
		m_pGestorVentanas.NotificaEventoMouseOut();
	}
	/// <summary>
	/// Only game and inventory are return targets; any other previous mode falls back to the game.
	/// </summary>
	public void VolverAlModoAnterior()
	{
		switch (Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior())
		{
			case CGestorAplicacion.TModo.MODO_JUEGO:
			{
				Globals.g_pGestorAplicacion.PeticionIrAJuego();
				break;
			}
			case CGestorAplicacion.TModo.MODO_INVENTARIO:
			{
				Globals.g_pGestorAplicacion.PeticionIrAInventario();
				break;
			}
			default:
			{
				// por sobre de q hayamoso dado el salto desde un mdo indeseado
				Globals.g_pGestorAplicacion.PeticionIrAJuego();
				break;
			}
		}
	}
	public CursorGrafico.Val GetCursorDeseado()
	{
		return CursorGrafico.Val.DEFECTO;
	}
	public void NotificaEntrandoEnEsteModo()
	{
		if (IsOk())
		{
			CargaGraficosColeccionario();
		}
	}
	public void NotificaSaliendoDeEsteModo()
	{
		DescargaGraficosColeccionario();
	}
	/// <summary>
	/// Stops at page 1: with 3 pages and page 1 current, nothing changes. With no data, both fields
	/// are -1, so neither SetAnterior nor SetSiguiente moves the page.
	/// </summary>
	public void SetAnterior()
	{
		if (m_iPaginaActual > 1)
		{
			m_iPaginaActual--;
		}
	}
	public void SetSiguiente()
	{
		if (m_iPaginaActual < m_iNumeroPaginas)
		{
			m_iPaginaActual++;
		}
	}
	/// <summary>
	/// Only command 1 from one of the two buttons turns the page; any other command or sender is
	/// ignored.
	/// </summary>
	public void OnCommand(V_CVentana pVentanaHijaNotificadora, uint nCommand , uint uParam)
	{
		if ( (ReferenceEquals(pVentanaHijaNotificadora,m_pAnterior)) && (nCommand==1) )
		{
			SetAnterior();
		}
		if ( (ReferenceEquals(pVentanaHijaNotificadora,m_pSiguiente)) && (nCommand==1) )
		{
			SetSiguiente();
		}
	}
	/// <summary>
	/// The root rectangle covers the whole video mode. The background is centred in the menu size
	/// from the preferences, whichever mode is active. For example, a 640-wide background in an
	/// 800-wide menu gives x=80. The buttons then sit at fixed offsets from that corner. Without a
	/// background, the previous corner is kept.
	/// </summary>
	public void CalcularPosiciones()
	{
		TVectorI2 vPosFondo=new TVectorI2();
		GE_TVideoMode VideoMode = new GE_TVideoMode();
		TRect Rect=new TRect();
		CAppWindow.GetAppWindow().GetVideoMode(ref VideoMode);
		// fer grande rectángulo y toda la ventana llenico
		GlobalMembers.SetRect(ref Rect,0,0,(int)VideoMode.uSizeX,(int)VideoMode.uSizeY);
		m_pRaiz.V_SetRect(Rect);
		if (m_pFondo!=null)
		{
			CGestorAplicacion.TModo TipoModoActivo=Globals.g_pGestorAplicacion.GetTipoModoActivo();
			if ( (TipoModoActivo==CGestorAplicacion.TModo.MODO_PREFERENCIAS_IMAGEN) || (TipoModoActivo==CGestorAplicacion.TModo.MODO_PREFERENCIAS_SONIDO) || (TipoModoActivo==CGestorAplicacion.TModo.MODO_PREFERENCIAS_CONTROLES) || (TipoModoActivo==CGestorAplicacion.TModo.MODO_AVISOINTENDENCIA) )
			{
				m_iPosXColeccionario=CalcCent1De1((int)m_pFondo.GetWidth(),(int)Globals.g_pPreferencias.GetSizeXModoVideoMenus());
				m_iPosYColeccionario=CalcCent1De1((int)m_pFondo.GetHeight(),(int)Globals.g_pPreferencias.GetSizeYModoVideoMenus());
			}
			else
			{
				m_iPosXColeccionario=CalcCent1De1((int)m_pFondo.GetWidth(),(int)Globals.g_pPreferencias.GetSizeXModoVideoMenus());
				m_iPosYColeccionario=CalcCent1De1((int)m_pFondo.GetHeight(),(int)Globals.g_pPreferencias.GetSizeYModoVideoMenus());
			}
		}
		vPosFondo.x=m_iPosXColeccionario;
		vPosFondo.y=m_iPosYColeccionario;
		// boton anterior a +25,+325
		if (m_pAnterior != null)
			m_pAnterior.SetPosAndSize(vPosFondo.x+25,vPosFondo.y+325);
		// boton siguiente a +425,+325
		if (m_pSiguiente != null)
			m_pSiguiente.SetPosAndSize(vPosFondo.x+425,vPosFondo.y+325);

	}
	/// <summary>
	/// Clears old data first. Each indexed child of PAGINAS becomes one page, and loading stops at
	/// the first page that returns nonzero. The result returned depends on IsOk, not on iRet.
	/// </summary>
	public int CargaInformacionColeccionario(CMsb pMsbColec)
	{
		int iRet=0;	
		DescargaInformacionColeccionario();
		if (pMsbColec != null)
		{
			CMsb	pMsbKeyForFondoDeFondo=pMsbColec.FindKey("FONDO");
			if (pMsbKeyForFondoDeFondo!=null)
				m_szNombreFondo=pMsbKeyForFondoDeFondo.GetStr();
			CMsb pMsbKeyForFicheroGraficos=pMsbColec.FindKey("FICHERO_GRAFICOS");
			if (pMsbKeyForFicheroGraficos!=null)
				m_szFicheroBitMapsChichis=pMsbKeyForFicheroGraficos.GetStr();
			CMsb pMsbKeyPAginas=pMsbColec.FindKey("PAGINAS");
			if (pMsbKeyPAginas!=null)
			{
				m_iNumeroPaginas=pMsbKeyPAginas.GetNumIndexed();
				if (m_iNumeroPaginas>0)
				{
					m_iPaginaActual=1;
					m_aTablaPaginas=Arrays.NewArray<TPagina>(m_iNumeroPaginas);
					if (m_aTablaPaginas!=null)
					{
						for (int i=0;i<m_iNumeroPaginas && iRet==0;i++)
						{
							iRet=CargarPagina(pMsbKeyPAginas.GetByIndex(i),m_aTablaPaginas[i]);
						}
					}
				}
			}	
		}
		return (IsOk()) ? (0) : (1);
	}
	/// <summary>
	/// False both for -1, meaning nothing is loaded, and for 0 pages.
	/// </summary>
	public bool HayColeccionario()
	{
		return m_iNumeroPaginas>0; // n hay pag => n hay colecc!
	}
	/// <summary>
	/// Sums the piece counts of all pages; pages with 4 and 6 pieces give 10.
	/// </summary>
	public int GetNumeroChichiNabos()
	{
		uint uChichiBuscados=0;
		for (int i=0;i<m_iNumeroPaginas;i++)
			uChichiBuscados+=m_aTablaPaginas[i].uNumChichi;
		return (int)uChichiBuscados;
	}
	/// <summary>
	/// Uses one library, from a fixed path, for the background and buttons, and a second one, from
	/// the file named in the data, for the pieces. The buttons show the illuminated bitmaps, while
	/// the plain ones are kept in m_pBAnterior and m_pBSiguiente. CalcularPosiciones runs after
	/// m_pFondo is set, so the centring uses its size.
	/// </summary>
	public int CargaGraficosColeccionario()
	{
		m_pResourceLibrary=new CGraphicsResourceLibrary();
		m_pResourceLibraryChichis=new CGraphicsResourceLibrary();
		int iRet=((m_pResourceLibrary!=null) && (m_pResourceLibraryChichis!=null))?0:1;
		if (iRet==0)
		{
			m_pResourceLibrary.Init("DATA\\INTERFAZ\\COLECCIONARIO.GRL");
			m_pFondo=m_pResourceLibrary.GetBitmapByName("COLECCIONARIO");
			m_pBAnterior=m_pResourceLibrary.GetBitmapByName("Boton_Anterior");
			m_pBSiguiente=m_pResourceLibrary.GetBitmapByName("Boton_Siguiente");
			// asociar graficos a botones
			m_pAnterior.SetBitmap(m_pResourceLibrary.GetBitmapByName("Boton_Anterior_Iluminado"));
			m_pSiguiente.SetBitmap(m_pResourceLibrary.GetBitmapByName("Boton_Siguiente_Iluminado"));
			
			CalcularPosiciones();
			CargaGraficosChichis();
		}
		return iRet;
	}
	/// <summary>
	/// Only bitmap references are dropped; the page and piece tables stay, so the next entry into
	/// the mode can reload the graphics from them.
	/// </summary>
	public void DescargaGraficosColeccionario()
	{
		m_pResourceLibraryChichis=null;
		m_pResourceLibrary=null;
		m_pFondo=null;
		m_pAnterior.SetBitmap(null);
		m_pSiguiente.SetBitmap(null);
		for ( int i=0; i<m_iNumeroPaginas ; i++ )
		{
			for (uint j=0 ; j < m_aTablaPaginas[i].uNumChichi ; j++ )
			{
				m_aTablaPaginas[i].TablaChichis[j].m_pBitmap=null;
			}
		}

	}
	/// <summary>
	/// Leaves -1 in the page index, the position and the page count, and "" in the names.
	/// </summary>
	private void BorraVars()
	{
		m_pResourceLibrary=null;
		m_pResourceLibraryChichis=null;
		m_pFondo=null;
		m_iPaginaActual=-1;
		m_iPosYColeccionario=m_iPosXColeccionario=-1;
		m_bOk=false;
		m_pGestorVentanas=null;
		m_pRaiz=null;
		m_pAnterior=m_pSiguiente=null;
		m_szNombreFondo="";
		m_iNumeroPaginas=-1;
		m_szFicheroBitMapsChichis="";
		m_aTablaPaginas=null;
	}
	/// <summary>
	/// Graphics are released before information, because DescargaGraficosColeccionario walks
	/// m_aTablaPaginas using m_iNumeroPaginas, and DescargaInformacionColeccionario resets both.
	/// </summary>
	private void LiberaVars()
	{
		// POR SI ACASO LLAMA A DESCARGAR GRAFICOS
		DescargaGraficosColeccionario();
		DescargaInformacionColeccionario();
		// ventanas
		m_pGestorVentanas=null;
	}
	/// <summary>
	/// The file path is the interface folder plus the FICHERO_GRAFICOS value. Each piece's bitmap
	/// is looked up by its NombreBitmap.
	/// </summary>
	private void CargaGraficosChichis()
	{
		string szFich="DATA\\INTERFAZ\\";
		szFich+=m_szFicheroBitMapsChichis;
		m_pResourceLibraryChichis.Init(szFich);
		for ( int i=0; i<m_iNumeroPaginas ; i++ )
		{
			for (uint j=0 ; j < m_aTablaPaginas[i].uNumChichi ; j++ )
			{
				m_aTablaPaginas[i].TablaChichis[j].m_pBitmap=m_pResourceLibraryChichis.GetBitmapByName(m_aTablaPaginas[i].TablaChichis[j].NombreBitmap);
			}
		}
	}
	private void CambiaElActual(int iActual)
	{

	}
	/// <summary>
	/// Setting the page count to -1 makes later loops over pages skip.
	/// </summary>
	private void DescargaInformacionColeccionario()
	{
		if (m_iNumeroPaginas>0)
		{
			for (int i=0;i<m_iNumeroPaginas;i++)
			{
				m_aTablaPaginas[i].TablaChichis=null;
				m_aTablaPaginas[i].TablaChichis=null;
			}
			m_aTablaPaginas=null;
		}
		m_pFondo=null;
		m_iNumeroPaginas=-1;
		m_szNombreFondo="";
		m_szFicheroBitMapsChichis="";
	}
	/// <summary>
	/// Each indexed child of TROZOS becomes one piece, and loading stops at the first piece that
	/// fails. If TROZOS is absent, the page fields are left untouched.
	/// </summary>
	private int CargarPagina(CMsb pMsbPagina,TPagina pPagina)
	{
		int iRet=0;
		CMsb pMsbKeyTrozos=pMsbPagina.FindKey("TROZOS");
		if (pMsbKeyTrozos != null)
		{
			pPagina.uNumChichi=(uint)pMsbKeyTrozos.GetNumIndexed();
			if (pPagina.uNumChichi > 0)
			{
				pPagina.TablaChichis=Arrays.NewArray<TChichiNabo>(pPagina.uNumChichi);
				if (pPagina.TablaChichis!=null)
				{
					for (uint i=0;i<pPagina.uNumChichi && iRet==0;i++)
					{
						iRet=CargarChichiNabo(pMsbKeyTrozos.GetByIndex((int)i),pPagina.TablaChichis[i]);
					}
				}
			}
			else
			{
				pPagina.TablaChichis=null;
			}
		}

		return (IsOk() ) ? (0) : (1);
	}
	/// <summary>
	/// Resets the entry, then reads ID, BITMAP and COORDENADAS_PANTALLA in that order. A missing
	/// key sets iRet to 1, and every later key is then skipped, so uId stays uint.MaxValue when ID
	/// is absent.
	/// </summary>
	private int CargarChichiNabo (CMsb pMsbChichi , TChichiNabo pChichiNabo)
	{
		int iRet=0;
		// inicializamoh
		iRet=0;
		pChichiNabo.bDisponible=false;
		pChichiNabo.m_pBitmap=null;
		pChichiNabo.NombreBitmap="";
		pChichiNabo.uId=uint.MaxValue;
		pChichiNabo.VectorPos=TVector2.Zero;
		CMsb pMsbID=pMsbChichi.FindKey("ID");
		if (pMsbID != null)
		{
			pChichiNabo.uId=(uint)pMsbID.GetInt();
		}
		else
		{
			iRet=1;
		}
		CMsb pMsbBMP=pMsbChichi.FindKey("BITMAP");
		if (pMsbBMP!=null && iRet==0)
		{
			pChichiNabo.NombreBitmap=pMsbBMP.GetStr();
		}
		else
		{
			iRet=1;
		}
		CMsb pMsbPOS=pMsbChichi.FindKey("COORDENADAS_PANTALLA");
		if (pMsbPOS!=null && iRet==0)
		{
			pMsbPOS.GetVector2(ref pChichiNabo.VectorPos);
		}
		else
		{
			iRet=1;
		}
		return (IsOk()) ? (0) : (1);
	}
	private void PintarChichiNabos(CRenderContext prc)
	{
		
	}
	private void PintarPaginaActual(CRenderContext prc)
	{
	}
	/// <summary>
	/// Returns the offset that centres a width iWBot inside WVent, clamped at 0; 900 inside 800
	/// gives -50, which becomes 0.
	/// </summary>
	private int CalcCent1De1(int iWBot,int WVent)
	{
		int iRes=(WVent-iWBot)/2;
		if (iRes<0) 
			iRes=0;
		return iRes;
	}

}
/// <summary>
/// Passes child commands to the global game's collection object, when there is one.
/// </summary>
public class V_CVentana_Raiz_Coleccionario : V_CVentana
{
	public V_CVentana_Raiz_Coleccionario()
	{
	}
	public override void OnCommand(V_CVentana pVentanaHijaNotificadora, uint nCommand , uint uParam)
	{
		if (Globals.g_pJuego.GetColeccionario()!=null)
			Globals.g_pJuego.GetColeccionario().OnCommand(pVentanaHijaNotificadora,nCommand,uParam);
	}
}
