/// <summary>
/// Sends a creature to a radio, turns it to face the radio, then messages the radio that this
/// creature is using it. A use order starts a VeteABicho approach and sets YENDO_A_USAR_RADIO. Run
/// polls the allied movement script each tick and, on arrival, turns the creature first if it is
/// off by more than ANGULO_MARGEN; a stop order can switch to braking instead. Arrival, failure and
/// a finished brake lead to IniciaDesactivacion, which halts movement and clears the radio and the
/// state.
/// </summary>
public class CASUsarRadio : CAcScript
{

    #region interface
    //----------
    // Construccion, destruccion, inicializacion, etc
    public CASUsarRadio() { }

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
        BorraVars();

        int iRes = 1;

        // Returns 0 only when the base reports RET_OK, and 1 otherwise; the fields are reset first
        // in either case.
        if (base.Init(pMsb) == Base.RET_OK)
        {
            iRes = 0;
        }

        return iRes;
    }

    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    //----------        
    public override void Run()
    {

        // Tiempo
        base.Run();

        // analizamos el estado del sistema...
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_USAR_RADIO:
                Run_YendoAUsarRadio();
                break;

            // While turning, both checks run each tick: a completed turn uses the radio, and a
            // failed movement ends the action through Run_Frenando without using it.
            case TEstado.GIRANDOSE_PARA_USAR_RADIO:
                Run_GirandoseParaUsarRadio();
                Run_Frenando();
                break;

            case TEstado.FRENANDO:
                Run_Frenando();
                break;
        }

    }
    //----------
    // Busca el verbo que le corresponde, y si lo encuentra y va todo ok lo
    // realiza, si no devuelve falso, para que el bicho busque un actor
    // aliado que reconozca dicho verbo.
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Only the stop and use verbs are claimed; a use order is taken in any state, so it
        // retargets an approach already under way.
        bool bOaEncargarme = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejaDeIr(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_USA_RADIO:
                GestionaOrdenUsarRadio(pOrdenUsuario);
                break;

            default:
                bOaEncargarme = false;
                break;
        }

        return bOaEncargarme;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // detenemos el gestor
        m_pAliadoScript.Para();

        // hay que liberar las cosas...
        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            // The sequence is removed only for a deactivation other than FIN_ACCION, while the
            // radio reference and the state are cleared in every case.
            m_pAliadoScript.QuitaSecuencia();
        }

        m_pRadio = null;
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

    public override IdAS.Val GetId()
    {
        return IdAS.Val.ID_AS_USAR_RADIO;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // The radio-use flag is advertised in every state, not only while idle.
        pInfoAliado.FlagsPuedeUsar.Set(TObjFlgs.PUEDE_USAR_RADIO);

    }

    //----------
    // tema carga y grabacion 
    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk() == true)
        {
            // The state goes in as one byte and the radio as a pointer, in the order reading
            // expects.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pRadio = _pRW.savPtr(m_pRadio);
        }

        return 0;
    }
    #endregion

    #region metodos locales y sobrecargas
    // run particulares
    void Run_YendoAUsarRadio()
    {
        switch (m_pAliadoScript.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                // A radio reference cleared by the time of arrival ends the action without a
                // message.
                if (m_pRadio != null)
                {
                    // cumplido, acciones particulares
                    if (Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pRadio, ANGULO_MARGEN) == false)
                    {
                        // The creature is not facing the radio within ANGULO_MARGEN, so it turns
                        // toward the radio's position first and uses the radio once the turn
                        // completes.
                        m_pAliadoScript.EncaraHaciaPosicion(m_pRadio.GetpDescPos());
                        m_uEstado = TEstado.GIRANDOSE_PARA_USAR_RADIO;
                    }
                    else
                    {
                        // UsaRadio must run before IniciaDesactivacion, which sets m_pRadio to
                        // null and would make UsaRadio send nothing.
                        UsaRadio();
                        IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    }
                }
                else
                {
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                break;
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }
    }
    void Run_GirandoseParaUsarRadio()
    {
        if (m_pAliadoScript.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
        {
            UsaRadio();
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    void Run_Frenando()
    {
        CGestorMovimiento.TEstadoEjec uEstado = m_pAliadoScript.GetEstadoMovimiento();
        if (uEstado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO ||
            uEstado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }

    //----------
    // gestion al recibir ordenes
    void GestionaOrdenUsarRadio(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho != null)
        {
            // The mode check picks running or walking; the null check on the target guards the
            // whole order, so a missing target does nothing and leaves the state as it was.
            bool bOrdenCorre = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
            if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
            {
                bOrdenCorre = true;
            }

            m_pRadio = pOrdenUsuario.u.pBicho;

            if (m_pRadio != null)
            {
                // estado logico que buscamos...
                CGestorEstadosLogicos.TEstadoLogico uEstado;
                // VeteABicho with USO_APROXIMAR walks up to the radio; 0 means the approach
                // started, and anything else plays the refusal sound and ends the action.
                uEstado = m_pAliadoScript.GetEstadoLogicoMasAdecuadoParaMoverse();

                // vamos a por el
                if (m_pAliadoScript.VeteABicho(m_pRadio, bOrdenCorre, uEstado, TTipoUso.USO_APROXIMAR) == 0)
                {
                    // sonido
                    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_EMPEZAR);

                    m_uEstado = TEstado.YENDO_A_USAR_RADIO;
                }
                else
                {
                    // sonido
                    Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(m_pBicho, TTiposSonidos.TS_NEGACION);

                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }
    void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Stopping applies only during the approach: in EL_NORMAL the creature brakes and
        // Run_Frenando waits for it, otherwise the action ends at once; while turning, the order
        // is ignored.
        if (m_uEstado == TEstado.YENDO_A_USAR_RADIO)
        {
            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado = TEstado.FRENANDO;
                m_pAliadoScript.Frena();
            }
            else
            {
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }

    void UsaRadio()
    {
        if (m_pRadio != null)
        {
            // The using creature goes along as the message payload.
            m_pRadio.RecibeMensaje((int)TMensaje.MSG_ESE_USA_RADIO, m_pBicho);
        }
    }


    //----------
    // funciones de control de variables
    void BorraVars()
    {
        m_pRadio = null;
        m_uEstado = TEstado.INACTIVA;
    }

    void LiberaVars() { }


    //------------------------------------------------------------------
    // Variables de la clase
    //------------------------------------------------------------------
    const float ANGULO_MARGEN = 5f;

    TEstado m_uEstado;
    CBicho m_pRadio;

    enum TEstado { INACTIVA, YENDO_A_USAR_RADIO, GIRANDOSE_PARA_USAR_RADIO, FRENANDO };



    #endregion
}
