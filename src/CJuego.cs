/*
 * Runs one mission of the game: CJuego builds the mission's subsystems, advances them each game
 * step, routes input to them, and saves or restores them. Starting a mission takes three calls in
 * order. ArrancarMisionPreLoad reads the .MIS file, creates the managers and the world, and starts
 * the world's staged init. ArrancarMisionUpdate is polled until that init ends, and
 * ArrancarMisionPostLoad finishes viewers, interface, music and path finders, then sets m_bOk.
 * CargarPartida rebuilds the same objects from a stream that GrabarPartida writes in a fixed
 * order, and Serialise covers this class's own fields. Static key tables map keyboard and logical
 * keys to static handlers that act on Globals.g_pJuego.
 */
using System;
using UnityEngine;
using System.Globalization;



public class CJuego
{
    /// <summary>
    /// Holds the world's staged-init result as ArrancarMisionPostLoad sees it. It starts at 1 and
    /// PreLoad sets it to 1 again; only ArrancarMisionUpdate copies the world's real result into
    /// it. So if the update phase is skipped, PostLoad fails whenever the mission has a MUNDO
    /// section.
    /// </summary>
    private int m_RetInterno = 1;
    /// <summary>
    /// True while a game controller is the active input, as reported by InputManager.
    /// </summary>
    public bool UseSmoothScroll() { return InputManager.ControllerInUse; }

    /// <summary>
    /// The loaded mission (.MIS) file. It is set in PreLoad and handed back to the CMsb manager at
    /// the end of PostLoad, so read it only between those two calls.
    /// </summary>
    CInfoCMsb m_pInfoMsb;

    /// <summary>
    /// Root section of the mission file. Both load phases query it by key: BAS, BRIEFING, FICHEROS,
    /// LIBRETA, MUNDO, VISORES, MUSICA, INTERFAZ and others.
    /// </summary>
    CMsb m_pmsbMision;
    /// <summary>
    /// Optional basic mission file named by the mission's BAS key. It is null when that key is
    /// empty or the file does not load.
    /// </summary>
    CInfoCMsb m_pInfoMsbBasica;

    /// <summary>
    /// Reusable iterator for MultiAsesinaTodos. It is kept as a member and closed with End after
    /// each walk.
    /// </summary>
    CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    /// <summary>
    /// Writable iterator that empties the temporary list built in MultiAsesinaTodos.
    /// </summary>
    CLinkedListPtrIterator<CBicho> m_CBicho_IterSel = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// GRL library factory. It is initialised in PreLoad, serialised with this object and ended in
    /// LiberaVars.
    /// </summary>
    CGRLFactory m_GestorLibreriasGrl = new CGRLFactory();

    /// <summary>
    /// AN2 manager. It is initialised in PreLoad and CargarPartida and ended in LiberaVars.
    /// </summary>
    CAN2Manager m_GestorAN2 = new CAN2Manager();

    /// <summary>
    /// Outer and inner iterators for CompruebaBichosRepetidos. Two are needed because the nested
    /// walk over the same list must not move the outer position.
    /// </summary>
    CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Itter1 = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Itter2 = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    /// <summary>
    /// External file names read from the FICHEROS section; only the mission string file name is
    /// held. It is saved with the game, so CargarPartida can reopen that file without reading
    /// FICHEROS again.
    /// </summary>
    CJuego.TLoadedFiles m_FicherosCargados = new CJuego.TLoadedFiles();

    /// <summary>
    /// Notebook settings filled by Init_InfoLibreta: the bitmap library name, the map offsets and
    /// two reference points.
    /// </summary>
    TInfoLibreta m_InfoLibreta = new TInfoLibreta();

    /// <summary>
    /// Viewer start position from the VISORES section. It is passed to the viewer manager's Init in
    /// PostLoad and applied again by PrimerRunDespuesDelBriefing.
    /// </summary>
    TPosicionInicialVisores m_PosicionInicialVisores = new TPosicionInicialVisores();

    /// <summary>
    /// Viewer position from the VISOR_POR_DEFECTO section, returned by GetPosPorDefectoVisores.
    /// </summary>
    TPosicionInicialVisores m_PosicionPorDefectoVisores = new TPosicionInicialVisores();

    bool m_bPlayBriefing;

    /// <summary>
    /// Set when PreLoad started the world's staged init; ArrancarMisionUpdate keeps stepping the
    /// world while it is true.
    /// </summary>
    bool m_waitingForMundoInit;
    /// <summary>
    /// The mission's MUNDO section. PostLoad fails when it is null.
    /// </summary>
    private CMsb m_pMsbInterno;
    /// <summary>
    /// Carries the world's init result between InitPreLoad and each InitUpdate call; every call
    /// receives the value the previous one returned.
    /// </summary>
    private int m_RetValMundoInitUpdate;

    /// <summary>
    /// True only after a complete successful load. End releases subsystems only when it is set.
    /// Serialise stores it first, so a save taken while no mission runs holds nothing more of this
    /// object.
    /// </summary>
    bool m_bOk;

    /// <summary>
    /// Number of game steps played in this game. Run or Run_Update2 increment it once per step, and
    /// it is saved with the game.
    /// </summary>
    int m_iVueltaPartida;
    /// <summary>
    /// Passes left during which a single click on that button is swallowed after a double click;
    /// see NotificaEventoInputCrudo. Run or Run_Update1 count them down.
    /// </summary>
    int m_iVueltasAEsperarPorEfectoDoubleClickLeft;
    int m_iVueltasAEsperarPorEfectoDoubleClickRight;
    /// <summary>
    /// Frame-rate cap exposed through GetMaxFps and SetMaxFps. BorraVars resets it to 25 and it is
    /// saved with the game.
    /// </summary>
    int m_iMaxFps;
    bool m_bIsActivaTrazaMedidorTiempos;

    /// <summary>
    /// Relative mouse mode state: the last deltas, a flag for simulating a normal pointer with its
    /// bounding rect, and a click position used when not simulating. This class only stores these;
    /// other code reads and writes them through the accessors below.
    /// </summary>
    bool m_bRatonEnModoRelativo;
    bool m_bSimularRatonNormalConRelativo;
    TRect m_RectLimitesSimularRatonNormalConRelativo;
    int m_iIncXRatonRelativo;
    int m_iIncYRatonRelativo;
    int m_iXClickCuandoNoSimulaRatonNormalConRelativo;
    int m_iYClickCuandoNoSimulaRatonNormalConRelativo;

    CGestorOrdenesUsuario m_pGestorOrdenesUsuario;

    CGestorMusicaJuego m_pGestorMusicaJuego;


    CBitmap m_pBitmapContornoLupa;
    CBitmap m_pBitmapParapeto;

    bool m_bHayPunteroRatonLogicamente;

    /// <summary>
    /// Frames drawn since the last reset. Each Draw call increments it while drawing is enabled;
    /// BorraVars and loading a save set it to zero.
    /// </summary>
    uint m_uLastDrawTick;
    bool m_bDrawActivado;

    /// <summary>
    /// Bit flags read and changed through FlagsFlash_IsSet, FlagsFlash_Set and FlagsFlash_Clear;
    /// BorraVars clears them all.
    /// </summary>
    CFlags m_FlagsFlash = new CFlags();

    int m_iEscenarioFlasheoEnemigos;


    CGestorMacrosMsb m_pGestorMacrosCargaMission;

    CColeccionario m_pColeccionario;

    /// <summary>
    /// Countdown timer state: minutes, seconds, tenths, a tick divider and the event id launched at
    /// zero. RunContadorSupra drives it and Serialise saves all of it.
    /// </summary>
    bool m_bContadorSupraActivo;
    int m_iContador_Mins;
    int m_iContador_Segs;
    int m_iContador_Decs;
    int m_iContadorTicksSupra;
    uint m_uContador_EventoQueLanza;

    /// <summary>
    /// Request windows currently inserted under the root window, or null. The Inicia... methods
    /// create them and the Finaliza... methods remove them.
    /// </summary>
    V_CVentanaEsperaRespuestaPeticion m_pVentanaEsperaRespuestaPeticion;
    V_CVentanaPeticionIntercambio m_pVentanaPeticionIntercambio;

    bool m_bPrimerRun;
    bool m_bSegundoRun;

    string m_szManualLibreta;
    string m_sNombreMision;
    string m_sNombreDirectorio;
    bool m_bScrollPorTeclas;


    /// <summary>
    /// 3D face sequence manager. PostLoad or CargarPartida creates it, and it is the last block of
    /// the save stream.
    /// </summary>
    public CGestorGeneralSecuencias3D m_pGestorGeneralSecuencias3DCaras;

    /// <summary>
    /// Last mirror setting passed to SetInterfazXFlip.
    /// </summary>
    bool m_bInterfazXFlip;

    CGestorBriefings m_pGestorBriefings;
    string m_sTutorial;

    /// <summary>
    /// Per-mission managers. PreLoad or CargarPartida creates them fresh, and BorraVars and
    /// LiberaVars set them to null, so they are null before a mission loads.
    /// </summary>
    V_CGestor m_pGestorVentanas;
    CSupraInterfaz m_pSupraInterfaz;
    CGestorVentanasVisor m_pGVentanasVisor;
    CMultiGraphicsResourceLibrary m_pTerminalResourceLibrary;
    CMultiGraphicsResourceLibrary m_pCarasResourceLibrary;
    CGestorAnimacionSprites m_pGestorAnimacionSprites;
    CStatusGeneral m_pStatusGeneral;

    // metodos!

    public CJuego()
    {
        // Only marks the object as not loaded; every subsystem is created by a load call.
        m_bOk = false;
    }

    /// <summary>
    /// First mission-start phase. It resets this object, loads
    /// DATA\MISIONES\&lt;dir&gt;\&lt;name&gt;.MIS, creates the managers, and reads the optional BAS
    /// file, the briefings, FICHEROS, the notebook and the window root, then starts the world's
    /// staged init. It returns 0 or a RET_FAIL_TRAP code. A mission file that does not load still
    /// returns 0 here; the failure shows in ArrancarMisionPostLoad because m_bOk stays false.
    /// </summary>
    public int ArrancarMisionPreLoad(string pszDirectoryName, // Directorio e.g. "DATA\\MISIONES\\MISION_1"
                                    string pszMissionName // "MISION_1"
    )
    {
        // Error state for the whole phase. Fallible steps are guarded by iRetVal == 0, so the
        // first failure skips the later guarded steps, while unguarded setup still runs.
        int iRetVal = 0;

        // Limpia variables que se inicializan en el método End y que no deberían haberse ensuciado hasta este momento.
        End();

        // End first releases whatever a previous mission left; BorraVars then nulls every field
        // and restores the defaults.
        BorraVars();


        LaserInstance.StartLevel();

        // The macro manager exists only while loading; PostLoad sets it back to null.
        m_pGestorMacrosCargaMission = new CGestorMacrosMsb();
        m_pGestorMacrosCargaMission.Init();

        TablaCantidadesFusion.InicializaValoresFusiones();      //Inicio de los valores de fusión.

        Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
        // The progress bar starts in the CM stage for this mission, and later Set calls move it
        // forward.
        Globals.g_pBarraProgreso.Inicio(CBarraProgreso.InternalEnum.CM,
                                        pszDirectoryName,
                                        pszMissionName);

        // Path managers are sized for this mission. The failure branch at the end of this method,
        // or LiberaVars, ends them again.
        PathManager.PM_Init(450);
        RailPathManager.RPM_Init(20);
        FachadaPathManager.FPM_Init(10);

        m_sNombreDirectorio = pszDirectoryName;
        m_sNombreMision = pszMissionName;

        // Builds the mission folder path. With directory "M1" and name "M1", str and szNomMusic
        // become DATA\MISIONES\M1\ and szNomMusica becomes DATA\MISIONES\M1\M1.MIS. szNomMusic is
        // later passed to InitFicheros, which appends the STR file name to it directly.
        string str = "DATA\\MISIONES\\";
        str += pszDirectoryName;
        str += "\\";
        string szNomMusic = str;
        string szNomMusica = szNomMusic;
        szNomMusica += pszMissionName;
        szNomMusica += ".MIS";

        Debug.Log("[LoadGame] Preload 1");
        // The path is read relative to the installation. A null result means the file did not load
        // and sends control to the else branch at the end.
        m_pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(szNomMusica,
                                                                CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE,
                                                                null);

        Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM,
                                    CBarraProgreso.InternalEnum.CM,
                                    100);

        m_GestorLibreriasGrl.Init();
        m_GestorAN2.Init();

        // The user order manager is created before the mission check, so it exists even when the
        // file failed to load.
        m_pGestorOrdenesUsuario = new CGestorOrdenesUsuario();
        m_pGestorOrdenesUsuario.Init();

        // Cleared so that a world result from an earlier mission cannot reach
        // ArrancarMisionUpdate.
        m_RetValMundoInitUpdate = 0;
        if (m_pInfoMsb != null)
        {
            m_pmsbMision = m_pInfoMsb.GetMsb();

            Globals.g_pGestorStrMision = new CGestorStr();
            Globals.g_pMundo = new CMundo();
            m_pSupraInterfaz = new CSupraInterfaz();
            m_pGVentanasVisor = new CGestorVentanasVisor();
            m_pTerminalResourceLibrary = new CMultiGraphicsResourceLibrary();
            m_pCarasResourceLibrary = new CMultiGraphicsResourceLibrary();
            m_pGestorVentanas = new V_CGestor();
            m_pStatusGeneral = new CStatusGeneral();
            m_pGestorMusicaJuego = new CGestorMusicaJuego();
            m_pGestorAnimacionSprites = new CGestorAnimacionSprites();

            // Checked right after the allocations; any null sets a failure code, and the later
            // guarded steps are skipped.
            if ((m_pStatusGeneral == null) ||
                (m_pGestorVentanas == null) ||
                (Globals.g_pMundo == null) ||
                (m_pSupraInterfaz == null) ||
                (m_pGVentanasVisor == null) ||
                (m_pTerminalResourceLibrary == null) ||
                (m_pCarasResourceLibrary == null) ||
                (Globals.g_pGestorStrMision == null))
            {
                iRetVal = Base.RET_FAIL_TRAP();
            }

            if ((iRetVal == 0) && (m_pTerminalResourceLibrary.Init() != 0))
            {
                iRetVal = Base.RET_FAIL_TRAP();
            }
            if ((iRetVal == 0) && (m_pCarasResourceLibrary.Init() != 0))
            {
                iRetVal = Base.RET_FAIL_TRAP();
            }

            // Called outside the iRetVal guard, so the status manager is initialised even after an
            // earlier failure.
            m_pStatusGeneral.Init();

            CMsb pMsbBas = null;
            m_pInfoMsbBasica = null;
            // An empty BAS value means there is no basic file. Otherwise the name is appended to
            // the same mission folder; BAS "BASE.MIS" gives DATA\MISIONES\M1\BASE.MIS.
            string szMisBas = m_pmsbMision.FindKeyedStr("BAS", "");
            if (szMisBas.Length > 0)
            {
                string szBasDir = string.Format(CultureInfo.InvariantCulture, "{0}{1}\\", "DATA\\MISIONES\\", pszDirectoryName);
                string szBasMis = string.Format(CultureInfo.InvariantCulture, "{0}{1}", szBasDir, szMisBas);

                m_pInfoMsbBasica = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(szBasMis,
                                                                CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE,
                                                                null);
                if (m_pInfoMsbBasica != null)
                    pMsbBas = m_pInfoMsbBasica.GetMsb();
            }

            // Briefings come from the BRIEFING section. FindKey can return null, and the result is
            // passed to LeerMsb as it is.
            m_pGestorBriefings = new CGestorBriefings();
            m_pGestorBriefings.Init();
            m_pGestorBriefings.LeerMsb(m_pmsbMision.FindKey("BRIEFING"));

            // INVULNERABLE_INVISIBLE (default false) sets both cheat flags, but only when the
            // application is neither in developer mode nor a debug build.
            bool bInvulnerableInvisible = m_pmsbMision.FindKeyedBool("INVULNERABLE_INVISIBLE", false);
            if (!Globals.g_pGestorAplicacion.IsDeveloper() && !Debug.isDebugBuild)
            {
                Globals.g_pGestorAplicacion.SetIsInvulnerable_Bestia(bInvulnerableInvisible);
                Globals.g_pGestorAplicacion.SetIsInvisiblePorAlemanes_Bestia(bInvulnerableInvisible);
            }
            // Empty when the mission has no tutorial; HayTutorial tests the length.
            m_sTutorial = m_pmsbMision.FindKeyedStr("TUTORIAL", "");

            CMsb.INIT_STR(m_pmsbMision, "MANUAL_LIBRETA", out m_szManualLibreta, "");

            // A missing FICHEROS section fails the load; a present one fails only if
            // Init_InfoFicheros returns non-zero.
            if (iRetVal == 0)
            {
                // Busca el trozo de Msb que indica las fuentes de información externas
                CMsb pMsbFicheros = m_pmsbMision.FindKey("FICHEROS");

                int iInfoFicherosInitRes = 1;
                if (pMsbFicheros != null)
                {
                    iInfoFicherosInitRes = Init_InfoFicheros(pMsbFicheros);
                }

                // Si hay un Msb y no ha ido todo a la perfección, fuera!
                if ((pMsbFicheros != null) && (iInfoFicherosInitRes != 0))
                    iRetVal = Base.RET_FAIL_TRAP();
                if (pMsbFicheros == null)
                    iRetVal = Base.RET_FAIL_TRAP();
            }

            // The mission string file is loaded only if nothing above has failed.
            if (iRetVal == 0)
                iRetVal = InitFicheros(szNomMusic);

            // The LIBRETA section is picked from the mission and basic files by
            // MsbFile.GetCMsbApropiado. Init_InfoLibreta does nothing when handed null.
            CMsb pMsbLibreta = MsbFile.GetCMsbApropiado(m_pmsbMision, pMsbBas, "LIBRETA");
            Init_InfoLibreta(pMsbLibreta);

            if ((iRetVal == 0) && (m_pGestorVentanas.Init() != 0))
            {
                iRetVal = Base.RET_FAIL_TRAP();
            }
            // The root window is sized to the current video mode. It is added whenever the window
            // manager reports IsOk, independent of iRetVal.
            if (m_pGestorVentanas.IsOk())
            {
                TVideoMode vm = Globals.g_pPreferencias.GetVideoMode();
                TRect r;
                r = new TRect();
                GlobalMembers.SetRect(ref r, 0, 0,
                                   (int)vm.uSizeX,
                                   (int)vm.uSizeY);
                V_CVentana ventanaRaiz = new V_CVentana();
                ventanaRaiz.Init(0, "RAIZ JUEGO", r);
                m_pGestorVentanas.PonVentanaRaiz(ventanaRaiz);
            }
            // The terminal library receives the interface GRL chosen by GetNombreGRLTerminal, on
            // top of the notebook GRL that Init_InfoLibreta already added.
            GetTerminalResourceLibrary().InsertaGraphicsResourceLibrary(GetNombreGRLTerminal());
            GetCarasResourceLibrary().InsertaGraphicsResourceLibrary(
                "DATA\\INTERFAZ\\CARASSELECC.GRL"
                );

            CInfoGrafica_Objetos3d.InitStatic();
            CAnimador.Inicializa_General();

            Debug.Log("[LoadGame] Preload 2");
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM,
                                    CBarraProgreso.InternalEnum.CP,
                                    100);

            if (iRetVal == 0)
            {
                // World init starts only when nothing earlier failed. When a BAS file exists, its
                // MUNDO section is passed as the base, and str passes the mission folder.
                m_pMsbInterno = m_pmsbMision.FindKey("MUNDO");
                m_RetInterno = 1;
                if (m_pMsbInterno != null)
                {
                    m_waitingForMundoInit = true;
                    // The world's InitPreLoad result seeds m_RetValMundoInitUpdate, and
                    // ArrancarMisionUpdate feeds it back into each InitUpdate call.
                    m_RetValMundoInitUpdate = Globals.g_pMundo.InitPreLoad(m_pMsbInterno, (pMsbBas != null ? pMsbBas.FindKey("MUNDO") : null), str);
                }
            }
        }
        else
        {
            // The mission file did not load: the path managers and SHOOT are ended here, m_bOk
            // stays false and iRetVal is still 0.
            PathManager.PM_End();
            RailPathManager.RPM_End();
            FachadaPathManager.FPM_End();
            SHOOT.SHOOT_End();
        }

        return iRetVal;
    }

    /// <summary>
    /// Second phase, polled after PreLoad. It returns true while the world is initialising,
    /// including the call on which init finishes. The next call returns false and copies the
    /// world's result into m_RetInterno for PostLoad. Without a MUNDO section, the first call
    /// already returns false.
    /// </summary>
    public bool ArrancarMisionUpdate()
    {
        if (m_waitingForMundoInit)
        {
            m_RetValMundoInitUpdate = Globals.g_pMundo.InitUpdate(m_RetValMundoInitUpdate);
            if (Globals.g_pMundo.hasInitUpdateFinished())
            {
                m_waitingForMundoInit = false;
            }
            return true;
        }

        m_RetInterno = m_RetValMundoInitUpdate;
        return false;
    }

    /// <summary>
    /// Third phase. RetVal is the result carried from the earlier phases, and any non-zero value
    /// skips every step guarded by RetVal == 0. It builds viewers, music, faces, collection,
    /// mission sounds, interface, bitmaps, sprites and path finders, and sets m_bOk only when all
    /// succeed, releasing everything otherwise. When the mission file had loaded, it hands both
    /// files back; it then closes the progress bar and restores the cursor. Returns 0 or
    /// RET_FAIL_TRAP.
    /// </summary>
    public int ArrancarMisionPostLoad(int RetVal)
    {
        if (m_pInfoMsb != null)
        {
            // Requires a MUNDO section whose staged init ended with 0.
            if ((m_pMsbInterno != null) && (m_RetInterno != 0))
            {
                RetVal = Base.RET_FAIL_TRAP();
            }
            if (m_pMsbInterno == null)
            {
                RetVal = Base.RET_FAIL_TRAP();
            }

            if (RetVal == 0)
            {
                // VISORES is optional, but when present its parsing must succeed. Parsing needs
                // the world, because scenario names are resolved there.
                CMsb pMsbVisores = m_pmsbMision.FindKey("VISORES");

                int iInfoVisoresInitRes = 1;
                if (pMsbVisores != null)
                {
                    iInfoVisoresInitRes = Init_InfoVisores(pMsbVisores);
                }

                // Si hay un Msb y no ha ido todo a la perfección, fuera!
                if ((pMsbVisores != null) && (iInfoVisoresInitRes != 0))
                    RetVal = Base.RET_FAIL_TRAP();
            }

            if (RetVal == 0)
            {
                CMsb pMsbVisorPorDefecto = m_pmsbMision.FindKey("VISOR_POR_DEFECTO");

                int iInfoVisorPorDefectoInitRes = 1;
                if (pMsbVisorPorDefecto != null)
                {
                    iInfoVisorPorDefectoInitRes = Init_InfoVisorPorDefecto(pMsbVisorPorDefecto);
                }

                // Si hay un Msb y no ha ido todo a la perfección, fuera!
                if ((pMsbVisorPorDefecto != null) && (iInfoVisorPorDefectoInitRes != 0))
                    RetVal = Base.RET_FAIL_TRAP();
            }

            // The viewer manager is initialised with the start position just parsed, so this step
            // must follow the VISORES step.
            if ((RetVal == 0) && (m_pGVentanasVisor.Init(m_PosicionInicialVisores) != 0))
            {
                RetVal = Base.RET_FAIL_TRAP();
            }

            if (RetVal == 0)
            {
                // The music manager's own result becomes RetVal, even when there is no MUSICA
                // section.
                RetVal = m_pGestorMusicaJuego.Init(m_pmsbMision.FindKey("MUSICA"));
            }

            if (RetVal == 0)
            {
                m_pGestorGeneralSecuencias3DCaras = new CGestorGeneralSecuencias3D();
                m_pGestorGeneralSecuencias3DCaras.Init(/*bLoad:*/true);
            }

            // The collection's Init result becomes RetVal, and its data is loaded only when the
            // collection reports IsOk.
            if(RetVal == 0)
            {
                m_pColeccionario = new CColeccionario();
                if(m_pColeccionario != null)
                {
                    RetVal = m_pColeccionario.Init();
                    if(m_pColeccionario.IsOk())
                    {
                        m_pColeccionario.CargaInformacionColeccionario
                            (m_pmsbMision.FindKey( "COLECCIONARIO" ));
                    }
                }
            }
            // Cargamos los sonidos específicos de la misión.
            if (RetVal == 0)
            {
                int j;
                int iNum;
                // Each indexed child of SONIDOS_ESPECIFICOS_POR_MISION holds a file name. Empty
                // names are skipped, and the rest are preloaded under the id Str2Fli derives from
                // the name.
                CMsb pMsbSonidos = m_pmsbMision.FindKey("SONIDOS_ESPECIFICOS_POR_MISION");
                if (pMsbSonidos != null)
                {
                    for (iNum = pMsbSonidos.GetNumIndexed(), j = 0; j < iNum; j++)
                    {
                        CMsb pMsbSonido;
                        pMsbSonido = pMsbSonidos.GetByIndex(j);

                        if (pMsbSonido != null)
                        {
                            string szNombreFichero = pMsbSonido.GetStr();
                            if (szNombreFichero.Length > 0)
                            {
                                PrimSonidos.PreloadSonido(Base.Str2Fli(szNombreFichero));
                            }
                        }
                    }
                }
            }


            if (RetVal == 0)
            {
                // Unlike VISORES, the INTERFAZ section is required: if it is absent, the load
                // fails.
                CMsb pMsbInterfaz = m_pmsbMision.FindKey("INTERFAZ");

                int iSupraInterfazInitRes = 1;
                if (pMsbInterfaz != null)
                {
                    iSupraInterfazInitRes = m_pSupraInterfaz.Init(pMsbInterfaz);
                }

                // Si hay un Msb y no ha ido todo a la perfección, fuera!
                if ((pMsbInterfaz != null) && (iSupraInterfazInitRes != 0))
                    RetVal = Base.RET_FAIL_TRAP();
                if (pMsbInterfaz == null)
                    RetVal = Base.RET_FAIL_TRAP();
            }

            if (RetVal == 0)
            {
                // Both bitmaps are looked up by name in the terminal library, so
                // GetBitmapContornoLupa and GetBitmapParapeto return null until this step runs.
                m_pBitmapContornoLupa = GetTerminalResourceLibrary().GetBitmapByName("CONTORNOLUPA");
                m_pBitmapParapeto = GetTerminalResourceLibrary().GetBitmapByName("PARAPETO");
            }

            if (RetVal == 0)
            {
                RetVal = m_pGestorAnimacionSprites.Init();
            }

            if (RetVal == 0)
            {
                // Se inicializa el sistema de recensión de los sonidos y pasos
                RregistroSonidosPasos.InicializaSonidosPasos();
            }

            if (RetVal == 0)
            {
                // The path finders are sized from the world's sectors, rails and facades, so this
                // must run after the world's init has ended.
                RetVal = InitBuscador();
            }

            if (RetVal == 0)
            {
                if (m_pGVentanasVisor != null)
                {
                    m_pGVentanasVisor.ResetModificadoManualMente();
                }

                // The only place in this phase where the mission is marked as running.
                m_bOk = true;

                // The game effects volume starts at full, 1.0.
                SetVolumenEfectosJuego(1.0f);
            }



            // On any failure, every manager is dropped and the static path, shooting and animation
            // systems are ended.
            if (!m_bOk)
            {
                LiberaVars();
            }

            // Both files are handed back on success and on failure; the basic one may be null.
            Globals.g_pGestorCMsb.UnLoadMsb(m_pInfoMsbBasica);
            Globals.g_pGestorCMsb.UnLoadMsb(m_pInfoMsb);

            if (Globals.g_pMundo != null)
            {
                // LiberaVars has already set the world to null on failure, so in practice this
                // runs only after a successful load.
                Globals.g_pMundo.InsertarTiposDeBichoInicialmenteExplicados();
            }

            if (Globals.g_pGlobalInfo != null
                    && Globals.g_pGlobalInfo.GetUserPerfil() != null)
            {
                Globals.g_pGlobalInfo.GetUserPerfil().CargarInformacionDeLibretaYaMostrada();
            }
        }

        Globals.g_pBarraProgreso.Fin();
        Globals.g_pBarraProgreso.FadeOut();

        if (m_bOk)
        {
            // SHOOT is initialised only for a running mission; LiberaVars and the PreLoad failure
            // branch end it.
            SHOOT.SHOOT_Init();
        }

        Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);

        // The macro manager was only needed while loading.
        m_pGestorMacrosCargaMission = null;

        // Aviso para cerrar misión
        if (!m_bOk)
        {
            return Base.RET_FAIL_TRAP();
        }

        return 0;
    }

    /// <summary>
    /// Ends the LaserInstance level on every call, but releases subsystems only while a mission is
    /// running. A second call therefore only repeats EndLevel.
    /// </summary>
    public void End()
    {
        LaserInstance.EndLevel();

        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return (m_bOk);
    }

    /// <summary>
    /// Reads the STR file name from FICHEROS into m_FicherosCargados; it is empty when the key is
    /// missing. Always returns 0.
    /// </summary>
    public int Init_InfoFicheros(CMsb pMsb)
    {
        int iRetVal = 0;

        CMsb.INIT_STR(pMsb, "STR", out m_FicherosCargados.m_acMisionStr, "");

        return iRetVal;
    }

    /// <summary>
    /// Fills m_InfoLibreta from the LIBRETA section. BMP names the notebook GRL, OFFSETXMAPA and
    /// OFFSETYMAPA default to 0, P0 gives the first notebook point, and P1 gives the second point
    /// plus its MUNDO_X world coordinate. m_sNombreDirectorio must already be set, because the GRL
    /// path is built from it. A null section leaves the values BorraVars reset.
    /// </summary>
    public int Init_InfoLibreta(CMsb pMsb)
    {
        int iRetVal = 0;

        if (pMsb != null)
        {
            CMsb.INIT_STR(pMsb, "BMP", out m_InfoLibreta.m_acBmp2, "");

            if (iRetVal == 0)
            {
                CMsb pM1 = pMsb.FindKey("OFFSETXMAPA");
                if (pM1 != null)
                    m_InfoLibreta.m_xOffsetMapa = pM1.GetInt();
                else
                    m_InfoLibreta.m_xOffsetMapa = 0;
            }

            if (iRetVal == 0)
            {
                CMsb pM1 = pMsb.FindKey("OFFSETYMAPA");
                if (pM1 != null)
                    m_InfoLibreta.m_yOffsetMapa = pM1.GetInt();
                else
                    m_InfoLibreta.m_yOffsetMapa = 0;
            }

            // With directory M1 and BMP value LIBRETA1, the library added is
            // DATA\MISIONES\M1\LIBRETA1.GRL. CargarPartida rebuilds the same path from the saved
            // BMP name.
            string str;
            str = "DATA\\MISIONES\\";
            str += m_sNombreDirectorio;
            str += "\\";
            str += m_InfoLibreta.m_acBmp2;
            str += ".GRL";
            m_pTerminalResourceLibrary.InsertaGraphicsResourceLibrary(str);

            CMsb pMsbP0 = pMsb.FindKey("P0");
            if (pMsbP0 != null)
            {
                TVectorI2 v;
                v = new TVectorI2();
                // P0 and P1 replace the points only when present; otherwise the values reset by
                // BorraVars remain.
                pMsbP0.FindKeyedVectorI2("LIBRETA", ref v);
                m_InfoLibreta.m_Xl0 = v.x;
                m_InfoLibreta.m_Yl0 = v.y;
            }

            CMsb pMsbP1 = pMsb.FindKey("P1");
            if (pMsbP1 != null)
            {
                TVectorI2 v;
                v = new TVectorI2();
                pMsbP1.FindKeyedVectorI2("LIBRETA", ref v);
                m_InfoLibreta.m_Xl1 = v.x;
                m_InfoLibreta.m_Yl1 = v.y;
                m_InfoLibreta.m_Xm1 = pMsbP1.FindKeyedInt("MUNDO_X", 0);
            }

        }

        return iRetVal;
    }

    /// <summary>
    /// Parses one viewer position: XYZ; CAMARA (default -1); INCLINACION and ANGULO (default
    /// float.MaxValue, the same values BorraVars stores); and the required ESC scenario name, which
    /// the world converts to an id. Always returns 0. Globals.g_pMundo must exist.
    /// </summary>
    public int Init_InfoVisores(CMsb pMsb)
    {
        int iRetVal = 0;

        TVector3 v;
        v = new TVector3();
        pMsb.FindKeyedVector3("XYZ", ref v);
        int iCamara = pMsb.FindKeyedInt("CAMARA", -1);
        float fInclinacion = pMsb.FindKeyedFloat("INCLINACION", float.MaxValue);
        float fAngulo = pMsb.FindKeyedFloat("ANGULO", float.MaxValue);
        string szNomEscenario;
        // ESC is required; the "Desconocido" default and the message text are passed for the case
        // where it is missing.
        CMsb.INIT_STR_OBLIGATORIO_FMT(
             pMsb, "ESC", out szNomEscenario, "Desconocido",
             "No encuentro ESC (Escenario) dentro de un .POS\n");
        int iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szNomEscenario);

        m_PosicionInicialVisores.iEscenario = iEscenario;
        m_PosicionInicialVisores.Pos = v;
        m_PosicionInicialVisores.iCamara = iCamara;
        m_PosicionInicialVisores.fInclinacion = fInclinacion;
        m_PosicionInicialVisores.fAngulo = fAngulo;

        return iRetVal;
    }

    /// <summary>
    /// Same parsing as Init_InfoVisores, but the result goes to m_PosicionPorDefectoVisores.
    /// </summary>
    public int Init_InfoVisorPorDefecto(CMsb pMsb)
    {
        int iRetVal = 0;

        TVector3 v;
        v = new TVector3();
        pMsb.FindKeyedVector3("XYZ", ref v);
        int iCamara = pMsb.FindKeyedInt("CAMARA", -1);
        float fInclinacion = pMsb.FindKeyedFloat("INCLINACION", float.MaxValue);
        float fAngulo = pMsb.FindKeyedFloat("ANGULO", float.MaxValue);
        string szNomEscenario;
        CMsb.INIT_STR_OBLIGATORIO_FMT(
             pMsb, "ESC", out szNomEscenario, "Desconocido",
             "No encuentro ESC (Escenario) dentro de un .POS\n");
        int iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szNomEscenario);

        m_PosicionPorDefectoVisores.iEscenario = iEscenario;
        m_PosicionPorDefectoVisores.Pos = v;
        m_PosicionPorDefectoVisores.iCamara = iCamara;
        m_PosicionPorDefectoVisores.fInclinacion = fInclinacion;
        m_PosicionPorDefectoVisores.fAngulo = fAngulo;

        return iRetVal;
    }

    /// <summary>
    /// Opens the mission string file when FICHEROS named one. pszDirectorio must end with a
    /// backslash, because the name is appended directly: DATA\MISIONES\M1\ plus M1.STR gives
    /// DATA\MISIONES\M1\M1.STR. An empty name returns 0 without touching the string manager. A
    /// failing Init logs an error and returns RET_FAIL_TRAP.
    /// </summary>
    public int InitFicheros(string pszDirectorio)
    {
        int iRetVal = 0;

        string szPathStrMision = "";
        if (m_FicherosCargados.m_acMisionStr.Length > 0)
        {
            szPathStrMision = string.Format(CultureInfo.InvariantCulture, "{0}{1}", pszDirectorio, m_FicherosCargados.m_acMisionStr);
            Debug.Log("[JUEGO]. InitFicheros: " + szPathStrMision);
            if ((iRetVal == 0) && (Globals.g_pGestorStrMision.Init("Manual", szPathStrMision) != 0))
            {
                iRetVal = Base.RET_FAIL_TRAP();
                Debug.LogError("[JUEGO]. InitFicheros: " + szPathStrMision + " ERROR!!!!!!!!");
            }
        }

        return iRetVal;
    }

    /// <summary>
    /// Forwards cursor animation to the viewer manager; Draw calls it before drawing the windows.
    /// </summary>
    public void AnimaCursorDeMundo()
    {
        if (m_pGVentanasVisor != null)
        {
            m_pGVentanasVisor.AnimaCursorDeMundo();
        }
    }

    /// <summary>
    /// Single-call game step. Only when OnGamestepPreUpdate returns true are the main-loop index
    /// recorded and the double-click counters decremented. When the application allows a step, the
    /// world runs. If OnGamestepPostUpdate then returns false, only the viewer manager runs and the
    /// method returns, skipping the step count, the countdown and the other managers.
    /// </summary>
    public void Run()
    {
        if (OriginalGame.OnGamestepPreUpdate())
        {
            s_mainLoopUpdateCurrent = OriginalGame.s_mainLoopUpdateIndex;
            if (m_iVueltasAEsperarPorEfectoDoubleClickLeft > 0)
                m_iVueltasAEsperarPorEfectoDoubleClickLeft--;

            if (m_iVueltasAEsperarPorEfectoDoubleClickRight > 0)
                m_iVueltasAEsperarPorEfectoDoubleClickRight--;
        }

        if (Globals.g_pGestorAplicacion.PuedoEjecutaUnPasoDelJuego())
        {
            Globals.g_pMundo.Run();

            if (!OriginalGame.OnGamestepPostUpdate())
            {
                m_pGVentanasVisor.Run();
                return;
            }

            // Creamos un sistema para ejecutar cada vuelta de juego la actividad
            // que se deba ejecutar cada cierto tiempo.
            m_iVueltaPartida++;
            RunContadorSupra();
        }

        // These managers run on every call, even when no game step is allowed, so windows,
        // interface, music and briefings keep updating while the game is held.
        m_pGestorVentanas.Run();
        m_pSupraInterfaz.Run();
        m_pGVentanasVisor.Run();
        m_pGestorMusicaJuego.Run();
        if (m_pGestorAnimacionSprites != null)
            m_pGestorAnimacionSprites.Run();

        if (m_pGestorBriefings != null)
        {
            m_pGestorBriefings.Run();
        }
    }

    /// <summary>
    /// First half of the split step. It records the main-loop index, counts down the double-click
    /// counters without any condition, and runs the world's first update when a step is allowed.
    /// Run_Update2 does the rest of the step.
    /// </summary>
    public void Run_Update1()
    {

        s_mainLoopUpdateCurrent = OriginalGame.s_mainLoopUpdateIndex;
        // Fastidiando con el ratón:
        if (m_iVueltasAEsperarPorEfectoDoubleClickLeft > 0)
            m_iVueltasAEsperarPorEfectoDoubleClickLeft--;

        if (m_iVueltasAEsperarPorEfectoDoubleClickRight > 0)
            m_iVueltasAEsperarPorEfectoDoubleClickRight--;

        if (Globals.g_pGestorAplicacion.PuedoEjecutaUnPasoDelJuego())
        {
            Globals.g_pMundo.Run_Update1();
        }
    }

    /// <summary>
    /// Second half of the split step. When a step is allowed, it runs the world's second update,
    /// counts the step and advances the countdown. It then runs every manager regardless, as Run
    /// does.
    /// </summary>
    public void Run_Update2()
    {
        if (Globals.g_pGestorAplicacion.PuedoEjecutaUnPasoDelJuego())
        {
            Globals.g_pMundo.Run_Update2();

            // Creamos un sistema para ejecutar cada vuelta de juego la actividad
            // que se deba ejecutar cada cierto tiempo.
            m_iVueltaPartida++;
            RunContadorSupra();
        }

        m_pGestorVentanas.Run();
        m_pSupraInterfaz.Run();
        m_pGVentanasVisor.Run();
        m_pGestorMusicaJuego.Run();
        if (m_pGestorAnimacionSprites != null)
            m_pGestorAnimacionSprites.Run();

        if (m_pGestorBriefings != null)
        {
            m_pGestorBriefings.Run();
        }
    }

    /// <summary>
    /// Draws only while m_bDrawActivado is set; BorraVars sets it to true. The world's BeforeDraw
    /// and AfterDraw bracket the window tree, and the intendencia is drawn after them, on top.
    /// </summary>
    public void Draw(CRenderContext _prc)
    {
        if (m_bDrawActivado)
        {
            m_uLastDrawTick++;

            AnimaCursorDeMundo();

            Globals.g_pMundo.BeforeDraw();

            if (m_pGestorVentanas != null)
            {
                m_pGestorVentanas.Draw(_prc);
            }

            Globals.g_pMundo.AfterDraw();

            TVideoMode vm = Globals.g_pPreferencias.GetVideoMode();

            if (m_pSupraInterfaz != null)
            {
                bool bInterfazXFlip = m_pSupraInterfaz.GetInterfazXFlip();
            }

            // Intendencia
            if (Globals.g_pMundo.GetIntendencia() != null)
            {
                Globals.g_pMundo.GetIntendencia().Draw(_prc);
            }
        }
    }

    /// <summary>
    /// Logical (JV) key events go first to the supra interface and then to the TablaJVKeys
    /// dispatch; any other event is ignored here.
    /// </summary>
    public void NotificaEventoInput(TEvInput pEvInput)
    {
        if (pEvInput.IsJVKey())
        {
            m_pSupraInterfaz.EvJVKey_Input(pEvInput);
            ProcesaJVKeyConvierteEventos(pEvInput);
        }
    }

    /// <summary>
    /// Raw input path. Mouse events update the double-click waits and are sent to every window.
    /// Keyboard events go to the windows first and, only if no window used them, to the developer
    /// key table. Only keyboard events can make this return true.
    /// </summary>
    public bool NotificaEventoInputCrudo(TEvInput pEvInput)
    {
        bool bFueProcesadoElEvento = false;

        if (pEvInput.IsMouse())
        {
            // Ñapa!!!!
            if (pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
            {
                // After a double click, five counter decrements in Run or Run_Update1 must pass
                // before that button's single click is forwarded again. A mouse move cancels both
                // waits at once.
                m_iVueltasAEsperarPorEfectoDoubleClickLeft = 5;
            }
            if (pEvInput.Tipo == TEvInput.TTipo.RIGHTDOUBLECLICK)
            {
                m_iVueltasAEsperarPorEfectoDoubleClickRight = 5;
            }
            if (pEvInput.Tipo == TEvInput.TTipo.MOUSEMOVE)
            {
                m_iVueltasAEsperarPorEfectoDoubleClickRight = 0;
                m_iVueltasAEsperarPorEfectoDoubleClickLeft = 0;
            }
            // Ñapa!!!!

            // (-1) Chequea si es un mensaje que hace cortar el doble click
            bool bSeEjecutaLeftClickIgualmente = true;
            // && binds tighter than ||, so this reads as (LEFTCLICK with a left wait pending) or
            // (RIGHTCLICK with a right wait pending). The flag below therefore blocks right clicks
            // too, despite its name.
            if (pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK
                 && m_iVueltasAEsperarPorEfectoDoubleClickLeft != 0
                 || pEvInput.Tipo == TEvInput.TTipo.RIGHTCLICK
                 && m_iVueltasAEsperarPorEfectoDoubleClickRight != 0)
            {
                bSeEjecutaLeftClickIgualmente = false;
            }

            // (0) Se manda a todas las ventanas
            if (bSeEjecutaLeftClickIgualmente)
            {
                m_pGestorVentanas.NotificaEventoInputRaton(ModosAplicacionEventos.Val.MODO_JUEGO,
                                                          pEvInput);
            }
        }
        if (pEvInput.IsKbd())
        {
            bool bProcesadoVentanas = m_pGestorVentanas.NotificaEventoInputTeclado(
                                                        ModosAplicacionEventos.Val.MODO_JUEGO,
                                                        pEvInput
                                                        );
            if (!bProcesadoVentanas)
            {
                bProcesadoVentanas = ProcesaTeclaConvierteEventos(pEvInput);
            }

            // PostEventoInputTeclado runs after every keyboard event, whether or not anything used
            // it.
            m_pGestorVentanas.PostEventoInputTeclado();

            bFueProcesadoElEvento = bProcesadoVentanas;
        }

        return bFueProcesadoElEvento;
    }

    /// <summary>
    /// Shared key-sequence tracker. ProcesaTeclaConvierteEventos feeds it every key release, and a
    /// true result switches developer mode on.
    /// </summary>
    static CPoke ProcesaTeclaConvierteEventos_s_Poke = new CPoke("POKE_HERE");

    /// <summary>
    /// Developer key table. Each entry holds the modifier state, key code, help text, handler, two
    /// handler values, whether auto-repeat fires it, and whether it works outside developer mode.
    /// Every entry shown has that last flag false, so all of them need developer mode.
    /// </summary>
    static public CTecla[] TablaTecla = {
        new CTecla(1, 88, "Teletransportacion", EjecutaTecla_TeletransportaBichosSeleccionados, -1, -1, true, false),
        new CTecla(0, 35, "Escenario Next", EjecutaTecla_SetNextEscenario, -1, -1, false, false),
        new CTecla(0, 36, "Escenario Prev", EjecutaTecla_SetPrevEscenario, -1, -1, false, false),

        new CTecla(2, 86, "Invisible Por Alemanes", EjecutaTecla_SwitchInvisiblePorAlemanes, -1, -1, false, false),
        new CTecla(3, 78, "Mision Completa", EjecutaTecla_PeticionMisionCompleta, -1, -1, false, false),
    };

    // Las inicializa CrearTablaVis
    static public int[] s_aiIndiceTeclaVisAyuda = new int[TablaTecla.Length];
    /// <summary>
    /// Both index arrays take their size from TablaTecla. TablaTecla must stay declared above them,
    /// because static initialisers run in text order.
    /// </summary>
    static public int[] s_aiIndiceAlfaVisAyuda = new int[TablaTecla.Length];


    // Mapeo de las EJVK_ contra funciones
    static public CInfoLocJVKey[] TablaJVKeys = { 
      new CInfoLocJVKey(TJVKey.JVK_QUICK_SAVE, "Graba la partida actual", EjecutaJVKey_PeticionGrabarPartida),
      new CInfoLocJVKey(TJVKey.JVK_QUICK_LOAD, "Carga la partida grabada", EjecutaJVKey_PeticionCargarPartida),
      new CInfoLocJVKey(TJVKey.JVK_IR_A_MENU, "Ir a Menu", EjecutaJVKey_PeticionIrAMenuInGame),
      new CInfoLocJVKey(TJVKey.JVK_PAUSA, "Pausa", EjecutaJVKey_Pausa),
      new CInfoLocJVKey(TJVKey.JVK_AYUDA, "Ayuda", EjecutaJVKey_Ayuda),
      new CInfoLocJVKey(TJVKey.JVK_FULL_SCREEN, "Full Screen", EjecutaJVKey_SetFullScreen),
      new CInfoLocJVKey(TJVKey.JVK_PINTAR_SONIDOS, "Pintar Sonidos", EjecutaJVKey_SwitchPintarSonidos, 0 ),
      new CInfoLocJVKey(TJVKey.JVK_VIDEO_640X480, "Modo Video  640 X  480", EjecutaJVKey_CambioModoVideo, 0),
      new CInfoLocJVKey(TJVKey.JVK_VIDEO_800X600, "Modo Video  800 X  600", EjecutaJVKey_CambioModoVideo, 1),
      new CInfoLocJVKey(TJVKey.JVK_VIDEO_1024X768, "Modo Video 1024 X  768", EjecutaJVKey_CambioModoVideo, 2),
      new CInfoLocJVKey(TJVKey.JVK_VIDEO_1280X720, "Modo Video 1280 X  720", EjecutaJVKey_CambioModoVideo, 3),

      new CInfoLocJVKey(TJVKey.JVK_DESELECCIONAR_INTERFACES, "Deselecciona SubInterfaces", EjecutaJVKey_DeseleccionaSubInterfaces ),

      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_1, "SubInterfac 1",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 49 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_2, "SubInterfac 2",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 50 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_3, "SubInterfac 3",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 51 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_4, "SubInterfac 4",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 52 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_5, "SubInterfac 5",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 53 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_6, "SubInterfac 6",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 54 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_7, "SubInterfac 7",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 55 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_8, "SubInterfac 8",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 56 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_9, "SubInterfac 9",
                        EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple, 57 ),

      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_1, "SubInterfac 1",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 49 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_2, "SubInterfac 2",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 50 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_3, "SubInterfac 3",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 51 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_4, "SubInterfac 4",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 52 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_5, "SubInterfac 5",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 53 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_6, "SubInterfac 6",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 54 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_7, "SubInterfac 7",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 55 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_8, "SubInterfac 8",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 56 ),
      new CInfoLocJVKey(TJVKey.JVK_SELECCIONAR_ALIADO_9, "SubInterfac 9",
                        EjecutaJVKey_SeleccionaAliadoPorNumero, 57 ),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_1, "Formato Escritorio UNO", EjecutaJVKey_SetFormatoEscritorio, 0),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_2, "Formato Escritorio DOS", EjecutaJVKey_SetFormatoEscritorio, 1, 2),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_3, "Formato Escritorio TRES", EjecutaJVKey_SetFormatoEscritorio, 3, 4),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_4, "Formato Escritorio CUATRO", EjecutaJVKey_SetFormatoEscritorio, 6, 7),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_5, "Formato Escritorio CINCO", EjecutaJVKey_SetFormatoEscritorio, 8),
      new CInfoLocJVKey(TJVKey.JVK_FORMATO_ESCRITORIO_6, "Formato Escritorio SEIS", EjecutaJVKey_SetFormatoEscritorio, 9),

      new CInfoLocJVKey(TJVKey.JVK_CAMARA_RIGHT, "Camara Next", EjecutaJVKey_CamaraRight),
      new CInfoLocJVKey(TJVKey.JVK_CAMARA_LEFT, "Camara Prev", EjecutaJVKey_CamaraLeft),
    };

    /// <summary>
    /// Dispatches a logical key event. Every entry whose JVKey matches and has a handler is called
    /// with its two values, so duplicate mappings all fire. Returns true if any handler ran.
    /// </summary>
    public bool ProcesaJVKeyConvierteEventos(TEvInput pEvento)
    {
        bool bProcesada = false;
        int iJVKey;

        for (iJVKey = 0; iJVKey < TablaJVKeys.Length; iJVKey++)
        {
            if (CMapeadorInput.EvInputEsJVKey(pEvento, TablaJVKeys[iJVKey].m_JVKey))
            {
                CInfoLocJVKey pTabla = TablaJVKeys[iJVKey];
                if (pTabla.m_pFuncion != null)
                {
                    pTabla.m_pFuncion(pTabla.m_iValor1, pTabla.m_iValor2);
                    bProcesada = true;
                }
            }
        }

        return (bProcesada);
    }

    /// <summary>
    /// The handlers share the puntero_t signature and are static. They reach the running game
    /// through Globals, mostly Globals.g_pJuego, rather than through an instance.
    /// </summary>
    static public void EjecutaJVKey_PeticionGrabarPartida( int iVal1, int iVal2 )
    {
	    Globals.g_pGlobalInfo.PeticionGrabarPartidaQSave();
    }

    static public void EjecutaJVKey_PeticionCargarPartida( int iVal1, int iVal2 )
    {
        Globals.g_pGlobalInfo.PeticionCargarPartidaQSave();
    }

    static public void EjecutaJVKey_PeticionIrAMenuInGame( int iVal1, int iVal2 )
    {
        Globals.g_pGestorAplicacion.PeticionIrAMenuInGame();
    }

    static public void EjecutaJVKey_Pausa( int iVal1, int iVal2 )
    {
        Globals.g_pGestorAplicacion.PeticionIrAPausa();
    }

    /// <summary>
    /// Sets the manual to open from the HUD at MENUPRIN when a manual exists, then asks the
    /// application to show the manual in either case.
    /// </summary>
    static public void EjecutaJVKey_Ayuda( int iVal1, int iVal2 )
    {
        if (Globals.g_pManual != null)
        {
            Globals.g_pManual.SetModo(CManual.Origin.HUD, "MENUPRIN");
        }

        Globals.g_pGestorAplicacion.PeticionIrAManual();
    }

    static public void EjecutaJVKey_SetFullScreen(int iVal1, int iVal2)
    {
        // Fullscreen/Windowed toggling must be handled by Unity
        // (we must not toggle the mode, but instead send a signal so Unity
        // can toggle it itself)
        if (Globals.g_pGestorAplicacion != null)
        {
            Globals.g_pGestorAplicacion.ToggleFullScreen();
        }
    }

    /// <summary>
    /// Flips the sound-drawing preference between true and false.
    /// </summary>
    static public void EjecutaJVKey_SwitchPintarSonidos( int iVal1, int iVal2 )
    {
        if( Globals.g_pPreferencias.GetPintarSonidos() )
            Globals.g_pPreferencias.SetPintarSonidos( false );
        else
            Globals.g_pPreferencias.SetPintarSonidos( true );
    }

    static public void EjecutaJVKey_CambioModoVideo( int iModo, int iVal2 )
    {
    }

    static public void EjecutaJVKey_DeseleccionaSubInterfaces( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pSupraInterfaz != null)
            Globals.g_pJuego.m_pSupraInterfaz.DeseleccionaSubInterfaces();
    }

    /// <summary>
    /// iVal1 is the pressed key's table value, forwarded as the ally number. The multiple variant
    /// passes bMultiple true and the plain one passes false.
    /// </summary>
    static public void EjecutaJVKey_SeleccionaAliadoPorNumeroMultiple( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pSupraInterfaz != null)
            Globals.g_pJuego.m_pSupraInterfaz.SeleccionaAliadoPorNumero( iVal1, /*bMultiple=*/true );
    }

    static public void EjecutaJVKey_SeleccionaAliadoPorNumero( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pSupraInterfaz != null)
            Globals.g_pJuego.m_pSupraInterfaz.SeleccionaAliadoPorNumero( iVal1, /*bMultiple=*/false );
    }

        /// <summary>
        /// Desktop format keys: entries with two values toggle between them, and entries with one
        /// value set it. For FORMATO_ESCRITORIO_2 (1, 2): if the current format is 1, it equals
        /// iModo1, so 2 is set. Pressed again, the current 2 differs from 1, so 1 is set.
        /// Single-value entries get iModo2 = -1 from the table default.
        /// </summary>
        static public void EjecutaJVKey_SetFormatoEscritorio( int iModo1, int iModo2 )
    {
        if (Globals.g_pJuego.m_pGVentanasVisor != null)
        {
            int iFormatoActual = Globals.g_pJuego.m_pGVentanasVisor.GetFormatoActual();

            // Hay dos modos: ant..post
            if (iModo2 != -1)
            {
                // El modo elegido no es el actual
                if (iFormatoActual != iModo1)
                {
                    Globals.g_pJuego.m_pGVentanasVisor.SetFormatoEscritorio(iModo1, /*bLanzarmeElEvento=*/true);
                }
                else  // El modo elegido es el actual
                {
                    // Hay que poner el otro
                    Globals.g_pJuego.m_pGVentanasVisor.SetFormatoEscritorio(iModo2, /*bLanzarmeElEvento=*/true);
                }
            }
            else
            {
                Globals.g_pJuego.m_pGVentanasVisor.SetFormatoEscritorio(iModo1, /*bLanzarmeElEvento=*/true);
            }

        }
    }

    static public void EjecutaJVKey_CamaraLeft( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pGVentanasVisor != null)
            Globals.g_pJuego.m_pGVentanasVisor.EventoCamaraLeft();
    }

    static public void EjecutaJVKey_CamaraRight( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pGVentanasVisor != null)
            Globals.g_pJuego.m_pGVentanasVisor.EventoCamaraRight();
    }

    /// <summary>
    /// Developer key handlers for TablaTecla. Apart from checking for a missing interface or viewer
    /// manager, they act on the global game directly.
    /// </summary>
    static public void EjecutaTecla_TeletransportaBichosSeleccionados( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pSupraInterfaz != null)
            Globals.g_pJuego.m_pSupraInterfaz.TeletransportaBichosSeleccionados();
    }

    static public void EjecutaTecla_SetNextEscenario( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pGVentanasVisor != null)
            Globals.g_pJuego.m_pGVentanasVisor.SetNextEscenario();
    }

    static public void EjecutaTecla_SetPrevEscenario( int iVal1, int iVal2 )
    {
        if (Globals.g_pJuego.m_pGVentanasVisor != null)
            Globals.g_pJuego.m_pGVentanasVisor.SetPrevEscenario();
    }

    static public void EjecutaTecla_SwitchInvisiblePorAlemanes( int iVal1, int iVal2 )
    {
        Globals.g_pGestorAplicacion.SwitchIsInvisiblePorAlemanes();
    }

    /// <summary>
    /// Completes the mission on request. Every chichinabo is granted first. If the intendencia
    /// holds a final cheat event, that event is launched and the method returns. Otherwise a
    /// mission-complete notice is raised, using the global string for the key STR2FLI builds and 0
    /// for every score.
    /// </summary>
    static public void EjecutaTecla_PeticionMisionCompleta( int iVal1, int iVal2 )
    {
        CIntendencia pIntendencia = Globals.g_pMundo.GetIntendencia();
        CGestorChichinabos pGestorChichinabos = pIntendencia.GetGestorChichinabos();
        if (pGestorChichinabos != null)
            pGestorChichinabos.ConsigueTodosLosChichinabos();

        if (pIntendencia.HayEventoCheatFinal())
        {
            uint uEvento = pIntendencia.GetEventoCheatFinal();
            pIntendencia.LanzarEvento(uEvento);
            return;
        }

        Globals.g_pJuego.AvisoIntendencia_MisionCompleta(
            Globals.g_pGestorStrGlobal.FindString(Base.STR2FLI('I', 'T', '0', '7'), false),
            0, 0, 0, 0, 0, 0, 0, 0, 0);
    }

    /// <summary>
    /// Loads a saved game. With GRABACARGASENCILLO at 0, the full path resets this object, reads
    /// its own fields with Serialise and reloads the .MIS named by the restored mission names. It
    /// then recreates every manager and reads each subsystem in the order GrabarPartida wrote them,
    /// returning 0 or RET_FAIL_TRAP. Any other value hands the work to CGestorGrabaCargaSencillo.
    /// </summary>
    public int CargarPartida(string pszNombrePartida)
    {
        int iGrabaCargaSencillo = Globals.g_pParametrosGlobales.GetPorIndice_Int_GRABACARGASENCILLO;

        TablaCantidadesFusion.InicializaValoresFusiones();

        if (iGrabaCargaSencillo == 0)
        {
            Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
            Globals.g_pBarraProgreso.Inicio(CBarraProgreso.InternalEnum.CP);

            // Same reset as in PreLoad: release the running mission, then clear every field.
            End();
            BorraVars();

            PathManager.PM_Init(450);
            RailPathManager.RPM_Init(20);
            FachadaPathManager.FPM_Init(10);

            m_GestorAN2.Init();

            int iRetVal = 0;
            SavR pSav = new SavR(pszNombrePartida);
            pSav.SetLogging(true);

            Debug.Log("[LoadGame] Preload 3");
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP,
                                        CBarraProgreso.InternalEnum.CM,
                                        100);

            // Must come first. It restores m_sNombreDirectorio and m_sNombreMision, which build
            // the .MIS path below, and the notebook BMP and STR names used later.
            Serialise(pSav);
            Globals.g_pGlobalInfo.SetMision(m_sNombreDirectorio, m_sNombreMision);

            m_pGestorOrdenesUsuario = new CGestorOrdenesUsuario();
            m_pGestorOrdenesUsuario.Init();

            string str = "DATA\\MISIONES\\";
            str += m_sNombreDirectorio;
            str += "\\";
            str += m_sNombreMision;
            str += ".MIS";

            CMsb pMsbMision = null;
            CInfoCMsb pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(str,
                                                                CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE,
                                                                null);
            if (pInfoMsb != null)
                pMsbMision = pInfoMsb.GetMsb();

            // A mission file that does not load fails the load, but the save stream is still
            // closed further down.
            if (pMsbMision == null)
                iRetVal = Base.RET_FAIL_TRAP();

            if (iRetVal == 0)
            {
                CInfoGrafica_Objetos3d.InitStatic();

                Globals.g_pGestorStrMision = new CGestorStr();
                m_pGestorVentanas = new V_CGestor();
                Globals.g_pMundo = new CMundo();
                m_pSupraInterfaz = new CSupraInterfaz();
                m_pGVentanasVisor = new CGestorVentanasVisor();
                m_pTerminalResourceLibrary = new CMultiGraphicsResourceLibrary();
                m_pCarasResourceLibrary = new CMultiGraphicsResourceLibrary();
                m_pStatusGeneral = new CStatusGeneral();
                m_pGestorMusicaJuego = new CGestorMusicaJuego();
                m_pGestorAnimacionSprites = new CGestorAnimacionSprites();

                // Reapplies the invulnerability cheat flags from the mission file whenever the
                // application is not in developer mode.
                bool bInvulnerableInvisible = pMsbMision.FindKeyedBool("INVULNERABLE_INVISIBLE", false);
                if (!Globals.g_pGestorAplicacion.IsDeveloper())
                {
                    Globals.g_pGestorAplicacion.SetIsInvulnerable_Bestia(bInvulnerableInvisible);
                    Globals.g_pGestorAplicacion.SetIsInvisiblePorAlemanes_Bestia(bInvulnerableInvisible);
                }

                if ((m_pStatusGeneral == null) ||
                    (m_pGestorVentanas == null) ||
                    (Globals.g_pMundo == null) ||
                    (m_pSupraInterfaz == null) ||
                    (m_pGVentanasVisor == null) ||
                    (m_pTerminalResourceLibrary == null) ||
                    (Globals.g_pGestorStrMision == null))
                {
                    iRetVal = Base.RET_FAIL_TRAP();
                }

                if ((iRetVal == 0) && (m_pTerminalResourceLibrary.Init() != 0))
                {
                    iRetVal = Base.RET_FAIL_TRAP();
                }
                if ((iRetVal == 0) && (m_pCarasResourceLibrary.Init() != 0))
                {
                    iRetVal = Base.RET_FAIL_TRAP();
                }

                GetTerminalResourceLibrary().InsertaGraphicsResourceLibrary(GetNombreGRLTerminal());

                // The notebook GRL path is rebuilt from the saved BMP name; the LIBRETA section is
                // not read again.
                str = "DATA\\MISIONES\\";
                str += m_sNombreDirectorio;
                str += "\\";
                str += m_InfoLibreta.m_acBmp2;
                str += ".GRL";
                m_pTerminalResourceLibrary.InsertaGraphicsResourceLibrary(str);

                GetCarasResourceLibrary().InsertaGraphicsResourceLibrary(
                    "DATA\\INTERFAZ\\CARASSELECC.GRL"
                    );

                m_pGestorAnimacionSprites.Init();

                m_pGestorGeneralSecuencias3DCaras = new CGestorGeneralSecuencias3D();
                // Initialised with false here and with true in PostLoad; the saved face data is
                // read at the very end of the load.
                m_pGestorGeneralSecuencias3DCaras.Init(/*bLoad:*/false);

                m_pColeccionario = new CColeccionario();
                if (m_pColeccionario != null)
                {
                    m_pColeccionario.Init();
                    if (m_pColeccionario.IsOk())
                    {
                        m_pColeccionario.CargaInformacionColeccionario
                            (pMsbMision.FindKey( "COLECCIONARIO" ));
                    }
                }

                m_pBitmapContornoLupa = m_pTerminalResourceLibrary.GetBitmapByName("CONTORNOLUPA");
                m_pBitmapParapeto = m_pTerminalResourceLibrary.GetBitmapByName("PARAPETO");

                CAnimador.Inicializa_General();

                Debug.Log("[LoadGame] Preload 4");
                Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP,
                                            CBarraProgreso.InternalEnum.CP,
                                            100);

                // InitFicheros receives the mission folder with a trailing backslash and the STR
                // name that Serialise restored.
                str = "DATA\\MISIONES\\";
                str += m_sNombreDirectorio;
                str += "\\";
                if (iRetVal == 0)
                    iRetVal = InitFicheros(str);

                m_pGestorVentanas.Init();
                if (m_pGestorVentanas.IsOk())
                {
                    TVideoMode vm = Globals.g_pPreferencias.GetVideoMode();
                    TRect r;
                    r = new TRect();
                    GlobalMembers.SetRect(ref r, 0, 0,
                                       (int)vm.uSizeX,
                                       (int)vm.uSizeY);
                    V_CVentana ventanaRaiz = new V_CVentana();
                    ventanaRaiz.Init(0, "RAIZ JUEGO", r);
                    m_pGestorVentanas.PonVentanaRaiz(ventanaRaiz);
                }

                // The read order must mirror GrabarPartida: status, world, supra interface,
                // viewers, music, and later the 3D faces. The world is rebuilt from the MUNDO
                // section plus the save, with no basic file.
                m_pStatusGeneral.Serialise(pSav);
                Globals.g_pMundo.CargaWithMisAndBas(pMsbMision.FindKey("MUNDO"), null, pSav);
                m_pSupraInterfaz.Serialise(pSav);
                m_pGVentanasVisor.Serialise(pSav);
                // Music is initialised from MUSICA first, and its saved state is then read over
                // it.
                m_pGestorMusicaJuego.Init(pMsbMision.FindKey("MUSICA"));
                m_pGestorMusicaJuego.Serialise(pSav);

                if (iRetVal == 0)
                    iRetVal = InitBuscador();

                RregistroSonidosPasos.InicializaSonidosPasos();

                // m_bOk is set only if every step above, InitFicheros and InitBuscador included,
                // succeeded.
                m_bOk = (iRetVal == 0);

                SetVolumenEfectosJuego(1.0f);
            }

            // Both calls run only when the mission file was loaded; the 3D face data is read last
            // so the stream stays in step with the write order.
            if (pMsbMision != null)
            {
                Globals.g_pMundo.GetIntendencia().EVI_CargaDePartidaRealizada();
                m_pGestorGeneralSecuencias3DCaras.Serialise(pSav);
            }

            // The mission file is handed back and the save stream closed, whether or not the load
            // succeeded.
            Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
            pSav.End();

            if (m_bOk)
            {
                SHOOT.SHOOT_Init();
            }

            Globals.g_pBarraProgreso.Fin();
            Globals.g_pBarraProgreso.FadeOut();
            Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);

            if (Globals.g_pMundo != null)
            {
                // Once the world exists, the physical sounds run their post-load step.
                CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
                if (pSonidosFisicos != null)
                    pSonidosFisicos.PostCarga();
            }

            if (Globals.g_pGlobalInfo != null
                    && Globals.g_pGlobalInfo.GetUserPerfil() != null)
            {
                Globals.g_pGlobalInfo.GetUserPerfil().CargarInformacionDeLibretaYaMostrada();
            }

            if (m_pGVentanasVisor != null)
            {
                // Both load paths end by notifying the viewer manager with a null video mode.
                m_pGVentanasVisor.NotificaCambioModoVideo(null);
            }

            if (!m_bOk)
            {
                return Base.RET_FAIL_TRAP();
            }

            return 0;
        }

        // Simple path: it returns 0 whatever Load does.
        int iRetValSencillo = 0;
        CGestorGrabaCargaSencillo pGestorSencillo = new CGestorGrabaCargaSencillo();
        pGestorSencillo.Init();
        pGestorSencillo.Load(pszNombrePartida);

        if (m_pGVentanasVisor != null)
        {
            m_pGVentanasVisor.NotificaCambioModoVideo(null);
        }

        return iRetValSencillo;
    }

    /// <summary>
    /// Saves the game. The full path writes the header and this object's fields, then status,
    /// world, supra interface, viewers, music and 3D faces, which is the order CargarPartida reads
    /// them back. It also moves the progress bar along. Returns 0 on both paths.
    /// </summary>
    public int GrabarPartida(string pszNombrePartida)
    {
        if (Globals.g_pParametrosGlobales.GetPorIndice_Int_GRABACARGASENCILLO == 0)
        {
            Globals.g_pGestorAplicacion.ActivaCursorGrafico(false);
            Globals.g_pBarraProgreso.Inicio(CBarraProgreso.InternalEnum.GP);

            int iRetVal = 0;
            SavW pSav = new SavW(pszNombrePartida);
            pSav.SetLogging(true);

            Serialise(pSav);

            Debug.Log("[LoadGame] Preload 5");
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,
                                        CBarraProgreso.InternalEnum.CM,
                                        100);

            m_pStatusGeneral.Serialise(pSav);
            Globals.g_pMundo.Serialise(pSav);
            m_pSupraInterfaz.Serialise(pSav);

            Debug.Log("[LoadGame] Preload 6");
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,
                                        CBarraProgreso.InternalEnum.CM_INTENDENCIA,
                                        100);

            m_pGVentanasVisor.Serialise(pSav);
            m_pGestorMusicaJuego.Serialise(pSav);
            m_pGestorGeneralSecuencias3DCaras.Serialise(pSav);

            Debug.Log("[LoadGame] Preload 1");
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,
                                        CBarraProgreso.InternalEnum.CM_SUPRAINTERFAZ,
                                        100);

            pSav.End();

            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP,
                                        CBarraProgreso.InternalEnum.CM_ULTIMO,
                                        100);
            Globals.g_pBarraProgreso.Fin();
            Globals.g_pGestorAplicacion.ActivaCursorGrafico(true);

            return iRetVal;
        }

        int iRetValSencillo = 0;
        CGestorGrabaCargaSencillo pGestorSencillo = new CGestorGrabaCargaSencillo();
        pGestorSencillo.Init();
        pGestorSencillo.Save(pszNombrePartida);

        return iRetValSencillo;
    }

    /// <summary>
    /// Script save and load both reuse Serialise; the stream's IsReading decides the direction.
    /// </summary>
    public void GrabaScript(ISavRW _pRW)
    {
        Serialise(_pRW);
    }

    public void CargaScript(ISavRW _pRW)
    {
        Serialise(_pRW);
    }

    public string GetFileManualLibreta()
    {
        return m_szManualLibreta;
    }

    public CSupraInterfaz GetSupraInterfaz()
    {
        return m_pSupraInterfaz;
    }

    public CMultiGraphicsResourceLibrary GetTerminalResourceLibrary()
    {
        return m_pTerminalResourceLibrary;
    }

    public CMultiGraphicsResourceLibrary GetCarasResourceLibrary()
    {
        return m_pCarasResourceLibrary;
    }

    public CGRLFactory GetGestorLibreriasGRL()
    {
        return m_GestorLibreriasGrl;
    }

    public CAN2Manager GetGestorAN2()
    {
        return m_GestorAN2;
    }

    public CGestorAnimacionSprites GetGestorAnimacionSprites()
    {
        return m_pGestorAnimacionSprites;
    }

    public CGestorGeneralSecuencias3D GetGestorGeneralSecuencias3DCaras()
    {
        return m_pGestorGeneralSecuencias3DCaras;
    }

    public CColeccionario GetColeccionario()
    {
        return m_pColeccionario;
    }

    /// <summary>
    /// Collects the preferred selection list and then the selectable list into one temporary list.
    /// If the list is not empty, it is passed to the supra interface's MultiAsesinaListaBichos, and
    /// every node is then removed with BorraAct. That loop ends only because BorraAct moves the
    /// iterator forward.
    /// </summary>
    public void MultiAsesinaTodos()
    {
        CSupraInterfaz pSupraInterfaz = GetSupraInterfaz();
        CLinkedListPtr<CBicho> ListaBichos = new CLinkedListPtr<CBicho>();

        CLinkedListPtrPlus<CBicho> pLista = Globals.g_pMundo.GetListaBichosSelecPref();
        m_CBicho_Iter.Set(pLista, true);
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iter;
            ListaBichos.Inserta(pBicho);
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        pLista = Globals.g_pMundo.GetListaBichosSeleccionables();
        m_CBicho_Iter.Init(pLista, true);
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pBicho = (CBicho)m_CBicho_Iter;
            ListaBichos.Inserta(pBicho);
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        if (ListaBichos.Cuenta() != 0)
        {
            if (pSupraInterfaz != null)
                pSupraInterfaz.MultiAsesinaListaBichos(ListaBichos);

            m_CBicho_IterSel.Set(ListaBichos, true);
            while (!m_CBicho_IterSel.IsAtEnd)
            {
                m_CBicho_IterSel.BorraAct();
            }
            m_CBicho_IterSel.End();
        }
    }

    public bool IsInvulnerable()
    {
        return Globals.g_pGestorAplicacion.IsInvulnerable();
    }

    public bool IsInvulnerableProtas()
    {
        return Globals.g_pGestorAplicacion.IsInvulnerableProtas();
    }

    public bool IsInvisiblePorAlemanes()
    {
        return Globals.g_pGestorAplicacion.IsInvisiblePorAlemanes();
    }

    public bool IsACubierto()
    {
        return Globals.g_pGestorAplicacion.IsACubierto();
    }

    public bool IsControlaSinChequeoDistancia()
    {
        return Globals.g_pGestorAplicacion.IsControlaSinChequeoDistancia();
    }

    public int GetMaxFps()
    {
        return m_iMaxFps;
    }

    public void SetMaxFps(int iMaxFps)
    {
        m_iMaxFps = iMaxFps;
    }

    /// <summary>
    /// Also switches the Unity HUD on or off, even when no interface exists.
    /// </summary>
    public void SetDrawTerminal(bool bDrawTerminal)
    {
        if (m_pSupraInterfaz != null)
            m_pSupraInterfaz.SetDrawTerminal(bDrawTerminal);

        GameToUnity.EnableHud(bDrawTerminal);
    }

    /// <summary>
    /// Returns false when no interface exists.
    /// </summary>
    public bool GetDrawTerminal()
    {
        if (m_pSupraInterfaz == null)
            return false;

        return m_pSupraInterfaz.GetDrawTerminal();
    }

    public void SetNoDrawTerminalSobreTodo(bool bNoDrawTerminalSobreTodo)
    {
        if (m_pSupraInterfaz != null)
            m_pSupraInterfaz.SetNoDrawTerminalSobreTodo(bNoDrawTerminalSobreTodo);
    }

    public void ShowCursorDeMundo(bool bShow)
    {
        if (m_pGVentanasVisor != null)
            m_pGVentanasVisor.ShowCursorDeMundo(bShow);
    }

    public bool IsActivaTrazaMedidorTiempos()
    {
        return m_bIsActivaTrazaMedidorTiempos;
    }

    public CGestorVentanasVisor GetGestorVentanasVisor()
    {
        return m_pGVentanasVisor;
    }

    public V_CGestor GetGestorVentanas()
    {
        return m_pGestorVentanas;
    }

    public TPosicionInicialVisores GetPosPorDefectoVisores()
    {
        return m_PosicionPorDefectoVisores;
    }

    /// <summary>
    /// Stores the mirror flag and passes it to whichever of the interface and viewer managers
    /// exist.
    /// </summary>
    public void SetInterfazXFlip(bool bInterfazXFlip)
    {
        m_bInterfazXFlip = bInterfazXFlip;

        if (m_pSupraInterfaz != null)
            m_pSupraInterfaz.SetInterfazXFlip(bInterfazXFlip);

        if (m_pGVentanasVisor != null)
            m_pGVentanasVisor.SetInterfazXFlip(bInterfazXFlip);
    }

    public TInfoLibreta GetInfoLibreta()
    {
        return m_InfoLibreta;
    }

    public CGestorBriefings GetGestorBriefings()
    {
        return m_pGestorBriefings;
    }

    /// <summary>
    /// Both briefing queries dereference m_pGestorBriefings, which is null until a mission loads.
    /// </summary>
    public string GetBriefing()
    {
        return m_pGestorBriefings.GetBriefingInicialString();
    }

    public bool HayBriefing()
    {
        return m_pGestorBriefings.HayBriefingInicial();
    }

    public string GetTutorialString()
    {
        return m_sTutorial;
    }

    /// <summary>
    /// True when TUTORIAL gave a non-empty string.
    /// </summary>
    public bool HayTutorial()
    {
        return m_sTutorial.Length != 0;
    }

    public bool GetIsPlayBriefing()
    {
        return m_bPlayBriefing;
    }

    public void SetIsPlayBriefing(bool bPlayBriefing)
    {
        m_bPlayBriefing = bPlayBriefing;
    }

    public void ActivaDesactivaScrollPorTeclas(bool bActiva)
    {
        m_bScrollPorTeclas = bActiva;
    }

    public bool PuedoScrolearPorTeclas()
    {
        return m_bScrollPorTeclas;
    }

    /// <summary>
    /// Forwarded only when the interface exists and reports IsOk.
    /// </summary>
    public void ActualizaDescPosicionCursor(TDescPosicionCursor DescripcionPosicionCursor)
    {
        if (m_pSupraInterfaz != null && m_pSupraInterfaz.IsOk())
            m_pSupraInterfaz.ActualizaDescPosicionCursor(DescripcionPosicionCursor);
    }

    public void NotificaCursorFueraDeVisor()
    {
        if (m_pSupraInterfaz != null && m_pSupraInterfaz.IsOk())
            m_pSupraInterfaz.NotificaCursorFueraDeVisor();
    }

    public int GetVueltaPartida()
    {
        return m_iVueltaPartida;
    }

    public uint GetLastDrawTick()
    {
        return m_uLastDrawTick;
    }

    public void SetDrawActivado(bool bDrawActivado)
    {
        m_bDrawActivado = bDrawActivado;
    }

    public void AvisoIntendencia_Informativo(string pszMsg)
    {
        Globals.g_pGestorAplicacion.PeticionAvisoIntendencia(IdAvisoIntendencia.INFORMATIVO, pszMsg);
    }

    public void AvisoIntendencia_MisionFracasada(string pszMsg)
    {
        Globals.g_pGestorAplicacion.PeticionAvisoIntendencia(IdAvisoIntendencia.MISIONFRACASADA, pszMsg);
    }

    public void AvisoIntendencia_MisionCompleta(string pszMsg, int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec,
                                                int iPuntosHerido, int iPuntosEnNeut, int iPuntosEnSinD,
                                                int iPuntosEnSinM, int iPuntosNoDete, int iPuntosEscVis)
    {
        Globals.g_pGestorAplicacion.PeticionAvisoIntendenciaMisionCompleta(IdAvisoIntendencia.MISIONCOMPLETA, pszMsg,
                                                                           iPuntosGeneral, iPuntosTiempo, iPuntosObjSec,
                                                                           iPuntosHerido, iPuntosEnNeut, iPuntosEnSinD,
                                                                           iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis);
    }

    public void ActualizaPosibleCambioVentanaActiva()
    {
        m_pGestorVentanas.ActualizaPosibleCambioVentanaActiva();
    }

    /// <summary>
    /// Resets all viewpoints, switches to desktop format 0, places the viewers at the VISORES start
    /// position and activates the music. All of this is skipped when there is no viewer manager.
    /// </summary>
    public void PrimerRunDespuesDelBriefing()
    {
        if (m_pGVentanasVisor != null)
        {
            m_pGVentanasVisor.ResetPuntosDeVistaTodosVisores();
            m_pGVentanasVisor.SetFormatoEscritorio(0, /*bLanzarmeElEvento=*/true);
            m_pGVentanasVisor.InicializaPosicionInicialVisores(m_PosicionInicialVisores);
            m_pGVentanasVisor.PrimerRunDespuesDelBriefing();
            m_pGestorMusicaJuego.Activar();
        }
    }

    /// <summary>
    /// Returns DEFECTO when there is no window manager.
    /// </summary>
    public CursorGrafico.Val GetCursorDeseado()
    {
        CursorGrafico.Val Cursor = CursorGrafico.Val.DEFECTO;

        if (m_pGestorVentanas != null)
            Cursor = m_pGestorVentanas.GetCursorDeseado();

        return Cursor;
    }

    public CStatusGeneral GetStatusGeneral()
    {
        return m_pStatusGeneral;
    }

    /// <summary>
    /// Globals.g_pMundo must exist; only the physical sounds volume changes.
    /// </summary>
    public void SetVolumenEfectosJuego(float fVol)
    {
        CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
        if (pSonidosFisicos != null)
            pSonidosFisicos.SetVolume(fVol);
    }

    public void SetVolumenMusicaJuego(float fVol)
    {
        m_pGestorMusicaJuego.SetVolumen(fVol);
    }

    public CGestorMusicaJuego GetGestorMusicaJuego()
    {
        return m_pGestorMusicaJuego;
    }

    public bool GetScrollEnMargenes()
    {
        bool bScrollEnMargenes = false;

        if (m_pGVentanasVisor != null)
            bScrollEnMargenes = m_pGVentanasVisor.GetScrollEnMargenes();

        return bScrollEnMargenes;
    }

    public void SetScrollEnMargenes(bool bScrollEnMargenes)
    {
        if (m_pGVentanasVisor != null)
            m_pGVentanasVisor.SetScrollEnMargenes(bScrollEnMargenes);
    }

    public CBitmap GetBitmapContornoLupa()
    {
        return m_pBitmapContornoLupa;
    }

    public CBitmap GetBitmapParapeto()
    {
        return m_pBitmapParapeto;
    }

    /// <summary>
    /// Entering relative mode zeroes the deltas and the click position and turns simulation off.
    /// Leaving it changes only the mode flag.
    /// </summary>
    public void ActivarModoRelativoDelRaton()
    {
        m_iIncXRatonRelativo = 0;
        m_iIncYRatonRelativo = 0;
        m_iXClickCuandoNoSimulaRatonNormalConRelativo = 0;
        m_iYClickCuandoNoSimulaRatonNormalConRelativo = 0;
        m_bRatonEnModoRelativo = true;
        m_bSimularRatonNormalConRelativo = false;
    }

    public void DesactivarModoRelativoDelRaton()
    {
        m_bRatonEnModoRelativo = false;
    }

    public bool IsRatonEnModoRelativo()
    {
        return m_bRatonEnModoRelativo;
    }

    public void LeerDatosRelativosRaton(ref int piX, ref int piY)
    {
        piX = m_iIncXRatonRelativo;
        piY = m_iIncYRatonRelativo;
    }

    /// <summary>
    /// Turns simulation on and copies the rect's values into the stored rect.
    /// </summary>
    public void SetSimularRatonNormalConRelativo(TRect rect)
    {
        m_bSimularRatonNormalConRelativo = true;
        m_RectLimitesSimularRatonNormalConRelativo.CopyFrom(rect);
    }

    public void SetPosClickCuandoNoSimulaRatonNormalConRelativo(int x, int y)
    {
        m_iXClickCuandoNoSimulaRatonNormalConRelativo = x;
        m_iYClickCuandoNoSimulaRatonNormalConRelativo = y;
    }
    public bool HayQueSimularRatonNormalConRelativo()
    {
        return m_bSimularRatonNormalConRelativo;
    }

    public TRect GetRectLimitesSimularRatonNormalConRelativo()
    {
        return m_RectLimitesSimularRatonNormalConRelativo;
    }

    public void GetPosClickCuandoNoSimulaRatonNormalConRelativo(ref int px, ref int py)
    {
        px = m_iXClickCuandoNoSimulaRatonNormalConRelativo;
        py = m_iYClickCuandoNoSimulaRatonNormalConRelativo;
    }

    public void SetDatosRelativosRaton(int iX, int iY)
    {
        m_iIncXRatonRelativo = iX;
        m_iIncYRatonRelativo = iY;
    }

    public CGestorOrdenesUsuario GetGestorOrdenesUsuario()
    {
        return m_pGestorOrdenesUsuario;
    }

    public void SendOrdenUsuario(CBicho pBicho, TOrdenUsuario pOrden)
    {
        m_pGestorOrdenesUsuario.SendOrdenUsuario(pBicho, pOrden);
    }

    public bool FlagsFlash_IsSet(uint uFlag)
    {
        return m_FlagsFlash.IsSet(uFlag);
    }

    public void FlagsFlash_Set(uint uFlag)
    {
        m_FlagsFlash.Set(uFlag);
    }

    public void FlagsFlash_Clear(uint uFlag)
    {
        m_FlagsFlash.Clear(uFlag);
    }

    public bool GetHayPunteroRatonLogicamenteHablando()
    {
        return m_bHayPunteroRatonLogicamente;
    }

    public void SetHayPunteroRatonLogicamenteHablando(bool bLoHay)
    {
        m_bHayPunteroRatonLogicamente = bLoHay;
    }

    public void SetEscenarioFlasheoEnemigos(int iEscenarioFlasheo)
    {
        m_iEscenarioFlasheoEnemigos = iEscenarioFlasheo;
    }

    public int GetEscenarioFlasheoEnemigos()
    {
        return m_iEscenarioFlasheoEnemigos;
    }

    public CGestorMacrosMsb GetGestorMacrosCargaMission()
    {
        return m_pGestorMacrosCargaMission;
    }

    /// <summary>
    /// Starts or restarts the countdown at the given time. The tick divider keeps whatever value it
    /// had.
    /// </summary>
    public void IniciaContadorSupra(int Contador_Mins, int Contador_Segs, int Contador_Decs,
                                    uint iEventoQueLanza)
    {
        m_bContadorSupraActivo = true;
        m_iContador_Mins = Contador_Mins;
        m_iContador_Segs = Contador_Segs;
        m_iContador_Decs = Contador_Decs;

        m_uContador_EventoQueLanza = iEventoQueLanza;
    }
    /// <summary>
    /// Copies the time out and returns true only while the countdown runs. Otherwise it returns
    /// false and leaves the outputs untouched.
    /// </summary>
    public bool GetValoresContadorSupra(ref int pContador_Mins, ref int pContador_Segs, ref int pContador_Decs)
    {
        bool bRes = false;

        if (m_bContadorSupraActivo)
        {
            pContador_Mins = m_iContador_Mins;
            pContador_Segs = m_iContador_Segs;
            pContador_Decs = m_iContador_Decs;
            bRes = true;
        }

        return bRes;
    }

    /// <summary>
    /// Called once per game step; one tenth is taken every third call. The divider counts 0, 1, 2,
    /// and on 2 it resets and decrements. Tenths at 0 borrow: they become 9 and a second is taken;
    /// seconds at 0 become 59 and a minute is taken. Example from 0:00.1 with the divider at 0:
    /// three calls bring tenths to 0. Three calls later the borrow finds seconds and minutes at 0,
    /// so the countdown stops and launches its event if that id is non-zero.
    /// </summary>
    public void RunContadorSupra()
    {
        if (m_bContadorSupraActivo)
        {
            if (m_iContadorTicksSupra == 2)
            {
                m_iContadorTicksSupra = 0;

                if (m_iContador_Decs != 0)
                {
                    m_iContador_Decs--;
                }
                else
                {
                    m_iContador_Decs = 9;

                    if (m_iContador_Segs != 0)
                    {
                        m_iContador_Segs--;
                    }
                    else
                    {
                        m_iContador_Segs = 59;

                        if (m_iContador_Mins != 0)
                        {
                            m_iContador_Mins--;
                        }
                        else
                        {
                            m_bContadorSupraActivo = false;

                            if (m_uContador_EventoQueLanza != 0)
                            {
                                Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uContador_EventoQueLanza);
                            }
                        }
                    }
                }
            }
            else
            {
                m_iContadorTicksSupra++;
            }
        }
    }

    /// <summary>
    /// Stops the countdown without launching its event.
    /// </summary>
    public void FinalizaContadorSupra()
    {
        m_bContadorSupraActivo = false;
    }

    /// <summary>
    /// Opens the waiting window for a request from AliadoOrigen to AliadoDestino and inserts it
    /// under the root window. The window manager must exist.
    /// </summary>
    public void IniciaVentanaEsperaRespuestaPeticion(uint IdMaquinaDestinoMensajes,
        CBicho AliadoOrigen,
        CBicho AliadoDestino)
    {
        m_pVentanaEsperaRespuestaPeticion = new V_CVentanaEsperaRespuestaPeticion();
        m_pVentanaEsperaRespuestaPeticion.Init();    // El Attach lo hago después del Init y no en él.
                                                      // Porque no quiero que el Init lo acople por
                                                      // defecto, y que lo pueda desacoplar después
                                                      // el Attach con AliadoDestino = NULL.
        m_pVentanaEsperaRespuestaPeticion.Attach(AliadoOrigen, AliadoDestino);

        Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().InsertaHija(m_pVentanaEsperaRespuestaPeticion);
    }

    /// <summary>
    /// Does nothing when no window is open. Otherwise it takes the window out of the root, ends it
    /// and clears the field.
    /// </summary>
    public void FinalizaVentanaEsperaRespuestaPeticion()
    {
        if (m_pVentanaEsperaRespuestaPeticion != null)
        {
            Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().SacaHija(m_pVentanaEsperaRespuestaPeticion);
            m_pVentanaEsperaRespuestaPeticion.End();
            m_pVentanaEsperaRespuestaPeticion = null;
        }
    }

    public void IniciaVentanaPeticionIntercambio(uint IdMaquinaDestinoMensajes,
        CBicho AliadoOrigen,
        CBicho AliadoDestino)
    {
        m_pVentanaPeticionIntercambio = new V_CVentanaPeticionIntercambio();
        m_pVentanaPeticionIntercambio.Init();    // El Attach lo hago después del Init y no en él.
                                                  // Porque no quiero que el Init lo acople por
                                                  // defecto, y que lo pueda desacoplar después
                                                  // el Attach con AliadoDestino = NULL.
        m_pVentanaPeticionIntercambio.Attach(AliadoOrigen, AliadoDestino);

        Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().InsertaHija(m_pVentanaPeticionIntercambio);
    }

    public void FinalizaVentanaPeticionIntercambio()
    {
        if (m_pVentanaPeticionIntercambio != null)
        {
            Globals.g_pJuego.GetGestorVentanas().GetVentanaRaiz().SacaHija(m_pVentanaPeticionIntercambio);
            m_pVentanaPeticionIntercambio.End();
            m_pVentanaPeticionIntercambio = null;
        }
    }

    public string GetDirMisionActualString()
    {
        return m_sNombreDirectorio;
    }

    public string GetNomMisionActualString()
    {
        return m_sNombreMision;
    }

    /// <summary>
    /// Reads or writes this object's state through a single list of calls. Each savType or
    /// savStandardSerialise call either writes the field or returns the stored value, so the order
    /// here is the file format and must not change. On reading, BorraVars clears everything first,
    /// and the header's breadcrumbs start the level on the Unity side. Fields after m_bOk are
    /// present only when it was true.
    /// </summary>
    protected int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading()) BorraVars();
        _pRW.m_header = new UnitySaveData.Metadata();
        _pRW.m_header.Serialise(_pRW);

        if (_pRW.IsReading())
        {
            GameToUnity.BreadcrumbStartLevel(_pRW.m_header.m_breadcrumbs);
        }

        // Read back first; on load it decides whether the rest of the block exists.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_bHayPunteroRatonLogicamente = _pRW.savType(m_bHayPunteroRatonLogicamente);

            m_PosicionInicialVisores.Serialise(_pRW);
            m_PosicionPorDefectoVisores.Serialise(_pRW);
            m_InfoLibreta.Serialise(_pRW);
            m_GestorLibreriasGrl.Serialise(_pRW);

            m_sTutorial = _pRW.savStandardSerialise(m_sTutorial);
            m_bPlayBriefing = _pRW.savType(m_bPlayBriefing);

            m_FicherosCargados.Serialise(_pRW);
            m_sNombreMision = _pRW.savStandardSerialise(m_sNombreMision);
            m_sNombreDirectorio = _pRW.savStandardSerialise(m_sNombreDirectorio);

            // El manual de la libreta es un parámetro del juego   
            m_szManualLibreta = _pRW.savStandardSerialise(m_szManualLibreta);

            m_bScrollPorTeclas = _pRW.savType(m_bScrollPorTeclas);

            m_iVueltaPartida = _pRW.savType(m_iVueltaPartida);

            m_iMaxFps = _pRW.savType(m_iMaxFps);
            m_bIsActivaTrazaMedidorTiempos = _pRW.savType(m_bIsActivaTrazaMedidorTiempos);

            m_bRatonEnModoRelativo = _pRW.savType(m_bRatonEnModoRelativo);
            m_bSimularRatonNormalConRelativo = _pRW.savType(m_bSimularRatonNormalConRelativo);
            m_RectLimitesSimularRatonNormalConRelativo = _pRW.savType(m_RectLimitesSimularRatonNormalConRelativo);
            m_iXClickCuandoNoSimulaRatonNormalConRelativo = _pRW.savType(m_iXClickCuandoNoSimulaRatonNormalConRelativo);
            m_iYClickCuandoNoSimulaRatonNormalConRelativo = _pRW.savType(m_iYClickCuandoNoSimulaRatonNormalConRelativo);

            m_bDrawActivado = _pRW.savType(m_bDrawActivado);

            m_bContadorSupraActivo = _pRW.savType(m_bContadorSupraActivo);
            m_iContador_Mins = _pRW.savType(m_iContador_Mins);
            m_iContador_Segs = _pRW.savType(m_iContador_Segs);
            m_iContador_Decs = _pRW.savType(m_iContador_Decs);
            m_iContadorTicksSupra = _pRW.savType(m_iContadorTicksSupra);
            m_uContador_EventoQueLanza = _pRW.savType(m_uContador_EventoQueLanza);

            MiSav(_pRW);
        }

        return 0;
    }

    /// <summary>
    /// Writes the current difficulty and the invulnerability flag from their global owners. On
    /// reading, it puts the stored values back into those owners and zeroes the draw tick. The
    /// briefing manager is serialised as an instance through the ref field.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        uint uTemporalApareSAV = _pRW.savType(Dificultad.GetNivelDificultadActual());
        bool invulTemporal = _pRW.savType(Globals.g_pGestorAplicacion.GetInvulnerableJuego());

        if (_pRW.IsReading())
        {
            Dificultad.SetNivelDificultadActual(uTemporalApareSAV);
            Globals.g_pGestorAplicacion.SetInvulnerableJuego(invulTemporal);
            m_uLastDrawTick = 0;
        }

        _pRW.savSerialiseInstance<CGestorBriefings>(ref m_pGestorBriefings);

        return 0;
    }

    // Pone a cero todas las variables:
    private void BorraVars()
    {
        // Also sets the global world and mission string pointers to null without ending anything.
        // Ending the shared systems is the job of LiberaVars, which End calls before this.
        Globals.g_pGestorAplicacion.SetInvulnerableJuego(false);

        m_pGestorMacrosCargaMission = null;
        // Defaults after a reset: pointer present, drawing on, key scrolling on, a 25 fps cap,
        // viewer positions at -1 or float.MaxValue, and flash scenario -1.
        m_bHayPunteroRatonLogicamente = true;

        Globals.g_pMundo = null;
        m_pGestorGeneralSecuencias3DCaras = null;
        m_pColeccionario = null;

        m_pGestorVentanas = null;
        m_pSupraInterfaz = null;
        m_pGVentanasVisor = null;

        m_pGestorOrdenesUsuario = null;

        m_pTerminalResourceLibrary = null;
        m_pCarasResourceLibrary = null;
        Globals.g_pGestorStrMision = null;
        m_pStatusGeneral = null;

        m_sNombreMision = "";
        m_sNombreDirectorio = "";

        m_iIncXRatonRelativo = 0;
        m_iIncYRatonRelativo = 0;
        m_bRatonEnModoRelativo = false;
        m_bSimularRatonNormalConRelativo = false;

        m_pGestorMusicaJuego = null;
        m_pGestorAnimacionSprites = null;

        m_uLastDrawTick = 0;
        m_bDrawActivado = true;

        m_szManualLibreta = "";
        m_FicherosCargados.m_acMisionStr = "";

        m_InfoLibreta.Reset();

        m_bInterfazXFlip = false;


        m_bScrollPorTeclas = true;
        m_iVueltaPartida = 0;
        m_iVueltasAEsperarPorEfectoDoubleClickLeft = 0;
        m_iVueltasAEsperarPorEfectoDoubleClickRight = 0;
        m_iMaxFps = 25;
        m_bIsActivaTrazaMedidorTiempos = false;
        m_pGestorBriefings = null;
        m_sTutorial = "";

        m_bPlayBriefing = false;

        // These are the same values that Init_InfoVisores and Init_InfoVisorPorDefecto use as
        // defaults for missing keys.
        m_PosicionInicialVisores.iEscenario = -1;
        m_PosicionInicialVisores.Pos = TVector3.Zero;
        m_PosicionInicialVisores.iCamara = -1;
        m_PosicionInicialVisores.fInclinacion = float.MaxValue;
        m_PosicionInicialVisores.fAngulo = float.MaxValue;

        m_PosicionPorDefectoVisores.iEscenario = -1;
        m_PosicionPorDefectoVisores.Pos =  TVector3.Zero;
        m_PosicionPorDefectoVisores.iCamara = -1;
        m_PosicionPorDefectoVisores.fInclinacion = float.MaxValue;
        m_PosicionPorDefectoVisores.fAngulo = float.MaxValue;

        m_pBitmapContornoLupa = null;
        m_pBitmapParapeto = null;

        m_FlagsFlash.ClearAll();

        m_iEscenarioFlasheoEnemigos = -1;

        m_bContadorSupraActivo = false;
        m_iContador_Mins = 0;
        m_iContador_Segs = 0;
        m_iContador_Decs = 0;
        m_iContadorTicksSupra = 0;
        m_uContador_EventoQueLanza = 0;

        m_pVentanaPeticionIntercambio = null;
        m_pVentanaEsperaRespuestaPeticion = null;
    }

    /// <summary>
    /// Drops every per-mission manager and ends the static systems tied to a mission: path managers
    /// and finders, SHOOT, the animator, the 3D object info, and the GRL and AN2 managers. End
    /// calls it for a running mission, and PostLoad calls it on failure.
    /// </summary>
    private void LiberaVars()
    {
        m_pGestorMusicaJuego = null;
        m_pSupraInterfaz = null;
        m_pGVentanasVisor = null;
        m_pGestorOrdenesUsuario = null;
        m_pTerminalResourceLibrary = null;
        m_pCarasResourceLibrary = null;
        Globals.g_pGestorStrMision = null;
        m_pGestorGeneralSecuencias3DCaras = null;
        m_pGestorAnimacionSprites = null;
        m_pColeccionario = null;
        m_pGestorVentanas = null;

        Globals.g_pMundo = null;

        PathManager.PM_End();
        RailPathManager.RPM_End();
        FachadaPathManager.FPM_End();
        PathFinder.PF_End();
        RailPathFinder.RAILPF_End();
        FachadaPathFinder.FACHADAPF_End();

        SHOOT.SHOOT_End();

        m_pStatusGeneral = null;

        m_pGestorBriefings = null;
        m_sTutorial = "";

        CAnimador.DesInicializa_General();

        CInfoGrafica_Objetos3d.EndStatic();

        m_GestorLibreriasGrl.End();
        m_GestorAN2.End();
    }

    /// <summary>
    /// Sizes the three path finders at twice the largest need: the sectors of the biggest map, the
    /// edges of the biggest rail system, and the number of facades. Maps with 10, 40 and 25 sectors
    /// give PF_Init(80). The result starts at 1, so a failing PF_Init stops everything. Without a
    /// rail world the rail step is skipped, and the facade finder still runs.
    /// </summary>
    private int InitBuscador()
    {
        int iRetVal = 1;

        CMundoSectores pMundoSectores = Globals.g_pMundo.GetMundoSectores();
        CMundoRailes pMundoRailes = Globals.g_pMundo.GetMundoRailes();

        uint uNumSectoresMax;
        uint uNumSectores = 0;
        // Mirando los que hay en cada mapa
        uNumSectoresMax = 0;
        for (uint uNumMapa = 0; uNumMapa < pMundoSectores.GetNumMapas(); uNumMapa++)
        {
            uNumSectores = pMundoSectores.GetMapa(uNumMapa).GetNumSectores();
            if (uNumSectores > uNumSectoresMax)
            {
                uNumSectoresMax = uNumSectores;
            }
        }

        if (PathFinder.PF_Init(uNumSectoresMax * 2) == 0)
        {
            iRetVal = 0;
        }

        if ((iRetVal == 0) && (pMundoRailes != null))
        {
            uint uNumAristasMax;
            uint uNumAristas = 0;
            // Mirando los que hay en cada sistema
            uNumAristasMax = 0;
            for (uint uNumSistema = 0;
                    uNumSistema < pMundoRailes.GetNumSistemasDeRailes();
                    uNumSistema++)
            {
                uNumAristas = pMundoRailes.GetSistemaRailes(uNumSistema).GetNumAristas();
                if (uNumAristas > uNumAristasMax)
                {
                    uNumAristasMax = uNumAristas;
                }
            }

            iRetVal = RailPathFinder.RAILPF_Init(uNumAristasMax * 2);
        }

        if (iRetVal == 0)
        {
            uint uNum = Globals.g_pMundo.GetListaFachadas().Cuenta();
            iRetVal = FachadaPathFinder.FACHADAPF_Init(uNum * 2);
        }

        return iRetVal;
    }

    /// <summary>
    /// Compares the tokens of each ordered pair of distinct creatures in the world list,
    /// case-insensitively. The inner iterator restarts for each outer creature.
    /// </summary>
    void CompruebaBichosRepetidos()
    {
        m_CBicho_Plus_Itter1.Set(Globals.g_pMundo.GetListaBichos(), true);
        while (!m_CBicho_Plus_Itter1.IsAtEnd)
        {
            CBicho pBicho1 = (CBicho)m_CBicho_Plus_Itter1;

            m_CBicho_Plus_Itter2.Set(Globals.g_pMundo.GetListaBichos(), true);
            while (!m_CBicho_Plus_Itter2.IsAtEnd)
            {
                CBicho pBicho2 = (CBicho)m_CBicho_Plus_Itter2;

                if (pBicho1 != pBicho2)
                {
                    // No debería de comparar nunca con "" ni "sin identificar"
                    Base.stricmp(pBicho1.GetToken(), pBicho2.GetToken());
                }

                m_CBicho_Plus_Itter2++;
            }
            m_CBicho_Plus_Itter2.End();

            m_CBicho_Plus_Itter1++;
        }
        m_CBicho_Plus_Itter1.End();
    }

    /// <summary>
    /// The console interface uses its own terminal GRL.
    /// </summary>
    private static string GetNombreGRLTerminal()
    {
        if (!Globals.g_pGestorAplicacion.UsaInterfazConsolas())
            return "DATA\\INTERFAZ\\TERMINAL.GRL";
        else
            return "DATA\\INTERFAZ\\TERMINALCONSOLA.GRL";
    }

    /// <summary>
    /// Resizes the root window to the new mode, from (0,0) to its width and height, then notifies
    /// the viewers and the interface. The window manager must exist.
    /// </summary>
    public void NotificaCambioModoVideo( GE_TVideoMode pModoVideo )
    {
        TRect r =new TRect();
        GlobalMembers.SetRect(ref r, 0, 0,
                           (int)pModoVideo.uSizeX,
                           (int)pModoVideo.uSizeY);
        V_CVentana pVentanaRaiz = m_pGestorVentanas.GetVentanaRaiz();
        if (pVentanaRaiz != null)
        {
            pVentanaRaiz.V_SetRect(r);
        }
        if (m_pGVentanasVisor != null)
        {
            m_pGVentanasVisor.NotificaCambioModoVideo(pModoVideo);
        }
        if (m_pSupraInterfaz != null)
        {
            m_pSupraInterfaz.NotificaCambioModoVideo(pModoVideo);
        }
    }

    public void NotificaEventoMouseOut()
    {
        GetGestorVentanas().NotificaEventoMouseOut();
    }
    public void NotificaEventoCaptureChanged()
    {
        GetGestorVentanas().NotificaEventoCaptureChanged();
    }

    /// <summary>
    /// Developer key handling. Every key release first goes to the sequence tracker, and the viewer
    /// manager sees every event's modifier state. Key presses, plus releases of the snapshot key,
    /// are then matched against TablaTecla. An entry fires only when the key code and the exact
    /// modifier state match and the entry is allowed in the current mode. All matching entries run.
    /// </summary>
    bool ProcesaTeclaConvierteEventos(TEvInput pEvento)
    {
        int iTecla;

        if (pEvento.Tipo == TEvInput.TTipo.KEYUP)
        {
            if (ProcesaTeclaConvierteEventos_s_Poke.ProcessKey((char)pEvento.Keyboard.nKeyCode))
            {
                Globals.g_pGestorAplicacion.SetDeveloper(true);
            }
        }

        bool bProcesada = false;

        if (m_pGVentanasVisor != null)
        {
            m_pGVentanasVisor.CompruebaModifKeyState(pEvento.ModifKeyState);
        }

        // Primero comprueba la equivalencia de la tecla
        if ((pEvento.Tipo == TEvInput.TTipo.KEYDOWN)
            || (
                    (pEvento.Tipo == TEvInput.TTipo.KEYUP)
                    && (pEvento.Keyboard.nKeyCode == Base.KEY.KEY_SNAPSHOT)
               )
            )
        {
            // Recorre la tabla de equivalencias
            for (iTecla = 0; iTecla < TablaTecla.Length; iTecla++)
            {
                // Sólo las teclas que funcionan sin develop, salvo en modo develop
                if (Globals.g_pGestorAplicacion.IsDeveloper() || TablaTecla[iTecla].m_bFuncionaSinDevelop)
                {
                    if (TablaTecla[iTecla].m_iTecla == (int)pEvento.Keyboard.nKeyCode)
                    {
                        CTecla pTabla = TablaTecla[iTecla];
                        // Si tenemos funcion en la tabla y coinciden los modificadores
                        if (pTabla.m_pFuncion != null && pTabla.m_ModifKey == pEvento.ModifKeyState)
                        {
                            // The snapshot key always fires. Other entries fire when they are
                            // marked for repetition or the press is not an auto-repeat.
                            if (pEvento.Keyboard.nKeyCode == Base.KEY.KEY_SNAPSHOT ||
                                    pTabla.m_bRepeticion ||
                                    (!pTabla.m_bRepeticion && !pEvento.Keyboard.bRepeticion)
                               )
                            {
                                pTabla.m_pFuncion(pTabla.m_iValor1, pTabla.m_iValor2);
                                bProcesada = true;
                            }
                        }
                    }
                }
            }
        }

        return (bProcesada);
    }

    // estilo C        
    static public void CrearTablaVis()
    {
        // Builds two display orders for TablaTecla as index arrays, leaving the table itself
        // unchanged. Both use a bubble sort that swaps only on strictly greater, so ties keep
        // table order.
        bool bAgain;
        for (int iTecla = 0; iTecla < TablaTecla.Length; iTecla++)
        {
            s_aiIndiceTeclaVisAyuda[iTecla] = iTecla;
            s_aiIndiceAlfaVisAyuda[iTecla] = iTecla;
        }

        // Teclas: Clasificación por Keycode del virtual keyboard
        bAgain = true;
        // Sorts by modifier state, then by key code. With the table shown, the order is entries 1
        // (0,35), 2 (0,36), 0 (1,88), 3 (2,86), 4 (3,78).
        while (bAgain)
        {// do while 
            bAgain = false;
            for (int iTecla = 0; iTecla < TablaTecla.Length - 1; iTecla++)
            {// iterar clasificando array de índices
                int iPosI = s_aiIndiceTeclaVisAyuda[iTecla];
                int iPosJ = s_aiIndiceTeclaVisAyuda[iTecla + 1];

                // ordenandolos
                bool bSwap = false;
                if (TablaTecla[iPosI].m_ModifKey > TablaTecla[iPosJ].m_ModifKey)
                {
                    bSwap = true;
                }
                if ((!bSwap)
                    && (TablaTecla[iPosI].m_ModifKey == TablaTecla[iPosJ].m_ModifKey)
                    && (TablaTecla[iPosI].m_iTecla > TablaTecla[iPosJ].m_iTecla)
                   )
                {
                    bSwap = true;
                }

                if (bSwap)
                {
                    bAgain = true;
                    s_aiIndiceTeclaVisAyuda[iTecla + 1] = iPosI;
                    s_aiIndiceTeclaVisAyuda[iTecla] = iPosJ;
                }

            }
        }



        // Teclas: Clasificación Alfabética a través del texto de ayuda
        bAgain = true;
        // Sorts alphabetically by help text, ignoring case. With the table shown: Escenario Next,
        // Escenario Prev, Invisible Por Alemanes, Mision Completa, Teletransportacion, which are
        // indices 1, 2, 3, 4, 0.
        while (bAgain)
        {// do while 
            bAgain = false;
            for (int iTecla = 0; iTecla < TablaTecla.Length - 1; iTecla++)
            {// iterar clasificando array de índices
                int iPosI = s_aiIndiceAlfaVisAyuda[iTecla];
                int iPosJ = s_aiIndiceAlfaVisAyuda[iTecla + 1];

                // ordenandolos
                bool bSwap = false;
                if (Base.stricmp(TablaTecla[iPosI].m_pszHelp, TablaTecla[iPosJ].m_pszHelp) > 0)
                {
                    bSwap = true;
                }

                if (bSwap)
                {
                    bAgain = true;
                    s_aiIndiceAlfaVisAyuda[iTecla + 1] = iPosI;
                    s_aiIndiceAlfaVisAyuda[iTecla] = iPosJ;
                }

            }
        }
    }

    /// <summary>
    /// Entry of TablaTecla. m_ModifKey must equal the event's modifier state exactly, and m_pszHelp
    /// is the text CrearTablaVis sorts by.
    /// </summary>
    public class CTecla
    {
        public CTecla(int ModifKey, int iTecla, string pszHelp, puntero_t pFuncion = null, int iValor1 = -1, int iValor2 = -1, bool bRepeticion = false, bool bFuncionaSinDevelop = false)
        {
            m_iTecla = iTecla;
            m_pFuncion = pFuncion;
            m_iValor1 = iValor1;
            m_iValor2 = iValor2;
            m_pszHelp = pszHelp;
            m_ModifKey = ModifKey;
            m_bRepeticion = bRepeticion;
            m_bFuncionaSinDevelop = bFuncionaSinDevelop;
        }
        public int m_ModifKey;
        public int m_iTecla;
        public string m_pszHelp;
        public puntero_t m_pFuncion;
        public int m_iValor1;
        public int m_iValor2;
        public bool m_bRepeticion;
        public bool m_bFuncionaSinDevelop;
    }
    // estilo C
    static public void CalcLitTeclas(CTecla pTecla, ref string pszLit, UInt32 uSize)
    {
        // Builds a key label from modifier prefixes, in the order ALT, CTRL, SHIFT, followed by
        // the key. Codes 112 to 120 become F1 to F9 and 96 to 105 become NUMPAD0 to NUMPAD9. Named
        // keys come from the switch. Any other code from 33 to 96 is printed as its character, and
        // anything else as <DESCONOCIDA>. For example, ALT and SHIFT with 114 give ALT+SHIFT+F3.
        pszLit = "";

        if (0 != (pTecla.m_ModifKey & TEvInput.MKSTATE_ALT))
        {
            pszLit = pszLit + "ALT+";
        }
        if (0 != (pTecla.m_ModifKey & TEvInput.MKSTATE_CTRL))
        {
            pszLit = pszLit + "CTRL+";
        }
        if (0 != (pTecla.m_ModifKey & TEvInput.MKSTATE_SHIFT))
        {
            pszLit = pszLit + "SHIFT+";
        }

        bool bYaHePartido = false;
        if ((pTecla.m_iTecla >= 112) && (pTecla.m_iTecla <= 120))
        {
            pszLit = pszLit + "F";
            // 49 is the character '1', so key 112 plus n becomes F followed by n+1.
            pszLit = pszLit + (char)(49 + (pTecla.m_iTecla - 112));
            bYaHePartido = true;
        }
        if ((pTecla.m_iTecla >= 96) && (pTecla.m_iTecla <= 105))
        {
            pszLit = pszLit + "NUMPAD";
            pszLit = pszLit + (char)(48 + (pTecla.m_iTecla - 96));
            bYaHePartido = true;
        }

        if (!bYaHePartido)
        {
            string szAux = null;

            switch ((Base.KEY)pTecla.m_iTecla)
            {
                case Base.KEY.KEY_CLEAR: szAux = "CLEAR"; break;
                case Base.KEY.KEY_ESC: szAux = "ESC"; break;
                case Base.KEY.KEY_SNAPSHOT: szAux = "SNAPSHOT"; break;
                case Base.KEY.KEY_SCROLLLOC: szAux = "SCROLLLOC"; break;
                case Base.KEY.KEY_PAUSE: szAux = "PAUSE"; break;
                case Base.KEY.KEY_F10: szAux = "F10"; break;
                case Base.KEY.KEY_F11: szAux = "F11"; break;
                case Base.KEY.KEY_F12: szAux = "F12"; break;
                case Base.KEY.KEY_GUION_SUBR: szAux = "-"; break;
                case Base.KEY.KEY_SUPER_O: szAux = "\\"; break;
                case Base.KEY.KEY_ENTER: szAux = "ENTER"; break;
                case Base.KEY.KEY_PAGEUP: szAux = "PGUP"; break;
                case Base.KEY.KEY_PAGEDOWN: szAux = "PGDOWN"; break;
                case Base.KEY.KEY_INSERT: szAux = "INSERT"; break;
                case Base.KEY.KEY_HOME: szAux = "HOME"; break;
                case Base.KEY.KEY_DELETE: szAux = "DEL"; break;
                case Base.KEY.KEY_END: szAux = "END"; break;
                case Base.KEY.KEY_SPACE: szAux = "SPACE"; break;
                case Base.KEY.KEY_UP: szAux = "UP"; break;
                case Base.KEY.KEY_DOWN: szAux = "DOWN"; break;
                case Base.KEY.KEY_LEFT: szAux = "LEFT"; break;
                case Base.KEY.KEY_RIGHT: szAux = "RIGHT"; break;
            }

            if (szAux != null)
            {
                pszLit = pszLit + szAux;
                bYaHePartido = true;
            }
        }

        if (!bYaHePartido)
        {
            // 96 is already taken by the numpad branch, so only 33 to 95 reach this branch.
            if ((pTecla.m_iTecla > 32)
                    && (pTecla.m_iTecla <= 96))
            {
                pszLit = pszLit + "" + (char)(pTecla.m_iTecla);
                bYaHePartido = true;
            }
        }

        if (!bYaHePartido)
        {
            pszLit = pszLit + "<DESCONOCIDA>";
        }
    }

    /// <summary>
    /// Maps one logical key to a handler and the two values it is called with; both values default
    /// to -1.
    /// </summary>
    public class CInfoLocJVKey
    {
        public CInfoLocJVKey(TJVKey JVKey, string pszAyuda, puntero_t pFuncion = null, int iValor1 = -1, int iValor2 = -1)
        {
            m_JVKey = JVKey;
            m_pFuncion = pFuncion;
            m_iValor1 = iValor1;
            m_iValor2 = iValor2;
        }
        public TJVKey m_JVKey;
        public puntero_t m_pFuncion;
        public int m_iValor1;
        public int m_iValor2;
    };

    // estilo C
    static public int SizeOfTablaTecla()
    {
        return TablaTecla.Length;
    }

    /// <summary>
    /// Handler signature for both tables. Every entry supplies both ints, with -1 where a value is
    /// unset.
    /// </summary>
    public delegate void puntero_t(int iModo1, int iModo2);

    /// <summary>
    /// Main-loop update index recorded by Run and Run_Update1.
    /// </summary>
    public static uint s_mainLoopUpdateCurrent;

    /// <summary>
    /// Holds the mission string file name and reads or writes it with the save.
    /// </summary>
    private class TLoadedFiles
    {
        public string m_acMisionStr;
        public int Serialise(ISavRW _pRW)
        {
            m_acMisionStr = _pRW.savStandardSerialise(m_acMisionStr);
            return 0;
        }
    };
}
