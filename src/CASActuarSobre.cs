
/// <summary>
/// Moves the attached creature to a target creature named by a user order and, on arrival, sends
/// that target a MSG_ACTUASOBRE message. Init reads token strings under the TOKENS_ACTUA_SOBRE key
/// into a temporary list. PostInit later resolves those tokens through the world into
/// m_ListaBichosActuables, which RellenaInfoAliado copies into the ally info. A V_ACTUAR_SOBRE
/// order starts an approach through the ally script and sets E_GOTO_ACTUABLE. Run then polls the
/// movement state each tick until it completes or fails, and both outcomes end in
/// IniciaDesactivacion, which resets the state to E_INACTIVA.
/// </summary>
public class CASActuarSobre : CAcScript
{
    /// <summary>
    /// Holds data read at Init that can only be turned into creatures once the world exists;
    /// PostInit drains it.
    /// </summary>
    class TInicializacion
    {
        public CLinkedList<CToken> m_ListaNombresBichosActuables;

        public TInicializacion()
        {
            m_ListaNombresBichosActuables = new CLinkedList<CToken>();
        }
    };

    const string ID_MSB_TOKEN_LISTA_ACTIVABLES	= "TOKENS_ACTUA_SOBRE";

    enum TEstado { E_INACTIVA, E_GOTO_ACTUABLE, E_ORIENTA };

    /// <summary>
    /// E_INACTIVA means idle, and CompruebaEstasActiva reports true for any other value.
    /// </summary>
    TEstado			m_uEstado;
    /// <summary>
    /// Target of the current order, which is cleared by BorraVars and saved by Serialise so a
    /// reloaded approach still knows whom to notify.
    /// </summary>
    CBicho			m_pBichoActuable;
    TInicializacion		tIni = new();

    /// <summary>
    /// Resolved targets, built by PostInit and carried across saves by Serialise.
    /// </summary>
    CLinkedListPtr<CBicho>  m_ListaBichosActuables = new();   
   
    public CASActuarSobre()
    {}
    
    public override void End()
    {
        if (IsOk()) 
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Init(CMsb pMsb)
    {
        // Resets state before base.Init so a reused instance starts inactive; the token list is
        // read only if the base init returned RET_OK.
        BorraVars();
        int r = base.Init(pMsb);
        if (r == Base.RET_OK)
        {
            InicializaListaTokensActuables(pMsb);
        }
        return r;
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }
    
    public override void Run()
    {
        base.Run();
        
        switch (m_uEstado)
        {
            case TEstado.E_GOTO_ACTUABLE:
                RunGotoActuable();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // A null order is reported as recognized without any action; only a non-null order with
        // another verb returns false.
        bool reconocida = true;
        
        if (pOrdenUsuario != null )
        {
            TOrdenUsuario.Verbo.Val verbo = pOrdenUsuario.m_Verbo;
        
            if (verbo == TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE)
            {
                GestionaOrdenActuarSobre(pOrdenUsuario);
            }
            else
                reconocida = false;
        }

        return(reconocida);
    }
                                    
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
        
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        if (motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            // Only an interruption, meaning any motive other than FIN_ACCION, calls
            // QuitaSecuencia; a normal finish only stops and resets.
            m_pAliadoScript.QuitaSecuencia();
        }

        m_pAliadoScript.Para();
        BorraVars();
    }
                                      
    public override bool CompruebaEstasActiva()
    {
        return (m_uEstado != TEstado.E_INACTIVA);      
    }
       
    public override bool CompruebaPuedesSerDesactivada()
    {
        return(true);
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // Creatures already present in the info are skipped, so several activities can fill the
        // same info without duplicates.
        for (System.Collections.Generic.LinkedListNode<CBicho> it = m_ListaBichosActuables.realList.First; it != null; it = it.Next)
        {
            CBicho pActuable = it.Value;
            if ((pInfoAliado.ListaBichosActuables.EstaInsertado(pActuable) == false)) 
                    pInfoAliado.ListaBichosActuables.Inserta(pActuable);
        }
    }
    
    public override void PostInit()
    {
        RellenaListaActivables();
    }
      
    public override IdAS.Val GetId()
    {
        return(IdAS.Val.ID_AS_ACTUAR_SOBRE);
    }  

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // On load the fields are reset first, so they start from the idle defaults before the
            // stream is read.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state travels as a byte, and reads and writes must keep the same field order.
            m_uEstado		= (TEstado)_pRW.savType((byte)m_uEstado);

            m_pBichoActuable	= _pRW.savPtr(m_pBichoActuable);

            _pRW.SavSerialisePtrList(m_ListaBichosActuables);
        }

        return Base.RET_OK;
    }
    //---------------------------------------

    void GestionaOrdenActuarSobre(TOrdenUsuario _pOrdenUsuario)
    {
        CBicho pBichoACoger = _pOrdenUsuario.u.pBicho;

        if (pBichoACoger != null)
        {
            // Stored before the approach is requested; a failed request runs IniciaDesactivacion,
            // which clears it again.
            m_pBichoActuable = pBichoACoger;
            bool bCorriendo = (_pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);

            CGestorEstadosLogicos.TEstadoLogico EstadoLogico = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

            // Only RET_OK switches to E_GOTO_ACTUABLE; any other code deactivates and plays the
            // negation sound.
            int iError = m_pAliadoScript.VeteABicho(pBichoACoger, bCorriendo, EstadoLogico, TTipoUso.USO_APROXIMAR);
        
            if (iError == Base.RET_OK)
            {
                Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_uEstado = TEstado.E_GOTO_ACTUABLE;
            }
            else
            {
                IniciaDesactivacion();
            
                Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);
            }
        }
        else
            IniciaDesactivacion();
    }
    
    void RunGotoActuable()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pAliadoScript.GetEstadoMovimiento();
    
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:		
                        
                // The target is notified only on STE_CUMPLIDO; a failed movement deactivates
                // without a message, and other movement states keep waiting for the next Run.
                NotificaUso(m_pBichoActuable);
                        
                Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                IniciaDesactivacion();
                break;
                
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion();
                break;
        }
    }
    
    void InicializaListaTokensActuables(CMsb _pMsb)
    {
        CMsb pMsbListaTokens = _pMsb.FindKey(ID_MSB_TOKEN_LISTA_ACTIVABLES);
        
        if (pMsbListaTokens != null)
        {
            // Each indexed value under the key becomes one token; a missing key leaves the list
            // empty, so PostInit resolves nothing.
            int nNumValores = pMsbListaTokens.GetNumIndexed();
            
            for (int i = 0; i < nNumValores; ++i)
            {
                string strValor = pMsbListaTokens.GetByIndex(i).GetStr();

                CToken pTokenSobre = new();
                pTokenSobre.SetString(strValor);
                
                tIni.m_ListaNombresBichosActuables.InsPrimero(pTokenSobre);
            }
        }
    }

    void RellenaListaActivables()
    {
        while ((tIni.m_ListaNombresBichosActuables.Cuenta() != 0))
        {
            CToken pTokenSobre = null;

            if (tIni.m_ListaNombresBichosActuables.SacaPrimero(ref pTokenSobre) == true)
            {
               // Each token taken out is consumed whether or not a creature matches it, so
               // unresolved names are dropped.
               CBicho pBichoActuable = Globals.g_pMundo.GetBichoPorToken(pTokenSobre.GetString());
               if (pBichoActuable != null)
               {
                    m_ListaBichosActuables.InsPrimero(pBichoActuable);
               }
            }
        }       
    }

    void NotificaUso(CBicho _pBichoActuable)
    {
        // A null target gets no message.
        if (_pBichoActuable != null) 
        {
            _pBichoActuable.RecibeMensaje((int)TMensaje.MSG_ACTUASOBRE, m_pBicho);
        }
    }
    
    void BorraVars()
    {
        m_uEstado 	 		= TEstado.E_INACTIVA; 
        m_pBichoActuable		= null;
    }
    
    void LiberaVars()
    {}
};
