public class CPatrullero : CCompor
{
    /// <summary>
    /// Bits of m_Flags. Each is a distinct power of two, so they combine with |: HasTerminadoOrden
    /// tests FL_CUMPLIDO | FL_FALLADO, which is 2 | 4 = 6, and is true when either bit is set.
    /// </summary>
    public const uint FL_HERIDO = 1;
    public const uint FL_CUMPLIDO = 2;
    public const uint FL_FALLADO = 4;
    public const uint FL_TARGET_RECIEN_ASIGNADO = 8;
    public const uint FL_EN_CASA = 16;
    public const uint FL_VISTA_INTERESANTE = 32;
    public const uint FL_TARGET_HA_CAMBIADO = 64;
    public const uint FL_TENGO_TARGET = 128;
    public const uint FL_DEBO_ESCANEAR_EN_SCRIPT = 256;
    public const uint FL_PRIMER_RUN = 512;
    public const uint FL_EN_ZONA_DE_ATROPELLO = 1024;
    
    /// <summary>
    /// Sequential values, not bits, for the tied-and-gagged sub-state kept in m_uEstadoAYA.
    /// PasaEstadoAYA moves between them, and RunAtadoYAmordazado advances each one when m_uTimerAYA
    /// reaches zero.
    /// </summary>
    public const uint EAYA_NULO = 0x0000;
    public const uint EAYA_SER_ATADO = 0x0001;
    public const uint EAYA_ESTAR_ATADO = 0x0002;
    public const uint EAYA_LEVANTANDOME = 0x0003;
    public const uint EAYA_MIRANDO_ALREDEDOR = 0x0004;

    /// <summary>
    /// Bits OR-ed into m_uFlagsAYA. FAYA_LEVANTATE_Y_ANDA is set by MSG_DEJAS_DE_ESTAR_ATONTADO and
    /// lets EAYA_ESTAR_ATADO move on to standing up; FAYA_TOCA_SONIDO makes the tie-up voice play
    /// once and is cleared after playing.
    /// </summary>
    public const uint FAYA_NULO = 0x0000;
    public const uint FAYA_LEVANTATE_Y_ANDA = 0x0001;
    public const uint FAYA_LEVANTANDOSE = 0x0002;
    public const uint FAYA_MIRANDO_ALREDEDOR = 0x0004;
    public const uint FAYA_TOCA_SONIDO = 0x0008;
    
    public const uint POSE_NULO = 0x0000;
    public const uint POSE_YENDO_A_PUNTO = 0x0001;
    public const uint POSE_ENCARANDO = 0x0002;
    public const uint POSE_ANIM = 0x0003;
    
    /// <summary>
    /// Volume passed to PlaySonidoFisicoPos for the alarm voice in LanzaAlarma and the recovery
    /// voice in RunAtontado.
    /// </summary>
    public const float VOLUMEN_SONIDO = 0.8f;
    /// <summary>
    /// Squared-distance thresholds passed to EstoyCercaDeTarget: 1500 is reached at about 38.7
    /// units (38.7 squared is about 1500) and 900 at exactly 30 units. DIST2_DETENCION ends a DETEN
    /// approach; DIST2_ATENDER_HERIDO decides when to stop and face a wounded target.
    /// </summary>
    public const float DIST2_DETENCION = 1500.0f;
    public const float DIST2_ATENDER_HERIDO = 900.0f;

    public const uint TICKS_PARPADEO_MUERTOS = 50;

    /// <summary>
    /// Values are matched by MandaOrdenAlVigilador after casting a uint, so ordinal 0 is
    /// VIG_NINGUNA, 1 is VIG_ESCANEO and so on. VIG_NINGUNA and any value outside the list select
    /// no case and do nothing.
    /// </summary>
    public enum TOrdenVigilador
    {
        VIG_NINGUNA,
        VIG_ESCANEO,
        VIG_TARGET,
        VIG_POSICION,
        VIG_POSICION2,
        VIG_FRENTE,
        VIG_SCRIPT,
        VIG_ACTIVA,
        VIG_INACTIVA,
        VIG_LADOS,
        VIG_ALREDEDOR,
        VIG_DISTRAIDO
    }

    /// <summary>
    /// States of the main machine held in m_Estado. Run maps each value to its RunXxx method; the
    /// five states checked in EnEstadoAutonomo keep running even after FL_CUMPLIDO is set and do
    /// not report to the patrol entity.
    /// </summary>
    private enum TEstado
    {
        ST_Nulo,
        ST_YendoAPunto,
        ST_YendoATarget,
        ST_YendoAPuntoEnFormacion,
        ST_PasandoPorTransfer,
        ST_YendoAPuntoParaEncarar,
        ST_Entrando,
        ST_Saliendo,
        ST_CambiandoPostura,
        ST_MirandoAlrededor,
        ST_EncarandoPosicion,
        ST_MirandoAliadoFacil,
        ST_EncarandoAngulo,
        ST_Buscando,
        ST_Pateando,
        ST_EchandoBulla,
        ST_Esperando,
        ST_HaciendoseInvisible,
        ST_HaciendoseVisible,
        ST_Cogiendo,
        ST_ActivandoLaCache,
        ST_ApuntandoQuieto,
        ST_ApuntandoEmparrado,
        ST_ApuntandoEncarando,
        ST_ApuntandoFijo,
        ST_ApuntandoEncarandoParaIr,
        ST_ApuntandoYendo,
        ST_ApuntandoMirandoAlrededor,
        ST_DisparandoEncarando,
        ST_DisparandoFijo,
        ST_DisparandoYendoLaBala,
        ST_DisparandoEncarandoParaIr,
        ST_DisparandoYendo,
        ST_DisparandoMirandoAlrededor,
        ST_DeteniendoYendo,
        ST_EsperandoOrdenes,
        ST_Distraido,
        ST_AtendiendoHerido,
        ST_Enfundando,
        ST_ComprobandoCadaver,
        ST_DandoAlarma,
        ST_DisparandoFogueo,
        ST_Fantasma,
        ST_DejandoDeSerFantasma,
        ST_Muerto,
        ST_EnPoseCostumbrista,
        ST_HuyendoSinRopaOSinArma,
        ST_VolviendoALaPatrulla,
        ST_AtadoYAmordazado,
        ST_Atontado,
        ST_Tropezado
    }

    /// <summary>
    /// Stages of ST_Atontado, held in m_NextAtontadoStage. A value names the stage RunAtontado will
    /// act on; most stages wait for m_iTimerAtontado to fall to zero, then play a sequence, reload
    /// the timer from its frame count and name the following stage.
    /// </summary>
    private enum TAtontadoStage
    {
        ATN_DE_PIE,
        ATN_ARRODILLADO,
        ATN_TUMBADO,
        ATN_ESTAR_ATONTADO,
        ATN_LEVANTANDOSE,
        ATN_PREPARA_SORPRENDIDO,
        ATN_MIRANDO_SORPRENDIDO,
        ATN_FIN
    }

    /// <summary>
    /// Only marks the object as not ready; the managers are set up later by Init, Attach and
    /// LigaEntePatrulla.
    /// </summary>
    public CPatrullero()
    {
        m_bOk = (false);
    }

    /// <summary>
    /// Resets every field with BorraVars, then initialises the base class and each manager from its
    /// named key in pMsb. Each step runs only while iRes is still RET_OK, so the first failure
    /// skips the rest and its code is returned. The stun durations, initial state and FL_PRIMER_RUN
    /// are set whatever the result, and m_bOk is true only when the whole chain succeeded.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        End();

        int iRes = Base.RET_OK;

        iRes = base.Init(pMsb);

        if (iRes == Base.RET_OK) iRes = m_Vigilador.Init(pMsb.FindKey("VIGILADOR"));
        if (iRes == Base.RET_OK) iRes = m_Muerte.Init(pMsb.FindKey("MUERTE"), true);
        if (iRes == Base.RET_OK) iRes = m_Disparador.Init(pMsb.FindKey("DISPARADOR"));
        if (iRes == Base.RET_OK) iRes = m_GestorAnimPeaton.Init();
        if (iRes == Base.RET_OK) iRes = m_GestorMovimiento.Init(pMsb.FindKey("GESTOR_MOVIMIENTO"));
        if (iRes == Base.RET_OK) iRes = m_GestorPegotes.Init();

        // These durations are later added to m_iTimerAtontado in the ATN_ESTAR_ATONTADO stage.
        // BorraVars zeroes them, so they have to be read here after it, and Serialise restores
        // them when loading.
        m_nTiempoEnModoAtontadoFacil = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ATONTADO_FACIL;
        m_nTiempoEnModoAtontado = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ATONTADO;
        m_nTiempoEnModoEmpujado = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_EMPUJADO;

        // Set directly without EntraEnEsperandoOrdenes, so FL_CUMPLIDO is not set yet;
        // RunEsperandoOrdenes does nothing, so the state simply waits for the first Manda.
        m_Estado = (TEstado.ST_EsperandoOrdenes);

        // Defers the visibility and watcher setup to the first Run, where RunEspecialInicio
        // performs it and clears this bit, so it happens once.
        GetFlags().Set(FL_PRIMER_RUN);

        // Seeds m_Random, which supplies the random extra stun ticks in RunAtontado and the choice
        // between Anim1 and Anim2 in RunEnPoseCostumbrista.
        m_Random.Init("MANABLOW");

        m_bOk = (iRes == Base.RET_OK);

        if (!m_bOk)
        {
            LiberaVars();
        }

        return iRes;
    }

    public override void End()
    {
        LiberaVars();
        m_bOk = (false);
    }

    /// <summary>
    /// One tick. The managers run first, then the base class, then the flags and senses are pushed
    /// to the patrol entity, and only then the special modes or the state method act on what the
    /// managers produced this tick.
    /// </summary>
    public override void Run()
    {
        // Rebuilt from nothing each tick: bit 1 is always set and bit 2 only when a weapon is
        // selected. With GetTipoArmaSeleccionada returning TPB_NINGUNO uFlags ends as 1, with any
        // other weapon as 3.
        m_InfoAlescript.Clear();
        m_InfoAlescript.uIdArma = (uint)m_Disparador.GetTipoArmaSeleccionada();
        m_InfoAlescript.uFlags |= 1u;
        if (m_InfoAlescript.uIdArma != (uint)TipoBicho.TPB_NINGUNO)
        {
            m_InfoAlescript.uFlags |= 2u;
        }
        
        if (GetFlags().IsSet(FL_PRIMER_RUN))
        {
            RunEspecialInicio();
        }

        m_Muerte.Run();
        m_Disparador.Run();
        m_GestorAnimPeaton.Run();
        // The watcher is not run while fleeing a run-over zone.
        if (!GetFlags().IsSet(FL_EN_ZONA_DE_ATROPELLO))
        {
            m_Vigilador.Run(1);
        }
        m_GestorPegotes.Run();
        m_GestorMovimiento.Run();

        base.Run();

        // During attack orders the intuited target position is refreshed every tick;
        // GiraHaciaTargetIntuido and GetDescPosPersecucion read it when the target is out of
        // sight.
        if (esOrdenDeAtaque(m_Orden))
        {
            m_PosTargetIntuida.Intuye(GetpTarget());
        }

        // A collided target recorded by MSG_COLISION_DINAMICA lasts only until the next Run clears
        // it here.
        m_pBichoTargetColisionado = null;

        // Autonomous states are detached from the patrol, so they neither pick up its cursor and
        // bicho flags nor report what they see and hear.
        if (!EnEstadoAutonomo())
        {
            // EstablecerFlags also clears FL_TARGET_RECIEN_ASIGNADO and FL_TARGET_HA_CAMBIADO, so
            // those bits set by OrdenHaCambiado live until the next non-autonomous tick.
            EstablecerFlags();
            NotificarSentidos();
        }
        
        // Priority is wounded first, then the run-over zone, then the state machine. The state
        // method runs only while FL_CUMPLIDO is clear, except for autonomous states: once a patrol
        // state finishes, its RunXxx stops being called until a new order clears the bit.
        if (GetFlags().IsSet(FL_HERIDO))
        {
            RunEspecialHerido();
        }
        else if (GetFlags().IsSet(FL_EN_ZONA_DE_ATROPELLO))
        {
            RunEspecialEnZonaDeAtropello();
        }
        else if (!HasCumplidoOrden() || EnEstadoAutonomo())
        {
            switch (m_Estado)
            {
                case TEstado.ST_Nulo:
                    RunNulo();
                    break;
                case TEstado.ST_YendoAPunto:
                    RunYendoAPunto();
                    break;
                case TEstado.ST_YendoATarget:
                    RunYendoATarget();
                    break;
                case TEstado.ST_YendoAPuntoEnFormacion:
                    RunYendoAPuntoEnFormacion();
                    break;
                case TEstado.ST_PasandoPorTransfer:
                    RunPasandoPorTransfer();
                    break;
                case TEstado.ST_YendoAPuntoParaEncarar:
                    RunYendoAPuntoParaEncarar();
                    break;
                case TEstado.ST_Entrando:
                    RunEntrando();
                    break;
                case TEstado.ST_Saliendo:
                    RunSaliendo();
                    break;
                case TEstado.ST_CambiandoPostura:
                    RunCambiandoPostura();
                    break;
                case TEstado.ST_MirandoAlrededor:
                    RunMirandoAlrededor();
                    break;
                case TEstado.ST_EncarandoPosicion:
                    RunEncarandoPosicion();
                    break;
                case TEstado.ST_MirandoAliadoFacil:
                    RunMirandoAliadoFacil();
                    break;
                case TEstado.ST_EncarandoAngulo:
                    RunEncarandoAngulo();
                    break;
                case TEstado.ST_Buscando:
                    RunBuscando();
                    break;
                case TEstado.ST_Pateando:
                    RunPateando();
                    break;
                case TEstado.ST_EchandoBulla:
                    RunEchandoBulla();
                    break;
                case TEstado.ST_Esperando:
                    RunEsperando();
                    break;
                case TEstado.ST_HaciendoseInvisible:
                    RunHaciendoseInvisible();
                    break;
                case TEstado.ST_HaciendoseVisible:
                    RunHaciendoseVisible();
                    break;
                case TEstado.ST_Cogiendo:
                    RunCogiendo();
                    break;
                case TEstado.ST_ActivandoLaCache:
                    RunActivandoLaCache();
                    break;
                case TEstado.ST_ApuntandoQuieto:
                    RunApuntandoQuieto();
                    break;
                case TEstado.ST_ApuntandoEmparrado:
                    RunApuntandoEmparrado();
                    break;
                case TEstado.ST_ApuntandoEncarando:
                    RunApuntandoEncarando();
                    break;
                case TEstado.ST_ApuntandoFijo:
                    RunApuntandoFijo();
                    break;
                case TEstado.ST_ApuntandoEncarandoParaIr:
                    RunApuntandoEncarandoParaIr();
                    break;
                case TEstado.ST_ApuntandoYendo:
                    RunApuntandoYendo();
                    break;
                case TEstado.ST_ApuntandoMirandoAlrededor:
                    RunApuntandoMirandoAlrededor();
                    break;
                case TEstado.ST_DisparandoEncarando:
                    RunDisparandoEncarando();
                    break;
                case TEstado.ST_DisparandoFijo:
                    RunDisparandoFijo();
                    break;
                case TEstado.ST_DisparandoYendoLaBala:
                    RunDisparandoYendoLaBala();
                    break;
                case TEstado.ST_DisparandoEncarandoParaIr:
                    RunDisparandoEncarandoParaIr();
                    break;
                case TEstado.ST_DisparandoYendo:
                    RunDisparandoYendo();
                    break;
                case TEstado.ST_DisparandoMirandoAlrededor:
                    RunDisparandoMirandoAlrededor();
                    break;
                case TEstado.ST_DeteniendoYendo:
                    RunDeteniendoYendo();
                    break;
                case TEstado.ST_EsperandoOrdenes:
                    RunEsperandoOrdenes();
                    break;
                case TEstado.ST_Distraido:
                    RunDistraido();
                    break;
                case TEstado.ST_AtendiendoHerido:
                    RunAtendiendoHerido();
                    break;
                case TEstado.ST_Enfundando:
                    RunEnfundando();
                    break;
                case TEstado.ST_ComprobandoCadaver:
                    RunComprobandoCadaver();
                    break;
                case TEstado.ST_DandoAlarma:
                    RunDandoAlarma();
                    break;
                case TEstado.ST_DisparandoFogueo:
                    RunDisparandoFogueo();
                    break;
                case TEstado.ST_Fantasma:
                    RunFantasma();
                    break;
                case TEstado.ST_DejandoDeSerFantasma:
                    RunDejandoDeSerFantasma();
                    break;
                case TEstado.ST_Muerto:
                    RunMuerto();
                    break;
                case TEstado.ST_EnPoseCostumbrista:
                    RunEnPoseCostumbrista();
                    break;
                case TEstado.ST_HuyendoSinRopaOSinArma:
                    RunHuyendoSinRopaOSinArma();
                    break;
                case TEstado.ST_VolviendoALaPatrulla:
                    RunVolviendoALaPatrulla();
                    break;
                case TEstado.ST_AtadoYAmordazado:
                    RunAtadoYAmordazado();
                    break;
                case TEstado.ST_Atontado:
                    RunAtontado();
                    break;
                case TEstado.ST_Tropezado:
                    RunTropezado();
                    break;
            }
        }
    }

    /// <summary>
    /// Each case casts objParam directly to the type that message carries (CBicho, TMsgImpacto,
    /// TDescriptorPosicion and so on), so senders must pass exactly that type. Handled cases decide
    /// for themselves whether to forward; the default case forwards everything unknown to the
    /// patrol entity.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        // Only MSG_HAS_SIDO_EXAMINADO_POR_UN_ALEMAN reads param; for every other payload type the
        // as cast just yields null.
        MsgTypeContainer param = objParam as MsgTypeContainer;
        
   	    bool bReenviarAEntePatrulla = false;

        var tmens = (TMensaje)(iMensaje);
        switch (tmens)
        {
            // Being picked up, dragged or released is passed to m_Muerte when the bicho is dead or
            // dying; otherwise the bicho's animation is hooked to the carrier given in objParam.
            case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
            {
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_Muerte.RecibeMensaje(iMensaje, objParam);
                }
                else
                {
                    m_pBicho.Anim_Engancha((CBicho)(objParam));
                }
                break;
            }
            // On release a living bicho also plays sequence 709 and, when FL_DESNUDO is set,
            // SetDatosDesnudo records the drop point as the place to report and resets the list of
            // those coming to look.
            case TMensaje.MSG_DEJO_DE_LLEVARTE:
            {
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_Muerte.RecibeMensaje(iMensaje, objParam);
                }
                else
                {
                    m_pBicho.Anim_Engancha((CBicho)(objParam));
                    m_GestorAnimPeaton.PonSecuencia(709);
                    SetDatosDesnudo(m_pBicho.GetDescPos_INSTANCE());
                }
                break;
            }
            case TMensaje.MSG_TE_COJO_PARA_ARRASTRARTE:
            {
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_Muerte.RecibeMensaje(iMensaje, objParam);
                }
                else
                {
                    m_pBicho.Anim_Engancha((CBicho)(objParam));
                }
                break;
            }
            case TMensaje.MSG_DEJO_DE_ARRASTRARTE:
            {
                if (m_pBicho.EstaMuertoOMuriendo())
                {
                    m_Muerte.RecibeMensaje(iMensaje, objParam);
                }
                else
                {
                    m_pBicho.Anim_Engancha((CBicho)(objParam));
                    m_GestorAnimPeaton.PonSecuencia(709);
                    SetDatosDesnudo(m_pBicho.GetDescPos_INSTANCE());
                }
                break;
            }
            // A living bicho leaves a non-autonomous state and enters wounded mode; in an
            // autonomous state it keeps m_Estado but still gets the wounded handling, which takes
            // priority in Run. The biting morsa is remembered even when already dead.
            case TMensaje.MSG_ERES_IMPACTADO:
            {
                if (!m_pBicho.EstaMuertoOMuriendo()) 
                {
                    if (!EnEstadoAutonomo()) 
                    {
                        SalDelEstadoActual();
                    }
                    PonEnEstadoEspecialHerido((TMsgImpacto)(objParam));
                }

                TMsgImpacto msg = (TMsgImpacto)(objParam);                
                if (msg.pBicho !=null && msg.pBicho.GetTipoBicho() == TipoBicho.TPB_MORSA) 
                {
                    m_pUltimaMorsaQueMeMordio = msg.pBicho;
                }

                break;
            }
            // Leaves the current state and, unless autonomous, tells the patrol entity that this
            // bicho died.
            case TMensaje.MSG_CALAVERA:
            {
                SalDelEstadoActual();
                if (m_pEntePatrulla!=null && !EnEstadoAutonomo()) 
                {
                    m_pEntePatrulla.MsgMeHeMuerto(m_pBicho);
                }
                break;
            }
            // Fills the caller's message. While wounded it reports the last impact source as a
            // bicho or dummy, or ST_NINGUNO. Otherwise it reports the target only if that target's
            // bicho has a sector: ST_ApuntandoFijo gives an aiming state, ST_DisparandoFijo and
            // ST_DisparandoYendoLaBala a shooting state, anything else ST_NINGUNO. When no branch
            // matches, msg is left as the caller sent it.
            case TMensaje.MSG_DIME_LO_QUE_HACES:
            {
                TMsgDimeLoQueHaces msg = (TMsgDimeLoQueHaces)(objParam);

                if (GetFlags().IsSet(CPatrullero.FL_HERIDO) && m_UltTargetImpacto.EsBicho())
                {
                    msg.Estado = (TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO);
                    msg.BichoVisto.CopyFrom(m_UltTargetImpacto.GetBichoVisto());
                }
                else if (GetFlags().IsSet(CPatrullero.FL_HERIDO) && m_UltTargetImpacto.EsDummy())
                {
                    msg.Estado = (TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY);
                    msg.DummyVisto.CopyFrom(m_UltTargetImpacto.GetDummyVisto());
                }
                else if (GetFlags().IsSet(CPatrullero.FL_HERIDO))
                {
                    msg.Estado = (TMsgDimeLoQueHaces.TEstado.ST_NINGUNO);
                }
                else if (GetpTarget().EsBicho() && GetpTarget().GetBichoVisto().GetBicho().GetSector() != null)
                {
                    msg.BichoVisto.CopyFrom(GetpTarget().GetBichoVisto());
                    msg.Estado = (TMsgDimeLoQueHaces.TEstado)((m_Estado == TEstado.ST_ApuntandoFijo) ? TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_BICHO :
                        (m_Estado == TEstado.ST_DisparandoFijo) ? TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO :
                        (m_Estado == TEstado.ST_DisparandoYendoLaBala) ? TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO :
                        TMsgDimeLoQueHaces.TEstado.ST_NINGUNO);
                }
                else if (GetpTarget().EsDummy() && GetpTarget().GetDummyVisto().GetDummy().GetBicho().GetSector() != null)
                {
                    msg.DummyVisto.CopyFrom(GetpTarget().GetDummyVisto());
                    msg.Estado = (TMsgDimeLoQueHaces.TEstado)((m_Estado == TEstado.ST_ApuntandoFijo) ? TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_DUMMY :
                        (m_Estado == TEstado.ST_DisparandoFijo) ? TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY :
                        (m_Estado == TEstado.ST_DisparandoYendoLaBala) ? TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY :
                        TMsgDimeLoQueHaces.TEstado.ST_NINGUNO);
                }

                break;
            }
            // Stored so MSG_COLISION_DINAMICA can tell a collision with the stalker apart and not
            // forward it.
            case TMensaje.MSG_TE_ACECHO_SIGILOSO:
            {
                m_pBichoQueMeAcecha = (CBicho)(objParam);
                break;
            }
            case TMensaje.MSG_DEJO_DE_ACECHARTE_SIGILOSO:
            {
                m_pBichoQueMeAcecha = (CBicho)null;
                break;
            }

            // During an attack order, bumping into a bicho whose initial bando is TBA_ALEMAN that
            // is the current target or stands in front of us records it and refreshes the intuited
            // target position. Every collision except one with the stalker is forwarded to the
            // patrol entity.
            case TMensaje.MSG_COLISION_DINAMICA:
	        {
		        CBicho pBicho = (CBicho)(objParam);
		        if (esOrdenDeAtaque(m_Orden) 
		            && pBicho.GetTipoBandoInicial() == (uint)(TipoBando.TBA_ALEMAN))
		        {
                    if (GetBichoTarget() == pBicho 
                        || Misc.BichoEstaDelanteDeBicho(pBicho, m_pBicho)) 
                    {
                        m_pBichoTargetColisionado = pBicho;
                        m_PosTargetIntuida.Intuye(GetpTarget());
                    }
                }
		
                bReenviarAEntePatrulla = (m_pBichoQueMeAcecha != pBicho);

		        break;
	        }

            // Ignored while on a ladder or dead or dying. objParam carries the point to run to,
            // and PonEnEstadoEspecialEnZonaDeAtropello itself ignores repeats while the zone flag
            // is still set.
            case TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO:
            {
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO &&
                    m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_COGIENDO_ESCALA &&
                    m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA &&
                    !m_pBicho.EstaMuertoOMuriendo())
                {
                    PonEnEstadoEspecialEnZonaDeAtropello(((TDescriptorPosicion)(objParam)).Posicion);
                }
                break;
            }

            // Takes the object out of the world lists selected by mask 8 before dropping it at the
            // bicho's position, sector and scene; if the drop fails the object is left where it
            // was.
            case TMensaje.MSG_SUELTA_LA_PUTA_BOMBA:
	        {
		        CBicho pBicho = (CBicho)(objParam);

                // Sacamos al objeto de cualquier lista existente.
		        Globals.g_pMundo.SacaBichoDeListas(pBicho, 8u, true);
	
		        // Sacar el objeto de nuestro inventario dejandolo bajo nuestros pies ;-)
		        if (m_pBicho.GetContenedor().SacaBichoEnPos(pBicho, m_pBicho.GetPos(),
		            m_pBicho.GetSector(), m_pBicho.m_nEscenario) != Base.RET_OK) 
                {
                    // Si no se ha podido sacar pues se queda donde está.
                }	

                break;
	        }

            // Being stunned, pushed and gassed all enter ST_Atontado. The only difference is
            // m_bEmpujado, which picks the 64x animations and the push duration. All three are
            // ignored while tied, as EntraEnAtontado does nothing then.
            case TMensaje.MSG_ERES_ATONTADO:
	        {
                // Los atadiller no se pueden atontar.
                if (m_Estado != TEstado.ST_AtadoYAmordazado) 
                {
                    m_bEmpujado = false;
		            SalDelEstadoActual();
                    // EntraEnAtontado reads m_Estado to detect ST_Tropezado and a stun during
                    // ATN_LEVANTANDOSE, so m_Estado must be assigned only after it. The same order
                    // is used for MSG_TE_EMPUJO and MSG_ERES_GASEADO below.
                    EntraEnAtontado();
                    m_Estado = TEstado.ST_Atontado;
                }
		        break;
            }

            case TMensaje.MSG_TE_EMPUJO:
	        {
                if (m_Estado != TEstado.ST_AtadoYAmordazado) 
                {
                    m_bEmpujado = true;
                    SalDelEstadoActual();
                    EntraEnAtontado();
                    m_Estado = TEstado.ST_Atontado;
                }
		        break;
            }

            case TMensaje.MSG_ERES_GASEADO:
	        {
                if (m_Estado != TEstado.ST_AtadoYAmordazado) 
                {
                    m_bEmpujado = false;
		            SalDelEstadoActual();
                    EntraEnAtontado();
                    m_Estado = TEstado.ST_Atontado;
                }
		        break;
            }
            
            // The exit runs while m_Estado is still ST_Atontado, so SalDelEstadoActual clears the
            // stun sequence and restores the normal notebook colour before the tied state paints
            // its own.
            case TMensaje.MSG_ERES_ATADO_Y_AMORDAZADO:
            {
                // Si estamos atontados nos pueden atar y amordazar.
                if (m_Estado == TEstado.ST_Atontado) // Sólo estamos atontados aquí.
                {
                    SalDelModoAtontado();
                    SalDelEstadoActual();
                    EntraEnAtadoYAmordazado();
                    m_Estado = TEstado.ST_AtadoYAmordazado;
                }
                break;
            }
            
            // The sender, when given, is appended to m_ListaAlemanesEnCaminoATP, which later stops
            // that bicho from being told again to come and look. A tied bicho is released and gets
            // FAYA_LEVANTATE_Y_ANDA, so it stands up once its current timer runs out; a stunned
            // one gets a shortened recovery through SalDelModoAtontado.
            case TMensaje.MSG_DEJAS_DE_ESTAR_ATONTADO:
            {
                // Si quien te pega agüenado/atado/amordazado es un bicho (en vez del escenario) ese bicho se considera tu
                // atacante y si tienes orden de atacar irás a por él.
                CBicho pBicho = (CBicho)(objParam);
                if (pBicho != null)
                {
                    m_ListaAlemanesEnCaminoATP.InsUltimo(pBicho);
                }
                
                if (m_Estado == TEstado.ST_AtadoYAmordazado)
                {
                    SalDelModoAtadoYAmordazado();
                    m_uFlagsAYA |= FAYA_LEVANTATE_Y_ANDA;
                }
                else if (m_Estado == TEstado.ST_Atontado)
                {
                    SalDelModoAtontado();
                }
                break;
            }

            case TMensaje.MSG_TE_QUITO_UNIFORME:
            {                
                // The animation file depends on state: the sack file when dead and corpses are
                // hidden, otherwise a file per language flag. With neither language flag the empty
                // name is passed on as is.
                string szNombreAnim = "";

                if (!m_Muerte.GetMostrarCadaveres() && m_pBicho.EstaMuerto())
                {
                    szNombreAnim = "sacodesnudo.ani";
                }
                else if (m_pBicho.GetHabloEnAleman())
                {
                    szNombreAnim = "desnudo.ani";
                }
                else if (m_pBicho.GetHabloEnJapones())
                {
                    szNombreAnim = "DesnudoJapo.ani";
                }
                
                m_pBicho.Anim_CargaFicheroAni(szNombreAnim);

                m_pBicho.GetFlags().Set(CBicho.TFlags.FL_DESNUDO);

                m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_TIO_EN_PELOTAS);

                SetDatosDesnudo(m_pBicho.GetDescPos_INSTANCE());

                break;
            }

            // A generic suit is handled like MSG_TE_QUITO_UNIFORME. Any other item whose cogible
            // flags have the FL_EN_CASA bit set removes the weapon node, marks the bicho
            // FL_DESARMADO and tells the shooter.
            case TMensaje.MSG_TE_QUITO_BICHO:
            {
                CBicho pBicho = (CBicho)(objParam);

                if (pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)
                {                
                    string szNombreAnim = "";

                    if (!m_Muerte.GetMostrarCadaveres() && m_pBicho.EstaMuerto())
                    {
                        szNombreAnim = "sacodesnudo.ani";
                    }
                    else if (m_pBicho.GetHabloEnAleman())
                    {
                        szNombreAnim = "desnudo.ani";
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        szNombreAnim = "DesnudoJapo.ani";
                    }

                    m_pBicho.Anim_CargaFicheroAni(szNombreAnim);

                    m_pBicho.GetFlags().Set(CBicho.TFlags.FL_DESNUDO);

                    m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_TIO_EN_PELOTAS);

                    SetDatosDesnudo(m_pBicho.GetDescPos_INSTANCE());
                }
                else if (pBicho.GetFlagsCogible().IsSet(CPatrullero.FL_EN_CASA))
                {
                    // Se ha quitado la pistola de casa. :-o
                    m_pBicho.QuitaNodoArma();
                    m_pBicho.GetFlags().Set(CBicho.TFlags.FL_DESARMADO);
                    m_Disparador.RecibeMensaje(iMensaje, objParam);
                }
                break;
            }

            // Only a naked bicho answers. Every reply is marked processed, but at most 3 distinct
            // askers get F_DEBES_ATENDER: the first gets uNumAlemanesAtendiendo 1, the third 3,
            // and a fourth, or any asker already in the list, gets only F_MSJ_PROCESADO.
            case TMensaje.MSG_DIME_DONDE_TE_DESPELOTARON:
            {
                if (m_pBicho != null && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DESNUDO))
                {
                    TINFO_TIO_EN_PELOTAS pITEP = (TINFO_TIO_EN_PELOTAS)(objParam);
                    if (pITEP != null)
                    {
                        pITEP.uFlags = TINFO_TIO_EN_PELOTAS.F_MSJ_PROCESADO;
                        if (m_uNumAlemanesMeHanVistoATP < 3
                            && !m_ListaAlemanesEnCaminoATP.EstaInsertado(pITEP.pAlemanQueTeHaVisto))
                        {
                            m_uNumAlemanesMeHanVistoATP++;
                            m_ListaAlemanesEnCaminoATP.InsUltimo(pITEP.pAlemanQueTeHaVisto);
                            pITEP.uFlags |= TINFO_TIO_EN_PELOTAS.F_DEBES_ATENDER;
                            pITEP.descPosDondeOcurrio.CopyFrom(m_descPosDondeMeQuitaronElUniforme);
                            pITEP.uNumAlemanesAtendiendo = m_uNumAlemanesMeHanVistoATP;
                        }
                    }
                }
                break;
            }

            // Tripping on a grapple cable happens only while running; a walking bicho just
            // forwards the message to the patrol entity.
            case TMensaje.MSG_TROPEZADO_CON_CABLE_GARFIO:
            {
                if (m_pBicho.GetMotor().EstaCorriendo())
                {
                    m_bEmpujado = false;
                    SalDelEstadoActual();
                    EntraEnTropezado();
                    m_Estado = TEstado.ST_Tropezado;
                }
                else
                {
                    bReenviarAEntePatrulla = true;
                }
                break;
            }

            case TMensaje.MSG_TROPIEZAS_CONMIGO:
            {
                m_bEmpujado = false;
                SalDelEstadoActual();
                EntraEnTropezado();
                m_Estado = TEstado.ST_Tropezado;
                break;
            }

            // Death here skips the wounded sequence: the bicho enters ST_Muerto, leaves the world
            // lists for mask 511 and stops being drawn.
            case TMensaje.MSG_TE_ME_CAES_DENTRO_Y_MUERES:
            {
                SalDelEstadoActual();
                EntraEnMuerto();
                m_Estado = TEstado.ST_Muerto;
                // Ya no tiene que tratarse como uno más en las listas del mundo.
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 511u, true);
                m_pBicho.SetPintable(false);
                break;
            }
            // Clears all visibility flags and takes the bicho out of the lists for mask 447.
            // param.m_int is the blink length; RunMuerto fades the model over that many ticks, but
            // only while m_Estado is ST_Muerto.
            case TMensaje.MSG_HAS_SIDO_EXAMINADO_POR_UN_ALEMAN:
            {
                // Para bichos que pueden ser examinados cuando ya no están vivos, pero siguen en la 
                // escena, por ejemplo la rata del geriatrico.
                // Para que aparezca como examinado.
                m_pBicho.GetFlagsVisibilidad().ClearAll();
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 447u, true);

                m_iNumTicksAParpadear = param.m_int;
                m_iNumTicksParpadeando = param.m_int;
                break;
            }
            default:
            {
                bReenviarAEntePatrulla = true;
                break;
            }
        }

        // Forwarding is skipped while autonomous, so an autonomous bicho never sends messages to
        // its patrol entity from here.
        if (bReenviarAEntePatrulla && m_pEntePatrulla!=null && !EnEstadoAutonomo())
        {
            m_pEntePatrulla.RecibeMensaje(iMensaje, objParam);
        }
    }
    
    /// <summary>
    /// Restores every field to its reset value: no patrol, no state, empty flags, blink counters -1
    /// meaning not blinking, and bEstoyEnLaPatrulla true. Init and Serialise when reading call it
    /// first, and both then fill the fields again.
    /// </summary>
    public void BorraVars()
    {
       m_pEntePatrulla=null;
       m_pBichoQueMeAcecha=null;
       m_pBichoTargetViejo=null;
       m_pBichoTargetColisionado=null;
       m_pUltimaMorsaQueMeMordio=null;
       m_pBichoACoger=null;
       m_Estado = TEstado.ST_Nulo;
       m_UltTargetImpacto.BorraVars();
       GetFlags().ClearAll();
       m_uFlagsListas = 0;
       m_NextAtontadoStage = TAtontadoStage.ATN_FIN;
       m_iTimerAtontado = 0;
       m_bEmpujado = false;
       m_nTiempoEnModoAtontado = 0;
       m_nTiempoEnModoAtontadoFacil = 0;
       m_nTiempoEnModoEmpujado = 0;
       m_uEstadoAYA = 0;
       m_uFlagsAYA = 0;
       m_uTimerAYA = 0;
       bEstoyEnLaPatrulla = true;
       m_ListaAlemanesEnCaminoATP.Init();
       m_descPosDondeMeQuitaronElUniforme.DP_NULL();
       m_uNumAlemanesMeHanVistoATP = 0;
       m_uEstadoCostumbrista = 0;
       m_bCacheActivada = false;
       m_bSaliendoDeAtontado = false;
       m_iNumTicksAParpadear = -1;
       m_iNumTicksParpadeando = -1;
       m_InfoAlescript.Clear();
    }
    
    /// <summary>
    /// Release hook called by End and by a failed Init.
    /// </summary>
    public void LiberaVars()
    {
    }

    /// <summary>
    /// Attaches the base class and each manager to the bicho, then links them: watcher and death to
    /// the movement manager, movement to the shooter. Steps stop at the first failure, and any
    /// failure returns 1 instead of the failing code; the trace type and sound preload still run.
    /// The shooter itself is attached later in LigaEntePatrulla.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int iRes = Base.RET_OK;

        if (iRes == Base.RET_OK) iRes = base.Attach(pBicho);
        if (iRes == Base.RET_OK) iRes = m_Muerte.Attach(pBicho);
        if (iRes == Base.RET_OK) iRes = m_GestorMovimiento.Attach(pBicho);
        if (iRes == Base.RET_OK) iRes = m_GestorAnimPeaton.Attach(m_pBicho);
        if (iRes == Base.RET_OK) iRes = m_Vigilador.Attach(pBicho);
        if (iRes == Base.RET_OK) iRes = m_Vigilador.LigaGestorMovimiento(m_GestorMovimiento);
        if (iRes == Base.RET_OK) iRes = m_Muerte.LigaGestorMovimiento(m_GestorMovimiento);
        if (iRes == Base.RET_OK) iRes = m_GestorPegotes.Attach(pBicho);
        if (iRes == Base.RET_OK) iRes = m_GestorMovimiento.LigaDisparador(m_Disparador);

        pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_ALEMAN);

        // Preload del sonido de aleman para evitar hiccup.
        if (m_pBicho.GetHabloEnAleman())
        {
            PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'L', 'A', 'R'));
        }
        else if (m_pBicho.GetHabloEnJapones())
        {
            PrimSonidos.PreloadSonido(Base.STR2FLI('J', 'P', 'A', 'L'));
        }

        if (iRes != Base.RET_OK)
        {
            return 1;
        }
        return Base.RET_OK;
    }

    /// <summary>
    /// Stores the patrol entity and, when needed, creates a starting uniform. It then sets the
    /// language, tooltip, rank and Gestapo sight from the appearance description of the patrol's
    /// animation name, and finally creates the inventory weapon and attaches the shooter, both only
    /// while iRes is still RET_OK.
    /// </summary>
    public int LigaEntePatrulla(CEntePatrulla pEntePatrulla)
    {
        int iRes = Base.RET_OK;

        iRes = LigaEntePatrullaEnCarga(pEntePatrulla);

        // Si no hay uniforme virtual y no lleva ningun uniforme, metemos uno al inicio.
        if (iRes == Base.RET_OK 
            && !Globals.g_pParametrosGlobales.GetUniformeVirtual() 
            && !m_pBicho.GetContenedor().CompruebaHayAlgunTrajeDeTipo(TTipoTraje.UNIFORME))
        {
            // The text is built with the invariant culture so coordinates always use a dot; {2:f}
            // prints two decimals, so x = 12.5 becomes "12.50". For engine E, token 7 at (1, 2, 3)
            // it reads " MACRO E  Token U_7  PosMundo [ .XYZ ( 1.00 2.00 3.00 ) .ESC <scene name>
            // ]  ENDMACRO ".
            string szEngine = "";
            if (IdentificacionAni.AniIdentif_GetStringUniforme(ref szEngine, CPatrullero.FL_EN_ZONA_DE_ATROPELLO, 
                m_pEntePatrulla.GetNombreAnim(m_pBicho)))
            {
                string szNavMsb = string.Format(System.Globalization.CultureInfo.InvariantCulture, " MACRO {0}  Token U_{1}  PosMundo [ .XYZ ( {2:f} {3:f} {4:f} ) .ESC {5} ]  ENDMACRO "
                    , szEngine
                    , m_pBicho.GetToken()
                    , m_pBicho.GetPos().x, m_pBicho.GetPos().y, m_pBicho.GetPos().z
                    , Globals.g_pMundo.GetNameEscenarioMundoVisual(m_pBicho.m_nEscenario));
                // The MSB is unloaded right after the bicho is built from it; the new bicho's Init
                // result becomes iRes, and a failed load gives 1.
                CInfoCMsb pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(szNavMsb),
                    Globals.g_pJuego != null ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
                if (pInfoMsb != null)
                {
                    CMsb pMsb = (CMsb)(pInfoMsb.GetMsb());
                    CBicho pBicho = new CBicho();
                    iRes = pBicho.Init(pMsb);

                    Globals.g_pMundo.MeteBichoEnMundo(pBicho);
                    Globals.g_pMundo.MeteBichoEnListas(pBicho, 77u, true);

                    m_pBicho.InsertaEnInventario(pBicho, false);
                }
                else
                {
                    iRes = 1;
                }
                Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
            }
        }

        // ¿HABLO ALEMAN? ¿O JAPONÉS?.
        TDescApariencia DescApa = new TDescApariencia();
        // Defaults to GetHabloEnAleman; when the appearance description is found, bEsJapo picks
        // the other language flag instead.
        m_pBicho.SetHabloEnAleman(true);
        if (IdentificacionAni.AniIdentif_GetDesc(DescApa, m_pEntePatrulla.GetNombreAnim(m_pBicho)))
        {
            m_pBicho.SetHabloEnAleman(false);
            if (DescApa.bEsJapo) m_pBicho.SetHabloEnJapones(true);
            else m_pBicho.SetHabloEnAleman(true);
    
            m_pBicho.SetToolTip(DescApa.FliToolTip);
    
            if (DescApa.bEsGestapo)
            {
                m_pBicho.GetVista().ActivaVeoDisfrazados();
                m_pBicho.PonFlagAlemanSS();
            }
    
            m_pBicho.SetRango(DescApa.RangoTraje);
        }

        // Chosen after the appearance step, so this tooltip replaces the one set from DescApa
        // above.
        if (SoyDirector())
        {
            m_pBicho.SetToolTip(Base.STR2FLI('J', 'E', 'P', 'A'));
        }
        else
        {
            m_pBicho.SetToolTip(Base.STR2FLI('P', 'A', 'T', 'U'));
        }

        if (iRes == Base.RET_OK) 
        {
            ArmaInventario.CreaArmaEnInventarioDelAni(m_pBicho, m_pEntePatrulla.GetNombreAnim(m_pBicho));
        }
        
        if (iRes == Base.RET_OK) 
        {
            // With the virtual weapon parameter on, the shooter is told the weapon type named by
            // the animation; otherwise it gets TPB_NINGUNO.
            iRes = m_Disparador.Attach(m_pBicho, m_pEntePatrulla.GetNombreAnim(m_pBicho), 
                Globals.g_pParametrosGlobales.GetArmaVirtual() ? 
                ArmaInventario.GetTipoBichoArmaDelAni(m_pBicho, m_pEntePatrulla.GetNombreAnim(m_pBicho)) : TipoBicho.TPB_NINGUNO);
        }

        return (iRes);
    }
    
    /// <summary>
    /// Only stores the reference; LigaEntePatrulla calls it first and then does the uniform,
    /// language and weapon setup.
    /// </summary>
    public int LigaEntePatrullaEnCarga(CEntePatrulla pEntePatrulla)
    {
        m_pEntePatrulla=pEntePatrulla;
        return Base.RET_OK;
    }

    /// <summary>
    /// Called from EntraEnMuerto, so a dead patroller no longer reaches its patrol entity.
    /// </summary>
    public void DesligaEntePatrulla()
    {
        m_pEntePatrulla = null;
    }

    /// <summary>
    /// Undoes the links made in Attach before detaching each manager, then detaches the base class
    /// last.
    /// </summary>
    public override void Detach()
    {
        m_GestorAnimPeaton.Detach();
        m_Vigilador.DesligaGestorMovimiento();
        m_Vigilador.Detach();
        m_Muerte.DesligaGestorMovimiento();
        m_GestorMovimiento.DesligaDisparador();
        m_GestorMovimiento.Detach();
        m_Disparador.Detach();
        m_Muerte.Detach();
        m_GestorPegotes.Detach();

        base.Detach();
    }

    /// <summary>
    /// The name comes from the shooter's last weapon node, and the result is always true.
    /// </summary>
    public override bool GetStrNodoArmaQueLLevas(ref string szStringArma)
    {
        m_Disparador.GetNombreNodoUltimaArma(ref szStringArma);
        return (true);
    }
    
    /// <summary>
    /// Runs only when the check is skipped or the intendencia says to alarm on seeing an ally. The
    /// voice plays at the bicho's own position except on underwater terrain; the zone goes at the
    /// dummy's position when looking through a window. Returns true only when a new zone of 800 was
    /// inserted, so a point already covered plays the voice but returns false.
    /// </summary>
    public bool LanzaAlarma(bool _bConsultarIntendencia = true)
    {
        bool bRes = false;
        if(!_bConsultarIntendencia || Globals.g_pMundo.GetIntendencia().DeboDarAlarmaAlVerAliado())
        {
            CZonasAlarma pZonas = Globals.g_pMundo.GetZonasAlarma();
            if (pZonas != null)
            {
                TVector3 Pos = m_pBicho.CompruebaEstaMirandoPorVentana() && m_pBicho.GetDummy() != null ? m_pBicho.GetDummy().GetPos() : m_pBicho.GetPos();
                int iEscenario = m_pBicho.CompruebaEstaMirandoPorVentana() && m_pBicho.GetDummy() != null ? m_pBicho.GetDummy().GetEscenario() : m_pBicho.m_nEscenario;

                if (!m_pBicho.GetSector().EsTerrenoSubmarino())
                    if (m_pBicho.GetHabloEnAleman())
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
                    else if (m_pBicho.GetHabloEnJapones())
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);

                if (!pZonas.TestHayZonaEnPos(Pos, iEscenario))
                {
                    pZonas.InsertaZona(Pos, iEscenario, 800.0f);
                    PrimSonidos.PlaySonidoLogico(Base.STR2FLI('A', 'L', 'A', 'R'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
                    bRes = true;
                }
            }
        }
        return (bRes);
    }
	
    public CBicho GetBicho()
    {
        return m_pBicho;
    }

    /// <summary>
    /// Copies and executes only when the order differs or the previous one finished.
    /// OrdenHaCambiado also sets the target bits for attack orders, even when it returns false.
    /// </summary>
    public void Manda(TOrden Orden)
    {
	    if(OrdenHaCambiado(Orden))
	    {
            m_Orden.CopyFrom(Orden);
		    EjecutaOrdenActual();
	    }
    }

    /// <summary>
    /// VIG_SCRIPT scans the same way as VIG_ESCANEO; VIG_NINGUNA has no case.
    /// </summary>
    public void MandaOrdenAlVigilador(uint uOrdenVigilador)
    {
        TOrdenVigilador eOrdenVigilador = (TOrdenVigilador)(uOrdenVigilador);
	    switch(eOrdenVigilador)
	    {
		    case TOrdenVigilador.VIG_ESCANEO:
			    Escanea();
			    break;
		    case TOrdenVigilador.VIG_TARGET:
			    MiraATarget();
			    break;
		    case TOrdenVigilador.VIG_POSICION: 
			    MiraAPosicionPrimaria();
			    break;
		    case TOrdenVigilador.VIG_POSICION2: 
			    MiraAPosicionSecundaria();
			    break;
		    case TOrdenVigilador.VIG_FRENTE: 
			    MiraAlFrente();
			    break;
		    case TOrdenVigilador.VIG_SCRIPT:
			    Escanea();
			    break;
		    case TOrdenVigilador.VIG_ACTIVA:
			    m_Vigilador.Activar();
			    break;
		    case TOrdenVigilador.VIG_INACTIVA:
			    m_Vigilador.Desactivar();
			    break;
		    case TOrdenVigilador.VIG_LADOS:
			    MiraALosLados();
			    break;
		    case TOrdenVigilador.VIG_ALREDEDOR:
			    MiraAlrededor();
			    break;
		    case TOrdenVigilador.VIG_DISTRAIDO:
			    MiraATargetDistraido();
			    break;
	    }
    }

    public bool HasTerminadoOrden()
    {
        return(m_Flags.IsAnySet(FL_CUMPLIDO | FL_FALLADO));
    }
	
    public bool HasCumplidoOrden()
    {
        return(m_Flags.IsSet(FL_CUMPLIDO));
    }
	
    public bool HasFalladoOrden()
    {
        return(m_Flags.IsSet(FL_FALLADO));
    }
	
    public bool TargetRecienAsignado()
    {
        return(m_Flags.IsSet(FL_TARGET_RECIEN_ASIGNADO));
    }

    public bool EstoyDeteniendo()
    {
        return(m_Orden.GetTipo() == TOrden.TTipoOrden.DETEN);
    }

    /// <summary>
    /// True only for attack orders, as listed in esOrdenDeAtaque, whose target passes
    /// TargetInteresante.
    /// </summary>
    public bool TieneTargetInteresante()
    {
        return(esOrdenDeAtaque(m_Orden) && TargetInteresante());
    }

    public CBicho GetBichoTarget()
    {
        return GetpTarget().GetBichoAunqueSeaDummy();
    }
	
    /// <summary>
    /// Null once the order is done or when the current order is not PASA_POR_TRANSFER.
    /// </summary>
    public CBicho GetTransferPorElQuePasara()
    {
        if (HasCumplidoOrden() || m_Orden.GetTipo() != TOrden.TTipoOrden.PASA_POR_TRANSFER)
        {
            return null;
        }
        return m_Orden.GetBicho();
    }

    public int GetEscenario()
    {
        return m_pBicho.m_nEscenario;
    }

    public bool GetCorriendo()
    {
        return m_Orden.GetCorriendo();
    }

    public CGestorEstadosLogicos.TEstadoLogico GetPostura()
    {
        return (m_Orden.GetPostura());
    }

    public float Dist2APos(TVector3 Pos)
    {
        return GlobalMembers.Dist2Vector(m_pBicho.GetPos(), Pos);
    }

    public float Dist2ABicho(TBichoVisto pBichoVisto)
    {
        return Dist2APos(pBichoVisto.DescPosVisto.Posicion);
    }

    public CTargetVisto GetpTarget()
    {
        return m_Orden.GetpTarget();
    }

    public CTargetVisto GetTarget()
    {
        return m_Orden.GetTarget();
    }

    public TDescriptorPosicion GetDescPosTarget()
    {
        return GetpTarget().GetDescPos();
    }

    /// <summary>
    /// False with no target, a dead or dying one, or one flagged as disguised or camouflaged; every
    /// attack state ends with SetHeCumplido when this turns false.
    /// </summary>
    public bool TargetInteresante()
    {
        return(GetBichoTarget() != null
		    && !GetBichoTarget().EstaMuertoOMuriendo()
		    && !GetBichoTarget().GetFlagsVisibilidad().IsSet((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_DISFRAZADO)
		    && !GetBichoTarget().GetFlagsVisibilidad().IsSet((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_CAMUFLAJEADO));
    }

    public bool VeoTarget()
    {
        return(VeoTarget(GetpTarget()));
    }
	
    public bool VeoTarget(CTargetVisto pTarget)
    {
        return(m_Vigilador.VeoTargetAhora(pTarget));
    }

    public TDescriptorPosicion GetDescPosApoyo()
    {
	    return m_pBicho.GetDescPos_INSTANCE();
    }
	
    /// <summary>
    /// Always allows decals.
    /// </summary>
    public bool PuedoPonerPegote()
    {
        return (true);
    }
	
    /// <summary>
    /// The answer is written into pITEP by the receiver's RecibeMensaje, so pITEP has to be read
    /// after this call returns.
    /// </summary>
    public void PreguntaATioEnBolas(CBicho pEmpelotao, TINFO_TIO_EN_PELOTAS pITEP )
    {
	    pEmpelotao.RecibeMensaje((int)TMensaje.MSG_DIME_DONDE_TE_DESPELOTARON, pITEP);
    }
	
    public CBicho GetUltimaMorsaQueMeMordio()
    {
	    return m_pUltimaMorsaQueMeMordio;
    }
	
    /// <summary>
    /// Does nothing without a container. Fusable items merge with a matching inventory item or are
    /// inserted when none exists; when a candidate exists but BichoEsFusionableConBicho refuses,
    /// neither flag is set and nothing happens. Other items go in only if they fit, except a
    /// grenade box, whose contents are moved out.
    /// </summary>
    public void Pri_MeteBichoEnInventario(CBicho pBichoACoger)
    {
	    if (m_pBicho.GetContenedor() != null)
	    {
		    bool bMeteBicho = false;
		    bool bFusionaConBichoDeInventario = false;

		    if (Misc.EsDeTipoFusionable(pBichoACoger))
		    {
			    // Si el bicho "a coger" es un grupo de balas, se fusiona con el grupo que
			    // tengamos del mismo tipo en nuestro inventario (independientemente de que
			    // quepa o no) o inserta el bicho en nuestro inventario como uno nuevo
			    // (tambien independientemente de que quepa o no).
			    CBicho pBichoAFusionar = m_pBicho.GetBichoEnInventarioFusionableConBicho(pBichoACoger);
			    if (pBichoAFusionar != null)
			    {
				    if (Misc.BichoEsFusionableConBicho(pBichoAFusionar, pBichoACoger))
				    {
					    bFusionaConBichoDeInventario = true;
				    }
			    }
			    else
			    {
				    bMeteBicho = true;
			    }
		    }
		    else
		    {
			    bMeteBicho = true;
		    }

		    if (bMeteBicho)
		    {
			    TipoBicho tipoBicho = (TipoBicho)(pBichoACoger.GetTipoBicho());
			    if (tipoBicho == TipoBicho.TPB_CAJA_GRANADAS)
			    {
				    // Lo unico que vamos a coger de la caja son granadas.
				    // Asi pues vamos a sacar todas las que podamos de la caja y las dejamos que queden alli siempre y cuando nuestro inventario no tenga
				    // capacidad para ellas o que no nos queden granadas en la caja.
				    pBichoACoger.TransfiereTodoLoQuePuedasAOtroInventario(m_pBicho);
				    // An emptied box is hidden and removed from the lists for mask 1; one that
				    // still holds grenades stays in the world.
				    if (pBichoACoger.GetNumBichosContenidos() == 0)
				    {
					    // No nos queda nada en la caja, asi pues la guardamos para siempre.
					    pBichoACoger.SetPintable(false);
					    Globals.g_pMundo.SacaBichoDeListas(pBichoACoger, 1u, true);
				    }
			    }
			    else
			    {
				    if (m_pBicho.CompruebaSiCabeEnInventario(pBichoACoger))
				    {
					    // Cabe en el inventario !! insertamos
					    m_pBicho.InsertaEnInventario(pBichoACoger, false);
				    }
			    }
		    }
		    else if (bFusionaConBichoDeInventario)
		    {
			    // When the merge returns the given object it is hidden and removed from lists;
			    // when it returns another one, that one is taken out and the given object
			    // inserted. Either way the returned bicho is prepared as a fused item and queued
			    // with SentenciaBicho.
			    CBicho pBichoCogido = m_pBicho.FusionaEnInventario(pBichoACoger);
			    if (pBichoCogido != null)
			    {
				    if (pBichoCogido == pBichoACoger)
				    {
					    // El bicho que se anadio en el inventario era tal cual nos lo han dado.
					    pBichoCogido.SetPintable(false);

					    // Y lo sacamos de la posibilidad de ser dectectado (para colisiones, equipo al que pertenece ni nada)
					    Globals.g_pMundo.SacaBichoDeListas(pBichoCogido, 511u, true);
				    }
				    else
				    {
					    // El bicho que se ha añadido a nuestro inventario era un bicho nuevo.
					    // No del mismo tipo que el que queria meter en el inventario.
					    // Asi pues, el bicho que queria meter se convierte en balas tiradas por el escenario
					    // y el bicho que se acaba pillando se convierte en el tipo que nos habian metido.
					    m_pBicho.SacaDeInventarioSinPintar(pBichoCogido);
					    Globals.g_pMundo.SacaBichoDeListas(pBichoCogido, 511u, true);

					    // Y metemos el bicho que nos "llego".
					    m_pBicho.InsertaEnInventario(pBichoACoger, false);
				    }
				    // Tenemos que decirle al bicho fusionado que ha de prepararse un punto
				    // de interés nuevo.
				    pBichoCogido.PreparaFusion();
				    // Y meter en él en la cola de detección de bichos con trabajos a realizar
				    Globals.g_pMundo.SentenciaBicho(pBichoCogido);
			    }
		    }
	    }
    }
	
    /// <summary>
    /// Requires a non-null, living item that is not inside any container, and that either fits in
    /// the inventory or can merge with an item already held.
    /// </summary>
    public bool PuedoCogerBicho(CBicho pBichoACoger)
    {
        bool bRes = false;
        if (pBichoACoger != null)
        {
            // Si esta muerto/muriendo no nos lo producimos, tambien
            // si el bicho "a coger" estaba de alguien !!!
            bRes = !pBichoACoger.EstaMuertoOMuriendo() && pBichoACoger.GetBichoContenedorEnElQueEsta() == null;
            if (bRes)
            {
                CBicho pBicho = m_pBicho.GetBichoEnInventarioFusionableConBicho(pBichoACoger);
                bRes = m_pBicho.CompruebaSiCabeEnInventario(pBichoACoger) 
                    || (pBicho != null && Misc.BichoEsFusionableConBicho(pBichoACoger, pBicho));
            }
        }
        return bRes;
    }

    public TINFO_ALESCRIPT GetInfoAlescript()
    {
        return m_InfoAlescript;
    }

    /// <summary>
    /// The same code writes and reads, so reading consumes values in exactly this order; inserting
    /// or moving one call changes the layout expected of every save. Reading starts with BorraVars
    /// so nothing from the old state leaks through, and the body runs only when IsOk is true.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
       	if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);
		if (IsOk())
		{
			m_InfoAlescript.Serialise(_pRW);
			m_Estado = (TEstado)(_pRW.savType((int)m_Estado));
			m_Flags.Serialise(_pRW);
			
			m_uTicksParaDisparar = _pRW.savType(m_uTicksParaDisparar);
			m_uTicksSeguidosViendoTarget = _pRW.savType(m_uTicksSeguidosViendoTarget);
			// Stored as a byte, so the stage enum must keep fewer than 256 values.
			m_NextAtontadoStage = (TAtontadoStage)(_pRW.savType((byte)m_NextAtontadoStage));
			m_iTimerAtontado = _pRW.savType(m_iTimerAtontado);
			m_bEmpujado = _pRW.savType(m_bEmpujado);
			m_nTiempoEnModoAtontado = _pRW.savType(m_nTiempoEnModoAtontado);
			m_nTiempoEnModoAtontadoFacil = _pRW.savType(m_nTiempoEnModoAtontadoFacil);
			m_nTiempoEnModoEmpujado = _pRW.savType(m_nTiempoEnModoEmpujado);
			m_bSaliendoDeAtontado = _pRW.savType(m_bSaliendoDeAtontado);
			m_uEstadoAYA = _pRW.savType(m_uEstadoAYA);
			m_uFlagsAYA = _pRW.savType(m_uFlagsAYA);
			m_uTimerAYA = _pRW.savType(m_uTimerAYA);
			m_uEstadoCostumbrista = _pRW.savType(m_uEstadoCostumbrista);
			bEstoyEnLaPatrulla = _pRW.savType(bEstoyEnLaPatrulla);
			m_bCacheActivada = _pRW.savType(m_bCacheActivada);
			m_iNumTicksAParpadear = _pRW.savType(m_iNumTicksAParpadear);
			m_iNumTicksParpadeando = _pRW.savType(m_iNumTicksParpadeando);

			m_InfoAlescript.Serialise(_pRW);

			m_uFlagsListas = _pRW.savType(m_uFlagsListas);

			// References are saved through savPtr; the links between managers are not saved here
			// and miSav rebuilds them after reading.
			m_pBichoQueMeAcecha = _pRW.savPtr(m_pBichoQueMeAcecha);
			m_pBichoTargetViejo = _pRW.savPtr(m_pBichoTargetViejo);
			m_pBichoTargetColisionado = _pRW.savPtr(m_pBichoTargetColisionado);
			m_pUltimaMorsaQueMeMordio = _pRW.savPtr(m_pUltimaMorsaQueMeMordio);
			m_pBichoACoger = _pRW.savPtr(m_pBichoACoger);

			m_Orden.Serialise(_pRW);
			m_UltTargetImpacto.Serialise(_pRW);
			m_Disparador.Serialise(_pRW);
			m_Muerte.Serialise(_pRW);
			m_GestorMovimiento.Serialise(_pRW);
			m_GestorAnimPeaton.Serialise(_pRW);
			m_Vigilador.Serialise(_pRW);
			m_GestorPegotes.Serialise(_pRW);
			m_PosTargetIntuida.Serialise(_pRW);
			m_Random.Serialise(_pRW);

			_pRW.SavSerialisePtrList(m_ListaAlemanesEnCaminoATP);
			m_descPosDondeMeQuitaronElUniforme.Serialise(_pRW);
			m_uNumAlemanesMeHanVistoATP = _pRW.savType(m_uNumAlemanesMeHanVistoATP);
			m_iNumTicksAParpadear = _pRW.savType(m_iNumTicksAParpadear);
			m_iNumTicksParpadeando = _pRW.savType(m_iNumTicksParpadeando);

			miSav(_pRW);
		}

		return Base.RET_OK;
    }
	
    // ESTADOS
    // EstadoNulo

    private void RunNulo()
    {
    }

    // EstadoYendoAPunto

    private void RunYendoAPunto()
    {
	    // Finishes or fails with the movement manager.
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// The director, index 0 in the patrol, first sets the formation spacing computed by the patrol
    /// entity. The speed falls back through GetVelOrden to 6.5 running or 3.5 walking.
    /// </summary>
    private void EntraEnYendoAPunto()
    {
	    if (SoyDirector())
	    {
		    m_GestorMovimiento.SetSeparacion
				    (m_pEntePatrulla.CalculaSeparacion());
	    }
	    m_GestorMovimiento.VeAPunto(m_Orden.GetDescPos(), GetVelOrden(), m_Orden.GetCorriendo(), m_Orden.GetPostura(),
                    true, TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
    }

    // EstadoYendoATarget

    private void RunYendoATarget()
    {
	    TestMovimientoTerminado();
        // Procesamos aquí el flag FL_CUMPLIDO. El bit sólo lo devuelve el motor de movimiento.
        // Si el target está escondido en una caja.
        if (GetFlags().IsSet(FL_CUMPLIDO))
        {
            // FL_SIENDO_ATENDIDO makes the surrender sequence 707 start once per target, even
            // though this check runs every tick after arrival.
            CBicho pTarget = GetTarget().GetBichoAunqueSeaDummy();
            if (pTarget.GetFlagsVisibilidad().IsSet(27) && !pTarget.GetFlags().IsSet(CBicho.TFlags.FL_SIENDO_ATENDIDO))
            {
                pTarget.GetFlags().Set(CBicho.TFlags.FL_SIENDO_ATENDIDO);
                // Hacemos al bicho "encontrado" hablar y rendirse.
                m_GestorAnimPeaton.PonSecuencia(707);
            }
        }
    }

    private void EntraEnYendoATarget()
    {
	    if (SoyDirector())
	    {
		    m_GestorMovimiento.SetSeparacion
				    (m_pEntePatrulla.CalculaSeparacion());
	    }

	    VeATarget(GetVelOrden(), m_Orden.GetCorriendo(), m_Orden.GetPostura());
	    NotificaTomoTarget();
    }

    // EstadoYendoAPuntoEnFormacion

    private void RunYendoAPuntoEnFormacion()
    {
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// The director uses the order's speed; the others get a speed from the patrol entity based on
    /// their path distance to the point. The speed is then capped and, when too small, the order
    /// completes without moving.
    /// </summary>
    private void EntraEnYendoAPuntoEnFormacion()
    {
	    float fVel;

	    if (SoyDirector())
	    {
            fVel = m_Orden.GetVel();
		    m_GestorMovimiento.SetSeparacion(m_pEntePatrulla.CalculaSeparacion());
	    }
	    else
	    {
		    fVel = m_pEntePatrulla.VelocidadFormacion(m_GestorMovimiento
				    .GetDistancia(m_Orden.GetpDescPos(), TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE));
	    }

	    float fVelocidadMaxAndando;
	    float fVelocidadMaxCorriendo;

	    // Worked numbers: running caps at 6.5 × 1.18 = 7.67 with a minimum of 2.0, walking caps at
	    // 3.5 × 1.18 = 4.13 with a minimum of 0.5. A runner given 9.0 moves at 7.67; one given 1.2
	    // is not above 2.0, so SetHeCumplido is called and no movement starts.
	    const float FACTOR_MULTIPLICADOR_SPEED = 1.18f;
	    if (m_Orden.GetCorriendo())
	    {
		    fVelocidadMaxAndando = 6.5f;
		    fVelocidadMaxCorriendo = 2.0f;
	    }
	    else
	    {
		    fVelocidadMaxAndando = 3.5f;
		    fVelocidadMaxCorriendo = 0.5f;
	    }
	
	    fVelocidadMaxAndando = fVelocidadMaxAndando * FACTOR_MULTIPLICADOR_SPEED;
	    if (fVel > fVelocidadMaxAndando)
	    {
		    fVel = fVelocidadMaxAndando;
	    }
	    if (fVel > fVelocidadMaxCorriendo)
	    {
		    m_GestorMovimiento.VeAPunto(m_Orden.GetDescPos(), fVel, m_Orden.GetCorriendo(), m_Orden.GetPostura(),
                    true, TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    }
	    else
	    {
		    SetHeCumplido();
	    }
    }

    // EstadoPasandoPorTransfer

    private void RunPasandoPorTransfer() 
    {
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// With no transfer bicho the order completes at once. m_Estado still holds the previous state
    /// here, so a new transfer received while already crossing one whose movement is unfinished is
    /// queued behind it instead of restarting movement.
    /// </summary>
    private void EntraEnPasandoPorTransfer()
    {
	    if (SoyDirector()) 
	    {
		    m_GestorMovimiento.SetSeparacion
				    (m_pEntePatrulla.CalculaSeparacion());
	    }
	    if (m_Orden.GetBicho() != null) 
	    {
		    if (m_Estado == TEstado.ST_PasandoPorTransfer 
                && !MovimientoTerminado()) 
			    m_GestorMovimiento
					    .EncolaTransfer(m_Orden.GetBicho());
		    else 
                m_GestorMovimiento.PasaPorTransfer(m_Orden.GetBicho(),
				    GetVelOrden(), m_Orden.GetCorriendo(), m_Orden.GetPostura(),
                    true, TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    }
	    else
	    {
		    SetHeCumplido();
	    }
    }

    // EstadoYendoAPuntoParaEncarar

    private void RunYendoAPuntoParaEncarar()
    {
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// Walks to the point and then turns to the order's angle, both done by the movement manager.
    /// </summary>
    private void EntraEnYendoAPuntoParaEncarar()
    {
	    if (SoyDirector())
	    {
		    m_GestorMovimiento.SetSeparacion
				    (m_pEntePatrulla.CalculaSeparacion());
	    }
	    m_GestorMovimiento.VeAPuntoYEncara(m_Orden.GetDescPos(),
			    m_Orden.GetAngulo(), GetVelOrden(), m_Orden.GetCorriendo(), m_Orden.GetPostura(), false,
                TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
    }

    // EstadoEntrando

    private void RunEntrando()
    {
    }

    private void EntraEnEntrando()
    {
    }

    // EstadoSaliendo

    private void RunSaliendo()
    {
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// Leaves the room standing, then walks to a point ahead of the bicho's facing, in the nearest
    /// sector found from its current position.
    /// </summary>
    private void EntraEnSaliendo()
    {
	    m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, true);

	    TDescriptorPosicion DescPos = m_pBicho.GetDescPos_INSTANCE();
	    // The offset (0, 50, 0) is rotated about Z by the bicho's angle: facing angle 0 gives +50
	    // on y; a quarter turn moves it onto the x axis.
	    TVector3 v = new TVector3(0.0f, 50.0f, 0.0f);
	    TAngulo Ang = m_pBicho.GetAngulo();
	    GlobalMembers.AddRotatedVectorZ(ref DescPos.Posicion, DescPos.Posicion, v, Ang.Cos(), Ang.Sin());
	    DescPos.pSector = 
		    m_pBicho.GetSector().GetMapa()
			    .FindSectorCercano(DescPos.Posicion,
					    m_pBicho.GetPos(), m_pBicho.GetSector());

	    // Vamos a un punto 50 mm delante de la puerta.
	    m_GestorMovimiento.VeAPunto(DescPos, 6.5f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false,
                TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
    }

    // EstadoCambiandoPostura

    private void RunCambiandoPostura()
    {
	    TestMovimientoTerminado();
    }

    private void EntraEnCambiandoPostura()
    {
	    m_GestorMovimiento.CambiaPostura(m_Orden.GetPostura(), null);
    }

    // EstadoMirandoAlrededor

    private void RunMirandoAlrededor()
    {
	    TestVigiladorCumplido();
    }

    private void EntraEnMirandoAlrededor()
    {
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CONFUSO);
    }

    // EstadoEncarandoPosicion

    private void RunEncarandoPosicion()
    {
	    TestMovimientoTerminado();
    }

    private void EntraEnEncarandoPosicion()
    {
	    GiraHacia(m_Orden.GetDescPos());
    }

    // EstadoMirandoAliadoFacil

    private void RunMirandoAliadoFacil()
    {
	    // Ends as soon as the watcher no longer sees the target.
	    if (!VeoTarget())
	    {
		    SetHeCumplido();
	    }
    }

    /// <summary>
    /// Turns toward the target and, when it is interesting and its bicho or dummy is in the same
    /// scene, fixes the view on it. A counter stuck at uint.MaxValue is reset to 0.
    /// </summary>
    private void EntraEnMirandoAliadoFacil()
    {
	    GiraHacia(m_Orden.GetTarget().GetDescPos());

	    if (TieneTargetInteresante())
	    {
		    if ((m_Orden.GetTarget().GetBicho() != null
			    && m_Orden.GetTarget().GetBicho().m_nEscenario == m_pBicho.m_nEscenario)
			    || (m_Orden.GetTarget().GetDummy() != null
			    && m_Orden.GetTarget().GetDummy().GetEscenario() == m_pBicho.m_nEscenario))
		    {
			    m_Vigilador.FijaVistaEnTarget(m_Orden.GetTarget(), CVigilador.AQUIEN_VEO_TODO);
		    }
	    }

	    if (m_uTicksSeguidosViendoTarget == uint.MaxValue)
	    {
	        m_uTicksSeguidosViendoTarget = 0;
	    }
    }

    // EstadoEncarandoAngulo

    private void RunEncarandoAngulo()
    {
	    TestMovimientoTerminado();
    }

    /// <summary>
    /// Stops, becomes non-pushable and turns slowly to the order's absolute angle; completion comes
    /// from the movement manager.
    /// </summary>
    private void EntraEnEncarandoAngulo()
    {
	    NoSoyApartable();
	    Para();

	    m_GestorMovimiento.GiraSobreMundo(m_Orden.GetAngulo(), TipoGiro.TIPO_GIRO_LENTO);
    }

    // EstadoBuscando

    private void RunBuscando()
    {
	    TestAnimCumplida();
    }

    private void EntraEnBuscando()
    {
	    NoSoyApartable();
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CONFUSO);
	    m_GestorAnimPeaton.PonSecuencia(324);
    }

    // EstadoPateando

    private void RunPateando()
    {
	    // The kick lands when sequence 568 reaches its time mark; EntraEnPateando kicks straight
	    // away when the sequence has no mark, so the kick happens in either case.
	    if (m_GestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(568))
	    {
		    Patea(m_Orden.GetBicho());
	    }
	    TestAnimCumplida();
    }

    private void EntraEnPateando()
    {
	    NoSoyApartable();
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CABREADO);
	    m_GestorAnimPeaton.PonSecuencia(568);
	    if (!m_GestorAnimPeaton.TestTieneMarcaDeTiempo(568))
	    {
		    Patea(m_Orden.GetBicho());
	    }
    }

    // EstadoEchandoBulla

    private void RunEchandoBulla()
    {
        // The target is told at entry (MSG_TE_ECHAN_BULLA) and again when the sequence ends
        // (MSG_CAGON_EN_T), then the order completes.
        if (AnimCumplida())
        {
            GetBichoTarget().RecibeMensaje((int)TMensaje.MSG_CAGON_EN_T, null);
            SetHeCumplido();
        }
    }

    private void EntraEnEchandoBulla()
    {
	    NoSoyApartable();
	    m_GestorAnimPeaton.PonSecuencia(443);
	    GetBichoTarget().RecibeMensaje((int)TMensaje.MSG_TE_ECHAN_BULLA, m_pBicho);
    }

    // EstadoEsperando

    private void RunEsperando()
    {
	    // Completes when the order's timer, read through GetTiempoDec, reaches 0.
	    TestTiempoCumplido();
    }

    private void EntraEnEsperando()
    {
    }

    // EstadoHaciendoseInvisible

    private void RunHaciendoseInvisible()
    {
	    SetHeCumplido();
    }

    /// <summary>
    /// Clearing every visibility flag makes the bicho unseen; the Run after entry completes at
    /// once.
    /// </summary>
    private void EntraEnHaciendoseInvisible()
    {
	    m_pBicho.GetFlagsVisibilidad().ClearAll();
    }

    // EstadoHaciendoseVisible

    private void RunHaciendoseVisible()
    {
	    SetHeCumplido();
    }

    private void EntraEnHaciendoseVisible()
    {
	    m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_APUNTABLE);
    }

    // EstadoCogiendo

    private void RunCogiendo()
    {
	    // The item is taken at the time mark of sequence 330 or at entry when there is no mark;
	    // clearing m_pBichoACoger makes the pick happen once.
	    if (m_GestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo(330) && m_pBichoACoger!=null)
	    {
		    Coge(m_pBichoACoger);
		    m_pBichoACoger = null;
	    }
	    TestAnimCumplida();
    }

    private void EntraEnCogiendo()
    {
	    NoSoyApartable();
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.SORPRENDIDO);
	    m_GestorAnimPeaton.PonSecuencia(330);
	    m_pBichoACoger = m_Orden.GetBicho();
	    if (!m_GestorAnimPeaton.TestTieneMarcaDeTiempo(330) && m_pBichoACoger!=null)
	    {
		    Coge(m_pBichoACoger);
		    m_pBichoACoger = null;
	    }
    }

    // EstadoActivandolaCache

    private void RunActivandoLaCache()
    {
	    SetHeCumplido();
    }

    /// <summary>
    /// The flag is cleared again by SalDelEstadoActual on any state change.
    /// </summary>
    private void EntraEnActivandoLaCache()
    {
	    m_bCacheActivada = true;
    }

    // EstadoApuntandoQuieto

    private void RunApuntandoQuieto()
    {
    }

    /// <summary>
    /// No Run logic: the bicho keeps aiming at the target until a new order arrives.
    /// </summary>
    private void EntraEnApuntandoQuieto()
    {
	    NoSoyApartable();
	    DesenfundaArmas();
	    MiraATarget();
	    NotificaTomoTarget();
	    NotificaApunto();
    }

    // EstadoApuntandoEmparrado

    private void RunApuntandoEmparrado()
    {
	    // Waits for the order's timer to reach 0, then starts the normal aim cycle in
	    // ST_ApuntandoEncarando.
	    if (TiempoCumplido())
	    {
		    SalDelEstadoActual();
		    EntraEnApuntandoEncarando();
		    m_Estado = TEstado.ST_ApuntandoEncarando;
	    }
    }

    private void EntraEnApuntandoEmparrado()
    {
	    NotificaTomoTarget();
	    NotificaApunto();
	    MiraATarget();
    }

    // EstadoApuntandoEncarando

    private void RunApuntandoEncarando()
    {
	    // Aim cycle: seeing the target goes to ST_ApuntandoFijo; otherwise, once the watcher
	    // finishes, it turns toward the intuited position in ST_ApuntandoEncarandoParaIr.
	    if (VeoTarget())
	    {
		    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CABREADO);
		    SalDelEstadoActual();
		    EntraEnApuntandoFijo();
		    m_Estado = TEstado.ST_ApuntandoFijo;
	    }
	    else if (VigiladorCumplido())
	    {
		    SalDelEstadoActual();
		    EntraEnApuntandoEncarandoParaIr();
		    m_Estado = TEstado.ST_ApuntandoEncarandoParaIr;
	    }
    }

    private void EntraEnApuntandoEncarando()
    {
	    Para();
	    NoSoyApartable();
	    NotificaTomoTarget();
	    NotificaApunto();
	    MiraATarget();
    }

    // EstadoApuntandoFijo

    private void RunApuntandoFijo()
    {
	    // Stays aiming while the target is interesting and seen; losing sight starts the
	    // turn-and-chase path.
	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
	    else
	    {
		    if (!VeoTarget())
		    {
			    SalDelEstadoActual();
			    EntraEnApuntandoEncarandoParaIr();
			    m_Estado = TEstado.ST_ApuntandoEncarandoParaIr;
		    }
	    }
    }

    private void EntraEnApuntandoFijo()
    {
	    NoSoyApartable();
	    SoyInteresante();
	    DesenfundaArmas();
	    MiraATarget();
	    NotificaTomoTarget();
	    NotificaApunto();
    }

    // EstadoApuntandoEncarandoParaIr

    private void RunApuntandoEncarandoParaIr()
    {
	    // A target seen again goes back to facing it; once the turn ends the bicho runs after it.
	    if (VeoTarget())
	    {
		    SalDelEstadoActual();
		    EntraEnApuntandoEncarando();
		    m_Estado = TEstado.ST_ApuntandoEncarando;
	    }
	    else if (MovimientoTerminado())
	    {
		    SalDelEstadoActual();
		    EntraEnApuntandoYendo();
		    m_Estado = TEstado.ST_ApuntandoYendo;
	    }
    }

    private void EntraEnApuntandoEncarandoParaIr()
    {
	    NoSoyApartable();
	    NotificaTomoTarget();
	    GiraHaciaTargetIntuido();
    }

    // EstadoApuntandoYendo

    private void RunApuntandoYendo()
    {
	    // Arriving without seeing the target switches to looking around, and a failed path also
	    // reports the loss to the intendencia through NotificaPerdida.
	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
	    else
	    {
		    if (VeoTarget())
		    {
			    SalDelEstadoActual();
			    EntraEnApuntandoEncarando();
			    m_Estado = TEstado.ST_ApuntandoEncarando;
		    }
		    else if (MovimientoTerminado())
		    {
			    if (HasFalladoOrden())
			    {
				    NotificaPerdida();
			    }
			    SalDelEstadoActual();
			    EntraEnApuntandoMirandoAlrededor();
			    m_Estado = TEstado.ST_ApuntandoMirandoAlrededor;
		    }
	    }

    }

    /// <summary>
    /// Runs after the intuited position, with the fallbacks in PersigueATarget.
    /// </summary>
    private void EntraEnApuntandoYendo()
    {
	    NotificaTomoTarget();
	    PersigueATargetCorriendo();
    }

    // EstadoApuntandoMirandoAlrededor

    private void RunApuntandoMirandoAlrededor()
    {
	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
	    else
	    {
		    if (VeoTarget())
		    {
			    SalDelEstadoActual();
			    EntraEnApuntandoEncarando();
			    m_Estado = TEstado.ST_ApuntandoEncarando;
		    }
		    else
		    {
			    TestVigiladorCumplido();
		    }
	    }

    }

    private void EntraEnApuntandoMirandoAlrededor()
    {
	    NotificaTomoTarget();
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CONFUSO);
	    MiraALosLados();
    }

    // EstadoDisparandoEncarando

    private void RunDisparandoEncarando()
    {
	    // Fire cycle, shaped like the aim cycle: seeing the target goes to ST_DisparandoFijo,
	    // otherwise turning and chasing.
	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
	    else
	    {
		    if (VeoTarget())
		    {
			    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CABREADO);
			    SalDelEstadoActual();
			    EntraEnDisparandoFijo();
			    m_Estado = TEstado.ST_DisparandoFijo;
		    }
		    else if (VigiladorCumplido())
		    {
			    SalDelEstadoActual();
			    EntraEnDisparandoEncarandoParaIr();
			    m_Estado = TEstado.ST_DisparandoEncarandoParaIr;
		    }
	    }
    }

    private void EntraEnDisparandoEncarando()
    {
	    Para();
	    NoSoyApartable();
	    MiraATarget();
	    NotificaTomoTarget();
	    NotificaDisparo();
    }

    // EstadoDisparandoFijo

    private void RunDisparandoFijo()
    {
        if (!TargetInteresante())
        {
            SetHeCumplido();
        }
        else
        {
            // Each tick the target is still seen fires one shot through ST_DisparandoYendoLaBala,
            // which then returns here.
            if (VeoTarget())
            {
                SalDelEstadoActual();
                EntraEnDisparandoYendoLaBala();
                m_Estado = TEstado.ST_DisparandoYendoLaBala;
            }
            else if (VigiladorCumplido())
            {
                SalDelEstadoActual();
                EntraEnDisparandoEncarandoParaIr();
                m_Estado = TEstado.ST_DisparandoEncarandoParaIr;
            }
        }
    }

    private void EntraEnDisparandoFijo()
    {
	    NoSoyApartable();
	    NotificaTomoTarget();
	    NotificaDisparo();
	    SoyInteresante();
	    DesenfundaArmas();
	    MiraATarget();
    }

    // EstadoDisparandoYendoLaBala

    private void RunDisparandoYendoLaBala()
    {
	    // The shooter counts as finished when idle, done or failed (see DisparadorCumplido); the
	    // shot time is decremented before going back to ST_DisparandoFijo for the next shot.
	    if (DisparadorCumplido())
	    {
		    m_Disparador.DecrTiempoDisparo();
		    SalDelEstadoActual();
		    EntraEnDisparandoFijo();
		    m_Estado = TEstado.ST_DisparandoFijo;
	    }
    }

    /// <summary>
    /// DisparaATarget raises the alarm before every shot, subject to the intendencia check.
    /// </summary>
    private void EntraEnDisparandoYendoLaBala()
    {
	    NoSoyApartable();
	    NotificaTomoTarget();
	    NotificaDisparo();
	    SoyInteresante();
	    MiraATarget();
	    DisparaATarget();
    }

    // EstadoDisparandoEncarandoParaIr

    private void RunDisparandoEncarandoParaIr()
    {
	    if (VeoTarget())
	    {
		    SalDelEstadoActual();
		    EntraEnDisparandoEncarando();
		    m_Estado = TEstado.ST_DisparandoEncarando;
	    }
	    else if (MovimientoTerminado())
	    {
		    SalDelEstadoActual();
		    EntraEnDisparandoYendo();
		    m_Estado = TEstado.ST_DisparandoYendo;
	    }
    }

    private void EntraEnDisparandoEncarandoParaIr()
    {
	    NoSoyApartable();
	    NotificaTomoTarget();
	    GiraHaciaTargetIntuido();
    }

    // EstadoDisparandoYendo

    private void RunDisparandoYendo()
    {

	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
	    else
	    {
		    if (VeoTarget())
		    {
			    SalDelEstadoActual();
			    EntraEnDisparandoEncarando();
			    m_Estado = TEstado.ST_DisparandoEncarando;
		    }
		    else if (MovimientoTerminado())
		    {
			    if (HasFalladoOrden())
			    {
				    NotificaPerdida();
			    }
			    SalDelEstadoActual();
			    EntraEnDisparandoMirandoAlrededor();
			    m_Estado = TEstado.ST_DisparandoMirandoAlrededor;
		    }
	    }
    }

    private void EntraEnDisparandoYendo()
    {
	    NotificaTomoTarget();
	    PersigueATargetCorriendo();
    }

    // EstadoDisparandoMirandoAlrededor

    private void RunDisparandoMirandoAlrededor()
    {
	    if (!TargetInteresante())
	    {
		    SetHeCumplido();
	    }
        else
        {
            if (VeoTarget())
            {
                SalDelEstadoActual();
                EntraEnDisparandoEncarando();
                m_Estado = TEstado.ST_DisparandoEncarando;
            }
            else
            {
                TestVigiladorCumplido();
            }

        }
    }

    private void EntraEnDisparandoMirandoAlrededor()
    {
	    NotificaTomoTarget();
	    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.CONFUSO);
	    MiraALosLados();
    }

    // EstadoDeteniendoYendo

    private void RunDeteniendoYendo()
    {
        // Walks to the target; within DIST2_DETENCION it stops, tells the patrol entity of the
        // arrest unless autonomous, and completes. A target that stops being interesting ends the
        // order at once.
        if (!TargetInteresante())
        {
            SetHeCumplido();
        }

        else if (EstoyCercaDeTarget(DIST2_DETENCION))
        {
            Para();
            if (!EnEstadoAutonomo())
            {
                m_pEntePatrulla.MsgDetengo(GetBichoTarget());
            }
            SetHeCumplido();
        }
        else
        {
            TestMovimientoTerminado();
        }
    }

    /// <summary>
    /// Keeps the head free while walking toward the target.
    /// </summary>
    private void EntraEnDeteniendoYendo()
    {
        MiraAlFrente();
        NotificaTomoTarget();
        VeATargetAndando();
    }

    // EstadoEsperandoOrdenes
	
    private void RunEsperandoOrdenes()
    {
    }

    /// <summary>
    /// Stops and completes at once, so Run then skips this state until a new order.
    /// </summary>
    private void EntraEnEsperandoOrdenes()
    {
        Para();
        SetHeCumplido();
    }

    // EstadoDistraido

    private void RunDistraido()
    {
    }

    private void EntraEnDistraido()
    {
    }

    // EstadoAtendiendoHerido

    private void RunAtendiendoHerido()
    {
        // While the target is seen and within DIST2_ATENDER_HERIDO the bicho faces it; seen but
        // farther away it re-enters the state to run toward its current position; out of sight it
        // waits for the movement to end.
        if (VeoTarget())
        {
            if (EstoyCercaDeTarget(DIST2_ATENDER_HERIDO))
            {
                GiraHaciaTarget();
            }
            else
            {
                SalDelEstadoActual();
                EntraEnAtendiendoHerido();
                m_Estado = TEstado.ST_AtendiendoHerido;
            }
        }
        else
        {
            TestMovimientoTerminado();
        }
    }

    private void EntraEnAtendiendoHerido()
    {
        VeATargetCorriendo();
    }

    // EstadoForRunEnfundando

    private void RunEnfundando()
    {
        TestDisparadorCumplido();
    }

    /// <summary>
    /// Sets the maximum shot time and holsters with an animation only when a weapon is drawn; the
    /// state ends when the shooter reports finished.
    /// </summary>
    private void EntraEnEnfundando()
    {
        m_Disparador.SetMaxTiempoDisparo();
        if (m_Disparador.TestArmaDesenfundada())
        {
            m_Disparador.EnfundaArmaConAnimacion();
        }
    }

    // EstadoForRunComprobandoCadaver

    private void RunComprobandoCadaver()
    {
        // After the head-turn sequence 544 ends, nearby corpses are marked. The alarm is given
        // only outside combat and where no alarm zone exists yet; otherwise the order completes.
        if (m_GestorAnimPeaton.GetEstado() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
        {
            // Apagamos la animación de girar la cabeza.
            m_GestorAnimPeaton.QuitaSecuencia();

            Pri_MarcaCadaveres();

            if (Globals.g_pMundo.EstaEnCombate() == 0
                && !Globals.g_pMundo.GetZonasAlarma().TestHayZonaEnPos(m_pBicho.GetPos(), m_pBicho.m_nEscenario))
            {
                SalDelEstadoActual();
                EntraEnDandoAlarma();
                m_Estado = TEstado.ST_DandoAlarma;
            }
            else
            {
                SetHeCumplido();
            }
        }
    }

    private void EntraEnComprobandoCadaver()
    {
        NoSoyApartable();
        m_GestorAnimPeaton.PonSecuencia(544);
    }

    // EstadoForRunDandoAlarma

    private void RunDandoAlarma()
    {
        TestAnimCumplida();
    }

    /// <summary>
    /// LanzaAlarma may insert an 800 zone at the viewing point, and a 400 zone at the bicho's own
    /// position is always inserted here.
    /// </summary>
    private void EntraEnDandoAlarma() 
    {
        NoSoyApartable();
        LanzaAlarma();
        m_GestorAnimPeaton.PonSecuencia(471);
        Globals.g_pMundo.GetZonasAlarma().InsertaZona(m_pBicho.GetPos(), m_pBicho.m_nEscenario, 400.0f);
    }

    // EstadoDisparandoFogueo

    private void RunDisparandoFogueo()
    {
        TestDisparadorCumplido();
    }

    private void EntraEnDisparandoFogueo() 
    {
        NoSoyApartable();
        m_Disparador.DisparoFogueo(m_Orden.GetDescPos());
    }

    // EstadoFantasma

    private void RunFantasma()
    {
        SetHeCumplido();
    }
	
    /// <summary>
    /// Saves the current list flags so EntraEnDejandoDeSerFantasma can put the bicho back into the
    /// same lists, then turns off sight and hearing.
    /// </summary>
    private void EntraEnFantasma() 
    {
        m_uFlagsListas = m_pBicho.GetFlagsListas();
        Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_uFlagsListas, true);
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
        m_pBicho.GetVista().PermiteVista(false);
        m_pBicho.GetOido().PermiteOido(false);
    }
	
    // EstadoDejandoDeSerFantasma

    private void RunDejandoDeSerFantasma()
    {
        SetHeCumplido();
    }

    /// <summary>
    /// m_Estado is still the old state here, so the restore happens only when leaving ST_Fantasma;
    /// from any other state the order completes at once.
    /// </summary>
    private void EntraEnDejandoDeSerFantasma()
    {
        if (m_Estado == TEstado.ST_Fantasma)
        {
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, m_uFlagsListas, true);
            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
            m_pBicho.GetVista().PermiteVista(true);
            m_pBicho.GetOido().PermiteOido(true);
        }
        else
        {
            SetHeCumplido();
        }
    }

    // EstadoMuerto

    private void RunMuerto()
    {
        // Fades while a blink is active: the alpha is remaining over total ticks. With 50 ticks
        // the first frame draws 50/50 = 1.0, then 0.98, down to 0/50 = 0.0; the counter then
        // reaches -1 and the body is hidden, alpha turned off and the bicho taken out of the lists
        // for that mask.
        if (m_iNumTicksParpadeando != -1)
        {
            m_pBicho.GetAnimador().Anim_EnableAlfaModelo3d( (float)(m_iNumTicksParpadeando) / (float)(m_iNumTicksAParpadear) );
            m_iNumTicksParpadeando--;
            if (m_iNumTicksParpadeando == -1)
            {
                // Acabamos de parpadear.
                m_pBicho.SetPintable(false);
                m_pBicho.GetAnimador().Anim_DisableAlfaModelo3d();
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, FL_TARGET_HA_CAMBIADO, true);
            }
        }
    }
	
    /// <summary>
    /// Stops, clears whom the watcher sees, tells the patrol entity unless autonomous, makes the
    /// body pick-up-able as a corpse, then unlinks the patrol entity.
    /// </summary>
    private void EntraEnMuerto()
    {
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
        Para();
        m_Vigilador.GetFlagsAQuienVeo().ClearAll();
        if (!EnEstadoAutonomo())
        {
            m_pEntePatrulla.MsgMeHeMuerto(m_pBicho);
        }
        
        m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_CADAVER);
        
        DesligaEntePatrulla();
    }

    // EstadoEnPoseCostumbrista

    private void RunEnPoseCostumbrista()
    {
	    // Stage 0 goes to ST_Distraido; stage 1 waits for the walk to end and turns to the pose
	    // angle; stage 2 waits for the turn, stops and plays Anim1; stage 3 replays an animation
	    // each time the current one ends.
	    switch (m_uEstadoCostumbrista)
	    {
		    case 0:	// Arrancando
			    SalDelEstadoActual();
			    EntraEnDistraido();
                m_Estado = TEstado.ST_Distraido;
			    break;
		    case 1:	// Yendo al punto
			    if (m_GestorMovimiento.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			    {
				    m_GestorMovimiento.GiraSobreMundo(m_Orden.GetpPose().Angulo, TipoGiro.TIPO_GIRO_RAPIDO);
				    m_uEstadoCostumbrista = 2;
			    }
			    break;
		    case 2:	// Girando
			    if (m_GestorMovimiento.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			    {
				    m_bCacheActivada = true;
				    m_GestorMovimiento.Para();
				    m_GestorAnimPeaton.PonSecuencia(m_Orden.GetpPose().Anim1);
				    m_uEstadoCostumbrista = 3;
			    }
			    break;
		    case 3:	// Animando
			    if (m_GestorAnimPeaton.GetEstado() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
			    {
				    // With fPorcentajeAnim2 = 0.3, a draw below 0.3 plays Anim2 and any other draw
				    // replays Anim1.
				    if (m_Random.GetRandFloat(1.0f, 0.0f) < m_Orden.GetpPose().fPorcentajeAnim2)
				    {
					    m_GestorAnimPeaton.PonSecuencia(m_Orden.GetpPose().Anim2);
				    }
				    else
				    {
					    m_GestorAnimPeaton.PonSecuencia(m_Orden.GetpPose().Anim1);
				    }
			    }
			    break;
	    }
    }

    /// <summary>
    /// Starts at stage 1 by walking to the pose position at 3.0, and makes the bicho non-pushable
    /// while posing.
    /// </summary>
    private void EntraEnEnPoseCostumbrista()
    {
	    m_uEstadoCostumbrista = 1;
	    m_GestorMovimiento.VeAPunto(m_Orden.GetpPose().DescPos, 3.0f, false,
            CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN,
            CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    m_pBicho.SetApartable(false);
    }

    // Huyendo Sin Ropa o sin Arma.

    private void RunHuyendoSinRopaOSinArma()
    {
        // On reaching the exit or failing to, the bicho leaves the lists, stops being drawn and
        // the watcher is turned off; the state itself never changes afterwards.
        switch (m_GestorMovimiento.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO: 
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), false);
                m_pBicho.SetPintable(false);

                m_Vigilador.Desactivar(); 
                break;
            }
        }
    }

    /// <summary>
    /// Tries each exit point in table order and takes the first one VeAPunto accepts; with none
    /// accepted the bicho is sent to its own current position. It is marked incapacitated in both
    /// cases.
    /// </summary>
    private void EntraEnHuyendoSinRopaOSinArma()
    {
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
        m_Vigilador.Desactivar();
        TDescriptorPosicion descPos = new TDescriptorPosicion();
        uint uCantExitPoints = Globals.g_pMundo.GetCantExitPoints();
        TDescriptorPosicion[] paTablaExitPoints = Globals.g_pMundo.GetTablaExitPoints();
        bool bVeAPunto = false; // Controla si alguno de los exit points era válido.

        for (uint i = 0; i < uCantExitPoints && !bVeAPunto; i++)
        {
            descPos.CopyFrom(paTablaExitPoints[i]);
            
            if (Base.RET_OK == m_GestorMovimiento.VeAPunto(descPos, 5.5f, true, 
                CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoMovilidad.TMOV_ALEMAN, 
                203u))
            {
                bVeAPunto = true;
            }
        }

        if (!bVeAPunto)
        {
            descPos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
            m_GestorMovimiento.VeAPunto(descPos, 5.5f, true, 
                CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 
                CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
        }

        m_pBicho.PonFlagIncapacitado();
    }

    // EstadoVolviendoALaPatrulla

    private void RunVolviendoALaPatrulla()
    {
        // While walking back, seeing a bicho flagged FVIS_SOY_RUSO or FVIS_SOY_RUSO_DISFRAZADO
        // before rejoining tells the patrol entity and completes. A failed path turns into
        // fleeing. EnEstadoAutonomo is always true in this state, so on arrival the re-join
        // depends only on bEstoyEnLaPatrulla.
        switch (m_GestorMovimiento.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                if (VeoEnemigo() && !bEstoyEnLaPatrulla)
                {
                    m_pEntePatrulla.MsgVuelvoConConflicto(m_pBicho);
                    SetHeCumplido();
                    bEstoyEnLaPatrulla = true;
                }
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    SalDelEstadoActual();
                    EntraEnHuyendoSinRopaOSinArma();
                    m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                if (EnEstadoAutonomo() && !bEstoyEnLaPatrulla)
                {
                    m_pEntePatrulla.MsgMetemeQueHeVuelto(m_pBicho);
                    bEstoyEnLaPatrulla = true;
                }
                SetHeCumplido();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
        }
    }
	
    /// <summary>
    /// Runs toward the patrol director when it has one; otherwise no new movement is started here.
    /// </summary>
    private void EntraEnVolviendoALaPatrulla()
    {
	    if (m_pEntePatrulla.GetBichoDirector() != null)
	    {
		    m_GestorMovimiento.VeABicho(m_pEntePatrulla.GetBichoDirector(), 5.5f, true, 
                CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR, TTipoMovilidad.TMOV_ALEMAN,
                CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    }
    }

    // EstadoAtadoYAmordazado

    private void RunAtadoYAmordazado()
    {
        // The timer is counted down before the stage checks. Tying sets it to the frame count of
        // sequence 708; with 40 frames it reaches 0 on the 40th tick and the stage moves to
        // EAYA_ESTAR_ATADO.
        if (m_uTimerAYA != 0)
        {
            m_uTimerAYA--;
        }
        switch (m_uEstadoAYA)
        {
            case EAYA_SER_ATADO:
                if (m_uTimerAYA == 0)
                {
                    PasaEstadoAYA(EAYA_ESTAR_ATADO);
                }
                break;
            case EAYA_ESTAR_ATADO:
                // A tied bicho stays tied until MSG_DEJAS_DE_ESTAR_ATONTADO sets
                // FAYA_LEVANTATE_Y_ANDA and the current timer has run out.
                if (m_uTimerAYA == 0 && (m_uFlagsAYA & FAYA_LEVANTATE_Y_ANDA) != 0) 
                {
                    m_pBicho.GetFlagsVisibilidad().Clear(27);
                    m_pBicho.GetFlags().Clear(CBicho.TFlags.FL_SIENDO_ATENDIDO);
                    PasaEstadoAYA(EAYA_LEVANTANDOME);
                }
                break;
            case EAYA_LEVANTANDOME: // Levantandose
                if (m_uTimerAYA == 0)
                {
                    if (m_pBicho.EsUtil())
                    {
                        PasaEstadoAYA(EAYA_MIRANDO_ALREDEDOR);
                    }
                    else
                    {
                        SalDelEstadoActual();
                        EntraEnHuyendoSinRopaOSinArma();
                        m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                    }
                }
                break;
            case EAYA_MIRANDO_ALREDEDOR: // Mirando alrededor
                if (m_uTimerAYA == 0)
                {
                    SalDelEstadoActual();
                    EntraEnVolviendoALaPatrulla();
                    m_Estado = TEstado.ST_VolviendoALaPatrulla;
                }
                break;
        }
    }

    /// <summary>
    /// Marks the bicho useless in the notebook, stops direct collisions, sets the cursor bits, then
    /// starts tying through PasaEstadoAYA.
    /// </summary>
    private void EntraEnAtadoYAmordazado()
    {
        m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
        m_pBicho.GetFlagsVisibilidad().Clear((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
        m_pBicho.GetFlagsCursor().Set(FL_EN_CASA);
        m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
        m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);
        PasaEstadoAYA((uint)(EAYA_SER_ATADO));
    }

    // EstadoAtontado

    private void RunAtontado()
    {
        // Each stage acts when m_iTimerAtontado is 0, and the timer is decremented once at the end
        // of every tick. The fall stages pick sequence 630, 631 or 632, or 640 to 642 when pushed,
        // and load the timer with its frame count before moving to ATN_ESTAR_ATONTADO.
        switch (m_NextAtontadoStage)
        {
            case TAtontadoStage.ATN_DE_PIE:
                {
                    if (m_iTimerAtontado == 0)
                    {
                        if (m_bEmpujado)
                        {
                            m_GestorAnimPeaton.PonSecuencia(640);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(640);
                        }
                        else
                        {
                            m_GestorAnimPeaton.PonSecuencia(630);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(630);
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_ARRODILLADO:
                {
                    if (m_iTimerAtontado == 0)
                    {
                        if (m_bEmpujado)
                        {
                            m_GestorAnimPeaton.PonSecuencia(641);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(641);
                        }
                        else
                        {
                            m_GestorAnimPeaton.PonSecuencia(631);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(631);
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_TUMBADO:
                {
                    if (m_iTimerAtontado == 0)
                    {
                        if (m_bEmpujado)
                        {
                            m_GestorAnimPeaton.PonSecuencia(642);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(642);
                        }
                        else
                        {
                            m_GestorAnimPeaton.PonSecuencia(632);
                            m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(632);
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                    }
                    break;
                }
            case TAtontadoStage.ATN_ESTAR_ATONTADO:
                {
                    m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.ATONTADO);

                    // Lying time = frames of sequence 633 + a random value from m_Random + the
                    // configured duration. With 40 frames, a draw of 10 and a duration of 300 the
                    // bicho lies for 350 ticks; if it is already leaving the stun the timer is
                    // forced to 1, so it stands up next tick.
                    if (m_iTimerAtontado == 0)
                    {
                        m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                        if (m_pBicho.GetBichoRemolqueEnElQueEsta() == null)
                        {
                            m_GestorAnimPeaton.PonSecuencia(633);
                        }
                        // In a trailer the sequence is not set, but its frame count is still used
                        // for the timer.
                        m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(633);
                        // El timer en si en los casos normales.
                        m_iTimerAtontado += (int)(m_Random.GetRandUnsigned(25));

                        if (m_bEmpujado)
                        {
                            m_iTimerAtontado += m_nTiempoEnModoEmpujado;
                        }
                        else if (Dificultad.GetNivelDificultadActual() == Dificultad.ND_FACIL)
                        {
                            m_iTimerAtontado += m_nTiempoEnModoAtontadoFacil;
                        }
                        else
                        {
                            m_iTimerAtontado += m_nTiempoEnModoAtontado;
                        }

                        if (m_bSaliendoDeAtontado)
                        {
                            m_iTimerAtontado = 1;
                        }
                        m_NextAtontadoStage = TAtontadoStage.ATN_LEVANTANDOSE;
                    }
                    break;
                }
            case TAtontadoStage.ATN_LEVANTANDOSE:
                {
                    // Standing up forces normal posture, restores the collision volume, plays 634
                    // and a voice per language flag, then goes to ATN_PREPARA_SORPRENDIDO.
                    if (m_iTimerAtontado == 0)
                    {
                        // Que ya no esta atontado claro ... sino no tardaria 3 seg el levantarse ;-)
                        SalDelModoAtontado();
                        // Forzamos el modo de salida.
                        m_GestorMovimiento.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                        m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                        m_GestorAnimPeaton.PonSecuencia(634);
                        m_iTimerAtontado = m_GestorAnimPeaton.GetNumFramesSecuencia(634);
                        m_NextAtontadoStage = TAtontadoStage.ATN_PREPARA_SORPRENDIDO;

                        // Para permitir los sonidos que emite aqui que no le escuchen y que no se le vea, la visibilidad 
                        // del pobre queda aqui perjudicada.
                        m_pBicho.GetFlagsVisibilidad().Clear((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
                        m_pBicho.GetFlags().Clear(CBicho.TFlags.FL_SIENDO_ATENDIDO);
                        if (m_pBicho.GetHabloEnAleman())
                        {
                            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '3'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL02", VOLUMEN_SONIDO);
                        }
                        else if (m_pBicho.GetHabloEnJapones())
                        {
                            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '3'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP02", VOLUMEN_SONIDO);
                        }
                    }
                    break;
                }
            case TAtontadoStage.ATN_PREPARA_SORPRENDIDO:
                {
                    if (m_iTimerAtontado == 0)
                    {
                        // A useful bicho turns the watcher back on and looks around; one that is
                        // no longer useful flees.
                        if (m_pBicho.EsUtil())
                        {
                            m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.SORPRENDIDO);
                            m_Vigilador.Activar();
                            m_NextAtontadoStage = TAtontadoStage.ATN_MIRANDO_SORPRENDIDO;
                            m_iTimerAtontado = 0;
                            m_GestorAnimPeaton.QuitaSecuencia();
                            m_pBicho.SetApartable(true);
                        }
                        else
                        {
                            SalDelEstadoActual();
                            EntraEnHuyendoSinRopaOSinArma();
                            m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                        }
                    }
                    break;
                }
            case TAtontadoStage.ATN_MIRANDO_SORPRENDIDO:
                {
                    // Runs once; the 100 ticks set here are counted down while the watcher looks
                    // around, then ATN_FIN returns to the patrol or flees.
                    m_iTimerAtontado = 100; // Asi miraremos alrededor un pelin.
                    m_Vigilador.MirarAlrededor();
                    m_NextAtontadoStage = TAtontadoStage.ATN_FIN;
                    break;
                }
            case TAtontadoStage.ATN_FIN:
                {
                    if (m_iTimerAtontado == 0)
                    {
                        if (!m_pBicho.EsUtil())
                        {
                            SalDelEstadoActual();
                            EntraEnHuyendoSinRopaOSinArma();
                            m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                        }
                        else
                        {
                            SalDelEstadoActual();
                            EntraEnVolviendoALaPatrulla();
                            m_Estado = TEstado.ST_VolviendoALaPatrulla;
                        }
                    }
                    break;
                }
        }
        if (m_iTimerAtontado != 0)
        {
            --m_iTimerAtontado;
        }
    }

    /// <summary>
    /// Does nothing while tied. After a trip the bicho is already down, so it goes straight to
    /// lying in ATN_ESTAR_ATONTADO; any other entry stops the managers, leaves the patrol and picks
    /// a fall stage from the current posture.
    /// </summary>
    private void EntraEnAtontado()
    {
        if (m_Estado != TEstado.ST_AtadoYAmordazado)
        {
            // PONEMOS EL MODO ATONTADO.
            m_bSaliendoDeAtontado = false;
            if (m_Estado == TEstado.ST_Tropezado)
            {
                m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
                m_pBicho.GetMotor().Para();
                m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                m_GestorAnimPeaton.PonSecuencia(633);

                m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                m_iTimerAtontado = 0;
                m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.ATONTADO);
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
            }
            else
            {
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
                bEstoyEnLaPatrulla = false;
                m_pBicho.GetFlagsCursor().ClearAll();
                m_pBicho.GetFlagsCursor().Set(CPatrullero.FL_EN_CASA);
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);
                if (!EnEstadoAutonomo())
                {
                    m_pEntePatrulla.MsgSacameQueMeHanAtontado(m_pBicho);
                }
                m_bSaliendoDeAtontado = false;
                m_GestorMovimiento.Para();
                m_Disparador.Para();
                m_Vigilador.Desactivar();
                if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
                {
                    m_GestorMovimiento.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
                }
                m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
                m_pBicho.SetApartable(false);

                // Being hit again while standing up (ST_Atontado at ATN_LEVANTANDOSE) skips the
                // fall and goes straight back to lying.
                bool bResetTimer = true;
                // Si venimos de levantarnos y nos pegan de pasada no hay que inicializar el timer.
                if (m_Estado == TEstado.ST_Atontado && m_NextAtontadoStage == TAtontadoStage.ATN_LEVANTANDOSE)
                {
                    bResetTimer = false;
                }

                m_iTimerAtontado = 0;
                if (bResetTimer)
                {
                    m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                    // Standing-type postures, including side window, side or standing parapet,
                    // half height and the window watch states, map to ATN_DE_PIE; kneeling, low
                    // window and low parapet to ATN_ARRODILLADO; lying and crouched to
                    // ATN_TUMBADO. Any posture not listed keeps ATN_DE_PIE.
                    switch (m_pBicho.GetGEL().GetEstadoLogico())
                    {
                        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_TUMBADO;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_TUMBADO;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_ARRODILLADO;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                        case CGestorEstadosLogicos.TEstadoLogico.EL_BUSCANDO_EN_VENTANA:
                            {
                                m_NextAtontadoStage = TAtontadoStage.ATN_DE_PIE;
                                break;
                            }
                    }
                }
                else
                {
                    m_NextAtontadoStage = TAtontadoStage.ATN_ESTAR_ATONTADO;
                }
            }
        }
    }

    // EstadoTropezado
    private void RunTropezado()
    {
        // When the motor finishes the trip the bicho becomes stunned; m_Estado is still
        // ST_Tropezado, so EntraEnAtontado takes its short path.
        if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            SalDelEstadoActual();
            EntraEnAtontado();
            m_Estado = TEstado.ST_Atontado;
        }
    }

    /// <summary>
    /// Repeated trips while already tripping are ignored. It detaches from the patrol and stops the
    /// managers like a stun, then starts the cable trip in the motor.
    /// </summary>
    private void EntraEnTropezado()
    {
        if (m_Estado != TEstado.ST_Tropezado)
        {
            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
            bEstoyEnLaPatrulla = false;
            m_pBicho.GetFlagsCursor().ClearAll();
            m_pBicho.GetFlagsCursor().Set(CPatrullero.FL_EN_CASA);
            m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
            m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);
            if (!EnEstadoAutonomo())
            {
                m_pEntePatrulla.MsgSacameQueMeHanAtontado(m_pBicho);
            }
            m_GestorMovimiento.Para();
            m_Disparador.Para();
            m_Vigilador.Desactivar();
            m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
            m_pBicho.SetApartable(false);
            m_pBicho.GetMotor().TropiezaConCable();
        }
    }

    /// <summary>
    /// Waits until m_Muerte finishes the reaction, then clears FL_HERIDO. A dead bicho enters
    /// ST_Muerto; a living non-autonomous one re-runs its order, which for an unfinished attack
    /// order with an unchanged target does not restart the state.
    /// </summary>
    private void RunEspecialHerido()
    {
        if (m_Muerte.GetEstado() == CMuerte.TEstado.ST_CUMPLIDO)
        {
            GetFlags().Clear(FL_HERIDO);
            SoyApartable();
            if (m_pBicho.EstaMuertoOMuriendo())
            {
                SalDelEstadoActual();
                EntraEnMuerto();
                m_Estado = TEstado.ST_Muerto;
            }
            else if (!EnEstadoAutonomo())
            {
                EjecutaOrdenActual();
            }
        }
    }

    /// <summary>
    /// Ends when the bicho dies or the run finishes; a living bicho outside the patrol returns or
    /// flees depending on EsUtil, and one still in it re-runs its order.
    /// </summary>
    private void RunEspecialEnZonaDeAtropello()
    {
        if (m_pBicho.EstaMuertoOMuriendo() || MovimientoTerminado())
        {
            GetFlags().Clear(FL_EN_ZONA_DE_ATROPELLO);
            if (!m_pBicho.EstaMuertoOMuriendo())
            {
                if (!bEstoyEnLaPatrulla)
                {
                    if (!m_pBicho.EsUtil())
                    {
                        SalDelEstadoActual();
                        EntraEnHuyendoSinRopaOSinArma();
                        m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                    }
                    else
                    {
                        SalDelEstadoActual();
                        EntraEnVolviendoALaPatrulla();
                        m_Estado = TEstado.ST_VolviendoALaPatrulla;
                    }
                }
                else
                {
                    EjecutaOrdenActual();
                }
            }
        }
    }

    /// <summary>
    /// Sets the watcher's mask of visibility flags it reacts to; the bits are listed by name where
    /// a name exists and by number otherwise.
    /// </summary>
    private void RunEspecialInicio()
    {
	    m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_APUNTABLE);
	    m_Vigilador.Activar();
	    CBitArray FlagsAQuienVeo = m_Vigilador.GetFlagsAQuienVeo();
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO);
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO_DISFRAZADO);
	    FlagsAQuienVeo.Set(2);
	    FlagsAQuienVeo.Set(6);
	    FlagsAQuienVeo.Set(7);
	    FlagsAQuienVeo.Set(8);
	    FlagsAQuienVeo.Set(9);
	    FlagsAQuienVeo.Set(17);
	    FlagsAQuienVeo.Set(15);
	    FlagsAQuienVeo.Set(11);
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_CAMUFLAJEADO);
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
	    FlagsAQuienVeo.Set(27);
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_TIO_EN_PELOTAS);
	    FlagsAQuienVeo.Set(24);
	    FlagsAQuienVeo.Set(38);
	    FlagsAQuienVeo.Set(28);
	    FlagsAQuienVeo.Set(29);
	    FlagsAQuienVeo.Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_DISFRAZADO);
	    FlagsAQuienVeo.Set(41);
	    FlagsAQuienVeo.Set(40);
	    FlagsAQuienVeo.Set(42);
	    m_Disparador.SetMaxTiempoDisparo();
	    GetFlags().Clear(FL_PRIMER_RUN);
    }

    /// <summary>
    /// Sets FL_HERIDO, pauses the shooter when there is a reaction or stops it otherwise, and lets
    /// m_Muerte play the impact. When both a bicho and a dummy are given, the dummy is assigned
    /// last and wins as the last impact source.
    /// </summary>
    private void PonEnEstadoEspecialHerido(TMsgImpacto pMsgImpacto)
    {
        if (! GetFlags().IsSet(FL_HERIDO))
        {
            GetFlags().Set(FL_HERIDO);
            NoSoyApartable();
        }
        int nTipoReaccionHerido = 0;
        CMuerte.TModoMuerte eModoMuerte = CMuerte.TModoMuerte.M_NORMAL;
        m_Muerte.GetDatosImpacto(pMsgImpacto, ref nTipoReaccionHerido, ref eModoMuerte);
        if (nTipoReaccionHerido != 0)
        {
            m_Disparador.Pausa();
        }
        else
        {
            m_Disparador.Para();
        }
        m_Muerte.RecibeImpacto(pMsgImpacto, nTipoReaccionHerido, eModoMuerte);
        if (pMsgImpacto.pBicho != null)
        {
            m_UltTargetImpacto.Asigna(pMsgImpacto.pBicho);
        }
        if (pMsgImpacto.pDummy != null)
        {
            m_UltTargetImpacto.Asigna(pMsgImpacto.pDummy);
        }
        if (!EnEstadoAutonomo())
        {
            // The patrol entity is told of every impact except a knife hit on a bicho that walks
            // alone and last in the formation.
            if (!((pMsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.CUCHILLO)
                && m_pEntePatrulla.VoySoloYUltimoEnLaFormacion(m_pBicho)))
            {
                m_pEntePatrulla.MsgMeHanImpactado(m_UltTargetImpacto);
            }
	    }
        // Cleared so the next SalDelEstadoActual sends no stop notifications to the previous
        // target.
        m_pBichoTargetViejo = null;
    }

    /// <summary>
    /// Skipped while stunned, while visibility bit 27 is set, or when already running; otherwise it
    /// stops shooting and animation and runs to the given point. m_Estado is left alone, because
    /// Run gives the zone flag priority.
    /// </summary>
    private void PonEnEstadoEspecialEnZonaDeAtropello(TVector3 pPos)
    {
        if (!m_pBicho.EstaAtontado() 
            && !m_pBicho.GetFlagsVisibilidad().IsSet(27) 
            && !m_Flags.IsSet(FL_EN_ZONA_DE_ATROPELLO))
	    {
		    if (m_Disparador.EstaEjecutando())
		    {
			    m_Disparador.Para();
		    }
		    m_GestorAnimPeaton.QuitaSecuencia();
		    m_Flags.Set(FL_EN_ZONA_DE_ATROPELLO);
		    TDescriptorPosicion descPos = new TDescriptorPosicion();
		    descPos.Posicion = pPos;

		    descPos.pSector = m_pBicho.GetSector().GetMapa()
				    .FindSectorDirec(m_pBicho.GetPos(), descPos.Posicion, m_pBicho.GetSector());
		    m_GestorMovimiento.Para();
		    m_GestorMovimiento.VeAPunto(descPos, 6.5f, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, 
                false, TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    }
    }

    /// <summary>
    /// The director is the bicho at index 0 of its patrol entity, which must be linked.
    /// </summary>
    private bool SoyDirector()
    {
        return (0 == m_pEntePatrulla.GetIndiceBicho(m_pBicho));
    }

    private CFlags GetFlags()
    {
        return m_Flags;
    }

    private void NotificarSentidos()
    {
	    // Skipped for dead or autonomous bichos; the patrol entity receives the watcher's seen
	    // bichos and dummies and the heard sounds.
	    if (!m_pBicho.EstaMuertoOMuriendo() && !EnEstadoAutonomo())
	    {
		    m_pEntePatrulla.MsgLoQueVeoYLoQueOigo(m_Vigilador.GetConjuntoBichosViendose(), 
			    m_Vigilador.GetConjuntoDummysViendose(), m_pBicho.GetOido().GetListaSonidosOidos());
	    }
    }

    private void Para()
    {
        m_GestorMovimiento.Para();
    }	
	
    /// <summary>
    /// Exit cleanup keyed on the old m_Estado, so it must run before the new state is assigned. It
    /// clears the cache flag, stops state animations, restores pushability, ends the aiming sound
    /// flag, tells the previous target that aiming, shooting or targeting stopped, and restores the
    /// notebook colour.
    /// </summary>
    private void SalDelEstadoActual()
    {
        if (m_bCacheActivada)
        {
            m_bCacheActivada = false;
        }
        switch (m_Estado)
        {
            case TEstado.ST_Buscando:
            case TEstado.ST_Pateando:
            case TEstado.ST_EchandoBulla:
            case TEstado.ST_Esperando:
            case TEstado.ST_Cogiendo:
            case TEstado.ST_ComprobandoCadaver:
            case TEstado.ST_DandoAlarma:
            case TEstado.ST_EnPoseCostumbrista:
            case TEstado.ST_AtadoYAmordazado:                
            case TEstado.ST_Atontado:
            if (!m_pBicho.EstaMuertoOMuriendo())
            {
                m_GestorAnimPeaton.QuitaSecuencia();
            }
            break;
        }
        switch (m_Estado)
        {
		    case TEstado.ST_EncarandoAngulo:
		    case TEstado.ST_Buscando:
		    case TEstado.ST_Pateando:
		    case TEstado.ST_EchandoBulla:
		    case TEstado.ST_Cogiendo:
		    case TEstado.ST_ApuntandoQuieto:
		    case TEstado.ST_ApuntandoEncarando:
		    case TEstado.ST_ApuntandoFijo:
		    case TEstado.ST_ApuntandoEncarandoParaIr:
		    case TEstado.ST_DisparandoEncarando:
		    case TEstado.ST_DisparandoFijo:
		    case TEstado.ST_DisparandoYendoLaBala:
		    case TEstado.ST_DisparandoEncarandoParaIr:
		    case TEstado.ST_ComprobandoCadaver:
		    case TEstado.ST_DandoAlarma:
		    case TEstado.ST_DisparandoFogueo:
			    SoyApartable();
			    break;
        }
        switch (m_Estado)
        {
		    case TEstado.ST_ApuntandoFijo:
		    case TEstado.ST_DisparandoYendoLaBala:
		    case TEstado.ST_DisparandoFijo:
			    NoSoyInteresante();
			    break;
        }
        if (m_pBichoTargetViejo != null)
        {
            switch (m_Estado)
            {
		        case TEstado.ST_DisparandoEncarando:
		        case TEstado.ST_DisparandoFijo:
		        case TEstado.ST_DisparandoYendoLaBala:
                    m_pBichoTargetViejo.Notifica_TeDejoDeDisparar(m_pBicho);
                    break;
            }
            switch (m_Estado)
            {
		        case TEstado.ST_ApuntandoQuieto:
		        case TEstado.ST_ApuntandoEmparrado:
		        case TEstado.ST_ApuntandoEncarando:
		        case TEstado.ST_ApuntandoFijo:
                    m_pBichoTargetViejo.Notifica_TeDejoDeApuntar(m_pBicho);
                    break;
            }
            switch (m_Estado)
            {
                case TEstado.ST_YendoATarget:
		        case TEstado.ST_ApuntandoQuieto:
		        case TEstado.ST_ApuntandoEmparrado:
		        case TEstado.ST_ApuntandoEncarando:
		        case TEstado.ST_ApuntandoFijo:
		        case TEstado.ST_ApuntandoEncarandoParaIr:
		        case TEstado.ST_ApuntandoYendo:
		        case TEstado.ST_ApuntandoMirandoAlrededor:
		        case TEstado.ST_DisparandoEncarando:
		        case TEstado.ST_DisparandoFijo:
		        case TEstado.ST_DisparandoYendoLaBala:
		        case TEstado.ST_DisparandoEncarandoParaIr:
		        case TEstado.ST_DisparandoYendo:
		        case TEstado.ST_DisparandoMirandoAlrededor:
                    m_pBichoTargetViejo.Notifica_TeDejoDeTarget(m_pBicho);
                    break;
            }
        }
        switch (m_Estado)
        {
            case TEstado.ST_HuyendoSinRopaOSinArma:
            case TEstado.ST_AtadoYAmordazado:
            case TEstado.ST_Atontado:
            {
                m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN);
                break;
            }

            case TEstado.ST_EnPoseCostumbrista:
            {
                m_pBicho.SetApartable(false);
                break;
            }
        }
        // Records the current target for attack orders so the next exit can notify it.
        m_pBichoTargetViejo = (esOrdenDeAtaque(m_Orden) ? GetBichoTarget() : null);
    }

    private void DesenfundaArmas()
    {
	    if(!m_Disparador.TestEstaDesenfundandoODesenfundado())
	    {
		    m_Disparador.DesenfundaArma();
	    }
    }
	
    /// <summary>
    /// Builds an IMPACTO_SALVAJE impact with this bicho as source and its position as origin; dead
    /// targets are not kicked.
    /// </summary>
    private void Patea(CBicho pBicho)
    {
	    if(!pBicho.EstaMuertoOMuriendo())
	    {
		    CImpacto Impacto = new CImpacto();
		    Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
		    TMsgImpacto Msg = new TMsgImpacto();
		    Msg.pBicho = m_pBicho;
		    Msg.pImpacto = Impacto;
		    Msg.DescPosOrigen.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
		    pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, Msg);
	    }
    }

    /// <summary>
    /// Checks again that the item is in no container and fits, because time may pass between the
    /// order and the pick.
    /// </summary>
    private void Coge(CBicho pBicho)
    {
        // Para evitar la posibilidad de que el bicho que cojo
        // sea de alguien (del escenario !?)
        if (null==pBicho.GetBichoContenedorEnElQueEsta()
            && m_pBicho.CompruebaSiCabeEnInventario(pBicho))
        {
            Pri_MeteBichoEnInventario(pBicho);
        }
    }
	
    private void SetHeCumplido()
    {
        GetFlags().Set(FL_CUMPLIDO);
    }

    private void SetHeFallado()
    {
        GetFlags().Set(FL_FALLADO);
    }

    /// <summary>
    /// Besides answering, a failed movement sets FL_FALLADO.
    /// </summary>
    private bool MovimientoTerminado()
    {
        bool bRes = false;
        switch (m_GestorMovimiento.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                SetHeFallado();
                bRes = true;
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                bRes = true;
                break;
        }
        return bRes;
    }

    private bool AnimCumplida()
    {
        return(m_GestorAnimPeaton.GetEstado() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO);
    }

    private bool TiempoCumplido()
    {
        return(m_Orden.GetTiempoDec() == 0);
    }

    /// <summary>
    /// An idle shooter also counts as finished.
    /// </summary>
    private bool DisparadorCumplido()
    {
        bool bRes = false;
        switch (m_Disparador.GetEstado())
        {
		    case CGestorDisparador.TEstado.ST_SIN_HACER_NADA:
		    case CGestorDisparador.TEstado.ST_CUMPLIDO:
		    case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
		    case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
		    case CGestorDisparador.TEstado.ST_FALLADO:
                bRes = true;
                break;
        }
        return bRes;
    }

    private bool VigiladorCumplido()
    {
        return(m_Vigilador.Terminado());
    }

    /// <summary>
    /// Running or paused movement leaves the flags alone.
    /// </summary>
    private void TestMovimientoTerminado()
    {
        switch (m_GestorMovimiento.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                break;
		    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                SetHeCumplido();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                SetHeFallado();
                break;
        }
    }

    private void TestAnimCumplida()
    {
        if (AnimCumplida())
        {
            SetHeCumplido();
        }
    }

    private void TestTiempoCumplido()
    {
        if (TiempoCumplido())
        {
            SetHeCumplido();
        }
    }

    private void TestDisparadorCumplido()
    {
        if (DisparadorCumplido())
        {
            SetHeCumplido();
        }
    }

    private void TestVigiladorCumplido()
    {
	    if (VigiladorCumplido())
        {
            SetHeCumplido();
        }
    }

    /// <summary>
    /// The order counts as changed when its content differs or the previous one finished. For
    /// attack orders FL_TARGET_RECIEN_ASIGNADO is set on every call, and FL_TARGET_HA_CAMBIADO when
    /// the old target, order type, bicho-or-dummy kind or scene of the target differs.
    /// </summary>
    private bool OrdenHaCambiado(TOrden Orden)
   	{
		bool bRes = m_Orden.memcmp(Orden) != 0
		    || m_Flags.IsAnySet(FL_CUMPLIDO | FL_FALLADO);
		if (esOrdenDeAtaque(Orden))
		{
			m_Flags.Set(FL_TARGET_RECIEN_ASIGNADO);
			if (m_pBichoTargetViejo != Orden.GetpTarget().GetBichoAunqueSeaDummy()
				|| m_Orden.GetTipo() != Orden.GetTipo()
                || m_Orden.GetpTarget().EsBicho() != Orden.GetpTarget().EsBicho() 
                || !Misc.CompruebaPosicionesPertenecenAlMismoEscenario(GetDescPosTarget(), Orden.GetpTarget().GetDescPos()))
			{
				GetFlags().Set(FL_TARGET_HA_CAMBIADO);
			}
		}
		return(bRes);
    }

    /// <summary>
    /// Attack orders restart only when finished or retargeted; APUNTA sent again at the same target
    /// with a new posture is copied but keeps the current aim state. Non-attack orders always
    /// restart, and a restart clears FL_CUMPLIDO and FL_FALLADO.
    /// </summary>
    private bool HayQueEjecutarOrden()
    {
	    bool bRes = (GetFlags().IsAnySet(FL_CUMPLIDO | FL_FALLADO | FL_TARGET_HA_CAMBIADO))
		    || !esOrdenDeAtaque(m_Orden);

	    if (bRes)
	    {
		    m_Flags.Clear(FL_CUMPLIDO | FL_FALLADO);
	    }
	    return(bRes);
    }

    /// <summary>
    /// HayQueEjecutarOrden is evaluated first, so its flag clearing happens even when the wounded,
    /// run-over or climbing checks then block the change. ESCANEA and DEJA_DE_ESCANEAR change no
    /// state, while GRITAR_ALARMA and NINGUNA complete at once.
    /// </summary>
    private void EjecutaOrdenActual()
    {
	    if (HayQueEjecutarOrden()
		    && !GetFlags().IsAnySet(FL_HERIDO | FL_EN_ZONA_DE_ATROPELLO)
		    && !m_pBicho.EstaEscalando())
	    {
		    switch (m_Orden.GetTipo())
		    {
			    case TOrden.TTipoOrden.ESCANEA:
			    case TOrden.TTipoOrden.DEJA_DE_ESCANEAR:
				    {
					    break;
				    }
			    case TOrden.TTipoOrden.DISTRAETE:
			    {
                        SalDelEstadoActual();
                        EntraEnDistraido();
                        m_Estado = TEstado.ST_Distraido;
				    break;
			    }
			    case TOrden.TTipoOrden.VE_A_PUNTO:
			    {
                        SalDelEstadoActual();
                        EntraEnYendoAPunto();
                        m_Estado = TEstado.ST_YendoAPunto;
				    break;
			    }	
			    case TOrden.TTipoOrden.VE_A_TARGET:
			    {
                        SalDelEstadoActual();
                        EntraEnYendoATarget();
                        m_Estado = TEstado.ST_YendoATarget;
				    break;
			    }
			    case TOrden.TTipoOrden.PASA_POR_TRANSFER:
			    {
                        SalDelEstadoActual();
                        EntraEnPasandoPorTransfer();
                        m_Estado = TEstado.ST_PasandoPorTransfer;
				    break;
			    }
			    case TOrden.TTipoOrden.VE_A_PUNTO_EN_FORMACION:
			    {
                        SalDelEstadoActual();
                        EntraEnYendoAPuntoEnFormacion();
                        m_Estado = TEstado.ST_YendoAPuntoEnFormacion;
				    break;
			    }
			    case TOrden.TTipoOrden.VE_A_PUNTO_Y_ENCARA:
			    {
                        SalDelEstadoActual();
                        EntraEnYendoAPuntoParaEncarar();
                        m_Estado = TEstado.ST_YendoAPuntoParaEncarar;
				    break;
			    }
			    case TOrden.TTipoOrden.ATIENDE_CADAVER:
			    {
                        SalDelEstadoActual();
                        EntraEnComprobandoCadaver();
                        m_Estado = TEstado.ST_ComprobandoCadaver;
                        break;
			    }
			    case TOrden.TTipoOrden.MIRA_ALREDEDOR:
			    {
                        SalDelEstadoActual();
                        EntraEnMirandoAlrededor();
                        m_Estado = TEstado.ST_MirandoAlrededor;
				    break;
			    }
			    case TOrden.TTipoOrden.ENCARA_ANGULO:
			    {
                        SalDelEstadoActual();
                        EntraEnEncarandoAngulo();
                        m_Estado = TEstado.ST_EncarandoAngulo;
				    break;
			    }
			    case TOrden.TTipoOrden.ENCARA_POSICION:
			    {
                        SalDelEstadoActual();
                        EntraEnEncarandoPosicion();
                        m_Estado = TEstado.ST_EncarandoPosicion;
				    break;
			    }
			    case TOrden.TTipoOrden.CAMBIA_POSTURA:
			    {
                        SalDelEstadoActual();
                        EntraEnCambiandoPostura();
                        m_Estado = TEstado.ST_CambiandoPostura;
				    break;
			    }
			    case TOrden.TTipoOrden.DEJA_LO_QUE_HACES:
			    {
                        SalDelEstadoActual();
                        EntraEnEsperandoOrdenes();
                        m_Estado = TEstado.ST_EsperandoOrdenes;
				    break;
			    }
			    case TOrden.TTipoOrden.DISPARA_FOGUEO:
			    {
                        SalDelEstadoActual();
                        EntraEnDisparandoFogueo();
                        m_Estado = TEstado.ST_DisparandoFogueo;
				    break;
			    }
			    case TOrden.TTipoOrden.DEJA_DE_SER_FANTASMA:
			    {
                        SalDelEstadoActual();
                        EntraEnDejandoDeSerFantasma();
                        m_Estado = TEstado.ST_DejandoDeSerFantasma;
				        break;
			    }
			    case TOrden.TTipoOrden.SE_FANTASMA:
			    {
                        SalDelEstadoActual();
                        EntraEnFantasma();
                        m_Estado = TEstado.ST_Fantasma;
				    break;
			    }
			    case TOrden.TTipoOrden.APUNTA_CON_RETARDO:
			    {
                        SalDelEstadoActual();
                        EntraEnApuntandoEmparrado();
                        m_Estado = TEstado.ST_ApuntandoEmparrado;
			        break;
			    }
			    case TOrden.TTipoOrden.APUNTA:
			    {
                        SalDelEstadoActual();
                        EntraEnApuntandoEncarando();
                        m_Estado = TEstado.ST_ApuntandoEncarando;
			        break;
			    }
			    case TOrden.TTipoOrden.APUNTA_QUIETO:
			    {
                        SalDelEstadoActual();
                        EntraEnApuntandoQuieto();
                        m_Estado = TEstado.ST_ApuntandoQuieto;
			        break;
			    }
			    case TOrden.TTipoOrden.DISPARA:
			    {
                        SalDelEstadoActual();
                        EntraEnDisparandoEncarando();
                        m_Estado = TEstado.ST_DisparandoEncarando;
			        break;
			    }
			    case TOrden.TTipoOrden.DETEN:
			    {
                        SalDelEstadoActual();
                        EntraEnDeteniendoYendo();
                        m_Estado = TEstado.ST_DeteniendoYendo;
			        break;
			    }
			    case TOrden.TTipoOrden.BUSCA:
			    {
                        SalDelEstadoActual();
                        EntraEnBuscando();
                        m_Estado = TEstado.ST_Buscando;
			        break;
			    }
			    case TOrden.TTipoOrden.PATEA:
			    {
                        SalDelEstadoActual();
                        EntraEnPateando();
                        m_Estado = TEstado.ST_Pateando;
			        break;
			    }
			    case TOrden.TTipoOrden.COGE:
			    {
                        SalDelEstadoActual();
                        EntraEnCogiendo();
                        m_Estado = TEstado.ST_Cogiendo;
			        break;
			    }
			    case TOrden.TTipoOrden.ECHA_BULLA:
			    {
                        SalDelEstadoActual();
                        EntraEnEchandoBulla();
                        m_Estado = TEstado.ST_EchandoBulla;
			        break;
			    }
			    case TOrden.TTipoOrden.SAL_DE_HABITACULO:
			    {
                        SalDelEstadoActual();
                        EntraEnSaliendo();
                        m_Estado = TEstado.ST_Saliendo;
			        break;
                }
			    case TOrden.TTipoOrden.ESPERA:
			    {
                        SalDelEstadoActual();
                        EntraEnEsperando();
                        m_Estado = TEstado.ST_Esperando;
			        break;
			    }
			    case TOrden.TTipoOrden.ENFUNDA:
			    {
                        SalDelEstadoActual();
                        EntraEnEnfundando();
                        m_Estado = TEstado.ST_Enfundando;
			        break;
			    }
			    case TOrden.TTipoOrden.HAZTE_INVISIBLE:
			    {
                        SalDelEstadoActual();
                        EntraEnHaciendoseInvisible();
                        m_Estado = TEstado.ST_HaciendoseInvisible;
			        break;
			    }
			    case TOrden.TTipoOrden.HAZTE_VISIBLE:
			    {
                        SalDelEstadoActual();
                        EntraEnHaciendoseVisible();
                        m_Estado = TEstado.ST_HaciendoseVisible;
			        break;
			    }
			    case TOrden.TTipoOrden.MIRA_FACIL_TARGET:
			    {
   			        SalDelEstadoActual();
                    EntraEnMirandoAliadoFacil();
                    m_Estado = TEstado.ST_MirandoAliadoFacil;
                    break;
                }
			    case TOrden.TTipoOrden.POSE_COSTUMBRISTA:
                {
			        SalDelEstadoActual();
			        EntraEnEnPoseCostumbrista();
			        m_Estado = TEstado.ST_EnPoseCostumbrista;
			        break;
                }
			    case TOrden.TTipoOrden.ACTIVA_LA_CACHE:
                {
			        SalDelEstadoActual();
			        EntraEnActivandoLaCache();
			        m_Estado = TEstado.ST_ActivandoLaCache;
			        break;
                }
			    case TOrden.TTipoOrden.GRITAR_ALARMA:
			    {
				    LanzaAlarma();
				    SetHeCumplido();
			        break;
			    }
			    case TOrden.TTipoOrden.NINGUNA:
			    {
				    SetHeCumplido();
				    break;
			    }
		    }
	    }
    }

    /// <summary>
    /// Copies the patrol entity's cursor flags and its bicho flags to set and clear onto the bicho,
    /// unless it is dead or dying.
    /// </summary>
    private void EstablecerFlags()
    {
	    GetFlags().Clear(FL_TARGET_RECIEN_ASIGNADO | FL_TARGET_HA_CAMBIADO);
	    if (!m_pBicho.EstaMuertoOMuriendo())
	    {
		    m_pBicho.GetFlagsCursor().Establecer(m_pEntePatrulla.GetFlagsCursor());
		    m_pBicho.GetFlags().Set(m_pEntePatrulla.GetFlagsBichoAActivar());
		    m_pBicho.GetFlags().Clear(m_pEntePatrulla.GetFlagsBichoABorrar());
	    }
    }

    /// <summary>
    /// Falls back to 6.5 running or 3.5 walking when the order gives no speed.
    /// </summary>
    private float GetVelOrden()
    {
	    float fRes = m_Orden.GetVel();
	    if (fRes == CGestorMovimiento.SIN_ESPECIFICAR_VELOCIDAD)
	    {
		    fRes = (m_Orden.GetCorriendo()) ? 6.5f : 3.5f;
	    }
	    return(fRes);
    }

    private void DisparaATarget()
    {
	    LanzaAlarma();
	    m_Disparador.DisparoATarget(GetpTarget());
    }
	
    private void DisparaFogueoATarget()
    {
	    LanzaAlarma();
	    m_Disparador.DisparoFogueo(GetDescPosTarget());
    }
	
    private float Dist2Target()
    {
        return (Misc.Dist2BichoADescPos(m_pBicho, GetDescPosTarget()));
    }
	
    private bool EstoyCercaDeTarget(float fDist2)
    {
        return (Misc.EstaCercaDe(m_pBicho, GetBichoTarget(), TTipoMovilidad.TMOV_ALEMAN, fDist2));
    }

    /// <summary>
    /// These five states run without the patrol entity: they skip flag sync, sensing reports and
    /// forwarding, and keep running after FL_CUMPLIDO.
    /// </summary>
    private bool EnEstadoAutonomo()
    {
        return(m_Estado == TEstado.ST_HuyendoSinRopaOSinArma 
            || m_Estado == TEstado.ST_VolviendoALaPatrulla
            || m_Estado == TEstado.ST_AtadoYAmordazado
            || m_Estado == TEstado.ST_Atontado
            || m_Estado == TEstado.ST_Tropezado);
    }
	
    /// <summary>
    /// Targets outside the bicho's scene get a zero-angle turn on the spot instead.
    /// </summary>
    private void GiraHacia(TDescriptorPosicion DescPos)
    {
	    Para();

	    if (Misc.CompruebaPosicionEnEscenarioDeBicho(m_pBicho, DescPos))
	    {
		    m_GestorMovimiento.GiraHaciaPos(DescPos, TipoGiro.TIPO_GIRO_RAPIDO);
	    }
	    else
	    {
		    m_GestorMovimiento.GiraSobreBicho(TAngulo.c_ZeroAng, TipoGiro.TIPO_GIRO_RAPIDO);
	    }
    }
		
    private void GiraHaciaTarget()
    {
	    GiraHacia(GetDescPosTarget());
    }
	
    private void GiraHaciaTargetIntuido()
    {
	    GiraHacia(m_PosTargetIntuida.GetDescPosIntuida());
    }
	
    private void VeATarget(float fVel, bool bCorriendo, 
        CGestorEstadosLogicos.TEstadoLogico Postura = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
    {
    	m_GestorMovimiento.VeABicho(GetBichoTarget(),
				    fVel, bCorriendo, Postura, TTipoUso.USO_APROXIMAR, TTipoMovilidad.TMOV_ALEMAN,
                    CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
    }
	
    private void VeATargetCorriendo()
    {
    	VeATarget(6.5f, true);
    }
	
    private void VeATargetAndando()
    {
    	VeATarget(3.5f, false);
    }
	
    /// <summary>
    /// A nonzero result from VeAPunto means the chase point was refused, and the bicho then heads
    /// to the position of the patroller nearest the target.
    /// </summary>
    private void PersigueATarget(float fVel, bool bCorriendo, 
        CGestorEstadosLogicos.TEstadoLogico Postura = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
    {
	    TDescriptorPosicion descPosPersecucion = GetDescPosPersecucion();

	    if (m_GestorMovimiento.VeAPunto(descPosPersecucion, fVel, bCorriendo, Postura, false,
                TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE) != 0)
	    {
		    m_GestorMovimiento.VeAPunto(GetDescPosApoyarAOtro(), fVel, bCorriendo, Postura, false,
                    TTipoMovilidad.TMOV_ALEMAN, CSectores.AL_SECTOR_ALEMAN_ESCALABLE);
	    }
    }

    private void PersigueATargetCorriendo()
    {
	    PersigueATarget(6.5f, true);
    }	  
	
    /// <summary>
    /// For a bicho target the intuited position is used, for a dummy its bicho's position; a
    /// missing sector falls back first to the bicho's descriptor, then to the target's own.
    /// </summary>
    private TDescriptorPosicion GetDescPosPersecucion()
    {
	    TDescriptorPosicion DescPos = new TDescriptorPosicion();
	    if (GetpTarget().EsBicho())
	    {
		    DescPos.CopyFrom(m_PosTargetIntuida.GetDescPosIntuida());
	    }
	    else
	    {
		    DescPos.CopyFrom(GetpTarget().GetpDescPosBicho());
	    }
	    if (DescPos.pSector == null)
	    {
		    DescPos.CopyFrom(GetpTarget().GetDescPosBicho());
	    }
	    if (DescPos.pSector == null)
	    {
		    DescPos.CopyFrom(GetpTarget().GetDescPos());
	    }

	    return(DescPos);
    }
	
    /// <summary>
    /// Uses this patroller itself when the patrol entity finds none nearer.
    /// </summary>
    private TDescriptorPosicion GetDescPosApoyarAOtro() 
    {
        CPatrullero pPatrullero = m_pEntePatrulla.PatrulleroMasCercanoATarget(GetpTarget());
        if (pPatrullero == null)
        {
            pPatrullero = this;
        }
        return pPatrullero.GetDescPosApoyo();
    }
	
    // VIGILADOR

    private void Escanea()
    {
	    m_Vigilador.Escanear();
    }
	
    /// <summary>
    /// Stops moving, then fixes the view on the target only when it is in this scene.
    /// </summary>
    private void MiraATarget()
    {
	    m_GestorMovimiento.Para();
	    m_Vigilador.FijaVistaEnTargetSiEstaEnMiEscenario(GetpTarget(), CVigilador.AQUIEN_VEO_TODO);
    }

    private void MiraAlFrente()
    {
	    m_Vigilador.SetCabezaLibre();
    }

    private void MiraATargetDistraido()
    {
	    m_Vigilador.FijaVistaEnTargetSiEstaEnMiEscenario(GetpTarget(), 290u);
    }

    private void MiraALosLados()
    {
	    m_Vigilador.MirarLados(2);
    }

    private void MiraAlrededor()
    {
	    m_Vigilador.MirarAlrededor();
    }

    private void MiraAPosicion(TDescriptorPosicion pDescPos)
    {
	    m_Vigilador.AproxVistaAPuntoSiEstaEnMiEscenario(pDescPos, 73u);
    }

    private void MiraAPosicionPrimaria()
    {
	    MiraAPosicion(m_Orden.GetpDescPos());
    }

    private void MiraAPosicionSecundaria()
    {
	    MiraAPosicion(m_pEntePatrulla.GetpDescPosSecundaria());
    }

    /// <summary>
    /// Reports the target as lost together with the position it was last chased to.
    /// </summary>
    private void NotificaPerdida()
    {
	    Globals.g_pMundo.GetIntendencia().EVI_PerdidoAliado(GetBichoTarget(), GetDescPosPersecucion());
    }

    // ESTAR_APARTABLE

    private void SoyApartable()
    {
	    m_pBicho.SetApartable(true);
    }

    private void NoSoyApartable()
    {
	    m_pBicho.SetApartable(false);
    }

    //NOTIFICA TE_TOMO_DE_TARGET

    private void NotificaTomoTarget()
    {
	    GetBichoTarget().Notifica_TeTomoDeTarget(m_pBicho);
    }

    private void NotificaApunto()
    {
	    GetBichoTarget().Notifica_TeEstoyApuntando(m_pBicho);
    }

    private void NotificaDisparo()
    {
	    GetBichoTarget().Notifica_TeEstoyDisparando(m_pBicho);
    }
	
    // SONIDOS
    // SER_INTERESANTE

    private void SoyInteresante()
    {
	    // Desencadena sonidos especiales de aleman apuntandote !!
	    m_pBicho.GetFlagsVisibilidad().Set((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_APUNTAME);
    }

    private void NoSoyInteresante()
    {
	    m_pBicho.GetFlagsVisibilidad().Clear((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_ALEMAN_APUNTAME);
    }

    // Atadiller los Atamiller

    private void PasaEstadoAYA(uint _uEstadoAYA)
    {
        // Each case plays a sequence and loads m_uTimerAYA from its frame count. Any other value,
        // including EAYA_NULO, leaves the tied mode and returns to the patrol or flees;
        // m_uEstadoAYA is then not assigned because the main state has already changed.
        var bAsignaEstado = true;
        
        switch (_uEstadoAYA)
        {
            case EAYA_SER_ATADO:
                m_Vigilador.Desactivar();
                m_pBicho.SetApartable(false);
                m_pBicho.GetFlagsVisibilidad().Set(27);
                m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_CADAVER);
                m_GestorAnimPeaton.PonSecuencia(708);
                m_uTimerAYA = (uint)m_GestorAnimPeaton.GetNumFramesSecuencia(708);
                m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                // Plain assignment, so any FAYA_LEVANTATE_Y_ANDA left from before is cleared when
                // tying starts.
                m_uFlagsAYA = FAYA_TOCA_SONIDO;
                break;
            case EAYA_ESTAR_ATADO:
                // Inside a trailer both the voice and sequence 709 are skipped, and the sound bit
                // stays set; the timer still uses the frame count of 709.
                if (m_pBicho.GetBichoRemolqueEnElQueEsta() == null)
                {
                    if ((m_uFlagsAYA & FAYA_TOCA_SONIDO) != 0)
                    {
                        if (m_pBicho.GetHabloEnAleman())
                        {
                            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '9'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL09", 0.75f);
                        }
                        else if (m_pBicho.GetHabloEnJapones())
                        {
                            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '9'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP09", 0.75f);
                        }
                        m_uFlagsAYA &= ~FAYA_TOCA_SONIDO;
                    }
                    m_GestorAnimPeaton.PonSecuencia(709);
                }
                m_uTimerAYA = (uint)m_GestorAnimPeaton.GetNumFramesSecuencia(709);
                break;
            case EAYA_LEVANTANDOME:
                m_GestorAnimPeaton.PonSecuencia(710);
                m_uTimerAYA = (uint)m_GestorAnimPeaton.GetNumFramesSecuencia(710);
                m_uFlagsAYA |= FAYA_LEVANTANDOSE;
                break;
            case EAYA_MIRANDO_ALREDEDOR:
                {
                    m_GestorAnimPeaton.QuitaSecuencia();
                    if (m_pBicho.EsUtil())
                    {
                        m_GestorPegotes.PonPegote(CGestorPegotes.TEventoPegote.SORPRENDIDO);
                        m_Vigilador.Activar();
                        m_pBicho.SetApartable(true);
                        m_uTimerAYA = 100;
                        m_Vigilador.MirarAlrededor();

                    }
                    else
                    {
                        SalDelEstadoActual();
                        EntraEnHuyendoSinRopaOSinArma();
                        m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                    }
                    break;
                }
            default:
                {
                    SalDelModoAtadoYAmordazado();
                    if (m_pBicho.EsUtil())
                    {
                        SalDelEstadoActual();
                        EntraEnVolviendoALaPatrulla();
                        m_Estado = TEstado.ST_VolviendoALaPatrulla;
                    }
                    else
                    {
                        SalDelEstadoActual();
                        EntraEnHuyendoSinRopaOSinArma();
                        m_Estado = TEstado.ST_HuyendoSinRopaOSinArma;
                    }
                    bAsignaEstado = false;
                    break;
                }
        }
        if (bAsignaEstado)
        {
            m_uEstadoAYA = _uEstadoAYA;
        }
    }

    /// <summary>
    /// Checks the seen bichos first, then the seen dummies' bichos, stopping at the first flagged
    /// FVIS_SOY_RUSO or FVIS_SOY_RUSO_DISFRAZADO.
    /// </summary>
    private bool VeoEnemigo()
    {
	    TBichoViendose[] paBichos = m_pBicho.GetVista().GetConjuntoBichosViendose().m_paElementos;
	    int iNumBichosViendose =
		    m_pBicho.GetVista().GetConjuntoBichosViendose().Cuenta();
	    bool bRes = false;
	    for (int iEnemigo = 0; iEnemigo < iNumBichosViendose && !bRes; iEnemigo++)
	    {
		    CBicho pBicho = paBichos[iEnemigo].pBicho;
		    if (pBicho.GetFlagsVisibilidad().IsSet((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO)
			    || pBicho.GetFlagsVisibilidad()
			    .IsSet((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO_DISFRAZADO))
		    {
			    bRes = true;
		    }
	    }
 	    TDummyViendose[] paDummys = 
		    m_pBicho.GetVista().GetConjuntoDummysViendose().m_paElementos;
	    int iNumDummysViendose =
		    m_pBicho.GetVista().GetConjuntoDummysViendose().Cuenta();
	    for (int iEnemigo = 0; iEnemigo < iNumDummysViendose && !bRes; iEnemigo++)
	    {
		    CBicho pBicho = paDummys[iEnemigo].pDummy.GetBicho();
		    if (pBicho.GetFlagsVisibilidad().IsSet(
				    (int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO)
			    || pBicho.GetFlagsVisibilidad().IsSet(
					    (int)CFlagsVisibilidad.TFlagEjecVis.FVIS_SOY_RUSO_DISFRAZADO))
		    {
			    bRes = true;
		    }
	    }
	    return(bRes);
    }

    private int miSav(ISavRW _pRW)
    {
		// Recuperar las referencias que no han sido guardadas en el metodo Serialise
		// porque nos las dan en el momento del LoadFichero o nos las han dado
		// con anterioridad.
		if (_pRW.IsReading())
		{
			m_GestorMovimiento.LigaDisparador(m_Disparador);
			m_Vigilador.LigaGestorMovimiento(m_GestorMovimiento);
			m_Muerte.LigaGestorMovimiento(m_GestorMovimiento);
		}

        return (Base.RET_OK);
    }

    // EstadoAtontado
	
    private void SalDelModoAtontado()
    {
        // The cursor reset runs on every call; the rest runs once per stun because of
        // m_bSaliendoDeAtontado. When the bicho is already lying at ATN_LEVANTANDOSE its timer is
        // zeroed, so it stands up on the next tick.
        m_pBicho.GetFlagsCursor().ClearAll();
	    m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
	    m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);	
	    m_GestorPegotes.QuitaPegote();
	    if (!m_bSaliendoDeAtontado)
	    {
		    m_bSaliendoDeAtontado = true;
		    m_pBicho.GetFlagsVisibilidad().Clear((int)CFlagsVisibilidad.TFlagEjecVis.FVIS_RECIBO_COLISIONES_DIRECTAS);
		    if (m_NextAtontadoStage == TAtontadoStage.ATN_LEVANTANDOSE)
		    {
			    m_iTimerAtontado = 0;
		    }
	    }
    }

    /// <summary>
    /// Clears the AYA flags and the tied marks, turns the watcher back on and restores the
    /// collision volume; m_uEstadoAYA itself is left unchanged.
    /// </summary>
    private void SalDelModoAtadoYAmordazado()
    {
        m_uFlagsAYA = FAYA_NULO;
        m_pBicho.GetFlagsCursor().ClearAll();
	    m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
	    m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);
        m_Vigilador.Activar();
	    m_pBicho.GetFlagsVisibilidad().Clear(27);
        m_pBicho.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_CADAVER);
	    m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
    }

    // EstadoComprobandoCadaver

    private void Pri_MarcaCadaveres()
    {
	    // 40 × 40 = 1600, so only dead or dying soldiers and patrollers in the same scene within
	    // 40 units are sent the message, carrying a container with 50.
	    const float DIST2_ACERCAMIENTO = 40.0f * 40.0f;

        System.Collections.Generic.LinkedListNode<CBicho> iter = Globals.g_pMundo.GetListaBichosVisibles().realList.First;
        while (iter != null)
        {
            CBicho pBicho = iter.Value;

		    if (pBicho.EstaMuertoOMuriendo()
			    && pBicho.GetSector().GetIndiceEscenario() == m_pBicho.GetSector().GetIndiceEscenario()
			    && GlobalMembers.Dist2Vector(pBicho.GetPos(), m_pBicho.GetPos()) < DIST2_ACERCAMIENTO)
		    {
			    var eTipoBicho = (TipoBicho)(pBicho.GetTipoBicho());
			    if (eTipoBicho == TipoBicho.TPB_SOLDADO || eTipoBicho == TipoBicho.TPB_PATRULLERO)
			    {
				    pBicho.RecibeMensaje((int)TMensaje.MSG_DEJA_UN_CADAVER_INMOVIL_QUITAME_LA_ROPA, new MsgTypeContainer(50));
			    }
		    }

            iter = iter.Next;
	    }
    }

    /// <summary>
    /// Acts only on a naked bicho: records where it happened and empties the list and count of
    /// those who came to look, so new askers can be sent.
    /// </summary>
    private void SetDatosDesnudo(TDescriptorPosicion _descPos)
    {
	    if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DESNUDO))
	    {
		    m_descPosDondeMeQuitaronElUniforme.CopyFrom(_descPos);

		    // De paso un poco de limpieza energica aqui.
		    m_ListaAlemanesEnCaminoATP.Init();
		    m_uNumAlemanesMeHanVistoATP = 0;
	    }
    }

    /// <summary>
    /// MIRA_FACIL_TARGET counts as an attack order; DETEN and VE_A_TARGET do not.
    /// </summary>
    private static bool esOrdenDeAtaque(TOrden Orden)
    {
	    bool bRes = false;
	    TOrden.TTipoOrden tipo = Orden.GetTipo();
	    if (tipo == TOrden.TTipoOrden.APUNTA || tipo == TOrden.TTipoOrden.DISPARA ||
		    tipo == TOrden.TTipoOrden.APUNTA_CON_RETARDO || tipo == TOrden.TTipoOrden.APUNTA_QUIETO ||
		    tipo == TOrden.TTipoOrden.MIRA_FACIL_TARGET)
	    {
		    bRes = true;
	    }
	    return(bRes);
    }

    /// <summary>
    /// Null after BorraVars, DesligaEntePatrulla and death; many paths call it after only an
    /// EnEstadoAutonomo check.
    /// </summary>
    private CEntePatrulla m_pEntePatrulla;
    private CBicho m_pBichoQueMeAcecha;
    /// <summary>
    /// Target recorded at the last state exit during an attack order, used to send stop
    /// notifications.
    /// </summary>
    private CBicho m_pBichoTargetViejo;
    private CBicho m_pBichoTargetColisionado;
    private CBicho m_pUltimaMorsaQueMeMordio;
    private CBicho m_pBichoACoger;
    private TOrden m_Orden = new TOrden();
    private TEstado m_Estado;
    private CTargetVisto m_UltTargetImpacto = new CTargetVisto();
    /// <summary>
    /// Capped at 3 by MSG_DIME_DONDE_TE_DESPELOTARON and reset by SetDatosDesnudo.
    /// </summary>
    private uint m_uNumAlemanesMeHanVistoATP;
    private uint m_uTicksParaDisparar;
    private uint m_uTicksSeguidosViendoTarget;
    private CFlags m_Flags = new CFlags();
    private CGestorDisparador m_Disparador = new CGestorDisparador();
    private CMuerte m_Muerte = new CMuerte();
    private CGestorMovimiento m_GestorMovimiento = new CGestorMovimiento();
    private CGestorAnimPeaton m_GestorAnimPeaton = new CGestorAnimPeaton();
    private CVigilador m_Vigilador = new CVigilador();
    private CGestorPegotes m_GestorPegotes = new CGestorPegotes();
    private TPosTargetIntuida m_PosTargetIntuida = new TPosTargetIntuida();

    // Variables para Manejo de Atontado.
    private TAtontadoStage m_NextAtontadoStage;
    /// <summary>
    /// Ticks left before the current atontado stage acts; decremented at the end of each
    /// RunAtontado tick and never below 0.
    /// </summary>
    private int m_iTimerAtontado;
    /// <summary>
    /// Chooses the pushed sequences 640 to 642 and the pushed duration.
    /// </summary>
    private bool m_bEmpujado;
    private int m_nTiempoEnModoAtontado;
    private int m_nTiempoEnModoAtontadoFacil;
    private int m_nTiempoEnModoEmpujado;
    /// <summary>
    /// Set once a stun starts ending so the lying time is cut to one tick and the exit steps run
    /// only once.
    /// </summary>
    private bool m_bSaliendoDeAtontado;
    private uint m_uEstadoAYA;
    private uint m_uFlagsAYA;
    /// <summary>
    /// Ticks left in the current tied stage, counted down at the start of each RunAtadoYAmordazado
    /// tick.
    /// </summary>
    private uint m_uTimerAYA;
    /// <summary>
    /// Pose stage from 0 to 3, set by EntraEnEnPoseCostumbrista and advanced by
    /// RunEnPoseCostumbrista.
    /// </summary>
    private uint m_uEstadoCostumbrista;
	
    /// <summary>
    /// False from a stun or trip until the patrol is told the bicho is back.
    /// </summary>
    private bool bEstoyEnLaPatrulla;
    private bool m_bCacheActivada;
    /// <summary>
    /// Blink length and remaining ticks; -1 means no blink is running.
    /// </summary>
    private int m_iNumTicksAParpadear;
    private int m_iNumTicksParpadeando;
    private CRandom m_Random = new CRandom();

    private TINFO_ALESCRIPT m_InfoAlescript = new TINFO_ALESCRIPT();
    /// <summary>
    /// List flags saved when becoming a ghost, used to re-enter the same world lists.
    /// </summary>
    private uint m_uFlagsListas;
    /// <summary>
    /// Bichos already counted as coming to look, or recorded as attackers; members are not told
    /// again to attend.
    /// </summary>
    private CLinkedListPtr<CBicho> m_ListaAlemanesEnCaminoATP = new CLinkedListPtr<CBicho>();
    private TDescriptorPosicion m_descPosDondeMeQuitaronElUniforme = new TDescriptorPosicion();
}
