
/// <summary>
/// Moves the attached creature on user orders, either along a route to a point or straight from a
/// pad angle. V_VETE_A_PUNTO checks the point with Misc.CalculaBuenDestino, starts the route and
/// sets ST_YENDO. Run polls the movement until it completes or fails, and on arrival auto-transfers
/// the creature in sectors marked for it. V_DEJA_DE_IR either brakes or stops at once, depending on
/// the logical state. V_AVANZA_SEGUN_PAD stops any route and drives the motor from the pad without
/// changing m_Estado. Deactivation stops the ally script, switches off the creature's initiative
/// and returns to ST_NULO.
/// </summary>
public class CASGoto : CAcScript
{
    enum TEstado { ST_NULO, ST_LEVANTANDOSE_PARA_IR, ST_YENDO, ST_FRENANDO, ST_AVANZANDO_POR_PAD };

    TEstado			m_Estado;
    bool			m_bAvanzandoPorPad;

    public CASGoto()
    {
        m_bOk 		= false;
    }
         
    public override int Init(CMsb pMsb)
    {
        int iResult = base.Init(pMsb);

        if (iResult == Base.RET_OK)
        {
            // On success, End releases earlier setup and clears m_bOk, BorraVars resets the state,
            // and m_bOk is then set from the base result.
            End();
            BorraVars();
        }

        m_bOk 		= (iResult == Base.RET_OK);

        return iResult;
    }
    
    public override void End()
    {
        if (IsOk()) 
        {
            LiberaVars();
            m_bOk 		= false;
        }
    }
    
    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach()
    {
        base.Detach();
    }
    
    public override void Run()
    {
        base.Run();
        
        switch (m_Estado)
        {
            case TEstado.ST_YENDO:
                Run_Yendo();
                break;
            case TEstado.ST_FRENANDO:
                Run_Frenando();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) 
    {
        bool bReconocida = true;

        // The order is dereferenced without a null check; verbs without a case return false.
        switch(pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
                GestionaVeteAPunto(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaDejaDeIr(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD:
                GestionaOrdenAvanzarSegunPad(pOrdenUsuario);
                break;
            default:
                bReconocida = false;
                break;
        }

        return(bReconocida);
    }
            
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
        
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        m_pAliadoScript.Para();
        m_pBicho.ActivaIniciativaPropia(false);
        m_Estado = TEstado.ST_NULO;
    }
                                      
    public override bool CompruebaEstasActiva()
        { return (m_Estado != TEstado.ST_NULO); }
       
    public override bool CompruebaPuedesSerDesactivada()
        { return true; }

    public override bool CompruebaPermitesTeletransporte()
        { return false; }    

    public override IdAS.Val GetId()
        { return(IdAS.Val.ID_AS_GOTO); }  

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state is stored as a byte, and a loaded instance resumes polling in Run from
            // this value alone.
            m_Estado		= (TEstado)_pRW.savType((byte)m_Estado);
        }

        return Base.RET_OK;
    }
    //---------------------------------------

    void Run_Yendo()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();
    
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:		
                // Arrival in a sector flagged EsAutoTransferPeatones runs AutotransferBicho before
                // deactivating; a failed route only deactivates.
                if (m_pBicho.GetSector().EsAutoTransferPeatones()) 
                    AutotransferBicho();
                IniciaDesactivacion();
                break;
                
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }
    
    void Run_Frenando()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();
    
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            // Braking ends on either outcome, and any other movement state keeps ST_FRENANDO for
            // the next tick.
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    IniciaDesactivacion();
                    break;
        }
    }
    
    void LiberaVars()
    {}
    
    void BorraVars()
    {
        m_Estado = TEstado.ST_NULO;
    } 
    
    void GestionaVeteAPunto(TOrdenUsuario pOrdenUsuario)
    {
        // A new point is accepted while idle or already moving, which re-targets the current
        // route; during ST_FRENANDO or any other state the order is ignored.
        if (m_Estado == TEstado.ST_YENDO || m_Estado == TEstado.ST_NULO)
        {
            TDescriptorPosicion descriptorDestino = new();

            // CalculaBuenDestino fills descriptorDestino with a position and a sector; when it
            // returns false, the order is refused with TS_NEGACION and the activity deactivates.
            if (Misc.CalculaBuenDestino(descriptorDestino, pOrdenUsuario.u.Pos, m_pBicho) == true)
            {
                bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

                CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

                TVector3 destino = descriptorDestino.Posicion;
                TSector sectorDestino = descriptorDestino.pSector; 

                m_pBicho.ActivaIniciativaPropia(true);
                m_pAliadoScript.VeteAPunto(destino, sectorDestino, bCorriendo, EstadoLogico);
                
                m_Estado = TEstado.ST_YENDO;

                PlaySonidoESA(m_pBicho,TTiposSonidos.TS_MOVIMIENTO);
            }
            else
            {
                PlaySonidoESA(m_pBicho,TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
    }
    
    void GestionaDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Acts only while following a route. In EL_NORMAL it brakes and waits in ST_FRENANDO for
        // Run_Frenando; in any other logical state it stops and deactivates at once.
        if (m_Estado == TEstado.ST_YENDO)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_Estado = TEstado.ST_FRENANDO;
                m_pAliadoScript.Frena();
            }
            else
            {
                m_pAliadoScript.Para();
                IniciaDesactivacion();
            }
        }
    }
    
    void GestionaOrdenAvanzarSegunPad(TOrdenUsuario pOrdenUsuario)
    {
        // A route or braking in progress is stopped first; this method never changes m_Estado.
        if (m_Estado == TEstado.ST_YENDO || m_Estado == TEstado.ST_FRENANDO)
        {
            m_pAliadoScript.Para();
        }

        // The motor mode follows the physical state: kneeling, FST_PARAPETADO_ALTO and
        // FST_VENTANA_ABAJO switch to SetModoAndar, lying switches to SetModoAgachado, and any
        // other state keeps its mode.
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ARRODILLADO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PARAPETADO_ALTO || 
            m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_VENTANA_ABAJO)
        {
            m_pBicho.GetMotor().SetModoAndar();
        }
        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO)
        {
            m_pBicho.GetMotor().SetModoAgachado();
        }

        m_pAliadoScript.ActivaIniciativaPropia(true);

        bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
        // The speed comes from the creature and the run flag, and is passed to AvanzaControlPad
        // together with the order's angle.
        float velocidadParaBuscador = Misc.CompruebaVelocidadBuscadorSegunBicho(m_pBicho, bCorriendo);

        m_pBicho.GetMotor().AvanzaControlPad(pOrdenUsuario.u.Angulo, velocidadParaBuscador, bCorriendo);
    }

    void AutotransferBicho()
    {
        // The position descriptor and visor angle are captured before Autotransfer so the camera
        // handler receives the values from before the transfer, and the current sector is recorded
        // as the last one passed.
        TDescriptorPosicion descriptorPasado = m_pBicho.GetDescPos_INSTANCE();
        m_pBicho.SetUltimoSectorAutoTransferPasado(m_pBicho.GetSector());
        TAngulo giroVisor = Misc.GetGiroVisorActual();

        m_pBicho.GetMotor().Autotransfer();
        
        Misc.GestionaCamaraAlAutotransferir(m_pBicho, descriptorPasado, giroVisor);
    }
};
