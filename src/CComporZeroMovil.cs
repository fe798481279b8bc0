using System;
using UnityEngine;


public class CComporZeroMovil : CCompor
{
	// defines
	//---------

	private const Int32 ESCENARIO_EXTERIOR = 0;

	private const Single LIMITE_Z_SOMBRA   = 593.0F; // ALTURA ANTES DE LA QUE SE ESCRIBE EL ZERO EN EL MAPA DE SOMBRAS
	private const Single ANG_XZ_INI        = 0.0F;
	private const Single ANG_YZ_INI        = 0.0F;
	private const Single LIMITE_HONDO      = 100.0F; // A PARTIR DE ESTA Z, EMPIEZAN A CAER COSAS
	private const Single FACTOR_ALTURA_SOMBRA = 0.001f; // SE DIBUJA LA SOMBRA SUAVEMENTE

    // esperamos estos ticks entre la creacion del objeto en escena (animacion pial incluida) y el arranque del motor (sonido incluido)
    private const UInt32 TICKS_ESPERA_ARRANQUE_MOTOR = 65; 
	//---------
	// estados posibles

	private const UInt32 E_NULO                                 = 0;
	private const UInt32 E_PARADO                               = 1;
	private const UInt32 E_ESPERANDO_TELETRANSPORTE_A_POS_INICIAL = 2;
	private const UInt32 E_ARRANCANDO                           = 3;
	private const UInt32 E_MOVIENDO                             = 4;

	//---------

	private UInt32 m_uEstado;

	private UInt32 m_uNumMovs;            // Numero de elementos en la lista de movimientos del zero
	private TAngulo m_AngXZ; // Angulo actual de inclinacion en alabeo
	private TAngulo m_AngYZ; // Angulo actual de inclinacion en cabeceo

	private class TEstadoMovimiento
	{
		public int iIntervaloActual; // Tick actual de este movimiento
		public int iNumIntervalosADar; // Numero de ticks que durara el movimiento que le dice que haga el macromedia
		public float fTraslacionVelAct;
		public float fAlturaVelAct;
		public float fGiroVelActXY;
		public float fGiroVelActXZ;
		public float fGiroVelActYZ;

		/// <summary>
		/// INCREMENTOS DE ACELERACION
		/// </summary>
		public float fIncAcelTras;
		public float fIncAcelGiroXY;
		public float fIncAcelGiroXZ;
		public float fIncAcelGiroYZ;
		public float fIncAcelTrepada;

		public int Serialise(ISavRW _pRW)
		{
			iIntervaloActual = _pRW.savType(iIntervaloActual);
			iNumIntervalosADar = _pRW.savType(iNumIntervalosADar);
			fTraslacionVelAct = _pRW.savType(fTraslacionVelAct);
			fAlturaVelAct = _pRW.savType(fAlturaVelAct);
			fGiroVelActXY = _pRW.savType(fGiroVelActXY);
			fGiroVelActXZ = _pRW.savType(fGiroVelActXZ);
			fGiroVelActYZ = _pRW.savType(fGiroVelActYZ);
			fIncAcelTras = _pRW.savType(fIncAcelTras);
			fIncAcelGiroXY = _pRW.savType(fIncAcelGiroXY);
			fIncAcelGiroXZ = _pRW.savType(fIncAcelGiroXZ);
			fIncAcelGiroYZ = _pRW.savType(fIncAcelGiroYZ);
			fIncAcelTrepada = _pRW.savType(fIncAcelTrepada);
			return 0;
		}
	};
	private TEstadoMovimiento m_EstMovActual = new TEstadoMovimiento();
	private int m_iIndMovActual; // Indice en la lista de movimientos
	private bool m_bExisteMovimientoActual;

	// estos son los datos desde el macromedia

	private Single m_fVelIni;           // Velocida de traslacion en unds/tick
	private Single m_fRozAce;           // Rozamiento para aceleracion y deceleracion en tracslacion
	private Single m_fRozGiro;          // Rozamiento en giro.
	private Single m_fRozAlabeo;        // Rozamiento para inclinacion en alabeo
	private Single m_fRozCabeceo;       // Rozamiento para inclinacion en cabeceo
	private Single m_fRozTrepada;       // Rozamiento para trepada y planeo
	private Int32 m_iTranAcelTras;      // Numero de intervalos para alcanzar la aceleracion inicial  (para los movimientos que no especifiquen)
	private Int32 m_iTranAcelGiroXY;    // Numero de intervalos para alcanzar la aceleracion  de giro (para los movimientos que no especifiquen)
	private Int32 m_iTranAcelGiroXZ;    // Numero de intervalos  para alcanzar la aceleracion de giro en alabeo (para los movimientos que no especifiquen)
	private Int32 m_iTranAcelGiroYZ;    // Numero de intervalos para alcanzar la aceleracion de giro en cabeceo (para los movimientos que no especifiquen)
	private Int32 m_iTranAcelAltura;    // Numero de intervalos para alcanzar la aceleracion de altura (para los movimientos que no especifiquen)

    private bool m_bArrancarMotor;      // True si el zero usa un motor para arrancar que necesita un tiempo antes de ponerse en marcha

	private float m_fFreqOrig, m_fFreqDest; // valores de los cambios de frecuencia del sonido del motor durante el vuelo del zero 
	private UInt32 m_uTicksCambioFreq; // numero de ticks que tarda en hacer el cambio de frecuencia del motor 
	private UInt32 m_uTicksRestantesCambioFreq;

	private UInt32 m_uTicksEsperaArranque; // tickes que espera despues de crear el zero, antes de arrancar el motor  (importante coordinar para que los sonidos de arranque se solapen bien)

	private Int32 m_iMomentoTeletransporte;           // Indica en que movimiento (indice de ese) me voy a teletransportar
	private TVector3 m_vLugarTeletransporte;          // Lugar de teletransporte
	private Single m_fAnguloTeletransporte;           // Angulo que tendra despues del teletransporte
	private Single m_fVelocidadAlTeletransportar;     // Velocidad a la que recomienza el zero despues del teletransporte

	private UInt32 m_uEventoActivador;            // Evento que activa el avion
	private UInt32 m_uEventoDesactivador;          // Evento que desactiva el avion

	private TVector3 m_vPosIni;			// Posicion inicial en la que espera a ser activado

	private UInt32 m_uTicksDesdeActivacion;	// Ticks que llevo desde que el evento de activacion se ha recibido

	private UInt32 m_uIdSonidoMotor; // id del sonido de motor del avion. Es cero si no se ha lanzado o se ha parado

	private TMovimiento[] m_aMovimientosZero; // Los movimientos que me importan
	private String szNombre; // Nombre del tipo de movimientos que voy a asumir.

	public CComporZeroMovil()
	{
	}
	public override int Init(CMsb _pMsb)
	{
		int OK = Base.RET_OK;
		BorraVars();

		if (base.Init(_pMsb) == Base.RET_FAIL)
		{
			OK = Base.RET_FAIL;
		}

		szNombre = _pMsb.FindKeyedStr("MOVIMIENTOS_AVION", "");

		_pMsb.FindKeyedVector3("POSICION_ACTIVACION", ref m_vPosIni);

		CargarMovimientos();

		m_AngXZ.SetGrados(ANG_XZ_INI);
		m_AngYZ.SetGrados(ANG_YZ_INI);

		// Cargo el evento de activacion

		String szEventoActivador = _pMsb.FindKeyedStr("EVENTO_ACTIVACION", "");

		if (szEventoActivador.Length != 0)
		{
			m_uEventoActivador = Base.Str2Fli(szEventoActivador);
		}

		szEventoActivador = _pMsb.FindKeyedStr("EVENTO_DESACTIVACION", "");

		if (szEventoActivador.Length != 0)
		{
			m_uEventoDesactivador = Base.Str2Fli(szEventoActivador);
		}

		return OK;

	}
	public override void End()
	{
		if (IsOk())
		{
			//-----
			LiberaVars();

			base.End();
		}
	}

	public override int Attach(CBicho _pBicho)
	{
		int OK = Base.RET_OK;

		// The starting move is only set up when the base Attach succeeds. A failed Attach skips
		// this block and returns the failure.
		if (base.Attach(_pBicho) == Base.RET_OK)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_ZEROMOVIL, null);
			m_iIndMovActual = 0;
			IniMovimiento(null, m_aMovimientosZero[m_iIndMovActual]);

			m_pBicho.SetPintable(false);
		}
		else
		{
			OK = Base.RET_FAIL;
		}

		return OK;

	}
	public override void Detach()
	{
		base.Detach();
	}
	/*virtual */
	public override void RecibeMensaje(int _iMensaje, object _uParam)
	{
		MsgTypeContainer uMsgType = _uParam as MsgTypeContainer;


		TMensaje msg = (TMensaje)_iMensaje;
		switch (msg)
		{
			case TMensaje.MSG_TRIGGER:
				// Event 0 means no event, so a trigger with value 0 never activates or deactivates
				// the plane.
				if (m_uEventoActivador != 0 && m_uEventoActivador == uMsgType.m_uint)
				{
					ActivarAvion();
				}
				if (m_uEventoDesactivador != 0 && m_uEventoDesactivador == uMsgType.m_uint)
				{
					DesActivarAvion();
				}
				break;
			default:
				break;
		}
	}
	/*virtual*/
	public override void Run()
	{
		switch (m_uEstado)
		{
			case E_MOVIENDO:
				Mueve();
                RunSonidoMotor();

				TVector3 Pos = m_pBicho.GetPos();
				TVector2 Pos2d;
				Pos2d.x = Pos.x;
				Pos2d.y = Pos.y;
				Pos.z = m_pBicho.GetSector().GetAltura(Pos2d);

				// si el avion esta suficientemente proximo a la superficie del agua, le toca el chapuzon
				if ((m_pBicho.GetPos().z <= LIMITE_Z_SOMBRA) && (m_pBicho.GetPos().z < LIMITE_HONDO))
				{
					PonerChapuzon();
				}
				break;
			case E_ESPERANDO_TELETRANSPORTE_A_POS_INICIAL:
			{
				m_uTicksDesdeActivacion++;

				// The plane is placed exactly on the second tick after activation, never before.
				// Later ticks in this state do nothing, although in practice the state changes at
				// tick 2.
				if (m_uTicksDesdeActivacion >= 2)
				{
					if (m_uTicksDesdeActivacion == 2) // recolocamos en la posicion inicial 2 ticks despues de tener el settings=visible (OJO: si se llama antes, la primera vez que se pinta un zero puede estar en otra posicion de la indicada en el msb)
					{
                        // ubicamos el zero en el lugar inicial
                        m_pBicho.SetPos(m_vPosIni);
				
						TVector3 vPos = m_vPosIni;
									
						TVector2 V;

						V.x = vPos.x;
						V.y = vPos.y;

						vPos.z = m_pBicho.GetSector().GetAltura(V);

						if (m_bArrancarMotor) // o bien se necesitan ciertos ticks para arrancar el motor...
						{
							m_uIdSonidoMotor = PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'V', 'A', 'R'), m_vPosIni, 0, null, 1.0f); // lanzamos el sonido del arranque
                            m_uTicksEsperaArranque = TICKS_ESPERA_ARRANQUE_MOTOR; // Ticks que esperamos antes de arrancar el motor (para coordinar animaciones y sonidos)
							m_uEstado = E_ARRANCANDO;
						}
						else
						{// ... o bien comenzar directamente a volar 
							LanzaSonidoAvionVolando();
							m_uEstado = E_MOVIENDO;
						}
					}
				}
				break;																					  
			}
		// This state counts down TICKS_ESPERA_ARRANQUE_MOTOR ticks and then one more before the
		// looping flight sound starts and movement begins.
		case E_ARRANCANDO: // estado intermedio en el que esperamos a arranque el "motor" antes de empezar el vuelo del zero
	
			if (m_uTicksEsperaArranque > 0)
			{
				m_uTicksEsperaArranque--;
			}
			else
			{
				LanzaSonidoAvionVolando();			
				m_uEstado = E_MOVIENDO;
			}

		break;
		default:
			break;
		}
	}
	/*virtual*/
	public override void PostCarga()
	{
		// He grabado un avion. Al cargarlo, procedemos a dar de alta el tipo de bicho
		m_pBicho.SetTipoBicho(TipoBicho.TPB_ZEROMOVIL, null);
	}

	/*virtual*/
	public override void PostInit()
	{
		// With an activation event the plane waits in E_PARADO for it. Without one it activates at
		// once.
		if (m_uEventoActivador != 0)
		{
			Globals.g_pMundo.GetIntendencia().Registra(m_uEventoActivador, m_pBicho);
			m_uEstado = E_PARADO;
		}
		else
		{
			ActivarAvion();
		}
		if (m_uEventoDesactivador != 0)
			Globals.g_pMundo.GetIntendencia().Registra(m_uEventoDesactivador, m_pBicho);

        ApplyAbiBodges();
	}

    private void ApplyAbiBodges()
    {
        AbiInstance abiInstance = m_pBicho.GetAbiInstance();
        if(abiInstance != null)
        {
            // capa propia para que el modelo no reciba sombras de la caja de colision
            abiInstance.GetModelRender().SetOverriderLayer(World.layerMaskShadow);
        }
    }


    private void BorraVars()
	{
		m_uEstado = E_NULO;
		m_iIndMovActual = 0;
		m_fRozAce = 0.0F;
		m_fRozGiro = 0.0F;
		m_fRozAlabeo = 0.0F;
		m_fRozCabeceo = 0.0F;
		m_fRozTrepada = 0.0F;
		m_uNumMovs = 0;
		m_fVelIni = 0.0F;
		m_AngXZ.SetGrados(ANG_XZ_INI);
		m_AngYZ.SetGrados(ANG_YZ_INI);
		m_aMovimientosZero = null;
		m_uEventoActivador = 0;
		m_uEventoDesactivador = 0;
		m_bExisteMovimientoActual = false;
		m_iTranAcelTras = 0;
		m_iTranAcelGiroXY = 0;
		m_iTranAcelGiroXZ = 0;
		m_iTranAcelGiroYZ = 0;
		m_iTranAcelAltura = 0;
		m_iMomentoTeletransporte = 0;
		m_fVelocidadAlTeletransportar = 0.0f;
		m_vLugarTeletransporte.x = m_vLugarTeletransporte.y = m_vLugarTeletransporte.z = 0.0F;
		m_fAnguloTeletransporte = 0.0F;
		m_uTicksDesdeActivacion = 0;
		m_bArrancarMotor = false;
		m_uIdSonidoMotor = 0;
		m_fFreqOrig = 0.0f;
		m_fFreqDest = 0.0f;
		m_uTicksCambioFreq = 0;
		m_uTicksRestantesCambioFreq = 0;
	}
	private void LiberaVars()
	{
		m_aMovimientosZero = null;
	}
	/// <summary>
	///  Avanza el movimiento actual o pasa al siguiente de la lista
	///  y calcula la nueva posicion del zero.
	/// </summary>
	private void Mueve()
	{
		if (m_bExisteMovimientoActual)
		{
			// Si el tick actual es menor que los que tiene que dar, incremento en uno y sino paso de mov
			if (m_EstMovActual.iIntervaloActual < m_EstMovActual.iNumIntervalosADar)
			{ // Aumentamos el tick actual de este movimiento.
				m_EstMovActual.iIntervaloActual++;
			}
			else // es hora de pasar al siguiente movimiento
			{
				m_iIndMovActual++;

				if (m_iIndMovActual < m_uNumMovs)
				{
					// me están indicanndo que haga un teletransporte
					// Aquí hacemos una pequeña chapuza para quedarnos con el ángulo de
					// después de hacer el teletransporte.
					if (m_iMomentoTeletransporte != 0 && m_iMomentoTeletransporte == m_iIndMovActual)
					{
						TAngulo AngXY = default(TAngulo);
						AngXY.SetGrados(m_fAnguloTeletransporte);
						// Aquí hacemos la chapuza para conservar la velocidad
						// Hago el SituarZero.

						m_EstMovActual.fTraslacionVelAct=m_fVelocidadAlTeletransportar;

						SituarZero(m_vLugarTeletransporte, AngXY, m_AngXZ, m_AngYZ);

					}
					if (m_aMovimientosZero[m_iIndMovActual].uEvento != 0)
					{
						Globals.g_pMundo.GetIntendencia().LanzarEvento(m_aMovimientosZero[m_iIndMovActual].uEvento);
					}
					// The previous move is passed in, so the acceleration steps are worked out as
					// differences from it.
					IniMovimiento(m_aMovimientosZero[m_iIndMovActual - 1], m_aMovimientosZero[m_iIndMovActual]);
				}
				else
				{
					// Es un vuelo en el que hemos llegado al final de la ruta
					m_bExisteMovimientoActual = false;
				}
			}
		}
		EstableceSiguientePosicion();
	}

	private void IniMovimiento(TMovimiento pMovAnt, TMovimiento pMovSig)
	{
		bool bNoHayAnt = (pMovAnt == null);
		m_EstMovActual.iIntervaloActual = 0;

		m_EstMovActual.iNumIntervalosADar = pMovSig.iNumIntervalosADar;

		// A negative friction in the next move keeps the friction of the previous one. On the
		// first move (no previous) the value is taken as is, so an unset -1 is stored there.
		if (pMovSig.fRozAce >= 0.0F | bNoHayAnt)
			m_fRozAce = pMovSig.fRozAce;
		if (pMovSig.fRozAlabeo >= 0.0F | bNoHayAnt)
			m_fRozAlabeo = pMovSig.fRozAlabeo;
		if (pMovSig.fRozCabeceo >= 0.0F | bNoHayAnt)
			m_fRozCabeceo = pMovSig.fRozCabeceo;
		if (pMovSig.fRozGiro >= 0.0F | bNoHayAnt)
			m_fRozGiro = pMovSig.fRozGiro;
		if (pMovSig.fRozTrepada >= 0.0F | bNoHayAnt)
			m_fRozTrepada = pMovSig.fRozTrepada;

		// The first move starts from rest in every rotation and in height, moves forward at
		// VELINI, and ramps no acceleration, because there is no earlier acceleration to blend
		// from.
		if (bNoHayAnt) // estamos en el primero de todos
		{ // si no recibe todas las inclinaciones a 0
			m_EstMovActual.fGiroVelActXY = m_EstMovActual.fGiroVelActXZ = m_EstMovActual.fGiroVelActYZ = 0.0F;
			m_EstMovActual.fAlturaVelAct = 0.0F;
			m_EstMovActual.fTraslacionVelAct = m_fVelIni;

			m_EstMovActual.fIncAcelTras = m_EstMovActual.fIncAcelGiroXY = m_EstMovActual.fIncAcelGiroXZ = m_EstMovActual.fIncAcelGiroYZ = m_EstMovActual.fIncAcelTrepada = 0.0F;

            // Any engine pitch change still pending is dropped on the first move, unless this move
            // starts one below.
            m_uTicksRestantesCambioFreq = 0;
		}

		else
		{ // calculamos el incremento
			if (pMovSig.iTransAcelTras != 0)
			{
				// Per-tick step that takes acceleration from the previous move's value to this
				// one's. For example 0.0 to 0.1 over 5 ticks gives 0.02 per tick. When the count
				// is 0 the step left over from the previous move is kept.
				m_EstMovActual.fIncAcelTras = (pMovSig.fTraslacionAceleracion - pMovAnt.fTraslacionAceleracion) / pMovSig.iTransAcelTras;
			}
			if (pMovSig.iTransAcelGiroXY != 0)
			{
				m_EstMovActual.fIncAcelGiroXY = (pMovSig.fGiroAceleracionXY - pMovAnt.fGiroAceleracionXY) / pMovSig.iTransAcelGiroXY;
			}
			if (pMovSig.iTransAcelGiroXZ != 0)
			{
				m_EstMovActual.fIncAcelGiroXZ = (pMovSig.fGiroAceleracionXZ - pMovAnt.fGiroAceleracionXZ) / pMovSig.iTransAcelGiroXZ;
			}
			if (pMovSig.iTransAcelGiroYZ != 0)
			{
				m_EstMovActual.fIncAcelGiroYZ = (pMovSig.fGiroAceleracionYZ - pMovAnt.fGiroAceleracionYZ) / pMovSig.iTransAcelGiroYZ;
			}
			if (pMovSig.iTransAcelTrepada != 0)
			{
				m_EstMovActual.fIncAcelTrepada = (pMovSig.fAlturaAceleracion - pMovAnt.fAlturaAceleracion) / pMovSig.iTransAcelTrepada;
			}
		}

		// The pitch change restarts from fFreqOrig even if the engine is currently at another
		// pitch.
		if (pMovSig.bHayCambioFreq)
		{
			m_fFreqOrig = pMovSig.fFreqOrig;
			m_fFreqDest = pMovSig.fFreqDest;
			m_uTicksCambioFreq = pMovSig.uTicksCambioFreq;
			m_uTicksRestantesCambioFreq = m_uTicksCambioFreq;
		}

		if (pMovSig.bHayQueLanzarWav)
		{
			PrimSonidos.PlaySonidoFisicoGlobal(pMovSig.uFliWav,1,0);
		}

	}

	private void EstableceSiguientePosicion()
	{
		TVector3 vTraslacion = default(TVector3), vNewPos = default(TVector3);
		vTraslacion.x=m_pBicho.GetAngulo().Cos();
		vTraslacion.y=m_pBicho.GetAngulo().Sin();
		vTraslacion.z=0.0F;
		
		// vTraslacion is the previous tick's velocity along the old heading. It is added to the
		// new velocity below, so each tick moves the plane by the old and the new step together.
		GlobalMembers.ScaleVector(ref vTraslacion, vTraslacion, m_EstMovActual.fTraslacionVelAct);
		
		
		// Indexing with m_iIndMovActual is valid after the last move ends, because the array has
		// one extra slot that copies the last move.
		Single A=CalcularNuevaAceleracion(m_aMovimientosZero[m_iIndMovActual].fTraslacionAceleracion,
										  m_aMovimientosZero[m_iIndMovActual].iTransAcelTras,
										  m_EstMovActual.fIncAcelTras,
										  m_EstMovActual.iIntervaloActual);
		
		Single fTraslacionVelAct=m_EstMovActual.fTraslacionVelAct+A;
		// rozamiento
		if(Math.Abs(fTraslacionVelAct)>m_fRozAce)
		{
			if(fTraslacionVelAct>0)
				fTraslacionVelAct-=m_fRozAce;
			else
				fTraslacionVelAct+=m_fRozAce;			
		}
		else
			fTraslacionVelAct=0;
		
		A=CalcularNuevaAceleracion(m_aMovimientosZero[m_iIndMovActual].fGiroAceleracionXY,
								   m_aMovimientosZero[m_iIndMovActual].iTransAcelGiroXY,
								   m_EstMovActual.fIncAcelGiroXY,
								   m_EstMovActual.iIntervaloActual);
		Single fGiroVelActXY=m_EstMovActual.fGiroVelActXY+A;
		// rozamiento
		if(Math.Abs(fGiroVelActXY)>m_fRozGiro)
		{
			if(fGiroVelActXY>0)
				fGiroVelActXY-=m_fRozGiro;
			else
				fGiroVelActXY+=m_fRozGiro;			
		}
		else
			fGiroVelActXY=0;
		
		TAngulo newAngXY = default(TAngulo);
		
		newAngXY.SetGrados(m_pBicho.GetAngulo().GetGrados()+fGiroVelActXY);
		
		A=CalcularNuevaAceleracion(m_aMovimientosZero[m_iIndMovActual].fGiroAceleracionXZ,
								   m_aMovimientosZero[m_iIndMovActual].iTransAcelGiroXZ,
								   m_EstMovActual.fIncAcelGiroXZ,
								   m_EstMovActual.iIntervaloActual);
		Single fGiroVelActXZ=m_EstMovActual.fGiroVelActXZ+A;
		// rozamiento
		if(Math.Abs(fGiroVelActXZ)>m_fRozAlabeo)
		{
			if(fGiroVelActXZ>0)
				fGiroVelActXZ-=m_fRozAlabeo;
			else
				fGiroVelActXZ+=m_fRozAlabeo;			
		}
		else
			fGiroVelActXZ=0;
		
		
		TAngulo newAngXZ = default(TAngulo);		
			
		newAngXZ.SetGrados(m_AngXZ.GetGrados()+fGiroVelActXZ);
		
		A=CalcularNuevaAceleracion(m_aMovimientosZero[m_iIndMovActual].fGiroAceleracionYZ,
								   m_aMovimientosZero[m_iIndMovActual].iTransAcelGiroYZ,
								   m_EstMovActual.fIncAcelGiroYZ,
								   m_EstMovActual.iIntervaloActual);
		Single fGiroVelActYZ=m_EstMovActual.fGiroVelActYZ+A;
		// rozamiento
		if(Math.Abs(fGiroVelActYZ)>m_fRozCabeceo)
		{
			if(fGiroVelActYZ>0)
				fGiroVelActYZ-=m_fRozCabeceo;
			else
				fGiroVelActYZ+=m_fRozCabeceo;			
		}
		else
			fGiroVelActYZ=0;
		
		
		TAngulo newAngYZ = default(TAngulo);		
			
		newAngYZ.SetGrados(m_AngYZ.GetGrados()+fGiroVelActYZ);
		
		
		A=CalcularNuevaAceleracion(m_aMovimientosZero[m_iIndMovActual].fAlturaAceleracion,
								   m_aMovimientosZero[m_iIndMovActual].iTransAcelTrepada,
								   m_EstMovActual.fIncAcelTrepada,
								   m_EstMovActual.iIntervaloActual);
		Single fAlturaVelAct=m_EstMovActual.fAlturaVelAct+A;
		// rozamiento
		if((Single)Math.Abs(fAlturaVelAct)>m_fRozTrepada)
		{
			if(fAlturaVelAct>0)
				fAlturaVelAct-=m_fRozTrepada;
			else
				fAlturaVelAct+=m_fRozTrepada;			
		}
		else
			fAlturaVelAct=0;
		
		
		TVector3 vTemp = default(TVector3), vSuma = default(TVector3);
		
		vTemp.x=newAngXY.Cos();
		vTemp.y=newAngXY.Sin();
		vTemp.z=0;     
		GlobalMembers.ScaleVector(ref vTemp,vTemp,fTraslacionVelAct);
		
		GlobalMembers.AddVector(ref vSuma,vTemp,vTraslacion);
		// Height is not scaled by heading. The climb speed is used as the whole z step.
		vSuma.z=fAlturaVelAct; // Ya llevara el incremento
		GlobalMembers.AddVector(ref vNewPos,m_pBicho.GetPos(),vSuma);
		
		// The roll and pitch angles are committed before SituarZero, which reads the members
		// m_AngXZ and m_AngYZ rather than its own parameters.
		m_AngXZ.CopyFrom(newAngXZ);
		m_AngYZ.CopyFrom(newAngYZ);
		
		m_EstMovActual.fTraslacionVelAct=fTraslacionVelAct;
		m_EstMovActual.fGiroVelActXY=fGiroVelActXY;
		m_EstMovActual.fGiroVelActXZ=fGiroVelActXZ;
		m_EstMovActual.fGiroVelActYZ=fGiroVelActYZ;
		m_EstMovActual.fAlturaVelAct=fAlturaVelAct;
		
		SituarZero(vNewPos,newAngXY,newAngXZ,newAngYZ);
	}


	private void CargarMovimientos()
    {
        CInfoCMsb pMsb = null;

        // cargamos del msb todos los datos de los movimientos que definen la ruta del zero
        // Obtenemos la lista de movimientos de este zero.

        string szFichero = "DATA\\MISIONES\\";
		szFichero += Globals.g_pJuego.GetDirMisionActualString();
		szFichero += "\\";
		szFichero += "ZEROS.MSB";
	
        pMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(szFichero, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);

		if (pMsb != null)
		{

			CMsb pLista = pMsb.GetMsb().FindKey("MOVIMIENTOS_AVIONES");
			// The result of FindKey("MOVIMIENTOS_AVIONES") is used without a null check before the
			// route is looked up by name.
			pLista = pLista.FindKey(szNombre);

			if (pLista != null)
			{
				// Estos datos no cambian
		
				// "VELINI", "0.2" //Velocidad de vuelo Inicial.
				// "TRAN_ACEL_TRAS", "0" // Número de ticks para alcanzar la aceleración. (es inicializado por ficha, en cada tramo de su movimiento puede recibir un valor distinto)
				// "TRAN_ACEL_GIRO", "0" // Número de ticks para alcanzar la aceleración.
				// "TRAN_ACEL_ALABEO", "0" // Número de ticks para alcanzar la aceleración.
				// "TRAN_ACEL_CABECEO", "0" // Número de ticks para alcanzar la aceleración.
				// "TRAN_ACEL_TREPADA", "0" // Número de ticks para alcanzar la aceleración.
				//   "TELETRANSPORTE", "1" // Siginifica que en el movimiento de orden número 1 se hará un teletransporte.
				// "POS_TELETRANSPORTE", "11386 35061 610"// Será a esta posición.
				// "ANG_TELETRANSPORTE", "88"// Y tendrá este angulo de inclinación.

				m_fVelIni = pLista.FindKeyedFloat("VELINI", 0.0F);
				m_iTranAcelTras = pLista.FindKeyedInt("TRAN_ACEL_TRAS", 0);
				m_iTranAcelGiroXY = pLista.FindKeyedInt("TRAN_ACEL_GIRO", 0);
				m_iTranAcelGiroXZ = pLista.FindKeyedInt("TRAN_ACEL_ALABEO", 0);
				m_iTranAcelGiroYZ = pLista.FindKeyedInt("TRAN_ACEL_CABECEO", 0);
				m_iTranAcelAltura = pLista.FindKeyedInt("TRAN_ACEL_TREPADA", 0);
				m_iMomentoTeletransporte = pLista.FindKeyedInt("TELETRANSPORTE", 0);
				m_fVelocidadAlTeletransportar = pLista.FindKeyedFloat("VELOCIDAD_AL_TELETRANSPORTAR", 0.0F);
				pLista.FindKeyedVector3("POS_TELETRANSPORTE", ref m_vLugarTeletransporte);
				m_fAnguloTeletransporte = pLista.FindKeyedFloat("ANG_TELETRANSPORTE", 0.0F);

                m_bArrancarMotor = pLista.FindKeyedBool("ARRANCAR_MOTOR", false);


                pLista = pLista.FindKey("LISTA_ORDENES"); // pasamos a la lista de los movimientos en si.


				// The number of indexed entries sets m_uNumMovs. If this is 0, ActivarAvion never
				// starts the plane.
				m_uNumMovs = (UInt32)pLista.GetNumIndexed();


				// One slot more than there are moves (see the copy at the end).
				m_aMovimientosZero = Arrays.NewArray<TMovimiento>(m_uNumMovs +1); // un nuevo movimiento conteniendo como valores constantes los del último movimiento del macromedia
				for (UInt32 nMov = 0; nMov < m_uNumMovs; nMov++)
				{
					// Esto son las líneas de la lista de movimientos
					CMsb pMov = pLista.GetByIndex((Int32)nMov);

					if (pMov != null)
					{
			
					// "FREQ_ORIGEN", "-1.2"
					// "FREQ_DESTINO", "2.3"
					// "TICKS_CAMBIO_FREQ", "0"
					// "LANZAR_WAV", "ZE01"
					// "EVENTO", "EVMACRO"


					// Los valores siguientes son en unidades por ticks por lo que van de ln en 1n

							// "TICKS", "3"
							// "ACEL", "0.01"
							// "GIRO", "0.08"
							// "ALABEO", "0.08"
							// "CABECEO", "0.0001"
							// "TREPADA", "0.05"
							// "ROZ_ACE", "0.06"
							// "ROZ_ALABEO", "1.0"
							// "ROZ_CABECEO", "0.08"
							// "ROZ_GIRO", "0.08"
							// "ROZ_TREPADA", "0.02"
							// "TRAN_ACEL_TRAS", "2"
							// "TRAN_ACEL_GIRO", "2"
							// "TRAN_ACEL_ALABEO", "2"
							// "TRAN_ACEL_CABECEO", "2"
							// "TRAN_ACEL_TREPADA", "2"

							m_aMovimientosZero[nMov].iNumIntervalosADar = pMov.FindKeyedInt("TICKS", 0);

							// Los de aceleración los cargaré con los valores que me digan o su valor por defecto.
							m_aMovimientosZero[nMov].fTraslacionAceleracion = pMov.FindKeyedFloat("ACEL", 0.0F);
							m_aMovimientosZero[nMov].fGiroAceleracionXY = pMov.FindKeyedFloat("GIRO", 0.0F);
							m_aMovimientosZero[nMov].fGiroAceleracionXZ = pMov.FindKeyedFloat("ALABEO", 0.0F);
							m_aMovimientosZero[nMov].fGiroAceleracionYZ = pMov.FindKeyedFloat("CABECEO", 0.0F);
							m_aMovimientosZero[nMov].fAlturaAceleracion = pMov.FindKeyedFloat("TREPADA", 0.0F);


							// El signo del rozamiento estará sometido al signo actual. Por esta razón cuando entre aquí
							// y le mande una aceleración en algún sentido éste le restará o le sumará el rozamiento. Siempre tendera a
							// desaparecer la aceleración.

							// Los de rozamiento tienen por defecto -1.0, que indica que se mantiene el del movimiento anterior.

							m_aMovimientosZero[nMov].fRozAce = pMov.FindKeyedFloat("ROZ_ACE", -1.0F);
							m_aMovimientosZero[nMov].fRozAlabeo = pMov.FindKeyedFloat("ROZ_ALABEO", -1.0F);
							m_aMovimientosZero[nMov].fRozCabeceo = pMov.FindKeyedFloat("ROZ_CABECEO", -1.0F);
							m_aMovimientosZero[nMov].fRozGiro = pMov.FindKeyedFloat("ROZ_GIRO", -1.0F);
							m_aMovimientosZero[nMov].fRozTrepada = pMov.FindKeyedFloat("ROZ_TREPADA", -1.0F);


							// Hay que cargar esto para cada orden del zero.
							m_aMovimientosZero[nMov].iTransAcelTras = pMov.FindKeyedInt("TRAN_ACEL_TRAS", 0);
							// 0 in a move means "use the value set for the whole route". That
							// value may also be 0, which means there is no ramp.
							if (m_aMovimientosZero[nMov].iTransAcelTras == 0)
							{
								m_aMovimientosZero[nMov].iTransAcelTras = m_iTranAcelTras;
							}
							// A transition longer than the move is clamped to its TICKS, so the
							// ramp always finishes inside the move.
							if (m_aMovimientosZero[nMov].iTransAcelTras > m_aMovimientosZero[nMov].iNumIntervalosADar)
							{
								m_aMovimientosZero[nMov].iTransAcelTras = m_aMovimientosZero[nMov].iNumIntervalosADar;
							}

							m_aMovimientosZero[nMov].iTransAcelGiroXY = pMov.FindKeyedInt("TRAN_ACEL_GIRO", 0);
							if (m_aMovimientosZero[nMov].iTransAcelGiroXY == 0)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroXY = m_iTranAcelGiroXY;
							}
							if (m_aMovimientosZero[nMov].iTransAcelGiroXY > m_aMovimientosZero[nMov].iNumIntervalosADar)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroXY = m_aMovimientosZero[nMov].iNumIntervalosADar;
							}

							m_aMovimientosZero[nMov].iTransAcelGiroXZ = pMov.FindKeyedInt("TRAN_ACEL_ALABEO", 0);
							if (m_aMovimientosZero[nMov].iTransAcelGiroXZ == 0)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroXZ = m_iTranAcelGiroXZ;
							}
							if (m_aMovimientosZero[nMov].iTransAcelGiroXZ > m_aMovimientosZero[nMov].iNumIntervalosADar)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroXZ = m_aMovimientosZero[nMov].iNumIntervalosADar;
							}

							m_aMovimientosZero[nMov].iTransAcelGiroYZ = pMov.FindKeyedInt("TRAN_ACEL_CABECEO", 0);
							if (m_aMovimientosZero[nMov].iTransAcelGiroYZ == 0)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroYZ = m_iTranAcelGiroYZ;
							}
							if (m_aMovimientosZero[nMov].iTransAcelGiroYZ > m_aMovimientosZero[nMov].iNumIntervalosADar)
							{
								m_aMovimientosZero[nMov].iTransAcelGiroYZ = m_aMovimientosZero[nMov].iNumIntervalosADar;
							}

							m_aMovimientosZero[nMov].iTransAcelTrepada = pMov.FindKeyedInt("TRAN_ACEL_TREPADA", 0);
							if (m_aMovimientosZero[nMov].iTransAcelTrepada == 0)
							{
								m_aMovimientosZero[nMov].iTransAcelTrepada = m_iTranAcelAltura;
							}
							if (m_aMovimientosZero[nMov].iTransAcelTrepada > m_aMovimientosZero[nMov].iNumIntervalosADar)
							{
								m_aMovimientosZero[nMov].iTransAcelTrepada = m_aMovimientosZero[nMov].iNumIntervalosADar;
							}

							// ver si te manda un cambio de freq
							CMsb pOrigFreq = pMov.FindKey("FREQ_ORIGEN");
							CMsb pDestFreq = pMov.FindKey("FREQ_DESTINO");
							CMsb pTicksFreq = pMov.FindKey("TICKS_CAMBIO_FREQ");

							m_aMovimientosZero[nMov].bHayCambioFreq = false;
							m_aMovimientosZero[nMov].fFreqOrig      = 0;
							m_aMovimientosZero[nMov].fFreqDest      = 0;
							m_aMovimientosZero[nMov].uTicksCambioFreq = 0;

							// A pitch change is only set when all three keys are present. With
							// only some of them, the move keeps the current pitch.
							if (pOrigFreq != null && pDestFreq != null && pTicksFreq != null)
							{
								m_aMovimientosZero[nMov].bHayCambioFreq   = true;
								m_aMovimientosZero[nMov].fFreqOrig        = pOrigFreq.GetFloat();
								m_aMovimientosZero[nMov].fFreqDest        = pDestFreq.GetFloat();
								m_aMovimientosZero[nMov].uTicksCambioFreq = (UInt32)pTicksFreq.GetInt();
							}

							// ver si te manda un lanzar_wav
							String wav = pMov.FindKeyedStr("LANZAR_WAV","");

							// Only a four-character name is taken as a sound id. Any other length
							// disables the sound for this move.
							if (wav.Length == 4)
							{
								m_aMovimientosZero[nMov].bHayQueLanzarWav = true;
								m_aMovimientosZero[nMov].uFliWav          = Base.Str2Fli(wav); 
							}
							else
							{
								m_aMovimientosZero[nMov].bHayQueLanzarWav = false;
								m_aMovimientosZero[nMov].uFliWav = Base.STR2FLI('-', '-', '-', '-');
							}

							// Y ver si te manda un evento.
							string evento = pMov.FindKeyedStr("EVENTO", "");

							if (evento.Length != 0)
							{
								m_aMovimientosZero[nMov].uEvento = Base.Str2Fli(evento);
							}
							else
							{
								m_aMovimientosZero[nMov].uEvento = 0;
							}

							
						}
				}

				if (m_uNumMovs > 0)
				{
					// Extra slot at index m_uNumMovs. It is reached when Mueve steps past the last
					// move, so EstableceSiguientePosicion can still read the accelerations there.
					m_aMovimientosZero[(Int32)m_uNumMovs] = m_aMovimientosZero[m_uNumMovs - 1];
				}
			}

            Globals.g_pGestorCMsb.UnLoadMsb(pMsb);
        }
    }


    private void ActivarAvion()
	{
		// A route with no moves leaves the plane inactive and hidden.
		if (m_uNumMovs > 0)
		{ // Este condicional para el ReseteaNivel
			m_pBicho.SetPintable(true);

			m_bExisteMovimientoActual = true;

			m_uEstado = E_ESPERANDO_TELETRANSPORTE_A_POS_INICIAL; // Hasta activarlo no se mueve

			TVector3 Pos = m_pBicho.GetPos();
			TVector2 Pos2d;
			Pos2d.x = Pos.x;
			Pos2d.y = Pos.y;
			Pos.z = m_pBicho.GetSector().GetAltura(Pos2d);
		}
	}
	/// <summary>
	///  Calcula la aceleracion del tick actual teniendo en cuenta las transiciones.
	///  Si no hay movimiento actual, oculta el zero.
	/// </summary>
	private Single CalcularNuevaAceleracion(Single fAcel,Int32 iNumTransiciones,Single fIncAcel,Int32 iTickActual)
	{
		Single A=0;
		if(m_bExisteMovimientoActual) 
		{
			A=fAcel;
			// Once the tick reaches the transition count the full acceleration applies. Transition
			// counts are clamped at load to the move's TICKS, so the ramp never runs past the end
			// of the move.
			if(iNumTransiciones>iTickActual)
			{
				// puedo hacer transiciones
				if(fIncAcel!=0)
				{
					// Ramps toward the target over the first iNumTransiciones ticks: with fAcel
					// 0.1, fIncAcel 0.02 and 5 transitions, tick 0 gives 0.1 - 0.02*4 = 0.02, tick
					// 4 gives the full 0.1. From then on fAcel is used unchanged.
					A-=fIncAcel*(iNumTransiciones-(iTickActual+1));
				}
			}
		}
		else m_pBicho.SetPintable(false);
		return A;
	}

    /// <summary>
    /// Hacemos los cambios necesarios para dejar al zero en una posicion determinada
    /// </summary>
    /// <param name="vPos"> Posicion donde dejamos el zero</param>
    /// <param name="AngXY"> Angulo de orientacion</param>
    /// <param name="AngXZ"> inclinacion en alabeo</param>
    /// <param name="AngYZ"> "" en cabeceo</param>
    private void SituarZero(TVector3 vPos, TAngulo AngXY, TAngulo AngXZ, TAngulo AngYZ)
    {
        // A position below zero hides the plane, and it is neither moved nor turned.
        if(vPos.z < 0)
		{
			m_pBicho.SetPintable(false);
			return;
		}
        

        // Lo primero es buscar el sector 3d en la posicion deseada

        TSector pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(vPos);

        // siempre tiene que dar un sector 3d válido, si no no hay manera de saber que altura hay que poner

        if (pSector == null)
        {
            // A fixed fallback point is used so the plane always has a sector to take its height
            // from.
            pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(new TVector3(172.0f, 2409.0f, 595.0f)); // posicion de respaldo
        }

        // En esta linea coloco a la cosa en su posición
        m_pBicho.SetPos(vPos);

        if (pSector != m_pBicho.GetSector())
        {
            m_pBicho.SetSector(pSector);
        }

        m_pBicho.SetAngulo(AngXY);

        // The roll and pitch members are used here, not the AngXZ and AngYZ arguments, so they
        // must be updated first.
        m_pBicho.Anim_SetGiraSuspension(m_AngYZ, m_AngXZ);
    }

    private void PonerChapuzon() // extraido del código del Combi02
    {
        DesActivarAvion();

        CreaChofAgua(m_pBicho.GetPos(), m_pBicho.GetSector());
    }

    private void CreaChofAgua(TVector3 Posicion, TSector pSector)
    {
        UInt32 IdExtraSonido = 2;

        PrimSonidos.Play_SonidoFisicoPos(Base.STR2FLI('Z', 'A', 'M', 'B'), Posicion, pSector.GetIndiceEscenario(), IdExtraSonido, null, 0.75f);
        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('C', 'H', 'P', '2'), Posicion, pSector, m_pBicho);

        TVector3 Lugar;

        Lugar = Posicion;

        Lugar.x = -3026.0F;
        Lugar.y = 5789.0F;
        Lugar.z = 450.0F;

        pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(Lugar);

        Globals.g_pMundo.InsertaExplosion(Lugar, pSector, TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(Lugar, pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);

        Lugar.x = -3065.0F;
        Lugar.y = 5824.0F;
        Lugar.z = 450.0F;

        pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(Lugar);

        Globals.g_pMundo.InsertaExplosion(Lugar, pSector, TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(Lugar, pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);

        Lugar.x = -3103.0F;
        Lugar.y = 5855.0F;
        Lugar.z = 450.0F;

        pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(Lugar);

        Globals.g_pMundo.InsertaExplosion(Lugar, pSector, TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(Lugar, pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);

        Lugar.x = -3149.0F;
        Lugar.y = 5857.0F;
        Lugar.z = 450.0F;

        pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(Lugar);

        Globals.g_pMundo.InsertaExplosion(Lugar, pSector, TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(Lugar, pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);

        Lugar.x = -3193.0F;
        Lugar.y = 5857.0F;
        Lugar.z = 450.0F;

        pSector = Globals.g_pMundo.GetMapaSectoresById(ESCENARIO_EXTERIOR).FindSector3D(Lugar);

        Globals.g_pMundo.InsertaExplosion(Lugar, pSector, TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(Lugar, pSector, TTipoExplosionGrafica.EXPLO_GRA_GRANADA);


    }							
	private void DesActivarAvion()
    {
        m_pBicho.SetPintable(false);
        m_bExisteMovimientoActual = false;

        // 0 marks no engine sound, so the sound is only stopped when one was started.
        if (m_uIdSonidoMotor > 0)
        {
            PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoMotor);
            m_uIdSonidoMotor = 0;
        }

        m_uEstado = E_PARADO;
    }

    /// <summary>
    /// updatea el foco emisor del sonido del motor y cambia la frecuencia si se ha recibido algún aviso para hacerlo
    /// </summary>
    private void RunSonidoMotor()
    {
        if (m_uIdSonidoMotor > 0)
        {
            TVector3 Posicion = m_pBicho.GetPos();
		    PrimSonidos.UpdateFocoEmisorBucladoPos(m_uIdSonidoMotor, Posicion, 0, 1.0f );

            // Si estamos en un cambio de frecuencia, la aplicamos
            if (m_uTicksRestantesCambioFreq > 0)
            {
                Single fFreq;

                // On the last tick the pitch is set to the final value exactly, with no rounding
                // error left over.
                if (m_uTicksRestantesCambioFreq == 1) // ultimo tick del cambio, ponemos la freq final directamente
                {
                    fFreq = m_fFreqDest;
                }
                else // estamos en mitad del cambio
                {
                    Single fSpeedFreqs = (m_fFreqDest - m_fFreqOrig) / m_uTicksCambioFreq;
                    // Linear step: orig 1.0, dest 2.0 over 4 ticks gives 1.0, 1.25, 1.5, then 2.0
                    // on the last tick.
                    fFreq = (m_uTicksCambioFreq - m_uTicksRestantesCambioFreq) * fSpeedFreqs + m_fFreqOrig;
                }

                PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdSonidoMotor, fFreq);

                m_uTicksRestantesCambioFreq--;
            }
        }
    }

    /// <summary>
    /// lanza el sonido en bucle del avión en movimiento
    /// </summary>
    private void LanzaSonidoAvionVolando()
    {
        TVector3 Posicion = m_pBicho.GetPos();
        m_uIdSonidoMotor = PrimSonidos.PlaySonidoFisicoBucladoPos(Base.STR2FLI('A', 'V', 'V', 'O'), Posicion, 0, 1.0f);
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reading starts from cleared values, so any field not in the save keeps its reset
            // default.
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);

            m_EstMovActual.Serialise(_pRW);

            // The field order here is the save format. Reading and writing must keep the same
            // order.
            m_AngXZ = _pRW.savType(m_AngXZ);
            m_AngYZ = _pRW.savType(m_AngYZ);
            m_iIndMovActual = _pRW.savType(m_iIndMovActual);

            m_fRozAce = _pRW.savType(m_fRozAce);
            m_fRozGiro = _pRW.savType(m_fRozGiro);
            m_fRozAlabeo = _pRW.savType(m_fRozAlabeo);
            m_fRozCabeceo = _pRW.savType(m_fRozCabeceo);
            m_fRozTrepada = _pRW.savType(m_fRozTrepada);

            m_uNumMovs = _pRW.savType(m_uNumMovs);
            
            m_fVelIni = _pRW.savType(m_fVelIni);

            m_vPosIni = _pRW.savType(m_vPosIni);
            m_uEventoActivador = _pRW.savType(m_uEventoActivador);
            m_uEventoDesactivador = _pRW.savType(m_uEventoDesactivador);
            m_bExisteMovimientoActual = _pRW.savType(m_bExisteMovimientoActual);

            m_iTranAcelTras = _pRW.savType(m_iTranAcelTras);
            m_iTranAcelGiroXY = _pRW.savType(m_iTranAcelGiroXY);
            m_iTranAcelGiroXZ = _pRW.savType(m_iTranAcelGiroXZ);
            m_iTranAcelGiroYZ = _pRW.savType(m_iTranAcelGiroYZ);
            m_iTranAcelAltura = _pRW.savType(m_iTranAcelAltura);
            
            m_uTicksDesdeActivacion = _pRW.savType(m_uTicksDesdeActivacion);

            m_bArrancarMotor = _pRW.savType(m_bArrancarMotor);

            m_uIdSonidoMotor = _pRW.savType(m_uIdSonidoMotor);
            m_fFreqOrig = _pRW.savType(m_fFreqOrig);
            m_fFreqDest = _pRW.savType(m_fFreqDest);
            m_uTicksCambioFreq = _pRW.savType(m_uTicksCambioFreq);
            m_uTicksRestantesCambioFreq = _pRW.savType(m_uTicksRestantesCambioFreq);
            m_uTicksEsperaArranque = _pRW.savType(m_uTicksEsperaArranque);

            m_iMomentoTeletransporte = _pRW.savType(m_iMomentoTeletransporte);
            m_vLugarTeletransporte = _pRW.savType(m_vLugarTeletransporte);
            m_fAnguloTeletransporte = _pRW.savType(m_fAnguloTeletransporte);
            m_fVelocidadAlTeletransportar = _pRW.savType(m_fVelocidadAlTeletransportar);

            
            // The saved move array includes the extra last slot, so it is reloaded without
            // CargarMovimientos.
            m_aMovimientosZero = _pRW.savSerialiseArray<TMovimiento>(m_aMovimientosZero);

			
			}
		return 0;
	}
}
