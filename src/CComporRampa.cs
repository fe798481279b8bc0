/*
 * Moves the edge of the upper sector's height between a minimum and a maximum, tick by tick, and
 * rewires the wall links between the upper, lower and connection sectors. Init resolves the
 * sectors, walls and three-point cap box from the bicho's configuration. PostInit derives per-tick
 * height steps from the animation lengths and applies the starting resting state. RecibeMensaje
 * starts a move toward the maximum on MSG_APAGATE or toward the minimum on MSG_ENCIENDETE. While a
 * move runs, Run steps the heights, ActualizaEstado rewrites the walls, sector plane and render
 * volume, and ActualizaBichos keeps bichos on the new height.
 */
using UnityEngine;
using static GlobalMembers;

public class CComporRampa : CCompor  // : public CCompor
{

    //  constantes
    public const uint RAMPA_ARRIBA = 0;
    const uint RAMPA_ABAJO = 1;
    const uint RAMPA_SUBIENDO = 2;
    const uint RAMPA_BAJANDO = 3;

    /// <summary>
    /// Tick count used for a move when the bicho's animation reports a sequence length of exactly
    /// 1.
    /// </summary>
    const uint NUM_TICKS_SECUENCIA_DEFECTO = 60;

    /// <summary>
    /// ActualizaEstado rewrites pOtroSector and pParedGemela of these three walls: at ARRIBA the
    /// connection and lower walls are twinned, at ABAJO the upper and connection walls are twinned,
    /// and while moving all three are unlinked.
    /// </summary>
    TPared m_pParedConexion;           //conexion con el sector de arriba
    TPared m_pParedEncima;             //conexion de la rampa con el exterior
    TPared m_pParedConexionDebajo;     //conexion con el sector de abajo

    TSector m_pSecEncima;
    TSector m_pSecDebajo;
    TSector m_pSecConexion;
    TSector m_pSecPlataforma;
    TSector m_pSecEscape;
    TVector3 m_PosEscape;
    /// <summary>
    /// fSaltoMaximo of the upper sector's wall to the connection sector as read in Init;
    /// MSG_APAGATE writes it back after MSG_ENCIENDETE replaced it.
    /// </summary>
    float m_fSaltoOriginal;
    TRampaInfo m_Info = new TRampaInfo();
    /// <summary>
    /// Set in PostInit to (max - min) / ticks for each end; SUBIENDO adds the Up step and BAJANDO
    /// subtracts the Dn step, so both ends reach their limit on the same final tick.
    /// </summary>
    float[] m_fIncrementoUp = new float[2];          //en cada tick incrementa du ... pero necesito los dz, y como sube igual por los dos puntos -> ==...
    float[] m_fIncrementoDn = new float[2];
    /// <summary>
    /// Current height of the ramp wall's two ends: index 0 goes to the previous wall's Z1 and the
    /// ramp wall's Z0, index 1 to the ramp wall's Z1 and the next wall's Z0.
    /// </summary>
    float[] m_fAltura = new float[2];
    /// <summary>
    /// The minimum comes from the upper sector's wall to the connection sector (Z0, Z1), the
    /// maximum from its wall to the platform sector in reverse order (Z1, Z0).
    /// </summary>
    float[] m_fAlturaMin = new float[2];
    float[] m_fAlturaMax = new float[2];
    ///rampa
    uint m_uIndicePared;   //índice de la pared de la rampa dentro de los muros del sector
    uint m_uIndiceParedAnt;   //índice de la pared anterior a la de la rampa dentro de los muros del sector
    uint m_uIndiceParedPos;   //índice de la pared posterior a la de la rampa dentro de los muros del sector

    /// <summary>
    /// Move lengths in ticks, taken in PostInit from the SEC_RAMPA_SUBIR and SEC_RAMPA_BAJAR
    /// sequence lengths.
    /// </summary>
    uint m_uNumTicksUp;
    uint m_uNumTicksDn;
    /// <summary>
    /// Ticks elapsed in the current move; each accepted message resets it to 0, and Run compares it
    /// for equality with the move length.
    /// </summary>
    uint m_uTick;

    /// <summary>
    /// Filled from the TAPA key in Init. Points [0] and [2] give opposite x/y corners of the render
    /// box, and ActualizaVolumen overwrites [2].z whenever the state is not ARRIBA.
    /// </summary>
    TVector3[] m_aTapa = new TVector3[3];    //la caja donde se dibujará la tapa: 

    //  virtual
    public CComporRampa() { BorraVars(); }

    /// <summary>
    /// Init returns RET_FAIL unless all four required sectors are found and every required wall
    /// between them exists.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        // End runs first so that a repeated Init releases earlier state. BorraVars runs after
        // base.Init and clears the sector and wall references before they are looked up again.
        End();
        int _iError = base.Init(pMsb);
        BorraVars();
        if (_iError == 0)
        {
            //posición inicial: arriba o abajo
            if (pMsb.FindKeyedBool("EMPIEZA_BAJADA", false))
            {
                // This sets only the starting state value; PostInit applies it to the walls and
                // links through ActualizaEstado.
                m_Info.SetEstado(RAMPA_ABAJO);
            }
            else
            {
                m_Info.SetEstado(RAMPA_ARRIBA);
            }

            CMsb pSecHijo;
            TVector3 vTemp = new TVector3();

            //buscamos el mapa de sectores
            pSecHijo = pMsb.FindKey("POS_ENCIMA");
            // The ESC string under POS_ENCIMA names the sector map, and every later position, the
            // escape one included, is looked up in that same map.
            string sEsc = pSecHijo.FindKeyedStr("ESC", "");
            CMapa pMapa = Globals.g_pMundo.GetMapaSectoresByName(sEsc);


            //coordenadas arriba de la rampa
            pSecHijo.FindKeyedVector3("XYZ", ref vTemp);
            m_pSecEncima = pMapa.FindSector3D(vTemp);

            //coordenadas debajo de la rampa
            pSecHijo = pMsb.FindKey("POS_DEBAJO");
            pSecHijo.FindKeyedVector3("XYZ", ref vTemp);
            m_pSecDebajo = pMapa.FindSector3D(vTemp);

            //coordenadas de donde conecta la rampa
            pSecHijo = pMsb.FindKey("POS_CONEXION");
            pSecHijo.FindKeyedVector3("XYZ", ref vTemp);
            m_pSecConexion = pMapa.FindSector3D(vTemp);

            //plataforma
            pSecHijo = pMsb.FindKey("POS_PLATAFORMA");
            pSecHijo.FindKeyedVector3("XYZ", ref vTemp);
            m_pSecPlataforma = pMapa.FindSector3D(vTemp);

            //escape
            pSecHijo = pMsb.FindKey("POS_ESCAPE");
            // POS_ESCAPE is optional; without it m_pSecEscape stays null and QuitaBichosAbajo does
            // nothing.
            if (pSecHijo != null)
            {
                pSecHijo.FindKeyedVector3("XYZ", ref m_PosEscape);
                m_pSecEscape = pMapa.FindSector3D(m_PosEscape);
            }

            //if todos los sectores ... inicializa variables
            if ((m_pSecEncima != null) && (m_pSecDebajo != null) && (m_pSecConexion != null) && (m_pSecPlataforma != null))
            {
                if ((m_pSecEncima.EncuentraParedAlSector(m_pSecConexion) != null) && (m_pSecDebajo.EncuentraParedAlSector(m_pSecConexion) != null))
                {
                    if (m_pSecEncima.EncuentraParedAlSector(m_pSecPlataforma) != null)
                    {
                        if (m_pSecConexion.EncuentraParedAlSector(m_pSecEncima) != null)
                        {                           
                            m_fSaltoOriginal = m_pSecEncima.EncuentraParedAlSector(m_pSecConexion).fSaltoMaximo;

                            //guardamos el puntero a pared del sector conexion y las otras paredes
                            m_pParedConexion = m_pSecConexion.EncuentraParedAlSector(m_pSecEncima);
                            m_pParedConexionDebajo = m_pSecDebajo.EncuentraParedAlSector(m_pSecConexion);
                            m_pParedEncima = m_pSecEncima.EncuentraParedAlSector(m_pSecConexion);

                            //buscamos a pared de la rampa entre los muros del sector
                            TPared[] aPAux = m_pSecEncima.GetParedes();

                            uint i = 0;
                            m_uIndicePared = 0;
                            // Linear search for the index of the wall that leads to the connection
                            // sector in the upper sector's wall array; the walls on either side of
                            // it are the other two ramp walls.
                            while (aPAux[i].GetOtroSector() != m_pSecConexion && m_uIndicePared < m_pSecEncima.GetNumParedes())
                            {
                                i++;
                                m_uIndicePared++;
                            }
                            // Adding the wall count before subtracting 1 keeps the unsigned
                            // arithmetic from wrapping. With 5 walls and the ramp wall at index 0,
                            // the previous index is (0 + 5 - 1) % 5 = 4 and the next is (0 + 1) %
                            // 5 = 1.
                            m_uIndiceParedAnt = (m_uIndicePared + m_pSecEncima.GetNumParedes() - 1) % m_pSecEncima.GetNumParedes();
                            m_uIndiceParedPos = (m_uIndicePared + 1) % m_pSecEncima.GetNumParedes();

                            m_fAlturaMin[0] = m_pSecEncima.EncuentraParedAlSector(m_pSecConexion).Z0;
                            m_fAlturaMin[1] = m_pSecEncima.EncuentraParedAlSector(m_pSecConexion).Z1;

                            m_fAlturaMax[0] = m_pSecEncima.EncuentraParedAlSector(m_pSecPlataforma).Z1;
                            m_fAlturaMax[1] = m_pSecEncima.EncuentraParedAlSector(m_pSecPlataforma).Z0;


                            //la tapa se reconstruirá con las paredes del bicho, que es la caja que se redibuja... mínimo son 3 paredes, por lo que comparo con 3 puntos
                            CMsb pMsbTapa = pMsb.FindKey("TAPA");                           
                            // Exactly three indexed points are required, because ActualizaVolumen
                            // reads all three; any other count fails Init.
                            if ((pMsbTapa != null) && (pMsbTapa.GetNumIndexed() == 3))
                            {
                                pMsbTapa.GetByIndex(0).GetVector3(ref m_aTapa[0]);
                                pMsbTapa.GetByIndex(1).GetVector3(ref m_aTapa[1]);
                                pMsbTapa.GetByIndex(2).GetVector3(ref m_aTapa[2]);
                            }
                            else
                            {                               
                                _iError = Base.RET_FAIL;            //ERROR FATAL: falta la caja/tapa de la rampa
                            }
                        }
                        else
                        {
                            _iError = Base.RET_FAIL; //ERROR: m_pSecConexion.EncuentraParedAlSector(m_pSecEncima) es null 
                        }
                    }
                    else
                    {
                        _iError = Base.RET_FAIL;                              //ERROR: m_pSecEncima.EncuentraParedAlSector(m_pSecPlataforma) es null 
                    }
                }
                else
                {
                    _iError = Base.RET_FAIL; //ERROR comporrampa: alguna pared hacia m_pSecConexion es null 
                }
            }
            else
            {
                _iError = Base.RET_FAIL;                        //ERROR comporrampa: alguno de los sectores es null  
            }
        }
        // Returns the base error if base.Init failed; otherwise 0, or RET_FAIL from the checks
        // above.
        return _iError;
    }

    /// <summary>
    /// PostInit needs an attached bicho, because the move lengths come from its animator. It also
    /// evicts bichos from the lower sector for the first time and applies the resting state with
    /// its sequence on the last frame.
    /// </summary>
    public override void PostInit()
    {
        m_uNumTicksUp = (uint)(m_pBicho.Anim_GetLongitudSecuencia((uint)Sequence.SEC_RAMPA_SUBIR));
        m_uNumTicksDn = (uint)(m_pBicho.Anim_GetLongitudSecuencia((uint)Sequence.SEC_RAMPA_BAJAR));
        // A sequence length of exactly 1 is replaced by 60 ticks.
        if (m_uNumTicksUp == 1)
        {
            m_uNumTicksUp = NUM_TICKS_SECUENCIA_DEFECTO;
        }
        if (m_uNumTicksDn == 1)
        {
            m_uNumTicksDn = NUM_TICKS_SECUENCIA_DEFECTO;
        }

        // Example: min 40 and max 100 at one end over 60 ticks give a step of 1.0, so 60 Run calls
        // carry that end from 40 to 100.
        m_fIncrementoUp[0] = (m_fAlturaMax[0] - m_fAlturaMin[0]) / m_uNumTicksUp;
        m_fIncrementoUp[1] = (m_fAlturaMax[1] - m_fAlturaMin[1]) / m_uNumTicksUp;
        m_fIncrementoDn[0] = (m_fAlturaMax[0] - m_fAlturaMin[0]) / m_uNumTicksDn;
        m_fIncrementoDn[1] = (m_fAlturaMax[1] - m_fAlturaMin[1]) / m_uNumTicksDn;

        m_pBicho.SetTipoBicho(TipoBicho.TPB_RAMPA, m_Info);
        QuitaBichosAbajo();
        ActualizaEstado(true);

        ApplyAbiBodges();
    }
    /// <summary>
    /// After a load, this evicts bichos from the lower sector, reapplies the restored state through
    /// ActualizaEstado and reapplies the render overrides. A state saved mid-move keeps its saved
    /// tick and heights, so Run continues the move from there.
    /// </summary>
    public override void PostCarga()
    {
        QuitaBichosAbajo();
        ActualizaEstado(true);
        ApplyAbiBodges();
    }
    public override void End()
    {
        // Cleanup runs only after a successful Init.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void Run()
    {
        // Only the moving states advance per tick; the resting states were fully applied when they
        // were entered.
        switch (m_Info.m_uEstado)
        {
            case RAMPA_SUBIENDO:
                Run_Subiendo();
                break;
            case RAMPA_BAJANDO:
                Run_Bajando();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// msgContainer.m_bool tells the sender whether the request was accepted.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        MsgTypeContainer msgContainer = (objParam as MsgTypeContainer);

        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_APAGATE:
                {
                    msgContainer.m_bool = true;
                    // MSG_APAGATE is always accepted and starts a move from the minimum toward the
                    // maximum, whatever the current state.
                    m_Info.SetEstado(RAMPA_SUBIENDO);
                    m_uTick = 0;
                    //cambiamos punteros sectores
                    m_pParedConexion.pOtroSector = null;
                    m_pParedEncima.pOtroSector = null;
                    m_pParedConexionDebajo.pOtroSector = null;

                    m_pParedConexion.pParedGemela = null;
                    m_pParedEncima.pParedGemela = null;
                    m_pParedConexionDebajo.pParedGemela = null;

                    // Both flags are cleared on the lower sector; entering ARRIBA sets
                    // SA_SECTOR_BICHOS on it again.
                    m_pSecDebajo.DesactivaFlags(SAFlags.SA_SECTOR_BICHOS);
                    m_pSecDebajo.DesactivaFlags(SAFlags.SA_SECTOR_FLOTA_HELIBICHO);
                    // Starts the rising sequence at frame 0; the same sequence's length is the
                    // tick count Run_Subiendo counts to.
                    m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_RAMPA_SUBIR, 0, 1);

                    // Undoes the value that MSG_ENCIENDETE wrote to the upper wall.
                    m_pParedEncima.fSaltoMaximo = m_fSaltoOriginal;

                    m_fAltura[0] = m_fAlturaMin[0];
                    m_fAltura[1] = m_fAlturaMin[1];

                    //Recalculamos los caminos de huevos.
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecDebajo);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecEncima);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecConexion);
                }
                break;

            case TMensaje.MSG_ENCIENDETE:
                {
                    //Esta comprobación además del flag de jugador y enemigo debe ser exactamente la misma que la que hay en "InsertaBicho(CBicho* pBicho)"
                    if (!m_pSecDebajo.TieneBichosEsquivables())
                    {
                        // The request is refused while m_pSecDebajo.TieneBichosEsquivables() is
                        // true; in that case m_bool is false and nothing else changes.
                        msgContainer.m_bool = true;
                        m_Info.SetEstado(RAMPA_BAJANDO);
                        m_uTick = 0;

                        //cambiamos punteros sectores
                        m_pParedConexion.pOtroSector = null;
                        m_pParedEncima.pOtroSector = null;
                        m_pParedConexionDebajo.pOtroSector = null;

                        m_pParedConexion.pParedGemela = null;
                        m_pParedEncima.pParedGemela = null;
                        m_pParedConexionDebajo.pParedGemela = null;

                        // Example: min 40 and max 100 give 40 - 100 = -60, which stays in place
                        // until MSG_APAGATE restores the original value.
                        m_pParedEncima.fSaltoMaximo = (m_fAlturaMin[0] - m_fAlturaMax[0]);

                        //no dejamos que el bicho llegue al sector superior
                        m_pSecDebajo.DesactivaFlags(SAFlags.SA_SECTOR_BICHOS);
                        m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_RAMPA_BAJAR, 0, 1);



                        // The move starts from the maximum, and Run_Bajando subtracts the step on
                        // each tick.
                        m_fAltura[0] = m_fAlturaMax[0];
                        m_fAltura[1] = m_fAlturaMax[1];

                        // Bichos still in the lower sector are moved to the escape position at the
                        // start of lowering, when an escape sector is configured.
                        QuitaBichosAbajo();

                        //Recalculamos los caminos de huevos.
                        PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecDebajo);
                        PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecEncima);
                        PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecConexion);
                    }
                    else
                    {
                        msgContainer.m_bool = false;
                    }
                }
                break;
            default:
                break;
        }
    }
    public override int Attach(CBicho pBicho)
    {
        int iError;
        if ((iError = base.Attach(pBicho)) != 0)
        {
            return iError;
        }

        return 0;
    }
    public override void Detach()
    {
        // NADA
    }

    /// <summary>
    /// Clears only the sector and wall references; heights, ticks and the cap points keep their
    /// values.
    /// </summary>
    public void BorraVars()
    {
        m_pParedConexion = null; //conexion con el sector de arriba
        m_pParedEncima = null;   //conexion de la rampa con el exterior
        m_pParedConexionDebajo = null;

        m_pSecEncima = null;
        m_pSecDebajo = null;
        m_pSecConexion = null;
        m_pSecPlataforma = null;
        m_pSecEscape = null;

    }

    public void LiberaVars()
    {
        // NADA
    }

    /// SELF
    private void Run_Subiendo()
    {
        // The heights advance before the end check, so after N calls the tick equals N and the
        // state becomes ARRIBA, whose case in ActualizaEstado sets the heights to the exact
        // maximum.
        m_uTick++;
        m_fAltura[0] += m_fIncrementoUp[0];
        m_fAltura[1] += m_fIncrementoUp[1];

        bool bResetearAnimacion = true;
        if ((m_uTick == m_uNumTicksUp))
        {
            m_Info.SetEstado(RAMPA_ARRIBA);
            // The flag only matters in the ABAJO case of ActualizaEstado; ARRIBA always places the
            // rising sequence on its last frame.
            bResetearAnimacion = false;
        }

        ActualizaEstado(bResetearAnimacion);
        // Bichos are snapped after the walls and the plane are updated, so they take the new
        // height.
        ActualizaBichos();
    }

    void Run_Bajando()
    {
        m_uTick++;
        m_fAltura[0] -= m_fIncrementoDn[0];
        m_fAltura[1] -= m_fIncrementoDn[1];
        bool bResetearAnimacion = true;

        if ((m_uTick == m_uNumTicksDn))
        {
            // Ending a move passes false, so the lowering sequence is not placed again; PostInit
            // and PostCarga pass true, which places it on its last frame.
            m_Info.SetEstado(RAMPA_ABAJO);
            bResetearAnimacion = false;
        }

        ActualizaEstado(bResetearAnimacion);
        ActualizaBichos();
    }

    /// <summary>
    /// For the resting states, this sets the links, the flags and the exact heights. In every state
    /// it then writes the two heights into the three ramp-side walls and refreshes the sector plane
    /// and the render volume.
    /// </summary>
    private void ActualizaEstado(bool aResetAnimFlag)
    {
        TPared[] aPAux = m_pSecEncima.GetParedes();

        //ACTUALIZA PUNTEROS
        switch (m_Info.m_uEstado)
        {
            case RAMPA_ARRIBA:
                {
                    // ARRIBA: the upper sector's wall is cut off, and the connection and lower
                    // walls are twinned, so the connection sector leads to the lower sector.
                    m_pParedEncima.pOtroSector = null;
                    m_pParedConexion.pOtroSector = m_pSecDebajo;           //conexion con el sector de arriba
                    m_pParedConexionDebajo.pOtroSector = m_pSecConexion;
                    //punteros pared gemela
                    m_pParedEncima.pParedGemela = null;
                    m_pParedConexion.pParedGemela = m_pParedConexionDebajo;
                    m_pParedConexionDebajo.pParedGemela = m_pParedConexion;

                    m_pSecDebajo.ActivaFlags(SAFlags.SA_SECTOR_BICHOS);
                    m_pSecEncima.DesactivaFlags(SAFlags.SA_SECTOR_FLOTA_HELIBICHO);

                    m_fAltura[0] = m_fAlturaMax[0];
                    m_fAltura[1] = m_fAlturaMax[1];
                    // Holds the rising sequence on its last frame, at length minus 1.
                    m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_RAMPA_SUBIR, (int)(m_uNumTicksUp - 1), 1);
                    //ACTUALIZA CAMINOS HUEVOS
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecDebajo);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecEncima);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecConexion);

                    m_pBicho.Anim_Quieto(true);
                    break;
                }
            case RAMPA_ABAJO:
                {
                    //cambiamos punteros
                    m_pParedEncima.pOtroSector = m_pSecConexion;
                    m_pParedConexion.pOtroSector = m_pSecEncima;
                    m_pParedConexionDebajo.pOtroSector = null;
                    //punteros pared gemela
                    m_pParedEncima.pParedGemela = m_pParedConexion;
                    m_pParedConexion.pParedGemela = m_pParedEncima;
                    m_pParedConexionDebajo.pParedGemela = null;

                    m_pSecDebajo.DesactivaFlags(SAFlags.SA_SECTOR_BICHOS);
                    m_pSecEncima.ActivaFlags(SAFlags.SA_SECTOR_FLOTA_HELIBICHO);

                    m_fAltura[0] = m_fAlturaMin[0];
                    m_fAltura[1] = m_fAlturaMin[1];

                    if (aResetAnimFlag)
                    {
                        m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_RAMPA_BAJAR, (int)(m_uNumTicksDn - 1), 1);
                    }

                    //ACTUALIZA CAMINOS HUEVOS
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecDebajo);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecEncima);
                    PathManager.PM_ProcessChange_PorHuevos_Sector(m_pSecConexion);

                    m_pBicho.Anim_Quieto(true);
                    break;
                }
            case RAMPA_SUBIENDO:
            case RAMPA_BAJANDO:
                // While moving, only the animator is changed; the links stay as the message left
                // them.
                m_pBicho.Anim_Quieto(false);
                break;
        }

        //ACTUALIZA PAREDES
        aPAux[m_uIndiceParedAnt].Z1 = m_fAltura[0];
        aPAux[m_uIndicePared].Z0 = m_fAltura[0];
        aPAux[m_uIndicePared].Z1 = m_fAltura[1];
        aPAux[m_uIndiceParedPos].Z0 = m_fAltura[1];


        // The plane has to be rebuilt after the wall heights change, because it is computed from
        // the walls' Z0 values.
        ActualizaSectorEncima();
        ActualizaVolumen();
    }

    /// <summary>
    /// Builds the plane through the start point and Z0 of the upper sector's first three walls,
    /// then scales its x, y and dist terms by -1/z, giving the coefficients of height as a function
    /// of x and y.
    /// </summary>
    void ActualizaSectorEncima()
    {
        TPared[] aPAux = m_pSecEncima.GetParedes();

        //Calculo de la ecuacion del plano del sector
        TVector3 v1 = new TVector3(), v2 = new TVector3(), v3 = new TVector3();
        SetVector(ref v1, aPAux[0].GetCoordInicial().x, aPAux[0].GetCoordInicial().y, aPAux[0].Z0);
        SetVector(ref v2, aPAux[1].GetCoordInicial().x, aPAux[1].GetCoordInicial().y, aPAux[1].Z0);
        SetVector(ref v3, aPAux[2].GetCoordInicial().x, aPAux[2].GetCoordInicial().y, aPAux[2].Z0);

        TPlane3 sPlane = new TPlane3();
        SetNormalizedPlane(ref sPlane, v1, v2, v3);

        float fM = -1.0f / sPlane.z;
        m_pSecEncima.EcuacionPlano[0] = fM * sPlane.x;
        m_pSecEncima.EcuacionPlano[1] = fM * sPlane.y;
        m_pSecEncima.EcuacionPlano[2] = fM * sPlane.dist;
    }

    /// <summary>
    /// In ARRIBA, this sets a fixed render box widened by 40 on x past the cap's far corner and
    /// forces a sort position. In any other state, it caps the render volume with the plane through
    /// the three cap points and removes the forced sort position.
    /// </summary>
    void ActualizaVolumen()
    {
        uint uEstado = m_Info.m_uEstado;

        TVector3 vAux;
        switch (uEstado)
        {
            case RAMPA_ARRIBA:
                {
                    vAux = m_pBicho.m_DescPos.Posicion;
                    // The sort position is the bicho's position with z set 5 below the first cap
                    // point.
                    vAux.z = m_aTapa[0].z - 5;

                    m_pBicho.GetAnimador().Anim_SetVolRenderCaja(5, m_aTapa[0].x, m_aTapa[2].x + 40, m_aTapa[0].y, m_aTapa[2].y);
                    m_pBicho.Anim_FuerzaPosOrdenacion(vAux);
                    break;
                }
            default:
                {

                    // Limits the third cap point's height to the first one's: with a cap z of 80,
                    // a current height of 50 gives 50, and a current height of 100 gives 80.
                    m_aTapa[2].z = ((m_fAltura[0] > m_aTapa[0].z) ? m_aTapa[0].z : m_fAltura[0]);
                    TPlane3 plAux = new TPlane3();
                    SetPlane(ref plAux, m_aTapa[0], m_aTapa[1], m_aTapa[2]);

                    //VOL RENDER BICHO + PLANO para la orden
                    m_pBicho.GetAnimador().Anim_SetVolRenderCaja(5, m_aTapa[0].x, m_aTapa[2].x, m_aTapa[0].y, m_aTapa[2].y);
                    m_pBicho.GetAnimador().Anim_SetCapVolRender(plAux);
                    m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
                    break;
                }
        }



    }

    /// <summary>
    /// Scans the bicho hash cells that cover the upper sector's x/y bounds. Each bicho whose sector
    /// is the upper one gets its z replaced by the sector's height at its position.
    /// </summary>
    void ActualizaBichos()
    {
        CHashBicho pHashBicho = m_pSecEncima.GetMapa().GetHashBichos();

        TVectorI2 pInicioHash = pHashBicho.GetIJCelda(m_pSecEncima.GetMinX(), m_pSecEncima.GetMinY());
        TVectorI2 pFinHash = pHashBicho.GetIJCelda(m_pSecEncima.GetMaxX(), m_pSecEncima.GetMaxY());

        for (int i = pInicioHash.x; i <= pFinHash.x; i++)
        {
            for (int j = pInicioHash.y; j <= pFinHash.y; j++)
            {
                //Recorremos esta celda
                CDynamicSet<CBicho> pSetBichosTemp = pHashBicho.GetBichosCelda(new TVectorI2(i, j));
                if (pSetBichosTemp != null)
                {
                    CBicho[] apBichosTemp = pSetBichosTemp.m_paElementos;
                    int iCuenta = pSetBichosTemp.Cuenta();
                    for (int k = 0; k < iCuenta; k++)
                    {
                        CBicho pBicho = apBichosTemp[k];
                        if (pBicho.GetSector() == m_pSecEncima)
                        {
                            TVector3 vPos = pBicho.m_DescPos.Posicion;
                            // Only bichos from 10 below the current height up to 10 above the
                            // maximum are moved; with a current height of 50 and a maximum of 100,
                            // that means z from 40 to 110.
                            if (((vPos.z >= (m_fAltura[0] - 10)) && (vPos.z <= (m_fAlturaMax[0] + 10))))
                            {
                                vPos.z = m_pSecEncima.GetAltura(vPos);
                                pBicho.SetPos(vPos);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves every bicho whose sector is the lower one to m_PosEscape and m_pSecEscape; it does
    /// nothing when no escape sector is configured.
    /// </summary>
    void QuitaBichosAbajo()
    {
        if (m_pSecEscape != null)
        {
            CHashBicho pHashBicho = m_pSecDebajo.GetMapa().GetHashBichos();

            TVectorI2 pInicioHash = pHashBicho.GetIJCelda(m_pSecDebajo.GetMinX(), m_pSecDebajo.GetMinY());
            TVectorI2 pFinHash = pHashBicho.GetIJCelda(m_pSecDebajo.GetMaxX(), m_pSecDebajo.GetMaxY());

            for (int i = pInicioHash.x; i <= pFinHash.x; i++)
            {
                for (int j = pInicioHash.y; j <= pFinHash.y; j++)
                {
                    CDynamicSet<CBicho> pSetBichosTemp = pHashBicho.GetBichosCelda(new TVectorI2(i, j));
                    if (pSetBichosTemp != null)
                    {
                        if (!pSetBichosTemp.IsVacio())
                        {
                            CBicho[] apBichosTemp = pSetBichosTemp.m_paElementos;
                            int iCuenta = pSetBichosTemp.Cuenta();
                            for (int k = 0; k < iCuenta; k++)
                            {
                                CBicho pBicho = apBichosTemp[k];
                                // The hash cells can reach past the sector's bounds, so this check
                                // leaves bichos of other sectors where they are.
                                if (pBicho.GetSector() == m_pSecDebajo)
                                {
                                    pBicho.SetPos(m_PosEscape);
                                    pBicho.SetSector(m_pSecEscape);
                                }
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// The same calls both write and read, so their order defines the saved data and has to stay
    /// fixed. The fields are handled only when IsOk is true after the base step.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Clears the references before reading, so they stay null if the base step leaves the
            // component not OK.
            BorraVars();
        }
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_Info.Serialise(_pRW);

            m_pParedConexion = _pRW.savPtr(m_pParedConexion);
            m_pParedEncima = _pRW.savPtr(m_pParedEncima);
            m_pParedConexionDebajo = _pRW.savPtr(m_pParedConexionDebajo);

            //los sectores vienen del monitor, el que ya tiene puesto el mapa, por lo que no necesita el mapa
            m_pSecEncima = _pRW.savPtr(m_pSecEncima);
            m_pSecDebajo = _pRW.savPtr(m_pSecDebajo);
            m_pSecConexion = _pRW.savPtr(m_pSecConexion);
            m_pSecPlataforma = _pRW.savPtr(m_pSecPlataforma);
            m_pSecEscape = _pRW.savPtr(m_pSecEscape);

            m_PosEscape = _pRW.savType(m_PosEscape);
            m_fSaltoOriginal = _pRW.savType(m_fSaltoOriginal);

            m_fIncrementoUp = _pRW.savStandardSerialise(m_fIncrementoUp);
            m_fIncrementoDn = _pRW.savStandardSerialise(m_fIncrementoDn);
            m_fAltura = _pRW.savStandardSerialise(m_fAltura);
            m_fAlturaMin = _pRW.savStandardSerialise(m_fAlturaMin);
            m_fAlturaMax = _pRW.savStandardSerialise(m_fAlturaMax);

            m_aTapa = _pRW.savStandardSerialise(m_aTapa);
            m_uIndicePared = _pRW.savType(m_uIndicePared);
            m_uIndiceParedAnt = _pRW.savType(m_uIndiceParedAnt);
            m_uIndiceParedPos = _pRW.savType(m_uIndiceParedPos);
            m_uNumTicksUp = _pRW.savType(m_uNumTicksUp);
            m_uNumTicksDn = _pRW.savType(m_uNumTicksDn);
            m_uTick = _pRW.savType(m_uTick);
        }
        return 0;
    }

    /// <summary>
    /// Skipped when the bicho has no ABI instance; it is called at the end of PostInit and
    /// PostCarga.
    /// </summary>
    void ApplyAbiBodges()
    {
        // Get ABI instance and override a couple of Abi settings.
        AbiInstance abiInstance = m_pBicho.GetAbiInstance();

        if (abiInstance != null)
        {

            // Force all of the materials on the ABI model to use our mask shader.
            abiInstance.GetModelRender().SetShaders(World.Instance().m_maskBackgroundShader);

            // Move all of the geometry onto the mask only layer so the backbuffer can trivially 
            // contain a 'shadow caster' mask.
            abiInstance.GetModelRender().SetOverriderLayer(World.layerMaskShadow);

            // Enable shadow casting.
            abiInstance.SetDisableShadowCasting(false, false);
        }
    }

}
