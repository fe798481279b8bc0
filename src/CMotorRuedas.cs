/*
 * Drives the position and heading of a wheeled CBicho one tick at a time. Init reads tuning values
 * from a CMsb, and commands (Goto, Gira, GotoRail, Transfer, the Key* handlers) set a target, a
 * desired speed and a state in m_uEstado. Each Run builds a tentative pose in
 * m_EstadoEstaticoDinamico according to that state, tests it against the map and against other
 * bichos, and then either writes it to the bicho (ConfirmaEstaticoDinamico) or rejects it, which
 * may scrape along a wall, play a collision sound or fail the command (AnulaEstaticoDinamico).
 * SetEstado applies each state's side effects on flags, velocities and the public state. Impulses
 * build up between ticks and are cleared at the end of every Run, and under super-turbo keys the
 * car can drift.
 */
using System;
using UnityEngine;

public class CMotorRuedas : CMotor
{
    /// <summary>
    /// Internal state machine, stored as a uint in m_uEstado and saved by Serialise, so reordering
    /// these members changes the meaning of saved values. SetEstado applies each state's side
    /// effects, and CalculaNuevoEstadoEstaticoDinamico, ConfirmaEstaticoDinamico and
    /// TengoIniciativaMovimiento switch on it.
    /// </summary>
    public enum TEstadoInterno
    {
        STIN_SIN_HACER_NADA,       // - El motor esta parado
        /// <summary>
        /// Most public commands test for this state first and do nothing while it is set.
        /// </summary>
        STIN_MUERTO,
        STIN_SOLO_SIENDO_IMPULSADO,
        STIN_DETENIENDO, 
        STIN_AVANZANDOYGIRANDO,    // - Se gira y se avanza
        STIN_AVANZANDO,            // - Se avanza
        STIN_KEYCONTROLLED,
        STIN_GIRANDO,
        STIN_PUNTOALCANZADO,
        STIN_PAUSADO,
        STIN_FALLADO               // - No se puede cumplir el objetivo
    };
    
    /// <summary>
    /// Drift direction used by AddDerrape. Serialise stores it as a byte, and Run resets it to
    /// ST_SIN_DERRAPAR whenever the steering inertia counter is zero.
    /// </summary>
    enum TEstadoDerrape
    {
        ST_SIN_DERRAPAR,
        ST_DERRAPANDO_IZQ,
        ST_DERRAPANDO_DER,
    };

    const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 4;          // Grados/Tick
    const float ACELERACION_ANGULAR_MAX_DEFECTO = 0.5f;       // Grados/Tick*Tick
    /// <summary>
    /// Angular tolerance shared by Goto, Gira and ConfirmaEstaticoDinamico. A heading within 2
    /// degrees of the target counts as reached.
    /// </summary>
    const float UMBRAL_CERCANIA_ANGULO = 2;                 // Grados
    const float VELOCIDAD_MAX_DEFECTO = 7;                  // Metros/Tick
    const float ACELERACION_MAX_DEFECTO = 0.1f;               // Metros/Tick*Tick
    /// <summary>
    /// Goto compares Dist2D2 against this value squared (2*2 = 4). The literal 4 in
    /// ConfirmaEstaticoDinamico and AddDerrape is the same 2 metre radius squared.
    /// </summary>
    const float UMBRAL_CERCANIA_GOTO = 2;                   // Metros
    /// <summary>
    /// Multiplied by the speed in metres per tick to give the most degrees the heading may change
    /// in one tick. At 7 m/tick and 0.5 that is 3.5 degrees.
    /// </summary>
    const float MANIOBRABILIDAD_DEFECTO = 0.5f;             // En Metros (Que tanto de maniobra tienes por cada metro recorrido)
    /// <summary>
    /// Blend factor passed to LerpVector when m_bInercias is set, mixing the newly computed
    /// velocity with the last confirmed one in m_VecVelocidad.
    /// </summary>
    const float FACTOR_INERCIA = 0.7f;
    /// <summary>
    /// Lateral slide spread over a drift. AddDerrape moves the position 80 / 12, about 6.67, per
    /// tick, scaled by the speed factor.
    /// </summary>
    const float TOTAL_DESPLAZAMIENTO_LATERAL = 80f;
    /// <summary>
    /// Starting value of the drift countdown m_nTimerDerrapando.
    /// </summary>
    const int MAX_TIMER_DERRAPANDO = 12;
    /// <summary>
    /// During a drift the tentative velocity is multiplied by 0.99 every tick.
    /// </summary>
    const float FRICCION_DURANTE_DERRAPE = 0.99f;

    /// <summary>
    /// m_nInerciaDeVolante is clamped to -8..8. Each steering key moves it by 2 and each Run moves
    /// it 1 back toward zero.
    /// </summary>
    const int MAX_INERCIA_DE_VOLANTE = 8;
    /// <summary>
    /// Multiplier on the steering counter that speeds up the drift countdown when steering against
    /// the drift.
    /// </summary>
    const int CONTROL_EN_EL_DERRAPE = 3;
    /// <summary>
    /// A drift starts only when the steering counter has magnitude 7 or more in the same direction
    /// as the turn.
    /// </summary>
    const int MIN_INERCIA_DE_VOLANTE_PARA_DERRAPAR = 7;
    /// <summary>
    /// Total rotation of a drift. AddDerrape applies 30 / 12 = 2.5 degrees per tick times the speed
    /// factor.
    /// </summary>
    const float TOTAL_ANGULO_DE_DERRAPE_GRADOS = 30f;
    
    //the max altura to require a ramp to go up or down
    const float MAX_SALTO_RUEDAS_SUBIDA = 15f;
    const float MAX_SALTO_RUEDAS_BAJADA = 20f;

    // ----------------------- Atributos Generales -------------------------------------

    private uint m_uEstado;            // Estado del motor
    /// <summary>
    /// Holds the state active when Pausa was called, so Despausa can restore it.
    /// </summary>
    private uint m_uEstadoPausa;       // Estado del motor Cuando fue pausado
    private bool m_bControlableTeclas; // True->Controlable por teclas
    /// <summary>
    /// Set by KeyAcelera and KeyFrena. CalculaNuevoEstadoEstaticoDinamico reads it to choose
    /// between driving and coasting, and Run then moves it into m_bIniciativaMovimientoTeclas and
    /// clears it. A key must therefore be sent every tick to keep accelerating.
    /// </summary>
    private bool m_bRunAceleradoTeclas;
    /// <summary>
    /// Set by KeyTurbo. Each Run in STIN_KEYCONTROLLED copies it into
    /// m_bIniciativaMovimientoTeclasTurbo and clears it.
    /// </summary>
    private bool m_bTeclaTurbo;
    private bool m_bTeclaSuperTurbo;
    /// <summary>
    /// Starts false in Goto and turns true once a confirmed tick is closer to m_Destino than the
    /// previous one. Until then a growing distance does not fail the move.
    /// </summary>
    private bool m_bYaAcercandose;     // Ya esta yendo hacia su destino
    private bool m_bIniciativaMovimientoTeclas;         // True->Pulsaron una Flecha
    private bool m_bIniciativaMovimientoTeclasTurbo;    // True->Pulsaron un Turbo
    private bool m_bIniciativaMovimientoTeclasSuperTurbo; // True->Pulsaron 2 turbos
    /// <summary>
    /// Cleared by ConfirmaEstaticoDinamico. While it is true, AnulaEstaticoDinamico skips wall
    /// scraping and goes to the frontal-collision branch.
    /// </summary>
    private bool m_bFalloPorChoqueConBicho;

    // ----------------------- Atributos Especificos -------------------------------------
    private float m_fDistanciaADestino_2; // El ^2 esta NO INCLUIDO.
    private float m_fManiobrabilidad;     // En Metros. Que tanto de maniobra tenemos por cada Metro recorrido.

    // --------------------- Atributos de estado estatico ---------------------
    private TAngulo m_AngDeseado;
    private TVector3 m_Destino;

    // --------------------- Atributos de estado dinamico ---------------------
    TVector2 m_VecVelocidad;

    // --------------------- Atributos de Movimiento Lineal ---------------------
    float m_fVelMax;
    float m_fVelTeclasNormal;
    float m_fVelTeclasTurbo;
    float m_fVelTeclasSuperTurbo;
    /// <summary>
    /// Signed commanded speed: negative means reversing. Goto flips its sign according to whether
    /// the destination lies ahead or behind.
    /// </summary>
    float m_fVelDeseada;
    float m_fAcelMax;
    bool m_bInercias;                         // True->Queremos movernos a inercias

    // --------------------- Atributos de Movimiento Angular ---------------------
    TAngulo m_VelAngMax;
    /// <summary>
    /// Angular speed set by SetVelGiro. CalculaGiro moves m_VelAngActual toward it by m_AcelAngMax
    /// per tick.
    /// </summary>
    TAngulo m_VelAngDeseada;
    TAngulo m_VelAngActual;
    TAngulo m_AcelAngMax;

    // --------------------- Atributos de Impulsos -------------------------------
    TVector2 m_Impulso;
    uint m_uNumImpulsos;               // Cuantos impulsos estan afectando este tick
    TVector2 m_AntiguoImpulso;
    TAngulo m_Torque;

    // -------- Atributos de Autotransferencias (Cambio de sector a sector) ------
    TSector m_pSectorAutotransfer;     // Es distinto a nulo si estamos en un sector autotransfer
    bool m_bPuedeAutotransferirse;      // Controla que no nos autotransferamos permanecientemente

    // ---------------------- Atributo para arrascar paredes ---------------------
    TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Snapshot of the tentative pose taken before each recalculation in Run and before Transfer
    /// overwrites it.
    /// </summary>
    TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();

    // ---------------------- Atributo para derrapar -----------------------------
    TEstadoDerrape m_nEstadoDerrape;
    /// <summary>
    /// Set in BegControl to 0.975 times the super-turbo speed. With a super-turbo speed of 10, a
    /// drift needs GetVel above 9.75.
    /// </summary>
    float m_fVelocidadMinimaParaDerrapar;
    int m_nTimerDerrapando;
    /// <summary>
    /// Signed steering counter: left keys push it negative and right keys push it positive. Run
    /// decays it toward zero and AddDerrape reads it to start, hold or shorten drifts.
    /// </summary>
    int m_nInerciaDeVolante;

    /// <summary>
    /// Returns 0 on success and 1 when base.Init fails, in which case variables are released and
    /// the base is ended.
    /// </summary>
    public override int Init( CMsb pMsb,
                              CBicho pBicho )
    {
        int iRetVal = 1;

        // End and BorraVars run first so re-initialising a live motor drops its previous state.
        // Every field, including the defaults below, starts from zero.
        End();
        BorraVars();

        if ( base.Init( pMsb, pBicho ) == 0 )
        {
            // Leemos los datos del motor caminar del pMsb y nos inicializamos
            CMsb pVel = pMsb.FindKey( "VELANGULARMAX" );

            // Each optional key falls back to its default constant when FindKey returns null. The
            // angular values are given in degrees and converted with MakeAnguloGrados.
            if ( pVel != null )
            {
                m_VelAngMax = TAngulo.MakeAnguloGrados( pVel.GetFloat() );
            }
            else
            {
                m_VelAngMax = TAngulo.MakeAnguloGrados( VELOCIDAD_ANGULAR_MAX_DEFECTO );
            }

            CMsb pAcel = pMsb.FindKey( "ACELANGULAR" );

            if ( pAcel != null )
            {
                m_AcelAngMax = TAngulo.MakeAnguloGrados( pAcel.GetFloat() );
            }
            else
            {
                m_AcelAngMax = TAngulo.MakeAnguloGrados( ACELERACION_ANGULAR_MAX_DEFECTO );
            }

            CMsb pVel2 = pMsb.FindKey( "VELMAX" );

            if ( pVel2 != null )
            {
                m_fVelMax = pVel2.GetFloat();                
            }
            else
            {
                m_fVelMax = VELOCIDAD_MAX_DEFECTO;
            }

            CMsb pAcel2 = pMsb.FindKey( "ACEL" );

            if ( pAcel2 != null )
            {
                m_fAcelMax = pAcel2.GetFloat();
            }
            else
            {
                m_fAcelMax = ACELERACION_MAX_DEFECTO;
            }

            CMsb pManiobra = pMsb.FindKey( "MANIOBRABILIDAD" );

            if ( pManiobra != null )
            {
                m_fManiobrabilidad = pManiobra.GetFloat();
            }
            else
            {
                m_fManiobrabilidad = MANIOBRABILIDAD_DEFECTO;
            }

            // El motor ya esta inicializado.
            m_pBicho.SetEstadoFisico( CBicho.TEstadoFisico.FST_ANDANDO );
            // Entering STIN_SIN_HACER_NADA through SetEstado also zeroes the commanded speed and
            // both velocity vectors.
            SetEstado( TEstadoInterno.STIN_SIN_HACER_NADA );
            m_uTipoMotor = 2;
            // Criterion the base uses to accept sectors. Serialise re-assigns it through MiSav
            // when reading.
            m_pFCriterioSectorValido = CondicionesValidezSectoresRuedas;            
            
            // Preloads the same sound identifier that AnulaEstaticoDinamico plays on wall and
            // frontal collisions.
            PrimSonidos.PreloadSonido( Base.STR2FLI( 'S', 'C', 'H', 'Z' ) );

            iRetVal = 0;
        }
        else // Error del motor base
        {
            LiberaVars();
            base.End();
        }

        return iRetVal;
    }


    /// <summary>
    /// Guarded by IsOk, so it only acts on an initialised motor.
    /// </summary>
    public override void End()
    {
        if ( IsOk() )
        {
            LiberaVars();
            base.End();
        }
    }


    /// <summary>
    /// One simulation tick. It decays the steering counter, handles autotransfers, computes a
    /// tentative pose, validates it twice against map and bichos, confirms or rejects it, clears
    /// impulses and finally runs the base.
    /// </summary>
    public override void Run()
    {
        // Steering inertia decays one unit per tick toward zero. For example, a counter at 8 with
        // no further steering input returns to 0 after 8 ticks.
        if(m_nInerciaDeVolante > 0)
        {
            m_nInerciaDeVolante--;
        }
        else if(m_nInerciaDeVolante < 0)
        {
            m_nInerciaDeVolante++;
        }

        // AddDerrape zeroes this counter when a drift begins, so the drift outlasts this check
        // only if a steering key has moved the counter off zero since then.
        if (m_nInerciaDeVolante == 0)
        {
            m_nEstadoDerrape = TEstadoDerrape.ST_SIN_DERRAPAR;
        }

        // Runs before the pose calculation so a transfer made here becomes the starting point of
        // this tick's movement.
        ComprobacionesAutotransferirse();

        // eventos a generar en la maquina de estados
        if ( !EstaActivo() && ( m_uNumImpulsos > 0 ) )
        {
            SetEstado( TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO );
        }

        // Hacemos los calculos
        if ( EstaActivo() )
        {
            // Guardamos el estado estatico y el estado dinamico actual.
            m_AntiguoEstEstDin.CopyFrom( m_EstadoEstaticoDinamico );
            
            // Establecemos el estado ficticio
            CalculaNuevoEstadoEstaticoDinamico( m_EstadoEstaticoDinamico );
            

            // Key flags are consumed after CalculaNuevoEstadoEstaticoDinamico has read them.
            // Accelerate, turbo and super-turbo inputs each last exactly one tick unless they are
            // sent again.
            if ( m_uEstado == (uint)TEstadoInterno.STIN_KEYCONTROLLED )
            {
                if ( m_bRunAceleradoTeclas )
                {
                    m_bRunAceleradoTeclas = false;
                    m_bIniciativaMovimientoTeclas = true;
                }
                else
                {
                    m_bIniciativaMovimientoTeclas = false;
                }

                m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
                m_bTeclaTurbo = false;

                m_bIniciativaMovimientoTeclasSuperTurbo = m_bTeclaSuperTurbo;
                m_bTeclaSuperTurbo = false;
            }

            // Inicializamos la comprobacion de la presencia en el mismo lugar de varios bichos
            CMotor.ResetVisitaMotores();

            // Si no estoy en la misma posicion que el bicho, me encaro
            // para comprobar el choque (por si los rieles me mandan al lado de una pared).
            if( GlobalMembers.Dist2Vector( m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetPos() ) > 0 )
            {
                TAngulo pAngHaciaNuevaPos = new TAngulo();

                pAngHaciaNuevaPos.SetFromVector( m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.GetPos().x,
                                                 m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.GetPos().y );

                CompruebaChoqueConLineasRoce( m_EstadoEstaticoDinamico, pAngHaciaNuevaPos, ref m_AngDeseado );
            }

            // Comprobamos estado bicho-mapa y bicho-bicho
            if ( PosicionEnMapaEsLegal( m_EstadoEstaticoDinamico ) )
            {   // Bicho-mapa es legal
                if( !OtrosBichosImpidenMoverme( m_EstadoEstaticoDinamico ) )
                {   // No he chocado con nadie
                    // Volvemos a encararnos y comprobar el choque con la posicion corregida
                    if( GlobalMembers.Dist2Vector( m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetPos() ) > 0 )
                    {
                        TAngulo pAngHaciaPosCorregida = new TAngulo();

                        pAngHaciaPosCorregida.SetFromVector( m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.GetPos().x,
                                                             m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.GetPos().y );

                        CompruebaChoqueConLineasRoce( m_EstadoEstaticoDinamico, pAngHaciaPosCorregida, ref m_AngDeseado );
                    }

                    if ( PosicionEnMapaEsLegal( m_EstadoEstaticoDinamico ) &&
                         !OtrosBichosImpidenMoverme( m_EstadoEstaticoDinamico ) )
                    {
                        ConfirmaEstaticoDinamico();
                    }
                    else
                    {
                        AnulaEstaticoDinamico();
                    }
                }
                else
                {   // Me voy a otra coordenada y doy por chocado (bloqueando si chocan)
                    AnulaEstaticoDinamico();
                }
            }
            else
            {   // Bicho-mapa es ilegal
                AnulaEstaticoDinamico();
            }
        }

        // Impulses are cleared every tick whether or not the motor is active, so a continuous push
        // needs RecibeImpulso to be called every tick.
        LimpiaImpulsos();


        base.Run();
    }

    /// <summary>
    /// Ignored while dead. The sign is meaningful, since a negative speed drives backward in
    /// CalculaDesplazamiento.
    /// </summary>
    public override void SetVel( float fVel )
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            m_fVelDeseada = fVel;
        }
    }

    /// <summary>
    /// Targets within 2 metres finish at once with ST_CUMPLIDO. Otherwise it picks forward or
    /// reverse motion, then either turns while advancing or snaps the heading and advances
    /// straight.
    /// </summary>
    public override void Goto( TVector3 pos )
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            float fDist2D2 = DefsMotores.Dist2D2( m_pBicho.GetPos(), pos );

            // Squared distances are compared to avoid a square root: a target 1.5 m away gives
            // 2.25, which is not above 4, so it counts as already reached.
            if ( fDist2D2 > UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO )
            {
                m_Destino = pos;

                // -- Comprobamos que nos tenemos que iniciar hacia delante o hacia atras --
                TAngulo AngSiguiente = new TAngulo();
                AngSiguiente.SetAtan2( m_Destino.y - m_pBicho.GetPos().y,
                                       m_Destino.x - m_pBicho.GetPos().x );

                TAngulo AngAct = new TAngulo();
                AngAct.SetResta( m_pBicho.GetAngulo(), AngSiguiente );

                // A heading difference outside -90..90 degrees means the target is behind, so the
                // speed is made negative to reverse toward it. For example, facing 0 with the
                // target at 180 gives reverse. Only the sign of the current m_fVelDeseada is
                // changed, so a desired speed of zero stays zero and SetVel must come first.
                if ( AngAct.GetGrados() >  90 || 
                     AngAct.GetGrados() < -90 )
                {
                    if ( m_fVelDeseada > 0 )
                    {
                        m_fVelDeseada = -m_fVelDeseada;
                    }
                }
                else
                {
                    if ( m_fVelDeseada < 0 )
                    {
                        m_fVelDeseada = -m_fVelDeseada;
                    }
                }

                TAngulo MiAng1 = m_pBicho.GetAngulo();
                TAngulo MiAng2 = MiAng1.GetDistancia( AngSiguiente );

                // More than 2 degrees off means the car turns as it moves. The approach flag
                // resets, and the current squared distance becomes the baseline that
                // ConfirmaEstaticoDinamico compares against.
                if ( MiAng2.EsMayorQue( TAngulo.MakeAnguloGrados( UMBRAL_CERCANIA_ANGULO ) ) )
                {
                    m_AngDeseado.CopyFrom( AngSiguiente );
                    m_bYaAcercandose = false;

                    m_fDistanciaADestino_2 = DefsMotores.Dist2D2( m_pBicho.GetPos(), m_Destino );

                    SetEstado( TEstadoInterno.STIN_AVANZANDOYGIRANDO );
                }
                else // Ya estamos encarados hacia donde queremos avanzar.
                {
                    // Close enough: the tentative angle is set to the exact heading with no
                    // angular speed and confirmed at once, so the bicho's heading jumps by at most
                    // 2 degrees.
                    m_EstadoEstaticoDinamico.Ang.Set( AngSiguiente );
                    m_EstadoEstaticoDinamico.VelAng.SetZero();

                    ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );

                    SetEstado( TEstadoInterno.STIN_AVANZANDO );
                }

                SetEstadoPublico( TEstado.ST_EJECUTANDO );
            }
            else
            {
                SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );

                SetEstadoPublico( TEstado.ST_CUMPLIDO );
            }
        }
    }


    // Se mueve a pos con angulo Ang SI Y SOLO SI no se sobreponen bichos.
    public virtual void GotoRail( TVector3 pos,
                                   TAngulo Angulo )
    {
        // The tentative state is filled directly from pos, with the velocity set to the
        // displacement from the current position. Only other bichos are checked here, not map
        // legality.
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            // Rellenamos nuestro estado ficticio
            m_EstadoEstaticoDinamico.Posicion = pos;
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(), pos, m_pBicho.GetSector() );
            m_EstadoEstaticoDinamico.Ang.CopyFrom( Angulo );
            m_EstadoEstaticoDinamico.VecVel.x = pos.x - m_pBicho.GetPos().x;
            m_EstadoEstaticoDinamico.VecVel.y = pos.y - m_pBicho.GetPos().y;

            if( !OtrosBichosImpidenMoverme( m_EstadoEstaticoDinamico ) )
            {                
                // On success both linear and angular parts are written to the bicho and the
                // command is reported as reached. On failure STIN_FALLADO zeroes the velocities
                // and reports ST_FALLADO.
                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );
                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
               
                SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );
                SetEstadoPublico( TEstado.ST_CUMPLIDO );
            }
            else
            {
                SetEstado( TEstadoInterno.STIN_FALLADO );
            }
        }
    }

    /// <summary>
    /// Zeroes the velocity, goes idle and reports the command as fulfilled.
    /// </summary>
    public override void Para()
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
            SetEstado( TEstadoInterno.STIN_SIN_HACER_NADA );

            SetEstadoPublico( TEstado.ST_CUMPLIDO );
        }
    }

    // -------------- Funciones de Funcionalidad del VEHICULO --------------

    public override void GotoVehiculo( TVector3 Pos, float fVel, bool bMovimientoFluido = false )
    {
        // SetVel must run before Goto, because Goto only flips the sign of the already stored
        // desired speed.
        SetVel( fVel );
        Goto( Pos );
        // ahora mismo no se usa bMovimientoFluido
    }


    /// <summary>
    /// Moves the bicho to a new sector, position and angle. When bChequeaFisica is true the map and
    /// other bichos are checked first. Returns true only when the move was applied and false when
    /// dead or blocked.
    /// </summary>
    public override bool Transfer( TSector pSector,
                                   TVector3 Pos,
                                   TAngulo Ang,
                                   bool bChequeaFisica = true, 
                                   CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO )
    {
        bool bRetVal = false;

        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            // Rellenamos nuestro estado ficticio
            m_AntiguoEstEstDin.CopyFrom( m_EstadoEstaticoDinamico );
            m_EstadoEstaticoDinamico.Posicion = Pos;
            m_EstadoEstaticoDinamico.pSector = pSector;
            m_EstadoEstaticoDinamico.Ang.CopyFrom( Ang );

            if( !bChequeaFisica || (PosicionEnMapaEsLegal( m_EstadoEstaticoDinamico ) 
                                    && !OtrosBichosImpidenTeleportarme( m_EstadoEstaticoDinamico )))
            {
                // STIN_PUNTOALCANZADO zeroes the velocities before the bicho itself is moved.
                SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );
                m_pBicho.Transfer( Pos, pSector, Ang );
                bRetVal = true;
            }
            else
            {
                // On rejection the tentative pose keeps the refused destination, and STIN_FALLADO
                // reports ST_FALLADO.
                SetEstado( TEstadoInterno.STIN_FALLADO );
                bRetVal = false;
            }
        }

        return bRetVal;
    }

    public override bool Teleport( TSector pSector,
                                   TVector3 Pos,
                                   TAngulo Ang,
                                   bool b = true )
    {
        // Same as Transfer with the physics check flag passed through, and the destination
        // physical state left at its default.
        return Transfer( pSector, Pos, Ang, b);
    }

    public override void SetVelGiro( TAngulo VelAng )
    {
        // Not guarded by the dead state, so it applies in any state.
        m_VelAngDeseada.CopyFrom( VelAng );
    }

    public override void Gira( TAngulo Ang )
    {
        // Within 2 degrees the turn is reported done at once. Otherwise the tentative sector and
        // position are pinned to the bicho's current ones, because CalculaGiro only updates the
        // angle.
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            TAngulo AngFalta = m_pBicho.GetAngulo();

            AngFalta = AngFalta.GetDistancia( Ang );

            if ( AngFalta.EsMenorQue( TAngulo.MakeAnguloGrados( UMBRAL_CERCANIA_ANGULO ) ) )
            {
                SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );

                SetEstadoPublico( TEstado.ST_CUMPLIDO );
            }
            else
            {
                m_AngDeseado.CopyFrom( Ang );
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
                SetEstado( TEstadoInterno.STIN_GIRANDO );
                SetEstadoPublico( TEstado.ST_EJECUTANDO );
            }
        }
    }

    /// <summary>
    /// Succeeds only when BegControlTeclas does. It then stores the three key speeds, aligns the
    /// desired heading with the current one, enables inertia and enters STIN_KEYCONTROLLED.
    /// </summary>
    public override bool BegControl( TAngulo VelGiro, 
                                      float fVelNormal, 
                                      float fVelTurbo, 
                                      float fVelSuperTurbo,
                                      float fVelMarchaAtras = 0 )
    {
        bool bRetVal = false;

        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            bRetVal = BegControlTeclas();

            if ( bRetVal == true )
            {
                SetVelGiro( VelGiro );
                m_bRunAceleradoTeclas = false;
                m_bTeclaTurbo = false;
                m_bTeclaSuperTurbo = false;
                m_fVelTeclasNormal = fVelNormal;
                m_fVelTeclasTurbo = fVelTurbo;
                m_fVelTeclasSuperTurbo = fVelSuperTurbo;
                m_AngDeseado.CopyFrom( m_pBicho.GetAngulo() );
                m_bControlableTeclas = true;
                m_bInercias = true;                
                SetEstado( TEstadoInterno.STIN_KEYCONTROLLED );

                // Drifting needs at least 97.5% of the super-turbo speed. With fVelSuperTurbo = 8
                // the threshold is 7.8.
                m_fVelocidadMinimaParaDerrapar = 0.975f * fVelSuperTurbo;
                
            }
        }

        return bRetVal;
    }


    public override bool EndControl()
    {
        bool bRetVal = false;

        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            // m_uEstado is left unchanged, so the motor stays in STIN_KEYCONTROLLED until another
            // command sets a new state.
            bRetVal = base.EndControl();
            m_bControlableTeclas = false;
        }

        return bRetVal;
    }

    public override void Pausa()
    {
        // Skips the save when already paused, so a repeated Pausa does not overwrite the stored
        // state with STIN_PAUSADO.
        if ( ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO ) &&
             ( m_uEstado != (uint)TEstadoInterno.STIN_PAUSADO ) )
        {
            m_uEstadoPausa = m_uEstado;
            SetEstado( TEstadoInterno.STIN_PAUSADO );
        }
    }

    public override void Despausa()
    {
        if ( ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO ) &&
             ( m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO ) )
        {
            // The state is written directly instead of through SetEstado, so the flag and velocity
            // side effects of the restored state are not applied again.
            m_uEstado = m_uEstadoPausa;
        }
    }

    /// <summary>
    /// Like Para, but it reports ST_SIN_HACER_NADA instead of ST_CUMPLIDO.
    /// </summary>
    public override void BorraFisica()
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
            SetEstado( TEstadoInterno.STIN_SIN_HACER_NADA );

            SetEstadoPublico( TEstado.ST_SIN_HACER_NADA );
        }
    }

    public override void Muerete()
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            // Flag 2 is raised before entering STIN_MUERTO, and that state lowers flag 1 in
            // SetEstado.
            ActivaFlags( 2 );
            SetEstado( TEstadoInterno.STIN_MUERTO );

            SetEstadoPublico( TEstado.ST_CUMPLIDO );

            SetEstadoPublico( TEstado.ST_CUMPLIDO );
        }
    }

    public override void EresEmpujado( CBicho pEmpujador, float fFuerza )
    {
        if ( m_uEstado != (uint)TEstadoInterno.STIN_MUERTO )
        {
            TVector2 VecFuerza = new TVector2();
            float fDif1 = 0, fDif2 = 0;

            // SinCos yields sine then cosine, so the force lies along the pusher's facing. A
            // pusher at 90 degrees with fFuerza 5 gives (0, 5).
            pEmpujador.GetAngulo().SinCos( out fDif1, out fDif2 );
            VecFuerza.x = fDif2 * fFuerza;
            VecFuerza.y = fDif1 * fFuerza;

            TImpulso Impulso = new TImpulso();
            Impulso.Init( pEmpujador, pEmpujador.GetPos(), VecFuerza );

            RecibeImpulso( Impulso );
        }
    }

    // Funciones que retornan velocidades
    public override float GetVel()
    {
        // Magnitude of the last confirmed velocity, not of the tentative one.
        return GlobalMembers.ModVector( m_VecVelocidad );
    }

    public override TVector2 GetVecVel()
    {
        return( m_VecVelocidad );
    }

    /// <summary>
    /// Desired speed laid along the current heading, so a negative desired speed gives a vector
    /// pointing backward.
    /// </summary>
    public override TVector2 GetVecVelDeseada()
    {
        float fVelMod = GetVelDeseada();
        float fDif1 = 0, fDif2 = 0;
        m_pBicho.GetAngulo().SinCos( out fDif1, out fDif2 );

        TVector2 Ret = new TVector2();
        Ret.x = fVelMod * fDif2;
        Ret.y = fVelMod * fDif1;

        return( Ret );
    }

    public override float GetVelDeseada()
    {
        float fRetVal;
        // Under key control the speed is nonzero only on ticks where Run recorded an accelerate or
        // brake key. The key speeds are then chosen by GetVelDeseadaTeclas.
        if ( m_uEstado != (uint)TEstadoInterno.STIN_KEYCONTROLLED )
        {
            fRetVal = m_fVelDeseada;
        }
        else
        {
            // Si nos han pedido Velocidad con las teclas pero no hay iniciativa retornamos 0
            if ( !m_bIniciativaMovimientoTeclas )
            {
                fRetVal = 0;
            }
            else
            {
                fRetVal = GetVelDeseadaTeclas();
            }
        }

        return( fRetVal );
    }

    public override float GetVelMax()
    {
        return( m_fVelMax );
    }

    public override float GetAcel()
    {
        return( m_fAcelMax );
    }

    // Funciones que retornan info
    public override bool TengoIniciativaMovimiento()
    {
        // Defaults to true, which covers STIN_AVANZANDOYGIRANDO, STIN_AVANZANDO, STIN_GIRANDO and
        // any value outside the enum.
        bool b = true;

        switch ( (TEstadoInterno)m_uEstado )
        {
            case TEstadoInterno.STIN_SIN_HACER_NADA:
            case TEstadoInterno.STIN_MUERTO:
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
            case TEstadoInterno.STIN_DETENIENDO:
            case TEstadoInterno.STIN_PUNTOALCANZADO:
            case TEstadoInterno.STIN_PAUSADO:
            case TEstadoInterno.STIN_FALLADO:
                b = false;
                break;

            case TEstadoInterno.STIN_KEYCONTROLLED:
                b = m_bIniciativaMovimientoTeclas;
                break;
        }

        return( b );
    }

    public override TAngulo GetAngDeseado()
    {
        return( m_AngDeseado );
    }

    public override TAngulo GetVelAng()
    {
        return( m_VelAngActual );
    }

    public override TAngulo GetVelAngDeseada()
    {
        return( m_VelAngDeseada );
    }

    public override bool EstaPausado()
    {
        return( ( m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO ) );
    }


    public override void RecibeImpulso( TImpulso Impulso )
    {
        // Each call counts as one impulse for this tick, even when it adds nothing to m_Impulso.
        m_uNumImpulsos++;

        TVector2 VecMiDireccion = new TVector2();
        // SinCos fills y with the sine and x with the cosine, giving the bicho's facing direction.
        m_pBicho.GetAngulo().SinCos( out VecMiDireccion.y, out VecMiDireccion.x );
        float Dist = 0;

        Geometry.geom2d_project_point_on_line( VecMiDireccion.x, VecMiDireccion.y, 0f, 0f,
                                    Impulso.VecImpulso.x, 
                                    Impulso.VecImpulso.y, ref Dist);

        // Dist comes from geom2d_project_point_on_line using the facing vector and the impulse
        // vector. Only when its magnitude exceeds 0.09 is the facing vector divided by Dist added,
        // so the push always lies along the bicho's own axis, forward or backward by Dist's sign.
        // For example, Dist 0.5 adds twice the facing vector, and small values add nothing.
        if( Math.Abs( Dist) > 0.09f )
        {
            m_Impulso.x += VecMiDireccion.x / Dist;
            m_Impulso.y += VecMiDireccion.y / Dist;
        }

        // Inertia is switched off while being pushed, and SetEstado for the impulse state also
        // clears it.
        m_bInercias = false;

        SetEstado( TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO );
    }

    protected override bool ImpulsoAsumible( TEstadoEstaticoDinamico EstadoEstDin )
    {
        // Computes the impulse-only displacement into the given state. Legal and unblocked
        // positions are accepted, and an illegal position is accepted only if the wall can be
        // scraped. A legal position blocked by bichos is refused without trying to scrape.
        CalculaDesplazamientoSoloImpulsos( EstadoEstDin );

        bool bRetVal = PosicionEnMapaEsLegal( EstadoEstDin );
        return( ( bRetVal && !OtrosBichosImpidenMoverme( EstadoEstDin ) ) ||
              ( !bRetVal && PuedeArrascarPared( EstadoEstDin ) ) );
    }

    protected override void LimpiaImpulsos()
    {
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector( ref m_Impulso, 0, 0 );
        m_Torque = TAngulo.c_ZeroAng;
    }

    public override void EstasEnSectorAutotransfer( TSector pSector )
    {
        // A null argument marks that the bicho has left autotransfer sectors, which re-arms
        // ComprobacionesAutotransferirse.
        m_pSectorAutotransfer = pSector;
    }

    public override void PostInit()
    {
        // Syncs the tentative pose and its snapshot with the bicho's real pose and clears all
        // motion, so the first Run starts from where the bicho actually is.
        if ( IsOk() )
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom( m_pBicho.GetAngulo() );
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual.SetGrados( 0 );
            GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0, 0 );
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_AntiguoEstEstDin.CopyFrom( m_EstadoEstaticoDinamico );
        }
    }

    //-------------------- Funciones propias de CMotorRuedas --------------------

    public void SetEstado( TEstadoInterno Estado )
    {
        // The state is stored before the side effects run. SetVel(0) below therefore sees the new
        // state and is refused only when entering STIN_MUERTO, which does not call it.
        m_uEstado = (uint)Estado;

        switch ( Estado )
        {
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags( 1 );
                break;

            // The moving, impulse and key-control states raise flag 1. The stopped, reached,
            // failed and dead states lower it, and STIN_DETENIENDO and STIN_PAUSADO leave it as it
            // is.
            case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
                ActivaFlags( 1 );
                break;

            case TEstadoInterno.STIN_AVANZANDO:
                ActivaFlags( 1 );
                break;

            case TEstadoInterno.STIN_GIRANDO:
                ActivaFlags( 1 );
                break;

            // Reaching a target zeroes the commanded speed, the confirmed velocity and the
            // tentative velocity. A Confirma call made later in the same tick therefore stores a
            // zero velocity.
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                SetVel( 0 );
                GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0, 0 );                
                DesactivaFlags( 1 );

                SetEstadoPublico( TEstado.ST_CUMPLIDO );
                break;

            case TEstadoInterno.STIN_SIN_HACER_NADA:
                SetVel( 0 );
                GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0, 0 );
                DesactivaFlags( 1 );
                break;

            case TEstadoInterno.STIN_FALLADO:
                SetVel( 0 );
                GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
                GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0, 0 );               
                DesactivaFlags( 1 );

                SetEstadoPublico( TEstado.ST_FALLADO );
                break;

            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                ActivaFlags( 1 );
                // Inertia is turned off while only impulses drive the motion.
                // ConfirmaEstaticoDinamico turns it back on after each confirmed impulse tick.
                m_bInercias = false;
                break;

            case TEstadoInterno.STIN_KEYCONTROLLED:
                ActivaFlags( 1 );
                break;

            case TEstadoInterno.STIN_DETENIENDO:
                break;

            case TEstadoInterno.STIN_PAUSADO:
                break;
        }
    }

    int MiSav( ISavRW _pRW )
    {
        // The sector criterion is a method reference rather than saved data, so it is re-attached
        // after loading.
        if( _pRW.IsReading() )
        {
            m_pFCriterioSectorValido = CondicionesValidezSectoresRuedas;            
        }

        return( 0 );
    }

    public override int Serialise( ISavRW _pRW )
    {
        // Clearing before the base reads means any field the stream does not overwrite starts from
        // its reset value.
        if ( _pRW.IsReading() )
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if ( IsOk() )
            {
                // Reading and writing both go through this same sequence, so the order of these
                // calls defines the save format and must stay identical in both directions.
                m_uEstado = _pRW.savType( m_uEstado );
                m_uEstadoPausa = _pRW.savType( m_uEstadoPausa );

                m_bControlableTeclas = _pRW.savType( m_bControlableTeclas );
                m_bRunAceleradoTeclas = _pRW.savType( m_bRunAceleradoTeclas );
                m_bTeclaTurbo = _pRW.savType( m_bTeclaTurbo );
                m_bTeclaSuperTurbo = _pRW.savType( m_bTeclaSuperTurbo );
                m_bYaAcercandose = _pRW.savType( m_bYaAcercandose );
                m_bIniciativaMovimientoTeclas = _pRW.savType( m_bIniciativaMovimientoTeclas );
                m_bIniciativaMovimientoTeclasTurbo = _pRW.savType( m_bIniciativaMovimientoTeclasTurbo );
                m_bIniciativaMovimientoTeclasSuperTurbo = _pRW.savType( m_bIniciativaMovimientoTeclasSuperTurbo );
                m_bFalloPorChoqueConBicho = _pRW.savType( m_bFalloPorChoqueConBicho );
                m_fDistanciaADestino_2 = _pRW.savType( m_fDistanciaADestino_2 );
                m_fManiobrabilidad = _pRW.savType( m_fManiobrabilidad );

                m_EstadoEstaticoDinamico.Serialise( _pRW );
                m_AntiguoEstEstDin.Serialise( _pRW );

                m_AngDeseado = _pRW.savType( m_AngDeseado );
                m_VelAngMax = _pRW.savType( m_VelAngMax );
                m_VelAngDeseada = _pRW.savType( m_VelAngDeseada );
                m_VelAngActual = _pRW.savType( m_VelAngActual );
                m_AcelAngMax = _pRW.savType( m_AcelAngMax );
                m_Destino = _pRW.savType( m_Destino );
                m_VecVelocidad = _pRW.savType( m_VecVelocidad );
                m_fVelMax = _pRW.savType( m_fVelMax );
                m_fVelTeclasNormal = _pRW.savType( m_fVelTeclasNormal );
                m_fVelTeclasTurbo = _pRW.savType( m_fVelTeclasTurbo );
                m_fVelTeclasSuperTurbo = _pRW.savType( m_fVelTeclasSuperTurbo );
                m_fVelDeseada = _pRW.savType( m_fVelDeseada );
                m_fAcelMax = _pRW.savType( m_fAcelMax );
                m_bInercias = _pRW.savType( m_bInercias );

                m_Impulso = _pRW.savType( m_Impulso );
                m_uNumImpulsos = _pRW.savType( m_uNumImpulsos );
                m_AntiguoImpulso = _pRW.savType( m_AntiguoImpulso );
                m_Torque = _pRW.savType( m_Torque );

                m_pSectorAutotransfer = _pRW.savPtr( m_pSectorAutotransfer );
                m_bPuedeAutotransferirse = _pRW.savType( m_bPuedeAutotransferirse );

                // The drift enum is converted through a byte for storage and cast back on load.
                m_nEstadoDerrape = (TEstadoDerrape) _pRW.savType( (byte)m_nEstadoDerrape );
                m_fVelocidadMinimaParaDerrapar = _pRW.savType( m_fVelocidadMinimaParaDerrapar );
                m_nTimerDerrapando = _pRW.savType( m_nTimerDerrapando );
                m_nInerciaDeVolante = _pRW.savType( m_nInerciaDeVolante );

            MiSav(_pRW);
        }

        return( 0 );
    }
    
        /// <summary>
        /// Tests the other bicho at its current position and angle.
        /// </summary>
        protected override bool BichoImpideMoverme( TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho )
    {
        CVolColision pVol = pOtroBicho.GetVolColision();
        return OtroBichoColisionaMiMovimiento( EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo() );
    }


    public override bool OtroBichoColisionaMiMovimiento( TEstadoEstaticoDinamico EstEstDin,
                                                         CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro )
    {
        CVolColision pCol = pOtroBicho.GetVolColision();

        // A collision counts only when the other bicho has a sector, has a collision volume and
        // shares this bicho's map. Then the two volumes are intersected, with this bicho at its
        // tentative pose.
        return  pOtroBicho.GetSector() != null &&   // Comprobamos que el otro bicho pertenece a un mapa
                pCol != null &&                     // para que tenga volumen colisionable.
                pOtroBicho.GetSector().GetMapa() == m_pBicho.GetSector().GetMapa() &&   // El otro bicho y el receptor deben estar en el mismo mapa, tambien.
                CVolColision.SiIntersecanVolumenes( m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang,
                pCol, PosicionOtro, AnguloOtro );
    }



    protected override bool PosicionEnMapaEsLegal( TEstadoEstaticoDinamico EstEstDin )
    {
        bool bRetVal = false;

        // A null sector, for example when no sector was found along the move, is always illegal.
        if ( EstEstDin.pSector != null )
        { 
            CVolColision pVol = m_pBicho.GetVolColision();

            if ( pVol != null )      // Bicho con volumen
            {                
                // With a volume, the whole footprint must rest on sectors that pass
                // CondicionesValidezSectoresRuedas, with at most MAX_SALTO_RUEDAS_SUBIDA of step.
                // Without one, only the centre sector is tested.
                bRetVal = CVolColision.VolumenEstaSobreSectoresCorrectos( pVol, EstEstDin.Posicion, EstEstDin.pSector, EstEstDin.Ang, CondicionesValidezSectoresRuedas, MAX_SALTO_RUEDAS_SUBIDA, false );
            }
            else        // Bicho sin volumen
            {
                bRetVal = CondicionesValidezSectoresRuedas( EstEstDin.pSector );
            }
        }

        return bRetVal;
    }

    protected override bool MotorCorrectoSobreSectores( CVolColision Vol, TVector3 Pos, 
                                                                          TSector pSector, TAngulo Ang )
    {
        // Same footprint test as PosicionEnMapaEsLegal, for a volume and pose supplied by the
        // caller.
        return CVolColision.VolumenEstaSobreSectoresCorrectos( Vol, Pos, pSector, Ang, CondicionesValidezSectoresRuedas, MAX_SALTO_RUEDAS_SUBIDA, false );
    }


    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }


   //------------------------------- Funciones privadas ---------------------------------
    private void ComprobacionesAutotransferirse()
    {
        // Nos autotransferimos si estamos en un sector y podemos autotransferirnos.
        if ( m_bPuedeAutotransferirse && ( m_pSectorAutotransfer != null ) )
        {
            AutotransferDesdeSector();
            m_bPuedeAutotransferirse = false;
        }

        if ( m_pSectorAutotransfer == null )
        {
            m_bPuedeAutotransferirse = true;
        }
    }

    private void AutotransferDesdeSector()
    {
        if ( m_pSectorAutotransfer != null )
        {
            CAutoTransfers.TATInfo Info = Globals.g_pMundo.GetAutoTransferInfo( m_pSectorAutotransfer );

            // The transfer needs transfer info with a destination sector that allows vehicles.
            // Otherwise nothing happens, and the flag still blocks retries during this stay.
            if ( ( Info != null ) && 
                 ( Info.GetSectorDestino() != null ) &&
                 ( Info.AutoTransferVehiculos() ))
            {
                // The camera descriptor and original angle are captured before Transfer moves the
                // bicho, since GestionaCamaraAlAutotransferir receives them afterwards.
                TDescriptorPosicion DescPos = m_pBicho.GetDescPos_INSTANCE();
                TAngulo AnguloOriginal = m_pBicho.GetAngulo();

                m_pBicho.SetUltimoSectorAutoTransferPasado( m_pSectorAutotransfer );

                TAngulo Ang = new TAngulo();
                // The heading relative to the origin is kept: new = current - origin +
                // destination. For example, heading 100, origin 90 and destination 0 give 10.
                Ang.SetResta( m_pBicho.GetAngulo(), Info.GetAnguloOrigen() );
                m_EstadoEstaticoDinamico.Ang.SetSuma( Ang, Info.GetAnguloDestino() );
                m_EstadoEstaticoDinamico.pSector = Info.GetSectorDestino();
                m_EstadoEstaticoDinamico.Posicion = Info.GetPosicionDestino();

                Transfer( m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Posicion,
                          m_EstadoEstaticoDinamico.Ang, true );

                Misc.GestionaCamaraAlAutotransferir( m_pBicho, DescPos, AnguloOriginal );
            }
        }
    }

    private float GetVelDeseadaTeclas()
    {
        float fVelMod = 0;

        // Super turbo takes priority over turbo, and turbo over normal. The sign of each speed was
        // set by the last KeyAcelera or KeyFrena.
        if ( m_bIniciativaMovimientoTeclasSuperTurbo )
        {
            fVelMod = m_fVelTeclasSuperTurbo;
        }
        else
        {
            if ( m_bIniciativaMovimientoTeclasTurbo )
            {
                fVelMod = m_fVelTeclasTurbo;
            }
            else
            {
                fVelMod = m_fVelTeclasNormal;
            }
        }

        return( fVelMod );
    }

    /// <summary>
    /// Applies an accepted tentative pose according to the state, possibly moving to a new state
    /// first. States not listed, such as reached, idle or failed, confirm nothing.
    /// </summary>
    private void ConfirmaEstaticoDinamico()
    {
        m_bFalloPorChoqueConBicho = false;

        switch ( (TEstadoInterno)m_uEstado )
        {
            case TEstadoInterno.STIN_GIRANDO:
                // The turn finishes within 2 degrees. The angle is still confirmed afterwards, so
                // the last small step is applied.
                if ( m_EstadoEstaticoDinamico.Ang.GetDistancia( m_AngDeseado ).GetGrados() < UMBRAL_CERCANIA_ANGULO )
                {
                    SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );
                }

                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
                break;

            case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
                // Squared distance, so fDist < 4 means closer than 2 metres.
                float fDist = DefsMotores.Dist2D2( m_EstadoEstaticoDinamico.Posicion, m_Destino );

                if ( fDist < 4 )   // 2 metros
                {
                    SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );
                }
                else 
                {
                    // Once approaching: heading within 2 degrees of the line to the target (or its
                    // opposite when reversing) switches to straight advance. Otherwise moving
                    // farther than last tick fails. For example, with a baseline of 81, a new
                    // value of 85 while still misaligned gives STIN_FALLADO.
                    if ( m_bYaAcercandose )
                    {
                        TAngulo a1 = new TAngulo();
                        a1.SetAtan2( m_Destino.y - m_EstadoEstaticoDinamico.Posicion.y,
                                       m_Destino.x - m_EstadoEstaticoDinamico.Posicion.x );

                        if ( m_fVelDeseada < 0 )
                        {
                            a1.SetSuma( a1, TAngulo.MakeAnguloGrados( 180 ) );
                        }

                        TAngulo a2 = m_EstadoEstaticoDinamico.Ang.GetDistancia(a1);

                        if ( a2.EsMenorQue( TAngulo.MakeAnguloGrados( UMBRAL_CERCANIA_ANGULO ) ) )
                        {
                            SetEstado( TEstadoInterno.STIN_AVANZANDO );
                        }
                        else
                        {
                            if ( fDist > m_fDistanciaADestino_2 )
                            {
                                SetEstado( TEstadoInterno.STIN_FALLADO ); // Nos hemos alejado, hemos fallado
                            }
                        }
                    }
                    else
                    {
                        // Before approaching, the first tick that is closer than the baseline sets
                        // the flag. For example, 100 then 81 turns it on.
                        if ( fDist < m_fDistanciaADestino_2 )
                        {
                            m_bYaAcercandose = true;
                        }
                    }

                    // The baseline is updated every tick, so each comparison is against the
                    // previous confirmed tick.
                    m_fDistanciaADestino_2 = fDist;
                }

                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );

                break;

            case TEstadoInterno.STIN_AVANZANDO:
                // Arrival is within 2 metres, or when DestinoRebasado returns true for the
                // tentative position, the destination and the current position.
                if ( ( DefsMotores.Dist2D2( m_EstadoEstaticoDinamico.Posicion, m_Destino ) < 4 ) ||
					DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.GetPos()))
                {   // 2 metros
                    SetEstado( TEstadoInterno.STIN_PUNTOALCANZADO );                  
                }               

                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );

                break;

            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                // Impulses are cleared only at the end of Run, so a count of zero here means none
                // arrived this tick and the motor starts coasting to a stop.
                if ( m_uNumImpulsos == 0 )
                {
                    SetEstado( TEstadoInterno.STIN_DETENIENDO );
                }

                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );
                // Re-enabled after confirming so STIN_DETENIENDO blends the velocity down instead
                // of dropping it.
                m_bInercias = true;
                break;

            case TEstadoInterno.STIN_DETENIENDO:
                // GetVel still reads the previous confirmed velocity here, so the stop is detected
                // one tick after the speed falls below 0.01.
                if ( GetVel() < 0.01f )
                {
                    SetEstado( TEstadoInterno.STIN_SIN_HACER_NADA );
					m_bInercias = false;
                }

                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );
                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
                break;

            case TEstadoInterno.STIN_KEYCONTROLLED:
                ConfirmaEstaticoDinamicoLineal( m_EstadoEstaticoDinamico );
                ConfirmaEstaticoDinamicoAngular( m_EstadoEstaticoDinamico );
                break;
        }
    }

    protected override void ConfirmaEstaticoDinamicoAngular( TEstadoEstaticoDinamico EstEstDin )
    {
        // Cojemos el nuevo estado estatico, actualizamos nuestro estado dinamico y el del bicho
        m_VelAngActual.CopyFrom( EstEstDin.VelAng );
        m_pBicho.SetAngulo( EstEstDin.Ang );
    }


    protected override void ConfirmaEstaticoDinamicoLineal( TEstadoEstaticoDinamico EstEstDin )
    {
        // Cojemos el nuevo estado dinamico, actualizamos nuestro estado estatico y el del bicho

        m_VecVelocidad = EstEstDin.VecVel;
        m_pBicho.SetPos( EstEstDin.Posicion );
        m_pBicho.SetSector( EstEstDin.pSector );
    }


    /// <summary>
    /// Handles a rejected tentative pose. It tries to scrape along a wall, plays a collision sound
    /// if the cooldown allows, and if the bicho still cannot move it fails the command or, under
    /// key control, stops in place.
    /// </summary>
    private void AnulaEstaticoDinamico()
    {
        // Hemos fallado en el calculo, Calculamos el nuevo estado estatico, estado dinamico
        bool bPeligroDeSerInvasores = true;

        float fDist = 0;
        float fMod = 0;
        string szTokenBicho = m_pBicho != null ? m_pBicho.GetToken() : null;

       // Scraping is tried only when the failure was not flagged as a bicho collision and
       // PuedeArrascarPared accepts the tentative pose, which it may correct.
       if( !m_bFalloPorChoqueConBicho && PuedeArrascarPared( m_EstadoEstaticoDinamico ))
        {
            // Esto es el caso normal de arrascar, aqui SIEMPRE SUCEDERA QUE LA PERMISIVIDAD == FALSE
            
            // La condicion de la PARED es que hayamos calculado una posicion distinta de la anterior
            if( m_uTicksUltimaColision <= 0 )
            {
                fDist = GlobalMembers.DistVector( m_pBicho.GetPos(), m_EstadoEstaticoDinamico.Posicion );
                
                // A sound plays only when the tentative position is more than 3 away from the
                // current one, followed by a 35 tick cooldown. The volume is 0.15 times the
                // distance clamped to 0.5..1, so a distance of 4 gives 0.6 and 8 gives 1.
                if( fDist > 3 )
                {
                    m_uTicksUltimaColision = 35;
                    fMod = Math.Min( 1, Math.Max( 0.5f, fDist * 0.15f  ) );                   

                    PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI( 'S', 'C', 'H', 'Z' ),
                                                      m_pBicho.GetPos(), 
                                                      m_pBicho.m_nEscenario,
                                                      szTokenBicho,
                                                      fMod);
                }
            }

            // Comprobamos que NO hay otros bichos --> (si están yo no me muevo CLARO!)
            if(!OtrosBichosImpidenMoverme( m_EstadoEstaticoDinamico) && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                bPeligroDeSerInvasores = false;
                ConfirmaEstaticoDinamico();
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
            }
        }
        else    
        {
            // El caso extremo del choque frontal
            if( m_uTicksUltimaColision <= 0 )
            {
                // Frontal case: the sound needs more than 3.5 of travel since m_PosicionAnterior,
                // and the cooldown is 15 ticks. The volume uses the same 0.5..1 clamp.
                fDist = GlobalMembers.DistVector( m_PosicionAnterior, m_pBicho.GetPos() );
                
                if( fDist > 3.5f )
                {
                    fMod = Math.Min( 1, Math.Max( 0.5f, fDist * 0.15f  ) );                   
                    m_uTicksUltimaColision = 15;
                    
                    PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI( 'S', 'C', 'H', 'Z' ),
                                                      m_pBicho.GetPos(), 
                                                      m_pBicho.m_nEscenario,
                                                      szTokenBicho,
                                                      fMod);
                }
            }
        }
        
        // Reached whenever scraping did not succeed. Target-driven and impulse states fail through
        // STIN_FALLADO.
        if(bPeligroDeSerInvasores)
        {
            switch( (TEstadoInterno)m_uEstado )
            {
                case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
                    SetEstado( TEstadoInterno.STIN_FALLADO );
                    break;

                case TEstadoInterno.STIN_AVANZANDO:
                    SetEstado( TEstadoInterno.STIN_FALLADO );
                    break;

                case TEstadoInterno.STIN_GIRANDO:
                    SetEstado( TEstadoInterno.STIN_FALLADO );
                    break;
                
                case TEstadoInterno.STIN_KEYCONTROLLED:
                    // Nos paramos chocar
                    m_AngDeseado.CopyFrom( m_pBicho.GetAngulo() );
                    GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );
                    GlobalMembers.SetVector( ref m_EstadoEstaticoDinamico.VecVel, 0, 0 );
                    break;

                default:
                    SetEstado( TEstadoInterno.STIN_FALLADO );
                    break;
            }
        }
    }

    protected override void KeyAcelera()
    {
        if (m_bControlableTeclas == true)
        {
            // Forces key control and makes the speed for the held mode positive. Only that one
            // speed is changed: super turbo if held, else turbo if held, else normal. The
            // accelerate request is then recorded for the next Run.
            SetEstado( TEstadoInterno.STIN_KEYCONTROLLED );
            m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
            m_bIniciativaMovimientoTeclasSuperTurbo = m_bTeclaSuperTurbo;

            if ( m_bTeclaSuperTurbo )
            {
                if ( m_fVelTeclasSuperTurbo < 0 )
                {
                    m_fVelTeclasSuperTurbo = -m_fVelTeclasSuperTurbo;
                }
            }
            else if (( m_bTeclaTurbo ) &&
                ( m_fVelTeclasTurbo < 0 ))
            {
                m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
            }
            else if (!m_bTeclaTurbo &&
                m_fVelTeclasNormal < 0 )
            {
                m_fVelTeclasNormal = -m_fVelTeclasNormal;
            }

            m_bRunAceleradoTeclas = true;
        }
    }


    protected override void KeyFrena()
    {
        if (m_bControlableTeclas == true)
        {
            // Mirror of KeyAcelera: the speed for the held mode is made negative, so the car
            // brakes into reverse.
            SetEstado( TEstadoInterno.STIN_KEYCONTROLLED );

            m_bIniciativaMovimientoTeclasTurbo = m_bTeclaTurbo;
            m_bIniciativaMovimientoTeclasSuperTurbo = m_bTeclaSuperTurbo;

            if ( m_bTeclaSuperTurbo )
            {
                if ( m_fVelTeclasSuperTurbo > 0 )
                {
                    m_fVelTeclasSuperTurbo = -m_fVelTeclasSuperTurbo;
                }
            }
            else if (( m_bTeclaTurbo ) && ( m_fVelTeclasTurbo > 0 ))
            {
                m_fVelTeclasTurbo = -m_fVelTeclasTurbo;
            }
            else if (( !m_bTeclaTurbo ) && ( m_fVelTeclasNormal > 0 ))
            {
                m_fVelTeclasNormal = -m_fVelTeclasNormal;
            }

            m_bRunAceleradoTeclas = true;
        }
    }


    protected override void KeyIzquierda()
    {
        if ( m_bControlableTeclas == true )
        {
            SetEstado( TEstadoInterno.STIN_KEYCONTROLLED );

            // Moving forward, left adds 2 degrees to the desired heading, and in reverse it
            // subtracts them, as a car steers when backing up. Only the turbo and normal speeds
            // are consulted, not the super-turbo one.
            if ( ( m_bTeclaTurbo && ( m_fVelTeclasTurbo >= 0 ) ) ||
                 ( !m_bTeclaTurbo && ( m_fVelTeclasNormal >= 0 ) ) )
            {
                m_AngDeseado.SetSuma( m_AngDeseado, TAngulo.MakeAnguloGrados( 2 ) ); // Giro a la izquierda
            }
            else
            {
                m_AngDeseado.SetResta( m_AngDeseado, TAngulo.MakeAnguloGrados( 2 ) ); // Marcha atras, Giro a la derecha
            }
        }
        // The steering counter changes even when keys are not in control, and it is clamped at -8.
        m_nInerciaDeVolante -= 2;

        if(m_nInerciaDeVolante < -MAX_INERCIA_DE_VOLANTE)
        {
            m_nInerciaDeVolante = -MAX_INERCIA_DE_VOLANTE;
        }

    }

    protected override void KeyDerecha()
    {
        if ( m_bControlableTeclas == true )
        {
            SetEstado( TEstadoInterno.STIN_KEYCONTROLLED );

            if ( ( m_bTeclaTurbo && ( m_fVelTeclasTurbo >= 0 ) ) ||
                 ( !m_bTeclaTurbo && ( m_fVelTeclasNormal >= 0 ) ) )
            {
                // Mirror of KeyIzquierda: forward subtracts 2 degrees, and reverse adds them.
                m_AngDeseado.SetResta( m_AngDeseado, TAngulo.MakeAnguloGrados( 2 ) ); // Giro a la derecha
            }
            else
            {
                m_AngDeseado.SetSuma( m_AngDeseado, TAngulo.MakeAnguloGrados( 2 ) ); // Marcha atras, Giro a la izquierda
            }
        }
        // Clamped at 8. Repeated right presses faster than Run decays them build toward a right
        // drift.
        m_nInerciaDeVolante += 2;

        if(m_nInerciaDeVolante > MAX_INERCIA_DE_VOLANTE)
        {
            m_nInerciaDeVolante = MAX_INERCIA_DE_VOLANTE;
        }
    }


    protected override void KeyTurbo()
    {
        // Lasts only until the next Run in STIN_KEYCONTROLLED copies and clears it.
        m_bTeclaTurbo = true;
    }

    protected override void KeySuperTurbo()
    {
        m_bTeclaSuperTurbo = true;
    }


    // Lleva a EstEstDin a las coordenadas de destino dependiendo del estado.
    private void CalculaGiro( TEstadoEstaticoDinamico EstEstDin )
    {
        // Colocamos el angulo al que nos vamos a dirigir
        TAngulo DestAng = new TAngulo();
        DestAng.SetZero();

        // When reversing, the body must point opposite the desired heading, so 180 degrees is
        // added to the target.
        if ( m_fVelDeseada >= 0 )
        {
            DestAng.Set( m_AngDeseado );
        }
        else
        {
            DestAng.SetSuma( m_AngDeseado, TAngulo.c_180_Ang );
        }

        TAngulo AngDif;
        AngDif = m_pBicho.GetAngulo();
        AngDif = AngDif.GetDistancia( DestAng );

        // While the remaining gap is larger than one step of the previous angular speed, the
        // angular speed ramps toward m_VelAngDeseada by m_AcelAngMax per tick, snapping once
        // within 1 degree. For example, with acceleration 0.5 and target 4 it goes 0.5, 1.0, 1.5
        // and so on.
        if ( AngDif.EsMayorQue( EstEstDin.VelAng ) )
        {
            AngDif = m_VelAngActual.GetDistancia( m_VelAngDeseada );

            if ( AngDif.GetGrados() > 1 )
            {
                if ( m_VelAngActual.SentidoPositivoMasCercano( m_VelAngDeseada ) )
                {
                    EstEstDin.VelAng.SetSuma( m_VelAngActual, m_AcelAngMax );
                }
                else
                {
                    EstEstDin.VelAng.SetResta( m_VelAngActual, m_AcelAngMax );
                }
            }
            else
            {
                EstEstDin.VelAng.CopyFrom( m_VelAngDeseada );
            }

            // Ya se calculo la velocidad de giro, ahora giramos hacia el lado que este mas cerca 
            AngDif = m_pBicho.GetAngulo();

            // The heading steps by the angular speed toward whichever side reaches the target
            // sooner.
            if ( AngDif.SentidoPositivoMasCercano( DestAng ) )
            {
                EstEstDin.Ang.SetSuma( m_pBicho.GetAngulo(), EstEstDin.VelAng );
            }
            else
            {
                EstEstDin.Ang.SetResta( m_pBicho.GetAngulo(), EstEstDin.VelAng );
            }
        }
        else // Ultima aproximacion, no nos pasamos.
        {
            // When the gap is smaller than one step, the heading is kept rather than overshooting.
            // ConfirmaEstaticoDinamico then ends the turn if it is within 2 degrees.
            EstEstDin.Ang.CopyFrom( m_pBicho.GetAngulo() );
        }
    }

    // EstEstDin ya debe estar reestablecido a posicion y angulo estaticos sin derrapar
    private void AddDerrape( TEstadoEstaticoDinamico EstEstDin )
    {
        int tickInc = 1;


        if ( m_nEstadoDerrape == TEstadoDerrape.ST_SIN_DERRAPAR )
        {
            // A drift starts only above the speed threshold, with the turn direction (sign of
            // VelAng) matching a steering counter of at least 7 in that direction. Left keys make
            // the counter negative and raise the desired angle, so a positive VelAng pairs with a
            // negative counter.
            if( GetVel() > m_fVelocidadMinimaParaDerrapar ) //Solo si la velocidad es suficiente
            {
                if ( EstEstDin.VelAng.EsPositivo() )
                {
                    if ( m_nInerciaDeVolante <= -MIN_INERCIA_DE_VOLANTE_PARA_DERRAPAR )
                    {
                        m_nEstadoDerrape = TEstadoDerrape.ST_DERRAPANDO_IZQ;
                        m_nTimerDerrapando = MAX_TIMER_DERRAPANDO;
                        m_nInerciaDeVolante = 0;
                    }
                }
                else if ( EstEstDin.VelAng.EsNegativo() )
                {
                    if ( m_nInerciaDeVolante >= MIN_INERCIA_DE_VOLANTE_PARA_DERRAPAR )
                    {
                        m_nEstadoDerrape = TEstadoDerrape.ST_DERRAPANDO_DER;
                        m_nTimerDerrapando = MAX_TIMER_DERRAPANDO;
                        m_nInerciaDeVolante = 0;
                    }
                }
            }
            
        }
        else
        {
            // Speed relative to the drift threshold. For example, 10 against 9.75 gives about
            // 1.026, scaling both slide and rotation.
            float factorVelocidadMaxima = GlobalMembers.ModVector( EstEstDin.VecVel ) / m_fVelocidadMinimaParaDerrapar;

            float difAngularPositivo = 0;
            float difAngularNegativo = 0;

            m_pBicho.GetAngulo().SinCos( out difAngularNegativo, out difAngularPositivo );

            TVector2 VecPosicionalDerrape = new TVector2();

            
            // With SinCos giving (sin, cos), this vector is the heading rotated 90 degrees. A left
            // drift adds it with x plus and y minus (the facing direction turned -90), and a right
            // drift applies the opposite signs.
            VecPosicionalDerrape.x = difAngularNegativo * factorVelocidadMaxima * ( TOTAL_DESPLAZAMIENTO_LATERAL / MAX_TIMER_DERRAPANDO );
            VecPosicionalDerrape.y = difAngularPositivo * factorVelocidadMaxima * ( TOTAL_DESPLAZAMIENTO_LATERAL / MAX_TIMER_DERRAPANDO );

            EstEstDin.VecVel.x *= FRICCION_DURANTE_DERRAPE;
            EstEstDin.VecVel.y *= FRICCION_DURANTE_DERRAPE;

            if ( m_nEstadoDerrape == TEstadoDerrape.ST_DERRAPANDO_IZQ )
            {
                // The body rotates 2.5 degrees times the factor, and the desired heading is set
                // one further step ahead so steering follows the slide.
                EstEstDin.Ang.SetSuma( EstEstDin.Ang, TAngulo.MakeAnguloGrados( TOTAL_ANGULO_DE_DERRAPE_GRADOS / MAX_TIMER_DERRAPANDO * factorVelocidadMaxima ) );
                m_AngDeseado.SetSuma( EstEstDin.Ang, TAngulo.MakeAnguloGrados( TOTAL_ANGULO_DE_DERRAPE_GRADOS / MAX_TIMER_DERRAPANDO * factorVelocidadMaxima ) );


                EstEstDin.Posicion.x  +=  VecPosicionalDerrape.x;
                EstEstDin.Posicion.y  -= VecPosicionalDerrape.y;

                // Steering against a left drift shortens it by 3 times the counter per tick.
                // Steering into it holds the timer at 12, and no steering counts down by 1. For
                // example, a counter of 4 takes 12 off at once.
                if ( m_nInerciaDeVolante > 0    )
                {
                    tickInc = CONTROL_EN_EL_DERRAPE * m_nInerciaDeVolante;
                }
                if ( m_nInerciaDeVolante < 0 )
                {
                    tickInc = 0;
                    m_nTimerDerrapando = MAX_TIMER_DERRAPANDO;
                }
            }
            else
            {
                if ( m_nEstadoDerrape == TEstadoDerrape.ST_DERRAPANDO_DER )
                {
                    EstEstDin.Ang.SetResta( EstEstDin.Ang, TAngulo.MakeAnguloGrados( TOTAL_ANGULO_DE_DERRAPE_GRADOS / MAX_TIMER_DERRAPANDO * factorVelocidadMaxima ) );
                    m_AngDeseado.SetResta( EstEstDin.Ang, TAngulo.MakeAnguloGrados( TOTAL_ANGULO_DE_DERRAPE_GRADOS / MAX_TIMER_DERRAPANDO * factorVelocidadMaxima ) );
                    
                    EstEstDin.Posicion.x  -= VecPosicionalDerrape.x;
                    EstEstDin.Posicion.y  += VecPosicionalDerrape.y;

                    if ( m_nInerciaDeVolante < 0    )
                    {
                        // Same rule for a right drift, with the counter's sign reversed.
                        tickInc = -CONTROL_EN_EL_DERRAPE * m_nInerciaDeVolante;
                    }
                    if ( m_nInerciaDeVolante > 0 )
                    {
                        tickInc = 0;
                        m_nTimerDerrapando = MAX_TIMER_DERRAPANDO;
                    }
                }
            }

            m_nTimerDerrapando -= tickInc;

            if(m_nTimerDerrapando <= 0)
            {
                m_nEstadoDerrape = TEstadoDerrape.ST_SIN_DERRAPAR;
                m_nInerciaDeVolante = 0;
            }

            TVector3 ptDest = new TVector3();
            // The drifted position is traced from the current one within the climb and drop
            // limits. When the trace is stopped, the stop point is kept only if it lies within 2
            // metres of m_Destino or past it. Otherwise the sector is nulled, which makes the pose
            // illegal and sends Run to AnulaEstaticoDinamico.
            if(!m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.GetPos(), EstEstDin.Posicion,
                                            m_pBicho.GetSector(), MAX_SALTO_RUEDAS_SUBIDA, MAX_SALTO_RUEDAS_BAJADA,
                                            ref EstEstDin.pSector, ref ptDest))
            {
                if ( ( DefsMotores.Dist2D2( ptDest, m_Destino ) < 4 ) ||
                     DefsMotores.DestinoRebasado(ptDest, m_Destino, m_pBicho.GetPos()))
                {   // 2 metros
                    EstEstDin.Posicion = ptDest;
                    EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
                }
                else
                {
                    EstEstDin.pSector = null;
                }
            }
            else
            {
                EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura(EstEstDin.Posicion);
            }
        }
    }

    private void CalculaGiroProporcionalADesplazamiento( TEstadoEstaticoDinamico EstEstDin,
                                                         TAngulo NuevoAnguloManiobrable)
    {
        // The desired heading, the tentative angle and the angular speed all follow the given
        // angle. VelAng holds this tick's signed turn, which AddDerrape reads to pick the drift
        // side.
        m_AngDeseado.CopyFrom( NuevoAnguloManiobrable );
        EstEstDin.Ang.Set( NuevoAnguloManiobrable );
        EstEstDin.VelAng.SetResta( NuevoAnguloManiobrable, m_pBicho.GetAngulo() );
    }

    // Esto nos lleva al calculo de a dónde nos desplazamos.
    private void CalculaDesplazamiento( TEstadoEstaticoDinamico EstEstDin )
    {
        // Calculamos la velocidad dependiendo de la componente del vector del angulo del bicho
        TVector2 VecVelDesp = new TVector2();
        // Divides by the length of the facing vector, so the velocity magnitude equals
        // |m_fVelDeseada| and a negative value points backward.
        m_pBicho.GetAngulo().SinCos( out VecVelDesp.y, out VecVelDesp.x );
        float fFactor2 = m_fVelDeseada / GlobalMembers.ModVector( VecVelDesp );

        GlobalMembers.ScaleVector( ref EstEstDin.VecVel, VecVelDesp, fFactor2 );

        if ( m_uNumImpulsos > 0 )
        {
            DefsMotores.AplicaImpulsos( ref EstEstDin.VecVel, m_Impulso );
        }

        if ( m_bInercias )
        {
            // The blend works on the member tentative state rather than the parameter. In Run they
            // are the same object.
            GlobalMembers.LerpVector( ref m_EstadoEstaticoDinamico.VecVel,
                                      m_EstadoEstaticoDinamico.VecVel,
                                      m_VecVelocidad,
                                      FACTOR_INERCIA );
        }

        // Ya tenemos la velocidad actual, colocamos la posicion a la que se llego
        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector() );
        
        if ( EstEstDin.pSector != null )
        {
            EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura( EstEstDin.Posicion );
        }
    }

    private void CalculaDesplazamientoKeyControlled( TEstadoEstaticoDinamico EstEstDin )
    {
        // Calculamos la velocidad dependiendo de la componente del vector del angulo del bicho
        TVector2 VecVelDesp = new TVector2();
        m_pBicho.GetAngulo().SinCos( out VecVelDesp.y, out VecVelDesp.x );
        // The key speed multiplies the facing vector directly, without dividing by its length as
        // CalculaDesplazamiento does.
        float fVel = GetVelDeseadaTeclas();

        GlobalMembers.ScaleVector( ref EstEstDin.VecVel, VecVelDesp, fVel );

        if ( m_uNumImpulsos > 0 )
        {
            DefsMotores.AplicaImpulsos( ref EstEstDin.VecVel, m_Impulso );
        }

        if ( m_bInercias )
        {
            GlobalMembers.LerpVector( ref m_EstadoEstaticoDinamico.VecVel,
                                      m_EstadoEstaticoDinamico.VecVel,
                                      m_VecVelocidad,
                                      FACTOR_INERCIA );
        }

        // Ya tenemos la velocidad actual, colocamos la posicion a la que se llego
        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector() );

        if ( EstEstDin.pSector != null )
        {
            EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura( EstEstDin.Posicion );
        }
    }

    private void CalculaDesplazamientoDeteniendose( TEstadoEstaticoDinamico EstEstDin )
    {
        // The commanded velocity is zero, so only impulses and the inertia blend move the bicho
        // and it coasts down. The heading is held.
        GlobalMembers.SetVector( ref EstEstDin.VecVel, 0, 0 );

        if ( m_uNumImpulsos > 0 )
        {
            DefsMotores.AplicaImpulsos( ref EstEstDin.VecVel, m_Impulso );           
        }

        if ( m_bInercias )
        {
            GlobalMembers.LerpVector( ref m_EstadoEstaticoDinamico.VecVel,
                                      m_EstadoEstaticoDinamico.VecVel,
                                      m_VecVelocidad,
                                      FACTOR_INERCIA );
        }

        EstEstDin.Ang.Set( m_pBicho.GetAngulo() );

        // Ya tenemos la velocidad actual, colocamos la posicion a la que se llego
        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(), EstEstDin.Posicion, m_pBicho.GetSector() );

        if ( EstEstDin.pSector != null )
        {
            EstEstDin.Posicion.z = EstEstDin.pSector.GetAltura( EstEstDin.Posicion );
        }
    }


    private void CalculaDesplazamientoSoloImpulsos( TEstadoEstaticoDinamico EstadoEstDin )
    {
        // Unlike the other displacement routines, the velocity is not reset first, so impulses add
        // onto the existing tentative velocity. The blend factor here is 0.95 instead of
        // FACTOR_INERCIA.
        DefsMotores.AplicaImpulsos( ref EstadoEstDin.VecVel, m_Impulso );

        if ( m_bInercias )
        {
            GlobalMembers.LerpVector( ref m_EstadoEstaticoDinamico.VecVel,
                                      m_EstadoEstaticoDinamico.VecVel,
                                      m_VecVelocidad,
                                      0.95f );
        }

        // Ya tenemos la velocidad actual, colocamos la posicion a la que se llego
        EstadoEstDin.Posicion.x = m_pBicho.GetPos().x + EstadoEstDin.VecVel.x;
        EstadoEstDin.Posicion.y = m_pBicho.GetPos().y + EstadoEstDin.VecVel.y;
        EstadoEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorDirec( m_pBicho.GetPos(),
                               EstadoEstDin.Posicion, m_pBicho.GetSector() );

        if ( EstadoEstDin.pSector != null )
        {
            EstadoEstDin.Posicion.z = EstadoEstDin.pSector.GetAltura( EstadoEstDin.Posicion );
        }
    }

    // EstEstDin ya debe estar reestablecido
    protected virtual void CalculaNuevoEstadoEstaticoDinamico( TEstadoEstaticoDinamico EstEstDin )
    {
        // Fills the tentative pose according to the state. Reached, idle, failed, paused and dead
        // states leave it untouched.
        switch ( (TEstadoInterno)m_uEstado )
        {
            case TEstadoInterno.STIN_AVANZANDOYGIRANDO:
                CalculaDesplazamiento( EstEstDin );
                CalculaGiroProporcionalADesplazamiento( EstEstDin, GetNuevoAnguloManiobrable() );
                break;

            case TEstadoInterno.STIN_AVANZANDO:                
                m_VelAngActual.SetGrados(0);
                CalculaDesplazamiento( EstEstDin );
                break;

            case TEstadoInterno.STIN_GIRANDO:                
                CalculaGiro( EstEstDin );
                break;

            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                m_VelAngActual.SetGrados( 0 );
                CalculaDesplazamientoSoloImpulsos( EstEstDin );                
                break;

            case TEstadoInterno.STIN_DETENIENDO:
                m_VelAngActual.SetGrados( 0 );
                CalculaDesplazamientoDeteniendose( EstEstDin );                
                break;

            case TEstadoInterno.STIN_KEYCONTROLLED:
                // Without an accelerate or brake key this tick the car coasts as if stopping. It
                // still steers below, within the limit set by its remaining speed.
                if ( !m_bRunAceleradoTeclas )
                {
                    CalculaDesplazamientoDeteniendose( EstEstDin );
                }
                else
                {
                    CalculaDesplazamientoKeyControlled( EstEstDin );
                }
                
                // Cuanto te has movido esta frame clampeado a la maniobrabilidad

                float VelCalculada = GlobalMembers.ModVector( m_EstadoEstaticoDinamico.VecVel ) * m_fManiobrabilidad;
                TAngulo NuevoAnguloManiobrable = m_pBicho.GetAngulo();
                TAngulo Distancia = NuevoAnguloManiobrable.GetDistancia( m_AngDeseado );

                if ( VelCalculada > Distancia.GetGrados() )
                {                   
                    NuevoAnguloManiobrable.CopyFrom( m_AngDeseado );
                }
                else if ( NuevoAnguloManiobrable.SentidoPositivoMasCercano( m_AngDeseado ) )
                {
                    NuevoAnguloManiobrable.SetSuma( NuevoAnguloManiobrable, TAngulo.MakeAnguloGrados( VelCalculada ) );
                }
                else
                {
                    NuevoAnguloManiobrable.SetResta( NuevoAnguloManiobrable, TAngulo.MakeAnguloGrados( VelCalculada ) );
                }

                CalculaGiroProporcionalADesplazamiento( EstEstDin, NuevoAnguloManiobrable );

                // Drifting is evaluated only on ticks with super-turbo initiative.
                if ( m_bIniciativaMovimientoTeclasSuperTurbo == true )
                {
                    AddDerrape( EstEstDin );
                }

                break;
        }
    }

    protected override bool ParedAtravesable( TPared pPared )
    {
        // A wall can be crossed when the sector on its other side passes the wheel criterion.
        bool bRetVal = CondicionesValidezSectoresRuedas( pPared.GetOtroSector() );

        return( bRetVal );
    }

    private TAngulo GetNuevoAnguloManiobrable()
    {
        TAngulo NuevoAnguloManiobrable = new TAngulo();
        TAngulo AngSiguiente = new TAngulo();

        AngSiguiente.SetAtan2( m_Destino.y - m_pBicho.GetPos().y, m_Destino.x - m_pBicho.GetPos().x );

        // A desired speed of zero or below aims the body away from the target, so the car backs
        // toward it.
        if ( m_fVelDeseada > 0 )
        {
            NuevoAnguloManiobrable.CopyFrom( AngSiguiente );
        }
        else
        {
            NuevoAnguloManiobrable.SetSuma( AngSiguiente, TAngulo.MakeAnguloGrados( 180 ) );
        }

        float VelCalculada = GlobalMembers.ModVector( m_EstadoEstaticoDinamico.VecVel ) * m_fManiobrabilidad;
        TAngulo MiAng1 = m_pBicho.GetAngulo();
        TAngulo MiAng2 = MiAng1.GetDistancia( NuevoAnguloManiobrable );

        // Same maneuverability limit as the key-controlled case: the turn is capped at speed times
        // maneuverability degrees per tick, snapping when the gap is smaller.
        if ( VelCalculada > MiAng2.GetGrados() )
        {
            MiAng1.CopyFrom( NuevoAnguloManiobrable );
        }
        else if ( MiAng1.SentidoPositivoMasCercano( NuevoAnguloManiobrable ) )
        {
            MiAng1.SetSuma( MiAng1, TAngulo.MakeAnguloGrados( VelCalculada ) );
        }
        else
        {
            MiAng1.SetResta( MiAng1, TAngulo.MakeAnguloGrados( VelCalculada ) );
        }

        return( MiAng1 );
    }

    /// <summary>
    /// Resets every field to its idle default. Init and Serialise (when reading) call it before
    /// filling values.
    /// </summary>
    private void BorraVars()
    {
        // --------------------- Atributos de Autotransferencias -------------------
        m_fMaxSubida = MAX_SALTO_RUEDAS_SUBIDA;
        m_fMaxBajada = MAX_SALTO_RUEDAS_BAJADA;

        // ----------------------- Atributos Generales ------------------------------
        m_uEstado = (uint)TEstadoInterno.STIN_SIN_HACER_NADA;
        m_uEstadoPausa = (uint)TEstadoInterno.STIN_SIN_HACER_NADA;

        m_bControlableTeclas = false;
        m_bRunAceleradoTeclas = false;
        m_bTeclaTurbo = false;
        m_bTeclaSuperTurbo = false;
        m_bYaAcercandose = false;
        m_bIniciativaMovimientoTeclas = false;
        m_bIniciativaMovimientoTeclasTurbo = false;
        m_bIniciativaMovimientoTeclasSuperTurbo = false;
        m_bFalloPorChoqueConBicho = false;

        // ----------------------- Atributos Especificos ------------------------------
        m_fDistanciaADestino_2 = 0;
        m_fManiobrabilidad = 0;

        // --------------------- Atributos de estado estatico ---------------------
        BorraEstadoEstaticoDinamico( m_EstadoEstaticoDinamico );
        BorraEstadoEstaticoDinamico( m_AntiguoEstEstDin );
        m_AngDeseado.SetZero();
        m_VelAngMax.SetZero();
        m_VelAngDeseada.SetZero();
        m_VelAngActual.SetZero();
        m_AcelAngMax.SetZero();
        GlobalMembers.SetVector( ref m_Destino, 0, 0, 0 );

        // --------------------- Atributos de estado dinamico ---------------------
        GlobalMembers.SetVector( ref m_VecVelocidad, 0, 0 );

        // --------------------- Atributos de Movimiento Lineal ---------------------
        m_fVelMax = 0;
        m_fVelTeclasNormal = 0;
        m_fVelTeclasTurbo = 0;
        m_fVelTeclasSuperTurbo = 0;
        m_fVelDeseada = 0;
        m_fAcelMax = 0;
        m_bInercias = false;


        // --------------------- Atributos de Movimiento Angular ---------------------
        m_VelAngMax.SetZero();
        m_VelAngDeseada.SetZero();
        m_VelAngActual.SetZero();
        m_AcelAngMax.SetZero();

        // --------------------- Atributos de Impulsos -------------------------------
        GlobalMembers.SetVector( ref m_Impulso, 0, 0 );
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector( ref m_AntiguoImpulso, 0, 0 );
        m_Torque.SetZero();

        // ---------------------- Atributos de Autotransferencias -------------------
        m_pSectorAutotransfer = null;
        // Starts armed, so the first autotransfer sector entered triggers a transfer.
        m_bPuedeAutotransferirse = true;        // No nos autotransferiremos frame anterior.

        // ---------------------- Atributo para derrapar -----------------------------
        m_nEstadoDerrape = TEstadoDerrape.ST_SIN_DERRAPAR;
        m_fVelocidadMinimaParaDerrapar = 0;
        m_nTimerDerrapando = 0;
        m_nInerciaDeVolante = 0;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// A sector is valid for wheels when it exists, is transitable or has a farola, and is not
    /// crouch-only, non-walkable, outside the map, aquatic, closed to vehicles or about to become
    /// intransitable.
    /// </summary>
    private static bool CondicionesValidezSectoresRuedas( TSector pSector )
    {
        bool b = false;

        if ( pSector != null )
        {
            // chequeamos no conflicto con los autotransfers de y a bipedo.
            if( pSector.EsTransitable() || pSector.TieneFarola() )
            {
                if ( !( pSector.EsSoloAgachado() ||
                        !pSector.EsTerrenoCaminable() ||
                        pSector.EstaFueraDelMapa() ||
                        pSector.EsTerrenoAcuatico() ||
                        pSector.EsIntransitableVehiculos()
                        || pSector.EsProximamenteIntransitable() ) )
                {
                    b = true;
                }
            }
        }

        return( b );
    }

}
