
/// <summary>
/// Takes the attached creature to a vehicle named by a user order and puts it inside. A
/// V_MONTA_VEHICULO order starts an approach through the ally script with USO_VEHICULO and sets
/// YENDO_A_MONTAR. Run then goes through LEVANTANDOSE_PARA_MONTAR when the creature arrives
/// crouched, and reaches DENTRO_VEHICULO once GetUsaHab().Entrar accepts the creature.
/// DENTRO_VEHICULO has no work per tick, so the activity stays active until IniciaDesactivacion
/// runs, for example on V_DEJA_DE_IR.
/// </summary>
public class CASEntrarEnVehiculo : CAcScript
{
    enum eEstado { INACTIVO, YENDO_A_MONTAR, LEVANTANDOSE_PARA_MONTAR, DENTRO_VEHICULO };

    eEstado			m_uEstado;
    /// <summary>
    /// Vehicle of the current order; it is saved as a pointer and cleared by BorraVars.
    /// </summary>
    CBicho		    m_pVehiculo;

    public CASEntrarEnVehiculo()
    {}
    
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
        BorraVars();
        
        return base.Init(pMsb);
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }
    
    public override void Run()
    {
        base.Run();
        
        switch (m_uEstado)
        {
            case eEstado.YENDO_A_MONTAR:
                Run_YendoAMontar();
                break;
            
            case eEstado.LEVANTANDOSE_PARA_MONTAR:
                Run_LevantandoseParaMontar();
                break;
                
            case eEstado.DENTRO_VEHICULO:
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool reconocida = true;
        
        if (pOrdenUsuario != null)
        {
            TOrdenUsuario.Verbo.Val verbo = pOrdenUsuario.m_Verbo;
        
            switch (verbo)
            {
                // Cancels at any stage, including after boarding, through the same reset used on
                // failure.
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                    IniciaDesactivacion();
                    break;
                
                case TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO:
                    GestionaOrdenMontarVehiculo(pOrdenUsuario);
                    break;
                    
                default:
                    reconocida = false;
                    break;
            }
        }

        return(reconocida); 
    }
        
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
        
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        if (motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pAliadoScript.QuitaSecuencia();
        }

       m_pAliadoScript.Para();
       BorraVars();
    }
                                      
    public override bool CompruebaEstasActiva()
        { return (m_uEstado != eEstado.INACTIVO); }
       
    public override bool CompruebaPuedesSerDesactivada()
        { return true; }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
        {}
    
      
    public override IdAS.Val GetId()
        { return(IdAS.Val.ID_AS_ENTRAR_EN_VEHICULO); }  

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado		= (eEstado)_pRW.savType((byte)m_uEstado);
            m_pVehiculo     = _pRW.savPtr(m_pVehiculo);
        }

        return Base.RET_OK;
    }
    //---------------------------------------
    
    void GestionaOrdenMontarVehiculo(TOrdenUsuario _pOrdenUsuario)
    {
        // The vehicle is assigned before it is checked; a null or dead vehicle deactivates without
        // a sound, and IniciaDesactivacion clears the field again.
        m_pVehiculo = _pOrdenUsuario.u.pBicho;
        
        if(m_pVehiculo != null && !m_pVehiculo.EstaMuerto())
        {
            bool bCorriendo = (_pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

            CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

            int iError = m_pAliadoScript.VeteABicho(m_pVehiculo, bCorriendo, EstadoLogico, TTipoUso.USO_VEHICULO);
            
            if (iError == Base.RET_OK)
            {
                Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_uEstado = eEstado.YENDO_A_MONTAR;
            }
            else
            {
                // On any result other than RET_OK, the negation sound plays before the activity
                // deactivates.
                Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion();
            }
        }
        else
            IniciaDesactivacion();
    }
    
    void Run_YendoAMontar()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();
    
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// A crouched arrival first asks for EL_NORMAL and waits; boarding then happens on
				// a later tick from Run_LevantandoseParaMontar.
				if(!m_pBicho.EstaAgachado())
                {
                    EntraEnVehiculo();
                }
                else
                {
					m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					
                    m_uEstado = eEstado.LEVANTANDOSE_PARA_MONTAR;
                }
                break;
                
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }
    void Run_LevantandoseParaMontar()
    {
        // Boards only once the stand-up movement reports STE_CUMPLIDO and the vehicle is still
        // alive; otherwise this method does nothing and is checked again on the next Run.
        if (m_pAliadoScript.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO && 
            m_pVehiculo != null && !m_pVehiculo.EstaMuerto())
        {
            EntraEnVehiculo();
        }
    }
    
    void EntraEnVehiculo()
    {
        if (m_pVehiculo != null)
        {
            m_pVehiculo.GetHabitaculo();

            // When Entrar returns false the state is left unchanged, so Run calls this again on
            // later ticks while the movement still reports STE_CUMPLIDO.
            if (m_pBicho.GetUsaHab().Entrar(m_pVehiculo, false) == true)
            {
                // Once the creature is inside, the ally script is stopped, and DENTRO_VEHICULO
                // then has no work per tick.
                m_pAliadoScript.Para();
                m_uEstado = eEstado.DENTRO_VEHICULO;
            }
        }
        else
            IniciaDesactivacion();
    }
        
    void BorraVars()
    {
        m_uEstado 	 		= eEstado.INACTIVO; 
        m_pVehiculo			= null;
    }
    
    void LiberaVars()
    {}
};
