/// <summary>
/// Runs, once per tick, a state machine that keeps the attached CBicho moving around m_pDueno (the
/// CBicho named by the DUENO key), plays free animation sequences and one of two preloaded sounds,
/// and reacts to MSG_TE_SILBO and MSG_ESPECIAL_LEFTCLICK. Run advances m_pPathTool, then calls
/// CompruebaLadrar and the Run_ handler chosen by m_uEstado. Handlers read timers, m_pDueno's
/// movement and the path tool's GetEstado, and they change state only through PonEnEstado, which
/// does each state's entry work. Target points come from CalculaPuntoAlQueIrABicho, built around a
/// CBicho from the shared m_VectorOffset, and CalculaSiCorro and Pri_CompruebaEstaLejosDelDueno set
/// m_bCorre from shortest-path lengths. Attach must follow Init, because Init's End and BorraVars
/// drop any earlier path tool, and Serialise reads and writes the fields in one fixed order.
/// </summary>
public class CComporWhisky : CCompor
{
    /// <summary>
    /// This value is compared against Dist2Vector results, so it is a squared threshold: m_pDueno
    /// counts as moved once it is more than 5 units (the square root of 25) away from
    /// m_UltimaPosDueno.
    /// </summary>
    private const float MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2 = 25f;
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_SEGUIR_ANDANDO2 = 10000f;
        //distancia2, no distancia.
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_SEGUIR_CORRIENDO2 = 20000f;
        //distancia2, no distancia.
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_DE_DUENO_PARA_SEGUIRLE = 70f;
        //-------------------------------------------------------------------//
        private const float MIN_DISTANCIA_DE_DUENO_PARA_SEGUIRLE = 50f;
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_DE_DUENO_PARA_IR_A_PUNTO = 350f;
        //-------------------------------------------------------------------//
        private const float MIN_DISTANCIA_DE_DUENO_PARA_IR_A_PUNTO = 75f;
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_DE_SI_MISMO = 500f;
        //-------------------------------------------------------------------//
        private const float MIN_DISTANCIA_DE_SI_MISMO = 150f;
        //-------------------------------------------------------------------//
        private const float MIN_DISTANCIA_PARA_ENCARARSE2 = 400f;
        //distancia2, no distancia.
        //-------------------------------------------------------------------//
        private const float DISTANCIA_PARA_ENCARASE = 15f;
        //-------------------------------------------------------------------//
        private const float ANGULO_MARGEN_ENCARAR = 5f;
        //-------------------------------------------------------------------//
        private const float VEL_WHISKY_CORRIENDO = 5.5f;
        //-------------------------------------------------------------------//
        private const float VEL_WHISKY_ANDANDO = 2f;
        //-------------------------------------------------------------------//
        private const float MAX_DISTANCIA_DE_BICHO_QUE_SILBO = 70f;
        //-------------------------------------------------------------------//
        private const float MIN_DISTANCIA_DE_BICHO_QUE_SILBO = 50f;
        //-------------------------------------------------------------------//
        private const int TIEMPO_ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO = 250;
        //-------------------------------------------------------------------//
        private CRandom m_Random = new CRandom();
        //-------------------------------------------------------------------//
    private enum TEstado
        {
        /// <summary>
        /// m_uEstado holds one of these values. Run dispatches on it, and CompruebaLadrar,
        /// AtiendeSilbido and GestionaMensajeEspecial branch on it. Serialise stores it as a byte,
        /// so the explicit numbers must stay below 256 and keep their values for saved data to load
        /// into the same state.
        /// </summary>
        SIGUIENDO_DUENO = 0,
        QUIETO_CON_DUENO_DEPIE = 1,
        QUIETO_CON_DUENO_SENTANDOSE = 2,
        QUIETO_CON_DUENO_SENTADO = 3,
        QUIETO_CON_DUENO_LEVANTANDOSE = 4,
        NO_PUEDO_LLEGAR = 5,
        ENCARANDOSE = 6,
        QUIETO_CON_DUENO_YENDO_A_PUNTO = 7,
        /// <summary>
        /// Run does no work in this state and AtiendeSilbido ignores MSG_TE_SILBO in it. Within
        /// this class, only PonEnEstado's MUERTO case sets it.
        /// </summary>
        MUERTO = 8,
        SENTANDOSE_PARA_SIEMPRE = 9,
        /// <summary>
        /// Its Run handler is empty, so the CBicho stays here until MSG_TE_SILBO arrives or a
        /// left-click message moves it to QUIETO_CON_DUENO_LEVANTANDOSE.
        /// </summary>
        SENTADO_PARA_SIEMPRE = 10,
        YENDO_A_BICHO_QUE_ME_SILBO = 11,
        ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO = 12,
        LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO = 13
        }
        //-------------------------------------------------------------------//
        private TEstado m_uEstado;
        /// <summary>
        /// Init reads this from the DUENO key. While m_pDueno is null, Run looks the token up again
        /// on every tick.
        /// </summary>
        private string m_szTokenDueno;
        private CBicho m_pDueno;
        /// <summary>
        /// RecibeMensaje sets this before calling AtiendeSilbido. The YENDO_A_BICHO_QUE_ME_SILBO
        /// entry in PonEnEstado uses it as the centre of its target point.
        /// </summary>
        private CBicho m_pBichoQueMeSilbo;
        /// <summary>
        /// Chooses m_fVelCorrer over m_fVelAndar for the next move. Para and
        /// Pri_CompruebaEstaLejosDelDueno clear it; Pri_CompruebaEstaLejosDelDueno and
        /// CalculaSiCorro set it when the shortest path is long enough.
        /// </summary>
        private bool m_bCorre;
        /// <summary>
        /// Attach creates and attaches it, LiberaVars destroys it, and Run advances it at the start
        /// of every tick. Its GetEstado result drives most of the state handlers.
        /// </summary>
        private CPathTool m_pPathTool;
        /// <summary>
        /// Holds the sector of m_pDueno (or of its habitaculo) that the last follow path was
        /// planned for. CompruebaActualizaBichoAlQueSigo repaths when this changes, and a null
        /// value makes any non-null sector count as a change.
        /// </summary>
        private TSector m_pSectorDueno;
        /// <summary>
        /// Holds a snapshot of m_pDueno's position. It is taken on entering QUIETO_CON_DUENO_DEPIE
        /// and after each successful repath while following, and every movement check compares the
        /// current position with it. BorraVars sets it to zero.
        /// </summary>
        private TVector3 m_UltimaPosDueno;
        /// <summary>
        /// These come from the VELANDAR and VELCORRER keys. Init replaces a zero or missing value
        /// with VEL_WHISKY_ANDANDO (2) or VEL_WHISKY_CORRIENDO (5.5).
        /// </summary>
        private float m_fVelAndar;
        private float m_fVelCorrer;
        //-------------------------------------------------------------------//
        private int m_iTiempoQuietoDePie;
        /// <summary>
        /// Counts down the ticks spent in ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO. Its entry in
        /// PonEnEstado loads it from TIEMPO_ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO.
        /// </summary>
        private int m_iTiempo_EsperandoJuntoABichoQueMeSilbo;
        private int m_iTiempoQuietoSentado;
        /// <summary>
        /// Holds the ticks left in the current free animation sequence, loaded from
        /// Anim_GetLongitudSecuencia when a sequence starts. The matching handler switches state on
        /// the first tick that finds it at zero or below.
        /// </summary>
        private int m_iTiempoSecuencia;
        /// <summary>
        /// Counts down to the next Ladra call. CompruebaLadrar decrements it only in the states it
        /// handles, so in all other states it keeps its value.
        /// </summary>
        private int m_iTiempoParaLadrar;
        //-------------------------------------------------------------------//
        private bool m_bHeLadradoSentado;
        //-------------------------------------------------------------------//
        private TVectorCyl m_VectorOffset;
        //-------------------------------------------------------------------//
        public CComporWhisky()
        {
        }
        //-------------------------------------------------------------------//
    public override int Init(CMsb pMsb)
        {
            // End destroys any path tool left from an earlier Init and Attach before BorraVars
            // nulls the fields. Attach must therefore be called again after every Init.
            End();
            int iResultado = 0;
            BorraVars();
            //Llama a la clase base virtual
            iResultado = base.Init(pMsb);
            if (iResultado == Base.RET_OK)
            {
                // If the DUENO key is absent, the token is empty, and Run keeps looking up that
                // token on every tick while m_pDueno stays null.
                m_szTokenDueno = pMsb.FindKeyedStr("DUENO", "");
                //--------------------------------//
                //Velocidades
                m_fVelAndar = pMsb.FindKeyedFloat("VELANDAR", 0);
                // FindKeyedFloat is given 0 as its default, so a missing key and an explicit zero
                // both fall back to the constants below. A negative value is kept as it is.
                m_fVelCorrer = pMsb.FindKeyedFloat("VELCORRER", 0);
                //--------------------------------//
                if(m_fVelAndar == 0)
                    m_fVelAndar = VEL_WHISKY_ANDANDO;
                if(m_fVelCorrer == 0)
                    m_fVelCorrer = VEL_WHISKY_CORRIENDO;
                //--------------------------------//
                //Ruidos ladrar
                if(iResultado == Base.RET_OK)
                {
                    // Both sounds that Ladra can pick are preloaded here. The second is tried only
                    // if the first succeeds, and the first failure code becomes Init's result.
                    iResultado = Globals.g_pMundo.GetpSonidosFisicos().PreloadSound(Base.STR2FLI('P', 'E', 'R', '1'));
                    if(iResultado == Base.RET_OK)
                        iResultado = Globals.g_pMundo.GetpSonidosFisicos().PreloadSound(Base.STR2FLI('P', 'E', 'R', '2'));
                }//fin -if(iResultado == Base.RET_OK)-
            }//fin -if(iResultado == Base.RET_OK)-
            //---------------------------------------------------------------//
            return iResultado;
        }
        //-------------------------------------------------------------------//
    public override void End()
        {
            // Does nothing unless IsOk holds, so a second End, or an End before a successful Init,
            // has no effect. Otherwise it destroys the path tool and then lets the base class
            // finish.
            if(IsOk())
            {
                LiberaVars();
                base.End();
            }//fin -if(IsOk())-
        }
        //-------------------------------------------------------------------//
    public override void Run()
        {
            // The path tool advances before any state logic, so the GetEstado values that the
            // handlers read reflect this tick's progress.
            m_pPathTool.Run();
            if(m_pDueno == null)
            {
                // The lookup repeats on every tick until it returns a CBicho. State handling
                // begins on the following tick.
                m_pDueno = Globals.g_pMundo.GetBichoPorToken(m_szTokenDueno, true);
                // GetRandUnsigned takes the maximum first and the minimum second, as the 30-100
                // note in PonEnEstado shows. The first Ladra call therefore waits 300 to 1000
                // ticks.
                m_iTiempoParaLadrar = (int) m_Random.GetRandUnsigned(1000, 300);
                m_bHeLadradoSentado = false;
            }
            else
            {
                // Runs before the state handler, so the countdown checks use the state left by the
                // previous tick.
                CompruebaLadrar();
                switch(m_uEstado)
                {
                case TEstado.QUIETO_CON_DUENO_DEPIE:
                    Run_QuietoConDuenoDePie();
                    break;
                case TEstado.QUIETO_CON_DUENO_SENTANDOSE:
                    Run_QuietoConDuenoSentandose();
                    break;
                case TEstado.QUIETO_CON_DUENO_SENTADO:
                    Run_QuietoConDuenoSentado();
                    break;
                case TEstado.QUIETO_CON_DUENO_LEVANTANDOSE:
                    Run_QuietoConDuenoLevantandose();
                    break;
                case TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO:
                    Run_QuietoConDuenoYendoAPunto();
                    break;
                case TEstado.SIGUIENDO_DUENO:
                    Run_SiguiendoDueno();
                    break;
                case TEstado.NO_PUEDO_LLEGAR:
                    Run_NoPuedoLlegar();
                    break;
                case TEstado.ENCARANDOSE:
                    Run_Encarandose();
                    break;
                case TEstado.SENTANDOSE_PARA_SIEMPRE:
                    Run_SentandoseParaSiempre();
                    break;
                case TEstado.SENTADO_PARA_SIEMPRE:
                    Run_SentadoParaSiempre();
                    break;
                case TEstado.YENDO_A_BICHO_QUE_ME_SILBO:
                    Run_YendoABichoQueMeSilbo();
                    break;
                case TEstado.ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO:
                    Run_EsperandoJuntoABichoQueMeSilbo();
                    break;
                case TEstado.LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO:
                    Run_LevantandoseParaIrABichoQueMeSilbo();
                    break;
                case TEstado.MUERTO:
                    break;
                }
            }
        }
        //-------------------------------------------------------------------//
    public override void RecibeMensaje(int iMensaje, object objParam)
        {
            // Any message other than these two is ignored.
            switch((TMensaje) iMensaje)
            {
            case TMensaje.MSG_TE_SILBO:
                //---------------------//
                m_pBichoQueMeSilbo = (CBicho) objParam;
                AtiendeSilbido();
                //---------------------//
                break;
            case TMensaje.MSG_ESPECIAL_LEFTCLICK:
                GestionaMensajeEspecial();
                break;
            }
        }
        //-------------------------------------------------------------------//
    public override int Attach(CBicho pBicho)
        {
            // Each step below runs only if the previous one returned RET_OK, and the first failure
            // code is what Attach returns.
            int iResultado = base.Attach(pBicho);
            if(iResultado == Base.RET_OK)
            {
                // PM_CreatePathTool fills m_pPathTool through the reference. Init and Attach on
                // the new tool then bind it to the same CBicho.
                iResultado = PathManager.PM_CreatePathTool(ref m_pPathTool);
                if(m_pPathTool != null && iResultado == Base.RET_OK)
                {
                    iResultado = m_pPathTool.Init();
                    if(iResultado == Base.RET_OK)
                    {
                        iResultado = m_pPathTool.Attach(pBicho);
                    }//fin -if(iResultado == 0)-
                }//fin -if(m_pPathTool != null)-
                if(iResultado == Base.RET_OK)
                {
                    // m_Random is initialised from the CBicho's token. This step is skipped if any
                    // path-tool step failed.
                    iResultado = m_Random.Init(m_pBicho.GetToken());
                }
                //------------------------------------//
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_EXAMINABLE);
                m_pBicho.GetMotor().MuerePorIniciativaPropia(false);
                m_pBicho.GetFlagsVisibilidad().Set(22);
                //------------------------------------//
            }//fin -if(iResultado == Base.RET_OK)-
            return iResultado;
        }
        //-------------------------------------------------------------------//
    public override void Detach()
        {
            // Only the CBicho reference is dropped; the path tool stays alive until End calls
            // LiberaVars.
            m_pBicho = null;
        }
        //-------------------------------------------------------------------//
    public void BorraVars()
        {
            // The starting state is QUIETO_CON_DUENO_DEPIE with its timer at zero, so the first
            // handled tick makes a decision at once instead of waiting out a countdown.
            m_uEstado = TEstado.QUIETO_CON_DUENO_DEPIE;
            m_szTokenDueno = "";
            m_pDueno = null;
            m_pBichoQueMeSilbo = null;
            //--------------------//
            m_bCorre = false;
            //--------------------//
            m_pPathTool = null;
            m_pSectorDueno = null;
            m_UltimaPosDueno = TVector3.Zero;
            //----------------------------//
            m_iTiempoQuietoDePie = 0;
            m_iTiempoQuietoSentado = 0;
            m_iTiempo_EsperandoJuntoABichoQueMeSilbo = 0;
            m_iTiempoSecuencia = 0;
            m_iTiempoParaLadrar = 0;
            // The speeds and m_VectorOffset are not reset here. Init reloads the speeds, and each
            // move entry writes a fresh offset before using it.
            m_bHeLadradoSentado = false;
            //--------------------//        
        }//fin -BorraVars-
        //-------------------------------------------------------------------//
    public void LiberaVars()
        {
            // Called only from End, and only while IsOk holds.
            PathManager.PM_DestroyPathTool(ref m_pPathTool);
        }
        //-------------------------------------------------------------------//
    public int MiSav(ISavRW _pRW)
        {
            // The field is passed by reference, so when loading, the reader can put the restored
            // path tool into it.
            _pRW.savSerialiseInstance(ref m_pPathTool);
            return Base.RET_OK;
        }
        //-------------------------------------------------------------------//
    public override int Serialise(ISavRW _pRW)
        {
            // When loading, the fields are reset first, so anything the stream does not cover
            // starts from the BorraVars defaults.
            if(_pRW.IsReading())
            {
                BorraVars();
            }//fin -if(_pRW.IsReading())-
            // The base data comes first in the stream. The member block below is processed only if
            // the base leaves the object IsOk.
            base.Serialise(_pRW);
            if(IsOk())
            {                
                //--------------------//
                //E/S miembros
                m_uEstado = (TEstado) _pRW.savType((byte) m_uEstado);
                m_szTokenDueno = _pRW.savStandardSerialise(m_szTokenDueno);
                m_pDueno = _pRW.savPtr(m_pDueno);
                m_pBichoQueMeSilbo = _pRW.savPtr(m_pBichoQueMeSilbo);
                //--------------------//
                m_bCorre = _pRW.savType(m_bCorre);
                //--------------------//
                m_pSectorDueno = _pRW.savPtr(m_pSectorDueno);
                m_UltimaPosDueno = _pRW.savType(m_UltimaPosDueno);
                m_fVelAndar = _pRW.savType(m_fVelAndar);
                m_fVelCorrer = _pRW.savType(m_fVelCorrer);
                //----------------------------//
                m_iTiempoQuietoDePie = _pRW.savType(m_iTiempoQuietoDePie);
                m_iTiempo_EsperandoJuntoABichoQueMeSilbo = _pRW.savType(m_iTiempo_EsperandoJuntoABichoQueMeSilbo);
                m_iTiempoQuietoSentado = _pRW.savType(m_iTiempoQuietoSentado);
                m_iTiempoSecuencia = _pRW.savType(m_iTiempoSecuencia);
                m_iTiempoParaLadrar = _pRW.savType(m_iTiempoParaLadrar);
                m_bHeLadradoSentado = _pRW.savType(m_bHeLadradoSentado);
                //----------------------------//
                //Clases
                m_Random.Serialise(_pRW);
                //----------------------------//
                //Structs
                m_VectorOffset = _pRW.savType(m_VectorOffset);
                //----------------------------//
                MiSav(_pRW);
            }//fin -if(IsOk())-
            // Returns RET_OK in every case, whatever the base call or the IsOk check gave.
            return Base.RET_OK;
        }
        //-------------------------------------------------------------------//
        private void Run_QuietoConDuenoDePie()
        {
            // Nothing happens while m_pDueno is dead. The state and its timer stay as they are,
            // but CompruebaLadrar keeps running the sound countdown.
            if(m_pDueno != null && !m_pDueno.EstaMuerto())
            {
                // The snapshot is not refreshed in this handler. Once m_pDueno has moved, the
                // path-length check therefore runs again on every tick until the state changes.
                if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)
                {
                    //El dueno se ha movido.
                    bool bLejos = false;
                    // A non-zero result means no path to m_pDueno was found, and that leads to
                    // NO_PUEDO_LLEGAR.
                    if(Pri_CompruebaEstaLejosDelDueno(ref bLejos) == 0)
                    {
                        if(bLejos)
                        {
                            //Estamos lejos del dueno.
                            PonEnEstado(TEstado.SIGUIENDO_DUENO);
                        }
                        else
                        {
                            //Estamos cerca del dueno.
                            if(m_iTiempoQuietoDePie <= 0)
                            {
                                // The 30-100 tick wait drawn on entry has run out, so a random 0
                                // or 1 now chooses the next state.
                                CompruebaQueHacerMientrasQuieto();
                            }
                            else
                            {
                                //------------//
                                m_iTiempoQuietoDePie--;
                                //------------//
                            }//fin -if(m_iTiempoQuietoDePie <= 0)-
                        }
                    }
                    else
                    {
                        PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                    }
                }
                else
                {
                    if(m_iTiempoQuietoDePie <= 0)
                    {
                        CompruebaQueHacerMientrasQuieto();
                    }
                    else
                    {
                        //------------//
                        m_iTiempoQuietoDePie--;
                        //------------//
                    }//fin -if(m_iTiempoQuietoDePie <= 0)-
                }//fin -if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)-
            }
        }
        //-------------------------------------------------------------------//
        private void Run_QuietoConDuenoSentandose()
        {        
            // Waits out the sequence length loaded on entry. For example, with a length of 3 the
            // counter goes 3, 2, 1, 0, and the switch happens on the fourth tick.
            if(m_iTiempoSecuencia <= 0)
            {
                PonEnEstado(TEstado.QUIETO_CON_DUENO_SENTADO);
            }
            else
            {
                //----------//
                m_iTiempoSecuencia--;
                //----------//
            }//fin -if(m_iTiempoSecuencia <= 0)-
        }
        //-------------------------------------------------------------------//
        private void Run_QuietoConDuenoSentado()
        {
            // Every way out of this state goes through QUIETO_CON_DUENO_LEVANTANDOSE, which plays
            // sequence 477 first. A long path, a failed path check and an expired 50-300 tick
            // timer all lead there.
            if(m_pDueno != null)
            {
                //-------------//
                //Distancia Dueno
                bool bLejos = false;
                //-------------//
                if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)
                {
                    //El dueno se ha movido.
                    if(Pri_CompruebaEstaLejosDelDueno(ref bLejos)== 0)
                    {
                        if(bLejos)
                        {
                            //Estamos lejos del dueno.
                            PonEnEstado(TEstado.QUIETO_CON_DUENO_LEVANTANDOSE);
                        }
                        else
                        {
                            //Estamos cerca del dueno.
                            if(m_iTiempoQuietoSentado <= 0)
                            {
                                // When m_pDueno is near, the CBicho stays in this state until the
                                // timer runs out, even though m_pDueno moved.
                                PonEnEstado(TEstado.QUIETO_CON_DUENO_LEVANTANDOSE);
                            }
                            else
                            {
                                //-------------//
                                m_iTiempoQuietoSentado--;
                                //-------------//
                            }
                        }//fin -if(bLejos)-
                    }
                    else
                    {
                        //No he podido comprobar -Pri_CompruebaEstaLejosDelDueno-.
                        //Lo primero es ponerse de pie
                        //---------------------------//
                        PonEnEstado(TEstado.QUIETO_CON_DUENO_LEVANTANDOSE);
                    }
                }
                else
                {
                    //Estoy sentado y el dueno sigue en su sitio.
                    if(m_iTiempoQuietoSentado <= 0)
                    {
                        PonEnEstado(TEstado.QUIETO_CON_DUENO_LEVANTANDOSE);
                    }
                    else
                    {
                        //-------------//
                        m_iTiempoQuietoSentado--;
                        //-------------//
                    }//fin -if(m_iTiempoQuietoSentado <= 0)-
                }//fin -if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)-
            }//fin -if(m_pDueno != null)-
        }
        //-------------------------------------------------------------------//
        private void Run_QuietoConDuenoLevantandose()
        {
            // The decision waits until the count for sequence 477 is used up.
            if(m_iTiempoSecuencia <= 0)
            {
                //--------------//
                //Para que el animador se libere de la secuencia libre.
                m_pBicho.Anim_QuitaSecLibre();
                //--------------//
                if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)
                {
                    //El dueno se ha movido
                    //---------------------//
                    bool bLejos = false;
                    //---------------------//
                    if(Pri_CompruebaEstaLejosDelDueno(ref bLejos) == 0)
                    {
                        // A far m_pDueno is followed directly, with the m_bCorre value that the
                        // check just set.
                        if(bLejos)
                        {
                            //Estamos lejos del dueno.
                            PonEnEstado(TEstado.SIGUIENDO_DUENO);
                        }
                        else
                        {
                            //Estamos cerca del dueno.
                            PonEnEstado(TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO);
                        }//fin -if(bLejos)-
                    }
                    else
                    {
                        //El algoritmo de comprobar lejania ha ido mal
                        PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                    }
                }
                else
                {
                    //El dueno no se ha movido
                    PonEnEstado(TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO);
                }//fin -if(Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)-
            }
            else
            {
                //----------//
                m_iTiempoSecuencia--;
                //----------//
            }//fin -if(m_iTiempoSecuencia <= 0)-
        }
        //-------------------------------------------------------------------//
        private void Run_SiguiendoDueno()
        {
            // Any other path-tool state leaves this handler idle for the tick.
            switch(m_pPathTool.GetEstado())
            {
            // Arriving does not end the follow by itself: CompruebaSiHayQueEncararseADueno either
            // goes to QUIETO_CON_DUENO_DEPIE or starts the short ENCARANDOSE step.
            case TPathFollowerEstado.PFOL_CUMPLIDO:
                //Llega a su objetivo.
                //--------------------//
                CompruebaSiHayQueEncararseADueno();
                //--------------------//
                break;
            case TPathFollowerEstado.PFOL_FALLADO:
                //Imposible encontrar un path a su objetivo
                //-----------------------------------------//
                PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                //-----------------------------------------//
                break;
            // While the path runs, the target is refreshed whenever m_pDueno moves or changes
            // sector.
            case TPathFollowerEstado.PFOL_EJECUTANDO:
                //PATH en marcha, todo correcto.
                //------------------------------//
                CompruebaActualizaBichoAlQueSigo();
                //------------------------------//
                break;
            }//fin -switch(m_pPathTool.GetEstado())-
        }
        //-------------------------------------------------------------------//
        private void Run_NoPuedoLlegar()
        {
            // Waits for the move started on entry to end. While the path tool is still executing,
            // nothing changes.
            TPathFollowerEstado uEstado = m_pPathTool.GetEstado();
            switch(uEstado)
            {
            case TPathFollowerEstado.PFOL_CUMPLIDO:
                //Ha llegado a donde queria llegar.
                //----------------------------------//
                bool bLejos = false;
                // A non-zero result means no path to m_pDueno exists. The state is kept, and
                // another random point around this CBicho is tried, so the CBicho keeps moving
                // until a path appears.
                if(Pri_CompruebaEstaLejosDelDueno(ref bLejos) == 0)
                {
                    if(bLejos)
                    {
                        //Estamos lejos del dueno.
                        //------------------------//
                        PonEnEstado(TEstado.SIGUIENDO_DUENO);
                        //------------------------//
                    }
                    else
                    {
                        //Estamos cerca del dueno.
                        //------------------------//
                        PonEnEstado(TEstado.QUIETO_CON_DUENO_DEPIE);
                        //------------------------//
                    }//fin -if(bLejos)-
                }
                else
                {
                    //El algoritmo de comprobar lejania ha ido mal
                    VeAUnaPosicionOffsetDelPerro();
                }//fin -if(Pri_CompruebaEstaLejosDelDueno(bLejos) == 0)-
                //----------//
                break;
            // A failed move also picks a new point 150-500 units away, so this state repeats until
            // a move completes.
            case TPathFollowerEstado.PFOL_FALLADO:
                //No puede llegar a su destino.
                //Intenta buscar un destino que este mas cerca.
                VeAUnaPosicionOffsetDelPerro();
                //---------------//
                break;
            }//fin -switch(uEstado)-
        }
        //-------------------------------------------------------------------//
        private void Run_Encarandose()
        {
            TPathFollowerEstado uEstado = m_pPathTool.GetEstado();
            switch(uEstado)
            {
            // The short ENCARANDOSE step ends the same way whether it completed or failed.
            case TPathFollowerEstado.PFOL_CUMPLIDO:
            case TPathFollowerEstado.PFOL_FALLADO:
                PonEnEstado(TEstado.QUIETO_CON_DUENO_DEPIE);
                break;
            }//fin -switch(uEstado)-
        }
        //-------------------------------------------------------------------//
        private void Run_QuietoConDuenoYendoAPunto()
        {
            TPathFollowerEstado uEstado = m_pPathTool.GetEstado();
            switch(uEstado)
            {
            // Completion and failure of the move to the random point are handled alike: a far
            // m_pDueno is followed, and otherwise the ENCARANDOSE check runs.
            case TPathFollowerEstado.PFOL_CUMPLIDO:
            case TPathFollowerEstado.PFOL_FALLADO:
                if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)
                {
                    //El dueno se ha movido
                    bool bLejos = false;
                    if(Pri_CompruebaEstaLejosDelDueno(ref bLejos)== 0)
                    {
                        if(bLejos)
                        {
                            //Estamos lejos del dueno.
                            PonEnEstado(TEstado.SIGUIENDO_DUENO);
                        }
                        else
                        {
                            //Estamos cerca del dueno.
                            CompruebaSiHayQueEncararseADueno();
                        }//fin -if(bLejos)-
                    }
                    else
                    {
                        //El algoritmo de comprobar lejania ha ido mal
                        PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                    }
                }
                else
                {
                    //El dueno no se ha movido
                    CompruebaSiHayQueEncararseADueno();
                }//fin -if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, m_pDueno.GetPos()) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)-
                break;
            }//fin -switch(uEstado)-
        }
        //-------------------------------------------------------------------//
        private void Run_SentandoseParaSiempre()
        {
            // Uses the same countdown as Run_QuietoConDuenoSentandose but ends in
            // SENTADO_PARA_SIEMPRE instead.
            if(m_iTiempoSecuencia <= 0)
            {
                PonEnEstado(TEstado.SENTADO_PARA_SIEMPRE);
            }
            else
            {
                //----------//
                m_iTiempoSecuencia--;
                //----------//
            }//fin -if(m_iTiempoSecuencia <= 0)-
        }
        //-------------------------------------------------------------------//
        private void Run_SentadoParaSiempre()
        {
            
        }
        //-------------------------------------------------------------------//
        private void Run_YendoABichoQueMeSilbo()
        {
            // Unlike the other handlers, a failed path to m_pBichoQueMeSilbo returns to
            // SIGUIENDO_DUENO instead of going to NO_PUEDO_LLEGAR.
            switch(m_pPathTool.GetEstado())
            {
            case TPathFollowerEstado.PFOL_CUMPLIDO:
                PonEnEstado(TEstado.ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO);
                break;
            case TPathFollowerEstado.PFOL_FALLADO:
                PonEnEstado(TEstado.SIGUIENDO_DUENO);
                break;
            case TPathFollowerEstado.PFOL_EJECUTANDO:
                break;
            }//fin -switch(m_pPathTool.GetEstado())-
        }
        //-------------------------------------------------------------------//
        private void Run_EsperandoJuntoABichoQueMeSilbo()
        {
            // The timer is decremented before the test, so a start value of 250 gives exactly 250
            // ticks. The test-then-decrement timers elsewhere take one extra tick.
            m_iTiempo_EsperandoJuntoABichoQueMeSilbo--;
            if(m_iTiempo_EsperandoJuntoABichoQueMeSilbo <= 0)
            {
                PonEnEstado(TEstado.SIGUIENDO_DUENO);
            }
        }
        //-------------------------------------------------------------------//
        private void Run_LevantandoseParaIrABichoQueMeSilbo()
        {
            // Counts down the sequence 477 that was started by AtiendeSilbido or by the
            // QUIETO_CON_DUENO_LEVANTANDOSE entry, because this state's own entry sets no timer.
            if(m_iTiempoSecuencia <= 0)
            {
                //--------------//
                //Para que el animador se libere de la secuencia de Levantandose.
                m_pBicho.Anim_QuitaSecLibre();
                //--------------//
                PonEnEstado(TEstado.YENDO_A_BICHO_QUE_ME_SILBO);
            }
            else
            {
                //----------//
                m_iTiempoSecuencia--;
                //----------//
            }//fin -if(m_iTiempoSecuencia <= 0)-
        }
        //-------------------------------------------------------------------//
        private void PonEnEstado(TEstado EstadoNuevo)
        {
            // This is where m_uEstado changes at runtime, and each case does that state's entry
            // work. Several cases fall back to NO_PUEDO_LLEGAR by recursion when a move cannot
            // start. The NO_PUEDO_LLEGAR entry ignores the result of its move, so the recursion
            // stops there.
            switch(EstadoNuevo)
            {
            //-------------------------------------------------------------------//
            case TEstado.SIGUIENDO_DUENO:
                // m_bCorre still holds whatever the last Pri_CompruebaEstaLejosDelDueno left, so a
                // long path found there makes the follow start at m_fVelCorrer.
                if(SigueA(m_pDueno, m_bCorre) == 0)
                {
                    m_uEstado = TEstado.SIGUIENDO_DUENO;
                }
                else
                {
                    //El algoritmo ha ido mal y no lo ha podido poner en estado de SIGUIENDO_DUENO.
                    PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                }
                break;
            //-------------------------------------------------------------------//
            case TEstado.QUIETO_CON_DUENO_DEPIE:
                m_uEstado = TEstado.QUIETO_CON_DUENO_DEPIE;
                m_iTiempoQuietoDePie = (int)m_Random.GetRandUnsigned(100, 30);//30-100
                m_UltimaPosDueno = m_pDueno.GetPos();
                // Clearing m_pSectorDueno makes the next follow treat m_pDueno's sector as
                // changed. Para stops any move and clears m_bCorre.
                m_pSectorDueno = null;
                Para();
                break;
            //-------------------------------------------------------------------//
            case TEstado.QUIETO_CON_DUENO_SENTANDOSE:
                Para();
                m_uEstado = TEstado.QUIETO_CON_DUENO_SENTANDOSE;
                // The counter is loaded before the sequence starts, and
                // Run_QuietoConDuenoSentandose counts it down.
                m_iTiempoSecuencia = m_pBicho.Anim_GetLongitudSecuencia(478u);
                m_pBicho.Anim_SetSecLibre(478u, -1f, 1f);
                break;
            //-------------------------------------------------------------------//
            case TEstado.QUIETO_CON_DUENO_SENTADO:
                m_uEstado = TEstado.QUIETO_CON_DUENO_SENTADO;
                m_iTiempoQuietoSentado = (int)m_Random.GetRandUnsigned(300, 50);//50-300
                // The delay for Ladra is drawn between 30 and iResta, so sequence 475 plus two
                // ticks ends before the state's timer does. For example, a 200-tick timer and a
                // 40-tick sequence give an iResta of 158, so Ladra fires 30 to 158 ticks in and
                // the sequence ends by tick 198.
                int iResta = m_iTiempoQuietoSentado - 
                    m_pBicho.Anim_GetLongitudSecuencia(475u) - 2;
                m_iTiempoParaLadrar = (int)m_Random.GetRandUnsigned((uint)iResta, 30);
                //---------------------//
                m_bHeLadradoSentado = false;
                //---------------------//
                break;
            //-------------------------------------------------------------------//
            case TEstado.QUIETO_CON_DUENO_LEVANTANDOSE:
                //---------------------------------------------------------------//
                m_uEstado = TEstado.QUIETO_CON_DUENO_LEVANTANDOSE;
                // Entering this state also restarts the countdown for Ladra at 300 to 1000 ticks.
                m_iTiempoSecuencia = m_pBicho.Anim_GetLongitudSecuencia(477u);
                m_pBicho.Anim_SetSecLibre(477u, -1f, 1f);
                //------------------------------//
                m_iTiempoParaLadrar = (int)m_Random.GetRandUnsigned(1000, 300);
                //---------------------//
                break;
            //-------------------------------------------------------------------//
            case TEstado.NO_PUEDO_LLEGAR:
                m_uEstado = TEstado.NO_PUEDO_LLEGAR;
                // The state is set before the move, so the null-m_pDueno guard in
                // CalculaPuntoAlQueIrABicho sees NO_PUEDO_LLEGAR and does not call back into this
                // case.
                VeAUnaPosicionOffsetDelPerro();
                break;
            //-------------------------------------------------------------------//
            case TEstado.ENCARANDOSE:
                m_uEstado = TEstado.ENCARANDOSE;
                VeAPosicionDeEncararseADueno();
                break;
            //-------------------------------------------------------------------//
            case TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO:
                //---------------------------//
                m_uEstado = TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO;
                // Picks a random angle from 0 to 360 and a distance from 75 to 350 around
                // m_pDueno. CalculaPuntoAlQueIrABicho measures the angle from m_pDueno's own
                // facing.
                m_VectorOffset.Ang.SetGrados(m_Random.GetRandFloat(360, 0));
                m_VectorOffset.Dist = m_Random.GetRandFloat(MAX_DISTANCIA_DE_DUENO_PARA_IR_A_PUNTO,
                    MIN_DISTANCIA_DE_DUENO_PARA_IR_A_PUNTO);
                m_VectorOffset.Altura = 0;
                //--------------//                                   
                TVector3 Final = new TVector3();
                TSector pSectFinal = null;
                CalculaPuntoAlQueIrABicho(m_pDueno, ref Final, ref pSectFinal);
                // CalculaSiCorro can only switch m_bCorre on, so for a short path the flag keeps
                // the value left by earlier checks.
                CalculaSiCorro(Final, pSectFinal);
                //--------------//
                float fVelocidad = m_bCorre? m_fVelCorrer : m_fVelAndar;
                uint uOpcion = 1;
                if(m_pPathTool.Mueve(pSectFinal, Final, fVelocidad, TTipoMovilidad.TMOV_ALIADO, 
                    m_bCorre, uOpcion) != 0)
                {
                    //No se ha podido iniciar el movimiento. Se pone en estado de NO_PUEDO_LLEGAR
                    PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                }
                break;
            //-------------------------------------------------------------------//
            case TEstado.SENTANDOSE_PARA_SIEMPRE:
                m_uEstado = TEstado.SENTANDOSE_PARA_SIEMPRE;
                // Stops any move before the sequence starts, just as the
                // QUIETO_CON_DUENO_SENTANDOSE entry does with the same sequence 478.
                Para();
                m_iTiempoSecuencia = m_pBicho.Anim_GetLongitudSecuencia(478u);
                m_pBicho.Anim_SetSecLibre(478u, -1f, 1f);
                break;
            //-------------------------------------------------------------------//
            case TEstado.SENTADO_PARA_SIEMPRE:
                m_uEstado = TEstado.SENTADO_PARA_SIEMPRE;
                break;
            //-------------------------------------------------------------------//
            case TEstado.MUERTO:
                m_uEstado = TEstado.MUERTO;
                // Stops the path and clears m_bCorre; after this, Run does no further work.
                Para();
                break;
            //-------------------------------------------------------------------//
            case TEstado.YENDO_A_BICHO_QUE_ME_SILBO:
                m_uEstado = TEstado.YENDO_A_BICHO_QUE_ME_SILBO;
                //-------------//
                TVector3 FinalSilbo = new TVector3();
                TSector ppSectFinalSilbo = null;
                // Picks an offset of 50 to 70 units around m_pBichoQueMeSilbo, with the angle
                // measured from that CBicho's facing.
                m_VectorOffset.Ang.SetGrados(m_Random.GetRandFloat(360f, 0f));
                m_VectorOffset.Dist = m_Random.GetRandFloat(
                    MAX_DISTANCIA_DE_BICHO_QUE_SILBO, MIN_DISTANCIA_DE_BICHO_QUE_SILBO);
                m_VectorOffset.Altura = 0.0F;
                CalculaPuntoAlQueIrABicho(m_pBichoQueMeSilbo, ref FinalSilbo, ref ppSectFinalSilbo);
                CalculaSiCorro(FinalSilbo, ppSectFinalSilbo);
                float fVelocidadSilbo = m_bCorre? m_fVelCorrer : m_fVelAndar;
                uint uOpcionSilbo = 1;
                if(m_pPathTool.Mueve(ppSectFinalSilbo, FinalSilbo, fVelocidadSilbo,
                    TTipoMovilidad.TMOV_ALIADO, m_bCorre, uOpcionSilbo) != 0)
                {
                    //No se ha podido iniciar el movimiento. Se pone en estado de NO_PUEDO_LLEGAR
                    PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                }
                break;
            //-------------------------------------------------------------------//
            case TEstado.ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO:
                // Sets a fixed wait of 250 ticks, after which Run_EsperandoJuntoABichoQueMeSilbo
                // goes to SIGUIENDO_DUENO.
                m_iTiempo_EsperandoJuntoABichoQueMeSilbo = TIEMPO_ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO;
                m_uEstado = TEstado.ESPERANDO_JUNTO_A_BICHO_QUE_ME_SILBO;
                break;
            //-------------------------------------------------------------------//
            case TEstado.LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO:
                // Only the state changes here. The caller must first load m_iTiempoSecuencia and
                // start sequence 477, as AtiendeSilbido does.
                m_uEstado = TEstado.LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO;
                break;
            }//fin -switch(EstadoNuevo)-
        }
        //-------------------------------------------------------------------//
        private int SigueA(CBicho pBicho, bool bCorriendo)
        {
            // Returns 0 once a move has started, and 1 when pBicho is null or Mueve fails.
            // PonEnEstado turns a 1 into NO_PUEDO_LLEGAR.
            int iResultado = 1;
            if(pBicho != null)
            {
                //-------------//
                m_VectorOffset.Ang.SetGrados(m_Random.GetRandFloat(360f, 0f));
                // The offset is 50 to 70 units, and the target point is always built around
                // m_pDueno. pBicho only gates the call and is passed to SetNoEmpujarA.
                m_VectorOffset.Dist = m_Random.GetRandFloat(
                    MAX_DISTANCIA_DE_DUENO_PARA_SEGUIRLE, MIN_DISTANCIA_DE_DUENO_PARA_SEGUIRLE);
                m_VectorOffset.Altura = 0.0F;
                //--------------//                                   
                TVector3 Final = new TVector3();
                TSector pSectFinal = null;
                CalculaPuntoAlQueIrABicho(m_pDueno, ref Final, ref pSectFinal);
                //--------------//
                float fVelocidad = bCorriendo? m_fVelCorrer : m_fVelAndar;
                bool bCorreSigue = bCorriendo;
                uint uOpcion = 1;
                //--------------//
                if(m_pPathTool.Mueve(pSectFinal, Final, fVelocidad, TTipoMovilidad.TMOV_ALIADO, 
                    bCorreSigue, uOpcion) == 0)
                {
                    m_pBicho.GetMotor().SetNoEmpujarA(pBicho);
                    iResultado = 0;
                }
                else
                {
                    //No se ha podido iniciar el movimiento. Se pone en estado de NO_PUEDO_LLEGAR
                    iResultado = 1;
                }
            }//fin -if(pBicho != null)-
            return iResultado;
        }//fin -SigueA-
        //-------------------------------------------------------------------//
        private void Para()
        {
            // Every stop also clears m_bCorre, so the next move uses m_fVelAndar unless a
            // path-length check sets the flag again.
            m_pPathTool.Para();
            m_bCorre = false;
        }
        //-------------------------------------------------------------------//
        private void CompruebaActualizaBichoAlQueSigo()
        {
            // Starts false, so a null m_pDueno ends in the Para and NO_PUEDO_LLEGAR block at the
            // bottom.
            bool bSigoObjetivo = false;
            if(m_pDueno != null)
            {
                TVector3 PosicionDueno = m_pDueno.GetPos();
                TSector pSectorDueno = m_pDueno.GetSector();
                //El bicho esta dentro de un habitaculo.
                CBicho pDuenoHabitaculo = m_pDueno.GetBichoHabitaculoEnElQueEsta();
                // When m_pDueno is inside a habitaculo, the position and sector of that habitaculo
                // are tracked instead.
                if(pDuenoHabitaculo != null)
                {
                    PosicionDueno = pDuenoHabitaculo.GetPos();
                    pSectorDueno = pDuenoHabitaculo.GetSector();
                }
                //-------------//                                   
                bool bCorreSigue = m_bCorre;
                // The speed and run flag are read before CalculaSiCorro runs below, so any switch
                // to running that it makes applies from the next move.
                float fVelocidad = m_bCorre? m_fVelCorrer : m_fVelAndar;
                //-------------//
                //Lo estoy siguiendo.
                if(m_pBicho.GetSector() == pSectorDueno)
                {//Estamos en el mismo sector
                    //No he llegado a poder encararme todavia,
                    //por lo tanto comprobare si me he movido
                    if(GlobalMembers.Dist2Vector(m_UltimaPosDueno, PosicionDueno) > MINIMA_DISTANCIA_PARA_DECIDIR_QUE_SE_HA_MOVIDO2)
                    {//El dueno se ha movido.
                        // Reached when both CBicho are in the same sector and m_pDueno has moved
                        // more than 5 units. The new target reuses the offset that SigueA last
                        // chose, and the snapshot is refreshed only if Mueve succeeds.
                        TVector3 Final = new TVector3();
                        TSector pSectFinal = null;
                        CalculaPuntoAlQueIrABicho(m_pDueno, ref Final, ref pSectFinal);
                        CalculaSiCorro(Final, pSectFinal);
                        if(m_pPathTool.Mueve(pSectFinal, Final, fVelocidad, 
                            TTipoMovilidad.TMOV_ALIADO, 
                            bCorreSigue, 1, 1) == 0)
                        {
                            bSigoObjetivo = true;
                            //--------//
                            m_pSectorDueno = pSectorDueno;
                            m_UltimaPosDueno = PosicionDueno;
                        }
                        else
                        {
                            //No se ha podido iniciar el movimiento. Se pone en estado de NO_PUEDO_LLEGAR
                            PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
                        }
                    }
                    else
                    {//No se ha movido.
                        bSigoObjetivo = true;
                    }
                }//fin -if(m_pBicho.GetSector() == pSectorDueno)-
                //Si estamos en diferentes sectores, seguro que ha ocurrido algun
                //evento. Supondre que el dueno se ha movido y actualizare mi destino.
                else if(pSectorDueno != m_pSectorDueno)
                {//El dueno ha cambiado de sector, por lo tanto vuelvo
                    //a comprobar hacia donde me tengo que dirigir.
                    TVector3 Final = new TVector3();
                    // Reached when the sectors differ and m_pDueno's sector is no longer
                    // m_pSectorDueno. The path is rebuilt toward the new sector, and a failed
                    // Mueve falls through to the stop block below.
                    TSector pSectFinal = null;
                    CalculaPuntoAlQueIrABicho(m_pDueno, ref Final, ref pSectFinal);
                    CalculaSiCorro(Final, pSectFinal);
                    if(m_pPathTool.Mueve(pSectFinal, Final, fVelocidad,
                        TTipoMovilidad.TMOV_ALIADO,
                        bCorreSigue, 1, 1) == 0)
                    {
                        bSigoObjetivo = true;
                        //---------------//
                        m_pSectorDueno = pSectorDueno;
                        m_UltimaPosDueno = PosicionDueno;
                    }
                    else
                    {
                        bSigoObjetivo = false;
                    }
                }
                else
                {
                    // The sectors differ but m_pDueno's sector matches the stored one, so the
                    // current path is kept.
                    bSigoObjetivo = true;
                }//fin -if(m_pBicho.GetSector() == pSectorDueno)-
                //-------------//
            }//fin -if(m_pDueno != null)-
            if(!bSigoObjetivo)
            {
                // Clearing the stored sector makes the next follow treat any sector as new.
                m_pSectorDueno = null;
                Para();
                PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
            }
        }
        //-------------------------------------------------------------------//
        private void CalculaPuntoAlQueIrABicho(CBicho pBicho, ref TVector3 pPosicionFinal,
            ref TSector ppSectorFinal)
        {
            // The guard checks m_pDueno even when pBicho is a different CBicho. The target is
            // pBicho's position (or its habitaculo's) plus m_VectorOffset, turned by pBicho's
            // angle.
            if(m_pDueno != null)
            {
                //--------------//
                TVector3 PosicionDuenoOrg = pBicho.GetPos();
                TSector pSectorDuenoOrg = pBicho.GetSector();
                //--------------//
                //El bicho esta dentro de un habitaculo.
                //---------------------------------------//
                CBicho pDuenoHabitaculo = pBicho.GetBichoHabitaculoEnElQueEsta();
                // The last argument of the trace is m_pDueno, or the habitaculo when pBicho is
                // inside one.
                CBicho pBichoParaTestRayo = m_pDueno;
                if(pDuenoHabitaculo != null)
                {
                    PosicionDuenoOrg = pDuenoHabitaculo.GetPos();
                    pSectorDuenoOrg = pDuenoHabitaculo.GetSector();
                    pBichoParaTestRayo = pDuenoHabitaculo;
                }
                //--------------//
                TVector3 PosicionDestinoTeorica = new TVector3();
                // AddVector applies the cylindrical offset (angle, distance and height) relative
                // to pBicho.GetAngulo().
                GlobalMembers.AddVector(ref PosicionDestinoTeorica, PosicionDuenoOrg, 
                    pBicho.GetAngulo(), m_VectorOffset);
                TVector3 PosicionDuenoMovida = new TVector3();
                TSector pSectorFinal = null;
                //------------------------------//
                pPosicionFinal = PosicionDestinoTeorica;
                //------------------------------//
                bool bResultado = pSectorDuenoOrg.GetMapa().TraceLineMoveConMovilidadYEsquivables(
                    PosicionDuenoOrg, PosicionDestinoTeorica, 
                    pSectorDuenoOrg, TTipoMovilidad.TMOV_ALIADO, 
                    ref pSectorFinal, 
                    ref PosicionDuenoMovida, null, 
                    pBichoParaTestRayo);
                //------------------------------//
                ppSectorFinal = pSectorFinal;
                //------------------------------//
                if(!bResultado)
                {
                    // When the trace from the origin to the calculated point returns false, the
                    // point the trace reached replaces the target. The output sector always comes
                    // from the trace.
                    pPosicionFinal = PosicionDuenoMovida;
                }
            }
            else
            {//No tiene bicho al que seguir.
                // The state check stops the recursion: PonEnEstado(NO_PUEDO_LLEGAR) calls
                // VeAUnaPosicionOffsetDelPerro, which calls back into this method.
                if(m_uEstado != TEstado.NO_PUEDO_LLEGAR)
                    PonEnEstado(TEstado.NO_PUEDO_LLEGAR);
            }
        }
        //-------------------------------------------------------------------//
        private void CalculaSiCorro(TVector3 pPosicionFinal, TSector pSectorFinal)
        {
            // Plans the paths to the target and measures the shortest one, squaring its length to
            // compare it with the squared constant. For example, a 150-unit path gives 22500,
            // which is over 20000, so m_bCorre becomes true; a 140-unit path gives 19600 and
            // leaves the flag unchanged.
            float fVelocidad = m_bCorre? m_fVelCorrer : m_fVelAndar;
            bool bCorreSigue = m_bCorre;
            uint uOpcion = 1;
            if(m_pPathTool.BeginMultiPath(TTipoMovilidad.TMOV_ALIADO, fVelocidad, bCorreSigue, uOpcion, 0f) == 0)
            {
                m_pPathTool.CalcPath(pSectorFinal, pPosicionFinal);
                //--------//
                CGeometricPath pPath = m_pPathTool.ChoosePath(CPathTool.TPolSeleccion.POL_ELMASCORTO);
                if(pPath != null)
                {
                    float fLen2 = pPath.CalcLen();
                    fLen2 *= fLen2;
                    if(fLen2 > MAX_DISTANCIA_SEGUIR_CORRIENDO2)
                    {
                        m_bCorre = true;
                    }//fin -if(fLen2 > MAX_DISTANCIA_SEGUIR_CORRIENDO2)-
                }//fin -if(pPath != null)-
                //--------//
            }//fin -if(BeginMultiPath)-
            // EndMultiPath runs whether or not BeginMultiPath succeeded.
            m_pPathTool.EndMultiPath();
        }
        //-------------------------------------------------------------------//
        private void CompruebaSiHayQueEncararseADueno()
        {
            TVector3 PosicionYo = m_pBicho.GetPos();
            TVector3 PosicionMiDueno = m_pDueno.GetPos();
            // If the CBicho faces m_pDueno within ANGULO_MARGEN_ENCARAR (5), or the squared
            // distance is at most 400 (20 units), the result is QUIETO_CON_DUENO_DEPIE; otherwise
            // the ENCARANDOSE step starts. For example, at 25 units the squared distance is 625,
            // so only the facing test can avoid the step.
            if(Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pDueno, 
                ANGULO_MARGEN_ENCARAR) || 
                GlobalMembers.Dist2Vector(PosicionMiDueno, PosicionYo) <= MIN_DISTANCIA_PARA_ENCARARSE2)
            {
                //Ya estoy encarado o he llegado lo bastante cerca
                //--------------------------------------------------//
                PonEnEstado(TEstado.QUIETO_CON_DUENO_DEPIE);
                //--------------------------------------------------//
            }
            else
            {
                PonEnEstado(TEstado.ENCARANDOSE);
            }//fin -if(Misc.CompruebaEstaEncaradoABicho-
        }
        //-------------------------------------------------------------------//
        private void VeAUnaPosicionOffsetDelPerro()
        {
            //-------------//
            m_VectorOffset.Ang.SetGrados(m_Random.GetRandFloat(360, 0));
            // Picks an offset of 150 to 500 units around this CBicho itself, turned by its own
            // angle.
            m_VectorOffset.Dist = m_Random.GetRandFloat(MAX_DISTANCIA_DE_SI_MISMO, 
                MIN_DISTANCIA_DE_SI_MISMO);
            m_VectorOffset.Altura = 0.0F;
            //--------------//                                   
            TVector3 Final = new TVector3();
            TSector pSectFinal = null;                
            CalculaPuntoAlQueIrABicho(m_pBicho, ref Final, ref pSectFinal);
            CalculaSiCorro(Final, pSectFinal);
            //--------------//
            float fVelocidad = m_bCorre? m_fVelCorrer : m_fVelAndar;
            uint uOpcion = 1;
            // The Mueve result is not checked; Run_NoPuedoLlegar reacts to whatever state the path
            // tool reports on later ticks.
            m_pPathTool.Mueve(pSectFinal, Final, fVelocidad,
                TTipoMovilidad.TMOV_ALIADO,
                m_bCorre, uOpcion);
        }//fin -VeAUnaPosicionOffsetDelPerro-
        //-------------------------------------------------------------------//
        private void VeAPosicionDeEncararseADueno()
        {
            // The target is a point 15 units from this CBicho along the unit direction toward
            // m_pDueno (or its habitaculo). For example, with m_pDueno 100 units due east, the
            // point lies 15 units east.
            TVector3 PosicionDestino = m_pDueno.GetPos();
            TSector pSectorDestino = m_pDueno.GetSector();
            //El dueno esta dentro de un habitaculo.
            CBicho pDuenoHabitaculo = m_pDueno.GetBichoHabitaculoEnElQueEsta();
            if(pDuenoHabitaculo != null)
            {
                PosicionDestino = pDuenoHabitaculo.GetPos();
                pSectorDestino = pDuenoHabitaculo.GetSector();
            }
            //--------------//
            TVector3 DireccionAlDueno = new TVector3();
            TVector3 FinalEnVacio = new TVector3();
            TSector pSectorFinal = m_pBicho.GetSector();
            //-------------//
            GlobalMembers.SubVector(ref DireccionAlDueno, PosicionDestino, m_pBicho.GetPos());
            GlobalMembers.NormalizeVector(ref DireccionAlDueno);
            //-------------//
            TVector3 Escalado = new TVector3();
            GlobalMembers.ScaleVector(ref Escalado, DireccionAlDueno, DISTANCIA_PARA_ENCARASE);
            GlobalMembers.AddVector(ref FinalEnVacio, m_pBicho.GetPos(), Escalado);
            //-------------//
            pSectorFinal = pSectorDestino.GetMapa().FindSectorCercano(
                    PosicionDestino, FinalEnVacio, pSectorDestino);
            // If no valid sector is found for that point, or if Mueve fails, the step is dropped
            // and the state becomes QUIETO_CON_DUENO_DEPIE. The step always moves at m_fVelAndar
            // with running off.
            if(pSectorFinal == null || !CSEC.SectorEsValido(pSectorFinal, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0))
            {
                //---------------------------------------------------//
                PonEnEstado(TEstado.QUIETO_CON_DUENO_DEPIE);
                //---------------------------------------------------//
            }
            else
            {
                //-------------//
                if(m_pPathTool.Mueve(pSectorFinal, FinalEnVacio, m_fVelAndar,TTipoMovilidad.TMOV_ALIADO,
                    false, 1, 1) != 0)
                {
                    //---------------------------------------------------//
                    PonEnEstado(TEstado.QUIETO_CON_DUENO_DEPIE);
                    //---------------------------------------------------//                            
                }
                //-------------//                                    
            }//fin -if(pSectorFinal == 0)-
        }
        //-------------------------------------------------------------------//
        private void CompruebaQueHacerMientrasQuieto()
        {
            // GetRandUnsigned(1, 0) returns 0 or 1, which picks QUIETO_CON_DUENO_SENTANDOSE or a
            // random point around m_pDueno.
            uint uAleatorio = m_Random.GetRandUnsigned(1, 0);
            switch(uAleatorio)
            {
            case 0:
                PonEnEstado(TEstado.QUIETO_CON_DUENO_SENTANDOSE);
                break;
            case 1:
                PonEnEstado(TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO);
                break;
            }
        }
        //-------------------------------------------------------------------//
        private void CompruebaLadrar()
        {
            // States not listed here neither decrement the countdown nor call Ladra, so the
            // countdown pauses in them.
            switch(m_uEstado)
            {
            case TEstado.SIGUIENDO_DUENO:
            case TEstado.QUIETO_CON_DUENO_DEPIE:
            case TEstado.NO_PUEDO_LLEGAR:
            case TEstado.ENCARANDOSE:
            case TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO:
                if(m_iTiempoParaLadrar <= 0)
                {
                    // After Ladra fires, the next delay is drawn from 300 to 1000 ticks.
                    Ladra();
                    m_iTiempoParaLadrar = (int)m_Random.GetRandUnsigned(1000, 300);
                }
                else
                {
                    m_iTiempoParaLadrar--;
                }
                break;
            // Ladra fires at most once per entry into this state. Sequence 475 starts together
            // with it, and m_bHeLadradoSentado then blocks repeats and stops the countdown until
            // the state's entry clears the flag.
            case TEstado.QUIETO_CON_DUENO_SENTADO:
                if(m_iTiempoParaLadrar <= 0 && !m_bHeLadradoSentado)
                {
                    m_pBicho.Anim_SetSecLibre(475u, -1f, 1f);
                    Ladra();
                    m_bHeLadradoSentado = true;
                }
                else
                {
                    if(!m_bHeLadradoSentado)
                        m_iTiempoParaLadrar--;
                }
                break;
            }//fin -switch(m_uEstado)-
        }
        //-------------------------------------------------------------------//
        private void Ladra()
        {
            // Plays one of the two sounds that Init preloaded, at this CBicho's position and in
            // its escenario.
            uint uAleatorio = m_Random.GetRandUnsigned(1, 0);
            switch(uAleatorio)
            {
            case 0:
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('P', 'E', 'R', '1'), 
                    m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);
                break;
            case 1:
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('P', 'E', 'R', '2'), 
                    m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);
                break;
            }
        }
        //-------------------------------------------------------------------//
        private void AtiendeSilbido()
        {
            // From these four states, sequence 477 is started and its length loaded into
            // m_iTiempoSecuencia here, because the LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO entry
            // sets neither.
            switch(m_uEstado)
            {
            case TEstado.QUIETO_CON_DUENO_SENTANDOSE:
            case TEstado.QUIETO_CON_DUENO_SENTADO:
            case TEstado.SENTANDOSE_PARA_SIEMPRE:
            case TEstado.SENTADO_PARA_SIEMPRE:
                //-----------//
                m_iTiempoSecuencia = m_pBicho.Anim_GetLongitudSecuencia(477u);
                m_pBicho.Anim_SetSecLibre(477u, -1f, 1f);
                //-----------//
                PonEnEstado(TEstado.LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO);
                //------------//
                break;
            // Sequence 477 is already running, so its remaining count is kept and only the state
            // changes.
            case TEstado.QUIETO_CON_DUENO_LEVANTANDOSE:
                //-----------//
                PonEnEstado(TEstado.LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO);
                //------------//
                break;
            case TEstado.MUERTO:
                //Silbo estando muerto, no me muevo.
                break;
            // Any other state starts a move toward m_pBichoQueMeSilbo at once. This includes
            // LEVANTANDOSE_PARA_IR_A_BICHO_QUE_ME_SILBO, which then skips the rest of its count.
            default:
                PonEnEstado(TEstado.YENDO_A_BICHO_QUE_ME_SILBO);
                break;
            }//fin -switch(m_uEstado)-
        }
        //-------------------------------------------------------------------//
        private void GestionaMensajeEspecial()
        {
            // These six states go to SENTANDOSE_PARA_SIEMPRE, and SENTADO_PARA_SIEMPRE goes to
            // QUIETO_CON_DUENO_LEVANTANDOSE. In every other state, including those running a
            // sequence countdown, the click is ignored.
            switch(m_uEstado)
            {
            case TEstado.SIGUIENDO_DUENO:
            case TEstado.QUIETO_CON_DUENO_DEPIE:
            case TEstado.QUIETO_CON_DUENO_SENTADO:
            case TEstado.NO_PUEDO_LLEGAR:
            case TEstado.ENCARANDOSE:
            case TEstado.QUIETO_CON_DUENO_YENDO_A_PUNTO:
                PonEnEstado(TEstado.SENTANDOSE_PARA_SIEMPRE);
                break;
            case TEstado.SENTADO_PARA_SIEMPRE:
                PonEnEstado(TEstado.QUIETO_CON_DUENO_LEVANTANDOSE);
                break;
            }//fin -switch(m_uEstado)-
        }
        //-------------------------------------------------------------------//
        private int Pri_CompruebaEstaLejosDelDueno(ref bool pbLejos)
        {
            // Returns 0 with pbLejos set, or 1 when no path to m_pDueno exists. When m_pDueno is
            // null or BeginMultiPath fails, it returns 0 and leaves pbLejos as the caller passed
            // it, which every caller sets to false.
            int iResultado = 0;
            // Clearing m_pDueno's flag first means the speed below is always m_fVelAndar, and the
            // flag ends true only if this check finds a long path.
            m_bCorre = false;
            //Se comprueba si la distancia recorrida es mayor que la posible.
            if(m_pDueno != null)
            {
                TVector3 PosicionMiDueno = m_pDueno.GetPos();
                TSector pSectorMiDueno = m_pDueno.GetSector();
                //El dueno esta dentro de un habitaculo.
                CBicho pDuenoHabitaculo = m_pDueno.GetBichoHabitaculoEnElQueEsta();
                if(pDuenoHabitaculo != null)
                {
                    PosicionMiDueno = pDuenoHabitaculo.GetPos();
                    pSectorMiDueno = pDuenoHabitaculo.GetSector();
                }
                //-------------//
                float fVelocidad = m_bCorre? m_fVelCorrer : m_fVelAndar;
                bool bCorreSigue = m_bCorre;
                uint uOpcionPath = 1;
                if(m_pPathTool.BeginMultiPath(TTipoMovilidad.TMOV_ALIADO,fVelocidad,
                    bCorreSigue, uOpcionPath, 0f) == 0)
                {
                    m_pPathTool.CalcPath(pSectorMiDueno, PosicionMiDueno);
                    CGeometricPath pPath = m_pPathTool.ChoosePath(CPathTool.TPolSeleccion.POL_ELMASCORTO);
                    if(pPath != null)
                    {                        
                        // The length is squared to match the squared constants: more than 100
                        // units (10000) counts as far, and more than about 141.4 units (20000)
                        // also sets m_bCorre. For example, 120 units gives 14400, which is far but
                        // not enough to set m_bCorre.
                        float fLen2 = pPath.CalcLen();
                        fLen2 *= fLen2;
                        if(fLen2 > MAX_DISTANCIA_SEGUIR_ANDANDO2)
                        {
                            //Estamos lejos del dueno.
                            pbLejos = true;
                            if(fLen2 > MAX_DISTANCIA_SEGUIR_CORRIENDO2)
                            {
                                m_bCorre = true;
                            }
                        }
                        else
                        {
                            //Estamos cerca del dueno.
                            pbLejos = false;
                        }//fin -if(fLen2 > MAX_DISTANCIA_SEGUIR_ANDANDO2)-
                        //--------//
                        m_pPathTool.EndMultiPath();
                    }
                    else
                    {
                        //No existe ningun path, por lo que no se ha podido hacer la comprobación.
                        m_pPathTool.EndMultiPath();
                        // EndMultiPath has already been called in both branches before this result
                        // is returned.
                        iResultado = 1;
                    }//fin -if(pPath != null)-
                }//fin -if(BeginMultiPath() == 0)-
            }//fin -if(m_pDueno != null)-
            return iResultado;
        }
        //-------------------------------------------------------------------//
}
