/*
 * Turns high-level movement orders into motor state for a pedestrian: walking to a point past a
 * wall, walking or climbing in 3D, stopping, braking, leaving a door sector, breaking a door down,
 * dodging vehicles and climbing a wall. Each order method except SetVel returns at once while
 * m_bPalmando is set; otherwise it clears m_bOrdenActualFallara and checks preconditions such as
 * m_uTipoActividad, the wall and a positive speed. It then fails with STIN_FALLADO, completes at
 * once with STIN_PUNTOALCANZADO and DaOrdenPorCumplida, or sets an internal state and reports
 * ST_EJECUTANDO for later ticks. The orders share m_Destino, m_AngDeseado, the turn and inertia
 * flags and the sub-destination lists. Across the goto orders, Flags bit 1 asks for running, bit 2
 * for fluid movement, bit 4 allows facing on the first route node, and bit 8 turns pedestrian
 * dodging off.
 */
using System;
using UnityEngine;
using static GlobalMembers;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Walks to pos on the far side of pPared, a wall of the current sector that has a sector
    /// beyond it. The motor may cross at once, face the target first, or start moving directly,
    /// depending on the turn needed and the flags.
    /// </summary>
    public override void GotoBuscador(TVector3 pos, TPared pPared, float fVel, TVector3 pSiguientePunto, uint Flags)
    {
        // While m_bPalmando is set the call changes nothing, so the previous internal and public
        // state stay as they were.
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            // Needs activity type 0, a wall with a sector on its other side and a positive speed.
            // Any other case ends in STIN_FALLADO in the final else.
            if (m_uTipoActividad == 0 && pPared != null && pPared.GetOtroSector() != null && fVel > 0f)
            {
                // Carrying something forces walking even when Flags bit 1 asks for running.
                if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO)
                {
                    m_bCorriendo = false;
                }
                else
                {
                    m_bCorriendo = ((Flags & 1) != 0);
                }

                // Pedestrian dodging is on unless bit 8 is set, so a caller that passes Flags 0
                // gets dodging.
                m_bDeboEsquivarPeatones = ((Flags & 8) == 0);
                // A free animation sequence is dropped when the current state's registry entry
                // uses one, or when swimming in any state other than 141.
                if (RegistroEstados[m_uEstado].SecuenciaLibre() || (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_uEstado != 141u))
                {
                    QuitaSecuenciaLibre();
                }

                // The wall must belong to the sector the body is in now; a wall of another sector
                // fails.
                if (pPared.pSector == m_pBicho.GetSector())
                {
                    m_pParedARebasar = pPared;
                    // -1 means no particular passable segment of the wall, unlike GotoBuscEsquiv,
                    // which passes its caller's segment index.
                    m_iTramoARebasar = -1;
                    m_Destino = pos;
                    float fLambda = 0f;
                    // When the body is already close enough to cross, it crosses at once using the
                    // lambda that was computed. The legality check decides between completion and
                    // failure, and the early return skips all the steering setup below.
                    if (EstamosMuyCercaDeRebasarParedPorLambda(ref fLambda))
                    {
                        RebasaPared(fLambda);
                        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                        {
                            // The current velocity is copied into the static-dynamic state before
                            // it is confirmed, so motion carries over across the crossing.
                            m_EstadoEstaticoDinamico.VecVel = m_VecVelocidad;
                            ConfirmaEstaticoDinamicoLineal();
                            SetEstadoSTIN_PUNTOALCANZADO();
                            DaOrdenPorCumplida();
                        }
                        else
                        {
                            SetEstadoSTIN_FALLADO();
                        }

                        return;
                    }

                    // m_DestinoOriginal keeps the requested point. A next point is stored only
                    // when pSiguientePunto is valid; otherwise m_bHayDestinoSiguiente stays false.
                    m_DestinoOriginal = pos;
                    m_bHayDestinoSiguiente = false;
                    if (pSiguientePunto.IsValid())
                    {
                        m_DestinoSiguiente = pSiguientePunto;
                        m_bHayDestinoSiguiente = true;
                    }

                    // The pedestrian-dodge list is reset to hold just the target, and the search
                    // may then add detour points. A count above 1 afterwards therefore means a
                    // detour was inserted.
                    VaciaSubDestinosEsquivarPeatones();
                    m_SubDestinosEsquivarPeatones.InsPrimero(pos);
                    FindBichoEsquivableMasCercano(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion);
                    if (m_SubDestinosEsquivarPeatones.Cuenta() > 1)
                    {
                        m_TipoFinGotoBuscador = ((!m_UltimoEsquivableEsquivado.EstaVacio()) ? (m_bUltimoEsquivableClockwise ? TFinGotoBusc.FINGOTOBUSC_CLOCKW_ENRUTADO : TFinGotoBusc.FINGOTOBUSC_COUNTERCLOCW_ENRUTADO) : TFinGotoBusc.FINGOTOBUSC_NINGUNO);
                    }
                    else
                    {
                        m_TipoFinGotoBuscador = CalculaDireccionSiguienteOrden(m_DestinoSiguiente);
                    }

                    SetVel(fVel);
                    // The turn rate is 15 degrees when running and 8 degrees when walking.
                    SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15f) : TAngulo.MakeAnguloGrados(8f));
                    // m_bDerribandoPuerta is cleared only when the current state is not 0.
                    if (m_uEstado != 0u)
                    {
                        m_bDerribandoPuerta = false;
                    }

                    m_bPreGirandoGotoBuscador = false;
                    m_bAnimFrenando = false;
                    m_bGirandoConAnim = false;
                    m_bPrimerTickTrasGiroComienzo = false;
                    m_bInercias = true;
                    m_bMovimientoFluido = ((Flags & 2) != 0);
                    // m_bPrimerNodoDeRuta is false only when the motor is already in state 141.
                    // The flag-4 facing rule and the swimming sequence switch below apply only to
                    // the first node.
                    m_bPrimerNodoDeRuta = (m_uEstado != 141u);
                    // The desired heading comes from atan2 of the XY difference to the target;
                    // height is ignored.
                    m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
                    TAngulo anHastaDeseado = default(TAngulo);
                    // The signed turn is the desired heading minus the current one, and its
                    // distance to zero is the size of the turn.
                    anHastaDeseado.SetResta(m_AngDeseado, m_pBicho.GetAngulo());
                    if (anHastaDeseado.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(91f))
                        && (((Flags & 4) != 0 && m_bPrimerNodoDeRuta) || !m_bCorriendo))
                    {
                        m_bInercias = false;
                        SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR();
                        if (m_ModoHorizontalMotor != ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO && m_bCorriendo)
                        {
                            SetVelGiro(TAngulo.MakeAnguloGrados(15f));
                        }

                        SetAnimModoGiro(m_AngDeseado);
                    }
                    else
                    {
                        if (!m_bMovimientoFluido && anHastaDeseado.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.c_45_Ang)
                            && (((Flags & 4) != 0 && m_bPrimerNodoDeRuta) || !m_bCorriendo))
                        {
                            if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO)
                            {
                                SetAnimModoGiro(m_AngDeseado);
                            }
                            else if (m_FlagsAnims.IsSet(32u) && m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO)
                            {
                                m_bGirandoConAnim = true;
                                TModoGiro modoGiro = ClassVariacionesAndar.GetMGiro90VariacionAndar(m_uVariacionAndar);
                                SetModoGiroSafe(modoGiro, anHastaDeseado);
                            }

                            if (m_bGirandoConAnim)
                            {
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                                SetEstadoSTIN_ENCARANDO_GOTOBUSCADOR();
                            }
                        }

                        // Every case that is not turning by animation starts walking straight
                        // away.
                        if (!m_bGirandoConAnim)
                        {
                            SetEstadoSTIN_GOTOBUSCADOR();
                        }
                    }

                    // On the first node while swimming, the current animation sequence decides the
                    // change: 562 switches to swimming advance with free sequence 563, and 561
                    // drops the free sequence.
                    if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_bPrimerNodoDeRuta)
                    {
                        if (m_pBicho.GetAnimador().GetNumSecActual() == 562)
                        {
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NADANDO);
                            PonSecuenciaLibre(563u, 0);
                        }
                        else if (m_pBicho.GetAnimador().GetNumSecActual() == 561)
                        {
                            QuitaSecuenciaLibre();
                        }
                    }

                    // Applies all animation changes queued by the setters above in one step.
                    m_UsaAnim.Confirma();
                    SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else
                {
                    // The wall lies in another sector.
                    SetEstadoSTIN_FALLADO();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Moves to pos in 3D. This needs activity type 10 and a positive speed, and a sinking body
    /// takes the sinking state first.
    /// </summary>
    public override void Goto3D(TVector3 pos, float fVel, uint Flags)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if (EstaHundiendose())
            {
                SetEstadoSTIN_HUNDIENDO();
            }
            else if (m_uTipoActividad == 10 && fVel > 0f)
            {
                // A free sequence left on from the current state is removed before the new order
                // starts.
                if (RegistroEstados[m_uEstado].SecuenciaLibre())
                {
                    QuitaSecuenciaLibre();
                }

                SetVel(fVel);
                // 3D moves always turn at 3 degrees.
                SetVelGiro(TAngulo.MakeAnguloGrados(3f));
                // Points within Dist2Vector 4 of the body count as already reached and complete at
                // once, with no movement state set.
                if (Dist2Vector(m_pBicho.m_DescPos.Posicion, pos) > 4f)
                {
                    m_Destino = pos;
                    m_bInercias = false;
                    // The starting height and the full XY distance are captured once per order.
                    // They stay fixed while the 3D state advances, and DistVectorXY ignores z.
                    m_fInterpol3DZIni = m_pBicho.m_DescPos.Posicion.z;
                    m_fInterpol3DDistMax = DistVectorXY(m_Destino, m_pBicho.m_DescPos.Posicion);
                    m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
                    SetEstadoSTIN_GOTO3D();
                    SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else
                {
                    SetEstadoSTIN_PUNTOALCANZADO();
                    DaOrdenPorCumplida();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }

            // This runs after every branch, including failure and sinking.
            CalculaInclinacionAnimal(pos);
        }
    }

    /// <summary>
    /// Like GotoBuscador but for activity type 10: it needs the same wall conditions, checks
    /// sinking first and always turns at 3 degrees.
    /// </summary>
    public override void GotoBuscador3D(TVector3 pos, TPared pPared, float fVel, uint Flags)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if (EstaHundiendose())
            {
                SetEstadoSTIN_HUNDIENDO();
            }
            else if (m_uTipoActividad == 10 && pPared != null && pPared.GetOtroSector() != null && fVel > 0f)
            {
                if (RegistroEstados[m_uEstado].SecuenciaLibre())
                {
                    QuitaSecuenciaLibre();
                }

                if (pPared.pSector == m_pBicho.GetSector())
                {
                    m_Destino = pos;
                    m_pParedARebasar = pPared;
                    m_iTramoARebasar = -1;
                    float fLambda = 0f;
                    // Immediate crossing is allowed only when the height gap is at most 1. For
                    // example, body z 3 and target z 1.5 give a gap of 1.5, squared to 2.25, which
                    // is over 1, so the normal 3D state is used even next to the wall.
                    float dist2Z = m_pBicho.m_DescPos.Posicion.z - m_Destino.z;
                    if (!(dist2Z * dist2Z > 1f) && EstamosMuyCercaDeRebasarParedPorLambda(ref fLambda))
                    {
                        RebasaPared(fLambda);
                        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                        {
                            m_EstadoEstaticoDinamico.VecVel = m_VecVelocidad;
                            ConfirmaEstaticoDinamicoLineal();
                            SetEstadoSTIN_PUNTOALCANZADO();
                            DaOrdenPorCumplida();
                        }
                        else
                        {
                            SetEstadoSTIN_FALLADO();
                        }
                    }
                    else
                    {
                        SetVel(fVel);
                        SetVelGiro(TAngulo.MakeAnguloGrados(3f));
                        // The 3D interpolation baseline is stored here only when no immediate
                        // crossing takes place.
                        m_fInterpol3DZIni = m_pBicho.m_DescPos.Posicion.z;
                        m_fInterpol3DDistMax = DistVectorXY(m_Destino, m_pBicho.m_DescPos.Posicion);
                        m_bPrimerNodoDeRuta = (m_uEstado != 141u);
                        SetEstadoSTIN_GOTOBUSCADOR3D();
                        SetEstadoPublico(TEstado.ST_EJECUTANDO);
                    }
                }
                else
                {
                    SetEstadoSTIN_FALLADO();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }

            // Tilt is recalculated toward pos whatever the outcome.
            CalculaInclinacionAnimal(pos);
        }
    }

    /// <summary>
    /// Only stores the requested speed. It has no m_bPalmando check, and the tick code reads the
    /// value later.
    /// </summary>
    public override void SetVel(float fVel)
    {
        m_fVelDeseada = fVel;
    }

    /// <summary>
    /// Stops at once. The current state is interrupted first, and the order is marked done only
    /// when ParaInterno returns true.
    /// </summary>
    public override void Para()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (ParaInterno())
            {
                DaOrdenPorCumplida();
            }

            // Animation changes are confirmed whether or not the stop succeeded.
            m_UsaAnim.Confirma();
        }
    }

    /// <summary>
    /// Brakes instead of stopping dead. Only activity type 0 gets past the interruption; for any
    /// other type the call interrupts and sets no new state.
    /// </summary>
    public override void Frena()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (m_uTipoActividad == 0)
            {
                // Velocity, sector and position are copied into the shared static-dynamic state so
                // PuedoFrenarPorOrden judges the present motion.
                m_EstadoEstaticoDinamico.VecVel = m_VecVelocidad;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                if (PuedoFrenarPorOrden(m_EstadoEstaticoDinamico))
                {
                    // The stopping point starts from the current position and sector, and
                    // CalcPosFinalFrenado moves it along the braking path.
                    m_DescPosFinalOrden.Posicion = m_pBicho.m_DescPos.Posicion;
                    m_DescPosFinalOrden.pSector = m_pBicho.GetSector();
                    CalcPosFinalFrenado(m_DescPosFinalOrden);
                    SetEstadoFrenando();
                    SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else if (ParaInterno())
                {
                    DaOrdenPorCumplida();
                }
            }
        }
    }

    /// <summary>
    /// Puts the body across the wall into pSectorDestino, except in activity types 5, 6 and 10. The
    /// internal state is set to failed in both branches, so this order never reports completion.
    /// </summary>
    public override void SalteDeSectorPuerta(TSector pSectorDestino)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if (m_uTipoActividad != 5 && m_uTipoActividad != 6 && m_uTipoActividad != 10)
            {
                TPared pPared = m_pBicho.GetSector().EncuentraParedAlSector(pSectorDestino);
                TVector3 vPosCandidato = default(TVector3);
                // The current position is projected onto the wall segment between the two sectors,
                // taking the destination floor height at that point. It is then pulled toward the
                // destination centroid before the teleport, which keeps the current heading and
                // scene.
                DefsMotores.ProyectaPosSobreSegmento(m_pBicho.m_DescPos.Posicion, pPared.GetCoordInicial(), pPared.VecPared, ref vPosCandidato);
                vPosCandidato.z = pSectorDestino.GetAltura(vPosCandidato);
                DefsMotores.TiraHaciaCentroide(ref vPosCandidato, pSectorDestino);
                m_pBicho.Teleport(vPosCandidato, m_pBicho.GetAngulo(), (uint)m_pBicho.m_nEscenario, pSectorDestino, true);
            }

            SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Breaks down a door: a TPB_PUERTA that is closed or a TPB_PUERTASECTOR that is not open. It
    /// needs activity type 0; anything else fails.
    /// </summary>
    public override void DerribaPuerta(CBicho pPuerta)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if ((m_uTipoActividad == 0 && pPuerta != null) && ((
                pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA && ((TInfoPuerta)pPuerta.GetInfoEspecial()).EstaCerrada())
                ||
                pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTASECTOR && !((TInfoPuertaSector)pPuerta.GetInfoEspecial()).EstaAbierta()
                ))
            {
                m_pPuerta = pPuerta;
                if (pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA)
                {
                    // For a plain door the body faces opposite the door's own angle; for example,
                    // a door at 90 degrees gives 270.
                    m_AngDeseado.SetSuma(TAngulo.c_180_Ang, pPuerta.GetAngulo());
                }
                else
                {
                    TInfoPuertaSector infoPuerta = (TInfoPuertaSector)m_pPuerta.GetInfoEspecial();
                    TVector2 vPosPuerta = default(TVector2);
                    // For a sector door the target is the midpoint of its two initial positions,
                    // and the heading points from the body to that midpoint.
                    vPosPuerta.x = ((infoPuerta.GetPos0Inicial().Posicion.x + infoPuerta.GetPos1Inicial().Posicion.x) * 0.5f);
                    vPosPuerta.y = ((infoPuerta.GetPos0Inicial().Posicion.y + infoPuerta.GetPos1Inicial().Posicion.y) * 0.5f);
                    m_AngDeseado.SetAtan2(vPosPuerta.y - m_pBicho.m_DescPos.Posicion.y, vPosPuerta.x - m_pBicho.m_DescPos.Posicion.x);
                }

                TAngulo anDiferencia = (m_pBicho.GetAngulo().GetDistancia(m_AngDeseado));
                // When more than 1 degree off, the body first turns at full rate; otherwise the
                // breaking state starts at once, chosen by door type.
                if (anDiferencia.EsMayorQue(TAngulo.MakeAnguloGrados(1f)))
                {
                    SetVelGiro(m_VelAngMax);
                    SetEstadoSTIN_ENCARANDO_DERRIBAR_PUERTA();
                }
                else
                {
                    anDiferencia = (m_pBicho.GetAngulo());
                    anDiferencia.Set(m_AngDeseado);
                    if (m_pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA)
                    {
                        SetEstadoSTIN_DERRIBANDO_PUERTA();
                    }
                    else
                    {
                        SetEstadoSTIN_DERRIBANDO_PUERTA_DE_SECTOR();
                    }
                }

                SetEstadoPublico(TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }
    /// <summary>
    /// Walks straight to Pos while dodging vehicles. It needs activity type 0, a positive speed, no
    /// other body blocking Pos, and a nearest-sector search from the body to Pos that stays in the
    /// current sector.
    /// </summary>
    public override void GotoVelEsquiv(TVector3 Pos, float fVel, uint Flags)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            TEstadoEstaticoDinamico estaticoDinamico = new TEstadoEstaticoDinamico();
            estaticoDinamico.Posicion = Pos;
            estaticoDinamico.pSector = m_pBicho.GetSector();
            TSector sectorDestino = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, Pos, m_pBicho.GetSector());
            if (m_uTipoActividad == 0 && fVel > 0f && !OtrosBichosImpidenMoverme(estaticoDinamico) && sectorDestino == m_pBicho.GetSector())
            {
                if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO)
                {
                    m_bCorriendo = false;
                }
                else
                {
                    m_bCorriendo = ((Flags & 1) != 0);
                }

                m_bDeboEsquivarPeatones = ((Flags & 8) == 0);
                if (RegistroEstados[m_uEstado].SecuenciaLibre() || (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_uEstado != 141u))
                {
                    QuitaSecuenciaLibre();
                }

                SetVel(fVel);
                m_TipoFinGotoBuscador = ((m_SubDestinosEsquivarVehiculos.Cuenta() > 1 && !m_UltimoEsquivableEsquivado.EstaVacio()) ? (m_bUltimoEsquivableClockwise ? TFinGotoBusc.FINGOTOBUSC_CLOCKW_ENRUTADO : TFinGotoBusc.FINGOTOBUSC_COUNTERCLOCW_ENRUTADO) : TFinGotoBusc.FINGOTOBUSC_NINGUNO);
                SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15f) : TAngulo.MakeAnguloGrados(8f));
                // The arrival radius, in Dist2VectorXY units, is 4, or 16 when bit 1 is set. It
                // reads the raw flag, not m_bCorriendo, so it still applies while carrying.
                if (Dist2VectorXY(m_pBicho.m_DescPos.Posicion, Pos) > (((Flags & 1) == 0) ? 4f : 16f))
                {
                    m_Destino = Pos;
                    m_UltimoEsquivableEsquivado.Init();
                    VaciaSubDestinosEsquivarVehiculos();
                    m_SubDestinosEsquivarVehiculos.InsPrimero(Pos);
                    if (FindVehiculoEsquivableMasCercano(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion))
                    {
                        if (m_uEstado != 0u)
                        {
                            m_bDerribandoPuerta = false;
                        }

                        m_bGirandoConAnim = false;
                        m_bPreGirandoGotoBuscador = false;
                        m_bGotoVelAcercandose = false;
                        m_bAnimFrenando = false;
                        m_bInercias = true;
                        m_bMovimientoFluido = ((Flags & 2) != 0);
                        m_bPrimerNodoDeRuta = (m_uEstado != 141u);
                        // With animation flag 32 the heading is aimed at the first
                        // sub-destination, which may be a detour point. The same 91-degree rule as
                        // GotoBuscador picks facing first; without the flag, moving starts
                        // directly.
                        if (m_FlagsAnims.IsSet(32u))
                        {
                            TAngulo anHastaDeseado = default(TAngulo);
                            m_Destino = m_SubDestinosEsquivarVehiculos.GetPrimero();
                            m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
                            anHastaDeseado.SetResta(m_AngDeseado, m_pBicho.GetAngulo());
                            if (anHastaDeseado.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(91f))
                                && (((Flags & 4) != 0 && m_bPrimerNodoDeRuta) || !m_bCorriendo))
                            {
                                SetEstadoSTIN_ENCARANDO_GOTOVEL_ESQUIV();
                                SetAnimModoGiro(m_AngDeseado);
                            }
                            else
                            {
                                SetEstadoSTIN_GOTOVEL_ESQUIV();
                            }
                        }
                        else
                        {
                            SetEstadoSTIN_GOTOVEL_ESQUIV();
                        }

                        m_UsaAnim.Confirma();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                    }
                    else
                    {
                        SetEstadoSTIN_FALLADO();
                    }
                }
                else
                {
                    SetEstadoSTIN_PUNTOALCANZADO();
                    DaOrdenPorCumplida();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Combines GotoBuscador with vehicle dodging. It also requires a passable-segment set on the
    /// wall, iTramoPared of -1 or below that set's count, and no other body blocking Pos.
    /// </summary>
    public override void GotoBuscEsquiv(TVector3 Pos, TPared pPared, float fVel, TVector3 pSiguientePunto, uint Flags, int iTramoPared = -1)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            TEstadoEstaticoDinamico estaticoDinamico = new TEstadoEstaticoDinamico();
            estaticoDinamico.Posicion = Pos;
            estaticoDinamico.pSector = m_pBicho.GetSector();
            if (m_uTipoActividad == 0 && pPared != null && pPared.GetOtroSector() != null && fVel > 0f && pPared.pConjuntoTramosPasables != null && (iTramoPared == -1 || pPared.pConjuntoTramosPasables.Cuenta() > iTramoPared) && !OtrosBichosImpidenMoverme(estaticoDinamico))
            {
                SetVelGiro(m_VelAngMax);
                if (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO)
                {
                    m_bCorriendo = false;
                }
                else
                {
                    m_bCorriendo = ((Flags & 1) != 0);
                }

                m_bDeboEsquivarPeatones = ((Flags & 8) == 0);
                if (RegistroEstados[m_uEstado].SecuenciaLibre() || (m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_uEstado != 141u))
                {
                    QuitaSecuenciaLibre();
                }

                if (pPared.pSector == m_pBicho.GetSector())
                {
                    m_pParedARebasar = pPared;
                    // The segment index is kept, so -1 again means any part of the wall.
                    m_iTramoARebasar = iTramoPared;
                    m_UltimoEsquivableEsquivado.Init();
                    VaciaSubDestinosEsquivarVehiculos();
                    m_SubDestinosEsquivarVehiculos.InsPrimero(Pos);
                    if (FindVehiculoEsquivableMasCercano(pPared.pSector, m_pBicho.m_DescPos.Posicion))
                    {
                        // The target becomes the first sub-destination, so the closeness test
                        // below uses the detour point when there is one.
                        m_Destino = m_SubDestinosEsquivarVehiculos.GetPrimero();
                        float fLambda = 0f;
                        if (EstamosMuyCercaDeRebasarParedPorLambda(ref fLambda))
                        {
                            // Only this order marks the wall as crossed before calling
                            // RebasaPared.
                            m_bParedRebasada = true;
                            RebasaPared(fLambda);
                            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                            {
                                m_EstadoEstaticoDinamico.VecVel = m_VecVelocidad;
                                ConfirmaEstaticoDinamicoLineal();
                                SetEstadoSTIN_PUNTOALCANZADO();
                                DaOrdenPorCumplida();
                            }
                            else
                            {
                                SetEstadoSTIN_FALLADO();
                            }

                            return;
                        }

                        SetVel(fVel);
                        SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15f) : TAngulo.MakeAnguloGrados(8f));
                        if (m_SubDestinosEsquivarVehiculos.Cuenta() > 1)
                        {
                            m_TipoFinGotoBuscador = (!m_UltimoEsquivableEsquivado.EstaVacio()) ? (m_bUltimoEsquivableClockwise ? TFinGotoBusc.FINGOTOBUSC_CLOCKW_ENRUTADO : TFinGotoBusc.FINGOTOBUSC_COUNTERCLOCW_ENRUTADO) : TFinGotoBusc.FINGOTOBUSC_NINGUNO;
                        }
                        else
                        {
                            // With no detour, the end type comes directly from the caller's next
                            // point; unlike GotoBuscador, it is not stored in m_DestinoSiguiente.
                            m_TipoFinGotoBuscador = CalculaDireccionSiguienteOrden(pSiguientePunto);
                        }

                        if (m_uEstado != 0u)
                        {
                            m_bDerribandoPuerta = false;
                        }

                        m_bPreGirandoGotoBuscador = false;
                        m_bAnimFrenando = false;
                        m_bGirandoConAnim = false;
                        m_bPrimerTickTrasGiroComienzo = false;
                        m_bInercias = true;
                        m_bMovimientoFluido = ((Flags & 2) != 0);
                        m_bPrimerNodoDeRuta = (m_uEstado != 141u);
                        // This uses the same facing rule as GotoVelEsquiv, aimed at m_Destino,
                        // which is already the first sub-destination.
                        if (m_FlagsAnims.IsSet(32u))
                        {
                            m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
                            TAngulo anHastaDeseado = default(TAngulo);
                            anHastaDeseado.SetResta(m_AngDeseado, m_pBicho.GetAngulo());
                            if (anHastaDeseado.GetDistancia(TAngulo.c_ZeroAng).EsMayorQue(TAngulo.MakeAnguloGrados(91f))
                                && (((Flags & 4) != 0 && m_bPrimerNodoDeRuta) || !m_bCorriendo))
                            {
                                SetEstadoSTIN_ENCARANDO_GOTOBUSC_ESQUIV();
                                SetAnimModoGiro(m_AngDeseado);
                            }
                            else
                            {
                                SetEstadoSTIN_GOTOBUSC_ESQUIV();
                            }
                        }
                        else
                        {
                            SetEstadoSTIN_GOTOBUSC_ESQUIV();
                        }

                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                    }
                    else
                    {
                        SetEstadoSTIN_FALLADO();
                    }
                }
                else
                {
                    SetEstadoSTIN_FALLADO();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Climbs pPared. It needs activity type 0 and a climbable wall that has a twin; any other wall
    /// fails.
    /// </summary>
    public override void Escala(TPared pPared)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            m_bSubidaAutomatica = false;
            if (m_uTipoActividad == 0 && pPared != null && pPared.EsEscalable() && pPared.GetGemela() != null)
            {

                m_pEscala = null;
                // A wall marked as downward is swapped for its twin, so m_pPared is never a
                // downward wall.
                if (!pPared.EsParedBajada())
                {
                    m_pPared = pPared;
                }
                else
                {
                    m_pPared = pPared.GetGemela();
                }

                // The climb counts as toward a fence when the sector beyond the wall is not
                // walkable.
                m_bEscalandoHaciaValla = !m_pPared.GetOtroSector().EsTransitable();
                TAngulo anEscalada = default(TAngulo);
                // The body is going up when the far sector's centroid is farther from it in height
                // than its own sector's centroid. For example, own centroid z 0, far centroid z 3
                // and body z 0.1 give 2.9 against 0.1, so it climbs up.
                m_bSubiendo = Unity.Mathematics.math.abs(m_pPared.pOtroSector.GetCentroide().z - m_pBicho.m_DescPos.Posicion.z) > Unity.Mathematics.math.abs(m_pPared.pSector.GetCentroide().z - m_pBicho.m_DescPos.Posicion.z);
                // The climb heading is atan2(-x, y) of the wall vector, which is the wall
                // direction turned 90 degrees clockwise; a wall vector (1, 0) gives -90 degrees.
                anEscalada.SetAtan2(0f - m_pPared.VecPared.x, 0f - (0f - m_pPared.VecPared.y));
                // Horizontal velocity is zeroed so no drift carries into the climb.
                SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                SetVelGiro(m_VelAngMax);
                TAngulo anDiferencia = (m_pBicho.GetAngulo());
                anDiferencia = (anDiferencia.GetDistancia(anEscalada));
                // When more than 1 degree off, the body turns at full rate first; otherwise it is
                // placed at the climb start and the position confirmed.
                if (anDiferencia.EsMayorQue(TAngulo.MakeAnguloGrados(1f)))
                {
                    m_AngDeseado.CopyFrom(anEscalada);
                    SetEstadoSTIN_ENCARANDO_ESCALAR();
                    SetEstadoPublico(TEstado.ST_EJECUTANDO);
                }
                else
                {
                    anDiferencia = (m_pBicho.GetAngulo());
                    anDiferencia.Set(anEscalada);
                    PonEnPosicionInicioEscalada(m_bSubiendo);
                    ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
                    if (!m_bSubiendo)
                    {
                        SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR();
                        // m_pEscala was cleared at the start of this call, so the count of bodies
                        // going down rises only if it has been set again since then.
                        if (m_pEscala != null)
                        {
                            ((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosBajando();
                        }

                        SetEstadoPublico(TEstado.ST_EJECUTANDO);
                    }
                    else
                    {
                        // The upward branch sets no public state here, unlike the downward branch.
                        SetEstadoSTIN_INCORPORANDOSE_ESCALAR();
                    }
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }
}
