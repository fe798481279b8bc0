/*
 * Drives the game's top-level command interface: it owns the terminal that draws the on-screen
 * controls, one sub-interface per character entry of the mission description plus a
 * multiple-selection and a chusma sub-interface, the user batches linked to them, and a list of
 * additional HUD elements driven by mission events. Input arrives through EvJVKey_Input,
 * EvVisor_MouseMove, EvVisor_ClickEnMundo and the NotificaElementoPulsado callbacks. That input
 * goes either to the active sub-interface or to this class's own cursor modes (neutral, notebook,
 * camera, eye, question), held in m_Estado. Run is the per-frame step: it polls keys, applies
 * accumulated scroll and rotation, runs the active sub-interface and rebuilds the control-state
 * tables handed to the terminal. Init, or a load through Serialise, must complete before Run, and
 * End releases what they built; many methods walk the lists with shared iterator fields, each
 * bracketing its walk between Set and End.
 */
using System;
using UnityEngine;

public class CSupraInterfaz
{
    /// <summary>
    /// Value 5000 equals the distance passed as a literal to Misc.EstaCercaDe in
    /// CompruebaCarasParaIntercambio, which decides which other characters join an exchange.
    /// </summary>
    private const float MAX_DISTANCIA_INTERCAMBIO2 = 5000f;

    /// <summary>
    /// Upper bound on a multiple selection: box selection, CONTROL clicks and number keys stop or
    /// refuse adding characters to m_pSubInterfazMultiple once it holds this many.
    /// </summary>
    private const int MAX_NUM_SELECCIONADOS = 10;

    /// <summary>
    /// Radius and height 30 match the two literal 30 arguments that PonerIndicadorDireccion passes
    /// to CChumi_AnimSimple.Init for the direction arrow.
    /// </summary>
    private const int RADIO_FLECHA = 30;

    private const int ALTURA_FLECHA = 30;

    /// <summary>
    /// Offset 30 matches the literal distance by which CalcularDescPosFlechaDirFromPos moves the
    /// arrow back from a point along its angle.
    /// </summary>
    private const float DESPLAZAMIENTO_FLECHA = 30f;

    /// <summary>
    /// 45 matches the literal step by which CalcularDescPosFlechaDirFromPos grows its turn each
    /// time the shifted arrow position falls outside every sector.
    /// </summary>
    private const float INCREMENTO_ANGULO = 45f;

    /// <summary>
    /// 0.1 here and the 10 below match the literal step and ceiling of the scale factor in
    /// BuscarGiroEInclinacion2D.
    /// </summary>
    private const float INCREMENTO = 0.1f;

    private const float MAX_INCREMENTO = 10f;

    /// <summary>
    /// 64 matches the length above which GetToolTipCamino shortens the path tooltip.
    /// </summary>
    private const int MAX_TAM_TOOLTIP = 64;

    /// <summary>
    /// Same text as the literal seed that Init passes to m_pRandom.Init.
    /// </summary>
    private const string SEMILLA_RANDOM_CONTADOR_SECUENCIAS = "POR_EJEMPLO";

    /// <summary>
    /// 400 matches the first argument of the GetRandSigned calls that set the face animation
    /// countdown in Run_SecuenciaCaraSeleccionada.
    /// </summary>
    private const int TIEMPO_MAXIMO_GESTO_ADORNO = 400;

    private const int TIEMPO_MINIMO_GESTO_ADORNO = 200;

    /// <summary>
    /// 50 matches the countdown that QuieroFlasheoDeEnemigosPorCambioDeEscenario loads;
    /// Run_FlasheoPorCambioEscenario takes one off per Run, so the enemy flash lasts about 50 Run
    /// calls after a scenario change.
    /// </summary>
    private const int TIEMPO_FLASHEO_ENEMIGOS_POR_CAMBIO_ESCENARIO = 50;

    /// <summary>
    /// 2 is the first index used into g_pMundo.GetListaChusmas: BorraVars starts m_iChusmaActivo
    /// there, and the next and previous chusma loops wrap between 2 and Cuenta()+1.
    /// </summary>
    private const int BASE_LISTA_CHUSMAS = 2;

    private const int SUBINTERFAZ_MULTIPLE = 1;

    private const int SUBINTERFAZ_CHUSMA = 2;

    private const int SUBINTERFAZ_MOCHILA = 3;

    /// <summary>
    /// Cursor mode of the supra interface. In NEUTRO and LIBRETA_ACTIVA, clicks, cursor graphics
    /// and sensitivity questions go to the active sub-interface; in CAMARA_ACTIVA, OJO_ACTIVO and
    /// INTERROGACION_ACTIVA this class answers them itself. Each transition stores the old value in
    /// m_EstadoAnterior so the control table can unlight the old button.
    /// </summary>
    private enum TEstado
    {
        NEUTRO = 0,
        CAMARA_ACTIVA = 1,
        LIBRETA_ACTIVA = 2,
        OJO_ACTIVO = 3,
        INTERROGACION_ACTIVA = 4
    }

    /// <summary>
    /// Kind of the active sub-interface. ActivaSubInterfaz and the load path in MiSav derive it
    /// from which object m_pSubInterfazActivo is. DesactivaSubInterfaz sets SIN_SELECCION together
    /// with nulling m_pSubInterfazActivo, so any other value means a sub-interface was set by
    /// activation or by a load.
    /// </summary>
    private enum TEstadoSeleccion
    {
        SIN_SELECCION = 0,
        ALIADO_SEL = 1,
        CHUSMA_SEL = 2,
        MULTI_SEL = 3
    }

    /// <summary>
    /// Only one mode exists and it is also the default value 0, so every M_PC test in this class
    /// succeeds.
    /// </summary>
    private enum TModo
    {
        M_PC = 0
    }

    /// <summary>
    /// Second iterator over the selected list. PlaySonidoESA leaves it at the list head so that
    /// each attempt can rewind m_CBicho_Iter with CopyFrom instead of setting it again.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> pComienzoLista = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// Maps an additional HUD element to the logical cursor it arms when clicked; the single entry
    /// pairs the parachute radio element with its cursor. ComprobarClickElementosAdicionales,
    /// GetIdCursorDeIdElem and RecibeEventoIntendencia search it linearly.
    /// </summary>
    private static TInfoCursorElemAdicional[] m_aCursorElemAdicional = new TInfoCursorElemAdicional[1]
    {
        new TInfoCursorElemAdicional
        {
            IdElem = IdElem.Val.ELEM_RADIO_PARACAIDAS,
            Cursor = CLS.Val.CUR_PUNTO_PARACAIDAS_S
        }
    };

    /// <summary>
    /// Entry count of the table above, fixed once when the static fields are initialised.
    /// </summary>
    private static int m_iNumCursoresElemAdicional = m_aCursorElemAdicional.Length;

    /// <summary>
    /// True only between a successful Init or load and End. End frees state only when it is set, so
    /// calling End twice, or before Init, does nothing.
    /// </summary>
    private bool m_bOk;

    /// <summary>
    /// Visibility wishes for the terminal groups. Each MuestraOculta call for groups 1, 3, 5, 6 and
    /// 7 ANDs the group's own flag with m_bGrupoPrincipalMostrado, so hiding the main group hides
    /// them all while their own flags survive for when it comes back.
    /// </summary>
    private bool m_bGrupoPrincipalMostrado;

    private bool m_bGrupoCarasMostrado;

    private bool m_bGrupoMochilaMostrado;

    private bool m_bGrupoActivadoresMostrado;

    private bool m_bGrupoGlobalMostrado;

    private bool m_bGrupoElemsAdicionalesMostrado;

    private bool m_bGrupoBarraMostrado;

    /// <summary>
    /// Voice manager. Init creates it after everything else, even when Init failed, MiSav creates
    /// it again on load, and Run calls it unconditionally.
    /// </summary>
    private CGestorSonidosESA m_pGestorSonidosESA;

    /// <summary>
    /// While above zero, PlaySonidoESA skips its direct path for sound types 5 to 7 and lets the
    /// voice manager decide. A group voice line sets it to the group size minus one (zero for the
    /// selection sound), and requests for tortured or tied characters take one off.
    /// </summary>
    private int m_PeticionesAIgnorar;

    /// <summary>
    /// Grows by one on each attempt to pick a group speaker and is reset only by BorraVars; the
    /// speaker is its value modulo the group size, which rotates who speaks.
    /// </summary>
    private int m_iIndiceSeleccionAliadoHaHablar;

    private TModo m_Modo;

    private TEstado m_Estado;

    /// <summary>
    /// Mode before the last change. ActualizaVisualizacionElementosSupra compares it with m_Estado
    /// to unlight the old mode button and light the new one, then copies m_Estado into it on every
    /// Run.
    /// </summary>
    private TEstado m_EstadoAnterior;

    private TEstadoSeleccion m_EstadoSeleccion;

    /// <summary>
    /// Owns every on-screen control. Owner id 0 identifies this class's controls; each
    /// sub-interface registers its controls under its own owner id.
    /// </summary>
    private CTerminal m_pTerminal;

    /// <summary>
    /// Graphic returned by GetCursorGrafico in each situation. Init fixes most of them; the camera
    /// and eye ones are rewritten on every mouse move and cursor query to show their lit variants
    /// over a character.
    /// </summary>
    private CursorGrafico.Val m_nCursorGraficoSupra;

    private CursorGrafico.Val m_nCursorGraficoSeleccionAli;

    private CursorGrafico.Val m_nCursorGraficoSeleccionChu;

    private CursorGrafico.Val m_nCursorGraficoCamara;

    private CursorGrafico.Val m_nCursorGraficoEnganche;

    private CursorGrafico.Val m_nCursorGraficoOjo;

    /// <summary>
    /// When true, CompruebaCursorEsSensibleABicho and CompruebaCursorEsSensibleAArea answer false
    /// for everything. CompruebaModifKey clears it unless m_bRequeridoCursorDebug is set.
    /// </summary>
    private bool m_bCursorDebugActivo;

    /// <summary>
    /// Set by CompruebaModifKey while the camera key or either camera-turn key is held without the
    /// sensitive-cursor key. Left clicks then stay out of the sub-interface, and GetCursorGrafico
    /// shows the hook graphic before anything else.
    /// </summary>
    private bool m_bCursorEngancheActivo;

    /// <summary>
    /// Request from QuitaPonCursorDebug; all it does is stop CompruebaModifKey from clearing
    /// m_bCursorDebugActivo.
    /// </summary>
    private bool m_bRequeridoCursorDebug;

    /// <summary>
    /// The multiple and chusma sub-interfaces live outside m_ListaSubInterfaces, so token, id and
    /// bicho searches over that list never return them.
    /// </summary>
    private CSubInterfazMultiple m_pSubInterfazMultiple;

    private CSubInterfazChusma m_pSubInterfazChusma;

    /// <summary>
    /// Currently selected sub-interface: a list entry, the multiple one, the chusma one, or null
    /// when nothing is selected. Only ActivaSubInterfaz, DesactivaSubInterfaz, BorraVars and the
    /// load path assign it.
    /// </summary>
    private CSubInterfaz m_pSubInterfazActivo;

    /// <summary>
    /// Character of the last deactivated sub-interface, or of the first activated one whose
    /// position lies in the viewer's scenario. CompruebaCambiaSubInterfazActivo reads it to choose
    /// the scenario in which the camera centres.
    /// </summary>
    private CBicho m_pBichoSubInterfazAnterior;

    /// <summary>
    /// Character the camera was centred on through a selection change; CompruebaBloqueoVisor fills
    /// it once when the active sub-interface reports a locked viewer.
    /// </summary>
    private CBicho m_pBichoSobreElQueEstaLaCamara;

    /// <summary>
    /// Omni cursor installed by the question button; NotificaElementoPulsadoLeft and the number and
    /// id selections remove it from the window manager.
    /// </summary>
    private COmniCursorInterrogacion m_pCursorInterrogacion;

    private CCursorLogicoSimple m_pCursorEspecial;

    /// <summary>
    /// Modifier states, which hold mapped keys: SHIFT is JVK_CURSOR_SENSIBLE, CONTROL is
    /// JVK_CURSOR_ARMAS, ALT is JVK_CURSOR_CAMARA and ENTER is either JVK_CURSOR_VISTA key.
    /// CompruebaEstadoTeclas refreshes them each Run and CompruebaModifKey refreshes them on each
    /// mouse event.
    /// </summary>
    private bool m_bSHIFTPulsado;

    private bool m_bCONTROLPulsado;

    private bool m_bENTERPulsado;

    private bool m_bALTPulsado;

    private bool m_bFlashearObjetosPulsado;

    private bool m_bFlashearEnemigosPulsado;

    /// <summary>
    /// Interior-turn key state; while it or the camera key is held, Run keeps m_pVVMInicioScroll.
    /// </summary>
    private bool m_bJVKeyGiroInteriorPulsada;

    /// <summary>
    /// Sub-interfaces built from MOCHILA entries or restored on load, kept sorted by CreaCaras; the
    /// face controls and the number-key lookups follow this list. LiberaVars empties it.
    /// </summary>
    private CLinkedListPtr<CSubInterfaz> m_ListaSubInterfaces = new CLinkedListPtr<CSubInterfaz>();

    private CLinkedListPtrIterator<CSubInterfaz> m_ListaSubInterfaces_Iter = new CLinkedListPtrIterator<CSubInterfaz>();

    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// Viewer window that scroll and interior turning act on. Run grabs the window under the mouse
    /// when the camera or interior-turn key goes down and clears it when both are up, so a drag
    /// keeps moving the window where it began.
    /// </summary>
    private CVentanaVisorMundo m_pVVMInicioScroll;

    /// <summary>
    /// Set when the camera button switched camera mode on; CompruebaModifKey drops CAMARA_ACTIVA
    /// back to NEUTRO on every mouse event unless it is set.
    /// </summary>
    private bool m_bCamaraPulsada;

    /// <summary>
    /// Set when the eye button switched eye mode on; without it, CompruebaEstadoTeclas leaves eye
    /// mode as soon as the view key is released.
    /// </summary>
    private bool m_bOjoPulsado;

    /// <summary>
    /// Deferred request from a right click on the eye button: the next Run calls
    /// SetPermiteVistaAlemanes(false) and clears it.
    /// </summary>
    private bool m_bQuieroQuitarVistas;

    /// <summary>
    /// Countdown before the selected face may change animation on its own.
    /// Run_SecuenciaCaraSeleccionada takes one off on each Run while a single ally is active and
    /// tests it for exactly zero; sending a sequence reloads it.
    /// </summary>
    private int m_iContadorCambioSecuencia;

    /// <summary>
    /// Random source for the face countdown, seeded in Init and saved with the game.
    /// </summary>
    private CRandom m_pRandom;

    /// <summary>
    /// Whether the mouse is over a viewer. Mouse events set it, NotificaCursorFueraDeVisor clears
    /// it, and the modifier setters of the sub-interface receive it.
    /// </summary>
    private bool m_bCursorEnVisor;

    /// <summary>
    /// True while the viewer follows a keyboard-controlled character. While it is set, the camera
    /// button, camera mode's use key and the deactivate key leave camera mode alone.
    /// </summary>
    private bool m_bIniciadoControlPorTeclas;

    /// <summary>
    /// Mouse position at the last move event; scroll and interior-turn deltas are measured from it.
    /// </summary>
    private TVectorI2 m_vi2PosRaton;

    /// <summary>
    /// Turn gathered from middle-button drags since the last Run; RunGiroInteriores applies it and
    /// zeroes it.
    /// </summary>
    private TAngulo m_AngRotacionInterior;

    /// <summary>
    /// Drag gathered while the camera key is held since the last Run; RunScroll applies it and
    /// zeroes it.
    /// </summary>
    private TVectorI2 m_vi2DeltaScroll;

    /// <summary>
    /// Private copy of the last cursor description pushed through ActualizaDescPosicionCursor. It
    /// is null until the first push, and the modifier setters and teleport do nothing while it is
    /// null.
    /// </summary>
    private TDescPosicionCursor m_pDescPosCursor;

    /// <summary>
    /// Additional HUD elements from the mission's SUPRAINTERFAZ/ELEMENTOS entries. Each carries
    /// start, end and launch events, an optional unlock condition, a timer and a reference
    /// position; the list is saved and rebuilt on load.
    /// </summary>
    private CLinkedListPtr<TElemAdicionalSupra> m_ListaElemsAdicionales = new CLinkedListPtr<TElemAdicionalSupra>();

    private CLinkedListPtrIterator<TElemAdicionalSupra> m_ListaElemsAdicionales_Iter = new CLinkedListPtrIterator<TElemAdicionalSupra>();

    /// <summary>
    /// Separate iterator for ComprobarClickElementosAdicionales, so its position does not depend on
    /// m_ListaElemsAdicionales_Iter, which every other walk of this list uses.
    /// </summary>
    private CLinkedListPtrIterator<TElemAdicionalSupra> m_ListaElemsAdicionales_IterTopLevel = new CLinkedListPtrIterator<TElemAdicionalSupra>();

    /// <summary>
    /// Character carrying FL_FLASHEABLE_TARGET because the cursor is on it; ActualizaTargetCursor
    /// keeps at most one character flagged this way.
    /// </summary>
    private CBicho m_pBichoTargetCursor;

    /// <summary>
    /// Logical cursor armed by clicking an additional element. While m_bHayCursorElementoAdicional
    /// is set, world clicks and the cursor graphic go through it, and m_IdElemAdicionalActivo names
    /// the element that armed it.
    /// </summary>
    private CCursorLogicoSimple m_pCursorElementoAdicional;

    private bool m_bHayCursorElementoAdicional;

    private IdElem.Val m_IdElemAdicionalActivo;

    /// <summary>
    /// Runs left before the enemy flash started by a scenario change is switched off.
    /// </summary>
    private int m_iTiempoFlasheoEnemigosPorCambioEscenario;

    /// <summary>
    /// Face animation last sent to the selected-face control. Run_SecuenciaCaraSeleccionada
    /// compares the current request against it and updates it only after sending.
    /// </summary>
    private TValoresAnimacionCara m_tCaraSolicitadaAnterior = new TValoresAnimacionCara();

    private TValoresAnimacionCara m_tCaraSolicitada = new TValoresAnimacionCara();

    /// <summary>
    /// Set when the deactivate-cursor key selected someone. The right unclick that follows is then
    /// not passed to the sub-interface, and the next deactivate-key event clears the flag instead
    /// of acting.
    /// </summary>
    private bool m_bSeHaSeleccionadoAlguienEnEsteClick;

    /// <summary>
    /// User batches, one per MOCHILA sub-interface and linked to it with LigaBatch; the global play
    /// button starts or stops all of them.
    /// </summary>
    private CLinkedListPtr<CBatchUsuario> m_ListaBatchs = new CLinkedListPtr<CBatchUsuario>();

    private CLinkedListPtrIterator<CBatchUsuario> m_ListaBatchs_Iter = new CLinkedListPtrIterator<CBatchUsuario>();

    /// <summary>
    /// Single request object, refilled and sent each time the selected face changes animation.
    /// </summary>
    private TPeticionSecuenciaCaraSeleccionada m_Run_SecuenciaCaraSeleccionada_TPeticionSecuenciaCaraSeleccionada = new TPeticionSecuenciaCaraSeleccionada();

    /// <summary>
    /// Direction arrow placed by the path button. At most one exists, because every placement calls
    /// QuitarFlechaDir first.
    /// </summary>
    private CChumi_AnimSimple m_pFlechaDir;

    /// <summary>
    /// Index into g_pMundo.GetListaChusmas for the next and previous chusma keys, kept between 2
    /// and the list count plus one.
    /// </summary>
    private int m_iChusmaActivo;

    /// <summary>
    /// Ally groups behind the create-group and select-group keys; its history is also cleared on
    /// each real selection change.
    /// </summary>
    private CGestorGruposAliados m_pGestorGruposAliados;

    /// <summary>
    /// Control-state tables with 166 slots, refilled from slot 0 on every Run by
    /// CreaTablaVisualizacionInterfaz; only the count of filled slots is passed to the terminal.
    /// </summary>
    private TEstadoControl[] m_TablaControlesSupra = Arrays.NewArray<TEstadoControl>(166);

    private TEstadoControl[] m_TablaControlesSubInterfazActivo = Arrays.NewArray<TEstadoControl>(166);

    /// <summary>
    /// Scratch cursor description reused by ActualizaTargetCursor on every Run instead of a new
    /// instance per call.
    /// </summary>
    private TDescPosicionCursor m_TDescPosicionCursor_temp = new TDescPosicionCursor();

    /// <summary>
    /// Characters for the left and right inventory panels, stored by PeticionIrAInventario and
    /// consumed by CreaCuadriculas, which nulls both.
    /// </summary>
    private CBicho m_pBichoIzq;

    private CBicho m_pBichoDer;

    /// <summary>
    /// Selected character riding an inter-scenario lift that the viewer is following.
    /// CompruebaControlPorTeclado uses it to start following only once and to stop when the ride
    /// ends.
    /// </summary>
    private CBicho m_pPasajeroAscensor;

    /// <summary>
    /// Replaces the lists created by the field initialisers with fresh empty ones. The object is
    /// not usable until Init returns 0: m_bOk stays false, and fields such as m_pGestorSonidosESA,
    /// which Run calls, are still null.
    /// </summary>
    public CSupraInterfaz()
    {
        m_ListaSubInterfaces = new CLinkedListPtr<CSubInterfaz>();
        m_ListaBatchs = new CLinkedListPtr<CBatchUsuario>();
        m_ListaElemsAdicionales = new CLinkedListPtr<TElemAdicionalSupra>();
        m_bOk = false;
    }

    /// <summary>
    /// Builds the whole interface from the mission description. Every step runs only while result is
    /// still 0, so the first failure skips the rest and LiberaVars undoes the partial state.
    /// Returns 0 on success, nonzero otherwise.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        // End releases a previous build only when m_bOk is set. BorraVars then resets every
        // reference and flag, so a second Init starts from the same state as the first.
        End();
        BorraVars();
        m_pTerminal = new CTerminal();
        // The terminal is initialised with a reference back to this object before anything else,
        // because every later step registers its controls through it.
        int result = m_pTerminal.Init(this);
        Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ, 30);
        if (result == 0)
        {
            // M_PC is the only mode, so all the M_PC tests below pass once the terminal has
            // succeeded.
            m_Modo = TModo.M_PC;
        }
        if (result == 0 && m_Modo == TModo.M_PC)
        {
            m_pCursorInterrogacion = new COmniCursorInterrogacion();
            result = ((m_pCursorInterrogacion != null) ? 0 : 1);
        }
        if (result == 0 && m_Modo == TModo.M_PC)
        {
            result = m_pCursorInterrogacion.Init();
        }
        if (result == 0 && m_Modo == TModo.M_PC)
        {
            // The special cursor must exist in the logical cursor table; a missing one fails Init.
            m_pCursorEspecial = CTablaCLS.FindCursorLogicoSimple(CLS.Val.CUR_ESPECIAL_S);
            result = ((m_pCursorEspecial != null) ? 0 : 1);
        }
        if (result == 0)
        {
            // Additional elements are loaded before the sub-interfaces and do not affect result;
            // their controls are registered under owner 0.
            CargaElementosAdicionales(pMsb);
        }
        CMsb cMsb = null;
        if (result == 0)
        {
            // A mission without SUBINTERFACES fails Init, and everything built so far is released
            // below.
            cMsb = pMsb.FindKey("SUBINTERFACES");
            result = ((cMsb != null) ? 0 : 1);
        }
        // Owner ids start at 1. Owner 0 is reserved for the supra controls themselves, so ownerId
        // doubles as the owner id of each sub-interface.
        int ownerId = 1;
        if (result == 0)
        {
            int remaining = cMsb.GetNumIndexed();
            // Post-decrement: the body runs exactly GetNumIndexed times. By the time the progress
            // is computed, remaining already holds the count of entries remaining.
            while (remaining-- > 0 && result == 0)
            {
                // Each entry becomes one sub-interface whose owner id is its 1-based position; for
                // example, the third entry gets owner 3.
                result = CreaSubInterfaz(ownerId, cMsb.GetByIndex(ownerId - 1));
                Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ, (int)(30f + (float)(ownerId * 45) / (float)remaining));
                ownerId++;
            }
        }
        if (result == 0)
        {
            // The selected-face control is registered under owner 0 before the per-character
            // faces.
            result = m_pTerminal.CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CARASELECCIONADA);
        }
        if (result == 0)
        {
            result = CreaCaras();
        }
        if (result == 0)
        {
            // The multiple sub-interface takes the owner id after the last entry, so with four
            // entries it gets owner 5; the post-increment leaves ownerId one past it.
            result = CreaSubInterfazMultiple(ownerId++, pMsb);
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ, 85);
        }
        if (result == 0)
        {
            m_pGestorGruposAliados = new CGestorGruposAliados();
            if (m_pGestorGruposAliados != null)
            {
                result = m_pGestorGruposAliados.Init();
            }
            else
            {
                result = 1;
            }
        }
        // The cursor graphics are set even on failure. Ally and chusma selection share the
        // SELECCION_ALI graphic, so GetCursorGrafico shows the same image for both.
        m_nCursorGraficoSupra = CursorGrafico.Val.FLECHA;
        m_nCursorGraficoSeleccionAli = CursorGrafico.Val.SELECCION_ALI;
        m_nCursorGraficoSeleccionChu = CursorGrafico.Val.SELECCION_ALI;
        m_nCursorGraficoCamara = CursorGrafico.Val.CAMARA;
        m_nCursorGraficoOjo = CursorGrafico.Val.OJO;
        m_nCursorGraficoEnganche = CursorGrafico.Val.ENGANCHE;
        if (result == 0)
        {
            TablaAnimsCarasInterfaz.RellenaTablaCaras3D();
        }
        if (result != 0)
        {
            // On failure the lists, terminal and other references are released and m_bOk stays
            // false, so a later End does not free them again.
            LiberaVars();
        }
        else
        {
            m_bOk = true;
            if (m_pTerminal != null)
            {
                m_pTerminal.NotificaFinCarga();
                // Starts false because ToggleGrupoPrincipal flips it. After Init the main group is
                // shown and groups 1, 3, 5, 6 and 7 are hidden, because their own flags are false.
                m_bGrupoPrincipalMostrado = ((m_Modo == TModo.M_PC) ? false : true);
                m_bGrupoCarasMostrado = false;
                m_bGrupoMochilaMostrado = false;
                m_bGrupoActivadoresMostrado = false;
                m_bGrupoElemsAdicionalesMostrado = false;
                m_bGrupoGlobalMostrado = false;
                ToggleGrupoPrincipal();
            }
        }
        // Created after the success test, so it also exists when Init failed and LiberaVars has
        // already run.
        m_pGestorSonidosESA = new CGestorSonidosESA();
        if (m_pGestorSonidosESA != null)
        {
            m_pGestorSonidosESA.Init();
        }

        Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ, 100);
        // Recreated on every Init and seeded with the same constant text each time.
        m_pRandom = new CRandom();
        m_pRandom.Init("POR_EJEMPLO");
        return result;
    }

    /// <summary>
    /// Releases what Init or a load built and clears m_bOk; a call while m_bOk is false does
    /// nothing.
    /// </summary>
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
    /// Per-frame step. Key states are read first, so that scrolling, interior turning and the
    /// active sub-interface see this frame's modifiers. The selection work runs only while
    /// something is selected, and the control tables are rebuilt last, between the HUD start and
    /// end update calls. Unlock conditions, the dramatic windows of every sub-interface and the
    /// voice manager run outside the M_PC block.
    /// </summary>
    public void Run()
    {
        if (m_Modo == TModo.M_PC)
        {
            CompruebaEstadoTeclas();
            if (!m_bALTPulsado && !m_bJVKeyGiroInteriorPulsada)
            {
                // Neither the camera key nor the interior-turn key is held, so the drag target is
                // dropped; the next press grabs the window under the mouse again.
                m_pVVMInicioScroll = null;
            }
            else if (m_pVVMInicioScroll == null)
            {
                m_pVVMInicioScroll = Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundoPrincipalConRatonEncima();
            }
            // Both consume the deltas gathered by mouse events since the last Run and then zero
            // them, so a frame without mouse moves changes nothing.
            RunGiroInteriores();
            RunScroll();
            // Edge scrolling is off while the camera key is held, which leaves drag scrolling as
            // the only scroll.
            Globals.g_pJuego.GetGestorVentanasVisor().ActivaDesactivaScrollEnMargenes(!m_bALTPulsado);
            if (m_bQuieroQuitarVistas)
            {
                Globals.g_pPreferencias.SetPermiteVistaAlemanes(b: false);
                m_bQuieroQuitarVistas = false;
            }
            // Any value other than SIN_SELECCION is set only together with m_pSubInterfazActivo,
            // so the helpers below, such as CompruebaControlPorTeclado, use it without a null
            // test.
            if (m_EstadoSeleccion != TEstadoSeleccion.SIN_SELECCION)
            {
                CompruebaControlPorTeclado();
                CompruebaBloqueoVisor();
                if (m_EstadoSeleccion == TEstadoSeleccion.MULTI_SEL)
                {
                    // May collapse the group to one character or deselect entirely, which is why
                    // the face sequence and the sub-interface Run below read m_pSubInterfazActivo
                    // again.
                    Run_MultiSel();
                }
                Run_SecuenciaCaraSeleccionada();
                if (m_pSubInterfazActivo != null)
                {
                    m_pSubInterfazActivo.Run();
                }
            }
            // Runs even without a selection, so the character under the cursor is flagged as
            // target when nothing is selected.
            ActualizaTargetCursor();
            // Counts down the scenario-change enemy flash, or clears its flag once the count is
            // spent.
            Run_FlasheoPorCambioEscenario();
            Run_Batchs();
            if (HUD_GameToUnity.HasInstance())
            {
                HUD_GameToUnity.Instance().OnStartUpdateItemsAndControls();
            }
            CreaTablaVisualizacionInterfaz();
            HUD_GameToUnity.Instance().OnEndUpdateItemsAndControls();
        }
        CompruebaCondicionDesbloqueoElementoAdicionalActiva();
        Run_VentanaDramaticaEnTodosLosSubInterfaces();
        m_pGestorSonidosESA.Run();
    }

    public void SetDrawTerminal(bool bDrawTerminal)
    {
        if (m_pTerminal != null)
        {
            m_pTerminal.SetDrawTerminal(bDrawTerminal);
        }
    }

    public void SetNoDrawTerminalSobreTodo(bool bNoDrawTerminalSobreTodo)
    {
        if (m_pTerminal != null)
        {
            m_pTerminal.SetNoDrawTerminalSobreTodo(bNoDrawTerminalSobreTodo);
        }
    }

    /// <summary>
    /// Key event dispatcher. Each mapped key is tested on its own, so a single event is checked
    /// against every action below, and the terminal sees the event last.
    /// </summary>
    public void EvJVKey_Input(TEvInput pEv)
    {
        if (m_Modo == TModo.M_PC)
        {
            // The sub-interface receives the current modifier states before any key action below
            // can talk to it.
            if (m_pDescPosCursor != null && m_pSubInterfazActivo != null)
            {
                m_pSubInterfazActivo.SetCONTROLPulsado(m_bCONTROLPulsado, m_bCursorEnVisor, m_pDescPosCursor);
                m_pSubInterfazActivo.SetSHIFTPulsado(m_bSHIFTPulsado, m_bCursorEnVisor, m_pDescPosCursor);
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_TOGGLE_INTERFAZ))
            {
                ToggleGrupoPrincipal();
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CURSOR_CAMARA_LEFT))
            {
                // The camera-turn keys act on the window under the mouse and also overwrite the
                // scroll target; Run drops that target on the next frame unless the camera or
                // interior-turn key is held. A 2D viewer steps through its fixed cameras, while a
                // 3D one first flushes pending smooth rotation.
                m_pVVMInicioScroll = Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundoPrincipalConRatonEncima();
                if (m_pVVMInicioScroll != null)
                {
                    if (m_pVVMInicioScroll.Is2D())
                    {
                        m_pVVMInicioScroll.SetPrevCamara();
                    }
                    else
                    {
                        World.Instance().FlushSmoothRotation();
                        m_pVVMInicioScroll.CambiaACamaraIzquierda();
                    }
                }
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CURSOR_CAMARA_RIGHT))
            {
                m_pVVMInicioScroll = Globals.g_pJuego.GetGestorVentanasVisor().GetVentanaVisorMundoPrincipalConRatonEncima();
                if (m_pVVMInicioScroll != null)
                {
                    if (m_pVVMInicioScroll.Is2D())
                    {
                        m_pVVMInicioScroll.SetNextCamara();
                    }
                    else
                    {
                        World.Instance().FlushSmoothRotation();
                        m_pVVMInicioScroll.CambiaACamaraDerecha();
                    }
                }
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_SIGUIENTE_CHUSMA))
            {
                SeleccionaSiguienteChusma();
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_ANTERIOR_CHUSMA))
            {
                SeleccionaAnteriorChusma();
            }
            GestionGruposAliados(pEv);
            // The deactivate key first takes any special mode back to NEUTRO. Only in NEUTRO does
            // it select what is under the cursor, trying ally, then chusma, then an ally inside a
            // vehicle.
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_DESACTIVAR_CURSOR_ACTIVO))
            {
                if (!m_bSeHaSeleccionadoAlguienEnEsteClick)
                {
                    switch (m_Estado)
                    {
                        case TEstado.CAMARA_ACTIVA:
                            // While the viewer follows a keyboard-controlled character, camera
                            // mode is not left.
                            if (!m_bIniciadoControlPorTeclas)
                            {
                                m_EstadoAnterior = m_Estado;
                                m_Estado = TEstado.NEUTRO;
                                m_bCamaraPulsada = false;
                            }
                            break;
                        case TEstado.LIBRETA_ACTIVA:
                        case TEstado.INTERROGACION_ACTIVA:
                            m_EstadoAnterior = m_Estado;
                            m_Estado = TEstado.NEUTRO;
                            break;
                        case TEstado.OJO_ACTIVO:
                            m_EstadoAnterior = m_Estado;
                            m_Estado = TEstado.NEUTRO;
                            m_bOjoPulsado = false;
                            break;
                        default:
                            {
                                TDescPosicionCursor tDescPosicionCursor = new TDescPosicionCursor();
                                // No valid cursor position means no selection.
                                if (ObtenerDescPosCursor(tDescPosicionCursor) != 0)
                                {
                                    break;
                                }
                                CBicho cBicho = tDescPosicionCursor.pBichoBajoCursor;
                                // A dummy under the cursor resolves to its character through
                                // GetBicho, so clicking it selects that character.
                                if (cBicho == null && tDescPosicionCursor.pDummyBajoCursor != null)
                                {
                                    cBicho = tDescPosicionCursor.pDummyBajoCursor.GetBicho();
                                }
                                if (CompruebaCursorSeleccionAliado(cBicho))
                                {
                                    // The flag remembers the selection so that the matching right
                                    // unclick is not also passed to the sub-interface.
                                    m_bSeHaSeleccionadoAlguienEnEsteClick = GestionaClickEnMundoConCursorSeleccionAliado(cBicho);
                                    break;
                                }
                                if (CompruebaCursorSeleccionChusma(cBicho))
                                {
                                    m_bSeHaSeleccionadoAlguienEnEsteClick = GestionaClickEnMundoConCursorSeleccionChusma(cBicho);
                                    break;
                                }
                                if (CompruebaCursorSeleccionAliadoEnVehiculo(cBicho))
                                {
                                    m_bSeHaSeleccionadoAlguienEnEsteClick = GestionaClickEnMundoConCursorSeleccionAliadoEnVehiculo(cBicho);
                                }
                                break;
                            }
                    }
                }
                else
                {
                    // Consumes the flag set by the previous press without acting.
                    m_bSeHaSeleccionadoAlguienEnEsteClick = false;
                }
            }
            if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_USAR_CURSOR_ACTIVO))
            {
                switch (m_Estado)
                {
                    case TEstado.CAMARA_ACTIVA:
                        {
                            TDescPosicionCursor posCursor = new TDescPosicionCursor();
                            // Camera mode ignores the key over the dramatic window and during
                            // keyboard control. Otherwise a sensitive character under the cursor
                            // is followed, and the viewer goes to the map point when there is
                            // none.
                            if (ObtenerDescPosCursor(posCursor) == 0 && posCursor.IdVVM != Globals.g_pJuego.GetGestorVentanasVisor().GetIdVentanaDramatica() && !m_bIniciadoControlPorTeclas)
                            {
                                if (posCursor.pBichoBajoCursor != null && CompruebaCursorSupraEsSensibleABicho(posCursor.pBichoBajoCursor))
                                {
                                    Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(posCursor.pBichoBajoCursor, bPintarDibujitoCamara: true);
                                }
                                else
                                {
                                    Globals.g_pJuego.GetGestorVentanasVisor().VisorVeAPunto(posCursor.PosMapa);
                                }
                            }
                            break;
                        }
                    case TEstado.OJO_ACTIVO:
                        {
                            TDescPosicionCursor posCursor = new TDescPosicionCursor();
                            if (ObtenerDescPosCursor(posCursor) == 0)
                            {
                                // Vehicles resolve to their driver, or to null when they have no
                                // driver, in which case ActivaTestigo is called at the world point
                                // instead.
                                CBicho bichoInteresante = ObtenerBichoInteresanteBajoCursor(posCursor);
                                if (bichoInteresante != null && CompruebaCursorSupraEsSensibleABicho(bichoInteresante))
                                {
                                    Globals.g_pMundo.ActivaChivato(bichoInteresante);
                                    Globals.g_pMundo.DesactivaTestigo();
                                }
                                else
                                {
                                    Globals.g_pMundo.ActivaTestigo(posCursor.PosMundo, posCursor.pSector);
                                }
                            }
                            break;
                        }
                }
            }
            // The terminal receives every event in M_PC mode after this class has acted on it.
            if (m_pTerminal != null)
            {
                m_pTerminal.EvJVKey_Input(pEv);
            }
        }
    }

    /// <summary>
    /// Handles a mouse move over a viewer. Middle-button rotation wins over camera-key scrolling,
    /// and only a move that neither consumed reaches the mode logic. The position is stored last,
    /// so both deltas are measured against the previous event.
    /// </summary>
    public void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton)
    {
        m_bCursorEnVisor = true;
        TDescPosicionCursor pDescPosCursor = pInfoRaton.pDescPosCursor;
        // Modifier states are recomputed from the keys on every mouse event, which can also drop
        // an unpinned camera mode back to NEUTRO.
        CompruebaModifKey();
        if (!GestionaRotacionDeInteriorPorRaton(pInfoRaton) && !GestionaScrollDeRaton(pInfoRaton))
        {
            switch (m_Estado)
            {
                case TEstado.INTERROGACION_ACTIVA:
                    break;
                case TEstado.NEUTRO:
                case TEstado.LIBRETA_ACTIVA:
                    if (m_pSubInterfazActivo != null)
                    {
                        // Over a manageable or chusma character, the sub-interface gets the move
                        // only when it acts on such characters itself or the character is its own;
                        // otherwise this class's selection cursor is in charge.
                        if (pDescPosCursor.pBichoBajoCursor != null && (pDescPosCursor.pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) || pDescPosCursor.pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA)))
                        {
                            if (m_pSubInterfazActivo.CompruebaCursorActuaSobreManejable() || m_pSubInterfazActivo.GetBicho() == pDescPosCursor.pBichoBajoCursor)
                            {
                                m_pSubInterfazActivo.EvVisor_MouseMove(pInfoRaton);
                            }
                        }
                        else
                        {
                            m_pSubInterfazActivo.EvVisor_MouseMove(pInfoRaton);
                        }
                    }
                    break;
                case TEstado.CAMARA_ACTIVA:
                    // Camera mode lights its cursor over any character, sensitive or not.
                    if (pDescPosCursor.pBichoBajoCursor != null)
                    {
                        m_nCursorGraficoCamara = CursorGrafico.Val.CAMARA_ACT;
                    }
                    else
                    {
                        m_nCursorGraficoCamara = CursorGrafico.Val.CAMARA;
                    }
                    break;
                case TEstado.OJO_ACTIVO:
                    // Eye mode lights its cursor only over characters that
                    // CompruebaCursorSupraEsSensibleABicho accepts in that mode.
                    if (pDescPosCursor.pBichoBajoCursor != null && CompruebaCursorSupraEsSensibleABicho(pDescPosCursor.pBichoBajoCursor))
                    {
                        m_nCursorGraficoOjo = CursorGrafico.Val.OJO_ACT;
                    }
                    else
                    {
                        m_nCursorGraficoOjo = CursorGrafico.Val.OJO;
                    }
                    break;
            }
        }
        m_vi2PosRaton = new TVectorI2(pInfoRaton.pEvInput.Mouse.x, pInfoRaton.pEvInput.Mouse.y);
    }

    /// <summary>
    /// Handles a click over a viewer. The character under a left click flashes first, then an armed
    /// element cursor takes the click before any mode logic. In NEUTRO and notebook mode the active
    /// sub-interface gets the click; in camera and eye mode the click does nothing here.
    /// </summary>
    public void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion)
    {
        m_bCursorEnVisor = true;
        CompruebaModifKey();
        CompruebaFlasheoDeBichoBajoCursor(pInfoPulsacion);
        if (TestCursorEspecialActivo())
        {
            GestionaClickConCursorEspecial(pInfoPulsacion);
        }
        else if (m_bHayCursorElementoAdicional)
        {
            GestionaClickConCursorElemAdicional(pInfoPulsacion);
        }
        else
        {
            switch (m_Estado)
            {
                case TEstado.INTERROGACION_ACTIVA:
                    // Question mode is left only by a right unclick; other clicks are swallowed.
                    if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK)
                    {
                        m_EstadoAnterior = m_Estado;
                        m_Estado = TEstado.NEUTRO;
                    }
                    break;
                case TEstado.NEUTRO:
                case TEstado.LIBRETA_ACTIVA:
                    switch (pInfoPulsacion.pEvInput.Tipo)
                    {
                        case TEvInput.TTipo.LEFTCLICK:
                            // A left click goes nowhere while the hook cursor is on, that is while
                            // camera keys are held.
                            if (!m_bCursorEngancheActivo && m_pSubInterfazActivo != null)
                            {
                                m_pSubInterfazActivo.EvVisor_ClickEnMundo(pInfoPulsacion);
                            }
                            break;
                        case TEvInput.TTipo.RIGHTUNCLICK:
                            // A right unclick reaches the sub-interface only if it did not just
                            // select someone and the deactivate key is still down.
                            if (!m_bSeHaSeleccionadoAlguienEnEsteClick && GlobalMembers.GetJVKeyStatus(TJVKey.JVK_DESACTIVAR_CURSOR_ACTIVO) && m_pSubInterfazActivo != null)
                            {
                                m_pSubInterfazActivo.EvVisor_ClickEnMundo(pInfoPulsacion);
                            }
                            break;
                        // Every other event type goes straight to the active sub-interface.
                        default:
                            if (m_pSubInterfazActivo != null)
                            {
                                m_pSubInterfazActivo.EvVisor_ClickEnMundo(pInfoPulsacion);
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Chooses the cursor image. The priority is the hook cursor, then an armed element cursor,
    /// then a selection cursor over a selectable character, then the mode. In NEUTRO and notebook
    /// mode the sub-interface's own cursor replaces everything except the selection cursors. The
    /// return code of the position lookup is not checked, so the description is read as it comes
    /// back.
    /// </summary>
    public CursorGrafico.Val GetCursorGrafico()
    {
        CursorGrafico.Val result = CursorGrafico.Val.DEFECTO;
        if (m_Modo == TModo.M_PC)
        {
            TDescPosicionCursor tDescPosicionCursor = new TDescPosicionCursor();
            result = m_nCursorGraficoSupra;
            ObtenerDescPosCursor(tDescPosicionCursor);
            if (m_bCursorEngancheActivo)
            {
                result = m_nCursorGraficoEnganche;
            }
            else if (m_bHayCursorElementoAdicional && m_pCursorElementoAdicional != null)
            {
                result = m_pCursorElementoAdicional.GetCursorGrafico(tDescPosicionCursor, null);
            }
            else
            {
                CBicho cBicho = tDescPosicionCursor.pBichoBajoCursor;
                if (cBicho == null && tDescPosicionCursor.pDummyBajoCursor != null)
                {
                    cBicho = tDescPosicionCursor.pDummyBajoCursor.GetBicho();
                }
                if (cBicho != null)
                {
                    // Ally, ally in a vehicle and chusma are tested in that order; the first two
                    // share the ally image.
                    if (CompruebaCursorSeleccionAliado(cBicho))
                    {
                        result = m_nCursorGraficoSeleccionAli;
                    }
                    else if (CompruebaCursorSeleccionAliadoEnVehiculo(cBicho))
                    {
                        result = m_nCursorGraficoSeleccionAli;
                    }
                    else if (CompruebaCursorSeleccionChusma(cBicho))
                    {
                        result = m_nCursorGraficoSeleccionChu;
                    }
                }
                switch (m_Estado)
                {
                    // Question mode keeps whatever was chosen above, either the supra arrow or a
                    // selection image.
                    case TEstado.INTERROGACION_ACTIVA:
                        break;
                    case TEstado.NEUTRO:
                    case TEstado.LIBRETA_ACTIVA:
                        if (m_pSubInterfazActivo != null && result != m_nCursorGraficoSeleccionAli && result != m_nCursorGraficoSeleccionChu)
                        {
                            result = m_pSubInterfazActivo.GetCursorGrafico();
                        }
                        break;
                    case TEstado.CAMARA_ACTIVA:
                        // During keyboard control, camera mode shows the plain supra arrow instead
                        // of the camera image.
                        if (!m_bIniciadoControlPorTeclas)
                        {
                            if (cBicho != null)
                            {
                                m_nCursorGraficoCamara = CursorGrafico.Val.CAMARA_ACT;
                            }
                            else
                            {
                                m_nCursorGraficoCamara = CursorGrafico.Val.CAMARA;
                            }
                            result = m_nCursorGraficoCamara;
                        }
                        else
                        {
                            result = m_nCursorGraficoSupra;
                        }
                        break;
                    case TEstado.OJO_ACTIVO:
                        if (cBicho != null && CompruebaCursorSupraEsSensibleABicho(cBicho))
                        {
                            m_nCursorGraficoOjo = CursorGrafico.Val.OJO_ACT;
                        }
                        else
                        {
                            m_nCursorGraficoOjo = CursorGrafico.Val.OJO;
                        }
                        result = m_nCursorGraficoOjo;
                        break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Left click on a control. Owner 0 controls belong to this class: face buttons map to an ally
    /// id and go to GestionaPulsacionEnCara, mode buttons toggle m_Estado, and any non-face id is
    /// then also offered to the additional-element list. Controls of another owner reset the mode
    /// to NEUTRO and reach the active sub-interface only when it owns them.
    /// </summary>
    public void NotificaElementoPulsadoLeft(int iDueno, IdElem.Val idElem)
    {
        // Because ActualizaVisualizacionElementosSupra copies m_Estado into m_EstadoAnterior on
        // each Run, this holds when question mode was on at the last Run; any button click then
        // removes the omni cursor.
        if (m_EstadoAnterior == TEstado.INTERROGACION_ACTIVA)
        {
            Globals.g_pJuego.GetGestorVentanas().SetOmniCursor(null);
        }
        if (iDueno == 0)
        {
            IdAliado.Val idAliado = IdAliado.Val.ID_NULO;
            switch (idElem)
            {
                case IdElem.Val.ELEM_CARACOMANDO:
                    idAliado = IdAliado.Val.ID_COMANDO;
                    break;
                case IdElem.Val.ELEM_CARAARTIFICIERO:
                    idAliado = IdAliado.Val.ID_ARTIFICIERO;
                    break;
                case IdElem.Val.ELEM_CARAFRANCOTIRADOR:
                    idAliado = IdAliado.Val.ID_FRANCOTIRADOR;
                    break;
                case IdElem.Val.ELEM_CARACONDUCTOR:
                    idAliado = IdAliado.Val.ID_CONDUCTOR;
                    break;
                case IdElem.Val.ELEM_CARALANCHERO:
                    idAliado = IdAliado.Val.ID_LANCHERO;
                    break;
                case IdElem.Val.ELEM_CARAESPIA:
                    idAliado = IdAliado.Val.ID_ESPIA;
                    break;
                case IdElem.Val.ELEM_CARANATACHA:
                    idAliado = IdAliado.Val.ID_NATACHA;
                    break;
                case IdElem.Val.ELEM_CARARATERO:
                    idAliado = IdAliado.Val.ID_RATERO;
                    break;
                case IdElem.Val.ELEM_CARAWHISKY:
                    idAliado = IdAliado.Val.ID_WHISKY;
                    break;
                case IdElem.Val.ELEM_CARAWILSON:
                    idAliado = IdAliado.Val.ID_WILSON;
                    break;
                case IdElem.Val.ELEM_CAMARA:
                    // The camera button is ignored during keyboard control; switching it off also
                    // stops the viewer following or travelling.
                    if (!m_bIniciadoControlPorTeclas)
                    {
                        m_EstadoAnterior = m_Estado;
                        if (m_Estado == TEstado.CAMARA_ACTIVA)
                        {
                            Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                            m_Estado = TEstado.NEUTRO;
                            m_nCursorGraficoSupra = CursorGrafico.Val.FLECHA;
                            m_bCamaraPulsada = false;
                        }
                        else
                        {
                            m_Estado = TEstado.CAMARA_ACTIVA;
                            m_bCamaraPulsada = true;
                        }
                    }
                    break;
                case IdElem.Val.ELEM_MAPA:
                    m_EstadoAnterior = m_Estado;
                    if (m_Estado == TEstado.LIBRETA_ACTIVA)
                    {
                        m_Estado = TEstado.NEUTRO;
                        m_nCursorGraficoSupra = CursorGrafico.Val.FLECHA;
                    }
                    else
                    {
                        m_Estado = TEstado.LIBRETA_ACTIVA;
                    }
                    break;
                case IdElem.Val.ELEM_OJO:
                    // With JVK_ACTIVAR_CHIVATO held, the eye button calls the two permission
                    // setters with true instead of toggling eye mode.
                    if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_ACTIVAR_CHIVATO))
                    {
                        Globals.g_pMundo.SetPermiteActivarChivatoPorVistaInteresante(bPermite: true);
                        Globals.g_pPreferencias.SetPermiteVistaAlemanes(b: true);
                    }
                    else
                    {
                        m_EstadoAnterior = m_Estado;
                        if (m_Estado == TEstado.OJO_ACTIVO)
                        {
                            m_Estado = TEstado.NEUTRO;
                            m_nCursorGraficoSupra = CursorGrafico.Val.FLECHA;
                            m_bOjoPulsado = false;
                            HUD_GameToUnity.Instance().SetEyeUnPressed();
                        }
                        else
                        {
                            m_Estado = TEstado.OJO_ACTIVO;
                            m_bOjoPulsado = true;
                            HUD_GameToUnity.Instance().SetEyePressed();
                        }
                    }
                    break;
                case IdElem.Val.ELEM_INTERROGACION:
                    m_EstadoAnterior = m_Estado;
                    m_Estado = TEstado.INTERROGACION_ACTIVA;
                    Globals.g_pJuego.GetGestorVentanas().SetOmniCursor(m_pCursorInterrogacion);
                    break;
                case IdElem.Val.ELEM_CARASELECCIONADA:
                // Both face-group buttons flip group 1 directly, whatever the main group's
                // visibility.
                case IdElem.Val.ELEM_CARASINDEFINIR:
                    m_bGrupoCarasMostrado = !m_bGrupoCarasMostrado;
                    m_pTerminal.MuestraOculta(1, m_bGrupoCarasMostrado);
                    break;
                case IdElem.Val.ELEM_PLAYBATCHGLOBAL:
                    // Plays when some batch has orders and not every batch with orders is running;
                    // otherwise stops. With no recorded batch the stop branch runs.
                    if (HayAlgunBatchGrabado() && !TodosLosBatchEstanEjecutando())
                    {
                        LanzaTodosLosBatch();
                    }
                    else
                    {
                        ParaTodosLosBatch();
                    }
                    break;
                case IdElem.Val.ELEM_CUADERNO:
                    Globals.g_pGestorAplicacion.PeticionIrAManual();
                    break;
                case IdElem.Val.ELEM_COLECCIONARIO:
                    Globals.g_pGestorAplicacion.PeticionIrAColeccionario();
                    break;
                case IdElem.Val.ELEM_CAMINO:
                    SenyalaCaminoHaciaUltimoObjetivoConsultado();
                    break;
            }
            // ID_NULO means the button was not a face, so the additional-element list gets a
            // chance to handle it.
            if (idAliado != IdAliado.Val.ID_NULO)
            {
                GestionaPulsacionEnCara(idAliado);
            }
            else
            {
                ComprobarClickElementosAdicionales(idElem);
            }
        }
        else if (m_pSubInterfazActivo != null)
        {
            // Any click on a sub-interface control returns the mode to NEUTRO, even when its owner
            // is not the active sub-interface.
            m_EstadoAnterior = m_Estado;
            m_Estado = TEstado.NEUTRO;
            if (m_pSubInterfazActivo.GetDueno() == iDueno)
            {
                m_pSubInterfazActivo.NotificaElementoPulsado(idElem);
            }
        }
    }

    /// <summary>
    /// Right click on a control. An owner 0 face button, or the selected-face button for an active
    /// non-group selection, opens that ally's inventory through its sub-interface. The eye and
    /// camera buttons switch their modes off, the path button removes the arrow, and any other
    /// owner 0 button returns to NEUTRO. Other owners are forwarded only to a non-group active
    /// sub-interface.
    /// </summary>
    public void NotificaElementoPulsadoRight(int iDueno, IdElem.Val idElem)
    {
        if (iDueno == 0)
        {
            IdAliado.Val idAliado = IdAliado.Val.ID_NULO;
            switch (idElem)
            {
                case IdElem.Val.ELEM_CARACOMANDO:
                    idAliado = IdAliado.Val.ID_COMANDO;
                    break;
                case IdElem.Val.ELEM_CARAARTIFICIERO:
                    idAliado = IdAliado.Val.ID_ARTIFICIERO;
                    break;
                case IdElem.Val.ELEM_CARAFRANCOTIRADOR:
                    idAliado = IdAliado.Val.ID_FRANCOTIRADOR;
                    break;
                case IdElem.Val.ELEM_CARACONDUCTOR:
                    idAliado = IdAliado.Val.ID_CONDUCTOR;
                    break;
                case IdElem.Val.ELEM_CARALANCHERO:
                    idAliado = IdAliado.Val.ID_LANCHERO;
                    break;
                case IdElem.Val.ELEM_CARAESPIA:
                    idAliado = IdAliado.Val.ID_ESPIA;
                    break;
                case IdElem.Val.ELEM_CARANATACHA:
                    idAliado = IdAliado.Val.ID_NATACHA;
                    break;
                case IdElem.Val.ELEM_CARARATERO:
                    idAliado = IdAliado.Val.ID_RATERO;
                    break;
                case IdElem.Val.ELEM_CARAWHISKY:
                    idAliado = IdAliado.Val.ID_WHISKY;
                    break;
                case IdElem.Val.ELEM_CARAWILSON:
                    idAliado = IdAliado.Val.ID_WILSON;
                    break;
                case IdElem.Val.ELEM_OJO:
                    m_EstadoAnterior = m_Estado;
                    m_Estado = TEstado.NEUTRO;
                    // With JVK_DESACTIVAR_CHIVATO held, the view preference is turned off at the
                    // next Run through m_bQuieroQuitarVistas; otherwise DesactivaTestigo is also
                    // called.
                    if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_DESACTIVAR_CHIVATO))
                    {
                        Globals.g_pMundo.DesActivaChivato();
                        m_bQuieroQuitarVistas = true;
                    }
                    else
                    {
                        Globals.g_pMundo.DesActivaChivato();
                        Globals.g_pMundo.DesactivaTestigo();
                    }
                    break;
                case IdElem.Val.ELEM_CAMARA:
                    if (!m_bIniciadoControlPorTeclas)
                    {
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                        m_EstadoAnterior = m_Estado;
                        m_Estado = TEstado.NEUTRO;
                    }
                    break;
                case IdElem.Val.ELEM_CARASELECCIONADA:
                    // Uses the character of the active selection; while the multiple sub-interface
                    // is active nothing opens.
                    if (m_pSubInterfazActivo != null && m_pSubInterfazActivo != m_pSubInterfazMultiple)
                    {
                        idAliado = IdAliado.GetIdAliadoPorBicho(m_pSubInterfazActivo.GetBicho());
                    }
                    break;
                case IdElem.Val.ELEM_CAMINO:
                    QuitarFlechaDir();
                    break;
                default:
                    m_EstadoAnterior = m_Estado;
                    m_Estado = TEstado.NEUTRO;
                    break;
            }
            if (idAliado != IdAliado.Val.ID_NULO)
            {
                CBicho punteroAliadoPorId = IdAliado.GetPunteroAliadoPorId(idAliado);
                // No inventory opens when the ally is exchanging, has none, cannot be controlled
                // by this player, or is dead or dying outside difficulty level 0.
                if (!BichoPuedeHacerQueSurgaInventario(punteroAliadoPorId) || !punteroAliadoPorId.TengoInventario() || !Globals.g_pInfoJuegoParticular.PuedoControlarAli(punteroAliadoPorId.GetToken()) || (punteroAliadoPorId.EstaMuertoOMuriendo() && Dificultad.GetNivelDificultadActual() != 0))
                {
                    return;
                }
                TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
                tOrdenUsuario.RellenaValoresPorDefecto();
                // The order carries no target character and goes through the ally's own
                // sub-interface, not through the active one.
                tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO;
                tOrdenUsuario.u.pBicho = null;
                CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(punteroAliadoPorId);
                if (cSubInterfaz != null)
                {
                    cSubInterfaz.MandaOrden(tOrdenUsuario);
                }
            }
        }
        else if (m_pSubInterfazActivo != null && m_pSubInterfazActivo != m_pSubInterfazMultiple)
        {
            // Clicks on sub-interface controls go only to a non-group active sub-interface, never
            // to the multiple one.
            m_pSubInterfazActivo.NotificaElementoPulsadoRight(iDueno, idElem);
        }
    }

    /// <summary>
    /// Tooltip text lookup. Any nonzero owner asks the active sub-interface; among owner 0 controls
    /// only the path button has a tooltip. Returns false when no text was produced.
    /// </summary>
    public bool GetToolTip(int iDueno, IdElem.Val _anIdElem, string pszTextoHTip, TJVKey JVKey, ref string pszToolTip, int iSizeToolTip)
    {
        bool result = false;
        if (iDueno != 0)
        {
            if (m_pSubInterfazActivo != null)
            {
                result = m_pSubInterfazActivo.GetToolTip(_anIdElem, pszTextoHTip, JVKey, ref pszToolTip, iSizeToolTip);
            }
        }
        else if (_anIdElem == IdElem.Val.ELEM_CAMINO)
        {
            result = GetToolTipCamino(_anIdElem, pszTextoHTip, JVKey, ref pszToolTip, iSizeToolTip);
        }
        return result;
    }

    public void NotificaCambioModoVideo(GE_TVideoMode pModoVideo)
    {
        m_pTerminal.NotificaCambioModoVideo(pModoVideo);
    }

    public void NotificaCambioDeEscenario(int iNuevoEscenario)
    {
        if (m_pSubInterfazActivo != null)
        {
            m_pSubInterfazActivo.NotificaCambioDeEscenario(iNuevoEscenario);
        }
    }

    /// <summary>
    /// Whether the cursor reacts to the character under it; with the debug cursor on, nothing does.
    /// In NEUTRO and notebook mode with a selection, another manageable or chusma character is
    /// sensitive unless the sensitive-cursor key hands the decision to the sub-interface. A vehicle
    /// with allies is sensitive when its controllable driver, or else its first manageable
    /// passenger, is not the active character. Without a selection, and in camera and eye mode, the
    /// supra rules apply; question mode is never sensitive.
    /// </summary>
    public bool CompruebaCursorEsSensibleABicho(CBicho pBichoBajoCursor)
    {
        bool result = false;
        if (!m_bCursorDebugActivo)
        {
            bool manejable = pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE);
            bool aliadoChusma = pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA);
            bool esVehiculoSensible = EsVehiculoSensible(pBichoBajoCursor);
            switch (m_Estado)
            {
                case TEstado.INTERROGACION_ACTIVA:
                    break;
                case TEstado.NEUTRO:
                case TEstado.LIBRETA_ACTIVA:
                    if (m_pSubInterfazActivo != null)
                    {
                        if (manejable || aliadoChusma)
                        {
                            if (!m_bSHIFTPulsado)
                            {
                                // A different selectable character is sensitive because clicking
                                // it would select it; the sub-interface decides about its own
                                // character.
                                if (m_pSubInterfazActivo.GetBicho() != pBichoBajoCursor)
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = m_pSubInterfazActivo.CompruebaCursorEsSensibleABicho(pBichoBajoCursor);
                                }
                            }
                            else
                            {
                                result = m_pSubInterfazActivo.CompruebaCursorEsSensibleABicho(pBichoBajoCursor);
                            }
                        }
                        else if (esVehiculoSensible)
                        {
                            TPasajero conductor = pBichoBajoCursor.GetHabitaculo().GetpConductor();
                            if (conductor != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(conductor.pBicho.GetToken()))
                            {
                                // For example, when the active ally drives the vehicle, hovering
                                // it gives false; any other controllable driver gives true.
                                result = conductor.pBicho != m_pSubInterfazActivo.GetBicho();
                            }
                            else
                            {
                                // With no controllable driver, the first manageable passenger
                                // decides. When there is none, null differs from the active
                                // sub-interface's character, so the vehicle is sensitive as long
                                // as that sub-interface has a character.
                                CBicho siguientePasajeroVehiculo = GetSiguientePasajeroVehiculo(pBichoBajoCursor);
                                result = m_pSubInterfazActivo.GetBicho() != siguientePasajeroVehiculo;
                            }
                        }
                        else
                        {
                            result = m_pSubInterfazActivo.CompruebaCursorEsSensibleABicho(pBichoBajoCursor);
                        }
                    }
                    else
                    {
                        result = CompruebaCursorSupraEsSensibleABicho(pBichoBajoCursor);
                    }
                    break;
                case TEstado.CAMARA_ACTIVA:
                    result = CompruebaCursorSupraEsSensibleABicho(pBichoBajoCursor);
                    break;
                case TEstado.OJO_ACTIVO:
                    result = CompruebaCursorSupraEsSensibleABicho(pBichoBajoCursor);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Whether the cursor reacts to an area. With the camera key held, in camera mode and without a
    /// selection, the supra rule applies and CompruebaCursorSupraEsSensibleAArea answers false. Eye
    /// mode is never sensitive, so only an active sub-interface in NEUTRO or notebook mode can
    /// answer true.
    /// </summary>
    public virtual bool CompruebaCursorEsSensibleAArea(CArea pAreaBajoCursor)
    {
        bool result = false;
        if (!m_bCursorDebugActivo)
        {
            if (m_bALTPulsado)
            {
                result = CompruebaCursorSupraEsSensibleAArea(pAreaBajoCursor);
                return result;
            }
            switch (m_Estado)
            {
                case TEstado.INTERROGACION_ACTIVA:
                    break;
                case TEstado.NEUTRO:
                case TEstado.LIBRETA_ACTIVA:
                    if (m_pSubInterfazActivo != null)
                    {
                        result = m_pSubInterfazActivo.CompruebaCursorEsSensibleAArea(pAreaBajoCursor);
                    }
                    else
                    {
                        result = CompruebaCursorSupraEsSensibleAArea(pAreaBajoCursor);
                    }
                    break;
                case TEstado.CAMARA_ACTIVA:
                    result = CompruebaCursorSupraEsSensibleAArea(pAreaBajoCursor);
                    break;
                case TEstado.OJO_ACTIVO:
                    result = false;
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// No-op; GetInterfazXFlip below reports false in every case.
    /// </summary>
    public void SetInterfazXFlip(bool bInterfazXFlip)
    {
    }

    public bool GetInterfazXFlip()
    {
        return false;
    }

    /// <summary>
    /// Replaces the selection with a box-selected list. Characters this player cannot control are
    /// removed from the caller's list itself. One survivor becomes a single or chusma selection,
    /// several become the multiple selection capped at MAX_NUM_SELECCIONADOS, and an empty result
    /// leaves the selection as it was. Example: A, B (not controllable) and C leaves A and C in the
    /// list and selects them together, with C voicing the selection.
    /// </summary>
    public void MultiSeleccionaListaBichos(CLinkedListPtr<CBicho> pListaBichos)
    {
        int numBichos = (int)pListaBichos.Cuenta();
        if (numBichos != 0)
        {
            m_CBicho_Iter.Set(pListaBichos);
            int revisados = 0;
            bool avanzar = true;
            // Only the first 10 entries are filtered. Entries past 10 keep their place, but numBichos
            // still counts them.
            while (!m_CBicho_Iter.IsAtEnd && revisados < MAX_NUM_SELECCIONADOS)
            {
                avanzar = true;
                CBicho cBicho = (CBicho)m_CBicho_Iter;
                if (!Globals.g_pInfoJuegoParticular.PuedoControlarAli(cBicho.GetToken()))
                {
                    // BorraAct drops the current element and the iterator is not advanced, so the
                    // element now in that place is examined next, and the count of checked
                    // elements does not grow.
                    m_CBicho_Iter.BorraAct();
                    numBichos--;
                    avanzar = false;
                }
                if (avanzar)
                {
                    m_CBicho_Iter++;
                    revisados++;
                }
            }
            m_CBicho_Iter.End();
        }
        if (numBichos == 0)
        {
            return;
        }
        m_CBicho_Iter.Set(pListaBichos);
        CBicho bichoVoz = (CBicho)m_CBicho_Iter;
        if (numBichos == 1)
        {
            m_CBicho_Iter.End();
            // The previous selection is dropped before the new one is activated.
            DesactivaSubInterfaz();
            if (bichoVoz.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            {
                // A chusma goes through the shared chusma sub-interface, which takes the character
                // first.
                m_pSubInterfazChusma.SetBicho(bichoVoz);
                CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
            }
            else
            {
                CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(bichoVoz);
                if (cSubInterfaz != null)
                {
                    CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: false);
                }
            }
            // For a group, bichoVoz ends as the last one inserted, and that character gives the
            // voice line.
            PlaySonidoESASeleccion(bichoVoz);
        }
        else
        {
            DesactivaSubInterfaz();
            for (int i = 0; !m_CBicho_Iter.IsAtEnd && i < MAX_NUM_SELECCIONADOS; i++)
            {
                bichoVoz = (CBicho)m_CBicho_Iter;
                m_pSubInterfazMultiple.InsertaBicho(bichoVoz);
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
            ActivaSubInterfaz(m_pSubInterfazMultiple);
            PlaySonidoESASeleccion(bichoVoz);
        }
    }

    /// <summary>
    /// Adds box-selected characters to an active multiple selection and ignores the call otherwise.
    /// The selection is checked again through CompruebaBichosSeleccionados first. The counter grows
    /// on each insertion attempt, so with 8 selected and 5 new only the first 2 new ones are
    /// offered.
    /// </summary>
    public void MultiSeleccionaListaBichosAdd(CLinkedListPtr<CBicho> pListaBichos)
    {
        if (m_pSubInterfazActivo != null && m_pSubInterfazActivo == m_pSubInterfazMultiple)
        {
            CompruebaBichosSeleccionados();
            uint numNuevos = pListaBichos.Cuenta();
            int numSeleccionados = (int)m_pSubInterfazMultiple.GetListaBichosSeleccionados().Cuenta();
            if (numNuevos != 0)
            {
                m_CBicho_Iter.Set(pListaBichos);
                while (!m_CBicho_Iter.IsAtEnd && numSeleccionados < MAX_NUM_SELECCIONADOS)
                {
                    CBicho cBicho = (CBicho)m_CBicho_Iter;
                    m_pSubInterfazMultiple.InsertaBicho(cBicho);
                    m_CBicho_Iter++;
                    numSeleccionados++;
                }
                m_CBicho_Iter.End();
            }
        }
    }

    public void MultiAsesinaListaBichos(CLinkedListPtr<CBicho> pListaBichos)
    {
    }

    /// <summary>
    /// Only records the request. CompruebaModifKey leaves m_bCursorDebugActivo as it is while the
    /// request is on and clears it otherwise.
    /// </summary>
    public void QuitaPonCursorDebug(bool bPon)
    {
        m_bRequeridoCursorDebug = bPon;
    }

    public int CreaControl(int iDueno, ElementTable IdTabla, IdElem.Val IdElem)
    {
        return m_pTerminal.CreaControl(iDueno, IdTabla, IdElem);
    }

    public CLinkedListPtr<CSubInterfaz> GetListaSubInterfaces()
    {
        return m_ListaSubInterfaces;
    }

    public CSubInterfazMultiple GetSubInterfazMultiple()
    {
        return m_pSubInterfazMultiple;
    }

    public CSubInterfaz GetSubInterfazChusma()
    {
        return m_pSubInterfazChusma;
    }

    /// <summary>
    /// Case-insensitive token search over the list, returning the first match or null; the multiple
    /// and chusma sub-interfaces are not in the list.
    /// </summary>
    public CSubInterfaz BuscaSubInterfazPorToken(string pszToken)
    {
        CSubInterfaz result = null;
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd && result == null)
        {
            CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            if (Base.stricmp(pszToken, cSubInterfaz.GetTokenString()) == 0)
            {
                result = cSubInterfaz;
            }
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        return result;
    }

    /// <summary>
    /// Returns the first list entry whose character is pBicho; a null pBicho returns null without
    /// walking the list.
    /// </summary>
    public CSubInterfaz BuscaSubInterfazPorBicho(CBicho pBicho)
    {
        CSubInterfaz result = null;
        if (pBicho != null)
        {
            m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
            while (!m_ListaSubInterfaces_Iter.IsAtEnd && result == null)
            {
                CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
                if (cSubInterfaz.GetBicho() == pBicho)
                {
                    result = cSubInterfaz;
                }
                m_ListaSubInterfaces_Iter++;
            }
            m_ListaSubInterfaces_Iter.End();
        }
        return result;
    }

    public CSubInterfaz GetSubInterfazActivo()
    {
        return m_pSubInterfazActivo;
    }

    public CBicho GetBichoSubInterfazAnterior()
    {
        return m_pBichoSubInterfazAnterior;
    }

    /// <summary>
    /// Sends a teleport-to-point order for the last cursor position to the active sub-interface.
    /// Without a selection, or without a valid cursor position inside a sector, it does nothing.
    /// </summary>
    public void TeletransportaBichosSeleccionados()
    {
        if (m_pSubInterfazActivo == null || m_pDescPosCursor == null || !m_pDescPosCursor.EsValida() || m_pDescPosCursor.pSector == null)
        {
            return;
        }
        Globals.g_pJuego.GetGestorVentanasVisor();
        TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
        tOrdenUsuario.RellenaValoresPorDefecto();
        tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO;
        tOrdenUsuario.u.Pos.Posicion = m_pDescPosCursor.PosMundo;
        tOrdenUsuario.u.Pos.pSector = m_pDescPosCursor.pSector;
        m_pSubInterfazActivo.MandaOrden(tOrdenUsuario);
    }

    public void DeseleccionaSubInterfaces()
    {
        DesactivaSubInterfaz();
    }

    /// <summary>
    /// Deselects only when the chusma sub-interface is the active one.
    /// </summary>
    public void DeseleccionaSubInterfazChusma()
    {
        if (m_pSubInterfazActivo != null && m_pSubInterfazActivo == m_pSubInterfazChusma)
        {
            DesactivaSubInterfaz();
        }
    }

    /// <summary>
    /// Number-key selection. The key maps to a character token, and the ally must be controllable
    /// by this player and manageable. With bSeleccionMultiple, a living ally is toggled in or out
    /// of a group: leaving a group of two selects the other member alone, a single selection plus
    /// another ally becomes a group of two, and pressing the selected ally's key deselects it.
    /// Without it, the ally is selected alone; dead ones only on difficulty 0 or for ID_WHISKY. The
    /// numbered log lines mark which check stopped the selection.
    /// </summary>
    public void SeleccionaAliadoPorNumero(int Numero, bool bSeleccionMultiple)
    {
        // Any omni cursor, such as question mode's, is removed first.
        Globals.g_pJuego.GetGestorVentanas().SetOmniCursor(null);
        string token = TInfoTeclado.BuscaComandoPorTecla(Numero);
        if (token != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(token))
        {
            Debug.Log("Select --> " + token);
            CSubInterfaz cSubInterfaz = null;
            cSubInterfaz = BuscaSubInterfazPorToken(token);
            if (cSubInterfaz != null)
            {
                CBicho bicho = cSubInterfaz.GetBicho();
                if (bicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
                {
                    if (bSeleccionMultiple && !bicho.EstaMuerto())
                    {
                        if (m_pSubInterfazActivo != null)
                        {
                            if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
                            {
                                if (m_pSubInterfazMultiple.CompruebaEstaSeleccionado(bicho))
                                {
                                    // Example: with group A and B, the key of A does not remove A;
                                    // B's own sub-interface becomes the single selection instead.
                                    if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 2)
                                    {
                                        CLinkedListPtr<CBicho> listaBichosSeleccionados = m_pSubInterfazMultiple.GetListaBichosSeleccionados();
                                        m_CBicho_Iter.Set(listaBichosSeleccionados);
                                        CBicho cBicho = null;
                                        while (cBicho == null && !m_CBicho_Iter.IsAtEnd)
                                        {
                                            CBicho miembro = (CBicho)m_CBicho_Iter;
                                            if (miembro != bicho)
                                            {
                                                cBicho = miembro;
                                            }
                                            m_CBicho_Iter++;
                                        }
                                        m_CBicho_Iter.End();
                                        CSubInterfaz subInterfazRestante = BuscaSubInterfazPorBicho(cBicho);
                                        if (subInterfazRestante != null)
                                        {
                                            CompruebaCambiaSubInterfazActivo(subInterfazRestante, bCentrarVisor: false);
                                            PlaySonidoESASeleccion(cBicho);
                                        }
                                    }
                                    else
                                    {
                                        m_pSubInterfazMultiple.SacaBicho(bicho);
                                    }
                                }
                                else if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() < MAX_NUM_SELECCIONADOS)
                                {
                                    // A new member is added only while the group is below
                                    // MAX_NUM_SELECCIONADOS; when the group is full there is no
                                    // insertion and no voice line.
                                    m_pSubInterfazMultiple.InsertaBicho(bicho);
                                    PlaySonidoESASeleccion(bicho);
                                }
                            }
                            else
                            {
                                Debug.Log("6");
                                if (m_pSubInterfazActivo.GetBicho() == bicho)
                                {
                                    DesactivaSubInterfaz();
                                    return;
                                }
                                CBicho bicho2 = m_pSubInterfazActivo.GetBicho();
                                // The current character is inserted before the new one, then the
                                // multiple sub-interface replaces the single one.
                                m_pSubInterfazMultiple.InsertaBicho(bicho2);
                                m_pSubInterfazMultiple.InsertaBicho(bicho);
                                CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple, bCentrarVisor: false);
                            }
                        }
                        else
                        {
                            CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: false);
                            Debug.Log("5");
                        }
                    }
                    else if (!bicho.EstaMuerto() || Dificultad.GetNivelDificultadActual() == 0 || IdAliado.GetIdAliadoPorBicho(bicho) == IdAliado.Val.ID_WHISKY)
                    {
                        // bSeleccionPorNumero skips the off-screen test and bCentrarVisor is
                        // false, so the camera does not move to the ally.
                        CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: false, bSeleccionPorNumero: true);
                        PlaySonidoESASeleccion(bicho);
                    }
                    else
                    {
                        Debug.Log("1");
                    }
                }
                else
                {
                    Debug.Log("4");
                }
            }
            else
            {
                Debug.Log("2");
            }
        }
        else
        {
            Debug.Log("3");
        }
    }

    /// <summary>
    /// Developer-only test. It hits the numbered ally with an impact built here, a pistol by
    /// default and a flamethrower while developer key 13 is held, delivered as message 5 with the
    /// ally's own position as origin.
    /// </summary>
    public void HiereAliadoPorNumero(int iNumero)
    {
        IdAliado.Val idAliado = TInfoTeclado.BuscaIdAliadoPorTecla(iNumero);
        if (Globals.g_pGestorAplicacion.IsDeveloper() && idAliado != IdAliado.Val.ID_NULO)
        {
            CSubInterfaz cSubInterfaz = BuscaSubInterfazPorId(idAliado);
            if (cSubInterfaz != null)
            {
                CImpacto cImpacto = new CImpacto();
                cImpacto.Set((!GlobalMembers.GetKeyStatus_CodigoDeveloper(13)) ? CImpacto.TTipoImpacto.PISTOLA : CImpacto.TTipoImpacto.LANZALLAMAS);
                TMsgImpacto tMsgImpacto = new TMsgImpacto();
                tMsgImpacto.pImpacto = cImpacto;
                tMsgImpacto.pBicho = cSubInterfaz.GetBicho();
                tMsgImpacto.DescPosOrigen.CopyFrom(tMsgImpacto.pBicho.GetpDescPos());
                cSubInterfaz.GetBicho().RecibeMensaje(5, tMsgImpacto);
            }
        }
    }

    /// <summary>
    /// Selects an ally by id and centres the viewer on it. A dead ally is not selected; the camera
    /// only centres on it.
    /// </summary>
    public void SeleccionaAliadoPorId(IdAliado.Val IdAliado)
    {
        Globals.g_pJuego.GetGestorVentanas().SetOmniCursor(null);
        string token = TInfoTeclado.BuscaComandoPorIdAliado(IdAliado);
        if (token != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(token))
        {
            CSubInterfaz cSubInterfaz = null;
            cSubInterfaz = BuscaSubInterfazPorId(IdAliado);
            if (cSubInterfaz != null)
            {
                if (!cSubInterfaz.GetBicho().EstaMuerto())
                {
                    CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: true);
                    return;
                }
                CBicho bicho = cSubInterfaz.GetBicho();
                if (bicho != null)
                {
                    Misc.CentraCamaraEnBicho(bicho, -1);
                }
            }
        }
    }

    /// <summary>
    /// Allocates the stored description on first use and copies into it, so later changes to the
    /// caller's object do not reach this copy.
    /// </summary>
    public void ActualizaDescPosicionCursor(TDescPosicionCursor DescripcionPosicionCursor)
    {
        if (m_pDescPosCursor == null)
        {
            m_pDescPosCursor = new TDescPosicionCursor();
        }
        m_pDescPosCursor.CopyFrom(DescripcionPosicionCursor);
    }

    public void NotificaCursorFueraDeVisor()
    {
        m_bCursorEnVisor = false;
    }

    public bool CompruebaCursorEstaEnVisor()
    {
        return m_bCursorEnVisor;
    }

    public void InicioDeInventario()
    {
    }

    /// <summary>
    /// Restores group visibility after the inventory screen hid everything. Group 2 always shows,
    /// group 4 follows the main flag alone, and the others AND their own flag with it.
    /// </summary>
    public void FinDeInventario()
    {
        m_pTerminal.MuestraOculta(1, m_bGrupoPrincipalMostrado && m_bGrupoCarasMostrado);
        m_pTerminal.MuestraOculta(2, bMuestra: true);
        m_pTerminal.MuestraOculta(3, m_bGrupoPrincipalMostrado && m_bGrupoMochilaMostrado);
        m_pTerminal.MuestraOculta(4, m_bGrupoPrincipalMostrado && m_bGrupoPrincipalMostrado);
        m_pTerminal.MuestraOculta(5, m_bGrupoPrincipalMostrado && m_bGrupoGlobalMostrado);
        m_pTerminal.MuestraOculta(6, m_bGrupoPrincipalMostrado && m_bGrupoActivadoresMostrado);
        m_pTerminal.MuestraOculta(7, m_bGrupoPrincipalMostrado && m_bGrupoElemsAdicionalesMostrado);
    }

    public bool GetTrazasContornosPoligonalesControlesTerminal()
    {
        if (m_pTerminal == null)
        {
            return false;
        }
        return m_pTerminal.GetTrazasContornosPoligonalesControlesTerminal();
    }

    public void SetTrazasContornosPoligonalesControlesTerminal(bool b)
    {
        if (m_pTerminal != null)
        {
            m_pTerminal.SetTrazasContornosPoligonalesControlesTerminal(b);
        }
    }

    /// <summary>
    /// Opens the inventory for one or two characters unless a console sub mode is active. The
    /// characters are kept for CreaCuadriculas, all seven groups are hidden (FinDeInventario
    /// restores them), the active selection stops flashing, and the application is asked to switch
    /// screens last.
    /// </summary>
    public void PeticionIrAInventario(CBicho pBichoIzq, CBicho pBichoDer)
    {
        if ((UnityEngine.Object)ConsoleInteractionHandler.Instance != (UnityEngine.Object)null && ConsoleInteractionHandler.Instance.isSubModeActive())
        {
            return;
        }

        m_pBichoIzq = pBichoIzq;
        m_pBichoDer = pBichoDer;

        HUD_Inventory.Instance().openLeftPanel(m_pBichoIzq);
        HUD_Inventory.Instance().openOtherPanel(m_pBichoDer);

        m_pTerminal.MuestraOculta(1, bMuestra: false);
        m_pTerminal.MuestraOculta(2, bMuestra: false);
        m_pTerminal.MuestraOculta(3, bMuestra: false);
        m_pTerminal.MuestraOculta(4, bMuestra: false);
        m_pTerminal.MuestraOculta(5, bMuestra: false);
        m_pTerminal.MuestraOculta(6, bMuestra: false);
        m_pTerminal.MuestraOculta(7, bMuestra: false);
        if (m_pSubInterfazActivo != null)
        {
            m_pSubInterfazActivo.Quitar_Flashea();
        }
        Globals.g_pGestorAplicacion.PeticionIrAInventario();
    }

    /// <summary>
    /// No inventory while the character's player is exchanging.
    /// </summary>
    public bool BichoPuedeHacerQueSurgaInventario(CBicho pBichoDueno)
    {
        return !pBichoDueno.MiJugadorEstaIntercambiando();
    }

    /// <summary>
    /// Reports true when no terminal exists.
    /// </summary>
    public bool GetDrawTerminal()
    {
        bool result = true;
        if (m_pTerminal != null)
        {
            result = m_pTerminal.GetDrawTerminal();
        }
        return result;
    }

    public CTerminal GetTerminal()
    {
        return m_pTerminal;
    }

    /// <summary>
    /// Builds the face list for an exchange started by ally Id. The ally comes first, then, in list
    /// order, each other character this player controls that qualifies. A character qualifies if it
    /// is within 5000 of the ally, both are placed in a sector and it is manageable. When either
    /// has no sector, it qualifies instead if both are in the same cabin and both are manageable.
    /// The inventory receives the list and the ally id.
    /// </summary>
    public void CompruebaCarasParaIntercambio(IdAliado.Val Id)
    {
        CBicho punteroAliadoPorId = IdAliado.GetPunteroAliadoPorId(Id);
        CLinkedList<CBicho> cLinkedList = new CLinkedList<CBicho>();
        cLinkedList.Inserta(punteroAliadoPorId);
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd)
        {
            CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            CBicho bicho = cSubInterfaz.GetBicho();
            if (cSubInterfaz.GetId() != Id)
            {
                if (punteroAliadoPorId.GetSector() != null && bicho.GetSector() != null)
                {
                    if (Misc.EstaCercaDe(punteroAliadoPorId, bicho, TTipoMovilidad.TMOV_ALIADO, 5000f) && bicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) && Globals.g_pInfoJuegoParticular.PuedoControlarAli(bicho.GetToken()))
                    {
                        cLinkedList.Inserta(bicho);
                    }
                }
                else if (BichosEnMismoHabitaculo(punteroAliadoPorId, bicho) && Globals.g_pInfoJuegoParticular.PuedoControlarAli(bicho.GetToken()))
                {
                    cLinkedList.Inserta(bicho);
                }
            }
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        Globals.g_pInventario.CreaCaras(cLinkedList, Id);
    }

    /// <summary>
    /// Removes one character from the selection. In a group of two the other member becomes the
    /// single selection, in larger groups the character is taken out, and a single selection of
    /// that character is dropped.
    /// </summary>
    public void DeseleccionaManejable(CBicho pBichoADeseleccionar)
    {
        if (m_pSubInterfazActivo != null)
        {
            if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
            {
                if (m_pSubInterfazMultiple.CompruebaEstaSeleccionado(pBichoADeseleccionar))
                {
                    if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 2)
                    {
                        CBicho cBicho = null;
                        m_CBicho_Iter.Set(m_pSubInterfazMultiple.GetListaBichosSeleccionados());
                        while (cBicho == null && !m_CBicho_Iter.IsAtEnd)
                        {
                            CBicho miembro = (CBicho)m_CBicho_Iter;
                            if (miembro != pBichoADeseleccionar)
                            {
                                cBicho = miembro;
                            }
                            m_CBicho_Iter++;
                        }
                        m_CBicho_Iter.End();
                        CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(cBicho);
                        if (cSubInterfaz != null)
                        {
                            CompruebaCambiaSubInterfazActivo(cSubInterfaz);
                        }
                    }
                    else
                    {
                        m_pSubInterfazMultiple.SacaBicho(pBichoADeseleccionar);
                    }
                }
            }
            else if (m_pSubInterfazActivo.GetBicho() == pBichoADeseleccionar)
            {
                DesactivaSubInterfaz();
            }
        }
    }

    /// <summary>
    /// Also true when both are null, as after BorraVars.
    /// </summary>
    public bool ElSubInterfazActivoEsMultiple()
    {
        return m_pSubInterfazActivo == m_pSubInterfazMultiple;
    }

    /// <summary>
    /// Test hook that reloads the textures of whatever character is under the cursor, of any type.
    /// </summary>
    public void CambiaTexturas()
    {
        CBicho bichoSobreCursorSinTenerEnCuentaTipo = Globals.g_pJuego.GetGestorVentanasVisor().GetBichoSobreCursorSinTenerEnCuentaTipo();
        if (bichoSobreCursorSinTenerEnCuentaTipo != null)
        {
            CAnimador animador = bichoSobreCursorSinTenerEnCuentaTipo.GetAnimador();
            if (animador != null)
            {
                animador.TEST_RecargaTexturasBicho();
            }
        }
    }

    /// <summary>
    /// Plays a voice line of type TS for pBicho, or for a rotating member when a group is selected;
    /// tortured or tied characters stay silent. Sound types 5 to 7 may play directly when no
    /// requests are pending to skip, and the other types ask the voice manager for a long or short
    /// slot. Nothing plays for ID_WHISKY, for a diving speaker except with the diving-death sound,
    /// or for a character this player does not control unless the direct path found it visible.
    /// </summary>
    public void PlaySonidoESA(CBicho pBicho, TTiposSonidos TS)
    {
        bool bPrioritario = false;
        bool bMenajeBien = false;
        bool reproducirSonidoLargo = false;
        bool puedeReproducir = false;
        CSubInterfazMultiple subInterfazMultiple = GetSubInterfazMultiple();
        CLinkedListPtr<CBicho> listaBichosSeleccionados = subInterfazMultiple.GetListaBichosSeleccionados();
        // Both iterators start at the head of the selected list; pComienzoLista stays there so
        // each speaker attempt can rewind.
        m_CBicho_Iter.Set(listaBichosSeleccionados);
        pComienzoLista.Set(listaBichosSeleccionados);
        CBicho cBicho = null;
        int indice = 0;
        bool saltadoAlguno = false;
        bool heridoConEnemigo = false;
        bool encontrado = false;
        bool esSeleccionMultiple = false;
        if (!pBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_TORTURADO) && !pBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_ATADO))
        {
            bool visibleEnVisor = false;
            // Near a visible enemy, sounds other than TS_HERIDO and TS_MUERTO are sent with
            // priority; those two instead keep bMenajeBien false for a group line.
            if (pBicho.TengoUnAlemanCercaYALaVista())
            {
                if (TS != TTiposSonidos.TS_HERIDO && TS != TTiposSonidos.TS_MUERTO)
                {
                    bPrioritario = true;
                }
                else
                {
                    heridoConEnemigo = true;
                }
            }
            if (m_PeticionesAIgnorar <= 0)
            {
                esSeleccionMultiple = GetSubInterfazActivo() == GetSubInterfazMultiple();
                // (uint)(TS - 5) <= 2 holds only for TS 5, 6 and 7, because smaller values wrap to
                // huge unsigned numbers; for example, TS 4 gives 0xFFFFFFFF.
                if ((uint)(TS - 5) <= 2u)
                {
                    puedeReproducir = true;
                    reproducirSonidoLargo = false;
                    // For a character this player does not control, the line counts only if its
                    // position, or that of the cabin character it is in, lies in the selected
                    // viewer's scenario and inside the viewer.
                    if (!CompruebaSiEsBichoControladoPorMi(pBicho))
                    {
                        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                        TDescriptorPosicion descPos_INSTANCE = pBicho.GetDescPos_INSTANCE();
                        if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                        {
                            descPos_INSTANCE.CopyFrom(pBicho.GetBichoHabitaculoEnElQueEsta().GetpDescPos());
                        }
                        visibleEnVisor = Misc.TestPosicionEnMismoEscenarioQueVisorSel(descPos_INSTANCE) && gestorVentanasVisor.Contains(descPos_INSTANCE.Posicion);
                    }
                }
            }
            // Otherwise the voice manager decides: a long line when one may play, else a short one
            // if it allows that for this character, type and selection kind.
            if (!puedeReproducir)
            {
                esSeleccionMultiple = GetSubInterfazActivo() == GetSubInterfazMultiple();
                if (m_pGestorSonidosESA.PuedeReproducirSonidoLargo())
                {
                    puedeReproducir = true;
                    reproducirSonidoLargo = true;
                }
                else if (m_pGestorSonidosESA.PuedeReproducirSonidoCorto(pBicho, TS, esSeleccionMultiple))
                {
                    puedeReproducir = true;
                    reproducirSonidoLargo = false;
                }
                else
                {
                    puedeReproducir = false;
                }
            }
            if (puedeReproducir)
            {
                if (esSeleccionMultiple)
                {
                    if (!heridoConEnemigo)
                    {
                        bMenajeBien = true;
                    }
                    int indiceInicial = m_iIndiceSeleccionAliadoHaHablar;
                    // Tries at most 10 consecutive indices, skipping ID_WHISKY and dead or dying
                    // members. Example: with 3 selected and index 4, position 4 % 3 = 1 picks the
                    // second member and leaves the index at 5.
                    while (!encontrado && m_iIndiceSeleccionAliadoHaHablar - indiceInicial < 10)
                    {
                        int numBichosSeleccionados = subInterfazMultiple.GetNumBichosSeleccionados();
                        int posicionHablante = m_iIndiceSeleccionAliadoHaHablar % numBichosSeleccionados;
                        m_iIndiceSeleccionAliadoHaHablar++;
                        indice = 0;
                        // Each try rewinds to the list head and walks posicionHablante + 1 steps,
                        // so cBicho ends on that position.
                        m_CBicho_Iter.CopyFrom(pComienzoLista);
                        while (indice <= posicionHablante)
                        {
                            cBicho = (CBicho)m_CBicho_Iter;
                            m_CBicho_Iter++;
                            indice++;
                        }
                        if (IdAliado.GetIdAliadoPorBicho(cBicho) != IdAliado.Val.ID_WHISKY && !cBicho.EstaMuertoOMuriendo())
                        {
                            encontrado = true;
                        }
                        else
                        {
                            saltadoAlguno = true;
                        }
                    }
                    if (TS == TTiposSonidos.TS_SELECCION)
                    {
                        m_PeticionesAIgnorar = 0;
                    }
                    else
                    {
                        // After a non-selection line from a group, the direct path is skipped for
                        // the next group-size-minus-one requests, one fewer if a member was
                        // skipped; 4 selected with one skipped gives 2.
                        m_PeticionesAIgnorar = subInterfazMultiple.GetNumBichosSeleccionados() - 1;
                    }
                    if (saltadoAlguno)
                    {
                        m_PeticionesAIgnorar--;
                    }
                }
                else
                {
                    cBicho = pBicho;
                }
                // Final gate: the diving test uses the speaker cBicho, while the
                // controlled-or-visible and ID_WHISKY tests use pBicho.
                if (cBicho != null && (cBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO || TS == TTiposSonidos.TS_MUERTO_BUCEANDO) && (CompruebaSiEsBichoControladoPorMi(pBicho) || visibleEnVisor) && IdAliado.GetIdAliadoPorBicho(pBicho) != IdAliado.Val.ID_WHISKY)
                {
                    m_pGestorSonidosESA.PlaySonido(cBicho, TS, bPrioritario, bMenajeBien, reproducirSonidoLargo);
                }
            }
        }
        else
        {
            // A silenced character still uses up one pending skip.
            m_PeticionesAIgnorar--;
        }
        m_CBicho_Iter.End();
        pComienzoLista.End();
    }

    /// <summary>
    /// Selection voice line; it is skipped for characters without ally info, with bit value 64 of
    /// FlagsGenerales2 set, or dead or dying.
    /// </summary>
    public void PlaySonidoESASeleccion(CBicho pBicho)
    {
        TInfoAliado infoAliado = pBicho.GetInfoAliado();
        if (infoAliado != null && !infoAliado.FlagsGenerales2.IsSet(64u) && !pBicho.EstaMuertoOMuriendo())
        {
            PlaySonidoESA(pBicho, TTiposSonidos.TS_SELECCION);
        }
    }

    public void PlaySonidoESAEspecial(CBicho pBicho, TTiposSonidosEspeciales TS)
    {
        m_pGestorSonidosESA.PlaySonidoEspecial(pBicho, TS);
    }

    public void StopSonidoESA()
    {
        m_pGestorSonidosESA.StopSonido();
    }

    /// <summary>
    /// True for a vehicle whose cabin holds at least one ally.
    /// </summary>
    public bool EsVehiculoSensible(CBicho pBicho)
    {
        bool result = false;
        if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
        {
            CHabitaculo habitaculo = pBicho.GetHabitaculo();
            if (habitaculo != null && habitaculo.CalcNumAliados() > 0)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the optional SUPRAINTERFAZ/ELEMENTOS block. Each entry that exists becomes an inactive
    /// element with a terminal control under owner 0 and a disabled Unity HUD extension, locked
    /// when it has an unlock condition. RecibeEventoIntendencia later activates it on its start
    /// event.
    /// </summary>
    public void CargaElementosAdicionales(CMsb pMsb)
    {
        CMsb cMsb = pMsb.FindKey("SUPRAINTERFAZ");
        if (cMsb == null)
        {
            return;
        }
        CMsb cMsbElementos = cMsb.FindKey("ELEMENTOS");

        if (cMsbElementos != null)
        {
            int numIndexed = cMsbElementos.GetNumIndexed();
            for (int i = 0; i < numIndexed; i++)
            {
                TElemAdicionalSupra tElemAdicionalSupra = new TElemAdicionalSupra();
                tElemAdicionalSupra.bActivo = false;
                tElemAdicionalSupra.bElemYaActivado = false;
                tElemAdicionalSupra.bBloqueado = false;
                tElemAdicionalSupra.bMuestraMins = false;
                tElemAdicionalSupra.iContador_Segs = 0;
                tElemAdicionalSupra.iContador_Decs = 0;
                tElemAdicionalSupra.iContador_Mins = 0;
                tElemAdicionalSupra.EventoQueLoFinaliza = 0u;
                tElemAdicionalSupra.IdElem = IdElem.Val.ELEM_NULO;
                CMsb byIndex = cMsbElementos.GetByIndex(i);
                // A missing entry is skipped and nothing is inserted for it.
                if (byIndex == null)
                {
                    continue;
                }
                string nombreElem = byIndex.FindKeyedStr("ELEM", "");
                // Without ELEM the element keeps ELEM_NULO and gets no control, but it is still
                // inserted and registered with the HUD.
                if (nombreElem.Length != 0)
                {
                    tElemAdicionalSupra.IdElem = ElemsInterfaz.BuscaIdElemPorCadena(nombreElem);
                    m_pTerminal.CreaControl(0, ElementTable.TABLA_SUPRA, tElemAdicionalSupra.IdElem);
                    Logging.Hud("Adding " + nombreElem);
                }
                string eventoInicializa = byIndex.FindKeyedStr("EVENTO_INICIALIZA", "");
                if (eventoInicializa.Length != 0)
                {
                    tElemAdicionalSupra.EventoQueLoInicia = Base.Str2Fli(eventoInicializa);
                    Logging.Hud("   - initial event        = " + eventoInicializa);
                }
                string eventoFinaliza = byIndex.FindKeyedStr("EVENTO_FINALIZA", "");
                if (eventoFinaliza.Length != 0)
                {
                    tElemAdicionalSupra.EventoQueLoFinaliza = Base.Str2Fli(eventoFinaliza);
                    Logging.Hud("   - final event          = " + eventoFinaliza);
                }
                string eventoLanza = byIndex.FindKeyedStr("EVENTO_LANZA", "");
                if (eventoLanza.Length != 0)
                {
                    tElemAdicionalSupra.EventoQueLanza = Base.Str2Fli(eventoLanza);
                    Logging.Hud("   - cursor event         = " + eventoLanza);
                }
                string condicionDesbloqueo = byIndex.FindKeyedStr("CONDICION_DESBLOQUEO", "");
                if (condicionDesbloqueo.Length != 0)
                {
                    // An unlock condition makes the element start locked;
                    // CompruebaCondicionDesbloqueoElementoAdicionalActiva unlocks it once the
                    // condition holds.
                    tElemAdicionalSupra.bBloqueado = true;
                    tElemAdicionalSupra.IdCondicionDesbloquea = Globals.g_pMundo.GetIntendencia().GetIdCondicion(condicionDesbloqueo);
                    Logging.Hud("   - condition            = " + condicionDesbloqueo);
                }
                int segundos = 0;
                uint nivelDificultadActual = Dificultad.GetNivelDificultadActual();
                // The timer comes from the key for the current difficulty; a zero there, or any
                // other level, falls back to TIEMPO.
                switch (nivelDificultadActual)
                {
                    case 0u:
                        segundos = byIndex.FindKeyedInt("TIEMPO_NIVEL_FACIL", 0);
                        break;
                    case 1u:
                        segundos = byIndex.FindKeyedInt("TIEMPO_NIVEL_NORMAL", 0);
                        break;
                    case 2u:
                        segundos = byIndex.FindKeyedInt("TIEMPO_NIVEL_DIFICIL", 0);
                        break;
                }
                if (segundos == 0)
                {
                    segundos = byIndex.FindKeyedInt("TIEMPO", 0);
                    Logging.Hud("   - time (in seconds)    = " + segundos);
                }
                // Seconds are split into minutes and seconds: 135 gives 2 minutes 15 seconds and
                // shows minutes, while 45 gives 0 and 45 and hides them.
                tElemAdicionalSupra.iContador_Mins = segundos / 60;
                tElemAdicionalSupra.iContador_Segs = segundos - tElemAdicionalSupra.iContador_Mins * 60;
                if (tElemAdicionalSupra.iContador_Mins > 0)
                {
                    tElemAdicionalSupra.bMuestraMins = true;
                }
                // Reference position from XYZ. Only ESC sets pSector here, and
                // ComprobarClickElementosAdicionales moves the viewer only when pSector is not
                // null.
                tElemAdicionalSupra.PosicionReferencia.DP_NULL();
                byIndex.FindKeyedVector3("XYZ", ref tElemAdicionalSupra.PosicionReferencia.Posicion);
                string nombreEscenario = byIndex.FindKeyedStr("ESC", "");
                if (!string.IsNullOrEmpty(nombreEscenario))
                {
                    int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
                    tElemAdicionalSupra.PosicionReferencia.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(idEscenarioMundoVisualByName).FindSector3D(tElemAdicionalSupra.PosicionReferencia.Posicion);
                    Logging.Hud("   - scenario             = " + nombreEscenario);
                    Logging.Hud("   - pos                  = " + tElemAdicionalSupra.PosicionReferencia.Posicion.x + "," + tElemAdicionalSupra.PosicionReferencia.Posicion.y + "," + tElemAdicionalSupra.PosicionReferencia.Posicion.z);
                }
                m_ListaElemsAdicionales.Inserta(tElemAdicionalSupra);
                GameToUnity.AddHudExtension(tElemAdicionalSupra.IdElem);
                GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
                if (tElemAdicionalSupra.bBloqueado)
                {
                    GameToUnity.LockHudExtension(tElemAdicionalSupra.IdElem, aSetting: true);
                }
            }
        }
    }

    /// <summary>
    /// Applies a mission event to every additional element. For each element the cases are
    /// exclusive and tested in order. The start event activates it once per game and shows group 7
    /// and the HUD layer. The launch event deactivates it, except that a cursor element stays
    /// active. The end event deactivates an active element.
    /// </summary>
    public void RecibeEventoIntendencia(uint Evento)
    {
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            // bElemYaActivado keeps a repeated start event from activating the element twice, even
            // after it was deactivated.
            if (tElemAdicionalSupra.EventoQueLoInicia == Evento && !tElemAdicionalSupra.bActivo && !tElemAdicionalSupra.bElemYaActivado)
            {
                tElemAdicionalSupra.bActivo = true;
                tElemAdicionalSupra.bElemYaActivado = true;
                m_bGrupoElemsAdicionalesMostrado = true;
                m_pTerminal.MuestraOculta(7, m_bGrupoPrincipalMostrado && m_bGrupoElemsAdicionalesMostrado);
                GameToUnity.AddHudExtension(tElemAdicionalSupra.IdElem);
                GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
                if (tElemAdicionalSupra.bBloqueado)
                {
                    GameToUnity.LockHudExtension(tElemAdicionalSupra.IdElem, aSetting: true);
                }
                GameToUnity.EnableHudExtensionLayer(aSetting: true);
                if (tElemAdicionalSupra.IdElem == IdElem.Val.ELEM_CONTADOR)
                {
                    // A counter element starts the game timer with its loaded minutes and seconds
                    // and hands over its launch event.
                    Globals.g_pJuego.IniciaContadorSupra(tElemAdicionalSupra.iContador_Mins, tElemAdicionalSupra.iContador_Segs, tElemAdicionalSupra.iContador_Decs, tElemAdicionalSupra.EventoQueLanza);
                }
            }
            else if (Evento == tElemAdicionalSupra.EventoQueLanza)
            {
                tElemAdicionalSupra.bActivo = false;
                // Elements listed in m_aCursorElemAdicional stay active, so the parachute radio
                // remains available after its launch event.
                for (int i = 0; i < m_iNumCursoresElemAdicional && !tElemAdicionalSupra.bActivo; i++)
                {
                    if (tElemAdicionalSupra.IdElem == m_aCursorElemAdicional[i].IdElem)
                    {
                        tElemAdicionalSupra.bActivo = true;
                        GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
                    }
                }
            }
            else if (Evento == tElemAdicionalSupra.EventoQueLoFinaliza && tElemAdicionalSupra.bActivo)
            {
                tElemAdicionalSupra.bActivo = false;
                GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
            }
            m_ListaElemsAdicionales_Iter++;
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    /// <summary>
    /// Called when the armed element cursor finishes. The element that armed it becomes inactive
    /// when bDesactivandolo is true and active otherwise, and the armed flag is cleared; with no
    /// matching element the flag stays set.
    /// </summary>
    public void NotificaFinCursorElementoAdicional(bool bDesactivandolo)
    {
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            if (tElemAdicionalSupra.IdElem == m_IdElemAdicionalActivo)
            {
                tElemAdicionalSupra.bActivo = !bDesactivandolo;
                m_bHayCursorElementoAdicional = false;
                GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
            }
            m_ListaElemsAdicionales_Iter++;
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    /// <summary>
    /// True only when both characters are inside the same cabin character and both are manageable;
    /// characters outside any cabin never match.
    /// </summary>
    public bool BichosEnMismoHabitaculo(CBicho pBicho1, CBicho pBicho2)
    {
        CBicho bichoHabitaculoEnElQueEsta = pBicho1.GetBichoHabitaculoEnElQueEsta();
        CBicho bichoHabitaculoEnElQueEsta2 = pBicho2.GetBichoHabitaculoEnElQueEsta();
        bool result = false;
        if (bichoHabitaculoEnElQueEsta != null && bichoHabitaculoEnElQueEsta2 != null && bichoHabitaculoEnElQueEsta == bichoHabitaculoEnElQueEsta2 && pBicho1.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) && pBicho2.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Starts keyboard control for a controllable character. With a single selection or none, the
    /// character's own sub-interface is notified; with a group, the multiple sub-interface is
    /// notified only when the character belongs to it.
    /// </summary>
    public void NotificaComienzaControlPorTeclado(CBicho pBicho)
    {
        CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(pBicho);
        if (Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBicho.GetToken()))
        {
            if (m_pSubInterfazActivo != m_pSubInterfazMultiple)
            {
                if (cSubInterfaz != null)
                {
                    cSubInterfaz.NotificaComienzaControlPorTeclado();
                }
            }
            else if (m_pSubInterfazMultiple.CompruebaEstaSeleccionado(pBicho))
            {
                m_pSubInterfazMultiple.NotificaComienzaControlPorTeclado();
            }
        }
    }

    /// <summary>
    /// Unlike the start, the end goes to the character's own sub-interface and, when the character
    /// is in the active group, also to the multiple sub-interface.
    /// </summary>
    public void NotificaFinControlPorTeclado(CBicho pBicho)
    {
        CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(pBicho);
        if (Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBicho.GetToken()))
        {
            if (cSubInterfaz != null)
            {
                cSubInterfaz.NotificaFinControlPorTeclado();
            }
            if (m_pSubInterfazActivo == m_pSubInterfazMultiple && m_pSubInterfazMultiple.CompruebaEstaSeleccionado(pBicho))
            {
                m_pSubInterfazMultiple.NotificaFinControlPorTeclado();
            }
        }
    }

    public void NotificaEntradaEnVehiculo()
    {
        if (m_pSubInterfazActivo != null && m_pSubInterfazActivo == m_pSubInterfazMultiple)
        {
            m_pSubInterfazMultiple.NotificaEntradaEnVehiculo();
        }
    }

    /// <summary>
    /// Returns the manageable passenger with the lowest seat index from 1 upward, or null. Seat 0
    /// is never checked, and the scan stops one below GetMaxPasajeros, so with 4 seats indices 1 to
    /// 3 are tried. Example: passengers at seats 1 (not manageable) and 3 (manageable) give seat
    /// 3's character.
    /// </summary>
    public CBicho GetSiguientePasajeroVehiculo(CBicho pVehiculo)
    {
        CBicho result = null;
        if (pVehiculo != null && pVehiculo.GetHabitaculo() != null)
        {
            CHabitaculo habitaculo = pVehiculo.GetHabitaculo();
            if (habitaculo.GetNumPasajeros() > 0)
            {
                CLinkedList<TPasajero> listaPasajeros = habitaculo.GetListaPasajeros();
                TPasajero tPasajero = null;
                bool encontrado = false;
                bool sinMasAsientos = false;
                uint indiceAsiento = 1u;
                CLinkedListIterator<TPasajero> cLinkedListIterator = new CLinkedListIterator<TPasajero>(listaPasajeros);
                CLinkedListIterator<TPasajero> inicioPasajeros = new CLinkedListIterator<TPasajero>(listaPasajeros);
                while (!encontrado && !sinMasAsientos)
                {
                    // Each seat index rescans the whole passenger list from its start.
                    cLinkedListIterator.CopyFrom(inicioPasajeros);
                    while (!cLinkedListIterator.IsAtEnd && !encontrado)
                    {
                        tPasajero = (TPasajero)cLinkedListIterator;
                        if (tPasajero.nIndice == indiceAsiento && tPasajero.pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
                        {
                            encontrado = true;
                            result = tPasajero.pBicho;
                        }

                        cLinkedListIterator++;
                    }
                    indiceAsiento++;
                    if (indiceAsiento >= habitaculo.GetMaxPasajeros())
                    {
                        sinMasAsientos = true;
                    }
                }
            }
        }
        return result;
    }

    public bool GetEstaInterrogacionActiva()
    {
        return m_Estado == TEstado.INTERROGACION_ACTIVA;
    }

    /// <summary>
    /// Starts a 50-Run enemy flash for the given scenario by setting flash flag value 8 in the
    /// game; Run_FlasheoPorCambioEscenario clears it.
    /// </summary>
    public void QuieroFlasheoDeEnemigosPorCambioDeEscenario(int iEscenarioDeFlasheo)
    {
        m_iTiempoFlasheoEnemigosPorCambioEscenario = 50;
        Globals.g_pJuego.FlagsFlash_Set(8u);
        Globals.g_pJuego.SetEscenarioFlasheoEnemigos(iEscenarioDeFlasheo);
    }

    public bool GrupoPrincipalInterfazMostrado()
    {
        return m_bGrupoPrincipalMostrado;
    }

    public CGestorGruposAliados GetGestorGruposAliados()
    {
        return m_pGestorGruposAliados;
    }

    /// <summary>
    /// Builds the inventory grids for the characters stored by PeticionIrAInventario, then forgets
    /// both, so a second call builds nothing.
    /// </summary>
    public void CreaCuadriculas()
    {
        if (m_pBichoIzq != null)
        {
            Globals.g_pInventario.GeneraCuadriculaIzqInterfazInvPorBicho(m_pBichoIzq, _bCuadriculaUsuario: true, _bMostrarBotones: true);
        }
        if (m_pBichoDer != null)
        {
            Globals.g_pInventario.GeneraCuadriculaDchaInterfazInvPorBicho(m_pBichoDer);
        }
        m_pBichoIzq = (m_pBichoDer = null);
    }

    /// <summary>
    /// Deactivates the first parachute radio element found.
    /// </summary>
    public void ComienzoSaltoParacaidas()
    {
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        bool encontrado = false;
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd && !encontrado)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            if (tElemAdicionalSupra.IdElem == IdElem.Val.ELEM_RADIO_PARACAIDAS)
            {
                tElemAdicionalSupra.bActivo = false;
                encontrado = true;
                GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
            }
            m_ListaElemsAdicionales_Iter++;
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    /// <summary>
    /// Saves or loads the whole interface through one code path. savType writes the given value
    /// when writing and returns the stored one when reading, so fields are read in the order they
    /// are written. Reading resets everything with BorraVars first, and when the stored m_bOk is
    /// false nothing else follows. Nested objects are preceded by a presence flag and, when
    /// reading, are created before their own Serialise runs.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // Enums are stored as single bytes.
            m_Modo = (TModo)_pRW.savType((byte)m_Modo);
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_EstadoAnterior = (TEstado)_pRW.savType((byte)m_EstadoAnterior);
            m_EstadoSeleccion = (TEstadoSeleccion)_pRW.savType((byte)m_EstadoSeleccion);
            m_bGrupoPrincipalMostrado = _pRW.savType(m_bGrupoPrincipalMostrado);
            m_bGrupoCarasMostrado = _pRW.savType(m_bGrupoCarasMostrado);
            m_bGrupoMochilaMostrado = _pRW.savType(m_bGrupoMochilaMostrado);
            m_bGrupoActivadoresMostrado = _pRW.savType(m_bGrupoActivadoresMostrado);
            m_bGrupoGlobalMostrado = _pRW.savType(m_bGrupoGlobalMostrado);
            m_bGrupoElemsAdicionalesMostrado = _pRW.savType(m_bGrupoElemsAdicionalesMostrado);
            m_bGrupoBarraMostrado = _pRW.savType(m_bGrupoBarraMostrado);
            m_nCursorGraficoSupra = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoSupra);
            m_nCursorGraficoSeleccionAli = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoSeleccionAli);
            m_nCursorGraficoSeleccionChu = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoSeleccionChu);
            m_nCursorGraficoCamara = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoCamara);
            m_nCursorGraficoEnganche = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoEnganche);
            m_nCursorGraficoOjo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoOjo);
            m_bCursorDebugActivo = _pRW.savType(m_bCursorDebugActivo);
            m_bCursorEngancheActivo = _pRW.savType(m_bCursorEngancheActivo);
            m_bRequeridoCursorDebug = _pRW.savType(m_bRequeridoCursorDebug);
            m_bCamaraPulsada = _pRW.savType(m_bCamaraPulsada);
            m_bOjoPulsado = _pRW.savType(m_bOjoPulsado);
            m_bQuieroQuitarVistas = _pRW.savType(m_bQuieroQuitarVistas);
            if (result == 0 && _pRW.savType(m_pRandom != null))
            {
                if (_pRW.IsReading())
                {
                    m_pRandom = new CRandom();
                }
                m_pRandom.Serialise(_pRW);
            }
            // Additional elements are restored before MiSav, which walks this list to create their
            // terminal controls.
            if (result == 0)
            {
                if (_pRW.IsWriting())
                {
                    int numElems = (int)m_ListaElemsAdicionales.Cuenta();
                    _pRW.savType(numElems);
                    m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
                    while (!m_ListaElemsAdicionales_Iter.IsAtEnd && result == 0)
                    {
                        TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
                        tElemAdicionalSupra.Serialise(_pRW);
                        m_ListaElemsAdicionales_Iter++;
                    }
                    m_ListaElemsAdicionales_Iter.End();
                }
                else
                {
                    // Reading takes the count, then each element, which is registered again with
                    // the Unity HUD as in CargaElementosAdicionales; the HUD layer takes the
                    // loaded group flag instead of being switched on.
                    int numElems = _pRW.savType(0);
                    for (int i = 0; i < numElems && result == 0; i++)
                    {
                        TElemAdicionalSupra tElemAdicionalSupra2 = new TElemAdicionalSupra();
                        tElemAdicionalSupra2.Serialise(_pRW);
                        m_ListaElemsAdicionales.Inserta(tElemAdicionalSupra2);
                        GameToUnity.AddHudExtension(tElemAdicionalSupra2.IdElem);
                        GameToUnity.EnableHudExtension(tElemAdicionalSupra2.IdElem, tElemAdicionalSupra2.bActivo);
                        if (tElemAdicionalSupra2.bBloqueado)
                        {
                            GameToUnity.LockHudExtension(tElemAdicionalSupra2.IdElem, aSetting: true);
                        }
                    }
                    GameToUnity.EnableHudExtensionLayer(m_bGrupoElemsAdicionalesMostrado);
                }
            }
            m_PeticionesAIgnorar = _pRW.savType(m_PeticionesAIgnorar);
            m_bHayCursorElementoAdicional = _pRW.savType(m_bHayCursorElementoAdicional);
            m_IdElemAdicionalActivo = (IdElem.Val)_pRW.savType((byte)m_IdElemAdicionalActivo);
            m_iTiempoFlasheoEnemigosPorCambioEscenario = _pRW.savType(m_iTiempoFlasheoEnemigosPorCambioEscenario);
            // The terminal, sub-interfaces, batches and direction arrow are handled by MiSav at
            // this point in the stream.
            MiSav(_pRW);
            m_pBichoTargetCursor = _pRW.savPtr(m_pBichoTargetCursor);
            m_pBichoSubInterfazAnterior = _pRW.savPtr(m_pBichoSubInterfazAnterior);
            m_pBichoSobreElQueEstaLaCamara = _pRW.savPtr(m_pBichoSobreElQueEstaLaCamara);
            m_iContadorCambioSecuencia = _pRW.savType(m_iContadorCambioSecuencia);
            m_iChusmaActivo = _pRW.savType(m_iChusmaActivo);
            if (result == 0 && _pRW.savType(m_pGestorGruposAliados != null))
            {
                if (_pRW.IsReading())
                {
                    m_pGestorGruposAliados = new CGestorGruposAliados();
                }
                m_pGestorGruposAliados.Serialise(_pRW);
            }
            m_pBichoIzq = _pRW.savPtr(m_pBichoIzq);
            m_pBichoDer = _pRW.savPtr(m_pBichoDer);
            m_pPasajeroAscensor = _pRW.savPtr(m_pPasajeroAscensor);
            if (result != 0)
            {
                LiberaVars();
                m_bOk = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Turns the drag gathered since the last Run into a move of the scroll window: the rotation
    /// centre, converted to map coordinates, shifts by minus the drag divided by the zoom. Example:
    /// a drag of (20, 0) pixels at zoom 2 moves the centre by (-10, 0) map units. The drag is
    /// zeroed even when there is no window, so it never carries over.
    /// </summary>
    private void RunScroll()
    {
        if (m_pVVMInicioScroll != null && (m_vi2DeltaScroll.x != 0 || m_vi2DeltaScroll.y != 0))
        {
            float zoom = m_pVVMInicioScroll.GetZoom();
            TVector2 v = new TVector2(m_vi2DeltaScroll.x, m_vi2DeltaScroll.y);
            TVector3 oCentroRotacion = default(TVector3);
            m_pVVMInicioScroll.GetCentroRotacion(ref oCentroRotacion, true);
            TVector2 v2 = default(TVector2);
            m_pVVMInicioScroll.GetTransformacionMundo().MundoAMapa(ref v2, oCentroRotacion);
            GlobalMembers.AddScaledVector(ref v2, v2, v, -1f / zoom);
            m_pVVMInicioScroll.CentraEnCoordenadasDeMapa(v2);
        }
        m_vi2DeltaScroll = TVectorI2.Zero;
    }

    /// <summary>
    /// Applies the gathered middle-button turn to a 3D or free scroll window and zeroes it; on
    /// other windows the turn is dropped.
    /// </summary>
    private void RunGiroInteriores()
    {
        if (!m_AngRotacionInterior.EsZero() && m_pVVMInicioScroll != null && (m_pVVMInicioScroll.Is3D() || m_pVVMInicioScroll.IsFree()))
        {
            m_pVVMInicioScroll.GiraRight(m_AngRotacionInterior);
        }
        m_AngRotacionInterior.SetZero();
    }

    /// <summary>
    /// Keeps the multiple sub-interface consistent. After the check, no members deselects, and one
    /// member turns into a single selection through its own sub-interface, or through the chusma
    /// sub-interface for a character without one.
    /// </summary>
    private void Run_MultiSel()
    {
        CompruebaBichosSeleccionados();
        CLinkedListPtr<CBicho> listaBichosSeleccionados = m_pSubInterfazMultiple.GetListaBichosSeleccionados();
        int numSeleccionados = (int)listaBichosSeleccionados.Cuenta();
        if (numSeleccionados == 0)
        {
            DesactivaSubInterfaz();
            return;
        }
        CSubInterfaz pSubInterfazMochila;
        if (numSeleccionados == 1)
        {
            m_CBicho_Iter.Set(listaBichosSeleccionados);
            CBicho bicho = (CBicho)m_CBicho_Iter;
            pSubInterfazMochila = BuscaSubInterfazPorBicho(bicho);
            if (pSubInterfazMochila == null && m_pSubInterfazChusma != null)
            {
                pSubInterfazMochila = m_pSubInterfazChusma;
                m_pSubInterfazChusma.SetBicho(bicho);
            }
            m_CBicho_Iter.End();
            CompruebaCambiaSubInterfazActivo(pSubInterfazMochila);
        }
    }

    /// <summary>
    /// Steps every batch once per Run.
    /// </summary>
    private void Run_Batchs()
    {
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            ((CBatchUsuario)m_ListaBatchs_Iter).Run();
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
    }

    /// <summary>
    /// Drives the selected-face animation for a single list ally, not for the chusma or a group.
    /// Each Run it asks the sub-interface for the wanted face, refreshes every HUD character's
    /// facial aspect, and decides whether to send a base sequence or a one-shot (puntual) one.
    /// Sending reloads the countdown and records what was sent.
    /// </summary>
    private void Run_SecuenciaCaraSeleccionada()
    {
        bool lanzarPuntual = false;
        bool lanzarBase = false;
        if (m_pSubInterfazActivo != null && m_pSubInterfazActivo != m_pSubInterfazChusma && m_pSubInterfazActivo != m_pSubInterfazMultiple)
        {
            m_pSubInterfazActivo.GetSecuenciaCara(m_tCaraSolicitada);

            foreach (IdAliado.Val value in HUD_CharacterSelect.Instance().getCharacterList())
            {
                Globals.g_pJuego.GetGestorGeneralSecuencias3DCaras().Set_AspectoSecuencia((uint)value, Misc.GetAspectoFacialPorBicho(UnityToGame.GetOriginalGameObjectForPlayer(value)));
            }
            // A change of character or base animation sends the base, or the one-shot when it is
            // forced. Other changes send only when forced or when the countdown is exactly zero,
            // and the end of a forced one-shot sends the base again.
            if (!EsMismaSecuencia(m_tCaraSolicitadaAnterior, m_tCaraSolicitada))
            {
                if (CambiaCaraBase(m_tCaraSolicitadaAnterior, m_tCaraSolicitada))
                {
                    if (!m_tCaraSolicitada.ForzarPuntual)
                    {
                        if (m_tCaraSolicitada.IdAniBase != -1)
                        {
                            lanzarBase = true;
                        }
                    }
                    else if (m_tCaraSolicitada.IdAniPuntual != -1)
                    {
                        lanzarPuntual = true;
                    }
                }
                else if (m_tCaraSolicitada.ForzarPuntual || m_iContadorCambioSecuencia == 0)
                {
                    if (m_tCaraSolicitadaAnterior.ForzarPuntual && !m_tCaraSolicitada.ForzarPuntual)
                    {
                        if (m_tCaraSolicitada.IdAniBase != -1)
                        {
                            lanzarBase = true;
                        }
                    }
                    else if (m_tCaraSolicitada.IdAniPuntual != -1)
                    {
                        lanzarPuntual = true;
                    }
                }
            }
            else if (m_iContadorCambioSecuencia == 0 && m_tCaraSolicitada.IdAniPuntual != -1)
            {
                // With an unchanged request, the one-shot replays when the countdown is exactly
                // zero.
                lanzarPuntual = true;
            }
            m_iContadorCambioSecuencia--;
            if (lanzarBase)
            {
                m_Run_SecuenciaCaraSeleccionada_TPeticionSecuenciaCaraSeleccionada.RellenaPeticion((uint)m_tCaraSolicitada.Ids, (uint)m_tCaraSolicitada.IdAniBase, _bCacheable: true, 0, m_tCaraSolicitada.ForzarBase, uint.MaxValue, _bCacheable2: false, 0);
                // The countdown to the next idle one-shot comes from GetRandSigned(400, base frame
                // count).
                m_iContadorCambioSecuencia = m_pRandom.GetRandSigned(400, m_tCaraSolicitada.iNumFramesBase);
            }
            else if (lanzarPuntual)
            {
                m_Run_SecuenciaCaraSeleccionada_TPeticionSecuenciaCaraSeleccionada.RellenaPeticion((uint)m_tCaraSolicitada.Ids, (uint)m_tCaraSolicitada.IdAniPuntual, _bCacheable: false, 0, m_tCaraSolicitada.ForzarPuntual, (uint)m_tCaraSolicitada.IdAniBase, _bCacheable2: true, 0);
                if (m_tCaraSolicitada.ForzarPuntual)
                {
                    // A forced one-shot holds the face for its frame count minus 2 Runs; for
                    // example, 30 frames give 28.
                    m_iContadorCambioSecuencia = m_tCaraSolicitada.iNumFramesPuntual - 2;
                }
                else
                {
                    m_iContadorCambioSecuencia = m_pRandom.GetRandSigned(400, m_tCaraSolicitada.iNumFramesBase);
                }
            }
            if (lanzarBase || lanzarPuntual)
            {
                // Message 230 carries the request to the selected-face control.
                // m_tCaraSolicitadaAnterior changes only here, so an unsent request keeps being
                // compared with the last one sent.
                m_pTerminal.MandaMensaje(0, IdElem.Val.ELEM_CARASELECCIONADA, 230, m_Run_SecuenciaCaraSeleccionada_TPeticionSecuenciaCaraSeleccionada);
                m_tCaraSolicitadaAnterior.CopyFrom(m_tCaraSolicitada);
            }
        }
    }

    /// <summary>
    /// Counts down; once at zero it clears flag value 8 and the flash scenario on every Run, not
    /// just once.
    /// </summary>
    private void Run_FlasheoPorCambioEscenario()
    {
        if (m_iTiempoFlasheoEnemigosPorCambioEscenario > 0)
        {
            m_iTiempoFlasheoEnemigosPorCambioEscenario--;
            return;
        }
        Globals.g_pJuego.FlagsFlash_Clear(8u);
        Globals.g_pJuego.SetEscenarioFlasheoEnemigos(-1);
    }

    /// <summary>
    /// Consumes the move for scrolling when the camera key is held over a grabbed window and the
    /// sensitive-cursor key is not; the pixel delta from the previous move is added to the pending
    /// drag.
    /// </summary>
    private bool GestionaScrollDeRaton(TInfoEventoRaton pInfoRaton)
    {
        bool result = m_bALTPulsado && m_pVVMInicioScroll != null;
        if (m_bSHIFTPulsado)
        {
            result = false;
        }
        if (result)
        {
            GlobalMembers.AddVector(ref m_vi2DeltaScroll, m_vi2DeltaScroll, new TVectorI2(pInfoRaton.pEvInput.Mouse.x - m_vi2PosRaton.x, pInfoRaton.pEvInput.Mouse.y - m_vi2PosRaton.y));
        }
        return result;
    }

    /// <summary>
    /// While the middle mouse button is held over a grabbed window, horizontal motion is added to
    /// the pending interior turn at one degree per pixel with the sign reversed, so moving 10
    /// pixels right adds -10 degrees.
    /// </summary>
    private bool GestionaRotacionDeInteriorPorRaton(TInfoEventoRaton pInfoRaton)
    {
        bool result = Input.GetMouseButton(2) && m_pVVMInicioScroll != null;
        if (result)
        {
            m_AngRotacionInterior.SetSuma(m_AngRotacionInterior, TAngulo.MakeAnguloGrados((float)m_vi2PosRaton.x - (float)pInfoRaton.pEvInput.Mouse.x));
        }
        return result;
    }

    /// <summary>
    /// Sensitivity when this class, not a sub-interface, decides. In NEUTRO and notebook mode: a
    /// manageable, chusma or ally-occupied vehicle, unless the sensitive-cursor key is held. In
    /// camera mode: every character. In eye mode: a character with a view for the player, or a
    /// vehicle whose driver has one. In question mode: none.
    /// </summary>
    private bool CompruebaCursorSupraEsSensibleABicho(CBicho pBichoBajoCursor)
    {
        bool result = false;
        switch (m_Estado)
        {
            case TEstado.NEUTRO:
            case TEstado.LIBRETA_ACTIVA:
                if (!m_bSHIFTPulsado && (pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) || pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA) || EsVehiculoSensible(pBichoBajoCursor)))
                {
                    result = true;
                }
                break;
            case TEstado.CAMARA_ACTIVA:
                result = true;
                break;
            case TEstado.OJO_ACTIVO:
                if (pBichoBajoCursor.GetVistaParaJugador() != null)
                {
                    result = true;
                }
                else if (pBichoBajoCursor.GetHabitaculo() != null)
                {
                    TPasajero conductor = pBichoBajoCursor.GetHabitaculo().GetpConductor();
                    if (conductor != null)
                    {
                        result = conductor.pBicho.GetVistaParaJugador() != null;
                    }
                }
                break;
            case TEstado.INTERROGACION_ACTIVA:
                break;
        }
        return result;
    }

    /// <summary>
    /// No area is sensitive to the supra cursor.
    /// </summary>
    private bool CompruebaCursorSupraEsSensibleAArea(CArea pAreaBajoCursor)
    {
        return false;
    }

    /// <summary>
    /// Whether clicking would select this character as an ally. It needs no sensitive-cursor key,
    /// control by this player, NEUTRO or notebook mode, the manageable flag, life (or difficulty 0,
    /// or ID_WHISKY) and a type other than chusma. With a selection, the sub-interface must not be
    /// acting on manageables itself, and a single selection must be someone else, while any group
    /// member can be clicked.
    /// </summary>
    private bool CompruebaCursorSeleccionAliado(CBicho pBichoBajoCursor)
    {
        bool result = false;
        if (pBichoBajoCursor != null && !m_bSHIFTPulsado && Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBichoBajoCursor.GetToken()) && (m_Estado == TEstado.NEUTRO || m_Estado == TEstado.LIBRETA_ACTIVA) && pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) && (!pBichoBajoCursor.EstaMuerto() || Dificultad.GetNivelDificultadActual() == 0 || IdAliado.GetIdAliadoPorBicho(pBichoBajoCursor) == IdAliado.Val.ID_WHISKY) && pBichoBajoCursor.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
        {
            if (m_pSubInterfazActivo != null)
            {
                if (!m_pSubInterfazActivo.CompruebaCursorActuaSobreManejable())
                {
                    if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
                    {
                        result = true;
                    }
                    else if (m_pSubInterfazActivo.GetBicho() != pBichoBajoCursor)
                    {
                        result = true;
                    }
                }
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Same question for chusma characters: they must carry FL_CUR_ALIADO_CHUSMA and be selectable
    /// by script. Only with a selection is being alive also required, together with the
    /// sub-interface not acting on manageables, and the chusma already selected still qualifies.
    /// </summary>
    private bool CompruebaCursorSeleccionChusma(CBicho pBichoBajoCursor)
    {
        bool result = false;
        if (pBichoBajoCursor != null && !m_bSHIFTPulsado && (m_Estado == TEstado.NEUTRO || m_Estado == TEstado.LIBRETA_ACTIVA))
        {
            if (m_pSubInterfazActivo != null)
            {
                if (!pBichoBajoCursor.EstaMuerto() && pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA) && Misc.CompruebaAliadoScriptEsSeleccionable(pBichoBajoCursor) && !m_pSubInterfazActivo.CompruebaCursorActuaSobreManejable())
                {
                    result = true;
                }
            }
            else if (pBichoBajoCursor.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA) && Misc.CompruebaAliadoScriptEsSeleccionable(pBichoBajoCursor))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// For a vehicle with a cabin, the candidate is the driver, or the first manageable passenger
    /// when there is no driver character. The candidate must be manageable and controllable, not
    /// dead or dying outside difficulty 0, and in NEUTRO or notebook mode. A single selection must
    /// be someone else, while a group accepts it.
    /// </summary>
    private bool CompruebaCursorSeleccionAliadoEnVehiculo(CBicho pBichoBajoCursor)
    {
        bool result = false;
        CBicho cBicho = null;
        if (!m_bSHIFTPulsado && pBichoBajoCursor != null && pBichoBajoCursor.GetHabitaculo() != null && pBichoBajoCursor.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
        {
            TPasajero conductor = pBichoBajoCursor.GetHabitaculo().GetpConductor();
            cBicho = (((conductor != null) && (conductor.pBicho != null)) ? conductor.pBicho : GetSiguientePasajeroVehiculo(pBichoBajoCursor));
        }
        if (cBicho != null && (!cBicho.EstaMuertoOMuriendo() || Dificultad.GetNivelDificultadActual() == 0) && cBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
        {
            bool puedoControlar = Globals.g_pInfoJuegoParticular.PuedoControlarAli(cBicho.GetToken());
            bool estadoNeutro = m_Estado == TEstado.NEUTRO || m_Estado == TEstado.LIBRETA_ACTIVA;
            if (estadoNeutro && puedoControlar && m_pSubInterfazActivo != null)
            {
                if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
                {
                    result = true;
                }
                else if (m_pSubInterfazActivo.GetBicho() != cBicho)
                {
                    result = true;
                }
            }
            else if (estadoNeutro && puedoControlar)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Acts on a click that selects an ally and returns whether it was handled. A plain click
    /// selects the ally alone with a voice line. With CONTROL, no selection also selects alone, and
    /// a single or chusma selection becomes a group of that character and the ally. In a group the
    /// ally is toggled, and removing down to one member turns that member into a single selection,
    /// a chusma through the chusma sub-interface. Example: A selected, CONTROL-click on B gives the
    /// group A, B.
    /// </summary>
    private bool GestionaClickEnMundoConCursorSeleccionAliado(CBicho pBichoAliado)
    {
        bool seleccionarSolo = false;
        bool result = false;
        if (!m_bSHIFTPulsado)
        {
            if (m_bCONTROLPulsado)
            {
                switch (m_EstadoSeleccion)
                {
                    case TEstadoSeleccion.SIN_SELECCION:
                        seleccionarSolo = true;
                        result = true;
                        break;
                    case TEstadoSeleccion.ALIADO_SEL:
                    case TEstadoSeleccion.CHUSMA_SEL:
                        {
                            CBicho bicho = m_pSubInterfazActivo.GetBicho();
                            m_pSubInterfazMultiple.InsertaBicho(bicho);
                            m_pSubInterfazMultiple.InsertaBicho(pBichoAliado);
                            CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple, bCentrarVisor: false);
                            result = true;
                            break;
                        }
                    case TEstadoSeleccion.MULTI_SEL:
                        if (m_pSubInterfazMultiple.GetListaBichosSeleccionados().EstaInsertado(pBichoAliado))
                        {
                            result = true;
                            m_pSubInterfazMultiple.SacaBicho(pBichoAliado);
                            if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 1)
                            {
                                CBicho bichoRestante = GetPrimerBichoSubInterfazMultiple();
                                if (bichoRestante.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
                                {
                                    m_pSubInterfazChusma.SetBicho(bichoRestante);
                                    CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
                                }
                                else if (Misc.BichoEsAliado(bichoRestante))
                                {
                                    CompruebaCambiaSubInterfazActivo(BuscaSubInterfazPorBicho(bichoRestante), bCentrarVisor: false);
                                }
                            }
                        }
                        else if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() < MAX_NUM_SELECCIONADOS)
                        {
                            m_pSubInterfazMultiple.InsertaBicho(pBichoAliado);
                            result = true;
                        }
                        // When the group is full, neither branch runs and false is returned.
                        break;
                }
            }
            else
            {
                result = true;
                seleccionarSolo = true;
            }
        }
        // Selecting alone needs the ally's own sub-interface; without one nothing changes,
        // although true is returned.
        if (seleccionarSolo)
        {
            CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(pBichoAliado);
            if (cSubInterfaz != null)
            {
                CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: false);
                PlaySonidoESASeleccion(pBichoAliado);
            }
        }
        return result;
    }

    /// <summary>
    /// Chusma counterpart of the ally click; when the chusma is selected alone, the chusma
    /// sub-interface takes the character. Unlike the ally case, a CONTROL-click on a chusma when
    /// the group is full selects that chusma alone instead of being ignored.
    /// </summary>
    private bool GestionaClickEnMundoConCursorSeleccionChusma(CBicho pBichoChusma)
    {
        bool seleccionarSolo = false;
        bool result = false;
        if (!m_bSHIFTPulsado && m_pSubInterfazChusma != null && Misc.CompruebaAliadoScriptEsSeleccionable(pBichoChusma))
        {
            if (m_bCONTROLPulsado)
            {
                switch (m_EstadoSeleccion)
                {
                    case TEstadoSeleccion.SIN_SELECCION:
                        seleccionarSolo = true;
                        result = true;
                        break;
                    case TEstadoSeleccion.ALIADO_SEL:
                    case TEstadoSeleccion.CHUSMA_SEL:
                        {
                            CBicho bicho = m_pSubInterfazActivo.GetBicho();
                            m_pSubInterfazMultiple.InsertaBicho(bicho);
                            m_pSubInterfazMultiple.InsertaBicho(pBichoChusma);
                            CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple, bCentrarVisor: false);
                            result = true;
                            break;
                        }
                    case TEstadoSeleccion.MULTI_SEL:
                        if (m_pSubInterfazMultiple.GetListaBichosSeleccionados().EstaInsertado(pBichoChusma))
                        {
                            result = true;
                            m_pSubInterfazMultiple.SacaBicho(pBichoChusma);
                            if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 1)
                            {
                                CBicho bichoRestante = GetPrimerBichoSubInterfazMultiple();
                                if (bichoRestante.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
                                {
                                    m_pSubInterfazChusma.SetBicho(bichoRestante);
                                    CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
                                }
                                else if (Misc.BichoEsAliado(bichoRestante))
                                {
                                    CompruebaCambiaSubInterfazActivo(BuscaSubInterfazPorBicho(bichoRestante), bCentrarVisor: false);
                                }
                            }
                        }
                        else if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() < MAX_NUM_SELECCIONADOS)
                        {
                            m_pSubInterfazMultiple.InsertaBicho(pBichoChusma);
                            result = true;
                        }
                        else
                        {
                            m_pSubInterfazChusma.SetBicho(pBichoChusma);
                            CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
                            PlaySonidoESASeleccion(pBichoChusma);
                            result = true;
                        }
                        break;
                }
            }
            else
            {
                result = true;
                seleccionarSolo = true;
            }
        }
        if (seleccionarSolo)
        {
            m_pSubInterfazChusma.SetBicho(pBichoChusma);
            CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
            PlaySonidoESASeleccion(pBichoChusma);
        }
        return result;
    }

    /// <summary>
    /// Vehicle counterpart. It acts on the driver, or on the first manageable passenger when there
    /// is no driver, with the same CONTROL rules as the ally click. A click with the
    /// sensitive-cursor key held, or a candidate that is not manageable, does nothing and returns
    /// false.
    /// </summary>
    private bool GestionaClickEnMundoConCursorSeleccionAliadoEnVehiculo(CBicho pBicho)
    {
        bool seleccionarSolo = false;
        bool result = false;
        CBicho cBicho = null;
        TPasajero tPasajero = null;
        if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO && pBicho.GetHabitaculo() != null)
        {
            tPasajero = pBicho.GetHabitaculo().GetpConductor();
            cBicho = ((tPasajero != null) ? tPasajero.pBicho : GetSiguientePasajeroVehiculo(pBicho));
        }
        if (cBicho != null && cBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
        {
            if (!m_bSHIFTPulsado)
            {
                if (m_bCONTROLPulsado)
                {
                    switch (m_EstadoSeleccion)
                    {
                        case TEstadoSeleccion.SIN_SELECCION:
                            seleccionarSolo = true;
                            result = true;
                            break;
                        case TEstadoSeleccion.ALIADO_SEL:
                        case TEstadoSeleccion.CHUSMA_SEL:
                            {
                                CBicho bicho = m_pSubInterfazActivo.GetBicho();
                                m_pSubInterfazMultiple.InsertaBicho(bicho);
                                m_pSubInterfazMultiple.InsertaBicho(cBicho);
                                CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple, bCentrarVisor: false);
                                result = true;
                                break;
                            }
                        case TEstadoSeleccion.MULTI_SEL:
                            if (m_pSubInterfazMultiple.GetListaBichosSeleccionados().EstaInsertado(cBicho))
                            {
                                result = true;
                                m_pSubInterfazMultiple.SacaBicho(cBicho);
                                if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 1)
                                {
                                    CBicho bichoRestante = GetPrimerBichoSubInterfazMultiple();
                                    if (bichoRestante.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
                                    {
                                        m_pSubInterfazChusma.SetBicho(bichoRestante);
                                        CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false);
                                    }
                                    else if (Misc.BichoEsAliado(bichoRestante))
                                    {
                                        CompruebaCambiaSubInterfazActivo(BuscaSubInterfazPorBicho(bichoRestante), bCentrarVisor: false);
                                    }
                                }
                            }
                            else if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() < MAX_NUM_SELECCIONADOS)
                            {
                                m_pSubInterfazMultiple.InsertaBicho(cBicho);
                                result = true;
                            }
                            break;
                    }
                }
                else
                {
                    result = true;
                    seleccionarSolo = true;
                }
            }
        }
        if (seleccionarSolo)
        {
            CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(cBicho);
            if (cSubInterfaz != null)
            {
                CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor: false);
                PlaySonidoESASeleccion(cBicho);
            }
        }
        return result;
    }

    private bool TestCursorDebugActivo()
    {
        return m_bCursorDebugActivo;
    }

    private void GestionaClickConCursorDebug(TInfoEventoRaton pInfoPulsacion)
    {
    }

    private bool TestCursorKillerActivo()
    {
        return false;
    }

    private void GestionaClickConCursorKiller(TInfoEventoRaton pInfoPulsacion)
    {
    }

    /// <summary>
    /// Returns false, so EvVisor_ClickEnMundo never takes its special-cursor branch.
    /// </summary>
    private bool TestCursorEspecialActivo()
    {
        return false;
    }

    private void GestionaClickConCursorEspecial(TInfoEventoRaton pInfoPulsacion)
    {
    }

    /// <summary>
    /// Fills the description from the viewer manager and returns 0 when it is valid and 1
    /// otherwise, following this class's 0-for-success convention.
    /// </summary>
    private int ObtenerDescPosCursor(TDescPosicionCursor pDescPosCursor)
    {
        int result = 1;
        int escenarioARefrescarAutosConPicking = 0;
        Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(pDescPosCursor, ref escenarioARefrescarAutosConPicking);
        if (pDescPosCursor.EsValida())
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Character of interest under the cursor. A dummy resolves to its character, and anything with
    /// a cabin resolves to its driver, or to null when it has no driver; an invalid description
    /// gives null.
    /// </summary>
    private CBicho ObtenerBichoInteresanteBajoCursor(TDescPosicionCursor DescPosCursor)
    {
        CBicho result = null;
        if (DescPosCursor.EsValida())
        {
            result = DescPosCursor.pBichoBajoCursor;
            if (result == null && DescPosCursor.pDummyBajoCursor != null)
            {
                result = DescPosCursor.pDummyBajoCursor.GetBicho();
            }
            if (result != null && result.GetHabitaculo() != null)
            {
                result = ((result.GetHabitaculo().GetpConductor() != null) ? result.GetHabitaculo().GetpConductor().pBicho : null);
            }
        }
        return result;
    }

    /// <summary>
    /// Face button click. The ally must be controllable and alive, or dead on difficulty 0, or
    /// ID_WHISKY. With a selection and JVK_QUITAPONUNO_MULTISELECCION held, the face toggles group
    /// membership as the number keys do; otherwise the ally becomes the single selection and the
    /// viewer centres on it.
    /// </summary>
    private void GestionaPulsacionEnCara(IdAliado.Val IdCaraPulsada)
    {
        CBicho punteroAliadoPorId = IdAliado.GetPunteroAliadoPorId(IdCaraPulsada);
        if (!Globals.g_pInfoJuegoParticular.PuedoControlarAli(punteroAliadoPorId.GetToken()) || (punteroAliadoPorId.EstaMuerto() && Dificultad.GetNivelDificultadActual() != 0 && IdAliado.GetIdAliadoPorBicho(punteroAliadoPorId) != IdAliado.Val.ID_WHISKY))
        {
            return;
        }
        if (m_pSubInterfazActivo != null && GlobalMembers.GetJVKeyStatus(TJVKey.JVK_QUITAPONUNO_MULTISELECCION))
        {
            if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
            {
                if (m_pSubInterfazMultiple.CompruebaEstaSeleccionado(punteroAliadoPorId))
                {
                    if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() == 2)
                    {
                        CLinkedListPtr<CBicho> listaBichosSeleccionados = m_pSubInterfazMultiple.GetListaBichosSeleccionados();
                        m_CBicho_Iter.Set(listaBichosSeleccionados);
                        CBicho cBicho = null;
                        while (cBicho == null && !m_CBicho_Iter.IsAtEnd)
                        {
                            CBicho miembro = (CBicho)m_CBicho_Iter;
                            if (miembro != punteroAliadoPorId)
                            {
                                cBicho = miembro;
                            }
                            m_CBicho_Iter++;
                        }
                        m_CBicho_Iter.End();
                        CSubInterfaz pSubInterfazSel = BuscaSubInterfazPorBicho(cBicho);
                        CompruebaCambiaSubInterfazActivo(pSubInterfazSel);
                    }
                    else
                    {
                        m_pSubInterfazMultiple.SacaBicho(punteroAliadoPorId);
                    }
                }
                else
                {
                    m_pSubInterfazMultiple.InsertaBicho(punteroAliadoPorId);
                }
            }
            else if (m_pSubInterfazActivo.GetBicho() == punteroAliadoPorId)
            {
                DesactivaSubInterfaz();
            }
            else
            {
                CBicho bicho = m_pSubInterfazActivo.GetBicho();
                m_pSubInterfazMultiple.InsertaBicho(bicho);
                m_pSubInterfazMultiple.InsertaBicho(punteroAliadoPorId);
                CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple);
            }
            return;
        }
        CSubInterfaz cSubInterfaz = BuscaSubInterfazPorBicho(punteroAliadoPorId);
        if (cSubInterfaz != null)
        {
            // The toggle branch has already returned when something was selected, so the key
            // reaches here held only with no selection, and then it suppresses centring.
            bool bCentrarVisor = !GlobalMembers.GetJVKeyStatus(TJVKey.JVK_QUITAPONUNO_MULTISELECCION);
            CompruebaCambiaSubInterfazActivo(cSubInterfaz, bCentrarVisor);
        }
    }

    /// <summary>
    /// Resets fields to their neutral values without freeing anything and leaves the lists as they
    /// are. m_iChusmaActivo starts at 2, the first chusma index, and both face requests get -1 ids
    /// so the first real request differs.
    /// </summary>
    private void BorraVars()
    {
        m_Estado = TEstado.NEUTRO;
        m_EstadoAnterior = TEstado.NEUTRO;
        m_EstadoSeleccion = TEstadoSeleccion.SIN_SELECCION;
        m_nCursorGraficoSupra = CursorGrafico.Val.DEFECTO;
        m_nCursorGraficoEnganche = CursorGrafico.Val.DEFECTO;
        m_nCursorGraficoSeleccionAli = CursorGrafico.Val.DEFECTO;
        m_nCursorGraficoSeleccionChu = CursorGrafico.Val.DEFECTO;
        m_nCursorGraficoCamara = CursorGrafico.Val.DEFECTO;
        m_nCursorGraficoOjo = CursorGrafico.Val.DEFECTO;
        m_pSubInterfazActivo = null;
        m_pBichoSubInterfazAnterior = null;
        m_pSubInterfazMultiple = null;
        m_pSubInterfazChusma = null;
        m_bCursorDebugActivo = false;
        m_bCursorEngancheActivo = false;
        m_bSHIFTPulsado = false;
        m_bCONTROLPulsado = false;
        m_bENTERPulsado = false;
        m_bALTPulsado = false;
        m_bFlashearObjetosPulsado = false;
        m_bJVKeyGiroInteriorPulsada = false;
        m_pTerminal = null;
        m_bRequeridoCursorDebug = false;
        m_pCursorInterrogacion = null;
        m_bCamaraPulsada = false;
        m_bOjoPulsado = false;
        m_bIniciadoControlPorTeclas = false;
        m_pDescPosCursor = null;
        m_bCursorEnVisor = false;
        m_bGrupoPrincipalMostrado = false;
        m_bGrupoGlobalMostrado = false;
        m_bGrupoCarasMostrado = false;
        m_pCursorEspecial = null;
        m_bQuieroQuitarVistas = false;
        m_pVVMInicioScroll = null;
        m_vi2DeltaScroll = TVectorI2.Zero;
        m_vi2PosRaton = TVectorI2.Zero;
        m_AngRotacionInterior.SetZero();
        m_pBichoTargetCursor = null;
        m_pGestorSonidosESA = null;
        m_PeticionesAIgnorar = 0;
        m_iIndiceSeleccionAliadoHaHablar = 0;
        m_pCursorElementoAdicional = null;
        m_bHayCursorElementoAdicional = false;
        m_IdElemAdicionalActivo = IdElem.Val.ELEM_NULO;
        m_pBichoSobreElQueEstaLaCamara = null;
        m_iTiempoFlasheoEnemigosPorCambioEscenario = 0;
        m_pRandom = null;
        IniValoresAnimacionCara(m_tCaraSolicitadaAnterior, -1, -1, -1, bForzar: true);
        IniValoresAnimacionCara(m_tCaraSolicitada, -1, -1, -1, bForzar: true);
        m_pFlechaDir = null;
        m_bSeHaSeleccionadoAlguienEnEsteClick = false;
        m_iChusmaActivo = 2;
        m_pGestorGruposAliados = null;
        m_pBichoIzq = null;
        m_pBichoDer = null;
        m_pPasajeroAscensor = null;
    }

    /// <summary>
    /// Releases what Init or a load built: the sub-interface and batch lists are emptied,
    /// references are dropped, the random generator is ended, the arrow is removed and the
    /// additional elements are freed.
    /// </summary>
    private void LiberaVars()
    {
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd)
        {
            // The cast result is discarded; BorraAct removes the current element, and the loop
            // runs until the iterator reaches the end.
            _ = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            m_ListaSubInterfaces_Iter.BorraAct();
        }
        m_ListaSubInterfaces_Iter.End();
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            _ = (CBatchUsuario)m_ListaBatchs_Iter;
            m_ListaBatchs_Iter.BorraAct();
        }
        m_ListaBatchs_Iter.End();
        m_pSubInterfazMultiple = null;
        m_pTerminal = null;
        m_pCursorInterrogacion = null;
        m_pDescPosCursor = null;
        m_pSubInterfazChusma = null;
        m_pGestorSonidosESA = null;
        m_pGestorGruposAliados = null;
        if (m_pRandom != null)
        {
            m_pRandom.End();
        }
        m_pRandom = null;
        QuitarFlechaDir();
        LiberaElementosAdicionales();
    }

    /// <summary>
    /// Builds one sub-interface from an entry whose first child names its kind and whose second
    /// child holds its settings. MOCHILA creates a batch from TOKEN, then a backpack sub-interface
    /// with its five controls, and links the two. CHUSMA creates the shared chusma sub-interface
    /// with one control, and any other kind returns 1 and fails Init.
    /// </summary>
    private int CreaSubInterfaz(int iDueno, CMsb pmsbSubInterfaz)
    {
        int result = 1;
        if (pmsbSubInterfaz != null)
        {
            CMsb byIndex = pmsbSubInterfaz.GetByIndex(0);
            if (byIndex != null)
            {
                string strA = byIndex.GetStr();
                if (Base.stricmp(strA, "MOCHILA") == 0)
                {
                    CMsb byIndex2 = pmsbSubInterfaz.GetByIndex(1);
                    string token = byIndex2.FindKeyedStr("TOKEN", "");
                    CBatchUsuario cBatchUsuario = new CBatchUsuario();
                    // The batch must initialise and register before the sub-interface is built; if
                    // it fails, no sub-interface is created.
                    if (cBatchUsuario != null && cBatchUsuario.Init(token) == 0 && AddBatch(cBatchUsuario) == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        cBatchUsuario = null;
                    }
                    if (result == 0)
                    {
                        CSubInterfazMochila cSubInterfazMochila = new CSubInterfazMochila();
                        if (cSubInterfazMochila != null && cSubInterfazMochila.Init(iDueno, byIndex2) == 0 && AddSubInterfaz(cSubInterfazMochila) == 0 && CreaControlesMochila(iDueno) == 0)
                        {
                            cSubInterfazMochila.LigaBatch(cBatchUsuario);
                            result = 0;
                        }
                        else
                        {
                            cSubInterfazMochila = null;
                        }
                    }
                }
                else if (Base.stricmp(strA, "CHUSMA") == 0)
                {
                    // The chusma sub-interface is stored on its own and not added to
                    // m_ListaSubInterfaces.
                    m_pSubInterfazChusma = new CSubInterfazChusma();
                    if (m_pSubInterfazChusma != null && m_pSubInterfazChusma.Init(iDueno, pmsbSubInterfaz.GetByIndex(1)) == 0)
                    {
                        if (m_Modo == TModo.M_PC)
                        {
                            result = CreaControl(iDueno, ElementTable.TABLA_CHUSMA, IdElem.Val.ELEM_MOCHILA_CHUSMA);
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The multiple sub-interface is initialised with the whole mission description and gets one
    /// backpack control under its owner id.
    /// </summary>
    private int CreaSubInterfazMultiple(int iDueno, CMsb pMsb)
    {
        int result = 1;
        m_pSubInterfazMultiple = new CSubInterfazMultiple();
        if (m_pSubInterfazMultiple != null)
        {
            result = m_pSubInterfazMultiple.Init(iDueno, pMsb);
            if (result == 0 && m_Modo == TModo.M_PC)
            {
                result = CreaControl(iDueno, ElementTable.TABLA_MULTI, IdElem.Val.ELEM_MOCHILA);
            }
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Registers the five backpack controls; the &amp;&amp; chain stops at the first failure and
    /// returns 1.
    /// </summary>
    private int CreaControlesMochila(int iDueno)
    {
        int result = 0;
        if (m_Modo == TModo.M_PC)
        {
            result = ((CreaControl(iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_MOCHILA) == 0 && CreaControl(iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_MOCHILAARMAS) == 0 && CreaControl(iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_MOCHILAACTUAR) == 0 && CreaControl(iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_MOCHILASOLTAR) == 0 && CreaControl(iDueno, ElementTable.TABLA_SUBI, IdElem.Val.ELEM_MOCHILAACCION) == 0) ? 0 : 1);
        }
        return result;
    }

    /// <summary>
    /// Rebuilds both control-state tables from slot 0 on each Run. Supra items, then faces, go to
    /// owner 0, and the active sub-interface fills its own table for its own owner; the indices end
    /// as the counts of filled slots.
    /// </summary>
    private void CreaTablaVisualizacionInterfaz()
    {
        uint pIndex = 0u;
        uint pIndex2 = 0u;
        ActualizaVisualizacionElementosSupra(ref pIndex, m_TablaControlesSupra);
        ActualizaVisualizacionCaras(ref pIndex, m_TablaControlesSupra);
        if (m_Modo == TModo.M_PC && m_pSubInterfazActivo != null)
        {
            m_pSubInterfazActivo.RellenaTablaVisualizacionSubInterfaz(ref pIndex2, m_TablaControlesSubInterfazActivo);
            m_pTerminal.ProcesaTablaEstadoControles(m_pSubInterfazActivo.GetDueno(), m_TablaControlesSubInterfazActivo, (int)pIndex2);
        }
        m_pTerminal.ProcesaTablaEstadoControles(0, m_TablaControlesSupra, (int)pIndex);
    }

    /// <summary>
    /// Fills the supra entries. After a mode change, two extra entries unlight the old mode button
    /// and light the new one. Then come the notebook, global play, path and collection items,
    /// followed by one entry per additional element. Setting m_EstadoAnterior here consumes the
    /// change, so the pair is emitted for one Run only.
    /// </summary>
    private void ActualizaVisualizacionElementosSupra(ref uint puIndex, TEstadoControl[] aControles)
    {
        if (m_EstadoAnterior != m_Estado)
        {
            IdElem.Val idElemModo = IdElem.Val.ELEM_NULO;
            switch (m_EstadoAnterior)
            {
                case TEstado.LIBRETA_ACTIVA:
                    idElemModo = IdElem.Val.ELEM_MAPA;
                    break;
                case TEstado.CAMARA_ACTIVA:
                    // The camera button is not unlit when camera mode is left under keyboard
                    // control.
                    if (!m_bIniciadoControlPorTeclas)
                    {
                        idElemModo = IdElem.Val.ELEM_CAMARA;
                    }
                    break;
                case TEstado.OJO_ACTIVO:
                    idElemModo = IdElem.Val.ELEM_OJO;
                    break;
                case TEstado.INTERROGACION_ACTIVA:
                    idElemModo = IdElem.Val.ELEM_INTERROGACION;
                    break;
            }
            if (idElemModo != IdElem.Val.ELEM_NULO)
            {
                aControles[puIndex++].SetItem(idElemModo, _bDisponible: true, _bIluminado: false, _bBloqueado: false, -1, -1, _bNumRojo: false);
            }
            idElemModo = IdElem.Val.ELEM_NULO;
            switch (m_Estado)
            {
                case TEstado.LIBRETA_ACTIVA:
                    idElemModo = IdElem.Val.ELEM_MAPA;
                    break;
                case TEstado.CAMARA_ACTIVA:
                    idElemModo = IdElem.Val.ELEM_CAMARA;
                    break;
                case TEstado.OJO_ACTIVO:
                    idElemModo = IdElem.Val.ELEM_OJO;
                    break;
                case TEstado.INTERROGACION_ACTIVA:
                    idElemModo = IdElem.Val.ELEM_INTERROGACION;
                    break;
            }
            if (idElemModo != IdElem.Val.ELEM_NULO)
            {
                aControles[puIndex++].SetItem(idElemModo, _bDisponible: true, _bIluminado: true, _bBloqueado: false, -1, -1, _bNumRojo: false);
            }
        }
        aControles[puIndex++].SetItem(IdElem.Val.ELEM_LIBRETA, m_Estado == TEstado.LIBRETA_ACTIVA, _bIluminado: false, _bBloqueado: false, -1, -1, _bNumRojo: false);
        aControles[puIndex++].SetItem(IdElem.Val.ELEM_PLAYBATCHGLOBAL, HayAlgunBatchGrabado(), TodosLosBatchEstanEjecutando(), _bBloqueado: false, -1, -1, _bNumRojo: false);
        aControles[puIndex++].SetItem(IdElem.Val.ELEM_CAMINO, CalculaSiapareceBotonCamino(), _bIluminado: false, CalculaSiBloqueoCamino(), -1, -1, _bNumRojo: false);
        aControles[puIndex++].SetItem(IdElem.Val.ELEM_COLECCIONARIO, Globals.g_pJuego.GetColeccionario().HayColeccionario(), _bIluminado: false, _bBloqueado: false, -1, -1, _bNumRojo: false);
        m_EstadoAnterior = m_Estado;
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            if (tElemAdicionalSupra.IdElem == IdElem.Val.ELEM_CONTADOR)
            {
                int pIMins = 0;
                int pISegs = 0;
                int pIDecs = 0;
                // The counter shows only while the game timer reports values and the element is
                // active; after it has been activated once, any Run in which it is not visible
                // calls FinalizaContadorSupra again.
                bool contadorVisible = Globals.g_pJuego.GetValoresContadorSupra(ref pIDecs, ref pISegs, ref pIMins) && tElemAdicionalSupra.bActivo;
                aControles[puIndex++].SetContador(IdElem.Val.ELEM_CONTADOR, contadorVisible, pIDecs, pISegs, pIMins, tElemAdicionalSupra.bMuestraMins);
                if (!contadorVisible && tElemAdicionalSupra.bElemYaActivado)
                {
                    Globals.g_pJuego.FinalizaContadorSupra();
                }
            }
            else
            {
                // An element is highlighted while its own cursor is armed.
                bool bMarcado = m_IdElemAdicionalActivo == tElemAdicionalSupra.IdElem && m_bHayCursorElementoAdicional;
                aControles[puIndex++].SetItem(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo, bMarcado, tElemAdicionalSupra.bBloqueado, -1, -1, _bNumRojo: false);
            }
            m_ListaElemsAdicionales_Iter++;
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    /// <summary>
    /// Builds one face entry per list sub-interface, in list order. A face is marked when its
    /// character is in the active group, or when its sub-interface is the single selection, which
    /// also records the selected face. Manageable or dead-or-dying characters get an available
    /// face, and others get an unavailable, unlit one. The last entry makes the selected-face
    /// button available only for a single list ally.
    /// </summary>
    private void ActualizaVisualizacionCaras(ref uint puIndex, TEstadoControl[] aControles)
    {
        CLinkedListPtr<CBicho> cLinkedListPtr = ((m_pSubInterfazActivo == m_pSubInterfazMultiple) ? m_pSubInterfazMultiple.GetListaBichosSeleccionados() : null);
        IdElem.Val idCaraSeleccionada = IdElem.Val.ELEM_NULO;
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd)
        {
            CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            IdElem.Val idCara = IdElem.Val.ELEM_NULO;
            switch (cSubInterfaz.GetId())
            {
                case IdAliado.Val.ID_COMANDO:
                    idCara = IdElem.Val.ELEM_CARACOMANDO;
                    break;
                case IdAliado.Val.ID_ARTIFICIERO:
                    idCara = IdElem.Val.ELEM_CARAARTIFICIERO;
                    break;
                case IdAliado.Val.ID_FRANCOTIRADOR:
                    idCara = IdElem.Val.ELEM_CARAFRANCOTIRADOR;
                    break;
                case IdAliado.Val.ID_CONDUCTOR:
                    idCara = IdElem.Val.ELEM_CARACONDUCTOR;
                    break;
                case IdAliado.Val.ID_LANCHERO:
                    idCara = IdElem.Val.ELEM_CARALANCHERO;
                    break;
                case IdAliado.Val.ID_ESPIA:
                    idCara = IdElem.Val.ELEM_CARAESPIA;
                    break;
                case IdAliado.Val.ID_NATACHA:
                    idCara = IdElem.Val.ELEM_CARANATACHA;
                    break;
                case IdAliado.Val.ID_RATERO:
                    idCara = IdElem.Val.ELEM_CARARATERO;
                    break;
                case IdAliado.Val.ID_WHISKY:
                    idCara = IdElem.Val.ELEM_CARAWHISKY;
                    break;
                case IdAliado.Val.ID_WILSON:
                    idCara = IdElem.Val.ELEM_CARAWILSON;
                    break;
            }
            bool bMarcado = false;
            CBicho bicho = cSubInterfaz.GetBicho();
            if (m_pSubInterfazActivo != null)
            {
                // In a group, the marking test walks the selected list once for each face.
                if (cLinkedListPtr != null)
                {
                    m_CBicho_Iter.Set(cLinkedListPtr);
                    while (!m_CBicho_Iter.IsAtEnd && !bMarcado)
                    {
                        bMarcado = bicho == (CBicho)m_CBicho_Iter;
                        m_CBicho_Iter++;
                    }
                    m_CBicho_Iter.End();
                }
                else if (cSubInterfaz == m_pSubInterfazActivo)
                {
                    bMarcado = true;
                    idCaraSeleccionada = idCara;
                }
            }
            if (bicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE) || bicho.EstaMuertoOMuriendo())
            {
                aControles[puIndex++].SetCara(idCara, _bDisponible: true, bMarcado, !bicho.EstaMuertoOMuriendo(), (int)bicho.GetPorcentajeVida(), cSubInterfaz.GetId(), Misc.GetAspectoFacialPorBicho(cSubInterfaz.GetBicho()));
            }
            else
            {
                aControles[puIndex++].SetCara(idCara, _bDisponible: false, _bIluminado: false, !bicho.EstaMuertoOMuriendo(), (int)bicho.GetPorcentajeVida(), cSubInterfaz.GetId(), Misc.GetAspectoFacialPorBicho(cSubInterfaz.GetBicho()));
            }
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        aControles[puIndex++].SetItem(IdElem.Val.ELEM_CARASELECCIONADA, (idCaraSeleccionada != IdElem.Val.ELEM_NULO) ? true : false, _bIluminado: false, _bBloqueado: false, -1, -1, _bNumRojo: false);
    }

    /// <summary>
    /// Returns 0 when the list accepted the insertion and 1 otherwise.
    /// </summary>
    private int AddSubInterfaz(CSubInterfaz pSubInterfaz)
    {
        int result = 0;
        if (!m_ListaSubInterfaces.Inserta(pSubInterfaz))
        {
            result = 1;
        }
        return result;
    }

    private int BorraSubInterfaz(CSubInterfaz pSubInterfaz)
    {
        int result = 0;
        if (!m_ListaSubInterfaces.Saca(pSubInterfaz))
        {
            result = 1;
        }
        return result;
    }

    private int AddBatch(CBatchUsuario pBatch)
    {
        int result = 0;
        if (!m_ListaBatchs.Inserta(pBatch))
        {
            result = 1;
        }
        return result;
    }

    private int BorraBatch(CBatchUsuario pBatch)
    {
        int result = 0;
        if (!m_ListaBatchs.Saca(pBatch))
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// True when at least one batch has orders; the walk covers the whole list.
    /// </summary>
    private bool HayAlgunBatchGrabado()
    {
        bool result = false;
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            CBatchUsuario cBatchUsuario = (CBatchUsuario)m_ListaBatchs_Iter;
            result = result || cBatchUsuario.CompruebaTieneOrdenes();
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
        return result;
    }

    /// <summary>
    /// True when every batch with orders is running. Batches without orders count as running, so an
    /// empty list, or one without orders, gives true.
    /// </summary>
    private bool TodosLosBatchEstanEjecutando()
    {
        bool result = true;
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            CBatchUsuario cBatchUsuario = (CBatchUsuario)m_ListaBatchs_Iter;
            result = result && (!cBatchUsuario.CompruebaTieneOrdenes() || cBatchUsuario.CompruebaEstaEjecutando());
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
        return result;
    }

    /// <summary>
    /// Calls Play on every batch.
    /// </summary>
    private void LanzaTodosLosBatch()
    {
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            ((CBatchUsuario)m_ListaBatchs_Iter).Play();
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
    }

    /// <summary>
    /// Stops only the batches that are running.
    /// </summary>
    private void ParaTodosLosBatch()
    {
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            CBatchUsuario cBatchUsuario = (CBatchUsuario)m_ListaBatchs_Iter;
            if (cBatchUsuario.CompruebaEstaEjecutando())
            {
                cBatchUsuario.Stop();
            }
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
    }

    /// <summary>
    /// Makes pSubInterfaz the active one without deactivating the previous one. The first activated
    /// single character that lies in the viewer's scenario is remembered as the previous character
    /// and allowed to update the camera. Activation also resets both face requests, enables the
    /// owner's controls, stops the viewer following and returns the mode to NEUTRO. It then sets
    /// the selection kind, shows groups 3, 5 and 6, reinserts a dramatic window when the character
    /// looks through a transfer, and tells Unity which character is selected.
    /// </summary>
    public void ActivaSubInterfaz(CSubInterfaz pSubInterfaz)
    {
        if (m_pBichoSubInterfazAnterior == null && pSubInterfaz != m_pSubInterfazMultiple && pSubInterfaz != m_pSubInterfazChusma)
        {
            TDescriptorPosicion descPos_INSTANCE = pSubInterfaz.GetBicho().GetDescPos_INSTANCE();
            if (pSubInterfaz.GetBicho().GetBichoHabitaculoEnElQueEsta() != null)
            {
                descPos_INSTANCE.CopyFrom(pSubInterfaz.GetBicho().GetBichoHabitaculoEnElQueEsta().GetpDescPos());
            }
            if (Misc.TestPosicionEnMismoEscenarioQueVisorSel(descPos_INSTANCE))
            {
                m_pBichoSubInterfazAnterior = pSubInterfaz.GetBicho();
                pSubInterfaz.PuedesActualizarCamara();
            }
        }
        m_pSubInterfazActivo = pSubInterfaz;
        IniValoresAnimacionCara(m_tCaraSolicitada, -1, -1, -1, bForzar: true);
        IniValoresAnimacionCara(m_tCaraSolicitadaAnterior, -1, -1, -1, bForzar: true);
        pSubInterfaz.Activa();
        m_pTerminal.ActivaDesactivaDueno(m_pSubInterfazActivo.GetDueno(), bActiva: true);
        Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
        m_EstadoAnterior = m_Estado;
        m_Estado = TEstado.NEUTRO;
        if (m_pSubInterfazChusma != null && m_pSubInterfazActivo == m_pSubInterfazChusma)
        {
            m_EstadoSeleccion = TEstadoSeleccion.CHUSMA_SEL;
        }
        else if (m_pSubInterfazMultiple != null && m_pSubInterfazActivo == m_pSubInterfazMultiple)
        {
            m_EstadoSeleccion = TEstadoSeleccion.MULTI_SEL;
        }
        else
        {
            m_EstadoSeleccion = TEstadoSeleccion.ALIADO_SEL;
        }
        m_bGrupoMochilaMostrado = true;
        m_bGrupoGlobalMostrado = true;
        m_bGrupoActivadoresMostrado = true;
        m_pTerminal.MuestraOculta(3, m_bGrupoPrincipalMostrado && m_bGrupoMochilaMostrado);
        m_pTerminal.MuestraOculta(5, m_bGrupoPrincipalMostrado && m_bGrupoGlobalMostrado);
        m_pTerminal.MuestraOculta(6, m_bGrupoPrincipalMostrado && m_bGrupoActivadoresMostrado);
        m_pTerminal.MuestraOculta(7, m_bGrupoPrincipalMostrado && m_bGrupoElemsAdicionalesMostrado);
        CBicho bicho = pSubInterfaz.GetBicho();
        CGestorVentanaDramatica.TUsoVD tUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_NULO;
        if (bicho != null)
        {
            TInfoAliado infoAliado = bicho.GetInfoAliado();
            if (infoAliado != null)
            {
                // The first non-null transfer in this order picks the dramatic window use:
                // prismaticos, cotilleo, apunto a distancia, apunto.
                if (infoAliado.pTransferPorElQueMiroConPrismaticos != null)
                {
                    tUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_PRISMATICOS;
                }
                else if (infoAliado.pTransferPorElQueCotilleo != null)
                {
                    tUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_COTILLEO;
                }
                else if (infoAliado.pTransferPorElQueApuntoADistancia != null)
                {
                    tUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA;
                }
                else if (infoAliado.pTransferPorElQueApunto != null)
                {
                    tUsoVD = CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO;
                }
            }
        }
        if (bicho != null && tUsoVD != CGestorVentanaDramatica.TUsoVD.UVD_NULO)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().InsertaComoPrimeroSiExiste(bicho, tUsoVD);
        }
        if (bicho != null)
        {
            IdAliado.Val idAliadoPorBicho = IdAliado.GetIdAliadoPorBicho(bicho);
            if (idAliadoPorBicho != IdAliado.Val.ID_NULO)
            {
                GameToUnity.SelectCharacter(idAliadoPorBicho, bicho);
            }
        }
    }

    private void DesactivaSubInterfaz()
    {
        if (m_pSubInterfazActivo != null)
        {
            if (Globals.g_pJuego.IsRatonEnModoRelativo() && !Globals.g_pJuego.HayQueSimularRatonNormalConRelativo() && m_pSubInterfazActivo.GetBicho() != null && m_pSubInterfazActivo.GetBicho().GetInfoAliado() != null)
            {
                TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
                tOrdenUsuario.RellenaValoresPorDefecto();
                tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE;
                m_pSubInterfazActivo.MandaOrden(tOrdenUsuario);
            }
            m_bIniciadoControlPorTeclas = false;
            m_pBichoSubInterfazAnterior = m_pSubInterfazActivo.GetBicho();
            m_pTerminal.ActivaDesactivaDueno(m_pSubInterfazActivo.GetDueno(), bActiva: false);
            m_pSubInterfazActivo.Desactiva();
            if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
            {
                m_pSubInterfazMultiple.VaciaListaBichos();
            }
            Globals.g_pJuego.ActivaDesactivaScrollPorTeclas(bActiva: true);
            Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
            m_bIniciadoControlPorTeclas = false;
            m_pSubInterfazActivo = null;
            m_EstadoSeleccion = TEstadoSeleccion.SIN_SELECCION;
            m_bGrupoMochilaMostrado = false;
            m_bGrupoActivadoresMostrado = false;
            m_bGrupoGlobalMostrado = false;
            m_pTerminal.MuestraOculta(3, m_bGrupoPrincipalMostrado && m_bGrupoMochilaMostrado);
            m_pTerminal.MuestraOculta(5, m_bGrupoPrincipalMostrado && m_bGrupoGlobalMostrado);
            m_pTerminal.MuestraOculta(6, m_bGrupoPrincipalMostrado && m_bGrupoActivadoresMostrado);
            m_pTerminal.MuestraOculta(7, m_bGrupoPrincipalMostrado && m_bGrupoElemsAdicionalesMostrado);
        }
    }

    /// <summary>
    /// Switches the selection. centrar decides whether to centre; fueraDeVista is set when the new character
    /// lies outside the view; borrarHistorial clears the group history.
    /// </summary>
    private void CompruebaCambiaSubInterfazActivo(CSubInterfaz pSubInterfazSel, bool bCentrarVisor = false, bool bSeleccionPorNumero = false)
    {
        bool centrar = true;
        bool fueraDeVista = false;
        bool borrarHistorial = false;
        if (pSubInterfazSel != null)
        {
            if (m_pSubInterfazActivo != null)
            {
                if (m_pSubInterfazActivo != pSubInterfazSel)
                {
                    DesactivaSubInterfaz();
                    ActivaSubInterfaz(pSubInterfazSel);
                    centrar = false;
                    borrarHistorial = true;
                    m_bIniciadoControlPorTeclas = false;
                    if (!bSeleccionPorNumero && !Globals.g_pGestorAplicacion.UsaInterfazConsolas())
                    {
                        fueraDeVista = CompruebaCambioDeCamaraPorSeleccionAliadoEnDramatica(pSubInterfazSel);
                    }
                }
                else if (m_pSubInterfazActivo == m_pSubInterfazChusma)
                {
                    ActivaSubInterfaz(pSubInterfazSel);
                }
                else if (m_pSubInterfazActivo.CompruebaEstaControladoPorTeclado())
                {
                    centrar = false;
                    borrarHistorial = true;
                }
            }
            else
            {
                ActivaSubInterfaz(pSubInterfazSel);
                centrar = m_pSubInterfazActivo.CompruebaEstaControladoPorTeclado();
                borrarHistorial = true;
                if (!bSeleccionPorNumero && !Globals.g_pGestorAplicacion.UsaInterfazConsolas())
                {
                    fueraDeVista = CompruebaCambioDeCamaraPorSeleccionAliadoEnDramatica(pSubInterfazSel);
                }
            }
        }
        int escenarioCamara = -1;
        if ((centrar || fueraDeVista) && GetBichoSubInterfazAnterior() != null)
        {
            CBicho bichoHabitaculoEnElQueEsta = GetBichoSubInterfazAnterior().GetBichoHabitaculoEnElQueEsta();
            if (bichoHabitaculoEnElQueEsta != null)
            {
                escenarioCamara = bichoHabitaculoEnElQueEsta.GetpDescPos().pSector.GetIndiceEscenario();
            }
            else if (GetBichoSubInterfazAnterior().GetTransferPorElQueMiro() != null && Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != GetBichoSubInterfazAnterior().m_nEscenario)
            {
                escenarioCamara = GetBichoSubInterfazAnterior().GetDummy().GetEscenario();
            }
            else
            {
                escenarioCamara = GetBichoSubInterfazAnterior().GetpDescPos().pSector.GetIndiceEscenario();
            }
        }
        if (m_pSubInterfazActivo != null)
        {
            m_pSubInterfazActivo.Flashea();
            ActualizaTargetCursor();
            if (m_pSubInterfazActivo != m_pSubInterfazMultiple && (bCentrarVisor || fueraDeVista))
            {
                CBicho bicho = m_pSubInterfazActivo.GetBicho();
                if (bicho != null && (centrar || fueraDeVista))
                {
                    m_pBichoSobreElQueEstaLaCamara = m_pSubInterfazActivo.GetBicho();
                    Misc.CentraCamaraEnBicho(bicho, escenarioCamara);
                    if (m_pBichoSobreElQueEstaLaCamara != m_pSubInterfazActivo.GetBicho())
                    {
                        m_pSubInterfazActivo.Reactiva();
                    }
                }
            }
        }
        if (borrarHistorial)
        {
            m_pGestorGruposAliados.BorraHistorial();
        }
    }

    private CSubInterfaz BuscaSubInterfazPorId(IdAliado.Val Id)
    {
        CSubInterfaz result = null;
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd && result == null)
        {
            CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            if (cSubInterfaz.GetId() == Id)
            {
                result = cSubInterfaz;
            }
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        return result;
    }

    private void CompruebaBichosSeleccionados()
    {
        m_pSubInterfazActivo.CompruebaBichosSeleccionados();
    }

    private void CompruebaEliminaBicho(CBicho pBicho)
    {
        if (Globals.g_pGestorAplicacion.IsDeveloper() && pBicho.GetTipoBando() == 1u && !pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
        {
            pBicho.RecibeMensaje(2, null);
            pBicho.GetFlags().Set(1u);
            pBicho.SetPintable(bPintable: false);
            Globals.g_pMundo.SacaBichoDeListas(pBicho, 511u, true);
            Globals.g_pMundo.DesactivaVistaInteresanteALoBestia(pBicho);
            if (Globals.g_pMundo.GetIntendencia() != null)
            {
                Globals.g_pMundo.GetIntendencia().EVI_BichoDestruido(pBicho);
            }
        }
    }

    private void CompruebaModifKey()
    {
        m_bSHIFTPulsado = false;
        m_bCONTROLPulsado = false;
        m_bALTPulsado = false;
        m_bCursorEngancheActivo = false;
        if (!m_bRequeridoCursorDebug)
        {
            m_bCursorDebugActivo = false;
        }
        if (m_Estado == TEstado.CAMARA_ACTIVA && !m_bCamaraPulsada)
        {
            m_Estado = TEstado.NEUTRO;
        }
        if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_SENSIBLE))
        {
            m_bSHIFTPulsado = true;
        }
        if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_ARMAS))
        {
            m_bCONTROLPulsado = true;
        }
        if (GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_CAMARA))
        {
            m_bALTPulsado = true;
        }
        if (!m_bSHIFTPulsado && (m_bALTPulsado || GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_CAMARA_LEFT) || GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_CAMARA_RIGHT)))
        {
            m_bCursorEngancheActivo = true;
        }
    }

    private void CompruebaEstadoTeclas()
    {
        m_bSHIFTPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_SENSIBLE);
        m_bCONTROLPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_ARMAS);
        m_bENTERPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_VISTA_A) || GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_VISTA_B);
        m_bALTPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_CAMARA);
        m_bFlashearObjetosPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_FLASHEAR_OBJETOS);
        m_bFlashearEnemigosPulsado = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_FLASHEAR_ENEMIGOS);
        if (m_bFlashearObjetosPulsado)
        {
            Globals.g_pJuego.FlagsFlash_Set(3u);
        }
        else
        {
            Globals.g_pJuego.FlagsFlash_Clear(3u);
        }
        if (m_bFlashearEnemigosPulsado)
        {
            Globals.g_pJuego.FlagsFlash_Set(4u);
        }
        else
        {
            Globals.g_pJuego.FlagsFlash_Clear(4u);
        }
        m_bJVKeyGiroInteriorPulsada = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_CURSOR_GIRA_INTERIOR);
        if (m_bENTERPulsado)
        {
            if (m_Estado == TEstado.NEUTRO)
            {
                m_Estado = TEstado.OJO_ACTIVO;
            }
        }
        else if (m_Estado == TEstado.OJO_ACTIVO && !m_bOjoPulsado)
        {
            m_Estado = TEstado.NEUTRO;
        }
        if (m_pDescPosCursor != null && m_pSubInterfazActivo != null)
        {
            m_pSubInterfazActivo.SetCONTROLPulsado(m_bCONTROLPulsado, m_bCursorEnVisor, m_pDescPosCursor);
            m_pSubInterfazActivo.SetENTERPulsado(m_bENTERPulsado, m_bCursorEnVisor, m_pDescPosCursor);
            m_pSubInterfazActivo.SetSHIFTPulsado(m_bSHIFTPulsado, m_bCursorEnVisor, m_pDescPosCursor);
        }
        CompruebaModifKey();
    }

    private void ActualizaTargetCursor()
    {
        bool flashear = false;
        if (ObtenerDescPosCursor(m_TDescPosicionCursor_temp) == 0 && m_TDescPosicionCursor_temp.pBichoBajoCursor != null)
        {
            flashear = (m_pSubInterfazActivo == null) || ((m_pSubInterfazActivo != m_pSubInterfazMultiple) ? ((m_pSubInterfazActivo.GetBicho() != m_TDescPosicionCursor_temp.pBichoBajoCursor) ? true : false) : (!m_pSubInterfazMultiple.CompruebaEstaSeleccionado(m_TDescPosicionCursor_temp.pBichoBajoCursor)));
        }
        if (!flashear)
        {
            EliminaBichoTargetCursor();
        }
        else if (m_TDescPosicionCursor_temp.pBichoBajoCursor != m_pBichoTargetCursor)
        {
            EliminaBichoTargetCursor();
            m_pBichoTargetCursor = m_TDescPosicionCursor_temp.pBichoBajoCursor;
            m_pBichoTargetCursor.FlagsFlash_Set(CBicho.TFlagsFlasheo.FL_FLASHEABLE_TARGET);
        }
    }

    private void EliminaBichoTargetCursor()
    {
        if (m_pBichoTargetCursor != null)
        {
            m_pBichoTargetCursor.FlagsFlash_Clear(CBicho.TFlagsFlasheo.FL_FLASHEABLE_TARGET);
            m_pBichoTargetCursor = null;
        }
    }

    private void CompruebaFlasheoDeBichoBajoCursor(TInfoEventoRaton pInfoPulsacion)
    {
        if (pInfoPulsacion != null)
        {
            TEvInput.TTipo tTipo = pInfoPulsacion.pEvInput.Tipo;
            if ((tTipo == TEvInput.TTipo.LEFTCLICK || tTipo == TEvInput.TTipo.LEFTDOUBLECLICK) && pInfoPulsacion.pDescPosCursor != null && pInfoPulsacion.pDescPosCursor.EsValida() && pInfoPulsacion.pDescPosCursor.pBichoBajoCursor != null)
            {
                pInfoPulsacion.pDescPosCursor.pBichoBajoCursor.FlasheaPorClick();
            }
        }
    }

    private int CargaSubInterfaces(ISavRW _pRW)
    {
        int pendientes = _pRW.savType(0);
        while (pendientes-- != 0)
        {
            CSubInterfazMochila cSubInterfazMochila = null;
            cSubInterfazMochila = new CSubInterfazMochila();
            cSubInterfazMochila.Serialise(_pRW);
            AddSubInterfaz(cSubInterfazMochila);
            CreaControlesMochila(cSubInterfazMochila.GetDueno());
        }
        CreaCaras();
        if (_pRW.savType(m_pSubInterfazMultiple != null))
        {
            m_pSubInterfazMultiple = new CSubInterfazMultiple();
            m_pSubInterfazMultiple.Serialise(_pRW);
            if (m_Modo == TModo.M_PC)
            {
                CreaControl(m_pSubInterfazMultiple.GetDueno(), ElementTable.TABLA_MULTI, IdElem.Val.ELEM_MOCHILA);
            }
        }
        if (_pRW.savType(m_pSubInterfazChusma != null))
        {
            m_pSubInterfazChusma = new CSubInterfazChusma();
            m_pSubInterfazChusma.Serialise(_pRW);
            if (m_Modo == TModo.M_PC)
            {
                CreaControl(m_pSubInterfazChusma.GetDueno(), ElementTable.TABLA_CHUSMA, IdElem.Val.ELEM_MOCHILA_CHUSMA);
            }
        }
        if (_pRW.savType(m_pSubInterfazActivo != null))
        {
            string strA = _pRW.savStandardSerialise("");
            if (Base.stricmp(strA, "MULTIPLE") == 0)
            {
                m_pSubInterfazActivo = m_pSubInterfazMultiple;
            }
            else if (Base.stricmp(strA, "CHUSMA") == 0)
            {
                m_pSubInterfazActivo = m_pSubInterfazChusma;
            }
            else
            {
                m_pSubInterfazActivo = null;
                m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
                while (!m_ListaSubInterfaces_Iter.IsAtEnd && m_pSubInterfazActivo == null)
                {
                    CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
                    if (Base.stricmp(cSubInterfaz.GetTokenString(), strA) == 0)
                    {
                        m_pSubInterfazActivo = cSubInterfaz;
                    }
                    m_ListaSubInterfaces_Iter++;
                }
                m_ListaSubInterfaces_Iter.End();
            }
            IniValoresAnimacionCara(m_tCaraSolicitada, -1, -1, -1, bForzar: true);
            IniValoresAnimacionCara(m_tCaraSolicitadaAnterior, -1, -1, -1, bForzar: true);
            m_pSubInterfazActivo.ActivaCirculoDeSeleccion();
            CBicho bicho = m_pSubInterfazActivo.GetBicho();
            if (bicho != null)
            {
                IdAliado.Val idAliadoPorBicho = IdAliado.GetIdAliadoPorBicho(bicho);
                if (idAliadoPorBicho != IdAliado.Val.ID_NULO)
                {
                    GameToUnity.SelectCharacter(idAliadoPorBicho, bicho);
                }
            }
        }
        return 0;
    }

    private int GrabaSubInterfaces(ISavRW _pRW)
    {
        int pValue = (int)m_ListaSubInterfaces.Cuenta();
        _pRW.savType(pValue);
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd)
        {
            ((CSubInterfaz)m_ListaSubInterfaces_Iter).Serialise(_pRW);
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        _pRW.savType(m_pSubInterfazMultiple != null);
        if (m_pSubInterfazMultiple != null)
        {
            m_pSubInterfazMultiple.Serialise(_pRW);
        }
        _pRW.savType(m_pSubInterfazChusma != null);
        if (m_pSubInterfazChusma != null)
        {
            m_pSubInterfazChusma.Serialise(_pRW);
        }
        _pRW.savType(m_pSubInterfazActivo != null);
        if (m_pSubInterfazActivo != null)
        {
            string pValue2 = m_pSubInterfazActivo.GetTokenString();
            _pRW.savStandardSerialise(pValue2);
        }
        return 0;
    }

    private int CargaBatchs(ISavRW _pRW)
    {
        int pendientes = _pRW.savType(0);
        while (pendientes-- != 0)
        {
            CBatchUsuario cBatchUsuario = new CBatchUsuario();
            cBatchUsuario.Serialise(_pRW);
            AddBatch(cBatchUsuario);
            CSubInterfaz cSubInterfaz = BuscaSubInterfazPorId(cBatchUsuario.GetId());
            if (cSubInterfaz != null)
            {
                cSubInterfaz.LigaBatch(cBatchUsuario);
            }
        }
        return 0;
    }

    private int GrabaBatchs(ISavRW _pRW)
    {
        int pValue = (int)m_ListaBatchs.Cuenta();
        _pRW.savType(pValue);
        m_ListaBatchs_Iter.Set(m_ListaBatchs);
        while (!m_ListaBatchs_Iter.IsAtEnd)
        {
            ((CBatchUsuario)m_ListaBatchs_Iter).Serialise(_pRW);
            m_ListaBatchs_Iter++;
        }
        m_ListaBatchs_Iter.End();
        return 0;
    }

    private int MiSav(ISavRW _pRW)
    {
        int result = 0;
        if (_pRW.IsWriting())
        {
            if (result == 0)
            {
                result = m_pTerminal.SavEx(_pRW, null);
            }
            if (result == 0)
            {
                result = GrabaSubInterfaces(_pRW);
            }
            if (result == 0)
            {
                result = GrabaBatchs(_pRW);
            }
        }
        else
        {
            m_pTerminal = new CTerminal();
            result = m_pTerminal.SavEx(_pRW, this);
            if (result == 0)
            {
                result = CargaSubInterfaces(_pRW);
            }
            if (result == 0)
            {
                result = m_pTerminal.CreaControl(0, ElementTable.TABLA_SUPRA, IdElem.Val.ELEM_CARASELECCIONADA);
            }
            if (result == 0)
            {
                result = CargaBatchs(_pRW);
            }
            if (result == 0 && m_Modo == TModo.M_PC)
            {
                m_pCursorInterrogacion = new COmniCursorInterrogacion();
                result = ((m_pCursorInterrogacion != null) ? 0 : 1);
            }
            if (result == 0 && m_Modo == TModo.M_PC)
            {
                result = m_pCursorInterrogacion.Init();
            }
            if (result == 0 && m_Modo == TModo.M_PC)
            {
                m_pCursorEspecial = CTablaCLS.FindCursorLogicoSimple(CLS.Val.CUR_ESPECIAL_S);
                result = ((m_pCursorEspecial != null) ? 0 : 1);
            }
            if (result == 0)
            {
                m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
                while (!m_ListaElemsAdicionales_Iter.IsAtEnd && result == 0)
                {
                    TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
                    if (tElemAdicionalSupra != null)
                    {
                        result = m_pTerminal.CreaControl(0, ElementTable.TABLA_SUPRA, tElemAdicionalSupra.IdElem);
                    }
                    m_ListaElemsAdicionales_Iter++;
                }
                m_ListaElemsAdicionales_Iter.End();
            }
            if (result == 0 && m_pTerminal != null)
            {
                m_pTerminal.NotificaFinCarga();
            }
            if (result == 0 && m_pSubInterfazActivo != null)
            {
                m_pTerminal.ActivaDesactivaDueno(m_pSubInterfazActivo.GetDueno(), bActiva: true);
            }
            if (result == 0 && m_pSubInterfazActivo != null)
            {
                if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
                {
                    m_EstadoSeleccion = TEstadoSeleccion.MULTI_SEL;
                }
                else if (m_pSubInterfazActivo == m_pSubInterfazChusma)
                {
                    m_EstadoSeleccion = TEstadoSeleccion.CHUSMA_SEL;
                }
                else
                {
                    m_EstadoSeleccion = TEstadoSeleccion.ALIADO_SEL;
                }
            }
            if (result == 0)
            {
                ToggleGrupoPrincipal();
                ToggleGrupoPrincipal();
            }
            if (result == 0)
            {
                m_pGestorSonidosESA = new CGestorSonidosESA();
                if (m_pGestorSonidosESA != null)
                {
                    m_pGestorSonidosESA.Init();
                }
                else
                {
                    result = 1;
                }
            }
            if (result == 0)
            {
                TablaAnimsCarasInterfaz.RellenaTablaCaras3D();
            }
            if (result == 0 && m_bHayCursorElementoAdicional)
            {
                m_pCursorElementoAdicional = CTablaCLS.FindCursorLogicoSimple(GetIdCursorDeIdElem(m_IdElemAdicionalActivo));
            }
        }
        if (result == 0 && _pRW.savType(m_pFlechaDir != null))
        {
            if (_pRW.IsReading())
            {
                m_pFlechaDir = new CChumi_AnimSimple();
            }
            m_pFlechaDir.Serialise(_pRW);
        }
        return result;
    }

    private int CreaCaras()
    {
        int result = 0;
        m_ListaSubInterfaces.BubbleSort(CompruebaSubInterfazVaAntesQue);
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd && result == 0)
        {
            CSubInterfaz cSubInterfaz = (CSubInterfaz)m_ListaSubInterfaces_Iter;
            IdElem.Val idElem = ElemsInterfaz.BuscaIdElemPorCadena("CARA" + cSubInterfaz.GetTokenString());
            result = CreaControl(0, ElementTable.TABLA_SUPRA, idElem);
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
        return result;
    }

    private static bool CompruebaSubInterfazVaAntesQue(CSubInterfaz pSubInterfazMochila1, CSubInterfaz pSubInterfazMochila2)
    {
        bool result = false;
        string pszTeclaExterna = pSubInterfazMochila1.GetTokenString();
        string pszTeclaExterna2 = pSubInterfazMochila2.GetTokenString();
        if (TInfoTeclado.CompruebaTeclaEsMayorQue(pszTeclaExterna, pszTeclaExterna2))
        {
            result = true;
        }
        return result;
    }

    private void ToggleGrupoPrincipal()
    {
        m_bGrupoPrincipalMostrado = !m_bGrupoPrincipalMostrado;
        m_pTerminal.MuestraOculta(4, m_bGrupoPrincipalMostrado);
        m_pTerminal.MuestraOculta(1, m_bGrupoPrincipalMostrado && m_bGrupoCarasMostrado);
        m_pTerminal.MuestraOculta(3, m_bGrupoPrincipalMostrado && m_bGrupoMochilaMostrado);
        m_pTerminal.MuestraOculta(5, m_bGrupoPrincipalMostrado && m_bGrupoGlobalMostrado);
        m_pTerminal.MuestraOculta(6, m_bGrupoPrincipalMostrado && m_bGrupoActivadoresMostrado);
        m_pTerminal.MuestraOculta(7, m_bGrupoPrincipalMostrado && m_bGrupoElemsAdicionalesMostrado);
    }

    private void LiberaElementosAdicionales()
    {
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd)
        {
            _ = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            m_ListaElemsAdicionales_Iter.BorraAct();
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    private void GestionaClickConCursorElemAdicional(TInfoEventoRaton pInfoPulsacion)
    {
        if (m_pCursorElementoAdicional != null)
        {
            m_pCursorElementoAdicional.EvVisor_ClickEnMundo(pInfoPulsacion, null);
        }
    }

    private CLS.Val GetIdCursorDeIdElem(IdElem.Val Elem)
    {
        CLS.Val result = CLS.Val.CUR_NULO_S;
        for (int i = 0; i < m_iNumCursoresElemAdicional; i++)
        {
            if (m_aCursorElemAdicional[i].IdElem == Elem)
            {
                result = m_aCursorElemAdicional[i].Cursor;
                i = m_iNumCursoresElemAdicional;
            }
        }
        return result;
    }

    public void ComprobarClickElementosAdicionales(IdElem.Val idElem)
    {
        if (idElem == IdElem.Val.ELEM_CONTADOR)
        {
            return;
        }
        m_ListaElemsAdicionales_IterTopLevel.Set(m_ListaElemsAdicionales);
        bool encontrado = false;
        while (!m_ListaElemsAdicionales_IterTopLevel.IsAtEnd && !encontrado)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_IterTopLevel;
            if (tElemAdicionalSupra.IdElem == idElem)
            {
                encontrado = true;
                if (tElemAdicionalSupra.EventoQueLanza != 0)
                {
                    CSubInterfaz primero = m_ListaSubInterfaces.GetPrimero();
                    if (primero != null)
                    {
                        TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
                        tOrdenUsuario.RellenaValoresPorDefecto();
                        tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_EVENTO;
                        tOrdenUsuario.u.Evento = tElemAdicionalSupra.EventoQueLanza;
                        primero.MandaOrden(tOrdenUsuario);
                    }
                    tElemAdicionalSupra.bActivo = false;
                    GameToUnity.EnableHudExtension(tElemAdicionalSupra.IdElem, tElemAdicionalSupra.bActivo);
                }
                for (int i = 0; i < m_iNumCursoresElemAdicional; i++)
                {
                    if (tElemAdicionalSupra.IdElem != m_aCursorElemAdicional[i].IdElem)
                    {
                        continue;
                    }
                    m_pCursorElementoAdicional = CTablaCLS.FindCursorLogicoSimple(m_aCursorElemAdicional[i].Cursor);
                    m_bHayCursorElementoAdicional = true;
                    i = m_iNumCursoresElemAdicional;
                    m_IdElemAdicionalActivo = tElemAdicionalSupra.IdElem;
                    tElemAdicionalSupra.bActivo = true;
                    if (tElemAdicionalSupra.PosicionReferencia.pSector != null)
                    {
                        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
                        if (gestorVentanasVisor.GetVentanaVisorMundoPrincipalConRatonEncima().GetEscenario() != 0)
                        {
                            gestorVentanasVisor.CentrarEnMundo_Y_Escenario(tElemAdicionalSupra.PosicionReferencia.Posicion, tElemAdicionalSupra.PosicionReferencia.pSector.GetIndiceEscenario());
                        }
                    }
                }
            }
            m_ListaElemsAdicionales_IterTopLevel++;
        }
        m_ListaElemsAdicionales_IterTopLevel.End();
    }

    private void CompruebaCondicionDesbloqueoElementoAdicionalActiva()
    {
        m_ListaElemsAdicionales_Iter.Set(m_ListaElemsAdicionales);
        while (!m_ListaElemsAdicionales_Iter.IsAtEnd)
        {
            TElemAdicionalSupra tElemAdicionalSupra = (TElemAdicionalSupra)m_ListaElemsAdicionales_Iter;
            if (tElemAdicionalSupra.bBloqueado && Globals.g_pMundo.GetIntendencia().IsTrueCondicion(tElemAdicionalSupra.IdCondicionDesbloquea))
            {
                tElemAdicionalSupra.bBloqueado = false;
                GameToUnity.LockHudExtension(tElemAdicionalSupra.IdElem, aSetting: false);
            }
            m_ListaElemsAdicionales_Iter++;
        }
        m_ListaElemsAdicionales_Iter.End();
    }

    private void CompruebaControlPorTeclado()
    {
        if (m_pSubInterfazActivo.CompruebaEstaControladoPorTeclado())
        {
            if (!m_bIniciadoControlPorTeclas)
            {
                CBicho cBicho = null;
                cBicho = ((m_pSubInterfazActivo == m_pSubInterfazMultiple) ? m_pSubInterfazMultiple.GetListaBichosSeleccionados().GetPrimero() : m_pSubInterfazActivo.GetBicho());
                CBicho bichoHabitaculoEnElQueEsta = cBicho.GetBichoHabitaculoEnElQueEsta();
                if (bichoHabitaculoEnElQueEsta != null)
                {
                    cBicho = bichoHabitaculoEnElQueEsta;
                }
                else if (cBicho.GetVehiculoInteriorEnElQueEsta() != null)
                {
                    cBicho = cBicho.GetVehiculoInteriorEnElQueEsta();
                }
                Globals.g_pJuego.ActivaDesactivaScrollPorTeclas(bActiva: false);
                Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(cBicho, bPintarDibujitoCamara: true);
                m_bIniciadoControlPorTeclas = true;
            }
            m_pPasajeroAscensor = null;
        }
        else if (m_bIniciadoControlPorTeclas)
        {
            Globals.g_pJuego.ActivaDesactivaScrollPorTeclas(bActiva: true);
            Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
            m_bIniciadoControlPorTeclas = false;
        }
        else if (m_pSubInterfazActivo != null && m_pSubInterfazActivo != m_pSubInterfazMultiple && m_pSubInterfazActivo != m_pSubInterfazChusma)
        {
            CBicho bicho = m_pSubInterfazActivo.GetBicho();
            if (bicho == null)
            {
                return;
            }
            CBicho bichoHabitaculoEnElQueEsta2 = bicho.GetBichoHabitaculoEnElQueEsta();
            if (bichoHabitaculoEnElQueEsta2 != null)
            {
                if (bichoHabitaculoEnElQueEsta2.GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS && m_pPasajeroAscensor != bicho)
                {
                    if (m_pPasajeroAscensor != null)
                    {
                        Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                    }
                    Globals.g_pJuego.GetGestorVentanasVisor().VisorSigueABicho(bichoHabitaculoEnElQueEsta2, bPintarDibujitoCamara: true);
                    m_pPasajeroAscensor = bicho;
                }
            }
            else if (m_pPasajeroAscensor != null)
            {
                Globals.g_pJuego.ActivaDesactivaScrollPorTeclas(bActiva: true);
                Globals.g_pJuego.GetGestorVentanasVisor().VisorCancelaSeguirOIr();
                m_pPasajeroAscensor = null;
            }
        }
    }

    private void CompruebaBloqueoVisor()
    {
        if (m_pBichoSobreElQueEstaLaCamara == null && m_pSubInterfazActivo != null && m_pSubInterfazActivo != m_pSubInterfazMultiple && m_pSubInterfazActivo != m_pSubInterfazChusma && m_pSubInterfazActivo.CompruebaVisorBloqueado())
        {
            m_pBichoSobreElQueEstaLaCamara = m_pSubInterfazActivo.GetBicho();
        }
    }

    private void Run_VentanaDramaticaEnTodosLosSubInterfaces()
    {
        m_ListaSubInterfaces_Iter.Set(m_ListaSubInterfaces);
        while (!m_ListaSubInterfaces_Iter.IsAtEnd)
        {
            ((CSubInterfaz)m_ListaSubInterfaces_Iter).Run_VentanaDramatica();
            m_ListaSubInterfaces_Iter++;
        }
        m_ListaSubInterfaces_Iter.End();
    }

    private void IniValoresAnimacionCara(TValoresAnimacionCara tAni, int Ids, int IdAni3DBase, int IdAni3DPuntual, bool bForzar)
    {
        tAni.Ids = Ids;
        tAni.IdAniBase = IdAni3DBase;
        tAni.IdAniPuntual = IdAni3DPuntual;
        tAni.ForzarBase = false;
        tAni.ForzarPuntual = false;
        tAni.iNumFramesBase = -1;
        tAni.iNumFramesPuntual = -1;
    }

    private bool EsMismaSecuencia(TValoresAnimacionCara tAni1, TValoresAnimacionCara tAni2)
    {
        if (tAni1.Ids == tAni2.Ids && tAni1.IdAniPuntual == tAni2.IdAniPuntual)
        {
            return tAni1.IdAniBase == tAni2.IdAniBase;
        }
        return false;
    }

    private bool CambiaCaraBase(TValoresAnimacionCara tAni1, TValoresAnimacionCara tAni2)
    {
        if (tAni1.Ids == tAni2.Ids)
        {
            return tAni1.IdAniBase != tAni2.IdAniBase;
        }
        return true;
    }

    private void SenyalaCaminoHaciaUltimoObjetivoConsultado()
    {
        QuitarFlechaDir();
        if (m_pSubInterfazActivo == null)
        {
            return;
        }
        int pIEscenarioDestino = 0;
        TVector3 pVCenter = default(TVector3);
        if (!CogerEscenarioYPosicionDeObjetivo(ref pIEscenarioDestino, ref pVCenter))
        {
            return;
        }
        CBicho bichoDeSubinterfazActivo = GetBichoDeSubinterfazActivo();
        TSector tSector = Globals.g_pMundo.GetMapaSectoresById(pIEscenarioDestino).FindSector(pVCenter);
        TVector3 tVector = ((bichoDeSubinterfazActivo != null) ? bichoDeSubinterfazActivo.GetPos() : TVector3.Zero);
        CFlagYVal cFlagYVal = new CFlagYVal();
        if (tSector != null && bichoDeSubinterfazActivo != null)
        {
            CAbstractPath cAbstractPath = new CAbstractPath();
            cAbstractPath.Init();
            cAbstractPath.Clear();
            PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(bichoDeSubinterfazActivo, cFlagYVal, 1919u);
            TDescriptorPosicion dp = new TDescriptorPosicion();
            TAngulo Angulo = default(TAngulo);
            if (RutasAAgua.RI_CalculaRutaIndicativa(bichoDeSubinterfazActivo, tVector, bichoDeSubinterfazActivo.GetSector(), pVCenter, tSector, cAbstractPath) != 1)
            {
                dp.CopyFrom(BuscaPosicionDePaso(cAbstractPath, ref Angulo));
            }
            else
            {
                dp.CopyFrom(BuscaPosicionDestino(ref Angulo, pVCenter, tSector));
            }
            if (dp.pSector != null)
            {
                CentrarCamara(dp, Angulo);
                PonerIndicadorDireccion(dp, Angulo);
            }
        }
    }

    private TDescriptorPosicion BuscaPosicionDePaso(CAbstractPath pAbstractPath, ref TAngulo pAngulo)
    {
        TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
        tDescriptorPosicion.pSector = null;
        tDescriptorPosicion.Posicion.z = (tDescriptorPosicion.Posicion.y = (tDescriptorPosicion.Posicion.x = 0f));
        int indiceNodo = 0;
        pAngulo.SetGrados(0f);
        // The body may jump indiceNodo forward, and the for increment still adds one after it.
        for (; tDescriptorPosicion.pSector == null && indiceNodo < (int)pAbstractPath.GetnNodes(); indiceNodo++)
        {
            indiceNodo = BuscarUltimaAparicionDeSectorEnCamino(pAbstractPath, indiceNodo);
            switch (pAbstractPath.GetpNode((uint)indiceNodo).enmType)
            {
                case TPathNode.TTipoNodo.NODO_ESCALA:
                    if (EsEscalaInterEscenario(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetPared(pAbstractPath.GetpNode((uint)indiceNodo).nParam).GetEscala()))
                    {
                        pAngulo.SetGrados(180f + pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetPared(pAbstractPath.GetpNode((uint)indiceNodo).nParam).GetEscala().GetAngulo().GetGrados());
                        tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromBicho(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetPared(pAbstractPath.GetpNode((uint)indiceNodo).nParam).GetEscala(), ref pAngulo));
                    }
                    break;
                case TPathNode.TTipoNodo.NODO_ACCESO_ESCALA:
                    {
                        CBicho accesoEscalaDeSector = GetAccesoEscalaDeSector(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector, pAbstractPath.GetpNode((uint)indiceNodo).nParam);
                        pAngulo.SetGrados(180f + accesoEscalaDeSector.GetAngulo().GetGrados());
                        tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromBicho(accesoEscalaDeSector, ref pAngulo));
                        break;
                    }
                case TPathNode.TTipoNodo.NODO_TRANSFER:
                    pAngulo.SetGrados(180f + pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetpTransfer().GetAngulo().GetGrados());
                    tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromBicho(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetpTransfer(), ref pAngulo));
                    break;
                case TPathNode.TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO:
                    if (indiceNodo > 0)
                    {
                        indiceNodo--;
                        if (indiceNodo > 0)
                        {
                            TVector3 tVector = default(TVector3);
                            GlobalMembers.SubVector(ref tVector, pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetCentroide(), pAbstractPath.GetpNode((uint)(indiceNodo - 1)).pOwnerSector.GetCentroide());
                            pAngulo.SetFromVector(tVector.x, tVector.y);
                            tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromPos(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector, pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetCentroide(), ref pAngulo));
                        }
                        else
                        {
                            CAutoTransfers.TATInfo tATInfo = Globals.g_pMundo.GetAutoTransferInfo(pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector);
                            if (tATInfo != null)
                            {
                                pAngulo.CopyFrom(tATInfo.GetAnguloOrigen());
                            }
                            tDescriptorPosicion.pSector = pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector;
                            tDescriptorPosicion.Posicion = pAbstractPath.GetpNode((uint)indiceNodo).pOwnerSector.GetCentroide();
                        }
                    }
                    break;
                case TPathNode.TTipoNodo.NODO_PUERTA_SECTOR:
                    break;
            }
        }
        if (tDescriptorPosicion.pSector == null)
        {
            TVector3 tVector2 = default(TVector3);
            GlobalMembers.SubVector(ref tVector2, pAbstractPath.GetpEndPoint(), GetBichoDeSubinterfazActivo().GetPos());
            pAngulo.SetFromVector(tVector2.x, tVector2.y);
            tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromPos(pAbstractPath.GetpEndSector(), pAbstractPath.GetpEndPoint(), ref pAngulo));
        }
        return tDescriptorPosicion;
    }

    private CBicho GetAccesoEscalaDeSector(TSector pSector, uint param)
    {
        CLinkedListPtrIterator<CBicho> cLinkedListPtrIterator = new CLinkedListPtrIterator<CBicho>();
        CBicho result = null;
        if (pSector != null)
        {
            CLinkedListPtr<CBicho> listaAccesosEscalaSector = Globals.g_pMundo.GetListaAccesosEscalaSector(pSector);
            if (listaAccesosEscalaSector != null)
            {
                cLinkedListPtrIterator.Init(listaAccesosEscalaSector);
                uint indice = 0u;
                while (result == null && !cLinkedListPtrIterator.IsAtEnd)
                {
                    if (indice == param)
                    {
                        result = (CBicho)cLinkedListPtrIterator;
                    }
                    else
                    {
                        cLinkedListPtrIterator++;
                        indice++;
                    }
                }
            }
        }
        return result;
    }

    private bool CalculaSiBloqueoCamino()
    {
        if (Globals.g_pManual.GetTarget().bInicializado)
        {
            return m_pSubInterfazActivo == null;
        }
        return true;
    }

    private void CentrarCamara(TDescriptorPosicion DescPos, TAngulo Angulo)
    {
        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
        CVentanaVisorMundo visorMundoSeleccionado = gestorVentanasVisor.GetVisorMundoSeleccionado();
        TAngulo giro = visorMundoSeleccionado.GetGiro();
        TAngulo inclinacion = visorMundoSeleccionado.GetInclinacion();
        TAngulo giroNuevo = visorMundoSeleccionado.GetGiro();
        TAngulo inclinacionNueva = visorMundoSeleccionado.GetInclinacion();
        CVentanaVisorMundo ventanaVisorMundo = gestorVentanasVisor.GetVentanaVisorMundo(0);
        bool moverVisor = false;
        if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(DescPos.pSector.GetIndiceEscenario()).Is2D())
        {
            if (!Misc.CentraVisorEnPosicionYendo(DescPos, giro, inclinacion))
            {
                if (!Misc.CentraVisorEnPosicion(DescPos, DescPos, giro, inclinacion, false, false))
                {
                    BuscarGiroEInclinacion2D(DescPos, ref giroNuevo, ref inclinacionNueva, Angulo);
                    moverVisor = true;
                }
            }
        }
        else if (!Misc.CentraVisorEnPosicion(DescPos, DescPos, giro, inclinacion, false, false))
        {
            Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario3D(DescPos, giro, inclinacion, ref giroNuevo, ref inclinacionNueva);
            moverVisor = true;
        }
        if (moverVisor)
        {
            int pIIndiceSector = Globals.g_pMundo.GetDescEscenario(DescPos.pSector.GetIndiceEscenario()).GetCamaraMasCercana(giroNuevo.GetGrados());
            ventanaVisorMundo.SetEscenario(DescPos.pSector.GetIndiceEscenario(), DescPos.Posicion, pIIndiceSector, inclinacionNueva.GetGrados(), giroNuevo.GetGrados(), -1f);
        }
    }

    private void PonerIndicadorDireccion(TDescriptorPosicion DescPos, TAngulo Angulo)
    {
        QuitarFlechaDir();
        m_pFlechaDir = new CChumi_AnimSimple();
        if (m_pFlechaDir != null)
        {
            m_pFlechaDir.Init("FLECHA.ABI", "BASE", DescPos.pSector.GetIndiceEscenario(), DescPos.Posicion, Angulo, null, 30, 30, 0f);
        }
    }

    private TAngulo CalculaAnguloDirFlechaPorPosicionSectores(CAbstractPath pAbstractPath, int iInd)
    {
        TAngulo result = default(TAngulo);
        result.SetGrados(0f);
        if (iInd >= 0)
        {
            if (iInd != 0)
            {
                iInd--;
            }
            if (iInd < (int)(pAbstractPath.GetnNodes() - 1))
            {
                TVector3 tVector = default(TVector3);
                GlobalMembers.SubVector(ref tVector, pAbstractPath.GetpNode((uint)iInd).pOwnerSector.GetCentroide(), pAbstractPath.GetpNode((uint)(iInd + 1)).pOwnerSector.GetCentroide());
                result.SetFromVector(tVector.x, tVector.y);
            }
            else
            {
                result.SetGrados(0f);
            }
        }
        return result;
    }

    private bool CogerEscenarioYPosicionDeObjetivo(ref int iEscenarioDestino, ref TVector3 vCenter)
    {
        bool result = false;
        CManual.TTarget target = Globals.g_pManual.GetTarget();
        if (target.bInicializado)
        {
            result = true;
            iEscenarioDestino = target.nEscenario;
            vCenter = target.vCenter;
        }
        else
        {
            CManual.TPosVisorLibreta posVisorSecundario = Globals.g_pManual.GetPosVisorSecundario();
            if (posVisorSecundario.bInicializado)
            {
                iEscenarioDestino = posVisorSecundario.nEscenario;
                vCenter = posVisorSecundario.vCenter;
                result = true;
            }
        }
        return result;
    }

    private bool QuitarFlechaDir()
    {
        bool result = false;
        if (m_pFlechaDir != null)
        {
            m_pFlechaDir.End();
            m_pFlechaDir = null;
            result = true;
        }
        return result;
    }

    private bool CalculaSiapareceBotonCamino()
    {
        return Globals.g_pManual.GetTarget().bInicializado;
    }

    private TDescriptorPosicion CalcularDescPosFlechaDirFromBicho(CBicho pBicho, ref TAngulo pAngulo)
    {
        return CalcularDescPosFlechaDirFromPos(pBicho.GetSector(), pBicho.GetPos(), ref pAngulo);
    }

    private TDescriptorPosicion CalcularDescPosFlechaDirFromPos(TSector pSector, TVector3 Pos, ref TAngulo Angulo)
    {
        TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
        tDescriptorPosicion.pSector = pSector;
        tDescriptorPosicion.Posicion = Pos;
        TDescriptorPosicion posicionDesplazada = new TDescriptorPosicion(tDescriptorPosicion);
        TVector2 v = new TVector2(tDescriptorPosicion.Posicion.x, tDescriptorPosicion.Posicion.y);
        float incrementoGiro = 0f;
        do
        {
            TVector2 v2 = new TVector2(Angulo.Cos(), Angulo.Sin());
            GlobalMembers.ScaleVector(ref v2, v2, 30f);
            GlobalMembers.SubVector(ref v2, v, v2);
            posicionDesplazada.Posicion.x = v2.x;
            posicionDesplazada.Posicion.y = v2.y;
            posicionDesplazada.pSector = Globals.g_pMundo.GetMapaSectoresById(pSector.GetIndiceEscenario()).FindSector3D(posicionDesplazada.Posicion);
            if (posicionDesplazada.pSector == null)
            {
                incrementoGiro += 45f;
                Angulo.SetGrados(Angulo.GetGrados() + incrementoGiro);
            }
        }
        while (posicionDesplazada.pSector == null && incrementoGiro < 360f);
        if (posicionDesplazada.pSector != null)
        {
            return posicionDesplazada;
        }
        return tDescriptorPosicion;
    }

    private void BuscarGiroEInclinacion2D(TDescriptorPosicion DescPos, ref TAngulo GiroFin, ref TAngulo InclinacionFin, TAngulo Angulo)
    {
        float factor = 1f;
        bool camaraCambiada = false;
        TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion(DescPos);
        TAngulo angulo = GiroFin;
        TAngulo b = InclinacionFin;
        TVector2 v = new TVector2(Angulo.Cos(), Angulo.Sin());
        int indiceEscenario = DescPos.pSector.GetIndiceEscenario();
        do
        {
            Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(tDescriptorPosicion, ref GiroFin, ref InclinacionFin);
            camaraCambiada = !GiroFin.EsIgual(angulo) || !InclinacionFin.EsIgual(b);
            if (!camaraCambiada)
            {
                factor += 0.1f;
                GlobalMembers.ScaleVector(ref v, v, factor);
                GlobalMembers.SubVector(ref tDescriptorPosicion.Posicion, DescPos.Posicion, new TVector3(v.x, v.y, 0f));
                tDescriptorPosicion.pSector = Globals.g_pMundo.GetMapaSectoresById(indiceEscenario).FindSector3D(tDescriptorPosicion.Posicion);
            }
        }
        while (!camaraCambiada && factor <= 10f && tDescriptorPosicion.pSector != null);
        if (camaraCambiada)
        {
            DescPos.CopyFrom(tDescriptorPosicion);
        }
    }

    private bool GetToolTipCamino(IdElem.Val IdElem, string pszTextoHTip, TJVKey JVKey, ref string pszToolTip, int iSizeToolTip)
    {
        pszToolTip = "";
        string toolTipCompleto = Globals.g_pManual.GetTarget().pszToolTip;
        if (toolTipCompleto.Length > 64)
        {
            int corte;
            for (corte = 61; corte > 0 && toolTipCompleto[corte] != ' '; corte--)
            {
            }
            pszToolTip = toolTipCompleto.Substring(0, corte);
            pszToolTip += " ...";
        }
        else
        {
            pszToolTip = toolTipCompleto;
        }
        return true;
    }

    private bool EsEscalaInterEscenario(CBicho pEscala)
    {
        TInfoEscala tInfoEscala = (TInfoEscala)pEscala.GetInfoEspecial();
        if (!tInfoEscala.BajaAOtroEscenario())
        {
            return tInfoEscala.SubeAOtroEscenario();
        }
        return true;
    }

    private CBicho GetBichoDeSubinterfazActivo()
    {
        CBicho result = null;
        if (m_pSubInterfazActivo != null)
        {
            if (!ElSubInterfazActivoEsMultiple())
            {
                result = m_pSubInterfazActivo.GetBicho();
            }
            else
            {
                CLinkedListPtr<CBicho> listaBichosSeleccionados = m_pSubInterfazMultiple.GetListaBichosSeleccionados();
                if (listaBichosSeleccionados.Cuenta() > 0)
                {
                    m_CBicho_Iter.Set(listaBichosSeleccionados);
                    result = (CBicho)m_CBicho_Iter;
                    m_CBicho_Iter.End();
                }
            }
        }
        return result;
    }

    private void SeleccionaSiguienteChusma()
    {
        CDynamicSet<CBicho> listaChusmas = Globals.g_pMundo.GetListaChusmas();
        bool elegido = false;
        CBicho cBicho = null;
        if (listaChusmas == null || listaChusmas.Cuenta() <= 1)
        {
            return;
        }
        if (m_pSubInterfazActivo != m_pSubInterfazChusma)
        {
            CBicho elem = listaChusmas.GetElem(m_iChusmaActivo);
            if (elem != null && CompruebaCursorSeleccionChusma(elem))
            {
                cBicho = elem;
                elegido = true;
            }
        }
        if (!elegido)
        {
            bool encontrado = false;
            int indiceParada = m_iChusmaActivo - 1;
            if (indiceParada < 2)
            {
                indiceParada = listaChusmas.Cuenta();
            }
            do
            {
                m_iChusmaActivo++;
                if (m_iChusmaActivo > listaChusmas.Cuenta() + 1)
                {
                    m_iChusmaActivo = 2;
                }
                CBicho candidato = listaChusmas.GetElem(m_iChusmaActivo);
                if (CompruebaCursorSeleccionChusma(candidato))
                {
                    cBicho = candidato;
                    encontrado = true;
                }
            }
            while (!encontrado && m_iChusmaActivo != indiceParada);
        }
        if (cBicho != null)
        {
            m_pSubInterfazChusma.SetBicho(cBicho);
            CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma);
            if (cBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                cBicho.GetBichoHabitaculoEnElQueEsta().GetSector().GetIndiceEscenario();
            }
            else
            {
                cBicho.GetSector().GetIndiceEscenario();
            }
            Misc.CentraCamaraEnBicho(cBicho, -1);
            m_pSubInterfazActivo.Reactiva();
            m_pSubInterfazActivo.PuedesActualizarCamara();
        }
    }

    private void SeleccionaAnteriorChusma()
    {
        CDynamicSet<CBicho> listaChusmas = Globals.g_pMundo.GetListaChusmas();
        bool elegido = false;
        CBicho cBicho = null;
        if (listaChusmas == null || listaChusmas.Cuenta() <= 1)
        {
            return;
        }
        if (m_pSubInterfazActivo != m_pSubInterfazChusma)
        {
            CBicho elem = listaChusmas.GetElem(m_iChusmaActivo);
            if (elem != null && CompruebaCursorSeleccionChusma(elem))
            {
                cBicho = elem;
                elegido = true;
            }
        }
        if (!elegido)
        {
            bool encontrado = false;
            int indiceParada = m_iChusmaActivo + 1;
            if (indiceParada > listaChusmas.Cuenta())
            {
                indiceParada = 2;
            }
            do
            {
                m_iChusmaActivo--;
                if (m_iChusmaActivo < 2)
                {
                    m_iChusmaActivo = listaChusmas.Cuenta() + 1;
                }
                CBicho candidato = listaChusmas.GetElem(m_iChusmaActivo);
                if (CompruebaCursorSeleccionChusma(candidato))
                {
                    cBicho = candidato;
                    encontrado = true;
                }
            }
            while (!encontrado && m_iChusmaActivo != indiceParada);
        }
        if (cBicho != null)
        {
            m_pSubInterfazChusma.SetBicho(cBicho);
            CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma);
            if (cBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                cBicho.GetBichoHabitaculoEnElQueEsta().GetSector().GetIndiceEscenario();
            }
            else
            {
                cBicho.GetSector().GetIndiceEscenario();
            }
            Misc.CentraCamaraEnBicho(cBicho, -1);
            m_pSubInterfazActivo.Reactiva();
            m_pSubInterfazActivo.PuedesActualizarCamara();
        }
    }

    private void GestionGruposAliados(TEvInput pEv)
    {
        int grupoACrear = -1;
        int grupoASeleccionar = -1;
        CSubInterfaz myResultSubInt = null;
        int tipoSeleccion = 0;
        if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_1))
        {
            grupoACrear = 0;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_2))
        {
            grupoACrear = 1;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_3))
        {
            grupoACrear = 2;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_4))
        {
            grupoACrear = 3;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_5))
        {
            grupoACrear = 4;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_6))
        {
            grupoACrear = 5;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_7))
        {
            grupoACrear = 6;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_8))
        {
            grupoACrear = 7;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_CREAR_GRUPO_9))
        {
            grupoACrear = 8;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_1))
        {
            grupoASeleccionar = 0;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_2))
        {
            grupoASeleccionar = 1;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_3))
        {
            grupoASeleccionar = 2;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_4))
        {
            grupoASeleccionar = 3;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_5))
        {
            grupoASeleccionar = 4;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_6))
        {
            grupoASeleccionar = 5;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_7))
        {
            grupoASeleccionar = 6;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_8))
        {
            grupoASeleccionar = 7;
        }
        else if (CMapeadorInput.EvInputEsJVKey(pEv, TJVKey.JVK_SELECCIONAR_GRUPO_9))
        {
            grupoASeleccionar = 8;
        }
        if (grupoACrear != -1)
        {
            if (m_pSubInterfazActivo == null)
            {
                return;
            }
            if (m_pGestorGruposAliados.GetNumMembers(grupoACrear) > 0)
            {
                m_pGestorGruposAliados.VaciaGrupo(grupoACrear);
            }
            if (m_pSubInterfazActivo == m_pSubInterfazMultiple)
            {
                m_CBicho_Iter.Set(m_pSubInterfazActivo.GetListaBichosSeleccionados());
                while (!m_CBicho_Iter.IsAtEnd)
                {
                    CBicho cBicho = (CBicho)m_CBicho_Iter;
                    if (cBicho != null)
                    {
                        m_pGestorGruposAliados.AddMember(cBicho, grupoACrear);
                    }
                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();
            }
            else
            {
                CBicho bicho = m_pSubInterfazActivo.GetBicho();
                if (bicho != null)
                {
                    m_pGestorGruposAliados.AddMember(bicho, grupoACrear);
                }
            }
            return;
        }
        if (grupoASeleccionar == -1)
        {
            return;
        }
        int numMembers = m_pGestorGruposAliados.GetNumMembers(grupoASeleccionar);
        if (numMembers == 0)
        {
            return;
        }
        if (numMembers == 1)
        {
            CBicho member = m_pGestorGruposAliados.GetMember(grupoASeleccionar);
            if (member != null)
            {
                if (member.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
                {
                    m_pSubInterfazChusma.SetBicho(member);
                    tipoSeleccion = 2;
                }
                else
                {
                    myResultSubInt = BuscaSubInterfazPorBicho(member);
                    tipoSeleccion = 3;
                }
            }
        }
        else if (numMembers > 1)
        {
            m_CBicho_Iter.Set(m_pGestorGruposAliados.GetMembers(grupoASeleccionar));
            m_pSubInterfazMultiple.VaciaListaBichos();
            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho miembro = (CBicho)m_CBicho_Iter;
                if (miembro != null)
                {
                    m_pSubInterfazMultiple.InsertaBicho(miembro);
                }
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
            tipoSeleccion = 1;
        }
        switch (tipoSeleccion)
        {
            case 1:
                if (m_pSubInterfazMultiple.GetNumBichosSeleccionados() != 0)
                {
                    CompruebaCambiaSubInterfazActivo(m_pSubInterfazMultiple, bCentrarVisor: false, bSeleccionPorNumero: true);
                    PlaySonidoESASeleccion(GetPrimerBichoSubInterfazMultiple());
                }
                break;
            case 2:
                CompruebaCambiaSubInterfazActivo(m_pSubInterfazChusma, bCentrarVisor: false, bSeleccionPorNumero: true);
                PlaySonidoESASeleccion(m_pSubInterfazChusma.GetBicho());
                break;
            case 3:
                CompruebaCambiaSubInterfazActivo(myResultSubInt, bCentrarVisor: false, bSeleccionPorNumero: true);
                PlaySonidoESASeleccion(myResultSubInt.GetBicho());
                break;
        }
        if (!m_pGestorGruposAliados.DeboCentrarCamara(grupoASeleccionar))
        {
            return;
        }
        CBicho miembroParaCamara = m_pGestorGruposAliados.GetMiembroParaCamara(grupoASeleccionar);
        if (miembroParaCamara.GetBichoHabitaculoEnElQueEsta() != null)
        {
            miembroParaCamara.GetBichoHabitaculoEnElQueEsta().GetSector().GetIndiceEscenario();
        }
        else
        {
            miembroParaCamara.GetSector().GetIndiceEscenario();
        }
        Misc.CentraCamaraEnBicho(miembroParaCamara, -1);
        m_pSubInterfazActivo.Reactiva();
        m_pSubInterfazActivo.PuedesActualizarCamara();
    }

    private bool CompruebaCambioDeCamaraPorSeleccionAliadoEnDramatica(CSubInterfaz pSubInterfazAActivar)
    {
        bool fuera = true;
        if (pSubInterfazAActivar != null)
        {
            CBicho bicho = pSubInterfazAActivar.GetBicho();
            if (bicho != null)
            {
                CVentanaVisorMundo visorMundoSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
                CTransformacionMundo transformacionMundo = visorMundoSeleccionado.GetTransformacionMundo();
                TVectorI2 pfMundo = default(TVectorI2);
                TRect visorrect = default(TRect);
                transformacionMundo.MundoAMapaInt(ref pfMundo, bicho.GetPos());
                visorMundoSeleccionado.CalcRectVisor(ref visorrect);
                if (pfMundo.x > visorrect.x && pfMundo.x < visorrect.x + visorrect.w && pfMundo.y > visorrect.y && pfMundo.y < visorrect.y + visorrect.h)
                {
                    fuera = false;
                }
            }
        }
        return fuera;
    }

    private CBicho GetPrimerBichoSubInterfazMultiple()
    {
        CBicho result = null;
        if (m_pSubInterfazMultiple != null)
        {
            m_CBicho_Iter.Set(m_pSubInterfazMultiple.GetListaBichosSeleccionados());
            result = (CBicho)m_CBicho_Iter;
            m_CBicho_Iter.End();
        }
        return result;
    }

    private int BuscarUltimaAparicionDeSectorEnCamino(CAbstractPath pAbstractPath, int iIndAct)
    {
        int indiceResultado = iIndAct;
        bool salioDelEscenario = false;
        for (uint nodo = (uint)(iIndAct + 1); nodo < pAbstractPath.GetnNodes(); nodo++)
        {
            if (pAbstractPath.GetpNode(nodo).pOwnerSector.GetIndiceEscenario() != pAbstractPath.GetpNode((uint)iIndAct).pOwnerSector.GetIndiceEscenario())
            {
                salioDelEscenario = true;
            }
            else if (salioDelEscenario)
            {
                indiceResultado = (int)nodo;
            }
        }
        return indiceResultado;
    }

    private TDescriptorPosicion BuscaPosicionDestino(ref TAngulo pAngulo, TVector3 pPosDest, TSector pSectDest)
    {
        TVector3 tVector = default(TVector3);
        TDescriptorPosicion descPos_INSTANCE = GetBichoDeSubinterfazActivo().GetDescPos_INSTANCE();
        TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
        tDescriptorPosicion.Posicion.x = (tDescriptorPosicion.Posicion.y = (tDescriptorPosicion.Posicion.z = 0f));
        tDescriptorPosicion.pSector = null;
        GlobalMembers.SubVector(ref tVector, pPosDest, descPos_INSTANCE.Posicion);
        pAngulo.SetFromVector(tVector.x, tVector.y);
        tDescriptorPosicion.CopyFrom(CalcularDescPosFlechaDirFromPos(pSectDest, pPosDest, ref pAngulo));
        return tDescriptorPosicion;
    }

    private bool CompruebaSiEsBichoControladoPorMi(CBicho pBicho)
    {
        bool result = false;
        if (pBicho != null && Globals.g_pInfoJuegoParticular.PuedoControlarAli(pBicho.GetToken()))
        {
            if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            {
                if ((m_pSubInterfazActivo == m_pSubInterfazChusma && m_pSubInterfazChusma.GetBicho() == pBicho) || (m_pSubInterfazActivo == m_pSubInterfazMultiple && m_pSubInterfazMultiple.CompruebaEstaSeleccionado(pBicho)))
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
        }
        return result;
    }
}
