/// <summary>
/// Runs a character's use of a first-aid kit or food as a state machine advanced by Run. A
/// heal-other order walks to the target, stands up to normal posture if needed, turns to face it,
/// then either crouches, for targets flagged curable over time, or goes straight to healing.
/// Healing takes a dose from a kit in the container, plays a heal sequence and counts m_iTimer down
/// to CuradoCumplido. Healing oneself from inventory and eating both complete within the order
/// call, with no animation. For the curable-over-time case, a posture saved in m_StLogAnt is
/// restored through ST_INCORPORANDOSE and ST_VOLVIENDO_POSTURA_ANT, and IniciaDesactivacion undoes
/// whatever the current state started.
/// </summary>
public class CAUUsarBotiquin : CAcUsuario
{
    private enum TEstado//ONLY_SAVE_VARS = BOOL
    {
        ST_INACTIVO = 0,
        ST_YENDO_HASTA_BICHO,
        ST_LEVANTANDOSE,
        ST_ACUCLILLANDOSE,
        ST_CURANDO,
        ST_INCORPORANDOSE,
        ST_VOLVIENDO_POSTURA_ANT,
        ST_GIRANDO_PARA_CURAR,
        ST_TODO_FINALIZADO
    };
    /// <summary>
    /// ST_CURANDO duration for the curable-over-time sequence, while the other heal sequences use
    /// their own length. Run_Curando completes at zero or below, so a timer of 20 completes on the
    /// 21st Run call.
    /// </summary>
    const int TIEMPO_CURANDO = 20;
    TEstado m_Estado;                       //ONLY_SAVE_VARS
    /// <summary>
    /// For healing oneself and for eating, this is the actor itself.
    /// </summary>
    CBicho m_pBichoACurar;                  //SAVE
    int m_iTimer;                           //SAVE
    /// <summary>
    /// Posture held before standing up for a remote heal; EL_INVALIDO means none was saved and
    /// nothing is restored.
    /// </summary>
    CGestorEstadosLogicos.TEstadoLogico m_StLogAnt; //SAVE
    /// <summary>
    /// Reused by BuscaBotiquin to walk the container list and not saved.
    /// </summary>
    CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();//IGNORE
    /// <summary>
    /// Set just before CuradoCumplido, so IniciaDesactivacion skips sending heal messages and
    /// resetting life itself.
    /// </summary>
    bool m_bUsado;//SAVE
    public CAUUsarBotiquin()
    {
    }
    public override void End()
    {
        // Unlike Init, the fields are not cleared here.
        if(IsOk())//ONLY_SAVE
        {
            LiberaVars();//ONLY_SAVE
            base.End();
        }
    }
    public override int Init(CMsb pMsb)//ONLY_SAVE
    {
        BorraVars();
        // The result is 0 if base initialisation returned 0, and 1 for any other base result.
        int nRes = 1;
        if(base.Init(pMsb) == 0)
        {
            nRes = 0;
        }
        return nRes;
    }
    public override void Run()
    {
        // base.Run runs before the state step each frame.
        base.Run();
        switch(m_Estado)
        {
            case TEstado.ST_YENDO_HASTA_BICHO        : Run_YendoHastaBicho(); break;
            case TEstado.ST_CURANDO                  : Run_Curando(); break;
            case TEstado.ST_LEVANTANDOSE: 
            {
                // Standing up is a logical-state change tracked as movement; success turns toward
                // the target and failure ends the action.
                if(m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
                {
                    PonEnEstado_GirandoParaCurar();
                }
                else if(m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
                {
                    IniciaDesactivacion();
                }
            }
            break;
            case TEstado.ST_ACUCLILLANDOSE: 
            {
                // No failure branch: this waits until the crouch animation completes, then starts
                // healing.
                if(m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
                {
                    PonEnEstado_Curando();
                }
            }
            break;
            case TEstado.ST_INCORPORANDOSE: 
            {
                if(m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
                {
                    // Restores the posture saved before standing up; with none saved, the action
                    // ends at once.
                    if(m_StLogAnt != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO)
                    {   
                        m_Estado = TEstado.ST_VOLVIENDO_POSTURA_ANT;
                        m_pComporUsuario.CambiaEstadoLogico(m_StLogAnt);
                    }
                    else
                    {
                        IniciaDesactivacion();
                    }
                }
            }
            break;
            case TEstado.ST_VOLVIENDO_POSTURA_ANT:
            {
                if(m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
                {
                    IniciaDesactivacion();
                }
            }
            break;
            case TEstado.ST_GIRANDO_PARA_CURAR: Run_GirandoParaCurar(); break;
        }
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bEstaAceptada = true;
        TOrdenUsuario.Verbo.Val nVerbo = pOrdenUsuario.m_Verbo;
        // Any verb other than the three heal or eat verbs is reported as not accepted, with no
        // state change.
        switch(nVerbo)
        {
            case TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO : GestionaOrdenCuraABicho(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_CURATE_DESDE_INVENTARIO : GestionaOrdenCurateDesdeInventario(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_COME_DESDE_INVENTARIO : GestionaOrdenComeDesdeInventario(); break;
            default: bEstaAceptada = false; break;
        }
        return bEstaAceptada;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Cleanup depends on the state being left. Movement states stop motion, ST_INCORPORANDOSE
        // removes its sequence, and the crouch and healing states undo the curable-over-time
        // setup; the turning and finished states need nothing.
        switch(m_Estado)
        {
            case TEstado.ST_YENDO_HASTA_BICHO :
            case TEstado.ST_LEVANTANDOSE : 
            case TEstado.ST_VOLVIENDO_POSTURA_ANT : m_pComporUsuario.Para(); break;
            case TEstado.ST_INCORPORANDOSE : m_pComporUsuario.QuitaSecuencia(); break;
            case TEstado.ST_ACUCLILLANDOSE: 
            {
                m_pComporUsuario.QuitaSecuencia();
                // An interrupted crouch has not reached PonEnEstado_Curando, so the heal message
                // is sent here to pair with the stop-healing message below.
                if(!m_bUsado && m_pBichoACurar != null)
                {
                    m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_CURAN);
                }
                //comunes a curar y acuclillandose
                if(m_pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
                {
                    m_pComporUsuario.QuitaSecuencia();
                    // Activates the representative frames of the stand-up sequence and restores
                    // the saved posture, if any.
                    m_pComporUsuario.ActivaFramesRepresentativos((uint)TAnim.SdS_UNDIDO_ZURIEGA_INCORPORATE);

                    if(m_StLogAnt != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO)
                        m_pComporUsuario.CambiaEstadoLogico(m_StLogAnt);

                    if(!m_bUsado && m_pBichoACurar != null)
                    {
                        // Without a completed heal, the target is still told healing stopped and
                        // its life is set to its initial value, the same life CuradoCumplido
                        // gives.
                        m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_YA_NO_ESTAN_CURANDO);
                        m_pBichoACurar.SetVidaActual(m_pBichoACurar.GetVidaInicial());
                    }
                }
            }
            break;
            case TEstado.ST_CURANDO: 
            {//comunes con acuclillandose
                // Same undo as for an interrupted crouch, except that PonEnEstado_Curando has
                // already sent the heal message.
                if(m_pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
                {
                    m_pComporUsuario.QuitaSecuencia();
                    m_pComporUsuario.ActivaFramesRepresentativos((uint)TAnim.SdS_UNDIDO_ZURIEGA_INCORPORATE);
                    if(m_StLogAnt != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO)
                        m_pComporUsuario.CambiaEstadoLogico(m_StLogAnt);

                    if(!m_bUsado && m_pBichoACurar != null)
                    {
                        m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_YA_NO_ESTAN_CURANDO);
                        m_pBichoACurar.SetVidaActual(m_pBichoACurar.GetVidaInicial());
                    }
                }
            }
            break; 
            case TEstado.ST_GIRANDO_PARA_CURAR: break;
            case TEstado.ST_TODO_FINALIZADO : break;
        }
        // Every path clears the used flag, returns to ST_INACTIVO and turns off the own initiative
        // that GestionaOrdenCuraABicho turned on.
        m_bUsado = false;
        m_Estado = TEstado.ST_INACTIVO;
        m_pComporUsuario.ActivaIniciativaPropia(false);
    }
    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.ST_INACTIVO;
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    public override bool CompruebaPermitesTeletransporte()
    {
        return true;
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_BOTIQUIN;
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Flags come from counts in the character's container; without a container no carry flag
        // is set.
        CContenedor pCont = m_pBicho.GetContenedor();
        if(pCont != null)
        {
            if(pCont.GetNumBichosDeTipo(TipoBicho.TPB_BOTIQUIN)!= 0)
            {
                pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_BOTIQUIN);
            }
            if(pCont.GetNumBichosDeTipo(TipoBicho.TPB_LATA_COMIDA)!= 0)
            {
                pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_LATA_COMIDA);
            }
        }
    }
    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading()) BorraVars();

        base.Serialise(_pRW);
        if(IsOk())
        {
            // This field order must be the same on save and load; the list iterator is not saved.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_pBichoACurar = _pRW.savPtr(m_pBichoACurar);
            m_iTimer = _pRW.savType(m_iTimer);
            // The logical state is stored as a uint, while m_Estado uses a byte.
            m_StLogAnt = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_StLogAnt);
            m_bUsado = _pRW.savType(m_bUsado);
        }
        return 0;
    }
    void GestionaOrdenCuraABicho(TOrdenUsuario pOrden)
    {
        // Own initiative is turned on even when the order is then ignored, which happens while in
        // ST_CURANDO or with no target.
        m_pComporUsuario.ActivaIniciativaPropia(true);
        if(m_Estado != TEstado.ST_CURANDO && pOrden.u.pBicho != null)
        {
            m_pBichoACurar = pOrden.u.pBicho;
            // Healing oneself skips walking, posture change and turning.
            if(m_pBichoACurar == m_pBicho)
            {
                PonEnEstado_Curando();
            }
            else
            {
                // Moves in the logical state best suited for moving, running when the mode is
                // CORRE. A VeteABicho result of 0 means the walk started; any other result plays a
                // refusal and ends the action.
                CGestorEstadosLogicos.TEstadoLogico nEstLogMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                if(m_pComporUsuario.VeteABicho(m_pBichoACurar, 
                                        pOrden.m_Modo == TOrdenUsuario.Modo.Val.CORRE, 
                                        nEstLogMoverse, 
                                        TTipoUso.USO_APROXIMAR) == 0)
                {
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_Estado = TEstado.ST_YENDO_HASTA_BICHO;
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion();
                }
            }
        }
    }
    void GestionaOrdenCurateDesdeInventario(TOrdenUsuario pOrden)
    {
        // Here pOrden.u.pBicho is the kit a dose is taken from, while the character healed is
        // always the actor.
        if(pOrden.u.pBicho != null)
        {
            m_pBichoACurar = m_pBicho;
            m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_CURAN);
            // Life changes before the dose is taken, because taking the last dose can remove the
            // kit from the world.
            ModificaVidaPorLaCura(m_pBichoACurar); 
            
            CogeDosisDeBotiquin(pOrden.u.pBicho);

            m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_YA_NO_ESTAN_CURANDO);

            // ST_TODO_FINALIZADO makes IniciaDesactivacion skip all state cleanup.
            m_Estado = TEstado.ST_TODO_FINALIZADO;
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }
    void GestionaOrdenComeDesdeInventario()
    {
        // Eating targets the actor, and no item check is made before life is updated.
        m_pBichoACurar = m_pBicho; 
        m_pBicho.RecibeMensaje((int)TMensaje.MSG_TE_CURAN);
        ModificaVidaPorComer(m_pBichoACurar);
        m_pBicho.RecibeMensaje((int)TMensaje.MSG_TE_YA_NO_ESTAN_CURANDO);
        m_Estado = TEstado.ST_TODO_FINALIZADO;
        IniciaDesactivacion();
    }
    void Run_YendoHastaBicho()
    {
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion();
            } 
            break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {             
                // On arrival, a non-normal posture is saved and the character first stands up via
                // ST_LEVANTANDOSE; in normal posture it turns toward the target directly.
                if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    m_StLogAnt = m_pBicho.GetGEL().GetEstadoLogico();
                    m_Estado = TEstado.ST_LEVANTANDOSE;
                    m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                }
                else
                {
                    PonEnEstado_GirandoParaCurar();
                }
            }
            break;
        }
    }
    void Run_Curando()
    {
        // The timer is still decremented after completion, but CuradoCumplido has already moved
        // the state out of ST_CURANDO.
        if(m_iTimer<=0)
        {
            m_bUsado = true;
            CuradoCumplido(m_pBichoACurar);
        }
        m_iTimer--;
    }
    void Run_GirandoParaCurar()
    {
        // Any non-executing movement status ends the turn, including failure; targets curable over
        // time crouch first.
        if(m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            if(m_pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
                PonEnEstado_Acuclillandose();
            else
                PonEnEstado_Curando();
        }
    }
    void PonEnEstado_GirandoParaCurar()
    {
        // Faces the target's position; with no target the action ends.
        if(m_pBichoACurar != null)
        {
            m_pComporUsuario.EncaraHaciaPosicion(m_pBichoACurar.GetpDescPos());
            m_Estado = TEstado.ST_GIRANDO_PARA_CURAR;
        }
        else
        {
            IniciaDesactivacion();
        }
    }
    void PonEnEstado_Curando()
    {
        // A dose is taken and the heal message sent before the sequence is chosen; if the needed
        // sequence is missing, CuradoCumplido runs at once instead of a timed heal.
        CBicho pB = BuscaBotiquin();
        if(pB == null)
        {
            IniciaDesactivacion();
            return;
        }
        if(pB != null)
        {
            CogeDosisDeBotiquin(pB);
            m_pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_CURAN);
            if(m_pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
            {
                if(m_pBicho.Anim_TieneSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_CURADO))
                {
                    m_pComporUsuario.PonSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_CURADO);
                    m_Estado = TEstado.ST_CURANDO;
                    // Fixed duration here, while the two branches below time by their own sequence
                    // length.
                    m_iTimer = TIEMPO_CURANDO;
                }
                else 
                {
                    CuradoCumplido(m_pBichoACurar);
                }
            }
            else
            {
                // Healing another character and healing oneself use different sequences.
                if(m_pBicho != m_pBichoACurar)
                {
                    if(m_pBicho.Anim_TieneSecuencia((uint)TAnim.SdS_CURA_A_OTRO))
                    {
                        m_pComporUsuario.PonSecuencia((uint)TAnim.SdS_CURA_A_OTRO);
                        m_Estado = TEstado.ST_CURANDO;
                        m_iTimer = m_pBicho.Anim_GetLongitudSecuencia((uint)TAnim.SdS_CURA_A_OTRO);
                    }
                    else 
                    {
                        CuradoCumplido(m_pBichoACurar);
                    }
                }
                else
                {
                    if(m_pBicho.Anim_TieneSecuencia((uint)TAnim.SdS_SE_CURA_A_SI_MISMO))
                    {
                        m_pComporUsuario.PonSecuencia((uint)TAnim.SdS_SE_CURA_A_SI_MISMO);
                        m_Estado = TEstado.ST_CURANDO;
                        m_iTimer = m_pBicho.Anim_GetLongitudSecuencia((uint)TAnim.SdS_SE_CURA_A_SI_MISMO);
                    }
                    else 
                    {
                        CuradoCumplido(m_pBichoACurar);
                    }
                }
            }
        }
    }
    void PonEnEstado_Acuclillandose()
    {
        // A character without the crouch sequence goes straight to healing.
        if(m_pBicho.Anim_TieneSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_B))
        {
            m_pComporUsuario.PonSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_B);
            m_Estado = TEstado.ST_ACUCLILLANDOSE;
        }
        else PonEnEstado_Curando();
    }

    CBicho BuscaBotiquin()
    {
        CContenedor pCont = m_pBicho.GetContenedor();
        // Walks the container list until the first kit. The iterator advances after each test, but
        // pInfo keeps the match, so it still holds the kit when the loop ends; null is returned
        // when no kit is found, including for an empty list.
        m_TInfoBichoContenido_Iter.Set(pCont.GetListaBichosContenidos(), true);
        TInfoBichoContenido pInfo = null;
        bool bEncontrado = false;
        while(!m_TInfoBichoContenido_Iter.IsAtEnd && !bEncontrado)
        {
            pInfo = (TInfoBichoContenido)m_TInfoBichoContenido_Iter;
            bEncontrado = pInfo.pBicho.GetTipoBicho() == TipoBicho.TPB_BOTIQUIN;
            m_TInfoBichoContenido_Iter++;
        }
        m_TInfoBichoContenido_Iter.End();
        if(!bEncontrado) return null;
        return pInfo.pBicho;
    }

    void CuradoCumplido(CBicho pBichoACurar)
    {
        // Curable-over-time targets get their initial life back and, if the sequence exists, stand
        // up in ST_INCORPORANDOSE; other targets get the kit life update and the action ends. The
        // done sound plays in both cases.
        pBichoACurar.RecibeMensaje((int)TMensaje.MSG_TE_YA_NO_ESTAN_CURANDO);
        
        if(m_pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
        {
            m_pBichoACurar.SetVidaActual(pBichoACurar.GetVidaInicial());
            if(m_pBicho.Anim_TieneSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_INCORPORATE))
            {
                m_pComporUsuario.PonSecuencia((uint)TAnim.SdS_UNDIDO_ZURIEGA_INCORPORATE);
                m_Estado = TEstado.ST_INCORPORANDOSE;
            }
            else
            {
                m_pComporUsuario.QuitaSecuencia();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }

            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
        }
        else
        {
            ModificaVidaPorLaCura(m_pBichoACurar); 
            m_pComporUsuario.QuitaSecuencia();

            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }
    void DestruyeBotiquin(CBicho pBotiquin)
    {
        // Removes the kit from whichever container holds it, hides it and passes it to
        // SentenciaBicho on the world.
        pBotiquin.GetBichoContenedorEnElQueEsta().SacaDeInventario(pBotiquin);
        pBotiquin.SetPintable(false);
        Globals.g_pMundo.SentenciaBicho(pBotiquin);
    }
    void ModificaVidaPorLaCura(CBicho pBichoACurar)
    {
        // Curable-over-time targets are restored to initial life; others use the shared recovery
        // update with true, where eating passes false.
        if(pBichoACurar.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
        {
            pBichoACurar.SetVidaActual(pBichoACurar.GetVidaInicial());
        }
        else
        {
            m_pComporUsuario.ActualizaVidaTrasRecuperacionPorBotiquinOComida(pBichoACurar, true);
        }
    }
    void ModificaVidaPorComer(CBicho pBichoACurar)
    {
        // Life is updated on the actor; then one food can, if carried by pBichoACurar, is removed,
        // hidden and passed to SentenciaBicho.
        m_pComporUsuario.ActualizaVidaTrasRecuperacionPorBotiquinOComida(m_pBicho, false);
        
        CBicho pLata = pBichoACurar.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_LATA_COMIDA);
        if(pLata != null)
        {
            pBichoACurar.SacaDeInventario(pLata);
            pLata.SetPintable(false);
            Globals.g_pMundo.SentenciaBicho(pLata);
        }
    }
    void CogeDosisDeBotiquin(CBicho pBotiquin)
    {
        // The kit handles the dose message itself; if its count is at or below zero afterward, for
        // example 0, the kit is destroyed.
        pBotiquin.RecibeMensaje((int)TMensaje.MSG_TE_LES_COGEN_DOLIPRANE);
        if(((TInfoBotiquin)pBotiquin.GetInfoEspecial()).iCantDeDosis <= 0)
        {
            DestruyeBotiquin(pBotiquin);
        }
    }
    void LiberaVars()
    {}
    void BorraVars()
    {
        // m_iTimer is not reset here, because it is set each time ST_CURANDO is entered.
        m_Estado = TEstado.ST_INACTIVO;
        m_StLogAnt = CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO;
        m_pBichoACurar = null;
        m_bUsado = false;
    }
}
