/*
 * Gathers the dodging and reset logic of a pedestrian motor. CalculaPosEsquivBichoEnParedARebasar
 * turns a predicted clash with another creature near the wall being passed into an escape point on
 * that wall. The two SiguienteSubDestino methods refresh the vehicle and pedestrian dodge
 * searches, and the Vacia methods empty their queues. CalculaDireccionSiguienteOrden classifies
 * the turn at the current destination as left, right or straight. BorraVars and its helpers put
 * the motor's fields back to their starting values, and LiberaVars drops the queued
 * subdestinations. The torsion methods load per-segment limits for a MORSA or COCODRILO skeleton
 * from a CMsb and run the per-tick update for the type that was loaded.
 */
using Unity.Mathematics;

public partial class CMotorPeaton : CMotor
{

    //=================================================
    private bool CalculaPosEsquivBichoEnParedARebasar(CBicho pOtroBicho, ref TVector3 PosEscape)
    {
        // Stays false unless one of the intersection cases below produces an escape point.
        // PosEscape is written only on a true return, so on false the caller's value is left
        // untouched.
        bool bEncontrada = false;

        // The cast assumes this creature's collision volume is a cylinder. Its radius is this
        // creature's half of the clearance used below.
        CVolColisionCilindro pVolTestigo =
            (CVolColisionCilindro)(m_pBicho.GetVolColision());

        // Clearance is measured against the original destination, not the creature's current
        // position. Its z also becomes the height of any escape point.
        TVector3 vTestigo = m_DestinoOriginal;

        TVector3 vFestigo;

        vFestigo = pOtroBicho.m_DescPos.Posicion;

        // 12 is the default clearance for a creature without a pedestrian motor. A pedestrian
        // instead contributes its own collision-zone radius (12 after BorraVars), and
        // CalculaPosZonaChoque moves vFestigo to its collision-zone centre.
        float fRadioExtra = 12.0f;
        if (pOtroBicho.GetMotor() != null &&
            pOtroBicho.GetMotor().GetTipoMotor() == CMotor.TIPO_MOTOR_PEATON)
        {
            fRadioExtra = ((CMotorPeaton)(pOtroBicho.GetMotor()))
                .GetRadioZonaChoque();

            CalculaPosZonaChoque(pOtroBicho, ref vFestigo);
        }

        // This is a horizontal-only test: a clash exists when the 2D distance from the original
        // destination to the other zone centre is under the sum of radii. Example: an own radius
        // of 8 plus an extra of 12 gives a threshold of 20. A centre 15 away counts as a clash,
        // and one 25 away skips straight to the false return.
        if (GlobalMembers.ModVector(new TVector2(vFestigo.x - vTestigo.x, vFestigo.y - vTestigo.y)) < pVolTestigo.GetRadio() + fRadioExtra)
        {
            //Hay colision
            TVector3[] vPuntos = new TVector3[2];
            float[] adistancia = new float[2];
            // This large sentinel keeps an unwritten slot from reading as a point inside the wall.
            // adistancia[1] starts at the C# default of 0, which the strict (0,1) checks below
            // also reject.
            adistancia[0] = 100000000.0f;
            TVector2 vCoordIni, vVec;
            vCoordIni = new TVector2();
            vVec = new TVector2();
            // The wall is held as a start point plus a direction vector, so a parameter t maps to
            // vCoordIni + t*vVec, and t in [0,1] covers the segment.
            GlobalMembers.SetVector(ref vCoordIni, m_pParedARebasar.GetCoordInicial().x, m_pParedARebasar.GetCoordInicial().y);
            GlobalMembers.SetVector(ref vVec, m_pParedARebasar.GetCoordFinal().x - vCoordIni.x, m_pParedARebasar.GetCoordFinal().y - vCoordIni.y);

            int iSol = -1;

            // The circle is widened by 15% over the clash test so that escape points land just
            // outside the clearance; with the threshold of 20 above, the intersection radius is
            // 23. The returned count selects the case, and adistancia receives the segment
            // parameters of the crossings.
            uint uNum = CVolColision.CalcIntersecciones2DSegmentoConCilindro(vFestigo, (pVolTestigo.GetRadio() + fRadioExtra) * 1.15f,
                                                                               vCoordIni, vVec, adistancia);

            switch (uNum)
            {
                case 3://Hay uno que está fuera del segmento y otro que está dentro
                    // Case 3 ignores the parameters and uses the points 5% and 95% along the wall.
                    // It keeps the one farther from the other creature's zone centre.
                    GlobalMembers.SetVector(ref vPuntos[0], vVec.x * 0.05f + vCoordIni.x, vVec.y * 0.05f + vCoordIni.y, vTestigo.z);
                    GlobalMembers.SetVector(ref vPuntos[1], vVec.x * 0.95f + vCoordIni.x, vVec.y * 0.95f + vCoordIni.y, vTestigo.z);
                    {
                        float moduloD0 = GlobalMembers.Mod2Vector(new TVector2(vPuntos[0].x - vFestigo.x, vPuntos[0].y - vFestigo.y));
                        float moduloD1 = GlobalMembers.Mod2Vector(new TVector2(vPuntos[1].x - vFestigo.x, vPuntos[1].y - vFestigo.y));
                        PosEscape = moduloD0 > moduloD1 ? vPuntos[0] : vPuntos[1];
                    }
                    bEncontrada = true;
                    break;

                // Only a crossing whose parameter lies strictly between 0 and 1 is usable. If both
                // qualify, slot 1 wins because it is checked last. If neither does, the method
                // returns false without touching PosEscape.
                case 1:
                    //tocando la pared en un extremo
                    if (adistancia[0] > 0.0f && adistancia[0] < 1.0f)
                    {
                        iSol = 0;
                    }

                    if (adistancia[1] > 0.0f && adistancia[1] < 1.0f)
                    {
                        iSol = 1;
                    }

                    if (iSol == -1)
                    {
                        return bEncontrada;
                    }

                    // The escape point is the usable crossing itself, placed at the original
                    // destination's height.
                    GlobalMembers.SetVector(ref vPuntos[0], vVec.x * adistancia[iSol] + vCoordIni.x, vVec.y * adistancia[iSol] + vCoordIni.y, vTestigo.z);

                    PosEscape = vPuntos[0];
                    bEncontrada = true;
                    break;

                case 2:
                    {
                        TVector3 vDestinoAux;
                        vDestinoAux = new TVector3();
                        // The reference point is the next destination when one is queued,
                        // otherwise the original destination. The crossing with the larger
                        // Mod2Vector value from it is kept. Example: t=0.2 and t=0.8 on a wall
                        // from (0,0) to (100,0) give (20,0) and (80,0). With the reference at
                        // (90,0), the values are 4900 and 100, so (20,0) is chosen.
                        if (m_bHayDestinoSiguiente)
                        {
                            vDestinoAux = m_DestinoSiguiente;
                        }
                        else
                        {
                            vDestinoAux = vTestigo;
                        }

                        // Both crossings are turned into wall points at the original destination's
                        // height before the comparison.
                        GlobalMembers.SetVector(ref vPuntos[0], vVec.x * adistancia[0] + vCoordIni.x, vVec.y * adistancia[0] + vCoordIni.y, vTestigo.z);
                        GlobalMembers.SetVector(ref vPuntos[1], vVec.x * adistancia[1] + vCoordIni.x, vVec.y * adistancia[1] + vCoordIni.y, vTestigo.z);

                        float moduloD0 = GlobalMembers.Mod2Vector(new TVector2(vPuntos[0].x - vDestinoAux.x, vPuntos[0].y - vDestinoAux.y));
                        float moduloD1 = GlobalMembers.Mod2Vector(new TVector2(vPuntos[1].x - vDestinoAux.x, vPuntos[1].y - vDestinoAux.y));
                        PosEscape = moduloD0 > moduloD1 ? vPuntos[0] : vPuntos[1];
                        bEncontrada = true;
                        break;
                    }

            }
        }

        // Reached on a miss, for any count other than 1, 2 or 3, and after each case that found a
        // point.
        return bEncontrada;
    }
    //=================================================
    private void VaciaSubDestinosEsquivarVehiculos()
    {
        // Dequeues one entry at a time until the queue is empty; an already empty queue is left as
        // it is.
        while (m_SubDestinosEsquivarVehiculos.Cuenta() > 0)
            m_SubDestinosEsquivarVehiculos.SacaPrimero();
    }
    //=================================================
    private bool SiguienteSubDestinoEsquivarVehiculos()
    {
        // Seeds the search origin lazily from the creature's current sector and position whenever
        // the stored sector is null. Later calls reuse the stored state instead of the live
        // position.
        if (m_EstadoEstaticoDinamico.pSector == null)
        {
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        }

        // The result is whatever FindVehiculoEsquivableMasCercano reports for that stored origin.
        return FindVehiculoEsquivableMasCercano(m_EstadoEstaticoDinamico.pSector,
                                                 m_EstadoEstaticoDinamico.Posicion);
    }
    //===========================================
    private void VaciaSubDestinosEsquivarPeatones()
    {
        // Same draining loop as the vehicle queue, applied to the pedestrian dodge queue.
        while (m_SubDestinosEsquivarPeatones.Cuenta() > 0)
            m_SubDestinosEsquivarPeatones.SacaPrimero();
    }
    //=================================================
    private bool SiguienteSubDestinoEsquivarPeatones(TSector pSector, TVector3 vPosicion)
    {
        // Starts true, so with pedestrian dodging disabled globally or for this motor the caller
        // sees success and nothing is searched.
        bool bEncontrado = true;


        if (Globals.g_pParametrosGlobales.GetEsquivarPeatones() && m_bDeboEsquivarPeatones)
        {
            // This is a throttle: the nearest-pedestrian search runs only on the call where this
            // countdown reaches zero or below.
            m_iContEsquivPeatones--;
            if (m_iContEsquivPeatones <= 0)
            {
                // The front subdestination is dropped only while another stays behind it, so this
                // step never empties the queue.
                if (m_SubDestinosEsquivarPeatones.Cuenta() > 1)
                {
                    m_SubDestinosEsquivarPeatones.SacaPrimero();
                }

                {
                    // With no sector there is nothing to search, which counts as not found.
                    if (pSector == null)
                    {
                        bEncontrado = false;
                    }
                    else
                    {
                        bEncontrado = FindBichoEsquivableMasCercano(pSector, vPosicion);
                    }

                    // After a hit the next search waits four calls; after a miss the counter is 1,
                    // so the very next call searches again. Example: found on call n, the counter
                    // goes 3, 2, 1, 0 and the search repeats on call n+4.
                    m_iContEsquivPeatones = bEncontrado ? 4 : 1;
                }
            }

            // Runs on every enabled call, not only after a search, so the pedestrian held in
            // m_pBichoAEsquivar keeps being marked as dodged. The private setter is reachable
            // because the target motor is also a CMotorPeaton.
            if (m_pBichoAEsquivar != null &&
                m_pBichoAEsquivar.GetMotor() != null &&
                m_pBichoAEsquivar.GetMotor().GetTipoMotor() == CMotor.TIPO_MOTOR_PEATON)
            {
                ((CMotorPeaton)(m_pBichoAEsquivar.GetMotor())).SetEstoySiendoEsquivado(true);
            }


        }



        // On calls that searched, this is the search result; other enabled calls return true.
        return bEncontrado;
    }
    //==================================================
    private void SetEstoySiendoEsquivado(bool bEstoySiendoEsquivado)
    {
        // Set by another motor's SiguienteSubDestinoEsquivarPeatones when that motor picks this
        // creature to dodge; BorraVars resets it to false.
        m_bEstoySiendoEsquivado = bEstoySiendoEsquivado;
    }
    //==================================================
    private bool GetEstoySiendoEsquivado()
    {
        return m_bEstoySiendoEsquivado;
    }
    //==================================================
    public bool EstaEnHabitaculo()
    {
        return m_bEnHabitaculo;
    }
    //=================================================
    private CMotorPeaton.TFinGotoBusc CalculaDireccionSiguienteOrden(TVector3 pSiguientePunto)
    {
        // Straight is the result unless the turn exceeds the 15 degree threshold below.
        CMotorPeaton.TFinGotoBusc enmTipoConsecuencia = CMotorPeaton.TFinGotoBusc.FINGOTOBUSC_RECTO;
        TVector2 vVecDest;
        vVecDest = new TVector2();
        // (-dy, dx) is the direction from the creature to m_Destino rotated a quarter turn. Its
        // dot product with the next leg therefore measures sideways deviation rather than forward
        // progress.
        vVecDest.x = -(m_Destino.y - m_pBicho.m_DescPos.Posicion.y);
        vVecDest.y = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
        TVector2 vVecPalante;
        vVecPalante = new TVector2();
        // The next leg runs from the current destination to the point that follows it.
        vVecPalante.x = pSiguientePunto.x - m_Destino.x;
        vVecPalante.y = pSiguientePunto.y - m_Destino.y;
        float sindAngulo = float.MaxValue;

        // Dividing by both lengths turns the dot product into the sine of the angle between the
        // current heading and the next leg. If either vector has zero length the quotient is NaN,
        // every comparison below is false, and the result stays straight.
        sindAngulo = GlobalMembers.DotProdVector(vVecDest, vVecPalante)
            / (GlobalMembers.ModVector(vVecDest) * GlobalMembers.ModVector(vVecPalante));

        // Example: with the creature at (0,0) and the destination at (10,0), a next point of
        // (10,10) gives a sine of 1, above sin 15° (about 0.259), so the result is IZQ. A next
        // point of (20,1) gives about 0.0995, so the result is RECTO. A negative sine beyond the
        // threshold gives DER.
        if (math.abs(sindAngulo) > math.sin(Base.RadDeGrados(15.0f)))
        {
            if (sindAngulo > 0.0f)
            {
                enmTipoConsecuencia = CMotorPeaton.TFinGotoBusc.FINGOTOBUSC_IZQ;
            }
            else
            {
                enmTipoConsecuencia = CMotorPeaton.TFinGotoBusc.FINGOTOBUSC_DER;
            }
        }

        return enmTipoConsecuencia;
    }
    //=================================================
    private void BorraVars()
    {
        // Most fields go to zero, false or null. The exceptions are 10 for climb and drop, true
        // for m_bApartable, m_bPuedesBucear, m_bEncararEscalas and m_bDeboEsquivarPeatones, -1 for
        // m_iTramoARebasar, uint.MaxValue for m_uSecExplosionUsada and 2 for m_fVelEscalada.
        m_fMaxSubida = 10f;
        m_fMaxBajada = 10f;

        m_ucAccionesRecientes = 0;
        m_ucTimeAutotransferReciente = 0;
        m_pSectorAutotransfer = null;

        m_fRadioVolRender = 0f;

        m_uEstado = 0;
        m_uEstadoPausa = 0;

        m_bComienzaAgachado = false;
        m_bSubidaAutomatica = false;

        m_bCorrigioConPared = false;

        m_pEscala = null;
        m_pGancho = null;

        m_pVentana = null;

        m_PosCableGarfio.DP_NULL();

        m_pPoste = null;
        m_pBichoQueNoDeboEmpujar = null;
        m_pBichoImpideMoverme = null;
        m_pBichoQueMeAtropella = null;

        m_pPuerta = null;
        m_pCable = null;
        m_pPared = null;
        m_pParedARebasar = null;
        m_pSectorDondeCaigo = null;
        m_pParedSaltoAcantilado = null;

        m_iTramoARebasar = -1;

        m_bAgachado = false;

        m_bSubiendo = false;

        m_bInercias = false;

        m_bApartable = true;
        m_bApartableInterno = true;
        m_bApartableInternoPrePausa = false;

        m_uMaxSecExplosion = 0;
        m_uSecExplosionUsada = uint.MaxValue;

        m_uVariacionAndar = 0;

        m_bTieneSecuenciasSigiloso = false;
        m_bTieneNuevasSecuenciasNadar = false;
        m_bTieneSecuenciaNadarLento = false;
        m_bTieneSecuenciasInclinarseCorriendo = false;

        m_bDerribandoPuerta = false;
        m_bGirandoConAnim = false;
        m_bLanzadaSALTO_BARANDA_T4 = false;
        m_bEnganchateACable = false;
        m_bPosteColocado = false;
        m_bApostadoEnPoste = false;
        GlobalMembers.SetVector(ref m_vPosTreparPoste, 0f, 0f, 0f);
        GlobalMembers.SetVector(ref m_vPosPoste, 0f, 0f, 0f);
        m_bEscalandoHaciaValla = false;
        m_uTicksSinSerApartado = 0;

        m_uNumColisionesPeatones = 0;
        m_uNumColisionesMasPrioritarias = 0;
        m_uFuncValidezSectores = 0;
        m_uSecSalirEsquina = 0;
        m_uSecEsconderseEsquina = 0;
        m_uSecAsomadoEsquina = 0;
        m_uSecEscondidoEsquina = 0;

        m_fAlturaEnPie = 0f;
        m_fTopEscalada = 0f;
        m_fZAntigua = 0f;
        m_bEnHabitaculo = false;
        m_bPuedesBucear = true;
        m_bCorriendo = false;


        m_bPrimerNodoDeRuta = false;

        m_bPegadoParedHaciaIzquierda = false;

        m_bEstabaAgachado = false;

        m_bHaTerminadoDePalmar = false;

        m_bPalmando = false;

        m_bOrdenActualFallara = false;

        m_bImpulsadoForzosamente = false;
        m_bImpulsadoForzosamenteAnterior = false;

        m_bDeLadoDerecho = false;



        m_bPreGirandoGotoBuscador = false;

        m_bGotoVelAcercandose = false;

        m_bAnimFrenando = false;

        m_bPrimerTickTrasGiroComienzo = false;

        m_bMovimientoFluido = false;

        m_bApostadoEsquinaIzquierda = false;

        GlobalMembers.SetVector(ref m_PasoPrecalculado, 0f, 0f);
        m_PasoAngularPrecalculado.SetZero();

        GlobalMembers.SetVector(ref m_PosFijaEsquina, 0f, 0f, 0f);

        m_bRunGiradoTeclas = false;
        m_bRunAceleradoTeclas = false;
        m_bAnteriorRunAceleradoTeclas = false;
        m_bZMovidaTeclas = false;
        m_bTeclaTurbo = false;
        m_fVelTeclasNormal = 0f;
        m_fVelTeclasTurbo = 0f;

        m_bControlableTeclas = false;
        m_bIniciativaMovimientoTeclasTurbo = false;

        m_bMuertoBajoAgua = false;
        m_bMuertoAguaPuedeHundirse = false;
        m_fMuertoVelCorriente = 0f;

        m_uTimerAnim = 0;
        m_fFrameAct = 0;

        m_uSecLibreGen = 0;
        m_uSecLibreGen2 = 0;
        m_uTickMarcaTiempo = 0;
        m_uTickMarcaTiempoExtra = 0;
        m_uNumTicksParabola = 0;
        m_uCntr = 0;

        m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_ANDANDO;
        m_uVariacionLlevandoAlgo = VariacionLlevandoAlgo.LLEVANDO_ALGO_CON_CADAVER;

        m_bSaltoVallaDesdeDerecha = false;

        m_fZBaseSalto = 0f;
        m_fAlturaARebasarSalto = 0f;
        m_fAParabola = 0f;
        m_fBParabola = 0f;

        m_bPasoPorVentanaACanalon = false;

        m_bPasoPorVentanaAEscala = false;
        m_bPasoPorVentanaAGancho = false;

        m_bSaltoVentanaImpulsadoLargo = false;
        GlobalMembers.SetVector(ref m_vPosSaltandoVentanaImpulsado, 0f, 0f, 0f);
        m_fVelSaltandoImpulsadoPrimerTick = 0f;

        m_bPasaCableReverse = false;



        m_bSumergirse = false;

        m_bOrdenPreviaSumergirse = false;

        GlobalMembers.SetVector(ref m_vRetrocesoSaltoAcantilado, 0f, 0f, 0f);
        GlobalMembers.SetVector(ref m_vPosRefSaltoAcantilado, 0f, 0f, 0f);

        m_iEscenarioAntesDeSumergirse = 0;

        m_bCaeDeCabeza = false;

        GlobalMembers.SetVector(ref m_VecVelTrasImpulsoForzoso, 0f, 0f);

        m_uTimerAnimTrasImpulsoForzoso = 0;

        m_uTimerFrenando = 0;

        m_enmTipoAnimalTorsionable = TTipoAnimalTorsionable.TAT_NINGUNO;

        // memset here is the local helper, which clears the whole array whatever count is passed.
        // The 4 does not limit it, and these arrays are indexed up to 6 by the torsion loaders.
        memset(m_afDestTorsionMorsa, 0, 4);
        memset(m_afCurrTorsionMorsa, 0, 4);
        memset(m_afAceleracionTorsionMorsa, 0, 4);
        memset(m_afMaxTorsionMorsa, 0, 4);
        memset(m_afMaxVelAngTorsionMorsa, 0, 4);

        memset(m_afDestTorsionCocodrilo, 0, 4);
        memset(m_afCurrTorsionCocodrilo, 0, 4);
        memset(m_afAceleracionTorsionCocodrilo, 0, 4);
        memset(m_afMaxTorsionCocodrilo, 0, 4);
        memset(m_afMaxVelAngTorsionCocodrilo, 0, 4);

        m_TipoFinGotoBuscador = CMotorPeaton.TFinGotoBusc.FINGOTOBUSC_RECTO;

        m_fInclinacionCorriendo = 0f;
        m_fInclinacionCorriendoDeseada = 0f;




        m_uTipoActividad = 19;

        m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_NINGUNO;
        m_Modo3DFreeMotor = CMotorPeaton.Modo3DFreeMotor.MODO_3DFREE_MOTOR_NINGUNO;
        m_ModoIninterrumpibleMotor
            = CMotorPeaton.ModoIninterrumpibleMotor.MODO_ININTERRUMPIBLE_MOTOR_NINGUNO;
        m_ModoEstaticoMotor = CMotorPeaton.ModoEstaticoMotor.MODO_ESTATICO_MOTOR_NINGUNO;

        m_DescPosFinalOrden.DP_NULL();

        // Clears the shared static/dynamic search state that SiguienteSubDestinoEsquivarVehiculos
        // reads and seeds.
        BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);


        m_AngDeseado.SetZero();
        m_AngDeseadoFinAnim.SetZero();

        m_VelAngMax.SetZero();
        // The desired angular velocity starts at 15 degrees, while the maximum, current and
        // acceleration values start at zero.
        m_VelAngDeseada.Set(TAngulo.MakeAnguloGrados(15.0f));

        m_VelAngActual.SetZero();
        m_AcelAngMax.SetZero();

        m_VelAngOrdenGira.SetZero();
        m_aIncAngulo.SetZero();
        m_aAcumuladorAngulo.SetZero();

        m_v3PosFinal = TVector3.Zero;

        GlobalMembers.SetVector(ref m_Destino, 0f, 0f, 0f);

        m_fZFinDesencaramandose = 0f;


        GlobalMembers.SetVector(ref m_DestinoOriginal, 0f, 0f, 0f);
        GlobalMembers.SetVector(ref m_DestinoSiguiente, 0f, 0f, 0f);

        m_iContEsquivPeatones = 0;

        m_bHayDestinoSiguiente = false;


        GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
        m_fVelZ = 0f;
        m_fVelMax = 0f;
        m_fVelDeseada = 0f;
        m_fAcelMax = 0f;

        m_fZInicioCaida = 0f;
        m_uNumImpulsos = 0;

        m_fInterpol3DZIni = 0f;
        m_fInterpol3DDistMax = 0f;
        m_AcelAng3DFree.SetZero();

        m_fPitchInclinacionHumano = 0f;

        GlobalMembers.SetVector(ref m_Impulso, 0f, 0f);

        m_bResbalandoHundirse = false;

        m_bDestinoDelantePared = false;
        GlobalMembers.SetVector(ref m_PosPegadoPared, 0f, 0f, 0f);
        GlobalMembers.SetVector(ref m_VecPared, 0f, 0f);
        GlobalMembers.SetVector(ref m_VecNormalPared, 0f, 0f);
        m_bParedRebasada = false;
        m_bActualizarRecienEmergido = false;

        m_PosCaidaSafe.DP_NULL();

        m_pSectorFijoEsquina = null;

        m_pSectorCaida = null;
        m_vPosicionCaida = TVector3.Zero;

        m_bUsandoAnimacion = false;

        m_bEncararEscalas = true;

        m_fVelEscalada = 2.0f;

        m_pSectorFinalEmerger = null;
        m_v3PosFinalEmerger = TVector3.Zero;

        m_bTransferirAlEmerger = false;

        m_iTimerSonido = TIEMPO_ENTRE_SONIDOS_BUCEO;

        // This is the same 100000000 sentinel that the wall-intersection code uses for an unset
        // parameter.
        m_fLambdaConPared = 100000000.0f;

        m_pLineaPuntos = null;

        m_UltimoEsquivableEsquivado.Init();
        m_bUltimoEsquivableClockwise = true;
        m_iUltimoEsquivableEdgeIni = 0;
        m_iUltimoEsquivableEdgeEnd = 0;
        m_vUltimoEsquivablePosicion = TVector3.Zero;

        m_bEstoySiendoEsquivado = false;

        // Matches the 12 that CalculaPosEsquivBichoEnParedARebasar uses for creatures without a
        // pedestrian motor, so a pedestrian with the default collision zone gives the same
        // clearance.
        m_fRadioZonaChoque = 12.0f;
        m_fOffsetZonaChoque = 0.0f;

        m_pBichoEnColisionEnZonaChoque = null;
        m_pBichoAIgnorar = null;
        m_pBichoAEsquivar = null;

        m_pVentanaVolando = null;

        m_bHayDestinoSiguiente = false;
        // This later assignment is the one that holds. The countdown starts at 4, so the first
        // pedestrian search happens on the fourth enabled call to
        // SiguienteSubDestinoEsquivarPeatones.
        m_iContEsquivPeatones = 4;

        m_bResbalandoHundirse = false;

        // The helpers run after the inline resets and clear some of the same fields again, such as
        // m_pCable and m_pVentana. The values they write agree with the ones above.
        BorraVars_Fachadas();

        // Cables
        BorraVars_Cables();

        // Ventanas
        BorraVars_Ventanas();

        // This per-motor switch is checked together with the global parameter in
        // SiguienteSubDestinoEsquivarPeatones, and it starts enabled.
        m_bDeboEsquivarPeatones = true;

        m_bMoviendoConControlPad = false;
        m_AnguloControlPad = TAngulo.c_ZeroAng;
        m_bPrimerGiroControlPad = false;

        m_bPrimerTickEnTransfer = false;
    }
    //=================================================
    private void BorraVars_Fachadas()
    {
        // The previous render-volume radius starts at RADIO_CHARCO_PEATON_DEFECTO, while
        // m_fRadioVolRender itself is zeroed in BorraVars.
        m_fOldRadioVolRender = RADIO_CHARCO_PEATON_DEFECTO;

        GlobalMembers.SetVector(ref m_DestinoParcialFachada, 0f, 0f, 0f);
        GlobalMembers.SetVector(ref m_DestinoFinalEnLaOtraFachada, 0f, 0f, 0f);
        m_aIncAnguloRefCambioFachada = TAngulo.c_ZeroAng;
        m_aIncAnguloBichoCambioFachada = TAngulo.c_ZeroAng;
        m_v3EjeGiroCambioFachada = TVector3.Zero;
        // Clears facade-traversal state: the facade references, the accumulated angles, the start
        // pose of a facade change and the pending facade orders.
        m_pFachada = null;

        m_v3VecAvanceHorizontal = TVector3.Zero;
        m_pFachadaDestino = null;
        m_enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
        m_pElementoEnTejado = null;
        m_bOrdenSobrepasarFachadaPorArriba = false;
        m_bOrdenCambioDeFachada = false;
        m_bOrdenBajadDeFachada = false;

        m_aAnguloAcumuladoPosRefCambioFachada = TAngulo.c_ZeroAng;
        m_aAnguloAcumuladoPosBichoCambioFachada = TAngulo.c_ZeroAng;

        m_v3PosInicialCambioFachada = TVector3.Zero;
        m_aAngInicialCambioFachada = TAngulo.c_ZeroAng;
        m_pSectorInicialCambioFachada = null;
        m_uLongSecCambioFachada = 0;

        m_uNumFaseAnimSaltarDesdeFachada = 0;
        m_uNumFaseAnimMorirEnFachada = 0;

        m_bLanzadaSecFachadaSaltoT3 = false;
        m_bLanzadaSecCaerseHeridoDesdeFachadaT3 = false;

        m_bPonerAnimacionCambioFachada = false;



        m_bMovimientoRealInvertivo = false;
        m_bMoviendoConControlPadFachada_Vertical = false;
        m_bMoviendoConControlPadFachada_Avance = false;
        m_bUltimoMovimientoVertical = false;
        m_bUltimoMovimientoHorizontal = false;
        m_bUltimoMovimientoAvance = false;

        m_bPosicionAjustadaSalirFachadaArriba = false;
    }



    //=================================================
    private void BorraVars_Cables()
    {
        // Clears cable and pole attachment state as a group.
        m_pCable = null;
        m_bPosteColocado = false;
        m_bPasaCableReverse = false;
        m_bApostadoEnPoste = false;
        m_vPosTreparPoste = TVector3.Zero;
        m_vPosPoste = TVector3.Zero;
    }
    //=================================================
    private void BorraVars_Ventanas()
    {
        // Clears the window-passage flags and the window reference as a group.
        m_bPasoPorVentanaACanalon = false;
        m_bPasoPorVentanaAEscala = false;
        m_pVentana = null;
    }
    //=================================================
    private void BorraVars_ControlPad()
    {

    }
    //=================================================
    private void LiberaVars()
    {
        // Empties both dodge queues and drops the point-line reference; unlike BorraVars, it
        // leaves every other field as it is.
        VaciaSubDestinosEsquivarVehiculos();
        VaciaSubDestinosEsquivarPeatones();

        m_pLineaPuntos = null;
    }
    //=================================================


    private void memset(float[] anArray, int ignored, int ignored2)
    {
        // Both int arguments are ignored, and every element is set to 0 whatever the array's
        // length.
        for (int i = 0; i < anArray.Length; i++)
        {
            anArray[i] = 0.0f;
        }
    }
    //=================================================
    private int InitInfoAnimacionEsqueletosAnimalesTorsionables(CMsb pMsb)
    {
        // 1 means failure and is returned when pMsb is null or its TIPO key is missing or names
        // neither MORSA nor COCODRILO. 0 means success.
        int iError = 1;

        if (pMsb != null)
        {
            // An absent key gives the empty string, which matches neither name.
            string strTipoAnimal = pMsb.FindKeyedStr("TIPO", "");

            if (Base.EqualString(strTipoAnimal, "MORSA"))
            {
                // The type is recorded before its parameters are read. With an unrecognized TIPO
                // the field keeps its previous value (TAT_NINGUNO after BorraVars), so
                // Run_TorsionAnimal then does nothing.
                m_enmTipoAnimalTorsionable = TTipoAnimalTorsionable.TAT_MORSA;
                iError = 0;
            }
            else if (Base.EqualString(strTipoAnimal, "COCODRILO"))
            {
                m_enmTipoAnimalTorsionable = TTipoAnimalTorsionable.TAT_COCODRILO;
                iError = 0;
            }

            if (0 == iError)
            {
                // The loader's result becomes this method's result, and both loaders return 0.
                switch (m_enmTipoAnimalTorsionable)
                {
                    case TTipoAnimalTorsionable.TAT_MORSA:
                        iError = InitInfoAnimacionEsqueletosAnimalesTorsionables_Morsa(pMsb);
                        break;

                    case TTipoAnimalTorsionable.TAT_COCODRILO:
                        iError = InitInfoAnimacionEsqueletosAnimalesTorsionables_Cocodrilo(pMsb);
                        break;

                    default:
                        iError = 1;
                        break;
                }
            }
        }

        return iError;
    }
    //=================================================
    private int InitInfoAnimacionEsqueletosAnimalesTorsionables_Morsa(CMsb pMsb)
    {
        // Segment slots are 0 from the RAIZ keys, 1 from PECHO, 2 from CUELLO and 3 to 6 from
        // COLA1 to COLA4, so the arrays need at least seven entries. Each slot gets an
        // acceleration, a maximum torsion and a maximum angular velocity, read in degrees and
        // stored in radians; a missing key gives 0. Example: MAX_TORSION_CUELLO 30 becomes about
        // 0.5236 in slot 2.
        m_afAceleracionTorsionMorsa[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_RAIZ", 0.0f));
        m_afMaxTorsionMorsa[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_RAIZ", 0.0f));
        m_afMaxVelAngTorsionMorsa[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_RAIZ", 0.0f));

        m_afAceleracionTorsionMorsa[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_CUELLO", 0.0f));
        m_afMaxTorsionMorsa[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_CUELLO", 0.0f));
        m_afMaxVelAngTorsionMorsa[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_CUELLO", 0.0f));

        m_afAceleracionTorsionMorsa[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_PECHO", 0.0f));
        m_afMaxTorsionMorsa[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_PECHO", 0.0f));
        m_afMaxVelAngTorsionMorsa[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_PECHO", 0.0f));

        m_afAceleracionTorsionMorsa[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA1", 0.0f));
        m_afMaxTorsionMorsa[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA1", 0.0f));
        m_afMaxVelAngTorsionMorsa[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA1", 0.0f));

        m_afAceleracionTorsionMorsa[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA2", 0.0f));
        m_afMaxTorsionMorsa[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA2", 0.0f));
        m_afMaxVelAngTorsionMorsa[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA2", 0.0f));

        m_afAceleracionTorsionMorsa[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA3", 0.0f));
        m_afMaxTorsionMorsa[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA3", 0.0f));
        m_afMaxVelAngTorsionMorsa[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA3", 0.0f));

        m_afAceleracionTorsionMorsa[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA4", 0.0f));
        m_afMaxTorsionMorsa[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA4", 0.0f));
        m_afMaxVelAngTorsionMorsa[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA4", 0.0f));

        // Reports success whether or not any key was present.
        return 0;
    }
    //=================================================
    private int InitInfoAnimacionEsqueletosAnimalesTorsionables_Cocodrilo(CMsb pMsb)
    {
        // Uses the same keys and slot layout as the MORSA loader but writes into the separate
        // Cocodrilo arrays, so each animal type keeps its own limits.
        m_afAceleracionTorsionCocodrilo[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_RAIZ", 0.0f));
        m_afMaxTorsionCocodrilo[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_RAIZ", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[0] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_RAIZ", 0.0f));

        m_afAceleracionTorsionCocodrilo[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_CUELLO", 0.0f));
        m_afMaxTorsionCocodrilo[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_CUELLO", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[2] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_CUELLO", 0.0f));

        m_afAceleracionTorsionCocodrilo[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_PECHO", 0.0f));
        m_afMaxTorsionCocodrilo[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_PECHO", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[1] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_PECHO", 0.0f));

        m_afAceleracionTorsionCocodrilo[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA1", 0.0f));
        m_afMaxTorsionCocodrilo[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA1", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[3] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA1", 0.0f));

        m_afAceleracionTorsionCocodrilo[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA2", 0.0f));
        m_afMaxTorsionCocodrilo[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA2", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[4] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA2", 0.0f));

        m_afAceleracionTorsionCocodrilo[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA3", 0.0f));
        m_afMaxTorsionCocodrilo[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA3", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[5] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA3", 0.0f));

        m_afAceleracionTorsionCocodrilo[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("ACEL_TORSION_COLA4", 0.0f));
        m_afMaxTorsionCocodrilo[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_TORSION_COLA4", 0.0f));
        m_afMaxVelAngTorsionCocodrilo[6] = Base.DEG_2_RAD(pMsb.FindKeyedFloat("MAX_VEL_ANG_TORSION_COLA4", 0.0f));

        // Reports success whether or not any key was present.
        return 0;
    }
    //=================================================
    private void Run_TorsionAnimal()
    {
        // Dispatches on the type set by InitInfoAnimacionEsqueletosAnimalesTorsionables.
        // TAT_NINGUNO and any other value make no call.
        switch (m_enmTipoAnimalTorsionable)
        {
            case TTipoAnimalTorsionable.TAT_MORSA:
                Run_TorsionAnimal_Morsa();
                break;
            case TTipoAnimalTorsionable.TAT_COCODRILO:
                Run_TorsionAnimal_Cocodrilo();
                break;
            case TTipoAnimalTorsionable.TAT_NINGUNO:
            default:
                break;
        }
    }
}
