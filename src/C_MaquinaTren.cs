/*
 * Drives a train between two points. It waits until a trigger event arrives, then teleports the
 * engine and its wagons to POS_A and moves them every Run by a fixed velocity toward POS_B. Init
 * reads the points, speed, wagon tokens and per-wagon offsets. PostInit resolves the tokens to
 * creatures, aligns their angles, finds the start sector, preloads two sounds and registers the
 * owner for the departure event. While moving, two positional sounds follow the engine and the
 * last wagon, and a one-shot sound plays after a set distance. A TrainSmoke particle system
 * updates every few ticks, and the train returns to waiting within 15 units of POS_B.
 */
using System;
using Random = UnityEngine.Random;

public class C_MaquinaTren : CCompor
{
	/// <summary>
	/// Values of m_uEstado that Run dispatches on.
	/// </summary>
	const uint E_ESPERANDO_SALIR = 0;
	const uint E_YENDO_A_DESTINO = 1;

	/// <summary>
	/// Particles update once every this many Run ticks while moving.
	/// </summary>
	const uint TICKS_CREAR_HUMO = 5;
	const float ALTURA_CHIMENEA = 126.00f;

	private TVector3 m_vPosA;
	private TVector3 m_vPosB;
	/// <summary>
	/// Per-tick step: the unit direction from POS_A to POS_B scaled by VEL. For example, A=(0,0,0),
	/// B=(300,400,0) and VEL 5 give (3,4,0).
	/// </summary>
	private TVector3 m_vVel;

	private TVector3 m_vPosParticulas;
	private uint m_uNumVagones;
	/// <summary>
	/// Fixed capacity of five. Init fills one slot per VAGONES entry and one per OFFSETS entry, so
	/// neither list may exceed five.
	/// </summary>
	private string[] m_szVagones = new string[5];
	/// <summary>
	/// Signed distance of each wagon from POS_A along the travel direction when a trip starts,
	/// matched by index to m_szVagones.
	/// </summary>
	private Int32[] m_apOffsets = new Int32[5];

	private uint m_uEventoSalir;
	private uint m_uEstado;
	private uint m_uTiempoEspera;

	/// <summary>
	/// Created on the first particle tick and reused afterwards. It is not saved.
	/// </summary>
	private CPSystemHumillo pParticula;
	uint m_uTicksCrearHumo;

	uint m_uIdSonidoMarcha;
	uint m_uIdSonidoMarchaFinal;

    bool m_bHaPitado;
    bool m_bViajando;
    float m_fDistanciaParaPitar;

    TAngulo m_AnguloBicho;
    /// <summary>
    /// Sector holding POS_A, used to place the engine at the start of every trip.
    /// </summary>
    TSector m_pSectorOrigen;
    CBicho[] m_apVagones = new CBicho[5];

    // ---------------------------

    public C_MaquinaTren()
    {
    }

    /// <summary>
    /// Any base.Init result other than 1 counts as success. Then init decides m_bOk, and base.End
    /// undoes the base setup if it is false. The return maps m_bOk to 0 when OK and 1 otherwise.
    /// </summary>
    public override int Init( CMsb _pInitData )
    {
        End();
        BorraVars();

        if( base.Init( _pInitData ) != 1 )
        {
            m_bOk = init( _pInitData );
            if( !m_bOk )
                base.End();
        }

        return ( m_bOk ) ? (0) : (1);
    }

    public override void PostInit()
    {
        m_pBicho.SetAngulo(m_AnguloBicho);

        for( uint i = 0; i < m_uNumVagones; ++i )
        {
            // Each token must resolve, because SetAngulo is called on the result straight away.
            m_apVagones[i] = Globals.g_pMundo.GetBichoPorToken( m_szVagones[i], true );
            m_apVagones[i].SetAngulo(m_AnguloBicho);
        }

        CMapa pMapa = m_pBicho.GetSector().GetMapa();
        // Stays null when the owner's sector has no map.
        if( pMapa != null )
            m_pSectorOrigen = pMapa.FindSector3D(m_vPosA);

        // Starts waiting and stops both sound ids, which BorraVars set to 0.
        set_estado_espera();

        PrimSonidos.PreloadSonido(Base.STR2FLI('T', 'R', 'M', 'A'));
        PrimSonidos.PreloadSonido(Base.STR2FLI('T', 'R', 'P', 'I'));
		
		// Registers for the event only when FLI_SALIDA_TREN gave a nonzero code.
		if(m_uEventoSalir!=0)
			Globals.g_pMundo.GetIntendencia().Registra(m_uEventoSalir,m_pBicho);
    }

    public override void End()
    {
        if( m_bOk )
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Attach(CBicho _pBicho)
    {
        return base.Attach(_pBicho);
    }

    public override void Detach()
    {
        base.Detach();
    }

    // ---------------------------

    public void BorraVars()
    {
        m_vPosA = TVector3.Zero;
        m_vPosB = TVector3.Zero;
        m_vVel = TVector3.Zero;

        m_vPosParticulas = TVector3.Zero;

        m_uNumVagones = 0;

        for( uint i = 0; i < 5; ++i )
        {
            m_apVagones[i] = null;
            m_apOffsets[i] = 0;
            m_szVagones[i] = "";
        }

        m_uEventoSalir = 0;
        m_uEstado = E_ESPERANDO_SALIR;
        m_uTiempoEspera = 0;

        m_uTicksCrearHumo = TICKS_CREAR_HUMO;

        m_AnguloBicho = TAngulo.MakeAnguloGrados(0);
        m_pSectorOrigen = null;

        m_uIdSonidoMarcha = 0;
        m_uIdSonidoMarchaFinal = 0;

        m_bHaPitado = false;
        m_bViajando = false;
        m_fDistanciaParaPitar = 0.0f;
    }

    public void LiberaVars() { }

    // ---------------------------

    public override void Run()
    {
        switch( m_uEstado )
        {
        case E_ESPERANDO_SALIR: run_esperando_salir(); break;
        case E_YENDO_A_DESTINO: run_yendo_a_destino(); break;
        default: break;
        }
    }

    /// <summary>
    /// Only sets m_bViajando; the state change happens on the next Run. The type check runs first,
    /// so only MSG_TRIGGER needs objParam to be a MsgTypeContainer.
    /// </summary>
    public override void RecibeMensaje( int _iMsg, System.Object objParam )
    {
        MsgTypeContainer pInfo = objParam as MsgTypeContainer;
        TMensaje tipoMsg = (TMensaje)_iMsg;

        if( TMensaje.MSG_TRIGGER == tipoMsg && pInfo.m_uint == m_uEventoSalir )
        {
            m_bViajando = true;
        }
    }

    // ---------------------------

    bool init( CMsb _pInitData )
    {
        bool returnval = false;

        String szEvento = _pInitData.FindKeyedStr("FLI_SALIDA_TREN", "");
        // An empty value leaves m_uEventoSalir at 0 from BorraVars.
        if (szEvento.Length > 0)
            m_uEventoSalir = Base.Str2Fli(szEvento);

        _pInitData.FindKeyedVector3( "POS_A", ref m_vPosA );
        _pInitData.FindKeyedVector3( "POS_B", ref m_vPosB );

        TVector3 vPosPitido = new TVector3();
        _pInitData.FindKeyedVector3( "POS_PITIDO", ref vPosPitido );
        // Measured in a straight line from POS_A to POS_PITIDO and compared each tick with the
        // engine's distance from POS_A.
        m_fDistanciaParaPitar = GlobalMembers.DistVector( m_vPosA, vPosPitido );

        GlobalMembers.SubVector( ref m_vVel, m_vPosB, m_vPosA );	GlobalMembers.NormalizeVector( ref m_vVel );
        GlobalMembers.ScaleVector( ref m_vVel, m_vVel, _pInitData.FindKeyedFloat( "VEL", 0.0f ) );
        // Heading comes from the horizontal part of m_vVel, and PostInit applies it to the engine
        // and every wagon.
        m_AnguloBicho.SetFromVector( m_vVel.x, m_vVel.y );

        m_uTiempoEspera = ( uint )_pInitData.FindKeyedInt( "TIEMPO_ESPERA", 0 );

        CMsb pMsbVagones = _pInitData.FindKey( "VAGONES" );
        if( pMsbVagones != null )
        {
            // Taken from the list length; PostInit and the movement loops index this many slots.
            m_uNumVagones = (uint)pMsbVagones.GetNumIndexed();
            for( uint i = 0; i < m_uNumVagones; ++i )
            {
                CMsb pMsbVagon = pMsbVagones.GetByIndex( (Int32)i );
                m_szVagones[i] = pMsbVagon.GetStr();
            }
        }

        CMsb pMsbOffsets = _pInitData.FindKey( "OFFSETS" );
        if( pMsbOffsets != null )
        {
            // Counted separately from the wagons. A wagon with no matching offset keeps 0 and
            // starts at POS_A.
            uint count = (uint)pMsbOffsets.GetNumIndexed();
            for( uint i = 0; i < count; ++i )
            {
                CMsb pMsbOffset = pMsbOffsets.GetByIndex( (Int32)i );
                m_apOffsets[i] = pMsbOffset.GetInt();
            }
        }

        if( !returnval )
            LiberaVars();

        return true;
    }

    // ---------------------------

    private void set_estado_espera()
    {
        m_bViajando = false;
        m_uEstado = E_ESPERANDO_SALIR;

        PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoMarcha);
        PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonidoMarchaFinal);
    }

    /// <summary>
    /// Every trip restarts from POS_A. Wagon i goes to POS_A plus the direction times
    /// m_apOffsets[i], so direction (1,0,0) with offset -200 puts it 200 behind POS_A on x.
    /// </summary>
    private void set_estado_yendo_a_destino()
    {
        m_uEstado = E_YENDO_A_DESTINO;

        TVector3 pos = new TVector3();
        TVector3 dir = new TVector3();

        // The engine moves before the first sound starts, so that sound begins at POS_A.
        m_pBicho.GetMotor().Teleport( m_pSectorOrigen, m_vPosA, m_pBicho.GetAngulo(), true );
        GlobalMembers.SubVector( ref dir, m_vPosB, m_vPosA );	GlobalMembers.NormalizeVector( ref dir );

        m_uIdSonidoMarcha = PrimSonidos.PlaySonidoFisicoBucladoPos( Base.STR2FLI('T', 'R', 'M', 'A'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, 1.0f );
        // The second loop sound follows the last wagon, or the engine when there are no wagons.
        m_uIdSonidoMarchaFinal = PrimSonidos.PlaySonidoFisicoBucladoPos( Base.STR2FLI('T', 'R', 'M', 'A'), ( m_uNumVagones > 0 ? m_apVagones[m_uNumVagones-1] : m_pBicho ).GetPos(), m_pBicho.m_nEscenario, 1.0f );

        CMapa pMapa = m_pBicho.GetSector().GetMapa();
        for( uint i = 0; i < m_uNumVagones; ++i )
        {
            GlobalMembers.ScaleVector( ref pos, dir, m_apOffsets[i] );
            GlobalMembers.AddVector( ref pos, pos, m_vPosA );

            // Each wagon's sector is looked up from its own new point in the engine's map.
            TSector pSector = pMapa.FindSector3D( pos );
            m_apVagones[i].GetMotor().Teleport( pSector, pos, m_apVagones[i].GetAngulo(), true );
        }

        m_bHaPitado = false;
    }

    // ---------------------------

    private void run_esperando_salir()
    {
        if( m_bViajando )
            set_estado_yendo_a_destino();
    }

    // ---------------------------

    private void run_yendo_a_destino()
    {
        // Moves the engine one m_vVel step and looks up the sector at the new point. The wagons
        // then take the same step, so the spacing set at departure holds.
        TVector3 posMaquina = m_pBicho.GetPos();
        GlobalMembers.AddVector( ref posMaquina, posMaquina, m_vVel );

        TSector pSector = m_pBicho.GetSector().GetMapa().FindSector3D( posMaquina );
        m_pBicho.GetMotor().Teleport( pSector, posMaquina, m_pBicho.GetAngulo(), true );

        mueve_vagones();

        // Plays once per trip, on the first tick the engine is at least m_fDistanciaParaPitar from
        // POS_A. Departure resets m_bHaPitado.
        if( !m_bHaPitado && GlobalMembers.DistVector( m_vPosA, m_pBicho.GetPos()) >= m_fDistanciaParaPitar )
        {
            PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI('T', 'R', 'P', 'I'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f );
            m_bHaPitado = true;
        }

        // Moves both sound emitters to the current engine position and to the last wagon, or the
        // engine when there are no wagons.
        PrimSonidos.UpdateFocoEmisorBucladoPos( m_uIdSonidoMarcha, m_pBicho.GetPos(), m_pBicho.m_nEscenario, 1.0f );
        PrimSonidos.UpdateFocoEmisorBucladoPos( m_uIdSonidoMarchaFinal, ( m_uNumVagones > 0 ? m_apVagones[m_uNumVagones-1] : m_pBicho ).GetPos(), m_pBicho.m_nEscenario, 1.0f );

        // -------------------
        // ¿Hemos terminado?
        // -------------------
        if( GlobalMembers.DistVector( posMaquina, m_vPosB ) < 15.0f )
            set_estado_espera();

        // Runs even on the arrival tick, after the state has switched to waiting. Arrival means
        // the new engine position is within 15 units of POS_B.
        run_particulas();
    }

    // ---------------------------

    private void run_particulas()
    {
        // Counts down and acts at 0, then reloads the counter, so particles update every
        // TICKS_CREAR_HUMO ticks. The count carries over between trips.
        if( m_uTicksCrearHumo > 0 )
        {
            --m_uTicksCrearHumo;
            if( m_uTicksCrearHumo == 0 )
            {
                TVector3 dir = new TVector3();
                TVector3 vel = new TVector3();
                GlobalMembers.SubVector( ref dir, m_vPosB, m_vPosA ); GlobalMembers.NormalizeVector( ref dir );

                // Particle velocity is the train's speed along the POS_A to POS_B direction.
                GlobalMembers.ScaleVector( ref vel, dir, (float)GlobalMembers.ModVector( m_vVel ) );

                // Places the origin 120 units ahead of the engine along that direction, raised by
                // ALTURA_CHIMENEA.
                GlobalMembers.ScaleVector( ref dir, dir, 120.0f );
                GlobalMembers.AddVector( ref dir, dir, m_pBicho.GetPos() ); dir.z += ALTURA_CHIMENEA;

                if ( pParticula == null )
				{
					pParticula = new CPSystemHumillo();
					// Any result other than 1 keeps the system, inactive, and wraps it in a
					// CVisualParticulas3D. A result of 1 discards it, so the next particle tick
					// tries again.
					if( pParticula.Init(GameToUnity.ParticleSystem.TrainSmoke, dir, vel, m_pBicho.m_nEscenario) != 1) 
					{
						pParticula.ActivarSistema( false );

						CVisualParticulas3D pVisualParticula = new CVisualParticulas3D( );
						pVisualParticula.Init( pParticula );

					}
					else
					{
						pParticula = null;
					}
				}
				else
				{
					pParticula.UpdateTrainSmokePos(dir, vel);
				}


                m_uTicksCrearHumo = TICKS_CREAR_HUMO;
            }
        }
    }

    // ---------------------------

    private void mueve_vagones()
    {
        // All wagons take the same m_vVel step, with sectors taken from the engine's map.
        CMapa pMapa = m_pBicho.GetSector().GetMapa();
        for( uint i = 0; i < m_uNumVagones; ++i )
        {
            TVector3 pos = m_apVagones[i].GetPos();
            GlobalMembers.AddVector( ref pos, pos, m_vVel );

            TSector pSector = pMapa.FindSector3D( pos );
            m_apVagones[i].GetMotor().Teleport( pSector, pos, m_apVagones[i].GetAngulo(), true );
        }
    }

    // ---------------------------

    public override int Serialise( ISavRW _pRW )
    {
        // Field order is the save layout and must match on read and write. m_uNumVagones is read
        // before the pointer loop that uses it as its bound. The particle system is not stored and
        // is created again on the first particle tick after a load.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if( IsOk() )
        {
            m_vPosA = _pRW.savType( m_vPosA );
            m_vPosB = _pRW.savType( m_vPosB );
            m_vVel = _pRW.savType( m_vVel );

            m_vPosParticulas = _pRW.savType( m_vPosParticulas );

            m_uNumVagones = _pRW.savType( m_uNumVagones );
            m_szVagones = _pRW.savStandardSerialise( m_szVagones );
            m_apOffsets = _pRW.savStandardSerialise( m_apOffsets );

            m_uEventoSalir = _pRW.savType( m_uEventoSalir );
            m_uEstado = _pRW.savType( m_uEstado );
            m_uTiempoEspera = _pRW.savType( m_uTiempoEspera );

            m_uTicksCrearHumo = _pRW.savType( m_uTicksCrearHumo );

            m_uIdSonidoMarcha = _pRW.savType( m_uIdSonidoMarcha );
            m_uIdSonidoMarchaFinal = _pRW.savType( m_uIdSonidoMarchaFinal );

            m_bHaPitado = _pRW.savType( m_bHaPitado );
            m_bViajando = _pRW.savType( m_bViajando );
            m_fDistanciaParaPitar = _pRW.savType( m_fDistanciaParaPitar );

            m_AnguloBicho = _pRW.savType( m_AnguloBicho );
            for( int i = 0; i < m_uNumVagones; ++i )
                m_apVagones[i] = _pRW.savPtr( m_apVagones[i] );
            m_pSectorOrigen = _pRW.savPtr( m_pSectorOrigen );
        }
        return 0;
    }
}
