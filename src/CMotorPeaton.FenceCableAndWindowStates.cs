/*
 * Runs a creature motor through the states for vaulting a fence, a trampoline jump, climbing to
 * and moving along a cable, a gutter, and jumping through a window. Each state has a SetEstado
 * method that records its code with ActualizaEstado and sets animation modes, the physical state
 * and counters, and a SubRun method that advances it one tick. Most SubRun methods build a
 * tentative state in m_EstadoEstaticoDinamico and check it with PosicionEnMapaEsLegal and
 * OtrosBichosImpidenMoverme. They commit it through a Confirma call, or switch to the failed
 * state. m_uTimerAnim is the countdown that ends timed states, and m_Destino, m_pCable and
 * m_pVentana give the targets.
 */
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Per-tick update of the fence vault: moves along the parabola, lands early if the ground
    /// rises to meet the creature, and when the countdown ends either lands or starts a fall.
    /// </summary>
    void SubRunSTIN_SALTANDO_VALLA()
    {
        // Spreads the parabola over the combined length of sequences 579 and 580, the same total
        // that SetEstadoSTIN_SALTANDO_VALLA passes to PonSecuenciaLibre.
        CalculaDesplazamientoParabolico((uint)(m_pBicho.Anim_GetLongitudSecuencia(579) + m_pBicho.Anim_GetLongitudSecuencia(580)));
        // A blocked or illegal tentative position ends the vault in the failed state without
        // committing it.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            m_uTimerAnim--;
            if (m_uTimerAnim != 0)
            {
                // Switches to sequence 580 when the remaining count equals its length, so 580
                // plays over the last ticks; for example, with lengths 10 and 15 and a count
                // starting at 25, the switch comes after 10 ticks.
                if (m_uTimerAnim == m_pBicho.Anim_GetLongitudSecuencia(580))
                {
                    PonSecuenciaLibre(580, 0);
                }
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                // Early landing: the ground under the tentative position is above it and the
                // sector can be walked on.
                if ((fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                    && m_EstadoEstaticoDinamico.pSector.EsTransitable())
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    // The nearby sector is looked up from the height-snapped position, the
                    // destination and the current sector, and this runs before Posicion is
                    // replaced by m_Destino on the next line.
                    m_EstadoEstaticoDinamico.pSector = m_EstadoEstaticoDinamico.pSector.GetMapa().FindSectorCercano(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_EstadoEstaticoDinamico.pSector);
                    m_EstadoEstaticoDinamico.Posicion = m_Destino;

                    // m_bPalmando takes precedence over both water and a normal landing.
                    if (m_bPalmando)
                    {
                        SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAYENDO();
                    }
                    else if (m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
                    {
                        SetSumergirse(false);
                        SetEstadoSTIN_CAYENDO();
                    }
                    else
                    {
                        // The fall height is the distance between the z saved on entry
                        // (m_fZInicioCaida) and the creature's committed z. When
                        // GestionaFinalCaida returns true, sequence 583 plays and the countdown
                        // gets its length minus one; otherwise sequence 582 plays.
                        if (GestionaFinalCaida(math.abs(m_fZInicioCaida - m_pBicho.m_DescPos.Posicion.z), m_EstadoEstaticoDinamico))
                        {
                            PonSecuenciaLibre(583, -1);
                            m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                        }
                        else
                        {
                            PonSecuenciaLibre(582, -1);
                        }
                        m_EstadoEstaticoDinamico.Posicion = m_Destino;
                        SetEstadoSTIN_INCORPORANDOSE_CAIDA();
                    }
                }
            }
            else
            {
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                // Countdown finished: a gap of more than 3 units between the ground and z means
                // the creature did not land, so it falls instead.
                if (math.abs(fAltura - m_EstadoEstaticoDinamico.Posicion.z) > 3)
                {
                    float fSin, fCos;
                    m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
                    // Falling velocity: fixed downward speed, plus a horizontal push of 2.0333
                    // units along the current facing.
                    m_fVelZ = -14.3671f;
                    m_EstadoEstaticoDinamico.VecVel.x = fCos * 2.0333f;
                    m_EstadoEstaticoDinamico.VecVel.y = fSin * 2.0333f;
                    if (m_bPalmando)
                    {
                        SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAYENDO();
                    }
                    else if (m_EstadoEstaticoDinamico.pSector.EsTransitable())
                    {
                        SetSumergirse(false);
                        SetEstadoSTIN_CAYENDO();
                    }
                    else
                    {
                        // The sector cannot be walked on, so the facing push is replaced by a
                        // fifth of the horizontal vector to m_Destino; for example, a destination
                        // 50 units ahead in x gives VecVel.x = 10.
                        m_EstadoEstaticoDinamico.VecVel.x = m_Destino.x - m_EstadoEstaticoDinamico.Posicion.x;
                        m_EstadoEstaticoDinamico.VecVel.y = m_Destino.y - m_EstadoEstaticoDinamico.Posicion.y;
                        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, 0.2f);
                        SetSumergirse(false);
                        SetEstadoSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES();
                    }
                }
                else
                {
                    // Within 3 units of the ground: land exactly as in the early-landing branch
                    // above.
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    m_EstadoEstaticoDinamico.pSector = m_EstadoEstaticoDinamico.pSector.GetMapa().FindSectorCercano(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_EstadoEstaticoDinamico.pSector);
                    m_EstadoEstaticoDinamico.Posicion = m_Destino;
                    if (m_bPalmando)
                    {
                        SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAYENDO();
                    }
                    else if (m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
                    {
                        SetSumergirse(false);
                        SetEstadoSTIN_CAYENDO();
                    }
                    else
                    {
                        if (GestionaFinalCaida(math.abs(m_fZInicioCaida - m_pBicho.m_DescPos.Posicion.z), m_EstadoEstaticoDinamico))
                        {
                            PonSecuenciaLibre(583, -1);
                            m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                        }
                        else
                        {
                            PonSecuenciaLibre(582, -1);
                        }
                        m_EstadoEstaticoDinamico.Posicion = m_Destino;
                        SetEstadoSTIN_INCORPORANDOSE_CAIDA();
                    }
                }
            }
            // Commits the tentative state on every tick that passed the checks, including the
            // ticks that changed state.
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    /// <summary>
    /// Starts the fence vault: enters an uninterruptible motor mode, plays 579 with the combined
    /// 579+580 length, and stores the starting z used later to measure the fall.
    /// </summary>
    void SetEstadoSTIN_SALTANDO_VALLA()
    {
        ActualizaEstado(90);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VALLA;
        PonSecuenciaLibre(579, m_pBicho.Anim_GetLongitudSecuencia(579) + m_pBicho.Anim_GetLongitudSecuencia(580));
        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }
    /// <summary>
    /// Trampoline jump tick: the countdown is decremented before the parabolic step, and the
    /// tentative state is committed with no map or creature checks.
    /// </summary>
    void SubRunSTIN_SALTANDO_TRAMPOLIN_F1()
    {
        m_uTimerAnim--;
        CalculaDesplazamientoParabolico((uint)m_pBicho.Anim_GetLongitudSecuencia(280));
        ConfirmaEstaticoDinamicoLineal();
        if (m_uTimerAnim == 0)
        {
            // At the end of the countdown, sequence 325 is queued and the water fall state begins.
            PonSecuenciaLibre(325, 0);
            SetEstadoSTIN_CAYENDO_AGUA();
        }
    }
    void SetEstadoSTIN_SALTANDO_TRAMPOLIN_F1()
    {
        ActualizaEstado(91);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VALLA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_VALLA);
        PonSecuenciaLibre(280, -1);
        // The countdown equals the length of sequence 280, and the 70-unit horizontal distance is
        // split evenly over it; for example, a length of 35 gives a step of 2 units per tick along
        // the facing.
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(280);
        m_PasoPrecalculado.x = m_pBicho.GetAngulo().Cos() * 70 / m_uTimerAnim;
        m_PasoPrecalculado.y = m_pBicho.GetAngulo().Sin() * 70 / m_uTimerAnim;
        m_fZBaseSalto = m_pBicho.m_DescPos.Posicion.z;
        // Parabola coefficients are computed from the base z saved above, with the arguments in
        // the same order as the cable jump: distance 70, vertical offset -20, then 60.
        CalculaParabola(70f, -20f, 60f, ref m_fAParabola, ref m_fBParabola);
    }
    /// <summary>
    /// Turns towards m_AngDeseado; once within 1 degree it starts grabbing the pole, and the
    /// angular state is committed on that same tick.
    /// </summary>
    void SubRunSTIN_ENCARANDO_TREPAR_CABLE()
    {
        CalculaGiro();
        if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1)))
        {
            SetEstadoSTIN_COGIENDO_POSTE_PARA_TREPAR();
        }
        ConfirmaEstaticoDinamicoAngular();
    }
    void SetEstadoSTIN_ENCARANDO_TREPAR_CABLE()
    {
        ActualizaEstado(92);
        SetAnimModoGiro(m_AngDeseado);
    }
    /// <summary>
    /// Climb tick: rises with CalculaTrepada until z passes the destination height, then sets up
    /// the jump from the pole onto the cable.
    /// </summary>
    void SubRunSTIN_TREPANDO_CABLE()
    {
        CalculaTrepada();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Posicion.z > m_Destino.z)
            {
                TVectorCyl posRelSecuencia = new TVectorCyl();
                m_pBicho.GetAnimador().GetPosRelGenSecuencia(261, ref posRelSecuencia);
                // Lowers z by the vertical offset of sequence 261 so that playing it ends at
                // m_Destino.z; for example, a destination at 300 and an offset of 40 give z = 260.
                m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z - posRelSecuencia.Altura;
                // Each top-out flips the direction of travel along the cable. Reverse faces from
                // the cable's end towards its start, and forward faces from start to end.
                m_bPasaCableReverse = !m_bPasaCableReverse;
                if (m_bPasaCableReverse)
                {
                    m_AngDeseado.SetAtan2(m_pCable.GetPosIni().y - m_pCable.GetPosFin().y, m_pCable.GetPosIni().x - m_pCable.GetPosFin().x);
                }
                else
                {
                    m_AngDeseado.SetAtan2(m_pCable.GetPosFin().y - m_pCable.GetPosIni().y, m_pCable.GetPosFin().x - m_pCable.GetPosIni().x);
                }
                // The facing is set on the creature directly and not through the tentative state.
                m_pBicho.SetAngulo(m_AngDeseado);
                SetEstadoSTIN_SALTANDO_DE_POSTE_A_CABLE();
            }
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }
    void SetEstadoSTIN_TREPANDO_CABLE()
    {
        ActualizaEstado(93);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_SUBIR_PALO);
        // The vertical climb speed this state uses is fixed at 2 units per tick.
        m_fVelZ = 2.0f;
    }
    void SubRunSTIN_SALTANDO_DE_POSTE_A_CABLE()
    {
        // Waits out the countdown, then hands over to AcabaDeSaltarDePosteACable.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            AcabaDeSaltarDePosteACable();
        }
    }

    void SetEstadoSTIN_SALTANDO_DE_POSTE_A_CABLE()
    {
        ActualizaEstado(94);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PASANDO_CABLE);
        PonSecuenciaLibre(261, -1);
    }

    /// <summary>
    /// Turns to face along the cable while any pending impulses are still applied. Once within 1
    /// degree, turn mode is switched off and the hang state begins.
    /// </summary>
    void SubRunSTIN_ENCARANDO_PASAR_CABLE()
    {
        CalculaGiro();
        if (m_uNumImpulsos > 0)
        {
            CalculaDesplazamientoSoloImpulsos();
        }
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1)))
            {
                DesactivaModoGiro();
                SetEstadoSTIN_COLGANDOSE_DE_CABLE();
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    void SetEstadoSTIN_ENCARANDO_PASAR_CABLE()
    {
        ActualizaEstado(95);
        SetAnimModoGiro(m_AngDeseado);
    }

    void SubRunSTIN_COLGANDOSE_DE_CABLE()
    {
        // When the countdown ends, the committed horizontal position is kept and z is taken from
        // the cable. The creature is registered on m_pCable, and the order is reported as done
        // before the new position is committed.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            m_pBicho.GetVolColision().GetAltura();
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
            ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_pCable.CuelgaBicho(m_pBicho);
            SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
            QuitaSecuenciaLibre();
            DaOrdenPorCumplida();
            ConfirmaEstaticoDinamicoLineal();
        }
    }

    void SetEstadoSTIN_COLGANDOSE_DE_CABLE()
    {
        ActualizaEstado(96);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PASANDO_CABLE);
        // After positioning at the cable, z is snapped to the sector ground and committed as a
        // static state before hang sequence 256 starts.
        PonteEnPosicionDeCable();
        m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
        PonSecuenciaLibre(256, -1);
    }

    /// <summary>
    /// Cable travel tick: moves towards the end picked by m_bPasaCableReverse, with only other
    /// creatures checked, and stops at that end unless CambiaDeCableSiProcede moves it to another
    /// cable.
    /// </summary>
    void SubRunSTIN_PASANDO_CABLE()
    {
        CalculaDesplazamientoPasandoCable();
        if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            TVector3 Extremo = m_bPasaCableReverse ? m_pCable.GetPosIni() : m_pCable.GetPosFin();
            float fDist = GlobalMembers.Dist2VectorXY(Extremo, m_EstadoEstaticoDinamico.Posicion);
            // Arrival means the Dist2VectorXY value to the end is at most 4, or the tentative
            // value is larger than the committed one, meaning the step has moved past the end.
            if ((fDist <= 4) || (fDist > GlobalMembers.Dist2VectorXY(Extremo, m_pBicho.m_DescPos.Posicion)))
            {
                if (!CambiaDeCableSiProcede())
                {
                    // Stopping zeroes the horizontal velocity before the stationary cable state is
                    // entered and the order is reported as done.
                    GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                    SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
                    DaOrdenPorCumplida();
                }
            }
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    void SetEstadoSTIN_PASANDO_CABLE()
    {
        ActualizaEstado(97);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_PASANDO_CABLE);
    }
    /// <summary>
    /// Moves along the cable to m_Destino, using the same arrival test as cable travel, and then
    /// snaps onto the destination.
    /// </summary>
    void SubRunSTIN_GOTOPOS_CABLE()
    {
        CalculaDesplazamientoPasandoCable();
        if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            float fDist = GlobalMembers.Dist2VectorXY(m_Destino, m_EstadoEstaticoDinamico.Posicion);
            if ((fDist <= 4.0f) || (fDist > GlobalMembers.Dist2VectorXY(m_Destino, m_pBicho.m_DescPos.Posicion)))
            {
                m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
                m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
                ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
                // The sector is searched 50 units above the cable point, not at the cable height
                // itself.
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(new TVector3(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y, m_EstadoEstaticoDinamico.Posicion.z + 50.0f));
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
                DaOrdenPorCumplida();
            }
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    void SetEstadoSTIN_GOTOPOS_CABLE()
    {
        ActualizaEstado(98);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_PASANDO_CABLE);
    }
    /// <summary>
    /// Turn tick on the cable: steps the angle by the negated m_VelAngDeseada and snaps to the
    /// target when it is reached or overshot, then resumes travel or fails.
    /// </summary>
    void SubRunSTIN_GIRANDO_EN_CABLE()
    {
        if (!m_pBicho.GetAngulo().EsIgual(m_AngDeseado))
        {
            // The step is zero minus m_VelAngDeseada, which reverses the sign of the stored speed.
            m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
            m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
            // Overshoot test: the new angle is within 90 degrees of the target, and
            // SentidoPositivoMasCercano gives different results for the old and new angles, so the
            // target lay between them and the angle is snapped to it.
            if ((m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang) && ((m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && !m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)) || (!m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)))))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
                m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            }
        }
        else
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
        }

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1)))
            {
                DesactivaModoGiro();
                // m_bOrdenActualFallara makes the turn end in failure even after the turn finished
                // normally.
                if (m_bOrdenActualFallara)
                {
                    SetEstadoSTIN_FALLADO();
                }
                else
                {
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
                    SetEstadoSTIN_PASANDO_CABLE();
                }
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    void SetEstadoSTIN_GIRANDO_EN_CABLE()
    {
        ActualizaEstado(99);
        // Uses the MG_BARRA_180 turn over 180 degrees and clears both the moving and idle
        // animation modes for the duration.
        m_UsaAnim.SetModoGiro(TModoGiro.MG_BARRA_180, TAngulo.c_180_Ang);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
    }
    /// <summary>
    /// Same turn as SubRunSTIN_GIRANDO_EN_CABLE, but a successful finish continues moving to
    /// m_Destino instead of travelling to a cable end.
    /// </summary>
    void SubRunSTIN_GIRANDO_EN_GOTOPOS_CABLE()
    {
        if (!m_pBicho.GetAngulo().EsIgual(m_AngDeseado))
        {
            m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
            m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
            if ((m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang) && ((m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && !m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)) || (!m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)))))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
                m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            }
        }
        else
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
        }

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1)))
            {
                DesactivaModoGiro();
                if (m_bOrdenActualFallara)
                {
                    SetEstadoSTIN_FALLADO();
                }
                else
                {
                    SetEstadoSTIN_GOTOPOS_CABLE();
                }
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
        return;
    }

    void SetEstadoSTIN_GIRANDO_EN_GOTOPOS_CABLE()
    {
        ActualizaEstado(100);
        // Unlike SetEstadoSTIN_GIRANDO_EN_CABLE, this leaves the moving animation mode as it was.
        m_UsaAnim.SetModoGiro(TModoGiro.MG_BARRA_180, TAngulo.c_180_Ang);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
    }
    /// <summary>
    /// Stationary on the cable: m_bApartableInterno is cleared, moving animation is stopped, and
    /// looping sequence 259 plays with the cable physical state.
    /// </summary>
    void SetEstadoSTIN_PASANDO_CABLE_DETENIDO()
    {
        ActualizaEstado(101);
        m_bApartableInterno = false;
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
        PonSecuenciaLibre(259, -1);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PASANDO_CABLE);
    }
    /// <summary>
    /// Same stationary setup as SetEstadoSTIN_PASANDO_CABLE_DETENIDO, without starting sequence 259
    /// or setting the physical state.
    /// </summary>
    void SetEstadoSTIN_COLGADO_CABLE_ULTIMO_FRAME()
    {
        ActualizaEstado(102);
        m_bApartableInterno = false;
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
    }
    void SubRunSTIN_DETENIDO_CABLE_ANTES_SALTO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            TVectorCyl VCylSalto = new TVectorCyl();
            // The jump offset comes from sequence 255 when the creature has it; otherwise fixed
            // distance and height values are used.
            if (m_pBicho.Anim_TieneSecuencia(255))
            {
                m_pBicho.Anim_GetPosRelGenSecuencia(255, ref VCylSalto);
            }
            else
            {
                VCylSalto.Ang = TAngulo.c_ZeroAng;
                VCylSalto.Dist = 16.72f;
                VCylSalto.Altura = -82.87f;
            }
            // Entering the jump state first resets m_uTimerAnim to the jump length, which the step
            // division below relies on, because at this point the countdown is 0. For example, a
            // distance of 16.72 over 8 ticks gives 2.09 units per tick.
            SetEstadoSTIN_SALTANDO_AGUA_DESDE_CABLE();
            TAngulo AngAuxiliar = new TAngulo();
            AngAuxiliar.SetSuma(m_pBicho.GetAngulo(), VCylSalto.Ang);
            m_PasoPrecalculado.x = AngAuxiliar.Cos() * VCylSalto.Dist / m_uTimerAnim;
            m_PasoPrecalculado.y = AngAuxiliar.Sin() * VCylSalto.Dist / m_uTimerAnim;
            m_fZBaseSalto = m_EstadoEstaticoDinamico.Posicion.z;
            // The parabola starts from the current tentative z, using the jump distance and height
            // from above and 10 as the third argument.
            CalculaParabola(VCylSalto.Dist, VCylSalto.Altura, 10.0f, ref m_fAParabola, ref m_fBParabola);
        }
    }

    void SetEstadoSTIN_DETENIDO_CABLE_ANTES_SALTO()
    {
        ActualizaEstado(103);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
        PonSecuenciaLibre(259, -1);
    }
    void SubRunSTIN_SALTANDO_AGUA_DESDE_CABLE()
    {
        // Uses the same duration rule as the entering method: the length of sequence 255 minus 2,
        // or 10 when the length is 2 or less.
        uint uLongSecuenciaSalto = (uint)m_pBicho.Anim_GetLongitudSecuencia(255);
        if (uLongSecuenciaSalto <= 2)
        {
            uLongSecuenciaSalto = 10;
        }
        else
        {
            uLongSecuenciaSalto -= 2;
        }
        CalculaDesplazamientoParabolico(uLongSecuenciaSalto);
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // Over a non-water sector, the horizontal position and sector go back to the committed
            // values, so only the height of the step is kept.
            if (!m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
            {
                m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x;
                m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            }
            // An illegal or blocked step is not committed, but it does not fail the state either;
            // the countdown below still runs.
            ConfirmaEstaticoDinamicoLineal();
        }
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            PonSecuenciaLibre(325, 0);
            // At the end of the countdown, submersion is switched on before the water fall state
            // begins.
            SetSumergirse(true);
            SetEstadoSTIN_CAYENDO_AGUA();
        }
    }

    void SetEstadoSTIN_SALTANDO_AGUA_DESDE_CABLE()
    {
        ActualizaEstado(104);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_AL_VACIO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(255);
        if (m_uTimerAnim > 2)
        {
            m_uTimerAnim -= 2;
        }
        else
        {
            m_uTimerAnim = 10;
        }
        PonSecuenciaLibre(255, 0);
    }
    void SubRunSTIN_COGIENDO_POSTE_DESDE_CABLE()
    {
        // Keeps turning and committing the angle while sequence 263 plays; at the end it completes
        // the grab, goes to the stationary pole state and reports the order as done.
        CalculaGiro();
        ConfirmaEstaticoDinamicoAngular();
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            AcabaDeCogerPosteDesdeCable();
            SetEstadoSTIN_TREPANDO_POSTE_DETENIDO();
            DaOrdenPorCumplida();
        }
    }

    void SetEstadoSTIN_COGIENDO_POSTE_DESDE_CABLE()
    {
        ActualizaEstado(105);
        m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        PonSecuenciaLibre(263, -1);
        // The countdown is the full length of sequence 263, and turn mode is off so CalculaGiro
        // runs without a turn animation.
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(263);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        m_bApartableInterno = false;
    }
    void SubRunSTIN_COLGANDOSE_DE_CANALON()
    {
        // Waits out the countdown and then calls AcabaDeColgarteDeCanalon.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            AcabaDeColgarteDeCanalon();
        }
    }
    void SetEstadoSTIN_COLGANDOSE_DE_CANALON()
    {
        ActualizaEstado(106);
    }
    /// <summary>
    /// This state does nothing per tick.
    /// </summary>
    void SubRunSTIN_PASANDO_CANALON()
    {

    }
    void SetEstadoSTIN_PASANDO_CANALON()
    {
        ActualizaEstado(107);
    }
    void SetEstadoSTIN_PASANDO_CANALON_DETENIDO()
    {
        ActualizaEstado(108);
        m_bApartableInterno = false;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_PASANDO_CANALON);
    }
    void SubRunSTIN_VOLVIENDO_VENTANA_DESDE_CANALON()
    {
        // The countdown is 1 on entry, so on the first tick the creature is moved to the window's
        // destination angle, position and sector through Transfer.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfoVentana.GetAnguloDestino());
            m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = pInfoVentana.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            QuitaSecuenciaLibre();
            // The activity type and physical state are reset to normal walking, the point is
            // marked as reached and the order is reported as done.
            m_uTipoActividad = 0;
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            SetEstadoSTIN_PUNTOALCANZADO();
            SetAnimModoHorizontalParado();
            DaOrdenPorCumplida();
        }
    }

    void SetEstadoSTIN_VOLVIENDO_VENTANA_DESDE_CANALON()
    {
        ActualizaEstado(109);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        // A countdown of 1 makes the transfer happen on the next SubRun tick.
        m_uTimerAnim = 1;
    }
    void SubRunSTIN_SALTANDO_VENTANA()
    {
        m_uTimerAnim--;
        // When the countdown ends, the destination angle is always applied.
        // m_bPasoPorVentanaACanalon then chooses between the gutter grab point and the normal jump
        // landing point, and Transfer moves the creature there.
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfoVentana.GetAnguloDestino());
            if (m_bPasoPorVentanaACanalon)
            {
                // The next state is set before the position and sector are assigned; Transfer
                // after the branch uses the assigned values.
                SetEstadoSTIN_SALTANDO_VENTANA_CANALON();
                m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetPosAgarreCanalon();
                m_EstadoEstaticoDinamico.pSector = pInfoVentana.GetSectorCanalon();
            }
            else
            {
                SetEstadoSTIN_SALTANDO_VENTANA_T2();
                m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetPosDestinoSalto();
                m_EstadoEstaticoDinamico.pSector = pInfoVentana.GetSectorDestinoSalto();				
            }
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
        }
    }

    void SetEstadoSTIN_SALTANDO_VENTANA()
    {
        ActualizaEstado(110);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        // The gutter route plays sequence 337; the normal route only sets a one-tick countdown.
        if (m_bPasoPorVentanaACanalon)
        {
            PonSecuenciaLibre(337, -1);
        }
        else
        {
            m_uTimerAnim = 1;
        }
    }
    void SubRunSTIN_SALTANDO_VENTANA_T2()
    {
        // After one tick, the creature is displaced by sequence 338's offset along its current
        // facing and then either lands or falls.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            TVectorCyl vcDesplazamiento = new TVectorCyl();
            m_pBicho.Anim_GetPosRelGenSecuencia(338, ref vcDesplazamiento);
            m_EstadoEstaticoDinamico.Posicion.x += m_EstadoEstaticoDinamico.Ang.Cos() * vcDesplazamiento.Dist;
            m_EstadoEstaticoDinamico.Posicion.y += m_EstadoEstaticoDinamico.Ang.Sin() * vcDesplazamiento.Dist;
            m_EstadoEstaticoDinamico.Posicion.z += vcDesplazamiento.Altura;
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                // Inertia and both velocity vectors are cleared so nothing carries over into the
                // landing or the fall.
                m_bInercias = false;
                GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                // More than 3 units above the ground means a fall, with a slow start of -1,
                // sequence 581 and submersion on; otherwise z is snapped to the ground and the
                // walking state resumes.
                if (m_EstadoEstaticoDinamico.Posicion.z > (fAltura + 3))
                {
                    m_fVelZ = -1.0f;
                    PonSecuenciaLibre(581, 0);
                    SetSumergirse(true);
                    SetEstadoSTIN_CAYENDO();
                }
                else
                {
                    m_uTipoActividad = 0;
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    SetEstadoSTIN_PUNTOALCANZADO();
                    SetAnimModoHorizontalParado();
                    DaOrdenPorCumplida();
                }
                // Commits the result as a static state, after either branch.
                ConfirmaEstadoEstatico();
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }
    void SetEstadoSTIN_SALTANDO_VENTANA_T2()
    {
        ActualizaEstado(111);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        // One tick until SubRunSTIN_SALTANDO_VENTANA_T2 applies the displacement.
        m_uTimerAnim = 1;
    }
};
