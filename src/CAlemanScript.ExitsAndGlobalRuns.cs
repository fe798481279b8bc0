/*
 * Handles the German soldier's controller at the points where its behaviour changes: leaving a
 * script, patrol or invasion state, the one-time setup on its first run, and the per-tick dispatch
 * for each high-level mode. The exit handlers undo what the state they leave had set up, and they
 * return a result that can ask the caller to holster the weapon first. Run_Gl_Enfundar completes
 * that request later by running the reserved state once holstering finishes. Run_Gl_Inicio
 * resolves world references, sets the watch and target flags, and puts the character into its
 * first mode. The Run_Gl_ dispatchers then pick a per-state handler each tick, reading m_EstadoIn,
 * m_EstadoSc or m_EstadoIv.
 */
using UnityEngine;


public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Undoes what the current script state m_EstadoSc set up before it is left, clears that
    /// state's flags, and returns ASR_ENFUNDAR when a drawn weapon must be holstered first;
    /// otherwise it returns ASR_NORMAL. uFlags can suppress the holster request.
    /// </summary>
    CAlemanScript.TAlSaRet AlSalirDelEstado_Sc(CAlemanScript.TFlagAlSalir uFlags)
    {
        CAlemanScript.TAlSaRet eRetALS = CAlemanScript.TAlSaRet.ASR_NORMAL;
        switch (m_EstadoSc)
        {
        case CAlemanScript.TEstadoScript.STS_NULO:
        case CAlemanScript.TEstadoScript.STS_YENDO_A_POSICION:
        case CAlemanScript.TEstadoScript.STS_ASOMANDOSE:
        case CAlemanScript.TEstadoScript.STS_DEJANDO_DE_ASOMARSE:
        case CAlemanScript.TEstadoScript.STS_SIGUIENDO_RUTA:
        case CAlemanScript.TEstadoScript.STS_CAMBIANDO_ESTADO_LOGICO:
        case CAlemanScript.TEstadoScript.STS_FANTASMEANDO:
        case CAlemanScript.TEstadoScript.STS_ENCARANDO:
        case CAlemanScript.TEstadoScript.STS_APOSTANDOSE:
        case CAlemanScript.TEstadoScript.STS_LANZANDO_ANIMACION:
        {
            // For these simple script states the only cleanup is removing a sequence that was
            // marked for removal at the end. The mark is cleared afterwards so a later exit does
            // not remove it a second time.
            if (m_bQuitarAlFinalLAN)
            {
                QuitaSecuenciaAle();
                m_bQuitarAlFinalLAN = false;
            }
        }
        break;
        case CAlemanScript.TEstadoScript.STS_VIGIA_MIRANDO_POR_PRISMATICOS:
        {
            // The lookout goes back to the initial view type and drops its sequence only if one is
            // set, so leaving without a sequence is harmless.
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
            QuitaSecuenciaAleSiPuesta();
        }
        break;
        case CAlemanScript.TEstadoScript.STS_DISPARANDO_POS:
            // Sub-state exit handlers get SSTS_NULO as the target, so the active sub-state runs
            // its own cleanup before the main state is left. The character is then made pushable
            // again and the shooter returns to the long firing time.
            AlSalirDelSubEstadoActual_Sc_DisparandoPos(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            m_pBicho.SetApartable(true);
            m_pDisparador.SetTiempoDisparo(CTiemposDisparador.TTiempo.TM_LARGO);
            break;
        case CAlemanScript.TEstadoScript.STS_VIGILANDO_ZONA:
            AlSalirDelSubEstadoActual_Sc_VigilandoZona(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            m_pBicho.SetApartable(true);
            m_pDisparador.SetTiempoDisparo(CTiemposDisparador.TTiempo.TM_LARGO);
            break;
        case CAlemanScript.TEstadoScript.STS_CORTANDO_ALAMBRADA:
            // Wire cutting only needs its sub-state exit; it does not touch pushability or firing
            // time here.
            AlSalirDelSubEstadoActual_Sc_CortandoAlambrada(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            break;
        case CAlemanScript.TEstadoScript.STS_TORTURADOR:
            m_pBicho.SetApartable(true);
            QuitaSecuenciaAleSiPuesta();
            break;
        case CAlemanScript.TEstadoScript.STS_ALEMAN_EN_HABITACULO:
            AlSalirDelSubEstadoActual_Sc_AlemanEnHabitaculo(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            break;
        case CAlemanScript.TEstadoScript.STS_ENTRAR_EN_HABITACULO:
            AlSalirDelSubEstadoActual_Sc_EntrarEnHabitaculo(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            break;
        case CAlemanScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA:
            AlSalirDelSubEstadoActual_Sc_PonAnimCostumbrista(CAlemanScript.TSubEstadoScript.SSTS_NULO);
            // The costumbrista animation reference is cleared only after its sub-state exit has
            // run, since that exit may still need it.
            m_pAnimCostumbristaPAC = null;
            break;
        // The waiting state needs no cleanup of its own.
        case CAlemanScript.TEstadoScript.STS_ESPERANDO_PARA_CONTINUAR_SCRIPT:
            break;
        }

        // Clears the flags of the state being left. m_EstadoSc is still the old state at this
        // point, so callers must change it only after this method returns.
        UnSetFlagsDeEstado_Sc(m_EstadoSc);
        // Comprobamos si se ha de enfundar.
        if (((uFlags & CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA) == 0) && ((uFlags & CAlemanScript.TFlagAlSalir.FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT) == 0))
        {
            // Either suppress flag skips the check. Example: with uFlags 0 and a drawn weapon the
            // result becomes ASR_ENFUNDAR; with FL_ALS_NO_ENFUNDA set it stays ASR_NORMAL even
            // with the weapon drawn.
            if (m_pDisparador.TestArmaDesenfundada())
            {
                eRetALS = CAlemanScript.TAlSaRet.ASR_ENFUNDAR;
            }
        }
        // The result is compared against the enum's zero value. Only then is the character made
        // pushable here; when holstering is requested this step is left for later.
        if (eRetALS == 0)
        {
            m_pBicho.SetApartable(true);
        }
        return eRetALS;
    }
    
    /// <summary>
    /// Stops the movement manager for every patrol state before leaving. The switch on m_EstadoPa
    /// does no per-state work and eRetALS is never changed, so the character is made pushable on
    /// the zero-value check and ASR_NORMAL is returned.
    /// </summary>
    CAlemanScript.TAlSaRet AlSalirDelEstado_Pa(CAlemanScript.TFlagAlSalir uFlags)
    {
        CAlemanScript.TAlSaRet eRetALS = CAlemanScript.TAlSaRet.ASR_NORMAL;
        m_pGMov.Para();
        switch (m_EstadoPa)
        {
        case CAlemanScript.TEstadoPatru.STP_VOLVIENDO_A_ORIGEN:
            break;
        case CAlemanScript.TEstadoPatru.STP_EN_PUNTO_PATRULLA:
            break;
        case CAlemanScript.TEstadoPatru.STP_EN_PATRULLAJE:
            break;
        case CAlemanScript.TEstadoPatru.STP_QUIETO_EN_SITIO:
            break;
        }
        if (eRetALS == 0)
        {
            m_pBicho.SetApartable(true);
        }
        return eRetALS;
    }
    
    /// <summary>
    /// Turns off the option to ignore the senses' cover flag, then runs the invasion sub-state exit
    /// only for STV_INVADIENDO. It never requests holstering.
    /// </summary>
    CAlemanScript.TAlSaRet AlSalirDelEstado_Iv(CAlemanScript.TFlagAlSalir uFlagsuFlags)
    {
        CAlemanScript.TAlSaRet eRetALS = CAlemanScript.TAlSaRet.ASR_NORMAL;
        m_pSentidos.IgnoraFlagACubierto(false);
        switch (m_EstadoIv)
        {
        case CAlemanScript.TEstadoInvasion.STV_INVADIENDO:
            AlSalirDelSubEstadoActual_Iv_Invadiendo(CAlemanScript.TSubEstadoInvasion.SSTV_NULO);
            break;
        case CAlemanScript.TEstadoInvasion.STV_NULO:
            break;
        case CAlemanScript.TEstadoInvasion.STV_ESPERANDO_COMIENZO:
            break;
        }
        return eRetALS;
    }

    /// <summary>
    /// One-time setup on the first run. It sets the visibility flag and the bits on the watcher's
    /// array, configures head, firing time and trace type, and snaps to the named start position.
    /// It then picks the initial mode from m_ModoEspecialQueSoy, falling back to patrol, invasion
    /// or useless mode.
    /// </summary>
    private void Run_Gl_Inicio()
    {
        m_pBicho.GetFlagsVisibilidad().Set(0);
        CBitArray pFSeVigila = m_pVigilador.GetFlagsAQuienVeo();
        pFSeVigila.Set(1);
        pFSeVigila.Set(8);
        pFSeVigila.Set(2);
        pFSeVigila.Set(TIEMPO_SORPRESA_ATC);
        pFSeVigila.Set(21);
        pFSeVigila.Set(6);
        pFSeVigila.Set(14);
        pFSeVigila.Set(11);
        pFSeVigila.Set(12);
        pFSeVigila.Set(7);
        pFSeVigila.Set(15);
        pFSeVigila.Set(18);
        pFSeVigila.Set(17);
        pFSeVigila.Set(19);
        pFSeVigila.Set(27);
        pFSeVigila.Set(33);
        pFSeVigila.Set(9);
        pFSeVigila.Set(24);
        pFSeVigila.Set(26);
        pFSeVigila.Set(29);
        pFSeVigila.Set(37);
        pFSeVigila.Set(32);
        pFSeVigila.Set(38);
        pFSeVigila.Set(5);
        pFSeVigila.Set(40);
        pFSeVigila.Set(41);
        pFSeVigila.Set(42);
        // Bit 36 is added to the watched set only when the character's own flags have bit
        // 0x1000000 set.
        if (m_pBicho.GetFlags().IsSet(0x1000000u))
        {
            pFSeVigila.Set(36);
        }
        // bIniciado records whether a special-mode branch already chose a mode; the fallback below
        // runs only while it is false.
        bool bIniciado = false;
        m_pVigilador.SetCabezaLibre();
        m_pDisparador.SetMaxTiempoDisparo();
        m_pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_ALEMAN);
        m_pPosicionInicial = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(m_szPosPredefInicial);
        // When no predefined position matches m_szPosPredefInicial the lookup gives null and the
        // character keeps its current placement.
        if (m_pPosicionInicial != null)
        {
            m_pGMov.EnganchaAPosicionASaco(m_pPosicionInicial);
        }
        switch (m_ModoEspecialQueSoy)
        {
        case TModoEspecial.ME_VIGIA:
            // The lookout resolves its artillery partner by token and its cannon firing zone by
            // name, then enters the binoculars script state with -1.
            m_pBichoArtilleroDeVigia = Globals.g_pMundo.GetBichoPorToken(m_szTokenArtilleroDeVigia, true);
            m_nZonaDisparoCanon = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(m_szZonaDisparoCanon, true);
            PonEnEstado_Sc_VigiaMirandoPorPrismaticos(-1);
            bIniciado = true;
            break;
        case TModoEspecial.ME_TORTURADOR:
            // The torturer only resolves its victim and leaves bIniciado false, so it still goes
            // through the patrol or invasion fallback.
            m_pBichoAQuienTortura = Globals.g_pMundo.GetBichoPorToken(m_szTokenBichoTorturado, true);
            break;
        case TModoEspecial.ME_FRANCOTIRADOR:
            // The sniper starts with the pistol, sniper mode off and the initial view, and also
            // uses the fallback below.
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
            m_bModoFrancotiradorActivado = false;
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
            break;
        case TModoEspecial.ME_ARTILLERO:
            // The gunner takes the cabin it sits in as its cannon and records the cannon's
            // starting angle. The cabin is used directly, so this mode expects the character to
            // start inside one.
            m_pBichoCanonDeArtillero = m_pBicho.GetBichoHabitaculoEnElQueEsta();
            PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON);
            bIniciado = true;
            m_AnguloInicialCanonDeArtillero.Set(m_pBichoCanonDeArtillero.GetAngulo());
            break;
        case TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA:
            // The static-weapon driver uses the same cabin and angle setup, but it stores the
            // angle before entering its independent state.
            m_pBichoCanonDeArtillero = m_pBicho.GetBichoHabitaculoEnElQueEsta();
            m_AnguloInicialCanonDeArtillero.Set(m_pBichoCanonDeArtillero.GetAngulo());
            PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA);
            bIniciado = true;
            break;
        case TModoEspecial.ME_DORMILON:
            // The sleeper needs the cabin it is in as its bed. Without one, the special mode is
            // reset to ME_INDEFINIDO and the fallback below picks patrol or invasion.
            if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                m_pBichoCamaADD = m_pBicho.GetBichoHabitaculoEnElQueEsta();
                PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO);
                bIniciado = true;
            }            
            else
            {
                // error no debe de ir a dormir sin que haya una habitacion
                m_ModoEspecialQueSoy = TModoEspecial.ME_INDEFINIDO;
            }
            break;
        }
        // En caso de no estar ya iniciado lo iniciamos en modo patrulla
        // (o invasion dependiendo de la flag)
        if (!bIniciado)
        {
            // Without the invasion flag the character patrols. With it, invasion needs the world's
            // invasion map, which is initialised at node m_szNodoIniInvasion before entering
            // MINV_INIT; when there is no map, the useless mode is used.
            if (!m_bEmpiezaEnInvasion)
            {
                if (m_ModoEspecialQueSoy != TModoEspecial.ME_ARTILLERO)
                {
                    PonEnModo_Patrullando();
                    bIniciado = true;
                }

            }
            else
            {
                if (Globals.g_pMundo.GetMapaInvasion() != null)
                {
                    m_pInvasion.Init(Globals.g_pMundo.GetMapaInvasion(), m_szNodoIniInvasion);
                    PonEnModo_Invasion(CAlemanScript.TModoInvasion.MINV_INIT);
                    bIniciado = true;
                }
                else
                {
                    PonEnModo_Inutil();
                    bIniciado = true;
                }
            }
        }
        // Target bit 1 follows rank 3 and bit 4 follows whether the rifle is selected. Both are
        // evaluated after the mode setup, so a sniper who just switched to the pistol gets bit 4
        // false.
        m_pBicho.GetFlagsTarget().Actualizar(1u, m_pBicho.GetRango() == 3);
        m_pBicho.GetFlagsTarget().Actualizar(4u, m_pDisparador.GetTipoArmaSeleccionada() == IdArma.Val.ARMA_ALEMAN_FUSIL);
        for (int i = 0; i < m_nCantidadDeEventosRuta; i++)
        {
            // Registers this character with the intendencia once for each of the first
            // m_nCantidadDeEventosRuta entries of m_pnEventosRuta; a count of zero registers
            // nothing.
            Globals.g_pMundo.GetIntendencia().Registra(m_pnEventosRuta[i], m_pBicho);
        }
        if (m_bSoyBuzo)
        {
            SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_BUZO);
        }
        if (m_bFocoAsociado)
        {
            // Both the character and the light are looked up by the same token. If either is
            // missing, m_bFocoAsociado is cleared so later code sees no associated light.
            m_pBichoFoco = Globals.g_pMundo.GetBichoPorToken(m_TokenFoco.GetString(), true);
            m_pFoco = Globals.g_pMundo.GetFocoPorToken(m_TokenFoco.GetString());
            if (m_pBichoFoco != null && m_pFoco != null)
            {
                m_pBicho.SetFocoAsociado(m_pFoco);
            }
            else
            {
                m_bFocoAsociado = false;
            }
        }
        // Any non-zero grenade count selects the pistol. This runs after the target-flag update,
        // so with the rifle selected and 2 grenades bit 4 is set true and then the weapon becomes
        // the pistol.
        if (m_uNumGranadas != 0)
        {
            m_pDisparador.SeleccionaArmaTipo(IdArma.Val.ARMA_ALEMAN_PISTOLA);
        }
    }

    /// <summary>
    /// Calls the Run_In_ handler that matches m_EstadoIn each tick. A value with no case does
    /// nothing that tick; STI_DANDO_ALARMA maps to Run_In_DarAlarmaTarget.
    /// </summary>
    private void Run_Gl_Independiente()
    {
        switch (m_EstadoIn)
        {
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO:
            Run_In_Disparando();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_MATA:
            Run_In_DisparandoMata();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISTRAIDO:
            Run_In_Distraido();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO:
            Run_In_AtendiendoAlemanAtontado();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_VICTIMA:
            Run_In_AtendiendoVictima();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_CADAVER:
            Run_In_AtendiendoCadaver();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_QUIETO:
            Run_In_DisparandoQuieto();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB:
            Run_In_AtendiendoHab();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB_VACIO:
            Run_In_AtendiendoHabVacio();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PISADAS:
            Run_In_AtendiendoPisadas();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO:
            Run_In_AtendiendoYendoASonido();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO:
            Run_In_AtendiendoEncarandoSonido();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_SENUELO:
            Run_In_AtendiendoSenuelo();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO:
            Run_In_AtendiendoNino();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO_VISTO:
            Run_In_AtendiendoNinoVisto();
            break;

        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MISIONERO:
            Run_In_AtendiendoMisionero();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION:
            Run_In_AtendiendoExplosion();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_DISPARO:
            Run_In_AtendiendoDisparo();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA:
            Run_In_DisparandoVigia();
            break;
        case CAlemanScript.TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR:
            Run_In_DisparandoFrancotirador();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PERRO:
            Run_In_AtendiendoPerro();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_TABACO:
            Run_In_AtendiendoTabaco();
            break;
        case CAlemanScript.TEstadoIndep.STI_ARTILLERO_ESTANDO_EN_CANON:
            Run_In_ArtilleroEstandoEnCanon();
            break;
        case CAlemanScript.TEstadoIndep.STI_ARTILLERO_VOLVIENDO_A_CANON:
            Run_In_ArtilleroVolviendoACanon();
            break;
        case CAlemanScript.TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA:
            Run_In_ConductorArmaEstatica();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO:
            Run_In_AtendiendoEnemigoAgachado();
            break;
        case CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS:
            Run_In_FrancotiradorGotoPos();
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
            Run_In_GranaderoAtacaVentana();
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
            Run_In_GranaderoAtacaGrupo();
            break;
        case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS:
            Run_In_GranaderoAtacaPosDesdePos();
            break;
        case CAlemanScript.TEstadoIndep.STI_ALEMAN_IR_PUNTOS:
            Run_In_AlemanIrPuntos();
            break;
        case CAlemanScript.TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO:
            Run_In_AlemanDormilonDurmiendo();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL:
            Run_In_AtendiendoEnemigo_Facil();
            break;
        case CAlemanScript.TEstadoIndep.STI_DOSIS_DE_VENENO:
            Run_In_DosisDeVeneno();
            break;
        case CAlemanScript.TEstadoIndep.STI_CONTESTAR_EL_TELEFONO:
            Run_In_ContestarElTelefono();
            break;
        case CAlemanScript.TEstadoIndep.STI_COGER_BOTELLA_TINTORRO:
            Run_In_CogerBotellaTintorro();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATACAR_A_LECHES:
            Run_In_AtacarALeches();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_GARFIO:
            Run_In_AtendiendoGarfio();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MOLOTOV:
            Run_In_AtendiendoMolotov();
            break;
        case CAlemanScript.TEstadoIndep.STI_DANDO_ALARMA:
            Run_In_DarAlarmaTarget();
            break;
        case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_FOSO:
            Run_In_AtendiendoFoso();
            break;
        case CAlemanScript.TEstadoIndep.STI_ENCOGIENDO_HOMBROS:
            Run_In_EncogerHombros();
            break;
        }
    } 

    /// <summary>
    /// Calls the Run_Sc_ handler for m_EstadoSc. STS_NULO has no case and does nothing, and
    /// STS_SIGUIENDO_RUTA is run by Run_Sc_UsandoRuta.
    /// </summary>
    private void Run_Gl_Script()
    {
        switch (m_EstadoSc)
        {
        case CAlemanScript.TEstadoScript.STS_YENDO_A_POSICION:
            Run_Sc_YendoAPosicion();
            break;
        case CAlemanScript.TEstadoScript.STS_ESPERANDO:
            Run_Sc_Esperando();
            break;
        case CAlemanScript.TEstadoScript.STS_VIGIA_MIRANDO_POR_PRISMATICOS:
            Run_Sc_VigiaMirandoPorPrismaticos();
            break;
        case CAlemanScript.TEstadoScript.STS_DISPARANDO_POS:
            Run_Sc_DisparandoPos();
            break;
        case CAlemanScript.TEstadoScript.STS_ASOMANDOSE:
            Run_Sc_Asomandose();
            break;
        case CAlemanScript.TEstadoScript.STS_DEJANDO_DE_ASOMARSE:
            Run_Sc_DejandoDeAsomarse();
            break;
        case CAlemanScript.TEstadoScript.STS_SIGUIENDO_RUTA:
            Run_Sc_UsandoRuta();
            break;
        case CAlemanScript.TEstadoScript.STS_CAMBIANDO_ESTADO_LOGICO:
            Run_Sc_CambiandoEstadoLogico();
            break;
        case CAlemanScript.TEstadoScript.STS_FANTASMEANDO:
            Run_Sc_Fantasmeando();
            break;
        case CAlemanScript.TEstadoScript.STS_ENCARANDO:
            Run_Sc_Encarando();
            break;
        case CAlemanScript.TEstadoScript.STS_APOSTANDOSE:
            Run_Sc_Apostandose();
            break;
        case CAlemanScript.TEstadoScript.STS_LANZANDO_ANIMACION:
            Run_Sc_LanzandoAnimacion();
            break;
        case CAlemanScript.TEstadoScript.STS_ENGANCHANDO_A_POSICION:
            Run_Sc_EnganchandoAPosicion();
            break;
        case CAlemanScript.TEstadoScript.STS_VIGILANDO_ZONA:
            Run_Sc_VigilandoZona();
            break;
        case CAlemanScript.TEstadoScript.STS_TORTURADOR:
            Run_Sc_Torturador();
            break;
        case CAlemanScript.TEstadoScript.STS_YENDO_A_POS_PARA_RECONTINUAR_CON_SCRIPT:
            Run_Sc_YendoAPosParaRecontinuarConScript();
            break;
        case CAlemanScript.TEstadoScript.STS_CORTANDO_ALAMBRADA:
            Run_Sc_CortandoAlambrada(); 
            break;
        case CAlemanScript.TEstadoScript.STS_ALEMAN_EN_HABITACULO:
            Run_Sc_AlemanEnHabitaculo();
            break;
        case CAlemanScript.TEstadoScript.STS_ENTRAR_EN_HABITACULO:
            Run_Sc_EntrarEnHabitaculo();
            break;
        case CAlemanScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA:
            Run_Sc_PonAnimCostumbrista();
            break;
        case CAlemanScript.TEstadoScript.STS_ESPERANDO_PARA_CONTINUAR_SCRIPT:
            Run_Sc_EsperandoParaContinuar();
            break;
        }
    }

    private void Run_Gl_Invasion()
    {
        // A pending request to run the next operation takes the whole tick. The flag is cleared
        // before the call, so if EjecutaSiguienteOperacion raises it again it runs on the next
        // tick.
        if (m_bEjecutaSiguienteOperacion_EnProximoRun)
        {
            m_bEjecutaSiguienteOperacion_EnProximoRun = false;
            EjecutaSiguienteOperacion(true);
            return;
        }
        switch (m_EstadoIv)
        {
        case CAlemanScript.TEstadoInvasion.STV_INVADIENDO:
            Run_Iv_Invadiendo();
            break;
        }
    }
    
    /// <summary>
    /// Completes the ASR_ENFUNDAR path. While the shooter is holstering it waits; once holstering
    /// is complete it runs the state kept in reserve; in any other shooter state it does nothing.
    /// </summary>
    private void Run_Gl_Enfundar()
    {
        CGestorDisparador.TEstado state = m_pDisparador.GetEstado();
        if (state == CGestorDisparador.TEstado.ST_EJEC_ENFUNDA)
        {
            return;
        }
        if (state == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
        {
            EjecutaEstadoEnReserva();
        }
    } 
    
    private void Run_Gl_Deslumbrado()
    {
        // Each run uses up one tick. Example: with m_iTicksEnDeslumbrado at 3, three runs count it
        // down to 0 and the fourth calls VuelveAlScriptSiHay.
        if (m_iTicksEnDeslumbrado != 0)
        {
            m_iTicksEnDeslumbrado--;
            return;
        }
        VuelveAlScriptSiHay();
    }
    
    private void Run_Gl_Emborrachado()
    {
        // Works the same way as the dazzled countdown, using m_iTicksEnEmborrachado before
        // returning to the script if there is one.
        if (m_iTicksEnEmborrachado != 0)
        {
            m_iTicksEnEmborrachado--;
            return;
        }
        VuelveAlScriptSiHay();
    }

    private void IniciaAtentoAApostados()
    {
        // Switches to the view used while watching posted soldiers and starts the timer at
        // NUMTICKSATENTOAAPOSTADOS ticks.
        SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_ATENTO_APOSTADOS);
        m_iTimerAtentoAApostados = NUMTICKSATENTOAAPOSTADOS;
    }

    private void FinalizaAtentoAApostados()
    {
        // Sets the timer to -1 and restores the initial view, which undoes IniciaAtentoAApostados.
        m_iTimerAtentoAApostados = -1;
        SetTipoVista(CAlemanScript.TTipoVistaAlemanScript.VISTA_INICIAL);
    }

    private void EjecutaSiguienteLineaScript()
    {
        // The position is advanced before the line is run; the other order would run the current
        // line again. m_pSigueScript is used without a null check here, unlike in AvanzaScript.
        m_pSigueScript.AvanzarScript(m_pStScript);
        EjecutaLineaActualScript();
    }

    private bool AvanzaScript()
    {
        // Moves the script forward only when a script follower exists and SePuedeAvanzar allows
        // it. It does not run the new line.
        bool bAvanza = false;
        if (m_pSigueScript != null)
        {
            if (m_pSigueScript.SePuedeAvanzar())
            {
                m_pSigueScript.AvanzarScript(m_pStScript);
            }
        }
        return bAvanza;
    }
    
    private void EjecutaSiguienteLineaScript_EnSiguienteRun()
    {
        // Runs the next script line right away by calling EjecutaSiguienteLineaScript.
        EjecutaSiguienteLineaScript();
    }
}
