/// <summary>
/// Makes a unit use a radio. A user order names the radio unit, VeteABicho walks there, and on
/// arrival the unit either uses it at once or first turns to face it. Using it sends an action
/// message to the radio with this unit as sender. A stop order brakes the walk, and
/// IniciaDesactivacion ends every path by stopping movement and clearing the radio and the state.
/// Serialise keeps the state and the radio pointer.
/// </summary>
public class CAUUsarRadio : CAcUsuario
{
    /// <summary>
    /// Margin passed to the facing check on arrival; within it the radio is used without turning.
    /// </summary>
    private const float ANGULO_MARGEN = 5f;
    private enum TEstado
    {
        INACTIVA = 0,
        YENDO_A_USAR_RADIO,
        GIRANDOSE_PARA_USAR_RADIO,
        FRENANDO,
    }


    public CAUUsarRadio()
    {
    }

    public override void End()
    {
        // Fields are released and the base ended only when IsOk is true.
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
		// Fields are reset before the base runs. The result is 0 when base.Init returns 0 and 1
		// for any other base result, e.g. a base result of 5 gives 1.
		BorraVars();

        int iRetorno = 1;

        if(base.Init(pMsb) == 0)
        {
            iRetorno = 0;
        }

        return(iRetorno);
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
        base.Run();

        switch(m_uEstado)
        {
            case TEstado.YENDO_A_USAR_RADIO:
            {
                Run_YendoAUsarRadio();
            }
            break;

            case TEstado.GIRANDOSE_PARA_USAR_RADIO:
            {
                // While turning, Run_Frenando also runs, so any movement state other than running
                // ends the ability; this covers a failed turn, since Run_GirandoseParaUsarRadio
                // acts only on a finished one.
                Run_GirandoseParaUsarRadio();
                Run_Frenando();
            }
            break;

            case TEstado.FRENANDO:
            {
                Run_Frenando();
            }
            break;
        }
    } 

    /// Recibe una orden del usuario para que la procese
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRetorno = true;
        
        // An order with any other verb returns false; a stop order is reported as handled even
        // when GestionaOrdenDejaDeIr ignores it.
        switch(pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_USA_RADIO:
            {                
                GestionaOrdenUsarRadio(pOrdenUsuario);
            }
            break;

            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
            {
                GestionaOrdenDejaDeIr(pOrdenUsuario);
            }
            break;

            default:
            {
                bRetorno = false;
            }
            break;
        }

        return(bRetorno);
    }
	// RecibeOrdenUsuario ( )
    
    /// Se activa la AU por petición del usuario (en reposo, puede estar desactivada).
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion( TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Movement is stopped first, and a sequence is removed only for reasons other than a
        // finished action. The fields are cleared here directly, to the same values BorraVars
        // sets.
        m_pComporUsuario.Para();

        if(Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pComporUsuario.QuitaSecuencia();
        }

        m_pRadio = null;
        m_uEstado = TEstado.INACTIVA;
        m_pComporUsuario.ActivaIniciativaPropia(false);
    }

    public override bool CompruebaEstasActiva()
    {
        return(m_uEstado != TEstado.INACTIVA);
    }

    /// Comprueba situaciones en las que no debemos desactivarte; por ejemplo, no te puedes desactivar si
    /// estás en medio de un proceso de marcaje, porque sino se queda estado inconsistente.
    public override bool CompruebaPuedesSerDesactivada()
    {
        // Deactivation is allowed in every state.
        return (true);
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_RADIO;
    }
    

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // Allies are told this unit can use a radio whatever its current state.
        pInfoAliado.FlagsPuedeUsar.Set(TObjFlgs.PUEDE_USAR_RADIO);

    }

	
    /// Guarda toda la información de la habilidad.
    public override int Serialise(ISavRW _pRW)
    {
        // Reading clears the fields first; after the base data, the state as a byte and then the
        // radio pointer are read in the same order they are written.
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            // Estado.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            // pRadio.
            m_pRadio = _pRW.savPtr( m_pRadio);
        }

        return 0;
    }
	// Serialiser


	//==================================================================================================
    // Metodos Privados
    //					 para correr
    //================================================================================================== 
    private void Run_YendoAUsarRadio()
    {
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                // On arrival, a missing radio ends the ability. If the unit already faces the
                // radio within ANGULO_MARGEN, the radio is used and the ability ends in the same
                // frame; otherwise the unit turns toward the radio's position descriptor.
                if(m_pRadio != null)
                {
                    // Si no está encarado no la puede usar, hay que girarse...
                    if(!Misc.CompruebaEstaEncaradoABicho( m_pBicho, m_pRadio, ANGULO_MARGEN))
                    {
                        m_pComporUsuario.EncaraHaciaPosicion(m_pRadio.GetpDescPos());
                        m_uEstado = TEstado.GIRANDOSE_PARA_USAR_RADIO;
                    }
                    else
                    {
                        UsaRadio();
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
            break;
        }
    }

    private void Run_GirandoseParaUsarRadio()
    {
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            {
                // Once the turn is finished, the radio is used, a done sound plays and the ability
                // ends.
                UsaRadio();
                PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);                
            }
            break;
        }
    }
    
    private void Run_Frenando()
    {
        // Braking ends once the movement stops running, whether it stopped or failed.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    private void GestionaOrdenUsarRadio( TOrdenUsuario pOrdenUsuario)
    {
        // An order with no target does nothing: no effect plays and the state stays as it was.
        if(pOrdenUsuario.u.pBicho != null)
        {
            // Own initiative is switched on from here; IniciaDesactivacion switches it off on
            // every exit.
            m_pComporUsuario.ActivaIniciativaPropia(true);

            // bAndando is true only for CORRE orders and is passed to VeteABicho as it stands.
            bool bAndando = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

            if(pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
            {
                bAndando = true;
            }

            m_pRadio = pOrdenUsuario.u.pBicho;

            if(m_pRadio != null)
            {
                CGestorEstadosLogicos.TEstadoLogico estadoVeOrden = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

                // A zero result from VeteABicho means the approach started; any other result plays
                // the negation effect and ends the ability.
                if(m_pComporUsuario.VeteABicho( m_pRadio, bAndando, estadoVeOrden, TTipoUso.USO_APROXIMAR) == 0)
                {
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_uEstado = TEstado.YENDO_A_USAR_RADIO;
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }
	// GestionaOrdenUsarRadio

    private void GestionaOrdenDejaDeIr( TOrdenUsuario pOrdenUsuario)
    {
        // A stop order acts only while walking. Braking is used from the normal logical state;
        // from any other logical state the ability ends at once.
        if(m_uEstado == TEstado.YENDO_A_USAR_RADIO)
        {
            if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado = TEstado.FRENANDO;
                m_pComporUsuario.Frena();
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    private void UsaRadio()
    {
        // With the radio cleared, this does nothing.
        if (m_pRadio != null)
        {
            m_pRadio.RecibeMensaje((int)TMensaje.MSG_ACCION, m_pBicho);
        }
    }

    //=======================================================================
    // Métodos Privados.
    private void BorraVars()
    {
        m_pRadio = null;
        m_uEstado = TEstado.INACTIVA;
    }
	
    private void LiberaVars()
    {
    }
	


	//==================================================================================================
    // Miembros
    //================================================================================================== 
    // Estado.
    private TEstado m_uEstado;
    // Radio
    private CBicho m_pRadio; // BYREF.    
}
