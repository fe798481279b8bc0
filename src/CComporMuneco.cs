
public class CComporMuneco : CCompor
{
	/// <summary>
	/// This is a tick count that Run_IntentaVolverRatero waits before retrying, not a count of
	/// attempts.
	/// </summary>
	const uint TIEMPO_ESPERA_PARA_REINTENTAR_VUELTA=50;
	//---
	// Miembros privados de la clase
	//---

	//---
	//Máquina de estados del muñeco
	//---
	enum TEstado:int
	{ 
		ST_INACTIVO,
		ST_YENDO_DESTINO,
		ST_DISTRAYENDO,
		ST_INTENTANDO_VOLVER_RATERO,
		ST_VOLVIENDO_RATERO,
	};

	//---
	//Estado de la máquina de estados del muñeco
	//---
	TEstado m_Estado;

	//---
	//Destino del muñeco (para el sonido en loop)
	//---
	uint m_uiDest;

	//---
	//Atributo que almacena el tiempo en segundos que el muñeco estará distrayendo y emitiendo sonidos
	//---
	int m_iTiempoMunecoActivo;

	int m_iContadorIntentos;
	int m_iContadorTiempo;

	//---
	//Sonido lógico que emite el muñeco que distrae al ratero
	//---
	TSonLog m_pSonLog;

	//---
	//Puntero al ratero
	//---
	CBicho m_pRatero;

	//---
	//Gestor de movimiento para que el muñeco vaya a la posición indicada y vuelva donde estaba
	//---
	CGestorMovimiento m_pGestorMov;

	//---
	//Métodos privados de la clase
	//---

	//---
	//Método que desactiva al muñeco
	//---
	void Desactivar()
	{
		m_Estado = TEstado.ST_INACTIVO;
		PararSonido();
		// BorraVars also clears m_pGestorMov, so it is kept here and restored afterwards.
		CGestorMovimiento pGestorMov = m_pGestorMov;
		BorraVars();
		m_pGestorMov = pGestorMov;
	}

	//---
	// Método que se encarga de terminar el sonido en loop
	//---
	void PararSonido ()
	{
		if (m_pSonLog != null) {
			PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
		}
	}

	//---
	//Métodos salta estados
	//---
	void Run_VeDestino ()
	{
		switch (m_pGestorMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pBicho.GetMotor ().Para ();

			//---
			//Se empieza a emitir el sonido de la procedencia del sonido y que se reproduzca en loop
			//---
			PrimSonidos.PlaySonidoFisicoYLogicoBuclado(//
				Base.STR2FLI('R', 'A', 'T', 'A'),//
				ref m_pSonLog,//
				ref m_uiDest,//
				m_pBicho.GetPos(),//
				m_pBicho.GetSector(),//
				m_pBicho,//
				0.75f);//
			m_Estado =CComporMuneco. TEstado.ST_DISTRAYENDO;

			//---
			//Realizamos la animación de pedir con el muñeco
			//---
			m_pBicho.Anim_SetSecLibre(722u, -1F, 1F);
			break;
		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			m_pGestorMov.Run();
			break;
		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_pBicho.GetMotor ().Para ();
			// When the path to the destination fails, the decoy goes straight back to its owner.
			m_pGestorMov.VeABicho(m_pRatero,//
				15f,//
				false,//
				CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO,//
				TTipoUso.USO_APROXIMAR,//
				TTipoMovilidad.TMOV_RATA,//
				(uint)(AlgoritmoRuta.ALG_NO_CONTEMPLAR_SECTOR | AlgoritmoRuta.ALG_TIENE_MOVIMIENTO_PROPIO));

			m_Estado = CComporMuneco.TEstado.ST_VOLVIENDO_RATERO;
			break;
		}
	}

	void Run_VuelveRatero()
	{
		switch (m_pGestorMov.GetEstado())
		{
		case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			m_pBicho.GetMotor().Para();

			// Getting back into the owner's container sends MSG_ENTRADA_EN_CONTENEDOR, which
			// deactivates the decoy.
			m_pRatero.GetContenedor().InsertaBicho(m_pBicho);

			m_Estado = TEstado.ST_INACTIVO;

			m_iContadorTiempo = 0;
			break;

		case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
			m_pGestorMov.Run();
			break;

		case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
			m_Estado = TEstado.ST_INTENTANDO_VOLVER_RATERO;
			
			// Contador de los intentos de vuelta a posición inicial
			m_iContadorIntentos = 0;
			break;
		}
	}

	void Run_Distrae ()
	{
		// The counter goes up one per Run, so the time limit is measured in ticks rather than
		// seconds.
		if(m_iContadorTiempo >= m_iTiempoMunecoActivo){
			//---
			//Dejamos de emitir el sonido de la procedencia del sonido y el loop se termina
			//---
			PararSonido();

			//---
			//Quitamos la animación de pedir con el muñeco
			//---
			m_pBicho.Anim_QuitaSecLibre();

			m_pGestorMov.VeABicho(m_pRatero,//
				15f,//
				false,//
				CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO,//
				TTipoUso.USO_APROXIMAR,//
				TTipoMovilidad.TMOV_RATA,//
				(uint)(AlgoritmoRuta.ALG_NO_CONTEMPLAR_SECTOR | AlgoritmoRuta.ALG_TIENE_MOVIMIENTO_PROPIO));
			m_Estado = CComporMuneco.TEstado.ST_VOLVIENDO_RATERO;
		}else
			m_iContadorTiempo++;
	}

	void Run_IntentaVolverRatero ()
	{
		if(m_iContadorIntentos >= TIEMPO_ESPERA_PARA_REINTENTAR_VUELTA){
			// A dead owner leaves the decoy inactive where it stands. The retry also adds ground
			// path bits.
			if( m_pRatero.EstaMuerto () )
			{
				m_Estado = CComporMuneco.TEstado.ST_INACTIVO;
				return;
			}
			else
			{
				m_pGestorMov.VeABicho(m_pRatero,//
					15f,//
					false,//
					CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO,//
					TTipoUso.USO_APROXIMAR,//
					TTipoMovilidad.TMOV_RATA,//
					(uint)(AlgoritmoRuta.ALG_NO_CONTEMPLAR_SECTOR | AlgoritmoRuta.ALG_TIENE_MOVIMIENTO_PROPIO | AlgoritmoRuta.ALG_USE_PATHFIND_GROUND_BITS));

				m_Estado = CComporMuneco.TEstado.ST_VOLVIENDO_RATERO;
				return;
			}
		}else
			m_iContadorIntentos++;
	}


	//---
	//Métodos privados de la clase
	//---
	void
	BorraVars ()
	{
		m_Estado = TEstado.ST_INACTIVO;

		m_uiDest = 0;
		m_iContadorTiempo = 0;
		m_iContadorIntentos = 0;

		m_pSonLog=null;

		m_pRatero=null;

		m_pGestorMov = null;
	}

	void
	LiberaVars()
	{

		m_pGestorMov = null;
	}

	//---
	//Métodos públicos de la clase
	//---

	public CComporMuneco ()
	{
	}

	//---
	//
	//---
	public override int
	Init (CMsb pMsb)
	{
		// End runs first so that a second Init releases the previous movement manager.
		End();         // Por si se recarga, un diccionario, por ejemplo.
		BorraVars();   // Borramos las variables de instancia

		int _dbg_iResult = base.Init(pMsb);
		if( _dbg_iResult == Base.RET_OK)
		{
			// Inicialización de instancias
			m_pGestorMov = new CGestorMovimiento ();
			if(m_pGestorMov != null)
			{
				CMsb _dbg_pMsb = pMsb.FindKey( "GESTOR_MOVIMIENTO" );
				_dbg_iResult = m_pGestorMov.Init(_dbg_pMsb);
			}

			//---
			//Se obtiene el tiempo que tiene el muñeco activo antes de volver a la caja
			//---
			m_iTiempoMunecoActivo = Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_MUNECO_ACTIVO;
		}

		return(_dbg_iResult);
	}

	//---
	//Método que actualiza las acciones y estados que tiene el muñeco
	//---
	public override void
	Run ()
	{
		// Inicialización en última instancia de m_pRatero
		if (m_pRatero == null)
			m_pRatero = IdAliado.GetPunteroAliadoPorId (IdAliado.Val.ID_RATERO);

		switch (m_Estado)
		{
		case TEstado.ST_YENDO_DESTINO:
			{
				Run_VeDestino ();
				break;
			}
		case TEstado.ST_DISTRAYENDO:
			{
				Run_Distrae ();
				break;
			}
		case TEstado.ST_VOLVIENDO_RATERO:
			{
				Run_VuelveRatero ();
				break;
			}
		case TEstado.ST_INTENTANDO_VOLVER_RATERO:
			{
				Run_IntentaVolverRatero ();
				break;
			}
		};
	}

	//---
	//Método que se encarga de liberar memoria y resetear valores del muñeco
	//---
	public override void
	End ()
	{
		if (IsOk ())
		{
			if (m_pGestorMov != null)
			{
				m_pGestorMov.End ();
			}
			LiberaVars ();
			base.End ();
		}
	}

	//---
	//Método que añade el muñeco a la escena
	//---
	public override int
	Attach (CBicho pBicho)
	{
		int _dbg_iResult = base.Attach(pBicho);

		if (_dbg_iResult == Base.RET_OK)
		{
			// El bicho que se asocia es de tipo MUÑECO
			m_pBicho.SetTipoBicho (TipoBicho.TPB_MUNECO, null);

			// Se asocia el gestor de movimiento
			m_pGestorMov.Attach (pBicho);

			// NO muere por iniciativa propia
			m_pBicho.GetMotor().MuerePorIniciativaPropia(false);

			// Al estar en un contenedor, se asegura que el sector se lo notifican sus containeros
			m_pBicho.GetFlags().Set(1024u);

			// Tiene ruta propia
			m_pBicho.GetFlags().Set(268435456u);
		}
		return (_dbg_iResult);
	}

	//---
	//Método que quita el muñeco de la escena
	//---
	public override void
	Detach ()
	{
		m_pGestorMov.Detach ();

		base.Detach ();
	}

	//---
	//Método llamado cuando se monta la escena
	//---
	public override void PostInit ()
	{
		//Hacemos que se vea, aunque la vista esta puesta a false inicialmente
		m_pBicho.GetMotor ().SetModoAgacharseDirectamente (
			m_pBicho.GetPos(),
			m_pBicho.m_nEscenario
		);
	}

	//---
	//Método que recibe los mensajes sobre acciones a hacer sobre el muñeco
	//---
	public override void RecibeMensaje (int _msg,object objParam)
	{
		TMensaje msg = (TMensaje)_msg;
		switch (msg)
		{
		case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
			//---
			//El muñeco vuelve a la caja
			//---
			Desactivar();
			break;
		case TMensaje.MSG_ACTIVA_MUNECO:
			//---
			//Al activar muñeco se llama a la función de la IA m_pGestorMovimiento->VeAPunto
			//que es la que sirve para ir al punto indicado en descPos de la ruta
			//---
			TDescriptorPosicion tDP = (TDescriptorPosicion)objParam;
			// The position comes straight from the message parameter and is not checked for null.
			m_pGestorMov.VeAPunto(//
				tDP,//
				15,//
				false,//
				CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO,//
				true,//
				TTipoMovilidad.TMOV_RATA,//
				(uint)( AlgoritmoRuta.ALG_NO_CONTEMPLAR_SECTOR | AlgoritmoRuta.ALG_TIENE_MOVIMIENTO_PROPIO ));

			m_Estado = TEstado.ST_YENDO_DESTINO;
			break;
		}
	}

	//---
	//Métodos MisSav...
	//---
	public int MiSav (ISavRW _pRW)
	{
		// Instancias
		_pRW.savSerialiseInstance<CGestorMovimiento>(ref m_pGestorMov);

		return (Base.RET_OK);
	}

	//---
	//Método serializado en el mundo
	//---
	public override int
	Serialise (ISavRW _pRW)
	{
		// Si es una carga (lectura), hay que inicializar las variables de instancia
		if (_pRW.IsReading ())
			BorraVars (); // Hay que inicializar las variables de instancia

		base.Serialise (_pRW);
		if (IsOk ())
		{
			// Primitivos
			m_Estado = (TEstado)_pRW.savType ((byte)m_Estado);
			m_uiDest = _pRW.savType (m_uiDest);
			m_iTiempoMunecoActivo = _pRW.savType (m_iTiempoMunecoActivo);
			m_iContadorIntentos = _pRW.savType (m_iContadorIntentos);
			m_iContadorTiempo = _pRW.savType (m_iContadorTiempo);

			// Serializables
			// Punteros
			m_pSonLog = _pRW.savPtr (m_pSonLog);
			m_pRatero = _pRW.savPtr (m_pRatero);

			MiSav (_pRW);
		}
		return (Base.RET_OK);
	}
}
