/*
 * Drives a unit through using a syringe on another unit. A user order picks the target, and Run
 * then steps a small state machine: walking to the target, turning to face it, playing an
 * injection sequence, plus a braking state for stop orders. The dose is delivered once, at a time
 * mark in the animation, by PriInyecta, which messages the target and takes one dose off the
 * syringe held in the unit's container. IniciaDesactivacion is the exit from every state: it
 * delivers a dose still pending, stops the movement and resets the fields through BorraVars.
 * Serialise saves and restores the state, the target and the delivered flag.
 */
using UnityEngine;

public class CAUUsarJeringuilla : CAcUsuario
{
	
	//==================================================================================================
    // Metodos Públicos
    //==================================================================================================
    public override void End()
    {
        // Fields are released and the base ended only when IsOk is true; otherwise End does
        // nothing.
        if(IsOk())
        {
            LiberaVars();

            base.End();
        }
    }
	// End.
    
	
	
	/////////////////////////////////////////
    /// Actualización inicial
    public override int Init( CMsb pMsb)
    {
        // Fields are reset to the inactive state before the base initialises, so the value
        // returned is simply the base's own result.
        BorraVars();

        return(base.Init(pMsb));
    } 
	// Init ()
    
    /// Enganchamos el motor de lógica de la IA al bicho que le pasemos...
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    
    /// Run de la habilidad
    public override void Run()
    {
        // The base update runs first each frame, then the state picks one step handler; E_INACTIVO
        // matches no case, so an idle ability does nothing here.
        base.Run();

        switch(m_uEstado)
        {
            case eEstado.E_YENDO:    runYendo(); break;
            case eEstado.E_GIRANDO:  runGirando(); break;
            case eEstado.E_INYECTANDO: runInyectando(); break;
            case eEstado.E_FRENANDO: runFrenando(); break;
        }
    } 

    /// Recibe una orden del usuario para que la procese
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool retorno = true;

        // A null order skips the switch with retorno still true, so it is reported as handled
        // though nothing happens; only an unknown verb returns false.
        if(pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA:
                {                
                    ordenUsaJeringuilla(pOrdenUsuario); 
                }
                break;

                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                {
                    ordenDejarDeIr(pOrdenUsuario);
                }
                break;

                default:
                {
                    retorno = false;
                }
                break;
            }
        }

        return(retorno);
    }
	// RecibeOrdenUsuario ( )


    public override bool RecibeMensaje( int iMensaje, object objParam)
    {
        bool retorno = true;

        TMensaje mensaje = (TMensaje)iMensaje;
        switch(mensaje)
        {
            case TMensaje.MSG_RECARGA_JERINGUILLA:
            {
                CompruebaYRecargaJeringuilla();
            }
            break;

            default:
            {
                retorno = false;
            }
            break;
        }

        // Because of short-circuit evaluation, the base is asked only when this class did not
        // handle the message; true means one of the two handled it.
        return(retorno || base.RecibeMensaje(iMensaje, objParam) );
    }

    // Se activa la AU por petición del usuario (en reposo, puede estar desactivada).
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation needs no extra setup: the order is handled exactly as if it came through
        // RecibeOrdenUsuario.
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    
    public override void IniciaDesactivacion( TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Leaving mid-injection before the time mark still delivers the dose and shows the
        // sequence's representative frames; the delivered flag keeps the dose from being applied
        // twice.
        if(m_uEstado == eEstado.E_INYECTANDO && !m_bHeInyectadoVeneno)
        {
            PriInyecta();
            m_pBicho.Anim_ActivaFramesRepresentativos((int)GetNumSec());
        }
        
        // After any use, the syringe is marked as not transferable by use, when the container
        // holds one.
        if(m_pBicho.GetContenedor() != null && m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA) != null)
            m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA).SetNoTransferiblePorUso(true);

        // Only a deactivation for a reason other than a finished action removes the playing
        // sequence; a normal end leaves it to run out.
        if(motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();
            
        // Own initiative is switched off only when the unit is standing; a crouched unit keeps its
        // current setting.
        if(!m_pBicho.EstaAgachado())
            m_pComporUsuario.ActivaIniciativaPropia(false);
            
        m_pComporUsuario.Para();

        // Clearing the fields last puts the state back to E_INACTIVO, which is what
        // CompruebaEstasActiva reads.
        BorraVars();
    }

    public override bool CompruebaEstasActiva()
    {
        return(m_uEstado != eEstado.E_INACTIVO);
    }

    /// Comprueba situaciones en las que no debemos desactivarte; por ejemplo, no te puedes desactivar si
    /// estás en medio de un proceso de marcaje, porque sino se queda estado inconsistente.
    public override bool CompruebaPuedesSerDesactivada()
    {
        // Deactivation is refused while injecting, so the sequence is not cut between its start
        // and the dose's time mark.
        return !(m_uEstado == eEstado.E_INYECTANDO);
    }

    /// A una IA de su contenedor, le pregunta cuál es su estado, y sus ganas de hacer alguna cosa
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // Allies learn of the syringe only if the container holds one; the dose count comes from
        // the syringe's special info and the ampoule count from the container, cast to uint.
        CContenedor pContenedor = m_pBicho.GetContenedor();
        if(pContenedor != null)
        {
            CBicho jeringuilla = pContenedor.GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA);
            if(jeringuilla != null)
            {
                pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_JERINGUILLA);

                TInfoJeringuilla pInfoJeringuilla = jeringuilla != null ? (TInfoJeringuilla)jeringuilla.GetInfoEspecial() : null;
                pInfoAliado.uNumDosis     = pInfoJeringuilla.iNumDosis; 
                pInfoAliado.uNumAmpollas  = (uint)pContenedor.GetNumBichosDeTipo( TipoBicho.TPB_AMPOLLA);
            }
        }
    }

    public void CompruebaYRecargaJeringuilla()
    {
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_JERINGUILLA;
    }
	// GetId ()
    

    /// Guarda toda la información de la habilidad.
    public override int Serialise(ISavRW _pRW)
    {
        // On reading, the fields are cleared first so a load starts from the inactive state; after
        // the base data, the state as a byte, the target pointer and the flag must be read in the
        // same order they are written.
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            // stuff de Habilidad.
            m_uEstado               = (eEstado)_pRW.savType((byte)m_uEstado);
            m_pBichoAInyectar       = _pRW.savPtr(m_pBichoAInyectar );
            m_bHeInyectadoVeneno    = _pRW.savType(m_bHeInyectadoVeneno);
        }

        return 0;
    }
	// Serialiser


	//==================================================================================================
    // Metodos Privados
    //					 para correr
    //================================================================================================== 
    private void runYendo()
    {
        // While walking, the movement result decides: arrival starts the turn, a failed path ends
        // the ability, and a target that dies or is cleared on the way also ends it.
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                ordenGirar();
            }
            break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            break;

            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
            {
                if(!puedoInyectar())
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            break;
        }
    }

    private void runGirando()
    {
        // Only a finished or failed turn acts; while the turn is still running nothing happens
        // until a later frame.
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                ordenInyectar();
            }
            break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            break;
        }
    }
    
    private void runInyectando()
    {

        CGestorAnimPeaton.TEstadoEjecucion Estado = m_pComporUsuario.GetEstadoAnim();

        switch (Estado)
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
            {
                // A target that dies mid-sequence ends the ability; since the state is still
                // E_INYECTANDO, IniciaDesactivacion then applies any dose not yet delivered.
                if(m_pBichoAInyectar.EstaMuerto())
                {
                    IniciaDesactivacion();
                }
                else
                {
                    // The dose goes in on the first frame the animation reaches its time mark; the
                    // flag stops later frames from repeating it.
                    if(!m_bHeInyectadoVeneno && m_pBicho.Anim_EstaSecEnMarcaTiempo( GetNumSec()) )
                    {
                        PriInyecta();
                    }
                }
            }
            break;

            // Any animation state other than running, such as a finished sequence, ends the
            // ability.
            default:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            break;
        }
    }
    
    private void runFrenando()
    {
        // Braking ends as soon as the movement is no longer running, whether it stopped or failed.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private void ordenUsaJeringuilla( TOrdenUsuario pOrdenUsuario)
    {
        // A new order received mid-injection first delivers the pending dose to the old target,
        // then clears the flag and takes the new target.
        if(m_uEstado == eEstado.E_INYECTANDO && !m_bHeInyectadoVeneno)
        {
            PriInyecta();
        }
        m_bHeInyectadoVeneno = false;
        m_pBichoAInyectar = pOrdenUsuario.u.pBicho;

        // The sequence of any earlier activity is removed before the new approach starts.
        if(m_uEstado != eEstado.E_INACTIVO)
            m_pComporUsuario.QuitaSecuencia();

        // Each failure here plays the negation effect and ends the ability: no live target, no
        // container, or a nonzero result from VeteABicho. Only a zero result moves to E_YENDO.
        if(puedoInyectar())
        {
            if(m_pBicho.GetContenedor() != null)
            {
                m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA).SetNoTransferiblePorUso(true);
                // bAndando is true for CORRE orders and is passed to VeteABicho as it stands.
                bool bAndando = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

                CGestorEstadosLogicos.TEstadoLogico estadoVeOrden = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

                if(m_pComporUsuario.VeteABicho( m_pBichoAInyectar, bAndando, estadoVeOrden, TTipoUso.USO_APROXIMAR) == 0)
                {
                    PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_pComporUsuario.ActivaIniciativaPropia(true);
                    m_uEstado = eEstado.E_YENDO;
                }
                else
                {
                    PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION); 
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
                PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION); 
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION); 
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    
    private void ordenDejarDeIr( TOrdenUsuario pOrdenUsuario)
    {
        // Braking is used only from the normal logical state; from any other logical state the
        // ability ends at once.
        if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
        {
            m_pComporUsuario.Frena();
            m_uEstado = eEstado.E_FRENANDO;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private void ordenGirar()
    {
        // The target is checked again because it may have died during the walk.
        if(puedoInyectar())
        {
            TVector3    comparoA    = new TVector3();
            TAngulo     angulo      = new TAngulo();

            // The difference of the two positions gives the direction to the target, and only its
            // x and y components feed the facing angle.
            GlobalMembers.SubVector(ref comparoA, m_pBichoAInyectar.GetPos(), m_pBicho.GetPos());
            
            angulo.SetFromVector( comparoA.x, comparoA.y);

            m_pComporUsuario.GiraSobreMundo( angulo);

            m_uEstado = eEstado.E_GIRANDO;
        }
        else
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void ordenInyectar()
    {
        // Injection starts only with a live target, a container holding a syringe, and at least
        // one dose; with 0 doses the ability ends instead of playing the sequence.
        if(puedoInyectar())
        {
            if(m_pBicho.GetContenedor() != null)
            {
                CBicho jeringuilla = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA);
                if (jeringuilla != null)
                {
                    TInfoJeringuilla pInfoJeringuilla = (TInfoJeringuilla)jeringuilla.GetInfoEspecial();
                    // Si no tengo veneno pues no me ¿inyecto?¿confio que meteré veneno mediante otros procedimientos...¿o cancelo inyección? Esta opción.
                    if( pInfoJeringuilla.iNumDosis > 0)
                    {
                        // The sequence chosen by GetNumSec here is the one later queried for the
                        // time mark by runInyectando and IniciaDesactivacion.
                        m_pComporUsuario.PonSecuencia(GetNumSec());

                        m_uEstado = eEstado.E_INYECTANDO;
                    }
                    else
                    {
                        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else
                {
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private uint GetNumSec()
    {
        // Every branch below assigns a sequence, so the uint.MaxValue start is never returned. The
        // choice depends on this unit's crouch and the target's height: crouched with a low target
        // gives 624, crouched with a high one 622, standing with a low one 623, standing with a
        // high one 621.
        uint uSec = uint.MaxValue;

        if(m_pBicho.EstaAgachado())
        {
            if(EnemigoDebeSerInyectadoAbajo())
            {
                uSec = 624;
            }
            else
            {
                uSec = 622;
            }
        }
        else
        {
            if(EnemigoDebeSerInyectadoAbajo())
            {
                uSec = 623;
            }
            else
            {
                uSec = 621;
            }
        }

        return(uSec);
    }

    private bool EnemigoDebeSerInyectadoAbajo(  )
    {
        bool retorno = false;

        // A null target counts as not low. A gagged or stunned target counts as low; otherwise the
        // target's logical state manager decides when present, and its physical state only when
        // the manager is missing.
        if(m_pBichoAInyectar != null)
        {
            if(m_pBichoAInyectar.EstaAmordazado() || m_pBichoAInyectar.EstaAtontado())
            {
                retorno = true;
            }
            else
            {
                if(m_pBichoAInyectar.GetGEL() != null)
                {
                    CGestorEstadosLogicos.TEstadoLogico estadoLObjetivo = m_pBichoAInyectar.GetGEL().GetEstadoLogico();
                    
                    if(estadoLObjetivo == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO || estadoLObjetivo == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
                    {
                        retorno = true;
                    }
                }
                else
                {
                    CBicho.TEstadoFisico estadoFObjetivo = m_pBichoAInyectar.GetEstadoFisico();
                    if(estadoFObjetivo == CBicho.TEstadoFisico.FST_AGACHADO || estadoFObjetivo == CBicho.TEstadoFisico.FST_TUMBADO)
                    {
                        retorno = true;
                    }
                }
            }
        }

        return(retorno);
    }
    
    private bool puedoInyectar()
    {
        // This is rechecked at each step, so a target that dies mid-action stops it.
        return (m_pBichoAInyectar != null && !m_pBichoAInyectar.EstaMuerto());
    }
    
    private void PriInyecta()
    {
        // The flag is set before any message is sent, so a later call through IniciaDesactivacion
        // cannot apply a second dose.
        m_bHeInyectadoVeneno = true;
        // A pit trap gets an action message instead of poison, and only while its info says it is
        // not yet poisoned; any other target gets the poison message with this unit as sender.
        if( m_pBichoAInyectar.GetTipoBicho() != TipoBicho.TPB_TRAMPA_FOSO)
        {
            m_pBichoAInyectar.RecibeMensaje( (int)TMensaje.MSG_RECIBE_VENENO, m_pBicho);
        }
        else if( !((TInfoTrampaFoso)m_pBichoAInyectar.GetInfoEspecial()).bEnvenenado )
        {
            m_pBichoAInyectar.RecibeMensaje( (int)TMensaje.MSG_ACCION, null);
        }

        
        // One dose is taken off the carried syringe whatever the target type, e.g. 3 doses become
        // 2, and the recharge check runs after it.
        CBicho jeringuilla = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA);
        TInfoJeringuilla pInfoJeringuilla = jeringuilla != null ? (TInfoJeringuilla)jeringuilla.GetInfoEspecial() : null;
        if(pInfoJeringuilla != null)
        {
            pInfoJeringuilla.iNumDosis--;

            CompruebaYRecargaJeringuilla();
        }
    }

    //=======================================================================
    // Métodos Privados.
    private void BorraVars()
    {
        // These three fields are the ability's whole state; E_INACTIVO marks it idle.
        m_uEstado               = eEstado.E_INACTIVO;
        m_pBichoAInyectar       = null;
        m_bHeInyectadoVeneno    = false;
    }
	
    private void LiberaVars()
    {
    }
	


	//==================================================================================================
    // Miembros
    //================================================================================================== 
    private enum eEstado
    {
        E_INACTIVO = 0,
        E_YENDO,
        E_GIRANDO,
        E_INYECTANDO,
        E_FRENANDO,
    };
    private eEstado m_uEstado;
    /// <summary>
    /// Target set by the last syringe order and saved as a pointer by Serialise.
    /// </summary>
    private CBicho m_pBichoAInyectar;     
    /// <summary>
    /// True once the current injection's dose has been delivered; reset for each new order.
    /// </summary>
    private bool m_bHeInyectadoVeneno;
}
