/*
 * Runs one character's underwater actions as a state machine: entering the dive, diving to a
 * point, to the shore or through a door, steering by pad, surfacing and rising to look above the
 * water. User orders and messages pick the action and set m_uEstado, usually after handing a path
 * to m_pComporUsuario or a command to the bicho's motor. Each Run then polls whichever of the two
 * is working and calls IniciaDesactivacion when it finishes or fails. The peek flag and peek
 * position outlive deactivation, so later orders and RellenaInfoAliado can read them.
 */
using UnityEngine;

public class CAUBucear : CAcUsuario
{
    /// <summary>
    /// Added to the z of each dive-to-point target before it is checked: an order aimed at z 5
    /// sends the path to z 25, unless the nearest-valid-point search replaces the position.
    /// </summary>
    private const float INCREMENTO_Z = 20f;

    /// <summary>
    /// Selects what Run polls each frame; INACTIVA has no case in Run, and CompruebaEstasActiva
    /// reports active for every other value.
    /// </summary>
    private TEstado m_uEstado;

    /// <summary>
    /// Shore target stored by the exit-at-point order; a non-null m_pSectorTerrestre is what
    /// Run_BuceandoAOrilla tests on arrival.
    /// </summary>
    private TVector3 m_PosTerrestre;

    private TSector m_pSectorTerrestre;

    /// <summary>
    /// Scenario index to dive into, or -1 when none exists; written both by the dive order and as a
    /// side effect of RellenaInfoAliado.
    /// </summary>
    private int m_iEscenarioABucear;

    /// <summary>
    /// Scenario index to surface into, or -1 when none exists; written by the surface order and by
    /// RellenaInfoAliado.
    /// </summary>
    private int m_iEscenarioANadar;

    /// <summary>
    /// Surface position and sector captured at the end of a rise, used afterwards to move the
    /// camera back down.
    /// </summary>
    private TDescriptorPosicion m_DescPosAsomado = new TDescriptorPosicion();

    /// <summary>
    /// Not reset by IniciaDesactivacion, so the peek state lasts after the action ends until a
    /// dive, a dive-to-point order or the un-peek order clears it.
    /// </summary>
    private bool m_bAsomadoBuceando;

    /// <summary>
    /// Door bicho being approached; checked again on arrival because its state can change on the
    /// way.
    /// </summary>
    private CBicho m_pTransfer;

    /// <summary>
    /// Set by every pad order and cleared by every pad Run; it works as a heartbeat that ends pad
    /// steering when orders stop.
    /// </summary>
    private bool m_bAvanzandoPorPad;

    private enum TEstado
    {
        INACTIVA = 0,
        ESPERANDO_HUNDIRSE = 1,
        BUCEANDO_A_PUNTO = 2,
        BUCEANDO_A_ORILLA = 3,
        BUCEANDO_POR_PAD = 4,
        YENDO_A_TRANSFERIRSE = 5,
        EMERGIENDO = 6,
        SUBIENDO_PARA_ASOMARSE = 7
    }

    public CAUBucear()
    {
    }

    public override void End()
    {
        // Releases state only after a successful setup, so ending an object that never initialised
        // does nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Init(CMsb pMsb)
    {
        // Defaults are set before base.Init, so the state is INACTIVA and the scenario indices are
        // -1 even if the base setup fails.
        BorraVars();
        return base.Init(pMsb);
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        // Reduces the base result to 0 or 1: 0 only when the base attach returned 0, 1 for any
        // other value.
        int iResultado = 1;
        if (base.Attach(pBicho, pComporUsuario) == 0)
        {
            iResultado = 0;
        }
        return iResultado;
    }

    public override void Run()
    {
        // The base Run goes first; the state switch then advances at most one action per call.
        base.Run();
        switch (m_uEstado)
        {
            // Reached after MSG_HUNDE_TE, so a message-driven dive starts on the next Run instead
            // of inside message handling.
            case TEstado.ESPERANDO_HUNDIRSE:
                GestionaOrdenSumergirse();
                break;
            case TEstado.BUCEANDO_A_PUNTO:
                Run_BuceandoAPunto();
                break;
            case TEstado.BUCEANDO_A_ORILLA:
                Run_BuceandoAOrilla();
                break;
            case TEstado.YENDO_A_TRANSFERIRSE:
                Run_YendoATransferirse();
                break;
            case TEstado.BUCEANDO_POR_PAD:
                Run_BuceandoPorPad();
                break;
            case TEstado.EMERGIENDO:
                Run_Emergiendo();
                break;
            case TEstado.SUBIENDO_PARA_ASOMARSE:
                Run_SubiendoParaAsomarse();
                break;
        }
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool result = true;
        // Only MSG_HUNDE_TE is handled here; every other message goes on to the base class.
        TMensaje tMensaje = (TMensaje)iMensaje;
        switch (tMensaje)
        {
            case TMensaje.MSG_HUNDE_TE:
                m_uEstado = TEstado.ESPERANDO_HUNDIRSE;
                break;
            default:
                result = false;
                break;
        }
        // Short-circuits: a message handled here is not passed to base.RecibeMensaje.
        return result || base.RecibeMensaje(iMensaje, objParam);
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool result = true;
        // Each verb goes to its handler, which sets the state or deactivates; the return value
        // only says whether the verb belongs to this action.
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_SUMERGETE:
                GestionaOrdenSumergirse();
                break;
            case TOrdenUsuario.Verbo.Val.V_EMERGE:
                GestionaOrdenEmerger(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_BUCEA_A_PUNTO:
                GestionaOrdenBucearAPunto(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR:
                IniciaDesactivacion();
                break;
            case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_PAD:
                GestionaOrdenBucearSegunPad(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO:
                GestionaOrdenUsarTransferSumergido(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_ASOMA_BUCEANDO:
                GestionaOrdenAsomarBuceando();
                break;
            case TOrdenUsuario.Verbo.Val.V_DESASOMA_BUCEANDO:
                GestionaOrdenDesasomarBuceando();
                break;
            case TOrdenUsuario.Verbo.Val.V_EMERGE_A_ORILLA_EN_PUNTO:
                GestionaOrdenSalirDelAguaEnPunto(pOrdenUsuario);
                break;
            // Keyboard diving is reported as not handled, the same as unknown verbs.
            case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO:
            default:
                result = false;
                break;
        }
        return result;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation by order is the same as receiving the order while already attached.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
    {
        // Activation by message is the same path as RecibeMensaje, so it only starts anything for
        // MSG_HUNDE_TE.
        RecibeMensaje(iMensaje, uParam);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Surfacing and pad steering drive the motor directly rather than through
        // m_pComporUsuario, so only those states need an explicit motor stop.
        if (m_uEstado == TEstado.EMERGIENDO || m_uEstado == TEstado.BUCEANDO_POR_PAD)
        {
            m_pBicho.GetMotor().Para();
        }
        m_uEstado = TEstado.INACTIVA;
        // Stops any path set with VeteAPunto; this is also called when nothing was moving.
        m_pComporUsuario.Para();
        // Clears per-action targets only; the scenario indices, the peek flag and m_DescPosAsomado
        // keep their values.
        m_PosTerrestre = TVector3.Zero;
        m_pSectorTerrestre = null;
        m_pTransfer = null;
        m_bAvanzandoPorPad = false;
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: false);
    }

    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // Base info is filled first; the null check comes after that call, so the base is called
        // with a null argument too.
        base.RellenaInfoAliado(pInfoAliado);
        if (pInfoAliado == null)
        {
            return;
        }
        // This bit is set whenever the argument is not null; the next two bits depend on the same
        // checks the dive and surface orders make.
        pInfoAliado.FlagsPuedo.Set(32u);
        switch (m_pBicho.GetEstadoFisico())
        {
            case CBicho.TEstadoFisico.FST_NADANDO:
                // Stores the result in m_iEscenarioABucear, so the query also updates the value a
                // later dive order recomputes.
                m_iEscenarioABucear = Globals.g_pMundo.CalcEscenarioDestinoBuceo(m_pBicho.GetSector());
                if (m_iEscenarioABucear != -1)
                {
                    TVector3 posSuperficie = m_pBicho.GetPos();
                    // The test position keeps the character's x and y but takes z from the target
                    // scenario's surface height at that spot.
                    posSuperficie.z = Globals.g_pMundo.GetDescEscenario(m_iEscenarioABucear).GetZSuperficie(m_pBicho.GetSector(), m_pBicho.GetPos());
                    TSector tPuntoPenaltyBuceo = m_pBicho.GetMotor().ModoBucearValido(posSuperficie, m_iEscenarioABucear);
                    if (tPuntoPenaltyBuceo != null)
                    {
                        pInfoAliado.FlagsPuedo.Set(128u);
                    }
                }
                break;
            case CBicho.TEstadoFisico.FST_BUCEANDO:
                // Same surfacing test as GestionaOrdenEmerger, run on a fresh vector so
                // ModoNadarValido can change it through ref.
                m_iEscenarioANadar = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);
                if (m_iEscenarioANadar != -1)
                {
                    TVector3 posNadar = new TVector3(m_pBicho.GetPos().x, m_pBicho.GetPos().y, m_pBicho.GetPos().z);
                    TSector tPuntoPenaltyBuceo2 = m_pBicho.GetMotor().ModoNadarValido(ref posNadar, m_iEscenarioANadar);
                    if (tPuntoPenaltyBuceo2 != null)
                    {
                        pInfoAliado.FlagsPuedo.Set(64u);
                    }
                }
                // Reports the peek state even when the action is inactive, because that flag
                // outlives deactivation.
                if (m_bAsomadoBuceando)
                {
                    pInfoAliado.FlagsGenerales2.Set(256u);
                }
                break;
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_BUCEAR;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Loading starts from defaults, so fields the stream does not reach keep known values.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        // Fields are read or written in one fixed order; reading and writing must keep the same
        // sequence.
        if (IsOk())
        {
            // The state is stored as a byte, which fits the largest value, 7.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_PosTerrestre = _pRW.savType(m_PosTerrestre);
            m_pSectorTerrestre = _pRW.savPtr(m_pSectorTerrestre);
            m_iEscenarioABucear = _pRW.savType(m_iEscenarioABucear);
            m_iEscenarioANadar = _pRW.savType(m_iEscenarioANadar);
            m_bAsomadoBuceando = _pRW.savType(m_bAsomadoBuceando);
            m_pTransfer = _pRW.savPtr(m_pTransfer);
            m_DescPosAsomado.Serialise(_pRW);
            m_bAvanzandoPorPad = _pRW.savType(m_bAvanzandoPorPad);
        }
        // Returns 0 on both paths, whether or not IsOk held.
        return 0;
    }

    /// <summary>
    /// Polls the path started by the exit-at-point order; both completion and failure end the
    /// action.
    /// </summary>
    private void Run_BuceandoAOrilla()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // With a stored shore sector, the camera is moved for the character leaving the
                // water before deactivation.
                if (m_pSectorTerrestre != null)
                {
                    TAngulo angulo = m_pBicho.GetAngulo();
                    TDescriptorPosicion pDescPos_INSTANCE = m_pBicho.GetDescPos_INSTANCE();
                    Misc.GestionaCamaraAlEmerger(m_pBicho, pDescPos_INSTANCE, angulo);
                    IniciaDesactivacion();
                }
                else
                {
                    IniciaDesactivacion();
                }
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    /// <summary>
    /// Polls the path started by the dive-to-point order.
    /// </summary>
    private void Run_BuceandoAPunto()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // When the arrival sector auto-transfers, the transfer runs before the action
                // ends.
                if (m_pBicho.GetSector().EsAutoTransferPeatones())
                {
                    Pri_AutotransferBicho();
                }
                IniciaDesactivacion();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    private void Run_YendoATransferirse()
    {
        // A missing door ends the action at once instead of polling movement.
        if (m_pTransfer != null)
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // The transfer runs first, then deactivation clears m_pTransfer; the reverse
                    // order would lose the door.
                    Pri_TransfiereBicho();
                    IniciaDesactivacion();
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    IniciaDesactivacion();
                    break;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Polls the motor, because surfacing was ordered on the motor and not as a path.
    /// </summary>
    private void Run_Emergiendo()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                {
                    TAngulo angulo = m_pBicho.GetAngulo();
                    TDescriptorPosicion pDescPos_INSTANCE = m_pBicho.GetDescPos_INSTANCE();
                    Misc.GestionaCamaraAlEmerger(m_pBicho, pDescPos_INSTANCE, angulo);
                    // A sound plays only on successful surfacing, not on failure.
                    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                    IniciaDesactivacion();
                    break;
                }
            case CMotor.TEstado.ST_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    /// <summary>
    /// Polls the motor rise started by the peek order; on success the matching surface point is
    /// found and stored.
    /// </summary>
    private void Run_SubiendoParaAsomarse()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                {
                    // The map of the surfacing scenario is looked up by its index; the order only
                    // started the rise when that index was not -1.
                    int destinoSalidaBuceo = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);
                    CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)destinoSalidaBuceo);
                    TVector3 pos = m_pBicho.GetPos();
                    TAngulo angulo = m_pBicho.GetAngulo();
                    // Finds the surface sector over the same x and y; the z then comes from that
                    // sector's height.
                    TSector tSector = mapa.FindSector(pos.x, pos.y);
                    if (tSector != null)
                    {
                        pos.z = tSector.GetAltura(pos.x, pos.y);
                        m_DescPosAsomado.Posicion = pos;
                        m_DescPosAsomado.pSector = tSector;
                        Misc.GestionaCamaraAlAsomarseBuceando(m_pBicho.GetDescPos_INSTANCE(), m_DescPosAsomado, angulo);
                        m_bAsomadoBuceando = true;
                        // The action ends whether or not a surface sector was found; the peek flag
                        // is set only when one was.
                        m_uEstado = TEstado.INACTIVA;
                    }
                    IniciaDesactivacion();
                    break;
                }
            case CMotor.TEstado.ST_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    /// <summary>
    /// Ends steering when a whole Run passes with no new pad order. Example: an order sets the
    /// flag, Run 1 sees it set and clears it, no order comes, Run 2 sees it clear and deactivates,
    /// which also stops the motor.
    /// </summary>
    private void Run_BuceandoPorPad()
    {
        if (!m_bAvanzandoPorPad)
        {
            IniciaDesactivacion();
        }
        m_bAvanzandoPorPad = false;
    }

    private void GestionaOrdenBucearAPunto(TOrdenUsuario pOrdenUsuario)
    {
        // Only valid while the character is in the diving state; otherwise the action ends.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
        {
            bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            CGestorEstadosLogicos.TEstadoLogico estadoLogicoPasadoMovimiento = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            TVector3 posDestino = pOrdenUsuario.u.Pos.Posicion;
            posDestino.z += INCREMENTO_Z;
            TSector tSector = pOrdenUsuario.u.Pos.pSector;
            // A target in another scenario is turned into a surface order, and this order stops
            // there.
            if (m_pBicho.m_nEscenario != pOrdenUsuario.u.Pos.pSector.GetIndiceEscenario())
            {
                GestionaOrdenEmerger(pOrdenUsuario);
                return;
            }
            // An invalid target sector is replaced by the nearest valid point for diving movement,
            // which overwrites both posDestino and tSector.
            if (!CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO_BUCEANDO, 0u))
            {
                if (!CSEC.PuntoValidoMasCercano(posDestino, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref tSector, ref posDestino, TTipoMovilidad.TMOV_ALIADO_BUCEANDO))
                {
                    IniciaDesactivacion();
                    return;
                }
                if (m_pComporUsuario.VeteAPunto(posDestino, tSector, bCorriendo, estadoLogicoPasadoMovimiento) == 0)
                {
                    m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
                    m_uEstado = TEstado.BUCEANDO_A_PUNTO;
                    // A new dive path clears the peek flag.
                    m_bAsomadoBuceando = false;
                }
                else
                {
                    IniciaDesactivacion();
                }
            }
            else if (m_pComporUsuario.VeteAPunto(posDestino, pOrdenUsuario.u.Pos.pSector, bCorriendo, estadoLogicoPasadoMovimiento) == 0)
            {
                m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
                m_uEstado = TEstado.BUCEANDO_A_PUNTO;
                m_bAsomadoBuceando = false;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void GestionaOrdenSalirDelAguaEnPunto(TOrdenUsuario pOrdenUsuario)
    {
        // Stores the shore target first so Run_BuceandoAOrilla can see it on arrival.
        m_PosTerrestre = pOrdenUsuario.u.Pos.Posicion;
        m_pSectorTerrestre = pOrdenUsuario.u.Pos.pSector;
        TSector pSector = null;
        TVector3 Pos = TVector3.Zero;
        // The nearest valid point uses the non-diving movement type, so the path ends where the
        // character can stand; it walks with the normal logical state.
        if (CSEC.PuntoValidoMasCercano(m_PosTerrestre, m_pSectorTerrestre, m_pBicho, ref pSector, ref Pos, TTipoMovilidad.TMOV_ALIADO))
        {
            if (m_pComporUsuario.VeteAPunto(Pos, pSector, bCorriendo: false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) == 0)
            {
                m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
                m_uEstado = TEstado.BUCEANDO_A_ORILLA;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void GestionaOrdenBucearSegunTeclado(TOrdenUsuario pOrdenUsuario)
    {
        uint cfgControl = 0u;
        if (pOrdenUsuario.u.InfoControlTeclado.bArriba)
        {
            cfgControl |= 1u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bAbajo)
        {
            cfgControl |= 2u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bIzquierda)
        {
            cfgControl |= 4u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bDerecha)
        {
            cfgControl |= 8u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bEmerge)
        {
            cfgControl |= 16u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bSumerge)
        {
            cfgControl |= 32u;
        }
        if (pOrdenUsuario.u.InfoControlTeclado.bTurbo)
        {
            cfgControl |= 64u;
        }
    }

    private void GestionaOrdenUsarTransferSumergido(TOrdenUsuario pOrdenUsuario)
    {
        // Null door: the state does not change and no deactivation happens.
        m_pTransfer = pOrdenUsuario.u.pBicho;
        if (m_pTransfer != null)
        {
            // A door that is locked or sealed ends the action before any movement starts.
            if (m_pTransfer.GetInfoEspecial() is TInfoPuerta tInfoPuerta && !tInfoPuerta.EstaBloqueado() && !tInfoPuerta.EstaSellada())
            {
                bool bCorriendo = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
                CGestorEstadosLogicos.TEstadoLogico estadoLogicoPasadoMovimiento = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // The path leads to the door's own position and sector; arrival triggers
                // Pri_TransfiereBicho.
                if (m_pComporUsuario.VeteAPunto(m_pTransfer.GetPos(), m_pTransfer.GetSector(), bCorriendo, estadoLogicoPasadoMovimiento) == 0)
                {
                    m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
                    m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
                }
                else
                {
                    IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void GestionaOrdenSumergirse()
    {
        // Resets the pad heartbeat so a pending pad state cannot carry over into the new dive.
        m_iEscenarioABucear = Globals.g_pMundo.CalcEscenarioDestinoBuceo(m_pBicho.GetSector());
        m_bAvanzandoPorPad = false;
        if (m_iEscenarioABucear != -1)
        {
            TVector3 posSuperficie = m_pBicho.GetPos();
            // Dive entry is tested at the water surface of the target scenario, directly at the
            // character's x and y.
            posSuperficie.z = Globals.g_pMundo.GetDescEscenario(m_iEscenarioABucear).GetZSuperficie(m_pBicho.GetSector(), m_pBicho.GetPos());
            TSector tPuntoPenaltyBuceo = m_pBicho.GetMotor().ModoBucearValido(posSuperficie, m_iEscenarioABucear);
            if (tPuntoPenaltyBuceo != null)
            {
                // Stores the current scenario as the one to surface back into.
                m_iEscenarioANadar = m_pBicho.m_nEscenario;
                TAngulo angulo = m_pBicho.GetAngulo();
                TDescriptorPosicion pDescPos_INSTANCE = m_pBicho.GetDescPos_INSTANCE();
                // The dive is handed to the motor, so this action ends below on success and on
                // failure alike.
                m_pBicho.GetMotor().SetModoBucear(posSuperficie, m_iEscenarioABucear, 0f);
                Misc.GestionaCamaraAlSumergir(m_pBicho, pDescPos_INSTANCE, angulo);
                m_pComporUsuario.EmpiezaABucear();
                TablaInfo.FindVelocidadBucearPorBicho(m_pBicho);
                TablaInfo.FindVelocidadBucearRapidoPorBicho(m_pBicho);
                m_bAsomadoBuceando = false;
            }
        }
        // Always deactivates; a successful dive leaves the character diving with no active action.
        IniciaDesactivacion();
    }

    /// <summary>
    /// Surfaces at the current position into the exit scenario when the motor accepts swimming
    /// there.
    /// </summary>
    private void GestionaOrdenEmerger(TOrdenUsuario pOrdenUsuario)
    {
        m_iEscenarioANadar = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);
        if (m_iEscenarioANadar != -1)
        {
            TVector3 posNadar = new TVector3(m_pBicho.GetPos().x, m_pBicho.GetPos().y, m_pBicho.GetPos().z);
            TSector tPuntoPenaltyBuceo = m_pBicho.GetMotor().ModoNadarValido(ref posNadar, m_iEscenarioANadar);
            // When the check fails the state stays unchanged and no deactivation happens.
            if (tPuntoPenaltyBuceo != null)
            {
                // The path is stopped before the motor surfaces, so both do not drive the
                // character at once.
                m_pComporUsuario.Para();
                m_pBicho.GetMotor().Emerge(m_pBicho.GetPos(), m_iEscenarioANadar);
                m_uEstado = TEstado.EMERGIENDO;
            }
        }
    }

    private void GestionaOrdenAsomarBuceando()
    {
        // Needs an exit scenario; without one the order does nothing, and the state is left as it
        // was.
        if (Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario) != -1)
        {
            m_pComporUsuario.Para();
            m_pBicho.GetMotor().SubeAProfundidadDePeriscopio();
            m_uEstado = TEstado.SUBIENDO_PARA_ASOMARSE;
        }
    }

    private void GestionaOrdenDesasomarBuceando()
    {
        // The camera can go back only after a completed rise has stored a surface sector.
        if (m_DescPosAsomado.pSector != null)
        {
            TAngulo angulo = m_pBicho.GetAngulo();
            TDescriptorPosicion pDescPos_INSTANCE = m_pBicho.GetDescPos_INSTANCE();
            Misc.GestionaCamaraAlDesasomarseBuceando(m_DescPosAsomado, pDescPos_INSTANCE, angulo);
            m_bAsomadoBuceando = false;
        }
    }

    private void GestionaOrdenBucearSegunPad(TOrdenUsuario pOrdenUsuario)
    {
        // Only path-driven states are stopped, because the pad drives the motor directly.
        if (m_uEstado == TEstado.BUCEANDO_A_PUNTO || m_uEstado == TEstado.BUCEANDO_A_ORILLA || m_uEstado == TEstado.YENDO_A_TRANSFERIRSE)
        {
            m_pComporUsuario.Para();
        }
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
        float speedMS = TablaInfo.FindVelocidadBucearPorBicho(m_pBicho);
        // Each order moves the motor one step at the table's base diving speed along the order's
        // angle.
        m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, speedMS, false);
        m_bAvanzandoPorPad = true;
        m_uEstado = TEstado.BUCEANDO_POR_PAD;
    }

    private void Pri_TransfiereBicho()
    {
        if (m_pTransfer != null)
        {
            // Locked or sealed checks are repeated at arrival; failing them ends the action.
            if (!(m_pTransfer.GetInfoEspecial() is TInfoPuerta tInfoPuerta) || tInfoPuerta.EstaBloqueado() || tInfoPuerta.EstaSellada())
            {
                IniciaDesactivacion();
                return;
            }
            bool bTransferido = false;
            // The door's entry mode picks the physical state after the transfer: 1 walking, 2
            // diving, 3 crouched; any other value performs no transfer.
            switch (tInfoPuerta.GetModoAlEntrar())
            {
                case 1:
                    m_pBicho.GetMotor().Transfer(tInfoPuerta.GetSectorDestino(), tInfoPuerta.GetPosDestino(), tInfoPuerta.GetAnguloDestino(), bAnimar: true, CBicho.TEstadoFisico.FST_ANDANDO);
                    bTransferido = true;
                    break;
                case 2:
                    // Mode 2 needs a valid dive at the destination; otherwise the action ends and
                    // there is no transfer.
                    if (m_pBicho.GetMotor().ModoBucearValido(tInfoPuerta.GetPosDestino(), tInfoPuerta.GetEscenarioDestino()) != null)
                    {
                        m_pBicho.GetMotor().Transfer(tInfoPuerta.GetSectorDestino(), tInfoPuerta.GetPosDestino(), tInfoPuerta.GetAnguloDestino(), bAnimar: true, CBicho.TEstadoFisico.FST_BUCEANDO);
                        bTransferido = true;
                    }
                    else
                    {
                        IniciaDesactivacion();
                    }
                    break;
                case 3:
                    m_pBicho.GetMotor().Transfer(tInfoPuerta.GetSectorDestino(), tInfoPuerta.GetPosDestino(), tInfoPuerta.GetAnguloDestino(), bAnimar: true, CBicho.TEstadoFisico.FST_AGACHADO);
                    bTransferido = true;
                    break;
            }
            // The camera is only moved when a transfer happened; Run_YendoATransferirse then
            // deactivates either way.
            if (bTransferido)
            {
                Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, false);
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void Pri_AutotransferBicho()
    {
        // Angle and descriptor are read before the motor call, then passed to the camera handler
        // after it.
        TAngulo angulo = m_pBicho.GetAngulo();
        TDescriptorPosicion pDescPos_INSTANCE = m_pBicho.GetDescPos_INSTANCE();
        // Records the sector before the auto-transfer moves the character out of it.
        m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
        m_pBicho.GetMotor().Autotransfer();
        Misc.GestionaCamaraAlAutotransferir(m_pBicho, pDescPos_INSTANCE, angulo);
    }

    private void BorraVars()
    {
        // Resets every field to its empty value: the state INACTIVA, the scenario indices -1, the
        // pointers null and the peek descriptor emptied.
        m_uEstado = TEstado.INACTIVA;
        m_PosTerrestre = TVector3.Zero;
        m_pSectorTerrestre = null;
        m_iEscenarioABucear = -1;
        m_iEscenarioANadar = -1;
        m_pTransfer = null;
        m_bAsomadoBuceando = false;
        m_bAvanzandoPorPad = false;
        m_DescPosAsomado.DP_NULL();
    }

    private void LiberaVars()
    {
    }
}
