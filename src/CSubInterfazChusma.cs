/*
 * Drives the player's control of one allied bicho. It builds the bicho's item list from a CMsb
 * description and creates a matching interface control for each item. Each tick it keeps the
 * active item, the logical cursor and the graphic cursor in step with the bicho's state and the
 * modifier keys held. Clicks and mouse moves go to the current logical cursor, and a pressed
 * interface element activates the item with that element id. RellenaTablaVisualizacionSubInterfaz
 * reports which controls are enabled, and GestionaCambioDeCamara moves the viewer camera when the
 * bicho crosses into another scenario. Serialise writes and reads the same fields in one fixed
 * order, with MiSav storing the items and the active item's id.
 */
using Newtonsoft.Json;
using UnityEngine;
using static CBicho;

/// Esta implementación es la estructura 'tipo' de una sub interfaz
///
public class CSubInterfazChusma : CSubInterfaz
{
    // modos de la tabla de visualización
    private const uint NINGUNO_DISPONIBLE = 0u;
    private const uint DISPONIBLES_EN_VENTANA = 1u;
    private const uint TODOS_DISPONIBLES = 2u;

    /// <summary>
    /// Set only by ActivaItem, after the item reports itself active, and restored by id on load.
    /// Run clears it on the first tick after the item stops reporting active.
    /// </summary>
    CItemSimple m_pItemActivo; // item activo; un ítem inactivo debería estar en NULL
    //                         ; te dice que el bicho cree que está haciendo ese item


    CBicho m_pBichoChusma; // bicho que representa
    /// <summary>
    /// Reset to ID_NULO by BorraVars and otherwise written only by Serialise in this class; GetId
    /// returns it.
    /// </summary>
    IdAliado.Val m_Id; // su ID

    // info de cursor y cursores lógicos
    CursorGrafico.Val m_nCursorGrafico;
    /// <summary>
    /// Looked up from m_nCursorLogicoId through CTablaCLS whenever that id changes. The click and
    /// sensitivity queries use it without a check, so a cursor must have been selected by Init,
    /// SetBicho, ActivaItem or a load before they run.
    /// </summary>
    CCursorLogicoSimple m_pCursorLogico;
    /// <summary>
    /// Kept in step with m_pCursorLogico. This id is what gets saved, and the cursor object is
    /// looked up again from it after loading.
    /// </summary>
    CLS.Val m_nCursorLogicoId;

    // para gestionar cambios de cámara
    int m_iEscenarioAnterior;
    /// <summary>
    /// Armed only once the viewer has shown the bicho's own scenario. Until then a scenario change
    /// can flash but never moves the camera.
    /// </summary>
    bool m_bGestionarCambioDeCamara;

    // auxs para las siguientes listas
    // ; para recorrer lista sin moverse a medias con despierta
    CLinkedListPtrIterator<CItemSimple> m_CItemSimple_Iter = new CLinkedListPtrIterator<CItemSimple>();
    // ; el resto utiliza el más simple .First() y tal
    // lista de ítems
    CLinkedListPtr<CItemSimple> m_ListaItems = new CLinkedListPtr<CItemSimple>();

    // constructor por defecto
    public CSubInterfazChusma()
    { }

    /// <summary>
    /// Resets the fields, initialises through the token overload, then creates the item lists and
    /// the fixed controls. A failed item load ends the base object. The result is RES_ERROR
    /// whenever IsOk is false afterwards; otherwise it is the item-loading result.
    /// </summary>
    public int Init(int iDueno, CMsb pMsb) // constructor con parámetros
    {
        // borra e inicializa variables
        BorraVars();

        // The state starts neutral. ActivaItem moves it to ITEM_ACTIVO, and Run or
        // NotificaElementoPulsado return it to NEUTRO.
        m_Estado = TEstado.NEUTRO;

        int iRes = RES_OK;

        // recoge token bicho (TOKEN)
        string stBichoToken = pMsb.FindKey("TOKEN").GetStr();
        // Everything below runs only when the token-based Init succeeds. Otherwise no items or
        // controls are created, and the return depends on IsOk alone.
        if (Init(iDueno, stBichoToken) == RES_OK)
        {
            m_pItemActivo = null;

            // The arrow is only a starting value; Run recomputes the graphic cursor from the
            // logical cursor on each tick.
            m_nCursorGrafico = CursorGrafico.Val.FLECHA;
            // The id starts at CUR_NULO_S so that the id chosen by the following selection differs
            // from it, which makes it look up a cursor object.
            m_nCursorLogicoId = CLS.Val.CUR_NULO_S;
            SeleccionaCursorLogicoSinItemActivo();

            // lee lista de items básicos
            var itemsBasicosMsb = pMsb.FindKey("ITEMS_BASICOS");
            // Both lists are optional. ITEMS is read only if ITEMS_BASICOS, when present, loaded
            // without error.
            if (itemsBasicosMsb != null)
            {
                iRes = CreaItemsPorMsb(itemsBasicosMsb);
            }

            // lee lista de items completa
            if (iRes == RES_OK)
            {
                var itemsMsb = pMsb.FindKey("ITEMS");
                if (itemsMsb != null)
                {
                    iRes = CreaItemsPorMsb(itemsMsb);
                }
            }

            // crea item fijo de barra VIDA
            if ((iRes == RES_OK) &&
                (TablaInfo.FindVidaPorToken(stBichoToken) != -1))
            {
                // The life bar control is created only when TablaInfo has a life entry for this
                // token. The tribars control below is created whenever the items loaded.
                Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA,
                                                                IdElem.Val.ELEM_BARRA_VIDA);
            }

            // crea item fijo de barra TRIBARRAS
            if (iRes == RES_OK)
            {
                Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA,
                                                            IdElem.Val.ELEM_TRIBARRAS);
            }
            // A failed load from either list ends the base object before returning.
            if (iRes != RES_OK)
            {
                base.End();
            }
        }
        return IsOk() ? iRes : RES_ERROR;
    }

    /// <summary>
    /// Items are freed and the base ended only while IsOk holds.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            // libera variables
            LiberaVars();

            base.End();
        }
    }

    // cada tick
    public override void Run()
    {
        // Each tick first settles the active item. A finished item is dropped and the base cursor
        // chosen. With no item the base cursor is chosen again, so changes in physical state or
        // modifier keys reach the cursor without any event.
        if (m_pItemActivo != null)
        {
            if (!m_pItemActivo.CompruebaEstasActivo())
            {
                // item activo finalizado
                m_pItemActivo = null;
                // The state returns to NEUTRO together with the cursor.
                SeleccionaCursorLogicoSinItemActivo();
                m_Estado = TEstado.NEUTRO;
            }
        }
        else
        {
            // si no hay ítem activo, seleccionamos cursor (sin ítem activo)
            SeleccionaCursorLogicoSinItemActivo();
        }

        // obtiene cursor gráfico de cursor lógico
        if (m_pCursorLogico != null)
        {
            TDescPosicionCursor DescPosCursor = new TDescPosicionCursor();
            int iDummy = 0;
            // The viewer fills in the current cursor position; the integer output is not used
            // here.
            Globals.g_pJuego.GetGestorVentanasVisor().GetDescPosicionCursor(DescPosCursor,
                                                                             ref iDummy);

            // The graphic cursor is recomputed from the logical cursor on every tick, not only on
            // mouse moves.
            m_nCursorGrafico =
                m_pCursorLogico.GetCursorGrafico(DescPosCursor, m_pBichoChusma);
        }

        // Camera handling runs every tick and reads m_pBichoChusma directly, so Run expects a
        // bicho to be set.
        GestionaCambioDeCamara();
    }

    public override void EvTeclado_KeyDown(int nVirtualKeyCode)
    { }

    // cuando hay un click en el mundo enviado por supra interfaz
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion)
    {
        // si se ha pulsado el click derecho lo primero que se hace es comprobar
        // si el cursor lo desactiva
        if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK)
        {
            // On right-button release the logical cursor sees the click first and is then asked
            // whether that release cancels the active item. If it does, the item is deactivated
            // and the base cursor restored.
            m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_pBichoChusma);
            if (m_pCursorLogico.CompruebaBotonDerechoDesactiva(m_pBichoChusma))
            {
                // se desactiva el item activo
                DesactivaItem();
                return;
            }
        }
        else
        {
            // Every other input type is only forwarded to the logical cursor.
            m_pCursorLogico.EvVisor_ClickEnMundo(pInfoPulsacion, m_pBichoChusma);
        }
    }

    // cuando el ratón es movido en visor
    public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton)
    {
        if (m_pCursorLogico != null)
        {
            // The cursor sees the move before its graphic is read, so the graphic reflects the new
            // position.
            m_pCursorLogico.EvVisor_MouseMove(pInfoRaton, m_pBichoChusma);

            m_nCursorGrafico =
               m_pCursorLogico.GetCursorGrafico(pInfoRaton.pDescPosCursor, m_pBichoChusma);
        }
    }

    // notificado por broker en el que el cliente se subscribe
    public override void NotificaElementoPulsado(IdElem.Val idElem)
    {
        bool bItemEncontrado = false;
        CItemSimple pItemEncontrado = null;
        // Linear search for the first item whose element id matches. The shared iterator is set
        // here and ended after the loop, so later traversals start clean.
        m_CItemSimple_Iter.Set(m_ListaItems, true);
        while ((!m_CItemSimple_Iter.IsAtEnd) && (!bItemEncontrado))
        {
            CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;
            if (pItemSimple.GetIdElem() == idElem)
            {
                pItemEncontrado = pItemSimple;
                bItemEncontrado = true;
            }
            m_CItemSimple_Iter++;
        }
        m_CItemSimple_Iter.End();

        // Pressing the element of the item already active does nothing. Otherwise the current item
        // is deactivated before the new one starts, so at most one item is active. Example: A
        // active, B pressed → A is deactivated and the state becomes NEUTRO, then B is activated;
        // B may still fail and leave no item active.
        if ((bItemEncontrado) && (pItemEncontrado != null) && (pItemEncontrado != m_pItemActivo))
        {
            if (m_pItemActivo != null)
            {
                DesactivaItem();
                m_Estado = TEstado.NEUTRO;
            }
            ActivaItem(pItemEncontrado);
        }
    }

    public override CursorGrafico.Val GetCursorGrafico()
    {
        return m_nCursorGrafico;
    }

    /// <summary>
    /// Sensitivity and action queries are answered by the current logical cursor for the controlled
    /// bicho, so they change whenever the active item or the base cursor changes.
    /// </summary>
    public override bool CompruebaCursorEsSensibleABicho(CBicho pBichoBajoCursor)
    {
        return m_pCursorLogico.EsSensibleABicho(pBichoBajoCursor, m_pBichoChusma);
    }

    public override bool CompruebaCursorEsSensibleAArea(CArea pAreaBajoCursor)
    {
        return m_pCursorLogico.EsSensibleAArea(pAreaBajoCursor, m_pBichoChusma);
    }

    // pregunta si el cursor actua (tambien) sobre objetos manejables
    public override bool CompruebaCursorActuaSobreManejable()
    {
        return m_pCursorLogico.CompruebaActuaSobreManejable();
    }
    // pregunta si el cursor actua (tambien) sobre si mismo
    public override bool CompruebaCursorActuaSobreSiMismo()
    {
        return m_pCursorLogico.CompruebaActuaSobreSiMismo();
    }

    public override void RellenaTablaVisualizacionSubInterfaz
                                (ref uint puIndex, TEstadoControl[] aControles)
    {
        // según el estado del objeto
        uint uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
        TInfoAliado pInfoAliado = m_pBichoChusma.GetInfoAliado();
        // A disabled bicho gets no actions whatever its other flags are; the checks below are
        // reached only when this one fails.
        if (m_pBichoChusma.GetFlags().IsSet(CBicho.TFlags.FL_INUTILIZADO))
        {
            // sigue sin poder realizar acción chusma
            uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
        }
        else if (pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_IGNORADO_PORQUE_ESTABA_EN_EL_PAJAR_Y_PASO_ALGO))
        {
            // sigue sin poder realizar acción chusma
            uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
        }
        else if (pInfoAliado.EstadoSalud == TEstadoSalud.INERTE)
        {
            // está 'dormido' y no se puede alterar sus propiedades
            uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
        }
        else if ((pInfoAliado.FlagsGenerales.IsAnySet(
                        InfoAliado.FLAG_INTERNADO |
                        InfoAliado.FLAG_EN_ACCION_PLANEADA_GESTIONADA_EXTERNAMENTE |
                        InfoAliado.FLAG_MUERTE_FINALIZADA)) ||
                 (!pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_VISTO_POR_JUGADOR)))
        {
            // ni es visto por el jugador ni está dentro de la guarida
            // (sigue sin poder realizar acción chusma)
            //
            // o se le ha ordenado internarse
            uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
        }
        else if (m_pBichoChusma.GetBichoVentanaAsomado() != null)
        {
            // está asomado en la ventana
            uiModoTablaVisualizacion = DISPONIBLES_EN_VENTANA;
        }
        else
        {
            // según su estado físico
            switch (m_pBichoChusma.GetEstadoFisico())
            {
                // Only these physical states allow every item; any other state, such as climbing,
                // falls to NINGUNO_DISPONIBLE.
                case TEstadoFisico.FST_ANDANDO:
                case TEstadoFisico.FST_AGACHADO:
                case TEstadoFisico.FST_PEGADO_PARED:
                case TEstadoFisico.FST_ARRODILLADO:
                case TEstadoFisico.FST_TUMBADO:
                case TEstadoFisico.FST_VENTANA_ABAJO:
                case TEstadoFisico.FST_VENTANA_LATERAL:
                case TEstadoFisico.FST_PARAPETADO_LATERAL:
                case TEstadoFisico.FST_PARAPETADO_ABAJO:
                case TEstadoFisico.FST_PARAPETADO_ALTO:
                    uiModoTablaVisualizacion = TODOS_DISPONIBLES;
                    break;
                default:
                    uiModoTablaVisualizacion = NINGUNO_DISPONIBLE;
                    break;
            }
        }

        // The mode only picks which filler runs. The tribars entry after the switch is written in
        // every mode, with its last argument taken from GrupoPrincipalInterfazMostrado.
        switch (uiModoTablaVisualizacion)
        {
            case NINGUNO_DISPONIBLE:
                RellenaTablaVisualizacionConNingunItemDisponible(aControles, ref puIndex);
                break;
            case DISPONIBLES_EN_VENTANA:
                RellenaTablaVisualizacionConItemsEnVentana(aControles, ref puIndex);
                break;
            case TODOS_DISPONIBLES:
                RellenaTablaVisualizacionConTodosLosItemsDisponibles(aControles, ref puIndex);
                break;
        }

        // siempre hay tribarras
        aControles[puIndex++].SetTriBarras(IdElem.Val.ELEM_TRIBARRAS, true, Globals.g_pJuego.GetSupraInterfaz().GrupoPrincipalInterfazMostrado());
    }

    public override CBicho GetBicho()
    {
        return m_pBichoChusma;
    }

    public override IdAliado.Val GetId()
    {
        return m_Id;
    }

    /// <summary>
    /// Switches the represented bicho. The old bicho loses its selection circle, and any active
    /// item is deactivated on it, not on the new one, before the field changes. The new bicho gets
    /// no circle here; Activa adds it.
    /// </summary>
    public void SetBicho(CBicho pBicho)    // asigna bicho que representa
    {
        DesactivaCirculoDeSeleccion();

        if (m_pItemActivo != null)
        {
            if (m_pItemActivo.CompruebaEstasActivo())
            {
                // desactiva ítem si está activado en el bicho anterior
                m_pItemActivo.Desactiva(m_pBichoChusma);
            }

            // borramos de ítem activo
            m_pItemActivo = null;
        }

        m_pBichoChusma = pBicho;

        // Only a bicho that has a view for the player activates the chivato and turns the testigo
        // off.
        if (m_pBichoChusma.GetVistaParaJugador() != null)
        {
            Globals.g_pMundo.ActivaChivato(m_pBichoChusma);
            Globals.g_pMundo.DesactivaTestigo();
        }

        // Tracking restarts from the new bicho's scenario with camera handling disarmed, so
        // switching bichos does not count as a scenario change.
        m_iEscenarioAnterior = m_pBichoChusma.m_nEscenario;
        m_bGestionarCambioDeCamara = false;

        SeleccionaCursorLogicoSinItemActivo();
    }

    /// <summary>
    /// Null when no item is active.
    /// </summary>
    public virtual CItemSimple GetItemActivo()
    {
        return m_pItemActivo;
    }

    // obtiene toolTip (texto para mostrar de fondo del control)
    // ; true en caso de haber obtenido información, false en caso de error
    public override bool GetToolTip(IdElem.Val IdElem, string pszTextoHTip, TJVKey JVKey,
                                    ref string pszToolTip, int iSizeToolTip)
    {
        // Never supplies a tooltip and leaves the reference string untouched.
        return false;
    }


    public override void MandaOrden(TOrdenUsuario pOrden, bool bDesactivarItem = false)
    {
        CBicho pBicho = pOrden.u.pBicho;

        // Every order is stamped with this machine's id before it is sent for the controlled
        // bicho.
        pOrden.IdMaquina = Globals.g_pInfoJuegoParticular.GetMiIdParticular();
        Globals.g_pJuego.SendOrdenUsuario(m_pBichoChusma, pOrden);
    }

    public override void Activa()
    {
        // manda orden a bicho
        TOrdenUsuario Orden = new TOrdenUsuario();
        // Starts from default values, so only the verb is set here. The bicho is then told to
        // attend the user, marked with its circle, flashed, and given its base cursor.
        Orden.RellenaValoresPorDefecto();
        Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO;
        MandaOrden(Orden);

        // marca bicho como controlado
        ActivaCirculoDeSeleccion();

        // gestiona flasheo al activar
        Flashea();

        SeleccionaCursorLogicoSinItemActivo();
    }

    /// <summary>
    /// Deactivates any active item on the current bicho before letting go of it. It removes the
    /// circle while the pointer is still set, and clears the modifier flags so the next activation
    /// starts with no keys held.
    /// </summary>
    public override void Desactiva()
    {
        if (m_pItemActivo != null)
        {
            if (m_pItemActivo.CompruebaEstasActivo())
            {
                m_pItemActivo.Desactiva(m_pBichoChusma);
            }

            // ítem inactivo
            m_pItemActivo = null;
        }

        DesactivaCirculoDeSeleccion();

        m_pBichoChusma = null;

        m_bCONTROLPulsado = false;
        m_bENTERPulsado = false;
        m_bSHIFTPulsado = false;
    }

    // sobrecarga de virtuales
    public override void ActivaCirculoDeSeleccion()
    {
        // Both circle methods do nothing when no bicho is set, so SetBicho and Desactiva can call
        // them unconditionally.
        if (m_pBichoChusma != null)
        {
            m_pBichoChusma.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.TYPE1);
        }
    }

    public override void DesactivaCirculoDeSeleccion()
    {
        if (m_pBichoChusma != null)
        {
            m_pBichoChusma.Anim_SetCirculoSeleccion(TipoCirculoSeleccion.NONE);
        }
    }

    // gestion de la ventana del control

    // notifica pulsación de CONTROL con estado booleano que indica pulsado o no
    public override void SetCONTROLPulsado(bool bPulsado, bool bCursorEnVisor,
                                           TDescPosicionCursor pDescPosCursor)
    {
        // Acts only on a real change of state; repeated notifications with the same value are
        // ignored.
        if (bPulsado != m_bCONTROLPulsado)
        {
            m_bCONTROLPulsado = bPulsado;

            // nos interesa porque estamos en un modo i guai si hay item activo
            // ; por lo que se modifica el cursor (lo manda el item)
            // si no hay item activo el cursor es el lógico base
            // si pulsan CONTROL debe cambiar su valor, así que comprobamos
            if ((m_pItemActivo == null) && bCursorEnVisor)
            {
                // With no active item and the cursor over the viewer, the base cursor is
                // reselected now, because CONTROL selects CUR_APOSTARSE_S in the states that allow
                // it. The graphic is refreshed at once rather than on the next tick.
                SeleccionaCursorLogicoSinItemActivo();
                m_nCursorGrafico =
                    m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_pBichoChusma);
            }
        }
    }

    // notifica pulsación de ENTER con estado booleano que indica pulsado o no
    public override void SetENTERPulsado(bool bPulsado, bool bCursorEnVisor,
                                         TDescPosicionCursor pDescPosCursor)
    {
        if (bPulsado != m_bENTERPulsado)
        {
            // Only stored; ENTER changes no cursor here.
            m_bENTERPulsado = bPulsado;
            // de momento no nos interesa, en otros bichos si
        }
    }

    // notifica pulsación de SHIFT con estado booleano que indica pulsado o no
    public override void SetSHIFTPulsado(bool bPulsado, bool bCursorEnVisor,
                                         TDescPosicionCursor pDescPosCursor)
    {
        if (bPulsado != m_bSHIFTPulsado)
        {
            m_bSHIFTPulsado = bPulsado;

            // nos interesa porque estamos en un modo i guai si hay item activo
            // ; por lo que se modifica el cursor (lo manda el item)
            // si no hay item activo el cursor es el lógico base
            // si pulsan SHIFT debe cambiar su valor, así que comprobamos
            if ((m_pItemActivo == null) && bCursorEnVisor)
            {
                // As with CONTROL, SHIFT selects CUR_CHUSMA_SENSIBLE_S unless CONTROL is also held
                // in a state where CONTROL takes priority.
                SeleccionaCursorLogicoSinItemActivo();
                m_nCursorGrafico =
                    m_pCursorLogico.GetCursorGrafico(pDescPosCursor, m_pBichoChusma);
            }
        }
    }
    // notifica cambio de escenario visualmente
    public override void NotificaCambioDeEscenario(int iNuevoEscenario)
    {
        // reimplementar si el objeto lo requiere
    }

    /// <summary>
    /// No face animation is set for this bicho.
    /// </summary>
    public override void GetSecuenciaCara(TValoresAnimacionCara m_tCaraSolicitada)
    {
    }

    /// <summary>
    /// Reading clears the fields first so nothing from the current state survives into the loaded
    /// one. The base data goes first, and the rest runs only if that succeeded.
    /// </summary>
    public override int Serialise(ISavRW _pRW)  // gestion del savegame
    {
        // retorno de error / OK
        int iResultado = RES_OK;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // IdJugador, IdEnemigo
        iResultado = base.Serialise(_pRW);

        // Write and read must follow the same order: bicho pointer, id, graphic cursor, logical
        // cursor id, items through MiSav, then the scenario tracking. The three ids are stored as
        // single bytes, so their enum values must fit 0..255. The logical cursor object itself is
        // not stored.
        if (IsOk() && iResultado == RES_OK)
        {
            // bicho manejado
            m_pBichoChusma = _pRW.savPtr(m_pBichoChusma);

            // id
            m_Id = (IdAliado.Val)_pRW.savType((byte)m_Id);

            // m_nCursorGrafico
            m_nCursorGrafico = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGrafico);

            // m_nCursorLogicoId
            m_nCursorLogicoId = (CLS.Val)_pRW.savType((byte)m_nCursorLogicoId);

            // items soeur
            MiSav(_pRW);

            // m_iEscenarioAnterior, m_bGestionarCambioDeCamara;
            m_iEscenarioAnterior = _pRW.savType(m_iEscenarioAnterior);
            // Camera state is saved, so an armed handler stays armed after loading.
            m_bGestionarCambioDeCamara = _pRW.savType(m_bGestionarCambioDeCamara);
        }

        return iResultado;
    }

    ///////////////////////////////////////////////////////////////////////////
    //  - PRIVADOS - OPERACIÓN
    ///////////////////////////////////////////////////////////////////////////
    private void RellenaTablaVisualizacionConNingunItemDisponible
                        (TEstadoControl[] aControles, ref uint puIndex)
    {
        // Every item is reported present but disabled and not active.
        m_CItemSimple_Iter.Set(m_ListaItems, true); // iterador de items solo para activos
        TInfoAliado pInfoAliado = m_pBichoChusma.GetInfoAliado();

        bool bEsMision = m_pBichoChusma.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_FAZ_MISION);
        while (!m_CItemSimple_Iter.IsAtEnd)
        {
            CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;

            IdElem.Val IdElemActual = pItemSimple.GetIdElem();
            aControles[puIndex++].SetItem(IdElemActual, false, false);

            // When the bicho can't act, its active item is deactivated here, which also restores
            // the base cursor. DesactivaItem doesn't traverse the list, so the running iterator is
            // unaffected.
            if (pItemSimple == m_pItemActivo)
            {
                DesactivaItem();
            }
            m_CItemSimple_Iter++;
        }

        m_CItemSimple_Iter.End();
    }

    private void RellenaTablaVisualizacionConTodosLosItemsDisponibles
                    (TEstadoControl[] aControles, ref uint puIndex)
    {
        TInfoAliado pInfoAliado = m_pBichoChusma.GetInfoAliado();
        bool bEsMision = m_pBichoChusma.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_FAZ_MISION);

        m_CItemSimple_Iter.Set(m_ListaItems, true); // iterador de items solo para activos
        while (!m_CItemSimple_Iter.IsAtEnd)
        {
            CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;

            IdElem.Val IdElemActual = pItemSimple.GetIdElem();

            // Each item starts enabled and is switched off only by the element-specific checks
            // below; elements not listed stay enabled.
            bool bEsActivo = (pItemSimple == m_pItemActivo);
            bool bEsEnable = true;
            bool bEsPulsado = false;

            #region Compruba elementos acción
            switch (IdElemActual)
            {
                case IdElem.Val.ELEM_AGACHARSE:
                    TEstadoFisico eEF = m_pBichoChusma.GetEstadoFisico();

                    // Crouch is disabled when the bicho is already in a low state, and otherwise
                    // when it prefers to be crouched. Stand-up below uses the same states with the
                    // opposite result, so exactly one of the two is enabled.
                    if ((eEF == TEstadoFisico.FST_AGACHADO) ||
                        (eEF == TEstadoFisico.FST_PARAPETADO_LATERAL) ||
                        (eEF == TEstadoFisico.FST_PARAPETADO_BAJO_CARTUCHO) ||
                        (eEF == TEstadoFisico.FST_PARAPETADO_ABAJO))
                    {
                        bEsEnable = false;
                    }
                    else
                    {
                        bEsEnable = !m_pBichoChusma.EstaPreferentementeAgachado(); ;
                    }
                    break;
                case IdElem.Val.ELEM_LEVANTARSE_NORMAL:
                    TEstadoFisico eEF2 = m_pBichoChusma.GetEstadoFisico();

                    if ((eEF2 == TEstadoFisico.FST_AGACHADO) ||
                        (eEF2 == TEstadoFisico.FST_PARAPETADO_LATERAL) ||
                        (eEF2 == TEstadoFisico.FST_PARAPETADO_BAJO_CARTUCHO) ||
                        (eEF2 == TEstadoFisico.FST_PARAPETADO_ABAJO))
                    {
                        bEsEnable = true;
                    }
                    else
                    {
                        bEsEnable = m_pBichoChusma.EstaPreferentementeAgachado();
                    }
                    break;
                case IdElem.Val.ELEM_ATACAR:
                    // Attack needs a pistoleable, not hated, not inert ally and no mission flag.
                    // No-attack is the same but with the hated flag set, so at most one of the
                    // pair is enabled. Example: a pistoleable, hated ally → only no-attack.
                    bEsEnable = !bEsMision &&
                                (pInfoAliado != null) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ES_PISTOLEABLE) &&
                                !pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ODIADO) &&
                                (pInfoAliado.EstadoSalud != TEstadoSalud.INERTE);
                    break;
                case IdElem.Val.ELEM_NOATACAR:
                    bEsEnable = !bEsMision &&
                                (pInfoAliado != null) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ES_PISTOLEABLE) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ODIADO) &&
                                (pInfoAliado.EstadoSalud != TEstadoSalud.INERTE);
                    break;
                case IdElem.Val.ELEM_AP_DEPIE:
                case IdElem.Val.ELEM_AP_TUMBADO:
                case IdElem.Val.ELEM_AP_ARRODILLADO:
                case IdElem.Val.ELEM_APVEN:
                    // The position elements depend only on the mission flag and on being
                    // pistoleable.
                    bEsEnable = !bEsMision &&
                                (pInfoAliado != null) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ES_PISTOLEABLE);
                    break;
            }
            #endregion

            // Each item is preceded by a life-bar entry in integer percent: 37 of 50 gives 3700/50
            // = 74.
            aControles[puIndex++].SetBarra(IdElem.Val.ELEM_BARRA_VIDA, true, m_pBichoChusma.GetVidaActual() * 100 / m_pBichoChusma.GetVidaInicial());
            // Pressed is always false here, and -1 is passed for both trailing values.
            aControles[puIndex++].SetItem(IdElemActual, bEsEnable, bEsActivo, bEsPulsado, -1, -1);
            m_CItemSimple_Iter++;
        }

        m_CItemSimple_Iter.End();
    }

    private void RellenaTablaVisualizacionConItemsEnVentana
                        (TEstadoControl[] aControles, ref uint puIndex)
    {
        m_CItemSimple_Iter.Set(m_ListaItems, true); // iterador de items solo para activos
        TInfoAliado pInfoAliado = m_pBichoChusma.GetInfoAliado();
        while (!m_CItemSimple_Iter.IsAtEnd)
        {
            CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;

            IdElem.Val IdElemActual = pItemSimple.GetIdElem();

            bool bEsActivo = (pItemSimple == m_pItemActivo);
            // At a window every item starts disabled. Only attack and no-attack can be enabled, by
            // the same rules as the full mode but without the mission check.
            bool bEsEnable = false;
            bool bEsPulsado = false;

            #region Compruba elementos acción
            switch (IdElemActual)
            {
                case IdElem.Val.ELEM_ATACAR:
                    bEsEnable = (pInfoAliado != null) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ES_PISTOLEABLE) &&
                                (!pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ODIADO)) &&
                                (pInfoAliado.EstadoSalud != TEstadoSalud.INERTE);
                    break;
                case IdElem.Val.ELEM_NOATACAR:
                    bEsEnable = (pInfoAliado != null) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ES_PISTOLEABLE) &&
                                pInfoAliado.FlagsGenerales.IsSet(InfoAliado.FLAG_ODIADO) &&
                                (pInfoAliado.EstadoSalud != TEstadoSalud.INERTE);
                    break;
            }
            #endregion

            // Same bar-then-item pair per item as the full mode, so both modes write the same
            // number of entries.
            aControles[puIndex++].SetBarra(IdElem.Val.ELEM_BARRA_VIDA, true, m_pBichoChusma.GetVidaActual() * 100 / m_pBichoChusma.GetVidaInicial());
            aControles[puIndex++].SetItem(IdElemActual, bEsEnable, bEsActivo, bEsPulsado, -1, -1);
            m_CItemSimple_Iter++;
        }

        m_CItemSimple_Iter.End();
    }
    /// <summary>
    /// RES_ERROR when the list refuses the insertion.
    /// </summary>
    private int AddItem(CItemSimple pItemSubInterfaz)
    {
        int iResultado = RES_OK;

        if (!m_ListaItems.Inserta(pItemSubInterfaz))
        {
            iResultado = RES_ERROR;
        }

        return iResultado;
    }
    /// <summary>
    /// RES_ERROR when the item is not in the list.
    /// </summary>
    private int BorraItem(CItemSimple pItemSubInterfaz)
    {
        int iResultado = RES_OK;

        if (!m_ListaItems.Saca(pItemSubInterfaz))
        {
            // no está
            iResultado = RES_ERROR;
        }

        return iResultado;
    }

    // activa ítem
    private void ActivaItem(CItemSimple pItemSubInterfaz)
    {
        // Activation may fail. The item becomes active and takes over the logical cursor only if
        // it reports itself active right after starting.
        pItemSubInterfaz.IniciaActivacion(m_pBichoChusma);
        if (pItemSubInterfaz.CompruebaEstasActivo())
        {
            m_pItemActivo = pItemSubInterfaz;
            m_Estado = TEstado.ITEM_ACTIVO;

            // obtiene cursor lógico a partir del id
            m_nCursorLogicoId = m_pItemActivo.GetCursorLogico();
            // The cursor object now follows the item's cursor id; the base cursor returns only
            // through DesactivaItem or Run.
            m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
        }
    }

    // desactiva ítem en curso
    private void DesactivaItem()
    {
        // Deactivates the item on the bicho only if it still reports active, but always clears the
        // field and restores the base cursor. With no active item it does nothing.
        if (m_pItemActivo != null)
        {
            if (m_pItemActivo.CompruebaEstasActivo())
            {
                m_pItemActivo.Desactiva(m_pBichoChusma);
            }

            // ítem inactivo
            m_pItemActivo = null;

            SeleccionaCursorLogicoSinItemActivo();
        }
    }

    // selecciona cursor lógico base (sin item activo)
    private void SeleccionaCursorLogicoSinItemActivo()
    {
        // Priority: climbing states give CUR_ESCALAR_S. In the listed ground states CONTROL gives
        // CUR_APOSTARSE_S, else SHIFT gives CUR_CHUSMA_SENSIBLE_S, else the arrow. Other states
        // give the arrow even with keys held. Without a bicho or ally info, only SHIFT counts.
        CLS.Val cursorLogicoId = CLS.Val.CUR_CHUSMA_FLECHA_S;

        if (m_bSHIFTPulsado)
        {
            cursorLogicoId = CLS.Val.CUR_CHUSMA_SENSIBLE_S;
        }

        if (m_pBichoChusma != null)
        {
            TInfoAliado pInfoAliado = m_pBichoChusma.GetInfoAliado();
            if (pInfoAliado != null)
            {
                switch (m_pBichoChusma.GetEstadoFisico())
                {
                    case TEstadoFisico.FST_ANDANDO:
                    case TEstadoFisico.FST_AGACHADO:
                    case TEstadoFisico.FST_ARRODILLADO:
                    case TEstadoFisico.FST_TUMBADO:
                    case TEstadoFisico.FST_VENTANA_ABAJO:
                    case TEstadoFisico.FST_VENTANA_LATERAL:
                    case TEstadoFisico.FST_PARAPETADO_LATERAL:
                    case TEstadoFisico.FST_PARAPETADO_ABAJO:
                    case TEstadoFisico.FST_APOSTADO_ESQUINA:
                    case TEstadoFisico.FST_PARAPETADO_ALTO:
                    case TEstadoFisico.FST_VIGILANDO_VENTANA:
                    {
                            if (m_bCONTROLPulsado)
                            {
                                cursorLogicoId = CLS.Val.CUR_APOSTARSE_S;
                            }
                            else if (m_bSHIFTPulsado)
                            {
                                cursorLogicoId = CLS.Val.CUR_CHUSMA_SENSIBLE_S;
                            }
                            else
                            {
                                cursorLogicoId = CLS.Val.CUR_CHUSMA_FLECHA_S;
                            }
                            break;
                    }
                    case TEstadoFisico.FST_ESCALANDO:
                    case TEstadoFisico.FST_COGIENDO_ESCALA:
                    case TEstadoFisico.FST_SOLTANDO_ESCALA:
                    {
                            cursorLogicoId = CLS.Val.CUR_ESCALAR_S;
                            break;
                    }
                    default:
                    {
                            cursorLogicoId = CLS.Val.CUR_CHUSMA_FLECHA_S;
                            break;
                    }
                }
            }
        }

        // Only a changed id triggers a new lookup, so the id and the cursor object stay in step.
        if (cursorLogicoId != m_nCursorLogicoId)
        {
            // nuevo
            m_nCursorLogicoId = cursorLogicoId;
            // de acuerdo con id
            m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
        }
    }

    // gestiona cambio de cámara
    private void GestionaCambioDeCamara()
    {
        // Reads the last transfer element the bicho passed; the camera logic below needs both a
        // scenario change and such an element.
        TElementoTransfer pElementoTranfer = m_pBichoChusma.GetUltimoElementoTransferPasado();

        // Both reset calls run every tick, before and regardless of any scenario change.
        m_pBichoChusma.RecienSumergido(); // resetea flag volver a preguntar por código nadar/andar
        m_pBichoChusma.RecienEmergido(); // resetea flag volver a preguntar por código nadar/andar

        if ((m_iEscenarioAnterior != m_pBichoChusma.m_nEscenario) &&
            (pElementoTranfer != null))
        {
            // The flash depends on parent scenarios, so moving between a scenario and its own
            // child does not flash.
            if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_iEscenarioAnterior) !=
                    Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoChusma.m_nEscenario))
            {
                // cambio de escenario
                Flashea();
            }

            // escenario visualizado
            int iEscenarioVisualizado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();

            // el punto que comprobaremos para ver si será correcto mandar flasheo a SI sobre lo que
            // pueda ver el nuevo escenario (o escenarios hijos)
            int iEscenarioQuePostflasheo = -1;
            int iEscenarioQuePreflasheo = -1;

            // el escenario post flasheo será el del Bicho por ser un elemento de transferencia
            if ((m_pBichoChusma.GetBichoHabitaculoEnElQueEsta() != null) && (m_pBichoChusma.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS))
            {
                // For an inter-scenario lift, the previous and current scenarios are the pre and
                // post scenarios. Otherwise a door or window, or an auto-transfer sector, supplies
                // its own scenario and destination. With neither, both stay -1 and the camera does
                // not move.
                iEscenarioQuePreflasheo = m_iEscenarioAnterior;
                iEscenarioQuePostflasheo = m_pBichoChusma.m_nEscenario;
            }
            else if (pElementoTranfer != null)
            {
                if (pElementoTranfer.pVentanaOPuerta != null)
                {
                    iEscenarioQuePreflasheo = pElementoTranfer.pVentanaOPuerta.m_nEscenario;
                    iEscenarioQuePostflasheo = Misc.GetEscenarioDestinoTransfer(pElementoTranfer.pVentanaOPuerta);
                }
                else if (pElementoTranfer.pSectorAutoTransfer != null)
                {
                    CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(pElementoTranfer.pSectorAutoTransfer);
                    iEscenarioQuePreflasheo = pElementoTranfer.pSectorAutoTransfer.GetIndiceEscenario();
                    iEscenarioQuePostflasheo = pATInfo.GetEscenarioDestino();
                }
            }

            // The camera follows only when armed and the bicho has reached the post scenario while
            // the viewer still shows the pre scenario. Example, armed: a door in 2 leads to 5, the
            // bicho is now in 5 and the viewer is on 2 → 5 == 5, 2 != 5 and 2 == 2, so the camera
            // transfers.
            if ((m_bGestionarCambioDeCamara) &&
                (iEscenarioQuePostflasheo != -1) &&
                (iEscenarioQuePreflasheo != -1))
            {
                if ((iEscenarioQuePostflasheo == m_pBichoChusma.m_nEscenario) &&
                    (iEscenarioVisualizado != m_pBichoChusma.m_nEscenario) &&
                    (iEscenarioVisualizado == iEscenarioQuePreflasheo))
                {
                    if ((m_pBichoChusma.GetBichoHabitaculoEnElQueEsta() != null) && (m_pBichoChusma.GetBichoHabitaculoEnElQueEsta().GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS))
                    {
                        // hace la transición del visor de cámara
                        Misc.TransicionCamara(m_pBichoChusma.GetBichoHabitaculoEnElQueEsta().GetpDescPos(),
                                              m_pBichoChusma.GetBichoHabitaculoEnElQueEsta().GetpDescPos(),
                                              Misc.GetGiroVisorActual(),
                                              m_pBichoChusma.GetBichoHabitaculoEnElQueEsta().GetAngulo(),
                                              null,
                                              false, // pantallada
                                              false, // bConSuavizado
                                              false);

                        // After the lift transition, the supra interface is asked to flash enemies
                        // in the post scenario.
                        Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioQuePostflasheo);
                    }
                    else if (pElementoTranfer != null)
                    {
                        if (pElementoTranfer.pVentanaOPuerta != null)
                        {
                            if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_iEscenarioAnterior) !=
                                    Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoChusma.m_nEscenario))
                            {
                                // cambio de escenario
                                Flashea();
                            }

                            Misc.GestionaCamaraAlTransferir(m_pBichoChusma,
                                                            pElementoTranfer.pVentanaOPuerta,
                                                            false);

                            // For doors, the enemy flash is requested only if the camera move left
                            // the selected viewer on a scenario other than the previous one.
                            if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != m_iEscenarioAnterior)
                            {
                                Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioQuePostflasheo);
                            }
                        }
                        else if (pElementoTranfer.pSectorAutoTransfer != null)
                        {
                            if (Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_iEscenarioAnterior) !=
                                    Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoChusma.m_nEscenario))
                            {
                                // cambio de escenario
                                Flashea();
                            }

                            TAngulo tAngulo = Misc.GetGiroVisorActual();
                            // Auto-transfers keep the viewer's current rotation and place the
                            // camera on the bicho's position.
                            Misc.GestionaCamaraAlAutotransferir(m_pBichoChusma, m_pBichoChusma.GetpDescPos(), tAngulo);

                            Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(iEscenarioQuePostflasheo);
                        }
                    }
                }
            }
            else if (iEscenarioVisualizado == m_pBichoChusma.m_nEscenario)
            {
                // Arms handling when the viewer already shows the bicho's scenario; this is
                // reached only when the armed branch above was not taken.
                m_bGestionarCambioDeCamara = true;
            }

            // Stores the parent of the current scenario, so the next tick compares against that
            // parent id.
            m_iEscenarioAnterior = Misc.GestEscenarioPadreDeEscenarioSiLoTiene(m_pBichoChusma.m_nEscenario);
        }
    }

    /// <summary>
    /// Flashes only when a bicho is set.
    /// </summary>
    public override void Flashea()
    {
        if (m_pBichoChusma != null)
        {
            m_pBichoChusma.FlasheaPorSeleccion();
        }
    }

    /// <summary>
    /// Builds one item per indexed token, adds it and creates its control, stopping at the first
    /// failure; an unknown token yields RES_ERROR. Example: with 4 tokens where the third is
    /// unknown, two items and their controls are made, then the error is returned.
    /// </summary>
    private int CreaItemsPorMsb(CMsb pMsb)
    {
        int iResultado = RES_OK;

        if (pMsb != null)
        {
            // The count comes from the indexed entries of the given CMsb; zero entries leave the
            // result RES_OK.
            uint uiNumItems = (uint)pMsb.GetNumIndexed();
            for (
                uint i = 0;
                (i < uiNumItems) && (iResultado == RES_OK);
                i++
                )
            {
                CItemSimple pItemSimple = TablaItems.CreaeInicializaItemSimplePorToken(pMsb.GetByIndex((int)i).GetStr());
                if (pItemSimple != null)
                {
                    iResultado = AddItem(pItemSimple);
                    if (iResultado == RES_OK)
                    {
                        // crea el elemento de interfaz propio
                        iResultado = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA, pItemSimple.GetIdElem());
                    }
                }
                else
                {
                    iResultado = RES_ERROR;
                    pItemSimple = null;
                }
            }
        }

        return iResultado;
    }

    /// <summary>
    /// Resets fields to their empty values without touching the item list, which LiberaVars
    /// empties.
    /// </summary>
    private void BorraVars()
    {
        m_pItemActivo = null;

        m_pBichoChusma = null;

        m_nCursorGrafico = CursorGrafico.Val.DEFECTO;
        m_pCursorLogico = null;
        m_nCursorLogicoId = CLS.Val.CUR_NULO_S;

        m_Id = IdAliado.Val.ID_NULO;

        m_iEscenarioAnterior = -1;
        m_bGestionarCambioDeCamara = false;
    }

    private void LiberaVars()
    {
        // The loop never advances the iterator itself; it relies on BorraAct removing the current
        // item and moving on to the next.
        m_CItemSimple_Iter.Set(m_ListaItems, true); // iterador de items solo para activos
        while (!m_CItemSimple_Iter.IsAtEnd)
        {
            CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;
            m_CItemSimple_Iter.BorraAct();
        }
        m_CItemSimple_Iter.End();
    }

    /// <summary>
    /// Reads the count written by MiSav. For each item it then reads an id byte and the item's own
    /// serialised data, adds the item and creates its control, stopping at the first error.
    /// </summary>
    private int CargaItems(ISavRW _pRW)
    {
        int iResultado = RES_OK;

        int iNumObjetos = 0;
        iNumObjetos = _pRW.savType(iNumObjetos);

        for (int iIndice = 0;
             iIndice < iNumObjetos &&
             iResultado == RES_OK;
             iIndice++)
        {
            IdItemSimple.Val idItem = IdItemSimple.Val.IT_NULO_S;
            // Ids are one byte in the stream, matching the write in MiSav.
            idItem = (IdItemSimple.Val)_pRW.savType((byte)idItem);

            // The item is created from its id and then fills itself from the stream, so the item's
            // Serialise must read exactly what it wrote.
            CItemSimple pItemSimple = TablaItems.CreaItemSimplePorId(idItem);
            if (pItemSimple != null)
            {
                iResultado = pItemSimple.Serialise(_pRW);
                if (iResultado == RES_OK)
                {
                    iResultado = AddItem(pItemSimple);
                    if (iResultado == RES_OK)
                    {
                        // crea el elemento de interfaz propio
                        iResultado = Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA, pItemSimple.GetIdElem());
                    }
                }
            }
        }

        return iResultado;
    }

    /// <summary>
    /// Writing layout: item count; per item, a byte id followed by the item's own data; a bool for
    /// an active item; and that item's byte id if the bool is true. Reading consumes the same
    /// sequence in the same order.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        int iResultado = RES_OK;

        if (_pRW.IsWriting())
        {
            // Count written as an int and read back the same way in CargaItems.
            int iNumItems = (int)m_ListaItems.Cuenta();
            _pRW.savType(iNumItems);

            m_CItemSimple_Iter.Set(m_ListaItems, true);
            while (!m_CItemSimple_Iter.IsAtEnd)
            {
                CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;

                IdItemSimple.Val IdItemSimpleActual = pItemSimple.GetIdItem();
                _pRW.savType((byte)IdItemSimpleActual);

                pItemSimple.Serialise(_pRW);

                m_CItemSimple_Iter++;
            }
            m_CItemSimple_Iter.End();

            // escribe item activo para poderlo recuperar en reading
            bool bItemActivo = (m_pItemActivo != null);
            // The stored flag decides whether the active item's id follows.
            if (_pRW.savType(bItemActivo))
            {
                IdItemSimple.Val IdItemSimpleActual = m_pItemActivo.GetIdItem();
                _pRW.savType((byte)IdItemSimpleActual);
            }
        }
        else
        {
            // Items load first so the active item can be matched against them. The fixed controls
            // and the logical cursor object are rebuilt afterwards.
            iResultado = CargaItems(_pRW);

            // leemos item activo para poderlo encontrar y activar
            bool bItemActivo = false;
            // The active item is found by id among the loaded items and assigned directly, without
            // IniciaActivacion. If two items share the id the first is taken; if none matches, the
            // field stays null.
            if (_pRW.savType(bItemActivo))
            {
                IdItemSimple.Val IdItemSimpleActivo = IdItemSimple.Val.IT_NULO_S;
                IdItemSimpleActivo = (IdItemSimple.Val)_pRW.savType((byte)IdItemSimpleActivo);

                // busca el item en la lista para activarlo
                m_CItemSimple_Iter.Set(m_ListaItems, true);
                bool bItemEncontrado = false;
                while ((!m_CItemSimple_Iter.IsAtEnd) && (!bItemEncontrado))
                {
                    CItemSimple pItemSimple = (CItemSimple)m_CItemSimple_Iter;
                    if (pItemSimple.GetIdItem() == IdItemSimpleActivo)
                    {
                        m_pItemActivo = pItemSimple;
                        bItemEncontrado = true;
                    }
                    m_CItemSimple_Iter++;
                }
                m_CItemSimple_Iter.End();
            }

            // With a bicho loaded, the fixed life and tribars controls are recreated, the life bar
            // depending on the life entry for the CHUSMA token. The logical cursor object is then
            // looked up again from the saved id.
            if (m_pBichoChusma != null)
            {
                // crea item fijo de barra VIDA
                if (TablaInfo.FindVidaPorToken("CHUSMA") != -1)
                {
                    Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA,
                                                                IdElem.Val.ELEM_BARRA_VIDA);
                }

                // crea item fijo de barra TRIBARRAS
                Globals.g_pJuego.GetSupraInterfaz().CreaControl(m_iDueno, ElementTable.TABLA_CHUSMA,
                                                                IdElem.Val.ELEM_TRIBARRAS);

            }

            // activamos el cursor logico que estuvieramos utilizando precedentemente
            m_pCursorLogico = CTablaCLS.FindCursorLogicoSimple(m_nCursorLogicoId);
        }
        return iResultado;
    }
}
