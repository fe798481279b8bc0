/// <summary>
/// Drives a switch object. Init reads its on state, switch type, camera view, event names and the
/// token names of the creatures, cables and sibling switches it controls. PostInit turns those
/// tokens into object lists, sets the starting animation and registers the trigger events.
/// RecibeMensaje only raises flags, and Run acts on them. An act-on flag, set directly or by a
/// matching trigger event, sends messages chosen by the current state to the creatures and cables
/// and toggles the switch if any of them count as responding. Otherwise, pending sibling activate
/// or deactivate requests bring the switch in line with its siblings. Other code reads the switch
/// through the TINFOINTERRUPTOR set as the bicho's type info.
/// </summary>
public class CComporInterruptor : CCompor
{
	public enum TipoInterruptor
	{
		INTERRUPTOR = 4,
	}
	public class TTABLAINTERRUPTORES
	{
		public uint uTipo;

		public string pszNombre;
	}

	/// <summary>
	/// These are bit flags kept in m_uFlags. RecibeMensaje and on_trigger_msg set the message
	/// flags, and the Run branch that handles each one clears it.
	/// </summary>
	private const uint F_NULO = 0u;

	private const uint F_MSJ_ACTUASOBRE_RECIBIDO = 1u;

	private const uint F_EXAMINABLE = 2u;

	private const uint F_MSJ_HERMANO_ACTIVAR = 4u;

	private const uint F_MSJ_HERMANO_DESACTIVAR = 8u;

	private const string ID_MSB_TOKEN_LISTA_BICHOS_ELECTRIFICADOS = "TBICHOSELECTRIFICADOS";

	private const string ID_MSB_TOKEN_LISTA_BICHOS = "TBICHOSACTIVABLES";

	private const string ID_MSB_TOKEN_LISTA_CABLES = "TCABLESACTIVABLES";

	private const string ID_MSB_TOKEN_LISTA_HERMANOS = "TOKENS_HERMANOS";

	private const string ID_MSB_TIPO_INTERRUPTOR = "TIPO_INTERRUPTOR";

	private const uint TIEMPO_VENTANA_DRAMATICA_ABIERTA = 25u;

	private uint m_uFlags;

	private bool m_bTiempoVisualizacionLargo;

	/// <summary>
	/// These counts give the number of entries in the event arrays below. Loops use the counts, not
	/// the array lengths, and when a count is 0 the array may be null.
	/// </summary>
	private uint m_uNumEventosActivadores;

	private uint m_uNumEventosDesactivadores;

	private uint[] m_apEventosActivadores;

	private uint[] m_apEventosDesactivadores;

	private uint m_uEventoAlActivar;

	private uint m_uEventoAlDesactivar;

	/// <summary>
	/// SetTipoBicho hands this object to the bicho as its type info, so sibling switches read
	/// bEncendido and the camera data from it through GetInfoEspecial.
	/// </summary>
	private TINFOINTERRUPTOR m_tInfoInterruptor = new TINFOINTERRUPTOR();

	private CLinkedListPtr<CBicho> m_ListaBichosAActivar = new CLinkedListPtr<CBicho>();

	/// <summary>
	/// These token lists are filled by Init. PostInit empties them while it fills the matching
	/// pointer lists, and Serialise saves only the pointer lists.
	/// </summary>
	private CLinkedList<CToken> m_ListaNombresBichos = new CLinkedList<CToken>();

	private CLinkedListPtr<CCable> m_ListaCablesAActivar = new CLinkedListPtr<CCable>();

	private CLinkedList<CToken> m_ListaNombresCables = new CLinkedList<CToken>();

	private CLinkedListPtr<CBicho> m_ListaHermanos = new CLinkedListPtr<CBicho>();

	private CLinkedList<CToken> m_ListaTokensHermanos = new CLinkedList<CToken>();

	private CLinkedList<CToken> m_ListaNombresBichosElectrificados = new CLinkedList<CToken>();

	private CLinkedListPtr<CBicho> m_ListaBichosElectrificados = new CLinkedListPtr<CBicho>();

	/// <summary>
	/// Several methods reuse these iterators, each calling Set and then End, so two loops over the
	/// same iterator must not run inside one another.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	private CLinkedListPtrIterator<CCable> m_CCable_Iter = new CLinkedListPtrIterator<CCable>();

	/// <summary>
	/// GetTipoInterruptorPorNombre searches this table. Its codes equal the TI_ constants of
	/// TINFOINTERRUPTOR.
	/// </summary>
	private static TTABLAINTERRUPTORES[] GetTipoInterruptorPorNombre_pTabla = new TTABLAINTERRUPTORES[4]
	{
		new TTABLAINTERRUPTORES
		{
			uTipo = 0u,
			pszNombre = "NULO"
		},
		new TTABLAINTERRUPTORES
		{
			uTipo = 1u,
			pszNombre = "RUEDA"
		},
		new TTABLAINTERRUPTORES
		{
			uTipo = 2u,
			pszNombre = "PALANCA"
		},
		new TTABLAINTERRUPTORES
		{
			uTipo = 4u,
			pszNombre = "GENERICO"
		}
	};

	public override int Init(CMsb _pMsb)
	{
		// result never changes, so Init returns 0 even when base.Init fails. In that case only
		// ENCENDIDO and TIEMPOVISUALIZACIONLARGO have been read.
		int result = 0;
		// Every field is reset first, so any key missing from the block leaves a known default.
		BorraVars();
		if (result == 0)
		{
			CMsb cMsb = _pMsb.FindKey("ENCENDIDO");
			if (cMsb != null)
			{
				m_tInfoInterruptor.bEncendido = cMsb.GetBool();
			}
			else
			{
				m_tInfoInterruptor.bEncendido = false;
			}
		}
		if (result == 0)
		{
			CMsb cMsb2 = _pMsb.FindKey("TIEMPOVISUALIZACIONLARGO");
			if (cMsb2 != null)
			{
				m_tInfoInterruptor.bTiempoVisualizacionLargo = cMsb2.GetBool();
			}
			else
			{
				m_tInfoInterruptor.bTiempoVisualizacionLargo = false;
			}
		}
		if (base.Init(_pMsb) == 0)
		{
			InicializarListaTokensHermanos(_pMsb);
			CargaListaBichosElectrificados(_pMsb);
			// This default applies only when the key is absent. A present but unrecognised name
			// maps to 0 through the table: "palanca" gives 2, while "rueda2" gives 0.
			m_tInfoInterruptor.uTipoInterruptor = 4u;
			if (_pMsb.FindKey("TIPO_INTERRUPTOR") != null)
			{
				string nombreTipo = _pMsb.FindKeyedStr("TIPO_INTERRUPTOR", "");
				m_tInfoInterruptor.uTipoInterruptor = GetTipoInterruptorPorNombre(nombreTipo);
			}
			CMsb cMsb3 = _pMsb.FindKey("TBICHOSACTIVABLES");
			if (cMsb3 != null)
			{
				int numBichos = cMsb3.GetNumIndexed();
				for (int i = 0; i < numBichos; i++)
				{
					string nombreBicho = cMsb3.GetByIndex(i).GetStr();
					CToken tokenBicho = new CToken();
					tokenBicho.SetString(nombreBicho);
					// InsPrimero prepends, so this list ends up in reverse file order. PostInit
					// pops from the front and prepends again, which restores file order: A,B,C
					// becomes C,B,A here and A,B,C in m_ListaBichosAActivar.
					m_ListaNombresBichos.InsPrimero(tokenBicho);
				}
			}
			CMsb cMsb4 = _pMsb.FindKey("TCABLESACTIVABLES");
			if (cMsb4 != null)
			{
				int numCables = cMsb4.GetNumIndexed();
				for (int j = 0; j < numCables; j++)
				{
					CMsb entradaCable = cMsb4.GetByIndex(j);
					CToken tokenCable = new CToken();
					string nombreCableMsb = entradaCable.GetStr();
					tokenCable.SetString(nombreCableMsb);
					m_ListaNombresCables.InsPrimero(tokenCable);
				}
			}
			CMsb cMsb5 = _pMsb.FindKey("POSCAMARA");
			if (cMsb5 != null)
			{
				// A camera block makes the switch examinable. Without one, PostInit may borrow a
				// sibling's view.
				m_uFlags |= F_EXAMINABLE;
				string nombreEscenario = cMsb5.FindKeyedStr("ESC", "Desconocido");
				// "Desconocido" is the fallback for a missing ESC key. In that case uEscenario
				// keeps the 0 set by BorraVars.
				if (Base.stricmp(nombreEscenario, "Desconocido") != 0)
				{
					m_tInfoInterruptor.InfoVentanaDramatica.uEscenario = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
				}
				cMsb5.FindKeyedVector3("XYZ", ref m_tInfoInterruptor.InfoVentanaDramatica.Pos.Posicion, TVector3.Zero);
				// The sector is searched on the map of uEscenario at XYZ, which is zero when the
				// key is missing. Both values must be set before this line.
				m_tInfoInterruptor.InfoVentanaDramatica.Pos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(m_tInfoInterruptor.InfoVentanaDramatica.uEscenario).FindSector3D(m_tInfoInterruptor.InfoVentanaDramatica.Pos.Posicion);
			}
			// The zoom defaults to 1 when absent, even though BorraVars set it to 0.
			m_tInfoInterruptor.InfoVentanaDramatica.fNivelZoom = _pMsb.FindKeyedFloat("NIVELZOOM", 1f);
			CMsb cMsb6 = _pMsb.FindKey("ANGGIRO");
			if (cMsb6 != null)
			{
				cMsb6.GetAngulo(ref m_tInfoInterruptor.InfoVentanaDramatica.AngGiro);
			}
			cMsb6 = _pMsb.FindKey("ANGINCL");
			if (cMsb6 != null)
			{
				cMsb6.GetAngulo(ref m_tInfoInterruptor.InfoVentanaDramatica.AngIncl);
			}
			string nombreEvento = _pMsb.FindKeyedStr("EVENTO_AL_ACTIVARSE", "");
			if (nombreEvento.Length > 0)
			{
				// Str2Fli turns the event name into an id. An id of 0 means
				// CambiarEstadoActivacionInterruptor launches nothing.
				m_uEventoAlActivar = Base.Str2Fli(nombreEvento);
			}
			nombreEvento = _pMsb.FindKeyedStr("EVENTO_AL_DESACTIVARSE", "");
			if (nombreEvento.Length > 0)
			{
				m_uEventoAlDesactivar = Base.Str2Fli(nombreEvento);
			}
			// While the switch is off, activator events set the act-on flag; while it is on,
			// deactivator events do (see on_trigger_msg).
			m_uNumEventosActivadores = registra_eventos(_pMsb.FindKey("EVENTOS_ACTIVADORES"), ref m_apEventosActivadores);
			m_uNumEventosDesactivadores = registra_eventos(_pMsb.FindKey("EVENTOS_DESACTIVADORES"), ref m_apEventosDesactivadores);
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Attach(CBicho _pBicho)
	{
		int result = 1;
		// Returns 1 unless the component is initialised, the bicho is non-null and base.Attach
		// returns 0.
		if (IsOk() && _pBicho != null && base.Attach(_pBicho) == 0)
		{
			SetTipoBicho();
			// The cursor flag is set here only when POSCAMARA was present.
			// EstableceVentanaDramaticaInicial sets it later for switches that borrow a sibling's
			// view.
			m_pBicho.GetFlagsUsable().Set(67108864u);
			if ((m_uFlags & F_EXAMINABLE) != 0)
			{
				m_pBicho.GetFlagsCursor().Set(32u);
			}
			result = 0;
		}
		return result;
	}

	public override void Detach()
	{
		base.Detach();
	}

	public override void RecibeMensaje(int _iMensaje, object objParam)
	{
		// Only the MSG_TRIGGER case reads the container, using its m_uint as the event id.
		MsgTypeContainer msgTypeContainer = objParam as MsgTypeContainer;
		switch ((TMensaje)_iMensaje)
		{
		case TMensaje.MSG_TRIGGER:
			on_trigger_msg(msgTypeContainer.m_uint);
			break;
		case TMensaje.MSG_ACTUASOBRE:
			// Messages only set flags; the work happens in the next Run.
			m_uFlags |= F_MSJ_ACTUASOBRE_RECIBIDO;
			break;
		case TMensaje.MSG_ACTIVATE:
			m_uFlags |= F_MSJ_HERMANO_ACTIVAR;
			break;
		case TMensaje.MSG_DESACTIVATE:
			m_uFlags |= F_MSJ_HERMANO_DESACTIVAR;
			break;
		}
	}

	public override void Run()
	{
		if (!IsOk())
		{
			return;
		}
		// An act-on request takes priority. Sibling requests wait for a Run with no act-on flag
		// pending.
		if ((m_uFlags & F_MSJ_ACTUASOBRE_RECIBIDO) != 0)
		{
			// This mask is the complement of 1, so it clears only F_MSJ_ACTUASOBRE_RECIBIDO.
			m_uFlags &= 4294967294u;
			// All three calls use the state from before the toggle, because
			// CambiarEstadoActivacionInterruptor runs afterwards.
			uint numElectrificados = MandarMsgABichosElectrificados();
			uint numActivables = MandarMsgABichosActivables();
			uint numCables = ActivarCables();
			// The switch toggles only if something counted. Electrified creatures and cables
			// always count in full, activable creatures only when they answered. For example, with
			// no cables, no electrified creatures and two activables that both leave m_bool false,
			// the sum is 0 and the switch stays as it was.
			if (numElectrificados + numActivables + numCables != 0)
			{
				CambiarEstadoActivacionInterruptor();
				if (m_ListaHermanos.Cuenta() != 0)
				{
					AvisarInterruptoresHermanos(m_tInfoInterruptor.bEncendido);
				}
			}
		}
		else
		{
			GestionarSincronizacionHermano();
		}
	}

	public override void PostInit()
	{
		// Siblings must be resolved before EstableceVentanaDramaticaInicial looks through them.
		EstablecerSecuenciaInicial();
		RellenarListaHermanos();
		RellenarListaBichosElectrificados();
		EstableceVentanaDramaticaInicial();
		// Each outer pass drains all creature names but takes only one cable name, so the outer
		// loop repeats until both lists are empty. Tokens that match no object are dropped.
		while (m_ListaNombresBichos.Cuenta() != 0 || m_ListaNombresCables.Cuenta() != 0)
		{
			while (m_ListaNombresBichos.Cuenta() != 0)
			{
				CToken item = null;
				if (m_ListaNombresBichos.SacaPrimero(ref item))
				{
					CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(item.GetString());
					if (bichoPorToken != null)
					{
						m_ListaBichosAActivar.InsPrimero(bichoPorToken);
					}
				}
			}
			if (m_ListaNombresCables.Cuenta() == 0)
			{
				continue;
			}
			CToken nombreCable = null;
			if (m_ListaNombresCables.SacaPrimero(ref nombreCable))
			{
				CCable cCable = Globals.g_pMundo.FindCablePorToken(nombreCable.GetString());
				if (cCable != null)
				{
					m_ListaCablesAActivar.InsPrimero(cCable);
				}
			}
		}
		// Registers this bicho with the world's Intendencia once for each trigger event id.
		for (uint i = 0u; i < m_uNumEventosActivadores; i++)
		{
			Globals.g_pMundo.GetIntendencia().Registra(m_apEventosActivadores[i], m_pBicho);
		}
		for (uint i = 0u; i < m_uNumEventosDesactivadores; i++)
		{
			Globals.g_pMundo.GetIntendencia().Registra(m_apEventosDesactivadores[i], m_pBicho);
		}
	}

	public override void PostCarga()
	{
		// After a load, this registers m_tInfoInterruptor as the bicho's type info again.
		SetTipoBicho();
	}

	private void SetTipoBicho()
	{
		m_pBicho.SetTipoBicho(TipoBicho.TPB_INTERRUPTOR, m_tInfoInterruptor);
	}

	private CBicho GetPtrBicho(string _pszToken)
	{
		return Globals.g_pMundo.GetBichoPorToken(_pszToken);
	}

	private void BorraVars()
	{
		m_uFlags = F_NULO;
		m_tInfoInterruptor.bEncendido = false;
		m_tInfoInterruptor.uTipoInterruptor = 0u;
		m_tInfoInterruptor.bTiempoVisualizacionLargo = false;
		m_tInfoInterruptor.InfoVentanaDramatica.uEscenario = 0u;
		m_tInfoInterruptor.InfoVentanaDramatica.Pos.Posicion = TVector3.Zero;
		m_tInfoInterruptor.InfoVentanaDramatica.Pos.pSector = null;
		m_tInfoInterruptor.InfoVentanaDramatica.AngGiro.Set(TAngulo.c_ZeroAng);
		m_tInfoInterruptor.InfoVentanaDramatica.AngIncl.Set(TAngulo.c_ZeroAng);
		m_tInfoInterruptor.InfoVentanaDramatica.fNivelZoom = 0f;
		m_uNumEventosActivadores = 0u;
		m_apEventosActivadores = null;
		m_uNumEventosDesactivadores = 0u;
		m_apEventosDesactivadores = null;
		m_uEventoAlActivar = 0u;
		m_uEventoAlDesactivar = 0u;
	}

	private void LiberaVars()
	{
		m_apEventosActivadores = null;
		m_apEventosDesactivadores = null;
	}

	/// <summary>
	/// Returns the number of indexed entries and fills a new array with their Str2Fli ids. For a
	/// null block or an empty one, it returns 0 and leaves _apLista untouched.
	/// </summary>
	private uint registra_eventos(CMsb _pBlockList, ref uint[] _apLista)
	{
		uint numEventos = 0u;
		if (_pBlockList != null)
		{
			numEventos = (uint)_pBlockList.GetNumIndexed();
			if (numEventos != 0)
			{
				_apLista = new uint[numEventos];
				for (uint i = 0u; i < numEventos; i++)
				{
					_apLista[i] = Base.Str2Fli(_pBlockList.GetByIndex((int)i).GetStr());
				}
			}
		}
		return numEventos;
	}

	private void on_trigger_msg(uint _uEv)
	{
		// The on state picks which list is checked: while off, only activator events count; while
		// on, only deactivator events do.
		bool esEventoDisparador = ((!m_tInfoInterruptor.bEncendido) ? evento_esta_en_lista(_uEv, m_uNumEventosActivadores, m_apEventosActivadores) : evento_esta_en_lista(_uEv, m_uNumEventosDesactivadores, m_apEventosDesactivadores));
		if (esEventoDisparador)
		{
			m_uFlags |= F_MSJ_ACTUASOBRE_RECIBIDO;
		}
	}

	private bool evento_esta_en_lista(uint _uEv, uint _uNumEvs, uint[] _pLista)
	{
		bool result = false;
		// This is a linear search that stops at the first match. With _uNumEvs 0 the array is
		// never read, so it may be null.
		for (uint i = 0u; !result && i < _uNumEvs; i++)
		{
			result = _pLista[i] == _uEv;
		}
		return result;
	}

	private void CambiarEstadoActivacionInterruptor()
	{
		// Flips the state, then plays 768 if the switch is now on or 769 if it is now off. It then
		// notifies the siblings and launches the matching event if one was set.
		m_tInfoInterruptor.bEncendido = !m_tInfoInterruptor.bEncendido;
		if (m_tInfoInterruptor.bEncendido)
		{
			m_pBicho.Anim_SetSecLibre(768u, -1f, 1f);
			AvisarInterruptoresHermanos(bActivar: true);
			if (m_uEventoAlActivar != 0)
			{
				Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlActivar);
			}
			return;
		}
		m_pBicho.Anim_SetSecLibre(769u, -1f, 1f);
		AvisarInterruptoresHermanos(bActivar: false);
		if (m_uEventoAlDesactivar != 0)
		{
			Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlDesactivar);
		}
	}

	private void RellenarListaBichosElectrificados()
	{
		while (m_ListaNombresBichosElectrificados.Cuenta() != 0)
		{
			CToken item = null;
			if (m_ListaNombresBichosElectrificados.SacaPrimero(ref item))
			{
				CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(item.GetString());
				if (bichoPorToken != null)
				{
					m_ListaBichosElectrificados.InsPrimero(bichoPorToken);
				}
			}
		}
	}

	private void AvisarInterruptoresHermanos(bool bActivar)
	{
		// The message is 255 when bActivar is true and 256 otherwise.
		int mensaje = (bActivar ? 255 : 256);
		m_CBicho_Iter.Set(m_ListaHermanos);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho cBicho = m_CBicho_Iter;
			// Each sibling's type info must be a TINFOINTERRUPTOR. Only siblings in a different
			// state get a message. When such a sibling toggles in its own Run and notifies back,
			// this switch already matches, so the exchange stops after one round.
			if (((TINFOINTERRUPTOR)cBicho.GetInfoEspecial()).bEncendido != m_tInfoInterruptor.bEncendido)
			{
				cBicho.RecibeMensaje(mensaje);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
	}

	private void InicializarListaTokensHermanos(CMsb _pMsb)
	{
		CMsb cMsb = _pMsb.FindKey("TOKENS_HERMANOS");
		if (cMsb != null)
		{
			int numIndexed = cMsb.GetNumIndexed();
			for (int i = 0; i < numIndexed; i++)
			{
				string str = cMsb.GetByIndex(i).GetStr();
				CToken cToken = new CToken();
				cToken.SetString(str);
				m_ListaTokensHermanos.InsPrimero(cToken);
			}
		}
	}

	private void GestionarSincronizacionHermano()
	{
		if ((m_uFlags & F_MSJ_HERMANO_ACTIVAR) != 0)
		{
			// The masks are the complements of 4 and 8, so each clears only the flag just handled.
			// If both flags are set, activate is handled first and deactivate waits for a later
			// Run.
			m_uFlags &= 4294967291u;
			// The switch toggles only when its state differs from the request, so a repeated
			// request changes nothing.
			if (!m_tInfoInterruptor.bEncendido)
			{
				CambiarEstadoActivacionInterruptor();
			}
		}
		else if ((m_uFlags & F_MSJ_HERMANO_DESACTIVAR) != 0)
		{
			m_uFlags &= 4294967287u;
			if (m_tInfoInterruptor.bEncendido)
			{
				CambiarEstadoActivacionInterruptor();
			}
		}
	}

	private void EstablecerSecuenciaInicial()
	{
		// 768 is the sequence used while on and 769 the one used while off, as in
		// CambiarEstadoActivacionInterruptor. The length of 768 is passed for either sequence.
		uint secuencia = ((!m_tInfoInterruptor.bEncendido) ? 769u : 768u);
		m_pBicho.Anim_SetSecLibre(secuencia, m_pBicho.Anim_GetLongitudSecuencia(768u));
	}

	private void RellenarListaHermanos()
	{
		while (m_ListaTokensHermanos.Cuenta() != 0)
		{
			CToken item = null;
			if (m_ListaTokensHermanos.SacaPrimero(ref item))
			{
				CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(item.GetString());
				if (bichoPorToken != null)
				{
					m_ListaHermanos.InsPrimero(bichoPorToken);
				}
			}
		}
	}

	private void EstableceVentanaDramaticaInicial()
	{
		TInfoPosDramatica tInfoPosDramatica = new TInfoPosDramatica();
		TINFOINTERRUPTOR infoHermano = null;
		bool encontrado = false;
		// Only a switch without its own camera block borrows a view, taking it from the first
		// sibling whose view has a sector.
		if ((m_uFlags & F_EXAMINABLE) == 0)
		{
			m_CBicho_Iter.Set(m_ListaHermanos);
			while (!m_CBicho_Iter.IsAtEnd && !encontrado)
			{
				infoHermano = (TINFOINTERRUPTOR)((CBicho)m_CBicho_Iter).GetInfoEspecial();
				infoHermano.GetDatosPosVentanaDramatica(tInfoPosDramatica);
				// A non-null sector is the sign that a sibling holds a usable view.
				encontrado = tInfoPosDramatica.Pos.pSector != null;
				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();
			if (encontrado)
			{
				m_uFlags |= F_EXAMINABLE;
				m_pBicho.GetFlagsCursor().Set(32u);
				// infoHermano is the sibling whose view matched, since the loop stops as soon
				// as encontrado is set.
				infoHermano.GetDatosPosVentanaDramatica(m_tInfoInterruptor.InfoVentanaDramatica);
				m_tInfoInterruptor.bTiempoVisualizacionLargo = infoHermano.bTiempoVisualizacionLargo;
			}
		}
	}

	private void CargaListaBichosElectrificados(CMsb _pMsb)
	{
		CMsb cMsb = _pMsb.FindKey("TBICHOSELECTRIFICADOS");
		if (cMsb != null)
		{
			int numIndexed = cMsb.GetNumIndexed();
			for (int i = 0; i < numIndexed; i++)
			{
				string str = cMsb.GetByIndex(i).GetStr();
				CToken cToken = new CToken();
				cToken.SetString(str);
				m_ListaNombresBichosElectrificados.InsPrimero(cToken);
			}
		}
	}

	private uint MandarMsgABichosActivables()
	{
		uint numRespuestas = 0u;
		MsgTypeContainer msgTypeContainer = new MsgTypeContainer();
		// The same container goes to every receiver. A receiver counts when m_bool is true after
		// its call.
		m_CBicho_Iter.Set(m_ListaBichosAActivar);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho cBicho = m_CBicho_Iter;
			if (m_tInfoInterruptor.bEncendido)
			{
				cBicho.RecibeMensaje(226, msgTypeContainer);
			}
			else
			{
				cBicho.RecibeMensaje(227, msgTypeContainer);
			}
			m_CBicho_Iter++;
			if (msgTypeContainer.m_bool)
			{
				numRespuestas++;
			}
		}
		m_CBicho_Iter.End();
		return numRespuestas;
	}

	private uint MandarMsgABichosElectrificados()
	{
		m_CBicho_Iter.Set(m_ListaBichosElectrificados);
		while (!m_CBicho_Iter.IsAtEnd)
		{
			CBicho cBicho = m_CBicho_Iter;
			if (m_tInfoInterruptor.bEncendido)
			{
				cBicho.RecibeMensaje(158);
			}
			else
			{
				cBicho.RecibeMensaje(159);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
		// Returns the list size, not a count of responses, so any electrified creature makes Run
		// toggle the switch.
		return m_ListaBichosElectrificados.Cuenta();
	}

	private uint ActivarCables()
	{
		m_CCable_Iter.Set(m_ListaCablesAActivar);
		while (!m_CCable_Iter.IsAtEnd)
		{
			CCable cCable = m_CCable_Iter;
			if (m_tInfoInterruptor.bEncendido)
			{
				cCable.Electrifica();
			}
			else
			{
				cCable.Deselectrifica();
			}
			m_CCable_Iter++;
		}
		m_CCable_Iter.End();
		// Likewise returns the cable count, whatever the cables did.
		return m_ListaCablesAActivar.Cuenta();
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load, every field is reset before reading.
			BorraVars();
		}
		base.Serialise(_pRW);
		// The reads and writes below share one order, so a saved game only loads correctly if that
		// order stays the same.
		if (IsOk())
		{
			m_tInfoInterruptor.Serialise(_pRW);
			m_uFlags = _pRW.savType(m_uFlags);
			m_bTiempoVisualizacionLargo = _pRW.savType(m_bTiempoVisualizacionLargo);
			// Only the resolved pointer lists are saved; the token lists are already empty after
			// PostInit.
			_pRW.SavSerialisePtrList(m_ListaBichosAActivar);
			_pRW.SavSerialisePtrList(m_ListaCablesAActivar);
			_pRW.SavSerialisePtrList(m_ListaHermanos);
			_pRW.SavSerialisePtrList(m_ListaBichosElectrificados);
			m_uNumEventosActivadores = _pRW.savType(m_uNumEventosActivadores);
			m_uNumEventosDesactivadores = _pRW.savType(m_uNumEventosDesactivadores);
			m_apEventosActivadores = _pRW.savStandardSerialise(m_apEventosActivadores);
			m_apEventosDesactivadores = _pRW.savStandardSerialise(m_apEventosDesactivadores);
			m_uEventoAlActivar = _pRW.savType(m_uEventoAlActivar);
			m_uEventoAlDesactivar = _pRW.savType(m_uEventoAlDesactivar);
		}
		return 0;
	}

	public static uint GetTipoInterruptorPorNombre(string _pszNombre)
	{
		uint result = 0u;
		bool encontrado = false;
		// Matches case-insensitively and stops at the first hit. An unmatched name returns 0, the
		// NULO entry.
		for (int i = 0; i < GetTipoInterruptorPorNombre_pTabla.Length && !encontrado; i++)
		{
			if (Base.stricmp(GetTipoInterruptorPorNombre_pTabla[i].pszNombre, _pszNombre) == 0)
			{
				result = GetTipoInterruptorPorNombre_pTabla[i].uTipo;
				encontrado = true;
			}
		}
		return result;
	}
}
