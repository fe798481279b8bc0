/// <summary>
/// Runs an order in which the character walks to a point, turns to face a cable trap, plays a
/// placing animation and, at that animation's time mark, hands an explosive from its inventory over
/// to the trap. Run dispatches on m_uEstado through YENDO, GIRANDO and PONIENDO, with FRENANDO used
/// only when a stop order arrives while walking. Every step re-runs PuedoAsociarExplosivoATrampa
/// and ends the action when it fails. GestionaOrdenPoner starts the action: it locks the
/// explosive's type in the inventory and notifies the trap. IniciaDesactivacion undoes that setup
/// and returns the character to INACTIVA.
/// </summary>
public class CAUAsociarBombaATrampa : CAcUsuario
{
    /// <summary>
    /// Message ids passed through RecibeMensaje: 124 goes to the explosive, and the other three go
    /// to the trap, at start (193), at end (194) and with the placed explosive (187).
    /// </summary>
    private const int MENSAJE_TE_SUELTAN_ACTIVADA = 124;
    private const int MENSAJE_ACTUALIZA_EXPLOSIVO = 187;
    private const int MENSAJE_PONME_LA_BOMBA = 193;
    private const int MENSAJE_YA_NO_TE_PUEDO_PONERBOMBA = 194;

    /// <summary>
    /// Sequence ids: PARADO is used when the character's logical state is EL_NORMAL and AGACHADO in
    /// every other state, both for playing the animation and for testing its time mark.
    /// </summary>
    private const uint ANM_ASOCIAR_BOMBA_PARADO = 587u;
    private const uint ANM_ASOCIAR_BOMBA_AGACHADO = 588u;

    private TEstado m_uEstado;
    /// <summary>
    /// Both pointers are set together only after PuedoAsociarExplosivoATrampa accepts them, and
    /// both are cleared by IniciaDesactivacion and BorraVars; AsociaBomba can replace m_pExplosivo
    /// with a newly created mine or grenade.
    /// </summary>
    private CBicho m_pExplosivo;
    private CBicho m_pTrampa;
    
    public CAUAsociarBombaATrampa()
    {
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Clearing the fields before the base init means a freshly initialised action reports itself
    /// inactive.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        return base.Init(pMsb);
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        // The base update runs first; in INACTIVA no branch matches, so nothing more happens.
        base.Run();
        
        switch (m_uEstado)
        {
            case TEstado.YENDO:
                Run_Yendo();
                break;

            case TEstado.GIRANDO:
                Run_Girando();
                break;

            case TEstado.PONIENDO:
                Run_Poniendo();
                break;

            case TEstado.FRENANDO:
                Run_Frenando();
                break;
        }
    }

    /// <summary>
    /// Returns false for any other verb so the caller knows the order was not consumed.
    /// </summary>
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bRet = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejaDeIr(pOrdenUsuario);
                break;

            case TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE:
                GestionaOrdenPoner(pOrdenUsuario);
                break;

            default:
                bRet = false;
                break;
        }

        return bRet;
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool bRet = false;
        TMensaje msg = (TMensaje)iMensaje;
        // The trap is forgotten before deactivating, so IniciaDesactivacion neither sends message
        // 194 back to it nor calls AsociaBomba for it.
        if (msg == TMensaje.MSG_YA_NO_PUEDES_PONERME_BOMBA)
        {
            m_pTrampa = null;
            IniciaDesactivacion();
        }
        
        // bRet is never set to true here, so the result always comes from the base class.
        return bRet || base.RecibeMensaje(iMensaje, objParam);
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// Only a reason other than FIN_ACCION removes the running sequence. If the action is cut short
    /// in PONIENDO while the trap is still known, AsociaBomba runs at once and the representative
    /// frames are shown. AsociaBomba only acts while the explosive is still inside a container.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            m_pComporUsuario.QuitaSecuencia();
        }
        
        if (m_pTrampa != null)
        {
            m_pTrampa.RecibeMensaje(MENSAJE_YA_NO_TE_PUEDO_PONERBOMBA, m_pBicho);

            if (m_uEstado == TEstado.PONIENDO)
            {
                AsociaBomba();
                
                if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    m_pComporUsuario.ActivaFramesRepresentativos(ANM_ASOCIAR_BOMBA_PARADO);
                }
                else
                {
                    m_pComporUsuario.ActivaFramesRepresentativos(ANM_ASOCIAR_BOMBA_AGACHADO);
                }
            }
        }

        if (m_pExplosivo != null)
        {
            // Releases the inventory lock taken in GestionaOrdenPoner.
            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, m_pExplosivo.GetTipoBicho(), false);
        }

        // Undoes the SetApartable(false) made when entering PONIENDO in Run_Girando.
        if (m_uEstado == TEstado.PONIENDO)
        {
            m_pBicho.SetApartable(true);
        }

        m_pExplosivo = null;
        m_pTrampa = null;
        m_pComporUsuario.Para();
        m_pComporUsuario.ActivaIniciativaPropia(false);
        m_uEstado = TEstado.INACTIVA;
    }

    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_ASOCIARBOMBAATRAMPA;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
    }

    /// <summary>
    /// On read the fields are cleared first. State, explosive and trap must keep this order on both
    /// read and write, and the state is stored as a byte.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pExplosivo = _pRW.savPtr(m_pExplosivo);
            m_pTrampa = _pRW.savPtr(m_pTrampa);
        }

        return 0;
    }
    
    /// <summary>
    /// Waits for the walk: CUMPLIDO turns toward the trap's position, FALLADO ends the action, and
    /// any other movement state keeps waiting.
    /// </summary>
    private void Run_Yendo()
    {
        if (PuedoAsociarExplosivoATrampa(m_pExplosivo, m_pTrampa))
        {
            switch (m_pComporUsuario.GetEstadoMovimiento())
            {
                case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                    m_pComporUsuario.EncaraHaciaPosicion(m_pTrampa.GetpDescPos());
                    m_uEstado = TEstado.GIRANDO;
                    break;

                case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                    IniciaDesactivacion();
                    break;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Any movement state other than STE_EJECUTANDO counts as the end of the turn, including a
    /// failed one. The character is then made not apartable and the placing sequence for its
    /// current posture starts.
    /// </summary>
    private void Run_Girando()
    {
        if (PuedoAsociarExplosivoATrampa(m_pExplosivo, m_pTrampa))
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                m_pBicho.SetApartable(false);

                if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
                {
                    m_pComporUsuario.PonSecuencia(ANM_ASOCIAR_BOMBA_PARADO);
                }
                else
                {
                    m_pComporUsuario.PonSecuencia(ANM_ASOCIAR_BOMBA_AGACHADO);
                }

                m_uEstado = TEstado.PONIENDO;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// AsociaBomba fires when the posture's sequence reaches its time mark. The action ends when
    /// the animation reports CUMPLIDO or SEC_QUITADA, and any other non-running state keeps it
    /// waiting.
    /// </summary>
    private void Run_Poniendo()
    {
        if (PuedoAsociarExplosivoATrampa(m_pExplosivo, m_pTrampa))
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                if (m_pBicho.GetAnimador().EstaSecEnMarcaTiempo(ANM_ASOCIAR_BOMBA_PARADO))
                {
                    AsociaBomba();
                }
            }
            else
            {
                if (m_pBicho.GetAnimador().EstaSecEnMarcaTiempo(ANM_ASOCIAR_BOMBA_AGACHADO))
                {
                    AsociaBomba();
                }
            }
            
            CGestorAnimPeaton.TEstadoEjecucion uAnim = m_pComporUsuario.GetEstadoAnim();
            if (uAnim != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
            {
                if (uAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO || uAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA)
                {
                    IniciaDesactivacion();
                }
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Ends the action once braking has either finished or failed.
    /// </summary>
    private void Run_Frenando()
    {
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Explosive, trap and target point all come from the order's InfoCargarTrampa. The character
    /// runs when the order mode is CORRE.
    /// </summary>
    private void GestionaOrdenPoner(TOrdenUsuario pOrdenUsuario)
    {
        CBicho pExplosivo = pOrdenUsuario.u.InfoCargarTrampa.pExplosivo;
        CBicho pTrampa = pOrdenUsuario.u.InfoCargarTrampa.pTrampa;
        if (PuedoAsociarExplosivoATrampa(pExplosivo, pTrampa))
        {
            m_pExplosivo = pExplosivo;
            // m_pTrampa must be set before the PONME message below is sent through it.
            m_pTrampa = pTrampa;
            m_pComporUsuario.ActivaIniciativaPropia(true);
            m_pComporUsuario.VeteAPunto(pOrdenUsuario.u.InfoCargarTrampa.PosExplosivo.Posicion, 
                pOrdenUsuario.u.InfoCargarTrampa.PosExplosivo.pSector, pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE, 
                m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse());
            m_uEstado = TEstado.YENDO;

            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, pExplosivo.GetTipoBicho(), true);
            // From now on PuedoAsociarExplosivoATrampa accepts a trap only while its
            // pBichoQueMeVaAPonerBomba is null or this character.
            m_pTrampa.RecibeMensaje(MENSAJE_PONME_LA_BOMBA, m_pBicho);
            
            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Only a walking character brakes. In every other state the action ends at once, and in
    /// PONIENDO that still places the bomb through IniciaDesactivacion.
    /// </summary>
    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        if (m_uEstado == TEstado.YENDO)
        {
            m_pComporUsuario.Frena();
            m_uEstado = TEstado.FRENANDO;
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    /// <summary>
    /// Acts only while the explosive is inside a container. Each case drops the explosive at the
    /// character's position and notifies the trap. For a mine or grenade stack with more than one
    /// unit, the count goes down by one and a newly created single unit is inserted and dropped
    /// instead. For example, a stack of 3 mines stays in the inventory with 2 units. Detectors and
    /// unlisted types only play the sound.
    /// </summary>
    private void AsociaBomba()
    {
        if (m_pExplosivo.GetBichoContenedorEnElQueEsta() != null)
        {
            bool bCreaNuevaBomba = false;
            TipoBicho uTipoBicho = m_pExplosivo.GetTipoBicho();
            switch (uTipoBicho)
            {
                case TipoBicho.TPB_BOMBA:
                    m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.m_nEscenario);
                    m_pTrampa.RecibeMensaje(MENSAJE_ACTUALIZA_EXPLOSIVO, m_pExplosivo);
                    break;
                
                case TipoBicho.TPB_BOMBA_ACT:
                    m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.m_nEscenario);
                    m_pTrampa.RecibeMensaje(MENSAJE_ACTUALIZA_EXPLOSIVO, m_pExplosivo);
                    TInfoAliado pInfoAliado = m_pBicho.GetInfoAliado();
                    TBombaInfo pBombaInfo = (TBombaInfo)m_pExplosivo.GetInfoEspecial();
                    if (pBombaInfo != null && pInfoAliado != null)
                    {
                        // The position is the ally's available activator count plus one; for
                        // example, 2 activators give position 3.
                        pBombaInfo.SetPosicion(pInfoAliado.uNumActivadoresDisponibles + 1);
                        pBombaInfo.SetSoltada();
                    }
                    break;

                case TipoBicho.TPB_MINACONTRACARRO:
                    bCreaNuevaBomba = true;
                    // Anti-tank mines take the mine path; the only difference is that true is
                    // passed to CreaMina.
                    goto case TipoBicho.TPB_MINA;

                case TipoBicho.TPB_MINA:
                    TBombaInfo pBombaMina_ = (TBombaInfo)m_pExplosivo.GetInfoEspecial();
                    if (pBombaMina_.GetNumUnidades() > 1)
                    {
                        pBombaMina_.SetNumUnidades(pBombaMina_.GetNumUnidades() - 1);
                        m_pExplosivo = Misc.CreaMina(m_pBicho.GetDescPos_INSTANCE(), bCreaNuevaBomba);
                        m_pBicho.InsertaEnInventario(m_pExplosivo, true, -1, -1);
                    }

                    m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.m_nEscenario);
                    // The dropped mine receives message 124 before the trap is told about it.
                    m_pExplosivo.RecibeMensaje(MENSAJE_TE_SUELTAN_ACTIVADA, null);
                    m_pTrampa.RecibeMensaje(MENSAJE_ACTUALIZA_EXPLOSIVO, m_pExplosivo);

                    break;

                case TipoBicho.TPB_GRANADA:
                    TInfoGranada pInfoGranada = (TInfoGranada)m_pExplosivo.GetInfoEspecial();
                    if (pInfoGranada.uNumeroGranadas > 1)
                    {
                        pInfoGranada.uNumeroGranadas--;
                        m_pExplosivo = Misc.CreaGranada(true);
                        m_pBicho.InsertaEnInventario(m_pExplosivo, true, -1, -1);
                    }

                    m_pBicho.SacaDeInventarioEnPos(m_pExplosivo, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho.m_nEscenario);
                    m_pTrampa.RecibeMensaje(MENSAJE_ACTUALIZA_EXPLOSIVO, m_pExplosivo);
                    break;

                case TipoBicho.TPB_DETECTOR:
                    break;
            }
            
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
        }
    }

    /// <summary>
    /// Returns true only when both are non-null, the trap has cable-trap info with no explosive
    /// yet, no other character has claimed it, and the character's container holds at least one
    /// item of the explosive's type.
    /// </summary>
    private bool PuedoAsociarExplosivoATrampa(CBicho pExplosivo, CBicho pTrampa)
    {
        bool bRet = false;
        if (pExplosivo != null && pTrampa != null)
        {
            TInfoTrampaCable pInfoTrampCable = (TInfoTrampaCable)pTrampa.GetInfoEspecial();
            if (pInfoTrampCable != null && pInfoTrampCable.pBichoExplosivo == null)
            {
                if (pInfoTrampCable.pBichoQueMeVaAPonerBomba == null || pInfoTrampCable.pBichoQueMeVaAPonerBomba == m_pBicho)
                {
                    CContenedor pContenedor = m_pBicho.GetContenedor();
                    if (pContenedor != null && pContenedor.CompruebaHayAlgunBichoDeTipo(pExplosivo.GetTipoBicho()) == true)
                    {
                        bRet = true;
                    }
                }
            }
        }
        
        return bRet;
    }

    private void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_pExplosivo = null;
        m_pTrampa = null;
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// Stored as a byte by Serialise, so reordering the values changes how saved games load.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        YENDO,
        GIRANDO,
        PONIENDO,
        FRENANDO
    }
}
