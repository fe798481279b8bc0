/*
 * Runs several behaviour states of a German soldier as per-tick state machines: walking to points
 * of interest (AIP), a sleeping guard (ADD), easy-mode attention to an enemy (AEF), the torturer
 * script, and attending a dog or tobacco. Each state is entered through a PonEnState method that
 * first calls AlSalirDelEstado. If that result is not ASR_NORMAL, the matching AplazaEstado method
 * records the state as pending in m_EstadoGlRes and m_EstadoInRes or m_EstadoScRes, and hands the
 * result to EjecutaEstadoIntermedio. Sub-state changes go through PasaEstado methods, which run
 * the matching SalDelSubEstado cleanup for the current sub-state before SetSubEstadoIn and then
 * set up the new one. Run methods dispatch each tick to SubRun methods, which advance the
 * sub-state or end the behaviour with VuelveAlScriptSiHay.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
    /// <summary>
    /// Switches the points-of-interest behaviour to a sub-state. The flag starts false here, unlike
    /// in the ADD and AEF versions, so any sub-state the switch does not keep, including a walk
    /// that found no usable destination, ends in VuelveAlScriptSiHay.
    /// </summary>
    private void PasaEstado_AIP(TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bSoloFijarEstado = false;

        // Passing false skips the cleanup of the current sub-state. This fits callers that have
        // just set SSTI_NULO, so there is nothing to undo.
        if (_bLlamaASalirDelEstado)
        {
            SalDelSubEstado_AIP(_tSubEstado);
        }

        SetSubEstadoIn(_tSubEstado);

        switch (_tSubEstado)
        {
            case TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO:
                m_pVigilador.Escanear();
                // Destinations are drawn and removed from the set until one gives a route. A
                // route found (VeAPunto returns 0) that is shorter than MIN_LONGITUD_PERMITIDA is
                // kept and ends the loop, while a longer one stops the movement and tries the next
                // destination.
                while (m_ConjuntoDestinosAIP.Cuenta() > 0 && !bSoloFijarEstado)
                {
                    TDescriptorPosicion DescPos = SeleccionaYSacaPosicion(m_ConjuntoDestinosAIP, m_pBicho);

                    // A destination whose sector belongs to another scenario index than the one
                    // the creature is in is forced onto the same VeAPunto flag as a disabled
                    // m_bMovilidadPuntosInteresantes.
                    bool bSiguienteEnOtraPlanta = (DescPos.pSector.GetIndiceEscenario() != m_pBicho.m_nEscenario);

                    int eRes = VeAPunto(DescPos, VEL_SIGUE_RAPIDO, true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, bSiguienteEnOtraPlanta || (!m_bMovilidadPuntosInteresantes), false);
                    // A result of 1 leaves the flag false, so the loop draws another destination.
                    // If the set empties without a route being kept, the method returns to the
                    // script at the end.
                    if (eRes != 1)
                    {
                        if (m_pGMov.GetLongitudRutaActual() < MIN_LONGITUD_PERMITIDA)
                        {
                            bSoloFijarEstado = true;
                        }
                        else
                        {
                            m_pGMov.Para();
                        }
                    }
                }
                break;
            case TSubEstadoIndep.SSTI_AIP_MIRANDO_ALREDEDOR:
                m_pVigilador.MirarAlrededor();
                // Sets the look-around timer to 100 and keeps the sub-state without returning to
                // the script.
                m_uTimerAIP = 100;

                bSoloFijarEstado = true;
                break;
        }

        if (!bSoloFijarEstado)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Undoes what the current sub-state set up before the next one starts. Walking stops movement
    /// and frees the head, looking around only frees the head, and any other current sub-state
    /// returns to the script.
    /// </summary>
    private void SalDelSubEstado_AIP(TSubEstadoIndep _tSiguienteSubEstado)
    {
        switch (m_SubEstadoIn) // Estado actual.
        {
            case TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO:
                m_pGMov.Para();
                m_pVigilador.SetCabezaLibre();
                break;
            case TSubEstadoIndep.SSTI_AIP_MIRANDO_ALREDEDOR:
                m_pVigilador.SetCabezaLibre();
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Sub-state exit hook for the sleeping-guard state. It forwards to the same cleanup that
    /// PasaEstado_ADD uses.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AlemanDormilonDurmiendo(TSubEstadoIndep _tSiguienteSubEstado)
    {
        SalDelSubEstado_ADD(_tSiguienteSubEstado);
    }

    /// <summary>
    /// Records the sleeping-guard state as pending and passes the AlSalirDelEstado result to
    /// EjecutaEstadoIntermedio instead of entering the state now.
    /// </summary>
    private void AplazaEstado_In_AlemanDormilonDurmiendo(TAlSaRet _AlSaRet)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO;

        EjecutaEstadoIntermedio(_AlSaRet);
    }

    private void PonEnEstado_In_AlemanDormilonDurmiendo()
    {
        // FL_ALS_NULO is passed as the exit flag. Any result other than ASR_NORMAL defers the
        // entry.
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_AlemanDormilonDurmiendo(AlSaRet);
        }
        else
        {
            SetEstadoIn(TEstadoIndep.STI_ALEMAN_DORMILON_DURMIENDO, TSubEstadoIndep.SSTI_NULO);

            // The state was just set with SSTI_NULO, so false skips the sub-state cleanup before
            // heading to the bed.
            PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_IR_A_LA_CAMA, false);
        }
    }

    /// <summary>
    /// Per-tick dispatcher. The moving and looking sub-states first let TestSucedeAlgoEnVigilancia
    /// react and skip their own tick if it reports something. Sleeping and waking react only to the
    /// sensations handled in their own SubRun methods.
    /// </summary>
    private void Run_In_AlemanDormilonDurmiendo()
    {
        switch (m_SubEstadoIn) // Estado actual.
        {
            case TSubEstadoIndep.SSTI_ADD_IR_A_LA_CAMA:
                if (!TestSucedeAlgoEnVigilancia(true))
                {
                    SubRun_In_AlemanDormilonDurmiendo_IrALaCama();
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_DURMIENDO:
                SubRun_In_AlemanDormilonDurmiendo_Durmiendo();
                break;
            case TSubEstadoIndep.SSTI_ADD_DESPERTANDO:
                SubRun_In_AlemanDormilonDurmiendo_Despertando();
                break;
            case TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO:
                if (!TestSucedeAlgoEnVigilancia(true))
                {
                    SubRun_In_AlemanDormilonDurmiendo_YendoOrigenSonido();
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_MIRANDO_ALREDEDOR:
                if (!TestSucedeAlgoEnVigilancia(true))
                {
                    SubRun_In_AlemanDormilonDurmiendo_MirandoAlrededor();
                }
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Reaching the bed and failing to reach it both make the guard enter m_pBichoCamaADD and go to
    /// sleep. Running and paused movement just wait for the next tick.
    /// </summary>
    private void SubRun_In_AlemanDormilonDurmiendo_IrALaCama()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                // No cambia.
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                m_pBicho.GetUsaHab().Entrar(m_pBichoCamaADD, false);

                PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DURMIENDO);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                // Nada.
                break;
        }
    }

    /// <summary>
    /// While asleep, one pending sensation is taken per tick. A decoy sound wakes him only if
    /// decoys are still attended and it does not come from the same position as
    /// m_DescPosUltimoSenuelo. A missing sector on either side counts as a new position. The listed
    /// loud sounds always wake him. A seen ally wakes him with the ally's seen position stored as
    /// the origin to walk to.
    /// </summary>
    private void SubRun_In_AlemanDormilonDurmiendo_Durmiendo()
    {
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion Sensacion = m_pSentidos.GetEventoInteres(false);
            switch (Sensacion.Evento)
            {
                case CASSentidos.TEvento.EV_OIR_SENUELO:
                    if (m_bNuncaMasAtenderSenuelo == false)
                    {
                        if ((m_DescPosUltimoSenuelo.pSector == null) || (Sensacion.DescPos.pSector == null) || !Misc.SonPosicionesEquivalentes(Sensacion.DescPos, m_DescPosUltimoSenuelo))
                        {
                            m_descPosSonidoADD.CopyFrom(Sensacion.DescPos);
                            PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DESPERTANDO);
                        }
                    }
                    break;
                case CASSentidos.TEvento.EV_OIR_DISPARO:
                case CASSentidos.TEvento.EV_OIR_EXPLOSION:
                case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
                case CASSentidos.TEvento.EV_OIR_CAER_CUERPO:
                case CASSentidos.TEvento.EV_OIR_ALARMA:
                case CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED:
                    m_descPosSonidoADD.CopyFrom(Sensacion.DescPos);
                    PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DESPERTANDO);
                    break;
                case CASSentidos.TEvento.EV_VEB_ALIADO:
                    m_descPosSonidoADD.CopyFrom(Sensacion.TargetVisto.GetBichoVisto().GetDescPosVisto());
                    PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DESPERTANDO);
                    break;
            }
        }

        // Bit 8192 of m_uFlags also wakes him, independently of any sensation.
        // SubRun_In_AlemanDormilonDurmiendo_Despertando checks the same bit to decide where he
        // goes after leaving the bed.
        if ((m_uFlags & 8192u) > 0)
        {
            PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DESPERTANDO);
        }
    }

    /// <summary>
    /// Waits until he is no longer inside any habitaculo. Then, if bit 8192 of m_uFlags is set, he
    /// returns to the script; otherwise he walks to the stored sound origin.
    /// </summary>
    private void SubRun_In_AlemanDormilonDurmiendo_Despertando()
    {
        if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            if ((m_uFlags & 8192u) > 0)
            {
                VuelveAlScriptSiHay();
            }
            else
            {
                PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO);
            }
        }
    }

    /// <summary>
    /// Arriving at the sound origin and failing to get there both lead to looking around. Running
    /// and paused movement keep waiting.
    /// </summary>
    private void SubRun_In_AlemanDormilonDurmiendo_YendoOrigenSonido()
    {
        switch (m_pGMov.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                // No cambia.
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_MIRANDO_ALREDEDOR);
                break;
            case CGestorMovimiento.TEstadoEjec.STE_PAUSADO:
                // Nada.
                break;
        }
    }

    /// <summary>
    /// Counts down the 100 ticks set when this sub-state starts; with no other exit it returns to
    /// the script after about 100 ticks. The guard on the decrement keeps the count from going
    /// below zero.
    /// </summary>
    private void SubRun_In_AlemanDormilonDurmiendo_MirandoAlrededor()
    {
        if (m_uTimerADD > 0) m_uTimerADD--;
        if (m_uTimerADD == 0)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// The flag starts true, so only a failed VeAPunto to the sound origin, or a sub-state the
    /// switch does not list, returns to the script.
    /// </summary>
    private void PasaEstado_ADD(TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bSoloFijarEstado = true;

        if (_bLlamaASalirDelEstado)
        {
            SalDelSubEstado_ADD(_tSubEstado);
        }

        SetSubEstadoIn(_tSubEstado);

        switch (_tSubEstado)
        {
            case TSubEstadoIndep.SSTI_ADD_IR_A_LA_CAMA:
                // A guard already inside a habitaculo skips the walk and goes straight to sleep.
                // The nested call passes false because no movement was started that
                // SalDelSubEstado_ADD would need to stop.
                if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                {
                    VeABicho(m_pBichoCamaADD, 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_VEHICULO);
                }
                else
                {
                    PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_DURMIENDO, false);
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_DURMIENDO:
                // A guard without sight while sleeping has his vision turned off here. It is
                // turned back on only when he leaves SSTI_ADD_DESPERTANDO, so his vision stays off
                // through the whole waking-up step. The pegote is removed when he leaves
                // SSTI_ADD_DURMIENDO.
                if (m_bDormilonConVista)
                {
                    m_pVigilador.SetCabezaLibre();
                }
                else
                {
                    m_pBicho.GetVista().DesactivaVista();
                    m_pVigilador.SetCabezaLibre();

                    PonPegote(25, -1);
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_DESPERTANDO:
                {
                    PonPegote(23, 50);
                    // Outside any habitaculo he walks to the sound at once. If he is inside, he
                    // gets out standing, facing the sound. If he is in one but EstaDentro is
                    // false, nothing starts here, and
                    // SubRun_In_AlemanDormilonDurmiendo_Despertando keeps waiting until he is out.
                    if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
                    {
                        PasaEstado_ADD(TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO, false);
                    }
                    else if (m_pBicho.GetUsaHab().EstaDentro())
                    {
                        TAngulo ang = default(TAngulo);
                        // The facing angle comes from the vector between the guard and the sound.
                        // For example, a sound at (10, 5) and a guard at (4, 5) give (6, 0), so he
                        // leaves facing along +x.
                        float fIncX = m_descPosSonidoADD.Posicion.x - m_pBicho.GetPos().x;
                        float fIncY = m_descPosSonidoADD.Posicion.y - m_pBicho.GetPos().y;
                        ang.SetFromVector(fIncX, fIncY);
                        m_pBicho.GetUsaHab().SalirConAngulo(TTipoSalida.TS_DEPIE, ang);
                    }
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO:
                {
                    int eRes = VeAPunto(m_descPosSonidoADD, VEL_SIGUE_RAPIDO,
                        true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);

                    // A result of 1 from VeAPunto is the one case in this method that returns to
                    // the script, matching how PasaEstado_AIP treats 1 as no route.
                    if (eRes == 1)
                    {
                        bSoloFijarEstado = false;
                    }
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_MIRANDO_ALREDEDOR:
                m_pVigilador.MirarAlrededor();
                // Sets the look-around length to 100 ticks, which
                // SubRun_In_AlemanDormilonDurmiendo_MirandoAlrededor counts down.
                m_uTimerADD = 100;
                break;
            default:
                bSoloFijarEstado = false;
                break;
        }

        if (!bSoloFijarEstado)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Sub-state cleanup for the sleeping guard. It stops movement for the walking sub-states,
    /// removes the sleep pegote, restores vision after waking when the guard sleeps without sight,
    /// and frees the head after looking around. An unlisted current sub-state returns to the
    /// script.
    /// </summary>
    private void SalDelSubEstado_ADD(TSubEstadoIndep _tSiguienteSubEstado)
    {
        switch (m_SubEstadoIn) // Estado actual.
        {
            case TSubEstadoIndep.SSTI_ADD_IR_A_LA_CAMA:
                m_pGMov.Para();
                break;
            case TSubEstadoIndep.SSTI_ADD_DURMIENDO:
                QuitaPegote();
                break;
            case TSubEstadoIndep.SSTI_ADD_DESPERTANDO:
                {
                    if (!m_bDormilonConVista)
                    {
                        m_pBicho.GetVista().ActivaVista();
                    }
                }
                break;
            case TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO:
                m_pGMov.Para();
                break;
            case TSubEstadoIndep.SSTI_ADD_MIRANDO_ALREDEDOR:
                m_pVigilador.SetCabezaLibre();
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Sub-state exit hook for the easy-mode enemy state. It forwards to the AEF cleanup.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoEnemigo_Facil(TSubEstadoIndep _tSiguienteSubEstado)
    {
        SalDelSubEstado_AEF(_tSiguienteSubEstado);
    }

    /// <summary>
    /// Records the easy-mode enemy state as pending and passes the AlSalirDelEstado result to
    /// EjecutaEstadoIntermedio.
    /// </summary>
    private void AplazaEstado_In_AtendiendoEnemigo_Facil(TAlSaRet _AlSaRet)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL;

        EjecutaEstadoIntermedio(_AlSaRet);
    }

    private void PonEnEstado_In_AtendiendoEnemigo_Facil(CTargetVisto _pTV)
    {
        // The target is stored before the exit check. So it is already kept when entry is deferred
        // through AplazaEstado_In_AtendiendoEnemigo_Facil, which does not take the target.
        m_TargetVistoAEF.Asigna(_pTV);

        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_In_AtendiendoEnemigo_Facil(AlSaRet);
        }
        else
        {
            SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL, TSubEstadoIndep.SSTI_NULO);
            // The state was just set with SSTI_NULO, so false skips the sub-state cleanup.
            PasaEstado_AEF(TSubEstadoIndep.SSTI_AEF_FIJA_VISTA, false);

            // Visión azul:
            m_pSentidos.PonVistaAzul();
        }
    }

    private void PasaEstado_AEF(TSubEstadoIndep _tSubEstado, bool _bLlamaASalirDelEstado = true)
    {
        bool bSoloFijarEstado = true;

        if (_bLlamaASalirDelEstado)
        {
            SalDelSubEstado_AEF(_tSubEstado);
        }

        SetSubEstadoIn(_tSubEstado);

        switch (_tSubEstado)
        {
            case TSubEstadoIndep.SSTI_AEF_FIJA_VISTA:
                m_pGMov.Para();
                m_pVigilador.FijaVistaEnTarget(m_TargetVistoAEF, 146);
                // The gaze time comes from the global parameters and shrinks with difficulty using
                // integer division: 200 ticks stay 200 at other levels, become 100 at level 1 and
                // 50 at level 2. A value of 3 at level 2 becomes 0, and then the countdown never
                // makes him nervous.
                m_uTimerVistaAEF = (uint)(Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_ESPERA_VISTA_MODO_FACIL);
                switch (Dificultad.GetNivelDificultadActual())
                {
                    case 1:
                        m_uTimerVistaAEF = m_uTimerVistaAEF / 2;
                        break;
                    case 2:
                        m_uTimerVistaAEF = m_uTimerVistaAEF / 4;
                        break;
                }
                break;
            // Only sets the sub-state; its per-tick method does nothing.
            case TSubEstadoIndep.SSTI_AEF_MIRANDO_ALREDEDOR:
                bSoloFijarEstado = true;
                break;
            default:
                bSoloFijarEstado = false;
                break;
        }

        if (!bSoloFijarEstado)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Leaving the gaze frees the head and removes the blue vision. Leaving the look-around
    /// sub-state needs no cleanup, and an unlisted current sub-state returns to the script.
    /// </summary>
    private void SalDelSubEstado_AEF(TSubEstadoIndep _tSiguienteSubEstado)
    {
        switch (m_SubEstadoIn) // Estado actual.
        {
            case TSubEstadoIndep.SSTI_AEF_FIJA_VISTA:
                m_pVigilador.SetCabezaLibre();
                m_pSentidos.QuitaVistaAzul();
                break;
            case TSubEstadoIndep.SSTI_AEF_MIRANDO_ALREDEDOR:
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// Per-tick dispatcher for the easy-mode enemy state. An unlisted sub-state returns to the
    /// script.
    /// </summary>
    private void Run_In_AtendiendoEnemigo_Facil()
    {
        switch (m_SubEstadoIn) // Estado actual.
        {
            case TSubEstadoIndep.SSTI_AEF_FIJA_VISTA:
                SubRun_In_AtendiendoEnemigo_Facil_FijaVista();
                break;
            case TSubEstadoIndep.SSTI_AEF_MIRANDO_ALREDEDOR:
                SubRun_In_AtendiendoEnemigo_Facil_MirarAlrededor();
                break;
            default:
                VuelveAlScriptSiHay();
                break;
        }
    }

    /// <summary>
    /// He becomes nervous when the gaze timer goes from 1 to 0 on this tick, or when the senses
    /// report created nervousness. A timer that is already 0 never triggers this.
    /// </summary>
    private void SubRun_In_AtendiendoEnemigo_Facil_FijaVista()
    {
        bool bPonNervioso = false;

        if (m_uTimerVistaAEF > 0)
        {
            m_uTimerVistaAEF--;
            if (m_uTimerVistaAEF == 0)
            {
                bPonNervioso = true;
            }
        }

        if (m_pSentidos.TestNerviosismoCreado())
        {
            bPonNervioso = true;
        }


        if (m_pSentidos.TestHayEventoInteres())
        {
            bool bTestSucedeAlgo = true;
            CASSentidos.TEvento Evento = m_pSentidos.GetEventoInteres(true).Evento;
            // Seeing one ally or a group of allies re-fixes the gaze on the stored target and does
            // not go through TestSucedeAlgoEnVigilancia. If the target is closer than
            // DIST2_MINIMA_PARA_FRANCOTIRADOR_USAR_PISTOLA, he also becomes nervous.
            if (
                (Evento == CASSentidos.TEvento.EV_VEB_ALIADO) ||
                (Evento == CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO)
            )
            {
                m_pVigilador.FijaVistaEnTarget(m_TargetVistoAEF, 146);
                if (Misc.Dist2Bichos(m_pBicho, m_TargetVistoAEF.GetBichoAunqueSeaDummy()) < DIST2_MINIMA_PARA_FRANCOTIRADOR_USAR_PISTOLA)
                {
                    bPonNervioso = true;
                }
                bTestSucedeAlgo = false;
            }

            if (bTestSucedeAlgo)
            {
                TestSucedeAlgoEnVigilancia(true);
            }
            // Every event resets this grace count to 5. After five ticks in a row without events,
            // the gaze ends with a return to the script.
            m_uTimerAEF = 5;
        }
        else
        {
            if (m_uTimerAEF > 0) m_uTimerAEF--;
            if (m_uTimerAEF == 0)
            {
                VuelveAlScriptSiHay();
            }
        }

        // SetNervioso runs last, so it still applies on a tick that has also returned to the
        // script.
        if (bPonNervioso)
        {
            SetNervioso();
        }
    }

    private void SubRun_In_AtendiendoEnemigo_Facil_MirarAlrededor()
    {
    }

    /// <summary>
    /// Records the torturer script state as pending, under STG_SCRIPT rather than the independent
    /// states, and passes the exit result to EjecutaEstadoIntermedio.
    /// </summary>
    private void AplazaEstado_Sc_Torturador(TAlSaRet AlSaRet)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_SCRIPT;
        m_EstadoScRes = TEstadoScript.STS_TORTURADOR;

        EjecutaEstadoIntermedio(AlSaRet);
    }

    private void PonEnEstado_Sc_Torturador()
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA_VINIENDO_DE_SCRIPT);
        if (AlSaRet != TAlSaRet.ASR_NORMAL)
        {
            AplazaEstado_Sc_Torturador(AlSaRet);
        }
        else
        {
            // On entry he frees his head, stops moving and is made not pushable with
            // SetApartable(false) while torturing.
            SetEstadoSc(TEstadoScript.STS_TORTURADOR, TSubEstadoScript.SSTS_NULO);

            m_pVigilador.SetCabezaLibre();
            m_pGMov.Para();
            m_pBicho.SetApartable(false);
        }
    }

    /// <summary>
    /// Forwards the vigilance check unchanged for the torturer state.
    /// </summary>
    private bool TestSucedeAlgoEnVigilancia_Torturador(bool _bNotifica = false)
    {
        return TestSucedeAlgoEnVigilancia(_bNotifica);
    }

    private void Run_Sc_Torturador()
    {
        if (!TestSucedeAlgoEnVigilancia_Torturador(true))
        {
            if (m_iTimer == 0)
            {
                // Decido qué voy a ser.
                QuitaSecuenciaAleSiPuesta();

                // A new slap is chosen only when the victim carries the FL_ESP_TORTURADO
                // flag. Otherwise the timer stays at 0, and this check runs again every tick.
                if (m_pBichoAQuienTortura.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_TORTURADO))
                {
                    // Only the low bit of the random draw is kept, so m_TipoTortura takes the
                    // TTipoTortura value 0 or 1.
                    m_TipoTortura = (TTipoTortura)(m_pRandom.GetRandUnsigned(5, 0) & 1);
                    switch (m_TipoTortura)
                    {
                        case TTipoTortura.TTR_BOFETADA_MEJILLA_IZQUIERDA:
                            PonSecuenciaAle((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_IZQUIERDA, true);
                            // The wait covers the slap animation plus a pause: a fixed lead, a
                            // random extra and the sequence's frame count. For the right slap, 35
                            // + 10 + 40 frames gives 85 ticks before the next choice.
                            m_iTimer = (int)(TICKS_ANIM_GOLPE + m_pRandom.GetRandUnsigned(29, 0) + m_pGestorAnimPeaton.GetNumFramesSecuencia((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_IZQUIERDA));
                            break;
                        case TTipoTortura.TTR_BOFETADA_MEJILLA_DERECHA:
                            PonSecuenciaAle((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_DERECHA, true);
                            m_iTimer = (int)(35u + m_pRandom.GetRandUnsigned(29, 0) + m_pGestorAnimPeaton.GetNumFramesSecuencia((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_DERECHA));
                            break;
                    }
                }
            }
            else
            {
                // The voice check runs only on the tick the timer reads 50, before the decrement.
                // So it happens at most once per slap, and never when the wait starts at 50 or
                // below. Only German or Japanese speakers play a line.
                if ((m_iTimer == 50) && (m_pRandom.GetRandUnsigned(7, 0) < 2))
                {
                    // Dice algo.
                    if (m_pBicho.GetHabloEnAleman())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'L', '0', '6'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "AL06", 0.75f);
                    }
                    else if (m_pBicho.GetHabloEnJapones())
                    {
                        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('J', 'P', '0', '6'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, "JP06", 0.75f);
                    }
                }

                // The countdown runs every tick. A hit is sent whenever the animation is at its
                // time mark, so the victim gets message 161 at that point of the slap.
                m_iTimer--;
                switch (m_TipoTortura)
                {
                    case TTipoTortura.TTR_BOFETADA_MEJILLA_IZQUIERDA:
                        if (m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_IZQUIERDA))
                        {
                            // The left slap sends false to the victim and the right slap sends
                            // true.
                            m_pBichoAQuienTortura.RecibeMensaje(161, new MsgTypeContainer(false));
                        }
                        break;
                    case TTipoTortura.TTR_BOFETADA_MEJILLA_DERECHA:
                        if (m_pGestorAnimPeaton.CompruebaSecuenciaEstaEnMarcaDeTiempo((uint)CHandler.TSecuenciaAlemanHandler.SSAHA_BOFETADA_DERECHA))
                        {
                            m_pBichoAQuienTortura.RecibeMensaje(161, new MsgTypeContainer(true));
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Leaving any sub-state of the dog-attention state clears the FL_VIS_ALEMAN_INTERES visibility
    /// flag.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoPerro(TSubEstadoIndep SubEstadoProximo)
    {
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES);
    }

    /// <summary>
    /// Keeps a copy of the seen dog so the deferred state still has its target.
    /// </summary>
    private void AplazaEstado_In_AtendiendoPerro(TAlSaRet AlSaRet, CTargetVisto TargetVisto)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_PERRO;
        m_TargetVistoPerro_InATD.CopyFrom(TargetVisto);

        EjecutaEstadoIntermedio(AlSaRet);
    }

    private void PonEnEstado_In_AtendiendoPerro(CTargetVisto TargetVisto)
    {
        TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);

        // The dog state is set and the single gaze sub-state is entered directly after the exit
        // call.
        SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_PERRO, TSubEstadoIndep.SSTI_NULO);

        m_pGMov.Para();
        m_TargetVistoPerro_InATD.CopyFrom(TargetVisto);
        PonEnSubEstado_In_AtendiendoPerro_FijandoVistaEnPerro();
    }

    /// <summary>
    /// Runs the exit hook first, then stops movement and watches the dog for
    /// TIEMPO_MIRANDO_AL_PERRO ticks.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoPerro_FijandoVistaEnPerro()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoPerro(TSubEstadoIndep.SSTI_ATD_FIJANDO_VISTA_EN_PERRO);

        m_pGMov.Para();

        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATD_FIJANDO_VISTA_EN_PERRO);

        m_iTimer_InAPD = TIEMPO_MIRANDO_AL_PERRO;
        m_pVigilador.FijaVistaEnTarget(m_TargetVistoPerro_InATD, 146);
    }

    /// <summary>
    /// Takes at most one pending event of interest per tick and reports whether one was taken.
    /// pbContinuaNormal is always set to true here.
    /// </summary>
    private void ProcesaEventos_In_AtendiendoPerro(ref bool pbContinuaNormal, ref bool pbQuedaEventoPorProcesar)
    {
        bool bRunScript = m_pDisparador.EstaEjecutando();
        pbQuedaEventoPorProcesar = false;

        pbContinuaNormal = true;
        if (m_pSentidos.TestHayEventoInteres())
        {
            CASSentidos.TSensacion Sensacion = m_pSentidos.GetEventoInteres(true);
            pbQuedaEventoPorProcesar = true;
        }
    }

    private void Run_In_AtendiendoPerro()
    {
        bool bContinuaNormal = false;
        bool bQuedaEventoPorProcesar = false;

        ProcesaEventos_In_AtendiendoPerro(ref bContinuaNormal, ref bQuedaEventoPorProcesar);
        // A taken event is handed to TestSucedeAlgoEnVigilancia only while the trigger is not
        // running a script. If that check reports something, this tick's gaze update is skipped.
        if (bQuedaEventoPorProcesar && !m_pDisparador.EstaEjecutando())
        {
            bContinuaNormal = !TestSucedeAlgoEnVigilancia(false);
        }

        if (bContinuaNormal)
        {
            switch (m_SubEstadoIn) // Estado actual.
            {
                case TSubEstadoIndep.SSTI_ATD_FIJANDO_VISTA_EN_PERRO:
                    SubRun_In_AtendiendoPerro_FijandoVistaEnPerro();
                    break;
            }
        }
    }

    private void SubRun_In_AtendiendoPerro_FijandoVistaEnPerro()
    {
        // While the timer is positive it counts down, and he leaves early if the watcher finishes.
        // When it runs out: if the dog is still visible, he keeps watching 50 more ticks; if not,
        // he leaves.
        if (m_iTimer_InAPD <= 0)
        {
            if (VeoTargetAhora(m_TargetVistoPerro_InATD))
            {
                m_iTimer_InAPD = TIEMPO_PRORROGA_MIRANDO_AL_PERRO;
            }
            else
            {
                VuelveAlScriptSiHay();
            }
        }
        else
        {
            m_iTimer_InAPD--;
            CVigilador.TEstadoPublico EstadoVigilador = m_pVigilador.GetEstadoPublico();
            // The watcher finishing or failing its gaze also ends the dog behaviour before the
            // timer runs out.
            if (
                (EstadoVigilador == CVigilador.TEstadoPublico.STP_CUMPLIDO) ||
                (EstadoVigilador == CVigilador.TEstadoPublico.STP_FALLADO)
            )
            {
                VuelveAlScriptSiHay();
            }
        }
    }


    /// <summary>
    /// Cleanup before a tobacco sub-state change. The walk removes the pegote, picking up removes
    /// the sequence, smoking removes it only if it is set, and staring needs nothing.
    /// </summary>
    private void AlSalirDelSubEstadoActual_In_AtendiendoTabaco(TSubEstadoIndep SubEstadoProximo)
    {
        TSubEstadoIndep SubEstado = m_SubEstadoIn;
        switch (SubEstado)
        {
            case TSubEstadoIndep.SSTI_ATT_YENDO_HASTA_TABACO: QuitaPegote(); break;
            case TSubEstadoIndep.SSTI_ATT_COGIENDO_TABACO: QuitaSecuenciaAle(); break;
            case TSubEstadoIndep.SSTI_ATT_FUMA_PITILLO:
                QuitaSecuenciaAleSiPuesta();
                break;
        }
    }

    /// <summary>
    /// Records the tobacco state as pending together with the tobacco creature it is about.
    /// </summary>
    private void AplazaEstado_In_AtendiendoTabaco(TAlSaRet AlSaRet, CBicho _pBichoTabaco)
    {
        m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
        m_EstadoInRes = TEstadoIndep.STI_ATENDIENDO_TABACO;
        m_pBichoTabaco = _pBichoTabaco;

        EjecutaEstadoIntermedio(AlSaRet);
    }

    private void PonEnEstado_In_AtendiendoTabaco(CBicho _pBichoTabaco)
    {
        // bContinuaNormal true means give up and return to the script. A null tobacco does exactly
        // that.
        bool bContinuaNormal = true;
        m_bSoloFumarATT = false;
        if (_pBichoTabaco != null)
        {
            if ((_pBichoTabaco != null) && (_pBichoTabaco.GetBichoContenedorEnElQueEsta() == m_pBicho))
            {
                // If he already carries the tobacco, he only smokes, and only when walking,
                // crouched, kneeling or lying down. In any other physical state he returns to the
                // script.
                if (
                    (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ANDANDO) ||
                    (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_AGACHADO) ||
                    (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ARRODILLADO) ||
                    (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO)
                )
                {
                    bContinuaNormal = false;
                    m_bSoloFumarATT = true;
                }
                else
                {
                    bContinuaNormal = true;
                }
            }
            else if (TestPuedeSalirDelSitio())
            {
                // If he can leave his post, he goes for the tobacco only when nobody else is
                // already coming to collect it.
                if (!((TInfoTabaco)_pBichoTabaco.GetInfoEspecial()).AlguienVieneARecogerme())
                {
                    bContinuaNormal = false;
                }
            }
            else
            {
                // If he cannot leave, the tobacco gets a fading orange trace, decoy sounds are
                // ignored for a while and he shrugs instead. The early return skips the exit logic
                // below.
                PonTrazaNaranja(_pBichoTabaco, TICKS_TRAZA_NARANJA_DESVANECIENTE);
                m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_OIR_SENUELO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);
                PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
                return;
            }

            // From here the flag is reset to true, so any branch that does not start a sub-state
            // or defer the state still ends with a return to the script.
            if (bContinuaNormal == false)
            {
                bContinuaNormal = true;
                TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NULO);
                if (AlSaRet != TAlSaRet.ASR_NORMAL)
                {
                    AplazaEstado_In_AtendiendoTabaco(AlSaRet, _pBichoTabaco);
                    bContinuaNormal = false;
                }
                else
                {
                    SetEstadoIn(TEstadoIndep.STI_ATENDIENDO_TABACO, TSubEstadoIndep.SSTI_NULO);
                    m_pGMov.Para();
                    m_pBichoTabaco = _pBichoTabaco;
                    // Passing -1 to PonTrazaNaranja is used here for the tobacco being attended,
                    // while the shrug path passes the fading tick count.
                    PonTrazaNaranja(m_pBichoTabaco, -1);

                    if (m_bSoloFumarATT)
                    {
                        PonEnSubEstado_In_AtendiendoTabaco_FumaPitillo(false);
                        bContinuaNormal = false;
                    }
                    else if (m_pBichoTabaco.GetBichoContenedorEnElQueEsta() == null)
                    {
                        m_pBichoTabaco.RecibeMensaje(167, m_pBicho);
                        PonEnSubEstado_In_AtendiendoTabaco_YendoHastaTabaco();
                        bContinuaNormal = false;
                    }
                }
            }
        }

        if (bContinuaNormal)
        {
            VuelveAlScriptSiHay();
        }
    }

    /// <summary>
    /// Starts the walk to the tobacco's current position at speed 3.0.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoTabaco_YendoHastaTabaco()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoTabaco(TSubEstadoIndep.SSTI_ATT_YENDO_HASTA_TABACO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATT_YENDO_HASTA_TABACO);
        PonPegote(23, 25);	// aplica otra vez el pegote por si el que estábamos usando era bajo (mientras atendía el tabaco no).
        VeAPunto(m_pBichoTabaco.GetpDescPos(), 3.0f, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, true, true);
    }

    private void PonEnSubEstado_In_AtendiendoTabaco_MirandoFijo()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoTabaco(TSubEstadoIndep.SSTI_ATT_MIRANDO_FIJO);
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATT_MIRANDO_FIJO);
        // Staring lasts m_nTiempoTabaco ticks.
        m_iTimerInATT = m_nTiempoTabaco;
    }

    /// <summary>
    /// Stops movement and plays sequence 330 once. The timer is set to that sequence's frame count,
    /// and the time mark falls back to 0 when the sequence reports -1.
    /// </summary>
    private void PonEnSubEstado_In_AtendiendoTabaco_CogiendoTabaco()
    {
        AlSalirDelSubEstadoActual_In_AtendiendoTabaco(TSubEstadoIndep.SSTI_ATT_COGIENDO_TABACO);
        m_pGMov.Para();
        SetSubEstadoIn(TSubEstadoIndep.SSTI_ATT_COGIENDO_TABACO);
        PonSecuenciaAle(330, false);

        m_iTimerInATT = m_pGestorAnimPeaton.GetNumFramesSecuencia(330);

        m_iTimerInATT_MarcaTiempo = m_pGestorAnimPeaton.GetFrameMarcaDeTiempo(330);
        if (m_iTimerInATT_MarcaTiempo == -1) m_iTimerInATT_MarcaTiempo = 0;
    }
}
