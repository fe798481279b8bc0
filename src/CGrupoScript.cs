/*
 * Runs one named group of scripted members: it loads the group's definition from a CMsb tree, then
 * drives a line-by-line group script on each Run call and sends script start, stop and kill
 * messages to member creatures. Loading is split into Init_Parcial_Primero (name, configurable
 * flags, variable set) and Init_Parcial_Segundo (members, scripts, the group script and predefined
 * flags), and the second phase refuses to run unless the first succeeded. Run processes deferred
 * launches, executes lines until one waits or the script ends, and then refreshes public flags and
 * the OCP list. The OCP list, the wait state and the public flag masks are shared between Run,
 * NotificaEvento and Serialise. After a load, miSav rebuilds condition references, and the next
 * Run refreshes member data through PostCarga.
 */
using System;
using UnityEngine;

public class CGrupoScript
{
    /// <summary>
    /// True for bit indexes whose single-bit value lies below FLEP_PRIM_CONFIGURADO (0x1000), so
    /// indexes 0 to 11 are predefined: for nFlag 0 it tests 1 &lt; 4096 and gets true, and for
    /// nFlag 12 it tests 4096 &lt; 4096 and gets false. Init_FlagsPredefinidosEstadoPublico uses
    /// this as its loop bound.
    /// </summary>
    public static bool FlagPublicoGrupoScriptEsPredefinido(uint nFlag)
    {
        return (1 << (int)(nFlag) < (int)FlagsEstadoPublicos.FLEP_PRIM_CONFIGURADO);
    }

    /// <summary>
    /// The default selection criterion is static and shared by every group, so only the first
    /// construction that finds it TC_INDEFINIDO switches it to TC_CUALQUIERA.
    /// </summary>
    public CGrupoScript() 
    {
        m_bOk = false; 

        if (CriSelBiPorDefecto.Tipo == TTipoCriSelBi.TC_INDEFINIDO)
        {
            CriSelBiPorDefecto.Tipo = TTipoCriSelBi.TC_CUALQUIERA;
        }
    }
    
    /// <summary>
    /// Runs both load phases in order; the second runs only when the first returned 0, and the
    /// second is told this is not a save-game load.
    /// </summary>
    public int Init(CMsb pMsb, uint uNumGrupo) 
    {
        int uRet = 0;

        uRet = Init_Parcial_Primero(pMsb, uNumGrupo);

        if (uRet == 0)
        {
            uRet = Init_Parcial_Segundo(pMsb, false);
        }

        return uRet;
    }

    /// <summary>
    /// End releases anything held from an earlier load and BorraVars then resets all state, so the
    /// group can be re-initialised in place. With a null pMsb only this reset happens, and the
    /// first phase is still marked as done.
    /// </summary>
    public int Init_Parcial_Primero(CMsb pMsb, uint nNumGrupo)
    {
        int uRet = 0;
        End();
        BorraVars();
        m_pCjtoVarScript = new CCjtoVarScript();
        m_nNumGrupo = nNumGrupo;
        if (pMsb != null)
        {
            // The name is a required key, while the configurable flags and the variable set are
            // only attempted while no earlier step has failed.
            CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "NOMBRE", out m_sNombre, " ");
            if (uRet == 0)
                uRet = Init_FlagsConfigurablesEstadoPublico(pMsb);
            if (uRet == 0)
                uRet = m_pCjtoVarScript.Init(pMsb, false, Globals.g_pMundo.GetGestorGruposScript().GetCjtoVarScript());

        }
        // Init_Parcial_Segundo checks this flag and fails straight away if the first phase did not
        // succeed.
        m_bHechoInitParcialPrimero = (uRet == 0);
        m_bErrorInit = (uRet != 0);
        return uRet;
    }

    /// <summary>
    /// Failures are recorded in m_bErrorInit and reported to the group manager through
    /// SetErrorDeCarga, not through the return value. Run then skips script execution for this
    /// group, while IsOk still reports true.
    /// </summary>
    public int Init_Parcial_Segundo(CMsb pMsb, bool bEsGrabaCarga)
    {
        int nRet = 0;

        if (!m_bHechoInitParcialPrimero) nRet = 1;

        if (pMsb != null && nRet == 0)
        {

            string szNombreAsesino;

            // The killer group key is optional; the name it yields is resolved against the manager
            // by GetGrupoByName.
            CMsb.INIT_STR(pMsb, "GRUPO_ASESINO", out szNombreAsesino, " ");

            m_pGrupoAsesinoDefecto = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(szNombreAsesino);

            // The member list is always created here, but it reads MIEMBROS only when
            // bEsGrabaCarga is false; otherwise it is left as constructed.
            m_pListaMiembros = new CListaMiembrosGrupoScript(this);


            if (nRet == 0 && !bEsGrabaCarga)
            {
                nRet = m_pListaMiembros.Init(pMsb.FindKey("MIEMBROS"));
            }

            if (nRet == 0)
            {
                CMsb pMsbScripts = pMsb.FindKey("SCRIPTS");
                // SCRIPTS is optional: with no key nRet stays 0, and only a present key whose
                // scripts fail to init sets the error.
                int nRetInitScripts = 1;
                if (pMsbScripts != null)
                {
                    nRetInitScripts = Init_Scripts(pMsbScripts);
                }
                if (pMsbScripts != null && nRetInitScripts != 0)
                {
                    nRet = 1;
                }
            }


            if (nRet == 0)
            {
                CMsb pMsbSDG = pMsb.FindKey("SCRIPT_DE_GRUPO");
                int nRetInitSDG = 1;
                if (pMsbSDG != null)
                {
                    nRetInitSDG = Init_ScriptDeGrupo(pMsbSDG);
                }
                // Unlike SCRIPTS, the group script key is required and must init.
                if (nRetInitSDG != 0)
                {
                    nRet = 1;
                }

            }

            if (nRet == 0)
            {
                // This step runs last, so unknown predefined flag names are only reported if
                // everything before them loaded.
                nRet = Init_FlagsPredefinidosEstadoPublico(pMsb.FindKey("FLAGS_ESTADO_PUBLICO"));
            }

        }

        m_bErrorInit = (nRet != 0);

        if (m_bErrorInit)
        {
            Globals.g_pMundo.GetGestorGruposScript().SetErrorDeCarga();
        }

        m_bOk = true;
        return 0;
    }

    /// <summary>
    /// A missing key counts as a failure here, so a group without SCRIPT_DE_GRUPO is always marked
    /// as an init error.
    /// </summary>
    private int Init_ScriptDeGrupo(CMsb pMsb)
    {
        int nRet = 0;

        if (pMsb == null)
        {
            nRet = 1;
        }

        if (nRet == 0)
        {
            m_pScriptDeGrupo = new CScriptDeGrupo();
            nRet = m_pScriptDeGrupo.Init(this, pMsb);
        }


        return nRet;
    }

    /// <summary>
    /// A missing or empty SCRIPTS key leaves m_uCantScripts at 0 and returns success. Otherwise one
    /// CScript is made per indexed entry and each receives the group, its entry and its index. The
    /// loop stops at the first script that returns nonzero, and that value is returned.
    /// </summary>
    private int Init_Scripts(CMsb pMsb)
    {
        int nRet = 0;
        bool bExisteMsbScripts = true;

        if (pMsb == null || pMsb.GetNumIndexed() == 0)
        {
            bExisteMsbScripts = false;
        }
        
        if (nRet == 0 && bExisteMsbScripts)
        {
            m_uCantScripts = (uint)pMsb.GetNumIndexed();

            m_paScripts = Arrays.NewArray<CScript>(m_uCantScripts);

            for (uint i = 0; i < m_uCantScripts && nRet == 0; i++)
            {

                int nRetInitLocal = m_paScripts[i].Init(this, pMsb.GetByIndex((int)i), i);

                if (nRet == 0)
                {
                    nRet = nRetInitLocal;
                }

            }
        }

        return nRet;
    }
    
    /// <summary>
    /// End releases resources only after a successful load; it is called at the start of every
    /// Init_Parcial_Primero, so a fresh group just skips it.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() { return m_bOk; }
    
    /// <summary>
    /// Ordering matters here: post-load member refresh comes first, then queued launches. The group
    /// script is only executed when init succeeded. Flag refresh and the OCP check still run every
    /// call, even after an init error.
    /// </summary>
    public void Run() 
    {
        if (m_bPostCarga)
        {
            PostCarga();
            m_bPostCarga = false;
        }

        LanzarScriptsDiferidosPendientes();

        if (!m_bErrorInit)
        {
            // The first successful Run loads the kill counter and resets the line pointer before
            // any line is interpreted.
            if (!m_bHechoPrimerRun)
            {
                PrimerRun();
            }

            // Waiting and executing are exclusive within one call, so a wait that ends in
            // Run_Esperando only lets lines execute on the following Run.
            if (m_bEsperando)
            {
                Run_Esperando();
            }
            else
                if (!m_bScriptIsAtEnd)
            {

                // Several lines can execute in a single Run: flag, launch and event lines fall
                // through to the next line, and only wait lines or TL_FIN stop the loop.
                do
                {

                    EjecutarLineaScriptGrupo();

                } while (!m_bEsperando && !m_bScriptIsAtEnd);
            }
        }

        ActualizarFlagsEstadoPublico();

        RunComprobacionListaOCP();
    }

    /// <summary>
    /// Runs each script's post-load step in order and stops at the first nonzero result. The group
    /// script, the member list and the variable set follow. Only a result of exactly 1 marks the
    /// group as an init error; other nonzero values just stop the chain.
    /// </summary>
    public void PostCargaBichos()
    {
        if (IsOk() && !m_bErrorInit)
        {
            int nRet = 0;

            for (uint i = 0; i < m_uCantScripts && nRet == 0; i++)
            {
                nRet = m_paScripts[i].PostCargaBichos();
            }

            if (nRet == 0)
            {
                nRet = m_pScriptDeGrupo.PostCargaBichos();
            }

            if (nRet == 0)
            {
                nRet = m_pListaMiembros.PostCargaBichos();
            }

            if (nRet == 0)
            {
                nRet = m_pCjtoVarScript.PostCargaBichos();
            }

            if (nRet == 1)
            {
                m_bErrorInit = true;
            }
        }
    }

    /// <summary>
    /// Scans every group-script line for an event condition and registers this group with the
    /// Intendencia for that event. EstaRegistrado prevents a second registration when several lines
    /// use the same event.
    /// </summary>
    public void PostCargaIntendencia()
    {
        if (IsOk() && !m_bErrorInit)
        {
            for (uint i = 0; i < m_pScriptDeGrupo.GetCantLineas(); i++)
            {
                TCondicion pCondicion = m_pScriptDeGrupo.Linea_GetCondicion(i);

                if (pCondicion != null && pCondicion.Tipo == TTipoCondicion.TCND_EVENTO)
                {
                    uint uEv = Scripts_IncludeInterno.GetEventoCondicion(pCondicion);

                    if (!Globals.g_pMundo.GetIntendencia().EstaRegistrado(uEv, this))
                    {
                        Globals.g_pMundo.GetIntendencia().Registra(uEv, this);
                    }
                }
            }
        }
    }

    private void PrimerRun()
    {
        m_iContadorDispMata = m_pScriptDeGrupo.GetValorContadorDispMata();

        m_nLineaActual = 0;
        m_bLineaActualInterpretada = false;
        
        m_pListaMiembros.ObtenerTodosLosStScript();

        m_bHechoPrimerRun = true;
    }

    /// <summary>
    /// ME_TIEMPO counts down once per Run: with m_iTimer at 3 it becomes 2, then 1, then 0 on the
    /// third call, which ends the wait. ME_CONDICION polls the condition every call, and
    /// ME_TIEMPO_INFINITO never ends here; only RunComprobacionListaOCP clearing m_bEsperando can
    /// release it.
    /// </summary>
    private void Run_Esperando()
    {
        switch (m_MotivoEspera)
        {
            default:
                break;

            case TMotivoEspera.ME_TIEMPO:
                {
                    m_iTimer--;
                    if (m_iTimer <= 0)
                    {
                        m_bEsperando = false;
                    }
                    break;
                }

            case TMotivoEspera.ME_CONDICION:
                {
                    if (m_pCondicionEspera.SeCumple())
                    {
                        m_bEsperando = false;
                    }
                    break;
                }
            
            case TMotivoEspera.ME_TIEMPO_INFINITO:
                break;
        }
    }

    private void PostCarga()
    {
        m_pListaMiembros.ObtenerTodosLosStScript();
    }

    /// <summary>
    /// The all-members-dead flag is recomputed every Run, and only when the group's definition
    /// enabled it in the mask.
    /// </summary>
    private void ActualizarFlagsEstadoPublico()
    {
        if (m_MascaraFlagsEstadoPublico.IsSet((uint)FlagsEstadoPublicos.FLEP_TODOS_MIEMBROS_MUERTOS))
        {
            m_FlagsEstadoPublico.Actualizar((uint)FlagsEstadoPublicos.FLEP_TODOS_MIEMBROS_MUERTOS , m_pListaMiembros.EstanTodosMuertos());
        }
    }

    /// <summary>
    /// Checks each pending ON_GOTO/ON_GOSUB entry. An entry whose condition holds redirects the
    /// current line through EjecutarLineaCambioFlujo and clears any wait. An entry marked for
    /// deletion is dropped without jumping. Each entry fires at most once before it is removed.
    /// </summary>
    private void RunComprobacionListaOCP()
    {
        for (uint i = 0; i < m_uCantOCP; i++)
        {
            if (m_aListaOCP[i].pCondicion.SeCumple() || m_aListaOCP[i].bBorrarla)
            {
                uint nLineaActual = m_aListaOCP[i].nLinea;

                if (!m_aListaOCP[i].bBorrarla)
                {
                    CScriptDeGrupo.TTipoLinea eTipoLinea = m_pScriptDeGrupo.Linea_GetTipo(nLineaActual);
                    if (eTipoLinea == CScriptDeGrupo.TTipoLinea.TL_ON_GOTO ||
                        eTipoLinea == CScriptDeGrupo.TTipoLinea.TL_ON_GOSUB)
                    {
                        m_nLineaActual = m_pScriptDeGrupo.EjecutarLineaCambioFlujo(nLineaActual, m_nLineaActual);
                        // Clearing this makes the jump target itself be interpreted on the next
                        // line step rather than skipped by AvanzaLinea.
                        m_bLineaActualInterpretada = false;
                        m_bEsperando = false;
                    }
                }

                // Swap-removal keeps the list packed: the last entry moves into this slot and the
                // freed slot gets a fresh TOCP. The decrement of i makes the moved entry be
                // checked too. At i = 0 it wraps to uint.MaxValue, and the loop's increment brings
                // it back to 0.
                m_aListaOCP[i] = m_aListaOCP[m_uCantOCP - 1];
                m_aListaOCP[m_uCantOCP - 1] = new TOCP();

                m_uCantOCP--;
                i--;
            }
        }
    }

    /// <summary>
    /// Launches queued by LanzarScriptDiferido are sent here at the start of Run. uint.MaxValue as
    /// the line marks them as not coming from a script line, and the whole queue is emptied
    /// afterwards.
    /// </summary>
    private void LanzarScriptsDiferidosPendientes()
    {
        // Lanzamos scripts pendientes de ser lanzados
        if (m_lLanzaScriptDiferidos.Cuenta() > 0)
        {
            m_TDatosLanzaScript_Iter.Set(m_lLanzaScriptDiferidos, true);

            while (!m_TDatosLanzaScript_Iter.IsAtEnd)
            {
                TDatosLanzaScript pDatos = (TDatosLanzaScript)m_TDatosLanzaScript_Iter;

                LanzarScriptAUnMiembro(pDatos.nScript, pDatos.MiembroGS, uint.MaxValue, pDatos.bMantenerAntiguo, pDatos.pParametros);

                m_TDatosLanzaScript_Iter++;
            }

            m_TDatosLanzaScript_Iter.End();

            m_lLanzaScriptDiferidos.End();
        }
    }

    /// <summary>
    /// The first step after a reset or a jump searches from the current line for an executable one;
    /// later steps advance past the line just handled. The line type then decides whether execution
    /// continues, waits or ends.
    /// </summary>
    private void EjecutarLineaScriptGrupo()
    {
        if (!m_bLineaActualInterpretada)
        {
            m_nLineaActual = m_pScriptDeGrupo.AvanzaHastaPrimLineaEjecutable(m_nLineaActual);

            m_bLineaActualInterpretada = true;
        }
        else
        {
            m_nLineaActual = m_pScriptDeGrupo.AvanzaLinea(m_nLineaActual);
        }

        CScriptDeGrupo.TTipoLinea eTipoLinea = m_pScriptDeGrupo.Linea_GetTipo(m_nLineaActual);

        switch(eTipoLinea)
        {
            case CScriptDeGrupo.TTipoLinea.TL_ESPERAR_TIEMPO:
                // The wait length is stored in Run calls, because Run_Esperando decrements
                // m_iTimer once per call.
                m_iTimer = m_pScriptDeGrupo.Linea_GetTiempoEspera(m_nLineaActual);
                m_bEsperando = true;
                m_MotivoEspera = TMotivoEspera.ME_TIEMPO;
                break;

            case CScriptDeGrupo.TTipoLinea.TL_ESPERAR_INFINITO:
                m_bEsperando = true;
                m_MotivoEspera = TMotivoEspera.ME_TIEMPO_INFINITO;
                break;

            case CScriptDeGrupo.TTipoLinea.TL_ACTIVA_FLAGS:
                SetFlagsEstadoPublico(m_pScriptDeGrupo.Linea_GetFlags(m_nLineaActual));
                break;

            case CScriptDeGrupo.TTipoLinea.TL_DESACTIVA_FLAGS:
                ClearFlagsEstadoPublico(m_pScriptDeGrupo.Linea_GetFlags(m_nLineaActual));
                break;

            case CScriptDeGrupo.TTipoLinea.TL_ESPERAR_CONDICION:
                m_pCondicionEspera = m_pScriptDeGrupo.Linea_GetCondicion_Esperar(m_nLineaActual);
                m_bEsperando = true;
                m_MotivoEspera = TMotivoEspera.ME_CONDICION;
                break;

            case CScriptDeGrupo.TTipoLinea.TL_LANZAR_SCRIPT:
                LanzarScript(m_nLineaActual);
                break;

            case CScriptDeGrupo.TTipoLinea.TL_FINALIZAR_SCRIPT:
                FinalizarScript(m_nLineaActual);
                break;

            case CScriptDeGrupo.TTipoLinea.TL_LANZAR_EVENTO:
                {
                    uint nEvento = m_pScriptDeGrupo.Linea_GetEventoLanzarEvento(m_nLineaActual);
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(nEvento);
                    break;
                }

            case CScriptDeGrupo.TTipoLinea.TL_SET_FLAG_INTENDENCIA:
                {
                    string szFlag = m_pScriptDeGrupo.Linea_GetFlagIntendencia(m_nLineaActual);
                    Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(szFlag, true);
                    break;
                }


            case CScriptDeGrupo.TTipoLinea.TL_ON_GOTO:
            case CScriptDeGrupo.TTipoLinea.TL_ON_GOSUB:
                {
                    // ON_GOTO and ON_GOSUB do not jump here; they only register their condition,
                    // and the jump happens later in RunComprobacionListaOCP once it holds.
                    AddAListaOCP(m_nLineaActual, m_pScriptDeGrupo.Linea_GetCondicion_OnGotoGosub(m_nLineaActual));

                    break;
                }

            case CScriptDeGrupo.TTipoLinea.TL_ELIMINA_ON_GOTOGOSUB:
                {
                    EjecutaLineaEliminaOnGotoGosub(m_nLineaActual);
                    break;
                }


            case CScriptDeGrupo.TTipoLinea.TL_FIN:
                m_bScriptIsAtEnd = true;
                break;


            case CScriptDeGrupo.TTipoLinea.TL_NOTIFICA_APLICACION:
                {
                    Globals.g_pGestorAplicacion.NotificaMensajeTexto(m_pScriptDeGrupo.Linea_GetLitNotificaAplicacion(m_nLineaActual));
                    break;
                }

            // Viewer, breakpoint and log lines take no action in this class.
            case CScriptDeGrupo.TTipoLinea.TL_BREAKPOINT:
            case CScriptDeGrupo.TTipoLinea.TL_GLOG:
            case CScriptDeGrupo.TTipoLinea.TL_ENGANCHA_VISOR_EN_BICHO:
            case CScriptDeGrupo.TTipoLinea.TL_CENTRA_VISOR_EN_POS:
            case CScriptDeGrupo.TTipoLinea.TL_DESENGANCHA_VISOR:
            case CScriptDeGrupo.TTipoLinea.TL_SET_FORMATO_VISORES:
            case CScriptDeGrupo.TTipoLinea.TL_SET_ZOOM_VISOR:
            case CScriptDeGrupo.TTipoLinea.TL_SET_NEXT_CAMARA_VISOR:
            case CScriptDeGrupo.TTipoLinea.TL_SET_PREV_CAMARA_VISOR:
            default:
                break;
        }
    }

    public uint GetNumeroGrupo()
    {
        return m_nNumGrupo;
    }

    public string GetNombreString()
    {
        return m_sNombre;
    }

    /// <summary>
    /// Matching ignores case and returns the index of the first script with that name, or
    /// uint.MaxValue when none matches.
    /// </summary>
    public uint GetNumScript(string pszNombre)
    {
        bool bEncontrado = false;
        uint Devolver = uint.MaxValue;

        for (uint i = 0; i < m_uCantScripts && !bEncontrado; i++)
        {
            CScript pScript = m_paScripts[i];

            if (Base.EqualStringNoCase(pszNombre, pScript.GetNombre()))
            {
                bEncontrado = true;
                Devolver = i;
            }
        }

        return Devolver;
    }

    /// <summary>
    /// Matching is by reference, not by name; uint.MaxValue means the script is not one of this
    /// group's.
    /// </summary>
    public uint GetNumScript(CScript pScript)
    {
        uint nRet = uint.MaxValue;


        for (uint i = 0; i < m_uCantScripts && nRet == uint.MaxValue; i++)
        {
            if (pScript == m_paScripts[i])
            {
                nRet = i;
            }
        }

        return nRet;

    }

    /// <summary>
    /// Returns null when the name is unknown, using the uint.MaxValue result of GetNumScript as the
    /// sentinel.
    /// </summary>
    public CScript GetScriptByName(string pszNombre)
    {
        uint nScript = GetNumScript(pszNombre);

        CScript pScript = null;
        if (nScript != uint.MaxValue)
        {
            pScript = m_paScripts[nScript];
        }

        return pScript;
    }

    public bool EsTuyoElBicho(CBicho pBicho)
    {
        bool bEsTuyo = false;

        bEsTuyo = m_pListaMiembros.Contiene(pBicho);

        return bEsTuyo;
    }

    public bool EsTuyoElMiembro(TMiembroGS pMiembro)
    {
        return m_pListaMiembros.Contiene(pMiembro);
    }

    public void SetNombre(string pszNombre)
    {
        m_sNombre = pszNombre;
    }

    public CScript GetScript(uint nScript)
    {
        return m_paScripts[nScript];
    }

    public CCjtoVarScript GetCjtoVarScript()
    {
        return m_pCjtoVarScript;
    }

    public void ExpulsarBicho(CBicho pBicho)
    {
        m_pListaMiembros.EliminaMiembro(pBicho);
    }

    public void AddBicho(CBicho pBicho)
    {
        m_pListaMiembros.InsertaMiembro(pBicho);
    }

    /// <summary>
    /// Nearest is measured from the given member's position, found with GetPos.
    /// </summary>
    public TMiembroGS GetMiembroMasCercanoA(TMiembroGS pMiembro)
    {
        return m_pListaMiembros.GetMiembroMasCercanoA(pMiembro.GetPos());
    }

    public uint GetNumLineaEtiDeScript(uint nScript, string pszEtiqueta)
    {
        return m_paScripts[nScript].GetNumLineaEtiqueta(pszEtiqueta);
    }

    /// <summary>
    /// Returns true once in every N+1 calls, where N is the group script's counter value. With N =
    /// 2 the calls give false (2 to 1), false (1 to 0), then true, and the counter is reloaded to
    /// 2.
    /// </summary>
    public bool ContadorParaMatar()
    {
        bool bParaMatar = true;


        if (m_iContadorDispMata > 0)
        {
            bParaMatar = false;
            m_iContadorDispMata--;
        }
        else
        {
            m_iContadorDispMata = m_pScriptDeGrupo.GetValorContadorDispMata();
        }

        return bParaMatar;
    }

    public void MatarDirectamente(CScript pScript, uint nLinea)
    {
    }

    /// <summary>
    /// The data is copied so the caller keeps ownership of its object, and the copy waits in the
    /// queue until the next Run sends it. Launch requests are dropped while the group has an init
    /// error.
    /// </summary>
    public void LanzarScriptDiferido(TDatosLanzaScript pDatos)
    {
        if (!m_bErrorInit)
        {
            TDatosLanzaScript pDatosNuevo = new TDatosLanzaScript();
            pDatosNuevo.CopyFrom(pDatos);

            m_lLanzaScriptDiferidos.Inserta(pDatosNuevo);
        }
    }

    public CListaMiembrosGrupoScript GetListaMiembros()
    {
        return m_pListaMiembros;
    }
    
    public CBicho GetVictima(CBicho pAsesino, CScript _pScript, uint nLinea)
    {
        return null;
    }

    /// <summary>
    /// Takes the first member that the criterion selects for the given killer, or null when none
    /// qualifies. A temporary list built by the member list is cleared with Init before returning.
    /// </summary>
    public CBicho GetVictimaParaOtroGrupo(CBicho pAsesino, TCriSelBi pCriSelBi)
    {
        CLinkedListPtr<TMiembroGS> pMiembros = new CLinkedListPtr<TMiembroGS>();

        bool bCreadaListaTemporal = m_pListaMiembros.CrearListaMiembrosSegunCriSelBi(pCriSelBi, pMiembros, pAsesino);

        CBicho Victima = null;

        if (pMiembros.Cuenta() > 0)
        {
            Victima = pMiembros.GetPrimero().GetBicho();
        }

        if (bCreadaListaTemporal)
        {
            pMiembros.Init();
        }

        return Victima;
    }

    /// <summary>
    /// A preferred killer is used only if it answers yes to MSG_PUEDES_MATAR_AL_BICHO. Otherwise
    /// the member list picks one member that can kill the victim, and the order goes to that member
    /// only if its pointer is still valid.
    /// </summary>
    public void MataBichoEnemigoCuandoPuedas(CBicho pBichoVictima, CBicho pAsesinoPreferente = null)
    {
        CBicho pAsesino = pAsesinoPreferente;

        if (pAsesinoPreferente != null && BichoA_PuedeMatar_BichoB(pAsesinoPreferente, pBichoVictima))
        {
            pAsesino.RecibeMensaje((int)TMensaje.MSG_MATA_AL_BICHO, pBichoVictima);
            return;
        }

        TMiembroGS pMiembroGS = m_pListaMiembros.GetUnMiembroQuePuedaMatarA(pBichoVictima);

        
        if (pMiembroGS != null && pMiembroGS.HayPunteroValido())
        {
            pMiembroGS.GetReceptorMensajes().RecibeMensaje((int)TMensaje.MSG_MATA_AL_BICHO, pBichoVictima);
        }
    }

    /// <summary>
    /// Every bit in Flags must be set, so 0x1001 requires both the all-dead flag and the first
    /// configured flag.
    /// </summary>
    public bool CumplesFlagsEstadoPublico(uint Flags)
    {
        return m_FlagsEstadoPublico.AreAllSet(Flags);
    }

    /// <summary>
    /// A matching event releases a wait on an event condition at once. Matching OCP entries only
    /// get bCumplida set, and the jump itself happens in RunComprobacionListaOCP during Run.
    /// </summary>
    public void NotificaEvento(uint uEv)
    {
        // Esperando condición?
        if (m_bEsperando &&
            m_MotivoEspera == TMotivoEspera.ME_CONDICION)
        {
            if (m_pCondicionEspera.Tipo == TTipoCondicion.TCND_EVENTO)
            {
                if (Scripts_IncludeInterno.GetEventoCondicion(m_pCondicionEspera) == uEv)
                {
                    m_bEsperando = false;
                }
            }
        }
        for (uint i = 0; i < m_uCantOCP; i++)
        {
            TCondicion pCondicion = m_aListaOCP[i].pCondicion;
            if (pCondicion.Tipo == TTipoCondicion.TCND_EVENTO)
            {
                TCondicion_Evento pCondEv = (TCondicion_Evento)pCondicion;

                if (pCondEv.uEv == uEv)
                {
                    pCondEv.bCumplida = true;
                }
            }
        }
    }

    public void SetFlagsEstadoPublico(uint uFlags)
    {
        m_FlagsEstadoPublico.Set(uFlags);
    }
    
    public void ClearFlagsEstadoPublico(uint uFlags)
    {
        m_FlagsEstadoPublico.Clear(uFlags);
    }

    /// <summary>
    /// Configured flag i maps to FLEP_PRIM_CONFIGURADO shifted left by i: index 0 gives 0x1000 and
    /// index 2 gives 0x4000. Names match without regard to case, and 0 means the name is not
    /// configured.
    /// </summary>
    public uint GetFlagConfiguradoEstadoPublico(string pszLit)
    {
        uint Devolver = 0;

        for (uint i = 0; i < m_uCantFlagsConfigurados && Devolver == 0; i++)
        {
            if (Base.EqualStringNoCase(m_papNombresFlagsConfigurados[i], pszLit))
            {
                Devolver = (uint)FlagsEstadoPublicos.FLEP_PRIM_CONFIGURADO << (int)i;
            }
        }

        return Devolver;
    }
    
    /// <summary>
    /// The same code both writes and reads, because each savType call returns the value to keep, so
    /// the order of these calls must stay the same for both directions. The wait condition and the
    /// OCP conditions are not stored as objects; miSav rebuilds them from line numbers.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);

        m_bHechoInitParcialPrimero = _pRW.savType(m_bHechoInitParcialPrimero);

        m_bHechoPrimerRun = _pRW.savType(m_bHechoPrimerRun);

        m_bEsperando = _pRW.savType(m_bEsperando);

        m_bScriptIsAtEnd = _pRW.savType(m_bScriptIsAtEnd);

        m_bErrorInit = _pRW.savType(m_bErrorInit);

        m_bLineaActualInterpretada = _pRW.savType(m_bLineaActualInterpretada);

        m_bPostCarga = _pRW.savType(m_bPostCarga);

        m_nLineaActual = _pRW.savType(m_nLineaActual);

        m_uCantScripts = _pRW.savType(m_uCantScripts);

        m_uCantOCP = _pRW.savType(m_uCantOCP);

        m_uCantFlagsConfigurados = _pRW.savType(m_uCantFlagsConfigurados);

        m_nNumGrupo = _pRW.savType(m_nNumGrupo);

        m_iTimer = _pRW.savType(m_iTimer);

        m_iContadorDispMata = _pRW.savType(m_iContadorDispMata);

        m_FlagsEstadoPublico.Serialise(_pRW);

        m_MascaraFlagsEstadoPublico.Serialise(_pRW);

        m_MotivoEspera = (TMotivoEspera)_pRW.savType((uint)m_MotivoEspera);

        _pRW.SavSerialiseList<TDatosLanzaScript>(m_lLanzaScriptDiferidos);

        m_aListaOCP = _pRW.savSerialiseArray(m_aListaOCP);

        m_sNombre = _pRW.savStandardSerialise(m_sNombre);

        miSav(_pRW);

        return 0;
    }

    /// <summary>
    /// Serialises the variable set, the member list and the group script, which must already exist,
    /// so the group has to be initialised before a load.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        m_pCjtoVarScript.Serialise(_pRW);

        if (_pRW.IsReading())
        {
            // After reading, the variable set is re-attached to the manager's global set as its
            // parent, the same link Init_Parcial_Primero creates.
            m_pCjtoVarScript.SetCjtoPadre(Globals.g_pMundo.GetGestorGruposScript().GetCjtoVarScript());
        }

        m_pListaMiembros.Serialise(_pRW);

        m_pScriptDeGrupo.Serialise(_pRW);

        if (_pRW.IsReading())
        {
            // This makes the next Run call PostCarga, which refreshes member script state through
            // the member list.
            m_bPostCarga = true;

            for (uint i = 0; i < m_uCantOCP; i++)
            {
                // TOCP.Serialise stores only the line and the deletion mark, so each condition is
                // fetched again from its ON_GOTO/ON_GOSUB line.
                m_aListaOCP[i].pCondicion = m_pScriptDeGrupo.Linea_GetCondicion_OnGotoGosub(m_aListaOCP[i].nLinea);
            }
        }

        if (m_bEsperando && m_MotivoEspera == TMotivoEspera.ME_CONDICION)
        {
            {
                // A condition wait always belongs to the current line, so the condition can be
                // recovered from m_nLineaActual after a load.
                m_pCondicionEspera = m_pScriptDeGrupo.Linea_GetCondicion_Esperar(m_nLineaActual);
            }
        }

        return 0;
    }


    /// <summary>
    /// Resets every field to its starting value before a load. Counters go to 0, the wait reason to
    /// ME_NINGUNO, references to null and the name to empty.
    /// </summary>
    private void BorraVars()
    {
        m_bHechoPrimerRun = false;
        m_bPostCarga      = false;
        m_bScriptIsAtEnd  = false;
        m_bEsperando      = false;

        m_bErrorInit      = false;

        m_bLineaActualInterpretada  = false;

        m_bHechoInitParcialPrimero = false;

        m_uCantScripts = 0;

        m_iContadorDispMata = 0;

        m_FlagsEstadoPublico.ClearAll();

        m_uCantOCP  = 0;
        m_uCantFlagsConfigurados = 0;
        m_nNumGrupo = 0;
        m_iTimer    = 0;

        m_MascaraFlagsEstadoPublico.ClearAll();

        m_MotivoEspera = TMotivoEspera.ME_NINGUNO;

        m_pScriptDeGrupo = null;

        m_lLanzaScriptDiferidos.End();

        m_paScripts = null;

        m_pGrupoAsesinoDefecto = null;
        m_pListaMiembros = null;

        m_pCondicionEspera = null;

        m_pCjtoVarScript = null;

        m_papNombresFlagsConfigurados = null;

        m_sNombre = "";
    }

    /// <summary>
    /// Drops the objects built by a load; End calls it only when IsOk is true.
    /// </summary>
    private void LiberaVars()
    {
        m_pListaMiembros = null;

        m_pScriptDeGrupo = null;

        m_pCjtoVarScript = null;

        m_paScripts = null;

        if (m_papNombresFlagsConfigurados != null)
        {
            for (uint i = 0; i < m_uCantFlagsConfigurados; i++)
            {
                m_papNombresFlagsConfigurados[i] = null;
            }

            m_papNombresFlagsConfigurados = null;
        }
    }

    /// <summary>
    /// At most MAX_CANT_OCP entries can be pending; any further ON_GOTO/ON_GOSUB line is ignored
    /// while the list is full.
    /// </summary>
    private void AddAListaOCP(uint nLinea, TCondicion pCondicion)
    {
        if (m_uCantOCP >= MAX_CANT_OCP)
        {
            return;
        }
        m_aListaOCP[m_uCantOCP].nLinea = nLinea;
        m_aListaOCP[m_uCantOCP].pCondicion = pCondicion;
        m_uCantOCP++;
    }

    /// <summary>
    /// The reply defaults to false, so a creature that does not handle MSG_PUEDES_MATAR_AL_BICHO is
    /// treated as unable to kill.
    /// </summary>
    private bool BichoA_PuedeMatar_BichoB(CBicho pBichoA, CBicho pBichoB)
    {
        TMsgPuedesMatar pMsgPuedes = new TMsgPuedesMatar();
        pMsgPuedes.pBichoVictima = pBichoB;
        pMsgPuedes.bPuedes = false;

        pBichoA.RecibeMensaje((int)TMensaje.MSG_PUEDES_MATAR_AL_BICHO, pMsgPuedes);

        return (pMsgPuedes.bPuedes);
    }

    /// <summary>
    /// The criterion is chosen in order of preference: the line's own, then the script's, then the
    /// shared default. When the line's own criterion reaches no member and the line asks for it,
    /// the launch is retried once with the script's criterion, or with the default if the script
    /// has none.
    /// </summary>
    private void LanzarScript(uint nLinea)
    {
        uint nScript = m_pScriptDeGrupo.Linea_GetNumScriptALanzar(nLinea);
        TCriSelBi pCriterioSS = m_pScriptDeGrupo.Linea_GetCriSelBi(nLinea);

        bool bLocalCriSelBi = pCriterioSS != null;

        if (pCriterioSS == null) 
        {
            pCriterioSS = m_paScripts[nScript].GetCriSelBi();
        }

        if (pCriterioSS == null)
        {
            pCriterioSS = CriSelBiPorDefecto;
        }

        bool bLanzado = LanzarScriptSegunCriterio(nScript, pCriterioSS, nLinea);


        if (bLocalCriSelBi)
        {
            // Si está definido un criterio de selección sobre el propio script
            // y se ha configurado que se pruebe primero este criterio y si falla el criterio local, se prueba el que viene de m_pScriptDeGrupo
            // se intenta con el criterio de script

            if (!bLanzado)
            {
                if (m_pScriptDeGrupo.Linea_GetUsarCriSelBiScriptSiNo(nLinea))
                {
                    // Recuperamos el criterio
                    pCriterioSS = m_paScripts[nScript].GetCriSelBi();
                    if (pCriterioSS == null)
                    {
                        pCriterioSS = CriSelBiPorDefecto;
                    }

                    LanzarScriptSegunCriterio(nScript, pCriterioSS, nLinea);
                }
            }
        }

    }

    /// <summary>
    /// Sends the script to each member the criterion selects and returns true if at least one of
    /// them accepted it. m_TMiembroGS_Iter is shared with FinalizarScript, so neither may call the
    /// other while iterating.
    /// </summary>
    private bool LanzarScriptSegunCriterio(uint nScript, TCriSelBi pCriterio, uint nLinea)
    {
        bool bRetorno = false;

        CLinkedListPtr<TMiembroGS> pMiembros = new CLinkedListPtr<TMiembroGS>();

        bool bCreadaListaTemporal = m_pListaMiembros.CrearListaMiembrosSegunCriSelBi(pCriterio, pMiembros, null);

        m_TMiembroGS_Iter.Set(pMiembros, true);
        while (!m_TMiembroGS_Iter.IsAtEnd)
        {
            TMiembroGS pMiembro = (TMiembroGS)m_TMiembroGS_Iter;

            bool bLoLanza = LanzarScriptAUnMiembro(nScript, pMiembro, nLinea);

            bRetorno |= bLoLanza;

            m_TMiembroGS_Iter++;
        }

        m_TMiembroGS_Iter.End();

        if (bCreadaListaTemporal)
        {
            pMiembros.Init();
        }

        return bRetorno;
    }

    /// <summary>
    /// The line number is passed as uIdLanzamiento; uint.MaxValue marks a deferred launch, which
    /// never forces execution. The result is the member's bLanzado reply, and pParametros is ended
    /// once the member has handled the message.
    /// </summary>
    private bool LanzarScriptAUnMiembro(uint nScript, TMiembroGS pMiembro, 
        uint nLinea, bool bConservarScriptActual = false, CDatoScript pParametros = null)
    {
        bool bLoHeLanzado = false;

        if (pMiembro != null && pMiembro.HayPunteroValido())
        {

            TMsgEjecutaScript pMensajeEjecutaScript = new TMsgEjecutaScript();

            pMensajeEjecutaScript.pScript = m_paScripts[nScript];
            pMensajeEjecutaScript.pGrupo = this;
            pMensajeEjecutaScript.uIdLanzamiento = nLinea;

            pMensajeEjecutaScript.bLanzado = false;
            pMensajeEjecutaScript.bConservarScriptActual = bConservarScriptActual;
            pMensajeEjecutaScript.pParametros = pParametros;

            if (nLinea != uint.MaxValue)
            {
                pMensajeEjecutaScript.bEjecutarScriptATodaCosta
                    = m_pScriptDeGrupo.Linea_GetEjecutarScriptATodaCosta(nLinea);
            }
            else
            {
                pMensajeEjecutaScript.bEjecutarScriptATodaCosta = false;
            }


            pMiembro.GetReceptorMensajes().RecibeMensaje((int)TMensaje.MSG_EJECUTA_SCRIPT, pMensajeEjecutaScript);
            bLoHeLanzado = pMensajeEjecutaScript.bLanzado;

            if (pParametros != null)
            {
                pParametros.End();
            }
            pParametros = null;
        }

        return bLoHeLanzado;
    }

    /// <summary>
    /// Tells every member the line's criterion selects to finish its script. The member list is
    /// then synced for each one, and members whose pointer is no longer valid are skipped.
    /// </summary>
    private void FinalizarScript(uint nLinea)
    {
        TCriSelBi pCriterioSS = m_pScriptDeGrupo.Linea_GetCriSelBi_FinalizarScript(nLinea);

        CLinkedListPtr<TMiembroGS> pMiembros = new CLinkedListPtr<TMiembroGS>();

        bool bCreadaListaTemporal = m_pListaMiembros.CrearListaMiembrosSegunCriSelBi(pCriterioSS, pMiembros, null);

        m_TMiembroGS_Iter.Set(pMiembros, true);
        while (!m_TMiembroGS_Iter.IsAtEnd)
        {
            TMiembroGS pMiembro = (TMiembroGS)m_TMiembroGS_Iter;

            if (pMiembro != null && pMiembro.HayPunteroValido())
            {
                pMiembro.GetReceptorMensajes().RecibeMensaje((int)TMensaje.MSG_FINALIZA_SCRIPT, null);

                m_pListaMiembros.SincronizarUltScriptFinalizado(pMiembro);
            }

            m_TMiembroGS_Iter++;
        }

        m_TMiembroGS_Iter.End();

        if (bCreadaListaTemporal)
        {
            pMiembros.Init();
        }
    }

    /// <summary>
    /// Each listed name is compared, ignoring case, with the names of predefined bits 0 to 11, and
    /// a match enables that bit in the mask. Any unknown name makes the result 1, but the remaining
    /// names are still processed.
    /// </summary>
    private int Init_FlagsPredefinidosEstadoPublico(CMsb pMsb)
    {
        int nRet = 0;

        if (pMsb != null && pMsb.GetNumIndexed() > 0)
        {
            for (int i = 0; i < pMsb.GetNumIndexed(); i++)
            {
                string sFlag = pMsb.GetByIndex(i).GetStr();
                bool Encuentro = false;
                for (uint j = 0; FlagPublicoGrupoScriptEsPredefinido(j) && !Encuentro; j++)
                {
                    uint nFlag = 1U << (int)j;
                    if (Base.EqualStringNoCase(sFlag, Scripts_IncludeInterno.GetLitFlagPredefEstadoPublicoGrupo(nFlag)))
                    {
                        Encuentro = true;
                        m_MascaraFlagsEstadoPublico.Set(nFlag);
                    }
                }
                if (!Encuentro)
                {
                    nRet = 1;
                }

            }
        }


        return nRet;
    }

    /// <summary>
    /// More names than GetMaxCantFlagsPublicosConfigurables allows resets the count to 0 and
    /// returns 1, so no names are stored.
    /// </summary>
    private int Init_FlagsConfigurablesEstadoPublico(CMsb _pMsb)
    {
        int Devolver = 0;
        CMsb pMsg = _pMsb.FindKey("FLAGS_CONFIGURABLES_EP");

        if (pMsg != null && pMsg.GetNumIndexed() > 0)
        {
            m_uCantFlagsConfigurados = (uint)pMsg.GetNumIndexed();
            m_papNombresFlagsConfigurados = new string[m_uCantFlagsConfigurados];

            if (m_uCantFlagsConfigurados > GetMaxCantFlagsPublicosConfigurables())
            {
                m_uCantFlagsConfigurados = 0;
                Devolver = 1;
            }
            
            for (uint i = 0; i < m_uCantFlagsConfigurados; i++)
            {
                string szFlag = pMsg.GetByIndex((int)i).GetStr();
                m_papNombresFlagsConfigurados[i] = szFlag;
            }
        }

        return Devolver;
    }

    /// <summary>
    /// Counts the shifts needed to empty FLEP_PRIM_CONFIGURADO: 0x1000 takes 13, so 32 - 13 = 19
    /// configurable flags fit in bits 12 to 30.
    /// </summary>
    private uint GetMaxCantFlagsPublicosConfigurables()
    {
        uint PRIM_FLAG = (uint)FlagsEstadoPublicos.FLEP_PRIM_CONFIGURADO;
        uint devolver = 0;
        for (; PRIM_FLAG != 0; PRIM_FLAG >>= 1)
        {
            devolver++;
        }
        return 32 - devolver;
    }

    /// <summary>
    /// Finds the first ON_GOTO or ON_GOSUB line whose label matches the current line's label,
    /// ignoring case. It then marks that line's pending OCP entry for deletion. The entry is
    /// removed without jumping on the next RunComprobacionListaOCP, and nothing happens if that
    /// line has no pending entry.
    /// </summary>
    private void EjecutaLineaEliminaOnGotoGosub(uint nLineaActual)
    {
        CScriptDeGrupo.TLineaEtiqueta pLinea = ((CScriptDeGrupo.TLineaEtiqueta)m_pScriptDeGrupo.GetLinea(nLineaActual));

        uint nLineaBuscada = 0;
        bool bEncontrado = false;
        for (uint i = 0; i < m_pScriptDeGrupo.GetCantLineas() && !bEncontrado; i++)
        {
            if (m_pScriptDeGrupo.GetLinea(i).Tipo == CScriptDeGrupo.TTipoLinea.TL_ON_GOTO ||
                m_pScriptDeGrupo.GetLinea(i).Tipo == CScriptDeGrupo.TTipoLinea.TL_ON_GOSUB)
            {
                if(Base.EqualStringNoCase(((CScriptDeGrupo.TLineaGoto)m_pScriptDeGrupo.GetLinea(i)).szEtiqueta, pLinea.szEtiqueta))
                {
                    bEncontrado = true;
                    nLineaBuscada = i;
                }
            }
        }

        if (bEncontrado)
        {
            bool bEncontradoBorrador = false;
            for (uint i = 0;  i < m_uCantOCP && !bEncontradoBorrador; i++)
            {
                if (m_aListaOCP[i].nLinea == nLineaBuscada)
                {
                    m_aListaOCP[i].bBorrarla = true;
                    bEncontradoBorrador = true;
                }
            }
        }
    }


    /// <summary>
    /// Bits below FLEP_PRIM_CONFIGURADO are predefined flags; configured flags start at that bit
    /// and go upward.
    /// </summary>
    public enum FlagsEstadoPublicos
    {
        FLEP_TODOS_MIEMBROS_MUERTOS = 0x1,
        FLEP_PRIM_CONFIGURADO = 0x1000
    }

    private const uint MAX_CANT_OCP = 10;

    /// <summary>
    /// Set once Init_Parcial_Segundo finishes, even when loading failed; End checks it before
    /// releasing anything.
    /// </summary>
    private bool m_bOk;
    private bool m_bHechoInitParcialPrimero;
    private bool m_bHechoPrimerRun;
    private bool m_bEsperando;
    private bool m_bScriptIsAtEnd;
    /// <summary>
    /// When set, Run stops executing the group script and LanzarScriptDiferido ignores new
    /// requests.
    /// </summary>
    private bool m_bErrorInit;
    private bool m_bLineaActualInterpretada;
    private bool m_bPostCarga;

    /// <summary>
    /// Index of the group-script line being executed; ON_GOTO/ON_GOSUB jumps and condition waits
    /// refer to it.
    /// </summary>
    private uint m_nLineaActual;
    private uint m_uCantScripts;
    /// <summary>
    /// Number of entries in m_aListaOCP in use; entries at or beyond it are spare.
    /// </summary>
    private uint m_uCantOCP;
    private uint m_uCantFlagsConfigurados;
    private uint m_nNumGrupo;

    /// <summary>
    /// Remaining Run calls of a timed wait.
    /// </summary>
    private int m_iTimer;
    /// <summary>
    /// Countdown used by ContadorParaMatar; reloaded from the group script when it reaches 0.
    /// </summary>
    private int m_iContadorDispMata;

    private TMotivoEspera m_MotivoEspera;

    private CListaMiembrosGrupoScript m_pListaMiembros;
    private CScriptDeGrupo m_pScriptDeGrupo;
    private CScript[] m_paScripts;
    private CGrupoScript m_pGrupoAsesinoDefecto;
    /// <summary>
    /// Condition polled while waiting with ME_CONDICION; it is taken from the current line, not
    /// owned by this group.
    /// </summary>
    private TCondicion m_pCondicionEspera;
    private string[] m_papNombresFlagsConfigurados;
    private CCjtoVarScript m_pCjtoVarScript;
    private string m_sNombre;

    /// <summary>
    /// Current public state bits that other code can test through CumplesFlagsEstadoPublico.
    /// </summary>
    private CFlags m_FlagsEstadoPublico = new CFlags();
    /// <summary>
    /// Predefined bits enabled by FLAGS_ESTADO_PUBLICO; ActualizarFlagsEstadoPublico only maintains
    /// bits present here.
    /// </summary>
    private CFlags m_MascaraFlagsEstadoPublico = new CFlags();

    /// <summary>
    /// One pending ON_GOTO or ON_GOSUB: the line that registered it, its condition and a mark
    /// asking for its removal.
    /// </summary>
    private class TOCP : ISavRWSerialise
    {
        public uint nLinea;
        public bool bBorrarla;
        public TCondicion pCondicion;

        public TOCP()
        {
            pCondicion = null;
            nLinea = uint.MaxValue;
            bBorrarla = false;
        }

        public int Serialise(ISavRW _pRW)
        {
            {
                nLinea = _pRW.savType(nLinea);
                bBorrarla = _pRW.savType(bBorrarla);
            }

            return 0;
        }
    };

    private enum TMotivoEspera : uint
    {
        ME_TIEMPO           = 0,
        ME_TIEMPO_INFINITO  = 1,
        ME_CONDICION        = 2,
        ME_NINGUNO          = uint.MaxValue 
    };

    /// <summary>
    /// Launch requests queued by LanzarScriptDiferido and sent at the start of the next Run.
    /// </summary>
    private CLinkedList<TDatosLanzaScript> m_lLanzaScriptDiferidos = new CLinkedList<TDatosLanzaScript>();

    /// <summary>
    /// Fixed pool of MAX_CANT_OCP entries, kept packed from index 0 by swap-removal.
    /// </summary>
    private TOCP[] m_aListaOCP = Arrays.NewArray<TOCP>(MAX_CANT_OCP);

    private static TCriSelBi CriSelBiPorDefecto = new TCriSelBi();

    /// <summary>
    /// Iterators are kept as fields and reused on each pass rather than created per call.
    /// </summary>
    private CLinkedListIterator<TDatosLanzaScript> m_TDatosLanzaScript_Iter = new CLinkedListIterator<TDatosLanzaScript>();
    private CLinkedListPtrIterator<TMiembroGS> m_TMiembroGS_Iter = new CLinkedListPtrIterator<TMiembroGS>();
}
