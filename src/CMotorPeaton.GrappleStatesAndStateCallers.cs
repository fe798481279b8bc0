public partial class CMotorPeaton : CMotor
{
    //-------------------------------------------------------------------------
    // IA: RETORNANDO_CON_CABLE_GARFIO
    void SubRunSTIN_RETORNANDO_CON_CABLE_GARFIO()
    {
        // Fixed step length for the return. It is also the scale applied to the unit direction
        // below, so each tick moves 3 units in XY.
        m_fVelDeseada = 3.0f;
        TVector3 VecResto = new TVector3();

        // Arrival test. When Dist2VectorXY between the current position and the grapple cable
        // position is below 4, the character counts as already there. It switches straight to
        // moving with the grapple cable, and no movement is computed this tick.
        if (GlobalMembers.Dist2VectorXY(m_pBicho.m_DescPos.Posicion, m_PosCableGarfio.Posicion) < 4.0f)
        {
            SetEstadoSTIN_MOVIENDOSE_CON_CABLE_GARFIO();
        }
        else
        {
            //-----------------------------------
            // Nos movemos hacia m_PosCableGarfio

            //
            // No mires si con la altura se encara bien. Se encarará cuando esté al ras suelo
            //
            m_EstadoEstaticoDinamico.Ang.SetFromVector(m_PosCableGarfio.Posicion.x - m_Destino.x, m_PosCableGarfio.Posicion.y - m_Destino.y);

            //
            // La velocidad se hace según la velocidad deseada por el BICHO
            //
            GlobalMembers.SubVector(ref VecResto, m_PosCableGarfio.Posicion, m_pBicho.m_DescPos.Posicion);
            // VecResto now points from the current position to the grapple cable position.
            // Normalizing it makes the step length independent of how far away the grapple is.
            GlobalMembers.NormalizeVector(ref VecResto);

            // HAY QUe MIRAR SI MIRANDO AHGORA EN ESA DIRECCION podemos encararnos y luego desplazarnoa para acertar al BICHO,
            // ahora lo miramos por el periodo que desplazamos la deseada. EN GENERAL ES MUUUCHO MEJOR!!! SE IRA GIRANDO
            // HACIA LA DIRECCION QUE NOS ACERQUE AL DESTINO
            m_EstadoEstaticoDinamico.Ang.SetFromVector(VecResto.x, VecResto.y);

            // Example: a unit direction of (0.6, 0.8) scaled by 3 gives a step of (1.8, 2.4),
            // which is added to the pending XY below.
            GlobalMembers.ScaleVector(ref VecResto, VecResto, m_fVelDeseada);

            // Only the pending state m_EstadoEstaticoDinamico moves here. The character's own
            // position changes only when a Confirma call later in this method commits it.
            m_EstadoEstaticoDinamico.Posicion.x = m_EstadoEstaticoDinamico.Posicion.x + VecResto.x;
            m_EstadoEstaticoDinamico.Posicion.y = m_EstadoEstaticoDinamico.Posicion.y + VecResto.y;

            //-----------------------------------
            // La altura la calcula el Poly
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.Posicion.z + 20.0f;
            // The sector is searched 20 units above the pending position, so a point lying on or
            // just under the floor still falls inside a sector. The real height is then read from
            // that sector.
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector().GetMapa().FindSector3D(m_EstadoEstaticoDinamico.Posicion);

            // With no sector at the stepped position, the final else branch gives up: the
            // character goes idle and the order is marked as done.
            if (m_EstadoEstaticoDinamico.pSector != null)
            {
                // La altura del sector de destino
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y);

                //-------------------------------------
                TVector3 TraceImpactPoint = new TVector3();
                TSector TraceImpactPointSector = null;
                // These receive the impact sector, point and wall from the movement trace below.
                // Only the trace's boolean result drives the decision here.
                TPared TraceImpactPointWall = null;

                // Start of the visibility ray, lifted by about 15 units in z.
                TVector3 CurrentPos = m_pBicho.m_DescPos.Posicion;
                CurrentPos.z += 15.000001f;

                TVector3 DestinoFinalUltima = m_PosCableGarfio.Posicion;
                // DestinoFinalUltima becomes a point 15 units from the grapple position toward the
                // raised start. The vector start minus grapple is normalized and added back scaled
                // by 15, so the visibility ray ends just short of the grapple point rather than on
                // it.
                GlobalMembers.SubVector(ref DestinoFinalUltima, CurrentPos, m_PosCableGarfio.Posicion);
                GlobalMembers.NormalizeVector(ref DestinoFinalUltima);
                GlobalMembers.AddScaledVector(ref DestinoFinalUltima, m_PosCableGarfio.Posicion, DestinoFinalUltima, 15.0f);

                // Both tests must pass. The first is a movement trace from the current position to
                // the grapple point that honors avoidable obstacles and m_pFCriterioSectorValido.
                // The second is a visibility trace from the raised start to the point just short
                // of the grapple, checked against the grapple's sector.
                if (
                    (m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(m_pBicho.m_DescPos.Posicion, m_PosCableGarfio.Posicion, m_pBicho.GetSector(),
                                                                                        10.0f, 10.0f, m_pFCriterioSectorValido, ref TraceImpactPointSector, ref TraceImpactPoint,
                    ref TraceImpactPointWall, null, null)) &&
                    (m_pBicho.GetSector().GetMapa().TraceLineVisible(CurrentPos, DestinoFinalUltima, m_PosCableGarfio.pSector))
                   )
                {
                    // Hay un camino hasta el final del destino

                    if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (!OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico)))
                    {
                        // Aún podemos realizar el movimiento
                        bool bRebasado;

                        // Same arrival threshold as at the top, now measured from the stepped
                        // position instead of the current one.
                        float dist2Garfio = GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_PosCableGarfio.Posicion);
                        // DestinoRebasado compares the stepped position, the grapple position and
                        // the current position. When it reports the target as passed, the step is
                        // discarded below.
                        bRebasado = DefsMotores.DestinoRebasado(m_EstadoEstaticoDinamico.Posicion, m_PosCableGarfio.Posicion, m_pBicho.m_DescPos.Posicion);

                        if ((dist2Garfio < 4.0f) || bRebasado)
                        {
                            if (bRebasado)
                            {
                                // On overshoot the pending position is reset to the current one.
                                // The confirmation below then leaves the character in place
                                // instead of beyond the grapple point.
                                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                            }

                            // The state changes here, but the confirmation below still runs for
                            // this tick's pending state.
                            SetEstadoSTIN_MOVIENDOSE_CON_CABLE_GARFIO();
                        }

                        // Commits the pending position, angle and sector computed above. It runs
                        // whether or not the state just switched.
                        ConfirmaEstaticoDinamicoLineal();
                    }
                    else
                    {
                        // Imposible realizar el movimiento
                        SetEstadoSTIN_SIN_HACER_NADA();
                        // Movement is blocked by map legality or by other characters, so the
                        // return ends as a completed order instead of waiting for the way to
                        // clear.
                        DaOrdenPorCumplida();
                    }
                }
                else
                {
                    // No hay un camino hasta el final del destino
                    SetEstadoSTIN_SIN_HACER_NADA();
                    // A failed movement or visibility trace ends the order the same way as a
                    // blocked step.
                    DaOrdenPorCumplida();
                }
            }
            else
            {
                // No hay sector valido en el destino
                SetEstadoSTIN_SIN_HACER_NADA();
                DaOrdenPorCumplida();
            }
        }
    }

    /// <summary>
    /// Entering the return state registers state 180, drops any free sequence, confirms the
    /// animation, sets activity type 18 and the backward grapple-cable advance mode, then confirms
    /// again.
    /// </summary>
    void SetEstadoSTIN_RETORNANDO_CON_CABLE_GARFIO()
    {
        ActualizaEstado(180);

        // The free sequence is removed and confirmed before the advance mode is set. The mode
        // change is therefore applied to an animation state that no longer carries that sequence.
        QuitaSecuenciaLibre();
        m_UsaAnim.Confirma();

        m_uTipoActividad = 18;

        m_UsaAnim.SetModoAvance(TModoAvance.MA_RETROCEDER_CABLE_GARFIO);

        m_UsaAnim.Confirma();
    }

    // IA: CAYENDO_TROPEZADO_CON_CABLE
    void SubRunSTIN_CAYENDO_TROPEZADO_CON_CABLE()
    {
        // Crawl countdown. Each tick lowers m_uTimerAnim by one, and the crawl continues while it
        // stays above zero. This state's entry method does not set the timer.
        m_uTimerAnim--;
        if (m_uTimerAnim > 0)
        {
            //
            // Arrastrándose
            //
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            // The pending state is reset to the character's current angle, position and sector, so
            // each tick starts from the last confirmed placement.
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();

            // Velocity is 1.5 units along the facing angle. For an angle of 0 this gives (1.5, 0),
            // so the estimated end lies 1.5 units straight ahead.
            m_VecVelocidad.x = m_EstadoEstaticoDinamico.Ang.Cos() * 1.5f;
            m_VecVelocidad.y = m_EstadoEstaticoDinamico.Ang.Sin() * 1.5f;

            TVector3 VecFinalPosicionEstimada = new TVector3();
            TSector pSectorFinalPosicionEstimada = null;

            VecFinalPosicionEstimada.x = m_EstadoEstaticoDinamico.Posicion.x + m_VecVelocidad.x;
            VecFinalPosicionEstimada.y = m_EstadoEstaticoDinamico.Posicion.y + m_VecVelocidad.y;

            // The estimated end is passed both as the target and as a by-reference result. After
            // the trace it holds the point the trace returned, and pSectorFinalPosicionEstimada
            // holds that point's sector.
            m_pBicho.GetSector().GetMapa().TraceLineMove(m_EstadoEstaticoDinamico.Posicion,
                                                        VecFinalPosicionEstimada,
                                                        m_EstadoEstaticoDinamico.pSector,
                                                        10.0f,
                                                        10.0f,
                                                        ref pSectorFinalPosicionEstimada,
                                                        ref VecFinalPosicionEstimada);

            //
            // Ahora calculamos la altura
            //
            VecFinalPosicionEstimada.z = pSectorFinalPosicionEstimada.GetAltura(VecFinalPosicionEstimada);

            // The height is taken from the resulting sector first; the static confirm then commits
            // that position and sector for the tick.
            ConfirmaEstadoEstaticoLineal(VecFinalPosicionEstimada, pSectorFinalPosicionEstimada);
        }
        else
        {
            // Timer exhausted: velocity is cleared so no leftover crawl speed remains, then the
            // character goes idle and the order is completed.
            GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
            SetEstadoSTIN_SIN_HACER_NADA();
            DaOrdenPorCumplida();
        }
    }

    /// <summary>
    /// Entering the trip-and-fall state registers state 181 and clears both the advance and the
    /// still animation modes. It then starts free sequence 701 with -1 as its second argument, so
    /// the fall plays as a free sequence rather than through a movement mode.
    /// </summary>
    void SetEstadoSTIN_CAYENDO_TROPEZADO_CON_CABLE()
    {
        ActualizaEstado(181);

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);

        PonSecuenciaLibre(701, -1);
    }

    // IA: APARTANDOSE_DE_PARED
    void SubRunSTIN_APARTANDOSE_DE_PARED()
    {
        TVector3 NPOrigen = new TVector3();
        TVector3 NPFinal = new TVector3();
        TVector3 TraceImpactPoint = new TVector3();
        TSector TraceImpactPointSector = null;
        TPared TraceImpactPointWall = null;

        //Aqui movenos al Bicho peatonialmente con el flag

        // Al apartarse de la pared partimos de su posición actual (antes era la del suelo y casi siempre no colaba) debido a las
        // mallas bicho.

        NPOrigen = m_pBicho.m_DescPos.Posicion;
        // Origin and end both start at the character's current position; only the end is then
        // pushed backwards.
        NPFinal = m_pBicho.m_DescPos.Posicion;

        TAngulo angOpuesto = new TAngulo();

        // The escape direction is the facing angle plus 180 degrees, so the trace runs straight
        // behind the character.
        angOpuesto.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_180_Ang);
        float sp, cp;

        angOpuesto.SinCos(out sp, out cp);
        // The end point lies MAX_VEL_Z_AL_SUMERGIRSE units behind the character along that
        // opposite angle.
        NPFinal.x += cp * MAX_VEL_Z_AL_SUMERGIRSE;
        NPFinal.y += sp * MAX_VEL_Z_AL_SUMERGIRSE;

        // A false result means the backward path hit something. The impact point and wall are then
        // used to measure progress and to pick the turn side.
        bool bTraceOK = m_pBicho.GetSector().GetMapa().TraceLineMove(NPOrigen, NPFinal, m_pBicho.GetSector(),
                                                                    10.0f, 10.0f, ref TraceImpactPointSector, ref TraceImpactPoint, ref TraceImpactPointWall);
        if (!bTraceOK)
        {
            // Si solo vamos a corregir el giro una vez no se despega adecuadamente cuando el personaje está
            // de cara a la pared o en esquinas (por ej. en la parte baja de los climbs con talud)
            // Hay que corregir tantas veces como sea necesario

            float fLambda = GlobalMembers.DistVector(NPOrigen, TraceImpactPoint) / GlobalMembers.DistVector(NPOrigen, NPFinal);

            // fLambda is the fraction of the backward path covered before the impact; a 10-unit
            // path blocked at 4 gives 0.4. A correction is made on the first blocked tick, or when
            // lambda grows (for example 0.4 then 0.6), meaning the last turn gained room. If
            // lambda does not grow, the else branch stops.
            if (!m_bCorrigioConPared || // Corrige al entrar en estado
                    (m_bCorrigioConPared && fLambda > m_fLambdaConPared) // Avanza y sigue colisionando con pared
               )
            {
                // Guarda esta lambda para el siguiente mov
                m_fLambdaConPared = fLambda;

                // Confirmamos si hay que reorientar para despegarse de la pared
                TAngulo YaMirados = new TAngulo();
                // Origin minus end points forward, so YaMirados is the character's facing
                // direction.
                YaMirados.SetFromVector(NPOrigen.x - NPFinal.x, NPOrigen.y - NPFinal.y);

                TAngulo AngDePared = new TAngulo();
                // The wall direction runs from the wall's initial coordinate to its final
                // coordinate.
                AngDePared.SetFromVector(TraceImpactPointWall.GetCoordFinal().x - TraceImpactPointWall.GetCoordInicial().x,
                                         TraceImpactPointWall.GetCoordFinal().y - TraceImpactPointWall.GetCoordInicial().y);

                TAngulo AngRestante = new TAngulo();

                // The angular distance between the wall and the facing direction picks the turn
                // side. Within [-90, 90) degrees the angle has 10 degrees subtracted; otherwise it
                // has 10 degrees added.
                AngRestante.CopyFrom(AngDePared.GetDistancia(YaMirados));

                if ((AngRestante.GetGrados() >= -90) && (AngRestante.GetGrados() < 90))
                {
                    m_EstadoEstaticoDinamico.Ang.SetResta(m_pBicho.GetAngulo(), TAngulo.c_10_Ang);
                }
                else
                {
                    m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_10_Ang);
                }

                m_bCorrigioConPared = true;
                // Only the angle is confirmed here. The character is rotated by 10 degrees per
                // corrected tick, never moved, until the backward path is clear or stops
                // improving.
                ConfirmaEstaticoDinamicoAngular();
            }
            else
            {
                // Movido en dos etapas: avanza,se corrige, vuelve a avanzar y colisiona sin corrección
                {
                    // There was no progress since the last correction, so the character gets the
                    // standing horizontal animation and returns to idle.
                    SetAnimModoHorizontalParado();

                    SetEstadoSTIN_SIN_HACER_NADA();
                }
            }
        }
        else // No pega con la pared. Ya no sirve de nada corregir
        {
            // Trace sin colisión con pared: podemos abandonar el bucle
            SetAnimModoHorizontalParado();
            // A clear backward path means the wall no longer blocks the way back, and the loop
            // ends the same way.
            SetEstadoSTIN_SIN_HACER_NADA();
        }
    }

    /// <summary>
    /// Entering the state registers state 182, clears the running flag and zeroes
    /// m_uTicksSinSerApartado.
    /// </summary>
    void SetEstadoSTIN_APARTANDOSE_DE_PARED()
    {
        ActualizaEstado(182);

        m_bCorriendo = false;
        m_uTicksSinSerApartado = 0;
    }

    // Transiciones SubRuns
    public static bool VolumenEnSectoresValidosNadando(TSector pSector)
    {
        // Sector predicates: each one requires EsTransitable and then allows or excludes terrain
        // types. Swimming accepts deep water, shore or underwater sectors.
        return pSector.EsTransitable() && (pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoOrilla() || pSector.EsTerrenoSubmarino());
    }

    public static bool VolumenEnSectoresValidosBuceando(TSector pSector)
    {
        // Diving applies exactly the same test as swimming.
        return pSector.EsTransitable() && (pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoOrilla() || pSector.EsTerrenoSubmarino());
    }

    public static bool VolumenEnSectoresValidosAndando(TSector pSector)
    {
        // Walking is the strictest test: besides deep water and underwater, it also rejects
        // crouch-only sectors and wire-fence sectors.
        return pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda() && !pSector.EsTerrenoSubmarino() && !pSector.EsSoloAgachado() && !pSector.EsAlambrada();
    }

    public static bool VolumenEnSectoresValidosAgachadoYPuedeArrastrarseAlambradas(TSector pSector)
    {
        // Only deep water and underwater are excluded here, so both crouch-only and wire-fence
        // sectors pass.
        return pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda() && !pSector.EsTerrenoSubmarino();
    }

    public static bool VolumenEnSectoresValidosPuedeArrastrarseAlambradas(TSector pSector)
    {
        // This variant accepts wire-fence sectors but rejects crouch-only ones, the reverse of
        // VolumenEnSectoresValidosAgachado.
        return pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda() && !pSector.EsTerrenoSubmarino() && !pSector.EsSoloAgachado();
    }

    // Es transitable pero no es tipo agua profunda ni submarino por lo tanto va a andar
    public static bool VolumenEnSectoresValidosAgachado(TSector pSector)
    {
        // Crouch-only sectors pass here, while wire-fence sectors are still rejected.
        return pSector.EsTransitable() && !pSector.EsTerrenoAguaProfunda() && !pSector.EsTerrenoSubmarino() && !pSector.EsAlambrada();
    }

    private static void SubRunCallerSTIN_MURIENDO(CMotorPeaton pMotorPeaton)
    {
        // Each of these static forwarders takes the motor as a parameter and calls the matching
        // SubRun instance method. Every state's routine therefore has one shared static signature
        // that works on any CMotorPeaton passed in.
        pMotorPeaton.SubRunSTIN_MURIENDO();
    }

    private static void SubRunCallerSTIN_MURIENDO_EN_FACHADA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_MURIENDO_EN_FACHADA();
    }

    private static void SubRunCallerSTIN_MURIENDO_EXPLOS_ATROPELLO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_MURIENDO_EXPLOS_ATROPELLO();
    }

    private static void SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_VOLANDO_POR_LOS_AIRES();
    }

    private static void SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1();
    }

    private static void SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2();
    }

    private static void SubRunCallerSTIN_MURIENDO_EN_AGUA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_MURIENDO_EN_AGUA();
    }

    private static void SubRunCallerSTIN_ESCALANDO_MURIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_MURIENDO();
    }

    private static void SubRunCallerSTIN_ESCALANDO_MURIENDO_CAYENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_MURIENDO_CAYENDO();
    }

    private static void SubRunCallerSTIN_ESCALANDO_MURIENDO_CAIDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_MURIENDO_CAIDO();
    }

    private static void SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_POSTE_MURIENDO();
    }

    private static void SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO();
    }

    private static void SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO_CAIDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_POSTE_MURIENDO_CAIDO();
    }

    private static void SubRunCallerSTIN_PASANDO_VALLA_MURIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_PASANDO_VALLA_MURIENDO();
    }

    private static void SubRunCallerSTIN_PASANDO_VALLA_MURIENDO_CAYENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_PASANDO_VALLA_MURIENDO_CAYENDO();
    }

    private static void SubRunCallerSTIN_PASANDO_VALLA_MURIENDO_CAIDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_PASANDO_VALLA_MURIENDO_CAIDO();
    }

    private static void SubRunCallerSTIN_COLGADO_CABLE_MURIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLGADO_CABLE_MURIENDO();
    }

    private static void SubRunCallerSTIN_COLGADO_CABLE_MURIENDO_CAYENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLGADO_CABLE_MURIENDO_CAYENDO();
    }

    private static void SubRunCallerSTIN_COLGADO_CABLE_MURIENDO_CAIDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLGADO_CABLE_MURIENDO_CAIDO();
    }

    private static void SubRunCallerSTIN_CAYENDO_MUERTO_POR_VENTANA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_CAYENDO_MUERTO_POR_VENTANA();
    }

    private static void SubRunCallerSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO();
    }

    private static void SubRunCallerSTIN_ESPALDANDO_ESQUINA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESPALDANDO_ESQUINA();
    }

    private static void SubRunCallerSTIN_APOSTANDOSE_ESQUINA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_APOSTANDOSE_ESQUINA();
    }

    private static void SubRunCallerSTIN_ASOMANDOSE_ESQUINA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ASOMANDOSE_ESQUINA();
    }

    private static void SubRunCallerSTIN_ANDANDO_DE_LADO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ANDANDO_DE_LADO();
    }

    private static void SubRunCallerSTIN_SUMERGIENDOSE_PARA_EMERGER(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SUMERGIENDOSE_PARA_EMERGER();
    }

    private static void SubRunCallerSTIN_KEYCONTROLLED_3DFREE(CMotorPeaton pMotorPeaton)
    {
        // Forwarding adds no checks of its own. A null argument would throw at the instance call,
        // so every caller must pass an existing motor.
        pMotorPeaton.SubRunSTIN_KEYCONTROLLED_3DFREE();
    }

    private static void SubRunCallerSTIN_GOTO3D(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTO3D();
    }

    private static void SubRunCallerSTIN_GOTOBUSCADOR3D(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOBUSCADOR3D();
    }

    private static void SubRunCallerSTIN_HUNDIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_HUNDIENDO();
    }

    private static void SubRunCallerSTIN_EMERGIENDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_EMERGIENDO();
    }

    private static void SubRunCallerSTIN_ENCARANDO_GOTOVEL(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_GOTOVEL();
    }

    private static void SubRunCallerSTIN_ENCARANDO_GOTOBUSCADOR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_GOTOBUSCADOR();
    }

    private static void SubRunCallerSTIN_GOTOVEL(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOVEL();
    }

    private static void SubRunCallerSTIN_GOTOBUSCADOR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOBUSCADOR();
    }

    private static void SubRunCallerSTIN_FRENANDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_FRENANDO();
    }

    private static void SubRunCallerSTIN_FRENANDO_FINGOTOVEL(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_FRENANDO_FINGOTOVEL();
    }

    private static void SubRunCallerSTIN_FRENANDO_FINGOTOVEL_NADANDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_FRENANDO_FINGOTOVEL_NADANDO();
    }

    private static void SubRunCallerSTIN_ENCARANDO_GOTOVEL_ESQUIV(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_GOTOVEL_ESQUIV();
    }

    private static void SubRunCallerSTIN_ENCARANDO_GOTOBUSC_ESQUIV(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_GOTOBUSC_ESQUIV();
    }

    private static void SubRunCallerSTIN_GOTOVEL_ESQUIV(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOVEL_ESQUIV();
    }

    private static void SubRunCallerSTIN_GOTOBUSC_ESQUIV(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOBUSC_ESQUIV();
    }

    private static void SubRunCallerSTIN_GIRANDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GIRANDO();
    }

    private static void SubRunCallerSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS();
    }

    private static void SubRunCallerSTIN_GIRANDO_EN_HAB(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GIRANDO_EN_HAB();
    }

    private static void SubRunCallerSTIN_ENCARANDO_ESCALAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_ESCALAR();
    }

    private static void SubRunCallerSTIN_ESCALANDO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO();
    }

    private static void SubRunCallerSTIN_ESCALANDO_PARA_ASOMARSE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_PARA_ASOMARSE();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE_ESCALAR();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE_ESCALAR_VALLA();
    }

    private static void SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESENCARAMANDOSE_ESCALAR();
    }

    private static void SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA();
    }

    private static void SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO();
    }

    private static void SubRunCallerSTIN_INCORPORANDOSE_ESCALAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_INCORPORANDOSE_ESCALAR();
    }

    private static void SubRunCallerSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();
    }

    private static void SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESINCORPORANDOSE_ESCALAR();
    }

    private static void SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO();
    }

    private static void SubRunCallerSTIN_ENCARANDO_ACCESO_ESCALA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_ACCESO_ESCALA();
    }

    private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_ESCALA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_ESCALA();
    }

    private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2();
    }

    private static void SubRunCallerSTIN_ENCARANDO_ESCALAR_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_ESCALAR_GANCHO();
    }

    private static void SubRunCallerSTIN_INCORPORANDOSE_ESCALAR_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_INCORPORANDOSE_ESCALAR_GANCHO();
    }

    private static void SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO();
    }

    private static void SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA();
    }

    private static void SubRunCallerSTIN_ESCALANDO_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_GANCHO();
    }

    private static void SubRunCallerSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE();
    }

    private static void SubRunCallerSTIN_SALTANDO_VENTANA_PRE_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_PRE_GANCHO();
    }

    private static void SubRunCallerSTIN_SALTANDO_VENTANA_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_GANCHO();
    }

    private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_GANCHO();
    }

    private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE_ESCALAR_GANCHO();
    }

    private static void SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO();
    }

    private static void SubRunCallerSTIN_ENCARANDO_POSTE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_POSTE();
    }

    private static void SubRunCallerSTIN_COGIENDO_POSTE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COGIENDO_POSTE();
    }

    private static void SubRunCallerSTIN_COGIENDO_POSTE_PARA_TREPAR(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COGIENDO_POSTE_PARA_TREPAR();
    }

    private static void SubRunCallerSTIN_SOLTANDO_POSTE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SOLTANDO_POSTE();
    }

    private static void SubRunCallerSTIN_TREPANDO_POSTE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_POSTE();
    }

    private static void SubRunCallerSTIN_TREPANDO_POSTE_APOSTADO(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_POSTE_APOSTADO();
    }

    private static void SubRunCallerSTIN_ENCARANDO_ENCARAMARSE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_ENCARAMARSE();
    }

    private static void SubRunCallerSTIN_ENCARAMANDOSE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARAMANDOSE();
    }

    private static void SubRunCallerSTIN_ENCARANDO_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_VALLA();
    }

    private static void SubRunCallerSTIN_SALTANDO_VALLA(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SALTANDO_VALLA();
    }

    private static void SubRunCallerSTIN_SALTANDO_TRAMPOLIN_F1(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SALTANDO_TRAMPOLIN_F1();
    }

    private static void SubRunCallerSTIN_ENCARANDO_TREPAR_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_TREPAR_CABLE();
    }

    private static void SubRunCallerSTIN_TREPANDO_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_TREPANDO_CABLE();
    }

    private static void SubRunCallerSTIN_SALTANDO_DE_POSTE_A_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_SALTANDO_DE_POSTE_A_CABLE();
    }

    private static void SubRunCallerSTIN_ENCARANDO_PASAR_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_ENCARANDO_PASAR_CABLE();
    }

    private static void SubRunCallerSTIN_COLGANDOSE_DE_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_COLGANDOSE_DE_CABLE();
    }

    private static void SubRunCallerSTIN_PASANDO_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_PASANDO_CABLE();
    }

    private static void SubRunCallerSTIN_GOTOPOS_CABLE(CMotorPeaton pMotorPeaton)
    {
        pMotorPeaton.SubRunSTIN_GOTOPOS_CABLE();
    }

    private static void SubRunCallerSTIN_GIRANDO_EN_CABLE(CMotorPeaton pMotorPeaton)
    {
        // Like every forwarder here it returns nothing, so any state change happens inside the
        // SubRun through its SetEstado calls.
        pMotorPeaton.SubRunSTIN_GIRANDO_EN_CABLE();
    }
}
