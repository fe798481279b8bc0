/*
 * Runs the per-tick states of a pedestrian motor for safe falls, falls from a facade, getting up,
 * changing mode, stepping aside, reaching a point, failing, breaking through doors and moving
 * along facades. Each state has a SetEstado method that records the state number through
 * ActualizaEstado and primes fields, and most also have a SubRun method called once per tick. A
 * typical SubRun builds a tentative position in m_EstadoEstaticoDinamico, checks map legality and
 * blocking creatures, then either commits it with ConfirmaEstaticoDinamicoLineal/Angular or
 * switches state. Timed states count m_uTimerAnim down from animation sequence lengths, and
 * m_fZInicioCaida, recorded when a fall starts, gives the fall height on landing.
 */
using UnityEngine;
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    // SubRunSTIN_CAYENDO_SAFE
    // 	comienzo: 136
    // 	tipo sub: 136
    // -----------------------------------------------------
    private void SubRunSTIN_CAYENDO_SAFE()
    {
        // Computes this tick's tentative fall movement; the code below then compares
        // m_EstadoEstaticoDinamico with the landing data in m_PosCaidaSafe.
        CalculaDesplazamientoCayendoSafe();

        // - Por defecto no impide moverme
        m_pBichoImpideMoverme = null;

        // - Si no hay plataformas en medio, puede que me vaya confirmando
        float fZ;
        // The blocked path further down dereferences m_pBichoImpideMoverme, so it depends on this
        // check leaving the blocking creature there when it returns true; the reset just above
        // clears any value from an earlier tick.
        if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // - Si he tocado suelo, me incorporo de caída y me quedo animado
            fZ = m_PosCaidaSafe.Posicion.z;
            // m_PosCaidaSafe's z is used as the ground height. When it is above the tentative z,
            // the fall has gone past the ground this tick; e.g. ground 10 and tentative z 9.4
            // means landing.
            if (fZ > m_EstadoEstaticoDinamico.Posicion.z)
            {
                // Snaps the tentative state onto the landing spot, so the commit at the end of
                // this branch puts the body on the ground rather than below it.
                m_EstadoEstaticoDinamico.pSector    = m_PosCaidaSafe.pSector;
                m_EstadoEstaticoDinamico.Posicion   = m_PosCaidaSafe.Posicion;
                // With no landing sector the landing animations and timer setup are skipped, but
                // the state still moves to getting up.
                if (m_PosCaidaSafe.pSector != null)
                {
                    // Fall height is the absolute difference between the start z and the landing
                    // z; e.g. start 25 and landing 10 give 15. A true result plays sequence 583
                    // with a timer of its length minus one; false plays sequence 582 with its full
                    // length.
                    if (GestionaFinalCaida(math.abs(m_fZInicioCaida - fZ), m_EstadoEstaticoDinamico))
                    {
                        PonSecuenciaLibre(583, -1);
                        m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                    }
                    else
                    {
                        // Sequence 582 may already have been started in mid-air by the near-ground
                        // branch below; the flag stops it being restarted, though the timer is
                        // still set to its full length.
                        if (!m_bLanzadaSALTO_BARANDA_T4)
                        {
                            PonSecuenciaLibre(582 /* ANIM_SALTO_BARANDA_T4 */, -1);
                        }
                        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(582 /* ANIM_SALTO_BARANDA_T4 */);
                    }
                }
                // Getting up then counts m_uTimerAnim down once per tick until it reaches zero.
                SetEstadoSTIN_INCORPORANDOSE_CAIDA();
            }
            else if (fZ >= (m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ))
            {
                // - El salto de baranda es especial
                if (!MePegareUnaHostia(math.abs(m_fZInicioCaida - fZ)))
                {
                    // Reached when the ground is not above the tentative z but is at or above that
                    // z plus m_fVelZ. If MePegareUnaHostia reports false for the fall height,
                    // sequence 582 starts a tick early and the flag keeps the landing branch from
                    // starting it again.
                    PonSecuenciaLibre(582 /* ANIM_SALTO_BARANDA_T4 */, -1);
                    m_bLanzadaSALTO_BARANDA_T4 = true;
                }
            }

            // Commits the tentative linear state both on landing and while still falling; the
            // return skips the blocked handling.
            ConfirmaEstaticoDinamicoLineal();
            return;
        }

        // - Algo impide mi movimiento, hay que soltarlo
        TVector3 vPos = new TVector3();
        TSector pSector = null;
        TAngulo ang = new TAngulo();
        ang.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);
        TiposSuelta sueltaEnTipoSuelo;
        // Water sectors ask the drop helper to prefer water; any other sector asks for a walkable
        // spot.
        if (m_pBicho.GetSector().EsTerrenoAcuatico())
        {
            sueltaEnTipoSuelo = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO;
        }
        else
        {
            sueltaEnTipoSuelo = TiposSuelta.SUELTA_EN_CAMINABLE;
        }

        // – En el frente de caida, podria ser importante (tantear) pero lo dejamos para otra version
        if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref vPos, ref pSector, sueltaEnTipoSuelo, null, true))
        {
            // Replaces the z with the chosen sector's floor height at that point, so the
            // pedestrian rests on the surface.
            vPos.z = pSector.GetAltura(vPos);
            // – Lo cambiamos de posicion y se queda tirado
            ConfirmaEstadoEstaticoLineal(vPos, pSector);
            // A drop spot was found: the pedestrian is placed there, the free sequence is cleared,
            // the motor fails, and the order is still reported as done.
            QuitaSecuenciaLibre();
            SetEstadoSTIN_FALLADO();
            DaOrdenPorCumplida();
            m_uTipoActividad = 0;
            RecalculaEstadoFisico();
            SetAnimModoHorizontalParado();
        }
        // When no drop spot was found the public state is not ST_FALLADO, so the fall ends as a
        // reached point instead.
        if (GetEstado() != TEstado.ST_FALLADO)
        {
            m_uTipoActividad = 0;
            SetEstadoSTIN_PUNTOALCANZADO();
            SetAnimModoHorizontal();
            DaOrdenPorCumplida();
        }
    }

    // SetEstadoSTIN_CAYENDO_SAFE
    // 	comienzo: 136
    // 	longitud: 2
    // 	tipo sub: 136
    // -----------------------------------------------------
    private void SetEstadoSTIN_CAYENDO_SAFE()
    {
        ActualizaEstado(136);
        // Marks the motor as uninterruptible for the whole fall.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        // Reset so the landing path starts sequence 582 unless the near-ground branch does it
        // first.
        m_bLanzadaSALTO_BARANDA_T4 = false;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        // Clears the turning, advancing and idle animation modes for the duration of the fall.
        m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
        // Start height of the fall; both fall states measure the fall height from this value.
        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }

    // SubRunSTIN_INCORPORANDOSE_CAIDA
    // 	comienzo: 137
    // 	tipo sub: 137
    // -----------------------------------------------------
    private void SubRunSTIN_INCORPORANDOSE_CAIDA()
    {
        // m_uTimerAnim is unsigned, so it must be at least 1 on entry; e.g. a timer of 30 gives 30
        // ticks before getting up ends.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            AcabaDeIncorporarteDeCaida();
        }
    }

    // SetEstadoSTIN_INCORPORANDOSE_CAIDA
    // 	comienzo: 137
    // 	longitud: 2
    // 	tipo sub: 137
    // -----------------------------------------------------
    private void SetEstadoSTIN_INCORPORANDOSE_CAIDA()
    {
        ActualizaEstado(137);
        m_uTipoActividad = 0;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        m_uTipoActividad = 0;
        // Puts the pedestrian in the standing idle mode while the get-up timer runs.
        PonModoQuietoDePie();
        // Clears the vertical speed built up during the fall.
        m_fVelZ = 0;
    }

    // SubRunSTIN_CAYENDO_DE_FACHADA
    // 	comienzo: 138
    // 	tipo sub: 138
    // -----------------------------------------------------
    private void SubRunSTIN_CAYENDO_DE_FACHADA()
    {
        // Computes the tentative move; m_uNumFaseAnimSaltarDesdeFachada then drives three phases:
        // 1 waits on the jump-off timer, 2 falls freely until the ground, 3 waits on the get-up
        // timer and finishes.
        CalculaDesplazamientoCayendo_DeFachada();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            float fZ;
            switch (m_uNumFaseAnimSaltarDesdeFachada)
            {
                case 1:
                    // Phase 1 counts down a timer that SetEstadoSTIN_CAYENDO_DE_FACHADA does not
                    // set, so it must hold a nonzero value before this state starts.
                    m_uTimerAnim--;
                    if (m_uTimerAnim == 0)
                    {
                        // At the end of phase 1 a fixed vertical speed is set and the tentative z
                        // drops once by a fixed step; the ground height is read at the tentative
                        // position.
                        m_fVelZ = -9.450001f;
                        fZ      = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                        m_EstadoEstaticoDinamico.Posicion.z += -12.73f;
                        // If that single drop already puts z below the ground, landing happens at
                        // once and phase 2 is skipped.
                        if (fZ > m_EstadoEstaticoDinamico.Posicion.z)
                        {
                            // Fall height uses the committed body z, not the tentative z, and is
                            // taken before the tentative z is snapped to the ground on the next
                            // line.
                            bool bGestioApexPrimero = GestionaFinalCaida(math.abs(m_fZInicioCaida - m_pBicho.m_DescPos.Posicion.z), m_EstadoEstaticoDinamico);
                            m_EstadoEstaticoDinamico.Posicion.z = fZ;
                            if (bGestioApexPrimero)
                            {
                                PonSecuenciaLibre(583, -1);
                                m_bLanzadaSecFachadaSaltoT3 = true;
                                m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                            }
                            else
                            {
                                // Guards ANIM_INCORPORAR_CAIDA from being restarted if it was
                                // already launched; the timer is set either way.
                                if (!m_bLanzadaSecFachadaSaltoT3)
                                {
                                    PonSecuenciaLibre(691 /* ANIM_INCORPORAR_CAIDA */, -1);
                                    m_bLanzadaSecFachadaSaltoT3 = true;
                                }
                                m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(691 /* ANIM_INCORPORAR_CAIDA */);
                            }
                            // Phase 3 counts the timer down and then ends the action.
                            m_uNumFaseAnimSaltarDesdeFachada = 3;
                        }
                        else
                        {
                            // Not yet on the ground: the free-fall sequence 690 starts and phase 2
                            // takes over.
                            PonSecuenciaLibre(690 /* ANIM_CAIDA_LIBRE_VENTANA_A_T3 */, -1);
                            m_uNumFaseAnimSaltarDesdeFachada = 2;
                        }
                    }
                    break;

                case 2:
                    // Phase 2 reads the ground height under the tentative position every tick.
                    fZ = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    if (fZ > m_EstadoEstaticoDinamico.Posicion.z)
                    {
                        // Same landing handling as phase 1, but here the physical state is also
                        // switched from falling to walking.
                        bool bGestioApexPrimero = GestionaFinalCaida(math.abs(m_fZInicioCaida - m_pBicho.m_DescPos.Posicion.z), m_EstadoEstaticoDinamico);
                        m_EstadoEstaticoDinamico.Posicion.z = fZ;
                        if (bGestioApexPrimero)
                        {
                            m_uTipoActividad = 0;
                            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                            PonSecuenciaLibre(583, -1);
                            m_bLanzadaSecFachadaSaltoT3 = true;
                            m_uTimerAnim = (uint)(m_pBicho.Anim_GetLongitudSecuencia(583) - 1);
                        }
                        else
                        {
                            m_uTipoActividad = 0;
                            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                            PonSecuenciaLibre(691 /* ANIM_INCORPORAR_CAIDA */, -1);
                            m_bLanzadaSecFachadaSaltoT3 = true;
                            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(691 /* ANIM_INCORPORAR_CAIDA */);
                        }
                        m_uNumFaseAnimSaltarDesdeFachada = 3;
                    }
                    else
                    {
                        // Near-ground case: the ground is within one vertical step of the
                        // tentative z. Unless MePegareUnaHostia reports a hit for the fall height,
                        // the pedestrian switches to walking and the get-up sequence starts early.
                        if (fZ >= (m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ))
                        {
                            // – El salto de baranda es especial
                            if (!MePegareUnaHostia(math.abs(m_fZInicioCaida - fZ)))
                            {
                                m_uTipoActividad = 0;
                                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

                                PonSecuenciaLibre(691 /* ANIM_INCORPORAR_CAIDA */, -1);
                                m_bLanzadaSecFachadaSaltoT3 = true;
                            }
                        }
                    }
                    break;

                case 3:
                    // Phase 3 relies on the timer set at landing being at least 1.
                    m_uTimerAnim--;
                    if (m_uTimerAnim == 0)
                    {
                        // Ends the fall as a reached point: the order is reported done, the
                        // physical state is recalculated and the horizontal idle mode is set.
                        QuitaSecuenciaLibre();
                        SetEstadoSTIN_PUNTOALCANZADO();
                        DaOrdenPorCumplida();
                        m_uTipoActividad = 0;
                        RecalculaEstadoFisico();
                        SetAnimModoHorizontalParado();
                        // Sets again the internal flag that SubRunSTIN_APARTANDOSE checks before
                        // stepping aside.
                        m_bApartableInterno = true;
                    }
                    break;
            }
            // Commits the tentative linear state on every legal, unblocked tick, whatever the
            // phase.
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            // The position is illegal or blocked, so the sector the fall was heading for is
            // cleared.
            m_pSectorDondeCaigo = null;
            // With a blocking creature the pedestrian is moved beside it; with only an illegal map
            // position the fall just ends as a reached point.
            if (m_pBichoImpideMoverme != null)
            {
                // - Algo impide mi movimiento, hay que soltarlo
                TVector3 vPos = new TVector3();
                TSector pSector = null;
                TAngulo ang = new TAngulo();
                ang.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);
                TiposSuelta sueltaEnTipoSuelo;
                if (m_pBicho.GetSector().EsTerrenoAcuatico())
                {
                    sueltaEnTipoSuelo = TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO;
                }
                else
                {
                    sueltaEnTipoSuelo = TiposSuelta.SUELTA_EN_CAMINABLE;
                }

                // Dir points from the blocking creature toward the pedestrian and is passed to the
                // drop helper as the direction to search.
                TAngulo Dir = new TAngulo();
                Dir.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);
                // – En el frente de caida, podria ser importante (tantear) pero lo dejamos para otra version
                if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref vPos, ref pSector, sueltaEnTipoSuelo, null, false, Dir))
                {
                    vPos.z = pSector.GetAltura(vPos);
                    // – Lo cambiamos de posicion y se queda tirado
                    ConfirmaEstadoEstaticoLineal(vPos, pSector);
                    QuitaSecuenciaLibre();
                    SetEstadoSTIN_FALLADO();
                    DaOrdenPorCumplida();
                    m_uTipoActividad = 0;
                    RecalculaEstadoFisico();
                    SetAnimModoHorizontalParado();
                }
                else
                {
                    // No drop spot found: the pedestrian sends itself message 5 carrying an
                    // IMPACTO_SALVAJE impact, with its own position as the origin. The motor state
                    // is not changed here.
                    CImpacto Impacto = new CImpacto();
                    Impacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                    TMsgImpacto msg = new TMsgImpacto();
                    msg.pBicho = m_pBicho;
                    msg.pImpacto = Impacto;
                    msg.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
                    m_pBicho.RecibeMensaje(5, msg);
                }
            }
            else
            {
                m_uTipoActividad = 0;
                SetEstadoSTIN_PUNTOALCANZADO();
                SetAnimModoHorizontal();
                DaOrdenPorCumplida();
            }
        }
    }

    // SetEstadoSTIN_CAYENDO_DE_FACHADA
    // 	comienzo: 138
    // 	longitud: 2
    // 	tipo sub: 138
    // -----------------------------------------------------
    private void SetEstadoSTIN_CAYENDO_DE_FACHADA()
    {
        ActualizaEstado(138);
        // Marks the motor as uninterruptible and switches the physical state to falling for the
        // jump from the facade.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        // The jump-off sequence 689 starts immediately, together with phase 1.
        PonSecuenciaLibre(689 /* ANIM_CAIDA_LIBRE_VENTANA_T3 */, -1);
        m_uNumFaseAnimSaltarDesdeFachada = 1;
        // Reset so the landing code launches the get-up sequence once.
        m_bLanzadaSecFachadaSaltoT3 = false;
        // Start height of this fall, used for the fall height on landing.
        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }

    // SubRunSTIN_CAMBIANDO_MODO
    // 	comienzo: 139
    // 	tipo sub: 139
    // -----------------------------------------------------
    private void SubRunSTIN_CAMBIANDO_MODO()
    {
        // Counts down the mode-change timer, which must be at least 1 on entry; at zero the mode
        // change is finished and the order reported done.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            FinalizaCambioDeModo();
            DaOrdenPorCumplida();
        }
    }

    // SetEstadoSTIN_CAMBIANDO_MODO
    // 	comienzo: 139
    // 	longitud: 1
    // 	tipo sub: 139
    // -----------------------------------------------------
    private void SetEstadoSTIN_CAMBIANDO_MODO()
    {
        ActualizaEstado(139 /* STIN_CAMBIANDO_MODO */);
        // Clears m_bApartableInterno, which SubRunSTIN_APARTANDOSE treats as a reason to stop
        // stepping aside.
        m_bApartableInterno = false;
    }

    // SubRunSTIN_APARTANDOSE
    // 	comienzo: 140
    // 	tipo sub: 140
    // -----------------------------------------------------
    private void SubRunSTIN_APARTANDOSE()
    {
        // Computes this tick's tentative step-aside movement.
        CalculaDesplazamientoApartandose();

        // In a sector that transfers the pedestrian on its own, no movement is committed by this
        // state.
        bool bSectorAutoTransfiere = SectorMeAutoTransfiere(m_EstadoEstaticoDinamico.pSector);
        if (!bSectorAutoTransfiere && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        }
        else if (!bSectorAutoTransfiere)
        {
            CVolColision pVol = m_pBicho.GetVolColision();
            // Fallback when the tentative position is illegal or blocked: the move is still
            // committed if wall sliding is allowed for the collision volume, the sectors suit the
            // pedestrian's size and the sector does not auto-transfer.
            if (PuedeArrascarParedVolumenPuntual(m_EstadoEstaticoDinamico, pVol, m_pFCriterioSectorValido) && VolumenEnSectoresValidosSegunCanijez(m_EstadoEstaticoDinamico.pSector) && !SectorMeAutoTransfiere(m_EstadoEstaticoDinamico.pSector))
            {
                ConfirmaEstaticoDinamicoLineal();
                ConfirmaEstaticoDinamicoAngular();
            }
        }

        // Counts consecutive ticks with no pedestrian collisions; any collision resets it. E.g.
        // three collision-free ticks in a row bring the counter to 3.
        if (GetColisionesPeatones().Cuenta() == 0)
        {
            m_uTicksSinSerApartado++;
        }
        else
        {
            m_uTicksSinSerApartado = 0;
        }

        // - Si no estoy colisionando con peatones o llevo tres ticks sin estar colisionando
        // – o porque ya he recibido el apartado, pasa a estado neutro desde luego
        if (!m_bApartable || !m_bApartableInterno || m_uTicksSinSerApartado >= 3)
        {
            // Stepping aside ends when the external or internal flag is off, or after three
            // collision-free ticks.
            SetAnimModoHorizontalParado();
            SetEstadoSTIN_SIN_HACER_NADA();
        }
    }

    // SetEstadoSTIN_APARTANDOSE
    // 	comienzo: 140
    // 	longitud: 1
    // 	tipo sub: 140
    // -----------------------------------------------------
    private void SetEstadoSTIN_APARTANDOSE()
    {
        ActualizaEstado(140 /* STIN_APARTANDOSE */);
        // Stepping aside is done walking, and the counter restarts so the three-tick count begins
        // fresh.
        m_bCorriendo = false;
        m_uTicksSinSerApartado = 0;
    }

    // SubRunSTIN_PUNTOALCANZADO
    // 	comienzo: 141
    // 	tipo sub: 141
    // -----------------------------------------------------
    private void SubRunSTIN_PUNTOALCANZADO()
    {
        // This state lasts one tick: it switches to idle at once, then, when the confirmed mode is
        // swimming and the new swim sequences exist, plays sequence 561.
        SetEstadoSTIN_SIN_HACER_NADA();
        if (m_UsaAnim.GetModoAvanceConfirmado() == TModoAvance.MA_NADANDO || m_UsaAnim.GetModoAvanceConfirmado() == TModoAvance.MA_NADANDO_RAPIDO)
        {
            if (m_bTieneNuevasSecuenciasNadar)
            {
                PonSecuenciaLibre(561 /* ANIM_ESTANDO_NADANDO */, 0);
            }
        }
    }

    // SetEstadoSTIN_PUNTOALCANZADO
    // 	comienzo: 141
    // 	longitud: 2
    // 	tipo sub: 141
    // -----------------------------------------------------
    private void SetEstadoSTIN_PUNTOALCANZADO()
    {
        ActualizaEstado(141);
        // Reports ST_CUMPLIDO publicly and clears the vertical speed.
        SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
        m_fVelZ = 0;
    }

    // SetEstadoSTIN_PAUSADO
    // 	comienzo: 142
    // 	longitud: 1
    // 	tipo sub: 142
    // -----------------------------------------------------
    private void SetEstadoSTIN_PAUSADO()
    {
        ActualizaEstado(142 /* STIN_PAUSADO */);
        // Pausing clears the internal flag checked by the step-aside state.
        m_bApartableInterno = false;
    }

    // SetEstadoSTIN_FALLADO
    // 	comienzo: 143
    // 	longitud: 6
    // 	tipo sub: 143
    // -----------------------------------------------------
    private void SetEstadoSTIN_FALLADO()
    {
        // Reports failure publicly, then stops diving, turning, advancing, the free sequence and
        // the internal motor.
        SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
        SetSumergirse(false);
        DesactivaModoGiro();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        QuitaSecuenciaLibre();
        ParaInterno();
        // The state to fall back to comes from RegistroEstados indexed by the current m_uEstado,
        // so it must be read before ActualizaEstado overwrites it; e.g. failing while in state 150
        // uses entry 150's uEstadoFallar.
        uint uEstado = RegistroEstados[(int)m_uEstado].uEstadoFallar;
        ActualizaEstado(uEstado);
    }

    // SubRunSTIN_ENCARANDO_DERRIBAR_PUERTA
    // 	comienzo: 144
    // 	tipo sub: 144
    // -----------------------------------------------------
    private void SubRunSTIN_ENCARANDO_DERRIBAR_PUERTA()
    {
        // Turns toward m_AngDeseado; once within 1 degree, turning stops and the door type picks
        // the next state.
        CalculaGiro();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                DesactivaModoGiro();
                // A TPB_PUERTA goes through the door-transfer path; any other type uses the
                // sector-door path.
                if (m_pPuerta.GetTipoBicho() == TipoBicho.TPB_PUERTA)
                {
                    SetEstadoSTIN_DERRIBANDO_PUERTA();
                }
                else
                {
                    SetEstadoSTIN_DERRIBANDO_PUERTA_DE_SECTOR();
                }
            }
            // The angular state is committed on every legal tick, including the one that switches
            // state.
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            // An illegal or blocked position while facing the door fails the action.
            SetEstadoSTIN_FALLADO();
        }
    }

    // SetEstadoSTIN_ENCARANDO_DERRIBAR_PUERTA
    // 	comienzo: 144
    // 	longitud: 2
    // 	tipo sub: 144
    // -----------------------------------------------------
    private void SetEstadoSTIN_ENCARANDO_DERRIBAR_PUERTA()
    {
        ActualizaEstado(144);
        // Starts turning toward m_AngDeseado, so that angle has to be set before entering this
        // state.
        SetAnimModoGiro(m_AngDeseado);
        m_bCorriendo = false;
    }

    // SubRunSTIN_DERRIBANDO_PUERTA
    // 	comienzo: 145
    // 	tipo sub: 145
    // -----------------------------------------------------
    private void SubRunSTIN_DERRIBANDO_PUERTA()
    {
        m_uTimerAnim--;
        // The timer starts at 1, so it is 0 after the first decrement; since it is unsigned, 0 is
        // never above m_uTickMarcaTiempo and the crossing happens on the first tick.
        if (m_uTimerAnim <= m_uTickMarcaTiempo)
        {
            SetEstadoSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL();
            // The cast requires the door's special info to be a TInfoPuerta; any other type throws
            // InvalidCastException.
            TInfoPuerta InfoPuerta = (TInfoPuerta)m_pPuerta.GetInfoEspecial();
            // Position, sector and angle come from the door's destination, and Transfer moves the
            // creature there directly instead of through the commit calls.
            m_EstadoEstaticoDinamico.Posicion = InfoPuerta.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = InfoPuerta.GetSectorDestino();
            m_EstadoEstaticoDinamico.Ang.Set(InfoPuerta.GetAnguloDestino());
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
        }
    }

    // SetEstadoSTIN_DERRIBANDO_PUERTA
    // 	comienzo: 145
    // 	longitud: 3
    // 	tipo sub: 145
    // -----------------------------------------------------
    private void SetEstadoSTIN_DERRIBANDO_PUERTA()
    {
        ActualizaEstado(145);
        // Marks the motor as uninterruptible while the door is broken.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_DERRIBANDO_PUERTA;
        m_uTimerAnim = 1;
    }
    // SubRunSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL
    // 	comienzo: 146
    // 	tipo sub: 146
    // -----------------------------------------------------
    private void SubRunSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL()
    {
        // At zero the door action ends as a reached point, with the order reported done and the
        // idle mode set.
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            QuitaSecuenciaLibre();
            SetEstadoSTIN_PUNTOALCANZADO();
            DaOrdenPorCumplida();
            m_uTipoActividad = 0;
            RecalculaEstadoFisico();
            SetAnimModoHorizontalParado();
        }
    }

    // SetEstadoSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL
    // 	comienzo: 146
    // 	longitud: 2
    // 	tipo sub: 146
    // -----------------------------------------------------
    private void SetEstadoSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL()
    {
        ActualizaEstado(146);
        // Keeps the motor uninterruptible after crossing the threshold.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_DERRIBANDO_PUERTA;
    }

    // SubRunSTIN_DERRIBANDO_PUERTA_DE_SECTOR
    // 	comienzo: 147
    // 	tipo sub: 147
    // -----------------------------------------------------
    private void SubRunSTIN_DERRIBANDO_PUERTA_DE_SECTOR()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim != 0)
        {
            QuitaSecuenciaLibre();
            SetEstadoSTIN_PUNTOALCANZADO();
            DaOrdenPorCumplida();
            m_uTipoActividad = 0;
            RecalculaEstadoFisico();
            SetAnimModoHorizontalParado();
        }
    }

    // SetEstadoSTIN_DERRIBANDO_PUERTA_DE_SECTOR
    // 	comienzo: 147
    // 	longitud: 3
    // 	tipo sub: 147
    // -----------------------------------------------------
    private void SetEstadoSTIN_DERRIBANDO_PUERTA_DE_SECTOR()
    {
        ActualizaEstado(147);
        // Same uninterruptible mode as the ordinary door, with a one-tick timer.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_DERRIBANDO_PUERTA;
        m_uTimerAnim = 1;
    }

    // SubRunSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA
    // 	comienzo: 148
    // 	tipo sub: 148
    // -----------------------------------------------------
    private void SubRunSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA()
    {
        // Braking: the tentative x and y are the body position plus the velocity, and the velocity
        // then shrinks by 0.875 each tick; e.g. 8 becomes 7, then 6.125.
        m_EstadoEstaticoDinamico.Posicion.x   = m_pBicho.m_DescPos.Posicion.x + m_VecVelocidad.x;
        m_EstadoEstaticoDinamico.Posicion.y   = m_pBicho.m_DescPos.Posicion.y + m_VecVelocidad.y;
        GlobalMembers.ScaleVector(ref m_VecVelocidad, m_VecVelocidad, 0.875f);
        m_EstadoEstaticoDinamico.VecVel.x     = m_VecVelocidad.x;
        m_EstadoEstaticoDinamico.VecVel.y     = m_VecVelocidad.y;
        // Faces along the braking velocity and commits the turn.
        m_AngDeseado.SetAtan2(m_EstadoEstaticoDinamico.VecVel.y, m_EstadoEstaticoDinamico.VecVel.x);
        CalculaGiro();
        ConfirmaEstaticoDinamicoAngular();
        // Cleared so the trace below can fill in the sector it reaches.
        m_EstadoEstaticoDinamico.pSector = null;
        SetEstadoPublico(TEstado.ST_EJECUTANDO);

        // Traces from the body to the tentative position with the walkable-sector criterion.
        // Ending in a different sector cancels the move back to the current position and sector; a
        // true result in the same sector snaps z to the floor.
        if (m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 10f, 10f,
                           new FN_SECTOR_CRITERIA(Criteria_SectorTransitable), ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion))
        {
            if (m_EstadoEstaticoDinamico.pSector != m_pBicho.GetSector())
            {
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            }
            else
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }
        }
        else
        {
            if (m_EstadoEstaticoDinamico.pSector != m_pBicho.GetSector())
            {
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();

            }
        }


        // Braking finishes when the animator frame reaches the last frame of sequence 728; e.g. a
        // length of 40 ends at frame 39.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // Si he terminado la animacion, termino
            if (m_pBicho.GetAnimador().GetFotogramaActual() >= (m_pBicho.Anim_GetLongitudSecuencia(728 /* ANIM_FRENANDO_TRAS_DERRIBAR_PUERTA */) - 1))
            {
                SetEstadoSTIN_SIN_HACER_NADA();
                DaOrdenPorCumplida();
            }

            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            // An illegal or blocked position fails the braking state.
            SetEstadoSTIN_FALLADO();
        }
    }

    // SetEstadoSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA
    // 	comienzo: 148
    // 	longitud: 2
    // 	tipo sub: 148
    // -----------------------------------------------------
    private void SetEstadoSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA()
    {
        ActualizaEstado(148);
        // Starts the braking sequence and confirms and resets the animation usage.
        PonSecuenciaLibre(728 /* ANIM_FRENANDO_TRAS_DERRIBAR_PUERTA */, 0);
        m_UsaAnim.Confirma();
        m_UsaAnim.Reset();
        // The initial braking velocity keeps the current direction, normalised and scaled to
        // VELOCIDAD_INICIAL_DE_FRENADO.
        m_PasoPrecalculado = m_EstadoEstaticoDinamico.VecVel;
        GlobalMembers.NormalizeVector(ref m_PasoPrecalculado);
        GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_PasoPrecalculado, VELOCIDAD_INICIAL_DE_FRENADO);
    }

    // SetEstadoSTIN_QUIETO_FACHADA
    // 	comienzo: 149
    // 	longitud: 1
    // 	tipo sub: 149
    // -----------------------------------------------------
    private void SetEstadoSTIN_QUIETO_FACHADA()
    {
        ActualizaEstado(149 /* STIN_QUIETO_FACHADA */);
        // Marks the creature as on a facade.
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
    }

    // SubRunSTIN_AVANZANDO_FACHADA
    // 	comienzo: 150
    // 	tipo sub: 150
    // -----------------------------------------------------
    private void SubRunSTIN_AVANZANDO_FACHADA()
    {
        TVector2 vOrigen2D = new TVector2();
        TVector2 vDestino2D = new TVector2();
        TVector2 vDireccion = new TVector2();
        TAngulo angDireccion = new TAngulo();

        // Computes this tick's tentative movement along the facade.
        CalculaDesplazamientoEnFachada();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // - Miro si he llegado a mi destino parcial
            float fDistParcial;
            TModoAvance eNuevoModo;

            // Distance to the partial target, compared with 4 below.
            fDistParcial = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_DestinoParcialFachada);

            // – Hay que tener en cuenta que el peatón misma podría estar por delante del destino parcial intermedio
            bool bDestinoRebasado;
            // Overshoot also requires the target z to lie strictly between the body z and the
            // tentative z. E.g. target 10, body 8 and tentative 11 give 2 × -1 < 0, so it counts;
            // a tentative z of 9 gives a positive product, so it does not.
            bDestinoRebasado = DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_DestinoParcialFachada, m_pBicho.m_DescPos.Posicion);
            if (bDestinoRebasado)
            {
                bDestinoRebasado = (m_DestinoParcialFachada.z - m_pBicho.m_DescPos.Posicion.z) * (m_DestinoParcialFachada.z - m_EstadoEstaticoDinamico.Posicion.z) < 0f;
            }
            // The partial target counts as reached when it is close enough or was overshot.
            if ((fDistParcial < 4f) || bDestinoRebasado)
            {
                // – Miro si he llegado a mi destino final
                if (GlobalMembers.Dist2Vector(m_DestinoParcialFachada, m_Destino) < 4f)
                {
                    // The partial target coincides with the final target, so the facade move order
                    // is completed.
                    CumpleOrdenDesplazamientoFachada();
                }
                else
                {
                    // – Calculo un nuevo destino parcial
                    if (m_pFachada.CalcPuntoParcial(m_DestinoParcialFachada, m_Destino, ref m_DestinoParcialFachada) == 0)
                    {
                        // – Ajusto el modo (chester) en funcion de si torcemos o no
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_pBicho.m_DescPos.Posicion, ref vOrigen2D);
                        // A zero result from CalcPuntoParcial writes the next partial target back
                        // into m_DestinoParcialFachada; any other result fails. The direction runs
                        // from the body to the new target in the facade's local 2D frame.
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_DestinoParcialFachada, ref vDestino2D);
                        GlobalMembers.SubVector(ref vDireccion, vDestino2D, vOrigen2D);
                        angDireccion.SetFromVector(vDireccion.x, vDireccion.y);

                        float fAbsAngDir;

                        fAbsAngDir = math.abs(angDireccion.GetGrados());
                        if (fAbsAngDir > ALTURA_MURO_ENCARAMABLE && fAbsAngDir < 135f)
                        {
                            // Inside the vertical band the sign of y picks up or down; zero picks
                            // down.
                            if (vDireccion.y > 0)
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_ARRIBA;
                            }
                            else
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_ABAJO;
                            }
                        }
                        else
                        {
                            // Otherwise the sign of x picks right or left; zero picks left.
                            if (vDireccion.x > 0)
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_DERECHA;
                            }
                            else
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_IZQUIERDA;
                            }
                        }

                        m_UsaAnim.SetModoAvance(eNuevoModo);
                    }
                    else
                    {
                        SetEstadoSTIN_FALLADO();
                    }
                }
            }
            // Commits on every legal tick, including one where the checks above switched state.
            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    // SetEstadoSTIN_AVANZANDO_FACHADA
    // 	comienzo: 150
    // 	longitud: 1
    // 	tipo sub: 150
    // -----------------------------------------------------
    private void SetEstadoSTIN_AVANZANDO_FACHADA()
    {
        ActualizaEstado(150 /* STIN_AVANZANDO_FACHADA */);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
    }

    // SubRunSTIN_AVANZANDO_FACHADA_BUSCADOR
    // 	comienzo: 151
    // 	tipo sub: 151
    // -----------------------------------------------------
    private void SubRunSTIN_AVANZANDO_FACHADA_BUSCADOR()
    {
        TVector2 vOrigen2D = new TVector2();
        TVector2 vDestino2D = new TVector2();
        TVector2 vDireccion = new TVector2();
        TAngulo angDireccion = new TAngulo();

        // Same facade movement as SubRunSTIN_AVANZANDO_FACHADA, except what happens on reaching
        // the final target.
        CalculaDesplazamientoEnFachada();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // - Miro si he llegado a mi destino parcial
            float fDistParcial;
            TModoAvance eNuevoModo;

            fDistParcial = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, m_DestinoParcialFachada);

            // – Hay que tener en cuenta que el peatón misma podría estar por delante del destino parcial intermedio
            bool bDestinoRebasado;
            // Overshoot uses the same z test as the plain facade state.
            bDestinoRebasado = DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_DestinoParcialFachada, m_pBicho.m_DescPos.Posicion);
            if (bDestinoRebasado)
            {
                bDestinoRebasado = (m_DestinoParcialFachada.z - m_pBicho.m_DescPos.Posicion.z) * (m_DestinoParcialFachada.z - m_EstadoEstaticoDinamico.Posicion.z) < 0f;
            }
            if ((fDistParcial < 4f) || bDestinoRebasado)
            {
                // – Miro si he llegado a mi destino final
                if (GlobalMembers.Dist2Vector(m_DestinoParcialFachada, m_Destino) < 4f)
                {
                    // At the final target the move continues onto the destination facade only if
                    // it is set and transitable; otherwise the state fails.
                    if (m_pFachadaDestino != null && m_pFachadaDestino.EsTransitable())
                    {
                        GestionaCambioDeFachada();
                    }
                    else
                    {
                        SetEstadoSTIN_FALLADO();
                    }
                }
                else
                {
                    // – Calculo un nuevo destino parcial
                    if (m_pFachada.CalcPuntoParcial(m_DestinoParcialFachada, m_Destino, ref m_DestinoParcialFachada) == 0)
                    {
                        // – Ajusto el modo (chester) en funcion de si torcemos o no
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_pBicho.m_DescPos.Posicion, ref vOrigen2D);
                        // The new partial target is converted to the facade's local 2D frame to
                        // choose the climbing direction.
                        m_pFachada.GetMapaFachada().Mundo3D2Local2D(m_DestinoParcialFachada, ref vDestino2D);
                        GlobalMembers.SubVector(ref vDireccion, vDestino2D, vOrigen2D);
                        angDireccion.SetFromVector(vDireccion.x, vDireccion.y);

                        float fAbsAngDir;

                        fAbsAngDir = math.abs(angDireccion.GetGrados());
                        if (fAbsAngDir > ALTURA_MURO_ENCARAMABLE && fAbsAngDir < 135f)
                        {
                            if (vDireccion.y > 0)
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_ARRIBA;
                            }
                            else
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_ABAJO;
                            }
                        }
                        else
                        {
                            if (vDireccion.x > 0)
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_DERECHA;
                            }
                            else
                            {
                                eNuevoModo = TModoAvance.MA_FACHADA_MOV_IZQUIERDA;
                            }
                        }

                        m_UsaAnim.SetModoAvance(eNuevoModo);
                    }
                    else
                    {
                        SetEstadoSTIN_FALLADO();
                    }
                }
            }
            // Commits on every legal tick, as in the plain facade state.
            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    // SetEstadoSTIN_AVANZANDO_FACHADA_BUSCADOR
    // 	comienzo: 151
    // 	longitud: 1
    // 	tipo sub: 151
    // -----------------------------------------------------
    private void SetEstadoSTIN_AVANZANDO_FACHADA_BUSCADOR()
    {
        ActualizaEstado(151);
        // Marks the creature as on a facade for the search variant as well.
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
    }
}
