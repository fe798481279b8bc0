/*
 * Moves a handler creature to the spot from which it can carry out a use (USO_VEHICULO,
 * USO_APROXIMAR, USO_COGER, USO_DEGOLLAR, the window uses and others) on a target creature, and
 * tracks that request through a three-value state. Init binds the handler and AsignaPathTool
 * supplies the path tool. VeAPuntoManejo then computes a destination through CalcDestino, which
 * dispatches first on the use and then on the target's handling-point type, and starts the path
 * tool, optionally followed by a final turn. Run is called each tick: it polls the path tool or
 * the motor and compares the target's live position, angle, sector and cabin occupancy with
 * snapshots. When something changed it recalculates through RecalculaDestino and relaunches with
 * the stored speed, mobility and flags. Serialise persists this shared state, and MiSav rebuilds
 * the one field it leaves out.
 */
using System;

/*--------
- CLASE:  CUsoPuntoManejo
----------*/

public class CUsoPuntoManejo : ISavRWSerialise
{
	/// <summary>
	/// State of the current go-to request. EJECUTANDO means the path tool or a final turn is still
	/// running. CUMPLIDO means the handler arrived, and turned if a turn was asked. FALLADO follows
	/// any failed calculation, failed relaunch or lost target, and it is also the value BorraVars
	/// leaves.
	/// </summary>
	public enum TEstado
	{
		EJECUTANDO,
		FALLADO,
		CUMPLIDO
	}

	/// <summary>
	/// Set only by Init, when given a non-null handler, and by Serialise. The private CalcDestino
	/// and most of its helpers check it through IsOk, so no destination can be computed while it is
	/// false.
	/// </summary>
	public bool m_bOk;

	/// <summary>
	/// Handler creature that walks to the spot. Every calculation reads it from this field and does
	/// not take it as a parameter.
	/// </summary>
	public CBicho m_pBichoManejador;
	/// <summary>
	/// Target creature. VeAPuntoManejo and the public CalcDestino always set it together with
	/// m_pBichoAManejarReal. Run reads "shadow still set but this one null" as the target having
	/// been cleared during the request.
	/// </summary>
	public CBicho m_pBichoAManejar;
	/// <summary>
	/// Shadow of m_pBichoAManejar that Serialise does not write. MiSav copies the loaded target
	/// into it, so the cleared-target check in Run still works after a load.
	/// </summary>
	public CBicho m_pBichoAManejarReal;
	/// <summary>
	/// Cached when a target is assigned. It decides whether the CalcDestino_* methods switch on the
	/// handling-point type or fall back to the target's origin or its perimeter.
	/// </summary>
	public bool m_bTienePuntoManejo;
	/// <summary>
	/// Set to true by each CalcDestino_* method after a successful calculation. The recalculation
	/// paths leave it as it is.
	/// </summary>
	public bool m_bUsadoCalcDestPos;
	/// <summary>
	/// Cleared by each CalcDestino_* method and set by each RecalculaDestino_* method, so it tells
	/// whether the latest destination came from a recalculation.
	/// </summary>
	public bool m_bUsadoRecalculaDestPos;
	/// <summary>
	/// Target position at the last successful calculation or relaunch. HaCambiadoBicho and
	/// GestionaRun_NoEncarando compare it with the live value using exact float equality, so any
	/// movement at all counts as a change.
	/// </summary>
	public TVector3 m_vec3UltimaPosBicho;
	/// <summary>
	/// Target angle taken together with m_vec3UltimaPosBicho. An angle change alone, with the
	/// position unchanged, is enough to trigger a straight-line relaunch.
	/// </summary>
	public TAngulo m_angUltimoAnguloBicho;

	/// <summary>
	/// Mobility copied in by most calculation paths. CalcPuntoDelPerimetro and
	/// GetPunto_UsoAproximar_EnHab_PorDetras take no mobility parameter, so they test sector
	/// legality and trace with this stored value.
	/// </summary>
	public TTipoMovilidad m_MovilidadUso;

	/// <summary>
	/// Cabin passenger-operation id captured by GestionHabitaculo. For ZODIAC and cabin-preset
	/// handling points, HaCambiadoBicho treats a different live id as a change. Passengers boarding
	/// or leaving therefore trigger a recalculation even when the vehicle did not move.
	/// </summary>
	public uint m_uIdOperacionIOHabitaculo;

	/// <summary>
	/// World facing angle written by the seat-entry calculation and by the
	/// ASEGURA_LLEGADA_CON_ANGULO branches. It is the relative angle from the animation or handling
	/// point plus the angle of the target or its parent.
	/// </summary>
	public TAngulo m_angDestino;

	/// <summary>
	/// Estado de Comprovación de encarado al punto 
	/// </summary>
	private CUsoPuntoManejo.TEstado m_Estado;
	/// <summary>
	/// Path tool given from outside through AsignaPathTool, or restored by Serialise. BorraVars
	/// nulls it, so after Init the tool must be assigned again. Until then VeAPuntoManejo returns
	/// 1.
	/// </summary>
	private CPathTool m_pPathTool_Modo_SuperEasy_OkDokey;
	/// <summary>
	/// Uso con el que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private TTipoUso m_Uso;
	/// <summary>
	/// Velocidad con la que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private float m_fSpeed;
	/// <summary>
	/// Tipo Movilidad con la que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private TTipoMovilidad m_TipoMovilidad;
	/// <summary>
	/// Corriendo con la que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private bool m_bCorriendo;
	/// <summary>
	/// Set by Frena and cleared when the request ends. While it is set, GestionaRun_NoEncarando
	/// ignores HaLlegado and completes only when the path tool itself reports PFOL_CUMPLIDO.
	/// </summary>
	private bool m_bFrenando;
	/// <summary>
	/// Flags con los que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private uint m_nFlags;
	/// <summary>
	/// Separacion extra con la que comprovamos la posible necesidad de re-calcular el destino del follower
	/// </summary>
	private float m_fSeparacionExtra;
	private bool m_bMovimientoFluido;
	/// <summary>
	/// Saber que no queremos solo llegar 
	/// </summary>
	private bool m_bEncararPunto;
	/// <summary>
	/// Angle produced by the first destination calculation in VeAPuntoManejo, used as the target of
	/// the motor's Gira when a final facing was asked. Recalculations write their angle into
	/// locals, so this keeps the first value.
	/// </summary>
	private TAngulo m_aFinalAngle;
	/// <summary>
	/// True while the motor turn toward m_aFinalAngle is running. During that time Run polls the
	/// motor through GestionaRun_Encarando instead of the path tool.
	/// </summary>
	private bool m_bEncarando;
	/// <summary>
	/// Target sector when the route was launched. A different live sector is a recalculation
	/// trigger and also re-enables the last recalculation on arrival.
	/// RelanzaRutaPorLlegadaDePFPeroNoDeUsoPuntoManejo refreshes it.
	/// </summary>
	private TSector m_pSectorDelBichoAManejar;
	/// <summary>
	/// Handler sector at the last launch. A change drives the adaptive straight-line relaunch for
	/// ESCONDITE handling points, and the adaptive and final-arrival recalculations refresh it.
	/// </summary>
	private TSector m_pSectorDelBichoManejador;
	/// <summary>
	/// Cabin creature aimed at in place of the target when the target sits inside a cabin that
	/// always contains its occupants. GetBichoAManejarPadreSinoHijo and HaLlegado read it, and
	/// failed approach calculations set it back to null.
	/// </summary>
	private CBicho m_pPadre_AccesoPadre;
	/// <summary>
	/// Guards the single "last recalculation" on arrival. The first HaLlegado relaunches toward a
	/// freshly computed point and sets this flag, and the next arrival completes the request. A
	/// target sector change or the target leaving its floor clears the flag, which allows another
	/// last pass.
	/// </summary>
	private bool m_bLanzadoUltimoRecalcula;

	/// <summary>
	/// Leaves the object not ready. Nothing can be calculated until Init succeeds.
	/// </summary>
	public CUsoPuntoManejo()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 and becomes ready only for a non-null handler. On null it returns 1 and stays not
	/// ready. Either way BorraVars has already cleared every binding, including a path tool
	/// assigned earlier.
	/// </summary>
	public int Init(CBicho pBichoManejador)
	{
		int Ret = 1;
		// End runs first so that re-initialising a live object passes through LiberaVars before
		// the fields are wiped.
		End();

		BorraVars();
		if (pBichoManejador != null)
		{
			Ret = 0;
			m_pBichoManejador = pBichoManejador;
		}
		m_bOk = Ret == 0;
		return Ret;
	}

	/// <summary>
	/// Acts only when the object is ready, so a second call does nothing. The fields keep their
	/// values until the next Init or load.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();

			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Per-tick update with three cases: the target was cleared, the request is EJECUTANDO with a
	/// path tool, or it is already CUMPLIDO. If the chosen handler returns false, or the state
	/// matches no case (FALLADO, or EJECUTANDO without a path tool), the request ends as FALLADO.
	/// </summary>
	public void Run()
	{
		bool bRun = false;

		// Target cleared since the request started. The shadow is nulled so this branch fires only
		// once. A request that was already CUMPLIDO stays CUMPLIDO. Otherwise braking is
		// cancelled, the path tool is stopped, and the state falls to FALLADO below.
		if (m_pBichoAManejarReal != null && m_pBichoAManejar == null)
		{
			m_pBichoAManejarReal = null;
			if (m_Estado == TEstado.CUMPLIDO) { bRun = true; }
			else
			{
				m_bFrenando = false;
				if (m_pPathTool_Modo_SuperEasy_OkDokey != null) { m_pPathTool_Modo_SuperEasy_OkDokey.Para(); }
			}
		}
		else if ((m_Estado == TEstado.EJECUTANDO) && (m_pPathTool_Modo_SuperEasy_OkDokey != null))
		{
			// While turning, only the motor matters. Otherwise the path-following logic decides
			// about arrival, recalculation and relaunch.
			if (m_bEncarando) { bRun = GestionaRun_Encarando(); }
			else { bRun = GestionaRun_NoEncarando(); }
		}
		else if (m_Estado == TEstado.CUMPLIDO)
		{
			bRun = true;
		}

		if (!bRun) { m_Estado = TEstado.FALLADO; }
	}
	/// <summary>
	/// Asigna la herramienta de rutas que ejecutará el movimiento
	/// </summary>
	/// <param name="pPathTool">Herramienta de rutas</param>
	public void AsignaPathTool(CPathTool pPathTool)
	{
		// Must be called after Init, because Init clears this reference through BorraVars.
		m_pPathTool_Modo_SuperEasy_OkDokey = pPathTool;
	}

	/// <summary>
	/// Starts a go-to request toward the spot from which the handler can perform Uso on
	/// pBichoAManejar. Returns 0 when a destination was computed and the path tool accepted it.
	/// Returns 1 for a null target, a missing path tool, a failed calculation or a rejected move,
	/// and the state then stays FALLADO. On success the movement parameters are stored so Run can
	/// relaunch with the same speed, mobility, flags and separation.
	/// </summary>
	public int VeAPuntoManejo(CBicho pBichoAManejar, TTipoUso Uso, float fSpeed, TTipoMovilidad TipoMovilidad, bool bCorriendo = false, float fSeparacionExtra = 0.0f, bool bMovimientoFluido = false, uint nFlags = 0, bool bEncararPunto = false)
	{
		TVector3 pDestPoint = new TVector3();
		int Ret = 1;
		TSector ppDestSector = null;

		// Pessimistic default, so every early exit below leaves the request failed rather than
		// with a stale state.
		m_Estado = TEstado.FALLADO;

		TInfoEscala pInfoTemporal = (pBichoAManejar != null && pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_ESCALA) ? (TInfoEscala)pBichoAManejar.GetInfoEspecial() : null;

		if ((pBichoAManejar != null) && (m_pPathTool_Modo_SuperEasy_OkDokey != null))
		{
			m_pBichoAManejar = pBichoAManejar;
			m_pBichoAManejarReal = pBichoAManejar;

			// The target is stored before CalcDestino because every CalcDestino_* path reads the
			// member fields. m_bLanzadoUltimoRecalcula is reset so the new request gets its own
			// last recalculation on arrival.
			m_bTienePuntoManejo = (m_pBichoAManejar.GetPuntoManejo() != null);
			m_bLanzadoUltimoRecalcula = false;

			// Both steps must return 0. Because of the short-circuit, Mueve is never called when
			// no destination could be computed. The destination angle lands in m_aFinalAngle for a
			// possible final turn.
			if (CalcDestino(Uso, TipoMovilidad, ref pDestPoint, ref ppDestSector, ref m_aFinalAngle) == 0
				&& m_pPathTool_Modo_SuperEasy_OkDokey.Mueve(
					ppDestSector, pDestPoint,
					fSpeed, TipoMovilidad,
					bCorriendo, nFlags,
					fSeparacionExtra, bMovimientoFluido
					) == 0)
			{
				// The handler may already count as arrived right after the launch, for example by
				// being inside the handling area of a target with no handling point. In that case
				// the path tool is stopped and the request completes at once, unless a final
				// facing is asked.
				if (!HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey))
				{
					m_Estado = TEstado.EJECUTANDO;
				}
				else
				{
					m_pPathTool_Modo_SuperEasy_OkDokey.Para();
					m_Estado = TEstado.CUMPLIDO;

					if (bEncararPunto)
					{
						//Encaramos el bicho
						m_pBichoManejador.GetMotor().Gira(m_aFinalAngle);
						m_Estado = TEstado.EJECUTANDO;
						m_bEncarando = true;

						// The motor may finish or fail the turn inside Gira, so its state is read
						// immediately. An instant turn completes here, a failed one becomes
						// FALLADO, and a running one stays EJECUTANDO for GestionaRun_Encarando.
						switch (m_pBichoManejador.GetMotor().GetEstado())
						{
							case CMotor.TEstado.ST_CUMPLIDO: m_bEncarando = false; m_Estado = TEstado.CUMPLIDO; break;
							case CMotor.TEstado.ST_FALLADO: m_bEncarando = false; m_Estado = TEstado.FALLADO; break;
						}
					}
				}

				// Stored only on success. The relaunch helpers reuse these values, and m_Uso
				// selects which RecalculaDestino_* branch runs on later ticks.
				m_Uso = Uso;
				m_fSpeed = fSpeed;
				m_TipoMovilidad = TipoMovilidad;
				m_bCorriendo = bCorriendo;
				m_nFlags = nFlags;
				m_bFrenando = false;
				m_fSeparacionExtra = fSeparacionExtra;
				m_bMovimientoFluido = bMovimientoFluido;

				// Sector snapshots taken after the move is launched. GestionaRun_NoEncarando
				// compares them with the live sectors to detect the target or the handler changing
				// sector.
				m_pSectorDelBichoAManejar = m_pBichoAManejar.GetSector();
				m_pSectorDelBichoManejador = m_pBichoManejador.GetSector();
				m_bEncararPunto = bEncararPunto;
				Ret = 0;
			}
		}
		return Ret;
	}

	/// <summary>
	/// Asks the path tool to brake instead of stopping dead. The request stays EJECUTANDO with
	/// m_bFrenando set, so Run completes it when the path tool reports PFOL_CUMPLIDO. Any seat
	/// request the handler holds in the target's cabin is withdrawn.
	/// </summary>
	public void Frena()
	{
		m_Estado = TEstado.EJECUTANDO;
		m_bFrenando = true;

		if (m_pPathTool_Modo_SuperEasy_OkDokey != null) { m_pPathTool_Modo_SuperEasy_OkDokey.Frena(); }

		// The target is dereferenced without a null check, so Frena and Para need a target
		// assigned earlier by VeAPuntoManejo or the public CalcDestino.
		if (m_pBichoAManejar.GetHabitaculo() != null) { m_pBichoAManejar.GetHabitaculo().DelPeticionAsiento(m_pBichoManejador); }
	}

	/// <summary>
	/// Stops at once and marks the request CUMPLIDO, not FALLADO. The handler's seat request in the
	/// target's cabin is then withdrawn, with the same target precondition as Frena.
	/// </summary>
	public void Para()
	{
		m_Estado = TEstado.CUMPLIDO;
		m_bFrenando = false;

		if (m_pPathTool_Modo_SuperEasy_OkDokey != null) { m_pPathTool_Modo_SuperEasy_OkDokey.Para(); }

		if ((m_pBichoAManejar.GetHabitaculo() != null)) { m_pBichoAManejar.GetHabitaculo().DelPeticionAsiento(m_pBichoManejador); }
	}

	public TEstado GetEstadoVeAPunto()
	{
		return m_Estado;
	}

	/// <summary>
	/// Computes a destination without moving the handler. The target is rebound exactly as
	/// VeAPuntoManejo does, and then the private dispatcher runs. The call is refused with 1 while
	/// a request is EJECUTANDO, so a running route is never retargeted here. Vehicle uses can still
	/// register a seat request through CalcPuntoEntrada.
	/// </summary>
	public int CalcDestino(CBicho pBichoAManejar, TTipoUso Uso, TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		if ((m_Estado != TEstado.EJECUTANDO) && (pBichoAManejar != null))
		{
			m_pBichoAManejar = pBichoAManejar;
			m_pBichoAManejarReal = pBichoAManejar;
			m_bTienePuntoManejo = (m_pBichoAManejar.GetPuntoManejo() != null);
			m_bLanzadoUltimoRecalcula = false;

			Ret = CalcDestino(Uso, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
		}
		return Ret;
	}
	/// <summary>
	/// "Save and Load" a través de CUSoPuntoManejo.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		if (IsOk() && _pRW.IsReading())
		{
			m_pBichoAManejarReal = m_pBichoAManejar;
		}
		return 0;
	}
	/// <summary>
	/// "Save and Load"
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		//Inicializaciones para cargar.
		if (_pRW.IsReading())
		{
			// Loading starts from a cleared object. A stream that says "not ready" therefore
			// leaves every binding null, and m_pBichoAManejarReal, which is never written, starts
			// from null.
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);

		if (m_bOk)
		{
			m_pBichoManejador = _pRW.savPtr(m_pBichoManejador);
			m_pBichoAManejar = _pRW.savPtr(m_pBichoAManejar);

			m_bTienePuntoManejo = _pRW.savType(m_bTienePuntoManejo);
			m_bUsadoCalcDestPos = _pRW.savType(m_bUsadoCalcDestPos);
			m_bUsadoRecalculaDestPos = _pRW.savType(m_bUsadoRecalculaDestPos);
			m_vec3UltimaPosBicho = _pRW.savType(m_vec3UltimaPosBicho);
			m_angUltimoAnguloBicho = _pRW.savType(m_angUltimoAnguloBicho);
			// Enums travel as single bytes. Their values must fit in 0 to 255 to round-trip.
			m_MovilidadUso = (TTipoMovilidad)_pRW.savType((byte)m_MovilidadUso);

			m_uIdOperacionIOHabitaculo = _pRW.savType(m_uIdOperacionIOHabitaculo);
			m_angDestino = _pRW.savType(m_angDestino);

			m_Estado = (TEstado)(_pRW.savType((byte)m_Estado));
			m_pPathTool_Modo_SuperEasy_OkDokey = _pRW.savPtr(m_pPathTool_Modo_SuperEasy_OkDokey);
			m_Uso = (TTipoUso)(_pRW.savType((byte)m_Uso));
			m_fSpeed = _pRW.savType(m_fSpeed);
			m_TipoMovilidad = (TTipoMovilidad)(_pRW.savType((byte)m_TipoMovilidad));
			m_bCorriendo = _pRW.savType(m_bCorriendo);
			m_bFrenando = _pRW.savType(m_bFrenando);
			m_nFlags = _pRW.savType(m_nFlags);
			m_fSeparacionExtra = _pRW.savType(m_fSeparacionExtra);
			m_bMovimientoFluido = _pRW.savType(m_bMovimientoFluido);
			m_bEncararPunto = _pRW.savType(m_bEncararPunto);
			m_aFinalAngle = _pRW.savType(m_aFinalAngle);
			m_bEncarando = _pRW.savType(m_bEncarando);
			m_pSectorDelBichoAManejar = _pRW.savPtr(m_pSectorDelBichoAManejar);
			m_pSectorDelBichoManejador = _pRW.savPtr(m_pSectorDelBichoManejador);
			m_pPadre_AccesoPadre = _pRW.savPtr(m_pPadre_AccesoPadre);
			m_bLanzadoUltimoRecalcula = _pRW.savType(m_bLanzadoUltimoRecalcula);
			// MiSav must run after m_pBichoAManejar has been read, because it copies that pointer
			// into the shadow field.
			MiSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Resets bindings, snapshots and request flags to a neutral baseline with state FALLADO. Use,
	/// speed, mobility, running, separation, fluid movement, m_bEncararPunto, m_aFinalAngle,
	/// m_MovilidadUso, m_angDestino and the cabin id are not touched here.
	/// </summary>
	private void BorraVars()
	{
		m_pBichoManejador = null;
		m_pBichoAManejar = null;
		m_pBichoAManejarReal = null;
		m_bTienePuntoManejo = false;
		m_bUsadoCalcDestPos = false;
		m_bUsadoRecalculaDestPos = false;
		m_vec3UltimaPosBicho = TVector3.Zero;
		m_angUltimoAnguloBicho.SetZero();

		m_Estado = TEstado.FALLADO;
		m_pPathTool_Modo_SuperEasy_OkDokey = null;
		m_nFlags = 0;
		m_bFrenando = false;
		m_bEncarando = false;
		m_pSectorDelBichoAManejar = null;
		m_pSectorDelBichoManejador = null;
		m_pPadre_AccesoPadre = null;
		m_bLanzadoUltimoRecalcula = false;
	}

	private void LiberaVars()
	{
	}
	/// <summary>
	/// Obtiene el punto de llegada para un bicho contra el que nuestro bicho quiere 
	/// hacer un uso de tipo USO_VEHICULO.
	/// 
	/// </summary>
	/// <param name="pDestPoint">El punto al que debemos ir.</param>
	/// <param name="ppDestSector">El sector donde esta el pDestPoint.</param>
	/// <returns>0 si ha sido posible calcular el punto, != 0 si no ha sido
	/// posible calcularlo.</returns>
	private int GetPuntoBichoAManejar_UsoVehiculo(ref TVector3 pDestPoint, ref TSector ppDestSector)
	{
		//Cogemos el bicho mismo y ya está.
		pDestPoint = m_pBichoAManejar.GetPos();
		// Point and sector both come from the target, so the path tool gets a consistent pair.
		// Arrival is then judged by HaLlegado, not by the exact origin.
		ppDestSector = m_pBichoAManejar.GetSector();

		return 0;
	}

	/// <summary>
	/// Obtiene el punto de llegada para un bicho contra el que nuestro bicho quiere 
	/// hacer un uso de tipo USO_FORZAR_CAJA_FUERTE.
	/// 
	/// </summary>
	/// <param name="pDestPoint">El punto al que debemos ir.</param>
	/// <param name="ppDestSector">El sector donde esta el pDestPoint.</param>
	/// <returns>0 si ha sido posible calcular el punto, != 0 si no ha sido
	/// posible calcularlo.</returns>
	private int GetPuntoBichoAManejar_UsoForzarCajaFuerte(ref TVector3 pDestPoint, ref TSector ppDestSector)
	{
		//Cogemos el bicho mismo y ya está.
		pDestPoint = m_pBichoAManejar.GetPos();
		// Same as the vehicle version: the target's own origin and sector, with no search. Always
		// returns 0.
		ppDestSector = m_pBichoAManejar.GetSector();

		return 0;
	}

	/// <summary>
	/// Obtiene el punto de llegada para un bicho contra el que nuestro bicho quiere 
	/// hacer un uso de tipo USO_APROXIMAR, cuando el bicho en cuestión tiene "Punto
	/// de Manejo". Se debe entender que dicho Punto de Manejo es de tipo
	/// TYPE_SOLIDO_SIMPLE.
	/// </summary>
	/// <param name="pDestPoint">El punto al que debemos ir.</param>
	/// <param name="ppDestSector">El sector donde esta el pDestPoint.</param>
	/// <returns>0 si ha sido posible calcular el punto, != 0 si no ha sido
	/// posible calcularlo.</returns>
	private int GetPuntoBichoAManejar_UsoAproximar(ref TVector3 pDestPoint, ref TSector ppDestSector)
	{
		//Cogemos el bicho mismo y ya está.
		pDestPoint = GetBichoAManejarPadreSinoHijo().GetPos();
		// The sector is taken from the same creature as the point. When m_pPadre_AccesoPadre is
		// set that creature is the containing cabin, so the destination is the cabin's origin.
		ppDestSector = GetBichoAManejarPadreSinoHijo().GetSector();

		return 0;
	}

	/// <summary>
	/// The destination is the automatic ladder's top point and sector, and the facing is the
	/// ladder's own angle. Returns 1 when the object is not ready, the special info is missing, the
	/// ladder is not automatic or the top sector is null. The cast requires the target's special
	/// info to be a TInfoEscala.
	/// </summary>
	private int GetPuntoBichoAManejar_UsoAproximar_EscalaAutomatica(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoEscala pInfoEscala = (TInfoEscala)m_pBichoAManejar.GetInfoEspecial();

		if (
			IsOk()
			&& (pInfoEscala != null)
			&& pInfoEscala.EsAutomatica()
			)
		{
			//Cogemos como punto de destino el punto alto de la escala automatica
			pDestPoint = pInfoEscala.GetPuntoAlto();
			ppDestSector = pInfoEscala.GetSectorAlto();
			if (ppDestSector != null)
			{
				//Cogemos el angulo del bicho
				pDestAngulo.Set(m_pBichoAManejar.GetAngulo());
				Ret = 0;
			}
		}
		return Ret;
	}

	/// <summary>
	/// Obtiene el punto de llegada para un bicho contra el que nuestro bicho quiere 
	/// hacer un uso de tipo USO_DEGOLLAR, cuando el bicho en cuestión tiene "Punto
	/// de Manejo". Se debe entender que dicho Punto de Manejo es de tipo
	/// TYPE_SOLIDO_SIMPLE.
	/// </summary>
	/// <param name="pDestPoint">El punto al que debemos ir.</param>
	/// <param name="ppDestSector">El sector donde esta el pDestPoint.</param>
	/// <returns>0 si ha sido posible calcular el punto, != 0 si no ha sido
	/// posible calcularlo.</returns>
	private int GetPuntoBichoAManejar_UsoDegollar(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		TVector3 vResult = new TVector3();
		TVector3 vDestPos = new TVector3();
		int Ret = 1;

		if (
			(m_pBichoAManejar.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO) &&
			(m_pBichoManejador.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)
			)
		{
			float fSumaRadios = ((CVolColisionCilindro)m_pBichoAManejar.GetVolColision()).GetRadio() + ((CVolColisionCilindro)m_pBichoManejador.GetVolColision()).GetRadio();

			float fSin, fCos;
			m_pBichoAManejar.GetAngulo().SinCos(out fSin, out fCos);

			vResult.x = fSumaRadios * fCos + m_pBichoAManejar.GetPos().x;
			vResult.y = fSumaRadios * fSin + m_pBichoAManejar.GetPos().y;
			vResult.z = m_pBichoAManejar.GetPos().z;

			pDestPoint = vResult;
			if (!m_pBichoAManejar.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector(), m_MovilidadUso, ref ppDestSector, ref vDestPos, null, m_pBichoAManejar))
				pDestPoint = vDestPos;
			pDestAngulo = m_pBichoAManejar.GetAngulo();
		}
		return Ret;
	}

	/// <summary>
	/// Finds the contact spot on the target's outline along the line from the handler to the
	/// target's centre, pulled back toward the handler by the handler's radius so the two volumes
	/// just touch. Polygonal volumes are intersected edge by edge with a half-line; any other
	/// volume is treated as a cylinder. Always returns 0.
	/// </summary>
	private int GetPuntoCercano_UsoVehiculo(ref TVector3 pDestPoint, ref TSector ppDestSector, CPuntoManejo pPuntoManejo)
	{
		TVector3 vecFinal = new TVector3();
		// The handler's volume is cast to a cylinder, so this path requires a cylindrical handler.
		float fRadioEscapeBicho = ((CVolColisionCilindro)m_pBichoManejador.GetVolColision()).GetRadio();

		// Direction from the handler to the target's centre. It is the half-line direction, and
		// the next line's handler position is the half-line origin.
		TVector2 vecp1_bichoComporbar = new TVector2(m_pBichoAManejar.GetPos().x - m_pBichoManejador.GetPos().x, m_pBichoAManejar.GetPos().y - m_pBichoManejador.GetPos().y);
		TVector2 vecMundo2DLocalEscapeBicho2 = new TVector2(m_pBichoManejador.GetPos().x, m_pBichoManejador.GetPos().y);

		if (m_pBichoAManejar.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_POLIGONAL)
		{
			CVolColisionPoligonal pVolPoligonal = (CVolColisionPoligonal)m_pBichoAManejar.GetVolColision();

			TVector2[] v2PuntosColision = pVolPoligonal.GetPuntos();
			TVector2 v2Punto1 = new TVector2(), v2Punto2 = new TVector2(), vecIntersectPuntosPol = new TVector2();

			uint nNumPuntos = pVolPoligonal.GetNumPuntos();
			uint i;
			float fDistancia;
			// Nearest hit so far. Starting from float.MaxValue lets the first hit always win. If
			// no edge is hit, vecFinal keeps its initial value before the pull-back.
			float fDistIntersectMenor = float.MaxValue;
			float fSin, fCos;
			m_pBichoAManejar.GetAngulo().SinCos(out fSin, out fCos);
			// Each vertex is rotated by the target's angle (x·cos − y·sin, x·sin + y·cos) and
			// moved to the target's position, then paired with the next vertex. The last vertex
			// wraps back to index 0 to close the polygon; with 4 points the edges are 0-1, 1-2,
			// 2-3 and 3-0.
			for (i = 0; i < nNumPuntos; i++)
			{
				v2Punto2.x = v2PuntosColision[i].x * fCos - v2PuntosColision[i].y * fSin + m_pBichoAManejar.GetPos().x;
				v2Punto2.y = v2PuntosColision[i].x * fSin + v2PuntosColision[i].y * fCos + m_pBichoAManejar.GetPos().y;

				v2Punto1.x = v2PuntosColision[(i < nNumPuntos - 1) ? i + 1 : 0].x * fCos - v2PuntosColision[(i < nNumPuntos - 1) ? i + 1 : 0].y * fSin + m_pBichoAManejar.GetPos().x;
				v2Punto1.y = v2PuntosColision[(i < nNumPuntos - 1) ? i + 1 : 0].x * fSin + v2PuntosColision[(i < nNumPuntos - 1) ? i + 1 : 0].y * fCos + m_pBichoAManejar.GetPos().y;
				// Only the intersection nearest the handler is kept. When the half-line crosses
				// the polygon twice, that is the edge facing the handler.
				if (UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(v2Punto2, v2Punto1, vecMundo2DLocalEscapeBicho2, vecp1_bichoComporbar, ref vecIntersectPuntosPol))
				{
					fDistancia = GlobalMembers.DistVector(vecIntersectPuntosPol, vecMundo2DLocalEscapeBicho2);
					if (fDistancia < fDistIntersectMenor)
					{
						fDistIntersectMenor = fDistancia;
						vecFinal.x = vecIntersectPuntosPol.x;
						vecFinal.y = vecIntersectPuntosPol.y;
						vecFinal.z = 0.0f;
					}
				}
			}
			// The handler-to-target direction is scaled to the handler's radius and subtracted,
			// which moves the point back toward the handler. Example: direction (3,4) normalises
			// to (0.6,0.8); with radius 0.5 the point moves by (−0.3,−0.4).
			GlobalMembers.NormalizeVector(ref vecp1_bichoComporbar);
			GlobalMembers.ScaleVector(ref vecp1_bichoComporbar, vecp1_bichoComporbar, fRadioEscapeBicho);

			vecFinal.x -= vecp1_bichoComporbar.x;
			vecFinal.y -= vecp1_bichoComporbar.y;
		}
		else
		{
			// Non-polygonal targets are cast to a cylinder. The direction is the angle from the
			// target to the handler, and GEOM_CalculateCircleOutPoint receives the target's radius
			// and the handler's radius to place the point on that side of the circle.
			CVolColisionCilindro pVolCilindro = (CVolColisionCilindro)m_pBichoAManejar.GetVolColision();
			TVector2 v2PuntoComprobar = new TVector2(), v2Desde = new TVector2(m_pBichoAManejar.GetPos().x, m_pBichoAManejar.GetPos().y);
			TVector3 vecOrientacion = new TVector3();
			TAngulo vecAnguloSentido = new TAngulo();
			GlobalMembers.SubVector(ref vecOrientacion, m_pBichoManejador.GetPos(), m_pBichoAManejar.GetPos());
			vecAnguloSentido.SetFromVector(vecOrientacion.x, vecOrientacion.y);
			UtilGeometry.GEOM_CalculateCircleOutPoint(v2Desde, pVolCilindro.GetRadio(), vecAnguloSentido, ref v2PuntoComprobar, fRadioEscapeBicho);

			vecFinal.x = v2PuntoComprobar.x;
			vecFinal.y = v2PuntoComprobar.y;
			vecFinal.z = 0.0f;
		}
		pDestPoint = vecFinal;
		// The outline points were computed in 2D with z 0. The sector is searched from the
		// target's position and sector, and z is then replaced by that sector's floor height at
		// the found x,y.
		ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), vecFinal, m_pBichoAManejar.GetSector());
		pDestPoint.z = ppDestSector.GetAltura(vecFinal.x, vecFinal.y);

		return 0;
	}

	/// <summary>
	/// Picks the preset handling point nearest the handler, comparing in the target's local frame,
	/// then converts it to world space. A move is traced from the target's position toward that
	/// world point. When the trace reports false, the point it reached replaces the preset point.
	/// Always returns 0.
	/// </summary>
	private int GetPuntoPreconfigurado_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		uint uPointIndex;
		float fDistance, fClosestPointDistance = float.MaxValue;
		TVector3 vTemp = new TVector3(), vFakeOrigin = new TVector3();
		TVector3 v3PointClosestToUs = new TVector3(), v3PuntoManejoAuxiliar;
		TAngulo angTemp = new TAngulo();

		// The handler is moved into the target's local frame once, so every preset point can be
		// compared in local coordinates without converting each one.
		UtilVehiculos.UTV_Mundo2Local(m_pBichoManejador.GetPos(), TAngulo.c_ZeroAng, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref vFakeOrigin, ref angTemp);
		for (uPointIndex = 0; uPointIndex < pPuntoManejo.GetNumPuntos(); uPointIndex++)
		{
			//Cogemos el punto de manejo
			v3PuntoManejoAuxiliar = pPuntoManejo.GetPunto(uPointIndex);
			//Miramos si es mas cercano que el anterior
			GlobalMembers.SubVector(ref vTemp, v3PuntoManejoAuxiliar, vFakeOrigin);
			// Mod2Vector gives the ordering measure. Because the comparison is a strict <, the
			// first of equally distant points is kept.
			fDistance = GlobalMembers.Mod2Vector(vTemp);
			if (fDistance < fClosestPointDistance)
			{
				fClosestPointDistance = fDistance;
				v3PointClosestToUs = v3PuntoManejoAuxiliar;
			}
		}
		//---
		UtilVehiculos.UTV_Local2Mundo(v3PointClosestToUs, TAngulo.c_ZeroAng, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref pDestPoint, ref angTemp);
		TVector3 vDestPos = new TVector3();
		// The trace may only enter sectors accepted by Criteria_SectorTransitable, that is,
		// non-null walkable sectors.
		if (!m_pBichoAManejar.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector(), 0.0f, 0.0f, Criteria_SectorTransitable, ref ppDestSector, ref vDestPos))
			pDestPoint = vDestPos;
		//---
		return 0;
	}

	/// <summary>
	/// Lo mismo que GetPuntoPreconfigurado_UsoVehiculo para el uso USO_FORZAR_CAJA_FUERTE
	/// </summary>
	private int GetPuntoPreconfigurado_UsoForzarCajaFuerte(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		uint uPointIndex;
		float fDistance, fClosestPointDistance = float.MaxValue;
		TVector3 vTemp = new TVector3(), vFakeOrigin = new TVector3();
		TVector3 v3PointClosestToUs = new TVector3(), v3PuntoManejoAuxiliar;
		TAngulo angTemp = new TAngulo();

		// Same steps as the vehicle version: nearest preset point in the local frame, back to
		// world space, then traced from the target toward it through walkable sectors only.
		UtilVehiculos.UTV_Mundo2Local(m_pBichoManejador.GetPos(), TAngulo.c_ZeroAng, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref vFakeOrigin, ref angTemp);
		for (uPointIndex = 0; uPointIndex < pPuntoManejo.GetNumPuntos(); uPointIndex++)
		{
			//Cogemos el punto de manejo
			v3PuntoManejoAuxiliar = pPuntoManejo.GetPunto(uPointIndex);
			//Miramos si es mas cercano que el anterior
			GlobalMembers.SubVector(ref vTemp, v3PuntoManejoAuxiliar, vFakeOrigin);
			fDistance = GlobalMembers.Mod2Vector(vTemp);
			if (fDistance < fClosestPointDistance)
			{
				fClosestPointDistance = fDistance;
				v3PointClosestToUs = v3PuntoManejoAuxiliar;
			}
		}
		//---
		UtilVehiculos.UTV_Local2Mundo(v3PointClosestToUs, TAngulo.c_ZeroAng, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref pDestPoint, ref angTemp);
		TVector3 vDestPos = new TVector3();
		if (!m_pBichoAManejar.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector(), 0.0f, 0.0f, Criteria_SectorTransitable, ref ppDestSector, ref vDestPos))
			pDestPoint = vDestPos;
		//---
		return 0;
	}

	/// <summary>
	/// Chooses a cabin seat's handling point for boarding. It first searches for the nearest free
	/// point whose seat is not requested by someone else, or a free driver seat when the handler
	/// may drive; if nothing is found it repeats the search allowing requested seats.
	/// CalcPuntoEntrada turns the chosen point into a world position and registers the seat
	/// request. Returns 1 when no point was found.
	/// </summary>
	private int GetPuntoPreconfigurado_Habitaculo_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		int Ret = 1;

		bool bPuedeConducirBichoAManejar = m_pBichoAManejar.GetHabitaculo().PuedeConducirme(m_pBichoManejador);

		bool bPlazaConductorLibre = false, bPlazaConductorEsPuntoValido = false;
		TPuntoManejoStruct pBestPuntoValido = null, pBestPuntoInvalido = null;
		// All ref outputs are overwritten by the second call.
		// CalculaPuntoManejoMasCercanoAManejador resets them first whenever the target has a
		// cabin.
		CalculaPuntoManejoMasCercanoAManejador(pPuntoManejo, Movilidad, true/*No Elegir reservados*/, ref bPlazaConductorLibre, ref bPlazaConductorEsPuntoValido, ref pBestPuntoValido, ref pBestPuntoInvalido);
		if (pBestPuntoValido == null)
			CalculaPuntoManejoMasCercanoAManejador(pPuntoManejo, Movilidad, false, ref bPlazaConductorLibre, ref bPlazaConductorEsPuntoValido, ref pBestPuntoValido, ref pBestPuntoInvalido);
		//Si no podemos conducir y no hay otra plaza, probamos con la del conductor
		if
			(!bPuedeConducirBichoAManejar && (pBestPuntoValido == null && pBestPuntoInvalido == null))
		{
			// Fallback for a handler that may not drive and found no other seat: a free driver
			// seat is taken anyway. It reads handling point index 0, so it relies on the driver's
			// point being first in the list.
			if (bPlazaConductorLibre)
			{
				if (bPlazaConductorEsPuntoValido)
					pBestPuntoValido = pPuntoManejo.GetPuntoManejo(0);
				else
					pBestPuntoInvalido = pPuntoManejo.GetPuntoManejo(0);
			}
		}
		//Calculamos Punto si es posible
		if (pBestPuntoValido != null || pBestPuntoInvalido != null)
		{
			// bAsientoConAnim is always true here. A point whose validity check failed is first
			// corrected by tracing from the seat, and the corrected position is then forced so the
			// seat's entry-animation offset does not replace it.
			if (pBestPuntoValido != null)
				CalcPuntoEntrada(pBestPuntoValido.vec3Pos, pBestPuntoValido.uAsientoAsociado, true, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
			else
			{
				TVector3 v3PosCorrected = new TVector3();
				CorrigePuntoPreconfigurado(pBestPuntoInvalido, ref v3PosCorrected, Movilidad);
				CalcPuntoEntrada(v3PosCorrected, pBestPuntoInvalido.uAsientoAsociado, true, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bFuerzaUsoPosPasada: true);
			}
			Ret = 0;
		}

		return Ret;
	}

	/// <summary>
	/// Same seat selection as the vehicle version, except that it searches only once with requested
	/// seats allowed. A valid point is placed with the seat's outside angle
	/// (bPonAnguloAccesoAnguloFuera) when the seat has no usable entry animation.
	/// </summary>
	private int GetPuntoPreconfigurado_Habitaculo_UsoArmaEstatica(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		int Ret = 1;

		bool bPuedeConducirBichoAManejar = m_pBichoAManejar.GetHabitaculo().PuedeConducirme(m_pBichoManejador);

		bool bPlazaConductorLibre = false, bPlazaConductorEsPuntoValido = false;
		TPuntoManejoStruct pBestPuntoValido = null, pBestPuntoInvalido = null;
		CalculaPuntoManejoMasCercanoAManejador(pPuntoManejo, Movilidad, false, ref bPlazaConductorLibre, ref bPlazaConductorEsPuntoValido, ref pBestPuntoValido, ref pBestPuntoInvalido);

		//Si no podemos conducir y no hay otra plaza, probamos con la del conductor
		if
			(!bPuedeConducirBichoAManejar && (pBestPuntoValido == null && pBestPuntoInvalido == null))
		{
			if (bPlazaConductorLibre)
			{
				if (bPlazaConductorEsPuntoValido)
					pBestPuntoValido = pPuntoManejo.GetPuntoManejo(0);
				else
					pBestPuntoInvalido = pPuntoManejo.GetPuntoManejo(0);
			}
		}
		//Calculamos Punto si es posible
		if (pBestPuntoValido != null || pBestPuntoInvalido != null)
		{
			if (pBestPuntoValido != null)
				CalcPuntoEntrada(pBestPuntoValido.vec3Pos, pBestPuntoValido.uAsientoAsociado, true, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bPonAnguloAccesoAnguloFuera: true);
			else
			{
				TVector3 v3PosCorrected = new TVector3();
				CorrigePuntoPreconfigurado(pBestPuntoInvalido, ref v3PosCorrected, Movilidad);
				CalcPuntoEntrada(v3PosCorrected, pBestPuntoInvalido.uAsientoAsociado, true, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bFuerzaUsoPosPasada: true);
			}
			Ret = 0;
		}

		return Ret;
	}

	/// <summary>
	/// Used when the handling points fall on both sides of EstaEnZona. Each point is sorted by seat
	/// occupancy, accessibility and validity, and only the nearest of each class is kept in a
	/// TBestPMStruct, with the driver's free point held apart. EligeMejorPM_Zodiac then returns the
	/// point, the seat to request, whether to correct the position and whether to request with
	/// animation. Returns 1 if nothing was chosen.
	/// </summary>
	private int GetPuntoZodiac_PuntosEnAmbasZonas_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		int Ret = 1;

		uint uIndexOfPM;

		bool bPuedeConducirBichoAManejar = m_pBichoAManejar.GetHabitaculo().PuedeConducirme(m_pBichoManejador);

		//Posicion local respecto del habitaculo del bicho Manejador
		TVector3 v3PosicionLocalBichoManejadorRespectoBichoAManejar = new TVector3(0.0f, 0.0f, 0.0f);

		TBestPMStruct pBestPM = new TBestPMStruct();

		//Nos apuntamos los mejores puntos de cada zona
		TPuntoManejoStruct pPM;
		TPuntoManejoStruct pBestPunto = null;
		bool bHayQueCorregir = false;
		bool bAsientoConAnim = false;
		uint uAsientoAPedir = 0;
		if (IsOk() && (pPuntoManejo != null))
		{
			TAngulo angPosPersonaje = new TAngulo();
			// Handler position in the target's local frame, where the preset points live, so
			// distances are compared directly.
			UtilVehiculos.UTV_Mundo2Local(m_pBichoManejador.GetPos(), TAngulo.c_ZeroAng,
				m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(),
				ref v3PosicionLocalBichoManejadorRespectoBichoAManejar, ref angPosPersonaje);

			for (uIndexOfPM = 0; uIndexOfPM < pPuntoManejo.GetNumPuntosManejo(); uIndexOfPM++)
			{
				pPM = pPuntoManejo.GetPuntoManejo(uIndexOfPM);
				// Occupied seats only feed the accessible occupied classes. Free seats feed the
				// driver slot or one of four accessible or inaccessible classes.
				if (m_pBichoAManejar.GetHabitaculo().GetAsiento(pPM.uAsientoAsociado).bUsado)
				{
					GetPuntoZodiac_PuntosEnAmbasZonas_PuntoUsado_UsoVehiculo(pPM, Movilidad, v3PosicionLocalBichoManejadorRespectoBichoAManejar, pBestPM);
				}
				else
				{
					GetPuntoZodiac_PuntosEnAmbasZonas_PuntoNoUsado_UsoVehiculo(pPM, Movilidad, v3PosicionLocalBichoManejadorRespectoBichoAManejar, pBestPM);
				}
			}

			//Cogemos 'BestPM'
			EligeMejorPM_Zodiac(
				bPuedeConducirBichoAManejar, pBestPM,
				ref pBestPunto, ref bHayQueCorregir, ref uAsientoAPedir, ref bAsientoConAnim);
			// Uncorrected points let CalcPuntoEntrada use the entry animation. Corrected points
			// were traced from the seat, so their adjusted position is forced with
			// bFuerzaUsoPosPasada.
			if (pBestPunto != null)
			{
				//Calculamos la posicion del destino
				if (!bHayQueCorregir)
				{
					CalcPuntoEntrada(
						pBestPunto.vec3Pos,
						uAsientoAPedir, bAsientoConAnim,
						Movilidad,
						ref pDestPoint, ref ppDestSector, ref pDestAngulo,
						bFuerzaUsoPosPasada: false, bPonAnguloAccesoAnguloFuera: false
						);
				}
				else
				{
					TVector3 v3CorrectedPos = new TVector3();
					CorrigePuntoPreconfigurado(pBestPunto, ref v3CorrectedPos, Movilidad);
					CalcPuntoEntrada(
						v3CorrectedPos,
						uAsientoAPedir, bAsientoConAnim,
						Movilidad,
						ref pDestPoint, ref ppDestSector, ref pDestAngulo,
						bFuerzaUsoPosPasada: true, bPonAnguloAccesoAnguloFuera: false
						);
				}
				Ret = 0;
			}
		}

		return Ret;
	}

	/// <summary>
	/// Occupied-seat point. It counts only if EstaEnZona accepts it, and it is kept if it is nearer
	/// than the current best accessible occupied point of its validity class. DistVector is taken
	/// in the target's local frame.
	/// </summary>
	private void GetPuntoZodiac_PuntosEnAmbasZonas_PuntoUsado_UsoVehiculo(TPuntoManejoStruct pPM, TTipoMovilidad Mov, TVector3 pPosLocal, TBestPMStruct pInOutBestPM)
	{
		if (IsOk() && (pPM != null) && (pInOutBestPM != null))
		{
			float fDistanceCurrentPMPos;
			fDistanceCurrentPMPos = GlobalMembers.DistVector(pPosLocal, pPM.vec3Pos);
			if (EstaEnZona(pPM.vec3Pos))
			{
				if (EsPuntoManejoValido(pPM, Mov))
				{
					if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaAccesibleValidosOcupados)
					{
						pInOutBestPM.fMinDistZonaAccesibleValidosOcupados = fDistanceCurrentPMPos;
						pInOutBestPM.pBestZonaAccesibleValidosOcupados = pPM;
					}
				}
				else
				{
					if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaAccesibleInvalidosOcupados)
					{
						pInOutBestPM.fMinDistZonaAccesibleInvalidosOcupados = fDistanceCurrentPMPos;
						pInOutBestPM.pBestZonaAccesibleInvalidosOcupados = pPM;
					}
				}
			}
		}
	}

	/// <summary>
	/// Free-seat point. Seat 0 is recorded as the driver's point with its validity and
	/// accessibility, regardless of distance, and a later seat-0 point would replace it. Every
	/// other point goes into one of four nearest-so-far slots by accessibility and validity.
	/// </summary>
	private void GetPuntoZodiac_PuntosEnAmbasZonas_PuntoNoUsado_UsoVehiculo(TPuntoManejoStruct pPM, TTipoMovilidad Mov, TVector3 pPosLocal, TBestPMStruct pInOutBestPM)
	{
		if (IsOk() && (pPM != null) && (pInOutBestPM != null))
		{
			if (pPM.uAsientoAsociado == 0)//Conductor
			{
				pInOutBestPM.pConductor = pPM;
				pInOutBestPM.bConductorEnPosValida = EsPuntoManejoValido(pPM, Mov);
				pInOutBestPM.bConductorEnZonaAccesible = EstaEnZona(pPM.vec3Pos);
			}
			else
			{
				float fDistanceCurrentPMPos;
				fDistanceCurrentPMPos = GlobalMembers.DistVector(pPosLocal, pPM.vec3Pos);
				if (EstaEnZona(pPM.vec3Pos))
				{
					if (EsPuntoManejoValido(pPM, Mov))
					{
						if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaAccesibleValidos)
						{
							pInOutBestPM.fMinDistZonaAccesibleValidos = fDistanceCurrentPMPos;
							pInOutBestPM.pBestZonaAccesibleValidos = pPM;
						}
					}
					else
					{
						if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaAccesibleInvalidos)
						{
							pInOutBestPM.fMinDistZonaAccesibleInvalidos = fDistanceCurrentPMPos;
							pInOutBestPM.pBestZonaAccesibleInvalidos = pPM;
						}
					}
				}
				else
				{
					if (EsPuntoManejoValido(pPM, Mov))
					{
						if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaNoAccesibleValidos)
						{
							pInOutBestPM.fMinDistZonaNoAccesibleValidos = fDistanceCurrentPMPos;
							pInOutBestPM.pBestZonaNoAccesibleValidos = pPM;
						}
					}
					else
					{
						if (fDistanceCurrentPMPos < pInOutBestPM.fMinDistZonaNoAccesibleInvalidos)
						{
							pInOutBestPM.fMinDistZonaNoAccesibleInvalidos = fDistanceCurrentPMPos;
							pInOutBestPM.pBestZonaNoAccesibleInvalidos = pPM;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses the selection method from where the points fall. If every point is accessible, or
	/// every point is not, the cabin-preset selection is used; only a mix goes through the
	/// zone-aware selection. Example: 2 accessible and 1 not uses the zone-aware path, while 3 and
	/// 0 uses the preset path.
	/// </summary>
	private int GetPuntoZodiac_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		int Ret = 1;

		uint uPuntosEnZonaCorrectaYAccesible = 0, uPuntosEnZonaIncorrectaYAccesible = 0;

		CalcNumPuntosEnCadaZona(pPuntoManejo, ref uPuntosEnZonaCorrectaYAccesible, ref uPuntosEnZonaIncorrectaYAccesible);

		if ((uPuntosEnZonaCorrectaYAccesible==0) || (uPuntosEnZonaIncorrectaYAccesible==0))
		{
			Ret=GetPuntoPreconfigurado_Habitaculo_UsoVehiculo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
		}
		else
		{
			Ret=GetPuntoZodiac_PuntosEnAmbasZonas_UsoVehiculo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
		}

		return Ret;
	}

	/// <summary>
	/// Obtiene el punto de llegada para un ascensor contra el que nuestro bicho quiere
	/// hacer un uso de tipo USO_VEHICULO, cuando el bicho en cuestión tiene "Punto de 
	/// Manejo" tipo "Preconfigurado_Ascensor".
	/// </summary>
	/// <param name="pDestPoint">El punto al que debemos ir.</param>
	/// <param name="ppDestSector">El sector donde esta el pDestPoint.</param>
	/// <returns>0 si ha sido posible calcular el punto, 1 si no ha sido posible calcularlo.</returns>
	private int GetPuntoPreconfigurado_Ascensor_UsoVehiculo(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, CPuntoManejo pPuntoManejo)
	{
		int Ret = 1;
		CMotorPuntos pMotor = (CMotorPuntos)m_pBichoAManejar.GetMotor();

		if (m_pBichoAManejar.GetMotor().GetTipoMotor() == 6u)
		{
			uint uPasoEscala = (uint)Math.Floor(pMotor.GetPuntoNum() + 0.5f);
			TEscalaInterescenario pEscala = pMotor.GetEscala(uPasoEscala);

			if (!pEscala.bEsDePaso)/*Paso normal*/
			{
				pDestPoint = pEscala.v3PuntoAcceso;
				ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSector3D(pDestPoint);
				pDestAngulo.CopyFrom(pEscala.aAnguloAcceso);
				Ret = 0;
			}
		}
		return Ret;
	}

	private bool CalcEsCandidatoPuntoManejoZodiac_UsoVehiculo(TVector3 pPosLocal, TTipoMovilidad Movilidad, CFlagYVal pExtraFlags)
	{
		TAngulo angMundo = TAngulo.c_ZeroAng, angOtro = new TAngulo();
		TVector3 vecMundoDest = new TVector3();
		TSector pSectorAux;
		bool bRet = false;

		if (IsOk())
		{
			//Calcular el punto real en el mundo
			UtilVehiculos.UTV_Local2Mundo(pPosLocal, angMundo, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref vecMundoDest, ref angOtro);

			//Cojo el bicho de destino y compruebo lo que me queda
			TVector2 vecPos2 = new TVector2(vecMundoDest.x, vecMundoDest.y);
			pSectorAux = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), vecPos2, m_pBichoAManejar.GetSector());

			bRet = PathTests.TEST_EsLegal(Movilidad, pSectorAux, null, false /*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/);
		}
		return bRet;
	}

	/// <summary>
	/// Scans the cabin's handling points in list order. Through refs it returns the nearest free
	/// point that passes EsPuntoManejoValido, the nearest free one that does not, and whether the
	/// driver seat is free and valid. A free driver seat ends the scan at once when the handler may
	/// drive, and then becomes the answer. Nothing is written when the target has no cabin.
	/// </summary>
	private void CalculaPuntoManejoMasCercanoAManejador(CPuntoManejo pPuntoManejo, TTipoMovilidad Movilidad, bool bNoElegirReservados, ref bool pbPlazaConductorLibre, ref bool pbPlazaConductorEsPuntoValido, ref TPuntoManejoStruct ppBestPuntoValido, ref TPuntoManejoStruct ppBestPuntoInvalido)
	{
		TVector3 vTemp = new TVector3(), vTargetPos = new TVector3();
		float fDistance, fClosestPointDistanceValido = float.MaxValue, fClosestPointDistanceInvalido = float.MaxValue;
		TPuntoManejoStruct v3PuntoManejoAuxiliar;
		TAsientoHabitaculo pAsientoDelPM;

		bool bPMEsValido;
		bool bAceptada;
		uint pPointIndex;
		CHabitaculo pHabitaculo = m_pBichoAManejar.GetHabitaculo();
		bool bPuedeConducirBichoAManejar;
		CHabitaculo.TReserva pReservaInfo = null;

		if (pHabitaculo != null)
		{

			// Outputs are reset only inside this branch, so a target without a cabin leaves the
			// caller's values unchanged.
			pbPlazaConductorLibre = false; pbPlazaConductorEsPuntoValido = false;
			ppBestPuntoValido = null; ppBestPuntoInvalido = null;
			bool bEncontradoSitio = false;
			bPuedeConducirBichoAManejar = pHabitaculo.PuedeConducirme(m_pBichoManejador);
			//Posicion del manejador en local respecto del bicho a manejar
			TAngulo angLocal = new TAngulo();
			UtilVehiculos.UTV_Mundo2Local(m_pBichoManejador.GetPos(), TAngulo.c_ZeroAng, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref vTargetPos, ref angLocal);

			for (pPointIndex = 0; !bEncontradoSitio && pPointIndex < pPuntoManejo.GetNumPuntosManejo(); pPointIndex++)
			{
				v3PuntoManejoAuxiliar = pPuntoManejo.GetPuntoManejo(pPointIndex);
				pAsientoDelPM = pHabitaculo.GetAsiento(v3PuntoManejoAuxiliar.uAsientoAsociado);
				bAceptada = true;
				// A seat that has a pending request is refused unless the handler's own
				// reservation is for this same seat. The refusal only matters when
				// bNoElegirReservados is true.
				if (pHabitaculo.HayPeticionParaAsiento(pAsientoDelPM.uIndiceAsiento))
				{
					if
						(((pReservaInfo = pHabitaculo.CalcReserva(m_pBichoManejador)) == null)
						|| (pReservaInfo.uAsiento != pAsientoDelPM.uIndiceAsiento))
					{
						bAceptada = false;
					}
				}
				//Cogemos los puntos que nos sirven
				if ((!pAsientoDelPM.bUsado) && (!bNoElegirReservados || bAceptada))
				{
					// The driver seat needs both index 0 and the seat's own driver flag. A seat 0
					// without the flag is handled like any passenger seat.
					if (v3PuntoManejoAuxiliar.uAsientoAsociado == 0/*Conductor*/ && pAsientoDelPM.bAsientoConductor)
					{
						pbPlazaConductorLibre = true;
						pbPlazaConductorEsPuntoValido = EsPuntoManejoValido(v3PuntoManejoAuxiliar, Movilidad);
						if (bPuedeConducirBichoAManejar)
						{
							bEncontradoSitio = true;
							if (pbPlazaConductorEsPuntoValido)
								ppBestPuntoValido = v3PuntoManejoAuxiliar;
							else
								ppBestPuntoInvalido = v3PuntoManejoAuxiliar;
						}
					}
					else
					{
						GlobalMembers.SubVector(ref vTemp, vTargetPos, v3PuntoManejoAuxiliar.vec3Pos);
						fDistance = GlobalMembers.Mod2Vector(vTemp);
						bPMEsValido = EsPuntoManejoValido(v3PuntoManejoAuxiliar, Movilidad);
						if (!m_pBichoAManejar.GetHabitaculo().GetAsiento(v3PuntoManejoAuxiliar.uAsientoAsociado).bUsado)
							if (fDistance < (bPMEsValido ? fClosestPointDistanceValido : fClosestPointDistanceInvalido))
							{
								// A new candidate must beat the current best by at least 1.0, so
								// near-ties keep the earlier point in list order. Example: best
								// 4.5 and new 4.0 differ by 0.5, so the old one stays; a new 3.4
								// differs by 1.1 and replaces it. Against float.MaxValue the first
								// candidate always wins.
								if (Math.Abs(fDistance - (bPMEsValido ? fClosestPointDistanceValido : fClosestPointDistanceInvalido)) >= 1.0f)
								{
									if (bPMEsValido)
									{
										fClosestPointDistanceValido = fDistance;
										ppBestPuntoValido = v3PuntoManejoAuxiliar;
									}
									else
									{
										fClosestPointDistanceInvalido = fDistance;
										ppBestPuntoInvalido = v3PuntoManejoAuxiliar;
									}
								}
							}
					}
				}
			}
		}
	}

	/// <summary>
	/// Exact-point arrival: true only when the path tool itself reports PFOL_CUMPLIDO.
	/// </summary>
	private bool HaLLegadoPuntoExacto(CPathTool pPathTool)
	{
		return pPathTool.GetEstado() == TPathFollowerEstado.PFOL_CUMPLIDO;
	}

	/// <summary>
	/// Area-based arrival, delegated to the handler's EstaEnAreaDeManejo. A null target counts as
	/// arrived.
	/// </summary>
	private bool HaLLegadoSolidoSimple(CBicho pBichoAManejar)
	{
		bool bRet = true;
		if (pBichoAManejar != null)
		{
			bRet = m_pBichoManejador.EstaEnAreaDeManejo(pBichoAManejar);
		}
		return bRet;
	}

	/// <summary>
	/// Turns a chosen seat point (pBestPos, local to the target) into a world destination, sector
	/// and facing. A seat entry animation that the handler owns for its physical state decides the
	/// spot when present; otherwise the point is projected onto the target's volume. Afterwards the
	/// handler's seat request is replaced by this seat. An illegal destination sector falls back to
	/// CalcPuntoDelPerimetro, and a legal one gets z snapped to its floor.
	/// </summary>
	private void CalcPuntoEntrada(
		TVector3 pBestPos, uint uAsientoAsociado, bool bAsientoConAnim,
		TTipoMovilidad Movilidad,
		ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo,
		bool bFuerzaUsoPosPasada = false, bool bPonAnguloAccesoAnguloFuera = false
		)
	{
		CHabitaculo pHabitaculo = m_pBichoAManejar.GetHabitaculo();
		TAsientoHabitaculo pAsientoDelPM;
		CVolColision pVolColision = (m_pBichoAManejar != null) ? m_pBichoAManejar.GetVolColision() : null;

		TVectorCyl Cyl = new TVectorCyl();
		TAngulo nAngulo, angOutIgnorarAngulo = new TAngulo(), pFinalAngle = new TAngulo(), pFaceAngle, pAngMundo = new TAngulo();
		TVector3 pTemp = new TVector3();
		// The handler's physical state selects which of the seat's entry animations applies, so
		// arraySecEntrar needs an entry for every state value used here.
		CBicho.TEstadoFisico eEstadoFisicoBichoManejador = m_pBichoManejador.GetEstadoFisico();
		TVector3 pTempPiola = new TVector3();
		TVector3 pPosLocalOrigen = new TVector3();
		TVector3 instFinal = new TVector3();
		CMapa pMapa;
		TAngulo pTemp2 = new TAngulo();

		pTempPiola.x = 0.0f; pTempPiola.y = 0.0f; pTempPiola.z = 0.0f;
		instFinal.x = 0.0f; instFinal.y = 0.0f; instFinal.z = 0.0f;
		pPosLocalOrigen.x = 0.0f; pPosLocalOrigen.y = 0.0f; pPosLocalOrigen.z = 0.0f;

		if (IsOk())
		{
			if (pHabitaculo != null)
			{
				pAsientoDelPM = pHabitaculo.GetAsiento(uAsientoAsociado);

				if ((pAsientoDelPM != null) &&
					(pAsientoDelPM.arraySecEntrar[((int)eEstadoFisicoBichoManejador)].bSec) &&
					m_pBichoManejador.Anim_TieneSecuencia(pAsientoDelPM.arraySecEntrar[((int)eEstadoFisicoBichoManejador)].uNumSec)
					)
				{
					//Decido que angulo de acceso tengo
					m_pBichoManejador.GetAnimador().GetPosRelGenSecuencia(pAsientoDelPM.arraySecEntrar[((int)eEstadoFisicoBichoManejador)].uNumSec, ref Cyl);
					nAngulo = m_pBichoManejador.GetAnimador().GetAngGenSecuencia(pAsientoDelPM.arraySecEntrar[((int)eEstadoFisicoBichoManejador)].uNumSec);

					// Forced position: pBestPos was already corrected. It is only converted to
					// world space and paired with its nearest sector, and the animation offset is
					// ignored.
					if (bFuerzaUsoPosPasada)
					{
						UtilVehiculos.UTV_Local2Mundo(pBestPos, TAngulo.c_ZeroAng,
							m_pBichoAManejar/*aPartirDeEstaPosicionBicho*/, ref pDestPoint/*pPosResultado*/,
							ref pTemp2);
						ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(
							m_pBichoAManejar.GetPos(), pDestPoint/*pPosAOperar*/, m_pBichoAManejar.GetSector()
							);
					}
					else
					{
						if (pVolColision != null)
						{
							// World position where the entry animation starts: the target's origin
							// plus the animation's cylindrical offset, rotated by the target's
							// angle.
							GlobalMembers.AddVector(ref pTemp, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetAngulo(), Cyl);
							UtilVehiculos.UTV_Mundo2Local(pTemp, TAngulo.c_ZeroAng,
									m_pBichoAManejar/*aPartirDeEstaPosicionBicho*/, ref pPosLocalOrigen/*pPosResultado*/,
									ref pTemp2
							);
							// That start point is projected onto the collision volume in local
							// space with the 0.30 argument and taken back to world space. A move
							// is then traced from the projected point toward the animation start.
							// If the trace returns true, the animation start becomes the
							// destination; otherwise the point and sector the trace wrote are
							// kept.
							CVolColision.CalcProyeccionSobreVolColision(pVolColision, pPosLocalOrigen, ref pTempPiola, ref pTemp2, 0.30f);
							UtilVehiculos.UTV_Local2Mundo(pTempPiola, TAngulo.c_ZeroAng,
									m_pBichoAManejar/*aPartirDeEstaPosicionBicho*/, ref instFinal/*pPosResultado*/,
									ref pTemp2);
							pMapa = (m_pBichoAManejar.GetSector() != null) ? m_pBichoAManejar.GetSector().GetMapa() : null;
							if (pMapa != null)
							{
								TSector pPotentialDestSector = pMapa.FindSectorCercano(
									m_pBichoAManejar.GetPos(), instFinal/*pPosAOperar*/, m_pBichoAManejar.GetSector()
									);
								TSector pSectorQueContieneAlOrigenDeLaInterpolacion = pMapa.FindSectorCercano(
									m_pBichoAManejar.GetPos(), pTemp/*pPosAOperar*/, m_pBichoAManejar.GetSector()
									);
								if (
									(pPotentialDestSector != null) && (pSectorQueContieneAlOrigenDeLaInterpolacion != null) &&
									pMapa.TraceLineMoveConMovilidadYEsquivables(instFinal, pTemp,
										pPotentialDestSector,
										Movilidad,
										ref ppDestSector, ref pDestPoint,
										null, //pExtraFlags
										null //pidIgnorarBicho
										)
									)
									pDestPoint = pTemp;
							}
						}
						else
						{
							// Without a collision volume the animation start is used directly, and
							// ppDestSector keeps the value the caller passed in.
							GlobalMembers.AddVector(ref pDestPoint, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetAngulo(), Cyl);
						}
					}
					// Final facing is the animation's angle plus the target's angle. It is kept in
					// m_angDestino and also returned.
					m_angDestino.SetSuma(nAngulo, m_pBichoAManejar.GetAngulo());
					pDestAngulo.Set(m_angDestino);
				}
				else
				{
					// No usable entry animation. The facing base is the target's angle; with
					// bPonAnguloAccesoAnguloFuera, the seat's outside angle is passed as the local
					// angle, so the returned world angle is that seat angle turned by the target.
					pFaceAngle = m_pBichoAManejar.GetAngulo();
					if (bPonAnguloAccesoAnguloFuera)
					{
						pFinalAngle.Set(pAsientoDelPM.angAnguloFuera);
						pFaceAngle.Set(m_pBichoAManejar.GetAngulo());
						UtilVehiculos.UTV_Local2Mundo(
							pBestPos, pFinalAngle,
							m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), pFaceAngle/*pAngAMundo*/,
							ref pDestPoint, ref pAngMundo
						);
						pDestAngulo.Set(pAngMundo);
						// z is first set to the target's z plus its volume height for the sector
						// search. The floor snap at the end replaces it when the sector is legal.
						pDestPoint.z = m_pBichoAManejar.GetPos().z + pVolColision.GetAltura();
						ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());
					}
					else
					{
						//Si la posición deseada de destino en local es (0,0,0) quiere decir que tiene la misma posición (0,0,0) en el mundo, luego ya está.
						if ((pBestPos.x == 0) && (pBestPos.y == 0) && (pBestPos.z == 0))
						{
							pTempPiola = pBestPos;
						}
						else
						{
							// Points away from the local origin are projected onto the volume with
							// the 0.30 argument. The angle of that projection is used as the local
							// angle for the world conversion.
							CVolColision.CalcProyeccionSobreVolColision(pVolColision, pBestPos, ref pTempPiola, ref angOutIgnorarAngulo, 0.30f);
						}
						UtilVehiculos.UTV_Local2Mundo(
							pTempPiola, angOutIgnorarAngulo,
							m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), pFaceAngle/*pAngAMundo*/,
							ref pDestPoint, ref pAngMundo
						);
						pDestAngulo.Set(pAngMundo);
						pDestPoint.z = m_pBichoAManejar.GetPos().z + pVolColision.GetAltura();
						ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());
					}
				}
				// Any earlier request by the handler is dropped before this seat is requested.
				// Repeated recalculations therefore move the request rather than stack new ones.
				if (pAsientoDelPM != null)
				{
					pHabitaculo.DelPeticionAsiento(m_pBichoManejador);
					pHabitaculo.AddPeticionAsiento(m_pBichoManejador, uAsientoAsociado, bAsientoConAnim);
				}
				// An illegal sector for the mobility means the seat point cannot be walked to, so
				// a perimeter point of the target replaces it.
				if (ppDestSector != null && !PathTests.TEST_EsLegal(Movilidad, ppDestSector, null, false, false))
				{
					CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				}
				else if (ppDestSector != null)
				{
					pDestPoint.z = ppDestSector.GetAltura(pDestPoint.x, pDestPoint.y);
				}
			}
		}
	}

	/// <summary>
	/// Takes the cabin's passenger-operation id on every calculation. HaCambiadoBicho later
	/// compares it with the live id.
	/// </summary>
	private void GestionHabitaculo()
	{
		if (m_pBichoAManejar.GetHabitaculo() != null) { m_uIdOperacionIOHabitaculo = m_pBichoAManejar.GetHabitaculo().GetIdOperacionIOPasajeros(); }
	}

	private TPuntoManejoStruct GetPuntoManejoConductor(CPuntoManejo pPuntoManejo)
	{
		uint iter;
		TPuntoManejoStruct pRetVal = null;
		if ((pPuntoManejo != null) && (pPuntoManejo.GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC))
		{
			for (iter = 0; pRetVal == null && iter < pPuntoManejo.GetNumPuntosManejo(); iter++)
			{
				if (pPuntoManejo.GetPuntoManejo(iter).uAsientoAsociado == 0)
				{
					pRetVal = pPuntoManejo.GetPuntoManejo(iter);
				}
			}
		}
		return pRetVal;
	}

	/// <summary>
	/// Accessibility test for a point given in the target's local frame. The point is converted to
	/// world space and its nearest sector is searched from the target. The handler's motor then
	/// decides whether that point suits the handler's current physical state. No sector means not
	/// accessible.
	/// </summary>
	private bool EstaEnZona(TVector3 pPos)
	{
		TVector3 vec3LocalPos = new TVector3();
		TSector pSector = null;
		bool bRet = false;
		//
		TAngulo angLocal2 = new TAngulo();
		UtilVehiculos.UTV_Local2Mundo(pPos, TAngulo.c_ZeroAng,
			m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(),
			ref vec3LocalPos, ref angLocal2);

		//Sector donde queremos ir a parar
		pSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), vec3LocalPos, m_pBichoAManejar.GetSector());
		if (pSector != null)
		{
			bRet = m_pBichoManejador.GetMotor().PuntoCorrectoParaEstadoFisico(m_pBichoManejador.GetEstadoFisico(), vec3LocalPos, pSector);
		}
		return bRet;
	}

	private bool EsPuntoManejoValido(TPuntoManejoStruct pCurrPunto, TTipoMovilidad Movilidad)
	{
		bool bRet = true;
		return bRet;
	}

	/// <summary>
	/// Pulls a handling point back to where it can be reached from the seat. A move is traced from
	/// the seat's inside position toward the point, ignoring the target itself, and the end of the
	/// trace is returned in the target's local frame. pDestPos is left untouched when the object is
	/// not ready, the point is null or the seat is missing.
	/// </summary>
	private void CorrigePuntoPreconfigurado(TPuntoManejoStruct pPM, ref TVector3 pDestPos, TTipoMovilidad Movilidad)
	{
		TAsientoHabitaculo pAsientoDelPM;
		TVector3 vPosPM = new TVector3(), vPosDentro = new TVector3(), v3NewDestPos = new TVector3();
		CMapa pMapa;
		TSector pSectorOrigen, pSectorTemp = null;

		if (IsOk() && (pPM != null))
		{
			pMapa = m_pBichoAManejar.GetSector().GetMapa();
			pAsientoDelPM = m_pBichoAManejar.GetHabitaculo().GetAsiento(pPM.uAsientoAsociado);
			if (pAsientoDelPM != null)
			{
				TAngulo angTemp = new TAngulo();
				//Posiciones en el mundo del asiento y del punto de manejo
				UtilVehiculos.UTV_Local2Mundo(pAsientoDelPM.vec3PosDentro, TAngulo.c_ZeroAng, m_pBichoAManejar, ref vPosDentro, ref angTemp);
				UtilVehiculos.UTV_Local2Mundo(pPM.vec3Pos, TAngulo.c_ZeroAng, m_pBichoAManejar, ref vPosPM, ref angTemp);
				pSectorOrigen = pMapa.FindSectorCercano(m_pBichoAManejar.GetPos(), vPosDentro/*pPosAOperar*/, m_pBichoAManejar.GetSector());
				pMapa.FindSectorCercano(vPosDentro, vPosPM, pSectorOrigen);
				pDestPos = vPosPM;
				//Trazamos desde el asiento hasta el punto de manejo
				pMapa.TraceLineMoveConMovilidadYEsquivables(vPosDentro, vPosPM,
					pSectorOrigen,
					Movilidad,
					ref pSectorTemp, ref pDestPos,
					null, //pExtraFlags
					m_pBichoAManejar
				);

				UtilVehiculos.UTV_Mundo2Local(pDestPos, TAngulo.c_ZeroAng, m_pBichoAManejar, ref v3NewDestPos, ref angTemp);
				pDestPos = v3NewDestPos;
			}
		}
	}

	/// <summary>
	/// Dispatches on whether the handler may drive. Outputs are written only when a candidate
	/// exists, so callers must initialise them first; GetPuntoZodiac_PuntosEnAmbasZonas_UsoVehiculo
	/// starts with null, false and 0.
	/// </summary>
	private void EligeMejorPM_Zodiac(bool bPuedeConducirBichoAManejar, TBestPMStruct pBestPM, ref TPuntoManejoStruct ppBestPunto, ref bool pbHayQueCorregir, ref uint puAsientoAPedir, ref bool pbAsientoConAnim)
	{
		if (IsOk() && (pBestPM != null))
		{
			if (bPuedeConducirBichoAManejar)
			{
				EligeMejorPM_Zodiac_PuedeConducir(bPuedeConducirBichoAManejar, pBestPM, ref ppBestPunto, ref pbHayQueCorregir, ref puAsientoAPedir, ref pbAsientoConAnim);
			}
			else
			{
				EligeMejorPM_Zodiac_NoPuedeConducir(bPuedeConducirBichoAManejar, pBestPM, ref ppBestPunto, ref pbHayQueCorregir, ref puAsientoAPedir, ref pbAsientoConAnim);
			}
		}
	}

	/// <summary>
	/// Handler that may drive. An accessible free driver point is taken directly, requested with
	/// animation and corrected if invalid. If the driver point is free but inaccessible, the
	/// handler walks to the nearest accessible point in the order free-valid, free-invalid,
	/// occupied-valid, occupied-invalid, still requesting the driver seat but without animation.
	/// With no free driver point, the non-driver choice applies.
	/// </summary>
	private void EligeMejorPM_Zodiac_PuedeConducir(bool bPuedeConducirBichoAManejar, TBestPMStruct pBestPM, ref TPuntoManejoStruct ppBestPunto, ref bool pbHayQueCorregir, ref uint puAsientoAPedir, ref bool pbAsientoConAnim)
	{
		if (pBestPM.pConductor != null)
		{
			if (pBestPM.bConductorEnZonaAccesible)
			{
				ppBestPunto = pBestPM.pConductor;
				pbHayQueCorregir = !(pBestPM.bConductorEnPosValida);
				puAsientoAPedir = pBestPM.pConductor.uAsientoAsociado;
				pbAsientoConAnim = true;
			}
			else
			{
				if (pBestPM.pBestZonaAccesibleValidos != null)
				{
					ppBestPunto = pBestPM.pBestZonaAccesibleValidos;
					pbHayQueCorregir = false;
					puAsientoAPedir = pBestPM.pConductor.uAsientoAsociado;
					pbAsientoConAnim = false;
				}
				else if (pBestPM.pBestZonaAccesibleInvalidos != null)
				{
					ppBestPunto = pBestPM.pBestZonaAccesibleInvalidos;
					pbHayQueCorregir = true;
					puAsientoAPedir = pBestPM.pConductor.uAsientoAsociado;
					pbAsientoConAnim = false;
				}
				else if (pBestPM.pBestZonaAccesibleValidosOcupados != null)
				{
					ppBestPunto = pBestPM.pBestZonaAccesibleValidosOcupados;
					pbHayQueCorregir = false;
					puAsientoAPedir = pBestPM.pConductor.uAsientoAsociado;
					pbAsientoConAnim = false;
				}
				else if (pBestPM.pBestZonaAccesibleInvalidosOcupados != null)
				{
					ppBestPunto = pBestPM.pBestZonaAccesibleInvalidosOcupados;
					pbHayQueCorregir = true;
					puAsientoAPedir = pBestPM.pConductor.uAsientoAsociado;
					pbAsientoConAnim = false;
				}
			}
		}
		else
		{
			EligeMejorPM_Zodiac_NoPuedeConducir(bPuedeConducirBichoAManejar, pBestPM, ref ppBestPunto, ref pbHayQueCorregir, ref puAsientoAPedir, ref pbAsientoConAnim);
		}
	}

	/// <summary>
	/// Prefers the nearest accessible free point, valid before invalid, and requests that same seat
	/// with animation. If only inaccessible free seats are left, it walks to the nearest accessible
	/// occupied point and requests the inaccessible seat without animation. When no accessible
	/// point exists at all, nothing is chosen.
	/// </summary>
	private void EligeMejorPM_Zodiac_NoPuedeConducir(bool bPuedeConducirBichoAManejar, TBestPMStruct pBestPM, ref TPuntoManejoStruct ppBestPunto, ref bool pbHayQueCorregir, ref uint puAsientoAPedir, ref bool pbAsientoConAnim)
	{
		if (pBestPM.pBestZonaAccesibleValidos != null)
		{
			ppBestPunto = pBestPM.pBestZonaAccesibleValidos;
			pbHayQueCorregir = false;
			puAsientoAPedir = pBestPM.pBestZonaAccesibleValidos.uAsientoAsociado;
			pbAsientoConAnim = true;
		}
		else if (pBestPM.pBestZonaAccesibleInvalidos != null)
		{
			ppBestPunto = pBestPM.pBestZonaAccesibleInvalidos;
			pbHayQueCorregir = true;
			puAsientoAPedir = pBestPM.pBestZonaAccesibleInvalidos.uAsientoAsociado;
			pbAsientoConAnim = true;
		}
		else if (pBestPM.pBestZonaNoAccesibleValidos != null)
		{
			if (pBestPM.pBestZonaAccesibleValidosOcupados != null)
			{
				ppBestPunto = pBestPM.pBestZonaAccesibleValidosOcupados;
				pbHayQueCorregir = false;
				puAsientoAPedir = pBestPM.pBestZonaNoAccesibleValidos.uAsientoAsociado;
				pbAsientoConAnim = false;
			}
			else if (pBestPM.pBestZonaAccesibleInvalidosOcupados != null)
			{
				ppBestPunto = pBestPM.pBestZonaAccesibleInvalidosOcupados;
				pbHayQueCorregir = false;
				puAsientoAPedir = pBestPM.pBestZonaNoAccesibleValidos.uAsientoAsociado;
				pbAsientoConAnim = false;
			}
		}
		else if (pBestPM.pBestZonaNoAccesibleInvalidos != null)
		{
			if (pBestPM.pBestZonaAccesibleValidosOcupados != null)
			{
				ppBestPunto = pBestPM.pBestZonaAccesibleValidosOcupados;
				pbHayQueCorregir = false;
				puAsientoAPedir = pBestPM.pBestZonaNoAccesibleInvalidos.uAsientoAsociado;
				pbAsientoConAnim = false;
			}
			else if (pBestPM.pBestZonaAccesibleInvalidosOcupados != null)
			{
				ppBestPunto = pBestPM.pBestZonaAccesibleInvalidosOcupados;
				pbHayQueCorregir = false;
				puAsientoAPedir = pBestPM.pBestZonaNoAccesibleInvalidos.uAsientoAsociado;
				pbAsientoConAnim = false;
			}
		}
	}

	/// <summary>
	/// Counts points by EstaEnZona. Null entries count in neither total, and a null handling point
	/// leaves both outputs unchanged.
	/// </summary>
	private void CalcNumPuntosEnCadaZona(CPuntoManejo pPuntoManejo, ref uint puPuntosEnZonaCorrecta, ref uint puPuntosEnZonaNoCorrecta)
	{
		TPuntoManejoStruct pPM;

		if (pPuntoManejo != null)
		{
			puPuntosEnZonaCorrecta = 0;
			puPuntosEnZonaNoCorrecta = 0;

			for (uint uIndexOfPM = 0; uIndexOfPM < pPuntoManejo.GetNumPuntosManejo(); uIndexOfPM++)
			{
				pPM = pPuntoManejo.GetPuntoManejo(uIndexOfPM);
				if (pPM != null)
				{
					if (EstaEnZona(pPM.vec3Pos))
						puPuntosEnZonaCorrecta++;
					else
						puPuntosEnZonaNoCorrecta++;
				}
			}
		}
	}

	private bool EsLegalPuntoLocal(TVector3 pPosLocal, CBicho pBichoDestino, TTipoMovilidad Movilidad)
	{
		bool bRet = false;

		TAngulo angLocal = TAngulo.c_ZeroAng;
		TVector3 vec3MundoDest = new TVector3();
		TSector pSectorAux;

		if (IsOk() && (pBichoDestino != null))
		{
			//Calcular el destino local a partir de la orientación del bicho al que queremos ir
			TAngulo angOrientacionObjetivo = pBichoDestino.GetAngulo();

			//Calcular el punto real en el mundo
			TAngulo vecOut2 = new TAngulo();
			UtilVehiculos.UTV_Local2Mundo(pPosLocal, angLocal,
				pBichoDestino.GetPos(), pBichoDestino.GetSector(), angOrientacionObjetivo,
				ref vec3MundoDest, ref vecOut2);

			//Cojo el bicho de destino y compruebo lo que me queda
			TVector2 vecPos2 = new TVector2(vec3MundoDest.x, vec3MundoDest.y);
			pSectorAux = pBichoDestino.GetSector().GetMapa().FindSectorCercano(pBichoDestino.GetPos(), vecPos2, pBichoDestino.GetSector());

			bRet = PathTests.TEST_EsLegal(Movilidad, pSectorAux, null/*Solo_si_No_Tengo_Traza_Libre*/,
									 false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/);
		}
		return bRet;
	}

	/// <summary>
	/// Vehicle use. Dispatches on the handling-point type, and types not listed leave 1. A target
	/// without a handling point gives its own origin. On success the target's position and angle
	/// become the reference that HaCambiadoBicho and GestionaRun_NoEncarando compare against.
	/// </summary>
	private int CalcDestino_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && m_bTienePuntoManejo)
		{
			CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();

			// The cabin id is captured before any seat choice, so passengers boarding after this
			// calculation show up as a change.
			GestionHabitaculo();

			// Stored for helpers that take no mobility, such as CalcPuntoDelPerimetro, which test
			// legality and trace with it.
			m_MovilidadUso = Movilidad;

			switch (pPuntoManejo.GetPuntoType())
			{
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE: Ret = GetPuntoCercano_UsoVehiculo(ref pDestPoint, ref ppDestSector, pPuntoManejo); break;
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA: Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector); break;
				// The destination is the target itself with a required facing: the handling
				// point's facing angle added to the target's current angle.
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
					Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector);
					//Calcular que será el angulo respecto del mundo a partir del angulo del bicho a maneja y del punto de manejo
					//ANGULO RELATIVO* + DIREC ACTUAL
					m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), m_pBichoAManejar.GetAngulo());
					pDestAngulo.CopyFrom(m_angDestino);
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
					Ret = GetPuntoZodiac_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					Ret = GetPuntoPreconfigurado_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					Ret = GetPuntoPreconfigurado_Habitaculo_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
					Ret = GetPuntoPreconfigurado_Ascensor_UsoVehiculo(ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION:
					Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo); 
					break;
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO:
					Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false); break;
				default:
					break;
			}
		}
		else
		{
			//Cogemos el bicho mismo y ya está.
			Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector);
		}
		//---
		if (Ret == 0)
		{
			// The reference snapshot is written only on success, so a failed calculation keeps the
			// previous reference.
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Only the PRECONFIGURADO type is handled, and any other handling-point type fails with 1. A
	/// target without a handling point gives its own origin.
	/// </summary>
	private int CalcDestino_UsoForzarCajaFuerte(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && m_bTienePuntoManejo)
		{
			CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();

			GestionHabitaculo();

			m_MovilidadUso = Movilidad;

			switch (pPuntoManejo.GetPuntoType())
			{
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					Ret = GetPuntoPreconfigurado_UsoForzarCajaFuerte(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
			}
		}
		else
		{
			//Cogemos el bicho mismo si no tiene punto de manejo
			Ret = GetPuntoBichoAManejar_UsoForzarCajaFuerte(ref pDestPoint, ref ppDestSector);
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Only cabin-preset handling points are handled. There is no fallback branch, so a target
	/// without a handling point fails with 1.
	/// </summary>
	private int CalcDestino_UsoArmaEstatica(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && m_bTienePuntoManejo)
		{
			CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();

			GestionHabitaculo();

			m_MovilidadUso = Movilidad;

			switch (pPuntoManejo.GetPuntoType())
			{
				case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					Ret = GetPuntoPreconfigurado_Habitaculo_UsoArmaEstatica(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
					break;
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Approach use. When the target sits in a cabin that always contains its occupants, the cabin
	/// becomes m_pPadre_AccesoPadre and later steps aim at it through
	/// GetBichoAManejarPadreSinoHijo. Without a handling point, occupants are reached through the
	/// cabin entry, with the perimeter as fallback. Otherwise the handling-point type selects
	/// origin, perimeter, automatic ladder or raised perimeter. On failure the parent is cleared.
	/// </summary>
	private int CalcDestino_UsoAproximar(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		CPuntoManejo pPuntoManejo;
		CHabitaculo pHabitaculo = (m_pBichoAManejar != null && m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() != null)
						? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;
		// The parent is chosen before the IsOk check, but a not-ready object leaves Ret at 1, and
		// the failure branch at the end clears it again.
		m_pPadre_AccesoPadre = (pHabitaculo != null && pHabitaculo.SiempreContieneASusBichos()) ? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() : null;

		m_bUsadoRecalculaDestPos = false;

		if (IsOk())
		{
			m_MovilidadUso = Movilidad;

			if (!m_bTienePuntoManejo)
			{
				if (m_pPadre_AccesoPadre != null)
				{
					// Occupant inside an always-containing cabin. The cabin-specific entry is
					// tried first, then the perimeter, which now belongs to the cabin because
					// GetBichoAManejarPadreSinoHijo returns it.
					Ret = GetPunto_UsoAproximar_EnHab(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					if (Ret != 0)
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				}
				else
				{
					Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				}
			}
			else
			{
				pPuntoManejo = GetBichoAManejarPadreSinoHijo().GetPuntoManejo();
				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE:
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						break;
					// Floating point: a perimeter point without trace correction whose z is
					// replaced by the target's own z. EsPuntoManejoDeZElevada then stops
					// CalcDestino from snapping it to the floor.
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						if (Ret == 0 && ppDestSector != null)
							pDestPoint.z = GetBichoAManejarPadreSinoHijo().GetPos().z;
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_AUTOMATICA:
						Ret = GetPuntoBichoAManejar_UsoAproximar_EscalaAutomatica(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						//Calcular que será el angulo respecto del mundo a partir del angulo del bicho a maneja y del punto de manejo
						//ANGULO RELATIVO* + DIREC ACTUAL
						m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), GetBichoAManejarPadreSinoHijo().GetAngulo());
						pDestAngulo.CopyFrom(m_angDestino);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCONDITE:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_GANCHO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					// The perimeter point is raised by the handling point's z offset and must
					// still lie in the same 3D sector. Example: floor z 0 with offset 1.2 gives z
					// 1.2, which is accepted only if FindSector3D returns ppDestSector again;
					// another sector or none fails.
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_CON_ALTURA:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (Ret == 0 && ppDestSector != null)
						{
							pDestPoint.z += pPuntoManejo.GetOffsetZ();
							TSector pSectorAux = ppDestSector.GetMapa().FindSector3D(pDestPoint);
							if (pSectorAux == null || pSectorAux != ppDestSector)
							{
								Ret = 1;
							}
							else
							{
								ppDestSector = pSectorAux;
							}
						}
						break;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			// Snapshot of the creature actually aimed at, which is the containing cabin when a
			// parent is set.
			m_vec3UltimaPosBicho = GetBichoAManejarPadreSinoHijo().GetPos();
			m_angUltimoAnguloBicho = GetBichoAManejarPadreSinoHijo().GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		else
		{
			m_pPadre_AccesoPadre = null;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Door targets only. The door's info supplies the forcing position and sector, and the handler
	/// faces the door's angle plus 180 degrees. A non-door target or missing door info gives 1.
	/// </summary>
	private int CalcDestino_UsoForzarPuerta(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		//Solo bicho puerta
		if (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_PUERTA)
		{
			m_MovilidadUso = Movilidad;
			TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoAManejar.GetInfoEspecial();

			if (pInfoPuerta != null)
			{
				Ret = 0;
				TDescriptorPosicion descTemp = pInfoPuerta.GetDescPosPosicionParaForzar();
				pDestPoint = descTemp.Posicion;
				ppDestSector = descTemp.pSector;
				pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
			}
		}
		//--
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// The parent is cleared first and set again only when access goes through a containing cabin.
	/// Inside such a cabin, the target's passenger entry spot is used; otherwise the target is
	/// reached directly as a free creature.
	/// </summary>
	private int CalcDestino_UsoDegollar(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		m_pPadre_AccesoPadre = null; //Reseteo el bicho-hab-padre
		int Ret = 1;

		CHabitaculo pHabitaculo = (m_pBichoAManejar != null && m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() != null) ? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;

		//Reseteamos/Precalculamos
		m_bUsadoRecalculaDestPos = false;
		bool bTienePunMan = (pHabitaculo != null) && (pHabitaculo.SiempreContieneASusBichos());

		if (IsOk())
		{
			if (bTienePunMan)
			{
				// The target must be a registered passenger of that cabin. Otherwise 1 is returned
				// and no parent is kept.
				TPasajero pPasajero = pHabitaculo.GetPasajero(m_pBichoAManejar);
				if (pPasajero != null)
				{
					Ret = CalcDestino_UsoDegollar_AccesoPadre(pPasajero, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					if (Ret == 0) m_pPadre_AccesoPadre = m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta();
				}
			}
			else
			{
				//Calculamos Punto de acceso para el BichoAManejar
				Ret = CalcDestino_UsoDegollar_AccesoHijo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}

		return Ret;
	}
	/// <summary>
	/// Free-standing target. Without a handling point the perimeter is used. With one, only the
	/// three simple types are handled, and any other type leaves 1.
	/// </summary>
	private int CalcDestino_UsoDegollar_AccesoHijo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		m_MovilidadUso = Movilidad;
		if (!m_bTienePuntoManejo)
		{
			Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
		}
		else
		{
			CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
			switch (pPuntoManejo.GetPuntoType())
			{
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE:
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA:
					Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector); break;
				case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
					//Cogemos el bicho mismo y ya está.
					Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
					//ANGULO RELATIVO* + DIREC ACTUAL
					m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), m_pBichoAManejar.GetAngulo());
					pDestAngulo.CopyFrom(m_angDestino);
					break;
			}
		}
		return Ret;
	}

	/// <summary>
	/// Uses the passenger's entry descriptor and angle verbatim. A null passenger or a null entry
	/// sector gives 1.
	/// </summary>
	private int CalcDestino_UsoDegollar_AccesoPadre(TPasajero pPasajero, TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		if (pPasajero != null && pPasajero.DescPosEntrada.pSector != null)
		{
			pDestPoint = pPasajero.DescPosEntrada.Posicion;
			ppDestSector = pPasajero.DescPosEntrada.pSector;
			pDestAngulo.CopyFrom(pPasajero.aAnguloEntrada);
			Ret = 0;
		}
		return Ret;
	}

	/// <summary>
	/// Occupant approach. A seat type marked for approach from behind uses the behind-the-cabin
	/// search and falls back to an uncorrected perimeter point. Any other cabin uses the
	/// passenger's entry spot, whose failure is left to the caller's perimeter fallback.
	/// </summary>
	private int GetPunto_UsoAproximar_EnHab(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		bool bEsBichoPorLaEspalda = EsTipoBichoAAbordarPorLaEspalda(m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta());
		if (bEsBichoPorLaEspalda)
		{
			Ret = GetPunto_UsoAproximar_EnHab_PorDetras(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
		}
		else
		{
			Ret = GetPunto_UsoAproximar_EnHab_PorDondeSea(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
		}

		//---
		if (bEsBichoPorLaEspalda && Ret != 0)
			Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
		return Ret;
	}
	/// <summary>
	/// Calcula el punto de acceso al pasajero a partir de su posición de entrada en el habitáculo
	/// </summary>
	private int GetPunto_UsoAproximar_EnHab_PorDondeSea(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		CHabitaculo pHabitaculo = (m_pBichoAManejar != null && m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() != null) ? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;
		bool bHabAContieneSiempreSusBichos = (pHabitaculo != null && pHabitaculo.SiempreContieneASusBichos());

		if (IsOk() && bHabAContieneSiempreSusBichos)
		{
			TPasajero pPasajero = pHabitaculo.GetPasajero(m_pBichoAManejar);
			if (pPasajero != null)
			{
				// Entry spot and angle are copied from the passenger record. A null entry sector
				// turns the result into 1 even though the point was copied.
				pDestPoint = pPasajero.DescPosEntrada.Posicion;
				ppDestSector = pPasajero.DescPosEntrada.pSector;
				pDestAngulo.CopyFrom(pPasajero.aAnguloEntrada);
				Ret = (ppDestSector == null) ? 1 : 0;
			}
		}
		//---
		return Ret;
	}
	/// <summary>
	/// Calcula el punto de acceso por detrás del bicho habitáculo en el que está el bicho a manejar
	/// </summary>
	private int GetPunto_UsoAproximar_EnHab_PorDetras(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		// Takes the exit point of the cabin's volume at local angle 180 degrees with the 0.5
		// argument, converted to world space with the target's position and angle. If that sector
		// is legal for the stored mobility the point is accepted. Otherwise the point is walked
		// out of non-walkable sectors, and the result must lie within 40 units of the target, be
		// legal, and be visible from the target.
		int Ret = 1;
		TAngulo angToBichoManejarDesdeBichoAccesoPorDetras = TAngulo.MakeAnguloGrados(180f), angFinal = TAngulo.c_ZeroAng;
		TAngulo angFinal2 = new TAngulo();
		TAngulo angSalida = new TAngulo();
		float fLambdaFrustumConLaPared;

		TPared pParedAGolpearEnLaCara = null;
		TVector3 vPosAAgarrar = new TVector3();
		TVector3 vOrigenTraza, vDestinoTraza;

		CBicho pHabitaculoDelBicho = m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta();
		CVolColision pVolColisionDelHabitaculo = (pHabitaculoDelBicho != null) ? pHabitaculoDelBicho.GetVolColision() : null;
		if (pVolColisionDelHabitaculo != null)
		{
			//Cogemos el punto de salida del bicho habitaculo
			TAngulo angOut = new TAngulo();
			CVolColision.CalcPuntoSalidaVolColision(pVolColisionDelHabitaculo, angToBichoManejarDesdeBichoAccesoPorDetras, ref vPosAAgarrar, ref angOut, 0.5f);
			//Pasamos la posicion y el angulo a mundo 
			UtilVehiculos.UTV_Local2Mundo(vPosAAgarrar, angFinal, m_pBichoAManejar.GetpPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(), ref pDestPoint, ref angFinal2);
			pDestAngulo.CopyFrom(angFinal2);
			//
			ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());
			if (ppDestSector != null && PathTests.TEST_EsLegal(m_MovilidadUso
											, ppDestSector, null /*Solo_si_No_Tengo_Traza_Libre*/
											, false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/))
			{
				Ret = 0;
			}
			//
			else if (ppDestSector != null)
			{
				angSalida.SetSuma(angToBichoManejarDesdeBichoAccesoPorDetras, m_pBichoAManejar.GetAngulo());
				float fCos, fSin;
				angSalida.SinCos(out fSin, out fCos);

				// Each step moves the point along the exit direction to where it leaves the
				// current sector, crosses the wall into the sector on its other side and pulls the
				// point toward that sector's centroid. A wall with no other sector ends the walk
				// with a null sector.
				while ((ppDestSector != null && !ppDestSector.EsTransitable()))
				{
					fLambdaFrustumConLaPared = m_pBichoAManejar.GetSector().GetMapa().GetLambdaSalidaSector(ppDestSector, pDestPoint, new TVector2(fCos, fSin), ref pParedAGolpearEnLaCara);
					pDestPoint.x += fCos * fLambdaFrustumConLaPared;
					pDestPoint.y += fSin * fLambdaFrustumConLaPared;
					ppDestSector = pParedAGolpearEnLaCara.GetOtroSector();
					if (ppDestSector != null) ppDestSector.TiraHaciaCentroide(ref pDestPoint);
				}
				// Dist2Vector compared with 40·40 = 1600 keeps the walked point no farther than 40
				// units from the target.
				if (ppDestSector != null && GlobalMembers.Dist2Vector(m_pBichoAManejar.GetPos(), pDestPoint) <= 40.0f * 40.0f
				&& PathTests.TEST_EsLegal(m_MovilidadUso, ppDestSector, null/*Solo_si_No_Tengo_Traza_Libre*/,
										   false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/))
				{
					// Line of sight runs from the top of the target's volume to the top of the
					// handler's volume placed at the destination. Only a visible spot succeeds.
					vOrigenTraza = m_pBichoAManejar.GetPos();
					vOrigenTraza.z += m_pBichoAManejar.GetVolColision().GetAltura();
					vDestinoTraza = pDestPoint;
					vDestinoTraza.z += m_pBichoManejador.GetVolColision().GetAltura();
					if (ppDestSector.GetMapa().TraceLineVisible(vOrigenTraza, vDestinoTraza, ppDestSector))
					{
						Ret = 0;
					}
				}
			}
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Pick-up use. Like approach, but aimed at the target itself rather than a parent cabin, with
	/// extra branches for hooks and unrolling ladders whose reachable spot depends on where they
	/// hang or are deployed. Handling-point types not listed leave 1.
	/// </summary>
	private int CalcDestino_UsoCoger(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		m_bUsadoRecalculaDestPos = false;
		if (IsOk())
		{
			m_MovilidadUso = Movilidad;
			if (!m_bTienePuntoManejo)
			{
				Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
			}
			else
			{
				CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE:
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						if (Ret == 0 && ppDestSector != null)
							pDestPoint.z = GetBichoAManejarPadreSinoHijo().GetPos().z;
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						//Calcular que será el angulo respecto del mundo a partir del angulo del bicho a maneja y del punto de manejo
						//ANGULO RELATIVO* + DIREC ACTUAL
						m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), m_pBichoAManejar.GetAngulo());
						pDestAngulo.CopyFrom(m_angDestino);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_GANCHO:
						// Hook. A hook hanging from a window is picked up from the window's
						// sibling creature, facing that sibling's angle plus 180 degrees. A hook
						// hanging elsewhere asks the world for an access point, and a hook not
						// hanging is reached at its perimeter. Missing hook or window info leaves
						// 1.
						TInfoGancho pInfoGancho = (
							(m_pBichoAManejar != null) && (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_GANCHO)
						) ? (TInfoGancho)m_pBichoAManejar.GetInfoEspecial() : null;
						if (pInfoGancho == null)
						{
							break;
						}
						if (pInfoGancho.EstaColgado())
						{
							if (pInfoGancho.EstaColgadoAVentana())
							{
								//Obtenemos las coordenadas del bicho gancho situado en la ventana
								TInfoVentana pInfoVentana = null;
								if (pInfoGancho.GetVentanaALaQueEstaColgado() != null)
								{
									pInfoVentana = (TInfoVentana)pInfoGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial();
								}
								if (pInfoVentana == null)
								{
									break;
								}
								pDestPoint = pInfoVentana.GetHermano().GetPos();
								ppDestSector = pInfoVentana.GetHermano().GetSector();
								pDestAngulo.SetSuma(pInfoVentana.GetHermano().GetAngulo(), TAngulo.c_180_Ang);
								Ret = 0;
								break;
							}
							Ret = Globals.g_pMundo.CalculaPuntoAccesoParaRecogerGancho(m_pBichoAManejar, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							break;
						}
						else
						{
							Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							break;
						}
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE:
						// Ladder: only deployable ladders are handled. When deployed from a
						// window, the window computes the handler's start spot; when deployed
						// elsewhere, the world supplies the access point; when not deployed, the
						// perimeter is used.
						TInfoEscala pInfoEscala = (m_pBichoAManejar != null && (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)) ? (TInfoEscala)m_pBichoAManejar.GetInfoEspecial() : null;
						if (pInfoEscala != null && pInfoEscala.EsDesplegable())
						{
							if (pInfoEscala.EstaDesplegada())
							{
								if (pInfoEscala.EstaDesplegadaDesdeVentana())
								{
									//Cogemos la posicion como el inicio del personaje
									//obtenemos las coordenadas del bicho ventana por via indirecta
									TInfoVentana pInfoVentana = null;
									if (pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada() != null)
									{
										pInfoVentana = (TInfoVentana)pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada().GetInfoEspecial();
									}
									if (pInfoVentana != null)
									{
										pInfoVentana.CalcPuntoInicioAEscala(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
										Ret = 0;
									}
								}
								else
								{
									Ret = Globals.g_pMundo.CalculaPuntoAccesoParaEnrollarEscala(m_pBichoAManejar, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
								}
							}
							else
							{
								Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							}
						}
						break;
					default:
						break;

				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Window uses share one pattern. The target's window info computes the start spot for this
	/// handler, and success needs a VENTANA handling point and a non-null sector.
	/// </summary>
	private int CalcDestino_UsoSaltarPorVentana(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && (pInfoVentana != null))
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				//Cogemos la posicion y angulo real del hermano (ventana de la calle)
				pInfoVentana.CalcPuntoInicioSaltoACalle(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				if (ppDestSector != null)
				{
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same as CalcDestino_UsoSaltarPorVentana but gated on TieneCanalon, with
	/// CalcPuntoInicioACanalon providing the spot.
	/// </summary>
	private int CalcDestino_UsoSaltarPorVentanaACanalon(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && pInfoVentana != null && pInfoVentana.TieneCanalon())
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				//Cogemos la posicion y angulo real del hermano (ventana de la calle)
				pInfoVentana.CalcPuntoInicioACanalon(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				if (ppDestSector != null)
				{
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same pattern, gated on TieneCable, with CalcPuntoInicioACable providing the spot.
	/// </summary>
	private int CalcDestino_UsoSaltarPorVentanaACable(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && pInfoVentana != null && pInfoVentana.TieneCable())
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				//Cogemos la posicion y angulo real del hermano (ventana de la calle)
				pInfoVentana.CalcPuntoInicioACable(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				if (ppDestSector != null)
				{
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same pattern, gated on TieneEscalaDesenrollable, with CalcPuntoInicioAEscala providing the
	/// spot.
	/// </summary>
	private int CalcDestino_UsoSaltarPorVentanaAEscala(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && pInfoVentana != null && pInfoVentana.TieneEscalaDesenrollable())
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				//Cogemos la posicion y angulo real del hermano (ventana de la calle)
				pInfoVentana.CalcPuntoInicioAEscala(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				if (ppDestSector != null)
				{
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// The hook is found through the window's sibling and that sibling's GetGancho, and only its
	/// info's presence is checked. The start spot itself comes from the target's own window info.
	/// </summary>
	private int CalcDestino_UsoSaltarPorVentanaAGancho(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();
		TInfoVentana pInfoVentanaHermano = (pInfoVentana != null) ? (TInfoVentana)pInfoVentana.GetHermano().GetInfoEspecial() : null;
		TInfoGancho pInfoGancho = (pInfoVentanaHermano != null) ? (TInfoGancho)pInfoVentanaHermano.GetGancho().GetInfoEspecial() : null;

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && pInfoGancho != null)
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				//Cogemos la posicion y angulo real del hermano (ventana de la calle)
				pInfoVentana.CalcPuntoInicioAGancho(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				if (ppDestSector != null)
				{
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Start spot and sector come from the window's stored descriptor, and the handler faces the
	/// window's angle plus 180 degrees. A null sector gives 1.
	/// </summary>
	private int CalcDestino_UsoDesenrollarEscala(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && pInfoVentana != null)
		{
			CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
			if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
			{
				pDestPoint = pInfoVentana.GetDescPosInicioDesenrollarEscala().Posicion;
				ppDestSector = pInfoVentana.GetDescPosInicioDesenrollarEscala().pSector;
				if (ppDestSector != null)
				{
					pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same as CalcDestino_UsoDesenrollarEscala but gated on PuedeColgarGancho and using the
	/// hook-hanging descriptor, with no handling-point type check.
	/// </summary>
	private int CalcDestino_UsoColgarGancho(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = false;

		if (IsOk() && (pInfoVentana != null) && pInfoVentana.PuedeColgarGancho())
		{
			pDestPoint = pInfoVentana.GetDescPosInicioColgarGancho().Posicion;
			ppDestSector = pInfoVentana.GetDescPosInicioColgarGancho().pSector;
			if (ppDestSector != null)
			{
				pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
				Ret = 0;
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			m_bUsadoCalcDestPos = true;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Vehicle recalculation during a route. With bTesteaKeHaKambiado true, nothing is computed
	/// unless HaCambiadoBicho sees a change, and 1 is returned; GestionaRun_NoEncarando then stops
	/// the path tool. On success the reference position and angle are refreshed, while
	/// m_bUsadoCalcDestPos is left as it is.
	/// </summary>
	private int RecalculaDestino_UsoVehiculo(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
		int Ret = 1;

		// Marks the latest destination as a recalculation. CalcDestino_* clears this flag again.
		m_bUsadoRecalculaDestPos = true;

		if (!bTesteaKeHaKambiado || HaCambiadoBicho())
		{
			if (m_bTienePuntoManejo)
			{
				GestionHabitaculo();

				m_MovilidadUso = Movilidad;

				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE: Ret = GetPuntoCercano_UsoVehiculo(ref pDestPoint, ref ppDestSector, pPuntoManejo); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA: Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
						//Cogemos el bicho mismo y ya está.
						Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector);
						//ANGULO RELATIVO* + DIREC ACTUAL
						m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), m_pBichoAManejar.GetAngulo());
						pDestAngulo.CopyFrom(m_angDestino);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC: Ret = GetPuntoZodiac_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO: Ret = GetPuntoPreconfigurado_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO: Ret = GetPuntoPreconfigurado_Habitaculo_UsoVehiculo(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
						Ret = GetPuntoPreconfigurado_Ascensor_UsoVehiculo(ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION: Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo); break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO: Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false); break;
					default:
						break;
				}
			}
			else Ret = GetPuntoBichoAManejar_UsoVehiculo(ref pDestPoint, ref ppDestSector);
		}

		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		return Ret;
	}

	/// <summary>
	/// Same change test and PRECONFIGURADO-only dispatch as CalcDestino_UsoForzarCajaFuerte. A
	/// target without a handling point gives its origin.
	/// </summary>
	private int RecalculaDestino_UsoForzarCajaFuerte(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
		int Ret = 1;

		m_bUsadoRecalculaDestPos = true;

		if (!bTesteaKeHaKambiado || HaCambiadoBicho())
		{
			if (m_bTienePuntoManejo)
			{
				GestionHabitaculo();

				m_MovilidadUso = Movilidad;

				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
						Ret = GetPuntoPreconfigurado_UsoForzarCajaFuerte(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
						break;
				}
			}
			else
				Ret = GetPuntoBichoAManejar_UsoForzarCajaFuerte(ref pDestPoint, ref ppDestSector);
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same change test; only cabin-preset points are handled and there is no fallback, so a target
	/// without a handling point gives 1.
	/// </summary>
	private int RecalculaDestino_UsoArmaEstatica(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
		int Ret = 1;

		m_bUsadoRecalculaDestPos = true;

		if (!bTesteaKeHaKambiado || HaCambiadoBicho())
		{
			if (m_bTienePuntoManejo)
			{
				GestionHabitaculo();

				m_MovilidadUso = Movilidad;

				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
						Ret = GetPuntoPreconfigurado_Habitaculo_UsoArmaEstatica(m_MovilidadUso, ref pDestPoint, ref ppDestSector, ref pDestAngulo, pPuntoManejo);
						break;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same branches as CalcDestino_UsoAproximar, including re-deriving the containing cabin first.
	/// A target that boarded or left a cabin therefore switches between cabin access and direct
	/// access.
	/// </summary>
	private int RecalculaDestino_UsoAproximar(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		CPuntoManejo pPuntoManejo;
		CHabitaculo pHabitaculo = (m_pBichoAManejar != null && m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() != null)
						? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;
		m_pPadre_AccesoPadre = (pHabitaculo != null && pHabitaculo.SiempreContieneASusBichos()) ? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() : null;

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!m_bTienePuntoManejo)
			{
				if (m_pPadre_AccesoPadre != null)
				{
					Ret = GetPunto_UsoAproximar_EnHab(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					if (Ret != 0)
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				}
				else
				{
					Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
				}
			}
			else
			{
				pPuntoManejo = GetBichoAManejarPadreSinoHijo().GetPuntoManejo();
				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE:
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						if (Ret == 0 && ppDestSector != null) pDestPoint.z = GetBichoAManejarPadreSinoHijo().GetPos().z;
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_AUTOMATICA:
						Ret = GetPuntoBichoAManejar_UsoAproximar_EscalaAutomatica(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						//Calcular que será el angulo respecto del mundo a partir del angulo del bicho a maneja y del punto de manejo
						//ANGULO RELATIVO* + DIREC ACTUAL
						m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), GetBichoAManejarPadreSinoHijo().GetAngulo());
						pDestAngulo.CopyFrom(m_angDestino);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCONDITE:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_GANCHO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_CON_ALTURA:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (Ret == 0 && ppDestSector != null)
						{
							pDestPoint.z += pPuntoManejo.GetOffsetZ();
							TSector pSectorAux = ppDestSector.GetMapa().FindSector3D(pDestPoint);
							if (pSectorAux == null || pSectorAux != ppDestSector)
							{
								Ret = 1;
							}
							else
							{
								ppDestSector = pSectorAux;
							}
						}
						break;
				}
			}
		}
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = GetBichoAManejarPadreSinoHijo().GetPos();
			m_angUltimoAnguloBicho = GetBichoAManejarPadreSinoHijo().GetAngulo();
		}
		else
		{
			m_pPadre_AccesoPadre = null;
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Door recalculation behind the change test, with the same forcing descriptor and the door's
	/// angle plus 180 degrees.
	/// </summary>
	private int RecalculaDestino_UsoForzarPuerta(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;

		if (!bTesteaKeHaKambiado || HaCambiadoBicho())
		{
			//Solo bicho puerta
			if (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_PUERTA)
			{
				TInfoPuerta pInfoPuerta = (TInfoPuerta)m_pBichoAManejar.GetInfoEspecial();
				if (pInfoPuerta != null)
				{
					Ret = 0;
					TDescriptorPosicion descTemp = pInfoPuerta.GetDescPosPosicionParaForzar();
					pDestPoint = descTemp.Posicion;
					ppDestSector = descTemp.pSector;
					pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
				}
			}
		}
		//--
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	private int RecalculaDestino_UsoDegollar(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		// Cleared first so a failed recalculation never keeps the previous cabin.
		m_pPadre_AccesoPadre = null; // Reseteo el bicho-hab-padre
		int Ret = 1;

		CHabitaculo pHabitaculo = (m_pBichoAManejar != null && m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta() != null) ? m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() : null;

		//Reseteamos/Precalculamos
		m_bUsadoRecalculaDestPos = true;
		bool bTienePunMan = (pHabitaculo != null) && (pHabitaculo.SiempreContieneASusBichos());

		if (IsOk())
		{
			if (bTienePunMan)
			{
				TPasajero pPasajero = pHabitaculo.GetPasajero(m_pBichoAManejar);
				if (pPasajero != null)
				{
					Ret = CalcDestino_UsoDegollar_AccesoPadre(pPasajero, Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					if (Ret == 0) m_pPadre_AccesoPadre = m_pBichoAManejar.GetBichoHabitaculoEnElQueEsta();
				}
			}
			else
			{
				Ret = CalcDestino_UsoDegollar_AccesoHijo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		return Ret;
	}

	/// <summary>
	/// Same branches as CalcDestino_UsoCoger, including the hook and ladder cases. On success only
	/// the position and angle snapshot is refreshed.
	/// </summary>
	private int RecalculaDestino_UsoCoger(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!m_bTienePuntoManejo)
			{
				Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
			}
			else
			{
				CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
				switch (pPuntoManejo.GetPuntoType())
				{
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE:
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA:
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO:
						//Cogemos el bicho mismo y ya está.
						Ret = GetPuntoBichoAManejar_UsoAproximar(ref pDestPoint, ref ppDestSector);
						//ANGULO RELATIVO* + DIREC ACTUAL
						m_angDestino.SetSuma(pPuntoManejo.GetAnguloEncaramiento(), m_pBichoAManejar.GetAngulo());
						pDestAngulo.CopyFrom(m_angDestino);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO:
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ASCENSOR:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_APROXIMACION_A_PELO:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo, false);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC:
						Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						break;
					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_GANCHO:
						TInfoGancho pInfoGancho = (
							(m_pBichoAManejar != null) && (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_GANCHO)
						) ? (TInfoGancho)m_pBichoAManejar.GetInfoEspecial() : null;
						if (pInfoGancho == null)
						{
							break;
						}
						if (pInfoGancho.EstaColgado())
						{
							if (pInfoGancho.EstaColgadoAVentana())
							{
								//Obtenemos las coordenadas del bicho gancho situado en la ventana
								TInfoVentana pInfoVentana = null;
								if (pInfoGancho.GetVentanaALaQueEstaColgado() != null)
								{
									pInfoVentana = (TInfoVentana)pInfoGancho.GetVentanaALaQueEstaColgado().GetInfoEspecial();
								}
								if (pInfoVentana == null)
								{
									break;
								}
								pDestPoint = pInfoVentana.GetHermano().GetPos();
								ppDestSector = pInfoVentana.GetHermano().GetSector();
								pDestAngulo.SetSuma(pInfoVentana.GetHermano().GetAngulo(), TAngulo.c_180_Ang);
								Ret = 0;
								break;
							}
							Ret = Globals.g_pMundo.CalculaPuntoAccesoParaRecogerGancho(m_pBichoAManejar, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							break;
						}
						else
						{
							Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							break;
						}

					case CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_DESENROLLABLE:
						TInfoEscala pInfoEscala = (m_pBichoAManejar != null && (m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || m_pBichoAManejar.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)) ? (TInfoEscala)m_pBichoAManejar.GetInfoEspecial() : null;
						if (pInfoEscala != null && pInfoEscala.EsDesplegable())
						{
							if (pInfoEscala.EstaDesplegada())
							{
								if (pInfoEscala.EstaDesplegadaDesdeVentana())
								{
									//Cogemos la posicion como el inicio del personaje
									//obtenemos las coordenadas del bicho ventana por via indirecta
									TInfoVentana pInfoVentana = null;
									if (pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada() != null)
									{
										pInfoVentana = (TInfoVentana)pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada().GetInfoEspecial();
									}
									if (pInfoVentana != null)
									{
										pInfoVentana.CalcPuntoInicioAEscala(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
										Ret = 0;
									}
								}
								else
								{
									Ret = Globals.g_pMundo.CalculaPuntoAccesoParaEnrollarEscala(m_pBichoAManejar, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
								}
							}
							else
							{
								Ret = CalcPuntoDelPerimetro(ref pDestPoint, ref ppDestSector, ref pDestAngulo);
							}
						}
						break;
					default:
						break;

				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Window recalculation. The window info is checked before the change test, so without it the
	/// result is 1 whatever changed.
	/// </summary>
	private int RecalculaDestino_UsoSaltarPorVentana(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk() && (pInfoVentana != null))
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
				if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
				{
					//Cogemos la posicion y angulo real del hermano (ventana de la calle)
					pInfoVentana.CalcPuntoInicioSaltoACalle(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					if (ppDestSector != null)
					{
						Ret = 0;
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Here the change test runs before the window and TieneCanalon checks; a failure of either
	/// gives 1.
	/// </summary>
	private int RecalculaDestino_UsoSaltarPorVentanaACanalon(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				if ((pInfoVentana != null) && pInfoVentana.TieneCanalon())
				{
					CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
					if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
					{
						//Cogemos la posicion y angulo real del hermano (ventana de la calle)
						pInfoVentana.CalcPuntoInicioACanalon(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (ppDestSector != null)
						{
							Ret = 0;
						}
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same order as the previous method, with TieneCable as the gate.
	/// </summary>
	private int RecalculaDestino_UsoSaltarPorVentanaACable(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				if ((pInfoVentana != null) && pInfoVentana.TieneCable())
				{
					CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
					if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
					{
						//Cogemos la posicion y angulo real del hermano (ventana de la calle)
						pInfoVentana.CalcPuntoInicioACable(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (ppDestSector != null)
						{
							Ret = 0;
						}
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same order as the previous methods, with TieneEscalaDesenrollable as the gate.
	/// </summary>
	private int RecalculaDestino_UsoSaltarPorVentanaAEscala(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				if ((pInfoVentana != null) && pInfoVentana.TieneEscalaDesenrollable())
				{
					CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
					if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
					{
						//Cogemos la posicion y angulo real del hermano (ventana de la calle)
						pInfoVentana.CalcPuntoInicioAEscala(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (ppDestSector != null)
						{
							Ret = 0;
						}
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// The hook is found through the window's sibling before the change test, and the start spot
	/// comes from the target's window info.
	/// </summary>
	private int RecalculaDestino_UsoSaltarPorVentanaAGancho(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();
		TInfoVentana pInfoVentanaHermano = (pInfoVentana != null) ? (TInfoVentana)pInfoVentana.GetHermano().GetInfoEspecial() : null;
		TInfoGancho pInfoGancho = (pInfoVentanaHermano != null) ? (TInfoGancho)pInfoVentanaHermano.GetGancho().GetInfoEspecial() : null;

		m_bUsadoRecalculaDestPos = true;

		if (IsOk())
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				if (pInfoGancho != null)
				{
					CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
					if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
					{
						//Cogemos la posicion y angulo real del hermano (ventana de la calle)
						pInfoVentana.CalcPuntoInicioAGancho(m_pBichoManejador, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
						if (ppDestSector != null)
						{
							Ret = 0;
						}
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Same descriptor and opposite facing as CalcDestino_UsoDesenrollarEscala, recomputed only
	/// when the change test passes.
	/// </summary>
	private int RecalculaDestino_UsoDesenrollarEscala(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk() && pInfoVentana != null)
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				CPuntoManejo.TType ePuntoManejoTipo = m_pBichoAManejar.GetPuntoManejo().GetPuntoType();
				if (ePuntoManejoTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_VENTANA)
				{
					pDestPoint = pInfoVentana.GetDescPosInicioDesenrollarEscala().Posicion;
					ppDestSector = pInfoVentana.GetDescPosInicioDesenrollarEscala().pSector;
					if (ppDestSector != null)
					{
						pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
						Ret = 0;
					}
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Gated on PuedeColgarGancho before the change test, then the same hook-hanging descriptor and
	/// opposite facing.
	/// </summary>
	private int RecalculaDestino_UsoColgarGancho(TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado)
	{
		int Ret = 1;
		TInfoVentana pInfoVentana = (TInfoVentana)m_pBichoAManejar.GetInfoEspecial();

		m_bUsadoRecalculaDestPos = true;

		if (IsOk() && (pInfoVentana != null) && pInfoVentana.PuedeColgarGancho())
		{
			if (!bTesteaKeHaKambiado || HaCambiadoBicho())
			{
				pDestPoint = pInfoVentana.GetDescPosInicioColgarGancho().Posicion;
				ppDestSector = pInfoVentana.GetDescPosInicioColgarGancho().pSector;
				if (ppDestSector != null)
				{
					pDestAngulo.SetSuma(m_pBichoAManejar.GetAngulo(), TAngulo.c_180_Ang);
					Ret = 0;
				}
			}
		}
		//---
		if (Ret == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		}
		//---
		return Ret;
	}

	/// <summary>
	/// Finds a reachable point just outside the volume of the target, or of its parent cabin, on
	/// the handler's side. It runs only for elevated handling points or for targets at most 0.5
	/// above their floor. If the target's origin lies outside its own volume, that origin is used
	/// when its sector is legal and free of avoidable objects. Otherwise exit points are tried in
	/// directions fanning out from the handler's bearing.
	/// </summary>
	private int CalcPuntoDelPerimetro(ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAnguloNormal, bool bCorrigePosDestino = true)
	{
		CVolColision pVolBicho = GetBichoAManejarPadreSinoHijo().GetVolColision();
		TVector3 vResultp = new TVector3();
		TVector3 vResult = new TVector3();
		TVector3 pDestPointAux = new TVector3();
		TAngulo angle = new TAngulo();
		int Ret = 1;
		TSector pxxTempSector = null;
		uint uDosIteracciones = 0;

		if (EsPuntoManejoDeZElevada() || (m_pBichoAManejar.GetPos().z - m_pBichoAManejar.GetSector().GetAltura(m_pBichoAManejar.GetPos())) <= 0.5f)
		{
			TAngulo angTemp = new TAngulo();
			UtilVehiculos.UTV_Mundo2Local(m_pBichoManejador.GetPos(), TAngulo.c_ZeroAng,
				GetBichoAManejarPadreSinoHijo().GetPos(), GetBichoAManejarPadreSinoHijo().GetSector(), GetBichoAManejarPadreSinoHijo().GetAngulo(),
				ref vResultp/*pPosResultado*/, ref angTemp);
			//Si el BichoManejador está justo en el centro del BichoAManejar
			//no hay dirección desde la que calcular el punto del perimetro:
			//tomamos la posición del propio bicho.
			if (vResultp.x == 0.0f && vResultp.y == 0.0f && vResultp.z == 0.0f)
			{
				pDestPoint = GetBichoAManejarPadreSinoHijo().GetPos();
				ppDestSector = GetBichoAManejarPadreSinoHijo().GetSector();
				pDestAnguloNormal = GetBichoAManejarPadreSinoHijo().GetAngulo();
				Ret = 0;
			}
			else if (!CVolColision.SiIntersecaPuntualConVolumen(GetBichoAManejarPadreSinoHijo().GetPos(), pVolBicho, GetBichoAManejarPadreSinoHijo().GetPos(), GetBichoAManejarPadreSinoHijo().GetAngulo()))
			{
				if (
					PathTests.TEST_EsLegal(m_MovilidadUso
							, GetBichoAManejarPadreSinoHijo().GetSector(), null /*Solo_si_No_Tengo_Traza_Libre*/, false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/)
					&& GetBichoAManejarPadreSinoHijo().GetSector().CalcAlgoEsquivableContenedorDePunto(GetBichoAManejarPadreSinoHijo().GetpPos()) == null
					)
				{
					pDestPoint = GetBichoAManejarPadreSinoHijo().GetPos();
					ppDestSector = GetBichoAManejarPadreSinoHijo().GetSector();
					pDestAnguloNormal = GetBichoAManejarPadreSinoHijo().GetAngulo();
					Ret = 0;
				}
			}
			else
			{
				// Sweep order is the handler's bearing, then +1°, −1°, +2°, −2° and so on. The
				// sign flips on every try and the offset grows by 1° after every second try.
				// Counting +180° and −180°, that is at most 361 tries.
				bool bRotarEnSentidoPositivo = true;
				bool bObtenerAlgunPunto = true;
				TAngulo angLocalCap = TAngulo.MakeAnguloGrados(1);
				TAngulo angLocal = new TAngulo(), angLocalGlob = new TAngulo(), angLocalNonRT = new TAngulo();

				angLocal.Set(angLocalCap);

				angLocalNonRT.SetFromVector(vResultp.x, vResultp.y);

				angLocalGlob.Set(angLocalNonRT);

				// This creature is both the trace origin and the creature the trace ignores, so
				// its own volume does not block the path to its perimeter.
				CBicho pBichoCrashIndex = GetBichoAManejarPadreSinoHijo();

				while (bObtenerAlgunPunto)
				{
					// Exit point of the volume in the current local direction with the 0.01
					// argument, together with the angle there. Both go to world space, and the
					// angle becomes pDestAnguloNormal.
					CVolColision.CalcPuntoSalidaVolColision(pVolBicho, angLocalGlob, ref vResult, ref angle, 0.01f);

					UtilVehiculos.UTV_Local2Mundo(vResult, angle,
						GetBichoAManejarPadreSinoHijo().GetPos(), GetBichoAManejarPadreSinoHijo().GetSector(), GetBichoAManejarPadreSinoHijo().GetAngulo(),
						ref pDestPoint/*pPosResultado*/,
						ref pDestAnguloNormal/*pPosResultado*/);

					// With correction, a move is traced from the target toward the exit point. A
					// blocked trace's end point is used if its sector is legal and free of
					// avoidable objects there. A clear trace keeps the exit point with the sector
					// the trace reported.
					if (bCorrigePosDestino)
					{
						if (!pBichoCrashIndex.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(pBichoCrashIndex.GetPos(), pDestPoint,
																pBichoCrashIndex.GetSector(),
																m_MovilidadUso,
																ref pxxTempSector, ref pDestPointAux,
																null, //pExtraFlags
																pBichoCrashIndex
																)
							)
						{
							if (PathTests.TEST_EsLegal(m_MovilidadUso
								, pxxTempSector, null /*Solo_si_No_Tengo_Traza_Libre*/, false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/)
								&& pxxTempSector.CalcAlgoEsquivableContenedorDePunto(pDestPointAux) == null
								)
							{
								pDestPoint = pDestPointAux;
								ppDestSector = pxxTempSector;
								bObtenerAlgunPunto = false;
								Ret = 0;
							}
						}
						else
						{
							if (PathTests.TEST_EsLegal(m_MovilidadUso
								, pxxTempSector, null /*Solo_si_No_Tengo_Traza_Libre*/, false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/)
								&& pxxTempSector.CalcAlgoEsquivableContenedorDePunto(pDestPoint) == null
								)
							{
								ppDestSector = pxxTempSector;
								bObtenerAlgunPunto = false;
								Ret = 0;
							}
						}
					}
					else
					{
						// Without correction, the exit point is kept and only its nearest sector
						// is tested. That sector is searched from the target itself, not from the
						// parent.
						pxxTempSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());

						if (
							PathTests.TEST_EsLegal(m_MovilidadUso
								, pxxTempSector, null /*Solo_si_No_Tengo_Traza_Libre*/, false/*bSoloCalcSectorParaSensor*/, false/*bUsarDistinta3DMovil*/)
							&& pxxTempSector.CalcAlgoEsquivableContenedorDePunto(pDestPoint) == null
							)
						{
							ppDestSector = pxxTempSector;
							bObtenerAlgunPunto = false;
							Ret = 0;
						}
					}

					if (bObtenerAlgunPunto)
					{
						uDosIteracciones += 1;
						// The sweep stops once the offset passes 180°, by which point both sides
						// have been covered. Ret then stays 1.
						if (angLocal.EsIgual(TAngulo.c_180_Ang) || angLocal.EsMenorQue(TAngulo.c_180_Ang))
						{
							if (bRotarEnSentidoPositivo)
								angLocalGlob.SetSuma(angLocalNonRT, angLocal);
							else
								angLocalGlob.SetResta(angLocalNonRT, angLocal);

							bRotarEnSentidoPositivo = !bRotarEnSentidoPositivo;
							if ((uDosIteracciones & 1) == 0) angLocal.SetSuma(angLocal, angLocalCap);
						}
						else
						{
							bObtenerAlgunPunto = false;
						}
					}
				}
			}
		}
		return Ret;
	}

	/// <summary>
	/// CON_ALTURA and FLOTANTE_AGUA points keep their computed z. CalcDestino and RecalculaDestino
	/// skip the floor snap for them, CalcPuntoDelPerimetro skips its floor-distance check, and
	/// GestionaRun_NoEncarando does not treat their height off the floor as a trigger. It always
	/// reads the target's handling point, never the parent's.
	/// </summary>
	private bool EsPuntoManejoDeZElevada()
	{
		bool bRetVal = false;
		CPuntoManejo pPuntoManejoDelBichoAManejar = m_pBichoAManejar.GetPuntoManejo();
		if (pPuntoManejoDelBichoAManejar != null)
		{
			CPuntoManejo.TType uEstilo = pPuntoManejoDelBichoAManejar.GetPuntoType();
			if (uEstilo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_CON_ALTURA || uEstilo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA)
			{
				bRetVal = true;
			}
		}
		return bRetVal;
	}

	/// <summary>
	/// Only ESCONDITE points use adaptive recalculation. It relaunches in a straight line whenever
	/// the handler changes sector within the point's approach distance.
	/// </summary>
	private bool EsPuntoManejoPoliticaRecalculoAdaptativo(CPuntoManejo pPuntoManejo)
	{
		bool bRetVal = false;
		if (pPuntoManejo != null)
		{
			CPuntoManejo.TType uEstilo = pPuntoManejo.GetPuntoType();
			if (uEstilo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCONDITE)
			{
				bRetVal = true;
			}
		}
		return bRetVal;
	}

	/// <summary>
	/// Polls the turn started by Gira. While it runs the request stays alive, success completes it,
	/// and failure returns false so Run marks FALLADO. Motor states not listed also return false.
	/// </summary>
	private bool GestionaRun_Encarando()
	{
		bool bRet = false;

		switch (m_pBichoManejador.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_EJECUTANDO: bRet = true; break;

			case CMotor.TEstado.ST_CUMPLIDO:
				m_bEncarando = false;
				bRet = true;
				m_Estado = TEstado.CUMPLIDO;
				break;

			case CMotor.TEstado.ST_FALLADO:
				bRet = false;
				m_bEncarando = false;
				break;
		}
		return bRet;
	}

	/// <summary>
	/// Decides each tick whether the route still fits the target. It takes snapshots of arrival,
	/// path tool end or failure, handler and target sector changes, target movement, a height-only
	/// change and the target being off its floor. It then applies the adaptive relaunch, the last
	/// recalculation on arrival, a recalculation with relaunch, or keeps going. A target without a
	/// sector fails the request.
	/// </summary>
	private bool GestionaRun_NoEncarando()
	{
		bool bLLegado, bFollowoerAcabado, bFollowerFallado, bSectorManejadorCambiado, bPosBichoCambiada, bPadreMovido, bSoloCambiaAltura;
		bool bHabituculoCambiao;
		bool bAux = false;
		TVector3 pPosResultado = new TVector3();
		TSector ppDestSector = null;
		CPuntoManejo pPuntoManejo = ((m_pBichoAManejar != null)) ? m_pBichoAManejar.GetPuntoManejo() : null;

		bSectorManejadorCambiado = (m_pSectorDelBichoManejador != m_pBichoManejador.GetSector());
		// Braking suppresses arrival detection, so a braked request ends only through the path
		// tool's own completion.
		bLLegado = !m_bFrenando && HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey);
		bFollowoerAcabado = (m_pPathTool_Modo_SuperEasy_OkDokey.GetEstado() == TPathFollowerEstado.PFOL_CUMPLIDO);
		bFollowerFallado = (m_pPathTool_Modo_SuperEasy_OkDokey.GetEstado() == TPathFollowerEstado.PFOL_FALLADO);
		bPosBichoCambiada = (m_pSectorDelBichoAManejar != m_pBichoAManejar.GetSector());
		// Exact comparisons of the target against the last snapshot: any change of x, y, z or
		// angle counts as movement.
		bPadreMovido = (!(m_vec3UltimaPosBicho.x == m_pBichoAManejar.GetPos().x &&
						  m_vec3UltimaPosBicho.y == m_pBichoAManejar.GetPos().y &&
						  m_angUltimoAnguloBicho.EsIgual(m_pBichoAManejar.GetAngulo()) &&
						  m_vec3UltimaPosBicho.z == m_pBichoAManejar.GetPos().z));
		// True for a target without an elevated handling point whose z is more than 0.5 from its
		// floor height, for example 0.8 above it. It is used only to clear
		// m_bLanzadoUltimoRecalcula.
		bHabituculoCambiao = (!EsPuntoManejoDeZElevada())
							 && (m_pBichoAManejar.GetSector() != null)
							 && (Math.Abs(m_pBichoAManejar.GetPos().z - m_pBichoAManejar.GetSector().GetAltura(m_pBichoAManejar.GetPos())) > 0.5f);
		// Height-only change: x, y and angle match the snapshot but z differs. Such a change is
		// relaunched with a full path (Mueve) rather than a straight line.
		bSoloCambiaAltura = (m_vec3UltimaPosBicho.x == m_pBichoAManejar.GetPos().x &&
						m_vec3UltimaPosBicho.y == m_pBichoAManejar.GetPos().y &&
						m_angUltimoAnguloBicho.EsIgual(m_pBichoAManejar.GetAngulo()) &&
						m_vec3UltimaPosBicho.z != m_pBichoAManejar.GetPos().z);

		if (m_pBichoAManejar.GetSector() != null)
		{
			// The adaptive branch needs a handler sector change, an ESCONDITE point, and the
			// handler within the point's approach distance, both sides in the Dist2 measure. A
			// null handling point fails the second test before GetDist2AcercamientoAdaptativo is
			// reached.
			if (bSectorManejadorCambiado && EsPuntoManejoPoliticaRecalculoAdaptativo(pPuntoManejo) && (GlobalMembers.Dist2Vector(m_pBichoAManejar.GetPos(), m_pBichoManejador.GetPos()) <= pPuntoManejo.GetDist2AcercamientoAdaptativo()))
			{
				bAux = RecalculoRutaPorAcercamientoAdaptativo();
			}
			else if ((bLLegado || bFollowoerAcabado || bPosBichoCambiada || bPadreMovido) &&
				!m_pPathTool_Modo_SuperEasy_OkDokey.EjecutandoOrdenIninterrumpible())
			{
				if (bPosBichoCambiada)
					m_bLanzadoUltimoRecalcula = false;
				if (bHabituculoCambiao)
					m_bLanzadoUltimoRecalcula = false;

				// The first arrival triggers one more recalculation and relaunch toward the fresh
				// point. A second arrival, with no target sector change or lift in between,
				// completes the request.
				if (bLLegado)
				{
					if (!m_bLanzadoUltimoRecalcula)
					{
						m_bLanzadoUltimoRecalcula = true;
						//Recalculamos el punto una última vez
						bAux = RecalculaRutaMismoSectorQueDestino();
						if (!bAux) { m_pPathTool_Modo_SuperEasy_OkDokey.Para(); }
					}
					else
					{
						m_Estado = TEstado.CUMPLIDO;
						bAux = true;
						m_bFrenando = false;
						// The path tool is stopped unless it already finished, since HaLlegado may
						// report arrival by area before the path ends.
						if (!bFollowoerAcabado) { m_pPathTool_Modo_SuperEasy_OkDokey.Para(); }
					}
				}
				else if (bFollowoerAcabado && m_bFrenando)
				{
					bAux = true;
					m_Estado = TEstado.CUMPLIDO;
				}
				else
				{
					// If the old destination lay inside an avoidable object in its sector and the
					// target moved, the relaunch uses a full path instead of straight-line
					// repositioning.
					bool bPosAntesTargetRelatOvniVar = false;
					TSector pSectorDelTargetAntes = (m_pPathTool_Modo_SuperEasy_OkDokey != null) ? m_pPathTool_Modo_SuperEasy_OkDokey.GetDestSector() : null;
					TVector3 v3PosDelTargetViejo = (m_pPathTool_Modo_SuperEasy_OkDokey != null) ? m_pPathTool_Modo_SuperEasy_OkDokey.GetDestPos() : TVector3.Zero;
					if (bPadreMovido && pSectorDelTargetAntes != null)
					{
						bPosAntesTargetRelatOvniVar = (pSectorDelTargetAntes.CalcAlgoEsquivableContenedorDePunto(v3PosDelTargetViejo) != null);
					}
					TAngulo angDestino = new TAngulo();
					// Recalculation with the change test. A result of 1 means nothing changed or
					// no point was found; the route is stopped and bAux stays false.
					if (RecalculaDestino(m_Uso, m_TipoMovilidad, ref pPosResultado, ref ppDestSector, ref angDestino, bTesteaKeHaKambiado: true) == 0)
					{
						if (bPosAntesTargetRelatOvniVar)
						{
							bAux = RelanzaRutaPorLlegadaDePFPeroNoDeUsoPuntoManejo(pPosResultado, ppDestSector);
						}
						else
						{
							// A height-only change relaunches along a full path, and a position or
							// angle change along a straight line. If neither relaunch succeeded, a
							// path tool end or target sector change falls back to a full path;
							// otherwise the request stays alive only if the target moved.
							if (bSoloCambiaAltura)
							{
								bAux = RelanzaRutaPorCambioDePosOAngulo(pPosResultado, ppDestSector, false);
							}
							else if (bPadreMovido)
							{
								bAux = RelanzaRutaPorCambioDePosOAngulo(pPosResultado, ppDestSector, true);
							}

							if (!bAux && (bFollowoerAcabado || bPosBichoCambiada))
							{
								bAux = RelanzaRutaPorLlegadaDePFPeroNoDeUsoPuntoManejo(pPosResultado, ppDestSector);
							}
							else if (!bAux)
							{
								bAux = bPadreMovido;
							}
						}
					}
					else
					{
						m_pPathTool_Modo_SuperEasy_OkDokey.Para();
					}
				}

				// After any branch that completed the request, a requested final facing restarts
				// it as EJECUTANDO with a turn.
				if (m_Estado == TEstado.CUMPLIDO && m_bEncararPunto) bAux = GestionaPosibleEncaramientoTrasLlegar();
			}
			else if (!bFollowerFallado)
			{
				bAux = true;
			}
		}
		else
		{
			m_Estado = TEstado.FALLADO;
			bAux = false;
		}

		return bAux;
	}

	/// <summary>
	/// Recomputes without the change test and relaunches in a straight line that does not interrupt
	/// the previous movement if it fails. It returns true whenever the destination was computed,
	/// even if the relaunch failed. It refreshes the handler sector snapshot, so a further sector
	/// change is needed to trigger it again.
	/// </summary>
	private bool RecalculoRutaPorAcercamientoAdaptativo()
	{
		bool bRetVal = false;
		TVector3 pPosResultado = new TVector3();
		TSector ppDestSector = null;
		TAngulo pDestAngulo = new TAngulo();
		if (RecalculaDestino(m_Uso, m_TipoMovilidad, ref pPosResultado, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado: false) == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			int Ret = m_pPathTool_Modo_SuperEasy_OkDokey.MueveEnLineaRecta(
								ppDestSector, pPosResultado,
								m_fSpeed, m_TipoMovilidad,
								m_bCorriendo, m_nFlags,
								m_fSeparacionExtra, m_bMovimientoFluido,
								bInterrumpeMovimientoPrevioSiFalla: false, bEncaramienosIniciales: false
							 );
			if (Ret == 0)
			{
				//Miramos si es que ya hemos llegado
				if (!HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey))
				{
					m_Estado = TEstado.EJECUTANDO;
				}
				else
				{
					m_pPathTool_Modo_SuperEasy_OkDokey.Para();
					m_Estado = TEstado.CUMPLIDO;
				}
			}
			m_pSectorDelBichoManejador = m_pBichoManejador.GetSector();
			bRetVal = true;
		}
		return bRetVal;
	}

	/// <summary>
	/// Final recalculation used on the first arrival. It recomputes unconditionally and relaunches
	/// with a full path. It returns true only when both steps succeed, and only then refreshes the
	/// handler sector snapshot.
	/// </summary>
	private bool RecalculaRutaMismoSectorQueDestino()
	{
		bool bRetVal = false;
		TVector3 pPosResultado = new TVector3();
		TSector ppDestSector = null;
		TAngulo pDestAngulo = new TAngulo();
		if (RecalculaDestino(m_Uso, m_TipoMovilidad, ref pPosResultado, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado: false) == 0)
		{
			m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
			m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
			int Ret = m_pPathTool_Modo_SuperEasy_OkDokey.Mueve(
							ppDestSector, pPosResultado,
							m_fSpeed, m_TipoMovilidad,
							m_bCorriendo, m_nFlags,
							m_fSeparacionExtra, m_bMovimientoFluido);
			if (Ret == 0)
			{
				//Miramos si es que ya hemos llegado
				if (!HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey))
				{
					m_Estado = TEstado.EJECUTANDO;
				}
				else
				{
					m_pPathTool_Modo_SuperEasy_OkDokey.Para();
					m_Estado = TEstado.CUMPLIDO;
				}
				m_pSectorDelBichoManejador = m_pBichoManejador.GetSector();
				bRetVal = true;
			}
		}
		return bRetVal;
	}

	/// <summary>
	/// The target snapshot is updated before the relaunch, so the next tick compares against the
	/// new reference even if the relaunch fails.
	/// </summary>
	private bool RelanzaRutaPorCambioDePosOAngulo(TVector3 pv3DestPos, TSector pDestSector, bool bEnLineaRecta = true)
	{
		bool bRetVal = false;
		m_vec3UltimaPosBicho = m_pBichoAManejar.GetPos();
		m_angUltimoAnguloBicho = m_pBichoAManejar.GetAngulo();
		int Ret;
		if (bEnLineaRecta)
		{
			Ret = m_pPathTool_Modo_SuperEasy_OkDokey.MueveEnLineaRecta(pDestSector, pv3DestPos,
										m_fSpeed, m_TipoMovilidad,
										m_bCorriendo, m_nFlags,
										m_fSeparacionExtra, m_bMovimientoFluido,
										bInterrumpeMovimientoPrevioSiFalla: false, bEncaramienosIniciales: false);

		}
		else
		{
			Ret = m_pPathTool_Modo_SuperEasy_OkDokey.Mueve(pDestSector, pv3DestPos,
										m_fSpeed, m_TipoMovilidad,
										m_bCorriendo, m_nFlags,
										m_fSeparacionExtra, m_bMovimientoFluido);
		}
		if (Ret == 0)
		{
			//Miramos si es que ya hemos llegado
			if (!HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey))
			{
				m_Estado = TEstado.EJECUTANDO;
			}
			else
			{
				m_pPathTool_Modo_SuperEasy_OkDokey.Para();
				m_Estado = TEstado.CUMPLIDO;
			}
			bRetVal = true;
		}
		return bRetVal;
	}

	/// <summary>
	/// Full-path relaunch that refreshes the target sector snapshot, clearing the sector trigger
	/// for the following ticks. The position and angle snapshot is left as it is.
	/// </summary>
	private bool RelanzaRutaPorLlegadaDePFPeroNoDeUsoPuntoManejo(TVector3 pv3DestPos, TSector pDestSector)
	{
		bool bRetVal = false;
		m_pSectorDelBichoAManejar = m_pBichoAManejar.GetSector();
		int Ret = m_pPathTool_Modo_SuperEasy_OkDokey.Mueve(pDestSector, pv3DestPos,
										m_fSpeed, m_TipoMovilidad,
										m_bCorriendo, m_nFlags,
										m_fSeparacionExtra, m_bMovimientoFluido);
		if (Ret == 0)
		{
			//Miramos si es que ya hemos llegado
			if (!HaLlegado(m_pPathTool_Modo_SuperEasy_OkDokey))
			{
				m_Estado = TEstado.EJECUTANDO;
			}
			else
			{
				m_pPathTool_Modo_SuperEasy_OkDokey.Para();
				m_Estado = TEstado.CUMPLIDO;
			}
			bRetVal = true;
		}
		return bRetVal;
	}

	/// <summary>
	/// Same turn start as in VeAPuntoManejo. A failed turn leaves m_Estado at EJECUTANDO and
	/// returns false, and Run then turns the request into FALLADO.
	/// </summary>
	private bool GestionaPosibleEncaramientoTrasLlegar()
	{
		bool bRetVal = true;
		//Encaramos el bicho
		m_pBichoManejador.GetMotor().Gira(m_aFinalAngle);
		m_Estado = TEstado.EJECUTANDO;
		m_bEncarando = true;
		switch (m_pBichoManejador.GetMotor().GetEstado())
		{
			case CMotor.TEstado.ST_CUMPLIDO:
				m_bEncarando = false;
				m_Estado = TEstado.CUMPLIDO;
				break;
			case CMotor.TEstado.ST_FALLADO:
				bRetVal = false;
				m_bEncarando = false;
				break;
		}
		return bRetVal;
	}

	/// <summary>
	/// Recovers the spot a passenger used to board for the given physical state. It finds the
	/// handling point of the passenger's seat and rebuilds its entry position much as
	/// CalcPuntoEntrada does, then snaps z to the floor. It requires a handling point and a cabin
	/// that always contains its occupants, and it registers no seat request. Returns 1 when no seat
	/// matches or no sector is found.
	/// </summary>
	public int CalculaPuntoPorElQueHaEntradoPasajero(TPasajero pPasajero, uint EstFis, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;
		CHabitaculo pHabitaculo = m_pBichoAManejar.GetHabitaculo();
		bool bPuedeConducirBichoAManejar = m_pBichoAManejar.GetHabitaculo().PuedeConducirme(m_pBichoManejador);
		uint uIndexOfPM;
		bool bEncontrado = false;

		TVector3 vOffsetPunto = new TVector3();
		TPuntoManejoStruct pCurrPunto;
		CPuntoManejo pPuntoManejo = m_pBichoAManejar.GetPuntoManejo();
		TAsientoHabitaculo pAsientoDelPM;
		TVectorCyl vOffsetPasajo = new TVectorCyl();
		TAngulo angOutIgnorarAngulo = new TAngulo(), angOut2 = new TAngulo();
		CVolColision pVolColision;

		//Comprobemos, TIENE PUNTOS DE MANEJO??
		if (pPuntoManejo != null && pHabitaculo != null && pHabitaculo.SiempreContieneASusBichos())
		{
			// The loop stops at the first handling point tied to the passenger's seat, so later
			// points for the same seat are ignored.
			for (uIndexOfPM = 0; !bEncontrado && (uIndexOfPM < pPuntoManejo.GetNumPuntosManejo()); uIndexOfPM++)
			{
				pCurrPunto = pPuntoManejo.GetPuntoManejo(uIndexOfPM);
				bEncontrado = (pCurrPunto.uAsientoAsociado == pPasajero.pAsiento.uIndiceAsiento);

				if (bEncontrado)
				{
					pAsientoDelPM = pHabitaculo.GetAsiento(pCurrPunto.uAsientoAsociado);
					if ((pAsientoDelPM != null) &&
						(pAsientoDelPM.arraySecEntrar[((int)EstFis)].bSec) &&
						m_pBichoManejador.Anim_TieneSecuencia(pAsientoDelPM.arraySecEntrar[((int)EstFis)].uNumSec)
						)
					{
						m_pBichoManejador.GetAnimador().GetPosRelGenSecuencia(pAsientoDelPM.arraySecEntrar[((int)EstFis)].uNumSec, ref vOffsetPasajo);
						TAngulo angAux = m_pBichoManejador.GetAnimador().GetAngGenSecuencia(pAsientoDelPM.arraySecEntrar[((int)EstFis)].uNumSec);

						GlobalMembers.AddVector(ref pDestPoint, m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetAngulo(), vOffsetPasajo/*dif*/);
						pDestAngulo.SetSuma(angAux/*nAngulo*/, m_pBichoAManejar.GetAngulo());
						ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());
					}
					else
					{
						pVolColision = m_pBichoAManejar.GetVolColision();
						// A point at the local origin is used as it is. Any other point is
						// projected onto the target's volume with the 0.30 argument before the
						// world conversion.
						if (pCurrPunto.vec3Pos.x == 0.0f && pCurrPunto.vec3Pos.y == 0.0f && pCurrPunto.vec3Pos.z == 0.0f)
						{
							vOffsetPunto = pCurrPunto.vec3Pos;
						}
						else
						{
							CVolColision.CalcProyeccionSobreVolColision(pVolColision, pCurrPunto.vec3Pos, ref vOffsetPunto/*v3OutPos*/, ref angOutIgnorarAngulo, 0.30f);
						}
						UtilVehiculos.UTV_Local2Mundo(vOffsetPunto, angOutIgnorarAngulo,
							m_pBichoAManejar.GetPos(), m_pBichoAManejar.GetSector(), m_pBichoAManejar.GetAngulo(),
							ref pDestPoint/*pPosResultado*/, ref angOut2/*pAngMundo*/);
						pDestAngulo.Set(angOut2);
						pDestPoint.z = m_pBichoAManejar.GetPos().z + pVolColision.GetAltura();
						ppDestSector = m_pBichoAManejar.GetSector().GetMapa().FindSectorCercano(m_pBichoAManejar.GetPos(), pDestPoint, m_pBichoAManejar.GetSector());
					}
					if (ppDestSector != null)
					{
						pDestPoint.z = ppDestSector.GetAltura(pDestPoint.x, pDestPoint.y);
						Ret = 0;
					}
				}
			}
		}
		return Ret;
	}

	/// <summary>
	/// Recalculation dispatcher mirroring CalcDestino, but without the readiness and use-range
	/// guard; uses not listed leave 1. The same floor snap is applied to the result unless the
	/// handling point is elevated.
	/// </summary>
	private int RecalculaDestino(TTipoUso Uso, TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo, bool bTesteaKeHaKambiado = true)
	{
		int Ret = 1;

		switch (Uso)
		{
			case TTipoUso.USO_VEHICULO:
				Ret = RecalculaDestino_UsoVehiculo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_ARMA_ESTATICA:
				Ret = RecalculaDestino_UsoArmaEstatica(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_APROXIMAR:
				Ret = RecalculaDestino_UsoAproximar(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_FORZAR_PUERTA:
				Ret = RecalculaDestino_UsoForzarPuerta(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_FORZAR_CAJA_FUERTE:
				Ret = RecalculaDestino_UsoForzarCajaFuerte(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_DEGOLLAR:
				Ret = RecalculaDestino_UsoDegollar(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_COGER:
				Ret = RecalculaDestino_UsoCoger(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_SALTAR_POR_VENTANA:
				Ret = RecalculaDestino_UsoSaltarPorVentana(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_SALTAR_POR_VENTANA_A_CANALON:
				Ret = RecalculaDestino_UsoSaltarPorVentanaACanalon(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_SALTAR_POR_VENTANA_A_CABLE:
				Ret = RecalculaDestino_UsoSaltarPorVentanaACable(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_SALTAR_POR_VENTANA_A_ESCALA:
				Ret = RecalculaDestino_UsoSaltarPorVentanaAEscala(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_SALTAR_POR_VENTANA_A_GANCHO:
				Ret = RecalculaDestino_UsoSaltarPorVentanaAGancho(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_DESENROLLAR_ESCALA_POR_VENTANA:
				Ret = RecalculaDestino_UsoDesenrollarEscala(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
			case TTipoUso.USO_COLGAR_GANCHO_DE_VENTANA:
				Ret = RecalculaDestino_UsoColgarGancho(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo, bTesteaKeHaKambiado);
				break;
		}
		if (Ret == 0 && !EsPuntoManejoDeZElevada() && ppDestSector != null) { pDestPoint.z = ppDestSector.GetAltura(pDestPoint); }
		return Ret;
	}

	/// <summary>
	/// True when the target's x, y, z or angle differ at all from the snapshot. For ZODIAC and
	/// cabin-preset points it is also true when the cabin's passenger-operation id has changed
	/// since GestionHabitaculo. That last term reads GetPuntoManejo, so cabin targets reaching it
	/// need a handling point.
	/// </summary>
	private bool HaCambiadoBicho()
	{
		return m_vec3UltimaPosBicho.x != m_pBichoAManejar.GetPos().x ||
					 m_vec3UltimaPosBicho.y != m_pBichoAManejar.GetPos().y
					 || !m_angUltimoAnguloBicho.EsIgual(m_pBichoAManejar.GetAngulo())
					 || m_vec3UltimaPosBicho.z != m_pBichoAManejar.GetPos().z
					 || (
							 (m_pBichoAManejar.GetHabitaculo() != null)
							 && (m_uIdOperacionIOHabitaculo != m_pBichoAManejar.GetHabitaculo().GetIdOperacionIOPasajeros())
							 && (m_pBichoAManejar.GetPuntoManejo().GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC || m_pBichoAManejar.GetPuntoManejo().GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO)
						);
	}

	/// <summary>
	/// Tests arrival against the parent cabin when one is set, else against the target. With no
	/// handling point, or with SOLIDO_SIMPLE, arrival means being inside the handler's handling
	/// area. Every other type waits for the path tool to report PFOL_CUMPLIDO.
	/// </summary>
	private bool HaLlegado(CPathTool pPathTool)
	{
		bool bRetVal = false;

		CBicho pBicho = (m_pPadre_AccesoPadre != null) ? m_pPadre_AccesoPadre : m_pBichoAManejar;

		CPuntoManejo pPuntoManejo = pBicho.GetPuntoManejo();
		if (pPuntoManejo == null)
		{
			bRetVal = m_pBichoManejador.EstaEnAreaDeManejo(pBicho);
		}
		else
		{
			CPuntoManejo.TType pTipo = pPuntoManejo.GetPuntoType();
			if (pTipo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE)
			{
				bRetVal = HaLLegadoSolidoSimple(pBicho);
			}
			else if (pTipo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_FLOTANTE_AGUA)
			{
				bRetVal = HaLLegadoPuntoExacto(pPathTool);
			}
			else if (pTipo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA)
			{
				bRetVal = HaLLegadoPuntoExacto(pPathTool);
			}
			else if (pTipo == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO)
			{
				bRetVal = HaLLegadoPuntoExacto(pPathTool);
			}
			else if (pTipo == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ESCALA_AUTOMATICA)
			{
				bRetVal = HaLLegadoPuntoExacto(pPathTool);
			}
			else
			{
				bRetVal = HaLLegadoPuntoExacto(pPathTool);
			}
		}

		return bRetVal;
	}

	private bool HaLlegadoAngular()
	{
		bool bRetVal = true;

		CPuntoManejo pPuntoManejo = (m_pPadre_AccesoPadre != null ? m_pPadre_AccesoPadre : m_pBichoAManejar).GetPuntoManejo();
		if (pPuntoManejo != null)
		{
			if (
				pPuntoManejo.GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_ZODIAC
				|| pPuntoManejo.GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_COMPLEJO_PRECONFIGURADO_HABITACULO
				|| pPuntoManejo.GetPuntoType() == CPuntoManejo.TType.TYPE_SOLIDO_SIMPLE_ASEGURA_LLEGADA_CON_ANGULO
				)
			{
				if (m_pBichoManejador.GetMotor().GetEstado() == CMotor.TEstado.ST_CUMPLIDO)
				{
					TAngulo angDist = m_pBichoManejador.GetAngulo();
					angDist = angDist.GetDistancia(m_angDestino);
					float fDistAngular = angDist.GetGrados();
					angDist = TAngulo.MakeAnguloGrados(1);
					bRetVal = fDistAngular <= angDist.GetGrados();
				}
				else
				{
					bRetVal = false;
				}
			}
		}
		return bRetVal;
	}
	/// <summary>
	/// Devuelve el bicho habitáculo padre si se accede a través de él; si no, el bicho a manejar.
	/// </summary>
	private CBicho GetBichoAManejarPadreSinoHijo()
	{
		if (m_pPadre_AccesoPadre == null)
		{
			return m_pBichoAManejar;
		}
		else
		{
			return m_pPadre_AccesoPadre;
		}
	}

	/// <summary>
	/// Main calculation dispatcher. It requires readiness and a use value below 15, routes to the
	/// per-use method, and leaves 1 for uses not listed.
	/// </summary>
	private int CalcDestino(TTipoUso Uso, TTipoMovilidad Movilidad, ref TVector3 pDestPoint, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		int Ret = 1;

		if (IsOk() && ((int)Uso < 15))
		{
			switch (Uso)
			{
				case TTipoUso.USO_VEHICULO:
					Ret = CalcDestino_UsoVehiculo(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_ARMA_ESTATICA:
					Ret = CalcDestino_UsoArmaEstatica(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_APROXIMAR:
					Ret = CalcDestino_UsoAproximar(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_FORZAR_PUERTA:
					Ret = CalcDestino_UsoForzarPuerta(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_FORZAR_CAJA_FUERTE:
					Ret = CalcDestino_UsoForzarCajaFuerte(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_DEGOLLAR:
					Ret = CalcDestino_UsoDegollar(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_COGER:
					Ret = CalcDestino_UsoCoger(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_SALTAR_POR_VENTANA:
					Ret = CalcDestino_UsoSaltarPorVentana(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_SALTAR_POR_VENTANA_A_CANALON:
					Ret = CalcDestino_UsoSaltarPorVentanaACanalon(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_SALTAR_POR_VENTANA_A_CABLE:
					Ret = CalcDestino_UsoSaltarPorVentanaACable(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_SALTAR_POR_VENTANA_A_ESCALA:
					Ret = CalcDestino_UsoSaltarPorVentanaAEscala(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_SALTAR_POR_VENTANA_A_GANCHO:
					Ret = CalcDestino_UsoSaltarPorVentanaAGancho(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_DESENROLLAR_ESCALA_POR_VENTANA:
					Ret = CalcDestino_UsoDesenrollarEscala(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
				case TTipoUso.USO_COLGAR_GANCHO_DE_VENTANA:
					Ret = CalcDestino_UsoColgarGancho(Movilidad, ref pDestPoint, ref ppDestSector, ref pDestAngulo);
					break;
			}
			//---
			if (Ret == 0 && !EsPuntoManejoDeZElevada() && ppDestSector != null)
			{
				// Floor snap: z becomes the destination sector's height at the point, so callers
				// get a point on the ground unless the handling point is elevated.
				pDestPoint.z = ppDestSector.GetAltura(pDestPoint);
			}
		}
		return Ret;
	}

	/// <summary>
	/// Trace filter for the preset-point traces: only non-null walkable sectors may be entered.
	/// </summary>
	private static bool Criteria_SectorTransitable(TSector pSector)
	{
		return pSector != null && pSector.EsTransitable();
	}

	/// <summary>
	/// True only for TPB_ASIENTO creatures whose seat info asks for passengers to be approached
	/// from behind. Null creatures and other types give false.
	/// </summary>
	private static bool EsTipoBichoAAbordarPorLaEspalda(CBicho pBicho)
	{
		bool bRet = false;
		if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_ASIENTO)
		{
			TInfoAsiento pInfoAsiento = (TInfoAsiento)pBicho.GetInfoEspecial();
			if (pInfoAsiento != null)
			{
				bRet = pInfoAsiento.EsAcercamientoAPasajerosPorLaEspalda();
			}
		}
		return bRet;
	}

	/// <summary>
	/// Nearest-candidate record for the Zodiac selection. It holds six distance and point pairs by
	/// accessibility, validity and seat occupancy, with no inaccessible occupied classes, plus the
	/// free driver point and its two flags. Distances start at float.MaxValue, so the first
	/// candidate of each class always wins.
	/// </summary>
	private class TBestPMStruct
	{
		public float fMinDistZonaAccesibleValidos;
		public float fMinDistZonaAccesibleInvalidos;
		public float fMinDistZonaAccesibleValidosOcupados;
		public float fMinDistZonaAccesibleInvalidosOcupados;
		public float fMinDistZonaNoAccesibleValidos;
		public float fMinDistZonaNoAccesibleInvalidos;
		public TPuntoManejoStruct pBestZonaAccesibleValidos;
		public TPuntoManejoStruct pBestZonaAccesibleInvalidos;
		public TPuntoManejoStruct pBestZonaAccesibleValidosOcupados;
		public TPuntoManejoStruct pBestZonaAccesibleInvalidosOcupados;
		public TPuntoManejoStruct pBestZonaNoAccesibleValidos;
		public TPuntoManejoStruct pBestZonaNoAccesibleInvalidos;
		public TPuntoManejoStruct pConductor;
		public bool bConductorEnZonaAccesible;
		public bool bConductorEnPosValida;

		public TBestPMStruct()
		{
			fMinDistZonaAccesibleValidos = float.MaxValue;
			fMinDistZonaAccesibleInvalidos = float.MaxValue;
			fMinDistZonaAccesibleValidosOcupados = float.MaxValue;
			fMinDistZonaAccesibleInvalidosOcupados = float.MaxValue;
			fMinDistZonaNoAccesibleValidos = float.MaxValue;
			fMinDistZonaNoAccesibleInvalidos = float.MaxValue;
			pBestZonaAccesibleValidos = null;
			pBestZonaAccesibleInvalidos = null;
			pBestZonaAccesibleValidosOcupados = null;
			pBestZonaAccesibleInvalidosOcupados = null;
			pBestZonaNoAccesibleValidos = null;
			pBestZonaNoAccesibleInvalidos = null;
			pConductor = null;
			bConductorEnZonaAccesible = false;
			bConductorEnPosValida = false;
		}
	}
} // TFIN_DE_CLASE CUsoPuntoManejo
