/*
 * Walks a CBicho to a target bicho named in an order and turns it to the sum of c_180_Ang and the
 * target's angle. It then waits on the animation state and, on completion, sends MSG_ABRETE and
 * moves the bicho to the target's destination through Pri_Entra. The state is an int holding an
 * eEstado value. Run dispatches on it each frame, the order handlers start or brake the walk, and
 * IniciaDesactivacion finishes an interrupted opening, releases the TPB_LLAVE lock and resets
 * everything. puedoAbrir is rechecked on arrival, before opening and while animating, so the
 * action ends if the key or the EstaCandada condition is lost along the way.
 */
using static UnityEngine.UI.GridLayoutGroup;

public class CAUAbrirPuertaConLlave : CAcUsuario
{
    /// <summary>
    /// E_INACTIVO counts as idle for CompruebaEstasActiva and has no Run handler. The values are
    /// stored and saved as plain ints, so the member order fixes what loaded numbers mean.
    /// </summary>
    private enum eEstado { E_INACTIVO, E_VE, E_FRENA, E_GIRA, E_ABRE };
    
    private int m_uEstado;
    /// <summary>
    /// Becomes true once MSG_ABRETE has been sent from runAbre or from a repeated order, so
    /// IniciaDesactivacion does not send it again.
    /// </summary>
    private bool m_bAbierto;

    /// <summary>
    /// The current order's target. It is read by the puedoAbrir checks, by ordenGirar for the
    /// heading and by Pri_Entra for the destination.
    /// </summary>
    private CBicho m_pBichoAAbrir;

    public CAUAbrirPuertaConLlave() { }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    // Init
    public override int Init(CMsb pMsb)
    {
        BorraVars();

        return base.Init(pMsb);
    }


    // --------------------------
    // vida
    // --------------------------

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    // --------------------------
    // estados
    // --------------------------
  public override void Run()
    {
        base.Run();

        // Casts the int state back to eEstado. E_INACTIVO and any value outside the enum fall
        // through without doing anything.
        switch ((eEstado)m_uEstado)
        {
            case eEstado.E_VE:						runVe();						break;
            case eEstado.E_FRENA:					runFrena();						break;
            case eEstado.E_GIRA:					runGira();						break;
            case eEstado.E_ABRE:					runAbre();						break;
        }
    }


    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool bContestado = true;
        
        // A null order is reported as handled, even though nothing is done with it.
        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:          ordenDejarDeIr(pOrdenUsuario);      break;
                case TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE:		ordenAbreBicho(pOrdenUsuario);	    break;
                default:                                            bContestado = false;                break;
            }
        }

        return bContestado;
    }

    // --------------------------
    // inicio y fin
    // --------------------------
   

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
       RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        
        // The sequence is removed only for reasons other than FIN_ACCION; a normal finish leaves
        // it in place.
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();
        
        // If deactivated during E_ABRE before the opening happened, the door is still opened and
        // entered now, provided the key and lock checks still pass.
        if(!m_bAbierto && m_uEstado == (int) eEstado.E_ABRE && m_pBichoAAbrir != null)
        {
            if( puedoAbrir(m_pBichoAAbrir))
                {
                    m_pBichoAAbrir.RecibeMensaje((int)TMensaje.MSG_ABRETE, null);
                    Pri_Entra();
                }
        }
        
        // Releases the TPB_LLAVE lock taken in ordenAbreBicho, lets the bicho be pushed aside
        // again, stops it and returns every field to idle.
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);

        m_pBicho.SetApartable(true);
        m_pComporUsuario.Para();
        BorraVars();

        m_pComporUsuario.ActivaIniciativaPropia(false);

        m_bAbierto = false;
        
    }

    // --------------------------
    // info
    // --------------------------
    
    public override bool CompruebaEstasActiva()
    {
        return m_uEstado != (int)eEstado.E_INACTIVO;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return (true);
    }



    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // Flag number 48 in FlagsLleva is set whenever the container holds a TPB_LLAVE, whether or
        // not the action is active.
        CContenedor pContenedor = m_pBicho.GetContenedor();
        if (pContenedor != null && pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_LLAVE))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(48);
        }

    }

    public override IdAU.Val GetId()
    {
        return (IdAU.Val.ID_AU_ABRIR_PUERTA_CON_LLAVE);
    }

    // --------------------------
    // serializacion
    // --------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // Resets the fields before loading. After the base data, the state (as a full int), flag
        // and target must be written and read in this order.
        if (_pRW.IsReading())
            BorraVars();

        
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_bAbierto = _pRW.savType(m_bAbierto);
            m_pBichoAAbrir = _pRW.savPtr(m_pBichoAAbrir);
        }

        return 0;
    }

    void BorraVars()
    {
        m_pBichoAAbrir = null;

        m_uEstado = (int)eEstado.E_INACTIVO;
        m_bAbierto = false;
    }
    void LiberaVars()
    {
    }

    private void runVe()
    {
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            // On arrival, ordenGirar rechecks puedoAbrir before turning.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:  ordenGirar();                       break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:   IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);    break;
        }
  }

    private void runFrena()
    {
        // Any movement state other than STE_EJECUTANDO, whether success or failure, ends the
        // action.
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void runGira()
    {
        switch(m_pComporUsuario.GetEstadoMovimiento())
        {
            // A finished turn leads to ordenAbrir, which only switches to E_ABRE and starts no
            // sequence. runAbre then reacts to whatever GetEstadoAnim reports.
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO: ordenAbrir();							break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO: IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);		break;
        }
  }

    private void runAbre()
    {
    // While the animation runs, losing the key or the lock ends the action, and
    // IniciaDesactivacion then opens nothing because puedoAbrir is false. Any animation state
    // other than running or completed also ends the action.
    CGestorAnimPeaton.TEstadoEjecucion uEstadoAnim = m_pComporUsuario.GetEstadoAnim();

        switch(uEstadoAnim)
        {
            case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO: if (!puedoAbrir(m_pBichoAAbrir)) IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION); break;
            case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
                                                                    {
                                                                        TipoBicho pTipoBicho = m_pBichoAAbrir.GetTipoBicho();
                                                                    // A TPB_PUERTA target that still passes puedoAbrir
                                                                    // is opened and entered here. m_bAbierto then keeps
                                                                    // the following IniciaDesactivacion from sending
                                                                    // MSG_ABRETE again.
                                                                    if( pTipoBicho == TipoBicho.TPB_PUERTA && puedoAbrir(m_pBichoAAbrir))
                                                                        {
                                                                            m_pBichoAAbrir.RecibeMensaje((int)TMensaje.MSG_ABRETE, null);
                                                                            m_bAbierto = true;
                                                                            Pri_Entra();
                                                                    }
                                                                     IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                                                                 }
                                                                 break;
            default:												IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);		break;
        }
  }


    private void ordenAbreBicho(TOrdenUsuario pOrdenUsuario)
    {
        // An order whose target fails puedoAbrir is ignored entirely: no sound plays and the state
        // does not change.
        if (puedoAbrir(pOrdenUsuario.u.pBicho))
        {
            // A new order arriving mid-animation first completes the current opening. It drops the
            // sequence, opens and enters the old door if still possible (releasing the key lock
            // only then), and goes idle before taking the new target.
            if(m_uEstado == (int)eEstado.E_ABRE && !m_bAbierto && m_pBichoAAbrir != null)
            {//si esta usando la llave la suelta y abre la puerta (si puede)
                m_pComporUsuario.QuitaSecuencia();
                if (puedoAbrir(m_pBichoAAbrir))
                {
                    m_pBichoAAbrir.RecibeMensaje((int)TMensaje.MSG_ABRETE, null);
                    Pri_Entra();

                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, false);
                }
                m_bAbierto = true;

                m_uEstado = (int)eEstado.E_INACTIVO;
            }

            // The new target replaces the old one, and the TPB_LLAVE lock is taken before walking.
            m_pBichoAAbrir = pOrdenUsuario.u.pBicho;

            //uso la llave

            Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_LLAVE, true);

            bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
        CGestorEstadosLogicos.TEstadoLogico uEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            // A result of 0 starts the walk in E_VE with initiative on. Anything else plays the
            // negation effect and deactivates, which releases the key lock just taken.
            int iOut = m_pComporUsuario.VeteABicho(m_pBichoAAbrir, bCorre, uEstadoLogico, TTipoUso.USO_FORZAR_PUERTA);

            if (iOut == 0)
            {
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                m_bAbierto = false;
                m_uEstado = (int)eEstado.E_VE;
                m_pComporUsuario.ActivaIniciativaPropia(true);
            }
            else
            {
              PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
              IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Only a walk in EL_NORMAL is braked. It moves to E_FRENA so that runFrena ends the action
        // once braking stops; any other case deactivates at once.
        if (m_uEstado == (int)eEstado.E_VE)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pComporUsuario.Frena();
                m_uEstado = (int)eEstado.E_FRENA;
            }
            else
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    private void ordenGirar()
    {
        if (puedoAbrir(m_pBichoAAbrir))
        {
           TAngulo uAngulo;
            uAngulo = new TAngulo();
            // The target heading is the sum of c_180_Ang and the door's GetAngulo, handed to
            // GiraSobreMundo as a world angle.
            uAngulo.SetSuma(TAngulo.c_180_Ang, m_pBichoAAbrir.GetAngulo());
            m_pComporUsuario.GiraSobreMundo(uAngulo);
            m_uEstado = (int)eEstado.E_GIRA;
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    private void ordenAbrir()
    {
        if (puedoAbrir(m_pBichoAAbrir))
        {
            // From here until IniciaDesactivacion resets it, the bicho cannot be pushed aside.
            m_pBicho.SetApartable(false);
            m_uEstado = (int)eEstado.E_ABRE;
              
              }
        else IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    private bool puedoAbrir(CBicho pBichoAAbrir)
    {
        bool bPuedo = false;

        // True only for a non-null target whose TInfoPuerta exists and reports EstaCandada, while
        // m_pBicho itself holds a TPB_LLAVE. The check asks the bicho directly, not its container
        // as RellenaInfoAliado does.
        if (pBichoAAbrir != null && m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_LLAVE))
        {
            TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoAAbrir.GetInfoEspecial();
            if(pInfoPuerta != null && pInfoPuerta.EstaCandada())
                bPuedo = true;
        }
        return bPuedo;
    }

    private void Pri_Entra()
    {
    // Moves the bicho to the door's destination sector, position and angle through the motor's
    // Transfer. GetModoAlEntrar picks the physical state: ME_BUCEAR uses FST_BUCEANDO and also
    // calls EmpiezaABucear, ME_NADAR uses FST_NADANDO, and every other mode keeps the current
    // state. For the two water modes, nothing is transferred if the motor's validity check returns
    // null.
    TInfoPuerta pInfoPuerta = (TInfoPuerta) m_pBichoAAbrir.GetInfoEspecial();
        // Posicion is built from the destination's components and passed by ref to
        // ModoNadarValido, while Transfer still uses GetPosDestino directly.
        TVector3 Posicion = new TVector3(pInfoPuerta.GetPosDestino().x, pInfoPuerta.GetPosDestino().y, pInfoPuerta.GetPosDestino().z);

    if( pInfoPuerta != null)
        {
            switch(pInfoPuerta.GetModoAlEntrar())
            {
            case TInfoPuerta.ME_BUCEAR:
                if (m_pBicho.GetMotor().ModoBucearValido(pInfoPuerta.GetPosDestino(), pInfoPuerta.GetEscenarioDestino()) != null)
                {
                m_pBicho.GetMotor().Transfer(pInfoPuerta.GetSectorDestino(), pInfoPuerta.GetPosDestino(), pInfoPuerta.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_BUCEANDO);
                m_pComporUsuario.EmpiezaABucear();
                }
            break;

            case TInfoPuerta.ME_NADAR:
                if (m_pBicho.GetMotor().ModoNadarValido(ref Posicion, pInfoPuerta.GetEscenarioDestino()) != null)
                {
                m_pBicho.GetMotor().Transfer(pInfoPuerta.GetSectorDestino(), pInfoPuerta.GetPosDestino(), pInfoPuerta.GetAnguloDestino(), true, CBicho.TEstadoFisico.FST_NADANDO);
                }
            break;

            default:
                m_pBicho.GetMotor().Transfer(pInfoPuerta.GetSectorDestino(), pInfoPuerta.GetPosDestino(), pInfoPuerta.GetAnguloDestino(), true, m_pBicho.GetEstadoFisico());
            break;
            }
      
            // Camera handling runs after the switch for every mode, including the water cases
            // where no transfer happened.
            Misc.GestionaCamaraAlTransferir(m_pBicho, m_pBichoAAbrir, false);
        }
    else
        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
  }
}
