
/// <summary>
/// Changes the attached creature's posture on user orders and waits for the ally script to finish
/// the change. RecibeOrdenUsuario maps each posture verb to a target logical state and asks the
/// ally script to change to it. It also enables the creature's own initiative, sets or clears the
/// PreferentementeAgachado flag for some verbs, and records the target in m_EstadoAlQueCambia.
/// While ST_CAMBIANDO_POSTURA, Run polls the movement state. Completion or failure calls
/// IniciaDesactivacion, which switches the initiative off and returns to ST_NULO.
/// </summary>
public class CASCambiarPostura : CAcScript
{
    enum TEstado { ST_NULO, ST_CAMBIANDO_POSTURA };

    TEstado			m_Estado;
    /// <summary>
    /// Target posture of the change in progress; IniciaDesactivacion hands it to
    /// CambiaEstadoLogicoASaco if the change is cut short, so every verb branch sets it together
    /// with the state.
    /// </summary>
    CGestorEstadosLogicos.TEstadoLogico	m_EstadoAlQueCambia;
    
    public CASCambiarPostura()
    {
        // IsOk stays false until Init succeeds, so End does nothing on an instance that was never
        // initialized.
        m_bOk 		= false;
    }
         
    public override int Init(CMsb pMsb)
    {
        int iResult = base.Init(pMsb);

        if (iResult == Base.RET_OK)
        {
            // On success, End releases any earlier setup and clears m_bOk, then BorraVars resets
            // the state; m_bOk is set again just below from the base result.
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
            case TEstado.ST_CAMBIANDO_POSTURA:
                Run_CambiadoDePostura();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) 
    {
        bool bReconocida = true;
        
        // pOrdenUsuario is dereferenced without a null check, so callers must pass an order.
        TOrdenUsuario.Verbo.Val lastVerbo = pOrdenUsuario.m_Verbo;
        
        switch (lastVerbo)
        {
            case TOrdenUsuario.Verbo.Val.V_LEVANTATE:
            case TOrdenUsuario.Verbo.Val.V_PONTE_DEPIE:
                // Every posture verb is ignored while a change is running, yet the order is still
                // reported as recognized; only verbs without a case return false.
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                    m_pBicho.ActivaIniciativaPropia(true);
                    m_pBicho.QuitaFlagPreferentementeAgachado();
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
                }
                break;

            case TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    // Toggle: a creature flagged PreferentementeAgachado goes to EL_NORMAL and
                    // loses the flag; otherwise it goes to EL_AGACHADO and gains the flag.
                    if (m_pBicho.EstaPreferentementeAgachado())
                    {
                        m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                        m_pBicho.ActivaIniciativaPropia(true);
                        m_pBicho.QuitaFlagPreferentementeAgachado();
                        m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                        m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
                    }
                    else
                    {
                        m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
                        m_pBicho.ActivaIniciativaPropia(true);
                        m_pBicho.PonFlagPreferentementeAgachado();
                        m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                        m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
                    }
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_ARRODILLATE:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    // Kneeling, like V_PARAPETATE_ABAJO, leaves the PreferentementeAgachado flag
                    // as it was.
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO);
                    m_pBicho.ActivaIniciativaPropia(true);
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO;
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_PARAPETATE_ABAJO:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO);
                    m_pBicho.ActivaIniciativaPropia(true);
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO;
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_PARAPETATE_DE_PIE:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE);
                    m_pBicho.ActivaIniciativaPropia(true);
                    // EL_PARAPETADO_DE_PIE clears the flag as standing up does, while V_TUMBATE
                    // and V_AGACHATE set it.
                    m_pBicho.QuitaFlagPreferentementeAgachado();
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE;
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_TUMBATE:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO);
                    m_pBicho.ActivaIniciativaPropia(true);
                    m_pBicho.PonFlagPreferentementeAgachado();
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
                }
                break;
            case TOrdenUsuario.Verbo.Val.V_AGACHATE:
                if (m_Estado != TEstado.ST_CAMBIANDO_POSTURA)
                {
                    m_pAliadoScript.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
                    m_pBicho.ActivaIniciativaPropia(true);
                    m_pBicho.PonFlagPreferentementeAgachado();
                    m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
                    m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
                }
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
        // The movement is stopped and m_EstadoAlQueCambia passed to CambiaEstadoLogicoASaco only
        // while the movement is still STE_EJECUTANDO; a finished or failed change skips both
        // calls.
        if (m_pAliadoScript.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            m_pAliadoScript.Para();
            m_pAliadoScript.CambiaEstadoLogicoASaco(m_EstadoAlQueCambia);
        }

        // Unconditional, so every deactivation switches off the initiative that RecibeOrdenUsuario
        // enabled.
        m_pBicho.ActivaIniciativaPropia(false);
        m_Estado = TEstado.ST_NULO;
    }
                                      
    public override bool CompruebaEstasActiva()
        { return (m_Estado != TEstado.ST_NULO); }
       
    /// <summary>
    /// The activity refuses general deactivation, but the next method lets a goto deactivate it,
    /// and CompruebaPermitesTeletransporte answers false.
    /// </summary>
    public override bool CompruebaPuedesSerDesactivada()
        { return false; }

    public override bool CompruebaPuedesSerDesactivadaPorGoto()
        { return true; }   
      
    public override bool CompruebaPermitesTeletransporte()
        { return false; }

    public override IdAS.Val GetId()
        { return(IdAS.Val.ID_AS_CAMBIAR_POSTURA); }  

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        if (pInfoAliado != null)
        {
            // Sets FL_CAMBIANDO_DE_POSTURA only while a change is running; a null info is ignored.
            if ( m_Estado == TEstado.ST_CAMBIANDO_POSTURA )
                pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_CAMBIANDO_DE_POSTURA);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_Estado		    = (TEstado)_pRW.savType((byte)m_Estado);
            // The target posture is written as a uint while the state is written as a byte, so
            // reads must use the same widths and order.
            m_EstadoAlQueCambia = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_EstadoAlQueCambia);
        }

        return Base.RET_OK;
    }
    //---------------------------------------

    void Run_CambiadoDePostura()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();
    
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:		
            	    // Only a completed change plays TS_ORDEN_CUMPLIDA; STE_FALLADO deactivates
            	    // without a sound, and other movement states keep waiting.
            	    PlaySonidoESA(m_pBicho,TTiposSonidos.TS_ORDEN_CUMPLIDA);
                    IniciaDesactivacion();
                    break;
                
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
        // EL_NORMAL is the default target, the same value the standing-up verbs record.
        m_EstadoAlQueCambia = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
    } 

};
