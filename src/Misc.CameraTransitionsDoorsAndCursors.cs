/*
 * Static helpers for the game's camera, doors and cursor logic, all reading shared state through
 * Globals.g_pJuego and Globals.g_pMundo. One group decides where the viewer is centred when a
 * position changes, falling back to computed or transfer-based angles when the first attempt
 * fails. Another decides whether the selected ally can use a door or sector door from its flags,
 * what it carries and its physical state. The cursor helpers decide, per physical state of the
 * selected character, whether the thing under the cursor reacts.
 * SeleccionaCombinacionDeItemsDisponibles turns a character's flags and state into one combination
 * value, checked in a fixed order.
 */
using System;

public partial class Misc
{
	/// <summary>
	/// Scans allies first, then chusmas, and stops at the first one found peeking into iEscenario
	/// through a window, door, ladder or ladder access; both loops test !result so the scan ends as
	/// soon as one match is found.
	/// </summary>
	public static bool GetHayAlgunBichoControlableAsomadoAlEscenario(int iEscenario)
	{
		bool result = false;
		// Ally ids 1 to 11 are visited, but the id with value 11 is skipped, so ids 1 to 10 are
		// checked.
		for (int i = 1; i < 12 && !result; i++)
		{
			if (i != 11)
			{
				// Ids with no character behind them return null and are skipped.
				CBicho punteroAliadoPorId = IdAliado.GetPunteroAliadoPorId((IdAliado.Val)i);
				if (punteroAliadoPorId != null)
				{
					// Each of the four checks needs both the looking state and a matching target
					// scenario; for example an ally looking through a window at scenario 3 matches
					// only when iEscenario is 3.
					bool bAsomado = punteroAliadoPorId.CompruebaEstaMirandoPorVentana() && punteroAliadoPorId.GetEscenarioAlQueMiroPorVentana() == iEscenario;
					bAsomado = (bAsomado || (punteroAliadoPorId.CompruebaEstaMirandoPorPuerta() && punteroAliadoPorId.GetEscenarioAlQueMiroPorPuerta() == iEscenario));
					bAsomado = (bAsomado || (punteroAliadoPorId.CompruebaEstaMirandoPorEscala() && punteroAliadoPorId.GetEscenarioAlQueMiroPorEscala() == iEscenario));
					bAsomado = (bAsomado || (punteroAliadoPorId.CompruebaEstaMirandoPorAccesoEscala() && punteroAliadoPorId.GetEscenarioAlQueMiroPorAccesoEscala() == iEscenario));
					// Overwriting result is harmless: once it becomes true the loop condition ends
					// the loop before the next id.
					result = bAsomado;
				}
			}
		}
		// The backing array is read directly and bounded by Cuenta(), not by the array length.
		CBicho[] pListaChusmas = Globals.g_pMundo.GetListaChusmas().m_paElementos;
		int iNumChusmas = Globals.g_pMundo.GetListaChusmas().Cuenta();
		for (int j = 0; j < iNumChusmas && !result; j++)
		{
			CBicho cBicho = pListaChusmas[j];
			// Only chusmas with cursor flag 128 set count here; the others are never tested for
			// peeking.
			if (cBicho != null && cBicho.GetFlagsCursor().IsSet(128u))
			{
				bool bAsomado = cBicho.CompruebaEstaMirandoPorVentana() && cBicho.GetEscenarioAlQueMiroPorVentana() == iEscenario;
				bAsomado = (bAsomado || (cBicho.CompruebaEstaMirandoPorPuerta() && cBicho.GetEscenarioAlQueMiroPorPuerta() == iEscenario));
				bAsomado = (bAsomado || (cBicho.CompruebaEstaMirandoPorEscala() && cBicho.GetEscenarioAlQueMiroPorEscala() == iEscenario));
				bAsomado = (bAsomado || (cBicho.CompruebaEstaMirandoPorAccesoEscala() && cBicho.GetEscenarioAlQueMiroPorAccesoEscala() == iEscenario));
				result = bAsomado;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds the angle from the x/y difference Pos1 - Pos2, the direction from Pos2 towards Pos1;
	/// z is ignored. For Pos1 (3,0) and Pos2 (1,0) the vector passed is (2,0).
	/// </summary>
	public static TAngulo CalculaAnguloAPosDesdePos(TVector3 Pos1, TVector3 Pos2)
	{
		TAngulo result = default(TAngulo);
		result.SetFromVector(Pos1.x - Pos2.x, Pos1.y - Pos2.y);
		return result;
	}

	/// <summary>
	/// Moves the viewer from DescPosOrig to DescPosDest. With a forced angle and progressive
	/// centring, it pans and rotates in one call. Otherwise it tries to centre directly. If that
	/// fails, or the destination is judged not potentially visible, it picks a fresh rotation and
	/// inclination and centres again. When pBichoTransfer is given, it aims at the transfer's
	/// camera position instead.
	/// </summary>
	public static void TransicionCamara(TDescriptorPosicion DescPosOrig, TDescriptorPosicion DescPosDest, TAngulo AngGiro, TAngulo AngDest, CBicho pBichoTransfer, bool bCentrarProgresivamente, bool bComprobarSiEsPosicionPotencialmenteVisible, bool bTieneAnguloForzado, TAngulo AnguloForzado)
	{
		// Enemy flashing is requested only when the destination scenario differs from the scenario
		// of the selected world viewer.
		if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() != DescPosDest.pSector.GetIndiceEscenario())
		{
			Globals.g_pJuego.GetSupraInterfaz().QuieroFlasheoDeEnemigosPorCambioDeEscenario(DescPosDest.pSector.GetIndiceEscenario());
		}
		// The current inclination is the starting value; the angle selectors below may replace it
		// through their ref parameters.
		TAngulo inclinacionVisorActual = GetInclinacionVisorActual();
		// A forced angle is honoured only together with progressive centring; otherwise
		// AnguloForzado is ignored.
		if (bTieneAnguloForzado && bCentrarProgresivamente)
		{
			Globals.g_pJuego.GetGestorVentanasVisor().CentraEnMundoProgresivamenteYRotaAAngulo(DescPosOrig.Posicion, DescPosDest.Posicion, Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosDest.pSector), AngDest.GetGrados(), AnguloForzado.GetGrados(), inclinacionVisorActual.GetGrados(), 1f);
		}
		else if ((bComprobarSiEsPosicionPotencialmenteVisible && !Misc.PosicionPotencialmenteVisible(DescPosDest, AngDest, AngGiro)) || !Misc.CentraVisorEnPosicion(DescPosOrig, DescPosDest, AngGiro, inclinacionVisorActual, bCentrarProgresivamente, !bComprobarSiEsPosicionPotencialmenteVisible))
		{
			// Reached when the visibility test fails, which skips the first centring call, or when
			// the first centring call returns false. That first call passes
			// !bComprobarSiEsPosicionPotencialmenteVisible as its last argument; each retry below
			// passes true or false explicitly.
			if (pBichoTransfer == null)
			{
				// A non-null scenario description selects the 2D angle selection; null selects the
				// predefined 3D angles.
				if (Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(DescPosDest.pSector.GetIndiceEscenario()) != null)
				{
					Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(DescPosDest, ref AngGiro, ref inclinacionVisorActual);
				}
				else
				{
					Misc.SeleccionaGiroEInclinacionPredefinidosDesdeDondeSeVeLaPosicionEnEscenario3D(DescPosDest, ref AngGiro, ref inclinacionVisorActual);
				}
				// Second attempt with the newly chosen angles; its return value is not checked.
				Misc.CentraVisorEnPosicion(DescPosOrig, DescPosDest, AngGiro, inclinacionVisorActual, bCentrarProgresivamente, true);
			}
			else
			{
				// A new descriptor receives the transfer's camera position, and AngGiro receives
				// its rotation.
				TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
				Misc.GetParametrosCamaraDeTransfer(pBichoTransfer, tDescriptorPosicion, ref AngGiro);
				// A null sector means no transfer position was produced, so the original
				// destination is used instead.
				if (tDescriptorPosicion.pSector == null)
				{
					Misc.CentraVisorEnPosicion(DescPosOrig, DescPosDest, AngGiro, inclinacionVisorActual, bCentrarProgresivamente, false);
				}
				else if (!Misc.CentraVisorEnPosicion(DescPosOrig, tDescriptorPosicion, AngGiro, inclinacionVisorActual, bCentrarProgresivamente, false))
				{
					if (Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(tDescriptorPosicion.pSector.GetIndiceEscenario()) != null)
					{
						Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(tDescriptorPosicion, ref AngGiro, ref inclinacionVisorActual);
					}
					else
					{
						Misc.SeleccionaGiroEInclinacionPredefinidosDesdeDondeSeVeLaPosicionEnEscenario3D(DescPosDest, ref AngGiro, ref inclinacionVisorActual);
					}
					// Retries on the transfer position with the reselected angles and true as the
					// last argument; the result is not checked.
					Misc.CentraVisorEnPosicion(DescPosOrig, tDescriptorPosicion, AngGiro, inclinacionVisorActual, bCentrarProgresivamente, true);
				}
			}
		}
	}

	/// <summary>
	/// Overload that fills AnguloForzado with TAngulo.c_ZeroAng; with the default
	/// bTieneAnguloForzado of false, that angle is never used.
	/// </summary>
	public static void TransicionCamara(TDescriptorPosicion DescPosOrig, TDescriptorPosicion DescPosDest, TAngulo AngGiro, TAngulo AngDest, CBicho pBichoTransfer, bool bCentrarProgresivamente = true, bool bComprobarSiEsPosicionPotencialmenteVisible = true, bool bTieneAnguloForzado = false)
	{
		TAngulo cZeroAng = TAngulo.c_ZeroAng;
		Misc.TransicionCamara(DescPosOrig, DescPosDest, AngGiro, AngDest, pBichoTransfer, bCentrarProgresivamente, bComprobarSiEsPosicionPotencialmenteVisible, bTieneAnguloForzado, cZeroAng);
	}

	/// <summary>
	/// Defaults to true and becomes false only for entry modes 2 and 4. Mode 2 needs the ally not
	/// carrying anything and FlagsPuedo bit 32; mode 4 needs no load and bit 4. Any other mode
	/// passes. If the special info is not a TInfoPuerta, an error is logged and true is returned.
	/// </summary>
	public static bool CompruebaElModoAlEntrarEsValido(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
	{
		bool result = true;
		TInfoPuerta tInfoPuerta = pBichoBajoCursor.GetInfoEspecial() as TInfoPuerta;
		if (tInfoPuerta != null)
		{
			TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
			bool bLlevandoAlgo = pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO;
			switch (tInfoPuerta.GetModoAlEntrar())
			{
			case 2:
				result = (!bLlevandoAlgo && infoAliado.FlagsPuedo.IsSet(32u));
				break;
			case 4:
				result = (!bLlevandoAlgo && infoAliado.FlagsPuedo.IsSet(4u));
				break;
			}
		}
		else
		{
			UnityEngine.Debug.Log("ERROR: Unknow door type (probably a window!)");
		}
		return result;
	}

	/// <summary>
	/// While either invulnerability mode is on, every door counts as usable without any checks. A
	/// null door info gives false. The hard cast throws if the info is some other type.
	/// </summary>
	public static bool CompruebaPuertaEsUsable(CBicho pPuerta, CBicho pBichoSeleccionado)
	{
		bool result = true;
		TInfoPuerta tInfoPuerta = (TInfoPuerta)pPuerta.GetInfoEspecial();
		TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
		if (!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
		{
			if (tInfoPuerta != null)
			{
				if (tInfoPuerta.EstaBloqueado())
				{
					// A blocked door is unusable unless it is sealed and the ally carries flag 21,
					// or it has a padlock and the ally carries flag 48.
					result = false;
					if (tInfoPuerta.EstaSellada())
					{
						if (infoAliado.FlagsLleva.IsSetFlagNum(21u))
						{
							result = true;
						}
					}
					else if (tInfoPuerta.EstaCandada() && infoAliado.FlagsLleva.IsSetFlagNum(48u))
					{
						result = true;
					}
				}
				else
				{
					// Later steps in this branch only ever set false, so a failed entry-mode check
					// cannot be undone by them.
					if (!Misc.CompruebaElModoAlEntrarEsValido(pPuerta, pBichoSeleccionado))
					{
						result = false;
					}
					// A door of type 6 needs the selected character to be swimming; this check
					// takes priority over the ones below.
					if (tInfoPuerta.GetTipoPuerta() == 6 && pBichoSeleccionado.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO)
					{
						result = false;
					}
					else if (tInfoPuerta.SoloPasanCanijos() && !pBichoSeleccionado.GetFlags().IsSet(1024u))
					{
						result = false;
					}
					else if (tInfoPuerta.EstaCerradaConLLave())
					{
						// Key-locked doors: a non-forcible one needs to be already knocked down,
						// or to be a knockable type with FlagsPuedo bit 131072; a forcible one
						// needs carried flag 30.
						if (!tInfoPuerta.EsForzable())
						{
							if (!tInfoPuerta.EstaDerribada() && (!tInfoPuerta.EsTipoDerribable() || !infoAliado.FlagsPuedo.IsSet(131072u)))
							{
								result = false;
							}
						}
						else if (!infoAliado.FlagsLleva.IsSetFlagNum(30u))
						{
							result = false;
						}
					}
				}
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Sector-door counterpart of CompruebaPuertaEsUsable, with the same bypass during
	/// invulnerability and false when the info is not a TInfoPuertaSector. The chain is: blocked
	/// and not forcible, then padlock without carried flag 48, then forcible without carried flag
	/// 30.
	/// </summary>
	public static bool CompruebaPuertaSectorEsUsable(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
	{
		bool result = true;
		TInfoPuertaSector tInfoPuertaSector = pBichoBajoCursor.GetInfoEspecial() as TInfoPuertaSector;
		TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
		if (!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
		{
			if (tInfoPuertaSector != null)
			{
				if (!Misc.CompruebaElModoAlEntrarEsValido(pBichoBajoCursor, pBichoSeleccionado))
				{
					result = false;
				}
				if (tInfoPuertaSector.EstaBloqueada() && !tInfoPuertaSector.EsForzable())
				{
					result = false;
				}
				else if (tInfoPuertaSector.EstaCandada() && !infoAliado.FlagsLleva.IsSetFlagNum(48u))
				{
					result = false;
				}
				else if (tInfoPuertaSector.EsForzable() && !infoAliado.FlagsLleva.IsSetFlagNum(30u))
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Scenario index 0 is treated as the exterior itself, so the position is copied unchanged.
	/// Other scenarios need a 2D map correspondence. When there is none, the method returns false
	/// and leaves pPosCorrespondiente untouched.
	/// </summary>
	public static bool GetPosCorrespondienteEnEscenarioExterior(ref TVector3 pPosCorrespondiente, TDescriptorPosicion pDescPosOrigen)
	{
		bool result = true;
		int indiceEscenario = pDescPosOrigen.pSector.GetIndiceEscenario();
		if (indiceEscenario == 0)
		{
			pPosCorrespondiente = pDescPosOrigen.Posicion;
		}
		else
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(indiceEscenario);
			if (descEscenario != null && descEscenario.TieneCorrespondenciaEnMapa2D())
			{
				pPosCorrespondiente = descEscenario.CogerCorrespondenciaEnMapa2D(pDescPosOrigen);
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns a face index: 1 when out of oxygen, 2 when out of cold resistance, 3 below two
	/// thirds of initial life, 4 below one third, otherwise 0. Dead or dying characters get 0,
	/// except at difficulty 0 or for ID_WHISKY. Non-allies always get 0.
	/// </summary>
	public static int GetAspectoFacialPorBicho(CBicho pBicho)
	{
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		int iAspecto = 0;
		if (infoAliado != null)
		{
			if (!pBicho.EstaMuertoOMuriendo() || Dificultad.GetNivelDificultadActual() == 0u || IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_WHISKY)
			{
				if (infoAliado.nOxigeno <= 0f)
				{
					iAspecto = 1;
				}
				else if (infoAliado.nResistenciaFrio <= 0f)
				{
					iAspecto = 2;
				}
				else if (pBicho.GetVidaActual() < pBicho.GetVidaInicial() * 2 / 3)
				{
					if (pBicho.GetVidaActual() < pBicho.GetVidaInicial() / 3)
					{
						iAspecto = 4;
					}
					else
					{
						iAspecto = 3;
					}
				}
				else
				{
					iAspecto = 0;
				}
			}
			else
			{
				iAspecto = 0;
			}
		}
		return iAspecto;
	}

	/// <summary>
	/// Returns -1 for a null sector, otherwise the sector's scenario or that scenario's parent;
	/// only one parent level is followed.
	/// </summary>
	public static int GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(TSector pSector)
	{
		int iEscenario = -1;
		if (pSector != null)
		{
			iEscenario = pSector.GetIndiceEscenario();
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(iEscenario);
			if (descEscenario != null && descEscenario.GetTieneEscenarioPadre())
			{
				iEscenario = (int)descEscenario.GetIndiceEscenarioPadre();
			}
		}
		return iEscenario;
	}

	/// <summary>
	/// Same single-level parent lookup as above, starting from an index; the input is returned
	/// unchanged when there is no description or no parent.
	/// </summary>
	public static int GestEscenarioPadreDeEscenarioSiLoTiene(int iEscenario)
	{
		int result = iEscenario;
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(iEscenario);
		if (descEscenario != null && descEscenario.GetTieneEscenarioPadre())
		{
			result = (int)descEscenario.GetIndiceEscenarioPadre();
		}
		return result;
	}

	/// <summary>
	/// Walks the passenger list until an ally with FlagsPuedo bit 16777216 is found. A null cabin
	/// gives false. End() is called on the iterator once the walk stops, whether or not a match was
	/// found.
	/// </summary>
	public static bool CompruebaElVehiculoTieneAlguienDentroQuePuedaDisparar(CHabitaculo pHabitaculo)
	{
		bool result = false;
		if (pHabitaculo != null)
		{
			CLinkedListIterator<TPasajero> cLinkedListIterator = new CLinkedListIterator<TPasajero>(pHabitaculo.GetListaPasajeros(), true);
			while (!cLinkedListIterator.IsAtEnd && !result)
			{
				TPasajero tPasajero = (TPasajero)cLinkedListIterator;
				if (tPasajero.pBicho.EsAliado())
				{
					TInfoAliado infoAliado = tPasajero.pBicho.GetInfoAliado();
					if (infoAliado != null && infoAliado.FlagsPuedo.IsSet(16777216u))
					{
						result = true;
					}
				}
				cLinkedListIterator++;
			}
			cLinkedListIterator.End();
		}
		return result;
	}

	public static string GetLitBool(bool val)
	{
		if (val)
		{
			return "SI";
		}
		return "NO";
	}

	/// <summary>
	/// Projects each pair of consecutive cable nodes, raised to their top height, into map
	/// coordinates. The cursor is on the cable when its absolute distance to any segment is below
	/// 3.5 map units. With 4 segments reported, nodes 0-1, 1-2 and 2-3 are tested.
	/// </summary>
	public static bool CursorEstaSobreCable(TVector2 _vPosCursor, CTransformacionMundo _pTrans, CCable _pCable)
	{
		bool result = false;
		if (_pTrans != null && _pCable != null && _pCable.IsOk())
		{
			uint numTramos = _pCable.GetNumTramos();
			for (uint uTramo = 0u; uTramo < numTramos - 1u; uTramo++)
			{
				// Once a segment is hit, the loop leaves at the start of the next pass, so later
				// segments cannot reset result.
				if (result)
				{
					break;
				}
				TVector2 vNodoMapa = default(TVector2);
				TVector2 vNodoSiguienteMapa = default(TVector2);
				TVector3 posNodo;
				posNodo = _pCable.GetPosNodo(uTramo);
				posNodo.z = _pCable.GetTopNodo(uTramo);
				TVector3 posNodoSiguiente;
				posNodoSiguiente = _pCable.GetPosNodo(uTramo + 1u);
				posNodoSiguiente.z = _pCable.GetTopNodo(uTramo + 1u);
				_pTrans.MundoAMapa(ref vNodoMapa, posNodo);
				_pTrans.MundoAMapa(ref vNodoSiguienteMapa, posNodoSiguiente);
				TVector2 pB = default(TVector2);
				// The segment is given as its start node plus this delta vector, not as two end
				// points.
				GlobalMembers.SubVector(ref pB, vNodoSiguienteMapa, vNodoMapa);
				result = (global::System.Math.Abs(Geometry.geom2d_signed_dist_point_to_segment(_vPosCursor.x, _vPosCursor.y, vNodoMapa.x, vNodoMapa.y, pB.x, pB.y)) < 3.5f);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false when the selected character has mission flag 4 set, or when the target is the
	/// selected character itself. Otherwise the answer depends on the selected character's physical
	/// state; states not listed give false.
	/// </summary>
	public static bool CursorSensibleAliadoEsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool result = false;
		if (pBichoSeleccionado.GetFlagsEspecialMision().IsSet(4u))
		{
			return false;
		}
		if (pBicho == pBichoSeleccionado)
		{
			return false;
		}
		CBicho.TEstadoFisico estadoFisico = pBichoSeleccionado.GetEstadoFisico();
		switch (estadoFisico)
		{
		case CBicho.TEstadoFisico.FST_ANDANDO:
		case CBicho.TEstadoFisico.FST_AGACHADO:
		case CBicho.TEstadoFisico.FST_PEGADO_PARED:
		{
			bool bAtontado = pBicho.EstaAtontado();
			// A stunned target reacts only if the ally has FlagsPuedo bit 262144, and never when
			// it is a chusma with side 1.
			if (bAtontado)
			{
				result = (pBichoSeleccionado.GetInfoAliado().FlagsPuedo.IsSet(262144u) && (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA || !(pBicho.GetTipoBando() == 1u)));
			}
			else if (!Misc.CompruebaBichoEsUsable(pBicho, pBichoSeleccionado, null) && !Misc.EsBichoActivable(pBicho, pBichoSeleccionado) && !Misc.CompruebaBichoEsCogible(pBicho, pBichoSeleccionado, null) && !Misc.CompruebaBichoEsConducible(pBicho, pBichoSeleccionado) && !Misc.CompruebaBichoEsPuertaDerribable(pBicho, pBichoSeleccionado) && !Misc.CompruebaBichoEsExaminable(pBicho, pBichoSeleccionado) && !Misc.CompruebaBichoEsDesactivable(pBicho, pBichoSeleccionado) && !pBicho.GetFlagsCursor().IsSet(256u))
			{
				// When no action check and no cursor flag 256 apply, cursor flag 2048 still makes
				// a living target react, provided it lacks flag 33554432.
				if (pBicho.GetFlagsCursor().IsSet(2048u) && !pBicho.GetFlags().IsSet(33554432u) && !pBicho.EstaMuertoOMuriendo())
				{
					result = true;
				}
			}
			else
			{
				result = true;
			}
			break;
		}
		// While carrying, doors need use flag 4, and canijo-only doors also need the carrier's
		// flag 1024; sector doors need use flag 4194304; other objects need usable flag 33554432.
		case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			{
				TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
				if (infoAliado != null && pBicho.GetTipoBicho() == TipoBicho.TPB_PUERTA)
				{
					TInfoPuerta tInfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();
					if (tInfoPuerta != null && infoAliado.FlagsPuedeUsar.IsSet(4u) && (pBichoSeleccionado.GetFlags().IsSet(1024u) || !tInfoPuerta.SoloPasanCanijos()))
					{
						result = true;
					}
				}
				else if (infoAliado != null && pBicho.GetTipoBicho() == TipoBicho.TPB_PUERTASECTOR)
				{
					result = pBichoSeleccionado.GetInfoAliado().FlagsPuedeUsar.IsSet(4194304u);
				}
				else if (infoAliado != null && pBicho.GetFlagsUsable().IsSet(33554432u))
				{
					result = true;
				}
				break;
			}
		// While passing a gutter, only windows react.
		case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
			if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA)
			{
				result = true;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// A chusma reacts if any one of three checks passes; they are short-circuited in the order
	/// written.
	/// </summary>
	public static bool CursorSensibleChusmaEsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return Misc.CompruebaBichoEsUsablePorChusma(pBicho, pBichoSeleccionado) || Misc.CompruebaBichoEsConducible(pBicho, pBichoSeleccionado) || Misc.EsBichoActivable(pBicho, pBichoSeleccionado);
	}

	public static bool CursorFlechaWhiskyEsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false;
	}

	/// <summary>
	/// Swimming: a zodiac, motor boat or elephant cabin reacts when no Alemanes are counted inside
	/// and its sector is aquatic. Doors need use flag 4, must be neither blocked nor sealed, and
	/// must stand in water. Ladders and sheet ladders always react.
	/// </summary>
	public static bool CursorSensibleNadandoEsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		TSector sector = pBicho.GetSector();
		CHabitaculo habitaculo = pBicho.GetHabitaculo();
		bool result = false;
		if (habitaculo != null)
		{
			CHabitaculo.TType tipo = habitaculo.GetTipo();
			if (tipo == CHabitaculo.TType.ZODIAC || tipo == CHabitaculo.TType.LANCHA_MOTORA || tipo == CHabitaculo.TType.ELEFANTE)
			{
				if (habitaculo.CalcNumAlemanes() == 0u && sector.EsTerrenoAcuatico())
				{
					result = true;
				}
			}
		}
		else
		{
			TipoBicho tipoBicho = pBicho.GetTipoBicho();
			if (tipoBicho == TipoBicho.TPB_PUERTA)
			{
				TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
				TInfoPuerta tInfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();
				if (tInfoPuerta != null && infoAliado.FlagsPuedeUsar.IsSet(4u) && !tInfoPuerta.EstaBloqueado() && !tInfoPuerta.EstaSellada() && pBicho.GetSector().EsTerrenoAcuatico())
				{
					result = true;
				}
			}
			else if (tipoBicho == TipoBicho.TPB_ESCALA || tipoBicho == TipoBicho.TPB_ESCALA_SABANA)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Diving: when both the pick-up flags and the ally's allowed pick-ups are non-zero, only
	/// pick-up is tested, and the other branches are skipped. The target must share a flag, lack
	/// bit 65536 and be alive.
	/// </summary>
	public static bool CursorSensibleBuceandoEsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		CFlags flagsCogible = pBicho.GetFlagsCogible();
		CFlags flagsPuedeCoger = pBichoManejable.GetInfoAliado().FlagsPuedeCoger;
		bool result = false;
		if (flagsCogible.GetVal() != 0u && flagsPuedeCoger.GetVal() != 0u)
		{
			if (flagsPuedeCoger.IsAnySet(flagsCogible.GetVal()) && !flagsCogible.IsSet(65536u) && !pBicho.EstaMuertoOMuriendo())
			{
				result = true;
			}
		}
		else if (pBicho.GetTipoBicho() == TipoBicho.TPB_MINA_SUBMARINA && IdAliado.GetIdAliadoPorToken(pBichoManejable.GetToken()) == IdAliado.Val.ID_LANCHERO && Misc.CompruebaPuedeSoltarMinaSub(pBicho, pBichoManejable))
		{
			result = true;
		}
		else if (Misc.EsBichoActivable(pBicho, pBichoManejable))
		{
			result = true;
		}
		else
		{
			TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
			if (infoAliado != null && pBicho.GetTipoBicho() == TipoBicho.TPB_PUERTA && (TInfoPuerta)pBicho.GetInfoEspecial() != null && infoAliado.FlagsPuedeUsar.IsSet(4u))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Carrying: door rules match the carrying case above; windows and ladder accesses depend on
	/// PuedoTirarPorTransferCarga.
	/// </summary>
	public static bool CursorSensibleLlevandoAlgoEsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
		bool result = false;
		if (infoAliado != null)
		{
			TipoBicho tipoBicho = pBicho.GetTipoBicho();
			if (tipoBicho == TipoBicho.TPB_PUERTA)
			{
				TInfoPuerta tInfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();
				if (tInfoPuerta != null && infoAliado.FlagsPuedeUsar.IsSet(4u) && (pBichoSeleccionado.GetFlags().IsSet(1024u) || !tInfoPuerta.SoloPasanCanijos()))
				{
					result = true;
				}
			}
			else if (tipoBicho == TipoBicho.TPB_PUERTASECTOR)
			{
				result = pBichoSeleccionado.GetInfoAliado().FlagsPuedeUsar.IsSet(4194304u);
			}
			else if (tipoBicho == TipoBicho.TPB_VENTANA || tipoBicho == TipoBicho.TPB_ACCESOESCALA)
			{
				result = Misc.PuedoTirarPorTransferCarga(pBicho, pBichoSeleccionado);
			}
			else
			{
				// For any other target, it reacts only when the carried Aleman is dead or gagged
				// and the target has usable flag 33554432; carrying nobody gives false.
				CBicho alemanAlQueTransporto = infoAliado.pAlemanAlQueTransporto;
				if (alemanAlQueTransporto != null)
				{
					if (alemanAlQueTransporto.EstaMuerto() || alemanAlQueTransporto.EstaAmordazado())
					{
						if (pBicho.GetFlagsUsable().IsSet(33554432u))
						{
							result = true;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Peeking: a rolled or sheet ladder reacts only if it was deployed from the window being
	/// peeked through. A hook reacts only if it hangs on the sibling of that window.
	/// </summary>
	public static bool CursorSensibleAsomadoEsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		bool result = false;
		TipoBicho tipoBicho = pBicho.GetTipoBicho();
		if (tipoBicho == TipoBicho.TPB_ESCALA_ENROLLABLE || tipoBicho == TipoBicho.TPB_ESCALA_SABANA)
		{
			if (pBichoManejable.GetBichoVentanaAsomado() == ((TInfoEscala)pBicho.GetInfoEspecial()).GetVentanaDesdeLaCualEstaDesplegada())
			{
				result = true;
			}
		}
		else if (tipoBicho == TipoBicho.TPB_GANCHO && pBichoManejable.GetBichoVentanaAsomado() != null && ((TInfoVentana)pBichoManejable.GetBichoVentanaAsomado().GetInfoEspecial()).GetHermano() == ((TInfoGancho)pBicho.GetInfoEspecial()).GetVentanaALaQueEstaColgado())
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The first matching rule wins, so the order of the checks is part of the result. ID_WHISKY
	/// out of control range comes first, even before the null-info check. A null info otherwise
	/// leaves FL_NO_INICIALIZADO.
	/// </summary>
	public static TFlagsCombinacionesDisponible SeleccionaCombinacionDeItemsDisponibles(CBicho pBichoSeleccionado)
	{
		TFlagsCombinacionesDisponible result = TFlagsCombinacionesDisponible.FL_NO_INICIALIZADO;
		TInfoAliado infoAliado = pBichoSeleccionado.GetInfoAliado();
		if (IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado) == IdAliado.Val.ID_WHISKY && !Misc.WhiskyDentroRangoControl(pBichoSeleccionado))
		{
			result = TFlagsCombinacionesDisponible.FL_DISP_FUERA_DE_RANGO;
		}
		else if (infoAliado != null)
		{
			// Bit 16384 is tested alone, while the larger mask accepts any of its bits.
			if (pBichoSeleccionado.EstaMuertoOMuriendo() || pBichoSeleccionado.GetFlags().IsSet(67108864u) || infoAliado.FlagsGenerales.IsSet(16384u) || infoAliado.FlagsGenerales.IsAnySet(2147487233u))
			{
				result = TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_DESACTIVANDO;
			}
			else if (!pBichoSeleccionado.GetMotor().MotorAceptaOrdenes())
			{
				result = TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_DESACTIVANDO;
			}
			else if (infoAliado.FlagsGenerales.IsSet(256u) && infoAliado.FlagsGenerales.IsSet(2u) && !infoAliado.FlagsGenerales.IsSet(1u))
			{
				result = TFlagsCombinacionesDisponible.FL_DISP_ASOMADO_A_VENTANA_INTERIOR;
			}
			else if (infoAliado.FlagsGenerales.IsSet(256u) && !infoAliado.FlagsGenerales.IsSet(2u) && !infoAliado.FlagsGenerales.IsSet(1u))
			{
				result = TFlagsCombinacionesDisponible.FL_DISP_ASOMADO_A_VENTANA_EXTERIOR;
			}
			else if (infoAliado.FlagsGenerales.IsSet(4096u))
			{
				result = TFlagsCombinacionesDisponible.FL_DISP_APUNTANDO_POR_VENTANA;
			}
			else if (infoAliado.FlagsGenerales.IsAnySet(786432u))
			{
				result = TFlagsCombinacionesDisponible.FL_DISP_ESCONDIDO;
			}
			else if (infoAliado.pBichoDistraido != null)
			{
				result = TFlagsCombinacionesDisponible.FL_DISP_DISTRAYENDO;
			}
			else
			{
				CBicho.TEstadoFisico estadoFisico = pBichoSeleccionado.GetEstadoFisico();
				switch (estadoFisico)
				{
				// In a vehicle the result stays FL_NINGUNO_DISP_DESACTIVANDO until the character's
				// passenger entry is no longer marked as entering.
				case CBicho.TEstadoFisico.FST_ENHABITACULO:
				case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
				{
					result = TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_DESACTIVANDO;
					CBicho bichoHabitaculoEnElQueEsta = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
					CHabitaculo cHabitaculo = null;
					if (bichoHabitaculoEnElQueEsta != null)
					{
						cHabitaculo = bichoHabitaculoEnElQueEsta.GetHabitaculo();
						if (cHabitaculo != null && !cHabitaculo.GetPasajero(pBichoSeleccionado).bEntrando)
						{
							result = TFlagsCombinacionesDisponible.FL_DISP_EN_HABITACULO;
						}
					}
					break;
				}
				case CBicho.TEstadoFisico.FST_NADANDO:
					result = TFlagsCombinacionesDisponible.FL_DISP_NADANDO;
					break;
				case CBicho.TEstadoFisico.FST_BUCEANDO:
					result = TFlagsCombinacionesDisponible.FL_DISP_BUCEANDO;
					break;
				case CBicho.TEstadoFisico.FST_TREPANDO:
					result = TFlagsCombinacionesDisponible.FL_DISP_EN_POSTE;
					break;
				case CBicho.TEstadoFisico.FST_ESCALANDO:
				case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
					result = TFlagsCombinacionesDisponible.FL_DISP_ESCALANDO;
					break;
				case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
				case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
				case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
				case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
				case CBicho.TEstadoFisico.FST_SALTANDO:
				case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
				case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
				case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
				case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
				case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
				case CBicho.TEstadoFisico.FST_PEGANDOSE_A_FACHADA:
					result = TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_DESACTIVANDO;
					break;
				case CBicho.TEstadoFisico.FST_CAYENDO:
				case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
				case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
				case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
					result = TFlagsCombinacionesDisponible.FL_NINGUNO_DISP_SINDESACTIVAR;
					break;
				case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
				case CBicho.TEstadoFisico.FST_ENFACHADA:
					result = TFlagsCombinacionesDisponible.FL_DISP_EN_FACHADA;
					break;
				case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
					result = TFlagsCombinacionesDisponible.FL_DISP_PASANDO_CABLE;
					break;
				// Walking, crouching, against a wall and carrying reach this default and get
				// FL_TODOS_DISP; any other unlisted state keeps FL_NO_INICIALIZADO.
				default:
					if (estadoFisico != CBicho.TEstadoFisico.FST_ANDANDO && estadoFisico != CBicho.TEstadoFisico.FST_AGACHADO && estadoFisico != CBicho.TEstadoFisico.FST_PEGADO_PARED)
					{
						if (estadoFisico == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
						{
							result = TFlagsCombinacionesDisponible.FL_TODOS_DISP;
						}
					}
					else
					{
						result = TFlagsCombinacionesDisponible.FL_TODOS_DISP;
					}
					break;
				}
			}
		}
		return result;
	}
}
