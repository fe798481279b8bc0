public partial class CMotorPeaton : CMotor {
	/// <summary>
	/// Starts climbing from the facade up to a gutter along the given cable. Nothing happens while
	/// m_bPalmando is true. Otherwise the order fails unless the activity is ACTIVIDAD_FACHADA and
	/// a cable is given. The current position, sector and angle are copied into
	/// m_EstadoEstaticoDinamico and confirmed, so the climb starts from where the creature already
	/// hangs. FinalizaEstanciaEnFachada runs only after the new internal state is set.
	/// </summary>
	public override void EncaramateACanalonDesdeFachada(CCable pCable) {
		if (m_bPalmando == false) {
			// Clears the failure flag from any earlier order, so only this order's outcome counts.
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA && pCable != null) {
				m_pCable = pCable;
				m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
				m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
				m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
				ConfirmaEstadoEstatico();
				m_bApartableInterno = false;
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				SetEstadoSTIN_ESCALANDO_CANALON_DESDE_FACHADA();
				FinalizaEstanciaEnFachada();
				return;
			}
			// A missing cable or a different activity leaves the character as it is and only marks
			// the order failed.
			SetEstadoSTIN_FALLADO();
			return;
		}
		return;
	}
	/// <summary>
	/// Begins leaving the facade over its top edge. This is only valid during ACTIVIDAD_FACHADA.
	/// ComienzaSalidaPorArribaDeFachada runs before the public and internal states switch to the
	/// exit.
	/// </summary>
	public override void SalDeFachadaPorArriba() {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA) {
				ComienzaSalidaPorArribaDeFachada();
				m_bApartableInterno = false;
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				SetEstadoSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA();
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		return;
	}
	/// <summary>
	/// Sends a walking character to hang on a facade from above. The target point comes from
	/// CalcElementoSobreFachadaByPos, which fills m_Destino by ref. The point is then moved 54
	/// units down and 12 units along the facade normal. For example, with the normal at angle 0
	/// (cos 1, sin 0) the destination gains 12 in x and nothing in y. The desired angle is the
	/// anti-normal, so the character ends up facing the wall.
	/// </summary>
	public override void PegateAFachadaPorArriba(CFachada pFachada) {
		bool bValido = false;
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			// A null sector for the creature also fails the order, as does any activity other than
			// walking.
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pFachada != null && m_pBicho.GetSector() != null) {
				m_pFachadaDestino = pFachada;
				// A null element means the character's position is not over this facade. bValido
				// then stays false and the order fails below.
				if (m_pFachadaDestino != null && m_pFachadaDestino.CalcElementoSobreFachadaByPos(m_pBicho.m_DescPos.Posicion, ref m_Destino) != null) {
					m_AngDeseado.CopyFrom(m_pFachadaDestino.GetAntiNormal());
					float seno;
					float coseno;
					m_pFachadaDestino.GetNormal().SinCos(out seno, out coseno);
					float fDescenso = Unity.Mathematics.math.abs(54f);
					float fSeparacion = 12f;
					m_Destino.z -= fDescenso;
					m_Destino.x += coseno * fSeparacion;
					m_Destino.y += seno * fSeparacion;
					SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA();
					bValido = true;
					m_bApartableInterno = false;
				}
			}
			// This one flag gathers every rejection path, so the failure state is set in a single
			// place.
			if (bValido == false) {
				SetEstadoSTIN_FALLADO();
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Climbs out through a window to hang on the facade below it. The window's info and its
	/// sibling's info are resolved before the m_bPalmando check. The sibling window must have a
	/// facade. The start position is the window's, with z snapped to the sector floor height, and
	/// the angle is the window angle plus 180.
	/// </summary>
	public override void CuelatePorVentanaHastaFachada(CBicho pVentana) {
		TInfoVentana pVentanaOrigenFachada = null;
		TInfoVentana pVentanaDestinoFachada = null;
		// Only TPB_VENTANA creatures carry a TInfoVentana, so any other type leaves the origin
		// null and the order fails further on.
		if (pVentana != null && (pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA)) {
			pVentanaOrigenFachada = (TInfoVentana)pVentana.GetInfoEspecial();
		}
		else {
			pVentanaOrigenFachada = null;
		}
		if (pVentanaOrigenFachada != null) {
			pVentanaDestinoFachada = (TInfoVentana)pVentanaOrigenFachada.GetHermano().GetInfoEspecial();
		}
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			// While entering or leaving a stair window the order is ignored outright. No failure
			// state is set here, unlike the other rejections.
			if (m_uEstado != (uint)EstadosMotorPeaton.STIN_ENTRANDO_EN_VENTANA_ESCALERA && m_uEstado != (uint)EstadosMotorPeaton.STIN_SALIENDO_VENTANA_ESCALERA) {
				if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pVentanaOrigenFachada != null && pVentanaDestinoFachada != null && pVentanaDestinoFachada.TieneFachada()) {
					m_pVentana = pVentana;
					m_EstadoEstaticoDinamico.Posicion = pVentana.m_DescPos.Posicion;
					m_EstadoEstaticoDinamico.pSector = pVentana.GetSector();
					m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
					m_EstadoEstaticoDinamico.Ang.SetSuma(pVentana.GetAngulo(), TAngulo.c_180_Ang);
					ConfirmaEstadoEstatico();
					SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_SALTANDO_VENTANA_PRE_FACHADA();
					m_bApartableInterno = false;
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Jumps from a fence onto the facade below it. The character's XY position is projected onto
	/// the facade edge between points uAristaTejadoEnLaQueEsta+2 and +3. The projection factor
	/// rebuilds that point in 3D in m_Destino. Its z is then set to the fence height minus 24.42.
	/// The point must lie in the facade's valid zone before it is pushed 12 units out along the
	/// normal. The horizontal distance from the character to the edge, plus those 12 units, feeds
	/// CalculaParabola.
	/// </summary>
	public override void SaltaVallaHastaFachada(CBicho pValla) {
		TInfoValla pInfoValla = null;
		bool bValido = false;
		TVector3 PosIniOrigenFachada = new TVector3();
		TVector3 PosFinOrigenFachada = new TVector3();
		TVector2 ProyeccionOrigenFachada = new TVector2();
		if (pValla != null && pValla.GetTipoBicho() == TipoBicho.TPB_VALLA) {
			pInfoValla = (TInfoValla)pValla.GetInfoEspecial();
		}
		else {
			pInfoValla = null;
		}
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pInfoValla != null) {
				m_pFachadaDestino = pInfoValla.pFachadaDestino;
				CFachada.TElementoTejado pElemFachadaDestino = m_pFachadaDestino != null ? m_pFachadaDestino.CalcElementoSobreFachadaByElemento(pValla) : null;
				if (pElemFachadaDestino != null) {
					float fFactorProyeccion = 0f;
					m_pFachadaDestino.GetNormal().SinCos(out var seno, out var coseno);
					float fDescenso = Unity.Mathematics.math.abs(24.42f);
					float fSeparacion = 12f;
					PosIniOrigenFachada = m_pFachadaDestino.GetPunto(pElemFachadaDestino.uAristaTejadoEnLaQueEsta + 2);
					PosFinOrigenFachada = m_pFachadaDestino.GetPunto(pElemFachadaDestino.uAristaTejadoEnLaQueEsta + 2 + 1);
					TVector2 v2PosIniOrigenFachada = new TVector2(PosIniOrigenFachada.x, PosIniOrigenFachada.y);
					TVector2 v2PosFinOrigenFachada = new TVector2(PosFinOrigenFachada.x, PosFinOrigenFachada.y);
					TVector2 PosActual = new TVector2(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y);
					UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(PosActual, v2PosIniOrigenFachada, v2PosFinOrigenFachada, ref ProyeccionOrigenFachada, 0f, ref fFactorProyeccion);
					// The horizontal distance from the current position to the projected edge
					// point, used later as the jump's horizontal length.
					float longBalconnHastaFachada = GlobalMembers.DistVector(ProyeccionOrigenFachada, PosActual);
					// Three steps compute Ini + (Fin − Ini) × factor, which puts the projected
					// point back into m_Destino. For example, factor 0.25 on a 40-unit edge lands
					// 10 units from the start point.
					GlobalMembers.SubVector(ref m_Destino, PosFinOrigenFachada, PosIniOrigenFachada);
					GlobalMembers.ScaleVector(ref m_Destino, m_Destino, fFactorProyeccion);
					GlobalMembers.AddVector(ref m_Destino, m_Destino, PosIniOrigenFachada);
					m_Destino.z = pValla.m_DescPos.Posicion.z - fDescenso;
					// The z was already lowered before this test, so the valid-zone test judges
					// the actual landing height.
					if (m_pFachadaDestino.EstaPuntoEnZonaValida(m_Destino) == true) {
						m_Destino.x += coseno * fSeparacion;
						m_Destino.y += seno * fSeparacion;
						bValido = true;
						m_AngDeseado.Set(m_pFachadaDestino.GetNormal());
						TVector2 vNormal = m_pFachadaDestino.GetVectorNormal();
						GlobalMembers.ScaleVector(ref vNormal, vNormal, 24f);
						uint frame = m_pBicho.Anim_GetFrameMarcaTiempo(687u, null);
						// The per-frame horizontal step is the normal scaled to 24 units, divided
						// by the frame of time mark 687 in the animation. For example, if that
						// frame is 12, each frame moves 2 units along the normal.
						GlobalMembers.ScaleVector(ref m_PasoPrecalculado, vNormal, 1.0F / frame);
						m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;
						CalculaParabola(longBalconnHastaFachada + fSeparacion, -fDescenso, 35.99f, ref m_fAParabola, ref m_fBParabola);
						SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
						SetEstadoSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA();
						m_bApartableInterno = false;
					}
				}
			}
			if (bValido == false) {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Jumps from a cable through a window. The creature's motor is interrupted first, before any
	/// check, so the current state is cut even when the order fails. The order requires
	/// ACTIVIDAD_PASANDO_CABLE and an unblocked TPB_VENTANA with special info.
	/// m_bPasoPorVentanaACanalon is cleared so this entry is not treated as a window-to-gutter
	/// pass.
	/// </summary>
	public override void CuelatePorVentanaDesdeCable(CBicho pVentana) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			m_pBicho.GetMotor().InterrumpeEstadoActual();
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE) {
				if (m_pCable.GetVentanaInicial() == pVentana) {
					GlobalMembers.Dist2VectorXY(m_pCable.GetPosIni(), m_pBicho.m_DescPos.Posicion);
				}
				else {
					GlobalMembers.Dist2VectorXY(m_pCable.GetPosFin(), m_pBicho.m_DescPos.Posicion);
				}
				if (pVentana != null && pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pVentana.GetInfoEspecial() != null && !((TInfoVentana)pVentana.GetInfoEspecial()).EstaBloqueado()) {
					m_pVentana = pVentana;
					m_bPasoPorVentanaACanalon = false;
					SetEstadoSTIN_SALTANDO_VENTANA_DESDE_CABLE();
					SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Passes straight through to AnularOrdenPreviaFachada_Goto.
	/// </summary>
	public override void AnulaOrdenFachadaPorGoto() {
		this.AnularOrdenPreviaFachada_Goto();
	}
	/// <summary>
	/// Passes straight through to AnularOrdenPreviaFachada_GotoBuscador.
	/// </summary>
	public override void AnulaOrdenFachadaPorGotoBuscador() {
		this.AnularOrdenPreviaFachada_GotoBuscador();
	}
	/// <summary>
	/// Lets go of whatever the character is holding, according to the current activity. There is no
	/// m_bPalmando check. Hooks, cables, wall-hugging and plain climbing, and any other activity,
	/// fall into the empty default and do nothing.
	/// </summary>
	public override void Descuelgate() {
		switch ((CMotorPeaton.TipoActividad)m_uTipoActividad) {

			case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO:
				DejaDeEscalar();
				break;

			case CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CANALON:
				SueltaCanalon();
				break;

			case CMotorPeaton.TipoActividad.ACTIVIDAD_FACHADA:
				DespegateDeFachada();
				break;

			case CMotorPeaton.TipoActividad.ACTIVIDAD_TREPANDO_POSTE:
				SueltaPoste();
				break;

			case CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO:
			case CMotorPeaton.TipoActividad.ACTIVIDAD_PASANDO_CABLE:
			case CMotorPeaton.TipoActividad.ACTIVIDAD_PEGADO_PARED:
			case CMotorPeaton.TipoActividad.ACTIVIDAD_TREPANDO:
			default:
				break;
		}
	}
	/// <summary>
	/// Moves a walking character towards pDescPosDestino while holding the grapple cable anchored
	/// at pDescPosGarfio. Both descriptors and their sectors must be non-null. The physical state
	/// becomes FST_SUJETANDO_GANCHO, which SueltaCableGarfio later checks.
	/// </summary>
	public override void MueveteConCableGarfio(TDescriptorPosicion pDescPosDestino, TDescriptorPosicion pDescPosGarfio) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pDescPosDestino != null && pDescPosDestino.pSector != null && pDescPosGarfio != null && pDescPosGarfio.pSector != null) {
				m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO);
				m_Destino = pDescPosDestino.Posicion;
				m_PosCableGarfio.Posicion = pDescPosGarfio.Posicion;
				m_PosCableGarfio.pSector = pDescPosGarfio.pSector;
				SetEstadoSTIN_RETORNANDO_CON_CABLE_GARFIO();
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				// The activity changes only after the states are set, so the check at the top of
				// this method saw the old walking activity.
				m_uTipoActividad = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO;
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Releases the grapple cable. Validity is judged by the physical state FST_SUJETANDO_GANCHO,
	/// not by the activity.
	/// </summary>
	public override void SueltaCableGarfio() {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO) {
				// The free sequence is dropped and the order marked done first. Then the activity
				// returns to walking before RecalculaEstadoFisico runs, so the physical state is
				// recomputed for walking and not for the hook.
				QuitaSecuenciaLibre();
				DaOrdenPorCumplida();
				m_uTipoActividad = (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR;
				RecalculaEstadoFisico();
				SetAnimModoHorizontalParado();
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Drops a corpse out through a window. There is no m_bPalmando check. The body is moved with
	/// Transfer to the sibling window's position, sector and angle. That window is recorded as the
	/// last one passed. Horizontal velocity becomes zero and vertical velocity −3. The window must
	/// accept a dead body (PuedoTirarMuerto).
	/// </summary>
	public override void SueltameComoCadaverPorVentana(CBicho pVentana) {
		m_bOrdenActualFallara = false;
		if (pVentana != null) {
			if ((pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA) && (pVentana.GetInfoEspecial() != null) && ((TInfoVentana)pVentana.GetInfoEspecial()).PuedoTirarMuerto()) {
				m_pVentana = pVentana;
				TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
				m_EstadoEstaticoDinamico.Posicion = ((TInfoVentana)pVentana.GetInfoEspecial()).GetHermano().m_DescPos.Posicion;
				m_EstadoEstaticoDinamico.pSector = ((TInfoVentana)pVentana.GetInfoEspecial()).GetHermano().GetSector();
				m_EstadoEstaticoDinamico.Ang.Set(((TInfoVentana)pVentana.GetInfoEspecial()).GetHermano().GetAngulo());
				m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
				m_pBicho.SetUltimaPuertaOVentanaPasada(pVentana);
				m_VecVelocidad.x = 0;
				m_VecVelocidad.y = 0;
				m_fVelZ = -3f;
				ConfirmaEstadoEstatico();
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
				// For an exterior window, the fall is made uninterruptible. Animation advance,
				// frame and inertia are reset and both velocity vectors are zeroed before entering
				// the fall-to-ground state. An interior window uses its own state with none of
				// these resets.
				if (pInfoVentana.EsInterior() == false) {
					m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
					m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
					m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
					m_bSaltoVentanaImpulsadoLargo = false;
					m_fFrameAct = 0;
					m_uTimerAnim = 5;
					m_bInercias = false;
					GlobalMembers.SetVector(ref m_VecVelocidad, 0,0);
					GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0,0);
					SetEstadoSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO();
				}
				else {
					SetEstadoSTIN_CAYENDO_MUERTO_POR_VENTANA();
				}
			}
			else {
				// Failures here set the public ST_FALLADO directly instead of going through
				// SetEstadoSTIN_FALLADO as the other orders do.
				SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
			}
		}
		else {
			SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
		}
	}
	/// <summary>
	/// Vaults a fence described by a fence area. The side is the sign of the dot product between
	/// the fence's unit normal and the vector from the fence start to the character; a negative
	/// value means "from the right". The jump vector is 42.7 units across the fence. The start
	/// point is 22.14 units back on the character's side of the projected point, so the landing
	/// lands 20.56 units past the fence line.
	/// </summary>
	public override void SaltaValla(CAreaValla pAreaValla) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pAreaValla != null) {
				TInfoValla VallaSeleccionada = pAreaValla.GetInfoValla();
				TVector2 VDInfoValla = new TVector2();
				VDInfoValla.x = VallaSeleccionada.PosFin.x - VallaSeleccionada.PosIni.x;
				VDInfoValla.y = VallaSeleccionada.PosFin.y - VallaSeleccionada.PosIni.y;
				TVector2 Normal = new TVector2();
				MapaDefs.HallaNormal(ref Normal, VDInfoValla);
				GlobalMembers.NormalizeVector(ref Normal);
				TVector2 VDSalto = new TVector2();
				VDSalto.x = m_pBicho.m_DescPos.Posicion.x - VallaSeleccionada.PosIni.x;
				VDSalto.y = m_pBicho.m_DescPos.Posicion.y - VallaSeleccionada.PosIni.y;
				m_bSaltoVallaDesdeDerecha = GlobalMembers.DotProdVector(Normal, VDSalto) < 0;
				// A fence can be crossable in one direction only. Coming from the right needs
				// bHaciaIzquierda, and coming from the left needs bHaciaDerecha.
				if ((m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaIzquierda) || (!m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaDerecha)) {
					TVector3 PosProyectada = new TVector3();
					DefsMotores.ProyectaPosSobreSegmento(m_pBicho.m_DescPos.Posicion, VallaSeleccionada.PosIni, VDInfoValla, ref PosProyectada);
					TVector3 PosInicioSalto = new TVector3();
					// From the left, the character is on the normal's positive side. The start is
					// projection + 22.14·N, and the jump vector is flipped to −42.7·N so it points
					// across. From the right both signs are mirrored.
					if (!m_bSaltoVallaDesdeDerecha) {
						PosInicioSalto.x = PosProyectada.x - Normal.x * -22.14f;
						PosInicioSalto.y = PosProyectada.y - Normal.y * -22.14f;
						GlobalMembers.ScaleVector(ref Normal, Normal, -42.7f);
					}
					else {
						PosInicioSalto.x = PosProyectada.x + Normal.x * -22.14f;
						PosInicioSalto.y = PosProyectada.y + Normal.y * -22.14f;
						GlobalMembers.ScaleVector(ref Normal, Normal, 42.7f);
					}
					TVector2 PosDestino = new TVector2();
					PosDestino.x = PosInicioSalto.x + Normal.x;
					PosDestino.y = PosInicioSalto.y + Normal.y;
					TSector pSectorDestino = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosDestino, m_pBicho.GetSector());
					// The per-frame step spreads the 42.7-unit jump over the turn-to-fence and
					// vault animations combined. For example, 20 + 41 frames gives 0.7 units per
					// frame.
					uint FrameMaximoSaltandoValla = (uint)(m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_ENCARARSE_VALLA) + m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_SALTO_VALLA));
					m_PasoPrecalculado.x = Normal.x / FrameMaximoSaltandoValla;
					m_PasoPrecalculado.y = Normal.y / FrameMaximoSaltandoValla;
					// The landing sector must exist and be transitable, and the straight move to
					// the start point must succeed. Otherwise the order fails.
					if (pSectorDestino != null && pSectorDestino.EsTransitable() == true) {
						TSector pSectorImpacto = null;
						if (m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, PosInicioSalto, m_pBicho.GetSector(), 10f, 10f, ref pSectorImpacto)) {
							// The start z is snapped to the floor of the sector the trace ended
							// in, and the character is placed there.
							PosInicioSalto.z = pSectorImpacto.GetAltura(PosInicioSalto);
							ConfirmaEstadoEstaticoLineal(PosInicioSalto, pSectorImpacto);
							TAngulo Angulo = new TAngulo();
							Angulo.SetAtan2(Normal.y, Normal.x);
							m_fZBaseSalto = PosInicioSalto.z;
							TSector pSectorDestinoSaltoValla = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosProyectada, m_pBicho.GetSector());
							float RefAltDestino = pSectorDestinoSaltoValla.GetAltura(PosProyectada);
							// The height to clear is the ground height at the fence, minus the
							// start height, plus the fence height. For example, ground 5, start 0
							// and fence 30 gives 35.
							m_fAlturaARebasarSalto = RefAltDestino - PosInicioSalto.z + VallaSeleccionada.fAltura;
							CalculaParabola(42.7f, -38.3671f, m_fAlturaARebasarSalto, ref m_fAParabola, ref m_fBParabola);
							TAngulo Dif = m_pBicho.GetAngulo();
							Dif = Dif.GetDistancia(Angulo);
							// If the facing differs from the jump direction by more than 1 degree,
							// the character first turns at maximum angular speed in
							// ENCARANDO_VALLA. Otherwise it vaults at once.
							if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
								SetVelGiro(m_VelAngMax);
								m_AngDeseado.CopyFrom(Angulo);
								SetEstadoSTIN_ENCARANDO_VALLA();
							}
							else {
								Dif = m_pBicho.GetAngulo();
								Dif.Set(Angulo);
								m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_VALLA);
								SetEstadoSTIN_SALTANDO_VALLA();
							}
							SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
						}
						else {
							SetEstadoSTIN_FALLADO();
							return;
						}
					}
					else {
						SetEstadoSTIN_FALLADO();
						return;
					}
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// The same vault as the CAreaValla overload, but the TInfoValla comes from the fence
	/// creature's special info. Only a null pValla is rejected before the cast, and its creature
	/// type is not checked.
	/// </summary>
	public override void SaltaValla(CBicho pValla) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pValla != null) {
				TInfoValla VallaSeleccionada = (TInfoValla)pValla.GetInfoEspecial();
				TVector2 VDInfoValla = new TVector2();
				VDInfoValla.x = VallaSeleccionada.PosFin.x - VallaSeleccionada.PosIni.x;
				VDInfoValla.y = VallaSeleccionada.PosFin.y - VallaSeleccionada.PosIni.y;
				TVector2 Normal = new TVector2();
				MapaDefs.HallaNormal(ref Normal, VDInfoValla);
				GlobalMembers.NormalizeVector(ref Normal);
				TVector2 VDSalto = new TVector2();
				VDSalto.x = m_pBicho.m_DescPos.Posicion.x - VallaSeleccionada.PosIni.x;
				VDSalto.y = m_pBicho.m_DescPos.Posicion.y - VallaSeleccionada.PosIni.y;
				m_bSaltoVallaDesdeDerecha = GlobalMembers.DotProdVector(Normal, VDSalto) < 0;
				if ((m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaIzquierda) || (!m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaDerecha)) {
					TVector3 PosProyectada = new TVector3();
					DefsMotores.ProyectaPosSobreSegmento(m_pBicho.m_DescPos.Posicion, VallaSeleccionada.PosIni, VDInfoValla, ref PosProyectada);
					TVector3 PosInicioSalto = new TVector3();
					if (!m_bSaltoVallaDesdeDerecha) {
						PosInicioSalto.x = PosProyectada.x - Normal.x * -22.14f;
						PosInicioSalto.y = PosProyectada.y - Normal.y * -22.14f;
						GlobalMembers.ScaleVector(ref Normal, Normal, -42.7f);
					}
					else {
						PosInicioSalto.x = PosProyectada.x + Normal.x * -22.14f;
						PosInicioSalto.y = PosProyectada.y + Normal.y * -22.14f;
						GlobalMembers.ScaleVector(ref Normal, Normal, 42.7f);
					}
					TVector2 PosDestino = new TVector2();
					PosDestino.x = PosInicioSalto.x + Normal.x;
					PosDestino.y = PosInicioSalto.y + Normal.y;
					TSector pSectorDestino = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosDestino, m_pBicho.GetSector());
					uint FrameMaximoSaltandoValla = (uint)(m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_ENCARARSE_VALLA) + m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_SALTO_VALLA));
					m_PasoPrecalculado.x = Normal.x / FrameMaximoSaltandoValla;
					m_PasoPrecalculado.y = Normal.y / FrameMaximoSaltandoValla;
					if (pSectorDestino != null && pSectorDestino.EsTransitable() == true) {
						TSector pSectorImpacto = null;
						if (m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, PosInicioSalto, m_pBicho.GetSector(), 10f, 10f, ref pSectorImpacto)) {
							PosInicioSalto.z = pSectorImpacto.GetAltura(PosInicioSalto);
							ConfirmaEstadoEstaticoLineal(PosInicioSalto, pSectorImpacto);
							TAngulo Angulo = new TAngulo();
							Angulo.SetAtan2(Normal.y, Normal.x);
							m_fZBaseSalto = PosInicioSalto.z;
							TSector pSectorDestinoSaltoValla = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosProyectada, m_pBicho.GetSector());
							float RefAltDestino = pSectorDestinoSaltoValla.GetAltura(PosProyectada);
							m_fAlturaARebasarSalto = RefAltDestino - PosInicioSalto.z + VallaSeleccionada.fAltura;
							CalculaParabola(42.7f, -38.3671f, m_fAlturaARebasarSalto, ref m_fAParabola, ref m_fBParabola);
							TAngulo Dif = m_pBicho.GetAngulo();
							Dif = Dif.GetDistancia(Angulo);
							if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
								SetVelGiro(m_VelAngMax);
								m_AngDeseado.CopyFrom(Angulo);
								SetEstadoSTIN_ENCARANDO_VALLA();
							}
							else {
								Dif = m_pBicho.GetAngulo();
								Dif.Set(Angulo);
								m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_VALLA);
								SetEstadoSTIN_SALTANDO_VALLA();
							}
							SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
						}
						else {
							SetEstadoSTIN_FALLADO();
							return;
						}
					}
					else {
						SetEstadoSTIN_FALLADO();
						return;
					}
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// A vault whose start PosIni and landing PosFin are supplied by the caller. The side is judged
	/// from PosIni instead of the current position. m_Destino is set to PosFin. The landing sector
	/// is stored in m_pSectorDondeCaigo before it is validated, so it is overwritten even if the
	/// order then fails.
	/// </summary>
	public override void SaltaVallaBuscador(CBicho pValla, TVector3 PosIni, TVector3 PosFin) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (pValla != null && m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR && pValla.GetTipoBicho() == TipoBicho.TPB_VALLA && pValla.GetInfoEspecial() != null) {
				TInfoValla VallaSeleccionada = (TInfoValla)pValla.GetInfoEspecial();
				m_Destino = PosFin;
				TVector2 VDInfoValla = new TVector2();
				VDInfoValla.x = VallaSeleccionada.PosFin.x - VallaSeleccionada.PosIni.x;
				VDInfoValla.y = VallaSeleccionada.PosFin.y - VallaSeleccionada.PosIni.y;
				TVector2 Normal = new TVector2();
				MapaDefs.HallaNormal(ref Normal, VDInfoValla);
				GlobalMembers.NormalizeVector(ref Normal);
				TVector2 VDSalto = new TVector2();
				VDSalto.x = PosIni.x - VallaSeleccionada.PosIni.x;
				VDSalto.y = PosIni.y - VallaSeleccionada.PosIni.y;
				m_bSaltoVallaDesdeDerecha = GlobalMembers.DotProdVector(Normal, VDSalto) < 0;
				if ((m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaIzquierda) || (!m_bSaltoVallaDesdeDerecha && VallaSeleccionada.bHaciaDerecha)) {
					if (!m_bSaltoVallaDesdeDerecha) {
						GlobalMembers.ScaleVector(ref Normal, Normal, -42.7f);
					}
					else {
						GlobalMembers.ScaleVector(ref Normal, Normal, 42.7f);
					}
					TSector pSectorDestinoVallaBuscador = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosFin, m_pBicho.GetSector());
					m_pSectorDondeCaigo = pSectorDestinoVallaBuscador;
					uint FrameMaximoSaltandoValla = (uint)(m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_ENCARARSE_VALLA) + m_pBicho.Anim_GetLongitudSecuencia((uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_SALTO_VALLA));
					m_PasoPrecalculado.x = Normal.x / FrameMaximoSaltandoValla;
					m_PasoPrecalculado.y = Normal.y / FrameMaximoSaltandoValla;
					if (pSectorDestinoVallaBuscador != null && pSectorDestinoVallaBuscador.EsTransitable() == true) {
						TSector pSectorImpacto = null;
						// The trace goes to PosIni, and PosIni is used with its given z. There is
						// no floor snap as in SaltaValla.
						if (m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, PosIni, m_pBicho.GetSector(), 10f, 10f, ref pSectorImpacto)) {
							ConfirmaEstadoEstaticoLineal(PosIni, pSectorImpacto);
							TAngulo Angulo = new TAngulo();
							Angulo.SetAtan2(Normal.y, Normal.x);
							m_fZBaseSalto = PosIni.z;
							TVector2 PosProyectada = new TVector2();
							// The fence-height reference is taken at PosIni's projection onto the
							// fence line, using only its XY start.
							DefsMotores.ProyectaPosSobreSegmento(PosIni, new TVector2(VallaSeleccionada.PosIni.x, VallaSeleccionada.PosIni.y), VDInfoValla, ref PosProyectada);
							TSector pSectorDestinoSaltoValla = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, PosProyectada, m_pBicho.GetSector());
							float RefAltDestino = pSectorDestinoSaltoValla.GetAltura(PosProyectada);
							m_fAlturaARebasarSalto = RefAltDestino - PosIni.z + VallaSeleccionada.fAltura;
							CalculaParabola(42.7f, -38.3671f, m_fAlturaARebasarSalto, ref m_fAParabola, ref m_fBParabola);
							TAngulo Dif = m_pBicho.GetAngulo();
							Dif = Dif.GetDistancia(Angulo);
							if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
								SetVelGiro(m_VelAngMax);
								m_AngDeseado.CopyFrom(Angulo);
								SetEstadoSTIN_ENCARANDO_VALLA();
							}
							else {
								Dif = m_pBicho.GetAngulo();
								Dif.Set(Angulo);
								m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_VALLA);
								SetEstadoSTIN_SALTANDO_VALLA();
							}
							SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
						}
						else {
							SetEstadoSTIN_FALLADO();
							return;
						}
					}
					else {
						SetEstadoSTIN_FALLADO();
						return;
					}
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Jumps into water from Pos in direction Ang. The horizontal distance comes from the
	/// displacement of the flight-into-water animation. Spreading it over the jump animation's
	/// length gives the per-frame step. For example, a distance of 60 over 20 frames at angle 0
	/// gives a step of (3, 0). The same distance and that displacement's height, with 40, shape the
	/// parabola from the start z.
	/// </summary>
	public override void TirateAlAgua(TVector3 Pos, TSector pSector, TAngulo Ang) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR) {
				m_EstadoEstaticoDinamico.Posicion = Pos;
				m_EstadoEstaticoDinamico.pSector = pSector;
				m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
				ConfirmaEstadoEstatico();
				m_uSecLibreGen = (uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_SALTO_AGUA;
				m_uSecLibreGen2 = (uint)CClasePeaton.TipoAnimacion.ID_ANIMACION_VUELO_SALTO_AGUA;
				TVectorCyl AVPrecalculado = new TVectorCyl();
				m_pBicho.Anim_GetPosRelGenSecuencia(m_uSecLibreGen2, ref AVPrecalculado);
				Ang.SinCos(out var seno, out var coseno);
				m_PasoPrecalculado.x = coseno * AVPrecalculado.Dist / m_pBicho.Anim_GetLongitudSecuencia(m_uSecLibreGen);
				m_PasoPrecalculado.y = seno * AVPrecalculado.Dist / m_pBicho.Anim_GetLongitudSecuencia(m_uSecLibreGen);
				m_fZBaseSalto = m_EstadoEstaticoDinamico.Posicion.z;
				CalculaParabola(AVPrecalculado.Dist, AVPrecalculado.Altura, 40f, ref m_fAParabola, ref m_fBParabola);
				SetEstadoSTIN_SALTANDO_AGUA();
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Dives from Pos. The destination is 50 units ahead along Angulo; at 90 degrees that adds 50
	/// to y. If the creature's facing differs from Angulo by more than 1 degree, it turns first.
	/// Otherwise its angle is set and the dive starts immediately.
	/// </summary>
	public override void Zambullete(TVector3 Pos, TSector pSector, TAngulo Angulo) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR) {
				m_EstadoEstaticoDinamico.Posicion = Pos;
				m_EstadoEstaticoDinamico.pSector = pSector;
				m_EstadoEstaticoDinamico.Ang.CopyFrom(Angulo);
				ConfirmaEstadoEstatico();
				m_AngDeseado.Set(Angulo);
				Angulo.SinCos(out var seno, out var coseno);
				m_Destino.x = Pos.x + coseno * 50f;
				m_Destino.y = Pos.y + seno * 50f;
				TAngulo Dif = m_pBicho.GetAngulo();
				Dif = Dif.GetDistancia(m_AngDeseado);
				if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
					SetEstadoSTIN_ENCARANDO_ZAMBULLIRSE();
				}
				else {
					m_pBicho.SetAngulo(m_AngDeseado);
					SetEstadoSTIN_ZAMBULLENDOSE();
				}
				SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// A dive whose source and destination come from the caller, with both sectors required.
	/// bConAnim is stored in m_bUsandoAnimacion before branching. When no turn is needed, it
	/// chooses between the animated and the non-animated dive states.
	/// </summary>
	public override void ZambulleteBuscador(TVector3 pSrcPos, TSector pSrcSector, TAngulo pSrcAngulo, TVector3 pDestPos, TSector pDestSector, TAngulo pDestAngulo, bool bConAnim = true) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (pSrcSector != null && pDestSector != null) {
				if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR) {
					m_bUsandoAnimacion = bConAnim;
					m_EstadoEstaticoDinamico.Posicion = pSrcPos;
					m_EstadoEstaticoDinamico.pSector = pSrcSector;
					m_EstadoEstaticoDinamico.Ang.CopyFrom(pSrcAngulo);
					ConfirmaEstadoEstatico();
					m_AngDeseado.Set(pDestAngulo);
					m_Destino = pDestPos;
					TAngulo Dif = m_pBicho.GetAngulo();
					Dif = Dif.GetDistancia(m_AngDeseado);
					if (Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
						SetEstadoSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR();
					}
					else {
						m_pBicho.SetAngulo(m_AngDeseado);
						if (m_bUsandoAnimacion) {
							SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR();
						}
						else {
							SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM();
						}
					}
					SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
					return;
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
	/// <summary>
	/// Jumps through a window towards the street. Any cable link and the window-to-gutter flag are
	/// cleared. The window's info writes the jump's start position, sector and angle straight into
	/// m_EstadoEstaticoDinamico, which is then confirmed before the jump state is set.
	/// </summary>
	public override void SaltaPorTransfer(CBicho pVentana) {
		if (m_bPalmando == false) {
			m_bOrdenActualFallara = false;
			if (m_uTipoActividad == (uint)CMotorPeaton.TipoActividad.ACTIVIDAD_ANDAR) {
				if (pVentana != null && pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pVentana.GetInfoEspecial() != null) {
					m_pVentana = pVentana;
					TInfoVentana InfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
					m_bPasoPorVentanaACanalon = false;
					m_pCable = null;
					InfoVentana.CalcPuntoInicioSaltoACalle(this.m_pBicho, ref m_EstadoEstaticoDinamico.Posicion, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Ang);
					ConfirmaEstadoEstatico();
					SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_SALTANDO_VENTANA();
				}
				else {
					SetEstadoSTIN_FALLADO();
					return;
				}
			}
			else {
				SetEstadoSTIN_FALLADO();
				return;
			}
		}
		else {
			return;
		}
	}
}
