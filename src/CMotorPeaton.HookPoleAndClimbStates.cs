/*
 * Runs the per-tick handlers and entry setters for a creature motor's internal states. These cover
 * climbing a hook, passing between a window and a hook, grabbing, climbing and releasing a pole,
 * turning to mount a ledge, and turning toward a fence. Each SetEstado method records a state code
 * through ActualizaEstado and often starts an animation with PonSecuenciaLibre; its SubRun
 * counterpart runs each tick, usually counting down m_uTimerAnim or checking a target height, and
 * then calls the next SetEstado. Fields such as m_EstadoEstaticoDinamico, m_Destino, m_bSubiendo,
 * m_fVelZ and m_uTickMarcaTiempo carry the candidate position, target and per-tick rise between
 * calls. The hook's TInfoGancho counters of creatures climbing, descending and stopped are
 * adjusted as creatures enter and leave these states.
 */
using System;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// SUBRUTINAS DE ESTADOS INTERNOS
    /// </summary>
    private void SubRunSTIN_ESCALANDO_GANCHO()
    {
        // tInfoGancho is null when m_pGancho is null; the window and fence branches below test it
        // before use.
        TInfoGancho tInfoGancho = ((m_pGancho == null) ? null : (TInfoGancho)m_pGancho.GetInfoEspecial());
        TVector3 vRefVisualValla = default(TVector3);
        TVectorCyl vectorCyl = default(TVectorCyl);
        TVector3 vRefVisualArriba = default(TVector3);
        // CalculaEscalada advances the candidate state in m_EstadoEstaticoDinamico, and a move is
        // only committed by a Confirma call inside the branch where the candidate is legal and
        // unblocked.
        CalculaEscalada();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_bSubiendo)
            {
                if (tInfoGancho != null && tInfoGancho.EstaColgadoAVentana())
                {
                    // The 2-unit tolerance snaps the climber onto the target once close enough:
                    // with m_Destino.z at 100, a z of 98.5 passes and is set to exactly 100.
                    if (m_EstadoEstaticoDinamico.Posicion.z > m_Destino.z - 2f)
                    {
                        m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                        // m_pVentana is set before entering the window state because
                        // SubRunSTIN_COLANDOSE_VENTANA_DESDE_GANCHO reads its info on every tick.
                        m_pVentana = tInfoGancho.pVentana;
                        SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_GANCHO();
                    }
                    else
                    {
                        ConfirmaEstaticoDinamicoLineal();
                    }
                }
                else if (m_EstadoEstaticoDinamico.Posicion.z > m_Destino.z - 2f)
                {
                    if (tInfoGancho != null && tInfoGancho.EstaColgadoAValla())
                    {
                        // The visual reference keeps the creature's x and y but takes the height
                        // of the hook's top point, so the fence animation is drawn relative to the
                        // top.
                        vRefVisualValla = m_pBicho.m_DescPos.Posicion;
                        vRefVisualValla.z = tInfoGancho.GetPuntoAlto().z;
                        m_pBicho.Anim_SetRadioVolRender(8f);
                        m_pBicho.Anim_FijarVisualDinamico_Ref(vRefVisualValla);
                        SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA();
                    }
                    else
                    {
                        // Without a hook the offset stays zero, so the reference is the target
                        // height itself and m_fVelZ below becomes zero.
                        vectorCyl.Altura = 0f;
                        if (m_pGancho != null)
                        {
                            // Reads the height offset of sequence 244, the same sequence
                            // SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_GANCHO starts.
                            m_pBicho.Anim_GetPosRelGenSecuencia(244u, ref vectorCyl);
                        }
                        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                        vRefVisualArriba.x = m_EstadoEstaticoDinamico.Posicion.x;
                        vRefVisualArriba.y = m_EstadoEstaticoDinamico.Posicion.y;
                        vRefVisualArriba.z = m_Destino.z + vectorCyl.Altura;
                        m_pBicho.Anim_FijarVisualDinamico_Ref(vRefVisualArriba);
                        SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_GANCHO();
                        // m_fVelZ is computed after the setter and uses m_uTimerAnim as it stands
                        // then; it is the per-tick rise that
                        // SubRunSTIN_ENCARAMANDOSE_ESCALAR_GANCHO adds. For example, an offset of
                        // 30 over 15 ticks gives 2 per tick.
                        m_fVelZ = vectorCyl.Altura / m_uTimerAnim;
                    }
                }
                else
                {
                    ConfirmaEstaticoDinamicoLineal();
                }
            }
            else if (m_EstadoEstaticoDinamico.Posicion.z < m_Destino.z + 2f)
            {
                // If the sector is not walkable, or its floor under the creature lies more than 2
                // units below it, the creature cannot step off and stops on the hook instead.
                if (!m_EstadoEstaticoDinamico.pSector.EsTransitable() || m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion) + 2f < m_EstadoEstaticoDinamico.Posicion.z)
                {
                    m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
                    // The creature moves from the hook's descending count to its stopped count;
                    // the lower-end branch below does the same.
                    tInfoGancho.DecNumBichosBajando();
                    tInfoGancho.IncNumBichosParados();
                    SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
                }
                else
                {
                    m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                    // Deep water at the bottom makes the creature fall in without splashing,
                    // instead of dismounting.
                    if (m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda())
                    {
                        CaeSobreAguaDesdeGancho(bChapotear: false);
                    }
                    else
                    {
                        SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO();
                        ConfirmaEstaticoDinamicoLineal();
                    }
                }
            }
            else if (m_EstadoEstaticoDinamico.Posicion.z <= tInfoGancho.GetPuntoAlto().z - tInfoGancho.GetAltura() + 2f)
            {
                m_EstadoEstaticoDinamico.Posicion.z = tInfoGancho.GetPuntoAlto().z - tInfoGancho.GetAltura();
                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
                tInfoGancho.DecNumBichosBajando();
                tInfoGancho.IncNumBichosParados();
                SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
                ConfirmaEstaticoDinamicoLineal();
            }
        }
        else
        {
            // An illegal or blocked candidate fails the state in either direction.
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_GANCHO()
    {
        ActualizaEstado(70u);
    }

    /// <summary>
    /// Climbs toward m_Destino and, on arrival, parks the creature in the detained state, moving it
    /// from the hook's climbing count to its stopped count.
    /// </summary>
    private void SubRunSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE()
    {
        TInfoGancho tInfoGancho = ((m_pGancho == null) ? null : (TInfoGancho)m_pGancho.GetInfoEspecial());
        CalculaEscalada();
        if (tInfoGancho != null && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // This uses the same 2-unit snap tolerance as the normal climb; until it is reached,
            // each step is just committed.
            if (m_EstadoEstaticoDinamico.Posicion.z > m_Destino.z - 2f)
            {
                DaOrdenPorCumplida();
                m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
                tInfoGancho.DecNumBichosSubiendo();
                tInfoGancho.IncNumBichosParados();
                DaOrdenPorCumplida();
            }
            // This also runs on arrival, so the snapped z is committed.
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE()
    {
        ActualizaEstado(71u);
    }

    /// <summary>
    /// Clears m_bApartableInterno; in this file, only the T2 window exit and the pole and mount
    /// setters touch it again.
    /// </summary>
    private void SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO()
    {
        ActualizaEstado(72u);
        m_bApartableInterno = false;
    }

    /// <summary>
    /// After the countdown, m_bPasoPorVentanaAGancho picks the landing spot. If it is set, the
    /// creature lands at the hook destination of the window's GetHermano counterpart; otherwise it
    /// lands at the window's own destination. The flag is cleared afterwards so it does not carry
    /// over to the next pass.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_PRE_GANCHO()
    {
        if (--m_uTimerAnim == 0)
        {
            TInfoVentana tInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
            TInfoVentana tInfoVentanaHermana = ((tInfoVentana == null) ? null : (TInfoVentana)tInfoVentana.GetHermano().GetInfoEspecial());
            if (m_bPasoPorVentanaAGancho)
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(tInfoVentanaHermana.GetAnguloDestinoEnGancho());
                m_EstadoEstaticoDinamico.Posicion = tInfoVentanaHermana.GetDescPosDestinoEnGancho().Posicion;
                m_EstadoEstaticoDinamico.pSector = tInfoVentanaHermana.GetDescPosDestinoEnGancho().pSector;
            }
            else
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(tInfoVentana.GetAnguloDestino());
                m_EstadoEstaticoDinamico.Posicion = tInfoVentana.GetPosDestino();
                m_EstadoEstaticoDinamico.pSector = tInfoVentana.GetSectorDestino();
            }
            // Transfer moves the creature to the chosen position, sector and angle in one call,
            // and the window is then recorded as the last one passed.
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            SetEstadoSTIN_SALTANDO_VENTANA_GANCHO();
            m_bPasoPorVentanaAGancho = false;
        }
    }

    private void SetEstadoSTIN_SALTANDO_VENTANA_PRE_GANCHO()
    {
        ActualizaEstado(73u);
        // When there is no hook, no physical state, sequence or counter change is made; only the
        // state code is recorded.
        TInfoGancho tInfoGancho = ((m_pGancho == null) ? null : (TInfoGancho)m_pGancho.GetInfoEspecial());
        if (tInfoGancho != null)
        {
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
            PonSecuenciaLibre(232u, -1);
            // With m_bSubidaAutomatica set, the creature is registered on the hook as descending;
            // otherwise it is registered as stopped.
            if (m_bSubidaAutomatica)
            {
                tInfoGancho.IncNumBichosBajando();
            }
            else
            {
                tInfoGancho.IncNumBichosParados();
            }
        }
    }

    /// <summary>
    /// Once the countdown ends, the creature is stopped on the hook, placed at the start of a
    /// descent and given the climb activity, and the visual reference fixed by the setter is
    /// released. A missing counterpart window fails the state.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_GANCHO()
    {
        TInfoVentana tInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
        TInfoVentana tInfoVentanaHermana = ((tInfoVentana == null) ? null : (TInfoVentana)tInfoVentana.GetHermano().GetInfoEspecial());
        if (tInfoVentanaHermana != null)
        {
            if (--m_uTimerAnim == 0)
            {
                QuitaSecuenciaLibre();
                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                SetEstadoSTIN_ESCALANDO_GANCHO_DETENIDO();
                DaOrdenPorCumplida();
                // m_bSubiendo is cleared before PonEnPosicionInicioEscaladaGancho, which receives
                // it as the climb direction.
                m_bSubiendo = false;
                PonEnPosicionInicioEscaladaGancho(m_bSubiendo);
                ComienzaActividadEscaladaGancho();
                m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            }
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_SALTANDO_VENTANA_GANCHO()
    {
        ActualizaEstado(74u);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO);
        PonSecuenciaLibre(233u, -1);
        TVectorCyl vectorCyl = default(TVectorCyl);
        TVector3 vRefVisual = default(TVector3);
        // The visual reference is raised by the height offset of sequence 233, so the animation is
        // drawn from the raised point while the creature's position stays unchanged.
        m_pBicho.Anim_GetPosRelGenSecuencia(233u, ref vectorCyl);
        vRefVisual = m_pBicho.m_DescPos.Posicion;
        vRefVisual.z += vectorCyl.Altura;
        m_pBicho.Anim_FijarVisualDinamico_Ref(vRefVisual);
    }

    /// <summary>
    /// First of two window-exit stages. When its countdown ends, it sets the window's destination
    /// angle, enters T2, and transfers the creature to the window destination with that angle.
    /// </summary>
    private void SubRunSTIN_COLANDOSE_VENTANA_DESDE_GANCHO()
    {
        TInfoVentana tInfoVentana = (TInfoVentana)m_pVentana.GetInfoEspecial();
        _ = (TInfoVentana)tInfoVentana.GetHermano().GetInfoEspecial();
        if (--m_uTimerAnim == 0)
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(tInfoVentana.GetAnguloDestino());
            SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2();
            m_EstadoEstaticoDinamico.Posicion = tInfoVentana.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = tInfoVentana.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
        }
    }

    private void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_GANCHO()
    {
        ActualizaEstado(75u);
        // Both stages set the same uninterruptible mode, so the creature stays in it until T2
        // resolves.
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(334u, -1);
    }

    private void SubRunSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2()
    {
        TVectorCyl vectorCyl = default(TVectorCyl);
        // T2 reads the hook info unconditionally, so it relies on m_pGancho still being set from
        // the climb.
        TInfoGancho tInfoGancho = (TInfoGancho)m_pGancho.GetInfoEspecial();
        if (--m_uTimerAnim == 0)
        {
            // With Dist and Altura both zero, the offset adds nothing, and the legality check
            // below applies to the position set by the first stage.
            vectorCyl.Dist = 0f;
            vectorCyl.Altura = 0f;
            m_EstadoEstaticoDinamico.Ang.SinCos(out var Sen, out var Cos);
            m_EstadoEstaticoDinamico.Posicion.x += Cos * vectorCyl.Dist;
            m_EstadoEstaticoDinamico.Posicion.y += Sen * vectorCyl.Dist;
            m_EstadoEstaticoDinamico.Posicion.z += vectorCyl.Altura;
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                // Inertia and both velocity vectors are zeroed so the creature does not carry
                // motion into the fall or the walk that follows.
                m_bInercias = false;
                GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);
                float altura = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                // More than 3 units above the floor means the destination is in the air, so the
                // creature falls. With the floor at 10, a z of 14 falls, while a z of 13 lands and
                // is snapped to 10.
                if (m_EstadoEstaticoDinamico.Posicion.z > altura + 3f)
                {
                    m_fVelZ = -1f;
                    PonSecuenciaLibre(581u, 0);
                    SetSumergirse(bSum: true);
                    SetEstadoSTIN_CAYENDO();
                    tInfoGancho.DecNumBichosSubiendo();
                }
                else
                {
                    m_uTipoActividad = 0u;
                    QuitaSecuenciaLibre();
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                    m_EstadoEstaticoDinamico.Posicion.z = altura;
                    SetEstadoSTIN_PUNTOALCANZADO();
                    SetAnimModoHorizontalParado();
                    DaOrdenPorCumplida();
                    // The creature has left the hook, so the hook's climbing count drops here as in
                    // the falling branch.
                    tInfoGancho.DecNumBichosSubiendo();
                }
                // In both outcomes the creature becomes movable again and its static state is
                // committed.
                m_bApartableInterno = true;
                ConfirmaEstadoEstatico();
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }
    }

    private void SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2()
    {
        ActualizaEstado(76u);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        PonSecuenciaLibre(335u, -1);
    }

    /// <summary>
    /// While the timer is above m_uTickMarcaTiempo, the creature rises by m_fVelZ each tick. At the
    /// marker tick it is placed on the hook's top point, snapped to that sector's floor. At zero
    /// the mount is finished and the order is completed.
    /// </summary>
    private void SubRunSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA()
    {
        TInfoGancho tInfoGancho = ((m_pGancho == null) ? null : (TInfoGancho)m_pGancho.GetInfoEspecial());
        // The decrement happens before the comparison, so each test uses the new timer value.
        if (--m_uTimerAnim > m_uTickMarcaTiempo)
        {
            m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
            ConfirmaEstaticoDinamicoLineal();
        }
        else if (m_uTimerAnim == m_uTickMarcaTiempo)
        {
            // If GetSectorAlto returns null, the position is taken but it is neither floor-snapped
            // nor confirmed.
            m_EstadoEstaticoDinamico.Posicion = tInfoGancho.GetPuntoAlto();
            m_EstadoEstaticoDinamico.pSector = tInfoGancho.GetSectorAlto();
            if (m_EstadoEstaticoDinamico.pSector != null)
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                ConfirmaEstaticoDinamicoLineal();
            }
        }
        // This check is separate from the chain above, so a marker tick of zero both places and
        // finishes the creature on the same tick.
        if (m_uTimerAnim == 0)
        {
            AcabaDeEncaramarteEscalarGanchoValla(bEsParaInterrumpir: false);
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA()
    {
        ActualizaEstado(77u);
        m_uTipoActividad = 0u;
        m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        PonSecuenciaLibre(247u, -1);
        // m_uTickMarcaTiempo is the timer value at which the marker frame of sequence 247 is
        // reached. With a timer of 30 and a marker frame of 20 it is 10, so the creature rises on
        // ticks 29 down to 11 and is placed on tick 10.
        m_uTickMarcaTiempo = (uint)((int)m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(247u, null));
        float fSubida = Math.Abs(-67.82f);
        // A fixed climb height is spread over the ticks before the marker; in the example above it
        // is divided by 20.
        m_fVelZ = fSubida / (m_uTimerAnim - m_uTickMarcaTiempo);
    }

    /// <summary>
    /// Adds m_fVelZ, which the caller sets after this state's setter, on every tick except the
    /// last; the last tick finishes the mount instead of moving.
    /// </summary>
    private void SubRunSTIN_ENCARAMANDOSE_ESCALAR_GANCHO()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeEncaramarteEscalarGancho(bEsParaInterrumpir: false);
            DaOrdenPorCumplida();
            return;
        }
        m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
        ConfirmaEstaticoDinamicoLineal();
    }

    private void SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_GANCHO()
    {
        ActualizaEstado(78u);
        m_uTipoActividad = 0u;
        m_ModoHorizontalMotor = ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        PonSecuenciaLibre(244u, -1);
        // The midpoint tick uses integer division, so a 9-tick timer gives 4. A 1-tick timer is
        // set to 1 explicitly because 1/2 would be 0.
        if (m_uTimerAnim == 1)
        {
            m_uTickMarcaTiempo = 1u;
        }
        else
        {
            m_uTickMarcaTiempo = m_uTimerAnim / 2u;
        }
    }

    /// <summary>
    /// Waits out the dismount countdown started by the setter, then finishes the dismount and
    /// completes the order.
    /// </summary>
    private void SubRunSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeDesincorporarteDeEscalarGancho(bEsParaInterrumpir: false);
            DaOrdenPorCumplida();
        }
    }

    private void SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO()
    {
        ActualizaEstado(79u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        PonSecuenciaLibre(243u, -1);
        // The midpoint is computed the same way as for the hook mount, with 1 as the special case.
        if (m_uTimerAnim == 1)
        {
            m_uTickMarcaTiempo = 1u;
        }
        else
        {
            m_uTickMarcaTiempo = m_uTimerAnim / 2u;
        }
    }

    /// <summary>
    /// Turns with CalculaGiro until within 1 degree of m_AngDeseado, then starts grabbing the pole;
    /// the angular state is committed on every tick, including the last.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_POSTE()
    {
        CalculaGiro();
        if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
        {
            SetEstadoSTIN_COGIENDO_POSTE();
        }
        ConfirmaEstaticoDinamicoAngular();
    }

    private void SetEstadoSTIN_ENCARANDO_POSTE()
    {
        ActualizaEstado(80u);
        SetAnimModoGiro(m_AngDeseado);
    }

    private void SubRunSTIN_COGIENDO_POSTE()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeCogerPoste();
        }
    }

    private void SetEstadoSTIN_COGIENDO_POSTE()
    {
        ActualizaEstado(81u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        PonSecuenciaLibre(251u, -1);
        // Both height arguments get the standing height, with no puddle.
        CambiaAlturaBicho(m_fAlturaEnPie, m_fAlturaEnPie, bCharco: false);
        m_bApartableInterno = false;
    }

    /// <summary>
    /// Same grab as SetEstadoSTIN_COGIENDO_POSTE, but when it finishes it goes straight into cable
    /// climbing.
    /// </summary>
    private void SubRunSTIN_COGIENDO_POSTE_PARA_TREPAR()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeCogerPoste();
            SetEstadoSTIN_TREPANDO_CABLE();
        }
    }

    private void SetEstadoSTIN_COGIENDO_POSTE_PARA_TREPAR()
    {
        ActualizaEstado(82u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        m_UsaAnim.SetModoGiro(TModoGiro.MG_NINGUNO);
        PonSecuenciaLibre(251u, -1);
        CambiaAlturaBicho(m_fAlturaEnPie, m_fAlturaEnPie, bCharco: false);
        m_bApartableInterno = false;
    }

    /// <summary>
    /// When the release countdown ends, the creature lets go of the pole, reaches its point,
    /// completes the order, clears its activity and physical state, and returns to standing with no
    /// free sequence.
    /// </summary>
    private void SubRunSTIN_SOLTANDO_POSTE()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeSoltarPoste();
            SetEstadoSTIN_PUNTOALCANZADO();
            DaOrdenPorCumplida();
            m_uTipoActividad = 0u;
            RecalculaEstadoFisico();
            SetAnimModoHorizontalParado();
            QuitaSecuenciaLibre();
        }
    }

    private void SetEstadoSTIN_SOLTANDO_POSTE()
    {
        ActualizaEstado(83u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        PonSecuenciaLibre(254u, -1);
        // The timer is set to the length of sequence 254, so the release lasts exactly as many
        // ticks as that sequence.
        m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(254u);
    }

    private void SubRunSTIN_TREPANDO_POSTE()
    {
        CalculaTrepada();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_bSubiendo)
            {
                // When ascending, the creature stops exactly at m_Destino.z. With
                // m_bEnganchateACable clear it holds on the pole; otherwise it turns toward the
                // cable and jumps onto it.
                if (m_EstadoEstaticoDinamico.Posicion.z >= m_Destino.z)
                {
                    m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                    if (!m_bEnganchateACable)
                    {
                        SetEstadoSTIN_TREPANDO_POSTE_DETENIDO();
                        DaOrdenPorCumplida();
                    }
                    else
                    {
                        // Squared distances are enough to compare the two ends. If the start is
                        // farther, the creature is nearer the end and crosses in reverse, facing
                        // from the end toward the start.
                        float fDist2Ini = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosIni());
                        float fDist2Fin = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosFin());
                        m_bPasaCableReverse = fDist2Ini > fDist2Fin;
                        if (m_bPasaCableReverse)
                        {
                            // SetAtan2 takes y before x; the vector points from the near end
                            // toward the far end.
                            m_AngDeseado.SetAtan2(m_pCable.GetPosIni().y - m_pCable.GetPosFin().y, m_pCable.GetPosIni().x - m_pCable.GetPosFin().x);
                        }
                        else
                        {
                            m_AngDeseado.SetAtan2(m_pCable.GetPosFin().y - m_pCable.GetPosIni().y, m_pCable.GetPosFin().x - m_pCable.GetPosIni().x);
                        }
                        m_pBicho.SetAngulo(m_AngDeseado);
                        SetEstadoSTIN_SALTANDO_DE_POSTE_A_CABLE();
                    }
                }
                ConfirmaEstaticoDinamicoLineal();
            }
            else if (m_EstadoEstaticoDinamico.Posicion.z <= m_pPoste.m_DescPos.Posicion.z)
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_pPoste.m_DescPos.Posicion.z;
                SetEstadoSTIN_SOLTANDO_POSTE();
            }
            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_TREPANDO_POSTE()
    {
        ActualizaEstado(84u);
        QuitaSecuenciaLibre();
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        // The advance mode follows m_bSubiendo, so the direction has to be set before this setter
        // is called.
        if (m_bSubiendo)
        {
            m_UsaAnim.SetModoAvance(TModoAvance.MA_SUBIR_PALO);
        }
        else
        {
            m_UsaAnim.SetModoAvance(TModoAvance.MA_BAJAR_PALO);
        }
        m_bApartableInterno = false;
    }

    private void SetEstadoSTIN_TREPANDO_POSTE_DETENIDO()
    {
        ActualizaEstado(85u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_TREPANDO);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_POSTE);
        m_bApartableInterno = false;
        m_uTimerAnim = 5u;
    }

    private void SubRunSTIN_TREPANDO_POSTE_APOSTADO()
    {
    }

    private void SetEstadoSTIN_TREPANDO_POSTE_APOSTADO()
    {
        ActualizaEstado(86u);
    }

    /// <summary>
    /// Turns until within 1 degree of m_AngDeseado, then enters the mount state and picks one of
    /// four sequences from m_bSubiendo and m_bAgachado. A candidate that is illegal or blocked
    /// fails the state.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_ENCARAMARSE()
    {
        CalculaGiro();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                DesactivaModoGiro();
                SetEstadoSTIN_ENCARAMANDOSE();
                if (m_bSubiendo)
                {
                    if (m_bAgachado)
                    {
                        PonSecuenciaLibre(448u, -1);
                        // m_uTickMarcaTiempo is the timer value at the CAMBIO_POS_DESTINO marker:
                        // a timer of 40 and a marker frame of 25 give 15. If the difference is -1,
                        // it wraps to uint.MaxValue and falls back to the sequence length minus
                        // one; the same fallback is used for the other three sequences.
                        m_uTickMarcaTiempo = (uint)((int)m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(448u, "CAMBIO_POS_DESTINO"));
                        if (m_uTickMarcaTiempo == uint.MaxValue)
                        {
                            m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(448u) - 1);
                        }
                    }
                    else
                    {
                        PonSecuenciaLibre(447u, -1);
                        m_uTickMarcaTiempo = (uint)((int)m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(447u, "CAMBIO_POS_DESTINO"));
                        if (m_uTickMarcaTiempo == uint.MaxValue)
                        {
                            m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(447u) - 1);
                        }
                    }
                }
                else if (m_bAgachado)
                {
                    PonSecuenciaLibre(578u, -1);
                    m_uTickMarcaTiempo = (uint)((int)m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(578u, "CAMBIO_POS_DESTINO"));
                    if (m_uTickMarcaTiempo == uint.MaxValue)
                    {
                        m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(578u) - 1);
                    }
                }
                else
                {
                    PonSecuenciaLibre(577u, -1);
                    m_uTickMarcaTiempo = (uint)((int)m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(577u, "CAMBIO_POS_DESTINO"));
                    if (m_uTickMarcaTiempo == uint.MaxValue)
                    {
                        m_uTickMarcaTiempo = (uint)(m_pBicho.Anim_GetLongitudSecuencia(577u) - 1);
                    }
                }
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ENCARANDO_ENCARAMARSE()
    {
        ActualizaEstado(87u);
        SetAnimModoGiro(m_AngDeseado);
    }

    private void SubRunSTIN_ENCARAMANDOSE()
    {
        if (--m_uTimerAnim == 0)
        {
            AcabaDeEncaramarte();
        }
        else if (m_uTimerAnim == m_uTickMarcaTiempo)
        {
            TVector3 vPosCentral = m_Destino;
            m_pBicho.Anim_FuerzaPosOrdenacion(vPosCentral);
        }
    }

    private void SetEstadoSTIN_ENCARAMANDOSE()
    {
        ActualizaEstado(88u);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
        m_ModoIninterrumpibleMotor = ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_ENCARAMANDOSE;
        // The current candidate position and sector are committed as static at the start of the
        // mount.
        ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
    }

    /// <summary>
    /// Turns until within 1 degree of m_AngDeseado, then sets the physical state for jumping the
    /// fence, turns off turning mode and starts the jump; an illegal or blocked candidate fails the
    /// state.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_VALLA()
    {
        CalculaGiro();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
            {
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_VALLA);
                DesactivaModoGiro();
                SetEstadoSTIN_SALTANDO_VALLA();
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
        {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ENCARANDO_VALLA()
    {
        ActualizaEstado(89u);
        // The candidate is reset to the creature's actual position and sector, so the turn and the
        // legality checks start from where it stands.
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        SetAnimModoGiro(m_AngDeseado);
    }
}
