/*
 * Runs a character's sniper-rifle action as a state machine: drawing, holstering, aiming in a
 * direction, aiming through a window character (the transfer), and firing at a character, a dummy
 * or a position. RecibeOrdenUsuario sends each order to a Gestiona* handler. The firing and window
 * handlers go through the Pri_Comprueba* methods, which use m_uEstado to decide whether to draw
 * first, turn first or act at once. Each frame, Run polls the animation, movement or motor status
 * and moves m_uEstado on, and when a draw finishes it resumes any task saved in m_TareaPendiente.
 * m_bVentanaDramatica and m_iNumVentanaDramatica track the window slot taken in
 * Pri_MeteMirillaEnTransfer, and every path that releases the slot also clears the flag.
 */
using UnityEngine;

public class CAUDispararRifle : CAcUsuario
{
    /// <summary>
    /// Collision height set by Run_Desenfundando when the draw animation stops, but only if the
    /// character is not climbing and its logical state is EL_NORMAL.
    /// </summary>
    const float ALTURA_COLISION_DISPARANDO_RIFLE = 23.0f;
    /// <summary>
    /// Restored instead of m_fAlturaColisionNormal when the character is crouched at a
    /// non-FIN_ACCION deactivation.
    /// </summary>
    const float ALTURA_COLISION_AGACHADO = 10.0f;
    /// <summary>
    /// Tolerance in degrees for "already facing the target": within it the shot or window aim
    /// happens at once, and outside it a turn state is entered first.
    /// </summary>
    const float ANGULO_MARGEN = 2.0f;

    /// <summary>
    /// ENCARANDO_* states wait for a turn, DESENFUNDANDO/DISPARANDO/ENFUNDANDO wait for an
    /// animation, CAYENDO waits for the motor, and Run does nothing in QUIETO_APUNTANDO and
    /// APUNTANDO_POR_VENTANA. Serialise stores the value as a byte, so reordering members changes
    /// what saved games load into.
    /// </summary>
    enum TEstado : int
    {
        ENCARANDO_A_VENTANA = 0,
        APUNTANDO_POR_VENTANA,
        DESENFUNDANDO,
        ENCARANDO_A_BICHO,
        ENCARANDO_A_DUMMY,
        ENCARANDO_A_POSICION,
        DISPARANDO,
        QUIETO_APUNTANDO,
        ENFUNDANDO,
        APUNTANDO_A_DIRECCION,
        CAYENDO,
        INACTIVA
    };

    /// <summary>
    /// Work to resume when the draw animation ends, read by CompruebaDisparoPendiente. Every
    /// Pri_Comprueba* method resets it to PENDIENTE_NADA on entry, so a saved task runs at most
    /// once. It is also stored as a byte by Serialise.
    /// </summary>
    enum TTareaPendiente
    {
        PENDIENTE_NADA = 0,
        PENDIENTE_DISP_POSICION,
        PENDIENTE_DISP_BICHO,
        PENDIENTE_DISP_DUMMY,
        PENDIENTE_METER_MIRILLA
    }


    TEstado m_uEstado;
    TTareaPendiente m_TareaPendiente;
    /// <summary>
    /// Read from the collision volume in Attach, so a deactivation can undo the taller firing
    /// height set while drawing.
    /// </summary>
    float m_fAlturaColisionNormal;
    /// <summary>
    /// If true when the draw animation stops, Run_Desenfundando starts holstering instead of
    /// settling into aim.
    /// </summary>
    bool m_bPendienteEnfundar;
    /// <summary>
    /// Slot number returned by QuieroUtilizarLaVentanaDramatica and handed back when releasing it.
    /// It means something only while m_bVentanaDramatica is true, and BorraVars sets it to -1.
    /// </summary>
    int m_iNumVentanaDramatica;
    /// <summary>
    /// While true, firing uses the DeOtroEscenarioADistancia variants, SetEstadoReposo returns to
    /// APUNTANDO_POR_VENTANA, and RellenaInfoAliado reports m_pTransfer.
    /// </summary>
    bool m_bVentanaDramatica;

    CBicho m_pTransfer;
    CBicho m_pBichoADisparar;
    CDummy m_pDummyADisparar;
    /// <summary>
    /// A single instance that is overwritten with CopyFrom, so the target position outlives the
    /// order that supplied it and can be retried from ENCARANDO_A_POSICION.
    /// </summary>
    TDescriptorPosicion m_PosicionADisparar = new TDescriptorPosicion();

    public CAUDispararRifle()
    {
    }
    
    /// <summary>
    /// Clears state only when IsOk reports success; otherwise base.End is skipped as well.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Clears all fields before base initialisation, so the action starts INACTIVA with no targets
    /// and no window slot.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        return base.Init(pMsb);
    }

    /// <summary>
    /// m_pBicho is read after base.Attach, which relies on the base call having stored the
    /// character.
    /// </summary>
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        int iRet = base.Attach(pBicho, pComporUsuario);
        m_fAlturaColisionNormal = m_pBicho.GetVolColision().GetAltura();

        // The "fusil" animation node is hidden only when the character carries no rifle item and
        // its token matches one of the two names, compared case-insensitively (stricmp returns 0
        // on equality).
        if (!pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO))
        {
            if (Base.stricmp(pBicho.GetToken(), "NATACHA") == 0 ||
                Base.stricmp(pBicho.GetToken(), "FRANCOTIRADOR") == 0)
            {
                pBicho.Anim_ApagaNodo("fusil");
            }
        }

        return iRet;
    }

    public override void Run()
    {
        // The base runs before this state's handler. INACTIVA and the two resting states fall
        // through without work.
        base.Run();
        switch (m_uEstado)
        {
            case TEstado.ENCARANDO_A_VENTANA:
                Run_EncarandoAVentana();
                break;
            case TEstado.DESENFUNDANDO:
                Run_Desenfundando();
                break;
            case TEstado.ENCARANDO_A_BICHO:
                Run_EncarandoABicho();
                break;
            case TEstado.ENCARANDO_A_POSICION:
                Run_EncarandoAPosicion();
                break;
            case TEstado.ENCARANDO_A_DUMMY:
                Run_EncarandoADummy();
                break;
            case TEstado.DISPARANDO:
                Run_Disparando();
                break;
            case TEstado.ENFUNDANDO:
                Run_Enfundando();
                break;
            case TEstado.CAYENDO:
                Run_Cayendo();
                break;
            case TEstado.APUNTANDO_A_DIRECCION:
                Run_ApuntandoADireccion();
                break;
            case TEstado.APUNTANDO_POR_VENTANA:
            case TEstado.QUIETO_APUNTANDO:
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns false only for verbs not listed, so the result tells the caller whether this
        // action claimed the order.
        bool bRet = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLE:
                GestionaOrdenDesenfundarRifle(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA:
                GestionaOrdenMeterMirillaEnVentana(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA:
                GestionaOrdenSacarMirillaDeVentana(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_BICHO:
            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
                GestionaOrdenDispararRifleABicho(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_POSICION:
            case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
                GestionaOrdenDispararRifleAPosicion(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_DUMMY:
                GestionaOrdenDispararRifleADummy(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_POSTE:
                // A stop or pause that arrives while already holstering ends the action at once
                // instead of restarting the holster sequence.
                if (m_uEstado == TEstado.ENFUNDANDO)
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                else
                {
                    GestionaOrdenEnfundarRifle(pOrdenUsuario);
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA:
                GestionaOrdenEnfundarRifle(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
                GestionaOrdenApuntarADireccion(pOrdenUsuario);
                break;
            default:
                bRet = false;
                break;
        }

        return bRet;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation needs no extra setup: each handler itself moves m_uEstado away from INACTIVA
        // when it starts work.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Handing over to ID_AU_APOSTARSE only marks the action inactive: the rifle is not
        // reported as holstered and its inventory flag is left set.
        if (m_pComporUsuario.GetIdAUProximaActivacion() == IdAU.Val.ID_AU_APOSTARSE)
        {
            m_uEstado = TEstado.INACTIVA;
        }
        else
        {
            // A character still on a pole is detached before the rifle is released.
            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            {
                m_pBicho.GetMotor().DesapostateDePoste();
            }

            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, false);
            m_bPendienteEnfundar = false;
            m_pComporUsuario.ArmaEnfundada();

            // Only for motives other than FIN_ACCION are movement stopped, sequences removed, and
            // the collision height put back. For example, a crouched character gets
            // ALTURA_COLISION_AGACHADO (10) instead of the saved normal height. On FIN_ACCION the
            // height is left unchanged here.
            if (Motivo != TMotivoDesactivacion.FIN_ACCION)
            {
                m_pComporUsuario.Para();
                if (!m_pBicho.CompruebaEstaMirandoPorVentana())
                {
                    m_pComporUsuario.QuitaSecuencia();
                }
                m_pComporUsuario.ActivaIniciativaPropia(false);
                m_pBicho.GetVolColision().SetAltura(m_pBicho.EstaAgachado() ? ALTURA_COLISION_AGACHADO : m_fAlturaColisionNormal);
                m_pComporUsuario.QuitaSecuencia();

                // A character still looking through a window is left on the fixed standing-look
                // sequence, on both the character and its dummy.
                if (m_pBicho.CompruebaEstaMirandoPorVentana())
                {
                    m_pComporUsuario.PonSecuencia(336); // SECUENCIA_BICHOPARADOMIRANDO 336
                    m_pComporUsuario.PonSecuenciaDummy(336);
                }
            }

            m_uEstado = TEstado.INACTIVA;
        }

        // Runs on both branches, so the window slot is returned even when handing over to
        // ID_AU_APOSTARSE.
        if (m_bVentanaDramatica)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
            m_bVentanaDramatica = false;
        }

        // The targets are cleared so that a later activation cannot reuse them.
        m_pTransfer = null;
        m_pBichoADisparar = null;
        m_PosicionADisparar.Posicion = TVector3.Zero;
        m_PosicionADisparar.pSector = null;
    }

    public override bool CompruebaEstasActiva()
    {
        // INACTIVA is the only state that counts as inactive.
        return !(m_uEstado == TEstado.INACTIVA);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool bRet = true;
        // The integer is read as a TMensaje, so only messages in that enum reach the switch cases.
        TMensaje msg = (TMensaje)iMensaje;

        switch (msg)
        {
            // If effort runs out while drawing, firing, aiming at rest or holstering, the
            // character lets go (Descuelgate) and enters CAYENDO. Run_Cayendo then deactivates
            // once the motor stops. In other states the message is still treated as handled, with
            // no effect.
            case TMensaje.MSG_ESFUERZO_AGOTADO:
                switch (m_uEstado)
                {
                    case TEstado.DESENFUNDANDO:
                    case TEstado.DISPARANDO:
                    case TEstado.QUIETO_APUNTANDO:
                    case TEstado.ENFUNDANDO:
                        m_pBicho.GetMotor().Descuelgate();
                        m_uEstado = TEstado.CAYENDO;
                        break;
                }
                break;
            default:
                bRet = false;
                break;
        }

        // Because of the short-circuit ||, a message handled here never reaches the base class.
        return bRet || base.RecibeMensaje(iMensaje, objParam);
    }

    /// <summary>
    /// Adds this action's data on top of what the base filled. The flag constants are local to this
    /// method.
    /// </summary>
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        const uint INFOALIADO_FLAG_ESTA_APUNTA_RIFLE = 0x00020000;
        const uint INFOALIADO_FLAG_SACA_RIFLE = 0x00008000;

        base.RellenaInfoAliado(pInfoAliado);

        if (pInfoAliado != null)
        {
            if (m_uEstado != TEstado.INACTIVA)
            {
                pInfoAliado.FlagsGenerales.Set(INFOALIADO_FLAG_ESTA_APUNTA_RIFLE);
            }

            if (m_bVentanaDramatica)
            {
                pInfoAliado.pTransferPorElQueApunto = m_pTransfer;
            }

            if (m_uEstado == TEstado.DESENFUNDANDO)
            {
                pInfoAliado.FlagsGenerales.Set(INFOALIADO_FLAG_SACA_RIFLE);
            }

            // The rifle is looked up in the character's container. Its bullets are added with +=,
            // so they accumulate onto any count already in pInfoAliado.
            CBicho pBichoRifle = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO, null);
            if (pBichoRifle != null)
            {
                pInfoAliado.FlagsLleva.SetFlagNum(8u);
                pInfoAliado.uNumBalasRifle += ((TInfoArma)pBichoRifle.GetInfoEspecial()).uNumBalas;
            }

            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
            {
                pInfoAliado.EstadoEsc = TInfoAliado.TEstadoEscalando.ESCALANDO_POSTE;
            }
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_DISPARAR_RIFLE;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // When loading, fields are cleared first, so anything the stream does not carry starts
        // from BorraVars defaults.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // The base data comes first in the stream. The order of the savType/savPtr calls below
        // must be the same for reading and writing.
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_TareaPendiente = (TTareaPendiente)_pRW.savType((byte)m_TareaPendiente);
            m_fAlturaColisionNormal = _pRW.savType(m_fAlturaColisionNormal);
            m_bPendienteEnfundar = _pRW.savType(m_bPendienteEnfundar);
            m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
            m_bVentanaDramatica = _pRW.savType(m_bVentanaDramatica);

            m_pTransfer = _pRW.savPtr(m_pTransfer);
            m_pBichoADisparar = _pRW.savPtr(m_pBichoADisparar);
            m_pDummyADisparar = _pRW.savPtr(m_pDummyADisparar);
            m_PosicionADisparar.Serialise(_pRW);
        }
        // Returns 0 whatever base.Serialise or IsOk reported.
        return 0;
    }

    void GestionaOrdenMeterMirillaEnVentana(TOrdenUsuario pOrdenUsuario)
    {
        // The window character arrives in the order's u.pBicho field.
        Pri_CompruebaMeteMirillaEnVentana(pOrdenUsuario.u.pBicho);
    }

    /// <summary>
    /// A draw order needs a rifle item and is ignored only while already drawing. In any other
    /// state, including DISPARANDO, it restarts the draw sequence. On a pole, the character is
    /// planted with ApostateEnPoste and may be taken off some world lists.
    /// </summary>
    private void GestionaOrdenDesenfundarRifle(TOrdenUsuario pOrdenUsuario)
    {
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_RIFLEFRANCO)
            && m_uEstado != TEstado.DESENFUNDANDO)
        {
            m_pComporUsuario.ArmaDesenfundada();
            m_pComporUsuario.ActivaIniciativaPropia(true);

            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            {
                m_pBicho.GetMotor().ApostateEnPoste();
                Pri_HazInvisible();
            }

            m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
            m_uEstado = TEstado.DESENFUNDANDO;
            // The rifle is marked non-transferable while in use. IniciaDesactivacion clears this
            // flag, except on the ID_AU_APOSTARSE hand-off.
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, true);

            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
    }

    void GestionaOrdenDispararRifleABicho(TOrdenUsuario pOrdenUsuario)
    {
        Pri_CompruebaDisparaABicho(pOrdenUsuario.u.pBicho);
    }

    void GestionaOrdenDispararRifleAPosicion(TOrdenUsuario pOrdenUsuario)
    {
        Pri_CompruebaDisparaAPosicion(pOrdenUsuario.u.Pos);
    }

    void GestionaOrdenDispararRifleADummy(TOrdenUsuario pOrdenUsuario)
    {
        Pri_CompruebaDisparaADummy(pOrdenUsuario.u.pDummy);
    }

    /// <summary>
    /// Ignored if already holstering. The window slot is released before the holster animation
    /// plays, and Run_Enfundando deactivates the action when the animation stops.
    /// </summary>
    void GestionaOrdenEnfundarRifle(TOrdenUsuario pOrdenUsuario)
    {
        if (m_uEstado != TEstado.ENFUNDANDO)
        {
            m_pComporUsuario.PonSecuencia(GetSecuenciaEnfundar());
            m_bPendienteEnfundar = false;

            if (m_bVentanaDramatica)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
                m_bVentanaDramatica = false;
            }

            m_uEstado = TEstado.ENFUNDANDO;
        }
    }

    void GestionaOrdenSacarMirillaDeVentana(TOrdenUsuario pOrdenUsuario)
    {
        // The flag is cleared before SetEstadoReposo, so the character drops to QUIETO_APUNTANDO
        // rather than staying in APUNTANDO_POR_VENTANA. Without a held window the order does
        // nothing.
        if (m_bVentanaDramatica)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
            m_pTransfer = null;
            m_bVentanaDramatica = false;
            SetEstadoReposo();
        }
    }

    /// <summary>
    /// From a resting state the state becomes APUNTANDO_A_DIRECCION even if no turn is issued.
    /// During a draw, the state stays DESENFUNDANDO and only the turn is started. In both cases a
    /// turn needs no pending task, a non-null order and sector, and a sector in the character's own
    /// scenario.
    /// </summary>
    void GestionaOrdenApuntarADireccion(TOrdenUsuario pOrdenUsuario)
    {
        switch (m_uEstado)
        {
            case TEstado.QUIETO_APUNTANDO:
            case TEstado.APUNTANDO_A_DIRECCION:
                m_uEstado = TEstado.APUNTANDO_A_DIRECCION;
                if (m_TareaPendiente == TTareaPendiente.PENDIENTE_NADA &&
                    pOrdenUsuario != null &&
                    pOrdenUsuario.u.Pos.pSector != null &&
                    pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                {
                    TDescriptorPosicion DescPos = new TDescriptorPosicion();
                    DescPos.Posicion = pOrdenUsuario.u.Pos.Posicion;
                    DescPos.pSector = pOrdenUsuario.u.Pos.pSector;
                    EncaraHaciaPosicion(DescPos);
                }
                break;
            case TEstado.DESENFUNDANDO:
                if (m_TareaPendiente == TTareaPendiente.PENDIENTE_NADA &&
                    pOrdenUsuario != null &&
                    pOrdenUsuario.u.Pos.pSector != null &&
                    pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                {
                    TDescriptorPosicion DescPos = new TDescriptorPosicion();
                    DescPos.Posicion = pOrdenUsuario.u.Pos.Posicion;
                    DescPos.pSector = pOrdenUsuario.u.Pos.pSector;
                    EncaraHaciaPosicion(DescPos);
                }
                break;
        }
    }

    /// <summary>
    /// While the window can no longer be aimed through, nothing happens and the state is kept.
    /// Otherwise, a finished turn takes the window, and a turn that ended any other way than
    /// STE_CUMPLIDO deactivates the action.
    /// </summary>
    void Run_EncarandoAVentana()
    {
        if (Misc.CompruebaPuedeApuntarMirillaPorVentana(m_pTransfer, m_pBicho, true))
        {
            CGestorMovimiento.TEstadoEjec uEstadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
            if (uEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                //Hacemos nada
            }
            else if (uEstadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
            {
                Pri_MeteMirillaEnTransfer();
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    void Run_Desenfundando()
    {
        // Any animation status other than STE_EJECUTANDO, finished or interrupted, ends the draw.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_TREPANDO &&
                m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pBicho.GetVolColision().SetAltura(ALTURA_COLISION_DISPARANDO_RIFLE);//Colision del bicho
            }
            if (m_bPendienteEnfundar)
            {
                m_pComporUsuario.PonSecuencia(GetSecuenciaEnfundar());
                m_bPendienteEnfundar = false;

                if (m_bVentanaDramatica)
                {
                    Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
                    m_bVentanaDramatica = false;
                }
                m_bPendienteEnfundar = false;
                m_uEstado = TEstado.ENFUNDANDO;
            }
            else
            {
                // The state is set to QUIETO_APUNTANDO before the pending task is resumed, so the
                // Pri_Comprueba* call takes its resting-state branch (facing check, then turn or
                // act).
                m_uEstado = TEstado.QUIETO_APUNTANDO;
                CompruebaDisparoPendiente();
            }
        }
    }

    /// <summary>
    /// On a pole the turn is made by the motor's Gira (see EncaraHaciaPosicion), so the motor is
    /// polled; otherwise the movement manager is polled. A failed turn also leads to a shot
    /// attempt. If DisparaABicho's check fails, the state is unchanged and the attempt repeats on
    /// the next frame.
    /// </summary>
    void Run_EncarandoABicho()
    {
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
        {
            if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
            {
                DisparaABicho();
            }
        }
        else
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                DisparaABicho();
            }
        }
    }

    /// <summary>
    /// Same polling as Run_EncarandoABicho, ending in a dummy shot attempt.
    /// </summary>
    void Run_EncarandoADummy()
    {
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
        {
            if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
            {
                DisparaADummy();
            }
        }
        else
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                DisparaADummy();
            }
        }
    }

    /// <summary>
    /// Same polling as Run_EncarandoABicho, ending in a position shot attempt.
    /// </summary>
    void Run_EncarandoAPosicion()
    {
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
        {
            if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
            {
                DisparaAPosicion();
            }
        }
        else
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                DisparaAPosicion();
            }
        }
    }

    void Run_Disparando()
    {
        // Once the animation is no longer running, whether finished or interrupted, the state
        // returns to rest.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            SetEstadoReposo();
        }
    }

    void Run_Enfundando()
    {
        // When the holster animation stops, the completion sound plays and the action ends with
        // FIN_ACCION, so the collision height is left as is.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    /// <summary>
    /// Returns to rest once the turn stops, polling the motor on a pole and the movement manager
    /// otherwise.
    /// </summary>
    void Run_ApuntandoADireccion()
    {
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
        {
            if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
            {
                SetEstadoReposo();
            }
        }
        else
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                SetEstadoReposo();
            }
        }
    }

    void Run_Cayendo()
    {
        // The fall started by Descuelgate is over once the motor stops executing. Own initiative
        // is then dropped before deactivating.
        if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void DisparaABicho()
    {
        // If the check fails, nothing happens: no bullet is spent and the state is kept. Range
        // comes from the ally's reach table, looked up by this character's ally id. When called
        // straight after a draw is set up, a passing check replaces the draw sequence with the
        // fire sequence.
        if (Misc.CompruebaPuedeDispararABicho(m_pBichoADisparar, m_pBicho, TTipoArma.ARMA_RIFLE, true))
        {
            if (m_bVentanaDramatica)
            {
                SHOOT.Aliado_DisparaRifleMirillaBichoDeOtroEscenarioADistancia(m_pBicho, m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }
            else
            {
                SHOOT.Aliado_DisparaRifleMirillaBicho(m_pBicho, m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }

            Misc.GastaBalaRifle(m_pBicho);
            m_pComporUsuario.PonSecuencia(GetSecuenciaDisparar());
            m_uEstado = TEstado.DISPARANDO;
        }
    }

    void DisparaADummy()
    {
        // Same pattern as DisparaABicho, with the dummy as target and the dummy-specific check.
        if (Misc.CompruebaPuedeDispararADummy(m_pDummyADisparar, m_pBicho, TTipoArma.ARMA_RIFLE, true))
        {
            if (m_bVentanaDramatica)
            {
                SHOOT.Aliado_DisparaRifleMirillaDummyDeOtroEscenarioADistancia(m_pBicho, m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }
            else
            {
                SHOOT.Aliado_DisparaRifleMirillaDummy(m_pBicho, m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }

            Misc.GastaBalaRifle(m_pBicho);
            m_pComporUsuario.PonSecuencia(GetSecuenciaDisparar());
            m_uEstado = TEstado.DISPARANDO;
        }
    }

    void DisparaAPosicion()
    {
        // pSector is dereferenced in the window variant. Pri_CompruebaDisparaAPosicion only copies
        // a target whose sector is non-null, and the scenario index it reports is passed to the
        // cross-scenario shot.
        if (Misc.CompruebaPuedeDispararAPosicion(m_PosicionADisparar, m_pBicho, TTipoArma.ARMA_RIFLE, true))
        {
            if (m_bVentanaDramatica)
            {
                SHOOT.Aliado_DisparaRifleMirillaPosDeOtroEscenarioADistancia(m_pBicho, m_PosicionADisparar.Posicion, m_PosicionADisparar.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }
            else
            {
                SHOOT.Aliado_DisparaRifleMirillaPos(m_pBicho, m_PosicionADisparar.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_pBicho)), 1u, 1f);
            }

            Misc.GastaBalaRifle(m_pBicho);
            m_pComporUsuario.PonSecuencia(GetSecuenciaDisparar());
            m_uEstado = TEstado.DISPARANDO;
        }
    }

    /// <summary>
    /// Climbing is tested before crouching, so a crouched character on a pole gets 361. The
    /// UINT32_MAX start value is always overwritten by one of the three branches.
    /// </summary>
    uint GetSecuenciaDesenfundar()
    {
        // Secuencias definidas en el fichero msb_gex.h
        uint secuencia = Constants.UINT32_MAX;
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            secuencia = 361; //SECUENCIA_BICHOPOSTEDESENFUNDAR 361
        else if (m_pBicho.EstaAgachado())
            secuencia = 354; //SECUENCIA_BICHOAGACHADODESENFUNDAR 354
        else
            secuencia = 353;//SECUENCIA_BICHODESENFUNDAR 353
        return secuencia;
    }

    /// <summary>
    /// Same precedence as GetSecuenciaDesenfundar: pole first, then crouched, then standing.
    /// </summary>
    uint GetSecuenciaEnfundar()
    {
        // Secuencias definidas en el fichero msb_gex.h
        uint secuencia = Constants.UINT32_MAX;
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            secuencia = 363; //SECUENCIA_BICHOPOSTEENFUNDAR 363
        else if (m_pBicho.EstaAgachado())
            secuencia = 360; //SECUENCIA_BICHOAGACHADOENFUNDAR 360
        else
            secuencia = 359; //SECUENCIA_BICHOENFUNDAR 359
        return secuencia;
    }

    /// <summary>
    /// Same precedence: on a pole gives 362, otherwise crouched gives 358, otherwise 355.
    /// </summary>
    uint GetSecuenciaDisparar()
    {
        // Secuencias definidas en el fichero msb_gex.h
        uint secuencia = Constants.UINT32_MAX;
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
            secuencia = 362; //SECUENCIA_BICHOPOSTEDISPARAR 362
        else if (m_pBicho.EstaAgachado())
            secuencia = 358;//SECUENCIA_BICHOAGACHADODISPARAR 358
        else
            secuencia = 355; //SECUENCIA_BICHODISPARAR 355
        return secuencia;
    }

    void Pri_MeteMirillaEnTransfer()
    {
        // The slot returned here is the one handed back on release, through
        // m_iNumVentanaDramatica.
        m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_POR_TRANSFER_APUNTO_A_DISTANCIA, m_pTransfer);
        m_bVentanaDramatica = true;
        m_uEstado = TEstado.APUNTANDO_POR_VENTANA;
    }

    void Pri_HazInvisible()
    {
        // Acts only when no one targets the character and bit 4u is set in its list flags. It then
        // removes the character from those lists.
        if (!m_pBicho.GetEncuesta().CompruebaEresTargetDeAlguien() &&
            (m_pBicho.GetFlagsListas() & 4u) != 0u)
        {
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 4u, true);
        }
    }

    void Pri_CompruebaDisparaABicho(CBicho pBichoADisparar)
    {
        // Resetting first keeps a resumed task from being resumed again.
        m_TareaPendiente = TTareaPendiente.PENDIENTE_NADA;

        if (pBichoADisparar != null)
        {
            switch (m_uEstado)
            {
                // From inactive, the character draws and fires in the same call, with no facing
                // check. If the shot check passes, the state goes straight to DISPARANDO.
                case TEstado.INACTIVA:
                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, true);
                    m_pComporUsuario.ArmaDesenfundada();
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
                    {
                        m_pBicho.GetMotor().ApostateEnPoste();
                    }

                    m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
                    m_uEstado = TEstado.DESENFUNDANDO;
                    m_pBichoADisparar = pBichoADisparar;
                    DisparaABicho();
                    break;
                case TEstado.DESENFUNDANDO:
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.APUNTANDO_A_DIRECCION:
                    m_pBichoADisparar = pBichoADisparar;

                    // The character is within the ANGULO_MARGEN tolerance, 2 degrees, of the
                    // target, so it fires without turning. Otherwise it turns and leaves
                    // DESENFUNDANDO for ENCARANDO_A_BICHO.
                    if (Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pBichoADisparar, ANGULO_MARGEN))
                    {
                        DisparaABicho();
                    }
                    else
                    {
                        EncaraHaciaPosicion(m_pBichoADisparar.GetpDescPos());
                        m_uEstado = TEstado.ENCARANDO_A_BICHO;
                    }

                    break;
                // Through a window the shot fires without any facing check.
                case TEstado.APUNTANDO_POR_VENTANA:
                    m_pBichoADisparar = pBichoADisparar;
                    DisparaABicho();
                    break;
                case TEstado.DISPARANDO:
                    // A new shot order during a shot gets only the refusal effect, and the target
                    // is not stored.
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    break;
                case TEstado.ENCARANDO_A_BICHO:
                case TEstado.ENCARANDO_A_DUMMY:
                case TEstado.ENCARANDO_A_POSICION:
                case TEstado.ENFUNDANDO:
                case TEstado.CAYENDO:
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Example: an inactive, standing character is ordered to a window. It draws, starts turning,
    /// saves PENDIENTE_METER_MIRILLA and enters DESENFUNDANDO. When the draw ends,
    /// Run_Desenfundando sets QUIETO_APUNTANDO and calls back here. The character then takes the
    /// window if within 2 degrees, and otherwise enters ENCARANDO_A_VENTANA.
    /// </summary>
    void Pri_CompruebaMeteMirillaEnVentana(CBicho pBichoVentana)
    {
        m_TareaPendiente = TTareaPendiente.PENDIENTE_NADA;

        if (pBichoVentana != null)
        {
            switch (m_uEstado)
            {
                case TEstado.INACTIVA:
                    {
                        if (Misc.CompruebaPuedeApuntarMirillaPorVentana(pBichoVentana, m_pBicho, true))
                        {
                            m_pTransfer = pBichoVentana;

                            // On a pole the window is taken at once, without drawing or turning.
                            if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_TREPANDO)
                            {
                                m_pComporUsuario.ArmaDesenfundada();
                                m_pComporUsuario.ActivaIniciativaPropia(true);
                                m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
                                EncaraHaciaPosicion(m_pTransfer.GetpDescPos());
                                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, true);

                                m_TareaPendiente = TTareaPendiente.PENDIENTE_METER_MIRILLA;
                                m_uEstado = TEstado.DESENFUNDANDO;
                            }
                            else
                            {
                                Pri_MeteMirillaEnTransfer();
                            }
                        }
                    }
                    break;
                // During a draw only the target and the task are recorded. The aim check runs when
                // the draw completes.
                case TEstado.DESENFUNDANDO:
                    {
                        m_pTransfer = pBichoVentana;
                        m_TareaPendiente = TTareaPendiente.PENDIENTE_METER_MIRILLA;
                    }
                    break;
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.APUNTANDO_A_DIRECCION:
                    if (Misc.CompruebaPuedeApuntarMirillaPorVentana(pBichoVentana, m_pBicho, true))
                    {
                        m_pTransfer = pBichoVentana;

                        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
                        {
                            Pri_MeteMirillaEnTransfer();
                        }
                        else
                        {
                            TAngulo margen = new TAngulo();
                            margen.SetGrados(ANGULO_MARGEN);

                            if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pTransfer.GetDescPos_INSTANCE(), margen))
                            {
                                Pri_MeteMirillaEnTransfer();
                            }
                            else
                            {
                                EncaraHaciaPosicion(m_pTransfer.GetpDescPos());
                                m_uEstado = TEstado.ENCARANDO_A_VENTANA;
                            }
                        }
                    }
                    break;
                case TEstado.ENCARANDO_A_VENTANA:
                case TEstado.APUNTANDO_POR_VENTANA:
                case TEstado.ENCARANDO_A_BICHO:
                case TEstado.ENCARANDO_A_DUMMY:
                case TEstado.ENCARANDO_A_POSICION:
                case TEstado.ENFUNDANDO:
                case TEstado.CAYENDO:
                default:
                    break;
            }
        }
    }

    void Pri_CompruebaDisparaAPosicion(TDescriptorPosicion DescPosDestino)
    {
        m_TareaPendiente = TTareaPendiente.PENDIENTE_NADA;

        // Only the sector is checked, and a null sector ignores the order. That null check also
        // protects DisparaAPosicion's use of pSector.
        if (DescPosDestino.pSector != null)
        {
            switch (m_uEstado)
            {
                // Same as the inactive path in Pri_CompruebaDisparaABicho: draw, then try to fire
                // at once without a facing check.
                case TEstado.INACTIVA:
                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, true);
                    m_pComporUsuario.ArmaDesenfundada();
                    m_pComporUsuario.ActivaIniciativaPropia(true);

                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
                    {
                        m_pBicho.GetMotor().ApostateEnPoste();
                    }

                    m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
                    m_uEstado = TEstado.DESENFUNDANDO;
                    m_PosicionADisparar.CopyFrom(DescPosDestino);
                    DisparaAPosicion();
                    break;
                case TEstado.DESENFUNDANDO:
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.APUNTANDO_A_DIRECCION:
                    // Facing is tested against the stored copy, and the same copy is the turn
                    // target if a turn is needed.
                    m_PosicionADisparar.CopyFrom(DescPosDestino);

                    TAngulo margen = new TAngulo();
                    margen.SetGrados(ANGULO_MARGEN);

                    if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosicionADisparar, margen))
                    {
                        DisparaAPosicion();
                    }
                    else
                    {
                        EncaraHaciaPosicion(m_PosicionADisparar);
                        m_uEstado = TEstado.ENCARANDO_A_POSICION;
                    }
                    break;
                case TEstado.APUNTANDO_POR_VENTANA:
                    m_PosicionADisparar.CopyFrom(DescPosDestino);
                    DisparaAPosicion();
                    break;
                case TEstado.DISPARANDO:
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    break;
                case TEstado.ENCARANDO_A_BICHO:
                case TEstado.ENCARANDO_A_DUMMY:
                case TEstado.ENCARANDO_A_POSICION:
                case TEstado.ENFUNDANDO:
                case TEstado.CAYENDO:
                default:
                    break;
            }
        }
    }

    void Pri_CompruebaDisparaADummy(CDummy pDummyADisparar)
    {
        // Mirrors Pri_CompruebaDisparaABicho, with the dummy's position used for the facing check
        // and the turn.
        m_TareaPendiente = TTareaPendiente.PENDIENTE_NADA;

        if (pDummyADisparar != null)
        {
            switch (m_uEstado)
            {
                case TEstado.INACTIVA:
                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_RIFLEFRANCO, true);
                    m_pComporUsuario.ArmaDesenfundada();
                    m_pComporUsuario.ActivaIniciativaPropia(true);

                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
                    {
                        m_pBicho.GetMotor().ApostateEnPoste();
                    }

                    m_pComporUsuario.PonSecuencia(GetSecuenciaDesenfundar());
                    m_uEstado = TEstado.DESENFUNDANDO;
                    m_pDummyADisparar = pDummyADisparar;
                    DisparaADummy();
                    break;
                case TEstado.DESENFUNDANDO:
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.APUNTANDO_A_DIRECCION:
                    m_pDummyADisparar = pDummyADisparar;

                    TAngulo margen = new TAngulo();
                    margen.SetGrados(ANGULO_MARGEN);

                    if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), margen))
                    {
                        DisparaADummy();
                    }
                    else
                    {
                        EncaraHaciaPosicion(m_pDummyADisparar.GetDescPos());
                        m_uEstado = TEstado.ENCARANDO_A_DUMMY;
                    }
                    break;
                case TEstado.APUNTANDO_POR_VENTANA:
                    m_pDummyADisparar = pDummyADisparar;
                    DisparaADummy();
                    break;
                case TEstado.DISPARANDO:
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    break;
                case TEstado.ENCARANDO_A_BICHO:
                case TEstado.ENCARANDO_A_DUMMY:
                case TEstado.ENCARANDO_A_POSICION:
                case TEstado.ENFUNDANDO:
                case TEstado.CAYENDO:
                default:
                    break;
            }
        }
    }

    void SetEstadoReposo()
    {
        // The resting state depends only on whether a window slot is held.
        m_uEstado = m_bVentanaDramatica ? TEstado.APUNTANDO_POR_VENTANA : TEstado.QUIETO_APUNTANDO;

    }

    /// <summary>
    /// Always runs with m_uEstado already QUIETO_APUNTANDO. Each retry method resets the task on
    /// entry, and with no task the character simply rests.
    /// </summary>
    void CompruebaDisparoPendiente()
    {
        switch (m_TareaPendiente)
        {
            case TTareaPendiente.PENDIENTE_DISP_POSICION:
                Pri_CompruebaDisparaAPosicion(m_PosicionADisparar);
                break;
            case TTareaPendiente.PENDIENTE_DISP_BICHO:
                Pri_CompruebaDisparaABicho(m_pBichoADisparar);
                break;
            case TTareaPendiente.PENDIENTE_DISP_DUMMY:
                Pri_CompruebaDisparaADummy(m_pDummyADisparar);
                break;
            case TTareaPendiente.PENDIENTE_METER_MIRILLA:
                Pri_CompruebaMeteMirillaEnVentana(m_pTransfer);
                break;
            case TTareaPendiente.PENDIENTE_NADA:
                SetEstadoReposo();
                break;
            default:
                break;
        }
    }

    void EncaraHaciaPosicion(TDescriptorPosicion DescPos)
    {
        // On a pole, the turn goes through the motor. The target angle comes from the x and y
        // components of the vector (target minus own position), which is why the ENCARANDO_*
        // handlers poll the motor there.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TREPANDO)
        {
            TVector3 VDir = TVector3.Zero;
            GlobalMembers.SubVector(ref VDir, DescPos.Posicion, m_pBicho.GetPos());

            TAngulo DirIdeal = new TAngulo();
            DirIdeal.SetFromVector(VDir.x, VDir.y);

            m_pBicho.GetMotor().Gira(DirIdeal);
        }
        else
        {
            m_pComporUsuario.EncaraHaciaPosicion(DescPos);
        }
    }

    /// <summary>
    /// Puts every field back to the inactive, no-target state. Init calls it, and so does Serialise
    /// before reading.
    /// </summary>
    void BorraVars()
    {
        m_pTransfer = null;
        m_pBichoADisparar = null;
        m_pDummyADisparar = null;
        m_PosicionADisparar.DP_NULL();
        m_bPendienteEnfundar = false;
        m_fAlturaColisionNormal = 0.0f;
        m_uEstado = TEstado.INACTIVA;
        m_bVentanaDramatica = false;
        m_TareaPendiente = TTareaPendiente.PENDIENTE_NADA;
        m_iNumVentanaDramatica = -1;
    }

    void LiberaVars()
    {
    }

}
