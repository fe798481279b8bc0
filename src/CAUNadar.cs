/// <summary>
/// Runs a creature's swimming action as a state machine keyed on m_uEstado. RecibeOrdenUsuario
/// takes an order, starts movement through m_pComporUsuario.VeteAPunto and picks the matching
/// state. Run is then called each tick and polls either the movement manager or the motor until the
/// current step reports done or failed. A step may hand off to the motor to dive, climb out or pass
/// through a door, and its end calls IniciaDesactivacion, which returns to INACTIVA and clears the
/// targets. Init must run first, and Serialise saves and restores the state and targets so an
/// interrupted action resumes in the same phase.
/// </summary>
public class CAUNadar : CAcUsuario {

    /// <summary>
    /// Current phase of the action; INACTIVA means the action is not running, which is what
    /// CompruebaEstasActiva reports.
    /// </summary>
    private TEstado   m_uEstado;
    private TVector3  m_PosAcuatica;
    /// <summary>
    /// Landing point set by the climb-out order; it is the destination handed to VeteAPunto in
    /// GestionaOrdenSalirDelAgua.
    /// </summary>
    private TVector3  m_PosTerrestre;
    /// <summary>
    /// Dive target used with m_pSectorZambullirse and m_AnguloZambullirse when Run_YendoASumergirme
    /// calls Zambullete.
    /// </summary>
    private TVector3  m_PosZambullirse;
    private TSector   m_pSectorAcuatico;
    private TSector   m_pSectorTerrestre;
    private TSector   m_pSectorZambullirse;
    private TAngulo   m_AnguloZambullirse;
    /// <summary>
    /// Read from the SOLO_DE_BUZO key; when true, swimming is only offered to allies that have
    /// FU_BUZO_EQUIPADO set.
    /// </summary>
    private bool      m_bSoloDeBuzo;
    /// <summary>
    /// Door creature chosen by a transfer order; its special info is read as a TInfoPuerta both
    /// when the order arrives and on arrival.
    /// </summary>
    private CBicho    m_pTransfer;

    public CAUNadar() {}

    /// <summary>
    /// Releases and ends the base only when the action initialised correctly, so a failed Init is
    /// not torn down twice.
    /// </summary>
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Clears every field before the base Init, so the fields have known values even if the base
    /// fails. Returns 0 when IsOk holds and 1 otherwise, rather than passing on the base's code.
    /// </summary>
    public override int Init(CMsb pMsb) {
        BorraVars();

        if (base.Init(pMsb) == Base.RET_OK) {
	        // The option is read only after a successful base Init; an absent key leaves it false.
	        m_bSoloDeBuzo = pMsb.FindKeyedBool("SOLO_DE_BUZO", false);
        }
        return IsOk() ? 0 : 1;
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario) {
        return base.Attach(pBicho, pComporUsuario);
    }

    /// <summary>
    /// The base's injury handling runs every tick before dispatch. INACTIVA and any state with no
    /// case here do nothing.
    /// </summary>
    public override void Run() {
        base.Run_Herido();

        switch (m_uEstado) {
            case TEstado.NADANDO_A_PUNTO:              Run_NadandoAPunto();             break;
            case TEstado.YENDO_A_SUMERGIRSE:           Run_YendoASumergirme();          break;
            case TEstado.YENDO_A_ORILLA:               Run_YendoAOrilla();              break;
            case TEstado.ZAMBULLENDOSE:                Run_Zambullendose();             break;
            case TEstado.FRENANDO:                     Run_Frenando();                  break;
            case TEstado.SALIENDO_DEL_AGUA:            Run_SaliendoDelAgua();           break;
            case TEstado.YENDO_A_TRANSFERIRSE:         Run_YendoATransferirse();        break;
        }	
    }
    /// <summary>
    /// Returns false only for a verb this action does not handle; a null order and every handled
    /// verb return true, whether or not the order was actually carried out.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
        bool bRetVal = true;

        if (pOrdenUsuario != null) {
            switch (pOrdenUsuario.m_Verbo) {
                case TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO:            GestionaOrdenNadaAPunto(pOrdenUsuario);         break;
                case TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO:   GestionaOrdenSalirDelAgua(pOrdenUsuario);       break;
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:              GestionaOrdenDejaDeIr(pOrdenUsuario);           break;
                // Stopping swimming is confirmed with a sound and ends the action at once,
                // whatever state it was in.
                case TOrdenUsuario.Verbo.Val.V_PARA_NADAR:    { PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                                                                       IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); }
                                                                                                                        break;
                case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_ACUATICO:   GestionaOrdenUsarTransfer(pOrdenUsuario);       break;
                default:                                                bRetVal = false;                                break;
            }                     
        }
        return bRetVal;
    }

    /// <summary>
    /// Activation reuses the order dispatcher; whether the verb was recognised is not reported
    /// back.
    /// </summary>
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    // Estos son los motivos con los que nos pueden llamar: FIN_ACCION, FIN_ACCION_ANTERIOR
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) {
        // Marking INACTIVA first means CompruebaEstasActiva is already false while movement is
        // stopped and the targets are cleared. Own initiative is switched off last, so the
        // creature stops acting on its own once the action is over.
        m_uEstado = TEstado.INACTIVA;

        m_pComporUsuario.Para();

        m_PosTerrestre = TVector3.Zero;
        m_pSectorTerrestre = null;
        m_PosAcuatica = TVector3.Zero;
        m_pSectorAcuatico = null;
        m_PosZambullirse = TVector3.Zero;
        m_pSectorZambullirse = null;
        m_AnguloZambullirse.SetZero();

        m_pTransfer = null;

        m_pComporUsuario.ActivaIniciativaPropia(false);
    }
    public override bool CompruebaEstasActiva() { return (m_uEstado != TEstado.INACTIVA); }

    // Siempre podemos ser desactivados
    public override bool CompruebaPuedesSerDesactivada() { return true; }

    /// <summary>
    /// Adds FL_PUEDO_NADAR to the ally info on top of what the base fills in.
    /// </summary>
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado) {
	    base.RellenaInfoAliado(pInfoAliado);

        // Si no estoy en un contenedor o tiene una bomba dentro, no me ofrecen nada
        if ((m_pBicho.GetContenedor() != null) && !m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOMBA) && !m_pBicho.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOMBA_ACT)) {
            // With SOLO_DE_BUZO false the gear flag is not checked; with it true the ally must
            // have FU_BUZO_EQUIPADO.
            if (!m_bSoloDeBuzo || m_pComporUsuario.GetFlagsUsuario().IsSet(CComporUsuario.TFlagsUsuario.Val.FU_BUZO_EQUIPADO)) {
                pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_NADAR);
            }
        }
    }

    // Identificador de la actuación
    public override IdAU.Val GetId() { return IdAU.Val.ID_AU_NADAR; }

    /// <summary>
    /// Reads and writes go through the same calls in the same order, so adding or reordering a
    /// field changes the save layout for both directions.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        // On load, the fields are reset before the base reads its own data, so nothing left over
        // from the previous state survives.
        if (_pRW.IsReading()) BorraVars();

	    base.Serialise(_pRW);

        if (IsOk()) {
            // The state is stored as one byte; the enum's numbers, 0 to 8, fit in it, and a saved
            // number maps back to whichever member has that value.
            m_uEstado            = (TEstado)          _pRW.savType((byte)m_uEstado);
            m_PosAcuatica        = _pRW.savType(m_PosAcuatica);
            m_PosTerrestre       = _pRW.savType(m_PosTerrestre);
            m_PosZambullirse     = _pRW.savType(m_PosZambullirse);
            m_pSectorAcuatico    = _pRW.savPtr(m_pSectorAcuatico);
            m_pSectorTerrestre   = _pRW.savPtr(m_pSectorTerrestre);
            m_pSectorZambullirse = _pRW.savPtr(m_pSectorZambullirse);
            m_AnguloZambullirse  = _pRW.savType(m_AnguloZambullirse);
            m_bSoloDeBuzo        = _pRW.savType(m_bSoloDeBuzo);
            m_pTransfer          = _pRW.savPtr(m_pTransfer);
        }

	    // Returns 0 even when IsOk fails and the fields were skipped.
	    return 0;
    }

    //--------------------------------------------------
    // Funciones privadas
    //--------------------------------------------------
    private void BorraVars() {
        m_PosAcuatica = TVector3.Zero;
        m_pSectorAcuatico = null;
        m_PosTerrestre = TVector3.Zero;
        m_pSectorTerrestre = null;
        m_PosZambullirse = TVector3.Zero;
        m_pSectorZambullirse = null;
        m_AnguloZambullirse.SetZero();
        m_uEstado = TEstado.INACTIVA;

        m_bSoloDeBuzo = false;

        m_pTransfer = null;
    }

    private void LiberaVars() {}

    /// <summary>
    /// Waits on the movement manager; any status other than done or failed keeps the state for the
    /// next tick.
    /// </summary>
    private void Run_NadandoAPunto() {
        switch (m_pComporUsuario.GetEstadoMovimiento()) {
            // Hemos llegado
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: {
                // When the destination sector auto-transfers pedestrians, the creature is moved
                // through it before the action ends, so arrival in such a sector does not leave it
                // standing there.
                if (m_pBicho.GetSector().EsAutoTransferPeatones()) {
                    AutotransferBicho();
				}
			    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
               }
               break;
            // No hemos podido llegar hasta el final por haber encontrado un obstáculo insalvable
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
        }
    }
    /// <summary>
    /// Reached from GestionaOrdenNadaAPunto when the creature was not already swimming; on arrival
    /// the dive is handed to the motor and ZAMBULLENDOSE waits for the motor's result.
    /// </summary>
    private void Run_YendoASumergirme() {
        switch (m_pComporUsuario.GetEstadoMovimiento()) {
            // Hemos llegado
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: {
                    if (m_pSectorAcuatico != null) {
                        // Uses the stored dive position, sector and angle; own initiative is
                        // turned on so the creature keeps acting while the motor runs the dive.
                        m_pBicho.GetMotor().Zambullete(m_PosZambullirse, m_pSectorZambullirse, m_AnguloZambullirse);
                        m_pComporUsuario.ActivaIniciativaPropia(true);
                        m_uEstado = TEstado.ZAMBULLENDOSE;
                    }
                    else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;

            // No hemos podido llegar hasta el final por haber encontrado un obstáculo insalvable
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
        }
    }
    /// <summary>
    /// On reaching the shore the motor is switched to crouching or walking, then SALIENDO_DEL_AGUA
    /// waits for the motor to finish.
    /// </summary>
    private void Run_YendoAOrilla() {
        switch (m_pComporUsuario.GetEstadoMovimiento()) {
            // Hemos llegado
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: {
                    if (m_pSectorTerrestre != null) {
                        // The preference was set by GestionaOrdenSalirDelAgua, walking sets it and
                        // running clears it, except for the Whisky ally, whose preference is left
                        // as it was.
                        if (m_pBicho.EstaPreferentementeAgachado()) {
                            // If the motor cannot take the chosen mode where the creature stands,
                            // the action ends rather than trying the other mode.
                            if (m_pBicho.GetMotor().ModoAgachadoValido()) {
                                m_pBicho.GetMotor().SetModoAgachado();
                                m_pComporUsuario.ActivaIniciativaPropia(true);
                                m_uEstado = TEstado.SALIENDO_DEL_AGUA;
                            }
                            else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        }
                        else {
                            if (m_pBicho.GetMotor().ModoAndarValido()) {
                                m_pBicho.GetMotor().SetModoAndar();
                                m_pComporUsuario.ActivaIniciativaPropia(true);
                                m_uEstado = TEstado.SALIENDO_DEL_AGUA;
                            }
                            else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        }
                    }
                    else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;

            // No hemos podido llegar hasta el final por haber encontrado un obstáculo insalvable
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
        }
    }
    /// <summary>
    /// Entered only from GestionaOrdenDejaDeIr, after Frena was called.
    /// </summary>
    private void Run_Frenando() {
        // Braking waits for the movement to finish; a failed movement ends the action too.
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO) IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    /// <summary>
    /// Climbing out is driven by the motor's mode change, so this polls the motor's state, not the
    /// movement manager.
    /// </summary>
    private void Run_SaliendoDelAgua() {
        CMotor.TEstado uEstadoMotor = m_pBicho.GetMotor().GetEstado();
        if ((uEstadoMotor == CMotor.TEstado.ST_CUMPLIDO) || (uEstadoMotor == CMotor.TEstado.ST_FALLADO)) IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    /// <summary>
    /// Done and failed both end the action; any other motor state keeps waiting.
    /// </summary>
    private void Run_Zambullendose() {
        switch (m_pBicho.GetMotor().GetEstado()) {
            case CMotor.TEstado.ST_CUMPLIDO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;

            case CMotor.TEstado.ST_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
        }
    }
    /// <summary>
    /// A null door ends the action immediately; otherwise arrival triggers the transfer and then
    /// ends.
    /// </summary>
    private void Run_YendoATransferirse() {
        if (m_pTransfer != null) {
            switch (m_pComporUsuario.GetEstadoMovimiento()) {
                // Hemos llegado
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: {
                        Pri_TransfiereBicho();
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                    break;
                
                // No hemos podido llegar hasta el final por haber encontrado un obstáculo insalvable
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
            }
        } else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    /// <summary>
    /// While climbing out or diving, or with a null target sector, the order is ignored silently
    /// and the state is left unchanged.
    /// </summary>
    private void GestionaOrdenNadaAPunto(TOrdenUsuario pOrdenUsuario) {
        if ((m_uEstado != TEstado.SALIENDO_DEL_AGUA) && (m_uEstado != TEstado.ZAMBULLENDOSE) && (pOrdenUsuario.u.Pos.pSector != null)) {
	        // The CORRE mode selects running; any other mode walks.
	        bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE) ? true : false;
            CGestorEstadosLogicos.TEstadoLogico uMomentoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            if (m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, bCorriendo, uMomentoLogico) == 0) {
                m_pComporUsuario.ActivaIniciativaPropia(true);
                // A creature already swimming just moves to the point; otherwise it first goes to
                // the dive phase.
                if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO) m_uEstado = TEstado.NADANDO_A_PUNTO;
                else m_uEstado = TEstado.YENDO_A_SUMERGIRSE;
		        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
            else {
                // If VeteAPunto returns anything but 0 the order is refused with a sound and the
                // action ends.
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }
    private void GestionaOrdenSalirDelAgua(TOrdenUsuario pOrdenUsuario) {
        // The target is stored before the state check, so an order that is ignored below still
        // replaces m_PosTerrestre and m_pSectorTerrestre.
        m_PosTerrestre = pOrdenUsuario.u.Pos.Posicion;
        m_pSectorTerrestre = pOrdenUsuario.u.Pos.pSector;
        if ((m_uEstado != TEstado.SALIENDO_DEL_AGUA) && (m_uEstado != TEstado.ZAMBULLENDOSE) && (pOrdenUsuario.u.Pos.pSector != null)) {
	        bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE) ? true : false;

            // En el caso de Whisky, el comportamiento solo cambia cuando haya modelo animado para whisky en modo agachado
            if (IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_WHISKY) {
                // Running clears the crouch preference and sets EL_NORMAL; walking sets the
                // preference and EL_AGACHADO. Run_YendoAOrilla later reads this preference to
                // choose the motor mode.
                if (bCorriendo) {
                    m_pBicho.QuitaFlagPreferentementeAgachado();
                    m_pBicho.GetGEL().PonEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                }
                else {
                    m_pBicho.PonFlagPreferentementeAgachado();
                    m_pBicho.GetGEL().PonEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
                }
            }

            // Asked after the logical state is changed above, so the movement uses the posture
            // just chosen.
            CGestorEstadosLogicos.TEstadoLogico uMomentoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            if (m_pComporUsuario.VeteAPunto(m_PosTerrestre, m_pSectorTerrestre, bCorriendo, uMomentoLogico) == 0)  {
		        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_pComporUsuario.ActivaIniciativaPropia(true);
                m_uEstado = TEstado.YENDO_A_ORILLA;
            }
            else {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }
    /// <summary>
    /// Braking happens only on the way to the dive in EL_NORMAL; in any other logical state that
    /// leg simply ends. Shore and swim legs end at once, and every other state ignores the order.
    /// </summary>
    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario) {
        if (m_uEstado == TEstado.YENDO_A_SUMERGIRSE)  { if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) { m_uEstado = TEstado.FRENANDO;  m_pComporUsuario.Frena(); }
                                                        else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); }
        else if ((m_uEstado == TEstado.YENDO_A_ORILLA) || (m_uEstado == TEstado.NADANDO_A_PUNTO)) IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    /// <summary>
    /// Ignored while climbing out or diving. Door state is checked here and checked again in
    /// Pri_TransfiereBicho, because it can change while the creature walks to it.
    /// </summary>
    private void GestionaOrdenUsarTransfer(TOrdenUsuario pOrdenUsuario) {
        if ((m_uEstado != TEstado.SALIENDO_DEL_AGUA) && (m_uEstado != TEstado.ZAMBULLENDOSE)) {
            m_pTransfer = pOrdenUsuario.u.pBicho;

            if (m_pTransfer != null) {
                // A null special info passes the cast and is refused by the check below.
                TInfoPuerta pInfoTransfer = (TInfoPuerta)m_pTransfer.GetInfoEspecial();
                // A locked or sealed door, or one with no info, refuses the order and ends the
                // action.
                if ((pInfoTransfer != null) && (!pInfoTransfer.EstaBloqueado()) && (!pInfoTransfer.EstaSellada())) {
	                bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE) ? true : false;

                    // En el caso de Whisky, el comportamiento solo cambia cuando haya modelo animado para whisky en modo agachado
                    if (IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_WHISKY) {
                        if (bCorriendo) {
                            m_pBicho.QuitaFlagPreferentementeAgachado();
                            m_pBicho.GetGEL().PonEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
                        }
                        else {
                            m_pBicho.PonFlagPreferentementeAgachado();
                            m_pBicho.GetGEL().PonEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
                        }
                    }

                    CGestorEstadosLogicos.TEstadoLogico uMomentoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                    // The walk target is the door creature's own position and sector.
                    if (m_pComporUsuario.VeteAPunto(m_pTransfer.GetPos(), m_pTransfer.GetSector(), bCorriendo, uMomentoLogico) == 0) {
		                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                        m_pComporUsuario.ActivaIniciativaPropia(true);
                        m_uEstado = TEstado.YENDO_A_TRANSFERIRSE;
                    }
                    else {
                        PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }
    /// <summary>
    /// On arrival, rechecks the door, then moves the creature to its destination sector, position
    /// and angle. The physical state on arrival follows the door's entry mode: walking, diving or
    /// crouching.
    /// </summary>
    private void Pri_TransfiereBicho() {
        if (m_pTransfer != null) {
            TInfoPuerta pInfoTransfer = (TInfoPuerta)m_pTransfer.GetInfoEspecial();
            if ((pInfoTransfer != null) && (!pInfoTransfer.EstaBloqueado()) && (!pInfoTransfer.EstaSellada())) {
                bool bHaTransferido = false;

                switch (pInfoTransfer.GetModoAlEntrar()) {
                    case TInfoPuerta.ME_ANDAR:         m_pBicho.GetMotor().Transfer(pInfoTransfer.GetSectorDestino(), pInfoTransfer.GetPosDestino(), pInfoTransfer.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_ANDANDO );
                                                                   bHaTransferido = true;
                                                                   break;
                    case TInfoPuerta.ME_BUCEAR: 
                        // A diving door transfers only if ModoBucearValido returns non-null for
                        // the destination position and scenario; otherwise the action ends without
                        // moving.
                        if (m_pBicho.GetMotor().ModoBucearValido(pInfoTransfer.GetPosDestino(), pInfoTransfer.GetEscenarioDestino()) != null) {
                            m_pBicho.GetMotor().Transfer(pInfoTransfer.GetSectorDestino(), pInfoTransfer.GetPosDestino(), pInfoTransfer.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_BUCEANDO);
                            bHaTransferido = true;
                        }
                        else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                                                                   break;
                    case TInfoPuerta.ME_AGACHARSE:          m_pBicho.GetMotor().Transfer(pInfoTransfer.GetSectorDestino(), pInfoTransfer.GetPosDestino(), pInfoTransfer.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_AGACHADO);
                                                                   bHaTransferido = true;
                                                                   break;
                }
                // Gestiona el cambio de cámara
                if (bHaTransferido) Misc.GestionaCamaraAlTransferir(m_pBicho, m_pTransfer, false);
            }
            else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    /// <summary>
    /// Moves the creature through an auto-transfer sector and then lets the camera follow from
    /// where it was before the jump.
    /// </summary>
    private void AutotransferBicho() {
        TDescriptorPosicion DescPosAntesDeAutotransferir;
        TAngulo             AnguloAntesDeAutotransferir;

        // Guardo la posición y el ángulo para la cámara
        DescPosAntesDeAutotransferir = m_pBicho.GetDescPos_INSTANCE();
        AnguloAntesDeAutotransferir  = m_pBicho.GetAngulo();

        // Guardo el último sector de AutoTransfer pasado antes de autotransferir
        m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
        
        // Autotransfiero
        m_pBicho.GetMotor().Autotransfer();

        // Gestiona cámara
        Misc.GestionaCamaraAlAutotransferir(m_pBicho, DescPosAntesDeAutotransferir, AnguloAntesDeAutotransferir);
    }

    /// <summary>
    /// Phases of the action; the values are written as a byte by Serialise, so renumbering a member
    /// would load existing saves into a different phase.
    /// </summary>
    private enum TEstado : int {
        INACTIVA                = 0,
        YENDO_A_SUMERGIRSE      = 1,
        NADANDO_A_PUNTO         = 2,
        YENDO_A_ORILLA          = 3,
        LEVANTANDOSE_PARA_NADAR = 4,
        FRENANDO                = 5,
        SALIENDO_DEL_AGUA       = 6,
        ZAMBULLENDOSE           = 7,
        YENDO_A_TRANSFERIRSE    = 8,
    }
}
