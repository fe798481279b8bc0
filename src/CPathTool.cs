/*
 * Plans and drives the movement of one creature held by a CPathFollow. Each search runs PathFinder
 * into an abstract path, PathOptimizer turns that into a CGeometricPath, and the follower is
 * started on it. Run then advances the follower at most once per game lap and caches its state.
 * Single moves go through Mueve or MueveEnLineaRecta, EligeMejorRuta picks the better of two
 * destinations, and the multi-path calls let a caller gather candidates and follow the shortest.
 * Init must run before Attach, and Attach before any move, because Init creates the follower that
 * every other method uses.
 */
using System;
using System.Collections.Generic;

public class CPathTool : ISavRWSerialise
{
	/// <summary>
	/// Scratch secondary-flag buffer for CalcPath, reset at the start of each call. Every search
	/// entry point owns a separate buffer, so one search cannot overwrite another's flags.
	/// </summary>
	private CFlagYVal CalcPath_FlagsSec = new CFlagYVal();

	private CFlagYVal Mueve_FlagsSec = new CFlagYVal();

    /// <summary>
    /// Set only by a successful Init and cleared by End; CalcPath and Serialise test it.
    /// </summary>
    private bool m_bOk;

	/// <summary>
	/// Cached copy of the follower's state. It is refreshed after each call that starts, stops or
	/// advances the follower; GetEstado returns it without asking the follower.
	/// </summary>
	private TPathFollowerEstado m_enmState;

	/// <summary>
	/// Two search results, indexed 0 and 1, for the two destinations of EligeMejorRuta. The
	/// straight-line test also writes into index 0.
	/// </summary>
	private CAbstractPath[] m_pAbstractPath_BiPath = Arrays.NewArray<CAbstractPath>(2);

	/// <summary>
	/// Candidate routes gathered in multi-path mode, in CalcPath call order; failed searches add
	/// null entries.
	/// </summary>
	private CLinkedListPtr<CGeometricPath> m_ListOfGeometricPaths = new CLinkedListPtr<CGeometricPath>();

	/// <summary>
	/// Output of the last full search; every search entry clears and refills it.
	/// </summary>
	private CAbstractPath m_pAbstractPath;

	/// <summary>
	/// Route being followed; Mueve_Interno optimizes into it in place, while FollowPath replaces it
	/// with a chosen candidate.
	/// </summary>
	private CGeometricPath m_pGeometricPath;

	private CPathFollow m_pPathFollower;

	private TTipoMovilidad m_TipoMovilidad;

	/// <summary>
	/// Set by a successful Attach; CalcPath is the only search that checks it.
	/// </summary>
	private bool m_bBichoLigado;

	private bool m_bMovimientoFluido;

	private bool m_bMultiPathOn;

	private bool m_bCorriendo;

	private bool m_bEstoyFrenando;

	/// <summary>
	/// Search flags of the last started search; bit 0x2000 here also sets follower flag 4 in
	/// FollowPath.
	/// </summary>
	private uint m_nFlagsBusqueda;

	/// <summary>
	/// Speed given to BeginMultiPath, used by FollowPath when called with a negative speed.
	/// </summary>
	private float m_fSpeedBegin;

	private float m_fSpeedFollow;

	private float m_fSeparacionExtra;

	/// <summary>
	/// Start point for multi-path searches and for the braking policies; BeginMultiPath sets it to
	/// the creature's position.
	/// </summary>
	private TDescriptorPosicion m_DescriptorPosFinalFrenado = new TDescriptorPosicion();

	/// <summary>
	/// Braking policy handed to the follower by FollowPath; BeginMultiPath resets it to
	/// POLF_NINGUNA.
	/// </summary>
	private TPolFrenado m_PolFrenado;

	/// <summary>
	/// Index under which PathManager knows this tool; on load MiSav re-registers the tool under it.
	/// </summary>
	private uint m_nRegIndex;

	/// <summary>
	/// True only while the follower is executing and the creature's current life is not negative.
	/// </summary>
	private bool m_bHayRuta;

	private CFlagYVal CalcPath_BiPath_FlagsSec = new CFlagYVal();

	/// <summary>
	/// Scratch flag buffer for CorrigeBichoSiDentroEsquiv.
	/// </summary>
	private CFlagYVal m_FlagsExtra_temp = new CFlagYVal();

	/// <summary>
	/// Counts the Run calls that actually advanced the follower.
	/// </summary>
	private uint m_uTick;

	/// <summary>
	/// Game lap of the last effective Run. Init and BorraVars set it to 1000, so the first Run
	/// advances unless the lap is exactly 1000.
	/// </summary>
	private uint m_uUltimoTickPrograma;

	private CFlagYVal CalcPath_EnLineaRecta_FlagsSec = new CFlagYVal();

	private CFlagYVal MueveEnLineaRecta_FlagsSec = new CFlagYVal();

	/// <summary>
	/// Search flags (nFlags) for PathFinder. PF_DEFAULT is the set the scripts' ordinary walks pass:
	/// 0x01 (transfers), 0x02 (ladders), 0x08 and 0x40, as CAlemanScript.StateSettersAndMovement.cs builds it.
	/// </summary>
	public enum TFlags : uint
	{
		PF_DEFAULT = 0x4B,
		// Asked for by the dog's chase (CComporDoberman); no search reads it yet. 0x04 is the free bit.
		PF_IGNORA_BICHOS_ESTATICOS = 0x04
	}

	/// <summary>
	/// ChoosePath acts only on POL_ELMASCORTO; NUM_POLITICAS is a count and is not handled.
	/// </summary>
	public enum TPolSeleccion
	{
		POL_ELMASCORTO,

		NUM_POLITICAS
	}

	/// <summary>
	/// Bit values for where a sector, transfer or ladder sits on the current route relative to the
	/// follower's node. RELEVANTE is SECTOR_ACTUAL | SECTOR_POSTERIOR, so a test with &amp;
	/// RELEVANTE is true for the current or a later node. IRRELEVANTE has the same value as
	/// SECTOR_PASADO.
	/// </summary>
	private enum TSituacion
	{
		NO_SECTOR = 0,

		SECTOR_PASADO = 1,

		SECTOR_ACTUAL = 2,

		SECTOR_POSTERIOR = 4,

		RELEVANTE = 6,

		IRRELEVANTE = 1
	}

    /// <summary>
    /// Leaves the tool unusable until Init: no paths or follower exist yet, only the flag buffers
    /// made by the field initializers.
    /// </summary>
    public CPathTool()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 on success and 1 on failure. On failure LiberaVars nulls the path objects and
	/// m_bOk stays false. The follower is created here without a creature; it is bound to one in
	/// Attach.
	/// </summary>
	public int Init()
	{
		// Releases anything from a previous Init before BorraVars resets every field to its
		// default.
		End();
		BorraVars();
		int result = 1;
		m_pAbstractPath = new CAbstractPath();
		m_pGeometricPath = new CGeometricPath();
		m_pPathFollower = new CPathFollow();
		m_pAbstractPath_BiPath[0] = new CAbstractPath();
		m_pAbstractPath_BiPath[1] = new CAbstractPath();
		if (m_pAbstractPath != null && m_pGeometricPath != null && m_pAbstractPath_BiPath[0] != null && m_pAbstractPath_BiPath[1] != null && m_pPathFollower != null && m_ListOfGeometricPaths.Init() == 0)
		{
			if (m_pAbstractPath.Init() == 0 && m_pGeometricPath.Init() == 0 && m_pAbstractPath_BiPath[0].Init() == 0 && m_pAbstractPath_BiPath[1].Init() == 0)
			{
				m_bOk = true;
				result = 0;
				m_uUltimoTickPrograma = 1000u;
			}
			else
			{
				LiberaVars();
				result = 1;
			}
		}
		else
		{
			LiberaVars();
		}
		return result;
	}

	/// <summary>
	/// Does nothing unless Init succeeded. Afterwards the follower is null, so any move, Run or
	/// Attach call will fail until Init is called again.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
			Detach();
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Returns 0 when the follower accepts the creature. Otherwise it returns 1 and m_bBichoLigado
	/// stays false.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		Detach();
		int result = 0;
		if (m_pPathFollower.Init(pBicho) != 0)
		{
			result = 1;
		}
		else
		{
			m_bBichoLigado = true;
		}
		return result;
	}

	/// <summary>
	/// Clears only the flag; m_pPathFollower is not touched, and Mueve and the other moves reach
	/// the creature through the follower without checking this flag.
	/// </summary>
	public void Detach()
	{
		if (m_bBichoLigado)
		{
			m_bBichoLigado = false;
		}
	}

	/// <summary>
	/// Returns 0 when either destination of the pair is reachable, and writes the chosen index
	/// relative to the caller's pair. A null pair or a null sector returns 1 and leaves
	/// puDestinoElegido unchanged.
	/// </summary>
	public int EligeMejorRuta(TTipoMovilidad TipoMovilidad, uint nFlags, TDescriptorPosicion[] paParejaPosiciones, ref uint puDestinoElegido)
	{
		TDescriptorPosicion[] aDestinos = Arrays.NewArray<TDescriptorPosicion>(2);
		int result = 1;
		float fSeparacionExtra = -1f;
		TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		bool bHemosCambiadoElOrdenInicialDeDestinos = false;
		if (paParejaPosiciones != null && paParejaPosiciones[0].pSector != null && paParejaPosiciones[1].pSector != null)
		{
			int iDestinoElegido = -1;
			// aDestinos gets the pair with the nearer one by GlobalMembers.Dist2Vector first, so
			// every attempt below tries the nearer destination before the farther one.
			OrdenaPuntosDestinoPorDistanciaEuclidea(GetBicho().GetpPos(), paParejaPosiciones, aDestinos, ref bHemosCambiadoElOrdenInicialDeDestinos);
			// A straight-line test is tried first; if the nearer destination passes, the farther
			// one is never tested.
			result = CalcPath_EnLineaRecta(aDestinos[0].pSector, aDestinos[0].Posicion, TipoMovilidad, nFlags);
			if (result == 1)
			{
				result = CalcPath_EnLineaRecta(aDestinos[1].pSector, aDestinos[1].Posicion, TipoMovilidad, nFlags);
				if (result == 0)
				{
					iDestinoElegido = 1;
				}
			}
			else
			{
				iDestinoElegido = 0;
			}
			// Full searches run only when both straight-line tests failed, neither destination
			// lies inside an avoidable object, and the creature could be moved out of any
			// avoidable it stands in. That last call can teleport the creature even though this
			// method only plans.
			if (result != 0 && !PuntoDestinoDentroDeEsquivable(aDestinos[0].Posicion, aDestinos[0].pSector) && !PuntoDestinoDentroDeEsquivable(aDestinos[1].Posicion, aDestinos[1].pSector) && CorrigeBichoSiDentroEsquiv(TipoMovilidad))
			{
				// Passes -1 as the G limit, the same value CalcPath_BiPath_Interno uses by
				// default.
				result = CalcPath_BiPath(aDestinos[0].pSector, aDestinos[0].Posicion, TipoMovilidad, nFlags, 0u, fSeparacionExtra);
				if (result == 0)
				{
					// The G cost of the first route becomes the limit for the second search, so
					// the second route is accepted only if it is no more expensive. If that search
					// fails, the first destination is kept and result is forced back to success.
					fSeparacionExtra = m_pAbstractPath_BiPath[0].GetG();
					result = CalcPath_BiPath(aDestinos[1].pSector, aDestinos[1].Posicion, TipoMovilidad, nFlags, 1u, fSeparacionExtra);
					if (result == 0)
					{
						iDestinoElegido = 1;
					}
					else
					{
						iDestinoElegido = 0;
						result = 0;
					}
				}
				else
				{
					// The nearer search failed, so the farther one runs with the same -1 limit and
					// is the only possible choice.
					result = CalcPath_BiPath(aDestinos[1].pSector, aDestinos[1].Posicion, TipoMovilidad, nFlags, 1u, fSeparacionExtra);
					if (result == 0)
					{
						iDestinoElegido = 1;
					}
				}
			}
			// aDestinos holds the destinations sorted nearest first, so iDestinoElegido indexes the sorted order.
			// When the sort swapped them, the index is flipped back so that puDestinoElegido
			// refers to the caller's original pair. Example: iDestinoElegido = 0 after a swap gives 1. If
			// neither destination was reached, iDestinoElegido stays -1 and is returned as 0xFFFFFFFF when no
			// swap happened, or 0 when one did.
			puDestinoElegido = (uint)((!bHemosCambiadoElOrdenInicialDeDestinos) ? iDestinoElegido : ((iDestinoElegido != 0) ? 0 : 1));
		}
		return result;
	}

	/// <summary>
	/// Records the settings that later CalcPath and FollowPath calls use, and empties the candidate
	/// list. Returns 0 on success; it returns 1 when the creature has no sector or the list cannot
	/// be initialised. m_bMultiPathOn is set before that list check, and CalcPath tests the list
	/// with IsOk as well.
	/// </summary>
	public int BeginMultiPath(TTipoMovilidad TipoMovilidad, float fSpeed, bool bCorriendo, uint nFlags, float fSeparacion, bool bMovimientoFluido = false)
	{
		int result = 1;
		if (m_pPathFollower.m_pBicho.GetSector() != null)
		{
			m_bMovimientoFluido = bMovimientoFluido;
			m_bMultiPathOn = true;
			m_TipoMovilidad = TipoMovilidad;
			m_fSpeedBegin = fSpeed;
			// The creature's position now becomes the start point of every CalcPath search until
			// the next BeginMultiPath.
			m_DescriptorPosFinalFrenado.Posicion = m_pPathFollower.m_pBicho.GetPos();
			m_DescriptorPosFinalFrenado.pSector = m_pPathFollower.m_pBicho.GetSector();
			m_PolFrenado = TPolFrenado.POLF_NINGUNA;
			m_bCorriendo = bCorriendo;
			m_nFlagsBusqueda = nFlags;
			m_fSeparacionExtra = fSeparacion;
			if (m_ListOfGeometricPaths.Init() == 0)
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Empties the candidate list; the braking flag is cleared only when no route is being
	/// executed.
	/// </summary>
	public void ResetMultiPath()
	{
		m_ListOfGeometricPaths.End();
		if (!m_bHayRuta)
		{
			m_bEstoyFrenando = false;
		}
	}

	/// <summary>
	/// Appends one entry to the candidate list per call that passes the first checks: the optimized
	/// path on success, or null on failure. The return is 0 whenever an entry was appended, so the
	/// null in the list is the only sign of a failed search. When the first checks fail, nothing is
	/// appended and the list indices shift.
	/// </summary>
	public int CalcPath(TSector pDestSector, TVector3 destPoint)
	{
		int result = 1;
		if ((IsOk() && m_bBichoLigado && m_bMultiPathOn) && m_ListOfGeometricPaths.IsOk() && pDestSector != null && !PuntoDestinoDentroDeEsquivable(destPoint, pDestSector))
		{
			// A destination more than 50 units above or below its sector's floor height is
			// rejected unless flag 0x2000 is set. Example: floor height 100 and z 160 give a
			// difference of 60, so the point is rejected.
			bool magneticPoint = (m_nFlagsBusqueda & 8192u) == 0 && Math.Abs(pDestSector.GetAltura(destPoint) - destPoint.z) > 50f;
			TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(m_TipoMovilidad);
			CalcPath_FlagsSec.Reset();
			if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
			{
				PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, CalcPath_FlagsSec);
			}
			TVector3 destPos = default(TVector3);
			TSector ppFoundSector = null;
			TAngulo angle = default(TAngulo);
			// The search starts from the recorded start point, moved out of any avoidable object
			// that contains it. If that start has no sector, destPos and ppFoundSector keep their
			// defaults.
			CorrigePuntoInicialDentroEsquiv(m_DescriptorPosFinalFrenado, m_pPathFollower.m_pBicho.GetAngulo(), ref destPos, ref ppFoundSector, ref angle);
			CGeometricPath cGeometricPath = new CGeometricPath();
			if (cGeometricPath != null && cGeometricPath.Init() == 0)
			{
				float separation = CalcSeparacion(m_pPathFollower.m_pBicho.GetVolColision(), m_fSeparacionExtra);
				// True when flag 0x80 is set or the creature's sector's EstaFueraDelMapa returns
				// true; the value goes only to TEST_EsLegal.
				bool isInsideTheMap = (m_nFlagsBusqueda & 0x80) != 0L || m_pPathFollower.m_pBicho.GetSector().EstaFueraDelMapa();
				// The chain stops at the first failure. m_pAbstractPath is shared scratch, and the
				// last PF_FindPath argument is true when the creature's bando type is 0.
				if (!magneticPoint && PathTests.TEST_EsLegal(m_TipoMovilidad, pDestSector, CalcPath_FlagsSec, false, isInsideTheMap) && PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, ppFoundSector, destPos, pDestSector, destPoint, m_pAbstractPath, m_TipoMovilidad, m_nFlagsBusqueda, CalcPath_FlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0) == 0 && PathOptimizer.POPT_Optimize(GetBicho(), cGeometricPath, m_pAbstractPath, separation, m_TipoMovilidad, (m_nFlagsBusqueda & 0x2000) != 0) == 0)
				{
					result = 0;
				}
				if (result == 0)
				{
					result = ((!m_ListOfGeometricPaths.Inserta(cGeometricPath)) ? 1 : 0);
				}
				else
				{
					result = ((!m_ListOfGeometricPaths.Inserta(null)) ? 1 : 0);
				}
			}
			if (result != 0)
			{
				cGeometricPath = null;
			}
		}
		return result;
	}

	public CGeometricPath ChoosePath(TPolSeleccion enmPolitica)
	{
		uint ArrivalIndex = 0;
		return ChoosePath(enmPolitica, ref ArrivalIndex);
	}

	/// <summary>
	/// Any policy other than POL_ELMASCORTO returns null and leaves pDestIndex unchanged.
	/// </summary>
	public CGeometricPath ChoosePath(TPolSeleccion enmPolitica, ref uint pDestIndex)
	{
		CGeometricPath result = null;
		if (enmPolitica == TPolSeleccion.POL_ELMASCORTO)
		{
			result = ChoosePath_Sortest(ref pDestIndex);
		}
		return result;
	}

	/// <summary>
	/// Starts the follower on pPath and removes that path from the candidate list by reference, so
	/// the other candidates stay in the list. A path not found in the list is still followed.
	/// </summary>
	public void FollowPath(CGeometricPath pPath, float fSpeed = -1f)
	{
		bool encontrado = false;
		uint nFlags;
		TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(m_TipoMovilidad);
		if (fSpeed < 0f)
		{
			m_fSpeedFollow = m_fSpeedBegin;
		}
		else
		{
			m_fSpeedFollow = fSpeed;
		}
		m_pGeometricPath = pPath;
		encontrado = false;
		LinkedListNode<CGeometricPath> nodo = m_ListOfGeometricPaths.realList.First;
		while (nodo != null && !encontrado)
		{
			encontrado = nodo.Value == pPath;
			if (encontrado)
			{
				m_ListOfGeometricPaths.realList.Remove(nodo);
				nodo = null;
			}
			else
			{
				nodo = nodo.Next;
			}
		}
		m_pPathFollower.SetSpeed(m_fSpeedFollow, m_bCorriendo);
		m_pPathFollower.AssignPath(m_pGeometricPath);
		// Follower flags: 1 for fluid movement, 2 for immersion, 4 when search flag 0x2000 is set,
		// 8 always, 16 for passing under doors, and 64 for rats. Example: a fluid rat search with
		// 0x2000 gives 1|4|8|64 = 77.
		nFlags = 0u;
		if (m_bMovimientoFluido)
		{
			nFlags |= 1u;
		}
		if (tDescriptorMovilidad.EsMovilidadDeInmersion())
		{
			nFlags |= 2u;
		}
		if ((m_nFlagsBusqueda & 0x2000) != 0)
		{
			nFlags |= 4u;
		}
		if (tDescriptorMovilidad.EsMovilidadDePasarPorDebajoDePuertas())
		{
			nFlags |= 16u;
		}
		nFlags |= 8u;
		if (m_TipoMovilidad == TTipoMovilidad.TMOV_RATA)
		{
			nFlags |= 64u;
		}
		m_pPathFollower.Start(m_PolFrenado, nFlags);
		m_enmState = m_pPathFollower.GetEstado();
	}

	/// <summary>
	/// Turning the mode off first makes the list reset behave as a normal reset.
	/// </summary>
	public void EndMultiPath()
	{
		m_bMultiPathOn = false;
		ResetMultiPath();
	}

	/// <summary>
	/// Plans a route from the creature's position and starts following it. Returns 0 when a route
	/// starts or the creature already stands on the destination, and 1 otherwise. With a null
	/// pDestSector, the destination counts as inside an avoidable object, so planning is skipped
	/// and 1 is returned without stopping the previous route.
	/// </summary>
	public int Mueve(TSector pDestSector, TVector3 destPoint, float fSpeed, TTipoMovilidad TipoMovilidad, bool bCorriendo = false, uint nFlags = 0u, float fSeparacionExtra = 0f, bool bMovimientoFluido = false)
	{
		int result = 1;
		TTipoMovilidad movilidad = TipoMovilidad;
		TDescriptorMovilidad tDescriptorMovilidad;
		// nFlags2 starts as the caller's flags and is what the searches receive. The rewrite of
		// nFlags below feeds only the local tests and the retry decision, unless
		// CorrigeParametros_GuarradaKeTePasas copies the rewritten flags into nFlags2 for a diving
		// creature.
		uint nFlags2 = nFlags;
		bool isInsideTheMap;
		bool magneticPoint = true;
		Mueve_FlagsSec.Reset();
		if (pDestSector == null || pDestSector.PuntoEnSector(destPoint))
		{
			if (GetBicho().GetSector() != null)
			{
				// With 0x1000 set, bit 0 is cleared and 0x800 is set, so the retry test further
				// down always holds when 0x1000 was passed.
				if ((0x1000 & nFlags) != 0)
				{
					nFlags &= 0xFFFFFFFEu;
					nFlags |= 2048u;
				}
				isInsideTheMap = (nFlags & 0x80) != 0L || GetBicho().GetSector().EstaFueraDelMapa();
				if (pDestSector != null)
				{
					magneticPoint = (nFlags & 0x2000) == 0 && Math.Abs(pDestSector.GetAltura(destPoint) - destPoint.z) > 50f;
				}
				// An interruptible motor state that ends horizontal is cut short before a new
				// route is planned.
				if (GetBicho().GetMotor().EstadoActualEsInterrumpibleYTerminaHorizontal())
				{
					GetBicho().GetMotor().InterrumpeEstadoActual();
				}
				// Exact float comparison: the plan is skipped only when the creature is in the
				// same sector at exactly the same point.
				if ((pDestSector != GetBicho().GetSector()) || (destPoint.x != GetBicho().GetPos().x) || (destPoint.y != GetBicho().GetPos().y) || (destPoint.z != GetBicho().GetPos().z))
				{
					CorrigeParametros_GuarradaKeTePasas(m_pPathFollower.m_pBicho, TipoMovilidad, nFlags, ref movilidad, ref nFlags2);
					// When this test fails, result stays 1 and the stop on failure below is
					// skipped, so the previous route keeps running.
					if (!PuntoDestinoDentroDeEsquivable(destPoint, pDestSector) && CorrigeBichoSiDentroEsquiv(movilidad))
					{
						tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(movilidad);
						if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
						{
							PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, Mueve_FlagsSec);
						}
						if (pDestSector != null && !magneticPoint && PathTests.TEST_EsLegal(movilidad, pDestSector, Mueve_FlagsSec, false, isInsideTheMap))
						{
							m_bMovimientoFluido = bMovimientoFluido;
							result = Mueve_Interno(pDestSector, destPoint, fSpeed, movilidad, bCorriendo, nFlags2, fSeparacionExtra, Mueve_FlagsSec);
						}
						// Second attempt, made only after a failed or skipped first attempt on a
						// non-magnetic point, when 0x100 is set or the 0x1000 rewrite applied.
						// Example: a caller's 0x1000 is sent as 0x1000 first and 0x1001 on the
						// retry, because the retry sets bit 0 and clears 0x800.
						if ((result == 1) && !magneticPoint && (((nFlags & 0x100) != 0) || (((nFlags & 0x1000) != 0) && ((nFlags & 1) == 0) && ((nFlags & 0x800) != 0))))
						{
							if ((nFlags & 0x1000) != 0)
							{
								nFlags2 |= 1u;
								nFlags2 &= 4294965247u;
							}
							if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
							{
								PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, Mueve_FlagsSec, nFlags2);
							}
							if (pDestSector != null && PathTests.TEST_EsLegal(movilidad, pDestSector, Mueve_FlagsSec, false, isInsideTheMap))
							{
								m_bMovimientoFluido = bMovimientoFluido;
								result = Mueve_Interno(pDestSector, destPoint, fSpeed, movilidad, bCorriendo, nFlags2, fSeparacionExtra, Mueve_FlagsSec);
							}
						}
						// A failed plan stops any route in progress and leaves the follower in
						// PFOL_FALLADO.
						if (result != 0)
						{
							m_pPathFollower.Stop();
							m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
							m_enmState = m_pPathFollower.GetEstado();
						}
					}
				}
				else
				{
					m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_CUMPLIDO);
					m_enmState = m_pPathFollower.GetEstado();
					result = 0;
				}
				m_bHayRuta = ((m_enmState == TPathFollowerEstado.PFOL_EJECUTANDO) && !(m_pPathFollower.m_pBicho.GetVidaActual() < 0));
			}
		}
		return result;
	}

	/// <summary>
	/// Advances the follower at most once per game lap. Example: two calls during lap 5 advance it
	/// once, and the second call changes nothing.
	/// </summary>
	public void Run()
	{
		if ((int)m_uUltimoTickPrograma != Globals.g_pJuego.GetVueltaPartida())
		{
			m_pPathFollower.Run();
			m_enmState = m_pPathFollower.GetEstado();
			m_bEstoyFrenando = m_pPathFollower.EstaFrenando();
			m_bHayRuta = ((m_enmState == TPathFollowerEstado.PFOL_EJECUTANDO) && !(m_pPathFollower.m_pBicho.GetVidaActual() < 0));
			m_uUltimoTickPrograma = (uint)Globals.g_pJuego.GetVueltaPartida();
			m_uTick++;
		}
	}

	/// <summary>
	/// Stops the follower and clears both stored paths; m_enmState takes the state the follower
	/// reports after Stop.
	/// </summary>
	public void Para()
	{
		m_pPathFollower.Stop();
		m_enmState = m_pPathFollower.GetEstado();
		m_bEstoyFrenando = m_pPathFollower.EstaFrenando();
		m_pAbstractPath.Clear();
		m_pGeometricPath.Clear();
	}

	/// <summary>
	/// Unlike Para, this does not refresh m_bEstoyFrenando.
	/// </summary>
	public void Frena()
	{
		m_pPathFollower.Frena();
		m_enmState = m_pPathFollower.GetEstado();
		m_pAbstractPath.Clear();
		m_pGeometricPath.Clear();
	}

	/// <summary>
	/// Reads the end of the stored route, which Para and Frena clear.
	/// </summary>
	public TSector GetDestSector()
	{
		if (m_pGeometricPath == null)
		{
			return null;
		}
		return m_pGeometricPath.GetpEndSector();
	}

	public TVector3 GetDestPos()
	{
		if (m_pGeometricPath == null)
		{
			return TVector3.Zero;
		}
		return m_pGeometricPath.GetpEndPoint();
	}

	public TPathFollowerEstado GetEstado()
	{
		return m_enmState;
	}

	public bool EjecutandoOrdenIninterrumpible()
	{
		return m_pPathFollower.EjecutandoOrdenIninterrumpible();
	}

	/// <summary>
	/// Returns -1 unless a route is being executed; CalcLen2D follows the same rule.
	/// </summary>
	public float CalcLen()
	{
		float result = -1f;
		if (m_enmState == TPathFollowerEstado.PFOL_EJECUTANDO && m_pGeometricPath != null)
		{
			result = m_pGeometricPath.CalcLen();
		}
		return result;
	}

	public float CalcLen2D()
	{
		float result = -1f;
		if (m_enmState == TPathFollowerEstado.PFOL_EJECUTANDO && m_pGeometricPath != null)
		{
			result = m_pGeometricPath.CalcLen2D();
		}
		return result;
	}

	/// <summary>
	/// The objects are written and read in a fixed order that both directions must share. After a
	/// read, the follower is given the restored route again and the tool is re-registered with
	/// PathManager under its saved index.
	/// </summary>
	public int MiSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance(ref m_pAbstractPath);
		_pRW.savSerialiseInstance(ref m_pGeometricPath);
		_pRW.savSerialiseInstance(ref m_pPathFollower);
		_pRW.savSerialiseInstance(ref m_pAbstractPath_BiPath[0]);
		_pRW.savSerialiseInstance(ref m_pAbstractPath_BiPath[1]);
		_pRW.SavSerialiseList(m_ListOfGeometricPaths);
		if (_pRW.IsReading())
		{
			m_pPathFollower.AssignPath(m_pGeometricPath);
			PathManager.PM_AssignPathTool(m_nRegIndex, this);
		}
		return 0;
	}

	/// <summary>
	/// The field order below is the save format, so adding or moving a field breaks older saves. A
	/// read starts from BorraVars defaults, and nothing after m_bOk is stored when the tool was not
	/// initialised.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_enmState = (TPathFollowerEstado)_pRW.savType((byte)m_enmState);
			m_TipoMovilidad = (TTipoMovilidad)_pRW.savType((byte)m_TipoMovilidad);
			m_bBichoLigado = _pRW.savType(m_bBichoLigado);
			m_bMovimientoFluido = _pRW.savType(m_bMovimientoFluido);
			m_bMultiPathOn = _pRW.savType(m_bMultiPathOn);
			m_bCorriendo = _pRW.savType(m_bCorriendo);
			m_bEstoyFrenando = _pRW.savType(m_bEstoyFrenando);
			m_nFlagsBusqueda = _pRW.savType(m_nFlagsBusqueda);
			m_fSpeedBegin = _pRW.savType(m_fSpeedBegin);
			m_fSpeedFollow = _pRW.savType(m_fSpeedFollow);
			m_fSeparacionExtra = _pRW.savType(m_fSeparacionExtra);
			m_DescriptorPosFinalFrenado.Serialise(_pRW);
			m_PolFrenado = (TPolFrenado)_pRW.savType((byte)m_PolFrenado);
			m_nRegIndex = _pRW.savType(m_nRegIndex);
			m_bHayRuta = _pRW.savType(m_bHayRuta);
			m_uTick = _pRW.savType(m_uTick);
			m_uUltimoTickPrograma = _pRW.savType(m_uUltimoTickPrograma);
			MiSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Resets every field to the state Init expects; movement is fluid by default here.
	/// </summary>
	private void BorraVars()
	{
		m_enmState = TPathFollowerEstado.PFOL_PARADO;
		m_pAbstractPath = null;
		m_pGeometricPath = null;
		m_pPathFollower = null;
		m_pAbstractPath_BiPath[0] = null;
		m_pAbstractPath_BiPath[1] = null;
		m_TipoMovilidad = TTipoMovilidad.TMOV_ALIADO;
		m_bBichoLigado = false;
		m_bMovimientoFluido = true;
		m_bMultiPathOn = false;
		m_bCorriendo = false;
		m_bEstoyFrenando = false;
		m_nFlagsBusqueda = 0u;
		m_fSpeedBegin = 0f;
		m_fSpeedFollow = 0f;
		m_fSeparacionExtra = 0f;
		m_DescriptorPosFinalFrenado.DP_NULL();
		m_bHayRuta = false;
		m_uTick = 0u;
		m_uUltimoTickPrograma = 1000u;
	}

	private void LiberaVars()
	{
		m_pAbstractPath = null;
		m_pGeometricPath = null;
		m_pPathFollower = null;
		m_pAbstractPath_BiPath[0] = null;
		m_pAbstractPath_BiPath[1] = null;
	}

	private TSituacion GetSituacionSector(TSector pTestSector)
	{
		uint DestIndex = 0u;
		return GetSituacionSector(pTestSector, ref DestIndex);
	}

	/// <summary>
	/// Scans the route for the first sector or door-sector node owned by pTestSector and classifies
	/// it against the follower's current node. Example: current node 3 and a match at node 5 give
	/// SECTOR_POSTERIOR. With no match it returns NO_SECTOR and leaves pDestIndex unchanged.
	/// </summary>
	private TSituacion GetSituacionSector(TSector pTestSector, ref uint pDestIndex)
	{
		TSituacion result = TSituacion.NO_SECTOR;
		bool encontrado = false;
		uint nCurrentNode = m_pPathFollower.GetnCurrentNode();
		for (uint i = 0u; !encontrado && i < m_pGeometricPath.GetnNodes(); i++)
		{
			encontrado = ((m_pGeometricPath.GetpNode(i).IsSector() || m_pGeometricPath.GetpNode(i).IsPuertaSector()) && (m_pGeometricPath.GetpNode(i).pOwnerSector == pTestSector));
			if (encontrado)
			{
				pDestIndex = i;
				if (i < nCurrentNode)
				{
					result = TSituacion.SECTOR_PASADO;
				}
				else if (i == nCurrentNode)
				{
					result = TSituacion.SECTOR_ACTUAL;
				}
				else
				{
					result = TSituacion.SECTOR_POSTERIOR;
				}
			}
		}
		return result;
	}

	private TSituacion GetSituacionTransfer(CBicho pTransfer)
	{
		uint DestIndex = 0u;
		return GetSituacionTransfer(pTransfer, ref DestIndex);
	}

	/// <summary>
	/// Same scan as GetSituacionSector, but it matches transfer nodes whose owner sector's transfer
	/// is pTransfer.
	/// </summary>
	private TSituacion GetSituacionTransfer(CBicho pTransfer, ref uint pDestIndex)
	{
		TSituacion result = TSituacion.NO_SECTOR;
		bool encontrado = false;
		uint nCurrentNode = m_pPathFollower.GetnCurrentNode();
		for (uint i = 0u; !encontrado && i < m_pGeometricPath.GetnNodes(); i++)
		{
			encontrado = (m_pGeometricPath.GetpNode(i).IsTransfer() && (m_pGeometricPath.GetpNode(i).pOwnerSector.GetpTransfer() == pTransfer));
			if (encontrado)
			{
				pDestIndex = i;
				if (i < nCurrentNode)
				{
					result = TSituacion.SECTOR_PASADO;
				}
				else if (i == nCurrentNode)
				{
					result = TSituacion.SECTOR_ACTUAL;
				}
				else
				{
					result = TSituacion.SECTOR_POSTERIOR;
				}
			}
		}
		return result;
	}

	private TSituacion GetSituacionEscala(CBicho pEscala)
	{
		uint DestIndex = 0u;
		return GetSituacionEscala(pEscala, ref DestIndex);
	}

	/// <summary>
	/// Same scan, but for ladder nodes: nParam selects the owner sector's wall, and that wall's
	/// ladder must be pEscala.
	/// </summary>
	private TSituacion GetSituacionEscala(CBicho pEscala, ref uint pDestIndex)
	{
		TSituacion result = TSituacion.NO_SECTOR;
		bool encontrado = false;
		uint nCurrentNode = m_pPathFollower.GetnCurrentNode();
		uint indexPared;
		for (uint i = 0u; !encontrado && i < m_pGeometricPath.GetnNodes(); i++)
		{
			if (!m_pGeometricPath.GetpNode(i).IsEscala())
			{
				continue;
			}
			indexPared = m_pGeometricPath.GetpNode(i).nParam;
			CBicho pEscalaNodo = m_pGeometricPath.GetpNode(i).pOwnerSector.GetPared(indexPared).pEscala;
			encontrado = (pEscalaNodo != null && pEscalaNodo == pEscala);
			if (encontrado)
			{
				pDestIndex = i;
				if (i < nCurrentNode)
				{
					result = TSituacion.SECTOR_PASADO;
				}
				else if (i == nCurrentNode)
				{
					result = TSituacion.SECTOR_ACTUAL;
				}
				else
				{
					result = TSituacion.SECTOR_POSTERIOR;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the absolute angle in degrees between the creature's heading and the route's first
	/// leg. That leg runs from the start point to the first link, or to the end point when there
	/// are no links. It returns 359 when either argument is null.
	/// </summary>
	private float CalcVarAnguloNuevaTrayectoria(CGeometricPath pGeometricPath, CBicho pBicho)
	{
		TAngulo angulo = default(TAngulo);
		TVector2 vector = default(TVector2);
		float result = 359f;
		if (pGeometricPath != null && pBicho != null)
		{
			if (pGeometricPath.GetnLinks() > 0)
			{
				vector.x = pGeometricPath.GetpLink(0u).vec3Point.x - pGeometricPath.GetpInitPoint().x;
				vector.y = pGeometricPath.GetpLink(0u).vec3Point.y - pGeometricPath.GetpInitPoint().y;
			}
			else
			{
				vector.x = pGeometricPath.GetpEndPoint().x - pGeometricPath.GetpInitPoint().x;
				vector.y = pGeometricPath.GetpEndPoint().y - pGeometricPath.GetpInitPoint().y;
			}
			angulo.SetFromVector(vector.x, vector.y);
			angulo.SetResta(angulo, pBicho.GetAngulo());
			result = Math.Abs(angulo.GetGrados());
		}
		return result;
	}

	/// <summary>
	/// Stores mobility, flags and running mode before searching, so they change even when the
	/// search fails. The route is optimized in place into m_pGeometricPath and started with no
	/// braking policy.
	/// </summary>
	private int Mueve_Interno(TSector pDestSector, TVector3 destPoint, float fSpeed, TTipoMovilidad TipoMovilidad, bool bCorriendo, uint nFlags, float fSeparacionExtra, CFlagYVal pFlagsSec)
	{
		int result = 1;
		float separation;
		uint nFlags2;
		TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		// Follower flag 0x20 is set when search flag 0x100 is on, secondary flag 32 is undefined
		// and the creature is not crouching.
		bool activaFlag20 = (((nFlags & 0x100) != 0) && pFlagsSec.GetFlagVal(32u) == TValFlag.VAL_UNDEFINED && !(GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO));
		m_TipoMovilidad = TipoMovilidad;
		m_nFlagsBusqueda = nFlags;
		m_bCorriendo = bCorriendo;
		separation = CalcSeparacion(m_pPathFollower.m_pBicho.GetVolColision(), fSeparacionExtra);
		m_pAbstractPath.Clear();
		// The follower is marked failed first, so a failed search leaves that state without a
		// separate step.
		m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
		if (m_pPathFollower.m_pBicho.GetSector() != null && PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, m_pPathFollower.m_pBicho.GetSector(), m_pPathFollower.m_pBicho.GetPos(), pDestSector, destPoint, m_pAbstractPath, m_TipoMovilidad, nFlags, pFlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0) == 0 && PathOptimizer.POPT_Optimize(GetBicho(), m_pGeometricPath, m_pAbstractPath, separation, m_TipoMovilidad, (nFlags & 0x2000) != 0) == 0)
		{
			m_pPathFollower.SetSpeed(fSpeed, m_bCorriendo);
			m_pPathFollower.AssignPath(m_pGeometricPath);
			nFlags2 = 0u;
			if (activaFlag20)
			{
				nFlags2 |= 0x20u;
			}
			if (m_bMovimientoFluido)
			{
				nFlags2 |= 1u;
			}
			if (tDescriptorMovilidad.EsMovilidadDeInmersion())
			{
				nFlags2 |= 2u;
			}
			if ((nFlags & 0x2000) != 0)
			{
				nFlags2 |= 4u;
			}
			if (tDescriptorMovilidad.EsMovilidadDePasarPorDebajoDePuertas())
			{
				nFlags2 |= 16u;
			}
			nFlags2 |= 8u;
			if (TipoMovilidad == TTipoMovilidad.TMOV_RATA)
			{
				nFlags2 |= 64u;
			}
			m_pPathFollower.Start(TPolFrenado.POLF_NINGUNA, nFlags2);
			m_bEstoyFrenando = m_pPathFollower.EstaFrenando();
			result = 0;
		}
		m_enmState = m_pPathFollower.GetEstado();
		return result;
	}

	/// <summary>
	/// Unlike Mueve_Interno, stored mobility, flags and running mode change only on success.
	/// Follower flag 8 depends on bEncaramienosIniciales, and m_enmState is refreshed only on
	/// success or when the caller asked to interrupt on failure.
	/// </summary>
	private int Mueve_Interno_EnLineaRecta(TSector pDestSector, TVector3 destPoint, float fSpeed, TTipoMovilidad TipoMovilidad, bool bCorriendo, uint nFlags, float fSeparacionExtra, CFlagYVal pFlagsSec, bool bMovimientoFluido, bool bInterrumpeMovimientoPrevioSiFalla, bool bEncaramienosIniciales)
	{
		int result = 1;
		float separation;
		uint nFlags2;
		TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		separation = CalcSeparacion(m_pPathFollower.m_pBicho.GetVolColision(), fSeparacionExtra);
		m_pAbstractPath.Clear();
		m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
		if ((m_pPathFollower.m_pBicho.GetSector() != null) && (PathFinder.PF_FindPath_StraightLine(m_pPathFollower.m_pBicho, m_pPathFollower.m_pBicho.GetSector(), m_pPathFollower.m_pBicho.GetPos(), pDestSector, destPoint, m_pAbstractPath, TipoMovilidad, nFlags, pFlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0, false) == 0) && (PathOptimizer.POPT_Optimize(GetBicho(), m_pGeometricPath, m_pAbstractPath, separation, TipoMovilidad, (nFlags & 0x2000) != 0) == 0))
		{
			m_pPathFollower.SetSpeed(fSpeed, bCorriendo);
			m_pPathFollower.AssignPath(m_pGeometricPath);
			nFlags2 = 0u;
			if (bMovimientoFluido)
			{
				nFlags2 |= 1u;
			}
			if (tDescriptorMovilidad.EsMovilidadDeInmersion())
			{
				nFlags2 |= 2u;
			}
			if ((nFlags & 0x2000) != 0)
			{
				nFlags2 |= 4u;
			}
			if (bEncaramienosIniciales)
			{
				nFlags2 |= 8u;
			}
			if (tDescriptorMovilidad.EsMovilidadDePasarPorDebajoDePuertas())
			{
				nFlags2 |= 16u;
			}
			if (TipoMovilidad == TTipoMovilidad.TMOV_RATA)
			{
				nFlags2 |= 64u;
			}
			m_pPathFollower.Start(TPolFrenado.POLF_NINGUNA, nFlags2);
			m_bEstoyFrenando = m_pPathFollower.EstaFrenando();
			result = 0;
			m_TipoMovilidad = TipoMovilidad;
			m_nFlagsBusqueda = nFlags;
			m_bCorriendo = bCorriendo;
		}
		if (result == 0 || bInterrumpeMovimientoPrevioSiFalla)
		{
			m_enmState = m_pPathFollower.GetEstado();
		}
		return result;
	}

	/// <summary>
	/// Searches without moving, into m_pAbstractPath_BiPath[uIndxPath]; uIndxPath must be 0 or 1.
	/// Here the retry rewrites nFlags itself. Example: 0x1000 searches as 0x1800 first and 0x1001
	/// on the retry.
	/// </summary>
	private int CalcPath_BiPath(TSector pDestSector, TVector3 destPoint, TTipoMovilidad TipoMovilidad, uint nFlags, uint uIndxPath, float fLimiteG)
	{
		if ((0x1000 & nFlags) != 0)
		{
			nFlags &= 0xFFFFFFFEu;
			nFlags |= 2048u;
		}
		int result = 1;
		CalcPath_BiPath_FlagsSec.Reset();
		if (pDestSector == null || pDestSector.PuntoEnSector(destPoint))
		{
			if (GetBicho().GetSector() != null)
			{
				bool isInsideTheMap = (0x80 & nFlags) != 0L || GetBicho().GetSector().EstaFueraDelMapa();
				// As in the other callers, this condition applies only when 0x2000 is clear. It
				// also calls GetAltura on pDestSector before the null check below, so a
				// null pDestSector reaching this line throws.
				bool magneticPoint = (0x2000 & nFlags) == 0 && Math.Abs(pDestSector.GetAltura(destPoint) - destPoint.z) > 50f;
				// Evaluated after the 0x1000 rewrite above, so it is always true when 0x1000 was
				// passed.
				bool reintentar = (nFlags & 0x100) != 0 || ((nFlags & 0x1000) != 0 && ((nFlags & 1) == 0) && ((nFlags & 0x800) != 0));
				TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
				if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
				{
					PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, CalcPath_BiPath_FlagsSec);
				}
				if (pDestSector != null && !magneticPoint && PathTests.TEST_EsLegal(TipoMovilidad, pDestSector, CalcPath_BiPath_FlagsSec, false, isInsideTheMap))
				{
					result = CalcPath_BiPath_Interno(pDestSector, destPoint, TipoMovilidad, nFlags, CalcPath_BiPath_FlagsSec, uIndxPath, fLimiteG);
				}
				if ((result == 1) && !magneticPoint && reintentar)
				{
					if ((nFlags & 0x1000) != 0)
					{
						nFlags |= 1u;
						nFlags &= 4294965247u;
					}
					if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
					{
						PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, CalcPath_BiPath_FlagsSec, nFlags);
					}
					if (pDestSector != null && PathTests.TEST_EsLegal(TipoMovilidad, pDestSector, CalcPath_BiPath_FlagsSec, false, isInsideTheMap))
					{
						result = CalcPath_BiPath_Interno(pDestSector, destPoint, TipoMovilidad, nFlags, CalcPath_BiPath_FlagsSec, uIndxPath, fLimiteG);
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only the abstract search runs, with no optimization, because EligeMejorRuta needs only its G
	/// cost. The search uses the stored m_TipoMovilidad and passes true together with the G limit.
	/// </summary>
	private int CalcPath_BiPath_Interno(TSector pDestSector, TVector3 destPoint, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagsSec, uint uIndxPath, float fLimiteG = -1f)
	{
		int result = 1;
		bool pFlagsBando = GetBicho().GetTipoBando() == 0;
		m_pAbstractPath_BiPath[(int)uIndxPath].Clear();
		if (m_pPathFollower.m_pBicho.GetSector() != null && PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, m_pPathFollower.m_pBicho.GetSector(), m_pPathFollower.m_pBicho.GetPos(), pDestSector, destPoint, m_pAbstractPath_BiPath[(int)uIndxPath], m_TipoMovilidad, nFlags, pFlagsSec, pFlagsBando, true, fLimiteG) == 0)
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Searches from the creature's position and optimizes into m_pGeometricPath without starting
	/// the follower. fSeparacionExtra is passed straight through as the separation, with no
	/// collision width added.
	/// </summary>
	private int CalculaRuta_PolNinguna(TSector pDestSector, TVector3 pDestPoint, uint nFlags, float fSeparacionExtra, float fSpeed, CFlagYVal pFlagsSec)
	{
		int result = 1;
		if (pDestSector != null)
		{
			m_pAbstractPath.Clear();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
			if (PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, m_pPathFollower.m_pBicho.GetSector(), m_pPathFollower.m_pBicho.GetPos(), pDestSector, pDestPoint, m_pAbstractPath, m_TipoMovilidad, nFlags, pFlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0) == 0 && PathOptimizer.POPT_Optimize(GetBicho(), m_pGeometricPath, m_pAbstractPath, fSeparacionExtra, m_TipoMovilidad, (nFlags & 0x2000) != 0) == 0)
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// First plans from the current position. If the new route's first leg is within 40 degrees of
	/// the heading, that route is kept with no braking. Otherwise it replans from the recorded
	/// braking end point. Example: a 30-degree turn keeps the first route, while a 90-degree turn
	/// replans.
	/// </summary>
	private int CalculaRuta_PolFrena(TSector pDestSector, TVector3 pDestPoint, uint nFlags, float fSeparacionExtra, float fSpeed, CFlagYVal pFlagsSec)
	{
		int result = 1;
		if (pDestSector != null && CalculaRuta_PolNinguna(pDestSector, pDestPoint, nFlags, fSeparacionExtra, fSpeed, pFlagsSec) == 0)
		{
			if (CalcVarAnguloNuevaTrayectoria(m_pGeometricPath, m_pPathFollower.m_pBicho) <= 40f)
			{
				m_PolFrenado = TPolFrenado.POLF_NINGUNA;
				result = 0;
			}
			else
			{
				m_pAbstractPath.Clear();
				m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
				if (PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, m_DescriptorPosFinalFrenado.pSector, m_DescriptorPosFinalFrenado.Posicion, pDestSector, pDestPoint, m_pAbstractPath, m_TipoMovilidad, nFlags, pFlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0) == 0 && PathOptimizer.POPT_Optimize(GetBicho(), m_pGeometricPath, m_pAbstractPath, fSeparacionExtra, m_TipoMovilidad, (nFlags & 0x2000) != 0) == 0)
				{
					result = 0;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Plans from the recorded braking end point rather than the creature's position.
	/// </summary>
	private int CalculaRuta_PolEspera(TSector pDestSector, TVector3 pDestPoint, uint nFlags, float fSeparacion, float fSpeed, CFlagYVal pFlagsSec)
	{
		int result = 1;
		if (pDestSector != null)
		{
			m_pAbstractPath.Clear();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
			if (PathFinder.PF_FindPath(m_pPathFollower.m_pBicho, m_DescriptorPosFinalFrenado.pSector, m_DescriptorPosFinalFrenado.Posicion, pDestSector, pDestPoint, m_pAbstractPath, m_TipoMovilidad, nFlags, pFlagsSec, GetBicho() != null && GetBicho().GetTipoBando() == 0) == 0 && PathOptimizer.POPT_Optimize(GetBicho(), m_pGeometricPath, m_pAbstractPath, fSeparacion, m_TipoMovilidad, (nFlags & 0x2000) != 0) == 0)
			{
				result = 0;
			}
		}
		return result;
	}

	private CBicho GetBicho()
	{
		if (m_pPathFollower == null)
		{
			return null;
		}
		return m_pPathFollower.m_pBicho;
	}

	/// <summary>
	/// If the source point lies inside an avoidable object, the output point is the source plus the
	/// horizontal escape vector, keeping the source's z. The sector is found by FindSectorCercano
	/// between the two points. Otherwise the source is copied, and with a null source or sector the
	/// outputs stay untouched.
	/// </summary>
	private void CorrigePuntoInicialDentroEsquiv(TDescriptorPosicion pSrcDescPos, TAngulo pSrcAngulo, ref TVector3 pDestPos, ref TSector ppDestSector, ref TAngulo pDestAngulo)
	{
		TVector2 victoryVector = default(TVector2);
		if (pSrcDescPos != null && pSrcDescPos.pSector != null)
		{
			TAlgoEsquivable tAlgoEsquivable = pSrcDescPos.pSector.CalcAlgoEsquivableContenedorDePunto(pSrcDescPos.Posicion);
			if (tAlgoEsquivable != null)
			{
				CVolColision.CalcVelEscapeCilindroDeVolumen(ref victoryVector, pSrcDescPos.Posicion, 0.1f, (CVolColisionPoligonal)tAlgoEsquivable.GetVolColision(), new TUbicacionVolumenMundo(tAlgoEsquivable.GetPosicion(), tAlgoEsquivable.GetAngulo()), 0f);
				pDestPos.x = victoryVector.x;
				pDestPos.y = victoryVector.y;
				pDestPos.z = 0f;
				GlobalMembers.AddVector(ref pDestPos, pDestPos, pSrcDescPos.Posicion);
				ppDestSector = pSrcDescPos.pSector.GetMapa().FindSectorCercano(pSrcDescPos.Posicion, pDestPos, pSrcDescPos.pSector);
				pDestAngulo.CopyFrom(pSrcAngulo);
			}
			else
			{
				pDestPos = pSrcDescPos.Posicion;
				ppDestSector = pSrcDescPos.pSector;
				pDestAngulo.CopyFrom(pSrcAngulo);
			}
		}
	}

	/// <summary>
	/// Returns true when the creature is not inside an avoidable object or was teleported out of it
	/// by the escape vector, keeping its angle and scenario. Returns false only when no valid
	/// sector lies along the escape. The creature moves even when the caller is only planning.
	/// </summary>
	private bool CorrigeBichoSiDentroEsquiv(TTipoMovilidad TipoMovilidad)
	{
		TVector2 victoryVector = default(TVector2);
		TVector3 destPos = default(TVector3);
		TAlgoEsquivable tAlgoEsquivable = m_pPathFollower.m_pBicho.CalcPeatonDentroDeUnEsquivable();
		CBicho pBicho = m_pPathFollower.m_pBicho;
		bool result = true;
		TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		TAngulo angle = default(TAngulo);
		TSector pOutSector = null;
		if (tAlgoEsquivable != null && pBicho != null && tDescriptorMovilidad != null)
		{
			m_FlagsExtra_temp.Reset();
			if (!tDescriptorMovilidad.EsMovilidadEspecialTest())
			{
				PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, m_FlagsExtra_temp);
			}
			CVolColision.CalcVelEscapeCilindroDeVolumenConSectorValido(ref victoryVector, pBicho.GetDescPos_INSTANCE(), 0.1f, (CVolColisionPoligonal)tAlgoEsquivable.GetVolColision(), new TUbicacionVolumenMundo(tAlgoEsquivable.GetPosicion(), tAlgoEsquivable.GetAngulo()), 0.1f, TipoMovilidad, m_FlagsExtra_temp, ref pOutSector);
			if (pOutSector != null)
			{
				destPos.x = victoryVector.x;
				destPos.y = victoryVector.y;
				destPos.z = 0f;
				GlobalMembers.AddVector(ref destPos, destPos, pBicho.GetPos());
				angle.CopyFrom(pBicho.GetAngulo());
				pBicho.Teleport(destPos, angle, (uint)pBicho.m_nEscenario, pOutSector, true);
				tAlgoEsquivable = null;
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// A null sector counts as inside, which makes every caller treat a null destination as
	/// unreachable.
	/// </summary>
	private bool PuntoDestinoDentroDeEsquivable(TVector3 pDest, TSector pDestSector)
	{
		bool result = true;
		if (pDestSector != null)
		{
			result = (pDestSector.CalcAlgoEsquivableContenedorDePunto(pDest) != null);
		}
		return result;
	}

	/// <summary>
	/// Although this is only a test that writes into m_pAbstractPath_BiPath[0], it also clears
	/// m_pAbstractPath and sets the follower to PFOL_FALLADO; m_enmState is not refreshed here.
	/// </summary>
	private int CalcPath_Interno_EnLineaRecta(TSector pDestSector, TVector3 destPoint, TTipoMovilidad TipoMovilidad, uint nFlags, CFlagYVal pFlagsSec)
	{
		int result = 1;
		bool pFlagsBando = false;
		TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
		m_pAbstractPath.Clear();
		m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
		if (m_pPathFollower.m_pBicho.GetSector() != null)
		{
			pFlagsBando = GetBicho() != null && GetBicho().GetTipoBando() == 0;
			if (PathFinder.PF_FindPath_StraightLine(m_pPathFollower.m_pBicho, m_pPathFollower.m_pBicho.GetSector(), m_pPathFollower.m_pBicho.GetPos(), pDestSector, destPoint, m_pAbstractPath_BiPath[0], TipoMovilidad, nFlags, pFlagsSec, pFlagsBando, false) == 0)
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when a straight line reaches the destination or the creature already stands there.
	/// The corrected flags reach the search, but the mobility passed on is the caller's original
	/// one.
	/// </summary>
	private int CalcPath_EnLineaRecta(TSector pDestSector, TVector3 destPoint, TTipoMovilidad TipoMovilidad, uint nFlags)
	{
		int result = 1;
		TTipoMovilidad movilidad = TipoMovilidad;
		uint nFlags2 = nFlags;
		CalcPath_EnLineaRecta_FlagsSec.Reset();
		if (pDestSector != null && pDestSector.PuntoEnSector(destPoint) && GetBicho().GetSector() != null)
		{
			bool magneticPoint = (nFlags & 0x2000) == 0 && Math.Abs(pDestSector.GetAltura(destPoint) - destPoint.z) > 50f;
			bool isInsideTheMap = (nFlags & 0x80) != 0L || GetBicho().GetSector().EstaFueraDelMapa();
			if ((pDestSector != GetBicho().GetSector()) || (destPoint.x != GetBicho().GetPos().x) || (destPoint.y != GetBicho().GetPos().y) || (destPoint.z != GetBicho().GetPos().z))
			{
				CorrigeParametros_GuarradaKeTePasas(m_pPathFollower.m_pBicho, TipoMovilidad, nFlags, ref movilidad, ref nFlags2);
				if (!PuntoDestinoDentroDeEsquivable(destPoint, pDestSector) && CorrigeBichoSiDentroEsquiv(movilidad))
				{
					TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(movilidad);
					if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
					{
						PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, CalcPath_EnLineaRecta_FlagsSec);
					}
					if (pDestSector != null && !magneticPoint && PathTests.TEST_EsLegal(movilidad, pDestSector, CalcPath_EnLineaRecta_FlagsSec, false, isInsideTheMap))
					{
						result = CalcPath_Interno_EnLineaRecta(pDestSector, destPoint, TipoMovilidad, nFlags2, CalcPath_EnLineaRecta_FlagsSec);
					}
				}
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}

	public uint GetRegIndex()
	{
		return m_nRegIndex;
	}

	public void SetRegIndex(uint index)
	{
		m_nRegIndex = index;
	}

	public void SetFlagDestruyendo()
	{
	}

	/// <summary>
	/// m_pGeometricPath must exist, because the situation is looked up before pSector is checked
	/// for null. After Para, the follower is set to PFOL_RUTA_ALTERADA, but m_enmState keeps the
	/// post-Stop state until it is next read from the follower. The same holds for every notice
	/// below.
	/// </summary>
	public void NoticeChangeSector(TSector pSector, uint nFlags)
	{
		TSituacion tSituacion;
		bool mantenerRuta = true;
		tSituacion = GetSituacionSector(pSector);
		if (pSector != null && (tSituacion & TSituacion.RELEVANTE) != 0)
		{
			// With bit 0 of nFlags set, the route survives only when this is the door the follower
			// is waiting on and the door has reached the state it was waiting for (passable while
			// waiting for it to open, blocked while waiting for it to close). With bit 0 clear,
			// mantenerRuta stays true, so a relevant sector change alone never drops the route here.
			if ((nFlags & 1) != 0)
			{
				if (pSector.EsTransitable() && m_pPathFollower.GetSectorPuertaQueNosHaceEsperar() == pSector && m_pPathFollower.EsperandoAQueSeAbraUnaPuerta())
				{
					mantenerRuta = true;
				}
				else if (!pSector.EsTransitable() && m_pPathFollower.GetSectorPuertaQueNosHaceEsperar() == pSector && m_pPathFollower.EsperandoAQueSeCierreUnaPuerta())
				{
					mantenerRuta = true;
				}
				else
				{
					mantenerRuta = false;
				}
			}
			if (!mantenerRuta)
			{
				Para();
				m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
			}
		}
	}

	/// <summary>
	/// Same as NoticeChangeSector, but with no door exception: any relevant change drops the route.
	/// </summary>
	public void NoticeChangeSector_PorHuevos(TSector pSector)
	{
		TSituacion tSituacion = GetSituacionSector(pSector);
		if (pSector != null && (tSituacion & TSituacion.RELEVANTE) != 0)
		{
			Para();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
		}
	}

	public void NoticeChangeTransferOff(CBicho pTransfer)
	{
		TSituacion tSituacion = GetSituacionTransfer(pTransfer);
		if ((tSituacion & TSituacion.RELEVANTE) != 0)
		{
			Para();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
		}
	}

	public void NoticeChangeEscalaOff(CBicho pEscala)
	{
		TSituacion tSituacion = GetSituacionEscala(pEscala);
		if ((tSituacion & TSituacion.RELEVANTE) != 0)
		{
			Para();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
		}
	}

	public void NoticeChangeCreacionDestruccionTramos(TSector pSector)
	{
		TSituacion tSituacion = GetSituacionSector(pSector);
		if (pSector != null && (tSituacion & TSituacion.RELEVANTE) != 0)
		{
			Para();
			m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
		}
	}

	/// <summary>
	/// Only routes that use tramos are affected.
	/// </summary>
	public void NoticeChangeVariacionTramos(TSector pSector)
	{
		TSituacion tSituacion;
		if (m_pGeometricPath.UsaTramos())
		{
			tSituacion = GetSituacionSector(pSector);
			if (pSector != null && (tSituacion & TSituacion.RELEVANTE) != 0)
			{
				Para();
				m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_RUTA_ALTERADA);
			}
		}
	}

	public bool HayRuta()
	{
		return m_bHayRuta;
	}

	/// <summary>
	/// Returns the shortest non-null candidate; ties keep the earlier one. Null entries still
	/// advance the index, so pDestIndex matches the order of the appended entries. Example: [null,
	/// 30, 20] returns the third path with index 2. With an empty or all-null list it returns null
	/// and leaves pDestIndex unchanged.
	/// </summary>
	public CGeometricPath ChoosePath_Sortest(ref uint pDestIndex)
	{
		CGeometricPath result = null;
		float fMinLen = float.MaxValue;
		uint iMin = 0u;
		uint iActual = 0u;
		for (LinkedListNode<CGeometricPath> nodo = m_ListOfGeometricPaths.realList.First; nodo != null; nodo = nodo.Next)
		{
			CGeometricPath camino = nodo.Value;
			if (camino != null)
			{
				float fLen = camino.CalcLen();
				if (fLen < fMinLen)
				{
					fMinLen = fLen;
					result = camino;
					iMin = iActual;
				}
			}
			iActual++;
		}
		if (result != null)
		{
			pDestIndex = iMin;
		}
		return result;
	}

	/// <summary>
	/// Unlike Mueve, this requires a non-null destination sector and makes no retry. A failure
	/// stops the previous movement only when bInterrumpeMovimientoPrevioSiFalla is set, and the
	/// fluid setting is stored only on success.
	/// </summary>
	public int MueveEnLineaRecta(TSector pDestSector, TVector3 destPoint, float fSpeed, TTipoMovilidad TipoMovilidad, bool bCorriendo, uint nFlags, float fSeparacionExtra, bool bMovimientoFluido, bool bInterrumpeMovimientoPrevioSiFalla = true, bool bEncaramienosIniciales = true)
	{
		int result = 1;
		TTipoMovilidad movilidad = TipoMovilidad;
		uint nFlags2 = nFlags;
		MueveEnLineaRecta_FlagsSec.Reset();
		if (pDestSector != null && pDestSector.PuntoEnSector(destPoint) && GetBicho().GetSector() != null)
		{
			bool magneticPoint = (nFlags & 0x2000) == 0 && Math.Abs(pDestSector.GetAltura(destPoint) - destPoint.z) > 50f;
			bool isInsideTheMap = (nFlags & 0x80) != 0L || GetBicho().GetSector().EstaFueraDelMapa();
			if (GetBicho().GetMotor().EstadoActualEsInterrumpibleYTerminaHorizontal())
			{
				GetBicho().GetMotor().InterrumpeEstadoActual();
			}
			if ((pDestSector != GetBicho().GetSector()) || (destPoint.x != GetBicho().GetPos().x) || (destPoint.y != GetBicho().GetPos().y) || (destPoint.z != GetBicho().GetPos().z))
			{
				CorrigeParametros_GuarradaKeTePasas(m_pPathFollower.m_pBicho, TipoMovilidad, nFlags, ref movilidad, ref nFlags2);
				if (!PuntoDestinoDentroDeEsquivable(destPoint, pDestSector) && CorrigeBichoSiDentroEsquiv(movilidad))
				{
					TDescriptorMovilidad tDescriptorMovilidad = TDescriptorMovilidad.GetDescriptorMovilidad(movilidad);
					if (tDescriptorMovilidad != null && !tDescriptorMovilidad.EsMovilidadEspecialTest())
					{
						PathFinderUtils.PFUTIL_CalcFlagsExtraBusqueda(m_pPathFollower.m_pBicho, MueveEnLineaRecta_FlagsSec);
					}
					if (pDestSector != null && !magneticPoint && PathTests.TEST_EsLegal(movilidad, pDestSector, MueveEnLineaRecta_FlagsSec, false, isInsideTheMap))
					{
						result = Mueve_Interno_EnLineaRecta(pDestSector, destPoint, fSpeed, movilidad, bCorriendo, nFlags2, fSeparacionExtra, MueveEnLineaRecta_FlagsSec, bMovimientoFluido, bInterrumpeMovimientoPrevioSiFalla, bEncaramienosIniciales);
						if (result == 0)
						{
							m_bMovimientoFluido = bMovimientoFluido;
						}
					}
					if (result != 0 && bInterrumpeMovimientoPrevioSiFalla)
					{
						m_pPathFollower.Stop();
						m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_FALLADO);
						m_enmState = m_pPathFollower.GetEstado();
					}
				}
			}
			else
			{
				m_pPathFollower.SetEstado(TPathFollowerEstado.PFOL_CUMPLIDO);
				m_enmState = m_pPathFollower.GetEstado();
				result = 0;
			}
			m_bHayRuta = ((m_enmState == TPathFollowerEstado.PFOL_EJECUTANDO) && !(m_pPathFollower.m_pBicho.GetVidaActual() < 0));
		}
		return result;
	}

	/// <summary>
	/// Adds the creature's width to the extra clearance: the radius for a cylinder, or the largest
	/// |y| for a polygon. Example: radius 30 and extra 10 give 40. Other shapes or a null volume
	/// return the extra alone.
	/// </summary>
	private static float CalcSeparacion(CVolColision pVolColision, float fSeparacionExtra)
	{
		float separacion = fSeparacionExtra;
		if (pVolColision != null)
		{
			switch (pVolColision.GetFormaVolumen())
			{
			case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
				separacion += ((CVolColisionCilindro)pVolColision).GetRadio();
				break;
			case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
				separacion += CalcAnchuraVolColisionPoligonal((CVolColisionPoligonal)pVolColision);
				break;
			}
		}
		return separacion;
	}

	/// <summary>
	/// For a diving TMOV_ALEMAN it switches to TMOV_ALEMAN_BUCEANDO and adds flag 0x2000 to the
	/// flags. For a swimming one it switches to TMOV_ALEMAN_NADANDO and leaves the flags alone.
	/// Otherwise both outputs keep what the caller put in them.
	/// </summary>
	private static void CorrigeParametros_GuarradaKeTePasas(CBicho pBicho, TTipoMovilidad MovilidadFuente, uint FlagsFuente, ref TTipoMovilidad pMovilidadDestino, ref uint pFlagsDestino)
	{
		if (pBicho != null)
		{
			switch (pBicho.GetEstadoFisico())
			{
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				if (MovilidadFuente == TTipoMovilidad.TMOV_ALEMAN)
				{
					pMovilidadDestino = TTipoMovilidad.TMOV_ALEMAN_BUCEANDO;
					pFlagsDestino = FlagsFuente | 0x2000u;
				}
				break;
			case CBicho.TEstadoFisico.FST_NADANDO:
				if (MovilidadFuente == TTipoMovilidad.TMOV_ALEMAN)
				{
					pMovilidadDestino = TTipoMovilidad.TMOV_ALEMAN_NADANDO;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Equal distances count as a swap, so pbCambiadoOrden is true and the second destination comes
	/// first.
	/// </summary>
	private static void OrdenaPuntosDestinoPorDistanciaEuclidea(TVector3 pSrc, TDescriptorPosicion[] paDestinos, TDescriptorPosicion[] paDestinosCorregidos, ref bool pbCambiadoOrden)
	{
		float dist0 = GlobalMembers.Dist2Vector(pSrc, paDestinos[0].Posicion);
		float dist1 = GlobalMembers.Dist2Vector(pSrc, paDestinos[1].Posicion);
		if (dist0 < dist1)
		{
			paDestinosCorregidos[0].CopyFrom(paDestinos[0]);
			paDestinosCorregidos[1].CopyFrom(paDestinos[1]);
			pbCambiadoOrden = false;
			return;
		}
		paDestinosCorregidos[0].CopyFrom(paDestinos[1]);
		paDestinosCorregidos[1].CopyFrom(paDestinos[0]);
		pbCambiadoOrden = true;
	}

	/// <summary>
	/// Returns the largest |y| among the polygon's points. Example: y values -12, 5 and 9 give 12.
	/// It returns -1 for a polygon with no points and 0 for null.
	/// </summary>
	internal static float CalcAnchuraVolColisionPoligonal(CVolColisionPoligonal pVolPoligonal)
	{
		float result = -1f;
		if (pVolPoligonal != null)
		{
			for (uint i = 0u; i < pVolPoligonal.GetNumPuntos(); i++)
			{
				float fAbsY = Math.Abs(pVolPoligonal.GetPuntos()[(int)i].y);
				if (fAbsY > result)
				{
					result = fAbsY;
				}
			}
		}
		else
		{
			result = 0f;
		}
		return result;
	}
}
