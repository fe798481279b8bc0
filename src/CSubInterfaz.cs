/// <summary>
/// Base of the sub-interfaces the supra-interface drives: one per controllable character
/// (CSubInterfazMochila), one for the rabble (CSubInterfazChusma) and one for a multiple selection
/// (CSubInterfazMultiple). It keeps the owner (dueno) and token the sub-interface was created
/// with, its state, whether it is the active one, and the state of the CONTROL/ENTER/SHIFT keys and
/// of keyboard control; each sub-interface supplies its own cursor, orders and controls.
/// </summary>
public abstract class CSubInterfaz
{
	public const int RES_OK = 0;
	public const int RES_ERROR = 1;

	public enum TEstado
	{
		NEUTRO,
		ITEM_ACTIVO
	}

	private bool m_bOk;
	protected int m_iDueno;
	protected string m_szToken;
	protected TEstado m_Estado;
	protected bool m_bActivo;
	protected bool m_bControladoPorTeclado;
	protected bool m_bCONTROLPulsado;
	protected bool m_bENTERPulsado;
	protected bool m_bSHIFTPulsado;
	protected CBatchUsuario m_pBatch;

	public CSubInterfaz()
	{
		m_bOk = false;
	}

	// Init con dueno y token del bicho (o "MULTIPLE")
	public int Init(int iDueno, string pszToken)
	{
		End();
		BorraVars();
		if (pszToken == null)
			return RES_ERROR;
		m_iDueno = iDueno;
		m_szToken = pszToken;
		m_bOk = true;
		return RES_OK;
	}

	public virtual void End()
	{
		if (IsOk())
		{
			BorraVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int GetDueno()
	{
		return m_iDueno;
	}

	public string GetTokenString()
	{
		return m_szToken;
	}

	// Buceando, el teclado manda las ordenes de buceo
	protected bool m_bModoBuzo
	{
		get
		{
			CBicho pBicho = GetBicho();
			return pBicho != null && pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO;
		}
	}

	//---------------------------------------------------------------------------
	// Cada tick y eventos
	//---------------------------------------------------------------------------
	public abstract void Run();
	public abstract void EvTeclado_KeyDown(int nVirtualKeyCode);
	public abstract void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion);
	public abstract void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton);
	public abstract void NotificaElementoPulsado(IdElem.Val idElem);

	// Click derecho sobre un elemento; solo lo atiende la mochila
	public virtual void NotificaElementoPulsadoRight(int iDueno, IdElem.Val idElem)
	{
		if (iDueno == m_iDueno)
			NotificaElementoPulsado(idElem);
	}

	public abstract void SetCONTROLPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor);
	public abstract void SetENTERPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor);
	public abstract void SetSHIFTPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor);

	//---------------------------------------------------------------------------
	// Cursor
	//---------------------------------------------------------------------------
	public abstract CursorGrafico.Val GetCursorGrafico();
	public abstract bool CompruebaCursorEsSensibleABicho(CBicho pBichoBajoCursor);
	public abstract bool CompruebaCursorEsSensibleAArea(CArea pAreaBajoCursor);
	public abstract bool CompruebaCursorActuaSobreManejable();

	// Por defecto el cursor actua sobre el bicho de la subinterfaz si es sensible a el
	public virtual bool CompruebaCursorActuaSobreSiMismo()
	{
		CBicho pBicho = GetBicho();
		return pBicho != null && CompruebaCursorEsSensibleABicho(pBicho);
	}

	//---------------------------------------------------------------------------
	// Info
	//---------------------------------------------------------------------------
	public abstract void RellenaTablaVisualizacionSubInterfaz(ref uint puIndex, TEstadoControl[] aControles);
	public abstract void GetSecuenciaCara(TValoresAnimacionCara tCaraSolicitada);

	// Sin bicho propio (seleccion multiple): ninguno; quien quiere el primero de la seleccion lo pide a la lista
	public virtual CBicho GetBicho()
	{
		return null;
	}

	public virtual IdAliado.Val GetId()
	{
		return IdAliado.GetIdAliadoPorToken(m_szToken);
	}

	// La subinterfaz de un solo bicho "selecciona" a ese bicho
	public virtual CLinkedListPtr<CBicho> GetListaBichosSeleccionados()
	{
		CLinkedListPtr<CBicho> pLista = new CLinkedListPtr<CBicho>();
		CBicho pBicho = GetBicho();
		if (pBicho != null)
			pLista.Inserta(pBicho);
		return pLista;
	}

	public virtual void CompruebaBichosSeleccionados()
	{
		CLinkedListPtr<CBicho> pLista = GetListaBichosSeleccionados();
		if (pLista != null && pLista.IsVacio())
			Desactiva();
	}

	public virtual void VaciaListaBichos()
	{
		CLinkedListPtr<CBicho> pLista = GetListaBichosSeleccionados();
		if (pLista != null)
			pLista.Vaciar();
	}

	// Items de la subinterfaz; sin mochila no hay items propios
	public virtual CLinkedListPtr<CItemSimple> GetListaItemsSubInterfaz()
	{
		return new CLinkedListPtr<CItemSimple>();
	}

	public virtual bool GetToolTip(IdElem.Val IdElem, string pszTextoHTip, TJVKey JVKey, ref string pszToolTip, int iSizeToolTip)
	{
		pszToolTip = "";
		return false;
	}

	//---------------------------------------------------------------------------
	// Ordenes
	//---------------------------------------------------------------------------
	public abstract void MandaOrden(TOrdenUsuario pOrden, bool bDesactivarItem = false);

	public virtual void MandaOrdenABichoSeleccionado(TOrdenUsuario pOrden, CBicho pBichoSeleccionado)
	{
		Globals.g_pJuego.GetGestorOrdenesUsuario().SendOrdenUsuario(pBichoSeleccionado, pOrden);
	}

	// Batch de ordenes del usuario ligado a esta subinterfaz (lo guarda la supra)
	public virtual void LigaBatch(CBatchUsuario pBatch)
	{
		m_pBatch = pBatch;
	}

	//---------------------------------------------------------------------------
	// Activacion
	//---------------------------------------------------------------------------
	public virtual void Activa()
	{
		m_bActivo = true;
		m_Estado = TEstado.NEUTRO;
	}

	public virtual void Desactiva()
	{
		m_bActivo = false;
		m_bCONTROLPulsado = false;
		m_bENTERPulsado = false;
		m_bSHIFTPulsado = false;
	}

	public virtual void Reactiva()
	{
		Desactiva();
		Activa();
	}

	public abstract void ActivaCirculoDeSeleccion();
	public abstract void DesactivaCirculoDeSeleccion();
	public abstract void Flashea();

	// Deja de flashear el bicho (o su habitaculo)
	public void Quitar_Flashea()
	{
		CBicho pBicho = GetBicho();
		if (pBicho == null)
			return;
		if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			pBicho = pBicho.GetBichoHabitaculoEnElQueEsta();
		pBicho.FlagsFlash_Clear(CFlashBichoConstants.TFLASHBICHO_POR_SELECCION);
	}

	//---------------------------------------------------------------------------
	// Control por teclado
	//---------------------------------------------------------------------------
	public virtual void NotificaComienzaControlPorTeclado()
	{
		m_bControladoPorTeclado = true;
	}

	public void NotificaFinControlPorTeclado()
	{
		m_bControladoPorTeclado = false;
	}

	public bool CompruebaEstaControladoPorTeclado()
	{
		return m_bControladoPorTeclado;
	}

	public virtual void NotificaEntradaEnVehiculo()
	{
		NotificaComienzaControlPorTeclado();
	}

	//---------------------------------------------------------------------------
	// Camara y escenarios
	//---------------------------------------------------------------------------
	// La camara del visor ve el bicho: la subinterfaz puede guardarla como la suya
	public void PuedesActualizarCamara()
	{
		ActualizaCamaraAsociada();
	}

	public virtual void ActualizaCamaraAsociada()
	{
		TInfoCamaraAsociada pInfo = GetInfoCamaraAsociada();
		CGestorVentanasVisor pGestor = Globals.g_pJuego.GetGestorVentanasVisor();
		if (pInfo == null || pGestor == null || pGestor.GetVisorMundoSeleccionado() == null)
			return;
		pInfo.fGiro = pGestor.GetVisorMundoSeleccionado().GetGiro().GetGrados();
		pInfo.fInclinacion = pGestor.GetVisorMundoSeleccionado().GetInclinacion().GetGrados();
	}

	// Sin camara propia
	public virtual TInfoCamaraAsociada GetInfoCamaraAsociada()
	{
		return null;
	}

	public virtual TAngulo GetDeltaAngGiro()
	{
		return TAngulo.c_ZeroAng;
	}

	public virtual TAngulo GetDeltaAngInclinacion()
	{
		return TAngulo.c_ZeroAng;
	}

	public virtual bool CompruebaVisorBloqueado()
	{
		return m_bControladoPorTeclado;
	}

	public virtual void SetGestionarCambioDeCamara(bool bGestionar)
	{
		if (bGestionar)
			ActualizaCamaraAsociada();
	}

	public virtual void NotificaCambioDeEscenario(int iNuevoEscenario)
	{
		ActualizaCamaraAsociada();
	}

	public virtual void NotificaMeAsomoAEscenario2D()
	{
		ActualizaCamaraAsociada();
	}

	public virtual void NotificaDejoDeAsomarmeAEscenario2D()
	{
		ActualizaCamaraAsociada();
	}

	// Corre en todas las subinterfaces cada tick; sin ventana dramatica propia no hay nada que hacer
	public virtual void Run_VentanaDramatica()
	{
	}

	//---------------------------------------------------------------------------
	// Grabar / cargar
	//---------------------------------------------------------------------------
	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
			BorraVars();
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_iDueno = _pRW.savType(m_iDueno);
			m_szToken = _pRW.savStandardSerialise(m_szToken);
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_bActivo = _pRW.savType(m_bActivo);
			m_bControladoPorTeclado = _pRW.savType(m_bControladoPorTeclado);
		}
		return RES_OK;
	}

	private void BorraVars()
	{
		m_iDueno = -1;
		m_szToken = "";
		m_Estado = TEstado.NEUTRO;
		m_bActivo = false;
		m_bControladoPorTeclado = false;
		m_bCONTROLPulsado = false;
		m_bENTERPulsado = false;
		m_bSHIFTPulsado = false;
		m_pBatch = null;
	}
}
