using System;

public class CMotorZodiac : CMotor
{
    /// <summary>
    /// Values are stored as uint in m_uEstado and serialised as numbers, so reordering these
    /// members would change what saved data means.
    /// </summary>
    public enum TEstadoInterno
	{
		STIN_SIN_HACER_NADA ,
		STIN_MUERTO ,
		STIN_SOLO_SIENDO_IMPULSADO ,
		STIN_DETENIENDO ,
		STIN_ENCARANDO_NAVEGAR ,
		STIN_NAVEGANDO ,
		STIN_KEYCONTROLLED ,
		STIN_GIRANDO ,
		STIN_PUNTOALCANZADO ,
		STIN_PAUSADO ,
		STIN_FALLADO
	};
	
	/// <summary>
	/// Read back through the cast (TEstadoInterno)(int) in each switch.
	/// </summary>
	private uint m_uEstado; // De tipo TEstadoInterno.
	/// <summary>
	/// State saved by Pausa so that Despausa can restore it.
	/// </summary>
	private uint m_uEstadoPausa; 
	/// <summary>
	/// Set by BegControl and cleared by EndControl; while false, the Key handlers do nothing.
	/// </summary>
	private bool m_bControlableTeclas;
	/// <summary>
	/// Per-tick key flags set by KeyAcelera/KeyFrena and KeyIzquierda/KeyDerecha; Run copies them
	/// into the Iniciativa fields and clears them after computing the key-controlled step.
	/// </summary>
	private bool m_bRunAceleradoTeclas;
	private bool m_bRunGiradoTeclas;
	/// <summary>
	/// Snapshots of the previous tick's keys, read by TengoIniciativaMovimiento and GetVelDeseada
	/// between Runs.
	/// </summary>
	private bool m_bIniciativaMovimientoTeclas;
	private bool m_bIniciativaMovimientoTeclasTurbo;
	private bool m_bIniciativaAvanceTeclas;
	/// <summary>
	/// Cleared on each successful confirmation; when true, AnulaEstaticoDinamico skips the
	/// wall-slide attempt.
	/// </summary>
	private bool m_bFalloPorChoqueConBicho; // Añadido para solventar un problema con la "arrascadura" d ela pared. 
	/// <summary>
	/// Set by KeyTurbo and read by KeyAcelera, KeyFrena and the steering handlers, so turbo must be
	/// pressed before them in the same tick; Run clears it in the key-controlled state.
	/// </summary>
	private bool m_bTeclaTurbo;

	/// <summary>
	/// Set by Goto when the destination is more than 90° from the heading; it flips the sign of
	/// GetVel and GetVelDeseada and makes CalculaGiro point the tail at the target.
	/// </summary>
	private bool m_bMarchaAtras;
	private TAngulo m_AngDeseado;
	/// <summary>
	/// m_VelAngDeseada holds a magnitude whose sign the steering keys flip, m_VelAngActual is the
	/// last confirmed angular speed, and m_AcelAngMax is the per-tick step used to change it.
	/// </summary>
	private TAngulo m_VelAngMax, m_VelAngDeseada, m_VelAngActual, m_AcelAngMax;
	private TVector3 m_Destino;
	/// <summary>
	/// Last confirmed linear velocity, expressed as displacement per tick, since each calculator
	/// places the bicho at its position plus VecVel.
	/// </summary>
	private TVector2 m_VecVelocidad;
	/// <summary>
	/// m_fVelTeclasNormal and m_fVelTeclasTurbo carry their direction in their sign, which
	/// KeyAcelera makes positive and KeyFrena makes negative.
	/// </summary>
	private float m_fVelMax, m_fVelTeclasNormal, m_fVelTeclasTurbo, m_fVelDeseada, m_fAcelMax;
	/// <summary>
	/// When true, the calculators blend m_EstadoEstaticoDinamico.VecVel toward m_VecVelocidad with
	/// FACTOR_INERCIA, which makes the bicho coast.
	/// </summary>
	private bool m_bInercias;
	/// <summary>
	/// Sum of the contributions gathered between Runs; Run divides it by m_uNumImpulsos to get an
	/// average before use.
	/// </summary>
	private TVector2 m_Impulso; 
	private uint m_uNumImpulsos; 
	private TVector2 m_AntiguoImpulso; 
	private TAngulo m_Torque; 

	/// <summary>
	/// Destination minus start position, captured by Goto and used by DestinoRebasadoZodiak.
	/// </summary>
	private TVector3 m_VectorInicio;
	/// <summary>
	/// Picks the test for passing the destination: true uses DestinoRebasadoZodiak, false uses
	/// DefsMotores.DestinoRebasado.
	/// </summary>
	private bool m_bComprobarPorVectorInicio;
	/// <summary>
	/// Sector reported by EstasEnSectorAutotransfer; m_bPuedeAutotransferirse latches so that one
	/// stay in that sector causes only one transfer.
	/// </summary>
	private TSector m_pSectorAutotransfer;
	private bool m_bPuedeAutotransferirse;

	/// <summary>
	/// Angular values are in degrees per tick through MakeAnguloGrados;
	/// VELOCIDAD_ANGULAR_MAX_DEFECTO is also the gap threshold in CalculaGiro and in the
	/// key-controlled step.
	/// </summary>
	private const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 4.0f;
	private const float ACELERACION_ANGULAR_MAX_DEFECTO = 0.15f;
	private const float UMBRAL_CERCANIA_ANGULO = 2.0f;
	private const float VELOCIDAD_MAX_DEFECTO = 3.2f;
	private const float ACELERACION_MAX_DEFECTO = 0.8f;
	/// <summary>
	/// Compared in squared form, so a destination within 2.0 units (squared distance 4.0) counts as
	/// reached.
	/// </summary>
	private const float UMBRAL_CERCANIA_GOTO = 2.0f;
	private const float FACTOR_INERCIA = 0.82f;
	/// <summary>
	/// Multiplies the angular speed once per tick while damping, e.g. 4° becomes 3° and then 2.25°.
	/// </summary>
	private const float FACTOR_INERCIA_ANGULAR = 0.75f;
    
    /// <summary>
    /// Returns 0 on success and 1 on failure; End and BorraVars run first, so calling Init again
    /// starts from clean defaults.
    /// </summary>
    public override int Init( CMsb pMsb, CBicho pBicho )
	{
		int iRes = 1;

		End();
		BorraVars();
		
		if( base.Init(pMsb, pBicho) == 0 )
		{
			CMsb pMsbAux;
			
			// Each key is optional, and a missing one falls back to the matching *_DEFECTO
			// constant.
			if( (pMsbAux=pMsb.FindKey("VELANGULARMAX")) != null )
			{
				m_VelAngMax = TAngulo.MakeAnguloGrados(pMsbAux.GetFloat());
			}
			else
			{
				m_VelAngMax = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
			}
	
			if( (pMsbAux=pMsb.FindKey("ACELANGULAR")) != null )
			{
				m_AcelAngMax = TAngulo.MakeAnguloGrados(pMsbAux.GetFloat());
			}
			else
			{
				m_AcelAngMax = TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);
			}
			
			
			if( (pMsbAux=pMsb.FindKey("VELMAX")) != null )
			{
				m_fVelMax = pMsbAux.GetFloat();
			}
			else
			{
				m_fVelMax = VELOCIDAD_MAX_DEFECTO;
			}
			
			if( (pMsbAux=pMsb.FindKey("ACEL")) != null )
			{
				m_fAcelMax = pMsbAux.GetFloat();
			}
			else
			{
				m_fAcelMax = ACELERACION_MAX_DEFECTO;
			}
			
			// Goes through SetEstado so that flag 1, the desired speed and both velocity vectors
			// are reset together.
			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			
			m_uTipoMotor = 3;

			// Every legality test here and in the base uses this sector criterion; MiSav assigns
			// it again after loading.
			m_pFCriterioSectorValido = CondicionesValidezSectoresZodiac;

			iRes						= 0;
		}
		else
		{
			// On failure, cleanup runs directly, because End would only act when IsOk holds.
			LiberaVars();
			base.End();
		}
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

	/// <summary>
	/// The order matters: autotransfer first, then impulse averaging, then the candidate
	/// calculation, then validation and apply or reject, and impulses are cleared last so each
	/// batch affects a single tick.
	/// </summary>
	public override void Run()
	{
		ComprobacionesAutotransferirse();

		// An idle motor that gets pushed is moved into the impulse-only state, which SetEstado
		// marks with flag 1.
		if ( !EstaActivo() && m_uNumImpulsos > 0 )
		{
			SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
		}
		if ( m_uNumImpulsos > 0 )
		{
			// Turns the sum into an average, e.g. (2,0) and (0,2) from two impulses sum to (2,2)
			// and scale by 1/2 to (1,1).
			GlobalMembers.ScaleVector( ref m_Impulso, m_Impulso, 1.0f/(m_uNumImpulsos) );
		}

		if ( EstaActivo() )
		{
			// Snapshot taken before the candidate is overwritten by the calculation.
			m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);

			CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
			// The key flags are used only after the calculation, so the step just computed saw
			// this tick's presses and the next tick starts with none unless a key is pressed
			// again.
			if (m_uEstado == (uint)TEstadoInterno.STIN_KEYCONTROLLED)
			{
				m_bIniciativaMovimientoTeclas = m_bRunAceleradoTeclas || m_bRunGiradoTeclas;
				m_bIniciativaAvanceTeclas = m_bRunAceleradoTeclas;
				m_bRunAceleradoTeclas = false;
				m_bRunGiradoTeclas = false;
				m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
				m_bTeclaTurbo = false;
			}

			// Clears the visit marks before the collision checks, and ImpulsoAsumible reads these
			// marks through EstaVisitado.
			ResetVisitaMotores();
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
                !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
				// Only a candidate that is legal on the map and free of other bichos is applied to
				// the bicho.
				ConfirmaEstaticoDinamico();
			}
			else
			{
				AnulaEstaticoDinamico();
			}
		}

		// Runs even when the motor is inactive, so impulses that arrive while idle are dropped
		// unless this Run used them.
		LimpiaImpulsos();
		
		base.Run();

	}


	public override void SetVel( float fVel ) 
	{ 
		// A dead motor keeps its last desired speed.
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            // when m_fVelMax=0, m_fVelDeseada is allways 0.
            if( Math.Abs(fVel) <= m_fVelMax )
            {
                // Clamps to [-m_fVelMax, m_fVelMax], e.g. with a max of 3.2, 5 gives 3.2 and -5
                // gives -3.2.
                m_fVelDeseada = fVel;
            }
            else if( fVel >= 0 )
            {
                m_fVelDeseada = m_fVelMax;
            }
            else
            {
                m_fVelDeseada = -m_fVelMax;
            }
		} 
	}

	public override void Goto( TVector3 pos )
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            m_bComprobarPorVectorInicio = false;

            // Targets within UMBRAL_CERCANIA_GOTO are treated as already reached and complete at
            // once.
            if( GlobalMembers.Dist2VectorXY(m_pBicho.GetPos(), pos) > (UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) )
            {
                m_bComprobarPorVectorInicio = true;
                m_Destino = pos;
                GlobalMembers.SubVector( ref m_VectorInicio, m_Destino, m_pBicho.GetPos() );

                TAngulo AngHaciaDestino = new TAngulo();
                AngHaciaDestino.SetFromVector(m_Destino.x - m_pBicho.GetPos().x, m_Destino.y - m_pBicho.GetPos().y);

                TAngulo AngDistancia = new TAngulo();
                AngDistancia.Set(m_pBicho.GetAngulo().GetDistancia(AngHaciaDestino));

                // A destination more than 90° off the heading is driven to in reverse, e.g.
                // heading 180° with the target due east at 0° gives 180° > 90°.
                m_bMarchaAtras = AngDistancia.EsMayorQue(TAngulo.c_90_Ang);

                TAngulo Ang;

                Ang = m_pBicho.GetAngulo().GetDistancia(AngHaciaDestino);

				// More than 2° off means the bicho turns in place toward AngHaciaDestino first
				// (ENCARANDO_NAVEGAR); otherwise it starts travelling at once, and m_AngDeseado
				// keeps its earlier value.
				if( Ang.EsMayorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO)) )
				{
					m_AngDeseado.CopyFrom(AngHaciaDestino);
					SetEstado(TEstadoInterno.STIN_ENCARANDO_NAVEGAR);
				}
				else
				{
					Ang.Set(AngHaciaDestino);
					SetEstado(TEstadoInterno.STIN_NAVEGANDO);
				}
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			}
			else
			{
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			}
		}
	}

	/// <summary>
	/// Places the bicho directly at pos and Angulo in one step; only collisions with other bichos
	/// are checked, not map legality.
	/// </summary>
	public virtual void GotoRail( TVector3 pos, TAngulo Angulo )
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            m_bComprobarPorVectorInicio = false;

            // SETUP M_ESTADOESTATICODINAMICO
            m_EstadoEstaticoDinamico.Posicion = pos;
            // The sector is searched from the current position toward pos, starting in the current
            // sector.
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(), pos, m_pBicho.GetSector() );
            m_EstadoEstaticoDinamico.Ang.CopyFrom( Angulo );
            // The velocity is recorded as the full displacement of the jump.
            m_EstadoEstaticoDinamico.VecVel.x = pos.x - m_pBicho.GetPos().x;
            m_EstadoEstaticoDinamico.VecVel.y = pos.y - m_pBicho.GetPos().y;

            if( !OtrosBichosImpidenMoverme( m_EstadoEstaticoDinamico) )
            {
                ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);

                SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }
        }
	}

	/// <summary>
	/// Stops linear and angular motion at once, with no coasting, and reports the order as
	/// complete.
	/// </summary>
	public override void Para()
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f );
            m_bRunGiradoTeclas = false;
            m_EstadoEstaticoDinamico.VelAng.SetZero();
            m_VelAngActual.SetZero();

            // SetEstado here also sets the desired speed to zero.
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
        }
	}
	
	public override void GotoVehiculo(TVector3 Pos, float fVel, bool bMovimientoFluido = false)
	{
		// The speed is set before Goto, because a target that is already close makes Goto enter
		// PUNTOALCANZADO, which sets it back to zero.
		SetVel(fVel);
		Goto(Pos);
	}

	/// <summary>
	/// Returns false when dead or when a checked destination is rejected; a rejected destination
	/// stays in m_EstadoEstaticoDinamico while the bicho keeps its pose.
	/// </summary>
	public override bool Transfer( TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO )
	{
		bool bRes = false;
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
			m_bComprobarPorVectorInicio = false;
			
			// SETUP M_ESTADOESTATICODINAMICO
			
			m_EstadoEstaticoDinamico.Posicion = Pos;
			m_EstadoEstaticoDinamico.pSector = pSector;
			m_EstadoEstaticoDinamico.Ang.CopyFrom( Ang );
			
			// With bChequeaFisica false, the map and collision tests are skipped entirely.
			if(	!bChequeaFisica || 
				(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) &&
				!OtrosBichosImpidenTeleportarme(m_EstadoEstaticoDinamico)))
			{
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				m_pBicho.Transfer( Pos, pSector, Ang );
				bRes = true;
			}
			else
			{
				SetEstado(TEstadoInterno.STIN_FALLADO);
				bRes = false;
			}
		}
		
		return bRes;
	}

	public override bool Teleport( TSector pSector, TVector3 Pos, TAngulo Ang, bool b = true )
	{
		// b is passed on as bChequeaFisica.
		return Transfer(pSector, Pos, Ang, b);
	}

	/// <summary>
	/// Stores the value as given, even when dead; the steering keys and CalculaGiro decide its sign
	/// later.
	/// </summary>
	public override void SetVelGiro( TAngulo VelAng )
	{
		m_VelAngDeseada.CopyFrom(VelAng);
	}

	public override void Gira( TAngulo Ang )
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{

			TAngulo AngAuxiliar = m_pBicho.GetAngulo().GetDistancia(Ang);
			
			// Within 2° of the target the turn completes immediately, and no GIRANDO tick runs.
			if( AngAuxiliar.EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO)) )
			{
				SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
				SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			}
			else
			{
                m_AngDeseado.CopyFrom( Ang );
                // The candidate position is anchored to the current one, because the GIRANDO step
                // only changes the angle.
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();

                SetEstado(TEstadoInterno.STIN_GIRANDO);
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			}
		}
	}

	/// <summary>
	/// Succeeds only when BegControlTeclas accepts; it then clears the pending keys, sets the key
	/// speeds and holds the current heading as m_AngDeseado.
	/// </summary>
	public override bool BegControl( TAngulo VelGiro, float fVelNormal, float fVelTurbo, float fVelSuperTurbo, float fVelMarchaAtras = 0 )
	{
		bool bRes = false;
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			bRes = BegControlTeclas();
			if( bRes )
			{
				m_bComprobarPorVectorInicio = false;
				SetVelGiro(VelGiro);
				m_bRunGiradoTeclas = false;
				m_bRunAceleradoTeclas = false;
				m_bTeclaTurbo = false;
				m_fVelTeclasNormal = fVelNormal;
				m_fVelTeclasTurbo = fVelTurbo;
				m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
				m_bControlableTeclas = true;
				m_bInercias = true;
				SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			}
		}
        return bRes;
	}

	/// <summary>
	/// Only stops accepting key input; m_uEstado stays KEYCONTROLLED until another command changes
	/// it.
	/// </summary>
	public override bool EndControl()
	{
		bool bRes = false;
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			bRes = base.EndControl();
			m_bControlableTeclas = false;
		}

		return bRes;
	}

	public override void Pausa()
	{
		// The guard on PAUSADO keeps a second Pausa from overwriting the saved state with PAUSADO.
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && 
			m_uEstado != (uint)TEstadoInterno.STIN_PAUSADO )
		{
			m_uEstadoPausa = m_uEstado;
			SetEstado(TEstadoInterno.STIN_PAUSADO);
		}
	}
	public override void Despausa()
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && 
			m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO )
		{
			// Restored by direct assignment, so the side effects that SetEstado would attach to
			// the restored state are not run again.
			m_uEstado = m_uEstadoPausa;
		}
	}

	/// <summary>
	/// Zeroes only the cached linear velocity before going idle; the idle state itself also zeroes
	/// the desired speed and the candidate velocity.
	/// </summary>
	public override void BorraFisica()
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);

			SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
			SetEstadoPublico(CMotor.TEstado.ST_SIN_HACER_NADA);
		}
	}
	public override void Muerete()
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			// Flag 2 is raised, and then SetEstado(STIN_MUERTO) clears flag 1; after this, nearly
			// every command checks for STIN_MUERTO and returns.
			ActivaFlags(2u);

			SetEstado(TEstadoInterno.STIN_MUERTO);
			SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
		}
	}

	public override void EresEmpujado( CBicho pEmpujador, float fFuerza )
	{
		if( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
		{
			// The push points along the pusher's heading with magnitude fFuerza, e.g. heading 90°
			// and force 2 give (0,2).
			TVector2 Fuerza = new TVector2();
            float fSin, fCos;

			pEmpujador.GetAngulo().SinCos(out fSin, out fCos);
			
			Fuerza.x = fCos*fFuerza;
			Fuerza.y = fSin*fFuerza;

            TImpulso Impulso = new TImpulso();

			Impulso.Init(pEmpujador, pEmpujador.GetPos(), Fuerza);

			RecibeImpulso(Impulso);
		}
	}

	public override float GetVel() 
	{ 
		// Magnitude of the last confirmed velocity, made negative while reversing.
		float fVelActual = GlobalMembers.ModVector(m_VecVelocidad);

		if (m_bMarchaAtras)
        {
			fVelActual *= -1;
        }

		return fVelActual;
	}

	public override TVector2 GetVecVel()
	{
		return m_VecVelocidad;
	}
	
	/// <summary>
	/// Projects the desired speed onto the bicho's current heading, so a negative speed gives a
	/// vector pointing backward.
	/// </summary>
	public override TVector2 GetVecVelDeseada()
	{
		float fRapidez = GetVelDeseada();
        float fSin, fCos;
        TVector2 VectorVelocidadDeseada = new TVector2();

		m_pBicho.GetAngulo().SinCos(out fSin, out fCos);

		VectorVelocidadDeseada.x = fRapidez*fCos;
		VectorVelocidadDeseada.y = fRapidez*fSin;

		return VectorVelocidadDeseada;
	}

	public override float GetVelDeseada() 
	{ 
		// Outside key control, the stored desired speed is returned with its sign flipped while
		// reversing.
		if( m_uEstado != (uint)TEstadoInterno.STIN_KEYCONTROLLED )
		{
			return m_bMarchaAtras ? -m_fVelDeseada : m_fVelDeseada;
		}
		// Under key control, the speed is zero unless a drive key was pressed in the last tick.
		if( !m_bIniciativaAvanceTeclas )
		{
			return 0;
		}
        return GetVelDeseadaTeclas();
	}

	public override float GetVelMax() 
	{ 
		return m_fVelMax;
	}
	public override float GetAcel()
	{ 
		return m_fAcelMax; 
	}
	/// <summary>
	/// The default is true, so ENCARANDO_NAVEGAR, NAVEGANDO, GIRANDO and any unlisted state report
	/// initiative, while key control reports whether a key acted last tick.
	/// </summary>
	public override bool TengoIniciativaMovimiento() 
	{ 
		bool bRes = true;
		switch( (TEstadoInterno) (int) m_uEstado )
		{
		case TEstadoInterno.STIN_SIN_HACER_NADA:
		case TEstadoInterno.STIN_MUERTO:
		case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
		case TEstadoInterno.STIN_DETENIENDO:
		case TEstadoInterno.STIN_PUNTOALCANZADO:
		case TEstadoInterno.STIN_PAUSADO:
		case TEstadoInterno.STIN_FALLADO:
			bRes = false;
			break;
			
        case TEstadoInterno.STIN_KEYCONTROLLED:
			bRes  = m_bIniciativaMovimientoTeclas;
			break;
		}

		return bRes;
	}

	public bool GetEstaMarchaAtras() { return m_bMarchaAtras; }
	
	public override TAngulo GetAngDeseado() { return m_AngDeseado; }
	public override TAngulo GetVelAng() { return m_VelAngActual; }
	public override TAngulo GetVelAngDeseada() { return m_VelAngDeseada; }
	public override bool EstaPausado() { return m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO; }

	/// <summary>
	/// Ignored while dead or paused; otherwise it adds a contribution along the bicho's heading,
	/// and Run averages these contributions.
	/// </summary>
	public override void RecibeImpulso( TImpulso Impulso )
	{
		if( m_uEstado == (uint)TEstadoInterno.STIN_MUERTO ||
			m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO )
		{
			return;
		}

		// The counter goes up even when no contribution is added below, so such an impulse still
		// dilutes the average.
		m_uNumImpulsos++;
		
		TVector2 AvanceCuerpo = new TVector2();
		float fSin, fCos;

		m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
		AvanceCuerpo.x = fCos;
		AvanceCuerpo.y = fSin;

		float DotProduct = (float) 0.0;

		// Gets a scalar from geom2d_project_point_on_line for the heading unit vector against the
		// line through the origin along the impulse.
		Geometry.geom2d_project_point_on_line(AvanceCuerpo.x, AvanceCuerpo.y, 0, 0, 
           	Impulso.VecImpulso.x, Impulso.VecImpulso.y, ref DotProduct);
		
		// Scalars of magnitude 0.09 or less are skipped so the division stays bounded; otherwise
		// heading/scalar is added, e.g. a scalar of 0.5 adds twice the heading unit vector.
		if (Math.Abs(DotProduct) > (float) 0.09)
		{
			m_Impulso.x += AvanceCuerpo.x/DotProduct;
			m_Impulso.y += AvanceCuerpo.y/DotProduct;
		}

		// Navigating, turning and key-controlled states keep their state and fold the impulse into
		// their own step; any other state switches to impulse-only motion.
		if( m_uEstado != (uint)TEstadoInterno.STIN_ENCARANDO_NAVEGAR &&
			m_uEstado != (uint)TEstadoInterno.STIN_NAVEGANDO &&
			m_uEstado != (uint)TEstadoInterno.STIN_GIRANDO &&
			m_uEstado != (uint)TEstadoInterno.STIN_KEYCONTROLLED )
		{
			SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
		}
	}

	/// <summary>
	/// Computes the impulse-only move into EstadoEstDin; the test for other bichos is skipped when
	/// this motor is already marked visited in the current pass.
	/// </summary>
	protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstadoEstDin)
	{
		bool bEsValida;
		CalculaDesplazamientoSoloImpulsos(EstadoEstDin);
		bEsValida = PosicionEnMapaEsLegal(EstadoEstDin);
		
		if (EstaVisitado())
        {
			return bEsValida;
        }
		return bEsValida && !OtrosBichosImpidenMoverme(EstadoEstDin);
	}

	// Específicos del zodiak
	public override void EstasEnSectorAutotransfer( TSector pSector ) 
	{
		// Passing null re-arms the one-shot autotransfer in ComprobacionesAutotransferirse.
		m_pSectorAutotransfer = pSector;
	}

    /// <summary>
    /// Copies the bicho's pose into both the candidate and the previous state and zeroes their
    /// velocities, then picks swimming or walking from the current sector.
    /// </summary>
    public override void PostInit()
    {
        if (IsOk())
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual.SetGrados(0);
            GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f );
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();

            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);

            if (m_pBicho.GetSector().EsTerrenoAcuatico())
            {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
            }
            else
            {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            }
        }
    }

	/// <summary>
	/// m_uEstado is assigned before the switch, so the SetVel(0) calls below see the new state and
	/// are not blocked by the dead check; flag 1 is raised for the moving states and lowered for
	/// the resting ones.
	/// </summary>
	public void SetEstado( TEstadoInterno Estado )
	{
		m_uEstado = (uint) Estado;
		switch( Estado )
		{
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags(1u);
                break;
            case TEstadoInterno.STIN_DETENIENDO:
                // DETENIENDO publishes completion at once, while the bicho may still be coasting
                // and turning down.
                m_fVelDeseada = 0;
                ActivaFlags(1u);
                SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
                m_bInercias = true;
                break;
            case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                ActivaFlags(1u);
                break;
            case TEstadoInterno.STIN_NAVEGANDO:
                ActivaFlags(1u);
                break;
            case TEstadoInterno.STIN_GIRANDO:
                ActivaFlags(1u);
                break;
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f );
                DesactivaFlags(1u);
                SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f );
                DesactivaFlags(1u);
                break;
            case TEstadoInterno.STIN_FALLADO:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f );
                m_VelAngActual = TAngulo.c_ZeroAng;
                DesactivaFlags(1u);
                SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
                break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                ActivaFlags(1u);
                // Inertia is off on entry; the impulse-only step turns it back on after its first
                // tick.
                m_bInercias = false;
                break;
            case TEstadoInterno.STIN_KEYCONTROLLED:
                ActivaFlags(1u);
                m_bInercias = true;
                break;
            // Pausing leaves the flags and the public state untouched.
            case TEstadoInterno.STIN_PAUSADO:
                break;
            default:
                break;
		}
	}

    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // A loaded motor gets the same sector criterion that Init assigns.
            m_pFCriterioSectorValido = CondicionesValidezSectoresZodiac;
        }
        return 0;
    }

    /// <summary>
    /// Reading and writing must visit the fields in exactly this order, since the order defines the
    /// saved format; on read, BorraVars first resets everything to defaults.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_uEstadoPausa = _pRW.savType(m_uEstadoPausa);

            m_bControlableTeclas = _pRW.savType(m_bControlableTeclas);
            m_bRunAceleradoTeclas = _pRW.savType(m_bRunAceleradoTeclas);
            m_bRunGiradoTeclas = _pRW.savType(m_bRunGiradoTeclas);
            m_bIniciativaMovimientoTeclas = _pRW.savType(m_bIniciativaMovimientoTeclas);
            m_bIniciativaMovimientoTeclasTurbo = _pRW.savType(m_bIniciativaMovimientoTeclasTurbo);
            m_bIniciativaAvanceTeclas = _pRW.savType(m_bIniciativaAvanceTeclas);
            m_bFalloPorChoqueConBicho = _pRW.savType(m_bFalloPorChoqueConBicho);
            m_bTeclaTurbo = _pRW.savType(m_bTeclaTurbo);

            m_bMarchaAtras = _pRW.savType(m_bMarchaAtras);

            m_EstadoEstaticoDinamico.Serialise(_pRW); // DE esta manera siempre serializamos los protegidos pues C# en público no lleva las clases nativas.
            m_AntiguoEstEstDin.Serialise(_pRW);
            
            m_AngDeseado              = _pRW.savType(m_AngDeseado);
            m_VelAngMax                = _pRW.savType(m_VelAngMax);
            m_VelAngDeseada            = _pRW.savType(m_VelAngDeseada);
            m_VelAngActual             = _pRW.savType(m_VelAngActual);
            m_AcelAngMax               = _pRW.savType(m_AcelAngMax);

            m_Destino                  = _pRW.savType(m_Destino);
            m_VecVelocidad             = _pRW.savType(m_VecVelocidad);

            m_fVelMax                  = _pRW.savType(m_fVelMax);
            m_fVelTeclasNormal         = _pRW.savType(m_fVelTeclasNormal);
            m_fVelTeclasTurbo          = _pRW.savType(m_fVelTeclasTurbo);
            m_fVelDeseada              = _pRW.savType(m_fVelDeseada);
            m_fAcelMax                 = _pRW.savType(m_fAcelMax);
            m_bInercias                = _pRW.savType(m_bInercias);
            m_Impulso                  = _pRW.savType(m_Impulso);
            m_uNumImpulsos             = _pRW.savType(m_uNumImpulsos);
            m_AntiguoImpulso           = _pRW.savType(m_AntiguoImpulso);
            m_Torque                   = _pRW.savType(m_Torque);
            
            m_VectorInicio             = _pRW.savType(m_VectorInicio);
            m_bComprobarPorVectorInicio = _pRW.savType(m_bComprobarPorVectorInicio);
            // The autotransfer sector is stored through savPtr rather than savType.
            m_pSectorAutotransfer  = _pRW.savPtr(m_pSectorAutotransfer);
            m_bPuedeAutotransferirse   = _pRW.savType(m_bPuedeAutotransferirse);
            
            MiSav(_pRW);
        }
        return 0;
    }

	/*

				  FUNCIONES MIEMBRO PRIVADAS

	*/

    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        pOtroBicho.GetVolColision();
        return OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
    }

	/// <summary>
	/// Reports no collision when either bicho has no sector, the other has no collision volume, or
	/// the two are on different maps; otherwise it tests this bicho's volume at the candidate pose
	/// against the other's volume at the given pose.
	/// </summary>
	public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
	{
		CVolColision VolColisionOtroBicho = pOtroBicho.GetVolColision();
        return pOtroBicho.GetSector() != null
            && m_pBicho.GetSector() != null
            && VolColisionOtroBicho != null
            && pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa()
            && CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(),
            EstEstDin.Posicion, EstEstDin.Ang,
            VolColisionOtroBicho, PosicionOtro, AnguloOtro);
	}

	/// <summary>
	/// A null candidate sector is always illegal; with a volume, the whole footprint is checked
	/// against the sector criterion, and without one only the candidate sector is.
	/// </summary>
	protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
	{	
		bool bEsLegal = false;

		if( EstEstDin.pSector != null )
		{
			CVolColision Vol = m_pBicho.GetVolColision();
			if( Vol != null )
			{
				// Se ignora la altura de los personajes porque no se va a meter por
				// debajo del mapa.
				bEsLegal = CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, EstEstDin.Posicion, EstEstDin.pSector, EstEstDin.Ang, 
				   CondicionesValidezSectoresZodiac, 1.0f, false);
			}
			else
			{
				bEsLegal = CondicionesValidezSectoresZodiac(EstEstDin.pSector);
			}
		}

		return bEsLegal;
	}

	/// <summary>
	/// Uses the same footprint test and arguments as PosicionEnMapaEsLegal.
	/// </summary>
	protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang)
	{
		return CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang, 
			CondicionesValidezSectoresZodiac, 1.0f, false);
	}
	
	protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico() { return m_EstadoEstaticoDinamico; }

	/// <summary>
	/// One-shot latch: entering sector S triggers one transfer and disarms, and the latch re-arms
	/// only after the stored sector goes back to null, so staying in S causes no repeats.
	/// </summary>
	private void ComprobacionesAutotransferirse()
	{
		if( m_bPuedeAutotransferirse )
		{
			if( m_pSectorAutotransfer != null )
			{
				AutotransferDesdeSector();
				m_bPuedeAutotransferirse = false;
			}
		}

		if( m_pSectorAutotransfer == null )
		{
			m_bPuedeAutotransferirse = true;
		}
	}

	private void AutotransferDesdeSector()
	{
		if( m_pSectorAutotransfer != null )
		{
			CAutoTransfers.TATInfo	pAutoT = Globals.g_pMundo.GetAutoTransferInfo(m_pSectorAutotransfer);

			if( pAutoT != null && pAutoT.GetSectorDestino() != null && pAutoT.AutoTransferVehiculos())
			{
				// The descriptor and heading are taken before the transfer, so the camera handler
				// gets the pre-transfer values.
				TDescriptorPosicion DP = m_pBicho.GetDescPos_INSTANCE();
				TAngulo Dir = m_pBicho.GetAngulo();

				m_pBicho.SetUltimoSectorAutoTransferPasado(m_pSectorAutotransfer);

				TAngulo AngPos = new TAngulo();
				// Keeps the heading relative to the portal, e.g. heading 30°, origin 0° and
				// destination 90° give 120°.
				AngPos.SetResta(m_pBicho.GetAngulo(), pAutoT.GetAnguloOrigen());
				m_EstadoEstaticoDinamico.Ang.SetSuma(AngPos, pAutoT.GetAnguloDestino());
				m_EstadoEstaticoDinamico.pSector = pAutoT.GetSectorDestino();
				m_EstadoEstaticoDinamico.Posicion = pAutoT.GetPosicionDestino();
		
				Transfer( m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion, 
					m_EstadoEstaticoDinamico.Ang, true, CBicho.TEstadoFisico.FST_NINGUNO );
				Misc.GestionaCamaraAlAutotransferir(m_pBicho, DP, Dir);
			}
		}
	}

	/// <summary>
	/// The sign of the returned speed gives the direction set by KeyAcelera or KeyFrena.
	/// </summary>
	private float GetVelDeseadaTeclas()
	{
		if( m_bIniciativaMovimientoTeclasTurbo )
        {
			return m_fVelTeclasTurbo;
        }
		return m_fVelTeclasNormal;
	}

	/// <summary>
	/// Applies a validated candidate to the bicho and advances the state machine; the transition
	/// checks use the candidate pose, before it is written to the bicho.
	/// </summary>
	private void ConfirmaEstaticoDinamico()
	{
		m_bFalloPorChoqueConBicho = false;
		switch( (TEstadoInterno) (int) m_uEstado )
		{
		case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
			// Reached when within UMBRAL_CERCANIA_GOTO of the destination or when the selected
			// passed-destination test says the destination is behind.
			if( GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < (UMBRAL_CERCANIA_GOTO* UMBRAL_CERCANIA_GOTO) || 
                (m_bComprobarPorVectorInicio && DestinoRebasadoZodiak(m_EstadoEstaticoDinamico.Posicion, m_Destino)) || 
               (!m_bComprobarPorVectorInicio && DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.GetPos())) )
           	{
                SetEstado(TEstadoInterno.STIN_DETENIENDO);
				
			}
			else if( m_bMarchaAtras )
            {
                TAngulo AngAuxiliar = new TAngulo();
                // In reverse the tail must face the target, so alignment is measured against the
                // desired angle plus 180°.
                AngAuxiliar.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);

                if( m_EstadoEstaticoDinamico.Ang.GetDistancia(AngAuxiliar).GetGrados() < UMBRAL_CERCANIA_ANGULO )
                {
                    SetEstado(TEstadoInterno.STIN_NAVEGANDO);
                }
            }
			else
            {
                if( m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).GetGrados() < UMBRAL_CERCANIA_ANGULO )
                {
                    SetEstado(TEstadoInterno.STIN_NAVEGANDO);
                }
            }

			// Both parts are applied even while still turning, because ENCARANDO_NAVEGAR also
			// produces a displacement.
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			break;
			
		case TEstadoInterno.STIN_NAVEGANDO:
			if( GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino) < (UMBRAL_CERCANIA_GOTO*UMBRAL_CERCANIA_GOTO) ||
                (m_bComprobarPorVectorInicio && DestinoRebasadoZodiak(m_EstadoEstaticoDinamico.Posicion, m_Destino)) || 
                (!m_bComprobarPorVectorInicio && DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.GetPos())) )
           	{
				SetEstado(TEstadoInterno.STIN_DETENIENDO);
			}
			ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			break;
			
		case TEstadoInterno.STIN_GIRANDO:
			if( m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO)) )
			{
				SetEstado(TEstadoInterno.STIN_DETENIENDO);
			}
			// Only the angle is written, so the bicho's position is left alone while turning in
			// place.
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			break;

		case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
			// The counter still holds this tick's impulses, because LimpiaImpulsos runs later in
			// Run, so a tick without pushes starts the stop.
			if( m_uNumImpulsos == 0 )
				SetEstado( TEstadoInterno.STIN_DETENIENDO );
			ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			m_bInercias = true;
			break;

		case TEstadoInterno.STIN_DETENIENDO:
			// Settles to idle once the speed is below 0.5 and GetGrados of the angular speed is
			// below 0.3.
			if( Math.Abs(GetVel()) < 0.5f )
            {
				if( GetVelAng().GetGrados() < 0.3f )
				{
					SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
					m_bInercias = false;
				}
			}
			ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			break;
			
		case TEstadoInterno.STIN_KEYCONTROLLED:
			ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
			break;
			
		// Idle, dead, paused, reached and failed states apply nothing.
		default:
			break;
		}
	}

	/// <summary>
	/// Caches the candidate angular speed as the current one and turns the bicho.
	/// </summary>
	protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
	{
        m_VelAngActual.CopyFrom(EstEstDin.VelAng);

		m_pBicho.SetAngulo(EstEstDin.Ang);
	}

	/// <summary>
	/// Caches the candidate velocity and moves the bicho to the candidate position and sector.
	/// </summary>
	protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
	{
		m_VecVelocidad = EstEstDin.VecVel;
		m_pBicho.SetPos(EstEstDin.Posicion);
		m_pBicho.SetSector(EstEstDin.pSector);
	}

	/// <summary>
	/// A rejected candidate can still be accepted as a wall slide when PuedeArrascarPared accepts
	/// it and it then passes the collision and map tests.
	/// </summary>
	private void AnulaEstaticoDinamico()
	{
		bool bPosicionInvalida = true;

		if( !m_bFalloPorChoqueConBicho && PuedeArrascarPared(m_EstadoEstaticoDinamico)
            && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)
            && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) )
		{
			bPosicionInvalida = false;
			ConfirmaEstaticoDinamico();
			ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
		}

		if( bPosicionInvalida )
		{
			// Commanded moves fail. Key control keeps control and only stops, holding its current
			// heading and dropping its spin, and the bicho stays where it was.
			switch( (TEstadoInterno) (int) m_uEstado )
			{
			case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
				SetEstado(TEstadoInterno.STIN_FALLADO);
				break;
				
			case TEstadoInterno.STIN_NAVEGANDO:
				SetEstado(TEstadoInterno.STIN_FALLADO);
				break;
				
			case TEstadoInterno.STIN_GIRANDO:
				SetEstado(TEstadoInterno.STIN_FALLADO);
				break;
				
			case TEstadoInterno.STIN_KEYCONTROLLED:
				m_AngDeseado.CopyFrom(m_pBicho.GetAngulo());
				GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
				GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f );
				m_VelAngActual = TAngulo.c_ZeroAng;
				break;
				
			default:
				SetEstado(TEstadoInterno.STIN_FALLADO);
				break;
			}
		}
	}

	protected override void KeyAcelera() 
	{
		if( m_bControlableTeclas )
		{
			// Entering key control is repeated on each press so that a later command cannot leave
			// the keys without effect.
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			
			// Ups, ¿turbo o no?
			m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
			if( m_bTeclaTurbo )
            {
                if( m_fVelTeclasTurbo < 0 )
                {
                    m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
                }
            }
			else if( m_fVelTeclasNormal < 0 )
            {
                m_fVelTeclasNormal = -m_fVelTeclasNormal;
            }
			m_bRunAceleradoTeclas = true;
		}
	}

	protected override void KeyFrena() 
	{
		if( m_bControlableTeclas )
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			
			// Drive backward: the same as KeyAcelera, but the active key speed is made negative.
			m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
			if( m_bTeclaTurbo )
            {
                if( m_fVelTeclasTurbo > 0 )
                {
                    m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
                }
            }
			else if( m_fVelTeclasNormal > 0 )
            {
                m_fVelTeclasNormal = -m_fVelTeclasNormal;
            }
			m_bRunAceleradoTeclas = true;
		}
	}

	protected override void KeyIzquierda() 
	{
		if( m_bControlableTeclas )
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			m_bRunGiradoTeclas = true;
			// Steering is mirrored while reversing: driving forward, left makes the desired
			// angular speed positive, e.g. 3° stays 3°, while in reverse it becomes -3°.
			if( m_bTeclaTurbo && m_fVelTeclasTurbo >= 0 || !m_bTeclaTurbo && m_fVelTeclasNormal >= 0 )
			{
				if( !m_VelAngDeseada.EsPositivo() )
                {
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
                }
			}
			else if( m_VelAngDeseada.EsPositivo() )
			{
				m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
			}
		}
	}

	protected override void KeyDerecha() 
	{
		if( m_bControlableTeclas )
		{
			SetEstado(TEstadoInterno.STIN_KEYCONTROLLED);
			m_bRunGiradoTeclas = true;
			// The mirror of KeyIzquierda: right makes it negative when driving forward and
			// positive in reverse.
			if( m_bTeclaTurbo && m_fVelTeclasTurbo >= 0 || !m_bTeclaTurbo && m_fVelTeclasNormal >= 0 )
			{
				if( m_VelAngDeseada.EsPositivo() )
				{
					m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
				}
			}
			else if( !m_VelAngDeseada.EsPositivo() )
			{
				m_VelAngDeseada.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
			}
		}
	}
	
	protected override void KeyTurbo()
	{
		m_bTeclaTurbo = true;
	}

	/// <summary>
	/// Picks the target heading: m_AngDeseado when turning in place, the bearing to the destination
	/// when driving forward, and the opposite bearing in reverse so the tail points at the target.
	/// </summary>
	private void CalculaGiro( TEstadoEstaticoDinamico EstEstDin )
	{
		TAngulo AngHaciaDestino = new TAngulo();

		if( m_uEstado == (uint)TEstadoInterno.STIN_GIRANDO )
		{
			AngHaciaDestino.CopyFrom(m_AngDeseado);
		}
		else if( !m_bMarchaAtras )
        {
            AngHaciaDestino.SetAtan2(m_Destino.y - m_pBicho.GetPos().y, m_Destino.x - m_pBicho.GetPos().x);
        }
		else
        {
            AngHaciaDestino.SetAtan2(m_pBicho.GetPos().y - m_Destino.y, m_pBicho.GetPos().x - m_Destino.x);
        }

		TAngulo AngDistancia = new TAngulo();
		AngDistancia.Set(m_pBicho.GetAngulo().GetDistancia(AngHaciaDestino));

		// Subtracts the current angular speed magnitude and one acceleration step from the
		// remaining angle, e.g. 10° left at 3° per tick with a 0.15° step leaves 6.85°, so turning
		// goes on.
		if( m_VelAngActual.EsPositivo() )
		{
			AngDistancia.SetResta(AngDistancia,m_VelAngActual);
		}
		else
		{
			AngDistancia.SetSuma(AngDistancia, m_VelAngActual);
		}
		AngDistancia.SetResta(AngDistancia, m_AcelAngMax);

		if( AngDistancia.EsPositivo() && !AngDistancia.EsZero() )
		{
			// While the current speed is more than 4° from the desired one, it moves by one
			// acceleration step in the shorter rotation direction.
			if( m_VelAngActual.GetDistancia(m_VelAngDeseada).GetGrados() > VELOCIDAD_ANGULAR_MAX_DEFECTO )
			{
				if( m_pBicho.GetAngulo().SentidoPositivoMasCercano(AngHaciaDestino) )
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
				// Otherwise it uses the desired magnitude, made positive and then negated when the
				// shorter way round is negative.
				EstEstDin.VelAng.CopyFrom(m_VelAngDeseada);
				if( !EstEstDin.VelAng.EsPositivo() )
				{
					EstEstDin.VelAng.SetNegate();
				}
				if( !m_pBicho.GetAngulo().SentidoPositivoMasCercano(AngHaciaDestino) && EstEstDin.VelAng.EsPositivo())
				{
					EstEstDin.VelAng.SetNegate();
				}
			}
			EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
		}
		else
		{
            // When the remaining angle is used up, the heading snaps to the target and the spin
            // stops, which avoids overshoot.
            EstEstDin.Ang.CopyFrom(AngHaciaDestino);
            EstEstDin.VelAng.Set(TAngulo.c_ZeroAng);
		}
	}

	/// <summary>
	/// Adds one acceleration step toward the destination side, with 180° taken off in reverse, then
	/// scales by 0.45, e.g. 2° plus 0.15° toward the positive side gives 0.9675°.
	/// </summary>
	private void CalculaGiroAlabeo( TEstadoEstaticoDinamico EstEstDin )
	{
        TAngulo AngHaciaDestino = new TAngulo();
		AngHaciaDestino.SetFromVector(m_Destino.x - m_pBicho.GetPos().x, m_Destino.y - m_pBicho.GetPos().y);
		TAngulo AngDistancia = new TAngulo();
		
		if( !m_bMarchaAtras )
        {
            AngDistancia.SetResta(AngHaciaDestino, m_pBicho.GetAngulo());
        }
		else
		{
			AngDistancia.SetResta(AngHaciaDestino, m_pBicho.GetAngulo());
			AngDistancia.SetResta(AngDistancia, TAngulo.c_180_Ang);
		}
		
		if( AngDistancia.EsPositivo() )
		{
			EstEstDin.VelAng.SetSuma(EstEstDin.VelAng, m_AcelAngMax);
		}
		else
		{
			EstEstDin.VelAng.SetResta(EstEstDin.VelAng, m_AcelAngMax);
		}
		EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * 0.45f);
		EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
	}

	/// <summary>
	/// Builds the navigating displacement, then the impulses and the inertia blend, then a
	/// position, sector and height for the candidate.
	/// </summary>
	private void CalculaDesplazamiento( TEstadoEstaticoDinamico EstEstDin )
	{
		TVector2 VectorHaciaDestino = new TVector2();
		VectorHaciaDestino.x = m_Destino.x - m_pBicho.GetPos().x;
		VectorHaciaDestino.y = m_Destino.y - m_pBicho.GetPos().y;

        float fSin, fCos;

		m_pBicho.GetAngulo().SinCos(out fSin, out fCos);

        float fModVelActual = GlobalMembers.Mod2Vector(m_VecVelocidad);

		// This branch runs only when the speed is below the desired one and the selected
		// passed-destination test holds; any other case takes the direct path below.
		if( fModVelActual < m_fVelDeseada*m_fVelDeseada &&
            (!m_bComprobarPorVectorInicio || DestinoRebasadoZodiak(m_EstadoEstaticoDinamico.Posicion, m_Destino)) &&
            (m_bComprobarPorVectorInicio || DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.GetPos())) )
		{
			TVector2 VectorDeceleracion = new TVector2();
			
			m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
			
			VectorDeceleracion.x = fCos * m_fAcelMax;
			VectorDeceleracion.y = fSin * m_fAcelMax;
			
			if( m_bMarchaAtras )
			{
				VectorDeceleracion.x = -VectorDeceleracion.x;
				VectorDeceleracion.y = -VectorDeceleracion.y;
			}
			
			TVector2 VectorVelocidadAnterior = new TVector2();
			// The previous velocity plus one acceleration step along the heading, reversed when
			// driving backward, is projected onto the line toward the destination, and the vector
			// to the destination is scaled by that scalar.
			VectorVelocidadAnterior.x = EstEstDin.VecVel.x + VectorDeceleracion.x;
			VectorVelocidadAnterior.y = EstEstDin.VecVel.y + VectorDeceleracion.y;
            float fLenAntigua = (float)0.0;
			
			Geometry.geom2d_project_point_on_line(VectorVelocidadAnterior.x, VectorVelocidadAnterior.y, 0, 0, 
                                        VectorHaciaDestino.x, VectorHaciaDestino.y, ref fLenAntigua);
			
			if( fLenAntigua > 0 )
			{
				GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VectorHaciaDestino, fLenAntigua);
			}
			else if( m_bMarchaAtras )
            {
                GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VectorHaciaDestino, -fLenAntigua);
            }
			else
            {
                GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);
            }
		}
		else
        {
			// Gives a velocity of length m_fVelDeseada aimed at the destination, e.g. (6,8) of
			// length 10 at speed 2 scales by 0.2 to (1.2,1.6); a negative speed points it away.
			float fStupidFixValue = m_fVelDeseada / GlobalMembers.ModVector(VectorHaciaDestino);
			GlobalMembers.ScaleVector(ref EstEstDin.VecVel, VectorHaciaDestino, fStupidFixValue);
		}
		
		if( m_uNumImpulsos > 0 )
        {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }
		// When called from Run, EstEstDin is m_EstadoEstaticoDinamico, so this blend changes the
		// velocity used for the position below.
		if( m_bInercias )
        {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }
 		EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
		// The sector is searched from the current position to the new one, and the height is taken
		// from the sector that is found.
		EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
		EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
	}

	/// <summary>
	/// The spin decays by FACTOR_INERCIA_ANGULAR; the linear velocity starts at zero, so any
	/// coasting comes only from impulses and the inertia blend with the last velocity.
	/// </summary>
	private void CalculaDesplazamientoDeteniendose( TEstadoEstaticoDinamico EstEstDin )
	{
		EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * FACTOR_INERCIA_ANGULAR);
		EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
		
		GlobalMembers.SetVector(ref EstEstDin.VecVel, 0.0f, 0.0f);
		if( m_uNumImpulsos > 0 )
        {
			DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }
		if( m_bInercias )
        {
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, 
				m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }
		EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
		EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
		EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
	}

	private void CalculaEstadoEstaticoDinamicoKeyControlled( TEstadoEstaticoDinamico EstEstDin )
	{
		if( m_bRunGiradoTeclas )
		{
			// With a steering key held, the angular speed steps by m_AcelAngMax toward the desired
			// value until it is within 4°, then takes that value; with no key, it decays by 0.75
			// each tick.
			if( m_VelAngActual.GetDistancia(m_VelAngDeseada).EsMayorQue(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO)) )
			{
				if( m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada) )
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
		else
		{
			EstEstDin.VelAng = TAngulo.MakeAnguloGrados(EstEstDin.VelAng.GetGrados() * FACTOR_INERCIA_ANGULAR);
		}
		EstEstDin.Ang.SetSuma(m_pBicho.GetAngulo(), EstEstDin.VelAng);
		
		if( m_bRunAceleradoTeclas )
		{
			TVector2 VectorDeceleracion = new TVector2();
            float fSin, fCos;
			m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
			// One acceleration step along the heading, reversed for negative key speed, is added
			// to the last velocity and clamped to the key speed, e.g. (3,0) plus (0.8,0) gives
			// length 3.8, which is scaled down to 3.2.
			VectorDeceleracion.x = fCos * m_fAcelMax;
			VectorDeceleracion.y = fSin * m_fAcelMax;
			
			if (GetVelDeseadaTeclas() < 0)
			{
				VectorDeceleracion.x = - VectorDeceleracion.x;
				VectorDeceleracion.y = - VectorDeceleracion.y;
			}
			
			TVector2 VectorVelocidadDeseada = new TVector2();
            GlobalMembers.AddVector(ref VectorVelocidadDeseada, m_VecVelocidad, VectorDeceleracion);

			float v = GlobalMembers.ModVector(VectorVelocidadDeseada);
			if (v > Math.Abs(GetVelDeseadaTeclas()))
            {
				GlobalMembers.ScaleVector(ref VectorVelocidadDeseada, VectorVelocidadDeseada, 
					Math.Abs(GetVelDeseadaTeclas()) / v);
            }
			
            float fStupidFixValue = 0.0f;

			m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
			// The result is projected onto the heading so the bicho moves only along where it
			// points, which removes sideways drift.
			Geometry.geom2d_project_point_on_line(VectorVelocidadDeseada.x, VectorVelocidadDeseada.y, 
                 0.0f, 0.0f, fCos, fSin, ref fStupidFixValue);

			EstEstDin.VecVel.x = fCos * fStupidFixValue;
			EstEstDin.VecVel.y = fSin * fStupidFixValue;
		}
		else
		{
			// With no drive key pressed, the velocity halves each tick, e.g. 2 to 1 to 0.5.
			GlobalMembers.ScaleVector(ref EstEstDin.VecVel, EstEstDin.VecVel, (float)0.5);
		}
		
		if( m_uNumImpulsos > 0 ) 
        {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

		if( m_bInercias )
        {
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, 
				m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }
		
 		EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
		EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
		EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
	}

	/// <summary>
	/// Adds the averaged impulse to the velocity the candidate already holds, without resetting it,
	/// then blends and places the candidate like the other steps.
	/// </summary>
	private void CalculaDesplazamientoSoloImpulsos( TEstadoEstaticoDinamico EstEstDin )
	{
		DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
		if( m_bInercias )
        {
			GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, 
				m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }
		EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
		EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
		EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec(m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector());
		EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
	}

	/// <summary>
	/// States not listed leave the candidate unchanged; ENCARANDO_NAVEGAR and NAVEGANDO compute
	/// both turn and displacement, and GIRANDO computes only the turn.
	/// </summary>
	protected virtual void CalculaNuevoEstadoEstaticoDinamico( TEstadoEstaticoDinamico EstEstDin )
	{
		switch( (TEstadoInterno) (int) m_uEstado )
        {
            case TEstadoInterno.STIN_ENCARANDO_NAVEGAR:
                CalculaGiro(EstEstDin);
                CalculaDesplazamiento(EstEstDin);
                break;
            case TEstadoInterno.STIN_NAVEGANDO:
                CalculaGiro(EstEstDin);
                CalculaDesplazamiento(EstEstDin);
                break;
            case TEstadoInterno.STIN_GIRANDO:
                CalculaGiro(EstEstDin);
                break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                CalculaDesplazamientoSoloImpulsos(EstEstDin);
                // Turns inertia on after the first impulse tick, since SetEstado turned it off on
                // entry.
                m_bInercias = true;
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

	/// <summary>
	/// A wall can be crossed only when the sector behind it meets the sector criterion and a move
	/// traced from the centroid of the candidate sector to that sector's centroid succeeds.
	/// </summary>
	protected override bool ParedAtravesable(TPared pPared)
	{
		TSector pSectorAux = pPared.GetOtroSector();
		TSector pFallo = null;
		return CondicionesValidezSectoresZodiac(pSectorAux) && 
			m_EstadoEstaticoDinamico.pSector.GetMapa().TraceLineMove(m_EstadoEstaticoDinamico.pSector.GetCentroide(), 
			pSectorAux.GetCentroide(), m_EstadoEstaticoDinamico.pSector, (float) 1.0, (float) 1.0, ref pFallo);
	}

	protected override void LimpiaImpulsos()
	{
		m_uNumImpulsos = 0;
		GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
		m_Torque = TAngulo.c_ZeroAng;
	}

	/// <summary>
	/// The destination is passed when the bearing from the destination to the new position is more
	/// than 90° from the bearing from the destination back to the start, e.g. start (0,0) and
	/// target (10,0): position (11,0) gives 0° against 180° and counts as passed, while (9,0) gives
	/// 180° against 180° and does not.
	/// </summary>
	private bool DestinoRebasadoZodiak(TVector3 NuevaPosicion, TVector3 Destino)
	{
		bool bRes = false;

		if( m_bComprobarPorVectorInicio )
		{
            TAngulo AngDirInicio = new TAngulo();
            TAngulo AngDirPunto = new TAngulo();
            TAngulo AngDistancia = new TAngulo();

			AngDirInicio.SetFromVector(-m_VectorInicio.x, -m_VectorInicio.y);
			AngDirPunto.SetFromVector(NuevaPosicion.x - Destino.x, NuevaPosicion.y - Destino.y);
			AngDistancia.Set(AngDirInicio.GetDistancia(AngDirPunto));
			bRes = AngDistancia.EsMayorQue(TAngulo.c_90_Ang);
		}
        
		return bRes;
	}

	/// <summary>
	/// Resets every field to its default and sets m_uEstado directly, so the flag and public-state
	/// effects of SetEstado do not run here.
	/// </summary>
	private void BorraVars()
	{
		m_uEstadoPausa					= 0;
		m_bControlableTeclas			= false;
		m_bIniciativaMovimientoTeclas	= false;
		m_bIniciativaMovimientoTeclasTurbo= false;
		m_bIniciativaAvanceTeclas		= false;
		m_bFalloPorChoqueConBicho		= false;
		m_bTeclaTurbo					= false;
		m_VelAngMax						= TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);
		m_AcelAngMax					= TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);
		GlobalMembers.SetVector(ref m_Destino, 0.0f, 0.0f, 0.0f);
		GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
		m_fVelMax						= VELOCIDAD_MAX_DEFECTO;
		m_fVelTeclasNormal				= 0;
		m_fVelTeclasTurbo				= 0;
		m_fVelDeseada					= 0;
		m_fAcelMax						= ACELERACION_MAX_DEFECTO;
		m_bInercias						= false;
		LimpiaImpulsos();
		GlobalMembers.SetVector(ref m_AntiguoImpulso, 0.0f, 0.0f);
		m_bComprobarPorVectorInicio		= false;
		m_pSectorAutotransfer			= null;
		m_bPuedeAutotransferirse			= true;
		m_uEstado						= (uint) TEstadoInterno.STIN_SIN_HACER_NADA;
		m_VelAngActual.SetGrados(0.0f);
		SetVelGiro(TAngulo.MakeAnguloGrados(3.0f));
		m_VectorInicio					= TVector3.Zero;
		m_AngDeseado					= TAngulo.MakeAnguloGrados(3.0f);
		m_bMarchaAtras					= false;
		m_bRunGiradoTeclas				= false;
		m_bRunAceleradoTeclas			= false;
		// The previous state is copied from the freshly cleared candidate so that both start
		// equal.
		BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
		m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
		m_fMaxSubida					= 1.0f;
		m_fMaxBajada					= 1.0f;
	}

	private void LiberaVars()
	{
		//no tenemos memoria dinámica que liberar
	}

	// el sector es valido si existe, es transitable, es terreno acuatico, está dentro del mapa y no es proximamente intransitable
    private static bool CondicionesValidezSectoresZodiac(TSector pSector)
    {
		// A null sector fails before any method is called on it; Init, MiSav,
		// PosicionEnMapaEsLegal, MotorCorrectoSobreSectores and ParedAtravesable all use this
		// test.
		return pSector != null && pSector.EsTransitable() && 
			pSector.EsTerrenoAcuatico() && !pSector.EstaFueraDelMapa() && 
			!pSector.EsProximamenteIntransitable();
    }

	/// <summary>
	/// Candidate pose and velocity for the current tick, shared by the calculators, the checks and
	/// the confirm or reject steps; m_AntiguoEstEstDin holds its copy from before the calculation.
	/// </summary>
	private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico(); 
	private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico(); 
}
