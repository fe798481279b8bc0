public partial class CEntePatrulla : CEnte {
    /// <summary>
    /// Drops the references to the creature lists, script objects, route-change event array and
    /// invasion helper, so this entity no longer holds them; any later use of these fields needs
    /// them assigned again.
    /// </summary>
    void LiberaVars() {
        m_papBichos = null;
        m_papBichosFuera = null;
        m_pSigueScript = null;
        m_pStScript = null;
        m_pauEventosCambioRuta = null;
        m_pInvasion = null;
    }
    //--- Run(EntePatrulla) //-------------------------------------------------
    //--- Run(EntePatrulla) //-------------------------------------------------
    void RunInicio() {
        // Estado incial
        GetBichoDirector().GetVista().GetRGBTrazaLaser(ref m_ucLastR, ref m_ucLastG, ref m_ucLastB);
        // The invasion helper is set up only when the world has an invasion map. The colour read
        // just above into m_ucLastR/G/B is the one that the conflict and watching states later
        // restore with SetRGBTrazaLaserPatrulleros.
        if (Globals.g_pMundo.GetMapaInvasion() != null) {
            m_pInvasion.Init(Globals.g_pMundo.GetMapaInvasion(), m_tokenNodoInvasion);
        }
        // An empty zone token leaves m_iZonaDeLlamada untouched. A lookup result of -1 means no
        // zone matched, and only a found zone gets this entity inserted; EntraEnMuerta undoes the
        // insertion with SacaEnte under the same -1 test.
        if (m_szTokenZonaLlamada.Length > 0) {
            m_iZonaDeLlamada = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(m_szTokenZonaLlamada, true);
            if (m_iZonaDeLlamada != -1) {
                Globals.g_pMundo.GetIntendencia().GetZonas().InsertaEnte(m_iZonaDeLlamada, this);
            }
        }
        // Each of the first m_uCantEventosCambioRuta entries of m_pauEventosCambioRuta is
        // registered against this entity, so the count must not exceed the array length.
        for (uint i = 0; i < m_uCantEventosCambioRuta; i++) {
            Globals.g_pMundo.GetIntendencia().Registra(m_pauEventosCambioRuta[i], this);
        }

        //---
        if (m_iIndiceCarcel != -1) {
            // With a prison index set, the patrol copies the go-to position and angle for that
            // prison. When the manager returns null, the position is reset with DP_NULL so it does
            // not keep stale data.
            var  pPos = Globals.g_pMundo.GetGestorCarceles().GetPosicionIrPatrullaPorIndice(m_iIndiceCarcel);
            if (pPos != null) {
                m_DescPosCercaCarcel.CopyFrom(pPos.GetDPos());
                m_AnguloCarcel.CopyFrom(pPos.GetAngulo());
            } else {
                m_DescPosCercaCarcel.DP_NULL();
            }
        }
        //---
        SetEstadoGeneral(TEstadoGeneral.STG_Independiente);
        // Each branch that enters a state follows the order used throughout this class: remove the
        // current state's trace, run the EntraEn method of the new state, then call CambiaAEstado.
        // ST_Muerta enters no state here and only marks the general state as useless. Any other
        // initial value leaves the general state independent and enters no state.
        switch (m_EstadoInicial) {
            case TEstado.ST_EnCasa:
                QuitaTrazaSegunEstado();
                EntraEnEnCasa();
                CambiaAEstado(TEstado.ST_EnCasa);
                break;
            case TEstado.ST_Reagrupando:
                // When SiguienteEscala returns true, PonEstadoEscala picks the state instead of
                // plain regrouping.
                if (!SiguienteEscala()) {
                    QuitaTrazaSegunEstado();
                    EntraEnReagrupando();
                    CambiaAEstado(TEstado.ST_Reagrupando);
                } else {
                    PonEstadoEscala();
                }
                break;
            case TEstado.ST_Fantasma:
                QuitaTrazaSegunEstado();
                EntraEnFantasma();
                CambiaAEstado(TEstado.ST_Fantasma);
                break;
            case TEstado.ST_Muerta:
                SetEstadoGeneral(TEstadoGeneral.STG_Inutil);
                break;
        }//fin switch
        // Compruebo que la entidad esta en un sitio posible. En caso negativo cambio a fantasma
        if (!CSEC.SectorEsValido(GetBichoDirector().GetSector(), GetBichoDirector(),
                                 TTipoMovilidad.TMOV_ALIADO, 0)) {
            // The sector check runs after the switch whatever the initial state was, ST_Muerta
            // included. A director standing in a sector that is not valid for allied movement
            // therefore overrides the chosen state with ST_Fantasma.
            QuitaTrazaSegunEstado();
            EntraEnFantasma();
            CambiaAEstado(TEstado.ST_Fantasma);
        }
    }//fin Run(TEstado_Inicio)
    void EntraEnInicio() {
    }
    //--- Run(TEstado_EnCasa)
    void RunEnCasa() {
        // At home, and likewise as a ghost, the only work done each tick is GestionoEvento.
        GestionoEvento();
    }
    void EntraEnEnCasa() {
    }
    //--- Run(TEstado_Fantasma)
    void RunFantasma() {
        GestionoEvento();
    }
    void EntraEnFantasma() {
        // Entering the ghost state sends the SeFantasma order to every guard.
        MandaATodos(SeFantasma());
    }
    //--- Run(TEstado_Muerta)
    void RunMuerta() {
    }
    void EntraEnMuerta() {
        // Dying first releases everyone the patrol holds, then leaves the call zone joined in
        // RunInicio, if one was found there.
        MandaADetenidos(DetDejasDeEstarDetenido());
        //  take out ent from the zone
        if (m_iZonaDeLlamada != -1) {
            Globals.g_pMundo.GetIntendencia().GetZonas().SacaEnte(m_iZonaDeLlamada, this);
        }
    }
    //--- Run(TEstado_ConflictoApuntando) //-----------------------------------
    void RunConflictoApuntando() {
        // Targets are sorted by distance before the aim orders each tick, so the orders follow the
        // current distance order. Firing is tested before the end of the conflict, so when both
        // hold in the same tick the patrol starts shooting.
        OrdenaTargetsPorDistancia();
        MandaApuntarATargets();
        if (DeboEmpezarADisparar()) {
            QuitaTrazaSegunEstado();
            EntraEnConflictoDisparando();
            CambiaAEstado(TEstado.ST_ConflictoDisparando);
            return;
        }
        if (TerminaConflicto()) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupandoEnfundando();
            CambiaAEstado(TEstado.ST_ReagrupandoEnfundando);
            return;
        }
        // m_uTimerEstado counts down from the 100 set in EntraEnConflictoApuntando. Once the check
        // finds it at 0, the patrol moves on to detaining the targets.
        if (m_uTimerEstado == 0) {
            QuitaTrazaSegunEstado();
            EntraEnConflictoDeteniendo();
            CambiaAEstado(TEstado.ST_ConflictoDeteniendo);
        }
        m_uTimerEstado--;
    }
    void EntraEnConflictoApuntando() {
        // Pauses the script, restores the laser colour saved in RunInicio and masks the senses at
        // the priority of the event being handled.
        PausaScript();
        SetRGBTrazaLaserPatrulleros(m_ucLastR, m_ucLastG, m_ucLastB);
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
        // A creature that had distracted the patrol is told to stop, and the link is cleared so
        // that no later state messages it again through m_pBichoQueMeDistrae.
        if (m_pBichoQueMeDistrae != null) {
            m_pBichoQueMeDistrae.RecibeMensaje((int)TMensaje.MSG_NO_ME_DISTRAIGAS, null);
            m_pBichoQueMeDistrae = null;
        }
        // Detainees are released before the guards aim, and the 100-tick timer is armed last.
        MandaADetenidos(DetDejasDeEstarDetenido());
        MandaApuntarATargets();
        m_uTimerEstado = 100;
    }
    //--- Run(TEstado_ConflictoDisparando) //----------------------------------
    void RunConflictoDisparando() {
        // Here the end of the conflict is tested before any orders, so a finished conflict never
        // issues another round of fire orders. This state has no timer; it is left only when
        // TerminaConflicto holds.
        if (TerminaConflicto()) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupandoEnfundando();
            CambiaAEstado(TEstado.ST_ReagrupandoEnfundando);
            return;
        }
        OrdenaTargetsPorDistancia();
        MandaDispararATargets();
        MandaDispararATargetsQueHuyen();
        MandaDispararAPatrullerosRestantes();
    }
    void EntraEnConflictoDisparando() {
    }
    //--- Run(TEstado_ConflictoDeteniendo) //----------------------------------
    void RunConflictoDeteniendo() {
        // Detaining sends both detain and aim orders every tick. Unlike ConflictoApuntando there
        // is no timeout, only a switch to firing or to holstering.
        OrdenaTargetsPorDistancia();
        MandaDetenerATargets();
        MandaApuntarATargets();
        if (DeboEmpezarADisparar()) {
            QuitaTrazaSegunEstado();
            EntraEnConflictoDisparando();
            CambiaAEstado(TEstado.ST_ConflictoDisparando);
            return;
        }
        if (TerminaConflicto()) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupandoEnfundando();
            CambiaAEstado(TEstado.ST_ReagrupandoEnfundando);
            return;
        }
    }
    void EntraEnConflictoDeteniendo() {
    }
    //--- Run(TEstado_MirandoAliado) //----------------------------------------
    void RunMirandoAliado() {
        // An event handled this tick takes precedence over the watching countdown.
        if (GestionoEvento()) {
            return;
        }
        OrdenaTargetsPorDistancia();
        MandaMirarAliadoFacil();
        m_uTicksViendoTarget++;
        // The remaining ticks are m_uTicksParaDisparar minus m_uTicksViendoTarget. At 30, 18 and 6
        // remaining the trace returns to the saved colour, and at 24 and 12 it turns to (0, 0,
        // 129), so the laser flashes as the shot nears. For example, with 40 ticks to fire, tick
        // 10 leaves 30 (saved colour), tick 16 leaves 24 (blue) and tick 40 leaves 0.
        switch (m_uTicksParaDisparar-m_uTicksViendoTarget) {
            case (6):
            case (18):
            case (30):
                SetRGBTrazaLaserPatrulleros(
                    m_ucLastR, m_ucLastG, m_ucLastB);
                break;
            case (12):
            case (24):
                SetRGBTrazaLaserPatrulleros(0, 0, 129);
                break;
        }
        // If every guard has finished before the countdown ends, the patrol regroups and no shot
        // is taken.
        if (HanTerminadoTodos()) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
            return;
        }
        // At zero remaining ticks the patrol moves to aiming, which starts its own 100-tick timer.
        if (m_uTicksParaDisparar-m_uTicksViendoTarget == 0) {
            QuitaTrazaSegunEstado();
            EntraEnConflictoApuntando();
            CambiaAEstado(TEstado.ST_ConflictoApuntando);
        }
    }
    void EntraEnMirandoAliado() {
        // When the patrol is already in ST_MirandoAliado, the pause, priority mask, blue trace and
        // tick counter are left as they are, so seeing the ally again does not restart the
        // countdown.
        if (((m_Estado == TEstado.ST_MirandoAliado)==false)) {
            PausaScript();
            m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
            SetRGBTrazaLaserPatrulleros(0, 0, 129);
            m_uTicksViendoTarget = 0;
        }
    }//fin Run(TEstado_MirandoAliado)
    //--- Run(TEstado_Reagrupando) //------------------------------------------
    void RunReagrupando() {
        // VuelveALoQueHacias is called once every guard has finished; until then the patrol only
        // handles events.
        if (GestionoEvento()) return;
        if (HanTerminadoTodos() == true) VuelveALoQueHacias();
    }
    void EntraEnReagrupando() {
        // Regrouping clears what the last event left behind: no priority is masked, the
        // interesting event is reset and the success flag is set back to true for the next event.
        m_Sentidos.IgnoraPrioridad(0);
        m_EventoInteresante.Init();
        m_bConExito = true;
        // The formation order is sent only when there is more than one guard. It walks them to the
        // director's position and facing.
        if (GetCantPatrulleros() > 1) MandaATodosEnFormacion(VeAPuntoYEncaraAndando(GetpDescPosDirector(), GetAnguloDirector()));
    }//fin Run(TEstado_Reagrupando)
    //--- Run(TReagrupandoEnfundando) //----------------------------------------
    void RunReagrupandoEnfundando() {
        // Once every guard has finished holstering, the patrol enters regrouping.
        if (HanTerminadoTodos() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
            return;
        }
    }
    void EntraEnReagrupandoEnfundando() {
        MandaATodos(Enfunda());
    }
    //--- Run(TEstado_Distraido) //--------------------------------------------
    void RunDistraido() {
        // m_uTimerEstado is tested before it is decremented. With the 5 set on entry, the checks
        // see 5, 4, 3, 2, 1 and 0, so the patrol regroups on the sixth tick in which no event was
        // handled. Ticks where GestionoEvento handles an event leave the timer untouched.
        if (!GestionoEvento()) {
            if (m_uTimerEstado-- == 0) {
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
                return;
            }
        } else {
            return;
        }
        // This runs only when GestionoEvento has not handled an event in this tick. If no guard can
        // see the distracting creature any more, it is told it is no longer seen and the group
        // regroups.
        if (!AlgunPatrulleroVeABicho(m_pBichoQueMeDistrae)) {
            // The distracting creature is messaged only when one is recorded; the patrol regroups
            // either way.
            if (m_pBichoQueMeDistrae != null) {
                m_pBichoQueMeDistrae.RecibeMensaje((int)TMensaje.MSG_NO_ME_DISTRAIGAS, null);
            }
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
            return;
        }
    }
    void EntraEnDistraido() {
        // The target is built from the event's creature and sent to all guards. The creature it
        // resolves to, even a dummy, is kept so that later states can tell it to stop distracting.
        CTargetVisto Target = new CTargetVisto();
        Target.Asigna(m_EventoInteresante.GetBicho());
        MandaATodos(Distraete(Target));
        m_pBichoQueMeDistrae = Target.GetBichoAunqueSeaDummy();
        m_uTimerEstado = 5;
    }
    //--- Run(TEstado_AtendiendoCadaverYendo) //-------------------------------
    void RunAtendiendoCadaverYendo() {
        if (GestionoEvento()) {
            return;
        }
        // When the director arrives, ConExito chooses between standing over the body and
        // regrouping. On failure the event is passed to IgnoraEvento before the patrol regroups.
        if (HaTerminadoDirector()) {
            if (ConExito()) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoCadaverEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoCadaverEmparrados);
            } else {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }
    }
    void EntraEnAtendiendoCadaverYendo() {
        uint uIgnoraPrioridad;
        // The mask level depends on whether the event can be ignored. A non-ignorable event masks
        // at one below the priority of a known dead-ally sighting; an ignorable one masks at one
        // above its own priority.
        if (!(m_EventoInteresante.EsIgnorable())) {
            uIgnoraPrioridad = CSentidos.Ev2Pri(CEvento.TTipoEvento.VEO_ALIADO_MUERTO_CONOCIDO)-1;
        }else uIgnoraPrioridad = m_EventoInteresante.GetPrioridad()+1;
        PausaScript();
        m_Sentidos.IgnoraPrioridad(uIgnoraPrioridad);
        TDescriptorPosicion dpPosMuerte = new TDescriptorPosicion();
        TDescriptorPosicion dpPosQueMataron = new TDescriptorPosicion();
        // Fills both positions from the dead creature: where it died and where it was killed from.
        // A position whose pSector is null is treated as unknown below.
        m_EventoInteresante.GetBicho().GetPosDesdeLaQueMeMataron(dpPosMuerte,dpPosQueMataron);
        // The secondary position is chosen in this order. For a creature of side 0 it is the
        // event's own position. Otherwise it is the position the killer shot from, if its sector
        // is known, then the place of death, and as a last resort the event position.
        if(m_EventoInteresante.GetBicho().GetTipoBando() == 0)
        {
            m_DescPosSecundaria.CopyFrom(m_EventoInteresante.GetpDescPos());
        }
        else if(dpPosQueMataron.pSector != null)
            m_DescPosSecundaria.CopyFrom(dpPosQueMataron);
        else if(dpPosMuerte.pSector != null)
        {
            m_DescPosSecundaria.CopyFrom(dpPosMuerte);
        }
        else
        {//no sabemos desde donde le matan ni quien es el asesino
            m_DescPosSecundaria.CopyFrom(m_EventoInteresante.GetpDescPos());
        }
        // The director raises the alarm and runs to the target, while the other guards fan out in
        // a semicircle toward the event position. The laser trace links the first guard to the
        // dead creature.
        MandaADirector(GritadAlarma());
        MandaADirector(VeATargetCorriendo(m_EventoInteresante.GetTarget()));
        MandaAPatrullerosEnSemicirculo(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoCadaverEmparrados) ----------------------------
    void RunAtendiendoCadaverEmparrados() {
        // Like most Run methods below, this one calls GestionoEvento first. The && stops at a
        // handled event, so the director's completion is tested only on ticks without one.
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoCadaverAtendiendo();
            CambiaAEstado(TEstado.ST_AtendiendoCadaverAtendiendo);
        }
    }
    void EntraEnAtendiendoCadaverEmparrados() {
        // The wait length comes from a global parameter and is cast to uint for Espera.
        uint uParpadeo = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TPAT_CADAVER;
        MandaADirector(Espera(uParpadeo));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoCadaverAtendiendo) ----------------------------
    void RunAtendiendoCadaverAtendiendo() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }
    }
    void EntraEnAtendiendoCadaverAtendiendo() {
        // Once the body is being attended, this creature is ignored and the priority mask rises to
        // one above the alarm voice before the director is ordered to attend.
        m_Sentidos.IgnoraBicho(m_EventoInteresante.GetBicho());
        m_Sentidos.IgnoraPrioridad(CSentidos.Ev2Pri(CEvento.TTipoEvento.OIGO_VOZ_ALARMA)+1);
        MandaADirector(AtiendeCadaver());
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoPisadas) //------------------------------
    void RunAtendiendoPisadas() {
        // MantenerFormacion runs every tick, before event handling, while the director goes to the
        // footprints.
        MantenerFormacion();
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            // Both outcomes lead to looking around; a failure only adds IgnoraEvento for this
            // event first.
            if(m_bConExito)
            {
                QuitaTrazaSegunEstado();

                EntraEnAtendiendoPisadasMirandoAlrededor();
                CambiaAEstado(TEstado.ST_AtendiendoPisadasMirandoAlrededor);
            }
            else
            {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoPisadasMirandoAlrededor();
                CambiaAEstado(TEstado.ST_AtendiendoPisadasMirandoAlrededor);
            }
        }
    }
    void EntraEnAtendiendoPisadas()
    {
        // The director runs to the event position and turns to the event's angle; the other guards
        // get no order here.
        PausaScript();
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
        MandaADirector(VeAPuntoYEncaraCorriendo(m_EventoInteresante.GetpDescPos(),
            m_EventoInteresante.GetAng()));
    }
    //--- Run(TEstado_AtendiendoPisadasMirandoAlrededor) //---------------------
    void RunAtendiendoPisadasMirandoAlrededor() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }
    }
    void EntraEnAtendiendoPisadasMirandoAlrededor() {
        // The other guards stop what they were doing while only the director looks around.
        MandaAPatrulleros(DejaLoQueHaces());
        MandaADirector(MiraAlrededor());
    }
    //--- Run(TEstado_AtendiendoSonidoEncarando) ------------------------------
    void RunAtendiendoSonidoEncarando() {
        // Facing the sound waits for every guard, not just the director, before the pause.
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoSonidoEmparrados();
            CambiaAEstado(TEstado.ST_AtendiendoSonidoEmparrados);
        }
    }
    void EntraEnAtendiendoSonidoEncarando() {
        PausaScript();
        // Sounds are masked at one above the current event's priority, whereas footprints, knocks
        // and movement use the priority itself.
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad()+1);
        MandaATodos(EncaraPosicion(m_EventoInteresante.GetpDescPos()));
    }
    //--- Run(TEstado_AtendiendoSonidoEmparrados) //---------------------------
    void RunAtendiendoSonidoEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoSonidoYendo();
            CambiaAEstado(TEstado.ST_AtendiendoSonidoYendo);
        }
    }
    void EntraEnAtendiendoSonidoEmparrados() {
        // The pause before going to the sound is a fixed Espera(4).
        MandaADirector(Espera(4));
    }
    //--- Run(TEstado_AtendiendoSonidoYendo) ----------------------------------
    void RunAtendiendoSonidoYendo() {
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoSonidoMirandoAlrededor();
            CambiaAEstado(TEstado.ST_AtendiendoSonidoMirandoAlrededor);
        }
    }
    void EntraEnAtendiendoSonidoYendo() {
        // The whole group, director included, runs in a semicircle to the position of the sound.
        MandaATodosEnSemicirculo(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));
    }
    //--- Run(TEstado_AtendiendoSonidoMirandoAlrededor) -----------------------
    void RunAtendiendoSonidoMirandoAlrededor() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }
    }
    void EntraEnAtendiendoSonidoMirandoAlrededor() {
        MandaADirector(MiraAlrededor());
    }
    //--- Run(TEstado_AtendiendoGolpeEncarando) -------------------------------
    void RunAtendiendoGolpeEncarando() {
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            // On success the guards walk to the knock. On failure the event is ignored and they go
            // straight to the pause where they stand.
            if (m_bConExito == true) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoGolpeYendo();
                CambiaAEstado(TEstado.ST_AtendiendoGolpeYendo);
            } else {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoGolpeEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoGolpeEmparrados);
            }
        }        
    }
    void EntraEnAtendiendoGolpeEncarando() {
        PausaScript();
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
        MandaATodos(EncaraPosicion(m_EventoInteresante.GetpDescPos()));
    }
    //--- Run(TEstado_AtendiendoGolpeEmparrados) ------------------------------
    void RunAtendiendoGolpeEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoGolpeMirandoAlrededor();
            CambiaAEstado(TEstado.ST_AtendiendoGolpeMirandoAlrededor);
        }
    }
    void EntraEnAtendiendoGolpeEmparrados() {
        // The wait length comes from the global knock parameter, cast to uint.
        int uParpadeo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TPAT_GOLPE_PARED;
        MandaADirector(Espera((uint)uParpadeo));
    }
    //--- Run(TEstado_AtendiendoGolpeYendo) -----------------------------------
    void RunAtendiendoGolpeYendo() {
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            // After walking to the knock, both outcomes lead to the pause; failure only adds
            // IgnoraEvento.
            if(m_bConExito)
            {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoGolpeEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoGolpeEmparrados);
            }
            else
            {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoGolpeEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoGolpeEmparrados);
            }
        }        
    }
    void EntraEnAtendiendoGolpeYendo() {
        // Unlike the sound approach, the group walks to the knock rather than running.
        MandaATodosEnSemicirculo(VeAPuntoAndando(m_EventoInteresante.GetpDescPos()));
    }
    //--- Run(TEstado_AtendiendoGolpeMirandoAlrededor) ------------------------
    void RunAtendiendoGolpeMirandoAlrededor() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }
    }
    void EntraEnAtendiendoGolpeMirandoAlrededor() {
        MandaADirector(MiraAlrededor());
    }
    //--- Run(TEstado_AtendiendoPasosYendo)
    void RunAtendiendoPasosYendo() {
        // ST_AtendiendoPasosYendo has no EntraEn method here. When the director finishes, the
        // patrol looks around and then regroups.
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoPasosMirandoAlrededor();        
            CambiaAEstado(TEstado.ST_AtendiendoPasosMirandoAlrededor);
        }        
    }
    //--- Run(TEstado_AtendiendoPasosMirandoAlrededor)
    void RunAtendiendoPasosMirandoAlrededor() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();        
            CambiaAEstado(TEstado.ST_Reagrupando);
        }        
    }
    void EntraEnAtendiendoPasosMirandoAlrededor() {
        MandaADirector(MiraAlrededor());
    }
    //--- Run(TEstado_AtendiendoMovimientoEncarando) --------------------------
    void RunAtendiendoMovimientoEncarando() {
        // Movement is handled in three steps: everyone faces the position, the director waits 50,
        // then the patrol regroups.
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoMovimientoEmparrados();
            CambiaAEstado(TEstado.ST_AtendiendoMovimientoEmparrados);
        }        
    }
    void EntraEnAtendiendoMovimientoEncarando() {
        PausaScript();
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
        MandaATodos(EncaraPosicion(m_EventoInteresante.GetpDescPos()));
    }
    //--- Run(TEstado_AtendiendoMovimientoEmparrados) -------------------------
    void RunAtendiendoMovimientoEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }        
    }
    void EntraEnAtendiendoMovimientoEmparrados() {
        // A fixed Espera(50) before regrouping.
        MandaADirector(Espera(50));
    }
    //--- Run(TEstado_AtendiendoSenueloYendo)
    void RunAtendiendoSenueloYendo() {
        // ConExito decides whether the lure is inspected; a failed approach ignores the event and
        // regroups.
        if (GestionoEvento() == false && HanTerminadoTodos() == true) {
            if(ConExito())
            {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoSenueloEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoSenueloEmparrados);
            }
            else
            {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }        
    }
    void EntraEnAtendiendoSenueloYendo()
    {
        PausaScript();
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad());
        // The lure event is ignored at once, and the counter is incremented before the comparison.
        // The first and second lures pass false to SetIgnoraTipo, and the third and every later
        // one pass true. The same count later chooses between kicking and stopping.
        m_Sentidos.IgnoraEvento(m_EventoInteresante);
        m_Sentidos.SetIgnoraTipo(m_EventoInteresante.GetTipo(), ++m_uSenuelosAtendidos >= 3);
        MandaADirector(VeATargetCorriendo(m_EventoInteresante.GetTarget()));
        MandaAPatrullerosEnSemicirculo(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoSenueloEmparrados) ----------------------------
    void RunAtendiendoSenueloEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoSenueloBuscando();
            CambiaAEstado(TEstado.ST_AtendiendoSenueloBuscando);
        }
    }
    void EntraEnAtendiendoSenueloEmparrados() {
        int uParpadeo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TPAT_SENUELO;
        MandaADirector(Espera((uint)uParpadeo));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoSenueloBuscando) //----------------------------
    void RunAtendiendoSenueloBuscando() {
        // After the search, the lure's current position is compared with the one recorded in the
        // event. If they match, the lure has not moved and the kick state follows; otherwise the
        // patrol regroups.
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            //ver si debemos seguir buscando
            if (Misc.SonPosicionesEquivalentes(m_EventoInteresante.GetBicho().GetDescPos_INSTANCE(), m_EventoInteresante.GetDescPos())) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoSenueloPateando();
                CambiaAEstado(TEstado.ST_AtendiendoSenueloPateando);                
            }
            else
            {
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }        
    }
    void EntraEnAtendiendoSenueloBuscando() {
        MandaADirector(Busca());
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoSenueloPateando) //-----------------------------
    void RunAtendiendoSenueloPateando() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
            
        }        
    }
    void EntraEnAtendiendoSenueloPateando() {
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
        // With three or more lures attended, the director kicks the lure; before that it only
        // stops what it was doing. The first lure gives count 1 and DejaLoQueHaces, while the
        // third gives count 3 and Patea.
        MandaADirector(m_uSenuelosAtendidos >= 3 ? Patea(m_EventoInteresante.GetBicho()) : DejaLoQueHaces());
    }
    //--- Run(TEstado_AtendiendoCivilYendo)
    void RunAtendiendoCivilYendo() {
        // Formation is kept every tick while the director walks to the civilian.
        MantenerFormacion();
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            // A failed approach to a civilian regroups without calling IgnoraEvento, unlike the
            // corpse, lure and item approaches.
            if (ConExito()) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoCivilEchandoBulla();
                CambiaAEstado(TEstado.ST_AtendiendoCivilEchandoBulla);
            } else {
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }        
    }
    void EntraEnAtendiendoCivilYendo() {
        PausaScript();
        // All guards stop, the civilian is told it is being scolded with the director as sender,
        // and the director walks to the target.
        MandaATodos(DejaLoQueHaces());
        m_EventoInteresante.GetBicho().RecibeMensaje((int)TMensaje.MSG_TE_ECHAN_BULLA, GetBichoDirector());
        MandaADirector(VeATargetAndando(m_EventoInteresante.GetTarget()));
    }
    //--- Run(TEstado_AtendiendoCivilEchandoBulla) ----------------------------
    void RunAtendiendoCivilEchandoBulla() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }        
    }
    void EntraEnAtendiendoCivilEchandoBulla() {
        MandaAPatrulleros(DejaLoQueHaces());
        // Only the director scolds the target; the other guards stop what they were doing.
        MandaADirector(EchaBulla(m_EventoInteresante.GetTarget()));
    }
    //--- Run(TEstado_AtendiendoAtontadoYendo) //------------------------------
    void RunAtendiendoAtontadoYendo() {
        if(GestionoEvento() == false && HanTerminadoTodos() == true)
        {
            // The approach to a stunned creature waits for all guards, not only the director.
            if(ConExito())
            {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoAtontadoEsperando();
                CambiaAEstado(TEstado.ST_AtendiendoAtontadoEsperando);
            }
            else
            {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }
    }
    void EntraEnAtendiendoAtontadoYendo()
    {
        PausaScript();
        m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad()+1);
        MandaAPatrullerosEnSemicirculo(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));
        MandaADirector(VeATargetCorriendo(m_EventoInteresante.GetTarget()));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoAtontadoEsperando) //--------------------------
    void RunAtendiendoAtontadoEsperando() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }
    }
    void EntraEnAtendiendoAtontadoEsperando() {
        // The target's creature, even a dummy, is told it is no longer stunned before the director
        // waits 50.
        m_EventoInteresante.GetTarget().GetBichoAunqueSeaDummy().RecibeMensaje(((int)TMensaje.MSG_DEJAS_DE_ESTAR_ATONTADO), null);
        MandaADirector(Espera(50));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoTabacoYendo) ----------------------------------
    void RunAtendiendoTabacoYendo() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            if (ConExito() == true) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoTabacoEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoTabacoEmparrados);
            } else {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }        
    }
    void EntraEnAtendiendoTabacoYendo() {
        PausaScript();
        // The item's creature is stored in m_pBichoACoger for the pick-up state. When it is null,
        // no orders are sent and the masks are left unchanged; the Run method still moves on
        // through GestionoEvento and HaTerminadoDirector.
        m_pBichoACoger = m_EventoInteresante.GetBicho();
        if (m_pBichoACoger != null) {
            m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad()+1);
            MandaAPatrulleros(DejaLoQueHaces());
            MandaADirector(VeAPuntoAndando(m_pBichoACoger.GetDescPos_INSTANCE()));
            PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
        }
    }
    //--- Run(TEstado_AtendiendoTabacoEmparrados) -----------------------------
    void RunAtendiendoTabacoEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoTabacoCogiendo();
            CambiaAEstado(TEstado.ST_AtendiendoTabacoCogiendo);
        }
    }
    void EntraEnAtendiendoTabacoEmparrados() {
        int uParpadeo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TPAT_TABACO;
        MandaADirector(Espera((uint)uParpadeo));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
    //--- Run(TEstado_AtendiendoTabacoCogiendo) -------------------------------
    void RunAtendiendoTabacoCogiendo() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnReagrupando();
            CambiaAEstado(TEstado.ST_Reagrupando);
        }        
    }
    void EntraEnAtendiendoTabacoCogiendo() {
        // Coge receives the creature stored on entry to the approach. The field is cleared right
        // after, so it does not outlive this pick-up.
        MandaADirector(Coge(m_pBichoACoger));
        m_pBichoACoger = null;
    }
    //--- Run(TEstado_AtendiendoBotellaYendo) ---------------------------------
    void RunAtendiendoBotellaYendo() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            if (ConExito()) {
                QuitaTrazaSegunEstado();
                EntraEnAtendiendoBotellaEmparrados();
                CambiaAEstado(TEstado.ST_AtendiendoBotellaEmparrados);
            } else {
                m_Sentidos.IgnoraEvento(m_EventoInteresante);
                QuitaTrazaSegunEstado();
                EntraEnReagrupando();
                CambiaAEstado(TEstado.ST_Reagrupando);
            }
        }
    }
    void EntraEnAtendiendoBotellaYendo() {
        PausaScript();
        // Same pattern as the tobacco approach: the creature to pick up is kept only when the
        // event has one.
        m_pBichoACoger = m_EventoInteresante.GetBicho();
        if (m_pBichoACoger != null) {
            m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad()+1);
            MandaAPatrulleros(DejaLoQueHaces());
            MandaADirector(VeAPuntoAndando(m_pBichoACoger.GetDescPos_INSTANCE()));
            PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
        }
    }
    //--- Run(TEstado_AtendiendoBotellaEmparrados) ----------------------------
    void RunAtendiendoBotellaEmparrados() {
        if (GestionoEvento() == false && HaTerminadoDirector() == true) {
            QuitaTrazaSegunEstado();
            EntraEnAtendiendoBotellaCogiendo();
            CambiaAEstado(TEstado.ST_AtendiendoBotellaCogiendo);
        }
    }
    void EntraEnAtendiendoBotellaEmparrados() {
        // The wait length comes from the global bottle parameter and is cast to uint; when the
        // director finishes, the bottle pick-up state follows.
        int uParpadeo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TPAT_BOTELLA;
        MandaADirector(Espera((uint)uParpadeo));
        PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
    }
}
