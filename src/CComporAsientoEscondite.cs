/*
 * Runs a seat that hides characters. Messages put characters into the embedded CEscondite and take
 * them out again, while m_Info counts who is inside and lists recent arrivals with a countdown.
 * While that list or the occupants need it, the seat stays in world list 4 and Run ages the list.
 * Passengers, seat animations and impacts go to sub-managers that Init builds from CMsb data and
 * Attach binds to the owning character. Serialise stores the impact handler's type so loading can
 * rebuild the same handler class.
 */
using System.Runtime.CompilerServices;
using Petardas;

public class CComporAsientoEscondite : CCompor
{
	/// <summary>
	/// Matches the default capacity that Init reads for CUANTOS_CABEN.
	/// </summary>
	private const int DEF_CUANTOS_CABEN = 1;

	/// <summary>
	/// Values of m_uestado; Run does its countdown and exit check only in ST_VISIBLE.
	/// </summary>
	private const uint ST_NADA = 0u;

	private const uint ST_VISIBLE = 1u;

	/// <summary>
	/// The entry code writes this as the literal 30: a new entry counts down over 30 Run calls to 0
	/// and is removed on the 31st.
	/// </summary>
	private const int TIEMPO_BICHO_VISIBLE = 30;

	private bool m_bActivo;

	private bool m_bSoloUsableUnaVez;

	private CGestorAnimAsiento m_pGestorAnimAsiento;

	private CGestorPasajerosEstandar m_pGestorPasajeros;

	/// <summary>
	/// Set to 1 when a character is hidden, back to 0 whenever the seat is taken out of world list
	/// 4.
	/// </summary>
	private uint m_uestado;

	/// <summary>
	/// Only the handler's type is stored, so MiSav can recreate the right handler class when
	/// loading.
	/// </summary>
	private CGestorImpactosBase.TTipoGestor m_TipoGestor;

	private CGestorImpactosBase m_pGestorImpactos;

	/// <summary>
	/// Handed to SetTipoBicho in Attach and after loading, so the seat's capacity, occupancy and
	/// visible list are published with its type.
	/// </summary>
	private TInfoAsientoEscondite m_Info = new TInfoAsientoEscondite();

	private CEscondite m_escondite = new CEscondite();

	/// <summary>
	/// Member iterator reused by estan_todos_muertos, which releases it with End after each scan.
	/// </summary>
	private CLinkedListPtrIterator<TInfoBichoEscondido> m_TInfoBichoEscondido_Iter = new CLinkedListPtrIterator<TInfoBichoEscondido>();

	public CComporAsientoEscondite()
	{
		// Stays false until the base Init succeeds; End checks this flag.
		m_bOk = false;
	}

	public override int Init(CMsb _pdata)
	{
		// Clearing any earlier setup first lets Init be called again on the same object.
		End();
		BorraVars();
		int result = base.Init(_pdata);
		// When the base returns 1, no keys are read; any other nonzero result reads the keys but
		// skips every sub-manager.
		if (result != 1)
		{
			m_Info.bsolocanijos = _pdata.FindKeyedBool("SOLO_CANIJOS", bValorDefecto: false);
			m_Info.bhayqueagacharse = _pdata.FindKeyedBool("AGACHARSE", bValorDefecto: false);
			m_Info.ucuantoscaben = (uint)_pdata.FindKeyedInt("CUANTOS_CABEN", 1);
			m_Info.ucuantoshay = 0u;
			if (result == 0)
			{
				// A missing GESTOR_ANIMACIONES section returns 1, which also skips the passenger
				// manager and SOLO_USABLE_UNA_VEZ.
				result = InitGestorAnimAsiento(_pdata);
			}
			if (result == 0)
			{
				result = InitGestorPasajeros(_pdata);
			}
			if (result == 0)
			{
				m_bSoloUsableUnaVez = _pdata.FindKeyedBool("SOLO_USABLE_UNA_VEZ", bValorDefecto: false);
			}
			CMsb cMsb = _pdata.FindKey("TIPO_RECEPCION_IMPACTO");
			if (cMsb != null)
			{
				string str = cMsb.GetStr();
				if (str.Length != 0)
				{
					// Only ENERGIA and EXACTO create a handler; any other string leaves it null
					// and m_TipoGestor at TG_VOID.
					if (Base.strcmp(str, "ENERGIA") == 0)
					{
						m_pGestorImpactos = new CGestorImpactosEnergia();
					}
					else if (Base.strcmp(str, "EXACTO") == 0)
					{
						m_pGestorImpactos = new CGestorImpactosExacto();
					}
				}
				if (m_pGestorImpactos != null)
				{
					CMsb pdata = _pdata.FindKey("RECEPTOR_IMPACTOS");
					// The impact handler's type is kept only when it and every earlier sub-handler
					// initialised successfully.
					if (m_pGestorImpactos.Init(pdata) == 0 && result == 0)
					{
						m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
						result = 0;
					}
				}
			}
		}
		// Any failure undoes the base initialisation, so IsOk stays false.
		if (result != 0)
		{
			base.End();
		}
		return result;
	}

	public override void End()
	{
		// Does nothing unless Init succeeded, which lets Init call it unconditionally.
		if (IsOk())
		{
			LiberaVars();
			base.End();
			m_bOk = false;
		}
	}

	public override void Run()
	{
		uint estado = m_uestado;
		if (estado == 1)
		{
			// Ages each visible entry by one tick and deletes the entries whose count is already
			// zero; BorraAct moves the iterator on, so it is advanced only in the countdown
			// branch.
			if (m_Info.BichosVisibles.Cuenta() != 0)
			{
				CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial> cLinkedListIterator = new CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial>(m_Info.BichosVisibles, true);
				while (!cLinkedListIterator.IsAtEnd)
				{
					TInfoAsientoEscondite.TItemHistorial tItemHistorial = (TInfoAsientoEscondite.TItemHistorial)cLinkedListIterator;
					if (tItemHistorial.uTiempoVisible != 0)
					{
						tItemHistorial.uTiempoVisible--;
						cLinkedListIterator++;
						continue;
					}
					tItemHistorial = null;
					cLinkedListIterator.BorraAct();
				}
			}
			// estan_todos_muertos is also true when nobody is hidden, so an empty seat leaves list
			// 4 at once.
			if (estan_todos_muertos() || (m_Info.BichosVisibles.Cuenta() == 0 && !m_pBicho.GetEncuesta().CompruebaEresTargetDeAlguien()))
			{
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 4u, bComunicaErrorSoloEnProcesoDeCarga: true);
				m_uestado = 0u;
			}
		}
		m_pBicho.GetHabitaculo().GetpConductor();
		if (m_pGestorPasajeros != null)
		{
			m_pGestorPasajeros.Run();
		}
		if (m_pGestorAnimAsiento != null)
		{
			m_pGestorAnimAsiento.Run();
		}
		ActualizaInfoCache();
	}

	public override void RecibeMensaje(int _imsg, object _uparam)
	{
		TMensaje tMensaje = (TMensaje)_imsg;
		switch (tMensaje)
		{
		case TMensaje.MSG_PASAJERO_RECIENENTRADO:
			OnPasajeroRecienEntrado((TMsgPasajeroAEntrar)_uparam);
			return;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
			OnPasajeroRecienEntrado_PostInit((TMsgPasajeroAEntrar)_uparam);
			return;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
			OnPasajeroRecienEntrado_PostCarga((TMsgPasajeroAEntrar)_uparam);
			return;
		case TMensaje.MSG_PASAJERO_RECIENSALIDO:
			OnPasajeroRecienSalido((TInfoPasajeroRecienSalido)_uparam);
			return;
		case TMensaje.MSG_ERES_IMPACTADO:
			// The hiding place sees the impact before the seat's own impact handler.
			m_escondite.Msg_EresImpactado((TMsgImpacto)_uparam);
			OnEresImpactado((TMsgImpacto)_uparam);
			return;
		case TMensaje.MSG_METE_BICHO_EN_ESCONDITE:
		{
			CBicho cBicho = (CBicho)_uparam;
			// Rejects the character when the seat is full, when only characters with flag 1024 may
			// enter, or when the insert fails. The break then reaches the check after the switch,
			// which returns.
			if (m_Info.ucuantoshay >= m_Info.ucuantoscaben || (m_Info.bsolocanijos && !cBicho.GetFlags().IsSet(1024u)) || m_escondite.InsertaBicho_Ret(cBicho) == 1)
			{
				break;
			}
			m_Info.ucuantoshay++;
			cBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
			// Idle mode 5 if the character prefers crouching, otherwise 1.
			cBicho.Anim_SetModoQuieto((TModoQuieto)((!cBicho.EstaPreferentementeAgachado()) ? 1 : 5));
			// Flag bit 4 shows the seat is already in list 4, so it is never inserted twice.
			if ((m_pBicho.GetEstadoListas().GetFlags() & 4u) == 0)
			{
				Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 4u, bComunicaErrorSoloEnProcesoDeCarga: true);
			}
			m_uestado = 1u;
			TInfoAsientoEscondite.TItemHistorial tItemHistorial = new TInfoAsientoEscondite.TItemHistorial();
			if (tItemHistorial != null)
			{
				tItemHistorial.pBicho = cBicho;
				tItemHistorial.uTiempoVisible = 30u;
				m_Info.BichosVisibles.InsUltimo(tItemHistorial);
			}
			return;
		}
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE:
		{
			TParam_MsgSacaBichoDeEscondite tParam_MsgSacaBichoDeEscondite = (TParam_MsgSacaBichoDeEscondite)_uparam;
			TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
			TAngulo tAngSalida = default(TAngulo);
			if (!CEscondite.CalculaPosDeSalidaDeEscondite(tDescriptorPosicion, ref tAngSalida, m_pBicho, tParam_MsgSacaBichoDeEscondite.pBichoASacar, tParam_MsgSacaBichoDeEscondite.vPosMapaDest))
			{
				// When no exit point is found, the character leaves where it stands, facing
				// opposite its current angle.
				tDescriptorPosicion.Posicion = tParam_MsgSacaBichoDeEscondite.pBichoASacar.GetPos();
				tDescriptorPosicion.pSector = tParam_MsgSacaBichoDeEscondite.pBichoASacar.GetSector();
				tAngSalida.SetResta(tParam_MsgSacaBichoDeEscondite.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
			}
			SacaBichoDeEscondite(tParam_MsgSacaBichoDeEscondite.pBichoASacar, tDescriptorPosicion, tAngSalida);
			return;
		}
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_ANG:
		{
			TParam_MsgSacaBichoDeEscondite_Ang tParam_MsgSacaBichoDeEscondite_Ang = (TParam_MsgSacaBichoDeEscondite_Ang)_uparam;
			TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
			TAngulo tAngSalida = default(TAngulo);
			calc_pos_salida(tParam_MsgSacaBichoDeEscondite_Ang.tAngDeseado, tDescriptorPosicion, ref tAngSalida);
			// With no valid direction around the seat, the character leaves where it stands, turned
			// 180 degrees from its current facing, as above.
			if (tDescriptorPosicion.pSector == null)
			{
				tDescriptorPosicion.Posicion = tParam_MsgSacaBichoDeEscondite_Ang.pBichoASacar.GetPos();
				tDescriptorPosicion.pSector = tParam_MsgSacaBichoDeEscondite_Ang.pBichoASacar.GetSector();
				tAngSalida.SetResta(tParam_MsgSacaBichoDeEscondite_Ang.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
			}
			SacaBichoDeEscondite(tParam_MsgSacaBichoDeEscondite_Ang.pBichoASacar, tDescriptorPosicion, tAngSalida);
			return;
		}
		}
		// This message bypasses position search: the caller supplies both position and angle.
		if (tMensaje != TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_EN_DESCPOS)
		{
			return;
		}
		TParam_MsgSacaBichoDeEsconditeEnDescPos tParam_MsgSacaBichoDeEsconditeEnDescPos = (TParam_MsgSacaBichoDeEsconditeEnDescPos)_uparam;
		SacaBichoDeEscondite(tParam_MsgSacaBichoDeEsconditeEnDescPos.pBichoASacar, tParam_MsgSacaBichoDeEsconditeEnDescPos.DescPos, tParam_MsgSacaBichoDeEsconditeEnDescPos.Angulo);
	}

	public override int Attach(CBicho pBicho)
	{
		int result = 0;
		base.Attach(pBicho);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTOESCONDITE, m_Info);
		m_pBicho.GetFlagsUsable().Set(524288u);
		m_pBicho.GetFlagsVisibilidad().Set(32);
		m_escondite.Init(pBicho);
		// The || stops at the first failure, so managers after it are not attached; Anim_Quieto
		// still runs either way.
		if (m_pGestorPasajeros.Attach(pBicho) == 1 || m_pGestorAnimAsiento.Attach(pBicho) == 1 || m_pGestorImpactos.Attach(pBicho) == 1)
		{
			result = 1;
		}
		pBicho.Anim_Quieto(true);
		return result;
	}

	public override void Detach()
	{
		// Reverses the flags and type set in Attach.
		m_pBicho.GetFlagsVisibilidad().Clear(32);
		m_pBicho.GetFlagsUsable().Clear(524288u);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
		m_pGestorPasajeros.Detach();
		base.Detach();
	}

	/// <summary>
	/// Puts fields back to their unconfigured values; capacity becomes 0 until Init reads
	/// CUANTOS_CABEN.
	/// </summary>
	private void BorraVars()
	{
		m_Info.ucuantoscaben = 0u;
		m_Info.ucuantoshay = 0u;
		m_Info.bsolocanijos = false;
		m_uestado = 0u;
		m_bSoloUsableUnaVez = false;
		m_pGestorAnimAsiento = null;
		m_pGestorPasajeros = null;
		m_TipoGestor = CGestorImpactosBase.TTipoGestor.TG_VOID;
		m_pGestorImpactos = null;
	}

	private void LiberaVars()
	{
		for (CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial> cLinkedListIterator = new CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial>(m_Info.BichosVisibles, true); !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
		{
			_ = (TInfoAsientoEscondite.TItemHistorial)cLinkedListIterator;
		}
		m_pGestorAnimAsiento = null;
		m_pGestorPasajeros = null;
		m_pGestorImpactos = null;
	}

	public override void PostInit()
	{
		m_pBicho.ActualizaPosicionZonaSeleccion();
	}

	public override void PostCarga()
	{
	}

	/// <summary>
	/// Shows the new passenger on the seat and registers it. A single-use seat then refuses further
	/// entries.
	/// </summary>
	private void OnPasajeroRecienEntrado(TMsgPasajeroAEntrar pPasajeroAEntrar)
	{
		if (m_pGestorAnimAsiento != null)
		{
			m_pGestorAnimAsiento.AsomaPasajero(pPasajeroAEntrar.pPasajero);
		}
		if (m_pGestorPasajeros != null)
		{
			m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, bPostCarga: false);
		}
		if (m_bSoloUsableUnaVez)
		{
			m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(bFlag: false);
		}
	}

	private void OnPasajeroRecienEntrado_PostInit(TMsgPasajeroAEntrar pPasajeroAEntrar)
	{
		if (m_pGestorAnimAsiento != null)
		{
			m_pGestorAnimAsiento.AsomaPasajero(pPasajeroAEntrar.pPasajero);
		}
		if (m_pGestorPasajeros != null)
		{
			m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, bPostCarga: false);
		}
		if (m_bSoloUsableUnaVez)
		{
			m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(bFlag: false);
		}
	}

	/// <summary>
	/// After loading, only the passenger manager is told. Animation and the single-use lock are not
	/// touched here.
	/// </summary>
	private void OnPasajeroRecienEntrado_PostCarga(TMsgPasajeroAEntrar pPasajeroAEntrar)
	{
		if (m_pGestorPasajeros != null)
		{
			m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, bPostCarga: false);
		}
	}

	private void OnPasajeroRecienSalido(TInfoPasajeroRecienSalido pPasajeroASalir)
	{
		if (m_pGestorAnimAsiento != null)
		{
			m_pGestorAnimAsiento.EscondePasajero(pPasajeroASalir.pBicho, pPasajeroASalir.uAsientoQueOcupaba, true);
		}
		if (m_pGestorPasajeros != null)
		{
			m_pGestorPasajeros.GestionPasajeroSaliendo(pPasajeroASalir);
		}
	}

	private void OnEresImpactado(TMsgImpacto pImpacto)
	{
		// With invulnerability on, a seat whose side is 0 ignores impacts unless its compartment
		// exists and holds no allies; otherwise every impact reaches the handler.
		if (!Globals.g_pJuego.IsInvulnerable() || m_pBicho.GetTipoBando() != 0 || (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
		{
			m_pGestorImpactos.RecibeImpacto(pImpacto);
		}
	}

	/// <summary>
	/// Returns 1 when the GESTOR_ANIMACIONES section is missing, so the section is required.
	/// </summary>
	private int InitGestorAnimAsiento(CMsb pMsb)
	{
		int result = 1;
		CMsb cMsb = pMsb.FindKey("GESTOR_ANIMACIONES");
		if (cMsb != null)
		{
			m_pGestorAnimAsiento = new CGestorAnimAsiento();
			if (m_pGestorAnimAsiento != null)
			{
				result = m_pGestorAnimAsiento.Init(cMsb);
			}
		}
		return result;
	}

	private int InitGestorPasajeros(CMsb pMsb)
	{
		int result = 1;
		CMsb cMsb = pMsb.FindKey("GESTOR_PASAJEROS");
		if (cMsb != null)
		{
			m_pGestorPasajeros = new CGestorPasajerosEstandar();
			if (m_pGestorPasajeros != null)
			{
				result = m_pGestorPasajeros.Init(cMsb);
			}
		}
		return result;
	}

	private void ActualizaInfoCache()
	{
		// The seat counts as still only when both managers report still.
		bool bQuieto = m_pGestorAnimAsiento.Quieto() && m_pGestorPasajeros.Quieto();
		PonQuieto(bQuieto);
	}

	private void PonQuieto(bool bQuieto)
	{
	}

	/// <summary>
	/// Scans the hidden list, stopping at the first living character. For example, [dead, alive,
	/// dead] stops after the second entry and returns false; an empty list returns true.
	/// </summary>
	private bool estan_todos_muertos()
	{
		bool hayVivo = false;
		m_TInfoBichoEscondido_Iter.Set(m_escondite.GetListaBichosEscondidos(), true);
		while (!hayVivo && !m_TInfoBichoEscondido_Iter.IsAtEnd)
		{
			TInfoBichoEscondido tInfoBichoEscondido = (TInfoBichoEscondido)m_TInfoBichoEscondido_Iter;
			hayVivo = !tInfoBichoEscondido.pBicho.EstaMuerto();
			m_TInfoBichoEscondido_Iter++;
		}
		m_TInfoBichoEscondido_Iter.End();
		return !hayVivo;
	}

	/// <summary>
	/// Searches for an exit point around the collision volume, fanning out from the wanted angle.
	/// For a wanted 0 degrees, the tries are 0, 10, 10, 0, 20, -10, 30, -20, 40 and so on. If
	/// nothing is found, pSector stays null and the caller falls back.
	/// </summary>
	private void calc_pos_salida(TAngulo _tAngDeseado, TDescriptorPosicion _tDescPosSalida, ref TAngulo _tAngSalida)
	{
		CMapa mapa = m_pBicho.GetSector().GetMapa();
		if (mapa != null)
		{
			bool sumarPaso = false;
			TVector3 _vPosLocalSalida = default(TVector3);
			TAngulo _tAngDeseado2 = _tAngDeseado;
			TAngulo tAngulo = TAngulo.MakeAnguloGrados(10f);
			TAngulo _tAngSalida2 = default(TAngulo);
			_tDescPosSalida.pSector = null;
			int intentos = 0;
			// The loop ends once a valid sector is found, or once every 10-degree direction
			// around the collision volume has been tried; the search repeats two angles on its
			// way, so that takes 38 tries.
			while (_tDescPosSalida.pSector == null && intentos < 38)
			{
				CVolColision.CalcPuntoSalidaVolColision(m_pBicho.GetVolColision(), _tAngDeseado2, ref _vPosLocalSalida, ref _tAngSalida2, 0.1f);
				// The point is computed relative to the seat; adding its position turns it into a
				// map position for FindSector3D.
				GlobalMembers.AddVector(ref _vPosLocalSalida, _vPosLocalSalida, m_pBicho.GetPos());
				TSector sector = mapa.FindSector3D(_vPosLocalSalida);
				if (sector != null && CSEC.SectorEsValido(sector, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0u))
				{
					_tDescPosSalida.Posicion = _vPosLocalSalida;
					_tDescPosSalida.pSector = sector;
					// The exit angle is the direction tried, not the angle
					// CalcPuntoSalidaVolColision writes.
					_tAngSalida = _tAngDeseado2;
					continue;
				}
				_tAngDeseado2.SetSuma(_tAngDeseado2, tAngulo);
				if (sumarPaso)
				{
					tAngulo.SetSuma(tAngulo, TAngulo.MakeAnguloGrados(10f));
				}
				else
				{
					tAngulo.SetResta(tAngulo, TAngulo.MakeAnguloGrados(10f));
				}
				// Negating the step after changing its size flips it to the other side of the
				// wanted angle on each failure.
				tAngulo.SetResta(TAngulo.c_ZeroAng, tAngulo);
				sumarPaso = !sumarPaso;
				intentos++;
			}
		}
	}

	private void SacaBichoDeEscondite(CBicho pBichoASacar, TDescriptorPosicion DescPosSalida, TAngulo AnguloSalida)
	{
		// A result of 1 means the release failed, and nothing is changed.
		if (m_escondite.SacaBichoEnPos_Ret(pBichoASacar, DescPosSalida, AnguloSalida) != 1)
		{
			m_Info.ucuantoshay--;
			bool borrado = false;
			CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial> cLinkedListIterator = new CLinkedListIterator<TInfoAsientoEscondite.TItemHistorial>(m_Info.BichosVisibles, true);
			while (!borrado && !cLinkedListIterator.IsAtEnd)
			{
				// Only the first visible entry for this character is removed.
				if (((TInfoAsientoEscondite.TItemHistorial)cLinkedListIterator).pBicho == pBichoASacar)
				{
					cLinkedListIterator.BorraAct();
					borrado = true;
				}
				else
				{
					cLinkedListIterator++;
				}
			}
			// Unlike Run, only the visible list decides here: the occupants' deaths and targeting
			// are not checked.
			if ((m_pBicho.GetEstadoListas().GetFlags() & 4u) != 0 && m_Info.BichosVisibles.Cuenta() == 0)
			{
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 4u, bComunicaErrorSoloEnProcesoDeCarga: true);
				m_uestado = 0u;
			}
		}
	}

	private int MiSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance(ref m_pGestorAnimAsiento);
		_pRW.savSerialiseInstance(ref m_pGestorPasajeros);
		// When reading, m_TipoGestor was restored just before MiSav, so the matching handler class
		// can be built before its data is read. TG_VOID leaves no handler and no impact data.
		if (_pRW.IsReading())
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTOESCONDITE, m_Info);
			if (m_TipoGestor != 0)
			{
				switch (m_TipoGestor)
				{
				case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
					m_pGestorImpactos = new CGestorImpactosEnergia();
					break;
				case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
					m_pGestorImpactos = new CGestorImpactosExacto();
					break;
				}
			}
		}
		if (m_pGestorImpactos != null)
		{
			m_pGestorImpactos.Serialise(_pRW);
		}
		return 0;
	}

	public override int Serialise(ISavRW _pRW)
	{
		// Reading starts from cleared fields so values from before the load do not remain.
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		// Fields are read and written in the same order; changing the order on one side breaks
		// saves made by the other.
		if (IsOk())
		{
			m_bActivo = _pRW.savType(m_bActivo);
			m_bSoloUsableUnaVez = _pRW.savType(m_bSoloUsableUnaVez);
			m_Info.Serialise(_pRW);
			m_escondite.Serialise(_pRW);
			m_uestado = _pRW.savType(m_uestado);
			// The handler type is stored as one byte.
			m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);
			MiSav(_pRW);
		}
		return 0;
	}
}
