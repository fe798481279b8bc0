/*****************************************************************************************
*****************************************************************************************
*
*
*	CLASE CABLE. Un cable de electricidad de longitud N.
*
*
*
*****************************************************************************************
*****************************************************************************************/

public class CCable : ISavRWSerialise {
	private const int RET_OK = 0;
	private const int RET_ERROR = 1;

	private bool m_bOk;
	private CToken[] m_aTokenBichosCarga;
	private uint m_uNumBichosCarga;
	private CBicho m_pVentanaInicio;
	private CBicho m_pVentanaFinal;
	private CCable m_pCableConectadoInicio;
	private CCable m_pCableConectadoFinal;
	private CBicho m_pPosteInicio;
	private CBicho m_pPosteFinal;
	private bool m_bElectrificable;
	private bool m_bElectrificada;
	private bool m_bCableConectadoInicioAlPrincipio;
	private bool m_bCableConectadoFinalAlPrincipio;
	private int m_iEscenario;
	private bool m_bPintadoDinamico;
	private uint m_uNumNodos;
	private float m_fLongCable;
	private float m_fOffsetMedio;
	private float m_fElasticidad;
	private TNodoCable[] m_paNodos;
	private CLinkedListIterator<TPosBichoCable> m_TPosBichoCable_Iter = new CLinkedListIterator<TPosBichoCable>();
	private CLinkedList<TPosBichoCable> m_BichosColgando = new CLinkedList<TPosBichoCable>();
	private CToken m_Token = new CToken();
	// CHISPAZOS
	private class TParticulaCable {
		public CVisualDinamico m_pVisualDinamico;
		public CPSystemChispas m_pSistemaParticulas;
		public uint m_uTiempoRestanteVida;
		public bool m_bEsperandoQueAcabe;
	}
	private uint m_uNumChispazosMaximo;
	private TParticulaCable[] m_apParticulasCable;
	private uint m_uNumChispasActivas;
	private uint m_uIndiceChispaLibre;
	private uint m_uTiempoEsperaSiguienteSistema;
	private CRandom m_Random = new CRandom();

	//---------------------------------------------------------------
	//
	// CICLO VITAL
	//
	//---------------------------------------------------------------
	public CCable() : base() {
		m_bOk = false;
	}

	public int Init(CMsb _pData) {
		int iRet = RET_OK;

		TSector pSector;
		CMsb pMsbActual, pMsb;

		BorraVars();

		string macro = _pData.FindKeyedStr("ESC", "Desconocido");

		int escenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(macro);

		CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)escenario);

		m_iEscenario = escenario;

		// Lectura de nodos
		pMsb = _pData.FindKey("NODOS");
		// A cable needs at least two nodes to form one segment; otherwise Init fails and no node
		// array is kept.
		if (pMsb == null || pMsb.GetNumIndexed() <= 1) {
			// Error. Sale.
			iRet = Base.RET_FAIL_TRAP();
		} else {
			m_uNumNodos = (uint)pMsb.GetNumIndexed();
			m_paNodos = Arrays.NewArray<TNodoCable>(m_uNumNodos);
			iRet = RET_OK;
			for (uint uNodoActual = 0; uNodoActual < m_uNumNodos && iRet == RET_OK; uNodoActual++) {
				pMsbActual = pMsb.GetByIndex((int)uNodoActual);
				if (pMsbActual != null) {
					pMsbActual.FindKeyedVector3("POS", ref m_paNodos[uNodoActual].Pos, TVector3.Zero);
					// Obtenemos el sector 3d en el que está cada nodo
					pSector = pMapa.FindSector(m_paNodos[uNodoActual].Pos);
					m_paNodos[uNodoActual].pSector = pSector;
					m_paNodos[uNodoActual].fAltura = pMsbActual.FindKeyedFloat("ALTURA");
					// Squared XY distance from node 0, so GetNodoPos can compare against squared
					// distances without a square root.
					m_paNodos[uNodoActual].fOffComienzoTramo_2 = GlobalMembers.Dist2VectorXY(m_paNodos[uNodoActual].Pos, m_paNodos[0].Pos);
					if (uNodoActual > 0) {
						// The length of the segment that starts at node i is stored in node i, so
						// it can only be filled once node i+1 is read.
						m_paNodos[uNodoActual - 1].fLongTramo = GlobalMembers.DistVectorXY(m_paNodos[uNodoActual].Pos, m_paNodos[uNodoActual - 1].Pos);
					}
				} else {
					// Error. Salimos				
					iRet = Base.RET_FAIL_TRAP();
				}
			}
			// Sólo es válido con longitudes de tramo
			if (iRet == RET_ERROR) {
				m_paNodos = null;
			} else {
				// GetNumTramos equals the node count, so this zeroes the entry of the last node,
				// which starts no segment.
				m_paNodos[GetNumTramos() - 1].fLongTramo = 0;
			}
		}

		// Lectura del resto de valores
		if (iRet == RET_OK) {
			string str = _pData.FindKeyedStr("TOKEN", "Desconocido");
			m_Token.SetString(str);
			// Obtenemos la elasticidad del cable. Sólo para cables de tipo recto. Si no pones elasticidad, forzamos a que sea 0.
			if (m_uNumNodos == 2) {
				m_fElasticidad = _pData.FindKeyedFloat("ELASTICIDAD");
			} else {
				m_fElasticidad = 0.0f;
			}
			m_bPintadoDinamico = _pData.FindKeyedInt("PINTADODINAMICO") != 0;
			m_bElectrificable = _pData.FindKeyedBool("ELECTRIFICABLE", false);
			m_bElectrificada = _pData.FindKeyedBool("ELECTRIFICADO", false);

			// Straight XY distance between the end nodes, not the sum of segment lengths; it also
			// sizes the spark pool.
			m_fLongCable = GlobalMembers.DistVectorXY(m_paNodos[0].Pos, m_paNodos[m_uNumNodos - 1].Pos);

			// Fixed slot order: 0 start cable, 1 end cable, 2 start window, 3 end window, 4 start
			// pole, 5 end pole. PostInit reads them in this order after m_uNumBichosCarga
			// hanging-creature tokens, which is 0 here because BorraVars cleared it.
			m_aTokenBichosCarga = Arrays.NewArray<CToken>(6);
			pMsb = _pData.FindKey("CABLE_INICIO");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[0]);
            } else {
				// An empty token marks the link as absent; PostInit skips empty strings.
				m_aTokenBichosCarga[0].SetString("");
			}
			pMsb = _pData.FindKey("CABLE_FIN");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[1]);
			} else {
				m_aTokenBichosCarga[1].SetString("");
			}
			pMsb = _pData.FindKey("VENTANAINICIO");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[2]);
			} else {
				m_aTokenBichosCarga[2].SetString("");
			}
			pMsb = _pData.FindKey("VENTANAFINAL");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[3]);
			} else {
				m_aTokenBichosCarga[3].SetString("");
			}
			pMsb = _pData.FindKey("POSTE_INICIO");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[4]);
			} else {
				m_aTokenBichosCarga[4].SetString("");
			}
			pMsb = _pData.FindKey("POSTE_FIN");
			if (pMsb != null) {
				pMsb.GetToken(ref m_aTokenBichosCarga[5]);
			} else {
				m_aTokenBichosCarga[5].SetString("");
			}

			m_bOk = true;
		}

		//  Inicializamos lo que compete a la electricidad del cable
		// Comprobamos si es electrificable o no
		if (iRet == RET_OK) {
			iRet = Init_Electricidad();
		}

		// When the cable data is valid, the result of the electricity setup becomes the return code.
		return iRet;
	}

	public void End() {
		if (IsOk()) {
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk() {
		return m_bOk;
	}

	//---------------------------------------------------------------
	//
	// INTERFAZ DE OPERACIONES
	//
	//---------------------------------------------------------------
	public void Run() {
		// Sag is only simulated for straight two-node cables with positive elasticity, the only
		// case where Init keeps a non-zero elasticity.
		if (EsUniTramo() && GetElasticidad() > 0) {
			uint uNumBichos = 0;
			float fMediaOffset = 0.0f;
			TPosBichoCable PosBichoActual;

			m_TPosBichoCable_Iter.Set(m_BichosColgando, true);
			while (!m_TPosBichoCable_Iter.IsAtEnd) {
				PosBichoActual = (TPosBichoCable)m_TPosBichoCable_Iter;
				CBicho Bicho = PosBichoActual.Bicho;
				if (Bicho != null) {
					// Es un bicho colgado. Le cambiamos el offset de la posición para que no sea fijo
					uNumBichos++;
					// Squared XY distances to both ends; the nearer end decides where along the
					// span the creature sits.
					float fDist2Y1 = GlobalMembers.Dist2VectorXY(Bicho.GetPos(), GetPosIni());
					float fDist2Y2 = GlobalMembers.Dist2VectorXY(Bicho.GetPos(), GetPosFin());
					float fDistY = 15;
					if (fDist2Y1 < fDist2Y2) {
						// t is the distance to the nearer end over half the span, so it runs from
						// 0 at an end to 1 at the midpoint.
						fDistY = Unity.Mathematics.math.sqrt(fDist2Y1) / (GetLongTramo(0) / 2);
					} else {
						fDistY = Unity.Mathematics.math.sqrt(fDist2Y2) / (GetLongTramo(0) / 2);
					}
					// Parabolic profile 2t - t², 0 at the ends and 1 at the middle. For a span of
					// 100 with a creature 25 from the start, t = 0.5 and the profile is 0.75, so
					// its offset is 0.75 × elasticity.
					fDistY = 2 * fDistY - fDistY * fDistY;
					PosBichoActual.fOffset = fDistY * GetElasticidad();
					fMediaOffset += PosBichoActual.fOffset;
				}
				m_TPosBichoCable_Iter++;
			}
			m_TPosBichoCable_Iter.End();
			// Mean sag of all hanging creatures, later added to the elasticity in
			// ActualizaZSegunCable to deepen the curve.
			m_fOffsetMedio = fMediaOffset / (float)uNumBichos;
		}
		// Ahora lo que toque sobre la electricidad del cable
		// Comprobamos si  está electrificado el cable entero
		if (m_bElectrificada) {
			// Volvemos a generar chipacitos
			Run_ChispasElectricidad();
		}
	}

	// Si solo tenemos un tramo y tenemos elasticidad, es susceptible de tener pájaros colgados
	public float GetOffsetMedio() {
		// With nobody hanging the mean offset is ignored, so a stale value from earlier frames
		// never lowers the cable.
		if (m_BichosColgando.Cuenta() > 0) {
			return m_fOffsetMedio;
		}
		return 0;
	}

	/// <summary>
	/// Resolves the tokens read by MiSav on load: first m_uNumBichosCarga hanging creatures, then
	/// the six link slots in the order written by MiSav.
	/// </summary>
	public void PostCarga() {
		// Cargamos primero los bichos que cuelgan del cable

		uint uContadorToken2 = 0;
		for (uContadorToken2 = 0; uContadorToken2 < m_uNumBichosCarga; uContadorToken2++) {
			TPosBichoCable PosBichoActual = new TPosBichoCable();
			PosBichoActual.Bicho = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken2].GetString(), true);
			if (PosBichoActual.Bicho != null) {
				m_BichosColgando.Inserta(PosBichoActual);
			}
		}
		// Here the counter equals m_uNumBichosCarga, so this is the first of the six link slots.
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pCableConectadoInicio = Globals.g_pMundo.FindCablePorToken(m_aTokenBichosCarga[uContadorToken2].GetString());
			if (m_pCableConectadoInicio != null) {
				// Comprueba si conectan por el principio de ambos
				float fDist2inPosIni = GlobalMembers.Dist2VectorXY(GetPosIni(), m_pCableConectadoInicio.GetPosIni());
				float fDist2inPosFin = GlobalMembers.Dist2VectorXY(GetPosIni(), m_pCableConectadoInicio.GetPosFin());
				// True when this cable's start is nearer the other cable's start than its end,
				// i.e. the two join start to start.
				m_bCableConectadoInicioAlPrincipio = fDist2inPosIni < fDist2inPosFin;
			}
		}
		uContadorToken2++;
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pCableConectadoFinal = Globals.g_pMundo.FindCablePorToken(m_aTokenBichosCarga[uContadorToken2].GetString());
			if (m_pCableConectadoFinal != null) {
				// Comprueba si conectan por el principio de ambos
				float fDist2inPosIni = GlobalMembers.Dist2VectorXY(GetPosFin(), m_pCableConectadoFinal.GetPosIni());
				float fDist2inPosFin = GlobalMembers.Dist2VectorXY(GetPosFin(), m_pCableConectadoFinal.GetPosFin());
				m_bCableConectadoFinalAlPrincipio = fDist2inPosIni < fDist2inPosFin;
			}
		}
		uContadorToken2++;
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pVentanaInicio = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken2].GetString(), true);
		}
		uContadorToken2++;
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pVentanaFinal = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken2].GetString(), true);
		}
		uContadorToken2++;
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pPosteInicio = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken2].GetString(), true);
		}
		uContadorToken2++;
		if (m_aTokenBichosCarga[uContadorToken2].GetString().Length > 0) {
			m_pPosteFinal = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken2].GetString(), true);
		}
		uContadorToken2++;

		// Tokens are only needed until the references are resolved.
		m_aTokenBichosCarga = null;

		// Repito al cambiar el escenario
		Init_Electricidad();
	}
	/// <summary>
	/// Same resolution as PostCarga but after Init, where no hanging creatures are listed, so the
	/// loop is skipped and the links start at slot 0.
	/// </summary>
	public void PostInit() {
		// Cargamos primero los bichos que cuelgan del cable

		uint uContadorToken = 0;
		for (uContadorToken = 0; uContadorToken < m_uNumBichosCarga; uContadorToken++) {
			TPosBichoCable PosBichoActual = new TPosBichoCable();
			PosBichoActual.Bicho = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken].GetString(), true);
			if (PosBichoActual.Bicho != null) {
				m_BichosColgando.Inserta(PosBichoActual);
			}
		}
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pCableConectadoInicio = Globals.g_pMundo.FindCablePorToken(m_aTokenBichosCarga[uContadorToken].GetString());
			if (m_pCableConectadoInicio != null) {
				// Comprueba si conectan por el principio de ambos
				float fDist2inPosIni = GlobalMembers.Dist2VectorXY(GetPosIni(), m_pCableConectadoInicio.GetPosIni());
				float fDist2inPosFin = GlobalMembers.Dist2VectorXY(GetPosIni(), m_pCableConectadoInicio.GetPosFin());
				m_bCableConectadoInicioAlPrincipio = fDist2inPosIni < fDist2inPosFin;
			}
		}
		uContadorToken++;
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pCableConectadoFinal = Globals.g_pMundo.FindCablePorToken(m_aTokenBichosCarga[uContadorToken].GetString());
			if (m_pCableConectadoFinal != null) {
				// Comprueba si conectan por el principio de ambos
				float fDist2inPosIni = GlobalMembers.Dist2VectorXY(GetPosFin(), m_pCableConectadoFinal.GetPosIni());
				float fDist2inPosFin = GlobalMembers.Dist2VectorXY(GetPosFin(), m_pCableConectadoFinal.GetPosFin());
				m_bCableConectadoFinalAlPrincipio = fDist2inPosIni < fDist2inPosFin;
			}
		}
		uContadorToken++;
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pVentanaInicio = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken].GetString(), true);
		}
		uContadorToken++;
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pVentanaFinal = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken].GetString(), true);
		}
		uContadorToken++;
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pPosteInicio = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken].GetString(), true);
		}
		uContadorToken++;
		if (m_aTokenBichosCarga[uContadorToken].GetString().Length > 0) {
			m_pPosteFinal = Globals.g_pMundo.GetBichoPorToken(m_aTokenBichosCarga[uContadorToken].GetString(), true);
		}
		uContadorToken++;

		m_aTokenBichosCarga = null;
	}

	public void CuelgaBicho(CBicho _pBicho) {
		// Only creatures with a ground motor are listed as hanging; others are not added.
		if (_pBicho != null && _pBicho.GetMotor() != null && _pBicho.GetMotor().GetTipoMotor() == CMotor.TIPO_MOTOR_PEATON) {
			TPosBichoCable NuevoBicho = new TPosBichoCable();
			NuevoBicho.Bicho = _pBicho;
			m_BichosColgando.Inserta(NuevoBicho);
		}

		// Comprobamos si al pasar por el cable stá electrificado y lo electrocutamos
		if (EstaElectrificada()) {
			CImpacto Impacto = new CImpacto();
			Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
			TMsgImpacto MsgImpacto = new TMsgImpacto();
			MsgImpacto.pBicho = null;
			MsgImpacto.pImpacto = Impacto;
			MsgImpacto.DescPosOrigen.DP_NULL();

			_pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, MsgImpacto);
		}
	}
	public bool DescuelgaBicho(CBicho _pBicho) {
		bool bRet = false;

		// Entries with a null creature found during the search are removed as well.
		if (_pBicho != null && _pBicho.GetMotor() != null && _pBicho.GetMotor().GetTipoMotor() == CMotor.TIPO_MOTOR_PEATON) {

			m_TPosBichoCable_Iter.Set(m_BichosColgando, true);
			TPosBichoCable PosBichoActual;
			while (!m_TPosBichoCable_Iter.IsAtEnd && !bRet) {
				PosBichoActual = (TPosBichoCable)m_TPosBichoCable_Iter;
				if (PosBichoActual.Bicho != null) {
					bRet = PosBichoActual.Bicho == _pBicho;
					if (bRet) {
						m_TPosBichoCable_Iter.BorraAct();
					} else {
						m_TPosBichoCable_Iter++;
					}
				} else {
					m_TPosBichoCable_Iter.BorraAct();
				}
			}
			m_TPosBichoCable_Iter.End();
		}

		return bRet;
	}
	/// <summary>
	/// Finds where a creature coming down a pole lands on the ground beside the cable. Returns
	/// false when no point is found or the chosen sector is not walkable or is a fence.
	/// </summary>
	public bool CalculaPuntoParaBajarPorPoste(CBicho pPoste, TDescriptorPosicion pDescPos, TVector3 PosIni) {

		bool bRet = false;

		if (pPoste != null && pDescPos != null) {
			float[] afT = new float[2];
			TVector2 Direccion = new TVector2();
			GlobalMembers.SetVector(ref Direccion, GetPosFin().x - GetPosIni().x, GetPosFin().y - GetPosIni().y);

			TVector3 PosicionAlternativa = new TVector3();
			// A pole-specific alternative position, when available, replaces the intersection
			// search.
			if (!((TInfoPoste)pPoste.GetInfoEspecial()).GetPosEscalarAlternativa(ref PosicionAlternativa)) {
				PosicionAlternativa = pPoste.GetPos();
				// Dos puntos de intersección?
				if (Geometry.geom2d_point_in_segment_distant_to_point(GetPosIni().x, GetPosIni().y, Direccion.x, Direccion.y, PosicionAlternativa.x, PosicionAlternativa.y, 324.0f, ref afT[0], ref afT[1]) != 0) {
					// Large sentinels so an intersection outside the cable never wins the
					// nearest-to-PosIni comparison.
					float fModuloDesdeIni = 100000000.0f;
					float fModuloDesdeFin = 100000000.0f;
					TVector3 IntersectionPoint1 = new TVector3(), IntersectionPoint2 = new TVector3();
					TVector2 Vector = new TVector2();

					// ¿Está dentro del cable?
					if (afT[0] >= 0 && afT[0] <= 1) {
						// El punto de intersección es entre el punto inicial del cable y el final del cable (en proporción)
						IntersectionPoint1.x = (float)(afT[0] * Direccion.x + GetPosIni().x);
						IntersectionPoint1.y = (float)(afT[0] * Direccion.y + GetPosIni().y);

						// Mira si está cerca del inicio del cable
						GlobalMembers.SetVector(ref Vector, IntersectionPoint1.x - PosIni.x, IntersectionPoint1.y - PosIni.y);
						fModuloDesdeIni = GlobalMembers.Mod2Vector(Vector);
						bRet = true;
					}
					if (afT[1] >= 0 && afT[1] <= 1) {
						// El punto de intersección es entre el punto inicial del cable y el final del cable (en proporción)
						IntersectionPoint2.x = (float)(afT[1] * Direccion.x + GetPosIni().x);
						IntersectionPoint2.y = (float)(afT[1] * Direccion.y + GetPosIni().y);

						// Mira lo cerca del inicio que está el punto de intersección
						GlobalMembers.SetVector(ref Vector, IntersectionPoint2.x - PosIni.x, IntersectionPoint2.y - PosIni.y);
						fModuloDesdeFin = GlobalMembers.Mod2Vector(Vector);
						bRet = true;
					}
					// bRet is reset so it ends true only if the sector check below passes.
					if (bRet) {
						bRet = false;
						// Picks the intersection nearest PosIni, the creature's starting position.
						if (fModuloDesdeIni < fModuloDesdeFin) {
							pDescPos.Posicion = IntersectionPoint1;
						} else {
							pDescPos.Posicion = IntersectionPoint2;
						}
						// coger el sector del punto de intersección
						pDescPos.pSector = pPoste.GetSector().GetMapa().FindSectorDirec(
							pPoste.GetPos(), pDescPos.Posicion, pPoste.GetSector());
						if (pDescPos.pSector != null && pDescPos.pSector.EsTransitable()
							&& !pDescPos.pSector.EsAlambrada()) {
							// Calculamos la Z
							ActualizaZSegunCable(ref pDescPos.Posicion, true);
							bRet = true;
						}
					}
				}
			} else {
				// Hay posición alternativa calculada
				pDescPos.Posicion = PosicionAlternativa;

				// coger el sector del punto de intersección
				pDescPos.pSector = pPoste.GetSector().GetMapa().FindSectorDirec(
					pPoste.GetPos(), pDescPos.Posicion, pPoste.GetSector());
				if (pDescPos.pSector != null && pDescPos.pSector.EsTransitable()
					&& !pDescPos.pSector.EsAlambrada()) {
					// Calculamos la Z
					ActualizaZSegunCable(ref pDescPos.Posicion, true);
					bRet = true;
				}
			}
		}
		return bRet;
	}
	/// <summary>
	/// Places a viewer 12 units from the window, along the cable towards its other end. Only valid
	/// for this cable's own windows.
	/// </summary>
	public bool CalculaPuntoParaMirarPorVentana(CBicho pVentana, TDescriptorPosicion pDescPos) {
		bool bRet = false;

		if (pVentana != null && pDescPos != null && (GetVentanaFinal() == pVentana || GetVentanaInicial() == pVentana)) {
			TVector3 V = new TVector3();

			// Cogemos la dirección hacia la que estás mirando por la ventana
			if (GetVentanaInicial() == pVentana) {
				GlobalMembers.SubVector(ref V, GetPosFin(), GetPosIni());
			} else {
				GlobalMembers.SubVector(ref V, GetPosIni(), GetPosFin());
			}

			// Vas a ponerte a 12 metros
			float NewDistanceV = 12.0f / GlobalMembers.ModVector(V);
			pDescPos.Posicion.x = pVentana.GetPos().x + (V.x * NewDistanceV);
			pDescPos.Posicion.y = pVentana.GetPos().y + (V.y * NewDistanceV);
			ActualizaZSegunCable(ref pDescPos.Posicion, true);

			pDescPos.pSector = pVentana.GetSector().GetMapa().FindSectorDirec(
				pVentana.GetPos(), pDescPos.Posicion, pVentana.GetSector());

			bRet = true;
		}

		return bRet;
	}
	public string GetNombre() {
		return m_Token.GetString();
	}
	public CToken GetToken() {
		return m_Token;
	}
	public uint GetNumNodos() {
		return m_uNumNodos;
	}
	public TVector3 GetPosIni() {
		return m_paNodos[0].Pos;
	}
	public TVector3 GetPosFin() {
		return m_paNodos[GetNumNodos() - 1].Pos;
	}
	public TVector3 GetPosNodo(uint uNodo) {
		return m_paNodos[uNodo].Pos;
	}
	public bool EsUniTramo() {
		return m_uNumNodos == 2;
	}
	public float GetTopIni() {
		return (m_paNodos[0].Pos.z + m_paNodos[0].fAltura);
	}
	public float GetTopFin() {
		return (m_paNodos[GetNumNodos() - 1].Pos.z + m_paNodos[GetNumNodos() - 1].fAltura);
	}
	public float GetTopNodo(uint uNodo) {
		return (m_paNodos[uNodo].Pos.z + m_paNodos[uNodo].fAltura);
	}
	public float GetLongTramo(uint uTramo) {
		return m_paNodos[uTramo].fLongTramo;
	}
	public uint GetNumTramos() {
		return m_uNumNodos;
	}
	/// <summary>
	/// Returns the index of the segment containing Pos, by comparing its squared distance from the
	/// start with each node's squared offset. Nodes at 0, 100 and 250: a point 120 away passes
	/// nodes 0 and 1, stops at node 2 and gives segment 1.
	/// </summary>
	public uint GetNodoPos(TVector3 Pos) {
		float fOffDesdeInicio = GlobalMembers.Dist2VectorXY(Pos, GetPosIni());

		uint uNodo = 0;
		while (uNodo < GetNumNodos() && fOffDesdeInicio > m_paNodos[uNodo].fOffComienzoTramo_2) {
			uNodo++;
		}
		// Beyond the last node the point is clamped to the last segment.
		if (uNodo == GetNumNodos()) // Estamos al final del cable
		{
			uNodo--;
		} else if (uNodo == 0) {
			// Empatados; cogemos el primero
			uNodo = 1;
		}
		return uNodo - 1;
	}
	public TSector GetSectorIni() {
		return m_paNodos[0].pSector;
	}
	public TSector GetSectorFin() {
		return m_paNodos[GetNumNodos() - 1].pSector;
	}
	public int GetEscenario() {
		return m_iEscenario;
	}
	public float GetElasticidad() {
		return m_fElasticidad;
	}
	public float GetLongCable() {
		return m_fLongCable;
	}

	// OBSOLETOS.......
	public TVector3 GetPosUno() {
		return GetPosNodo(0);
	}

	public TVector3 GetPosDos() {
		return GetPosNodo(1);
	}

	public float GetTopUno() {
		return GetTopNodo(0);
	}

	public float GetTopDos() {
		return GetTopNodo(1);
	}

	public CBicho GetVentanaInicial() {
		return m_pVentanaInicio;
	}

	public CBicho GetVentanaFinal() {
		return m_pVentanaFinal;
	}
	public CBicho GetPosteInicial() {
		return m_pPosteInicio;
	}

	public CBicho GetPosteFinal() {
		return m_pPosteFinal;
	}

	public CCable GetOtroCableInicial() {
		return m_pCableConectadoInicio;
	}

	public CCable GetOtroCableFinal() {
		return m_pCableConectadoFinal;
	}

	public bool EncajaConPrincipioCableInicial() {
		return m_bCableConectadoInicioAlPrincipio;
	}
	public bool EncajaConPrincipioCableFinal() {
		return m_bCableConectadoFinalAlPrincipio;
	}

	public bool PintadoDinamicamente() {
		return m_bPintadoDinamico;
	}
	/// <summary>
	/// Sets pPos.z to the cable height at its XY position: linear between the tops of the segment's
	/// nodes, minus sag for elastic cables.
	/// </summary>
	public void ActualizaZSegunCable(ref TVector3 pPos, bool bSeparaHaciaAbajo = true) {
		// Calculamos el tramo en el que estamos
		uint uNodo = GetNodoPos(pPos);

		float fOffDesdeInicio = GlobalMembers.Dist2VectorXY(pPos, GetPosNodo(uNodo));
		// fOffset es el porcentaje del tamaño en el que nos encontramos
		float fOffset = Unity.Mathematics.math.sqrt(fOffDesdeInicio) / GetLongTramo(uNodo);
		// Ahora multiplicamos la diff entre la Z del primer y segundo nodo por fOffset
		float fDistZ = (GetTopNodo(uNodo + 1) - GetTopNodo(uNodo)) * fOffset;

		if (GetElasticidad() > 0) {
			// Y ahora calculamos la proporcion en la que nos encontramos a número de la altura que perdemos por la elasticidad									
			float fOffDesdeInicio2 = GlobalMembers.Dist2VectorXY(pPos, GetPosNodo(uNodo + 1));
			float fOffset2 = Unity.Mathematics.math.sqrt(Unity.Mathematics.math.min(fOffDesdeInicio, fOffDesdeInicio2)) / (GetLongTramo(uNodo) / 2);

			fOffset2 = 2 * fOffset2 - fOffset2 * fOffset2;

			// Elastic cables only have one segment, so the top of the start node is the base. The
			// sag at mid-span is (elasticity + mean offset) / 2, shaped by the same 2t - t²
			// profile as in Run.
			pPos.z = GetTopIni() + fDistZ - fOffset2 * ((GetElasticidad() + GetOffsetMedio()) / 2);
		} else {
			pPos.z = GetTopNodo(uNodo) + fDistZ;
		}

		// OJO!!. Separamos un poco los puntos de rayos que calculamos para considerar planos
		// los posibles sectores de altura donde hay o no cables cercanos
		if (bSeparaHaciaAbajo) {
			// mejor escojo el plano de abajo. Resta... digo.
			pPos.z -= 50;
		}

	}

	public CLinkedList<TPosBichoCable> GetListaBichosColgando() {
		return m_BichosColgando;
	}

	/// <summary>
	/// A cable that is not electrifiable ignores this. Creatures already hanging are shocked at
	/// once.
	/// </summary>
	public void Electrifica() {
		// No puede estar electrificado si no es electrificable
		CBicho pBicho;
		CImpacto Impacto = new CImpacto();
		TMsgImpacto MsgImpacto = new TMsgImpacto();
		if (m_bElectrificable) {
			m_bElectrificada = true;
			m_TPosBichoCable_Iter.Set(m_BichosColgando, true);
			while (!m_TPosBichoCable_Iter.IsAtEnd) {
				pBicho = ((TPosBichoCable)m_TPosBichoCable_Iter).Bicho;
				if (pBicho != null) {
					// Electrocutado cuando llega
					Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
					MsgImpacto.pBicho = null;
					MsgImpacto.pImpacto = Impacto;
					MsgImpacto.DescPosOrigen.DP_NULL();

					pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, MsgImpacto);
				}
				m_TPosBichoCable_Iter++;
			}
			m_TPosBichoCable_Iter.End();
		}
	}
	/// <summary>
	/// Live sparks are not removed here; Run only updates them while the cable is electrified.
	/// </summary>
	public void Deselectrifica() {
		m_bElectrificada = false;
	}
	public bool EstaElectrificada() {
		return m_bElectrificada;
	}

	/*----------------------------------------------------------*/
    public int Serialise(ISavRW _pRW) {
		if (_pRW.IsReading()) {
			// On read the transient state and spark pool are cleared; PostCarga rebuilds them
			// after loading.
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk) {
			m_Token.Serialise(_pRW);

			m_bElectrificable = _pRW.savType(m_bElectrificable);
			m_bElectrificada = _pRW.savType(m_bElectrificada);

			m_bCableConectadoInicioAlPrincipio = _pRW.savType(m_bCableConectadoInicioAlPrincipio);
			m_bCableConectadoFinalAlPrincipio = _pRW.savType(m_bCableConectadoFinalAlPrincipio);

			m_iEscenario = _pRW.savType(m_iEscenario);
			m_bPintadoDinamico = _pRW.savType(m_bPintadoDinamico);

			m_uNumNodos = _pRW.savType(m_uNumNodos);
			m_fLongCable = _pRW.savType(m_fLongCable);
			m_fOffsetMedio = _pRW.savType(m_fOffsetMedio);
			m_fElasticidad = _pRW.savType(m_fElasticidad);

			m_paNodos = _pRW.savSerialiseArray(m_paNodos);

			m_Random.Serialise(_pRW);
			// Serializa la información específica de cada tipo
			MiSav(_pRW);
		}

		return RET_OK;
	}

	/*----------------------------------------------------------*/
	private void BorraVars() {
		m_aTokenBichosCarga = null;
		m_pVentanaInicio = null;
		m_pVentanaFinal = null;
		m_pPosteInicio = null;
		m_pPosteFinal = null;
		m_pCableConectadoInicio = null;
		m_pCableConectadoFinal = null;
		m_bElectrificable = false;
		m_bElectrificada = false;
		m_bCableConectadoInicioAlPrincipio = false;
		m_bCableConectadoFinalAlPrincipio = false;

		m_uNumBichosCarga = 0;
		m_fOffsetMedio = 0.0f;

		// Inicializamos lo que corresponda a los chispazos
		m_uNumChispazosMaximo = 0;
		m_apParticulasCable = null;
		m_uNumChispasActivas = 0;
		m_uIndiceChispaLibre = 0;
		m_uTiempoEsperaSiguienteSistema = 0;
	}

	private void LiberaVars() {
		m_BichosColgando = null;

		m_aTokenBichosCarga = null;
		m_paNodos = null;

		m_apParticulasCable = null;
	}
	/// <summary>
	/// Writes the hanging-creature count, their tokens, then six link names in the fixed slot
	/// order. On read it only stores the tokens for PostCarga to resolve.
	/// </summary>
	private int MiSav(ISavRW _pRW) {
		if (_pRW.IsWriting()) {
			uint uNumBicho = 0;

			// Calcula el número de bichos y la longitud máxima que va a tener el buffer
			m_TPosBichoCable_Iter.Set(m_BichosColgando, true);
			while (!m_TPosBichoCable_Iter.IsAtEnd) {
				if (((TPosBichoCable)m_TPosBichoCable_Iter).Bicho != null) {
					m_TPosBichoCable_Iter++;
					uNumBicho++;
				} else {
					m_TPosBichoCable_Iter.BorraAct();
				}
			}
			m_TPosBichoCable_Iter.End();

			_pRW.savType(uNumBicho);
			m_TPosBichoCable_Iter.Set(m_BichosColgando, true);
			while (!m_TPosBichoCable_Iter.IsAtEnd) {
				TPosBichoCable PosBicho = (TPosBichoCable)m_TPosBichoCable_Iter;
				if (PosBicho.Bicho != null) {
					_pRW.savStandardSerialise(PosBicho.Bicho.GetToken());
				}
				m_TPosBichoCable_Iter++;
			}
			m_TPosBichoCable_Iter.End();

			// Grabamos el resto de valores
			_pRW.savStandardSerialise(m_pCableConectadoInicio != null ? m_pCableConectadoInicio.GetNombre() : "");
			_pRW.savStandardSerialise(m_pCableConectadoFinal != null ? m_pCableConectadoFinal.GetNombre() : "");
			_pRW.savStandardSerialise(m_pVentanaInicio != null ? m_pVentanaInicio.GetToken() : "");
			_pRW.savStandardSerialise(m_pVentanaFinal != null ? m_pVentanaFinal.GetToken() : "");
			_pRW.savStandardSerialise(m_pPosteInicio != null ? m_pPosteInicio.GetToken() : "");
			_pRW.savStandardSerialise(m_pPosteFinal != null ? m_pPosteFinal.GetToken() : "");
		} else {
			// Leemos el número de bichos
			m_uNumBichosCarga = _pRW.savType(m_uNumBichosCarga);
			// Creamos el array de punteros a token.
			uint uBuff = m_uNumBichosCarga + 2 + 2 + 2;
			m_aTokenBichosCarga = new CToken[uBuff];
			for (uint uCont = 0; uCont < uBuff; uCont++) {
				m_aTokenBichosCarga[uCont] = new CToken(_pRW.savStandardSerialise((string)null));
			}
		}

		return RET_OK;
	}

	/*-------------------------------------------------------------*/
	/* FUNCIONES DINÁMICAS DE ELECTRICIDAD - CHICHARRAS EN CABLES  */
	/*-------------------------------------------------------------*/

	private int Init_Electricidad() {
		int iRet = RET_ERROR;

		uint uContador;
		CDescEscenario pDescEscActual = null;
		CGraphicVolume pVolumen;
		// calculamos el número máximo de chispas en función de la longitud del cable.
		// más chispas cuando más largo sea
		// 457 metros deberían ser 10 chispas
		uint uChispazos = (uint)(GetLongCable() * 10.0f / 457.0f);
		// siempre al menos una, por si mientras creamos el cable tenemos el valor a 0
		if (uChispazos == 0) {
			uChispazos = 1;
		}

		m_apParticulasCable = Arrays.NewArray<TParticulaCable>(uChispazos);
		if (m_apParticulasCable != null) {
			m_uNumChispazosMaximo = uChispazos;
			pDescEscActual = Globals.g_pMundo.GetDescEscenario(m_iEscenario);

			for (uContador = 0; uContador < m_uNumChispazosMaximo; uContador++) {
				m_apParticulasCable[uContador].m_pSistemaParticulas = null;
				m_apParticulasCable[uContador].m_uTiempoRestanteVida = 0;
				m_apParticulasCable[uContador].m_bEsperandoQueAcabe = false;
				// Each slot keeps one visual for its whole life and only swaps the particle
				// graphic in and out.
				m_apParticulasCable[uContador].m_pVisualDinamico = pDescEscActual.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
				m_apParticulasCable[uContador].m_pVisualDinamico.SetNumVisualesGraficos(1);
				m_apParticulasCable[uContador].m_pVisualDinamico.SetEscenario((uint)m_iEscenario);
				m_apParticulasCable[uContador].m_pVisualDinamico.Show(false);
				pVolumen = m_apParticulasCable[uContador].m_pVisualDinamico.GetVolume();
				if (pVolumen != null) {
					// Iniciamos el volumen como si fuese un cilindro
					pVolumen.InitCylinder(20, 15);
				}
			}
			iRet = 0;
		}

		if (iRet == RET_OK) {
			// Calculamos el tiempo de espera para la siguiente chispa
			m_Random.Init(m_Token.GetString());
			// Delay in Run ticks before the next spark.
			m_uTiempoEsperaSiguienteSistema = m_Random.GetRandUnsigned(25, 5);
		}

		return iRet;

	}
	/// <summary>
	/// Each spark slot goes through emitting while its lifetime counts down, then deactivating,
	/// then waiting until its particles finish before the slot is freed.
	/// </summary>
	private void Run_ChispasElectricidad() {
		TVector3 Pos, OffSet, Point2;
		TAngulo Angulo;
		bool bSistParticulasInit;

		Angulo = new TAngulo();
		Point2 = new TVector3();
		Pos = new TVector3();
		OffSet = new TVector3();
		bSistParticulasInit = false;

		// Si está electrificado recorremos los chispazos actuales, pintándolos y comprobando si tienen
		// que desinicializarse ya
		for (uint uContador = 0; uContador < m_uNumChispazosMaximo; uContador++) {
			if (m_apParticulasCable[uContador].m_pSistemaParticulas != null) {
				// No hay que desincializar nada... mira el tiempo de vida
				if (m_apParticulasCable[uContador].m_uTiempoRestanteVida != 0) {
					m_apParticulasCable[uContador].m_uTiempoRestanteVida--;
				}
				m_apParticulasCable[uContador].m_pSistemaParticulas.Run();

				// Comprobamos el tiempo de vida
				if (m_apParticulasCable[uContador].m_uTiempoRestanteVida == 0)               // EL tiempo se ha acabado y ha pasado el tiempo que queremos que salgan de un punto las chispas.
				{
					// Estamos esperando a que acabe el sistema, sólo cuando acaben podremos desincializar y dar por muerta esta particula
					if (m_apParticulasCable[uContador].m_bEsperandoQueAcabe && m_apParticulasCable[uContador].m_pSistemaParticulas.IsFinished()) {
						// Ya están todas lass particulas muertas,
						// Eliminamos por tanto el sistema de particulas y lo marcamos como
						// Sistema y enganche libre
						m_apParticulasCable[uContador].m_bEsperandoQueAcabe = false;

						m_apParticulasCable[uContador].m_pSistemaParticulas = null;
						m_apParticulasCable[uContador].m_pVisualDinamico.SetVisualGrafico(null, 0);
						// When the pool was full the free index points at an occupied slot, so the
						// slot just freed becomes the next one to use.
						if (m_uNumChispasActivas == m_uNumChispazosMaximo) {
							m_uIndiceChispaLibre = uContador;
						}
						m_uNumChispasActivas--;
					} else {
						// aún nos queda, iniciamos a apagarlo si no tiene ya la orden de acabarse
						m_apParticulasCable[uContador].m_pSistemaParticulas.DesactivarSistema();
						m_apParticulasCable[uContador].m_bEsperandoQueAcabe = true;
					}
				}
			}

		}

		// Comprobamos si debemos engendrar una nueva particula
		// reducimos el tiempo de espera.
		if (m_uTiempoEsperaSiguienteSistema != 0) {
			m_uTiempoEsperaSiguienteSistema--;
		}

		// A new spark is only created when the delay has run out and a slot is free.
		if (m_uTiempoEsperaSiguienteSistema == 0 && m_uNumChispasActivas < m_uNumChispazosMaximo) {
			// Calculamos el tiempo de espera para la siguiente chispa
			m_uTiempoEsperaSiguienteSistema = m_Random.GetRandUnsigned(25, 5);

			// Engendramos el siguiente chispazo

			// Primero calculamos el punto por donde saldrá el chispazo.
			// Obtenemos el vector que nos indica la longitud total del cable

			GlobalMembers.SubVector(ref Point2, GetPosFin(), GetPosIni());

			// Cogemos un punto de ese vector (entre el 90 y el 10)
			float Escalar = (float)(m_Random.GetRandFloat(90, 10)) / 100.0f;

			Angulo.SetZero();

			GlobalMembers.ScaleVector(ref Point2, Point2, Escalar);

			// Se lo sumamos al punto de origen del cable para tener un punto de salida
			GlobalMembers.AddVector(ref Pos, Point2, GetPosIni());

			// cogemos la altura del punto de salida de las chispas según la Z del cable
			ActualizaZSegunCable(ref Pos, false);

			// Ahora que tenemos los puntos de salida y llegada obtenemos el offset entre ambos puntos
			// Las partículas siempre tendrán su lugar de destino a ese offset de distancia
			OffSet.x = m_Random.GetRandFloat(2, 0);
			OffSet.y = m_Random.GetRandFloat(2, 0);
			OffSet.z = m_Random.GetRandFloat(0, -1);

			// Inicializamoslas cosillas de las partículas
			m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas = new CPSystemChispas();

			CVisualParticulas3D pVisualParticulas = new CVisualParticulas3D();

			if (m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas != null
				&& pVisualParticulas != null
				&& m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas.Init(10, Pos, OffSet) == RET_OK
				&& pVisualParticulas.Init(m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas) == RET_OK) {
				bSistParticulasInit = true;
				m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas.ActivarSistema(false);
				m_apParticulasCable[m_uIndiceChispaLibre].m_pVisualDinamico.SetVisualGrafico(pVisualParticulas, 0);
			} else {
				// Problemas
				m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas = null;
				pVisualParticulas = null;
			}

			// Comprobamos que la inicialización ha ido correcta
			if (bSistParticulasInit) {
				// Damos una vida de un número aleatorio de ciclos
				m_apParticulasCable[m_uIndiceChispaLibre].m_uTiempoRestanteVida = m_Random.GetRandUnsigned(7, 3);
				// Ponemos el flag de Desincialización a falso
				m_apParticulasCable[m_uIndiceChispaLibre].m_bEsperandoQueAcabe = false;
				// Cargamos la posición al visual dinámico
				m_apParticulasCable[m_uIndiceChispaLibre].m_pVisualDinamico.SetPos(Pos);
				m_apParticulasCable[m_uIndiceChispaLibre].m_pVisualDinamico.SetAngle(Angulo);
				m_apParticulasCable[m_uIndiceChispaLibre].m_pVisualDinamico.Show(true);

				m_uNumChispasActivas++;
				// Round-robin advance to the next unused slot; wrapping to 0 after the last slot.
				do {
					m_uIndiceChispaLibre = m_uIndiceChispaLibre < m_uNumChispazosMaximo - 1 ? m_uIndiceChispaLibre + 1 : 0;
				} while (m_uNumChispasActivas < m_uNumChispazosMaximo && m_apParticulasCable[m_uIndiceChispaLibre].m_pSistemaParticulas != null);
			}
		}
	}

	/// <summary>
	/// Compares the first creature's squared distance from its cable's start with the second's
	/// squared distance from its cable's end. Both creatures must have a motor attached to a cable.
	/// </summary>
	public static bool CompruebaVaAntesEnCable(TPosBichoCable InfoCableUno, TPosBichoCable InfoCableDos) {
		CMotor BichoUno = InfoCableUno.Bicho.GetMotor();
		CMotor BichoDos = InfoCableDos.Bicho.GetMotor();

		float fDistUno = GlobalMembers.Dist2VectorXY(BichoUno.GetCable().GetPosIni(), BichoUno.m_pBicho.GetPos());
		float fDistDos = GlobalMembers.Dist2VectorXY(BichoDos.GetCable().GetPosFin(), BichoDos.m_pBicho.GetPos());

		return fDistUno < fDistDos;
	}
};
