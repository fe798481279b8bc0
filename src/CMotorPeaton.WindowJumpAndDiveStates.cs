public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Counts down one tick per call and finishes the window-to-gutter jump through
    /// AcabaDeSaltarVentanaACanalon when the countdown reaches zero. It also finishes early as soon
    /// as m_bPalmando is set, even if ticks remain.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_CANALON()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0 || m_bPalmando)
            AcabaDeSaltarVentanaACanalon();
    }

    /// <summary>
    /// Enters the window-to-gutter jump: records the state code, makes the motor uninterruptible
    /// for the window jump and starts free sequence 338. SubRun above then counts down
    /// m_uTimerAnim.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_CANALON()
    {
        ActualizaEstado(112);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        PonSecuenciaLibre(338, - 1);
    }

    /// <summary>
    /// After a one-tick delay, moves the body to the window's destination. It takes the angle,
    /// position and sector from the window's TInfoVentana, calls Transfer, and records m_pVentana
    /// as the last door or window passed. It then switches to the cable state.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_PRE_CABLE()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfo;
            pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestino());
            // The state switch comes before the position is written, so the destination position
            // and sector are what end up in m_EstadoEstaticoDinamico. The switch also rearms
            // m_uTimerAnim to 1, so the cable state runs on the next tick.
            SetEstadoSTIN_SALTANDO_VENTANA_CABLE();
            m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
        }
    }

    /// <summary>
    /// Arms a single-tick countdown: the transfer in SubRun happens on the first tick after
    /// entering. The physical state is set to the transfer-jump state for that tick.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_PRE_CABLE()
    {
        ActualizaEstado(113);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        m_uTimerAnim = 1;
    }

    /// <summary>
    /// On its one tick, hangs the body on m_pCable at whichever end is nearer and faces it along
    /// the cable. Then it confirms the order and leaves the body stopped in the cable-crossing
    /// state.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_CABLE()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            float fDist1;
            float fDist2;
            // Compares the body's XY distance measure to each cable end. When the start is
            // farther, the crossing runs in reverse. Example: start (0,0), end (10,0), body at
            // (8,0). The start is farther, so m_bPasaCableReverse is true, the body goes to the
            // end, and m_AngDeseado is atan2(0, 0-10), which is 180 degrees, pointing back toward
            // the start.
            fDist1 = GlobalMembers.Dist2VectorXY(m_pCable.GetPosIni(), m_pBicho.m_DescPos.Posicion);
            fDist2 = GlobalMembers.Dist2VectorXY(m_pCable.GetPosFin(), m_pBicho.m_DescPos.Posicion);
            m_bPasaCableReverse = (fDist1 > fDist2);
            if (m_bPasaCableReverse)
            {
                m_EstadoEstaticoDinamico.Posicion = m_pCable.GetPosFin();
                m_EstadoEstaticoDinamico.pSector = m_pCable.GetSectorFin();
                m_AngDeseado.SetAtan2(m_pCable.GetPosIni().y - m_pCable.GetPosFin().y, m_pCable.GetPosIni().x - m_pCable.GetPosFin().x);
            }
             else
            {
                m_EstadoEstaticoDinamico.Posicion = m_pCable.GetPosIni();
                m_EstadoEstaticoDinamico.pSector = m_pCable.GetSectorIni();
                m_AngDeseado.SetAtan2(m_pCable.GetPosFin().y - m_pCable.GetPosIni().y, m_pCable.GetPosFin().x - m_pCable.GetPosIni().x);
            }
            m_pBicho.SetAngulo(m_AngDeseado);
            m_pBicho.GetVolColision().GetAltura();
            // The height is adjusted to the cable at the chosen end before the sector lookup. The
            // sector is then searched from the body's current position toward that end point,
            // starting at the body's current sector.
            ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
            m_pCable.CuelgaBicho(m_pBicho);
            SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
            DaOrdenPorCumplida();
            ConfirmaEstaticoDinamicoLineal();
        }
    }

    /// <summary>
    /// Sets the quiet animation mode to cable crossing and arms a one-tick countdown, so SubRun
    /// places the body on the cable on the very next tick.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_CABLE()
    {
        ActualizaEstado(114);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
        m_uTimerAnim = 1;
    }

    /// <summary>
    /// Lands the body from the cable onto the window's destination one tick after entering. It
    /// transfers the body, marks the window as passed and clears m_uTipoActividad. It then returns
    /// to walking, marks the point reached with the horizontal stopped animation, removes the free
    /// sequence and confirms the order.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_DESDE_CABLE()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfo;
            pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestino());
            m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            m_uTipoActividad = 0;
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            SetEstadoSTIN_PUNTOALCANZADO();
            SetAnimModoHorizontalParado();
            m_UsaAnim.QuitaSecLibre();
            DaOrdenPorCumplida();
        }
    }

    /// <summary>
    /// Uses the transfer-jump physical state and a one-tick countdown, as the pre-cable state does.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_DESDE_CABLE()
    {
        ActualizaEstado(115);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        m_uTimerAnim = 1;
    }

    /// <summary>
    /// Squeezing through a window, first phase. When the countdown ends, the body is transferred to
    /// the window's destination and the second phase starts. The window is recorded as the last one
    /// passed.
    /// </summary>
    private void SubRunSTIN_COLANDOSE_VENTANA()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfo;
            pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
            m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestino());
            SetEstadoSTIN_COLANDOSE_VENTANA_T2();
            m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosDestino();
            m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
            // For an interior window, the destination height is replaced by the floor height of
            // the destination sector at that point. Other windows keep the stored destination
            // height.
            if (pInfo.EsInterior())
            {
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
        }
    }

    /// <summary>
    /// Starts free sequence 334 with the transfer-jump physical state. Its countdown is what SubRun
    /// above consumes.
    /// </summary>
    private void SetEstadoSTIN_COLANDOSE_VENTANA()
    {
        ActualizaEstado(116);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(334, - 1);
    }

    /// <summary>
    /// Second squeeze phase, run when its countdown ends. If the resulting position is illegal or
    /// blocked by other bodies, the state fails. Otherwise momentum is cleared, and the body either
    /// falls or lands on the floor.
    /// </summary>
    private void SubRunSTIN_COLANDOSE_VENTANA_T2()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TVectorCyl vDesplazamiento;
            vDesplazamiento = new TVectorCyl();
            // With both components at zero, the position is unchanged. The legality check below
            // runs on the destination set by the first phase.
            vDesplazamiento.Dist = 0.00f;
            vDesplazamiento.Altura = 0.00f;
            m_EstadoEstaticoDinamico.Posicion.x += m_EstadoEstaticoDinamico.Ang.Cos() * vDesplazamiento.Dist;
            m_EstadoEstaticoDinamico.Posicion.y += m_EstadoEstaticoDinamico.Ang.Sin() * vDesplazamiento.Dist;
            m_EstadoEstaticoDinamico.Posicion.z += vDesplazamiento.Altura;
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                m_bInercias = false;
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.00f, 0.00f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.00f, 0.00f);
                float zSuelo;
                zSuelo = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                // More than 3 units above the floor counts as airborne. Example: floor at 100 and
                // z at 104 starts a fall with a downward speed of 1 and sequence 581. At z 103 the
                // body is snapped to 100 and lands.
                if (m_EstadoEstaticoDinamico.Posicion.z > zSuelo + 3.00f)
                {
                    m_fVelZ = - 1.00f;
                    PonSecuenciaLibre(581, 0);
                    SetSumergirse(true);
                    SetEstadoSTIN_CAYENDO();
                }
                 else
                {
                    m_uTipoActividad = 0;
                    QuitaSecuenciaLibre();
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                    m_EstadoEstaticoDinamico.Posicion.z = zSuelo;
                    SetEstadoSTIN_PUNTOALCANZADO();
                    SetAnimModoHorizontalParado();
                    DaOrdenPorCumplida();
                }
                // Confirmed once here for both outcomes. On failure nothing is confirmed.
                ConfirmaEstadoEstatico();
            }
             else
                SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Keeps the motor uninterruptible during the second phase and plays free sequence 335.
    /// </summary>
    private void SetEstadoSTIN_COLANDOSE_VENTANA_T2()
    {
        ActualizaEstado(117);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        PonSecuenciaLibre(335, - 1);
    }

    /// <summary>
    /// When the countdown ends, transfers the body to the destination used for a window that leads
    /// onto a ladder. It then switches to the ladder-jump state.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_PRE_ESCALA()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfo;
            pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
            // When m_bPasoPorVentanaAEscala is set, the ladder-specific destination and angle from
            // the window info are used. Otherwise the plain window destination is used.
            if (m_bPasoPorVentanaAEscala)
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestinoEnEscala());
                m_EstadoEstaticoDinamico.Posicion = pInfo.GetDescPosDestinoEnEscala().Posicion;
                m_EstadoEstaticoDinamico.pSector = pInfo.GetDescPosDestinoEnEscala().pSector;
            }
             else
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfo.GetAnguloDestino());
                m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosDestino();
                m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
            }
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            SetEstadoSTIN_SALTANDO_VENTANA_ESCALA();
            // The flag is cleared after the transfer, so it affects only this one pass. A later
            // window jump uses the plain destination unless the flag is set again.
            m_bPasoPorVentanaAEscala = false;
        }
    }

    /// <summary>
    /// Unlike the other window states, this one does not set the uninterruptible window-jump mode.
    /// It only sets the transfer-jump physical state and free sequence 232.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_PRE_ESCALA()
    {
        ActualizaEstado(118);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(232, - 1);
    }

    /// <summary>
    /// When the countdown ends, drops the free sequence and picks the quiet mode. A sheet ladder
    /// gets hook climbing; any other gets normal climbing. It then stops the body on the ladder and
    /// confirms the order.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_ESCALA()
    {
        TInfoVentana pInfo;
        pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            QuitaSecuenciaLibre();
            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            if (((TInfoEscala)(pInfo.GetEscalaDesenrollable().GetInfoEspecial())).EsSabana())
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
             else
                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
            SetEstadoSTIN_ESCALANDO_DETENIDO();
            DaOrdenPorCumplida();
            // Sets m_bSubiendo to false before PonEnPosicionInicioEscalada receives it. Climbing
            // is then started and the dynamic visual anchor set on entry is released. The ladder's
            // count of stopped bodies is then incremented.
            m_bSubiendo = false;
            PonEnPosicionInicioEscalada(m_bSubiendo);
            ComienzaActividadEscalada();
            m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            ((TInfoEscala)(pInfo.GetEscalaDesenrollable().GetInfoEspecial())).IncNumBichosParados();
        }
    }

    /// <summary>
    /// Enters the ladder-jump state with the climbing physical state and free sequence 233. The
    /// quiet mode follows the same sheet-or-not choice as SubRun.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_ESCALA()
    {
        ActualizaEstado(119);
        if (((TInfoEscala)(((TInfoVentana)(m_pVentana.GetInfoEspecial())).GetEscalaDesenrollable().GetInfoEspecial())).EsSabana())
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
         else
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ESCALANDO);
        PonSecuenciaLibre(233, - 1);
        TVectorCyl posRelSecuencia;
        posRelSecuencia = new TVectorCyl();
        // Fixes the dynamic visual reference at the body's position, raised by the relative height
        // that sequence 233 reports. SubRun releases it when the countdown ends.
        m_pBicho.Anim_GetPosRelGenSecuencia(233, ref posRelSecuencia);
        TVector3 Posicion;
        Posicion = m_pBicho.m_DescPos.Posicion;
        Posicion.z += posRelSecuencia.Altura;
        m_pBicho.Anim_FijarVisualDinamico_Ref(Posicion);
    }

    /// <summary>
    /// When the countdown ends, places the body at the window destination, 20 units below its
    /// stored height. It faces the body from the destination toward the impulse destination in XY,
    /// transfers the body and starts the impulsed jump.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_PRE_IMPULSADO()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            TInfoVentana pInfo;
            pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
            TVector2 Vec;
            Vec = new TVector2();
            Vec.x = pInfo.GetPosDestinoImpulsado().x - pInfo.GetPosDestino().x;
            Vec.y = pInfo.GetPosDestinoImpulsado().y - pInfo.GetPosDestino().y;
            m_EstadoEstaticoDinamico.Ang.SetAtan2(Vec.y, Vec.x);
            m_EstadoEstaticoDinamico.Posicion = pInfo.GetPosDestino();
            m_EstadoEstaticoDinamico.Posicion.z -= 20.00f;
            m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestino();
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentana);
            SetEstadoSTIN_SALTANDO_VENTANA_IMPULSADO();
        }
    }

    /// <summary>
    /// Starts free sequence 337 under the transfer-jump physical state. It then caps the countdown
    /// at that sequence's impulse-jump frame mark, so the state can end before the sequence does. A
    /// mark of zero, or one not below the countdown, leaves the countdown as it is.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_PRE_IMPULSADO()
    {
        ActualizaEstado(120);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER);
        PonSecuenciaLibre(337, - 1);
        uint FrameSalto;
        FrameSalto = m_pBicho.Anim_GetFrameMarcaTiempo(337, "FRAME_SALTO_IMPULSO");
        if (FrameSalto > 0 && m_uTimerAnim > FrameSalto)
            m_uTimerAnim = FrameSalto;
    }

    /// <summary>
    /// Each tick, advances a fractional frame counter and drives the animation from it. It moves
    /// the body a fixed distance along its heading and applies falling height. When the counter
    /// reaches m_uTimerAnim, the body snaps to the impulse destination and either falls or lands.
    /// </summary>
    private void SubRunSTIN_SALTANDO_VENTANA_IMPULSADO()
    {
        TInfoVentana pInfo;
        pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
        float Prop;
        // Normalizes the frame counter over sequence 341's frames and clamps it to 1. Example:
        // counter 9 on a 19-frame sequence gives 9 / 18 = 0.5.
        Prop = m_fFrameAct / (m_pBicho.Anim_GetLongitudSecuencia(341) - 1.00f);
        if (Prop > 1.00f)
            Prop = 1.00f;
        m_pBicho.GetAnimador().Anim_SetFrameAbsolutoNormalizado(Prop);
        // The counter uses the ACELERACION_MAX_DEFECTO increment while a long jump's counter is
        // under 0.3. Otherwise it uses the FACTOR_INERCIA_GOTOBUSC increment.
        if (m_bSaltoVentanaImpulsadoLargo && m_fFrameAct < 0.30f)
            m_fFrameAct += ACELERACION_MAX_DEFECTO;
         else
            m_fFrameAct += FACTOR_INERCIA_GOTOBUSC;
        m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_pBicho.GetAngulo().Cos() * m_fVelSaltandoImpulsadoPrimerTick;
        m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_pBicho.GetAngulo().Sin() * m_fVelSaltandoImpulsadoPrimerTick;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector());
        // Vertical speed starts at -2 on entry and loses 0.17 per tick. The height is held at no
        // more than 5 units below the impulse destination's height. Example: target z 50 with a
        // raw z of 43 is raised to 45.
        m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.m_DescPos.Posicion.z + m_fVelZ;
        float zSuelo;
        zSuelo = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        if (m_EstadoEstaticoDinamico.Posicion.z < pInfo.GetPosDestinoImpulsado().z + - 5.00f)
            m_EstadoEstaticoDinamico.Posicion.z = pInfo.GetPosDestinoImpulsado().z + - 5.00f;
        m_fVelZ -= 0.17f;
        ConfirmaEstaticoDinamicoLineal();
        // On finishing, only X, Y and the sector come from the impulse destination. Z keeps the
        // value computed this tick, and the more-than-3-above-floor test then decides between
        // falling with sequence 581 and landing with sequence 582.
        if (m_fFrameAct >= (float)(m_uTimerAnim))
        {
            m_EstadoEstaticoDinamico.Posicion.x = pInfo.GetPosDestinoImpulsado().x;
            m_EstadoEstaticoDinamico.Posicion.y = pInfo.GetPosDestinoImpulsado().y;
            m_EstadoEstaticoDinamico.pSector = pInfo.GetSectorDestinoImpulsado();
            m_bInercias = false;
            GlobalMembers.SetVector(ref m_VecVelocidad, 0.00f, 0.00f);
            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.00f, 0.00f);
            zSuelo = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            if (m_EstadoEstaticoDinamico.Posicion.z > zSuelo + 3.00f)
            {
                PonSecuenciaLibre(581, 0);
                SetSumergirse(true);
                SetEstadoSTIN_CAYENDO();
            }
             else
            {
                m_uTipoActividad = 0;
                PonSecuenciaLibre(582, 0);
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
                m_EstadoEstaticoDinamico.Posicion.z = zSuelo;
                SetEstadoSTIN_PUNTOALCANZADO();
                DaOrdenPorCumplida();
            }
            ConfirmaEstadoEstatico();
        }
    }

    /// <summary>
    /// Sets up the impulsed jump: sequence 341 at normalized frame 0, the frame counter, initial
    /// vertical speed -2, and the per-tick horizontal speed.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_VENTANA_IMPULSADO()
    {
        ActualizaEstado(121);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA;
        PonSecuenciaLibre(341, - 1);
        m_pBicho.GetAnimador().Anim_SetFrameAbsolutoNormalizado(0.00f);
        TInfoVentana pInfo;
        pInfo = (TInfoVentana)(m_pVentana.GetInfoEspecial());
        TVector3 PosDestinoImpulso;
        PosDestinoImpulso = pInfo.GetPosDestinoImpulsado();
        TVector3 PosDestino;
        PosDestino = pInfo.GetPosDestino();
        float Distancia;
        Distancia = GlobalMembers.ModVector(new TVector2(PosDestinoImpulso.x - PosDestino.x, PosDestinoImpulso.y - PosDestino.y));
        // The speed spreads the XY gap between destination and impulse destination, less 38.5,
        // over m_uTimerAnim plus 3 ticks minus 0.3. Example: a gap of 100 and a timer of 10 give
        // 61.5 / 12.7, about 4.84. That is above 0.2, so the jump is long.
        m_fVelSaltandoImpulsadoPrimerTick = (Distancia - 38.50f) / ((float)(3u + m_uTimerAnim) - 0.30f);
        m_bSaltoVentanaImpulsadoLargo = (m_fVelSaltandoImpulsadoPrimerTick > 0.20f);
        m_fFrameAct = 0.00f;
        m_fVelZ = - 2.00f;
    }

    /// <summary>
    /// Each tick, applies parabolic displacement scaled by the length of sequence m_uSecLibreGen,
    /// then counts down. At zero, it plays m_uSecLibreGen2 and moves to falling into water.
    /// Otherwise it checks for ground contact. The position is confirmed every tick, including the
    /// switching tick.
    /// </summary>
    private void SubRunSTIN_SALTANDO_AGUA()
    {
        CalculaDesplazamientoParabolico((uint)(m_pBicho.Anim_GetLongitudSecuencia(m_uSecLibreGen)));
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
        {
            PonSecuenciaLibre(m_uSecLibreGen2, 0);
            SetSumergirse(false);
            SetEstadoSTIN_CAYENDO_AGUA();
        }
         else
        {
            float zSuelo;
            zSuelo = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            // If a walkable sector's floor is above the body, the body has touched down early. Z
            // is snapped up to the floor and the fall into water starts without waiting for the
            // countdown.
            if (zSuelo > m_EstadoEstaticoDinamico.Posicion.z && m_EstadoEstaticoDinamico.pSector.EsTransitable())
            {
                m_EstadoEstaticoDinamico.Posicion.z = zSuelo;
                SetSumergirse(false);
                SetEstadoSTIN_CAYENDO_AGUA();
            }
        }
        ConfirmaEstaticoDinamicoLineal();
    }

    /// <summary>
    /// Enters the water jump as uninterruptible jump-into-the-void, with the jumping physical
    /// state. The sequence id is read from m_uSecLibreGen, so the caller must set it first.
    /// </summary>
    private void SetEstadoSTIN_SALTANDO_AGUA()
    {
        ActualizaEstado(122);
        m_ModoIninterrumpibleMotor = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_AL_VACIO;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_SALTANDO);
        PonSecuenciaLibre(m_uSecLibreGen, - 1);
    }

    /// <summary>
    /// Turns toward m_AngDeseado each tick. If the spot is illegal or blocked, the state fails.
    /// Once within 1 degree of the target angle, turning stops and the dive starts. The angular
    /// state is confirmed in the same tick.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_ZAMBULLIRSE()
    {
        CalculaGiro();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.00f)))
            {
                DesactivaModoGiro();
                SetEstadoSTIN_ZAMBULLENDOSE();
            }
            ConfirmaEstaticoDinamicoAngular();
        }
         else
            SetEstadoSTIN_FALLADO();
    }

    /// <summary>
    /// Starts the turn from the body's current position and sector, so only the angle changes
    /// during this state.
    /// </summary>
    private void SetEstadoSTIN_ENCARANDO_ZAMBULLIRSE()
    {
        ActualizaEstado(123);
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        SetAnimModoGiro(m_AngDeseado);
    }

    /// <summary>
    /// Dive countdown. While the countdown is at or above m_uTimerFrenando, the body steps by
    /// m_PasoPrecalculado. Below it, a standing dive just waits for zero, and a crouched dive ends
    /// at once. The splash is created on the tick the countdown equals m_uTickMarcaTiempo.
    /// </summary>
    private void SubRunSTIN_ZAMBULLENDOSE()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
            AcabaDeZambullirse();
         else
        {
            if (m_uTimerAnim == m_uTickMarcaTiempo)
                CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
            if (m_uTimerAnim >= m_uTimerFrenando)
            {
                m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_PasoPrecalculado.x;
                m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_PasoPrecalculado.y;
                // TraceLineMove clips the step against the map and writes the reached position and
                // sector. The step is committed only if that sector exists and is aquatic, with z
                // set to the water surface height. Otherwise nothing is confirmed this tick.
                m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 2.00f, 2.00f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion);
                if (m_EstadoEstaticoDinamico.pSector != null && m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
                {
                    m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    // From the splash tick onward, forces the animation sort position 50 units
                    // below the surface point. For a crouched dive m_uTickMarcaTiempo is
                    // uint.MaxValue, so this happens on every step and no splash is made.
                    if (m_uTimerAnim <= m_uTickMarcaTiempo)
                    {
                        TVector3 posOrdenacion;
                        posOrdenacion = m_EstadoEstaticoDinamico.Posicion;
                        posOrdenacion.z += - 50.00f;
                        m_pBicho.Anim_FuerzaPosOrdenacion(posOrdenacion);
                    }
                    ConfirmaEstaticoDinamicoLineal();
                }
            }
             else if (m_bEstabaAgachado)
                AcabaDeZambullirse();
        }
    }

    /// <summary>
    /// Prepares the dive. It sets standing height, stops forward animation and velocity, and
    /// records whether the body was crouched. It then picks the countdown, evens it out and derives
    /// a per-tick step that covers 50 units along the heading. Finally it switches to swimming.
    /// </summary>
    private void SetEstadoSTIN_ZAMBULLENDOSE()
    {
        ActualizaEstado(124);
        CambiaAlturaBicho(m_fAlturaEnPie, m_fAlturaEnPie, false);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0.00f, 0.00f);
        m_bEstabaAgachado = (m_ModoHorizontalMotor == CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO);
        if (!m_bEstabaAgachado)
        {
            if (m_pBicho.Anim_TieneSecuencia(326))
            {
                PonSecuenciaLibre(326, - 1);
                // A countdown of 1 is raised to 2, so at least one tick comes before the end. The
                // splash tick is the countdown minus sequence 326's frame mark, computed before
                // the odd-to-even adjustment below.
                if (m_uTimerAnim == 1)
                    m_uTimerAnim = 2;
                m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(326, null);
            }
             else
            {
                m_uTimerAnim = 2;
                m_uTickMarcaTiempo = 1;
            }
        }
         else
        {
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NADANDO);
            m_uTimerAnim = 60;
            m_uTickMarcaTiempo = uint.MaxValue;
            PonSecuenciaLibre(561, 0);
        }
        // An odd countdown is bumped by one so that half of it is exact. Example: 7 becomes 8 and
        // m_uTimerFrenando is 4. SubRun steps on countdowns 7, 6, 5 and 4, giving 4 steps of 12.5
        // units, which is 50 in all. It then ends at 0.
        if ((m_uTimerAnim & 1) != 0)
            m_uTimerAnim ++;
        m_uTimerFrenando = m_uTimerAnim / 2;
        float fSin;
        float fCos;
        m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
        m_PasoPrecalculado.x = fCos * 50.00f / m_uTimerFrenando;
        m_PasoPrecalculado.y = fSin * 50.00f / m_uTimerFrenando;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
        m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
        SetCriterioValidezSectores(1);
    }

    /// <summary>
    /// Same turning logic as the plain dive. When aligned, it chooses the animated dive if
    /// m_bUsandoAnimacion is set, or the dive without animation otherwise.
    /// </summary>
    private void SubRunSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR()
    {
        CalculaGiro();
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if (m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.00f)))
            {
                DesactivaModoGiro();
                if (m_bUsandoAnimacion)
                    SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR();
                 else
                    SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM();
            }
            ConfirmaEstaticoDinamicoAngular();
        }
         else
            SetEstadoSTIN_FALLADO();
    }

    /// <summary>
    /// Like the plain turn state, it pins position and sector to the body's current ones. SetEstado
    /// of the animated dive measures its distance from that position.
    /// </summary>
    private void SetEstadoSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR()
    {
        ActualizaEstado(125);
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
        SetAnimModoGiro(m_AngDeseado);
    }

    /// <summary>
    /// Same stepping, splash and sort-position logic as the plain dive. Only the step size, set on
    /// entry, differs.
    /// </summary>
    private void SubRunSTIN_ZAMBULLENDOSE_BUSCADOR()
    {
        m_uTimerAnim --;
        if (m_uTimerAnim == 0)
            AcabaDeZambullirse();
         else
        {
            if (m_uTimerAnim == m_uTickMarcaTiempo)
                CreaChofAgua(m_pBicho.m_DescPos.Posicion, m_pBicho.GetSector());
            if (m_uTimerAnim >= m_uTimerFrenando)
            {
                m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + m_PasoPrecalculado.x;
                m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + m_PasoPrecalculado.y;
                m_pBicho.GetSector().GetMapa().TraceLineMove(m_pBicho.m_DescPos.Posicion, m_EstadoEstaticoDinamico.Posicion, m_pBicho.GetSector(), 2.00f, 2.00f, ref m_EstadoEstaticoDinamico.pSector, ref m_EstadoEstaticoDinamico.Posicion);
                if (m_EstadoEstaticoDinamico.pSector != null && m_EstadoEstaticoDinamico.pSector.EsTerrenoAcuatico())
                {
                    m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    if (m_uTimerAnim <= m_uTickMarcaTiempo)
                    {
                        TVector3 posOrdenacion;
                        posOrdenacion = m_EstadoEstaticoDinamico.Posicion;
                        posOrdenacion.z += - 50.00f;
                        m_pBicho.Anim_FuerzaPosOrdenacion(posOrdenacion);
                    }
                    ConfirmaEstaticoDinamicoLineal();
                }
            }
             else if (m_bEstabaAgachado)
                AcabaDeZambullirse();
        }
    }

    /// <summary>
    /// Same setup as the plain dive, except the total distance is the XY distance from the current
    /// position to m_Destino rather than 50. Example: a distance of 40 with the countdown evened to
    /// 8 gives m_uTimerFrenando 4 and 10 units per step along the current heading.
    /// </summary>
    private void SetEstadoSTIN_ZAMBULLENDOSE_BUSCADOR()
    {
        ActualizaEstado(126);
        TVector3 VecDef;
        VecDef = new TVector3();
        CambiaAlturaBicho(m_fAlturaEnPie, m_fAlturaEnPie, false);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0.00f, 0.00f);
        m_bEstabaAgachado = (m_ModoHorizontalMotor == CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_AGACHADO);
        if (!m_bEstabaAgachado)
        {
            if (m_pBicho.Anim_TieneSecuencia(326))
            {
                PonSecuenciaLibre(326, - 1);
                if (m_uTimerAnim == 1)
                    m_uTimerAnim = 2;
                m_uTickMarcaTiempo = m_uTimerAnim - m_pBicho.Anim_GetFrameMarcaTiempo(326, null);
            }
             else
            {
                m_uTimerAnim = 2;
                m_uTickMarcaTiempo = 1;
            }
        }
         else
        {
            m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NADANDO);
            m_uTimerAnim = 60;
            m_uTickMarcaTiempo = uint.MaxValue;
            PonSecuenciaLibre(561, 0);
        }
        if ((m_uTimerAnim & 1) != 0)
            m_uTimerAnim ++;
        m_uTimerFrenando = m_uTimerAnim / 2;
        float VecLong;
        float fSin;
        float fCos;
        m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
        // The step follows the body's heading, not the direction to m_Destino. The earlier turn to
        // within 1 degree is what makes the heading point at the destination.
        GlobalMembers.SubVector(ref VecDef, m_Destino, m_EstadoEstaticoDinamico.Posicion);
        VecLong = GlobalMembers.ModVectorXY(VecDef);
        m_PasoPrecalculado.x = fCos * VecLong / m_uTimerFrenando;
        m_PasoPrecalculado.y = fSin * VecLong / m_uTimerFrenando;
        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_NADANDO);
        m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO;
        SetCriterioValidezSectores(1);
    }
}
