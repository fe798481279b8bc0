/// <summary>
/// Walks a creature to a ladder or a ladder access, hooks it on, then passes climb, descend and
/// pause orders to its motor, all as a state machine kept in m_uEstado. A use order picks the
/// ladder's better end or the access point and sets YENDO_A_ESCALA. Each Run tick then moves on
/// through standing up, hooking on and climbing by polling the allied movement script or the
/// motor's own state. A tick that finds the ladder unreachable, or a failed move or motor step,
/// calls IniciaDesactivacion, which clears the targets and returns to INACTIVA. Climb orders come
/// in mouse and pad variants, and m_TipoControl records which one was last used.
/// </summary>
public class CASUsarEscala : CAcScript
{

    #region interface
    //----------
    // Construccion, destruccion, inicializacion, etc
    public CASUsarEscala() { }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override int Init(CMsb pMsb)
    {
        // inicializaciones varias

        BorraVars();

        int iRes = 1;

        // The result is 0 only when the base Init returns 0, and 1 otherwise; the fields are reset
        // before the base runs either way.
        if (base.Init(pMsb) == 0)
        {
            iRes = 0;
        }

        return iRes;
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Run()
    {
        base.Run();

        // analizamos el estado del sistema...
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_ESCALA:
                Run_YendoAEscala();
                break;
            case TEstado.LEVANTANDOSE_PARA_USAR_ESCALA:
                Run_LevantandoseParaUsarEscala();
                break;
            case TEstado.ESCALANDO:
                Run_Escalando();
                break;
            case TEstado.FRENANDO:
                Run_Frenando();
                break;
            case TEstado.ENGANCHANDO_PARA_SUBIR:
                Run_EnganchandoParaSubir();
                break;
        }

    }

    //----------
    // Busca el verbo que le corresponde, y si lo encuentra y va todo ok lo
    // realiza, si no devuelve falso, para que el bicho busque un actor 
    // aliado que reconozca dicho verbo.
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bOaEncargarme = true;
        switch (pOrdenUsuario.m_Verbo)
        {

            // Usa acceso a escala
            case TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA:
                // Each use order clears m_bOrdenMirar, and the ladder variants also record whether
                // the mouse or the pad issued them.
                m_bOrdenMirar = false;
                GestionaVerboUsarAccesoAEscala(pOrdenUsuario);
                break;

            // Usa escala
            case TOrdenUsuario.Verbo.Val.V_USA_ESCALA:
                m_TipoControl = TTipoControl.CONTROL_RATON;
                m_bOrdenMirar = false;
                GestionaVerboUsaEscala(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD:
                m_TipoControl = TTipoControl.CONTROL_PAD;
                m_bOrdenMirar = false;
                GestionaVerboUsaEscala(pOrdenUsuario);
                break;

            // pausa la escalada
            case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA:
                // si soy controlado por el pad y me piden que mire, no lo hago
                if (!((m_bOrdenMirar == true) &&
                      (m_TipoControl == TTipoControl.CONTROL_PAD)))
                {
                    m_bOrdenMirar = false;
                    GestionaPausaEscalada();
                }
                break;

            // SUBIR
            case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA:
                // Climb and descend orders set the control type before calling the handler, which
                // then acts differently for pad and mouse.
                m_TipoControl = TTipoControl.CONTROL_RATON;
                GestionaSube();
                break;
            case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD:
                m_TipoControl = TTipoControl.CONTROL_PAD;
                GestionaSube();
                break;

            // BAJA
            case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA:
                m_TipoControl = TTipoControl.CONTROL_RATON;
                GestionaBaja();
                break;
            case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD:
                m_TipoControl = TTipoControl.CONTROL_PAD;
                GestionaBaja();
                break;

            // dejar de ir
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejaDeIr();
                break;

            default:
                bOaEncargarme = false;
                break;
        }

        return bOaEncargarme;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The ESCALANDO check must come before the state is reset below; the motor's climb is cut
        // only when the reason is not FIN_ACCION.
        if ((m_uEstado == TEstado.ESCALANDO) &&
           (Motivo != TMotivoDesactivacion.FIN_ACCION))
        {
            m_pBicho.GetMotor().DejaDeEscalar();
        }

        m_pAliadoScript.Para();

        m_pBicho.ActivaIniciativaPropia(false);
        m_uEstado = TEstado.INACTIVA;
        m_pEscala = null;
        m_pAccesoEscala = null;

        // Only a deactivation for some other reason removes the movement script's sequence; a
        // normal finish leaves it in place.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pAliadoScript.QuitaSecuencia();
        }
    }

    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        // Mid-climb the script refuses to be deactivated from outside; every other state, pause on
        // the ladder included, allows it.
        bool bRespuesta = true;

        // como mucho podemos replegar los musculos y pasar a idle
        if (m_uEstado == TEstado.ESCALANDO)
        {
            bRespuesta = false;
        }

        return bRespuesta;
    }
    public override IdAS.Val GetId()
    {
        return IdAS.Val.ID_AS_USAR_ESCALA;
    }


    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {

        // When not climbing, the creature advertises two usage flags; while climbing it reports
        // ESCALANDO_ESCALA instead and sets no flags.
        if (m_uEstado != TEstado.ESCALANDO)
        {
            pInfoAliado.FlagsPuedeUsar.Set(64u);
            pInfoAliado.FlagsPuedeUsar.Set(2097152u);
        }
        else
        {
            pInfoAliado.EstadoEsc = TInfoAliado.TEstadoEscalando.ESCALANDO_ESCALA;
        }
    }

    //----------
    // tema carga y grabacion 
    public override int Serialise(ISavRW _pRW)
    {

        // The fields are reset first, so a load starts from INACTIVA with no targets before the
        // saved values are read in.
        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk() == true)
        {
            // The ladder and access references go through savPtr and the plain values through
            // savType, in a fixed order that reading must match.
            m_pEscala = _pRW.savPtr(m_pEscala);
            m_pAccesoEscala = _pRW.savPtr(m_pAccesoEscala);
            m_bUsaAcceso = _pRW.savType(m_bUsaAcceso);
            m_iEscenarioAnterior = _pRW.savType(m_iEscenarioAnterior);
            m_GiroVisor = _pRW.savType(m_GiroVisor);
            m_InclinacionVisor = _pRW.savType(m_InclinacionVisor);
        }
        return 0;
    }

    #endregion

    #region metodos locales y sobrecargas

    // gestion al recibir ordenes
    void GestionaVerboUsaEscala(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho != null)
        {
            // A ladder order is taken only while inactive or already heading for a ladder, which
            // lets a new ladder replace the old target; mid-climb it is ignored.
            if ((m_uEstado == TEstado.INACTIVA) ||
                (m_uEstado == TEstado.YENDO_A_ESCALA))
            {
                m_pBicho.ActivaIniciativaPropia(true);

                bool bOrdenCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);


                m_pEscala = pOrdenUsuario.u.pBicho;
                // The target's special info is cast to TInfoEscala, so the ordered creature must
                // carry ladder info or the cast throws.
                TInfoEscala pInfoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();

                // vamos a por ella por su punto alto
                TDescriptorPosicion pDescrAlto = new TDescriptorPosicion();
                TDescriptorPosicion pDescrBajo = new TDescriptorPosicion();
                pDescrAlto.Posicion = pInfoEscala.GetPuntoAlto();
                pDescrAlto.pSector = pInfoEscala.GetSectorAlto();

                // y por su punto bajo
                pDescrBajo.Posicion = pInfoEscala.GetPuntoBajo();
                pDescrBajo.pSector = pInfoEscala.GetSectorBajo(true);

                // vamos a pasar a esos puntos como multiples puntos, o al menos en vez de pasar
                // el cojon, se pasa un array...
                TDescriptorPosicion[] pArrayPosiciones = Arrays.NewArray<TDescriptorPosicion>(2);
                pArrayPosiciones[0] = pDescrAlto;
                pArrayPosiciones[1] = pDescrBajo;

                int nNumPosiciones = 2;
                uint nCaminoMasCorto = 0;

                if (m_pAliadoScript.EligeCaminoMasCorto(
                                pArrayPosiciones, nNumPosiciones,
                                bOrdenCorre, ref nCaminoMasCorto) == 0)
                {
                    // Sonido
                    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                    m_uEstado = TEstado.YENDO_A_ESCALA;
                    // m_bUsaAcceso false makes Run_LevantandoseParaUsarEscala hook onto the ladder
                    // itself rather than from an access.
                    m_bUsaAcceso = false;
                }
                else
                {
                    // Sonido
                    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);

                    // no hay donde ir
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
        }
    }
    void GestionaVerboUsarAccesoAEscala(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho != null)
        {
            if ((m_uEstado == TEstado.INACTIVA) ||
                (m_uEstado == TEstado.YENDO_A_ESCALA))
            {
                m_pBicho.ActivaIniciativaPropia(true);

                bool bOrdenCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

                CGestorEstadosLogicos.TEstadoLogico uEstado;
                uEstado = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

                // The access creature becomes the target, and m_bUsaAcceso is set on success, so
                // the later hook-on uses EscalaDesdeAcceso.
                m_pAccesoEscala = pOrdenUsuario.u.pBicho;
                TInfoAccesoEscala pInfoAccesoEscala = (TInfoAccesoEscala)m_pAccesoEscala.GetInfoEspecial();

                if (m_pAccesoEscala != null)
                {
                    // This is a single move to the access point's position and sector; 0 means the
                    // move started, and anything else plays the refusal sound and ends the action.
                    if (m_pAliadoScript.VeteAPunto(pInfoAccesoEscala.GetPosicion(),
                                               pInfoAccesoEscala.GetSector(), bOrdenCorre,
                                               uEstado) == 0)
                    {
                        // Sonido
                        Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                        m_uEstado = TEstado.YENDO_A_ESCALA;
                        m_bUsaAcceso = true;
                    }
                    else
                    {
                        // Sonido
                        Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);

                        // no hay donde ir
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
            }
        }
    }

    // tratamiento de las acciones cuando me piden pausar
    void GestionaPausaEscalada()
    {
        // Pause acts only while the creature is physically climbing; otherwise the order is
        // accepted but does nothing.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            // If the script is still approaching or standing up, a pause ends the whole action
            // instead of pausing on the ladder.
            if ((m_uEstado == TEstado.YENDO_A_ESCALA) ||
                (m_uEstado == TEstado.LEVANTANDOSE_PARA_USAR_ESCALA))
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            else
            {
                // With mouse control a second pause lets go: while climbing, one pause gives
                // PAUSADO_EN_ESCALA, and another then calls Descuelgate and sets CAYENDO; with pad
                // control each pause only stops the motor.
                if (((m_uEstado == TEstado.PAUSADO_EN_ESCALA) || (m_uEstado == TEstado.INACTIVA)) &&
                    (m_TipoControl == TTipoControl.CONTROL_RATON))
                {
                    m_pBicho.GetMotor().Descuelgate();
                    m_uEstado = TEstado.CAYENDO;
                }
                else
                {
                    m_pBicho.GetMotor().Para();
                    m_uEstado = TEstado.PAUSADO_EN_ESCALA;
                }

                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            }
        }
    }

    void GestionaSube()
    {
        // With pad control the motor climbs and the state becomes ESCALANDO at once, whatever the
        // physical state; with mouse control the order works only while already physically
        // climbing and leaves m_uEstado unchanged.
        if (m_TipoControl == TTipoControl.CONTROL_PAD)
        {
            m_uEstado = TEstado.ESCALANDO;
            m_pBicho.GetMotor().Sube();
        }
        else if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            // Sonido
            Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_pBicho.GetMotor().Sube();
        }
    }

    void GestionaBaja()
    {
        // This is the same split as in GestionaSube, with the motor descending instead.
        if (m_TipoControl == TTipoControl.CONTROL_PAD)
        {
            m_uEstado = TEstado.ESCALANDO;
            m_pBicho.GetMotor().Baja();
        }
        else if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
        {
            // Sonido
            Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_pBicho.GetMotor().Baja();
        }
    }

    void GestionaOrdenDejaDeIr()
    {
        // Stopping applies only on the way to the ladder: in EL_NORMAL the creature brakes and
        // Run_Frenando waits, and otherwise the action ends at once.
        if (m_uEstado == TEstado.YENDO_A_ESCALA)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado = TEstado.FRENANDO;
                m_pAliadoScript.Frena();
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    // run particulares

    void Run_YendoAEscala()
    {
        // Si no es accesible la escala debemos de desactivarnos.
        if (PuedoLlegarAEscala() == true)
        {
            CGestorMovimiento.TEstadoEjec uEstado = m_pAliadoScript.GetEstadoMovimiento();

            // Reachability is checked every tick before the move state; with neither a ladder nor
            // an access set, the action also ends.
            if ((m_pEscala != null) || (m_pAccesoEscala != null))
            {
                // por si estamos yendo, comprobamos el estado del movimiento para saber si llegamos
                switch (uEstado)
                {
                    // si hemos llegado a la escala...
                    case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                        // engancharse...
                        m_pAliadoScript.Levanta(true);
                        // Arrival starts the stand-up with Levanta(true), and the next state waits
                        // for that movement to complete before hooking on.
                        m_uEstado = TEstado.LEVANTANDOSE_PARA_USAR_ESCALA;
                        break;
                    // si no hemos llegado bien por el motivo que sea, nos desactivamos
                    case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                        break;
                }
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    void Run_LevantandoseParaUsarEscala()
    {
        // Si no es accesible la escala debemos de desactivarnos.
        if (PuedoLlegarAEscala() == true)
        {
            // Only a completed movement advances; a running or failed stand-up leaves the state as
            // it is, though each tick still checks reachability again.
            switch (m_pAliadoScript.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    // si llegamos a la escala o al acceso, nos enganchamos
                    if ((m_pEscala != null) || (m_pAccesoEscala != null))
                    {
                        // From an access the creature goes straight to ESCALANDO, while hooking
                        // onto the ladder directly passes through ENGANCHANDO_PARA_SUBIR first;
                        // either way the scenario number is stored as Run_Escalando's baseline for
                        // spotting a change of scenario.
                        if (m_bUsaAcceso == true)
                        {
                            m_pBicho.GetMotor().EscalaDesdeAcceso(m_pAccesoEscala);

                            m_uEstado = TEstado.ESCALANDO;
                        }
                        else
                        {
                            m_pBicho.GetMotor().Escala(m_pEscala, false);

                            m_uEstado = TEstado.ENGANCHANDO_PARA_SUBIR;
                        }

                        // controlar el cambio de escenario y las camaras alli implicadas, y las relaciones con los otros modulos
                        m_iEscenarioAnterior = m_pBicho.m_nEscenario;
                    }
                    else
                    {
                        // aparte de retornar salimos!!
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }

    }

    void Run_Escalando()
    {
        // Motor completion is not an end by itself: the action ends only when the creature is
        // neither climbing nor letting go of the ladder, and a motor failure always ends it.
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case CMotor.TEstado.ST_CUMPLIDO:
                // si hemos cumplido porque nos hemos caido, no hacemos nada...
                if ((m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO) &&
                   (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA))
                {
                    // aparte de retornar salimos!!
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
            case CMotor.TEstado.ST_FALLADO:
                // aparte de retornar salimos!!
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }

        // controlar el cambio de escenario y las camaras alli implicadas, y las relaciones con los otros modulos
        if (m_pBicho.m_nEscenario != m_iEscenarioAnterior)
        {
            // si es el bicho seleccionado, mientras yo escalo llevo la camara yo
            if (MiscConsolas.Pri_GetBichoSeleccionado() == m_pBicho)
            {
                // Only the selected creature moves the camera across, using the ladder or else the
                // access as the transfer point, and only then is the new scenario stored; for a
                // creature that is not selected the mismatch is seen again every tick and the
                // viewer angles below are not copied.
                Misc.GestionaCamaraAlTransferir(m_pBicho, (m_pEscala != null) ? m_pEscala : m_pAccesoEscala, false);
                m_iEscenarioAnterior = m_pBicho.m_nEscenario;
            }
        }
        else
        {
            // While the scenario is unchanged, the selected world viewer's turn and tilt are
            // copied each tick into fields that Serialise saves.
            CVentanaVisorMundo pVentanaVisorMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            if (pVentanaVisorMundo != null)
            {
                m_GiroVisor.CopyFrom(pVentanaVisorMundo.GetGiro());
                m_InclinacionVisor.CopyFrom(pVentanaVisorMundo.GetInclinacion());
            }
        }

    }

    void Run_Frenando()
    {
        // A finished or a failed brake ends this state.
        CGestorMovimiento.TEstadoEjec uEstadoFreno = m_pAliadoScript.GetEstadoMovimiento();
        if ((uEstadoFreno == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) ||
            (uEstadoFreno == CGestorMovimiento.TEstadoEjec.STE_FALLADO))
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void Run_EnganchandoParaSubir()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            // Once the motor finishes hooking on, the climb up starts on its own and the state
            // becomes ESCALANDO.
            case CMotor.TEstado.ST_CUMPLIDO:
                m_pBicho.GetMotor().Sube();
                m_uEstado = TEstado.ESCALANDO;
                break;
            case CMotor.TEstado.ST_FALLADO:
                // aparte de retornar salimos!!
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }
    }

    // Funcion utilizada para comprobar si se puede llegara la escala.
    bool PuedoLlegarAEscala()
    {
        // An access target alone makes the ladder reachable; a ladder target is reachable when it
        // is not deployable or can be used. For example, a deployable ladder that cannot be used
        // yet, with no access set, returns false, and the calling Run step deactivates.
        bool bRespuesta = false;

        if (m_pAccesoEscala != null)
        {
            bRespuesta = true;
        }

        if (m_pEscala != null)
        {
            // traemos la info de la escala
            TInfoEscala pInfoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();

            if ((pInfoEscala.EsDesplegable() == false) ||
               (pInfoEscala.PuedeSerUsada() == true))
            {
                bRespuesta = true;
            }
        }

        return bRespuesta;
    }

    //----------
    // funciones de control de variables
    void BorraVars()
    {
        // Resets to INACTIVA with no targets; m_TipoControl and the other fields keep their
        // values.
        m_uEstado = TEstado.INACTIVA;
        m_pEscala = null;
        m_pAccesoEscala = null;
    }
    void LiberaVars() { }

    //------------------------------------------------------------------
    // Variables de la clase
    //------------------------------------------------------------------
    TTipoControl m_TipoControl;
    bool m_bOrdenMirar;
    TEstado m_uEstado;
    CBicho m_pEscala;
    CBicho m_pAccesoEscala;
    bool m_bUsaAcceso;
    /// <summary>
    /// Scenario number at hook-on or at the last camera transfer, compared each climbing tick with
    /// the creature's current one.
    /// </summary>
    int m_iEscenarioAnterior;
    /// <summary>
    /// Last turn and tilt copied from the selected world viewer while climbing within one scenario.
    /// </summary>
    TAngulo m_GiroVisor;
    TAngulo m_InclinacionVisor;

    enum TEstado
    {
        INACTIVA,
        YENDO_A_ESCALA,
        LEVANTANDOSE_PARA_USAR_ESCALA,
        ENGANCHANDO_PARA_SUBIR,
        ESCALANDO,
        CAYENDO,
        SUBIENDO_PARA_MIRAR,
        MIRANDO_POR_ESCALA,
        ESPERANDO_ANIMACION,
        FRENANDO,
        PAUSADO_EN_ESCALA,
        SUBIENDO_ESCALA_PARA_ASOMARSE,
    };

    enum TTipoControl
    {
        /// <summary>
        /// CONTROL_RATON is 0, so a new script defaults to mouse control until a pad order arrives.
        /// </summary>
        INVALID = -1,
        CONTROL_RATON,
        CONTROL_PAD,
    };


    #endregion
}
