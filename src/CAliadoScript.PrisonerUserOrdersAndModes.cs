/*
 * Runs an allied character's prisoner behaviour, its response to player orders and its switching
 * between global modes. On each call, Run_STI_PRISIONERO turns the senses or a pending flag into a
 * single event in m_uEventosPRI and counts m_uTimerPRI down. It then hands control to the SubRun
 * method of the current substate, which may move on through PasaEstadoPRI or leave for another
 * state. Player orders enter through EjecutaOrdenUsuario: it handles guard and attitude orders
 * itself and passes the rest to GestionaOrdenUsuarioPorAS, which starts or swaps the action script
 * that Run_STE_EJECUTANDO_ORDEN_AS then runs. The exit handlers dispatch on the mode still held in
 * m_ModoGlobal, so callers run them before SetModo replaces it.
 */
#pragma warning disable 168 // variable declared but not used
#pragma warning disable 219 // variable assigned but not used

public partial class CAliadoScript : CCompor
{
    // -------------- MODO INDEPENDIENTE
    // -------- SUBESTADOS DEL ESTADO PRISIONERO
    void PasaEstadoPRI(TSubEstadoIndep _tSubEstado)
    {
        // The new substate is stored first, so the entry work below runs with m_SubEstadoIndep
        // already naming the state being entered.
        SetSubEstadoIn(_tSubEstado);

        switch (_tSubEstado)
        {
            case TSubEstadoIndep.SSTI_PRI_INACTIVO:
                // While tied up, the collision volume and selection zone use the lying-down
                // posture; SSTI_PRI_LIBERADO switches them back to walking.
                m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                m_pGestorAnim.PonSecuencia(Sequence.SEC_ESTAR_ATADO);
                break;

            case TSubEstadoIndep.SSTI_PRI_LIBERADO:
                m_pGestorAnim.PonSecuencia(Sequence.SEC_SER_LIBERADO);
                // The release animation's frame count becomes a tick countdown. Run_STI_PRISIONERO
                // decrements it before SubRun_SSTI_PRI_LIBERADO reads it, so a 30-frame sequence
                // set on tick N reaches 0 on tick N+30, and only then is the ally untied.
                m_uTimerPRI = (uint)m_pGestorAnim.GetNumFramesSecuencia((uint)Sequence.SEC_SER_LIBERADO);
                m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_ANDANDO);
                m_pBicho.GetFlagsVisibilidad().Clear((int)CGameVisibilityBase.GAME_VISIBILITY_MASK.VIS_FUERA_FASE);	// Ya todos visible x si las moscas
                break;

            case TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS:	
                // Starts the look-around. SubRun_SSTI_PRI_BUSCA_AMIGOS later leaves this substate
                // once the helper reports it is no longer executing.
                if (m_pVigilador != null) 
                    m_pVigilador.MirarAlrededor();
                break;

            case TSubEstadoIndep.SSTI_PRI_VE_A_LIBERAR_PRISIONERO:
                // If another ally has already claimed this prisoner, nothing is set up.
                // m_TargetALiberar stays unassigned, so the next
                // SubRun_SSTI_PRI_VE_A_LIBERAR_PRISIONERO call ends the state.
                if (m_TargetVistoPRI.GetBicho().GetFlags().IsSet(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO))
                    break;

                // This ally is about to set the being-freed flag on the target, so it takes on the
                // duty of clearing it again if the rescue does not complete.
                m_bTengoQueBorrarFlagLibre = true;

                if (m_pVigilador!=null)
                    m_pVigilador.AproxVistaAPuntoSiempre(m_TargetVistoPRI.GetBicho().GetDescPos_INSTANCE(), 73);

                // m_TargetVistoPRI is cleared at the start of every Run_STI_PRISIONERO call. The
                // target is therefore copied into m_TargetALiberar, which persists across ticks
                // and is what the later substates read.
                m_TargetALiberar.CopyFrom(m_TargetVistoPRI);
		        // Marking the prisoner stops other allies, and this one, from choosing the same
		        // prisoner in SubRun_SSTI_PRI_BUSCA_AMIGOS.
		        m_TargetVistoPRI.GetBicho().GetFlags().Set(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO);
		        m_pGMov.VeAPunto(m_TargetVistoPRI.GetBicho().GetpDescPos(),VEL_IR_PRI,false,m_pBicho.GetGEL().GetEstadoLogico(),false,TTipoMovilidad.TMOV_ALEMAN,75);
                break;

            case TSubEstadoIndep.SSTI_PRI_ESPERA_ANTES_DE_LIBERAR:
                // Arrival ends the walk started in SSTI_PRI_VE_A_LIBERAR_PRISIONERO before the
                // freeing animation plays.
                m_pGMov.Para();
                PonSecuencia((uint)Sequence.SEC_LIBERAR);

		        CBicho pTargetALiberar = m_TargetALiberar.GetBicho();
                // The prisoner is rechecked on entry because the ally may have drifted out of
                // reach after the last check.
                if (m_pBicho.EstaEnAreaDeManejo(pTargetALiberar))
                {
                    // Once the release message is sent, the being-freed flag is no longer this
                    // ally's to clear. The timer then keeps the ally in this substate for the
                    // length of the freeing animation.
                    pTargetALiberar.RecibeMensaje((int)TMensaje.MSG_TE_LIBERO, null);

		            m_bTengoQueBorrarFlagLibre = false;
		            m_uTimerPRI = (uint)m_pGestorAnim.GetNumFramesSecuencia((uint)Sequence.SEC_LIBERAR);
                }
                else
                {
			        m_bTengoQueBorrarFlagLibre = true;
			        // Out of reach, the timer is set to 1. The next Run_STI_PRISIONERO decrements
			        // it to 0 before the SubRun reads it, so the ally leaves for
			        // SSTI_PRI_BUSCA_AMIGOS after one tick, and the exit handler clears the flag
			        // set on the way here.
			        m_uTimerPRI = 1;
                }
                break;
        }
    }

    // --------------------------------------------------
    void AlSalirDeSubEstadoPRI()
    {
        // Cleanup depends on the substate being left, so this must run while m_SubEstadoIndep
        // still holds that substate.
        switch (m_SubEstadoIndep)
	    {
            case TSubEstadoIndep.SSTI_PRI_ESPERA_ANTES_DE_LIBERAR:
		        // The being-freed flag is cleared only when this ally set it and never handed the
		        // prisoner the release message. The target reference is dropped in either case.
		        if (m_TargetALiberar.Asignado())
                {
                    if (m_bTengoQueBorrarFlagLibre && m_TargetALiberar.GetBicho().GetFlags().IsSet(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO))
                        m_TargetALiberar.GetBicho().GetFlags().Clear(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO);

			        m_TargetALiberar.Clear();
                }

		        if (m_pVigilador != null) 
			        m_pVigilador.SetCabezaLibre();
		
		        QuitaSecuencia();
                break;

		    case TSubEstadoIndep.SSTI_PRI_VE_A_LIBERAR_PRISIONERO:
                if (m_pVigilador!=null)
                    m_pVigilador.SetCabezaLibre();

                // When m_bTengoQueBorrarFlagLibre is false, as
                // SubRun_SSTI_PRI_VE_A_LIBERAR_PRISIONERO leaves it right before moving to
                // SSTI_PRI_ESPERA_ANTES_DE_LIBERAR, this branch keeps m_TargetALiberar and its
                // flag in place for the next substate.
                if (m_bTengoQueBorrarFlagLibre && m_TargetALiberar.Asignado())
                {
                    if (m_bTengoQueBorrarFlagLibre && m_TargetALiberar.GetBicho().GetFlags().IsSet(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO))
                        m_TargetALiberar.GetBicho().GetFlags().Clear(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO);

                    m_TargetALiberar.Clear();
                }
			    break;

		    case TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS:
			    if (m_pVigilador!=null)
					    m_pVigilador.SetCabezaLibre();
			    break;
    		
		    // The tied and released substates start no movement or head control, so they have
		    // nothing to undo.
		    case TSubEstadoIndep.SSTI_PRI_LIBERADO:
            case TSubEstadoIndep.SSTI_PRI_INACTIVO:
		    default: break;
	    }
    }

    // --------------------------------------------------
    void Run_STI_PRISIONERO()
    {
        // m_uEventosPRI holds at most one event, rebuilt from scratch on each call. An event
        // therefore lasts a single tick, and a substate that does not consume it loses it.
        m_uEventosPRI = CGameEvents.EV_TIPO_NULO;

        // The seen target and the heard sound belong to the previous tick's event. They are wiped
        // so a stale target is never read.
        if (m_TargetVistoPRI.Asignado())
        {
            m_TargetVistoPRI.Clear();
            m_DescPosSonidoPRI.Posicion = TVector3.Zero;
            m_DescPosSonidoPRI.pSector = null;
        }
        // The countdown saturates at 0. Substates treat 0 as "time's up", and it stays there until
        // PasaEstadoPRI sets it again.
        if (m_uTimerPRI != 0)
            m_uTimerPRI--;
        // While the no-shooting-no-seeing flag is set, the senses are ignored. The only event
        // possible is the one-shot flag below, which is cleared as it is turned into
        // EV_RECIBE_ARMA_CONTUNDENTE, so it fires exactly once.
        if ((m_uFlagsChusma & (uint)TFlagsChusma.SIN_DIPARAR_NI_VER) != 0)
        {
            if ((m_uFlagsChusma & (uint)TFlagsChusma.AL_RYAN_HAY_QUE_MATARLO) != 0)
            {
                m_uFlagsChusma &= ~(uint)TFlagsChusma.AL_RYAN_HAY_QUE_MATARLO;
                m_uEventosPRI = CGameEvents.EV_RECIBE_ARMA_CONTUNDENTE;
            }
        }
        else
        {
            if (m_pSentidosCh != null && m_pSentidosCh.TestHayEventoInteres())
            {
                CSentidosChusma.TSensacion Evento = m_pSentidosCh.GetEventoInteres();

                switch (Evento.Evento)
                {
                    case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
                    case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
                    case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
                        // Seeing an enemy counts as an event only while
                        // CAMBIO_AGRESIVIDAD_GOLPEADO is set, which the attack-mode order in
                        // EjecutaOrdenUsuario sets and the no-attack order clears.
                        if ((m_uFlagsChusma & (uint)TFlagsChusma.CAMBIO_AGRESIVIDAD_GOLPEADO) != 0)
                        {
                            m_uEventosPRI = CGameEvents.EV_VER_ATACANTE;
                            m_TargetVistoPRI.Asigna(Evento.TargetVisto);
                        }
                        break;

                    case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
                    case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
                        // Enemy sounds are gated by the same attack-mode flag as sightings. The
                        // sound position is kept so a turn-toward-sound state can be entered this
                        // tick.
                        if ((m_uFlagsChusma & (uint)TFlagsChusma.CAMBIO_AGRESIVIDAD_GOLPEADO) != 0)
                        {
                            m_DescPosSonidoPRI.CopyFrom(Evento.DescPos);
                            m_uEventosPRI = CGameEvents.EV_OYE_REUIDO;
                        }
                        break;

                    case CSentidosChusma.TEvento.EV_VER_PRISIONERO:
                        // Prisoner sightings are reported whatever the attack mode, so an ally in
                        // no-attack mode still goes to free other prisoners.
                        m_TargetVistoPRI.Asigna(Evento.TargetVisto);
                        m_uEventosPRI = CGameEvents.EV_VE_PRISIONERO_LIBRE;
                        break;
                }
            }
        }

        switch (m_SubEstadoIndep)
        {
            case TSubEstadoIndep.SSTI_PRI_INACTIVO:
                SubRun_SSTI_PRI_INACTIVO();
                break;

            case TSubEstadoIndep.SSTI_PRI_LIBERADO:
                SubRun_SSTI_PRI_LIBERADO();
                break;

            case TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS:
                SubRun_SSTI_PRI_BUSCA_AMIGOS();
                break;

            case TSubEstadoIndep.SSTI_PRI_VE_A_LIBERAR_PRISIONERO:
                SubRun_SSTI_PRI_VE_A_LIBERAR_PRISIONERO();
                break;

            case TSubEstadoIndep.SSTI_PRI_ESPERA_ANTES_DE_LIBERAR:
                SubRun_SSTI_PRI_ESPERA_ANTES_DE_LIBERAR();
                break;
        }
    }

    // - 
    void SubRun_SSTI_PRI_INACTIVO()
    {
        // Only a blunt-weapon event frees a tied prisoner, and in practice it comes solely from
        // the one-shot flag handled in Run_STI_PRISIONERO.
        if (TestEventos_PRI(CGameEvents.EV_RECIBE_ARMA_CONTUNDENTE) != CGameEvents.EV_TIPO_NULO)
            PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_LIBERADO);
    }

    // - 
    void SubRun_SSTI_PRI_LIBERADO()
    {
	    if (m_uTimerPRI == 0)
	    {
		    // Untying and removing the animation happen only after the release animation's full
		    // length has been counted down.
		    DesataPrisionero();
		    m_pGestorAnim.QuitaSecuencia();
		    PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS);
	    }
    }

    // - 
    void SubRun_SSTI_PRI_BUSCA_AMIGOS()
    {
        // Stays true when no event claimed this tick; only then is the normal end-of-search check
        // run.
        bool bSalirseDelEstado = true;

        // RUTINA EVENTOS: Gestión de todos los posibles eventos que pudieran interrumpir su comportamiento
        uint uEvento = TestEventos_PRI(CGameEvents.EV_VER_ATACANTE | CGameEvents.EV_OYE_REUIDO | CGameEvents.EV_VE_PRISIONERO_LIBRE);
        if (uEvento != CGameEvents.EV_TIPO_NULO)
        {
            bSalirseDelEstado = false;
            // Any reaction first stops whatever movement is in progress before the new behaviour
            // is set.
            m_pGMov.Para();

            // The single event returned by TestEventos_PRI is cast to EV_DISPARA_SONIDO to choose
            // the reaction.
            switch ((EV_DISPARA_SONIDO)uEvento)
            {
                case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
                    PonEnEstado_STI_DISPARANDO(m_TargetVistoPRI);
                    break;
                case EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
                    PonEnEstado_STI_GIRA_HACIA_SONIDO(m_DescPosSonidoPRI);
                    break;
                case EV_DISPARA_SONIDO.EV_PRISIONERO_VISTO:
                {
                    // A prisoner already claimed by someone is ignored, and the ally keeps
                    // searching.
                    if (m_TargetVistoPRI.GetBicho().GetFlags().IsSet(CBicho.TFlags.FL_PRISIONERO_VA_A_SER_LIBERADO) == false)
                        PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_VE_A_LIBERAR_PRISIONERO);
                    break;
                }
            }
        }

        // BUSCA_AMIGOS has no timer. It ends once the look-around helper is no longer running, and
        // the ally then goes idle.
        if (bSalirseDelEstado == true)
        {
		    if (m_pVigilador != null && m_pVigilador.GetEstadoPublico() != CVigilador.TEstadoPublico.STP_EJECUTANDO)
			    PonEnEstado_STI_HACIENDO_NADA();
        }
    }

    // - 
    void SubRun_SSTI_PRI_VE_A_LIBERAR_PRISIONERO()
    {
        // Stays true when no event interrupted the approach this tick.
        bool bSalirseDelEstado = true;

        // RUTINA EVENTOS: Gestión de todos los posibles eventos que pudieran interrumpir su comportamiento
        uint uEvento = TestEventos_PRI(CGameEvents.EV_VER_ATACANTE | CGameEvents.EV_OYE_REUIDO | CGameEvents.EV_CAMBIO_A_MODO_NO_AGRESIVO);
        if (uEvento != CGameEvents.EV_TIPO_NULO)
        {
            bSalirseDelEstado = false;
            m_pGMov.Para();

            switch ((EV_DISPARA_SONIDO)uEvento)
            {
                case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
                    PonEnEstado_STI_DISPARANDO(m_TargetVistoPRI);
                    break;

                case EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
                    PonEnEstado_STI_GIRA_HACIA_SONIDO(m_DescPosSonidoPRI);
                    break;

                case EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
                    FinDeEstado();
                    break;
            }
        }


        // With no interruption, the ally keeps walking, with the move issued on entry still
        // running, until the prisoner is within handling range. If the target is no longer
        // assigned, the state simply ends.
        if (bSalirseDelEstado == true)
	    {
		    bool bFinEstado = true;		
		    if (m_TargetALiberar.Asignado())
		    {
			    bFinEstado = false;
			    CBicho pBicho = m_TargetALiberar.GetBicho();			
			    if (m_pBicho.EstaEnAreaDeManejo(pBicho))
			    {
                    // Clearing the duty flag before the change keeps the
                    // SSTI_PRI_VE_A_LIBERAR_PRISIONERO exit branch from releasing the target and
                    // its flag, which SSTI_PRI_ESPERA_ANTES_DE_LIBERAR reads on entry.
                    m_bTengoQueBorrarFlagLibre = false;
				    PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_ESPERA_ANTES_DE_LIBERAR);
			    }
		    }
		
		    if (bFinEstado)
			    FinDeEstado();
	    }
    }

    // - 
    void SubRun_SSTI_PRI_ESPERA_ANTES_DE_LIBERAR()
    {
        bool bSalirseDelEstado = true;

        // RUTINA EVENTOS: Gestión de todos los posibles eventos que pudieran interrumpir su comportamiento
        uint uEvento = TestEventos_PRI(CGameEvents.EV_VER_ATACANTE | CGameEvents.EV_OYE_REUIDO | CGameEvents.EV_CAMBIO_A_MODO_NO_AGRESIVO);
        if (uEvento != CGameEvents.EV_TIPO_NULO)
        {
	        // Unlike the other substates, this one does not stop movement before reacting, because
	        // movement was already stopped on entry.
	        bSalirseDelEstado = false;

            switch ((EV_DISPARA_SONIDO)uEvento)
            {
                case EV_DISPARA_SONIDO.EV_TARGET_VISTO:
                    PonEnEstado_STI_DISPARANDO(m_TargetVistoPRI);
                    break;

                case EV_DISPARA_SONIDO.EV_SONIDO_OIDO:
                    PonEnEstado_STI_GIRA_HACIA_SONIDO(m_DescPosSonidoPRI);
                    break;

                case EV_DISPARA_SONIDO.EV_CAMBIO_A_MODO_NO_AGRESIVO:
                    FinDeEstado();
                    break;
            }
        }

        if (bSalirseDelEstado == true)
	    {
            // After the freeing animation, or the one-tick wait when out of reach, the ally goes
            // back to looking for friends.
            if (m_uTimerPRI == 0)
			    PasaEstadoPRI(TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS);
        }
    }

    /*  ---------------------- UTILIDADES   -----------------------  */
    // ========================================
    uint TestEventos_PRI(uint _uEvATestear)
    {
	    // Picks one event from those present in both words, in a fixed priority: blunt weapon,
	    // then attacker seen, then sound heard, then prisoner seen. It returns EV_TIPO_NULO when
	    // none of those four bits match, even if other bits in the mask are set.
	    uint uEvento = CGameEvents.EV_TIPO_NULO;

	    uint uEventos = m_uEventosPRI & _uEvATestear;
        if (uEventos != CGameEvents.EV_TIPO_NULO)
	    {
		    if ((uEventos & CGameEvents.EV_RECIBE_ARMA_CONTUNDENTE) != 0)
			    uEvento = CGameEvents.EV_RECIBE_ARMA_CONTUNDENTE;
		    else if ((uEventos & CGameEvents.EV_VER_ATACANTE) != 0)
			    uEvento = CGameEvents.EV_VER_ATACANTE;
		    else if ((uEventos & CGameEvents.EV_OYE_REUIDO) != 0)
			    uEvento = CGameEvents.EV_OYE_REUIDO;
		    else if ((uEventos & CGameEvents.EV_VE_PRISIONERO_LIBRE) != 0)
			    uEvento = CGameEvents.EV_VE_PRISIONERO_LIBRE;
	    }
	    return uEvento;
    }

    // -------------- MODO SCRIPT
    // -------- SUBESTADOS DEL ESTADO EJECUTANDO ORDEN
    // ------------------------------
    void SetEstadoEj(TEstadoEjecutandoOrden EstadoEjecutandoOrdenNuevo)
    {
	    // Both exit handlers dispatch on m_ModoGlobal, so they must run before SetModo replaces
	    // it. AlSalirDel_Estado also resets m_EstadoEjecutandoOrden, which is why the new state is
	    // stored last.
	    AlSalirDel_SubEstado();
	    AlSalirDel_Estado();	
	    SetModo(TModoGlobal.MOD_EJECUTANDO_ORDEN);
	    m_EstadoEjecutandoOrden = EstadoEjecutandoOrdenNuevo;
    }

    // ------------------------------
    void SetSubEstadoEj(TSubEstadoEjecutandoOrden SubEstadoEjecutandoOrdenNuevo)
    {
	    // The old substate's cleanup runs under the current mode before the new value is stored.
	    AlSalirDel_SubEstado();	
	    m_SubEstadoEjecutandoOrden = SubEstadoEjecutandoOrdenNuevo;
    }

    // ------------------------------
    void EjecutaOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Orders to a dead or dying ally, or to one for which EsUtil is false, are dropped
        // entirely, and FLAG_YA_RECIBIDA_ORDEN_USUARIO is not set either.
        if (!m_pBicho.EstaMuertoOMuriendo() && EsUtil())
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                	// ------------ ORDENES QUE CAMBIAN LA AGRESIVIDAD -------------
                case TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_ATAQUE:
                    // The attack-mode flag is what lets Run_STI_PRISIONERO react to seen and heard
                    // enemies. The second field records the attitude separately from that flag.
                    m_uFlagsChusma |= (uint)TFlagsChusma.CAMBIO_AGRESIVIDAD_GOLPEADO;
			        m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = true;
			        break;

		        case TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE:
                    m_uFlagsChusma &= ~(uint)TFlagsChusma.CAMBIO_AGRESIVIDAD_GOLPEADO;
			        m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = false;
			        break;

                    // --------------------------------------------------
                case TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA:
                    // Each guard order requires ENTIENDO_ORDEN_VIGILAR. Without it the order is
                    // skipped, but the received-order flag below is still set.
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;

                    if (pOrdenUsuario.u.Pos.pSector != null)
                    {
                        // An ally already posted at a window is moved to the new spot only when
                        // that spot's sector belongs to the scenery the ally's dummy is in.
                        // Otherwise the order has no effect.
                        if (m_EstadoIndep == TEstadoIndep.STI_APOSTADO_VENTANA)
                        {
                            if (m_pBicho.GetDummy() != null && m_pBicho.GetDummy().GetEscenario() == pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario())
                                PonEnEstado_STI_APOSTADO_VENTANA(pOrdenUsuario.u.Pos);
                        }
                        else
                        {
				            TAngulo AngOrigen = default(TAngulo);
				            TAngulo AngActual = m_pBicho.GetAngulo();
				            TVector3 posDestino = pOrdenUsuario.u.Pos.Posicion;
				            TVector3 posActualBicho = m_pBicho.GetPos();
				            // The z difference is zeroed, so only the horizontal bearing from the
				            // ally to the target point is used to set AngOrigen.
				            TVector3 Dist = new TVector3(posDestino.x - posActualBicho.x, posDestino.y - posActualBicho.y, 0);
				            AngOrigen.SetFromVector(Dist.x, Dist.y);
				            TAngulo Diferencia = AngOrigen.GetDistancia(AngActual);
				            // Re-posting is skipped only when the ally is already in STI_APOSTADO
				            // and its facing is within 4 degrees of the bearing. For example,
				            // facing 90° with the target at 92° keeps the current post, while 100°
				            // turns the ally to face the new bearing.
				            if (!Diferencia.EsMenorQue(TAngulo.MakeAnguloGrados(4.0f)) || m_EstadoIndep != TEstadoIndep.STI_APOSTADO) 
					            PonEnEstado_STI_APOSTADO(AngOrigen);
                        }
                    }
                    break;

                case TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES:
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;
                    break;

                case TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA:
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;

                    // The running mode of the order is passed through as a flag to the
                    // window-posting state.
                    bool bCorriendoElVelo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

                    PonEnEstado_STI_APOSTADO_VENTANA(pOrdenUsuario.u.pBicho, bCorriendoElVelo);
                    break;

                case TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE:
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;
                    PonEnEstado_STI_APOSTADO(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE);
                    break;

                case TOrdenUsuario.Verbo.Val.V_SET_AP_ARRODILLADO:
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;
                    PonEnEstado_STI_APOSTADO(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO);
                    break;

                case TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO:
                    if ((m_uFlagsChusma & (uint)TFlagsChusma.ENTIENDO_ORDEN_VIGILAR) == 0)
                        break;
                    PonEnEstado_STI_APOSTADO(CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO);
                    break;

                case TOrdenUsuario.Verbo.Val.V_DESAPOSTATE:
			        // Orders to stand down from a post are ignored unless the ally is actually
			        // posted.
			        if (!m_pBicho.EstaApostado())
				        break;

			        // At a window, the ally must first release the window block. When the scenery
			        // is not viewed with the subjective camera, the camera and sub-interface are
			        // also told the ally stopped looking out, and only then is the ally taken off
			        // the window.
			        if (m_pBicho.CompruebaEstaMirandoPorVentana())
			        {
                        ((TInfoVentana)(m_pBicho.GetBichoVentanaAsomado().GetInfoEspecial())).DejoDeBloquearte();
				        if (!Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorVentana()).MirarConCamaraSubjetiva())
				        {
					        Misc.GestionaCamaraAlDejarDeAsomarAVentana(m_pBicho,m_pBicho.GetBichoVentanaAsomado());
					        CSubInterfaz pSubInterfaz = Misc.GetSubInterfaz(m_pBicho);
					        if (pSubInterfaz!=null)
						        pSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
				        }
				        m_pBicho.QuitaDeLaVentana();
			        }

                    // The ally first changes to the posture GetEstadoLogicoMasAdecuadoParaMoverse
                    // chooses for moving, and then goes idle.
                    m_pGMov.CambiaPostura(GetEstadoLogicoMasAdecuadoParaMoverse(),null);

			        PonEnEstado_STI_HACIENDO_NADA();
                    break;

                // This order is accepted without any effect beyond setting the received-order flag
                // below.
                case TOrdenUsuario.Verbo.Val.V_VUELVE_A_SCRIPT:
                    break;


                    // -----------------------------------------------------
                default: // Pasamos la orden al script indicado
                    // Every verb not listed above is handed to the action-script layer.
                    GestionaOrdenUsuarioPorAS(pOrdenUsuario);
                    break;
            }

            // Set after every order that passes the alive and EsUtil check, including orders
            // skipped inside the switch.
            m_uFlagsChusma |= (uint)TFlagsChusma.FLAG_YA_RECIBIDA_ORDEN_USUARIO;
        }
    }

    // ------------
    void GestionaOrdenUsuarioPorAS(TOrdenUsuario pOrdenUsuario)
    {
        // While BICHO_ININTERRUMPIBLE_OVERRIDE is set, script-level orders are ignored entirely.
        if ((m_uFlagsChusma & (uint)TFlagsChusma.BICHO_ININTERRUMPIBLE_OVERRIDE) == 0)
        {
            // Any script order other than V_ATIENDE_USUARIO pulls a posted ally away from its
            // window, using the same release steps as V_DESAPOSTATE.
            if (m_pBicho.EstaApostado() && pOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO && m_pBicho.CompruebaEstaMirandoPorVentana())
            {
                ((TInfoVentana)(m_pBicho.GetBichoVentanaAsomado().GetInfoEspecial())).DejoDeBloquearte();
                if (!Globals.g_pMundo.GetDescEscenario(m_pBicho.GetEscenarioAlQueMiroPorVentana()).MirarConCamaraSubjetiva())
                {
                    Misc.GestionaCamaraAlDejarDeAsomarAVentana(m_pBicho, m_pBicho.GetBichoVentanaAsomado());
                    CSubInterfaz pSubInterfaz = Misc.GetSubInterfaz(m_pBicho);
                    if (pSubInterfaz != null)
                        pSubInterfaz.NotificaDejoDeAsomarmeAEscenario2D();
                }
                m_pBicho.QuitaDeLaVentana();
            }

            // Looks up the action script for this order before the current script is asked, so it
            // is ready if the current one refuses.
            CAcScript pAcScript = BuscaASPorOrdenUsuario(pOrdenUsuario);

            if (m_pASActiva != null && m_pASActiva.CompruebaEstasActiva())
            {
                // The running script gets first chance at the order. Only if it refuses does the
                // code consider replacing it with the script found above.
                if (!m_pASActiva.RecibeOrdenUsuario(pOrdenUsuario))	// Si no lo entiende...
                {
                    // A swap needs a different script, and a running script that allows
                    // deactivation. V_VETE_A_PUNTO orders have a second chance through
                    // CompruebaPuedesSerDesactivadaPorGoto.
                    if (pAcScript != null && pAcScript != m_pASActiva && (m_pASActiva.CompruebaPuedesSerDesactivada() || (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO && m_pASActiva.CompruebaPuedesSerDesactivadaPorGoto())))
                    {
                        m_pASActiva.IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
                        // Deactivation may not finish at once. If the old script is still active,
                        // the order is queued rather than dropped; otherwise the queue is reset
                        // and the new script starts straight away.
                        if (!m_pASActiva.CompruebaEstasActiva())
                        {
                            m_pASActiva = null;
                            m_OrdenUsuarioEnCola.RellenaValoresPorDefecto();
                            PonEnEstado_STE_EJECUTANDO_ORDEN_AS(pAcScript, pOrdenUsuario);
                        }
                        else
                        {
                            EncolaOrdenUsuario(pOrdenUsuario);
                        }
                    }
                }
                else if (!m_pASActiva.CompruebaEstasActiva())
                {
                    // The script accepted the order but finished while handling it, so the stale
                    // reference is dropped.
                    m_pASActiva = null;
                }
            }
            else
            {
                // Any leftover reference to an inactive script is discarded before a new one is
                // started. With no matching script, the order is simply ignored.
                m_pASActiva = null;
                if (pAcScript != null)
                    PonEnEstado_STE_EJECUTANDO_ORDEN_AS(pAcScript, pOrdenUsuario);
            }
        }
    }

    // ------------------------------
    void Run_MOD_EJECUTANDO_ORDEN()
    {
        // STE_EJECUTANDO_ORDEN_AS is the only state with run logic; any other value does nothing.
        switch (m_EstadoEjecutandoOrden)
        {
            case TEstadoEjecutandoOrden.STE_EJECUTANDO_ORDEN_AS:
                Run_STE_EJECUTANDO_ORDEN_AS();
                break;
        }
    }

    // ------------------------------
    void AlSalirDel_ModoEj()
    {
    }

    // ------------------------------
    void AlSalirDel_EstadoEj()
    {
	    switch (m_EstadoEjecutandoOrden)
	    {
            case TEstadoEjecutandoOrden.STE_EJECUTANDO_ORDEN_AS:
                // Leaving the state stops a still-running script with the end-of-action reason.
                // The reference is dropped even when the script was already inactive.
                if (m_pASActiva != null && m_pASActiva.CompruebaEstasActiva())
                    m_pASActiva.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                m_pASActiva = null;
                break;
	    }

	    m_EstadoEjecutandoOrden = TEstadoEjecutandoOrden.STE_NULO;
    }

    // ------------------------------
    void AlSalirDel_SubEstadoEj()
    {
	    m_SubEstadoEjecutandoOrden = TSubEstadoEjecutandoOrden.SSTE_NULO;
    }

    // ------------------------------
    void PonEnEstado_STE_EJECUTANDO_ORDEN_AS(CAcScript pAcScript, TOrdenUsuario pOrdenUsuario)
    {
        // Entering through SetEstadoEj runs the exit handlers first, so a script that was running
        // under this same state is deactivated before the new one starts.
        SetEstadoEj(TEstadoEjecutandoOrden.STE_EJECUTANDO_ORDEN_AS);
        Pri_ActivaCache(false);

	    if (m_pDisparador!=null)
		    m_pDisparador.Para();

	    // The reference is kept only if activation took hold. Otherwise m_pASActiva stays null,
	    // and the next Run_STE_EJECUTANDO_ORDEN_AS call ends the state.
	    pAcScript.IniciaActivacionPorOrdenUsuario(pOrdenUsuario);
        if (pAcScript.CompruebaEstasActiva())
		    m_pASActiva = pAcScript;
    }

    // ------------------------------
    void Run_STE_EJECUTANDO_ORDEN_AS()
    {
        if (m_pASActiva != null)
        {
            if (m_pASActiva.CompruebaEstasActiva())
            {
                // A script that finishes during its own Run is followed at once by the
                // queued-order check, without waiting a tick.
                m_pASActiva.Run();
                if (!m_pASActiva.CompruebaEstasActiva())
                    CompruebaEjecutaOrdenUsuarioEnCola();
            }
            else
            {
                CompruebaEjecutaOrdenUsuarioEnCola();
            }
        }
        else
        {
            // With no script to run, the state is over.
            FinDeEstado();
        }
    }

    // ------------------------------
    void SetModo(TModoGlobal ModoGlobalNuevo)
    {
        // The previous mode is recorded even when the mode does not change, so after a repeated
        // call it equals the current mode.
        m_ModoGlobalEstadoAnterior = m_ModoGlobal;

        if (ModoGlobalNuevo != m_ModoGlobal)
        {
            // Leaving script mode for any other mode interrupts the script before the old mode's
            // exit handler runs.
            if (ModoGlobalNuevo != TModoGlobal.MOD_SCRIPT && (m_ModoGlobal == TModoGlobal.MOD_SCRIPT))
            {
                Pri_InterrumpeScript();
            }

            // The exit handler leaves m_ModoGlobal at MOD_NULO; the real new mode is stored only
            // at the end.
            AlSalirDel_Modo();

            switch (ModoGlobalNuevo)
            {
                case TModoGlobal.MOD_SCRIPT:
                    m_pBicho.PonFlagACubierto();
                    if (m_pSentidosCh != null)
                        m_pSentidosCh.SetAtiendoEnemigosACubierto(false);
                    break;

                case TModoGlobal.MOD_INDEPENDIENTE:
                    m_pBicho.QuitaFlagACubierto();
                    if (m_pSentidosCh != null)
                        m_pSentidosCh.SetAtiendoEnemigosACubierto(true);
                    break;

                case TModoGlobal.MOD_EJECUTANDO_ORDEN:
                    m_pBicho.QuitaFlagACubierto();
                    if (m_pSentidosCh != null)
                        m_pSentidosCh.SetAtiendoEnemigosACubierto(true);
                    // Entering order-execution mode latches this flag to true, and nothing in this
                    // class resets it.
                    m_bNuncaMasVolverAlScript = true;
                    break;

                case TModoGlobal.MOD_MUERTO:
                    Pri_ActivaCache(true);
                    break;

                    // Sin comportamiento definido.
                case TModoGlobal.MOD_INICIO:
                case TModoGlobal.MOD_ATONTADO:
                case TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
                case TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                    break;

                    // No debe estar ninguno
                case TModoGlobal.MOD_NULO:
                default:
                    break;
            }
            m_ModoGlobal = ModoGlobalNuevo;
        }
    }


    /*************************************/
    void AlSalirDel_Modo()
    {
        // Only the script, independent, order-execution and stunned modes have exit handlers.
        // Every path ends with the mode set to MOD_NULO.
        switch (m_ModoGlobal)
        {
            case TModoGlobal.MOD_SCRIPT:
                AlSalirDel_ModoSc();
                break;

            case TModoGlobal.MOD_INDEPENDIENTE:
                AlSalirDel_ModoIn();
                break;

            case TModoGlobal.MOD_EJECUTANDO_ORDEN:
                AlSalirDel_ModoEj();
                break;

            case TModoGlobal.MOD_ATONTADO:
                AlSalirDel_ModoAt();
                break;

            // Sin comportamiento definido.
            case TModoGlobal.MOD_INICIO:
            case TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
            case TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                break;

            // No debe estar ninguno
            case TModoGlobal.MOD_NULO:
            default:
                break;
        }

        m_ModoGlobal = TModoGlobal.MOD_NULO;
    }

    /*************************************/
    void AlSalirDel_Estado()
    {
        // After the per-mode cleanup, all three state fields are reset whichever mode was active,
        // so no stale state survives a mode change.
        switch (m_ModoGlobal)
        {
            case TModoGlobal.MOD_SCRIPT:
                AlSalirDel_EstadoSc();
                break;

            case TModoGlobal.MOD_INDEPENDIENTE:
                AlSalirDel_EstadoIn();
                break;

            case TModoGlobal.MOD_EJECUTANDO_ORDEN:
                AlSalirDel_EstadoEj();
                break;

            // Sin comportamiento definido:
            case TModoGlobal.MOD_INICIO:
            case TModoGlobal.MOD_MUERTO:
            case TModoGlobal.MOD_ATONTADO:
            case TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
            case TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                break;

            // No debe estar ninguno
            case TModoGlobal.MOD_NULO:
            default:
                break;
        }

        m_EstadoScript = TEstadoScript.STS_NULO;
        m_EstadoIndep = TEstadoIndep.STI_NULO;
        m_EstadoEjecutandoOrden = TEstadoEjecutandoOrden.STE_NULO;
    }

    /*************************************/
    void AlSalirDel_SubEstado()
    {
        // As with states, the substate fields of all three modes are reset after the per-mode
        // cleanup.
        switch (m_ModoGlobal)
        {
            case TModoGlobal.MOD_SCRIPT:
                AlSalirDel_SubEstadoSc();
                break;

            case TModoGlobal.MOD_INDEPENDIENTE:
			    AlSalirDel_SubEstadoIn();
                break;

            case TModoGlobal.MOD_EJECUTANDO_ORDEN:
				AlSalirDel_SubEstadoEj();
                break;

                // Sin comportamiento definido:
            case TModoGlobal.MOD_INICIO:
            case TModoGlobal.MOD_MUERTO:
            case TModoGlobal.MOD_ATONTADO:
            case TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
            case TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                break;

            // No debe estar ninguno
            case TModoGlobal.MOD_NULO:
            default:
                break;
        }

        m_SubEstadoScript = TSubEstadoScript.SSTS_NULO; 
        m_SubEstadoIndep = TSubEstadoIndep.SSTI_NULO;
		m_SubEstadoEjecutandoOrden = TSubEstadoEjecutandoOrden.SSTE_NULO;
    }


    void Run_MOD_INICIO()
    {
        bool bPonerEnEstadoCorrecto = false;

        // A named start position, when one exists, snaps the ally straight to it. Otherwise an
        // unset initial logical state defaults to EL_NORMAL before the posture is applied.
        CPosicion pPosPredefinida = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(m_szPosPredefInicial);

        if (pPosPredefinida != null)
        {
            m_pGMov.EnganchaAPosicionASaco(pPosPredefinida);
        }
        else
        {
		    if (m_EstadoLogicoInicial == CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO)
			    m_EstadoLogicoInicial = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

            m_pGMov.CambiaPosturaASaco(m_EstadoLogicoInicial, null);
        }

        // The recruitable-by-script target flag is set or cleared to match the mission flag, so it
        // is refreshed on every start.
        m_pBicho.GetFlagsTarget().Actualizar(CBicho.TFlagsTarget.FL_TARGET_RECLUTABLE_SCRIPT,m_pBicho.GetFlagsEspecialMision().IsSet((uint)CGameData.Data.CBicho.FBichoFlags.FLAG_ESMISION_BASE_ARMABLE));
	    // ONLY RYAN
        if (SoyRyan())
        {
            PonEnEstado_STI_RYAN_RETORCIENDOSE_DE_DOLOR();
            bPonerEnEstadoCorrecto = true;
        }

        // An ally with both flags starts as a prisoner. If SoyRyan also holds, this state is set
        // after the writhing state and is the one the ally ends up in.
        if (
            (m_uFlagsChusma & (uint)TFlagsChusma.CHUSMA_DE_EQUILIBRIO) != 0 &&
            (m_uFlagsChusma & (uint)TFlagsChusma.SIN_DIPARAR_NI_VER) != 0)
        {
            PonEnEstado_STI_PRISIONERO();
            bPonerEnEstadoCorrecto = true;
        }

        // Characters matching neither special case start idle.
        if (!bPonerEnEstadoCorrecto)
	        PonEnEstado_STI_HACIENDO_NADA();
    }


    // ----------------------
    // MOD_MUERTO
    // ----------------------
    void PonEnModo_MOD_MUERTO()
	{
	    // The old substate and state are cleaned up while the previous mode is still set, before
	    // SetModo switches it.
	    AlSalirDel_SubEstado();
	    AlSalirDel_Estado();
    
	    Globals.g_pMundo.SacaChusmaDeLista(m_pBicho);
        // The death flag is set before the mode change, together with removing the ally from the
        // world's list.
        m_uFlagsChusma |= (uint)TFlagsChusma.FLAG_CON_CARACTER_MUERTE;


        SetModo(TModoGlobal.MOD_MUERTO);
    }

    // ----------------------
    void Run_MOD_MUERTO() {}

    // ----------------------
    // MOD_ATONTADO
    // ----------------------
    void PonEnModo_MOD_ATONTADO(uint uTicksEnEsteEstado)
    {
        // The full setup runs only on first entry. CHUSMA_ATONTADA, set below, marks the ally as
        // already stunned.
        if ((m_uFlagsChusma & (uint)TFlagsChusma.CHUSMA_ATONTADA) == 0)
        {
	        AlSalirDel_SubEstado();
	        AlSalirDel_Estado();

	        if (m_pDisparador!=null && m_pDisparador.EstaEjecutando())
		        m_pDisparador.Para();

	        if (m_pVigilador != null)
		        m_pVigilador.Desactivar();

            m_pBicho.GetFlagsVisibilidad().Set((int)CGameVisibilityBase.GAME_VISIBILITY_MASK.VIS_VISIBLE_EN_SCOPE_BIN);

            m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO);
            m_pBicho.GetFlagsCursor().Clear((uint)CGameCursorBase.GAME_CURSOR_MASK.CUR_PUEDE_HACER_ACCION_ESPECIAL);
            m_pBicho.SetApartable(false);
            m_uFlagsChusma |= (uint)TFlagsChusma.CHUSMA_ATONTADA;

            // The stun timer restarts at 0 with the requested length, and the starting stun
            // substate is derived from the current logical state.
            m_uContadorTicksModoAtontado = 0;
            m_uTicksTotalesModoAtontado = uTicksEnEsteEstado;
            m_SiguienteEstado_MOD_ATONTADO = GetEstado_MOD_ATONTADO_APartirEstadoLogico();

            SetModo(TModoGlobal.MOD_ATONTADO);
        }
        else
        {
            // Si le vuelven a poner el modo atontado estando ya atontado, pasará de salir del atontamiento para volver a entrar en tiempo,
            // para evitar esto hacemos lo siguiente:
            if (m_SiguienteEstado_MOD_ATONTADO != TEstadosAtontado.ATN_SALIENDO_ATONTAMIENTO)
		    {
			    // A repeated stun restarts the timer with the new length. For example, 60 ticks
			    // into a 100-tick stun, a new 50-tick call resets the count to 0 of 50, unless the
			    // ally is already leaving the stun.
			    m_SiguienteEstado_MOD_ATONTADO = GetEstado_MOD_ATONTADO_APartirEstadoLogico();
			    m_uContadorTicksModoAtontado = 0;
		        m_uTicksTotalesModoAtontado = uTicksEnEsteEstado;
	        }
	        // e ignoramos el comando
        }
    }
}
