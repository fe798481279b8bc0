/// <summary>
/// Takes an allied unit to a wall and keeps it hooked there, then moves it along the wall, switches
/// it to another wall, or releases it, according to user orders. Walking phases go through the user
/// behaviour with VeteAPunto and are tracked through GetEstadoMovimiento. Hooking, unhooking and
/// moving along the wall go through the unit's motor, and each waits until the motor leaves
/// ST_EJECUTANDO. Each order stores m_pPared, m_Pos and sometimes m_bCorre, starts the first step
/// and picks a state. Run then advances through the states until IniciaDesactivacion ends the
/// action. A finished hook leaves m_pPared set, so ally info keeps reporting that wall.
/// </summary>
public class CAUIrPegaoAPared : CAcUsuario
{
	/// <summary>
	/// The three DESENGANCHANDO states differ only in what RunDesenganchandoPared does once the
	/// motor finishes unhooking.
	/// </summary>
	private const uint   INACTIVA=0;
	private const uint   YENDO_A_PARED=1; //previo a enganchar
	private const uint   YENDO_SOBRE_PARED=2;//ya enganchado y ahora se desplaza a un punto concreto de la pared
	private const uint   ENGANCHANDO_PARED=3;
	private const uint   DESENGANCHANDO_PARED=4;
	private const uint   DESENGANCHANDO_PARA_IR=5;
	private const uint   DESENGANCHANDO_PARA_IR_A_PARED=6;
	private const uint   YENDO_A_PUNTO=7;
    /// <summary>
    /// The wall being approached or held. RellenaInfoAliado reports it, and the paths that leave
    /// the unit off a wall clear it.
    /// </summary>
    private TPared		m_pPared;
    private uint			m_uEstado;
    /// <summary>
    /// Run mode kept for a walk that can only start after an unhook finishes.
    /// </summary>
    private bool		m_bCorre;
    /// <summary>
    /// Destination position and sector. The walk, the move along the wall, and the walk after
    /// unhooking all use it.
    /// </summary>
    private TDescriptorPosicion m_Pos=new TDescriptorPosicion();

	public CAUIrPegaoAPared() {}

	// from CAcUsuario
	public override void			End() 
	{ 
		if(IsOk())
		{
			LiberaVars(); 
			base.End(); 
		}
	}

    public override int Init(CMsb pMsb)
    {
        BorraVars();
		// The return value comes from IsOk, and the result of base.Init is not used.
		base.Init(pMsb);
        if (IsOk())
			return 0;
		else
			return 1;
    }
    public override int  Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        int iResult = 1;
        BorraVars();
        if (base.Attach(pBicho, pComporUsuario) == 0)
            iResult = 0;
		
		return iResult;
    }

    public override void Run()
    {
        base.Run();
        // INACTIVA has no case. The three unhook states share one handler, which branches on
        // m_uEstado itself.
        switch (m_uEstado)
        {
            case YENDO_A_PARED:
                RunYendoAPared();
                break;
            case YENDO_SOBRE_PARED:
                RunYendoSobrePared();
                break;
            case ENGANCHANDO_PARED:
                RunEnganchandoPared();
                break;
            case DESENGANCHANDO_PARED:
                RunDesenganchandoPared();
                break;
            case DESENGANCHANDO_PARA_IR:
                RunDesenganchandoPared();
                break;
            case DESENGANCHANDO_PARA_IR_A_PARED:
                RunDesenganchandoPared();
                break;
            case YENDO_A_PUNTO:
                RunYendoAPunto();
                break;
        }

    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // True means the order was accepted. V_DEJA_DE_IR ends the action but still reports false,
        // and unknown verbs also report false.
        bool bResult = false;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_PEGATE_A_PARED:
                bResult = GestionaOrdenPegateAPared(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_VES_SOBRE_PARED:
                bResult = GestionaOrdenVesSobrePared(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_CAMBIA_DE_PARED:
                bResult = GestionaOrdenCambiaDePared(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED:
				bResult=GestionaOrdenDespegateDePared(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION );
                break;
            default:
                break;
        }

        return bResult;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
		// Walking states are stopped through the user behaviour. Every other state is stopped on
		// the motor, because those moves were started there. m_pPared is left as it is, so a
		// hooked unit still reports its wall.
		uint uEstado=m_uEstado;
		switch(uEstado)
		{
		case YENDO_A_PARED:
			m_pComporUsuario.Para();
			break;
		case YENDO_A_PUNTO:
			m_pComporUsuario.Para();
			break;
		default:
			m_pBicho.GetMotor().Para();
			break;
		}
		m_Pos.Posicion=TVector3.Zero;
		m_Pos.pSector=null;
		m_uEstado			=INACTIVA;
		m_pComporUsuario.ActivaIniciativaPropia(false);
	}
    public override bool  CompruebaEstasActiva()	{ return(m_uEstado != INACTIVA); }
	/// <summary>
	/// Only the two walking states can be interrupted. Motor-driven hooking, unhooking and moving
	/// along the wall cannot.
	/// </summary>
	public override	bool  CompruebaPuedesSerDesactivada() {	return(m_uEstado==YENDO_A_PARED || m_uEstado==YENDO_A_PUNTO); }
	public override	void  RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		pInfoAliado.pParedALaQueEstoyPegado=m_pPared;
	}

    public override IdAU.Val GetId() { return IdAU.Val.ID_AU_IR_PEGAO_A_PARED; }


    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        if (IsOk())
        {
			// Reading resets the fields first. Write and read use the order wall, position, state,
			// run mode.
			m_pPared	=_pRW.savPtr(m_pPared);
			m_Pos.Serialise(_pRW);
			m_uEstado	=_pRW.savType(m_uEstado);
			m_bCorre	=_pRW.savType(m_bCorre);
        }
        return 0;
    }
    #region PrivateMethods
    private void	RunYendoAPared()
	{
		// Arrival starts the hook on the motor. Failure drops the wall and ends the action, and
		// any other status waits.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pBicho.GetMotor().PegateAPared(m_pPared);
			m_uEstado=ENGANCHANDO_PARED;
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pPared=null;
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		}
	}
	private void	RunEnganchandoPared()
	{
		CMotor		pMotor=m_pBicho.GetMotor();
		// The hook ends as soon as the motor leaves ST_EJECUTANDO, whatever the outcome.
		switch(pMotor.GetEstado()) // Comprueba si el motor ya no esta en modo ejecucion (cumplido, fallado o libre)
		{
		case CMotor.TEstado.ST_EJECUTANDO:
			break;
		default:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		}
	}
	private void	RunDesenganchandoPared()
	{
		CMotor		pMotor=m_pBicho.GetMotor();
		switch(pMotor.GetEstado()) // Comprueba si el motor ya no esta en modo ejecucion (cumplido, fallado o libre)
		{
		case CMotor.TEstado.ST_EJECUTANDO:
			break;
		default:

			CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// Because of &&, VeteAPunto is tried only when the state matches. After a plain
			// DESENGANCHANDO_PARED, both tests fail, so the wall is cleared and the action ends.
			// DESENGANCHANDO_PARA_IR_A_PARED keeps m_pPared, so RunYendoAPared hooks the new wall
			// on arrival.
			if(m_uEstado == DESENGANCHANDO_PARA_IR && m_pComporUsuario.VeteAPunto(m_Pos, m_bCorre, uEstadoMejor)==0)
			{
				m_pPared = null;
				m_uEstado=YENDO_A_PUNTO; // este estado termina cuando el usuario llega a destino o cuando el orden al usuario le informa que no puede
			}
			else if(m_uEstado == DESENGANCHANDO_PARA_IR_A_PARED && m_pComporUsuario.VeteAPunto(m_Pos, m_bCorre, uEstadoMejor)==0)
			{
				m_uEstado=YENDO_A_PARED; // este estado termina cuando engancha la pared o cuando el orden al usuario le informa que no puede
			}
			else
			{
				m_pPared = null;
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			
			break;
		}
	}
	private void	RunYendoAPunto()
	{
		// Any status other than executing, whether arrival or failure, ends the action.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) //comprueba si ya se ha llegado al punto destino, o no se ha podido llegar
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}

	}
	private void	RunYendoSobrePared()
	{
		CMotor		pMotor=m_pBicho.GetMotor();
		switch(pMotor.GetEstado()) // Comprueba si el motor ya no esta en modo ejecucion (cumplido, fallado o libre)
		{
		case CMotor.TEstado.ST_EJECUTANDO:
			break;
		default:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		}

	}

	private bool	GestionaOrdenPegateAPared(TOrdenUsuario pOU)
	{
		bool	bResult	=false;
		// Without a wall the order is refused: nothing plays and the state does not change.
		if(pOU.u.InfoPared.pPared!=null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			m_pPared=pOU.u.InfoPared.pPared;
			m_Pos.CopyFrom(pOU.u.InfoPared.Pos);
			bool				bCorre		=pOU.m_Modo==TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// If the walk cannot start, the negation effect plays, the order reports false and the
			// state is unchanged.
			if(m_pComporUsuario.VeteAPunto(m_Pos, bCorre, uEstadoMejor)==0)
			{
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                // A crouched unit still walks to the point but the order is reported as refused
                // and the walk is tracked as a plain walk to a point, so arriving does not hook the wall.
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_AGACHADO)
				{
					bResult		=true;
					m_uEstado	=YENDO_A_PARED;
				}
				else
				{
					m_pPared	=null;
					m_uEstado	=YENDO_A_PUNTO;
				}
			}
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
        }
		return bResult;
	}

	private bool	GestionaOrdenDespegateDePared(TOrdenUsuario pOU)
	{
		// A null sector means the unit should only unhook where it is. Otherwise the unit unhooks
		// and then walks to the given point.
		if(pOU.u.Pos.pSector == null) // Si la posición es un puntero nulo
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			m_pBicho.GetMotor().DespegatePared();
			m_uEstado=DESENGANCHANDO_PARED;	
		}
		else
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			m_Pos.CopyFrom(pOU.u.Pos);
			m_bCorre			=pOU.m_Modo==TOrdenUsuario.Modo.Val.CORRE;
			// In YENDO_A_PUNTO the unit is not on a wall, so nothing is unhooked: the motor stops
			// and the walk is requested again toward the new point. The order always reports true.
			if(m_uEstado == YENDO_A_PUNTO) //Si el estado es andar en busca de un punto
			{
				m_pBicho.GetMotor().Para();
				CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				if(m_pComporUsuario.VeteAPunto(m_Pos, m_bCorre, uEstadoMejor)==0)
				{
					m_pPared = null;
					m_uEstado=YENDO_A_PUNTO;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}

			}
            else
            { 
				m_pBicho.GetMotor().DespegatePared();
				m_uEstado=DESENGANCHANDO_PARA_IR;
			}

		}
		return true;
	}

	private bool	GestionaOrdenVesSobrePared(TOrdenUsuario pOU)
	{
		bool	bResult=false;
		if(pOU.u.InfoPared.pPared!=null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			m_pPared=pOU.u.InfoPared.pPared;
			m_Pos.CopyFrom(pOU.u.InfoPared.Pos);
			bool               	bCorre 		= pOU.m_Modo == TOrdenUsuario.Modo.Val.CORRE ? true : false;
			CGestorEstadosLogicos.TEstadoLogico		uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			// The motor carries the hooked unit along the wall to the position. RunYendoSobrePared
			// waits for it to finish.
			m_pBicho.GetMotor().GotoPegadoPared(m_Pos.Posicion);
			bResult=true;
			m_uEstado=YENDO_SOBRE_PARED;
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
		}
		return bResult;
	}
	private bool	GestionaOrdenCambiaDePared(TOrdenUsuario pOU)
	{
		bool	bResult=false;
		if(pOU.u.InfoPared.pPared!=null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
			m_pPared=pOU.u.InfoPared.pPared;
			m_Pos.CopyFrom(pOU.u.InfoPared.Pos);
			m_bCorre			=pOU.m_Modo==TOrdenUsuario.Modo.Val.CORRE;
			// A unit still walking toward its previous wall is simply re-routed. Otherwise it must
			// unhook first, and the walk to the new wall begins afterwards.
			if(m_uEstado==YENDO_A_PARED)
			{
				m_pBicho.GetMotor().Para();
				CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				if(m_pComporUsuario.VeteAPunto(m_Pos, m_bCorre, uEstadoMejor)==0)
				{
					m_uEstado=YENDO_A_PARED;
				}
				else
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
			else
			{
				m_pBicho.GetMotor().DespegatePared();
				m_uEstado=DESENGANCHANDO_PARA_IR_A_PARED;
			}
			// Reports true whenever a wall was given, even if re-routing failed and the action
			// ended.
			bResult=true;
		}
		return bResult;
	}


    private void BorraVars()
    {
        // Resets to INACTIVA with no wall and a zero position in no sector.
        m_pPared			=null;
		m_Pos.Posicion		=TVector3.Zero;
		m_Pos.pSector		=null;
		m_uEstado			=INACTIVA;
	}
    private void LiberaVars()
    {
    }
    #endregion
}
