/// <summary>
/// Runs a user-ordered action in which the controlled creature walks to a whisky creature, puts it
/// on its own tow and later drops it again. A take order stores the target, checks that it is free
/// and takeable, and starts movement. While the state is YENDO_A_COGER_A_WHISKY, Run polls the
/// movement result on each tick: it grabs the whisky on success and ends the action on failure or
/// when the whisky stops being free. m_uEstado and m_pWhisky are the shared state and are
/// serialised after the base class, in a fixed order. Deactivation with FIN_ACCION drops a carried
/// whisky, while a successful pickup ends the action with another reason so the whisky stays
/// carried.
/// </summary>
public class CAULlevarWhisky : CAcUsuario
{
    /// <summary>
    /// YENDO_A_COGER_A_WHISKY is the only active state. After a pickup the state goes back to
    /// INACTIVA while m_pWhisky still holds the carried creature.
    /// </summary>
    private TEstado m_uEstado;

    /// <summary>
    /// Set by a take order and kept after pickup so that a later drop or stop order can release it.
    /// Only SueltaAWhisky and BorraVars clear it, so it is not cleared when a pickup attempt fails.
    /// </summary>
    private CBicho m_pWhisky = null;

    /// <summary>
    /// The carrier's animation node is switched on in CogeAWhisky and off in SueltaAWhisky.
    /// </summary>
    const string NODO_WHISKY = "whisky";

    enum TEstado
    {
        INACTIVA,
        YENDO_A_COGER_A_WHISKY
    }


    public CAULlevarWhisky()
    {
    }

    public override void End()
    {
        // LiberaVars and base.End run only when IsOk succeeds; otherwise End does nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override int Init(CMsb pMsb)
    {
        // State is reset before base.Init, so it is clean even when base initialisation fails. The
        // method then returns 1 on failure and 0 on success.
        BorraVars();
        base.Init(pMsb);

        if (!IsOk())
        {
            return 1;
        }

        return 0;
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        // Reattaching starts the action inactive with no target.
        BorraVars();
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        base.Run();

        // INACTIVA has no per-tick work.
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_COGER_A_WHISKY: Run_YendoACogerAWhisky(); break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns true for the three handled verbs and false for any other verb.
        bool bRet = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY: GestionaOrdenCogerAWhisky(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_SUELTA_A_WHISKY: GestionaOrdenSoltarAWhisky(pOrdenUsuario); break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
            default: bRet = false; break;
        }

        return bRet;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation by order only forwards to RecibeOrdenUsuario, and its result is discarded.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        if (Motivo == TMotivoDesactivacion.FIN_ACCION)
        {
            // The whisky is dropped only if it is still on this creature's tow; a target that was
            // only being approached is left where it is.
            if (m_pWhisky != null)
            {
                if (m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pWhisky))
                {
                    SueltaAWhisky();
                }
            }
        }
        // Movement stops for every reason, and own initiative is switched off unless the creature
        // is crouching.
        m_pComporUsuario.Para();

        if (!m_pBicho.EstaAgachado())
        {
            m_pComporUsuario.ActivaIniciativaPropia(false);
        }

        m_uEstado = TEstado.INACTIVA;
    }

    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada(){
        return true;
    }

	public override bool CompruebaPermitesTeletransporte()
	{
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        if (m_pWhisky != null)
        {
            // A carried whisky sets flag number 60 in FlagsLleva; otherwise the same value that
            // PuedoCogerAWhisky tests is set in FlagsPuedeCoger.
            if (m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pWhisky))
            {
                pInfoAliado.FlagsLleva.SetFlagNum(60u);
            }
            else
            {
                pInfoAliado.FlagsPuedeCoger.Set(2097152u);
            }
        }
        else
        {
            pInfoAliado.FlagsPuedeCoger.Set(2097152u);
        }
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LLEVAR_WHISKY;
    }

    public override int Serialise(ISavRW _pRW)
    {
        //--- Siempre hay que leer y escribir en el mismo orden.
        if (_pRW.IsReading())
        {
            // When reading, fields are reset first, so they keep their defaults if the base
            // reports failure.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state is saved as a byte, followed by the whisky pointer; reading must follow
            // the same order.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pWhisky = _pRW.savPtr(m_pWhisky);

        }

        return 0;
    }



    //--- Funciones privadas/protegidas
    void GestionaOrdenCogerAWhisky(TOrdenUsuario pOrdenUsuario)
    {
        // The target is stored before the check, so it stays set even when the order is refused.
        m_pWhisky = pOrdenUsuario.u.pBicho;

        
        //el whisky esta libre?
        if (PuedoCogerAWhisky())
        {
            m_pComporUsuario.ActivaIniciativaPropia(true);

            bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            CGestorEstadosLogicos.TEstadoLogico uEstado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            // A zero return starts the walking state; any other value ends the action.
            if (m_pComporUsuario.VeteABicho(m_pWhisky, bCorre, uEstado, TTipoUso.USO_APROXIMAR) == 0)
            {
                m_uEstado = TEstado.YENDO_A_COGER_A_WHISKY;
            }
            else
            {
                //No podemos ir a ese bicho.
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            //El whisky no esta libre
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void GestionaOrdenSoltarAWhisky(TOrdenUsuario pOrdenUsuario)
    {
        if (m_pWhisky != null)
        {
            // The drop order is ignored unless the whisky is currently carried, and in that case
            // the action state is unchanged.
            if (m_pBicho.GetRemolque().CompruebaEstaSiendoLlevado(m_pWhisky))
            {
                SueltaAWhisky();
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    void Run_YendoACogerAWhisky()
    {
        CGestorMovimiento.TEstadoEjec uEstadoEjecMovimiento = m_pComporUsuario.GetEstadoMovimiento();

        // The check runs again on each tick, so if the whisky lands on any tow before arrival the
        // action aborts. Movement states other than CUMPLIDO and FALLADO keep waiting.
        if (PuedoCogerAWhisky())
        {
            switch (uEstadoEjecMovimiento)
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: CogeAWhisky(); break;
                case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
            }
        }
        else
        {
            //El whisky no está libre
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void CogeAWhisky()
    {
        if (m_pWhisky != null)
        {
            // A zero return means the whisky was inserted. The whisky then receives message 197
            // with the carrier as its argument.
            if (m_pBicho.GetRemolque().InsertaBicho_Ret(m_pWhisky) == 0)
            {
                m_pWhisky.RecibeMensaje(197, m_pBicho);
                m_pBicho.Anim_EnciendeNodo(NODO_WHISKY);
                // Any reason but FIN_ACCION ends the action and keeps the whisky on the tow.
                IniciaDesactivacion(TMotivoDesactivacion.MOTIVO_INTERNO_ACCION);
            }
            else
            {
                // The insert failed, so nothing is carried and FIN_ACCION drops nothing.
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }                
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    void SueltaAWhisky()
    {
        TVector3 vPosSoltado = TVector3.Zero;
        TSector pSectorSoltado = null;

        TDescriptorPosicion  pDPosRes = new TDescriptorPosicion();
		if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBicho,m_pWhisky,ref vPosSoltado, ref pSectorSoltado, TiposSuelta.SUELTA_EN_CAMINABLE, null, true))
		{
            pDPosRes.Posicion = vPosSoltado;
            pDPosRes.pSector = pSectorSoltado;
        }
        else
        {
            //Si explota, mejor soltarlo de quien lo lleva, por si se cayera de un puente por ejemplo.
            pDPosRes.Posicion = m_pBicho.GetPos();
            pDPosRes.pSector = m_pBicho.GetSector();
        }

        // The whisky leaves the tow at the chosen position in the carrier's escenario, and then
        // receives message 198 with no sender.
        m_pBicho.GetRemolque().SacaBichoEnPos(m_pWhisky, pDPosRes.Posicion, pDPosRes.pSector, m_pBicho.m_nEscenario);

        m_pWhisky.RecibeMensaje(198, null);

        // Clearing the pointer keeps a later FIN_ACCION deactivation from dropping the whisky a
        // second time.
        m_pWhisky = null;

        m_pBicho.Anim_ApagaNodo(NODO_WHISKY);

    }

    bool PuedoCogerAWhisky()
    {
        // Returns true only for a non-null whisky that is on no tow and has the takeable value set
        // in its cogible flags.
        bool bPuedoCogerlo = false;

        if (m_pWhisky != null)
        {
            //El whisky no tiene que estar siendo llevado ni por mi, ni por nadie
            if (m_pWhisky.GetBichoRemolqueEnElQueEsta() == null)
            {
                //No puedo coger un whisky que tiene un comportamiento pero que aun no ha sido cogido
                if (m_pWhisky.GetFlagsCogible().IsSet(2097152u))
                {
                    bPuedoCogerlo = true;
                }
            }
        }

        return bPuedoCogerlo;
    }

    void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_pWhisky = null;
    }

    /// <summary>
    /// Holds nothing to free; End still calls it before base.End.
    /// </summary>
    void LiberaVars()
    {
    }
};
