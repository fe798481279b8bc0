/// <summary>
/// Walks an allied unit up to another unit, turns it to face that unit, and then asks it a
/// question. Init reads the question identifier from the PREGUNTA key, and the first Run registers
/// it with the world's intendencia. An interrogate order moves the unit and then turns it, checking
/// progress each tick with GetEstadoMovimiento. Once facing, it messages the target, records it in
/// the user behaviour as the interrogated unit, and ends the action. A later question order sends
/// the stored question to that recorded unit. A MSG_TRIGGER carrying the same identifier marks the
/// question answered, after which the unit stops advertising that it can interrogate.
/// </summary>
public class CAUInterrogar : CAcUsuario
{
	/// <summary>
	/// Run dispatches on this state. PRIMER_RUN is the value BorraVars sets, so a freshly reset
	/// action registers its question on its next Run.
	/// </summary>
	private enum TEstado:int
	{
		PRIMER_RUN = 0,
		INACTIVA,
		YENDO_A_INTERROGAR,
		GIRANDO_PARA_INTERROGAR,
		INTERROGANDO,
		YENDO_A_PUNTO,
		FRENANDO
	}
	private TEstado		m_uEstado;
	private CBicho		m_pBichoAInterrogar;
	/// <summary>
	/// Identifier produced by Base.Str2Fli. It is compared with the MSG_TRIGGER payload and is sent
	/// both in the question and in the event raised when the answer is known.
	/// </summary>
	private uint		m_uPreguntaAHacer;
	/// <summary>
	/// Only BorraVars sets this back to false. While it is false, RellenaInfoAliado reports
	/// FL_PUEDO_INTERROGAR.
	/// </summary>
	private bool		m_bLaPreguntaHaSidoContestada;

	public CAUInterrogar()
	{
	}

	// from CAcUsuario
	public override void			End() 
	{ 
		if(IsOk())
		{
			LiberaVars(); 
			base.End(); 
		}
	}

	public override int 			Init(CMsb pMsb)
	{
		// All fields are reset before the base class initialises. The question is read only when
		// base.Init returns 0, and the result then comes from IsOk rather than from the base
		// return value.
		BorraVars();
		if(base.Init(pMsb)==0)
		{
			string sPregunta	= pMsb.FindKeyedStr("PREGUNTA","");
			m_uPreguntaAHacer	= Base.Str2Fli(sPregunta);
		}
		if(IsOk())
			return 0;
		else
			return 1;
	}
	public override int				Attach(CBicho pBicho, CComporUsuario pComporUsuario) 
	{  
		int		iResult=1;
		// Clearing the fields puts the state back to PRIMER_RUN, so the next Run registers the
		// question again.
		BorraVars();
		if(base.Attach(pBicho, pComporUsuario)==0)
			iResult=0;
		return iResult;
	}

	public override void			Run()
	{
		base.Run();
		// INACTIVA and INTERROGANDO have no case here, so in those states a tick does nothing
		// beyond base.Run.
		switch(m_uEstado)
		{
		case TEstado.PRIMER_RUN:
			// The question is registered once, then the action waits inactive for an order.
			Globals.g_pMundo.GetIntendencia().Registra(m_uPreguntaAHacer, m_pBicho);
			m_uEstado = TEstado.INACTIVA;
			break;
		case TEstado.YENDO_A_INTERROGAR:
			Run_YendoAInterrogar();
			break;
		case TEstado.GIRANDO_PARA_INTERROGAR:
			Run_GirandoParaInterrogar();
			break;
		case TEstado.YENDO_A_PUNTO:
			Run_YendoAPunto();
			break;
		case TEstado.FRENANDO:
			Run_Frenando();
			break;
		}

	}
	public override bool			RecibeMensaje(int iMensaje, object objParam) 
	{
		MsgTypeContainer	pMensaje	=objParam as MsgTypeContainer;
		bool bResult=true;
		TMensaje castIMensaje = (TMensaje)iMensaje;
		switch(castIMensaje)
		{		
		case TMensaje.MSG_TRIGGER:
			// Only a trigger with this action's question identifier marks it answered. Any other
			// trigger is still reported as handled.
			if (pMensaje.m_uint == m_uPreguntaAHacer)
			{
				m_bLaPreguntaHaSidoContestada=true;
			}
			break;
		default:
			bResult=base.RecibeMensaje(iMensaje, objParam);
			break;
		}
		return bResult;
	}
	public override bool			RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Returns false only for verbs this action does not handle.
		bool	bResult=true;

		switch (pOrdenUsuario.m_Verbo)
		{
		case TOrdenUsuario.Verbo.Val.V_INTERROGA_A_BICHO:
			GestionaOrdenInterrogar(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_PREGUNTA_A_BICHO:
			GestionaOrdenPreguntar(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			GestionaOrdenDejaDeIr(pOrdenUsuario);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_INTERROGAR:
            // A stop order plays the order-completed sound before ending the action.
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION );
			break;
		default:
			bResult=false;
			break;
		}
		return bResult;
	}
	public override void			IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	public override	void 			IniciaDesactivacion(TMotivoDesactivacion Motivo=TMotivoDesactivacion.FIN_ACCION)
	{
		// While interrogating, the target is told to stop and the recorded interrogated unit is
		// cleared. The target, the movement and the state are then reset whatever the Motivo is.
		if(m_uEstado == TEstado.INTERROGANDO)
		{
			// Mandar un mensaje al bicho interrogado para que deje de interrogar.
			m_pBichoAInterrogar.RecibeMensaje((int)TMensaje.MSG_COMPORTAMIENTO_DEJAD_EINTERROGAR, m_pBicho);
			m_pComporUsuario.SetBichoInterrogado(null);
		}
		m_pBichoAInterrogar=null;
		m_pComporUsuario.Para();
		m_uEstado = TEstado.INACTIVA;
		// The question is kept here so that a later question order still sends it.
		m_pComporUsuario.ActivaIniciativaPropia(false);
	}
	/// <summary>
	/// Any state other than INACTIVA counts as active, including PRIMER_RUN before the first Run.
	/// </summary>
	public override bool 			CompruebaEstasActiva()	{ return(m_uEstado != TEstado.INACTIVA); }
	public override	bool 			CompruebaPuedesSerDesactivada() { return(true); }
	public override	void			RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
		if(m_uEstado == TEstado.INTERROGANDO)
		{
			pInfoAliado.FlagsGenerales.Set(TInfoAliado.FL_INTERROGANDO);
		}
		if(m_bLaPreguntaHaSidoContestada==false)
		{
			pInfoAliado.FlagsPuedo.Set(TInfoAliado.FL_PUEDO_INTERROGAR);
		}
	}

	public override IdAU.Val        GetId()	                { return IdAU.Val.ID_AU_INTERROGAR;	}


	public override int 			Serialise(ISavRW _pRW)
	{
		// When reading, the fields are reset first. The savType and savPtr calls must stay in the
		// same order for writing and reading, and the state is stored as a byte.
		if(_pRW.IsReading())
			BorraVars();
		base.Serialise(_pRW);
		if(IsOk())
		{
			m_uEstado	= (TEstado)_pRW.savType((byte)m_uEstado);
			m_uPreguntaAHacer = _pRW.savType(m_uPreguntaAHacer);
			m_bLaPreguntaHaSidoContestada=_pRW.savType(m_bLaPreguntaHaSidoContestada);
			m_pBichoAInterrogar=_pRW.savPtr(m_pBichoAInterrogar);
		}
		return 0;
	}
	#region PrivateMethods
	private void					BorraVars()
	{
		m_uEstado					=TEstado.PRIMER_RUN;
		m_pBichoAInterrogar			=null;
		m_uPreguntaAHacer			=0; //FLI vacuo
		m_bLaPreguntaHaSidoContestada=false;
	}
	private void		LiberaVars()
	{
	}

	private void					Run_YendoAInterrogar()
	{
		// The target is checked again every tick: it must be present, not dying and still
		// interrogable. If any check fails, the action ends.
		if(m_pBichoAInterrogar!=null)
		{
			if(!m_pBichoAInterrogar.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_MURIENDO))
			{
				if(m_pBichoAInterrogar.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_INTERROGABLE))
				{
					// Any movement status other than completed or failed leaves the state
					// unchanged, so the action keeps waiting.
					switch(m_pComporUsuario.GetEstadoMovimiento())
					{
					case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
						// On arrival the walk stops and a turn toward the target begins. The same
						// movement status then reports when the turn has finished.
						m_pComporUsuario.Para();
						m_pComporUsuario.EncaraHaciaPosicion(m_pBichoAInterrogar.GetpDescPos());
						m_uEstado=TEstado.GIRANDO_PARA_INTERROGAR;
						break;
					case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						break;
					}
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
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void					Run_GirandoParaInterrogar()
	{
		if(m_pBichoAInterrogar!=null)
		{
			if(!m_pBichoAInterrogar.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_MURIENDO))
			{
				if(m_pBichoAInterrogar.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_INTERROGABLE))
				{
					switch(m_pComporUsuario.GetEstadoMovimiento())
					{
					case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
						// Manda un mensaje al bicho interrogado para que empiece a interrogar al usuario.
						m_pBichoAInterrogar.RecibeMensaje((int)TMensaje.MSG_COMPORTAMIENTO_YA_TIENES_USUARIODECIDEINTERROGAR, m_pBicho);	
						m_pComporUsuario.SetBichoInterrogado(m_pBichoAInterrogar);		
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						break;
					case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						break;
					}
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
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void		Run_YendoAPunto()
	{
		// Arrival and failure both end the action. Any other status keeps waiting.
		switch(m_pComporUsuario.GetEstadoMovimiento())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			break;
		}
	}
	private void		Run_Frenando()
	{
		// Braking ends only when the movement reports STE_CUMPLIDO.
		if(m_pComporUsuario.GetEstadoMovimiento()==CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void		GestionaOrdenInterrogar(TOrdenUsuario pOrdenUsuario)
	{
		// The order must carry a unit, and that unit must be interrogable. Otherwise the negation
		// effect plays and the action ends.
		if(pOrdenUsuario.u.pBicho!=null)
		{
			m_pBichoAInterrogar=pOrdenUsuario.u.pBicho;
			if(m_pBichoAInterrogar!=null && m_pBichoAInterrogar.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_INTERROGABLE))
			{
				bool				bCorre		=pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE;
				CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				// VeteABicho returning 0 means the approach started. Only then does the state move
				// to YENDO_A_INTERROGAR.
				if(m_pComporUsuario.VeteABicho(m_pBichoAInterrogar, bCorre, uEstadoMejor, TTipoUso.USO_APROXIMAR)==0)
				{
					m_uEstado=TEstado.YENDO_A_INTERROGAR;
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                }
				else
				{
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
			}
			else
			{
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
		}
		else
		{
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
	}
	private void		GestionaOrdenPreguntar(TOrdenUsuario pOrdenUsuario)
	{
		// The question goes to the unit recorded by an earlier interrogation. Nothing is sent when
		// no unit is recorded.
		m_pComporUsuario.ActivaIniciativaPropia(true);
		Pri_MandaPregunta(m_pComporUsuario.GetBichoInterrogado());
	}
	private void		GestionaOrdenIrAPunto(TOrdenUsuario pOrdenUsuario)
	{
		if(pOrdenUsuario.u.Pos.pSector!=null)
		{
			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool				bCorre		=pOrdenUsuario.m_Modo==TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico	uEstadoMejor=m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if(m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.Pos.Posicion, pOrdenUsuario.u.Pos.pSector, bCorre, uEstadoMejor)==0)
				m_uEstado=TEstado.YENDO_A_PUNTO;
			else
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void		GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		// Braking happens only in logical state EL_NORMAL, and only while moving. In EL_NORMAL,
		// other states ignore the order; in any other logical state, the action ends at once.
		if(m_pBicho.GetGEL().GetEstadoLogico()==CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			switch(m_uEstado)
			{
			case TEstado.YENDO_A_INTERROGAR:
				m_pComporUsuario.Frena();
				m_uEstado=TEstado.FRENANDO;
				break;
			case TEstado.YENDO_A_PUNTO:		
				m_pComporUsuario.Frena();
				m_uEstado=TEstado.FRENANDO;
				break;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}
	private void					Pri_MandaPregunta(CBicho pBichoAInterrogar)
	{
		if(pBichoAInterrogar!=null)
		{
			// bConozcoLaRespuesta starts false. The target can set it while handling
			// MSG_COMPORTAMIENTO_ME_PREGUNTAN, and it is read right after that call returns.
			TPreguntaInterrogatorio	pPregunta=new TPreguntaInterrogatorio();
			pPregunta.FLIPregunta			=m_uPreguntaAHacer;
			pPregunta.pBichoQuePregunta		=m_pBicho;
			pPregunta.bConozcoLaRespuesta	=false;
			pBichoAInterrogar.RecibeMensaje((int)TMensaje.MSG_COMPORTAMIENTO_ME_PREGUNTAN, pPregunta);
			// The answer event fires only when the target knows the answer and the world has an
			// intendencia.
			if(pPregunta.bConozcoLaRespuesta && Globals.g_pMundo.GetIntendencia()!=null)
			{
				Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uPreguntaAHacer);
			}
		}
	}

	#endregion
}
