/// <summary>
/// Sends a character to a target object that holds prisoners and frees them, through a state
/// machine advanced on each Run call. An accepted order asks the movement controller to approach
/// the target (E_YENDO). When the approach completes, the character turns to face the target
/// (E_GIRANDO). When the turn completes, the target receives MSG_JAULA_BAMBU_LIBERAR_PRISIONERO and
/// a release animation plays (E_LIBERANDO). puedoLiberarChusmas is rechecked at each step, and any
/// failed move, turn or check ends the action through IniciaDesactivacion, which stops the
/// character and clears the stored target.
/// </summary>
public class CAULiberarChusmas : CAcUsuario
{
    private enum eEstado
    {
        E_INACTIVO,
        E_YENDO,
        E_GIRANDO,
        E_LIBERANDO
    }

    /// <summary>
    /// Holds an eEstado value as an int for serialisation; the action counts as active whenever
    /// this is not E_INACTIVO.
    /// </summary>
    private int m_uEstado;
    /// <summary>
    /// Target taken from the order; Serialise saves it as a pointer, and it is set to null whenever
    /// the action resets.
    /// </summary>
    private CBicho m_pChusmas;

    //------------------------------------------------------------------------

    public CAULiberarChusmas()
    {
    }

    //------------------------------------------------------------------------

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();

            base.End();
        }
    }

    //------------------------------------------------------------------------

    public override int Init(CMsb pMsb)
    {
        BorraVars();

        return (base.Init(pMsb));
    }

    //------------------------------------------------------------------------

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return (base.Attach(pBicho, pComporUsuario));
    }

    //------------------------------------------------------------------------

    public override void Run()
    {
        base.Run();

        // Each state polls a controller: movement for E_YENDO and E_GIRANDO, animation for
        // E_LIBERANDO.
        switch ((eEstado)m_uEstado)
        {
            case eEstado.E_YENDO: runYendo(); break;
            case eEstado.E_GIRANDO: runGirando(); break;
            case eEstado.E_LIBERANDO: runLiberando(); break;
            default: break;
        }
    }

    //------------------------------------------------------------------------

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bResult = true;

        // A null order matches no verb, and the method returns true without acting.
        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_LIBERACHUSMA: { ordenIrALiberarChusmas(pOrdenUsuario); break; }
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: { ordenDejarDeIr(pOrdenUsuario); break; }
                // Other verbs return false, so the caller knows the order was not handled here.
                default: { bResult = false; break; }
            }
        }

        return bResult;
    }

    //------------------------------------------------------------------------

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //------------------------------------------------------------------------

    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Only an interrupted deactivation removes the current sequence; a normal FIN_ACCION end
        // leaves it as it is.
        if (motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();

        // Initiative is handed back unless the character is crouching.
        if (!m_pBicho.EstaAgachado())
            m_pComporUsuario.ActivaIniciativaPropia(false);

        m_pComporUsuario.Para();

        BorraVars();
    }

    //------------------------------------------------------------------------

    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != ((int)eEstado.E_INACTIVO));
    }

    //------------------------------------------------------------------------

    public override bool CompruebaPuedesSerDesactivada()
    {
        // Unlike the throwing actions, freeing may be interrupted in any state, including
        // mid-animation.
        return (true);
    }

    //------------------------------------------------------------------------

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // After the base data, the bit set below is raised on every call, whatever the state or
        // target.
        base.RellenaInfoAliado(pInfoAliado);

        // Puedo, siempre si es un Bicho con contenedor y PUEDE_LIBERARSE_DE_CHUSMAS
        pInfoAliado.FlagsPuedo.Set(1); //FLAG_PUEDO_ANIM_LIBERAR_CHUSMA

    }

    //------------------------------------------------------------------------

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LIBERAR_CHUSMA;
    }

    //------------------------------------------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        // Reading starts from a reset so a failed IsOk leaves the action idle; the state is
        // written before the target and must be read in the same order.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_pChusmas = _pRW.savPtr(m_pChusmas);
        }

        return (0);
    }

    /////////
    // PRIVATE

    //------------------------------------------------------------------------

    private void runYendo()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // Arrival triggers the turn toward the target; a failed approach ends the action.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenGirar(); break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
            default: break;
        }
    }

    //------------------------------------------------------------------------

    private void runGirando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            // Once the character faces the target the release starts; a failed turn ends the
            // action.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenLiberarChusmas(); break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
            default: break;
        }
    }

    //------------------------------------------------------------------------

    private void runLiberando()
    {
        // Any animation state other than executing counts as the end of the release.
        if (m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }

    //------------------------------------------------------------------------

    private void ordenIrALiberarChusmas(TOrdenUsuario pOrdenUsuario)
    {
        bool bRecienempezado = false;

        // Kept so that a repeated order for the same target can be told apart from an order for a
        // new target.
        CBicho pOldChusmas = m_pChusmas;  // Guardamos valor anterior del puntero a los chusmas

        // Copiamos los parámetros de la orden
        m_pChusmas = pOrdenUsuario.u.pBicho;

        // The check uses the new target, since m_pChusmas was overwritten just above; an invalid
        // target ends the action, which also clears the target.
        if (puedoLiberarChusmas() == true)
        {
            // Comprobamos si la orden es igual que una orden que estamos realizando ya
            if ((m_uEstado == ((int)eEstado.E_LIBERANDO)) && (pOldChusmas != null))
            {
                // Example: while in E_LIBERANDO on target A, a new order for A sets
                // bRecienempezado and nothing restarts, so the release animation carries on; an
                // order for target B removes the sequence and sends the character walking to B.
                if (pOldChusmas != m_pChusmas)
                {
                    // Si son distintos los chusmas, reiniciamos la animacion
                    m_pComporUsuario.QuitaSecuencia();
                }
                else
                {
                    bRecienempezado = true;
                }
            }

            // Se empieza, buscando la posición
            if (bRecienempezado == false)
            {
                bool bCorre = false;
                // Only the CORRE mode makes the character run; every other mode walks.
                if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
                    bCorre = true;

                CGestorEstadosLogicos.TEstadoLogico EstadoLogicoMasAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

                // A return of 0 means the approach was accepted; any other value plays the
                // negation and deactivates.
                if (m_pComporUsuario.VeteABicho(m_pChusmas, bCorre, EstadoLogicoMasAdecuado, TTipoUso.USO_APROXIMAR) == 0)
                {
                    // Activamos la iniciativa, para que no se le pueda ordenar nada más
                    m_pComporUsuario.ActivaIniciativaPropia(true);

                    m_uEstado = ((int)eEstado.E_YENDO);

                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion();
                }
            }
        }
        else
        { // Algo ha ido mal
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }

    //------------------------------------------------------------------------

    private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        IniciaDesactivacion();
    }

    //------------------------------------------------------------------------

    private void ordenGirar()
    {
        if (puedoLiberarChusmas() == true)
        {
            TVector3 Vector = new TVector3();
            // Direction from the character to the target; only its x and y components are used to
            // build the heading angle.
            GlobalMembers.SubVector(ref Vector, m_pChusmas.GetPos(), m_pBicho.GetPos()); // Vector      = chusmas - pos del bicho
            TAngulo Angulo = new TAngulo();
            Angulo.SetFromVector((float)Vector.x, (float)Vector.y);
            // Whether the turn completes or fails is picked up on later Run calls by runGirando.
            m_pComporUsuario.GiraSobreMundo(Angulo);

            m_uEstado = ((int)eEstado.E_GIRANDO);
        }
        else
        { // Algo ha ido mal
            IniciaDesactivacion();
        }
    }

    //------------------------------------------------------------------------

    private void ordenLiberarChusmas()
    {
        // Rechecked because the target's prisoner flag may have changed while the character was
        // walking or turning.
        if (puedoLiberarChusmas() == true)
        {
            // Le mandamos el mensaje al objeto de los chusmas de que le estan liberando
            m_pChusmas.RecibeMensaje((int)TMensaje.MSG_JAULA_BAMBU_LIBERAR_PRISIONERO, null);

            // Started after the message, so runLiberando waits on this animation before finishing.
            m_pComporUsuario.PonSecuencia((uint)TAnimacionTotalNino.ANIM_NINO_QUITACHUSMAS);

            m_uEstado = ((int)eEstado.E_LIBERANDO);
        }
        else
        { // Algo ha ido mal
            IniciaDesactivacion();
        }
    }

    //------------------------------------------------------------------------
    // PREDICADOS

    //------------------------------------------------------------------------

    private bool puedoLiberarChusmas()
    {
        bool bResult = false;

        // No target means no release; otherwise the answer is the target's
        // FL_CUR_ALIADO_CHUSMA_PRISIONERO cursor flag.
        if ((m_pChusmas != null))
        {
            // Comprobamos que tenga una multitud de chusmas encima
            bResult = m_pChusmas.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_ALIADO_CHUSMA_PRISIONERO);
        }

        return bResult;
    }

    //------------------------------------------------------------------------

    void BorraVars()
    {
        m_uEstado = (int)eEstado.E_INACTIVO;
        m_pChusmas = null;
    }

    //------------------------------------------------------------------------

    void LiberaVars()
    {
    }

}
