
public class CComporMorsa : CCompor
{

	/// <summary>
	/// Each sub-object sets its bit only when its Init succeeds; Init returns RET_OK only when all
	/// four bits make up F_OK.
	/// </summary>
	const uint F_NULO = 0x0;
	const uint F_GESTOR_MOV = 0x1;
	const uint F_GESTOR_ANIM = 0x2;
	const uint F_VIGILADOR = 0x4;
	const uint F_MUERTE = 0x8;
	const uint F_OK = F_GESTOR_MOV | F_GESTOR_ANIM | F_VIGILADOR | F_MUERTE;

	// -----------------------------------------------------------------------------------
	// Estados --> Actividades
	const uint E_NULO = 0X0;
	/// <summary>
	/// State codes kept in m_uEstado. E_NULO means no change, which is what TestEventos returns
	/// when nothing is pending.
	/// </summary>
	const uint E_INACTIVA = 0x1;
	const uint E_ESPERA_SENTADO = 0x2;
	const uint E_SIGUE_RUTA = 0x3;
	const uint E_APROXIMACION_TARGET = 0x4;
	const uint E_BUSCANDO_TARGET_PERDIDO = 0x5;
	const uint E_ATACA = 0x6;
	const uint E_ATACADO_DESDE_POS = 0x7;
	const uint E_VUELVE_POS_INICIAL = 0x8;

	// Flags --> Estímulos
	const uint F_EV_TARGET_VISTA = 0x1;
	const uint F_CAMBIO_POS_TARGET = 0x2;
	const uint F_SIENDO_ATACADO = 0x4;

	/// <summary>
	/// This is kept in m_uFlags and is also set on the body's own flags in Attach. It decides
	/// whether the walrus falls back to following its route or to sitting.
	/// </summary>
	const uint F_TIENE_RUTA = 0x10000000;

	// -----------------------------------------------------------------------------------
	const string STR_MSB_GESTOR_MOV = "GESTOR_MOVIMIENTO";
	const string STR_MSB_VIGILADOR	= "VIGILADOR";
	const string STR_MSB_MUERTE	= "MUERTE";

	// Velocidad con la que regresa a su posición inicial.
	const float VEL_MORSA_RETORNO	= 2.5f;
	const float VEL_MORSA_CABREADA	= 2.5f;

	/// <summary>
	/// RunAtaca sends the bite on the tick when the countdown from TICKS_ENTRE_MORDISCOS reaches
	/// this value, so 40 - 25 = 15 ticks after the attack starts.
	/// </summary>
	const uint TICK_MANDA_IMPACTO = 25;

	const uint TICKS_ENTRE_MORDISCOS = 40;

	/// <summary>
	/// HaCambiadoDePos counts any distance above zero as a move, so even the smallest shift sets
	/// F_CAMBIO_POS_TARGET.
	/// </summary>
	const float DIST_ZERO_FLOAT = 0;

	const uint TICKS_ESPERA_BUSCANDO_TARGET_PERDIDO = 50;

	// estas constantes son para detecatar si un personaje que está ruteando,
	// se está autoengañando y vuelve "sobre sus pasos"
	const float MIN_LONGITUD_PERMITIDA = 600; // en unidades MUNDO
	/// <summary>
	/// A chase is given up when the route is longer than 600 and also longer than 4 times the
	/// straight distance. A target 100 away behind a 700 route is dropped, because 700 &gt; 600 and
	/// 700 &gt; 400.
	/// </summary>
	const uint MULTIPLICADOR_DIST = 4;

	private uint m_uEstado;

	// Flags de diferentes estímulos acumulados; se ponene en TestVista o en el
	// RecibeMensaje
	private uint m_uFlags;

	// es un timer de uso general; lo puede usar el estado y lo decrementa el
	// Run
	private uint m_uTimer;

	// Después de la vista o el aviso de impacto tenemos el descpos al
	// target. Ojo, es la última posición conocida.
	private TDescriptorPosicion m_tDescPos = new TDescriptorPosicion();

	// Descriptor de la posición del target que me ha atacado
	private TDescriptorPosicion m_tPosAtacante = new TDescriptorPosicion();

	// posición a la que tiene que regresar después de  atacar o perseguir a un
	// bicho
	private TDescriptorPosicion m_tPosInicial = new TDescriptorPosicion();

	// Ángulo inicial que tenía el objeto en la posColocación. Si no tienen
	// ninguna (o no está instanciando en ella) es simplemente la que tiene al
	// inicio de la misión.
	private TAngulo m_tAngInicial;

	// Puntero al bicho que está viendo; si está disparando a alguien, también es
	// él.
	private CBicho m_pTarget;

	// objeto encargado de mover al bicho (segurián)
	private CGestorMovimiento m_pGestorMov;

	// objeto que gestiona las animaciones del peatón.
	private CGestorAnimPeaton m_pGestorAnimP;

	// Objeto encargado de mirar la vista y los sonidos y generar estímulos.
	private CVigilador m_pVigilador;

	// Objeto encargado de recibir impactos, y matar al personaje cuando llega su
	// hora
	private CMuerte m_pMuerte;

	private CGestorVictimasIgnorables m_GVI = new CGestorVictimasIgnorables();

	// *********************************************************************
	//
	//			Métodos Públicos
	//
	// *********************************************************************
	public CComporMorsa ()
	{
	}

	// No hay destructor, porque la clase base es abstracta y no tiene destructor
	// virtual

	// ----------------------------------------------------------------------
	override public int Init (CMsb _pMsb)
	{
		int iRes = Base.RET_FAIL;

		BorraVars ();

		// BorraVars has to run first so that an object being reused starts again from E_NULO with
		// no sub-objects.
		if (base.Init (_pMsb) == Base.RET_OK) {
			uint uiFlagOk = F_NULO;

			// Inicializamos el GESTOR MOVIMIENTO 
			m_pGestorMov = new CGestorMovimiento ();
			if (m_pGestorMov != null) {
				CMsb pMsb = _pMsb.FindKey (STR_MSB_GESTOR_MOV);
				if (m_pGestorMov.Init (pMsb) == Base.RET_OK) {
					uiFlagOk |= F_GESTOR_MOV;
				}
			}

			// Inicializamos el GESTOR DE ANIMACIONES DE PEATÓN
			m_pGestorAnimP = new CGestorAnimPeaton ();
			if (m_pGestorAnimP != null && (m_pGestorAnimP.Init () == Base.RET_OK))
			{
				uiFlagOk |= F_GESTOR_ANIM;
			}

			m_pVigilador = new CVigilador ();
			if (m_pVigilador != null) {
				CMsb pMsb = _pMsb.FindKey (STR_MSB_VIGILADOR);
				if (m_pVigilador.Init (pMsb) == Base.RET_OK) {
					uiFlagOk |= F_VIGILADOR;
				}
			}

			m_pMuerte = new CMuerte ();
			if (m_pMuerte != null) {
				CMsb pMsb = _pMsb.FindKey (STR_MSB_MUERTE);
				if (m_pMuerte.Init (pMsb, false) == Base.RET_OK) // No comprueba si el
				// entorno es invulnerable
				{
					uiFlagOk |= F_MUERTE;
				}
			}

			if (uiFlagOk == F_OK) {
				m_uEstado = E_INACTIVA;

				// Sonidos
				PrimSonidos.PreloadSonido (Base.STR2FLI ('M', 'O', 'R', 'S'));

				iRes = Base.RET_OK;
			} else {
				iRes = Base.RET_FAIL;
			}

			// This runs even when Init fails, so the ignore list is always initialised whenever
			// the base Init succeeded.
			m_GVI.Init ();
		}

		return iRes;
	}

	// ----------------------------------------------------------------------
	override public void End ()
	{
		if (IsOk ()) {
			if (m_pGestorMov != null) {
				m_pGestorMov.End ();
			}
			if (m_pGestorAnimP != null) {
				m_pGestorAnimP.End ();
			}
			if (m_pVigilador != null) {
				m_pVigilador.End ();
			}
			if (m_pMuerte != null) {
				m_pMuerte.End ();
			}

			m_GVI.End ();

			// Fin de las variables de instancia
			LiberaVars ();

			base.End ();
		}
	}

	// ----------------------------------------------------------------------
	override public int Attach (CBicho _pBicho)
	{
		int iRes = Base.RET_FAIL;

		if (base.Attach (_pBicho) == Base.RET_OK) {
			// These calls assume Init succeeded. The sub-objects are dereferenced without null
			// checks.
			m_pGestorMov.Attach (m_pBicho);

			m_pGestorAnimP.Attach (m_pBicho);

			m_pVigilador.Attach (m_pBicho);
			m_pVigilador.LigaGestorMovimiento (m_pGestorMov);

			m_pMuerte.Attach (m_pBicho);
			m_pMuerte.LigaGestorMovimiento (m_pGestorMov);

			// Este flag indica que es visto en todo momento por lo que
			// engloben su rango.
			m_pBicho.GetFlagsVisibilidad().Set (28);
			m_pBicho.SetTipoBicho (TipoBicho.TPB_MORSA, null);
			m_pBicho.GetFlags().Set (F_TIENE_RUTA);

			// Cursor de amenaza
			// Hasta que no lo cambie el movimiento
			m_pBicho.GetFlagsCursor().Set (2u);

			// Guardamos la posición inicial y el ángulo inicial
			m_tPosInicial.CopyFrom (m_pBicho.GetpDescPos ());
			// The home position and heading are taken at attach time. E_VUELVE_POS_INICIAL walks
			// back to this position and RunVuelvePosInicial turns to this heading.
			m_tAngInicial.CopyFrom (m_pBicho.GetAngulo ());

			//----------------
			// Seteamos los parámetros de por donde nos podemos mover
			m_pGestorMov.SetFlagsYMovilidadPatrullaje (0, TTipoMovilidad.TMOV_ALEMAN_ANFIBIO);

			iRes = Base.RET_OK;
		}

		return iRes;
	}

	// ----------------------------------------------------------------------
	override public void Detach ()
	{
		m_pGestorMov.Detach ();
		m_pGestorAnimP.Detach ();
		m_pVigilador.DesligaGestorMovimiento ();
		m_pVigilador.Detach ();
		m_pMuerte.Detach ();

		base.Detach ();
	}

	// ----------------------------------------------------------------------
	override public void RecibeMensaje (int _iMensaje, object objParam)
	{
		// Only impacts are handled here. The attacker's origin is stored so that
		// E_ATACADO_DESDE_POS can look at it, and the flag is checked on the next Run.
		TMensaje msg = (TMensaje)_iMensaje;
		switch (msg) {
		case TMensaje.MSG_ERES_IMPACTADO:
			TMsgImpacto _pMsgImp = (TMsgImpacto)objParam;
			if (_pMsgImp != null) {
				m_pMuerte.RecibeImpacto (_pMsgImp);
				m_tPosAtacante.CopyFrom (_pMsgImp.DescPosOrigen);
				m_uFlags |= F_SIENDO_ATACADO;
			}
			break;
		}
	}

	// ----------------------------------------------------------------------
	override public void Run ()
	{
		// While dead, the states and the movement and animation managers stop, but the death
		// manager and the timer still run every tick.
		if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO) {
			// Ejecutamos la lista de víctimas a ignorar
			m_GVI.RunVictimasAIgnorar ();

			m_pVigilador.Run (1);

			// Hemos conseguido una nueva o vemos a la misma, cambiamos el target.
			//  Recuerda que si pierde el target recuerda la última pos en la que lo
			// vio
			TestVista (ref m_pTarget);
			switch (m_uEstado) {
			case E_INACTIVA:
				uint _dbg_uPosNueva = E_ESPERA_SENTADO;
				// The route check happens only once, on the first Run out of E_INACTIVA. After
				// that the decision is remembered in F_TIENE_RUTA.
				if (m_pGestorMov.TestTieneRutaPropia ()) {
					m_uFlags |= F_TIENE_RUTA;
					_dbg_uPosNueva = E_SIGUE_RUTA;
				}
				PasaEstado (_dbg_uPosNueva);
				break;
			case E_ESPERA_SENTADO:
				RunEsperaSentado ();
				break;
			case E_SIGUE_RUTA:
				RunSigueRuta ();
				break;
			case E_APROXIMACION_TARGET:
				RunAproximacionTarget ();
				break;
			case E_BUSCANDO_TARGET_PERDIDO:
				RunBuscandoTargetPerdido ();
				break;
			case E_ATACA:
				RunAtaca ();
				break;
			case E_ATACADO_DESDE_POS:
				RunAtacadoDesdePos ();
				break;
			case E_VUELVE_POS_INICIAL:
				RunVuelvePosInicial ();
				break;
			}

			// Llamadas a los gestores --------------------------
			m_pGestorMov.Run ();
			m_pGestorAnimP.Run ();
		}
		// El gestor de muerte se ejecuta siempre
		m_pMuerte.Run ();

		if (m_uTimer > 0) {
			m_uTimer--;
		}
	}

	// ----------------------------------------------------------------------
	override public void PostCarga ()
	{
		m_pBicho.SetTipoBicho (TipoBicho.TPB_MORSA, null);
		// After a load this link between the watcher and the movement manager is set up again.
		m_pVigilador.LigaGestorMovimiento (m_pGestorMov);
	}

	// ----------------------------------------------------------------------
	override public void PostInit ()
	{
		// Seteamos los flags de a quién ve, para que se haga el dummy
		CBitArray _dbg_pBitArray = m_pBicho.GetVista().GetFlagsAQuienVeo();
		// These are the same visibility bits that BuscaTargetVistaMasCercano tests on candidates.
		// Keep both lists in step.
		_dbg_pBitArray.Set (1);
		_dbg_pBitArray.Set (14);
		_dbg_pBitArray.Set (0);
		_dbg_pBitArray.Set (3);
		_dbg_pBitArray.Set (4);
		_dbg_pBitArray.Set (8);
		_dbg_pBitArray.Set (9);
		_dbg_pBitArray.Set (30);

		// Hacemos que la vista se realice siempre,
		// es para cuando la morsa está sentada
		// que muchas veces no se vé porque está por debajo el agua y
		// sólo se le vé la cabeza
		m_pBicho.GetVista().SetVeAgachadosEnTodoRango (true);
	}

	// *******************
	// RUN
	// *******************
	// -------------------------------------------------------------------
	private void RunEsperaSentado ()
	{
		// Hay como mínimo un estímulo podemos arrancar
		uint _uNuevoEstado;
		if ((_uNuevoEstado = TestEventos (F_EV_TARGET_VISTA | F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
		}
	}

	// -------------------------------------------------------------------
	private void RunSigueRuta ()
	{
		// Hay como mínimo un estímulo podemos arrancar
		uint _uNuevoEstado;
		if ((_uNuevoEstado = TestEventos (F_EV_TARGET_VISTA | F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
		}
	}

	// -------------------------------------------------------------------
	private void RunAproximacionTarget ()
	{
		// Atender a los estímulos
		// Están a nivel físico?
		uint _uNuevoEstado;
		// While approaching, only being hit interrupts. Seeing a new target does not restart the
		// approach here.
		if ((_uNuevoEstado = TestEventos (F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
			return;
		}

		if (m_pTarget != null) {
			FijaVista (m_pTarget);
			if (m_pBicho.EstaEnAreaDeManejo (m_pTarget)) {
				// m_uTimer is nonzero right after an attack, so this keeps TICKS_ENTRE_MORDISCOS
				// between bites.
				if (m_uTimer == 0)
				{
					m_pGestorMov.Para ();
					m_pGestorMov.GiraHaciaPos (m_tDescPos, TipoGiro.TIPO_GIRO_RAPIDO);

					PasaEstado (E_ATACA);

					// Se necesita que la morsa emita ruido al atacar.
					PrimSonidos.PlaySonidoFisicoYLogico
					(Base.STR2FLI ('M', 'O', 'R', 'S'),
					 m_pBicho.GetPos(),
					 m_pBicho.GetSector(),
					 m_pBicho,
					 0.75f);
				}
			} else {
				// Como no verás, persigues a tu presa.
				bool bPerseguir = false;

				// A new sighting, a moved target, or a stopped or failed movement each cause a new
				// route request to the last known position.
				if ((m_uFlags & F_EV_TARGET_VISTA) > 0) {
					m_uFlags &= ~F_EV_TARGET_VISTA;
					bPerseguir = true;
				}
				else {
					// Ha cambiado de posición? RETARGETA!!!
					if ((m_uFlags & F_CAMBIO_POS_TARGET) > 0)
					{
						m_uFlags &= ~F_CAMBIO_POS_TARGET;
						bPerseguir = true;
					}
					// Si no hay nada que indique si retarget, vamos a mirar el
					// estado del movimiento, por si se ha parado o lo ha fallado.
					// Suponemos que el target no se ha movido, y que si el target
					// se sale de la trayectoria original, actualizamos la posición,
					// pedimos que nos retargete
					if( !bPerseguir && m_pGestorMov.GetEstado() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO )
						bPerseguir = true;
				}

				// Si un estímulo nos ha indicado que hay que retargetear, hay que
				// volver a perseguirlo
				if (bPerseguir) {
					TTipoMovilidad t_movi = 
					(m_pBicho.GetSector().EsTerrenoSubmarino() ? 
					 TTipoMovilidad.TMOV_ALEMAN_ANFIBIO : 
					 TTipoMovilidad.TMOV_ALEMAN);
					uint alg = (uint)(
						m_pBicho.GetSector().EsTerrenoSubmarino() ? AlgoritmoRuta.ALG_BICHO_CALADO_PROFUNDO : AlgoritmoRuta.ALG_NULO);
					if(
						m_pGestorMov.VeAPunto(m_tDescPos, VEL_MORSA_CABREADA, false,
						                      m_pBicho.GetGEL().GetEstadoLogico(),
						                      t_movi,
						                      alg) != Base.RET_OK)
					{
						// The target is added to the ignore list on an unreachable or roundabout
						// route, so BuscaTargetVistaMasCercano skips it and the chase does not
						// start again at once.
						m_GVI.InsertaVictimaAIgnorar (m_pTarget);
						PasaEstado (E_SIGUE_RUTA);
					} else if ( (m_pGestorMov.GetLongitudRutaActual() > MIN_LONGITUD_PERMITIDA) &&
						(m_pGestorMov.GetLongitudRutaActual() > MULTIPLICADOR_DIST * GlobalMembers.DistVector(m_pBicho.GetPos(), m_pTarget.GetPos()) ))
					{
						m_GVI.InsertaVictimaAIgnorar (m_pTarget);
						PasaEstado (E_SIGUE_RUTA);
					}
				}
			}
		} else { // Hemos perdido el target
			// With no target, the walrus keeps going to the last known position and only starts
			// searching once the movement stops.
			if (m_pGestorMov.GetEstado () != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
				PasaEstado (E_BUSCANDO_TARGET_PERDIDO);
			}
		}
	}

	// -------------------------------------------------------------------
	private void RunBuscandoTargetPerdido ()
	{
		// Está con los ojos abiertos sin mirar a ningún sitio buscando a la
		// presa, con el cursor de ataque
		uint _uNuevoEstado;
		if ((_uNuevoEstado = TestEventos (F_EV_TARGET_VISTA | F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
			return;
		}

		if (m_uTimer == 0) {
			// Se queda un ratete con los ojos abiertos
			m_pBicho.GetFlagsVisibilidad().Clear (29);
			// Volvemos a estado inicial
			uint _dbg_uPosNueva = E_VUELVE_POS_INICIAL;
			if ((m_uFlags & F_TIENE_RUTA) > 0){
				_dbg_uPosNueva = E_SIGUE_RUTA;
			}
			PasaEstado (_dbg_uPosNueva);
		}
	}

	// -------------------------------------------------------------------
	private void RunAtaca ()
	{
		// Estando atacando, no le hacemos caso a los estímulos, estamos a 2 + anims
		if (m_pTarget != null && m_uTimer == TICK_MANDA_IMPACTO &&
			m_pBicho.EstaEnAreaDeManejo (m_pTarget)) {
			CImpacto _pImpacto = new CImpacto ();
			_pImpacto.Set (CImpacto.TTipoImpacto.MORDISCO_MORSA);

			TMsgImpacto _tMsgImpacto = new TMsgImpacto ();
			_tMsgImpacto.pBicho = m_pBicho;
			_tMsgImpacto.DescPosOrigen.CopyFrom (m_pBicho.GetpDescPos ());
			_tMsgImpacto.pImpacto = _pImpacto;
			m_pTarget.RecibeMensaje ((int)TMensaje.MSG_ERES_IMPACTADO, _tMsgImpacto);
		}

		// Atacando cambias de estado cuando te cumples (o fallas), y sin miramientos
		if (m_pGestorAnimP.GetEstado () == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO) {
			m_pGestorAnimP.QuitaSecuencia ();
			if (m_pTarget != null) {
				FijaVista (m_pTarget);
				PasaEstado (E_APROXIMACION_TARGET);
			} else {
				PasaEstado (E_BUSCANDO_TARGET_PERDIDO);
			}
		}
	}

	// -------------------------------------------------------------------
	private void RunAtacadoDesdePos ()
	{
		// Estando aquí, atender a los estímulos
		uint _uNuevoEstado;
		if ((_uNuevoEstado = TestEventos (F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
			return;
		}

		// Si el vigilador se cumple, vamos a donde estábamos
		if (!m_pVigilador.Ejecutando ()) {
			PasaEstado (E_BUSCANDO_TARGET_PERDIDO);
		}
	}

	// -------------------------------------------------------------------
	private void RunVuelvePosInicial ()
	{
		// Estando aquí, atender a los estímulos
		uint _uNuevoEstado;
		if ((_uNuevoEstado = TestEventos (F_EV_TARGET_VISTA | F_SIENDO_ATACADO)) != E_NULO) {
			PasaEstado (_uNuevoEstado);
			return;
		}
		// --------------
		if (m_pGestorMov.GetEstado () != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO) {
			// The walrus turns back to its starting heading before it sits.
			m_pGestorMov.GiraSobreMundo (m_tAngInicial, TipoGiro.TIPO_GIRO_RAPIDO);
			// Debe dormirse donde estuviera (si no tenía ruta posición 
			PasaEstado (E_ESPERA_SENTADO);
		}
	}

	// *********************************************************************
	//
	//		PASAS DE ESTADO
	// 
	// *********************************************************************
	private void PasaEstado (uint _uEstado)
	{
		// Poniendo y quitando flags de movilidad
		bool _dbg_bPasaEstado = true;
		switch (_uEstado) {
		case E_ESPERA_SENTADO:
			// Tiene que escanear
			m_pVigilador.Activar ();
			m_pVigilador.Escanear ();
			break;
		case E_SIGUE_RUTA:
			m_pGestorMov.SigueRuta ();
			m_pVigilador.Activar ();
			m_pVigilador.Escanear ();
			break;
		case E_APROXIMACION_TARGET:
			// Se libera el flag de ha visto al target
			m_uFlags &= ~F_EV_TARGET_VISTA;

			// Estaba siguiendo ruta, lo paramos
			if (m_uEstado == E_SIGUE_RUTA) {
				m_pGestorMov.Para ();
			}
			m_pVigilador.SetCabezaLibre ();
			FijaVista (m_pTarget);

			// Vamos a por el objeto
			TTipoMovilidad t_movi = (m_pBicho.GetSector().EsTerrenoSubmarino() ? 
			 TTipoMovilidad.TMOV_ALEMAN_ANFIBIO : TTipoMovilidad.TMOV_ALEMAN);
			uint ap = (uint)(m_pBicho.GetSector().EsTerrenoSubmarino() ? AlgoritmoRuta.ALG_BICHO_CALADO_PROFUNDO : 
			 AlgoritmoRuta.ALG_NULO);
			if(
				m_pGestorMov.VeAPunto(m_tDescPos, VEL_MORSA_CABREADA, false,
			                      m_pBicho.GetGEL().GetEstadoLogico(),
			                      t_movi,
			                      ap) != Base.RET_OK)
			{
				string dbg_szLogCad = "";
				m_GVI.InsertaVictimaAIgnorar (m_pTarget);
				TDescriptorPosicion.GetInfoDebugDPos (m_tDescPos, ref dbg_szLogCad, 2u);
				uint _dbg_uPosNueva = E_ESPERA_SENTADO;
				if ((m_uFlags & F_TIENE_RUTA) > 0){
					_dbg_uPosNueva = E_SIGUE_RUTA;
				}
				PasaEstado (_dbg_uPosNueva); _dbg_bPasaEstado = false;
			}
			else if( (m_pGestorMov.GetLongitudRutaActual() > MIN_LONGITUD_PERMITIDA) &&
				(m_pGestorMov.GetLongitudRutaActual() > MULTIPLICADOR_DIST * GlobalMembers.DistVector(m_pBicho.GetPos(),m_pTarget.GetPos()) ))
			{
				m_GVI.InsertaVictimaAIgnorar (m_pTarget);
				// The second PasaEstado call below overrides this one: with no route the walrus
				// ends up sitting.
				PasaEstado (E_SIGUE_RUTA);
				uint _dbg_uPosNueva = E_ESPERA_SENTADO;
				if ((m_uFlags & F_TIENE_RUTA) > 0){
					_dbg_uPosNueva = E_SIGUE_RUTA;
				}
				PasaEstado (_dbg_uPosNueva); _dbg_bPasaEstado = false;
			}
			break;
		case E_BUSCANDO_TARGET_PERDIDO:
			// Mira como buscando
			m_pVigilador.Escanear ();
			m_pGestorMov.Para ();
			m_uTimer = TICKS_ESPERA_BUSCANDO_TARGET_PERDIDO;
			break;
		case E_ATACA:
			// ATACAR
			// Anim atacar
			m_pGestorAnimP.PonSecuencia (GetAnimacionAtacar ());
			// This starts the countdown that RunAtaca uses for the bite tick and that
			// RunAproximacionTarget uses for the gap between bites.
			m_uTimer = TICKS_ENTRE_MORDISCOS;
			m_pBicho.GetFlagsVisibilidad().Set (29);
			break;
		case E_ATACADO_DESDE_POS:
			m_pGestorMov.Para ();
			m_pVigilador.FijaVistaEnPunto (m_tPosAtacante, 73u);
			break;
		case E_VUELVE_POS_INICIAL:
			if (m_pBicho.GetFlagsVisibilidad().IsSet (29)) {
				m_pBicho.GetFlagsVisibilidad().Clear (29);
			}
			
			// Sin miramientos
			TTipoMovilidad _dbg_t_movi = (m_pBicho.GetSector().EsTerrenoSubmarino() ? TTipoMovilidad.TMOV_ALEMAN_ANFIBIO : TTipoMovilidad.TMOV_ALEMAN);
			uint _dbg_u_alg = (uint)(m_pBicho.GetSector().EsTerrenoSubmarino() ? AlgoritmoRuta.ALG_BICHO_CALADO_PROFUNDO : AlgoritmoRuta.ALG_NULO);
			// When the way home fails, the walrus stays where it is and sits or follows its route
			// instead.
			if (m_pGestorMov.VeAPunto (m_tPosInicial, VEL_MORSA_RETORNO, false, m_pBicho.GetGEL().GetEstadoLogico(), _dbg_t_movi,_dbg_u_alg) != 0) {
			string _dbg_szLogCad="";
				TDescriptorPosicion.GetInfoDebugDPos(m_tPosInicial, ref _dbg_szLogCad, 2u);
				uint _dbg_uPosNueva = E_ESPERA_SENTADO;
				if ((m_uFlags & F_TIENE_RUTA) > 0){
					_dbg_uPosNueva = E_SIGUE_RUTA;
				}
				PasaEstado (_dbg_uPosNueva); _dbg_bPasaEstado = false;
			}
			//  En el resto, RunTranquilo sólo Run de Gestor
			break;
			case E_NULO:
			break;
			case E_INACTIVA: default:
			break;
		}

		if (_dbg_bPasaEstado) {
			m_uEstado = _uEstado;
		}
	}

	// *********************************************************************
	//
	// 		OPERACIONES PRIVADAS
	// 
	// *********************************************************************
	private bool HaCambiadoDePos (CBicho _pTarget, TDescriptorPosicion _pDP)
	{
		bool _dbg_bValor = false;

		// This checks m_pTarget instead of _pTarget. TestVista assigns m_pTarget through ref
		// before calling this, so both are the same.
		if (m_pTarget != null) {
			// Obtenemos el descpos del target
			TVector3 v3PosTarget = _pTarget.GetPos ();

			// Obtenemos la última posición que teníamos de ese target, lo comparamos
			if (GlobalMembers.DistVector (_pDP.Posicion, v3PosTarget) > DIST_ZERO_FLOAT) {
				_dbg_bValor = true;
			}
		}

		return _dbg_bValor;
	}

	// -------------------------------------------------------------------
	private uint TestEventos (uint _uEvATestear)
	{
		uint _dbg_uMasUrgente = E_NULO;
		// No hay que hacer caso a los que no estemos preguntando
		if (m_pMuerte.GetEstado () != CMuerte.TEstado.ST_EJECUTANDO && (_uEvATestear != E_NULO)) {
			// De los flags
			// Por un lado, me aseguro que el evento que llega está habilitado
			uint _dbg_uEventos = m_uFlags & _uEvATestear;
			// A partir de ahora sólo los flags que están sólo me importan.
			if ((_dbg_uEventos & F_SIENDO_ATACADO) > 0) {
				// eliminas el flag child y todos los demás temporales
				m_uFlags &= ~F_SIENDO_ATACADO;
				_dbg_uMasUrgente = E_ATACADO_DESDE_POS;
			} else if ((_dbg_uEventos & F_EV_TARGET_VISTA) > 0) {
				// eliminas el flag child y todos los demás temporales
				m_uFlags &= ~F_EV_TARGET_VISTA;

				// Siempre tengo un target, no puedo preguntar si es null
				_dbg_uMasUrgente = E_APROXIMACION_TARGET;
			}
		}

		return _dbg_uMasUrgente;
	}

	// -------------------------------------------------------------------
	private void FijaVista (CBicho _pTarget)
	{
		TAngulo tAngEntreBichos = new TAngulo ();
		TAngulo tAngulo = m_pBicho.GetAngulo ();
		TAngulo tAngCabeza = new TAngulo ();

		// The heading to the target is measured in the x–y plane. The head angle is that heading
		// minus the body's facing.
		TVector2 v2IndiceMorsaTarget = new TVector2 (_pTarget.GetPos ().x - m_pBicho.GetPos ().x, _pTarget.GetPos ().y - m_pBicho.GetPos ().y);
		tAngEntreBichos.SetFromVector (v2IndiceMorsaTarget.x, v2IndiceMorsaTarget.y);
		tAngCabeza.SetResta (tAngEntreBichos, tAngulo);
		m_pBicho.GetVista().SetAngCabeza (tAngCabeza);
	}

	// -------------------------------------------------------------------
	private bool TestVista (ref CBicho _ppTarget)
	{
		bool _dbg_bHayCambioTargetVista = false;

		// Evitar problemas si hay dos elementos que están apuntados desde diferentes estados
		// de la super máquina de estados del bicho.
		CBicho _dbg_pTargetAux = _ppTarget;

		// Obtenemos el nuevo target (puede ser nulo)
		CBicho _dbg_pTargetVistaMasCercano = BuscaTargetVistaMasCercano ();

		// This fires only when the nearest visible target changes. If the same target stays in
		// view, the sighting flag is not set again.
		if (_dbg_pTargetVistaMasCercano != _dbg_pTargetAux) {
			// Eliminamos el flag de que estamos viendo (también se hace en aproximación)
			m_uFlags &= ~F_EV_TARGET_VISTA;
			if (_dbg_pTargetVistaMasCercano != null) {
				m_uFlags |= F_EV_TARGET_VISTA;
			}
			_ppTarget = _dbg_pTargetVistaMasCercano;
			_dbg_bHayCambioTargetVista = true;
		}

		// Vemos si el target, si está seteado, ha cambiado de posición
		if (_dbg_pTargetVistaMasCercano != null &&
			HaCambiadoDePos (_dbg_pTargetVistaMasCercano, m_tDescPos)) {
			// Activamos el flag de que ha cambiado de pos el target
			m_uFlags |= F_CAMBIO_POS_TARGET;
			m_tDescPos.CopyFrom (_dbg_pTargetVistaMasCercano.GetpDescPos ());
		} // Si el estado es brutal, el flag ha_cambiado_pos no se resetea nunca.		
		return (_dbg_bHayCambioTargetVista);
	}

	// --------------------------------------------------------------------------
	private CBicho BuscaTargetVistaMasCercano ()
	{
		CBicho _dbg_pMonstruo = null;
		bool _dbg_bPrimero = true;
		float _dbg_fMenorDistancia = 0;

		CDynamicSet<TBichoViendose> _dbg_dsViendo  = m_pVigilador.GetConjuntoBichosViendose();

		for (int _dbg_i = 0; _dbg_i < System.Convert.ToInt32(_dbg_dsViendo.Cuenta()); _dbg_i++) {
			TBichoViendose _dbg_tBicho = _dbg_dsViendo.GetpElem (_dbg_i);

			CBicho _dbg_pBicho = _dbg_tBicho.pBicho;
			// Candidates must be alive, not on the ignore list, and carry one of the visibility
			// bits set in PostInit. The nearest one wins, and with no candidates the result is
			// null.
			if (_dbg_pBicho != null && !_dbg_pBicho.EstaMuertoOMuriendo ()
				&& !m_GVI.BichoEsVictimaAIgnorar (_dbg_pBicho)) {
				// Flags activos que me indican que le interesa
				CBitArray _dbg_aGuarro = _dbg_pBicho.GetFlagsVisibilidad();
				if (_dbg_aGuarro.IsSet (1) ||
				    _dbg_aGuarro.IsSet (14) ||
				    _dbg_aGuarro.IsSet (0) ||
				    _dbg_aGuarro.IsSet (3) ||
				    _dbg_aGuarro.IsSet (4) ||
				    _dbg_aGuarro.IsSet (8) ||
				    _dbg_aGuarro.IsSet (9) ||
				    _dbg_aGuarro.IsSet (30)) {
					float _dbg_fDistActual = Misc.Dist2DescPos (
						m_pBicho.GetpDescPos (), _dbg_tBicho.DescPos);
					if (_dbg_bPrimero || _dbg_fDistActual < _dbg_fMenorDistancia) {
						_dbg_bPrimero = false;
						_dbg_fMenorDistancia = _dbg_fDistActual;
						_dbg_pMonstruo = _dbg_pBicho;
					}
				}
			}
		}

		return _dbg_pMonstruo;
	}

	// -------------------------------------------------------------------
	private uint GetAnimacionAtacar ()
	{
		// The animation used depends on whether the body is standing, swimming or diving.
		uint _dbg_uaAnim = 719u;

		switch (m_pBicho.GetEstadoFisico ()) {
		case CBicho.TEstadoFisico.FST_NADANDO:
			_dbg_uaAnim = 720u;
			break;
		case CBicho.TEstadoFisico.FST_BUCEANDO:
			_dbg_uaAnim = 721u;
			break;
		}
		return _dbg_uaAnim;
	}


	// *********************************************************************
	//					[INICIO VARIABLES INSTANCIA]
	// *********************************************************************
	private void BorraVars ()
	{
		// Sub-object references are cleared here. Init or Serialise has to recreate them before
		// Run or Attach.
		m_uEstado = E_NULO;
		m_uFlags = F_NULO;
		m_uTimer = 0;

		// INICIO   [Inicialización/Destrucción de variables de instancia]

		m_tDescPos.Posicion = TVector3.Zero;
		m_tDescPos.pSector = null;

		m_tPosAtacante.Posicion = TVector3.Zero;
		m_tPosAtacante.pSector = null;

		m_tPosInicial.Posicion = TVector3.Zero;
		m_tPosInicial.pSector = null;

		m_tAngInicial.SetZero ();

		m_pTarget = null;

		m_pGestorMov = null;
		m_pGestorAnimP = null;
		m_pVigilador = null;
		m_pMuerte = null;

		// FIN   [Inicialización/Destrucción de variables de instancia
	}

	private void LiberaVars ()
	{
		// INICIO   [Inicialización/Destrucción de variables de instancia]
		m_pGestorMov = null;
		m_pGestorAnimP = null;
		m_pVigilador = null;
		m_pMuerte = null;
		// FIN   [Inicialización/Destrucción de variables de instancia
	}

	// *********************************************************************
	// [INICIO SERIALIZACION VARIABLES INSTANCIA]
	// *********************************************************************
	private int MiSav (ISavRW _pRW)
	{
		_pRW.savSerialiseInstance<CGestorMovimiento> (ref m_pGestorMov);

		_pRW.savSerialiseInstance<CGestorAnimPeaton> (ref m_pGestorAnimP);

		_pRW.savSerialiseInstance<CVigilador> (ref m_pVigilador);

		_pRW.savSerialiseInstance<CMuerte> (ref m_pMuerte);

		return (Base.RET_OK);
	}

	// -------------------------------------------------------------------
	override public int Serialise (ISavRW _pRW)
	{
		// Si es una carga (lectura), hay que inicializar las variables de instancia
		if (_pRW.IsReading ()) {
			// Hay que inicializar las variables de instancia
			BorraVars ();
		}

		base.Serialise (_pRW);
		if (IsOk ()) {
			// Primitivos
			m_uEstado = _pRW.savType (m_uEstado);
			m_uFlags = _pRW.savType (m_uFlags);
			m_uTimer = _pRW.savType (m_uTimer);

			// Serialisables y que serializan
			m_tDescPos.Serialise (_pRW);
			m_tPosAtacante.Serialise (_pRW);
			m_tPosInicial.Serialise (_pRW);

			m_tAngInicial = _pRW.savType (m_tAngInicial);

			m_pTarget = _pRW.savPtr (m_pTarget);

			m_GVI.Serialise (_pRW);

			MiSav (_pRW);
		}

		return (Base.RET_OK);
	}
}
