/// <summary>
/// Handles hits by counting them per configured weapon type rather than by subtracting health, and
/// marks the owner destroyed once a counter reaches its threshold. Init reads flags, an explosion
/// distance, armour and a table of weapon rows from a CMsb block. RecibeImpacto is called for each
/// hit. It can first pass damage to the occupants of the owner's habitaculo, then updates the
/// matching counter, and on destruction zeroes the owner's life, notifies the passengers and
/// strikes each living one. PropagaDanio_Energia and MataPasajeros share m_CBicho_Iter, and each
/// initialises and ends it within one call.
/// </summary>
public class CGestorImpactosExacto : CGestorImpactosBase
{
	/// <summary>
	/// Set by the REPARTE_IMPACTO flag or SetReparteImpacto; while true, RecibeImpacto passes
	/// damage to the occupants before counting the hit.
	/// </summary>
	private bool m_bReparteImpacto;
	/// <summary>
	/// Subtracted from energy damage before it is split among occupants; damage at or below this
	/// value reaches nobody.
	/// </summary>
	private int m_iBlindaje;
	/// <summary>
	/// Bounds the search loop in GestionImpactoEnVehiculo; it stays 0 when there is no table, so
	/// that loop never reads the null array.
	/// </summary>
	private uint m_nNumOfArmas;
	private TConfigArma[] m_pListaConfiguracion;
	/// <summary>
	/// Once true, RecibeImpacto ignores every later impact, so the destruction sequence runs once;
	/// HayExplosion reports it.
	/// </summary>
	private bool m_bEstoyMuerto;
	/// <summary>
	/// Stored as a plain distance but squared before it is compared with Dist2Vector, which returns
	/// squared distance.
	/// </summary>
	private float m_fDistALaQueLasExplosionesMeHacenDanio;
	/// <summary>
	/// Reused by each traversal of a collected target list; Init and End bracket every use inside a
	/// single call.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

	public CGestorImpactosExacto()
	{
	}
	/// <summary>
	/// Returns 0 on success and 1 on failure, calling base.End on failure.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		int iResultado;
		uint nNumArgs;
		uint uCont;
		string pacNom;
		CMsb pMB_Config, pMB_Conf;
		iResultado = 1;

		// Drops any previous table and counters so that a repeated Init starts from the same
		// defaults as a fresh object.
		End();
		BorraVars();
		if (base.Init(pMsb) == 0)
		{
			SetTipoGestor(TTipoGestor.TG_EXACTO);

			pMB_Config = pMsb.FindKey("FLAGS");
			// Each indexed FLAGS entry is a name. ATENUA_IMPACTO hits an empty branch and unknown
			// names are skipped, so only REPARTE_IMPACTO changes state.
			uint nItems = (uint)pMB_Config.GetNumIndexed();
			for (uCont = 0; uCont < nItems; uCont++)
			{
				pacNom = pMB_Config.GetByIndex((int)uCont).GetStr();
				if (pacNom.Length > 0)
				{
					if (pacNom == "REPARTE_IMPACTO")
					{
						m_bReparteImpacto = true;
					}
					else if (pacNom == "ATENUA_IMPACTO")
					{
					}
				}
			}

			// The 100000 fallback matches BorraVars, so an absent key leaves the default
			// unchanged.
			m_fDistALaQueLasExplosionesMeHacenDanio = pMsb.FindKeyedFloat("DIST_A_LA_QUE_LAS_EXPLOSIONES_ME_HACEN_DANIO", 100000.0f);

			m_iBlindaje = pMsb.FindKeyedInt("BLINDAJE", 0);

			pMB_Conf = pMsb.FindKey("CONFIGURACION");
			// Each CONFIGURACION entry is one weapon row, with its name at index 0 and the
			// required hit count at index 1. With no rows the table stays null and m_nNumOfArmas
			// stays 0, so no impact can destroy the owner.
			nNumArgs = (uint)pMB_Conf.GetNumIndexed();
			if (nNumArgs > 0)
				m_pListaConfiguracion = Arrays.NewArray<TConfigArma>(nNumArgs);
			else
				m_pListaConfiguracion = null;

			if (m_pListaConfiguracion != null)
			{
				m_nNumOfArmas = nNumArgs;

				// Rellenamos la configuracion
				for (uCont = 0; uCont < nNumArgs; uCont++)
				{
					CMsb pMB_ConfArma = pMB_Conf.GetByIndex((int)uCont);
					uint pNumPacs;
					pNumPacs = (uint)pMB_ConfArma.GetNumIndexed();

					// Tipo del arma
					pacNom = pMB_ConfArma.GetByIndex(0).GetStr();
					if (pacNom.Length > 0)
					{
						if (pacNom == "PISTOLA" == true)
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.PISTOLA;
						else if (pacNom == "RIFLE" == true)
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.RIFLE;
						else if (pacNom == "METRALLETA" == true)
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.METRALLETA;
						else if (pacNom == "CANION" == true)
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.CANION;

						else if (pacNom == "EXPLOSION_MINA_ANTIPERSONAL" == true)
						{
							// Every explosion name shares TipoImpacto EXPLOSION and differs only
							// in TipoDeExplosion, which GestionImpactoEnVehiculo also compares.
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_MINA_ANTIPERSONAL;
						}
						else if (pacNom == "EXPLOSION_MINA_ANTICARRO" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_MINA_ANTICARRO;
						}
						else if (pacNom == "EXPLOSION_MINA_SUBMARINA" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_MINA_SUBMARINA;
						}
						else if (pacNom == "EXPLOSION_BOMBA" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_BOMBA;
						}
						else if (pacNom == "EXPLOSION_GRANADA" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_GRANADA;
						}
						else if (pacNom == "EXPLOSION_CANION" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_CANION;
						}
						else if (pacNom == "EXPLOSION_TANQUE" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_TANQUE;
						}
						else if (pacNom == "EXPLOSION_BAZOOKA" == true)
						{
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							m_pListaConfiguracion[uCont].TipoDeExplosion = TTipoExplosion.EXPLO_BAZOOKA;
						}
						else if (pacNom == "IMPACTO_SALVAJE" == true)
							m_pListaConfiguracion[uCont].TipoImpacto = CImpacto.TTipoImpacto.IMPACTO_SALVAJE;
					}

					// For example a row of RIFLE and 3 makes the third counted rifle hit destroy
					// the owner. Counters start at 0 here.
					m_pListaConfiguracion[uCont].nNumDisparosNecesarios = (uint)pMB_ConfArma.GetByIndex(1).GetInt();
					m_pListaConfiguracion[uCont].uNumDisparosActuales = 0;
				}
			}

			iResultado = 0;
		}

		if (iResultado != 0)
			base.End();

		return iResultado;
	}
	public override void End()
	{
		// Skipped when the base reports not ok, so calling End before Init or twice does nothing.
		if (IsOk() == true)
		{
			LiberaVars();
			base.End();
		}
	}
	public override int Attach(CBicho pBicho)
	{
		int iResultado;
		iResultado = 1;

		if (base.Attach(pBicho) == 0)
		{
			iResultado = 0;
		}

		return iResultado;

	}
	public override void Detach()
	{

		base.Detach();
	}
	/*	Getters/Setters */
	public void SetReparteImpacto(bool bReparte) {m_bReparteImpacto= bReparte;}
	/*	Reactividad */
	public override void RecibeImpacto(TMsgImpacto pImpactoStruct)
	{
		// Damage is propagated before the hit is counted, so the occupants also feel the hit that
		// destroys the vehicle.
		if ((pImpactoStruct != null) && (pImpactoStruct.pImpacto != null) && (m_bEstoyMuerto == false))
		{
			CHabitaculo pHabitaculo = GetBicho().GetHabitaculo();

			if ((pHabitaculo != null) && (m_bReparteImpacto == true))
				PropagaDanio(pHabitaculo, pImpactoStruct);

			GestionImpactoEnVehiculo(pImpactoStruct);

			// Passengers receive the destruction message before MataPasajeros strikes them.
			if (m_bEstoyMuerto == true)
			{
				GetBicho().SetVidaActual(0);

				if (pHabitaculo != null)
				{
					InformaPasajerosDeMuerte(pHabitaculo);
					MataPasajeros(pHabitaculo, pImpactoStruct);
				}
			}
		}
	}
	public override bool HayExplosion() { return m_bEstoyMuerto; }
	/****************/
	/* Serializacion */
	public override int Serialise(ISavRW _pRW)
	{
		// When reading, the fields are reset first so that a failed base load leaves defaults
		// rather than stale values.
		if (_pRW.IsReading())
			BorraVars();

		base.Serialise(_pRW);

		// The fields are read or written in this fixed order, which must match on both save and
		// load; m_CBicho_Iter is not saved.
		if (IsOk())
		{
			m_bReparteImpacto = _pRW.savType(m_bReparteImpacto);
			m_iBlindaje = _pRW.savType(m_iBlindaje);
			m_nNumOfArmas = _pRW.savType(m_nNumOfArmas);
			m_pListaConfiguracion = _pRW.savSerialiseArray(m_pListaConfiguracion);
			m_bEstoyMuerto = _pRW.savType(m_bEstoyMuerto);
			m_fDistALaQueLasExplosionesMeHacenDanio = _pRW.savType(m_fDistALaQueLasExplosionesMeHacenDanio);
		}

		return 0;
	}

	/* Privadas */
	private void BorraVars()
	{
		m_bReparteImpacto = false;
		m_iBlindaje = 0;
		m_nNumOfArmas = 0;
		m_pListaConfiguracion = null;
		m_bEstoyMuerto = false;
		m_fDistALaQueLasExplosionesMeHacenDanio = 100000.0f;
	}
	private void LiberaVars()
	{
		m_pListaConfiguracion = null;
	}
	/// <summary>
	/// Sends the destroyed-habitaculo message to every passenger in the list, dead or alive, inside
	/// a Begin/End traversal.
	/// </summary>
	private void InformaPasajerosDeMuerte(CHabitaculo pHabitaculo)
	{
		if (pHabitaculo != null)
		{
			pHabitaculo.Begin_RecorridoListaPasajeros();
			while (pHabitaculo.FinalListaPasajeros() == false)
			{
				pHabitaculo.GetPasajeroActual().pBicho.RecibeMensaje((int)TMensaje.MSG_HABITACULO_DESTRUIDO, null);
				pHabitaculo.NextPasajero();
			}
			pHabitaculo.End_RecorridoListaPasajeros();
		}
	}
	private void GestionImpactoEnVehiculo(TMsgImpacto pImpactoStruct)
	{
		if ((pImpactoStruct != null) && (pImpactoStruct.pImpacto != null))
		{
			uint uCont;
			bool bEncontrado = false;
			bool bEsElPropioBicho = false;
			float fDist;

			TVector3 vPosLocalImpacto = new TVector3();
			TVector3 vPosLocalProyectada = new TVector3();
			TVector3 vPosMundoProyectada = new TVector3();
			TAngulo angLocalAux = TAngulo.c_ZeroAng;

			// Finds the first row whose impact type matches; for explosions the subtype must match
			// as well. The increment runs once more after the match before the condition stops the
			// loop, which is why the check below uses uCont - 1. For example, a match at row 2
			// exits with uCont 3.
			for (uCont = 0; ((bEncontrado == false) && (uCont < m_nNumOfArmas)); uCont++)
			{
				bEncontrado = ((m_pListaConfiguracion[uCont].TipoImpacto == pImpactoStruct.pImpacto.GetInfo().TipoImpacto) &&
								((m_pListaConfiguracion[uCont].TipoImpacto != CImpacto.TTipoImpacto.EXPLOSION) ||
								(m_pListaConfiguracion[uCont].TipoDeExplosion == pImpactoStruct.pImpacto.GetInfo().TipoExplosion)));

				if (bEncontrado == true)
				{
					// For collision type 2, an explosion counts only if its origin lies in a
					// volume belonging to this same owner or near the owner's collision volume.
					// The origin is moved into local space, projected onto the volume with
					// tolerance 0.01, and moved back to world space for the distance.
					if ((GetBicho().GetTipoColision() == 2) && (m_pListaConfiguracion[uCont].TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION))
					{
						TAlgoEsquivable pAlgoEsqCol = pImpactoStruct.DescPosOrigen.pSector.CalcAlgoEsquivableContenedorDePunto(pImpactoStruct.DescPosOrigen.Posicion);
						if (pAlgoEsqCol != null)
							bEsElPropioBicho = (pAlgoEsqCol.EsUnBicho() && (pAlgoEsqCol.GetBicho() == GetBicho()));

						UtilVehiculos.UTV_Mundo2Local(pImpactoStruct.DescPosOrigen.Posicion, angLocalAux,
							GetBicho().GetpPos(), GetBicho().GetSector(), GetBicho().GetAngulo(),
							ref vPosLocalImpacto, ref angLocalAux);

						TAngulo angAux = new TAngulo();
						CVolColision.CalcProyeccionSobreVolColision(GetBicho().GetVolColision(), vPosLocalImpacto, ref vPosLocalProyectada, ref angAux, 0.01f);
						UtilVehiculos.UTV_Local2Mundo(vPosLocalProyectada, angLocalAux, GetBicho().GetpPos(), GetBicho().GetSector(), GetBicho().GetAngulo(), ref vPosMundoProyectada, ref angLocalAux);
						fDist = GlobalMembers.Dist2Vector(pImpactoStruct.DescPosOrigen.Posicion, vPosMundoProyectada);

						// With a threshold of 5, the hit counts when the squared distance is below
						// 25.
						if (bEsElPropioBicho || fDist < (m_fDistALaQueLasExplosionesMeHacenDanio * m_fDistALaQueLasExplosionesMeHacenDanio))
							m_pListaConfiguracion[uCont].uNumDisparosActuales++;
					}
					else
					{
						// Every other matching hit counts unconditionally.
						m_pListaConfiguracion[uCont].uNumDisparosActuales++;
					}
				}
			}

			if (bEncontrado == true)
			{
				// Checked even when a distant explosion was not counted. A row that needs 0 hits
				// therefore destroys the owner on its first matching impact.
				if (m_pListaConfiguracion[uCont - 1].uNumDisparosActuales >= m_pListaConfiguracion[uCont - 1].nNumDisparosNecesarios)
					m_bEstoyMuerto = true;
			}
		}
	}
	private void PropagaDanio(CHabitaculo pHabitaculo, TMsgImpacto pImpactoStruct)
	{
		// Dispatches on damage type. TD_UN_IMPACTO and TD_MUERTE_INSTANTANEA share the
		// single-victim path, and any other type propagates nothing.
		switch (pImpactoStruct.pImpacto.GetInfo().TipoDano)
		{
			case CImpacto.TTipoDano.TD_ENERGIA:
				PropagaDanio_Energia(pHabitaculo, pImpactoStruct);
				break;
			case CImpacto.TTipoDano.TD_MITAD_VIDA_INICIAL:
				PropagaDanio_MitadVida(pHabitaculo, pImpactoStruct);
				break;
			case CImpacto.TTipoDano.TD_UN_IMPACTO:
			case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
				PropagaDanio_Muerte(pHabitaculo, pImpactoStruct);
				break;
			default:
				break;
		}
	}
	private void PropagaDanio_Energia(CHabitaculo pHabitaculo, TMsgImpacto pImpactoStruct)
	{
		uint nNumOcupantesVivos, nNumOcupantesAMorir;
		float danoRealAMeter, dmgPorPax;
		CImpacto.TInfoImpacto info = new CImpacto.TInfoImpacto();
		TPasajero pPaxConductor = null, pPaxActual = null;
		CImpacto pImpactoParaJodar = new CImpacto();
		CBicho pBichoAJodarCuerpoYAlma;
		TMsgImpacto msgImpactoLocal = new TMsgImpacto();
		CLinkedListPtr<CBicho> pListBichitosAJodar = new CLinkedListPtr<CBicho>();

		info.CopyFrom(pImpactoStruct.pImpacto.GetInfo());
		// The death counter starts at the passenger count and drops for each occupant that is
		// already dead or dies here; reaching 0 means all of them died.
		nNumOcupantesVivos = nNumOcupantesAMorir = pHabitaculo.GetNumPasajeros();

		if ((info.iDano > m_iBlindaje) && (nNumOcupantesVivos > 0))
		{
			danoRealAMeter = (info.iDano - m_iBlindaje);
			// For example, 100 damage against armour 20 with 3 passengers gives 80 / 3 = 26.67,
			// which the +0.5 then int conversion rounds to 27 per passenger.
			dmgPorPax = (danoRealAMeter > 0) ? (danoRealAMeter / nNumOcupantesVivos) : 0.0f;
			pImpactoParaJodar.Set(info.TipoImpacto);
			pImpactoParaJodar.SetDano((int)(dmgPorPax + (0.5f)));

			msgImpactoLocal.pBicho = pImpactoStruct.pBicho;
			msgImpactoLocal.pImpacto = pImpactoParaJodar;

			/* Conductor */
			pPaxConductor = pHabitaculo.GetpConductor();

			/* Recorremos los pasajeros */
			pHabitaculo.Begin_RecorridoListaPasajeros();
			while (pHabitaculo.FinalListaPasajeros() == false)
			{
				// Living non-driver passengers are only collected here. They are struck after
				// End_RecorridoListaPasajeros, once the passenger traversal is closed.
				pPaxActual = pHabitaculo.GetPasajeroActual();
				if ((pPaxActual != pPaxConductor) && (pPaxActual.pBicho.EstaMuertoOMuriendo() == false))
				{
					pListBichitosAJodar.Inserta(pPaxActual.pBicho);
				}
				else if (pPaxActual.pBicho.EstaMuertoOMuriendo() == true)
				{
					// Counts already dead occupants, driver included. A living driver is neither
					// collected nor counted here.
					nNumOcupantesAMorir--;
				}

				pHabitaculo.NextPasajero();
			}
			pHabitaculo.End_RecorridoListaPasajeros();

			m_CBicho_Iter.Init(pListBichitosAJodar, true);
			bool bSiguenPaxesAparteDelConductor;
			// The all-dead notice below requires that at least one non-driver was struck.
			bSiguenPaxesAparteDelConductor = (pListBichitosAJodar.Cuenta() > 0);
			while (m_CBicho_Iter.IsAtEnd == false)
			{
				pBichoAJodarCuerpoYAlma = (CBicho)m_CBicho_Iter;
				pBichoAJodarCuerpoYAlma.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, msgImpactoLocal);
				if (pBichoAJodarCuerpoYAlma.EstaMuertoOMuriendo() == true)
					nNumOcupantesAMorir--;

				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();

			if (pPaxConductor != null)
			{
				// The driver is struck only if it is alive and either it is the last occupant
				// counted or it will survive the per-passenger damage. For example, with 27 per
				// passenger and a driver holding 20 life while others remain, the driver is
				// spared.
				if ((pPaxConductor.pBicho.EstaMuertoOMuriendo() == false) &&
					((nNumOcupantesAMorir == 1) || // Si solo queda el conductor get his free shot 
						(pPaxConductor.pBicho.GetVidaActual() > dmgPorPax)))
				{
					pBichoAJodarCuerpoYAlma = pPaxConductor.pBicho;
					pBichoAJodarCuerpoYAlma.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, msgImpactoLocal);
					if (pBichoAJodarCuerpoYAlma.EstaMuertoOMuriendo() == true)
						nNumOcupantesAMorir--;
					else
					{
						// A surviving driver of a GLOBO habitaculo is put back into the
						// forward-driving animation.
						if (pHabitaculo.GetTipo() == CHabitaculo.TType.GLOBO)
							pBichoAJodarCuerpoYAlma.Anim_SetSecLibre((uint)pHabitaculo.GetAnimConducirHaciaAdelante(), -1.0f, 1.0f);
					}
				}

			}

			// Fires only when every counted occupant died and the hit reached non-drivers.
			if ((nNumOcupantesAMorir == 0) && bSiguenPaxesAparteDelConductor && (pHabitaculo != null))
			{
				pHabitaculo.AvisaTodosLosPasajerosMuertos();
			}


		}
	}
	/// <summary>
	/// Strikes a single occupant with IMPACTO_SALVAJE. This is the driver when exactly one
	/// passenger is listed and a driver exists, and otherwise a random non-driver if one is
	/// returned.
	/// </summary>
	private void PropagaDanio_Muerte(CHabitaculo pHabitaculo, TMsgImpacto pImpactoStruct)
	{
		uint nNumOcupantesVivos;
		TPasajero pPaxConductor = pHabitaculo.GetpConductor();
		TPasajero pPaxAMorir = pHabitaculo.GetpConductor();
		CImpacto pMiniBomba = new CImpacto();
		TMsgImpacto pMensaje = new TMsgImpacto();

		nNumOcupantesVivos = pHabitaculo.GetNumPasajeros();

		if (nNumOcupantesVivos > 0)
		{
			pMiniBomba.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

			pMensaje.pBicho = pImpactoStruct.pBicho;
			pMensaje.pImpacto = pMiniBomba;

			 if (nNumOcupantesVivos == 1 && pPaxConductor != null)
                {
                    pPaxConductor.pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, pMensaje);
                }
                else
                {
                    pPaxAMorir = pHabitaculo.GetpRandPasajeroNoConductor();
                    if (pPaxAMorir != null)
                    {
                        pPaxAMorir.pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, pMensaje);
                    }
                }

		}
	}
	private void PropagaDanio_MitadVida(CHabitaculo pHabitaculo, TMsgImpacto pImpactoStruct) {}
	/// <summary>
	/// Collects every living passenger, driver included, before any is struck, then sends each one
	/// an IMPACTO_SALVAJE hit attributed to the original attacker.
	/// </summary>
	private void MataPasajeros(CHabitaculo pHabitaculo, TMsgImpacto pImpactoStruct)
	{
		TPasajero pPasajero;
		CImpacto pImpactoParaJodar = new CImpacto();
		CLinkedListPtr<CBicho> pListBichitosAJodar = new CLinkedListPtr<CBicho>();
		TMsgImpacto msgImpactoLocal = new TMsgImpacto();

		if (pHabitaculo != null)
		{
			//-------- rellenamos lista ------
			pHabitaculo.Begin_RecorridoListaPasajeros();
			while (pHabitaculo.FinalListaPasajeros() == false)
			{
				pPasajero = pHabitaculo.GetPasajeroActual();
				if (pPasajero.pBicho.EstaMuertoOMuriendo() == false)
					pListBichitosAJodar.Inserta(pPasajero.pBicho);

				pHabitaculo.NextPasajero();
			}
			pHabitaculo.End_RecorridoListaPasajeros();
			//--------------------------------

			m_CBicho_Iter.Init(pListBichitosAJodar, true);

			pImpactoParaJodar.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

			msgImpactoLocal.pBicho = pImpactoStruct.pBicho;
			msgImpactoLocal.pImpacto = pImpactoParaJodar;

			while (m_CBicho_Iter.IsAtEnd == false)
			{
				((CBicho)m_CBicho_Iter).RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, msgImpactoLocal);
				m_CBicho_Iter++;
			}

			m_CBicho_Iter.End();
		}
	}
	/****************/

	/**************AUXILIARES**************/
	class TConfigArma : ISavRWSerialise
	{
		public CImpacto.TTipoImpacto TipoImpacto;
		public TTipoExplosion TipoDeExplosion;
		public uint nNumDisparosNecesarios;
		public uint uNumDisparosActuales;

		public int Serialise(ISavRW _pRW)
		{
			// The enums are written as ints, and the field order must match between save and load.
			TipoImpacto = (CImpacto.TTipoImpacto)_pRW.savType((int)TipoImpacto);
			TipoDeExplosion = (TTipoExplosion)_pRW.savType((int)TipoDeExplosion);
			nNumDisparosNecesarios = _pRW.savType(nNumDisparosNecesarios);
			uNumDisparosActuales = _pRW.savType(uNumDisparosActuales);

			return 0;
		}
	}
}
