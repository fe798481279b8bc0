/// <summary>
/// Drives a sector door. The door has one leaf, or two for a double door, and each leaf swings 90
/// degrees over a fixed number of frames. The door's sector is raised to ceiling height when the
/// door is closed and returned to its floor height when it is open. Init reads the keyed data and
/// Attach registers the creature as a door. PostInit measures the heights, builds the leaf
/// animators and collision volumes, finds the points on each side and sets the starting state.
/// Messages drive the state machine, Run advances it each tick along with the spark effect and the
/// animators, and m_info is the record handed to the creature through SetTipoBicho.
/// </summary>
public class CComporPuertaSector : CCompor {
	/// <summary>
	/// One spark of the shock effect: its particle index in the manager, the ticks left before it
	/// is shown, and whether it has already been shown.
	/// </summary>
	private class TChispazo {
		public uint uID;
		public uint uTiempoAparicion;
		public bool bVisible;
	}

	/// <summary>
	/// Values of m_ustate; each state entered also copies its value into m_info.uEstadoPublico,
	/// which BorraVars starts at ST_CLOSED.
	/// </summary>
	const uint ST_OPENING = 0;
	const uint ST_CLOSING = 1;
	const uint ST_OPENED = 2;
	const uint ST_CLOSED = 3;
	const uint ST_ALSERFORZADA = 4;

	/// <summary>
	/// Each opening or closing frame turns ANG_APERTURA / NUM_FRAMES = 90 / 12 = 7.5 degrees.
	/// Forcing turns NUM_FRAMES_AL_FORZAR of those steps, 15 degrees, and lowers m_unumframes by
	/// the same count.
	/// </summary>
	const uint NUM_FRAMES = 12;
	const uint NUM_FRAMES_AL_FORZAR = 2;

	/// <summary>
	/// Distance along the door's perpendicular, measured from its midpoint, at which PostInit
	/// probes for the sectors in front and behind.
	/// </summary>
	const float MIN_DIST_FROM_DOOR = 40;
	const float ANG_APERTURA = 90;

	/// <summary>
	/// Close-sound volume for 2D scenarios; other scenarios use 0.75.
	/// </summary>
	const float VOL_MITAD_DEFECTO = 0.35f;
	const float GROSOR_VOLCOL = 5;
	const float ALTURA_VOL_PARTICULAS_CHISPAZO = 70;

	/// <summary>
	/// Spark effect: the number of particles, then the upper and lower bounds passed to
	/// GetRandUnsigned for each particle's lifetime.
	/// </summary>
	const uint NUM_CHORROS_PARTICULAS_CHISPAZO = 17;
	const uint TIEMPO_VIDA_CHISPAZO_MAYOR = 7;
	const uint TIEMPO_VIDA_CHISPAZO_MENOR = 3;

	/// <summary>
	/// Door record passed to the creature through SetTipoBicho. It carries the lock, forcing,
	/// electrification and open state, the public state and the points on each side.
	/// </summary>
	TInfoPuertaSector m_info = new TInfoPuertaSector();
	string m_szabifile;
	uint m_ustate;
	bool m_bbeginopened;
	float m_fvolalto, m_fvolancho, m_fvolgrosor;
	/// <summary>
	/// Frames in a full motion. It starts at NUM_FRAMES and is lowered by NUM_FRAMES_AL_FORZAR when
	/// the door is forced; m_uactualframe counts the frames done in the current motion.
	/// </summary>
	uint m_unumframes;
	TVector3 m_basep0, m_basep1;
	uint m_uactualframe;
	/// <summary>
	/// Leaf angles in the closed pose, set in init_animador. Run measures the opening angle from
	/// the left one.
	/// </summary>
	TAngulo m_closedangleleft, m_closedangleright;
	bool m_bCambiaFlagOclusor;
	/// <summary>
	/// Sector floor height used while open, the ceiling height used while closed (the highest end
	/// of any twin wall), and the height currently applied.
	/// </summary>
	float m_fAlturaInicial, m_fAlturaTecho, m_fAlturaActual;
	bool m_bdoble;
	/// <summary>
	/// Collision volumes for the left leaf and, on double doors, the right leaf. They are
	/// registered with g_pMundo and unregistered in LiberaVars.
	/// </summary>
	TVolColEspecial m_pVolColEspSimple, m_pVolColEspDoble;

	CAnimChumis m_animleft = new CAnimChumis();
	CAnimChumis m_animright = new CAnimChumis();

	CRandom m_Randomizer = new CRandom();

	/// <summary>
	/// Non-null only while a shock effect runs. Run then calls run_fx_electricidad, and electrocuta
	/// will not start a second effect.
	/// </summary>
	CGestorParticulas m_pParticulasChispazo;
	CLinkedList<TChispazo> m_Chispazos = new CLinkedList<TChispazo>();

	public CComporPuertaSector() {
		m_bOk = false;
	}

	public override int Init( CMsb _pdata ) {
		// End and BorraVars run first, so a repeated Init starts from defaults. A result of 1 from
		// base.Init aborts; any other value carries on into the sound preloads.
		End();

		BorraVars();

		var r = base.Init( _pdata ); if ( r == 1 ) { return 1; }

		m_szabifile = _pdata.FindKeyedStr( "ABIFILE", "" );
		m_fvolalto = _pdata.FindKeyedFloat( "ALTO", 0 );
		m_fvolgrosor = _pdata.FindKeyedFloat( "GROSOR", 0 );
		_pdata.FindKeyedVector3( "BASE_P0", ref m_basep0 );
		_pdata.FindKeyedVector3( "BASE_P1", ref m_basep1 );
		m_bbeginopened = _pdata.FindKeyedBool( "ABIERTA", false );
		m_bdoble = _pdata.FindKeyedBool( "DOBLE", false );
		m_bCambiaFlagOclusor = _pdata.FindKeyedBool( "CAMBIA_FLAG_OCLUSOR", true );

		if ( _pdata.FindKey( "BLOQUEADA_DERECHA" ) != null || _pdata.FindKey( "BLOQUEADA_IZQUIERDA" ) != null ) m_info.bbloqueada = true; // Algunos datos antiguos todavía tienen los tags <BLOQUEADA_IZQUIERDA> y <BLOQUEADA_DERECHA>
		else m_info.bbloqueada = _pdata.FindKeyedBool( "BLOQUEADA", false );

		if ( _pdata.FindKey( "FORZABLE_DERECHA" ) != null || _pdata.FindKey( "FORZABLE_IZQUIERDA" ) != null ) m_info.bforzable = true; // Algunos datos antiguos todavía tienen los tags <FORZABLE_IZQUIERDA> y <FORZABLE_DERECHA>
		else m_info.bforzable = _pdata.FindKeyedBool( "FORZABLE", false );

		// TIPO_PUERTA names map to codes 0 to 7. A missing key or an unknown name leaves code 0,
		// the same code as "PUERTA".
		m_info.iTipoPuerta = 0;
		CMsb tipoPuerta = _pdata.FindKey( "TIPO_PUERTA" );
		if ( tipoPuerta != null ) {
			string strTipoPuerta = tipoPuerta.GetStr();
			if ( Base.strcmp( strTipoPuerta, "PUERTA" ) == 0 ) m_info.iTipoPuerta = 0;
			else if ( Base.strcmp( strTipoPuerta, "TRAMPILLA_SUBMARINA" ) == 0 ) m_info.iTipoPuerta = 1;
			else if ( Base.strcmp( strTipoPuerta, "PASO_ENTRE_INTERIORES" ) == 0 ) m_info.iTipoPuerta = 2;
			else if ( Base.strcmp( strTipoPuerta, "AGUJERO" ) == 0 ) m_info.iTipoPuerta = 3;
			else if ( Base.strcmp( strTipoPuerta, "AVION" ) == 0 ) m_info.iTipoPuerta = 4;
			else if ( Base.strcmp( strTipoPuerta, "PUERTA_SUBMARINA_AGACHADO" ) == 0 ) m_info.iTipoPuerta = 5;
			else if ( Base.strcmp( strTipoPuerta, "PUERTA_ACUATICA" ) == 0 ) m_info.iTipoPuerta = 6;
			else if ( Base.strcmp( strTipoPuerta, "PUERTA_ESCALA" ) == 0 ) m_info.iTipoPuerta = 7;
		}

		// Each preload runs only while r is still 0, so the first nonzero result skips the rest
		// and becomes the return value.
		if ( r == 0 ) { r = PrimSonidos.PreloadSonido( Base.STR2FLI( 'A', 'B', 'P', 'T' ) ); }
		if ( r == 0 ) { r = PrimSonidos.PreloadSonido( Base.STR2FLI( 'C', 'E', 'P', 'U' ) ); }
		if ( r == 0 ) { r = PrimSonidos.PreloadSonido( Base.STR2FLI( 'P', 'T', 'Z', 'O' ) ); }

		return r;
	}

	public override void End() {
		// Only an initialised component releases its volumes and ends its base, so calling End
		// before any Init does nothing.
		if ( IsOk() ) { LiberaVars(); base.End(); }
	}

	/// <summary>
	/// Restores every field to its default. Resetting m_unumframes to NUM_FRAMES undoes any earlier
	/// forcing. Init and save loading call this first.
	/// </summary>
	public void BorraVars() {
		m_fAlturaInicial = 0.0f;
		m_fAlturaTecho = 0.0f;
		m_fAlturaActual = 0.0f;
		m_ustate = 0;
		m_bbeginopened = false;
		m_szabifile = "";
		m_fvolalto = 0;
		m_fvolancho = 0;
		m_fvolgrosor = 0;
		m_uactualframe = 0;
		m_bCambiaFlagOclusor = false;

		m_bdoble = false;
		m_pVolColEspSimple = null;
		m_pVolColEspDoble = null;

		m_unumframes = NUM_FRAMES;

		m_pParticulasChispazo = null;

		m_basep0 = TVector3.Zero;
		m_basep1 = TVector3.Zero;
		m_closedangleleft.SetGrados( 0 );
		m_closedangleright.SetGrados( 0 );
		m_info.babierta = false;
		m_info.bNoPasaNiDios = false;
		m_info.vp0 = TDescriptorPosicion.MakeDescPos( TVector3.Zero, null );
		m_info.vp1 = TDescriptorPosicion.MakeDescPos( TVector3.Zero, null );
		m_info.bCandada = false;
		m_info.bElectrificable = false;
		m_info.bElectrificada = false;
		m_info.uEstadoPublico = ST_CLOSED;
	}

	public void LiberaVars() {
		// Each volume is unregistered from the world and its polygon reference cleared before the
		// field is nulled.
		if ( m_pVolColEspSimple != null ) { Globals.g_pMundo.UnregVolColisionEspecial( m_pVolColEspSimple ); m_pVolColEspSimple.pVolCol = null; m_pVolColEspSimple = null; }
		if ( m_pVolColEspDoble != null ) { Globals.g_pMundo.UnregVolColisionEspecial( m_pVolColEspDoble ); m_pVolColEspDoble.pVolCol = null; m_pVolColEspDoble = null; }
		m_pParticulasChispazo = null;
	}

	public override int Attach( CBicho pBicho ) {
		// For the creature token "PUS_HLD14_8", base point 1 is replaced by a fixed position
		// before the base attach. Every later use of m_basep1 sees this value.
		if ( Base.stricmp( pBicho.GetToken(), "PUS_HLD14_8" ) == 0 ) {
			m_basep1 = new TVector3( -147.0f, -85.0f, -41.0f );
		}
		var r = base.Attach( pBicho ); if ( r == 1 ) { return 1; }
		// Marks the creature as a sector door with m_info as its data, sets usable bit 22, and
		// sets flags 25 and 30 on its sector.
		m_pBicho.SetTipoBicho( TipoBicho.TPB_PUERTASECTOR, m_info );
		m_pBicho.GetFlagsUsable().Set( 1u<<22 );
		Globals.g_pMundo.GetCambiaSectores().ActivaFlags( m_pBicho.GetSector(), 1u<<25 | 1u<<30 );
		m_info.pBichoPadre = pBicho;
		return r;
	}

	public override void Detach() {
		m_pBicho.SetTipoBicho( TipoBicho.TPB_NULL, 0 );
		m_pBicho.GetFlagsUsable().Clear( 1u<<22 );
		Globals.g_pMundo.GetCambiaSectores().DesactivaFlags( m_pBicho.GetSector(), 1u<<25 );
		Globals.g_pMundo.DelPuertaSector( m_pBicho );
		base.Detach();
	}

	public override void PostInit() {
		// Post-init door flags override Init: bit 0 sets bCandada, bit 2 bElectrificable, bit 3
		// bElectrificada and bit 5 m_bbeginopened. The ABIERTA value read in Init is therefore
		// replaced here.
		CFlags flags = Globals.g_pMundo.GetModifDatPostInit().GetFlagsPuerta( m_pBicho.GetToken() );
		m_info.bCandada = flags.IsSetFlagNum( 0 );
		m_info.bElectrificable = flags.IsSetFlagNum( 2 );
		m_info.bElectrificada = flags.IsSetFlagNum( 3 );
		m_bbeginopened = flags.IsSetFlagNum( 5 );

		// Obtiene la altura inicial del sector de la puerta y, recorriendo todas las paredes, ve cuál es la
		//  pared más alta para usarla como altura del techo.
		{
			TSector pSector = m_pBicho.GetSector();
			if ( pSector != null ) {
				m_fAlturaInicial = m_fAlturaActual = pSector.EcuacionPlano[2];
				// Starts at the smallest positive normal float, so any higher wall end becomes the
				// ceiling. Heights come from each wall's twin, and walls without a twin are
				// skipped.
				m_fAlturaTecho = 1.1754944e-38f;
				{
					int numParedes = pSector.GetNumParedes();
					for ( int i = 0; i < numParedes; i++ ) {
						TPared pParedMia = pSector.GetPared( (uint)i ).GetGemela();
						if ( pParedMia != null ) {
							if ( pParedMia.GetZInicial() > m_fAlturaTecho ) { m_fAlturaTecho = pParedMia.GetZInicial(); }
							if ( pParedMia.GetZFinal() > m_fAlturaTecho ) { m_fAlturaTecho = pParedMia.GetZFinal(); }
						}
					}
				}
			}
		}

		// Must run before registra_volcol_especiales, which reads m_fvolancho and
		// m_closedangleleft set here.
		init_animador();

		// Calcula qué punto queda delante y cuál queda detrás para poder saber en cuál de ellos comprobar si
		//  el sector es accesible.
		TVector3 posMedia = new TVector3();
		// vDir is the unit vector from p1 to p0, and vDirPerp is vDir turned 90 degrees in XY.
		// With p0=(100,0,0) and p1=(0,0,0): vDirPerp=(0,1,0), posMedia=(50,0,0), posDel=(50,40,0),
		// posDet=(50,-40,0) and posMasArria=(50,10,0).
		TVector3 vDir = new TVector3();
		TVector3 vDirPerp = new TVector3();
		TVector3 posDel = new TVector3();
		TVector3 posDet = new TVector3();
		TVector3 posMasArria = new TVector3();
		GlobalMembers.AddVector( ref posMedia, m_basep0, m_basep1 );
		GlobalMembers.ScaleVector( ref posMedia, posMedia, 0.5f );
		GlobalMembers.SubVector( ref vDir, m_basep0, m_basep1 );
		GlobalMembers.NormalizeVector( ref vDir );
		vDirPerp.x = -vDir.y;
		vDirPerp.y = vDir.x;
		vDirPerp.z = 0.0f;
		GlobalMembers.ScaleVector( ref posDel, vDirPerp, MIN_DIST_FROM_DOOR );
		GlobalMembers.ScaleVector( ref posDet, vDirPerp, -MIN_DIST_FROM_DOOR );
		GlobalMembers.ScaleVector( ref posMasArria, vDirPerp, 10 );
		GlobalMembers.AddVector( ref posDel, posDel, posMedia );
		GlobalMembers.AddVector( ref posDet, posDet, posMedia );
		GlobalMembers.AddVector( ref posMasArria, posMasArria, posMedia );
		CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById( m_pBicho.m_nEscenario );
		TSector pSecOrig = pMapa.FindSector3D( posMedia );
		// vp0 takes the sector reached toward posDel, and vp1 the sector toward posDet.
		// vPuntoDetras is found toward the point 10 units on the posDel side, while
		// vPuntoDelante's sector is left null.
		find_sector_valido( pMapa, pSecOrig, posMedia, posDel, ref m_info.vp0.pSector, ref m_info.vp0.Posicion );
		find_sector_valido( pMapa, pSecOrig, posMedia, posDet, ref m_info.vp1.pSector, ref m_info.vp1.Posicion );
		find_sector_valido( pMapa, pSecOrig, posMedia, posMasArria, ref m_info.vPuntoDetras.pSector, ref m_info.vPuntoDetras.Posicion );
		m_info.vPuntoDelante.pSector = null;

		// The rotation pivot is base point 0, where the left leaf stands.
		m_info.vPosRotacion = m_basep0;
		m_info.angAnguloGirado = TAngulo.c_ZeroAng;
		m_info.vPosMedia = posMedia;
		Globals.g_pMundo.AddPuertaSector( m_pBicho );
		// The volumes must exist before offset_anim_angle below, which writes their angles.
		registra_volcol_especiales();
		// A door that starts open swings its leaves the full 90 degrees in one step. A closed door
		// raises its sector with the atomic flag change, so it blocks at once. Either way the
		// animations end held still.
		if ( m_bbeginopened ) {
			set_state( ST_OPENED );
			offset_anim_angle( ANG_APERTURA );
			m_info.angAnguloGirado.SetGrados( ANG_APERTURA );
			m_info.uEstadoPublico = ST_OPENED;
		} else {
			set_state( ST_CLOSED );
			activate_sector( false, true );
		}
		set_anim_quieto( true );

		// Seeding from the token gives each door its own repeatable spark layout.
		m_Randomizer.Init( m_pBicho.GetToken() );
	}

	/// <summary>
	/// After a load: reapplies the saved sector height and relinks m_info to the creature. It then
	/// rebuilds the unsaved collision volumes and gives them the restored leaf angles instead of
	/// the closed pose.
	/// </summary>
	public override void PostCarga() {
		if ( m_pBicho != null ) {
			TSector sec = m_pBicho.GetSector();
			if ( sec != null ) {
				sec.ChangeAltura( m_fAlturaActual );
			}
		}
		m_pBicho.SetTipoBicho( TipoBicho.TPB_PUERTASECTOR, m_info );
		m_info.pBichoPadre = m_pBicho;
		registra_volcol_especiales();
		// Actualiza los vol col especiales.
		m_pVolColEspSimple.tAng.CopyFrom( m_animleft.GetAngulo() );
		if ( m_bdoble ) m_pVolColEspDoble.tAng.CopyFrom( m_animright.GetAngulo() );

		m_Randomizer.Init( m_pBicho.GetToken() );

		if ( m_animleft.GetControladorAnm3D() != null ) {
			m_animleft.GetControladorAnm3D().m_abiPrefab.SetDisableShadowCasting( true, true );
		}

		if ( m_animright.GetControladorAnm3D() != null ) {
			m_animright.GetControladorAnm3D().m_abiPrefab.SetDisableShadowCasting( true, true );
		}
	}

	public override void RecibeMensaje( int _imsg, object _uparam ) {
		switch ( (TMensaje)_imsg ) {
			// A shock replaces the requested motion: when electrocuta hits the sender, the door
			// neither opens nor closes.
			case TMensaje.MSG_ABRE_PUERTASECTOR: if ( !electrocuta( (CBicho)_uparam ) ) { set_state( ST_OPENING ); } break;
			case TMensaje.MSG_CIERRA_PUERTASECTOR: if ( !electrocuta( (CBicho)_uparam ) ) { set_state( ST_CLOSING ); } break;
			case TMensaje.MSG_FUERZA_CERRADURA: set_state( ST_ALSERFORZADA ); break;
			// Setting bNoPasaNiDios also starts closing the door if it is open.
			case TMensaje.MSG_QUE_NO_PASE_NI_DIOS: m_info.bNoPasaNiDios = true; if ( m_info.EstaAbierta() ) set_state( ST_CLOSING ); break;
			case TMensaje.MSG_QUE_PASE_EL_QUE_PUEDA: m_info.bNoPasaNiDios = false; break;
			case TMensaje.MSG_ABRE_CANDADO: m_info.bCandada = false; break;
			// Only electrifiable doors can be switched on or off.
			case TMensaje.MSG_ENCIENDETE: if ( m_info.bElectrificable && !m_info.bElectrificada ) { m_info.bElectrificada = true; } break;
			case TMensaje.MSG_APAGATE: if ( m_info.bElectrificable && m_info.bElectrificada ) { m_info.bElectrificada = false; } break;
		}
	}

	public override void Run() {
		// Only the moving states have per-tick work; ST_OPENED and ST_CLOSED do nothing here.
		switch ( m_ustate ) {
			case ST_OPENING: run_opening(); break;
			case ST_CLOSING: run_closing(); break;
			case ST_ALSERFORZADA: run_al_ser_forzada(); break;
		}

		if ( m_pParticulasChispazo != null ) { run_fx_electricidad(); }

		// The left leaf's current angle minus its closed angle; for example, 45 degrees after six
		// opening frames of 7.5.
		m_info.angAnguloGirado.SetResta( m_animleft.GetAngulo(), m_closedangleleft );

		run_animadores();
	}

	public CAnimChumis GetAnimLeft() { return m_animleft; }
	public CAnimChumis GetAnimRight() { return m_animright; }

	/********************************/
	void find_sector_valido( CMapa _pmap, TSector _psecorig, TVector3 _vorig, TVector3 _vdest, ref TSector _pdestsec, ref TVector3 _destpos ) {
		// Casts a ray in XY from _vorig toward _vdest. With no exit wall, _destpos stays _vdest
		// and _pdestsec is left unchanged. If the sector beyond that wall lacks _vdest, the point
		// moves to where the ray leaves that sector (lambda 0.5 on a 40-unit offset gives 20
		// units), drops to its floor and is pulled toward its centroid.
		_destpos = _vdest;
		TPared ppared = null;
		float dx = _vdest.x - _vorig.x;
		float dy = _vdest.y - _vorig.y;
		_pmap.GetLambdaSalidaSector( _psecorig, _vorig, new TVector2( dx, dy ), ref ppared );
		if ( ppared != null ) {
			_pdestsec = ppared.GetOtroSector();
			if ( _pdestsec != null && !_pdestsec.PuntoEnSector( _vdest.x, _vdest.y ) ) {
				float lambdasector = _pmap.GetLambdaSalidaSector( _pdestsec, _vorig, new TVector2( dx, dy ), ref ppared );
				_destpos.x = _vorig.x + lambdasector * dx;
				_destpos.y = _vorig.y + lambdasector * dy;
				_destpos.z = _pdestsec.GetAltura( _destpos.x, _destpos.y );
				_pdestsec.TiraHaciaCentroide( ref _destpos );
			}
		}
	}

	/********************************/
	void set_state( uint _unewstate ) {
		// on_enter_state runs before m_ustate changes, so inside it m_ustate still holds the
		// previous state. The repeat and reversal checks depend on this order.
		on_leave_state( m_ustate );
		on_enter_state( _unewstate );
		m_ustate = _unewstate;
	}

	/********************************/
	void on_leave_state( uint _uoldstate ) {
	}

	/********************************/
	void on_enter_state( uint _unewstate ) {
		switch ( _unewstate ) {
		case ST_OPENING: {
				// An open request while the door is already opening is ignored, so the sound and
				// frame count do not restart.
				if ( m_ustate != _unewstate ) {
					// meter en lista de movedores.
					if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) == 0 ) { Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true ); }

					// play opening sound.
					PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI( 'A', 'B', 'P', 'T' ), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f );
					// A reversal keeps the leaf where it is. If closing had done 5 of 12 frames,
					// opening starts at frame 7 and runs the remaining 5; from any other state it
					// starts at 0.
					m_uactualframe = ( m_ustate == ST_CLOSING ) ? m_unumframes - m_uactualframe : 0;
					set_anim_quieto( false );

					m_info.uEstadoPublico = ST_OPENING;
				}
			} break;
		case ST_CLOSING: {
				if ( m_ustate != _unewstate ) {
					// meter en lista de movedores.
					if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) == 0 ) { Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true ); }

					// play closing sound.
					PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI( 'C', 'E', 'P', 'U' ), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, 0.75f );
					m_uactualframe = ( m_ustate == ST_OPENING ) ? m_unumframes - m_uactualframe : 0;
					// The sector rises to ceiling height as soon as closing begins, with its flags
					// deferred. Opening lowers it only on reaching ST_OPENED.
					activate_sector( false, false );
					m_info.babierta = false;
					set_anim_quieto( false );

					m_info.uEstadoPublico = ST_CLOSING;
				}
			} break;
		case ST_OPENED: {
				// Lowers the sector to floor height, applies its flags at once, then forces a
				// change notification for the sector.
				activate_sector( true, false );
				m_info.babierta = true;
				update_zonasel_angle();
				set_anim_quieto( true );

				m_info.uEstadoPublico = ST_OPENED;
				Globals.g_pMundo.GetCambiaSectores().FuerzaNotificacionCambio( m_pBicho.GetSector() );

				// sacar de la lista de movedores.
				if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) != 0 ) { Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true ); }
			} break;
		case ST_CLOSED: {
				m_info.babierta = false;
				update_zonasel_angle();
				set_anim_quieto( true );

				m_info.uEstadoPublico = ST_CLOSED;

				// sacar de la lista de movedores.
				if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) != 0 ) { Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true ); }
			} break;
		case ST_ALSERFORZADA: {
				// Forcing clears both the lock and forcing flags and lowers m_unumframes by 2.
				// From 12 that gives 10, so a later open from ST_CLOSED turns 10 × 7.5 = 75
				// degrees on top of the 15 the forcing added, reaching 90.
				m_info.bbloqueada = false;
				m_info.bforzable = false;
				m_uactualframe = 0;
				m_unumframes -= NUM_FRAMES_AL_FORZAR;

				set_anim_quieto( false );
				// meter en lista de movedores.
				if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) == 0 ) { Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true ); }
			} break;
		default: { } break;
		}
	}


	/********************************/
	void init_animador() {
		// Leaf width is the distance between the base points. The polygon spans x from 0 to that
		// width (half of it on a double door) and y ± half the thickness: width 80 on a double
		// door with thickness 6 gives x 0..40 and y -3..3.
		TVector3 vDirLado = new TVector3();
		GlobalMembers.SubVector( ref vDirLado, m_basep1, m_basep0 );
		m_fvolancho = GlobalMembers.ModVector( vDirLado );

		TVector2[] pv2Pol = new TVector2[4] {
			new TVector2(0,0),
			new TVector2(1,0),
			new TVector2(1,0),
			new TVector2(0,0)
		};

		float m_fvolgrosorMitad = m_fvolgrosor * 0.5f;
		pv2Pol[0].y = -m_fvolgrosorMitad;
		pv2Pol[1].y = -m_fvolgrosorMitad;
		pv2Pol[2].y = m_fvolgrosorMitad;
		pv2Pol[3].y = m_fvolgrosorMitad;

		float verticeDer = m_bdoble ? m_fvolancho * 0.5f : m_fvolancho;
		pv2Pol[1].x *= verticeDer;
		pv2Pol[2].x *= verticeDer;

		// An Init result of 1 leaves that leaf unplaced. The left leaf stands at p0 facing p1, and
		// the right leaf at p1 facing back toward p0.
		if ( m_animleft.Init( m_pBicho.m_nEscenario, m_szabifile, null, m_pBicho.GetToken(), ETipoVisualDinamico.TVD_NORMAL ) != 1 ) {
			m_animleft.SetPosicion( m_basep0 );
			m_closedangleleft.SetFromVector( vDirLado.x, vDirLado.y );
			m_animleft.SetAngulo( m_closedangleleft );
			m_animleft.InitVolPoligono( 4, pv2Pol, m_fvolalto );
			m_animleft.GetControladorAnm3D().m_abiPrefab.SetDisableShadowCasting( true, true );
		}

		if ( m_bdoble ) {
			if ( m_animright.Init( m_pBicho.m_nEscenario, m_szabifile, null, m_pBicho.GetToken(), ETipoVisualDinamico.TVD_NORMAL ) != 1 ) {
				m_animright.SetPosicion( m_basep1 );
				m_closedangleright.SetFromVector( -vDirLado.x, -vDirLado.y );
				m_animright.SetAngulo( m_closedangleright );
				m_animright.InitVolPoligono( 4, pv2Pol, m_fvolalto );
				m_animright.GetControladorAnm3D().m_abiPrefab.SetDisableShadowCasting( true, true );
			}
		}
	}

	/********************************/
	void run_opening() {
		// Turns 7.5 degrees per tick until m_unumframes frames are done; the following tick enters
		// ST_OPENED.
		if ( m_uactualframe < m_unumframes ) {
			offset_anim_angle( (ANG_APERTURA / NUM_FRAMES) );
			m_uactualframe++;
		} else {
			set_state( ST_OPENED );
		}
	}

	/********************************/
	void run_closing() {
		if ( m_uactualframe < m_unumframes ) {
			offset_anim_angle( -(ANG_APERTURA / (NUM_FRAMES)) );
			m_uactualframe++;
		} else {
			// Play door close sound
			float v0 = Globals.g_pMundo.GetDescEscenario( m_pBicho.m_nEscenario ).Is2D() ? VOL_MITAD_DEFECTO : 0.75f;
			PrimSonidos.PlaySonidoFisicoPos( Base.STR2FLI( 'P', 'T', 'Z', 'O' ), m_pBicho.GetPos(), m_pBicho.m_nEscenario, null, v0 );
			set_state( ST_CLOSED );
		}
	}

	/********************************/
	void run_al_ser_forzada() {
		// Counts against NUM_FRAMES_AL_FORZAR, not m_unumframes: two 7.5-degree steps, then
		// ST_CLOSED with the leaf turned 15 degrees. Entering ST_CLOSED leaves the sector height
		// as it was.
		if ( m_uactualframe < NUM_FRAMES_AL_FORZAR ) {
			offset_anim_angle( (ANG_APERTURA / NUM_FRAMES) );
			m_uactualframe++;
		} else {
			set_state( ST_CLOSED );
		}
	}

	/********************************/
	void run_animadores() {
		if ( m_animleft.IsOk() ) { m_animleft.Run(); }
		if ( m_animright.IsOk() ) { m_animright.Run(); }
	}

	/********************************/
	void activate_sector( bool _bactivate, bool _batomic = false ) {
		// Open: the sector returns to floor height, flag 16 is cleared, flag 0 set, and flag 1
		// cleared when m_bCambiaFlagOclusor. Closed: the sector rises to the ceiling. The atomic
		// path sets the reverse flags directly; otherwise flags 16 and, if enabled, 1 go to
		// RegistraSectorConBichos with vp0's sector.
		TSector p = m_pBicho.GetSector();
		CCambiaSectores cs = Globals.g_pMundo.GetCambiaSectores();
		if ( _bactivate ) {
			m_fAlturaActual = m_fAlturaInicial;
			p.ChangeAltura( m_fAlturaActual );
			cs.DesactivaFlags( p, 1u<<16 );
			cs.ActivaFlags( p, 1u<<0 );
			if ( m_bCambiaFlagOclusor ) { cs.DesactivaFlags( p, 1u<<1 ); }
		} else {
			m_fAlturaActual = m_fAlturaTecho;
			p.ChangeAltura( m_fAlturaActual );
			if ( _batomic ) { cs.DesactivaFlags( p, 1u<<0 ); cs.ActivaFlags( p, 1u<<16 ); if ( m_bCambiaFlagOclusor ) { cs.ActivaFlags( p, 1u<<1 ); } }
			else { Globals.g_pMundo.RegistraSectorConBichos( p, m_info.vp0.pSector, (uint)((m_bCambiaFlagOclusor ? 1<<1 : 0) | 1<<16), 1u ); }
		}
	}

	/********************************/
	void offset_anim_angle( float _fdegs ) {
		// The left leaf turns by +_fdegs and the right by -_fdegs, so the two mirror each other.
		// Each volume copies its leaf's angle, so the volumes must already be registered.
		TAngulo angulo = default(TAngulo);
		angulo.CopyFrom( m_animleft.GetAngulo() );
		angulo.SetGrados( angulo.GetGrados() + _fdegs );
		m_animleft.SetAngulo( angulo );
		m_pVolColEspSimple.tAng.CopyFrom( angulo );
		if ( m_bdoble ) {
			angulo.CopyFrom( m_animright.GetAngulo() );
			angulo.SetGrados( angulo.GetGrados() - _fdegs );
			m_animright.SetAngulo( angulo );
			m_pVolColEspDoble.tAng.CopyFrom( angulo );
		}
		update_zonasel_angle();
	}

	/********************************/
	void update_zonasel_angle() {
		// The cast throws if the selection zone is not a CZonaSelPuertas.
		var zsPuerta = (CZonaSelPuertas)m_pBicho.GetZonaSeleccion();
		zsPuerta.SetAng1( m_animleft.GetAngulo() );
		if ( m_bdoble ) { zsPuerta.SetAng2( m_animright.GetAngulo() ); }
	}

	/********************************/
	void registra_volcol_especiales() {
		// Every call builds new volumes and replaces the fields. Each volume is anchored at its
		// leaf's base point and closed angle, in the sector FindSectorCercano returns, with the
		// creature's position and sector as secondary.
		float volgrosor = GROSOR_VOLCOL;
		float volanchosimple = m_bdoble ? m_fvolancho * 0.5f : m_fvolancho;
		float alturaVol = m_fvolalto;

		// The collision box is 10 units thick (±5) and uses the full door width, or half of it
		// for each leaf of a double door.
		m_pVolColEspSimple = new TVolColEspecial();
		if ( m_pVolColEspSimple != null ) {
			CVolColisionPoligonal pVolCol = new CVolColisionPoligonal();
			if ( pVolCol != null ) {
				TVector2[] pv2Col = new TVector2[4];
				pv2Col[3] = new TVector2( 0, -volgrosor );
				pv2Col[2] = new TVector2( volanchosimple, -volgrosor );
				pv2Col[1] = new TVector2( volanchosimple, volgrosor );
				pv2Col[0] = new TVector2( 0, volgrosor );
				pVolCol.Init( alturaVol, 4, pv2Col );
				m_pVolColEspSimple.pVolCol = pVolCol;
				m_pVolColEspSimple.vPos = m_basep0;
				m_pVolColEspSimple.tAng.CopyFrom( m_closedangleleft );
				m_pVolColEspSimple.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano( m_pBicho.GetPos(), m_basep0, m_pBicho.GetSector() );
				m_pVolColEspSimple.vPosSecundaria = m_pBicho.GetPos();
				m_pVolColEspSimple.pSectorSecundario = m_pBicho.GetSector();
				m_pVolColEspSimple.SetFlags( 0x6 );
				Globals.g_pMundo.RegVolColisionEspecial( m_pVolColEspSimple );
			}
		}

		if ( m_bdoble ) {
			m_pVolColEspDoble = new TVolColEspecial();
			if ( m_pVolColEspDoble != null ) {
				CVolColisionPoligonal pVolCol = new CVolColisionPoligonal();
				if ( pVolCol != null ) {
					TVector2[] pv2Col = new TVector2[4];
					pv2Col[3] = new TVector2( volanchosimple, -volgrosor );
					pv2Col[2] = new TVector2( 0, -volgrosor );
					pv2Col[1] = new TVector2( 0, volgrosor );
					pv2Col[0] = new TVector2( volanchosimple, volgrosor );
					pVolCol.Init( alturaVol, 4, pv2Col );
					m_pVolColEspDoble.pVolCol = pVolCol;
					m_pVolColEspDoble.vPos = m_basep1;
					m_pVolColEspDoble.tAng.CopyFrom( m_closedangleright );
					m_pVolColEspDoble.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano( m_pBicho.GetPos(), m_basep1, m_pBicho.GetSector() );
					m_pVolColEspDoble.vPosSecundaria = m_pBicho.GetPos();
					m_pVolColEspDoble.pSectorSecundario = m_pBicho.GetSector();
					m_pVolColEspDoble.SetFlags( 0x06 );
					Globals.g_pMundo.RegVolColisionEspecial( m_pVolColEspDoble );
				}
			}
		}

		// m_info exposes the right leaf's volume on a double door and the left leaf's otherwise.
		m_info.pVolColEspecial = m_bdoble ? m_pVolColEspDoble : m_pVolColEspSimple;
	}


	/********************************/
	void set_anim_quieto( bool _bquieto ) {
		// The right leaf is touched only on double doors.
		if ( m_animleft.IsOk() ) { m_animleft.SetAnimQuieto( _bquieto ); }
		if ( m_bdoble && m_animright.IsOk() ) { m_animright.SetAnimQuieto( _bquieto ); }
	}

	/********************************/
	bool electrocuta( CBicho _pBicho ) {
		// Shocks only when a sender is given and the door is both electrifiable and electrified.
		// The sender receives an electric impact with this door as its source; the return value
		// says whether a shock happened.
		bool bTocada = false;
		if ( _pBicho != null && m_info.EsElectrificable() && m_info.EstaElectrificada() ) {
			CImpacto pImpacto = new CImpacto();
			pImpacto.Set( CImpacto.TTipoImpacto.ELECTRICO );
			TMsgImpacto msgImpacto = new TMsgImpacto();
			msgImpacto.pBicho = m_pBicho;
			msgImpacto.DescPosOrigen.CopyFrom( m_pBicho.GetpDescPos() );
			msgImpacto.pImpacto = pImpacto;
			_pBicho.RecibeMensaje( (int)TMensaje.MSG_ERES_IMPACTADO, msgImpacto );
			bTocada = true;
			if ( m_pParticulasChispazo == null ) { fx_chispazo( _pBicho ); }
		}
		return bTocada;
	}

	/********************************/
	void fx_chispazo( CBicho _pBicho ) {
		m_pParticulasChispazo = new CGestorParticulas();
		if ( m_pParticulasChispazo != null ) {
			TVector3 posMedia = new TVector3();
			// Sparks spawn midway between the shocked creature and the door. Each gets a random XY
			// offset of ±3, a lift of 20 to 40, a speed of 5 to 10 along that offset and a random
			// lifetime, and each starts hidden.
			GlobalMembers.AddVector( ref posMedia, _pBicho.GetPos(), m_pBicho.GetPos() );
			GlobalMembers.ScaleVector( ref posMedia, posMedia, 0.5f );
			m_pParticulasChispazo.Init( (uint)_pBicho.m_nEscenario, posMedia, _pBicho.GetAngulo(), NUM_CHORROS_PARTICULAS_CHISPAZO, 32.0f, ALTURA_VOL_PARTICULAS_CHISPAZO, false );
			for ( uint i = 0; i < NUM_CHORROS_PARTICULAS_CHISPAZO; ++i ) {
				TVector3 vPosDestino = posMedia;
				vPosDestino.x += m_Randomizer.GetRandFloat( 3.0f, -3.0f );
				vPosDestino.y += m_Randomizer.GetRandFloat( 3.0f, -3.0f );
				vPosDestino.z += m_Randomizer.GetRandFloat( 40.0f, 20.0f );
				TVector3 vDirParticula = new TVector3();
				GlobalMembers.SubVector( ref vDirParticula, vPosDestino, posMedia );
				GlobalMembers.NormalizeVector( ref vDirParticula );
				GlobalMembers.ScaleVector( ref vDirParticula, vDirParticula, m_Randomizer.GetRandFloat( 10.0f, 5.0f ) );
				m_pParticulasChispazo.SetParticula( (int)i, CGestorParticulas.GPS_CHISPA_NORMAL, vPosDestino, vDirParticula, 0, (int)m_Randomizer.GetRandUnsigned( TIEMPO_VIDA_CHISPAZO_MAYOR, TIEMPO_VIDA_CHISPAZO_MENOR ) );
				m_pParticulasChispazo.ParticulaSetOnce( (int)i, true );
				m_pParticulasChispazo.DesactivaParticula( (int)i );
				TChispazo pChispazo = new TChispazo();
				if ( pChispazo != null ) {
					pChispazo.uID = i;
					// Particle i appears after i ticks, so the 17 sparks show one per tick.
					pChispazo.uTiempoAparicion = i;
					pChispazo.bVisible = false;
					m_Chispazos.InsUltimo( pChispazo );
				}
			}

			// meter en lista de movedores.
			if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) == 0 ) { Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true ); }
		}
	}

	/********************************/
	void run_fx_electricidad() {
		if ( m_pParticulasChispazo != null ) {
			var itLista = new CLinkedListIterator<TChispazo>();
			itLista.Init( m_Chispazos, true );
			for ( ; !itLista.IsAtEnd; ++itLista ) {
				TChispazo pChispazo = (TChispazo)itLista;
				// Counts down first; once the count reaches zero, the particle is activated, and
				// only the first time.
				if ( pChispazo.uTiempoAparicion != 0 ) { pChispazo.uTiempoAparicion--; }
				else if ( !pChispazo.bVisible ) {
					m_pParticulasChispazo.ActivaParticula( (int)pChispazo.uID );
					pChispazo.bVisible = true;
				}
			}
			itLista.End();
			m_pParticulasChispazo.Run();
			// When the manager finishes, the spark list is emptied and the field nulled so a later
			// shock can start a new effect. The door also leaves the list it joined in
			// fx_chispazo.
			if ( m_pParticulasChispazo.IsFinished() ) {
				borra_chispazos();
				m_pParticulasChispazo = null;
				// sacar de la lista de movedores.
				if ( ( m_pBicho.GetEstadoListas().GetFlags() & 64u ) != 0 ) { Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true ); }
			}
		}
	}

	/********************************/
	void borra_chispazos() {
		// Deletes the current node repeatedly until the iterator reports the end.
		var itLista = new CLinkedListIterator<TChispazo>( m_Chispazos, true );
		while ( !itLista.IsAtEnd ) {
			itLista.BorraAct();
		}
	}

	/********************************/
	public override int Serialise( ISavRW _pRW )
	{
		// Reading starts from defaults. The field order below must match between reading and
		// writing.
		if ( _pRW.IsReading() ) { BorraVars(); }

		base.Serialise( _pRW );

		if ( IsOk() ) { // Si no está inicializada esta clase, no serializa nada.
			// Collision volumes are not saved; PostCarga rebuilds them.
			m_info.Serialise( _pRW );

			m_animleft.Serialise( _pRW );

			m_szabifile = _pRW.savStandardSerialise(m_szabifile);
			m_ustate = _pRW.savType(m_ustate);
			m_bbeginopened = _pRW.savType(m_bbeginopened);
			m_fvolalto = _pRW.savType(m_fvolalto);
			m_fvolancho = _pRW.savType(m_fvolancho);
			m_fvolgrosor = _pRW.savType(m_fvolgrosor);
			m_unumframes = _pRW.savType(m_unumframes);

			m_basep0 = _pRW.savType(m_basep0);
			m_basep1 = _pRW.savType(m_basep1);
			m_uactualframe = _pRW.savType(m_uactualframe);
			// No serializa los pointers especiales (m_pVolColEspSimple y m_pVolColEspDoble).
			m_closedangleleft = _pRW.savType(m_closedangleleft);
			m_closedangleright = _pRW.savType(m_closedangleright);
			m_bCambiaFlagOclusor = _pRW.savType(m_bCambiaFlagOclusor);

			m_fAlturaInicial = _pRW.savType(m_fAlturaInicial);
			m_fAlturaTecho = _pRW.savType(m_fAlturaTecho);
			m_fAlturaActual = _pRW.savType(m_fAlturaActual);

			m_bdoble = _pRW.savType(m_bdoble);
			// m_bdoble comes first so a load knows whether the right animator's data follows.
			if ( m_bdoble ) { m_animright.Serialise( _pRW ); }
		}

		// Returns 0 whatever the base serialisation returned.
		return 0;
	}
}
