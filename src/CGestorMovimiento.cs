/// <summary>
/// Runs the movement and posture orders of one attached CBicho as small state machines. Each public
/// order (VeAPunto, VeABicho, PasaPorTransfer, the turn orders, Espera and others) does three
/// things: it chooses a sequence of primitive steps, stores its parameters in the mna_ fields and
/// calls EjecutaOperacionActual. That call runs primitives from the current phase until one has to
/// wait, finishes or fails. Run must be called every tick after Init and Attach: it updates the
/// path tool and handling-point helper, resumes the waiting primitive, then drives the patrol, the
/// looped footstep sound and the window dummy angle. All progress lives in m_uEstado: a top byte of
/// outcome flags, middle bits that survive a new order, and a low byte holding the phase index into
/// the sequence table. Pause, stop and brake look up the current primitive's index in ms_aPrim and
/// dispatch through handler tables that must stay in the same order.
/// </summary>
public class CGestorMovimiento : ISavRWSerialise {
	/// <summary> What the movement orders (VeABicho, VeAPunto) return: 0, the move is under way. </summary>
	public static class TEstadoMovimiento
	{
		public const int FMOV_OK = 0;
	}
	/// <summary>
	/// Public view of m_uEstado, as built by GetEstadoAunqueHayaSidoParado. The first flag set
	/// wins, in the order executing, fulfilled, failed, route altered. When none of those flags is
	/// set, the state reads as STE_PAUSADO.
	/// </summary>
	public enum TEstadoEjec {
		STE_SIN_HACER_NADA,
		STE_EJECUTANDO,
		STE_CUMPLIDO,
		STE_PAUSADO,
		STE_FALLADO,
		STE_RUTA_ALTERADA
	}
	/// <summary>
	/// Bit layout of m_uEstado. The top byte holds the outcome flags that EjecutaOperacionActual
	/// writes. Bits 8 to 23 hold flags that SetSecuenciaAcciones keeps across orders: its mask
	/// 0x00FFFF00 covers FL_EN_FST_CHUNGO, FL_PATRULLAJE_EJECUTANDO and FL_SECLIBRE_LANZADA. The
	/// low byte is the phase, the index of the current primitive in its sequence.
	/// </summary>
	private enum TFlagsEstado : uint {
		FL_EJECUTANDO		 = 0x80000000,
		FL_CUMPLIDO			 = 0x40000000,
		FL_FALLADO			 = 0x20000000,
		FL_RUTA_ALTERADA	 = 0x10000000,
		/// <summary>
		/// Set by PrimSalDeFSTChungo while the motor is still taking the bicho out of a physical
		/// state. PrimEsperaFSTChungo waits on the motor only while it is set.
		/// PuedoCortarLaAnimacionActual also refuses to cut the animation while it is set.
		/// </summary>
		FL_EN_FST_CHUNGO     = 0x00800000,
		/// <summary>
		/// Set by SigueRuta. While it is set, Pausa, Despausa and Para act on m_pPatrullaje instead
		/// of on the current primitive.
		/// </summary>
		FL_PATRULLAJE_EJECUTANDO = 0x00400000,
		/// <summary>
		/// Records that PrimLanzaSecLibre started a free animation sequence, so that
		/// PrimQuitaSecLibre and ParaSecLibre remove only a sequence that was really launched.
		/// </summary>
		FL_SECLIBRE_LANZADA      = 0x00200000,
		BF_EJECUCION		 = 0xFF000000,
		/// <summary>
		/// Mask for the phase byte. SIGUIENTE adds 1 to m_uEstado, which advances the phase.
		/// PrimPasaSiguienteTr rewrites only these bits to jump back in the sequence.
		/// </summary>
		BF_FASE				 = 0x000000FF,
	};

	/// <summary>
	/// Index into ms_Secuencias; the enum order must match the row order of that table. m_Secuencia
	/// stores one of these values and Serialise saves it as a byte.
	/// </summary>
	private enum TSecuenciaAcciones {
		SECNULA,
		SECPARAR,
		IR_A_PUNTO,
		IR_A_PUNTO_PARA_SI_LO_VES,
		IR_A_PUNTO_DE_TIERRA,
		IR_A_PUNTO_DE_AGUA,
		IR_A_BICHO,
		PASAR_POR_TRANSFER,
		IR_Y_ENGANCHAR_POS,
		ENGANCHAR_POS,
		ENGANCHAR_A_SACO,
		LIBERAR_POSICION,
		GIRAR,
		GIRAR_DESDE_VENTANA,
		GIRAR_DESDE_HABITACULO,
		CAMBIAR_POSTURA,
		CAMBIAR_POS_A_SACO,
		IR_Y_GIRAR,
		FRENAR,
		FRENAR_PUNTO_MANEJO,
		ESPERAR,
		PEGARSE_A_CULO,
		SUMERGIR,
		EMERGER,
		NUM_SECUENCIAS
	}

	/// <summary>
	/// PrimPegateACulo reloads its countdown with this value. The countdown then runs
	/// 6,5,4,3,2,1,0, so there are 7 calls between two recalculated moves. The chosen speed is also
	/// divided by 6+2, which is 8.
	/// </summary>
	private const int INTERVALO_ENTRE_MUEVES_PEGARSE_A_CULO = 6;

	/// <summary>
	/// Signature of every primitive. Each one is a static wrapper that forwards to the instance
	/// method, so the static sequence tables can be shared by all instances.
	/// </summary>
	private delegate TPrimResult TPrim( CGestorMovimiento aThis);
	/// <summary>
	/// Signature of the stop, brake, pause and resume handlers held in ms_aPara, ms_aFrena,
	/// ms_aPausa and ms_aDespausa.
	/// </summary>
	private delegate void TPara( CGestorMovimiento aThis);
	/// <summary>
	/// Outcome of one primitive call, as EjecutaOperacionActual handles it. EJECUTANDO waits for
	/// the next tick. CUMPLIDO and FALLADO end the sequence. SIGUIENTE runs the next phase in the
	/// same call. The numeric values matter: PrimLiberaPosicionCF casts 2 and 3 to this type, and
	/// PrimEsperaPathToolParaSiVesDestino compares with 0. Reordering the members would change
	/// both.
	/// </summary>
	private enum TPrimResult {
		EJECUTANDO,
		CUMPLIDO,
		FALLADO,
		SIGUIENTE,
		RUTA_ALTERADA
	}

	/// <summary>
	/// How far behind the followed bicho PrimPegateACulo aims. The offset lies along that bicho's
	/// facing axis, on its negative x side.
	/// </summary>
	private const float DIST_PEGARSE_A_CULO = 25.0f;
	public const float SIN_ESPECIFICAR_VELOCIDAD = 0.0f;

	/// <summary>
	/// Set by Attach and cleared by Detach. Almost every primitive and order dereferences it, so
	/// orders are only meaningful between Attach and Detach.
	/// </summary>
	private CBicho m_pBicho;
	/// <summary>
	/// Created in Init and destroyed in LiberaVars. Attach also hands it to m_UsoPuntoManejo, so
	/// both movement paths drive the same path tool.
	/// </summary>
	private CPathTool m_pPathTool;
	/// <summary>
	/// Exists only when the Init configuration has a PATRULLAJE key without a NO_EXISTE subkey.
	/// Otherwise it stays null and the route methods return 1.
	/// </summary>
	private CPatrullaje m_pPatrullaje;
	private CGestorDisparador m_pGestorDisparador;
	private TSonLog	m_pSonLogPasos;
	/// <summary>
	/// Packed execution state. The layout is described at TFlagsEstado; SetSecuenciaAcciones resets
	/// the outcome byte and the phase byte for each new order.
	/// </summary>
	private uint m_uEstado;
	/// <summary>
	/// Selects the row of ms_Secuencias that the phase in m_uEstado indexes.
	/// </summary>
	TSecuenciaAcciones m_Secuencia;
	/// <summary>
	/// Radius of the footstep sound that is playing now. RunSonidoPasos compares it every tick; -1
	/// means no footstep sound.
	/// </summary>
	private float m_fRadioPisadas;
	/// <summary>
	/// Separation passed to every path tool call, whether a move or a multi-path query.
	/// </summary>
	private float m_fSeparacion;
	bool m_bOk;
	bool m_bHeDesbloqueadoVentanaPorMuerto;
	bool m_bNoHagoRuido;

	/// <summary>
	/// Queue of doors and windows still to pass in a PASAR_POR_TRANSFER order. Every
	/// SetSecuenciaAcciones empties it.
	/// </summary>
	CLinkedListPtr<CBicho> m_llTransfers = new CLinkedListPtr<CBicho>();

	/// <summary>
	/// Moves the bicho to a handling point of another bicho. The IR_A_BICHO and transfer sequences
	/// use it, and Run updates it each tick.
	/// </summary>
	CUsoPuntoManejo m_UsoPuntoManejo = new CUsoPuntoManejo();

	/// <summary>
	/// The mna_ fields hold the parameters of the order in progress. Orders set them before calling
	/// EjecutaOperacionActual, primitives read them later, and Serialise saves them all so a
	/// reloaded order resumes with them.
	/// </summary>
	private CPosicion mna_Posicion;
	private TDescriptorPosicion mna_DescPos = new TDescriptorPosicion();
	private bool mna_Corriendo;
	private uint mna_TiempoEspera;
	private CGestorEstadosLogicos.TEstadoLogico mna_Postura;
	private CBicho mna_Transfer;
	private float mna_Velocidad;
	private TTipoMovilidad mna_Movilidad;
	private uint mna_FlagsPathTool;
	private bool mna_Fluido;
	private TAngulo mna_Angulo;
	private CBicho mna_BichoIr;
	private TTipoUso mna_TipoUso;
	private TipoGiro mna_TipoGiro;
	/// <summary>
	/// Free animation sequence to launch; uint.MaxValue means there is none, and PrimLanzaSecLibre
	/// then does nothing.
	/// </summary>
	private uint mna_SecLibre;
	private uint mna_Secuencia;

	public CGestorMovimiento() {
		m_bOk=false;
		}
	/// <summary>
	/// Builds the owned helpers in order and stops at the first nonzero result, which it returns.
	/// m_bOk becomes true only if every step succeeds, and End does nothing unless it is true.
	/// </summary>
	public int Init( CMsb pMsb) {
		int iRes = 0;
		BorraVars();
		// A missing PATRULLAJE key, or one holding a NO_EXISTE subkey, leaves pMsb2 null, so no
		// patrol is created.
		CMsb pMsb2 = pMsb != null ? pMsb.FindKey("PATRULLAJE") : null;
		if( pMsb2 != null && pMsb2.FindKey("NO_EXISTE")!=null) {
			pMsb2 = null;
			}


		if( iRes == 0) { iRes = PathManager.PM_CreatePathTool( ref m_pPathTool); }
		if( iRes == 0) { iRes = m_pPathTool.Init(); }
		if( iRes == 0 && pMsb2 != null) {
			m_pPatrullaje = new CPatrullaje();
			iRes = m_pPatrullaje != null ? 0 : 1;
			}
		if( iRes == 0 && pMsb2 != null) {
			iRes = m_pPatrullaje.Init( pMsb2);
			}
		if( iRes == 0) { iRes = m_llTransfers.Init(); }



		// A partial failure leaves m_bOk false. End then releases nothing, even though the path
		// tool may already exist.
		m_bOk = ( iRes == 0);
		return iRes;
		}
	/// <summary>
	/// Only acts after a successful Init or a save load that read m_bOk as true. It empties the
	/// transfer queue, drops the patrol, destroys the path tool and clears m_bOk.
	/// </summary>
	public void End() {
		if( m_bOk) {
			m_llTransfers.End();
			LiberaVars();
			m_bOk=false;
			}
		}
	/// <summary>
	/// Returns every field to its empty state. Init calls it first, and Serialise calls it before
	/// reading; after that the phase, flags and parameters are rebuilt from the saved data.
	/// </summary>
	public void BorraVars() {
		m_pBicho = null;
		m_pPathTool=null;
		m_fSeparacion=0;
		m_fRadioPisadas=0;
		m_pGestorDisparador=null;
		m_pSonLogPasos=null;
		m_uEstado=0;
		m_Secuencia=TSecuenciaAcciones.SECNULA;
		m_pPatrullaje=null;
		m_UsoPuntoManejo.End();
		m_bNoHagoRuido=false;

		m_uEstado=0;
		m_bOk=false;
		m_bHeDesbloqueadoVentanaPorMuerto=false;
		}
	/// <summary>
	/// Releases the patrol reference and the path tool; PM_DestroyPathTool receives the field by
	/// ref.
	/// </summary>
	public void LiberaVars() {
		m_pPatrullaje=null;
		PathManager.PM_DestroyPathTool( ref m_pPathTool);
		}
	/// <summary>
	/// Needs Init first, because it uses m_pPathTool. Each step runs only if the previous one
	/// returned 0. The patrol is linked back to this manager, and m_UsoPuntoManejo gets the same
	/// path tool that this class drives.
	/// </summary>
	public int Attach( CBicho pBicho) {
		int iRes = 0;
		m_pBicho = pBicho;
		if( iRes == 0) {
			iRes = m_pPathTool.Attach( pBicho);
			}
		if( iRes == 0 && m_pPatrullaje != null) {
			iRes = m_pPatrullaje.Attach(pBicho);
			}
		if( iRes == 0 && m_pPatrullaje != null) {
			m_pPatrullaje.LigaGestorMovimiento( this);
			}
		if( iRes == 0) {
			iRes = m_UsoPuntoManejo.Init( pBicho);
			}
		if( iRes == 0) {
			m_UsoPuntoManejo.AsignaPathTool( m_pPathTool);
			}
		return iRes;
		}
	public int LigaDisparador( CGestorDisparador pDisparador) {
		m_pGestorDisparador = pDisparador;
		return 0;
		}
	/// <summary>
	/// Does nothing when no bicho is attached. Otherwise it unlinks and detaches the patrol,
	/// detaches the path tool and ends the handling-point helper, in that order.
	/// </summary>
	public void Detach() {
		if( m_pBicho != null) {
			if( m_pPatrullaje != null) {
				m_pPatrullaje.DesligaGestorMovimiento();
				m_pPatrullaje.Detach();
				}
			m_pPathTool.Detach();
			m_UsoPuntoManejo.End();
			m_pBicho = null;
			}
		}
	public void DesligaDisparador() {
		m_pGestorDisparador = null;
		}
	/// <summary>
	/// Per-tick update. The path tool and handling-point helper run first, so the waiting primitive
	/// reads the states those updates just produced.
	/// </summary>
	public void Run() {
		m_pPathTool.Run();
		m_UsoPuntoManejo.Run();
		// Resumes the sequence at the stored phase. Nothing runs unless FL_EJECUTANDO is set.
		EjecutaOperacionActual();
		// The patrol runs after the sequence step and is skipped while it is in its stopped state.
		if( m_pPatrullaje!=null && !m_pPatrullaje.EstaEnStopped()) {
			m_pPatrullaje.Run();
			}
		RunSonidoPasos();
		RunAnguloDummy();
		}
	//*****************************************************
	public int VeAPunto( TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Every order follows this pattern. SetSecuenciaAcciones comes first because it clears the
		// phase, outcome flags and transfer queue; then the parameters are stored; then
		// EjecutaOperacionActual runs the instant primitives at once, in this call.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_A_PUNTO);
		SetDescPos( DescPos);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		EjecutaOperacionActual();
		// Returns 1 only if the sequence already failed during this call. A 0 covers both still
		// executing and finished, so callers poll GetEstado or Terminado for the outcome.
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	public int VeAPunto_ParaCuandoLoPuedasVer( TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Same as VeAPunto, but it uses PrimEsperaPathToolParaSiVesDestino, which may stop early
		// once the destination is in view, and then turns fast toward mna_DescPos.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_A_PUNTO_PARA_SI_LO_VES);
		SetDescPos( DescPos);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int VeAPuntoDeTierra( TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Walks to the nearest valid point found by PrimVeAAndar and sets the motor to walk or
		// crouch according to the ordered posture. Only then does it path to the real destination.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_A_PUNTO_DE_TIERRA);
		SetDescPos( DescPos);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;

		}
	//*****************************************************
	public int VeAPuntoDeAgua( TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Walks to a shore point and faces the angle that PrimVeANadar stores in mna_Angulo. It
		// then dives and paths to the destination; the fast turn type applies to that facing turn.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_A_PUNTO_DE_AGUA);
		SetDescPos( DescPos);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int VeAPunto( TDescriptorPosicion DescPos, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad, uint uFlags ) {
		// Overload without bFluido; it forwards with bFluido false.
		return VeAPunto( DescPos, fVel, bCorriendo, EstadoLogico, false, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int VeABicho( CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoUso TipoUsoPuntoManejo = TTipoUso.USO_APROXIMAR,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Moves to a handling point of pBicho through m_UsoPuntoManejo. The parameters are read
		// later by PrimVeAPuntoManejo.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_A_BICHO);
		SetBichoIr( pBicho);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		// Approaching a bicho always uses a fluid path, whatever the caller wants.
		SetFluido( true);
		SetTipoUso( TipoUsoPuntoManejo);
		SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int VeABicho( CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad, uint uFlags,
			TTipoUso TipoUsoPuntoManejo ) {

		// Overload with the usage type last; it only reorders the arguments.
		return VeABicho( pBicho, fVel, bCorriendo, EstadoLogico, TipoUsoPuntoManejo, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int VeAPosRelativaABichoSegunSecuencia( uint uSec, CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {

		// Forwards to VeABicho with the USO_DEGOLLAR usage type.
		return VeABicho( pBicho, fVel, bCorriendo, EstadoLogico, TTipoUso.USO_DEGOLLAR, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int SigueABicho( CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoUso TipoUsoPuntoManejo = TTipoUso.USO_APROXIMAR,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT ) {
		// Shares the IR_A_BICHO sequence with VeABicho; there is no separate follow sequence here.
		return VeABicho( pBicho, fVel, bCorriendo, EstadoLogico, TipoUsoPuntoManejo, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int PegateAlCuloDe( CBicho pBicho,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN,
			uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {

		// Starts a sequence whose last primitive repeats moves toward a point behind pBicho. The
		// wait is set to 0, so the first move is computed in this same call.
		SetSecuenciaAcciones( TSecuenciaAcciones.PEGARSE_A_CULO);
		SetBichoIr( pBicho);
		SetPostura( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		SetCorriendo( false);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( true);
		SetTiempoEspera( 0);
		// Must come after SetBichoIr, since it reads mna_BichoIr. Seeding mna_DescPos with the
		// followed bicho's own position makes the first target compare as different, which forces
		// an initial move.
		SetDescPos( mna_BichoIr.GetpDescPos());

		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int SigueABicho( CBicho pBicho, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT,
			TTipoUso TipoUsoPuntoManejo = TTipoUso.USO_APROXIMAR) {
		// Overload that takes the usage type last and forwards to the other SigueABicho.
		return SigueABicho( pBicho, fVel, bCorriendo, EstadoLogico, TipoUsoPuntoManejo, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int EligeCaminoMasCorto( TDescriptorPosicion[] pPosiciones, int iNumPos, ref uint pIndicePosicionElegida, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT ) {
		// Picks the shortest reachable candidate and then walks there; it returns 1 if no
		// candidate has a path.
		if( CalculaCaminoMasCorto( pPosiciones, iNumPos, ref pIndicePosicionElegida, fVel, bCorriendo, EstadoLogico, TipoMovilidad, uFlags) != 0) {
			return 1;
			}
		// pIndicePosicionElegida was filled by CalculaCaminoMasCorto and indexes pPosiciones.
		return VeAPunto( pPosiciones[pIndicePosicionElegida], fVel, bCorriendo, EstadoLogico, false, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int EligeCaminoMasCortoDeDosRutas( TDescriptorPosicion pPosicion01, TDescriptorPosicion pPosicion02, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, ref uint puRutaElegida,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT ) {
		// The two descriptors are copied into a fresh array, so EligeMejorRuta never sees the
		// caller's objects.
		TDescriptorPosicion[] aPuntos = new TDescriptorPosicion[2];
		uint uIndice=0;
		int iRes=1;
		aPuntos[0] = new TDescriptorPosicion(pPosicion01);
		aPuntos[1] = new TDescriptorPosicion(pPosicion02);
		// When a route is chosen, the method returns 0 and reports its index, 0 or 1. The result
		// of the VeAPunto it starts is not part of the return value, so the move's outcome must be
		// read with GetEstado.
		if(m_pPathTool.EligeMejorRuta( TipoMovilidad, uFlags,
			aPuntos, ref uIndice) == 0) {
			VeAPunto( aPuntos[uIndice], fVel, bCorriendo, EstadoLogico, false, TipoMovilidad, uFlags);
			puRutaElegida = uIndice;
			iRes=0;
			}
		return iRes;
		}
	//*****************************************************
	public int CalculaCaminoMasCorto( TDescriptorPosicion[] pPosiciones, int iNumPos, ref uint pIndicePosicionElegida, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT ) {
		// Computes a path to each of the first iNumPos descriptors inside one multi-path session
		// and asks the path tool for the shortest one. It returns 0 when a path was chosen; the
		// index goes out through the ref parameter.
		CGeometricPath pPathElegido=null;
		// The speed, running flag and separation given here apply to all candidate paths of this
		// session.
		if( m_pPathTool.BeginMultiPath( TipoMovilidad, fVel, bCorriendo, uFlags, m_fSeparacion, false) == 0) {
			for( int c=0; c<iNumPos; c++) {
				TDescriptorPosicion DescPos = pPosiciones[c];
				m_pPathTool.CalcPath( DescPos.pSector, DescPos.Posicion);
				}
			pPathElegido = m_pPathTool.ChoosePath( CPathTool.TPolSeleccion.POL_ELMASCORTO, ref pIndicePosicionElegida);
			}
		// EndMultiPath runs even when BeginMultiPath failed, so a session is always closed.
		m_pPathTool.EndMultiPath();
		return pPathElegido!=null?0:1;
		}
	//*****************************************************
	public int PasaPorTransfer( CBicho pTransfer, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// SetSecuenciaAcciones empties m_llTransfers, so the transfer is queued after it. Calling
		// EncolaTransfer before this order would lose the entry.
		SetSecuenciaAcciones( TSecuenciaAcciones.PASAR_POR_TRANSFER);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		SetTipoUso( TTipoUso.USO_APROXIMAR);
		// Queued before the first run, so that PrimPasaPrimerTr can take it off the queue.
		EncolaTransfer( pTransfer);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int EncolaTransfer( CBicho pTransfer) {
		// Appends to the queue of the current order. PrimPasaSiguienteTr loops back while entries
		// remain, so transfers queued after PasaPorTransfer are also passed. The return only
		// reflects whether the current order has already failed.
		m_llTransfers.InsUltimo( pTransfer);
		return GetEstado() != TEstadoEjec.STE_FALLADO ? 0 : 1;
		}
	//*****************************************************
	public int PasaPorTransfer( CBicho pTransfer, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad, uint uFlags, bool bFluido = false) {
		return PasaPorTransfer( pTransfer, fVel, bCorriendo, EstadoLogico, bFluido, TipoMovilidad, uFlags);
		}
	//*****************************************************
	public int VeYEnganchaAPosicion( CPosicion pPosicion, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// When the bicho already stands on the position's descriptor, the walk is skipped and the
		// position is hooked in place.
		if( pPosicion.GetDPos().memcmp( m_pBicho.GetpDescPos())!=0) {
			SetSecuenciaAcciones( TSecuenciaAcciones.IR_Y_ENGANCHAR_POS);
			// The order of these steps matters. SetDescPos reads mna_Posicion, and
			// AnguloDePosicion reads both mna_Posicion and mna_Transfer, so both must be set
			// before SetAngulo.
			SetPosicion( pPosicion);
			SetDescPos( mna_Posicion.GetDPos());
			SetVelocidad( fVel);
			SetCorriendo( bCorriendo);
			SetPostura( EstadoLogico);
			SetMovilidad( TipoMovilidad);
			SetFlagsPathTool( uFlags);
			// The position's transfer, if any, limits the final facing in AnguloDePosicion.
			SetTransfer( mna_Posicion.GetTransfer());
			SetAngulo( AnguloDePosicion());
			SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
			SetFluido( false);			
			EjecutaOperacionActual();
			return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
			} else {
			// Same end result without walking: reserve, turn, teleport onto the spot, take the
			// position's posture, occupy.
			return EnganchaAPosicion( pPosicion);
			}
		}
	//*****************************************************
	public int VeAPuntoYEncara( TDescriptorPosicion DescPos, TAngulo Ang, float fVel, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico,
			bool bFluido = false, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN, uint uFlags = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// Walks to DescPos and then turns fast to Ang, after the usual holster and posture
		// preamble.
		SetSecuenciaAcciones( TSecuenciaAcciones.IR_Y_GIRAR);
		SetDescPos( DescPos);
		SetAngulo( Ang);
		SetVelocidad( fVel);
		SetCorriendo( bCorriendo);
		SetPostura( EstadoLogico);
		SetMovilidad( TipoMovilidad);
		SetFlagsPathTool( uFlags);
		SetFluido( bFluido);
		SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
		}
	//*****************************************************

	public void GiraSobreMundo( TAngulo AngEnMundo, TipoGiro _TipoGiro = TipoGiro.TIPO_GIRO_RAPIDO) {
		// Ang is a world angle. If the bicho is leaning out of a window, PrimGira clamps it to
		// within 35 degrees of the window's outward direction.
		SetSecuenciaAcciones( TSecuenciaAcciones.GIRAR);
		SetAngulo( AngEnMundo);
		SetTipoGiro( _TipoGiro);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void GiraSobreBicho( TAngulo AngEnBicho, TipoGiro _TipoGiro = TipoGiro.TIPO_GIRO_RAPIDO) {
		// Adds the bicho's current facing, turning a body-relative angle into a world angle.
		AngEnBicho.SetSuma( AngEnBicho, m_pBicho.GetAngulo());
		GiraSobreMundo( AngEnBicho, _TipoGiro);
		}
	//*****************************************************
	public void GiraDesdeVentanaSobreBicho( TAngulo AngEnBicho, TipoGiro _TipoGiro = TipoGiro.TIPO_GIRO_RAPIDO) {
		// The bicho first goes to EL_ARRODILLADO through PrimSalDeVentana, then turns. The angle
		// is still made absolute by adding the current facing.
		SetSecuenciaAcciones( TSecuenciaAcciones.GIRAR_DESDE_VENTANA);
		AngEnBicho.SetSuma( AngEnBicho, m_pBicho.GetAngulo());
		SetAngulo( AngEnBicho);
		SetTipoGiro( _TipoGiro);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void GiraDesdeHabitaculoSobreBicho( TAngulo AngEnBicho, TipoGiro _TipoGiro = TipoGiro.TIPO_GIRO_RAPIDO) {
		// Turns while inside a habitáculo through the motor's GiraEnHab; the only wait before that
		// is for the disparador.
		SetSecuenciaAcciones( TSecuenciaAcciones.GIRAR_DESDE_HABITACULO);
		AngEnBicho.SetSuma( AngEnBicho, m_pBicho.GetAngulo());
		SetAngulo( AngEnBicho);
		SetTipoGiro( _TipoGiro);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void GiraHaciaPos( TDescriptorPosicion DescPos, TipoGiro _TipoGiro = TipoGiro.TIPO_GIRO_RAPIDO) {
		// La funcion gira haciendo que el bicho se ponga de frente a una posicion.
		// Si el bicho esta mirando desde una ventana, tiene en cuenta esa
		// circunstancia para obtener la orientacion correcta.
		bool bEstaMirandoDesdeVentana = m_pBicho.CompruebaEstaMirandoPorVentana();
		// At a window the dummy's position is the origin, because the bicho's body position does
		// not match its view.
		TVector3 v3PosBicho = bEstaMirandoDesdeVentana ? m_pBicho.GetDummy().GetPos() : m_pBicho.GetPos();
		TAngulo Ang = new TAngulo();
		Ang.SetFromVector( DescPos.Posicion.x - v3PosBicho.x, DescPos.Posicion.y - v3PosBicho.y);
		if( bEstaMirandoDesdeVentana) {
			// Corregimos la orientacion
			CDummy pDummy = m_pBicho.GetDummy();

			Ang.SetResta( Ang, pDummy.GetAnguloBase());		// AngRes = (A-B)
			Ang.SetResta( Ang, pDummy.GetAnguloRel());		// AngRes = (A-B)-C
			Ang.SetSuma( Ang, m_pBicho.GetAngulo());			// AngRes = (A-B)-C+D
			}
		GiraSobreMundo( Ang, _TipoGiro);
		}
	//*****************************************************
	public void CambiaPostura( CGestorEstadosLogicos.TEstadoLogico EstadoLogico, CBicho pBichoTransfer = null) {
		// Uses PrimCambiaPosturaTr, so pBichoTransfer becomes the bicho associated with the new
		// posture, for example a window.
		SetSecuenciaAcciones( TSecuenciaAcciones.CAMBIAR_POSTURA);
		SetPostura( EstadoLogico);
		SetTransfer( pBichoTransfer);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void CambiaPosturaASaco( CGestorEstadosLogicos.TEstadoLogico EstadoLogico, CBicho pTransfer = null) {
		// Sets the logical and physical state at once, without waiting for the motor. It fulfils
		// in the same call unless something before it fails.
		SetSecuenciaAcciones( TSecuenciaAcciones.CAMBIAR_POS_A_SACO);
		SetPostura( EstadoLogico);
		SetTransfer( pTransfer);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public bool TestEstaCambiandoDePostura() {
		// True only while the sequence is executing and its current primitive is one of the two
		// posture waits listed in compareTest. Delegates to the same static method compare equal.
		TPrim p = ms_Secuencias[(int)m_Secuencia][m_uEstado & (uint)TFlagsEstado.BF_FASE];
		return GetEstadoAunqueHayaSidoParado() == TEstadoEjec.STE_EJECUTANDO
				&& (p==compareTest[0] || p == compareTest[1]);
		}
	public bool TestTieneRutaPropia() {
		// False when there is no patrol.
		return m_pPatrullaje!=null && m_pPatrullaje.TestTieneRutasPropias();
		}
	//*****************************************************
	public int SigueRutaPropia() {
		// Returns 1, and changes nothing, when the patrol has no own routes. Otherwise it drops
		// any external route and resumes patrolling.
		int iRes = TestTieneRutaPropia()?0:1;
		if( iRes == 0) {
			m_pPatrullaje.AbandonaRutaExterna();
			SigueRuta();
			}
		return iRes;
		}
	//*****************************************************
	public int SigueRutaConcreta( CRuta pRuta) {
		// Pauses the patrol before swapping in pRuta, then resumes it. If CambiaARutaExterna
		// fails, the patrol stays paused and its error code is returned.
		int iRes = m_pPatrullaje!=null?0:1;
		if( iRes == 0) {
			m_pPatrullaje.Pausa();
			}
		if( iRes == 0) {
			iRes = m_pPatrullaje.CambiaARutaExterna( pRuta);
			}
		if( iRes == 0) {
			SigueRuta();
			}
		return iRes;
		}
	//*****************************************************
	public int CambiaARutaPropia() {
		// Like SigueRutaPropia, but it does not resume the patrol.
		int iRes = TestTieneRutaPropia()?0:1;
		if( iRes == 0) {
			m_pPatrullaje.AbandonaRutaExterna();
			}
		return iRes;
		}
	//*****************************************************
	public int CambiaARutaConcreta( CRuta pRuta) {
		// Swaps the route without pausing or resuming the patrol.
		int iRes = m_pPatrullaje!=null?0:1;
		if( iRes == 0) {
			iRes = m_pPatrullaje.CambiaARutaExterna( pRuta);
			}
		return iRes;
		}
	//*****************************************************
	public int CambiaARutaDeEvento( uint iEvento) {
		// Returns 1 when there is no patrol; otherwise it returns the patrol's result for that
		// event.
		int iRes = m_pPatrullaje!=null?0:1;
		if( iRes == 0) {
			iRes = m_pPatrullaje.CambiaARutaDeEvento( iEvento);
			}
		return iRes;
		}
	//*****************************************************
	public void SigueRuta() {
		// Needs a non-null m_pPatrullaje. The flag set here survives later orders, because
		// SetSecuenciaAcciones keeps bits 8 to 23.
		m_pPatrullaje.DesPausa();
		m_uEstado |= (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO;
		}
	//*****************************************************
	public int EnganchaAPosicion( CPosicion pPosicion) {
		// Hooks a position without walking. The order of steps follows VeYEnganchaAPosicion:
		// mna_Transfer is set before AnguloDePosicion reads it.
		SetSecuenciaAcciones( TSecuenciaAcciones.ENGANCHAR_POS);
		SetPosicion( pPosicion);
		SetDescPos( mna_Posicion.GetDPos());
		SetTransfer( mna_Posicion.GetTransfer());
		SetAngulo( AnguloDePosicion());
		SetTipoGiro( TipoGiro.TIPO_GIRO_RAPIDO);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
		}
	//*****************************************************
	public int EnganchaAPosicionASaco( CPosicion pPosicion) {
		// Instant hook. The sequence has no waits and no posture animation, so it fulfils or fails
		// within this call.
		SetSecuenciaAcciones( TSecuenciaAcciones.ENGANCHAR_A_SACO);
		SetPosicion( pPosicion);
		SetDescPos( mna_Posicion.GetDPos());
		SetTransfer( mna_Posicion.GetTransfer());
		SetAngulo( AnguloDePosicion());
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
		}
	//*****************************************************
	public int LiberaPosicion() {
		// Uses the CF variant, which fails when no position is hooked, so the order reports
		// failure in that case.
		SetSecuenciaAcciones( TSecuenciaAcciones.LIBERAR_POSICION);
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
		}
	//*****************************************************
	public int Frena() {
		// The brake handler of the current primitive may replace the whole sequence, with FRENAR,
		// FRENAR_PUNTO_MANEJO or SECNULA, before it is run again. For example, braking while an
		// instant primitive is current installs SECNULA; its PrimNula fails at once, and Frena
		// returns 1.
		FrenaPrimitivaActual();
		EjecutaOperacionActual();
		return GetEstado() != TEstadoEjec.STE_FALLADO?0:1;
		}
	//*****************************************************
	public void Espera( uint uTicks) {
		// Espera(3) returns EJECUTANDO here and on the next two Run ticks, and fulfils on the
		// third Run tick. Espera(0) fulfils within this call.
		SetSecuenciaAcciones( TSecuenciaAcciones.ESPERAR);
		SetTiempoEspera( uTicks);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void Sumerge() {
		// Only the SUMERGIR primitive runs. It reports CUMPLIDO itself, so the postural cleanup in
		// PrimCumple never runs.
		SetSecuenciaAcciones( TSecuenciaAcciones.SUMERGIR);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void Emerge() {
		SetSecuenciaAcciones( TSecuenciaAcciones.EMERGER);
		EjecutaOperacionActual();
		}
	//*****************************************************
	public void Pausa() {
		// The patrol flag is off while m_pPatrullaje.Pausa runs and then set again. Any call back
		// into Pausa during that time takes the primitive branch, and after it Despausa still
		// resumes the patrol.
		if( (m_uEstado & (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO)!=0) {
			m_uEstado &= ~(uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO;
			m_pPatrullaje.Pausa();
			m_uEstado |= (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO;
			}
		else {
			PausaPrimitivaActual();
			}
		}
	//*****************************************************
	public void Despausa() {
		// Resumes the patrol if it was running. Otherwise it resumes the primitive only if the
		// state reads STE_PAUSADO, so a fulfilled or failed order is not restarted.
		if( (m_uEstado & (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO)!=0) {
			SigueRuta();
			}
		else {
			if( GetEstadoAunqueHayaSidoParado()==TEstadoEjec.STE_PAUSADO) {
				DespausaPrimitivaActual();
				m_uEstado |= (uint)TFlagsEstado.FL_EJECUTANDO;		// Cuando despausamos, volvemos a forzar ejecucion.
				}
			}
		}
	//*****************************************************
	public void Para() {
		// Unlike Pausa, this clears the patrol flag for good, so a later Despausa does not resume
		// the patrol.
		if( (m_uEstado & (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO)!=0) {
			m_uEstado &= ~(uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO;
			m_pPatrullaje.Pausa();
			}
		else {
			ParaPrimitivaActual();
			SetSecuenciaAcciones( TSecuenciaAcciones.SECPARAR);
			EjecutaOperacionActual();
			}
		}
	//*****************************************************
	public TEstadoEjec GetEstado() {
		return GetEstadoAunqueHayaSidoParado();
		}
	//*****************************************************
	public TEstadoEjec GetEstadoAunqueHayaSidoParado() {
		// Returns the first set flag in priority order. For example, 0x40000000|0x10000000 reads
		// as STE_CUMPLIDO. A value with only middle bits or a phase, such as the 0 left by
		// BorraVars, reads as STE_PAUSADO.
		return ((m_uEstado & (uint)TFlagsEstado.FL_EJECUTANDO)!=0) ? TEstadoEjec.STE_EJECUTANDO :
				((m_uEstado & (uint)TFlagsEstado.FL_CUMPLIDO)!=0) ? TEstadoEjec.STE_CUMPLIDO :
				((m_uEstado & (uint)TFlagsEstado.FL_FALLADO)!=0) ? TEstadoEjec.STE_FALLADO :
				((m_uEstado & (uint)TFlagsEstado.FL_RUTA_ALTERADA)!=0) ? TEstadoEjec.STE_RUTA_ALTERADA : TEstadoEjec.STE_PAUSADO;
		}
	//*****************************************************
	public bool Terminado() {
		bool bRes;
		TEstadoEjec Est = GetEstadoAunqueHayaSidoParado();
		// Executing and paused count as unfinished; fulfilled, failed and route altered count as
		// finished.
		if( Est == TEstadoEjec.STE_EJECUTANDO || Est == TEstadoEjec.STE_PAUSADO) {
			bRes = false;
			} else {
			bRes = true;
			}

		
		return bRes;
		}
	//*****************************************************
	public void SetSeparacion( float fSep) { m_fSeparacion = fSep; }
	//*****************************************************
	public float GetDistancia( TDescriptorPosicion pDescPos, TTipoMovilidad TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN,	uint uFlagsPathTool = (uint)CPathTool.TFlags.PF_DEFAULT) {
		// The speed is 0 and the flag is running, because only the path length is wanted here.
		m_pPathTool.BeginMultiPath( TipoMovilidad, 0, true, uFlagsPathTool, m_fSeparacion, false);
		m_pPathTool.CalcPath( pDescPos.pSector, pDescPos.Posicion);
		CGeometricPath pPath = m_pPathTool.ChoosePath( CPathTool.TPolSeleccion.POL_ELMASCORTO);
		// When no path is found, this returns a large sentinel distance, 1e+08, instead of
		// failing.
		float fDist = pPath!=null?pPath.CalcLen():1e+08f;
		m_pPathTool.EndMultiPath();
		return fDist;
		}
	//*****************************************************
	public void SetFlagsYMovilidadPatrullaje( uint uFlagsPathTool, TTipoMovilidad TipoMovilidad) {
		if( m_pPatrullaje!=null) {
			m_pPatrullaje.SetFlagsYMovilidad( uFlagsPathTool, TipoMovilidad);
			}
		}
	//*****************************************************
	public bool PatrullajeEstaEnStopped() {
		return m_pPatrullaje!=null && m_pPatrullaje.EstaEnStopped();
		}
	//*****************************************************
	public CPathTool GetPathToolNiSeTeOcurraLlamarmeQueDesaparezcoPeroYa() {
		return m_pPathTool;
		}
	//*****************************************************
	public bool PuedoCortarLaAnimacionActual(){
		// Returns false only while an order is executing and it is either a CAMBIAR_POSTURA order
		// or the motor is still leaving a physical state flagged by FL_EN_FST_CHUNGO.
		bool ret = true;
		if( (m_uEstado & (uint)TFlagsEstado.FL_EJECUTANDO)!=0){
			if(m_Secuencia == TSecuenciaAcciones.CAMBIAR_POSTURA || (m_uEstado & (uint)TFlagsEstado.FL_EN_FST_CHUNGO)!=0){
				ret = false;
			}
		}
		
		return ret;
		}

	public void SetNoHagoRuido( bool bNoHagoRuido) {
		m_bNoHagoRuido = bNoHagoRuido;
		}
	public bool GetNoHagoRuido() {
		return m_bNoHagoRuido;
		}
	public float GetLongitudRutaActual() {
		// Returns -1 when no path tool exists.
		if( m_pPathTool==null) { return -1;}
		return m_pPathTool.CalcLen();
		}
	public bool HayPatrullaje() {
		return m_pPatrullaje!=null;
		}
	public bool PatrullajeEjecutandose() {
		return (m_uEstado & (uint)TFlagsEstado.FL_PATRULLAJE_EJECUTANDO)!=0;
		}
	public int Serialise( ISavRW _pRW) {
		// Reading starts from the state BorraVars gives. After that, one method writes and reads,
		// so field order here is the save format.
		if( _pRW.IsReading()) { BorraVars(); }

		m_bOk = _pRW.savType( m_bOk);
		// When m_bOk is false, nothing else is stored, and a load leaves the manager as BorraVars
		// made it.
		if( m_bOk) {
			m_pBicho = _pRW.savPtr( m_pBicho);
			_pRW.SavSerialisePtrList( m_llTransfers);
			m_uEstado = _pRW.savType( m_uEstado);
			// The enums are stored at fixed widths: sequence, mobility, usage type and turn type
			// as bytes, and posture as a uint. Enum values must stay within those widths.
			m_Secuencia = (TSecuenciaAcciones)_pRW.savType( (byte)m_Secuencia);
			m_fRadioPisadas = _pRW.savType( m_fRadioPisadas);
			m_fSeparacion = _pRW.savType( m_fSeparacion);
			m_bHeDesbloqueadoVentanaPorMuerto = _pRW.savType( m_bHeDesbloqueadoVentanaPorMuerto);
			mna_Posicion = _pRW.savPtr( mna_Posicion);
			mna_DescPos.Serialise( _pRW);
			mna_Corriendo = _pRW.savType( mna_Corriendo);
			mna_TiempoEspera = _pRW.savType( mna_TiempoEspera);
			mna_Postura = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType( (uint)mna_Postura);
			mna_Transfer = _pRW.savPtr( mna_Transfer);
			mna_Velocidad = _pRW.savType( mna_Velocidad);
			mna_Movilidad = (TTipoMovilidad)_pRW.savType( (byte)mna_Movilidad);
			mna_FlagsPathTool = _pRW.savType( mna_FlagsPathTool);
			mna_Fluido = _pRW.savType( mna_Fluido);
			mna_Angulo = _pRW.savType( mna_Angulo);
			mna_BichoIr = _pRW.savPtr( mna_BichoIr);
			mna_TipoUso = (TTipoUso)_pRW.savType( (byte)mna_TipoUso);
			mna_TipoGiro = (TipoGiro)_pRW.savType( (byte)mna_TipoGiro);
			mna_SecLibre = _pRW.savType( mna_SecLibre);
			mna_Secuencia = _pRW.savType( mna_Secuencia);
			// The path tool, patrol and footstep sound come after the parameters, then the
			// handling-point helper.
			miSav( _pRW);
			m_UsoPuntoManejo.Serialise( _pRW);
			m_bNoHagoRuido = _pRW.savType( m_bNoHagoRuido);
			}
		return 0;
		}

	//*****************************************************
	private void SetPosicion( CPosicion val) { mna_Posicion = val; }
	/// <summary>
	/// Copies the descriptor's contents, so later changes to the caller's object do not change the
	/// order.
	/// </summary>
	private void SetDescPos( TDescriptorPosicion val) { mna_DescPos.CopyFrom( val); }
	private void SetCorriendo( bool val) { mna_Corriendo = val; }
	private void SetTiempoEspera( uint val) { mna_TiempoEspera = val; }
	private void SetPostura( CGestorEstadosLogicos.TEstadoLogico val) { mna_Postura = val; }
	private void SetTransfer( CBicho val) { mna_Transfer = val; }
	private void SetVelocidad( float val) { mna_Velocidad = val; }
	private void SetMovilidad( TTipoMovilidad val) { mna_Movilidad = val; }
	private void SetFlagsPathTool( uint val) { mna_FlagsPathTool = val; }
	private void SetFluido( bool val) { mna_Fluido = val; }
	/// <summary>
	/// Copies into the existing mna_Angulo object rather than keeping the caller's reference.
	/// </summary>
	private void SetAngulo( TAngulo val) { mna_Angulo.CopyFrom( val); }
	private void SetBichoIr( CBicho val) { mna_BichoIr = val; }
	private void SetTipoUso( TTipoUso val) { mna_TipoUso = val; }
	private void SetTipoGiro( TipoGiro val) { mna_TipoGiro = val; }
	private void SetSecLibre( uint val) { mna_SecLibre = val; }
	private void SetSecuencia( uint val) { mna_Secuencia = val; }

	private CPosicion GetPosicion() { return mna_Posicion; }
	private TDescriptorPosicion GetDescPos() { return mna_DescPos; }
	private bool GetCorriendo() { return mna_Corriendo; }
	private uint GetTiempoEspera() { return mna_TiempoEspera; }
	private CGestorEstadosLogicos.TEstadoLogico GetPostura() { return mna_Postura; }
	private CBicho GetTransfer() { return mna_Transfer; }
	private float GetVelocidad() { return mna_Velocidad; }
	private TTipoMovilidad GetMovilidad() { return mna_Movilidad; }
	private uint GetFlagsPathTool() { return mna_FlagsPathTool; }
	private bool GetFluido() { return mna_Fluido; }
	private TAngulo GetAngulo() { return mna_Angulo; }
	private CBicho GetBichoIr() { return mna_BichoIr; }
	private TTipoUso GetTipoUso() { return mna_TipoUso; }
	private TipoGiro GetTipoGiro() { return mna_TipoGiro; }
	private uint GetSecLibre() { return mna_SecLibre; }
	private uint GetSecuencia() { return mna_Secuencia; }

	/// <summary>
	/// Both helpers go through m_pBicho and need a bicho to be attached.
	/// </summary>
	private CMotor GetMotor() { return m_pBicho.GetMotor(); }
	private CGestorEstadosLogicos GetGEL() { return m_pBicho.GetGEL(); }

	//*****************************************************
	private void EjecutaOperacionActual() {
		// Esta funcion se encarga de avanzar por la secuencia de primitivas de
		// la secuencia y de la operacion actuales del motor.
		uint uNuevoEstado=0;
		// FL_EJECUTANDO is cleared before each call, and only a SIGUIENTE result sets it again. A
		// chain of instant primitives therefore runs in one pass, and the loop ends at the first
		// one that waits, finishes, fails or reports an altered route.
		while( (m_uEstado & (uint)TFlagsEstado.FL_EJECUTANDO)!=0) {
			// Desactivamos la ejecucion para que solo se someta a la primitiva activa
			m_uEstado &= ~(uint)TFlagsEstado.FL_EJECUTANDO;

			// Looks up the current primitive by sequence row and phase byte.
			switch( ms_Secuencias[(int)m_Secuencia][m_uEstado & (uint)TFlagsEstado.BF_FASE](this)) {
				case TPrimResult.EJECUTANDO:
					// The waiting flag is kept in uNuevoEstado and written only after the loop;
					// writing it here would make the loop call the same primitive again in this
					// pass.
					uNuevoEstado=(uint)TFlagsEstado.FL_EJECUTANDO;
					break;
				case TPrimResult.CUMPLIDO:
					uNuevoEstado = (uint)TFlagsEstado.FL_CUMPLIDO;
					break;


				case TPrimResult.FALLADO:
					uNuevoEstado = (uint)TFlagsEstado.FL_FALLADO;
					break;

				// Adding 1 advances the phase byte. For example, phase 9 of ms_SecIrAPunto
				// (PrimVeADescPos) becomes phase 10 (PrimEsperaPathTool), which runs in the same
				// pass.
				case TPrimResult.SIGUIENTE:
					m_uEstado = (m_uEstado+1) | (uint)TFlagsEstado.FL_EJECUTANDO;
					break;

				// Keeps the phase and sets no execution flag, so Run does not call the primitive
				// again and GetEstado reports STE_RUTA_ALTERADA.
				case TPrimResult.RUTA_ALTERADA:
					m_uEstado |= (uint)TFlagsEstado.FL_RUTA_ALTERADA;
					break;
				}
			}
		// Only a result of EJECUTANDO, CUMPLIDO or FALLADO sets a flag here; an earlier SIGUIENTE
		// does not leave one behind.
		m_uEstado |= uNuevoEstado;
		}
	//*****************************************************
	private void RunAnguloDummy() {
		// Only acts while the bicho is leaning out of a window bicho.
		CBicho pBichoVentanaAsomado = m_pBicho.GetBichoVentanaAsomado();
		if( pBichoVentanaAsomado != null) {
			TAngulo AngRel = new TAngulo();
			// The angle between the bicho's facing and the window's facing turned by 180 degrees
			// is stored as the dummy's relative angle. GiraHaciaPos later subtracts it again.
			AngRel.SetResta( pBichoVentanaAsomado.GetAngulo(), TAngulo.c_180_Ang);
			AngRel.SetResta( m_pBicho.GetAngulo(), AngRel);
			m_pBicho.GetDummy().SetAnguloRel( AngRel);
			}
		}


	/// <summary>
	/// Keeps one looped footstep sound matched to the current movement. The radius is -1 when
	/// silent, 0 when a noisy state has no FLI, and otherwise the radius of that FLI.
	/// </summary>
	void RunSonidoPasos() {
		uint	uFLIPasos=0;
		float	fRadio=-1;
		if( TestHagoRuido()) {
			uFLIPasos = GetFLIPasos();
			// An FLI of 0 gives radius 0. The comparison below then stops any old sound and starts
			// no new one, since only a radius above 0 plays.
			fRadio = uFLIPasos!=0?PrimSonidos.GetRadioSonidoPorFLI( uFLIPasos):0;
			}
		// The sound is replaced only when the radius changes. For example, going from running to
		// walking swaps the loop, while staying at the same pace keeps it.
		if( m_fRadioPisadas != fRadio) {
			DesactivaSonidoPasos();
			m_fRadioPisadas = fRadio;
			if( m_fRadioPisadas > 0) {
				m_pSonLogPasos = PrimSonidos.PlaySonidoLogicoBuclado( uFLIPasos, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
				}
			}
		// A sound that is still playing follows the bicho every tick.
		if( m_pSonLogPasos!=null) { 
			m_pSonLogPasos.ActualizaPos( m_pBicho.GetPos(), m_pBicho.GetSector()); 
			}
		}
	//*****************************************************
	private bool[] s_abPrimitivaRuidosa = new bool[]{
		false,	// PRIM_NULA,
		false,	// PRIM_LANZA_SEC_LIBRE,
		false,	// PRIM_QUITA_SEC_LIBRE,
		false,	// PRIM_LANZA_SEC_TRANSIT,
		false,	// PRIM_NOTIFICA_TRANSIT,
		false,	// PRIM_PASA_PRIMER_TRANSIT,
		false,	// PRIM_PASA_SIGUIENTE_TRANSIT,
		false,	// PRIM_ATRAVIESA_TRANSIT,
		false,	// PRIM_USO_TRANSIT,
		false,	// PRIM_NO_USO_TRANSIT,
		false,	// PRIM_ENFUNDA_ARMA,
		false,	// PRIM_CAMBIA_POSTURA,
		false,	// PRIM_CAMBIA_POSTURA_POS,
		false,	// PRIM_CAMBIA_POSTURA_TRANSIT,
		false,	// PRIM_CAMBIA_POS_A_SACO,
		false,	// PRIM_SAL_DE_VENTANA,
		false,	// PRIM_SAL_DE_FST_CHUNGO,
		false,	// PRIM_VE_A_POSICION,
		false,	// PRIM_VE_A_POSICION_ANDANDO,
		false,	// PRIM_VE_A_POSICION_NADANDO,
		false,	// PRIM_ZAMBULLETE,
		false,	// PRIM_SALIR_DEL_AGUA,
		false,	// PRIM_TELEPORT,
		false,	// PRIM_VE_A_PUNTO_MANEJO,
		false,	// PRIM_GIRA,
		false,	// PRIM_GIRA_CARA_A_POSICION,
		false,	// PRIM_GIRA_EN_HABITACULO,
		false,	// PRIM_SIGUE_BICHO,
		false,	// PRIM_RESERVA_POSICION,
		false,	// PRIM_OCUPA_POSICION,
		false,	// PRIM_LIBERA_POSICION,
		false,	// PRIM_LIBERA_POSICION_CF,
		false,	// PRIM_SUMERGE,
		false,	// PRIM_EMERGE,
		false,	// PRIM_FRENA,
		false,	// PRIM_FRENA_PUNTO_MANEJO,
		false,	// PRIM_ESPERA_SEC_TRANSIT,
		true,	// PRIM_ESPERA_LLEGA_A_TRANSIT,
		false,	// PRIM_ESPERA_ATRAVIESA_TRANSIT,
		false,	// PRIM_ESPERA_SEC_LIBRE,
		false,	// PRIM_ESPERA_TIEMPO,
		false,	// PRIM_CUMPLE,
		false,	// PRIM_ESPERA_MOTOR,
		false,	// PRIM_ESPERA_FST_CHUNGO,
		false,	// PRIM_ESPERA_POSTURA,
		false,	// PRIM_ESPERA_POSTURA_SF,
		false,	// PRIM_ESPERA_DISPARADOR,
		true,	// PRIM_PEGARSE_A_CULO,
		true,	// PRIM_ESPERA_PATHTOOL,
		true,	// PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO,
		true,	// PRIM_ESPERA_PUNTO_MANEJO,
		false,	// PRIM_ESPERA_FRENADA_PT,
		false	// PRIM_ESPERA_FRENADA_PM
	};

	//*****************************************************
	uint GetIndicePrimitivaActual() {
		// Finds the current primitive's position in ms_aPrim. That position also indexes
		// s_abPrimitivaRuidosa and the four handler tables.
		TPrim pPrimActual = ms_Secuencias[(int)m_Secuencia][m_uEstado & (uint)TFlagsEstado.BF_FASE];
		uint uIndice = (uint)ms_aPrim.Length;
		// Searches backward from the end with a post-decrement. With 53 entries, the first
		// comparison is at index 52 and the last at index 0, which is PrimNula.
		do {
			} while( uIndice-->0 && ms_aPrim[uIndice]!=pPrimActual);
		return uIndice;
		}
	//*****************************************************
	bool EsRuidosaPrimitivaActual() {
		// s_abPrimitivaRuidosa is parallel to ms_aPrim; only waiting-to-reach or walking
		// primitives are marked noisy.
		return s_abPrimitivaRuidosa[ GetIndicePrimitivaActual()];
		}
	//*****************************************************
	bool TestHagoRuido() {
		CMotor pMotor = m_pBicho.m_pMotor;
		// Footsteps sound only when every check holds. The bicho must be of bando 0, on the
		// ground, in a noisy primitive and running, and it must not be inside a habitáculo. It
		// must also be free of the mission and visibility flags listed, and not muted by
		// SetNoHagoRuido.
		return m_pBicho.GetTipoBando()==0
				&& !pMotor.DespegadoDeSuelo()
				&& EsRuidosaPrimitivaActual()
				&& GetCorriendo()
				&& m_pBicho.GetBichoHabitaculoEnElQueEsta() == null
				&& !m_pBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_FINALIZA_DE_MENTIRIJILLA)
				&& !m_pBicho.GetFlagsVisibilidad().IsSet( CBicho.FLAG_VISIBILIDAD_CALLADO)
				&& !m_pBicho.GetFlagsVisibilidad().IsSet( CBicho.FLAG_VISIBILIDAD_INVISIBLE)
				&& !m_bNoHagoRuido
				;
		}
	//*****************************************************
	uint GetFLIPasos() {
		// Chooses the footstep FLI from the physical state and mna_Corriendo; any other state
		// returns 0.
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_NADANDO:
				return mna_Corriendo?TablaInfo.FindFliNadarRapidoPorBicho( m_pBicho):TablaInfo.FindFliNadarPorBicho( m_pBicho);
			case CBicho.TEstadoFisico.FST_AGACHADO:
				return TablaInfo.FindFliArrastrarsePorBicho( m_pBicho);
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				return mna_Corriendo?TablaInfo.FindFliCorrerPorBicho( m_pBicho):TablaInfo.FindFliAndarPorBicho( m_pBicho);
			}
		return 0;
		}
	//*****************************************************
	public uint GetFLIPasosRunning() {
		// Like GetFLIPasos, but it always takes the fast or running variant and ignores
		// mna_Corriendo.
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_NADANDO:
				return TablaInfo.FindFliNadarRapidoPorBicho( m_pBicho);
			case CBicho.TEstadoFisico.FST_AGACHADO:
				return TablaInfo.FindFliArrastrarsePorBicho( m_pBicho);
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				return TablaInfo.FindFliCorrerPorBicho( m_pBicho);
			}
		return 0;
		}
	//*****************************************************
	bool EstoyBuceando() {
		return m_pBicho.GetEstadoFisico()==CBicho.TEstadoFisico.FST_BUCEANDO;
		}
	//*****************************************************
	private void SetSecuenciaAcciones( TSecuenciaAcciones Sec) {
		// Ends whatever the previous order left behind: it removes a launched free sequence, drops
		// any transfer use and empties the transfer queue.
		PrimQuitaSecLibre();
		PrimNoUsareTr();
		m_llTransfers.End();
		m_Secuencia = Sec;
		// Keeps only bits 8 to 23, the persistent flags. This resets the phase to 0 and clears
		// every outcome flag, so GetEstado reads executing right after.
		m_uEstado &= 0x00FFFF00;
		m_uEstado |= (uint)TFlagsEstado.FL_EJECUTANDO;
		}
	//*****************************************************
	private void RecalculaPosRel( TDescriptorPosicion pDescPos) {
		// Computes a spot from the relative offset of animation sequence mna_Secuencia around
		// mna_BichoIr. CorrigePosicion then pulls that spot back when a wall lies between.
		TVectorCyl VentoPosRel = new TVectorCyl();
		m_pBicho.Anim_GetPosRelGenSecuencia( GetSecuencia(), ref VentoPosRel);
		TVector3 v3PosPotencial = new TVector3();
		GlobalMembers.AddVector( ref v3PosPotencial, GetBichoIr().GetPos(), GetBichoIr().GetAngulo(), VentoPosRel);

		pDescPos.CopyFrom( CorrigePosicion( GetBichoIr().GetDescPos_INSTANCE(), v3PosPotencial));
		}
	//*****************************************************
	private TAngulo AnguloDePosicion() {
		// Without a transfer, this is the position's own angle. With one, the angle is clamped to
		// within 35 degrees of the transfer's reversed facing. For example, transfer 0°, position
		// 120°: 120−0−180 = −60, clamped to −35, plus 0 plus 180 gives 145°.
		TAngulo Ang = mna_Posicion.GetAngulo();
		if( mna_Transfer!=null) {
			Ang.SetResta( Ang, mna_Transfer.GetAngulo());
			Ang.SetResta( Ang, TAngulo.c_180_Ang);
			Ang.CopyFrom( ClipAng( Ang, TAngulo.MakeAnguloGrados( 35)));
			Ang.SetSuma( Ang, mna_Transfer.GetAngulo());
			Ang.SetSuma( Ang, TAngulo.c_180_Ang);
			}

		return Ang;
		}
	//*****************************************************
	static TAngulo ClipAng( TAngulo AngAClipear, TAngulo AngMax) {
		// Esta funcion espera que AngAClipear y AngMax sean positivos y entre (-pi,pi)
		TAngulo Ang = new TAngulo();
		// Takes the magnitude, caps it at AngMax and restores the sign. For example, −50° with a
		// 35° cap gives 35°, then 0 − 35 = −35°.
		Ang.Set( AngAClipear);
		Ang.SetAbs();
		if( Ang.EsMayorQue(AngMax)) {
			Ang.Set( AngMax);
			}
		if( AngAClipear.EsNegativo()) {
			Ang.SetResta( TAngulo.c_ZeroAng, Ang);
			}
		return Ang;
		}
	//*****************************************************
	private TDescriptorPosicion CorrigePosicion( TDescriptorPosicion DescPos, TVector3 v3PosPotencial) {
		// Esta funcion comprueba si hay paredes (de cualquier tipo) entre la posicion del bicho y
		// la posicion que se le ha pasado. Si no las hay, retorna esa posicion. Si las hay, retorna
		// otra posicion mas cercana al bicho.
		TDescriptorPosicion DescPosClip = new TDescriptorPosicion();
		// The trace starts at DescPos and uses the ordered mobility. A false result leaves the
		// blocked end point in DescPosClip. On true the target position is used, and pSector is
		// whatever the trace left in it.
		if( mna_BichoIr.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables( DescPos.Posicion, v3PosPotencial, DescPos.pSector,
				mna_Movilidad, ref DescPosClip.pSector, ref DescPosClip.Posicion, null, null)) {
			DescPosClip.Posicion = v3PosPotencial;
			}
		return DescPosClip;
		}
	//*****************************************************
	bool EsEstadoEnVentana( CGestorEstadosLogicos.TEstadoLogico EstadoLogico) {
		// Only the window postures listed return true; any other posture returns false.
		bool bRes = false;
		switch( EstadoLogico) {
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
			case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
			case CGestorEstadosLogicos.TEstadoLogico.EL_BUSCANDO_EN_VENTANA:
				bRes = true;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
			case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
				break;
			}
		return bRes;
		}
	//*****************************************************
	bool IniciaCambioPostura( CGestorEstadosLogicos.TEstadoLogico EstadoLogico, CBicho pTransfer = null) {
		bool bRes = true;
		// Leaving a window for a non-window posture unlocks the window that is still held.
		TInfoVentana pInfoVentana = GetGEL().GetVentanaAsociada();
		if( pInfoVentana!=null
				&& !EsEstadoEnVentana( EstadoLogico)
				&& pInfoVentana.EstaBloqueado()) {
			pInfoVentana.DejoDeBloquearte();
			}
		// Entering a window needs the window to be free. A locked window makes the change fail,
		// which PrimCambiaPostura reports as FALLADO; otherwise this bicho locks it.
		if( pTransfer!=null
				&& pTransfer.GetTipoBicho()==TipoBicho.TPB_VENTANA
				&& pInfoVentana == null	&& EsEstadoEnVentana( EstadoLogico)) {
			TInfoVentana pInfoVentanaAEntrar = (TInfoVentana)pTransfer.GetInfoEspecial();
			if( pInfoVentanaAEntrar.EstaBloqueado()) {
				bRes = false;
				}
			else {
				pInfoVentanaAEntrar.TeEstoyBloqueando();
				}
			}
		if( bRes) {
			// The logical and physical change is started only when the posture or the associated
			// bicho differs, so repeating the current posture is a no-op that still succeeds.
			if( EstadoLogico != GetGEL().GetEstadoLogico()
					|| pTransfer != GetGEL().GetBichoAsociado())
				{
				GetGEL().IniciaCambioLogico( EstadoLogico, pTransfer);
				GetMotor().SetModoEstadoFisico( CGestorEstadosLogicos.GetEstadoFisico( EstadoLogico), pTransfer);
				}
			}
		return bRes;
		}
	//*****************************************************
	void FinalizaCambioPostura() {
		// Leaving EL_VIGILANDO_VENTANA must remove the bicho from the window before the logical
		// change is committed.
		if( GetGEL().GetEstadoLogico()==CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA) {
			m_pBicho.QuitaDeLaVentana();
			}
		GetGEL().FinalizaCambioLogico();
		// The new state is checked after finalising, so entering window watch registers the bicho
		// with its window.
		if( GetGEL().GetEstadoLogico()==CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA) {
			m_pBicho.SetMirandoPorVentana( GetGEL().GetBichoAsociado(), true);
			}
		}
	//*****************************************************
	void DescartaCambioPostura() {
		GetGEL().DescartaCambioLogico();
		}
	//*****************************************************
	void DesactivaSonidoPasos() {
		// Also resets the radius to -1, so the next RunSonidoPasos compares against silence.
		if( m_pSonLogPasos!=null) {
			Globals.g_pMundo.GetpSonidosLogicos().EliminaSonidoLogicoBuclado( m_pSonLogPasos);
			m_pSonLogPasos=null;
			m_fRadioPisadas=-1;
			}
		}
	//*****************************************************
	bool TestSecLibreLanzada() {
		return ( m_uEstado & (uint)TFlagsEstado.FL_SECLIBRE_LANZADA)!=0;
		}
	//*****************************************************
	uint GetSecuenciaAsociadaATransfer() {
		// Only a door whose pre-entry animation type is 0 maps to sequence 704; every other case
		// gives uint.MaxValue, which means none.
		uint uSec = uint.MaxValue;
		switch( mna_BichoIr.GetTipoBicho()) {
			case TipoBicho.TPB_PUERTA:
				switch( ((TInfoPuerta)mna_BichoIr.GetInfoEspecial()).GetTipoAnimAntesDeEntrar()) {
					case 0:
						uSec=704; 
						break;
					}
				break;
			}
		// A sequence the bicho cannot play also becomes uint.MaxValue, and PrimLanzaSecLibre then
		// skips it.
		if( !m_pBicho.Anim_TieneSecuencia(uSec)) {
			uSec=uint.MaxValue;
			}
		return uSec;
		}
	//*****************************************************
	private static TPrim[] ms_SecNula = {
		 STATIC_PrimNula
		};
	/// <summary>
	/// SECPARAR fulfils at once through PrimCumple, which also normalises the logical state after
	/// Para.
	/// </summary>
	private static TPrim[] ms_SecParar = {
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};

	/// <summary>
	/// The preamble shared by most move sequences: release any hooked position, let a pending
	/// posture change settle without failing, wait for the disparador, holster and wait again,
	/// leave an awkward physical state and wait, then start the ordered posture and wait. The move
	/// is phases 9 and 10. PrimNula closes every sequence and returns FALLADO.
	/// </summary>
	private static TPrim[] ms_SecIrAPunto = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};

	/// <summary>
	/// After the walk ends, or stops on sight of the destination, the bicho turns to face
	/// mna_DescPos and waits for the motor.
	/// </summary>
	private static TPrim[] ms_SecIrAPuntoParaSiLoVes = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathToolParaSiVesDestino,
		 STATIC_PrimGiraHaciaPos,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};


	/// <summary>
	/// PrimVeANadar walks to a shore point and stores the shore angle in mna_Angulo. PrimGira then
	/// faces that angle before PrimZambullete dives, and the final path runs in water.
	/// </summary>
	private static TPrim[] ms_SecIrAPuntoDeAgua = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeANadar,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimZambullete,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Walks to the nearest valid point, switches the motor to walk or crouch, waits for it, then
	/// paths to the real destination.
	/// </summary>
	private static TPrim[] ms_SecIrAPuntoDeTierra = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeAAndar,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimSalDelAgua,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};

	/// <summary>
	/// The approach to another bicho is driven by m_UsoPuntoManejo and its own state, not by the
	/// path tool's state.
	/// </summary>
	private static TPrim[] ms_SecIrABicho = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeAPuntoManejo,
		 STATIC_PrimEsperaPuntoManejo,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Ends in PrimPegateACulo. It only returns EJECUTANDO or FALLADO, so this order never fulfils
	/// on its own.
	/// </summary>
	private static TPrim[] ms_SecPegarseACulo = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimPegateACulo,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Phases 9 to 18 handle one transfer: take it from the queue and approach it, announce its
	/// use, wait to arrive, play its free sequence, cross, release, notify, and loop back to phase
	/// 9 while the queue is not empty.
	/// </summary>
	private static TPrim[] ms_SecPasarPorTransfer = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimPasaPrimerTr,
		 STATIC_PrimUsareTr,
		 STATIC_PrimEsperaLlegaATr,
		 STATIC_PrimLanzaSecTr,
		 STATIC_PrimEsperaSecTr,
		 STATIC_PrimAtraviesaTr,
		 STATIC_PrimEsperaAtraviesaTr,
		 STATIC_PrimNoUsareTr,
		 STATIC_PrimNotificaTr,
		 STATIC_PrimPasaSiguienteTr,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// The position is reserved at phase 1, before any walking. The end runs turn, exact teleport,
	/// the position's own posture, then occupation.
	/// </summary>
	private static TPrim[] ms_SecIrYEngancharPos = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimReservaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimTeleport,
		 STATIC_PrimCambiaPosturaPos,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimOcupaPosicion,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Same tail as ms_SecIrYEngancharPos, without the walk or the ordered posture.
	/// </summary>
	private static TPrim[] ms_SecEngancharPos = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimReservaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimTeleport,
		 STATIC_PrimCambiaPosturaPos,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimOcupaPosicion,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Contains no waiting primitive, so it fulfils or fails within the call that starts it.
	/// </summary>
	private static TPrim[] ms_SecEngancharASaco = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimReservaPosicion,
		 STATIC_PrimTeleport,
		 STATIC_PrimCambiaPosASaco,
		 STATIC_PrimOcupaPosicion,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Uses the CF variant, which returns FALLADO when nothing is hooked.
	/// </summary>
	private static TPrim[] ms_SecLiberarPos = {
		 STATIC_PrimLiberaPosicionCF,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};

	/// <summary>
	/// Has no holster step and no path; it turns in place once the physical state allows it.
	/// </summary>
	private static TPrim[] ms_SecGirar = {
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Kneels out of the window posture before the turn.
	/// </summary>
	private static TPrim[] ms_SecGirarDesdeVentana = {
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimSalDeVentana,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Turns inside a habitáculo without any posture change.
	/// </summary>
	private static TPrim[] ms_SecGirarDesdeHabitaculo = {
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimGiraEnHabitaculo,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Uses the transfer-aware posture primitive, so mna_Transfer becomes the posture's associated
	/// bicho.
	/// </summary>
	private static TPrim[] ms_SecCambiarPostura = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPosturaTr,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Releases the position, then sets the posture instantly.
	/// </summary>
	private static TPrim[] ms_SecCambiarPosASaco = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimCambiaPosASaco,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Like ms_SecIrAPunto, plus a turn to mna_Angulo and a motor wait after arrival.
	/// </summary>
	private static TPrim[] ms_SecIrYGirar = {
		 STATIC_PrimLiberaPosicion,
		 STATIC_PrimEsperaPosturaSF,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimEnfundaArma,
		 STATIC_PrimEsperaDisparador,
		 STATIC_PrimSalDeFSTChungo,
		 STATIC_PrimEsperaFSTChungo,
		 STATIC_PrimCambiaPostura,
		 STATIC_PrimEsperaPostura,
		 STATIC_PrimVeADescPos,
		 STATIC_PrimEsperaPathTool,
		 STATIC_PrimGira,
		 STATIC_PrimEsperaMotor,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Installed by FrenaPathTool: brake the path tool, wait for it to finish, then fulfil.
	/// </summary>
	private static TPrim[] ms_SecFrenar = {
		 STATIC_PrimFrena,
		 STATIC_PrimEsperaFrenadaPT,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Installed by FrenaPuntoManejo. It mirrors FRENAR but uses m_UsoPuntoManejo.
	/// </summary>
	private static TPrim[] ms_SecFrenarPuntoManejo = {
		 STATIC_PrimFrenaPuntoManejo,
		 STATIC_PrimEsperaFrenadaPM,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// Counts down mna_TiempoEspera once per call.
	/// </summary>
	private static TPrim[] ms_SecEsperar = {
		 STATIC_PrimEsperaTiempo,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	/// <summary>
	/// PrimSumerge returns CUMPLIDO or FALLADO itself, so the PrimCumple that follows is never
	/// reached.
	/// </summary>
	private static TPrim[] ms_SecSumergir = {
		 STATIC_PrimSumerge,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};
	private static TPrim[] ms_SecEmerger = {
		 STATIC_PrimEmerge,
		 STATIC_PrimCumple,
		 STATIC_PrimNula
		};

	/// <summary>
	/// Rows follow the TSecuenciaAcciones order, and a new enum member needs a row at the same
	/// index.
	/// </summary>
	private static TPrim[][] ms_Secuencias = {
		ms_SecNula, //SECNULA
		ms_SecParar, //SECPARAR
		ms_SecIrAPunto, //IR_A_PUNTO
		ms_SecIrAPuntoParaSiLoVes, //IR_A_PUNTO_PARA_SI_LO_VES
		ms_SecIrAPuntoDeTierra, //IR_A_PUNTO_DE_TIERRA
		ms_SecIrAPuntoDeAgua, //IR_A_PUNTO_DE_AGUA
		ms_SecIrABicho, //IR_A_BICHO
		ms_SecPasarPorTransfer, //PASAR_POR_TRANSFER
		ms_SecIrYEngancharPos, //IR_Y_ENGANCHAR_POS
		ms_SecEngancharPos, //ENGANCHAR_POS
		ms_SecEngancharASaco, //ENGANCHAR_A_SACO
		ms_SecLiberarPos, //LIBERAR_POSICION
		ms_SecGirar, //GIRAR
		ms_SecGirarDesdeVentana, //GIRAR_DESDE_VENTANA,
		ms_SecGirarDesdeHabitaculo, // GIRAR_DESDE_HABITACULO,
		ms_SecCambiarPostura, //CAMBIAR_POSTURA
		ms_SecCambiarPosASaco, //CAMBIAR_POS_A_SACO
		ms_SecIrYGirar, //IR_Y_GIRAR
		ms_SecFrenar, //FRENAR
		ms_SecFrenarPuntoManejo, //FRENAR_PUNTO_MANEJO
		ms_SecEsperar, //ESPERAR
		ms_SecPegarseACulo,
		ms_SecSumergir, //SUMERGIR
		ms_SecEmerger, //EMERGER
	};

	/// <summary>
	/// The two posture waits that TestEstaCambiandoDePostura looks for.
	/// </summary>
	private static TPrim[] compareTest = {
		STATIC_PrimEsperaPostura,
		STATIC_PrimEsperaPosturaSF,
		};

	/// <summary>
	/// Master list of primitives. Each entry's index, 0 to 52, is also its index in
	/// s_abPrimitivaRuidosa, ms_aPara, ms_aFrena, ms_aPausa and ms_aDespausa, so a new primitive
	/// must be inserted at the same position in all six.
	/// </summary>
	private static TPrim[] ms_aPrim = {
		STATIC_PrimNula,
		STATIC_PrimLanzaSecLibre, //PRIM_LANZA_SEC_LIBRE,
		STATIC_PrimQuitaSecLibre, //PRIM_QUITA_SEC_LIBRE,
		STATIC_PrimLanzaSecTr, //PRIM_LANZA_SEC_TRANSIT
		STATIC_PrimNotificaTr, //PRIM_NOTIFICA_TRANSIT
		STATIC_PrimPasaPrimerTr, //PRIM_PASA_PRIMER_TRANSIT
		STATIC_PrimPasaSiguienteTr, //PRIM_PASA_SIGUIENTE_TRANSIT
		STATIC_PrimAtraviesaTr, //PRIM_ATRAVIESA_TRANSIT
		STATIC_PrimUsareTr, //PRIM_USO_TRANSIT
		STATIC_PrimNoUsareTr, //PRIM_NO_USO_TRANSIT
		STATIC_PrimEnfundaArma, //PRIM_ENFUNDA_ARMA
		STATIC_PrimCambiaPostura, //PRIM_CAMBIA_POSTURA
		STATIC_PrimCambiaPosturaPos, //PRIM_CAMBIA_POSTURA_POS
		STATIC_PrimCambiaPosturaTr, //PRIM_CAMBIA_POSTURA_TRANSIT
		STATIC_PrimCambiaPosASaco, //PRIM_CAMBIA_POS_ASACO
		STATIC_PrimSalDeVentana, //PRIM_SAL_DE_VENTANA
		STATIC_PrimSalDeFSTChungo, //PRIM_SAL_DE_FST_CHUNGO
		STATIC_PrimVeADescPos, //PRIM_VE_A_POSICION
		STATIC_PrimVeAAndar, //PRIM_VE_A_POSICION_ANDANDO
		STATIC_PrimVeANadar, //PRIM_VE_A_POSICION_NADANDO
		STATIC_PrimZambullete, //PRIM_ZAMBULLETE
		STATIC_PrimSalDelAgua, //PRIM_SALIR_DEL_AGUA
		STATIC_PrimTeleport, //PRIM_TELEPORT
		STATIC_PrimVeAPuntoManejo, //PRIM_VE_A_PUNTO_MANEJO
		STATIC_PrimGira, //PRIM_GIRA
		STATIC_PrimGiraHaciaPos, //PRIM_GIRA_CARA_A_POSICION
		STATIC_PrimGiraEnHabitaculo, //PRIM_GIRA_EN_HABITACULO
		STATIC_PrimSigueBicho, //PRIM_SIGUE_BICHO
		STATIC_PrimReservaPosicion, //PRIM_RESERVA_POSICION
		STATIC_PrimOcupaPosicion, //PRIM_OCUPA_POSICION
		STATIC_PrimLiberaPosicion, //PRIM_LIBERA_POSICION
		STATIC_PrimLiberaPosicionCF, //PRIM_LIBERA_POSICION_CF
		STATIC_PrimSumerge, //PRIM_SUMERGE
		STATIC_PrimEmerge, //PRIM_EMERGE
		STATIC_PrimFrena, //PRIM_FRENA
		STATIC_PrimFrenaPuntoManejo, //PRIM_FRENA_PUNTO_MANEJO
		STATIC_PrimEsperaSecTr, //PRIM_ESPERA_SEC_TRANSIT
		STATIC_PrimEsperaLlegaATr, //PRIM_ESPERA_LLEGA_A_TRANSIT
		STATIC_PrimEsperaAtraviesaTr, //PRIM_ESPERA_ATRAVIESA_TRANSIT
		STATIC_PrimEsperaSecLibre, //PRIM_ESPERA_SEC_LIBRE
		STATIC_PrimEsperaTiempo, //PRIM_ESPERA_TIEMPO
		STATIC_PrimCumple, //PRIM_CUMPLE
		STATIC_PrimEsperaMotor, //PRIM_ESPERA_MOTOR
		STATIC_PrimEsperaFSTChungo, //PRIM_ESPERA_FST_CHUNGO
		STATIC_PrimEsperaPostura, //PRIM_ESPERA_POSTURA
		STATIC_PrimEsperaPosturaSF, //PRIM_ESPERA_POSTURA_SF
		STATIC_PrimEsperaDisparador, //PRIM_ESPERA_DISPARADOR
		STATIC_PrimPegateACulo, //PRIM_PEGARSE_A_CULO
		STATIC_PrimEsperaPathTool, //PRIM_ESPERA_PATHTOOL
		STATIC_PrimEsperaPathToolParaSiVesDestino, //PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO
		STATIC_PrimEsperaPuntoManejo, //PRIM_ESPERA_PUNTO_MANEJO
		STATIC_PrimEsperaFrenadaPT, //PRIM_ESPERA_FRENADA_PT
		STATIC_PrimEsperaFrenadaPM //PRIM_ESPERA_FRENADA_PM
		};
	//*****************************************************
	static TPrimResult STATIC_PrimNula( CGestorMovimiento aThis) { return aThis.PrimNula(); }
	/// <summary>
	/// Closes every sequence and is also the only step of SECNULA, so reaching it fails the order.
	/// </summary>
	TPrimResult PrimNula() { return TPrimResult.FALLADO; }
	//*****************************************************
	static TPrimResult STATIC_PrimLanzaSecLibre( CGestorMovimiento aThis) { return aThis.PrimLanzaSecLibre(); }
	/// <summary>
	/// Launches mna_SecLibre once, if there is one, and records the launch in FL_SECLIBRE_LANZADA.
	/// It moves on at once without waiting.
	/// </summary>
	TPrimResult PrimLanzaSecLibre() {
		if( mna_SecLibre != uint.MaxValue) {
			m_pBicho.Anim_SetSecLibre( mna_SecLibre, -1, 1);
			m_uEstado |= (uint)TFlagsEstado.FL_SECLIBRE_LANZADA;
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimQuitaSecLibre( CGestorMovimiento aThis) { return aThis.PrimQuitaSecLibre(); }
	/// <summary>
	/// Removes the free sequence only if one was launched. SetSecuenciaAcciones calls it directly,
	/// not only through a sequence.
	/// </summary>
	TPrimResult PrimQuitaSecLibre() {
		if( TestSecLibreLanzada()) {
			m_pBicho.Anim_QuitaSecLibre();
			m_uEstado &= ~((uint)TFlagsEstado.FL_SECLIBRE_LANZADA);
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimLanzaSecTr( CGestorMovimiento aThis) { return aThis.PrimLanzaSecTr(); }
	/// <summary>
	/// Picks the door's pre-entry sequence for mna_BichoIr and launches it; a door without one
	/// launches nothing.
	/// </summary>
	TPrimResult PrimLanzaSecTr() {
		SetSecLibre( GetSecuenciaAsociadaATransfer());
		return PrimLanzaSecLibre();
		}
	//*****************************************************
	static TPrimResult STATIC_PrimNotificaTr( CGestorMovimiento aThis) { return aThis.PrimNotificaTr(); }
	/// <summary>
	/// Only bicho of bando 0 send message 75 to the transfer they passed.
	/// </summary>
	TPrimResult PrimNotificaTr() {
		if( m_pBicho.GetTipoBando()==0/*TB_NULO*/) {
			mna_BichoIr.RecibeMensaje( 75, m_pBicho);
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimPasaPrimerTr( CGestorMovimiento aThis) { return aThis.PrimPasaPrimerTr(); }
	/// <summary>
	/// Takes the next transfer off the queue as mna_BichoIr and starts the approach in the same
	/// step. An empty queue fails the order.
	/// </summary>
	TPrimResult PrimPasaPrimerTr() {
		CBicho pBichoTransfer = null;
		if( m_llTransfers.SacaPrimero( ref pBichoTransfer)) {
			SetBichoIr( pBichoTransfer);
			}
		return pBichoTransfer==null ? TPrimResult.FALLADO : PrimVeAPuntoManejo();
		}
	//*****************************************************
	static TPrimResult STATIC_PrimPasaSiguienteTr( CGestorMovimiento aThis) { return aThis.PrimPasaSiguienteTr(); }
	/// <summary>
	/// If the queue still holds transfers, the phase is rewound to the one before PrimPasaPrimerTr.
	/// Returning SIGUIENTE then adds 1, so PrimPasaPrimerTr runs next in this pass. In
	/// ms_SecPasarPorTransfer, phase 18 goes back to 8, then 9.
	/// </summary>
	TPrimResult PrimPasaSiguienteTr() {
		if( m_llTransfers.Cuenta() != 0) {
			uint uFase = (m_uEstado & (uint)TFlagsEstado.BF_FASE);
			do {
				uFase--;
				} while( ms_Secuencias[(int)m_Secuencia][uFase]!=new TPrim( STATIC_PrimPasaPrimerTr));
			m_uEstado &= ~(uint)TFlagsEstado.BF_FASE;
			m_uEstado |= uFase-1;
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimAtraviesaTr( CGestorMovimiento aThis) { return aThis.PrimAtraviesaTr(); }
	/// <summary>
	/// Reads the destination sector, position and angle from the window or door info, moves the
	/// bicho there through the motor, and records this transfer as the last one passed.
	/// </summary>
	TPrimResult PrimAtraviesaTr() {
		TSector pSectorDestino=null;
		TVector3 PosDestino = new TVector3();
		TAngulo AngleDestino = new TAngulo();
		CBicho pBichoTr = mna_BichoIr;
		switch( mna_BichoIr.GetTipoBicho()) {
			case TipoBicho.TPB_VENTANA: {
				TInfoVentana pInfoVentana = (TInfoVentana)pBichoTr.GetInfoEspecial();
				pSectorDestino = pInfoVentana.GetSectorDestino();
				PosDestino = pInfoVentana.GetPosDestino();
				AngleDestino.CopyFrom( pInfoVentana.GetAnguloDestino());
				break;
				}
			case TipoBicho.TPB_PUERTA: {
				TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoTr.GetInfoEspecial();
				pSectorDestino = pInfoPuerta.GetSectorDestino();
				PosDestino = pInfoPuerta.GetPosDestino();
				AngleDestino.CopyFrom( pInfoPuerta.GetAnguloDestino());
				break;
				}
			}
		GetMotor().Transfer( pSectorDestino, PosDestino, AngleDestino, true, CBicho.TEstadoFisico.FST_NINGUNO);
		m_pBicho.SetUltimaPuertaOVentanaPasada( pBichoTr);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimUsareTr( CGestorMovimiento aThis) { return aThis.PrimUsareTr(); }
	/// <summary>
	/// Announces that the bicho is about to pass mna_BichoIr; PrimNoUsareTr undoes it.
	/// </summary>
	TPrimResult PrimUsareTr() {
		m_pBicho.UsareTransfer( mna_BichoIr, CBicho.TUsoTransfer.UTR_PASAR);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimNoUsareTr( CGestorMovimiento aThis) { return aThis.PrimNoUsareTr(); }
	TPrimResult PrimNoUsareTr() {
		m_pBicho.NoUsareTransfer();
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEnfundaArma( CGestorMovimiento aThis) { return aThis.PrimEnfundaArma(); }
	/// <summary>
	/// Asks the disparador to holster if needed; the next PrimEsperaDisparador waits for that.
	/// </summary>
	TPrimResult PrimEnfundaArma() {
		if( m_pGestorDisparador != null) {
			m_pGestorDisparador.EnfundaArmaSiNecesario();
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimCambiaPostura( CGestorMovimiento aThis) { return aThis.PrimCambiaPostura(); }
	/// <summary>
	/// Uses the ordered posture with no associated bicho; a locked target window makes it fail.
	/// </summary>
	TPrimResult PrimCambiaPostura() {
		return IniciaCambioPostura( mna_Postura) ? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimCambiaPosturaPos( CGestorMovimiento aThis) { return aThis.PrimCambiaPosturaPos(); }
	/// <summary>
	/// Uses the posture and transfer stored in the hooked position.
	/// </summary>
	TPrimResult PrimCambiaPosturaPos() {
		return IniciaCambioPostura( mna_Posicion.GetEstadoLogico(), mna_Posicion.GetTransfer()) ? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimCambiaPosturaTr( CGestorMovimiento aThis) { return aThis.PrimCambiaPosturaTr(); }
	TPrimResult PrimCambiaPosturaTr() {
		return IniciaCambioPostura( mna_Postura, mna_Transfer) ? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimCambiaPosASaco( CGestorMovimiento aThis) { return aThis.PrimCambiaPosASaco(); }
	/// <summary>
	/// Sets the logical state and physical mode at once, with no posture wait.
	/// </summary>
	TPrimResult PrimCambiaPosASaco() {
		GetGEL().PonEstadoLogico( mna_Postura, mna_Transfer);
		GetMotor().SetModoEstadoFisicoInstantaneo( CGestorEstadosLogicos.GetEstadoFisico( mna_Postura), mna_Transfer);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimSalDeVentana( CGestorMovimiento aThis) { return aThis.PrimSalDeVentana(); }
	/// <summary>
	/// Kneels, which takes the bicho out of any window posture, before a turn from a window.
	/// </summary>
	TPrimResult PrimSalDeVentana() {
		return IniciaCambioPostura( CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO) ? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimSalDeFSTChungo( CGestorMovimiento aThis) { return aThis.PrimSalDeFSTChungo(); }
	/// <summary>
	/// The flag is set first and cleared only for states that need no motor action. States that are
	/// being left, or are still in transition, keep it, so PrimEsperaFSTChungo waits on the motor.
	/// </summary>
	TPrimResult PrimSalDeFSTChungo() {
		m_uEstado |= (uint)TFlagsEstado.FL_EN_FST_CHUNGO; 
		TPrimResult Ret = TPrimResult.SIGUIENTE;
		// Free states move on at once, and wall or ladder states start an exit. Other listed
		// states, and any state not listed, fail; transitional states such as falling or jumping
		// move on with the flag still set.
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_NADANDO:
			case CBicho.TEstadoFisico.FST_BUCEANDO:
			case CBicho.TEstadoFisico.FST_AGACHADO:
			case CBicho.TEstadoFisico.FST_ENCORVADO:
			case CBicho.TEstadoFisico.FST_ARRODILLADO:
			case CBicho.TEstadoFisico.FST_TUMBADO:
			case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
			case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
			case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
			case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
			case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
			case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
			case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
				m_uEstado &= ~(uint)TFlagsEstado.FL_EN_FST_CHUNGO; 
				break;
			case CBicho.TEstadoFisico.FST_PEGADO_PARED:
				// The motor peels the bicho off the wall; PrimEsperaFSTChungo waits for it.
				GetMotor().DespegatePared();
				break;
			case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
				GetMotor().DejaDeEscalar();
				break;
			case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
			case CBicho.TEstadoFisico.FST_VOLANDO:
			case CBicho.TEstadoFisico.FST_ENHABITACULO:
			case CBicho.TEstadoFisico.FST_TREPANDO:
			case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
			case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
			case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
			case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
			case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_PEGANDOSE_A_FACHADA:
			case CBicho.TEstadoFisico.FST_ENFACHADA:
			case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
				// These states cannot be left by this manager, so the order fails.
				Ret = TPrimResult.FALLADO;
				break;
			case CBicho.TEstadoFisico.FST_ESCALANDO:
			case CBicho.TEstadoFisico.FST_CAYENDO:
			case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
			case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
			case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
			case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
			case CBicho.TEstadoFisico.FST_SALTANDO:
			case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
			case CBicho.TEstadoFisico.FST_EN_PARACAIDAS:
				// Nothing is asked of the motor; the wait that follows lets the transition end.
				break;
			default:
				Ret = TPrimResult.FALLADO;
				break;
			}
		return Ret;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimVeADescPos( CGestorMovimiento aThis) { return aThis.PrimVeADescPos(); }
	/// <summary>
	/// Starts a path tool move to mna_DescPos with the order's parameters. Only the start is
	/// checked here; arrival is awaited by the next primitive.
	/// </summary>
	TPrimResult PrimVeADescPos() {
		TDescriptorPosicion DescPos = mna_DescPos;
		return (m_pPathTool.Mueve( DescPos.pSector, DescPos.Posicion, mna_Velocidad, mna_Movilidad, mna_Corriendo, mna_FlagsPathTool, m_fSeparacion, mna_Fluido) == 0)
				? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimVeAAndar( CGestorMovimiento aThis) { return aThis.PrimVeAAndar(); }
	/// <summary>
	/// Moves to the valid point nearest mna_DescPos, searched with TMOV_ALIADO. It fails when no
	/// such point exists.
	/// </summary>
	TPrimResult PrimVeAAndar() {
		TPrimResult Res = TPrimResult.SIGUIENTE;
		TDescriptorPosicion Dest = mna_DescPos;
		TDescriptorPosicion DescPosAguaMasCercana = new TDescriptorPosicion();
		if( !CSEC.PuntoValidoMasCercano( Dest.Posicion, Dest.pSector, m_pBicho, ref DescPosAguaMasCercana.pSector, ref DescPosAguaMasCercana.Posicion, TTipoMovilidad.TMOV_ALIADO, 0)) {
			Res = TPrimResult.FALLADO;
			}
		else {
			Res = (m_pPathTool.Mueve( DescPosAguaMasCercana.pSector, DescPosAguaMasCercana.Posicion, mna_Velocidad, mna_Movilidad, mna_Corriendo, mna_FlagsPathTool, m_fSeparacion, mna_Fluido) == 0)
					? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimVeANadar( CGestorMovimiento aThis) { return aThis.PrimVeANadar(); }
	/// <summary>
	/// Finds a shore point for diving into deep water near mna_DescPos, and the angle to face
	/// there.
	/// </summary>
	TPrimResult PrimVeANadar() {
		TPrimResult Res = TPrimResult.SIGUIENTE;
		TDescriptorPosicion Dest = mna_DescPos;
		TDescriptorPosicion DescPosAguaMasCercana = new TDescriptorPosicion();
		TAngulo AngOrilla = new TAngulo();
		if( !CSEC.PuntoOrillaParaTirarseAAguaProfunda( Dest.Posicion, Dest.pSector, ref DescPosAguaMasCercana.pSector, ref DescPosAguaMasCercana.Posicion, ref AngOrilla)) {
			Res = TPrimResult.FALLADO;
			}
		else {
			// Storing the shore angle in mna_Angulo lets the later PrimGira face the water before
			// PrimZambullete.
			SetAngulo( AngOrilla);
			Res = (m_pPathTool.Mueve( DescPosAguaMasCercana.pSector, DescPosAguaMasCercana.Posicion, mna_Velocidad, mna_Movilidad, mna_Corriendo, mna_FlagsPathTool, m_fSeparacion, mna_Fluido) == 0)
					? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimZambullete( CGestorMovimiento aThis) { return aThis.PrimZambullete(); }
	/// <summary>
	/// Dives from the current position, sector and facing.
	/// </summary>
	TPrimResult PrimZambullete() {
		GetMotor().Zambullete( m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.GetAngulo());
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimSalDelAgua( CGestorMovimiento aThis) { return aThis.PrimSalDelAgua(); }
	/// <summary>
	/// Picks the motor mode for leaving the water from the ordered posture: crouching for
	/// EL_AGACHADO, walking otherwise.
	/// </summary>
	TPrimResult PrimSalDelAgua() {
		if( mna_Postura == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO) {
			GetMotor().SetModoAgachado();
			} else {
			GetMotor().SetModoAndar();
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimTeleport( CGestorMovimiento aThis) { return aThis.PrimTeleport(); }
	/// <summary>
	/// Places the bicho exactly at mna_DescPos with mna_Angulo; it fails if the teleport is
	/// refused.
	/// </summary>
	TPrimResult PrimTeleport() {
		TDescriptorPosicion DescPos = mna_DescPos;
		TAngulo Ang = GetAngulo();
		return m_pBicho.Teleport( DescPos.Posicion, Ang, (uint)DescPos.pSector.GetIndiceEscenario(), DescPos.pSector, true) ? TPrimResult.SIGUIENTE : TPrimResult.FALLADO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimVeAPuntoManejo( CGestorMovimiento aThis) { return aThis.PrimVeAPuntoManejo(); }
	/// <summary>
	/// Starts the approach to mna_BichoIr with the stored usage type, and fails only if it cannot
	/// start.
	/// </summary>
	TPrimResult PrimVeAPuntoManejo() {
		TPrimResult Res = TPrimResult.SIGUIENTE;
		if( m_UsoPuntoManejo.VeAPuntoManejo( mna_BichoIr, mna_TipoUso, mna_Velocidad, mna_Movilidad, mna_Corriendo, m_fSeparacion, mna_Fluido, mna_FlagsPathTool, false) != 0) {
			Res = TPrimResult.FALLADO;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimGira( CGestorMovimiento aThis) { return aThis.PrimGira(); }
	/// <summary>
	/// At a window, the target is clamped to within 35 degrees of 180 plus the window's angle. For
	/// example, window 0°: a target of 100° gives 100−180 = −80, clamped to −35, plus 180 gives
	/// 145°.
	/// </summary>
	TPrimResult PrimGira() {
		TAngulo Angle = GetAngulo();
		CBicho pBichoVentanaAsomado = m_pBicho.GetBichoVentanaAsomado();
		if( pBichoVentanaAsomado != null) {
			TAngulo AngRel = new TAngulo();
			AngRel.SetSuma( TAngulo.c_180_Ang, pBichoVentanaAsomado.GetAngulo());
			Angle.SetResta( Angle, AngRel);
			Angle.Set( ClipAng( Angle, TAngulo.MakeAnguloGrados( 35)));
			Angle.SetSuma( Angle, AngRel);
		}
		GetMotor().Gira( Angle, mna_TipoGiro);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimGiraHaciaPos( CGestorMovimiento aThis) { return aThis.PrimGiraHaciaPos(); }
	TPrimResult PrimGiraHaciaPos() {
		// La funcion gira haciendo que el bicho se ponga de frente a una posicion.
		TDescriptorPosicion DescPos = mna_DescPos;
		TAngulo Angle = new TAngulo();
		TAngulo AngActual = m_pBicho.GetAngulo();
		TVector2 v2Direccion = new TVector2( DescPos.Posicion.x - m_pBicho.GetPos().x, DescPos.Posicion.y - m_pBicho.GetPos().y);
		Angle.SetFromVector( v2Direccion.x, v2Direccion.y);
		CBicho pBichoVentanaAsomado = m_pBicho.GetBichoVentanaAsomado();
		// The same 35-degree window clamp as in PrimGira, applied to the direction of mna_DescPos.
		if( pBichoVentanaAsomado != null) {
			TAngulo AngRel = new TAngulo();
			AngRel.SetSuma( TAngulo.c_180_Ang, pBichoVentanaAsomado.GetAngulo());
			Angle.SetResta( Angle, AngRel);
			Angle.Set( ClipAng( Angle, TAngulo.MakeAnguloGrados( 35)));
			Angle.SetSuma( Angle, AngRel);
		}
		GetMotor().Gira( Angle, mna_TipoGiro);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimGiraEnHabitaculo( CGestorMovimiento aThis) { return aThis.PrimGiraEnHabitaculo(); }
	/// <summary>
	/// Turns to mna_Angulo while in a habitáculo.
	/// </summary>
	TPrimResult PrimGiraEnHabitaculo() {
		GetMotor().GiraEnHab( GetAngulo(), mna_TipoGiro);
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimSigueBicho( CGestorMovimiento aThis) { return aThis.PrimSigueBicho(); }
	TPrimResult PrimSigueBicho() {
		return PrimVeAPuntoManejo();
		}
	//*****************************************************
	static TPrimResult STATIC_PrimReservaPosicion( CGestorMovimiento aThis) { return aThis.PrimReservaPosicion(); }
	/// <summary>
	/// Fails if the bicho cannot reserve mna_Posicion.
	/// </summary>
	TPrimResult PrimReservaPosicion() {
		int iRes = 1;
		if( m_pBicho.ReservaPosicion( mna_Posicion)) {
			iRes = 0;
			}
		return iRes!=0 ? TPrimResult.FALLADO : TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimOcupaPosicion( CGestorMovimiento aThis) { return aThis.PrimOcupaPosicion(); }
	TPrimResult PrimOcupaPosicion() {
		m_pBicho.OcupaPosicion();
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimLiberaPosicion( CGestorMovimiento aThis) { return aThis.PrimLiberaPosicion(); }
	/// <summary>
	/// Releases any hooked position but always moves on, whatever the CF variant returned.
	/// </summary>
	TPrimResult PrimLiberaPosicion() {
		PrimLiberaPosicionCF();
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimLiberaPosicionCF( CGestorMovimiento aThis) { return aThis.PrimLiberaPosicionCF(); }
	/// <summary>
	/// Cast straight to TPrimResult: 3 is SIGUIENTE after a hooked position is released, and 2 is
	/// FALLADO when none was hooked.
	/// </summary>
	TPrimResult PrimLiberaPosicionCF() {
		int iRes = m_pBicho.TestEstaEnganchadoAPosicion() ? 3 : 2;
		if( iRes == 3) {
			m_pBicho.DesenganchaDePosicion();
			}
		return (TPrimResult)iRes;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimSumerge( CGestorMovimiento aThis) { return aThis.PrimSumerge(); }
	/// <summary>
	/// Fails when the bicho is already diving, when there is no destination dive scene (-1), or
	/// when the motor rejects diving there. On success it reports CUMPLIDO directly.
	/// </summary>
	TPrimResult PrimSumerge() {
		TPrimResult iRes = EstoyBuceando() ? TPrimResult.FALLADO : TPrimResult.CUMPLIDO;
		int iEscDestino = 0; //Debe comenzar en 0
		TVector3 v3Posicion = new TVector3();
		if( iRes != TPrimResult.FALLADO) {
			if( -1 == (iEscDestino = Globals.g_pMundo.CalcEscenarioDestinoBuceo( m_pBicho.GetSector()))) {
				iRes = TPrimResult.FALLADO;
				}
			}
		v3Posicion = m_pBicho.GetpPos();
		if( iRes!=TPrimResult.FALLADO) {
			// The dive starts at the water surface height of the destination scene, below the
			// current x and y.
			v3Posicion.z = Globals.g_pMundo.GetDescEscenario( iEscDestino).GetZSuperficie( m_pBicho.GetSector(), m_pBicho.GetPos());
			}
		if( iRes != TPrimResult.FALLADO) {
			if( GetMotor().ModoBucearValido( v3Posicion, iEscDestino)==null) {
				iRes = TPrimResult.FALLADO;
				}
			}
		if( iRes != TPrimResult.FALLADO) {
			GetMotor().SetModoBucear( v3Posicion, iEscDestino, 0.0f);
			}
		return iRes;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEmerge( CGestorMovimiento aThis) { return aThis.PrimEmerge(); }
	/// <summary>
	/// The reverse of PrimSumerge: valid only while diving, and it fails when the exit scene is -1
	/// or swimming is not valid there.
	/// </summary>
	TPrimResult PrimEmerge() {
		TPrimResult iRes = EstoyBuceando() ? TPrimResult.CUMPLIDO : TPrimResult.FALLADO;
		int iEscDestino = 0;	//Debe comenzar en 0
		if( iRes!=TPrimResult.FALLADO) {
			if( -1==(iEscDestino = Globals.g_pMundo.GetDestinoSalidaBuceo( m_pBicho.m_nEscenario))) {
				iRes=TPrimResult.FALLADO;
				}
			}
		// The position is rebuilt before SetModoNadar, because ModoNadarValido receives it by ref.
		TVector3 v3PosGrande = new TVector3 (m_pBicho.GetPos().x, m_pBicho.GetPos().y, m_pBicho.GetPos().z);
		if( iRes != TPrimResult.FALLADO) {
			if( GetMotor().ModoNadarValido( ref v3PosGrande, iEscDestino)==null) {
				iRes = TPrimResult.FALLADO;
				}
			}
		if( iRes != TPrimResult.FALLADO) {
			v3PosGrande = new TVector3 (m_pBicho.GetPos().x, m_pBicho.GetPos().y, m_pBicho.GetPos().z);
			GetMotor().SetModoNadar( ref v3PosGrande, iEscDestino);
			}
		return iRes;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimFrena( CGestorMovimiento aThis) { return aThis.PrimFrena(); }
	/// <summary>
	/// Brakes the path tool and aligns the logical state with the physical one. Walking forces
	/// EL_NORMAL; crouching forces EL_AGACHADO unless the state is already EL_AGACHADO or
	/// EL_TUMBADO.
	/// </summary>
	TPrimResult PrimFrena() {
		m_pPathTool.Frena();
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
				}
			break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
			if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO && 
				m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
			}
			break;
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimFrenaPuntoManejo( CGestorMovimiento aThis) { return aThis.PrimFrenaPuntoManejo(); }
	/// <summary>
	/// Same alignment as PrimFrena, braking m_UsoPuntoManejo instead of the path tool.
	/// </summary>
	TPrimResult PrimFrenaPuntoManejo() {
		m_UsoPuntoManejo.Frena();
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
				}
			break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
			if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO && 
				m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
			}
			break;
			}
		return TPrimResult.SIGUIENTE;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaSecTr( CGestorMovimiento aThis) { return aThis.PrimEsperaSecTr(); }
	TPrimResult PrimEsperaSecTr() {
		return PrimEsperaSecLibre();
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaLlegaATr( CGestorMovimiento aThis) { return aThis.PrimEsperaLlegaATr(); }
	/// <summary>
	/// Waits for arrival at the transfer. On failure it drops the transfer use and empties the
	/// queue, so no later transfer is attempted.
	/// </summary>
	TPrimResult PrimEsperaLlegaATr() {
		TPrimResult Res = PrimEsperaPuntoManejo();
		if( Res == TPrimResult.FALLADO) {
			PrimNoUsareTr();
			m_llTransfers.End();
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaAtraviesaTr( CGestorMovimiento aThis) { return aThis.PrimEsperaAtraviesaTr(); }
	/// <summary>
	/// Waits for the motor crossing, and cleans up transfers on failure in the same way.
	/// </summary>
	TPrimResult PrimEsperaAtraviesaTr() {
		TPrimResult Res = PrimEsperaMotor();
		if( Res == TPrimResult.FALLADO) {
			PrimNoUsareTr();
			m_llTransfers.End();
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaSecLibre( CGestorMovimiento aThis) { return aThis.PrimEsperaSecLibre(); }
	/// <summary>
	/// Waits until the launched free sequence reaches its last frame, length minus 1. It moves on
	/// at once if nothing was launched. The launch flag stays set until PrimQuitaSecLibre.
	/// </summary>
	TPrimResult PrimEsperaSecLibre() {
		TPrimResult Res = TestSecLibreLanzada() ? TPrimResult.EJECUTANDO : TPrimResult.SIGUIENTE;
		if( Res == TPrimResult.EJECUTANDO && m_pBicho.Anim_EstaSecEnFrame( mna_SecLibre,
				(uint)(m_pBicho.Anim_GetLongitudSecuencia( mna_SecLibre)-1))) {
			Res = TPrimResult.SIGUIENTE;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaTiempo( CGestorMovimiento aThis) { return aThis.PrimEsperaTiempo(); }
	/// <summary>
	/// Decrements and then tests the old value. A wait of n returns EJECUTANDO n times and
	/// SIGUIENTE on call n+1.
	/// </summary>
	TPrimResult PrimEsperaTiempo() {
		uint uNumTicks = GetTiempoEspera();
		SetTiempoEspera( uNumTicks-1);
		return (uNumTicks == 0) ? TPrimResult.SIGUIENTE : TPrimResult.EJECUTANDO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimCumple( CGestorMovimiento aThis) { return aThis.PrimCumple(); }
	/// <summary>
	/// Ends the order, after aligning the logical state with the physical one as PrimFrena does.
	/// </summary>
	TPrimResult PrimCumple() {
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
				}
			break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
			if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO && 
				m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
			}
			break;
			}
		return TPrimResult.CUMPLIDO;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaMotor( CGestorMovimiento aThis) { return aThis.PrimEsperaMotor(); }
	/// <summary>
	/// Any motor state other than executing or fulfilled counts as a failure.
	/// </summary>
	TPrimResult PrimEsperaMotor() {
		TPrimResult Res;
		switch( GetMotor().GetEstado()) {
			case CMotor.TEstado.ST_EJECUTANDO:
				Res = TPrimResult.EJECUTANDO;
				break;
			case CMotor.TEstado.ST_CUMPLIDO:
				Res = TPrimResult.SIGUIENTE;
				break;
			case CMotor.TEstado.ST_FALLADO:
				Res = TPrimResult.FALLADO;
				break;
			default:
				Res = TPrimResult.FALLADO;
				break;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaFSTChungo( CGestorMovimiento aThis) { return aThis.PrimEsperaFSTChungo(); }
	/// <summary>
	/// Waits on the motor only if the previous step left FL_EN_FST_CHUNGO set, and clears the flag
	/// once the wait ends either way.
	/// </summary>
	TPrimResult PrimEsperaFSTChungo() {
		TPrimResult Res = (m_uEstado & (uint)TFlagsEstado.FL_EN_FST_CHUNGO) != 0
				? PrimEsperaMotor() : TPrimResult.SIGUIENTE;
		if( Res != TPrimResult.EJECUTANDO) { m_uEstado &= ~(uint)TFlagsEstado.FL_EN_FST_CHUNGO; }
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaPostura( CGestorMovimiento aThis) { return aThis.PrimEsperaPostura(); }
	/// <summary>
	/// If no posture change is in progress, it moves on at once. A fulfilled motor commits the
	/// change, and a failed one discards it and fails the order.
	/// </summary>
	TPrimResult PrimEsperaPostura() {
		TPrimResult Res;
		if( !m_pBicho.EstaCambiandoPostura()) {
			Res = TPrimResult.SIGUIENTE;
			} else {
			switch( GetMotor().GetEstado()) {
				case CMotor.TEstado.ST_EJECUTANDO:
					Res = TPrimResult.EJECUTANDO;
					break;
				case CMotor.TEstado.ST_CUMPLIDO:
					FinalizaCambioPostura();
					Res = TPrimResult.SIGUIENTE;
					break;
				case CMotor.TEstado.ST_FALLADO:
					DescartaCambioPostura();
					Res = TPrimResult.FALLADO;
					break;
				default:
					Res = TPrimResult.FALLADO;
					break;
				}
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaPosturaSF( CGestorMovimiento aThis) { return aThis.PrimEsperaPosturaSF(); }
	/// <summary>
	/// The non-failing variant, used before a new order takes over. A failed change is discarded
	/// and the order continues, and an idle motor does not block.
	/// </summary>
	TPrimResult PrimEsperaPosturaSF() {
		TPrimResult Res;
		if( !m_pBicho.EstaCambiandoPostura()) {
			Res = TPrimResult.SIGUIENTE;
			} else {
			switch( GetMotor().GetEstado()) {
				case CMotor.TEstado.ST_EJECUTANDO:
					Res = TPrimResult.EJECUTANDO;
					break;
				case CMotor.TEstado.ST_CUMPLIDO:
					FinalizaCambioPostura();
					Res = TPrimResult.SIGUIENTE;
					break;
				case CMotor.TEstado.ST_FALLADO:
					DescartaCambioPostura();
					Res = TPrimResult.SIGUIENTE;
					break;
				case CMotor.TEstado.ST_SIN_HACER_NADA:
					Res = TPrimResult.SIGUIENTE;
					break;
				default:
					Res = TPrimResult.SIGUIENTE;
					break;
				}
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaDisparador( CGestorMovimiento aThis) { return aThis.PrimEsperaDisparador(); }
	/// <summary>
	/// With no disparador, or with one idle, finished or failed, the order continues. It waits only
	/// while the disparador is executing, holstering or drawing.
	/// </summary>
	TPrimResult PrimEsperaDisparador() {
		TPrimResult Res;
		if( m_pGestorDisparador == null) {
			Res = TPrimResult.SIGUIENTE;
			}
		else {
			switch( m_pGestorDisparador.GetEstado()) {
				case CGestorDisparador.TEstado.ST_SIN_HACER_NADA:
				case CGestorDisparador.TEstado.ST_CUMPLIDO:
				case CGestorDisparador.TEstado.ST_CUMP_ENFUNDA:
				case CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA:
				case CGestorDisparador.TEstado.ST_FALLADO:
					Res = TPrimResult.SIGUIENTE;
					break;

				case CGestorDisparador.TEstado.ST_EJECUTANDO:
				case CGestorDisparador.TEstado.ST_EJEC_ENFUNDA:
				case CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA:
					Res = TPrimResult.EJECUTANDO;
					break;

				default:
					Res = TPrimResult.FALLADO;
					break;
				}
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimPegateACulo( CGestorMovimiento aThis) { return aThis.PrimPegateACulo(); }
	/// <summary>
	/// Counts down with PrimEsperaTiempo. On each expiry it reloads 6, recomputes the point
	/// DIST_PEGARSE_A_CULO behind mna_BichoIr and, if that point changed, moves there.
	/// </summary>
	TPrimResult PrimPegateACulo() {
		TPrimResult Res = PrimEsperaTiempo();
		if( Res == TPrimResult.SIGUIENTE) {
			SetTiempoEspera( INTERVALO_ENTRE_MUEVES_PEGARSE_A_CULO);

			// Calculamos la posicion a la que hemos  de ir para pegarnos
			TVector3 Vrel = new TVector3( -DIST_PEGARSE_A_CULO, 0, 0);
			TVector3 Vabs = new TVector3();
			// Rotates the local offset (−25, 0, 0) by the followed bicho's facing and adds its
			// position.
			GlobalMembers.AddRotatedVectorZ( ref Vabs, mna_BichoIr.GetPos(), Vrel, mna_BichoIr.GetAngulo().Cos(), mna_BichoIr.GetAngulo().Sin());
			TDescriptorPosicion DescPos = CorrigePosicion( mna_BichoIr.GetpDescPos(), Vabs);
			// Moves only when the corrected target differs, so a stationary bicho being followed
			// causes no new path requests.
			if( DescPos.memcmp( mna_DescPos)!=0) {
				SetDescPos( DescPos);
				SetCorriendo( mna_BichoIr.GetMotor().EstaCorriendo());
				// The speed covers the path in 8 ticks, the interval plus 2. For example, a path
				// of 40 gives 40 / 8 = 5. The running flag copies the followed bicho's.
				SetVelocidad( GetDistancia( DescPos, mna_Movilidad, mna_FlagsPathTool) / (INTERVALO_ENTRE_MUEVES_PEGARSE_A_CULO+2));
				Res = PrimVeADescPos();
				}
			// A successful move is turned into EJECUTANDO, so this primitive stays current
			// indefinitely.
			if( Res == TPrimResult.SIGUIENTE) {
				Res = TPrimResult.EJECUTANDO;
				}
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaPathTool( CGestorMovimiento aThis) { return aThis.PrimEsperaPathTool(); }
	/// <summary>
	/// An altered route is answered by requesting the same move again and waiting; only a failed
	/// request fails the order.
	/// </summary>
	TPrimResult PrimEsperaPathTool() {
		TPrimResult Res;
		switch( m_pPathTool.GetEstado()) {
			case TPathFollowerEstado.PFOL_CUMPLIDO:
				Res=TPrimResult.SIGUIENTE;
				break;

			case TPathFollowerEstado.PFOL_FALLADO:
				Res=TPrimResult.FALLADO;
				break;

			case TPathFollowerEstado.PFOL_RUTA_ALTERADA:
				Res= (PrimVeADescPos() == TPrimResult.FALLADO) ? TPrimResult.FALLADO : TPrimResult.EJECUTANDO;
				break;

			case TPathFollowerEstado.PFOL_EJECUTANDO:
				Res = TPrimResult.EJECUTANDO;
				break;
			default:
				Res = TPrimResult.FALLADO;
				break;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaPathToolParaSiVesDestino( CGestorMovimiento aThis) { return aThis.PrimEsperaPathToolParaSiVesDestino(); }
	/// <summary>
	/// Same path tool handling as PrimEsperaPathTool, plus an early stop when the destination comes
	/// into view.
	/// </summary>
	TPrimResult PrimEsperaPathToolParaSiVesDestino() {
		TPrimResult Res;
		switch( m_pPathTool.GetEstado()) {
			case TPathFollowerEstado.PFOL_CUMPLIDO:
				Res=TPrimResult.SIGUIENTE;
				break;

			case TPathFollowerEstado.PFOL_FALLADO:
				Res=TPrimResult.FALLADO;
				break;

			case TPathFollowerEstado.PFOL_RUTA_ALTERADA:
				Res= (PrimVeADescPos() == TPrimResult.FALLADO) ? TPrimResult.FALLADO : TPrimResult.EJECUTANDO;
				break;

			case TPathFollowerEstado.PFOL_EJECUTANDO:
				Res = TPrimResult.EJECUTANDO;
				break;
			default:
				Res = TPrimResult.FALLADO;
				break;
			}
		// Chequeo si me tengo que parar a la vista de un bicho.
		if( Res == 0) {
			switch( m_pBicho.GetEstadoFisico()) {
				case CBicho.TEstadoFisico.FST_ESCALANDO:
				case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
				case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
					break;
				default:
					// Res == 0 means EJECUTANDO. Only while the walk is still in progress, and not
					// during ladder states, can an active view that would see a bicho at
					// mna_DescPos stop the path tool. The order then moves on as if it had
					// arrived.
					if( m_pBicho.GetVista() != null) {
						if( m_pBicho.GetVista().EstaActiva() && m_pBicho.GetVista().SiHubieseUnBichoAhiLoVeria( mna_DescPos)) {
							m_pPathTool.Para();
							Res = TPrimResult.SIGUIENTE;
							}
						}
					break;
				}
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaPuntoManejo( CGestorMovimiento aThis) { return aThis.PrimEsperaPuntoManejo(); }
	/// <summary>
	/// Maps the handling-point helper's state to a primitive result; any other state fails.
	/// </summary>
	TPrimResult PrimEsperaPuntoManejo() {
		TPrimResult Res;
		switch( m_UsoPuntoManejo.GetEstadoVeAPunto()) {
			case CUsoPuntoManejo.TEstado.EJECUTANDO:
				Res=TPrimResult.EJECUTANDO;
				break;

			case CUsoPuntoManejo.TEstado.CUMPLIDO:
				Res=TPrimResult.SIGUIENTE;
				break;

			case CUsoPuntoManejo.TEstado.FALLADO:
				Res=TPrimResult.FALLADO;
				break;
			default:
				Res=TPrimResult.FALLADO;
				break;
			}
		return Res;
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaFrenadaPT( CGestorMovimiento aThis) { return aThis.PrimEsperaFrenadaPT(); }
	/// <summary>
	/// Same wait as PrimEsperaPathTool. It has its own entry in ms_aPrim so that its handlers can
	/// differ.
	/// </summary>
	TPrimResult PrimEsperaFrenadaPT() {
		return PrimEsperaPathTool();
		}
	//*****************************************************
	static TPrimResult STATIC_PrimEsperaFrenadaPM( CGestorMovimiento aThis) { return aThis.PrimEsperaFrenadaPM(); }
	TPrimResult PrimEsperaFrenadaPM() {
		return PrimEsperaPuntoManejo();
		}
	/// <summary>
	/// Saves the owned path tool and patrol as instances and the sound as a pointer. On read it
	/// relinks the patrol to this manager.
	/// </summary>
	int miSav( ISavRW _pRW) {
		_pRW.savSerialiseInstance( ref m_pPathTool);
		_pRW.savSerialiseInstance( ref m_pPatrullaje);
		m_pSonLogPasos = _pRW.savPtr( m_pSonLogPasos);
		if( _pRW.IsReading() && m_pPatrullaje != null) {
			m_pPatrullaje.LigaGestorMovimiento( this);
			}

		return 0;
		}
	/// <summary>
	/// Stopping a finished order does nothing; otherwise the current primitive's stop handler runs.
	/// </summary>
	void ParaPrimitivaActual() {
		if( !Terminado()) {
			ms_aPara[GetIndicePrimitivaActual()](this);
			}
		}
	/// <summary>
	/// Unlike the stop and pause paths, this does not check Terminado, so braking after a failure
	/// still dispatches.
	/// </summary>
	void FrenaPrimitivaActual() {
		ms_aFrena[GetIndicePrimitivaActual()](this);
		}
	/// <summary>
	/// Clearing FL_EJECUTANDO without setting another flag makes GetEstado read STE_PAUSADO,
	/// provided no outcome flag was set.
	/// </summary>
	void PausaPrimitivaActual() {
		if( !Terminado()) {
			ms_aPausa[GetIndicePrimitivaActual()](this);
			}
		m_uEstado &= ~(uint)TFlagsEstado.FL_EJECUTANDO;
		}
	/// <summary>
	/// Resume handlers only touch the helpers. Despausa sets FL_EJECUTANDO afterwards.
	/// </summary>
	void DespausaPrimitivaActual() {
		ms_aDespausa[GetIndicePrimitivaActual()](this);
		}
	//*****************************************************
	private static void ParaJodido( CGestorMovimiento aThis) { }
	/// <summary>
	/// Replaces the order with SECNULA. Its PrimNula fails when run, so braking an instant or
	/// uninterruptible step ends the order as failed.
	/// </summary>
	private static void FrenaJodido( CGestorMovimiento aThis) { aThis.FrenaJodido(); }
	private void FrenaJodido() {
		SetSecuenciaAcciones( TSecuenciaAcciones.SECNULA);
		}
	private static void PausaJodido( CGestorMovimiento aThis) { }
	private static void DespausaJodido( CGestorMovimiento aThis) { }
	//*****************************************************
	private static void ParaNada( CGestorMovimiento aThis) { }
	/// <summary>
	/// The ...Nada handlers leave the order untouched, so the current primitive keeps waiting or
	/// stays finished.
	/// </summary>
	private static void FrenaNada( CGestorMovimiento aThis) { }
	private static void PausaNada( CGestorMovimiento aThis) { }
	private static void DespausaNada( CGestorMovimiento aThis) { }
	//*****************************************************
	private static void ParaPathTool( CGestorMovimiento aThis) { aThis.ParaPathTool(); }
	/// <summary>
	/// Stops the path tool at once, then aligns the logical state with the physical one as
	/// PrimFrena does.
	/// </summary>
	private void ParaPathTool() {
		m_pPathTool.Para();
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
				}
			break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
			if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO && 
				m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
				m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
			}
			break;
			}
		}
	//*****************************************************
	private static void FrenaPathTool( CGestorMovimiento aThis) { aThis.FrenaPathTool(); }
	/// <summary>
	/// Brakes a path move smoothly by switching to the FRENAR sequence.
	/// </summary>
	private void FrenaPathTool() {
		SetSecuenciaAcciones( TSecuenciaAcciones.FRENAR);
		}
	//*****************************************************
	private static void PausaPathTool( CGestorMovimiento aThis) { aThis.PausaPathTool(); }
	/// <summary>
	/// Path moves are paused through the motor.
	/// </summary>
	private void PausaPathTool() {
		PausaMotor();
		}
	//*****************************************************
	private static void DespausaPathTool( CGestorMovimiento aThis) { aThis.DespausaPathTool(); }
	private void DespausaPathTool() {
		DespausaMotor();
		}
	//*****************************************************
	private static void ParaMotor( CGestorMovimiento aThis) { aThis.ParaMotor(); }
	/// <summary>
	/// Stops the motor; used when the current wait depends only on it.
	/// </summary>
	private void ParaMotor() {
		GetMotor().Para();
		}
	//*****************************************************
	private static void FrenaMotor( CGestorMovimiento aThis) { aThis.FrenaMotor(); }
	private void FrenaMotor() {
		FrenaJodido();
		}
	//*****************************************************
	private static void PausaMotor( CGestorMovimiento aThis) { aThis.PausaMotor(); }
	private void PausaMotor() {
		GetMotor().Pausa();
		}
	//*****************************************************
	private static void DespausaMotor( CGestorMovimiento aThis) { aThis.DespausaMotor(); }
	private void DespausaMotor() {
		GetMotor().Despausa();
		}
	//*****************************************************
	private static void ParaCambioPostura( CGestorMovimiento aThis) { aThis.ParaCambioPostura(); }
	/// <summary>
	/// Stops the motor and still commits the logical posture change, so the logical state does not
	/// stay half changed.
	/// </summary>
	private void ParaCambioPostura() {
		ParaMotor();
		FinalizaCambioPostura();
		}
	//*****************************************************
	private static void FrenaCambioPostura( CGestorMovimiento aThis) { aThis.FrenaCambioPostura(); }
	private void FrenaCambioPostura() {
		FrenaJodido();
		}
	//*****************************************************
	private static void PausaCambioPostura( CGestorMovimiento aThis) { aThis.PausaCambioPostura(); }
	/// <summary>
	/// Also commits the change while pausing. On resume only the motor is restarted.
	/// </summary>
	private void PausaCambioPostura() {
		PausaMotor();
		FinalizaCambioPostura();
		}
	//*****************************************************
	private static void DespausaCambioPostura( CGestorMovimiento aThis) { aThis.DespausaCambioPostura(); }
	private void DespausaCambioPostura() {
		DespausaMotor();
		}
	//*****************************************************
	private static void ParaPuntoManejo( CGestorMovimiento aThis) { aThis.ParaPuntoManejo(); }
	/// <summary>
	/// Stops the handling-point approach, then aligns the logical state as in ParaPathTool.
	/// </summary>
	private void ParaPuntoManejo() {
		m_UsoPuntoManejo.Para();
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
					m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					}
				break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
				if( m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO &&
						m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
					m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
					}
				break;
			}
		}
	//*****************************************************
	private static void FrenaPuntoManejo( CGestorMovimiento aThis) { aThis.FrenaPuntoManejo(); }
	/// <summary>
	/// Brakes a handling-point approach smoothly through the FRENAR_PUNTO_MANEJO sequence.
	/// </summary>
	private void FrenaPuntoManejo() {
		SetSecuenciaAcciones( TSecuenciaAcciones.FRENAR_PUNTO_MANEJO);
		}
	//*****************************************************
	private static void PausaPuntoManejo( CGestorMovimiento aThis) { aThis.PausaPuntoManejo(); }
	private void PausaPuntoManejo() {
		PausaMotor();
		}
	//*****************************************************
	private static void DespausaPuntoManejo( CGestorMovimiento aThis) { aThis.DespausaPuntoManejo(); }
	private void DespausaPuntoManejo() {
		DespausaMotor();
		}
	//*****************************************************
	private static void ParaDisparador( CGestorMovimiento aThis) { aThis.ParaDisparador(); }
	/// <summary>
	/// Stops the disparador; reached only while PrimEsperaDisparador is the waiting step.
	/// </summary>
	private void ParaDisparador() {
		m_pGestorDisparador.Para();
		}
	//*****************************************************
	private static void FrenaDisparador( CGestorMovimiento aThis) { aThis.FrenaDisparador(); }
	private void FrenaDisparador() {
		FrenaJodido();
		}
	//*****************************************************
	private static void PausaDisparador( CGestorMovimiento aThis) { aThis.PausaDisparador(); }
	/// <summary>
	/// Pauses the disparador. Its resume handler does nothing.
	/// </summary>
	private void PausaDisparador() {
		m_pGestorDisparador.Pausa();
		}
	//*****************************************************
	private static void DespausaDisparador( CGestorMovimiento aThis) { }
	//*****************************************************
	private static void ParaSecLibre( CGestorMovimiento aThis) { aThis.ParaSecLibre(); }
	/// <summary>
	/// Removes a launched free sequence and clears its flag.
	/// </summary>
	private void ParaSecLibre() {
		if( TestSecLibreLanzada()) {
			m_pBicho.Anim_QuitaSecLibre();
			m_uEstado &= ~((uint)TFlagsEstado.FL_SECLIBRE_LANZADA);
			}
		}
	//*****************************************************
	private static void FrenaSecLibre( CGestorMovimiento aThis) { aThis.FrenaSecLibre(); }
	private void FrenaSecLibre() {
		ParaSecLibre();
		}
	//*****************************************************
	private static void PausaSecLibre( CGestorMovimiento aThis) { aThis.PausaSecLibre(); }
	/// <summary>
	/// Removes the animation and skips past the waiting step. For example, paused at phase 13 of
	/// ms_SecPasarPorTransfer, the order resumes at phase 14, PrimAtraviesaTr.
	/// </summary>
	private void PausaSecLibre() {
		ParaSecLibre();
		m_uEstado++;
		}
	//*****************************************************
	private static void DespausaSecLibre( CGestorMovimiento aThis) { }
	//*****************************************************
	private static void ParaLlegaATr( CGestorMovimiento aThis) { aThis.ParaLlegaATr(); }
	/// <summary>
	/// Stops the approach, gives up the transfer and empties the queue before aligning the logical
	/// state.
	/// </summary>
	private void ParaLlegaATr() {
		ParaPuntoManejo();
		PrimNoUsareTr();
		m_llTransfers.End();
		switch( m_pBicho.GetEstadoFisico()) {
			case CBicho.TEstadoFisico.FST_ANDANDO:
				if(m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL) {
					m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					}
				break;
			case CBicho.TEstadoFisico.FST_AGACHADO:
				if( m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO &&
						m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO) {
					m_pBicho.GetGEL().PonEstadoLogico( CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
					}
				break;
			}
		}
	//*****************************************************
	private static void FrenaLlegaATr( CGestorMovimiento aThis) { aThis.FrenaLlegaATr(); }
	/// <summary>
	/// Brakes the approach, then drops the transfer and queue again after FrenaPuntoManejo has
	/// installed its sequence.
	/// </summary>
	private void FrenaLlegaATr() {
		FrenaPuntoManejo();
		PrimNoUsareTr();
		m_llTransfers.End();
		}
	//*****************************************************
	private static void PausaLlegaATr( CGestorMovimiento aThis) { aThis.PausaLlegaATr(); }
	/// <summary>
	/// Pausing an approach to a transfer keeps the transfer and its queue.
	/// </summary>
	private void PausaLlegaATr() {
		PausaPuntoManejo();
		}
	//*****************************************************
	private static void DespausaLlegaATr( CGestorMovimiento aThis) { aThis.DespausaLlegaATr(); }
	private void DespausaLlegaATr() {
		DespausaPuntoManejo();
		}
	//*****************************************************
	private static void ParaSecTr( CGestorMovimiento aThis) { aThis.ParaSecTr(); }
	/// <summary>
	/// Stops the transfer's free sequence and abandons the transfer and the rest of the queue.
	/// </summary>
	private void ParaSecTr() {
		ParaSecLibre();
		PrimNoUsareTr();
		m_llTransfers.End();
		}
	//*****************************************************
	private static void FrenaSecTr( CGestorMovimiento aThis) { aThis.FrenaSecTr(); }
	private void FrenaSecTr() {
		FrenaSecLibre();
		PrimNoUsareTr();
		m_llTransfers.End();
		}
	//*****************************************************
	private static void PausaSecTr( CGestorMovimiento aThis) { aThis.PausaSecTr(); }
	private void PausaSecTr() {
		PausaSecLibre();
		}
	//*****************************************************
	private static void DespausaSecTr( CGestorMovimiento aThis) { }
	//*****************************************************
	private static void ParaAtraviesaTr( CGestorMovimiento aThis) { aThis.ParaAtraviesaTr(); }
	/// <summary>
	/// Stops the motor mid-crossing and abandons the transfer and the rest of the queue.
	/// </summary>
	private void ParaAtraviesaTr() {
		ParaMotor();
		PrimNoUsareTr();
		m_llTransfers.End();
		}
	//*****************************************************
	private static void FrenaAtraviesaTr( CGestorMovimiento aThis) { aThis.FrenaAtraviesaTr(); }
	private void FrenaAtraviesaTr() {
		FrenaMotor();
		PrimNoUsareTr();
		m_llTransfers.End();
		}
	//*****************************************************
	private static void PausaAtraviesaTr( CGestorMovimiento aThis) { aThis.PausaAtraviesaTr(); }
	private void PausaAtraviesaTr() {
		PausaMotor();
		}
	//*****************************************************
	private static void DespausaAtraviesaTr( CGestorMovimiento aThis) { aThis.DespausaAtraviesaTr(); }
	private void DespausaAtraviesaTr() {
		DespausaMotor();
		}
	/// <summary>
	/// Stop handlers by primitive index. Instant primitives map to ParaJodido, which does nothing,
	/// because Para switches to SECPARAR after the handler anyway.
	/// </summary>
	private static TPara[] ms_aPara = {
		ParaNada,//PRIM_NULA
		ParaJodido,//PRIM_LANZA_SEC_LIBRE
		ParaJodido,//PRIM_QUITA_SEC_LIBRE
		ParaJodido,//PRIM_LANZA_SEC_TRANSIT
		ParaJodido,//PRIM_NOTIFICA_TRANSIT
		ParaJodido,//PRIM_PASA_PRIMER_TRANSIT
		ParaJodido,//PRIM_PASA_SIGUIENTE_TRANSIT
		ParaJodido,//PRIM_ATRAVIESA_TRANSIT
		ParaJodido,//PRIM_USO_TRANSIT
		ParaJodido,//PRIM_NO_USO_TRANSIT
		ParaJodido,//PRIM_ENFUNDA_ARMA
		ParaJodido,//PRIM_CAMBIA_POSTURA
		ParaJodido,//PRIM_CAMBIA_POSTURA_POS
		ParaJodido,//PRIM_CAMBIA_POSTURA_TRANSIT
		ParaJodido,//PRIM_CAMBIA_POSTURA_ASACO
		ParaJodido,//PRIM_SAL_DE_VENTANA
		ParaJodido,//PRIM_SAL_DE_FSTCHUNGO
		ParaJodido,//PRIM_VE_A_POSICION
		ParaJodido,//PRIM_VE_A_POSICION_ANDANDO
		ParaJodido,//PRIM_VE_A_POSICION_NADANDO
		ParaJodido,//PRIM_ZAMBULLETE
		ParaJodido,//PRIM_SALIR_DEL_AGUA
		ParaJodido,//PRIM_TELEPORT
		ParaJodido,//PRIM_VE_A_PUNTO_MANEJO
		ParaJodido,//PRIM_GIRA
		ParaJodido,//PRIM_GIRA_CARA_A_POSICION
		ParaJodido,//PRIM_GIRA_EN_HABITACULO
		ParaJodido,//PRIM_SIGUE_BICHO
		ParaJodido,//PRIM_RESERVA_POSICION
		ParaJodido,//PRIM_OCUPA_POSICION
		ParaJodido,//PRIM_LIBERA_POSICION
		ParaJodido,//PRIM_LIBERA_POSICION_CF
		ParaJodido,//PRIM_SUMERGE
		ParaJodido,//PRIM_EMERGE
		ParaJodido,//PRIM_FRENA
		ParaJodido,//PRIM_FRENA_PUNTO_MANEJO
		ParaSecTr,//PRIM_ESPERA_SEC_TRANSIT
		ParaLlegaATr,//PRIM_ESPERA_LLEGA_A_TRANSIT
		ParaAtraviesaTr,//PRIM_ESPERA_ATRAVIESA_TRANSIT
		ParaSecLibre,//PRIM_ESPERA_SEC_LIBRE
		ParaNada,//PRIM_ESPERA_TIEMPO
		ParaNada,//PRIM_CUMPLE
		ParaMotor,//PRIM_ESPERA_MOTOR
		ParaMotor,//PRIM_ESPERA_FST_CHUNGO
		ParaCambioPostura,//PRIM_ESPERA_POSTURA
		ParaCambioPostura,//PRIM_ESPERA_POSTURA_SF
		ParaDisparador,//PRIM_ESPERA_DISPARADOR
		ParaPathTool,//PRIM_PEGARSE_A_CULO
		ParaPathTool,//PRIM_ESPERA_PATHTOOL
		ParaPathTool,//PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO
		ParaPuntoManejo,//PRIM_ESPERA_PUNTO_MANEJO
		ParaPathTool,//PRIM_ESPERA_FRENADA_PT
		ParaPuntoManejo,//PRIM_ESPERA_FRENADA_PM
	};
	/// <summary>
	/// Brake handlers by primitive index. Instant primitives map to FrenaJodido, so braking there
	/// fails the order, while waiting primitives brake their own helper.
	/// </summary>
	private static TPara[] ms_aFrena = {
		FrenaNada,//PRIM_NULA
		FrenaJodido,//PRIM_LANZA_SEC_LIBRE
		FrenaJodido,//PRIM_QUITA_SEC_LIBRE
		FrenaJodido,//PRIM_LANZA_SEC_TRANSIT
		FrenaJodido,//PRIM_NOTIFICA_TRANSIT
		FrenaJodido,//PRIM_PASA_PRIMER_TRANSIT
		FrenaJodido,//PRIM_PASA_SIGUIENTE_TRANSIT
		FrenaJodido,//PRIM_ATRAVIESA_TRANSIT
		FrenaJodido,//PRIM_USO_TRANSIT
		FrenaJodido,//PRIM_NO_USO_TRANSIT
		FrenaJodido,//PRIM_ENFUNDA_ARMA
		FrenaJodido,//PRIM_CAMBIA_POSTURA
		FrenaJodido,//PRIM_CAMBIA_POSTURA_POS
		FrenaJodido,//PRIM_CAMBIA_POSTURA_TRANSIT
		FrenaJodido,//PRIM_CAMBIA_POSTURA_ASACO
		FrenaJodido,//PRIM_SAL_DE_VENTANA
		FrenaJodido,//PRIM_SAL_DE_FSTCHUNGO
		FrenaJodido,//PRIM_VE_A_POSICION
		FrenaJodido,//PRIM_VE_A_POSICION_ANDANDO
		FrenaJodido,//PRIM_VE_A_POSICION_NADANDO
		FrenaJodido,//PRIM_ZAMBULLETE
		FrenaJodido,//PRIM_SALIR_DEL_AGUA
		FrenaJodido,//PRIM_TELEPORT
		FrenaJodido,//PRIM_VE_A_PUNTO_MANEJO
		FrenaJodido,//PRIM_GIRA
		FrenaJodido,//PRIM_GIRA_CARA_A_POSICION
		FrenaJodido,//PRIM_GIRA_EN_HABITACULO
		FrenaJodido,//PRIM_SIGUE_BICHO
		FrenaJodido,//PRIM_RESERVA_POSICION
		FrenaJodido,//PRIM_OCUPA_POSICION
		FrenaJodido,//PRIM_LIBERA_POSICION
		FrenaJodido,//PRIM_LIBERA_POSICION_CF
		FrenaJodido,//PRIM_SUMERGE
		FrenaJodido,//PRIM_EMERGE
		FrenaJodido,//PRIM_FRENA
		FrenaJodido,//PRIM_FRENA_PUNTO_MANEJO
		FrenaSecTr,//PRIM_ESPERA_SEC_TRANSIT
		FrenaLlegaATr,//PRIM_ESPERA_LLEGA_A_TRANSIT
		FrenaAtraviesaTr,//PRIM_ESPERA_ATRAVIESA_TRANSIT
		FrenaSecLibre,//PRIM_ESPERA_SEC_LIBRE
		FrenaNada,//PRIM_ESPERA_TIEMPO
		FrenaNada,//PRIM_CUMPLE
		FrenaMotor,//PRIM_ESPERA_MOTOR
		FrenaMotor,//PRIM_ESPERA_FST_CHUNGO
		FrenaCambioPostura,//PRIM_ESPERA_POSTURA
		FrenaCambioPostura,//PRIM_ESPERA_POSTURA_SF
		FrenaDisparador,//PRIM_ESPERA_DISPARADOR
		FrenaPathTool,//PRIM_PEGARSE_A_CULO
		FrenaPathTool,//PRIM_ESPERA_PATHTOOL
		FrenaPathTool,//PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO
		FrenaPuntoManejo,//PRIM_ESPERA_PUNTO_MANEJO
		FrenaPathTool,//PRIM_ESPERA_FRENADA_PT
		FrenaPuntoManejo,//PRIM_ESPERA_FRENADA_PM
	};
	/// <summary>
	/// Pause handlers by primitive index. Only waiting primitives pause a helper; the others rely
	/// on PausaPrimitivaActual clearing FL_EJECUTANDO.
	/// </summary>
	private static TPara[] ms_aPausa = {
		PausaNada,//PRIM_NULA
		PausaJodido,//PRIM_LANZA_SEC_LIBRE
		PausaJodido,//PRIM_QUITA_SEC_LIBRE
		PausaJodido,//PRIM_LANZA_SEC_TRANSIT
		PausaJodido,//PRIM_NOTIFICA_TRANSIT
		PausaJodido,//PRIM_PASA_PRIMER_TRANSIT
		PausaJodido,//PRIM_PASA_SIGUIENTE_TRANSIT
		PausaJodido,//PRIM_ATRAVIESA_TRANSIT
		PausaJodido,//PRIM_USO_TRANSIT
		PausaJodido,//PRIM_NO_USO_TRANSIT
		PausaJodido,//PRIM_ENFUNDA_ARMA
		PausaJodido,//PRIM_CAMBIA_POSTURA
		PausaJodido,//PRIM_CAMBIA_POSTURA_POS
		PausaJodido,//PRIM_CAMBIA_POSTURA_TRANSIT
		PausaJodido,//PRIM_CAMBIA_POSTURA_ASACO
		PausaJodido,//PRIM_SAL_DE_VENTANA
		PausaJodido,//PRIM_SAL_DE_FSTCHUNGO
		PausaJodido,//PRIM_VE_A_POSICION
		PausaJodido,//PRIM_VE_A_POSICION_ANDANDO
		PausaJodido,//PRIM_VE_A_POSICION_NADANDO
		PausaJodido,//PRIM_ZAMBULLETE
		PausaJodido,//PRIM_SALIR_DEL_AGUA
		PausaJodido,//PRIM_TELEPORT
		PausaJodido,//PRIM_VE_A_PUNTO_MANEJO
		PausaJodido,//PRIM_GIRA
		PausaJodido,//PRIM_GIRA_CARA_A_POSICION
		PausaJodido,//PRIM_GIRA_EN_HABITACULO
		PausaJodido,//PRIM_SIGUE_BICHO
		PausaJodido,//PRIM_RESERVA_POSICION
		PausaJodido,//PRIM_OCUPA_POSICION
		PausaJodido,//PRIM_LIBERA_POSICION
		PausaJodido,//PRIM_LIBERA_POSICION_CF
		PausaJodido,//PRIM_SUMERGE
		PausaJodido,//PRIM_EMERGE
		PausaJodido,//PRIM_FRENA
		PausaJodido,//PRIM_FRENA_PUNTO_MANEJO
		PausaSecTr,//PRIM_ESPERA_SEC_TRANSIT
		PausaLlegaATr,//PRIM_ESPERA_LLEGA_A_TRANSIT
		PausaAtraviesaTr,//PRIM_ESPERA_ATRAVIESA_TRANSIT
		PausaSecLibre,//PRIM_ESPERA_SEC_LIBRE
		PausaNada,//PRIM_ESPERA_TIEMPO
		PausaNada,//PRIM_CUMPLE
		PausaMotor,//PRIM_ESPERA_MOTOR
		PausaMotor,//PRIM_ESPERA_FST_CHUNGO
		PausaCambioPostura,//PRIM_ESPERA_POSTURA
		PausaCambioPostura,//PRIM_ESPERA_POSTURA_SF
		PausaDisparador,//PRIM_ESPERA_DISPARADOR
		PausaPathTool,//PRIM_PEGARSE_A_CULO
		PausaPathTool,//PRIM_ESPERA_PATHTOOL
		PausaPathTool,//PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO
		PausaPuntoManejo,//PRIM_ESPERA_PUNTO_MANEJO
		PausaPathTool,//PRIM_ESPERA_FRENADA_PT
		PausaPuntoManejo,//PRIM_ESPERA_FRENADA_PM
	};
	/// <summary>
	/// Resume handlers by primitive index. Despausa follows them by setting FL_EJECUTANDO, so the
	/// same phase runs again on the next Run.
	/// </summary>
	private static TPara[] ms_aDespausa = {
		DespausaNada,//PRIM_NULA
		DespausaJodido,//PRIM_LANZA_SEC_LIBRE
		DespausaJodido,//PRIM_QUITA_SEC_LIBRE
		DespausaJodido,//PRIM_LANZA_SEC_TRANSIT
		DespausaJodido,//PRIM_NOTIFICA_TRANSIT
		DespausaJodido,//PRIM_PASA_PRIMER_TRANSIT
		DespausaJodido,//PRIM_PASA_SIGUIENTE_TRANSIT
		DespausaJodido,//PRIM_ATRAVIESA_TRANSIT
		DespausaJodido,//PRIM_USO_TRANSIT
		DespausaJodido,//PRIM_NO_USO_TRANSIT
		DespausaJodido,//PRIM_ENFUNDA_ARMA
		DespausaJodido,//PRIM_CAMBIA_POSTURA
		DespausaJodido,//PRIM_CAMBIA_POSTURA_POS
		DespausaJodido,//PRIM_CAMBIA_POSTURA_TRANSIT
		DespausaJodido,//PRIM_CAMBIA_POSTURA_ASACO
		DespausaJodido,//PRIM_SAL_DE_VENTANA
		DespausaJodido,//PRIM_SAL_DE_FSTCHUNGO
		DespausaJodido,//PRIM_VE_A_POSICION
		DespausaJodido,//PRIM_VE_A_POSICION_ANDANDO
		DespausaJodido,//PRIM_VE_A_POSICION_NADANDO
		DespausaJodido,//PRIM_ZAMBULLETE
		DespausaJodido,//PRIM_SALIR_DEL_AGUA
		DespausaJodido,//PRIM_TELEPORT
		DespausaJodido,//PRIM_VE_A_PUNTO_MANEJO
		DespausaJodido,//PRIM_GIRA
		DespausaJodido,//PRIM_GIRA_CARA_A_POSICION
		DespausaJodido,//PRIM_GIRA_EN_HABITACULO
		DespausaJodido,//PRIM_SIGUE_BICHO
		DespausaJodido,//PRIM_RESERVA_POSICION
		DespausaJodido,//PRIM_OCUPA_POSICION
		DespausaJodido,//PRIM_LIBERA_POSICION
		DespausaJodido,//PRIM_LIBERA_POSICION_CF
		DespausaJodido,//PRIM_SUMERGE
		DespausaJodido,//PRIM_EMERGE
		DespausaJodido,//PRIM_FRENA
		DespausaJodido,//PRIM_FRENA_PUNTO_MANEJO
		DespausaSecTr,//PRIM_ESPERA_SEC_TRANSIT
		DespausaLlegaATr,//PRIM_ESPERA_LLEGA_A_TRANSIT
		DespausaAtraviesaTr,//PRIM_ESPERA_ATRAVIESA_TRANSIT
		DespausaSecLibre,//PRIM_ESPERA_SEC_LIBRE
		DespausaNada,//PRIM_ESPERA_TIEMPO
		DespausaNada,//PRIM_CUMPLE
		DespausaMotor,//PRIM_ESPERA_MOTOR
		DespausaMotor,//PRIM_ESPERA_FST_CHUNGO
		DespausaCambioPostura,//PRIM_ESPERA_POSTURA
		DespausaCambioPostura,//PRIM_ESPERA_POSTURA_SF
		DespausaDisparador,//PRIM_ESPERA_DISPARADOR
		DespausaPathTool,//PRIM_PEGARSE_A_CULO
		DespausaPathTool,//PRIM_ESPERA_PATHTOOL
		DespausaPathTool,//PRIM_ESPERA_PATHTOOL_PARA_SI_VES_DESTINO
		DespausaPuntoManejo,//PRIM_ESPERA_PUNTO_MANEJO
		DespausaPathTool,//PRIM_ESPERA_FRENADA_PT
		DespausaPuntoManejo,//PRIM_ESPERA_FRENADA_PM
	};
	}
