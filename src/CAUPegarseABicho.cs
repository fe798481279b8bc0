/// <summary>
/// Makes a character approach a target creature and stick behind it, and from there, or straight
/// from a click order, open the target's inventory to steal. Run steps the states: approach, stand
/// up if not upright, stay stuck, steal. In every state but stealing, each tick checks that the
/// target is set, alive and not being examined, and ends the action otherwise. PonEstadoPegado sets
/// visibility flag 25, tells the target, follows it and tells the motor not to push it.
/// IniciaDesactivacion undoes these once the approach phase is over and clears the target. A
/// message that the character was seen stuck ends the action on the next tick.
/// </summary>
public class CAUPegarseABicho : CAcUsuario
{
    enum TEstado
    {
        INACTIVA,
        PEGANDOSE,
        LEVANTANDOSE,
        PEGADO,
        ROBANDO,
    };

    /// <summary>
    /// INACTIVA is the only state CompruebaEstasActiva reports as inactive; ROBANDO is entered only
    /// through GestionaOrdenRoba.
    /// </summary>
    TEstado m_Estado;
    CBicho m_pBichoObjetivo;
    /// <summary>
    /// Set only by MSG_TE_HE_VISTO_PEGADO_A_CULO_DE_ALEMAN and read by RunPegado.
    /// </summary>
    bool m_bMeHanVistoPegadoACuloDeAleman;

    /// <summary>
    /// The constructor leaves the fields unset; Init clears them.
    /// </summary>
    public CAUPegarseABicho() : base()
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
        // The base runs before the target check, unlike the other user actions that step their
        // state first.
        base.Run();
        // ROBANDO skips the check because GestionaOrdenRoba marks the target as examined, which
        // would otherwise fail PuedoPegarmeABicho and end the theft at once.
        if (m_Estado != TEstado.ROBANDO && !PuedoPegarmeABicho())
        {
            IniciaDesactivacion();
            return;
        }

        switch (m_Estado)
        {
            case TEstado.PEGANDOSE:
                RunPegandose();
                break;
            case TEstado.LEVANTANDOSE:
                RunLevantandose();
                break;
            case TEstado.PEGADO:
                RunPegado();
                break;
            case TEstado.ROBANDO:
                // Stealing waits here until V_DEJA_DE_EXAMINAR ends it.
                break;
            default: break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRet = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_PEGATE_A_BICHO:
                GestionaOrdenPegateABicho(pOrdenUsuario.u.pBicho);
                break;
            case TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_BICHO:
                GestionaOrdenDespegateDeBicho();
                break;
            case TOrdenUsuario.Verbo.Val.V_ROBA:
                // Sin necesidad de pegarnos. Esta orden surge de las ordenes de click.
                if (m_pBichoObjetivo == null)
                {
                    m_pBichoObjetivo = pOrdenUsuario.u.pBicho;
                }
                GestionaOrdenRoba();
                break;
            // Clears the examining flags set by the theft on the target and on the character,
            // confirms, and ends the action.
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR:
                if (m_pBichoObjetivo != null)
                {
                    m_pBichoObjetivo.QuitaFlagEstanExaminandolo();
                    if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO))
                    {
                        m_pBicho.QuitaFlagEstanExaminandolo();
                    }
                }
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                IniciaDesactivacion();
                break;
            default:
                bRet = false;
                break;
        };
        return bRet;
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool bRet = true;
        TMensaje iMensajeId = (TMensaje)iMensaje;
        switch (iMensajeId)
        {
            case TMensaje.MSG_TE_HE_VISTO_PEGADO_A_CULO_DE_ALEMAN:
                m_bMeHanVistoPegadoACuloDeAleman = true;
                break;
            default:
                bRet = false;
                break;
        }
        // Returns true if this class or the base handled the message; unknown messages go on to
        // the base.
        return bRet || base.RecibeMensaje(iMensaje, objParam);
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo= TMotivoDesactivacion.FIN_ACCION)
    {
        m_pComporUsuario.Para();
        // Skipped during PEGANDOSE, where the target has not yet been told; in later states the
        // visibility flag is cleared and the target is told the character has left.
        if (m_Estado != TEstado.PEGANDOSE && m_pBichoObjetivo != null)
        {
            m_pBicho.GetFlagsVisibilidad().Clear(25);
            m_pBichoObjetivo.RecibeMensaje((int)TMensaje.MSG_A_TI_PEGADO_SE_ME_HA_IDO_DE_ENCIMA, m_pBicho);
            if (m_pBichoObjetivo.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO))
            {
                m_pBichoObjetivo.QuitaFlagEstanExaminandolo();
            }
            if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_ESTAN_EXAMINANDOLO))
            {
                m_pBicho.QuitaFlagEstanExaminandolo();
            }
        }
        // These resets happen whatever the state, so the action always ends inactive with no
        // target and no no-push partner.
        m_pBichoObjetivo = null;
        m_Estado = TEstado.INACTIVA;
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_pBicho.GetMotor().SetNoEmpujarA(null);
    }

    public override bool CompruebaEstasActiva()
    {
        return m_Estado != TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_PEGARSE_A_BICHO;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // The target is reported only while stuck, not while approaching, standing up or stealing.
        if (m_Estado == TEstado.PEGADO)
        {
            pInfoAliado.pBichoAlQueEstaPegado = m_pBichoObjetivo;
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
            m_pBichoObjetivo = _pRW.savPtr(m_pBichoObjetivo);
            m_bMeHanVistoPegadoACuloDeAleman = _pRW.savType(m_bMeHanVistoPegadoACuloDeAleman);
        }
        return 0;
    }

    void RunPegandose()
    {
        // While moving, the action ends if the target starts being examined. On arrival it
        // switches to EL_NORMAL and waits in LEVANTANDOSE when not upright, or sticks right away
        // when already upright. Paused, failed or any other status ends it.
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
        case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            if (m_pBichoObjetivo.EstanExaminandolo())
            {
                IniciaDesactivacion();
            }
            break;
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                m_Estado = TEstado.LEVANTANDOSE;
            }
            else
            {
                PonEstadoPegado();
            }
            break;
        case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            IniciaDesactivacion();
            break;
        default:
            IniciaDesactivacion();
            break;
        }
    }

    void RunLevantandose()
    {
        // Sticks once the change to EL_NORMAL stops executing.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            PonEstadoPegado();
        }
    }

    void RunPegado()
    {
        if (m_bMeHanVistoPegadoACuloDeAleman)
        {
            IniciaDesactivacion();
            // Cleared after the teardown because IniciaDesactivacion does not reset this flag.
            m_bMeHanVistoPegadoACuloDeAleman = false;
        }
        else
        {
            // Following must stay in progress. If it ends for any reason, or the target becomes
            // examined, the action ends.
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                    if (m_pBichoObjetivo.EstanExaminandolo())
                    {
                        IniciaDesactivacion();
                    }
                    break;
                default:
                    IniciaDesactivacion();
                    break;
            }
        }
    }

    /// <summary>
    /// Sets visibility flag 25, tells the target, starts following, and tells the motor not to push
    /// the target. IniciaDesactivacion undoes the flag, the message and the no-push.
    /// </summary>
    void PonEstadoPegado()
    {
        m_pBicho.GetFlagsVisibilidad().Set(25);
        m_pBichoObjetivo.RecibeMensaje((int)TMensaje.MSG_TE_HE_PEGADO_CONTIGO, m_pBicho);
        m_pComporUsuario.PegateAlCuloDe(m_pBichoObjetivo);
        m_pBicho.GetMotor().SetNoEmpujarA(m_pBichoObjetivo);
        m_Estado = TEstado.PEGADO;
    }

    void GestionaOrdenPegateABicho(CBicho pBicho)
    {
        // Tears down a previous target before taking the new one.
        if (m_Estado != TEstado.INACTIVA)
        {
            IniciaDesactivacion();
        }
        PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        m_pBichoObjetivo = pBicho;
        // The approach result is not checked here; RunPegandose reacts to the movement status on
        // the next tick.
        m_pComporUsuario.VeteABicho(m_pBichoObjetivo, false, m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse(), TTipoUso.USO_APROXIMAR);
        m_pComporUsuario.ActivaIniciativaPropia(true);
        m_Estado = TEstado.PEGANDOSE;
    }

    void GestionaOrdenDespegateDeBicho()
    {
        PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
        IniciaDesactivacion();
    }

    void GestionaOrdenRoba()
    {
        // Only when the interface lets this character open an inventory are both creatures marked
        // as examined and the inventory requested.
        if (Globals.g_pJuego.GetSupraInterfaz().BichoPuedeHacerQueSurgaInventario(m_pBicho))
        {
            m_pBicho.PonFlagEstanExaminandolo();
            m_pBichoObjetivo.PonFlagEstanExaminandolo();
            Globals.g_pJuego.GetSupraInterfaz().PeticionIrAInventario(m_pBicho, m_pBichoObjetivo);
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            m_Estado = TEstado.ROBANDO;
        }
        else
        {
            // If the character was idle, the target taken from the click is dropped. If it was
            // already stuck, it stays stuck on the same target.
            if (m_Estado == TEstado.INACTIVA)
            {
                m_pBichoObjetivo = null;
            }
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    void BorraVars()
    {
        m_pBichoObjetivo = null;
        m_Estado = TEstado.INACTIVA;
        m_bMeHanVistoPegadoACuloDeAleman = false;
    }

    void LiberaVars()
    {
        // Nada que liberar
    }

    bool PuedoPegarmeABicho()
    {
        // The target must be set, not dead or dying, and not currently examined; Run ends the
        // action when this fails outside ROBANDO.
        return (m_pBichoObjetivo != null) && !m_pBichoObjetivo.EstaMuertoOMuriendo() && !m_pBichoObjetivo.EstanExaminandolo();
    }

} // CAUPegarseABicho
