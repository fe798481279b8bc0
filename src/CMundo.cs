/*
 * Holds one mission's world and drives it every frame: dozens of lists sort characters (CBicho),
 * dummies, entities and effects by role, and a set of manager objects is created and initialised
 * during loading. Loading is resumable: InitPreLoad stores the mission and base data blocks,
 * builds the first managers and resets the stage counter, then each InitUpdate call runs one
 * numbered stage, so a caller can spread loading over frames until hasInitUpdateFinished returns
 * true. A frame runs either through Run, whose pre-update and post-update halves are gated by
 * OriginalGame hooks around the character step, or through Run_Update1 followed by Run_Update2,
 * which split the same sequence at that step and call the _Update1/_Update2 variants of character
 * execution. Both paths end by destroying sentenced characters and entities and refreshing the
 * lists.
 */
using System.Collections.Generic;

public partial class CMundo
{
	/// <summary> Bits of the world's character lists (MeteBichoEnListas/SacaBichoDeListas). </summary>
	public static class TTipoListaBicho
	{
		/// <summary>
		/// 64 is 1 &lt;&lt; 6, so this flag occupies bit 6 and combines with other list bits by
		/// bitwise OR.
		/// </summary>
		public const uint TL_ACTIVOS_QUE_COMEN = 64u;
	}
    /// <summary>
    /// Together with m_InitBocho_Count and m_InitBicho_pMsbInterno, this is the resume cursor
    /// Init_splitBichos keeps across InitUpdate calls; InitPreLoad zeroes it, and stage 5 zeroes it
    /// again once it returns 0, so stage 6 starts fresh on the base block.
    /// </summary>
    private int m_InitBicho_index;
    private int m_InitBocho_Count;
    private int m_InitBocho_Split;
    private CMsb m_InitBicho_pMsbInterno;
    /// <summary>
    /// Index of the next stage InitUpdate runs; it advances after every call whose stage does not
    /// return 3.
    /// </summary>
    private int m_initUpdateStep;
    private CMsb m_pMsb_Mis;
    private CMsb m_pMsb_Bas;
    private string m_pszDirectorio;
    /// <summary>
    /// Set only when InitUpdate runs stage 13, and read by hasInitUpdateFinished.
    /// </summary>
    private bool m_initUpdateHasFinished;
    public CCreadorTramosPared m_pCreadorTramosPared;
    public CIntendencia m_pIntendencia;
    public CZonasPerdidas m_pZonasPerdidasAlemanes;
    public CZonasAlarma m_pZonasAlarma;
    public CLanzadorGranadas m_pLanzadorGranadas;
    private CSavBichos m_pSavBichos;
    private CSavEntes m_pSavEntes;
    public TAngulo m_AngQuesitosBichosInteresantesCercanos;
    private uint m_uiColorVistaAlemanCerca;
    private uint m_uiColorVistaAlemanLejos;
    private uint m_uiColorVistaAlemanRangoFoco;
    private uint m_uiColorVistaAliadoCerca;
    private uint m_uiColorVistaAliadoLejos;
    private uint m_uiColorVistaAliadoRangoFoco;
    private string m_acDirectorioMision;
    private CGestorSonidosLogicos m_pSonidosLogicos;
    private CGestorSonidosFisicos m_pSonidosFisicos;
    private CGestorEscalas m_pGestorEscalas;
    private CGestorAccesosEscalas m_pGestorAccesosEscalas;
    private CGestorTransfers m_pGestorTransfers;
    private CDetectorColisiones m_pDetectorColisiones;
    private CCambiaSectores m_pCambiaSectores;
    private CCreadorNombresAutomatico m_pCreadorNombresAutomatico;
    private CGestorInfoUtilPlayer m_pGestorInfoUtilPlayer;
    private CGestorSonidosAmbiente m_pGestorSonidosAmbiente;
    private CGestorGruposScript m_pGestorGruposScript;
    private CGestorParticulasIndependientes m_pGestorParticulasIndependientes;
    private CGestorReaccionAlemanes m_pGestorReaccionAlemanes;
    private CModifDatPostInit m_pModifDatPostInit;
    private CMsb m_pmsbCargaPartida;
    private CMsb m_pmsbCargaPartidaBas;
    /// <summary>
    /// False after construction; End releases resources only while it is true and then clears it.
    /// </summary>
    private bool m_bOk;
    private CGestorBichosPorEsc m_pGestorBichosPorEsc;
    private uint m_uNumeroVisitaFachada;
    private uint m_uNumeroVisitaBichos;
    /// <summary>
    /// Created and initialised with 15 in Init_split0.
    /// </summary>
    private CDynamicSet<CBicho> m_ListaChusmas;
    private int m_iNextChumiID;
    private int m_iNextIdZonaPeligrosa;
    public CMundoSectores m_pMundoSectores;
    private CMundoRailes m_pMundoRailes;
    private CGestorEscenarios m_pGestorEscenarios;
    private CGestorDatosAnimacion m_pGestorDatosAnimacion;
    private CBancoPosiciones m_pBancoPosiciones;
    private CChivato m_pChivato;
    private CTestigo m_pTestigoVistas;
    private CTrazaLaser m_pTrazaLaser;
    private CGestorTrazasLaser m_pGestorTrazasLaser;
    private int m_iTonoHuellas;
    private bool m_bPintarAliasPiesBichosEnOrilla;
    private bool m_bEsMisionInfiltracion;
    private bool m_bEnCombate;
    private MI_CMapa m_pMapaInvasion;
    private uint m_uNumListasDePuertasSector;
    private CLinkedListPtr<CBicho>[] m_paListasDePuertasSector;
    private TDescriptorPosicion[] m_paExitPoints;
    private uint m_uCantExitPoints;
    private float m_fRadioColisionMina;
    private CGestorRastros m_pGestorRastros;
    private CGestorDestrozosLogicos m_pGestorDestrozosLogicos;
    private CGestorDestrozosGraficos m_pGestorDestrozosGraficos;
    private CGestorParedesRotas m_pGestorParedesRotas;
    private CGestorScriptsEventos m_pGestorScriptsEventos;
    private CGestorCarceles m_pGestorCarceles;
    private CGestorPuntosHuidaDisimulo m_pGestorPuntosHuidaDisimulo;
    private CGestorPuntosHuidaDentroDelMapa m_pGestorPuntosHuidaDentroDelMapa;
    private bool[] m_pabEscenariosVisibles;
    private CPreCalcVistas m_pPreCalcVistas;
    private CPreCalcOido m_pPreCalcOido;
    private LinkedListNode<CBicho> m_splitNode;
    private bool EjecutaBichosFlasheables_bFlashObjetosMundoPendiente;
    private bool EjecutaBichosFlasheables_bFlashEnemigosPendiente;
    private static int m_CHOC;
    private static int m_OCLU;
    private static int m_VISI;
    private static int m_SELE;
    private static int m_SELP;
    private static int m_ESQU;
    private static int m_EJEC;
    private static int m_FLAS;
    private static int m_FLAE;
    private CLinkedListPtrIterator<TZonaPeligrosa> m_TZonaPeligrosa_Iter = new CLinkedListPtrIterator<TZonaPeligrosa>();
    private CLinkedList<CMundo.TCambiaFlagsSectorYSacaBichos> m_SectoresCambiaFlagsYSacaBichos = new CLinkedList<CMundo.TCambiaFlagsSectorYSacaBichos>();
    private CBuzonMensajes m_Buzon = new CBuzonMensajes();
    public CLinkedListPtrPlus<CBicho> m_Bichos = new CLinkedListPtrPlus<CBicho>();
    public CLinkedListPtrPlus<CBicho> m_BichosSeleccionables = new CLinkedListPtrPlus<CBicho>();
    public CLinkedListPtrPlus<CBicho> m_BichosSelecPref = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosVisibles = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosChocables = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosOclusores = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosEsquivables = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosEjecutables = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosFlasheables_ObjetosMundo = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosFlasheables_Enemigos = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosFlasheables_Adicionales = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosConAnimador = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosBandoAleman = new CLinkedListPtrPlus<CBicho>();
    private CLinkedListPtrPlus<CBicho> m_BichosBandoAliado = new CLinkedListPtrPlus<CBicho>();
    private CDynamicSet<CLineaColision> m_LineasColision = new CDynamicSet<CLineaColision>();
    private CLinkedListPtrPlus<CDummy> m_ListaDummys = new CLinkedListPtrPlus<CDummy>();
    private CLinkedListPtrPlus<CDummy> m_ListaDummysActivos = new CLinkedListPtrPlus<CDummy>();
    private CLinkedListPtr<CDummy> m_ListaDummysSeleccionables = new CLinkedListPtr<CDummy>();
    private CLinkedListPtr<CBicho> m_BichosSentenciados = new CLinkedListPtr<CBicho>();
    public CLinkedListPtr<CEnte> m_Entes = new CLinkedListPtr<CEnte>();
    private CLinkedListPtr<CEnte> m_EntesSentenciados = new CLinkedListPtr<CEnte>();
    private CLinkedListPtr<CArea> m_ListaAreas = new CLinkedListPtr<CArea>();
    private CLinkedListPtr<CVisualParticleSystem> m_Particulas = new CLinkedListPtr<CVisualParticleSystem>();
    private CLinkedListPtr<CEfecto> m_Efectos = new CLinkedListPtr<CEfecto>();
    private CLinkedListPtr<CCable> m_ListaCables = new CLinkedListPtr<CCable>();
    private CLinkedListPtr<CFachada> m_ListaFachadas = new CLinkedListPtr<CFachada>();
    private CLinkedListPtr<CParedGolpeable> m_ListaParedesGolpeables = new CLinkedListPtr<CParedGolpeable>();
    private CLinkedListPtr<CBala> m_Balas = new CLinkedListPtr<CBala>();
    private CLinkedListPtr<CExplosionLogica> m_Explosiones = new CLinkedListPtr<CExplosionLogica>();
    private CLinkedListPtr<CExplosionLogica> m_ExplosionesTemporales = new CLinkedListPtr<CExplosionLogica>();
    private CLinkedListPtrIterator<CCable> m_NodeCablesIt = new CLinkedListPtrIterator<CCable>();
    private CLinkedListPtrIterator<CBicho> m_bicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrIterator<CFocoLogico> m_Focos_Iter = new CLinkedListPtrIterator<CFocoLogico>();
    private CLinkedListPtrIterator<CBala> m_IteratorListaBalas = new CLinkedListPtrIterator<CBala>();
    private CLinkedListPtrIterator<CFachada> m_ListaFachadas_Itter = new CLinkedListPtrIterator<CFachada>();
    private CLinkedListPtrIterator<CFarola> m_Farolas_Iter = new CLinkedListPtrIterator<CFarola>();
    private CLinkedListPtrIterator<CVisualParticleSystem> m_Particulas_Iter = new CLinkedListPtrIterator<CVisualParticleSystem>();
    private CLinkedListPtrIterator<CEnte> m_Entes_Iter = new CLinkedListPtrIterator<CEnte>();
    private CLinkedListPtrIterator<CExplosionLogica> m_NodeExplosion_Iter = new CLinkedListPtrIterator<CExplosionLogica>();
    private CLinkedListPtrIterator<CEfecto> m_IteratorListaEfectos = new CLinkedListPtrIterator<CEfecto>();
    private CLinkedListPtrIterator<CArea> m_ListaAreas_Iter = new CLinkedListPtrIterator<CArea>();
    private CLinkedListPtr<CBicho> m_ListaBombas = new CLinkedListPtr<CBicho>();
    private CLinkedListPtr<CBicho> m_ListaMinasEnMapa = new CLinkedListPtr<CBicho>();
    private CLinkedListPtr<CBicho> m_ListaNoPermitenBombaCerca = new CLinkedListPtr<CBicho>();
    private bool[] m_aTiposBichoNoExplicados = new bool[131];
    private CLinkedListPtr<CDetectorExpl> m_DetectoresExplosion = new CLinkedListPtr<CDetectorExpl>();
    private CLinkedListPtrIterator<CDetectorExpl> m_DetectoresExplosion_Iter = new CLinkedListPtrIterator<CDetectorExpl>();
    private CLinkedListPtr<CFarola> m_Farolas = new CLinkedListPtr<CFarola>();
    private CLinkedListPtr<CFocoLogico> m_Focos = new CLinkedListPtr<CFocoLogico>();
    private CMundo.TDatLuzAmbiente m_DatosLuzAmbiente = new CMundo.TDatLuzAmbiente();
    private CLinkedListPtr<CZonaPuerta> m_ZonasPuerta = new CLinkedListPtr<CZonaPuerta>();
    private CLinkedListPtrIterator<CZonaPuerta> m_ZonasPuerta_Iter = new CLinkedListPtrIterator<CZonaPuerta>();
    private CLinkedListPtr<CChuminada> m_Chuminadas = new CLinkedListPtr<CChuminada>();
    private CLinkedListPtrIterator<CChuminada> m_Chuminadas_Iter = new CLinkedListPtrIterator<CChuminada>();
    private CLinkedListPtr<TZonaPeligrosa> m_ListaZonasPeligrosas = new CLinkedListPtr<TZonaPeligrosa>();
    private CAutoTransfers m_AutoTransfers = new CAutoTransfers();
    private CLinkedList<TVolColEspecial> m_ListaVolColisionEspecial = new CLinkedList<TVolColEspecial>();
    private CLinkedListPtrIterator<CDummy> m_CDummy_Iter = new CLinkedListPtrIterator<CDummy>();
    private CLinkedListPtrIterator<CParedGolpeable> m_CParedGolpeable_Iter = new CLinkedListPtrIterator<CParedGolpeable>();

    /// <summary>
    /// Only marks the world as not ready; all allocation and loading happens in InitPreLoad and the
    /// InitUpdate stages.
    /// </summary>
    public CMundo()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Delegates to End, so disposing a world that is not OK releases nothing.
    /// </summary>
    public void Dispose()
    {
        End();
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// The IsOk guard plus clearing m_bOk afterwards means LiberaVars runs once, and any later End
    /// or Dispose call does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Chooses between scenario-limited and full character execution. Example: a non-developer
    /// session on pass 2 of GetVueltaPartida runs only characters in the scenarios of interest; the
    /// same session on pass 0, or a developer session without limited execution, runs every
    /// character through EjecutaBichos.
    /// </summary>
    public void RunBichos()
    {
        if (!Globals.g_pPreferencias.GetDeveloper() || Globals.g_pPreferencias.EjecucionLimitadaPorEsc())
        {
            if (Globals.g_pJuego.GetVueltaPartida() > 0)
            {
                m_pGestorBichosPorEsc.EjecutaBichosEnEscInteresantes();
                return;
            }
        }
        EjecutaBichos();
    }

    /// <summary>
    /// One frame in three phases: an optional pre-update, the character step, and an optional
    /// post-update. The pre-update runs only when OriginalGame.OnGamestepPreUpdate returns true.
    /// RunBichos always runs. If OnGamestepPostUpdate returns false, the method returns right after
    /// the characters, so that frame also skips collision detection, deferred messages and the
    /// destruction of sentenced characters and entities.
    /// </summary>
    public void Run()
    {
        if (OriginalGame.OnGamestepPreUpdate())
        {
            // The two hash pools are emptied before this frame's visible characters and dummies
            // are added back at the end of the block, so the tables only ever hold current
            // entries.
            CHashBicho.GestorMemoriaExterno_Vacia();
            CHashBichoVisibles.GestorMemoriaExterno_Vacia();

            // Computed first because RunBichos and the selective collision pass later in the frame
            // both read this table.
            m_pGestorBichosPorEsc.CalculaTablaDeEscenariosDeInteres();
            m_pPreCalcVistas.PreCalcFlagsEscenarios(m_BichosVisibles);
            // The visibility flags are written into m_pabEscenariosVisibles in place.
            CalculaTablaDeEscenariosVisibles(m_pabEscenariosVisibles);
            CAnimador.Run_General();

            if (m_pZonasAlarma != null)
            {
                m_pZonasAlarma.Run();
            }
            if (m_pLanzadorGranadas != null)
            {
                m_pLanzadorGranadas.Run();
            }

            m_pGestorEscenarios.Run();
            m_pSonidosLogicos.Run();
            // Runs after m_pSonidosLogicos.Run so the hearing precalculation sees this frame's
            // active sounds.
            m_pPreCalcOido.PreCalcDatosEscenarios(m_pSonidosLogicos.GetListaSonidosActivos());
            m_pSonidosFisicos.Run();
            m_pGestorRastros.Run();
            EjecutaTodosCables();
            RevisaZonasConBichos();

            // Each focus gets its pre-run before characters execute; the matching Run calls come
            // after the character step.
            for (LinkedListNode<CFocoLogico> foco = m_Focos.realList.First; foco != null; foco = foco.Next)
            {
                foco.Value.PreRunBichosYDummys();
            }

            if (vista_comp.IsOk())
            {
                vista_comp.PreRun();
            }

            Add_HashBichosVisibles_BichosVisibles();
            Add_HashBichosVisibles_Dummys();
        }

        // Runs whether or not the pre-update hook allowed the block above.
        RunBichos();

        if (!OriginalGame.OnGamestepPostUpdate())
        {
            return;
        }

        if (vista_comp.IsOk())
        {
            vista_comp.PostRun();
        }

        // The post-update order matters: entities, particles, bullets and effects move first, then
        // collisions are checked against the updated state, and deferred messages are delivered
        // after the explosions are updated.
        m_pGestorReaccionAlemanes.Run();
        EjecutaEntes();
        EjecutaParticulas();
        EjecutaBalas();
        EjecutaEfectos();

        if (m_pGestorGruposScript != null)
        {
            m_pGestorGruposScript.Run();
        }
        if (m_pGestorParticulasIndependientes != null)
        {
            m_pGestorParticulasIndependientes.Run();
        }
        if (m_pIntendencia != null)
        {
            m_pIntendencia.Run();
        }
        if (m_pGestorSonidosAmbiente != null)
        {
            m_pGestorSonidosAmbiente.Run();
        }
        Run_ZonasPuerta();
        if (m_pGestorParedesRotas != null)
        {
            m_pGestorParedesRotas.Run();
        }
        if (m_pGestorScriptsEventos != null)
        {
            m_pGestorScriptsEventos.Run();
        }

        // Collisions are tested only in scenarios marked in the table computed at the start of the
        // frame.
        m_pDetectorColisiones.DetectaColisionesDeManeraSelectiva(m_pGestorBichosPorEsc.GetTablaEscenariosDeInteres());
        ActualizaExplosiones();
        ReparteMensajesDiferidos();

        // The witness and informer only run when an informer exists. The next character that has
        // seen the player is shown permanently at NORMAL priority, and when the preference allows
        // German views, the informer is pointed at the player's current interesting character.
        if (m_pChivato != null)
        {
            if (m_pTestigoVistas != null)
            {
                m_pTestigoVistas.Run();
                CBicho qui = m_pTestigoVistas.GetSiguienteQueTeHaVisto();
                if (qui != null && m_pGestorInfoUtilPlayer != null)
                {
                    m_pGestorInfoUtilPlayer.VerPermanentementeIncondicionalmente(qui, CGestorInfoUtilPlayer.TPrioridad.NORMAL);
                }
            }
            if (Globals.g_pPreferencias.GetPermiteVistaAlemanes())
            {
                CBicho aQuienMeEstoyChivando = m_pGestorInfoUtilPlayer.GetBichoInteresante();
                m_pChivato.ChivateDe(aQuienMeEstoyChivando);
                m_pChivato.Run();
            }
        }

        // Walks the active dummies by linked node and skips null entries.
        for (LinkedListNode<CDummy> aux = m_ListaDummysActivos.realList.First; aux != null; aux = aux.Next)
        {
            CDummy guapi = aux.Value;
            if (guapi != null)
            {
                guapi.Run();
            }
        }

        //Huellas
        int numEscenarios = GetNumEscenariosMundoVisual();
        // Each visual scenario whose footprint manager exists and is initialised advances by one
        // step; the scenario count is read once before the loop.
        for (int i = 0; i < numEscenarios; i++)
        {
            CEscenarioMundoVisual emv = GetDescEscenario(i).GetEmv();

            if (emv.GetGestorHuellas() != null && emv.GetGestorHuellas().IsOk())
            {
                emv.GetGestorHuellas().Run(1);
            }
        }

        //Explosiones
        LinkedList<CDetectorExpl> detectorExpl = m_DetectoresExplosion.realList;
        LinkedListNode<CDetectorExpl> it = detectorExpl.First;
        // Removing while iterating: the next node is taken before Remove, so the walk continues.
        // Example: with detectors A, B and C where B finishes this frame, all three run and only B
        // leaves the list.
        while (it != null)
        {
            CDetectorExpl detectoresExplo = it.Value;
            detectoresExplo.Run();
            if (detectoresExplo.HaTerminado())
            {
                LinkedListNode<CDetectorExpl> aDeleterino = it;
                it = it.Next;
                detectorExpl.Remove(aDeleterino);
            }
            else
            {
                it = it.Next;
            }
        }

        // Focus Run calls pair with the PreRunBichosYDummys calls made before the character step.
        for (LinkedListNode<CFocoLogico> foco = m_Focos.realList.First; foco != null; foco = foco.Next)
        {
            foco.Value.Run();
        }

        if (GetMapaInvasion() != null)
        {
            GetMapaInvasion().Run();
        }

        Run_Chuminadas();
        m_pCreadorTramosPared.RecalculaTramos();

        if (m_pTrazaLaser != null)
        {
            m_pTrazaLaser.Run();
        }
        if (m_pGestorTrazasLaser != null)
        {
            m_pGestorTrazasLaser.Run();
        }

        // Sentenced characters and entities are destroyed only here, after every other step of the
        // frame has used them, and the Plus lists are refreshed after both removals.
        DestruyeBichosSentenciados();
        DestruyeEntesSentenciados();
        ActualizaListasPlus();

        EjecutaBichosFlasheables(false);
    }

    /// <summary>
    /// Same pre-update sequence as Run, but with no OnGamestepPreUpdate gate. It ends with the
    /// first half of character execution, and Run_Update2 must follow to finish the frame.
    /// </summary>
    public void Run_Update1() {
        CHashBicho.GestorMemoriaExterno_Vacia();
        CHashBichoVisibles.GestorMemoriaExterno_Vacia();

        m_pGestorBichosPorEsc.CalculaTablaDeEscenariosDeInteres();
        
        m_pPreCalcVistas.PreCalcFlagsEscenarios(m_BichosVisibles);
        CalculaTablaDeEscenariosVisibles(m_pabEscenariosVisibles);
        CAnimador.Run_General();
        
        if (m_pZonasAlarma != null) {
            m_pZonasAlarma.Run();
        }
        
        if (m_pLanzadorGranadas != null) {
            m_pLanzadorGranadas.Run();
        }

        m_pGestorEscenarios.Run();
        m_pSonidosLogicos.Run();
        m_pPreCalcOido.PreCalcDatosEscenarios(m_pSonidosLogicos.GetListaSonidosActivos());
            
        m_pSonidosFisicos.Run();
        
        m_pGestorRastros.Run();
        EjecutaTodosCables();
        
        RevisaZonasConBichos();
        
        for (LinkedListNode<CFocoLogico> foco = m_Focos.realList.First; foco != null; foco = foco.Next)
        {
            foco.Value.PreRunBichosYDummys();
        }

        if (vista_comp.IsOk()) {
            vista_comp.PreRun();
        }
        
        Add_HashBichosVisibles_BichosVisibles();
        Add_HashBichosVisibles_Dummys();

        // Same selection as RunBichos. The early return only skips EjecutaBichos_Update1, because
        // nothing else follows in this method.
        if (!Globals.g_pPreferencias.GetDeveloper() || Globals.g_pPreferencias.EjecucionLimitadaPorEsc())
        {
            if (Globals.g_pJuego.GetVueltaPartida() > 0)
            {
                m_pGestorBichosPorEsc.EjecutaBichosEnEscInteresantes_Update1();
                return;
            }
        }
        EjecutaBichos_Update1();
    }

    /// <summary>
    /// Second half of a split frame. The character selection is rewritten as if/else but gives the
    /// same result as RunBichos: the scenario-limited variant only when the preference check passes
    /// and GetVueltaPartida is above 0. What follows is Run's post-update sequence with no
    /// OnGamestepPostUpdate gate.
    /// </summary>
    public void Run_Update2()
    {
        if(!Globals.g_pPreferencias.GetDeveloper() || Globals.g_pPreferencias.EjecucionLimitadaPorEsc())
        {
            if(Globals.g_pJuego.GetVueltaPartida() > 0)
            {
                m_pGestorBichosPorEsc.EjecutaBichosEnEscInteresantes_Update2();
            }
            else
            {
                EjecutaBichos_Update2();
            }
        }
        else
        {
            EjecutaBichos_Update2();
        }


        //vista comp
        if(vista_comp.IsOk())
        {
            vista_comp.PostRun();
        }
        
        m_pGestorReaccionAlemanes.Run();
        EjecutaEntes();
        EjecutaParticulas();
        EjecutaBalas();
        EjecutaEfectos();
        
        if(m_pGestorGruposScript != null)
        {
            m_pGestorGruposScript.Run();
        }
        if(m_pGestorParticulasIndependientes != null)
        {
            m_pGestorParticulasIndependientes.Run();
        }
        if(m_pIntendencia != null)
        {
            m_pIntendencia.Run();
        }
        if(m_pGestorSonidosAmbiente != null)
        {
            m_pGestorSonidosAmbiente.Run();
        }
        Run_ZonasPuerta();
        if(m_pGestorParedesRotas != null)
        {
            m_pGestorParedesRotas.Run();
        }
        if(m_pGestorScriptsEventos != null)
        {
            m_pGestorScriptsEventos.Run();
        }

        m_pDetectorColisiones.DetectaColisionesDeManeraSelectiva(m_pGestorBichosPorEsc.GetTablaEscenariosDeInteres());
        ActualizaExplosiones();
        ReparteMensajesDiferidos();

        if (m_pChivato != null)
        {
            if (m_pTestigoVistas != null)
            {
                m_pTestigoVistas.Run();
                var qui = m_pTestigoVistas.GetSiguienteQueTeHaVisto();
                if (qui != null && m_pGestorInfoUtilPlayer != null)
                {
                    m_pGestorInfoUtilPlayer.VerPermanentementeIncondicionalmente(qui, CGestorInfoUtilPlayer.TPrioridad.NORMAL);
                }
            }
            if (Globals.g_pPreferencias.GetPermiteVistaAlemanes())
            {
                var aQuienMeEstoyChivando = m_pGestorInfoUtilPlayer.GetBichoInteresante();
                m_pChivato.ChivateDe(aQuienMeEstoyChivando);
                m_pChivato.Run();
            }
        }
        
        // Uses index access instead of a node walk; Size is read again on every iteration.
        for (int i = 0; i < m_ListaDummysActivos.Size(); i++)
        {
            CDummy guapi = m_ListaDummysActivos.Get(i);
            if (guapi != null)
            {
                guapi.Run();
            }
        }

        //Huellas
        for (int i = 0; i < GetNumEscenariosMundoVisual(); i++)
        {
            CEscenarioMundoVisual emv = GetDescEscenario(i).GetEmv();

            if (emv.GetGestorHuellas() != null && emv.GetGestorHuellas().IsOk())
            {
                emv.GetGestorHuellas().Run(1);
            }
        }

        //Explosiones
        LinkedList<CDetectorExpl> detectorExpl = m_DetectoresExplosion.realList;
        // Same removal-while-iterating pattern as in Run: the next node is saved before a finished
        // detector is removed.
        var it = detectorExpl.First;
        while (it != null)
        {
            CDetectorExpl detectoresExplo = it.Value;
            detectoresExplo.Run();
            if (detectoresExplo.HaTerminado())
            {
                var aDeleterino = it;
                it = it.Next;
                detectorExpl.Remove(aDeleterino);
            }else
            {
                it = it.Next;
            }
        }

        // Runs every focus by index, pairing with the pre-run done in Run_Update1.
        for (int i = 0; i < m_Focos.Size(); i++)
        {
            m_Focos.Get(i).Run();
        }

        if (GetMapaInvasion() != null)
        {
            GetMapaInvasion().Run();
        }

        Run_Chuminadas();
        m_pCreadorTramosPared.RecalculaTramos();

        if (m_pTrazaLaser != null)
        {
            m_pTrazaLaser.Run();
        }
        if (m_pGestorTrazasLaser != null)
        {
            m_pGestorTrazasLaser.Run();
        }
        
        // As in Run, destruction comes last so no earlier step of the frame touches a destroyed
        // object.
        DestruyeBichosSentenciados();
        DestruyeEntesSentenciados();
        ActualizaListasPlus();

        EjecutaBichosFlasheables(false);
    }

    /// <summary>
    /// Must be called before the first InitUpdate. It keeps both data blocks and the directory for
    /// the stages, resets variables with BorraVars, and creates managers that later stages
    /// initialise: the ladders, transfers and sector changers in stage 0, and the per-scenario
    /// character manager in stage 3. It always returns 0. Stages 1 and 2 accept a null base block.
    /// </summary>
    public int InitPreLoad(CMsb pMsb_Mis, CMsb pMsb_Bas, string pszDirectorio)
    {
        m_pMsb_Mis = pMsb_Mis;
        m_pMsb_Bas = pMsb_Bas;
        m_pszDirectorio = pszDirectorio;
        BorraVars();
        m_fRadioColisionMina = -10000f;
        m_pSonidosFisicos = new CGestorSonidosFisicos();
        m_pGestorEscalas = new CGestorEscalas();
        m_pGestorAccesosEscalas = new CGestorAccesosEscalas();
        m_pGestorTransfers = new CGestorTransfers();
        m_pCambiaSectores = new CCambiaSectores();
        m_pGestorRastros = new CGestorRastros();
        m_pModifDatPostInit = new CModifDatPostInit();
        m_pGestorBichosPorEsc = new CGestorBichosPorEsc();
        IdAliado.FinalizaTablaPunterosAliados();
        // Resetting the step, the finished flag and the character cursor lets a world be loaded
        // again from stage 0.
        m_initUpdateStep = 0;
        m_initUpdateHasFinished = false;
        m_InitBicho_index = 0;
        m_InitBocho_Count = 0;
        m_InitBicho_pMsbInterno = null;
        return 0;
    }

    public bool hasInitUpdateFinished()
    {
        return m_initUpdateHasFinished;
    }

    /// <summary>
    /// Runs one loading stage per call. The incoming RetVal is overwritten with 0, so the argument
    /// never matters. A stage returning 3 is repeated on the next call; any other value advances
    /// the step, including non-zero failures. Example: if stage 5 returns 3 twice and then 0, three
    /// calls are spent on it, the character cursor is reset, and the next call runs stage 6. Stage
    /// 13 sets the finished flag whatever it returns. Steps beyond 13 match no case and return 0.
    /// </summary>
    public int InitUpdate(int RetVal)
    {
        RetVal = 0;
        switch (m_initUpdateStep)
        {
            case 0:
                RetVal = Init_split0(RetVal);
                break;
            case 1:
                RetVal = Init_split1(RetVal);
                break;
            case 2:
                RetVal = Init_split2(RetVal);
                break;
            case 3:
                RetVal = Init_split3(RetVal);
                break;
            case 4:
                RetVal = Init_split4(RetVal);
                break;
            case 5:
                RetVal = Init_splitBichos(RetVal, m_pMsb_Mis, 0);
                if (RetVal == 0)
                {
                    m_InitBicho_index = 0;
                    m_InitBocho_Count = 0;
                    m_InitBicho_pMsbInterno = null;
                }
                break;
            case 6:
                // The same character routine runs over the base block, with 50 as its third
                // argument instead of 0.
                RetVal = Init_splitBichos(RetVal, m_pMsb_Bas, 50);
                break;
            case 7:
                RetVal = Init_split5(RetVal);
                break;
            case 8:
                RetVal = Init_split6(RetVal);
                break;
            case 9:
                RetVal = Init_split7(RetVal);
                break;
            case 10:
                RetVal = Init_split8(RetVal);
                break;
            case 11:
                RetVal = Init_split9(RetVal);
                break;
            case 12:
                RetVal = Init_split10(RetVal);
                break;
            case 13:
                RetVal = Init_split11(RetVal);
                m_initUpdateHasFinished = true;
                break;
        }
        // 3 is the only result that holds the stage counter in place.
        if (RetVal != 3)
        {
            m_initUpdateStep++;
        }
        return RetVal;
    }

    /// <summary>
    /// Always returns 0; the stages report progress through Globals.g_pBarraProgreso instead.
    /// </summary>
    public float InitGetPercentComplete()
    {
        return 0f;
    }

    /// <summary>
    /// Each sub-step runs only while RetVal is still 0, so the first failure skips the rest; the
    /// mission directory is copied whether or not an earlier sub-step failed. The parametric crowd
    /// file path is built from the PARAMETRICA_CHUSMA key, defaulting to
    /// DATA\PARAMETRICA\CHUSMA.DAT. If that file fails to load, the stage carries on with RetVal 0.
    /// When it loads, the block is unloaded right after params_ch.Init reads it.
    /// </summary>
    public int Init_split0(int RetVal)
    {
        UnityEngine.Debug.Log("[LoadGame] Split 0");
        if (RetVal == 0)
        {
            string szFichero = "DATA\\PARAMETRICA\\";
            string szParametrica = m_pMsb_Mis.FindKeyedStr("PARAMETRICA_CHUSMA", "CHUSMA.DAT");
            szFichero += szParametrica;
            CInfoCMsb pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(szFichero, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
            if (pInfoMsb != null)
            {
                params_ch.Init(pInfoMsb.GetMsb());
                Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
            }
        }
        if (RetVal == 0)
        {
            m_ListaChusmas = new CDynamicSet<CBicho>();
            if (m_ListaChusmas != null)
            {
                RetVal = m_ListaChusmas.Init(15);
            }
        }
        if (RetVal == 0)
        {
            RetVal = m_pModifDatPostInit.Init(m_pMsb_Mis.FindKey("MODIF_DAT_POST_INIT"));
        }
        if (RetVal == 0)
        {
            vista_comp.Init();
        }
        if (RetVal == 0)
        {
            // The global angle is halved with float division; for example, a parameter of 45 gives
            // SetGrados(22.5).
            int angulo = Globals.g_pParametrosGlobales.GetPorIndice_Int_ANGULO_BICHOS_INTERESANTES_CERCANOS;
            m_AngQuesitosBichosInteresantesCercanos.SetGrados(angulo / 2f);
        }
        if (RetVal == 0)
        {
            m_pCreadorTramosPared = new CCreadorTramosPared();
            if (m_pCreadorTramosPared != null)
            {
                RetVal = m_pCreadorTramosPared.Init();
            }
            else
            {
                RetVal = 1;
            }
        }
        m_acDirectorioMision = m_pszDirectorio;
        if (RetVal == 0)
        {
            RetVal = Init_DatosAnimacion();
        }
        if (RetVal == 0)
        {
            RetVal = m_pGestorEscalas.Init();
        }
        if (RetVal == 0)
        {
            RetVal = m_pGestorAccesosEscalas.Init();
        }
        if (RetVal == 0)
        {
            RetVal = m_pGestorTransfers.Init();
        }
        if (RetVal == 0)
        {
            RetVal = m_pCambiaSectores.Init();
        }
        if (RetVal == 0)
        {
            m_pCreadorNombresAutomatico = new CCreadorNombresAutomatico();
            RetVal = m_pCreadorNombresAutomatico.Init();
        }
        if (RetVal == 0)
        {
            // DATOS_LUZAMBIENTE is optional; when it is absent, RetVal stays 0 and the ambient
            // light data keeps its initial values.
            CMsb pMsbLuz = m_pMsb_Mis.FindKey("DATOS_LUZAMBIENTE");
            if (pMsbLuz != null)
            {
                RetVal = Init_DatosLuzAmbiente(pMsbLuz);
            }
        }
        return RetVal;
    }

    /// <summary>
    /// Reads the ENCOMBATE flag, which defaults to false, then builds only the sectors of the
    /// scenarios from the mission and base ESCENARIOS keys. A null base block passes a null key.
    /// The progress bar is set to 100 once the call returns, whatever its result.
    /// </summary>
    public int Init_split1(int RetVal)
    {
        if (RetVal == 0)
        {
            UnityEngine.Debug.Log("[LoadGame] Split 1");
            
            bool oneFingerIneedable = m_pMsb_Mis.FindKeyedBool("ENCOMBATE", false);
            m_bEnCombate = oneFingerIneedable;

            CMsb cMsbEscenariosMis = m_pMsb_Mis.FindKey("ESCENARIOS");
            CMsb cMsbEscenariosBas = m_pMsb_Bas != null ? m_pMsb_Bas.FindKey("ESCENARIOS") : null;
            CMsb cMsbEspecialEscenarios = m_pMsb_Mis.FindKey("ESPECIAL_ESCENARIOS");
            RetVal = Init_Escenarios_SoloSectores(cMsbEscenariosMis, cMsbEscenariosBas, m_pszDirectorio, cMsbEspecialEscenarios);
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.GP, 100);
        }
        return RetVal;
    }

    /// <summary>
    /// Second pass over the same ESCENARIOS and ESPECIAL_ESCENARIOS keys used by stage 1, this time
    /// with the scenario-specific progress index.
    /// </summary>
    public int Init_split2(int RetVal)
    {
        if (RetVal == 0)
        {
            UnityEngine.Debug.Log("[LoadGame] Split 2");
            Globals.g_pBarraProgreso.SetIndicePorDefecto(CBarraProgreso.InternalEnum.CM_ESCENARIOS);
            // The return value of Init_Escenarios becomes the RetVal of this step.
            RetVal = Init_Escenarios(m_pMsb_Mis.FindKey("ESCENARIOS"), m_pMsb_Bas != null ? m_pMsb_Bas.FindKey("ESCENARIOS") : null, m_pszDirectorio, m_pMsb_Mis.FindKey("ESPECIAL_ESCENARIOS"));
            Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_ESCENARIOS, 100);
        }
        return RetVal;
    }

    /// <summary>
    /// The per-scenario character manager is sized from m_pGestorEscenarios.GetCantEscenarios, so
    /// the scenario stages must have built that manager first. The ZONASFLOTANTES key is optional,
    /// and the stage returns 0 when it is missing.
    /// </summary>
    public int Init_split3(int RetVal)
    {
        UnityEngine.Debug.Log("[LoadGame] Split 3");
        if (RetVal == 0)
        {
            RetVal = m_pGestorBichosPorEsc.Init((uint)m_pGestorEscenarios.GetCantEscenarios());
        }

        if (RetVal == 0)
        {
            CMsb pMsb = m_pMsb_Mis.FindKey("ZONASFLOTANTES");
            if (pMsb != null)
            {
                RetVal = Init_ZonasFlotantes(pMsb);
            }
        }
        return RetVal;
    }
}
