public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Runs one tick of walking toward the current vehicle-dodging sub-destination. It works on the
    /// tentative state m_EstadoEstaticoDinamico, accepts or rejects it against the map and other
    /// creatures, and then advances to the next sub-destination, brakes, completes the order or
    /// fails.
    /// </summary>
    void SubRunSTIN_GOTOVEL_ESQUIV()
    {
        // EstAnterior is what CopyFrom restores from in the two inertia-retry branches below.
        TEstadoEstaticoDinamico EstAnterior = m_EstadoEstaticoDinamico;
        bool bConfirmarPosicion = false;
        // The head of the sub-destination list is the active target. Later calls to
        // SiguienteSubDestinoEsquivarVehiculos move on through the list.
        m_Destino = m_SubDestinosEsquivarVehiculos.GetPrimero();
        // With more than one sub-destination left, the end type of the goto follows the side of
        // the last dodged obstacle, or is none when there is none. With only the final one left,
        // pre-turning is cleared, which also lets SetEstadoSTIN_GOTOVEL_ESQUIV set the horizontal
        // animation.
        if(m_SubDestinosEsquivarVehiculos.Cuenta() > 1)
            m_TipoFinGotoBuscador = !m_UltimoEsquivableEsquivado.EstaVacio() ? (m_bUltimoEsquivableClockwise ? TFinGotoBusc.FINGOTOBUSC_CLOCKW_ENRUTADO : TFinGotoBusc.FINGOTOBUSC_COUNTERCLOCW_ENRUTADO) : TFinGotoBusc.FINGOTOBUSC_NINGUNO;
        else
            m_bPreGirandoGotoBuscador = false;

        // The desired heading points from the creature's current body position to the target, with
        // y before x as atan2 expects.
        m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
        // The turn rate is 15 degrees per tick when running and 8 when walking, so a 90-degree
        // turn takes 6 or about 12 ticks.
        SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8.0f));
        CalculaGiro();
        ConfirmaEstaticoDinamicoAngular();
        // Turning is computed and confirmed before the linear step, so CalculaGotoVel moves along
        // the heading that was just accepted.
        CalculaGotoVel(true);
        if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // Reached only for a map-legal position. Being blocked by other creatures gets one
            // inertia retry, an overshoot snap, or failure.
            if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                // Inertia allows one retry. The flag is cleared, the desired speed is scaled by
                // FACTOR_INERCIA, the state is restored and the next sub-destination is run at
                // once in the same tick. A second block in the same sequence no longer takes this
                // branch.
                if(m_bInercias)
                {
                    m_bInercias = false;
                    m_fVelDeseada *= FACTOR_INERCIA;
                    m_EstadoEstaticoDinamico.CopyFrom(EstAnterior);
                    SetEstadoSTIN_ENCARANDO_GOTOVEL_ESQUIV();
                    if(SiguienteSubDestinoEsquivarVehiculos())
                        SubRuns();
                    else
                        SetEstadoSTIN_FALLADO();
                }
                else if(DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion))
                {
                    // The step would pass the target, so the position is placed exactly on the
                    // target, with height taken from the creature's current sector. It is then
                    // confirmed as a normal move.
                    m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
                    m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
                    m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
                    bConfirmarPosicion = true;
                }
                else
                    SetEstadoSTIN_FALLADO();
            }
            else
                bConfirmarPosicion = true;

            if(bConfirmarPosicion)
            {
                // From here the candidate position is accepted. Its distance to the target decides
                // whether to brake, advance or finish.
                AjustaPosicionDentroSectorAnterior();

                TVector2 LongAviso = new TVector2();
                LongAviso.x = m_Destino.x - m_EstadoEstaticoDinamico.Posicion.x;
                LongAviso.y = m_Destino.y - m_EstadoEstaticoDinamico.Posicion.y;
                // DistanciaACalcular is compared with a squared braking distance and with a
                // squared speed below, so it is handled as a squared length.
                float DistanciaACalcular = GlobalMembers.Mod2Vector(LongAviso);

                // Braking is only considered on the last sub-destination. For example, a braking
                // distance of 3 gives 9, and a squared remaining distance of 8 starts the braking
                // animation.
                if(m_SubDestinosEsquivarVehiculos.Cuenta() == 1 && PuedoFrenar(m_EstadoEstaticoDinamico))
                {
                    float DistForzada = CalcDistanciaFrenada();
                    DistForzada *= DistForzada;
                    m_bAnimFrenando = DistanciaACalcular < DistForzada;    
                }
                // m_bAnimFrenando is a field, so a value set on an earlier tick still applies when
                // the test above is skipped.
                if(m_bAnimFrenando)
                {
                    // The final order position starts at the current candidate.
                    // CalcPosFinalFrenado then works out where braking ends before the state
                    // switches to braking.
                    m_DescPosFinalOrden.Posicion = m_EstadoEstaticoDinamico.Posicion;
                    m_DescPosFinalOrden.pSector = m_EstadoEstaticoDinamico.pSector;
                    CalcPosFinalFrenado(m_DescPosFinalOrden);
                    SetEstadoFrenando_FINGOTOVEL();
                }
                else
                {

                    //control para evitar que se pase de largo el destino:
                    TVector2 vXDestinoActualA2 = new TVector2();
                    // This is the squared distance from the creature's present position, before
                    // this tick's step, to the target.
                    float distActPasoADestino;
                    vXDestinoActualA2.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
                    vXDestinoActualA2.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;
                    distActPasoADestino = GlobalMembers.Mod2Vector(vXDestinoActualA2);
                    // The approaching flag latches true on the first tick whose step ends nearer
                    // the target than the current position. It is never cleared here.
                    if(!m_bGotoVelAcercandose)
                        m_bGotoVelAcercandose = DistanciaACalcular < distActPasoADestino;
                    // Arrival is declared when any of three things holds: the target is inside the
                    // threshold (4 running, 2 walking); the distance grows again after
                    // approaching, which means an overshoot; or the target is within one step. For
                    // example, a desired speed of 1.5 gives 2.25, and a remaining squared length
                    // of 2 counts as arrived.
                    if(DistanciaACalcular < (m_bCorriendo ? 4.0f : 2.0f) 
                        || (m_bGotoVelAcercandose && DistanciaACalcular > distActPasoADestino) ||
                        GlobalMembers.Mod2Vector(LongAviso) < (m_fVelDeseada * m_fVelDeseada))
                    {
                        // An intermediate sub-destination is reached by placing the creature on
                        // it, refreshing its physical state, and moving to the next one. The state
                        // fails when the list has nothing left.
                        if(m_SubDestinosEsquivarVehiculos.Cuenta() > 1)
                        {
                            m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
                            m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
                            m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);

                            if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                                OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico);//actualizamos estado fisico
                            if(!SiguienteSubDestinoEsquivarVehiculos())
                                SetEstadoSTIN_FALLADO();
                        }
                        else
                        {
                            // The last sub-destination ends the whole horizontal move order.
                            QuitaSecuenciaLibre();
                            CumpleOrdenDesplazamientoHorizontal();
                        }
                    }
                }
                // Height is recomputed from the tentative state's own sector before the linear
                // confirm, because the position may have been changed by the snaps above.
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                ConfirmaEstaticoDinamicoLineal();
            }
        }
        else
        {
            // An illegal position gets the same one-shot inertia retry, but only when the
            // tentative state still has a sector. Otherwise the state fails.
            if(m_bInercias && m_EstadoEstaticoDinamico.pSector != null)
            {
                m_bInercias = false;
                m_fVelDeseada *= FACTOR_INERCIA;
                m_EstadoEstaticoDinamico.CopyFrom(EstAnterior);
                SetEstadoSTIN_ENCARANDO_GOTOVEL_ESQUIV();
                if(SiguienteSubDestinoEsquivarVehiculos())
                    SubRuns();
                else
                    SetEstadoSTIN_FALLADO();
            }
            else
                SetEstadoSTIN_FALLADO();
        }
        // Every path reaches this line, including those that ran a nested SubRuns call first.
        Run_TorsionAnimal();
    }
    /// <summary>
    /// Enters the dodge goto-velocity state. The horizontal animation is skipped while pre-turning,
    /// so the turn animation is not replaced.
    /// </summary>
    void SetEstadoSTIN_GOTOVEL_ESQUIV()
    {
        ActualizaEstado(44);
        if(!m_bPreGirandoGotoBuscador)
            SetAnimModoHorizontal();
        // When swimming at the first route node with no advance mode active, a free swim sequence
        // is started, so the swimming creature is not left without an animation.
        if(m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_bPrimerNodoDeRuta && m_pBicho.GetAnimador().GetModoAvanceActual() == TModoAvance.MA_NINGUNO)
            PonSecuenciaLibre((uint)CBicho.CLAnimBicho.CLANIM_BICHO_NADCAM, -1);
    }
    /// <summary>
    /// Runs one tick of the wall-passing dodge search. It has the same shape as
    /// SubRunSTIN_GOTOVEL_ESQUIV, plus the checks that end the order once the wall is passed.
    /// </summary>
    void SubRunSTIN_GOTOBUSC_ESQUIV()
    {
        // The passable-stretch set must exist, and the stretch index must be -1 or below its
        // count. With a count of 3, the values -1, 0, 1 and 2 pass and 3 fails at once.
        if(m_pParedARebasar.pConjuntoTramosPasables != null && (m_iTramoARebasar == -1 || m_pParedARebasar.pConjuntoTramosPasables.Cuenta() > m_iTramoARebasar))
        {
            TEstadoEstaticoDinamico EstAnterior = m_EstadoEstaticoDinamico;
            m_Destino = m_SubDestinosEsquivarVehiculos.GetPrimero();
            // Unlike the velocity variant, the end type is reset to none whenever only one
            // sub-destination is left, and pre-turning is left alone.
            m_TipoFinGotoBuscador = m_SubDestinosEsquivarVehiculos.Cuenta() > 1 && !m_UltimoEsquivableEsquivado.EstaVacio() ? (m_bUltimoEsquivableClockwise ? TFinGotoBusc.FINGOTOBUSC_CLOCKW_ENRUTADO : TFinGotoBusc.FINGOTOBUSC_COUNTERCLOCW_ENRUTADO) : TFinGotoBusc.FINGOTOBUSC_NINGUNO;
            m_AngDeseado.SetAtan2(m_Destino.y - m_pBicho.m_DescPos.Posicion.y, m_Destino.x - m_pBicho.m_DescPos.Posicion.x);
            SetVelGiro(m_bCorriendo ? TAngulo.MakeAnguloGrados(15.0f) : TAngulo.MakeAnguloGrados(8.0f));
            CalculaGiro();
            ConfirmaEstaticoDinamicoAngular();
            // CalculaGotoBuscador produces the candidate step and can set m_bParedRebasada, which
            // is checked first below.
            CalculaGotoBuscador(true);
            if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                // Once the wall is passed, the position is adjusted onto the wall and confirmed,
                // and the horizontal order completes with no distance checks.
                if(m_bParedRebasada)
                {
                    AjustaPosicionEnParedARebasar();
                    ConfirmaEstaticoDinamicoLineal();
                    CumpleOrdenDesplazamientoHorizontal();
                }
                else if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
                {
                    // When blocked, there is no overshoot snap as in the velocity variant. Only
                    // the inertia retry can save the move.
                    if(m_bInercias)
                    {
                        m_bInercias = false;
                        m_fVelDeseada *= FACTOR_INERCIA;
                        m_EstadoEstaticoDinamico.CopyFrom(EstAnterior);
                        SetEstadoSTIN_ENCARANDO_GOTOBUSC_ESQUIV();
                        if(SiguienteSubDestinoEsquivarVehiculos())
                            SubRuns();
                        else
                            SetEstadoSTIN_FALLADO();
                    }
                    else
                        SetEstadoSTIN_FALLADO();
                }
                else
                {
                    // Adjusts the candidate back into the sector it came from before the remaining
                    // distance is measured.
                    AjustaPosicionDentroSectorAnterior();

                    TVector2 LongAviso = new TVector2();
                    LongAviso.x = m_Destino.x - m_EstadoEstaticoDinamico.Posicion.x;
                    LongAviso.y = m_Destino.y - m_EstadoEstaticoDinamico.Posicion.y;

                    // Intermediate sub-destinations advance once the target is within one step,
                    // compared as a squared length against the squared desired speed.
                    if(m_SubDestinosEsquivarVehiculos.Cuenta() > 1)
                    {
                        if(GlobalMembers.Mod2Vector(LongAviso) < m_fVelDeseada * m_fVelDeseada)
                        {
                            // The position snaps onto the target only if the step has not already
                            // passed it. An overshooting step keeps its own position.
                            if(!DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion))
                            {
                                m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x;
                                m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y;
                                m_EstadoEstaticoDinamico.Posicion.z = m_pBicho.GetSector().GetAltura(m_EstadoEstaticoDinamico.Posicion);
                            }
                            // Refreshes the physical state for the new position. The result is
                            // ignored, because only the side effect matters here.
                            if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                                OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico);//actualizamos estado fisico
                            if(SiguienteSubDestinoEsquivarVehiculos())
                                ConfirmaEstaticoDinamicoLineal();
                            else
                                SetEstadoSTIN_FALLADO();
                        }
                        else
                            ConfirmaEstaticoDinamicoLineal();
                    }
                    else
                    {
                        // On the last sub-destination, the order ends when the wall parameter
                        // shows the creature is about to pass the wall.
                        float LambdaPared = 0;
                        if(EstamosMuyCercaDeRebasarParedPorLambda(ref LambdaPared))
                        {
                            // RebasaPared moves the state by the lambda it gets. The result must
                            // still be legal; otherwise the state fails.
                            RebasaPared(LambdaPared);
                            if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
                            {
                                // The stored velocity vector is carried into the confirmed state,
                                // so motion continues past the wall.
                                m_EstadoEstaticoDinamico.VecVel = m_VecVelocidad;
                                ConfirmaEstaticoDinamicoLineal();
                                SetEstadoSTIN_PUNTOALCANZADO();
                                DaOrdenPorCumplida();
                            }
                            else
                                SetEstadoSTIN_FALLADO();
                        }
                        else
                            ConfirmaEstaticoDinamicoLineal();
                    }
                }
            }
            else
            {
                if(m_bInercias)
                {
                    m_bInercias = false;
                    m_fVelDeseada *= FACTOR_INERCIA;
                    m_EstadoEstaticoDinamico.CopyFrom(EstAnterior);
                    SetEstadoSTIN_ENCARANDO_GOTOBUSC_ESQUIV();
                    if(SiguienteSubDestinoEsquivarVehiculos())
                        SubRuns();
                    else
                        SetEstadoSTIN_FALLADO();
                }
                else
                    SetEstadoSTIN_FALLADO();
            }
        }
        else
            SetEstadoSTIN_FALLADO();
        Run_TorsionAnimal();
    }
    /// <summary>
    /// Enters the dodge-search state. Unlike the velocity variant, it sets the horizontal animation
    /// every time.
    /// </summary>
    void SetEstadoSTIN_GOTOBUSC_ESQUIV()
    {
        ActualizaEstado(45);
        SetAnimModoHorizontal();
        if(m_ModoHorizontalMotor == ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NADANDO && m_bPrimerNodoDeRuta && m_pBicho.GetAnimador().GetModoAvanceActual() == TModoAvance.MA_NINGUNO)
            PonSecuenciaLibre((uint)CBicho.CLAnimBicho.CLANIM_BICHO_NADCAM, -1);
    }
    /// <summary>
    /// Runs one tick of turning on the spot. The current angle moves by m_VelAngOrdenGira in the
    /// shorter direction until it is within 1 degree of m_AngDeseado.
    /// </summary>
    void SubRunSTIN_GIRANDO()
    {
        // The sign of the angular velocity comes from whichever direction reaches the target
        // sooner. The reverse direction is built as zero minus the order's speed.
        if(m_pBicho.GetAngulo().SentidoPositivoMasCercano(m_AngDeseado))
            m_EstadoEstaticoDinamico.VelAng.CopyFrom(m_VelAngOrdenGira);
        else
            m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngOrdenGira);
        m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);

        // An overshoot is detected when the new angle is within 90 degrees of the target but lies
        // on the other side of it from the current angle. For example, at 10 degrees with a target
        // of 15 and a step of 8, the result is 18. It is snapped back to 15 and the angular
        // velocity is zeroed.
        if(m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang))//hemos rebasado el deseado
            if(m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo())!=m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang) ||
                m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) != m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang))
            {
                m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
                m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            }
        // When posted at a pole, the map and blocking checks are skipped, so the turn keeps going
        // regardless.
        if((PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)) || m_bApostadoEnPoste)
        {
            // The 1-degree tolerance ends the turn. Points reached, turn mode off and the resting
            // animation are set before the order is reported as complete.
            if(m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
            {
                SetEstadoSTIN_PUNTOALCANZADO();
                DesactivaModoGiro();
                // Only the three activity types listed get a resting animation. Any other type
                // keeps its current animation.
                switch((TipoActividad)m_uTipoActividad)
                {
                    case TipoActividad.ACTIVIDAD_HORIZONTAL:
                        SetAnimModoHorizontalParado(); 
                    break;
                    case TipoActividad.ACTIVIDAD_ESTATICA:
                        SetAnimModoEstatico(); 
                    break;
                    case TipoActividad.ACTIVIDAD_3DFREE:
                        SetAnimModo3DFreeParado();
                    break;
                }
                DaOrdenPorCumplida();
            }
            // The angular confirm still runs after completion, so the final angle is stored on the
            // same tick.
            ConfirmaEstaticoDinamicoAngular();
            // In 3D-free activity the shadow position is updated as the body turns.
            if((TipoActividad)m_uTipoActividad == TipoActividad.ACTIVIDAD_3DFREE)
                UpdatePosSombra();
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    void SetEstadoSTIN_GIRANDO()
    {
        ActualizaEstado(46);
    }
    /// <summary>
    /// Turns a passenger inside a vehicle cabin until they face m_v3PosFinal. The passenger's angle
    /// is rebuilt each tick from the vehicle, the turret, the seat and an accumulated turn.
    /// </summary>
    void SubRunSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS()
    {
        CBicho pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        TInfoVehiculo pInfoVehiculo = null;
        // Vehicle info is read only for vehicle-type creatures. Other cabins work without turret
        // data.
        if(pVehiculo != null && pVehiculo.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
            pInfoVehiculo = (TInfoVehiculo)pVehiculo.GetInfoEspecial();
        if(pVehiculo != null && pVehiculo.GetHabitaculo() != null)
        {
            TPasajero pPasajero = pVehiculo.GetHabitaculo().GetPasajero(m_pBicho);
            TAsientoHabitaculo pAsiento = pPasajero?.pAsiento;
            if(pAsiento != null)
            {
                //comprobamos si tras la rotación acabamos estando frente a la posicion deseada, de ser así: ¡fin!
                m_aAcumuladorAngulo.SetSuma(m_aAcumuladorAngulo, m_aIncAngulo);
                // The seat angle depends on whether the seat is outside or inside the cabin. The
                // turret's relative angle is zero when there is no vehicle info.
                TAngulo angAngulo = pAsiento.bEstaFuera ? pAsiento.angAnguloFuera : pAsiento.angAnguloEnHabitaculo;
                TAngulo angAnguloRelTorreta = pInfoVehiculo != null ? pInfoVehiculo.GetGestorGirosTorreta().GetAnguloRel() : TAngulo.c_ZeroAng;
                TAngulo angAnguloRelGiroAnt = m_aAcumuladorAngulo;
                // The heading is the sum of four terms: the vehicle angle, the turret offset, the
                // seat angle and the accumulated turn.
                m_EstadoEstaticoDinamico.Ang.SetSuma(pVehiculo.GetAngulo(), angAnguloRelTorreta);
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, angAngulo);
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, angAnguloRelGiroAnt);
                
                if(m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang))//hemos rebasado el deseado
                    if(m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo())!=m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang) ||
                        m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) != m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang))
                    {
                        // On an overshoot, the excess is taken back out of the accumulator so
                        // later ticks start from the target. The heading is then placed 0.01
                        // degrees short on the side it came from.
                        TAngulo angRebasado = TAngulo.c_ZeroAng;
                        angRebasado.SetResta(m_EstadoEstaticoDinamico.Ang, m_AngDeseado);
                        m_aAcumuladorAngulo.SetResta(m_aAcumuladorAngulo, angRebasado);
                        //para colocarse un poco alejado del ángulo es posible que tenga que actualizar el acumulador
                        if(m_aIncAngulo.EsPositivo())
                            m_EstadoEstaticoDinamico.Ang.SetResta(m_AngDeseado, TAngulo.MakeAnguloGrados(0.01f));//un poco menos para que nos dejemos de bucles por 1 grado
                        else
                            m_EstadoEstaticoDinamico.Ang.SetSuma(m_AngDeseado, TAngulo.MakeAnguloGrados(0.01f));//han sido rebasados
                    }
                // The turn finishes within 1 degree, but only while neither the turret nor the
                // vehicle is turning. Otherwise the target keeps moving.
                if(m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
                    if(pInfoVehiculo == null || (!pInfoVehiculo.GetGestorGirosTorreta().EstaGirando() && pVehiculo.GetMotor().GetVelAng().EsZero()))
                    {
                        SetEstadoSTIN_PUNTOALCANZADO();
                        DaOrdenPorCumplida();
                    }
                // This block and the completion above need opposite turret and vehicle conditions,
                // so on any tick with vehicle info at most one of them runs.
                if(pInfoVehiculo != null)
                    if(pInfoVehiculo.GetGestorGirosTorreta().EstaGirando() || !pVehiculo.GetMotor().GetVelAng().EsZero())//si la torreta sigue girando, actualizamos el ángulo
                    {
                        TVector3 v3VecPos = new TVector3();
                        TAngulo angNuevoDestino = new TAngulo();
                        // The target heading is recomputed from the creature's position to
                        // m_v3PosFinal, because the moving vehicle changes it.
                        GlobalMembers.SubVector(ref v3VecPos, m_v3PosFinal, m_pBicho.m_DescPos.Posicion);
                        angNuevoDestino.SetFromVector(v3VecPos.x, v3VecPos.y);
                        m_AngDeseado.CopyFrom(angNuevoDestino);
                        //se entiende que tenemos potencia para hacerlo en este sentido siempre, el tema del sentido ya es mirar lo que yo haría
                        if(m_EstadoEstaticoDinamico.Ang.SentidoPositivoMasCercano(m_AngDeseado))
                            m_aIncAngulo.CopyFrom(m_VelAngOrdenGira);
                        else
                            m_aIncAngulo.SetResta(TAngulo.c_ZeroAng, m_VelAngOrdenGira);
                        // This adds a second increment to the accumulator on this tick, on top of
                        // the one added at the top.
                        m_aAcumuladorAngulo.SetSuma(m_aAcumuladorAngulo, m_aIncAngulo);
                    }
                ConfirmaEstaticoDinamicoAngular();
            }
            else
                SetEstadoSTIN_FALLADO();
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    /// <summary>
    /// Enters the face-position cabin-turn state. It only updates the state code.
    /// </summary>
    void SetEstadoSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS()
    {
        ActualizaEstado(47);
    }
    /// <summary>
    /// Has the same cabin-relative turning as SubRunSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS, but
    /// m_AngDeseado stays fixed. Only the turn direction is re-chosen while the vehicle or turret
    /// moves.
    /// </summary>
    void SubRunSTIN_GIRANDO_EN_HAB()
    {
        CBicho pVehiculo = m_pBicho.GetBichoHabitaculoEnElQueEsta();
        TInfoVehiculo pInfoVehiculo = null;
        if(pVehiculo != null && pVehiculo.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
            pInfoVehiculo = (TInfoVehiculo)pVehiculo.GetInfoEspecial();
        if(pVehiculo != null && pVehiculo.GetHabitaculo() != null)
        {
            TPasajero pPasajero = pVehiculo.GetHabitaculo().GetPasajero(m_pBicho);
            TAsientoHabitaculo pAsiento = pPasajero?.pAsiento;
            if(pAsiento != null)
            {
                //comprobamos si tras la rotación acabamos estando frente a la posicion deseada, de ser así: ¡fin!
                m_aAcumuladorAngulo.SetSuma(m_aAcumuladorAngulo, m_aIncAngulo);
                TAngulo angAngulo = pAsiento.bEstaFuera ? pAsiento.angAnguloFuera : pAsiento.angAnguloEnHabitaculo;
                TAngulo angAnguloRelTorreta = pInfoVehiculo != null ? pInfoVehiculo.GetGestorGirosTorreta().GetAnguloRel() : TAngulo.c_ZeroAng;
                TAngulo angAnguloRelGiroAnt = m_aAcumuladorAngulo;
                m_EstadoEstaticoDinamico.Ang.SetSuma(pVehiculo.GetAngulo(), angAnguloRelTorreta);
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, angAngulo);
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_EstadoEstaticoDinamico.Ang, angAnguloRelGiroAnt);

                // The overshoot handling matches the face-position variant: the excess is removed
                // from the accumulator and the heading is set 0.01 degrees short of the target.
                if(m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang))//hemos rebasado el deseado
                    if(m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo())!=m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang) ||
                        m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) != m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang))
                    {
                        TAngulo angRebasado = TAngulo.c_ZeroAng;
                        angRebasado.SetResta(m_EstadoEstaticoDinamico.Ang, m_AngDeseado);
                        m_aAcumuladorAngulo.SetResta(m_aAcumuladorAngulo, angRebasado);
                        //para colocarse un poco alejado del ángulo es posible que tenga que actualizar el acumulador
                        if(m_aIncAngulo.EsPositivo())
                            m_EstadoEstaticoDinamico.Ang.SetResta(m_AngDeseado, TAngulo.MakeAnguloGrados(0.01f));//un poco menos para que nos dejemos de bucles por 1 grado
                        else
                            m_EstadoEstaticoDinamico.Ang.SetSuma(m_AngDeseado, TAngulo.MakeAnguloGrados(0.01f));//han sido rebasados
                    }
                // Completion needs the heading within 1 degree and, when there is vehicle info, a
                // stopped turret and vehicle.
                if(m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
                    if(pInfoVehiculo == null || (!pInfoVehiculo.GetGestorGirosTorreta().EstaGirando() && pVehiculo.GetMotor().GetVelAng().EsZero()))
                    {
                        SetEstadoSTIN_PUNTOALCANZADO();
                        DaOrdenPorCumplida();
                    }
                // While the turret or vehicle is still turning, the direction is re-chosen toward
                // the unchanged target and one more increment is added.
                if(pInfoVehiculo != null)
                    if(pInfoVehiculo.GetGestorGirosTorreta().EstaGirando() || !pVehiculo.GetMotor().GetVelAng().EsZero())//si la torreta sigue girando, actualizamos el ángulo
                    {
                        //se entiende que tenemos potencia para hacerlo en este sentido siempre, el tema del sentido ya es mirar lo que yo haría
                        if(m_EstadoEstaticoDinamico.Ang.SentidoPositivoMasCercano(m_AngDeseado))
                            m_aIncAngulo.CopyFrom(m_VelAngOrdenGira);
                        else
                            m_aIncAngulo.SetResta(TAngulo.c_ZeroAng, m_VelAngOrdenGira);
                        m_aAcumuladorAngulo.SetSuma(m_aAcumuladorAngulo, m_aIncAngulo);
                    }
                ConfirmaEstaticoDinamicoAngular();
            }
            else
                SetEstadoSTIN_FALLADO();
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    /// <summary>
    /// Enters the plain cabin-turn state. It only updates the state code.
    /// </summary>
    void SetEstadoSTIN_GIRANDO_EN_HAB()
    {
        ActualizaEstado(48);
    }
    /// <summary>
    /// Runs one tick of turning to face a ladder. Once aligned, it moves the creature to the
    /// ladder's start and branches into climbing up or climbing down.
    /// </summary>
    void SubRunSTIN_ENCARANDO_ESCALAR()
    {
        // pInfoEscala is null when there is no ladder creature. The code below treats null as a
        // ladder with no restrictions.
        TInfoEscala pInfoEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
        CalculaGiro();
        if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            // Nothing below happens until the heading is within 1 degree. Until then only the
            // angular confirm at the end runs.
            if(m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f)))
            {
                //miramos si estamos vallados, en ese caso no me muevo; aunque... si voy a subir y no estoy desplegado?
                if(m_bSubiendo || pInfoEscala == null || !pInfoEscala.EstaDesplegadaSobreValla())
                    PonEnPosicionInicioEscalada(m_bSubiendo);
                ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);//la nueva posición podría colar, luego nos movemos pero no actualizamos la posición
                DesactivaModoGiro();
                // Going up, the ladder must be usable if it exists; otherwise the state fails.
                if(m_bSubiendo)//subimos, el subir siempre funcionará, es el bajar el que no tiene porqué
                    if(pInfoEscala == null || pInfoEscala.PuedeSerUsada())
                        SetEstadoSTIN_INCORPORANDOSE_ESCALAR();
                    else
                        SetEstadoSTIN_FALLADO();
                else
                {
                    // Going down over a fence uses its own state and starts the specific
                    // pass-from-fence animation.
                    if(pInfoEscala == null || !pInfoEscala.EstaDesplegadaSobreValla())
                        SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR();
                    else
                    {
                        SetEstadoSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA();
                        ComienzaPasaPorVallaAEscala();//animación específica
                    }
                    // The descending count goes up on both descent paths.
                    if(pInfoEscala != null)
                        pInfoEscala.IncNumBichosBajando();//por si no hay nadie arriba y la de la valla es de una sola dirección
                }
            }
            ConfirmaEstaticoDinamicoAngular();
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    /// <summary>
    /// Enters the ladder-facing state with a turn animation toward m_AngDeseado.
    /// </summary>
    void SetEstadoSTIN_ENCARANDO_ESCALAR()
    {
        ActualizaEstado(49);
        SetAnimModoGiro(m_AngDeseado);
        m_bCorriendo = false;// no nos movemos por escalar corriendo, además en estas animaciones no existe el correr
    }
    /// <summary>
    /// Runs one tick of moving along a ladder. CalculaEscalada gives the next height, and the z
    /// tests against m_Destino, with a 2-unit margin, pick the transition at the top or bottom.
    /// </summary>
    void SubRunSTIN_ESCALANDO()
    {
        TInfoEscala pInfoEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
        CalculaEscalada();
        if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if(m_bSubiendo)
            {
                // The first branch handles a normal ascent. The else branch handles climbing
                // toward a fence.
                if(!m_bEscalandoHaciaValla)
                {
                    if(pInfoEscala != null && pInfoEscala.EstaDesplegadaDesdeVentana())
                    {//las ventanas ganan por goleada
                        // A window-deployed ladder takes priority over the other top-of-ladder
                        // cases. Within 2 units of the top, the creature stops, holds its climbing
                        // pose and hands over to entering the window.
                        if(m_EstadoEstaticoDinamico.Posicion.z > (m_Destino.z - 2.0f))
                        {
                            m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                            // A sheet uses the hooked climbing pose. Any other ladder uses the
                            // plain climbing pose.
                            if(pInfoEscala.EsSabana())
                                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                            else
                                m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
                            m_pVentana = pInfoEscala.pVentana;
                            SetEstadoSTIN_COLANDOSE_VENTANA_DESDE_ESCALA();
                            // The creature leaves the ascending count once it moves on to the
                            // window.
                            pInfoEscala.DecNumBichosSubiendo();
                        }
                    }
                    else
                    {    
                        if(m_EstadoEstaticoDinamico.Posicion.z > (m_Destino.z - 2.0f))
                        {
                            if(pInfoEscala != null && pInfoEscala.EstaDesplegadaSobreValla())
                            {
                                // The visual anchor is set at the ladder's high point, with a
                                // wider render radius, before the climb-onto-fence state starts.
                                TVector3 Pos = m_pBicho.m_DescPos.Posicion;
                                Pos.z = pInfoEscala.GetPuntoAlto().z;
                                m_pBicho.Anim_SetRadioVolRender(8.0f);
                                m_pBicho.Anim_FijarVisualDinamico_Ref(Pos);
                                SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_VALLA();
                            }
                            else
                            {
                                TVectorCyl PosRel = new TVectorCyl();
                                // The height gain stays 0 unless the ladder or balcony climb
                                // sequence supplies one.
                                PosRel.Altura = 0.0f;//por defecto no sube
                                if(m_pEscala != null)
                                    m_pBicho.Anim_GetPosRelGenSecuencia((uint)CBicho.CLAnimBicho.CLANIM_BICHO_TREPASCALA_GRANDGIR, ref PosRel);
                                else if(m_FlagsAnims.IsSet((uint)TFlagsAnims.FANIM_ES_TREPABALCON))
                                    m_pBicho.Anim_GetPosRelGenSecuencia((uint)CBicho.CLAnimBicho.CLANIM_BICHO_TREPABALCON, ref PosRel);
                                // The creature is set to walking first, as the existing comment
                                // notes, so that nothing gets triggered.
                                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);//para no triggelar nada
                                TVector3 vPosFisicaPrev = new TVector3();
                                vPosFisicaPrev.x = m_EstadoEstaticoDinamico.Posicion.x;
                                vPosFisicaPrev.y = m_EstadoEstaticoDinamico.Posicion.y;
                                // The visual anchor goes to the top height plus the animation's
                                // rise, where the climb ends.
                                vPosFisicaPrev.z = m_Destino.z + PosRel.Altura;
                                m_pBicho.Anim_FijarVisualDinamico_Ref(vPosFisicaPrev);
                                // The state is set before m_fVelZ is computed because the setter
                                // decides m_uTimerAnim. For example, a rise of 12 over a timer of
                                // 6 gives 2 per tick.
                                SetEstadoSTIN_ENCARAMANDOSE_ESCALAR();
                                m_fVelZ = PosRel.Altura / m_uTimerAnim;
                            }
                        }
                    }
                }
                else
                    if(m_EstadoEstaticoDinamico.Posicion.z > (m_Destino.z - 2.0f))
                    {
                        // Climbing toward a fence snaps to the top height, then recomputes the
                        // physical state at the ladder's high point. Ground height is used when
                        // the high point has a sector.
                        m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                        pInfoEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;//por si acaso
                        TDescriptorPosicion DescPos = new TDescriptorPosicion();
                        DescPos.Posicion = pInfoEscala.GetPuntoAlto();
                        DescPos.pSector = pInfoEscala.GetSectorAlto();
                        if(DescPos.pSector != null)
                            DescPos.Posicion.z = DescPos.pSector.GetAltura(DescPos.Posicion);
                        RecalculaEstadoFisicoPosicion(DescPos);
                        SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_VALLA();
                    }
                // Every ascent path confirms the linear state, including those that just changed
                // state.
                ConfirmaEstaticoDinamicoLineal();
            }
            else//bajamos
            {
                // Descending finishes within 2 units above the bottom. Sheet and submarine ladders
                // fail if they do not reach the ground.
                if(m_EstadoEstaticoDinamico.Posicion.z < (m_Destino.z + 2.0f))
                {
                    pInfoEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;//por si acaso
                    if(pInfoEscala != null && (pInfoEscala.EsSabana() || pInfoEscala.EsDeSubmarino() ))
                    {
                        if(!pInfoEscala.GetTocaSuelo())
                        {
                            SetEstadoSTIN_FALLADO();
                            return;
                        }
                    }
                    m_EstadoEstaticoDinamico.Posicion.z = m_Destino.z;
                    // In deep water the creature falls in instead of stepping off, and this path
                    // does not run the linear confirm here.
                    if(m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda())
                        CaeSobreAguaDesdeEscala(false);
                    else
                    {
                        SetEstadoSTIN_DESINCORPORANDOSE_ESCALAR();
                        ConfirmaEstaticoDinamicoLineal();
                    }
                }
                else
                    ConfirmaEstaticoDinamicoLineal();
            }
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    /// <summary>
    /// Enters the climbing state. It only updates the state code.
    /// </summary>
    void SetEstadoSTIN_ESCALANDO()
    {
        ActualizaEstado(50);
    }
    /// <summary>
    /// Climbs to a lookout height and stops there, holding on, instead of leaving the ladder. A
    /// missing ladder info fails at once.
    /// </summary>
    void SubRunSTIN_ESCALANDO_PARA_ASOMARSE()
    {
        TInfoEscala pInfoEscala = m_pEscala != null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
        CalculaEscalada();
        if(pInfoEscala != null && PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            if(m_EstadoEstaticoDinamico.Posicion.z > (m_Destino.z - 2.0f))
            {
                DaOrdenPorCumplida();
                m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
                if(pInfoEscala.EsSabana())
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO_GANCHO);
                else
                    m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_ESCALANDO);
                SetEstadoSTIN_ESCALANDO_DETENIDO();
                // The creature moves from the ascending count to the stopped count when it parks
                // on the ladder.
                pInfoEscala.DecNumBichosSubiendo();
                pInfoEscala.IncNumBichosParados();
                DaOrdenPorCumplida();
            }
            ConfirmaEstaticoDinamicoLineal();
        }
        else
            SetEstadoSTIN_FALLADO();
    }
    void SetEstadoSTIN_ESCALANDO_PARA_ASOMARSE()
    {
        ActualizaEstado(51);
    }
    /// <summary>
    /// A creature stopped on a ladder cannot be pushed aside internally.
    /// </summary>
    void SetEstadoSTIN_ESCALANDO_DETENIDO()
    {
        ActualizaEstado(52);
        m_bApartableInterno = false;
    }
    /// <summary>
    /// Counts down the climb-onto-top animation, raising z by m_fVelZ each tick. With a timer of 6,
    /// z rises on five ticks and the sixth calls AcabaDeEncaramarteEscalar.
    /// </summary>
    void SubRunSTIN_ENCARAMANDOSE_ESCALAR()
    {
        // At the midpoint tick, a ladder that leads to another scene switches state and returns
        // before the decrement.
        if(m_uTimerAnim == m_uTickMarcaTiempo)
        {
            if(m_pEscala != null && ((TInfoEscala)m_pEscala.GetInfoEspecial()).SubeAOtroEscenario())
            {
                SetEstadoSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();
                return;
            }
        }
        m_uTimerAnim--;
        if(m_uTimerAnim == 0)
            AcabaDeEncaramarteEscalar();
        else
        {
            m_EstadoEstaticoDinamico.Posicion.z += m_fVelZ;
            ConfirmaEstaticoDinamicoLineal();
        }
    }
    /// <summary>
    /// Starts the climb-onto-top animation and sets the midpoint tick used by
    /// SubRunSTIN_ENCARAMANDOSE_ESCALAR.
    /// </summary>
    void SetEstadoSTIN_ENCARAMANDOSE_ESCALAR()
    {
        ActualizaEstado(53);
        if(m_pEscala != null)
            PonSecuenciaLibre((uint)CBicho.CLAnimBicho.CLANIM_BICHO_TREPASCALA_GRANDGIR, -1);
        else if(m_FlagsAnims.IsSet((uint)TFlagsAnims.FANIM_ES_TREPABALCON))
            PonSecuenciaLibre((uint)CBicho.CLAnimBicho.CLANIM_BICHO_TREPABALCON, -1);
        else
            m_uTimerAnim = 1;//por si acaso, para que ni se planteé el salirse
        // The midpoint is half the timer, rounded down as an unsigned division, so 7 gives 3. A
        // timer of 1 uses 1, so the check still happens on the only tick.
        if(m_uTimerAnim == 1)//pr si acaso
            m_uTickMarcaTiempo = 1;
        else
            m_uTickMarcaTiempo = m_uTimerAnim / 2;
    }
}
