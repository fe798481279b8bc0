/*
 * Order handlers that start, redirect and end a climb on an escala object (activity 3) or a gancho
 * object (activity 4) for the pedestrian motor. Every handler does nothing while m_bPalmando is
 * set and first clears m_bOrdenActualFallara. Start orders need activity 0 and only prepare the
 * climb: they store direction, target heading, destination, per-frame step and parabola, then
 * enter an ENCARANDO state. Redirect and stop orders branch on m_uEstado and share m_bSubiendo,
 * m_Destino.z and m_fTopEscalada. Each time direction or stopped status changes, they move the
 * climber between the info object's up, down and stopped counters with a paired Dec/Inc so those
 * totals stay in step.
 */
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Starts a climb on pEscala. It needs no current activity, one of the three escala kinds, and
    /// for the rollable and sabana kinds PuedeSerUsada. Any failed check sets STIN_FALLADO. A
    /// wall-based climb also fails without a wall and its twin.
    /// </summary>
    public override void Escala(CBicho pEscala, bool bSubidaAutomatica = false, float fVel = -1)
    {
        // While m_bPalmando is set the order is dropped outright: no field changes and no failure
        // state.
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            // Null when pEscala is null, so the guard below stops at pInfoEscala != null before
            // any pEscala member is read.
            TInfoEscala pInfoEscala = pEscala != null ? (TInfoEscala)pEscala.GetInfoEspecial() : null;
            TAngulo AngDeseado = new TAngulo();
            bool bSinEncararse;
            TVector2 VecDeseado = new TVector2();
            TVector2 VecNormal = new TVector2();
            // The last clause only restricts the rollable and sabana kinds: a plain TPB_ESCALA
            // passes without PuedeSerUsada, while the other two need it to return true.
            if (m_uTipoActividad == 0u && pInfoEscala != null && (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA || pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA) && (pEscala.GetTipoBicho() != TipoBicho.TPB_ESCALA_ENROLLABLE && pEscala.GetTipoBicho() != TipoBicho.TPB_ESCALA_SABANA || pInfoEscala.PuedeSerUsada()))
            {
                // -1 is the sentinel for the default speed; any other value, 0 included, is kept.
                // Example: fVel -1 gives 2, fVel 3.5 gives 3.5.
                m_fVelEscalada = fVel == -1.0 ? 2f : fVel;
                m_bSubidaAutomatica = bSubidaAutomatica;
                m_pEscala = pEscala;
                pInfoEscala = (TInfoEscala)pEscala.GetInfoEspecial();
                m_bEscalandoHaciaValla = false;
                // Window-deployed escalas are always climbed upward and use no wall, which is why
                // m_pPared is null and every later wall step is skipped for them.
                if (pInfoEscala.EstaDesplegadaDesdeVentana())
                {
                    m_bSubiendo = true;
                    m_pPared = null;
                }
                else
                {
                    // Direction is chosen by distance in z: going up when the high sector's
                    // centroid is farther from the body than the low sector's. Example: body z 0,
                    // low centroid z 10, high centroid z 300 gives 300 > 10, so m_bSubiendo is
                    // true.
                    m_bSubiendo = math.abs(pInfoEscala.GetSectorAlto().GetCentroide().z - m_pBicho.m_DescPos.Posicion.z) > math.abs(pInfoEscala.GetSectorBajo(true).GetCentroide().z - m_pBicho.m_DescPos.Posicion.z);
                    m_pPared = pInfoEscala.GetParedSubida();
                }
                // Returns early when the wall or its twin is missing. By then m_pEscala, speed and
                // direction are already stored, but no heading, velocity or destination has been
                // touched.
                if (!pInfoEscala.EstaDesplegadaDesdeVentana() && (m_pPared == null || m_pPared.GetGemela() == null))
                {
                    SetEstadoSTIN_FALLADO();
                    return;
                }
                if (pInfoEscala.EstaDesplegadaDesdeVentana())
                {
                    // The target heading is the escala's own angle turned 180 degrees.
                    AngDeseado.SetSuma(m_pEscala.GetAngulo(), TAngulo.c_180_Ang);
                    TAngulo Dif = m_pBicho.GetAngulo().GetDistancia(AngDeseado);
                    // True when the current heading is already within 1 degree of the target. In
                    // that case no turning is needed and the heading can be snapped below.
                    bSinEncararse = !Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                }
                else
                {
                    // Both formulas use the wall vector with both components negated relative to
                    // each other, (x, -y) versus (-x, y). The two headings therefore differ by 180
                    // degrees, and a descent over a fence faces the opposite side of the wall from
                    // every other case.
                    if (!m_bSubiendo && pInfoEscala.EstaDesplegadaSobreValla())
                    {
                        AngDeseado.SetAtan2(m_pPared.VecPared.x, -m_pPared.VecPared.y);
                    }
                    else
                    {
                        // -(0f - y) is just +y.
                        AngDeseado.SetAtan2(-m_pPared.VecPared.x, -(0f - m_pPared.VecPared.y));
                    }
                    TAngulo Dif = m_pBicho.GetAngulo().GetDistancia(AngDeseado);
                    bSinEncararse = !Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                    // The body is placed at its start point right away only when it already faces
                    // the target and the escala is not automatic. Otherwise the fence case below
                    // may move it to the top instead.
                    if (bSinEncararse && !pInfoEscala.EsAutomatica())
                    {
                        // m_bSubiendo tells PonEnPosicionInicioEscalada which end of the climb to
                        // start from.
                        PonEnPosicionInicioEscalada(m_bSubiendo);
                    }
                    else if (pInfoEscala.EstaDesplegadaSobreValla())
                    {
                        if (m_bSubiendo && pInfoEscala.EsAutomatica())
                        {
                            // For an automatic climb over a fence, the top of the climb is 67.82
                            // below the high point. Example: GetPuntoAlto z 400 gives
                            // m_fTopEscalada 332.18.
                            m_fTopEscalada = pInfoEscala.GetPuntoAlto().z - 67.82f;
                        }
                        else
                        {
                            // A descent on a plain deployable escala (not sabana, not submarine,
                            // not automatic) fixes the same top.
                            if (!m_bSubiendo && !pInfoEscala.EsSabana() && !pInfoEscala.EsDeSubmarino() && pInfoEscala.EsDesplegable() && !pInfoEscala.EsAutomatica())
                            {
                                m_fTopEscalada = pInfoEscala.GetPuntoAlto().z - 67.82f;
                            }
                            // In every case of this else branch the body's static-dynamic position
                            // moves to the high point, so the climb starts from there.
                            m_EstadoEstaticoDinamico.Posicion = pInfoEscala.GetPuntoAlto();
                            // The sector is looked up again for the new position so Posicion and
                            // pSector agree.
                            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(m_EstadoEstaticoDinamico.Posicion);
                        }
                    }
                }
                // Horizontal velocity is cleared and turning speed is set to its maximum before
                // the facing phase.
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                SetVelGiro(m_VelAngMax);
                if (!pInfoEscala.EstaDesplegadaDesdeVentana())
                {
                    // This is the distance from the body to the wall segment, plus 12. The call
                    // also fills VecNormal, which the destination offset uses below. Example: a
                    // body 30 from the wall gives 42.
                    float fDistAEstaPared = UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(pInfoEscala.GetParedSubida().GetCoordFinal(), pInfoEscala.GetParedSubida().GetCoordInicial(), m_pBicho.m_DescPos.Posicion, ref VecNormal) + 12f;
                    // (yi - yf, xf - xi) is the wall direction rotated 90 degrees. It is
                    // normalized and then scaled to fDistAEstaPared. Example: a wall from (0,0) to
                    // (10,0) gives (0,10), then (0,1), then (0,42) for a distance of 42.
                    VecDeseado.x = pInfoEscala.GetParedSubida().GetCoordInicial().y - pInfoEscala.GetParedSubida().GetCoordFinal().y;
                    VecDeseado.y = pInfoEscala.GetParedSubida().GetCoordFinal().x - pInfoEscala.GetParedSubida().GetCoordInicial().x;
                    GlobalMembers.NormalizeVector(ref VecDeseado);
                    GlobalMembers.ScaleVector(ref VecDeseado, VecDeseado, fDistAEstaPared);
                    // The end-of-animation heading is that displacement turned 180 degrees.
                    m_AngDeseadoFinAnim.SetFromVector(VecDeseado.x, VecDeseado.y);
                    m_AngDeseadoFinAnim.SetSuma(m_AngDeseadoFinAnim, TAngulo.c_180_Ang);
                    // m_Destino is filled from the wall, VecNormal and an offset of 12.
                    DefsMotores.SeparaParedSinSalirseDelSector(pInfoEscala.GetParedSubida(), VecNormal, 12f, ref m_Destino);
                    // The frame count at animation mark 225 divides the displacement into equal
                    // per-frame steps. Example: (0,42) over 14 frames gives a step of (0,3).
                    uint dwFrames = m_pBicho.Anim_GetFrameMarcaTiempo(225u);
                    GlobalMembers.ScaleVector(ref m_PasoPrecalculado, VecDeseado, 1f / dwFrames);
                    // The current z is kept as the base height of the arc.
                    m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;
                    // The arc coefficients come from the horizontal distance, a height of -(67.82
                    // / 4) = -16.955 and 35.99. They are written to m_fAParabola and m_fBParabola.
                    CalculaParabola(fDistAEstaPared, (0f - (math.abs(-67.82f) / 4f)), 35.99f, ref m_fAParabola, ref m_fBParabola);
                }
                // The heading snaps at once when facing is disabled or already within 1 degree.
                // Angular velocity is zeroed so no leftover turn carries on.
                if (!m_bEncararEscalas || bSinEncararse)
                {
                    m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
                    m_EstadoEstaticoDinamico.Ang.Set(AngDeseado);
                    ConfirmaEstaticoDinamicoAngular();
                }
                // The target is stored whether or not it was snapped, so the ENCARANDO_ESCALAR
                // state always has a heading.
                m_AngDeseado.CopyFrom(AngDeseado);
                // The internal state is set before the public one, which reports the order as
                // running.
                SetEstadoSTIN_ENCARANDO_ESCALAR();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Starts a climb from an access object. Its info is read as TInfoAccesoEscala to find the
    /// linked escala, that escala's wall, and whether it hooks on from below. Unlike Escala, the
    /// body is first moved to the access object's position and sector, and no wall or PuedeSerUsada
    /// test is made.
    /// </summary>
    public override void EscalaDesdeAcceso(CBicho pAccesoEscala, float fVel = -1)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            // The same rollable and sabana kinds accepted by Escala are accepted here, beside
            // TPB_ACCESOESCALA, and their info is still read as TInfoAccesoEscala.
            if (m_uTipoActividad == 0u && pAccesoEscala != null && (pAccesoEscala.GetTipoBicho() == TipoBicho.TPB_ACCESOESCALA || pAccesoEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || pAccesoEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
            {
                TInfoAccesoEscala pInfoAccesoEscala = (TInfoAccesoEscala)pAccesoEscala.GetInfoEspecial();
                m_fVelEscalada = fVel == -1.0 ? 2f : fVel;
                m_pEscala = pInfoAccesoEscala.GetEscala();
                m_pPared = ((TInfoEscala)m_pEscala.GetInfoEspecial()).GetParedSubida();
                // Hooking on from below means going up.
                m_bSubiendo = pInfoAccesoEscala.SeEnganchaPorAbajo();
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                m_EstadoEstaticoDinamico.Posicion = pAccesoEscala.m_DescPos.Posicion;
                m_EstadoEstaticoDinamico.pSector = pAccesoEscala.GetSector();
                // This runs after the position and sector writes above. The angular counterpart is
                // called separately below.
                ConfirmaEstaticoDinamicoLineal();
                SetVelGiro(m_VelAngMax);
                TAngulo Aux = m_pBicho.GetAngulo();
                TAngulo Dif = Aux.GetDistancia(pInfoAccesoEscala.GetAngulo());
                // The same 1 degree tolerance as in Escala.
                bool bSinEncararse = !Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                // A turning phase happens only when facing is enabled and the heading is off by
                // more than 1 degree. Otherwise the body snaps to the access angle and goes
                // straight into an incorporation state.
                if (!bSinEncararse && m_bEncararEscalas)
                {
                    m_AngDeseado.CopyFrom(pInfoAccesoEscala.GetAngulo());
                    SetEstadoSTIN_ENCARANDO_ACCESO_ESCALA();
                }
                else
                {
                    if (!m_bEncararEscalas || bSinEncararse)
                    {
                        m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
                        // Snaps to the access angle, the same angle used in the facing branch.
                        m_EstadoEstaticoDinamico.Ang.Set(pInfoAccesoEscala.GetAngulo());
                        ConfirmaEstaticoDinamicoAngular();
                    }
                    Aux = m_pBicho.GetAngulo();
                    Aux.Set(pInfoAccesoEscala.GetAngulo());
                    // A swimming body takes the same incorporation state and up counter as a
                    // climber going up, whatever m_bSubiendo holds. Only a non-swimming descent
                    // uses the DESENCARAMANDOSE state and the down counter.
                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                    {
                        SetEstadoSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();
                        // The counter lives on the escala's info, so it is skipped when no escala
                        // is linked.
                        if (m_pEscala != null)
                        {
                            ((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosSubiendo();
                        }
                    }
                    else if (m_bSubiendo)
                    {
                        SetEstadoSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();
                        if (m_pEscala != null)
                        {
                            ((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosSubiendo();
                        }
                    }
                    else
                    {
                        SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();
                        if (m_pEscala != null)
                        {
                            ((TInfoEscala)m_pEscala.GetInfoEspecial()).IncNumBichosBajando();
                        }
                    }
                }
                // The public state is set to running in both the turning and the incorporating
                // path.
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Redirects an escala climb (activity 3) upward. In the peek climb it only retargets the full
    /// top. In a moving climb it turns a descent around. A stopped or failed climb restarts moving
    /// up. Other activities or states change nothing here and set no failure state.
    /// </summary>
    public override void Sube()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            // This runs before the activity check, so the current state is interrupted even when
            // the order then does nothing else.
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (m_uTipoActividad == 3u)
            {
                EstadosMotorPeaton uEstado = (EstadosMotorPeaton)m_uEstado;
                switch (uEstado)
                {
                    // Already rising toward the peek point: only the target z changes to the full
                    // top, and the public state returns to running.
                    case EstadosMotorPeaton.STIN_ESCALANDO_PARA_ASOMARSE:
                        {
                            SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                            TInfoEscala infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                            m_Destino.z = m_fTopEscalada;
                            break;
                        }
                    case EstadosMotorPeaton.STIN_ESCALANDO:
                        {
                            // A climber already going up needs no change.
                            if (!m_bSubiendo)
                            {
                                TInfoEscala infoEscala = null;
                                if (m_pEscala != null)
                                {
                                    infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                                }
                                // Animation flag bit 256 selects the newer modes: sabana escalas
                                // use the gancho climb-up mode, others the plain one. Without the
                                // bit the mode is left as it was, unlike the stopped case, which
                                // falls back to MA_ESCALANDO_ANTIGUO.
                                if (m_FlagsAnims.IsSet(256u))
                                {
                                    if (infoEscala.EsSabana())
                                    {
                                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                                    }
                                    else
                                    {
                                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR);
                                    }
                                }
                                // Automatic and submarine escalas recompute the top as the high
                                // point minus 67.82, the same offset used in Escala. Other kinds
                                // keep the top already stored.
                                if (infoEscala.EsAutomatica() || infoEscala.EsDeSubmarino())
                                {
                                    m_fTopEscalada = infoEscala.GetPuntoAlto().z + -67.82f;
                                }
                                m_Destino.z = m_fTopEscalada;
                                m_bSubiendo = true;
                                // One climber moves from the down counter to the up counter,
                                // matching the new direction.
                                if (m_pEscala != null)
                                {
                                    infoEscala.DecNumBichosBajando();
                                    infoEscala.IncNumBichosSubiendo();
                                }
                            }
                            break;
                        }
                    // Stopped and failed states share this restart: both leave the stopped counter
                    // for the up counter and return to the moving climb state.
                    case EstadosMotorPeaton.STIN_ESCALANDO_DETENIDO:
                    case EstadosMotorPeaton.STIN_FALLADO:
                        {
                            TInfoEscala infoEscala = null;
                            if (m_pEscala != null)
                            {
                                infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                            }
                            m_bSubiendo = true;
                            if (m_FlagsAnims.IsSet(256u))
                            {
                                if (infoEscala.EsSabana())
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                                }
                                else
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR);
                                }
                            }
                            else
                            {
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
                            }
                            // The state returns to the moving climb. The counters, public state
                            // and target top follow.
                            SetEstadoSTIN_ESCALANDO();
                            if (infoEscala != null)
                            {
                                infoEscala.DecNumBichosParados();
                                infoEscala.IncNumBichosSubiendo();
                            }
                            SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                            m_Destino.z = m_fTopEscalada;
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of Sube for a downward redirect in activity 3. The bottom target depends on the
    /// escala kind: sabana and submarine escalas stop at fAlturaSabana, others at the floor height
    /// the body's sector gives at m_Destino. Other activities or states change nothing.
    /// </summary>
    public override void Baja()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            TInfoEscala infoEscala = null;
            // As in Sube, the interrupt happens before the activity check.
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (m_uTipoActividad == 3u)
            {
                EstadosMotorPeaton uEstado = (EstadosMotorPeaton)m_uEstado;
                switch (uEstado)
                {
                    // From the peek climb, Baja switches back to the moving climb state. Sube
                    // instead leaves the peek state in place.
                    case EstadosMotorPeaton.STIN_ESCALANDO_PARA_ASOMARSE:
                        {
                            if (m_pEscala != null)
                            {
                                infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                            }
                            if (m_FlagsAnims.IsSet(256u))
                            {
                                if (infoEscala != null && infoEscala.EsSabana())
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
                                }
                                else
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
                                }
                            }
                            // Sabana and submarine escalas end at their own fAlturaSabana height
                            // instead of the sector floor.
                            if (infoEscala != null && (infoEscala.EsSabana() || infoEscala.EsDeSubmarino()))
                            {
                                m_Destino.z = infoEscala.fAlturaSabana;
                            }
                            else
                            {
                                // GetAltura is asked at m_Destino's x and y, so the descent ends
                                // at the floor height there.
                                m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                            }
                            m_bSubiendo = false;
                            SetEstadoSTIN_ESCALANDO();
                            if (m_pEscala != null)
                            {
                                // A peek climb counts as ascending, so the climber moves from the
                                // up counter to the down counter.
                                infoEscala.DecNumBichosSubiendo();
                                infoEscala.IncNumBichosBajando();
                            }
                            break;
                        }
                    case EstadosMotorPeaton.STIN_ESCALANDO:
                        {
                            // Only a climber going up is turned around; a descent is already what
                            // was asked.
                            if (m_bSubiendo)
                            {
                                if (m_pEscala != null)
                                {
                                    infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                                }
                                if (m_FlagsAnims.IsSet(256u))
                                {
                                    if (infoEscala.EsSabana())
                                    {
                                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
                                    }
                                    else
                                    {
                                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
                                    }
                                }
                                if (infoEscala != null && (infoEscala.EsSabana() || infoEscala.EsDeSubmarino()))
                                {
                                    m_Destino.z = infoEscala.fAlturaSabana;
                                }
                                else
                                {
                                    m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                                }
                                m_bSubiendo = false;
                                if (m_pEscala != null)
                                {
                                    infoEscala.DecNumBichosSubiendo();
                                    infoEscala.IncNumBichosBajando();
                                }
                            }
                            break;
                        }
                    // Stopped and failed states restart downward, moving from the stopped counter
                    // to the down counter. Without flag bit 256 they use MA_ESCALANDO_ANTIGUO.
                    case EstadosMotorPeaton.STIN_ESCALANDO_DETENIDO:
                    case EstadosMotorPeaton.STIN_FALLADO:
                        {
                            TInfoEscala infoEscalaDetenida = null;
                            infoEscalaDetenida = ((m_pEscala == null) ? null : ((TInfoEscala)m_pEscala.GetInfoEspecial()));
                            m_bSubiendo = false;
                            if (m_FlagsAnims.IsSet(256u))
                            {
                                if (infoEscalaDetenida != null && infoEscalaDetenida.EsSabana())
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
                                }
                                else
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_BAJAR);
                                }
                            }
                            else
                            {
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
                            }
                            SetEstadoSTIN_ESCALANDO();
                            if (infoEscalaDetenida != null)
                            {
                                infoEscalaDetenida.DecNumBichosParados();
                                infoEscalaDetenida.IncNumBichosBajando();
                            }
                            SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                            // The same bottom rule as the other two cases: fAlturaSabana for
                            // sabana or submarine escalas, else the sector floor at m_Destino.
                            if (infoEscalaDetenida != null && (infoEscalaDetenida.EsSabana() || infoEscalaDetenida.EsDeSubmarino()))
                            {
                                m_Destino.z = infoEscalaDetenida.fAlturaSabana;
                            }
                            else
                            {
                                m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Lets go of the escala. This is valid only in activity 3 with internal state code 50, 51, 52
    /// or 143; any other activity or state fails. Vertical and horizontal speed are zeroed, the
    /// climber leaves whichever counter matches the state, and the motor enters the falling state.
    /// </summary>
    public override void DejaDeEscalar()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if (m_uTipoActividad == 3u && (m_uEstado == 50u || m_uEstado == 51u || m_uEstado == 52u || m_uEstado == 143u))
            {
                m_fVelZ = 0f;
                m_VecVelocidad.x = 0f;
                m_VecVelocidad.y = 0f;
                if (m_pEscala != null)
                {
                    TInfoEscala infoEscala = (TInfoEscala)m_pEscala.GetInfoEspecial();
                    // State 143 releases the stopped counter only for sabana or submarine escalas;
                    // for other kinds in 143 no counter changes. States 50 and 51 release the
                    // counter for the current direction, and state 52 releases the stopped
                    // counter.
                    if (m_uEstado == 143u && (infoEscala.EsSabana() || infoEscala.EsDeSubmarino()))
                    {
                        infoEscala.DecNumBichosParados();
                    }
                    else if (m_uEstado == 50u || m_uEstado == 51u)
                    {
                        if (m_bSubiendo)
                        {
                            infoEscala.DecNumBichosSubiendo();
                        }
                        else
                        {
                            infoEscala.DecNumBichosBajando();
                        }
                    }
                    else if (m_uEstado == 52u)
                    {
                        infoEscala.DecNumBichosParados();
                    }
                    // The free sequence 581 is started only when an escala is linked.
                    PonSecuenciaLibre(581u);
                }
                // Every accepted call ends in falling with sumergirse enabled, whether or not an
                // escala is linked.
                SetSumergirse(true);
                SetEstadoSTIN_CAYENDO();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Sends the climber up to a peek point. This is allowed in activity 3 when the escala reports
    /// SubeAOtroEscenario or EstaDesplegadaDesdeVentana, or in activity 4 when the gancho hangs
    /// from a window; anything else fails. Escala states target a peek height, while gancho states
    /// target m_fTopEscalada. States outside the switch change nothing.
    /// </summary>
    public override void SubeParaAsomarte()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            // Either info may be null. The activity test below decides which one the chosen branch
            // relies on.
            TInfoEscala pInfoEscala = ((m_pEscala != null) ? ((TInfoEscala)m_pEscala.GetInfoEspecial()) : null);
            TInfoGancho pInfoGancho = ((m_pGancho != null) ? ((TInfoGancho)m_pGancho.GetInfoEspecial()) : null);
            if ((m_uTipoActividad == 3u && pInfoEscala != null && (pInfoEscala.SubeAOtroEscenario() || pInfoEscala.EstaDesplegadaDesdeVentana())) || (m_uTipoActividad == 4u && pInfoGancho != null && pInfoGancho.EstaColgadoAVentana()))
            {
                switch ((EstadosMotorPeaton)m_uEstado)
                {
                    case EstadosMotorPeaton.STIN_ESCALANDO:
                        // A descending climber is turned around first, moving from the down
                        // counter to the up counter.
                        if (!m_bSubiendo)
                        {
                            if (m_FlagsAnims.IsSet(256u))
                            {
                                if (pInfoEscala.EsSabana())
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                                }
                                else
                                {
                                    m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR);
                                }
                            }
                            m_bSubiendo = true;
                            if (pInfoEscala != null)
                            {
                                pInfoEscala.DecNumBichosBajando();
                                pInfoEscala.IncNumBichosSubiendo();
                            }
                        }
                        if (pInfoEscala != null)
                        {
                            // Window-deployed escalas peek 50 below GetPosAlto; other escalas use
                            // the z of GetPuntoParaAsomarseAlEscenarioDeArriba. Example:
                            // GetPosAlto z 500 gives a target of 450.
                            if (pInfoEscala.EstaDesplegadaDesdeVentana())
                            {
                                m_Destino.z = pInfoEscala.GetPosAlto().z - 50f;
                            }
                            else
                            {
                                m_Destino.z = pInfoEscala.GetPuntoParaAsomarseAlEscenarioDeArriba().z;
                            }
                        }
                        // Entering this state is what Sube and Baja later match as
                        // STIN_ESCALANDO_PARA_ASOMARSE.
                        SetEstadoSTIN_ESCALANDO_PARA_ASOMARSE();
                        break;
                    // A stopped escala climb restarts upward into the peek state, moving from the
                    // stopped counter to the up counter. It applies the same animation fallback as
                    // in Sube.
                    case EstadosMotorPeaton.STIN_ESCALANDO_DETENIDO:
                        m_bSubiendo = true;
                        if (m_FlagsAnims.IsSet(256u))
                        {
                            if (pInfoEscala.EsSabana())
                            {
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                            }
                            else
                            {
                                m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_SUBIR);
                            }
                        }
                        else
                        {
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_ANTIGUO);
                        }
                        SetEstadoSTIN_ESCALANDO_PARA_ASOMARSE();
                        if (pInfoEscala != null)
                        {
                            pInfoEscala.DecNumBichosParados();
                            pInfoEscala.IncNumBichosSubiendo();
                        }
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        if (pInfoEscala != null)
                        {
                            if (pInfoEscala.EstaDesplegadaDesdeVentana())
                            {
                                m_Destino.z = pInfoEscala.GetPosAlto().z - 50f;
                            }
                            else
                            {
                                m_Destino.z = pInfoEscala.GetPuntoParaAsomarseAlEscenarioDeArriba().z;
                            }
                        }
                        break;
                    // The gancho peek climb targets the full m_fTopEscalada with the gancho
                    // climb-up mode.
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO:
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                        m_Destino.z = m_fTopEscalada;
                        SetEstadoSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        // The counters move only if the climber was descending. m_bSubiendo is
                        // read here before it is forced true below; setting it first would skip
                        // the move.
                        if (m_pGancho != null && !m_bSubiendo)
                        {
                            pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                            pInfoGancho.DecNumBichosBajando();
                            pInfoGancho.IncNumBichosSubiendo();
                        }
                        m_bSubiendo = true;
                        break;
                    // A stopped gancho climb restarts upward into the peek state, moving from the
                    // stopped counter to the up counter.
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO_DETENIDO:
                        m_bSubiendo = true;
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                        SetEstadoSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE();
                        if (m_pGancho != null)
                        {
                            pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                            pInfoGancho.DecNumBichosParados();
                            pInfoGancho.IncNumBichosSubiendo();
                        }
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        m_Destino.z = m_fTopEscalada;
                        break;
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Starts a climb on a gancho with the same setup as Escala. Differences: there is no speed
    /// parameter and no start-position or fence-top handling. The destination z is fixed 67.82
    /// below the current z, animation mark 246 sets the step count, and the heading is never
    /// snapped, so the body always goes through the ENCARANDO_ESCALAR_GANCHO state.
    /// </summary>
    public override void EscalaGancho(CBicho pGancho, bool bSubidaAutomatica = false)
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            TInfoGancho pInfoGancho = ((pGancho != null) ? ((TInfoGancho)pGancho.GetInfoEspecial()) : null);
            TAngulo AngDeseado = new TAngulo();
            TVector2 VecDeseado = new TVector2();
            TVector2 VecNormal = new TVector2();
            // pInfoGancho is null when pGancho is null, and it is tested first, so a null pGancho
            // fails before any member call.
            if (pInfoGancho != null && pGancho.GetTipoBicho() == TipoBicho.TPB_GANCHO && m_uTipoActividad == 0u && pInfoGancho.PuedeSerUsado())
            {
                m_bSubidaAutomatica = bSubidaAutomatica;
                m_pGancho = pGancho;
                pInfoGancho = (TInfoGancho)pGancho.GetInfoEspecial();
                m_bEscalandoHaciaValla = false;
                if (pInfoGancho.EstaColgadoAVentana())
                {
                    m_bSubiendo = true;
                    m_pPared = null;
                }
                else
                {
                    // Direction is picked the same way as in Escala: going up when the high
                    // sector's centroid is farther in z than the low one's.
                    m_bSubiendo = math.abs(pInfoGancho.GetSectorAlto().GetCentroide().z - m_pBicho.m_DescPos.Posicion.z) > math.abs(pInfoGancho.GetSectorBajo().GetCentroide().z - m_pBicho.m_DescPos.Posicion.z);
                    m_pPared = pInfoGancho.GetParedSubida();
                }
                // A gancho not hung from a window needs a wall with a twin, or the order fails
                // here.
                if (!pInfoGancho.EstaColgadoAVentana() && (m_pPared == null || m_pPared.GetGemela() == null))
                {
                    SetEstadoSTIN_FALLADO();
                    return;
                }
                if (pInfoGancho.EstaColgadoAVentana())
                {
                    AngDeseado.SetSuma(m_pGancho.GetAngulo(), TAngulo.c_180_Ang);
                    TAngulo Dif = m_pBicho.GetAngulo().GetDistancia(AngDeseado);
                    _ = Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                }
                else
                {
                    // As in Escala, the two headings differ by 180 degrees. The descent to a
                    // valla-hung gancho faces the other side of the wall.
                    if (!m_bSubiendo && pInfoGancho.EstaColgadoAValla())
                    {
                        AngDeseado.SetAtan2(m_pPared.VecPared.x, -m_pPared.VecPared.y);
                    }
                    else
                    {
                        AngDeseado.SetAtan2(-m_pPared.VecPared.x, -(0f - m_pPared.VecPared.y));
                    }
                    TAngulo Dif = m_pBicho.GetAngulo().GetDistancia(AngDeseado);
                    _ = Dif.EsMayorQue(TAngulo.MakeAnguloGrados(1f));
                }
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                SetVelGiro(m_VelAngMax);
                if (!pInfoGancho.EstaColgadoAVentana())
                {
                    // Same wall geometry as Escala: the distance plus 12, and a normal scaled to
                    // that distance.
                    float fDistAEstaPared = UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(pInfoGancho.GetParedSubida().GetCoordFinal(), pInfoGancho.GetParedSubida().GetCoordInicial(), m_pBicho.m_DescPos.Posicion, ref VecNormal) + 12f;
                    VecDeseado.x = pInfoGancho.GetParedSubida().GetCoordInicial().y - pInfoGancho.GetParedSubida().GetCoordFinal().y;
                    VecDeseado.y = pInfoGancho.GetParedSubida().GetCoordFinal().x - pInfoGancho.GetParedSubida().GetCoordInicial().x;
                    GlobalMembers.NormalizeVector(ref VecDeseado);
                    GlobalMembers.ScaleVector(ref VecDeseado, VecDeseado, fDistAEstaPared);
                    m_AngDeseadoFinAnim.SetFromVector(VecDeseado.x, VecDeseado.y);
                    m_AngDeseadoFinAnim.SetSuma(m_AngDeseadoFinAnim, TAngulo.c_180_Ang);
                    DefsMotores.SeparaParedSinSalirseDelSector(pInfoGancho.GetParedSubida(), VecNormal, 12f, ref m_Destino);
                    // This is written after SeparaParedSinSalirseDelSector fills m_Destino, so
                    // this z is the one kept. Example: a body at z 200 gives 132.18.
                    m_Destino.z = m_pBicho.m_DescPos.Posicion.z + -67.82f;
                    // Animation mark 246 sets the number of frames the displacement is split over.
                    uint dwFrames = m_pBicho.Anim_GetFrameMarcaTiempo(246u);
                    GlobalMembers.ScaleVector(ref m_PasoPrecalculado, VecDeseado, 1f / dwFrames);
                    m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;
                    CalculaParabola(fDistAEstaPared, (0f - (math.abs(-67.82f) / 4f)), 35.99f, ref m_fAParabola, ref m_fBParabola);
                }
                // The target heading is kept for the facing state, which is entered
                // unconditionally.
                m_AngDeseado.CopyFrom(AngDeseado);
                SetEstadoSTIN_ENCARANDO_ESCALAR_GANCHO();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    /// <summary>
    /// Gancho counterpart of Sube for activity 4. It turns a descending gancho climb upward, or
    /// restarts a stopped one upward, with target z m_fTopEscalada. It interrupts the current state
    /// first; other activities or states are left unchanged.
    /// </summary>
    public override void SubePorGancho()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (m_uTipoActividad == 4u)
            {
                switch ((EstadosMotorPeaton)m_uEstado)
                {
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO:
                        // Only a descent is turned around. The counters move from down to up when
                        // a gancho is linked.
                        if (!m_bSubiendo)
                        {
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                            m_Destino.z = m_fTopEscalada;
                            m_bSubiendo = true;
                            if (m_pGancho != null)
                            {
                                TInfoGancho infoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                                infoGancho.DecNumBichosBajando();
                                infoGancho.IncNumBichosSubiendo();
                            }
                        }
                        break;
                    // A stopped gancho climb returns to the moving gancho state, moving from the
                    // stopped counter to the up counter.
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO_DETENIDO:
                        m_bSubiendo = true;
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_SUBIR);
                        SetEstadoSTIN_ESCALANDO_GANCHO();
                        if (m_pGancho != null)
                        {
                            TInfoGancho infoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                            infoGancho.DecNumBichosParados();
                            infoGancho.IncNumBichosSubiendo();
                        }
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        m_Destino.z = m_fTopEscalada;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Gancho counterpart of Baja. The bottom is window-relative when the gancho has a window whose
    /// info exists and fAltura is at least 314. In every other case it is the sector floor height
    /// at m_Destino.
    /// </summary>
    public override void BajaPorGancho()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            TInfoGancho pInfoGancho = null;
            TInfoVentana pInfoVentana = null;
            m_pBicho.GetMotor().InterrumpeEstadoActual();
            if (m_uTipoActividad == 4u)
            {
                EstadosMotorPeaton uEstado = (EstadosMotorPeaton)m_uEstado;
                switch (uEstado)
                {
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO:
                        if (m_bSubiendo)
                        {
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
                            if (m_pGancho != null)
                            {
                                pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                                pInfoVentana = ((pInfoGancho == null || pInfoGancho.pVentana == null) ? null : ((TInfoVentana)pInfoGancho.pVentana.GetInfoEspecial()));
                                // Subtracting -50 adds 50. Example: window gancho destination z
                                // 600 and fAltura 320 give 600 - 320 + 50 = 330. With fAltura 313
                                // the floor height is used instead.
                                if (pInfoVentana != null && pInfoGancho.fAltura >= 314f)
                                {
                                    m_Destino.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - pInfoGancho.fAltura - -50f;
                                }
                                else
                                {
                                    m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                                }
                            }
                            else
                            {
                                m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                            }
                            // The counters move from up to down after the target is chosen.
                            m_bSubiendo = false;
                            if (m_pGancho != null)
                            {
                                pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                                pInfoGancho.DecNumBichosSubiendo();
                                pInfoGancho.IncNumBichosBajando();
                            }
                        }
                        break;
                    // A stopped gancho climb restarts downward, moving from the stopped counter to
                    // the down counter.
                    case EstadosMotorPeaton.STIN_ESCALANDO_GANCHO_DETENIDO:
                        m_bSubiendo = false;
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_ESCALANDO_GANCHO_BAJAR);
                        SetEstadoSTIN_ESCALANDO_GANCHO();
                        if (m_pGancho != null)
                        {
                            pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                            pInfoGancho.DecNumBichosParados();
                            pInfoGancho.IncNumBichosBajando();
                        }
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
                        // pInfoGancho is set only when m_pGancho exists. A missing gancho leaves
                        // both infos null, so the floor height is used.
                        pInfoVentana = ((pInfoGancho == null || pInfoGancho.pVentana == null) ? null : ((TInfoVentana)pInfoGancho.pVentana.GetInfoEspecial()));
                        if (pInfoVentana != null && pInfoGancho.fAltura >= 314f)
                        {
                            m_Destino.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - pInfoGancho.fAltura - -50f;
                        }
                        else
                        {
                            m_Destino.z = m_pBicho.GetSector().GetAltura(m_Destino);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Lets go of a gancho in activity 4 when the internal state code is 70, 67, 72 or 69. State 70
    /// releases the counter for the current direction, 72 the stopped counter, and 67 and 69 change
    /// no counter. Only vertical speed is zeroed, so horizontal velocity is left as it was, unlike
    /// DejaDeEscalar.
    /// </summary>
    public override void DejaDeEscalarGancho()
    {
        if (!m_bPalmando)
        {
            m_bOrdenActualFallara = false;
            if (m_uTipoActividad == 4u && (m_uEstado == 70u || m_uEstado == 67u || m_uEstado == 72u || m_uEstado == 69u))
            {
                m_fVelZ = 0f;
                if (m_pGancho != null)
                {
                    TInfoGancho pInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
                    if (m_uEstado == 70u)
                    {
                        if (m_bSubiendo)
                        {
                            pInfoGancho.DecNumBichosSubiendo();
                        }
                        else
                        {
                            pInfoGancho.DecNumBichosBajando();
                        }
                    }
                    else if (m_uEstado == 72u)
                    {
                        pInfoGancho.DecNumBichosParados();
                    }
                }
                SetSumergirse(true);
                // This runs whether or not a gancho is linked, and before the falling state is
                // set.
                FinalizaActividadEscaladaGancho();
                SetEstadoSTIN_CAYENDO();
                SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }
}
