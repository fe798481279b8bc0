/// <summary>
/// Runs an order in which the character walks to a target, turns to face it and plays a stun or
/// push animation, then sends the target MENSAJE_ATONTAR with a duration from TablaInfo. Run moves
/// through E_YENDO, E_GIRANDO and E_ATONTANDO, and E_FRENANDO is used when a stop order arrives
/// while walking. The config keys EMPUJA and USANDO_BOTELLAS choose push sequences and whether each
/// hit needs and uses up a bottle. While the action runs, the bottle type is locked in the
/// inventory. If a strike is interrupted before its hit, the hit is still delivered on deactivation
/// or on a switch to a new target.
/// </summary>
public class CAUAtontar : CAcUsuario
{
    /// <summary>
    /// Sent to the enemy together with the stun duration looked up for this character.
    /// </summary>
    private const int MENSAJE_ATONTAR = 146;

    /// <summary>
    /// Flags written by RellenaInfoAliado: TPUE_ATONTAR always, the bottle flag in bottle mode, and
    /// the stealth flag while m_bComprometoMiSigilo is set.
    /// </summary>
    private const uint TPUE_ATONTAR = 32768u;
    private const uint TPUE_ATONTAR_CON_BOTELLAS = 65536u;
    private const uint TFG_COMPROMETO_MI_SIGILO = 536870912u;

    private eEstado m_uEstado;
    private CBicho m_pEnemigo;
    /// <summary>
    /// Guards a single hit per attempt; it is reset on each new order and on deactivation.
    /// </summary>
    private bool m_bYaHeGolpeado;
    private bool m_bEmpuja;
    /// <summary>
    /// True from a successful order start until deactivation.
    /// </summary>
    private bool m_bComprometoMiSigilo;
    private bool m_bConBotellas;
    /// <summary>
    /// TPB_NULL means no item is needed. Otherwise this is the type that is required, locked and
    /// used up per hit, and puedoAtontar can switch it from TPB_BOTELLA to TPB_BOTELLA_NARCOTIZADA.
    /// </summary>
    private TipoBicho m_TipoBichoAComprobar;
    
    public CAUAtontar()
    {
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// The config keys are read only when the base init returns 0, and both default to false.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        int iRet = base.Init(pMsb);
        if (iRet == 0)
        {
            m_bEmpuja = pMsb.FindKeyedBool("EMPUJA", false);
            m_bConBotellas = pMsb.FindKeyedBool("USANDO_BOTELLAS", false);
        }
        return iRet;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        base.Run();

        switch (m_uEstado)
        {
            case eEstado.E_YENDO:
                runYendo();
                break;

            case eEstado.E_FRENANDO:
                runFrenando();
                break;

            case eEstado.E_GIRANDO:
                runGirando();
                break;

            case eEstado.E_ATONTANDO:
                runAtontando();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRet = true;
        // A null order returns true without doing anything, because bRet starts as true.
        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                    ordenDejarDeIr(pOrdenUsuario);
                    break;

                case TOrdenUsuario.Verbo.Val.V_ATONTA:
                    // The required item is reset on every V_ATONTA order: no item normally, a
                    // plain bottle in bottle mode.
                    m_TipoBichoAComprobar = TipoBicho.TPB_NULL;
                    if (m_bConBotellas)
                    {
                        m_TipoBichoAComprobar = TipoBicho.TPB_BOTELLA;
                    }
                    ordenIrAAtontar(pOrdenUsuario);
                    break;

                default:
                    bRet = false;
                    break;
            }
        }

        return bRet;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// The sequence is always removed, and the reason argument is not used. A strike that had not
    /// yet hit lands here, showing its representative frames.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.QuitaSecuencia();
        if (!m_bYaHeGolpeado && m_uEstado == eEstado.E_ATONTANDO && m_pEnemigo != null)
        {
            m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
            GolpeaBicho();
        }

        // Unlocks the inventory type whose lock was taken in ordenIrAAtontar.
        if (m_TipoBichoAComprobar != TipoBicho.TPB_NULL)
        {
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_TipoBichoAComprobar, false);
        }

        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_pComporUsuario.Para();
        m_uEstado = eEstado.E_INACTIVO;
        m_pEnemigo = null;
        m_TipoBichoAComprobar = TipoBicho.TPB_NULL;
        m_bYaHeGolpeado = false;
        m_bComprometoMiSigilo = false;
    }

    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != eEstado.E_INACTIVO);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        // Refuses while the strike animation is playing.
        return (m_uEstado != eEstado.E_ATONTANDO);
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        
        pInfoAliado.FlagsPuedo.Set(TPUE_ATONTAR);
        if (m_bConBotellas == true)
        {
            pInfoAliado.FlagsPuedo.Set(TPUE_ATONTAR_CON_BOTELLAS);
            // Plain and narcotised bottles are counted separately.
            pInfoAliado.uNumBotellasNormales = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOTELLA);
            pInfoAliado.uNumBotellasNarcotizadas = m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA);
        }
        
        if(m_bComprometoMiSigilo)
        {
            pInfoAliado.FlagsGenerales.Set(TFG_COMPROMETO_MI_SIGILO);
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_ATONTAR;
    }

    /// <summary>
    /// The field order must match on read and write. The config flags are saved as well, so a
    /// loaded action keeps its Init settings.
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
            m_uEstado = (eEstado)_pRW.savType((byte)m_uEstado);
            m_bYaHeGolpeado = _pRW.savType(m_bYaHeGolpeado);
            m_pEnemigo = _pRW.savPtr(m_pEnemigo);
            m_TipoBichoAComprobar = (TipoBicho)_pRW.savType((byte)m_TipoBichoAComprobar);
            m_bEmpuja = _pRW.savType(m_bEmpuja);
            m_bConBotellas = _pRW.savType(m_bConBotellas);
            m_bComprometoMiSigilo = _pRW.savType(m_bComprometoMiSigilo);
        }

        return 0;
    }
    
    /// <summary>
    /// Chooses one of eight sequences from three conditions: the character crouching, the enemy
    /// down and the push mode. For example, a standing character, an enemy lying down and no push
    /// give SEC_ATONTAR_ENEMIGO_EN_TIERRA. The result is recomputed from both characters' current
    /// posture on every call.
    /// </summary>
    private uint GetSecuencia()
    {
        Sequence uRet = Sequence.NUM_INVALIDO_SECUENCIALOG;
        if (m_pBicho.EstaAgachado() == false)
        {
            if (EnemigoDebeSerAtontadoAbajo() == true)
            {
                if (m_bEmpuja == false)
                {
                    uRet = Sequence.SEC_ATONTAR_ENEMIGO_EN_TIERRA;
                }
                else
                {
                    uRet = Sequence.SEC_EMPUJAR_ENEMIGO_EN_TIERRA;
                }
            }
            else
            {
                if (m_bEmpuja == false)
                {
                    uRet = Sequence.SEC_ATONTAR;
                }
                else
                {
                    uRet = Sequence.SEC_EMPUJAR;
                }
            }
        }
        else
        {
            if (EnemigoDebeSerAtontadoAbajo() == true)
            {
                if (m_bEmpuja == true)
                {
                    uRet = Sequence.SEC_EMPUJAR_EN_TIERRA_A_EN_TIERRA;
                }
                else
                {
                    uRet = Sequence.SEC_ATONTAR_EN_TIERRA_A_EN_TIERRA;
                }
            }
            else
            {
                if (m_bEmpuja == true)
                {
                    uRet = Sequence.SEC_EMPUJAR_EN_TIERRA;
                }
                else
                {
                    uRet = Sequence.SEC_ATONTAR_EN_TIERRA;
                }
            }
        }
        
        return (uint)uRet;
    }

    private void runYendo()
    {
        // Arrival starts the turn, failure ends the action, and any other state keeps walking.
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                ordenGirar();
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    private void runGirando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // A finished turn starts the strike, and a failed turn ends the action.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                ordenAtontar();
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    private void runAtontando()
    {
        // Once the hit has landed, DeboAtontar returns false. The action then ends when the
        // character lacks the sequence or the animation stops running.
        if (DeboAtontar() == true)
        {
            GolpeaBicho();
        }
        else if (!m_pBicho.Anim_TieneSecuencia(GetSecuencia()) ||
                  m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    private void runFrenando()
    {
        // Any movement state other than running, including failure, ends the action.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    private void ordenIrAAtontar(TOrdenUsuario pOrdenUsuario)
    {
        // A repeated order against the same enemy during a strike is ignored. If the target
        // changes mid-strike before the hit, the pending hit is delivered to the old enemy first.
        if (m_uEstado != eEstado.E_ATONTANDO || m_pEnemigo != pOrdenUsuario.u.pBicho)
        {
            m_pComporUsuario.QuitaSecuencia();
            if(m_pEnemigo != null && m_uEstado == eEstado.E_ATONTANDO && m_bYaHeGolpeado == false)
            {
                m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
                GolpeaBicho();
                m_uEstado = eEstado.E_INACTIVO;
            }
            
            m_pEnemigo = pOrdenUsuario.u.pBicho;
            // puedoAtontar may switch the required type to narcotised bottles here, before that
            // type is locked below.
            if (puedoAtontar() == true)
            {
                bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE ? true : false;
                CGestorEstadosLogicos.TEstadoLogico uParaMover = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // A return of 0 is treated as the approach having started.
                if (m_pComporUsuario.VeteABicho(m_pEnemigo, bCorre, uParaMover, TTipoUso.USO_APROXIMAR) == 0)
                {
                    if (m_TipoBichoAComprobar != TipoBicho.TPB_NULL)
                    {
                        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_TipoBichoAComprobar, true);
                    }
                    
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    m_bYaHeGolpeado = false;
                    m_uEstado = eEstado.E_YENDO;
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_bComprometoMiSigilo = true;
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Stop orders matter only while walking. A character in EL_NORMAL brakes, and in any other
        // logical state the action ends at once.
        if (m_uEstado == eEstado.E_YENDO)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado = eEstado.E_FRENANDO;
                m_pComporUsuario.Frena();
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void ordenGirar()
    {
        if (puedoAtontar() == true)
        {
            // The facing comes from the x and y parts of the vector from the character to the
            // enemy; for example, self at (4,5) and enemy at (10,5) give (6,0).
            TVector3 DeltaV = new TVector3();
            GlobalMembers.SubVector(ref DeltaV, m_pEnemigo.GetPos(), m_pBicho.GetPos());
            TAngulo pAngulo = new TAngulo();
            pAngulo.SetFromVector(DeltaV.x, DeltaV.y);
            m_pComporUsuario.GiraSobreMundo(pAngulo);
            m_uEstado = eEstado.E_GIRANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void ordenAtontar()
    {
        if (puedoAtontar() == true)
        {
            m_pComporUsuario.PonSecuencia(GetSecuencia());
            m_uEstado = eEstado.E_ATONTANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Returns true if an enemy is set and either no item is needed or the container holds the
    /// required type. In bottle mode with 0 plain and 2 narcotised bottles, the required type
    /// becomes narcotised and the result is true.
    /// </summary>
    private bool puedoAtontar()
    {
        bool bRet = false;
        if (m_pEnemigo != null)
        {
            if (m_TipoBichoAComprobar != TipoBicho.TPB_NULL)
            {
                CContenedor pContenedor = m_pBicho.GetContenedor();
                if (pContenedor != null)
                {
                    if (pContenedor.CompruebaHayAlgunBichoDeTipo(m_TipoBichoAComprobar) == true)
                    {
                        bRet = true;
                    }
                    else if (m_TipoBichoAComprobar == TipoBicho.TPB_BOTELLA && pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_BOTELLA_NARCOTIZADA) == true)
                    {
                        m_TipoBichoAComprobar = TipoBicho.TPB_BOTELLA_NARCOTIZADA;
                        bRet = true;
                    }
                }
            }
            else
            {
                bRet = true;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Allows at most one hit per attempt. For a sequence with a time mark, the hit comes at the
    /// mark. Without one, the hit comes when the character lacks the sequence or the animation
    /// reports CUMPLIDO.
    /// </summary>
    private bool DeboAtontar()
    {
        bool bRet = false;
        if (m_bYaHeGolpeado == false)
        {
            if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()) == true)
            {
                bRet = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(), null);
            }
            else
            {
                bRet = !m_pBicho.Anim_TieneSecuencia(GetSecuencia()) || m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO;
            }
        }
        return bRet;
    }

    private void GolpeaBicho()
    {
        // The logical sound plays at the enemy's position but in the character's sector.
        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('A', 'T', 'N', 'T'), m_pEnemigo.GetPos(), m_pBicho.GetSector(), m_pBicho);
        m_pEnemigo.RecibeMensaje(MENSAJE_ATONTAR, new MsgTypeContainer(TablaInfo.FindTiempoAtontarPorBicho(m_pBicho)));

        // In bottle mode one item of the required type is removed and destroyed per hit, except
        // while either of the game's invulnerability flags is on.
        if (m_bConBotellas == true && Globals.g_pJuego.IsInvulnerable() == false && Globals.g_pJuego.IsInvulnerableProtas() == false)
        {
            CBicho pBotella = m_pBicho.BuscaBichoEnInventarioDeTipo(m_TipoBichoAComprobar);
            if (pBotella != null)
            {
                m_pBicho.SacaDeInventario(pBotella);
                pBotella.SetPintable(false);
                Globals.g_pMundo.SentenciaBicho(pBotella);
            }
        }
        m_bYaHeGolpeado = true;
    }

    /// <summary>
    /// The enemy counts as down when gagged, stunned, lying or crouching.
    /// </summary>
    private bool EnemigoDebeSerAtontadoAbajo()
    {
        bool bRet = false;
        if (m_pEnemigo.EstaAmordazado() || m_pEnemigo.EstaAtontado())
        {
            bRet = true;
        }
        else
        {
            CGestorEstadosLogicos.TEstadoLogico uEstado = m_pEnemigo.GetGEL().GetEstadoLogico();
            if (uEstado == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO ||
                uEstado == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
            {
                bRet = true;
            }
        }
        return bRet;
    }

    private void BorraVars()
    {
        m_uEstado = eEstado.E_INACTIVO;
        m_pEnemigo = null;
        m_TipoBichoAComprobar = TipoBicho.TPB_NULL;
        m_bYaHeGolpeado = false;
        m_bEmpuja = false;
        m_bConBotellas = false;
        m_bComprometoMiSigilo = false;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Stored as a byte by Serialise, so the value order is part of the save format.
    /// </summary>
    private enum eEstado
    {
        E_INACTIVO,
        E_YENDO,
        E_GIRANDO,
        E_ATONTANDO,
        E_FRENANDO
    }
}
