using System;

public class CMotorOrugas : CMotor
{
	private const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 4.0f;
	private const float ACELERACION_ANGULAR_MAX_DEFECTO = 0.5f;
	private const float UMBRAL_CERCANIA_ANGULO = 2.0f;
	private const float VELOCIDAD_MAX_DEFECTO = 7.0f;
	private const float ACELERACION_MAX_DEFECTO = 0.5f;
	private const float UMBRAL_CERCANIA_GOTO = 2.0f;
	private const float UMBRAL_CERCANIA_GOTO_CLICK = 50.0f;
	private const float UMBRAL_CERCANIA_MUY_CERCA_GOTO_CLICK = 150.0f;
	private const float FACTOR_INERCIA = 0.6f;
	private const float FACTOR_INERCIA_ANGULAR = 0.6f;
	private const float RADIO_ZONA_ENTRADA_AGUA = 50.0f;

	//----TIPOS----
	public enum TEstadoInterno : int	//Estados internos
	{
		STIN_SIN_HACER_NADA = 0,
		STIN_MUERTO,
		STIN_SOLO_SIENDO_IMPULSADO,
		STIN_DETENIENDO,
		STIN_ENCARANDO_AVANZAR,
		STIN_ENCARANDO_PARA_LUEGO_AVANZAR,
		STIN_AVANZANDO,
		STIN_KEYCONTROLLED,
		STIN_GIRANDO,
		STIN_PUNTOALCANZADO,
		STIN_PAUSADO,
		STIN_FALLADO
	};


	//----VARIABLES----

	//las usadas en serialize
	private uint m_uEstado;				//Estado interno
	private uint m_uEstadoPausa;			//Estado al que volver en caso de despausa

	private bool m_bAnfibio;				//Bicho anfibio?
	private TVector3 m_vPos0_EntradaAgua;	//Una de las dos posiciones en las que sucede la transición agua tierra
	private TVector3 m_vPos1_EntradaAgua;	//Y la otra
	private float m_fAlturaAgua;			//Altura (lo "hundido" que estará el bicho, en vertical) del propietario con este motor oruga

	private bool m_bControlableTeclas;		//Indica si el bicho es manejado por las teclas del player
	private bool m_bRunAceleradoTeclas;
	private bool m_bRunGiradoTeclas;
	private bool m_bIniciativaMovimientoTeclas;
	private bool m_bIniciativaMovimientoTeclasTurbo;
	private bool m_bFalloPorChoqueConBicho;
	private bool m_bTeclaTurbo;
	private bool m_bMarchaAtras;

	//angulos
	private TAngulo m_AngDeseado;			//Hacia donde pretende girar el bicho parcialmente
	private TAngulo m_VelAngMax;			//La máxima velocidad angular a la que puede rotar el bicho
	private TAngulo m_VelAngDeseada;		//La velocidad angular a la que pretende rotar el bicho
	private TAngulo m_VelAngActual;		//La velocidad angular actual del motor
	private TAngulo m_AcelAngMax;			//La definición de la máxima aceleración angular del bicho

	//velocidades
	private TVector3 m_Destino;			//Destino
	private TVector2 m_VecVelocidad;		//Vector de la velocidad actual
	private float m_fVelMax;				//Velocidad máxima del bicho
	private float m_fVelTeclasNormal;		//Para modo ni turbo ni superturbo.
	private float m_fVelTeclasTurbo;		//Para modo turbo, no super.
	private float m_fVelDeseada;			//Velocidad a la que pretende ir el bicho
	private float m_fAcelMax;				//La definición de la máxima aceleración lineal del bicho

	//Impulsos que pueda estar recibiendo
	private bool m_bInercias;
	private TVector2 m_Impulso;
	private uint m_uNumImpulsos;
	private TVector2 m_AntiguoImpulso;

	//Torque
	private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();	//Lo calculado por el motor
	private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();				//El anterior estado
	private TAngulo m_Torque;				//Torque desde el punto de vista del ángulo.

	//no se salva pero conviene
	private TSector m_pSectorAutotransfer;
	private bool m_bPuedeAutotransferirse;


	//----PUBLIC METHODS----
	public override int Init(CMsb pMsb, CBicho pBicho)
	{
		//Comprobaciones
		int iRes = 1;

		//Limpieza
		End();
		BorraVars();

		//Init motor
		if (base.Init(pMsb, pBicho) == 0)
		{
			CMsb pDef = pMsb.FindKey("VELANGULARMAX");
			if (pDef != null) //No es obligatorio definirla
				this.m_VelAngMax = TAngulo.MakeAnguloGrados(pDef.GetFloat());
			else
				this.m_VelAngMax = TAngulo.MakeAnguloGrados(CMotorOrugas.VELOCIDAD_ANGULAR_MAX_DEFECTO);

			pDef = pMsb.FindKey("ACELANGULAR");
			if (pDef != null) //No es obligatorio definirla
				this.m_AcelAngMax = TAngulo.MakeAnguloGrados(pDef.GetFloat());
			else
				this.m_AcelAngMax = TAngulo.MakeAnguloGrados(CMotorOrugas.ACELERACION_ANGULAR_MAX_DEFECTO);

			pDef = pMsb.FindKey("VELMAX");
			if (pDef != null) //No es obligatorio definirla
				this.m_fVelMax = pDef.GetFloat();
			else
				this.m_fVelMax = CMotorOrugas.VELOCIDAD_MAX_DEFECTO;

			pDef = pMsb.FindKey("ACEL");
			if (pDef != null) //No es obligatorio definirla
				this.m_fAcelMax = pDef.GetFloat();
			else
				this.m_fAcelMax = CMotorOrugas.ACELERACION_MAX_DEFECTO;

			//Parámetros optativos
			pDef = pMsb.FindKey("ATROPELLA_SIEMPRE");
			if (pDef != null && pDef.GetInt() == 1)
			{
				this.SetAtropellaSiempre(true);
			}

			pDef = pMsb.FindKey("ANFIBIO");
			if (pDef != null && pDef.GetInt() == 1)
			{
				this.m_bAnfibio = true;
			}

			SetEstado(CMotorOrugas.TEstadoInterno.STIN_SIN_HACER_NADA);
			this.m_uTipoMotor = 1;

			if (this.m_bAnfibio)
			{
				this.m_pFCriterioSectorValido = CMotorOrugas.CondicionesValidezSectoresOrugasAnfibio;
			}
			else
			{
				this.m_pFCriterioSectorValido = CMotorOrugas.CondicionesValidezSectoresOrugas;
			}

			PrimSonidos.PreloadSonido(Base.STR2FLI('S', 'C', 'H', 'Z'));

			iRes = 0;
		}
		else //Fallo
		{
			LiberaVars();
			base.End();
		}

		return iRes;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		//Comprobaciones basicas
		bool agua_inicio = this.m_pBicho.GetSector().EsTerrenoAcuatico();
		TVector3 pos_inicio = this.m_pBicho.GetPos();

		ComprobacionesAutotransferirse();

		//Si se estaba empujado por algo se debe de seguir de forma obligatoria. De eso se encarga el "forzar" aquí.
		if (!EstaActivo() && m_uNumImpulsos > 0)
		{
			SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
		}

		if (m_uNumImpulsos > 0)
		{
			// The impulses received this frame are summed in RecibeImpulso, so dividing by their
			// count turns the sum into an average. For example, two pushes adding up to (4, 2)
			// become (2, 1).
			GlobalMembers.ScaleVector(ref this.m_Impulso, this.m_Impulso, 1.0f / (m_uNumImpulsos));
		}

		//Si el motor no esta "durmiendo", se calcula el estado para el proximo frame del juego
		if (EstaActivo())
		{
			// The previous state is kept before the new one overwrites the current state, so both
			// frames are available for comparison.
			this.m_AntiguoEstEstDin.CopyFrom(this.m_EstadoEstaticoDinamico);

			CalculaNuevoEstadoEstaticoDinamico(this.m_EstadoEstaticoDinamico);

			//Correciones de algunos estados especiales
			if (this.m_uEstado == (uint)TEstadoInterno.STIN_KEYCONTROLLED)
			{
				// Key flags only last one frame. Whether any key was pressed becomes the movement
				// initiative for the next reads, then the per-frame flags are cleared so that
				// releasing a key stops acceleration or turning.
				this.m_bIniciativaMovimientoTeclas = (m_bRunAceleradoTeclas || this.m_bRunGiradoTeclas);
				this.m_bRunAceleradoTeclas = false;
				this.m_bRunGiradoTeclas = false;

				this.m_bIniciativaMovimientoTeclasTurbo = this.m_bTeclaTurbo;
				this.m_bTeclaTurbo = false;
			}


			//Comprobaciones si el motor esta "activo" (o sea realmente el motor tomara el control de la situacion)
			//Estas son:
			//1) que el siguiente estado no origine que el vehiculo vaya a chocarse contra una isla de terreno
			//2) que el siguiente estado no origine que el vehiculo vaya a chocarse contra algun bicho

			//	PRIMERO:	Ordenamos al motor que compruebe que el siguiente frame todo va a estar correcto
			//				(sin chocarse con una "isla" de terreno y chocarse con algun bicho).

			CMotor.ResetVisitaMotores();
			// The movement angle is only built when the planned position differs from the current
			// one, so no direction is taken from a zero vector.
			if (GlobalMembers.Dist2Vector(this.m_EstadoEstaticoDinamico.Posicion, this.m_pBicho.GetPos()) > 0.0f)
			{
				TAngulo AngMovimiento;
				AngMovimiento = new TAngulo();
				AngMovimiento.SetFromVector(
					(this.m_EstadoEstaticoDinamico.Posicion.x - this.m_pBicho.GetPos().x),
					(this.m_EstadoEstaticoDinamico.Posicion.y - this.m_pBicho.GetPos().y));

				this.CompruebaChoqueConLineasRoce(this.m_EstadoEstaticoDinamico, AngMovimiento, ref this.m_AngDeseado);
			}


			// Both tests must pass: the terrain under the collision volume, and no other creature
			// in the way. Otherwise the whole planned step is withdrawn.
			if (PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
			{
				//Si estamos aquí es que todo está correcto. Confirmamos la acción para el siguiente estado (esto actualizará el bicho con las nuevas coordenadas y ángulos)
				ConfirmaEstaticoDinamico(); //puede cargarse la mitad de este objeto.
			}
			else//	SEGUNDO:	En caso de no estarlo anulamos el movimiento, y cambiamos el estado de forma adecuada (es lo ocurrido)
			{
				AnulaEstaticoDinamico(); //puede cargarse la mitad de este objeto.
			}

		}//	FIN COMPROBACION
		// Impulses are cleared every frame after use, so a push only acts while it keeps being
		// sent.
		this.LimpiaImpulsos();


		//Correción fallida de altura para bicho anfibio, en teoría no se se debería usar
		bool hay_paso_agua;

		hay_paso_agua = false;
		// A change between water and land during this frame is detected by comparing the sector
		// type before and after the move.
		if (agua_inicio && !this.m_pBicho.GetSector().EsTerrenoAcuatico())
		{
			hay_paso_agua = true;
		}
		else if (!agua_inicio && this.m_pBicho.GetSector().EsTerrenoAcuatico())
		{
			hay_paso_agua = true;
		}

		// On a water-land crossing, a 100-unit segment is set through the current position. It is
		// perpendicular to the direction toward the new sector's centroid, with 50 units on each
		// side.
		if (hay_paso_agua)
		{
			TVector3 pos_act = this.m_pBicho.GetPos();

			TAngulo ang;
			ang = new TAngulo();
			ang.SetFromVector(this.m_pBicho.GetSector().GetCentroide().x - this.m_pBicho.GetPos().x, this.m_pBicho.GetSector().GetCentroide().y - this.m_pBicho.GetPos().y);

			// Adding 90 degrees turns the direction toward the centroid into the direction along
			// the shoreline.
			ang.SetSuma(ang, TAngulo.c_90_Ang);

			ang.SinCos(out float s, out float c);

			this.m_vPos0_EntradaAgua.x = pos_act.x + (c * CMotorOrugas.RADIO_ZONA_ENTRADA_AGUA);
			this.m_vPos0_EntradaAgua.y = pos_act.y + (s * CMotorOrugas.RADIO_ZONA_ENTRADA_AGUA);

			this.m_vPos1_EntradaAgua.x = pos_act.x - (c * CMotorOrugas.RADIO_ZONA_ENTRADA_AGUA);
			this.m_vPos1_EntradaAgua.y = pos_act.y - (s * CMotorOrugas.RADIO_ZONA_ENTRADA_AGUA);
		}


		TVector3 posActualLineanormal = this.m_pBicho.GetPos();


		Geometry.geom2d_signed_dist_point_to_segment(
			posActualLineanormal.x, posActualLineanormal.y,
			this.m_vPos0_EntradaAgua.x, this.m_vPos0_EntradaAgua.y,
			this.m_vPos1_EntradaAgua.x - this.m_vPos0_EntradaAgua.x,
			this.m_vPos1_EntradaAgua.y - this.m_vPos0_EntradaAgua.y);

		//La altura del agua, si hubiera
		float distAgua = GlobalMembers.DistVectorXY(pos_inicio, posActualLineanormal) * 0.87f;

		if (distAgua > 0)
		{
			if (this.m_pBicho.GetSector().EsTerrenoAcuatico())
			{
				// The depth stays between 0 and 43.5. At 8.7 per frame, a vehicle reaches full
				// depth after 5 frames of movement in water.
				if (this.m_fAlturaAgua < 43.5f)
				{
					this.m_fAlturaAgua = Math.Min(this.m_fAlturaAgua + distAgua, 43.5f);
				}
			}
			else
			{
				if (this.m_fAlturaAgua > 0.0f)
				{
					this.m_fAlturaAgua = Math.Max(this.m_fAlturaAgua - distAgua, 0.0f);
				}
			}

		}


		// Only the visual position is lowered. The creature's logical position and height are left
		// untouched.
		posActualLineanormal.z -= this.m_fAlturaAgua;

		this.m_pBicho.Anim_FijarVisualDinamico_Ref(posActualLineanormal);


		//Que deberia hacer este motor el proximo frame... Como casi siempre no hara nada, simplemente invocamos al motor base.
		base.Run();
	}

	public override void SetVel(float fVel)
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			// A dead motor ignores speed changes; the same guard appears on every order below.
			m_fVelDeseada = fVel;
		}
	}

	public override void Goto(TVector3 pos)
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			//Comprobaciones
			if (GlobalMembers.Dist2VectorXY(this.m_pBicho.GetPos(), pos) <= CMotorOrugas.UMBRAL_CERCANIA_GOTO_CLICK * CMotorOrugas.UMBRAL_CERCANIA_GOTO_CLICK)
			{
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
				return;
			}

			//Fundamentacion
			this.m_Destino = pos;
			TAngulo ang;
			ang = new TAngulo();
			// The argument order of SetAtan2 is y first, then x.
			ang.SetAtan2(this.m_Destino.y - this.m_pBicho.GetPos().y, this.m_Destino.x - this.m_pBicho.GetPos().x); //Angulo hacia donde mirar

			//QUE SENTIDO REALIZAR EL MOVIMIENTO ??
			TAngulo incluido;
			incluido = new TAngulo();
			incluido.SetResta(this.m_pBicho.GetAngulo(), ang); //Este angulo esta contenido dentro del intervalo [-180, 180]
			// If the target is more than 90 degrees away from the facing, the vehicle drives there
			// in reverse. The desired speed is made negative instead of turning all the way round.
			if (Math.Abs(incluido.GetGrados()) > 90.0f) //Un bicho da marcha atras si lo que hay que ir marcha atras es menos de 90 grados
			{
				//Antes de dar marcha atras nos paramos
				if (m_fVelDeseada > 0.0f)
				{
					m_fVelDeseada = -m_fVelDeseada;
				}

				// CalculaGiro reads this flag to aim the rear of the vehicle at the target.
				m_bMarchaAtras = true;
			}
			else
			{
				//Antes de ir marcha adelante nos paramos, para evitar que el vehiculo de un paso poco natural (de un frame para otro cambiar abruptamente de sentido)
				if (m_fVelDeseada < 0.0f)
				{
					m_fVelDeseada = -m_fVelDeseada;
				}

				m_bMarchaAtras = false;
			}

			//Miramos si estan suficientemente cerca los 2 angulos (el sentido ya ha sido tratado antes
			TAngulo ang2 = this.m_pBicho.GetAngulo(); //Importante copiar y no pasar el puntero
			ang2 = ang2.GetDistancia(ang);

			if (ang2.EsMayorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
			{
				this.m_AngDeseado.CopyFrom(ang);

				//Lanzamos el estado adecuado
				if (GlobalMembers.Dist2VectorXY(this.m_pBicho.GetPos(), pos) > CMotorOrugas.UMBRAL_CERCANIA_MUY_CERCA_GOTO_CLICK * CMotorOrugas.UMBRAL_CERCANIA_MUY_CERCA_GOTO_CLICK)
				{
					SetEstado(TEstadoInterno.STIN_ENCARANDO_AVANZAR);
				}
				else
				{
					SetEstado(TEstadoInterno.STIN_ENCARANDO_PARA_LUEGO_AVANZAR);
				}
			}
			else
			{
				//Eliminamos cualquier movimiento angular forzado a que el bicho en el siguiente movimiento
				//mire hacia el destino exacto
				this.m_EstadoEstaticoDinamico.Ang.Set(ang);
				// When the facing is already within 2 degrees, the exact heading is snapped at
				// once and the angular speed is cleared before advancing.
				this.m_EstadoEstaticoDinamico.VelAng.SetZero();

				//Eliminamos esa velocidad angular si es que existiera.
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);

				//Si esta cerca, simplemente avanzamos
				SetEstado(TEstadoInterno.STIN_AVANZANDO);
			}

			this.m_VelAngActual = TAngulo.c_ZeroAng; //Comparativa inicial, sino no se visualizaria trnasicion, debido
													//a que la velocidad angular actual (obsoleta de otro Goto, por ejemplo)
													//es mayor que la velocidad angular constante, entonces se veria un paso sin transicion
													//hasta una velocidad angular constante acorde, y no es lo deseado.


			SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
		}

	}

	public virtual void GotoRail(TVector3 pos, TAngulo Angulo)
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			//Anulamos cualquier velocidad del vehículo
			m_EstadoEstaticoDinamico.Posicion = pos;

			// The sector is searched for along the line from the current position, starting at the
			// current sector.
			m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), pos, this.m_pBicho.GetSector());
			m_EstadoEstaticoDinamico.Ang.CopyFrom(Angulo);

			// The velocity is set to the whole jump, so anything reading the speed afterward sees
			// this step as this frame's movement.
			m_EstadoEstaticoDinamico.VecVel.x = pos.x - this.m_pBicho.GetPos().x;
			m_EstadoEstaticoDinamico.VecVel.y = pos.y - this.m_pBicho.GetPos().y;

			//Comprobamos si hay algo que nos lo impida
			if (!OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
			{
				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);

			}
			else
			{
				SetEstado(TEstadoInterno.STIN_FALLADO);
			}
		}
	}

	public override void Para()
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
		}
	}

	public override void GotoVehiculo(TVector3 Pos, float fVel, bool bMovimientoFluido = false)
	{

		SetVel(fVel);
		Goto(Pos);
	}

	public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
	{
		bool retval = false;
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			//Actualizamos el nuevo estado estático dinámico
			this.m_AntiguoEstEstDin.CopyFrom(this.m_EstadoEstaticoDinamico);
			this.m_EstadoEstaticoDinamico.Posicion = Pos;
			this.m_EstadoEstaticoDinamico.pSector = pSector;
			this.m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);

			//	PRIMERO:	Comprobamos que esa posicion nueva resultaria consistente (no estara en medio de un terreno imposible, ni chocara con otros bichos al bicho).
			//				En caso de que fuese posible ordenariamos al bicho transferirse (con todos los cambios implicados) y el motor quedaria temporalmente sin hacer nada.

			if ((!bChequeaFisica) || (PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico)
										&& !OtrosBichosImpidenTeleportarme(this.m_EstadoEstaticoDinamico)))
			{
				//El bicho quedara transferido
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				this.m_pBicho.Transfer(Pos, pSector, Ang);

				retval = true;
			}

			//	SEGUNDO:	En caso de no serlo el motor queda en estado fallado.
			else
			{
				SetEstado(TEstadoInterno.STIN_FALLADO);
				retval = false;
			}
		}
		return retval;
	}

	public override bool Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, bool b = true)
	{ //el otro tiene valor por defecto
		// A teleport is a transfer with no target physical state; the physics check follows the
		// argument.
		return Transfer(pSector, Pos, Ang, b, CBicho.TEstadoFisico.FST_NINGUNO);
	}

	public override void SetVelGiro(TAngulo VelAng)
	{
		// Only the magnitude matters to callers. The key handlers and CalculaGiro flip its sign to
		// choose the turning direction.
		this.m_VelAngDeseada.CopyFrom(VelAng);
	}

	public override void Gira(TAngulo Ang)
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			//Comprobaciones
			TAngulo angActBicho = this.m_pBicho.GetAngulo();
			angActBicho = angActBicho.GetDistancia(Ang);
			if (angActBicho.EsMenorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
			{
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
				return;
			}

			//Fundamentacion
			this.m_AngDeseado.CopyFrom(Ang);
			this.m_bMarchaAtras = false;
			this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
			this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.GetPos();
			SetEstado(TEstadoInterno.STIN_GIRANDO);
			SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
		}
	}

	public override bool BegControl(TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo, float fVelMarchaAtras = 0.0f)
	{
		bool retval = false;
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			// Keyboard control is only set up when the base class grants it. On refusal, nothing
			// here is changed.
			retval = BegControlTeclas();
			if (retval)
			{
				SetVelGiro(VelGiro);

				this.m_bRunAceleradoTeclas = false;
				this.m_bRunGiradoTeclas = false;

				this.m_bTeclaTurbo = false;

				this.m_fVelTeclasNormal = fVelNormal;
				this.m_fVelTeclasTurbo = fVelTurbo;

				// The desired angle starts as the current facing, so taking control does not begin
				// with a turn.
				this.m_AngDeseado.CopyFrom(this.m_pBicho.GetAngulo());

				this.m_bControlableTeclas = true;

				this.m_bInercias = true;

				SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			}
		}
		return retval;
	}

	public override bool EndControl()
	{
		bool retval = false;
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			retval = base.EndControl();

			this.m_bControlableTeclas = false;
		}
		return retval;
	}

	public override void Pausa()
	{
		// Pausing twice is ignored, so the saved state is never overwritten with the paused state
		// itself.
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && m_uEstado != (uint)TEstadoInterno.STIN_PAUSADO)
		{
			this.m_uEstadoPausa = this.m_uEstado;
			SetEstado(TEstadoInterno.STIN_PAUSADO);
		}
	}

	public override void Despausa()
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO)
		{
			// The saved state is written directly, not through SetEstado, so resuming does not
			// re-run that state's entry effects, such as zeroing speeds.
			this.m_uEstado = this.m_uEstadoPausa;
		}
	}

	public override void BorraFisica()
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			SetEstadoPublico(CMotor.TEstado.ST_SIN_HACER_NADA);
		}
	}

	public override void Muerete()
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			// The stop flag is raised before the state changes to dead.
			ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_STOP_AFTER_DEAD);

			SetEstado(TEstadoInterno.STIN_MUERTO);
			SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
		}
	}

	public override void EresEmpujado(CBicho pEmpujador, float fFuerza)
	{
		if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
		{
			TVector2 VecImpulso;
			VecImpulso = new TVector2();
			// The push points along the pusher's facing, not along the line between the two
			// creatures, with fFuerza as its length.
			pEmpujador.GetAngulo().SinCos(out float sin, out float cos);
			VecImpulso.x = cos * fFuerza;
			VecImpulso.y = sin * fFuerza;

			TImpulso Impulso = new TImpulso();
			Impulso.Init(pEmpujador, pEmpujador.GetPos(), VecImpulso);
			this.RecibeImpulso(Impulso);
		}
	}

	//INFO
	public override float GetVel()
	{
		return GlobalMembers.ModVector(m_VecVelocidad);
	}

	public override TVector2 GetVecVel()
	{
		return m_VecVelocidad;
	}

	public override TVector2 GetVecVelDeseada()
	{
		// The desired velocity always lies along the current facing. A negative desired speed
		// points it backward.
		float fVelAux = this.GetVelDeseada();
		this.m_pBicho.GetAngulo().SinCos(out float sAng, out float cAng);

		return new TVector2(fVelAux * cAng, fVelAux * sAng);
	}

	public override float GetVelDeseada()
	{
		//Tratamiento especial si estamos en modo control de teclas
		if (this.m_uEstado != (uint)TEstadoInterno.STIN_KEYCONTROLLED)
		{
			return this.m_fVelDeseada;
		}

		if (!m_bIniciativaMovimientoTeclas)
		{
			return 0.0f;
		}

		return this.GetVelDeseadaTeclas();
	}

	public override float GetVelMax()
	{
		return this.m_fVelMax;
	}

	public override float GetAcel()
	{
		return this.m_fAcelMax;
	}

	/// <summary>
	/// States not listed, such as advancing, facing or turning, count as having movement
	/// initiative.
	/// </summary>
	public override bool TengoIniciativaMovimiento()
	{
		bool retval = true;
		switch ((TEstadoInterno)m_uEstado)
		{
			case TEstadoInterno.STIN_SIN_HACER_NADA:
			case TEstadoInterno.STIN_MUERTO:
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
			case TEstadoInterno.STIN_DETENIENDO:
			case TEstadoInterno.STIN_PUNTOALCANZADO:
			case TEstadoInterno.STIN_PAUSADO:
			case TEstadoInterno.STIN_FALLADO:
				retval = false;
				break;
			case TEstadoInterno.STIN_KEYCONTROLLED:
				retval = m_bIniciativaMovimientoTeclas;
				break;
		}

		return retval;
	}

	public override TAngulo GetAngDeseado()
	{
		return this.m_AngDeseado;
	}

	public override TAngulo GetVelAng()
	{
		return this.m_VelAngActual;
	}

	public override TAngulo GetVelAngDeseada()
	{
		return this.m_VelAngDeseada;
	}

	public override bool EstaPausado()
	{
		return (this.m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO);
	}

	public override void RecibeImpulso(TImpulso Impulso)
	{
		// The count is raised for every impulse, even one ignored below, so Run divides the sum by
		// all impulses received.
		this.m_uNumImpulsos++;

		TVector2 VecDireccMotor;
		VecDireccMotor = new TVector2();
		this.m_pBicho.GetAngulo().SinCos(out float sin, out float cos);
		VecDireccMotor.x = cos;
		VecDireccMotor.y = sin;

		//Norma 1
		float mod = 0;
		// The push is projected onto the vehicle's forward direction. Projections of 0.09 or less
		// are skipped, which keeps the division below away from values near zero.
		Geometry.geom2d_project_point_on_line(VecDireccMotor.x, VecDireccMotor.y, 0.0f, 0.0f, Impulso.VecImpulso.x, Impulso.VecImpulso.y, ref mod);
		if (Math.Abs(mod) > 0.09f)
		{
			this.m_Impulso.x += VecDireccMotor.x / mod;
			this.m_Impulso.y += VecDireccMotor.y / mod;
		}

		// Any received impulse switches the motor to the pushed-only state, interrupting a goto or
		// turn.
		SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
	}

	protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstadoEstDin)
	{
		//Comprobamos que el motor resultaria consistente....
		CalculaDesplazamientoSoloImpulsos(EstadoEstDin);

		bool esLegoMapa = PosicionEnMapaEsLegal(EstadoEstDin);
		// During this frame's round of checks, a motor already visited tests only the terrain.
		// This keeps mutual push checks between creatures from calling each other again.
		if (EstaVisitado())
			return esLegoMapa;

		//Si solo es lego el mapa, no es posible
		return esLegoMapa && !OtrosBichosImpidenMoverme(EstadoEstDin);
	}

	public override void EstasEnSectorAutotransfer(TSector pSector)
	{
		// Only the sector is recorded here. The transfer itself is attempted at the start of the
		// next Run.
		this.m_pSectorAutotransfer = pSector;
	}

	public override void PostInit()
	{
		if (IsOk())
		{
			//Los estados de este motor han de coincidir con los del bicho. El Run olvida decir eso, hay que hacerlo aqui.
			this.m_EstadoEstaticoDinamico.Ang.CopyFrom(this.m_pBicho.GetAngulo());
			// Angular and linear speeds are zeroed so the first frame starts from rest, whatever
			// values were loaded or set before.
			this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
			this.m_VelAngActual.SetGrados(0.0f);

			GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
			this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
			this.m_EstadoEstaticoDinamico.Posicion = this.m_pBicho.GetPos();

			//El estado anterior serà el mismo, si no habrà sobresaltos
			this.m_AntiguoEstEstDin.CopyFrom(this.m_EstadoEstaticoDinamico);

			//Nueva función
			this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
		}
	}

	//----PROTECTED METHODS----

	//UTIL: 
	public void SetEstado(TEstadoInterno Estado)
	{
		// The new state is stored before its entry effects run. SetVel(0) inside these cases
		// therefore sees a state other than dead, except when the new state is dead.
		this.m_uEstado = (uint)Estado;
		switch (Estado)
		{
			case TEstadoInterno.STIN_MUERTO:
				DesactivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;
			case TEstadoInterno.STIN_ENCARANDO_AVANZAR:
				ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;
			case TEstadoInterno.STIN_AVANZANDO:
				// Starting to advance clears any angular speed left from facing, so the vehicle
				// leaves the turn in a straight line.
				this.m_VelAngActual = TAngulo.c_ZeroAng; //Este caso suele haber antes giro sino y se ve un movimiento tosco en los bichos


				this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng; //Estaria bien tmb en este caso??

				ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;
			case TEstadoInterno.STIN_ENCARANDO_PARA_LUEGO_AVANZAR:
			case TEstadoInterno.STIN_GIRANDO:
				ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;

			// Reaching a point, idling and failing all leave the vehicle fully at rest: desired
			// speed, velocities and angular speeds are all cleared.
			case TEstadoInterno.STIN_PUNTOALCANZADO:
				SetVel(0.0f);
				GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
				GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
				this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
				this.m_VelAngActual = TAngulo.c_ZeroAng;
				DesactivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
				break;
			case TEstadoInterno.STIN_SIN_HACER_NADA:
				SetVel(0.0f);
				GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
				GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
				this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
				this.m_VelAngActual = TAngulo.c_ZeroAng;
				DesactivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;
			case TEstadoInterno.STIN_FALLADO:
				SetVel(0.0f);
				GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
				GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
				this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
				this.m_VelAngActual = TAngulo.c_ZeroAng;
				DesactivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
				break;

			// While being pushed, inertia is switched off. The push then moves the vehicle without
			// blending into the previous velocity.
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
				ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);

				//Para reducir el rebote cuando se produce el impacto
				this.m_bInercias = false;
				break;

			case TEstadoInterno.STIN_KEYCONTROLLED:
				ActivaFlags(CMotor.FOPCIONESESPECIALES.FOE_FLAG_ESTADO_ESTABLE);
				break;
			case TEstadoInterno.STIN_DETENIENDO:
			case TEstadoInterno.STIN_PAUSADO:
				break;
			default:
				break;
		}
	}


	/// <summary>
	/// The sector-validity delegate is not saved. After a load it is rebuilt from m_bAnfibio, so
	/// this must run after that flag has been read.
	/// </summary>
	private int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			if (this.m_bAnfibio)
			{
				this.m_pFCriterioSectorValido = CMotorOrugas.CondicionesValidezSectoresOrugasAnfibio;
			}
			else
			{
				this.m_pFCriterioSectorValido = CMotorOrugas.CondicionesValidezSectoresOrugas;
			}
		}
		return 0;
	}

	/// <summary>
	/// Reading and writing go through the same sequence of calls. Fields must be added or moved in
	/// the same place for both, or older saves load into the wrong fields.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			//Limpiamos el objeto antes de cargarlo
			this.BorraVars();
		}

		//Llamamos al padre (de -> a <-)
		base.Serialise(_pRW);

		// Own fields are only handled when the base class finished in a valid state.
		if (IsOk())
		{
			this.m_uEstado = _pRW.savType(this.m_uEstado);
			this.m_uEstadoPausa = _pRW.savType(this.m_uEstadoPausa);
			this.m_bAnfibio = _pRW.savType(this.m_bAnfibio);
			this.m_vPos0_EntradaAgua = _pRW.savType(this.m_vPos0_EntradaAgua);
			this.m_vPos1_EntradaAgua = _pRW.savType(this.m_vPos1_EntradaAgua);
			this.m_fAlturaAgua = _pRW.savType(this.m_fAlturaAgua);
			this.m_bControlableTeclas = _pRW.savType(this.m_bControlableTeclas);
			this.m_bRunAceleradoTeclas = _pRW.savType(this.m_bRunAceleradoTeclas);
			this.m_bRunGiradoTeclas = _pRW.savType(this.m_bRunGiradoTeclas);
			this.m_bIniciativaMovimientoTeclas = _pRW.savType(this.m_bIniciativaMovimientoTeclas);
			this.m_bIniciativaMovimientoTeclasTurbo = _pRW.savType(this.m_bIniciativaMovimientoTeclasTurbo);
			this.m_bFalloPorChoqueConBicho = _pRW.savType(this.m_bFalloPorChoqueConBicho);
			this.m_bTeclaTurbo = _pRW.savType(this.m_bTeclaTurbo);
			this.m_bMarchaAtras = _pRW.savType(this.m_bMarchaAtras);
			this.m_EstadoEstaticoDinamico.Serialise(_pRW);
			this.m_AntiguoEstEstDin.Serialise(_pRW);
			this.m_AngDeseado = _pRW.savType(this.m_AngDeseado);
			this.m_VelAngMax = _pRW.savType(this.m_VelAngMax);
			this.m_VelAngDeseada = _pRW.savType(this.m_VelAngDeseada);
			this.m_VelAngActual = _pRW.savType(this.m_VelAngActual);
			this.m_AcelAngMax = _pRW.savType(this.m_AcelAngMax);
			this.m_Destino = _pRW.savType(this.m_Destino);
			this.m_VecVelocidad = _pRW.savType(this.m_VecVelocidad);
			this.m_fVelMax = _pRW.savType(this.m_fVelMax);
			this.m_fVelTeclasNormal = _pRW.savType(this.m_fVelTeclasNormal);
			this.m_fVelTeclasTurbo = _pRW.savType(this.m_fVelTeclasTurbo);
			this.m_fVelDeseada = _pRW.savType(this.m_fVelDeseada);
			this.m_fAcelMax = _pRW.savType(this.m_fAcelMax);
			this.m_bInercias = _pRW.savType(this.m_bInercias);
			this.m_Impulso = _pRW.savType(this.m_Impulso);
			this.m_uNumImpulsos = _pRW.savType(this.m_uNumImpulsos);
			this.m_AntiguoImpulso = _pRW.savType(this.m_AntiguoImpulso);
			this.m_Torque = _pRW.savType(this.m_Torque);
			// The autotransfer sector is stored as a reference, not by value.
			this.m_pSectorAutotransfer = _pRW.savPtr(this.m_pSectorAutotransfer);
			this.m_bPuedeAutotransferirse = _pRW.savType(this.m_bPuedeAutotransferirse);
			MiSav(_pRW);
		}

		return 0;
	}


	protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
	{
		pOtroBicho.GetVolColision();
		return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
	}

	public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
	{
		CVolColision Volumen = pOtroBicho.GetVolColision();

		//Hasta comprobamos que estén en el mismo nivel

		return ((pOtroBicho.GetSector() != null) && (this.m_pBicho.GetSector() != null)
				&& (Volumen != null) && (pOtroBicho.GetSector().GetMapa() == this.m_pBicho.GetSector().GetMapa())
				&& CVolColision.SiIntersecanVolumenes(
					this.m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang,
					Volumen, PosicionOtro, AnguloOtro));
	}

	protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
	{
		bool esLegal = false;

		if (EstEstDin.pSector != null)
		{
			//Si el bicho está desplazandose dentro de una "mini" isla, entonces deberia superar la prueba
			//Derecabnte si tiene un volumen de colision
			//Diferenciamos entre bicho normal y bicho anfibio
			CVolColision Volumen = m_pBicho.GetVolColision();
			if (Volumen != null)
			{
				if (this.m_bAnfibio)
				{
					esLegal = CVolColision.VolumenEstaSobreSectoresCorrectos(Volumen, EstEstDin.Posicion, EstEstDin.pSector,
										 EstEstDin.Ang, CondicionesValidezSectoresOrugasAnfibio, 15.0f, false);
				}
				else
				{
					esLegal = CVolColision.VolumenEstaSobreSectoresCorrectos(Volumen, EstEstDin.Posicion, EstEstDin.pSector,
										 EstEstDin.Ang, CondicionesValidezSectoresOrugas, 15.0f, false);
				}
			}
			else //Si no simplemente se chequea sobre si está bien un sector, sin más
			{
				if (this.m_bAnfibio)
				{
					esLegal = CondicionesValidezSectoresOrugasAnfibio(EstEstDin.pSector);
				}
				else
				{
					esLegal = CondicionesValidezSectoresOrugas(EstEstDin.pSector);
				}
			}
		}

		return esLegal;
	}

	protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang)
	{
		bool esCorrecto = false;

		if (this.m_bAnfibio)
		{
			esCorrecto = CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang, CondicionesValidezSectoresOrugasAnfibio, 15.0f, false);
		}
		else
		{
			esCorrecto = CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang, CondicionesValidezSectoresOrugas, 15.0f, false);
		}

		return esCorrecto;
	}

	protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
	{
		return this.m_EstadoEstaticoDinamico;
	}


	private void ComprobacionesAutotransferirse()
	{
		//Lo importante de este test es que para autotransferir sólo vale pasar por debajo
		//del volumen de colisiones del bicho... pasar la vista sobre eso no vale.
		if (this.m_bPuedeAutotransferirse && (this.m_pSectorAutotransfer != null))
		{
			AutotransferDesdeSector();
			m_bPuedeAutotransferirse = false;
		}

		if (this.m_pSectorAutotransfer == null)
		{
			m_bPuedeAutotransferirse = true;
		}
	}

	private void AutotransferDesdeSector()
	{
		if (this.m_pSectorAutotransfer != null)
		{
			//Intentar un autotransfer (no es que se vaya a hacer, pero se va a intentar)

			//Para ello primero ver si el Sector tiene un Autotransfer
			CAutoTransfers.TATInfo pATInfo = Globals.g_pMundo.GetAutoTransferInfo(this.m_pSectorAutotransfer);
			if (pATInfo != null)
			{
				// Only destinations that exist and accept vehicles are used. Other autotransfer
				// sectors are ignored by this motor.
				if ((pATInfo.GetSectorDestino() != null) && (pATInfo.AutoTransferVehiculos()))
				{
					TDescriptorPosicion CamInitPos;

					// The camera position and facing are taken before the transfer, so the camera
					// can be adjusted from where the player was.
					CamInitPos = m_pBicho.GetDescPos_INSTANCE();

					TAngulo PlayerInitAng;
					PlayerInitAng = m_pBicho.GetAngulo();

					//Actualizamos último sector visitado con un autotransfer
					// Sirve para no intentar otro autotransfer en este sector a pesar de estar
					// encima del volumen de colisiones, de forma que el autotransfer no sea infinito.
					this.m_pBicho.SetUltimoSectorAutoTransferPasado(this.m_pSectorAutotransfer);

					//Calcular la posición y ángulo en el bicho que le diremos al motor en destino
					TAngulo AngAux;
					AngAux = new TAngulo();

					//VEHICULOS
					AngAux.SetResta(this.m_pBicho.GetAngulo(), pATInfo.GetAnguloOrigen());									//Incremento angular que el bicho lleva
					this.m_EstadoEstaticoDinamico.Ang.SetSuma(AngAux, pATInfo.GetAnguloDestino());
					this.m_EstadoEstaticoDinamico.pSector = pATInfo.GetSectorDestino();
					this.m_EstadoEstaticoDinamico.Posicion = pATInfo.GetPosicionDestino();
					// Physics is checked. A blocked destination leaves the motor failed and the
					// creature where it was.
					this.Transfer(this.m_EstadoEstaticoDinamico.pSector,
								  this.m_EstadoEstaticoDinamico.Posicion,
								  this.m_EstadoEstaticoDinamico.Ang,
								  true, CBicho.TEstadoFisico.FST_NINGUNO);

					Misc.GestionaCamaraAlAutotransferir(this.m_pBicho, CamInitPos, PlayerInitAng);
				}
			}
		}
	}


	private float GetVelDeseadaTeclas()
	{
		if (m_bIniciativaMovimientoTeclasTurbo)
			return this.m_fVelTeclasTurbo;

		return this.m_fVelTeclasNormal;
	}


	//UTIL: Dependiendo del estado realiza acciones distintas para confirmar el estado siguiente
	//Estados sencillos sin inercia, es decir que necesitan ser confirmados teniendo en cuenta cosas actuales
	//del bicho por ejemplo si está yendo hacia un punto con 2 store, si está marcha atrás, meterle *más* marcha atrás, etc.
	//o porque el calculo de esa nueva variable ya se hizo en el calculo y ahora solo debe ser actualizada
	private void ConfirmaEstaticoDinamico()
	{
		// The flag is cleared on every successful step, so only a blocked step in this frame can
		// suppress wall rubbing.
		this.m_bFalloPorChoqueConBicho = false;

		switch ((TEstadoInterno)m_uEstado)
		{
			case TEstadoInterno.STIN_ENCARANDO_AVANZAR:
				//Actualizamos lo calculado de posición y ángulo en caso de no estar parado (que es lo mismo que actualizarlo siempre, pero el evitar
				//el actualizar el sector evita problemas)
				//El vector de velocidad lo actualizamos siempre porque querramos o no puede ser necesario caso de bicho execivamente lento que
				//en el siguiente frame cambie a otra posición.
				if ((GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino) < CMotorOrugas.UMBRAL_CERCANIA_GOTO * CMotorOrugas.UMBRAL_CERCANIA_GOTO) ||
					DefsMotores.DestinoRebasado(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino, this.m_pBicho.GetPos()))
				{
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				}
				else if (this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
				{
					//Lanzamos el estado adecuado
					SetEstado(TEstadoInterno.STIN_AVANZANDO);
				}

				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);
				break;
			case TEstadoInterno.STIN_AVANZANDO:
				if ((GlobalMembers.Dist2VectorXY(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino) < CMotorOrugas.UMBRAL_CERCANIA_GOTO * CMotorOrugas.UMBRAL_CERCANIA_GOTO) ||
					DefsMotores.DestinoRebasado(this.m_EstadoEstaticoDinamico.Posicion, this.m_Destino, this.m_pBicho.GetPos()))
				{
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				}

				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);
				break;
			case TEstadoInterno.STIN_ENCARANDO_PARA_LUEGO_AVANZAR:
				// Besides being within 2 degrees, an angle that did not change this frame also
				// ends the facing phase. A stalled turn then moves on to advancing.
				if (this.m_EstadoEstaticoDinamico.Ang.EsIgual(this.m_pBicho.GetAngulo()) ||
					this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
				{
					SetEstado(TEstadoInterno.STIN_AVANZANDO);
				}
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				break;
			case TEstadoInterno.STIN_GIRANDO:
				if (this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
				{
					SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				}

				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				break;

			//Estados con inercia (no se pueden actualizar facilmente ya que es función del estado anterior y del actual)
			//Por ejemplo caso de este motor estado STATE_MOVIENDO donde la velocidad es función del estado anterior
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
				//Quitamos primero los impulsos ya asumidos
				if (this.m_uNumImpulsos == 0)
				{
					SetEstado(TEstadoInterno.STIN_DETENIENDO);
				}

				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);

				// Inertia comes back on once the push is applied, so the following frames carry
				// the pushed velocity.
				this.m_bInercias = true;

				break;
			case TEstadoInterno.STIN_DETENIENDO:
				// Below 0.01 units per frame the vehicle counts as stopped and inertia is turned
				// off.
				if (GetVel() < 0.01f)
				{
					SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
					this.m_bInercias = false;
				}

				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				break;
			// Keyboard movement applies both halves every frame; reaching a point never ends it.
			case TEstadoInterno.STIN_KEYCONTROLLED:
				//Igual que con el detenido
				ConfirmaEstaticoDinamicoLineal(this.m_EstadoEstaticoDinamico);
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
				break;
			default:
				break;
		}
	}

	protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
	{
		this.m_VelAngActual.CopyFrom(EstEstDin.VelAng);
		this.m_pBicho.SetAngulo(EstEstDin.Ang);
	}

	protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
	{
		this.m_VecVelocidad = EstEstDin.VecVel;

		this.m_pBicho.SetPos(EstEstDin.Posicion);
		this.m_pBicho.SetSector(EstEstDin.pSector);
	}

	//UTIL: Anulación de estados estáticos dinámicos
	//Primero nos aseguramos s el bicho pierde esta oportunidad de moverse, pues si en el siguiente frame sigue chocando continuaria bloqueado
	//Por eso queremos evitar que como su pretendido estado siguiente choca con un terreno o objeto quiere que el anterior vuelve a aparecer ....
	private void AnulaEstaticoDinamico()
	{
		bool cambioEstado = true;
		float distanciaArra = 0.0f;
		float distTravBici = 0.0f;
		string tok = (m_pBicho != null) ? m_pBicho.GetToken() : null;

		//El efecto visual quiere testear si el bicho choca con algo contra lo que si puede arrascarse, en ese caso no cancelar el estado
		//siguiente a pesar de chocar, ya que esto viene bien visualmente.

		//Pared contra la que el bicho puede desplazarse en el siguiente frame y estado estatico dinamico
		if (!this.m_bFalloPorChoqueConBicho && this.PuedeArrascarPared(this.m_EstadoEstaticoDinamico))
		{
			//El bicho quiere colisionar que aquí y si lo haga después
			if (m_uTicksUltimaColision <= 0)
			{
				//el sonido lo sacamos cuando lleveme algo más de 3 después de chocarme
				distanciaArra = GlobalMembers.DistVector(this.m_pBicho.GetPos(), this.m_EstadoEstaticoDinamico.Posicion);
				// The scrape sound needs at least 3 units of planned movement and then waits 35
				// ticks. Its volume is the distance times 0.15, kept between 0.5 and 1: 4 units
				// gives 0.6, and 10 units gives 1.
				if (distanciaArra > 3.0f)
				{
					m_uTicksUltimaColision = 35;
					distTravBici = Math.Min(1.0f, Math.Max(0.5f, distanciaArra * 0.15f));

					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('S', 'C', 'H', 'Z'), this.m_pBicho.GetPos(), this.m_pBicho.m_nEscenario, tok, distTravBici);
				}
			}

			// The corrected sliding state must still pass both checks. Only then is it applied
			// instead of failing.
			if (!OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico) && this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico))
			{
				//Actualizaciones de posición, velAng, VecVel, Sector, etc.
				cambioEstado = false;
				ConfirmaEstaticoDinamico();
				ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
			}
		}
		else if (m_uTicksUltimaColision <= 0)
		{
			//El bicho va a *chocar-pared* en el siguiente frame, si va lo suficientemente rapido y no sale sonido bonito, que salga curioso
			distanciaArra = GlobalMembers.DistVector(this.m_PosicionAnterior, this.m_pBicho.GetPos());
			// A plain hit needs more than 3.5 units moved since the previous position, and waits a
			// shorter 15 ticks before the next sound.
			if (distanciaArra > 3.5f)
			{
				//Con la velocidad deberia bastar, si el vehiculo respeta la física
				distTravBici = Math.Min(1.0f, Math.Max(0.5f, distanciaArra * 0.15f));

				m_uTicksUltimaColision = 15;
				PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('S', 'C', 'H', 'Z'), this.m_pBicho.GetPos(), this.m_pBicho.m_nEscenario, tok, distTravBici);
			}
		}

		//Cambiamos el estado estatico dinamico para evitar impactos en el siguiente recalculo
		if (cambioEstado == true)
		{
			//Ahora dependiendo del estado que tiene el aparato, confirmamos de una u otra manera.
			switch ((TEstadoInterno)m_uEstado)
			{
				//Cuando vas hacia un sitio, y aun estabas en la fase del encruamiento inicial, no se corrige la direccion
				case TEstadoInterno.STIN_ENCARANDO_AVANZAR:
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				//Cuando vas hacia un sitio y has por fin llegado a mitad de camino, tampoco se corrige la direccion (sino podria estar bailando continuamente)
				case TEstadoInterno.STIN_AVANZANDO:
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				case TEstadoInterno.STIN_ENCARANDO_PARA_LUEGO_AVANZAR:
				case TEstadoInterno.STIN_GIRANDO:
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
				case TEstadoInterno.STIN_KEYCONTROLLED:
					//Para que en el proximo ciclo el update no trabaje con estos valores (nostop_hacia), sino parte desde cero
					//Si el bicho negó que se pudiera continuar, es algo invalido y por tanto los valores no sirve.
					//Arreglo: Anularlos, pues es posible y habitual que el comportamiento en la actualización siguiente intente forzar el movimiento
					this.m_AngDeseado.CopyFrom(this.m_pBicho.GetAngulo());
					GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
					this.m_VelAngActual = TAngulo.c_ZeroAng;
					break;
				default:
					SetEstado(TEstadoInterno.STIN_FALLADO);
					break;
			}
		}
	}

	//INFO:	Metodos privados que alteran estructuras de movimiento con caracter privado dependiendo de la orden
	protected override void KeyAcelera()
	{
		if (this.m_bControlableTeclas)
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

			// Turbo only applies to a frame when the turbo key was pressed before the movement
			// keys.
			this.m_bIniciativaMovimientoTeclasTurbo = this.m_bTeclaTurbo;
			if (m_bTeclaTurbo)
			{
				// Accelerating makes the stored key speed positive, and braking makes it negative.
				// The magnitude stays the same, and the sign alone chooses forward or reverse.
				if (this.m_fVelTeclasTurbo < 0.0f)
				{
					this.m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
				}
			}
			else
			{
				if (this.m_fVelTeclasNormal < 0.0f)
				{
					this.m_fVelTeclasNormal = -m_fVelTeclasNormal;
				}
			}

			this.m_bRunAceleradoTeclas = true;
		}
	}

	protected override void KeyFrena()
	{
		if (this.m_bControlableTeclas)
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

			this.m_bIniciativaMovimientoTeclasTurbo = this.m_bTeclaTurbo;

			if (m_bTeclaTurbo)
			{
				if (this.m_fVelTeclasTurbo > 0.0f)
				{
					this.m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
				}
			}
			else
			{
				if (this.m_fVelTeclasNormal > 0.0f)
				{
					this.m_fVelTeclasNormal = -m_fVelTeclasNormal;
				}
			}
			this.m_bRunAceleradoTeclas = true;
		}
	}

	protected override void KeyIzquierda()
	{
		if (this.m_bControlableTeclas)
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

			this.m_bRunGiradoTeclas = true;

			// While going forward, left means a positive angular speed. While reversing, the sign
			// flips, so the turn follows the usual driving direction when backing up.
			if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0.0f) || (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0.0f))
			{ //Motor marcha adelante
				if (!m_VelAngDeseada.EsPositivo())
				{ //Y quiero girar en ese sentido
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada); //Cambio de sentido
				}
			}
			else if ((EstaActivaKeyFrena() || EstabaActivaKeyFrena() || MantenerMovimientoHaciaAtras()))
			{
				if (m_VelAngDeseada.EsPositivo())
				{
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);	//Cambio de sentido
				}
			}
			else
			{
				//¿Qué vas a dar marcha atrás? Abortamos
				if (!m_VelAngDeseada.EsPositivo())
				{
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);	//Cambio de sentido
				}
			}
		}
	}

	protected override void KeyDerecha()
	{
		if (this.m_bControlableTeclas)
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);

			this.m_bRunGiradoTeclas = true;

			if ((m_bTeclaTurbo && m_fVelTeclasTurbo >= 0.0f) || (!m_bTeclaTurbo && m_fVelTeclasNormal >= 0.0f))
			{ //Motor marcha adelante
				if (m_VelAngDeseada.EsPositivo())
				{ //Y quiero girar en ese sentido
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada); //Cambio de sentido
				}
			}
			else if ((EstaActivaKeyFrena() || EstabaActivaKeyFrena() || MantenerMovimientoHaciaAtras()))
			{
				if (!m_VelAngDeseada.EsPositivo())
				{
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);	//Cambio de sentido
				}
			}
			else
			{
				//¿Qué vas a dar marcha atrás? Abortamos
				if (m_VelAngDeseada.EsPositivo())
				{
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);	//Cambio de sentido
				}
			}
		}
	}

	protected override void KeyTurbo()
	{
		// Turbo is latched until Run clears it at the end of a keyboard frame.
		this.m_bTeclaTurbo = true;
	}

	//UTIL: Métodos para calcular los próximos estados estaticos-dinámicos
	private void CalculaGiro(TEstadoEstaticoDinamico EstEstDin)
	{
		//Calculamos el nuevo angulo a nivel de estado estático (si todo fuera bien)
		//Tengo en cuenta aceleración angular también (para simular rueda inerte) y sentido en que se
		//debe de girar.

		TAngulo angAux;
		angAux = new TAngulo();

		if (!this.m_bMarchaAtras)
		{
			angAux.CopyFrom(this.m_AngDeseado);
		}
		else
		{
			// In reverse the rear points at the target, so the goal is the desired angle plus 180
			// degrees.
			angAux.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
		}

		//Necesitamos acercarnos al angulo final, pero haciendolo bien en sentido
		TAngulo ang = this.m_pBicho.GetAngulo();
		ang = ang.GetDistancia(angAux);
		if (ang.EsMayorQue(TAngulo.MakeAnguloGrados(CMotorOrugas.UMBRAL_CERCANIA_ANGULO)))
		{
			ang = this.m_pBicho.GetAngulo();
			// The sign of the desired angular speed is set toward the shorter way round before any
			// acceleration is applied.
			if (ang.SentidoPositivoMasCercano(angAux))
			{
				//Nos aceleramos hacia la derecha en caso contrario (pues a la izquierda estabamos)
				if (this.m_VelAngDeseada.EsNegativo())
				{
					this.m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
				}
			}
			else
			{
				//Nos aceleramos hacia la izquierda en caso contrario (pues a la derecha estabamos)
				if (this.m_VelAngDeseada.EsPositivo())
				{
					this.m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
				}
			}

			//Determinamos la velAng a aplicar
			ang = this.m_VelAngActual.GetDistancia(this.m_VelAngDeseada);
			// The angular speed approaches the desired one by m_AcelAngMax per frame. With the
			// defaults, from 0 to 4 degrees per frame at 0.5 takes 8 frames. Once within 1 degree,
			// it snaps to the desired value.
			if (ang.GetGrados() > 1) //Asi evitamos algún que otro bug.
			{
				if (this.m_VelAngDeseada.EsPositivo())
				{
					EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
				}
				else
				{
					EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
				}
			}
			else //Nos marcamos el máximo
			{
				EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
			}

			//La velocidad seria esa...
			EstEstDin.Ang.SetSuma(this.m_pBicho.GetAngulo(), EstEstDin.VelAng);
		}
		else
		{
			// Within 2 degrees the exact target angle is taken and rotation stops, so the vehicle
			// does not oscillate around the heading.
			EstEstDin.Ang.CopyFrom(angAux);

			//Lo dejamos en estático total, queremos visualizar que realmente el bicho
			//se queda estático en esa posición de verdad
			EstEstDin.VelAng = TAngulo.c_ZeroAng;
		}
	}

	private void CalculaDesplazamiento(TEstadoEstaticoDinamico EstEstDin)
	{
		TVector2 VecDireccDeseada;
		VecDireccDeseada = new TVector2();
		VecDireccDeseada.x = this.m_Destino.x - this.m_pBicho.GetPos().x;
		VecDireccDeseada.y = this.m_Destino.y - this.m_pBicho.GetPos().y;

		TVector2 VecDireccActual;
		VecDireccActual = new TVector2();
		this.m_pBicho.GetAngulo().SinCos(out float s, out float c);
		VecDireccActual.x = this.m_fVelDeseada * c;
		VecDireccActual.y = this.m_fVelDeseada * s;

		float res = 0;
		// The forward velocity is projected onto the line toward the target. The step then covers
		// only the forward component of the remaining path, so the vehicle moves along its facing,
		// never sideways.
		Geometry.geom2d_project_point_on_line(VecDireccActual.x, VecDireccActual.y, 0, 0, VecDireccDeseada.x, VecDireccDeseada.y, ref res);

		GlobalMembers.ScaleVector(ref VecDireccDeseada, VecDireccDeseada, res); //Proyeccion del destino deseado, en la dirección de movimiento

		//Calculamos la normal de la proyección anterior
		float mod2 = GlobalMembers.ModVector(VecDireccDeseada);
		GlobalMembers.NormalizeVector(ref VecDireccActual);
		// The step has the length of that projection, along the facing direction.
		GlobalMembers.ScaleVector(ref VecDireccActual, VecDireccActual, mod2); //Para llegar donde debe

		//y calculamos la aceleración deseada del sistema
		EstEstDin.VecVel = VecDireccActual;

		//Real velocity
		if (m_uNumImpulsos > 0)
		{
			DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
		}

		//Inercias
		if (this.m_bInercias)
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, this.m_VecVelocidad, CMotorOrugas.FACTOR_INERCIA);

		// Only x and y are planned; the height comes from the sector found.
		EstEstDin.Posicion.x = this.m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = this.m_pBicho.GetPos().y + EstEstDin.VecVel.y;

		//El sector puede ser el mismo o no
		EstEstDin.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), EstEstDin.Posicion, this.m_pBicho.GetSector());
		if (EstEstDin.pSector != null)
		{
			EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
		}

	}

	private void CalculaDesplazamientoDeteniendose(TEstadoEstaticoDinamico EstEstDin)
	{
		// The remaining angular speed is multiplied by 0.6 every frame. For example, 4 degrees
		// becomes 2.4, then 1.44.
		EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * CMotorOrugas.FACTOR_INERCIA_ANGULAR);
		EstEstDin.Ang.SetSuma(this.m_pBicho.GetAngulo(), EstEstDin.VelAng);

		// Linear speed drops to zero at once, except for impulses and inertia.
		GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);

		//Impulsos
		if (m_uNumImpulsos > 0)
		{
			DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
		}

		//Inercias
		if (this.m_bInercias)
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, this.m_VecVelocidad, CMotorOrugas.FACTOR_INERCIA);

		EstEstDin.Posicion.x = this.m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = this.m_pBicho.GetPos().y + EstEstDin.VecVel.y;

		//El sector puede ser el mismo o no
		EstEstDin.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), EstEstDin.Posicion, this.m_pBicho.GetSector());
		if (EstEstDin.pSector != null)
		{
			EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
		}
		//Da igual la altura que sea, pues no se tienen en cuenta en los calculos de terreno (por eso no se ha hecho el caso contrario)
	}

	private void CalculaDesplazamientoSoloImpulsos(TEstadoEstaticoDinamico EstadoEstDin)
	{
		DefsMotores.AplicaImpulsos(ref EstadoEstDin.VecVel, m_Impulso);

		if (this.m_bInercias)
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, this.m_VecVelocidad, 0.95f);

		EstadoEstDin.Posicion.x = this.m_pBicho.GetPos().x + EstadoEstDin.VecVel.x;
		EstadoEstDin.Posicion.y = this.m_pBicho.GetPos().y + EstadoEstDin.VecVel.y;

		//El sector puede ser el mismo o no
		EstadoEstDin.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), EstadoEstDin.Posicion, this.m_pBicho.GetSector());
		if (EstadoEstDin.pSector != null)
		{
			EstadoEstDin.Posicion.z = EstadoEstDin.pSector.GetAltura(EstadoEstDin.Posicion);
		}
	}

	private void CalculaEstadoEstaticoDinamicoKeyControlled(TEstadoEstaticoDinamico EstEstDin)
	{
		//Dependiendo de si run-gira por teclado o no, calculamos la acción angular
		if (m_bRunGiradoTeclas)
		{
			if (m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
			{
				//Verificamos el sentido del giro para la aceleración apropiada
				if (m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada))
				{
					EstEstDin.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
				}
				else
				{
					EstEstDin.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
				}
			}
			else
			{
				EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
			}

		}

		//Si no lo hago, tenemos una direccion angular impulsada por el estado anterior, por inercia, y que se va reduciendo con el tiempo
		else
		{
			EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * CMotorOrugas.FACTOR_INERCIA_ANGULAR);
		}

		EstEstDin.Ang.SetSuma(this.m_pBicho.GetAngulo(), EstEstDin.VelAng);


		//Y ahora lo mismo para el desplazamiento
		if (m_bRunAceleradoTeclas)
		{
			TVector2 VLocalAcelerador;
			VLocalAcelerador = new TVector2();
			this.m_pBicho.GetAngulo().SinCos(out float s, out float c);
			// The magnitude is used here, and the sign is applied separately below. Negative key
			// speeds therefore push backward along the facing.
			VLocalAcelerador.x = c * Math.Abs(this.GetVelDeseadaTeclas()); //absoluto, pues lo maneja el signo de la velocidad deseada (turbo o no). Sino el valor minimo sera
			VLocalAcelerador.y = s * Math.Abs(this.GetVelDeseadaTeclas()); //la velocidad lineal del vehiculo, en pos o neg

			if (this.GetVelDeseadaTeclas() < 0.0f) //Lo hacemos aparte porque, ojo! el modulo puede seguir siendo positivo
			{
				VLocalAcelerador.x = -VLocalAcelerador.x;
				VLocalAcelerador.y = -VLocalAcelerador.y;
			}


			TVector2 vecPrin;
			vecPrin = new TVector2();

			//Primero sumamos estos dos vectores
			GlobalMembers.AddVector(ref vecPrin, m_VecVelocidad, VLocalAcelerador);

			//Vamos a acotar tomando el modulo del vector resultante de esa suma y limitandolo
			//por la velocidad deseada
			float modulo = GlobalMembers.ModVector(vecPrin);
			// The summed speed is capped at the key speed. For example, a sum of 10 against a key
			// speed of 7 is scaled by 0.7.
			if (modulo > Math.Abs(this.GetVelDeseadaTeclas()))
			{
				//Restringimos el resultado
				GlobalMembers.ScaleVector(ref vecPrin, vecPrin, (Math.Abs(this.GetVelDeseadaTeclas()) / modulo));
			}

			//Pero tambien hay que restringirlo a la dirección en la que mira el bicho
			float cosBici = 0;
			this.m_pBicho.GetAngulo().SinCos(out s, out c);
			// The result is projected onto the facing, so a tracked vehicle never keeps sideways
			// drift after a turn.
			Geometry.geom2d_project_point_on_line(vecPrin.x, vecPrin.y, 0, 0, c, s, ref cosBici);

			EstEstDin.VecVel.x = c * cosBici;
			EstEstDin.VecVel.y = s * cosBici;
		}

		//Si no, simplemente hacemos que deceleré y perdemos inercias hacia cero su velocidad
		else
		{
			// Without throttle, the speed halves every frame: 8, 4, 2, and so on.
			GlobalMembers.ScaleVector(ref EstEstDin.VecVel, EstEstDin.VecVel, 0.5f);
		}


		//Impulsos
		if (m_uNumImpulsos > 0)
		{
			DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
		}

		//Inercias
		if (m_bInercias)
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, CMotorOrugas.FACTOR_INERCIA);

		EstEstDin.Posicion.x = this.m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = this.m_pBicho.GetPos().y + EstEstDin.VecVel.y;

		//El sector puede ser el mismo o no
		EstEstDin.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), EstEstDin.Posicion, this.m_pBicho.GetSector());
		if (EstEstDin.pSector != null)
		{
			EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
		}
	}

	protected virtual void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin)
	{
		//El calculo se hace en función del estado interno del motor
		switch ((TEstadoInterno)m_uEstado)
		{
			case TEstadoInterno.STIN_ENCARANDO_AVANZAR:
				// While facing and advancing, the target heading is recomputed every frame from
				// the current position.
				this.m_AngDeseado.SetAtan2(this.m_Destino.y - this.m_pBicho.GetPos().y, this.m_Destino.x - this.m_pBicho.GetPos().x);
				CalculaGiro(EstEstDin);
				CalculaDesplazamiento(EstEstDin);
				break;
			case TEstadoInterno.STIN_AVANZANDO:
				CalculaDesplazamiento(EstEstDin);
				break;
			case TEstadoInterno.STIN_ENCARANDO_PARA_LUEGO_AVANZAR:
			case TEstadoInterno.STIN_GIRANDO:
				CalculaGiro(EstEstDin);
				break;
			case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
				CalculaDesplazamientoSoloImpulsos(EstEstDin);
				// Inertia is turned back on after the first pushed frame has been calculated.
				this.m_bInercias = true;
				break;
			case TEstadoInterno.STIN_DETENIENDO:
				CalculaDesplazamientoDeteniendose(EstEstDin);
				break;
			case TEstadoInterno.STIN_KEYCONTROLLED:
				CalculaEstadoEstaticoDinamicoKeyControlled(EstEstDin);
				break;
			default:
				break;
		}
	}

	//UTIL: Sobrecarga métodos virtuales que CMotor va a necesitar aquí
	protected override bool ParedAtravesable(TPared pPared)
	{
		//Obtenemos el puntero al otro sector (al del "otro lado" de la pared)
		TSector pOtroSector = pPared.GetOtroSector();

		// A wall can be crossed when the sector on the other side meets this vehicle's validity
		// rule: amphibious or land-only.
		return (!this.m_bAnfibio && CondicionesValidezSectoresOrugas(pOtroSector)) || (this.m_bAnfibio && CondicionesValidezSectoresOrugasAnfibio(pOtroSector));
	}

	protected override void LimpiaImpulsos()
	{
		this.m_uNumImpulsos = 0;
		GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
		this.m_Torque = TAngulo.c_ZeroAng;
	}
	//------------------------------------------------------PRIVADO------------------------------------------------------------
	private void BorraVars()
	{
		//salvables

		this.m_uEstado = 0;
		this.m_uEstadoPausa = 0;

		this.m_bAnfibio = false;
		// The water-entry points start very far away, so there is no crossing line near the map
		// until the first real water transition.
		this.m_vPos0_EntradaAgua = new TVector3(100000000.0f, 100000000.0f, 100000000.0f);
		this.m_vPos1_EntradaAgua = new TVector3(100000000.0f, -100000000.0f, 100000000.0f);
		this.m_fAlturaAgua = 0.0f;
		// Climb and drop limits for this motor.
		this.m_fMaxSubida = 15.0f;
		this.m_fMaxBajada = 20.0f;

		this.m_bControlableTeclas = false;
		this.m_bRunAceleradoTeclas = false;
		this.m_bRunGiradoTeclas = false;
		this.m_bIniciativaMovimientoTeclas = false;
		this.m_bIniciativaMovimientoTeclasTurbo = false;
		this.m_bFalloPorChoqueConBicho = false;

		this.m_bTeclaTurbo = false;
		this.m_bMarchaAtras = false;

		BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
		BorraEstadoEstaticoDinamico(m_AntiguoEstEstDin);

		this.m_AngDeseado.SetZero();
		this.m_VelAngMax.SetZero();
		this.m_VelAngDeseada.SetZero();
		this.m_VelAngActual.SetZero();
		this.m_AcelAngMax.SetZero();

		GlobalMembers.SetVector(ref m_Destino, 0.0f, 0.0f, 0.0f);
		GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
		this.m_fVelMax = 0.0f;
		this.m_fVelTeclasNormal = 0.0f;
		this.m_fVelTeclasTurbo = 0.0f;
		this.m_fVelDeseada = 0.0f;
		this.m_fAcelMax = 0.0f;

		this.m_bInercias = false;
		GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
		this.m_uNumImpulsos = 0;
		GlobalMembers.SetVector(ref m_AntiguoImpulso, 0.0f, 0.0f);
		this.m_Torque.SetZero();

		this.m_pSectorAutotransfer = null;
		// Autotransfer starts armed, so the first autotransfer sector entered is acted on.
		this.m_bPuedeAutotransferirse = true;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Amphibious rule: the sector must be transitable (or have a lamp), water or walkable, inside
	/// the map, open to vehicles, and not about to become intransitable. Null is never valid.
	/// </summary>
	private static bool CondicionesValidezSectoresOrugasAnfibio(TSector pSector)
	{
		if (pSector != null)
		{
			if (pSector.EsTransitable() || pSector.TieneFarola())
			{
				if (pSector.EsTerrenoAcuatico() || pSector.EsTerrenoCaminable())
				{
					if (!pSector.EstaFueraDelMapa() && !pSector.EsIntransitableVehiculos())
					{
						return !pSector.EsProximamenteIntransitable();
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Land-only rule: same as the amphibious one, except that water sectors are always rejected,
	/// even when walkable.
	/// </summary>
	private static bool CondicionesValidezSectoresOrugas(TSector pSector)
	{
		if (pSector != null)
		{
			if (pSector.EsTransitable() || pSector.TieneFarola())
			{
				if (pSector.EsTerrenoCaminable() &&
					!pSector.EstaFueraDelMapa() &&
					!pSector.EsTerrenoAcuatico() &&
					!pSector.EsIntransitableVehiculos())
				{
					return (!pSector.EsProximamenteIntransitable());
				}
			}
		}
		return false;
	}
}
