//****************************************************************
//
//  Bote de humo
//
//  Clase que compone todo el comportamiento que siguen los botes de humo.
//
//****************************************************************

using System;
using Tayx.Graphy;
using UnityEngine;

public class TInfoBoteHumo
{
	public TAngulo AnguloLanzamiento = new TAngulo();
	public TVector3 PosicionI = new TVector3();
	public TSector pSectorI;  // El sector de la posición
	public int Serialise(ISavRW _pRW)
	{
		AnguloLanzamiento = _pRW.savType( AnguloLanzamiento );
		PosicionI = _pRW.savType( PosicionI );
		pSectorI = _pRW.savPtr( pSectorI );
		return 0;
	}
}

public class CComporBoteHumo : CCompor
{
	// Declaracion de constantes
	private const uint FRAMES_RODANDO_BOTE_HUMO = 70;  // Parámetro que indica cuantos frames dura el bote de humo rodando por el suelo
	private const float DECELERACION_VELOCIDAD = 0.975f;  // Parámetro que indica que velocidad pierde el bote de humo por frame
	private const float VELOCIDAD_MINIMA = 0.15f;  // Parámetro que indica que velocidad será menor que la mínima permitida
	private const float DISTANCIA_CREACION_HUMO = 13.0f;  // Parámetro que indica cada que cuantas unidades vamos a crear humo


	// Declaración de estados -------------------------------------------------------------------- ESTADOS DEL COMPORTAMIENTO
	private const uint E_NULO = 0;
	private const uint E_INACTIVA = 1;
	private const uint E_LANZANDO = 2;
	private const uint E_RODANDO = 3;
	private const uint E_CAYENDO = 4;
	private const uint E_PARADO = 5;

	// Declaración de FLAGS
	private const uint F_NULO = 0;
	private const uint F_MSJ_LANZATE = 1 << 0;
	private const uint F_MSJ_APAGATE = 1 << 1;

	// Declaración de variables
	private uint m_uEstado;  // Variable que indica el estado del comportamiento
	private uint m_uTiempoBoteHumo;  // Variable que guarda cuanto tiempo lleva el bote de humo en existencia
	private uint m_uTiempoBoteHumoOcluyendo;  // Variable que dura lo que dura la chuminada de humo del bote
	private uint m_uTiempoHumo;  // Variable que nos dice cuanto tiempo dura el bote de humo en nuestro mapa
	private TVector3 m_vDireccion = new TVector3();  // Variable que guarda la dirección hacia la que vamos a rodar el bote de humo tras lanzarlo
	private TVector3 m_Posicion = new TVector3();  // Variable que guarda la posición del bote de humo
	public CAnm2D m_Anim = new CAnm2D();  // Animación del bote de humo
	private TInfoBoteHumo m_InfoBoteHumo = new TInfoBoteHumo();  // Variable para guardar la info del bote de humo
	private uint m_uFramesDuracionRodando;  // Variable para guardar los frames que dura el bote de humo rodando por el suelo
	private float m_fVelocidad;  // Variable que guarda la velocidad a la que tenemos que ir
	private float m_fDist;  // Variable que guarda la distancia recorrida desde el último frame
	private float m_fAcel;  // Variable que guarda la acceleración del bote
	private uint m_uFlags;  // Variable con flags, para crear en una misma variable varias cuestiones a la vez
	private TSector m_pSector;  // Variable que guarda el sector del bote
	CLinkedListPtr<TVolColEspecial> m_ListaOclusores = new CLinkedListPtr<TVolColEspecial>();
	CLinkedListPtrIterator<TVolColEspecial> m_TVolColEspecial_Iter = new CLinkedListPtrIterator<TVolColEspecial>();


	public override int Init(CMsb _pMsb)
	{
		int iRes=1;
		BorraVars();
		if( base.Init(_pMsb) == 0 )
		{
			m_uEstado = E_INACTIVA;
			iRes = 0;
		}
		return iRes;
	}

	public int Init()
	{
		int iRes=1;
		BorraVars();

		// Si init base OK...
		if( base.Init( null ) == 0 )
		{
			// a) Estado
			m_uEstado = E_INACTIVA;

			// Hacemos 2 cosas:
			// 1) Calculamos la distancia máxima que podemos recorrer con la acceleración y la velocidad mínima permitida
			float distasMAx = Globals.g_pParametrosGlobales.GetPorIndice_Float_DISTANCIA_MAXIMA_BOTEHUMO;
			m_uTiempoHumo = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_FRAMES_DURACION_BOTE_HUMO;
			// Frames needed for a speed to decay from 1 to VELOCIDAD_MINIMA at
			// DECELERACION_VELOCIDAD per frame: ln(0.15)/ln(0.975) is about 74.9, so the roll
			// lasts 75 frames after the +1 and truncation.
			double separacion1_2 = Math.Log(VELOCIDAD_MINIMA) / Math.Log(DECELERACION_VELOCIDAD);
			m_uFramesDuracionRodando = (uint)Math.Abs(separacion1_2 + 1);
			// Per-frame step chosen so the rolling frames together cover the global maximum
			// distance; with a maximum of 300 and 75 frames the step is 4 units.
			m_fVelocidad = distasMAx / m_uFramesDuracionRodando;

			// Ok
			iRes = 0;
		}

		// Fin
		return iRes;
	}

	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Attach(CBicho _pBicho)
	{
		int Res=1;
		if( base.Attach(_pBicho) == 0 )
		{
			// Setear tipo
			SetTipoBicho();

			// Iniciamos invisible
			_pBicho.SetPintable(false);

			Res=0;
		}
		return Res;
	}

	public override void RecibeMensaje(int _iMensaje, System.Object _uParam)
	{

		// explosión de bote de humo lanzado
		TMensaje iMensaje = (TMensaje)_iMensaje;
		if( iMensaje == TMensaje.MSG_BOTE_HUMO_LANZATE )
		{
			// Activo mi flag
			m_uFlags |= F_MSJ_LANZATE;

			// Recojo la información, para pintarme
			m_InfoBoteHumo.PosicionI = ((TInfoBoteHumo)_uParam).PosicionI;
			m_InfoBoteHumo.pSectorI = ((TInfoBoteHumo)_uParam).pSectorI;
			m_InfoBoteHumo.AnguloLanzamiento.CopyFrom( ((TInfoBoteHumo)_uParam).AnguloLanzamiento );

			// Me pinto en mi nueva posición
			m_pSector = m_InfoBoteHumo.pSectorI;
			m_Posicion = m_InfoBoteHumo.PosicionI;
		}
	}


	public override void Run()
	{
		// Vamos a crear el vector que forma el 0 desde nuestra posición al techo de nuestro mapa, es lo que tenemos que rotar, dependiendo de la inclinación de la línea
		TVector3 VectorRotacion = new TVector3(0, 0, 1.0f);
		TVector3 PosicionSalvada = m_Posicion;
		uint numFramesRot=0;

		// Ejecutamos en función del estado
		switch( m_uEstado )
		{
			// Bote no ha sido lanzado
			case E_INACTIVA:
				RunInactiva();
				break;

			// Bote en movimiento de lanzamiento
			case E_LANZANDO:
				RunBoteLanzando();
				m_fDist = GlobalMembers.DistVectorXY(PosicionSalvada, m_Posicion);
				numFramesRot = 7;
				break;

			// Bote rodando por el suelo
			case E_RODANDO:
				RunBoteRodando();
				m_fDist += GlobalMembers.DistVectorXY(PosicionSalvada, m_Posicion);
				numFramesRot = 7;
				break;

			// Bote cayendo
			case E_CAYENDO:
				RunBoteCayendo();
				m_fDist += GlobalMembers.DistVectorXY(PosicionSalvada, m_Posicion);
				numFramesRot = 7;
				break;

			// Bote parado
			case E_PARADO:
				RunBoteParado();
				// A stopped canister still adds 13/12 units per frame, so it keeps puffing about
				// once every 12 frames while it lingers.
				m_fDist += DISTANCIA_CREACION_HUMO / 12;
				numFramesRot = 6;
				break;
		}

		// Si ha habido más de 0 frames que rotar, la chuminada de humo debe de rotar
		if (numFramesRot > 0)
		{
			// Creo la chuminada de humo
			TVector3 vDirNorm = m_vDireccion;
			GlobalMembers.NormalizeVector(ref vDirNorm);

			// Spawns one pair of smoke puffs for every DISTANCIA_CREACION_HUMO units travelled,
			// keeping the remainder in m_fDist; the numFramesRot>0 test never stops the loop
			// because numFramesRot is not decremented inside it.
			while (m_fDist > DISTANCIA_CREACION_HUMO && numFramesRot>0)
			{
				// Las posiciones que va a ocupar nuestro humo
				TVector3 vPosicionFW = new TVector3();
				// The puff is placed along the launch direction from the position at the start of
				// this frame, at the accumulated distance, not at the current position.
				GlobalMembers.AddScaledVector(ref vPosicionFW, PosicionSalvada, vDirNorm, m_fDist);
				m_fDist = m_fDist - DISTANCIA_CREACION_HUMO;

				// Primera chuminada
				CChumi_HumoBote pChumi = (CChumi_HumoBote)RegistroChumis.CreaChuminada("HUMO_BOTE");
				// m_uTiempoHumo-50 is unsigned, so a configured duration below 50 frames wraps to
				// a very large value.
				if( pChumi.Init(m_pBicho.m_nEscenario, vPosicionFW, (numFramesRot-2), 0, false, m_uTiempoHumo*2/5, m_uTiempoHumo-50, VectorRotacion, false) != 1 )
				{
					Globals.g_pMundo.Inserta_Chuminada(pChumi);
				}
				else
				{
					pChumi = null;
				}

				// Segunda chuminada
				TVector3 vPosFondo = vPosicionFW; vPosFondo.z -= 2;
				pChumi = (CChumi_HumoBote)RegistroChumis.CreaChuminada("HUMO_BOTE");
				if( pChumi.Init(m_pBicho.m_nEscenario, vPosFondo, (numFramesRot+1), 0, true, m_uTiempoHumo*2/5, m_uTiempoHumo-55, VectorRotacion, true) != 1 )
				{
					Globals.g_pMundo.Inserta_Chuminada(pChumi);
				}
				else
				{
					pChumi = null;
				}
			}
		}

		// Actualizamos la información
		m_pBicho.SetPos(m_Posicion);
		m_pBicho.SetSector(m_pSector);

		// Si llevamos m_uTiempoHumo frames con el volumen, lo borramos
		m_uTiempoBoteHumoOcluyendo++;
		if (m_uTiempoBoteHumoOcluyendo > m_uTiempoHumo)
		{
			m_uTiempoBoteHumoOcluyendo = 0;
			LiberaVolumenDeOclusion();
		}

		TVector3 vPosBicho = m_pBicho.GetPos();
		// Actualizar el visual
		switch (m_uEstado)
		{
			case E_LANZANDO:
			case E_RODANDO:
			case E_CAYENDO:
			case E_PARADO:
			{
				vPosBicho.z = m_pBicho.GetSector().GetAltura(vPosBicho.x, vPosBicho.y);
				m_Anim.SetPosicion(m_pBicho.GetPos(), -1);
				m_Anim.SetAngulo(m_pBicho.GetAngulo());
				m_Anim.Run(0);
				break;
			}
		}
	}

	public override void PostCarga()
	{
		SetTipoBicho();
	}


  	public override void PostInit()
	{ 
		// Nada que hacer aquí                            
	}

	private void SetEstado( uint _uEstado )
	{
		switch( _uEstado )
		{
			case E_LANZANDO:
				m_pBicho.SetPintable( true );  // Activamos la visibilidad del bote
				m_uTiempoBoteHumo = 0;
				m_uTiempoBoteHumoOcluyendo = 0;
				// Sine goes to y and cosine to x, so the direction has length 1 and its length
				// later works as the rolling speed factor.
				m_InfoBoteHumo.AnguloLanzamiento.SinCos( out m_vDireccion.y, out m_vDireccion.x ); // Posición del lanzamiento
				m_vDireccion.z = 0.0f;
				m_pSector = m_InfoBoteHumo.pSectorI;  // Actualizamos el sector al que pertenece el bote de humo
				m_Posicion = m_InfoBoteHumo.PosicionI;  // En la posición dónde hubo la explosión
				break;

			case E_RODANDO:
				// Entering the rolling state always creates a new occlusion volume;
				// ModificaVolumenDeOclusion relies on the list holding at least this one.
				GeneraVolumenDeOclusion();
				break;

			case E_CAYENDO:
				break;

			case E_INACTIVA:
				break;

			default:
				break;
		}

		// Actualizar estado
		m_uEstado = _uEstado;
	}

	private void RunInactiva()
	{
		// Si acaban de lanzarnos, cambiamos de estado
		if( (m_uFlags & F_MSJ_LANZATE) != 0 )
		{
			SetEstado( E_LANZANDO );
		}
		// En otro caso y si llevamos m_uTiempoHumo, bien porque nos lanzaron y no bien encontramos, bien porque no nos lanzarón
		else
		{
			// Actualizo el timeout
			m_uTiempoBoteHumo++;
			// Timeout for a canister that is never launched, or that has returned to inactive:
			// after m_uTiempoHumo frames it is hidden and handed to the world for removal.
			if( m_uTiempoBoteHumo > m_uTiempoHumo )
			{
				m_pBicho.SetPintable(false);

				// Avisamos de que hay que sacarnos de la lista, para que no ocupemos más espacio de memoria ni nos pinte
				Globals.g_pMundo.SentenciaBicho(m_pBicho);
			}
		}
	}

	private void RunBoteLanzando()
	{
		// El botecito salta
		SetEstado( E_RODANDO );
	}

	private void RunBoteRodando()
	{
		// Paramos la ejecución tras x ticks del humo, por cansancio
		m_uTiempoBoteHumo++;
		// Rolling, falling and stopped share m_uTiempoBoteHumo, which is reset only on launch, so
		// the whole flight lasts at most FRAMES_RODANDO_BOTE_HUMO frames in total.
		if ( m_uTiempoBoteHumo > FRAMES_RODANDO_BOTE_HUMO )
		{
			// Clearing the launch flag keeps RunInactiva from relaunching, so it goes down the
			// timeout path instead.
			m_uFlags = F_NULO;
			SetEstado( E_INACTIVA );
			return;
		}


		// Si no acaban de lanzarnos, habrá que hacer interpolación en la posición en la cuadrícula
		TVector3 vAux = new TVector3();

		// Pintamos al bicho en su posAux
		GlobalMembers.AddScaledVector(ref vAux, m_Posicion, m_vDireccion, m_fVelocidad);

        // Cuando la velociadad sea menor que la mínima, decelerá rápidamente y dejará de correr
		if( GlobalMembers.DistVector(TVector3.Zero, m_vDireccion) > VELOCIDAD_MINIMA )
		{
			GlobalMembers.ScaleVector(ref m_vDireccion, m_vDireccion, DECELERACION_VELOCIDAD);
		}
		else
		{
			GlobalMembers.ScaleVector(ref m_vDireccion, m_vDireccion, 0.0f);
		}

        // Si el sitio dónde me lanzo, está por encima, rodaré hasta dar con un sitio dónde me pueda caer
		vAux.z = vAux.z + 25.0f;
		// Sectors are checked against CondicionesValidezSectoresBoteHumo, so water, out-of-map and
		// non-walkable sectors block the roll.
		TSector pSector = m_pSector.GetMapa().FindSector3D(vAux); // Vamos a comprobar si el sector ha cambiado
		if ( pSector != null )
		{
			vAux.z = pSector.GetAltura(vAux.x, vAux.y);
		}
		else
		{
			vAux.z = vAux.z - 25.0f;
		}

		// Preparación de variables necesarían para el TraceLine, que me calcularán la posición final del bote
		TSector pDestSector = null;
		TPared pDestPared = null;
		TVector3 posFinal = vAux;

		// Hacer el TraceLineMove con el destino, la altura de seguridad y si no me puedo mover demasiado en horizontal
		// HACEMOS UNA LÍNEA HACIA DÓNDE QUEREMOS PARA ELEGIR LA POSICIÓN FINAL
		if ( !m_pSector.GetMapa().TraceLineMoveConEsquivablesCriteria(m_Posicion, vAux, m_pSector, 20.0f, 200.0f, CondicionesValidezSectoresBoteHumo,
																		 ref pDestSector, ref posFinal, ref pDestPared, null, null) )
		{
			// No se puede mover al destino, pasamos a estar parados
			SetEstado( E_PARADO );
			return;
		}
		// Se ha podido mover al destino, nuestro sector ha cambiado

		// Ahora vamos a comprobar donde debería de estar el bote para estar correctamente situado
		float fAltura = pDestSector.GetAltura(posFinal.x, posFinal.y);
		float fAlturaMenosPos = Math.Abs(fAltura - m_Posicion.z);

		// Si estoy en la misma línea que mi posición final, paso a estar parado
        if ( fAltura - 50 > m_Posicion.z && fAlturaMenosPos < 0.05f )
		{
			SetEstado( E_PARADO );
			return;
		}

		// Si estoy por encima del destino, me tengo que caer
		if ( fAltura < m_Posicion.z )
		{
			// On a drop the canister keeps its current height over the new XY, and RunBoteCayendo
			// then lowers it.
			float fMuebleSector = m_Posicion.z;
			m_Posicion = posFinal;
			m_Posicion.z = fMuebleSector;
			m_pSector = pDestSector;
			GeneraVolumenDeOclusion();
			SetEstado( E_CAYENDO );
			return;
		}

		// Si estoy sobre la línea o muy cercano a ella
		if ( fAlturaMenosPos < 0.05f )
		{
            // Actualizar la posición y el sector
			m_Posicion = vAux;
			m_Posicion.z = fAltura;
			m_pSector = pDestSector;
			ModificaVolumenDeOclusion();
			return;
		}

		// Si estoy a una altura de 30 unidades o menos que mi posicion, me tengo que caer
		if ( fAltura + 30 < m_Posicion.z )
		{
			float fMuebleSector = m_Posicion.z;
			m_Posicion = posFinal;
			m_Posicion.z = fMuebleSector;
			m_pSector = pDestSector;
			GeneraVolumenDeOclusion();
			SetEstado( E_CAYENDO );
			return;
		}


		// Me muevo a mi posición y sector
		// El bote está en su sitio correcto, no tenemos que hacer nada más
		m_Posicion = posFinal;
		m_pSector = pDestSector;
		ModificaVolumenDeOclusion();
	}

    private void RunBoteCayendo()
	{
		// Paramos la ejecución tras x ticks del humo, por cansancio
		m_uTiempoBoteHumo++;
		if ( m_uTiempoBoteHumo > FRAMES_RODANDO_BOTE_HUMO )
		{
			m_uFlags = F_NULO;
			SetEstado( E_INACTIVA );
			return;
		}

		// La posición a la que nos queremos mover
		// Si no acaban de lanzarnos, habrá que hacer interpolación en la posición en la cuadrícula
		// Pintamos al bicho en su posAux
		TVector3 vFinal = m_Posicion;
		GlobalMembers.AddScaledVector(ref vFinal, m_Posicion, m_vDireccion, m_fVelocidad);

		// Cuando la velociadad sea menor que la mínima, decelerá rápidamente y dejará de correr
		if( GlobalMembers.DistVector(TVector3.Zero, m_vDireccion) > VELOCIDAD_MINIMA )
		{
			GlobalMembers.ScaleVector(ref m_vDireccion, m_vDireccion, DECELERACION_VELOCIDAD);
		}
		else
		{
			GlobalMembers.ScaleVector(ref m_vDireccion, m_vDireccion, 0.0f);
		}

		// Caemos con cierta aceleración
		vFinal.z = vFinal.z - m_fAcel;
		// The fall speed grows by 5.5 units per frame: 5.5, 11, 16.5 and so on; it is reset to 5.5
		// whenever the fall ends.
		m_fAcel = m_fAcel + 5.5f;

		// Preparación de variables necesarían para el TraceLine
		TSector pDestSector = null;
		TPared pDestPared = null;

		TVector3 posFinal = new TVector3();

		// A) Hacer el TraceLineMove con el destino y la altura de seguridad
		if ( !m_pSector.GetMapa().TraceLineVisible( new TVector3( m_Posicion.x, m_Posicion.y, m_Posicion.z + 2),
													vFinal,
													m_pSector,
													ref pDestSector,
													ref posFinal,
													ref pDestPared ) )
		{
			// A2) No se ha podido mover, comprobar si ha colisionado con una pared
			if ( pDestPared != null )
			{
				m_Posicion = posFinal;
				m_pSector = pDestSector;

				// Hitting a wall kills horizontal motion but keeps the falling state and the
				// acceleration.
				m_vDireccion.x = 0;
				m_vDireccion.y = 0;
			}
			// A3) No ha colisionado con una pared pero hay sector de destino
			else if ( pDestSector != null )
			{
				// Se ha movido en el mapa, hay que volver a rodar
				m_Posicion = posFinal;
				m_pSector = pDestSector;
				m_fAcel = 5.5f;
				SetEstado( E_RODANDO );
			}
			// A1) No se ha podido mover, el bote tiene que terminar de bajar y apagarse
			else
			{
				m_uFlags = F_NULO;
				m_fAcel = 5.5f;
				SetEstado( E_INACTIVA );
			}
		}
		else
		{
			// B) Se ha podido mover al destino, vamos a comprobar si ha cambiado de sector
			TSector pSector = m_pSector.GetMapa().FindSector3D( vFinal );

			// B1) Hay sector en el destino
			if ( pSector != null )
			{
				// Se ha movido en el mapa, y seguimos cayendo
				m_pSector = pSector;
				m_Posicion = vFinal;
			}
			// B2) No hay sector en el destino, volvemos a rodar
			else
			{
				m_fAcel = 5.5f;
				SetEstado( E_RODANDO );
			}
		}

		// Actualizamos el volumen de oclusión para que haya visibilidad en todo momento
		GeneraVolumenDeOclusion();
	}

	private void RunBoteParado()
	{
		// Paramos la ejecución tras x ticks del humo, por cansancio
		m_uTiempoBoteHumo++;
		if ( m_uTiempoBoteHumo > FRAMES_RODANDO_BOTE_HUMO )
		{
			m_uFlags = F_NULO;
			SetEstado( E_INACTIVA );
		}
	}

    private void SetTipoBicho()
	{
		// Setear tipo pal listado de entornos
		m_pBicho.SetTipoBicho(TipoBicho.TPB_BOTEHUMO, null);
	}

	private void BorraVars()
	{
		m_uFlags = F_NULO;
		m_uEstado = E_INACTIVA;
		m_uTiempoBoteHumo = 0;
		m_uTiempoBoteHumoOcluyendo = 0;
		m_uTiempoHumo = 0;
		m_fDist = 0;
		m_pSector = null;
		m_InfoBoteHumo.pSectorI = null;
		m_ListaOclusores.Vaciar();
		m_fAcel = 5.5f;
	}

	private void LiberaVars()
	{
		LiberaVolumenDeOclusion();
	}

	private void ModificaVolumenDeOclusion()
	{
		// Assumes the list is not empty; GetUltimo is used with no check.
		CVolColisionPoligonal volColPoli = (CVolColisionPoligonal)m_ListaOclusores.GetUltimo().pVolCol;

		// The stretch is always along the local +X axis, by this frame's step length, moving the
		// vertices on the right-hand side of the square.
		TVector2 totalMovimiento = new TVector2(1, 0);
		GlobalMembers.ScaleVector(ref totalMovimiento, totalMovimiento, m_fVelocidad * GlobalMembers.ModVector(m_vDireccion));

		TVector2 vFinal = new TVector2();
		GlobalMembers.AddVector( ref vFinal, volColPoli.GetPoly().GetVertex(1), totalMovimiento);
		volColPoli.SetVertex(1, vFinal);

		GlobalMembers.AddVector( ref vFinal, volColPoli.GetPoly().GetVertex(2), totalMovimiento);
		volColPoli.SetVertex(2, vFinal);

		volColPoli.SetCalculaAunqueEsteCacheado();
	}

	private void GeneraVolumenDeOclusion()
	{
		TVolColEspecial volColEspecial = new TVolColEspecial();
		if( volColEspecial != null )
		{
			CVolColisionPoligonal volColPoli = (CVolColisionPoligonal)RegistroVolColision.CreaVolColision("Poligono");
			if( volColPoli != null )
			{
				CPolygon2 poli = new CPolygon2();
				poli.Init(4);

				// A 20 by 20 square centred on the canister, rotated later by the launch angle
				// through tAng.
				poli.SetVertex(0, new TVector2(-10, -10) );
				poli.SetVertex(1, new TVector2(10, -10) );
				poli.SetVertex(2, new TVector2(10, 10) );
				poli.SetVertex(3, new TVector2(-10, 10) );

				// Todo OK, inicializar el volumen de colisión
				if( volColPoli.Init(155, poli) != 1 )
				{
					volColEspecial.vPos = m_Posicion;
					volColEspecial.vPos.z = m_pSector.GetAltura(volColEspecial.vPos);
					volColEspecial.pSector = m_pSector;
					volColEspecial.pVolCol = volColPoli;
					volColEspecial.pSectorSecundario = null;
					volColEspecial.vPosSecundaria = TVector3.Zero;
					volColEspecial.tAng.Set(m_InfoBoteHumo.AnguloLanzamiento);
					volColEspecial.SetFlags( 2u );

					// Para que el objeto quede activo en la partida
					Globals.g_pMundo.RegVolColisionEspecial(volColEspecial);
					m_ListaOclusores.Inserta(volColEspecial);
				}
				else
				{
					volColPoli = null;
				}
			}
		}
	}

	private void LiberaVolumenDeOclusion()
	{
		// Recorrer la lista de TVolColEspecial y quitarlo de la lista para que se borre
		m_TVolColEspecial_Iter.Set(m_ListaOclusores, true);

		// Unregisters every volume from the world before the list entry is deleted, so the world
		// keeps no reference to a volume that has been dropped.
		while( !m_TVolColEspecial_Iter.IsAtEnd )
		{
			TVolColEspecial pVolColEsp = (TVolColEspecial)m_TVolColEspecial_Iter;
			if( pVolColEsp != null )
			{
				// Liberarlo
				Globals.g_pMundo.UnregVolColisionEspecial(pVolColEsp);
				pVolColEsp.pVolCol = null;
				pVolColEsp = null;
			}

			m_TVolColEspecial_Iter.BorraAct();
		}

		// Fin
		m_TVolColEspecial_Iter.End();
	}

    public override int Serialise( ISavRW _pRW )
    {
        // Init previo a cargarnos
        if( _pRW.IsReading() )
        {
            BorraVars();
        }

		base.Serialise(_pRW);

        if( IsOk() )
        {
			// variables propias
			m_Anim.Serialise( _pRW );
			m_uEstado = _pRW.savType(m_uEstado);
			m_uTiempoBoteHumo = _pRW.savType(m_uTiempoBoteHumo);
			m_uTiempoBoteHumoOcluyendo = _pRW.savType(m_uTiempoBoteHumoOcluyendo);
			m_uTiempoHumo = _pRW.savType(m_uTiempoHumo);
			m_vDireccion = _pRW.savType(m_vDireccion);
			m_Posicion = _pRW.savType(m_Posicion);
			m_uFramesDuracionRodando = _pRW.savType(m_uFramesDuracionRodando);
			m_fVelocidad = _pRW.savType(m_fVelocidad);
			m_fDist = _pRW.savType(m_fDist);
			m_fAcel = _pRW.savType(m_fAcel);
			m_uFlags = _pRW.savType(m_uFlags);
			m_InfoBoteHumo.Serialise(_pRW);
			m_pSector = _pRW.savPtr(m_pSector);

			// Lista de volumenes de oclusion
			_pRW.SavSerialiseList<TVolColEspecial>(m_ListaOclusores);
        }

        // Ok
		return 0;
    }

	   // Función que nos indica si es válido el sector para vivir en él
    static internal bool CondicionesValidezSectoresBoteHumo(TSector pSector)
	{
		return ( pSector != null && pSector.EsTransitable() && !pSector.EstaFueraDelMapa() && !pSector.EsTerrenoAcuatico() );
	}
};
