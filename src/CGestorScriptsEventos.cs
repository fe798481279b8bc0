/// <summary>
/// Loads timed event scripts from a configuration tree, keeps them idle until activated by
/// identifier, and then advances each active script by one tick per Run call, firing the events
/// that are due. Each event type has a handler in a static table that works in two modes: given a
/// config node, it parses that node's fields into the event; given null, it applies the effect to
/// the world, the camera or the sound. Init must come before Run or ActivaScript. Events are
/// deleted once their duration ends, and a script is deleted once it has no events left. Serialise
/// saves the list of scripts together with the random generator's state.
/// </summary>
public class CGestorScriptsEventos : ISavRWSerialise
{
    /// <summary>
    /// Size of the jitter table. It must stay a power of two, because EVS_FijarCamara indexes the
    /// table with a mask of VARIACIONES_VISOR - 1.
    /// </summary>
    public const int VARIACIONES_VISOR = 256;
    public const int DESPLAZAMIENTOS_VISOR = 4;

    public const string STR_SONIDO_EXPL = "EXPLOSION_EVENTOS";
    public const float VOL_SONIDO_EXPL = 0.8f;

    private bool m_bOk;

    /// <summary>
    /// Seeded in Init and written by MiSav, so the random state survives a save and load.
    /// </summary>
    private CRandom m_Random = new CRandom();

    private CLinkedListPtr<TScriptEventos> m_ListaScripts = new CLinkedListPtr<TScriptEventos>();

    /// <summary>
    /// These iterators are members shared by Run, ActivaScript, LiberaVars and RunScriptEventos.
    /// Each method calls Set at its start and End at its finish, so the same iterator must not be
    /// used by two of these methods at once.
    /// </summary>
    private CLinkedListPtrIterator<TScriptEventos> m_TScriptEventos_Iter = new CLinkedListPtrIterator<TScriptEventos>();
    private CLinkedListPtrIterator<TEvento> m_TEvento_Iter = new CLinkedListPtrIterator<TEvento>();

    /// <summary>
    /// Static, so every instance shares it, and it is refilled on every Init. Only EVS_FijarCamara
    /// reads it.
    /// </summary>
    private static int[] s_aDesplVisorTembleque = new int[VARIACIONES_VISOR];

    /// <summary>
    /// A row's position in the array must equal its uEvento, because CreaEvento and
    /// RunScriptEventos use the number returned by GetTipoEvento directly as the array index.
    /// </summary>
    public static TRegistroEvento[] s_TablaRegistroEventos = new TRegistroEvento[]{
            new TRegistroEvento() { pszNombre = "DESTRUCCION_LOGICA", uEvento = 0, pFunc = new TFuncionEvento(EVS_DestruccionLogica) },
            new TRegistroEvento() { pszNombre = "DESTRUCCION_GRAFICA", uEvento = 1, pFunc = new TFuncionEvento(EVS_DestruccionGrafica) },
            new TRegistroEvento() { pszNombre = "DESTRUCCION_MAPA", uEvento = 2, pFunc = new TFuncionEvento(EVS_DestruccionMapa) },
            new TRegistroEvento() { pszNombre = "SUSTITUCION_YUV", uEvento = 3, pFunc = new TFuncionEvento(EVS_SustitucionYUV) },
            new TRegistroEvento() { pszNombre = "CREA_EXPLOSION", uEvento = 4, pFunc = new TFuncionEvento(EVS_CreaExplosion) },
            new TRegistroEvento() { pszNombre = "LANZA_EVENTO_INTENDENCIA", uEvento = 5, pFunc = new TFuncionEvento(EVS_LanzaEventoIntendencia) },
            new TRegistroEvento() { pszNombre = "FIJAR_CAMARA", uEvento = 6, pFunc = new TFuncionEvento(EVS_FijarCamara) },
    };

    public CGestorScriptsEventos()
    {
        m_bOk = false;
    }

    public void Dispose()
    {
        End();
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public int Init(CMsb pMsb)
    {
        // Init clears any previous load first, so it can be called again to reload.
        End();

        BorraVars();

        //
        // inicializar variables de ALEATORIO
        m_Random.Init("SCRIPTS");

        for (int ui = 0; ui < VARIACIONES_VISOR; ui++)
        {
            // Each entry is a signed random offset bounded by DESPLAZAMIENTOS_VISOR in either
            // direction.
            s_aDesplVisorTembleque[ui] = m_Random.GetRandSigned(DESPLAZAMIENTOS_VISOR, -DESPLAZAMIENTOS_VISOR);
        }

        // inicializa cada script
        for (int ui = 0; ui < pMsb.GetNumIndexed(); ui++)
        {
            CMsb pMsbScript = pMsb.GetByIndex(ui);
            if (pMsbScript == null)
                continue;

            bool bInsertado = true;
            // bloque SCRIPT_EVENTOS
            TScriptEventos pScript = new TScriptEventos();
            pScript.bActivado = false;
            pScript.bTerminado = false;
            pScript.uTickActual = 0;
            string pszFli = pMsbScript.FindKeyedStr("FLI", "");
            pScript.uFli = Base.Str2Fli(pszFli);
            // leer lista de eventos
            CMsb pMsbListaEventos = pMsbScript.FindKey("LISTA_EVENTOS");
            // A script without LISTA_EVENTOS is dropped. A script that has the key but no valid
            // events is kept with an empty list, and its first tick after activation marks it
            // finished.
            if (pMsbListaEventos != null)
            {
                for (int uj = 0; uj < pMsbListaEventos.GetNumIndexed(); uj++)
                {
                    // CreaEvento returns null for an unknown TIPO, so such entries are skipped
                    // without error.
                    TEvento pEvento = CreaEvento(pMsbListaEventos.GetByIndex(uj));
                    if (pEvento != null)
                    {
                        pScript.ListaEventos.Inserta(pEvento);
                    }
                }
            }
            else
            {
                bInsertado = false;
            }

            // insertar
            if (bInsertado)
            {
                m_ListaScripts.Inserta(pScript);
            }
            else
            {
                pScript = null;
            }
        }

        // Set even when no script was loaded, so Run simply finds an empty list.
        m_bOk = true;

        return 0;
    }

    public void End()
    {
        // The guard makes a second End, or a Dispose before Init, do nothing.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Advances every activated script by exactly one tick per call. Scripts that are not activated
    /// are left untouched.
    /// </summary>
    public void Run()
    {
        // loop de scripts
        m_TScriptEventos_Iter.Set(m_ListaScripts, true);
        while (!m_TScriptEventos_Iter.IsAtEnd)
        {
            TScriptEventos pScript = (TScriptEventos)m_TScriptEventos_Iter;

            if (pScript.bActivado)
            {
                // un tick del script
                RunScriptEventos(pScript);

                // terminado?
                if (pScript.bTerminado)
                {
                    // eliminar activador -> ya no vale
                    pScript = null;
                    // BorraAct removes the current node and moves the iterator forward itself, as
                    // the loop in LiberaVars shows. The continue therefore skips the ++ so that no
                    // script is passed over.
                    m_TScriptEventos_Iter.BorraAct();
                    continue;
                }
            }

            // siguiente script
            m_TScriptEventos_Iter++;
        }
        m_TScriptEventos_Iter.End();
    }

    /// <summary>
    /// Every script whose identifier matches is activated, not just the first one. Re-activating a
    /// running script restarts its tick count, but events it already finished and deleted do not
    /// come back.
    /// </summary>
    public void ActivaScript(uint uFliScript)
    {
        // loop de scripts
        m_TScriptEventos_Iter.Set(m_ListaScripts, true);
        while (!m_TScriptEventos_Iter.IsAtEnd)
        {
            TScriptEventos pScript = (TScriptEventos)m_TScriptEventos_Iter;
            if (pScript != null && pScript.uFli == uFliScript)
            {
                pScript.bActivado = true;
                pScript.bTerminado = false;
                pScript.uTickActual = 0;
            }
            // siguiente script
            m_TScriptEventos_Iter++;
        }
        m_TScriptEventos_Iter.End();
    }


    public int MiSav(ISavRW _pRW)
    {
        // Writes the list first and the random state second. Reading must follow the same order.
        _pRW.SavSerialiseList<TScriptEventos>(m_ListaScripts);

        m_Random.Serialise(_pRW);

        return 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // The flag is written or read first, and the script data is only present in the stream
        // when the flag is true.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            MiSav(_pRW);
        }

        return 0;
    }

    //
    // Privadas
    //

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
        // libera scripts
        m_TScriptEventos_Iter.Set(m_ListaScripts, true);
        // There is no ++ in this loop, because BorraAct advances the iterator while it removes
        // each script.
        while (!m_TScriptEventos_Iter.IsAtEnd)
        {
            // liberar script y lista de eventos y eventos
            TScriptEventos pScript = (TScriptEventos)m_TScriptEventos_Iter;

            // libera lista de eventos y eventos
            pScript.ListaEventos.End();

            m_TScriptEventos_Iter.BorraAct();
        }
        m_TScriptEventos_Iter.End();
    }

    /// <summary>
    /// Builds one event from its node. For example, TIPO "crea_explosion" matches the
    /// CREA_EXPLOSION row case-insensitively and gives type 4, and then EVS_CreaExplosion is called
    /// with the node to read the type's own fields.
    /// </summary>
    private TEvento CreaEvento(CMsb pMsb)
    {
        TEvento pEvento = null;
        if (pMsb != null)
        {
            string pszEvento = pMsb.FindKeyedStr("TIPO", "");
            uint iEvento = GetTipoEvento(pszEvento);
            if (iEvento != 0xffffffff)
            {
                pEvento = new TEvento();
                pEvento.uTipo = iEvento;
                // atributos de tiempo
                pEvento.uTick = (uint)pMsb.FindKeyedInt("TICK", 0);
                // The default duration of 0 makes an event fire on exactly one tick. Only the
                // FIJAR_CAMARA handler overrides it.
                pEvento.uLen = 0;
                pEvento.pSector = null;
                // procesamiento especifico de tipo
                s_TablaRegistroEventos[iEvento].pFunc(pEvento, pMsb);
            }
        }
        return pEvento;
    }

    /// <summary>
    /// Fires every due event in one script for the current tick. For example, an event at tick 10
    /// with uLen 0 is skipped on ticks 0 to 9, fires at tick 10, and is then deleted because 10 -
    /// 10 &gt;= 0. A camera event at tick 5 with DURACION 30 fires on every tick from 5 to 35 and
    /// is deleted at 35.
    /// </summary>
    private void RunScriptEventos(TScriptEventos pScript)
    {
        // loop de cambios
        m_TEvento_Iter.Set(pScript.ListaEventos, true);
        while (!m_TEvento_Iter.IsAtEnd)
        {
            TEvento pEvento = (TEvento)m_TEvento_Iter;

            // The comparison is unsigned. Because of this guard, the subtraction below cannot
            // wrap.
            if (pScript.uTickActual >= pEvento.uTick)
            {
                // activar evento
                s_TablaRegistroEventos[pEvento.uTipo].pFunc(pEvento, null);

                // terminado?
                if ((pScript.uTickActual - pEvento.uTick) >= pEvento.uLen)
                {
                    // eliminar evento -> ya no vale
                    pEvento = null;
                    m_TEvento_Iter.BorraAct();
                    continue;
                }
            }

            // siguiente evento
            m_TEvento_Iter++;
        }
        m_TEvento_Iter.End();

        // A script counts as finished only once every event has been deleted. The tick is
        // incremented afterwards, so the first call processes tick 0.
        pScript.bTerminado = pScript.ListaEventos.Cuenta() == 0;
        pScript.uTickActual++;
    }

    /// <summary>
    /// Does a case-insensitive linear search by name. It returns 0xffffffff when no name matches,
    /// and CreaEvento treats that value as an unknown type.
    /// </summary>
    private uint GetTipoEvento(string pszEvento)
    {
        for (uint ui = 0; ui < (uint)s_TablaRegistroEventos.Length; ui++)
        {
            if (Base.stricmp(pszEvento, s_TablaRegistroEventos[ui].pszNombre) == 0)
            {
                return s_TablaRegistroEventos[ui].uEvento;
            }
        }
        return 0xffffffff;
    }

    //
    // funciones de eventos
    //

    // destruccion logica
    public static void EVS_DestruccionLogica(TEvento pEvento, CMsb pMsb = null)
    {
        // A non-null node means parse mode: the handler stores the fields and returns. A null node
        // means the event is being fired.
        if (pMsb != null)
        {
            string pszFli = pMsb.FindKeyedStr("FLI", "");
            pEvento.uFli = Base.Str2Fli(pszFli);
            return;
        }
        Globals.g_pMundo.ActivaDestrozoLogico(pEvento.uFli);
    }

    // destruccion grafica
    public static void EVS_DestruccionGrafica(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            string pszFli = pMsb.FindKeyedStr("FLI", "");
            pEvento.uFli = Base.Str2Fli(pszFli);
            return;
        }
        Globals.g_pMundo.ActivaDestrozoGrafico(pEvento.uFli);
    }

    // destruccion mapa
    public static void EVS_DestruccionMapa(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            string pszCampoEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
            // Scenario names are resolved to ids at load time, so g_pMundo must already know its
            // scenarios when Init runs.
            pEvento.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszCampoEscenario);
            string pszCampoNombre = pMsb.FindKeyedStr("NOMBRE", "");
            // Depends on uEscenario, which is resolved just above, so this step must stay after
            // that one.
            pEvento.uId = Globals.g_pMundo.GetIdDestruccionMapa((int)pEvento.uEscenario, pszCampoNombre);
            pEvento.bActivar = pMsb.FindKeyedBool("ACTIVAR", false);
            return;
        }
        Globals.g_pMundo.ActivaDestruccionMapa((int)pEvento.uEscenario, pEvento.uId, pEvento.bActivar);
    }

    // sustitucion yuv
    public static void EVS_SustitucionYUV(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            string pszCampoEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
            pEvento.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszCampoEscenario);
            pEvento.uId = (uint)pMsb.FindKeyedInt("ID", 0);
            return;
        }
        Globals.g_pMundo.GetGestorEscenarios().RealizaCambiosBloquesYUV((int)pEvento.uEscenario, pEvento.uId);
    }

    // explosion
    public static void EVS_CreaExplosion(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            pMsb.FindKeyedVector3("POSICION", ref pEvento.vPos);
            string pszCampoEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
            pEvento.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszCampoEscenario);
            // If no sector contains the position, the sector above it is used instead. The sector
            // stays null if neither lookup finds one.
            pEvento.pSector = Globals.g_pMundo.GetMapaSectoresById((int)pEvento.uEscenario).FindSector3D(pEvento.vPos);
            if (pEvento.pSector == null)
            {
                pEvento.pSector = Globals.g_pMundo.GetMapaSectoresById((int)pEvento.uEscenario).FindSector3DPorEncima(pEvento.vPos);
            }
            pEvento.bExplosionConSonido = pMsb.FindKeyedBool("CON_SONIDO", false);
            return;
        }
        Globals.g_pMundo.InsertaExplosionGrafica(pEvento.vPos, pEvento.pSector, TTipoExplosionGrafica.EXPLO_GRA_SIMPLE);
        // The sound is optional. It plays at the same position and scenario as the graphic
        // explosion.
        if (pEvento.bExplosionConSonido)
        {
            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), pEvento.vPos, (int)pEvento.uEscenario, STR_SONIDO_EXPL, VOL_SONIDO_EXPL);
        }
    }

    // lanza evento
    public static void EVS_LanzaEventoIntendencia(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            string pszFli = pMsb.FindKeyedStr("FLI", "");
            pEvento.uFli = Base.Str2Fli(pszFli);
            return;
        }
        Globals.g_pMundo.GetIntendencia().LanzarEvento(pEvento.uFli);
    }

    // fijar camara
    public static void EVS_FijarCamara(TEvento pEvento, CMsb pMsb = null)
    {
        if (pMsb != null)
        {
            string pszCampoEscenario = pMsb.FindKeyedStr("ESCENARIO", "");
            pEvento.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszCampoEscenario);
            // Only this event type sets a duration, so the camera is re-applied on every tick for
            // DURACION + 1 ticks.
            pEvento.uLen = (uint)pMsb.FindKeyedInt("DURACION", 0);
            pEvento.bConTembleque = pMsb.FindKeyedBool("TEMBLEQUE", false);
            pEvento.fZoomFijarCamara = pMsb.FindKeyedFloat("ZOOM_FIJAR_CAMARA", 1.0f);
            pEvento.uCamaraFijada = (uint)pMsb.FindKeyedInt("INDICE_CAMARA_FIJADA", 0);
            pMsb.FindKeyedVector3("POS_FIJAR_CAMARA", ref pEvento.vPosFijarCamara);
            return;
        }
        CGestorVentanasVisor pGestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();
        int iEscenario = pGestorVentanasVisor.GetVisorMundoSeleccionado().GetEscenario();
        // Switches the desktop to format 0 and then always drives viewer window 0.
        pGestorVentanasVisor.SetFormatoEscritorio(0, true);
        CVentanaVisorMundo pVentanaVisorMundo = pGestorVentanasVisor.GetVentanaVisorMundo(0);
        // Moves the camera to another scenario and waits for its background to become available.
        // Jitter is applied only on ticks where the viewer is already on the event's scenario.
        if (iEscenario != (int)pEvento.uEscenario)
        {
            pVentanaVisorMundo.SetEscenario((int)pEvento.uEscenario, pEvento.vPosFijarCamara, (int)pEvento.uCamaraFijada, float.MaxValue, float.MaxValue, -1.0f);
            pVentanaVisorMundo.Goto(pEvento.vPosFijarCamara, pEvento.fZoomFijarCamara);
            pVentanaVisorMundo.SetEsperarFondoDisponible(true);
        }
        else
        {
            if (pEvento.bConTembleque)
            {
                TVector3 vPosCam = new TVector3();
                // Shifting the X index by half the table makes X and Y use different offsets. For
                // example, with turn 300 the X index is (300 + 128) & 255 = 172 and the Y index is
                // 300 & 255 = 44.
                int iDesplX = ((Globals.g_pJuego.GetVueltaPartida() + (VARIACIONES_VISOR / 2)) & (VARIACIONES_VISOR - 1));
                int iDesplY = ((Globals.g_pJuego.GetVueltaPartida()) & (VARIACIONES_VISOR - 1));
                vPosCam.x = pEvento.vPosFijarCamara.x + s_aDesplVisorTembleque[iDesplX];
                vPosCam.y = pEvento.vPosFijarCamara.y + s_aDesplVisorTembleque[iDesplY];
                vPosCam.z = pEvento.vPosFijarCamara.z;
                pVentanaVisorMundo.Goto(vPosCam, pEvento.fZoomFijarCamara);
            }
            else
            {
                pVentanaVisorMundo.Goto(pEvento.vPosFijarCamara, pEvento.fZoomFijarCamara);
            }
        }
    }
}
