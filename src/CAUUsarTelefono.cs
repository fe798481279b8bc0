/// <summary>
/// Runs a character's answering of a telephone. The character walks to it and switches its logical
/// state to EL_NORMAL first when needed. It then turns to face the phone, plays a pick-up
/// animation, then a talking one until something ends the call. Orders, the hang-up message and Run
/// all drive m_uEstado. Every ending passes through IniciaDesactivacion, which plays the hang-up
/// animation first when the phone is in hand, and Run calls it again once that animation finishes.
/// Picking up sends the phone a message carrying this character and the configured
/// PUEDO_MANDAR_A_PUNTO value. It may also reserve a dramatic window slot, which the final
/// deactivation gives back.
/// </summary>
public class CAUUsarTelefono : CAcUsuario
{
    private enum TEstado
    {
        INACTIVA,
        YENDO_A_TELEFONO,
        LEVANTANDOSE_PARA_COGER_TELEFONO,
        ENCARANDO_A_TELEFONO,
        DESCOLGANDO_TELEFONO,
        HABLANDO_POR_TELEFONO,
        COLGANDO_TELEFONO,
        FRENANDO
    }

    /// <summary>
    /// Current step. HABLANDO_POR_TELEFONO has no Run case, so talking lasts until an order,
    /// MSG_TELEFONO_COLGADO or another deactivation ends it.
    /// </summary>
    private TEstado m_uEstado;

    /// <summary>
    /// Phone taken from the accepted order. Its info is cast to TInfoTelefono, and its
    /// pTelefonoHermano supplies the dramatic window position.
    /// </summary>
    private CBicho m_pTelefono;

    /// <summary>
    /// Read from the PUEDO_MANDAR_A_PUNTO key (default false) and forwarded unchanged in the
    /// pick-up message.
    /// </summary>
    private bool m_bPuedoMandarAPunto;

    /// <summary>
    /// Slot returned by the dramatic window manager, or -1 when none is held. It is released and
    /// reset to -1 on final deactivation.
    /// </summary>
    private int m_iNumVentanaDramatica;

    public CAUUsarTelefono()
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

    public override int Init(CMsb pMsb)
    {
        BorraVars();
        // The key is read only when base initialisation returned 0. Otherwise the base result is
        // passed back as is, and the flag stays false from BorraVars.
        int result = base.Init(pMsb);
        if (result == 0)
        {
            m_bPuedoMandarAPunto = pMsb.FindKeyedBool("PUEDO_MANDAR_A_PUNTO", bValorDefecto: false);
        }
        return result;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    public override void Run()
    {
        base.Run();
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_TELEFONO:
                Run_YendoATelefono();
                break;
            case TEstado.DESCOLGANDO_TELEFONO:
                Run_DescolgandoTelefono();
                break;
            case TEstado.COLGANDO_TELEFONO:
                // Waits for the hang-up animation, then calls IniciaDesactivacion a second time.
                // That call skips the hang-up step and goes idle.
                if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
                {
                    IniciaDesactivacion();
                }
                break;
            case TEstado.LEVANTANDOSE_PARA_COGER_TELEFONO:
                Run_LevantandoseParaCogerTelefono();
                break;
            case TEstado.ENCARANDO_A_TELEFONO:
                Run_EncarandoATelefono();
                break;
            case TEstado.FRENANDO:
                Run_Frenando();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool result = true;
        // Any verb other than use, stop going or hang up returns false to mark it as unhandled.
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_USA_TELEFONO:
                GestionaOrdenUsarTelefono(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejarDeIr(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_CUELGA_TELEFONO:
                GestionaOrdenColgarTelefono(pOrdenUsuario);
                break;
            default:
                result = false;
                break;
        }
        return result;
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool bTratado = true;
        // The hang-up message ends any active state, and it counts as handled even when idle. For
        // other messages, the base class decides.
        if ((TMensaje)iMensaje == TMensaje.MSG_TELEFONO_COLGADO)
        {
            if (m_uEstado != 0)
            {
                IniciaDesactivacion();
            }
        }
        else
        {
            bTratado = false;
        }
        return bTratado || base.RecibeMensaje(iMensaje, objParam);
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    /// <summary>
    /// Ending is two-step. While picking up or talking on the phone, the hang-up animation starts
    /// and this method returns. Once it completes, the Run loop calls back here to finish.
    /// </summary>
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // While talking, the phone is sent message 237 only if its info still reports busy or
        // ringing.
        if (m_uEstado == TEstado.HABLANDO_POR_TELEFONO)
        {
            TInfoTelefono tInfoTelefono = (TInfoTelefono)m_pTelefono.GetInfoEspecial();
            if (tInfoTelefono.bOcupado || tInfoTelefono.bSonando)
            {
                m_pTelefono.RecibeMensaje(237, null);
            }
        }
        // Only a phone being picked up or in use has anything to hang up. When already in COLGANDO,
        // this is the second call, which finishes the deactivation.
        if (m_uEstado == TEstado.DESCOLGANDO_TELEFONO || m_uEstado == TEstado.HABLANDO_POR_TELEFONO)
        {
            m_pComporUsuario.PonSecuencia(748u);
            m_uEstado = TEstado.COLGANDO_TELEFONO;
            return;
        }
        // Any reason other than the enum's zero value also plays the completion sound, stops
        // movement and removes the animation.
        if (Motivo != 0)
        {
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            m_pComporUsuario.Para();
            m_pComporUsuario.QuitaSecuencia();
        }
        m_uEstado = TEstado.INACTIVA;
        // The slot is released only when one is held, and the field is then reset so it cannot be
        // released twice.
        if (m_iNumVentanaDramatica != -1)
        {
            Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().DejoDeUtilizarLaVentanaDramatica(m_iNumVentanaDramatica);
        }
        m_iNumVentanaDramatica = -1;
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: false);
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
        return IdAU.Val.ID_AU_USAR_TELEFONO;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Offers bit 128 as usable except while picking up, talking or hanging up.
        // PuedoCogerTelefono tests the same value on the phone itself.
        if (pInfoAliado != null && m_uEstado != TEstado.DESCOLGANDO_TELEFONO && m_uEstado != TEstado.HABLANDO_POR_TELEFONO && m_uEstado != TEstado.COLGANDO_TELEFONO)
        {
            pInfoAliado.FlagsPuedeUsar.Set(128u);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // On load, fields are reset first. The base state comes next, then state, phone, flag and
        // window slot in a fixed order that reading and writing must share.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pTelefono = _pRW.savPtr(m_pTelefono);
            m_bPuedoMandarAPunto = _pRW.savType(m_bPuedoMandarAPunto);
            m_iNumVentanaDramatica = _pRW.savType(m_iNumVentanaDramatica);
        }
        return 0;
    }

    private void GestionaOrdenUsarTelefono(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario.u.pBicho != null)
        {
            // Own initiative is switched on before the phone is checked. A null target, missing
            // info or a busy phone each end through IniciaDesactivacion, which switches it off
            // again.
            m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
            TInfoTelefono tInfoTelefono = (TInfoTelefono)pOrdenUsuario.u.pBicho.GetInfoEspecial();
            if (tInfoTelefono != null && !tInfoTelefono.bOcupado)
            {
                bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
                m_pTelefono = pOrdenUsuario.u.pBicho;
                CGestorEstadosLogicos.TEstadoLogico eMovMinimo = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // A refused move request plays the refusal sound and ends the action at once.
                if (m_pComporUsuario.VeteABicho(m_pTelefono, bCorre, eMovMinimo) == 0)
                {
                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                    m_uEstado = TEstado.YENDO_A_TELEFONO;
                }
                else
                {
                    PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                    IniciaDesactivacion();
                }
            }
            else
            {
                IniciaDesactivacion();
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void GestionaOrdenColgarTelefono(TOrdenUsuario pOrdenUsuario)
    {
        // Hanging up while still walking brakes first and ends later from Run_Frenando. In every
        // other state it starts deactivation, which plays the hang-up animation if the phone is in
        // hand.
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_TELEFONO:
                m_pComporUsuario.Frena();
                m_uEstado = TEstado.FRENANDO;
                break;
            default:
                IniciaDesactivacion();
                break;
        }
    }

    private void GestionaOrdenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Stop going acts exactly as hang up does in GestionaOrdenColgarTelefono.
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_TELEFONO:
                m_pComporUsuario.Frena();
                m_uEstado = TEstado.FRENANDO;
                break;
            default:
                IniciaDesactivacion();
                break;
        }
    }

    private void Run_YendoATelefono()
    {
        // The phone is rechecked on each call, and once it becomes unusable or busy the character
        // brakes. Movement counts as done once it is no longer executing, whether or not it
        // succeeded.
        if (PuedoCogerTelefono())
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                // A character whose logical state is not the enum's zero value is first switched
                // to EL_NORMAL. It faces the phone only after that change finishes.
                if (m_pBicho.GetGEL().GetEstadoLogico() != 0)
                {
                    m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                    m_uEstado = TEstado.LEVANTANDOSE_PARA_COGER_TELEFONO;
                }
                else
                {
                    m_pComporUsuario.EncaraHaciaPosicion(m_pTelefono.GetpDescPos());
                    m_uEstado = TEstado.ENCARANDO_A_TELEFONO;
                }
            }
        }
        else
        {
            m_pComporUsuario.Frena();
            m_uEstado = TEstado.FRENANDO;
        }
    }

    private void Run_LevantandoseParaCogerTelefono()
    {
        // Unlike the walk, losing the phone here ends the action directly instead of braking.
        if (PuedoCogerTelefono())
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                m_pComporUsuario.EncaraHaciaPosicion(m_pTelefono.GetpDescPos());
                m_uEstado = TEstado.ENCARANDO_A_TELEFONO;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void Run_EncarandoATelefono()
    {
        if (PuedoCogerTelefono())
        {
            if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
            {
                // Plays pick-up sequence 746, and Run_DescolgandoTelefono waits for it to
                // complete.
                m_pComporUsuario.PonSecuencia(746u);
                m_uEstado = TEstado.DESCOLGANDO_TELEFONO;
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void Run_DescolgandoTelefono()
    {
        if (m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
        {
            // After the pick-up animation, the phone is taken and talking sequence 747 starts.
            CogeTelefono();
            m_pComporUsuario.PonSecuencia(747u);
            m_uEstado = TEstado.HABLANDO_POR_TELEFONO;
        }
    }

    private void Run_Frenando()
    {
        if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
        {
            IniciaDesactivacion();
        }
    }

    private bool PuedoCogerTelefono()
    {
        bool result = false;
        // Requires a phone with usable bit 128 set and a TInfoTelefono that is not busy. A null
        // phone or null info returns false.
        if (m_pTelefono != null && m_pTelefono.GetFlagsUsable().IsSet(128u))
        {
            TInfoTelefono tInfoTelefono = (TInfoTelefono)m_pTelefono.GetInfoEspecial();
            if (tInfoTelefono != null && !tInfoTelefono.bOcupado)
            {
                result = true;
            }
        }
        return result;
    }

    private void CogeTelefono()
    {
        if (m_pTelefono != null)
        {
            TInfoTelefono tInfoTelefono = (TInfoTelefono)m_pTelefono.GetInfoEspecial();
            // Reads the dramatic window position from the sibling phone. A slot is requested only
            // when that position has a sector; otherwise m_iNumVentanaDramatica keeps its prior
            // value.
            TInfoTelefono tInfoTelefonoHermano = (TInfoTelefono)tInfoTelefono.pTelefonoHermano.GetInfoEspecial();
            TInfoPosDramatica tInfoPosDramatica = new TInfoPosDramatica();
            tInfoPosDramatica.BorraVars();
            tInfoTelefonoHermano.GetDatosPosVentanaDramatica(tInfoPosDramatica);
            if (tInfoPosDramatica.Pos.pSector != null)
            {
                m_iNumVentanaDramatica = Globals.g_pJuego.GetGestorVentanasVisor().GetGestorVentanaDramatica().QuieroUtilizarLaVentanaDramatica(m_pBicho, tInfoPosDramatica, CGestorVentanaDramatica.TUsoVD.UVD_MIRAR_PUNTO);
            }
            // Pick-up message 236 carries this character and the configured flag.
            TMsgDescolgar tMsgDescolgar = new TMsgDescolgar();
            tMsgDescolgar.bMandaBichoAPunto = m_bPuedoMandarAPunto;
            tMsgDescolgar.pBichoQueDescuelga = m_pBicho;
            m_pTelefono.RecibeMensaje(236, tMsgDescolgar);
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void BorraVars()
    {
        // Idle defaults, where -1 marks that no dramatic window slot is held.
        m_uEstado = TEstado.INACTIVA;
        m_pTelefono = null;
        m_bPuedoMandarAPunto = false;
        m_iNumVentanaDramatica = -1;
    }

    private void LiberaVars()
    {
    }
}
