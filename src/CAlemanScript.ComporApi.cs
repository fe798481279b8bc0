/*
 * Sets up and drives one character's behaviour as a CCompor. Init reads a keyed configuration tree
 * (CMsb), builds the sub-components (watcher, shooter, death, movement manager, senses,
 * animation), sets bits in m_uFlags and copies timers from the global parameters. Run is called
 * each tick: it reads m_uFlags and m_EstadoGl, dispatches to one Run_Gl_* handler, then updates
 * the sub-components. Init must come before Run, because Run uses the objects Init creates. Init
 * calls End first, so calling Init again releases the previous setup before building a new one.
 */
using UnityEngine;
using Newtonsoft.Json;

public partial class CAlemanScript : CCompor
{
    //
    //																	API de CCompor
    //=================================================================|
    //****									Iniciar Compor											****

    /*--------------CAlemanScript::Init */
    public override int Init(CMsb pMsb)
    {
        // nRes is never changed, so Init returns 0 on every path that reaches the end.
        int nRes = 0;
        // End does nothing unless a previous Init set m_bOk, so a first Init skips LiberaVars and
        // a repeated Init releases the old state.
        End();
        BorraVars();
        m_PolyInAHV.Init(1);

        //***Inicializacion de m_pVigilador***
        m_pVigilador = new CVigilador();
        CMsb pMsbVigilador = pMsb.FindKey("VIGILADOR");
        m_pVigilador.Init(pMsbVigilador);

        //***Inicializacion de m_pDisparador***
        m_pDisparador = new CGestorDisparador();
        CMsb pMsbDisparador = pMsb.FindKey("DISPARADOR");
        m_pDisparador.Init(pMsbDisparador);

        //***Inicializacion de m_pMuerte***
        m_pMuerte = new CMuerte();
        CMsb pMsbMuerte = pMsb.FindKey("MUERTE");
        m_pMuerte.Init(pMsbMuerte, true);

        //***Inicializacion de m_nFlags***
        if (!pMsb.FindKeyedBool("QUEDARSE_EN_EL_SITIO", false))
        {
            // Both branches write bit 4, so its final value depends only on QUEDARSE_EN_EL_SITIO
            // and not on earlier flags: an absent key or false sets it, true clears it.
            m_uFlags |= 4u; // Ruta
        }
        else
        {
            m_uFlags &= ~4u;
        }

        // The default here is true, so a configuration without PUEDE_VOLVER_A_RUTA ends up with
        // bit 8 set.
        if (pMsb.FindKeyedBool("PUEDE_VOLVER_A_RUTA", true))
        {
            m_uFlags |= 8u; // Puede volver a ruta
        }
        else
        {
            m_uFlags &= ~8u;
        }


        if (pMsb.FindKeyedBool("NO_ESCANEAR", false))
        {
            m_uFlags |= 16u; // Si se le ha pedido no escanear, se añade añade esta flag.
        }
        else
        {
            m_uFlags &= ~16u; // Si se le ha pedido escanear, se quita esta flag.
        }
        // No hago caso relevante de esta flag (se lee en el compor de arma estática al hacer el pedimento de goto open).
        m_bConductorArmaEstatica_AtiendeSonidos = !pMsb.FindKeyedBool("NO_ESCUCHA_SONIDOS", false); // Por defecto está a true.

        // This only ever sets bit 2 and has no else branch. While the bit is set, Run returns
        // before the state machine runs.
        if (pMsb.FindKeyedBool("EMPIEZA_FANTASMA", false))
        {
            m_uFlags |= 2u; // Fantasma
            m_pBicho.SetFantasma(true);
        }

        m_szAniInicial = pMsb.FindKeyedStr("ANIMACION", "");

        //***Inicializacion de m_pSigueScript***
        m_pSigueScript = new CSigueScript();
        m_pSigueScript.Init();

        //***Inicializacion de ST_SCRIPT***
        m_pStScript = new TStScript();
        m_pStScript.bDisponibleParaScript = true;

        //***Inicializacion de m_pGestorAnimPeaton***
        m_pGestorAnimPeaton = new CGestorAnimPeaton();
        m_pGestorAnimPeaton.Init();

        //***Inicializacion de m_pSentidos***
        m_pSentidos = new CASSentidos();
        m_pSentidos.Init();

        //***Inicialización de  m_pGMov***
        CMsb pMsbGMov = pMsb.FindKey("GESTOR_MOVIMIENTO");
        m_pGMov = new CGestorMovimiento();
        m_pGMov.Init(pMsbGMov);

        //***Inicializacion de m_pInvasion***
        m_pInvasion = new CInvasion();
        m_pOpeAtenIvInv = new CInvasion.TOperacion();
        m_bEmpiezaEnInvasion = false;
        CMsb pMsbInvasion = pMsb.FindKey("INVASION");
        // The INVASION section being present is enough to mark the start in invasion, even if it
        // has no NODO_INICIAL; in that case the start node is the empty string.
        if (pMsbInvasion != null)
        {
            m_bEmpiezaEnInvasion = true;
            m_szNodoIniInvasion = pMsbInvasion.FindKeyedStr("NODO_INICIAL", "");
        }

        m_pRandom = new CRandom();
        m_szPosPredefInicial = pMsb.FindKeyedStr("POS_PREDEF_INICIAL", "");


        m_szToolTip = pMsb.FindKeyedStr("TOOLTIP", "");

        string pszEstadoLogicoInicial = pMsb.FindKeyedStr("POSTURA_INICIAL", "");
        m_EstadoLogicoInicial = CGestorEstadosLogicos.GetEstadoLogicoByStr(pszEstadoLogicoInicial);
        m_nTimer_Iv_EsperandoGMovHaFallado_ParGlobal = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ESPERA_GMOV_FALLADO_INV;

        //***Inicializacion de m_nCantidadDeEventosRuta y m_pnEventosRuta
        CMsb pMsbEventosRuta = pMsb.FindKey("EVENTOS_RUTA");
        // Without an EVENTOS_RUTA section, the count and the array keep their previous values.
        // With an empty section, the array is null and the loop does not run. With three entries,
        // a uint[3] is built and each entry's string is converted by Base.Str2Fli in order.
        if (pMsbEventosRuta != null)
        {
            m_nCantidadDeEventosRuta = pMsbEventosRuta.GetNumIndexed();
            m_pnEventosRuta = null;
            if (m_nCantidadDeEventosRuta != 0)
                m_pnEventosRuta = new uint[m_nCantidadDeEventosRuta];

            for (int i = 0; i < m_nCantidadDeEventosRuta; i++)
            {
                string pszEvento = pMsbEventosRuta.GetByIndex(i).GetStr();
                m_pnEventosRuta[i] = Base.Str2Fli(pszEvento);
            }
        }

        m_bSoyBuzo = (pMsb.FindKeyedBool("SOY_BUZO", false)) ? true : false;

        CMsb pMsbNumGranadas = pMsb.FindKey("NUM_GRANADAS");
        if (pMsbNumGranadas != null)
        {
            // The configured int is cast to uint. A value of 0 leaves m_uNumGranadas unchanged, so
            // only a non-zero NUM_GRANADAS overrides the current count.
            uint uMunicion = (uint)pMsbNumGranadas.GetInt();
            if (uMunicion != 0)
                m_uNumGranadas = uMunicion;
        }

        // The keys are tested in a fixed priority and the first true one wins. For example, if
        // both SOY_VIGIA and SOY_ARTILLERO are true, the result is ME_VIGIA. If none is true, the
        // mode is ME_INDEFINIDO.
        if (pMsb.FindKeyedBool("SOY_FRANCOTIRADOR", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_FRANCOTIRADOR;
        else if (pMsb.FindKeyedBool("SOY_VIGIA", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_VIGIA;
        else if (pMsb.FindKeyedBool("SOY_ARTILLERO", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_ARTILLERO;
        else if (pMsb.FindKeyedBool("SOY_TORTURADOR", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_TORTURADOR;
        else if (pMsb.FindKeyedBool("SOY_CONDUCTOR_ARMA_ESTATICA", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA;
        else if (pMsb.FindKeyedBool("SOY_UN_DORMILON", false) == true)
            m_ModoEspecialQueSoy = TModoEspecial.ME_DORMILON;
        else
            m_ModoEspecialQueSoy = TModoEspecial.ME_INDEFINIDO;

        // Only the lookout and torturer modes read extra keys; every other mode adds nothing here.
        switch (m_ModoEspecialQueSoy)
        {
            case TModoEspecial.ME_VIGIA:
                m_szTokenArtilleroDeVigia = pMsb.FindKeyedStr("ARTILLERO", "");
                m_szZonaDisparoCanon = pMsb.FindKeyedStr("ZONA_DISPARO_CANON", "");
                break;
            case TModoEspecial.ME_TORTURADOR:
                m_szTokenBichoTorturado = pMsb.FindKeyedStr("TORTURADO", "");
                break;
            case TModoEspecial.ME_ARTILLERO:
                break;
        }

        m_pParametrosVistaInicial = new CVigilador.TParametrosVista();
        // Takes a snapshot of the watcher's view parameters after its Init above, so the snapshot
        // reflects the VIGILADOR section.
        m_pVigilador.GetParametrosVista(m_pParametrosVistaInicial);

        // A special view is built only for the undefined mode, the sniper mode, or a diver. The
        // other modes leave m_pParametrosVistaEspecial as it was.
        if (m_ModoEspecialQueSoy == TModoEspecial.ME_INDEFINIDO || m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR || m_bSoyBuzo)
        {
            m_pParametrosVistaEspecial = new CVigilador.TParametrosVista();
            m_pParametrosVistaEspecial.AngAmplNormal.SetGrados(pMsb.FindKeyedInt("VISTA_ESPECIAL_ANG_DEG", DEFAULT_VISTA_ESPECIAL_ANG_DEG));
            m_pParametrosVistaEspecial.AngAmplAmpliada.Set(m_pParametrosVistaEspecial.AngAmplNormal);
            m_pParametrosVistaEspecial.AngAmplReducida.Set(m_pParametrosVistaEspecial.AngAmplNormal);
            // One configured distance is assigned to the normal, long and short ranges alike, so
            // the special view has a single range.
            m_pParametrosVistaEspecial.fRangoNormal = m_pParametrosVistaEspecial.fRangoLargo = m_pParametrosVistaEspecial.fRangoCorto = pMsb.FindKeyedInt("VISTA_ESPECIAL_DISTANCIA", DEFAULT_VISTA_ESPECIAL_DISTANCIA);
            m_pParametrosVistaEspecial.AngMaxBarrido.SetGrados(pMsb.FindKeyedFloat("VISTA_ESPECIAL_ANG_DEG_BARRIDO", DEFAULT_VISTA_ESPECIAL_ANG_DEG_MAX_BARRIDO_DEFECTO));
            m_pParametrosVistaEspecial.AngDeltaEscanear.SetGrados(pMsb.FindKeyedFloat("VISTA_ESPECIAL_ANG_DEG_VELOCIDAD_BARRIDO", DEFAULT_VISTA_ESPECIAL_ANG_DEG_MAX_BARRIDO_DEFECTO));
            m_pParametrosVistaEspecial.uSubTipoNormal = 0u;
            m_pParametrosVistaEspecial.uSubTipoEnfocada = 0u;
            m_pParametrosVistaEspecial.uSubTipoDesenfocada = 0u;
        }

        //
        // Parámetros globales
        //
        m_nTiempoSenuelo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_SENUELO;
        m_nTiempoTabaco = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_TABACO;
        m_nTiempoCadaver = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_CADAVER;
        m_nTiempoEnModoAtontadoFacil = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ATONTADO_FACIL;
        m_nTiempoEnModoAtontado = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ATONTADO;
        m_nTiempoEnModoEmpujado = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_EMPUJADO;
        m_nTiempoGolpePared = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_GOLPE_PARED;
        m_nTiempoEnFoso = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_EN_TRAMPA_FOSO;
        m_uParGlobalTicksApuntadoFijoDIS = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_APUNTANDO_FIJO;
        m_uParGlobalTicksParaCalma = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_PARA_LA_CALMA;

        // Easy difficulty doubles the calm time (for example, 300 ticks becomes 600). Hard
        // difficulty replaces it with TIEMPO_INFINITO_BEBIENDO. Any other level keeps the global
        // value.
        switch (Dificultad.GetNivelDificultadActual())
        {
            case Dificultad.ND_FACIL:
                m_uParGlobalTicksParaCalma *= 2;
                break;
            case Dificultad.ND_DIFICIL:
                m_uParGlobalTicksParaCalma = TIEMPO_INFINITO_BEBIENDO; // Infinito, si
                break;
        }

        m_uTicksEntreOstiasJaimito = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKSENTREGOLPESJAIMITO;
        m_fParGlobalMinDistLanzamientoGAG = Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIA_LANZAMIENTO_GRUPO;
        m_fParGlobalMinDistLanzamientoGAV = Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIA_LANZAMIENTO_VENTANA;

        m_Dist2Minima = Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIAGOLPEJAIMITO;
        // The distance is stored squared: a global value of 3 becomes 9.
        m_Dist2Minima *= m_Dist2Minima;


        m_bTengoLinterna = pMsb.FindKeyedBool("TENGO_LINTERNA", false);

        // A focus token is linked only when the key exists and its string is non-empty; otherwise
        // m_bFocoAsociado is left untouched.
        if (pMsb.FindKey("TOKEN_FOCO_ASOCIADO") != null)
        {
            string pTokenAsociar = pMsb.FindKeyedStr("TOKEN_FOCO_ASOCIADO", "");
            if (pTokenAsociar.Length > 0)
            {
                m_TokenFoco.SetString(pTokenAsociar);
                m_bFocoAsociado = true;
            }
        }

        m_bNoMirarAlPerro = (pMsb.FindKeyedBool("NO_MIRAR_AL_PERRO", false)) ? true : false;

        // The state machine in Run begins in STG_INICIO after every Init.
        m_EstadoGl = TEstadoGlobal.STG_INICIO;


        // Setting m_bOk marks the component as initialised. IsOk reports this flag, and End checks
        // it.
        m_bOk = true;
        m_InfoAlescript.Clear();
        return nRes;
    }
    
    /*--------------CAlemanScript::End */
    public override void End()
    {
        // Guards End so that LiberaVars runs at most once per successful Init, even if End is
        // called again.
        if (m_bOk == false)
            return;
        this.LiberaVars();
        m_bOk = false;
    }

    /*--------------CAlemanScript::IsOk */
    public override bool IsOk()
    {
        return m_bOk;
    }

    /*--------------CAlemanScript::Run */
    public override void Run()
    {
        // The test and trace routines run before the ghost check, so they run on ghost ticks too.
        RunTesteosVarios();

        RunTrazaNaranja();

        // A ghost skips everything below, including the sub-component updates and Run_Pegote.
        if ((m_uFlags & 2u) != 0)
            return; // No hago nada si soy fantasma.

        // Refreshes bits 2 and 8 of the target flags each tick, from the motor's movement
        // initiative and from whether the shooter is executing.
        m_pBicho.GetFlagsTarget().Actualizar(2u, m_pBicho.GetMotor().TengoIniciativaMovimiento());
        m_pBicho.GetFlagsTarget().Actualizar(8u, m_pDisparador.EstaEjecutando());
        m_pSentidos.Run();
        // SetNervioso is called on every tick where the senses report new nervousness, or once the
        // invasion behaviour has been entered, because that flag keeps the condition true.
        if (m_pSentidos.TestNerviosismoCreado() == true || m_bYaHeEntradoEnComportamientoInvasion == true)
            SetNervioso();

        // Si estoy herido me salgo de los posibles estados globales y paso a un estado muy especial:
        // STG_HERIDO
        if ((m_uFlags & 0x80000000u) != 0)
        {
            // Bit 0x80000000 takes priority over m_EstadoGl. The global state is not changed here,
            // so the state machine resumes from the same state once the bit clears.
            Run_Gl_Herido();
        }
        else
        {
            // A state with no case here runs no handler on that tick.
            switch (m_EstadoGl)
            {
                case TEstadoGlobal.STG_INICIO:
                    Run_Gl_Inicio();
                    break;

                case TEstadoGlobal.STG_INDEPENDIENTE:
                    Run_Gl_Independiente();
                    break;

                case TEstadoGlobal.STG_ENFUNDAR:
                    Run_Gl_Enfundar();
                    break;

                case TEstadoGlobal.STG_SCRIPT:
                    Run_Gl_Script();
                    break;

                case TEstadoGlobal.STG_INVASION:
                    Run_Gl_Invasion();
                    break;

                case TEstadoGlobal.STG_CAE_TRAMPA_CABLE:
                    Run_Gl_Cae_En_Trampa_Cable();
                    break;

                case TEstadoGlobal.STG_ATADO_Y_AMORDAZADO:
                    Run_Gl_AtadoYAmordazado();
                    break;

                case TEstadoGlobal.STG_MUERTO:
                    Run_Gl_Muerto();
                    break;

                case TEstadoGlobal.STG_EN_TRAMPA_FOSO:
                    Run_Gl_TrampaFoso();
                    break;

                case TEstadoGlobal.STG_DESLUMBRADO:
                    Run_Gl_Deslumbrado();
                    break;

                case TEstadoGlobal.STG_EMBORRACHADO:
                    Run_Gl_Emborrachado();
                    break;

                case TEstadoGlobal.STG_ATONTADO:
                    Run_Gl_Atontado();
                    break;

                case TEstadoGlobal.STG_HUYENDO_SIN_ROPA_O_SIN_ARMA:
                    Run_Gl_HuyendoSinRopaOSinArma();
                    break;

                case TEstadoGlobal.STG_EMPUJADO:
                    Run_Gl_Empujado();
                    break;

                case TEstadoGlobal.STG_HUYENDO_DE_ZONA_DE_ATROPELLO:
                    Run_Gl_HuyendoDeZonaDeAtropello();
                    break;

                case TEstadoGlobal.STG_PATRULLANDO:
                    Run_Gl_Patrullando();
                    break;

                case TEstadoGlobal.STG_CAMBIANDO_ARMA:
                    Run_Gl_CambiandoArma();
                    break;
            }
        }

        if (m_bTengoLinterna == true)
            this.Run_Linterna();

        // While bit 64 is set, the watcher, death, animation, shooter and movement updates are all
        // skipped for the tick.
        if ((m_uFlags & 64u) == 0)
        {
            // Counts ticks since the watcher last ran and hands the count to it. For example, if
            // the view update is not due for two ticks and then is due on the third, Run receives
            // 3 and the counter resets to 0.
            m_iTicksSinRunVigilador ++;
            if(Globals.g_pMundo.GetPreCalcVistas().HayQueMoverVistaBicho(m_pBicho) == true)
            {
                m_pVigilador.Run(m_iTicksSinRunVigilador);
                m_iTicksSinRunVigilador = 0;
            }

            // The death component runs both while the 0x80000000 bit is set and in the dead state.
            if ((m_uFlags & 0x80000000u) != 0 || m_EstadoGl == TEstadoGlobal.STG_MUERTO)
                m_pMuerte.Run();


            m_pGestorAnimPeaton.Run();
            // The shooter advances only when that bit is clear and it is already executing. In the
            // dead state it is stopped instead of advanced.
            if ((m_uFlags & 0x80000000u) == 0 && m_pDisparador.EstaEjecutando() == true)
            {
                if (m_EstadoGl == TEstadoGlobal.STG_MUERTO)
                    m_pDisparador.Para();
                else
                    m_pDisparador.Run();
            }

            // Movement is updated last in this block, after the state handler and the shooter for
            // this tick.
            m_pGMov.Run();
        }

        // Runs on every non-ghost tick, including ticks where bit 64 skipped the block above.
        Run_Pegote();
    }
    //																	FIN API de CCompor
    //=================================================================|
}
