using System;

public class CComporPinguino : CCompor
{
	// flags de init
	private const uint F_NULO = 0u;
	private const uint F_GESTOR_MOV = 1u;
	private const uint F_GESTOR_ANIM = 2u;
	private const uint F_VIGILADOR = 4u;
	private const uint F_MUERTE = 8u;
	private const uint F_OK = 15u;

	// estados
	private const uint E_NULO = 0u;
	private const uint E_INACTIVA = 1u;
	private const uint E_ESPERA_SENTADO = 2u;
	private const uint E_SIGUE_RUTA = 3u;
	private const uint E_SAL_CORRIENDO = 4u;
	private const uint E_ESPERA_A_SALVO = 5u;
	private const uint E_VUELVE_A_POS_INICIAL = 6u;

	// eventos
	private const uint F_EV_ENEMIGO_VISTO = 1u;
	private const uint F_SIENDO_ATACADO = 2u;
	private const uint F_TIENE_RUTA = 268435456u;

	private const string STR_MSB_GESTOR_MOV = "GESTOR_MOVIMIENTO";
	private const string STR_MSB_VIGILADOR = "VIGILADOR";
	private const string STR_MSB_MUERTE = "MUERTE";

	private const uint TICKS_ESPERANDO_VOLVER = 40u;
	private const uint MAX_REINTENTOS_VE_A_PUNTO = 4u;
	private const uint NUM_TICKS_ENTRE_GRITOS = 25u;
	private const float VEL_PING_RETORNO = 2.5f;
	private const float VEL_PING_HISTERICO = 5f;
	private const float DIST_HUIDA = 400f;
	private const float MIN_DIST_HUIDA = 100f;
	private const float MIN_DIST_SUELO = 0.5f;

	private uint m_uEstado;
	private uint m_uFlags;
	private uint m_uLastDir;
	private uint m_uTimer;
	private TAngulo m_tAngInicial;
	private CBicho m_pTarget;
	private CGestorMovimiento m_pGestorMov;
	private CGestorAnimPeaton m_pGestorAnimP;
	private CVigilador m_pVigilador;
	private CMuerte m_pMuerte;
	private uint m_uNumTicksEntreGritos;
	private TDescriptorPosicion m_tDescPos = new TDescriptorPosicion();
	private TDescriptorPosicion m_tDescPosInicial = new TDescriptorPosicion();

	public CComporPinguino()
	{
	}

	//INITS ---------------------------------------------------
	public override int Init(CMsb _pMsb)
	{			
		int iRes = Base.RET_FAIL;
		BorraVars();

		// Inicia el padre
		if (base.Init(_pMsb) == Base.RET_OK)
		{
			// Inicia interfaces
			UInt32 uFlags = F_NULO;
			
			m_pGestorMov = new CGestorMovimiento();
			if (m_pGestorMov != null)
			{
				CMsb pMsbGestorMovimiento = _pMsb.FindKey(STR_MSB_GESTOR_MOV);
				if (m_pGestorMov.Init(pMsbGestorMovimiento) == Base.RET_OK)
				{
					uFlags |= F_GESTOR_MOV;
				}
			}

			m_pGestorAnimP = new CGestorAnimPeaton();
			if (m_pGestorAnimP != null)
			{
				if (m_pGestorAnimP.Init() == Base.RET_OK)
				{
					uFlags |= F_GESTOR_ANIM;
				}
			}
			
			m_pVigilador = new CVigilador();
			if( m_pVigilador != null )
			{
				CMsb pMsbVigilador = _pMsb.FindKey( STR_MSB_VIGILADOR );
				if( m_pVigilador.Init( pMsbVigilador ) == Base.RET_OK )
				{
					uFlags |= F_VIGILADOR;
				}
			}			

			m_pMuerte = new CMuerte();
			if (m_pMuerte != null)
			{
				CMsb pMsbMuerte = _pMsb.FindKey(STR_MSB_MUERTE);
				if (m_pMuerte.Init(pMsbMuerte, false) == Base.RET_OK)
				{
					uFlags |= F_MUERTE;
				}
			}

			// init ok
			if (uFlags == F_OK)
			{
				PrimSonidos.PreloadSonido(Base.STR2FLI('P', 'N', 'G', 'N'));

				m_uEstado = E_INACTIVA;
				iRes = Base.RET_OK;
			}
		}
		return iRes;
	}

	public override void End()
	{
		if (IsOk())
		{
			if ( m_pGestorMov != null )
				m_pGestorMov.End();
			if ( m_pGestorAnimP != null )
				m_pGestorAnimP.End();
			if ( m_pVigilador != null )
				m_pVigilador.End();
			if ( m_pMuerte != null )
				m_pMuerte.End();

			LiberaVars();

			base.End();
		}
	}

	public override int Attach(CBicho _pBicho)
	{
		int iRes = Base.RET_FAIL;

		if (base.Attach(_pBicho) == Base.RET_OK)
		{
			m_pGestorMov.Attach(_pBicho);
			m_pGestorAnimP.Attach(_pBicho);
			m_pVigilador.Attach(_pBicho);
			m_pVigilador.LigaGestorMovimiento(m_pGestorMov);
			m_pMuerte.Attach(_pBicho);
			m_pMuerte.LigaGestorMovimiento(m_pGestorMov);

			// flags
			m_pBicho.GetFlagsVisibilidad().Set(30);
			m_pBicho.SetTipoBicho(TipoBicho.TPB_PINGUINO, null);
			m_pBicho.GetFlags().Set(F_TIENE_RUTA);
			m_pBicho.GetFlagsCursor().Set(2u);

			//inicializacion de datos
			m_tDescPosInicial.CopyFrom(m_pBicho.GetpDescPos());
			m_tAngInicial.CopyFrom(m_pBicho.GetAngulo());

			// mover
			m_pGestorMov.SetFlagsYMovilidadPatrullaje(0u, TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);
			
			iRes = Base.RET_OK;
		}
		return iRes;
	}

	public override void Detach()
	{
		m_pGestorMov.Detach();
		m_pGestorAnimP.Detach();
		m_pVigilador.DesligaGestorMovimiento();
		m_pVigilador.Detach();
		m_pMuerte.Detach();
		
		base.Detach();
	}

	// MENSAJES ----------------------------------------------------	
	public override void RecibeMensaje(int _iMensaje, object objParam )
	{
		TMensaje tipo = (TMensaje)_iMensaje;

		switch( tipo )
		{
		case TMensaje.MSG_ERES_IMPACTADO:
		{
			TMsgImpacto pImpacto = (TMsgImpacto)objParam;
			if (pImpacto != null)
			{
				m_pMuerte.RecibeImpacto(pImpacto);
				m_tDescPos.CopyFrom(pImpacto.DescPosOrigen);
				m_uFlags |= F_SIENDO_ATACADO;
			}
			break;				
		}
		}
	}
	// RUN ---------------------------------------------------------
	public override void Run()
	{
		// Once dead, no state logic, scanning or manager Run happens, but CMuerte and the timer
		// still tick.
		if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
		{
			if (m_uNumTicksEntreGritos != 0u)
				m_uNumTicksEntreGritos--;

			// VIGILADOR
			m_pVigilador.Run(1);		//Escanea

			// vemos si ha cambiado el estado de la vista
			TestVista(ref m_pTarget);
			
			switch (m_uEstado)
			{
				case E_INACTIVA:
				{
					// decide que secuencia ejecuta inicialmente
					UInt32 estadoSiguiente = E_ESPERA_SENTADO;
					if (m_pGestorMov.TestTieneRutaPropia())
					{
						m_uFlags |= F_TIENE_RUTA;
						estadoSiguiente = E_SIGUE_RUTA;
					}
					PasaEstado(estadoSiguiente);
					break;
				}

				case E_ESPERA_SENTADO:
					RunEsperaSentado();
					break;

				case E_SIGUE_RUTA:
					RunSigueRuta();
					break;

				case E_SAL_CORRIENDO:
					RunSalCorriendo();
					break;

				case E_ESPERA_A_SALVO:
					RunEsperaASalvo();
					break;

				case E_VUELVE_A_POS_INICIAL:
					RunVuelveAPosInicial();
					break;

				case E_NULO:
					break;

				default:
					break;
			} //end <switch>

			//Run de los gestores
			m_pGestorMov.Run();
			m_pGestorAnimP.Run();
		}

		//Muerte
		m_pMuerte.Run();

		//disminuimos el timer
		if (m_uTimer > 0u)
			m_uTimer--;
	}

	// POSTS ----------------------------------------------------
	public override void PostCarga()
	{
		m_pVigilador.LigaGestorMovimiento(m_pGestorMov);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_PINGUINO, null);
	}

	public override void PostInit() 
	{
		// inicializa vigilador
		CBitArray pFlagsVis = m_pBicho.GetVista().GetFlagsAQuienVeo();

		pFlagsVis.Set(1);
		pFlagsVis.Set(14);

		pFlagsVis.Set(0);
		pFlagsVis.Set(3);

		pFlagsVis.Set(4);
		pFlagsVis.Set(8);

		pFlagsVis.Set(9);
		pFlagsVis.Set(28);

		m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);
	}

	// statics ---------------------------------------------------
	private static readonly TAngulo[] CalculaPuntoDeHuida_TablaAngs = new TAngulo[]{TAngulo.c_180_Ang, TAngulo.c_225_Ang, TAngulo.c_135_Ang, TAngulo.c_270_Ang, TAngulo.c_90_Ang,
											TAngulo.c_315_Ang, TAngulo.c_45_Ang};

	// ------------------ soporte interno --------------------------- //
	// step
	private void RunEsperaSentado()
	{

		// test eventos
		UInt32 uEstadoSig = TestEventos(F_EV_ENEMIGO_VISTO | F_SIENDO_ATACADO);
		if (uEstadoSig != E_NULO)
		{
			PasaEstado(uEstadoSig);
		}
	}

	private void RunSigueRuta()
	{
		// test eventos
		UInt32 uEstadoSig = TestEventos(F_EV_ENEMIGO_VISTO | F_SIENDO_ATACADO);
		if (uEstadoSig != E_NULO)
		{
			PasaEstado(uEstadoSig);
		}
	}

	private void RunSalCorriendo()
	{
		if (m_pGestorMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)	//Hemos terminado de correr, esperamos aqui
			PasaEstado(E_ESPERA_A_SALVO);
	}

	private void RunEsperaASalvo()
	{	
		// test eventos
		UInt32 uEstadoSig = TestEventos(F_EV_ENEMIGO_VISTO | F_SIENDO_ATACADO);
		// There is no return here, so with the timer already at 0 the next state below overrides a
		// transition to E_SAL_CORRIENDO made in the same tick.
		if (uEstadoSig != E_NULO)
		{
			PasaEstado(uEstadoSig);
		}
		//Chequeamos el timer
		if (m_uTimer == 0u)
		{
			//ha pasado el tiempo de espera, regresamos al estado anterior		
			UInt32 uEstadoSig2 = E_VUELVE_A_POS_INICIAL;
			// F_TIENE_RUTA is also set on the creature flags in Attach, but only this behaviour's
			// own m_uFlags is tested here, and that is set in E_INACTIVA.
			if ((m_uFlags & F_TIENE_RUTA) != 0u)
			{
				//volvemos a estar en el mundo
				uEstadoSig2 = E_SIGUE_RUTA;
			}
			PasaEstado(uEstadoSig2);
		}
	}

	private void RunVuelveAPosInicial()
	{
		// test eventos
		UInt32 uEstadoSig = TestEventos(F_EV_ENEMIGO_VISTO | F_SIENDO_ATACADO);
		if (uEstadoSig != E_NULO)
		{
			PasaEstado(uEstadoSig);
			return;
		}

		if (m_pGestorMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			m_pGestorMov.GiraSobreMundo(m_tAngInicial, TipoGiro.TIPO_GIRO_RAPIDO);
			PasaEstado(E_ESPERA_SENTADO);
		}
	}

	private void PasaEstado(UInt32 _uEstado)
	{
		bool bCambioEstado = true;

		switch (_uEstado)
		{
		case E_ESPERA_SENTADO:
			m_pVigilador.Activar();
			m_pVigilador.Escanear();
			break;
		
		case E_SIGUE_RUTA:

			m_uLastDir = 0u; //la inicializacion de la huida la hacemos aqui
			m_pGestorMov.SigueRuta();
			m_pVigilador.Activar();
			m_pVigilador.Escanear();
			break;

		case E_SAL_CORRIENDO:
		{
			// grita
			if( m_uNumTicksEntreGritos == 0u)
			{
				PrimSonidos.PlaySonidoFisicoYLogico( Base.STR2FLI( 'P', 'N', 'G', 'N' ), 
					m_pBicho.GetPos(),
					m_pBicho.GetSector(),
					m_pBicho,
					0.75f);
				m_uNumTicksEntreGritos = NUM_TICKS_ENTRE_GRITOS;
			}

			// calcula punto de huida
			m_pVigilador.Escanear();
			m_pGestorMov.Para();

			TDescriptorPosicion tDescPosOrigen = m_pBicho.GetDescPos_INSTANCE();
			TDescriptorPosicion tDescPosDestino = new TDescriptorPosicion();
			uint iNumIntentos = 0u;
			bool bVeAPunto = false;
			// At most MAX_REINTENTOS_VE_A_PUNTO (4) attempts; if every VeAPunto fails the state
			// still becomes E_SAL_CORRIENDO, and RunSalCorriendo then moves on to E_ESPERA_A_SALVO
			// as soon as the mover is not executing.
			while (!bVeAPunto && iNumIntentos < MAX_REINTENTOS_VE_A_PUNTO)
			{
				CalculaPuntoDeHuida(tDescPosOrigen, m_pBicho.GetAngulo(), tDescPosDestino);

				// pira a punto
				// depende de si estamos en el agua o no
				TTipoMovilidad _ttmov = m_pBicho.GetSector().EsTerrenoSubmarino() ?
							TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN;

				uint _uFlagsYMovilidad = m_pBicho.GetSector().EsTerrenoSubmarino() ?
							8192u : 0u;

				if (m_pGestorMov.VeAPunto(tDescPosDestino, VEL_PING_HISTERICO, false,
						m_pBicho.GetGEL().GetEstadoLogico(),
						_ttmov, _uFlagsYMovilidad) == Base.RET_OK)
					bVeAPunto = true;
				iNumIntentos++;
			}

			break;
		}

		case E_ESPERA_A_SALVO:
			m_uLastDir = 0u;

			TAngulo nuevoAngulo = new TAngulo();
			nuevoAngulo.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_180_Ang);
			m_pGestorMov.Para();
			m_pGestorMov.GiraSobreMundo(nuevoAngulo, TipoGiro.TIPO_GIRO_RAPIDO);

			m_uTimer = TICKS_ESPERANDO_VOLVER;
			break;
		
		case E_VUELVE_A_POS_INICIAL:
			{
				uint iNumIntentos = 0u;
				bool bVeAPunto = false;
				while (!bVeAPunto && iNumIntentos < MAX_REINTENTOS_VE_A_PUNTO)
				{
					// pira a punto
					// depende de si estamos en el agua o no
					TTipoMovilidad _ttmov = m_pBicho.GetSector().EsTerrenoSubmarino() ?
								TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN;

					uint _uFlagsYMovilidad = m_pBicho.GetSector().EsTerrenoSubmarino() ?
								8192u : 0u;

					if (m_pGestorMov.VeAPunto(m_tDescPosInicial, VEL_PING_RETORNO, false,
							m_pBicho.GetGEL().GetEstadoLogico(),
							_ttmov, _uFlagsYMovilidad) == Base.RET_OK)
						bVeAPunto = true;
					iNumIntentos++;
				}
				// If no retreat could be started, this recursively enters E_ESPERA_SENTADO. The
				// outer call then overwrites m_uEstado with E_VUELVE_A_POS_INICIAL, and
				// RunVuelveAPosInicial turns and sits once the mover is idle.
				if (!bVeAPunto)
					PasaEstado(E_ESPERA_SENTADO);
				break;
			}

		case E_NULO:
		case E_INACTIVA:			
		default:
			break;
		} //switch (_uEstado)

		if (bCambioEstado )
		{
			m_uEstado = _uEstado;
		}
	}

	private uint TestEventos( uint _uEvATestear )
	{
		uint uEstadoNuevo = E_NULO;

		// No events are consumed while the death sequence is executing, so flags raised then stay
		// pending.
		if( m_pMuerte.GetEstado() != CMuerte.TEstado.ST_EJECUTANDO )
		{
			if( _uEvATestear != 0u )
			{
				uint uEventosHay = (m_uFlags & _uEvATestear);
				
				// Being hit takes priority over having seen an enemy. Only the flag that was
				// handled is cleared, so a pending sighting can trigger a new flight later.
				if((uEventosHay & F_SIENDO_ATACADO) != 0u)
				{
					m_uFlags &= ~F_SIENDO_ATACADO;
					uEstadoNuevo = E_SAL_CORRIENDO;
				}
				else if((uEventosHay&F_EV_ENEMIGO_VISTO) != 0u)
				{
					m_uFlags &= ~F_EV_ENEMIGO_VISTO;
					uEstadoNuevo = E_SAL_CORRIENDO;

				}
			}
		}
		return uEstadoNuevo;
	}

	private bool TestVista(ref CBicho _ppTarget)
	{
		bool bCambioVista = false;
		CBicho pBichoVistoAnteriormente = _ppTarget;		
		// While the attack flag is pending, no target is searched for. A previously seen target is
		// then dropped and F_EV_ENEMIGO_VISTO is cleared, so the impact's origin in m_tDescPos is
		// not overwritten.
		CBicho pTarget = (m_uFlags & F_SIENDO_ATACADO) == 0u ? BuscaTargetVista(pBichoVistoAnteriormente) : null;

		if (pTarget != pBichoVistoAnteriormente)
		{
			m_uFlags &= ~F_EV_ENEMIGO_VISTO;
			if (pTarget != null)
			{
				m_uFlags |= F_EV_ENEMIGO_VISTO;
				m_tDescPos.CopyFrom(pTarget.GetpDescPos());
			}

			_ppTarget = pTarget;
			bCambioVista = true;
		}
		return bCambioVista;
	}

	private CBicho BuscaTargetVista(CBicho _pBichoVistoAnteriormente)
	{
		CBicho ret = null;

		CDynamicSet<TBichoViendose> conjBichos = m_pVigilador.GetConjuntoBichosViendose();
		bool bTarget = false;

		for (int i = 0; i < conjBichos.Cuenta() && !bTarget; i++)
		{
			CBicho pBicho = conjBichos.GetpElem(i).pBicho;
			if (pBicho != null && !(pBicho).EstaMuertoOMuriendo())
			{
				CBitArray flagsVis = (pBicho).GetFlagsVisibilidad();
				// These bits must match the ones set in PostInit, or the penguin will see
				// creatures it never reacts to.
				if (flagsVis.IsSet(1) ||
					flagsVis.IsSet(14) ||
					flagsVis.IsSet(0) ||
					flagsVis.IsSet(3) ||
					flagsVis.IsSet(4) ||
					flagsVis.IsSet(8) ||
					flagsVis.IsSet(9) ||
					flagsVis.IsSet(28))
				{
					ret = pBicho;

					// finaliza si estamos intentando devolver bicho anterior o estabamos anteriormente viendo a nadie
					if (_pBichoVistoAnteriormente == null || _pBichoVistoAnteriormente == ret)
					{
						bTarget = true;
					}
				}
			}
		}
		return ret;
	}

	private bool CalculaPuntoDeHuida(TDescriptorPosicion _pPosOrigen, TAngulo _tAngOrigen, TDescriptorPosicion _pPosDestino)
	{
		uint SIZE_DIRECCIONES = (uint)CalculaPuntoDeHuida_TablaAngs.Length;
		bool bEncontrada = false;
		TVector3 pPosOut = new TVector3();
		TVectorCyl tVecHuida = new TVectorCyl();
		bool bIntentoHuida = false;

		bool bTerrenoTresD = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetTipo() == CDescEscenario.TTipo.TIPO3D;

		// Tries each angle of CalculaPuntoDeHuida_TablaAngs in turn from m_uLastDir, then, once
		// every angle has been tried, accepts the collision point of the next one. So the loop
		// always ends, after at most about eight passes.
		while (!bEncontrada)
		{
			//calculamos el espacio de colision que reserva el huidor por delante
			tVecHuida.CopyFrom(GlobalMembers.MakeVectorCyl(CalculaPuntoDeHuida_TablaAngs[m_uLastDir], DIST_HUIDA, 0));
			GlobalMembers.AddVector(ref pPosOut, _pPosOrigen.Posicion, _tAngOrigen, tVecHuida);

			//sector y punto de colision
			TSector pSectorOut = null;
			TVector3 puntoColision = new TVector3();

			// en 3d, hacemos tracelinmove
			if (bTerrenoTresD)
			{
				if (m_pBicho.GetSector().GetMapa().TraceLineMove3D(_pPosOrigen.Posicion, pPosOut,
					_pPosOrigen.pSector, ref pSectorOut, ref puntoColision))
				{
					//fijamos la posicion destino de la huida
					_pPosDestino.Posicion = pPosOut;
					_pPosDestino.pSector = pSectorOut;

					//salimos
					bEncontrada = true;
				}
				else
				{
					//configuramos la posicion de llegada y seguimos buscando
					_pPosDestino.Posicion = puntoColision;
					_pPosDestino.pSector = pSectorOut;
				}

				//comprobamos que nuestra distancia a recorrer sea mayor que la distancia minima de huida
				//ya que si le mandamos huir a un punto, donde la distancia sean minimas o inferiores podemos tener
				//algun problema criptico en la mecanica de movimientos del bicho, pasamos al siguiente angulo de huida
				//si probamos por este punto, quiere siginificar que tenemos un huidor sin esapcio para huir
				if (GlobalMembers.DistVector(_pPosDestino.Posicion, _pPosOrigen.Posicion) > MIN_DIST_HUIDA)
				{
					bEncontrada = true;
				}
				else if (!bIntentoHuida)
				{
					// m_uLastDir persists between calls, so a new flight starts from the last
					// angle that worked. It is reset to 0 on entering E_SIGUE_RUTA and
					// E_ESPERA_A_SALVO.
					m_uLastDir++;
					if (m_uLastDir >= SIZE_DIRECCIONES)
					{
						m_uLastDir = 0;
						bIntentoHuida = true;
					}
				}
				else
				{
					//no podemos huir del todo, nos quedamos con el punto de colision
					//y nos marchamos del bucle del while
					_pPosDestino.Posicion = puntoColision;
					_pPosDestino.pSector = pSectorOut;
					bEncontrada = true;
				}
			}
			else //fin de la primera parte del if terreno 3d
			{
				// mira a ver si ve a la siguiente posicion
				// evalua con todos los obstaculos
				TTipoMovilidad _ttmov = m_pBicho.GetSector().EsTerrenoSubmarino() ?
									TTipoMovilidad.TMOV_ALEMAN_BUCEANDO : TTipoMovilidad.TMOV_ALEMAN;
				if (m_pBicho.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(_pPosOrigen.Posicion, pPosOut,
					_pPosOrigen.pSector, _ttmov,
					ref pSectorOut, ref puntoColision))
				{
					_pPosDestino.Posicion = pPosOut;
					_pPosDestino.pSector = pSectorOut;

					bEncontrada = true;
				}
				else
				{
					_pPosDestino.Posicion = puntoColision;
					_pPosDestino.pSector = pSectorOut;
				}

				//comprobamos que nuestra distancia a recorrer sea mayor que la distancia minima de huida
				//ya que si le mandamos huir a un punto, donde la distancia sean minimas o inferiores podemos tener
				//algun problema criptico en la mecanica de movimientos del bicho, pasamos al siguiente angulo de huida
				//si probamos por este punto, quiere siginificar que tenemos un huidor sin esapcio para huir
				if (GlobalMembers.DistVector(_pPosDestino.Posicion, _pPosOrigen.Posicion) > MIN_DIST_HUIDA)
				{
					bEncontrada = true;
				}
				else if (!bIntentoHuida)
				{
					m_uLastDir++;
					if (m_uLastDir >= SIZE_DIRECCIONES)
					{
						m_uLastDir = 0;
						bIntentoHuida = true;
					}
				}
				else
				{
					//no podemos huir del todo, nos quedamos con el punto de colision
					//y nos marchamos del bucle del while
					_pPosDestino.Posicion = puntoColision;
					_pPosDestino.pSector = pSectorOut;
					bEncontrada = true;
				}

			}//fin en el else
		}
		// Only 3D scenarios get this adjustment. A destination below the floor height is raised to
		// 0.5 above it, e.g. floor 12.0 gives z = 12.5.
		if (bTerrenoTresD)
		{
			//ajuste del punto de destino para que no quede por debajo del piso
			float altSector = _pPosDestino.pSector.GetAltura(_pPosDestino.Posicion.x, _pPosDestino.Posicion.y);
			if (_pPosDestino.Posicion.z < altSector)
			{
				_pPosDestino.Posicion.z = MIN_DIST_SUELO + altSector;
			}
		}
		// True means every direction came up short of MIN_DIST_HUIDA, so the returned destination
		// may be under 100 units away.
		return bIntentoHuida;
	}

	// vars
	void BorraVars()
	{
		m_uEstado					= E_NULO;
		m_uFlags					= F_NULO;
		m_uLastDir					= 0u;
		m_uTimer					= 0u;
		m_tDescPos.Posicion			= TVector3.Zero;
		m_tDescPos.pSector			= null;
		m_tDescPosInicial.Posicion	= TVector3.Zero;
		m_tDescPosInicial.pSector	= null;
		m_tAngInicial.SetZero();			
		m_pTarget					= null;
		m_pGestorMov				= null;
		m_pGestorAnimP				= null;
		m_pVigilador				= null;
		m_pMuerte					= null;
		m_uNumTicksEntreGritos = 0u;
	}
	
	void LiberaVars()
	{
		m_pGestorMov = null;
		m_pGestorAnimP = null;
		m_pVigilador = null;
		m_pMuerte = null;
	}

	int MiSav( ISavRW _pRW )  
	{
		_pRW.savSerialiseInstance< CGestorMovimiento >( ref m_pGestorMov );
		_pRW.savSerialiseInstance< CGestorAnimPeaton >( ref m_pGestorAnimP );
		_pRW.savSerialiseInstance< CVigilador >( ref m_pVigilador ); 
		_pRW.savSerialiseInstance< CMuerte >( ref m_pMuerte );
	 	return 0;
	}

	public override int Serialise( ISavRW _pRW )
	{
		if( _pRW.IsReading() )
		{
			// On load, the references are cleared first, then MiSav recreates the four
			// sub-components from the stream after the plain fields are read.
			BorraVars();
		}

		base.Serialise( _pRW );

		if( IsOk() )
		{
			m_uEstado                   = _pRW.savType( m_uEstado );
			m_uFlags                    = _pRW.savType( m_uFlags );
			m_uLastDir                  = _pRW.savType( m_uLastDir );
			m_uTimer                    = _pRW.savType( m_uTimer );
			m_tDescPos.Serialise(_pRW);
			m_tDescPosInicial.Serialise(_pRW);
			m_tAngInicial               = _pRW.savType( m_tAngInicial );
			m_pTarget                   = _pRW.savPtr( m_pTarget );
			m_uNumTicksEntreGritos		= _pRW.savType( m_uNumTicksEntreGritos );
			MiSav( _pRW );
		}

		return 0;
	}
}
