/*
 * Drives a group of several selected bichos as one unit: it keeps the selected list, a parallel
 * list of TInfoBichoSel records that snapshot each bicho's scenario and transfer state, the
 * CItemMulti items built from the MULTIPLE configuration block, and the logical cursor that turns
 * clicks into orders for the whole group. Each Run sends keyboard driving orders while keyboard
 * control is on, moves the camera after scenario changes, and re-picks the cursor from the
 * selection's state and the CONTROL and SHIFT keys. RellenaTablaVisualizacionSubInterfaz sorts the
 * selection into one availability case and writes one control entry per item plus a three-bar
 * entry. Init must run first, because it sets the logical cursor that most handlers call into
 * without checking for null. Serialise writes and reads the state in one fixed order. The iterator
 * fields are shared between methods, which is why nested walks use m_CBicho_Inner_Iterator and a
 * dedicated iterator for DameConductorSiTodosEnElMismoVehiculo.
 */
#undef TRAZA

using UnityEngine;
using System;

public class CSubInterfazMultiple : CSubInterfaz
{
    /// <summary>
    /// Capacity of m_apHabitaculos, so MandaOrden can tell apart at most this many distinct
    /// habitáculos for one teleport order.
    /// </summary>
    private const int NUM_HABITACULOS = 10;
    /// <summary>
    /// Capacity of the scratch array in which CompruebaBichosSeleccionados remembers the dead
    /// bichos it removed during one pass.
    /// </summary>
    private const int MAX_NUM_SELECCIONADOS = 10;

    /// <summary>
    /// Scratch storage for MandaOrden only: it is cleared at the start of each call and filled from
    /// the front, so the first null slot marks the end of the habitáculos already served.
    /// </summary>
    private CBicho[] m_apHabitaculos = new CBicho[NUM_HABITACULOS];	    //genera un array del tamaño definido en #NUM_HABITACULOS

    /// <summary>
    /// Camera moves after a scenario change happen only while this is true; it is set once the
    /// viewer is seen showing the tracked bicho's scenario, or at once when an interscenario lift
    /// carries the bicho.
    /// </summary>
    private bool m_bGestionarCambioDeCamara;
    /// <summary>
    /// Scenario recorded when the tracked bicho has just submerged and the camera change is
    /// handled; BorraVars resets it to -1 and it is kept in saves.
    /// </summary>
    private int m_iEscenarioSumergirse;

    /// <summary>
    /// Walks m_ListaInfoBichosSel; every method that visits the info records uses this one
    /// iterator, so none of them may call another that does while a walk is open.
    /// </summary>
    private CLinkedListPtrIterator<TInfoBichoSel> m_TInfoBichoSel_Iter = new CLinkedListPtrIterator<TInfoBichoSel>();
    /// <summary>
    /// The selected bichos; every per-bicho loop, every order and every cursor query runs over this
    /// list.
    /// </summary>
    private CLinkedListPtr<CBicho> m_ListaBichosSel = new CLinkedListPtr<CBicho>();
    /// <summary>
    /// One TInfoBichoSel per bicho added, holding its last seen scenario and transfer state so
    /// CompruebaCambioEscenario can spot changes between frames.
    /// </summary>
    private CLinkedListPtr<TInfoBichoSel> m_ListaInfoBichosSel = new CLinkedListPtr<TInfoBichoSel>();
    /// <summary>
    /// Items created from configuration in Init or from a save; their list order is the order of
    /// their entries in the control table.
    /// </summary>
    private CLinkedListPtr<CItemMulti> m_ListaItemsMulti = new CLinkedListPtr<CItemMulti>();

    /// <summary>
    /// Item currently in use, or null; while it is set the cursor comes from the item instead of
    /// from the selection's state.
    /// </summary>
    private CItemMulti m_pItemActivo;
    /// <summary>
    /// Last graphic cursor computed from m_pCursorLogico; GetCursorGrafico returns this stored
    /// value.
    /// </summary>
    CursorGrafico.Val m_nCursorGrafico;

    /// <summary>
    /// Only the id is saved; the cursor object is looked up again from it after loading, and
    /// SeleccionaCursorLogicoSinItemActivo looks it up only when the id changes.
    /// </summary>
    private CLM.Val m_nCursorLogicoId;
    private CCursorLogicoMulti m_pCursorLogico;

    /// <summary>
    /// Separate iterator so DameConductorSiTodosEnElMismoVehiculo can run from
    /// CompruebaControlPorTeclado while CompruebaBichosSeleccionados is still walking the list with
    /// m_CBicho_Iterator.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iterator = new CLinkedListPtrIterator<CBicho>();
    /// <summary>
    /// Used by the circle and flash helpers, which Activa calls while its own walk with
    /// m_CBicho_Iterator is still open.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Inner_Iterator = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrIterator<CItemMulti> m_CItemMulti_Iterator = new CLinkedListPtrIterator<CItemMulti>();

    /// <summary>
    /// Leader bicho whose scenario changes the camera follows; SetBichoQueMandaEnCambioDeCamara
    /// accepts a new one only when none is set or it is the same bicho.
    /// </summary>
    private CBicho m_pBichoQueMandaEnCambioDeCamara;
    /// <summary>
    /// Scenario the leader was last seen in; -1 means not known yet.
    /// </summary>
    private int m_iEscenarioDelQueMandaEnCambioCamara;
    /// <summary>
    /// Fallback bicho the camera follows while no leader is set, picked by CompruebaCambioEscenario
    /// from the info records.
    /// </summary>
    private CBicho m_pBichoEscogidoPorVolutadPropiaParaCamara;
    /// <summary>
    /// Scenario the fallback bicho was last seen in; after each handled change it is stored as the
    /// value Misc.GestEscenarioPadreDeEscenarioSiLoTiene returns.
    /// </summary>
    private int m_iEscenarioEscogidoPorVolutadPropiaParaCamara;

    /// <summary>
    /// Bicho that received the start-of-keyboard-control order, kept so the stop order reaches that
    /// same bicho even after the selection no longer has a common driver.
    /// </summary>
    private CBicho m_pBichoConductor;

    //Flags Sel
    private const uint FL_NORMAL = 0x00000001;
    /// <summary>
    /// Bits of a local mask in RellenaTablaVisualizacionSubInterfaz: all five start set and each
    /// bicho clears those its physical state rules out, so a bit that survives the walk holds for
    /// every bicho.
    /// </summary>
    private const uint FL_TODOS_EN_HABITACULO = 0x00000002;
    private const uint FL_TODOS_NADANDO = 0x00000004;
    private const uint FL_TODOS_BUCEANDO = 0x00000008;
    private const uint FL_TODOS_ESCALANDO = 0x00000010;
    private const uint FL_TODOS_SIN_ITEMS = 0x00000020;
    /// <summary>
    /// Plain case codes, not bits, choosing which RellenaTablaVisualizacion helper fills the items;
    /// NADA_DISPONIBLE is 0, which is also what an empty selection ends with.
    /// </summary>
    private const uint NADA_DISPONIBLE = 0;
    private const uint TODO_DISPONIBLE = 1;
    private const uint DISPONIBLES_EN_HABITACULO = 2;
    private const uint DISPONIBLES_NADANDO = 3;
    private const uint DISPONIBLES_BUCEANDO = 4;
    
    //Flags
    private const uint FL_ALGUNO_ESCALANDO_ESCALA = 0x00000001;
    /// <summary>
    /// Bits of the CFlags built in SeleccionaCursorLogicoSinItemActivo; they reuse the values of
    /// the first group but live in a different mask.
    /// </summary>
    private const uint FL_TODOS_EN_EL_MISMO_HABITACULO = 0x00000002;
    private const uint FL_TODOS_CHUSMA = 0x00000004;
    private const uint FL_ALGUNO_PUEDE_DISPARAR = 0X00000008;
    private const uint FL_ALGUNO_EN_HABITACULO = 0x00000010;

    private const int TIEMPO_ESPERA_SUMERGIR_CAMARA = (27);
    ////METODOS

    public CSubInterfazMultiple()
    {
        m_ListaBichosSel = new CLinkedListPtr<CBicho>();
        m_ListaInfoBichosSel = new CLinkedListPtr<TInfoBichoSel>();
        m_ListaItemsMulti = new CLinkedListPtr<CItemMulti>();
    }

    /// <summary>
    /// Clears the state, runs the base Init under the MULTIPLE key, then creates items from
    /// ITEMS_BASICOS before ITEMS so the basic items come first in the list and in the control
    /// table, then the three-bar control and the arrow cursor. The result is 1 when IsOk fails,
    /// otherwise the first error code from the steps, or 0.
    /// </summary>
    public int Init(int Dueno, CMsb pMsb)
    {
        // Clearing first keeps a reused instance from carrying cursor, item or camera state into
        // the new setup.
        BorraVars();
        int iRetError = 0;
        if (Init(Dueno, "MULTIPLE") == 0)
        {
            CMsb pMsbSubInterfaz = pMsb.FindKey("MULTIPLE");    //si llega hasta aquí, se que existe porque la llamaria si no existiese (en el BaseInterfaz)
            if (pMsbSubInterfaz != null)
            {
                CMsb pMsbItemsBasicos = pMsbSubInterfaz.FindKey("ITEMS_BASICOS");
                if (pMsbItemsBasicos != null)
                {
                    iRetError = CreaItemsPorMsb(pMsbItemsBasicos);
                }
            }

            // Each later step runs only while every earlier one returned 0, so the first failure
            // stops the rest.
            if (iRetError == 0)
            {
                CMsb pMsbItems = pMsbSubInterfaz.FindKey("ITEMS");
                if (pMsbItems != null)
                {
                    iRetError = CreaItemsPorMsb(pMsbItems);
                }
            }

            if (iRetError == 0)
            {
                Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_MULTI, IdElem.Val.ELEM_TRIBARRAS);
            }

            if (iRetError == 0)
            {
                // The starting cursor; click, sensitivity and key handlers use m_pCursorLogico
                // directly, so this lookup has to happen before input arrives.
                m_nCursorLogicoId = CLM.Val.CUR_FLECHA_M;
                m_pCursorLogico = CTablaCLM.FindCursorLogicoMulti(m_nCursorLogicoId);
            }
            else
            {
                // On failure the items already created are dropped from the list; controls already
                // created for them are not touched here.
                m_ListaItemsMulti.Init();
            }
        }

        if (!IsOk())
        {
            return 1;
        }
        return iRetError;
    }

    /// <summary>
    /// Tears down only when IsOk holds, so End on an instance whose Init failed does nothing.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    
    /// <summary>
    /// Per-frame update in a fixed order: driving keys first, then camera handling of scenario
    /// changes, then upkeep of the logical and graphic cursor.
    /// </summary>
    public override void Run()
    {
        // The key states are sent every frame, including all-false, so releasing a key also
        // reaches the driver.
        if (m_bControladoPorTeclado)
            CompruebaGestionaEstadoTeclas();

        CompruebaCambioEscenario();

        if (m_pItemActivo != null)
        {
            // An item can end by itself; when it has, control returns to the selection-based
            // cursor and the state goes back to NEUTRO.
            if (!m_pItemActivo.CompruebaEstasActivo())
            {
                m_pItemActivo = null;
                SeleccionaCursorLogicoSinItemActivo();
                m_Estado = TEstado.NEUTRO;
            }
        }
        else
            SeleccionaCursorLogicoSinItemActivo();  //por aquí no pasaria CUR_CONF...(suspender) por lo que este puntero  siempre tomaria un valor correcto
        // The graphic cursor is recomputed from the current pointer position every frame, so it
        // follows selection changes even when the mouse does not move.
        if (m_pCursorLogico != null)
        {
            TDescPosicionCursor pDescPos = new TDescPosicionCursor();
            int bRealizado = 0;
            Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(pDescPos, ref bRealizado);
            m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pDescPos, m_ListaBichosSel);
        }
    }

    public override void EvTeclado_KeyDown(int nVirtualKeyCode)
    {
    }

    /// <summary>
    /// Every click goes to the logical cursor together with the selection; only a right press or
    /// release can also end the active item, and only when the cursor reports that the right button
    /// deactivates.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion)
    {
        if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK || pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTCLICK)
        {
            m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_ListaBichosSel);
            if (m_pCursorLogico.CompruebaBotonDerechoDesactiva())
            {
                DesactivaItemMulti();
            }
        }
        else
        {
            m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_ListaBichosSel);
        }
    }

    /// <summary>
    /// The move is forwarded before the graphic cursor is recomputed, so the cursor shown reflects
    /// any state the move changed.
    /// </summary>
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton)
    {
        if (m_pCursorLogico != null)
        {
            m_pCursorLogico.EvVisor_MouseMove(pInfoRaton, m_ListaBichosSel);
            m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pInfoRaton.pDescPosCursor, m_ListaBichosSel);
        }
    }

    /// <summary>
    /// Finds the first item whose element id matches the pressed control. A different item ends the
    /// current one and resets the state to NEUTRO before it is activated; pressing the already
    /// active item calls ActivaItemMulti on it again without deactivating it first. Ids matching no
    /// item are ignored.
    /// </summary>
    public override void NotificaElementoPulsado(IdElem.Val idElem)
    {
        bool bEncontrado = false;
        CItemMulti pItemASiguiente = null;
        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd && !bEncontrado)
        {
            CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
            if (pItem.GetIdElem() == idElem)
            {
                pItemASiguiente = pItem;
                bEncontrado = true;
            }
            m_CItemMulti_Iterator++;
        }
        // End releases the shared iterator so the next method can Set it again.
        m_CItemMulti_Iterator.End();

        if (bEncontrado && pItemASiguiente != null)
        {
            if (m_pItemActivo != pItemASiguiente)
            {
                DesactivaItemMulti();
                m_Estado = TEstado.NEUTRO;
            }
            ActivaItemMulti(pItemASiguiente);
        }
    }
    
    /// <summary>
    /// Re-runs the keyboard-control check. CompruebaControlPorTeclado calls this after setting
    /// m_bControladoPorTeclado, so the nested check finds control already on and returns without
    /// sending a second start order.
    /// </summary>
    public override void NotificaComienzaControlPorTeclado()
    {
        CompruebaControlPorTeclado();
    }
    
    /// <summary>
    /// Entering a vehicle can leave the whole selection in one vehicle with one driver, which is
    /// what starts keyboard control.
    /// </summary>
    public override void NotificaEntradaEnVehiculo()
    {
        CompruebaControlPorTeclado();
    }
    
    public override CursorGrafico.Val GetCursorGrafico()
    {
        return m_nCursorGrafico;
    }

    /// <summary>
    /// Acts only on a real change. With no item active and the cursor in the viewer, the cursor is
    /// re-picked at once, because CONTROL changes which cursor SeleccionaCursorLogicoSinItemActivo
    /// chooses.
    /// </summary>
    public override void SetCONTROLPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
    {
        if (bPulsado != m_bCONTROLPulsado)
        {
            m_bCONTROLPulsado = bPulsado;
            if ((m_pItemActivo == null) && bCursorEnVisor)
            {
                SeleccionaCursorLogicoSinItemActivo();
                m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_ListaBichosSel);
            }
        }
    }

    /// <summary>
    /// SHIFT swaps the default arrow for the sensitive cursor, so a change re-picks the cursor
    /// under the same conditions as CONTROL.
    /// </summary>
    public override void SetSHIFTPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
    {
        if (bPulsado != m_bSHIFTPulsado)
        {
            m_bSHIFTPulsado = bPulsado;
            if ((m_pItemActivo == null) && bCursorEnVisor)
            {
                SeleccionaCursorLogicoSinItemActivo();
                m_nCursorGrafico = m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_ListaBichosSel);
            }
        }
    }

    /// <summary>
    /// ENTER is only recorded; nothing else in this class reacts to it.
    /// </summary>
    public override void SetENTERPulsado(bool bPulsado, bool bCursorEnVisor, TDescPosicionCursor pDescPosCursor)
    {
        if (bPulsado != m_bENTERPulsado)
        {
            m_bENTERPulsado = bPulsado;
        }
    }

    /// <summary>
    /// Delegates to the current logical cursor with the selection, so the answer changes whenever
    /// an item or a key changes the cursor.
    /// </summary>
    public override bool CompruebaCursorEsSensibleABicho(CBicho pBichoBajoCursor)
    {
        return m_pCursorLogico.EsSensibleABicho(pBichoBajoCursor, m_ListaBichosSel);
    }

    public override bool CompruebaCursorEsSensibleAArea(CArea pAreaBajoCursor)
    {
        return m_pCursorLogico.EsSensibleAArea(pAreaBajoCursor, m_ListaBichosSel);
    }

    public override bool CompruebaCursorActuaSobreManejable()
    {
        return m_pCursorLogico.CompruebaActuaSobreManejable();
    }

    /// <summary>
    /// Walks the selection once to drop flagged bichos, build the availability mask and take the
    /// lowest positive oxygen, effort and cold values; one helper then writes one entry per item
    /// and the three-bar entry is appended last. puIndex advances by one per entry written, so
    /// aControles needs room for the item count plus one.
    /// </summary>
    public override void RellenaTablaVisualizacionSubInterfaz(ref uint puIndex, TEstadoControl []aControles)
    {
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        // Start at 100 and keep only smaller positive values, so a bicho reporting 0 or less never
        // lowers a bar; with no such value a bar stays at 100.
        float nOxigeno = 100;
        float nResistenciaFrio = 100;
        float nResistenciaCalor = 100;
        uint[] auBichosPorEstado = new uint[12];
        for (int i = 0; i < auBichosPorEstado.Length; ++i)
        {
            auBichosPorEstado[i] = 0;
        }
        bool bHayChusmas = false;
        uint uFlags = FL_NORMAL;
        // An empty selection keeps just FL_NORMAL; otherwise all five FL_TODOS bits start set and
        // any bicho that breaks one clears it.
        if (!m_CBicho_Iterator.IsAtEnd)
        {
            uFlags = FL_TODOS_EN_HABITACULO | FL_TODOS_NADANDO | FL_TODOS_BUCEANDO | FL_TODOS_ESCALANDO | FL_TODOS_SIN_ITEMS;
        }
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
            CBicho.TEstadoFisico nEstadoFisico = pBicho.GetEstadoFisico();
            CGestorEstadosLogicos.TEstadoLogico nEstadoLogico = pInfoAliado.EstadoLogicoApostarse;

            // Bichos whose general flags hold value 1 are removed from the selection here and skip
            // the rest of the checks; the iterator still advances afterwards.
            if (pBicho.GetFlags().IsSet(1u))
            {
                m_CBicho_Iterator.BorraAct();
            }
            else
            {
                if (pInfoAliado.FlagsGenerales.IsSet(8192u))
                {
                    bHayChusmas = true;
                }
                auBichosPorEstado[(int)(pBicho.GetGEL().GetEstadoLogico())]++;

                switch (nEstadoFisico)
                {
                    case CBicho.TEstadoFisico.FST_ANDANDO:
                    case CBicho.TEstadoFisico.FST_AGACHADO:
                    case CBicho.TEstadoFisico.FST_PEGADO_PARED:
                    case CBicho.TEstadoFisico.FST_ARRODILLADO:
                    case CBicho.TEstadoFisico.FST_TUMBADO:
                        uFlags &= ~FL_TODOS_EN_HABITACULO;
                        uFlags &= ~FL_TODOS_NADANDO;
                        uFlags &= ~FL_TODOS_BUCEANDO;
                        uFlags &= ~FL_TODOS_ESCALANDO;
                        uFlags &= ~FL_TODOS_SIN_ITEMS;
                        break;
                    case CBicho.TEstadoFisico.FST_ENHABITACULO:
                    case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                        uFlags &= ~FL_TODOS_ESCALANDO;
                        uFlags &= ~FL_TODOS_NADANDO;
                        uFlags &= ~FL_TODOS_BUCEANDO;
                        uFlags &= ~FL_TODOS_SIN_ITEMS;
                        break;
                    case CBicho.TEstadoFisico.FST_ESCALANDO:
                        uFlags &= ~FL_TODOS_EN_HABITACULO;
                        uFlags &= ~FL_TODOS_NADANDO;
                        uFlags &= ~FL_TODOS_BUCEANDO;
                        break;
                    case CBicho.TEstadoFisico.FST_BUCEANDO:
                        uFlags &= ~FL_TODOS_EN_HABITACULO;
                        uFlags &= ~FL_TODOS_ESCALANDO;
                        uFlags &= ~FL_TODOS_NADANDO;
                        uFlags &= ~FL_TODOS_SIN_ITEMS;
                        break;
                    case CBicho.TEstadoFisico.FST_NADANDO:
                        uFlags &= ~FL_TODOS_EN_HABITACULO;
                        uFlags &= ~FL_TODOS_ESCALANDO;
                        uFlags &= ~FL_TODOS_BUCEANDO;
                        uFlags &= ~FL_TODOS_SIN_ITEMS;
                        break;
                    default:
                        uFlags &= ~FL_TODOS_EN_HABITACULO;
                        uFlags &= ~FL_TODOS_NADANDO;
                        uFlags &= ~FL_TODOS_BUCEANDO;
                        uFlags &= ~FL_TODOS_ESCALANDO;
                        break;
                }

                // Keeps the lowest positive oxygen across the selection; nEsfuerzo is what feeds
                // the heat bar below.
                if ((pInfoAliado.nOxigeno > 0) && (pInfoAliado.nOxigeno < nOxigeno))
                {
                    nOxigeno = pInfoAliado.nOxigeno;
                }

                if ((pInfoAliado.nEsfuerzo > 0) && (pInfoAliado.nEsfuerzo < nResistenciaCalor))
                {
                    nResistenciaCalor = pInfoAliado.nEsfuerzo;
                }

                if ((pInfoAliado.nResistenciaFrio > 0) && (pInfoAliado.nResistenciaFrio < nResistenciaFrio))
                {
                    nResistenciaFrio = pInfoAliado.nResistenciaFrio;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        uint uItemsABorrar = 0;
        // Chusmas, or a selection where the no-items bit survived, win over any shared posture;
        // the other bits are tested in a fixed order and the first one still set picks the case.
        if (m_ListaBichosSel.Cuenta() != 0)
        {
            if ((bHayChusmas) || ((uFlags & FL_TODOS_SIN_ITEMS) != 0))
            {
                uItemsABorrar = NADA_DISPONIBLE;
            }
            else if ((uFlags & FL_TODOS_EN_HABITACULO) != 0)
            {
                uItemsABorrar = DISPONIBLES_EN_HABITACULO;
            }
            else if ((uFlags & FL_TODOS_NADANDO) != 0)
            {
                uItemsABorrar = DISPONIBLES_NADANDO;
            }
            else if ((uFlags & FL_TODOS_BUCEANDO) != 0)
            {
                uItemsABorrar = DISPONIBLES_BUCEANDO;
            }
            else
            {
                uItemsABorrar = TODO_DISPONIBLE;
            }
        }
        switch (uItemsABorrar)
        {
            case NADA_DISPONIBLE:
                {
                    RellenaTablaVisualizacionConNingunItemDisponible(aControles, ref puIndex);
                }
                break;
            case TODO_DISPONIBLE:
                {
                    RellenaTablaVisualizacionConTodosLosItemsDisponibles(aControles, ref puIndex);
                }
                break;
            case DISPONIBLES_NADANDO:
                {
                    RellenaTablaVisualizacionConItemsDisponiblesNadando(aControles, ref puIndex);
                }
                break;
            case DISPONIBLES_BUCEANDO:
                {
                    RellenaTablaVisualizacionConItemsDisponiblesBuceando(aControles, ref puIndex);
                }
                break;
            case DISPONIBLES_EN_HABITACULO:
                {
                    RellenaTablaVisualizacionConItemsDisponiblesEnHabitaculo(aControles, ref puIndex);
                }
                break;
            default:
                break;
        }


        // Three pairwise comparisons each add one to exactly one counter, so the counts sum to 3.
        // Example: oxygen 30, heat 60, cold 90 gives bajas 2 (oxygen below both others), medias 1
        // (heat below cold) and altas 0. With all three at 100 every comparison is false: medias
        // 1, altas 2.
        int iBarrasBajas = 0;
        int iBarrasMedias = 0;
        int iBarrasAltas = 0;
        if (nOxigeno < nResistenciaCalor)
            iBarrasBajas++;
        else
            iBarrasMedias++;

        if (nOxigeno < nResistenciaFrio)
            iBarrasBajas++;
        else
            iBarrasAltas++;

        if (nResistenciaCalor < nResistenciaFrio)
            iBarrasMedias++;
        else
            iBarrasAltas++;

        // A bar is flagged only when its value moved off the starting 100, that is when some bicho
        // reported a positive value below 100.
        bool bOxigenoOk = !(nOxigeno == 100);
        bool bResistenciaCalorOk = !(nResistenciaCalor == 100);
        bool bResistenciaFrioOk = !(nResistenciaFrio == 100);

        aControles[puIndex++].SetTriBarras(IdElem.Val.ELEM_TRIBARRAS,
                                        true,
                                        Globals.g_pJuego.GetSupraInterfaz().GrupoPrincipalInterfazMostrado(),
                                        bOxigenoOk,
                                        bResistenciaCalorOk,
                                        bResistenciaFrioOk,
                                        (int)nOxigeno,
                                        (int)nResistenciaCalor,
                                        (int)nResistenciaFrio,
                                        iBarrasAltas,
                                        iBarrasMedias,
                                        iBarrasBajas);
    }

    /// <summary>
    /// Stamps the local machine id into the order and sends it to every selected bicho. For
    /// V_TELETRANSPORTATE_A_PUNTO only the first bicho met in each habitáculo gets it: with A and B
    /// in vehicle V and C on foot, A gets it and V is stored, B is skipped because V is found, and
    /// C gets it. Every other verb goes to all bichos.
    /// </summary>
    public override void MandaOrden(TOrdenUsuario pOrden, bool bDesactivarItem=false)
    {
        pOrden.IdMaquina = (Globals.g_pInfoJuegoParticular.GetMiIdParticular());
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);

        // The habitáculo record is rebuilt per call, so each new order can again reach every
        // habitáculo once.
        for (int i = 0; i < NUM_HABITACULOS; ++i)
        {
            m_apHabitaculos[i] = null;
        }

        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;

            //Evitamos que se teletransporten varios a un mismo hab
            bool bCorrecto = false;
            TOrdenUsuario.Verbo.Val nVerbo = pOrden.m_Verbo;
            switch (nVerbo)
            {
                case TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO:
                    CBicho pBichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
                    if (pBichoHabitaculoEnElQueEsta != null)
                    {
                        bool bYaExiste = false;
                        int i = 0;
                        // The scan stops at the first empty slot, which is also the slot where a
                        // habitáculo not yet seen is stored.
                        while (i < NUM_HABITACULOS && m_apHabitaculos[i] != null && !bYaExiste)
                        {
                            bYaExiste = pBichoHabitaculoEnElQueEsta == m_apHabitaculos[i];
                            ++i;
                        }

                        if (!bYaExiste)
                        {
                            m_apHabitaculos[i] = pBichoHabitaculoEnElQueEsta;
                            bCorrecto = true;
                        }
                    }
                    else
                        bCorrecto = true;       //es correcto porque no esta dentro de un habitaculo
                    break;

                default:
                    bCorrecto = true;
                    break;
            }

            if (bCorrecto)
                Globals.g_pJuego.SendOrdenUsuario(pBicho, pOrden);

            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
    }

    /// <summary>
    /// Sends to one bicho only, after the same machine-id stamping MandaOrden does; the per-bicho
    /// orders in this class all go through here.
    /// </summary>
    public override void MandaOrdenABichoSeleccionado(TOrdenUsuario pOrden, CBicho pBichoSeleccionado)
    {
        pOrden.IdMaquina = (Globals.g_pInfoJuegoParticular.GetMiIdParticular());
        Globals.g_pJuego.SendOrdenUsuario(pBichoSeleccionado, pOrden);
    }

    /// <summary>
    /// Returns 1 for null, otherwise AddBicho's result.
    /// </summary>
    public int InsertaBicho(CBicho pBicho)
    {
        int iRetError = 1;
        if (pBicho != null)
        {
            iRetError = AddBicho(pBicho);
        }
        return iRetError;
    }

    /// <summary>
    /// Returns 1 for null, otherwise BorraBicho's result, which is 1 when the bicho was not
    /// selected.
    /// </summary>
    public int SacaBicho(CBicho pBicho)
    {
        int iRetError = 1;
        if (pBicho != null)
        {
            iRetError = BorraBicho(pBicho);
        }
        return iRetError;
    }

    /// <summary>
    /// Clears the selection and its info records. While walking it remembers the bicho driving a
    /// habitáculo, the last one met if several are; if keyboard control was on, control is switched
    /// off and a V_TERMINA_CONTROL_POR_TECLADO order naming that habitáculo is sent through the
    /// driver's own subinterface, found by the driver's token.
    /// </summary>
    public override void VaciaListaBichos()
    {
        CBicho pBichoConductorOResponsableOrdenesHabitaculo = null;
        CBicho pBichoHabitaculoEnElQueEsta = null;
        CHabitaculo pHabitaculo = null;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);

        // Circles are switched off before the list is emptied, because the helper only reaches
        // bichos still in the list.
        DesactivaCirculoDeSeleccion();
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;

            CBicho pBichoHab = pBicho.GetBichoHabitaculoEnElQueEsta();
            if (pBichoHab != null)
            {
                pHabitaculo = pBichoHab.GetHabitaculo();
            }
            if (pHabitaculo != null)
            {
                if (pBicho.GetUsaHab().EstaConduciendo())
                {
                    pBichoConductorOResponsableOrdenesHabitaculo = pBicho;
                    pBichoHabitaculoEnElQueEsta = pBichoHab;
                }
            }
            m_CBicho_Iterator.BorraAct();
        }
        m_CBicho_Iterator.End();

        // The info records go too, so no stale scenario or transfer data carries into the next
        // selection.
        m_ListaInfoBichosSel.Init();
        
        //pongo al conductor como no controlado por teclado, para que el bichoSeleccionado no pueda seguir recibiendo ordenes por posible inercia
        if (m_bControladoPorTeclado && pBichoConductorOResponsableOrdenesHabitaculo != null && pBichoHabitaculoEnElQueEsta != null)
        {
            m_bControladoPorTeclado = false;
            
            // The order goes through the subinterface that owns the driver rather than through
            // this one, whose selection is already empty.
            TOrdenUsuario pOrden = new TOrdenUsuario();
            pOrden.RellenaValoresPorDefecto();
            pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO;
            pOrden.u.pBicho = pBichoHabitaculoEnElQueEsta;
            CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorToken(pBichoConductorOResponsableOrdenesHabitaculo.GetToken());
            if (pSubInterfaz != null)
            {
                pSubInterfaz.MandaOrden(pOrden, false);
            }
        }
    }
    
    /// <summary>
    /// Membership test on the selected list only; the info records are not consulted.
    /// </summary>
    public bool CompruebaEstaSeleccionado(CBicho pBicho)
    {
        return m_ListaBichosSel.EstaInsertado(pBicho);
    }
    
    public int GetNumBichosSeleccionados()
    {
        return (int)m_ListaBichosSel.Cuenta();
    }
    
    /// <summary>
    /// Re-checks keyboard control and clears the fallback camera choice, then for each bicho turns
    /// on the circles and flashes, updates the camera of the first bicho's own subinterface when
    /// the visible viewer shows that bicho, and sends V_ATIENDE_USUARIO to bichos whose cursor
    /// flags hold value 64, as AddBicho does on insertion.
    /// </summary>
    public override void Activa()
    {
        CompruebaControlPorTeclado();
        m_CBicho_Iterator.Set(m_ListaBichosSel , true);

        CBicho pPrimerBicho = (CBicho)m_CBicho_Iterator;
        m_iEscenarioEscogidoPorVolutadPropiaParaCamara = -1;
        m_pBichoEscogidoPorVolutadPropiaParaCamara = null;

        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            // These helpers walk the whole list with the inner iterator, so with three selected
            // bichos each helper visits all three bichos three times.
            ActivaCirculoDeSeleccion();
            
            Flashea();

            // Actualizamos la camara
            if ((Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pPrimerBicho.m_nEscenario) && (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().Contains(pPrimerBicho.GetPos())))
            {
                CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pPrimerBicho);
                if (pSubInterfaz != null)
                {
                    pSubInterfaz.ActualizaCamaraAsociada();
                }
            }
            if (pBicho.GetFlagsCursor().IsSet(64u))
            {
                //Bicho en contacto con Centiman: Le mandamos la orden de atendeme.
                TOrdenUsuario pOrden = new TOrdenUsuario();
                pOrden.RellenaValoresPorDefecto();
                pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO;
                MandaOrdenABichoSeleccionado(pOrden, pBicho);
            }

            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
    }
    
    /// <summary>
    /// For each non-chusma bicho, asks its own subinterface to update its camera when the visible
    /// viewer is on that bicho's scenario and contains its position; then ends any active item and
    /// clears the leader, its scenario and the fallback scenario.
    /// </summary>
    public override void Desactiva()
    {
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;

            if (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
            {
                //Actualizamos la camara
                CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBicho);
                if (pSubInterfaz != null)
                {
                    if ((Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario) && (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().Contains(pBicho.GetPos())))
                    {
                        pSubInterfaz.ActualizaCamaraAsociada();
                    }
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        DesactivaItemMulti();

        m_pBichoQueMandaEnCambioDeCamara = null;
        m_iEscenarioDelQueMandaEnCambioCamara = -1;

        m_iEscenarioEscogidoPorVolutadPropiaParaCamara = -1;
    }
    
    /// <summary>
    /// Dead bichos are skipped, so their circle is not turned back on.
    /// </summary>
    public override void ActivaCirculoDeSeleccion()
    {
        m_CBicho_Inner_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Inner_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Inner_Iterator;
            if (!pBicho.EstaMuerto())
                pBicho.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.TYPE2);
            m_CBicho_Inner_Iterator++;
        }
        m_CBicho_Inner_Iterator.End();
    }

    public override void DesactivaCirculoDeSeleccion()
    {
        m_CBicho_Inner_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Inner_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Inner_Iterator;
            if (!pBicho.EstaMuerto())
                pBicho.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.NONE);
            m_CBicho_Inner_Iterator++;
        }
        m_CBicho_Inner_Iterator.End();
    }

    /// <summary>
    /// Removes dead bichos from the selection, switching their circle off and re-checking keyboard
    /// control, since losing a bicho can change whether the rest share one vehicle and driver. Then
    /// it removes the info record of each bicho removed, stopping once as many records as bichos
    /// are gone.
    /// </summary>
    public override void CompruebaBichosSeleccionados()
    {
        CBicho[] apBichosABorrar = new CBicho[MAX_NUM_SELECCIONADOS];
        for (int i = 0; i < MAX_NUM_SELECCIONADOS; ++i)
        {
            apBichosABorrar[i] = null;
        }

        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        int iBichos = 0;
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            if (pBicho.EstaMuerto())
            {
                m_CBicho_Iterator.BorraAct();
                apBichosABorrar[iBichos] = pBicho;
                iBichos++;
                //Comprobamos que el círculo esté bien desactivado, si lo está, no se desactiva
                pBicho.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.NONE);
                CompruebaControlPorTeclado();
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        if (iBichos > 0)
        {
            int iBichosBorrados = 0;
            m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
            while (!m_TInfoBichoSel_Iter.IsAtEnd && (iBichosBorrados < iBichos))
            {
                TInfoBichoSel pInfoBichoSel = (TInfoBichoSel)m_TInfoBichoSel_Iter;
                // Setting pInfoBichoSel to null ends this inner loop after a match, so one record
                // is removed at most once per pass.
                for (int i = 0; i < iBichos && pInfoBichoSel != null; i++)
                {
                    if (pInfoBichoSel.pBichoSel == apBichosABorrar[i])
                    {
                        pInfoBichoSel = null;
                        m_TInfoBichoSel_Iter.BorraAct();
                        iBichosBorrados++;
                    }
                }
                m_TInfoBichoSel_Iter++;
            }
            m_TInfoBichoSel_Iter.End();
        }
    }

    /// <summary>
    /// Hands out the field itself, so callers walk and change the same list this class uses.
    /// </summary>
    public override CLinkedListPtr<CBicho> GetListaBichosSeleccionados()
    {
       return m_ListaBichosSel;
    }

    /// <summary>
    /// Only the first caller becomes leader until it is cleared, though the same bicho may update
    /// its scenario. The fallback choice is dropped so it starts fresh if the leader is later
    /// cleared.
    /// </summary>
    public void SetBichoQueMandaEnCambioDeCamara(CBicho pBicho, int iEscenario)
    {
        if ((m_pBichoQueMandaEnCambioDeCamara == null) || (pBicho == m_pBichoQueMandaEnCambioDeCamara))
        {
            m_pBichoQueMandaEnCambioDeCamara = pBicho;
            m_iEscenarioDelQueMandaEnCambioCamara = iEscenario;
            //por si acaso que se esté escogiendo
            m_iEscenarioEscogidoPorVolutadPropiaParaCamara = -1;
            m_pBichoEscogidoPorVolutadPropiaParaCamara = null;
        }
    }

    /// <summary>
    /// Clears the leader, its scenario and the fallback choice when the leader is no longer
    /// selected, then returns what remains, which may be null.
    /// </summary>
    public CBicho GetBichoQueMandaEnCambioDeCamara()
    {
        //por si se han borrado los bichos y hemos llamado con setflag y setescenario
        if (m_pBichoQueMandaEnCambioDeCamara != null)
        {
            if (!m_ListaBichosSel.EstaInsertado(m_pBichoQueMandaEnCambioDeCamara))
            {
                m_pBichoQueMandaEnCambioDeCamara = null;
                m_iEscenarioDelQueMandaEnCambioCamara = -1;
                //por si acaso que se esté escogiendo
                m_iEscenarioEscogidoPorVolutadPropiaParaCamara = -1;
                m_pBichoEscogidoPorVolutadPropiaParaCamara = null;
            }
        }
        return m_pBichoQueMandaEnCambioDeCamara;
    }

    public override void GetSecuenciaCara(TValoresAnimacionCara m_tCaraSolicitada)
    {
    }

    /// <summary>
    /// Reading clears the variables first; then the base state goes through, then this class's
    /// fields in one fixed order: graphic and logical cursor ids as bytes, bicho count and
    /// pointers, info record count and records, camera flag and dive scenario, leader, items via
    /// MiSav, driver, leader scenario, fallback bicho and fallback scenario. Each call serves both
    /// directions, so any change must keep both sides in step.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int iRetError = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }
        iRetError = base.Serialise(_pRW);
        
        if (IsOk() && iRetError == 0)
        {
            // Cursor ids are stored as single bytes, so their values must fit in 0 to 255.
            m_nCursorGrafico = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGrafico);
            m_nCursorLogicoId = (CLM.Val)_pRW.savType((byte)m_nCursorLogicoId);
            if (iRetError == 0)
            {
                if (_pRW.IsWriting())
                {
                    Int32 nBichos = (int)m_ListaBichosSel.Cuenta();
                    _pRW.savType(nBichos);
                    m_CBicho_Iterator.Set(m_ListaBichosSel, true);
                    while (!m_CBicho_Iterator.IsAtEnd && iRetError == 0)
                    {
                        CBicho pBicho = (CBicho)m_CBicho_Iterator;
                        _pRW.savPtr(pBicho);
                        m_CBicho_Iterator++;
                    }
                    m_CBicho_Iterator.End();
                }
                else
                {
                    // On read, savType(0) returns the stored count; each pointer read back is
                    // inserted directly, without AddBicho's circles, orders or info records.
                    Int32 nBichos = _pRW.savType(0);
                    for (Int32 i = 0; i < nBichos && iRetError == 0; ++i)
                    {
                        CBicho pBicho = _pRW.savPtr((CBicho)null);
                        m_ListaBichosSel.Inserta(pBicho);
                    }
                }
            }
            if (iRetError == 0)
            {
                if (_pRW.IsWriting())
                {
                    Int32 nInfoBichos = (Int32)m_ListaInfoBichosSel.Cuenta();
                    _pRW.savType(nInfoBichos);
                    m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
                    while (!m_TInfoBichoSel_Iter.IsAtEnd && iRetError == 0)
                    {
                        TInfoBichoSel pInfoBicho = (TInfoBichoSel)m_TInfoBichoSel_Iter;
                        pInfoBicho.Serialise(_pRW);
                        m_TInfoBichoSel_Iter++;
                    }
                    m_TInfoBichoSel_Iter.End();
                }
                else
                {
                    Int32 nInfoBichos = _pRW.savType(0);
                    for (Int32 i = 0; i < nInfoBichos && iRetError == 0; ++i)
                    {
                        // Records are rebuilt empty and filled from the save; their last transfer
                        // element is not stored and MiSav refreshes it.
                        TInfoBichoSel pInfoBicho = new TInfoBichoSel();
                        pInfoBicho.Serialise(_pRW);
                        m_ListaInfoBichosSel.Inserta(pInfoBicho);
                    }
                }
            }
            
            m_bGestionarCambioDeCamara = _pRW.savType(m_bGestionarCambioDeCamara);
            m_iEscenarioSumergirse = _pRW.savType(m_iEscenarioSumergirse);
            m_pBichoQueMandaEnCambioDeCamara = _pRW.savPtr(m_pBichoQueMandaEnCambioDeCamara);
            // MiSav runs between the leader and driver fields, and that position is part of the
            // save layout.
            MiSav(_pRW);

            m_pBichoConductor = _pRW.savPtr(m_pBichoConductor);
            m_iEscenarioDelQueMandaEnCambioCamara = _pRW.savType(m_iEscenarioDelQueMandaEnCambioCamara);

            m_pBichoEscogidoPorVolutadPropiaParaCamara = _pRW.savPtr(m_pBichoEscogidoPorVolutadPropiaParaCamara);
            m_iEscenarioEscogidoPorVolutadPropiaParaCamara = _pRW.savType(m_iEscenarioEscogidoPorVolutadPropiaParaCamara);
            if (iRetError != 0)
            {
                LiberaVars();
                base.End();
            }
        }
        return iRetError;
    }

    ////METODOS PRIVADOS
    private int AddBicho(CBicho pBicho)
    {
        int iRetError = 0;
        if (!m_ListaBichosSel.EstaInsertado(pBicho))
        {
            if (!m_ListaBichosSel.Inserta(pBicho))
            {
                iRetError = 1;
            }
            else 
            {
                if (pBicho.GetFlagsCursor().IsSet(64u))
                {
                    //Bicho en contacto con Centiman: Le mandamos la orden de atendeme.
                    TOrdenUsuario pOrden = new TOrdenUsuario();
                    pOrden.RellenaValoresPorDefecto();
                    pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO;
                    MandaOrdenABichoSeleccionado(pOrden, pBicho);
                }
                pBicho.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.TYPE2);
                CompruebaControlPorTeclado();
            }
        }

        // The snapshot lets CompruebaCambioEscenario tell a transfer or dive that happens after
        // selection from one that happened before it.
        TInfoBichoSel pInfoBicho = new TInfoBichoSel();
        if (pInfoBicho != null)
        {
            pInfoBicho.pBichoSel = pBicho;
            pInfoBicho.pUltimoElemTransfer = pBicho.GetUltimoElementoTransferPasado();
            pInfoBicho.bRecienEmergido = pBicho.RecienEmergido();
            pInfoBicho.bRecienSumergido = pBicho.RecienSumergido();
        }
        m_ListaInfoBichosSel.Inserta(pInfoBicho);

        return iRetError;
    }

    /// <summary>
    /// Removes the bicho, clearing its circle and re-checking keyboard control, and returns 1 when
    /// it was not selected. In either case the first info record for that bicho is removed.
    /// </summary>
    private int BorraBicho(CBicho pBicho)
    {
        int iRetError = 0;
        if (!m_ListaBichosSel.Saca(pBicho))
        {
            iRetError = 1;
        }
        else
        {
            //Se desactiva el circulo de seleccion 
            //La llamada  Anim_SetCirculoSeleccion solo desactiva si esta activado
            pBicho.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.NONE);
            CompruebaControlPorTeclado();
        }

        m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
        bool bBorrado = false;
        while (!m_TInfoBichoSel_Iter.IsAtEnd && !bBorrado)
        {
            if (((TInfoBichoSel)m_TInfoBichoSel_Iter).pBichoSel == pBicho)
            {
                bBorrado = true;
                m_TInfoBichoSel_Iter.BorraAct();
            }
            m_TInfoBichoSel_Iter++;
        }
        m_TInfoBichoSel_Iter.End();

        return iRetError;
    }

    /// <summary>
    /// Returns 1 when the list refuses the item, which stops CreaItemsPorMsb and CargaItems.
    /// </summary>
    private int AddItemSubInterfazMultiple(CItemMulti pItemMulti)
    {
        int iRetError = 0;
        if (!m_ListaItemsMulti.Inserta(pItemMulti))
        {
            iRetError = 1;
        }
        return iRetError;
    }

    private int BorraItemSubInterfazMultiple(CItemMulti pItemMulti)
    {
        int iRetError = 0;
        if (!m_ListaItemsMulti.Saca(pItemMulti))
        {
            iRetError = 1;
        }
        return iRetError;
    }
    
    /// <summary>
    /// Starts the item and adopts it only if it reports itself active afterwards; then the state
    /// becomes ITEM_ACTIVO and the cursor switches to the item's own. An item that is not active
    /// after IniciaActivacion leaves the previous state and cursor alone.
    /// </summary>
    private void ActivaItemMulti(CItemMulti pItem)
    {
        pItem.IniciaActivacion();
        if (pItem.CompruebaEstasActivo())
        {
            m_pItemActivo = pItem;
            m_Estado = TEstado.ITEM_ACTIVO;
            m_nCursorLogicoId = m_pItemActivo.GetCursorLogico();
            m_pCursorLogico = CTablaCLM.FindCursorLogicoMulti(m_nCursorLogicoId);
        }
    }

    /// <summary>
    /// Deactivates the item if it is still running and forgets it; the selection cursor is
    /// re-picked here only while something is selected, otherwise the next Run re-picks it.
    /// </summary>
    private void DesactivaItemMulti()
    {
        if (m_pItemActivo != null)
        {
            if (m_pItemActivo.CompruebaEstasActivo())
                m_pItemActivo.Desactiva();
            m_pItemActivo = null;
            if(m_ListaBichosSel.Cuenta() != 0)
                SeleccionaCursorLogicoSinItemActivo();
        }
    }

    /// <summary>
    /// Picks the cursor from the keys and the selection. The default is the arrow, or the sensitive
    /// cursor with SHIFT. With CONTROL: all chusma gives apostarse, then a shared habitáculo
    /// without flag value 128 and with a driver gives conducir, else a bicho with one of the listed
    /// FlagsLleva numbers gives pistola. Without CONTROL: a bicho in a habitáculo gives escalar for
    /// a lift or conducir for flag value 4 with a driver; else a bicho on a ladder gives escalar.
    /// </summary>
    private void SeleccionaCursorLogicoSinItemActivo()
    {
        CLM.Val nLogicoId = CLM.Val.CUR_FLECHA_M;

        if (m_bSHIFTPulsado)
        {
            nLogicoId = CLM.Val.CUR_SENSIBLE_M;
        }

        CFlags pFlags = new CFlags();
        // Both all-bits start set only for a non-empty selection, so an empty one never counts as
        // all chusma or all in one habitáculo.
        if (m_ListaBichosSel.Cuenta() != 0)
        {
            pFlags.Set(FL_TODOS_EN_EL_MISMO_HABITACULO | FL_TODOS_CHUSMA);
        }

        CBicho pBichoHabitaculoComun = null;
        CHabitaculo pHabitaculo = null;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            CBicho pBichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();

            if (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
            {
                pFlags.Clear(FL_TODOS_CHUSMA);
            }
            if (pBichoHabitaculoEnElQueEsta != null)
            {
                pFlags.Set(FL_ALGUNO_EN_HABITACULO);
                // pHabitaculo is the habitáculo of the first bicho met inside one; the branches
                // below read it whenever either habitáculo bit is set.
                if (pBichoHabitaculoComun == null)
                {
                    pBichoHabitaculoComun = pBichoHabitaculoEnElQueEsta;
                    pHabitaculo = pBichoHabitaculoComun.GetHabitaculo();
                }
                if (pFlags.IsSet(FL_TODOS_EN_EL_MISMO_HABITACULO) && pBichoHabitaculoComun != pBichoHabitaculoEnElQueEsta)
                {
                    pFlags.Clear(FL_TODOS_EN_EL_MISMO_HABITACULO);
                }
            }
            else
            {
                pFlags.Clear(FL_TODOS_EN_EL_MISMO_HABITACULO);
            }

            CBicho.TEstadoFisico nEstadoFisico = pBicho.GetEstadoFisico();
            if (nEstadoFisico == CBicho.TEstadoFisico.FST_ESCALANDO || nEstadoFisico == CBicho.TEstadoFisico.FST_CEDIENDO_POSICION_ESCALERA ||
                nEstadoFisico == CBicho.TEstadoFisico.FST_CEDIENDO_POSICION_ESCALERA_POS)
            {
                pFlags.Set(FL_ALGUNO_ESCALANDO_ESCALA);
            }

            // Counts for FL_ALGUNO_PUEDE_DISPARAR only when the bicho also stands outside any
            // habitáculo and is walking or crouched.
            if (pInfoAliado.FlagsLleva.IsSetFlagNum(6u) ||
                pInfoAliado.FlagsLleva.IsSetFlagNum(8u) ||
                pInfoAliado.FlagsLleva.IsSetFlagNum(24u) ||
                pInfoAliado.FlagsLleva.IsSetFlagNum(41u) ||
                pInfoAliado.FlagsLleva.IsSetFlagNum(42u))
            {
                if (pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO ||
                        pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO)
                    {
                        pFlags.Set(FL_ALGUNO_PUEDE_DISPARAR);
                    }
                }
            }

            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();


        // The CONTROL checks run in this order, so a shared habitáculo that can be driven
        // overrides apostarse for an all-chusma group.
        if (m_bCONTROLPulsado)
        {
            if (pFlags.IsSet(FL_TODOS_CHUSMA))
            {
                nLogicoId = CLM.Val.CUR_APOSTARSE_M;
            }
            if (pFlags.IsSet(FL_TODOS_EN_EL_MISMO_HABITACULO))
            {
                if ((pHabitaculo.GetnFlags() & 128u) == 0 && pHabitaculo.TieneConductor())
                {
                    nLogicoId = CLM.Val.CUR_CONDUCIR_M;
                }
            }
            else if(CompruebaPonerCursorArma())
            {
                nLogicoId = CLM.Val.CUR_PISTOLA_M;
            }
        }
        else if (pFlags.IsSet(FL_TODOS_EN_EL_MISMO_HABITACULO) || pFlags.IsSet(FL_ALGUNO_EN_HABITACULO))
        {
            // pHabitaculo comes from the first bicho found inside a habitáculo, so when bichos sit
            // in different ones, that first one decides.
            if (pHabitaculo.GetTipo() == CHabitaculo.TType.ASCENSOR)
            {
                nLogicoId = CLM.Val.CUR_ESCALAR_ESCALA_M;               
            }
            else if ((pHabitaculo.GetnFlags() & 4u) != 0 && pHabitaculo.TieneConductor())
            {
                nLogicoId = CLM.Val.CUR_CONDUCIR_M;
            }
        }
        else if (pFlags.IsSet(FL_ALGUNO_ESCALANDO_ESCALA))
        {
            nLogicoId = CLM.Val.CUR_ESCALAR_ESCALA_M;
        }
        // The lookup runs only when the id changes, so the same cursor object is kept across
        // frames.
        if (nLogicoId != m_nCursorLogicoId)
        {
            m_nCursorLogicoId = nLogicoId;
            m_pCursorLogico = CTablaCLM.FindCursorLogicoMulti(m_nCursorLogicoId);
        }
    }

    /// <summary>
    /// Starts keyboard control when every selected bicho shares one vehicle with a driver who is
    /// not leaving it: records the driver, sets the flag and sends V_EMPIEZA_CONTROL_POR_TECLADO
    /// naming the vehicle. When that stops being true while control is on, it sends
    /// V_TERMINA_CONTROL_POR_TECLADO to the recorded driver, naming the habitáculo that driver is
    /// in now, and notifies the end.
    /// </summary>
    private void CompruebaControlPorTeclado()
    {
        CBicho pBichoCondOResp = DameConductorSiTodosEnElMismoVehiculo();
        CBicho pBichoHab = null;
        if (pBichoCondOResp != null)
        {
            pBichoHab = pBichoCondOResp.GetBichoHabitaculoEnElQueEsta();
        }
        if (pBichoCondOResp != null)
        {
            if (!m_bControladoPorTeclado && pBichoCondOResp.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO)
            {
                m_pBichoConductor = pBichoCondOResp;
                // The flag is set before NotificaComienzaControlPorTeclado, which calls back into
                // this method; the nested call then sees control already on and does nothing.
                m_bControladoPorTeclado = true;

                TOrdenUsuario pOrden = new TOrdenUsuario();
                pOrden.RellenaValoresPorDefecto();
                pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO;
                pOrden.u.pBicho = pBichoHab;
                MandaOrdenABichoSeleccionado(pOrden, pBichoCondOResp);
                //Hacemos las acciones pertinentes.
                NotificaComienzaControlPorTeclado();
            }
        }
        else
        {
            if (m_bControladoPorTeclado && (m_pBichoConductor != null))
            {
                CBicho pBichoHabitaculoEnElQueEsta = m_pBichoConductor.GetBichoHabitaculoEnElQueEsta();
                m_bControladoPorTeclado = false;

                TOrdenUsuario pOrden = new TOrdenUsuario();
                pOrden.RellenaValoresPorDefecto();
                pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO;
                pOrden.u.pBicho = pBichoHabitaculoEnElQueEsta;
                MandaOrdenABichoSeleccionado(pOrden, m_pBichoConductor);
                //Hacemos las acciones pertinentes.
                NotificaFinControlPorTeclado();
            }
        }
    }

    /// <summary>
    /// Finds the first selected bicho that is driving a habitáculo and sends it the five vehicle
    /// key states as one V_CONDUCE_SEGUN_TECLADO order.
    /// </summary>
    private void CompruebaGestionaEstadoTeclas()
    {
        CBicho pBichoCondOResp = null;

        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd && pBichoCondOResp == null)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            CBicho pBichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
            if (pBichoHabitaculoEnElQueEsta != null)
            {
                if (pBicho.GetUsaHab().EstaConduciendo())
                {
                    pBichoCondOResp = pBicho;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        TOrdenUsuario pOrden = new TOrdenUsuario();
        pOrden.RellenaValoresPorDefecto();
        pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO;
        pOrden.u.InfoControlTeclado.bIzquierda = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_LEFT);
        pOrden.u.InfoControlTeclado.bDerecha = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_RIGHT);
        pOrden.u.InfoControlTeclado.bArriba = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_UP);
        pOrden.u.InfoControlTeclado.bAbajo = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_DOWN);
        pOrden.u.InfoControlTeclado.bTurbo = GlobalMembers.GetJVKeyStatus(TJVKey.JVK_VEHICULO_TURBO);
        MandaOrdenABichoSeleccionado(pOrden, pBichoCondOResp);
    }

    /// <summary>
    /// Moves the camera after scenario changes. With a leader set, the leader is tracked; otherwise
    /// a fallback is picked from the info records and tracked the same way. A tracked change moves
    /// the camera only while m_bGestionarCambioDeCamara is set and the viewer still shows the
    /// scenario the bicho left. Two passes over the info records then flash bichos whose scenario
    /// changed and refresh the per-frame snapshot.
    /// </summary>
    private void CompruebaCambioEscenario()
    {
        //CAMARA PARA ENCONTRAR EL PRIMER BICHO AL QUE TODOS TENGAN QUE IR
        if (m_pBichoQueMandaEnCambioDeCamara != null)
        {
            bool bSumergido = m_pBichoQueMandaEnCambioDeCamara.RecienSumergido();
            bool bEmergido = m_pBichoQueMandaEnCambioDeCamara.RecienEmergido();
            TElementoTransfer pElemTransfer = m_pBichoQueMandaEnCambioDeCamara.GetUltimoElementoTransferPasado();

            //gestiona la camara
            if (m_iEscenarioDelQueMandaEnCambioCamara != m_pBichoQueMandaEnCambioDeCamara.m_nEscenario)
            {
                // Emerging or submerging: origin is the stored scenario and destination the
                // current one. Submerging only records the destination and clears the bicho's
                // flag; emerging runs the emerge camera, requests an enemy flash for the
                // destination and clears the flag.
                if (bSumergido || bEmergido)
                {
                    int iEscenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
                    int iEscenarioDestino = m_pBichoQueMandaEnCambioDeCamara.m_nEscenario;
                    int iEscenarioOrigen = m_iEscenarioDelQueMandaEnCambioCamara;
                    if (m_bGestionarCambioDeCamara && iEscenarioDestino != -1 && iEscenarioOrigen != -1)
                    {
                        if ((iEscenarioDestino == m_pBichoQueMandaEnCambioDeCamara.m_nEscenario) && (iEscenarioSeleccionado != m_pBichoQueMandaEnCambioDeCamara.m_nEscenario) && (iEscenarioSeleccionado == iEscenarioOrigen))
                        {
                            if (bSumergido)
                            {
                                m_iEscenarioSumergirse = m_pBichoQueMandaEnCambioDeCamara.m_nEscenario;
                                m_pBichoQueMandaEnCambioDeCamara.SetRecienSumergido(false);
                            }
                            else
                            {
                                Misc.GestionaCamaraAlEmerger(m_pBichoQueMandaEnCambioDeCamara, m_pBichoQueMandaEnCambioDeCamara.GetDescPos_INSTANCE(), m_pBichoQueMandaEnCambioDeCamara.GetAngulo());
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                                m_pBichoQueMandaEnCambioDeCamara.SetRecienEmergido(false);
							}
                        }
                    }
                    else
                    {
                        // The viewer already shows the bicho's scenario, so later changes are
                        // allowed to move the camera.
                        if (iEscenarioSeleccionado == m_pBichoQueMandaEnCambioDeCamara.m_nEscenario)
                        {
                            m_bGestionarCambioDeCamara = true;
                        }
                    }
                    // Stored on every path, so the same change is not handled twice.
                    m_iEscenarioDelQueMandaEnCambioCamara = m_pBichoQueMandaEnCambioDeCamara.m_nEscenario;
                }
                else //por lo que he visto en todo esto esta la solucion para el cambio de escenario
                {
                    int iEscenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
                    int iEscenarioDestino = -1;
                    int iEscenarioOrigen = -1;

                    // Origin and destination come from how the bicho moved: an interscenario lift
                    // uses the stored and current scenario and enables camera handling at once; a
                    // door or window uses its own scenario and its destination; an auto-transfer
                    // sector uses its scenario index and the destination from its transfer info.
                    // With none of these both stay -1 and the camera does not move.
                    if (m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                    {
                        iEscenarioOrigen = m_iEscenarioDelQueMandaEnCambioCamara;
                        iEscenarioDestino = m_pBichoQueMandaEnCambioDeCamara.m_nEscenario;
                        m_bGestionarCambioDeCamara = true;
                    }
                    else if (pElemTransfer != null)
                    {
                        if (pElemTransfer.pVentanaOPuerta != null)
                        {
                            iEscenarioOrigen = pElemTransfer.pVentanaOPuerta.m_nEscenario;
                            iEscenarioDestino = Misc.GetEscenarioDestinoTransfer(pElemTransfer.pVentanaOPuerta);
                        }
                        else if (pElemTransfer.pSectorAutoTransfer != null)
                        {
                            CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(pElemTransfer.pSectorAutoTransfer);
                            iEscenarioOrigen = pElemTransfer.pSectorAutoTransfer.GetIndiceEscenario();
                            iEscenarioDestino = pATInfo.GetEscenarioDestino();
                        }
                    }

                    // Example: the viewer shows 3 and the leader steps through a door in 3 leading
                    // to 5; origin 3, destination 5, selected 3, so the door camera runs and, once
                    // the viewer no longer shows the stored scenario 3, enemies in 5 are flashed.
                    if (m_bGestionarCambioDeCamara && iEscenarioDestino != -1 && iEscenarioOrigen != -1)
                    {
                        /// gestiona 2
                        if((iEscenarioDestino == m_pBichoQueMandaEnCambioDeCamara.m_nEscenario) && (iEscenarioSeleccionado != m_pBichoQueMandaEnCambioDeCamara.m_nEscenario) && (iEscenarioSeleccionado == iEscenarioOrigen))
                        {
                            if (m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                            {
                                Misc.TransicionCamara(m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), Misc.GetGiroVisorActual() , m_pBichoQueMandaEnCambioDeCamara.GetBichoHabitaculoEnElQueEsta().GetAngulo(), null, false, false, false);
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                            }
                            else if (pElemTransfer.pVentanaOPuerta != null)
                            {
                                Misc.GestionaCamaraAlTransferir(m_pBichoQueMandaEnCambioDeCamara, pElemTransfer.pVentanaOPuerta);
                                
                                if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != m_iEscenarioDelQueMandaEnCambioCamara)
                                {
                                    Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                                }
                            }
                            else if (pElemTransfer.pSectorAutoTransfer != null)
                            {
                                TAngulo pAngulo = Misc.GetGiroVisorActual();
                                Misc.GestionaCamaraAlAutotransferir(m_pBichoQueMandaEnCambioDeCamara, m_pBichoQueMandaEnCambioDeCamara.GetpDescPos(), pAngulo);
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                            }
                        }
                        else if (iEscenarioSeleccionado == m_pBichoQueMandaEnCambioDeCamara.m_nEscenario)
                        {
                            m_bGestionarCambioDeCamara = true;
                        }
                        //fin gestiona 2
                    }
                    else if (iEscenarioSeleccionado == m_pBichoQueMandaEnCambioDeCamara.m_nEscenario)
                    {
                        m_bGestionarCambioDeCamara = true;
                    }
                    m_iEscenarioDelQueMandaEnCambioCamara = m_pBichoQueMandaEnCambioDeCamara.m_nEscenario;
                }
            }
        }
        else
        {
            // A fallback is searched for only when none is held; the first record whose bicho
            // changed scenario and either rides an interscenario lift, passed a transfer element
            // other than the snapshot, or just emerged or submerged is chosen, and its recorded
            // scenario becomes the origin.
            if (m_pBichoEscogidoPorVolutadPropiaParaCamara == null)
            {
                m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
                TInfoBichoSel pInfoBicho = null;
                while (!m_TInfoBichoSel_Iter.IsAtEnd && pInfoBicho == null)
                {
                    TInfoBichoSel pInfoBichoSel = (TInfoBichoSel)m_TInfoBichoSel_Iter;
                    TElementoTransfer pElemTransfer = pInfoBichoSel.pBichoSel.GetUltimoElementoTransferPasado();
                    if (pInfoBichoSel.iEscenario != pInfoBichoSel.pBichoSel.m_nEscenario)
                    {
                        //por si procede
                        if (pInfoBichoSel.pBichoSel.GetBichoHabitaculoEnElQueEsta() != null && pInfoBichoSel.pBichoSel.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                        {
                            pInfoBicho = pInfoBichoSel;
                        }
                        //si llego aqui es que esta transfiriendo a otro escenario
                        else if (pElemTransfer != null && pElemTransfer != pInfoBichoSel.pUltimoElemTransfer)
                        {
                            pInfoBicho = pInfoBichoSel;
                        }
                        else if (pInfoBichoSel.pBichoSel.RecienEmergido())
                        {
                            pInfoBichoSel.bRecienEmergido = true;
                            pInfoBicho = pInfoBichoSel;
                        }
                        else if (pInfoBichoSel.pBichoSel.RecienSumergido())
                        {
                            pInfoBichoSel.bRecienSumergido = true;
                            pInfoBicho = pInfoBichoSel;
                        }
                    }
                    m_TInfoBichoSel_Iter++;
                }
                m_TInfoBichoSel_Iter.End();
                if (pInfoBicho != null)
                {
                    m_pBichoEscogidoPorVolutadPropiaParaCamara = pInfoBicho.pBichoSel;
                    m_iEscenarioEscogidoPorVolutadPropiaParaCamara = pInfoBicho.iEscenario;
                }
            }
            //gestiona exactamente igual que el de la camaraq ue me debe marcar los demas
            if (m_pBichoEscogidoPorVolutadPropiaParaCamara != null && m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario != m_iEscenarioEscogidoPorVolutadPropiaParaCamara)
            {
                // Same handling as the leader path, except that the scenario stored afterwards
                // goes through Misc.GestEscenarioPadreDeEscenarioSiLoTiene instead of being the
                // raw scenario.
                bool bSumergido = m_pBichoEscogidoPorVolutadPropiaParaCamara.RecienSumergido();
                bool bEmergido = m_pBichoEscogidoPorVolutadPropiaParaCamara.RecienEmergido();
                TElementoTransfer pElemTransfer = m_pBichoEscogidoPorVolutadPropiaParaCamara.GetUltimoElementoTransferPasado();

                //gestiona la camara
                if (bSumergido || bEmergido)
                {
                    int iEscenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
                    int iEscenarioDestino = m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario;
                    int iEscenarioOrigen = m_iEscenarioEscogidoPorVolutadPropiaParaCamara;
                    if (m_bGestionarCambioDeCamara && iEscenarioDestino != -1 && iEscenarioOrigen != -1)
                    {
                        if ((iEscenarioDestino == m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario) && (iEscenarioSeleccionado != m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario) && (iEscenarioSeleccionado == iEscenarioOrigen))
                        {
                            if (bSumergido)
                            {
                                m_iEscenarioSumergirse = m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario;
                                m_pBichoEscogidoPorVolutadPropiaParaCamara.SetRecienSumergido(false);
                            }
                            else
                            {
                                Misc.GestionaCamaraAlEmerger(m_pBichoEscogidoPorVolutadPropiaParaCamara, m_pBichoEscogidoPorVolutadPropiaParaCamara.GetDescPos_INSTANCE(), m_pBichoEscogidoPorVolutadPropiaParaCamara.GetAngulo());
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                                m_pBichoEscogidoPorVolutadPropiaParaCamara.SetRecienEmergido(false);
                            }
                        }
                    }
                    else
                    {
                        if (iEscenarioSeleccionado == m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario)
                        {
                            m_bGestionarCambioDeCamara = true;
                        }
                    }
                    m_iEscenarioEscogidoPorVolutadPropiaParaCamara = Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario);
                }
                else //por lo que he visto en todo esto esta la solucion para el cambio de escenario
                {
                    int iEscenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
                    int iEscenarioDestino = -1;
                    int iEscenarioOrigen = -1;

                    if (m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                    {
                        iEscenarioOrigen = m_iEscenarioEscogidoPorVolutadPropiaParaCamara;
                        iEscenarioDestino = m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario;
                        m_bGestionarCambioDeCamara = true;
                    }
                    else if (pElemTransfer != null)
                    {
                        if (pElemTransfer.pVentanaOPuerta != null)
                        {
                            iEscenarioOrigen = pElemTransfer.pVentanaOPuerta.m_nEscenario;
                            iEscenarioDestino = Misc.GetEscenarioDestinoTransfer(pElemTransfer.pVentanaOPuerta);
                        }
                        else if (pElemTransfer.pSectorAutoTransfer != null)
                        {
                            CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(pElemTransfer.pSectorAutoTransfer);
                            iEscenarioOrigen = pElemTransfer.pSectorAutoTransfer.GetIndiceEscenario();
                            iEscenarioDestino = pATInfo.GetEscenarioDestino();
                        }
                    }

                    if (m_bGestionarCambioDeCamara && iEscenarioDestino != -1 && iEscenarioOrigen != -1)
                    {
                        if ((iEscenarioDestino == m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario) && (iEscenarioSeleccionado != m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario) && (iEscenarioSeleccionado == iEscenarioOrigen))
                        {
                            if (m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta() != null && m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                            {
                                Misc.TransicionCamara(m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta().GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), m_pBichoEscogidoPorVolutadPropiaParaCamara.GetBichoHabitaculoEnElQueEsta().GetAngulo(), null, false, false, false);
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                            }
                            else if (pElemTransfer.pVentanaOPuerta != null)
                            {
                                Misc.GestionaCamaraAlTransferir(m_pBichoEscogidoPorVolutadPropiaParaCamara, pElemTransfer.pVentanaOPuerta);
                                if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != m_iEscenarioEscogidoPorVolutadPropiaParaCamara)
                                {
                                    Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                                }
                            }
                            else if (pElemTransfer.pSectorAutoTransfer != null)
                            {
                                TAngulo pAngulo = Misc.GetGiroVisorActual();
                                Misc.GestionaCamaraAlAutotransferir(m_pBichoEscogidoPorVolutadPropiaParaCamara, m_pBichoEscogidoPorVolutadPropiaParaCamara.GetpDescPos(), pAngulo);
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioDestino);
                            }
                        }
                    }
                    else
                    {
                        if (iEscenarioSeleccionado == m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario)
                        {
                            m_bGestionarCambioDeCamara = true;
                        }
                    }
                    m_iEscenarioEscogidoPorVolutadPropiaParaCamara = Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoEscogidoPorVolutadPropiaParaCamara.m_nEscenario);
                }
            }
        }
        //RECORREMOS TODOS LOS BICHOS PARA VER SI ESTAN EN EL MISMO ESCENARIO
        m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
        // Bichos whose scenario changed, compared through
        // Misc.GestEscenarioPadreDeEscenarioSiLoTiene on both sides, flash, or their habitáculo
        // flashes if they are in one; the record then takes the raw current scenario.
        while (!m_TInfoBichoSel_Iter.IsAtEnd)
        {
            TInfoBichoSel pInfoBicho = (TInfoBichoSel)m_TInfoBichoSel_Iter;
            if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(pInfoBicho.iEscenario) != Misc.GestEscenarioPadreDeEscenarioSiLoTiene(pInfoBicho.pBichoSel.m_nEscenario))
            {
                if (pInfoBicho.pBichoSel.GetBichoHabitaculoEnElQueEsta() != null)
                {
                    pInfoBicho.pBichoSel.GetBichoHabitaculoEnElQueEsta().FlasheaPorSeleccion();
                }
                else
                {
                    pInfoBicho.pBichoSel.FlasheaPorSeleccion();
                }
                pInfoBicho.iEscenario = pInfoBicho.pBichoSel.m_nEscenario;
            }
            m_TInfoBichoSel_Iter++;
        }
        m_TInfoBichoSel_Iter.End();


        //RECORRO LISTA Y ACTUALIZO TODOS LOS VALORES DE TRANSFERENCIA Y DE MAR Y DE TAL
        m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
        // This snapshot has to come last: the next frame's test for a new transfer element
        // compares against it.
        while (!m_TInfoBichoSel_Iter.IsAtEnd)
        {
            TInfoBichoSel pInfoBicho = (TInfoBichoSel)m_TInfoBichoSel_Iter;
            pInfoBicho.pUltimoElemTransfer = pInfoBicho.pBichoSel.GetUltimoElementoTransferPasado();
            pInfoBicho.bRecienEmergido = pInfoBicho.pBichoSel.RecienEmergido();
            pInfoBicho.bRecienSumergido = pInfoBicho.pBichoSel.RecienSumergido();
            m_TInfoBichoSel_Iter++;
        }
        m_TInfoBichoSel_Iter.End();
    }

    /// <summary>
    /// Returns the driver only when every selected bicho is inside the same habitáculo, and a
    /// driver counts only if that habitáculo has flag value 256. Example: A driving and B riding in
    /// V with that flag give A; adding C on foot gives null. An empty selection gives null, since
    /// no driver is found.
    /// </summary>
    private CBicho DameConductorSiTodosEnElMismoVehiculo()
    {
        CBicho pBichoConductor = null;
        bool bTodosEnElMismoVehiculo = true;
        CBicho pBichoColectivo = null;
        m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo.IsAtEnd && bTodosEnElMismoVehiculo)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo;
            CBicho pBichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
            if (pBichoHabitaculoEnElQueEsta != null)
            {
                if (pBichoColectivo == null)
                {
                    pBichoColectivo = pBichoHabitaculoEnElQueEsta;
                }
                if (pBichoHabitaculoEnElQueEsta == pBichoColectivo)
                {
                    CHabitaculo pHabitaculo = pBichoHabitaculoEnElQueEsta.GetHabitaculo();
                    if (pBicho.GetUsaHab().EstaConduciendo() && ((pHabitaculo.GetnFlags() & 256u) != 0))
                    {
                        pBichoConductor = pBicho;
                    }
                }
                else
                {
                    bTodosEnElMismoVehiculo = false;
                }
            }
            else
            {
                bTodosEnElMismoVehiculo = false;
            }
            m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo++;
        }
        m_CBicho_Iterator_DameConductorSiTodosEnElMismoVehiculo.End();
        if (!bTodosEnElMismoVehiculo)
        {
            pBichoConductor = null;
        }
        return pBichoConductor;
    }

    /// <summary>
    /// Flashes each living bicho, or instead the habitáculo holding it when it is inside one.
    /// </summary>
    public override void Flashea()
    {
        m_CBicho_Inner_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Inner_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Inner_Iterator;
            if (!pBicho.EstaMuerto())
            {
                if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
                {
                    pBicho.GetBichoHabitaculoEnElQueEsta().FlasheaPorSeleccion();
                }
                else
                {
                    pBicho.FlasheaPorSeleccion();
                }
            }
            m_CBicho_Inner_Iterator++;
        }
        m_CBicho_Inner_Iterator.End();
    }

    /// <summary>
    /// True as soon as one bicho's FlagsLleva holds any of the listed flag numbers; bichos without
    /// ally info are skipped. Unlike the test in SeleccionaCursorLogicoSinItemActivo, posture and
    /// habitáculo are not checked.
    /// </summary>
    private bool CompruebaPonerCursorArma()
    {
        bool bPonerCursorArma = false;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd && !bPonerCursorArma)
        {
            TInfoAliado pInfoAliado = ((CBicho)m_CBicho_Iterator).GetInfoAliado();
            if (pInfoAliado != null)
            {
                if (pInfoAliado.FlagsLleva.IsSetFlagNum(6u) ||
                    pInfoAliado.FlagsLleva.IsSetFlagNum(8u) ||
                    pInfoAliado.FlagsLleva.IsSetFlagNum(24u) ||
                    pInfoAliado.FlagsLleva.IsSetFlagNum(41u) ||
                    pInfoAliado.FlagsLleva.IsSetFlagNum(42u))
                {
                    bPonerCursorArma = true;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
        return bPonerCursorArma;
    }

    //Funciones que rellenan la tabla, para que no se haga muy grande
    private void RellenaTablaVisualizacionConNingunItemDisponible(TEstadoControl[] aControles, ref uint puIndex)
    {
        // Every item is written inactive except attack and no-attack, which need chusmas. A chusma
        // with general flag value 2097152 enables no-attack and one without it enables attack, so
        // a mixed group of chusmas enables both.
        bool bHayChusmas = false;
        bool bTodosQuierenAtacar = false;
        bool bTodosQuierenNoAtacar = false;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
            if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            {
                bHayChusmas = true;
                if (pInfoAliado.FlagsGenerales.IsSet(2097152u))
                {
                    bTodosQuierenNoAtacar = true;
                }
                else
                {
                    bTodosQuierenAtacar = true;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd)
        {
            CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
            IdElem.Val nIdElem = pItem.GetIdElem();
            bool bActivo = false;
            bool bActivado = (pItem == m_pItemActivo);
            bool bPresionado = false;
            IdItemMulti.Val pIdItem = pItem.GetIdItem();
            switch (pIdItem)
            {
                case IdItemMulti.Val.IT_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenAtacar;
                    break;
                case IdItemMulti.Val.IT_NO_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenNoAtacar;
                    break;
            default:
                break;
            }
            aControles[puIndex++].SetItem(nIdElem, bActivo, bActivado, bPresionado, -1, -1);
            m_CItemMulti_Iterator++;
        }
        m_CItemMulti_Iterator.End();
    }

    /// <summary>
    /// Most items are enabled; exit, keyboard on and off, dive and surface are not. Crouch is
    /// enabled when some non-WHISKY bicho is not preferring to crouch, stand when some is, and a
    /// mixed group enables both and marks both activado. Apostarse items need a chusma; pistol
    /// needs a non-chusma with flag number 6 outside any habitáculo, walking or crouched, without
    /// general flag values 256 and 4096.
    /// </summary>
    private void RellenaTablaVisualizacionConTodosLosItemsDisponibles(TEstadoControl[] aControles, ref uint puIndex)
    {
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        bool bEspecAgachado = false;
        bool bNoEspecAgachado = false;
        bool bHayChusmas = false;
        bool bTodosQuierenAtacar = false;
        bool bTodosQuierenNoAtacar = false;
        bool bTodosPuedenDisparar = false;
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
            if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            {
                bHayChusmas = true;
                if (pInfoAliado.FlagsGenerales.IsSet(2097152u))
                {
                    bTodosQuierenNoAtacar = true;
                }
                else
                {
                    bTodosQuierenAtacar = true;
                }
            }
            else if (pInfoAliado.FlagsLleva.IsSetFlagNum(6u))
            {
                if (pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO ||
                        pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO)
                    {
                        if (!pInfoAliado.FlagsGenerales.IsSet(256u) && !pInfoAliado.FlagsGenerales.IsSet(4096u))
                        {
                            bTodosPuedenDisparar = true;
                        }
                    }
                }
            }
            if (IdAliado.GetIdAliadoPorBicho(pBicho) != IdAliado.Val.ID_WHISKY)
            {
                if (pBicho.EstaPreferentementeAgachado())
                {
                    bEspecAgachado = true;
                }
                else
                {
                    bNoEspecAgachado = true;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd)
        {
            CItemMulti pItem = (CItemMulti)(m_CItemMulti_Iterator);
            IdElem.Val nIdElem = pItem.GetIdElem();
            bool bActivo = true;
            bool bPresionado = false;
            bool bActivado = pItem == m_pItemActivo;
            IdItemMulti.Val pIdItem = pItem.GetIdItem();
            switch (pIdItem)
            {
                case IdItemMulti.Val.IT_SALIR_M:
                case IdItemMulti.Val.IT_TECLADOON_M:
                case IdItemMulti.Val.IT_TECLADOOFF_M:
                    bActivo = false;
                    break;
                case IdItemMulti.Val.IT_AGACHARSE_M:
                    if (bNoEspecAgachado)
                    {
                        bActivo = true;
                        if (bEspecAgachado) bActivado = true;
                    }
                    else
                    {
                        bActivo = false;
                    }
                    break;
                case IdItemMulti.Val.IT_LEVANTARSE_M:
                    if (bEspecAgachado)
                    {
                        bActivo = true;
                        if (bNoEspecAgachado) bActivado = true;
                    }
                    else
                    {
                        bActivo = false;
                    }
                    break;
                case IdItemMulti.Val.IT_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenAtacar;
                    break;
                case IdItemMulti.Val.IT_NO_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenNoAtacar;
                    break;
                case IdItemMulti.Val.IT_AP_DEPIE_M:
                case IdItemMulti.Val.IT_AP_TUMBADO_M:
                case IdItemMulti.Val.IT_AP_ARRODILLADO_M:
                    bActivo = bHayChusmas;
                    break;
                case IdItemMulti.Val.IT_PISTOLA_M:
                    bActivo = bTodosPuedenDisparar;
                    break;
                case IdItemMulti.Val.IT_SUMERGIR_M:
                    bActivo = false;
                    break;
                case IdItemMulti.Val.IT_EMERGER_M:
                    bActivo = false;
                    break;
                default:
                    break;
            }
            aControles[puIndex++].SetItem(nIdElem, bActivo, bActivado, bPresionado, -1, -1);
            m_CItemMulti_Iterator++;
        }
        m_CItemMulti_Iterator.End();
    }

    /// <summary>
    /// Exit is enabled in every case and shown pressed when no bicho sits in a habitáculo other
    /// than a lift and the last lift checked is moving. Keyboard on and off follow the bichos'
    /// general flags, and the attack items follow the same chusma rule as the other helpers.
    /// </summary>
    private void RellenaTablaVisualizacionConItemsDisponiblesEnHabitaculo(TEstadoControl[] aControles, ref uint puIndex)
    {
        bool bHayChusmas = false;
        bool bHayTecladoOn = false;
        bool bHayTecladoOff = false;
        bool bTodosQuierenAtacar = false;
        bool bTodosQuierenNoAtacar = false;
        bool bTodosEmergidos = false;
        bool bRellenado = true;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);

        while (!m_CBicho_Iterator.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iterator;
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
            if (pInfoAliado.FlagsGenerales.IsSet(64u))
            {
                bHayTecladoOff = true;
            }
            else if (pInfoAliado.FlagsGenerales.IsSet(FL_TODOS_SIN_ITEMS))
            {
                bHayTecladoOn = true;
            }
            if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
            {
                bHayChusmas = true;
                if (pInfoAliado.FlagsGenerales.IsSet(2097152u))
                {
                    bTodosQuierenNoAtacar = true;
                }
                else
                {
                    bTodosQuierenAtacar = true;
                }
            }
            if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                TipoBicho nTipo = pBicho.GetBichoHabitaculoEnElQueEsta().GetTipoBicho();
                if (nTipo == TipoBicho.TPB_ASCENSOR || nTipo == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS)
                {
                    TInfoAscensor pInfoAscensor = (TInfoAscensor)pBicho.GetBichoHabitaculoEnElQueEsta().GetInfoEspecial();
                    if (pInfoAscensor != null)
                    {
                        // Each lift met overwrites the value, so the last bicho walked that sits
                        // in a lift decides.
                        bTodosEmergidos = pInfoAscensor.bSeEstaMoviendo;
                    }
                }
                else
                {
                    bRellenado = false;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();
        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd)
        {
            CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
            IdElem.Val nIdElem = pItem.GetIdElem();
            bool bActivo = false;
            bool bActivado = pItem == m_pItemActivo;
            bool bPresionado = false;
            IdItemMulti.Val pIdItem = pItem.GetIdItem();
            switch (pIdItem)
            {
                case IdItemMulti.Val.IT_SALIR_M:
                    bActivo = true;
                    if (bRellenado && bTodosEmergidos)
                    {
                        bPresionado = true;
                    }
                    break;
                case IdItemMulti.Val.IT_TECLADOON_M:
                    bActivo = bHayTecladoOn;
                    break;
                case IdItemMulti.Val.IT_TECLADOOFF_M:
                    bActivo = bHayTecladoOff;
                    break;
                case IdItemMulti.Val.IT_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenAtacar;
                    break;
                case IdItemMulti.Val.IT_NO_ATACAR_M:
                    bActivo = bHayChusmas && bTodosQuierenNoAtacar;
                    break;
            default:
                break;
            }
            aControles[puIndex++].SetItem(nIdElem, bActivo, bActivado, bPresionado, -1, -1);
            m_CItemMulti_Iterator++;
        }
        m_CItemMulti_Iterator.End();
    }

    /// <summary>
    /// Only dive can be enabled, and only when every selected bicho has ally info with FlagsPuedo
    /// value 128.
    /// </summary>
    private void RellenaTablaVisualizacionConItemsDisponiblesNadando(TEstadoControl[] aControles, ref uint puIndex)
    {
        bool bTodosPuedenSumergirse = true;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            TInfoAliado pInfoAliado = ((CBicho)m_CBicho_Iterator).GetInfoAliado();
            {
                if (pInfoAliado == null || !pInfoAliado.FlagsPuedo.IsSet(128u))
                {
                    bTodosPuedenSumergirse = false;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd)
        {
            CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
            IdElem.Val nIdElem = pItem.GetIdElem();
            IdItemMulti.Val pIdItem = pItem.GetIdItem();
            bool bActivo = false;
            bool bActivado = pItem == m_pItemActivo;
            bool bPresionado = false;
            switch (pIdItem)
            {
                case IdItemMulti.Val.IT_SUMERGIR_M:
                    bActivo = bTodosPuedenSumergirse;
                    break;
                default:
                    break;
            }
            aControles[puIndex++].SetItem(nIdElem, bActivo, bActivado, bPresionado, -1, -1);
            m_CItemMulti_Iterator++;
        }
        m_CItemMulti_Iterator.End();
    }

    /// <summary>
    /// Only surface can be enabled, and only when every selected bicho has ally info with
    /// FlagsPuedo value 64.
    /// </summary>
    private void RellenaTablaVisualizacionConItemsDisponiblesBuceando(TEstadoControl[] aControles, ref uint puIndex)
    {
        bool bTodosPuedenEmerger = true;
        m_CBicho_Iterator.Set(m_ListaBichosSel, true);
        while (!m_CBicho_Iterator.IsAtEnd)
        {
            TInfoAliado pInfoAliado = ((CBicho)m_CBicho_Iterator).GetInfoAliado();
            {
                if (pInfoAliado == null || !pInfoAliado.FlagsPuedo.IsSet(64u))
                {
                    bTodosPuedenEmerger = false;
                }
            }
            m_CBicho_Iterator++;
        }
        m_CBicho_Iterator.End();

        m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
        while (!m_CItemMulti_Iterator.IsAtEnd)
        {
            CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
            IdElem.Val nIdElem = pItem.GetIdElem();
            IdItemMulti.Val pIdItem = pItem.GetIdItem();
            bool bActivo = false;
            bool bActivado = pItem == m_pItemActivo;
            bool bPresionado = false;
            switch (pIdItem)
            {
                case IdItemMulti.Val.IT_EMERGER_M:
                    bActivo = bTodosPuedenEmerger;
                    break;
                default:
                    break;
            }
            aControles[puIndex++].SetItem(nIdElem, bActivo, bActivado, bPresionado, -1, -1);
            m_CItemMulti_Iterator++;
        }
        m_CItemMulti_Iterator.End();
    }

    /// <summary>
    /// Builds one item per indexed string in the block, in index order; a null result is skipped
    /// without error. Each item is added to the list and then gets its control, and the loop stops
    /// at the first nonzero result, which is returned.
    /// </summary>
    private int CreaItemsPorMsb(CMsb pMsb)
    {
        int iRetError = 0;
        UInt32 nItems = (UInt32)pMsb.GetNumIndexed();
        for (UInt32 i = 0; i < nItems && iRetError == 0; ++i)
        {
            CItemMulti pItem = TablaItems.CreaeInicializaItemMultiPorToken(pMsb.GetByIndex((Int32)i).GetStr(), this);
            if (pItem != null)
            {
                iRetError = AddItemSubInterfazMultiple(pItem);
                if (iRetError == 0)
                {
                    iRetError = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_MULTI, pItem.GetIdElem());
                }
            }
        }
        return iRetError;
    }

    /// <summary>
    /// Resets cursor, item, driver and camera tracking to empty values, with -1 marking unknown
    /// scenarios; the lists are not touched here.
    /// </summary>
    private void BorraVars()
    {
        m_pCursorLogico = null;
        m_nCursorGrafico = CursorGrafico.Val.DEFECTO;
        m_pItemActivo = null;
        m_nCursorLogicoId = CLM.Val.CUR_NULO_M;
        m_pBichoQueMandaEnCambioDeCamara = null;
        m_iEscenarioDelQueMandaEnCambioCamara = -1;
        m_iEscenarioEscogidoPorVolutadPropiaParaCamara = -1;
        m_pBichoEscogidoPorVolutadPropiaParaCamara = null;
        m_pBichoConductor = null;
        m_bGestionarCambioDeCamara = false;
        m_iEscenarioSumergirse = -1;
    }

    /// <summary>
    /// Empties the items and the info records; the selected bicho list itself is left as it is.
    /// </summary>
    private void LiberaVars()
    {
        m_ListaItemsMulti.Init();
        m_ListaInfoBichosSel.Init();
    }

    /// <summary>
    /// Reads the item count, then for each item its id byte; builds the item by id, lets it read
    /// its own data with this as owner, adds it and creates its control. The loop stops at the
    /// first error.
    /// </summary>
    private int CargaItems(ISavRW _pRW)
    {
        int iRetError = 0;
        Int32 nItems = _pRW.savType(0);
        for (Int32 i = 0; i < nItems && iRetError == 0; ++i)
        {
            CItemMulti pItem = TablaItems.CreaItemMultiPorId((IdItemMulti.Val)_pRW.savType((byte)0));
            if (pItem != null)
            {
                iRetError = pItem.SavEx(_pRW, this);
                if (iRetError == 0)
                {
                    iRetError = AddItemSubInterfazMultiple(pItem);
                    if (iRetError == 0)
                    {
                        iRetError = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_MULTI, pItem.GetIdElem());
                    }
                }
            }
        }

        return iRetError;
    }
    
    /// <summary>
    /// Writes the item count, each item's id byte followed by its own data, then whether an item is
    /// active and, if so, its id. Reading mirrors this, relinks the active item by the first id
    /// match, refreshes each record's transfer element, recreates the three-bar control and looks
    /// the cursor object up again from the saved id.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        int iRetError = 0;
        if (_pRW.IsWriting())
        {
            Int32 nItems = (Int32)m_ListaItemsMulti.Cuenta();
            _pRW.savType(nItems);
            m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
            while (!m_CItemMulti_Iterator.IsAtEnd)
            {
                CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
                IdItemMulti.Val pIdItem = pItem.GetIdItem();
                _pRW.savType((byte)pIdItem);
                pItem.SavEx(_pRW, null);
                m_CItemMulti_Iterator++;
            }
            m_CItemMulti_Iterator.End();
            bool bItemActivoExiste = (m_pItemActivo != null);
            _pRW.savType(bItemActivoExiste);
            if (bItemActivoExiste)
            {
                IdItemMulti.Val pIdItem = m_pItemActivo.GetIdItem();
                _pRW.savType((byte)pIdItem);
            }
        }
        else
        {
            iRetError = CargaItems(_pRW);
            bool bItemActivoExiste = _pRW.savType(false);
            if (bItemActivoExiste)
            {
                IdItemMulti.Val nIdItem = (IdItemMulti.Val)_pRW.savType((byte)0);
                m_CItemMulti_Iterator.Set(m_ListaItemsMulti, true);
                bool bEncontrado = false;
                while (!m_CItemMulti_Iterator.IsAtEnd && !bEncontrado)
                {
                    CItemMulti pItem = (CItemMulti)m_CItemMulti_Iterator;
                    if (pItem.GetIdItem() == nIdItem)
                    {
                        m_pItemActivo = pItem;
                        bEncontrado = true;
                    }
                    m_CItemMulti_Iterator++;
                }
                m_CItemMulti_Iterator.End();
            }

            // The last transfer element is not part of TInfoBichoSel's save, so it is taken from
            // the live bicho, keeping the next frame from seeing a transfer that did not happen.
            m_TInfoBichoSel_Iter.Set(m_ListaInfoBichosSel, true);
            while (!m_TInfoBichoSel_Iter.IsAtEnd)
            {
                TInfoBichoSel pInfoBicho = (TInfoBichoSel)m_TInfoBichoSel_Iter;
                pInfoBicho.pUltimoElemTransfer = pInfoBicho.pBichoSel.GetUltimoElementoTransferPasado();
                m_TInfoBichoSel_Iter++;
            }
            m_TInfoBichoSel_Iter.End();
            
            Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_MULTI, IdElem.Val.ELEM_TRIBARRAS);

            m_pCursorLogico = CTablaCLM.FindCursorLogicoMulti(m_nCursorLogicoId);
        }

        return iRetError;
    }

    /// <summary>
    /// Per-bicho snapshot kept beside the selection: the bicho, its last passed transfer element,
    /// its submerge and emerge flags and its last seen scenario.
    /// </summary>
    private class TInfoBichoSel
    {
        public CBicho pBichoSel;
        public TElementoTransfer pUltimoElemTransfer;
        public bool bRecienSumergido;
        public bool bRecienEmergido;
        /// <summary>
        /// Compared against the bicho's current scenario every frame to detect scenario changes.
        /// </summary>
        public int iEscenario;

        /// <summary>
        /// Saves the bicho pointer, both flags and the scenario in that order; the transfer element
        /// is refreshed by the owner after loading. Returns 0 in every case.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            int iRetError = 0;

            pBichoSel = _pRW.savPtr(pBichoSel);
            bRecienSumergido = _pRW.savType(bRecienSumergido);
            bRecienEmergido = _pRW.savType(bRecienEmergido);
            iEscenario = _pRW.savType(iEscenario);

            return iRetError;
        }
    }
}
