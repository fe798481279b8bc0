/*
 * Runs a pedestrian motor's dying sequences as pairs of methods: a SetEstado method enters a state
 * (ActualizaEstado, and for the entry states the death flags, FST_CAYENDO and an animation whose
 * length is loaded into m_uTimerAnim), and a SubRun method advances it once per tick until it
 * hands off to the next state. The states form chains: wall fall in three phases; climbing, pole,
 * fence and cable deaths go dying → falling → fallen; explosion flights end in STIN_MUERTO or
 * water dying; window falls land at a destination. The moving states write a tentative position
 * into m_EstadoEstaticoDinamico, test it with PosicionEnMapaEsLegal and OtrosBichosImpidenMoverme,
 * clamp z to the sector floor, and commit only through ConfirmaEstaticoDinamicoLineal. Each SubRun
 * reads timers, phases and speeds that its SetEstado loaded, so the SetEstado call must come
 * first.
 */
using UnityEngine;
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Three-phase wall death: phase 1 waits out sequence 680, phase 2 falls until the floor is
    /// reached, phase 3 waits out sequence 682 and returns the motor to a reached-point, horizontal
    /// idle state.
    /// </summary>
    private void SubRunSTIN_MURIENDO_EN_FACHADA()
    {
        // Writes only the tentative state; nothing moves until ConfirmaEstaticoDinamicoLineal runs
        // after the switch, and that happens only when the position is legal and unblocked.
        CalculaDesplazamientoMuriendo_EnFachada();

        // An illegal or blocked position sends the motor to STIN_FALLADO on that tick, and the
        // phase does not advance.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                switch (m_uNumFaseAnimMorirEnFachada)
                {
                    case 1:
                        // SetEstado loaded the timer with the length of 680, so this counts one
                        // tick down per call and switches on the tick it reaches zero.
                        m_uTimerAnim--;
                        if (m_uTimerAnim == 0)
                        {
                            m_UsaAnim.SetModoAnimLibre(681);
                            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(681);
                            m_uNumFaseAnimMorirEnFachada = 2;
                            // Starting vertical speed for the drop; phase 2 compares the floor
                            // with z + m_fVelZ to see a landing coming one tick early.
                            m_fVelZ = -3.0f;
                        }
                        break;
                    case 2:
                        // Floor height under the tentative position, which has already been moved
                        // by this tick's fall.
                        float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                        // The tentative z has gone below the floor, so this is the landing tick.
                        if (fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                        {
                            // Fall height is measured from the z recorded on entry to the
                            // committed z, not the tentative one; for example entering at 100 and
                            // now at 40 passes 60.
                            GestionaFinalCaida(math.abs(m_fZInicioCaida - m_pBicho.m_DescPos.Posicion.z), m_EstadoEstaticoDinamico);
        
                            // Clamps to the floor so the committed position never ends below the
                            // ground.
                            m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                            // Sequence 682 may have been started on an earlier tick by the branch
                            // below; the flag stops it from being restarted on landing.
                            if (!m_bLanzadaSecCaerseHeridoDesdeFachadaT3)
                            {
                                m_UsaAnim.SetModoAnimLibre(682);
                                m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(682);
                                m_bLanzadaSecCaerseHeridoDesdeFachadaT3 = true;
                            }
                            // The timer is reloaded either way, so phase 3 waits the full length
                            // of 682 counted from the landing tick.
                            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(682);
                            m_uNumFaseAnimMorirEnFachada = 3;
                        }
                        else if (fAltura >= m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ)
                        {
                            m_UsaAnim.SetModoAnimLibre(682);
                            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(682);
                            m_bLanzadaSecCaerseHeridoDesdeFachadaT3 = true;
                        }
                        break;
                    case 3:
                        m_uTimerAnim--;
                        if (m_uTimerAnim == 0)
                        {
                            // The free sequence is removed before the state change so the idle
                            // animation set at the end is not overridden by it.
                            QuitaSecuenciaLibre();
                            SetEstadoSTIN_PUNTOALCANZADO();
                            DaOrdenPorCumplida();
                            m_uTipoActividad = 0;
                            RecalculaEstadoFisico();

                            SetAnimModoHorizontalParado();
                        }
                        break;
                    default:
                        break;
                }
                // Commits the tentative position in every phase, including the landing tick after
                // z was clamped.
                ConfirmaEstaticoDinamicoLineal();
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

    /// <summary>
    /// Entry for the wall death: drops any wounded sequence, makes the body non-pushable, sets both
    /// dying flags and the dead motor flag, stops advance mode, and starts phase 1 on sequence 680.
    /// </summary>
    private void SetEstadoSTIN_MURIENDO_EN_FACHADA()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_MURIENDO_EN_FACHADA);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_bHaTerminadoDePalmar = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoAnimLibre(680);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(680);
        m_uNumFaseAnimMorirEnFachada = 1;
        // Cleared so that phase 2 can start 682 exactly once, either before or at landing.
        m_bLanzadaSecCaerseHeridoDesdeFachadaT3 = false;
        // Read from the committed position; phase 2 subtracts the landing z from it to measure the
        // fall.
        m_fZInicioCaida = m_pBicho.m_DescPos.Posicion.z;
    }

    /// <summary>
    /// Death after an explosion or run-over: the body slides on the forced impulse until the timer
    /// runs out, then becomes STIN_MUERTO or, on deep or submarine water, enters water dying.
    /// </summary>
    private void SubRunSTIN_MURIENDO_EXPLOS_ATROPELLO()
    {
        CalculaDesplazamientoTrasImpulsoForzoso();

        // Cleared every tick, before any of the position checks.
        m_pVentanaVolando = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // This state also requires the volume to lie in valid walking sectors before the
            // tentative move is committed.
            if (VolumenEnSectoresValidosAndando(m_EstadoEstaticoDinamico.pSector))
            {
                // A body blocked only by the creature that ran it over still moves, so the hitting
                // creature does not hold the corpse in place.
                if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) ||
                    m_pBichoQueMeAtropella == m_pBichoImpideMoverme)
                    ConfirmaEstaticoDinamicoLineal();
            }
        }

        // Water ends the state early: with 15 ticks left on a deep-water sector the body switches
        // now instead of waiting all 15.
        if ((m_uTimerAnim == 0) ||
           ((m_uTimerAnim < 20) && (m_pBicho.GetSector().EsTerrenoAguaProfunda() || m_pBicho.GetSector().EsTerrenoSubmarino())))
        {
            if (m_pBicho.GetSector().EsTerrenoAguaProfunda() || m_pBicho.GetSector().EsTerrenoSubmarino())
            {
                // The splash uses the committed position and sector, and sequence 44 is set before
                // the state change.
                CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
                PonSecuenciaLibre(44, -1);
                SetEstadoSTIN_MURIENDO_EN_AGUA();
            }
            else
            {
                SetEstadoSTIN_MUERTO();
                // Zeroing the impulse velocity stops the corpse from sliding on in the next state.
                m_VecVelTrasImpulsoForzoso = new TVector2();
            }
        }
        // The guarded decrement holds the unsigned timer at zero; because the end test runs first,
        // a timer of 1 ends on the following tick.
        if (m_uTimerAnim != 0)
            m_uTimerAnim--;
    }

    /// <summary>
    /// Sets no timer and no animation, so the countdown continues from whatever m_uTimerAnim holds
    /// when this state is entered.
    /// </summary>
    private void SetEstadoSTIN_MURIENDO_EXPLOS_ATROPELLO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_MURIENDO_EXPLOS_ATROPELLO);
        m_bApartableInterno = false;
        m_bPalmando = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
    }

    /// <summary>
    /// While the timer is nonzero it counts down and, as soon as the forced impulse is over, hands
    /// off to the explosion/run-over dying state; at zero nothing happens in this state.
    /// </summary>
    private void SubRunSTIN_VOLANDO_POR_LOS_AIRES()
    {
        if (m_uTimerAnim != 0)
        {
            m_uTimerAnim--;
            if (m_bImpulsadoForzosamente == false)
            {
                PasaAEstadoMuriendoExplosAtropello();
            }
        }
    }

    private void SetEstadoSTIN_VOLANDO_POR_LOS_AIRES()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_VOLANDO_POR_LOS_AIRES);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        // Maps the random result 0 to 3 onto sequences 450 to 453; any other result leaves
        // m_uSecExplosionUsada as it was.
        switch (CalcRandom(0, m_uMaxSecExplosion))
        {
            case 0:
                m_uSecExplosionUsada = 450;
                break;
            case 1:
                m_uSecExplosionUsada = 451;
                break;
            case 2:
                m_uSecExplosionUsada = 452;
                break;
            case 3:
                m_uSecExplosionUsada = 453;
                break;
        }
        PonSecuenciaLibre(m_uSecExplosionUsada, -1);
        // Adds one to the current timer instead of loading a sequence length, so the flight time
        // comes from the value already in place.
        m_uTimerAnim++;
        m_bPalmando = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_bApartableInterno = false;
    }

    /// <summary>
    /// Window flight, first part: counts down, and once the impulse is over it switches only when
    /// the timer is more than 5 below the length of 450.
    /// </summary>
    private void SubRunSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1()
    {
        if (m_uTimerAnim != 0)
        {
            m_uTimerAnim--;
            if (m_bImpulsadoForzosamente == false)
            {
                // The timer starts at length + 1, so the switch needs at least 7 ticks; with
                // length 30 it starts at 31 and after 7 ticks 24 + 5 < 30 holds.
                if (m_uTimerAnim + 5 < (uint)m_pBicho.Anim_GetLongitudSecuencia(450))
                {
                    PasaAEstadoMuriendoExplosAtropelloPorVentana();
                }
            }
        }
    }

    private void SetEstadoSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_uSecExplosionUsada = 450;
        // Unlike the random flight, this one always plays 450 and loads its full length.
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosionUsada);
        PonSecuenciaLibre(m_uSecExplosionUsada, -1);
        // The extra tick offsets the decrement at the start of SubRun, so the first tick leaves
        // the timer at the full length.
        m_uTimerAnim++;
        m_bPalmando = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_bApartableInterno = false;
    }

    /// <summary>
    /// Window flight, second part: moves on the flying impulse and ends like the explosion death,
    /// but with no early water exit and no sector volume check.
    /// </summary>
    private void SubRunSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2()
    {
        CalculaDesplazamientoTrasImpulsoForzosoVolando();

        m_pVentanaVolando = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // As in the run-over state, being blocked by the creature that hit the body does not
            // stop the move.
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) ||
               m_pBichoQueMeAtropella == m_pBichoImpideMoverme)
                ConfirmaEstaticoDinamicoLineal();
        }

        // Ends only at exactly zero; the guarded decrement below keeps the unsigned timer from
        // passing zero.
        if (m_uTimerAnim == 0)
        {
            if (m_pBicho.GetSector().EsTerrenoAguaProfunda() || m_pBicho.GetSector().EsTerrenoSubmarino())
            {
                CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
                PonSecuenciaLibre(44, -1);
                SetEstadoSTIN_MURIENDO_EN_AGUA();
            }
            else
            {
                SetEstadoSTIN_MUERTO();
                m_VecVelTrasImpulsoForzoso = new TVector2();
            }
        }
        if (m_uTimerAnim != 0)
            m_uTimerAnim--;
    }

    private void SetEstadoSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2);
        // Keeps the timer from the previous state; only the vertical speed is reset.
        m_bApartableInterno = false;
        m_bPalmando = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        // Starting downward speed for CalculaDesplazamientoTrasImpulsoForzosoVolando.
        m_fVelZ = -1.0f;
    }

    /// <summary>
    /// Water death: a body on a shore sector is made STIN_MUERTO at once; elsewhere it may sink
    /// into a dive scenario once, then drifts on a current that speeds up while floating and slows
    /// down on the bottom until it dies.
    /// </summary>
    private void SubRunSTIN_MURIENDO_EN_AGUA()
    {
        if ((m_pBicho.GetSector() == null) || (!m_pBicho.GetSector().EsTerrenoOrilla()))
        {
            // The transfer happens at most once: m_bMuertoBajoAgua is set below on success, and
            // the sector must be deep water with sinking allowed.
            if (!m_bMuertoBajoAgua && m_bMuertoAguaPuedeHundirse && m_pBicho.GetSector().EsTerrenoAguaProfunda())
            {
                // A result of -1 means no dive scenario is reachable from this sector and the body
                // stays in the current map.
                int EscenarioDestino = Globals.g_pMundo.CalcEscenarioDestinoBuceo(m_pBicho.GetSector());
                if (EscenarioDestino != -1)
                {
                    TSector? pSector = null;
                    CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(EscenarioDestino);
                    if (pMapa != null)
                    {
                        // Looks up the same 3D point in the destination map; without a sector
                        // there the body is not transferred.
                        pSector = pMapa.FindSector3D(m_EstadoEstaticoDinamico.Posicion);
                    }
                    if (pSector != null)
                    {
                        // Keeps x and y but places the body at the destination map's top z,
                        // keeping its facing angle.
                        TVector3 VecNuevaPos = new TVector3(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y, pSector.GetMapa().GetMaxZ());

                        m_pBicho.Transfer(VecNuevaPos, pSector, m_pBicho.GetAngulo());
                        m_pBicho.GetAnimador().Anim_LaunchBlood(1);
                        m_bMuertoBajoAgua = true;
                    }
                }
            }

            // The drift is computed after any transfer, so it starts from the new position.
            CalculaDesplazamientoMuriendoEnAgua();

            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    // Floor reached: each grounded tick removes 0.05 from the current, so from 1.0
                    // it takes about 19 grounded ticks before the body is declared dead.
                    if (fAltura >= m_EstadoEstaticoDinamico.Posicion.z)
                    {
                        m_EstadoEstaticoDinamico.Posicion.z = fAltura;

                        if (m_fMuertoVelCorriente > 0.05f)
                        {
                            m_fMuertoVelCorriente -= 0.05f;
                        }
                        else
                        {
                            SetEstadoSTIN_MUERTO();
                            DaOrdenPorCumplida();
                        }
                    }
                    else
                    {
                        // A floating body more than 3 above the floor is reverted to its committed
                        // position and sector and declared dead, so the tentative drift is not
                        // applied.
                        if (!m_bMuertoBajoAgua && (m_EstadoEstaticoDinamico.Posicion.z - fAltura) > 3.0f)
                        {
                            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                            SetEstadoSTIN_MUERTO();
                            DaOrdenPorCumplida();
                        }
                        else
                        {
                            // Away from the floor the current grows by 0.05 per tick and stops
                            // growing once it reaches 1.0.
                            if (m_fMuertoVelCorriente < 1.0f)
                            {
                                m_fMuertoVelCorriente += 0.05f;
                            }
                        }
                    }
                    // Only a sunken body needs its shadow repositioned while drifting.
                    if (m_bMuertoBajoAgua)
                    {
                        UpdatePosSombra();
                    }
                    ConfirmaEstaticoDinamicoLineal();
                }
                else
                {
                    // Blocked or illegal positions end the drift at once instead of failing the
                    // state.
                    SetEstadoSTIN_MUERTO();
                    DaOrdenPorCumplida();
                }
            }
            else
            {
                SetEstadoSTIN_MUERTO();
                DaOrdenPorCumplida();
            }
        }
        else
        {
            SetEstadoSTIN_MUERTO();
            DaOrdenPorCumplida();
        }
    }

    /// <summary>
    /// Entry for water death: removes the ordering position force, sets a slow 2 degree turn, full
    /// current and no vertical speed.
    /// </summary>
    private void SetEstadoSTIN_MURIENDO_EN_AGUA()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_MURIENDO_EN_AGUA);
        m_pBicho.Anim_QuitaFuerzaPosOrdenacion();

        SetVelGiro(TAngulo.MakeAnguloGrados(2.0f));
        m_fMuertoVelCorriente = 1.0f;
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_fVelZ = 0.0f;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        // A body entering on a submarine sector counts as already under water, so SubRun never
        // tries the dive transfer for it.
        m_bMuertoBajoAgua = m_pBicho.GetSector().EsTerrenoSubmarino();
    }

    /// <summary>
    /// Waits out sequence 228, whose length SetEstado loaded, then switches to the falling state.
    /// </summary>
    private void SubRunSTIN_ESCALANDO_MURIENDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_ESCALANDO_MURIENDO_CAYENDO();
        }
    }

    /// <summary>
    /// Entry for dying while climbing: same death flags and FST_CAYENDO as the other entry states,
    /// then sequence 228.
    /// </summary>
    private void SetEstadoSTIN_ESCALANDO_MURIENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ESCALANDO_MURIENDO);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_bHaTerminadoDePalmar = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(228);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(228);

        /// Quito restricciones aqui si las tuviera
        m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
        m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
    }

    /// <summary>
    /// Fall after dying while climbing: prefers the floor under the committed position, found
    /// before this tick's move, and uses the tentative sector's floor only when no sector was found
    /// there.
    /// </summary>
    private void SubRunSTIN_ESCALANDO_MURIENDO_CAYENDO()
    {
        bool bEnSectorDefinido = false;
        TSector? pSector = null;
        float fAltura = 0;

        /// Miro el sector en el que estoy
        if (m_pBicho.GetSector() != null)
        {
            pSector = m_pBicho.GetSector().GetMapa().FindSector3D(m_pBicho.m_DescPos.Posicion);
        }
        /// Si es valido (es decir además de tener uno me ha dado altura) guardo todo para después
        if (pSector != null)
        {
            fAltura = pSector.GetAltura(m_pBicho.m_DescPos.Posicion);
            bEnSectorDefinido = true;
        }

        // Runs after the lookup above, so fAltura belongs to where the body was, not where it is
        // going.
        CalculaDesplazamientoCayendo();

        // Cleared so the blocker recorded by this tick's check is fresh.
        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                if (!bEnSectorDefinido)
                {
                    fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                }

                // On landing the tentative sector is also replaced by the one found in the lookup,
                // keeping z and sector consistent.
                if (fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    if (bEnSectorDefinido)
                    {
                        m_EstadoEstaticoDinamico.pSector = pSector;
                    }
                    SetEstadoSTIN_ESCALANDO_MURIENDO_CAIDO();
                }
                // Commits on the landing tick too, after z was clamped to the floor.
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                // Blocked or illegal positions skip straight to the fallen state without moving
                // the body.
                SetEstadoSTIN_ESCALANDO_MURIENDO_CAIDO();
            }
        }
        else
        {
            SetEstadoSTIN_ESCALANDO_MURIENDO_CAIDO();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_MURIENDO_CAYENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ESCALANDO_MURIENDO_CAYENDO);
        // If sequence 229 is missing the current animation stays and the timer is set to 1.
        if (m_pBicho.Anim_TieneSecuencia(229))
        {
            m_UsaAnim.SetModoAnimLibre(229);
            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(229);
        }
        else
        {
            m_uTimerAnim = 1;
        }
    }

    /// <summary>
    /// Waits out sequence 230, then sets sequence 231 and completes the order; the state is not
    /// changed here.
    /// </summary>
    private void SubRunSTIN_ESCALANDO_MURIENDO_CAIDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            m_UsaAnim.SetModoAnimLibre(231);
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_MURIENDO_CAIDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_ESCALANDO_MURIENDO_CAIDO);
        // Same fallback as the falling state: without sequence 230 the timer is 1, so the next
        // tick goes straight to 231.
        if (m_pBicho.Anim_TieneSecuencia(230))
        {
            m_UsaAnim.SetModoAnimLibre(230);
            m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(230);
        }
        else
        {
            m_uTimerAnim = 1;
        }
    }

    /// <summary>
    /// Waits out sequence 266, then switches to the pole falling state.
    /// </summary>
    private void SubRunSTIN_TREPANDO_POSTE_MURIENDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO();
        }
    }

    private void SetEstadoSTIN_TREPANDO_POSTE_MURIENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_TREPANDO_POSTE_MURIENDO);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_bHaTerminadoDePalmar = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(266);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(266);
    }

    /// <summary>
    /// Same fall and landing as the climbing fall, but always uses the tentative sector's floor.
    /// </summary>
    private void SubRunSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO()
    {
        CalculaDesplazamientoCayendo();

        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                if (fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
                }
                // Commits on every legal, unblocked tick, including the landing tick.
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
            }
        }
        else
        {
            SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
        }
    }


    private void SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_TREPANDO_POSTE_MURIENDO_CAYENDO);

        m_UsaAnim.SetModoAnimLibre(267);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(267);
    }

    /// <summary>
    /// After sequence 268 the body becomes STIN_MUERTO and the order is completed.
    /// </summary>
    private void SubRunSTIN_TREPANDO_POSTE_MURIENDO_CAIDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_MUERTO();
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_TREPANDO_POSTE_MURIENDO_CAIDO);
        m_UsaAnim.SetModoAnimLibre(268);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(268);
    }

    /// <summary>
    /// Waits out sequence 266, then switches to the fence falling state.
    /// </summary>
    private void SubRunSTIN_PASANDO_VALLA_MURIENDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAYENDO();
        }
    }

    /// <summary>
    /// Fence death uses the same three sequences as the pole death: 266, 267 and 268.
    /// </summary>
    private void SetEstadoSTIN_PASANDO_VALLA_MURIENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_PASANDO_VALLA_MURIENDO);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_bHaTerminadoDePalmar = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(266);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(266);

    }

    /// <summary>
    /// Fence fall: moves and lands the same way as the pole fall; landing on the floor leads to the
    /// fence fallen state.
    /// </summary>
    private void SubRunSTIN_PASANDO_VALLA_MURIENDO_CAYENDO()
    {
        CalculaDesplazamientoCayendo();

        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                if (fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAIDO();
                }
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
            }
        }
        else
        {
            SetEstadoSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
        }
    }

    private void SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAYENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_PASANDO_VALLA_MURIENDO_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(267);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(267);
    }

    /// <summary>
    /// After sequence 268 only the order is completed; the state is not changed here.
    /// </summary>
    private void SubRunSTIN_PASANDO_VALLA_MURIENDO_CAIDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_PASANDO_VALLA_MURIENDO_CAIDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_PASANDO_VALLA_MURIENDO_CAIDO);
        m_UsaAnim.SetModoAnimLibre(268);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(268);
    }

    /// <summary>
    /// Waits out sequence 270, then switches to the cable falling state.
    /// </summary>
    private void SubRunSTIN_COLGADO_CABLE_MURIENDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAYENDO();
        }
    }

    private void SetEstadoSTIN_COLGADO_CABLE_MURIENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_COLGADO_CABLE_MURIENDO);
        m_pBicho.GetAnimador().Anim_QuitaSecHerido();
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_bApartableInterno = false;
        m_bPalmando = true;
        m_bHaTerminadoDePalmar = true;
        ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(270);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(270);
    }

    /// <summary>
    /// Cable fall: on landing, deep water under the committed sector turns it into a water death
    /// with a splash; any other landing, or a blocked or illegal position, leads to the fallen
    /// state.
    /// </summary>
    private void SubRunSTIN_COLGADO_CABLE_MURIENDO_CAYENDO()
    {
        CalculaDesplazamientoCayendo();

        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            if (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                if (fAltura > m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    if (m_pBicho.GetSector().EsTerrenoAguaProfunda())
                    {
                        CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
                        SetEstadoSTIN_MURIENDO_EN_AGUA();
                        // Set after SetEstadoSTIN_MURIENDO_EN_AGUA, which chooses no animation, so
                        // the body plays the fallen sequence 272 while drifting.
                        m_UsaAnim.SetModoAnimLibre(272);
                        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(272);
                    }
                    else
                    {
                        SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAIDO();
                    }
                }
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAIDO();
            }
        }
        else
        {
            SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAIDO();
        }
    }

    private void SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAYENDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_COLGADO_CABLE_MURIENDO_CAYENDO);
        m_UsaAnim.SetModoAnimLibre(271);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(271);
    }

    /// <summary>
    /// After sequence 272 the body becomes STIN_MUERTO and the order is completed.
    /// </summary>
    private void SubRunSTIN_COLGADO_CABLE_MURIENDO_CAIDO()
    {
        m_uTimerAnim--;
        if (m_uTimerAnim == 0)
        {
            SetEstadoSTIN_MUERTO();
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_COLGADO_CABLE_MURIENDO_CAIDO()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_COLGADO_CABLE_MURIENDO_CAIDO);
        m_UsaAnim.SetModoAnimLibre(272);
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(272);
    }

    /// <summary>
    /// Fall through a window toward a destination stored two sibling steps from m_pVentana: each
    /// tick the frame counter advances, the body moves along its facing and falls under gravity,
    /// and once the counter reaches m_uTimerAnim it is placed at the destination and lands.
    /// </summary>
    private void SubRunSTIN_CAYENDO_MUERTO_POR_VENTANA()
    {
        // The destination data used below are read from this node's own sibling.
        TInfoVentana NodoCI = (TInfoVentana)((TInfoVentana)m_pVentana.GetInfoEspecial()).GetHermano().GetInfoEspecial();

        // Animacion asociada a la proyeccion
        m_pBicho.GetAnimador().Anim_SetFrameAbsolutoNormalizado(m_fFrameAct / (m_pBicho.Anim_GetLongitudSecuencia(450) - 1));
        // Long jumps advance the counter by a different step while it is below 0.3.
        if (m_bSaltoVentanaImpulsadoLargo && (m_fFrameAct < 0.3f))
        {
            m_fFrameAct += ACELERACION_MAX_DEFECTO;
        }
        else
        {
            m_fFrameAct += FACTOR_INERCIA_GOTOBUSC;
        }

        // Horizontal step from the committed position along the facing angle, at the per-tick
        // speed computed on entry.
        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + (m_pBicho.GetAngulo().Cos() * m_fVelSaltandoImpulsadoPrimerTick);
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + (m_pBicho.GetAngulo().Sin() * m_fVelSaltandoImpulsadoPrimerTick);
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z;
        // When no sector contains the new point, the search falls back to the sector above it.
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(m_EstadoEstaticoDinamico.Posicion);
        if (m_EstadoEstaticoDinamico.pSector == null)
        {
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3DPorEncima(m_EstadoEstaticoDinamico.Posicion);
        }
        // Applies this tick's vertical speed but never goes below the floor of the new sector.
        m_EstadoEstaticoDinamico.Posicion.z = math.max(m_pBicho.m_DescPos.Posicion.z + m_fVelZ, m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion));
        float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

        // Also never more than 5 below the destination z.
        if (m_EstadoEstaticoDinamico.Posicion.z < ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestinoImpulsado().z + -5)
        {
            m_EstadoEstaticoDinamico.Posicion.z = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestinoImpulsado().z + -5;
        }
        // Gravity: m_fVelZ drops 0.17 each tick, so from 0 it becomes -0.17, then -0.34.
        m_fVelZ -= 0.17f;
        // Commits the flight step before the end test so the last flight tick is kept.
        ConfirmaEstaticoDinamicoLineal();

        /// Si la animacion ha terminado pasa a estado de caida en el suelo
        if (m_fFrameAct >= m_uTimerAnim)
        {
            // On arrival x, y and sector snap to the destination; z keeps its flight value.
            m_EstadoEstaticoDinamico.Posicion.x = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestinoImpulsado().x;
            m_EstadoEstaticoDinamico.Posicion.y = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestinoImpulsado().y;
            m_EstadoEstaticoDinamico.pSector = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetSectorDestinoImpulsado();

            // Stops inertia and both velocities so the landed body does not slide.
            m_bInercias = false;
            GlobalMembers.SetVector(ref m_VecVelocidad, 0, 0);
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0, 0);

            fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

            // Still more than 3 above the floor, the body goes on to the ground falling state
            // instead of landing here.
            if (m_EstadoEstaticoDinamico.Posicion.z > (fAltura + 3))
            {
                SetEstadoSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO();
            }
            else
            {
                uint MaterialViento;
                // The material passed with the sound depends on the faction: 1 for faction 0, 2
                // for any other.
                if (m_pBicho.GetTipoBando() == 0)
                {
                    MaterialViento = 1;
                }
                else
                {
                    MaterialViento = 2;
                }

                // Shore landings play one sound with a water splash; other terrain plays a
                // different sound with no splash.
                if (m_EstadoEstaticoDinamico.pSector.EsTerrenoOrilla())
                {
                    PrimSonidos.Play_SonidoFisicoPos(1313096756u,
                                                      m_EstadoEstaticoDinamico.Posicion,
                                                      m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario(),
                                                      MaterialViento, null, 0.75f);
                    CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
                }
                else
                {
                    PrimSonidos.Play_SonidoFisicoPos(1396785481u,
                                                      m_EstadoEstaticoDinamico.Posicion,
                                                      m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario(),
                                                      MaterialViento, null, 0.75f);
                }

                // Snaps to the floor before effects are created, so they use the ground position.
                m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                // Aquatic terrain that is not shore gets a splash effect.
                if (!m_EstadoEstaticoDinamico.pSector.EsTerrenoOrilla() && m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
                {
                    CEfectoVPSimple pEfecto = new();
                    // An Init result of 0 means the effect is ready; only then is the particle
                    // system created and the effect started and added to the world, and otherwise
                    // the effect is dropped.
                    if (pEfecto.Init(m_pBicho, m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector,
                                Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(),
                                RADIO_CHARCO_PEATON_DEFECTO,
                                Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("JumpSplash01"),
                                20u, 5u, 1.0f) == 0)
                    {
                        CPSystemChapoteo pChapoteo = new();
                        if (pChapoteo.Init(GameToUnity.ParticleSystem.SplashMedium,
                                           GameToUnity.UpdateToBodgedPos(m_EstadoEstaticoDinamico.Posicion),
                                           TVector3.Zero,
                                           ChapoteoType.CHAPOTEO_SUAVE,
                                           m_EstadoEstaticoDinamico.pSector.GetIndiceEscenario()) != 1)
                        {
                            // A particle Init result other than 1 leaves the particle system
                            // switched off.
                            pChapoteo.ActivarSistema(false);
                        }
                        pEfecto.Start();
                        Globals.g_pMundo.MeteEfectoEnMundo(pEfecto);
                    }
                    else
                    {
                        pEfecto = null;
                    }
                }

                // The landing sector target is cleared before the order is completed and the motor
                // goes idle.
                m_pSectorDondeCaigo = null;

                DaOrdenPorCumplida();
                SetEstadoSTIN_SIN_HACER_NADA();
            }
            // Commits the snapped position and the static state on the final tick, in both
            // branches.
            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstadoEstatico();
        }
    }

    /// <summary>
    /// Entry for the window fall: locks the motor in uninterruptible falling mode and works out the
    /// per-tick horizontal speed and the end value for the frame counter.
    /// </summary>
    private void SetEstadoSTIN_CAYENDO_MUERTO_POR_VENTANA()
    {
        ActualizaEstado((uint)EstadosMotorPeaton.STIN_CAYENDO_MUERTO_POR_VENTANA);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_CAYENDO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAYENDO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

        TInfoVentana NodoCI = (TInfoVentana)((TInfoVentana)m_pVentana.GetInfoEspecial()).GetHermano().GetInfoEspecial();
        TVector3 VecDest = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestinoImpulsado();
        TVector3 VecOrigen = ((TInfoVentana)NodoCI.GetHermano().GetInfoEspecial()).GetPosDestino();

        // Horizontal distance only, between the destination's origin point and its impulse landing
        // point.
        float m_fModDistVol = GlobalMembers.ModVector(new TVector2(VecDest.x - VecOrigen.x, VecDest.y - VecOrigen.y));
        // Reads m_uTimerAnim before it is overwritten below; with a distance of 60 and a timer of
        // 0 the speed is 21.5 / 2.7, about 7.96.
        m_fVelSaltandoImpulsadoPrimerTick = (m_fModDistVol - 38.5f) / ((3 + m_uTimerAnim) - 0.3f);

        // Speeds above 0.2 mark a long jump, which changes the frame step in the first part of
        // SubRun.
        m_bSaltoVentanaImpulsadoLargo = m_fVelSaltandoImpulsadoPrimerTick > 0.2f;
        m_fFrameAct = 0;
        /// Ajusto la posicion z final de la animacion de saltar por la ventana
        if (math.abs(VecDest.z - VecOrigen.z) >= 55)
        {
            m_uTimerAnim = 8;
        }
        else if (math.abs(VecDest.z - VecOrigen.z) >= 35)
        {
            m_uTimerAnim = 5;
        }
        else
        {
            m_uTimerAnim = 1;
        }
    }
}
