public partial class CMundo
{
	/// <summary>
	/// Registers a "Valla" area for a fence bicho that has no selection zone yet and returns 0. It
	/// returns 1 for any other bicho, for a fence that already has a zone, or when the area can't
	/// be created or its Init returns non-zero. The area is named through
	/// m_pCreadorNombresAutomatico with "VALLA" and inserted into m_ListaAreas.
	/// </summary>
	private int CalculaAreaValla(CBicho pBicho)
	{
		int result = 1;
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_VALLA && pBicho.GetZonaSeleccion() == null)
		{
			CArea cArea = RegistroArea.CreaArea("Valla");
			// Init takes the scenario index from the fence's TInfoValla. Only a 0 result counts as
			// success, so a failing Init leaves nothing in m_ListaAreas.
			if (cArea != null && ((CAreaValla)cArea).Init(((TInfoValla)pBicho.GetInfoEspecial()).iEscenario, pBicho) == 0)
			{
				CToken cToken = new CToken();
				m_pCreadorNombresAutomatico.GetName(cToken, "VALLA");
				cArea.SetNombre(cToken.GetString());
				m_ListaAreas.Inserta(cArea);
				result = 0;
			}
			else
			{
				cArea = null;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 only for a non-fence bicho; any fence returns 0, even when no jump gets stored.
	/// For each side the fence allows, CalcFinalSaltoVallaBuscador computes the take-off, the
	/// landing and the fall ticks. The result is stored in the take-off sector's
	/// m_pConectividadesPorValla, stamped with the map's current visit number.
	/// </summary>
	private int CreaConectividadesSaltoValla(CBicho pBicho)
	{
		int result = 1;
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_VALLA)
		{
			result = 0;
			// Both sides share this variable. CalcFinalSaltoVallaBuscador sets it to null on
			// entry, so a value left by the right-hand pass can't carry into the left-hand one.
			TSector pSector = null;
			TInfoValla tInfoValla = (TInfoValla)pBicho.GetInfoEspecial();
			if (tInfoValla.bHaciaDerecha)
			{
				TConectividadValla tConectividadDerecha = new TConectividadValla();
				// A true return alone isn't enough. It is set as soon as a jump sector is found,
				// before any landing is known, while the start sector is filled only when a
				// landing is found; hence the extra null check.
				if (CalcFinalSaltoVallaBuscador(pBicho, ref tConectividadDerecha.PosIni, ref pSector, ref tConectividadDerecha.PosFin, ref tConectividadDerecha.pSectorFin, bHaciaDerecha: true, ref tConectividadDerecha.uTicksCayendo) && pSector != null)
				{
					tConectividadDerecha.pValla = pBicho;
					tConectividadDerecha.uNumVisita = pSector.GetMapa().GetNumVisita();
					// The set is created on first use with room for 8, so sectors without fence
					// jumps carry none.
					if (pSector.m_pConectividadesPorValla == null)
					{
						pSector.m_pConectividadesPorValla = new CDynamicSet<TConectividadValla>(8);
					}
					pSector.m_pConectividadesPorValla.Inserta(tConectividadDerecha);
				}
			}
			if (tInfoValla.bHaciaIzquierda)
			{
				TConectividadValla tConectividadIzquierda = new TConectividadValla();
				if (CalcFinalSaltoVallaBuscador(pBicho, ref tConectividadIzquierda.PosIni, ref pSector, ref tConectividadIzquierda.PosFin, ref tConectividadIzquierda.pSectorFin, bHaciaDerecha: false, ref tConectividadIzquierda.uTicksCayendo) && pSector != null)
				{
					tConectividadIzquierda.pValla = pBicho;
					tConectividadIzquierda.uNumVisita = pSector.GetMapa().GetNumVisita();
					if (pSector.m_pConectividadesPorValla == null)
					{
						pSector.m_pConectividadesPorValla = new CDynamicSet<TConectividadValla>(8);
					}
					pSector.m_pConectividadesPorValla.Inserta(tConectividadIzquierda);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a jump across a fence. The take-off point lies 22.14 units on one side of the fence
	/// midpoint, the jump point lies 42.7 further along the exit direction, and a stepwise fall
	/// then finds where it lands. Both sectors start as null, and the other outputs are written
	/// only when a start is found.
	/// </summary>
	private bool CalcFinalSaltoVallaBuscador(CBicho pValla, ref TVector3 pPosInicio, ref TSector ppSectorInicio, ref TVector3 pPosFinal, ref TSector ppSectorFinal, bool bHaciaDerecha, ref uint puTicksCayendo)
	{
		bool result = false;
		ppSectorInicio = null;
		ppSectorFinal = null;
		if (pValla.GetTipoBicho() == TipoBicho.TPB_VALLA)
		{
			TInfoValla tInfoValla = (TInfoValla)pValla.GetInfoEspecial();
			puTicksCayendo = 0u;
			if (tInfoValla != null)
			{
				// This is the fence's 2D segment; its normalized normal is the exit direction. For
				// bHaciaDerecha the normal is flipped, so the two sides use opposite directions.
				TVector2 vValla = default(TVector2);
				vValla.x = tInfoValla.PosFin.x - tInfoValla.PosIni.x;
				vValla.y = tInfoValla.PosFin.y - tInfoValla.PosIni.y;
				TVector2 pSalida = default(TVector2);
				MapaDefs.HallaNormal(ref pSalida, vValla);
				GlobalMembers.NormalizeVector(ref pSalida);
				TVector3 pPosIni = default(TVector3);
				pPosIni.x = (tInfoValla.PosFin.x + tInfoValla.PosIni.x) / 2f;
				pPosIni.y = (tInfoValla.PosFin.y + tInfoValla.PosIni.y) / 2f;
				if (bHaciaDerecha)
				{
					pSalida.x = 0f - pSalida.x;
					pSalida.y = 0f - pSalida.y;
				}
				TVector3 vPosDespegue = default(TVector3);
				// Example: midpoint (0,0) and exit (1,0) give a take-off at (-22.14,0); adding the
				// vector scaled by 42.7 puts the jump point at (20.56,0), past the fence on the
				// exit side.
				vPosDespegue.x = pPosIni.x + pSalida.x * -22.14f;
				vPosDespegue.y = pPosIni.y + pSalida.y * -22.14f;
				vPosDespegue.z = pValla.m_DescPos.Posicion.z;
				TVector2 pvScaled = default(TVector2);
				GlobalMembers.ScaleVector(ref pvScaled, pSalida, 42.7f);
				TSector pSectorDespegue = pValla.GetSector().GetMapa().FindSectorCercano(pValla.m_DescPos.Posicion, vPosDespegue, pValla.GetSector());
				if (pSectorDespegue != null)
				{
					// A non-walkable take-off sector is handled by tracing from the take-off point
					// toward the midpoint. When the trace returns false with an entry wall, the
					// point moves by the trace fraction toward the midpoint (0.5 means halfway),
					// lands in the sector beyond that wall and is pulled toward its centroid. Any
					// other outcome drops the jump.
					if (!pSectorDespegue.EsTransitable())
					{
						TPared ppParedEntrada = null;
						float pfMinAlphaTotal = 0f;
						if (!pValla.GetSector().GetMapa().TraceLineMoveBuscaParedDeschoque(new TVector2(vPosDespegue.x, vPosDespegue.y), new TVector2(pPosIni.x, pPosIni.y), pSectorDespegue, 100000000f, 100000000f, ref ppParedEntrada, ref pfMinAlphaTotal))
						{
							if (ppParedEntrada != null)
							{
								pSectorDespegue = ppParedEntrada.pOtroSector;
								vPosDespegue.x += (pPosIni.x - vPosDespegue.x) * pfMinAlphaTotal;
								vPosDespegue.y += (pPosIni.y - vPosDespegue.y) * pfMinAlphaTotal;
								DefsMotores.TiraHaciaCentroide(ref vPosDespegue, pSectorDespegue);
							}
							else
							{
								pSectorDespegue = null;
							}
						}
						else
						{
							pSectorDespegue = null;
						}
					}
					if (pSectorDespegue != null)
					{
						TVector3 vPosSalto = default(TVector3);
						vPosSalto.x = vPosDespegue.x + pvScaled.x;
						vPosSalto.y = vPosDespegue.y + pvScaled.y;
						vPosSalto.z = pValla.m_DescPos.Posicion.z;
						TSector pSectorSalto = pValla.GetSector().GetMapa().FindSectorCercano(pValla.m_DescPos.Posicion, vPosSalto, pValla.GetSector());
						if (pSectorSalto != null)
						{
							// Take-off z comes from its floor. The jump point starts 24 + 14.3671
							// = 38.3671 below it, but is raised to 0.01 above the jump sector's
							// floor if that is higher, so the fall loop always runs at least once.
							vPosDespegue.z = pSectorDespegue.GetAltura(vPosDespegue);
							vPosSalto.z = vPosDespegue.z + -24f + -14.3671f;
							TEstadoEstaticoDinamico tEstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
							float altura = pSectorSalto.GetAltura(vPosSalto);
							if (vPosSalto.z < altura)
							{
								vPosSalto.z = altura + 0.01f;
							}
							TVector3 vUltimaPosTransitable = vPosSalto;
							ppSectorFinal = null;
							TVector3 pvVelocidad = default(TVector3);
							// The starting speed is 2.0333 per tick horizontally along the exit
							// and -14.3671 vertically.
							pvVelocidad.x = pSalida.x * 2.0333f;
							pvVelocidad.y = pSalida.y * 2.0333f;
							pvVelocidad.z = -14.3671f;
							// From here the result is true, whether or not a landing is found
							// below.
							result = true;
							tEstadoEstaticoDinamico.Posicion = vPosSalto;
							tEstadoEstaticoDinamico.pSector = pSectorSalto;
							// Fixed-step fall: each tick keeps 80% of the horizontal speed and
							// adds -3 to the vertical speed. The tick count becomes
							// puTicksCayendo. The last position in a walkable sector is kept in
							// vUltimaPosTransitable and ppSectorFinal. A step that leaves the map, or that
							// enters a non-walkable sector after a landing was already seen, keeps
							// only its vertical motion.
							while (tEstadoEstaticoDinamico.Posicion.z > tEstadoEstaticoDinamico.pSector.GetAltura(tEstadoEstaticoDinamico.Posicion))
							{
								// Each tick rebuilds the position from vUltimaPosTransitable, not
								// from the last tick's position. Until a walkable sector is
								// entered, that base stays at the jump point and pvVelocidad.x/y
								// don't change. So each tick tests the same horizontal point,
								// 1.6266 along the exit, with a drop that grows by 3 each time:
								// -14.3671, -17.3671, and so on.
								puTicksCayendo++;
								tEstadoEstaticoDinamico.VecVel.x = pvVelocidad.x * 0.8f;
								tEstadoEstaticoDinamico.VecVel.y = pvVelocidad.y * 0.8f;
								tEstadoEstaticoDinamico.Posicion.x = vUltimaPosTransitable.x + tEstadoEstaticoDinamico.VecVel.x;
								tEstadoEstaticoDinamico.Posicion.y = vUltimaPosTransitable.y + tEstadoEstaticoDinamico.VecVel.y;
								tEstadoEstaticoDinamico.Posicion.z = vUltimaPosTransitable.z + pvVelocidad.z;
								// The sector search always starts from the jump point and the jump
								// sector.
								tEstadoEstaticoDinamico.pSector = pSectorSalto.GetMapa().FindSectorCercano(vPosSalto, tEstadoEstaticoDinamico.Posicion, pSectorSalto);
								if (tEstadoEstaticoDinamico.pSector == null || (ppSectorFinal != null && !tEstadoEstaticoDinamico.pSector.EsTransitable()))
								{
									tEstadoEstaticoDinamico.Posicion.x = vUltimaPosTransitable.x;
									tEstadoEstaticoDinamico.Posicion.y = vUltimaPosTransitable.y;
									if (tEstadoEstaticoDinamico.pSector == null)
									{
										// Falls back to the last landing sector, or to the jump
										// sector, so the loop condition always has a sector to
										// query.
										tEstadoEstaticoDinamico.pSector = ppSectorFinal ?? pSectorSalto;
									}
								}
								pvVelocidad.z += -3f;
								// In a walkable sector the point becomes the new base and the
								// decayed speed is kept, so horizontal steps shrink by 20% per
								// tick (1.6266, then 1.3013, and so on). A point under the floor
								// is raised onto it, which ends the loop.
								if (tEstadoEstaticoDinamico.pSector != null && tEstadoEstaticoDinamico.pSector.EsTransitable())
								{
									float fAlturaSuelo = tEstadoEstaticoDinamico.pSector.GetAltura(tEstadoEstaticoDinamico.Posicion);
									if (fAlturaSuelo > tEstadoEstaticoDinamico.Posicion.z)
									{
										tEstadoEstaticoDinamico.Posicion.z = fAlturaSuelo;
									}
									vUltimaPosTransitable = tEstadoEstaticoDinamico.Posicion;
									ppSectorFinal = tEstadoEstaticoDinamico.pSector;
									pvVelocidad.x = tEstadoEstaticoDinamico.VecVel.x;
									pvVelocidad.y = tEstadoEstaticoDinamico.VecVel.y;
								}
							}
							// A walkable landing was reached. The start is the take-off point at
							// its floor height, and the end is the last walkable position.
							if (ppSectorFinal != null)
							{
								pPosInicio = vPosDespegue;
								ppSectorInicio = pSectorDespegue;
								pPosInicio.z = pSectorDespegue.GetAltura(pPosInicio);
								pPosFinal = vUltimaPosTransitable;
								ppSectorFinal.GetAltura(vUltimaPosTransitable);
							}
							else
							{
								// No walkable landing was found. The code traces up to 42.7
								// further along the exit from where the fall stopped. If the trace
								// returns false with an entry wall, the landing is placed at the
								// trace fraction in the sector beyond, pulled toward its centroid
								// and set to that floor's height. Otherwise the outputs stay unset
								// while the return value stays true.
								TPared ppParedEntrada = null;
								float pfMinAlphaTotal = -10000f;
								TVector3 vPosBusqueda = default(TVector3);
								vPosBusqueda.x = tEstadoEstaticoDinamico.Posicion.x + pSalida.x * 42.7f;
								vPosBusqueda.y = tEstadoEstaticoDinamico.Posicion.y + pSalida.y * 42.7f;
								if (!pSectorSalto.GetMapa().TraceLineMoveBuscaParedDeschoque(new TVector2(tEstadoEstaticoDinamico.Posicion.x, tEstadoEstaticoDinamico.Posicion.y), new TVector2(vPosBusqueda.x, vPosBusqueda.y), tEstadoEstaticoDinamico.pSector, 5f, 100000000f, ref ppParedEntrada, ref pfMinAlphaTotal) && ppParedEntrada != null)
								{
									ppSectorFinal = ppParedEntrada.pOtroSector;
									pPosFinal.x = tEstadoEstaticoDinamico.Posicion.x + (vPosBusqueda.x - tEstadoEstaticoDinamico.Posicion.x) * pfMinAlphaTotal;
									pPosFinal.y = tEstadoEstaticoDinamico.Posicion.y + (vPosBusqueda.y - tEstadoEstaticoDinamico.Posicion.y) * pfMinAlphaTotal;
									ppSectorFinal.TiraHaciaCentroide(ref pPosFinal);
									pPosFinal.z = ppSectorFinal.GetAltura(pPosFinal);
									pPosInicio = vPosDespegue;
									ppSectorInicio = pSectorDespegue;
									pPosInicio.z = pSectorDespegue.GetAltura(pPosInicio);
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Runs every live explosion once. It then applies each one to bichos and their dummies, lamps,
	/// fences, windows, doors and detectors, plus broken walls when that manager exists. A finished
	/// explosion is removed before it is applied; BorraAct moves the iterator on, so continue skips
	/// the ++. Explosions queued in m_ExplosionesTemporales are moved in only after the pass, so
	/// they first run on the next call.
	/// </summary>
	private void ActualizaExplosiones()
	{
		m_NodeExplosion_Iter.Set(m_Explosiones, true);
		while (!m_NodeExplosion_Iter.IsAtEnd)
		{
			CExplosionLogica cExplosionLogica = (CExplosionLogica)m_NodeExplosion_Iter;
			cExplosionLogica.Run();
			if (cExplosionLogica.Acabada())
			{
				cExplosionLogica = null;
				m_NodeExplosion_Iter.BorraAct();
				continue;
			}
			ExplotaBichos(cExplosionLogica);
			ExplotaFarolas(cExplosionLogica);
			ExplotaVallas(cExplosionLogica);
			ExplotaVentanas(cExplosionLogica);
			ExplotaPuertas(cExplosionLogica);
			NotificaExplosionADetectores(cExplosionLogica.GetDatosExplosion());
			if (m_pGestorParedesRotas != null)
			{
				m_pGestorParedesRotas.ExplotaParedes(cExplosionLogica);
			}
			m_NodeExplosion_Iter++;
		}
		m_NodeExplosion_Iter.End();
		// BorraAct removes the current node and advances the iterator, which is what ends this
		// loop.
		m_NodeExplosion_Iter.Set(m_ExplosionesTemporales, true);
		while (!m_NodeExplosion_Iter.IsAtEnd)
		{
			CExplosionLogica cExplosionTemporal = (CExplosionLogica)m_NodeExplosion_Iter;
			m_Explosiones.Inserta(cExplosionTemporal);
			m_NodeExplosion_Iter.BorraAct();
		}
		m_NodeExplosion_Iter.End();
	}

	/// <summary>
	/// The explosion's own bicho is skipped. Matching uses the scenario index of the explosion's
	/// sector: the body is tested if the bicho is in that scenario, and its active dummy is tested
	/// if the dummy is. One bicho can therefore be tested twice, but BichosAvisados still limits it
	/// to one impact message.
	/// </summary>
	private void ExplotaBichos(CExplosionLogica pExplosion)
	{
		if (pExplosion != null)
		{
			int indiceEscenario = pExplosion.GetDatosExplosion().pSector.GetIndiceEscenario();
			foreach (CBicho item in m_BichosChocables.realList)
			{
				if (item != null && !ReferenceEquals(pExplosion.GetDatosExplosion().pBicho, item))
				{
					if (item.m_nEscenario == indiceEscenario)
					{
						ChequeaExplosionContraBicho(pExplosion, item);
					}
					if (item.GetDummy() != null && item.GetDummy().EstaActivo() && item.GetDummy().GetEscenario() == indiceEscenario)
					{
						ChequeaExplosionContraDummy(pExplosion, item);
					}
				}
			}
		}
	}

	/// <summary>
	/// The door counterpart of ChequeaExplosionContraBicho, without the ghost, cabin and
	/// window-ejection steps. It runs a cylinder-volume test, then a line-of-sight test to the
	/// head, then sends one impact message per explosion and a motor notification.
	/// </summary>
	private void ChequeaExplosionContraPuerta(CExplosionLogica pExplosion, CBicho pBicho)
	{
		TVector3 pPos = default(TVector3);
		TVector3 vPosObjetivo = default(TVector3);
		CVolColision volColision = pBicho.GetVolColision();
		TDatosExplosion datosExplosion = pExplosion.GetDatosExplosion();
		if (volColision != null && CVolColision.SiIntersecaCilindroConVolumen(datosExplosion.Posicion, datosExplosion.fRadio, volColision, pBicho.m_DescPos.Posicion, pBicho.GetAngulo()))
		{
			TVector3 pvPosFinal = default(TVector3);
			TestVisibilidad.CalcPosCabeza(ref pvPosFinal, pBicho, 0f);
			// The sight line runs from 0.5 above the blast to 0.5 above the head. If it is
			// blocked, it is retried from 25 above the blast, so a low obstacle between them
			// doesn't shield the target.
			pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 0.5f);
			vPosObjetivo = new TVector3(pvPosFinal.x, pvPosFinal.y, pvPosFinal.z + 0.5f);
			bool bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			if (!bLineaLibre)
			{
				pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 25f);
				bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			}
			if (bLineaLibre)
			{
				bool bYaAvisado = false;
				// Linear scan of this explosion's BichosAvisados, a list shared by doors, bichos,
				// dummies and windows. A bicho already in it gets no second MSG_ERES_IMPACTADO,
				// but the motor's RecibeExplosion below still runs on every call that reaches it.
				CBicho[] m_paElementos = pExplosion.BichosAvisados.m_paElementos;
				for (int cuenta = pExplosion.BichosAvisados.Cuenta(), i = 0; i < cuenta && !bYaAvisado; i++)
				{
					bYaAvisado = ReferenceEquals(m_paElementos[i], pBicho);
				}
				if (!bYaAvisado)
				{
					TMsgImpacto cMensaje = new TMsgImpacto();
					CImpacto cImpacto = new CImpacto();
					cImpacto.Set(CImpacto.TTipoImpacto.EXPLOSION, pExplosion.GetDatosExplosion().TipoExplosion);
					cMensaje.pImpacto = cImpacto;
					cMensaje.pBicho = datosExplosion.pBicho;
					cMensaje.DescPosOrigen.CopyFrom(TDescriptorPosicion.MakeDescPos(datosExplosion.Posicion, datosExplosion.pSector));
					pBicho.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, cMensaje);
					pExplosion.BichosAvisados.Inserta(pBicho);
				}
				if (pBicho.GetMotor() != null)
				{
					pBicho.GetMotor().RecibeExplosion(datosExplosion);
				}
			}
		}
	}

	/// <summary>
	/// Pedestrians (motor type 0) inside a cabin are ignored, and so are ghost bichos. Everything
	/// else gets the same hit and sight tests as doors. A reached pedestrian gets
	/// IntentaExpulsarPorVentana on every call, even after it was notified.
	/// </summary>
	private void ChequeaExplosionContraBicho(CExplosionLogica pExplosion, CBicho pBicho)
	{
		TVector3 pPos = default(TVector3);
		TVector3 vPosObjetivo = default(TVector3);
		CVolColision volColision = pBicho.GetVolColision();
		TDatosExplosion datosExplosion = pExplosion.GetDatosExplosion();
		bool bEsPeaton = pBicho.GetMotor() != null && pBicho.GetMotor().GetTipoMotor() == 0;
		if (bEsPeaton && ((CMotorPeaton)pBicho.GetMotor()).EstaEnHabitaculo())
		{
			return;
		}
		if (!pBicho.EsFantasma() && volColision != null && CVolColision.SiIntersecaCilindroConVolumen(datosExplosion.Posicion, datosExplosion.fRadio, volColision, pBicho.m_DescPos.Posicion, pBicho.GetAngulo()))
		{
			TVector3 pvPosFinal = default(TVector3);
			TestVisibilidad.CalcPosCabeza(ref pvPosFinal, pBicho, 0f);
			pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 0.5f);
			vPosObjetivo = new TVector3(pvPosFinal.x, pvPosFinal.y, pvPosFinal.z + 0.5f);
			bool bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			if (!bLineaLibre)
			{
				pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 25f);
				bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			}
			if (bLineaLibre)
			{
				bool bYaAvisado = false;
				CBicho[] m_paElementos = pExplosion.BichosAvisados.m_paElementos;
				for (int cuenta = pExplosion.BichosAvisados.Cuenta(), i = 0; i < cuenta && !bYaAvisado; i++)
				{
					bYaAvisado = ReferenceEquals(m_paElementos[i], pBicho);
				}
				if (bEsPeaton)
				{
					pBicho.GetMotor().IntentaExpulsarPorVentana();
				}
				if (!bYaAvisado)
				{
					TMsgImpacto cMensaje = new TMsgImpacto();
					CImpacto cImpacto = new CImpacto();
					cImpacto.Set(CImpacto.TTipoImpacto.EXPLOSION, pExplosion.GetDatosExplosion().TipoExplosion);
					cMensaje.pImpacto = cImpacto;
					cMensaje.pBicho = datosExplosion.pBicho;
					cMensaje.DescPosOrigen.CopyFrom(TDescriptorPosicion.MakeDescPos(datosExplosion.Posicion, datosExplosion.pSector));
					pBicho.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, cMensaje);
					pExplosion.BichosAvisados.Inserta(pBicho);
				}
				if (pBicho.GetMotor() != null)
				{
					pBicho.GetMotor().RecibeExplosion(datosExplosion);
				}
			}
		}
	}

	/// <summary>
	/// Tests the bicho's dummy rather than the bicho itself. With a collision volume, the volume
	/// test is used and the sight target is raised by the volume's height. Without one, only XY
	/// distance counts: radius 10 and distance 8 give 64 &lt;= 100, so the dummy is reached. The
	/// message goes to the owning bicho, and its motor gets RecibeExplosionDesdeDummy.
	/// </summary>
	private void ChequeaExplosionContraDummy(CExplosionLogica pExplosion, CBicho pBicho)
	{
		TVector3 pPos = default(TVector3);
		TVector3 vPosObjetivo = default(TVector3);
		if (!(pBicho.GetDummy() != null))
		{
			return;
		}
		CVolColision volColision = pBicho.GetDummy().GetVolColision();
		TDatosExplosion datosExplosion = pExplosion.GetDatosExplosion();
		bool bAlcanzado = false;
		TVector3 pos = pBicho.GetDummy().GetPos();
		if (volColision != null)
		{
			bAlcanzado = CVolColision.SiIntersecaCilindroConVolumen(datosExplosion.Posicion, datosExplosion.fRadio, volColision, pBicho.GetDummy().GetPos(), pBicho.GetDummy().GetAngulo());
			pos.z += volColision.GetAltura();
		}
		else
		{
			float fRadio2 = datosExplosion.fRadio * datosExplosion.fRadio;
			bAlcanzado = GlobalMembers.Dist2VectorXY(datosExplosion.Posicion, pBicho.GetDummy().GetPos()) <= fRadio2;
		}
		if (bAlcanzado)
		{
			pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 0.5f);
			vPosObjetivo = new TVector3(pos.x, pos.y, pos.z + 0.5f);
			bool bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			if (!bLineaLibre)
			{
				pPos = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 25f);
				bLineaLibre = datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pPos, vPosObjetivo, datosExplosion.pSector);
			}
			if (bLineaLibre)
			{
				bool bYaAvisado = false;
				CBicho[] m_paElementos = pExplosion.BichosAvisados.m_paElementos;
				for (int cuenta = pExplosion.BichosAvisados.Cuenta(), i = 0; i < cuenta && !bYaAvisado; i++)
				{
					bYaAvisado = ReferenceEquals(m_paElementos[i], pBicho);
				}
				if (!bYaAvisado)
				{
					TMsgImpacto cMensaje = new TMsgImpacto();
					CImpacto cImpacto = new CImpacto();
					cImpacto.Set(CImpacto.TTipoImpacto.EXPLOSION, pExplosion.GetDatosExplosion().TipoExplosion);
					cMensaje.pImpacto = cImpacto;
					cMensaje.pBicho = datosExplosion.pBicho;
					cMensaje.DescPosOrigen.CopyFrom(TDescriptorPosicion.MakeDescPos(datosExplosion.Posicion, datosExplosion.pSector));
					pBicho.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, cMensaje);
					pExplosion.BichosAvisados.Inserta(pBicho);
				}
				if (pBicho.GetMotor() != null)
				{
					pBicho.GetMotor().RecibeExplosionDesdeDummy(datosExplosion);
				}
			}
		}
	}

	/// <summary>
	/// Lamps that aren't broken and are in the explosion's scenario are tested against the cylinder
	/// with a zero angle. Then one sight line runs from 0.5 above the blast to the lamp's top, with
	/// no retry from higher up. There's no per-explosion record here; EstaRota is the only filter.
	/// </summary>
	private void ExplotaFarolas(CExplosionLogica pExplosion)
	{
		if (pExplosion != null)
		{
			TDatosExplosion datosExplosion = pExplosion.GetDatosExplosion();
			m_Farolas_Iter.Set(m_Farolas, true);
			while (!m_Farolas_Iter.IsAtEnd)
			{
				CFarola cFarola = (CFarola)m_Farolas_Iter;
				if (cFarola != null && !cFarola.EstaRota() && cFarola.GetEscenario() == datosExplosion.pSector.GetIndiceEscenario())
				{
					CVolColision volColision = cFarola.GetVolColision();
					if (volColision != null && CVolColision.SiIntersecaCilindroConVolumen(datosExplosion.Posicion, datosExplosion.fRadio, volColision, cFarola.GetPosicion(), TAngulo.c_ZeroAng))
					{
						TVector3 posicion = cFarola.GetPosicion();
						posicion.z += volColision.GetAltura();
						TVector3 pvPosIni = new TVector3(datosExplosion.Posicion.x, datosExplosion.Posicion.y, datosExplosion.Posicion.z + 0.5f);
						if (datosExplosion.pSector.GetMapa().TraceLinePermiteExplosion(pvPosIni, posicion, datosExplosion.pSector))
						{
							CImpacto.TInfoImpacto info = new CImpacto.TInfoImpacto();
							info.TipoImpacto = CImpacto.TTipoImpacto.EXPLOSION;
							info.TipoExplosion = pExplosion.GetDatosExplosion().TipoExplosion;
							info.TipoDano = CImpacto.TTipoDano.TD_UN_IMPACTO;
							TAngulo Direccion = default(TAngulo);
							// SetAtan2 takes the y difference first, so the direction is the XY
							// angle from the blast to the lamp.
							Direccion.SetAtan2(posicion.y - datosExplosion.Posicion.y, posicion.x - datosExplosion.Posicion.x);
							cFarola.NotificaImpacto(info, Direccion, pExplosion.GetVelExpansion());
						}
					}
				}
				m_Farolas_Iter++;
			}
			m_Farolas_Iter.End();
		}
	}

	private void ExplotaVallas(CExplosionLogica pExplosion)
	{
	}

	/// <summary>
	/// Windows in the scenario are tested by bounds only, with no sight line: they must be strictly
	/// within fAltura vertically and strictly inside the radius in XY. Example: blast z 10, fAltura
	/// 3, radius 5. A window at z 12 and XY distance 4 is hit; one at z 13, or at distance 5,
	/// isn't. The impact carries no explosion type.
	/// </summary>
	private void ExplotaVentanas(CExplosionLogica pExplosion)
	{
		if (pExplosion != null)
		{
			int indiceEscenario = pExplosion.GetDatosExplosion().pSector.GetIndiceEscenario();
			m_bicho_Iter.Set(Misc.GetListaVentanasEscenario(indiceEscenario), true);
			while (!m_bicho_Iter.IsAtEnd)
			{
				CBicho cBicho = (CBicho)m_bicho_Iter;
				if (cBicho != null && !ReferenceEquals(pExplosion.GetDatosExplosion().pBicho, cBicho))
				{
					TDatosExplosion datosExplosion = pExplosion.GetDatosExplosion();
					if (datosExplosion.Posicion.z + datosExplosion.fAltura > cBicho.m_DescPos.Posicion.z && datosExplosion.Posicion.z - datosExplosion.fAltura < cBicho.m_DescPos.Posicion.z && GlobalMembers.Dist2VectorXY(datosExplosion.Posicion, cBicho.m_DescPos.Posicion) < datosExplosion.fRadio * datosExplosion.fRadio)
					{
						bool bYaAvisado = false;
						CBicho[] m_paElementos = pExplosion.BichosAvisados.m_paElementos;
						for (int cuenta = pExplosion.BichosAvisados.Cuenta(), i = 0; i < cuenta && !bYaAvisado; i++)
						{
							bYaAvisado = ReferenceEquals(m_paElementos[i], cBicho);
						}
						if (!bYaAvisado)
						{
							TMsgImpacto cMensaje = new TMsgImpacto();
							CImpacto cImpacto = new CImpacto();
							cImpacto.Set(CImpacto.TTipoImpacto.EXPLOSION);
							cMensaje.pImpacto = cImpacto;
							cMensaje.pBicho = datosExplosion.pBicho;
							cMensaje.DescPosOrigen.CopyFrom(TDescriptorPosicion.MakeDescPos(datosExplosion.Posicion, datosExplosion.pSector));
							cBicho.RecibeMensaje(TMensaje.MSG_ERES_IMPACTADO, cMensaje);
							pExplosion.BichosAvisados.Inserta(cBicho);
						}
					}
				}
				m_bicho_Iter++;
			}
			m_bicho_Iter.End();
		}
	}

	/// <summary>
	/// Doors come from the scenario's list, which may be null. Each door must also have a matching
	/// m_nEscenario and must not be the explosion's own bicho.
	/// </summary>
	private void ExplotaPuertas(CExplosionLogica pExplosion)
	{
		if (pExplosion != null)
		{
			int indiceEscenario = pExplosion.GetDatosExplosion().pSector.GetIndiceEscenario();
			CLinkedListPtr<CBicho> listaPuertasEscenario = Misc.GetListaPuertasEscenario(indiceEscenario);
			if (listaPuertasEscenario != null)
			{
				m_bicho_Iter.Set(listaPuertasEscenario, true);
				while (!m_bicho_Iter.IsAtEnd)
				{
					CBicho cBicho = (CBicho)m_bicho_Iter;
					if (cBicho != null && !ReferenceEquals(pExplosion.GetDatosExplosion().pBicho, cBicho) && cBicho.m_nEscenario == indiceEscenario)
					{
						ChequeaExplosionContraPuerta(pExplosion, cBicho);
					}
					m_bicho_Iter++;
				}
				m_bicho_Iter.End();
			}
		}
	}

	/// <summary>
	/// Reads or writes the world state through one ISavRW. The same sequence of calls serves both
	/// directions, so any step added or moved must sit in the same place for both, or later fields
	/// are read from the wrong position. On read, it first builds the helpers that aren't stored.
	/// </summary>
	private int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pModifDatPostInit = null;
			m_pCreadorTramosPared = new CCreadorTramosPared();
			m_pCreadorTramosPared.Init();
			m_pDetectorColisiones = new CDetectorColisiones();
			m_pGestorDatosAnimacion = new CGestorDatosAnimacion();
			m_pGestorDatosAnimacion.Init("DATA\\ANIMS\\ABI\\", "DATA\\ANIMS\\ABI\\");
		}
		m_pDetectorColisiones.Serialise(_pRW);
		_pRW.savSerialiseInstance(ref m_pCreadorNombresAutomatico);
		if (_pRW.IsReading())
		{
			// Only the map file names are stored. On load each file is reloaded in its stored
			// order, so map indices match the saved ones, and the progress bar shows i*100/iNumMapas.
			int iNumMapas = _pRW.savType(0);
			// The loader gets the map count up front, and CalculaFlagsCubiertos runs only after
			// every map is loaded. m_pabEscenariosVisibles gets one entry per map. With 4 maps the
			// progress values are 0, 25, 50 and 75.
			CCargadorMundoSectores cCargadorMundoSectores = new CCargadorMundoSectores();
			cCargadorMundoSectores.Init((uint)iNumMapas);
			for (int i = 0; i < iNumMapas; i++)
			{
				string fileName = _pRW.savStandardSerialise("");
				cCargadorMundoSectores.CargaMundoSectoresBin(fileName, (uint)i);
				Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP, CBarraProgreso.InternalEnum.GP, i * 100 / iNumMapas);
			}
			m_pMundoSectores = cCargadorMundoSectores.GetMundoSectores();
			cCargadorMundoSectores.CalculaFlagsCubiertos();
			m_pabEscenariosVisibles = new bool[iNumMapas];
		}
		else
		{
			// On write, savType stores the map count and returns it, so the loop writes exactly
			// that many names.
			for (int j = _pRW.savType((int)m_pMundoSectores.GetNumMapas()), k = 0; k < j; k++)
			{
				string nombreFichero = m_pMundoSectores.GetMapa((uint)k).GetNombreFichero();
				_pRW.savStandardSerialise(nombreFichero);
			}
		}
		Globals.g_pBarraProgreso.SetIndicePorDefecto(CBarraProgreso.InternalEnum.CM_ESCENARIOS);
		_pRW.savSerialiseInstance(ref m_pGestorEscenarios);
		m_LineasColision = _pRW.savSerialiseSet(m_LineasColision);
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.GP, CBarraProgreso.InternalEnum.CP, 100);
		Globals.g_pBarraProgreso.Set(CBarraProgreso.InternalEnum.CP, CBarraProgreso.InternalEnum.CM_ESCENARIOS, 100);
		_pRW.SavSerialiseList(m_Focos);
		_pRW.savSerialiseInstance(ref m_pGestorSonidosAmbiente);
		if (_pRW.IsReading())
		{
			CMsb cMsb = m_pmsbCargaPartida.FindKey("ZONASFLOTANTES");
			if (cMsb != null)
			{
				Init_ZonasFlotantes(cMsb);
			}
		}
		_pRW.savSerialiseInstance(ref m_pBancoPosiciones);
		_pRW.savSerialiseInstance(ref m_pGestorCarceles);
		_pRW.savSerialiseInstance(ref m_pGestorParedesRotas);
		_pRW.savSerialiseInstance(ref m_pGestorScriptsEventos);
		_pRW.savSerialiseInstance(ref m_pGestorPuntosHuidaDentroDelMapa);
		// A presence flag is stored, true when the manager exists. On read the manager is rebuilt
		// from GRUPOS_SCRIPT, which may be loaded from FILE_GRUPOS_SCRIPT and then unloaded, and
		// the stored state is read over it.
		if (_pRW.savType(m_pGestorGruposScript != null))
		{
			if (_pRW.IsReading())
			{
				m_pGestorGruposScript = new CGestorGruposScript();
				CMsb pInfoCMsb = null;
				CInfoCMsb pInfoCargaMsb = null;
				bool bCargadoDeFichero = MsbFile.GetCMsb_o_CargaMsbFile(m_pmsbCargaPartida, "GRUPOS_SCRIPT", "FILE_GRUPOS_SCRIPT", m_acDirectorioMision, ref pInfoCMsb, ref pInfoCargaMsb);
				m_pGestorGruposScript.CargaDesdeMsb(pInfoCMsb, true);
				if (bCargadoDeFichero)
				{
					Globals.g_pGestorCMsb.UnLoadMsb(pInfoCargaMsb);
				}
			}
			m_pGestorGruposScript.Serialise(_pRW);
		}
		// Particles are not stored. On read the manager is always recreated, and it is initialized
		// from PARTICULAS when that key exists.
		if (_pRW.IsReading())
		{
			m_pGestorParticulasIndependientes = new CGestorParticulasIndependientes();
			CMsb cMsbParticulas = m_pmsbCargaPartida.FindKey("PARTICULAS");
			if (cMsbParticulas != null)
			{
				m_pGestorParticulasIndependientes.Init(cMsbParticulas);
			}
		}
		_pRW.SavSerialiseList(m_ListaCables);
		_pRW.SavSerialiseList(m_ListaParedesGolpeables);
		for (int iNumMapas = (int)m_pMundoSectores.GetNumMapas(), iMapa = 0; iMapa < iNumMapas; iMapa++)
		{
			CMapa mapa = m_pMundoSectores.GetMapa((uint)iMapa);
			for (int iNumSectores = (int)mapa.GetNumSectores(), iSector = 0; iSector < iNumSectores; iSector++)
			{
				TSector sector = mapa.GetSector((uint)iSector);
				for (int iNumParedes = sector.GetNumParedes(), iPared = 0; iPared < iNumParedes; iPared++)
				{
				}
			}
		}
		if (_pRW.IsReading())
		{
			Init_GestorPuntosHuidaDisimulo(m_pmsbCargaPartida);
		}
		// The invasion map's presence isn't stored. On read it exists only if MAPA_INVASION is in
		// the load data, and it is serialized only if it exists, so save and load need matching
		// data for the stream to line up. The same holds for rails under RAILES_NUEVOS below.
		if (_pRW.IsReading() && m_pmsbCargaPartida.FindKey("MAPA_INVASION") != null)
		{
			m_pMapaInvasion = new MI_CMapa();
			m_pMapaInvasion.Init(m_pmsbCargaPartida.FindKey("MAPA_INVASION"));
		}
		if (m_pMapaInvasion != null)
		{
			m_pMapaInvasion.Serialise(_pRW);
		}
		_pRW.savSerialiseInstance(ref m_pIntendencia);
		if (_pRW.IsReading() && m_pmsbCargaPartida.FindKey("ZONAS_PERDIDAS_ALEMANES") != null)
		{
			m_pZonasPerdidasAlemanes = new CZonasPerdidas();
			m_pZonasPerdidasAlemanes.Init(m_pmsbCargaPartida.FindKey("ZONAS_PERDIDAS_ALEMANES"));
		}
		if (_pRW.IsReading() && m_pmsbCargaPartida != null && m_pmsbCargaPartida.FindKey("RAILES_NUEVOS") != null)
		{
			Init_Railes(m_pmsbCargaPartida.FindKey("RAILES_NUEVOS"));
		}
		if (m_pMundoRailes != null)
		{
			// Each rail system stores a count of inactive edges, then their IDs. On write the IDs
			// are written and continue skips the read branch; on read each stored ID is
			// deactivated.
			for (uint uSistema = 0u; uSistema < m_pMundoRailes.GetNumSistemasDeRailes(); uSistema++)
			{
				CSistemaRailes sistemaRailes = m_pMundoRailes.GetSistemaRailes(uSistema);
				uint uNumAristasNoActivas = _pRW.savType(sistemaRailes.GetpListaAristasNoActivas().Cuenta());
				if (_pRW.IsWriting())
				{
					CLinkedListIterator<uint> cLinkedListIterator = new CLinkedListIterator<uint>(sistemaRailes.GetpListaAristasNoActivas(), true);
					while (!cLinkedListIterator.IsAtEnd)
					{
						uint uIdArista = (uint)cLinkedListIterator;
						_pRW.savType(uIdArista);
						cLinkedListIterator++;
					}
					continue;
				}
				for (uint uArista = 0u; uArista < uNumAristasNoActivas; uArista++)
				{
					uint uiIdArista = _pRW.savType(0u);
					sistemaRailes.DesactivaArista(uiIdArista);
				}
			}
		}
		_pRW.savSerialiseInstance(ref m_pZonasAlarma);
		// savType returns the stored value on read and passes the current value through on write.
		m_iNextIdZonaPeligrosa = _pRW.savType(m_iNextIdZonaPeligrosa);
		_pRW.SavSerialiseList(m_ListaZonasPeligrosas);
		_pRW.savSerialiseInstance(ref m_pPreCalcVistas);
		_pRW.savSerialiseInstance(ref m_pPreCalcOido);
		return 0;
	}

	/// <summary>
	/// Stores only identity: a token per bicho, and a token plus type name per ente, written in
	/// list order. On read each entry is passed in the same order to m_pSavBichos.CreaBicho or
	/// m_pSavEntes.CreaEnte.
	/// </summary>
	private int MiSavCreaListaBichosYEntes(ISavRW _pRW)
	{
		uint uCantidad = _pRW.savType(m_Bichos.Cuenta());
		if (_pRW.IsWriting())
		{
			foreach (CBicho item in m_Bichos.realList)
			{
				_pRW.savStandardSerialise(item.GetToken());
			}
		}
		else
		{
			for (int i = 0; i < uCantidad; i++)
			{
				string csToken = _pRW.savStandardSerialise("");
				m_pSavBichos.CreaBicho(csToken);
			}
		}
		uCantidad = _pRW.savType(m_Entes.Cuenta());
		if (_pRW.IsWriting())
		{
			m_Entes_Iter.Set(m_Entes, true);
			while (!m_Entes_Iter.IsAtEnd)
			{
				CEnte cEnte = (CEnte)m_Entes_Iter;
				_pRW.savStandardSerialise(cEnte.GetToken());
				_pRW.savStandardSerialise(RegistroEntes.GetTipoEnte(cEnte));
				m_Entes_Iter++;
			}
			m_Entes_Iter.End();
		}
		else
		{
			for (int j = 0; j < uCantidad; j++)
			{
				string csToken = _pRW.savStandardSerialise("");
				string csClase = _pRW.savStandardSerialise("");
				m_pSavEntes.CreaEnte(csToken, csClase);
			}
		}
		return 0;
	}

	/// <summary>
	/// Stores a count, then each dummy serializes itself. On read, new dummies are appended, active
	/// ones are also added to m_ListaDummysActivos, and Actualiza runs on both lists after all
	/// inserts.
	/// </summary>
	private int MiSavDummys(ISavRW _pRW)
	{
		uint uNumDummys = _pRW.savType(m_ListaDummys.Cuenta());
		if (_pRW.IsWriting())
		{
			foreach (CDummy item in m_ListaDummys.realList)
			{
				item.Serialise(_pRW);
			}
		}
		else
		{
			for (int i = 0; i < uNumDummys; i++)
			{
				CDummy cDummy = new CDummy();
				cDummy.Serialise(_pRW);
				m_ListaDummys.Inserta(cDummy);
				if (cDummy.EstaActivo())
				{
					m_ListaDummysActivos.Inserta(cDummy);
				}
			}
			m_ListaDummys.Actualiza();
			m_ListaDummysActivos.Actualiza();
		}
		return 0;
	}
}
