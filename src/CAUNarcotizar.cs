/// <summary>
/// Drives a character through drugging a bottle, dog food or a bottle crate with narcotic pills
/// from its own inventory. A user order either sends the character to the target, or applies the
/// drug at once when two creatures are paired from the inventory. After an approach, Run steps a
/// state machine each tick: walk, face the target, crouch (only when upright), play the drugging
/// sequence, then stand up. Narcotiza applies the effect and spends a pill. Every state-machine
/// path checks m_bNarcotizado first, so one activation applies it at most once. IniciaDesactivacion
/// ends the action and clears all state through BorraVars.
/// </summary>
public class CAUNarcotizar : CAcUsuario
{
    /// <summary>
    /// States in the order an approach moves through them; INACTIVO is the only one
    /// CompruebaEstasActiva reports as inactive.
    /// </summary>
    enum TEstado
    {
        INACTIVO,
        YENDO_A_BICHO,
        ENCARANDOSE_A_BICHO,
        AGACHANDOSE_A_NARCOTIZAR,
        NARCOTIZANDO,
        LEVANTANDOSE_TRAS_NARCOTIZAR,
    };

    /// <summary>
    /// Target taken from the current order; PuedoNarcotizar fails while it is null, and BorraVars
    /// clears it on every deactivation.
    /// </summary>
    CBicho m_pBichoANarcotizar;
    TEstado m_Estado;
    /// <summary>
    /// Set by Narcotiza and checked before every later call, so the timed mark, the end of the
    /// sequence and an interruption cannot each spend a pill for the same activation.
    /// </summary>
    bool m_bNarcotizado;

    public CAUNarcotizar() : base()
    {
        BorraVars();
    }

    public override void End()
    {
        // Releases, ends the base, then clears the fields so a reused object starts inactive with
        // no target.
        if (IsOk())
        {
            LiberaVars();
            base.End();
            BorraVars();
        }
    }

    public override int Init(CMsb pMsb)
    {
        BorraVars(); // por si acaso es Deserializado
        return base.Init(pMsb);
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        // INACTIVO falls to the default branch, so an idle action only runs the base logic.
        switch (m_Estado)
        {
            case TEstado.YENDO_A_BICHO:
                Run_YendoABicho();
                break;
            case TEstado.ENCARANDOSE_A_BICHO:
                Run_EncarandoseABicho();
                break;
            case TEstado.AGACHANDOSE_A_NARCOTIZAR:
                Run_AgachandoseANarcotizar();
                break;
            case TEstado.NARCOTIZANDO:
                Run_Narcotizando();
                break;
            case TEstado.LEVANTANDOSE_TRAS_NARCOTIZAR:
                Run_LevantandoseTrasNarcotizar();
                break;
            default: break;
        }
        base.Run();
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns false for any other verb so the caller can see it was not handled here.
        bool bRet = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_NARCOTIZA_A_BICHO:
                GestionaOrdenNarcotizar(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO:
                GestionaOrdenNarcotizarDesdeInventario(pOrdenUsuario);
                // Para que la interfaz de inventario no se cierre del todo
                Globals.g_pInventario.GetInterfazInventario().DesbloqueaInterfaz();
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                // Uses the default FIN_ACCION reason, so a pending effect is dropped rather than
                // applied.
                IniciaDesactivacion();
                break;
            default:
                bRet = false;
                break;
        };
        return bRet;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation goes through the same handling as a later order.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo= TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.Para();
        // Only an interruption (any reason but FIN_ACCION) removes the playing sequence and may
        // apply a pending effect; a normal finish or a failure from the Run steps skips this.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pComporUsuario.QuitaSecuencia();
            // Applies the drug now if the character was already crouching or drugging when cut
            // off, so the half-played sequence still has an effect.
            if ((m_Estado == TEstado.AGACHANDOSE_A_NARCOTIZAR || m_Estado == TEstado.NARCOTIZANDO) && !m_bNarcotizado && PuedoNarcotizar())
            {
                Narcotiza(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS), m_pBichoANarcotizar);
                m_pComporUsuario.ActivaFramesRepresentativos(343);
            }
        }
        m_pComporUsuario.ActivaIniciativaPropia(false);
        // Resets state, target and flag, so the next order starts from INACTIVO.
        BorraVars();
    }

    public override bool CompruebaEstasActiva()
    {
        // Any state other than INACTIVO counts as active.
        return m_Estado != TEstado.INACTIVO;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_NARCOTIZAR;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // The narcotic is looked up before the null check on pInfoAliado, so the lookup happens
        // even when there is nothing to fill.
        CBicho pNarcotico = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS);
        if (pInfoAliado != null)
        {
            // Set whenever pInfoAliado is given, even if no narcotic is carried.
            pInfoAliado.FlagsPuedo.Set(1048576u);
            if (pNarcotico != null)
            {
                TInfoNarcoticos pInfo = (TInfoNarcoticos)pNarcotico.GetInfoEspecial();
                if (pInfo != null)
                {
                    pInfoAliado.uNumPastillasNarcoticos = (uint)pInfo.iNumPastillas;
                    // With 3 pills the count is 3 and the carry flag is set; with 0 pills the
                    // count is 0 and the flag stays clear.
                    if (pInfo.iNumPastillas > 0)
                    {
                        pInfoAliado.FlagsLleva.SetFlagNum(55u);
                    }
                }
            }
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // On load, clear first so fields the stream does not fill keep their defaults.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            // The state is stored as a byte; the order state, target pointer, flag must be the
            // same when saving and loading.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_pBichoANarcotizar = _pRW.savPtr(m_pBichoANarcotizar);
            m_bNarcotizado = _pRW.savType(m_bNarcotizado);
        }
        return 0;
    }

    /// <summary>
    /// Waits for the approach; arrival turns the character toward the target's position. A failed
    /// move, or a target that can no longer be drugged, ends with FIN_ACCION, so nothing is
    /// applied.
    /// </summary>
    void Run_YendoABicho()
    {
        if (PuedoNarcotizar())
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    m_pComporUsuario.EncaraHaciaPosicion(m_pBichoANarcotizar.GetpDescPos());
                    m_Estado = TEstado.ENCARANDOSE_A_BICHO;
                    break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    IniciaDesactivacion();
                    break;
                default: break;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    void Run_EncarandoseABicho()
    {
        if (PuedoNarcotizar())
        {
            // Waits until turning stops. An upright character (EL_NORMAL) crouches with sequence
            // 74 first; in any other logical state it starts sequence 343 directly.
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    m_pComporUsuario.PonSecuencia(74);
                    m_Estado = TEstado.AGACHANDOSE_A_NARCOTIZAR;
                }
                else
                {
                    m_pComporUsuario.PonSecuencia(343);
                    m_Estado = TEstado.NARCOTIZANDO;
                }
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    void Run_AgachandoseANarcotizar()
    {
        if (PuedoNarcotizar())
        {
            // Moves on to the drugging sequence once the crouch animation stops executing.
            if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
            {
                m_pComporUsuario.PonSecuencia(343);
                m_Estado = TEstado.NARCOTIZANDO;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    void Run_Narcotizando()
    {
        switch (m_pComporUsuario.GetEstadoAnim())
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
                // While the sequence plays, the effect is applied when it reaches its time mark,
                // and only if the sequence has one.
                if (!m_bNarcotizado && m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(343) && m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(343))
                {
                    if (PuedoNarcotizar())
                    {
                        Narcotiza(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS), m_pBichoANarcotizar);
                    }
                    else
                    {
                        IniciaDesactivacion();
                    }
                }
                break;
            default:
                // When the animation stops without the mark having fired, the effect is applied
                // here instead; if the target is no longer valid bOk becomes false and the action
                // ends.
                bool bOk = true;
                if (!m_bNarcotizado)
                {
                    if (PuedoNarcotizar())
                    {
                        Narcotiza(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS), m_pBichoANarcotizar);
                    }
                    else
                    {
                        bOk = false;
                    }
                }
                // Stands up with sequence 342 only when still in EL_NORMAL; otherwise the action
                // ends here.
                if (bOk && m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    m_pComporUsuario.PonSecuencia(342);
                    m_Estado = TEstado.LEVANTANDOSE_TRAS_NARCOTIZAR;
                }
                else
                {
                    IniciaDesactivacion();
                }
                break;
        }
    }

    void Run_LevantandoseTrasNarcotizar()
    {
        // The action ends as soon as the stand-up animation stops.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    void GestionaOrdenNarcotizar(TOrdenUsuario pOrdenUsuario)
    {
        // A new order that arrives mid-crouch or mid-drug first finishes the drug on the old
        // target, then switches to the new one.
        if (m_Estado == TEstado.AGACHANDOSE_A_NARCOTIZAR || m_Estado == TEstado.NARCOTIZANDO)
        {
            // Es que tenían inventario abierto
            if (!m_bNarcotizado && PuedoNarcotizar())
            {
                Narcotiza(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS), m_pBichoANarcotizar);
            }
        }
        m_pBichoANarcotizar = pOrdenUsuario.u.pBicho;
        if (PuedoNarcotizar())
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);
            {
                // Como esto surge del user, no de la menteat, hay que hacer esto aqui
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_NARCOTICOS, true);
            }
            // Runs only for Modo CORRE; any other mode walks.
            bool bCorro = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE) ? true : false;
            CGestorEstadosLogicos.TEstadoLogico LogicoProcede = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            // Zero means the approach started; any other value plays the refusal sound and ends
            // the action.
            if (m_pComporUsuario.VeteABicho(m_pBichoANarcotizar, bCorro, LogicoProcede, TTipoUso.USO_APROXIMAR) == 0)
            {
                m_Estado = TEstado.YENDO_A_BICHO;
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }

    void GestionaOrdenNarcotizarDesdeInventario(TOrdenUsuario pOrdenUsuario)
    {
        CBicho pNarcs = null;
        CBicho pVictima = null;
        // The pair may come in either order: whichever creature is TPB_NARCOTICOS is the drug and
        // the other is the victim. If both are narcotics the first is taken.
        CBicho pPrim = pOrdenUsuario.u.InfoDobleBicho.pPrimerBicho;
        CBicho pSegu = pOrdenUsuario.u.InfoDobleBicho.pSegundoBicho;
        if (pPrim != null && pSegu != null)
        {
            if (pPrim.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS)
            {
                pNarcs = pPrim;
                pVictima = pSegu;
            }
            else if (pSegu.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS)
            {
                pNarcs = pSegu;
                pVictima = pPrim;
            }
            if (pNarcs != null && pVictima != null)
            {
                m_pBichoANarcotizar = pVictima;
                // PuedoNarcotizar checks that the character carries some narcotic and that the
                // victim is a valid kind. The drug used is still pNarcs from the order.
                if (PuedoNarcotizar())
                {
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    TipoBicho TipoVictima = pVictima.GetTipoBicho();
                    // The drug is applied at once, with no approach or animation, and the state is
                    // left as it was.
                    switch (TipoVictima)
                    {
                        case TipoBicho.TPB_BOTELLA:
                        case TipoBicho.TPB_COMIDA_PERRO:
                        case TipoBicho.TPB_CAJADEBOTELLAS:
                            Narcotiza(pNarcs, pVictima);
                            break;
                        default: break;
                    }
                }
            }
        }
        // TRAMPA: Si es mi ordem, desbloqueo la interfaz para que me puedan hacer cosas.
        if (Globals.g_pInfoJuegoParticular.GetMiIdParticular() == pOrdenUsuario.IdMaquina)
        {
            Globals.g_pInventario.GetInterfazInventario().DesbloqueaInterfaz();
        }
    }

    void Narcotiza(CBicho pNarcotico, CBicho pBichoANarcotizar)
    {
        // Needs both the narcotic's special info and a target. With a null narcotic or target
        // nothing is applied, but m_bNarcotizado is still set, so that attempt ends.
        TInfoNarcoticos pInfo = null;
        if (pNarcotico != null)
        {
            pInfo = (TInfoNarcoticos)pNarcotico.GetInfoEspecial();
        }
        if (pInfo != null && pBichoANarcotizar != null)
        {
            if (!Globals.g_pJuego.IsInvulnerable())
            {
                // In invulnerable mode the count does not drop, so the narcotic is never removed
                // while it still has pills.
                pInfo.iNumPastillas--;
            }
            pBichoANarcotizar.RecibeMensaje((int)TMensaje.MSG_EFECTO_NARCOTICO, null);
            if (pBichoANarcotizar.GetTipoBicho() == TipoBicho.TPB_CAJADEBOTELLAS)
            {
                TInfoNarcoticos pInfoNarcs = (TInfoNarcoticos)pNarcotico.GetInfoEspecial();
                if (pInfoNarcs != null)
                {
                    pInfoNarcs.bCajaBotellasYaNarcotizada = true;
                }
            }
            // With 1 pill the count drops to 0 and the item is taken out of its container, hidden
            // and handed to the world to be sentenced. A narcotic outside any container is left in
            // place.
            if (pInfo.iNumPastillas <= 0)
            {
                CBicho pCont = pNarcotico.GetBichoContenedorEnElQueEsta();
                if (pCont != null)
                {
                    pCont.SacaDeInventario(pNarcotico);
                    pNarcotico.SetPintable(false);
                    Globals.g_pMundo.SentenciaBicho(pNarcotico);
                }
            }
        }
        m_bNarcotizado = true;
    }

    /// <summary>
    /// True only with a target, some narcotic carried, and a target that is a bottle, dog food, or
    /// a crate whose info is not marked bNarcotizada; any other kind returns false.
    /// </summary>
    bool PuedoNarcotizar()
    {
        bool bRet = false;
        if (m_pBichoANarcotizar != null && m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_NARCOTICOS))
        {
            switch (m_pBichoANarcotizar.GetTipoBicho())
            {
                case TipoBicho.TPB_BOTELLA:
                case TipoBicho.TPB_COMIDA_PERRO:
                    bRet = true;
                    break;
                case TipoBicho.TPB_CAJADEBOTELLAS:
                    TInfoCajaDeBotellas pInfo = (TInfoCajaDeBotellas)m_pBichoANarcotizar.GetInfoEspecial();
                    if (!pInfo.bNarcotizada)
                    {
                        bRet = true;
                    }
                    break;
                default: break;
            }
        }
        return bRet;
    }


    /// <summary>
    /// Shared reset used by the constructor, Init, End, loading and every deactivation.
    /// </summary>
    void BorraVars()
    {
        m_Estado = TEstado.INACTIVO;
        m_pBichoANarcotizar = null;
        m_bNarcotizado = false;
    }

    void LiberaVars()
    {
        // Nada que liberar
    }

} // CAUNarcotizar
