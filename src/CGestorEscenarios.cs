/*
 * Keeps a table of scenario descriptors and drives their graphics loading. Init fills the table in
 * two passes over the mission list and then the base list: names first, then loads. It also
 * registers each scenario's dynamic-load file with a loader and links additional scenarios. Each
 * frame, CalculaEscenariosPintablesEsteTick fills the table of scenarios being drawn, BeforeDraw
 * unloads idle graphics and loads drawn ones, and AfterDraw clears the per-tick drawn flags. A
 * list of creatures pins the graphics of the scenarios they, or their vehicle, occupy, using
 * per-scenario counts. Serialise saves this state and, on reading, rebuilds the loader
 * registrations, the scenario links and the wall data.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CGestorEscenarios : ISavRWSerialise
{
    /// <summary>
    /// Countdown value set by BorraVars; SetTicksParaDescargaEscenarios replaces it with the
    /// HIGHMEM value.
    /// </summary>
    private const int TICKS_PARA_DESCARGAR_DATOS_GRAFICOS_LOWMEM = 50;

    private const int TICKS_PARA_DESCARGAR_DATOS_GRAFICOS_HIGHMEM = 7500;

    /// <summary>
    /// Set to true only when Init succeeds or when a saved state is read back; End releases
    /// resources only when it is true.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Creatures whose scenario graphics stay loaded. Each entry records the scenario and the
    /// vehicle scenario it currently counts, or -1 for none. InsertaBichoEnListaFijaEsc keeps a
    /// creature from appearing twice.
    /// </summary>
    private CLinkedListPtr<TDatBichoFijaEsc> m_ListaBichosFijaEsc = new();
    /// <summary>
    /// The same iterator serves every walk over the list. Each walk calls Set and then End, so one
    /// walk must finish before another starts.
    /// </summary>
    private CLinkedListPtrIterator<TDatBichoFijaEsc> m_TDatBichoFijaEsc_Iter = new();

    /// <summary>
    /// The index is the scenario id: mission-list entries come first, then base-list entries.
    /// </summary>
    public CDescEscenario[] m_paTablaEMV;
    public int m_iNumEMVs;
    public CGestorCargaDin m_pGestorCarga;
    /// <summary>
    /// Filled each tick by the visor manager; only the first m_iCantEMVPintandose slots are
    /// current.
    /// </summary>
    public TInfoEMVPintandose[] m_papTablaEMVPintandose;
    public int m_iCantEMVPintandose;

    private bool m_bRefreshRenderCache;
    private string m_pszDirectorio;
    /// <summary>
    /// File name for each scenario, relative to m_pszDirectorio, or "" when the scenario has none;
    /// kept so a loaded save can register the files again.
    /// </summary>
    private string[] m_pszFilesY64;
    private int m_iLuzAmbiente;
    private int m_iTicksParaDescargaEscenarios;

    public CGestorEscenarios()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. For example, 3 mission entries and 2 base entries
    /// give a table of 5: slots 0..2 for missions and 3..4 for the base list.
    /// </summary>
    public int Init(CMsb pMsbListaEscenarios_Mis, CMsb pMsbListaEscenarios_Bas, string pszDirectorio,
        int iLuzAmbiente = 0, CMsb _pDatosEspeciales = null)
    {
        int iRes = 0;

        // Drop any previous state before rebuilding, so Init can be called again.
        End();
        BorraVars();

        int cantidad_escenarios = 0;
        Debug.Log("[GestorEscenarios] 1");
        SetTicksParaDescargaEscenarios();
        m_pszDirectorio = pszDirectorio;
        m_iLuzAmbiente = iLuzAmbiente;
        Init_CurvasColores();
        // When dynamic loading is off in the preferences, the all-in-memory loader is used instead
        // of the threaded one.
        InicializaGestorCargaDin(!Globals.g_pPreferencias.GetCargaDinamica());
        Debug.Log("[GestorEscenarios] 2");
        if (pMsbListaEscenarios_Mis != null)
            cantidad_escenarios += pMsbListaEscenarios_Mis.GetNumIndexed();
        Debug.Log("[GestorEscenarios] 3");
        if (pMsbListaEscenarios_Bas != null)
            cantidad_escenarios += pMsbListaEscenarios_Bas.GetNumIndexed();

        // Two empty or null lists leave nothing to load, so Init fails and LiberaVars runs.
        if (cantidad_escenarios == 0)
        {
            iRes = 1;
        }
        else
        {
            m_paTablaEMV = Arrays.NewArray<CDescEscenario>(cantidad_escenarios);
            m_papTablaEMVPintandose = Arrays.NewArray<TInfoEMVPintandose>(cantidad_escenarios);
            m_iNumEMVs = cantidad_escenarios;
            m_pszFilesY64 = new string[m_iNumEMVs];

            // Every descriptor gets its name before any load starts, because the special-data
            // match in Init_Load_Escenarios compares against those names.
            int i = 0;
            if (iRes == 0 && pMsbListaEscenarios_Mis != null)
                iRes = Init_Nombres_Escenarios(pMsbListaEscenarios_Mis, ref i, pszDirectorio);
            if (iRes == 0 && pMsbListaEscenarios_Bas != null)
                iRes = Init_Nombres_Escenarios(pMsbListaEscenarios_Bas, ref i, pszDirectorio);
            Debug.Log("[GestorEscenarios] 4");
            // Reset the index so the load pass visits the same slots in the same order as the name
            // pass.
            i = 0;
            if (iRes == 0 && pMsbListaEscenarios_Mis != null)
                iRes = Init_Load_Escenarios(pMsbListaEscenarios_Mis, ref i, pszDirectorio, _pDatosEspeciales);

            if (iRes == 0 && pMsbListaEscenarios_Bas != null)
                iRes = Init_Load_Escenarios(pMsbListaEscenarios_Bas, ref i, pszDirectorio, _pDatosEspeciales);
            Debug.Log("[GestorEscenarios] 5");
            // Links are made only after every scenario has loaded, since an additional scenario
            // may sit later in the table. id_esc_adicional indexes this same table.
            if (m_paTablaEMV != null)
            {
                for (int iEscenario = 0; iEscenario < m_iNumEMVs; ++iEscenario)
                {
                    for (uint iEsc = 0; iEsc < m_paTablaEMV[iEscenario].GetCantEscenariosAdicionales(); ++iEsc)
                    {
                        int id_esc_adicional = m_paTablaEMV[iEscenario].GetIndEscenarioAdicional(iEsc);
                        if (m_paTablaEMV[iEscenario].GetEmv() != null)
                        {
                            m_paTablaEMV[iEscenario].GetEmv().InsertaEscenarioAdicional(
                                m_paTablaEMV[id_esc_adicional].GetEmv(),
                                m_paTablaEMV[iEscenario].GetInfoEscenarioAdicional(iEsc));
                        }
                    }
                }
            }
            Debug.Log("[GestorEscenarios] 6");
        }

        if (iRes == 0)
            m_bOk = true;
        else
            LiberaVars();

        return IsOk() ? 0 : 1;
    }

    /// <summary>
    /// Returns "" for an index outside the table.
    /// </summary>
    public string GetY64Filename(int aScenario)
    {
        if (aScenario < 0 || aScenario >= m_pszFilesY64.Length)
            return "";
        return m_pszFilesY64[aScenario];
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
    /// Runs every scenario's visual world once per tick.
    /// </summary>
    public void Run()
    {
        SetTicksParaDescargaEscenarios();
        if (m_paTablaEMV != null)
        {
            for (int i = 0; i < m_iNumEMVs; ++i)
                m_paTablaEMV[i].GetEmv().Run();
        }
    }

    /// <summary>
    /// Loading and unloading run before the loader's visor step, so it sees this tick's requests.
    /// </summary>
    public void BeforeDraw()
    {
        if (m_paTablaEMV != null)
        {
            GestionCargaDinamicaEscenarios3D();
            if (m_pGestorCarga != null)
                m_pGestorCarga.EjecutaCargaVisores(0u);
        }
    }

    /// <summary>
    /// Clearing the drawn flags lets the next BeforeDraw count down the scenarios that were not
    /// drawn.
    /// </summary>
    public void AfterDraw()
    {
        if (m_paTablaEMV != null)
        {
            for (int i = 0; i < m_iCantEMVPintandose; ++i)
                m_papTablaEMVPintandose[i].pDescEsc.ClearPintadoDuranteEsteTick();
        }
    }

    /// <summary>
    /// Resets every scenario's drawn flag first, so only scenarios the visor manager lists count as
    /// being drawn. Camera counts are reset only when either volume preference is on.
    /// </summary>
    public void CalculaEscenariosPintablesEsteTick()
    {
        bool bMasksVolInDynAllInMemory = Globals.g_pPreferencias.GetCargaDinamicaMasksVol();
        bool bDynLoadComplet = Globals.g_pPreferencias.GetGestionDinamicaVolsComp();
        for (int i = 0; i < m_iNumEMVs; ++i)
            m_paTablaEMV[i].SetPintandoseActualmente(false);
        if (bMasksVolInDynAllInMemory | bDynLoadComplet)
        {
            for (int i = 0; i < m_iNumEMVs; ++i)
                m_paTablaEMV[i].SetCamarasPintandose(0);
        }
        m_iCantEMVPintandose = Globals.g_pJuego.GetGestorVentanasVisor()
            .RellenaTablaEscenariosPintandose(m_papTablaEMVPintandose);
    }

    /// <summary>
    /// Returns null for a negative index; a non-negative index must be below GetCantEscenarios.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public CDescEscenario GetDescEscenario(int iEscenario)
    {
        CDescEscenario pDE = null;
        if (iEscenario >= 0)
            pDE = m_paTablaEMV[iEscenario];
        return pDE;
    }

    public CDescEscenario GetDescEscenarioByName(string pszName)
    {
        CDescEscenario pDE = null;
        int iEscenario = GetIdEscenarioMundoVisualByName(pszName);
        if (iEscenario != -1)
            pDE = GetDescEscenario(iEscenario);
        return pDE;
    }

    public int GetIdEscenarioMundoVisualByName(string aName)
    {
        return GetEscenario(aName);
    }

    /// <summary>
    /// Linear, case-insensitive search; returns the first matching index, or -1 when no name
    /// matches.
    /// </summary>
    public int GetEscenario(string pszName)
    {
        for (int i = 0; i < m_iNumEMVs; ++i)
        {
            if (Base.stricmp(m_paTablaEMV[i].GetNombre(), pszName) == 0)
                return i;
        }

        return -1;
    }

    public int GetNumEscenariosMundoVisual()
    {
        return GetCantEscenarios();
    }

    public int GetCantEscenarios()
    {
        return m_iNumEMVs;
    }

    public int GetLuzAmbienteSoportada()
    {
        return m_iLuzAmbiente;
    }

    /// <summary>
    /// Returns -1 when the table is missing or the index is out of range.
    /// </summary>
    public int GetDestinoBuceo(int iEscenarioActual)
    {
        int id_dest = -1;
        if (m_paTablaEMV != null && iEscenarioActual >= 0 && iEscenarioActual < m_iNumEMVs)
            id_dest = m_paTablaEMV[iEscenarioActual].GetDestinoBuceo();
        return id_dest;
    }

    public int GetDestinoSalidaBuceo(int iEscenarioActual)
    {
        int id_dest = -1;
        if (m_paTablaEMV != null && iEscenarioActual >= 0 && iEscenarioActual < m_iNumEMVs)
            id_dest = m_paTablaEMV[iEscenarioActual].GetDestinoSalidaBuceo();
        return id_dest;
    }

    public CGestorCargaDin GetGestoCargaDin()
    {
        return m_pGestorCarga;
    }

    /// <summary>
    /// Out-of-range queries return 0 for counts and scenario numbers, and -1 for origin zones.
    /// </summary>
    public int ZB_GetNum(int iEscenarioActual)
    {
        int result = 0;
        if (m_paTablaEMV != null && iEscenarioActual >= 0 && iEscenarioActual < m_iNumEMVs)
            result = m_paTablaEMV[iEscenarioActual].ZB_GetNum();
        return result;
    }

    public int ZB_GetZonaOrigen(int iEscenarioActual, int i)
    {
        int o = -1;
        if (m_paTablaEMV != null && iEscenarioActual >= 0 && iEscenarioActual < m_iNumEMVs)
            o = m_paTablaEMV[iEscenarioActual].ZB_GetZonaOrigen(i);
        return o;
    }

    public int ZB_GetEscenarioDestino(int iEscenarioActual, int i)
    {
        int n = 0;
        if (m_paTablaEMV != null && iEscenarioActual >= 0 && iEscenarioActual < m_iNumEMVs)
            n = m_paTablaEMV[iEscenarioActual].ZB_GetEscenarioDestino(i);
        return n;
    }

    /// <summary>
    /// Replaces the current loader. The memory variant needs no argument; the threaded one is given
    /// 300u. If Init fails, the loader is ended but stays assigned, and the return value reports
    /// its IsOk.
    /// </summary>
    public bool InicializaGestorCargaDin(bool bTodoEnMemoria)
    {
        DestruyeGestorCargaDin();
        bool a = false;
        if (bTodoEnMemoria)
        {
            m_pGestorCarga = new CGestorCargaDin_Fichero_Memoria();
            if (m_pGestorCarga != null)
                a = ((CGestorCargaDin_Fichero_Memoria)m_pGestorCarga).Init();
        }
        else
        {
            m_pGestorCarga = new CGestorCargaDin_Fichero_Thread();
            if (m_pGestorCarga != null)
                a = ((CGestorCargaDin_Fichero_Thread)m_pGestorCarga).Init(300u);
        }

        if (!a && m_pGestorCarga != null)
            m_pGestorCarga.End();

        return m_pGestorCarga != null && m_pGestorCarga.IsOk();
    }

    /// <summary>
    /// Ends the loader only while the manager is OK.
    /// </summary>
    public void DestruyeGestorCargaDin()
    {
        if (IsOk() && m_pGestorCarga != null)
        {
            m_pGestorCarga.End();
            m_pGestorCarga = null;
        }
    }

    /// <summary>
    /// Scans the whole list for the creature. A new entry starts with -1 scenarios and pins nothing
    /// yet; the next GestionCargaDinamicaEscenarios3D pass counts it, if that preference is on.
    /// </summary>
    public void InsertaBichoEnListaFijaEsc(CBicho pBicho)
    {
        bool bExiste = false;
        m_TDatBichoFijaEsc_Iter.Set(m_ListaBichosFijaEsc, true);
        while (!m_TDatBichoFijaEsc_Iter.IsAtEnd)
        {
            if (((TDatBichoFijaEsc)m_TDatBichoFijaEsc_Iter).pBicho == pBicho)
                bExiste = true;
            m_TDatBichoFijaEsc_Iter++;
        }

        m_TDatBichoFijaEsc_Iter.End();

        if (!bExiste)
        {
            TDatBichoFijaEsc pDat = new();
            pDat.pBicho = pBicho;
            m_ListaBichosFijaEsc.Inserta(pDat);
        }
    }

    /// <summary>
    /// Finds the creature's entry, releases both scenarios it counted (-1 is ignored), and removes
    /// the entry. A creature not in the list changes nothing.
    /// </summary>
    public void SacaBichoDeListaFijaEsc(CBicho pBicho)
    {
        TDatBichoFijaEsc pDat = null;
        bool bPorAqui = false;
        m_TDatBichoFijaEsc_Iter.Set(m_ListaBichosFijaEsc, true);
        while (!m_TDatBichoFijaEsc_Iter.IsAtEnd)
        {
            TDatBichoFijaEsc pLoop = (TDatBichoFijaEsc)m_TDatBichoFijaEsc_Iter;
            if (pLoop.pBicho == pBicho)
            {
                pDat = pLoop;
                bPorAqui = true;
            }
            m_TDatBichoFijaEsc_Iter++;
        }

        m_TDatBichoFijaEsc_Iter.End();

        if (bPorAqui)
        {
            DecBichosFijaEscEnEscenario(pDat.iEsc);
            DecBichosFijaEscEnEscenario(pDat.iEscVehiculo);

            m_ListaBichosFijaEsc.Saca(pDat);
            pDat = null;
        }
    }

    /// <summary>
    /// Applies a YUV block change for one scenario. It passes the change to the loader, updates
    /// water substitution and speeds, and notifies the descriptor. Then every visor window 0..5
    /// that shows this scenario is told to wait for its background.
    /// </summary>
    public void RealizaCambiosBloquesYUV(int iEscenario, uint idCambio)
    {
        m_pGestorCarga.RealizaCambiosBloquesYUV(iEscenario, idCambio);
        CDescEscenario pDesEsc = GetDescEscenario(iEscenario);
        if (pDesEsc != null)
        {
            CEscenarioMundoVisual pEmv = pDesEsc.GetEmv();
            if (pEmv != null)
                pEmv.SetEjecutaSustitucion(pDesEsc.IdCambioYUVAfectaMascaraAgua(idCambio));
            for (int ss = 0; ss < pDesEsc.GetNumSpeed(); ++ss)
            {
                CDescEscenario.TSpeedAgua speedAgua = pDesEsc.GetSpeedAgua(ss);
                pEmv.SetSpeedAgua(speedAgua.uiVista, speedAgua.sMalla, speedAgua.vSpeed);
            }

            pDesEsc.NotificaSustitucionYUV(idCambio);
        }

        if (Globals.g_pJuego != null)
        {
            CGestorVentanasVisor pGV = Globals.g_pJuego.GetGestorVentanasVisor();
            if (pGV != null)
            {
                for (int i = 0; i < 6; i++)
                {
                    CVentanaVisorMundo pVV = pGV.GetVentanaVisorMundo(i);
                    if (pVV.GetEscenario() == iEscenario)
                        pVV.SetEsperarFondoDisponible(true);
                }
            }
        }
    }

    /// <summary>
    /// Reading clears the fields first. Fields are read in the same order they are written, so any
    /// change here must keep writer and reader in step. A saved false m_bOk stores nothing more.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            MiSavAntesDeTodo(_pRW);
            m_iNumEMVs = _pRW.savType(m_iNumEMVs);
            m_pszDirectorio = _pRW.savStandardSerialise(m_pszDirectorio);
            _pRW.SavSerialiseList(m_ListaBichosFijaEsc);
            m_iLuzAmbiente = _pRW.savType(m_iLuzAmbiente);
            MiSav(_pRW);
            m_paTablaEMV = _pRW.savSerialiseArray(m_paTablaEMV);
            MiSavDepuesDeCargar(_pRW);
        }

        return 0;
    }

    /// <summary>
    /// Assigns names in order, advancing piIndice once per non-null entry; Init_Load_Escenarios
    /// skips the same null entries, so both passes land on the same slots. A missing NOMBRE key
    /// gives "Desconocido". r stays 0, so this always returns 0.
    /// </summary>
    private int Init_Nombres_Escenarios(CMsb pMsb, ref int piIndice, string pszDirectorio)
    {
        int r = 0;
        for (int iLoop = pMsb.GetNumIndexed(), i = 0; i < iLoop && r == 0; ++i)
        {
            CMsb pMsbEsc = pMsb.GetByIndex(i);
            if (pMsbEsc != null)
            {
                string pszNombreEscenario = "";
                if (r == 0)
                {
                    CMsb pMsbEscClave = pMsbEsc.FindKey("NOMBRE");
                    pszNombreEscenario = pMsbEscClave != null ? pMsbEscClave.GetStr() : "Desconocido";
                }

                m_paTablaEMV[piIndice].Init(pszNombreEscenario);
                piIndice++;
            }
        }

        return r;
    }

    /// <summary>
    /// Loads each entry into the slot named by piIndice. A non-zero Load result stops the loop and
    /// becomes the return value.
    /// </summary>
    private int Init_Load_Escenarios(CMsb pMsb, ref int piIndice, string pszDirectorio, CMsb _pDatosEspeciales)
    {
        int r = 0;
        int iLoop = pMsb.GetNumIndexed();
        OriginalGame.Load_Num = iLoop;
        for (int i = 0; i < iLoop && r == 0; ++i)
        {
            CMsb pMsbEsc = pMsb.GetByIndex(i);
            if (pMsbEsc != null)
            {
                CMsb _pDatosEspecialesThis = null;
                // Looks for special data whose NOMBRE matches this scenario's name exactly, case
                // included; the first match is used.
                if (_pDatosEspeciales != null)
                {
                    uint cEscenariosConDatosEspeciales = (uint)_pDatosEspeciales.GetNumIndexed();
                    for (uint iEscenarioConDatosEspeciales = 0; _pDatosEspecialesThis == null
                                                                && iEscenarioConDatosEspeciales <
                                                                cEscenariosConDatosEspeciales;
                                                                ++iEscenarioConDatosEspeciales)
                    {
                        CMsb pMsbEscenarioConDatosEspeciales =
                            _pDatosEspeciales.GetByIndex((int)iEscenarioConDatosEspeciales);
                        if (Base.strcmp(m_paTablaEMV[piIndice].GetNombre(),
                                pMsbEscenarioConDatosEspeciales.FindKey("NOMBRE").GetStr()) == 0)
                        {
                            _pDatosEspecialesThis = pMsbEscenarioConDatosEspeciales;
                        }
                    }
                }

                // The mask index is reset before each scenario's load.
                CMascaraGrafica.ResetIndex();
                r = m_paTablaEMV[piIndice].Load(this, pMsbEsc, pszDirectorio, piIndice, _pDatosEspecialesThis);
                string pszCargaDin = "";
                // A night scenario prefers CARGADINAMICA_NOCHE and falls back to CARGADINAMICA
                // when that key is missing or empty.
                if (m_paTablaEMV[piIndice].EsNocturno() && r == 0)
                {
                    CMsb pClave = pMsbEsc.FindKey("CARGADINAMICA_NOCHE");
                    pszCargaDin = pClave != null ? pClave.GetStr() : "";
                }

                if (pszCargaDin.Length == 0 && r == 0)
                {
                    CMsb pClave = pMsbEsc.FindKey("CARGADINAMICA");
                    pszCargaDin = pClave != null ? pClave.GetStr() : "";
                }

                // The relative name is stored for saving, and the full path is registered. For
                // example, directory "data/" and file "a.y64" register "data/a.y64" under this
                // slot's index.
                if (pszCargaDin.Length > 0)
                {
                    m_pszFilesY64[piIndice] = pszCargaDin;
                    string pszCompleto =
                        string.Format(CultureInfo.InvariantCulture, "{0}{1}", m_pszDirectorio, pszCargaDin);
                    bool reg = m_pGestorCarga.RegistraEscenario((uint)piIndice, pszCompleto);
                }
                else
                {
                    m_pszFilesY64[piIndice] = "";
                }

                piIndice++;
            }
        }

        return r;
    }

    private void Init_CurvasColores()
    {
    }

    /// <summary>
    /// Sets the HIGHMEM countdown in every case.
    /// </summary>
    private void SetTicksParaDescargaEscenarios()
    {
        m_iTicksParaDescargaEscenarios = TICKS_PARA_DESCARGAR_DATOS_GRAFICOS_HIGHMEM;
    }

    /// <summary>
    /// Resets fields without ending the loader or the creature list; LiberaVars does the releasing.
    /// </summary>
    private void BorraVars()
    {
        m_pGestorCarga = null;
        m_paTablaEMV = null;
        m_papTablaEMVPintandose = null;
        m_iNumEMVs = 0;
        m_iCantEMVPintandose = 0;
        m_bRefreshRenderCache = true;
        m_pszDirectorio = "";
        m_pszFilesY64 = null;
        m_iTicksParaDescargaEscenarios = TICKS_PARA_DESCARGAR_DATOS_GRAFICOS_LOWMEM;
    }

    private void LiberaVars()
    {
        DestruyeGestorCargaDin();
        m_paTablaEMV = null;
        m_pszDirectorio = "";
        m_pszFilesY64 = null;
        m_papTablaEMVPintandose = null;

        m_ListaBichosFijaEsc.End();
    }

    /// <summary>
    /// Three stages run each tick. Loaded, unloadable scenarios not drawn this tick advance their
    /// unload time and are unloaded when their tick count reaches 0. Pinned creatures then update
    /// their counts. Finally, every drawn non-additional scenario is loaded if needed and its
    /// countdown is restored.
    /// </summary>
    private void GestionCargaDinamicaEscenarios3D()
    {
        for (int i = 0; i < m_iNumEMVs; ++i)
        {
            if (m_paTablaEMV[i].EsDescargable() && m_paTablaEMV[i].EstanDatosGraficosEnMemoria() &&
                !m_paTablaEMV[i].IsPintadoDuranteEsteTick())
            {
                m_paTablaEMV[i].AvanzaTiempoParaDescarga();
                if (m_paTablaEMV[i].GetTicksParaDescarga() == 0)
                    m_paTablaEMV[i].DescargaDatosGraficos();
            }
        }

        if (Globals.g_pPreferencias.GetBichosFijaEscenarios3DEnMem())
        {
            m_TDatBichoFijaEsc_Iter.Set(m_ListaBichosFijaEsc, true);
            while (!m_TDatBichoFijaEsc_Iter.IsAtEnd)
            {
                TDatBichoFijaEsc pDatLoop = (TDatBichoFijaEsc)m_TDatBichoFijaEsc_Iter;
                // A creature that changed scenario pins the new one (marks it not unloadable,
                // loads it and counts it) before releasing the old one, then records the new
                // index.
                int iEscTemp = pDatLoop.pBicho.m_nEscenario;
                if (iEscTemp != pDatLoop.iEsc)
                {
                    m_paTablaEMV[iEscTemp].SetDescargable(false);
                    m_paTablaEMV[iEscTemp].CargaDatosGraficosSiNoEstan();
                    m_paTablaEMV[iEscTemp].IncBichosFijaEsc();
                    DecBichosFijaEscEnEscenario(pDatLoop.iEsc);
                    pDatLoop.iEsc = iEscTemp;
                }

                // The same steps apply to the scenario of the vehicle the creature is in; -1 means
                // no vehicle, so nothing is pinned for it.
                CBicho pVehiculo = pDatLoop.pBicho.GetBichoHabitaculoEnElQueEsta();
                if (pVehiculo != null)
                    iEscTemp = pVehiculo.m_nEscenario;
                else
                    iEscTemp = -1;
                if (iEscTemp != pDatLoop.iEscVehiculo)
                {
                    if (iEscTemp != -1)
                    {
                        m_paTablaEMV[iEscTemp].SetDescargable(false);
                        m_paTablaEMV[iEscTemp].CargaDatosGraficosSiNoEstan();
                        m_paTablaEMV[iEscTemp].IncBichosFijaEsc();
                    }

                    DecBichosFijaEscEnEscenario(pDatLoop.iEscVehiculo);
                    pDatLoop.iEscVehiculo = iEscTemp;
                }

                m_TDatBichoFijaEsc_Iter++;
            }

            m_TDatBichoFijaEsc_Iter.End();
        }

        for (int i = 0; i < m_iCantEMVPintandose; ++i)
        {
            if (!m_papTablaEMVPintandose[i].bEsAdicional)
            {
                m_papTablaEMVPintandose[i].pDescEsc.CargaDatosGraficosSiNoEstan();
                // Drawing restarts the countdown, so a scenario stays loaded while it keeps being
                // drawn.
                m_papTablaEMVPintandose[i].pDescEsc.ResetTicksParaDescarga(m_iTicksParaDescargaEscenarios);
            }
        }
    }

    /// <summary>
    /// Ignores -1. When the last pin on a 3D scenario is released, it becomes unloadable again with
    /// a fresh countdown.
    /// </summary>
    private void DecBichosFijaEscEnEscenario(int iEsc)
    {
        if (iEsc != -1)
        {
            m_paTablaEMV[iEsc].DecBichosFijaEsc();
            if (m_paTablaEMV[iEsc].GetCantBichosFijaEsc() == 0 &&
                m_paTablaEMV[iEsc].GetTipo() == CDescEscenario.TTipo.TIPO3D)
            {
                m_paTablaEMV[iEsc].SetDescargable(true);
                m_paTablaEMV[iEsc].ResetTicksParaDescarga(m_iTicksParaDescargaEscenarios);
            }
        }
    }

    /// <summary>
    /// On reading, builds a new loader and registers every scenario that has a non-empty file,
    /// using the same directory-plus-name path as Init.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        m_pszFilesY64 = _pRW.savStandardSerialise(m_pszFilesY64);
        if (_pRW.IsReading())
        {
            InicializaGestorCargaDin(!Globals.g_pPreferencias.GetCargaDinamica());
            if (_pRW.IsReading())
                Init_CurvasColores();
            for (int i = 0; i < m_iNumEMVs; ++i)
            {
                string psz = m_pszFilesY64[i];
                if (!string.IsNullOrEmpty(psz))
                {
                    string pszCompleto =
                        string.Format(CultureInfo.InvariantCulture, "{0}{1}", m_pszDirectorio, psz);
                    bool res = m_pGestorCarga.RegistraEscenario((uint)i, pszCompleto);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Restores the countdown value before the other fields are read.
    /// </summary>
    private int MiSavAntesDeTodo(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            SetTicksParaDescargaEscenarios();
        return 0;
    }

    /// <summary>
    /// On reading, redoes the steps Init performs after loading. It relinks additional scenarios
    /// and recomputes solid and hittable walls for each scenario's map, skipping maps that are
    /// null. It also allocates an empty drawn table sized to the scenario count.
    /// </summary>
    private int MiSavDepuesDeCargar(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            if (m_paTablaEMV != null)
            {
                for (int iEscenario = 0; iEscenario < m_iNumEMVs; ++iEscenario)
                {
                    for (uint iEsc = 0; iEsc < m_paTablaEMV[iEscenario].GetCantEscenariosAdicionales(); ++iEsc)
                    {
                        int id_esc_adicional = m_paTablaEMV[iEscenario].GetIndEscenarioAdicional(iEsc);
                        if (m_paTablaEMV[iEscenario].GetEmv() != null)
                        {
                            m_paTablaEMV[iEscenario].GetEmv().InsertaEscenarioAdicional(
                                m_paTablaEMV[id_esc_adicional].GetEmv(),
                                m_paTablaEMV[iEscenario].GetInfoEscenarioAdicional(iEsc));
                        }
                    }
                }
            }

            for (int iEscenario = 0; iEscenario < GetNumEscenariosMundoVisual(); ++iEscenario)
            {
                CDescEscenario pD = GetDescEscenario(iEscenario);
                bool bParedSolidaFinEscenario = pD.ParedesSolidasFinMundo();
                bool bParedSolidasGolpeables = pD.ParedesSolidasGolpeables();
                CMapa pM = Globals.g_pMundo.GetMundoSectores().GetMapa(iEscenario);
                if (pM != null)
                {
                    pM.RecalculaParedesSolidasYGolpeablesSectores(bParedSolidaFinEscenario,
                        bParedSolidasGolpeables);
                    pM.CalculaGruposParedesSolidas();
                }
            }

            m_papTablaEMVPintandose = Arrays.NewArray<TInfoEMVPintandose>(m_iNumEMVs);
        }

        return 0;
    }

    /// <summary>
    /// One row of the drawn-scenario table; additional scenarios are listed but are not loaded by
    /// GestionCargaDinamicaEscenarios3D.
    /// </summary>
    public class TInfoEMVPintandose
    {
        public CDescEscenario pDescEsc;
        public bool bEsAdicional;
    }

    /// <summary>
    /// One pinned creature, with the scenario indices it currently counts; -1 means none. Serialise
    /// keeps the order creature, scenario, vehicle scenario.
    /// </summary>
    private class TDatBichoFijaEsc : ISavRWSerialise
    {
        public CBicho pBicho;
        public int iEsc;
        public int iEscVehiculo;

        public int Serialise(ISavRW _pRW)
        {
            pBicho = _pRW.savPtr(pBicho);
            iEsc = _pRW.savType(iEsc);
            iEscVehiculo = _pRW.savType(iEscVehiculo);
            return 0;
        }

        public TDatBichoFijaEsc()
        {
            pBicho = null;
            iEsc = -1;
            iEscVehiculo = -1;
        }
    }
}
