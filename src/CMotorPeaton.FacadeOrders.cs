/*
 * Turns climbing, facade, ladder, window and fence orders into internal motion states for the
 * creature this motor drives (m_pBicho). Most orders share one pattern: return at once while
 * m_bPalmando is set, clear m_bOrdenActualFallara, check the activity type and the target, then
 * fill in m_EstadoEstaticoDinamico, m_Destino, m_AngDeseado or the animation mode, and pick an
 * internal STIN state. They end by marking the public state ST_EJECUTANDO or by calling
 * SetEstadoSTIN_FALLADO. Orders that need a heading first enter an "encarando" (turning) state
 * when the creature is more than one degree off, and otherwise start the action directly. Facade
 * moves depend on m_pFachada and activity type 15 having been set by an earlier attach.
 */
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor {
    /// <summary>
    /// Runs while the creature is not active, is crouched and may be pushed aside, and checks
    /// whether it has backed its feet into a wall. It casts a 35-unit probe straight behind the
    /// creature. If the probe is stopped, the motor enters the step-away-from-wall state with the
    /// fraction of free distance it may still use.
    /// </summary>
    public override void IntentaNoMetarLosPiesEnParedes() {
        if (!EstaActivo() && m_bApartableInterno && m_bApartable && m_pBicho.EstaAgachado()) {
            // The flag checked here is only cleared in this method, when the creature is in some
            // state other than 182, so a correction is not retried until that happens.
            if (!m_bCorrigioConPared) {
                TVector3 pIni = m_pBicho.m_DescPos.Posicion;
                TVector3 pFin = m_pBicho.m_DescPos.Posicion;
                TAngulo angulo = default(TAngulo);
                // Adding 180 degrees to the creature's heading gives the direction behind it, so
                // the probe runs backwards from the current position.
                angulo.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_180_Ang);
                angulo.SinCos(out var pSen, out var pCos);
                pFin.x += pCos * 35f;
                pFin.y += pSen * 35f;
                TSector resultSector = null;
                TVector3 resultCoord = default(TVector3);
                TPared pParedChocada = null;
                // A false result from TraceLineMove is taken to mean the probe was stopped, and
                // resultCoord then holds the point where it stopped.
                if (!m_pBicho.GetSector().GetMapa().TraceLineMove(pIni, pFin, m_pBicho.GetSector(), 10f, 10f, ref resultSector, ref resultCoord, ref pParedChocada)) {
                    // This is the free fraction of the probe, shrunk by 1% so the creature stays
                    // short of the wall. For example, if the probe stopped 20 units into its
                    // 35-unit length, lambda = 20 / 35 * 0.99 ≈ 0.566.
                    float lambda = GlobalMembers.DistVector(pIni, resultCoord) / GlobalMembers.DistVector(pIni, pFin) * 0.99f;
                    m_fLambdaConPared = lambda;
                    SetEstadoSTIN_APARTANDOSE_DE_PARED();
                    SetAnimModoHorizontal();
                }
            }
        }
        else if (m_uEstado != 182) {
            // Leaving the conditions above in any state other than 182 re-arms the wall check for
            // the next time the creature crouches.
            m_bCorrigioConPared = false;
        }
    }

    /// <summary>
    /// Starts a climb over a wall edge, from pPosInicio to pPosFin. It needs activity type 0, a
    /// wall that has a twin, a sector near the start, and an end position that is legal and free of
    /// other creatures. It then sets the start pose, the facing angle and the climb animation. If
    /// the creature is not yet facing the wall it turns first. Any failed check ends in
    /// SetEstadoSTIN_FALLADO.
    /// </summary>
    public override void Encaramate(TPared pPared, TVector3 pPosInicio, TVector3 pPosFin) {
        if (m_bPalmando) {
            return;
        }
        m_bOrdenActualFallara = false;
        if (m_uTipoActividad == 0 && pPared != null && pPared.GetGemela() != null) {
            TSector pSecIni = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, pPosInicio, m_pBicho.GetSector());
            TEstadoEstaticoDinamico tEstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
            tEstadoEstaticoDinamico.Posicion = pPosFin;
            // The end position is tested in the twin wall's sector, which is the sector on the far
            // side of the edge.
            tEstadoEstaticoDinamico.pSector = ((pPared.GetGemela() != null) ? pPared.GetGemela().pSector : null);
            if (pSecIni != null && (PosicionEnMapaEsLegal(tEstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(tEstadoEstaticoDinamico))) {
                // The climb goes down when the wall reports EsParedBajada. In that case the twin
                // becomes m_pPared, so m_pPared is always the wall on the side where the climb
                // begins.
                m_bSubiendo = !pPared.EsParedBajada();
                if (m_bSubiendo) {
                    m_pPared = pPared;
                }
                else {
                    m_pPared = pPared.GetGemela();
                }
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                m_Destino = pPosFin;
                TAngulo angForzadoMundo = default(TAngulo);
                // The facing angle comes from the wall's direction vector as atan2(-x, y). The
                // creature must match this angle before the climb animation starts.
                angForzadoMundo.SetAtan2(0f - pPared.VecPared.x, 0f - (0f - pPared.VecPared.y));
                m_EstadoEstaticoDinamico.Posicion = pPosInicio;
                m_EstadoEstaticoDinamico.pSector = pSecIni;
                // The draw-order position is pinned to the start point before
                // m_EstadoEstaticoDinamico.Posicion is shifted below. Because of this order,
                // sorting follows the start point rather than the shifted one.
                m_pBicho.Anim_FuerzaPosOrdenacion(m_EstadoEstaticoDinamico.Posicion);
                if (m_bSubiendo) {
                    // When climbing up, the start pose is raised 45 units.
                    m_EstadoEstaticoDinamico.Posicion.z += 45f;
                }
                else {
                    angForzadoMundo.SinCos(out var fSen, out var fCos);
                    // When climbing down, the start pose moves 24.7757 units forward along the
                    // facing angle. The sector is then found again along that offset from
                    // pPosInicio, because the shift can leave the start sector.
                    m_EstadoEstaticoDinamico.Posicion.x += fCos * 24.7757f;
                    m_EstadoEstaticoDinamico.Posicion.y += fSen * 24.7757f;
                    m_EstadoEstaticoDinamico.pSector = pSecIni.GetMapa().FindSectorDirec(pPosInicio, m_EstadoEstaticoDinamico.Posicion, pSecIni);
                }
                m_bAgachado = m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO;
                TAngulo angDif = m_pBicho.GetAngulo();
                angDif = angDif.GetDistancia(angForzadoMundo);
                // A difference of more than one degree means the creature turns first at maximum
                // turn speed. Otherwise it begins climbing at once.
                if (angDif.EsMayorQue(TAngulo.MakeAnguloGrados(1f))) {
                    SetVelGiro(m_VelAngMax);
                    m_AngDeseado.CopyFrom(angForzadoMundo);
                    SetEstadoSTIN_ENCARANDO_ENCARAMARSE();
                }
                else {
                    angDif = m_pBicho.GetAngulo();
                    angDif.Set(angForzadoMundo);
                    SetEstadoSTIN_ENCARAMANDOSE();
                    if (m_bSubiendo) {
                        if (m_bAgachado) {
                            // The sequence is chosen by climb direction and crouch: 448 for up
                            // while crouched, 447 for up while standing, 578 for down while
                            // crouched, 577 for down while standing.
                            PonSecuenciaLibre(448u, -1);
                            // The tick is the current animation timer minus the frame of the
                            // "CAMBIO_POS_DESTINO" marker. This is the tick at which the position
                            // switches to the destination.
                            m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(448u, "CAMBIO_POS_DESTINO");
                            // If the unsigned subtraction lands on uint.MaxValue (for example
                            // timer 5 and marker frame 6), the last frame of the sequence (length
                            // − 1) is used instead.
                            if (m_uTickMarcaTiempo == uint.MaxValue) {
                                m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(448u) - 1);
                            }
                        }
                        else {
                            PonSecuenciaLibre(447u, -1);
                            m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(447u, "CAMBIO_POS_DESTINO");
                            if (m_uTickMarcaTiempo == uint.MaxValue) {
                                m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(447u) - 1);
                            }
                        }
                    }
                    else if (m_bAgachado) {
                        PonSecuenciaLibre(578u, -1);
                        m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(578u, "CAMBIO_POS_DESTINO");
                        if (m_uTickMarcaTiempo == uint.MaxValue) {
                            m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(578u) - 1);
                        }
                    }
                    else {
                        PonSecuenciaLibre(577u, -1);
                        m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(577u, "CAMBIO_POS_DESTINO");
                        if (m_uTickMarcaTiempo == uint.MaxValue) {
                            m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(577u) - 1);
                        }
                    }
                    m_UsaAnim.Confirma();
                }
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
        else {
            SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Attaches the creature to a facade from the ground. It projects the creature onto the
    /// facade's base segment, moves it to that point at floor height, clears all pending facade
    /// movement flags, and starts the turn to face the facade. If the facade is null or the
    /// creature has no sector, no state is set at all. If no sector exists at the corrected point,
    /// the order fails.
    /// </summary>
    public override void PegateAFachada(CFachada pFachada) {
        TVector2 b1 = default(TVector2);
        TVector2 b2 = default(TVector2);
        TVector3 f2Mundo = default(TVector3);
        TVector3 h2Mundo = default(TVector3);
        TVector2 puntoProyectado = default(TVector2);
        TVector3 f1Mundo = default(TVector3);
        TVector3 resultadoMundo = default(TVector3);
        float segmentalfa = 0f;
        if (m_bPalmando) {
            return;
        }
        m_bOrdenActualFallara = false;
        if (pFachada != null && m_pBicho.GetSector() != null) {
            m_pFachadaDestino = pFachada;
            // The base is read twice: once as 2D endpoints for the projection, and once as 3D
            // endpoints whose heights are interpolated.
            pFachada.GetBaseFachada(ref b1, ref b2);
            pFachada.GetBaseFachada(ref f2Mundo, ref h2Mundo);
            // The projection returns the closest point on the base segment and segmentalfa, the
            // fraction along that segment.
            UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(new TVector2(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y), b1, b2, ref puntoProyectado, 0f, ref segmentalfa);
            // The height is a linear mix of the two endpoint heights by the projection fraction.
            // For example, with alpha 0.25 and base heights 10 and 30, z = 10 + 0.25 * 20 = 15.
            f1Mundo = new TVector3(puntoProyectado.x, puntoProyectado.y, f2Mundo.z + segmentalfa * (h2Mundo.z - f2Mundo.z));
            pFachada.CorrigePosBase(f1Mundo, ref resultadoMundo, true);
            // The point is lifted 15 units before the 3D sector lookup, so a point lying exactly
            // on a floor still finds its sector. The height is then snapped back to that sector's
            // floor with GetAltura.
            resultadoMundo.z += 15f;
            TSector pResult = m_pBicho.GetSector().GetMapa().FindSector3D(resultadoMundo);
            if (pResult != null) {
                resultadoMundo.z = pResult.GetAltura(resultadoMundo);
                m_pBicho.SetPos(resultadoMundo);
                m_pBicho.SetSector(pResult);
                m_EstadoEstaticoDinamico.Posicion = resultadoMundo;
                m_EstadoEstaticoDinamico.pSector = pResult;
                m_bApartableInterno = false;
                m_bUltimoMovimientoVertical = false;
                m_bUltimoMovimientoHorizontal = false;
                m_bOrdenCambioDeFachada = false;
                m_bOrdenSobrepasarFachadaPorArriba = false;
                // The desired heading is the facade's anti-normal, meaning the creature faces into
                // the wall.
                m_AngDeseado.Set(pFachada.GetAntiNormal());
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                SetEstadoSTIN_PEGANDOSE_A_FACHADA_ENCARA();
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Follows the same steps as PegateAFachada: project onto the base, correct, lift 15 units,
    /// snap to the sector floor and reset the facade flags. It then enters the facing state used
    /// when coming out of water. A null facade or a missing sector leaves the state unchanged, and
    /// a missing sector at the point makes the order fail.
    /// </summary>
    public override void PegateAFachadaDesdeAgua(CFachada pFachada) {
        TVector2 b1 = default(TVector2);
        TVector2 b2 = default(TVector2);
        TVector3 f2Mundo = default(TVector3);
        TVector3 h2Mundo = default(TVector3);
        TVector2 puntoProyectado = default(TVector2);
        TVector3 resultadoMundo = default(TVector3);
        float segmentalfa = 0f;
        if (m_bPalmando) {
            return;
        }
        m_bOrdenActualFallara = false;
        if (pFachada != null && m_pBicho.GetSector() != null) {
            m_pFachadaDestino = pFachada;
            pFachada.GetBaseFachada(ref b1, ref b2);
            pFachada.GetBaseFachada(ref f2Mundo, ref h2Mundo);
            UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(new TVector2(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y), b1, b2, ref puntoProyectado, 0f, ref segmentalfa);
            TVector3 f1Mundo = new TVector3(puntoProyectado.x, puntoProyectado.y, f2Mundo.z + segmentalfa * (h2Mundo.z - f2Mundo.z));
            pFachada.CorrigePosBase(f1Mundo, ref resultadoMundo, true);
            resultadoMundo.z += 15f;
            TSector pResult = m_pBicho.GetSector().GetMapa().FindSector3D(resultadoMundo);
            if (pResult != null) {
                resultadoMundo.z = pResult.GetAltura(resultadoMundo);
                m_pBicho.SetPos(resultadoMundo);
                m_pBicho.SetSector(pResult);
                m_EstadoEstaticoDinamico.Posicion = resultadoMundo;
                m_EstadoEstaticoDinamico.pSector = pResult;
                m_bApartableInterno = false;
                m_bUltimoMovimientoVertical = false;
                m_bUltimoMovimientoHorizontal = false;
                m_bOrdenCambioDeFachada = false;
                m_bOrdenSobrepasarFachadaPorArriba = false;
                m_AngDeseado.Set(pFachada.GetAntiNormal());
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                SetEstadoSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA();
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Gets on a ladder, a rope ladder or a sheet ladder from water. It decides the climb direction
    /// and the wall to use, works out the target heading, and for ladders not hung from a window it
    /// precomputes the jump: destination, horizontal step per frame and parabola. It then either
    /// turns first or, if the ladder can be used, places the creature at the start of the climb.
    /// Wrong types, a non-zero activity type, or a ladder without a climb wall that has a twin all
    /// lead to the shared failure at the end.
    /// </summary>
    public override void PegateAEscalaDesdeAgua(CBicho pEscala, bool bSubidaAutomatica = false) {
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            TInfoEscala pInfoEscala;
            TAngulo angDestino = default(TAngulo);
            bool result;
            TVector2 vecNosePuede = default(TVector2);
            TVector2 finalizadorAnim = default(TVector2);
            if (m_uTipoActividad == 0 && pEscala != null && (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA || pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA)) {
                m_bSubidaAutomatica = bSubidaAutomatica;
                m_pEscala = pEscala;
                pInfoEscala = (TInfoEscala)pEscala.GetInfoEspecial();
                m_bEscalandoHaciaValla = false;
                // A ladder hung from a window always counts as climbing up and uses no wall.
                if (pInfoEscala.EstaDesplegadaDesdeVentana()) {
                    m_bSubiendo = true;
                    m_pPared = null;
                }
                else {
                    // The creature climbs up when it is farther in height from the high sector's
                    // centroid than from the low sector's. For example, with the creature at z 0,
                    // the high centroid at 100 and the low centroid at 10, 100 > 10 means up.
                    m_bSubiendo = math.abs(pInfoEscala.GetSectorAlto().GetCentroide().z - m_pBicho.m_DescPos.Posicion.z) > math.abs(pInfoEscala.GetSectorBajo(true).GetCentroide().z - m_pBicho.m_DescPos.Posicion.z);
                    m_pPared = pInfoEscala.GetParedSubida();
                }
                if (pInfoEscala.EstaDesplegadaDesdeVentana() || (m_pPared != null && m_pPared.GetGemela() != null)) {
                    TAngulo angDif;
                    if (pInfoEscala.EstaDesplegadaDesdeVentana()) {
                        // For a window ladder, the target heading is the ladder's own angle turned
                        // 180 degrees.
                        angDestino.SetSuma(m_pEscala.GetAngulo(), TAngulo.c_180_Ang);
                        angDif = m_pBicho.GetAngulo();
                        angDif = angDif.GetDistancia(angDestino);
                        result = !angDif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                    }
                    else {
                        if (!m_bSubiendo && pInfoEscala.EstaDesplegadaSobreValla()) {
                            // When going down a ladder deployed over a fence, the heading is
                            // atan2(x, -y). This points exactly opposite to the atan2(-x, y) used
                            // otherwise, so the creature faces away from the wall.
                            angDestino.SetAtan2(m_pPared.VecPared.x, 0f - m_pPared.VecPared.y);
                        }
                        else {
                            angDestino.SetAtan2(0f - m_pPared.VecPared.x, 0f - (0f - m_pPared.VecPared.y));
                        }
                        angDif = m_pBicho.GetAngulo();
                        angDif = angDif.GetDistancia(angDestino);
                        result = !angDif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                    }
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                    SetVelGiro(m_VelAngMax);
                    if (!pInfoEscala.EstaDesplegadaDesdeVentana()) {
                        // auxLong is the creature's distance to the climb wall segment plus a
                        // 12-unit margin. vecNosePuede receives the vector that the separation
                        // step below uses.
                        float auxLong = UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(pInfoEscala.GetParedSubida().GetCoordFinal(), pInfoEscala.GetParedSubida().GetCoordInicial(), m_pBicho.m_DescPos.Posicion, ref vecNosePuede) + 12f;
                        // (start.y − end.y, end.x − start.x) is the wall direction rotated 90
                        // degrees, so this vector is perpendicular to the wall. It is then
                        // normalized and scaled to auxLong.
                        finalizadorAnim.x = pInfoEscala.GetParedSubida().GetCoordInicial().y - pInfoEscala.GetParedSubida().GetCoordFinal().y;
                        finalizadorAnim.y = pInfoEscala.GetParedSubida().GetCoordFinal().x - pInfoEscala.GetParedSubida().GetCoordInicial().x;
                        GlobalMembers.NormalizeVector(ref finalizadorAnim);
                        GlobalMembers.ScaleVector(ref finalizadorAnim, finalizadorAnim, auxLong);
                        m_AngDeseadoFinAnim.SetFromVector(finalizadorAnim.x, finalizadorAnim.y);
                        // The end-of-animation heading is the reverse of the perpendicular jump
                        // vector.
                        m_AngDeseadoFinAnim.SetSuma(m_AngDeseadoFinAnim, TAngulo.c_180_Ang);
                        // The destination is pushed 12 units off the climb wall while staying
                        // inside its sector.
                        DefsMotores.SeparaParedSinSalirseDelSector(pInfoEscala.GetParedSubida(), vecNosePuede, 12f, ref m_Destino);
                        if (pInfoEscala.EsSabana() || pInfoEscala.EsDeSubmarino()) {
                            // The destination height sits 67.82 units below a reference height.
                            // For sheet or submarine ladders the reference is the ladder's
                            // fAlturaSabana; for other ladders it is the creature's current
                            // height.
                            m_Destino.z = pInfoEscala.fAlturaSabana + -67.82f;
                        }
                        else {
                            m_Destino.z = m_pBicho.m_DescPos.Posicion.z + -67.82f;
                        }
                        uint longAnimSaltoDesdeAgua = m_pBicho.Anim_GetFrameMarcaTiempo(225u, null);
                        // The horizontal jump is split evenly over the frames up to the end of
                        // sequence 225. For example, a 30-unit vector over 15 frames gives a step
                        // of 2 units per frame.
                        GlobalMembers.ScaleVector(ref m_PasoPrecalculado, finalizadorAnim, 1f / longAnimSaltoDesdeAgua);
                        m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;
                        // The parabola is fitted with the horizontal length, a quarter of the
                        // 67.82 drop as a negative value (−16.955), and 35.99. The results are
                        // stored in m_fAParabola and m_fBParabola.
                        CalculaParabola(auxLong, 0f - (math.abs(-67.82f) / 4f), 35.99f, ref m_fAParabola, ref m_fBParabola);
                    }
                    // The jump data above is already stored when this branch returns, so the
                    // turning state starts with the ladder fields filled in.
                    if (!result) {
                        m_AngDeseado.CopyFrom(angDestino);
                        SetEstadoSTIN_ENCARANDO_ESCALAR();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        return;
                    }
                    if (pInfoEscala.PuedeSerUsada()) {
                        angDif = m_pBicho.GetAngulo();
                        angDif.Set(angDestino);
                        // PonEnPosicionInicioEscalada moves the static state to the climb start,
                        // and the next call commits that position and sector.
                        PonEnPosicionInicioEscalada(m_bSubiendo);
                        ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
                        SetEstadoSTIN_INCORPORANDOSE_ESCALAR();
                    }
                    else {
                        SetEstadoSTIN_FALLADO();
                    }
                    return;
                }
            }
            SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Lets go of the current facade. It returns 1 by default; only the plain fall and the
    /// deep-water drop set it to 0. First it finds a sector under or above the creature. Then it
    /// tries a plain fall to a walkable sector, then a drop into deep water, and finally a computed
    /// safe fall. If none of these work, the order is rejected.
    /// </summary>
    public override int DespegateDeFachada() {
        int error = 1;
        if (m_bPalmando) {
            return error;
        }
        m_bOrdenActualFallara = false;
        // An interruptible state that would end on the facade is stopped before any check, even if
        // the release fails afterwards.
        if (m_pBicho.GetMotor().EstadoActualEsInterrumpibleYTerminaEnFachada()) {
            m_pBicho.GetMotor().InterrumpeEstadoActual();
        }
        if (m_pFachada != null && m_uTipoActividad == 15) {
            CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById((int)m_pFachada.GetEscenario());
            if (pMapa != null) {
                TSector pSec = pMapa.FindSector3D(m_pBicho.m_DescPos.Posicion);
                bool bFallo = false;
                // With no sector at the current point, the first sector above it is used, and the
                // creature is moved down onto that sector's floor.
                if (pSec == null) {
                    pSec = pMapa.FindSector3DPorEncima(m_pBicho.m_DescPos.Posicion);
                    if (pSec != null) {
                        TVector3 posSuelo = m_pBicho.m_DescPos.Posicion;
                        posSuelo.z = pSec.GetAltura(m_pBicho.m_DescPos.Posicion);
                        m_EstadoEstaticoDinamico.Posicion = posSuelo;
                        m_EstadoEstaticoDinamico.pSector = pSec;
                        m_pBicho.SetPos(posSuelo);
                        m_pBicho.SetSector(pSec);
                    }
                    else {
                        bFallo = true;
                    }
                }
                if (bFallo) {
                    // Activity type 13 suppresses the failure state, here and in the other orders
                    // that test it.
                    if (m_uTipoActividad != 13) {
                        SetEstadoSTIN_FALLADO();
                    }
                }
                else {
                    AnularOrdenPreviaFachada_Despegar();
                    TVector3 posElevada = m_pBicho.m_DescPos.Posicion;
                    posElevada.z += 15f;
                    TSector pResult = pMapa.FindSector3D(posElevada);
                    // A plain fall needs the sector 15 units above the creature to be walkable and
                    // not deep water, a wire fence, or crouch-only.
                    if (pResult != null && pResult.EsTransitable() && !pResult.EsTerrenoAguaProfunda() && !pResult.EsAlambrada() && !pResult.EsSoloAgachado()) {
                        m_pFachada.DelBicho(m_pBicho);
                        m_pFachada = null;
                        m_pBicho.SetFachadaEnLaQueEsta(null);
                        m_VecVelocidad = TVector2.Zero;
                        m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
                        m_fVelZ = -1f;
                        SetSumergirse(true);
                        SetEstadoSTIN_CAYENDO_DE_FACHADA();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        FinalizaEstanciaEnFachada();
                        // Sector validity criterion 1 is used when landing on a shore or
                        // deep-water sector, and criterion 0 for any other sector.
                        if (m_pBicho.GetSector().EsTerrenoOrilla() || m_pBicho.GetSector().EsTerrenoAguaProfunda()) {
                            SetCriterioValidezSectores(1u);
                        }
                        else {
                            SetCriterioValidezSectores(0u);
                        }
                        error = 0;
                    }
                    else if (m_pBicho.GetSector().EsTerrenoAguaProfunda() && VolumenEnSectoresValidosSegunCanijez(m_pBicho.GetSector()) && pResult != null && pResult.EsTransitable() && !m_pBicho.GetSector().EsAlambrada()) {
                        SetSumergirse(true);
                        SetEstadoSTIN_CAYENDO();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        m_fVelZ = -1f;
                        PonSecuenciaLibre(691u, 0);
                        TVector3 localResult = m_pBicho.m_DescPos.Posicion;
                        // The creature drops 40 units before its height is adjusted, then plays
                        // sequence 691 from frame 0.
                        localResult.z += -40f;
                        m_pBicho.SetPos(localResult);
                        CambiaAlturaBicho(10f, 10f, true);
                        if (m_pBicho.GetSector().EsTerrenoOrilla() || m_pBicho.GetSector().EsTerrenoAguaProfunda()) {
                            SetCriterioValidezSectores(1u);
                        }
                        else {
                            SetCriterioValidezSectores(0u);
                        }
                        error = 0;
                    }
                    else {
                        TVector2 posArgumentoVelocidad = default(TVector2);
                        GlobalMembers.SetVector(ref posArgumentoVelocidad, 0f, 0f);
                        // The safe-fall position starts as the creature's point at its sector's
                        // floor height. Its sector is read again after the velocity calculation to
                        // pick the validity criterion.
                        m_PosCaidaSafe.Posicion = m_pBicho.m_DescPos.Posicion;
                        m_PosCaidaSafe.pSector = m_pBicho.GetSector();
                        m_PosCaidaSafe.Posicion.z = m_pBicho.GetSector().GetAltura(m_pBicho.m_DescPos.Posicion);
                        // The release velocity starts at zero and is filled in by
                        // CalculaVecVelParaSoltarseDeFachadaYCaerEnPosicionValida. Only if that
                        // call succeeds does the creature leave the facade and fall with it.
                        if (CalculaVecVelParaSoltarseDeFachadaYCaerEnPosicionValida(posArgumentoVelocidad, -1f)) {
                            QuitaSecuenciaLibre();
                            m_pFachada.DelBicho(m_pBicho);
                            m_pFachada = null;
                            m_pBicho.SetFachadaEnLaQueEsta(null);
                            FinalizaEstanciaEnFachada();
                            m_VecVelocidad = posArgumentoVelocidad;
                            m_EstadoEstaticoDinamico.VecVel = posArgumentoVelocidad;
                            m_fVelZ = -1f;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            PonSecuenciaLibre(581u, 0);
                            if (m_PosCaidaSafe.pSector.EsTerrenoAguaProfunda()) {
                                SetCriterioValidezSectores(1u);
                            }
                            else {
                                SetCriterioValidezSectores(0u);
                            }
                            SetSumergirse(true);
                            SetEstadoSTIN_CAYENDO_SAFE();
                            SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        }
                        else {
                            OrdenIncorrecta();
                        }
                    }
                }
            }
        }
        else if (m_uTipoActividad != 13) {
            SetEstadoSTIN_FALLADO();
        }
        return error;
    }

    /// <summary>
    /// Moves across the current facade towards pPos. It first finds a reachable partial destination
    /// on the facade, then turns the direction to it into an up, down, left or right climbing mode.
    /// A target closer than 4 by Dist2Vector completes the order at once.
    /// </summary>
    public override void GotoFachada(TVector3 pPos) {
        TVector2 f2Local = default(TVector2);
        TVector2 f1merito = default(TVector2);
        TVector2 f2merito = default(TVector2);
        TAngulo tAngulo = default(TAngulo);
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            if (m_pFachada == null || m_uTipoActividad != 15) {
                if (m_uTipoActividad != 13) {
                    SetEstadoSTIN_FALLADO();
                }
                return;
            }
            SetVel(0.81f);
            // Visual and draw-order pins left from earlier actions are cleared so that facade
            // movement drives the sprite.
            m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
            m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
            if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pPos) > 4f) {
                m_Destino = pPos;
                // CalcPuntoParcial returns 0 when it has found a partial destination. Any other
                // value fails the order.
                if (m_pFachada.CalcPuntoParcial(m_pBicho.m_DescPos.Posicion, pPos, ref m_DestinoParcialFachada) == 0) {
                    // Both points are converted into the facade's local 2D frame so the move
                    // direction can be measured on the wall plane.
                    m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_pBicho.m_DescPos.Posicion, ref f1merito);
                    m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_DestinoParcialFachada, ref f2merito);
                    GlobalMembers.SubVector(ref f2Local, f2merito, f1merito);
                    tAngulo.SetFromVector(f2Local.x, f2Local.y);
                    float fAbsGrad = math.abs(tAngulo.GetGrados());
                    // An angle between 45 and 135 degrees in absolute value gives vertical
                    // movement: up when y > 0, down otherwise. Any other angle gives horizontal
                    // movement: right when x > 0, left otherwise. For example, (1, 3) is about
                    // 71.6° and gives up, while (−3, 1) is about 161.6° and gives left.
                    TModoAvance eModoAvance = ((!(fAbsGrad > 45f) || !(fAbsGrad < 135f)) ? ((!(f2Local.x > 0f)) ? TModoAvance.MA_FACHADA_MOV_IZQUIERDA : TModoAvance.MA_FACHADA_MOV_DERECHA) : ((!(f2Local.y > 0f)) ? TModoAvance.MA_FACHADA_MOV_ABAJO : TModoAvance.MA_FACHADA_MOV_ARRIBA));
                    m_pBicho.Anim_QuitaSecLibre();
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
                    m_UsaAnim.SetModoAvance(eModoAvance);
                    m_UsaAnim.Confirma();
                    SetEstadoSTIN_AVANZANDO_FACHADA();
                    SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                }
                else {
                    SetEstadoSTIN_FALLADO();
                }
            }
            else {
                SetEstadoSTIN_SIN_HACER_NADA();
                DaOrdenPorCumplida();
            }
        }
    }

    /// <summary>
    /// Moves across the current facade towards pPos, where the creature is to switch to pNewFachada
    /// and then go on to pPosAlAcabar. The movement mode is chosen as in GotoFachada, but it is set
    /// directly on the creature's animation. When the creature is already at pPos, the facade
    /// change runs at once if the new facade is walkable. Otherwise the order fails.
    /// </summary>
    public override void GotoBuscadorFachada(TVector3 pPos, CFachada pNewFachada, TVector3 pPosAlAcabar, bool bAnim) {
        TVector2 f2Local = default(TVector2);
        TVector2 f1merito = default(TVector2);
        TVector2 f2merito = default(TVector2);
        TAngulo tAngulo = default(TAngulo);
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            if (pNewFachada != null && m_uTipoActividad == 15) {
                SetVel(0.81f);
                // These fields are read later, when the facade change is carried out.
                m_bPonerAnimacionCambioFachada = bAnim;
                m_Destino = pPos;
                m_pFachadaDestino = pNewFachada;
                m_DestinoFinalEnLaOtraFachada = pPosAlAcabar;
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pPos) > 4f) {
                    if (m_pFachada.CalcPuntoParcial(m_pBicho.m_DescPos.Posicion, pPos, ref m_DestinoParcialFachada) == 0) {
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_pBicho.m_DescPos.Posicion, ref f1merito);
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_DestinoParcialFachada, ref f2merito);
                        GlobalMembers.SubVector(ref f2Local, f2merito, f1merito);
                        tAngulo.SetFromVector(f2Local.x, f2Local.y);
                        float fAbsGrad = math.abs(tAngulo.GetGrados());
                        TModoAvance eModoAvance = ((!(fAbsGrad > 45f) || !(fAbsGrad < 135f)) ? ((!(f2Local.x > 0f)) ? TModoAvance.MA_FACHADA_MOV_IZQUIERDA : TModoAvance.MA_FACHADA_MOV_DERECHA) : ((!(f2Local.y > 0f)) ? TModoAvance.MA_FACHADA_MOV_ABAJO : TModoAvance.MA_FACHADA_MOV_ARRIBA));
                        m_pBicho.Anim_QuitaSecLibre();
                        m_pBicho.Anim_SetModoAvance(eModoAvance);
                        SetEstadoSTIN_AVANZANDO_FACHADA_BUSCADOR();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                    }
                    else {
                        SetEstadoSTIN_FALLADO();
                    }
                }
                else if (m_pFachadaDestino != null && m_pFachadaDestino.EsTransitable()) {
                    GestionaCambioDeFachada();
                }
                else {
                    SetEstadoSTIN_FALLADO();
                }
            }
            else if (m_uTipoActividad != 13) {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Climbs up the current facade to the last valid point above the creature. If something stands
    /// on the roof there, the pass-over order is armed. When the creature is already at that point,
    /// the pass-over runs immediately if it was armed; if not, no state is set.
    /// </summary>
    public override void EscalaHaciaArriba() {
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            if (m_pFachada != null && m_uTipoActividad == 15) {
                SetVel(0.81f);
                m_pFachada.CalcUltimaPosValidaVertical(m_pBicho, m_pBicho.m_DescPos.Posicion, true, ref m_Destino, ref m_enmTipoElementoEnTejado, ref m_pElementoEnTejado);
                if (m_enmTipoElementoEnTejado != TTipoElementoEnTejado.ELEMENTO_NINGUNO) {
                    m_bOrdenSobrepasarFachadaPorArriba = true;
                }
                // Vertical movement only starts when the destination is more than 4 away by
                // Dist2Vector.
                if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_Destino) > 4f) {
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_FACHADA_MOV_ARRIBA);
                    SetEstadoSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA();
                    SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                }
                else if (m_bOrdenSobrepasarFachadaPorArriba) {
                    EjecutaOrdenSobrepasarFachadaPorArriba();
                }
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Climbs down the current facade to the last valid point below the creature. If it is already
    /// there, the ground beneath decides the result: a walkable sector that is not deep water makes
    /// it fall off the facade, and anything else completes the move order. If no map matches the
    /// facade's scenario id, nothing further is done.
    /// </summary>
    public override void EscalaHaciaAbajo() {
        if (m_bPalmando) {
            return;
        }
        m_bOrdenActualFallara = false;
        if (m_pFachada != null && m_uTipoActividad == 15) {
            SetVel(0.81f);
            m_pFachada.CalcUltimaPosValidaVertical(m_pBicho, m_pBicho.m_DescPos.Posicion, false, ref m_Destino);
            if (GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_Destino) > 4f) {
                m_UsaAnim.SetModoAvance(TModoAvance.MA_FACHADA_MOV_ABAJO);
                SetEstadoSTIN_ESCALANDO_FACHADA_HACIA_ABAJO();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                return;
            }
            CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById((int)m_pFachada.GetEscenario());
            if (pMapa != null) {
                TSector pSec = pMapa.FindSector(m_pBicho.m_DescPos.Posicion);
                if (pSec != null && pSec.EsTransitable() && !pSec.EsTerrenoAguaProfunda()) {
                    m_pFachada.DelBicho(m_pBicho);
                    m_pFachada = null;
                    m_pBicho.SetFachadaEnLaQueEsta(null);
                    m_VecVelocidad = TVector2.Zero;
                    m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
                    m_fVelZ = -1f;
                    SetSumergirse(true);
                    SetEstadoSTIN_CAYENDO_DE_FACHADA();
                    SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                    FinalizaEstanciaEnFachada();
                }
                else {
                    CumpleOrdenDesplazamientoFachada();
                }
            }
        }
        else {
            SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Climbs from the facade in through a window that allows entry. The creature is placed at the
    /// window's entry point, in the sector nearest to it, facing opposite the window's angle. This
    /// pose is committed before the facade stay ends.
    /// </summary>
    public override void CuelatePorVentanaDesdeFachada(CBicho pVentana) {
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            TInfoVentana infoVentana = ((pVentana != null) ? ((TInfoVentana)pVentana.GetInfoEspecial()) : null);
            if (m_uTipoActividad == 15 && pVentana != null && pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && infoVentana != null && infoVentana.PuedeAlguienColarse()) {
                m_pVentana = pVentana;
                m_EstadoEstaticoDinamico.Posicion = infoVentana.GetEntradaDesdeFachada();
                m_EstadoEstaticoDinamico.pSector = pVentana.GetSector().GetMapa().FindSectorCercano(pVentana.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, pVentana.GetSector());
                m_EstadoEstaticoDinamico.Ang.SetSuma(pVentana.GetAngulo(), TAngulo.c_180_Ang);
                ConfirmaEstadoEstatico();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_FACHADA();
                FinalizaEstanciaEnFachada();
                m_bApartableInterno = false;
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Starts climbing from the facade onto a fence, provided activity type 15 is set and the
    /// target is a fence with fence data. The creature is made non-movable by pushes for the
    /// duration.
    /// </summary>
    public override void EncaramateAVallaDesdeFachada(CBicho pValla) {
        if (!m_bPalmando) {
            m_bOrdenActualFallara = false;
            TInfoValla infoValla = ((pValla != null) ? ((TInfoValla)pValla.GetInfoEspecial()) : null);
            if (m_uTipoActividad == 15 && infoValla != null && pValla.GetTipoBicho() == TipoBicho.TPB_VALLA) {
                ComienzaEncaramateAVallaDesdeFachada();
                m_bApartableInterno = false;
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                SetEstadoSTIN_ESCALANDO_VALLA_DESDE_FACHADA();
            }
            else {
                SetEstadoSTIN_FALLADO();
            }
        }
    }
}
