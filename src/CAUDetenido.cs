/*
 * Drives a character arrested by a patrol as a state machine that advances once per Run call.
 * Messages from the patrol set the state: the arrest message stores the patrol and its token and
 * swaps the ally visibility flag for the detained one. Later orders start a movement whose
 * completion or failure each Run state then polls. Entering jail ends with an animation and
 * deactivation, and an interaction starts a release animation that also ends in deactivation.
 * IniciaDesactivacion reports the outcome to the patrol and resets everything to inactive, while
 * save data keeps the patrol as a token that PostCarga turns back into an entity.
 */
using UnityEngine;

public class CAUDetenido : CAcUsuario
{
    /// <summary>
    /// Patrol that made the arrest, cast to CEntePatrulla whenever a patrol-specific call is made;
    /// it is null while the state is ST_INACTIVO.
    /// </summary>
    private CEnte m_pPatrulla;
    private TEstado m_Estado;
    /// <summary>
    /// The patrol's token is saved instead of the reference; an empty string means there is no
    /// patrol, and PostCarga checks this by length.
    /// </summary>
    private string m_sTokenPatrulla;
    /// <summary>
    /// Target orientation stored by OrdenVeAPuntoYEncara and applied only after the point is
    /// reached; it is serialised, so an approach that was saved midway can still turn after
    /// loading.
    /// </summary>
    private TAngulo m_Angulo;
    /// <summary>
    /// Bounds for the speed in OrdenVeAPunto: at least 0.5, and at most 3.5 * 1.18 = 4.13.
    /// </summary>
    private const float MIEMBRO_PATRULLA_VELOCIDAD_MINIMA_ANDAR = 0.5f;
    private const float MIEMBRO_PATRULLA_VELOCIDAD_ANDAR = 3.5f;
    private const float MIEMBRO_PATRULLA_MULTIPLICADOR_APRESURARSE = 1.18f;
    /// <summary>
    /// ST_INACTIVO is the only state that makes CompruebaEstasActiva false; the state is saved as a
    /// byte.
    /// </summary>
    private enum TEstado
    {
        ST_INACTIVO = 0,
        ST_OCIOSO,
        ST_SIGUIENDO_PATRULLA,
        ST_ENCARCELANDOSE,
        ST_YENDO_A_PUNTO_PARA_ENCARAR,
        ST_ENCARANDO,
        ST_EN_ANIMACION_DETENIENDOSE,
        ST_LIBERANDOSE
    }

    public CAUDetenido()
    {
    }

    // ---- Métodos públicos heredados de CAcUsuario ------------------------------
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
        int iError = 0;
        // Any non-OK result from base.Init is reported as RET_FAIL.
        if ((iError | base.Init(pMsb)) != Base.RET_OK)
        {
            return Base.RET_FAIL;
        }

        return Base.RET_OK;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        int iErr = Base.RET_OK;
        // State is reset before the base attach so a reused instance starts inactive, with no
        // patrol and an empty token.
        BorraVars();
        if ((iErr | base.Attach(pBicho, pComporUsuario)) != Base.RET_OK)
        {
            return Base.RET_FAIL;
        }

        return Base.RET_OK;
    }

    public override void Run()
    {
        // The base runs first, then the current state's step; ST_OCIOSO and ST_INACTIVO do nothing
        // per frame, and idle simply waits for the next patrol order.
        base.Run();
        switch (m_Estado)
        {
            case TEstado.ST_ENCARCELANDOSE:
                RunEncarcelandose();
                break;
            case TEstado.ST_SIGUIENDO_PATRULLA:
                RunSiguiendoPatrulla();
                break;
            case TEstado.ST_YENDO_A_PUNTO_PARA_ENCARAR:
                RunYendoAPuntoParaEncarar();
                break;
            case TEstado.ST_ENCARANDO:
                RunEncarando();
                break;
            case TEstado.ST_EN_ANIMACION_DETENIENDOSE:
                RunDeteniendose();
                break;
            case TEstado.ST_LIBERANDOSE:
                RunLiberandose();
                break;
            default:
                break;
        }
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        // Only the query case uses msg; for any other parameter type the as cast yields null.
        MsgTypeContainer msg = objParam as MsgTypeContainer;
        bool bMensajeDetectado = true;

        switch (iMensaje)
        {
            case (int)TMensaje.MSG_PATRULLA_ESTAS_DETENIDO:
                // Here the parameter is the patrol itself, and its token is kept so the reference
                // can be rebuilt after loading.
                m_pPatrulla = (CEntePatrulla)objParam;
                m_sTokenPatrulla = m_pPatrulla.GetToken();
                m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
                m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_DETENIDO);
                // Idle means detained and awaiting orders; from now on CompruebaEstasActiva
                // returns true.
                m_Estado = TEstado.ST_OCIOSO;
                break;

            case (int)TMensaje.MSG_PATRULLA_VE_A_PUNTO:
                OrdenVeAPunto((TDescriptorPosicion)objParam);
                break;

            case (int)TMensaje.MSG_PATRULLA_VE_A_PUNTO_Y_ENCARA:
                OrdenVeAPuntoYEncara((TMsgVeAPuntoYEncara)objParam);
                break;

            case (int)TMensaje.MSG_PATRULLA_DETENTE:
                OrdenAlto();
                break;

            case (int)TMensaje.MSG_PATRULLA_DEJAS_DE_ESTAR_DETENIDO:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;

            case (int)TMensaje.MSG_PATRULLA_ENTRA_EN_CARCEL:
                // The parameter carries the jail index; -1 takes the "no cell" branch of
                // OrdenEntraEnCarcel and ends the detention as an escape.
                OrdenEntraEnCarcel((int)objParam);
                break;

            case (int)TMensaje.MSG_PATRULLA_QUERY_HAS_CUMPLIDO:
                // The patrol asks whether its last order is done, and the answer is true only when
                // idle, that is after a movement finished or failed, or after a halt.
                msg.m_bool = (m_Estado == TEstado.ST_OCIOSO);
                break;

            case (int)TMensaje.MSG_INTERACTUO_CONTIGO:
                // Release: aiming is allowed again and the release sequence plays; RunLiberandose
                // later ends the action through the ST_LIBERANDOSE branches of
                // IniciaDesactivacion.
                m_pComporUsuario.GetFlagsUsuario().Clear((uint)CGestorFlagsUsuario.TFlags.FLAG_USUARIO_NO_PUEDE_APUNTAR);
                m_pComporUsuario.PonSecuencia(SECUENCIA.MOVIMIENTO_PEATON_LIBERANDOSE_POR_DISPARO);
                m_Estado = TEstado.ST_LIBERANDOSE;
                break;

            default:
                bMensajeDetectado = false;
                break;
        }
        // Handled messages return true without reaching the base class, and unhandled ones are
        // passed on to it.
        return bMensajeDetectado || base.RecibeMensaje(iMensaje, objParam);
    }

    public override void IniciaActivacionPorMensaje(int iMensaje, object uParam)
    {
        // Activation simply routes the message, so the arrest message is what activates this
        // action.
        RecibeMensaje(iMensaje, uParam);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo)
    {
        switch (Motivo)
        {
            case TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION:
            case TMotivoDesactivacion.TELETRANSPORTE:
                // Outside the release state, being pushed out by another action or a teleport
                // counts as an escape: the patrol is told and the ally flags are restored on both
                // the character and its dummy.
                if (m_Estado != TEstado.ST_LIBERANDOSE)
                {
                    ((CEntePatrulla)m_pPatrulla).MsgDetMeEscapo(m_pBicho);
                    m_pComporUsuario.GetFlagsUsuario().Clear((uint)CGestorFlagsUsuario.TFlags.FLAG_USUARIO_NO_PUEDE_APUNTAR);
                    m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_DETENIDO);
                    m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
                    m_pBicho.GetDummy().GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
                }
                else
                {
                    // si por alguna razon se desactiva mientras se esta liberando ha de restaurar el gestor de animacion de peaton
                    m_pComporUsuario.GetFlagsUsuario().Clear((uint)CGestorFlagsUsuario.TFlags.FLAG_USUARIO_NO_PUEDE_APUNTAR);
                    m_pComporUsuario.QuitaSecuencia();
                }
                break;

            case TMotivoDesactivacion.FIN_ACCION:
                // Reached from RunDeteniendose after the jail animation, or from the patrol's
                // end-of-detention message; aiming stays blocked and the patrol is told the
                // character entered jail.
                if (m_Estado != TEstado.ST_LIBERANDOSE)
                {
                    // significa que el desactivarse no ha sido causado por una interaccion
                    m_pComporUsuario.GetFlagsUsuario().Set((uint)CGestorFlagsUsuario.TFlags.FLAG_USUARIO_NO_PUEDE_APUNTAR);
                    ((CEntePatrulla)m_pPatrulla).MsgDetEntroEnCarcel(m_pBicho);
                }
                else
                {
                    m_pComporUsuario.QuitaSecuencia();
                }
                break;

            case TMotivoDesactivacion.MUERTE:
                ((CEntePatrulla)m_pPatrulla).MsgDetMeHeMuerto(m_pBicho);
                break;

            default:
                break;
        }

        // Every reason ends here, so after any deactivation the patrol and token are cleared and
        // CompruebaEstasActiva is false.
        m_pPatrulla = null;
        m_sTokenPatrulla = "";
        m_Estado = TEstado.ST_INACTIVO;
    }

    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.ST_INACTIVO;
    }

    // Este AU siempre puede ser desactivado.
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // Only a character that is not already detained, and is in one of the listed physical
        // states, reports that it can be detained.
        if (!CompruebaEstasActiva())
        {
            CBicho.TEstadoFisico eEstado = m_pBicho.GetEstadoFisico();
            switch (eEstado)
            {
                case CBicho.TEstadoFisico.FST_ANDANDO:
                case CBicho.TEstadoFisico.FST_AGACHADO:
                case CBicho.TEstadoFisico.FST_PEGADO_PARED:
                case CBicho.TEstadoFisico.FST_ARRODILLADO:
                case CBicho.TEstadoFisico.FST_TUMBADO:
                case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
                case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
                case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
                case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
                case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
                case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
                case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
                case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                    pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_SER_DETENIDO);
                    break;
                default:
                    break;
            }
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_DETENIDO;
    }

    // Metodos publicos heredados de IRecursoSerializable

    public override void PostCarga()
    {
        // An empty token means there was no patrol when saving, so the reference stays null.
        if (m_sTokenPatrulla.Length > 0)
        {
            m_pPatrulla = Globals.g_pMundo.GetEntePorToken(m_sTokenPatrulla, true);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // When reading, the fields are reset first so nothing from the current run survives into
        // the loaded one.
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);

        if (IsOk())
        {
            // State, angle and token must be written and read in this same order.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_Angulo = _pRW.savType(m_Angulo);
            m_sTokenPatrulla = _pRW.savStandardSerialise(m_sTokenPatrulla);
        }
        return Base.RET_OK;
    }

    // Metodos privados

    // Metodos relativos a la logica del AU.
    private void RunSiguiendoPatrulla()
    {
        CGestorMovimiento.TEstadoEjec Estado = m_pComporUsuario.GetEstadoMovimiento();
        // Both success and failure end the following step the same way, by stopping and going
        // idle, and the patrol sees this through its completion query.
        if ((Estado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) ||
            (Estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO))
        {
            PonEnEstadoOcioso();
        }
    }

    private void RunEncarcelandose()
    {
        CGestorMovimiento.TEstadoEjec Estado = m_pComporUsuario.GetEstadoMovimiento();
        switch (Estado)
        {
            // Once the jail position is reached, the entering animation plays, and RunDeteniendose
            // waits for it to finish.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                m_pComporUsuario.PonSecuencia(SECUENCIA.MOVIMIENTO_PEATON_DETENIDO_ENTRANDO_EN_CARCEL);
                m_Estado = TEstado.ST_EN_ANIMACION_DETENIENDOSE;
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // Failing to reach the jail position is reported to the patrol as an escape.
                IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
                break;
        }
    }

    private void RunYendoAPuntoParaEncarar()
    {
        CGestorMovimiento.TEstadoEjec Estado = m_pComporUsuario.GetEstadoMovimiento();
        switch (Estado)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PonEnEstadoEncarando();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                // If the point cannot be reached, the turn is skipped and the character goes
                // straight to idle.
                PonEnEstadoOcioso();
                break;
        }
    }

    private void RunEncarando()
    {
        CGestorMovimiento.TEstadoEjec Estado = m_pComporUsuario.GetEstadoMovimiento();
        if ((Estado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) ||
            (Estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO))
        {
            PonEnEstadoOcioso();
        }
    }

    private void RunDeteniendose()
    {
        // As soon as the animation is no longer executing, the action ends as FIN_ACCION, which
        // tells the patrol the character is in jail.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private void RunLiberandose()
    {
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private void PonEnEstadoOcioso()
    {
        // Para stops any movement in progress, so idle always means standing still.
        m_pComporUsuario.Para();
        m_Estado = TEstado.ST_OCIOSO;
    }

    private void PonEnEstadoEncarando()
    {
        // Uses the angle stored by OrdenVeAPuntoYEncara; RunEncarando then polls the movement
        // state to detect when the turn ends.
        m_pComporUsuario.GiraSobreMundo(m_Angulo);
        m_Estado = TEstado.ST_ENCARANDO;
    }

    private void BorraVars()
    {
        m_pPatrulla = null;
        m_Estado = TEstado.ST_INACTIVO;
        m_sTokenPatrulla = "";
    }

    private void LiberaVars()
    {
    }

    private void OrdenVeAPunto(TDescriptorPosicion pDescPos)
    {
        // The formation speed for this distance is clamped, for example 0.2 becomes 0.5, 6.0
        // becomes 4.13 and 2.0 is unchanged.
        float fDistancia = m_pComporUsuario.CalculaDistanciaAPunto(pDescPos);
        float fVelocidad = ((CEntePatrulla)m_pPatrulla).VelocidadFormacion(fDistancia);
        if (fVelocidad < MIEMBRO_PATRULLA_VELOCIDAD_MINIMA_ANDAR)
        {
            fVelocidad = MIEMBRO_PATRULLA_VELOCIDAD_MINIMA_ANDAR;
        }
        if (fVelocidad > MIEMBRO_PATRULLA_VELOCIDAD_ANDAR * MIEMBRO_PATRULLA_MULTIPLICADOR_APRESURARSE)
        {
            fVelocidad = MIEMBRO_PATRULLA_VELOCIDAD_ANDAR * MIEMBRO_PATRULLA_MULTIPLICADOR_APRESURARSE;
        }
        m_pComporUsuario.VeteAPuntoSiguiendoPatrulla(pDescPos.Posicion, pDescPos.pSector, fVelocidad);
        m_Estado = TEstado.ST_SIGUIENDO_PATRULLA;
    }

    private void OrdenVeAPuntoYEncara(TMsgVeAPuntoYEncara pMsg)
    {
        m_Angulo.CopyFrom(pMsg.Orientacion);
        // Unlike OrdenVeAPunto, this uses the fixed walking speed of 3.5 with no formation
        // adjustment.
        m_pComporUsuario.VeteAPuntoSiguiendoPatrulla(pMsg.DescPos.Posicion, pMsg.DescPos.pSector, MIEMBRO_PATRULLA_VELOCIDAD_ANDAR);
        m_Estado = TEstado.ST_YENDO_A_PUNTO_PARA_ENCARAR;
    }

    private void OrdenAlto()
    {
        PonEnEstadoOcioso();
    }

    private void OrdenEntraEnCarcel(int iIdCarcel)
    {
        // Both -1 and an index with no jail position end the detention as an escape.
        if (iIdCarcel != -1)
        {
            CPosicion pPosicionEnCarcel = Globals.g_pMundo.GetGestorCarceles().GetPosicionEnCarcelPorIndice(iIdCarcel);
            if (pPosicionEnCarcel != null)
            {
                // The character is tied before walking, so it is already bound and immune to
                // bullets on the way to the cell.
                PriAtate();
                m_pComporUsuario.VeYEnganchaAPosicion(pPosicionEnCarcel, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                m_Estado = TEstado.ST_ENCARCELANDOSE;
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
            }
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION);
        }
    }

    private void PriAtate()
    {
        // Marks the character as tied, hides it as an ally on itself and its dummy, blocks bullet
        // impacts, flags it incapacitated and makes it interactable for the cursor.
        m_pBicho.GetFlagsEspecialMision().Set(CBicho.TFlagsEspecialesMision.FL_ESP_ATADO);
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        m_pBicho.GetDummy().GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        m_pBicho.GetFlags().Set(CBicho.TFlags.FL_NO_RECIBE_IMPACTOS_DE_BALA);
        m_pBicho.PonFlagIncapacitado();
        m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
    }
}
