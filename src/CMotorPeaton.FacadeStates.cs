/*
 * Runs the per-tick states in which m_pBicho gets onto a facade, moves across it and leaves it:
 * turning to face it, attaching from the ground, from water or from above, swinging round to a
 * neighbouring facade, climbing over its top or over a fence, and passing through windows or onto
 * a gutter cable. Each state is a pair of methods: a SetEstado method that records the state code,
 * sets the physical state and usually starts a sequence with PonSecuenciaLibre, and a SubRun
 * method called once per tick to advance it. Most SubRun methods count m_uTimerAnim down and act
 * when it reaches zero, and several also act at m_uTickMarcaTiempo, a tick worked out on entry
 * from a marked frame. They share m_EstadoEstaticoDinamico as the pending position, sector and
 * angle, which the Confirma calls commit. They hand over by calling another state's SetEstado, or
 * SetEstadoSTIN_FALLADO when the map rejects a position or no sector is found.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

public partial class CMotorPeaton: CMotor
{
    /// <summary>
    /// Swings m_pBicho's displayed pose round the pivot m_v3EjeGiroCambioFachada until the timer
    /// runs out. At that point the logical position jumps to m_DestinoFinalEnLaOtraFachada and the
    /// body is moved from m_pFachada to m_pFachadaDestino.
    /// </summary>
    void SubRunSTIN_CAMBIANDO_DE_FACHADA()
    {
        TAngulo nuevoAnguloArma = new TAngulo();
        TVector3 vDesplazamientoRespectoDelOrigenRotado = new TVector3();
        TVector3 nuevaPos = new TVector3(0f,0f,0f);
        TVector3 vDesplazamientoRespectoDelOrigen = new TVector3(0f,0f,0f);
        TVector3 posAuxDestinoFachada = new TVector3();
        TSector pSectorAux;
        CMapa pMapaDondeEsta;
        
        // The sector must be looked up in the map of the scenario the body is going to. When the
        // two facades lie in different scenarios, that is the destination facade's scenario;
        // otherwise it is the body's current one.
        if(m_pFachada.GetEscenario() != m_pFachadaDestino.GetEscenario())
            pMapaDondeEsta = Globals.g_pMundo.GetMapaSectoresById((int) m_pFachadaDestino.GetEscenario());
        else
            pMapaDondeEsta = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario);
        
        // The timer is decremented before the test, so a timer of 1 finishes on the first tick.
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            QuitaSecuenciaLibre(); 
            CumpleOrdenDesplazamientoFachada();
            // The body leaves the old facade's list before it joins the new one, so it is never
            // listed on both.
            m_pFachada.DelBicho(m_pBicho);
            m_pFachadaDestino.AddBicho(m_pBicho);
            posAuxDestinoFachada = m_DestinoFinalEnLaOtraFachada;
            // The sector is probed 15 units above the destination point and not at the point
            // itself, so a point lying exactly on a floor still falls inside that floor's sector.
            posAuxDestinoFachada.z += 15;
            pSectorAux = pMapaDondeEsta.FindSector3D(posAuxDestinoFachada);
            m_EstadoEstaticoDinamico.pSector = pSectorAux;
            m_EstadoEstaticoDinamico.Posicion = m_DestinoFinalEnLaOtraFachada;
            // The final heading faces the destination facade's anti-normal, whatever angle the
            // swing reached.
            m_EstadoEstaticoDinamico.Ang.Set(m_pFachadaDestino.GetAntiNormal());

            // With a sector the move is committed and m_pFachada becomes the destination. Without
            // one the motor fails. Both branches first clear the three visual overrides so that
            // the drawn pose falls back to the logical one.
            if (m_EstadoEstaticoDinamico.pSector != null)
            {
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
                m_pBicho.SetFachadaEnLaQueEsta(m_pFachadaDestino);
                m_pFachada = m_pFachadaDestino;
                // The horizontal advance vector is rebuilt from the new facade's base and
                // normalised, so later sideways moves follow the new wall.
                m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
                GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
                // Pending movement flags and facade-change orders are cleared so that nothing left
                // over from the old facade carries onto the new one.
                m_bUltimoMovimientoVertical = false;
                m_bUltimoMovimientoHorizontal = false;
                m_bOrdenCambioDeFachada = false;
                m_bOrdenSobrepasarFachadaPorArriba = false;
            }
            else
            {
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
                m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                SetEstadoSTIN_FALLADO();
            }
        }
        else
        {
            // This is a plain 2D rotation about the pivot in the XY plane, with z held at the
            // start height. For example, an offset of (10, 0) from the pivot turned by 90° (sin 1,
            // cos 0) gives (0, 10) plus the pivot.
            float iSin;
            float iCos;

            // The displayed position rotates by the reference accumulator, while the sort position
            // below rotates the same offset by the body accumulator. The two can therefore turn at
            // different rates.
            m_aAnguloAcumuladoPosRefCambioFachada.SinCos(out iSin, out iCos);
            GlobalMembers.SubVector(ref vDesplazamientoRespectoDelOrigen, m_v3PosInicialCambioFachada, m_v3EjeGiroCambioFachada);
            nuevaPos.x = vDesplazamientoRespectoDelOrigen.x * iCos - vDesplazamientoRespectoDelOrigen.y * iSin + m_v3EjeGiroCambioFachada.x;
            nuevaPos.y = vDesplazamientoRespectoDelOrigen.x * iSin + vDesplazamientoRespectoDelOrigen.y * iCos + m_v3EjeGiroCambioFachada.y;
            nuevaPos.z = m_v3PosInicialCambioFachada.z;
            m_aAnguloAcumuladoPosBichoCambioFachada.SinCos(out iSin, out iCos);
            GlobalMembers.SubVector(ref vDesplazamientoRespectoDelOrigen, m_v3PosInicialCambioFachada, m_v3EjeGiroCambioFachada);
            vDesplazamientoRespectoDelOrigenRotado.x = vDesplazamientoRespectoDelOrigen.x * iCos - vDesplazamientoRespectoDelOrigen.y * iSin + m_v3EjeGiroCambioFachada.x;
            vDesplazamientoRespectoDelOrigenRotado.y = vDesplazamientoRespectoDelOrigen.x * iSin + vDesplazamientoRespectoDelOrigen.y * iCos + m_v3EjeGiroCambioFachada.y;
            vDesplazamientoRespectoDelOrigenRotado.z = m_v3PosInicialCambioFachada.z;
            // The displayed angle is the start angle plus the reference accumulator, so it turns
            // in step with the displayed position.
            nuevoAnguloArma.SetSuma(m_aAnguloAcumuladoPosRefCambioFachada, m_aAngInicialCambioFachada);
            m_pBicho.Anim_FijarVisualDinamico_Ref(nuevaPos);
            m_pBicho.Anim_FijarAnguloVisualDinamico_Ref(nuevoAnguloArma);
            m_pBicho.Anim_FuerzaPosOrdenacion(vDesplazamientoRespectoDelOrigenRotado);
            // Both accumulators advance only after they have been used, so the first tick draws
            // the pose at the starting accumulated angles.
            m_aAnguloAcumuladoPosRefCambioFachada.SetSuma(m_aAnguloAcumuladoPosRefCambioFachada, m_aIncAnguloRefCambioFachada);
            m_aAnguloAcumuladoPosBichoCambioFachada.SetSuma(m_aAnguloAcumuladoPosBichoCambioFachada, m_aIncAnguloBichoCambioFachada);
        }
    }
    /// <summary>
    /// Pins the displayed position and angle to the swing's starting pose before the first SubRun
    /// tick. The m_v3PosInicialCambioFachada and m_aAngInicialCambioFachada fields must already be
    /// set when this is called.
    /// </summary>
    void SetEstadoSTIN_CAMBIANDO_DE_FACHADA()
    {
        ActualizaEstado(152);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA);
        m_pBicho.Anim_FijarVisualDinamico_Ref(m_v3PosInicialCambioFachada);
        m_pBicho.Anim_FijarAnguloVisualDinamico_Ref(m_aAngInicialCambioFachada);
    }
    /// <summary>
    /// Waits out the attach sequence started on entry, then hands over to AcabaDePegarteAFachada.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            AcabaDePegarteAFachada();
        }
    }
    /// <summary>
    /// Sequence 677 is started with no extra parameter (-1). The SubRun counts the timer down from
    /// the value it has after this call.
    /// </summary>
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA()
    {
        ActualizaEstado(153);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
        PonSecuenciaLibre(677u, (int)-1);
    }
    /// <summary>
    /// Has no timer: the first tick after entry finishes the attach straight away.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA()
    {
        AcabaDePegarteAFachadaDesdeAgua();
    }
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA()
    {
        ActualizaEstado(154);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
        m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
        // The body height is changed on entry, before any SubRun tick runs.
        CambiaAlturaBicho(50f, 50f, false);
    }
    /// <summary>
    /// Ends at zero as usual. On a facade where EsFachadaTxiki is true it ends earlier, at the
    /// marked tick set on entry. The pending linear state is confirmed on every tick, including the
    /// one that finishes.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0 || m_pFachadaDestino != null && m_pFachadaDestino.EsFachadaTxiki() && m_uTimerAnim == m_uTickMarcaTiempo)
        {
            AcabaDePegarteAFachadaPorArriba();
        }

        ConfirmaEstaticoDinamicoLineal();
    }
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA()
    {
        ActualizaEstado(155);
        // The same sequence number is used both to start the sequence and to look up its marked
        // frame, so the two must stay the same value.
        UInt32 uFormaFisica = 695u;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
        PonSecuenciaLibre(uFormaFisica, (int)-1);

        // The marked tick is the timer after the sequence starts minus the frame of the
        // "ACABA_FCHD_TXIKI" mark. For example, a timer of 40 with the mark at frame 25 gives 15,
        // so the attach ends after 25 ticks. Otherwise the value 1 is stored, which the SubRun
        // only tests for facades where EsFachadaTxiki is true.
        if (m_pFachadaDestino != null && m_pFachadaDestino.EsFachadaTxiki())
            m_uTickMarcaTiempo = m_uTimerAnim - ((uint)m_pBicho.Anim_GetFrameMarcaTiempo(uFormaFisica, "ACABA_FCHD_TXIKI"));
        else
            m_uTickMarcaTiempo = 1;
    }
    /// <summary>
    /// Turns m_pBicho towards m_AngDeseado each tick. Once it is within 1° it attaches to
    /// m_pFachadaDestino and moves to the plain attach state. The angular state is still confirmed
    /// on that tick, after the handover.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA_ENCARA()
    {
        CalculaGiro();

        // Any tick on which the turned pose is illegal on the map, or is blocked by other bodies,
        // fails the whole attach and not just that tick.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                // From here on the destination facade is the current one. The body is added to its
                // list and told which facade it is on, and the advance vector is rebuilt before
                // turn mode ends.
                m_pFachada = m_pFachadaDestino;
                m_pFachada.AddBicho(m_pBicho);
                m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);
                m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
                GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
                DesactivaModoGiro();
                SetEstadoSTIN_PEGANDOSE_A_FACHADA();
            }

            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA_ENCARA()
    {
        ActualizaEstado(156);
        SetAnimModoGiro(m_AngDeseado);
    }
    /// <summary>
    /// Works like SubRunSTIN_PEGANDOSE_A_FACHADA_ENCARA, but once aligned it hands over to the
    /// from-water attach state, which finishes on its first tick.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA()
    {
        CalculaGiro();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                m_pFachada = m_pFachadaDestino;
                m_pFachada.AddBicho(m_pBicho);
                m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);
                m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
                GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
                DesactivaModoGiro();
                SetEstadoSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA();
            }

            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA()
    {
        ActualizaEstado(157);
        SetAnimModoGiro(m_AngDeseado);
    }
    /// <summary>
    /// Unlike the other timers, this one is decremented only in the else branch. The handover test
    /// uses &lt;= 1, so a timer entered at 1 hands over on the first tick.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_ESCALA_ENCARA_DESDE_AGUA()
    {
        // Only when a ladder leads down to another scenario does it hand over at the halfway mark
        // to the climbing start. In every other case it hands over when the timer runs out.
        if ((m_uTimerAnim == m_uTickMarcaTiempo && (m_pEscala != null) && ((TInfoEscala)m_pEscala.GetInfoEspecial()).BajaAOtroEscenario()) || m_uTimerAnim <= 1)
        {
            var fAng = new TAngulo();
            // The heading is built with SetAtan2 from the negated x of the wall vector and the
            // doubly negated y, which is simply y. This faces the body across m_pPared.
            fAng.SetAtan2(-m_pPared.VecPared.x, -(-(m_pPared.VecPared.y)));
            m_pBicho.GetAnimador().GetFotogramaActual();

            // The climbing state is entered before PonEnPosicionInicioEscalada places the body.
            // The body is then transferred with the wall-derived angle instead of the pending
            // state's angle.
            SetEstadoSTIN_INCORPORANDOSE_ESCALAR();
            PonEnPosicionInicioEscalada(m_bSubiendo);
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, fAng);
            m_UsaAnim.Confirma();
        }
        else
        {
            m_uTimerAnim--;
        }
    }
    /// <summary>
    /// Picks the sequence: 215 when there is a ladder, 275 when the climbing-up flag is set, and
    /// otherwise no sequence, with the timer forced to 1 so the SubRun hands over on its first
    /// tick.
    /// </summary>
    void SetEstadoSTIN_PEGANDOSE_A_ESCALA_ENCARA_DESDE_AGUA()
    {
        ActualizaEstado(158);

        if (m_pEscala != null)
        {
            PonSecuenciaLibre(215u, (int)-1);
        }
        else if (m_FlagsAnims.IsSet((uint)CMotorAvanzada.TFlagsBaseAnimacion.TFBA_SUBIENDO))
        {
            PonSecuenciaLibre(275u, (int)-1);
        }
        else
        {
            m_uTimerAnim = 1;
        }

        // The halfway mark uses integer division. For example, a timer of 30 gives 15 and a timer
        // of 31 gives 15. A timer of 1 keeps the mark at 1.
        if (m_uTimerAnim == 1)
            m_uTickMarcaTiempo = 1;
        else
            m_uTickMarcaTiempo = m_uTimerAnim / 2;

        ComienzaActividadEscalada();
    }
    /// <summary>
    /// Turns towards m_AngDeseado. Once aligned, it attaches to the destination facade, places the
    /// pending state at m_Destino in the sector found nearest to the body, and starts the
    /// from-above attach. If no such sector exists the motor fails.
    /// </summary>
    void SubRunSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA()
    {
        CalculaGiro();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                m_pFachada = m_pFachadaDestino;
                m_pFachada.AddBicho(m_pBicho);
                m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);
                m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
                GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
                DesactivaModoGiro();
                m_EstadoEstaticoDinamico.Posicion = m_Destino;
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion,
                  m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());

                if (m_EstadoEstaticoDinamico.pSector != null)
                {
                    float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    // The destination is only raised up to the floor height, never lowered, so a
                    // point below the floor ends up on it.
                    if (m_EstadoEstaticoDinamico.Posicion.z < fAltura)
                        m_EstadoEstaticoDinamico.Posicion.z = fAltura;
                    m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pFachada.GetAntiNormal());
                    // The from-above state is entered before the visual overrides are set, because
                    // its SetEstado reads m_pFachadaDestino, which here equals the newly set
                    // m_pFachada.
                    SetEstadoSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA();
                    // The displayed position takes the destination's x and y but keeps the body's
                    // current height, so the drawn body starts at its old z while the logical
                    // position is already at the destination.
                    TVector3 vPosBase = new TVector3(m_Destino.x, m_Destino.y, m_pBicho.m_DescPos.Posicion.z);
                    var fAng = m_pFachada.GetAntiNormal();
                    m_pBicho.Anim_FijarVisualDinamico_Ref(vPosBase);
                    m_pBicho.Anim_FijarAnguloVisualDinamico_Ref(fAng);
                }
                else
                {
                    SetEstadoSTIN_FALLADO();
                }
            }

            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }
    void SetEstadoSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA()
    {
        ActualizaEstado(159);
        SetAnimModoGiro(m_AngDeseado);
    }
    /// <summary>
    /// When the timer runs out, the pending angle, position and sector are taken from the window's
    /// info and the body is transferred through to the far side. The window is then recorded as the
    /// last one passed.
    /// </summary>
    void SubRunSTIN_COLANDOSE_VENTANA_DESDE_FACHADA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();

            // The destination angle is set before the second stage is entered. That SetEstado does
            // not touch the pending state, so the order of these steps is kept only for the angle.
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfoVentana.GetAnguloDestino());
            SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2();
            m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = pInfoVentana.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
        }
    }
    void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_FACHADA()
    {
        ActualizaEstado(160);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(672u, (int)-1);
    }
    /// <summary>
    /// At the end of the second window stage, the body either starts falling or lands at floor
    /// height, depending on how far it is above the floor of its sector.
    /// </summary>
    void SubRunSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            TVectorCyl vSaltoFachada = new TVectorCyl();

            vSaltoFachada.Dist = 0f; 
            vSaltoFachada.Altura = 0f;
            float fSin;
            float fCos;

            m_EstadoEstaticoDinamico.Ang.SinCos(out fSin, out fCos);
            m_EstadoEstaticoDinamico.Posicion.x += fCos * vSaltoFachada.Dist;
            m_EstadoEstaticoDinamico.Posicion.y += fSin * vSaltoFachada.Dist;
            m_EstadoEstaticoDinamico.Posicion.z += vSaltoFachada.Altura;

          // Both velocity vectors and inertia are cleared first, so the body does not carry speed
          // from the jump into falling or standing.
          if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
          {
            m_bInercias = false;
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);

            float fAltura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

            // A margin of 3 units above the floor decides between the two outcomes. Further up,
            // the body falls with a starting vertical speed of -1 and sequence 581. Otherwise it
            // is snapped onto the floor and the order is marked as fulfilled.
            if (m_EstadoEstaticoDinamico.Posicion.z > fAltura + 3.0f)
            {
              m_fVelZ = -1f;
              PonSecuenciaLibre(581u, 0);
              SetSumergirse(true);                     
              SetEstadoSTIN_CAYENDO();                
            }
            else
            {
              m_uTipoActividad = 0U;
              QuitaSecuenciaLibre();
              m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
              m_EstadoEstaticoDinamico.Posicion.z = fAltura;
              SetEstadoSTIN_PUNTOALCANZADO();            
              SetAnimModoHorizontalParado();  
              DaOrdenPorCumplida();
            }

            // Both outcomes make the body movable aside again and confirm the static state. The
            // failure branch does neither.
            m_bApartableInterno = true;
            ConfirmaEstadoEstatico();
          }
          else
          {
           SetEstadoSTIN_FALLADO();
          }
      }
  }
    void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2()
    {
        ActualizaEstado(161);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        PonSecuenciaLibre(335u, (int)-1);                
    }
    /// <summary>
    /// Runs in three phases. Above the marked tick it rises m_fVelZ per tick. On the marked tick it
    /// snaps forward over the fence and down to the floor. At zero it finishes.
    /// </summary>
    void SubRunSTIN_ESCALANDO_VALLA_DESDE_FACHADA()
  {
    float Altura;
    TPared pPared=null;
    float Lambda;
    TVector3 vEnt=new();
    TVector3 vPtoInter=new();

    m_uTimerAnim--;

    if (m_uTimerAnim > m_uTickMarcaTiempo)
    {
       m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
       ConfirmaEstaticoDinamicoLineal();
    }
    else if(m_uTimerAnim == m_uTickMarcaTiempo)
    {
      // The snap is measured from the body's committed position m_DescPos and its facing, not from
      // the pending state. It lands 39.68 units ahead and 11 units up.
      m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
      Altura=39.68f;
      m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + (fCos * Altura);
      m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + (fSin * Altura);
      m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + 9f + 2f;
      vPtoInter = m_EstadoEstaticoDinamico.Posicion;
      vPtoInter.z += 15;
      m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(vPtoInter);
      pPared = null;

      // While the probed sector cannot be walked, the point steps along the heading to where it
      // leaves that sector, then continues into the sector on the other side of the wall it
      // crossed. The loop ends on a walkable sector or on null.
      while(m_EstadoEstaticoDinamico.pSector != null && !m_EstadoEstaticoDinamico.pSector.EsTransitable())
      {
        Lambda=m_pBicho.GetSector().GetMapa().GetLambdaSalidaSector(m_EstadoEstaticoDinamico.pSector,
          m_EstadoEstaticoDinamico.Posicion, new TVector2(fCos, fSin), ref pPared);
        m_EstadoEstaticoDinamico.Posicion.x = m_EstadoEstaticoDinamico.Posicion.x + (fCos * Lambda);
        m_EstadoEstaticoDinamico.Posicion.y = m_EstadoEstaticoDinamico.Posicion.y + (fSin * Lambda);
        m_EstadoEstaticoDinamico.pSector = pPared.GetOtroSector();
      }

      if (m_EstadoEstaticoDinamico.pSector != null)
      {
        // pPared is non-null only when the loop moved the point. In that case the point is pushed
        // 0.2 units off the twin of the last wall crossed, so it sits inside the walkable sector.
        if (pPared != null)
        {
          DefsMotores.SeparaParedSinSalirseDelSectorSinZ(pPared.GetGemela(),
            new TVector2(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y), 0.2f, ref vEnt);
          m_EstadoEstaticoDinamico.Posicion = vEnt;
        }

        // If no walkable sector was found, the pending state keeps the forward point and is not
        // confirmed on this tick.
        m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        ConfirmaEstaticoDinamicoLineal();
      }
    }

    if (m_uTimerAnim == 0)
    {
      AcabaDeEscalarVallaDesdeFachada();
    }
  }
    /// <summary>
    /// With flag 2048 set, the climb is animated. Otherwise the body is lifted 24.42 units at once
    /// and the timer is set to 1 with the mark at 0, so the next tick decrements to 0, runs the
    /// snap phase and finishes in that same tick.
    /// </summary>
    void SetEstadoSTIN_ESCALANDO_VALLA_DESDE_FACHADA()
    {
        ActualizaEstado(162);
        TVector3 v3Auxiliar = new TVector3(); 

        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

        if (m_FlagsAnims.IsSet(2048u))
        {
            PonSecuenciaLibre(688u, (int)-1);
            // The rise of 24.42 units is spread over the ticks between entry and the marked frame.
            // For example, a timer of 30 with the mark frame at 10 gives a marked tick of 20 and a
            // speed of 24.42 / 10 = 2.442 units per tick.
            m_uTickMarcaTiempo = m_uTimerAnim - (uint)m_pBicho.Anim_GetFrameMarcaTiempo(688u, null);
            float fAltura = Mathf.Abs(24.42f);
            m_fVelZ = fAltura / (m_uTimerAnim - m_uTickMarcaTiempo);
            m_DestinoParcialFachada = m_pBicho.m_DescPos.Posicion;
            m_DestinoParcialFachada.z += fAltura;
        }
        else
        {
            v3Auxiliar = m_pBicho.m_DescPos.Posicion;
            v3Auxiliar.z += Mathf.Abs(24.42f);
            m_DestinoParcialFachada = v3Auxiliar;
            m_pBicho.SetPos(v3Auxiliar);
            m_uTimerAnim = 1;
            m_uTickMarcaTiempo = 0;
            m_fVelZ = 0f;
        }
    }
    /// <summary>
    /// Works the same way as the fence climb, but the forward snap is 25.18 units. The marked tick
    /// is tested with its own if instead of else-if, which gives the same result because the two
    /// tests cannot both hold.
    /// </summary>
    void SubRunSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA()
  {
    float Altura;
    TPared pPared=null;
    float Lambda;
    TVector3 vEnt=new();
    TVector3 vPtoInter=new();

    m_uTimerAnim--;

    if (m_uTimerAnim > m_uTickMarcaTiempo)
    {
       m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
       ConfirmaEstaticoDinamicoLineal();
    }

    if(m_uTimerAnim == m_uTickMarcaTiempo)
    {
      m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
      Altura=25.18f;
      m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + (fCos * Altura);
      m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + (fSin * Altura);
      m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + 9f + 2f;
      vPtoInter = m_EstadoEstaticoDinamico.Posicion;
      vPtoInter.z += 15;
      m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(vPtoInter);
      pPared = null;

      while(m_EstadoEstaticoDinamico.pSector != null && !m_EstadoEstaticoDinamico.pSector.EsTransitable())
      {
        Lambda=m_pBicho.GetSector().GetMapa().GetLambdaSalidaSector(m_EstadoEstaticoDinamico.pSector,
          m_EstadoEstaticoDinamico.Posicion, new TVector2(fCos, fSin), ref pPared);
        m_EstadoEstaticoDinamico.Posicion.x = m_EstadoEstaticoDinamico.Posicion.x + (fCos * Lambda);
        m_EstadoEstaticoDinamico.Posicion.y = m_EstadoEstaticoDinamico.Posicion.y + (fSin * Lambda);
        m_EstadoEstaticoDinamico.pSector = pPared.GetOtroSector();
      }

      if (m_EstadoEstaticoDinamico.pSector != null)
      {
        if (pPared != null)
        {
          DefsMotores.SeparaParedSinSalirseDelSectorSinZ(pPared.GetGemela(),
            new TVector2(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y), 0.2f, ref vEnt);
          m_EstadoEstaticoDinamico.Posicion = vEnt;
        }

        m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        ConfirmaEstaticoDinamicoLineal();
      }

      // This flag is set after the snap even when no walkable sector was found, so it records that
      // the adjustment ran, not that it succeeded.
      m_bPosicionAjustadaSalirFachadaArriba = true;
  }

    if (m_uTimerAnim == 0)
    {
      AcabaDeSalirDeFachadaPorArriba();
    }
  }
    /// <summary>
    /// Climbs out over the top of the facade the body is on. Sequence 694 is used for a facade
    /// where EsFachadaTxiki is true and 693 for any other. Without flag 16384 the body is lifted
    /// 44.29 units at once and finishes on the next tick, as in the fence climb.
    /// </summary>
    void SetEstadoSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA()
    {
        ActualizaEstado(163);
        TVector3 v3Auxiliar = new();
        float fBase;
        CFachada pFachadaShelteringBicho = (CFachada)m_pBicho.GetFachadaEnLaQueEsta();
        uint uFormaFisica;
        bool bUsaFachadaCentralTxiki = pFachadaShelteringBicho != null && pFachadaShelteringBicho.EsFachadaTxiki();
        TVector3 vEnt=new TVector3();
        TVector3 vPosAux=new TVector3();

        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        m_bPosicionAjustadaSalirFachadaArriba = false;

        if (m_FlagsAnims.IsSet(16384u))
        {

            if (bUsaFachadaCentralTxiki)
            {
                uFormaFisica = 694u;
            }
            else
            {
                uFormaFisica = 693u;
            }

            PonSecuenciaLibre(uFormaFisica, (int)-1);
            // The sequence is confirmed straight away, so the marked frame read below belongs to
            // the sequence that has just started.
            m_UsaAnim.Confirma();

            if (bUsaFachadaCentralTxiki)
            {
                pFachadaShelteringBicho.CalcPuntoSalidaSuperior(m_pBicho, ref vEnt);
                vPosAux = m_pBicho.m_DescPos.Posicion;
                // On these facades the displayed start is lowered by 44.29 minus the height gap to
                // the exit point. For example, with an exit point 30 units above the body, the
                // drawing starts 14.29 units below it.
                vPosAux.z = vPosAux.z - (Mathf.Abs(44.29f) - Mathf.Abs(vEnt.z - vPosAux.z));
                m_pBicho.Anim_FijarVisualDinamico_Ref(vPosAux);
            }

            fBase = Mathf.Abs(44.29f);
            m_uTickMarcaTiempo = m_uTimerAnim - (uint)m_pBicho.Anim_GetFrameMarcaTiempo(uFormaFisica, null);
            // The climb of 44.29 units is split evenly over the ticks before the marked frame, in
            // the same way as the fence climb's 24.42.
            m_fVelZ = fBase / (m_uTimerAnim - m_uTickMarcaTiempo);
            m_DestinoParcialFachada = m_pBicho.m_DescPos.Posicion;
            m_DestinoParcialFachada.z += fBase;
        }
        else
        {
            v3Auxiliar = m_pBicho.m_DescPos.Posicion;
            v3Auxiliar.z += Mathf.Abs(44.29f);
            m_DestinoParcialFachada = v3Auxiliar;
            m_pBicho.SetPos(v3Auxiliar);
            m_uTimerAnim = 1;
            m_uTickMarcaTiempo = 0;
            m_fVelZ = 0.0f;
        }
    }
    /// <summary>
    /// When the timer runs out, the body is put in its cable position, hung on m_pCable and moved
    /// to the stopped gutter state. The order is marked as fulfilled only after that handover.
    /// </summary>
    void SubRunSTIN_ESCALANDO_CANALON_DESDE_FACHADA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            PonteEnPosicionDeCable();
            ConfirmaEstaticoDinamicoLineal();
            m_pCable.CuelgaBicho(m_pBicho);
            m_pBicho.Anim_QuitaPoste();
            QuitaSecuenciaLibre();
            SetEstadoSTIN_PASANDO_CANALON_DETENIDO();
            DaOrdenPorCumplida();
            m_bApartableInterno = true;
        }
    }
    void SetEstadoSTIN_ESCALANDO_CANALON_DESDE_FACHADA()
    {
        ActualizaEstado(164);
        PonSecuenciaLibre(261u, (int)(-1));
    }
    /// <summary>
    /// When the timer runs out, the body reappears at the sibling window given by GetHermano. It
    /// goes onto that window's associated facade, standing at the window's exit point, and the
    /// landing sequence starts.
    /// </summary>
    void SubRunSTIN_SALTANDO_VENTANA_PRE_FACHADA()
    {
        TInfoVentana pInfoVentana;
        CBicho pVentanaDestino;
        TAngulo aAng = new ();
        TVector2 v2PuntoBasePrincipal=new(); 
        TVector2 v2PuntoBaseSupuestaFachadaDestino = new();
        TVector2 v2Dif = new();
        TVector3 v3EntMinusAlt;

        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            pVentanaDestino = ((TInfoVentana)m_pVentana.GetInfoEspecial()).GetHermano();
            pInfoVentana = (TInfoVentana)pVentanaDestino.GetInfoEspecial();
            m_pFachada = pInfoVentana.GetFachadaAsociada();
            m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
            GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);
            m_pFachada.AddBicho(m_pBicho);
            m_pFachada.GetBaseFachada(ref v2PuntoBasePrincipal, ref v2PuntoBaseSupuestaFachadaDestino);
            m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);
            // The heading is the direction along the facade base from the main point to the other
            // point, turned by 90°. For example, a base running along +x gives 0°, which becomes
            // 90°.
            GlobalMembers.SubVector(ref v2Dif, v2PuntoBaseSupuestaFachadaDestino, v2PuntoBasePrincipal);
            aAng.SetFromVector(v2Dif.x, v2Dif.y);
            aAng.SetSuma(aAng, TAngulo.c_90_Ang);
            m_EstadoEstaticoDinamico.Ang.Set(aAng);
            m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetSalidaAFachada();
            v3EntMinusAlt = m_EstadoEstaticoDinamico.Posicion;
            v3EntMinusAlt.z += 15;
            // The sector is probed 15 units above the exit point in the sibling window's map, in
            // the same way as for the facade change.
            m_EstadoEstaticoDinamico.pSector = pVentanaDestino.GetSector().GetMapa().FindSector3D(v3EntMinusAlt);
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            SetEstadoSTIN_SALTANDO_VENTANA_FACHADA();
            // These flags are cleared after the handover, in the same way as after a facade
            // change, so that no stale move or facade order survives the jump.
            m_bUltimoMovimientoVertical = false;
            m_bUltimoMovimientoHorizontal = false;
            m_bOrdenCambioDeFachada = false;
            m_bOrdenSobrepasarFachadaPorArriba = false;
        }
    }
    void SetEstadoSTIN_SALTANDO_VENTANA_PRE_FACHADA()
    {
        ActualizaEstado(165);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(339u, (int)-1);
    }
    /// <summary>
    /// When the landing sequence ends, the body is set idle on the facade with no advance mode, the
    /// order is marked as fulfilled and the stay on the facade begins.
    /// </summary>
    void SubRunSTIN_SALTANDO_VENTANA_FACHADA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == 0)
        {
            QuitaSecuenciaLibre();
            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
            SetEstadoSTIN_QUIETO_FACHADA();
            DaOrdenPorCumplida();
            IniciaEstanciaEnFachada();
        }
    }
    void SetEstadoSTIN_SALTANDO_VENTANA_FACHADA()
    {
        ActualizaEstado(166);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
        PonSecuenciaLibre(340u, (int)-1);
    }
    /// <summary>
    /// On the extra marked tick the sort position is forced to m_Destino. Above the main marked
    /// tick the body follows a parabola driven by m_uCntr. At zero the pass finishes.
    /// </summary>
    void SubRunSTIN_PASANDO_VALLA_HASTA_FACHADA()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == m_uTickMarcaTiempoExtra)
        {
            TVector3 vPosAux = m_Destino;

            m_pBicho.Anim_FuerzaPosOrdenacion(vPosAux);
        }

        // The counter is incremented before it is used, so the first parabola step receives 1.
        m_uCntr++;

        if (m_uTimerAnim > m_uTickMarcaTiempo)
        {
            CalculaDesplazamientoParabolico(m_uNumTicksParabola, m_uCntr);

            // A failure can only happen while the timer is above the marked tick, so the timer is
            // then at least 1 and the zero test below never finishes a pass that has just failed.
            if (!PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) || OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                FinalizaPegatePorValla();
                SetEstadoSTIN_FALLADO();
            }
        }

        if (m_uTimerAnim == 0)
        {
            AcabaDePasarVallaHastaFachada();
        }
    }
    void SetEstadoSTIN_PASANDO_VALLA_HASTA_FACHADA()
    {
        ActualizaEstado(167);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ENFACHADA);
        PonSecuenciaLibre(687u, (int)-1);
        // The parabola lasts up to the marked frame. For example, a timer of 40 with the mark at
        // frame 20 gives a marked tick of 20, and the parabola runs while the timer goes from 39
        // to 21, with the counter going from 1 to 19.
        m_uNumTicksParabola = (uint)m_pBicho.Anim_GetFrameMarcaTiempo(687u, null);
        m_uTickMarcaTiempo = m_uTimerAnim - m_uNumTicksParabola;
        // The extra marked tick comes from the "CAMBIO_POS_DESTINO" mark and is measured from the
        // same starting timer.
        m_uTickMarcaTiempoExtra = m_uTimerAnim - (uint)m_pBicho.Anim_GetFrameMarcaTiempo(687u, "CAMBIO_POS_DESTINO");
        m_uCntr = 0;
    }
}
