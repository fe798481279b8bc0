/*
 * Moves a creature along an ordered list of fixed points ("scales"), which may belong to different
 * scenarios, instead of walking freely. Init reads the speed, acceleration and points from a CMsb
 * block, places the creature on the starting point and leaves the motor idle. PostInit then loads
 * that point's animation, render-volume factor and z-bias. GotoPuntoNum picks a target index, and
 * each Run computes a proposed state in m_EstadoEstaticoDinamico. Run then confirms that state or
 * cancels it, stepping one point at a time and transferring the creature between scenario maps
 * where a point is marked as an exchange. Impulses collected between frames are applied to the
 * step and cleared at the end of every Run.
 */
using System;

public class CMotorPuntos : CMotor
{
    /// <summary>
    /// Internal states, stored in m_uEstado as uint. SetEstado maps each one to motor flags and to
    /// the public state.
    /// </summary>
    public enum TEstadoInterno
    {
        STIN_SIN_HACER_NADA,

        STIN_MUERTO,

        STIN_YENDO_A_ESCALA,

        STIN_SOLO_SIENDO_IMPULSADO,

        STIN_PUNTOALCANZADO,

        STIN_PAUSADO,

        STIN_FALLADO
    }


    public const float VELOCIDAD_MAX_DEFECTO = 7.0f;

    public const float ACELERACION_MAX_DEFECTO = 0.1f;

    /// <summary>
    /// Used squared in the distance tests (2 * 2 = 4), because Dist2Vector is compared directly
    /// without a square root.
    /// </summary>
    public const float UMBRAL_CERCANIA_GOTO = 2.0f;

    /// <summary>
    /// Blend factor passed to LerpVector when m_bInercias is set, mixing the new step velocity with
    /// the last confirmed one.
    /// </summary>
    public const float FACTOR_INERCIA = 0.7f;

    /// <summary>
    /// Current TEstadoInterno as uint; always written through SetEstado except when Serialise
    /// restores it.
    /// </summary>
    private uint m_uEstado;
    private bool m_bFalloPorChoqueConBicho;

    /// <summary>
    /// Proposed state for the current frame. CalculaDesplazamiento fills it, and Confirma/Anula
    /// decide whether it reaches the creature.
    /// </summary>
    private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();

    /// <summary>
    /// Copy of the previous frame's proposed state, taken at the start of each active Run.
    /// </summary>
    private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Animation file name currently loaded; compared against each point's szABI_Asociado so the
    /// animation is reloaded only when it changes.
    /// </summary>
    private string m_sABI_Asociado_actual;
    private TVector2 m_VecVelocidad;
    /// <summary>
    /// Current point index as a float. In the m_paPuntos layout GotoPuntoNum shifts it by 0.5 while
    /// travelling, so a value such as 2.5 means "between points 2 and 3".
    /// </summary>
    private float m_fEscalaActual;
    private float m_fVelMax;
    private float m_fVelDeseada;
    private float m_fAcelMax;
    /// <summary>
    /// Vertical per-frame step, kept apart from the 2D VecVel and added to z when the new position
    /// is built.
    /// </summary>
    private float m_fVelZ;
    private int m_iZBias_Actual;
    private bool m_bInercias;
    /// <summary>
    /// Sum of impulses received since the last Run; LimpiaImpulsos zeroes it together with
    /// m_uNumImpulsos.
    /// </summary>
    private TVector2 m_Impulso;
    private uint m_uNumImpulsos;
    private TVector2 m_AntiguoImpulso;
    /// <summary>
    /// Final target index chosen by GotoPuntoNum; m_iSubEscalaDestino is the next intermediate
    /// point and m_iEscalaOrigen the index where the trip started.
    /// </summary>
    private int m_iEscalaDestino;
    private int m_iSubEscalaDestino;
    private int m_iEscalaOrigen;
    /// <summary>
    /// Render-volume factor of the point whose animation is loaded; kept so a later change can be
    /// applied as a ratio.
    /// </summary>
    private float m_fFactorVolumenRender;
    /// <summary>
    /// Points read from PUNTOS_INTERESCENARIO, in file order; indices into this set are the scale
    /// numbers used everywhere else.
    /// </summary>
    private CDynamicSet<TEscalaInterescenario> m_PuntosEscenario = new CDynamicSet<TEscalaInterescenario>();
    private CDynamicSetIterator<TEscalaInterescenario> m_TEscalaInterescenario_Set_Iter = new CDynamicSetIterator<TEscalaInterescenario>();
    private int m_iNumPuntos;
    private int m_iEscenario;
    private TVector3[] m_paPuntos;
    private TTipoEscalas m_TipoEscalas;


    public CMotorPuntos()
    {

    }


    /// <summary>
    /// Resets everything, runs the base Init, then reads VELMAX/ACEL and the points, and positions
    /// the creature. Returns 0 on success and 1 on any failure: unknown ESC scenario, missing or
    /// empty PUNTOS_INTERESCENARIO, or a null point entry. A block that has a PUNTOS key also
    /// returns 1, since only the PUNTOS_INTERESCENARIO branch fills the points.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {

        // End and BorraVars run before base Init so a re-initialised motor starts from empty
        // points and default fields.
        this.End();
        this.BorraVars();
        int iRet = base.Init(pMsb, pBicho);
        if (iRet == 0)
        {
            CMsb pMsbVelMax;
            CMsb pMsbAceleracion;
            // Missing keys fall back to the class defaults, e.g. no VELMAX gives 7.0.
            pMsbVelMax = pMsb.FindKey("VELMAX");
            if (pMsbVelMax != null)
            {
                m_fVelMax = pMsbVelMax.GetFloat();
            }
            else
            {
                m_fVelMax = VELOCIDAD_MAX_DEFECTO;
            }
            pMsbAceleracion = pMsb.FindKey("ACEL");
            if (pMsbAceleracion != null)
            {
                m_fAcelMax = pMsbAceleracion.GetFloat();
            }
            else
            {
                m_fAcelMax = ACELERACION_MAX_DEFECTO;
            }
            m_PuntosEscenario.Init(1);
            string pszEscenario;
            pszEscenario = pMsb.FindKeyedStr("ESC", "Unknown");
            // GetIdEscenarioMundoVisualByName gives a negative id for an unknown name, which turns
            // into iRet = 1 and stops the rest of the setup.
            m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);
            iRet = m_iEscenario >= 0 ? 0 : 1;
            if (iRet == 0)
            {
                CMsb pMsbPuntosEscenario;
                pMsbPuntosEscenario = pMsb.FindKey("PUNTOS");
                if (pMsbPuntosEscenario == null)
                {
                    pMsbPuntosEscenario = pMsb.FindKey("PUNTOS_INTERESCENARIO");
                    if ((pMsbPuntosEscenario != null) && (pMsbPuntosEscenario.GetNumIndexed() > 0))
                    {
                        m_TipoEscalas = TTipoEscalas.TE_INTERESCENARIO;
                        int iNumEscalas;
                        iNumEscalas = pMsbPuntosEscenario.GetNumIndexed();
                        m_fEscalaActual = 0.0f;
                        // Starts at -1 so the first point never counts as a change of scenario.
                        int iEscenarioAnt = -1;
                        for (int i = 0; (i < iNumEscalas) && (iRet == 0); ++i)
                        {
                            CMsb pMsbPunto;
                            pMsbPunto = pMsbPuntosEscenario.GetByIndex(i);
                            TVector3 vPos;
                            vPos = new TVector3();
                            TVector3 vAcceso;
                            vAcceso = new TVector3();
                            TAngulo AngAcceso;
                            AngAcceso = new TAngulo();
                            bool bEsDePaso;
                            bool bExisteEscenario;
                            bool bVisibleHastaElSiguienteHaciaArriba;
                            int iZBias;
                            int iEscenario = -1;

                            if (pMsbPunto != null)
                            {
                                pMsbPunto.FindKeyedVector3("XYZ", ref vPos);
                                pszEscenario = pMsbPunto.FindKeyedStr("ESC", "Unknown");
                                iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);
                                // True when this point lies in a different scenario from the
                                // previous one, e.g. scenarios A, A, B make point 2 a scenario
                                // change.
                                bExisteEscenario = (iEscenarioAnt != -1) && (iEscenario != iEscenarioAnt);
                                // Points default to pass-through; only a non-pass-through point
                                // reads its access angle and access position, otherwise both stay
                                // at their new default values.
                                bEsDePaso = pMsbPunto.FindKeyedBool("ES_DE_PASO", true);
                                if (!bEsDePaso)
                                {
                                    AngAcceso.SetGrados(pMsbPunto.FindKeyedFloat("ANGULO_ACCESO", 0.0f));
                                    pMsbPunto.FindKeyedVector3("XYZ_ACCESO", ref vAcceso);
                                }
                                bVisibleHastaElSiguienteHaciaArriba = pMsbPunto.FindKeyedBool("VISIBLE_HASTA_SIGUIENTE_NODO_ASCENDENTE", true);
                                string pszABI;
                                pszABI = pMsbPunto.FindKeyedStr("ABI", "Unknown");
                                bVisibleHastaElSiguienteHaciaArriba = pMsbPunto.FindKeyedBool("VISIBLE_HASTA_SIGUIENTE_NODO_ASCENDENTE", true);
                                iZBias = pMsbPunto.FindKeyedInt("ZBIAS", 0);
                                float fFactorRender;
                                fFactorRender = pMsbPunto.FindKeyedFloat("FACTOR_VOL", 1.0f);
                                float fAngulo;
                                fAngulo = pMsbPunto.FindKeyedFloat("ANG", 0.0f);
                                TAngulo Ang = TAngulo.MakeAnguloGrados(fAngulo);
                                InsertaEscalaInterescenario(vPos, Ang, iEscenario, vAcceso, AngAcceso,
                                                bEsDePaso, bExisteEscenario, bVisibleHastaElSiguienteHaciaArriba, pszABI, iZBias, fFactorRender);
                                // Marks the previous point as an exchange too, so both ends of a
                                // scenario change are flagged; with A, A, B, points 1 and 2 get
                                // bIntercambio.
                                if (bExisteEscenario)
                                {
                                    m_PuntosEscenario.GetElem(i - 1).bIntercambio = true;
                                }
                                iEscenarioAnt = iEscenario;
                            }
                            else
                            {
                                iRet = 1;
                            }
                        }

                    }
                    else
                    {
                        iRet = 1;
                    }

                }
                else
                {
                    iRet = 1;
                }

                if (iRet == 0)
                {
                    int iEscenarioInicial;


                    TSector pSector;
                    CMsb pMsbPuntoInocial;
                    // PUNTOINICIAL selects the starting index; without it the creature starts on
                    // point 0 in the block's own ESC scenario.
                    pMsbPuntoInocial = pMsb.FindKey("PUNTOINICIAL");
                    if (pMsbPuntoInocial != null)
                    {
                        int n;
                        n = pMsbPuntoInocial.GetInt();
                        TEscalaInterescenario pEsc;
                        pEsc = m_PuntosEscenario.GetElem(n);
                        iEscenarioInicial = pEsc.iEscenario;
                        m_fEscalaActual = (float)n;
                        if (((m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO) && (m_fEscalaActual >= m_PuntosEscenario.Cuenta()))
                            || (m_TipoEscalas == 0 && m_fEscalaActual >= m_iNumPuntos))
                        {
                            m_fEscalaActual = m_iNumPuntos - 1;
                        }

                    }
                    else
                    {
                        m_fEscalaActual = 0.0f;
                        iEscenarioInicial = m_iEscenario;
                    }

                    TEscalaInterescenario pPunto;
                    pPunto = m_PuntosEscenario.GetElem((int)m_fEscalaActual);
                    // Visibility follows the starting point's
                    // VISIBLE_HASTA_SIGUIENTE_NODO_ASCENDENTE flag.
                    m_pBicho.SetPintable(((pPunto != null) && (pPunto.bVisibleDeAQuiParaArriba)));

                    CMapa pMapa;
                    // The starting sector is looked up in the map of the starting point's
                    // scenario, not necessarily the block's ESC scenario.
                    pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEscenarioInicial);
                    if (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO)
                    {
                        TEscalaInterescenario pEsc;
                        pEsc = m_PuntosEscenario.GetElem((int)m_fEscalaActual);

                        pSector = pMapa.FindSector3D(pEsc.v3Punto);
                        m_pBicho.SetPos(pEsc.v3Punto);
                        m_pBicho.SetAngulo(pEsc.Angulo);
                        m_pBicho.SetSector(pSector);
                    }
                    else
                    {
                        pSector = pMapa.FindSector3D(m_paPuntos[(int)m_fEscalaActual]);
                        m_pBicho.SetPos(m_paPuntos[(int)m_fEscalaActual]);
                        m_pBicho.SetSector(pSector);
                    }


                    // The motor starts idle with no inertia; SetEstado also zeroes all velocities.
                    m_fVelDeseada = 0.0f;
                    m_bInercias = false;
                    m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);

                    SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
                    m_uTipoMotor = 6u;
                    m_pFCriterioSectorValido = new FN_SECTOR_CRITERIA(CondicionesValidezSectoresPuntos);
                }
            }

        }
        else
        {
            // Base Init failed, so local data is released and the base is ended as well.
            LiberaVars();
            base.End();
        }
        return iRet;
    }


    /// <summary>
    /// Only releases when IsOk, so calling End on a motor that never initialised does nothing.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {

            LiberaVars();
            base.End();
        }
    }


    /// <summary>
    /// Per-frame step. An inactive motor with pending impulses switches to the impulse state first.
    /// When active, the previous state is saved, a new one is computed and then confirmed or
    /// cancelled. Impulses are always cleared before base Run, so each impulse affects a single
    /// frame.
    /// </summary>
    public override void Run()
    {
        if (!EstaActivo() &&
            (m_uNumImpulsos > 0))
        {
            SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);
        }
        if (EstaActivo())
        {
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            CalculaNuevoEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
            // Resets the per-frame visit marks before OtrosBichosImpidenMoverme checks the other
            // creatures.
            CMotor.ResetVisitaMotores();
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico)
                && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
            {
                ConfirmaEstaticoDinamico();
            }
            else
            {
                AnulaEstaticoDinamico();
            }

        }
        LimpiaImpulsos();
        base.Run();
    }


    /// <summary>
    /// Stores a desired speed clamped to ±m_fVelMax; ignored once dead. Example: with VELMAX 7,
    /// SetVel(-9) stores -7 and SetVel(8) stores 7.
    /// </summary>
    public override void SetVel(float fVel)
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            if (Math.Abs(fVel) <= m_fVelMax)
            {
                m_fVelDeseada = fVel;
            }
            else
            {
                if (fVel >= 0.0f)
                {
                    m_fVelDeseada = m_fVelMax;
                }
                else
                {
                    m_fVelDeseada = -m_fVelMax;
                }
            }
        }
    }


    /// <summary>
    /// Starts a trip to point iEsc. An out-of-range index fails the motor. The current index
    /// completes at once, and a call made while already travelling is ignored. Example: at point 3
    /// going to 1, the sub-target is 2; in the m_paPuntos layout the current value becomes 2.5.
    /// </summary>
    public override void GotoPuntoNum(int iEsc)
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            if (iEsc >= 0 &&
                ((m_TipoEscalas == 0 && iEsc < m_iNumPuntos)
                || (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO && iEsc < m_PuntosEscenario.Cuenta())))
            {
                // Float comparison; in the m_paPuntos layout a half value like 2.5 never equals an
                // int target.
                if (iEsc != m_fEscalaActual)
                {
                    // A trip in progress keeps its target; the new request is dropped without
                    // changing the public state.
                    if (m_uEstado == (uint)TEstadoInterno.STIN_YENDO_A_ESCALA)
                    {
                        return;
                    }
                    m_iEscalaOrigen = (int)m_fEscalaActual;
                    m_iEscalaDestino = iEsc;
                    if ((float)m_iEscalaDestino < m_fEscalaActual)
                    {
                        m_iSubEscalaDestino = (int)Math.Floor((double)m_fEscalaActual) - 1;
                        if (m_TipoEscalas != TTipoEscalas.TE_INTERESCENARIO)
                        {
                            m_fEscalaActual -= 0.5f;
                        }
                    }
                    else
                    {
                        m_iSubEscalaDestino = (int)(Math.Floor((double)m_fEscalaActual)) + 1;
                        if (m_TipoEscalas != TTipoEscalas.TE_INTERESCENARIO)
                        {
                            m_fEscalaActual += 0.5f;
                        }
                    }
                    SetEstado(TEstadoInterno.STIN_YENDO_A_ESCALA);
                    return;
                }
                else
                {
                    SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
                    SetEstadoPublico(TEstado.ST_CUMPLIDO);
                    return;
                }
            }
            else
            {
                SetEstado(TEstadoInterno.STIN_FALLADO);
            }

        }

    }


    /// <summary>
    /// Stops any trip: idle zeroes the velocities and the order is reported as fulfilled.
    /// </summary>
    public override void Para()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }


    /// <summary>
    /// Sets flag 2 and enters the dead state. From then on SetVel, GotoPuntoNum, Para and Muerete
    /// do nothing.
    /// </summary>
    public override void Muerete()
    {
        if (m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            ActivaFlags(2u);
            SetEstado(TEstadoInterno.STIN_MUERTO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
        }
    }


    /// <summary>
    /// Magnitude of the last confirmed horizontal velocity.
    /// </summary>
    public override float GetVel()
    {
        return GlobalMembers.ModVector(m_VecVelocidad);
    }


    public override TVector2 GetVecVel()
    {
        return m_VecVelocidad;
    }


    /// <summary>
    /// Desired speed projected on the creature's facing. Example: angle 90° and desired speed 7
    /// give about (0, 7).
    /// </summary>
    public override TVector2 GetVecVelDeseada()
    {
        float fVel;
        fVel = GetVelDeseada();
        TVector2 vRet;
        float fSin, fCos;

        m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
        vRet = new TVector2(fVel * fCos, fVel * fSin);
        return vRet;
    }


    public override float GetVelDeseada()
    {
        return m_fVelDeseada;
    }


    public override float GetVelMax()
    {
        return m_fVelMax;
    }


    public override float GetAcel()
    {
        return m_fAcelMax;
    }


    /// <summary>
    /// True only in STIN_YENDO_A_ESCALA and STIN_SOLO_SIENDO_IMPULSADO, the two states not listed
    /// below.
    /// </summary>
    public override bool TengoIniciativaMovimiento()
    {
        bool bRet;
        bRet = true;

        switch (m_uEstado)
        {
            case (uint)TEstadoInterno.STIN_SIN_HACER_NADA:
            case (uint)TEstadoInterno.STIN_MUERTO:
            case (uint)TEstadoInterno.STIN_PUNTOALCANZADO:
            case (uint)TEstadoInterno.STIN_PAUSADO:
            case (uint)TEstadoInterno.STIN_FALLADO:
                bRet = false;
                break;
            default:
                break;
        }
        return bRet;
    }


    public override float GetPuntoNum()
    {
        return m_fEscalaActual;
    }


    public override uint GetNumEscalas()
    {
        return (uint)m_PuntosEscenario.Cuenta();
    }


    /// <summary>
    /// Returns null for an index at or past the point count.
    /// </summary>
    public TEscalaInterescenario GetEscala(uint i)
    {
        TEscalaInterescenario pRet;
        pRet = null;
        if (i < GetNumEscalas())
        {
            pRet = m_PuntosEscenario.GetElem((int)i);
        }
        return pRet;
    }


    /// <summary>
    /// Adds an impulse measured along the creature's facing. fP is the projection parameter of the
    /// impulse vector on the line from the origin along the facing unit vector. The facing divided
    /// by fP is accumulated, e.g. fP = 0.5 adds twice the facing. Values with |fP| ≤ 0.09 are
    /// skipped, which keeps the added length at or below about 11.
    /// </summary>
    public override void RecibeImpulso(TImpulso Impulso)
    {
        m_uNumImpulsos++;
        TVector2 vVectorCaraDelBicho;
        vVectorCaraDelBicho = new TVector2();
        float fSin, fCos;
        m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
        vVectorCaraDelBicho.x = fCos;
        vVectorCaraDelBicho.y = fSin;
        float fP;
        fP = 0.0f;
        Geometry.geom2d_project_point_on_line(vVectorCaraDelBicho.x,
                                    vVectorCaraDelBicho.y,
                                    0.0f,
                                    0.0f,
                                    Impulso.VecImpulso.x,
                                    Impulso.VecImpulso.y,
                                    ref fP);
        if (Math.Abs(fP) > 0.09f)
        {
            m_Impulso.x += vVectorCaraDelBicho.x / fP;
            m_Impulso.y += vVectorCaraDelBicho.y / fP;
        }
        // Receiving an impulse cancels inertia and puts the motor in the impulse-only state.
        m_bInercias = false;
        SetEstado(TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO);

    }


    /// <summary>
    /// Always false for this motor.
    /// </summary>
    protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstadoEstDin)
    {
        return false;
    }


    /// <summary>
    /// Completes setup once the creature exists. It seeds both the current and previous dynamic
    /// states from the creature with zero velocity. It loads the current point's animation,
    /// render-volume factor and z-bias. Finally it transfers the creature onto that point in its
    /// scenario's map. It relies on Init having filled m_PuntosEscenario.
    /// </summary>
    public override void PostInit()
    {
        if (IsOk())
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());

            GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion = m_pBicho.GetPos();
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            m_sABI_Asociado_actual = m_PuntosEscenario.GetElem((int)m_fEscalaActual).szABI_Asociado;
            m_pBicho.Anim_CargaFicheroAni(m_sABI_Asociado_actual);
            TEscalaInterescenario pEscActual;
            pEscActual = m_PuntosEscenario.GetElem((int)m_fEscalaActual);
            m_fFactorVolumenRender = pEscActual.fFactorVolumenRender;
            m_pBicho.GetAnimador().Anim_ProporcionaVolRenderPoligonal(m_fFactorVolumenRender);
            m_iZBias_Actual = m_PuntosEscenario.GetElem((int)m_fEscalaActual).iZBias;

            TEscalaInterescenario pEsc;
            pEsc = m_PuntosEscenario.GetpElem((int)m_fEscalaActual);
            CMapa pMapa;
            pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pEsc.iEscenario);
            TSector pSector;
            pSector = pMapa.FindSector3D(pEsc.v3Punto);
            m_pBicho.SetAngulo(pEsc.Angulo);
            m_pBicho.Transfer(pEsc.v3Punto, pSector, m_pBicho.GetAngulo());
        }
    }


    /// <summary>
    /// Records the state and applies its side effects. Travelling and impulse states set flag 1.
    /// Dead clears it. Idle, reached and failed also zero the desired speed and both velocity
    /// vectors. Reached additionally reports ST_CUMPLIDO and failed reports ST_FALLADO. m_uEstado
    /// is set first, so the SetVel(0) calls here are not blocked by the dead check.
    /// </summary>
    public void SetEstado(TEstadoInterno Estado)
    {
        m_uEstado = (uint)Estado;
        switch (Estado)
        {
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags(1u);
                break;
            case TEstadoInterno.STIN_YENDO_A_ESCALA:
                ActivaFlags(1u);
                break;
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
                break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags(1u);
                break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
                ActivaFlags(1u);
                m_bInercias = false;
                break;
            case TEstadoInterno.STIN_FALLADO:
                SetVel(0);
                GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
                GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0.0f, 0.0f);
                DesactivaFlags(1u);
                SetEstadoPublico(TEstado.ST_FALLADO);
                break;
            case TEstadoInterno.STIN_PAUSADO:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads or writes the motor after the base. When reading, fields are cleared first. The order
    /// of the savType calls is the saved layout, so reading and writing must keep exactly this
    /// sequence. The sector-criterion delegate is not saved and is rebuilt after loading. Always
    /// returns 0.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        int iRet;
        iRet = base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_bFalloPorChoqueConBicho = _pRW.savType(m_bFalloPorChoqueConBicho);
            m_EstadoEstaticoDinamico.Serialise(_pRW);
            m_AntiguoEstEstDin.Serialise(_pRW);
            m_sABI_Asociado_actual = _pRW.savStandardSerialise(m_sABI_Asociado_actual);
            m_VecVelocidad = _pRW.savType(m_VecVelocidad);
            m_fEscalaActual = _pRW.savType(m_fEscalaActual);
            m_fVelMax = _pRW.savType(m_fVelMax);
            m_fVelDeseada = _pRW.savType(m_fVelDeseada);
            m_fAcelMax = _pRW.savType(m_fAcelMax);
            m_fVelZ = _pRW.savType(m_fVelZ);
            m_iZBias_Actual = _pRW.savType(m_iZBias_Actual);
            m_bInercias = _pRW.savType(m_bInercias);
            m_Impulso = _pRW.savType(m_Impulso);
            m_uNumImpulsos = _pRW.savType(m_uNumImpulsos);
            m_AntiguoImpulso = _pRW.savType(m_AntiguoImpulso);
            m_iEscalaDestino = _pRW.savType(m_iEscalaDestino);
            m_iSubEscalaDestino = _pRW.savType(m_iSubEscalaDestino);
            m_iEscalaOrigen = _pRW.savType(m_iEscalaOrigen);
            m_fFactorVolumenRender = _pRW.savType(m_fFactorVolumenRender);
            m_iNumPuntos = _pRW.savType(m_iNumPuntos);
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_paPuntos = _pRW.savStandardSerialise(m_paPuntos);
            m_TipoEscalas = (TTipoEscalas)_pRW.savType((byte)m_TipoEscalas);
            m_fFactorVolumenRender = _pRW.savType(m_fFactorVolumenRender);
            m_PuntosEscenario = _pRW.savSerialiseSet<TEscalaInterescenario>(m_PuntosEscenario);
            if (m_pFCriterioSectorValido == null)
            {
                m_pFCriterioSectorValido = new FN_SECTOR_CRITERIA(CondicionesValidezSectoresPuntos);
            }
        }

        return 0;
    }

    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        CVolColision pVol;
        pVol = pOtroBicho.GetVolColision();
        bool bRet;
        bRet = OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
        return bRet;
    }


    /// <summary>
    /// Reports a collision only when the other creature has a sector and a collision volume, and
    /// both creatures are on the same map. Its volume is then tested at PosicionOtro/AnguloOtro
    /// against this creature's volume at the proposed position and angle.
    /// </summary>
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro,
        TAngulo AnguloOtro)
    {
        bool bRet;
        bRet = false;
        CVolColision pVol;

        pVol = pOtroBicho.GetVolColision();
        if (pOtroBicho.GetSector() != null && pVol != null)
        {
            if ((object)pOtroBicho.GetSector().GetMapa() == (object)m_pBicho.GetSector().GetMapa())
            {
                bRet = CVolColision.SiIntersecanVolumenes(m_pBicho.GetVolColision(), EstEstDin.Posicion, EstEstDin.Ang, pVol, PosicionOtro, AnguloOtro);
            }
        }
        return bRet;
    }

    /// <summary>
    /// The sector criterion accepts every sector, so this is true exactly when the proposed state
    /// has a non-null sector.
    /// </summary>
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        bool bRet;
        bRet = false;

        if ((EstEstDin.pSector) != null)
        {
            CVolColision pVol;
            pVol = m_pBicho.GetVolColision();
            bRet = CondicionesValidezSectoresPuntos(EstEstDin.pSector);
        }
        return bRet;
    }


    protected override bool MotorCorrectoSobreSectores(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang)
    {
        bool bRet;
        bRet = CVolColision.VolumenEstaSobreSectoresCorrectos(Vol, Pos, pSector, Ang,
        new FN_SECTOR_CRITERIA(CondicionesValidezSectoresPuntos), 1e+08f, false);
        return bRet;
    }


    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
    {
        return m_EstadoEstaticoDinamico;
    }


    /// <summary>
    /// Builds one point record from the parsed values and appends it, so its index equals its
    /// position in PUNTOS_INTERESCENARIO.
    /// </summary>
    private void InsertaEscalaInterescenario(TVector3 v0, TAngulo Ang_or, int iEsc, TVector3 vAcceso, TAngulo Ang, bool bDePaso, bool bInt, bool bVisibleHastaElSiguienteHaciaArriba, string pszABI, int iZBias, float fFactorRender)
    {
        TEscalaInterescenario pRed = new TEscalaInterescenario();
        pRed.iEscenario = iEsc;
        pRed.Angulo.CopyFrom(Ang_or);
        pRed.bIntercambio = bInt;
        pRed.aAnguloAcceso.CopyFrom(Ang);
        pRed.bEsDePaso = bDePaso;
        pRed.v3PuntoAcceso = vAcceso;
        pRed.v3Punto = v0;
        pRed.bVisibleDeAQuiParaArriba = bVisibleHastaElSiguienteHaciaArriba;
        pRed.iZBias = iZBias;
        pRed.fFactorVolumenRender = fFactorRender;
        pRed.szABI_Asociado = pszABI;
        m_PuntosEscenario.Inserta(pRed);
    }


    /// <summary>
    /// Acts only while travelling. Within 2 units of the final target, the creature snaps to that
    /// point in its scenario's map and the motor goes idle with ST_CUMPLIDO. The sector falls back
    /// to FindSector3DPorEncima, and if no sector is found the creature is not transferred.
    /// Otherwise the proposed velocity, position and sector are copied to the creature.
    /// </summary>
    private void ConfirmaEstaticoDinamico()
    {
        m_bFalloPorChoqueConBicho = false;



        TVector3 v3PuntoDestino = new TVector3();
        switch (m_uEstado)
        {
            case (uint)TEstadoInterno.STIN_YENDO_A_ESCALA:
                if (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO)
                {
                    v3PuntoDestino = m_PuntosEscenario.GetElem(m_iEscalaDestino).v3Punto;
                }
                else
                {
                    v3PuntoDestino = m_paPuntos[m_iEscalaDestino];
                }
                float fDist;
                fDist = GlobalMembers.Dist2Vector(m_EstadoEstaticoDinamico.Posicion, v3PuntoDestino);

                if (fDist < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO)
                {
                    m_fEscalaActual = m_iEscalaDestino;

                    TEscalaInterescenario pEsc;
                    pEsc = m_PuntosEscenario.GetpElem((int)m_fEscalaActual);
                    CMapa pMapaDestino;
                    pMapaDestino = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pEsc.iEscenario);
                    if (pMapaDestino != null)
                    {
                        TSector pSectorNuevo;
                        pSectorNuevo = pMapaDestino.FindSector3D(pEsc.v3Punto);
                        if (pSectorNuevo == null)
                        {
                            pSectorNuevo = pMapaDestino.FindSector3DPorEncima(pEsc.v3Punto);
                        }
                        if (pSectorNuevo != null)
                        {
                            m_pBicho.SetAngulo(pEsc.Angulo);
                            m_pBicho.Transfer(pEsc.v3Punto, pSectorNuevo, m_pBicho.GetAngulo());
                        }
                    }

                    SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
                    SetEstadoPublico(TEstado.ST_CUMPLIDO);
                    m_bInercias = false;
                    break;
                }
                else
                {
                    ConfirmaEstaticoDinamicoLineal(m_EstadoEstaticoDinamico);
                }
                break;
            default:
                break;

        }
    }


    /// <summary>
    /// Copies the proposed velocity, position and sector onto the motor and creature without
    /// further checks.
    /// </summary>
    protected override void ConfirmaEstaticoDinamicoLineal(TEstadoEstaticoDinamico EstEstDin)
    {
        m_VecVelocidad = EstEstDin.VecVel;
        m_pBicho.SetPos(EstEstDin.Posicion);
        m_pBicho.SetSector(EstEstDin.pSector);
    }


    /// <summary>
    /// Handles a rejected step. If the failure was not a creature collision and PuedeArrascarPared
    /// accepts the state with no creature in the way, the step is confirmed anyway. Otherwise a
    /// travelling motor re-enters the travelling state so the trip continues next frame, and any
    /// other state becomes failed.
    /// </summary>
    private void AnulaEstaticoDinamico()
    {
        bool bRectificado;
        bRectificado = true;
        if (!m_bFalloPorChoqueConBicho
            && PuedeArrascarPared(m_EstadoEstaticoDinamico)
            && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
        {
            bRectificado = false;
            ConfirmaEstaticoDinamico();
        }
        if (bRectificado)
        {
            switch (m_uEstado)
            {
                case (uint)TEstadoInterno.STIN_YENDO_A_ESCALA:
                    SetEstado(TEstadoInterno.STIN_YENDO_A_ESCALA);
                    break;
                default:
                    SetEstado(TEstadoInterno.STIN_FALLADO);
                    break;
            }
        }
    }


    /// <summary>
    /// Only the travelling state computes a new step; in other states the proposed state keeps the
    /// previous frame's values.
    /// </summary>
    protected virtual void CalculaNuevoEstadoEstaticoDinamico(TEstadoEstaticoDinamico EstEstDin)
    {
        switch (m_uEstado)
        {
            case (uint)TEstadoInterno.STIN_YENDO_A_ESCALA:
                CalculaDesplazamiento(EstEstDin);
                break;
        }
    }


    /// <summary>
    /// Because the sector criterion accepts every sector, crossing depends only on TraceLineMove
    /// between the two sector centroids.
    /// </summary>
    protected override bool ParedAtravesable(TPared pPared)
    {
        TSector pSectorNuevo;
        pSectorNuevo = pPared.GetOtroSector();

        TSector pSectorAlcanzable = null;
        return (CondicionesValidezSectoresPuntos(pSectorNuevo) &&
            m_EstadoEstaticoDinamico.pSector.GetMapa().TraceLineMove(
                  m_EstadoEstaticoDinamico.pSector.GetCentroide(),
                  pSectorNuevo.GetCentroide(),
                  m_EstadoEstaticoDinamico.pSector,
                  1e+08f, 1e+08f,
                  ref pSectorAlcanzable
                  ));
    }


    /// <summary>
    /// Computes one frame of movement towards the next point and decides whether that point is
    /// reached. In the interscenario layout, speed is set to ±8 (clamped by SetVel to VELMAX) and
    /// slowed near points close in z. The step is the direction to the next point scaled by the
    /// desired speed, so the 3D step length is |speed| × slow factor. Reaching a point advances
    /// m_fEscalaActual by one and may move the creature to another scenario map.
    /// </summary>
    private void CalculaDesplazamiento(TEstadoEstaticoDinamico EstEstDin)
    {
        TVector3 vDestino;
        vDestino = new TVector3();
        TVector3 vOrigen;
        TEscalaInterescenario pEscHaciaLaQueVoy = null;
        TEscalaInterescenario pEscActual = null;
        float fFactorLentitudZ = 1.0f;
        // Before moving, the current point's animation and z-bias are applied if they differ from
        // what is loaded. The render volume is scaled by new/old factor, e.g. 1.5 / 1.0 = 1.5.
        if (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO)
        {
            pEscActual = m_PuntosEscenario.GetpElem((int)m_fEscalaActual);
            if (Base.strcmp(pEscActual.szABI_Asociado, m_sABI_Asociado_actual) != 0)
            {
                m_sABI_Asociado_actual = pEscActual.szABI_Asociado;
                m_pBicho.Anim_CargaFicheroAni(m_sABI_Asociado_actual);
                m_pBicho.GetAnimador().Anim_ProporcionaVolRenderPoligonal(pEscActual.fFactorVolumenRender / m_fFactorVolumenRender);
                m_fFactorVolumenRender = pEscActual.fFactorVolumenRender;
            }
            if ((int)pEscActual.iZBias != m_iZBias_Actual)
            {
                m_iZBias_Actual = (int)pEscActual.iZBias;
            }
            // Direction comes from comparing the target with the current index; the point aimed at
            // this frame is always the neighbour one step away.
            if (m_iEscalaDestino < m_fEscalaActual)//vamos hacia escala + baja
            {
                SetVel(-8.0f);
                pEscHaciaLaQueVoy = m_PuntosEscenario.GetpElem((int)m_fEscalaActual - 1);
                vDestino = m_PuntosEscenario.GetElem((int)m_fEscalaActual - 1).v3Punto;
                vOrigen = m_PuntosEscenario.GetElem(m_iEscalaOrigen).v3Punto;
            }
            else//vamos hacia escala + alta
            {
                SetVel(8.0f);
                pEscHaciaLaQueVoy = m_PuntosEscenario.GetpElem((int)m_fEscalaActual + 1);
                vDestino = m_PuntosEscenario.GetElem((int)m_fEscalaActual + 1).v3Punto;
                vOrigen = m_PuntosEscenario.GetElem(m_iEscalaOrigen).v3Punto;
            }
            EstEstDin.Ang.Set(pEscActual.Angulo);
            m_pBicho.SetAngulo(pEscActual.Angulo);
            // Within two indices of the target or of the origin, speed is cut by the z gap to that
            // endpoint. Example: a gap of 50 gives 0.03 + 50/103.1 ≈ 0.52; a gap of 100 gives
            // about 1.0. Gaps above 100 leave the factor at 1.
            if (Math.Abs((float)(m_iEscalaDestino - (int)m_fEscalaActual)) <= 2 - 0.001f)
            {
                if (Math.Abs(vDestino.z - m_pBicho.GetPos().z) <= 100.0f)
                {
                    fFactorLentitudZ = 0.03f + Math.Abs(vDestino.z - m_pBicho.GetPos().z) / 103.1f;
                }
                else if (Math.Abs((float)(m_iEscalaOrigen - (int)m_fEscalaActual)) <= 2 - 0.001f
                         && Math.Abs(vOrigen.z - m_pBicho.GetPos().z) <= 100.0f)
                {
                    fFactorLentitudZ = 0.03f + Math.Abs(vOrigen.z - m_pBicho.GetPos().z) / 103.1f;
                }
            }
            else if (Math.Abs((float)(m_iEscalaOrigen - (int)m_fEscalaActual)) <= 2 - 0.001f
                     && Math.Abs(vOrigen.z - m_pBicho.GetPos().z) <= 100.0f)
            {
                fFactorLentitudZ = 0.03f + Math.Abs(vOrigen.z - m_pBicho.GetPos().z) / 103.1f;
            }
        }
        else if (m_TipoEscalas == 0)
        {
            vDestino = m_paPuntos[m_iSubEscalaDestino];
        }
        EstEstDin.pSector = null;
        TSector pSectorTemp;
        pSectorTemp = m_pBicho.GetSector();
        TVector3 vDelta;
        vDelta = new TVector3();
        GlobalMembers.SubVector(ref vDelta, vDestino, m_pBicho.GetPos());
        float fDist;
        fDist = GlobalMembers.ModVector(vDelta);
        float fVelNormalizada;
        fVelNormalizada = 0.0f;
        // At zero distance fVelNormalizada stays 0, so the step is zero and there is no division
        // by zero.
        if (fDist > 0.0f)
        {
            if (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO)
            {
                // The interscenario layout uses the absolute value, so the sign given to SetVel
                // does not reverse the direction towards vDestino.
                fVelNormalizada = Math.Abs(m_fVelDeseada / fDist);
            }
            else
            {
                fVelNormalizada = m_fVelDeseada / fDist;
            }
        }

        else
        {

            fDist = ACELERACION_MAX_DEFECTO;
        }
        EstEstDin.VecVel.x = vDelta.x * fVelNormalizada * fFactorLentitudZ;
        EstEstDin.VecVel.y = vDelta.y * fVelNormalizada * fFactorLentitudZ;
        m_fVelZ = vDelta.z * fVelNormalizada * fFactorLentitudZ;
        if (m_uNumImpulsos > 0)
        {
            DefsMotores.AplicaImpulsos(ref EstEstDin.VecVel, m_Impulso);
        }

        // With inertia on, the stored proposal is blended with the last confirmed velocity using
        // FACTOR_INERCIA.
        if (m_bInercias)
        {
            GlobalMembers.LerpVector(ref m_EstadoEstaticoDinamico.VecVel, m_EstadoEstaticoDinamico.VecVel, m_VecVelocidad, FACTOR_INERCIA);
        }

        // The new position is the creature's position plus one frame of velocity; z uses the
        // separate vertical step.
        EstEstDin.Posicion.x = m_pBicho.GetPos().x + EstEstDin.VecVel.x;
        EstEstDin.Posicion.y = m_pBicho.GetPos().y + EstEstDin.VecVel.y;
        EstEstDin.Posicion.z = m_pBicho.GetPos().z + (float)m_fVelZ;
        bool bYaNoEstoyAlcanzado;
        bYaNoEstoyAlcanzado = false;
        // Reach test. Between two exchange points in different scenarios the jump happens on the
        // first frame. Otherwise, when the creature is already in the target's scenario, the point
        // counts as reached once z passes the target's z in the direction of travel. In the
        // m_paPuntos layout, reaching means within 2 units or past the target per
        // DestinoRebasado3D.
        if (m_TipoEscalas == TTipoEscalas.TE_INTERESCENARIO)
        {
            if (pEscActual.bIntercambio && pEscHaciaLaQueVoy.bIntercambio
                                      && (pEscHaciaLaQueVoy.iEscenario != pEscActual.iEscenario))
            {
                bYaNoEstoyAlcanzado = true;
            }
            else if (m_pBicho.m_nEscenario == pEscHaciaLaQueVoy.iEscenario)
            {
                if (m_iEscalaDestino < m_fEscalaActual)
                {
                    bYaNoEstoyAlcanzado = EstEstDin.Posicion.z <= pEscHaciaLaQueVoy.v3Punto.z;
                }
                else
                {
                    bYaNoEstoyAlcanzado = EstEstDin.Posicion.z >= pEscHaciaLaQueVoy.v3Punto.z;
                }
            }

        }
        else if (m_TipoEscalas == 0)
        {
            bYaNoEstoyAlcanzado = GlobalMembers.Dist2Vector(EstEstDin.Posicion, vDestino) < UMBRAL_CERCANIA_GOTO * UMBRAL_CERCANIA_GOTO
                                  || DefsMotores.DestinoRebasado3D(EstEstDin.Posicion, vDestino, m_pBicho.GetPos());
        }
        if (bYaNoEstoyAlcanzado)
        {
            // In the m_paPuntos layout the creature snaps to the sub-target, then index and
            // sub-target move one step closer to the final target.
            if (m_TipoEscalas == 0)
            {
                m_fEscalaActual = m_iSubEscalaDestino;
                EstEstDin.Posicion = vDestino;
                if (m_iSubEscalaDestino > m_iEscalaDestino)
                {
                    m_iSubEscalaDestino--;
                    m_fEscalaActual--;
                }
                else if (m_iSubEscalaDestino < m_iEscalaDestino)
                {
                    m_iSubEscalaDestino++;
                    m_fEscalaActual++;
                }
            }
            else
            {
                EstEstDin.Posicion = pEscHaciaLaQueVoy.v3Punto;
                // At an exchange point the creature is transferred into the map of the new current
                // point's scenario. The sector is looked up there, falling back to the sector
                // above.
                if (pEscHaciaLaQueVoy.bIntercambio)
                {

                    if ((int)m_fEscalaActual > m_iEscalaDestino)
                    {
                        m_fEscalaActual--;
                    }
                    else if ((int)m_fEscalaActual < m_iEscalaDestino)
                    {
                        m_fEscalaActual++;
                    }
                    pEscHaciaLaQueVoy = m_PuntosEscenario.GetpElem((int)m_fEscalaActual);
                    pSectorTemp = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pEscHaciaLaQueVoy.iEscenario)
                        .FindSector3D(pEscHaciaLaQueVoy.v3Punto);
                    if (pSectorTemp == null)
                    {
                        pSectorTemp = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)pEscHaciaLaQueVoy.iEscenario)
                            .FindSector3DPorEncima(pEscHaciaLaQueVoy.v3Punto);
                    }
                    EstEstDin.Ang.Set(pEscHaciaLaQueVoy.Angulo);
                    m_pBicho.SetAngulo(pEscHaciaLaQueVoy.Angulo);
                    m_pBicho.Transfer(pEscHaciaLaQueVoy.v3Punto, pSectorTemp, m_pBicho.GetAngulo());
                    EstEstDin.pSector = pSectorTemp;
                    EstEstDin.Posicion = pEscHaciaLaQueVoy.v3Punto;
                }
                else
                {
                    // At an ordinary point only the index moves; the sector is looked up in the
                    // map of the new current point's scenario.
                    if ((int)m_fEscalaActual > m_iEscalaDestino)
                    {
                        m_fEscalaActual--;
                    }
                    else if ((int)m_fEscalaActual < m_iEscalaDestino)
                    {
                        m_fEscalaActual++;
                    }
                    pSectorTemp = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_PuntosEscenario.GetElem((int)m_fEscalaActual).iEscenario)
                        .FindSector3D(pEscHaciaLaQueVoy.v3Punto);
                    if (pSectorTemp == null)
                    {
                        pSectorTemp = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_PuntosEscenario.GetElem((int)m_fEscalaActual).iEscenario)
                            .FindSector3DPorEncima(pEscHaciaLaQueVoy.v3Punto);
                    }
                    EstEstDin.pSector = pSectorTemp;
                    EstEstDin.Posicion = pEscHaciaLaQueVoy.v3Punto;
                }


            }
        }
        // The final sector is found from the creature's current map between its position and the
        // proposed one. pSectorTemp is passed as the starting hint, so this replaces any sector
        // set above.
        EstEstDin.pSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), EstEstDin.Posicion, pSectorTemp);
        TEscalaInterescenario pEscANuevaPos;
        // The index may have changed this frame, so the animation, z-bias and visibility of the
        // point now current are applied.
        pEscANuevaPos = m_PuntosEscenario.GetElem((int)m_fEscalaActual);
        if (Base.strcmp(pEscANuevaPos.szABI_Asociado, m_sABI_Asociado_actual) != 0)
        {

            m_sABI_Asociado_actual = pEscANuevaPos.szABI_Asociado;
            m_pBicho.Anim_CargaFicheroAni(m_sABI_Asociado_actual);
            m_pBicho.GetAnimador().Anim_ProporcionaVolRenderPoligonal(pEscANuevaPos.fFactorVolumenRender / m_fFactorVolumenRender);
            m_fFactorVolumenRender = pEscANuevaPos.fFactorVolumenRender;
        }
        if (pEscANuevaPos.iZBias != m_iZBias_Actual)
        {
            m_iZBias_Actual = (int)pEscANuevaPos.iZBias;
        }
        m_pBicho.SetPintable((pEscANuevaPos != null) && pEscANuevaPos.bVisibleDeAQuiParaArriba);
    }


    /// <summary>
    /// Called at the end of every Run, so impulses never carry over to the next frame.
    /// </summary>
    protected override void LimpiaImpulsos()
    {
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
    }


    /// <summary>
    /// Returns every field to its starting value; m_iEscenario = -1 means no scenario. Used before
    /// Init and before loading a saved game.
    /// </summary>
    private void BorraVars()
    {
        m_fMaxSubida = 1e+08f;
        m_fMaxBajada = 1e+08f;
        m_uEstado = (uint)TEstadoInterno.STIN_SIN_HACER_NADA;
        m_bFalloPorChoqueConBicho = false;
        BorraEstadoEstaticoDinamico(m_EstadoEstaticoDinamico);
        BorraEstadoEstaticoDinamico(m_AntiguoEstEstDin);
        GlobalMembers.SetVector(ref m_VecVelocidad, 0.0f, 0.0f);
        m_fEscalaActual = 0.0f;
        m_fVelMax = 0.0f;
        m_fVelDeseada = 0.0f;
        m_fAcelMax = 0.0f;
        m_fVelZ = 0.0f;
        m_sABI_Asociado_actual = "";
        m_iZBias_Actual = 0;
        m_bInercias = false;
        GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector(ref m_AntiguoImpulso, 0.0f, 0.0f);
        m_iEscalaDestino = 0;
        m_iSubEscalaDestino = 0;
        m_iEscalaOrigen = 0;
        m_fFactorVolumenRender = 1.0f;
        m_iNumPuntos = 0;
        m_iEscenario = -1;

        m_paPuntos = null;
        m_TipoEscalas = TTipoEscalas.TE_SIMPLE;
    }


    /// <summary>
    /// Drops the m_paPuntos array and walks the points set with the iterator, then empties the set
    /// so a later Init can rebuild it.
    /// </summary>
    private void LiberaVars()
    {
        m_paPuntos = null;

        m_TEscalaInterescenario_Set_Iter.Set(m_PuntosEscenario, false);
        while (!m_TEscalaInterescenario_Set_Iter.IsAtEnd)
        {
            TEscalaInterescenario pPunto = (TEscalaInterescenario)m_TEscalaInterescenario_Set_Iter;
            m_TEscalaInterescenario_Set_Iter++;

        }
        m_TEscalaInterescenario_Set_Iter.End();
        m_PuntosEscenario.Vacia();

    }



    /// <summary>
    /// Accepts every sector; the legality, wall-crossing and volume checks that use it reduce to
    /// their other conditions.
    /// </summary>
    private static bool CondicionesValidezSectoresPuntos(TSector pSector)
    {
        bool bRet;
        bRet = true;
        return bRet;
    }
}
