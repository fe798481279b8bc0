/// <summary>
/// Player action that changes a character's posture (stand, crouch, lie down, crouch/stand toggle)
/// through its movement manager, and ends when the change is done or has failed. The user
/// counterpart of CASCambiarPostura.
/// </summary>
public class CAUCambioPostura : CAcUsuario
{
    /// <summary>
    /// ST_NULO means idle; ST_CAMBIANDO_POSTURA lasts while the movement manager carries out the
    /// change. CompruebaEstasActiva reports this action active only in the second state.
    /// </summary>
    enum TEstado { ST_NULO, ST_CAMBIANDO_POSTURA };

    TEstado m_Estado;
    /// <summary>
    /// The posture being changed to. It is forced at once if the action is deactivated mid-change,
    /// and it is saved with the state.
    /// </summary>
    CGestorEstadosLogicos.TEstadoLogico m_EstadoAlQueCambia;

    public CAUCambioPostura()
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
        // Resets the state before base.Init, so a re-initialised action starts idle with standing
        // as its target.
        BorraVars();
        base.Init(pMsb);
        return IsOk() ? 0 : 1;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        // Runs on every tick, before and regardless of the posture state.
        base.Run_Herido();

        switch (m_Estado)
        {
            case TEstado.ST_CAMBIANDO_POSTURA:
                Run_CambiandoDePostura();
                break;
        }
    }

    /// <summary>
    /// The four posture verbs count as recognised even when IniciaCambio ignores them because a
    /// change is already running; any other verb returns false.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bReconocida = true;

        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_LEVANTATE:
                case TOrdenUsuario.Verbo.Val.V_PONTE_DEPIE:
                    IniciaCambio(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                    break;

                case TOrdenUsuario.Verbo.Val.V_AGACHATE:
                    IniciaCambio(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
                    break;

                case TOrdenUsuario.Verbo.Val.V_TUMBATE:
                    IniciaCambio(CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO);
                    break;

                // Example: with the crouch preference set, the toggle stands the character up
                // (EL_NORMAL); with it clear, it crouches.
                case TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA:
                    // Toggle: the crouch preference, not the current pose, decides.
                    if (m_pBicho.EstaPreferentementeAgachado())
                    {
                        IniciaCambio(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                    }
                    else
                    {
                        IniciaCambio(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
                    }
                    break;

                default:
                    bReconocida = false;
                    break;
            }
        }

        return bReconocida;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation by an order goes through the same verb handling as an order received while
        // active.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // If the movement is still running when deactivated, it is stopped and the target posture
        // is forced at once, so the character never ends halfway between postures.
        if (m_Estado == TEstado.ST_CAMBIANDO_POSTURA &&
            m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            m_pComporUsuario.Para();
            m_pComporUsuario.CambiaPosturaASaco(m_EstadoAlQueCambia);
        }

        // Undoes the ActivaIniciativaPropia(true) from IniciaCambio.
        m_pComporUsuario.ActivaIniciativaPropia(false);
        // Back to idle, so CompruebaEstasActiva turns false and CComporUsuario.Run stops running
        // this action.
        m_Estado = TEstado.ST_NULO;
    }

    public override bool CompruebaEstasActiva()
    {
        return (m_Estado != TEstado.ST_NULO);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        // Another action's order cannot switch this one off mid-change. Only a go-to order can,
        // through the check below.
        return false;
    }

    public override bool CompruebaPuedesSerDesactivadaPorGoto()
    {
        return true;
    }

    public override bool CompruebaPermitesTeletransporte()
    {
        return false;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_CAMBIO_POSTURA;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        if (m_Estado == TEstado.ST_CAMBIANDO_POSTURA)
        {
            // Lets the ally info show that a posture change is under way.
            pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_CAMBIANDO_DE_POSTURA);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // On load, the fields are reset before anything is read, so values the file lacks keep
            // their defaults.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state goes as a byte and the target as a uint; reading and writing must keep
            // this order.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_EstadoAlQueCambia = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoAlQueCambia);
        }

        return 0;
    }

    //---------------------------------------

    /// <summary>
    /// Every posture order is ignored while a change is still in progress.
    /// </summary>
    private void IniciaCambio(CGestorEstadosLogicos.TEstadoLogico EstadoNuevo)
    {
        if (m_Estado == TEstado.ST_CAMBIANDO_POSTURA)
        {
            return;
        }

        // Crouching and lying both set the crouch preference and standing clears it, so the next
        // toggle order reads the latest choice.
        if (EstadoNuevo == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
        {
            m_pBicho.QuitaFlagPreferentementeAgachado();
        }
        else
        {
            m_pBicho.PonFlagPreferentementeAgachado();
        }

        // The change is handed to the movement manager, whose execution state
        // Run_CambiandoDePostura polls on each tick.
        m_pComporUsuario.CambiaEstadoLogico(EstadoNuevo);
        m_pComporUsuario.ActivaIniciativaPropia(true);
        m_EstadoAlQueCambia = EstadoNuevo;
        m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
    }

    private void Run_CambiandoDePostura()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // Success plays the order-done sound before deactivating; failure deactivates
            // silently. While the manager is still running, neither case matches and the action
            // keeps waiting.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                IniciaDesactivacion();
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }

    private void LiberaVars()
    {
    }

    private void BorraVars()
    {
        m_Estado = TEstado.ST_NULO;
        m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
    }
}
