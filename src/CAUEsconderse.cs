/// <summary>
/// Moves a character into hiding inside another entity through a small state machine: it walks to
/// the hiding spot, turns to face it, crouches if the spot requires it, and then sends the spot an
/// entry message. Run reads the movement state from m_pComporUsuario on each tick and either
/// advances to the next step or abandons the action. Every refusal or failure goes through
/// IniciaDesactivacion, which also handles leaving: while hidden, it asks the hiding spot to
/// release the character at a requested angle, back at the recorded entry position, or at angle
/// zero. IniciaDesactivacion ends with BorraVars, so each new order starts from E_INACTIVO.
/// </summary>
public class CAUEsconderse : CAcUsuario
{
	/// <summary>
	/// Holds an eEstado value as an int; Run casts it back to choose the per-tick step, and the
	/// rest of the class writes it through a byte cast.
	/// </summary>
	private int m_uEstado;
	/// <summary>
	/// The entity to hide in, set by the hide order or by the start-hidden message. It is null
	/// whenever the action is inactive.
	/// </summary>
	private CBicho m_pEscondite;
	/// <summary>
	/// True from entry until deactivation. It makes puedoEsconderme refuse, makes
	/// CompruebaPuedesSerDesactivada refuse, and makes IniciaDesactivacion send a release message.
	/// </summary>
	private bool m_bEscondido;
	/// <summary>
	/// Heading at the moment of entry, recorded by ordenEsconderse. It is used only to work out the
	/// exit heading when no explicit exit angle was given.
	/// </summary>
	private TAngulo m_AnguloEntrada;
	private TAngulo m_AnguloSalida;
	/// <summary>
	/// When true, IniciaDesactivacion releases the character at m_AnguloSalida and ignores the
	/// recorded entry position.
	/// </summary>
	private bool m_bTengoAngulo;
	/// <summary>
	/// Filled only by ordenEsconderse. IniciaDesactivacion checks its pSector to decide whether
	/// there is a position to return the character to.
	/// </summary>
	private TDescriptorPosicion m_DescPosEntrada = new TDescriptorPosicion();

	public CAUEsconderse()
	{
	}

	public override void End()
	{
		// Teardown runs only on an object whose IsOk check passes.
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init( CMsb pMsb ) 
	{
		// Clears this class's state before the base initialisation runs.
		BorraVars();
		return(base.Init(pMsb));
	}

	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		return(base.Attach(pBicho,pComporUsuario));
	}

	/// <summary>
	/// The base class runs first. The hidden and inactive states need no per-tick work, so a hidden
	/// character stays put until an order or message ends the action.
	/// </summary>
	public override void Run()
	{
		base.Run();
		switch ( (eEstado)m_uEstado )
		{
			case eEstado.E_YENDO:
				runYendo();
				break;
			case eEstado.E_GIRANDO:
				runGirando();
				break;
			case eEstado.E_AGACHANDOSE:
				runAgachandose();
				break;
			case eEstado.E_FRENANDO:
				runFrenando();
				break;
			case eEstado.E_ESCONDIDO:
			default:
				break;
		}
	}
	
	/// <summary>
	/// A null order does nothing and is still reported as handled. An unknown verb returns false so
	/// the caller can route it elsewhere.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bEncargadaOrden = true;
		if ( pOrdenUsuario != null )
		{
			switch( pOrdenUsuario.m_Verbo )
			{
			case TOrdenUsuario.Verbo.Val.V_ESCONDETE:
				ordenIrAEsconderse( pOrdenUsuario );
				break;
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				ordenDejarDeIr( pOrdenUsuario );
				break;
			case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO:
				// Clearing the angle makes IniciaDesactivacion fall back to the entry position or
				// to angle zero.
				m_bTengoAngulo = false;
				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO:
				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				// The requested exit angle is copied so that IniciaDesactivacion can pass it to
				// the hiding spot.
				m_AnguloSalida.CopyFrom( pOrdenUsuario.u.Angulo );
				m_bTengoAngulo = true;
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				m_bTengoAngulo = false;
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE:
				PlaySonidoESA( m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA );
				// A plain exit uses no angle, so the character leaves by the entry position or at
				// angle zero.
				m_bTengoAngulo = false;
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			default:
				bEncargadaOrden = false;
				break;
			}
		}
		return bEncargadaOrden;
	}
	
	/// <summary>
	/// Only the start-in-hiding message is handled here. The base handler is consulted only when
	/// this switch did not take the message, because the || short-circuits.
	/// </summary>
	public override bool RecibeMensaje( int iMensaje, System.Object objParam ) {
		bool bRecibidoMensaje = true;
		switch( (TMensaje)iMensaje )
		{
			//Avisa de que está empezando escondido en el bicho
			//Se llama directamente antes de iniciar la activación, por eso no puede ser la palabra
			//"inicia":
			case TMensaje.MSG_EMPIEZO_EN_ESCONDITE:
				// objParam must be the hiding entity itself; any other type makes this cast throw.
				m_pEscondite = (CBicho)objParam;
				OrdenEmpiezaEscondido();
				break;
			default:
				bRecibidoMensaje = false;
				break;
		}
		return bRecibidoMensaje || base.RecibeMensaje( iMensaje, objParam );
	}

	/// <summary>
	/// Activation by order goes through the ordinary order handler, so the first order both
	/// activates the action and starts it.
	/// </summary>
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario( pOrdenUsuario );
	}
	public override void IniciaActivacionPorMensaje(int iMensaje, System.Object uParam)
	{
		RecibeMensaje( iMensaje, uParam );
	}
	
	/// <summary>
	/// Picks one of three release messages, but only while hidden. An explicit angle comes first,
	/// then the recorded entry position, then angle zero. After that, movement and own initiative
	/// are always stopped, and BorraVars runs last so that the branches above can still read the
	/// fields.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION) 
	{
		//Informar de que acaba la acción
		if( m_bEscondido )
		{
			if( m_bTengoAngulo )
			{
				TParam_MsgSacaBichoDeEscondite_Ang pParam = new();
				pParam.pBichoASacar = m_pBicho;
				pParam.tAngDeseado.CopyFrom( m_AnguloSalida );
				m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_SACA_BICHO_CON_ANG_DE_ESCONDITE, pParam );
			}
			else if( m_DescPosEntrada.pSector != null )
			{
				TParam_MsgSacaBichoDeEsconditeEnDescPos pParam = new();
				pParam.pBichoASacar = m_pBicho;
				pParam.DescPos.CopyFrom( m_DescPosEntrada );
				// The exit heading is the entry heading minus TAngulo.c_180_Ang. For an entry
				// heading A, the character leaves facing A minus that constant.
				pParam.Angulo.SetResta( m_AnguloEntrada, TAngulo.c_180_Ang );
				m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_ENTRA_PETICION_SAL_EN_NUEVA_POS, pParam );
			}
			else
			{
				TParam_MsgSacaBichoDeEscondite_Ang pParam = new();
				pParam.pBichoASacar = m_pBicho;
				pParam.tAngDeseado.SetZero();
				m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_SACA_BICHO_CON_ANG_DE_ESCONDITE, pParam );
			}
		}
		m_pComporUsuario.Para();
		m_pComporUsuario.ActivaIniciativaPropia( false );
		BorraVars();
	}
	
	public override bool CompruebaEstasActiva()
	{
		// Any state other than E_INACTIVO, including E_ESCONDIDO and E_FRENANDO, counts as active.
		return m_uEstado != (byte)eEstado.E_INACTIVO;
	}
	public override bool CompruebaPuedesSerDesactivada() 
	{
		// A hidden character cannot be switched off from outside; leaving has to come through the
		// exit orders, which release it properly.
		return !m_bEscondido;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// The ability to hide is always advertised. The hidden flag and the hiding entity are
		// added only while hidden.
		base.RellenaInfoAliado(pInfoAliado);
		pInfoAliado.FlagsPuedeUsar.Set( CBicho.TFlagsUsar.FU_ESCONDITE );
		if( m_bEscondido )
		{
			pInfoAliado.FlagsGenerales.Set( TInfoAliado.FL_ESCONDIDO );
			pInfoAliado.pBichoEscondite = m_pEscondite;
		}
	}

	public override IdAU.Val GetId()
	{ 
		return(IdAU.Val.ID_AU_ESCONDERSE);
	}

	/// <summary>
	/// When reading, the state is cleared first and then filled from the stream. Reads and writes
	/// share this code, so the field order below must stay the same for both.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if( _pRW.IsReading() )
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if( IsOk() )
		{
			m_uEstado			= _pRW.savType( m_uEstado );
			m_pEscondite		= _pRW.savPtr( m_pEscondite );
			m_bEscondido		= _pRW.savType( m_bEscondido );
			m_DescPosEntrada.Serialise( _pRW );
			m_bTengoAngulo		= _pRW.savType( m_bTengoAngulo );
			m_AnguloEntrada		= _pRW.savType( m_AnguloEntrada );
			m_AnguloSalida		= _pRW.savType( m_AnguloSalida );
		}		
		return(0);
	}

	/// <summary>
	/// While walking, the spot is rechecked each tick, so the walk is dropped as soon as the spot
	/// stops accepting this character. Arrival leads to turning; failure deactivates; a pause just
	/// waits.
	/// </summary>
	private void runYendo()
	{
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				if( !puedoEsconderme() )
				{
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;
				}
				break;
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				ordenGirar();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
			default:
				break;
		}
	}
	/// <summary>
	/// Only completion or failure of the turn changes anything; every other movement state waits
	/// for the next tick.
	/// </summary>
	private void runGirando()
	{
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// YA HEMOS GIRADO .. AHORA AGACHAREMOS O COSAS ASÍ
				ordenAgacharse();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Waits for the change to the crouched logical state to finish, then enters the spot.
	/// </summary>
	private void runAgachandose()
	{
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				// AHORA AGACHADO ENTRAMOS EN EL BICHO Y NOS QUITAMOS DE EN MEDIO
				ordenEsconderse();
				break;
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Any movement state other than executing, whether finished, failed or paused, ends the action
	/// once braking was requested.
	/// </summary>
	private void runFrenando()
	{
		if( m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO )
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	/// <summary>
	/// The target must be stored before puedoEsconderme runs, because that check reads
	/// m_pEscondite. A return of 0 from VeteABicho means the walk was accepted; anything else is
	/// refused with the negation effect.
	/// </summary>
	private void ordenIrAEsconderse( TOrdenUsuario pOrdenUsuario )
	{
		m_pEscondite = pOrdenUsuario.u.pBicho;
		if( puedoEsconderme() )
		{
			bool bCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoAplicar = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			if( m_pComporUsuario.VeteABicho( m_pEscondite, bCorre, uEstadoLogicoAplicar, TTipoUso.USO_APROXIMAR ) == 0 )
			{
				m_pComporUsuario.ActivaIniciativaPropia( true );
				m_uEstado = (byte)eEstado.E_YENDO;
				PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
			}
			else
			{
				PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );

		
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void ordenDejarDeIr( TOrdenUsuario pOrdenUsuario )
	{
		// In any state other than walking, including hidden, the action deactivates at once, which
		// for a hidden character sends the release message.
		if( m_uEstado == (byte)eEstado.E_YENDO )
		{
			// Sólo aceptamos el parar al ir si todavía estamos en estad de ir de pie o correr
			// si estamos agachados es que ya voy a donde está el bicho escondite y no puedo dejar de ir
			if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
			{
				m_pComporUsuario.Frena();
				m_uEstado = (byte)eEstado.E_FRENANDO;
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	/// <summary>
	/// Checks the spot again on arrival, then turns toward the spot's centre. The direction is spot
	/// position minus own position, using only x and y; for a spot at (10, 0) and the character at
	/// (0, 0) the vector is (10, 0).
	/// </summary>
	private void ordenGirar()
	{
		if( puedoEsconderme() )
		{
			// Ahora que ha llegado, tenemos que encararnos a la entrada al escondite
			TVector3 vecDir = new TVector3();
			GlobalMembers.SubVector( ref vecDir, m_pEscondite.GetPos(), m_pBicho.GetPos() );

			TAngulo angAngulo = new TAngulo();
			angAngulo.SetFromVector( vecDir.x, vecDir.y );

			m_pComporUsuario.GiraSobreMundo( angAngulo );
			
			m_uEstado = (byte)eEstado.E_GIRANDO;
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	/// <summary>
	/// The spot's special info may be either hiding type. If it is neither, no crouch is needed,
	/// and an already crouched character goes straight in.
	/// </summary>
	private void ordenAgacharse()
	{
		TInfoEscondite pInfoEscondite = m_pEscondite.GetInfoEspecial() as TInfoEscondite;
		bool bNecesitoAgacharseParaEntrar = false;
		if( pInfoEscondite != null )
		{
			bNecesitoAgacharseParaEntrar = pInfoEscondite.HayQueAgacharse();
		}
		else
		{
			TInfoEsconditeFosa pInfoEsconditeFosa = m_pEscondite.GetInfoEspecial() as TInfoEsconditeFosa;
			if( pInfoEsconditeFosa != null )
			{
				bNecesitoAgacharseParaEntrar = pInfoEsconditeFosa.HayQueAgacharse();
			}
		}
		if( bNecesitoAgacharseParaEntrar && !m_pBicho.EstaAgachado() )
		{
			m_pComporUsuario.CambiaEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO );
			m_uEstado = (byte)eEstado.E_AGACHANDOSE;
		}
		else
		{
			ordenEsconderse();
		}
	}
	/// <summary>
	/// Marks the character as hidden before messaging the spot. The position and heading recorded
	/// here are what IniciaDesactivacion uses later to put the character back.
	/// </summary>
	private void ordenEsconderse()
	{
		if( puedoEsconderme() )
		{
			m_bEscondido = true;
			m_uEstado = (byte)eEstado.E_ESCONDIDO;
			// ANTES DE NADA, VAMOS A PONER LA POSICIÓN
			m_DescPosEntrada.CopyFrom( m_pBicho.GetDescPos_INSTANCE() );
			m_AnguloEntrada.CopyFrom( m_pBicho.GetAngulo() );
			m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_ENTRA_BICHO_EN_ESCONDITE, m_pBicho );
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	/// <summary>
	/// Starting hidden skips walking and the puedoEsconderme check. The spot is reserved before the
	/// entry message, and no entry position is recorded, so a later exit uses an angle.
	/// </summary>
	private void OrdenEmpiezaEscondido()
	{
		m_bEscondido = true;
		m_uEstado = (byte)eEstado.E_ESCONDIDO;
		m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_RESERVA_ESCONDITE, m_pBicho );
		m_pEscondite.RecibeMensaje( (int)TMensaje.MSG_ENTRA_BICHO_EN_ESCONDITE, m_pBicho );
	}

	/// <summary>
	/// Refuses when already hidden or when there is no spot. If either info type reports
	/// EsParaCanijos, only a character with FL_BICHO_CANIJO may enter; any other spot, including
	/// one with no special info, accepts every character.
	/// </summary>
	private bool puedoEsconderme()
	{
		bool bPuedo = false;
		if( !m_bEscondido && m_pEscondite != null )
		{
			//// HAY QUE COMPROBAR QUE EL TIPO DE BICHO PUEDE ENTRAR AQUÍ
			TInfoEscondite pInfoEscondite = m_pEscondite.GetInfoEspecial() as TInfoEscondite;
			TInfoEsconditeFosa pInfoEsconditeFosa = m_pEscondite.GetInfoEspecial() as TInfoEsconditeFosa;
			if( ( pInfoEscondite != null && pInfoEscondite.EsParaCanijos() )
				|| ( pInfoEsconditeFosa != null && pInfoEsconditeFosa.EsParaCanijos() ) )
			{
				bPuedo = m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_CANIJO);
			}
			else
			{
				bPuedo = true;
			}
		}
		return bPuedo;
	}
	
	/// <summary>
	/// Returns every field to its inactive value. Init, the start of a Serialise read, and the end
	/// of every deactivation call it.
	/// </summary>
	private void BorraVars()
	{
		m_uEstado			= (byte)eEstado.E_INACTIVO;
		m_pEscondite		= null;
		m_bEscondido		= false;		// FLAG DE QUE ESTAMOS O NO ESCONDIDOS
		m_DescPosEntrada.DP_NULL();
		m_bTengoAngulo		= false;
		m_AnguloEntrada.SetZero();
		m_AnguloSalida.SetZero();
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// The numeric values are saved through Serialise, so renumbering them changes what old saves
	/// load as.
	/// </summary>
	private enum eEstado : int
	{
		E_INACTIVO = 0,
		E_YENDO = 1,
		E_GIRANDO = 2,
		E_AGACHANDOSE = 3,
		E_ESCONDIDO = 4,
		E_FRENANDO = 5,
	}

}
