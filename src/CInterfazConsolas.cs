/// <summary>
/// Turns gamepad input into a mode-based control scheme for the player's team. The current TModo,
/// refined by sub-modes for the visor, normal play and inventory, decides which handler gets each
/// event from EvJoystick_Input and which per-frame routine Run executes. m_Modo changes only in
/// EntraEnModo and BorraVars, and EntraEnModo first calls SalDeModo on the old mode. Leaving a
/// selection mode is therefore what commits its choice: selecting an ally, sending the chosen
/// cursor option's order, or arming or using an item. Selection modes keep their ids, options and
/// indices in fields and push them to the terminal for display, while movement and actions reach
/// the world as TOrdenUsuario orders sent to the active sub-interface. Init must run first, because
/// it resets state, records the ally order and creates the helper that handles M_TARGET.
/// </summary>
public class CInterfazConsolas
{
	public enum TModo
	{
		M_NEUTRO = 0,
		M_NORMAL = 1,
		M_VISOR = 2,
		M_SELECCION_ALIADO = 3,
		M_SELECCION_CURSOR = 4,
		M_SELECCION_ITEM = 5,
		M_TARGET = 6,
		M_INVENTARIO = 7
	}

	public enum TSubModoVisor
	{
		SMV_SCROLL = 0,
		SMV_CAMARASYZOOM = 1
	}

	public enum TSubModoNormal
	{
		SMN_NORMAL = 0,
		SMN_EN_VENTANA_DRAMATICA = 1
	}

	public enum TSubModoInventario
    {
		SMI_NORMAL = 0,
		SMI_SELECCION_INTERCAMBIO = 1
    }

	/// <summary>
	/// Several of these constants repeat as literals further down (100, 20, 5000). Changing a
	/// constant here does not change those uses.
	/// </summary>
	private const float MINIMO_DESPLAZAMIENTO_PARA_MOVER_VISOR = 100f;
	private const float SCROLL_CONSOLA = 16f;
	private const float VECTOR_CALCULO_GIRO_CAMARA_INTERIORES = 30f;
	private const float ZOOM_CONSOLA_SIN_TABLA = 1.05f;
	private const int MAXNUMCURSORES = 20;
	private const int MAXNUMITEMS = 20;
	private const int MAXNUMALIADOS = 20;
	private const float MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE = 100f;
	/// <summary>
	/// This equals the square of the 100 constant above it, and the filter functions compare it
	/// against Dist2Vector results.
	/// </summary>
	private const float MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2 = 10000f;
	private const float ALTURA_CUSORES = 55f;
	private const float MAX_DIF_ANGULO_GIRO = 45f;
	private const float MAX_DIF_ANGULO_INCLINACION_INF = -16f;
	private const float MAX_DIF_ANGULO_INCLINACION_SUP = 8f;
	private const float MIN_DESPLAZAMIENTO_MOVER_DRAMATICA = 100f;
	private const float ANG_INCREMENTO_GIRO_DRAMATICA = 3f;
	private const float ANG_INCREMENTO_INCL_DRAMATICA = 3f;
	private const float MAX_ANGULO_IR_IZQ = 270f;
	private const float MIN_ANGULO_IR_IZQ = 90f;
	private const float MAX_DISTANCIA2_CABLE_A_VENTANA = 5000f;
	private const float MIN_RADIO_SELECCION = 100f;
	private const float MIN_ANGULO_DESELECCIONAR_ARRIBA = 60f;
	private const float MAX_ANGULO_DESELECCIONAR_ARRIBA = 120f;
	private const float MIN_ANGULO_AVANZAR_DERECHA = 300f;
	private const float MAX_ANGULO_AVANZAR_DERECHA = 60f;
	private const float MIN_ANGULO_DESELECCIONAR_ABAJO = 240f;
	private const float MAX_ANGULO_DESELECCIONAR_ABAJO = 300f;
	private const float MAX_DISTANCIA_INTERCAMBIO2 = 5000f;

	/// <summary>
	/// Set by Init and cleared by End. End only releases state while this is true, so calling End
	/// twice, or before Init, does nothing.
	/// </summary>
	private bool m_bOk;
	public TModo m_Modo;
	public TSubModoVisor m_SubModoVisor;
	public TSubModoNormal m_SubModoNormal;
	public TSubModoInventario m_SubModoInventario;
	/// <summary>
	/// Edge latch for stick-driven steps. It is set once a push produces a step and cleared when
	/// the stick returns inside the threshold, so holding the stick moves a selection once rather
	/// than every frame. EntraEnModo clears it, so each new mode starts unlatched.
	/// </summary>
	public bool m_bYaHeMovidoJoystick;

	/// <summary>
	/// Stick magnitude thresholds read from global parameters in Init. BorraVars zeroes them first,
	/// so before Init any nonzero deflection exceeds them.
	/// </summary>
	public float m_fMinRadioMoverse;
	public float m_fMinRadioCorrer;

	/// <summary>
	/// Accumulated view offsets for the dramatic window sub-mode. They are zeroed on entering it,
	/// changed in 3 degree steps by Run_SubModoNormalEnVentanaDramatica, and read out through
	/// GetDeltaAngGiro and GetDeltaAngInclinacion.
	/// </summary>
	public TAngulo m_AnguloDeltaGiro;
	public TAngulo m_AnguloDeltaIncl;

	/// <summary>
	/// Ally ring: m_iNumAliados ids sit in m_aIdAliadosOrdenados, and m_iAliadoSel indexes them or
	/// is -1 for none. m_iAliadoSelAnterior keeps the index committed on the last exit from ally
	/// selection, so SalDeModo only reselects when the index changed.
	/// </summary>
	public int m_iNumAliados;
	public int m_iAliadoSel;
	public int m_iAliadoSelAnterior;
	/// <summary>
	/// Sized 20 to match MAXNUMALIADOS. RellenaTablaIdsAliados writes one slot per sub-interface
	/// with no bound check, so the list given to Init must hold at most 20 entries.
	/// </summary>
	public IdAliado.Val[] m_aIdAliadosOrdenados = new IdAliado.Val[20];
	/// <summary>
	/// True once the visor has been told to follow the selected bicho. The movement handlers and
	/// FinalizaAccion test it so that VisorSigueABicho is requested only once. Entering M_NORMAL or
	/// M_VISOR clears it.
	/// </summary>
	public bool m_bVisorSiguiendoABicho;

	/// <summary>
	/// Cursor options are rebuilt into m_ConjOpcionesCursor on entering M_SELECCION_CURSOR.
	/// m_iNumCursores is recounted (at most 20) every time the cursors are drawn, and
	/// m_iOpcionCursorSel indexes the set or is -1.
	/// </summary>
	public int m_iNumCursores;
	public int m_iOpcionCursorSel;
	public CLinkedListPtr<CBicho> m_ListaBichosInteresantesCercanos = new CLinkedListPtr<CBicho>();
	public CLinkedList<TVallaInteresante> m_ListaVallasInteresantesCercanas = new CLinkedList<TVallaInteresante>();
	public CLinkedList<TFachadaInteresante> m_ListaFachadasInteresantesCercanas = new CLinkedList<TFachadaInteresante>();
	public CDynamicSet<TInfoBichoInteresante> m_ConjOpcionesCursor = new CDynamicSet<TInfoBichoInteresante>();
	/// <summary>
	/// Taken from global parameters. When true, every stage of the cursor scan stops adding options
	/// once the set holds one.
	/// </summary>
	public bool m_bUnSoloBichoInteresante;
	/// <summary>
	/// Shared with CompruebaEligeInfoInteresanteSiMasCercano and Pri_MuestraCursores; each use
	/// calls Set and finishes with End.
	/// </summary>
	private CDynamicSetIterator<TInfoBichoInteresante> m_TInfoBichoInteresante_Set_Iter = new CDynamicSetIterator<TInfoBichoInteresante>();

	public CICModoTarget m_pICModoTarget;
	/// <summary>
	/// Weapon picked in item selection, or ELEM_NULO. Run_ArmaSeleccionada drops it once the active
	/// bicho no longer has it available, and target mode can be entered only while it is set.
	/// </summary>
	public IdElem.Val m_IdArma;

	/// <summary>
	/// m_iItemSel is -1 for no choice, although BorraVars starts it at 0. Leaving item selection
	/// resets it to -1.
	/// </summary>
	public int m_iNumItems;
	public int m_iItemSel;
	public CDynamicSet<TInfoItemDisponible> m_ConjItems = new CDynamicSet<TInfoItemDisponible>();
    private CDynamicSetIterator<TInfoItemDisponible> m_TInfoItemDisponible_Set_Iter = new CDynamicSetIterator<TInfoItemDisponible>();

    /// <summary>
    /// Index in the ally ring marked with down during ally selection, or -1. Releasing the right
    /// trigger while it is set opens that ally's inventory instead of only selecting the ally.
    /// </summary>
    public int m_iInventarioAliadoSel;
    public int m_iInventarioAliadoIntercambio;
    /// <summary>
    /// Inventory faces. After CompruebaCarasParaInventario, slot 0 holds the selected bicho and
    /// nearby allies follow. m_iInventarioAliadoIntercambio indexes the face chosen for exchange (1
    /// or more, -1 for none). m_iInventarioAliadoIntercambioActual is the face whose grid was last
    /// generated, so the grid is rebuilt only when the choice changes.
    /// </summary>
    public IdAliado.Val[] m_aIdCarasInventarioOrdenadas = new IdAliado.Val[20];
    public int m_iNumCarasInventario;
    public int m_iInventarioAliadoIntercambioActual;

    /// <summary>
    /// These iterators are members reused by several methods. Each walk calls Set and ends with
    /// End, so two walks on the same iterator must never overlap. For example,
    /// RellenaTablaIdsAliados and CompruebaCarasParaInventario both use the sub-interface iterator.
    /// </summary>
    private CLinkedListPtrIterator<CSubInterfaz> m_CSubInterfaz_Iter = new CLinkedListPtrIterator<CSubInterfaz>();
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrIterator<CItemSimple> m_CItemSimple_Iter = new CLinkedListPtrIterator<CItemSimple>();

    /// <summary>
    /// Only allocates collections. The object reports not ok until Init runs.
    /// </summary>
    public CInterfazConsolas()
	{
		m_ConjOpcionesCursor = new CDynamicSet<TInfoBichoInteresante>();
		m_ConjItems = new CDynamicSet<TInfoItemDisponible>();
		m_ListaBichosInteresantesCercanos = new CLinkedListPtr<CBicho>();
		m_bOk = false;
	}

	/// <summary>
	/// Order matters here. End releases any previous state, and BorraVars resets every field,
	/// including setting m_pICModoTarget to null. Only then does CreaModoTarget build a fresh
	/// helper, so swapping those two calls would leave target mode without a handler. The
	/// thresholds and the single-option flag are read last. The method returns 0.
	/// </summary>
	public int Init(CLinkedListPtr<CSubInterfaz> pListaSubInterfaces)
	{
		End();
		BorraVars();
		RellenaTablaIdsAliados(pListaSubInterfaces);
		CreaModoTarget();
		m_fMinRadioMoverse = Globals.g_pParametrosGlobales.GetPorIndice_Float_MINIMO_RADIO_MOVERSE;
		m_fMinRadioCorrer = Globals.g_pParametrosGlobales.GetPorIndice_Float_MINIMO_RADIO_CORRER;
		m_bUnSoloBichoInteresante = Globals.g_pParametrosGlobales.GetPorIndice_Bool_UN_SOLO_BICHO_INTERESANTE;
		m_bOk = true;
		return 0;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Per-frame entry point. The weapon indicator is refreshed first in every mode, then the
	/// current mode's routine runs. M_NEUTRO and M_INVENTARIO get no per-frame work from this
	/// switch.
	/// </summary>
	public void Run()
	{
		Run_ArmaSeleccionada();
		switch (m_Modo)
		{
			case TModo.M_NORMAL:
				Run_ModoNormal();
				break;
			case TModo.M_SELECCION_ALIADO:
				Run_ModoSeleccionAliado();
				break;
			case TModo.M_VISOR:
				Run_ModoVisor();
				break;
			case TModo.M_TARGET:
				Run_ModoTarget();
				break;
			case TModo.M_SELECCION_CURSOR:
				Run_ModoSeleccionCursor();
				break;
			case TModo.M_SELECCION_ITEM:
				Run_ModoSeleccionItem();
				break;
			case TModo.M_INVENTARIO:
				break;
		}
	}

	/// <summary>
	/// Event entry point. Each mode forwards to its own handler, and most handlers then split
	/// button-down from button-up events; event types a handler does not list are dropped.
	/// </summary>
	public void EvJoystick_Input(TEvInput pEvInput)
	{
		switch (m_Modo)
		{
			case TModo.M_NEUTRO:
				GestionaEvJoystickEnModoNeutro(pEvInput);
				break;
			case TModo.M_NORMAL:
				GestionaEvJoystickEnModoNormal(pEvInput);
				break;
			case TModo.M_VISOR:
				GestionaEvJoystickEnModoVisor(pEvInput);
				break;
			case TModo.M_SELECCION_ALIADO:
				GestionaEvJoystickEnModoSeleccionAliado(pEvInput);
				break;
			case TModo.M_SELECCION_CURSOR:
				GestionaEvJoystickEnModoSeleccionCursor(pEvInput);
				break;
			case TModo.M_SELECCION_ITEM:
				GestionaEvJoystickEnModoSeleccionItem(pEvInput);
				break;
			case TModo.M_TARGET:
				GestionaEvJoystickEnModoTarget(pEvInput);
				break;
			case TModo.M_INVENTARIO:
				GestionaEvJoystickEnModoInventario(pEvInput);
				break;
		}
	}

	/// <summary>
	/// M_NORMAL entry never reads the event, so passing null is accepted on this path.
	/// </summary>
	public void SalDeModoTarget()
	{
		EntraEnModo(TModo.M_NORMAL, null);
	}
	
	public TAngulo GetDeltaAngGiro()
	{
		return m_AnguloDeltaGiro;
	}

	public TAngulo GetDeltaAngInclinacion()
	{
		return m_AnguloDeltaIncl;
	}

	/// <summary>
	/// Returns to normal play when a bicho is selected, otherwise to neutral.
	/// Pri_GetBichoSeleccionado dereferences the active sub-interface, so one must exist.
	/// </summary>
	public void FinDeInventario()
    {
		if (Pri_GetBichoSeleccionado() != null)
		{
			EntraEnModo(TModo.M_NORMAL, null);
        } else
        {
			EntraEnModo(TModo.M_NEUTRO, null);
		}
    }

	public void GestionaEvJoystickEnModoNeutro(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnModoNeutro(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnModoNeutro(pEvInput);
				break;
		}
	}
	
	public void GestionaEvJoystickEnModoNormal(TEvInput pEvInput)
	{
		switch (m_SubModoNormal)
		{
			case TSubModoNormal.SMN_NORMAL:
				GestionaEvJoystickEnSubModoNormalNormal(pEvInput);
				break;
			case TSubModoNormal.SMN_EN_VENTANA_DRAMATICA:
				GestionaEvJoystickEnSubModoNormalConVentanaDramatica(pEvInput);
				break;
		}
	}

	public void GestionaEvJoystickEnModoVisor(TEvInput pEvInput)
	{
		switch (m_SubModoVisor)
		{
			case TSubModoVisor.SMV_SCROLL:
				GestionaEvJoystickEnSubModoVisorScroll(pEvInput);
				break;
			case TSubModoVisor.SMV_CAMARASYZOOM:
				GestionaEvJoystickEnSubModoVisorCamarasYZoom(pEvInput);
				break;
		}
	}

	public void GestionaEvJoystickEnModoSeleccionAliado(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnModoSeleccionAliado(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnModoSeleccionAliado(pEvInput);
				break;
		}
	}
	
	public void GestionaEvJoystickEnModoSeleccionCursor(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnModoSeleccionCursor(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnModoSeleccionCursor(pEvInput);
				break;
		}
	}

	public void GestionaEvJoystickEnModoSeleccionItem(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnModoSeleccionItem(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnModoSeleccionItem(pEvInput);
				break;
		}
	}

	/// <summary>
	/// Target mode receives every event type unfiltered, and the helper created in CreaModoTarget
	/// decides what to do with it.
	/// </summary>
	public void GestionaEvJoystickEnModoTarget(TEvInput pEvInput)
	{
		m_pICModoTarget.EvJoystick_Input(pEvInput);
	}

	public void GestionaEvJoystickEnModoInventario(TEvInput pEvInput)
    {
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnModoInventario(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnModoInventario(pEvInput);
				break;
		}
	}

	public void GestionaSOLTARBotonJoystickEnModoNeutro(TEvInput pEvInput)
	{
		
	}

	/// <summary>
	/// In neutral mode, any d-pad press or the left trigger opens the visor; the button then picks
	/// the visor sub-mode inside EntraEnModo. The right trigger opens ally selection.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnModoNeutro(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
			case JOYIC.BOTON_CURSOR_L:
			case JOYIC.BOTON_CURSOR_R:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
			case JOYIC.GATILLO_R:
				EntraEnModo(TModo.M_SELECCION_ALIADO, pEvInput);
				break;
			case JOYIC.GATILLO_L:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
		}
	}

	/// <summary>
	/// Releasing the right trigger commits ally selection, in this priority: a pending inventory
	/// mark first, then a selected ally (normal play), otherwise neutral. The open-inventory order
	/// goes out before EntraEnModo. EntraEnModo runs SalDeModo first, so the switch to the chosen
	/// ally is requested before the inventory faces are gathered around the selected bicho.
	/// </summary>
	public void GestionaSOLTARBotonJoystickEnModoSeleccionAliado(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.GATILLO_R:
				if (m_iInventarioAliadoSel != -1)
				{
					MandaOrdenAbrirInventario();
					EntraEnModo(TModo.M_INVENTARIO, pEvInput);
					break;
				}
				if (m_iAliadoSel != -1)
				{
					EntraEnModo(TModo.M_NORMAL, pEvInput);
					break;
				}
				EntraEnModo(TModo.M_NEUTRO, pEvInput);

				break;
		}
	}
	
	/// <summary>
	/// D-pad stepping with wraparound. With 3 allies, right from index 2 gives 0, and left from 0
	/// or from -1 gives 2, because the test is &lt;= 0. Up clears both the selection and the
	/// inventory mark, and down marks the current ally for inventory. Every branch redraws the
	/// faces.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnModoSeleccionAliado(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_R:
				if (m_iNumAliados != 0)
				{
					if (m_iAliadoSel == m_iNumAliados - 1)
					{
						m_iAliadoSel = 0;
					}
					else
					{
						m_iAliadoSel++;
					}
					m_iInventarioAliadoSel = -1;
					Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
				}
				break;
			case JOYIC.BOTON_CURSOR_L:
				if (m_iNumAliados != 0)
				{
					if (m_iAliadoSel <= 0)
					{
						m_iAliadoSel = m_iNumAliados - 1;
					}
					else
					{
						m_iAliadoSel--;
					}
					m_iInventarioAliadoSel = -1;
					Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
				}
				break;
			case JOYIC.BOTON_CURSOR_U:
				m_iAliadoSel = -1;
				m_iInventarioAliadoSel = -1;
				Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
				break;
			case JOYIC.BOTON_CURSOR_D:
				m_iInventarioAliadoSel = m_iAliadoSel;
				Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
				break;
		}
	}

	/// <summary>
	/// CompruebaCursorMeLlevaAInventario must run before EntraEnModo, because SalDeModo sends the
	/// chosen option's order and then resets m_iOpcionCursorSel to -1. Options whose verb examines
	/// a bicho or opens an inventory lead into M_INVENTARIO; all others return to normal play.
	/// </summary>
	public void GestionaSOLTARBotonJoystickEnModoSeleccionCursor(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_X:
				if (CompruebaCursorMeLlevaAInventario())
				{
					EntraEnModo(TModo.M_INVENTARIO, pEvInput);
				} else
				{
					EntraEnModo(TModo.M_NORMAL, pEvInput);
				}
				break;
		}
	}

	/// <summary>
	/// Same stepping as in ally selection. Up or down sets -1, so leaving afterwards sends no
	/// order. The cursors are redrawn even when there are no options.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnModoSeleccionCursor(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_R:
				if (m_iNumCursores != 0)
				{
					if (m_iOpcionCursorSel == m_iNumCursores - 1)
					{
						m_iOpcionCursorSel = 0;
					}
					else
					{
						m_iOpcionCursorSel++;
					}
				}
				Pri_MuestraCursores(true);
				break;
			case JOYIC.BOTON_CURSOR_L:
				if (m_iNumCursores != 0)
				{
					if (m_iOpcionCursorSel <= 0)
					{
						m_iOpcionCursorSel = m_iNumCursores - 1;
					}
					else
					{
						m_iOpcionCursorSel--;
					}
				}
				Pri_MuestraCursores(true);
				break;
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
				m_iOpcionCursorSel = -1;
				Pri_MuestraCursores(true);
				break;
		}
	}

	/// <summary>
	/// Releasing A leaves item selection, and SalDeModo then arms or uses the highlighted item.
	/// </summary>
	public void GestionaSOLTARBotonJoystickEnModoSeleccionItem(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_A:
				EntraEnModo(TModo.M_NORMAL, pEvInput);
				break;
		}
	}

	/// <summary>
	/// Up or down sets -1, so leaving afterwards neither arms nor uses anything.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnModoSeleccionItem(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_R:
				if (m_iNumItems != 0)
				{
					if (m_iItemSel == m_iNumItems - 1)
					{
						m_iItemSel = 0;
					}
					else
					{
						m_iItemSel++;
					}
					Pri_MuestraItems(true);
				}
				break;
			case JOYIC.BOTON_CURSOR_L:
				if (m_iNumItems != 0)
				{
					if (m_iItemSel <= 0)
					{
						m_iItemSel = m_iNumItems - 1;
					}
					else
					{
						m_iItemSel--;
					}
					Pri_MuestraItems(true);
				}
				break;
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
				m_iItemSel = -1;
				Pri_MuestraItems(true);
				break;
		}
	}

	/// <summary>
	/// Presses are ignored while a new TDatosJoyIC reports the central button as held.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnModoInventario(TEvInput pEvInput)
	{
		TDatosJoyIC pDJOY = new TDatosJoyIC();
		if (!pDJOY.bBotones[(int)JOYIC.BOTON_CENTRAL])
        {
			switch (m_SubModoInventario)
			{
				case TSubModoInventario.SMI_NORMAL:
					GestionaPULSARBotonJoystickEnSubModoInventarioNormal(pEvInput);
					break;
				case TSubModoInventario.SMI_SELECCION_INTERCAMBIO:
					GestionaPULSARBotonJoystickEnSubModoInventarioSeleccionIntercambio(pEvInput);
					break;
			}
		}
	}

	/// <summary>
	/// Only the exchange sub-mode reacts to releases; in the normal inventory sub-mode they are
	/// dropped.
	/// </summary>
	public void GestionaSOLTARBotonJoystickEnModoInventario(TEvInput pEvInput)
    {
		switch (m_SubModoInventario)
		{
			case TSubModoInventario.SMI_NORMAL:
				break;
			case TSubModoInventario.SMI_SELECCION_INTERCAMBIO:
                GestionaSOLTARBotonJoystickEnSubModoInventarioSeleccionIntercambio(pEvInput);
                break;
		}
	}

	public void GestionaEvJoystickEnSubModoVisorScroll(TEvInput pEvInput)
    {
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnSubModoVisorScroll(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnSubModoVisorScroll(pEvInput);
				break;
		}
	}

	public void GestionaEvJoystickEnSubModoVisorCamarasYZoom(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnSubModoVisorCamarasYZoom(pEvInput);
				break;
			case TEvInput.TTipo.JOYBUTTONUP:
				GestionaSOLTARBotonJoystickEnSubModoVisorCamarasYZoom(pEvInput);
				break;
		}
	}

	public void GestionaSOLTARBotonJoystickEnSubModoVisorScroll(TEvInput pEvInput)
	{
		
	}

	/// <summary>
	/// In the scroll visor, the right trigger ends the current action when the central button is
	/// held, and otherwise opens ally selection. The left trigger re-enters M_VISOR, and that entry
	/// reads this event to switch to the cameras-and-zoom sub-mode.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnSubModoVisorScroll(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.GATILLO_R:
				TDatosJoyIC pDJOY = new TDatosJoyIC();
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CENTRAL])
				{
					FinalizaAccion();
				} else
				{
					EntraEnModo(TModo.M_SELECCION_ALIADO, pEvInput);
				}

				break;
			case JOYIC.GATILLO_L:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
		}
	}

	/// <summary>
	/// Releasing the left trigger leaves the visor, so the left trigger works as hold-to-view.
	/// Normal play is restored only if an ally is selected.
	/// </summary>
	public void GestionaSOLTARBotonJoystickEnSubModoVisorCamarasYZoom(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.GATILLO_L:
				if (m_iAliadoSel != -1)
				{
					EntraEnModo(TModo.M_NORMAL, pEvInput);
					break;
				}
				EntraEnModo(TModo.M_NEUTRO, pEvInput);
				break;
		}
	}

	/// <summary>
	/// Table-based zoom is applied only when the view is attached to the map: 2D, not free, and
	/// with margins locked. Left and right do nothing on press, because camera stepping happens per
	/// frame from the stick. A teleports the selected bicho, X and B step the scenario, and the
	/// right trigger ends the current action.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnSubModoVisorCamarasYZoom(TEvInput pEvInput)
	{
		CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
		if (pGVV != null)
		{
			CVentanaVisorMundo pVentanaVisor = pGVV.GetVisorMundoSeleccionado();
			if (pVentanaVisor != null)
			{
                bool bEnganchadoAMapa = false;
				if (pVentanaVisor.Is2D() && !pVentanaVisor.IsFree() && pVentanaVisor.GetLockMargenes())
				{
					bEnganchadoAMapa = true;
				}
				switch (pEvInput.Joystick.nNumBoton)
				{
					case JOYIC.BOTON_CURSOR_R:
                        break;
					case JOYIC.BOTON_CURSOR_L:
						break;
					case JOYIC.BOTON_CURSOR_U:
						if (bEnganchadoAMapa)
                        {
							pVentanaVisor.SetZoomInPorTabla(CVentanaVisorMundo.TTipoZoom.ZOOMNORMAL);
                        }
						break;
					case JOYIC.BOTON_CURSOR_D:
                        if (bEnganchadoAMapa)
                        {
                            pVentanaVisor.SetZoomOutPorTabla(CVentanaVisorMundo.TTipoZoom.ZOOMNORMAL);
                        }
						break;
					case JOYIC.BOTON_A:
                        TeletransportaBichoSeleccionado();
                        break;
					case JOYIC.BOTON_X:
                        pGVV.SetPrevEscenario();
						break;
					case JOYIC.BOTON_B:
						pGVV.SetNextEscenario();
						break;
					case JOYIC.BOTON_CENTRAL:
						break;
					case JOYIC.GATILLO_R:
						FinalizaAccion();
						break;
				}
			}
		}
	}

	/// <summary>
	/// Normal sub-modes act on presses only; releases are dropped.
	/// </summary>
	public void GestionaEvJoystickEnSubModoNormalNormal(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnSubModoNormalNormal(pEvInput);
				break;
		}
	}

	public void GestionaEvJoystickEnSubModoNormalConVentanaDramatica(TEvInput pEvInput)
	{
		switch (pEvInput.Tipo)
		{
			case TEvInput.TTipo.JOYBUTTONDOWN:
				GestionaPULSARBotonJoystickEnSubModoNormalConVentanaDramatica(pEvInput);
				break;
		}
	}

	/// <summary>
	/// A enters target mode only with a weapon set. X and Y need the bicho outside a habitaculo,
	/// which the PuedoEntrar checks enforce. B toggles crouching.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnSubModoNormalNormal(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_A:
				if (PuedoEntrarEnModoTarget())
				{
					EntraEnModo(TModo.M_TARGET, pEvInput);
				}
				break;
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
			case JOYIC.BOTON_CURSOR_L:
			case JOYIC.BOTON_CURSOR_R:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
			case JOYIC.GATILLO_L:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
			case JOYIC.GATILLO_R:
				EntraEnModo(TModo.M_SELECCION_ALIADO, pEvInput);
				break;
			case JOYIC.BOTON_X:
				if (PuedoEntrarEnModoCursor())
				{
					EntraEnModo(TModo.M_SELECCION_CURSOR, pEvInput);
				}
				break;
			case JOYIC.BOTON_Y:
				if (PuedoEntrarEnModoSeleccionItem())
				{
					EntraEnModo(TModo.M_SELECCION_ITEM, pEvInput);
				}
				break;
			case JOYIC.BOTON_B:
				AgachaLevanta();
				break;
		}
	}
	
	/// <summary>
	/// While the dramatic window is shown, buttons can only leave it, to the visor or to ally
	/// selection. The stick steers the view in Run_SubModoNormalEnVentanaDramatica.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnSubModoNormalConVentanaDramatica(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
			case JOYIC.BOTON_CURSOR_L:
			case JOYIC.BOTON_CURSOR_R:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
			case JOYIC.GATILLO_L:
				EntraEnModo(TModo.M_VISOR, pEvInput);
				break;
			case JOYIC.GATILLO_R:
				EntraEnModo(TModo.M_SELECCION_ALIADO, pEvInput);
				break;
		}
	}

    /// <summary>
    /// Exchange selection opens only when there is at least one face besides the selected bicho,
    /// and only without the central button held.
    /// </summary>
    public void GestionaPULSARBotonJoystickEnSubModoInventarioNormal(TEvInput pEvInput)
    {
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.GATILLO_R:
				TDatosJoyIC pDJOY = new TDatosJoyIC();
				if (!pDJOY.bBotones[(int)JOYIC.BOTON_CENTRAL])
				{
					if (m_iNumCarasInventario > 1)
					{
						EntraEnSubModoInventario(TSubModoInventario.SMI_SELECCION_INTERCAMBIO);
					}
				}

				break;
		}
	}

	/// <summary>
	/// The exchange index skips slot 0, which holds the selected bicho, and cycles through 1..N-1.
	/// With 4 faces, right from 3 or from -1 goes to 1, and left from 1 goes to 3. With 2 faces,
	/// left from 1 stays at 1. Up clears the choice. The faces are redrawn after every press,
	/// whether or not the press changed anything.
	/// </summary>
	public void GestionaPULSARBotonJoystickEnSubModoInventarioSeleccionIntercambio(TEvInput pEvInput)
    {
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_R:
				if (m_iInventarioAliadoIntercambio != -1 && m_iInventarioAliadoIntercambio < m_iNumCarasInventario - 1)
				{
					m_iInventarioAliadoIntercambio++;
				} else
				{
					m_iInventarioAliadoIntercambio = 1;
				}
				break;
			case JOYIC.BOTON_CURSOR_L:
				if (m_iInventarioAliadoIntercambio > 1)
				{
					m_iInventarioAliadoIntercambio--;
				} else if (m_iNumCarasInventario > 2)
                {
					m_iInventarioAliadoIntercambio = m_iNumCarasInventario - 1;
				}
				break;
			case JOYIC.BOTON_CURSOR_U:
				m_iInventarioAliadoIntercambio = -1;
				break;
        }
		Pri_MuestraCaras(true, m_aIdCarasInventarioOrdenadas, m_iNumCarasInventario, m_iInventarioAliadoIntercambio);
	}

    /// <summary>
    /// Returning to the normal inventory sub-mode is the point where a changed exchange target gets
    /// its grid generated.
    /// </summary>
    public void GestionaSOLTARBotonJoystickEnSubModoInventarioSeleccionIntercambio(TEvInput pEvInput)
    {
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.GATILLO_R:
				EntraEnSubModoInventario(TSubModoInventario.SMI_NORMAL);
				break;
		}
	}

	/// <summary>
	/// SalDeModo receives the old m_Modo before it is overwritten, so the mode being left commits
	/// its choice before the new one starts.
	/// </summary>
	public void EntraEnModo(TModo Modo, TEvInput pEvInput)
	{
		SalDeModo(m_Modo);
		m_bYaHeMovidoJoystick = false;
		switch (Modo)
		{
			case TModo.M_NORMAL:
				m_Modo = TModo.M_NORMAL;
				m_bVisorSiguiendoABicho = false;
				// The dramatic window sub-mode is chosen directly when the bicho is peeking
				// through a transfer and the scenario it looks at asks for the subjective camera.
				// This path dereferences the selected bicho and its ally info without checks.
				if (Pri_GetBichoSeleccionado().GetInfoAliado().pTransferPorElQueCotilleo != null)
                {
					if (Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(Pri_GetBichoSeleccionado())) != null)
                    {
						if (Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(Pri_GetBichoSeleccionado())).MirarConCamaraSubjetiva())
                        {
							EntraEnSubModoNormal(TSubModoNormal.SMN_EN_VENTANA_DRAMATICA);
							break;
						}
                    }
				}
				EntraEnSubModoNormal(TSubModoNormal.SMN_NORMAL);

				break;
			case TModo.M_NEUTRO:
				m_Modo = TModo.M_NEUTRO;
				break;
			case TModo.M_SELECCION_ALIADO:
				m_Modo = TModo.M_SELECCION_ALIADO;
				Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
				break;
			case TModo.M_SELECCION_CURSOR:
				m_Modo = TModo.M_SELECCION_CURSOR;
				RellenaConjuntoInfoUsables();
				Pri_MuestraCursores(true);
				break;
			case TModo.M_SELECCION_ITEM:
				m_Modo = TModo.M_SELECCION_ITEM;
				RellenaConjuntoItemsDisponibles();
				Pri_MuestraItems(true);
				break;
			case TModo.M_VISOR:
				m_Modo = TModo.M_VISOR;
				// Visor entry cancels any follow or travel, then reads the event's button to pick
				// the sub-mode. The event must therefore be non-null on this path.
				CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
				if (pGVV != null)
				{
					pGVV.VisorCancelaSeguirOIr();
					m_bVisorSiguiendoABicho = false;
				}
				CompruebaSubModoVisorPorEvento(pEvInput);
				break;
			case TModo.M_TARGET:
				m_Modo = TModo.M_TARGET;
				// The weapon's verb order is sent before the helper starts, using the current
				// m_IdArma and the active sub-interface's bicho.
				ConstruyeOrdenUsuarioPorIdArma(m_IdArma);
				m_pICModoTarget.IniciaModoTarget(m_IdArma, Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho());
				break;
			case TModo.M_INVENTARIO:
				m_Modo = TModo.M_INVENTARIO;
				// Exchange state is reset before the faces are gathered. The normal sub-mode then
				// redraws them with no exchange highlight.
				m_iInventarioAliadoIntercambio = -1;
				m_iInventarioAliadoIntercambioActual = -1;
				CompruebaCarasParaInventario();
				EntraEnSubModoInventario(TSubModoInventario.SMI_NORMAL);
				break;
		}
	}

	/// <summary>
	/// Commits the choice of the mode being left. Ally selection hides the faces, and only when the
	/// index changed does it clear the weapon and select the ally. Cursor selection sends the
	/// chosen option's order and resets. Item selection first arms the item, then builds its order;
	/// a weapon only sets m_IdArma and the order builder skips weapons, so one item never does
	/// both.
	/// </summary>
	public void SalDeModo(TModo Modo)
	{
		switch (Modo)
		{
			case TModo.M_SELECCION_ALIADO:
				Pri_MuestraCaras(false, null, 0, -1);
				if (m_iAliadoSelAnterior != m_iAliadoSel)
				{
					m_IdArma = IdElem.Val.ELEM_NULO;
					Pri_SeleccionaAliadoPorIndice(m_iAliadoSel);
				}
				m_iAliadoSelAnterior = m_iAliadoSel;

				break;
			case TModo.M_SELECCION_CURSOR:
				Pri_MuestraCursores(false);
				ConstruyeOrdenUsuarioPorIndiceCursor(m_iOpcionCursorSel);
				m_iNumCursores = 0;
				m_iOpcionCursorSel = -1;
				break;
			case TModo.M_SELECCION_ITEM:
				Pri_MuestraItems(false);
				SeleccionaArma(m_iItemSel);
				ConstruyeOrdenUsuarioPorIndiceItem(m_iItemSel);
				m_iItemSel = -1;
				break;
			case TModo.M_INVENTARIO:
				m_iInventarioAliadoSel = -1;
				Pri_MuestraCaras(false, null, 0, -1);
				break;
			case TModo.M_TARGET:
				break;
		}
	}

	/// <summary>
	/// D-pad buttons give the scroll sub-mode and the left trigger gives cameras-and-zoom. Any
	/// other button leaves m_SubModoVisor unchanged, and BorraVars starts it as SMV_CAMARASYZOOM.
	/// </summary>
	public void CompruebaSubModoVisorPorEvento(TEvInput pEvInput)
	{
		switch (pEvInput.Joystick.nNumBoton)
		{
			case JOYIC.BOTON_CURSOR_U:
			case JOYIC.BOTON_CURSOR_D:
			case JOYIC.BOTON_CURSOR_L:
			case JOYIC.BOTON_CURSOR_R:
				EntraEnSubModoVisor(TSubModoVisor.SMV_SCROLL, pEvInput);
				break;
			case JOYIC.GATILLO_L:
				EntraEnSubModoVisor(TSubModoVisor.SMV_CAMARASYZOOM, pEvInput);
				break;
		}
	}

	/// <summary>
	/// Scroll entry re-dispatches the triggering event to the scroll handler within the same call.
	/// Cameras entry clears the stick latch so the first push steps a camera.
	/// </summary>
	public void EntraEnSubModoVisor(TSubModoVisor SubModoVisor, TEvInput pEvInput)
    {
		switch (SubModoVisor)
		{
			case TSubModoVisor.SMV_SCROLL:
				m_SubModoVisor = TSubModoVisor.SMV_SCROLL;
				GestionaEvJoystickEnSubModoVisorScroll(pEvInput);
				break;
			case TSubModoVisor.SMV_CAMARASYZOOM:
				m_SubModoVisor = TSubModoVisor.SMV_CAMARASYZOOM;
				m_bYaHeMovidoJoystick = false;
				break;
		}
	}

	public void EntraEnSubModoNormal(TSubModoNormal SubModo)
	{
		switch (SubModo)
		{
			case TSubModoNormal.SMN_NORMAL:
				m_SubModoNormal = TSubModoNormal.SMN_NORMAL;
				break;
			case TSubModoNormal.SMN_EN_VENTANA_DRAMATICA:
				m_SubModoNormal = TSubModoNormal.SMN_EN_VENTANA_DRAMATICA;
				m_AnguloDeltaGiro.SetZero();
				m_AnguloDeltaIncl.SetZero();
				break;
		}
	}

	/// <summary>
	/// In SMI_NORMAL, a grid is generated only when the exchange index is above 0 (not the bicho
	/// itself) and differs from the last one generated. Releasing on face 2 twice therefore builds
	/// the grid once. The faces are redrawn with the current exchange index in both sub-modes.
	/// </summary>
	public void EntraEnSubModoInventario(TSubModoInventario SubModoInventario)
    {
		switch (SubModoInventario)
		{
			case TSubModoInventario.SMI_NORMAL:
				m_SubModoInventario = TSubModoInventario.SMI_NORMAL;
				if (m_iInventarioAliadoIntercambio > 0 && m_iInventarioAliadoIntercambio != m_iInventarioAliadoIntercambioActual)
                {
					Globals.g_pInventario.GeneraCuadriculaDchaInterfazInvPorBicho(IdAliado.GetPunteroAliadoPorId(m_aIdCarasInventarioOrdenadas[m_iInventarioAliadoIntercambio]));
					m_iInventarioAliadoIntercambioActual = m_iInventarioAliadoIntercambio;
				}
				break;
			case TSubModoInventario.SMI_SELECCION_INTERCAMBIO:
				m_SubModoInventario = TSubModoInventario.SMI_SELECCION_INTERCAMBIO;
				if (m_iNumCarasInventario > 1)
				{
					m_iInventarioAliadoIntercambio = 1;
				}
				break;
		}

		Pri_MuestraCaras(true, m_aIdCarasInventarioOrdenadas, m_iNumCarasInventario, m_iInventarioAliadoIntercambio);
	}


	/// <summary>
	/// Runs every frame. The weapon icon stays shown while m_IdArma is still available to the
	/// selected bicho; otherwise the weapon is dropped, which also blocks target mode. The icon is
	/// hidden when there is no weapon or no active sub-interface.
	/// </summary>
	public void Run_ArmaSeleccionada()
	{
		if (Pri_GetSubInterfazSeleccionado() != null)
		{
			if (m_IdArma != IdElem.Val.ELEM_NULO)
			{
				if (TablasConsolas.GetInfoItemSiDisponible(Pri_GetBichoSeleccionado(), m_IdArma) != null)
				{
					CDockItemsConsolas.TItem Item = new CDockItemsConsolas.TItem
					{
						IdItem = m_IdArma
					};
					Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraItemSeleccionadoConsolas(Item);
				}
				else
				{
					m_IdArma = IdElem.Val.ELEM_NULO;
					Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaItemSeleccionadoConsolas();
				}
			}
			else
			{
				Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaItemSeleccionadoConsolas();
			}
		}
		else
		{
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaItemSeleccionadoConsolas();
		}
	}

	public void Run_ModoNormal()
	{
		switch (m_SubModoNormal)
		{
			case TSubModoNormal.SMN_NORMAL:
				Run_SubModoNormalNormal();
				break;
			case TSubModoNormal.SMN_EN_VENTANA_DRAMATICA:
				Run_SubModoNormalEnVentanaDramatica();
				break;
		}
	}

	public void Run_ModoVisor()
	{
		switch (m_SubModoVisor)
		{
			case TSubModoVisor.SMV_SCROLL:
				Run_SubModoVisorScroll();
				break;
			case TSubModoVisor.SMV_CAMARASYZOOM:
				Run_SubModoVisorCamarasYZoom();
				break;
		}
	}

	public void Run_ModoTarget()
	{
		m_pICModoTarget.Run();
	}

	/// <summary>
	/// The stick must pass 100 and be unlatched. The angle is normalised to 0..360, so -45 becomes
	/// 315. From 60 to 120 clears both selections, 300 and above or 60 and below steps forward, 240
	/// to 300 marks for inventory, and the rest (120 to 240) steps back. Boundaries go to the first
	/// matching test: 60 clears, and 300 steps forward.
	/// </summary>
	public void Run_ModoSeleccionAliado()
	{
		TAngulo pAngulo = new TAngulo();
		pAngulo.SetZero();
		float fRadio = 0f;
		Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
		if (fRadio > 100f)
		{
			if (!m_bYaHeMovidoJoystick)
			{
				float fGrados = pAngulo.GetGrados();
				if (fGrados < 0f)
				{
					fGrados += 360f;
				}
				if (fGrados >= 60f && fGrados <= 120f)
				{
					m_iAliadoSel = -1;
					m_iInventarioAliadoSel = -1;
				} else if (fGrados >= 300f || fGrados <= 60f)
				{
					if (m_iNumAliados != 0)
					{
						if (m_iAliadoSel == m_iNumAliados - 1)
						{
							m_iAliadoSel = 0;
						}
						else
						{
							m_iAliadoSel++;
						}
					}
					m_iInventarioAliadoSel = -1;

				} else if (fGrados >= 240f && fGrados <= 300f)
                {
					m_iInventarioAliadoSel = m_iAliadoSel;
				} else
                {
					if (m_iNumAliados != 0)
					{
						if (m_iAliadoSel <= 0)
						{
							m_iAliadoSel = m_iNumAliados - 1;
						}
						else
						{
							m_iAliadoSel--;
						}
						m_iInventarioAliadoSel = -1;
					}

                }
				m_bYaHeMovidoJoystick = true;
				Pri_MuestraCaras(true, m_aIdAliadosOrdenados, m_iNumAliados, m_iAliadoSel);
			}
		}
		else
		{
			m_bYaHeMovidoJoystick = false;
		}
	}

	/// <summary>
	/// Same sectors as ally selection, but both the upper and lower sectors clear the choice. Each
	/// push redraws the cursors once.
	/// </summary>
	public void Run_ModoSeleccionCursor()
	{
		TAngulo pAngulo = new TAngulo();
		pAngulo.SetZero();
		float fRadio = 0f;
		Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
		if (fRadio > 100f)
		{
			if (!m_bYaHeMovidoJoystick)
			{
				float fGrados = pAngulo.GetGrados();
				if (fGrados < 0f)
				{
					fGrados += 360f;
				}
				if (fGrados >= 60f && fGrados <= 120f)
				{
					m_iOpcionCursorSel = -1;
				} else if (fGrados >= 300f || fGrados <= 60f)
                {
					if (m_iNumCursores != 0)
					{
						if (m_iOpcionCursorSel == m_iNumCursores - 1)
						{
							m_iOpcionCursorSel = 0;
						}
						else
						{
							m_iOpcionCursorSel++;
						}
					}
				} else if (fGrados >= 240f && fGrados <= 300f)
				{
					m_iOpcionCursorSel = -1;
				} else
                {
					if (m_iNumCursores != 0)
					{
						if (m_iOpcionCursorSel <= 0)
						{
							m_iOpcionCursorSel = m_iNumCursores - 1;
						}
						else
						{
							m_iOpcionCursorSel--;
						}
					}
				}
				m_bYaHeMovidoJoystick = true;
				Pri_MuestraCursores(true);
			}
		}
		else
		{
			m_bYaHeMovidoJoystick = false;
		}
	}

	/// <summary>
	/// Same sector layout for items. The upper and lower sectors set -1, so leaving then does
	/// nothing.
	/// </summary>
	public void Run_ModoSeleccionItem()
	{
		TAngulo pAngulo = new TAngulo();
		pAngulo.SetZero();
		float fRadio = 0f;
		Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
		if (fRadio > 100f)
		{
			if (!m_bYaHeMovidoJoystick)
			{
				float fGrados = pAngulo.GetGrados();
				if (fGrados < 0f)
				{
					fGrados += 360f;
				}
				if (fGrados >= 60f && fGrados <= 120f)
				{
					m_iItemSel = -1;
				} else if (fGrados >= 300f || fGrados <= 60f)
                {
					if (m_iNumItems != 0)
					{
						if (m_iItemSel == m_iNumItems - 1)
						{
							m_iItemSel = 0;
						}
						else
						{
							m_iItemSel++;
						}
					}
				} else if (fGrados >= 240f && fGrados <= 300f)
				{
					m_iItemSel = -1;
				} else
				{
					if (m_iNumItems != 0)
					{
						if (m_iItemSel <= 0)
						{
							m_iItemSel = m_iNumItems - 1;
						}
						else
						{
							m_iItemSel--;
						}
					}
				}
				m_bYaHeMovidoJoystick = true;
				Pri_MuestraItems(true);
			}
		}
		else
		{
			m_bYaHeMovidoJoystick = false;
		}
	}

	/// <summary>
	/// Stick version of exchange selection. The threshold and sector tests come from MiscConsolas,
	/// and the index rules match the d-pad handler. Unlike that handler, it does not redraw the
	/// faces.
	/// </summary>
	public void Run_ModoInventario()
	{
		if (m_SubModoInventario == TSubModoInventario.SMI_SELECCION_INTERCAMBIO)
		{
			TAngulo Angulo = TAngulo.c_ZeroAng;
			float fRadio = 0f;
			Pri_GetAnguloYRadioJoystick(ref Angulo, ref fRadio);
			if (MiscConsolas.CompruebaHaHabidoMovimientoJoystick(fRadio))
			{
				if (!m_bYaHeMovidoJoystick)
				{
					float fGrados = Angulo.GetGrados();
					if (fGrados < 0f)
					{
						fGrados += 360f;
					}
					if (MiscConsolas.CompurebaHaHabidoMovimientoJoystickHaciaArriba(fGrados))
					{
						m_iInventarioAliadoIntercambio = -1;
					}
					else if (MiscConsolas.CompurebaHaHabidoMovimientoJoystickHaciaDerecha(fGrados))
					{
						if (m_iInventarioAliadoIntercambio != -1 && m_iInventarioAliadoIntercambio < m_iNumCarasInventario - 1)
						{
							m_iInventarioAliadoIntercambio++;
						}
						else
						{
							m_iInventarioAliadoIntercambio = 1;
						}
					}
					else if (MiscConsolas.CompurebaHaHabidoMovimientoJoystickHaciaIzquierda(fGrados))
					{
						if (m_iInventarioAliadoIntercambio > 1)
						{
							m_iInventarioAliadoIntercambio--;
						}
						else if (m_iNumCarasInventario > 2)
						{
							m_iInventarioAliadoIntercambio = m_iNumCarasInventario - 1;
						}
					}
					m_bYaHeMovidoJoystick = true;
				}
			}
		}
		
	}

	/// <summary>
	/// Pushing the stick past the moving threshold leaves the visor, to normal play or, without an
	/// active sub-interface, to neutral. Scrollea still runs afterwards in the same frame and
	/// applies any held d-pad direction.
	/// </summary>
	public void Run_SubModoVisorScroll()
	{
		float fRadio = 0f;
		TAngulo pAngulo = new TAngulo();
		pAngulo.SetZero();
		Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
		if (fRadio > m_fMinRadioMoverse)
		{
			if (Pri_GetSubInterfazSeleccionado() != null)
			{
				EntraEnModo(TModo.M_NORMAL, null);
			}
			else
			{
				EntraEnModo(TModo.M_NEUTRO, null);
			}
		}
		Scrollea();
	}

	/// <summary>
	/// Holding up zooms in by a factor of 1.05 per frame, but only in a 3D view. Holding down zooms
	/// out in any view. Either one ends the frame early.
	/// </summary>
	public void Run_SubModoVisorCamarasYZoom()
	{
		CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
		if (pGVV != null)
		{
			CVentanaVisorMundo pVV = pGVV.GetVisorMundoSeleccionado();
			if (pVV != null)
			{
				TDatosJoyIC pDJOY = new TDatosJoyIC();
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_U] && pVV.Is3D())
				{
					pGVV.SetZoomIn(ZOOM_CONSOLA_SIN_TABLA);
					return;
				}
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_D])
				{
					pGVV.SetZoomOut(ZOOM_CONSOLA_SIN_TABLA);
					return;
				}
				TVector2 pCoordsJoy = default(TVector2);
				Pri_GetVectorJoystick(ref pCoordsJoy);
				bool bSentidoIzquierda = pCoordsJoy.x < 0f;
				// In a 2D scenario, stick x past ±100 steps one camera per push, left for negative
				// x. Otherwise x/30 degrees are turned each frame, so x = 300 turns 10 degrees,
				// and negative x passes a negative angle to the same call.
				if (pVV.GetDescEscenario().Is2D())
				{
					if (pCoordsJoy.x <= -100f || pCoordsJoy.x >= 100f)
					{
						if (!m_bYaHeMovidoJoystick)
						{
							if (bSentidoIzquierda)
							{
								pVV.SetPrevCamara();
							}
							else
							{
								pVV.SetNextCamara();
							}
							m_bYaHeMovidoJoystick = true;
						}
					}
					else
					{
						m_bYaHeMovidoJoystick = false;
					}
					return;
				}
				TAngulo Angulo = default(TAngulo);
				Angulo.SetGrados(pCoordsJoy.x / 30f);
				pVV.GiraRight(Angulo);
			}
		}
	}

	/// <summary>
	/// Each frame, a peeking bicho whose target scenario wants the subjective camera switches to
	/// the dramatic window. Otherwise, if the bicho can move, movement is dispatched by physical
	/// state, and states not listed use the normal walking handler.
	/// </summary>
	public void Run_SubModoNormalNormal()
	{
		CBicho pBicho = Pri_GetBichoSeleccionado();
		TInfoAliado pAliado = pBicho.GetInfoAliado();
		if (pAliado != null)
		{
            if (pAliado.pTransferPorElQueCotilleo != null)
            {
                if (Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(pBicho)) != null)
                {
                    if (Globals.g_pMundo.GetDescEscenario(Misc.GetEscenarioAlQueMira(pBicho)).MirarConCamaraSubjetiva())
                    {
                        EntraEnSubModoNormal(TSubModoNormal.SMN_EN_VENTANA_DRAMATICA);
						return;
					}
                }
            }

            if (MiscConsolas.BichoPuedeDesplazarse(pBicho))
			{
				switch (pBicho.GetEstadoFisico())
				{
					default:
						GestionaMovimientoBichoSeleccionadoNormal();
						break;
					case CBicho.TEstadoFisico.FST_BUCEANDO:
						GestionaMovimientoBichoSeleccionadoBuceando();
						break;
					case CBicho.TEstadoFisico.FST_ESCALANDO:
					case CBicho.TEstadoFisico.FST_TREPANDO:
						GestionaMovimientoBichoSeleccionadoDeSubeYBaja();
						break;
					case CBicho.TEstadoFisico.FST_ENFACHADA:
						GestionaMovimientoBichoSeleccionadoEnFachada();
						break;
					case CBicho.TEstadoFisico.FST_ENHABITACULO:
						GestionaMovimientoBichoSeleccionadoTransformandoTeclado();
						break;
				}
			}
		}
	}

	/// <summary>
	/// Returns to plain normal play once the transfer is cleared. Stick x above 100 subtracts 3
	/// degrees from the turn per frame, and below -100 adds 3. Y above 100 adds 3 to the tilt, and
	/// below -100 subtracts 3. Holding right for 10 frames from zero gives -30 degrees. Deflection
	/// within ±100 leaves both angles unchanged.
	/// </summary>
	public void Run_SubModoNormalEnVentanaDramatica()
	{
		TInfoAliado pInfoAliado = Pri_GetBichoSeleccionado().GetInfoAliado();
		if (pInfoAliado != null)
		{
			if (pInfoAliado.pTransferPorElQueCotilleo == null)
			{
				EntraEnSubModoNormal(TSubModoNormal.SMN_NORMAL);
				return;
			}
			TVector2 pVectorJoystick = default(TVector2);
			Pri_GetVectorJoystick(ref pVectorJoystick);
			if (pVectorJoystick.x > MIN_DESPLAZAMIENTO_MOVER_DRAMATICA)
			{
				m_AnguloDeltaGiro.SetResta(m_AnguloDeltaGiro, TAngulo.MakeAnguloGrados(ANG_INCREMENTO_GIRO_DRAMATICA));
				if (m_AnguloDeltaGiro.EsMenorQue(TAngulo.MakeAnguloGrados(-MAX_DIF_ANGULO_GIRO)) && m_AnguloDeltaGiro.EsMayorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_GIRO)))
				{
					m_AnguloDeltaGiro.SetGrados(-MAX_DIF_ANGULO_GIRO);
				}
			}
			else if (pVectorJoystick.x < -MIN_DESPLAZAMIENTO_MOVER_DRAMATICA)
			{
				m_AnguloDeltaGiro.SetSuma(m_AnguloDeltaGiro, TAngulo.MakeAnguloGrados(ANG_INCREMENTO_GIRO_DRAMATICA));
				if (m_AnguloDeltaGiro.EsMayorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_GIRO)) && m_AnguloDeltaGiro.EsMenorQue(TAngulo.MakeAnguloGrados(-MAX_DIF_ANGULO_GIRO)))
				{
					m_AnguloDeltaGiro.SetGrados(MAX_DIF_ANGULO_GIRO);
				}
			}
			if (pVectorJoystick.y > MIN_DESPLAZAMIENTO_MOVER_DRAMATICA)
			{
				m_AnguloDeltaIncl.SetSuma(m_AnguloDeltaIncl, TAngulo.MakeAnguloGrados(ANG_INCREMENTO_INCL_DRAMATICA));
				if (m_AnguloDeltaIncl.EsMayorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_INCLINACION_SUP)) && m_AnguloDeltaIncl.EsMenorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_INCLINACION_INF)))
				{
					m_AnguloDeltaIncl.SetGrados(MAX_DIF_ANGULO_INCLINACION_SUP);
				}
			}
			else if (pVectorJoystick.y < -MIN_DESPLAZAMIENTO_MOVER_DRAMATICA)
			{
				m_AnguloDeltaIncl.SetResta(m_AnguloDeltaIncl, TAngulo.MakeAnguloGrados(ANG_INCREMENTO_INCL_DRAMATICA));
				if (m_AnguloDeltaIncl.EsMenorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_INCLINACION_INF)) && m_AnguloDeltaIncl.EsMayorQue(TAngulo.MakeAnguloGrados(MAX_DIF_ANGULO_INCLINACION_SUP)))
				{
					m_AnguloDeltaIncl.SetGrados(MAX_DIF_ANGULO_INCLINACION_INF);
				}
			}
		}
	}

	/// <summary>
	/// If the ally at the index already owns the active sub-interface, the camera only centres on
	/// it; otherwise the supra-interface is asked to select it by id. An index of -1 does nothing.
	/// </summary>
	public void Pri_SeleccionaAliadoPorIndice(int iAliado)
    {
		if (iAliado != -1)
		{
			IdAliado.Val IdAl = m_aIdAliadosOrdenados[iAliado];
			CSubInterfaz pSub = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
			if (pSub != null && pSub.GetId() == IdAl)
			{
				Misc.CentraCamaraEnBicho(pSub.GetBicho(), -1);
			} else
			{
				Globals.g_pJuego.GetSupraInterfaz().SeleccionaAliadoPorId(IdAl);
			}
		}
	}

	/// <summary>
	/// Each ally id is mapped to its face element through TInfoTeclado. The selection is cast to
	/// uint, so -1 becomes uint.MaxValue in C#'s default unchecked context. That is the same "none"
	/// value the hide branch sends.
	/// </summary>
	public void Pri_MuestraCaras(bool bMuestra, IdAliado.Val[] pListaIds, int iNumAliados, int iAliadoSel)
    {
		if (bMuestra)
		{
			CDockCarasConsolas.TCara[] pArrayCaras = Arrays.NewArray<CDockCarasConsolas.TCara>(iNumAliados);
			if (pArrayCaras != null)
            {
				for (int i = 0; i < iNumAliados; i++)
				{
					pArrayCaras[i].IdCara = TInfoTeclado.BuscaIdElemPorIdAliado(pListaIds[i]);
				}
				Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCarasConsolas(pArrayCaras, (uint)iNumAliados, (uint)iAliadoSel);
			}
			pArrayCaras = null;
		}
		else
		{
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCarasConsolas(null, 0U, uint.MaxValue);
		}
	}

	/// <summary>
	/// The cursor array is rebuilt from the option set (at most 20), and m_iNumCursores is
	/// recounted to match what was drawn. The anchor is the bicho's position raised by its
	/// collision height plus 55, converted world to map to visor pixels. Nothing is shown when
	/// either transform is missing, and a selected visor window is required because its result is
	/// dereferenced.
	/// </summary>
	public void Pri_MuestraCursores(bool bMuestra)
	{
		TVectorI2 vPosRelativaCursor = TVectorI2.Zero;
		if (bMuestra)
		{
			CursorGrafico.Val[] pArrayCursores = new CursorGrafico.Val[20];
			m_TInfoBichoInteresante_Set_Iter.Set(m_ConjOpcionesCursor, false);
			m_iNumCursores = 0;
			while (!m_TInfoBichoInteresante_Set_Iter.IsAtEnd && m_iNumCursores < 20)
			{
				TInfoBichoInteresante pInfo = (TInfoBichoInteresante)m_TInfoBichoInteresante_Set_Iter;
				CursorGrafico.Val pCursor = pInfo.InfoUsable.CursorGrafico;
				pArrayCursores[m_iNumCursores] = pCursor;
				m_iNumCursores++;
				m_TInfoBichoInteresante_Set_Iter++;
			}
			m_TInfoBichoInteresante_Set_Iter.End();
			TVector3 v3PosBichoSel = Pri_GetBichoSeleccionado().GetPos();
			v3PosBichoSel.z += Pri_GetBichoSeleccionado().GetVolColision().GetAltura() + ALTURA_CUSORES;
			CTransformacionMundo pTransfVGV = Pri_GetVentanaVisorMundo().GetTransformacionMundo();
			if (pTransfVGV != null)
			{
				TVector2 vPosRelativaCursorEnMapa = default(TVector2);
				pTransfVGV.MundoAMapa(ref vPosRelativaCursorEnMapa, v3PosBichoSel);
                CTransformacionVisor pTCV = Pri_GetVentanaVisorMundo().GetTransformacionVisor();
				if (pTCV != null)
				{
					TVectorI2 iPosRelativaCursorEnVisorPort = default(TVectorI2);
					pTCV.MapaAVisor(ref iPosRelativaCursorEnVisorPort, vPosRelativaCursorEnMapa);
					Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCursoresConsolas(pArrayCursores, (uint)m_iNumCursores, (uint)m_iOpcionCursorSel, iPosRelativaCursorEnVisorPort);
                }
			}
			pArrayCursores = null;
		}
		else
		{
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCursoresConsolas(null, 0U, uint.MaxValue, vPosRelativaCursor);
		}
	}

	/// <summary>
	/// Items are shown at the fixed position (320, 1000) in both branches. m_iNumItems is recounted
	/// up to 20 from m_ConjItems.
	/// </summary>
	public void Pri_MuestraItems(bool bMuestra)
	{
		TVectorI2 vPosRelativaItems = new TVectorI2(320, 1000);
		if (bMuestra)
		{
			CDockItemsConsolas.TItem[] pArrayItems = new CDockItemsConsolas.TItem[20];
			m_TInfoItemDisponible_Set_Iter.Set(m_ConjItems, false);
			m_iNumItems = 0;
			while (!m_TInfoItemDisponible_Set_Iter.IsAtEnd && m_iNumItems < 20)
			{
				TInfoItemDisponible tiid = (TInfoItemDisponible)m_TInfoItemDisponible_Set_Iter;
				pArrayItems[m_iNumItems].IdItem = tiid.IdElem;
				m_iNumItems++;
				m_TInfoItemDisponible_Set_Iter++;
			}
			m_TInfoItemDisponible_Set_Iter.End();
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraItemsConsolas(pArrayItems, (uint)m_iNumItems, (uint)m_iItemSel, vPosRelativaItems);
			pArrayItems = null;
		}
		else
		{
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraItemsConsolas(null, 0U, uint.MaxValue, vPosRelativaItems);
		}
	}

	/// <summary>
	/// Axis 0 gives x and axis 1 gives y, read from a newly constructed TDatosJoyIC.
	/// </summary>
	public void Pri_GetVectorJoystick(ref TVector2 pCoordsJoy)
	{
		TDatosJoyIC pDatosJoy = new TDatosJoyIC();
		pCoordsJoy.x = pDatosJoy.iEjes[0];
		pCoordsJoy.y = pDatosJoy.iEjes[1];
	}

	/// <summary>
	/// The radius is the vector length from ModVector, so (300, 400) gives 500. The angle is built
	/// from x and the negated y, which flips the vertical axis before any sector test.
	/// </summary>
	public void Pri_GetAnguloYRadioJoystick(ref TAngulo pAngulo, ref float pfRadio)
	{
		TVector2 pVectorJoy = default(TVector2);
		Pri_GetVectorJoystick(ref pVectorJoy);
		pfRadio = GlobalMembers.ModVector(pVectorJoy);
		pAngulo.SetFromVector(pVectorJoy.x, 0f - pVectorJoy.y);
	}

	public CSubInterfaz Pri_GetSubInterfazSeleccionado()
	{
		return Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
	}

	/// <summary>
	/// No null checks are made, so an active sub-interface is required.
	/// </summary>
	public CBicho Pri_GetBichoSeleccionado()
	{
		return Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
	}

	public CVentanaVisorMundo Pri_GetVentanaVisorMundo()
	{
		CVentanaVisorMundo pVisor = null;
		CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
		if (pGVV != null)
		{
			pVisor = pGVV.GetVisorMundoSeleccionado();
		}
		return pVisor;
	}

	/// <summary>
	/// True only for a non-null window with TInfoVentana info that is not blocked and whose
	/// Dist2Bichos to the selected bicho is below 5000.
	/// </summary>
	public bool Pri_CompruebaPuedeEntrarPorVentana(CBicho pVentana)
	{
		bool bResultado = false;
		if (pVentana != null)
		{
			TInfoVentana pInfoVentana = (TInfoVentana)pVentana.GetInfoEspecial();
			if (pInfoVentana != null && !pInfoVentana.EstaBloqueado() && Misc.Dist2Bichos(Pri_GetBichoSeleccionado(), pVentana) < 5000f)
			{
				bResultado = true;
			}
		}
		return bResultado;
	}

	/// <summary>
	/// Only ladder and pole states map to a pad verb; any other state yields V_NULO.
	/// Pri_SeleccionaVerboBajar mirrors this.
	/// </summary>
	public TOrdenUsuario.Verbo.Val Pri_SeleccionaVerboSubir()
	{
		TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
		switch (Pri_GetBichoSeleccionado().GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_ESCALANDO:
				Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD;
				break;
			case CBicho.TEstadoFisico.FST_TREPANDO:
				Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE_CON_PAD;
				break;
		}
		return Verbo;
	}
	
	public TOrdenUsuario.Verbo.Val Pri_SeleccionaVerboBajar()
	{
		TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
		switch (Pri_GetBichoSeleccionado().GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_ESCALANDO:
				Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD;
				break;
			case CBicho.TEstadoFisico.FST_TREPANDO:
				Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE_CON_PAD;
				break;
		}
		return Verbo;
	}

	/// <summary>
	/// Builds the order for the chosen option. A non-fence bicho becomes the walking target.
	/// Otherwise, fence info is sent with running mode, or facade access positions (below and
	/// above, with their sectors) are sent. An option with none of these sends nothing. iOpcion
	/// must be a valid set index.
	/// </summary>
	public void ConstruyeOrdenUsuarioPorIndiceCursor(int iOpcion)
	{
		if (iOpcion != -1)
		{
			TInfoBichoInteresante pInfoOpcion = m_ConjOpcionesCursor.GetElem(iOpcion);
			TOrdenUsuario Orden = new TOrdenUsuario();
			Orden.RellenaValoresPorDefecto();
			Orden.m_Verbo = pInfoOpcion.InfoUsable.Verbo;
			if (pInfoOpcion.pBicho != null && pInfoOpcion.pBicho.GetTipoBicho() != TipoBicho.TPB_VALLA)
			{
				Orden.u.pBicho = pInfoOpcion.pBicho;
				Orden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
				Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
				return;
			}
			if (pInfoOpcion.InfoValla.pValla != null)
			{
				Orden.u.InfoVallaInteresante.CopyFrom(pInfoOpcion.InfoValla);
				Orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
			} else if (pInfoOpcion.InfoFachada.pFachada != null)
            {
				Orden.u.InfoAccesoAFachada.pFachada = pInfoOpcion.InfoFachada.pFachada;
				TDescriptorPosicion PosAux = new TDescriptorPosicion();
				PosAux.DP_NULL();
				Orden.u.InfoAccesoAFachada.PosAbajo.Posicion = pInfoOpcion.InfoFachada.v3PosAccesoAbajo;
				Orden.u.InfoAccesoAFachada.PosAbajo.pSector = pInfoOpcion.InfoFachada.pSectorAccesoAbajo;
				Orden.u.InfoAccesoAFachada.PosArriba.Posicion = pInfoOpcion.InfoFachada.v3PosAccesoArriba;
				Orden.u.InfoAccesoAFachada.PosArriba.pSector = pInfoOpcion.InfoFachada.pSectorAccesoArriba;
				Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
            }
		}
	}

	/// <summary>
	/// Ids are copied in list order, so the ally ring follows the sub-interface list and the count
	/// ends equal to its length.
	/// </summary>
	public void RellenaTablaIdsAliados(CLinkedListPtr<CSubInterfaz> pListaSubInterfaces)
	{
		m_CSubInterfaz_Iter.Set(pListaSubInterfaces, true);
		m_iNumAliados = 0;
		while (!m_CSubInterfaz_Iter.IsAtEnd)
		{
			CSubInterfaz pSub = (CSubInterfaz)m_CSubInterfaz_Iter;
			m_aIdAliadosOrdenados[m_iNumAliados] = pSub.GetId();
			m_CSubInterfaz_Iter++;
			m_iNumAliados++;
		}
		m_CSubInterfaz_Iter.End();
	}

	/// <summary>
	/// The helper gets this instance so it can act back on the console interface.
	/// </summary>
	public void CreaModoTarget()
	{
		m_pICModoTarget = new CICModoTarget();
		if (m_pICModoTarget != null)
		{
			m_pICModoTarget.Init(this);
		}
	}

	/// <summary>
	/// Scan order: clear the set, query the world for nearby bichos using a filter chosen by
	/// physical state, append the cable's end windows, then offer every valid usable for each bicho
	/// through the nearest-per-type rule, then fences and facades. The first option is preselected
	/// when any exists, otherwise the choice stays -1.
	/// </summary>
	public void RellenaConjuntoInfoUsables()
	{
		m_ConjOpcionesCursor.Vacia();
		m_ListaBichosInteresantesCercanos.End();
		CBicho pBichoSel = Pri_GetBichoSeleccionado();
		TInfoAliado pInfoAlidoSel = pBichoSel.GetInfoAliado();
		CMundo.pnfChequeaDelegate FnBichoInteresante = GetFuncionSeleccionBichoInteresante(pBichoSel);
		Globals.g_pMundo.GetBichosInteresantesCercanos(m_ListaBichosInteresantesCercanos, pBichoSel, FnBichoInteresante);
		AnadeVentanasIntesesantes();
		m_iOpcionCursorSel = -1;
		m_CBicho_Iter.Set(m_ListaBichosInteresantesCercanos, true);
		while (!m_CBicho_Iter.IsAtEnd && !CompruebaSiSoloQueremosUnBichoYYaLoHay())
		{
			CBicho pBichoInteresante = (CBicho)m_CBicho_Iter;
			for (int i = 0; i < TablasConsolas.GetNumPosiblesUsables(); i++)
			{
				// The table test uses the bicho's cursor, pickable and usable flag words. An entry
				// without a check function is accepted without further tests.
				TInfoUsable tipoUsable = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, pBichoInteresante.GetFlagsCursor().GetVal(), pBichoInteresante.GetFlagsCogible().GetVal(), pBichoInteresante.GetFlagsUsable().GetVal());
				if (tipoUsable != null)
				{
					if (tipoUsable.pnfChequea == null || tipoUsable.pnfChequea(pBichoSel, pBichoInteresante, null))
					{
						TInfoBichoInteresante InfoBichoInteresante = new TInfoBichoInteresante();
						InfoBichoInteresante.RellenaValoresPorDefecto();
						InfoBichoInteresante.InfoUsable.CopyFrom(tipoUsable);
						InfoBichoInteresante.pBicho = pBichoInteresante;
						CompruebaEligeInfoInteresanteSiMasCercano(InfoBichoInteresante);
					}
				}
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
		AnadeVallasInteresantesALasOpcionesCursor();
		AnadeFachadasInteresantesALasOpcionesCursor();
		if (m_ConjOpcionesCursor.Cuenta() != 0)
		{
			m_iOpcionCursorSel = 0;
		}
	}

	/// <summary>
	/// Each item of the active sub-interface is kept when the table lists it as available for the
	/// bicho and its check, if any, passes. A CopyFrom copy is inserted. A null item list leaves
	/// the set empty with the choice at -1.
	/// </summary>
	public void RellenaConjuntoItemsDisponibles()
	{
		CLinkedListPtr<CItemSimple> pListaItems = Pri_GetSubInterfazSeleccionado().GetListaItemsSubInterfaz();
		m_ConjItems.Vacia();
		m_iItemSel = -1;
		if (pListaItems != null)
		{
			m_CItemSimple_Iter.Set(pListaItems, true);
			while (!m_CItemSimple_Iter.IsAtEnd)
			{
				CItemSimple pItem = (CItemSimple)m_CItemSimple_Iter;
				TInfoItemDisponible pInfoItem = TablasConsolas.GetInfoItemSiDisponible(Pri_GetBichoSeleccionado(), pItem.GetIdElem());
				if (pInfoItem != null && (pInfoItem.pnfChequea == null || pInfoItem.pnfChequea(Pri_GetBichoSeleccionado())))
				{
					TInfoItemDisponible pInfoItem2 = new TInfoItemDisponible();
					pInfoItem2.CopyFrom(pInfoItem);
					m_ConjItems.Inserta(pInfoItem2);
				}
				m_CItemSimple_Iter++;
			}
			m_CItemSimple_Iter.End();
		}
	}

	/// <summary>
	/// The verb defaults to stopping travel, is overridden by canal, cable, climbing, facade or
	/// vehicle states, and any of the five leaning flags overrides everything. A bicho climbing a
	/// pole while leaning at a window therefore gets V_DEJA_DE_ASOMARTE. The visor is also made to
	/// follow the bicho, once.
	/// </summary>
	public void FinalizaAccion()
	{
		CSubInterfaz pSub = Pri_GetSubInterfazSeleccionado();
		if (pSub != null)
		{
			CBicho pBicho = pSub.GetBicho();
			TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
			TOrdenUsuario Orden = new TOrdenUsuario();
			Orden.RellenaValoresPorDefecto();
			Orden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
			Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
			switch (pBicho.GetEstadoFisico())
			{
				case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CANALON;
					break;
				case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CABLE;
					break;
				case CBicho.TEstadoFisico.FST_TREPANDO:
				case CBicho.TEstadoFisico.FST_ENFACHADA:
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR;
					break;
				case CBicho.TEstadoFisico.FST_ENHABITACULO:
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO;
					break;
			}
			if (pInfoAliado.FlagsGenerales.IsAnySet(TInfoAliado.FL_ASOMADO_A_VENTANA | TInfoAliado.FL_ASOMADO_A_PUERTA | TInfoAliado.FL_ASOMADO_A_ESCALA | TInfoAliado.FL_ASOMADO_A_ACCESO_A_ESCALA | TInfoAliado.FL_ASOMADO_A_GANCHO))
			{
				Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;
			}
			if (!m_bVisorSiguiendoABicho)
			{
				Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pBicho, true);
				m_bVisorSiguiendoABicho = true;
			}
			pSub.MandaOrden(Orden, false);
		}
	}

	/// <summary>
	/// Crouch toggling is requested only outside a habitaculo and while no posture change is
	/// already in progress.
	/// </summary>
	public void AgachaLevanta()
	{
		CBicho pBichoSeleccionado = Pri_GetBichoSeleccionado();
		if (pBichoSeleccionado != null && pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta() == null)
		{
			TInfoAliado pInfoAliado = Pri_GetBichoSeleccionado().GetInfoAliado();
			if (pInfoAliado != null && !pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_CAMBIANDO_DE_POSTURA))
			{
				TOrdenUsuario Orden = new TOrdenUsuario();
				Orden.RellenaValoresPorDefecto();
				Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA;
				Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
			}
		}
	}

	/// <summary>
	/// Only weapons set m_IdArma. A non-weapon choice leaves any earlier weapon in place.
	/// </summary>
	public void SeleccionaArma(int iItemSel)
	{
		if (iItemSel != -1)
		{
			TInfoItemDisponible pInfoItem = m_ConjItems.GetElem(iItemSel);
			if (pInfoItem.bEsArma)
			{
				m_IdArma = pInfoItem.IdElem;
			}
		}
	}

	/// <summary>
	/// Non-weapon items with a verb are sent as orders. The nFormaRelleno setting adds nothing, the
	/// bicho's position, or drop details: the owner plus the first bicho of the listed type found
	/// in its container.
	/// </summary>
	public void ConstruyeOrdenUsuarioPorIndiceItem(int iItemSel)
	{
		if (iItemSel != -1)
		{
			TInfoItemDisponible pInfoItem = m_ConjItems.GetElem(iItemSel);
			CBicho pBicho = Pri_GetBichoSeleccionado();
			CContenedor pContenedor = pBicho.GetContenedor();
			if (pInfoItem.Verbo != TOrdenUsuario.Verbo.Val.V_NULO && !pInfoItem.bEsArma)
			{
				TOrdenUsuario Orden = new TOrdenUsuario();
				Orden.RellenaValoresPorDefecto();
				Orden.m_Verbo = pInfoItem.Verbo;
				switch (pInfoItem.nFormaRelleno)
				{
					case TInfoItemDisponible.TFormaRelleno.SOLO_VERBO:
						break;
					case TInfoItemDisponible.TFormaRelleno.CON_POSICION:
						Orden.u.Pos.CopyFrom(pBicho.GetpDescPos());
						break;
					case TInfoItemDisponible.TFormaRelleno.SOLTAR:
						Orden.u.InfoSoltar.pBichoDueno = pBicho;
						Orden.u.InfoSoltar.pObjeto = pContenedor.GetBichoDeTipo((TipoBicho)pInfoItem.iTipoBichoSoltar, null);
						break;
				}
				Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
			}
		}
	}
	
	/// <summary>
	/// The verb comes from the table for this weapon id; V_NULO sends no order.
	/// </summary>
	public void ConstruyeOrdenUsuarioPorIdArma(IdElem.Val IdArma)
	{
		TOrdenUsuario.Verbo.Val VerboUsuario = TablasConsolas.GetVerboPorIdElem(IdArma);
		if (VerboUsuario != TOrdenUsuario.Verbo.Val.V_NULO)
		{
			TOrdenUsuario Orden = new TOrdenUsuario();
			Orden.RellenaValoresPorDefecto();
			Orden.m_Verbo = VerboUsuario;
			Pri_GetSubInterfazSeleccionado().MandaOrden(Orden, false);
		}
	}

	/// <summary>
	/// The minimum is tested first, so when iMin exceeds iMax the result is iMax. For example,
	/// Clamp(5, 10, 3) raises 5 to 10, then lowers it to 3.
	/// </summary>
	public int Clamp(int iVal, int iMin, int iMax)
	{
		if (iVal < iMin)
		{
			iVal = iMin;
		}
		if (iVal > iMax)
		{
			iVal = iMax;
		}
		return iVal;
	}

	/// <summary>
	/// Windows are added only while hanging from a cable: each end window that passes the entry
	/// check joins the nearby bicho list before option building.
	/// </summary>
	public void AnadeVentanasIntesesantes()
	{
		CBicho pBichoSel = Pri_GetBichoSeleccionado();
		CBicho.TEstadoFisico Fisica = pBichoSel.GetEstadoFisico();
		if (Fisica == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
		{
			CCable pCable = pBichoSel.GetMotor().GetCable();
			if (pCable != null)
			{
				if (Pri_CompruebaPuedeEntrarPorVentana(pCable.GetVentanaInicial()))
				{
					m_ListaBichosInteresantesCercanos.Inserta(pCable.GetVentanaInicial());
				}
				if (Pri_CompruebaPuedeEntrarPorVentana(pCable.GetVentanaFinal()))
				{
					m_ListaBichosInteresantesCercanos.Inserta(pCable.GetVentanaFinal());
				}
			}
		}
	}

	/// <summary>
	/// Fences are queried with the bicho's position, its angle and 100, and are offered only when
	/// the ally's FlagsPuedeUsar allows fences. Each valid usable carries a copy of the fence info
	/// into the nearest-per-type rule.
	/// </summary>
	public void AnadeVallasInteresantesALasOpcionesCursor()
	{
		m_ListaVallasInteresantesCercanas.End();
		CBicho pBichoSel = Pri_GetBichoSeleccionado();
		TInfoAliado pInfoAlidoSel = pBichoSel.GetInfoAliado();
		Globals.g_pMundo.GetVallasInteresantesCercanas(m_ListaVallasInteresantesCercanas, pBichoSel.GetDescPos_INSTANCE(), pBichoSel.GetAngulo(), 100f);
		if (pInfoAlidoSel.FlagsPuedeUsar.IsSet(CBicho.TFlagsUsar.FU_VALLA))
		{
			for (CLinkedListIterator<TVallaInteresante> it = new CLinkedListIterator<TVallaInteresante>(m_ListaVallasInteresantesCercanas, true); !it.IsAtEnd && !CompruebaSiSoloQueremosUnBichoYYaLoHay(); it++)
			{
				TVallaInteresante pInfoValla = (TVallaInteresante)it;
				CBicho pBichoSelec = pInfoValla.pValla;
				if (pBichoSelec != null)
				{
					for (int j = 0; j < TablasConsolas.GetNumPosiblesUsables(); j++)
					{
						TInfoUsable tipoUsable = TablasConsolas.GetInfoUsableSiValidoPorIndice(j, pBichoSelec.GetFlagsCursor().GetVal(), pBichoSelec.GetFlagsCogible().GetVal(), pBichoSelec.GetFlagsUsable().GetVal());
						if (tipoUsable != null && (tipoUsable.pnfChequea == null || tipoUsable.pnfChequea(pBichoSel, pBichoSelec, null)))
						{
							TInfoBichoInteresante pInfoInteresante = new TInfoBichoInteresante();
							pInfoInteresante.RellenaValoresPorDefecto();
							pInfoInteresante.InfoUsable.CopyFrom(tipoUsable);
							pInfoInteresante.InfoValla.CopyFrom(pInfoValla);
							CompruebaEligeInfoInteresanteSiMasCercano(pInfoInteresante);
						}
					}
				}
			}
		}
	}

	public void AnadeFachadasInteresantesALasOpcionesCursor()
	{
		m_ListaFachadasInteresantesCercanas.End();
		CBicho pBichoSel = Pri_GetBichoSeleccionado();
		TInfoAliado pInfoAlidoSel = pBichoSel.GetInfoAliado();
		Globals.g_pMundo.GetFachadasInteresantesCercanas(m_ListaFachadasInteresantesCercanas, pBichoSel.GetDescPos_INSTANCE(), pBichoSel.GetAngulo(), 100f);
		if (pInfoAlidoSel.FlagsPuedeUsar.IsSet(CBicho.TFlagsUsar.FU_FACHADA))
		{
			for (CLinkedListIterator<TFachadaInteresante> it = new CLinkedListIterator<TFachadaInteresante>(m_ListaFachadasInteresantesCercanas, true); !it.IsAtEnd && !CompruebaSiSoloQueremosUnBichoYYaLoHay(); it++)
			{
				TFachadaInteresante pInfoFachada = (TFachadaInteresante)it;
				CFachada pFachadaSelect = pInfoFachada.pFachada;
				if (pFachadaSelect != null)
				{
					for (int j = 0; j < TablasConsolas.GetNumPosiblesUsables(); j++)
					{
						// Facades have no flag words, so the table is queried with zeros. The
						// check function receives the facade in place of a bicho.
						TInfoUsable tipoUsable = TablasConsolas.GetInfoUsableSiValidoPorIndice(j, 0u, 0u, 0u);
						if (tipoUsable != null && (tipoUsable.pnfChequea == null || tipoUsable.pnfChequea(pBichoSel, null, pFachadaSelect)))
						{
							TInfoBichoInteresante pInfoInteresante = new TInfoBichoInteresante();
							pInfoInteresante.RellenaValoresPorDefecto();
							pInfoInteresante.InfoUsable.CopyFrom(tipoUsable);
							pInfoInteresante.InfoFachada.CopyFrom(pInfoFachada);
							// A missing access has its sector set to null, so the order later
							// built from this option carries no sector for that side.
							if (!pInfoInteresante.InfoFachada.bHayAccesoPorAbajo)
							{
								pInfoInteresante.InfoFachada.pSectorAccesoAbajo = null;
							}
							if (!pInfoInteresante.InfoFachada.bHayAccesoPorArriba)
							{
								pInfoInteresante.InfoFachada.pSectorAccesoArriba = null;
							}
							CompruebaEligeInfoInteresanteSiMasCercano(pInfoInteresante);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when the single-option flag is on and the set already holds something.
	/// </summary>
	public bool CompruebaSiSoloQueremosUnBichoYYaLoHay()
    {
		bool bResult = false;
		if (m_bUnSoloBichoInteresante && m_ConjOpcionesCursor.Cuenta() != 0)
        {
			bResult = true;
		}
		return bResult;
    }

	/// <summary>
	/// Clears all 20 slots, puts the selected bicho in slot 0, then appends in list order every
	/// other sub-interface's bicho that EstaCercaDe reports within 5000. A bicho without a sector
	/// gets only its own face. The faces are shown with no highlight, and there is no bound check,
	/// so at most 20 sub-interfaces are assumed.
	/// </summary>
	public void CompruebaCarasParaInventario()
    {
        for (int i = 0; i < 20; i++)
        {
			m_aIdCarasInventarioOrdenadas[i] = IdAliado.Val.ID_NULO;
        }
        CBicho pBichoChecker = Pri_GetBichoSeleccionado();
		TSector pSectorChecker = pBichoChecker.GetSector();
        CLinkedListPtr<CBicho> pListaBichosCheckCercania = new CLinkedListPtr<CBicho>();
        pListaBichosCheckCercania.Inserta(pBichoChecker);
        IdAliado.Val IdAliadoChecker = IdAliado.GetIdAliadoPorBicho(pBichoChecker);
		m_aIdCarasInventarioOrdenadas[0] = IdAliadoChecker;
        m_iNumCarasInventario = 1;

        if (pSectorChecker != null)
        {
			CMapa pMapaSectorChecker = pSectorChecker.GetMapa();
			ushort usEscenario = (ushort)pBichoChecker.m_nEscenario;
			CLinkedListPtr<CSubInterfaz> pListaSubInterfazCencana = Globals.g_pJuego.GetSupraInterfaz().GetListaSubInterfaces();
			m_CSubInterfaz_Iter.Set(pListaSubInterfazCencana, true);
			while (!m_CSubInterfaz_Iter.IsAtEnd)
			{
				CBicho pAuxBicho = ((CSubInterfaz)m_CSubInterfaz_Iter).GetBicho();
				if (pAuxBicho != pBichoChecker && Misc.EstaCercaDe(pBichoChecker, pAuxBicho, TTipoMovilidad.TMOV_ALIADO, 5000f))
				{
					pListaBichosCheckCercania.Inserta(pAuxBicho);
					m_aIdCarasInventarioOrdenadas[m_iNumCarasInventario] = IdAliado.GetIdAliadoPorBicho(pAuxBicho);
					m_iNumCarasInventario++;
				}
				m_CSubInterfaz_Iter++;
			}
			m_CSubInterfaz_Iter.End();
		}

		Pri_MuestraCaras(true, m_aIdCarasInventarioOrdenadas, m_iNumCarasInventario, -1);

	}

	/// <summary>
	/// The target is the centre of the selected visor rectangle, for example (400, 300) for 800 by
	/// 600. It is converted to map coordinates and resolved to a sector and position on the map
	/// found by scenario name. The order is sent only when CalcPosCursorMundo succeeds.
	/// </summary>
	public void TeletransportaBichoSeleccionado()
    {
		CSubInterfaz pSubInterfazSeleccionada = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
		if (pSubInterfazSeleccionada != null)
		{
			CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
			if (pGVV != null)
			{
				CVentanaVisorMundo pVentanaSeleccionada = pGVV.GetVisorMundoSeleccionado();
				if (pVentanaSeleccionada != null)
				{
					TRect rect = pVentanaSeleccionada.GetRectVisorMundo();
					TVector2 vCentroVentanaVisor = new TVector2();
					vCentroVentanaVisor.x = rect.w / 2f;
					vCentroVentanaVisor.y = rect.h / 2f;
					TVector2 v2Pos = new TVector2();
					pVentanaSeleccionada.GetTransformacionVisor().VisorAMapa(ref v2Pos, vCentroVentanaVisor);
					CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(Globals.g_pMundo.GetGestorEscenarios().GetIdEscenarioMundoVisualByName(pVentanaSeleccionada.GetDescEscenario().GetNombre()));
					CTransformacionMundo pTransfMun = pVentanaSeleccionada.GetTransformacionMundo();
					TDescriptorPosicion PosTeletransport = new TDescriptorPosicion();
					if (pMapa.CalcPosCursorMundo(v2Pos, pTransfMun, ref PosTeletransport.pSector, ref PosTeletransport.Posicion))
					{
						TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
						OrdenUsuario.RellenaValoresPorDefecto();
						OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO;
						OrdenUsuario.u.Pos.CopyFrom(PosTeletransport);
						pSubInterfazSeleccionada.MandaOrden(OrdenUsuario, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Each held direction scrolls 16 units per frame independently, so diagonals combine and
	/// opposite directions are both applied.
	/// </summary>
	public void Scrollea()
	{
		CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
		if (pGVV != null)
		{
			CVentanaVisorMundo pVV = pGVV.GetVisorMundoSeleccionado();
			if (pVV != null)
			{
				TDatosJoyIC pDJOY = new TDatosJoyIC();
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_U])
				{
					pVV.ScrollUp(SCROLL_CONSOLA);
				}
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_D])
				{
					pVV.ScrollDown(SCROLL_CONSOLA);
				}
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_L])
				{
					pVV.ScrollLeft(SCROLL_CONSOLA);
				}
				if (pDJOY.bBotones[(int)JOYIC.BOTON_CURSOR_R])
				{
					pVV.ScrollRight(SCROLL_CONSOLA);
				}
			}
		}
	}

	/// <summary>
	/// In diving, Y sets up. Otherwise driving always has turbo on, with A for up or else Y for
	/// down, so A wins when both are held. Stick angles from 90 to 270 turn left and all others
	/// turn right, so -135 becomes 225 and turns left. Inside the threshold, no turn flag is set.
	/// </summary>
	public void GestionaMovimientoBichoSeleccionadoTransformandoTeclado()
	{
		if (Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
		{
			TDatosJoyIC pDatosJoy = new TDatosJoyIC();
			float fRadio = 0f;
			TAngulo pAngulo = new TAngulo();
			pAngulo.SetZero();
			Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
			CSubInterfaz pSubInterp = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
			if (pSubInterp != null)
			{
				TOrdenUsuario Orden = new TOrdenUsuario();
				Orden.RellenaValoresPorDefecto();
				CBicho pBichoSel = pSubInterp.GetBicho();
				if (!m_bVisorSiguiendoABicho)
				{
					Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pBichoSel, true);
					m_bVisorSiguiendoABicho = true;
				}

				if (pBichoSel.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
                {
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO;
					if (pDatosJoy.bBotones[(int)JOYIC.BOTON_Y])
					{
						Orden.u.InfoControlTeclado.bArriba = true;
					}
				} else
				{
					Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO;
					Orden.u.InfoControlTeclado.bTurbo = true;
					if (pDatosJoy.bBotones[(int)JOYIC.BOTON_A])
					{
						Orden.u.InfoControlTeclado.bArriba = true;
					} else if (pDatosJoy.bBotones[(int)JOYIC.BOTON_Y])
                    {
						Orden.u.InfoControlTeclado.bAbajo = true;
					}
				}
				if (fRadio > m_fMinRadioMoverse)
				{
					float fGrados = pAngulo.GetGrados();
					if (fGrados < 0f)
					{
						fGrados += 360f;
					}
					if (fGrados >= 90f && fGrados <= 270f)
					{
						Orden.u.InfoControlTeclado.bIzquierda = true;
					}
					else
					{
						Orden.u.InfoControlTeclado.bDerecha = true;
					}
				}
				if (Orden.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
				{
					pSubInterp.MandaOrden(Orden, false);
				}
			}
		}
	}

	/// <summary>
	/// Angles between 0 and 180 choose the climb-up verb, others the climb-down verb. With the
	/// stick inside the threshold, V_PAUSA_ESCALADA is sent every frame.
	/// </summary>
	public void GestionaMovimientoBichoSeleccionadoDeSubeYBaja()
	{
		if (Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
		{
			float fRadio = 0f;
			TAngulo pAngulo = new TAngulo();
			pAngulo.SetZero();
			Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
			TOrdenUsuario Orden = new TOrdenUsuario();
			Orden.RellenaValoresPorDefecto();
			if (fRadio > m_fMinRadioMoverse)
			{
				if (pAngulo.EstaEntreDosAngulos(TAngulo.c_ZeroAng, TAngulo.c_180_Ang))
				{
					Orden.m_Verbo = Pri_SeleccionaVerboSubir();
				}
				else
				{
					Orden.m_Verbo = Pri_SeleccionaVerboBajar();
				}
			}
			else
			{
				Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA;
			}
			CSubInterfaz pSub = Pri_GetSubInterfazSeleccionado();
			if (pSub != null)
			{
				pSub.MandaOrden(Orden, false);
			}
		}
	}

	/// <summary>
	/// An order is sent only above the moving threshold, in running mode above the running
	/// threshold and walking mode otherwise. The stick angle is added to the visor's turn so
	/// direction stays relative to the view: a stick at 30 degrees with the visor at 90 gives 120.
	/// Without a selected visor, no order is sent.
	/// </summary>
	public void GestionaMovimientoBichoSeleccionadoNormal()
	{
		if (Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
		{
			TDatosJoyIC pDatosJoy = new TDatosJoyIC();
			TVector2 pVectorJoy = default(TVector2);
			pVectorJoy.x = pDatosJoy.iEjes[0];
			pVectorJoy.y = pDatosJoy.iEjes[1];
			float fRadio = GlobalMembers.ModVector(pVectorJoy);
			TAngulo pAngulo = default(TAngulo);
			pAngulo.SetFromVector(pVectorJoy.x, 0f - pVectorJoy.y);
			bool bCorriendo = false;
			if (fRadio > m_fMinRadioMoverse)
			{
				TOrdenUsuario Orden = new TOrdenUsuario();
				Orden.RellenaValoresPorDefecto();
				CSubInterfaz pSubInterfazSeleccionada = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
				if (pSubInterfazSeleccionada != null)
				{
					if (!m_bVisorSiguiendoABicho)
					{
						Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pSubInterfazSeleccionada.GetBicho(), true);
						m_bVisorSiguiendoABicho = true;
					}
					if (fRadio > m_fMinRadioCorrer)
					{
						bCorriendo = true;
					}
					CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
					if (pGVV != null)
					{
						CVentanaVisorMundo pVentanaVisorMundo = pGVV.GetVisorMundoSeleccionado();
						if (pVentanaVisorMundo != null)
						{
							TAngulo AngGiraVentana = default(TAngulo);
							AngGiraVentana.Set(pVentanaVisorMundo.GetGiro());
							TAngulo AngVerdaderoGiro = default(TAngulo);
							AngVerdaderoGiro.SetSuma(pAngulo, AngGiraVentana);
							Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD;
							Orden.m_Modo = ((!bCorriendo) ? TOrdenUsuario.Modo.Val.ANDA : TOrdenUsuario.Modo.Val.CORRE);
							Orden.u.Angulo.Set(AngVerdaderoGiro);
							pSubInterfazSeleccionada.MandaOrden(Orden, false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Facade movement uses the raw stick angle without the visor's turn, always in walking mode. A
	/// selected visor is required only as a gate.
	/// </summary>
	public void GestionaMovimientoBichoSeleccionadoEnFachada()
	{
		if (Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
		{
			TDatosJoyIC pDatosJoy = new TDatosJoyIC();
			TAngulo pAngulo = new TAngulo();
			pAngulo.SetZero();
			float fRadio = 0f;
			Pri_GetAnguloYRadioJoystick(ref pAngulo, ref fRadio);
			if (fRadio > m_fMinRadioMoverse)
			{
				TOrdenUsuario Orden = new TOrdenUsuario();
				Orden.RellenaValoresPorDefecto();
				CSubInterfaz pSubSel = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
				if (pSubSel != null)
				{
					if (!m_bVisorSiguiendoABicho)
					{
						Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pSubSel.GetBicho(), true);
						m_bVisorSiguiendoABicho = true;
					}
					CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
					if (pGVV != null && pGVV.GetVisorMundoSeleccionado() != null)
					{
						Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_SEGUN_PAD;
						Orden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
						Orden.u.Angulo.Set(pAngulo);
						pSubSel.MandaOrden(Orden, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors normal walking, including the view-relative angle and the run threshold, but sends
	/// the diving verb.
	/// </summary>
	public void GestionaMovimientoBichoSeleccionadoBuceando()
    {
        if (Pri_GetBichoSeleccionado().GetMotor().MotorAceptaOrdenes())
        {
            TDatosJoyIC pDatosJoy = new TDatosJoyIC();
            TVector2 pVectorJoy = default(TVector2);
            pVectorJoy.x = pDatosJoy.iEjes[0];
            pVectorJoy.y = pDatosJoy.iEjes[1];
            float fRadio = GlobalMembers.ModVector(pVectorJoy);
            TAngulo pAngulo = default(TAngulo);
            pAngulo.SetFromVector(pVectorJoy.x, 0f - pVectorJoy.y);
            bool bCorriendo = false;
            if (fRadio > m_fMinRadioMoverse)
            {
                TOrdenUsuario Orden = new TOrdenUsuario();
                Orden.RellenaValoresPorDefecto();
                CSubInterfaz pSubInterfazSeleccionada = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
                if (pSubInterfazSeleccionada != null)
                {
                    if (!m_bVisorSiguiendoABicho)
                    {
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(pSubInterfazSeleccionada.GetBicho(), true);
                        m_bVisorSiguiendoABicho = true;
                    }
                    if (fRadio > m_fMinRadioCorrer)
                    {
                        bCorriendo = true;
                    }
                    CGestorVentanasVisor pGVV = Globals.g_pJuego.GetGestorVentanasVisor();
                    if (pGVV != null)
                    {
                        CVentanaVisorMundo pVentanaVisorMundo = pGVV.GetVisorMundoSeleccionado();
                        if (pVentanaVisorMundo != null)
                        {
                            TAngulo AngGiraVentana = default(TAngulo);
                            AngGiraVentana.Set(pVentanaVisorMundo.GetGiro());
                            TAngulo AngVerdaderoGiro = default(TAngulo);
                            AngVerdaderoGiro.SetSuma(pAngulo, AngGiraVentana);
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_PAD;
                            Orden.m_Modo = ((!bCorriendo) ? TOrdenUsuario.Modo.Val.ANDA : TOrdenUsuario.Modo.Val.CORRE);
                            Orden.u.Angulo.Set(AngVerdaderoGiro);
                            pSubInterfazSeleccionada.MandaOrden(Orden, false);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// In normal mode this is refused while the bicho is inside a habitaculo; every other mode
    /// allows it. PuedoEntrarEnModoSeleccionItem applies the same rule.
    /// </summary>
    public bool PuedoEntrarEnModoCursor()
	{
		bool bPuedoEntrar = false;
		switch (m_Modo)
		{
			case TModo.M_NORMAL:
				if (Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta() == null)
				{
					bPuedoEntrar = true;
				}
				break;
			default:
				bPuedoEntrar = true;
				break;
		}
		return bPuedoEntrar;
	}
	
	public bool PuedoEntrarEnModoSeleccionItem()
	{
		bool bPuedoEntrar = false;
		switch (m_Modo)
		{
			case TModo.M_NORMAL:
				if (Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta() == null)
				{
					bPuedoEntrar = true;
				}
				break;
			default:
				bPuedoEntrar = true;
				break;
		}
		return bPuedoEntrar;
	}

	/// <summary>
	/// Target mode needs normal mode, a bicho outside any habitaculo, and a weapon set.
	/// </summary>
	public bool PuedoEntrarEnModoTarget()
    {
		bool bPuedoEntrar = false;
		if (m_Modo == TModo.M_NORMAL && Pri_GetBichoSeleccionado().GetBichoHabitaculoEnElQueEsta() == null && m_IdArma != IdElem.Val.ELEM_NULO)
		{
			bPuedoEntrar = true;
		}
		return bPuedoEntrar;
    }

	/// <summary>
	/// Keeps one option per bicho type and verb, the nearest one. Fences count through their fence
	/// bicho, and an empty set takes the candidate directly. The scan stops at the first existing
	/// entry with a different type or verb, which accepts the candidate. It also stops when the
	/// candidate is strictly nearer than a same-type, same-verb entry; that entry is removed and
	/// the candidate accepted. A tie keeps the existing entry.
	/// </summary>
	public void CompruebaEligeInfoInteresanteSiMasCercano(TInfoBichoInteresante pInfoInteresante)
	{
		CBicho pBicho = pInfoInteresante.pBicho;
		if (pBicho == null)
		{
			pBicho = pInfoInteresante.InfoValla.pValla;
		}
		if (m_ConjOpcionesCursor.Cuenta() != 0)
		{
			m_TInfoBichoInteresante_Set_Iter.Set(m_ConjOpcionesCursor, false);
			bool bInsertado = false;
			bool bHayValla = false;
			while (!m_TInfoBichoInteresante_Set_Iter.IsAtEnd && !bInsertado && !bHayValla)
			{
				TInfoBichoInteresante pInfoInt = (TInfoBichoInteresante)m_TInfoBichoInteresante_Set_Iter;
				if (pBicho != null)
				{
					CBicho pBichoSeleccionado = pInfoInt.pBicho;
					if (pBichoSeleccionado == null)
					{
						pBichoSeleccionado = pInfoInt.InfoValla.pValla;
					}
					if (pBichoSeleccionado != null)
					{
						if (pBichoSeleccionado.GetTipoBicho() == pBicho.GetTipoBicho())
						{
							if (pInfoInt.InfoUsable.Verbo == pInfoInteresante.InfoUsable.Verbo)
							{
								if (Misc.Dist2Bichos(pBicho, Pri_GetBichoSeleccionado()) < Misc.Dist2Bichos(pBichoSeleccionado, Pri_GetBichoSeleccionado()))
								{
									m_TInfoBichoInteresante_Set_Iter.BorraAct();
									bInsertado = true;
								}
							}
							else
							{
								bInsertado = true;
							}
						}
						else
						{
							bInsertado = true;
						}
					}
				}
				else if (pInfoInt.InfoFachada.pFachada != null)
				{
					bHayValla = true;
				}
				m_TInfoBichoInteresante_Set_Iter++;
			}
			m_TInfoBichoInteresante_Set_Iter.End();
			// A facade candidate is accepted only when no facade option exists yet, so at most one
			// facade is offered.
			if (pInfoInteresante.InfoFachada.pFachada != null && !bHayValla)
			{
				bInsertado = true;
			}
			if (bInsertado)
			{
				m_ConjOpcionesCursor.Inserta(pInfoInteresante);
			}
		}
		else
		{
			m_ConjOpcionesCursor.Inserta(pInfoInteresante);
		}
	}

	/// <summary>
	/// Opens the inventory of the ally at m_iAliadoSel through that ally's own sub-interface.
	/// m_iAliadoSel must be a valid index, and the callers reach this only after down copied it
	/// into m_iInventarioAliadoSel.
	/// </summary>
	public void MandaOrdenAbrirInventario()
    {
		TOrdenUsuario Orden = new TOrdenUsuario();
		Orden.RellenaValoresPorDefecto();
		IdAliado.Val IdAl = m_aIdAliadosOrdenados[m_iAliadoSel];
		CBicho pBichoAux = IdAliado.GetPunteroAliadoPorId(IdAl);
		if (pBichoAux != null)
        {
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO;
            Orden.u.pBicho = null;
            CSubInterfaz pSub = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBichoAux);
            pSub.MandaOrden(Orden, false);
        }
    }

	/// <summary>
	/// True when the chosen option's verb examines a bicho or opens an inventory; with no choice it
	/// returns false.
	/// </summary>
	public bool CompruebaCursorMeLlevaAInventario()
    {
		bool bRes = false;
		if (m_iOpcionCursorSel != -1)
		{
			TOrdenUsuario.Verbo.Val VerboOpcion = m_ConjOpcionesCursor.GetElem(m_iOpcionCursorSel).InfoUsable.Verbo;
			if (VerboOpcion == TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO || VerboOpcion == TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO)
			{
				bRes = true;
			}
		}
		return bRes;
    }

	/// <summary>
	/// Resets to neutral mode with the cameras visor sub-mode. Selections go to -1 except
	/// m_iItemSel, which starts at 0. Thresholds are zeroed and the target helper is nulled, so
	/// Init must recreate it afterwards.
	/// </summary>
	public void BorraVars()
    {
		m_Modo = TModo.M_NEUTRO;
		m_SubModoVisor = TSubModoVisor.SMV_CAMARASYZOOM;
		m_iNumAliados = 0;
		m_iAliadoSel = -1;
		m_iInventarioAliadoSel = -1;
		for (int i = 0; i < 20; i++)
		{
			m_aIdAliadosOrdenados[i] = IdAliado.Val.ID_NULO;
			m_aIdCarasInventarioOrdenadas[i] = IdAliado.Val.ID_NULO;
		}
		m_bVisorSiguiendoABicho = false;
		m_bYaHeMovidoJoystick = false;
		m_pICModoTarget = null;
		m_IdArma = IdElem.Val.ELEM_NULO;
		m_iNumCursores = 0;
		m_iOpcionCursorSel = -1;
		m_SubModoNormal = TSubModoNormal.SMN_NORMAL;
		m_iNumItems = 0;
		m_iItemSel = 0;
		m_AnguloDeltaGiro.SetZero();
		m_AnguloDeltaIncl.SetZero();
		m_iAliadoSelAnterior = -1;
		m_fMinRadioMoverse = 0.0f;
		m_fMinRadioCorrer = 0.0f;
		m_bUnSoloBichoInteresante = false;
		m_iNumCarasInventario = 0;
		m_SubModoInventario = TSubModoInventario.SMI_NORMAL;
		m_iInventarioAliadoIntercambio = -1;
		m_iInventarioAliadoIntercambioActual = -1;
	}
	
	public void LiberaVars()
	{
		m_pICModoTarget = null;
	}

	/// <summary>
	/// The filter is picked by physical state. States not listed use the leaning filter when
	/// leaning or posted flags are set, and the normal filter otherwise.
	/// </summary>
	private static CMundo.pnfChequeaDelegate GetFuncionSeleccionBichoInteresante(CBicho pBichoSel)
	{
		CMundo.pnfChequeaDelegate pResult = null;
		switch (pBichoSel.GetEstadoFisico())
		{
			default:
				if (pBichoSel.GetInfoAliado().FlagsGenerales.IsAnySet(TInfoAliado.FL_ASOMANDO | TInfoAliado.FL_ESTOY_APOSTADO))
				{
					pResult = BichoInteresanteAsomado;
				}
				else
				{
					pResult = BichoInteresanteEnEstadoNormal;
				}
				break;
			case CBicho.TEstadoFisico.FST_ESCALANDO:
				pResult = BichoInteresanteEscalando;
				break;
			case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
				pResult = BichoInteresanteEnganchadoACable;
				break;
			case CBicho.TEstadoFisico.FST_NADANDO:
				pResult = BichoInteresanteNadando;
				break;
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				pResult = BichoInteresanteBuceando;
				break;
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				pResult = BichoInteresanteLlevandoAlgo;
				break;
		}
		return pResult;
	}

	/// <summary>
	/// Orders targets by relative angle, larger first when used as a greater-than comparator.
	/// </summary>
	public static bool FnOrdenacionMayorQue(TTarget Target1, TTarget Target2)
	{
		return Target1.AngRel.EsMayorQue(Target2.AngRel);
	}

	/// <summary>
	/// Within the distance limit, cursor sensitivity is checked first. A window the bicho can look
	/// through also counts, as does a bomb it can defuse while a particular FlagsLleva flag is set.
	/// </summary>
	private static bool BichoInteresanteEnEstadoNormal(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2)
		{
			bInteresa = BichoInteresanteSegunCursorSensible(pBichoSel, pBichoInteresante);
			if (!bInteresa)
			{
				if (!bInteresa && pBichoInteresante.GetTipoBicho() == TipoBicho.TPB_VENTANA && Misc.CompruebaPuedeMirarPorVentana(pBichoInteresante, pBichoSel))
				{
					bInteresa = true;
				}
				if (!bInteresa && pBichoSel.GetInfoAliado() != null && pBichoSel.GetInfoAliado().FlagsLleva.IsSetFlagNum(26u) && Misc.CompruebaPuedeDesactivarBomba(pBichoInteresante, pBichoSel))
				{
					bInteresa = true;
				}
			}
		}
		return bInteresa;
	}

	/// <summary>
	/// Poles skip the distance test but count only when they are an end of the bicho's current
	/// cable. Windows count when viewable from the hanging cable or when they are either of its end
	/// windows. Other types never count.
	/// </summary>
	private static bool BichoInteresanteEnganchadoACable(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && (GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2 || pBichoInteresante.GetTipoBicho() == TipoBicho.TPB_POSTE))
		{
			TInfoAliado pInfoSelAli = pBichoSel.GetInfoAliado();
			switch (pBichoInteresante.GetTipoBicho())
			{
				case TipoBicho.TPB_VENTANA:
					if (pInfoSelAli != null && pInfoSelAli.pCableDelQueCuelgo != null && (Misc.CompruebaPuedeMirarDesdeCable(pBichoInteresante, pInfoSelAli.pCableDelQueCuelgo, pBichoSel) || pBichoInteresante == pInfoSelAli.pCableDelQueCuelgo.GetVentanaFinal() || pBichoInteresante == pInfoSelAli.pCableDelQueCuelgo.GetVentanaInicial()))
					{
						bInteresa = true;
					}
					break;
				case TipoBicho.TPB_POSTE:
				{
					CCable pCableActual = pBichoSel.GetMotor().GetCable();
					if (pCableActual != null && (pCableActual.GetPosteFinal() == pBichoInteresante || pCableActual.GetPosteInicial() == pBichoInteresante))
					{
						bInteresa = true;
					}
					break;
				}
			}
		}
		return bInteresa;
	}

	/// <summary>
	/// Two specific aliado ids get their own sensitivity checks; every other aliado uses the
	/// general one.
	/// </summary>
	private static bool BichoInteresanteSegunCursorSensible(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bIntersa = false;
		switch (IdAliado.GetIdAliadoPorBicho(pBichoSel))
		{
			default:
				bIntersa = Misc.CursorSensibleAliadoEsSensibleABicho(pBichoInteresante, pBichoSel);
				break;
			case IdAliado.Val.ID_WHISKY:
				bIntersa = Misc.CursorFlechaWhiskyEsSensibleABicho(pBichoInteresante, pBichoSel);
				break;
			case IdAliado.Val.ID_CHUSMA:
				bIntersa = Misc.CursorSensibleChusmaEsSensibleABicho(pBichoInteresante, pBichoSel);
				break;
		}
		return bIntersa;
	}

	/// <summary>
	/// Nadando, Buceando, LlevandoAlgo and Asomado share one shape: distance limit, then a
	/// state-specific sensitivity check from Misc.
	/// </summary>
	private static bool BichoInteresanteNadando(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2)
		{
			bInteresa = Misc.CursorSensibleNadandoEsSensibleABicho(pBichoInteresante, pBichoSel);
		}
		return bInteresa;
	}

	private static bool BichoInteresanteBuceando(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2)
		{
			bInteresa = Misc.CursorSensibleBuceandoEsSensibleABicho(pBichoInteresante, pBichoSel);
		}
		return bInteresa;
	}

	private static bool BichoInteresanteLlevandoAlgo(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2)
		{
			bInteresa = Misc.CursorSensibleLlevandoAlgoEsSensibleABicho(pBichoInteresante, pBichoSel);
		}
		return bInteresa;
	}

	private static bool BichoInteresanteAsomado(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2)
		{
			bInteresa = Misc.CursorSensibleAsomadoEsSensibleABicho(pBichoInteresante, pBichoSel);
		}
		return bInteresa;
	}

	/// <summary>
	/// Only the ladder the bicho's motor is currently on counts, and only within the distance
	/// limit.
	/// </summary>
	private static bool BichoInteresanteEscalando(CBicho pBichoSel, CBicho pBichoInteresante)
	{
		bool bInteresa = false;
		if (pBichoSel != null && pBichoInteresante != null && GlobalMembers.Dist2Vector(pBichoSel.GetPos(), pBichoInteresante.GetPos()) < MAX_DISTANCIA_DETECTAR_BICHO_INTERESANTE_2 && pBichoInteresante == pBichoSel.GetMotor().GetEscala())
		{
			bInteresa = true;
		}
		return bInteresa;
	}
}
