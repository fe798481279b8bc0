/*
 * Runs a user action in which a creature walks to a locked door, sector door or box, turns toward
 * it, plays a forcing sequence and sends the target a force message. RecibeOrdenUsuario sends
 * force orders to ordenAbreBicho, which checks puedoAbrir, locks the lockpick or key in the
 * inventory and starts movement. Run moves through E_VE, E_GIRA and E_ABRE via ordenGirar and
 * ordenAbrir. IniciaDesactivacion is the shared exit: if the target was not yet opened while in
 * E_ABRE, it still sends the force message to doors and boxes, then unlocks the tool and clears
 * the state.
 */
using UnityEngine;

//--------------------------------------------------------------------------------

public class CAUForzarCerradura : CAcUsuario
{
	//----------

	private int m_uEstado;
	/// <summary>
	/// Set once the force message has been sent for the current target, so that IniciaDesactivacion
	/// and ordenAbreBicho do not send it a second time.
	/// </summary>
	private bool m_bAbierto;
	/// <summary>
	/// Chooses which inventory item is locked and unlocked (lockpick or key), whether SEC_FORZAR
	/// plays, and which puedoAbrir rules apply.
	/// </summary>
	private bool m_bConGanzua;
	/// <summary>
	/// Target of the current job, saved as a pointer; it is null whenever the state is E_INACTIVO
	/// after BorraVars.
	/// </summary>
	private CBicho m_pBichoAForzar;
	

	////////////////////////////////
	// METODOS
	////////////////////////////////

	//-------------------------------------------------------------------------
	public CAUForzarCerradura()
	{
	}

	//-------------------------------------------------------------------------
	public override void End() 
	{
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	//-------------------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		// Leaves the action E_INACTIVO with no target before the base Init runs.
		BorraVars();
		return base.Init(pMsb);
	}

	//-------------------------------------------------------------------------
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return(base.Attach(pBicho, pComporUsuario));
	}

	//-------------------------------------------------------------------------
	public override void Run() 
	{
		base.Run();

		// The state is stored as an int and compared with cast enum values; E_INACTIVO falls to
		// the default and does nothing.
		switch (m_uEstado)
		{
			case (int)eEstado.E_VE:
			{
				runVe();
				break;
			}

			case (int)eEstado.E_FRENA:
			{
				runFrena();
				break;
			}
			case (int)eEstado.E_GIRA:
			{
				runGira();
				break;
			}

			case (int)eEstado.E_ABRE:
			{
				runAbre();
				break;
			}

			default:
			{
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) 
	{
		bool bhemosRecibido = true;

		// A null order is reported as received (true) without acting on it.
		if (pOrdenUsuario != null)
		{
			// Both force verbs go to the same handler; it returns true even if ordenAbreBicho
			// refuses the target.
			switch (pOrdenUsuario.m_Verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA:
				case TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA:
				{
					ordenAbreBicho(pOrdenUsuario);
					break;
				}

				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				{
					ordenDejarDeIr(pOrdenUsuario);
					break;
				}
				//El abrir con llave, no aplica a este AcU
				default:
				{
					bhemosRecibido = false;
				}
				break;
			}
		}

		return(bhemosRecibido);
	}

	//-------------------------------------------------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) 
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	//-------------------------------------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) 
	{
		// When the exit is not a normal finish, the playing sequence is removed first.
		if (Motivo != TMotivoDesactivacion.FIN_ACCION)
		{
			m_pComporUsuario.QuitaSecuencia();	// Para que no rompa un pie en caso de que tenga el Hum activado
		}
		
		// si no me han abortado a mitad de misión, elijo frame de abertura de la puerta
		if (!m_bAbierto &&
			m_uEstado == (int)eEstado.E_ABRE &&
			m_pBichoAForzar != null)
		{
			
			//elegimos frame de abierto
			m_pComporUsuario.ActivaFramesRepresentativos(1);
			// Only doors and boxes get a message here. A sector door interrupted during E_ABRE is
			// left unopened, since it only opens in runAbre.
			switch (m_pBichoAForzar.GetTipoBicho())
			{
				case TipoBicho.TPB_PUERTA:
				{
					//dispara el evento de forzar la puerta
					if (puedoAbrir(m_pBichoAForzar))
					{
						if (m_bConGanzua)
						{
							m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
						}
						else
						{
							m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
						}
					}
					break;
				}

				case TipoBicho.TPB_CAJA:
				{
					//dispara el evento de forzar la caja
					if (puedoAbrir(m_pBichoAForzar))
					{
						m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CAJA, null);
					}
					break;
				}
				default:
					break;
			}
		}

		//volvemos a dejar transferible el objeto que estabamos usando
		if (m_bConGanzua)
		{
			// Must run before BorraVars, which clears m_bConGanzua that decides whether the
			// lockpick or the key is unlocked.
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, false);
		}
		else
		{
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
		}
		// Undoes SetApartable(false) from ordenAbrir, so the creature can be pushed aside again.
		m_pBicho.SetApartable(true);
		m_pComporUsuario.Para();
		BorraVars();
		m_pComporUsuario.ActivaIniciativaPropia(false);

		m_bAbierto = false;
		m_bConGanzua = false;
	}

	//-------------------------------------------------------------------------
	public override bool CompruebaEstasActiva() 
	{
		// Active in every state except E_INACTIVO, including E_FRENA while braking.
		return((m_uEstado) != (int)eEstado.E_INACTIVO);
	}

	//--------------------------------------------------------------------------------
	public override bool CompruebaPuedesSerDesactivada() 						{	return(true);	}

	//--------------------------------------------------------------------------------
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);

		CContenedor pContenedor = m_pBicho.GetContenedor();
		if (pContenedor != null)
		{
			// Holding a lockpick sets a carry flag and marks the ally as able to use a safe;
			// holding a key sets a different carry flag.
			if (pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_GANZUA))
			{
				pInfoAliado.FlagsLleva.SetFlagNum(30);
				pInfoAliado.FlagsPuedeUsar.Set(CBicho.TFlagsUsar.FU_CAJAFUERTE);
			}
			if (pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_LLAVE))
			{
				pInfoAliado.FlagsLleva.SetFlagNum(48);
			}
		}
	}

	//-------------------------------------------------------------------------
	public override IdAU.Val GetId()											{	return IdAU.Val.ID_AU_FORZAR_CERRADURA;	}

	//-------------------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{

			// The state is written as an int and the target through savPtr; the read order must
			// match the write order.
			m_uEstado			= _pRW.savType(m_uEstado);
			m_bAbierto			= _pRW.savType(m_bAbierto);
			m_bConGanzua		= _pRW.savType(m_bConGanzua);
			m_pBichoAForzar		= _pRW.savPtr(m_pBichoAForzar);
		}

		return(0);
	}


	//-------------------------------------------------------------------------
	void BorraVars() 															
	{
		m_pBichoAForzar = null;
		m_uEstado = (int)eEstado.E_INACTIVO;
		m_bAbierto = false;
		m_bConGanzua = false;
	}

	//-------------------------------------------------------------------------
	private void LiberaVars() 												{}
							   
	/////////////////////////////////////////
	// METODOS PRIVADOS
	/////////////////////////////////////////

	//-------------------------------------------------------------------------
	private void runVe()
	{
		// Arrival starts the turn through ordenGirar; a failed walk ends the action.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				ordenGirar();
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	private void runFrena()
	{
		// Any state other than still running ends the action, whether the brake completed or
		// failed.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			IniciaDesactivacion();
		}
	}

	//-------------------------------------------------------------------------
	private void runGira()
	{
		// When the turn completes, ordenAbrir rechecks the target and starts the forcing sequence.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				ordenAbrir();
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	private void runAbre()
	{
		CGestorAnimPeaton.TEstadoEjecucion AnimEstaEjecutandose = m_pComporUsuario.GetEstadoAnim();

		switch (AnimEstaEjecutandose)
		{
			// While the sequence plays, the target is rechecked every frame, so if it is opened by
			// other means the action stops early.
			case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
			{
				if (!puedoAbrir(m_pBichoAForzar))
				{
					IniciaDesactivacion();
				}
				break;
			}
			// On completion, the matching message is sent and m_bAbierto is set before
			// deactivating, so IniciaDesactivacion does not send the message again.
			case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
			{
				switch (m_pBichoAForzar.GetTipoBicho())
				{
					case TipoBicho.TPB_PUERTA:
					{
						if (puedoAbrir(m_pBichoAForzar))
						{
							//dispara el evento de abrir la puerta
							if (m_bConGanzua)
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
							}
							else
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
							}
							m_bAbierto = true;
						}
						break;
					}
					case TipoBicho.TPB_CAJA:
					{
						//dispara el evento de abrir la caja
						if (puedoAbrir(m_pBichoAForzar))
						{
							m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CAJA, null);
							m_bAbierto = true;
						}
						break;
					}
					case TipoBicho.TPB_PUERTASECTOR:
					{
						//dispara el evento de abrir la puerta sectorial
						if (puedoAbrir(m_pBichoAForzar))
						{
							if (m_bConGanzua)
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
							}
							else
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
							}
							m_bAbierto = true;
						}
						break;
					}
				}
				IniciaDesactivacion();
				break;
			}
			// Any other animation state ends the action with m_bAbierto false; in E_ABRE this
			// makes IniciaDesactivacion force a door or box anyway.
			default:
			{
				IniciaDesactivacion();
				break;
			}
		}
	}

	//-------------------------------------------------------------------------
	private void ordenAbreBicho(TOrdenUsuario pOrdenUsuario)
	{
		// m_bConGanzua is changed only for the duration of the check on the new target, because
		// the code below still needs the previous job's value.
		bool bConGanzuaAnterior = m_bConGanzua;
		// With the verbs that RecibeOrdenUsuario routes here this is always true, so the new
		// target is checked under the lockpick rules.
		m_bConGanzua = (pOrdenUsuario.m_Verbo != TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE);
		bool bPuedoAbrirNuevo = puedoAbrir(pOrdenUsuario.u.pBicho);
		m_bConGanzua = bConGanzuaAnterior;

		// A target that cannot be opened is ignored without sound or deactivation, and any current
		// job carries on.
		if (bPuedoAbrirNuevo)
		{
			//abortamos ultima orden si estabamos abriendo uno
			if (m_uEstado == (int)eEstado.E_ABRE &&
				!m_bAbierto &&
				m_pBichoAForzar != null)
			{
				m_pComporUsuario.QuitaSecuencia();

				//elegimos frame de abierto
				m_pComporUsuario.ActivaFramesRepresentativos(1);
				// A previous job that was mid-sequence is completed at once before switching: its
				// message is sent and its tool unlocked. Sector doors get no message here.
				switch (m_pBichoAForzar.GetTipoBicho())
				{
					case TipoBicho.TPB_PUERTA:
					{
						//dispara el evento de forzar la puerta
						if (puedoAbrir(m_pBichoAForzar))
						{
							if (m_bConGanzua)
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
								Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, false);
							}
							else
							{
								m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CERRADURA, null);
								Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
							}
						}
						break;
					}

					case TipoBicho.TPB_CAJA:
					{
						//dispara el evento de forzar la caja
						if (puedoAbrir(m_pBichoAForzar))
						{
							m_pBichoAForzar.RecibeMensaje((int)TMensaje.MSG_FUERZA_CAJA, null);
							Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, false);
						}
						break;
					}
					default:
						break;
				}
				
				// Marks the old job done and idle so the unlock and messages above are not
				// repeated for it.
				m_bAbierto = true;
				m_uEstado = (int)eEstado.E_INACTIVO;
					
			}
			//cogemos nuevo bicho a abrir
			m_pBichoAForzar = pOrdenUsuario.u.pBicho;

			// Si era específicamente la de forzar cerradura es que sí iba con ganzúa
			m_bConGanzua = true;

			// Pero si era esta otra, es que no iba con ganzúa
			if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE)
			{
				m_bConGanzua = false;
			}

			// Y ahora ponemos el objeto correspondiente para que aparezca indisponible en el inventario
			if (m_bConGanzua)
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, true);
			}
			else
			{
				Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, true);
			}
		
			// The run mode of the order carries over to every path below, together with the
			// logical state the behaviour picks for moving.
			bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

			CGestorEstadosLogicos.TEstadoLogico uEstadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

			bool bNosVamos = true;
			// bNosVamos stays true for any target type not listed and for any failed path request,
			// which leads to the negation sound and deactivation.
			switch (m_pBichoAForzar.GetTipoBicho())
			{
				case TipoBicho.TPB_PUERTA:
				{
					//comprobamos que podemos ir al destino
					if (m_pComporUsuario.VeteABicho(m_pBichoAForzar, bCorriendo, uEstadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_FORZAR_PUERTA) == Base.RET_OK)
					{	
						//afirmacion positiva
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
					
						m_bAbierto = false;
						m_uEstado = (int)eEstado.E_VE;
						m_pComporUsuario.ActivaIniciativaPropia(true);
				
						bNosVamos = false;
					}
					break;
				}

				case TipoBicho.TPB_PUERTASECTOR:
				{
					//comprobamos que podemos ir al destino
					TInfoPuertaSector pInfoPuerta = (TInfoPuertaSector)m_pBichoAForzar.GetInfoEspecial();
					// A sector door can be approached from two points; EligeCaminoMasCorto chooses
					// the shorter route and writes the chosen index into uIndiceDesc.
					TDescriptorPosicion[] pDescPos = new TDescriptorPosicion[2];
					pDescPos[0] = new TDescriptorPosicion( pInfoPuerta.CalcP0(m_pBicho) );
					pDescPos[1] = new TDescriptorPosicion( pInfoPuerta.CalcP1(m_pBicho) );
					int iNumDestinos = 2;
					uint uIndiceDesc = 0;
					if (m_pComporUsuario.EligeCaminoMasCorto(pDescPos, iNumDestinos, bCorriendo, ref uIndiceDesc, uEstadoLogicoMasAdecuadoParaMoverse) == Base.RET_OK)
					{	
						//afirmacion positiva
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

						m_pComporUsuario.ActivaIniciativaPropia(true);
						m_bAbierto = false;
						m_uEstado = (int)eEstado.E_VE;
				
						bNosVamos = false;
					}
					break;
				}

				case TipoBicho.TPB_CAJA:
				{
					//comprobamos que podemos ir al destino
					if (m_pComporUsuario.VeteABicho(m_pBichoAForzar, bCorriendo, uEstadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_APROXIMAR) == Base.RET_OK)
					{	
						//afirmacion positiva
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
						
						m_uEstado = (int)eEstado.E_VE;
						m_bAbierto = false;
						m_pComporUsuario.ActivaIniciativaPropia(true);
				
						bNosVamos = false;
					}
					break;
				}
			}

			if (bNosVamos)
			{
				//afirmacion negativa
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);

				// no podíamos ir al destino
				IniciaDesactivacion();
			}
		}
	}

	//-------------------------------------------------------------------------
	private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
	{
		switch (m_uEstado)
		{
			case (int)eEstado.E_VE:
			{
				// Braking is used only in the normal logical state; in any other state the action
				// ends at once.
				if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
				{
					m_pComporUsuario.Frena();
					m_uEstado = (int)eEstado.E_FRENA;
				}
				else
				{
					IniciaDesactivacion();
				}
				break;
			}

			default:
			{
				IniciaDesactivacion();
				break;
			}
		}	
	}

	//-------------------------------------------------------------------------
	private void ordenGirar()
	{
		// The target is rechecked after the walk, because it may have been opened or the tool lost
		// along the way.
		if (puedoAbrir(m_pBichoAForzar))
		{
			TipoBicho Tipo = m_pBichoAForzar.GetTipoBicho();
			switch (Tipo)
			{
				case TipoBicho.TPB_PUERTA:
				{
					// The creature faces the door's angle plus 180 degrees; for example, a door at
					// 30 degrees gives 210.
					TAngulo AngContrario = new TAngulo();
					AngContrario.SetSuma(TAngulo.c_180_Ang, m_pBichoAForzar.GetAngulo());
					m_pComporUsuario.GiraSobreMundo( AngContrario );
				}
				break;
				
				case TipoBicho.TPB_CAJA:
					m_pComporUsuario.EncaraHaciaPosicion(m_pBichoAForzar.GetpDescPos());
					break;

				case TipoBicho.TPB_PUERTASECTOR:
				{
					// Heading from the creature toward the sector door, using only the x and y
					// components of the difference.
					TVector3 Vect = new TVector3();
					GlobalMembers.SubVector(ref Vect, m_pBichoAForzar.GetPos(), m_pBicho.GetPos());
					TAngulo Angulo = new TAngulo();
					Angulo.SetFromVector(Vect.x, Vect.y);
					m_pComporUsuario.GiraSobreMundo( Angulo );

				}
				break;
			}
			
			// E_GIRA is entered for every type; a type that is not listed starts no turn, and
			// runGira then waits on the movement state that is already there.
			m_uEstado = (int)eEstado.E_GIRA;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	//-------------------------------------------------------------------------
	private void ordenAbrir()
	{
		if (puedoAbrir(m_pBichoAForzar))
		{
			if (m_pBicho.EstaAgachado() == true)
			{
				if (m_bConGanzua == true)
				{	
					// The forcing sequence is set only when using a lockpick; with a key, runAbre
					// acts on whatever animation state is current.
					m_pComporUsuario.PonSecuencia((uint)Sequence.SEC_FORZAR);
				}
			}
			else
			{
				if (m_bConGanzua == true)
				{	
					m_pComporUsuario.PonSecuencia((uint)Sequence.SEC_FORZAR);
				}
			}

			// The creature is made non-pushable while forcing; IniciaDesactivacion sets it back to
			// pushable.
			m_pBicho.SetApartable(false);
			m_uEstado = (int)eEstado.E_ABRE;

		}
		else
		{
			IniciaDesactivacion();
		}	
	}
	
	//-------------------------------------------------------------------------
	private bool puedoAbrir(CBicho pBichoAForzar)
	{
		bool bPuedo = false;

		if (pBichoAForzar != null)
		{
			// Either a lockpick or a key in the inventory is enough here; the type rules below
			// decide using m_bConGanzua.
			if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_GANZUA) ||
				m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_LLAVE))
			{
				TipoBicho Tipo = pBichoAForzar.GetTipoBicho();
				switch (Tipo)
				{
					case TipoBicho.TPB_PUERTA:
					{
						// A door qualifies if it is key-locked and forceable, or, without a
						// lockpick, if it is padlocked.
						TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoAForzar.GetInfoEspecial();
						if (pInfoPuerta.EstaCerradaConLLave() && pInfoPuerta.EsForzable())
						{
							bPuedo = true;
						}
						else
						{
							 // Si está candada, también se puede abrir cuando no se va con ganzúa
							if (pInfoPuerta != null && 
								pInfoPuerta.EstaCandada() && 
								!m_bConGanzua)
							{
								bPuedo = true;
							}
						}
						break;
					}
					case TipoBicho.TPB_CAJA:
					{
						// A box qualifies only when it is locked with keys, whatever the tool.
						TInfoCaja pInfoCaja = (TInfoCaja)pBichoAForzar.GetInfoEspecial();
						if (pInfoCaja.EstaCerradaConLlaves())
						{
							bPuedo = true;
						}
						break;
					}
					case TipoBicho.TPB_PUERTASECTOR:
					{
						// A sector door qualifies only when it is blocked and a lockpick is being
						// used.
						TInfoPuertaSector pInfoPuertaSector = (TInfoPuertaSector)pBichoAForzar.GetInfoEspecial();
						if (pInfoPuertaSector != null &&
							pInfoPuertaSector.EstaBloqueada() &&
							m_bConGanzua)
						{
							bPuedo = true;
						}
						break;
					}
				}
			}
		}

		// Any other target type returns false.
		return(bPuedo);
	}
	//////////////////////////////////////
	// VARIABLES
	//////////////////////////////////////
	private enum eEstado
	{
		/// <summary>
		/// These values are stored as ints in m_uEstado and in save data; E_INACTIVO is the zero
		/// value that BorraVars sets.
		/// </summary>
		E_INACTIVO,
		E_VE,
		E_FRENA,
		E_GIRA,
		E_ABRE
	}
};
