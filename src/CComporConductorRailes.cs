/// <summary>
/// Drives a vehicle along rail routes and controls its turret. Init builds a route manager from the
/// "RUTAS" key and reads event identifiers from "EVENTOS_RUTA". PostInit registers those events
/// with the world's intendencia, so that MSG_TRIGGER later starts the route whose name matches the
/// event. The first active Run follows route 0. Later Runs advance the route, stop it once life
/// reaches zero, and sweep the view. While anyone is in view the route is paused and turret fire is
/// ordered; when the view empties, the route resumes and the turret is stopped. Serialise saves and
/// restores this state in a fixed order.
/// </summary>
public class CComporConductorRailes : CCompor
{
    #region Vars

    /// <summary>
    /// Created in Init and dropped again when Init fails or LiberaVars runs.
    /// </summary>
    private         CGestorRutasRailes          m_pGestorRutasRailes;
    /// <summary>
    /// The first flag stays true from BorraVars until the first active Run. m_bVeoAGente remembers
    /// the previous vision pass, so pause and unpause happen only on a change. m_bActivo is set
    /// only by a successful Init and is cleared when impacts bring life to zero.
    /// </summary>
    private         bool                        m_bPrimerRunSinEjecutar,
                                                m_bVeoAGente,
                                                m_bActivo;

    /// <summary>
    /// Radar sweep angle. The head is set to it, then it advances 5 degrees on each Run in which
    /// nobody is seen.
    /// </summary>
    private         TAngulo                     m_AnguloRadar;
    /// <summary>
    /// Count of entries in m_puEventosRuta. It is zero and the array is null when the key is
    /// missing or has no indexed entries.
    /// </summary>
    private         uint                        m_uCantidadDeEventosRuta;
    private         uint[]                      m_puEventosRuta;

    #endregion

    #region Contructor

    public CComporConductorRailes()
    {
        
    }

    #endregion

    #region Métodos públicos

    public override int Init(CMsb pMsb)
    {
        // End releases only when IsOk, so a repeated Init first tears down earlier state;
        // BorraVars then resets every field to its default.
        End();
        BorraVars();

        int iRetVal = Base.RET_FAIL;

        CMsb pMsbRutas = null;


        // The result stays RET_FAIL unless "RUTAS" exists and the route manager's Init returns
        // RET_OK. The events are read either way.
        if (base.Init(pMsb) == Base.RET_OK)
        {
            m_pGestorRutasRailes = new CGestorRutasRailes();
            if (m_pGestorRutasRailes != null)
            {
                pMsbRutas = pMsb.FindKey("RUTAS");

                if (pMsbRutas != null)
                {
                    iRetVal = m_pGestorRutasRailes.Init(pMsbRutas);
                }

                CMsb pMsbEv = pMsb.FindKey("EVENTOS_RUTA");
                if (pMsbEv != null)
                {
                    // With zero entries the array stays null and the loop below never runs.
                    m_uCantidadDeEventosRuta = (uint)pMsbEv.GetNumIndexed();
                    m_puEventosRuta = null;
                    if (m_uCantidadDeEventosRuta != 0)
                    {
                        m_puEventosRuta = new uint[m_uCantidadDeEventosRuta];
                    }

                    for (uint i = 0; i < m_uCantidadDeEventosRuta; i++)
                    {
                        // Each indexed entry's string is turned into an event identifier, in the
                        // same order.
                        string sCad = pMsbEv.GetByIndex((int)i).GetStr();
                        m_puEventosRuta[i] = Base.Str2Fli(sCad);
                    }

                }
            }
        }

        // On failure m_bActivo stays false, so Run does nothing for this component.
        if (iRetVal != Base.RET_OK)
        {
            base.End();
            m_pGestorRutasRailes = null;
        }
        else
        {
            m_bActivo = true;
        }

        return iRetVal;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        // Sólo si está activo
        if (m_bActivo == true)
        {
            // The first active call only starts route 0 and marks which visibility flags the view
            // detects. Route Run and vision handling begin on the next call.
            if(m_bPrimerRunSinEjecutar == true)
            {
                m_bPrimerRunSinEjecutar = false;
                m_pGestorRutasRailes.FollowRutaByIndex(0);
                if(m_pBicho.GetVista() != null)
                {
                    m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
                    m_pBicho.GetVista().GetFlagsAQuienVeo().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO);
                }
            }
            else
            {
                m_pGestorRutasRailes.Run();

                // Checked on every Run, so following stops even when life dropped by means other
                // than OnEresImpactado.
                if (m_pBicho.GetVidaActual() <= 0)
                {
                    m_pGestorRutasRailes.StopFollowing();
                }

                GestionVision();
            }
        }
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        MsgTypeContainer pMensajeValores = objParam as MsgTypeContainer;
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                {
                    // This message carries the passenger itself as the parameter, not a
                    // MsgTypeContainer.
                    OnPasajeroRecienEntradoPostCarga((CBicho)objParam);
                    break;
                }
            case TMensaje.MSG_CALAVERA:
                {
                    OnCalavera();
                    break;
                }
            case TMensaje.MSG_MUERTE:
                {
                    OnMuerte();
                    break;
                }
            case TMensaje.MSG_ERES_IMPACTADO:
                {
                    OnEresImpactado((TMsgImpacto)objParam);
                    break;
                }
            // Only MSG_TRIGGER reads the container's value; the two cases below are ignored on
            // purpose.
            case TMensaje.MSG_TRIGGER:
                OnTrigger(pMensajeValores.m_uint);
                break;
            case TMensaje.MSG_VISTOS_ALIADOS:
            case TMensaje.MSG_ORDEN_USUARIO:
                break;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        
        if (base.Attach(pBicho) == Base.RET_OK)
        {
            // Trace types are set only when the base attach succeeded, yet the method returns
            // RET_OK in every case.
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_ALEMAN);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
        }

        return Base.RET_OK;
    }

    public override void Detach()
    {
        base.Detach();
        m_pGestorRutasRailes.Detach();
    }
    #endregion

    #region Métodos privados

    private void BorraVars()
    {
        m_pGestorRutasRailes = null;
        m_bPrimerRunSinEjecutar = true;
        m_AnguloRadar = TAngulo.c_ZeroAng;
        m_bVeoAGente = false;
        m_bActivo = false;
        m_uCantidadDeEventosRuta = 0;
        m_puEventosRuta = null;
    }

    private void LiberaVars()
    {
        m_pGestorRutasRailes = null;
        m_puEventosRuta = null;
    }

    public override void PostInit()
    {
        // Registra posibles eventos
        for(uint i=0; i<m_uCantidadDeEventosRuta; i++)
        {
            // Registration is what makes the intendencia send MSG_TRIGGER for these events to this
            // bicho.
            Globals.g_pMundo.GetIntendencia().Registra(m_puEventosRuta[i], m_pBicho);
        }
    }

    public override void PostCarga()
    {
        //  Nada
    }
    private void OnPasajeroRecienEntradoPostCarga(CBicho pBicho)
    {
        // Only the first passenger gets linked. Once the manager holds a bicho, later passengers
        // are ignored and the vehicle is not placed again.
        if (m_pGestorRutasRailes.HayBichoLigado() == false &&
            m_pGestorRutasRailes.Attach(pBicho) == Base.RET_OK)
        {
            GestionRailes();
        }
    }

    private void OnCalavera()
    {
        m_pGestorRutasRailes.StopFollowing();
    }

    private void OnMuerte()
    {
        m_pGestorRutasRailes.StopFollowing();
    }

    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        CImpacto.TTipoDano eTipoDano = pImpacto.pImpacto.GetInfo().TipoDano;
        switch (eTipoDano)
        {
            case CImpacto.TTipoDano.TD_ENERGIA:
                {
                    // Energy damage subtracts iDano: life 100 with iDano 30 leaves 70. Any damage
                    // type not listed here leaves life unchanged.
                    m_pBicho.SetVidaActual(m_pBicho.GetVidaActual() - pImpacto.pImpacto.GetInfo().iDano);
                    break;
                }
            case CImpacto.TTipoDano.TD_MUERTE_INSTANTANEA:
            case CImpacto.TTipoDano.TD_UN_IMPACTO:
                {
                    m_pBicho.SetVidaActual(0);
                    break;
                }
        }

        // Clamps negative life to 0 and deactivates Run; the next failing check in Run is never
        // reached once m_bActivo is false.
        if (m_pBicho.GetVidaActual() <= 0)
        {
            m_pBicho.SetVidaActual(0);
            m_bActivo = false;
        }
    }

    private void OnTrigger(uint _uFli)
    {
        string _sEvento = Base.Fli2Str(_uFli);
        bool bNoBuscarMas = false;
        // The first matching identifier wins. The route is then looked up by the event's string
        // name, so route names must equal the event names.
        for(uint i=0; i<m_uCantidadDeEventosRuta && bNoBuscarMas==false; i++)
        {
            if(m_puEventosRuta[i] == _uFli)
            {
                m_pGestorRutasRailes.FollowRutaByName(_sEvento);
                bNoBuscarMas = true;
            }
        }
    }

    private void GestionVision()
    {
        // Acts only on transitions. The first frame with anyone in view pauses the route and fires
        // once; the first empty frame resumes the route and orders the turret to stop.
        if (m_pBicho.GetVista()!=null && m_pBicho.GetVista().GetConjuntoBichosViendose().Cuenta()!=0)
        {
            if (m_bVeoAGente == false)
            {
                m_bVeoAGente = true;
                m_pGestorRutasRailes.PauseFollowing();
                DisparaAlPrimeroQueVeas();
            }
        }
        else
        {
            if (m_bVeoAGente == true)
            {
                m_bVeoAGente = false;
                m_pGestorRutasRailes.UnpauseFollowing();
                m_pBicho.GetBichoHabitaculoEnElQueEsta().RecibeMensaje((int)TMensaje.MSG_TORRETA_ORDEN_STOP, null);
            }
        }

        // Sweeps only while nobody is seen. At 5 degrees per Run, a full turn takes 72 Runs.
        if (m_pBicho.GetVista()!=null && !m_bVeoAGente)
        {
            TAngulo AngGrados = new TAngulo();
            AngGrados.SetGrados(5.0f);
            m_pBicho.GetVista().SetAngCabeza(m_AnguloRadar);
            m_AnguloRadar.SetSuma(m_AnguloRadar,AngGrados);
        }
    }

    private void DisparaAlPrimeroQueVeas()
    {
        CDynamicSet<TBichoViendose> ListaBichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();
        // A fire order goes to the vehicle for every non-null bicho in view, not only the first
        // one.
        for(int i=0; i<ListaBichosViendose.Cuenta(); i++)
        {
            CBicho pBicho = ListaBichosViendose.GetpElem(i).pBicho;
            if (pBicho != null)
            {
                TVector3 pos = new TVector3();
                pos = pBicho.GetPos();
                    m_pBicho.GetBichoHabitaculoEnElQueEsta().RecibeMensaje((int)TMensaje.MSG_ORDEN_DISPARO_TORRETA, pos);
            }
        }

        
    }

    private void GestionRailes()
    {
        // The vehicle this bicho rides in. It is placed only when its motor is a rail motor.
        CBicho pMotorista = m_pBicho.GetBichoHabitaculoEnElQueEsta();

        if (pMotorista != null && pMotorista.GetMotor().GetTipoMotor()==CMotor.TIPO_MOTOR_RAIL)
        {
            // With predefined routes, the vehicle is set on the edge of node 0 of route 0, at that
            // node's lambda, in route 0's default direction. Otherwise it snaps to the rail
            // nearest its current position, sector and angle.
            if(m_pGestorRutasRailes.GetNumRutasPredefinidas() > 0)
            {
                
                CGestorRutasRailes.TNodoRutaPredefinida pRuta = m_pGestorRutasRailes.GetNodoRuta(0,0);
                uint uIdArista                    = pRuta.uIdArista;
                float fLambda                     = pRuta.fLambda;
                bool bMantenerSentido             = m_pGestorRutasRailes.EsSentidoInicialRutaDefecto(0);
                TRailArista pArista               = Globals.g_pMundo.GetMundoRailes().GetSistemaRailes(m_pGestorRutasRailes.GetSistemaRailesRuta(0)).GetAristaById(uIdArista);
                if(pMotorista.GetMotor().GetTipoMotor()==CMotor.TIPO_MOTOR_RAIL)
                    pMotorista.GetMotor().SetPosRailes(pArista, fLambda, bMantenerSentido); 

            }
            else
            {
                if (pMotorista.GetMotor().GetTipoMotor()==CMotor.TIPO_MOTOR_RAIL)
                    pMotorista.GetMotor().SetPosRailesAsociada(pMotorista.GetPos(), pMotorista.GetSector(), pMotorista.GetAngulo());
            }
        }
    }
    #endregion

    #region Serialización

    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            // Reading starts from cleared defaults, so fields absent from the save keep known
            // values.
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            // Read and write must follow this same order. The event array is serialised separately
            // from its count, so both must stay consistent.
            _pRW.savSerialiseInstance(ref m_pGestorRutasRailes);
            m_bPrimerRunSinEjecutar = _pRW.savType(m_bPrimerRunSinEjecutar);
            m_AnguloRadar = _pRW.savType(m_AnguloRadar);
            m_bVeoAGente = _pRW.savType(m_bVeoAGente);
            m_bActivo = _pRW.savType(m_bActivo);
            m_uCantidadDeEventosRuta = _pRW.savType(m_uCantidadDeEventosRuta);
            m_puEventosRuta = _pRW.savStandardSerialise(m_puEventosRuta);
        }

        return Base.RET_OK;
    }
    #endregion
}
