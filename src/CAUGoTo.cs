// ################################################ CLASE CAUGoTo ######################################

public class CAUGoTo : CAcUsuario
{
    // TIPOS
    enum TEstado { INACTIVA, YENDO, FRENANDO, AVANZANDO_POR_PAD }
    
    // VARIABLES
    TEstado m_uEstado;
    /// <summary>
    /// Heartbeat for pad steering: set each time an advance-by-pad order arrives and cleared by
    /// every Run in AVANZANDO_POR_PAD, so a Run that finds it already false means no order came
    /// since the previous Run.
    /// </summary>
    bool m_bAvanzandoPorPad;

    // CONSTRUCTORAS
    
    // Constructora
    public CAUGoTo ()	{}

    // ----------------------------------------------------------------
    public override void End()
    {
        // Teardown runs only for an instance whose base initialisation succeeded; otherwise End
        // does nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    // INICIALIZACION
    public override int Init(CMsb pMsb)
    {
        // State is reset before base initialisation so the action reads as inactive even when Init
        // returns 1 for a failed base.
        BorraVars();

        base.Init(pMsb);

        if (!IsOk()) return 1;

        return 0;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        // Attaching to a character clears any state left from earlier use before the base attach
        // runs.
        BorraVars();
        return base.Attach(pBicho, pComporUsuario);
    }

    // ----------------------------------------------------------------
    public override void Run()
    {
        base.Run();

        // INACTIVA has no case, so an inactive action only runs the base step.
        switch (m_uEstado)
        {
            case TEstado.YENDO: Run_Yendo(); break;
            case TEstado.FRENANDO: Run_Frenando(); break;
            case TEstado.AVANZANDO_POR_PAD: Run_AvanzandoPorPad(); break;
        }
    }

    // ORDENES
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // A null order counts as handled; only an unrecognised verb returns false.
        bool bRes = true;

        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO: GestionaOrdenVeteAPunto(pOrdenUsuario); break;
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR: GestionaOrdenDejarDeIr(pOrdenUsuario); break;
                case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD: GestionaOrdenAvanzarSegunPad(pOrdenUsuario); break;
                default: bRes = false; break;
            }
        }

        return bRes;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Movement is stopped before own initiative is dropped; Motivo is not consulted, so every
        // reason ends the action the same way.
        m_pComporUsuario.Para();
        m_uEstado = TEstado.INACTIVA;
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_bAvanzandoPorPad = false;
    }

    // GUERY
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_GOTO;
    }

    // SAVE/LOAD
    public override int Serialise(ISavRW _pRW)
    {
	    // When loading, fields are cleared first so nothing from the live state survives if the
	    // base leaves the object not ok. The same calls both write and read, so the field order
	    // below is the save layout and must stay identical for both directions.
	    if (_pRW.IsReading())
		    BorraVars();
	    base.Serialise(_pRW);

	    // Recuperamos el estado
	    if (IsOk())
	    {
            // The state travels as a byte; the enum has four values, so it fits.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_bAvanzandoPorPad = _pRW.savType(m_bAvanzandoPorPad);
	    }
	    return 0;
    }
    
    void Run_Yendo()
    {
        // Any other movement status, such as still executing, keeps YENDO for the next Run.
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // Reaching the target inside a sector marked for pedestrian auto-transfer moves
                // the character through it before the action ends.
                if (m_pBicho.GetSector().EsAutoTransferPeatones())
                {
                    AutotransferBicho();
                }
                IniciaDesactivacion();
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(); break;
        }

    }
    void Run_Frenando()
    {
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: 
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: 
                IniciaDesactivacion(); 
                break;
        }
    }

    void Run_AvanzandoPorPad()
    {
        // Example: an order sets the flag and the next Run clears it; if the Run after that comes
        // with no order in between, it finds the flag false and deactivates.
        if (!m_bAvanzandoPorPad)
        {
            IniciaDesactivacion();
        }
        else
        {
            // Recibimos un mensaje por cada run que no quedemos junto a un muro
            // De esta forma si seguimos en este estado, desactivamos por dejar de recibir mensajes
            m_bAvanzandoPorPad = false;
        }
    }

    void GestionaOrdenVeteAPunto(TOrdenUsuario pOrdenUsuario)
    {
        m_pComporUsuario.ActivaIniciativaPropia(true);

        bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
        bool bValido = false;
        TSector ultimoSector = null;
        TVector3 posAux = pOrdenUsuario.u.Pos.Posicion;

        // An order without a sector cannot be routed, so it falls through to the rejection branch.
        if (pOrdenUsuario.u.Pos.pSector != null)
        {
            CGestorEstadosLogicos.TEstadoLogico ELidoneo;
            ELidoneo = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

            // When the ordered sector is not walkable for an ally, PuntoValidoMasCercano fills
            // ultimoSector and posAux with the nearest valid spot and movement goes there instead;
            // if none is found the order is rejected.
            if (!CSEC.SectorEsValido(pOrdenUsuario.u.Pos.pSector,m_pBicho, TTipoMovilidad.TMOV_ALIADO))
            {
                //lo busca cercano.
                if (CSEC.PuntoValidoMasCercano(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, m_pBicho, ref ultimoSector, ref posAux, TTipoMovilidad.TMOV_ALIADO))
                {
                    // VeteAPunto returns 0 when the route is accepted.
                    if (m_pComporUsuario.VeteAPunto(posAux, ultimoSector, bCorre, ELidoneo)==0)
                    {
                        bValido = true;
                    }
                }
            }
            else
            {
                if (m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, bCorre, ELidoneo) == 0)
                {
                    bValido = true;
                }
            }
        }

        if (bValido)
        {
            m_uEstado = TEstado.YENDO;
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_MOVIMIENTO);
        }
        else
        {
            // Only a running action is torn down; the negation sound plays in either case.
            if (m_uEstado != TEstado.INACTIVA)
                IniciaDesactivacion();

            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }
    void GestionaOrdenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // The stop order matters only while walking to the point; in FRENANDO, AVANZANDO_POR_PAD
        // or INACTIVA it is ignored but still reported as handled.
        if (m_uEstado == TEstado.YENDO)
        {
            // In the normal logical state the character brakes and the action waits in FRENANDO
            // for the brake to finish; in any other logical state it stops at once.
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pComporUsuario.Frena();
                m_uEstado = TEstado.FRENANDO;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }
    void GestionaOrdenAvanzarSegunPad(TOrdenUsuario pOrdenUsuario)
    {
        // A point route in progress is cancelled before the motor is driven directly by the pad
        // angle.
        if (m_uEstado == TEstado.YENDO || m_uEstado == TEstado.FRENANDO)
        {
            m_pComporUsuario.Para();
        }

        // Activamos nuestro estado
        m_pComporUsuario.ActivaIniciativaPropia(true);

        // Pedimos que el Motor avance
        bool isCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
        // The speed limit depends on the character and on whether the order asks to run.
        float velocidadMaxima = Misc.CompruebaVelocidadBuscadorSegunBicho(m_pBicho, isCorre);
        m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, velocidadMaxima, isCorre);

        // Activamos un check, por si en el siguiente run no se ha renovado la orden, desactivar el estado
        m_bAvanzandoPorPad = true;

        m_uEstado = TEstado.AVANZANDO_POR_PAD;
    }

    void AutotransferBicho()
    {
        // Position and camera angle are captured before the motor transfers the character, so the
        // camera handler can compare the old view with the new placement; capturing after
        // Autotransfer would pass the new position as the previous one.
        TDescriptorPosicion posAnterior = m_pBicho.GetDescPos_INSTANCE();
        // The current sector is recorded as the last one passed before the transfer changes it.
        m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
        TAngulo anguloAnterior = Misc.GetGiroVisorActual();
        m_pBicho.GetMotor().Autotransfer();
        Misc.GestionaCamaraAlAutotransferir(m_pBicho, posAnterior, anguloAnterior);
    }

    /// <summary>
    /// Puts the action in the inactive state; called from Init, Attach and before loading.
    /// </summary>
    void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_bAvanzandoPorPad = false;
    }
    void LiberaVars()
    {
    }

}
