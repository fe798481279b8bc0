/*
 * Drives an attached creature along predefined rail routes read from configuration, or to a single
 * point, through a rail path tool, and reports each start, stop, pause and resume to the creature
 * as message 19. Init loads the routes and creates the tool, and Attach must follow before any
 * movement call, since those calls use both the tool and the creature. Run must then be called
 * each tick. It polls the tool's state and either sends the next route node or stops. Two flags,
 * m_bSiguiendoRuta for multi-node routes and m_bRutaNormal for single-point moves, tell Run which
 * kind of movement is in progress.
 */
using UnityEngine;

public class CGestorRutasRailes : ISavRWSerialise
{
	private const float VEL_TEMPORAL = 5f;

	private bool m_bOk;

	private CBicho m_pBicho;

	private CRailPathTool m_pRailPathTool;

	private uint m_uNumRutas;

	private TRegRuta[] m_pListaRegistroRutas;

	private bool m_bRutaSeleccionada;

	private bool m_bSiguiendoRuta;

	private bool m_bRutaNormal;

	private bool m_bGottaStop;

	private bool m_bPausado;

	private uint m_uCurrRuta;

	private uint m_uCurrNodoRuta;

	private uint m_uCantidadDeEventosRuta;

	public CGestorRutasRailes()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 on success and 1 on failure. Routes are read from the indexed children of the
	/// RUTAS key, and having no routes is still a success. The loop over routes stops at the first
	/// failing route, so later routes are not read. A route is a failure when its NODOS_RECORRIDO
	/// key is missing, but a present key with no nodes is allowed. A route whose ESCENARIO name is
	/// not found keeps zero nodes and does not fail. Each node takes an edge id from ID_ARISTA and
	/// a position on that edge from T.
	/// </summary>
	public int Init(CMsb pMsb)
	{
		End();
		int result = 1;
		BorraVars();
		RailPathManager.RPM_CreateRailPathTool(ref m_pRailPathTool);
		if (m_pRailPathTool != null && m_pRailPathTool.Init() == 0)
		{
			m_bOk = true;
			result = 0;
			CMsb msbRutas = pMsb.FindKey("RUTAS");
			uint numIndexed = ((msbRutas != null) ? ((uint)msbRutas.GetNumIndexed()) : 0u);
			if (numIndexed > 0)
			{
				m_pListaRegistroRutas = Arrays.NewArray<TRegRuta>(numIndexed);
				if (m_pListaRegistroRutas != null)
				{
					m_uNumRutas = numIndexed;
					for (uint uRuta = 0u; result == 0 && uRuta < numIndexed; uRuta++)
					{
						TRegRuta tRegRuta = m_pListaRegistroRutas[uRuta];
						CMsb byIndex = msbRutas.GetByIndex((int)uRuta);
						m_pListaRegistroRutas[uRuta].szName = byIndex.FindKeyedStr("NOMBRE", "");
						tRegRuta.bSentidoInicialDefecto = byIndex.FindKeyedBool("ES_SENTIDO_INICIAL_DEFECTO", false);
						string pCadena = byIndex.FindKeyedStr("ESCENARIO", "");
						int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pCadena);
						if (idEscenarioMundoVisualByName != -1)
						{
							Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(idEscenarioMundoVisualByName);
							tRegRuta.uSistemaRailes = (uint)idEscenarioMundoVisualByName;
							CMsb msbNodos = byIndex.FindKey("NODOS_RECORRIDO");
							tRegRuta.uNumNodosRuta = ((msbNodos != null) ? ((uint)msbNodos.GetNumIndexed()) : 0u);
							if (tRegRuta.uNumNodosRuta != 0)
							{
								tRegRuta.pListaNodos = Arrays.NewArray<TNodoRutaPredefinida>(tRegRuta.uNumNodosRuta);
								if (tRegRuta.pListaNodos != null)
								{
									for (uint uNodo = 0u; uNodo < tRegRuta.uNumNodosRuta; uNodo++)
									{
										tRegRuta.pListaNodos[uNodo].uIdArista = (uint)msbNodos.GetByIndex((int)uNodo).FindKeyedInt("ID_ARISTA", 0);
										tRegRuta.pListaNodos[uNodo].fLambda = msbNodos.GetByIndex((int)uNodo).FindKeyedFloat("T", 0f);
									}
									result = 0;
								}
								else
								{
									result = 1;
								}
							}
							else
							{
								result = ((msbNodos == null) ? 1 : 0);
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only releases the tool and the route list if Init had succeeded. Init calls this first, so
	/// calling Init again does not leak the previous tool.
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
	/// While paused, Run does nothing at all, so the tool is not advanced either. When a route leg
	/// reports CUMPLIDO, the next node is sent unless m_bGottaStop marks the leg just finished as
	/// the last one.
	/// </summary>
	public void Run()
	{
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		if (m_bPausado)
		{
			return;
		}
		if (m_bSiguiendoRuta)
		{
			m_pRailPathTool.Run();
			switch (m_pRailPathTool.GetEstado())
			{
			case CRailPathFollower.TEstado.CUMPLIDO:
				if (m_bGottaStop)
				{
					m_bSiguiendoRuta = false;
					tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
					m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
				}
				else
				{
					Goto();
				}
				break;
			case CRailPathFollower.TEstado.FALLADO:
				m_bSiguiendoRuta = false;
				tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
				m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
				break;
			}
		}
		// A single-point move from VeteAPunto ends on either completion or failure, and both
		// outcomes are reported as a stop.
		if (m_bRutaNormal)
		{
			m_pRailPathTool.Run();
			if (m_pRailPathTool.GetEstado() == CRailPathFollower.TEstado.CUMPLIDO || m_pRailPathTool.GetEstado() == CRailPathFollower.TEstado.FALLADO)
			{
				m_bRutaNormal = false;
				tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
				m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
			}
		}
	}

	/// <summary>
	/// Requires a successful Init, because the tool is used directly.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		m_pBicho = pBicho;
		m_pRailPathTool.Attach(pBicho);
		return 0;
	}

	public void Detach()
	{
		m_pBicho = null;
		m_pRailPathTool.Detach();
	}

	public uint GetNumRutasPredefinidas()
	{
		return m_uNumRutas;
	}

	/// <summary>
	/// Does no bounds check, so i must be below GetNumRutasPredefinidas.
	/// </summary>
	public string GetNombreRutaPredefinida(uint i)
	{
		return m_pListaRegistroRutas[i].szName;
	}

	public bool HayBichoLigado()
	{
		return m_pBicho != null;
	}

	public uint GetRutaActual()
	{
		return m_uCurrRuta;
	}

	public int FollowRutaByName(string pName)
	{
		int result = 1;
		if (SelectRutaByName(pName) == 0)
		{
			result = FollowRutaSeleccionada();
		}
		return result;
	}

	public int FollowRutaByIndex(uint i)
	{
		int result = 1;
		if (SelectRutaByIndex(i) == 0)
		{
			result = FollowRutaSeleccionada();
		}
		return result;
	}

	/// <summary>
	/// Requires an attached creature. StopFollowing runs first and sends a stop message even when
	/// the move then fails. The creature is reported as moving only when the tool accepts the move,
	/// that is, when Mueve returns 0.
	/// </summary>
	public int VeteAPunto(TVector3 pPos, TSector pSector)
	{
		int result = 1;
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		if (pSector != null && m_pRailPathTool != null)
		{
			StopFollowing();
			result = m_pRailPathTool.Mueve(pSector, pPos, 5f, 1u);
			if (result == 0)
			{
				m_bRutaNormal = true;
				tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_MOVIMIENTO;
				m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
			}
		}
		return result;
	}

	/// <summary>
	/// Clears only the route flag and leaves m_bRutaNormal unchanged.
	/// </summary>
	public void StopFollowing()
	{
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		m_pRailPathTool.Para();
		m_bSiguiendoRuta = false;
		tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PARADA;
		m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
	}

	/// <summary>
	/// The pause and resume calls are guarded by m_bPausado, so repeated calls send no duplicate
	/// messages.
	/// </summary>
	public void PauseFollowing()
	{
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		if (!m_bPausado)
		{
			m_bPausado = true;
			m_pRailPathTool.Pause();
			tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_PAUSA;
			m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
		}
	}

	public void UnpauseFollowing()
	{
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		if (m_bPausado)
		{
			m_bPausado = false;
			m_pRailPathTool.Unpause();
			tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_DESPAUSA;
			m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
		}
	}

	/// <summary>
	/// Only drops references and does not destroy the tool. Use End to release it.
	/// </summary>
	private void BorraVars()
	{
		m_pBicho = null;
		m_pRailPathTool = null;
		m_uNumRutas = 0u;
		m_pListaRegistroRutas = null;
		m_bRutaSeleccionada = false;
		m_bSiguiendoRuta = false;
		m_bRutaNormal = false;
		m_bGottaStop = false;
		m_bPausado = false;
		m_uCurrRuta = 0u;
		m_uCurrNodoRuta = 0u;
	}

	private void LiberaVars()
	{
		RailPathManager.RPM_DestroyRailPathTool(ref m_pRailPathTool);
		for (uint uRuta = 0u; uRuta < m_uNumRutas; uRuta++)
		{
			m_pListaRegistroRutas[uRuta].pListaNodos = null;
		}
		m_pListaRegistroRutas = null;
	}

	/// <summary>
	/// Selects the first route whose name compares equal. On failure, both the current route index
	/// and the earlier selection flag stay unchanged.
	/// </summary>
	private int SelectRutaByName(string pNombreRuta)
	{
		bool bEncontrada = false;
		for (uint uRuta = 0u; !bEncontrada && uRuta < m_uNumRutas; uRuta++)
		{
			bEncontrada = Base.strcmp(pNombreRuta, m_pListaRegistroRutas[uRuta].szName) == 0;
			if (bEncontrada)
			{
				m_uCurrRuta = uRuta;
				m_bRutaSeleccionada = true;
			}
		}
		if (!bEncontrada)
		{
			return 1;
		}
		return 0;
	}

	private int SelectRutaByIndex(uint i)
	{
		int result = 1;
		if (i < m_uNumRutas)
		{
			m_uCurrRuta = i;
			m_bRutaSeleccionada = true;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// A route needs at least two nodes. Following starts at node 1, so node 0 is never sent as a
	/// target. With exactly two nodes, the first leg is also the last, so m_bGottaStop is set
	/// before Goto.
	/// </summary>
	private int FollowRutaSeleccionada()
	{
		int result = 1;
		TRegRuta tRegRuta = m_pListaRegistroRutas[m_uCurrRuta];
		TMsgPilotoInforma tMsgPilotoInforma = new TMsgPilotoInforma();
		if (m_bRutaSeleccionada && tRegRuta != null && tRegRuta.uNumNodosRuta >= 2)
		{
			m_uCurrNodoRuta = 1u;
			m_bRutaNormal = false;
			m_bSiguiendoRuta = true;
			m_bGottaStop = tRegRuta.uNumNodosRuta == 2;
			Goto();
			result = 0;
			tMsgPilotoInforma.uAccionPiloto = TEnmAccionPiloto.AP_MOVIMIENTO;
			m_pBicho.RecibeMensaje(19, tMsgPilotoInforma);
		}
		return result;
	}

	/// <summary>
	/// Sends the current node and then advances the index. For example, with three nodes:
	/// FollowRutaSeleccionada sends node 1 and leaves the index at 2. On completion, Run sends node
	/// 2, the last one, which sets m_bGottaStop, and the index becomes 3. The next completion stops
	/// the creature. The rail system used here comes from the creature's scenario, not from the
	/// route's stored uSistemaRailes.
	/// </summary>
	private void Goto()
	{
		TRegRuta tRegRuta = ((m_uCurrRuta < m_uNumRutas) ? m_pListaRegistroRutas[m_uCurrRuta] : null);
		if (tRegRuta == null || m_uCurrNodoRuta >= tRegRuta.uNumNodosRuta)
		{
			return;
		}
		uint uIdArista = tRegRuta.pListaNodos[m_uCurrNodoRuta].uIdArista;
		float fLambda = tRegRuta.pListaNodos[m_uCurrNodoRuta].fLambda;
		TRailArista aristaById = Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(m_pBicho.m_nEscenario).GetAristaById(uIdArista);
		m_pRailPathTool.Mueve(aristaById, fLambda, 5f, 1u);
		if (m_uCurrNodoRuta == tRegRuta.uNumNodosRuta - 1)
		{
			m_bGottaStop = true;
		}
		m_uCurrNodoRuta++;
	}

	/// <summary>
	/// The route accessors below index the arrays directly, so their arguments must already be in
	/// range.
	/// </summary>
	public bool EsSentidoInicialRutaDefecto(uint ruta)
	{
		return m_pListaRegistroRutas[ruta].bSentidoInicialDefecto;
	}

	public TNodoRutaPredefinida GetNodoRuta(uint ruta, uint nodo)
	{
		return m_pListaRegistroRutas[ruta].pListaNodos[nodo];
	}

	public uint GetSistemaRailesRuta(uint ruta)
	{
		return m_pListaRegistroRutas[ruta].uSistemaRailes;
	}

	/// <summary>
	/// Read and write must use the same field order. m_bOk is saved first and guards the rest, so
	/// an uninitialised manager saves only that flag. When reading, BorraVars resets all fields
	/// before any are loaded.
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
			m_pBicho = _pRW.savPtr(m_pBicho);
			_pRW.savSerialiseInstance(ref m_pRailPathTool);
			m_uNumRutas = _pRW.savType(m_uNumRutas);
			m_pListaRegistroRutas = _pRW.savSerialiseArray(m_pListaRegistroRutas);
			m_bRutaSeleccionada = _pRW.savType(m_bRutaSeleccionada);
			m_bSiguiendoRuta = _pRW.savType(m_bSiguiendoRuta);
			m_bRutaNormal = _pRW.savType(m_bRutaNormal);
			m_bGottaStop = _pRW.savType(m_bGottaStop);
			m_bPausado = _pRW.savType(m_bPausado);
			m_uCurrRuta = _pRW.savType(m_uCurrRuta);
			m_uCurrNodoRuta = _pRW.savType(m_uCurrNodoRuta);
			m_uCantidadDeEventosRuta = _pRW.savType(m_uCantidadDeEventosRuta);
		}
		return 0;
	}

	/// <summary>
	/// One target on a route: an edge id, plus a parameter along that edge that Goto passes to the
	/// tool's Mueve.
	/// </summary>
	public class TNodoRutaPredefinida : ISavRWSerialise
	{
		public uint uIdArista;

		public float fLambda;

		public int Serialise(ISavRW _pRW)
		{
			uIdArista = _pRW.savType(uIdArista);
			fLambda = _pRW.savType(fLambda);
			return 0;
		}
	}

	private class TRegRuta : ISavRWSerialise
	{
		public string szName;

		public uint uSistemaRailes;

		public bool bSentidoInicialDefecto;

		public uint uNumNodosRuta;

		public TNodoRutaPredefinida[] pListaNodos;

		public TRegRuta()
		{
			pListaNodos = null;
		}

		/// <summary>
		/// The node count is saved separately from the node array, so the two must agree after
		/// loading for Goto's bounds check to hold.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			szName = _pRW.savStandardSerialise(szName);
			uSistemaRailes = _pRW.savType(uSistemaRailes);
			bSentidoInicialDefecto = _pRW.savType(bSentidoInicialDefecto);
			uNumNodosRuta = _pRW.savType(uNumNodosRuta);
			pListaNodos = _pRW.savSerialiseArray(pListaNodos);
			return 0;
		}
	}
}
